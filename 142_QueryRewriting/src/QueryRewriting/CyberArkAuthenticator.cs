/*
 * Signs a connection in to an SSO identity service and builds OAuth token requests. Authenticate
 * reads connection settings, reuses the session cached in the connection's store under
 * "CyberArkToken", and runs Login's StartAuthentication/AdvanceAuthentication challenge loop only
 * when that session has no live token. It then fetches the login URL with the session token as the
 * ".ASPXAUTH" cookie. SendRequest copies any ".ASPXAUTH" value from each response into the
 * session, which is how polling and the final GET see a new token. OAuthRequestBuilder and its
 * Azure subclass fold connection properties and request values into a parameter record, check
 * them, and hand the record with a task to the request, while ManagedIdentityTokenStep fetches a
 * token from the environment's managed identity endpoint.
 */
using System;
using EvdeFen.ADO;
using QueryRewriting;
using bW160j;
using qi140g;

namespace QueryRewriting {
	/// <summary>
	/// Both fields are set by Authenticate and then read by Login, the request helpers and
	/// GetLoginResponse, so Authenticate must run first on an instance.
	/// </summary>
	internal class CyberArkAuthenticator : NTq {
		/// <summary>
		/// Static, so every instance passes this same object to the helper called before each poll.
		/// </summary>
		private static object WaitLock = new object();

		private ConnectionCore connection;
		private CyberArkSession session;

		/// <summary>
		/// Returns the login URL's GET response after ResponseText.Ix; logging in is skipped when
		/// the cached session still holds an unexpired token.
		/// </summary>
		public string Authenticate(ImportRequest request) {
			connection = (ConnectionCore)request.Wl("connection");
			ContextStore store = connection.rN();
			// A missing entry gives null and leads to a new session below; an entry of another
			// type makes the cast throw InvalidCastException.
			this.session = (CyberArkSession)store.rJ("CyberArkToken");
			SettingsReader settings = new SettingsReader((IClusterContext)connection);
			string loginUrl = settings.w(SettingKind.SsoLoginUrl);
			string user = settings.Hq();
			string password = settings.Hf();
			string mfaType = settings.e("MFAType");
			string mfaPasscode = settings.Hu();
			// The MFATimeout value goes through a helper with 60 as its second argument, is raised
			// to at least 0 and scaled by 1000: a result of 90 gives 90000, and -5 gives 0.
			long timeout = Math.Max(ImportHelpers.Cq(settings.e("MFATimeout"), 60), 0) * 1000L;
			// The login URL is checked before the user, so when both are missing the error names
			// SSOLoginUrl.
			if (ImportHelpers.dG(loginUrl)) {
				throw ErrorFactory.S("CyberArk", "'{0}' connection property is required.", "SSOLoginUrl");
			}
			if (ImportHelpers.dG(user)) {
				throw ErrorFactory.S("CyberArk", "'{0}' connection property is required.", "user");
			}
			EndpointUri uri;
			try {
				uri = new EndpointUri(loginUrl);
			} catch (Exception ex) {
				// Any parse failure of the login URL surfaces as CryptoException wrapping the
				// original exception.
				throw new CryptoException(ex);
			}
			// Two parts of the parsed URI are joined with "://"; every Security endpoint and the
			// session use this base, and only the final GET uses the full loginUrl.
			string baseUrl = uri.w() + "://" + uri.L();
			if (this.session == null) {
				this.session = new CyberArkSession(connection, baseUrl);
			}
			// ClearIfExpired returns true for a new session too, since its token starts null, so a
			// first call always logs in.
			if (this.session.ClearIfExpired()) {
				this.Login(baseUrl, user, password, mfaType, mfaPasscode, timeout);
			}
			// Runs even when login was skipped, sending the cached token.
			string response = GetLoginResponse(loginUrl);
			// Written back only after the GET succeeds, so later calls on this connection reuse
			// the token.
			store.dI("CyberArkToken", this.session);
			string result = response;
			return result;
		}

		/// <summary>
		/// Starts one authentication, then answers each challenge in order with one mechanism; a
		/// failed passcode restarts the whole sequence with no passcode.
		/// </summary>
		private void Login(string baseUrl, string user, string password, string mfaType, string mfaPasscode, long timeout) {
			SslSocketOptions response = this.StartAuthentication(baseUrl, user);
			string tenantId = ReadValue(response, "$['Result']['TenantId']");
			string sessionId = ReadValue(response, "$['Result']['SessionId']");
			response.v("$['Result']['Challenges']");
			int challengeCount = response.D();
			// Each challenge's mechanisms are scanned afresh; later matches overwrite earlier
			// picks because neither branch breaks the loop.
			for (int challenge = 0; challenge < challengeCount; challenge++) {
				string passwordMechanism = null;
				string otherName = null;
				string otherMechanism = null;
				response.v("$['Result']['Challenges'][" + challenge + "]['Mechanisms']");
				int mechanismCount = response.D();
				for (int mechanism = 0; mechanism < mechanismCount; mechanism++) {
					string name = ReadValue(response, "$['Result']['Challenges'][" + challenge + "]['Mechanisms'][" + mechanism + "]['Name']");
					string mechanismId = ReadValue(response, "$['Result']['Challenges'][" + challenge + "]['Mechanisms'][" + mechanism + "]['MechanismId']");
					if (ImportHelpers.Cr(name, "UP")) {
						passwordMechanism = mechanismId;
					} else if (ImportHelpers.Cr(name, mfaType) || ImportHelpers.dG(otherMechanism)) {
						otherMechanism = mechanismId;
						otherName = name;
					}
				}
				// When a challenge offers both, the password mechanism wins over any MFA
				// mechanism.
				if (!string.ReferenceEquals(passwordMechanism, null)) {
					this.AdvanceAuthentication(baseUrl, "Answer", password, passwordMechanism, sessionId, tenantId);
				} else if (!string.ReferenceEquals(otherMechanism, null)) {
					if (!ImportHelpers.dG(mfaPasscode)) {
						try {
							this.AdvanceAuthentication(baseUrl, "Answer", mfaPasscode, otherMechanism, sessionId, tenantId);
						} catch (Exception ex) {
							connection.Mf().EM(1, LogCategories.t, ex);
							this.Login(baseUrl, user, password, mfaType, (string) null, timeout);
							return;
						}
					} else {
						connection.Mf().s(2, LogCategories.t, ImportHelpers.PP("Initiating out-of-band mechanism '{0}'.", otherName), new object[0]);
						bool completed = false;
						// The out-of-band mechanism is started once, then polled until it reports
						// completion or the deadline passes.
						this.AdvanceAuthentication(baseUrl, "StartOOB", (string) null, otherMechanism, sessionId, tenantId);
						connection.EM(2, LogCategories.t, "Polling API until the challenge is completed through user interaction or the value specified for MFATimeout is exceeded.", new object[0]);
						long deadline = ArrayCopier.S() + timeout;
						int delay = 5000;
						// A do-while, so at least one poll happens even with a timeout of 0; with
						// 60000 and a 5000 delay about twelve polls fit.
						do {
							ImportHelpers.P(WaitLock, delay);
							string summary = this.AdvanceAuthentication(baseUrl, "Poll", (string) null, otherMechanism, sessionId, tenantId);
							// A token can also arrive through SendRequest, which stores any
							// returned ".ASPXAUTH" value in the session during the poll, so either
							// signal ends the wait.
							if (ImportHelpers.Cr(summary, "StartNextChallenge") || this.session.GetToken() != null) {
								completed = true;
								break;
							}
						} while (ArrayCopier.S() < deadline);
						if (!completed) {
							throw ErrorFactory.S("CyberArk", "Failed to authenticate with specified MFAType.");
						}
					}
				} else {
					// Reached when a challenge lists no mechanism that matched either branch
					// above.
					throw ErrorFactory.S("CyberArk", "Failed to resolve a supported mechanism for a challenge. Verify mechanisms enabled for all configured challenges. If you have configured MFA, specify the name of the enabled mechanism as the value of MFAType.");
				}
			}
		}

		/// <summary>
		/// POSTs version "1.0" and the user name; ParseResponse throws on an unsuccessful reply, so
		/// the caller only gets a checked response.
		/// </summary>
		private SslSocketOptions StartAuthentication(string baseUrl, string user) {
			HttpRequest request = CreateRequest(connection);
			request.my(baseUrl + "/Security/StartAuthentication");
			JsonRequestBody body = new JsonRequestBody();
			body.Ef("$['json']['Version']", "1.0", ParameterScope.q);
			body.Ef("$['json']['User']", user, ParameterScope.q);
			string response = SendRequest(connection, request, "POST", body.ToString(), this.session);
			SslSocketOptions result = ParseResponse(response);
			return result;
		}

		/// <summary>
		/// Returns Result.Summary, or null when the reply has no such path; StartOOB and Poll pass
		/// a null answer, and the Answer field is added only when the dG check on answer fails.
		/// </summary>
		private string AdvanceAuthentication(string baseUrl, string action, string answer, string mechanismId, string sessionId, string tenantId) {
			HttpRequest request = CreateRequest(connection);
			request.my(baseUrl + "/Security/AdvanceAuthentication");
			JsonRequestBody body = new JsonRequestBody();
			body.Ef("$['json']['Action']", action, ParameterScope.q);
			if (!ImportHelpers.dG(answer)) {
				body.Ef("$['json']['Answer']", answer, ParameterScope.q);
			}
			body.Ef("$['json']['MechanismId']", mechanismId, ParameterScope.q);
			body.Ef("$['json']['SessionId']", sessionId, ParameterScope.q);
			body.Ef("$['json']['TenantId']", tenantId, ParameterScope.q);
			body.Ef("$['json']['PersistentLogin']", ImportHelpers.ds(true), ParameterScope.K);
			string response = SendRequest(connection, request, "POST", body.ToString(), this.session);
			SslSocketOptions parsed = ParseResponse(response);
			string summary = ReadValue(parsed, "$['Result']['Summary']");
			return summary;
		}

		/// <summary>
		/// On a failure, an exception for which the helper check against "302" holds becomes
		/// AuthFailureException asking to restart authentication; any other one is rethrown by
		/// "throw;" with its stack trace kept.
		/// </summary>
		private string GetLoginResponse(string loginUrl)
		{
			HttpRequest request = CreateRequest(connection);
			request.my(loginUrl);
			// The session token goes out under the same cookie name that SendRequest reads back.
			request.m(".ASPXAUTH", this.session.GetToken());
			request.rx(0);
			try {
				string response = SendRequest(connection, request, "GET", (string) null, this.session);
				return ResponseText.Ix(response);
			} catch (Exception ex) {
                if (ImportHelpers.be(ImportHelpers.oV(ex), "302", true)) {
                    throw new AuthFailureException("CyberArk", ErrorFactory.m("Failed to authenticate. Verify credentials and restart the authentication.", new object[0]));
				} else throw;
			}
		}

		/// <summary>
		/// Shared with CyberArkSession.Logout; every request is JSON-typed, and the same three
		/// names are handed to the helper for both request collections.
		/// </summary>
		protected internal static HttpRequest CreateRequest(ConnectionCore connection) {
			HttpRequest request = DbTypeConverter.rU(connection, false);
			request.D("None");
			request.rB("application/json");
			string[] hidden = new string[3]{ "Answer", "Auth", "value" };
			ImportHelpers.Sz<string>(request.mf(), hidden);
			ImportHelpers.Sz<string>(request.mr(), hidden);
			request.rN(true);
			request.rV(true);
			HttpRequest result = request;
			return result;
		}

		/// <summary>
		/// Any ".ASPXAUTH" value found on the channel after the call is rebuilt as a cookie string
		/// and its parts are passed to session.SetToken as value and expiry.
		/// </summary>
		protected internal static string SendRequest(ConnectionCore connection, HttpRequest request, string method, string body, CyberArkSession session) {
			ChannelHost channel = new ChannelHost(request, true);
			channel.n(body);
			try {
				string response = new ChannelWrapper().O(channel, method);
				if (!object.ReferenceEquals(channel.e(), null)) {
					string cookieValue = (string) channel.e().L((object) ".ASPXAUTH");
					if (!ImportHelpers.dG(cookieValue)) {
						// The name is prefixed so the value parses as a full cookie.
						AuthCookie cookie = AuthCookie.O(".ASPXAUTH=" + cookieValue);
						if (!object.ReferenceEquals(cookie, null) && !ImportHelpers.dG(cookie.K())) {
							session.SetToken(cookie.K(), cookie.h());
						}
					}
				}
				string result = response;
				return result;
			} finally {
				try {
					channel.O();
				} catch (Exception ex) {
					connection.Mf().EM(1, LogCategories.t, ex);
				}
			}
		}

		/// <summary>
		/// Every parsed reply passes CheckSuccess before any caller reads fields from it.
		/// </summary>
		private static SslSocketOptions ParseResponse(string text) {
			SslSocketOptions parser = new SslSocketOptions();
			parser.F(true);
			parser.j(text);
			parser.W();
			CheckSuccess(parser);
			SslSocketOptions result = parser;
			return result;
		}

		/// <summary>
		/// When the "success" value fails the helper check, the reply's ErrorCode (with the service
		/// name as fallback argument) and Message are thrown as ImportException.
		/// </summary>
		private static void CheckSuccess(SslSocketOptions parser) {
			string code;
			if (!ImportHelpers.CN(ReadValue(parser, "$['success']"), true)) {
				code = ImportHelpers.Ce(ReadValue(parser, "$['ErrorCode']"), "CyberArk");
				string message = ReadValue(parser, "$['Message']");
				throw new ImportException(code, message);
			}
		}

		/// <summary>
		/// Returns null when the path is absent, so callers must allow for null values.
		/// </summary>
		private static string ReadValue(SslSocketOptions parser, string path) {
			string value;
			if (parser.A(path)) {
				parser.v(path);
				value = ImportHelpers.SL(parser.n(), true);
			} else {
				value = null;
			}
			return value;
		}

	}
	
	/// <summary>
	/// <para>Represents an active CyberArk session.</para>
	/// </summary>
	/// <remarks>
	/// <para>This object is used for storing the authentication session in the SSO authentication process.</para>
	/// </remarks>
	internal class CyberArkSession : SessionTokenBase {
		private readonly ConnectionCore connection;
		private readonly string baseUrl;
		/// <summary>
		/// Null means no usable token; ClearIfExpired resets it.
		/// </summary>
		private string token;
		/// <summary>
		/// Set by SetToken with a 60-unit margin; -1 after a clear.
		/// </summary>
		private long expiresAt;

		public CyberArkSession(ConnectionCore connection, string url) {
			this.connection = connection;
			baseUrl = url;
		}

		/// <summary>
	/// <para>Refreshes the cookie with the provided value and expiry.</para>
	/// </summary>
	/// <remarks>
	/// <para>This method is used to update the session as new data is returned from a request.</para>
	/// </remarks>
		public void SetToken(string value, string expires) {
			// When no expiry is given, a value derived from the current time is used; otherwise
			// the expiry is parsed in the cookie date pattern shown.
			this.token = value;
			EvdeFenDateTime expiry;
			if (ImportHelpers.dG(expires)) {
				expiry = EvdeFenDateTime.P();
				expiry.e(1);
			} else {
				expiry = EvdeFenDateTime.T(expires, "EEE, dd-MMM-yyyy HH:mm:ss z");
			}
			int margin = 60;
			// Storing the expiry 60 units early means the token is renewed before it lapses: an
			// expiry of 1000 is stored as 940.
			this.expiresAt = expiry.Pm() - margin;
		}

		/// <summary>
	/// <para>Returns a value indicating whether the provided cookie is expired.</para>
	/// </summary>
	/// <remarks>
	/// <para>This method is used to determine whether a reAuthenticate should be called on login.</para>
	/// </remarks>
		public bool ClearIfExpired() {
			// The boundary counts as valid: a current value equal to expiresAt keeps the token.
			if (this.token != null && EvdeFenDateTime.P().Pm() <= this.expiresAt) {
				return false;
			} else {
				this.token = null;
				this.expiresAt = -1L;
				return true;
			}
		}

		/// <summary>
	/// <para>Get the authenticated session as a cookie.</para>
	/// </summary>
		public string GetToken() {
			string value = this.token;
			return value;
		}

		/// <summary>
		/// Sends the token as a Bearer header; SendRequest receives this session, so any returned
		/// cookie updates it. Failures are only logged, and the token is not cleared here.
		/// </summary>
		public void Logout() {
			try {
				HttpRequest request = CyberArkAuthenticator.CreateRequest(this.connection);
				request.my(baseUrl + "/Security/Logout");
				request.rL("Bearer " + this.token);
				CyberArkAuthenticator.SendRequest(this.connection, request, "POST", (string) null, this);
			} catch (Exception ex) {
				this.connection.Mf().EM(1, LogCategories.t, ex);
			}
		}

	}
	
	/// <summary>
	/// Public fields are filled from connection properties first, then from the parameter record
	/// and request; both entry points set PushExtraOAuthParams to "false" before building.
	/// </summary>
	internal class OAuthRequestBuilder {

		public void ConfigureAuthorizationCode(ImportRequest request, ImportRecord parameters) {
			parameters.tY("PushExtraOAuthParams", "false");
			this.RequestAuthorizationToken(request, parameters, new AuthorizationCodeStep());
		}

		public void ConfigureClientCredentials(ImportRequest request, ImportRecord parameters) {
			parameters.tY("PushExtraOAuthParams", "false");
			this.RequestAccessToken(request, parameters, new ClientCredentialsStep());
		}

		/// <summary>
		/// Each property overrides its field only when present; for GrantType, the first match of
		/// the coded property's value wins, and OAuthGrantType is read only when none matches.
		/// </summary>
		protected internal virtual void ReadConnectionSettings(ImportRequest request, ImportRecord parameters) {
			IClusterContext connection = (IClusterContext)request.Wl("connection");
			if (!ImportHelpers.dG(connection.MM("OAuthVersion"))) {
				this.OAuthVersion = connection.MM("OAuthVersion");
			}
			if (!ImportHelpers.dG(connection.MM("OAuthAuthorizationUrl"))) {
				this.AuthorizationUrl = connection.MM("OAuthAuthorizationUrl");
			}
			if (!ImportHelpers.dG(connection.MM("OAuthAccessTokenUrl"))) {
				this.AccessTokenUrl = connection.MM("OAuthAccessTokenUrl");
			}
			if (!ImportHelpers.dG(connection.MM("OAuthRequestTokenUrl"))) {
				this.RequestTokenUrl = connection.MM("OAuthRequestTokenUrl");
			}
			if (!ImportHelpers.dG(connection.MM("OAuthRefreshTokenURL"))) {
				this.RefreshTokenUrl = connection.MM("OAuthRefreshTokenURL");
			}
			if (!ImportHelpers.dG(connection.MM("17afdb779c234a53d4")) && (ImportHelpers.Cr("AzurePassword", connection.MM("17afdb779c234a53d4")) || ImportHelpers.Cr("OAuthPassword", connection.MM("17afdb779c234a53d4")))) {
				this.GrantType = "Password";
			} else if (!ImportHelpers.dG(connection.MM("17afdb779c234a53d4")) && ImportHelpers.Cr("OAuthClient", connection.MM("17afdb779c234a53d4"))) {
				this.GrantType = "Client";
			} else if (!ImportHelpers.dG(connection.MM("17afdb779c234a53d4")) && ImportHelpers.Cr("OAuthImplicit", connection.MM("17afdb779c234a53d4"))) {
				this.GrantType = "Implicit";
			} else if (!ImportHelpers.dG(connection.MM("17afdb779c234a53d4")) && ImportHelpers.Cr("OAuthSAML1", connection.MM("17afdb779c234a53d4"))) {
				this.GrantType = "SAML_1";
			} else if (!ImportHelpers.dG(connection.MM("17afdb779c234a53d4")) && ImportHelpers.Cr("OAuthSAML2", connection.MM("17afdb779c234a53d4"))) {
				this.GrantType = "SAML_2";
			} else if (!ImportHelpers.dG(connection.MM("OAuthGrantType"))) {
				this.GrantType = connection.MM("OAuthGrantType");
			}
			if (!ImportHelpers.dG(connection.MM("17765d1f595960595c"))) {
				this.Scope = connection.MM("17765d1f595960595c");
			}
		}

		/// <summary>
		/// The OAuth version is written under both "version" and "oauthversion"; after
		/// OAuthHelper.e runs on the record, client id, secret and callback URL are read back from
		/// it.
		/// </summary>
		protected internal virtual void ApplyRequestParameters(ImportRequest request, ImportRecord parameters) {
			parameters.tY("version", this.OAuthVersion);
			parameters.tY("OAuthAuthorizationUrl", this.AuthorizationUrl);
			parameters.tY("OAuthAccessTokenUrl", this.AccessTokenUrl);
			parameters.tY("oauthversion", this.OAuthVersion);
			parameters.tY("useEvdeFenCallback", string.Concat(this.UseEvdeFenCallback));
			OAuthHelper.e((IClusterContext)request.Wl("connection"), parameters, this.ProviderName, this.AuthProviderKey, this.ParamPrefix);
			this.ClientId = parameters.pq("client_id");
			this.ClientSecret = parameters.pq("client_secret");
			this.CallbackUrl = parameters.pq("callback_url");
			parameters.tY("callbackurl", this.CallbackUrl);
			// A grant type on the request beats one in the record; with neither, the value from
			// ReadConnectionSettings stays.
			if (!ImportHelpers.dG(request.WG("granttype"))) {
				this.GrantType = request.WG("granttype");
			} else if (!ImportHelpers.dG(parameters.pq("granttype"))) {
				this.GrantType = parameters.pq("granttype");
			}
		}

		/// <summary>
		/// The order matters: settings are read and applied, which can change GrantType, before
		/// "granttype" is written, and checks run before the task is handed off.
		/// </summary>
		protected internal void RequestAccessToken(ImportRequest request, ImportRecord parameters, IRestTask task) {
			this.ReadConnectionSettings(request, parameters);
			this.ApplyRequestParameters(request, parameters);
			parameters.tY("granttype", this.GrantType);
			// Version 1.0 needs a request-token URL; every version needs an access-token URL.
			if (!ImportHelpers.dG(this.OAuthVersion) && this.OAuthVersion.Equals("1.0") && ImportHelpers.dG(this.RequestTokenUrl)) {
				throw OAuthException.m("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
			}
			if (ImportHelpers.dG(this.AccessTokenUrl)) {
				throw OAuthException.m("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
			}
			// For a refresh grant with a refresh URL, the access-token URL in the record is
			// replaced by the refresh URL.
			if (ImportHelpers.Cr("REFRESH", this.GrantType) && !ImportHelpers.dG(this.RefreshTokenUrl)) {
				parameters.tY("OAuthAccessTokenUrl", this.RefreshTokenUrl);
			}
			if (!ImportHelpers.dG(request.WG("AuthToken"))) {
				parameters.tY("AuthToken", request.WG("AuthToken"));
			}
			if (!ImportHelpers.dG(request.WG("AuthSecret"))) {
				parameters.tY("AuthSecret", request.WG("AuthSecret"));
			}
			if (!ImportHelpers.dG(request.WG("OAuthVersion"))) {
				parameters.tY("OAuthVersion", request.WG("OAuthVersion"));
			}
			this.ValidateCredentials();
			request.tq(task, parameters);
		}

		/// <summary>
		/// Same steps as RequestAccessToken, plus authmode, verifier and State from the request.
		/// </summary>
		protected internal void RequestAuthorizationToken(ImportRequest request, ImportRecord parameters, IRestTask task) {
			this.ReadConnectionSettings(request, parameters);
			this.ApplyRequestParameters(request, parameters);
			parameters.tY("granttype", this.GrantType);
			if (!ImportHelpers.dG(this.OAuthVersion) && this.OAuthVersion.Equals("1.0") && ImportHelpers.dG(this.RequestTokenUrl)) {
				throw OAuthException.m("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
			}
			if (ImportHelpers.dG(this.AccessTokenUrl)) {
				throw OAuthException.m("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
			}
			// Unlike RequestAccessToken, this uses string.Equals, an ordinal, case-sensitive
			// comparison.
			if ("REFRESH".Equals(this.GrantType) && !ImportHelpers.dG(this.RefreshTokenUrl)) {
				parameters.tY("OAuthAccessTokenUrl", this.RefreshTokenUrl);
			}
			if (!ImportHelpers.dG(request.WG("authmode"))) {
				// Any authmode of "web", in any letter case, becomes "Web"; every other non-empty
				// value becomes "App".
				if (request.WG("authmode").ToLower().Equals("web")) {
					parameters.tY("authmode", "Web");
				} else {
					parameters.tY("authmode", "App");
				}
			}
			if (!ImportHelpers.dG(request.WG("Verifier"))) {
				parameters.tY("verifier", request.WG("Verifier"));
			}
			if (!ImportHelpers.dG(request.WG("AuthToken"))) {
				parameters.tY("AuthToken", request.WG("AuthToken"));
			}
			if (!ImportHelpers.dG(request.WG("AuthSecret"))) {
				parameters.tY("AuthSecret", request.WG("AuthSecret"));
			}
			if (!ImportHelpers.dG(request.WG("State"))) {
				parameters.tY("State", request.WG("State"));
			}
			if (!ImportHelpers.dG(request.WG("OAuthVersion"))) {
				parameters.tY("OAuthVersion", request.WG("OAuthVersion"));
			}
			this.ValidateCredentials();
			request.tq(task, parameters);
		}

		/// <summary>
		/// Throws only when Scope is empty, the grant is neither PASSWORD nor SAML_1, and the
		/// client id or secret is missing.
		/// </summary>
		protected internal virtual void ValidateCredentials() {
			if (ImportHelpers.dG(this.Scope) && !ImportHelpers.Cr(this.GrantType, "PASSWORD") && !ImportHelpers.Cr(this.GrantType, "SAML_1") && (ImportHelpers.dG(this.ClientId) || ImportHelpers.dG(this.ClientSecret))) {
				throw OAuthException.m("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
			}
		}

		public string CallbackUrl;
		public string ClientId;
		public string ClientSecret;
		public string GrantType;
		public string OAuthVersion;
		public string AuthorizationUrl;
		public string AccessTokenUrl;
		public string RequestTokenUrl;
		public string RefreshTokenUrl;
		public string AuthProviderKey;
		public string ProviderName;
		public string ParamPrefix;
		public string Scope;
		public bool UseEvdeFenCallback;

		/// <summary>
		/// ParamPrefix starts from OAuthHelper.U; Scope and the callback flag start unset.
		/// </summary>
		public OAuthRequestBuilder() {
			ParamPrefix = OAuthHelper.U;
			Scope = null;
			UseEvdeFenCallback = false;
		}
	}
	
	/// <summary>
	/// Picks login endpoints from the tenant or an ADFS host and sets grant types by auth scheme;
	/// the overrides run inside the base class's request steps.
	/// </summary>
	internal class AzureAdOAuthBuilder : OAuthRequestBuilder {

		/// <summary>
		/// Index 0 is the v1 endpoint, 1 the v2 endpoint and 2 the ADFS host form; the consent list
		/// has only indexes 0 and 1.
		/// </summary>
		public static string[] AuthorizeUrlTemplates;
		public static string[] TokenUrlTemplates;
		public static string[] RefreshUrlTemplates;
		public static string[] ConsentUrlTemplates;
		public static string AdfsServerKey;
		public static string ApiVersionKey;
		public static string IncludeNavigationPropertiesKey;
		public static string AzureTenantKey;
		public static string TenantKey;
		public static string UseDeprecatedTenantKey;
		public static string DefaultRedirectUrl;

		public string TenantHost = null;
		public string Resource = null;
		public string Tenant = "common";
		public string Scope2 = null;
		private string endpointVersion;
		private string authScheme;
		private bool useConsent = false;

		static AzureAdOAuthBuilder() {
			AuthorizeUrlTemplates = new string[]{ "https://login.microsoftonline.com/{0}/oauth2/authorize", "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize", "{0}/adfs/oauth2/authorize" };
			TokenUrlTemplates = new string[]{ "https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token" };
			RefreshUrlTemplates = new string[]{ "https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token" };
			ConsentUrlTemplates = new string[]{ "https://login.microsoftonline.com/{0}/adminconsent", "https://login.microsoftonline.com/{0}/v2.0/adminconsent" };
			AdfsServerKey = "ADFSServer";
			ApiVersionKey = "ApiVersion";
			IncludeNavigationPropertiesKey = "IncludeNavigationProperties";
			AzureTenantKey = "AzureTenant";
			TenantKey = "Tenant";
			UseDeprecatedTenantKey = "UseDeprecatedTenant";
			DefaultRedirectUrl = "http://localhost:33333";
		}

		public AzureAdOAuthBuilder(string resource, ImportRecord parameters) : base() {
			this.endpointVersion = parameters.pq("oauthendpointversion");
			this.OAuthVersion = "2.0";

			string environment = ImportHelpers.Ce(parameters.pq("AzureEnvironment"), "GLOBAL");
			// These are static, so each constructed builder replaces the templates for all
			// instances with those of its environment.
			AzureAdOAuthBuilder.AuthorizeUrlTemplates = new string[]{ AzureUrlBuilder.L(environment, "{0}", 1), AzureUrlBuilder.L(environment, "{0}", 2), "{0}/adfs/oauth2/authorize" };
			AzureAdOAuthBuilder.TokenUrlTemplates = new string[]{ AzureUrlBuilder.m(environment, "{0}", 1), AzureUrlBuilder.m(environment, "{0}", 2), "{0}/adfs/oauth2/token" };
			AzureAdOAuthBuilder.RefreshUrlTemplates = new string[]{ AzureUrlBuilder.m(environment, "{0}", 1), AzureUrlBuilder.m(environment, "{0}", 2), "{0}/adfs/oauth2/token" };
			AzureAdOAuthBuilder.ConsentUrlTemplates = new string[]{ AzureUrlBuilder.K(environment, "{0}", 1), AzureUrlBuilder.K(environment, "{0}", 2) };

			// Runs with the default "common" tenant and no ADFS host; ReadConnectionSettings may
			// rebuild the URLs later.
			BuildUrls();
			SetErrorPaths(parameters);
			// With endpoint version 2.0 the record's scope is used; otherwise the resource
			// argument is.
			if (ImportHelpers.Cr(this.endpointVersion, "2.0")) {
				this.Scope2 = parameters.pq("scope");
			} else {
				this.Resource = resource;
			}
		}

		public static void SetErrorPaths(ImportRecord parameters) {
			parameters.tJ("errormessagepath", "/json/error_description");
			parameters.tJ("errorcodepath", "/json/error_codes");
		}

		/// <summary>
		/// Tenant priority: the Tenant property on connection then record, only while the
		/// UseDeprecatedTenant check passes, then AzureTenant on connection then record.
		/// </summary>
		protected internal override void ReadConnectionSettings(ImportRequest request, ImportRecord parameters) {
			IClusterContext connection = (IClusterContext)request.Wl("connection");
			this.authScheme = connection.MM("17765d16575d5c50");
			if (!ImportHelpers.dG(connection.MM("AzureADResource"))) {
				this.Resource = connection.MM("AzureADResource");
			}
			bool useDeprecated = ImportHelpers.CN(parameters.pq(UseDeprecatedTenantKey), true);
			if (!ImportHelpers.dG(connection.MM(TenantKey)) && useDeprecated) {
				this.Tenant = connection.MM(TenantKey);
			} else if (!ImportHelpers.dG(parameters.pq(TenantKey)) && useDeprecated) {
				this.Tenant = parameters.pq(TenantKey);
			} else if (!ImportHelpers.dG(connection.MM(AzureTenantKey))) {
				this.Tenant = connection.MM(AzureTenantKey);
			} else if (!ImportHelpers.dG(parameters.pq(AzureTenantKey))) {
				this.Tenant = parameters.pq(AzureTenantKey);
			}
			if (!ImportHelpers.dG(connection.MM(AdfsServerKey))) {
				this.TenantHost = ImportHelpers.SM(connection.MM(AdfsServerKey),true);
			}

			// URLs are rebuilt before the base call, so explicit OAuth URL properties read there
			// still override them.
			if (!ImportHelpers.dG(this.Tenant)) {
				BuildUrls();
			}
			base.ReadConnectionSettings(request, parameters);
		}
	
		protected internal override void ApplyRequestParameters(ImportRequest request, ImportRecord parameters) {
			if (this.GrantType == null && !ImportHelpers.dG(parameters.pq("granttype"))) {
				this.GrantType = parameters.pq("granttype");
			}
			// A resource takes precedence; scope is sent only without one and not for the PASSWORD
			// grant.
			if (!ImportHelpers.dG(this.Resource)) {
				parameters.tY("oauthparam:resource", this.Resource);
				parameters.tY("param:resource", this.Resource);
			} else if (!ImportHelpers.dG(this.Scope2) && !ImportHelpers.Cr(this.GrantType, "PASSWORD")) {
				parameters.tY("oauthparam:scope", this.Scope2);
				parameters.tY("param:scope", this.Scope2);
			}
			string scheme = ImportHelpers.Ce(parameters.pq("17765d16575d5c505D5050"), this.authScheme);
			base.ApplyRequestParameters(request, parameters);
			if (ImportHelpers.Cr(scheme, "AzureADOpenID")) {
				parameters.tY("oauth_use_jwt", "false");
			}
			parameters.tY("authscheme", "NONE");
			if (this.GrantType != null && ImportHelpers.Cr(this.GrantType, "CLIENT")) {
				if (ImportHelpers.Cr(this.endpointVersion, "2.0")) {
					if (!ImportHelpers.dG(this.Scope2) && !this.Scope2.Contains("/.default") && this.Scope2.IndexOf("https://") > -1) {
						string[] scopes = ImportHelpers.bV(this.Scope2, true, ' ');
						for (int n = 0; n < scopes.Length; n++) {
							if (scopes[n].IndexOf("https://") == 0) {
								string scope = "https://" + ImportHelpers.fG(scopes[n]) + "/.default";
								parameters.tY("oauthparam:scope", scope);
								parameters.tY("param:scope", scope);
								break;
							}
						}
					}
					parameters.tY("other_options", " ");
				}
				// A client-credentials request with the default "common" tenant is refused.
				if (this.Tenant.Equals("common")) {
					throw new ImportException("500", "When the client credential grant type, the Tenant must be specified!");
				}
			}

			// Service principal schemes force CLIENT and return early, skipping the CODE default;
			// the CLIENT check above has already run with the earlier grant type.
			if (ImportHelpers.Cr(this.authScheme, "AzureServicePrincipal") || ImportHelpers.Cr(this.authScheme, "AzureServicePrincipalCert")) {
				this.GrantType = "CLIENT";
				parameters.tY("other_options", " ");
				parameters.tY("grant_type", "client");
				return;
			}

			// AzurePassword uses PASSWORD unless the record asks for SAML_1.
			if (ImportHelpers.Cr(this.authScheme, "AzurePassword")) {
				string grantType = "PASSWORD";
				string requested = parameters.pq("GrantType");
				if (ImportHelpers.Cr(requested, "SAML_1")) {
					grantType = requested;
				}
				this.GrantType = grantType;
				return;
			}
			if (this.GrantType == null || this.useConsent) {
				this.GrantType = "CODE";
			}
		}

		private void BuildUrls() {
			int index = ImportHelpers.Cr(this.endpointVersion, "2.0") ? 1 : 0;

			if (!ImportHelpers.dG(this.TenantHost)) {
				index = 2;
				if (!this.TenantHost.ToLower().StartsWith("http:") && !this.TenantHost.ToLower().StartsWith("https:")) {
					this.TenantHost = "https://" + this.TenantHost;
				}
				this.AuthorizationUrl = ImportHelpers.PS(AzureAdOAuthBuilder.AuthorizeUrlTemplates[index], new string[]{ this.TenantHost });
				this.AccessTokenUrl = ImportHelpers.PS(AzureAdOAuthBuilder.TokenUrlTemplates[index], new string[]{ this.TenantHost });
				this.RefreshTokenUrl = ImportHelpers.PS(AzureAdOAuthBuilder.RefreshUrlTemplates[index], new string[]{ this.TenantHost });
			} else {
				this.AuthorizationUrl = (this.useConsent? ImportHelpers.PS(AzureAdOAuthBuilder.ConsentUrlTemplates[index], new string[]{ this.Tenant }) : ImportHelpers.PS(AzureAdOAuthBuilder.AuthorizeUrlTemplates[index], new string[]{ this.Tenant }));
				this.AccessTokenUrl = ImportHelpers.PS(AzureAdOAuthBuilder.TokenUrlTemplates[index], new string[]{ this.Tenant });
				this.RefreshTokenUrl = ImportHelpers.PS(AzureAdOAuthBuilder.RefreshUrlTemplates[index], new string[]{ this.Tenant });
			}
		}

		/// <summary>
		/// The AzureADPKCE scheme needs only a client id; other schemes need id and secret, both
		/// skipped when Scope is set or the grant is PASSWORD or SAML_1.
		/// </summary>
		protected internal override void ValidateCredentials() {
			if (ImportHelpers.dG(this.Scope) && !ImportHelpers.Cr(this.GrantType, "PASSWORD") && !ImportHelpers.Cr(this.GrantType, "SAML_1")) {
				bool pkce = ImportHelpers.Cr("AzureADPKCE",this.authScheme);
				if (pkce && ImportHelpers.dG(this.ClientId)) {
					throw OAuthException.m("GetOAuthAccessToken", "The OAuthClientId value must be specified.", new object[0]);
				} else if (!pkce && (ImportHelpers.dG(this.ClientId) || ImportHelpers.dG(this.ClientSecret))) {
					throw OAuthException.m("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
				}
			}
		}

	}
	
	/// <summary>
	/// <para>The base procedure to return information about the OAuth Access Token from Microsoft Azure Managed Identities.This procedure is only works on Azure cloud.</para>
	/// </summary>
	internal class ManagedIdentityTokenStep : IRestTask {

		/// <summary>
		/// Copies the request parameters, defaults connection pool key and verbosity, then GETs a
		/// token from the managed identity endpoint and stores token and expiry on both connection
		/// and request.
		/// </summary>
		public void Configure(ImportRequest request) {
			ImportRecord parameters = request.Br();
			ImportHelpers.pr(request.BM(), parameters, false);
			if (!(parameters.pf("connectionpoolkey") > 0)) {
				parameters.tY("connectionpoolkey", "OAuthOputils");
			}

			ConnectionCore connection = (ConnectionCore)request.Wl("connection");
			if (!(parameters.pf("verbosity") > 0)) {
				parameters.tY("verbosity", string.Concat(connection.rA()));
			}
		 
			string clientId = connection.MM("oauthclientid");
			HttpRequest http = new HttpRequest(parameters, DbTypeConverter.rC(request));

			string endpoint = Environment.GetEnvironmentVariable("MSI_ENDPOINT");
			string secret = Environment.GetEnvironmentVariable("MSI_SECRET");
			// App-service mode needs both environment values; otherwise the fixed instance
			// endpoint is used, with its own API version, client-id key name and header.
			bool appService = !ImportHelpers.dG(endpoint) && !ImportHelpers.dG(secret);
			string url = appService ? endpoint : "http://169.254.169.254/metadata/identity/oauth2/token";
			ItemList<QueryParameter> query = new ItemList<QueryParameter>();
			query.Add(new QueryParameter("api-version", appService ? "2017-09-01" : "2018-02-01"));
			if (!ImportHelpers.dG(clientId)) {
				query.Add(new QueryParameter(appService ? "clientid" : "client_id", clientId));
			}
			string resource = parameters.pq("Resource");
			if (!ImportHelpers.dG(resource)) {
				query.Add(new QueryParameter("resource", resource));
			}

			http.my(url + DbTypeConverter.rr(query));
			http.rB("application/json");
			http.A("application/json");
			if (appService) {
				http.i("Secret", secret);
			} else {
				http.i("Metadata", "true");
			}
			http.rV(true);
			http.mN("access_token,refresh_token");
			http.fG(connection.Mf());

			ChannelHost channel = new ChannelHost(http);
			BufferedChannel buffered = new BufferedChannel();
			string response = buffered.O(channel, "GET");
			JsonPathReader reader = new JsonPathReader();
			reader.F(true);
			// Only reading the access token is wrapped, so a failure here becomes ImportException
			// "500"; reading the expiry below is outside the try and propagates as is.
			try {
				reader.F(response);
				reader.v("/json/access_token");
			} catch (Exception) {
				throw new ImportException("500", "Failed to get Managed Identities OAuth Access Token");
			}

			string accessToken = ImportHelpers.SL(reader.n(), true);
			connection.qz("_persist_oauthaccesstoken", accessToken);

			string expiresIn;
			if (appService) {
				reader.v("/json/expires_on");
				DateTime expiresOn = EvdeFenDateTime.T(ImportHelpers.SL(reader.n(), true),"MM/dd/yy HH:mm:ss zzzz").Pu();
				// The absolute expiry becomes whole seconds from now by millisecond ticks, with
				// integer division dropping fractions: 90.5 seconds ahead gives 90.
				long seconds = (expiresOn.Ticks / TimeSpan.TicksPerMillisecond - DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) / 1000;
				expiresIn = string.Concat(seconds);
			} else {
				reader.v("/json/expires_in");
				expiresIn = ImportHelpers.SL(reader.n(), true);
			}
			// Persisted on the connection under the _persist_ keys before being set as request
			// outputs.
			connection.qz("_persist_oauthexpiresin", expiresIn);

			request.tu("OAuthAccessToken", accessToken);
			request.tu("ExpiresIn", expiresIn);
			request.Bt();
		}

		public string GetDisplayName() {
			string name = null;
			return name;
		}

	}
	
	/// <summary>
	/// Does nothing when configured; GetDisplayName returns a fixed string.
	/// </summary>
	internal class NoOpOAuthStep : IRestTask {

		public virtual void Configure(ImportRequest request) {
		}

		public string GetDisplayName() {
			return "18775D";
		}

	}
}
