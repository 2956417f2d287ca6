/*
 * Gets a SAML response from OKTA using a user name and password, with an MFA step when the account
 * requires one. The constructor reads the login URL, API token, credentials, MFA type, pass code
 * and device-remember flag, and fails early on a blank URL, user or password. Authenticate first
 * returns a SAML response cached on the connection's translator. Otherwise it posts primary
 * authentication to the host's authn API. A session token in the reply goes straight to
 * ExchangeSessionToken; a state token leads first to factor selection and verification. Every call
 * reuses one ResponseSettings from CreateRequestSettings, and only results reached through MFA are
 * cached.
 */
using System;
using System.Collections.Generic;

namespace Archiving {
    // https://developer.okta.com/docs/reference/api/authn/

    /// <summary>
    /// Implements OKTA integration via username/password/MFA. 
    /// </summary>
    internal class OktaProvider : AuthProvider
    {
        private readonly string host;
        private readonly string token;
        private readonly string user;
        private readonly string password;
        private readonly ISettingsStore ctx;
        private DateTimeValue sessionTokenExpireAt;
        private readonly string mfaType;
        private readonly string ssoLoginUrl;
        private readonly string mfaPassCode;
        private readonly bool enableDeviceTokenCache;

        /// <summary>
        /// CTOR for username & PW auth scheme
        /// </summary>
        public OktaProvider(ISettingsStore ctx) : this(new SsoPropertyReader(ctx).GetIdpUrl(AuthScheme.Okta), ctx)
        {
        }

        /// <summary>
        /// Validation order: the URL must be non-blank and must parse for its authority, which
        /// becomes host for the API calls. A parse failure is rethrown through
        /// ExceptionFactory.WrapException before user and password are checked.
        /// </summary>
        public OktaProvider(string ssoLoginUrl, ISettingsStore ctx)
        {
            this.ctx = ctx;
            var builder = new SsoPropertyReader(ctx);

            this.ssoLoginUrl = ssoLoginUrl;

            if (StringUtil.IsBlank(this.ssoLoginUrl))
            {
                throw ErrorFactory.CreateError(0x50003, "The SSO Login URL must be specified when using OKTA.", new object[0]);
            }

            try {
                host = new UriInfo(this.ssoLoginUrl).GetAuthority();
            } catch (System.Exception ee) {
                throw ExceptionFactory.WrapException(ee);
            }

            // When this token is blank, SendRequest adds no SSWS authorization header, and
            // requests rely on the credentials in their bodies.
            token = builder.GetFirstValue(new string[] { "OktaApiToken", "APIToken" });

            this.user = builder.GetUserName();
            this.password = builder.GetPassword();

            if (StringUtil.IsBlank(this.user))
            {
                throw ErrorFactory.CreateError(0x50003, "User is required when using OKTA authentication scheme!", new object[0]);
            }

            if (StringUtil.IsBlank(this.password))
            {
                throw ErrorFactory.CreateError(0x50003, "Password is required when using OKTA authentication scheme!", new object[0]);
            }

            // MFAType defaults to OktaVerify; FindFactor maps the name to a factor type and
            // provider pair.
            this.mfaType = builder.GetValueOrDefault("MFAType", "OktaVerify");

            this.mfaPassCode = builder.GetMfaPassCode();
            this.enableDeviceTokenCache = builder.ShouldRememberMfaDevice();
        }

        public string Authenticate (IConnectionContext ignore) {
            EvdeFenConnection icontext = (EvdeFenConnection) this.ctx.GetConnection();

            // The connection's translator serves as the per-connection store for the cached SAML
            // response under the key OKTA_SAML_RESPONSE.
            CacheBase d = icontext.GetTranslator();

            // Check the OKTA_SAML_RESPONSE persisted value, we might not have the need to authenticae at all if this method has been invoked previously in the session lifetime.
            if (!StringUtil.IsBlank((string)GetCachedValue(d, "OKTA_SAML_RESPONSE")))
            {
                return (string)GetCachedValue(d, "OKTA_SAML_RESPONSE");
            }

            ResponseSettings postRequestSender = this.CreateRequestSettings();

            OktaAuthSession loginResponse = this.PrimaryAuthenticate(postRequestSender);
            string relayState;
            bool mfaVerified = false;

            // Verify the MFA, in case it is enabled.
            if (loginResponse.sessionToken == null) {
                // A null sessionToken means PrimaryAuthenticate took its state-token path, so a
                // factor must be verified to obtain a session token.
                relayState = this.VerifyFactor(postRequestSender, loginResponse);
                mfaVerified = true;
            } else {
                relayState = loginResponse.sessionToken;
            }

            // relayState holds a session token from either path. It is exchanged at ssoLoginUrl
            // for the SAML response, which is then normalized.
            string validatedTokenResponse = StringUtil.Normalize(this.ExchangeSessionToken(postRequestSender, relayState, this.ssoLoginUrl));
            
            // State bag the SAML response after an MFA verification in case it's needed for the second time.
            if (mfaVerified) {
                // Results from the direct session-token path are not cached, so such connections
                // run primary authentication again on every call.
                SetCachedValue (d, "OKTA_SAML_RESPONSE", validatedTokenResponse);
            }

            return validatedTokenResponse;
        }

        private static object GetCachedValue (CacheBase d, string key) {
            // Values are stored wrapped in SessionValueHolder; a missing key returns null.
            SessionValueHolder v = (SessionValueHolder) d.Get(key);

            if (v != null)
            {
                return v.Value;
            }

            return null;
        }

        private static void SetCachedValue (CacheBase d, string key, object value) {
            // An existing holder is reused and its Value replaced, so repeated writes keep one
            // holder per key.
            SessionValueHolder v = (SessionValueHolder) d.Get(key);

            if (v == null)
                v = new SessionValueHolder();
            
            v.Value = value;

            d.Put(key, v);
        }

        /// <summary>
        /// Talks to the OKTA authN service by using username & password...
        /// </summary>
        private OktaAuthSession PrimaryAuthenticate(ResponseSettings request)
        {
            // Sends an authentication request 
            // https://developer.okta.com/docs/reference/api/authn/#primary-authentication
            string okta_authn = this.SendRequest("https://" + this.host + "/api/v1/authn", this.BuildLoginPayload(), "POST", request);

            JsonParserAdapter jsonStreamingReader = new JsonParserAdapter();

            jsonStreamingReader.SetEnabled(true);
            jsonStreamingReader.SetValue(okta_authn);
            jsonStreamingReader.ResetState();

            // Immediately returns the session token!
            try {
                // If reading sessionToken or parsing expiresAt throws, the empty catch below
                // swallows it and control falls through to the state-token path.
                jsonStreamingReader.SetCurrentTag("/json/sessionToken");
                string sessionToken = StringUtil.TrimValue(jsonStreamingReader.GetErrorText(), true);
                
                jsonStreamingReader.SetCurrentTag("/json/expiresAt");

                if (!StringUtil.IsBlank(StringUtil.TrimValue(jsonStreamingReader.GetErrorText(), true))) {
                    // expiresAt is parsed only when its trimmed text is non-blank; the result is
                    // kept in sessionTokenExpireAt.
                    sessionTokenExpireAt = DateTimeValue.Parse(StringUtil.TrimValue(jsonStreamingReader.GetErrorText(), true));
                }

                // Reached only when no read above threw. The session carries the session token and
                // a null state token, with empty factor and policy collections.
                return new OktaAuthSession(null, sessionToken);
            } catch (System.Exception) {
			} 

            // No sessionId? Return a State token, and query the factors, and policies.
            jsonStreamingReader.SetCurrentTag("/json/stateToken");

            string stateToken = StringUtil.TrimValue(jsonStreamingReader.GetErrorText(), true);

            OktaAuthSession session = new OktaAuthSession(stateToken, null);

            // ReadFactors throws when the reply lists no factors, so a state-token reply without
            // enrolled factors fails here before the policy is read.
            this.ReadFactors(session, jsonStreamingReader);
            this.ReadPolicy(session, jsonStreamingReader);

            return session;
        }

        private string BuildLoginPayload() {
            XPathJsonBuilder jsonRecord = new XPathJsonBuilder();

            jsonRecord.SetPrettyPrint (false);
            jsonRecord.AddXPath("/json/username", this.user, JsonValueTypes<JsonValueType>.StringValue);
            jsonRecord.AddXPath("/json/password", this.password, JsonValueTypes<JsonValueType>.StringValue);
            // Both options are written as JSON booleans from the string true.
            jsonRecord.AddXPath("/json/options/multiOptionalFactorEnroll", "true", JsonValueTypes<JsonValueType>.BooleanValue);
            jsonRecord.AddXPath("/json/options/warnBeforePasswordExpired", "true", JsonValueTypes<JsonValueType>.BooleanValue);

            // The device token is added only when remembering the MFA device is enabled;
            // ApplyRememberDevice requires the same flag.
            if (this.enableDeviceTokenCache) {
                jsonRecord.AddXPath("/json/context/deviceToken", GetDeviceToken(), JsonValueTypes<JsonValueType>.StringValue);
            }
            
            return jsonRecord.ToString();
        }

        /// <summary>
        /// When the HTTPTestFile setting is non-blank, the fallback id is returned unconverted.
        /// Otherwise the machine id, or the fallback if reading it throws, goes through
        /// NodeIdentity.ToDeviceToken.
        /// </summary>
        private string GetDeviceToken() {
            string deviceId = "00000000";
            
            if (!StringUtil.IsBlank(this.ctx.GetSetting("HTTPTestFile"))) {
                return deviceId;
            }

            try {
                deviceId = NodeIdentity.GetMachineId ();
            } catch (System.Exception) {
            }

            return NodeIdentity.ToDeviceToken (deviceId);
        }

        private void ReadFactors(OktaAuthSession q, JsonParserAdapter jsonRecordReader)
        {
            jsonRecordReader.SetCurrentTag("/json/_embedded/factors");

            int factorsCount = jsonRecordReader.GetItemCount();

            // With no enrolled factor there is nothing to verify, so the state-token path ends
            // with this error.
            if (factorsCount == 0)
                throw ErrorFactory.CreateError(327685, "No factor is enrolled in OKTA.", new object[0]);

            // Factor indexes in these paths start at 1, so the loop runs from 1 to factorsCount;
            // with 3 factors it reads [1], [2] and [3].
            for (int i = 1; i < factorsCount + 1; i++) {
                string provider, factorType, verifyLink;

                jsonRecordReader.SetCurrentTag("/json/_embedded/factors/[" + i + "]/provider");
                provider = StringUtil.TrimValue(jsonRecordReader.GetErrorText(), true);

                jsonRecordReader.SetCurrentTag("/json/_embedded/factors/[" + i + "]/factorType");
                factorType = StringUtil.TrimValue(jsonRecordReader.GetErrorText(), true);

                jsonRecordReader.SetCurrentTag("/json/_embedded/factors/[" + i + "]/_links/verify/href");
                verifyLink = StringUtil.TrimValue(jsonRecordReader.GetErrorText(), true);

                q.factors.Add(new OktaFactor(provider, factorType, verifyLink));
            }
        }

        private void ReadPolicy (OktaAuthSession q, JsonParserAdapter jsonRecordReader) {
            // The policy block is optional; without it q.policy stays empty and
            // ApplyRememberDevice treats allowRememberDevice as false.
            if (jsonRecordReader.HasProperty("/json/_embedded/policy")) {
                jsonRecordReader.SetCurrentTag ("/json/_embedded/policy");

                int policiesCount = jsonRecordReader.GetItemCount ();

                for (int i = 1; i < policiesCount + 1; i++) {
                    jsonRecordReader.SetCurrentTag ("/json/_embedded/policy/[" + i + "]/");

                    // Each entry is keyed by whatever GetPath returns for item i, with the item's
                    // trimmed text as value.
                    string key = jsonRecordReader.GetPath ();
                    
                    string value = StringUtil.TrimValue (jsonRecordReader.GetErrorText (), true);
                    
                    q.policy.Put (key, value);
                }
            }
        }

		private string VerifyFactor(ResponseSettings a, OktaAuthSession q) {
			string sessionToken = null;
            // FindFactor returns null when no enrolled factor matches the configured MFAType,
            // which leads to the error below naming that type.
            OktaFactor challenge = this.FindFactor(q);
            
            if (challenge == null) {
				throw ErrorFactory.CreateError(0x50003, "Unable to find the specified MFAType: {0}.", new object[] {
					this.mfaType
				});
			}

            // Trigger MFA call.
            string challengeResponse = "";
            // ApplyRememberDevice may append rememberDevice=true to challenge.verifyUrl in place,
            // so both the first send and the retry use the extended URL.
            this.ApplyRememberDevice(challenge, q);
            try {
				// The first attempt sends mfaPassCode as configured, which may be blank.
				challengeResponse = this.SendRequest(challenge.verifyUrl, this.BuildVerifyPayload(q, mfaPassCode), "POST", a);
			} catch (LogException e) {
				// Only a LogException whose message contains E0000068 triggers one retry with an
				// empty pass code. Any failure of that retry propagates, and every other error is
				// rethrown unchanged.
				if (e.GetMessageText().Contains("E0000068")) {
					challengeResponse = this.SendRequest(challenge.verifyUrl, this.BuildVerifyPayload(q, ""), "POST", a);
				} else {
					throw;
				}
			}

			JsonParserAdapter reader = new JsonParserAdapter();

			try {
				reader.SetEnabled(true);
				reader.SetValue(challengeResponse);
				reader.ResetState();

				// A reply whose status is MFA_CHALLENGE ends the attempt with an error telling the
				// user to reconnect with MFAPassCode set.
				if (reader.IsValidName("/json/status")) {
                    string status = StringUtil.TrimValue(reader.GetErrorText(), true);

                    if (StringUtil.EqualsIgnoreCase (status, "MFA_CHALLENGE")) {
						throw ErrorFactory.CreateError(0x50003, "MFA challenge initiated. We could not retrieve an access token, but we have executed a request for your MFA code. Please check your MFA device, extract the pass code and re-initiate the connection with pass code provided via MFAPassCode connection property.", new object[0]);
                    }

					// The session token is read only when a status is present, so a reply without
					// status reaches the blank check below and fails with 0x50005.
					if (reader.IsValidName("/json/sessionToken")) {
                        sessionToken = StringUtil.TrimValue(reader.GetErrorText(), true);
					}
				}

				if (StringUtil.IsBlank(sessionToken)) {
					throw ErrorFactory.CreateError(0x50005, "Unable to initiate MFA challenge.", new object[0]);
				}
            } finally {
				// The reader is disposed on every path, including the errors thrown above.
				reader.Dispose();
			}

			return sessionToken;
        }

        private string BuildVerifyPayload(OktaAuthSession q, string passCode) {
            XPathJsonBuilder jsonObjectWriter = new XPathJsonBuilder();
            
            jsonObjectWriter.SetPrettyPrint(false);
            jsonObjectWriter.AddXPath("/json/stateToken", q.stateToken, JsonValueTypes<JsonValueType>.StringValue);
            jsonObjectWriter.AddXPath("/json/passCode", passCode, JsonValueTypes<JsonValueType>.StringValue);

            return jsonObjectWriter.ToString();
        }

        private void ApplyRememberDevice (OktaFactor selectedChallenge, OktaAuthSession q) {
            // A missing policy entry parses to the default false, so both the local setting and
            // the server policy must allow remembering the device.
            bool allowRememberDevice = StringUtil.ParseBool (q.policy.Get ("allowRememberDevice"), false);

            if (this.enableDeviceTokenCache && allowRememberDevice) {
				// For example, a link ending in /verify becomes /verify?rememberDevice=true, while
				// one already carrying ?a=1 becomes ?a=1&rememberDevice=true.
				selectedChallenge.verifyUrl = selectedChallenge.verifyUrl + (StringUtil.Contains (selectedChallenge.verifyUrl, "?", true) ? "&" : "?") + "rememberDevice=true";
			}
		}

        private string ExchangeSessionToken(ResponseSettings request, string sessionToken, string ssoUrl)
        {
            string url = "{0}?sessionToken={1}";

            // A GET with a null payload, so SendRequest attaches no body; the SAML response is
            // then extracted from the returned page.
            string token = AuthSchemeResolver.ExtractSamlResponse(this.SendRequest(StringUtil.FormatArgs(url, new string[] { ssoUrl, sessionToken }), null, "GET", request));
           
            return token;
        }

        private string SendRequest (String url, string payload, String httpMethod, ResponseSettings okta) {
            okta.SetUrl (url);
            // The auth scheme is None, and the SSWS header is set only when an API token is
            // configured.
            okta.SetAuthScheme ("None");

            if (!StringUtil.IsBlank(this.token)) {
                okta.SetAuthorization ("SSWS " + this.token);
            }
            
            HttpRequestHandler wf = new HttpRequestHandler (okta, true);
            
            // The content type is set only when there is a body. Because the settings object is
            // shared, a value set by an earlier POST stays on it for later calls.
            if (!StringUtil.IsBlank(payload)) {
                wf.SetRequestBodyText (payload);
                okta.SetContentType ("application/json");
            }

            try {
                string contract = new HttpCaller ().Execute (wf, httpMethod);
                return contract;
            } finally {
                // ResetState failures are ignored so they cannot replace the returned body or the
                // exception already propagating.
                try {
                    wf.ResetState ();
                } catch (Exception) {
                    //ignore
                }
            }
        }

		private OktaFactor FindFactor(OktaAuthSession q)
        {
			string factorType = "";
			string provider = "";
            
			// Supported names map to a factor type and provider; for example, GoogleAuthenticator
			// selects token:software:totp from provider GOOGLE. Any other name leaves both strings
			// empty.
			if (StringUtil.EqualsIgnoreCase(this.mfaType, "OktaVerify")) {
				factorType = "token:software:totp";
				provider = "OKTA";
			} else if (StringUtil.EqualsIgnoreCase(this.mfaType, "GoogleAuthenticator")) {
                factorType = "token:software:totp";
                provider = "GOOGLE";
            } else if (StringUtil.EqualsIgnoreCase(this.mfaType, "Email"))
            {
                factorType = "email";
                provider = "OKTA";
            } else if (StringUtil.EqualsIgnoreCase(this.mfaType, "SMS"))
            {
                factorType = "sms";
                provider = "OKTA";
            }

			// The first factor in reply order whose type and provider both match, ignoring case,
			// is chosen.
			for (int i = 0; i < q.factors.GetLength(); i++) {
                OktaFactor challenge = q.factors.GetItem(i);

                if (StringUtil.EqualsIgnoreCase(factorType, challenge.factorType) && StringUtil.EqualsIgnoreCase(challenge.provider, provider)) {
					return challenge;
				}
			}

			return null;
		}

        private ResponseSettings CreateRequestSettings()
        {
            ResponseSettings request = ConnectionFactory3.CreateConnection((EvdeFenConnection)this.ctx.GetConnection());
            
            KeyedStore<string, string[]> connectionPropertyCollection = new KeyedStore<string, string[]>();

            // OKTA error replies are read from /json/errorSummary and /json/errorCode on every
            // request made with these settings.
            connectionPropertyCollection.Put ("errormessagepath", new string[] {"/json/errorSummary"});
            connectionPropertyCollection.Put ("errorcodepath", new string[] {"/json/errorCode"});

            request.SetErrorPaths(connectionPropertyCollection);
            string[] fields = {"sessionToken", "JSESSIONID", "stateToken", "X-UserToken", "deviceToken" };
            
            // The same five names are masked in both requests and responses.
            StringUtil.AddAll<string> ((IList<string>)request.GetMaskedResponseFields(), fields);
            StringUtil.AddAll<string> ((IList<string>)request.GetMaskedRequestFields(), fields);

            request.SetMaskSensitiveData(true);
            request.SetMaskResponseData(true);

            return request;
        }

        /// <summary>
        /// Holds either a session token or a state token. Factors and policy are filled only on the
        /// state-token path.
        /// </summary>
        internal sealed class OktaAuthSession {
			public readonly string sessionToken;
			public readonly string stateToken;
			public ItemList2<OktaFactor> factors;
			public KeyedStore<string, string> policy;

			public OktaAuthSession(string state, string token)
            {
				stateToken = state;
				sessionToken = token;
				factors = new ItemList2<OktaFactor>();
				policy = new KeyedStore<string, string>();
			}
		}

		internal sealed class OktaFactor {
			public readonly string provider;
			public readonly string factorType;
			/// <summary>
			/// verifyUrl is not readonly because ApplyRememberDevice extends it in place.
			/// </summary>
			public string verifyUrl;
			
			public OktaFactor(string provider, string factorType, string verifyUrl)
            {
				this.provider = provider;
				this.factorType = factorType;
				this.verifyUrl = verifyUrl;
			}
		}

        /// <summary>
        /// Wraps a cached value for storage in the translator; Reset clears it.
        /// </summary>
        private sealed class SessionValueHolder : CachedStatement {
            public object Value;

            public void Reset() {
                Value = null;
            }
        }
    }
}
