/*
 * Builds the URL a user visits to authorize the app, and returns it along with any request token.
 * Ug loads the inputs into a connection and fills empty OAuth fields from a parent connection. It
 * requires both the authorization URL and the client id, then configures a jFH factory. jFP.l
 * produces the URL, and the token values and, for OAuth 1.0 only, the extra server parameters are
 * copied to outputs.
 */
namespace djo160V
{
	/// <summary>Represents the OAuthGetUserAuthorizationURL operation.</summary>
	internal class jFU : My {
		/// <summary>
		/// Returns a constant description. CallbackUrl defaults to a loopback address, and
		/// OAuthParam:* outputs are declared for OAuth 1.0 only.
		/// </summary>
		public string CJ() {
			string strInfo = "<rsb:info desc='Generates the user authorization URL. OAuth 2.0 will not access the network in this operation.'><ns name=http://www.opsschema.example/ns?OauthOps/v2/>" + "<input name='OAuthAuthorizationUrl'  desc='The URL to allow user authorization.' />" + "<input name='OAuthClientId'          desc='The client Id.' />" + "<input name='OAuthVersion'           desc='The OAuth version.' values='1.0,2.0' default='1.0' />" + "<input name='CallbackUrl'            desc='The callback URL.' default='http://127.0.0.1/' />" + "<input name='OAuthClientSecret'      desc='The client secret. Required for OAuth 1.0.'/>" + "<input name='OtherOptions'           desc='Other options to control the behavior of OAuth.'/>" + "<input name='OAuthParam:*'           desc='Other parameters. OAuth 1.0 only.'/>" + "<input name='OAuthRequestTokenUrl'   desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/>" + "<input name='SignMethod'             desc='The signature method used to calculate the signature for OAuth 1.0.' values='HMAC-SHA1,RSA-SHA1,PLAINTEXT' default='HMAC-SHA1' />" + "<input name='Cert'                   desc='Path for the personal certificate PFX file. OAuth 1.0 only.' />" + "<input name='CertPassword'           desc='Personal certificate password. OAuth 1.0 only.' />" + "<input name='ResponseType'           desc='The desired authorization grant type. OAuth 2.0 only.' values='CODE,IMPLICIT' default='CODE' />" + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + "<input name=logfile                  desc='Specifies a file where the request and response XML are logged.'/>" + "<output name='Url'                   desc='The URL used to authorize the user.'/>" + "<output name='OAuthAccessToken'      desc='The request token. OAuth 1.0 only.'/>" + "<output name='OAuthTokenSecret'      desc='The request token secret. OAuth 1.0 only.'/>" + "<output name='OAuthParam:*'          desc='Other parameters sent from the server. OAuth 1.0 only.'/>" + "</rsb:info>";
			return strInfo;
		}

		/// <summary>
		/// The order of steps is the same as in jFF. Inputs go into the connection, parent values
		/// fill the gaps, the required fields are checked, then the factory is built and called,
		/// and the outputs are written.
		/// </summary>
		public void Ug(jij input) {
			// Get a connection and fill its properties.
			jwi connection = input.nn();
			connection.YZ(input.nQ());

			// Find connection in parent, set connectionobject.
			jFg.P(input, connection);

			// Handle any oauth-specific connection properties.
			jFP.s(connection);

			// Create the request from the connection.
			{
				// Both checks read the merged connection, so a client id inherited from the parent
				// connection through jFg.P satisfies the second check. Either empty value stops
				// the operation before the factory is created.
				bool hasAuthorizationUrl = !jnO.Oa(connection.Yh("OAuthAuthorizationUrl"));
				if (!hasAuthorizationUrl) {
					throw new jii("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
				}
			}
			{
				bool hasClientId = !jnO.Oa(connection.Yh("OAuthClientId"));
				if (!hasClientId) {
					throw new jii("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
				}
			}
			jFH factory = jFH.LO(connection);

			// Set HTTP context.
			factory.LL(input);

			// Set OAuth-specific parameters. This also includes passed-in parameters.
			factory.Oh(jnO.HH(connection, "OAuthParam:*"));

			// Callback, get URL. 
			string url = jFP.l(factory, input, true);
			// The URL from jFP.l is always written, whatever the OAuth version. The token outputs
			// below are written only when they are non-empty.
			input.QU("url", url);
			{
				bool hasAccessToken = !jnO.Oa(factory.z());
				if (hasAccessToken) {
					input.QU("OAuthAccessToken", factory.z());
				}
			}
			{
				bool hasTokenSecret = !jnO.Oa(factory.IV());
				if (hasTokenSecret) {
					input.QU("OAuthTokenSecret", factory.IV());
				}
			}
			{
				// The version check is an exact string match, so only "1.0" copies the factory's
				// parameters as OAuthParam:key outputs. "2.0", or any other spelling, copies none.
				bool notVersionOne = !connection.Yh("OAuthVersion").Equals("1.0");
				if (!notVersionOne) {
					jXA keys = factory.Iu().x();
					while (keys.YW()) {
						string key = (string) keys.Yi();
						input.QU("OAuthParam:" + key, (string) factory.Iu().R(key));
					}
				}
			}
			// This is called once, after every output has been written.
			input.nY();
		}
	}
}
