/*
 * Produces the URL a user visits to authorize access and returns it, with related values, as
 * request outputs. Execute merges Tj's result into the row through gs and checks OAuthVersion. It
 * then checks or writes defaults for sign method, response type, callback URL, timeout, proxy and
 * firewall. When OAuthFlow.J reports a custom flow it returns at once. Otherwise it requires an
 * authorization URL and a client id, builds an IAssertionSettings object and gets the URL from
 * OAuthFlow.p. The URL, token values, any PKCE verifier and, for OAuth 1.0, extra response entries
 * are written before Tb.
 */
using System;
namespace JiraConnector
{
	internal class UserAuthorizationUrlProvider : ExecutableOperation
	{
		public string DisplayName ()
		{
			string name = "";
			return name;
		}

		public void Execute (OperationRequest request)
		{
			ResultRow settings = request.TP ();
			settings.gs (request.Tj ());
			// OAuthVersion is checked before OAuthSettingsHelper.D runs, the reverse of
			// AccessTokenProvider's order.
			bool check = ConnectionStringParser.Kp (settings.gk ("OAuthVersion")) || ConnectionStringParser.tQ (settings.gk ("OAuthVersion"), "1.0") || ConnectionStringParser.tQ (settings.gk ("OAuthVersion"), "2.0");
			if (!check) {
				throw new ConfigurationException ("OAuthVersion should be set to one of these values: 1.0,2.0");
			}

			OAuthSettingsHelper.D (request, settings);
			check = !ConnectionStringParser.Kp (settings.gk ("SignMethod"));
			if (!check) {
				settings.Iz ("SignMethod", "HMAC-SHA1");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("SignMethod")) || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "HMAC-SHA1") || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "HMAC-SHA256") || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "RSA-SHA1") || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "PLAINTEXT");
				if (!check) {
					throw new ConfigurationException ("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
				}
			}

			// ResponseType defaults to CODE, and an unlisted value throws BatchException rather
			// than ConfigurationException.
			check = !ConnectionStringParser.Kp (settings.gk ("ResponseType"));
			if (!check) {
				settings.Iz ("ResponseType", "CODE");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("ResponseType")) || ConnectionStringParser.tQ (settings.gk ("ResponseType"), "CODE") || ConnectionStringParser.tQ (settings.gk ("ResponseType"), "IMPLICIT");
				if (!check) {
					throw new BatchException ("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
				}
			}

			check = !ConnectionStringParser.Kp (settings.gk ("CallbackUrl"));
			if (!check) {
				// When Kp holds for CallbackUrl, it is set to the local loopback address.
				settings.Iz ("CallbackUrl", "http://127.0.0.1/");
			}

			check = !ConnectionStringParser.Kp (settings.gk ("timeout"));
			if (!check) {
				settings.Iz ("timeout", "60");
			}

			check = !ConnectionStringParser.Kp (settings.gk ("proxy_auto"));
			if (!check) {
				settings.Iz ("proxy_auto", "FALSE");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("proxy_auto")) || ConnectionStringParser.tQ (settings.gk ("proxy_auto"), "TRUE") || ConnectionStringParser.tQ (settings.gk ("proxy_auto"), "FALSE");
				if (!check) {
					throw new ConfigurationException ("proxy_auto should be set to one of these values: TRUE,FALSE");
				}
			}

			check = !ConnectionStringParser.Kp (settings.gk (""));
			if (!check) {
				settings.Iz ("proxy_authscheme", "BASIC");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("")) || ConnectionStringParser.tQ (settings.gk (""), "BASIC") || ConnectionStringParser.tQ (settings.gk (""), "DIGEST") || ConnectionStringParser.tQ (settings.gk (""), "PROPRIETARY") || ConnectionStringParser.tQ (settings.gk (""), "NONE") || ConnectionStringParser.tQ (settings.gk (""), "NTLM") || ConnectionStringParser.tQ (settings.gk (""), "NEGOTIATE");
				if (!check) {
					throw new ConfigurationException ("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
				}
			}

			check = !ConnectionStringParser.Kp (settings.gk ("proxy_ssltype"));
			if (!check) {
				settings.Iz ("proxy_ssltype", "AUTO");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("proxy_ssltype")) || ConnectionStringParser.tQ (settings.gk ("proxy_ssltype"), "AUTO") || ConnectionStringParser.tQ (settings.gk ("proxy_ssltype"), "ALWAYS") || ConnectionStringParser.tQ (settings.gk ("proxy_ssltype"), "NEVER") || ConnectionStringParser.tQ (settings.gk ("proxy_ssltype"), "TUNNEL");
				if (!check) {
					throw new ConfigurationException ("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
				}
			}

			check = !ConnectionStringParser.Kp (settings.gk ("firewall_type"));
			if (!check) {
				settings.Iz ("firewall_type", "NONE");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("firewall_type")) || ConnectionStringParser.tQ (settings.gk ("firewall_type"), "NONE") || ConnectionStringParser.tQ (settings.gk ("firewall_type"), "TUNNEL") || ConnectionStringParser.tQ (settings.gk ("firewall_type"), "SOCKS4") || ConnectionStringParser.tQ (settings.gk ("firewall_type"), "SOCKS5");
				if (!check) {
					throw new ConfigurationException ("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
				}
			}

			OAuthFlow.p (settings);
			bool customFlow = OAuthFlow.J (settings);
			// A custom flow ends Execute here, with no outputs written and no call to Tb.
			check = !customFlow;
			if (!check) {
				return;
			}

			check = !ConnectionStringParser.Kp (settings.gk ("OAuthAuthorizationUrl"));
			if (!check) {
				throw new BatchException ("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
			}

			// Either OAuthClientId or client_id satisfies this check. The error is thrown only
			// when Kp holds for both.
			check = !ConnectionStringParser.Kp (settings.gk ("OAuthClientId")) || !ConnectionStringParser.Kp (settings.gk ("client_id"));
			if (!check) {
				throw new BatchException ("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
			}

			IAssertionSettings oauth = IAssertionSettings.Wc (settings);
			oauth.WA (request);
			// Here PKCE depends on UsePKCE alone, while AccessTokenProvider also skips it for the
			// refresh grant.
			bool usePkce = ConnectionStringParser.tn (settings.gk ("UsePKCE"), false);
			check = !usePkce;
			if (!check) {
				oauth.tV (true);
			}

			OAuthSettingsHelper.Y (oauth, settings);
			// The URL is built after WA, tV and OAuthSettingsHelper.Y, so it reflects the
			// request's values and the PKCE flag.
			string url = OAuthFlow.p (oauth, request, true);
			request.IO ("url", url);
			// AuthToken is written only when Kp does not hold for the token and OAuthVersion is
			// not exactly "2.0".
			check = ConnectionStringParser.Kp (oauth.U ()) || settings.gk ("OAuthVersion").Equals ("2.0");
			if (!check) {
				request.IO ("AuthToken", oauth.U ());
			}

			check = ConnectionStringParser.Kp (oauth.J ());
			if (!check) {
				request.IO ("AuthKey", oauth.J ());
			}

			check = !usePkce;
			if (!check) {
				// The verifier from Km is returned to the caller, who can pass it back as
				// PKCEVerifier to AccessTokenProvider, which requires it in WEB mode.
				request.IO ("PKCEVerifier", oauth.Km ());
			}

			// Extra entries are copied only when OAuthVersion is exactly "1.0" and
			// OAuthSettingsHelper.D(request) returns true.
			check = !settings.gk ("OAuthVersion").Equals ("1.0") || !OAuthSettingsHelper.D (request);
			if (!check) {
				CookieEnumerator keys = oauth.KI ().G ();
				while (keys.AO ()) {
					string key = (string)keys.Au ();
					// A key with a colon after its first character is cut to the text after the
					// first colon, e.g. "a:b" becomes "b". The shortened key is then used both as
					// the output name and for the lookup in KI().
					check = key.IndexOf (':') <= 0;
					if (!check) {
						key = StringSlicer.H (key, key.IndexOf (':') + 1);
					}

					OAuthSettingsHelper.S (request, key, (string)oauth.KI ().G ((object)key));
				}
			}

			request.Tb ();
		}
	}
}
