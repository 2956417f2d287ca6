/*
 * Drives OAuth 1.0 and 2.0 authorization for a provider, with DispatchGrant choosing between the
 * password grant, the browser-based authorization flow and a direct token exchange. The browser
 * flow in WaitForBrowserCallback starts a local callback listener and derives its host and port
 * from the callback URL. It then builds the authorization URL through BuildAuthorizationUrl with
 * results kept in memory, opens a browser and polls until the callback arrives or the timeout
 * passes, after which ExchangeAccessToken sends the verifier to the token URL. Each of these steps
 * builds a fresh OAuthSession from the context's properties. BuildAuthorizationUrl and
 * ExchangeAccessToken write results back to the context and, unless inMemory is set, also to the
 * store, which they flush at the end.
 */
namespace QueryEngine
{
	using System;
	using System.Diagnostics;

    /// <summary>
    /// Utility class with different utility method for oAuth handling
    /// </summary>
    internal class OAuthFlow
    {
		/// <summary>
		/// Builds the URL that starts the authorization and, for OAuth 1.0, requests the temporary token
		/// </summary>
		/// <param name="context"> OAuth context on which the oAuth properties are present </param>
		/// <param name="store"> Store for the provider for saving the params to </param>
		/// <param name="inMemory"> A boolean specifying if the results are kept on the context instead of the store </param>
		/// <returns> string url that would be used for the authentication </returns>
		public static string BuildAuthorizationUrl(OAuthContext context, RequestContext2 store, bool inMemory)
		{
			// The session is built on the context's HTTP request when one is attached, otherwise
			// on the store; either way every property below is copied from the context before any
			// request is sent.
			OAuthSession session;
			// Set true just before the request-token call and cleared right after it, so in the
			// finally block it is true only when RequestRequestToken threw.
			bool tokenIsGenerated = false;
			if (context.GetHttpRequest() != null)
			{
				session = new OAuthSession(context.GetHttpRequest());
			}
			else
			{
				session = new OAuthSession(store);
			}
			// Only the exact strings 1.0 and 2.0 select a branch below; any other version skips
			// both version blocks and goes straight to building the URL with the common settings
			// only.
			string oAuthVersion = StringUtil.Nvl(context.GetVersion(), "1.0");
			session.SetVersion(oAuthVersion);
			// An explicit redirect URI wins. Otherwise the callback URL is used, and when it is
			// exactly the relay address, ValidateOAuthState first checks the state parameter and
			// may rewrite the callback URL. The callback URL read afterwards therefore already
			// includes that rewrite.
			if (!StringUtil.IsNullOrEmpty(context.GetRedirectUri()))
			{
				session.SetRedirectUri(context.GetRedirectUri());
			}
			else
			{
				if ("https://oauth.relay.example/oauth/".Equals(context.GetCallbackUrl()))
				{
					ValidateOAuthState(context);
				}
				session.SetRedirectUri(context.GetCallbackUrl());
			}
			session.SetConsumerKey(context.GetConsumerKey());
			session.SetConsumerSecret(context.GetConsumerSecret());
			session.SetUserAgent(context.GetAuthOptions());
			session.SetLogFile(context.GetLogFile());
			session.SetVerbosity(context.GetVerbosity());
			session.SetSendRedirectUri(context.GetSendRedirectUri());
			session.SetHttpMethod(context.GetHttpMethod());
			// A null or empty request path is normalised to an empty string before it reaches the
			// session.
			session.SetRequestPath(!StringUtil.IsNullOrEmpty(context.GetRequestPath()) ? context.GetRequestPath() : "");
			session.SetPayload(context.GetPayload());
			session.SetRequestParams(context.GetRequestParams());
			// Connection settings are applied before either version branch, so the 1.0
			// request-token call already uses them.
			ApplyConnectionSettings(session, context);
			if (oAuthVersion.Equals("1.0"))
			{
				// For 1.0 the signature method and the context params are applied before the
				// request-token call, which is the only network call this method makes.
				session.SetSignatureMethod(context.GetSignatureMethod());
				SetParams(context, session);
				try
				{
					tokenIsGenerated = true;
					session.RequestRequestToken(context.GetRequestTokenUrl());
					tokenIsGenerated = false;
					// The token values are persisted only outside memory mode and only when a
					// store exists. After a successful call they are always set on the context.
					if (!inMemory && store != null)
					{
						store.Write("token", session.GetTokenSecret());
						store.Write("token_secret", session.GetRequestUrl());
					}
					context.Token(session.GetTokenSecret());
					context.TokenSecret(session.GetRequestUrl());
				}
				finally
				{
					// Runs whether or not the request-token call succeeded, so the raw responses
					// stay on the context for diagnosis and any returned parameters are still
					// recorded.
					context.SetResponse(session.GetResponse());
					context.SetTokenResponse(session.GetTokenResponse());
					if (store != null)
					{
						// Every session parameter except oauth_token and oauth_token_secret,
						// compared lower-cased, is recorded under a param: prefix. In memory mode
						// it goes into a map set on the context; otherwise it is written to the
						// store. The in-memory map is only built and assigned when a store exists,
						// so with a null store the context params are left as they were.
						HeaderCollection paramsMap = new HeaderCollection();
						for (int i = 0; i < session.GetParameterCount(); i++)
						{
							string key = session.GetParameterName(i).ToLower();
							if (key.Equals("oauth_token") || key.Equals("oauth_token_secret"))
							{
								continue;
							}
							if (inMemory)
							{
								paramsMap.Put("param:" + session.GetParameterName(i), session.GetParameterValue(i));
							}
							else
							{
								store.Write("param:" + session.GetParameterName(i), session.GetParameterValue(i));
							}
						}
						if (inMemory)
						{
							context.Params(paramsMap);
						}
						else if (tokenIsGenerated)
						{
							// Reached only outside memory mode after RequestRequestToken threw; an
							// ERROR entry is put in the store next to the recorded params.
							store.Put("ERROR", "");
						}
					}
				}
			}
			else if (oAuthVersion.Equals("2.0"))
			{
				// This branch makes no token call. The grant type, the params and, with PKCE, the
				// challenge method and challenge are set on the session before the URL is built.
				session.SetGrantType(StringUtil.Nvl(context.GetGrantType(), ""));
				SetParams(context, session);
				if (context.GetUsePkce())
				{
					// A verifier is generated only when none is set, so an existing one is kept.
					// The challenge is computed from the context, and the later token exchange
					// sends the same context verifier.
					if (StringUtil.IsNullOrEmpty(context.GetCodeVerifier()))
					{
						context.SetCodeVerifier(PkceHelper.GenerateNonce());
					}
					session.SetCodeChallengeMethod(PkceHelper.GetChallengeMethod(context));
					session.SetCodeChallenge(PkceHelper.ComputeChallenge(context));
				}
			}

			// Outside memory mode the URL is written under url and the store is flushed after all
			// earlier writes of this method.
			string url = session.BuildAuthorizationUrl(context.GetAuthorizeUrl(), context.GetAuthorizationParams());
			if (!inMemory && store != null)
			{
				store.Write("url", url);
				store.Flush();
			}
			return url;
		}

		/// <summary>
		/// This method gets the oAuth token and sets it on the OAuth context
		/// </summary>
		/// <param name="context"> OAuth context on which the oAuth properties are present </param>
		/// <param name="store"> Store for the provider for saving the params to </param>
		/// <param name="inMemory"> A boolean specifying if the results are kept on the context instead of the store </param>
		public static void ExchangeAccessToken(OAuthContext context, RequestContext2 store, bool inMemory)
		{
			// Session setup mirrors BuildAuthorizationUrl, but the redirect URI is always the
			// callback URL, never the context's separate redirect URI. This method also adds the
			// client-credential, verifier-name and log-hiding settings.
			OAuthSession session;
			// Set true at the start of the try and cleared only after RequestAccessToken returns,
			// so in the finally block it is true when anything in the try threw before or during
			// that call.
			bool tokenIsGenerated = false;
			if (context.GetHttpRequest() != null)
			{
				session = new OAuthSession(context.GetHttpRequest());
			}
			else
			{
				session = new OAuthSession(store);
			}
			string oAuthVersion = StringUtil.Nvl(context.GetVersion(), "1.0");
			session.SetVersion(oAuthVersion);
			session.SetRedirectUri(context.GetCallbackUrl());
			session.SetConsumerKey(context.GetConsumerKey());
			session.SetConsumerSecret(context.GetConsumerSecret());
			session.SetIncludeClientCredentials(context.GetIncludeClientCredentials());
			session.SetVerifierParamName(context.GetVerifierParamName());
			session.SetSendRedirectUri(context.GetSendRedirectUri());
			session.SetUserAgent(context.GetAuthOptions());
			session.SetLogFile(context.GetLogFile());
			session.SetVerbosity(context.GetVerbosity());
			session.SetHideRequestFromLog(context.GetHideRequestFromLog());
			ApplyConnectionSettings(session, context);
			if (oAuthVersion.Equals("1.0"))
			{
				// For 1.0 the token secret and request URL values held on the context are handed
				// back to the session along with the signature method.
				session.SetTokenSecret(context.GetTokenSecret());
				session.SetRequestUrl(context.GetRequestUrl());
				session.SetSignatureMethod(context.GetSignatureMethod());
			}
			else if (oAuthVersion.Equals("2.0"))
			{
				// With JWT bearer or client-secret sending, an assertion built by JwtBuilder from
				// the context becomes the verifier value. The grant type and PKCE verifier are set
				// only when JWT bearer is off.
				session.SetJwtBearer(context.GetUseJwtBearer());
				session.SetSendClientSecret(context.GetSendClientSecret());
				if (context.GetSendClientSecret() || context.GetUseJwtBearer())
				{
					session.SetVerifierValue(JwtBuilder.CreateAssertion(context));
				}
				if (!context.GetUseJwtBearer())
				{
					session.SetGrantType(StringUtil.Nvl(context.GetGrantType(), ""));
					if (context.GetUsePkce())
					{
						session.SetCodeVerifier(context.GetCodeVerifier());
					}
				}
			}
			// Params are applied once after the version branch for every version, unlike
			// BuildAuthorizationUrl, where each branch applies them itself.
			SetParams(context, session);
			string requestBody = context.GetRequestBody();
			// A non-empty request body is sent with the form-urlencoded content type; an empty one
			// leaves the session defaults.
			if (!StringUtil.IsNullOrEmpty(requestBody))
			{
				session.SetRequestBody(requestBody);
				session.SetContentType("application/x-www-form-urlencoded");
			}

			try
			{
				tokenIsGenerated = true;
				string options = context.GetAuthOptions();
				bool encryptSecret = false;
				bool useBasicAuth = false;
				bool includeCredentials = true;
				// Auth options is compared as one whole value, not a list, so at most one flag
				// changes. For example, useBasicAuthToGetToken sets only useBasicAuth, and
				// NOTINCLUDECREDENTIALS clears includeCredentials because only that comparison
				// ignores case. The value sendAuthViaPostData just restates the default false.
				if (!StringUtil.IsNullOrEmpty(options))
				{
					if (options.Equals("shouldEncryptSecret"))
					{
						encryptSecret = true;
					}
					if (options.Equals("useBasicAuthToGetToken"))
					{
						useBasicAuth = true;
					}
					if (options.Equals("sendAuthViaPostData"))
					{
						useBasicAuth = false;
					}
					if (StringUtil.EqualsIgnoreCase(options, "notIncludeCredentials"))
					{
						includeCredentials = false;
					}
				}
				session.SetHttpMethod(context.GetHttpMethod());
				session.SetRequestPath(!StringUtil.IsNullOrEmpty(context.GetRequestPath()) ? context.GetRequestPath() : "");
				session.SetPayload(context.GetPayload());
				session.SetRequestParams(context.GetRequestParams());
				// The verifier, callback, flags, extra headers, context params and post params all
				// go into this single token request.
				session.RequestAccessToken(context.GetTokenUrl(), context.GetVerifier(), context.GetCallback(), encryptSecret, useBasicAuth, includeCredentials, context.GetRequestHeaders(), context.GetParams(), context.GetPostParams());
				tokenIsGenerated = false;
				// Reached only on success. The token values always go to the context, and they go
				// to the store only outside memory mode.
				context.Token(session.GetTokenSecret());
				context.TokenSecret(session.GetRequestUrl());
				if (!inMemory && store != null)
				{
					store.Write("token", session.GetTokenSecret());
					store.Write("token_secret", session.GetRequestUrl());
				}
			}
			finally
			{
				// Runs on success and failure. The raw responses are copied, expires_in is parsed
				// with -1 as the ParseInt fallback, and refresh_token is copied. Both of those are
				// also recorded as ordinary params, while oauth_token, oauth_token_secret and
				// access_token are skipped.
				context.SetResponse(session.GetResponse());
				context.SetTokenResponse(session.GetTokenResponse());
				for (int i = 0; i < session.GetParameterCount(); i++)
				{
					var key = session.GetParameterName(i).ToLower();
					if (key.Equals("expires_in"))
					{
						context.SetExpiresIn(StringUtil.ParseInt(session.GetParameterValue(i), -1));
					}
					else if (key.Equals("refresh_token"))
					{
						context.RefreshToken(session.GetParameterValue(i));
					}
					if (key.Equals("oauth_token") || key.Equals("oauth_token_secret") || key.Equals("access_token"))
					{
						continue;
					}
					// Outside memory mode with a store, params are written with a param: prefix.
					// Otherwise they go, unprefixed, into the context's own params map, which is
					// the same map that was sent with the request.
					if (!inMemory && store != null)
					{
						store.Write("param:" + session.GetParameterName(i), session.GetParameterValue(i));
					}
					else
					{
						context.GetParams().Put(session.GetParameterName(i), session.GetParameterValue(i));
					}
				}
				// The ERROR marker is written only after a failed request and only when results
				// are persisted to a store.
				if (tokenIsGenerated && !inMemory && store != null)
				{
					store.Put("ERROR", "");
				}
			}

			// Flushing happens only on the normal path. If the request threw, the exception leaves
			// the method before this point, so the writes made in the finally block are not
			// flushed here.
			if (!inMemory && store != null)
			{
				store.Flush();
			}
		}

		/// <summary>
		/// Runs the password grant, the authorization flow or the token exchange depending on the mode
		/// </summary>
		public static void DispatchGrant(OAuthContext context, RequestContext2 store, bool inMemory, int mode)
		{
			// Mode 3 short-circuits, so the grant type is not read. A password grant type in any
			// case also takes the password path, even when mode is 1. Mode 1 runs the
			// browser-based flow, and every other mode a direct token exchange.
			if (mode == 3 || context.GetGrantType().ToLower().Equals("password"))
			{
				RunPasswordGrant(context, store, inMemory);
			}
			else if (mode == 1)
			{
				RunAuthorizationFlow(context, store, inMemory);
			}
			else
			{
				RunTokenExchange(context, store, inMemory);
			}
		}

		/// <summary>
		/// Copies the SSL, firewall and proxy settings to the OAuth session
		/// </summary>
		private static void ApplyConnectionSettings(OAuthSession session, OAuthContext context)
		{
			// Each setting is copied under a fixed key whatever its value, with no checks, so
			// empty context values reach the session as they are.
			session.SetSetting("SSLCert", context.GetSslCert());
			session.SetSetting("firewall_server", context.GetFirewallServer());
			session.SetSetting("firewall_type", context.GetFirewallType());
			session.SetSetting("firewall_user", context.GetFirewallUser());
			session.SetSetting("firewall_password", context.GetFirewallPassword());
			session.SetSetting("firewall_port", context.GetFirewallPort());
			session.SetSetting("proxy_auto", context.GetProxyAuto());
			session.SetSetting("proxy_authscheme", context.GetProxyAuthScheme());
			session.SetSetting("proxy_ssltype", context.GetProxySslType());
			session.SetSetting("proxy_server", context.GetProxyServer());
			session.SetSetting("proxy_user", context.GetProxyUser());
			session.SetSetting("proxy_password", context.GetProxyPassword());
			session.SetSetting("proxy_port", context.GetProxyPort());
			session.SetSetting("recordtofile", context.GetRecordToFile());
		}

		/// <summary>
		/// A direct exchange with no browser step; it sends whatever verifier and grant data are
		/// already on the context.
		/// </summary>
		private static void RunTokenExchange(OAuthContext context, RequestContext2 store, bool inMemory)
		{
			ExchangeAccessToken(context, store, inMemory);
		}

		/// <summary>
		/// Gets the verifier through the browser when needed and exchanges it for the access token
		/// </summary>
		private static void RunAuthorizationFlow(OAuthContext context, RequestContext2 store, bool inMemory)
		{
			// received starts true, so a verifier already on the context skips the browser. Only
			// an empty verifier triggers WaitForBrowserCallback, whose result decides between the
			// exchange and the error.
			bool received = true;
			if (StringUtil.IsNullOrEmpty(context.GetVerifier()))
			{
				received = WaitForBrowserCallback(context, store);
			}
			else if (context.GetCallbackUrl().Equals("https://oauth.relay.example/oauth/"))
			{
				// With the relay callback and a supplied verifier, the verifier is URL-decoded
				// once; if decoding throws, it stays unchanged.
				try
				{
					context.Verifier(StringUtil.UrlDecode(context.GetVerifier()));
				}
				catch (Exception)
				{
					// Keep the verifier as it is
				}
			}

			if (received)
			{
				// Replaces the context params with the store settings matching param:*, so params
				// saved by an earlier BuildAuthorizationUrl run outside memory mode are sent with
				// the exchange.
				context.Params(StringUtil.GetMatching(store.GetSettings(), "param:*"));
				// Scope is added only for the saml_1 grant type, only when a scope is set and the
				// params lack one.
				if (!context.GetParams().Contains("scope") && !StringUtil.IsNullOrEmpty(context.GetScope()) && StringUtil.EqualsIgnoreCase(context.GetGrantType(), "saml_1"))
				{
					context.GetParams().Put("scope", context.GetScope());
				}
				if (context.GetProviderSettings() != null)
				{
					// Provider settings are applied in Default mode after the params are in place
					// and before any exchange.
					context.GetProviderSettings().Apply(context, OAuthFlowMode.Default);
				}
				// For 2.0 with an implicit or unknown grant type, no token exchange follows; for
				// every other case the exchange runs.
				if (!(context.GetVersion().Equals("2.0") && (StringUtil.EqualsIgnoreCase(context.GetGrantType(), "implicit") || StringUtil.EqualsIgnoreCase(context.GetGrantType(), "unknown"))))
				{
					ExchangeAccessToken(context, store, inMemory);
				}
			}
			else
			{
				// Each non-empty error field from the context adds one line to the message. For
				// example, with only an error code set, the message is the base text plus an Error
				// Code line.
				string message = "Failed to retrieve OAuth token information.";
				string errorCode = StringUtil.Nvl(context.GetErrorCode(), "");
				string description = StringUtil.Nvl(context.GetErrorDescription(), "");
				string errorUri = StringUtil.Nvl(context.GetErrorUri(), "");
				if (!errorCode.Equals(""))
				{
					message = message + "\nError Code: " + errorCode;
				}
				if (!description.Equals(""))
				{
					message = message + "\nDescription: " + description;
				}
				if (!errorUri.Equals(""))
				{
					message = message + "\nMore information available at: " + errorUri;
				}
				throw ErrorMessages2.CreateException("OAuthException", message, new object[0]);
			}
		}

		/// <summary>
		/// Starts the local listener, opens the browser and waits for the OAuth callback
		/// </summary>
		/// <param name="context"> OAuth context on which the oAuth properties are present </param>
		/// <param name="store"> Store for the provider </param>
		public static bool WaitForBrowserCallback(OAuthContext context, RequestContext2 store)
		{
			// Stays false unless the polling path sets it from the listener; the offline test path
			// returns true directly.
			bool ret = false;
			// Fails before any listener is created when the platform check throws.
			HandlePlatformError();
			bool isEvdeFenOAuth = StringUtil.ParseBool(store.GetProperty("IsEvdeFenOAuth"), false);
			OAuthCallbackServer server = new OAuthCallbackServer(context);
			string token;
			// A page given in the store is unescaped and used as it is; otherwise a page is built
			// from the matching context title and fixed text.
			if (!StringUtil.IsNullOrEmpty(store.GetProperty("OEMOAuthSuccess")))
			{
				server.SetErrorPage(StringUtil.Unescape(store.GetProperty("OEMOAuthSuccess")));
			}
			else
			{
				server.SetErrorPage(BuildStatusPage(context.GetSuccessTitle(), isEvdeFenOAuth, "You may now close this window."));
			}
			if (!StringUtil.IsNullOrEmpty(store.GetProperty("OEMOAuthFailure")))
			{
				server.SetSuccessPage(StringUtil.Unescape(store.GetProperty("OEMOAuthFailure")));
			}
			else
			{
				server.SetSuccessPage(BuildStatusPage(context.GetFailureTitle(), isEvdeFenOAuth, "Please check your user and connection details and try again.<br>If issues persist, please contact support@vendor.example.<br><br>You may now close this window."));
			}
			// The current UsePlatformSecurityAPI value is read first, with true when it does not
			// parse. It is set to false for the listener's run and put back in the finally block.
			bool usePlatformSecurity = StringUtil.ParseBool(server.HandleRequest("UsePlatformSecurityAPI"), true);
			try
			{
				server.HandleRequest("UsePlatformSecurityAPI=false");
				string url = context.GetCallbackUrl();
				bool usedRelay = false;
				if (StringUtil.IsNullOrEmpty(url))
				{
					if (!server.IsListening() && StringUtil.IsNullOrEmpty(store.GetProperty("")))
					{
						server.Start();
					}
					url = "http://127.0.0.1:" + server.GetPort() + "/";
				}
				else
				{
					if (url.Equals("https://oauth.relay.example/oauth/"))
					{
						usedRelay = true;
						url = Unsluggified((string)context.GetParams().Get("state"));
						if (StringUtil.IsNullOrEmpty(url) ||
							!(url.ToLower().StartsWith("http://localhost") ||
							url.ToLower().StartsWith("http://127.0.0.1")))
						{
							throw ErrorMessages2.CreateException("OAuthException",
									"Invalid URL. When using oauth.relay.example, the state parameter must be specified as the actual callback and must be a localhost address.", new object[0]);
						}
					}

					if (url.StartsWith("https://"))
					{
						// An https callback makes the listener run on a single thread.
						server.SetThreadCount(1);
						server.SendEncodedMessage();
					}

					int firstPos = url.IndexOf("://");
					int portPos = url.IndexOf(":", ((firstPos == -1) ? 0 : firstPos + 3));
					int slashPos = url.IndexOf("/", ((firstPos == -1) ? 0 : firstPos + 3));
					if (firstPos == -1)
					{
						// The scheme check runs after the searches, which start at 0 when no
						// separator was found.
						throw ErrorMessages2.CreateException("OAuthException", "Invalid CallbackURL '{0}'. Protocol scheme must be specified.", new object[] { url });
					}
					string hostAddress;
					if (portPos == -1)
					{
						if (slashPos == -1)
						{
							hostAddress = StringUtil2.SubstringFrom(url, firstPos + 3);
						}
						else
						{
							hostAddress = StringUtil2.Substring(url, firstPos + 3, slashPos);
						}
					}
					else
					{
						hostAddress = StringUtil2.Substring(url, firstPos + 3, portPos); //trim port
					}
					// The listener's URL prefix is the bare host, without scheme, port or path.
					server.SetUrlPrefix(hostAddress);
					if (portPos != -1)
					{
						// A port that does not parse, or that parses as 0, leaves the listener's
						// own port in place.
						int port = StringUtil.ParseInt(StringUtil2.Substring(url, portPos + 1, (slashPos == -1) ? url.Length : slashPos), 0);
						if (port != 0)
						{
							server.SetPort(port);
						}
						if (!server.IsListening() && StringUtil.IsNullOrEmpty(store.GetProperty("")))
						{
							server.Start();
						}
					}
					else
					{
						if (!server.IsListening() && StringUtil.IsNullOrEmpty(store.GetProperty("")))
						{
							server.Start();
						}
						if (slashPos == -1)
						{
							url = url + ":" + server.GetPort() + "/";
						}
						else
						{
							string hostString = StringUtil2.Substring(url, 0, slashPos);
							string endString = StringUtil2.SubstringFrom(url, slashPos);
							url = hostString + ":" + server.GetPort() + endString;
						}
					}
				}

				if (!StringUtil.IsNullOrEmpty(context.GetLogFile()))
				{
					LogSink.Find(context.GetLogFile()).WriteTagged(3, "[OAuth] Listening on: " + server.GetUrlPrefix() + ":" + server.GetPort(), "AUTH", "Messag");
				}
				// The context callback is set to the listener-based URL so that
				// BuildAuthorizationUrl uses it as the redirect URI when no explicit one is set;
				// with the relay, it stays the relay address.
				if (!usedRelay)
				{
					context.SetCallbackUrl(url);
				}
				// Built in memory mode, so nothing is written to the store; the returned URL is
				// what the browser or test session opens.
				token = BuildAuthorizationUrl(context, store, true);
				// When the HTTP request has a test file, or under the same store condition that
				// guards starting the listener, OfflineTestSession fetches the verifier instead of
				// a browser. The listener is then stopped and true is returned.
				if ((context.GetHttpRequest() != null && !StringUtil.IsNullOrEmpty(context.GetHttpRequest().GetTestFile())) || !StringUtil.IsNullOrEmpty(store.GetProperty("")))
				{
					try
					{
						HttpRequest request = context.GetHttpRequest();
						if (request == null)
						{
							request = new HttpRequest(store.GetSettings());
						}
						string verifier = OfflineTestSession.ConnectAndGetVerifier(request, token, server.GetUrlPrefix(), server.GetPort());
						context.Verifier(verifier);
					}
					finally
					{
						if (server.IsListening())
						{
							server.Stop();
						}
					}
					return true;
				}

				UriInfo parsedUrl;
				try
				{
					// The authorization URL must parse and use http or https before a browser is
					// launched; the listener is stopped before each throw.
					parsedUrl = new UriInfo(token);
				}
				catch (Exception)
				{
					if (server.IsListening())
					{
						server.Stop();
					}
					throw ErrorMessages2.CreateException("OAuthException", "Invalid URL. URL: {0}", new object[] { token });
				}
				if (parsedUrl == null || !(StringUtil.EqualsIgnoreCase(parsedUrl.GetScheme(), "http") || StringUtil.EqualsIgnoreCase(parsedUrl.GetScheme(), "https")))
				{
					if (server.IsListening())
					{
						server.Stop();
					}
					throw ErrorMessages2.CreateException("OAuthException", "Invalid URL. URL: {0}", new object[] { token });
				}

				LaunchBrowser(context, token);
				if (server.IsListening())
				{
					// Polls until the listener no longer awaits the callback or the timeout in
					// seconds has passed. The clock is checked after each Reset, so at least one
					// Reset runs while a callback is awaited.
					DateTime endTime = StringUtil.AddSeconds(StringUtil.Now(), context.GetTimeout());
					bool timedout = false;
					while (server.IsAwaitingCallback() && !timedout)
					{
						server.Reset();
						timedout = (StringUtil.Compare(StringUtil.Now(), endTime) == 1);
					}
					server.Stop();
					// The return value is read from the listener after it stops; a timeout throws
					// instead of returning.
					ret = server.IsShowingError();
					if (timedout)
					{
						throw ErrorMessages2.CreateException("OAuthException", "Timeout. Please try again.", new object[0]);
					}
				}
				else
				{
					// The method fails here when the listener is not running, because no callback
					// could be received.
					throw ErrorMessages2.CreateException("OAuthException", "The verifier property must be set before calling this method.", new object[0]);
				}
			}
			finally
			{
				// Stops the listener and restores the saved UsePlatformSecurityAPI value on every
				// exit path, including exceptions.
				if (server.IsListening())
				{
					server.Stop();
				}
				server.HandleRequest("UsePlatformSecurityAPI=" + usePlatformSecurity);
			}
			string loginScript = store.GetProperty("");
			TestSpec spec = null;
			// A test spec from the HTTP request takes precedence over one parsed from a store
			// script; either sends the verifier to the listener's address.
			if (context.GetHttpRequest() != null && context.GetHttpRequest().GetTestSpec() != null)
			{
				spec = context.GetHttpRequest().GetTestSpec();
			}
			else if (!StringUtil.IsNullOrEmpty(loginScript))
			{
				spec = TestSpec.Parse(loginScript, store.GetProperty(""));
			}

			if (spec != null)
			{
				RequestValidator.SendVerifier(spec, token, context.GetVerifier(), server.GetUrlPrefix(), server.GetPort());
			}
			return ret;
		}

		/// <summary>
		/// method to update the OAuth setting for the redirectURL
		/// </summary>
		/// <param name="context">OAuth context</param>
		public static void ValidateOAuthState(OAuthContext context)
        {
			var isEvdeFenApp = context.GetIsEvdeFenApp();
			var state = Unsluggified((string)context.GetParams().Get("state"));
			var isServer = !StringUtil.IsNullOrEmpty(state) && (isEvdeFenApp || state.ToLower().StartsWith("http://localhost") || (state.ToLower().StartsWith("http://127.0.0.1")));
			if (!isServer)
			{
				throw ErrorMessages2.CreateException("OAuthException",
						"Invalid URL. When using oauth.relay.example, the state parameter must be specified as the actual callback and must be a localhost address.", new object[0]);
			}
			// Without the default redirect, the decoded state is encoded again and put back in the
			// params. With it, the relay URL carries the encoded state as a query parameter and
			// the state param is removed, so the callback URL read next by BuildAuthorizationUrl
			// already holds it.
			if (!context.GetUseDefaultRedirect())
			{
				context.GetParams().Put("state", StringUtil.UrlEncode(state));
			}
			else
			{
				// Use the auth-relay URL with the state as a query parameter.
				context.SetCallbackUrl("https://oauth.relay.example/oauth/?state=" + StringUtil.UrlEncode(state));
				// Clear out the original state.
				context.GetParams().Remove("state");
			}
		}

        /// <summary>
        /// Returns the URL-decoded text, or the input unchanged when decoding throws.
        /// </summary>
        private static string Unsluggified(string s)
        {
            try
            {
                s = StringUtil.UrlDecode(s);
            }
            catch (Exception)
            {
                //Ignore error
            }
            return s;
        }

		/// <summary>
		/// Opens the web address in a browser on the local machine and logs the command used
		/// </summary>
		/// <param name="context">The OAuth context holding the browser command and log settings.</param>
		/// <param name="uri">The web address to open in a web browser on the local machine</param>
		private static void LaunchBrowser(OAuthContext context, string uri)
		{
			string launcherCommand = "";
			TypedList<string> maskedValues;
			// A configured command wins over the operating system default.
			if (!StringUtil.IsNullOrEmpty(context.GetLaunchBrowserCommand()))
			{
				launcherCommand = context.GetLaunchBrowserCommand();
			}
			else
			{
				launcherCommand = GetDefaultBrowserCommand();
			}
			if (!StringUtil.IsNullOrEmpty(launcherCommand))
			{
				StartBrowserProcess(launcherCommand, uri);
			}
			// Without an HTTP request the mask list is empty. Otherwise the logged URL is passed
			// through Mask with the request's masked values.
			maskedValues = new TypedList<string>();
			if (context.GetHttpRequest() != null)
			{
				maskedValues = context.GetHttpRequest().GetMaskedValues();
			}
			if (!StringUtil.IsNullOrEmpty(context.GetLogFile()))
			{
				LogSink.Find(context.GetLogFile()).WriteTagged(3, "[OAuth] Browser Command: " + launcherCommand, "AUTH", "Messag");
				LogSink.Find(context.GetLogFile()).WriteTagged(3, "[OAuth] Browser URL: " + StringUtil.Mask(maskedValues, uri), "AUTH", "Messag");
			}
		}

		/// <summary>
		/// Uses the OAuth password grant to get the access token
		/// </summary>
		private static void RunPasswordGrant(OAuthContext context, RequestContext2 store, bool inMemory)
		{
			// User and password must both be non-empty before any session is built.
			if (StringUtil.IsNullOrEmpty(context.GetUser()) || StringUtil.IsNullOrEmpty(context.GetPassword()))
			{
				throw new TimeParseException("The User and Password are required for the Password grant type.");
			}
			// The session is always based on the store and always uses 2.0 here, whatever the
			// context version. Nothing is written to the store whatever inMemory is.
			OAuthSession session = new OAuthSession(store);
			session.SetVersion("2.0");
			session.SetHideRequestFromLog(context.GetHideRequestFromLog());
			ApplyConnectionSettings(session, context);
			string options = context.GetAuthOptions();
			bool useBasicAuth = false;
			// Only the exact option useBasicAuthToGetToken switches on basic auth.
			if (!StringUtil.IsNullOrEmpty(options) && options.Equals("useBasicAuthToGetToken"))
			{
				useBasicAuth = true;
			}
			session.SetConsumerKey(context.GetConsumerKey());
			session.SetConsumerSecret(context.GetConsumerSecret());
			try
			{
				session.RequestPasswordAccessToken(context.GetTokenUrl(), context.GetUser(), context.GetPassword(), context.GetScope(), context.GetParams(), useBasicAuth);
			}
			finally
			{
				// Responses are copied even when the password token request throws.
				context.SetResponse(session.GetResponse());
				context.SetTokenResponse(session.GetTokenResponse());
			}
			// All returned parameters, with none filtered, replace the context params. expires_in,
			// parsed with -1 as the fallback, and refresh_token are then read from that same map.
			HeaderCollection tokenParams = new HeaderCollection();
			foreach (NameValuePair pair in session.GetParameters())
			{
				tokenParams.Put(pair.GetKey(), pair.GetValue());
			}
			context.Params(tokenParams);
			context.Token(session.GetTokenSecret());
			context.TokenSecret(session.GetRequestUrl());
			if (tokenParams.ContainsKey("expires_in"))
			{
				context.SetExpiresIn(StringUtil.ParseInt((string)tokenParams.Get("expires_in"), -1));
			}
			if (tokenParams.ContainsKey("refresh_token"))
			{
				context.RefreshToken((string)tokenParams.Get("refresh_token"));
			}
		}

		/// <summary>
		/// Returns the command that opens the default browser on the current operating system
		/// </summary>
		private static string GetDefaultBrowserCommand()
		{
			// Any OS name other than Windows or Mac, including Unix, gets xdg-open.
			string osName = StringUtil.GetOSName();
			string command;
			if ("Windows".Equals(osName))
			{
				command = "cmd.exe /C start";
			}
			else if ("Mac".Equals(osName))
			{
				command = "open";
			}
			else
			{
				command = "xdg-open";
			}
			return command;
		}

		/// <summary>
		/// Starts the browser command with the address as its argument
		/// </summary>
		private static void StartBrowserProcess(string command, string url)
		{
			// On Windows the cmd metacharacters ^, &, |, < and > are escaped with a caret so start
			// receives the URL whole. The caret is replaced first so that the carets added
			// afterwards are not doubled.
			string platform = Environment.OSVersion.Platform.ToString().ToLower();
			try
			{
				if (platform.IndexOf("win") >= 0)
				{
					url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
				}
				// Command and URL are joined and split at the first space. For example, cmd.exe /C
				// start becomes the program cmd.exe with the argument string " /C start" plus the
				// URL, keeping its leading space.
				command = command + " " + url;
				url = command.Substring(command.IndexOf(' '));
				command = command.Substring(0, command.IndexOf(' '));
				Process.Start(command, url);
			}
			catch (Exception ex)
			{
				// Failures are rethrown with the command name appended to the original message.
				throw new SinkException("", ex.Message + " - " + command, ex);
			}
		}

		/// <summary>
		/// Method to set the OAuth params from the OAuth context
		/// </summary>
		/// <param name="context"> OAuth context holding the params </param>
		/// <param name="session"> OAuth session to set the params on </param>
		private static void SetParams(OAuthContext context, OAuthSession session)
		{
			// Does nothing for a null or empty params map; otherwise each key is copied to the
			// session with its value cast to string.
			HeaderCollection contextParams = context.GetParams();
            if (contextParams != null && contextParams.Count() > 0)
            {
				AttributeEnumerator i = contextParams.GetKeyEnumerator();
				while (i.HasNext())
				{
					string key = (string)i.Next();
					session.SetParameter(key, (string)contextParams.Get(key));
				}
			}
		}

		/// <summary>
		/// Builds the HTML page that the local listener shows after the OAuth callback
		/// </summary>
		private static string BuildStatusPage(string title, bool isEvdeFenOAuth, string message)
		{
			TextBuilder page = new TextBuilder();
			page.Append("");
			page.Append("<head>\n");
			page.Append("\t<title>OAuth status</title>\n");
			page.Append("</head>\n");
			page.Append("\n");
			page.Append("<body style='margin: 0px; padding: 0px;'>\n");
			page.Append("  <table style=\n");
			page.Append("  'background-image: background-repeat: repeat-x; height:100%;' bgcolor=\"whitesmoke\"  width=\"100%\" summary=''>\n");
			page.Append("    <tr>\n");
			page.Append("      <td align='center' valign=top>\n");
			page.Append("");
			page.Append("        <table width='700' border='0' cellpadding='0' cellspacing='0' style=\n");
			page.Append("        'border:1px solid gainsboro;' summary=''>\n");
			page.Append("          <tr>\n");
			page.Append("            <td valign='top' align='center' colspan=\"3\" bgcolor=\"white\">\n");
			page.Append("              <table width='100%' border='0' cellspacing='0' cellpadding='0' summary='' style='height:62px;'>\n");
			page.Append("                <tr>\n");
			page.Append("                  <td align='left' valign='middle' bgcolor='#FFFFFF' style=\n");
			page.Append("                  'color: #e3e3e3; font-family: Helvetica, sans-serif; font-size: 12px; letter-spacing: 0px; padding-left: 20px;'>\n");
			page.Append("");
			page.Append("\n");
			page.Append("                  <td align='right' valign='middle' bgcolor='#FFFFFF' style=\n");
			if (isEvdeFenOAuth)
			{
				page.Append("                  \"color: #00A0FF; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \n");
				page.Append("\t\t\t\t  height:62px;\">\n");
				page.Append("                  <a href='http://www.vendor.example' style='color: #3185c4;text-decoration: none;' target=\n");
				page.Append("                  \"_blank\">\n");
				page.Append("\t\t\t\t  \n");
				page.Append("\t\t\t\t  <svg  version=\"1.0\" id=\"Layer_1\" xmlns=\"&ns_svg;\" xmlns:xlink=\"&ns_xlink;\" width=\"99\" height=\"22\" viewBox=\"0 0 1669 388\"\n");
				page.Append("\t\t\t\t\t\t overflow=\"visible\" enable-background=\"new 0 0 1669 388\" xml:space=\"preserve\">\n");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("");
				page.Append("\t\t\t\t  \n");
				page.Append("");
				page.Append("\t\t\t\t  \n");
			}
			page.Append("");
			page.Append("");
			page.Append("              </table>\n");
			page.Append("");
			page.Append("");
			page.Append("\n");
			page.Append("          <tr>\n");
			page.Append("            <td valign='top' align='center' style=\n");
			page.Append("            'border-top:1px solid gainsboro; padding:0px;' bgcolor=\"white\">\n");
			page.Append("\n");
			page.Append("\n");
			page.Append("\n");
			page.Append("<table style='background-color:#00A0FF; border-top: solid 1px gainsboro; border-bottom: solid 1px gainsboro; width:100%;'>\n");
			page.Append("<tr>\n");
			page.Append("\t<td width=10%></td>\n");
			page.Append("\t<td width=80%>\n");
			page.Append("\t<center>\n");
			page.Append("");
			page.Append("\t<p style=\"padding: 0px; margin: 0px; color:white; font-size: 28px; letter-spacing: -0px; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \">\n");
			page.Append("       " + title + "\n");
			page.Append("\t</p>\n");
			page.Append("\t<div style='border-bottom:1px solid black;margin:10px 0;'></div>\n");
			page.Append("\t<br>\n");
			page.Append("\t<p style=\"font-size: 16px; line-height:1.5em; margin-bottom:1em; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; color:white;\">\n");
			page.Append("\t\t" + message + "\n");
			page.Append("\t</p>\n");
			page.Append("\t<br>\t\t\t\n");
			page.Append("\t</center>\n");
			page.Append("");
			page.Append("");
			page.Append("\t<td width=10%></td>\n");
			page.Append("");
			page.Append("</table>\n");
			page.Append("");
			page.Append("");
			page.Append("        </table>\n");
			page.Append("\n");
			page.Append("        <table width=\"670\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" summary=''>\n");
			page.Append("          <tr>\n");
			page.Append("            <td width=\"615\" height=\"5\" style='padding-top:10px;'><span style=\n");
			page.Append("            \"font-family: 'Segoe UI', Arial, Verdana, Tahoma; font-size: 16px; color: black; line-height: 18px; font-size: 7pt;\">\n");
			if (isEvdeFenOAuth)
			{
				page.Append("            Copyright &copy; 2022 EvdeFen Software Inc.</span><br />\n");
			}
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("");
			page.Append("        </table>\n");
			page.Append("");
			page.Append("");
			page.Append("  </table>\n");
			page.Append("</body>\n");
			page.Append("");
			return page.ToString();
		}

                                /// <summary>
                                /// Utility method to determine if the code is being run from a context that does not support the OAuth process.
                                /// </summary>
                                private static void HandlePlatformError()
                                {
                                    // Only a Unix OS name is checked. There, an empty or missing
                                    // XDG_CURRENT_DESKTOP means no desktop session, and the flow
                                    // throws before any listener starts.
                                    string osName = StringUtil.GetOSName();
                                    if("Unix".Equals(osName))
                                    {
                                        string xdgCurrentDesktop = System.Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP");
                                        if (StringUtil.IsNullOrEmpty(xdgCurrentDesktop))
                                        {
                                            throw ErrorMessages2.CreateException("OAuthException", "Unable to launch a browser to complete the OAuth process. Please see " +
                                                    "documentation for using Headless OAuth.", new object[0]);
                                        }
                                    }
                                }
	}

}
