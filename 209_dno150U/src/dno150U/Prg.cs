/*
 * Builds a NetSuite SOAP upsertList request from the caller's inputs and passes what w.e() returns
 * to a Prc parser. Prg takes its connection members from PvF and implements Um through two
 * methods. @is returns the rsb:info XML that declares the accepted inputs. ps stores the inputs,
 * prepares the inherited w object, wraps every record# input in one upsertList element, and gives
 * the reply to Prc with path lists that pick out each write response.
 */
namespace dno150U {
    using System;

    class Prg : PvF, Um {

        /// <summary>
        /// Returns the input declaration as one XML string, with the static PvF.cae text spliced in
        /// just before the closing rsb:info tag. Defaults declared here, such as version 2013_1,
        /// are not applied anywhere in ps, which reads inputs.GE("version") as given.
        /// </summary>
        public string @is() {

            return 

@"<rsb:info desc='Upserts a list of records.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry for a single record.'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + PvF.cae + "</rsb:info>";
        }

        public void ps(PnY inputs) {
            // caa is set before every inherited call below, and W, d and v receive only names and
            // indexes, not the inputs object.
            caa = inputs;

            W("webservicesurl");

            d("record", 0);

            this.v();
            w.L(this.T());
            // The operation name goes to w.j and the message namespace to w.Q. With version 2013_1
            // the namespace reads urn:messages_2013_1.platform.webservices.netsuite.com, and the
            // same string is built again for the body's xmlns.
            w.j("upsertList");
            w.Q(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", inputs.GE("version")));

            // Whatever w.U() returns is kept, A(inputs) is appended after it, and the combined
            // string is written back through w.U.
            string data = w.U();

            data += this.A(inputs);

            w.U(data);

            String response;
            // The accountid check runs after w is set up but before any body exists. When Pcg.IY
            // is true for accountid, the PrL.X exception tagged UpsertList is thrown and w.e is
            // never reached.
            if (Pcg.IY(inputs.GE("accountid")))
                throw PrL.X("UpsertList", "An account must be specified in order to login to NetSuite.");

            PHU body = new PHU();
            body.ac(String.Format("    <upsertList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", inputs.GE("version")));

            // Each record# value is appended verbatim with no escaping, so every one must already
            // be a complete XML fragment. With two records the body is the opening tag, record 0,
            // record 1 and the closing tag; with a Gl count of zero only the empty wrapper
            // remains.
            for (int i = 0; i < inputs.Gl("record"); i++)
            {
                body.ac(inputs.iD("record", i));
            }

            body.ac("    </upsertList>\r\n");

            // The body goes to w.e(string) and w.L receives X(), echoing the earlier w.L(T())
            // call, before the parameterless w.e() yields the response string.
            w.e(body.ToString());
            w.L(this.X());

            response = w.e();

            Prc parser = new Prc(inputs);
            bool pushErrors = false;

            // parser.d is called only when Pcg.IY is false for pusherrors, and then with Pcg.L
            // applied to that value and false; otherwise d is not called at all.
            if (!Pcg.IY(inputs.GE("pusherrors"))) {
                pushErrors = Pcg.L(inputs.GE("pusherrors"), false);
                parser.d(pushErrors);
            }

            // Each list holds one lower-case path under
            // /envelope/body/upsertlistresponse/writeresponselist. Results point at each
            // writeresponse's baseref, details at its status/statusdetail, and entries at the
            // writeresponse itself.
            PeT<String> resultPaths = new PeT<String>();
            resultPaths.Add("/envelope/body/upsertlistresponse/writeresponselist/writeresponse/baseref");

            PeT<String> detailPaths = new PeT<String>();
            detailPaths.Add("/envelope/body/upsertlistresponse/writeresponselist/writeresponse/status/statusdetail");

            PeT<String> entryPaths = new PeT<String>();
            entryPaths.Add("/envelope/body/upsertlistresponse/writeresponselist/writeresponse");

            // Entry and detail paths are handed to the parser first, and X, given the raw response
            // and the result paths, is the last call; ps itself returns nothing.
            parser.r(entryPaths);
            parser.M(detailPaths);
            parser.X(response, resultPaths);
        }
    }
}
