/*
 * Runs the OAuth access-token flow under the older v1 input names, such as authmode,
 * access_token_url and token. CJ assembles its description from chained jRR calls. Ug builds the
 * jFH factory straight from the inputs, and hands the whole flow to jFP.d after the same App-mode
 * context check as jFF. Ug writes no outputs itself.
 */
namespace djo160V
{
	/// <summary>Represents the OAuthGetAccessToken operation.</summary>
	internal class jFL : My {
		/// <summary>
		/// The description is concatenated in the order the chained calls appear and then turned
		/// into a string with ToString. It declares access_token_url as required and lists token,
		/// token_secret and param:* as outputs.
		/// </summary>
		public string CJ() {
			string strInfo = new jRR()
					.Tn("<rsb:info desc='For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token.'>")
					.Tn("<ns prefix=oauth name=http://www.opsschema.example/ns?OauthOps/v1/>")
					.Tn("<input name='authmode' desc='The OAuth authentication flow. OAuth 2.0 only. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app.' def='App'/>")
					.Tn("<input name='access_token_url' required='true' desc='The URL to get the access token.'/>")
					.Tn("<input name='verifier' desc='The verifier code.'/>")
					.Tn("<input name='version' values='1.0,2.0' default='1.0' desc='The OAuth version.'/>")
					.Tn("<input name='client_id' desc='The client Id.'/>")
					.Tn("<input name='client_secret' desc='The client secret.'/>")
					.Tn("<input name='callback_url' desc='The callback URL.' />")
					.Tn("<input name='other_options' desc='Other options to control the behavior of OAuth.'/>")
					.Tn("<input name='authorize_url' desc='The URL to allow user authorization.'/>")
					.Tn("<input name='token' desc='The request token. OAuth 1.0 only.'/>")
					.Tn("<input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/>")
					.Tn("<input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />")
					.Tn("<input name='request_token_url' desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/>")
					.Tn("<input name='cert' desc='Path for the PFX personal certificate file. OAuth 1.0 only.' />")
					.Tn("<input name='cert_password' desc='Personal certificate password. OAuth 1.0 only.' />")
					.Tn("<input name='grant_type' values='Code,Password,Client,Refresh' default='Code' desc='Authorization grant type. OAuth 2.0 only.'/>")
					.Tn("<input name='post_data' desc='The HTTP POST data.'/>")
					.Tn("<input name='param:*' desc='Other parameters.'/>")
					.Tn("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />")
					.Tn("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
						+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
						+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
						+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
						+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
						+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
						+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
						+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>")
					.Tn("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
						+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
						+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
						+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
						+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>")
					.Tn("<input name=logfile desc='Specifies a file where the request and response XML are logged.'/>")
					.Tn("<output name='token' desc='The access token.'/>")
					.Tn("<output name='token_secret' desc='The access token secret.'/>")
					.Tn("<output name='param:*' desc='Other parameters sent from the server.'/>")
					.Tn("</rsb:info>").ToString();
			return strInfo;
		}

		/// <summary>
		/// Unlike jFF, Ug does no parent-connection merge and no URL check of its own. The factory
		/// comes from jFH.LW(richParam), and jFP.d is called with false as its third argument where
		/// jFF passes true.
		/// </summary>
		public void Ug(jij richParam) {
			jFH factory = jFH.LW(richParam);

			// Get the mode. 
			string mode = jnO.Op(richParam.np("authmode"), "Web").ToUpper();

			{
				// "authmode" is upper-cased before the comparison, and WEB is used when it is
				// absent. App mode throws if a current HTTP context exists; otherwise the flag is
				// 1 for App and 0 for any other value.
				bool notAppMode = !mode.Equals("APP");
				if (!notAppMode) {
					{
						bool noHttpContext = !this.HasHttpContext();
						if (!noHttpContext) {
							throw new jii("OAuth", "HTTP context should be null when App mode is set.");
						}
					}
					jFP.d(factory, richParam, false, 1);
				}
				else {
					jFP.d(factory, richParam, false, 0);
				}
			}
		}

		/// <summary>
		/// This is the same reflection probe as jFF.HasHttpContext. It returns true only when
		/// HttpContext.Current is non-null, and any failure to find System.Web or the type ends up
		/// as false.
		/// </summary>
		private bool HasHttpContext() {
			// Connection. Add support for http context if not Windows forms.
			try {
				System.Reflection.Assembly webAssembly = System.Reflection.Assembly.LoadWithPartialName("System.Web");
				byte[] publicKeyToken = webAssembly.GetName().GetPublicKeyToken();
				System.Text.StringBuilder tokenText = new System.Text.StringBuilder();

				for (int index = 0; index < publicKeyToken.Length; index++) {
					tokenText.Append(publicKeyToken[index].ToString("x2"));
				}
				string typeName = "System.Web.HttpContext, System.Web, Version="
								+ System.Environment.Version.Major +
								"." + System.Environment.Version.Minor +
								".0.0, Culture=neutral, PublicKeyToken=" + tokenText.ToString();
				System.Type contextType = System.Type.GetType(typeName);
				System.Reflection.PropertyInfo currentProperty = contextType.GetProperty("Current");
				object current = currentProperty.GetValue(null, null);
				if (current == null)
					return false;
				else
					return true;
			}
			catch (System.Exception) { }
			return false;
		}
	}
}
