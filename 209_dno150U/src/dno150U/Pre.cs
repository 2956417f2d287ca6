/*
 * Logs in to NetSuite over SOAP and returns the session cookies. ps checks the user, password and
 * webservicesurl inputs, builds a new PrU request with the login action and the messages and core
 * namespaces for the requested version, then fills a passport body with user, password, account
 * and an optional role and sends it. It joins the cookies held by w into one "name=value; " string
 * and writes it as the cookies output, which the logout operation takes as its cookies input. When
 * LogoutUnknownSessions is true, a concurrent-session error becomes an errorCode output instead of
 * an exception.
 */
using System;

namespace dno150U
{
    internal class Pre : PvF, Um
{
    #region Public Methods
    public string @is()
        {
            // Has the same input list as the logout descriptor plus LogoutUnknownSessions, and its
            // output is cookies instead of success; PvF.cae is again appended before the closing
            // tag.
            string result = "<rsb:info desc='Login to NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='LogoutUnknownSessions'  desc='A boolean indicating if you would like to log off unknown sessions.' default='false'/><output name='cookies' desc='The cookies associated witht the NetSuite session.' />" + PvF.cae + "</rsb:info>";

            return result;
        }

        /// <summary>
        /// Unlike logout, this method creates a new PrU, so each login builds its request object
        /// from the current Data before any action, namespace, body or send call.
        /// </summary>
        public void ps(PnY Data)
        {
            this.caa = Data;
            // The three inputs named here are user, password and webservicesurl; accountid is
            // checked separately below with its own message.
            this.W("user");
            this.W("password");
            this.W("webservicesurl");

            this.w = new PrU(Data);
            this.w.B();
            this.w.j("login");

            this.w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", Data.GE("version")));
            this.w.v("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", Data.GE("version")));
            // Declares both prefixes used in the body template: version 2013_1 binds platformMsgs
            // to the messages_2013_1 URN and platformCore to core_2013_1.
            this.w.v("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", Data.GE("version")));

            // Checked after w is set up but before the body is built, so an empty account id
            // throws before any request is sent.
            if (Pcg.IY(Data.GE("accountid")))
            {
                throw PrL.X("Login", "An account must be specified in order to login to NetSuite.");
            }

            // Placeholders {0} to {3} take the user, password, account and role element; the
            // values go in as format arguments, so braces inside them are not read as
            // placeholders.
            String soap = "    <login>\r\n      <platformMsgs:passport>\r\n        <platformCore:email>{0}</platformCore:email>\r\n        <platformCore:password>{1}</platformCore:password>\r\n        <platformCore:account>{2}</platformCore:account>\r\n        {3}      </platformMsgs:passport>\r\n    </login>\r\n";
            // The role line is added only when roleid is non-empty. For example, roleid 3 puts
            // <platformCore:role internalId="3"  /> and a line break into slot {3}; an empty
            // roleid leaves the slot empty and the passport has three children.
            String role = Pcg.IY(Data.GE("roleid")) ? "" : "<platformCore:role internalId=\"" + Pcg.IS(Data.GE("roleid")) + "\"  />\r\n";
            // Each value passes through Pcg.IS before it is inserted, as roleid does on the line
            // above.
            this.w.e(string.Format(soap, Pcg.IS(Data.GE("user")), Pcg.IS(Data.GE("password")), Pcg.IS(Data.GE("accountid")), role));

            this.w.L(this.X());

            // Defaults to false. The input is parsed only when non-empty, and Pcg.L gets false as
            // its fallback, so a missing value keeps the concurrent-session error fatal.
            bool logoutUnknownSessions = false;
            if (!Pcg.IY(Data.GE("LogoutUnknownSessions")))
            {
                logoutUnknownSessions = Pcg.L(Data.GE("LogoutUnknownSessions"), false);
            }
            try
            {
                // Y(true) is set just before sending; the response text from e() is discarded, so
                // success is judged only by e() not throwing.
                this.w.Y(true);
                this.w.e();
            }
            catch (Exception ex)
            {
                string message = Pcg.lG(ex);
                // Both conditions are needed. With LogoutUnknownSessions false, the
                // concurrent-session error is rethrown like any other. With it true, errorCode is
                // set and execution goes on to cookie collection without returning.
                if (logoutUnknownSessions && message.StartsWith("Error Code: WS_CONCUR_SESSION_DISALLWD"))
                {
                    Data.ii("errorCode", "WS_CONCUR_SESSION_DISALLWD");
                }
                else
                {
                    // Rethrown as PcK with only the message text.
                    throw new PcK(message);
                }
            }

            // The argumentless L() returns the cookies held by w, and they are read even after the
            // tolerated error; an empty list gives an empty cookies output.
            Pes cookieList = this.w.L();
            string cookies = "";
            // Each cookie is appended with a trailing "; ", so "A=1; Path=/" and "B=2" give "A=1;
            // B=2; ".
            for (int i = 0; i < cookieList.e(); i++)
            {
                String cookie = (String)cookieList.W(i);
                // Only the part before the first ';' is kept, so for "JSESSIONID=abc; Path=/" the
                // string gets "JSESSIONID=abc; ". A cookie's attributes are all dropped.
                if (cookie.IndexOf(';') > -1)
                {
                    cookies = cookies + cookie.Substring(0, cookie.IndexOf(';')) + "; ";
                }
                else
                {
                    // A cookie with no ';' is kept whole.
                    cookies = cookies + cookie + "; ";
                }
            }

            // The output is written once, after the loop, and Gi is called once on every path that
            // reaches this point, including the tolerated concurrent-session case where errorCode
            // is also set.
            Data.ii("cookies", cookies);
            Data.Gi();
        }

        #endregion
    }
}
