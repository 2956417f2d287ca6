/*
 * OAuth 2 hooks for cloud Jira: TH adds audience and prompt parameters to the token request. TQ
 * resolves the cloudId with the access token and stores it in the context before running the base
 * step.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRg : pta {
		public override void TH(Jns a, pDv b) {
			JyJ parameters = b.bW();
			parameters.f("audience", "api.atlassian.com");
			parameters.f("prompt", "consent");
		}

		public override void TQ(Jns a, pDv b) {
			a.pn("cloudId", f(a, a.MQ(), b.be()));
			base.TQ(a, b);
		}

		/// <summary>
		/// Uses a cached or configured cloudId if there is one. Otherwise it lists the token's
		/// accessible resources and takes the Id of the site whose Url equals the url setting
		/// exactly; the ordinal comparison means a difference in case or a trailing slash does not
		/// match. A failed lookup throws 401, and a found id is cached in the context.
		/// </summary>
		public static string f(Jns context, JlX settings, string accessToken) {
			string cloudId = hh.UB((string)ptl.j(context, "cloudId"), settings.AB("cloudId"));
			if (hh.gz(cloudId)) {
				try {
					pn request = new pn(settings);
					request.OL("https://api.atlassian.com/oauth/token/accessible-resources");
					request.C("Bearer " + accessToken);
					pe exchange = new pe(request);
					pc client = new pc();
					string response = client.R(exchange);
					eh parser = new eh(context);
					parser.h(null, "/json", true);
					parser.O(response);
					QOa<JlX> resources = parser.f();
					string url = settings.AB("url");
					Jye<JlX> sites = resources.j();
					try {
						while (sites.MoveNext()) {
							JlX site = sites.Current;
							if (url.Equals(site.AB("Url"))) {
								cloudId = site.AB("Id");
								break;
							}
						}
					} finally {
						if (sites != null) {
							((System.IDisposable)sites).Dispose();
						}
					}
				} catch (Fs) {
				}
				if (hh.gz(cloudId)) {
					string code = "401";
					string message = "Could not find the Cloud Id for the {0} Atlassian site.";
					object[] args = new object[1];
					args[0] = settings.AB("url");
					throw pRv.V(code, message, args);
				}
				ptl.O(context, "cloudId", cloudId);
			}
			return cloudId;
		}

		public pRg() {
		}
	}
}
