/*
 * Exchanges or refreshes an OAuth access token and publishes the tokens as outputs. Ug builds a
 * connection from the inputs and fills empty OAuth fields from a parent connection through jFg.P.
 * It requires an access token URL, configures a jFH factory, and runs the flow in App or Web mode.
 * It then copies the tokens and every extra server parameter into outputs. HasHttpContext uses
 * reflection to decide whether App mode is allowed.
 */
namespace djo160V
{
	/// <summary>Represents the OAuthGetAccessToken operation.</summary>
	internal class jFF : My {
		/// <summary>
		/// Returns a constant description of the inputs and outputs. The output names here
		/// (OAuthAccessToken, OAuthTokenSecret, OAuthRefreshToken, ExpiresIn, OAuthParam:*) are the
		/// keys Ug writes.
		/// </summary>
		public string CJ() {
			string strInfo = "<rsb:info desc='For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token.'><ns name=http://www.opsschema.example/ns?OauthOps/v2/>" + "<input name='AuthMode'                 desc='The OAuth authentication flow. OAuth 2.0 only. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app.' def='APP'/>" + "<input name='OAuthAccessTokenUrl'      desc='The URL to get the access token.' />" + "<input name='Verifier'                 desc='The verifier code.'/>" + "<input name='OAuthVersion'             desc='The OAuth version.'  values='1.0,2.0' default='1.0'/>" + "<input name='OAuthClientId'            desc='The client Id.'/>" + "<input name='OAuthClientSecret'        desc='The client secret.'/>" + "<input name='OAuthRefreshToken'        desc='A token that may be used to obtain a new access token.'/>" + "<input name='CallbackUrl'              desc='The callback URL.' />" + "<input name='OtherOptions'             desc='Other options to control the behavior of OAuth.'/>" + "<input name='OAuthParam:*'             desc='Other parameters.'/>" + "<input name='OAuthAuthorizationUrl'    desc='The URL to allow user authorization.'/>" + "<input name='OAuthAccessToken'         desc='The request token. OAuth 1.0 only.'/>" + "<input name='OAuthAccessTokenSecret'   desc='The request token secret. OAuth 1.0 only.'/>" + "<input name='SignMethod'               desc='The signature method used to calculate the signature for OAuth 1.0.' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' />" + "<input name='OAuthRequestTokenUrl'     desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/>" + "<input name='Cert'                     desc='Path for the PFX personal certificate file. OAuth 1.0 only.' />" + "<input name='CertPassword'             desc='Personal certificate password. OAuth 1.0 only.' />" + "<input name='GrantType'                desc='Authorization grant type. OAuth 2.0 only.' values='CODE,PASSWORD,CLIENT,REFRESH' default='CODE' />" + "<input name='PostData'                 desc='The HTTP POST data.'/>" + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + "<input name=logfile                   desc='Specifies a file where the request and response XML are logged.'/>" + "<output name='OAuthAccessToken'        desc='The access token.'/>" + "<output name='OAuthTokenSecret'        desc='The access token secret.'/>" + "<output name='OAuthRefreshToken'       desc='A token that may be used to obtain a new access token.'/>" + "<output name='ExpiresIn'               desc='The remaining lifetime on the access token.'/>" + "<output name='OAuthParam:*'            desc='Other parameters sent from the server.'/>" + "</rsb:info>";
			return strInfo;
		}

		/// <summary>
		/// Ug must run its steps in order. The inputs are loaded into the connection, then parent
		/// values fill the gaps, then the URL is checked, then the factory is built and the flow is
		/// run, and finally the outputs are copied.
		/// </summary>
		public void Ug(jij richParam) {
			// Get a connection and fill its properties.
			jwi connection = richParam.nn();
			// The inputs are loaded before jFg.P runs. jFg.P copies a parent value only into an
			// empty field, so values given directly to this operation win over the parent's.
			connection.YZ(richParam.nQ());

			// Find connection in parent, set connectionobject.
			jFg.P(richParam, connection);

			// Handle any oauth-specific connection properties.
			jFP.s(connection);

			// Create the request from the connection.
			{
				// The check reads the connection after the merge steps, not the raw inputs. An
				// empty URL stops the operation before the factory is created.
				bool hasTokenUrl = !jnO.Oa(connection.Yh("OAuthAccessTokenUrl"));
				if (!hasTokenUrl) {
					throw new jii("OAuthOps", "The attribute OAuthAccessTokenUrl is required by GetAccessToken.");
				}
			}
			jFH factory = jFH.LO(connection);

			// Set HTTP context.
			factory.LL(richParam);

			// Set OAuth-specific parameters. This also includes passed-in parameters.
			factory.Oh(jnO.HH(connection, "oauthparam:*"));

			// Get the mode. 
			string mode = jnO.Op(richParam.np("AuthMode"), "Web").ToUpper();
			{
				// The mode is upper-cased first, so "app" and "App" both select App mode. When
				// AuthMode is absent the code falls back to WEB. App mode is refused while a
				// current HTTP context exists, and the last argument to jFP.d is 1 for App and 0
				// otherwise.
				bool notAppMode = !mode.Equals("APP");
				if (!notAppMode) {
					{
						bool noHttpContext = !this.HasHttpContext();
						if (!noHttpContext) {
							throw new jii("OAuth", "HTTP context should be null when App mode is set.");
						}
					}
					jFP.d(factory, richParam, true, 1);
				}
				else {
					jFP.d(factory, richParam, true, 0);
				}
			}

			// Callback. Copy oauth_token and oauth_secret_token (AccessToken) if applicable.
			{
				// Each token output is written only when the factory holds a non-empty value, so
				// an empty token never overwrites an output.
				bool hasAccessToken = !jnO.Oa(factory.z());
				if (hasAccessToken) {
					richParam.QU("OAuthAccessToken", factory.z());
				}
			}
			{
				bool hasTokenSecret = !jnO.Oa(factory.IV());
				if (hasTokenSecret) {
					richParam.QU("OAuthTokenSecret", factory.IV());
				}
			}
			// Every key in the factory's parameter map becomes an output. expires_in goes to
			// ExpiresIn and refresh_token goes to OAuthRefreshToken. Any other key, such as
			// "scope", becomes OAuthParam:scope. The continue statements stop the two special keys
			// from also appearing as OAuthParam entries.
			jXA keys = factory.Iu().x();
			while (keys.YW()) {
				string key = (string) keys.Yi();
				{
					bool notExpiresIn = !jRw.P(key, "expires_in");
					if (!notExpiresIn) {
						richParam.QU("ExpiresIn", (string) factory.Iu().R(key));
						continue;
					}
				}
				{
					bool notRefreshToken = !jRw.P(key, "refresh_token");
					if (!notRefreshToken) {
						richParam.QU("OAuthRefreshToken", (string) factory.Iu().R(key));
						continue;
					}
				}
				richParam.QU("OAuthParam:" + key, (string) factory.Iu().R(key));
			}
			// This is called only after every output value has been set.
			richParam.nY();
		}

		/// <summary>
		/// Returns true only when System.Web.HttpContext.Current is non-null. It loads System.Web,
		/// formats its public key token as lowercase hex with two digits per byte, and builds an
		/// assembly-qualified type name from the runtime's major and minor version. For example,
		/// runtime 4.0 gives Version=4.0.0.0. If the assembly or type cannot be found, the null
		/// result leads to an exception, which is caught and turns into false.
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
