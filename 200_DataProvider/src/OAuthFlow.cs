/*
 * Drives OAuth 1.0 and 2.0 token acquisition for a RequestSigner. Each network step copies
 * settings from the signer into a new OAuthRequestBuilder, lets the builder make the call, and
 * then writes tokens, status, raw response and extra response parameters back to the signer and,
 * unless quiet, to the RequestContext outputs. DispatchGrant picks one of three paths: a password
 * grant, an interactive browser login, or a direct exchange of an existing code. The interactive
 * path runs RunBrowserLogin, which starts a local redirect listener, builds the authorization URL,
 * opens the browser and waits, before ExchangeToken trades the code for a token. The signer's
 * params collection is shared by these steps: it supplies extra request parameters and also
 * receives response parameters.
 */
using System;
namespace DataProvider
{
	/// <summary>
	/// Every member is static and works only on its arguments, so the class holds no state between
	/// calls.
	/// </summary>
	internal class OAuthFlow
	{
		/// <summary>
		/// Returns the authorization URL for the signer. For version 1.0 it first fetches a request
		/// token and stores it as the signer's access token, so GetAuthorizationUrl can embed it.
		/// For 2.0 it sets the grant type and, with PKCE, the code challenge. Any other version
		/// skips both and only builds the URL. When quiet is true nothing goes to context outputs,
		/// which is how RunBrowserLogin calls it.
		/// </summary>
		public static string BuildAuthorizationUrl(RequestSigner settings, RequestContext context, bool quiet)
		{
			// The builder is constructed from the signer's HTTP request when there is one,
			// otherwise from the context.
			bool flag = settings.GetHttpRequest() == null;
			OAuthRequestBuilder builder;
			if (!flag)
			{
				builder = new OAuthRequestBuilder(settings.GetHttpRequest());
			}
			else
			{
				builder = new OAuthRequestBuilder(context);
			}
			// flag2 stays true only if FetchRequestToken throws, which lets the finally block tell
			// a failed fetch from a completed one.
			bool flag2 = false;
			// A null or empty version becomes 1.0, and this same text later picks the branch, so
			// an unset version takes the request-token path.
			string text = StringUtil.Coalesce(settings.GetOAuthVersion(), "1.0");
			builder.SetVersion(text);
			// An explicit authorization callback URL takes precedence. Otherwise the general
			// callback URL is used. If that equals the fixed hosted redirect URL,
			// PrepareRedirectState first validates the state parameter and may rewrite the
			// callback URL, which is read right after.
			flag = StringUtil.IsEmpty(settings.GetAuthorizationCallbackUrl());
			if (!flag)
			{
				builder.SetCallbackUrl(settings.GetAuthorizationCallbackUrl());
			}
			else
			{
				flag = "https://oauth.evdefen.example/oauth/".Equals(settings.GetCallbackUrl());
				if (flag)
				{
					OAuthFlow.PrepareRedirectState(settings);
				}
				builder.SetCallbackUrl(settings.GetCallbackUrl());
			}
			builder.SetClientId(settings.GetClientId());
			builder.SetClientSecret(settings.GetClientSecret());
			builder.SetOtherOptions(settings.GetOtherOptions());
			builder.SetSignMethod(settings.GetSignMethod());
			builder.SetSignKey(settings.GetSignKey());
			builder.SetRealm(settings.GetRealm());
			builder.SetSslAcceptServerCert(settings.GetSslAcceptServerCert());
			// A null or empty subject is passed as an empty string.
			builder.SetSslServerCertSubject((!StringUtil.IsEmpty(settings.GetSslServerCertSubject())) ? settings.GetSslServerCertSubject() : "");
			builder.SetSslCertStore(settings.GetSslCertStore());
			builder.SetSslCertPassword(settings.GetSslCertPassword());
			OAuthFlow.ApplyProxySettings(builder, settings);
			flag = !text.Equals("1.0");
			if (!flag)
			{
				builder.SetRequestTokenUrl(settings.GetRequestTokenUrl());
				OAuthFlow.CopyParams(settings, builder);
				try
				{
					// Set just before the call and cleared just after it, so it stays true only
					// when the fetch throws.
					flag2 = true;
					builder.FetchRequestToken(settings.GetVerifier());
					flag2 = false;
					// Outputs are written only when not quiet and a context exists, but the signer
					// is updated in every successful case.
					flag = (quiet || context == null);
					if (!flag)
					{
						context.SetOutput("token", builder.GetToken());
						context.SetOutput("token_secret", builder.GetTokenSecret());
					}
					// The request token is stored in the access-token fields. GetAuthorizationUrl
					// later reads GetAccessToken, which is how the 1.0 request token reaches the
					// URL.
					settings.SetAccessToken(builder.GetToken());
					settings.SetAccessTokenSecret(builder.GetTokenSecret());
				}
				finally
				{
					// Runs on success and on failure, so the last status and response are recorded
					// even when the fetch throws.
					settings.SetLastStatus(builder.GetLastStatus());
					settings.SetLastResponse(builder.GetLastResponse());
					flag = (context == null);
					if (!flag)
					{
						// Response parameters other than the token pair either go straight to
						// context outputs under a param: prefix or, in quiet mode, are collected
						// here.
						CookieJar parameters = new CookieJar();
						for (int i = 0; i < builder.GetParamCount(); i++)
						{
							string name = builder.GetParamName(i).ToLower();
							// Names are compared lowercased, so any casing of oauth_token or
							// oauth_token_secret is skipped, while the output key keeps the
							// original casing.
							flag = (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret"));
							if (!flag)
							{
								continue;
							}
							flag = !quiet;
							if (flag)
							{
								context.SetOutput("param:" + builder.GetParamName(i), builder.GetParamValue(i));
							}
							else
							{
								parameters.Put("param:" + builder.GetParamName(i), builder.GetParamValue(i));
							}
						}
						flag = !quiet;
						if (!flag)
						{
							// In quiet mode the collected parameters replace the signer's params
							// collection entirely.
							settings.SetParams(parameters);
						}
						else
						{
							flag = !flag2;
							if (flag)
							{
								context.SetStatus("ERROR", "");
							}
						}
					}
				}
			}
			else
			{
				// Versions other than 1.0 and 2.0 get no extra configuration here.
				flag = !text.Equals("2.0");
				if (flag)
				{
				}
				else
				{
					// A null grant type is sent as an empty string.
					builder.SetGrantType(StringUtil.Coalesce(settings.GetGrantType(), ""));
					OAuthFlow.CopyParams(settings, builder);
					flag = !settings.GetUsePkce();
					if (flag)
					{
					}
					else
					{
						// A verifier already on the signer is reused, so the challenge stays
						// consistent with the verifier ExchangeToken later sends. A new one is
						// created only when none is set.
						flag = !StringUtil.IsEmpty(settings.GetCodeVerifier());
						if (!flag)
						{
							string text2 = StringUtil.Coalesce(context.GetSetting(""), context.GetSetting(""));
							string text3 = "";
							flag = settings.GetHttpRequest() == null;
							if (!flag)
							{
								text3 = settings.GetHttpRequest().GetRequestData();
							}
							bool flag3 = !StringUtil.IsEmpty(text2) || !StringUtil.IsEmpty(text3);
							settings.SetCodeVerifier(PkceHelper.CreateCodeVerifier(flag3));
						}
						// The method and the challenge are both derived from the signer, so the
						// verifier must already be set, which the branch above ensures.
						builder.SetCodeChallengeMethod(PkceHelper.GetChallengeMethod(settings));
						builder.SetCodeChallenge(PkceHelper.ComputeCodeChallenge(settings));
					}
				}
			}
			// Built from the signer, its access token (the 1.0 request token, if one was fetched)
			// and the configured authorization endpoint.
			string text4 = builder.GetAuthorizationUrl(settings, settings.GetAccessToken(), settings.GetAuthorizationUrl());
			flag = (quiet || context == null);
			if (!flag)
			{
				context.SetOutput("url", text4);
				context.Flush();
			}
			return text4;
		}
		/// <summary>
		/// Exchanges for an access token. For 1.0 it sends the request token and secret. For 2.0 it
		/// configures JWT bearer or client assertion, or else the grant type and PKCE verifier. The
		/// token endpoint is called with options taken from OtherOptions. Afterwards the signer's
		/// access token, expiry and refresh token are updated, and other response parameters go to
		/// outputs or to the signer's params.
		/// </summary>
		public static void ExchangeToken(RequestSigner settings, RequestContext context, bool quiet)
		{
			bool flag = settings.GetHttpRequest() == null;
			OAuthRequestBuilder builder;
			if (!flag)
			{
				builder = new OAuthRequestBuilder(settings.GetHttpRequest());
			}
			else
			{
				builder = new OAuthRequestBuilder(context);
			}
			// Stays true only if RequestAccessToken throws, so the finally block can set the ERROR
			// status for failures alone.
			bool flag2 = false;
			string text = StringUtil.Coalesce(settings.GetOAuthVersion(), "1.0");
			builder.SetVersion(text);
			builder.SetCallbackUrl(settings.GetCallbackUrl());
			builder.SetClientId(settings.GetClientId());
			builder.SetClientSecret(settings.GetClientSecret());
			builder.SetTokenHeaderName(settings.GetTokenHeaderName());
			builder.SetTokenPrefix(settings.GetTokenPrefix());
			builder.SetRealm(settings.GetRealm());
			builder.SetOtherOptions(settings.GetOtherOptions());
			builder.SetSignMethod(settings.GetSignMethod());
			builder.SetSignKey(settings.GetSignKey());
			builder.SetTimeout(settings.GetTimeout());
			OAuthFlow.ApplyProxySettings(builder, settings);
			flag = !text.Equals("1.0");
			if (!flag)
			{
				builder.SetToken(settings.GetToken());
				builder.SetTokenSecret(settings.GetTokenSecret());
				builder.SetRequestTokenUrl(settings.GetRequestTokenUrl());
			}
			else
			{
				flag = !text.Equals("2.0");
				if (!flag)
				{
					builder.SetUseJwtBearer(settings.GetUseJwtBearer());
					builder.SetUseJwtClientAssertion(settings.GetUseJwtClientAssertion());
					// An assertion is built whenever either JWT mode is on.
					flag = (!settings.GetUseJwtClientAssertion() && !settings.GetUseJwtBearer());
					if (!flag)
					{
						builder.SetAssertion(JwtAssertionBuilder.BuildAssertion(settings));
					}
					// In JWT bearer mode the grant type and PKCE verifier are not set at all.
					flag = settings.GetUseJwtBearer();
					if (!flag)
					{
						builder.SetGrantType(StringUtil.Coalesce(settings.GetGrantType(), ""));
						flag = !settings.GetUsePkce();
						if (!flag)
						{
							builder.SetCodeVerifier(settings.GetCodeVerifier());
						}
					}
				}
			}
			// Signer params are added to the request for every version.
			OAuthFlow.CopyParams(settings, builder);
			// Custom post data is sent form-encoded. Empty post data leaves the builder's own body
			// and content type untouched.
			string text2 = settings.GetPostData();
			flag = !StringUtil.IsEmpty(text2);
			if (!flag)
			{
			}
			else
			{
				builder.SetPostData(text2);
				builder.SetContentType("application/x-www-form-urlencoded");
			}
			try
			{
				flag2 = true;
				// OtherOptions is compared as a whole string, so at most one of these options
				// applies. For example, useBasicAuthToGetToken sets only the basic-auth flag, and
				// a value listing several options matches none of them. The defaults are: do not
				// encrypt the secret, do not use basic auth, include credentials.
				string text3 = settings.GetOtherOptions();
				bool flag3 = false;
				bool flag4 = false;
				bool flag5 = true;
				flag = !StringUtil.IsEmpty(text3);
				if (!flag)
				{
				}
				else
				{
					flag = !text3.Equals("shouldEncryptSecret");
					if (flag)
					{
					}
					else
					{
						flag3 = true;
					}
					flag = !text3.Equals("useBasicAuthToGetToken");
					if (flag)
					{
					}
					else
					{
						flag4 = true;
					}
					flag = !text3.Equals("sendAuthViaPostData");
					if (flag)
					{
					}
					else
					{
						flag4 = false;
					}
					// This check alone ignores case.
					flag = !StringUtil.EqualsIgnoreCase(text3, "notIncludeCredentials");
					if (!flag)
					{
						flag5 = false;
					}
				}
				builder.SetExtraHeaders(settings.GetExtraHeaders());
				builder.SetSslAcceptServerCert(settings.GetSslAcceptServerCert());
				builder.SetSslServerCertSubject((!StringUtil.IsEmpty(settings.GetSslServerCertSubject())) ? settings.GetSslServerCertSubject() : "");
				builder.SetSslCertStore(settings.GetSslCertStore());
				builder.SetSslCertPassword(settings.GetSslCertPassword());
				// The three flags go in this order: encrypt secret, basic auth, include
				// credentials. The params passed here are the same collection that the finally
				// block may then add response values to.
				builder.RequestAccessToken(settings.GetAccessTokenUrl(), settings.GetAuthCode(), settings.GetRefreshToken(), flag3, flag4, flag5, settings.GetResource(), settings.GetParams(), settings.GetResponseFormat());
				flag2 = false;
				settings.SetAccessToken(builder.GetToken());
				settings.SetAccessTokenSecret(builder.GetTokenSecret());
				flag = (quiet || context == null);
				if (!flag)
				{
					context.SetOutput("token", builder.GetToken());
					context.SetOutput("token_secret", builder.GetTokenSecret());
				}
			}
			finally
			{
				// Runs whether or not the request threw, so status, response and any returned
				// parameters are captured in both cases.
				settings.SetLastStatus(builder.GetLastStatus());
				settings.SetLastResponse(builder.GetLastResponse());
				for (int i = 0; i < builder.GetParamCount(); i++)
				{
					string text4 = builder.GetParamName(i).ToLower();
					// expires_in is parsed as an integer, with -1 when it is not numeric.
					// refresh_token replaces the stored one. Both are still copied on as ordinary
					// parameters, because only the token names and access_token are skipped below.
					flag = !text4.Equals("expires_in");
					if (!flag)
					{
						settings.SetExpiresIn(StringUtil.ToInt(builder.GetParamValue(i), -1));
					}
					else
					{
						flag = !text4.Equals("refresh_token");
						if (!flag)
						{
							settings.SetRefreshToken(builder.GetParamValue(i));
						}
					}
					flag = (!text4.Equals("oauth_token") && !text4.Equals("oauth_token_secret") && !text4.Equals("access_token"));
					if (!flag)
					{
						continue;
					}
					flag = (quiet || context == null);
					if (!flag)
					{
						context.SetOutput("param:" + builder.GetParamName(i), StringUtil.Coalesce(builder.GetParamValue(i), ""));
					}
					else
					{
						// Without outputs, values are added to the signer's params under their
						// plain names, with no param: prefix. Null values become empty strings.
						settings.GetParams().Put(builder.GetParamName(i), StringUtil.Coalesce(builder.GetParamValue(i), ""));
					}
				}
				// ERROR is set only when the request threw and outputs are enabled.
				flag = (!flag2 || quiet || context == null);
				if (!flag)
				{
					context.SetStatus("ERROR", "");
				}
			}
			// Flush runs only after a successful request, because an exception leaves the method
			// from the finally block.
			flag = (quiet || context == null);
			if (!flag)
			{
				context.Flush();
			}
		}

		/// <summary>
		/// Configures a builder from the signing request and the signer's settings, including
		/// token, secret and nonce, and returns what builder.Sign produces for the given url and
		/// method.
		/// </summary>
		public static string BuildSignedRequest(RequestSigner settings, string url, string method)
		{
			OAuthRequestBuilder builder = new OAuthRequestBuilder(settings.GetSigningRequest());
			builder.SetClientId(settings.GetClientId());
			builder.SetClientSecret(settings.GetClientSecret());
			builder.SetRequestTokenUrl(settings.GetRequestTokenUrl());
			builder.SetCallbackUrl(settings.GetCallbackUrl());
			builder.SetContentType(settings.GetContentType());
			builder.SetVersion(settings.GetOAuthVersion());
			builder.SetOtherOptions(settings.GetOtherOptions());
			builder.SetSignMethod(settings.GetSignMethod());
			builder.SetSignKey(settings.GetSignKey());
			builder.SetHttpMethod(settings.GetHttpMethod());
			builder.SetSslAcceptServerCert(settings.GetSslAcceptServerCert());
			builder.SetSslCertStore(settings.GetSslCertStore());
			builder.SetSslServerCertSubject(builder.GetSslCertStore());
			builder.SetSslCertPassword(builder.GetSslCertPassword());
			OAuthFlow.ApplyProxySettings(builder, settings);
			// Any exception from setting the post data is rethrown wrapped in a ParseException.
			try
			{
				builder.SetPostData(settings.GetPostData());
			}
			catch (Exception ex)
			{
				throw new ParseException(ex);
			}
			builder.SetToken(settings.GetToken());
			builder.SetTokenSecret(settings.GetTokenSecret());
			builder.SetNonce(settings.GetNonce());
			string result = builder.Sign(url, method);
			return result;
		}
		/// <summary>
		/// The password grant runs when grantMode is 3 or the grant type is password in any case.
		/// grantMode 1 runs the interactive browser flow, and every other value exchanges an
		/// existing code. Because the || short-circuits only when grantMode is 3, the grant type
		/// must be non-null in every other case.
		/// </summary>
		public static void DispatchGrant(RequestSigner settings, RequestContext context, bool quiet, int grantMode)
		{
			bool flag = grantMode == 3 || settings.GetGrantType().ToLower().Equals("password");
			if (flag)
			{
				OAuthFlow.RequestPasswordToken(settings, context, quiet);
			}
			else
			{
				flag = (grantMode == 1);
				if (flag)
				{
					OAuthFlow.RunInteractiveGrant(settings, context, quiet);
				}
				else
				{
					OAuthFlow.ExchangeWithVerifier(settings, context, quiet);
				}
			}
		}

		/// <summary>
		/// Copies user-facing attribute names onto the lowercase keys the flow reads.
		/// </summary>
		public static void CopyOAuthSettings(AttributeCollection2 attributes)
		{
			StringUtil.SetAttribute(attributes, "token", attributes.GetValue("OAuthAccessToken"));
			StringUtil.SetAttribute(attributes, "token_secret", attributes.GetValue("OAuthAccessTokenSecret"));
			StringUtil.SetAttribute(attributes, "authorize_url", attributes.GetValue("OAuthAuthorizationUrl"));
			StringUtil.SetAttribute(attributes, "access_token_url", attributes.GetValue("OAuthAccessTokenUrl"));
			StringUtil.SetAttribute(attributes, "callback_url", attributes.GetValue("CallbackUrl"));
			StringUtil.SetAttribute(attributes, "include_callback_url", attributes.GetValue("IncludeCallbackURL"));
			StringUtil.SetAttribute(attributes, "client_id", attributes.GetValue("OAuthClientId"));
			StringUtil.SetAttribute(attributes, "client_secret", attributes.GetValue("OAuthClientSecret"));
			// Both lines write grant_type, and the GrantType value is written second.
			StringUtil.SetAttribute(attributes, "grant_type", attributes.GetValue("ResponseType"));
			StringUtil.SetAttribute(attributes, "grant_type", attributes.GetValue("GrantType"));
			StringUtil.SetAttribute(attributes, "other_options", attributes.GetValue("OtherOptions"));
			StringUtil.SetAttribute(attributes, "post_data", attributes.GetValue("PostData"));
			StringUtil.SetAttribute(attributes, "refresh_token", attributes.GetValue("OAuthRefreshToken"));
			StringUtil.SetAttribute(attributes, "request_token_url", attributes.GetValue("OAuthRequestTokenUrl"));
			StringUtil.SetAttribute(attributes, "sign_method", attributes.GetValue("SignMethod"));
			StringUtil.SetAttribute(attributes, "version", attributes.GetValue("OAuthVersion"));
			// Each OAuthParam:name key becomes param:name. Substring(11) drops the 11-character
			// prefix OAuthParam:, so OAuthParam:scope is copied to param:scope.
			string[] array = attributes.FindKeys("OAuthParam:*");
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text = array2[i];
				StringUtil.SetAttribute(attributes, "param:" + text.Substring(11), attributes.GetValue(text));
			}
		}

		/// <summary>
		/// Returns true and maps the JWT attributes when either boolean flag is true or a JWT
		/// certificate or key is given. Otherwise it changes nothing and returns false.
		/// </summary>
		public static bool ApplyJwtSettings(AttributeCollection2 attributes)
		{
			bool flag = StringUtil.ToBool(attributes.GetValue("oauthusejwt"), false) || !StringUtil.IsEmpty(attributes.GetValue("OAuthJWTCert")) || !StringUtil.IsEmpty(attributes.GetValue("OAuthJWTEncryptionKey")) || StringUtil.ToBool(attributes.GetValue("oauth_use_jwt"), false);
			if (flag)
			{
				// Once JWT is detected, both the JWT flag and the certificate-store flag are
				// forced on.
				StringUtil.SetAttribute(attributes, "oauth_use_jwt", "true");
				StringUtil.SetAttribute(attributes, "oauth_use_jwt_cert_store", "true");
				StringUtil.SetAttribute(attributes, "jwt_audience", attributes.GetValue("OAuthJWTAudience"));
				StringUtil.SetAttribute(attributes, "jwt_issuer", attributes.GetValue("OAuthJWTIssuer"));
				StringUtil.SetAttribute(attributes, "jwt_subject", attributes.GetValue("OAuthJWTSubject"));
				StringUtil.SetAttribute(attributes, "jwt_validity_time", attributes.GetValue("OAuthJWTValidityTime"));
				// The signature algorithm defaults to RS256 when none is given.
				StringUtil.SetAttribute(attributes, "jwt_signature_algorithm", StringUtil.Coalesce(attributes.GetValue("OAuthJWTEncryption"), "RS256"));
				StringUtil.SetAttribute(attributes, "jwt_signature_key", attributes.GetValue("OAuthJWTEncryptionKey"));
				StringUtil.SetAttribute(attributes, "jwt_cert_subject", attributes.GetValue("OAuthJWTCertSubject"));
				StringUtil.SetAttribute(attributes, "jwt_cert_store", attributes.GetValue("OAuthJWTCert"));
				StringUtil.SetAttribute(attributes, "jwt_cert_store_type", attributes.GetValue("OAuthJWTCertType"));
				StringUtil.SetAttribute(attributes, "jwt_cert_store_password", attributes.GetValue("OAuthJWTCertPassword"));
				bool flag2 = !StringUtil.IsEmpty(attributes.GetValue("OAuthJWTHeaders"));
				if (flag2)
				{
					// OAuthJWTHeaders is read as comma-separated name=value pairs. The names and
					// values are stored at matching indexes, so a=1,b=2 puts a and 1 at index 0,
					// and b and 2 at index 1.
					string[] array = StringUtil.Split(attributes.GetValue("OAuthJWTHeaders"), ",");
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i];
						string[] array2 = StringUtil.Split(text, "=");
						attributes.SetIndexedValue("jwt_extraHeaderParams", array2[0], i);
						attributes.SetIndexedValue("jwt_extraHeaderParamsValue", array2[1], i);
					}
				}
				StringUtil.SetAttribute(attributes, "jwt_scope", attributes.GetValue("Scope"));
			}
			return flag;
		}

		/// <summary>
		/// Copies the SSL certificate, firewall, proxy and recording options into the builder's
		/// config under fixed keys. Every method here that creates a builder calls it.
		/// </summary>
		private static void ApplyProxySettings(OAuthRequestBuilder builder, RequestSigner settings)
		{
			builder.SetConfig("SSLCert", settings.GetSslCert());
			builder.SetConfig("firewall_server", settings.GetFirewallServer());
			builder.SetConfig("firewall_type", settings.GetFirewallType());
			builder.SetConfig("firewall_user", settings.GetFirewallUser());
			builder.SetConfig("firewall_password", settings.GetFirewallPassword());
			builder.SetConfig("firewall_port", settings.GetFirewallPort());
			builder.SetConfig("proxy_auto", settings.GetProxyAuto());
			builder.SetConfig("proxy_authscheme", settings.GetProxyAuthScheme());
			builder.SetConfig("proxy_ssltype", settings.GetProxySslType());
			builder.SetConfig("proxy_server", settings.GetProxyServer());
			builder.SetConfig("proxy_user", settings.GetProxyUser());
			builder.SetConfig("proxy_password", settings.GetProxyPassword());
			builder.SetConfig("proxy_port", settings.GetProxyPort());
			builder.SetConfig("recordtofile", settings.GetRecordToFile());
		}

		/// <summary>
		/// Every path ends in a throw. The detail text joins code and description with ': ' and
		/// appends the uri in parentheses. For example, code invalid_grant, description expired and
		/// uri u give 'invalid_grant: expired (more details at u)'. The error's own message is
		/// added only when code, description and uri are all empty. A non-null error is also passed
		/// as an argument to the created exception.
		/// </summary>
		public static void ThrowOAuthError(Exception error, HttpRequest response, string code, string description, string uri)
		{
			string text = "Failed to retrieve OAuth token information.";
			string text2 = "";
			string text3 = StringUtil.Coalesce(code, "");
			string text4 = StringUtil.Coalesce(description, "");
			string text5 = StringUtil.Coalesce(uri, "");
			bool flag = !text3.Equals("");
			if (!flag)
			{
			}
			else
			{
				text2 += text3;
			}
			flag = !text4.Equals("");
			if (!flag)
			{
			}
			else
			{
				flag = !text3.Equals("");
				if (!flag)
				{
				}
				else
				{
					text2 += ": ";
				}
				text2 += text4;
			}
			flag = !text5.Equals("");
			if (!flag)
			{
			}
			else
			{
				text2 = text2 + " (more details at " + text5 + ")";
			}
			flag = StringUtil.IsEmpty(text2);
			if (!flag)
			{
				text = text + " " + text2;
			}
			else
			{
				flag = (error == null);
				if (flag)
				{
				}
				else
				{
					text = text + " " + StringUtil.GetMessage(error);
				}
			}
			flag = (error == null);
			if (flag)
			{
				throw ValidationHelper.Create("OAuthException", text, new object[0]);
			}
			throw ValidationHelper.Create("OAuthException", text, new object[]
			{
				error
			});
		}

		/// <summary>
		/// Turns an existing auth code into a verifier where applicable, then runs the token
		/// exchange.
		/// </summary>
		private static void ExchangeWithVerifier(RequestSigner settings, RequestContext context, bool quiet)
		{
			OAuthFlow.DecodeVerifier(settings);
			OAuthFlow.ExchangeToken(settings, context, quiet);
		}

		/// <summary>
		/// Without an auth code it runs the browser login and, if that reports no response, throws
		/// with the error code, description and uri held by the signer. With a code it only decodes
		/// it. It then rebuilds params, adds scope for saml_1, notifies callbacks, and exchanges
		/// the token, except for 2.0 with an implicit or unknown grant type, where no exchange
		/// follows.
		/// </summary>
		private static void RunInteractiveGrant(RequestSigner settings, RequestContext context, bool quiet)
		{
			bool flag = true;
			bool flag2 = !StringUtil.IsEmpty(settings.GetAuthCode());
			if (!flag2)
			{
				flag = OAuthFlow.RunBrowserLogin(settings, context);
			}
			else
			{
				OAuthFlow.DecodeVerifier(settings);
			}
			flag2 = flag;
			if (!flag2)
			{
				OAuthFlow.ThrowOAuthError(null, null, settings.GetErrorCode(), settings.GetErrorDescription(), settings.GetErrorUri());
			}
			else
			{
				// Params are replaced by the context attributes matching param:*, discarding
				// anything collected earlier.
				settings.SetParams(StringUtil.GetMatching(context.GetAttributes(), "param:*"));
				// Scope is added only for a saml_1 grant with a non-empty scope that params does
				// not already contain.
				flag2 = (settings.GetParams().ContainsKey("scope") || StringUtil.IsEmpty(settings.GetScope()) || !StringUtil.EqualsIgnoreCase(settings.GetGrantType(), "saml_1"));
				if (!flag2)
				{
					settings.GetParams().Put("scope", settings.GetScope());
				}
				flag2 = (settings.GetCallbacks() != null);
				if (!flag2)
				{
				}
				else
				{
					settings.GetCallbacks().Notify(settings, CallbackMode.Default);
				}
				flag2 = (settings.GetOAuthVersion().Equals("2.0") && (StringUtil.EqualsIgnoreCase(settings.GetGrantType(), "implicit") || StringUtil.EqualsIgnoreCase(settings.GetGrantType(), "unknown")));
				if (!flag2)
				{
					OAuthFlow.ExchangeToken(settings, context, quiet);
				}
			}
		}

		/// <summary>
		/// Starts a local redirect listener, works out the callback URL and the host and port to
		/// listen on, and builds the authorization URL. When the signer's HTTP request carries
		/// request data, it completes the flow through OfflineTestRunner and returns true.
		/// Otherwise it opens the browser and polls until the listener stops or BrowserTimeout
		/// seconds pass. It returns whether the listener got a response and throws on timeout. The
		/// finally block stops an active listener on every exit.
		/// </summary>
		public static bool RunBrowserLogin(RequestSigner settings, RequestContext context)
		{
			bool result = false;
			// Checked first, so a missing desktop on Unix fails before any listener starts.
			OAuthFlow.EnsureBrowserAvailable();
			bool flag = StringUtil.ToBool(context.GetSetting("IsEvdeFenOAuth"), false);
			ConnectionContext connection = (ConnectionContext)context.GetObject("Connection");
			OAuthRedirectListener listener = new OAuthRedirectListener(settings);
			// Custom success and failure pages from context settings replace the generated ones
			// and are unescaped before use.
			bool flag2 = StringUtil.IsEmpty(context.GetSetting("OEMOAuthSuccess"));
			if (!flag2)
			{
				listener.SetPageBody(StringUtil.Unescape(context.GetSetting("OEMOAuthSuccess")));
			}
			else
			{
				// The flag read above chooses the branded variant of the generated page.
				listener.SetPageBody(OAuthFlow.BuildStatusPage(settings.GetSuccessTitle(), flag, "You may now close this window."));
			}
			flag2 = StringUtil.IsEmpty(context.GetSetting("OEMOAuthFailure"));
			if (!flag2)
			{
				listener.SetRedirectBody(StringUtil.Unescape(context.GetSetting("OEMOAuthFailure")));
			}
			else
			{
				listener.SetRedirectBody(OAuthFlow.BuildStatusPage(settings.GetFailureTitle(), flag, "Please check your user and connection details and try again.<br>If issues persist, please contact support@evdefen.example.<br><br>You may now close this window."));
			}
			// The current UsePlatformSecurityAPI value, defaulting to true, is captured here so
			// the finally block can pass it back.
			bool flag3 = StringUtil.ToBool(listener.GetHeader("UsePlatformSecurityAPI"), true);
			string text6;
			try
			{
				listener.GetHeader("UsePlatformSecurityAPI=false");
				string text = settings.GetCallbackUrl();
				bool flag4 = false;
				// With no callback URL the listener picks its own port, and the callback becomes a
				// loopback http URL on that port.
				flag2 = !StringUtil.IsEmpty(text);
				if (!flag2)
				{
					flag2 = (listener.IsActive() || !StringUtil.IsEmpty(context.GetSetting("")));
					if (!flag2)
					{
						listener.Start();
						connection.BuildKey(listener.GetHost(), listener.GetPort(), listener.GetCanceledMessage(), listener.HasAuthorizationCode());
					}
					text = "http://127.0.0.1:" + listener.GetPort() + "/";
				}
				else
				{
					// For the hosted redirect URL, the real callback is taken from the state
					// parameter and must be a loopback http address. flag4 then keeps the signer's
					// callback URL unchanged later on.
					flag2 = text.Equals("https://oauth.evdefen.example/oauth/");
					if (!flag2)
					{
					}
					else
					{
						flag4 = true;
						text = OAuthFlow.TryUrlDecode((string)settings.GetParams().Get("state"));
						flag2 = (!StringUtil.IsEmpty(text) && (text.ToLower().StartsWith("http://localhost") || text.ToLower().StartsWith("http://127.0.0.1")));
						if (!flag2)
						{
							throw ValidationHelper.Create("OAuthException", "Invalid URL. When using oauth.evdefen.example, the state parameter must be specified as the actual callback and must be a localhost address.", new object[0]);
						}
					}
					// An https callback sets the listener's port to 1 and calls Configure before
					// the URL is parsed.
					flag2 = text.StartsWith("https://");
					if (!flag2)
					{
					}
					else
					{
						listener.SetPort(1);
						listener.Configure();
					}
					int num = text.IndexOf("://");
					int num2 = text.IndexOf(":", (num == -1) ? 0 : (num + 3));
					int num3 = text.IndexOf("/", (num == -1) ? 0 : (num + 3));
					// A callback without :// is rejected.
					flag2 = (num != -1);
					if (!flag2)
					{
						throw ValidationHelper.Create("OAuthException", "Invalid CallbackURL '{0}'. Protocol scheme must be specified.", new object[]
						{
							text
						});
					}
					string text2;
					if (num2 == -1)
					{
						if (num3 == -1)
						{
							text2 = StringSlicer.From(text, num + 3);
						}
						else
						{
							text2 = StringSlicer.Slice(text, num + 3, num3);
						}
					}
					else
					{
						text2 = StringSlicer.Slice(text, num + 3, num2);
					}
					listener.SetHost(text2);
					flag2 = (num2 != -1);
					if (!flag2)
					{
						flag2 = (listener.IsActive() || !StringUtil.IsEmpty(context.GetSetting("")));
						if (!flag2)
						{
							listener.Start();
							connection.BuildKey(listener.GetHost(), listener.GetPort(), listener.GetCanceledMessage(), listener.HasAuthorizationCode());
						}
						flag2 = (num3 != -1);
						if (!flag2)
						{
							string str = text;
							text = string.Concat(new string[]
							{
								str,
								":",
								listener.GetPort().ToString(),
								"/"
							});
						}
						else
						{
							string text3 = text.Substring(0, num3);
							string text4 = text.Substring(num3);
							text = string.Concat(new string[]
							{
								text3,
								":",
								listener.GetPort().ToString(),
								text4
							});
						}
					}
					else
					{
						// The explicit port text is parsed, giving 0 if it is not numeric, and a
						// non-zero value is passed to listener.SetTimeout.
						int num4 = StringUtil.ToInt(StringSlicer.Slice(text, num2 + 1, (num3 == -1) ? text.Length : num3), 0);
						flag2 = (num4 != 0);
						if (flag2)
						{
							listener.SetTimeout(num4);
						}
						flag2 = (listener.IsActive() || !StringUtil.IsEmpty(context.GetSetting("")));
						if (!flag2)
						{
							listener.Start();
							connection.BuildKey(listener.GetHost(), listener.GetPort(), listener.GetCanceledMessage(), listener.HasAuthorizationCode());
						}
					}
				}
				Logger logger = (Logger)context.GetObject("logger");
				flag2 = (logger != null);
				if (flag2)
				{
					Logger logger2 = logger;
					int nDebugLogLevel = 3;
					LogEntry entry = LogEntry.AuthMessageLog;
					string sDebugLogMessage = "[OAuth] Listening on: {0}:{1}";
					object[] array = new object[]
					{
						listener.GetHost(),
						listener.GetPort()
					};
					logger2.Log(nDebugLogLevel, entry, sDebugLogMessage, array);
				}
				// For the hosted redirect the signer keeps the hosted URL. Otherwise the computed
				// local callback is stored, so the authorization URL built next points at the
				// listener.
				flag2 = flag4;
				if (!flag2)
				{
					settings.SetCallbackUrl(text);
				}
				// Called with quiet true, so the URL is not written to outputs here.
				text6 = OAuthFlow.BuildAuthorizationUrl(settings, context, true);
				// When request data is present, the browser is skipped. RunVerifier receives the
				// URL with the listener's host and port, and its result becomes the signer's
				// verifier.
				flag2 = ((settings.GetHttpRequest() == null || StringUtil.IsEmpty(settings.GetHttpRequest().GetRequestData())) && StringUtil.IsEmpty(context.GetSetting("")));
				if (!flag2)
				{
					try
					{
						HttpRequest2 request = settings.GetHttpRequest();
						flag2 = (request == null);
						if (flag2)
						{
							request = new HttpRequest2(context.GetAttributes(), ConnectionHelper.GetConnectionLogger(context));
						}
						request.SetHandler(logger);
						string verifier = OfflineTestRunner.RunVerifier(request, text6, listener.GetHost(), listener.GetPort());
						settings.SetVerifier(verifier);
					}
					finally
					{
						flag2 = !listener.IsActive();
						if (!flag2)
						{
							listener.Stop();
							connection.SetTraceListener(null);
						}
					}
					// This return skips the external test payload that follows the outer finally.
					return true;
				}
				else
				{
					UrlParts urlParts;
					try
					{
						// The authorization URL must parse and use http or https before a browser
						// is opened. On either failure the listener is stopped and the URL is
						// reported in the exception.
						urlParts = new UrlParts(text6);
					}
					catch (Exception)
					{
						flag2 = !listener.IsActive();
						if (!flag2)
						{
							listener.Stop();
							connection.SetTraceListener(null);
						}
						throw ValidationHelper.Create("OAuthException", "Invalid URL. URL: {0}", new object[]
						{
							text6
						});
					}
					flag2 = (urlParts == null || (!StringUtil.EqualsIgnoreCase(urlParts.GetScheme(), "http") && !StringUtil.EqualsIgnoreCase(urlParts.GetScheme(), "https")));
					if (flag2)
					{
						flag2 = !listener.IsActive();
						if (!flag2)
						{
							listener.Stop();
							connection.SetTraceListener(null);
						}
						throw ValidationHelper.Create("OAuthException", "Invalid URL. URL: {0}", new object[]
						{
							text6
						});
					}
					OAuthFlow.OpenBrowser(settings, text6, logger);
					// Waiting happens only while the listener is active. Otherwise the method
					// throws, asking for the verifier to be set.
					flag2 = !listener.IsActive();
					if (!flag2)
					{
						DateTime dateTime = StringUtil.AddSeconds(StringUtil.Now(), settings.GetBrowserTimeout());
						bool flag5 = false;
						// Busy-polls: each pass calls Reset and compares the current time with the
						// deadline. The loop ends when the listener stops running or the deadline
						// is passed.
						while (listener.IsRunning() && !flag5)
						{
							listener.Reset();
							flag5 = (StringUtil.Compare(StringUtil.Now(), dateTime) == 1);
						}
						listener.Stop();
						connection.SetTraceListener(null);
						// The result is read before the timeout check, but a timeout throws, so
						// the result is returned only when the listener finished in time.
						result = listener.HasResponded();
						flag2 = flag5;
						if (flag2)
						{
							throw ValidationHelper.Create("OAuthException", "Timeout. Please try again.", new object[0]);
						}
					}
					else
					{
						throw ValidationHelper.Create("OAuthException", "The verifier property must be set before calling this method.", new object[0]);
					}
				}
			}
			finally
			{
				// Guarded by IsActive, so a listener already stopped on an earlier path is not
				// stopped again.
				flag2 = !listener.IsActive();
				if (!flag2)
				{
					listener.Stop();
					connection.SetTraceListener(null);
				}
				listener.GetHeader("UsePlatformSecurityAPI=" + flag3);
			}
			string text7 = context.GetSetting("");
			string text8 = context.GetSetting("");
			HttpTestOptions testOptions = null;
			// An external auth object on the HTTP request takes precedence over options parsed
			// from context settings. When either exists, the verifier payload is sent with the
			// URL, auth code, host and port.
			flag2 = (settings.GetHttpRequest() != null && settings.GetHttpRequest().GetExternalAuth() != null);
			if (!flag2)
			{
				flag2 = !StringUtil.IsEmpty(text7);
				if (!flag2)
				{
				}
				else
				{
					testOptions = HttpTestOptions.Parse(text7, text8, context.GetSetting(""));
				}
			}
			else
			{
				testOptions = settings.GetHttpRequest().GetExternalAuth();
			}
			flag2 = (testOptions != null);
			if (flag2)
			{
				HttpExchangeRecorder.SendVerifierPayload(testOptions, text6, settings.GetAuthCode(), listener.GetHost(), listener.GetPort());
			}
			return result;
		}

		/// <summary>
		/// Acts only when there is an auth code and the callback is the hosted redirect URL. It
		/// URL-decodes the code and stores it as the verifier only if every character is printable
		/// ASCII (space through tilde). Any other character returns without setting it. Exceptions
		/// from decoding are swallowed, leaving the verifier as it was.
		/// </summary>
		private static void DecodeVerifier(RequestSigner settings)
		{
			string text = settings.GetAuthCode();
			bool flag = !StringUtil.IsEmpty(text);
			if (!flag)
			{
			}
			else
			{
				flag = !settings.GetCallbackUrl().Equals("https://oauth.evdefen.example/oauth/");
				if (!flag)
				{
					try
					{
						string text2 = StringUtil.Decode(text);
						char[] array = text2.ToCharArray();
						char[] array2 = array;
						int i = 0;
						while (i < array2.Length)
						{
							char c = array2[i];
							flag = (c >= ' ' && c <= '~');
							if (!flag)
							{
								return;
							}
							i++;
						}
						// For saml_1 and saml_2, a decoded value containing < is dropped in favour
						// of the raw code.
						bool flag2 = StringUtil.EqualsIgnoreCase(settings.GetGrantType(), "saml_1") || StringUtil.EqualsIgnoreCase(settings.GetGrantType(), "saml_2");
						flag = (flag2 && text2.Contains("<"));
						if (flag)
						{
							text2 = text;
						}
						settings.SetVerifier(text2);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// The state parameter must URL-decode to a non-empty value. Unless AllowAnyState is set,
		/// it must also be a loopback http URL. With KeepStateParam, the state is re-encoded back
		/// into params. Otherwise it is appended to the hosted callback URL as an encoded state
		/// query and removed from params.
		/// </summary>
		public static void PrepareRedirectState(RequestSigner settings)
		{
			bool flag = settings.GetAllowAnyState();
			string text = OAuthFlow.TryUrlDecode((string)settings.GetParams().Get("state"));
			bool flag2 = !StringUtil.IsEmpty(text) && (flag || text.ToLower().StartsWith("http://localhost") || text.ToLower().StartsWith("http://127.0.0.1"));
			if (!flag2)
			{
				throw ValidationHelper.Create("OAuthException", "Invalid URL. When using oauth.evdefen.example, the state parameter must be specified as the actual callback and must be a localhost address.", new object[0]);
			}
			flag2 = !settings.GetKeepStateParam();
			if (!flag2)
			{
				settings.GetParams().Put("state", StringUtil.Encode(text));
			}
			else
			{
				settings.SetCallbackUrl("https://oauth.evdefen.example/oauth/?state=" + StringUtil.Encode(text));
				settings.GetParams().Remove("state");
			}
		}

		/// <summary>
		/// Returns the decoded value, or the input unchanged when decoding throws.
		/// </summary>
		private static string TryUrlDecode(string value)
		{
			try
			{
				value = StringUtil.Decode(value);
			}
			catch (Exception)
			{
			}
			string result = value;
			return result;
		}

		/// <summary>
		/// Uses the configured browser command if set, else the platform default, and launches only
		/// when the command is non-empty. The URL is logged after the launch, with the HTTP
		/// request's sensitive URL parameters redacted, or with none when there is no request.
		/// </summary>
		private static void OpenBrowser(RequestSigner settings, string url, Logger logger)
		{
			string text = "";
			bool flag = !StringUtil.IsEmpty(settings.GetBrowserCommand());
			if (!flag)
			{
				text = OAuthFlow.GetDefaultBrowserCommand();
			}
			else
			{
				text = settings.GetBrowserCommand();
			}
			flag = !StringUtil.IsEmpty(text);
			if (!flag)
			{
			}
			else
			{
				OAuthFlow.LaunchBrowser(text, url, logger);
			}
			RecordList2<string> sensitiveParams = new RecordList2<string>();
			flag = (settings.GetHttpRequest() != null);
			if (flag)
			{
				sensitiveParams = settings.GetHttpRequest().GetSensitiveUrlParams();
			}
			flag = (logger != null);
			if (flag)
			{
				RedactionRules rules = new RedactionRules();
				rules.AddKeys(sensitiveParams);
				logger.Log(3, LogEntry.AuthMessageLog, "[OAuth] Browser URL: {0}", new object[]
				{
					rules.Redact(url, "key_value")
				});
			}
		}

		/// <summary>
		/// Needs a non-empty user and password, and always uses version 2.0. Basic auth is used
		/// only when OtherOptions is exactly useBasicAuthToGetToken. Status and response are
		/// recorded even if the request throws. Only after success do the response parameters
		/// replace the signer's params and update the token, expiry (-1 if not numeric) and refresh
		/// token.
		/// </summary>
		private static void RequestPasswordToken(RequestSigner settings, RequestContext context, bool quiet)
		{
			bool flag = !StringUtil.IsEmpty(settings.GetUser()) && !StringUtil.IsEmpty(settings.GetPassword());
			if (!flag)
			{
				throw new ParseException("The User and Password are required for the Password grant type.");
			}
			flag = (settings.GetHttpRequest() != null);
			OAuthRequestBuilder builder;
			if (flag)
			{
				builder = new OAuthRequestBuilder(settings.GetHttpRequest());
			}
			else
			{
				builder = new OAuthRequestBuilder(context);
			}
			builder.SetVersion("2.0");
			builder.SetTimeout(settings.GetTimeout());
			OAuthFlow.ApplyProxySettings(builder, settings);
			string text = settings.GetOtherOptions();
			bool flag2 = false;
			flag = (!StringUtil.IsEmpty(text) && text.Equals("useBasicAuthToGetToken"));
			if (!flag)
			{
			}
			else
			{
				flag2 = true;
			}
			builder.SetClientId(settings.GetClientId());
			builder.SetClientSecret(settings.GetClientSecret());
			try
			{
				builder.RequestPasswordToken(settings.GetAccessTokenUrl(), settings.GetUser(), settings.GetPassword(), settings.GetScope(), settings.GetParams(), flag2);
			}
			finally
			{
				settings.SetLastStatus(builder.GetLastStatus());
				settings.SetLastResponse(builder.GetLastResponse());
			}
			CookieJar parameters = new CookieJar();
			foreach (NamedValue namedValue in builder.GetResponseParams())
			{
				parameters.Put(namedValue.GetName(), namedValue.GetValue());
			}
			settings.SetParams(parameters);
			settings.SetAccessToken(builder.GetToken());
			settings.SetAccessTokenSecret(builder.GetTokenSecret());
			flag = parameters.ContainsKey("expires_in");
			if (flag)
			{
				settings.SetExpiresIn(StringUtil.ToInt((string)parameters.Get("expires_in"), -1));
			}
			flag = parameters.ContainsKey("refresh_token");
			if (flag)
			{
				settings.SetRefreshToken((string)parameters.Get("refresh_token"));
			}
		}
		/// <summary>
		/// Windows maps to cmd start, Mac to open, and any other platform to xdg-open.
		/// </summary>
		private static string GetDefaultBrowserCommand()
		{
			string text = StringUtil.GetPlatform();
			bool flag = !"Windows".Equals(text);
			string result;
			if (!flag)
			{
				result = "cmd.exe /C start";
			}
			else
			{
				flag = !"Mac".Equals(text);
				if (!flag)
				{
					result = "open";
				}
				else
				{
					result = "xdg-open";
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the URL with UseShellExecute, so the operating system picks the handler. On
		/// failure the exception message is combined with the command text in a DetailedException.
		/// </summary>
		private static void LaunchBrowser(string command, string url, Logger logger)
		{
			try
			{
				System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(url);
				startInfo.UseShellExecute = true;
				System.Diagnostics.Process.Start(startInfo);
			}
			catch (Exception ex)
			{
				throw new DetailedException("", ex.Message + " - " + command, ex);
			}
		}

		/// <summary>
		/// Adds every signer parameter to the builder as a string pair. A null or empty collection
		/// adds nothing.
		/// </summary>
		private static void CopyParams(RequestSigner settings, OAuthRequestBuilder builder)
		{
			CookieJar parameters = settings.GetParams();
			bool flag = parameters != null && parameters.GetCount() > 0;
			if (!flag)
			{
			}
			else
			{
				ConnectionStringEnumerator enumerator = parameters.GetKeyEnumerator();
				while (enumerator.MoveNext())
				{
					string text = (string)enumerator.GetCurrent();
					builder.AddParam(text, (string)parameters.Get(text));
				}
			}
		}

		private static string BuildStatusPage(string title, bool branded, string message)
		{
			SqlBuilder html = new SqlBuilder();
			html.Append("");
			html.Append("<head>\n");
			html.Append("\t<title>OAuth status</title>\n");
			html.Append("</head>\n");
			html.Append("\n");
			html.Append("<body style='margin: 0px; padding: 0px;'>\n");
			html.Append("  <table style=\n");
			html.Append("  'background-image: background-repeat: repeat-x; height:100%;' bgcolor=\"whitesmoke\"  width=\"100%\" summary=''>\n");
			html.Append("    <tr>\n");
			html.Append("      <td align='center' valign=top>\n");
			html.Append("");
			html.Append("        <table width='700' border='0' cellpadding='0' cellspacing='0' style=\n");
			html.Append("        'border:1px solid gainsboro;' summary=''>\n");
			html.Append("          <tr>\n");
			html.Append("            <td valign='top' align='center' colspan=\"3\" bgcolor=\"white\">\n");
			html.Append("              <table width='100%' border='0' cellspacing='0' cellpadding='0' summary='' style='height:62px;'>\n");
			html.Append("                <tr>\n");
			html.Append("                  <td align='left' valign='middle' bgcolor='#FFFFFF' style=\n");
			html.Append("                  'color: #e3e3e3; font-family: Helvetica, sans-serif; font-size: 12px; letter-spacing: 0px; padding-left: 20px;'>\n");
			html.Append("");
			html.Append("\n");
			html.Append("                  <td align='right' valign='middle' bgcolor='#FFFFFF' style=\n");
			bool flag = !branded;
			if (!flag)
			{
				html.Append("                  \"color: #00A0FF; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \n");
				html.Append("\t\t\t\t  height:62px;\">\n");
				html.Append("                  <a href='http://www.evdefen.example' style='color: #3185c4;text-decoration: none;' target=\n");
				html.Append("                  \"_blank\">\n");
				html.Append("\t\t\t\t  \n");
				html.Append("\t\t\t\t  <svg  version=\"1.0\" id=\"Layer_1\" xmlns=\"&ns_svg;\" xmlns:xlink=\"&ns_xlink;\" width=\"99\" height=\"22\" viewBox=\"0 0 1669 388\"\n");
				html.Append("\t\t\t\t\t\t overflow=\"visible\" enable-background=\"new 0 0 1669 388\" xml:space=\"preserve\">\n");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("");
				html.Append("\t\t\t\t  \n");
				html.Append("");
				html.Append("\t\t\t\t  \n");
			}
			html.Append("");
			html.Append("");
			html.Append("              </table>\n");
			html.Append("");
			html.Append("");
			html.Append("\n");
			html.Append("          <tr>\n");
			html.Append("            <td valign='top' align='center' style=\n");
			html.Append("            'border-top:1px solid gainsboro; padding:0px;' bgcolor=\"white\">\n");
			html.Append("\n");
			html.Append("\n");
			html.Append("\n");
			html.Append("<table style='background-color:#00A0FF; border-top: solid 1px gainsboro; border-bottom: solid 1px gainsboro; width:100%;'>\n");
			html.Append("<tr>\n");
			html.Append("\t<td width=10%></td>\n");
			html.Append("\t<td width=80%>\n");
			html.Append("\t<center>\n");
			html.Append("");
			html.Append("\t<p style=\"padding: 0px; margin: 0px; color:white; font-size: 28px; letter-spacing: -0px; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \">\n");
			html.Append("       " + title + "\n");
			html.Append("\t</p>\n");
			html.Append("\t<div style='border-bottom:1px solid black;margin:10px 0;'></div>\n");
			html.Append("\t<br>\n");
			html.Append("\t<p style=\"font-size: 16px; line-height:1.5em; margin-bottom:1em; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; color:white;\">\n");
			html.Append("\t\t" + message + "\n");
			html.Append("\t</p>\n");
			html.Append("\t<br>\t\t\t\n");
			html.Append("\t</center>\n");
			html.Append("");
			html.Append("");
			html.Append("\t<td width=10%></td>\n");
			html.Append("");
			html.Append("</table>\n");
			html.Append("");
			html.Append("");
			html.Append("        </table>\n");
			html.Append("\n");
			html.Append("        <table width=\"670\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" summary=''>\n");
			html.Append("          <tr>\n");
			html.Append("            <td width=\"615\" height=\"5\" style='padding-top:10px;'><span style=\n");
			html.Append("            \"font-family: 'Segoe UI', Arial, Verdana, Tahoma; font-size: 16px; color: black; line-height: 18px; font-size: 7pt;\">\n");
			flag = !branded;
			if (!flag)
			{
				html.Append("            Copyright &copy; 2022 EvdeFen Software Inc.</span><br />\n");
			}
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("");
			html.Append("        </table>\n");
			html.Append("");
			html.Append("");
			html.Append("  </table>\n");
			html.Append("</body>\n");
			html.Append("");
			string result = html.ToString();
			return result;
		}

		/// <summary>
		/// Only Unix is checked: an empty XDG_CURRENT_DESKTOP is treated as no desktop and throws,
		/// pointing the user to headless OAuth. Other platforms pass without checks.
		/// </summary>
		private static void EnsureBrowserAvailable()
		{
			string text = StringUtil.GetPlatform();
			bool flag = !"Unix".Equals(text);
			if (!flag)
			{
				string environmentVariable = Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP");
				flag = !StringUtil.IsEmpty(environmentVariable);
				if (!flag)
				{
					throw ValidationHelper.Create("OAuthException", "Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", new object[0]);
				}
			}
		}
	}
}
