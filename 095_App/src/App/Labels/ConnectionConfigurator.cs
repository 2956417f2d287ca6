/*
 * Turns the "_connection" attribute bag, read through the language service, into transport
 * settings on the supplied settings bag. RequestBuilderBase.Initialize passes its request node
 * here as that bag. Authentication is chosen first. A client id or secret from the connection or
 * the context input switches to OAuth with plaintext signing and token values. Otherwise the
 * connection's "token" becomes the user. A company name is mandatory and forms the request URI.
 * Verbosity, logging, test file, certificate, firewall, proxy, timeout and security options
 * follow, each guarded by the same YK check.
 */
using System;
namespace App.Labels
{
	internal class ConnectionConfigurator
	{
		/// <summary>
		/// For client_secret and client_id the connection value wins. The context input of the same
		/// name is used only when YK is true for the connection value. Taking either value from
		/// either source sets useOAuth.
		/// </summary>
		public static void ApplyConnectionSettings(ConnectorContext context, AttributeBag settings)
		{
			ILanguageService languageService = (ILanguageService)context.sz("language.service");
			AttributeBag connection = languageService.sM("_connection");
			string companyName = connection.GetAttr("CompanyName");
			string accessToken = connection.GetAttr("oauthaccesstoken");
			string accessTokenSecret = connection.GetAttr("oauthaccesstokensecret");
			string clientId = connection.GetAttr("oauthclientid");
			string clientSecret = connection.GetAttr("oauthclientsecret");
			bool useOAuth = false;
			if (!AttributeHelpers.YK(clientSecret))
			{
				settings.SetAttr("client_secret", clientSecret);
				useOAuth = true;
			}
			else if (!AttributeHelpers.YK(context.sr("oauthclientsecret")))
			{
				settings.SetAttr("client_secret", context.sr("oauthclientsecret"));
				useOAuth = true;
			}
			if (!AttributeHelpers.YK(clientId))
			{
				settings.SetAttr("client_id", clientId);
				useOAuth = true;
			}
			else if (!AttributeHelpers.YK(context.sr("oauthclientid")))
			{
				settings.SetAttr("client_id", context.sr("oauthclientid"));
				useOAuth = true;
			}
			// The browser launch command is copied whether or not OAuth is in use.
			if (!AttributeHelpers.YK(connection.GetAttr("OAuthLaunchBrowserCmd")))
			{
				settings.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
			}
			// The exception is thrown before the URI is built. Client and browser settings written
			// above stay on the bag, and nothing after this point is written.
			if (!AttributeHelpers.YK(companyName))
			{
				settings.SetAttr("company_name", companyName);
			}
			else
			{
				throw new ConnectorException("Connection", "A company name is required to connect to FreshBooks.");
			}
			settings.SetAttr("uri", "https://" + settings.GetAttr("company_name") + ".freshbooks.com/api/2.1/xml-in");
			if (useOAuth)
			{
				settings.SetAttr("version", "1.0");
				settings.SetAttr("sign_method", "PLAINTEXT");
				// Persisted tokens take precedence over entered ones, and both persisted values
				// must pass the check for either to be used. When only the entered pair is usable,
				// it is also stored under the _persist_ names on the connection bag, so a later
				// call takes the first branch. If neither pair is complete, no token is set and
				// nothing is thrown.
				if (!AttributeHelpers.YK(connection.GetAttr("_persist_oauthaccesstoken")) && !AttributeHelpers.YK(connection.GetAttr("_persist_oauthaccesstokensecret")))
				{
					settings.SetAttr("token", connection.GetAttr("_persist_oauthaccesstoken"));
					settings.SetAttr("token_secret", connection.GetAttr("_persist_oauthaccesstokensecret"));
				}
				else if (!AttributeHelpers.YK(accessToken) && !AttributeHelpers.YK(accessTokenSecret))
				{
					settings.SetAttr("token", accessToken);
					settings.SetAttr("token_secret", accessTokenSecret);
					connection.SetAttr("_persist_oauthaccesstoken", accessToken);
					connection.SetAttr("_persist_oauthaccesstokensecret", accessTokenSecret);
				}
			}
			else
			{
				// With no client id or secret from any source, the connection's "token" is
				// required and is sent as "user". Without it the call throws.
				if (!AttributeHelpers.YK(connection.GetAttr("token")))
				{
					settings.SetAttr("user", connection.GetAttr("token"));
				}
				else
				{
					throw new ConnectorException("Connection", "If not using OAuth, an authentication token must be specified.");
				}
			}
			// "location" overrides "_defaultlocation". The default is written without being
			// checked.
			if (!AttributeHelpers.YK(connection.GetAttr("location")))
			{
				settings.SetAttr("schemafilelocation", connection.GetAttr("location"));
			}
			else
			{
				settings.SetAttr("schemafilelocation", connection.GetAttr("_defaultlocation"));
			}
			// Verbosity defaults to 1 and is replaced by Mi's result when the input is present. It
			// is stored as a string, so no input gives "1".
			int verbosity = 1;
			if (!AttributeHelpers.YK(connection.GetAttr("verbosity")))
			{
				verbosity = AttributeHelpers.Mi(connection.GetAttr("verbosity"));
			}
			settings.SetAttr("Verbosity", string.Concat((object) verbosity));
			// A log file is forwarded only when verbosity is above 1. With the default of 1, a
			// configured logfile is dropped.
			if (!AttributeHelpers.YK(connection.GetAttr("logfile")) && verbosity > 1)
			{
				settings.SetAttr("Logfile", connection.GetAttr("logfile"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("httptestfile")))
			{
				settings.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("SSLCert")))
			{
				settings.SetAttr("SSLCert", connection.GetAttr("SSLCert"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("FirewallServer")))
			{
				settings.SetAttr("firewall_server", connection.GetAttr("FirewallServer"));
			}
			// Firewall type, proxy auto-detect and proxy auth scheme are upper-cased before being
			// stored. The remaining options are copied as given.
			if (!AttributeHelpers.YK(connection.GetAttr("FirewallType")))
			{
				settings.SetAttr("firewall_type", connection.GetAttr("FirewallType").ToUpper());
			}
			if (!AttributeHelpers.YK(connection.GetAttr("FirewallUser")))
			{
				settings.SetAttr("firewall_user", connection.GetAttr("FirewallUser"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("FirewallPassword")))
			{
				settings.SetAttr("firewall_password", connection.GetAttr("FirewallPassword"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("FirewallPort")))
			{
				settings.SetAttr("firewall_port", connection.GetAttr("FirewallPort"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxyAutoDetect")))
			{
				settings.SetAttr("proxy_auto", connection.GetAttr("ProxyAutoDetect").ToUpper());
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxyAuthScheme")))
			{
				settings.SetAttr("proxy_authscheme", connection.GetAttr("ProxyAuthScheme").ToUpper());
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxySSLType")))
			{
				settings.SetAttr("proxy_ssltype", connection.GetAttr("ProxySSLType"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxyServer")))
			{
				settings.SetAttr("proxy_server", connection.GetAttr("ProxyServer"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxyUser")))
			{
				settings.SetAttr("proxy_user", connection.GetAttr("ProxyUser"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxyPassword")))
			{
				settings.SetAttr("proxy_password", connection.GetAttr("ProxyPassword"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("ProxyPort")))
			{
				settings.SetAttr("proxy_port", connection.GetAttr("ProxyPort"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("Timeout")))
			{
				settings.SetAttr("timeout", connection.GetAttr("Timeout"));
			}
			if (!AttributeHelpers.YK(connection.GetAttr("UseManagedSecurityAPI")))
			{
				settings.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI"));
			}
		}
	}
}
