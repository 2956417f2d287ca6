/*
 * Decides when a connection needs an OAuth token, keeps token values in the connection's token
 * store, and requests new or refreshed tokens through the command factory. Each token value lives
 * on the connection under a _persist_ key that OAuthSettings maps to its plain name: LoadSettings
 * decrypts stored text into those keys, StoreTokenResponse fills them from a response row,
 * SaveSettings writes them back, and CopyPersistedSettings copies them onto the plain names.
 * AuthenticateWith runs under the static SyncLock, judges the token through GetTokenState and
 * ComputeTokenState, and lets UpdateToken choose between a refresh and a new request while the
 * store's oauth entry is marked with SetNumber.
 */
using System;

using System.Collections.Generic;
using System.Security;

namespace QueryEngine {
	internal partial class OAuthManager {
		/// <summary>
		/// Set by the constructor from the source; every option read and write below goes through
		/// it, and the persisted token values live in its properties.
		/// </summary>
		protected internal DataConnection Connection;
		private static object WaitLock = new object ();
		private ICommandFactory commandFactory;
		/// <summary>
		/// Read in pairs by DecryptSettings: each even entry is a prefix tested against the stored
		/// text, and the odd entry after it is the scheme name put into scheme[0] and passed to
		/// CreateCipher.
		/// </summary>
		public static string[] EncryptionPrefixes = {"encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK", "encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD"};

		/// <summary>
		/// AuthenticateWith needs only OAuthClientId when this is 2, 3 or 4, and both id and secret
		/// otherwise; the shown code only ever sets it to 1.
		/// </summary>
		private int flowMode = 1;

		/// <summary>
		/// LoadSettings and SaveSettings turn a store read or write error into a
		/// CredentialsException only when both this and throwTokenStoreExceptions are true;
		/// otherwise the error is only logged.
		/// </summary>
		private bool reportStoreErrors = true;
		private bool throwTokenStoreExceptions = true;
		/// <summary>
		/// Re-entry guard for ShouldAuthenticate: while it is true, a nested ShouldAuthenticate
		/// call returns false instead of evaluating again.
		/// </summary>
		protected internal bool Refreshing = false;
		/// <summary>
		/// When true, SaveSettings always builds a cipher, and NeedsReencryption expects the
		/// PASSWORD scheme if no OAuthEncryptKey is set.
		/// </summary>
		protected internal bool EncryptSettings = true;
		/// <summary>
		/// Set by SetTokenFresh. While it is true, GetTokenState reports Missing whatever the
		/// stored token is; AuthenticateWith clears it only on paths that reach its end.
		/// </summary>
		protected internal bool TokenExpired = false;

		/// <summary>
		/// Static, so one lock is shared by every OAuthManager in the process; AuthenticateWith and
		/// RefreshLockedToken do their store work under it.
		/// </summary>
		private static object SyncLock = new object ();

		/// <summary>
		/// AuthenticateWith treats an auth scheme found here by IsOAuthScheme as OAuth outright;
		/// any other value goes on only when it is auto.
		/// </summary>
		private static readonly string[] OAuthSchemes = {"azuread",
		                             "azureadpkce",
		                             "awsazuread",
		                             "azuremsi",
		                             "azurepassword",
		                             "oauth",
		                             "oauth2",
		                             "oauthclient",
		                             "oauthimplicit",
		                             "oauthjwt",
		                             "oauthpassword",
		                             "oauthpkce",
		                             "oauthsaml1",
		                             "oauthsaml2",
		                             "pkce",
		                             "gcpinstanceaccount",
		                             "azureserviceprincipal",
		                             "AzureADOpenID",
		                             "sharepointoauth",
		                             "genericoauth",
		                             "gcpserviceaccount",
		                             "companylevelauth"
		                            };

		/// <summary>
		/// Schemes that need no user prompt: they make noPrompt true in AuthenticateWith and make
		/// IsDirectConnection true, which forces GetInitiateMode to 1.
		/// </summary>
		private static readonly string[] ClientCredentialSchemes = {"azuremsi",
		                             "azurepassword",
		                             "azureserviceprincipal",
		                             "gcpinstanceaccount",
		                             "oauthclient",
		                             "oauthjwt",
		                             "oauthpassword",
		                             "oauthsaml1",
		                             "oauthsaml2",
		                             "gcpserviceaccount"
		                            };

		/// <summary>
		/// Grant types that, like ClientCredentialSchemes, count both as no-prompt and as direct
		/// connections.
		/// </summary>
		private static readonly string[] DirectGrantTypes = {"password", "client"};
		/// <summary>
		/// Maps each _persist_ key to the plain setting name it mirrors, e.g.
		/// _persist_oauthexpiresin to oauthexpiresin; its keys drive serializing, loading, response
		/// storing and copying.
		/// </summary>
		protected internal SyncHashtable<string, string> OAuthSettings;

		/// <summary>
		/// Connection is taken directly from a DataConnection, or from an ISessionContext through
		/// GetSelf; the option reads at the end of the constructor go through it.
		/// </summary>
		public OAuthManager (IResultSource source) {
			if (source is DataConnection) {
				Connection = (DataConnection)source;
			} else if (source is ISessionContext) {
				Connection = ((ISessionContext)source).GetSelf ();
			}

			flowMode = 1;
			OAuthSettings = new SyncHashtable<string, string> ();
			AddPersistedKeys (OAuthSettings);

			EncryptSettings = Connection.GetBoolOption ("EncryptOAuthSettings", true);
			// The ThrowsTokenStoreException option, when present, overrides the connection flag of
			// the same name, which serves as its default.
			throwTokenStoreExceptions = Connection.GetBoolOption ("ThrowsTokenStoreException", Connection.GetOptionFlag (ConnectionOption.ThrowsTokenStoreException));
		}

		/// <summary>
		/// Adds the expiry and timestamp keys unconditionally. It then adds one _persist_ entry for
		/// each row of the ado connector whose field 13 satisfies StringUtil.Ay against true, named
		/// from field 0 after StringUtil.mE.
		/// </summary>
		private static void AddPersistedKeys (SyncHashtable<string, string> settings) {
			settings.Put ("_persist_oauthexpiresin", "oauthexpiresin");
			settings.Put ("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			ConnectorHandle connector = ProviderInfo.GetConnector ("ado");

			while (connector.O ()) {
				String name = StringUtil.mE (connector.M (0));

				String persisted = connector.M (13);
				if (StringUtil.Ay (persisted, "true")) {
					settings.Put ("_persist_" + name, name);
				}
			}
		}

		/// <summary>
		/// Authenticate checks ShouldAuthenticate a second time through AuthenticateWith, so the
		/// check runs twice on this path.
		/// </summary>
		public void AuthenticateIfNeeded () {
			if (ShouldAuthenticate ()) {
				Authenticate ();
			}
		}

		/// <summary>
		/// Persisted OAuth tokens are stored in a shared location accessible by all processes
		/// using the driver on the machine. We need to acquire a lock to prevent other processes
		/// messing with the tokens while we are reading/writing them to disk.
		///
		/// Calling this method sets a "blank" token that will get renewed the next time any of the
		/// processes tries to make a request.
		///
		/// Logging out means just wiping out the tokens, this is the same as calling this method.
		/// </summary>
		public void RefreshLockedToken () {
			lock (SyncLock) {
				IStringSettings store = Connection.GetTokenStore ();
				if ((store != null) && (store.Exists ("oauth"))) {
					// The value given to SetNumber is the connection timeout times 1000; a timeout
					// of 30 gives 30000.
					int timeout = Connection.GetTimeout () * 1000;
					try {
						long start = ByteCopy.R ();
						store.SetNumber ("oauth", timeout);
						long middle = ByteCopy.R ();
						Connection.WriteLog ("acquireLock operation took " + (middle - start) + " ms", 4, "AUTH", "Messag");
						// Blanks every _persist_ property on the connection. SaveSettings then
						// runs with force true, so the store entry is written even when the
						// serialized content is empty.
						KeyEnumerator userOptions = OAuthSettings.GetKeySnapshot ();

						while (userOptions.NN ()) {
							string key = (string)userOptions.NP ();

							Connection.SetConnectionProperty (key, "");
						}

						SaveSettings (store, true);
					} finally {
						// The release sits in finally, so the SetNumber mark is removed even when
						// blanking or saving throws.
						long start2 = ByteCopy.R ();
						store.Remove ("oauth");
						long middle2 = ByteCopy.R ();
						Connection.WriteLog ("releaseLock operation took " + (middle2 - start2) + " ms", 4, "AUTH", "Messag");
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when OAuthRequestMode is * or Always and GetInitiateMode is not 0.
		/// With *, the command factory must also find GetOAuthAccessToken.rsb, while Always skips
		/// that lookup. Refreshing is reset in finally, so an exception cannot leave later calls
		/// stuck returning false.
		/// </summary>
		protected internal bool ShouldAuthenticate () {
			bool result;

			if (!Refreshing) {
				string authInitiationState;
				try {
					Refreshing = true;
					authInitiationState = Connection.GetOptionText (ConnectionOption.OAuthRequestMode);

					if ("*".Equals (authInitiationState) || "Always".Equals (authInitiationState)) {
						int authenticationMode = GetInitiateMode ();

						bool performRSBRequest = false;

						if (authenticationMode == 0) {
							performRSBRequest = false;
						} else {
							performRSBRequest = true;
						}

						if (performRSBRequest && !("Always".Equals (authInitiationState))) {
							Binding script = GetCommandFactory ().F ("GetOAuthAccessToken.rsb");
							if (script == null) {
								performRSBRequest = false;
							}
						}

						result = performRSBRequest;
					} else {
						result = false;
					}
				} finally {
					Refreshing = false;
				}
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Does nothing unless the store holds an oauth entry. A read error is logged at level 2
		/// and thrown only when both store-error flags are true. Decrypted pairs are set as
		/// connection properties under their stored keys, and scheme[0] receives the scheme that
		/// DecryptSettings detected.
		/// </summary>
		private void LoadSettings (string[] scheme, IStringSettings store) {
			if ((store == null) || (!store.Exists ("oauth"))) {
				return ;
			}

			string stored = null;

			try {
				long start = ByteCopy.R ();
				stored = store.GetValue ("oauth");
				long middle = ByteCopy.R ();
				Connection.WriteLog ("readToken operation took " + (middle - start) + " ms", 4, "AUTH", "Messag");
			} catch (Exception e) {
				Connection.WriteLog (StringUtil.wl ("Warning: An error was encountered when reading the OAuthSettings: [{0}]. " +
				                "Please try running the application as Administrator or setting " +
				                "\'OAuthSettingsLocation\' to an accessible location on disk.", StringUtil.jE (e)), 2, "AUTH", "Messag");

				if (reportStoreErrors && throwTokenStoreExceptions) {
					throw ErrorFactory2.g ("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. " +
					             "Please try running the application as Administrator or setting " +
					             "\'OAuthSettingsLocation\' to an accessible location on disk.", e, StringUtil.jE (e));
				}
			}

			if (!StringUtil.wF (stored)) {
				string encryptKey = this.GetSetting ("OAuthEncryptKey");
				SyncHashtable<string, string> values = DecryptSettings (stored, encryptKey, scheme);

				KeyEnumerator keys = values.GetKeySnapshot ();
				while (keys.NN ()) {
					string key = (string)keys.NP ();

					Connection.SetConnectionProperty (key, values.Get (key));
				}
			}
		}

		/// <summary>
		/// Encrypts with AES256PKNEW when EncryptSettings is true or an OAuthEncryptKey is given,
		/// though CreateCipher may substitute a PASSWORD cipher. The stored form is encrypted:, the
		/// cipher's cq label, a colon, then the output of wG, which DecryptSettings takes apart.
		/// Without a cipher the key=value text is stored as it is.
		/// </summary>
		private void SaveSettings (IStringSettings store, bool force) {
			if (store == null) {
				return ;
			}

			string encryptKey = this.GetSetting ("OAuthEncryptKey");
			CipherKey cipher = null;

			if (EncryptSettings || !StringUtil.wF (encryptKey)) {
				cipher = CreateCipher ("AES256PKNEW", encryptKey);
			}

			string content = SerializeSettings ();

			//If there is no user provided OAuthEncryptKey and we cannot encrypt pass the token in plain text
			if (cipher != null) {
				try {
					content = "encrypted:" + cipher.cq () + ":" + cipher.wG (content);
				} finally {
					cipher.cu ();
				}
			}

			try {
				// Empty content is written only when force is true, as RefreshLockedToken
				// requests.
				if ((content.Length > 0) || force) {
					long start = ByteCopy.R ();
					store.SetValue ("oauth", content);
					long middle = ByteCopy.R ();
					Connection.WriteLog ("writeToken operation took " + (middle - start) + " ms", 4, "AUTH", "Messag");
				}
			} catch (Exception e) {
				Connection.WriteLog (StringUtil.wl ("Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. " +
				                "Please try running the application as Administrator or setting " +
				                "\'OAuthSettingsLocation\' to an accessible location on disk.", StringUtil.jE (e)), 2, "AUTH", "Messag");

				if (reportStoreErrors && throwTokenStoreExceptions) {
					throw ErrorFactory2.g ("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. " +
					             "Please try running the application as Administrator or setting \'OAuthSettingsLocation\' to an " +
					             "accessible location on disk.", e, StringUtil.jE (e));
				}
			}
		}

		/// <summary>
		/// Returns the key=value pairs of the stored text, decrypting it first when it starts with
		/// a known prefix. scheme is a one-element array that carries the detected scheme name back
		/// to the caller; it is left unchanged when no prefix matches.
		/// </summary>
		public static SyncHashtable<string, string> DecryptSettings (string content, string encryptKey, string[] scheme) {
			CipherKey cipher = null;

			// Steps by two over the prefix/name pairs, so only prefixes are tested, and the first
			// match wins. A PASSWORD prefix always gets a cipher built without the caller's key.
			for (int index = 0; index < EncryptionPrefixes.Length; index = index + 2) {
				if (content.StartsWith (EncryptionPrefixes[index])) {
					scheme[0] = EncryptionPrefixes[index + 1];
					if (scheme[0].Equals ("PASSWORD")) {
						cipher = CreateCipher ((string)EncryptionPrefixes[index + 1], (string)null);
					} else {
						cipher = CreateCipher ((string)EncryptionPrefixes[index + 1], encryptKey);
					}

					break;
				}
			}

			if (cipher != null) {
				// CreateCipher falls back to a PASSWORD cipher when StringUtil.wF holds for the
				// key, so text marked with a key-based scheme but read without a usable key fails
				// here with a CredentialsException.
				if (!scheme[0].Equals ("PASSWORD") && cipher.cq ().Equals ("PASSWORD")) {
					throw ErrorFactory2.g ("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify " +
					             "the valid encryption key.");
				}

				try {
					// Mirrors the layout SaveSettings writes: past the encrypted: marker, the text
					// up to the first colon is compared with cipher.cq, the label written in that
					// place, and is dropped before decryption when it matches.
					string payload = LikeMatcher.F (content, "encrypted:".Length);
					int separator = payload.IndexOf (":");
					if (separator > -1) {
						string prefix = LikeMatcher.R (payload, 0, separator);

						if (LikeMatcher.M ((string)prefix, cipher.cq ())) {
							payload = LikeMatcher.F (payload, separator + 1);
						}
					}

					content = cipher.wP (payload);
					// A decrypted result is accepted only if IsPlainValue passes; that check
					// rejects output with characters at or above 128 unless it also contains
					// _persist_.
					if (!IsPlainValue (content)) {
						throw ErrorFactory2.g ("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify " +
						             "the valid encryption key.");
					}
				} finally {
					cipher.cu ();
				}
			} else if (StringUtil.Y (content, "encrypted:", true)) {
				throw ErrorFactory2.g ("CredentialsException", "Can't decrypt the OAuthSettings file correctly, " +
				             "please specify the valid encryption key.");
			}

			SyncHashtable<string, string> result = new SyncHashtable<string, string> ();

			//handle newline and carriage return:
			int begin = 0;
			int pos = 0;
			while (true) {
				int CR = content.IndexOf ('\r', begin);
				int NL = content.IndexOf ('\n', begin);

				if (CR == -1) {
					pos = NL;
				} else if (NL == -1) {
					pos = CR;
				} else {
					pos = System.Math.Min (CR, NL);
				}

				if (pos == -1) {
					if (begin < content.Length) {
						pos = content.Length;
					} else {
						break;
					}
				}
				string line = LikeMatcher.R (content, begin, pos).Trim ();
				
				// Splits at the first =, so a value may itself contain =; empty pieces and lines
				// without = are skipped.
				int equalsPos = line.IndexOf ("=");
				if (equalsPos != -1) {
					string key = LikeMatcher.R (line, 0, equalsPos);
					string value = LikeMatcher.F (line, equalsPos + 1);
					result.Put (key, value);
				}

				begin = pos + 1;
			}

			return result;
		}

		/// <summary>
		/// Example: abc=1 passes because no character is 128 or above, while text holding é passes
		/// only if _persist_ also appears in it. A value for which StringUtil.wF holds passes
		/// outright.
		/// </summary>
		public static bool IsPlainValue (string value) {
			bool result;
			if (StringUtil.wF (value)) {
				result = true;
			} else {
				bool hasHighChar = false;

				for (int z = 0; z < value.Length; z++) {
					if (value[z] >= 128) {
						hasHighChar = true;
						break;
					}
				}

				if (!hasHighChar) {
					result = true;
				} else {
					result = value.IndexOf ("_persist_") > -1;
				}
			}

			return result;
		}

		/// <summary>
		/// Writes one key=value line for each _persist_ key in OAuthSettings, ending each with
		/// Environment.NewLine, and skips keys for which StringUtil.wF holds on the connection
		/// value. DecryptSettings parses this format back.
		/// </summary>
		private string SerializeSettings () {
			SqlBuilder sb = new SqlBuilder ();
			string newLine = System.Environment.NewLine;

			KeyEnumerator userOptions = OAuthSettings.GetKeySnapshot ();

			while (userOptions.NN ()) {
				string key = (string)userOptions.NP ();

				if (!StringUtil.wF (this.GetSetting (key))) {
					sb.Py (key).Py ("=").Py (this.GetSetting (key)).Py (newLine);
				}
			}

			string result = sb.ToString ();
			return result;
		}

		public void Authenticate () {
			AuthenticateWith (AuthMode.Default);
		}

		public void AuthenticateWith (AuthMode mode) {
			// AuthMode.Skip or a negative ShouldAuthenticate ends the call before any store
			// access.
			if ((mode == AuthMode.Skip) || !ShouldAuthenticate ()) {
				return ;
			}

			// The auth scheme is read from the option with an empty name; when StringUtil.wF holds
			// for it, it counts as auto.
			string type = Connection.GetOptionString ("");
			if (StringUtil.wF (type)) {
				type = "auto";
			}

			// A non-OAuth scheme stops here unless it is auto. With auto, filled-in alternate
			// credentials win unless EnforceOAuth is set, and EnforceOAuth blanks user and
			// password before OAuth continues.
			if (!IsOAuthScheme (type)) {
				if (!StringUtil.Ay (type, "auto")) {
					return ;
				}

				bool enforceOAuth = StringUtil.Ax (this.GetSetting ("EnforceOAuth"), false);
				if (!enforceOAuth && HasAlternateCredentials ()) {
					return ;
				}

				if (enforceOAuth) {
					Connection.SetOption ("user", "");
					Connection.SetOption ("password", "");
				}
			}

			// Everything below runs under the process-wide SyncLock, so within one process two
			// managers never load, renew or save tokens at the same time.
			lock (SyncLock) {
				IStringSettings store = Connection.GetTokenStore ();
				string[] scheme = new string[1];

				// Persisted values are loaded first so that the initiate mode, client settings and
				// token state checked below see them.
				LoadSettings (scheme, store);

				// With initiate mode 0 the loaded values stay on the connection, but they are not
				// copied onto the plain names.
				if (GetInitiateMode () == 0) {
					return ;
				}

				string clientId = this.GetSetting ("oauthclientid");
				string clientSecret = this.GetSetting ("oauthclientsecret");
				// noPrompt is true for a direct grant type in either oauthgranttype or the raw
				// OAuthGrantType option, for a client-credential auth scheme, or for auto with an
				// oauthjwtcert while flowMode is not 2. It lets RequestNewToken bypass the
				// PromptMode check and makes UpdateToken request rather than refresh an expiring
				// token.
				bool noPrompt = StringUtil.AH (DirectGrantTypes, this.GetSetting ("oauthgranttype")) || StringUtil.AH (DirectGrantTypes, (string)Connection.GetRawSetting (ConnectionOption.OAuthGrantType)) || StringUtil.AH ((string[])ClientCredentialSchemes, this.GetSetting ("authscheme")) || ((StringUtil.Ay ("auto", this.GetSetting ("authscheme")) && !StringUtil.wF (this.GetSetting ("oauthjwtcert"))) && (flowMode != 2));

				bool embeddedClient = Connection.GetOptionFlag (ConnectionOption.HasEmbeddedOAuthClient);
				bool preferPersisted = StringUtil.Ax (this.GetSetting ("PreferPersistedTokens"), false);

				// With flowMode 2, 3 or 4 a client id alone is enough; otherwise both id and
				// secret are needed. An embedded client or noPrompt waives either rule. When the
				// rule fails, an auto scheme with alternate auth properties returns quietly;
				// otherwise a CredentialsException is thrown.
				if (flowMode == 2 || flowMode == 3 || flowMode == 4) {
					if (!(((clientId.Length > 0) || embeddedClient) || noPrompt)) {
						bool hasAlternate = HasAlternateAuth ();
						if (hasAlternate && StringUtil.Ay (type, "auto")) {
							return ;
						}
						throw ErrorFactory2.g ("CredentialsException", "\'OAuthClientId\' and \'OAuthClientSecret\' are needed to " +
						             "initiate OAuth.");
					}
				} else if (!(((clientId.Length > 0) && (clientSecret.Length > 0) || embeddedClient) || noPrompt)) {
					bool hasAlternate = HasAlternateAuth ();
					if (hasAlternate && StringUtil.Ay (type, "auto")) {
						return ;
					}
					throw ErrorFactory2.g ("CredentialsException", "\'OAuthClientId\' and \'OAuthClientSecret\' are needed to " +
					             "initiate OAuth.");
				}

				OAuthManager.TokenState status = this.GetTokenState ();
				// A Valid token still goes through the branch below when the stored scheme no
				// longer matches the wanted encryption, so the stored text gets rewritten.
				if ((status != OAuthManager.TokenState.Valid) || NeedsReencryption (scheme)) {
					// With an existing store entry, the entry is marked with SetNumber and the
					// settings are reloaded under that mark, so the state is judged on the latest
					// stored values; Remove in finally clears the mark.
					if (store != null && store.Exists ("oauth")) {
						int timeout = Connection.GetTimeout () * 1000;
						long start = ByteCopy.R ();
						store.SetNumber ("oauth", timeout);
						long middle = ByteCopy.R ();
						Connection.WriteLog ("acquireLock operation took " + (middle - start) + " ms", 4, "AUTH", "Messag");

						try {
							LoadSettings (scheme, store);
							//we reload the settings and do the status check again
							if ((status == OAuthManager.TokenState.Valid) && NeedsReencryption (scheme)) {
								SaveSettings (store, false);
							} else {
								status = this.GetTokenState ();
								if (status != OAuthManager.TokenState.Valid) {
									// PreferPersistedTokens copies the _persist_ values onto their
									// plain names before the renewal runs.
									if (preferPersisted) {
										this.CopyPersistedSettings ();
									}
									UpdateToken (status, noPrompt, true, store);
								}
							}
						} finally {
							long start2 = ByteCopy.R ();
							store.Remove ("oauth");
							long middle2 = ByteCopy.R ();
							Connection.WriteLog ("releaseLock operation took " + (middle2 - start2) + " ms", 4, "AUTH", "Messag");
						}
					} else {
						// Without a store entry there is nothing to mark or reload. The token is
						// renewed directly with no lease wait, and the method returns without
						// clearing TokenExpired. A Valid status that only needed re-encryption
						// matches no UpdateToken branch and is just saved.
						if (preferPersisted) {
							this.CopyPersistedSettings ();
						}
						UpdateToken (status, noPrompt, false, store);
						this.CopyPersistedSettings ();
						return ;
					}
				}

				if (TokenExpired) {
					TokenExpired = false;
				}

				// Every path that reaches this point copies the _persist_ values onto their plain
				// names.
				this.CopyPersistedSettings ();
			}
		}

		/// <summary>
		/// Loops for OAuthTokenLeaseTime, read through StringUtil.Aq with 2000 as the fallback
		/// argument. The wait is measured as the difference of ByteCopy.R readings, and each pass
		/// calls StringUtil.W on WaitLock with 50. A value of 0 or less returns at once.
		/// </summary>
		private void WaitForLease () {
			int leaseTime = StringUtil.Aq (this.GetSetting ("OAuthTokenLeaseTime"), 2000);

			if (leaseTime <= 0) {
				//if the leasetime is zero or negative, do nothing and move on
			} else {
				long leaseStart = ByteCopy.R ();

				while (ByteCopy.R () - leaseStart < leaseTime) {
					//Put this so that all threads do not check at the same time.
					StringUtil.W (WaitLock, 50, true);
				}
			}
		}

		/// <summary>
		/// Missing or Unknown with a refresh token refreshes. Missing without one requests a new
		/// token only in initiate mode 1, or in mode 2 with an OAuthVerifier. Expired or
		/// ExpiringSoon requests a new token when noPrompt is set, refreshes when a refresh token
		/// exists, or requests in mode 1. Unknown without a refresh token returns unsaved; every
		/// other path, even one that renewed nothing, ends in SaveSettings.
		/// </summary>
		private void UpdateToken (OAuthManager.TokenState status, bool noPrompt, bool lockAlreadyObtained, IStringSettings store) {
			int initiateMode = GetInitiateMode ();
			string refreshToken = GetRefreshToken ();
			bool canRequest = (initiateMode == 1) || (initiateMode == 2 && !StringUtil.wF (this.GetSetting ("OAuthVerifier")));

			if ((status == OAuthManager.TokenState.Missing || status == OAuthManager.TokenState.Unknown) && refreshToken.Length > 0) {
				// Lease waits happen only while the caller holds the store mark and the token may
				// still be usable (Unknown here, ExpiringSoon below); Missing and Expired tokens
				// are renewed at once.
				if (lockAlreadyObtained && status == OAuthManager.TokenState.Unknown) {
					WaitForLease ();
				}

				this.RefreshAccessToken (initiateMode);
			} else if ((status == OAuthManager.TokenState.Missing) && canRequest) {
				RequestNewToken (noPrompt);
			} else if (status == OAuthManager.TokenState.Expired || status == OAuthManager.TokenState.ExpiringSoon) {
				bool waitForLease = lockAlreadyObtained && (status == OAuthManager.TokenState.ExpiringSoon);

				if (noPrompt) {
					if (waitForLease) {
						WaitForLease ();
					}

					RequestNewToken (true);
				} else if (refreshToken.Length > 0) {
					//Always give priority to refresh attempts
					if (waitForLease) {
						WaitForLease ();
					}

					this.RefreshAccessToken (initiateMode);
				} else if (initiateMode == 1) {
					if (waitForLease) {
						WaitForLease ();
					}

					RequestNewToken (false); //refresh was not possible need to obtain a new authtoken
				}
			} else if (status == OAuthManager.TokenState.Unknown) {
				return ;
			}

			SaveSettings (store, false);
		}

		/// <summary>
		/// In initiate mode 1 a failed refresh is logged and replaced by a new-token request; in
		/// any other mode the error goes back to the caller.
		/// </summary>
		private void RefreshAccessToken (int initiateMode) {
			try {
				this.RequestRefresh ();
			} catch (Exception error) {
				if (initiateMode == 1) {
					Connection.WriteErrorLog (error, 1);
					Connection.WriteLog ("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
					RequestNewToken (false);
				} else //throw the exception back at the caller, we have already tried refreshing
				{
					throw error;
				}
			}
		}

		/// <summary>
		/// The _persist_ copy wins when it has any characters; otherwise the plain option is used.
		/// The expiry, timestamp and refresh-token getters below follow the same order.
		/// </summary>
		private string GetAccessToken () {
			string accessToken = this.GetSetting ("_persist_oauthaccesstoken");
			if (accessToken.Length <= 0) {
				accessToken = this.GetSetting ("oauthaccesstoken");
			}

			string result = accessToken;
			return result;
		}

		private string GetExpiresIn () {
			string expiresIn = this.GetSetting ("_persist_oauthexpiresin");
			if (expiresIn.Length <= 0) {
				expiresIn = this.GetSetting ("oauthexpiresin");
			}

			string result = expiresIn;
			return result;
		}

		private string GetTokenTimestamp () {
			string timestamp = this.GetSetting ("_persist_oauthtokentimestamp");
			if (timestamp.Length <= 0) {
				timestamp = this.GetSetting ("oauthtokentimestamp");
			}

			string result = timestamp;
			return result;
		}

		private string GetRefreshToken () {
			string refreshToken = this.GetSetting ("_persist_oauthrefreshtoken");

			if (refreshToken.Length <= 0) {
				refreshToken = this.GetSetting ("oauthrefreshtoken");
			}

			string result = refreshToken;
			return result;
		}

		/// <summary>
		/// Result 0 disables token handling in ShouldAuthenticate and AuthenticateWith, 1 allows
		/// getting and refreshing, and 2 allows only refreshing unless a verifier is set. A direct
		/// connection always yields 1. Otherwise InitiateOAuth is tested against OFF,
		/// GETANDREFRESH, REFRESH, then DbUtilities.IsTrue, in that order, and anything else gives
		/// 0.
		/// </summary>
		protected internal int GetInitiateMode () {
			string initiate = this.GetSetting ("initiateoauth");

			int result;
			if (IsDirectConnection (Connection)) {
				result = 1;
			} else if (StringUtil.wF (initiate) || LikeMatcher.M (initiate, "OFF")) {
				result = 0;
			} else if (LikeMatcher.M (initiate, "GETANDREFRESH")) {
				result = 1;
			} else if (LikeMatcher.M (initiate, "REFRESH")) {
				result = 2;
			} else if (DbUtilities.IsTrue (initiate)) {
				result = 1;
			} else {
				result = 0;
			}

			return result;
		}

		private string GetVerifier () {
			string verifier = this.GetSetting ("oauthverifier");

			return verifier;
		}

		/// <summary>
		/// Never returns null: a missing option becomes an empty string, which is why callers use
		/// .Length directly on the result.
		/// </summary>
		protected internal string GetSetting (string key) {
			string property = Connection.GetOptionString (key);

			string value = (property == null) ? "" : property;

			string result = value;
			return result;
		}

		/// <summary>
		/// Only checks that AlternateAuthProperties is set, whereas HasAlternateCredentials
		/// requires one of the properties it names to have a value.
		/// </summary>
		private bool HasAlternateAuth () {
			string properties = Connection.GetOptionText (ConnectionOption.AlternateAuthProperties);

			bool result;
			if (StringUtil.wF (properties)) {
				result = false;
			} else {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Example: with AlternateAuthProperties user,password and only password set, the result is
		/// true; when both are blank or only whitespace after Trim, it is false.
		/// </summary>
		private bool HasAlternateCredentials () {
			string properties = Connection.GetOptionText (ConnectionOption.AlternateAuthProperties);
			if (!(StringUtil.wF (properties))) {
				string[] names = StringUtil.TA (properties, true, ',');

				for (int index = 0; index < names.Length; ++index) {
					string name = names[index];
					if (GetSetting (name).Trim ().Length > 0) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// With CheckPromptMode on (the default), PromptMode noprompt rejects any request that
		/// would need a prompt; a request made with noPrompt true still goes through.
		/// </summary>
		private void RequestNewToken (bool noPrompt) {
			bool checkPrompt = Connection.GetBoolOption ("CheckPromptMode", true);
			string promptMode = StringUtil.AS (Connection.GetOptionString ("PromptMode"), "prompt");

			if (checkPrompt && LikeMatcher.M (promptMode, "noprompt") && !noPrompt) {
				throw ErrorFactory2.g ("ConnectionException", "The driver requires a user prompt for OAuth authentication " +
				             "which is not allowed by this application. Please use the DSN manager to " +
				             "authenticate before using the driver in this application.");
			}

			RequestToken (1);
		}

		private void RequestRefresh () {
			RequestToken (0);
		}

		/// <summary>
		/// requestType 1: requests a new access token (GetOAuthAccessToken.rsb)
		/// requestType 0: refreshes the access token (RefreshOAuthAccessToken.rsb)
		/// </summary>
		private void RequestToken (int requestType) {
			// The timestamp is stamped before the request is sent, so ComputeTokenState measures
			// the token's age from just before it was issued.
			ConnectionContext3 props = new ConnectionContext3 ();

			ItemList<IDocumentNode> resultset = null;

			Connection.SetOption ("_persist_oauthtokentimestamp", "" + ByteCopy.R ());

			switch (requestType) {
			case 1:
				// When StringUtil.wF does not hold for the verifier, WEB mode is used and the
				// verifier is sent along; otherwise APP mode is used.
				if (!StringUtil.wF (GetVerifier ())) {
					props.R ("authmode", "WEB");
					props.R ("Verifier", GetVerifier ());
				} else {
					props.R ("authmode", "APP");
				}

				if (!StringUtil.wF (this.GetSetting ("authtoken"))) {
					props.R ("AuthToken", this.GetSetting ("authtoken"));
				}

				if (!StringUtil.wF (this.GetSetting ("authkey"))) {
					props.R ("AuthKey", this.GetSetting ("authkey"));
				}

				resultset = SendRequest (0, "GetOAuthAccessToken.rsb", props, 0, AuthMode.Default);
				break;

			case 0:
				props.R ("oauthrefreshtoken", GetRefreshToken ());

				resultset = SendRequest (0, "RefreshOAuthAccessToken.rsb", props, 0, AuthMode.Default);
				break;

			default:
				break;
			}

			if ((resultset != null) && (resultset.CountItems () > 0)) {
				StoreTokenResponse (resultset.GetAt (0));
				//just process the first row for now
			}
		}

		/// <summary>
		/// Copies each _persist_ value onto its plain name, e.g. _persist_oauthexpiresin onto
		/// oauthexpiresin; a value for which StringUtil.wF holds leaves the plain name unchanged.
		/// </summary>
		private void CopyPersistedSettings () {
			KeyEnumerator userOptions = OAuthSettings.GetKeySnapshot ();

			while (userOptions.NN ()) {
				string key = (string)userOptions.NP ();

				string target = OAuthSettings.Get (key);
				string value = this.GetSetting (key);

				if (!StringUtil.wF (value)) {
					Connection.SetConnectionProperty (target, value);
				}
			}
		}

		/// <summary>
		/// Each response column is looked up by the plain name, except oauthexpiresin, which comes
		/// from the expiresin column. A value found is written both under the _persist_ key and
		/// under the plain name.
		/// </summary>
		private void StoreTokenResponse (IDocumentNode row) {
			KeyEnumerator userOptions = OAuthSettings.GetKeySnapshot ();

			while (userOptions.NN ()) {
				string key = (string)userOptions.NP ();

				string target = OAuthSettings.Get (key);
				string column = LikeMatcher.M (target, "oauthexpiresin") ? "expiresin" : target;

				string value = row.Gq (column);

				if (!StringUtil.wF (value)) {
					Connection.SetConnectionProperty (key, value);
					Connection.SetConnectionProperty (target, value);
				}
			}
		}

		/// <summary>
		/// Missing when there is no access token or TokenExpired is set; otherwise the stored
		/// expiry and timestamp decide the state through ComputeTokenState.
		/// </summary>
		private OAuthManager.TokenState GetTokenState () {
			//check if there is a accesstoken and if the expires is valid
			if ((GetAccessToken ().Length <= 0) || TokenExpired) {
				return OAuthManager.TokenState.Missing;
			} else {
				string expire = this.GetExpiresIn ();
				string timestamp = GetTokenTimestamp ();
				return ComputeTokenState (expire, timestamp);
			}
		}

		/// <summary>
		/// Unknown when either value is empty, and Valid for good when expiresIn is -1. Otherwise
		/// lifetime is expiresIn times 1000, and elapsed is the current ByteCopy.R value minus the
		/// timestamp that RequestToken stamped. Example with expiresIn 3600 and window 0.9: elapsed
		/// 1,000,000 is Valid; 3,300,000 passes 3,240,000 but stays below 3,602,000, so it is
		/// ExpiringSoon; 3,700,000 is Expired.
		/// </summary>
		public static OAuthManager.TokenState ComputeTokenState (string expiresIn, string timestamp) {
			if ((expiresIn.Length <= 0) || (timestamp.Length <= 0)) {
				return OAuthManager.TokenState.Unknown;
			}

			// long.Parse throws FormatException on non-numeric text, and nothing here catches it.
			long expiresSeconds = long.Parse (expiresIn);
			if (expiresSeconds == -1) {
				return OAuthManager.TokenState.Valid;
			}

			long tokenTimestamp = long.Parse (timestamp);
			long currentTime = ByteCopy.R ();

			long elapsed = currentTime - tokenTimestamp;
			long lifetime = expiresSeconds * 1000;

			// OAuthRefreshWindow replaces the 0.9 fraction when set, and a parse failure keeps
			// 0.9. Because of the 10000 floor, short tokens always count as expiring: expiresIn 5
			// gives a lifetime of 5000, so even at elapsed 0 the state is ExpiringSoon.
			double window = 0.9;
			string windowSetting = OperationRegistry.OptionMap.d (ConnectionOption.OAuthRefreshWindow);
			if (!StringUtil.wF (windowSetting)) {
				try {
					window = StringUtil.AA (windowSetting, window);
				} catch (Exception) {
				}
			}

			if ((elapsed > (lifetime * window)) || ((lifetime - elapsed) < 10000)) {
				//over window % gone or less than 10 seconds left
				if (elapsed < (lifetime + 2000)) {
					return OAuthManager.TokenState.ExpiringSoon;
				} else {
					return OAuthManager.TokenState.Expired;
				} // assume ntp sync difference of 2 seconds
			} else //the token is still living
			{
				return OAuthManager.TokenState.Valid;
			}
		}

		/// <summary>
		/// Runs the request through RetryingExecutor, throws the first error it collected, and only
		/// then returns the executor's result rows from Query.
		/// </summary>
		protected internal ItemList<IDocumentNode> SendRequest (int requestType, object request, ConnectionContext3 props, int flags, AuthMode mode) {
			ItemBatch batch = new ItemBatch ();

			ResourceKey key = new ResourceKey (null, null, null, requestType, request, flags, mode, props);

			ICommandFactory factory = GetCommandFactory ();
			IDocumentEditor editor = factory.F (key, batch);
			IStatementExecutor executor = new StatementExecutor4 (factory, editor, request, props);

			RetryingExecutor retrying = new RetryingExecutor (Connection, executor);
			retrying.Execute ();
			ItemList<FilterClause> errors = retrying.GetRetryErrors ();

			if (errors.CountItems () > 0) {
				throw errors.GetAt (0);
			}

			ItemList<IDocumentNode> result = executor.Query ();

			return result;
		}

		/// <summary>
		/// Sets TokenExpired, so the next AuthenticateWith treats the token as Missing whatever is
		/// stored.
		/// </summary>
		protected internal void SetTokenFresh () {
			TokenExpired = true;
		}

		/// <summary>
		/// Created once per manager on first use. This instance is passed as the filter when it
		/// implements IExecutionSource, otherwise null is passed.
		/// </summary>
		private ICommandFactory GetCommandFactory () {
			if (this.commandFactory == null) {
				IExecutionSource filter = null;
				if (this is IExecutionSource) {
					filter = (IExecutionSource)this;
				}

				this.commandFactory = new ICommandFactory (Connection, filter);
			}

			return commandFactory;
		}

		/// <summary>
		/// A client-credential auth scheme or a password/client grant type makes the connection
		/// direct, which fixes GetInitiateMode at 1 whatever InitiateOAuth says.
		/// </summary>
		public static bool IsDirectConnection (IResultSource source) {
			string authScheme = source.GetOptionString ("");
			string grantType = (string)source.GetRawSetting (ConnectionOption.OAuthGrantType);
			bool result = StringUtil.AH ((string[])ClientCredentialSchemes, authScheme) || StringUtil.AH (DirectGrantTypes, grantType);
			return result;
		}

		/// <summary>
		/// When StringUtil.wF holds for the key, the requested algorithm is ignored and a PASSWORD
		/// cipher built from CipherKey.C is returned instead.
		/// </summary>
		public static CipherKey CreateCipher (string algorithm, string key) {
			CipherKey encryptor;

			if (!StringUtil.wF (key)) {
				encryptor = CipherKey.p (algorithm, key);
			} else {
				encryptor = CipherKey.p ("PASSWORD", StringUtil.jU (CipherKey.C));
			}

			return encryptor;
		}

		/// <summary>
		/// With OAuthEncryptKey set, any stored scheme other than AES256PKNEW or AES256PK needs
		/// rewriting. Without a key, scheme[0] is compared through StringUtil.Ay with PASSWORD when
		/// EncryptSettings is on, or with null when it is off. scheme[0] stays null when
		/// DecryptSettings matched no prefix.
		/// </summary>
		private bool NeedsReencryption (string[] scheme) {
			if (!StringUtil.wF (this.GetSetting ("OAuthEncryptKey"))) {
				return !(StringUtil.Ay (scheme[0], "AES256PKNEW") || StringUtil.Ay (scheme[0], "AES256PK"));
			}

			string expected = EncryptSettings ? "PASSWORD" : null;
			return !StringUtil.Ay (expected, scheme[0]);
		}

		private bool IsOAuthScheme (string type) {
			// Any index from StringUtil.AB above -1 counts as an OAuth scheme.
			bool isPlugin = StringUtil.AB (OAuthSchemes, type) > -1;
			return isPlugin;
		}
	}
}
