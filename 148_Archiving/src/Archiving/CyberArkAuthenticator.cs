/*
 * Logs a user in to CyberArk and returns the SAML response from the configured SSOLoginUrl.
 * Authenticate reads settings through SsoPropertyReader and reuses a CyberArkSession cached under
 * "CyberArkToken". It runs the StartAuthentication/AdvanceAuthentication challenges only when
 * IsSessionValid returns true, then fetches the login page with the ".ASPXAUTH" token and extracts
 * SAMLResponse. Every request goes through CreateAuthRequest and SendRequest, and SendRequest
 * stores any ".ASPXAUTH" response cookie into the session. ParseResponse rejects replies whose
 * success check fails. The session is written back to the cache only after the SAML fetch
 * succeeds.
 */
using System;

using System.Net;

namespace Archiving
{
	internal class CyberArkAuthenticator : AuthProvider
	{
		/// <summary>
		/// Set on each Authenticate call and used by every instance helper, so those helpers must
		/// not run before Authenticate.
		/// </summary>
		private EvdeFenConnection connection;

		private CyberArkSession session;

		public string Authenticate(IConnectionContext a)
		{
			this.connection = (EvdeFenConnection) a.oo("connection");
			CacheBase cache = this.connection.GetTranslator();
			// A missing cache entry gives null, and a new session is created below. An entry of
			// another type makes this cast throw.
			this.session = (CyberArkSession) cache.QQ("CyberArkToken");
			SsoPropertyReader reader = new SsoPropertyReader((DbConnection2) this.connection);
			string loginUrl = reader.GetIdpUrl(AuthScheme.CyberArk);
			string user = reader.GetUserName();
			string password = reader.GetPassword();
			string mfaType = reader.GetValue("MFAType");
			string passCode = reader.GetMfaPassCode();
			// The timeout is in thousandths: Nc's result (60 is the second argument) is clamped at
			// 0 and multiplied by 1000L, so 90 becomes 90000 and -5 becomes 0.
			long timeout = System.Math.Max(StringUtil.Nc(reader.GetValue("MFATimeout"), 60), 0) * 1000L;
			// Same pattern with 5 as the second argument: 5 becomes 5000, and a negative value
			// becomes 0.
			int pollingInterval = System.Math.Max(StringUtil.Nc(reader.GetValue("_InternalMFAPollingInterval"), 5), 0) * 1000;
			// Only SSOLoginUrl and user are required here; the password is not checked.
			if (StringUtil.lS(loginUrl))
			{
				throw ErrorFactory.BuildError("CyberArk", "'{0}' connection property is required.", new object[]
				{
					"SSOLoginUrl"
				});
			}
			if (StringUtil.lS(user))
			{
				throw ErrorFactory.BuildError("CyberArk", "'{0}' connection property is required.", new object[]
				{
					"user"
				});
			}
			UriInfo uri;
			try
			{
				uri = new UriInfo(loginUrl);
			}
			catch (Exception ex)
			{
				throw new FormatException(ex);
			}
			string baseUrl = uri.GetScheme() + "://" + uri.GetAuthority();
			if (this.session == null)
			{
				this.session = new CyberArkSession(this.connection, baseUrl);
			}
			// IsSessionValid returns true when no token is stored or it is past its expiry. Only
			// then are the login challenges run; a fresh token goes straight to the SAML fetch.
			if (this.session.IsSessionValid())
			{
				this.RunChallenges(baseUrl, user, password, mfaType, passCode, timeout, pollingInterval);
			}
			string result = this.FetchSamlResponse(loginUrl);
			// Skipped if FetchSamlResponse throws, so a failed fetch does not update the cache
			// entry.
			cache.gp("CyberArkToken", this.session);
			return result;
		}

		/// <summary>
		/// Handles each challenge in the StartAuthentication response. A mechanism named "UP" is
		/// answered with the password, and any other mechanism in that challenge is then ignored.
		/// Otherwise the picked mechanism is answered with passCode when one is given, or else
		/// started out of band and polled.
		/// </summary>
		private void RunChallenges(string baseUrl, string user, string password, string mfaType, string passCode, long timeout, int pollingInterval)
		{
			JsonParserAdapter response = this.StartAuthentication(baseUrl, user);
			string tenantId = CyberArkAuthenticator.ReadValue(response, "$['Result']['TenantId']");
			string sessionId = CyberArkAuthenticator.ReadValue(response, "$['Result']['SessionId']");
			// ReadValue moves the parser's current tag, so the tag is set explicitly before each
			// GetItemCount call.
			response.SetCurrentTag("$['Result']['Challenges']");
			int challengeCount = response.GetItemCount();
			for (int i = 0; i < challengeCount; i++)
			{
				string passwordMechanismId = null;
				string mechanismName = null;
				string mechanismId = null;
				response.SetCurrentTag(string.Concat(new object[]
				{
					"$['Result']['Challenges'][",
					i,
					"]['Mechanisms']"
				}));
				int mechanismCount = response.GetItemCount();
				for (int j = 0; j < mechanismCount; j++)
				{
					string name = CyberArkAuthenticator.ReadValue(response, string.Concat(new object[]
					{
						"$['Result']['Challenges'][",
						i,
						"]['Mechanisms'][",
						j,
						"]['Name']"
					}));
					string id = CyberArkAuthenticator.ReadValue(response, string.Concat(new object[]
					{
						"$['Result']['Challenges'][",
						i,
						"]['Mechanisms'][",
						j,
						"]['MechanismId']"
					}));
					if (StringUtil.Nu(name, "UP"))
					{
						passwordMechanismId = id;
					}
					else
					{
						// A name equal to mfaType takes the pick, and the lS check on the current
						// pick lets a mechanism be taken when none is picked yet. A later mfaType
						// match therefore overwrites an earlier pick.
						if (StringUtil.Nu(name, mfaType) || StringUtil.lS(mechanismId))
						{
							mechanismId = id;
							mechanismName = name;
						}
					}
				}
				if (passwordMechanismId != null)
				{
					this.AdvanceAuthentication(baseUrl, "Answer", password, passwordMechanismId, sessionId, tenantId);
				}
				else
				{
					if (mechanismId != null)
					{
						if (!StringUtil.lS(passCode))
						{
							try
							{
								this.AdvanceAuthentication(baseUrl, "Answer", passCode, mechanismId, sessionId, tenantId);
							}
							catch (Exception ex)
							{
								this.connection.GetTracer().dh(1, LogEntry.AuthGeneral, ex);
								// A rejected passcode is logged, and the whole flow restarts from
								// StartAuthentication with passCode null, so the retry uses the
								// out-of-band path. The return ends this call so the outer loop
								// does not continue with stale session ids.
								this.RunChallenges(baseUrl, user, password, mfaType, null, timeout, pollingInterval);
								return;
							}
						}
						else
						{
							this.connection.GetTracer().dd(2, LogEntry.AuthGeneral, StringUtil.lG("Initiating out-of-band mechanism '{0}'.", mechanismName), new object[0]);
							bool completed = false;
							this.AdvanceAuthentication(baseUrl, "StartOOB", null, mechanismId, sessionId, tenantId);
							this.connection.WriteLog(2, LogEntry.AuthGeneral, "Polling API until the challenge is completed through user interaction or the value specified for MFATimeout is exceeded.", new object[0]);
							long deadline = Clock.j() + timeout;
							int millisecondsTimeout = pollingInterval;
							// The do/while polls at least once even when timeout is 0. It stops on
							// a "StartNextChallenge" summary or once SendRequest has stored a
							// session token.
							do
							{
								StringUtil.c(CyberArkAuthenticator.pollLock, millisecondsTimeout);
								string summary = this.AdvanceAuthentication(baseUrl, "Poll", null, mechanismId, sessionId, tenantId);
								if (StringUtil.Nu(summary, "StartNextChallenge") || this.session.GetSessionToken() != null)
								{
									completed = true;
									break;
								}
							}
							while (Clock.j() < deadline);
							if (!completed)
							{
								throw ErrorFactory.BuildError("CyberArk", "Failed to authenticate with specified MFAType.", new object[0]);
							}
						}
					}
					else
					{
						// Reached when a challenge has neither a "UP" mechanism nor a picked
						// mechanism.
						throw ErrorFactory.BuildError("CyberArk", "Failed to resolve a supported mechanism for a challenge. Verify mechanisms enabled for all configured challenges. If you have configured MFA, specify the name of the enabled mechanism as the value of MFAType.", new object[0]);
					}
				}
			}
		}

		/// <summary>
		/// POSTs Version "1.0" and the user name. ParseResponse throws if the reply fails the
		/// success check, so the caller never sees a failed start.
		/// </summary>
		private JsonParserAdapter StartAuthentication(string baseUrl, string user)
		{
			ResponseSettings request = CyberArkAuthenticator.CreateAuthRequest(this.connection);
			request.aY(baseUrl + "/Security/StartAuthentication");
			XPathJsonBuilder body = new XPathJsonBuilder();
			body.AddXPath("$['json']['Version']", "1.0", Vd.h);
			body.AddXPath("$['json']['User']", user, Vd.h);
			string responseText = CyberArkAuthenticator.SendRequest(this.connection, request, "POST", body.ToString(), this.session);
			return CyberArkAuthenticator.ParseResponse(responseText);
		}

		/// <summary>
		/// action is "Answer", "StartOOB" or "Poll". The "Answer" field is left out when answer
		/// fails the lS check, as for the null passed with StartOOB and Poll. The returned
		/// Result.Summary drives the poll loop.
		/// </summary>
		private string AdvanceAuthentication(string baseUrl, string action, string answer, string mechanismId, string sessionId, string tenantId)
		{
			ResponseSettings request = CyberArkAuthenticator.CreateAuthRequest(this.connection);
			request.aY(baseUrl + "/Security/AdvanceAuthentication");
			XPathJsonBuilder body = new XPathJsonBuilder();
			body.AddXPath("$['json']['Action']", action, Vd.h);
			if (!StringUtil.lS(answer))
			{
				body.AddXPath("$['json']['Answer']", answer, Vd.h);
			}
			body.AddXPath("$['json']['MechanismId']", mechanismId, Vd.h);
			body.AddXPath("$['json']['SessionId']", sessionId, Vd.h);
			body.AddXPath("$['json']['TenantId']", tenantId, Vd.h);
			// PersistentLogin is added with Vd.R, while the other fields use Vd.h.
			body.AddXPath("$['json']['PersistentLogin']", StringUtil.lh(true), Vd.R);
			string responseText = CyberArkAuthenticator.SendRequest(this.connection, request, "POST", body.ToString(), this.session);
			JsonParserAdapter parsed = CyberArkAuthenticator.ParseResponse(responseText);
			return CyberArkAuthenticator.ReadValue(parsed, "$['Result']['Summary']");
		}

		private string FetchSamlResponse(string loginUrl)
		{
			ResponseSettings request = CyberArkAuthenticator.CreateAuthRequest(this.connection);
			request.aY(loginUrl);
			// Sends the token held by the session as the ".ASPXAUTH" value. It is null if no login
			// stored one.
			request.D(".ASPXAUTH", this.session.GetSessionToken());
			request.PF(0);
			string result;
			try
			{
				string outputDocument = CyberArkAuthenticator.SendRequest(this.connection, request, "GET", null, this.session);
				result = AuthSchemeResolver.ExtractSamlResponse(outputDocument);
			}
			catch (Exception ex)
			{
				// Only errors whose Bl text relates to "302" become the credential hint; "throw;"
				// rethrows every other error with its original stack.
				if (!StringUtil.@do(StringUtil.Bl(ex), "302", true))
				{
					throw;
				}
				throw new FilteredException("CyberArk", ErrorFactory.FormatMessage("Failed to authenticate. Verify credentials and restart the authentication.", new object[0]));
			}
			return result;
		}

		/// <summary>
		/// Shared by every CyberArk call, including CyberArkSession.Logout: JSON content type, and
		/// the names "Answer", "Auth" and "value" passed to lJ for both VV() and VT().
		/// </summary>
		protected internal static ResponseSettings CreateAuthRequest(EvdeFenConnection a)
		{
			ResponseSettings request = ConnectionFactory3.P(a, false);
			request.G("None");
			request.Pj("application/json");
			string[] maskedFields = new string[]
			{
				"Answer",
				"Auth",
				"value"
			};
			StringUtil.lJ<string>(request.VV(), maskedFields);
			StringUtil.lJ<string>(request.VT(), maskedFields);
			request.PL(true);
			request.PX(true);
			return request;
		}

		/// <summary>
		/// Sends the request and, if the response carries ".ASPXAUTH", rebuilds it as a cookie and
		/// stores its value and expiry in session. ResetState always runs in finally; an error
		/// there is only logged, so an exception from the call itself still propagates.
		/// </summary>
		protected internal static string SendRequest(EvdeFenConnection a, ResponseSettings c, string method, string body, CyberArkSession session)
		{
			string result;
			HttpRequestHandler handler = new HttpRequestHandler(c, true);
			handler.SetRequestBodyText(body);
			try
			{
				string responseText = new HttpCaller().f(handler, method);
				if (handler.GetResponseCookies() != null)
				{
					string authValue = (string) handler.GetResponseCookies().O(".ASPXAUTH");
					if (!StringUtil.lS(authValue))
					{
						Cookie cookie = Cookie.Parse(".ASPXAUTH=" + authValue);
						if (cookie != null && !StringUtil.lS(cookie.GetValue()))
						{
							session.StoreSession(cookie.GetValue(), cookie.GetExpires());
						}
					}
				}
				result = responseText;
			}
			finally
			{
				try
				{
					handler.ResetState();
				}
				catch (Exception ex)
				{
					a.GetTracer().dh(1, LogEntry.AuthGeneral, ex);
				}
			}
			return result;
		}

		private static JsonParserAdapter ParseResponse(string a)
		{
			JsonParserAdapter parser = new JsonParserAdapter();
			parser.SetEnabled(true);
			parser.SetValue(a);
			parser.ResetState();
			// Every reply is checked here, so callers only ever receive parsed responses that
			// passed CheckSuccess.
			CyberArkAuthenticator.CheckSuccess(parser);
			return parser;
		}

		private static void CheckSuccess(JsonParserAdapter a)
		{
			// true is the second argument to NR. On failure, the reply's ErrorCode (with
			// "CyberArk" as fallback) and Message go into a LogException.
			if (!StringUtil.NR(CyberArkAuthenticator.ReadValue(a, "$['success']"), true))
			{
				string errorCode = StringUtil.No(CyberArkAuthenticator.ReadValue(a, "$['ErrorCode']"), "CyberArk");
				string message = CyberArkAuthenticator.ReadValue(a, "$['Message']");
				throw new LogException(errorCode, message);
			}
		}

		/// <summary>
		/// Returns null when the property is absent. Otherwise it moves the current tag to i before
		/// reading, which callers that count items must account for.
		/// </summary>
		private static string ReadValue(JsonParserAdapter a, string i)
		{
			if (!a.HasProperty(i))
			{
				return null;
			}
			a.SetCurrentTag(i);
			return StringUtil.WR(a.GetErrorText(), true);
		}

        /// <summary>
        /// Static, so every CyberArkAuthenticator instance passes the same object to StringUtil.c
        /// while polling.
        /// </summary>
        private static object pollLock = new object();
    }
}
