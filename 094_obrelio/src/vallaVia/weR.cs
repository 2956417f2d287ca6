/*
 * Deletes a Graph API object by id. It builds a URL from the version, id and access token,
 * requests it through a wfv client, and accepts only an exact success body. Every error, including
 * its own failed-body check, reaches the catch block, which either passes details to n or wraps
 * the exception in wIP. The finally block calls webClient.y() whenever webClient.c() is false.
 */
using System;

using System.Web;

namespace vallaVia {
	internal class weR : wet, RN {
		/// <summary>
		/// Returns the descriptive block of inputs and the single id output for this operation.
		/// </summary>
		public string Hm() {
			wSS builder = new wSS();
			builder.jb("<rsb:info                    desc='Delete a given entity from Facebook.'>");
			builder.jb(wet.G);
			builder.jb("<input name='ID'             desc='The id of the object you are deleting. You may only delete entities created by your app.' required='true'/>");
			builder.jb("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.jb("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.jb("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.jb("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			builder.jb("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			builder.jb("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
			builder.jb("");
			builder.jb("<output name='facebook:id'     desc='The id of the status update.' />");
			builder.jb("</rsb:info>");

			string info = builder.ToString();
			return info;
}

		public void sq(wMP input) {
			m = input;
			t("ID", input);
			t("AccessToken", input);

			wfv webClient =
				new wfv(input.CN());

			// generate the url
			string address =
				string.Format("https://graph.facebook.com/v{0}/",
				input.Cd("version")) + 
				wIl.rq(input.Cd("id")) + "?access_token=" +
				wIl.rq(input.Cd("accesstoken"));

			string results;
			try {
				// make get page
				results = webClient.l(address);

				// check if result was successful
				if (!results.Trim().Equals("{\"success\":true}")) {
					throw weJ.M(
						"DeleteEntityException",
						"Error attempting to delete Id {0}. {1}",
						input.Cd("id"), results);
				}
			}
			catch (Exception ex) {
				if (!wIl.rm(webClient.r())) {
					n(webClient.r(), wIl.By(ex));
				}
				else {
					throw new wIP(ex);					
				}
			}
			finally {
				// Runs on success and failure alike.
				if (!webClient.c()) {
					webClient.y();
				}
			}
		}
	}
}
