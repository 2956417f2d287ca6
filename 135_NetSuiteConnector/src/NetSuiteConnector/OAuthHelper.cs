/*
 * Fills an OAuth request row with token, client, callback and JWT entries drawn from connection
 * settings. The Apply methods wrap a Connection in AuthSettingsAdapter and call the matching Add
 * method, so both entry points share one path over IAuthSettings. AddOAuth1Tokens and
 * AddOAuth2Tokens set the version and tokens, then call AddCommonOAuthSettings, which finishes by
 * calling AddJwtSettings. For several keys, a value already in the request wins over the setting,
 * and most settings are copied only when they pass the Ot check.
 */
using System;

namespace NetSuiteConnector
{
	internal class OAuthHelper
	{
		public OAuthHelper()
		{
		}

		public static string DefaultCallbackUrl = "http://localhost:33333";

		public static void ApplyOAuth1(Connection connection, SearchRow request, string embeddedClientId, string embeddedClientSecret, string callbackUrl)
		{
			AddOAuth1Tokens(new AuthSettingsAdapter(connection), request, embeddedClientId, embeddedClientSecret, callbackUrl);
		}

		public static void AddOAuth1Tokens(IAuthSettings settings, SearchRow request, string embeddedClientId, string embeddedClientSecret, string callbackUrl)
		{
			request.qB("version", "1.0");
			string tokenSecret = settings.qg("oauthaccesstokensecret");
			string token;

			// The non-persisted setting wins; the _persist_ variant is read only when the first
			// fails the Ot check. token_secret and token are set either way.
			if (StringUtil.Ot(tokenSecret)) {
				tokenSecret = settings.qg("_persist_oauthaccesstokensecret");
			}

			request.qB("token_secret", tokenSecret);
			token = settings.qg("oauthaccesstoken");

			if (StringUtil.Ot(token)) {
				token = settings.qg("_persist_oauthaccesstoken");
			}

			request.qB("token", token);
			AddCommonOAuthSettings(settings, request, embeddedClientId, embeddedClientSecret, callbackUrl);
		}

		public static void ApplyOAuth2(Connection connection, SearchRow request, string embeddedClientId, string embeddedClientSecret, string callbackUrl)
		{
			AddOAuth2Tokens(new AuthSettingsAdapter(connection), request, embeddedClientId, embeddedClientSecret, callbackUrl);
		}

		public static void AddOAuth2Tokens(IAuthSettings settings, SearchRow request, string embeddedClientId, string embeddedClientSecret, string callbackUrl)
		{
			// A token already in the request is kept over the setting. When neither passes the Ot
			// check, no token key is set; the refresh token follows the same rule.
			if (!StringUtil.Ot(request.Fa("OAuthAccessToken"))) {
				request.qB("token", request.Fa("OAuthAccessToken"));
			} else if (!StringUtil.Ot(settings.qg("OAuthAccessToken"))) {
				request.qB("token", settings.qg("OAuthAccessToken"));
			}

			if (!StringUtil.Ot(request.Fa("OAuthRefreshToken"))) {
				request.qB("refresh_token", request.Fa("OAuthRefreshToken"));
			} else if (!StringUtil.Ot(settings.qg("OAuthRefreshToken"))) {
				request.qB("refresh_token", settings.qg("OAuthRefreshToken"));
			}

			request.qB("version", "2.0");
			AddCommonOAuthSettings(settings, request, embeddedClientId, embeddedClientSecret, callbackUrl);
		}

		public static void AddCommonOAuthSettings(IAuthSettings settings, SearchRow request, string embeddedClientId, string embeddedClientSecret, string callbackUrl)
		{
			// Scope is copied only when the request has no scope and the setting has one.
			if (!(!StringUtil.Ot(request.Fa("scope")) || StringUtil.Ot(settings.qg("scope")))) {
				request.qB("scope", settings.qg("scope"));
			}

			if (!StringUtil.Ot(settings.qg("OAuthLaunchBrowserCmd"))) {
				request.qB("launch_browser_cmd", settings.qg("OAuthLaunchBrowserCmd"));
			}

			// The callback_url precedence is: the request's CallbackUrl, then the CallbackUrl
			// setting, then the callbackUrl argument.
			if (!StringUtil.Ot(request.Fa("CallbackUrl"))) {
				request.qB("callback_url", request.Fa("CallbackUrl"));
			} else if (!StringUtil.Ot(settings.qg("CallbackUrl"))) {
				request.qB("callback_url", settings.qg("CallbackUrl"));
			} else {
				request.qB("callback_url", callbackUrl);
			}

			if (!StringUtil.Ot(settings.qg("oauthclientid"))) {
				request.qB("client_id", settings.qg("oauthclientid"));
			}

			if (!StringUtil.Ot(settings.qg("oauthclientsecret"))) {
				request.qB("client_secret", settings.qg("oauthclientsecret"));
			}

			// Reached only when neither oauthclientid nor oauthclientsecret passes the Ot check.
			// ConnectorException2 is thrown unless the app setting matches the required value and
			// the request's callback flag is not true.
			if (!(!StringUtil.Ot(settings.qg("oauthclientid")) || !StringUtil.Ot(settings.qg("oauthclientsecret")))) {
				if (!StringUtil.yW(settings.qg("EvdeFenApp"), "CloudHub") || StringUtil.yV(request.Fa("UseEvdeFenCallback"), false)) {
					throw new ConnectorException2("OAuthException", "Custom OAuth credentials must be specified.");
				}

				string storedClientId = settings.qg("_embedded_clientid");
				string storedClientSecret = settings.qg("_embedded_clientsecret");
				byte[] key = new byte[] { 0, 0, 0, 0, 0, 0, 0 };
				string clientId = "";
				string clientSecret = "";

				// Values derived from the embedded id and secret are stored under the _embedded_
				// settings, so later calls reuse the stored pair. Without an embedded id, both
				// stay empty but are still sent.
				if (!StringUtil.Ot(embeddedClientId)) {
					if (StringUtil.Ot(storedClientId)) {
						try {
							clientId = StringUtil.kO(HmacSigner.J(StringUtil.kO(key), embeddedClientId));

							if (!StringUtil.Ot(embeddedClientSecret)) {
								clientSecret = StringUtil.kO(HmacSigner.J(StringUtil.kO(key), embeddedClientSecret));
							}

							settings.Dk("_embedded_clientid", clientId);
							settings.Dk("_embedded_clientsecret", clientSecret);
						} catch (Exception ex) {
							throw new ConnectorException2("", StringUtil.kl(ex));
						}
					} else {
						clientId = storedClientId;
						clientSecret = storedClientSecret;
					}
				}

				request.qB("client_id", clientId);
				request.qB("client_secret", clientSecret);
				request.qB("IsEvdeFenOAuth", "true");

				if (StringUtil.yV(request.Fa("UseEvdeFenCallback"), false)) {
					request.qB("state", request.Fa("callback_url"));
					request.qB("callback_url", "https://oauth.connector.example/oauth/");
				}
			} else if (StringUtil.yW(settings.qg("EvdeFenApp"), "CloudHub")) {
				request.qB("IsEvdeFenOAuth", "true");
				// state takes the callback_url chosen above before callback_url is replaced, so
				// the callback steps must run first.
				request.qB("state", request.Fa("callback_url"));
				request.qB("callback_url", "https://oauth.connector.example/oauth/");
			}

			if (!StringUtil.Ot(settings.qg(""))) {
				request.qB("authscheme", settings.qg(""));
			}

			AddJwtSettings(settings, request);
		}

		public static void ApplyJwtSettings(Connection connection, SearchRow request)
		{
			AddJwtSettings(new AuthSettingsAdapter(connection), request);
		}

		/// <summary>
		/// Each JWT setting that passes the Ot check is copied under its snake_case request key.
		/// </summary>
		public static void AddJwtSettings(IAuthSettings settings, SearchRow request)
		{
			if (!StringUtil.Ot(settings.qg("oauthusejwt"))) {
				request.qB("oauth_use_jwt", settings.qg("oauthusejwt"));
			}

			if (!StringUtil.Ot(settings.qg("OAuthJWTIssuer"))) {
				request.qB("jwt_issuer", settings.qg("OAuthJWTIssuer"));
			}

			if (!StringUtil.Ot(settings.qg("OAuthJWTSubject"))) {
				request.qB("jwt_subject", settings.qg("OAuthJWTSubject"));
			}

			if (!StringUtil.Ot(settings.qg("OAuthJWTValidityTime"))) {
				request.qB("jwt_validity_time", settings.qg("OAuthJWTValidityTime"));
			}

			if (!StringUtil.Ot(settings.qg("OAuthJWTCertType"))) {
				request.qB("jwt_cert_store_type", settings.qg("OAuthJWTCertType"));
			}

			string certificate = settings.qg("OAuthJWTCert");

			if (!StringUtil.Ot(certificate)) {
				request.qB("jwt_cert_store", certificate);
			}

			string authScheme = settings.qg("");

			// OAuthJWT, or auto with a certificate, turns on both JWT flags; the service-principal
			// certificate schemes turn on only the cert store flag. These run after the
			// oauthusejwt copy, so they override it.
			if (StringUtil.yW(authScheme, "OAuthJWT") || (StringUtil.yW(authScheme, "auto") && !StringUtil.Ot(certificate))) {
				request.qB("oauth_use_jwt", "true");
				request.qB("oauth_use_jwt_cert_store", "true");
			} else if (StringUtil.yW(authScheme, "AzureServicePrincipalCert") || (StringUtil.yW(authScheme, "AzureServicePrincipal") && !StringUtil.Ot(certificate))) {
				request.qB("oauth_use_jwt_cert_store", "true");
			}

			if (!StringUtil.Ot(settings.qg("OAuthJWTCertPassword"))) {
				request.qB("jwt_cert_store_password", settings.qg("OAuthJWTCertPassword"));
			}

			if (!StringUtil.Ot(settings.qg("OAuthJWTCertSubject"))) {
				request.qB("jwt_cert_subject", settings.qg("OAuthJWTCertSubject"));
			}
		}
	}
}
