/*
 * Maps a user's connection values onto the parameter set an operation sends, choosing between
 * PayPal's live and sandbox hosts. Most values are passed to settings.PU under a new request key
 * only when StringUtility.oE returns false for them, so a value that fails that test leaves
 * settings as it was. The callback URL and refresh token first prefer a value already in settings,
 * then the connection value. A UseSandbox value of "true" switches every built-in endpoint to its
 * sandbox host, while explicit authorization and token URLs from the connection replace those
 * defaults.
 */
using System;
namespace App.Web
{
	/// <summary>
	/// Holds the connection setup shared by the PayPal operations
	/// </summary>
	internal class PayPalConnectionConfigurator
	{
		/// <summary>
		/// The constructor is private, so the class is used only through its static method.
		/// </summary>
		private PayPalConnectionConfigurator()
		{
		}

		/// <summary>
		/// Copies the connection values into the request parameters and fills in the OAuth, endpoint and credential defaults.
		/// </summary>
		/// <param name="IOperationContext"/> context The operation request.
		/// <param name="ConnectionProperties"/> connection The connection values set by the user.
		/// <param name="ConnectionProperties"/> settings The request parameters that receive the values.
		public static void ApplyConnectionDefaults(IOperationContext context, ConnectionProperties connection, ConnectionProperties settings)
		{
			
			// Called before the key mapping below, so any key this call places in settings can be
			// replaced by the later PU calls.
			StringUtility.oi(settings, connection);
			
			if(!StringUtility.oE(connection.qH("Version")))
			settings.PU("Version", connection.qH("Version"));
			if(!StringUtility.oE(connection.qH("OAuthAccessToken")))
			settings.PU("AccessToken", connection.qH("OAuthAccessToken"));
			if(!StringUtility.oE(connection.qH("OAuthLaunchBrowserCmd")))
			settings.PU("launch_browser_cmd", connection.qH("OAuthLaunchBrowserCmd"));
			// A callback_url already in settings is written back under the same key, so it wins
			// over OAuthCallbackURL; a local address is used only when both are empty.
			if(!StringUtility.oE(settings.qH("callback_url")))
			settings.PU("callback_url", settings.qH("callback_url"));
			else 
			if(!StringUtility.oE(connection.qH("OAuthCallbackURL")))
			settings.PU("callback_url", connection.qH("OAuthCallbackURL"));
			else
			settings.PU("callback_url", "http://localhost:33333");
			
			if(!StringUtility.oE(connection.qH("OAuthClientId")))
			settings.PU("client_id", connection.qH("OAuthClientId"));
			if(!StringUtility.oE(connection.qH("OAuthClientSecret")))
			settings.PU("client_secret", connection.qH("OAuthClientSecret"));
			// A refresh token already in settings under OAuthRefreshToken is written to
			// refresh_token ahead of the connection's value.
			if(!StringUtility.oE(settings.qH("OAuthRefreshToken")))
			settings.PU("refresh_token", settings.qH("OAuthRefreshToken"));
			else
			if(!StringUtility.oE(connection.qH("OAuthRefreshToken")))
			settings.PU("refresh_token", connection.qH("OAuthRefreshToken"));
			String useSandbox = connection.qH("UseSandbox");
			Boolean isOnSandBox = false;
			// UseSandbox is forwarded whenever it is set, but only StringUtility.b(value, "true")
			// turns on the sandbox hosts; a value such as "false" keeps the live ones.
			if(!StringUtility.oE(useSandbox))
			{
				settings.PU("UseSandbox", connection.qH("UseSandbox"));
				if(StringUtility.b(connection.qH("UseSandbox"), "true"))
				isOnSandBox = true;
			}
			
			String urlStay = "https://api.paypal.com/v1/";
			String urlStay2 = "https://api-3t.paypal.com/2.0";
			
			if(isOnSandBox)
			{
				urlStay = "https://api.sandbox.paypal.com/v1/";
				urlStay2 = "https://api-3t.sandbox.paypal.com/2.0";
			}
			
			// RestUrl and ClassicUrl are written on every call and have no connection override.
			settings.PU("RestUrl", urlStay);
			settings.PU("ClassicUrl", urlStay2);
			
			if(!StringUtility.oE(connection.qH("OAuthAuthorizationURL")))
			settings.PU("authorize_url", connection.qH("OAuthAuthorizationURL"));
			else{
				
				String url = "https://www.paypal.com/webapps/auth/protocol/openidconnect/v1/authorize";
				if(isOnSandBox)
				url = "https://www.sandbox.paypal.com/webapps/auth/protocol/openidconnect/v1/authorize";
				
				settings.PU("authorize_url", url);
			}
			// OAuth version falls back to "2.0" when OAuthVersion is not set.
			if(!StringUtility.oE(connection.qH("OAuthVersion")))
			settings.PU("version", connection.qH("OAuthVersion"));
			else
			settings.PU("version", "2.0");
			if(!StringUtility.oE(connection.qH("OAuthAccessTokenURL")))
			settings.PU("access_token_url", connection.qH("OAuthAccessTokenURL"));
			else
			{
				String url = "https://api.paypal.com/v1/oauth2/token";
				if(isOnSandBox)
				url = "https://api.sandbox.paypal.com/v1/oauth2/token";
				settings.PU("access_token_url", url);
			}
			if(!StringUtility.oE(connection.qH("")))
			settings.PU("__httptestfile", connection.qH(""));
			
			// BuildSoapRequest in PayPalServiceBase reads these three keys and raises error 500
			// for the first one missing.
			if(!StringUtility.oE(connection.qH("Username")))
			settings.PU("Username", connection.qH("Username"));
			if(!StringUtility.oE(connection.qH("Password")))
			settings.PU("Password", connection.qH("Password"));
			if(!StringUtility.oE(connection.qH("Signature")))
			settings.PU("Signature", connection.qH("Signature"));
		}
	}
}
