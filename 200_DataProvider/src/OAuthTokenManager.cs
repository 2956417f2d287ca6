/*
 * Reads, checks, renews and stores OAuth tokens for a database connection, keeping each token
 * value under a plain setting name and a mirrored "_persist_" name. AuthenticateWithMode drives
 * the flow: ReadToken loads the stored settings into the connection, GetTokenState judges the
 * token's age, RenewToken refreshes or requests a token through scripts run by
 * ExecuteTokenRequest, and WriteToken saves the persisted keys back, optionally encrypted. Work on
 * the store happens under the static tokenLock and, where the store supports the "oauth" key,
 * between SetRegistryIntOption and ClearRegistryOption calls that the logs report as acquiring and
 * releasing a lock. CopyValues moves values between plain and persisted names through the
 * IValueSource adapters declared at the end.
 */
namespace DataProvider {
	using System;
	using System.Collections;

	internal partial class OAuthTokenManager : IConfigReader {
		/// <summary>
		/// Created on first use by GetScriptContext and reused for every later token script.
		/// </summary>
		private ScriptContext scriptContext;
		/// <summary>
		/// Fixed at 1 by the constructor; it picks which client id and secret rule
		/// AuthenticateWithMode applies and affects the nonInteractive flag.
		/// </summary>
		private int oauthFlow;
		/// <summary>
		/// While set, GetTokenState reports Missing, which forces a new token on the next
		/// authentication; AuthenticateWithMode clears it afterwards.
		/// </summary>
		protected internal bool RefreshRequested = false;
		/// <summary>
		/// Together with storeErrorsEnabled, decides whether a failed store read or write is raised
		/// as a CredentialsException or only logged.
		/// </summary>
		private bool throwsTokenStoreException = true;
		/// <summary>
		/// Extra scheme names from the OAuthAuthSchemes setting, checked by IsOAuthScheme after the
		/// built-in list.
		/// </summary>
		private string[] extraOAuthSchemes = null;
		/// <summary>
		/// Object handed to StringUtil.U on each pass of the WaitForLease loop.
		/// </summary>
		private static object waitLock = new object();
		/// <summary>
		/// Pairs of entries: the even entry is the text prefix matched by ParseSettings and the odd
		/// entry after it is the cipher name passed to CreateCipher. Each prefix ends in a colon,
		/// so "encrypted:AES256:" cannot match a text that starts with "encrypted:AES256PK:".
		/// </summary>
		public static string[] EncryptionPrefixes = new string[] {
			"encrypted:AES256:",
			"AES256",
			"encrypted:AES256PK:",
			"AES256PK",
			"encrypted:AES256PKNEW:",
			"AES256PKNEW",
			"encrypted:PASSWORD:",
			"PASSWORD"
		};
		/// <summary>
		/// Schemes that IsOAuthScheme treats as OAuth; any other scheme except "auto" makes
		/// AuthenticateWithMode return without doing anything.
		/// </summary>
		private static readonly string[] oauthSchemes = new string[] {
			"azuread",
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
			"azureserviceprincipalcert",
			"AzureADOpenID",
			"sharepointoauth",
			"genericoauth",
			"genericoauthclient",
			"gcpserviceaccount",
			"companylevelauth",
			"sapbtp"
		};
		/// <summary>
		/// Schemes that UsesNonInteractiveAuth treats as needing no user prompt;
		/// GetInitiateOAuthMode then always returns 1.
		/// </summary>
		private static readonly string[] nonInteractiveSchemes = new string[] {
			"azuremsi",
			"azurepassword",
			"azureserviceprincipal",
			"azureserviceprincipalcert",
			"gcpinstanceaccount",
			"oauthclient",
			"oauthjwt",
			"oauthpassword",
			"oauthsaml1",
			"oauthsaml2",
			"gcpserviceaccount"
		};
		/// <summary>
		/// Grant types that count as non-interactive, checked both against the oauthgranttype
		/// setting and the OAuthGrantType option.
		/// </summary>
		private static readonly string[] nonInteractiveGrantTypes = new string[] {
			"password",
			"client"
		};
		/// <summary>
		/// Maps each persisted key ("_persist_" + name) to its plain setting name; every save, load
		/// and copy of token values walks these keys.
		/// </summary>
		protected internal ConnectionProperties<string, string> PersistedValues;
		/// <summary>
		/// Static, so token reads, renewals and writes are serialized across every instance in the
		/// process, not just per connection.
		/// </summary>
		private static object tokenLock = new object();
		/// <summary>
		/// Fills the persisted-to-plain key map with the expiry and timestamp keys plus one entry
		/// per qualifying provider row.
		/// </summary>
		private static void AddPersistedKeys(ConnectionProperties<string, string> keys) {
			keys.I("_persist_oauthexpiresin", "oauthexpiresin");
			keys.I("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			// A row is included only when its column 13 passes StringUtil.tA against "true"; its
			// column 0, passed through StringUtil.vS, gives the plain name.
			RecordReader2 reader = DriverConfig.FindProvider("ado");
			while (reader.MoveNext()) {
				string name = StringUtil.vS(reader.ValueAt(0));
				string persisted = reader.ValueAt(13);
				if (StringUtil.tA(persisted, "true")) {
					keys.I("_persist_" + name, name);
				}
			}
		}
		/// <summary>
		/// Never changed here; it is true, so throwsTokenStoreException alone decides whether store
		/// errors are raised.
		/// </summary>
		private bool storeErrorsEnabled = true;
		/// <summary>
		/// The owning connection; every setting lookup and property write goes through it, so it
		/// must be set before any other member is used.
		/// </summary>
		protected internal ConnectionContext Connection;
		/// <summary>
		/// Re-entry guard for IsOAuthRequired; a nested call made while the check runs gets false.
		/// </summary>
		protected internal bool InTokenCheck = false;
		/// <summary>
		/// When true, WriteToken encrypts even without an OAuthEncryptKey, and NeedsReencryption
		/// expects the stored cipher to be PASSWORD.
		/// </summary>
		protected internal bool EncryptOAuthSettings = true;

		/// <summary>
		/// The database must be a ConnectionContext or an IDatabaseEx with an owner connection,
		/// because the settings lines below dereference Connection.
		/// </summary>
		public OAuthTokenManager(IDatabase database) {
			if (database is ConnectionContext) {
				Connection = (ConnectionContext)database;
			} else if (database is IDatabaseEx) {
				Connection = ((IDatabaseEx)database).GetOwnerConnection();
			}

			// oauthFlow stays 1 in this class, so AuthenticateWithMode uses the branch that
			// requires both client id and secret.
			oauthFlow = 1;
			PersistedValues = new ConnectionProperties<string, string>();
			AddPersistedKeys(PersistedValues);

			// The ThrowsTokenStoreException connection value overrides the ConnectionOption
			// setting, which serves only as its default.
			EncryptOAuthSettings = Connection.GetBoolValue("EncryptOAuthSettings", true);
			throwsTokenStoreException = Connection.GetBoolValue("ThrowsTokenStoreException", Connection.GetBoolSetting(ConnectionOption.ThrowsTokenStoreException));
			extraOAuthSchemes = Connection.GetStringArraySetting(ConnectionOption.OAuthAuthSchemes, null);
		}

		/// <summary>
		/// Shortcut that skips Authenticate when IsOAuthRequired reports false.
		/// </summary>
		public void AuthenticateIfRequired() {
			if (IsOAuthRequired()) {
				Authenticate();
			}
		}

		/// <summary>
		/// Under both locks, sets every persisted key on the connection to "" and then writes with
		/// force set, so the store is written even when the built text comes out empty.
		/// </summary>
		public void SyncTokenStore() {
			lock (tokenLock) {
				ITagStore store;
				store = Connection.GetCredentialProvider();
				// Stores that do not support the "oauth" key have nothing to sync.
				if (store == null || !store.IsOAuthKey("oauth")) {
					return;
				}
				// The lock wait in milliseconds comes from the connection's timeout in seconds
				// times 1000, for example 30 s gives 30000.
				int timeout = Connection.GetTimeoutSeconds2() * 1000;
				try {
					long start = Clock.r();
					store.SetRegistryIntOption("oauth", timeout);
					long end = Clock.r();
					Connection.WriteLog(4, LogEntry.AuthMessageLog, "acquireLock operation took {0} ms", (end - start));
					ConnectionStringEnumerator keys = PersistedValues.Y();
					while (keys.ie()) {
						string key = (string)keys.ib();
						Connection.SetConnectionProperty(key, "");
					}
					// The finally below runs ClearRegistryOption even if the write throws, so the
					// store lock is not left held.
					WriteToken(store, true);
				} finally {
					long releaseStart = Clock.r();
					store.ClearRegistryOption("oauth");
					long releaseEnd = Clock.r();
					Connection.WriteLog(4, LogEntry.AuthMessageLog, "releaseLock operation took {0} ms", (releaseEnd - releaseStart));
				}
			}
		}

		/// <summary>
		/// OAuth is needed only when OAuthSupport is "*" or "Always" and InitiateOAuth is not OFF;
		/// with "*" the GetOAuthAccessToken.rsb script must also resolve.
		/// </summary>
		protected internal bool IsOAuthRequired() {
			if (InTokenCheck) {
				return false;
			}
			try {
				InTokenCheck = true;
				string support;
				support = Connection.GetStringSetting(ConnectionOption.OAuthSupport);
				// Only these two exact values enable OAuth; any other value returns false before
				// the InitiateOAuth mode is read.
				if (!("*".Equals(support) || "Always".Equals(support))) {
					return false;
				}
				int initiateMode;
				initiateMode = GetInitiateOAuthMode();
				bool required = initiateMode != 0;
				// "Always" skips the script check, so a missing script does not disable OAuth in
				// that mode.
				if (required && !"Always".Equals(support)) {
					ScriptLocation script;
					script = GetScriptContext().ResolveScript("GetOAuthAccessToken.rsb");
					if (script == null) {
						required = false;
					}
				}
				return required;
			} finally {
				InTokenCheck = false;
			}
		}

		/// <summary>
		/// Loads the stored token settings, copies each of them onto the connection, and returns
		/// them; cipherName[0] receives the cipher found in the stored text.
		/// </summary>
		private ConnectionProperties<string, string> ReadToken(string[] cipherName, ITagStore store) {
			// Returns null when there is no store or it does not support the "oauth" key, leaving
			// the connection's values untouched.
			if (!(store != null && store.IsOAuthKey("oauth"))) {
				return null;
			}
			string text = null;
			try {
				long start = Clock.r();
				text = store.ReadPersisted("oauth");
				long end = Clock.r();
				Connection.WriteLog(4, LogEntry.AuthMessageLog, "readToken operation took {0} ms", (end - start));
			} catch (Exception ex) {
				Connection.WriteLog(2, LogEntry.AuthMessageLog, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil.xB(ex));
				// When errors are not raised, text stays null and the method goes on to the null
				// return below.
				if (storeErrorsEnabled && throwsTokenStoreException) {
					throw ErrorFactory5.q("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, StringUtil.xB(ex));
				}
			}
			// Parsed entries overwrite same-named connection properties, so GetTokenState
			// afterwards sees the stored token rather than the earlier one.
			if (!StringUtil.vO(text)) {
				string encryptKey = GetSettingValue("OAuthEncryptKey");
				ConnectionProperties<string, string> settings = LoadOAuthSettings(text, encryptKey, cipherName);
				ConnectionStringEnumerator keys = settings.Y();
				while (keys.ie()) {
					string key = (string)keys.ib();
					Connection.SetConnectionProperty(key, settings.j(key));
				}
				return settings;
			}
			return null;
		}

		/// <summary>
		/// Saves the persisted keys as name=value lines, encrypted with AES256PKNEW when encryption
		/// is on or a key is set.
		/// </summary>
		private void WriteToken(ITagStore store, bool force) {
			if (store == null) {
				return;
			}
			string encryptKey;
			encryptKey = GetSettingValue("OAuthEncryptKey");
			EncryptionProvider cipher;
			cipher = null;
			// With encryption on but no OAuthEncryptKey, CreateCipher falls back to the PASSWORD
			// cipher, so the text is still encrypted with the built-in key.
			if (EncryptOAuthSettings || !StringUtil.vO(encryptKey)) {
				cipher = CreateCipher("AES256PKNEW", encryptKey);
			}
			string text;
			text = BuildSettingsText();
			if (cipher != null) {
				try {
					// The stored form is "encrypted:" + cipher name + ":" + ciphertext, which
					// ParseSettings takes apart again; Flush runs even if Encrypt throws.
					text = "encrypted:" + cipher.Name() + ":" + cipher.Encrypt(text);
				} finally {
					cipher.Flush();
				}
			}
			try {
				// An empty text is skipped unless force is set; SyncTokenStore passes true so it
				// can overwrite the stored value with nothing.
				if (!(text.Length <= 0 && !force)) {
					long start = Clock.r();
					store.WritePersisted("oauth", text);
					long end = Clock.r();
					Connection.WriteLog(4, LogEntry.AuthMessageLog, "writeToken operation took {0} ms", (end - start));
				}
			} catch (Exception ex) {
				Connection.WriteLog(2, LogEntry.AuthMessageLog, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil.xB(ex));
				// Without both flags the failure is only logged and the connection goes on with
				// its in-memory token.
				if (storeErrorsEnabled && throwsTokenStoreException) {
					throw ErrorFactory5.q("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, StringUtil.xB(ex));
				}
			}
		}

		/// <summary>
		/// Parses stored OAuth settings; "OAuthSettings" appears only in the error message.
		/// </summary>
		public static ConnectionProperties<string, string> LoadOAuthSettings(string text, string encryptKey, string[] cipherName) {
			ConnectionProperties<string, string> settings = ParseSettings(text, encryptKey, cipherName, "OAuthSettings");
			return settings;
		}

		/// <summary>
		/// Same parsing as LoadOAuthSettings, naming "Credentials" in errors.
		/// </summary>
		public static ConnectionProperties<string, string> LoadCredentials(string text, string encryptKey, string[] cipherName) {
			ConnectionProperties<string, string> settings = ParseSettings(text, encryptKey, cipherName, "Credentials");
			return settings;
		}

		/// <summary>
		/// Decrypts text when it carries a known prefix, then splits it into name=value pairs.
		/// cipherName is a one-element array used as an out value for the detected cipher and is
		/// left unchanged for plain text.
		/// </summary>
		private static ConnectionProperties<string, string> ParseSettings(string text, string encryptKey, string[] cipherName, string fileName) {
			EncryptionProvider cipher = null;
			// Steps by 2 so only the even "encrypted:" prefixes are tested; that is why
			// "encrypted:".Length can be stripped unconditionally below.
			for (int i = 0; i < EncryptionPrefixes.Length; i += 2) {
				if (!text.StartsWith(EncryptionPrefixes[i])) {
					continue;
				}
				cipherName[0] = EncryptionPrefixes[i + 1];
				// PASSWORD texts use the built-in key, so a user key is not needed to read them.
				if (cipherName[0].Equals("PASSWORD")) {
					cipher = CreateCipher(EncryptionPrefixes[i + 1], null);
				} else {
					cipher = CreateCipher(EncryptionPrefixes[i + 1], encryptKey);
				}
				break;
			}
			if (cipher != null) {
				// CreateCipher gives a PASSWORD cipher when no key is passed, so a keyed prefix
				// paired with a PASSWORD cipher means the key is missing.
				if (!cipherName[0].Equals("PASSWORD") && cipher.Name().Equals("PASSWORD")) {
					throw ErrorFactory5.d("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", fileName);
				}
				try {
					// For "encrypted:AES256PK:xyz" the body becomes "AES256PK:xyz"; if the part
					// before the first colon matches cipher.Name() by StringSlicer.I, only "xyz"
					// is decrypted.
					string body = StringSlicer.j(text, "encrypted:".Length);
					int separator = body.IndexOf(":");
					if (separator > -1) {
						string prefix = StringSlicer.g(body, 0, separator);
						if (StringSlicer.I(prefix, cipher.Name())) {
							body = StringSlicer.j(body, separator + 1);
						}
					}
					text = cipher.Decrypt(body);
					// A wrong key usually yields garbage, which IsPlainSettingsText rejects so it
					// is not parsed as settings.
					if (!IsPlainSettingsText(text)) {
						throw ErrorFactory5.d("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", fileName);
					}
				} finally {
					cipher.Flush();
				}
			} else if (StringUtil.tU(text, "encrypted:", true)) {
				throw ErrorFactory5.d("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", fileName);
			}
			ConnectionProperties<string, string> settings = new ConnectionProperties<string, string>();
			int start = 0, end = 0;
			// Each pass takes the span up to the nearer of CR or LF and stops when neither remains
			// and start has reached the end. For "a=1\r\nb=2" the span ends are 3, 4 and 8, so the
			// CRLF pair gives an extra empty span.
			for (; ;) {
				int carriageReturn, lineFeed;
				carriageReturn = text.IndexOf('\r', start);
				lineFeed = text.IndexOf('\n', start);
				if (carriageReturn == -1) {
					end = lineFeed;
				} else if (lineFeed == -1) {
					end = carriageReturn;
				} else {
					end = System.Math.Min(carriageReturn, lineFeed);
				}
				// Handles a last line with no line break after it.
				if (end == -1) {
					if (start < text.Length) {
						end = text.Length;
					} else {
						break;
					}
				}
				string line = StringSlicer.g(text, start, end).Trim();
				// Splitting at the first '=' lets a value itself contain '='; spans without '='
				// are ignored.
				int equals = line.IndexOf("=");
				if (equals != -1) {
					string name = StringSlicer.g(line, 0, equals);
					string value = StringSlicer.j(line, equals + 1);
					settings.I(name, value);
				}
				// Skips exactly one break character; a second character of a CRLF pair becomes its
				// own empty span.
				start = end + 1;
			}
			return settings;
		}

		/// <summary>
		/// Text with no character at or above 128 counts as plain; text with such characters counts
		/// only if it still contains the "_persist_" marker.
		/// </summary>
		public static bool IsPlainSettingsText(string text) {
			if (StringUtil.vO(text)) {
				return true;
			}
			bool hasHighChars = false;
			for (int i = 0; i < text.Length; i++) {
				if (text[i] >= 128) {
					hasHighChars = true;
					break;
				}
			}
			// Lets stored values that use non-ASCII characters pass, because real settings text
			// always contains persisted key names.
			if (hasHighChars) {
				return (text.IndexOf("_persist_") > -1);
			}
			return true;
		}

		/// <summary>
		/// Output is one "key=value" line per persisted key, each ended by Environment.NewLine, in
		/// the order PersistedValues gives the keys.
		/// </summary>
		private string BuildSettingsText() {
			SqlBuilder builder = new SqlBuilder();
			string newLine = System.Environment.NewLine;
			ConnectionStringEnumerator keys = PersistedValues.Y();
			while (keys.ie()) {
				string key = (string)keys.ib();
				// Keys whose value fails the StringUtil.vO check are left out, so an unset token
				// is not saved as an empty entry.
				if (!StringUtil.vO(GetSettingValue(key))) {
					builder.NM(key).NM("=").NM(GetSettingValue(key)).NM(newLine);
				}
			}
			string text = builder.ToString();
			return text;
		}

		/// <summary>
		/// Runs the full flow with AccessMode.Normal.
		/// </summary>
		public void Authenticate() {
			AuthenticateWithMode(AccessMode.Normal);
		}

		/// <summary>
		/// Decides whether OAuth applies, then checks the token under tokenLock and renews or
		/// re-saves it as needed. It ends by restoring persisted values onto the plain names so the
		/// connection uses the current token.
		/// </summary>
		public void AuthenticateWithMode(AccessMode mode) {
			if (mode == AccessMode.Skip || !IsOAuthRequired()) {
				return;
			}
			string authScheme;
			// The scheme falls back to "auto" when StringUtil.vO flags it.
			authScheme = Connection.GetConnectionOption("");
			if (StringUtil.vO(authScheme)) {
				authScheme = "auto";
			}
			// A non-OAuth scheme continues only when it is "auto", and then only if EnforceOAuth
			// is set or no credential property has a value.
			if (!this.IsOAuthScheme(authScheme)) {
				if (!StringUtil.tA(authScheme, "auto")) {
					return;
				}
				bool enforceOAuth;
				enforceOAuth = StringUtil.tX(GetSettingValue("EnforceOAuth"), false);
				// Under "auto", a value such as a user name in a listed credential property means
				// normal login is used instead of OAuth.
				if (!enforceOAuth && HasCredentialValues()) {
					return;
				}
				// EnforceOAuth clears user and password so only the token is used.
				if (enforceOAuth) {
					Connection.SetConnectionOption("user", "");
					Connection.SetConnectionOption("password", "");
				}
			}
			// First pass without the store lock: ReadToken loads what is stored so the token state
			// can be checked cheaply.
			lock (tokenLock) {
				ITagStore store;
				store = Connection.GetCredentialProvider();
				string[] cipherName = new string[1] {
					null
				};
				ConnectionProperties<string, string> persisted;
				persisted = this.ReadToken(cipherName, store);
				int initiateMode;
				initiateMode = GetInitiateOAuthMode();
				// InitiateOAuth OFF stops the flow after the stored values have been loaded onto
				// the connection.
				if (initiateMode == 0) {
					return;
				}
				string clientId, clientSecret;
				clientId = GetSettingValue("oauthclientid");
				clientSecret = GetSettingValue("oauthclientsecret");
				// Because && binds tighter than ||, the last term alone needs "auto" plus a
				// non-empty value plus oauthFlow not 2; any earlier grant-type or scheme test
				// makes the flow non-interactive.
				bool nonInteractive = StringUtil.tm(nonInteractiveGrantTypes, GetSettingValue("oauthgranttype")) || StringUtil.tm(nonInteractiveGrantTypes, (string)Connection.GetSettingValue(ConnectionOption.OAuthGrantType)) || UsesNonInteractiveAuth(Connection) || StringUtil.tA("auto", GetSettingValue("")) && !StringUtil.vO(GetSettingValue("")) && !(oauthFlow == 2);
				bool clientOptional = Connection.GetBoolSetting(ConnectionOption.ClientCredentialsOptional);
				bool preferPersisted = StringUtil.tX(GetSettingValue("PreferPersistedTokens"), false);
				DriverSettingSource settingSource;
				settingSource = new DriverSettingSource(this);
				// Flows 2 to 4 need only a client id; the default flow needs both id and secret.
				// Either way, client-optional or non-interactive setups skip the check.
				if (oauthFlow == 2 || oauthFlow == 3 || oauthFlow == 4) {
					if (!(clientId.Length > 0 || clientOptional || nonInteractive)) {
						bool hasCredentialProperties;
						hasCredentialProperties = HasCredentialProperties();
						if (!hasCredentialProperties || !StringUtil.tA(authScheme, "auto")) {
							throw ErrorFactory5.d("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
						} else {
							return;
						}
					}
				} else if (!(clientId.Length > 0 && clientSecret.Length > 0 || clientOptional || nonInteractive)) {
					bool hasCredentialProperties;
					hasCredentialProperties = HasCredentialProperties();
					if (!hasCredentialProperties || !StringUtil.tA(authScheme, "auto")) {
						throw ErrorFactory5.d("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
					} else {
						return;
					}
				}
				// In REFRESH mode with nothing stored, the caller's own token values are copied
				// into the persisted keys so they can be saved.
				bool persistCurrent = (persisted == null || persisted.F() == 0) && initiateMode == 2;
				if (persistCurrent) {
					CopyValues(settingSource, GrantMode.Persist);
				}
				// Reads the token values ReadToken just copied onto the connection.
				TokenState state = GetTokenState();
				Connection.WriteLog(5, LogEntry.AuthMessageLog, "AuthToken is {0}, created at {1}, expired in {2} s.", state, GetTokenTimestamp(), GetExpiresIn());
				// Store work is skipped only when the token is valid, nothing new must be saved
				// and the stored cipher is still the expected one.
				if (!(state == TokenState.Valid && !persistCurrent && !NeedsReencryption(cipherName))) {
					// Without store locking, the token is renewed directly; WriteToken returns
					// early if the store is null.
					if (!(store != null && store.IsOAuthKey("oauth"))) {
						if (preferPersisted) {
							CopyValues(settingSource, GrantMode.Restore);
						}
						// Passes waitForLease false, because no other holder of the store lock is
						// being waited on here.
						RenewToken(state, nonInteractive, false, store);
						CopyValues(settingSource, GrantMode.Restore);
						return;
					}
					// Lock wait in milliseconds, for example 30 s gives 30000.
					int timeout;
					timeout = Connection.GetTimeoutSeconds2() * 1000;
					long start = Clock.r();
					store.SetRegistryIntOption("oauth", timeout);
					long end = Clock.r();
					Connection.WriteLog(5, LogEntry.AuthMessageLog, "AuthToken is {0}, created at {1}, expired in {2} s.", state, GetTokenTimestamp(), GetExpiresIn());
					try {
						// Read again under the store lock, because another holder of the lock may
						// have saved a newer token since the first read.
						persisted = this.ReadToken(cipherName, store);
						persistCurrent = (persisted == null || persisted.F() == 0) && initiateMode == 2;
						if (persistCurrent) {
							CopyValues(settingSource, GrantMode.Persist);
						}
						// A valid token stored with the wrong cipher is only rewritten, not
						// renewed.
						if (state == TokenState.Valid && NeedsReencryption(cipherName)) {
							persistCurrent = false;
							WriteToken(store, false);
						} else {
							// The state is checked again on the values just read, so a token
							// renewed by another holder meanwhile is not renewed a second time.
							state = GetTokenState();
							Connection.WriteLog(5, LogEntry.AuthMessageLog, "AuthToken created at {}, expired in {}", GetTokenTimestamp(), GetExpiresIn());
							if (state != TokenState.Valid) {
								if (preferPersisted) {
									CopyValues(settingSource, GrantMode.Restore);
								}
								persistCurrent = false;
								RenewToken(state, nonInteractive, true, store);
							}
						}
						// Still true only for a valid token whose values were just copied;
						// RenewToken matches no branch for Valid and falls through to WriteToken
						// to save them.
						if (persistCurrent) {
							RenewToken(state, nonInteractive, false, store);
						}
					} finally {
						// Runs even when renewal throws, so the store lock is always released.
						long releaseStart = Clock.r();
						store.ClearRegistryOption("oauth");
						long releaseEnd = Clock.r();
						Connection.WriteLog(4, LogEntry.AuthMessageLog, "acquireLock operation took {0} ms", (releaseEnd - releaseStart));
					}
				}
				if (RefreshRequested) {
					RefreshRequested = false;
				}
				// Copies the persisted values onto the plain names so later requests use the token
				// just checked or renewed.
				CopyValues(settingSource, GrantMode.Restore);
			}
		}

		/// <summary>
		/// Waits up to OAuthTokenLeaseTime (default 2000) before renewing; zero or negative turns
		/// the wait off.
		/// </summary>
		private void WaitForLease() {
			int leaseTime = StringUtil.tk(GetSettingValue("OAuthTokenLeaseTime"), 2000);
			if (leaseTime <= 0) {
				return;
			}
			long start = Clock.r();
			// Keeps calling StringUtil.U with waitLock and 50 until Clock.r has advanced by
			// leaseTime.
			while ((Clock.r() - start) < leaseTime) {
				StringUtil.U(waitLock, 50, true);
			}
		}

		/// <summary>
		/// Chooses between refreshing and requesting a new token from the state, the stored refresh
		/// token and the InitiateOAuth mode, then saves the result. waitForLease is true only when
		/// called under the store lock.
		/// </summary>
		private void RenewToken(TokenState state, bool nonInteractive, bool waitForLease, ITagStore store) {
			int initiateMode = GetInitiateOAuthMode();
			string refreshToken = GetRefreshToken();
			// A new token can be fetched in GETANDREFRESH mode, or in REFRESH mode only when an
			// OAuthVerifier is supplied.
			bool canGetNewToken = initiateMode == 1 || (initiateMode == 2 && !StringUtil.vO(GetSettingValue("OAuthVerifier")));
			// A stored refresh token is tried first; the lease wait applies only to Unknown, where
			// another holder may be renewing at the same moment.
			if ((state == TokenState.Missing || state == TokenState.Unknown) && (refreshToken.Length > 0)) {
				if ((waitForLease && (state == TokenState.Unknown))) {
					WaitForLease();
				}
				RefreshOrAcquire(initiateMode);
			} else if ((state == TokenState.Missing && canGetNewToken)) {
				AcquireNewToken(nonInteractive);
			} else if ((state == TokenState.Expired || state == TokenState.Expiring)) {
				bool waitFirst = waitForLease && state == TokenState.Expiring;
				if ((nonInteractive)) {
					if ((waitFirst)) {
						WaitForLease();
					}
					AcquireNewToken(true);
				} else if (refreshToken.Length > 0) {
					if ((waitFirst)) {
						WaitForLease();
					}
					RefreshOrAcquire(initiateMode);
				} else if (initiateMode == 1) {
					if ((waitFirst)) {
						WaitForLease();
					}
					AcquireNewToken(false);
				}
			} else if (state == TokenState.Unknown) {
				// Unknown with no refresh token returns without writing; Valid matches no branch
				// and goes on to WriteToken.
				return;
			}
			// Saves with force off, so an empty settings text does not overwrite the store.
			WriteToken(store, false);
		}

		/// <summary>
		/// In GETANDREFRESH mode a failed refresh is logged and replaced by a new-token request; in
		/// other modes the exception is rethrown unchanged.
		/// </summary>
		private void RefreshOrAcquire(int initiateMode) {
			try {
				RefreshAccessToken();
			} catch (Exception ex) {
				if (initiateMode == 1) {
					Connection.GetEventLog().bV(1, LogEntry.AuthMessageLog, ex);
					Connection.WriteLog(1, LogEntry.AuthMessageLog, "Failed refreshing access token, attempting to get a new token.");
					AcquireNewToken(false);
				} else {
					throw;
				}
			}
		}

		/// <summary>
		/// Prefers the persisted value and falls back to the plain one when it is empty;
		/// GetSettingValue never returns null, so callers may use Length.
		/// </summary>
		private string GetPersistedOrPlain(string persistedKey, string key) {
			string value = GetSettingValue(persistedKey);
			if (value.Length <= 0) {
				value = GetSettingValue(key);
			}
			string result;
			result = value;
			return result;
		}

		private string GetAccessToken() {
			string accessToken;
			accessToken = this.GetPersistedOrPlain("_persist_oauthaccesstoken", "oauthaccesstoken");
			return accessToken;
		}

		private string GetExpiresIn() {
			string expiresIn;
			expiresIn = this.GetPersistedOrPlain("_persist_oauthexpiresin", "oauthexpiresin");
			return expiresIn;
		}

		private string GetTokenTimestamp() {
			string timestamp;
			timestamp = this.GetPersistedOrPlain("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			return timestamp;
		}

		private string GetRefreshToken() {
			string refreshToken;
			refreshToken = this.GetPersistedOrPlain("_persist_oauthrefreshtoken", "oauthrefreshtoken");
			return refreshToken;
		}

		private string GetRefreshContext() {
			string refreshContext;
			refreshContext = this.GetPersistedOrPlain("_persist_oauthrefreshcontext", "oauthrefreshcontext");
			return refreshContext;
		}

		/// <summary>
		/// Maps InitiateOAuth to 0 (off), 1 (get and refresh) or 2 (refresh only); non-interactive
		/// auth always gives 1 whatever the setting.
		/// </summary>
		protected internal int GetInitiateOAuthMode() {
			string value;
			value = GetSettingValue("initiateoauth");
			if (UsesNonInteractiveAuth(Connection)) {
				return 1;
			}
			// "0" is matched with exact Equals while the other words go through StringSlicer.I;
			// unrecognised values throw a ConnectionException.
			if (StringUtil.vO(value) || StringSlicer.I(value, "OFF")) {
				return 0;
			} else if (StringSlicer.I(value, "GETANDREFRESH")) {
				return 1;
			} else if (StringSlicer.I(value, "REFRESH")) {
				return 2;
			} else if (StringSlicer.I(value, "1") || StringSlicer.I(value, "y") || StringSlicer.I(value, "yes") || StringSlicer.I(value, "true")) {
				return 1;
			} else if (value.Equals("0") || StringSlicer.I(value, "n") || StringSlicer.I(value, "no") || StringSlicer.I(value, "false")) {
				return 0;
			} else {
				throw ErrorFactory5.d("ConnectionException", "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", value);
			}
		}

		private string GetVerifier() {
			string verifier;
			verifier = GetSettingValue("oauthverifier");
			return verifier;
		}

		/// <summary>
		/// Turns a null option into "" so callers can take Length or compare without null checks.
		/// </summary>
		protected internal string GetSettingValue(string name) {
			string value = Connection.GetConnectionOption(name);
			string result = value == null ? "" : value;
			return result;
		}

		/// <summary>
		/// True when CredentialProperties is set, whether or not the listed properties have values.
		/// </summary>
		private bool HasCredentialProperties() {
			string properties = Connection.GetStringSetting(ConnectionOption.CredentialProperties);
			bool hasProperties = !StringUtil.vO(properties);
			return hasProperties;
		}

		/// <summary>
		/// True only if at least one comma-listed credential property has a value that is not blank
		/// after Trim.
		/// </summary>
		private bool HasCredentialValues() {
			string properties = Connection.GetStringSetting(ConnectionOption.CredentialProperties);
			if (!StringUtil.vO(properties)) {
				string[] names = StringUtil.tQ(properties, true, ',');
				for (int i = 0; i < names.Length; i++) {
					string name = names[i];
					if (GetSettingValue(name).Trim().Length > 0) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Refuses a prompting flow when CheckPromptMode is on and PromptMode is noprompt;
		/// non-interactive requests are always allowed.
		/// </summary>
		private void AcquireNewToken(bool nonInteractive) {
			bool checkPromptMode = Connection.GetBoolValue("CheckPromptMode", true);
			string promptMode = StringUtil.tQ(Connection.GetConnectionOption("PromptMode"), "prompt");
			if (checkPromptMode && StringSlicer.I(promptMode, "noprompt") && !nonInteractive) {
				throw ErrorFactory5.d("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
			}
			RequestToken(1);
		}

		private void RefreshAccessToken() {
			RequestToken(0);
		}

		/// <summary>
		/// Type 1 requests a new token through GetOAuthAccessToken.rsb; type 0 refreshes through
		/// the default factory's RefreshToken, or this one.
		/// </summary>
		private void RequestToken(int requestType) {
			// The timestamp is set before the request, so the token's age is counted from the
			// start of the request.
			Connection.SetConnectionOption("_persist_oauthtokentimestamp", "" + Clock.r());
			switch (requestType) {
			case 1:
			{
				CookieJar parameters = new CookieJar();
				// A verifier selects WEB mode and is passed along; otherwise APP mode is sent.
				if (!StringUtil.vO(GetVerifier())) {
					parameters.U("authmode", "WEB");
					parameters.U("Verifier", GetVerifier());
				} else {
					parameters.U("authmode", "APP");
				}
				if (!StringUtil.vO(GetSettingValue("authtoken"))) {
					parameters.U("AuthToken", GetSettingValue("authtoken"));
				}
				if (!StringUtil.vO(GetSettingValue("authkey"))) {
					parameters.U("AuthKey", GetSettingValue("authkey"));
				}
				ActivityLogger activity;
				activity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".oauth.getaccesstoken");
				try {
					activity.Open();
					RecordList2<AttributeCollection2> rows;
					// Only the first returned row is used; with no rows nothing is copied and the
					// old values stay.
					rows = ExecuteTokenRequest(0, "GetOAuthAccessToken.rsb", parameters, 0, AccessMode.Normal);
					if (rows.Length() > 0) {
						CopyValues(new ResponseValueSource(rows.GetAt(0)), GrantMode.Response);
					}
				} finally {
					if (activity != null) {
						((System.IDisposable)activity).Dispose();
					}
				}
			}
			break;
			case 0:
			{
				// A connection-supplied factory may take over the refresh; otherwise this class's
				// RefreshToken runs the refresh script.
				IConfigReader reader = Connection.GetDefaultFactory();
				if (reader == null) {
					reader = this;
				}
				CookieJar parameters = new CookieJar();
				parameters.U("oauthrefreshtoken", GetRefreshToken());
				parameters.U("oauthrefreshcontext", GetRefreshContext());
				IValueSource response;
				// A null response leaves the existing token values unchanged.
				response = reader.RefreshToken(parameters);
				if (response != null) {
					CopyValues(response, GrantMode.Response);
				}
			}
			break;
			}
		}

		/// <summary>
		/// Runs RefreshOAuthAccessToken.rsb and wraps the first returned row; parameters must be a
		/// CookieJar or the cast throws.
		/// </summary>
		public IValueSource RefreshToken(System.Collections.IDictionary parameters) {
			CookieJar requestParameters = (CookieJar)parameters;
			// The refresh context is removed before the script runs, so only the refresh token is
			// sent.
			parameters.Remove("oauthrefreshcontext");
			ActivityLogger activity;
			activity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".oauth.refreshaccesstoken");
			try {
				activity.Open();
				RecordList2<AttributeCollection2> rows;
				rows = ExecuteTokenRequest(0, "RefreshOAuthAccessToken.rsb", requestParameters, 0, AccessMode.Normal);
				// No rows gives null, which RequestToken treats as nothing to copy.
				if (rows.Length() == 0) {
					return null;
				} else {
					return new ResponseValueSource(rows.GetAt(0));
				}
			} finally {
				if (activity != null) {
					((System.IDisposable)activity).Dispose();
				}
			}
		}

		/// <summary>
		/// Restore copies persisted values onto plain names; Persist and Response copy plain values
		/// onto persisted names, and Response also sets the plain name.
		/// </summary>
		private void CopyValues(IValueSource source, GrantMode mode) {
			ConnectionStringEnumerator keys = PersistedValues.Y();
			while (keys.ie()) {
				string persistedKey = (string)keys.ib();
				string plainKey = PersistedValues.j(persistedKey);
				string sourceKey, targetKey, value;
				// Every key pair is visited; values failing the StringUtil.vO check are skipped,
				// so a missing value never clears an existing one.
				if (mode == GrantMode.Restore) {
					sourceKey = persistedKey;
					targetKey = plainKey;
				} else {
					// Token responses report the lifetime as "expiresin", so that name is read for
					// the oauthexpiresin key.
					if ((mode == GrantMode.Response && StringSlicer.I(plainKey, "oauthexpiresin"))) {
						sourceKey = "expiresin";
					} else {
						sourceKey = plainKey;
					}
					targetKey = persistedKey;
				}
				value = source.GetValue(sourceKey);
				if (!StringUtil.vO(value)) {
					Connection.SetConnectionProperty(targetKey, value);
					if (mode == GrantMode.Response) {
						Connection.SetConnectionProperty(plainKey, value);
					}
				}
			}
		}

		/// <summary>
		/// Missing when there is no access token or a refresh was requested; otherwise the state
		/// comes from the expiry and timestamp values.
		/// </summary>
		private TokenState GetTokenState() {
			if (GetAccessToken().Length <= 0) {
				return TokenState.Missing;
			}
			if (RefreshRequested) {
				return TokenState.Missing;
			}
			string expiresIn;
			expiresIn = GetExpiresIn();
			string timestamp;
			timestamp = GetTokenTimestamp();
			return ComputeTokenState(expiresIn, timestamp);
		}

		/// <summary>
		/// Lifetime is expiresIn times 1000, compared with Clock.r minus the stored timestamp. With
		/// expiresIn 3600 the lifetime is 3600000; elapsed 3300000 exceeds 0.9 of it and so is
		/// Expiring, while elapsed 3700000 passes lifetime + 2000 and is Expired.
		/// </summary>
		public static TokenState ComputeTokenState(string expiresIn, string timestamp) {
			if (!(expiresIn.Length > 0 && timestamp.Length > 0)) {
				return TokenState.Unknown;
			}
			long expiresSeconds;
			// long.Parse throws on non-numeric text, so corrupted stored values fail here.
			expiresSeconds = long.Parse(expiresIn);
			// -1 marks a token that never expires.
			if (expiresSeconds == -1) {
				return TokenState.Valid;
			}
			long createdAt;
			createdAt = long.Parse(timestamp);
			long now;
			now = Clock.r();
			long elapsed;
			elapsed = now - createdAt;
			long lifetime;
			lifetime = expiresSeconds * 1000;
			double refreshRatio;
			refreshRatio = 9.0E-1;
			string ratioText;
			// Ratio and margin overrides come from FormatOptions; any exception while reading them
			// keeps the defaults 0.9 and 10000.
			ratioText = OperationRegistry.FormatOptions.U(ConnectionOption.TokenRefreshRatio);
			if (!StringUtil.vO(ratioText)) {
				try {
					refreshRatio = StringUtil.tC(ratioText, refreshRatio);
				} catch (System.Exception) {
				}
			}
			int refreshMargin = 10000;
			string marginText;
			marginText = OperationRegistry.FormatOptions.U(ConnectionOption.TokenRefreshMargin);
			if (!StringUtil.vO(marginText)) {
				try {
					refreshMargin = StringUtil.tk(marginText, refreshMargin);
				} catch (System.Exception) {
				}
			}
			// Renewal starts once 90% of the lifetime has passed or under the margin remains;
			// within 2000 past the lifetime it still counts as Expiring.
			if ((elapsed > (lifetime * refreshRatio)) || ((lifetime - elapsed) < refreshMargin)) {
				if ((elapsed < (lifetime + 2000))) {
					return TokenState.Expiring;
				} else {
					return TokenState.Expired;
				}
			}
			return TokenState.Valid;
		}

		/// <summary>
		/// Builds a command for the script, runs it through RetryingExecutor, throws the first
		/// error collected, and only then reads the result rows.
		/// </summary>
		protected internal RecordList2<AttributeCollection2> ExecuteTokenRequest(int requestType, object script, CookieJar parameters, int flags, AccessMode mode) {
			ChangeTracker changes = new ChangeTracker();
			ExecutionRequest request = new ExecutionRequest(null, null, null, requestType, script, flags, mode, parameters);
			ScriptContext scripts;
			scripts = GetScriptContext();
			RequestContext context;
			context = scripts.BuildCommand(request, changes);
			IEntryLoader command = new SimpleQueryCommand(scripts, context, script, parameters);
			RetryingExecutor executor = new RetryingExecutor(Connection, command);
			executor.ExecuteWithRetry();
			RecordList2<ParseErrorDetails> errors;
			errors = executor.GetErrors();
			if (errors.Length() > 0) {
				throw errors.GetAt(0);
			}
			RecordList2<AttributeCollection2> rows;
			rows = command.ExecuteQueryWithRetry();
			return rows;
		}

		/// <summary>
		/// Makes the next GetTokenState report Missing, forcing a new token on the next
		/// authentication.
		/// </summary>
		protected internal void RequestRefresh() {
			RefreshRequested = true;
		}
		/// <summary>
		/// Created once and cached; this instance is passed as the statement builder only if it
		/// implements IStatementBuilder.
		/// </summary>
		private ScriptContext GetScriptContext() {
			if (scriptContext == null) {
				IStatementBuilder builder = null;
				if (this is IStatementBuilder) {
					builder = (IStatementBuilder)this;
				}
				scriptContext = new ScriptContext(Connection, builder);
			}
			return scriptContext;
		}

		/// <summary>
		/// Matches the fixed scheme or grant-type lists; configured extra schemes are checked only
		/// when the database is a ConnectionContext.
		/// </summary>
		public static bool UsesNonInteractiveAuth(IDatabase database) {
			string authScheme = database.GetConnectionOption("");
			string grantType = (string)database.GetSettingValue(ConnectionOption.OAuthGrantType);
			bool matches = StringUtil.tm(nonInteractiveSchemes, authScheme) || StringUtil.tm(nonInteractiveGrantTypes, grantType);
			if (matches) {
				return true;
			} else {
				string[] extraSchemes = null;
				if (database is ConnectionContext) {
					extraSchemes = ((ConnectionContext)database).GetStringArraySetting(ConnectionOption.NonInteractiveAuthSchemes, null);
				}
				if (extraSchemes == null) {
					return false;
				} else {
					return StringUtil.tm(extraSchemes, authScheme);
				}
			}
		}

		/// <summary>
		/// Without a usable key the result is always a PASSWORD cipher with the built-in key,
		/// whatever cipherName asks for.
		/// </summary>
		public static EncryptionProvider CreateCipher(string cipherName, string key) {
			EncryptionProvider cipher;
			if (!StringUtil.vO(key)) {
				cipher = EncryptionProvider.Create(cipherName, key);
			} else {
				cipher = EncryptionProvider.Create("PASSWORD", StringUtil.xk(EncryptionProvider.P));
			}
			return cipher;
		}

		/// <summary>
		/// True when the stored cipher differs from what WriteToken would use now, so
		/// AuthenticateWithMode rewrites a valid token.
		/// </summary>
		private bool NeedsReencryption(string[] cipherName) {
			bool hasEncryptKey = !StringUtil.vO(GetSettingValue("OAuthEncryptKey"));
			if (hasEncryptKey) {
				// With a key, both AES256PKNEW and AES256PK are accepted, so an older AES256PK
				// file is kept even though writes use AES256PKNEW.
				bool keyedCipher = StringUtil.tA(cipherName[0], "AES256PKNEW") || StringUtil.tA(cipherName[0], "AES256PK");
				return !keyedCipher;
			} else {
				string expectedCipher;
				// Without a key, encryption on expects PASSWORD and off expects null (plain text);
				// a PASSWORD file with encryption off is rewritten as plain text.
				if (EncryptOAuthSettings) {
					expectedCipher = "PASSWORD";
				} else {
					expectedCipher = null;
				}
				return !StringUtil.tA(expectedCipher, cipherName[0]);
			}
		}

		/// <summary>
		/// Checks the built-in list first, then any configured extra schemes.
		/// </summary>
		private bool IsOAuthScheme(string authScheme) {
			if (StringUtil.tm(oauthSchemes, authScheme)) {
				return true;
			} else if (extraOAuthSchemes == null) {
				return false;
			} else {
				return StringUtil.tm(extraOAuthSchemes, authScheme);
			}
		}
		/// <summary>
		/// Lets CopyValues read values by name from connection settings, a response row or a
		/// dictionary in the same way.
		/// </summary>
		public interface IValueSource {
			string GetValue(string name);
		}

		/// <summary>
		/// Reads values through the manager's GetSettingValue, so missing settings come back as "".
		/// </summary>
		public sealed class DriverSettingSource : IValueSource {
			private OAuthTokenManager manager;
			public DriverSettingSource(OAuthTokenManager manager) {
				this.manager = manager;
			}
			public string GetValue(string name) {
				return manager.GetSettingValue(name);
			}
		}

		/// <summary>
		/// Reads a token script's result row by column name.
		/// </summary>
		public sealed class ResponseValueSource : IValueSource {
			private AttributeCollection2 record;
			public ResponseValueSource(AttributeCollection2 record) {
				this.record = record;
			}
			public string GetValue(string name) {
				return record.Lf(name);
			}
		}

		/// <summary>
		/// Reads values from a dictionary; any non-string value makes the cast throw.
		/// </summary>
		public sealed class DictionaryValueSource : IValueSource {
			private System.Collections.IDictionary values;
			public DictionaryValueSource(System.Collections.IDictionary values) {
				this.values = values;
			}
			public string GetValue(string name) {
				return (string)values[name];
			}
		}

	}
}
