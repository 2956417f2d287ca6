/*
 * Gets an OAuth access token and writes the token values back onto the request as outputs. The row
 * from TP is merged with Tj's result, then OAuth, proxy and firewall values are checked, and
 * missing ones are written back into that row. The checks call Kp and tQ, and the row is written
 * through Iz. From the row an IAssertionSettings object is built, and the authtoken, authkey and
 * oauthverifier inputs are copied into it. Grant-specific options are set next: basic auth for
 * client credentials, a refresh URL, and PKCE. Then either the custom flow or OAuthFlow.t runs,
 * and the access token, secret, expiry, refresh token and other response entries are copied to the
 * request before Tb.
 */
using System;
namespace JiraConnector
{
	internal class AccessTokenProvider : ExecutableOperation
	{
		public string DisplayName ()
		{
			string name = "";
			return name;
		}

		public void Execute (OperationRequest request)
		{
			// The TP row passes through ConnectionStringParser.mt with Tj's result and through
			// OAuthSettingsHelper.D before any check, so the checks read the row as those calls
			// leave it.
			ResultRow settings = request.TP ();
			ConnectionStringParser.mt (request.Tj (), settings, false);
			OAuthSettingsHelper.D (request, settings);
			bool customFlow;
			bool check = ConnectionStringParser.Kp (settings.gk ("OAuthVersion")) || ConnectionStringParser.tQ (settings.gk ("OAuthVersion"), "1.0") || ConnectionStringParser.tQ (settings.gk ("OAuthVersion"), "2.0");
			if (!check) {
				throw new ConfigurationException ("OAuthVersion should be set to one of these values: 1.0,2.0");
			}

			// When Kp holds, SignMethod is written as HMAC-SHA1. Otherwise four methods are
			// accepted.
			check = !ConnectionStringParser.Kp (settings.gk ("SignMethod"));
			if (!check) {
				settings.Iz ("SignMethod", "HMAC-SHA1");
			} else {
				check = ConnectionStringParser.Kp (settings.gk ("SignMethod")) || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "HMAC-SHA1") || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "HMAC-SHA256") || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "RSA-SHA1") || ConnectionStringParser.tQ (settings.gk ("SignMethod"), "PLAINTEXT");
				if (!check) {
					throw new ConfigurationException ("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
				}
			}

			// GrantType accepts SAML_1 on top of the four grant types that
			// AccessTokenConfigValidator lists.
			check = ConnectionStringParser.Kp (settings.gk ("GrantType")) || ConnectionStringParser.tQ (settings.gk ("GrantType"), "CODE") || ConnectionStringParser.tQ (settings.gk ("GrantType"), "PASSWORD") || ConnectionStringParser.tQ (settings.gk ("GrantType"), "CLIENT") || ConnectionStringParser.tQ (settings.gk ("GrantType"), "REFRESH") || ConnectionStringParser.tQ (settings.gk ("GrantType"), "SAML_1");
			if (!check) {
				throw new ConfigurationException ("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");
			}

			// timeout is set to "60" when Kp holds for it.
			check = !ConnectionStringParser.Kp (settings.gk ("timeout"));
			if (!check) {
				settings.Iz ("timeout", "60");
			}

			// The proxy and firewall blocks share one pattern: write a default into the row when
			// Kp holds, otherwise require one of the listed literals.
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

			check = !ConnectionStringParser.Kp (settings.gk ("granttype"));
			if (!check) {
				settings.Iz ("granttype", "CODE");
			}

			// OAuthFlow.p and J see the row only after all defaults are written. J's result later
			// chooses between the custom flow and OAuthFlow.t.
			OAuthFlow.p (settings);
			customFlow = OAuthFlow.J (settings);
			// OAuthAccessTokenUrl is required, and it is checked only after OAuthFlow.p and J have
			// run on the row.
			check = !ConnectionStringParser.Kp (settings.gk ("OAuthAccessTokenUrl"));
			if (!check) {
				throw new ConfigurationException ("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");
			}

			IAssertionSettings oauth = IAssertionSettings.Wc (settings);
			// A request input is copied only when Kp holds for the current OAuth value and not for
			// the input, so a value already taken from the settings row wins.
			check = !ConnectionStringParser.Kp (oauth.U ()) || ConnectionStringParser.Kp (request.NT ("authtoken"));
			if (!check) {
				oauth.L (request.NT ("authtoken"));
			}

			check = !ConnectionStringParser.Kp (oauth.J ()) || ConnectionStringParser.Kp (request.NT ("authkey"));
			if (!check) {
				oauth.Z (request.NT ("authkey"));
			}

			check = !ConnectionStringParser.Kp (oauth.e ()) || ConnectionStringParser.Kp (request.NT ("oauthverifier"));
			if (!check) {
				oauth.L (request.NT ("oauthverifier"));
			}

			// WA and OAuthSettingsHelper.Y run after the inputs are copied, so both see the merged
			// OAuth state.
			oauth.WA (request);
			OAuthSettingsHelper.Y (oauth, settings);
			string grantType = oauth.KC ();
			// When StringSlicer.C matches the grant type against "client" and Kp holds for both D
			// and CI, the OAuth state is given the useBasicAuthToGetToken option.
			check = !StringSlicer.C (grantType, "client") || !ConnectionStringParser.Kp (oauth.D ()) || !ConnectionStringParser.Kp (oauth.CI ());
			if (!check) {
				oauth.VW ("useBasicAuthToGetToken");
			}

			// For the refresh grant, the refresh URL comes from OAuthRefreshTokenURL, and tE falls
			// back to oauth.K() for it.
			check = !ConnectionStringParser.tQ (grantType, "refresh");
			if (!check) {
				string refreshUrl = ConnectionStringParser.tE (settings.gk ("OAuthRefreshTokenURL"), oauth.K ());
				oauth.t (refreshUrl);
			}

			string authMode = ConnectionStringParser.tE (request.NT ("AuthMode"), "APP").ToUpper ();
			// PKCE is turned on only when UsePKCE gives true through tn and the grant is not
			// refresh, e.g. UsePKCE=true with grant REFRESH skips the whole block.
			bool usePkce = ConnectionStringParser.tn (settings.gk ("UsePKCE"), false) && !ConnectionStringParser.tQ (grantType, "refresh");
			check = !usePkce;
			if (!check) {
				oauth.tV (true);
				string verifier = settings.gk ("PKCEVerifier");
				// In WEB mode a PKCEVerifier setting is mandatory. In other modes it is passed on
				// only when Kp does not hold for it.
				check = !authMode.Equals ("WEB");
				if (!check) {
					check = !ConnectionStringParser.Kp (verifier);
					if (!check) {
						throw new ConfigurationException ("PKCEVerifier is required when getting access tokens with UsePKCE=true");
					}

					oauth.tW (verifier);
				} else {
					check = ConnectionStringParser.Kp (verifier);
					if (!check) {
						oauth.tW (verifier);
					}
				}
			}

			// When the custom flow applies, it replaces OAuthFlow.t entirely.
			check = !customFlow;
			if (!check) {
				OAuthFlow.J (oauth, request, true);
			} else {
				// Variant 1 is used for APP mode with any grant not matched as client. That path
				// rejects an active HTTP context unless the grant matches password. Other modes
				// and client grants use variant 0.
				check = !authMode.Equals ("APP") || StringSlicer.C (grantType, "client");
				if (!check) {
					check = StringSlicer.C (grantType, "password") || !IsHttpContextAvailable ();
					if (!check) {
						throw new BatchException ("OAuth", "HTTP context should be null when App mode is set.");
					}

					OAuthFlow.t (oauth, request, true, 1);
				} else {
					OAuthFlow.t (oauth, request, true, 0);
				}
			}

			// Each output is written only when Kp does not hold for its value.
			check = ConnectionStringParser.Kp (oauth.U ());
			if (!check) {
				request.IO ("OAuthAccessToken", oauth.U ());
			}

			check = ConnectionStringParser.Kp (oauth.J ());
			if (!check) {
				request.IO ("OAuthAccessTokenSecret", oauth.J ());
			}

			// Walks every key from KI(). expires_in goes to ExpiresIn and refresh_token to
			// OAuthRefreshToken. Any other key is copied under its own name, but only when
			// OAuthSettingsHelper.D(request) returns true.
			CookieEnumerator keys = oauth.KI ().G ();
			while (keys.AO ()) {
				string key = (string)keys.Au ();
				check = !StringSlicer.C (key, "expires_in");
				if (!check) {
					request.IO ("ExpiresIn", (string)oauth.KI ().G ((object)key));
				} else {
					check = !StringSlicer.C (key, "refresh_token");
					if (!check) {
						request.IO ("OAuthRefreshToken", (string)oauth.KI ().G ((object)key));
					} else {
						check = !OAuthSettingsHelper.D (request);
						if (!check) {
							OAuthSettingsHelper.S (request, key, (string)oauth.KI ().G ((object)key));
						}
					}
				}
			}

			// Tb runs after every output has been set.
			request.Tb ();
		}

		/// <summary>
		/// Same reflection probe as in AccessTokenConfigValidator: true only when
		/// HttpContext.Current is not null, and false on any exception.
		/// </summary>
		private bool IsHttpContextAvailable ()
		{
			bool result;
			try {
				System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadWithPartialName ("System.Web");
				byte[] token = assembly.GetName ().GetPublicKeyToken ();
				System.Text.StringBuilder hex = new System.Text.StringBuilder ();
				int index = 0;
				while (index < token.Length) {
					hex.Append (token [index].ToString ("x2"));
					index++;
				}

				string typeName = "System.Web.HttpContext, System.Web, Version=" + System.Environment.Version.Major + "." + System.Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + hex.ToString ();
				System.Type contextType = System.Type.GetType (typeName);
				System.Reflection.PropertyInfo currentProperty = contextType.GetProperty ("Current");
				object current = currentProperty.GetValue ((object)null, (object[])null);
				result = !(current == null);
			} catch (System.Exception) {
				result = false;
			}

			return result;
		}
	}
}
