/*
 * Sends a NetSuite SOAP logout request and reports how it went. @is returns the XML descriptor of
 * the operation's inputs and outputs. ps reads those inputs from the PnY it is given, builds an
 * empty logout body in the namespace for the requested version, sends it through w, and passes the
 * response to a Prc parser along with the status paths to read. The cookies input is the same
 * string that the login operation writes as its cookies output. A session that has already timed
 * out is reported through an errorCode output instead of an exception, and every other failure
 * becomes a PcK.
 */
using System;

namespace dno150U
{
    /// <summary>
    /// Has the same base class, interface and pair of methods as the login operation Pre; the caa
    /// and w members that ps uses are reached through PvF.
    /// </summary>
    internal class PrH : PvF, Um
{
    #region Public Methods
    public string @is()
        {
            // The descriptor gives each input's default where one exists (version 2013_1, timeout
            // 60 seconds) and ends with the text in PvF.cae just before the closing tag, so that
            // text follows this operation's success output.
            string result = "<rsb:info desc='Login to NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='success' desc='A boolean indicating if the logout was successful.' />" + PvF.cae + "</rsb:info>";

            return result;
        }

        /// <summary>
        /// The request is set up in full (action, namespaces, body, then the value from X()) before
        /// the argumentless e() sends it inside the try block.
        /// </summary>
        public void ps(PnY Data)
        {
            // Stores the inputs on the instance before any helper call, so every later call in
            // this method runs with caa already holding Data.
            this.caa = Data;
            // Names the cookies input, the same kind of call that login makes for user, password
            // and webservicesurl.
            this.W("cookies");
            // This method creates no PrU, whereas login assigns w = new PrU(Data) and calls B();
            // the w used below is whatever the instance holds after v().
            this.v();
            this.w.j("logout");
            // The version input is placed into the URN, so version 2013_1 gives the
            // messages_2013_1 namespace; the same URN goes to Q here and is bound to the
            // platformMsgs prefix on the next line.
            this.w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", Data.GE("version")));
            this.w.v("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", Data.GE("version")));

            // An empty account id stops the method before anything is sent; PrL.X builds the error
            // with context Logout and it is thrown.
            if (Pcg.IY(Data.GE("accountid")))
            {
                throw PrL.X("Logout", "An account must be specified in order to login to NetSuite.");
            }

            // Logout takes no arguments, so the body is a single empty element.
            String soap = "    <logout/>";
            this.w.e(soap);
            this.w.L(this.X());

            try
            {
                // The argumentless e() overload sends the request and returns the response text;
                // an exception from it or from the parsing below goes to the same catch.
                String response = this.w.e();

                // The paths are lowercase and start at the envelope; the detail path is the status
                // path plus /statusdetail, so details are read from inside the status element.
                PeT<string> statusPaths = new PeT<string>();
                statusPaths.Add("/envelope/body/logoutresponse/sessionresponse/status");

                PeT<string> detailPaths = new PeT<string>();
                detailPaths.Add("/envelope/body/logoutresponse/sessionresponse/status/statusdetail");

                // The parser gets the same Data; M takes the detail paths and j the shared prefix
                // before J parses the response against the status paths, with null and true as its
                // last two arguments.
                Prc parser = new Prc(Data);
                parser.M(detailPaths);
                parser.j("/envelope/body/logoutresponse/sessionresponse/");
                parser.J(response, statusPaths, null, true);
            }
            catch (Exception ex)
            {
                // Pcg.lG turns the exception into text, and the error code is matched by string
                // prefix: a message starting with "Error Code: SESSION_TIMED_OUT" takes the first
                // branch.
                string message = Pcg.lG(ex);
                if (message.StartsWith("Error Code: SESSION_TIMED_OUT"))
                {
                    // An expired session is treated as already logged out: errorCode is set, Gi is
                    // called and the method returns without throwing. This is the only branch in
                    // this method that calls Gi.
                    Data.ii("errorCode", "SESSION_TIMED_OUT");
                    Data.Gi();

                }
                else
                {
                    // Any other failure is rethrown as a PcK built from the message text alone, so
                    // the original exception object is not passed on.
                    throw new PcK(message);
                }
            }
        }

        #endregion
    }
}
