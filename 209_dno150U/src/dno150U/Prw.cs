/*
 * Runs a search over the remote SOAP service. ps turns the parameters into search preferences,
 * appends the body from A and passes the request to w, which returns the response. The response
 * then goes to a Prc parser along with the paths where records and status details sit. @is returns
 * a fixed description of the accepted inputs.
 */
namespace dno150U {
    internal class Prw : PvF, Um {
        /// <summary>
        /// Returns a fixed description string with the value of cae inserted just before the
        /// closing tag.
        /// </summary>
        public string @is() {
            string info = "<rsb:info desc='Performs a search on NetSuite.'><ns prefix='netsuite' name='http://www.vendor.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='query' desc='The complete search query to submit to NetSuite. Do not include the soap Body tags.' required='true'/><input name='limit' desc='The maximum number of results to retrieve from NetSuite.'/><input name='pagesize' desc='The pagesize for each result set.' default='1000'/><input name='bodyfieldsonly' desc='A boolean determining if only body fields should be returned. Set this to false to return elements on line items.' default='true'/><input name='listnames' desc='A comma separated list of listnames to append to the output.'/><input name='tablename' desc='The name of the table being queried. This will be reflected in part of the aggregate output.'/><input name='isjoin'    desc='A boolean indicating if this is a join query. This will have an effect on the xpath and the names of the values that come back.' default='false'/><input name='pushonlist' desc='A list to push results on.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs will vary depending on the query.'/>" + cae + "</rsb:info>";
            return info;
        }

        /// <summary>
        /// Order matters here. caa is set before W, v and A run. The text from w.U is extended with
        /// preferences and the body before w.U receives it back, and only then does w.e() return
        /// the response.
        /// </summary>
        public void ps(PnY parameters) {
            caa = parameters;
            W("webservicesurl");
            v();
            string request = w.U();
            int limit = 0;
            // limit stays 0 unless the parameter is present and passes Pcg.IW; that 0 is also what
            // parser.P receives.
            bool flag = Pcg.IY(parameters.GE("limit")) || !Pcg.IW(parameters.GE("limit"));
            if (!flag) {
                limit = Pcg.Ij(parameters.GE("limit"));
            }
            int pageSize = 1000;
            // The range check and the limit adjustment below run only when pagesize is given; with
            // the default of 1000 the page size ignores limit.
            flag = Pcg.IY(parameters.GE("pagesize")) || !Pcg.IW(parameters.GE("pagesize"));
            if (!flag) {
                pageSize = Pcg.Ij(parameters.GE("pagesize"));
                // A page size outside 10 to 1000 throws the exception built by PrL.X.
                flag = pageSize >= 10 && !(pageSize > 1000);
                if (!flag) {
                    throw PrL.X("Search", "The page size for searches must be at least 10 and can be no greater than 1000.", new object[0]);
                }
                // If 10 < limit < pageSize, the page shrinks to limit; if 0 < limit <= 10 and
                // limit < pageSize, it becomes 10. With pagesize 500, limit 50 gives 50, limit 5
                // gives 10, and limit 0 or 800 keeps 500.
                flag = limit >= pageSize || !(limit > 10);
                if (!flag) {
                    pageSize = limit;
                }
                else {
                    flag = limit >= pageSize || limit > 10 || !(limit > 0);
                    if (!flag) {
                        pageSize = 10;
                    }
                }
            }
            string bodyFieldsOnly = "";
            // bodyfieldsonly is read with a default of true; only a false value adds the
            // bodyFieldsOnly element to the preferences.
            flag = Pcg.L(parameters.GE("bodyfieldsonly"), true);
            if (!flag) {
                bodyFieldsOnly = "      <platformMsgs:bodyFieldsOnly>false</platformMsgs:bodyFieldsOnly>\r\n";
            }
            // The page size is concatenated into the template directly, while the {0} slot
            // receives the optional bodyFieldsOnly line, or nothing.
            string preferences = string.Format("    <platformMsgs:searchPreferences>\r\n      <platformMsgs:pageSize>" + pageSize + "</platformMsgs:pageSize>\r\n      <platformMsgs:disableSystemNotesForCustomFields>true</platformMsgs:disableSystemNotesForCustomFields>\r\n{0}    </platformMsgs:searchPreferences>\r\n", bodyFieldsOnly);
            request += preferences;
            request += this.A(parameters);
            w.U(request);
            w.j("search");
            // The message namespace is built from the version parameter as given.
            w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", parameters.GE("version")));
            w.e(parameters.GE("query"));
            w.L(this.X());
            string response = w.e();
            PeT<string> recordPaths = new PeT<string>();
            // When isjoin is present and true, whole search rows are read; otherwise rows are read
            // at their basic child. The record list path is added in both cases.
            flag = Pcg.IY(parameters.GE("isjoin")) || !Pcg.L(parameters.GE("isjoin"), false);
            if (!flag) {
                recordPaths.Add("/envelope/body/searchresponse/searchresult/searchrowlist/searchrow");
            }
            else {
                recordPaths.Add("/envelope/body/searchresponse/searchresult/searchrowlist/searchrow/basic");
            }
            recordPaths.Add("/envelope/body/searchresponse/searchresult/recordlist/record");
            PeT<string> statusPaths = new PeT<string>();
            statusPaths.Add("/envelope/body/searchresponse/searchresult/status/statusdetail");
            PeT<string> listNames = new PeT<string>();
            flag = Pcg.IY(parameters.GE("listnames"));
            if (!flag) {
                // Each comma-separated piece returned by PHX.U is added as a list name.
                string listNamesValue = parameters.GE("listnames");
                string[] names = PHX.U(listNamesValue, ",");
                for (int i = 0; i < names.Length; i++) {
                    listNames.Add(names[i]);
                }
            }
            Prc parser = new Prc(parameters);
            // The optional aggregate flag and push list are set on the parser only when those
            // parameters are present; the rest of the setup always runs before J consumes the
            // response.
            flag = Pcg.IY(parameters.GE("pushexactnetsuiteaggregates"));
            if (!flag) {
                parser.T(Pcg.L(parameters.GE("pushexactnetsuiteaggregates"), false));
            }
            flag = Pcg.IY(parameters.GE("pushonlist"));
            if (!flag) {
                parser.g(parameters.GE("pushonlist"));
            }
            parser.M(statusPaths);
            parser.P(limit);
            parser.j("/envelope/body/searchresponse/searchresult/");
            parser.L(parameters.GE("tablename"));
            parser.Y(listNames);
            // J receives the response with the record paths; the status paths, limit and root path
            // were set above, and the null and true arguments are fixed.
            parser.J(response, recordPaths, null, true);
        }

        public Prw() {
        }
    }
}
