/*
 * Fetches Graph API insights and turns them into output rows. RV only describes the operation's
 * inputs and outputs as rsb:info markup, and dC does the work. dC settles on a request URL in
 * order of precedence: a usable URL input is taken as given, otherwise ID is used, otherwise an ID
 * path is assembled from Target, InsightName and IsApp. Period and the two date inputs then become
 * query parameters. It adds the access token when needed, sets the inherited qNL data path and
 * column map, and calls qNL.c, which reads that configuration, so the configuration must come
 * first.
 */
using System;
using rsb;

namespace obrelio {
    internal class qNH : qNL, oH {
        protected internal string i = "";
        protected internal string l = "";
        protected internal bool V = false;
        /// <summary>
        /// Assembles the rsb:info description from literal fragments, with the shared qNt.H and
        /// qNt.O pieces placed at fixed positions, and returns it as text; no request input is read
        /// here.
        /// </summary>
        public string RV() {
            qcA info = new qcA();
            info.fl("<rsb:info                    desc='Performs a generic search on a given type.'>");
            info.fl(qNt.H);
            info.fl("<input name='URL'            desc='Setting a URL will cause the search to ignore all other inputs. A search will be performed exclusively with the passed URL. For example, a url returned as nextpage or prevpage could be used here.' />");
            info.fl("<input name='ID'             desc='The unique identifier for an entity.' />");
            info.fl("<input name='Period'         desc='The period of the insight - in case no id is specified.' />");
            info.fl("<input name='Target'         desc='The target of the insight - in case no id is specified.' />");
            info.fl("<input name='InsightName'    desc='The name of the insight - in case no id is specified.' />");
            info.fl("<input name='IsApp'          desc='A boolean indicating if the target is an app.' default='false' />");
            info.fl("<input name='Limit'          desc='The maximum number of results to return per page.' default='100' />");
            info.fl(qNt.O);
            info.fl("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.fl("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.fl("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.fl("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.fl("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            info.fl("");
            info.fl("<output name='facebook:*'     desc='Output will be dependent upon the search.' />");
            info.fl("</rsb:info>");
            return info.ToString();
        }
        public void dC(qWW input) {
            this.A = input;
            // IsApp decides both the ID path segment below and which response shape is parsed at
            // the end of dC.
            bool isApp = qrM.J(input.jg("IsApp"), false);
            string URL = input.jg("URL");
            if (qrM.lx(URL))
            {
                string ID = input.jg("ID");
                if (qrM.lx(ID))
                {
                    // Reached only when neither URL nor ID is usable; the exception is thrown if
                    // qrM.lx holds for any one of Target, Period or InsightName.
                    if (qrM.lx(input.jg("Target")) || qrM.lx(input.jg("Period")) || qrM.lx(input.jg("InsightName")))
                    {
                        throw qNs.k("GetInsightException", "To retrieve an insights, the Id or the URL is required. Or, you can specify the target, insight name, or period, from which the URL can be generated.");
                    }
                    // Example: Target "123", InsightName "page_views" and IsApp false give ID
                    // "123/insights/page_views"; with IsApp true the middle segment is
                    // "/app_insights/".
                    ID = input.jg("Target") + (isApp ? "/app_insights/" : "/insights/") + input.jg("InsightName");
                }
                // Period, Fromdatetime and ToDateTime become the period, since and until
                // parameters, with both dates passed through Q. Period is added even when ID came
                // straight from the input.
                qMi urlParms = new qMi();
                if (!qrM.lx(input.jg("Period")))
                {
                    urlParms.i("period", input.jg("Period"));
                }
                if (!qrM.lx(input.jg("Fromdatetime")))
                {
                    urlParms.i("since", Q(input.jg("Fromdatetime")));
                }
                if (!qrM.lx(input.jg("ToDateTime")))
                {
                    urlParms.i("until", Q(input.jg("ToDateTime")));
                }
                // With no parameters the URL is the versioned Graph base plus ID; otherwise "/?"
                // and the joined pairs follow ID, e.g. Version "2.1" and period "day" give
                // v2.1/123/insights/page_views/?period=day after the base.
                if (urlParms.O() > 0)
                {
                    URL = string.Format("https://graph.facebook.com/v{0}/", input.jg("Version")) + ID + "/?" + ToQueryString(urlParms);
                } else {
                    URL = string.Format("https://graph.facebook.com/v{0}/", input.jg("Version")) + ID;
                }
            }
            // The token is appended only when the URL lacks "access_token=" and qrM.lx doesn't
            // hold for AccessToken, so a paging URL carrying its own token is left as is; the
            // separator is "?" if the URL has none yet, else "&".
            if (!(URL.IndexOf("access_token=") >= 0 || qrM.lx(input.jg("AccessToken"))))
            {
                URL += URL.IndexOf("?") == -1 ? "?" : "&";
                URL = URL + "access_token=" + qrM.lw(input.jg("AccessToken"));
            }
            // App insights are read as rows directly under /json/data; other insights take rows
            // from /json/data/values, with id, name, period, title and description under
            // /json/data mapped to the ID, Name, Period, Title and Description columns.
            if (isApp)
            {
                O("/json/data");
            } else {
                O("/json/data/values");
                p("/json/data/id", "ID");
                p("/json/data/name", "Name");
                p("/json/data/period", "Period");
                p("/json/data/title", "Title");
                p("/json/data/description", "Description");
            }
            this.c(input, URL);
        }	
        /// <summary>
        /// Writes each key of parameters as "key=value" pairs separated by "&amp;", in the order
        /// parameters.W() yields the keys, with values placed as given. It is called only inside
        /// the urlParms.O() &gt; 0 branch of dC.
        /// </summary>
        private string ToQueryString(qMi parameters) {
            qcA builder = new qcA();
            qML keys = parameters.W();
            while (keys.jS()) {
                string key = (string)keys.je();
                builder.fl(key);
                builder.fl("=");
                builder.fl(parameters.c(key));
                builder.fl("&");
            }
            string query = builder.ToString().Substring(0, builder.jq() - 1);
            return query;
        }
    }
}
