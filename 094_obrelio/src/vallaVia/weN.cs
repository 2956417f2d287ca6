/*
 * Handles a generic insights lookup by working out a request URL and handing it, with the input,
 * to r. An explicit URL is used as given. Otherwise the URL is built from ID, or from Target,
 * InsightName and the IsApp flag, plus optional period and date bounds. An access token is
 * appended when the URL has none, and the JSON paths are chosen by IsApp before that final call.
 */
using System;

using System.Web;

namespace vallaVia {
	internal class weN : weQ, RN {
		protected internal string dataKey = "";
		protected internal string idKey = "";

		protected internal bool hasIdKey = false;

		/// <summary>
		/// Returns the descriptive block of accepted inputs and outputs, taking shared parts from
		/// wet.G and wet.cfc.
		/// </summary>
		public string Hm() {
			wSS builder = new wSS();
			builder.jb("<rsb:info                    desc='Performs a generic search on a given type.'>");
			builder.jb(wet.G);
			builder.jb("<input name='URL'            desc='Setting a URL will cause the search to ignore all other inputs. A search will be performed exclusively with the passed URL. For example, a url returned as nextpage or prevpage could be used here.' />");
			builder.jb("<input name='ID'             desc='The unique identifier for an entity.' />");
			builder.jb("<input name='Period'         desc='The period of the insight - in case no id is specified.' />");
			builder.jb("<input name='Target'         desc='The target of the insight - in case no id is specified.' />");
			builder.jb("<input name='InsightName'    desc='The name of the insight - in case no id is specified.' />");
			builder.jb("<input name='IsApp'          desc='A boolean indicating if the target is an app.' default='false' />");
			builder.jb("<input name='Limit'          desc='The maximum number of results to return per page.' default='100' />");
			builder.jb(wet.cfc);
			builder.jb("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.jb("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.jb("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.jb("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			builder.jb("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
			builder.jb("");
			builder.jb("<output name='facebook:*'     desc='Output will be dependent upon the search.' />");
			builder.jb("</rsb:info>");

			string info = builder.ToString();
			return info;
		}

		public void sq(wMP input) {
			m = input;
			// IsApp falls back to false. It decides both the insights path segment and the JSON
			// paths set later.
			bool isApp = wIl.p(input.Cd("IsApp"), false);
			string url = input.Cd("URL");

			// create the URL
			if (wIl.rm(url)) {
				string id = input.Cd("ID");
				if (wIl.rm(id)) {
					// if no id was passed in, determine if the components
					// necessary to get the insight were specified
					if (wIl.rm(input.Cd("Target"))
						|| wIl.rm(input.Cd("Period"))
						|| wIl.rm(input.Cd("InsightName"))) {
						throw weJ.M(
							"GetInsightException",
							"To retrieve an insights, the Id or the URL is required. Or, you can specify the target, insight name, or period, from which the URL can be generated.");
					}

					// For Target 123 and InsightName page_views this gives
					// 123/insights/page_views, or 123/app_insights/page_views when IsApp is true.
					id = input.Cd("Target")
						+ (isApp ? "/app_insights/" : "/insights/")
						+ input.Cd("InsightName");
				}

				wBR parameters = new wBR();
				if (!wIl.rm(input.Cd("Period"))) {
					parameters.B("period", input.Cd("Period"));
				}
				if (!wIl.rm(input.Cd("Fromdatetime"))) {
					parameters.B("since", ((wet)this).r(input.Cd("Fromdatetime")));
				}
				if (!wIl.rm(input.Cd("ToDateTime"))) {
					parameters.B("until", ((wet)this).r(input.Cd("ToDateTime")));
				}

				if (parameters.o() > 0) {
					url = string.Format("https://graph.facebook.com/v{0}/",
						input.Cd("Version"))
						+ id
						+ "/?" + BuildQueryString(parameters);
				}
				else {
					url = string.Format("https://graph.facebook.com/v{0}/",
						input.Cd("Version")) + id;
				}
			}

			// Skipped when the URL already holds access_token=. Otherwise the separator depends on
			// whether a ? is present, so .../x becomes .../x?access_token=... and .../?period=day
			// becomes ...&access_token=....
			if (url.IndexOf("access_token=") < 0 &&
				!wIl.rm(input.Cd("AccessToken"))) {
				url += url.IndexOf("?") == -1 ? "?" : "&";
				url = url + "access_token=" + wIl.rq(input.Cd("AccessToken"));
			}

			// App insights use /json/data. Other insights use /json/data/values and also pair five
			// fields under /json/data with output names.
			if (isApp) {
				r("/json/data");
			}
			else {
				r("/json/data/values");

				// map key values
				D("/json/data/id", "ID");
				D("/json/data/name", "Name");
				D("/json/data/period", "Period");
				D("/json/data/title", "Title");
				D("/json/data/description", "Description");
			}

			r(input, url);
		}

		/// <summary>
		/// Joins each key=value with &amp; and then drops the last character, so period=day and
		/// since=S give period=day&amp;since=S. Values are added as stored. It is only reached when
		/// parameters.o() is above zero.
		/// </summary>
		private string BuildQueryString(wBR parameters) {
			wSS builder = new wSS();
			wBQ keys = parameters.D();
			while (keys.CF()) {
				string key = (string)keys.CR();
				builder.jb(key);
				builder.jb("=");
				builder.jb(parameters.E(key));
				builder.jb("&");
			}

			string query = builder.ToString().Substring(0, builder.S() - 1);
			return query;
		}
	}
}
