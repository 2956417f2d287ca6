/*
 * Manages OAuth tokens for a data connection: it decides whether authentication should run, reads
 * and writes token settings in a token store under the "oauth" name, decrypts and encrypts that
 * text, judges token expiry and obtains new tokens by refresh or full request through request
 * scripts. Control usually flows EnsureAuthenticated → ShouldAuthenticate → Authenticate, which
 * reads stored settings, computes the token state, calls AcquireToken (which reaches FetchToken)
 * and finally copies values with ApplyTokens. Tokens live twice on the connection, under a
 * "_persist_" key and under its plain name, and persistedSettings maps one to the other. The
 * static syncRoot serialises this work across instances in the process, and the store's "oauth"
 * lock guards the store itself during a refresh.
 */
using System;
using System.Collections;
using NetSuiteConnector;

namespace NetSuiteConnector
{
	internal partial class OAuthManager : OAuthBase
	{
		/// <summary>
		/// Used only as the monitor passed to StringUtil.Sleep while waiting out the token lease.
		/// </summary>
		private static object leaseLock;
		/// <summary>
		/// Pairs laid out as [prefix, algorithm name]: even indexes hold the text prefix, the
		/// following odd index the algorithm that ParseSettings selects for it.
		/// </summary>
		public static string[] encryptedPrefixes;
		/// <summary>
		/// Static, so every OAuthManager in the process shares one critical section for token
		/// reads, refreshes and writes.
		/// </summary>
		private static object syncRoot;
		protected internal DataConnection connection;
		private AuthRequestHandler requestHandler;
		/// <summary>
		/// Picks which client validation rule Authenticate applies: values 2, 3 and 4 need only a
		/// client id, any other value needs both id and secret.
		/// </summary>
		private int flowType;
		private static readonly string[] oauthSchemes;
		private static readonly string[] clientCredentialSchemes;
		private static readonly string[] clientGrantTypes;
		/// <summary>
		/// Maps each "_persist_&lt;name&gt;" key to its plain connection key; the same key set
		/// drives serialising, clearing and copying of tokens.
		/// </summary>
		protected internal LookupTable<string, string> persistedSettings;
		/// <summary>
		/// Together with throwsTokenStoreException, decides whether a store read or write failure
		/// is thrown or only logged as a warning.
		/// </summary>
		private bool throwOnStoreError = true;
		private bool throwsTokenStoreException = true;
		private string[] additionalOAuthSchemes = null;
		/// <summary>
		/// Re-entrancy guard for ShouldAuthenticate: while true, nested checks report that no
		/// authentication is needed.
		/// </summary>
		protected internal bool inRefresh = false;
		protected internal bool encryptOAuthSettings = true;
		/// <summary>
		/// When set, GetTokenState reports the token as Missing so the next Authenticate obtains a
		/// fresh one; Authenticate clears it afterwards.
		/// </summary>
		protected internal bool forceRefresh = false;

		/// <summary>
		/// Fills the persisted-to-plain key map: the expiry and timestamp keys always, plus every
		/// provider property whose metadata value at index 13 equals "true" ignoring case, with
		/// each name lowercased before "_persist_" is prefixed.
		/// </summary>
		private static void RegisterPersistedKeys(LookupTable<string, string> table)
		{
			table.Set("_persist_oauthexpiresin", "oauthexpiresin");
			table.Set("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			ConfigSection properties = DriverMetadata.GetProvider("ado");
			while (properties.MoveNext())
			{
				string name = StringUtil.ToLower(properties.GetString(0));
				string persisted = properties.GetString(13);
				if (StringUtil.EqualsIgnoreCase(persisted, "true"))
				{
					table.Set("_persist_" + name, name);
				}
			}
		}

		public OAuthManager(Connection owner)
		{
			// The owner is taken directly when it is a DataConnection, or unwrapped through
			// GetSelf when it is only IConnectable.
			if (owner is DataConnection)
			{
				this.connection = (DataConnection)owner;
			}
			else if (owner is IConnectable)
			{
				this.connection = ((IConnectable)owner).GetSelf();
			}
			this.flowType = 1;
			this.persistedSettings = new LookupTable<string, string>();
			OAuthManager.RegisterPersistedKeys(this.persistedSettings);
			// Encryption of stored settings defaults to on unless the connection setting turns it
			// off.
			this.encryptOAuthSettings = this.connection.GetBoolSetting("EncryptOAuthSettings", true);
			// The connection feature flag only supplies the default; an explicit
			// ThrowsTokenStoreException setting overrides it.
			this.throwsTokenStoreException = this.connection.GetBoolSetting("ThrowsTokenStoreException", this.connection.IsBoolSetting(ConnectionFeature.ThrowsTokenStoreException));
			this.additionalOAuthSchemes = this.connection.GetStringArraySettingOrDefault(ConnectionFeature.AdditionalOAuthSchemes, null);
		}

		public void EnsureAuthenticated()
		{
			if (this.ShouldAuthenticate())
			{
				this.Reauthenticate();
			}
		}

		/// <summary>
		/// Clears every persisted key on the connection and then writes the result to the store
		/// with force, so the stored "oauth" entry is overwritten even when the serialised text is
		/// empty; it returns early when there is no store or no "oauth" entry.
		/// </summary>
		public void SyncTokensLocked()
		{
			lock (OAuthManager.syncRoot)
			{
				OpenConnection store = this.connection.GetTokenStore();
				if (store == null || !store.HasStore("oauth"))
				{
					return;
				}
				// The connection timeout is in seconds and the store lock wait takes milliseconds,
				// so 30 becomes 30000.
				int timeout = this.connection.GetTimeout() * 1000;
				try
				{
					long start = Clock.Now();
					store.AcquireLock("oauth", timeout);
					long end = Clock.Now();
					this.connection.Log(4, LogCategory.OAuth, "acquireLock operation took {0} ms", new object[] { end - start });
					ConnectionStringCursor keys = this.persistedSettings.GetKeys();
					while (keys.MoveNext())
					{
						string key = (string)keys.Current();
						this.connection.SetParameter(key, "");
					}
					this.WriteStoredSettings(store, true);
				}
				finally
				{
					long start = Clock.Now();
					store.ReleaseLock("oauth");
					long end = Clock.Now();
					this.connection.Log(4, LogCategory.OAuth, "releaseLock operation took {0} ms", new object[] { end - start });
				}
			}
		}

		/// <summary>
		/// Authentication runs only when AutoInitiateOAuth is "*" or "Always" and InitiateOAuth is
		/// not off; in "*" mode the GetOAuthAccessToken.rsb script must also be found. The
		/// try/finally sets inRefresh during the check so nested calls made from the handler see
		/// false and cannot recurse.
		/// </summary>
		protected internal bool ShouldAuthenticate()
		{
			if (this.inRefresh)
			{
				return false;
			}
			bool result;
			try
			{
				this.inRefresh = true;
				string mode = this.connection.GetStringSetting(ConnectionFeature.AutoInitiateOAuth);
				if (!"*".Equals(mode) && !"Always".Equals(mode))
				{
					return false;
				}
				int initiate = this.GetInitiateOAuthMode();
				bool enabled = initiate != 0;
				if (enabled && !"Always".Equals(mode))
				{
					RequestResult script = this.GetRequestHandler().FindScript("GetOAuthAccessToken.rsb");
					if (script == null)
					{
						enabled = false;
					}
				}
				result = enabled;
			}
			finally
			{
				this.inRefresh = false;
			}
			return result;
		}

		/// <summary>
		/// Reads the raw "oauth" token text, parses it with the configured encryption key and
		/// pushes every parsed name/value onto the connection as parameters. algorithm[0] receives
		/// the detected encryption algorithm, and null is returned when there is no store, no entry
		/// or empty text.
		/// </summary>
		private LookupTable<string, string> ReadStoredSettings(string[] algorithm, OpenConnection store)
		{
			if (store == null || !store.HasStore("oauth"))
			{
				return null;
			}
			string text = null;
			try
			{
				long start = Clock.Now();
				text = store.ReadToken("oauth");
				long end = Clock.Now();
				this.connection.Log(4, LogCategory.OAuth, "readToken operation took {0} ms", new object[] { end - start });
			}
			catch (Exception ex)
			{
				this.connection.Log(2, LogCategory.OAuth, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[] { StringUtil.GetMessage(ex) });
				if (this.throwOnStoreError && this.throwsTokenStoreException)
				{
					throw MessageFormatter.CreateWithCause("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[] { StringUtil.GetMessage(ex) });
				}
			}
			if (StringUtil.IsNullOrEmpty(text))
			{
				return null;
			}
			string encryptKey = this.GetSetting("OAuthEncryptKey");
			LookupTable<string, string> settings = OAuthManager.LoadSettings(text, encryptKey, algorithm);
			ConnectionStringCursor keys = settings.GetKeys();
			while (keys.MoveNext())
			{
				string name = (string)keys.Current();
				this.connection.SetParameter(name, settings.Get(name));
			}
			return settings;
		}

		/// <summary>
		/// Serialises the persisted keys and, when encryption is enabled or a key is given, wraps
		/// them as "encrypted:&lt;algorithm&gt;:&lt;ciphertext&gt;". With a key the algorithm is
		/// AES256PKNEW; without one CreateCipher falls back to PASSWORD. Empty text is written only
		/// when force is set.
		/// </summary>
		private void WriteStoredSettings(OpenConnection store, bool force)
		{
			if (store == null)
			{
				return;
			}
			string encryptKey = this.GetSetting("OAuthEncryptKey");
			Cipher cipher = null;
			if (this.encryptOAuthSettings || !StringUtil.IsNullOrEmpty(encryptKey))
			{
				cipher = OAuthManager.CreateCipher("AES256PKNEW", encryptKey);
			}
			string text = this.SerializeSettings();
			if (cipher != null)
			{
				try
				{
					text = "encrypted:" + cipher.GetAlgorithm() + ":" + cipher.Encrypt(text);
				}
				finally
				{
					// Clearing the cipher in finally runs even if encryption throws.
					cipher.Clear();
				}
			}
			try
			{
				if (text.Length > 0 || force)
				{
					long start = Clock.Now();
					store.WriteToken("oauth", text);
					long end = Clock.Now();
					this.connection.Log(4, LogCategory.OAuth, "writeToken operation took {0} ms", new object[] { end - start });
				}
			}
			catch (Exception ex)
			{
				this.connection.Log(2, LogCategory.OAuth, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[] { StringUtil.GetMessage(ex) });
				if (this.throwOnStoreError && this.throwsTokenStoreException)
				{
					throw MessageFormatter.CreateWithCause("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[] { StringUtil.GetMessage(ex) });
				}
			}
		}

		public static LookupTable<string, string> LoadSettings(string text, string encryptKey, string[] algorithm)
		{
			return OAuthManager.ParseSettings(text, encryptKey, algorithm, "OAuthSettings");
		}

		public static LookupTable<string, string> LoadCredentials(string text, string encryptKey, string[] algorithm)
		{
			return OAuthManager.ParseSettings(text, encryptKey, algorithm, "Credentials");
		}

		/// <summary>
		/// Detects an encryption prefix, decrypts with a matching cipher and then parses
		/// "name=value" lines into a table. Matching is safe in any order because each prefix ends
		/// in a colon: "encrypted:AES256PK:..." never starts with "encrypted:AES256:". Lines split
		/// at the first "=", so "k=a=b" gives name "k" and value "a=b", and lines without "=" are
		/// ignored.
		/// </summary>
		private static LookupTable<string, string> ParseSettings(string text, string encryptKey, string[] algorithm, string fileName)
		{
			Cipher cipher = null;
			for (int i = 0; i < OAuthManager.encryptedPrefixes.Length; i += 2)
			{
				if (text.StartsWith(OAuthManager.encryptedPrefixes[i]))
				{
					// The detected algorithm is handed back to the caller through the one-element
					// array so NeedsReencryption can compare it later.
					algorithm[0] = OAuthManager.encryptedPrefixes[i + 1];
					if (algorithm[0].Equals("PASSWORD"))
					{
						cipher = OAuthManager.CreateCipher(OAuthManager.encryptedPrefixes[i + 1], null);
					}
					else
					{
						cipher = OAuthManager.CreateCipher(OAuthManager.encryptedPrefixes[i + 1], encryptKey);
					}
					break;
				}
			}
			if (cipher != null)
			{
				// A keyed algorithm was detected but CreateCipher fell back to PASSWORD because
				// the key was empty, so decryption cannot succeed and the caller is told to supply
				// the key.
				if (!algorithm[0].Equals("PASSWORD") && cipher.GetAlgorithm().Equals("PASSWORD"))
				{
					throw MessageFormatter.Create("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", new object[] { fileName });
				}
				try
				{
					// Strips "encrypted:" and then, when the next colon-delimited segment equals
					// the cipher's algorithm ignoring case, strips that too:
					// "encrypted:AES256PK:xyz" leaves "xyz" for decryption.
					string body = TextSlicer.Substring(text, "encrypted:".Length);
					int separator = body.IndexOf(":");
					if (separator > -1)
					{
						string prefix = TextSlicer.Slice(body, 0, separator);
						if (TextSlicer.EqualsIgnoreCase(prefix, cipher.GetAlgorithm()))
						{
							body = TextSlicer.Substring(body, separator + 1);
						}
					}
					text = cipher.Decrypt(body);
					// A wrong key typically yields garbage rather than an exception, so the
					// plaintext is checked before it is trusted.
					if (!OAuthManager.IsUnencrypted(text))
					{
						throw MessageFormatter.Create("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", new object[] { fileName });
					}
				}
				finally
				{
					cipher.Clear();
				}
			}
			else if (StringUtil.StartsWith(text, "encrypted:", true))
			{
				throw MessageFormatter.Create("CredentialsException", "Can't decrypt the {0} file correctly, please specify the valid encryption key.", new object[] { fileName });
			}
			LookupTable<string, string> settings = new LookupTable<string, string>();
			int start = 0;
			// Splits on '\r', '\n' or "\r\n". For "a=1\r\nb=2" the passes read "a=1", then the
			// empty segment between '\r' and '\n' (skipped, no "="), then "b=2" up to the end,
			// after which start passes the length and the loop stops.
			while (true)
			{
				if (start > text.Length)
				{
					break;
				}
				int end;
				int carriageReturn = text.IndexOf('\r', start);
				int lineFeed = text.IndexOf('\n', start);
				if (carriageReturn == -1)
				{
					end = lineFeed;
				}
				else if (lineFeed == -1)
				{
					end = carriageReturn;
				}
				else
				{
					end = Math.Min(carriageReturn, lineFeed);
				}
				if (end == -1)
				{
					// Stops when the text ends with a line break instead of parsing an empty
					// trailing segment.
					if (start >= text.Length)
					{
						break;
					}
					end = text.Length;
				}
				string line = TextSlicer.Slice(text, start, end).Trim();
				int equalsIndex = line.IndexOf("=");
				if (equalsIndex != -1)
				{
					string name = TextSlicer.Slice(line, 0, equalsIndex);
					string value = TextSlicer.Substring(line, equalsIndex + 1);
					settings.Set(name, value);
				}
				start = end + 1;
			}
			return settings;
		}

		/// <summary>
		/// Returns true for empty text or pure ASCII; text with any character at 128 or above
		/// passes only when it also contains "_persist_", which every serialised key carries.
		/// </summary>
		public static bool IsUnencrypted(string text)
		{
			if (StringUtil.IsNullOrEmpty(text))
			{
				return true;
			}
			bool hasNonAscii = false;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] >= 128)
				{
					hasNonAscii = true;
					break;
				}
			}
			if (hasNonAscii)
			{
				return text.IndexOf("_persist_") > -1;
			}
			return true;
		}

		/// <summary>
		/// Writes one "_persist_&lt;name&gt;=&lt;value&gt;" line per persisted key using the
		/// platform line break, skipping keys whose connection value is empty.
		/// </summary>
		private string SerializeSettings()
		{
			PathTracker builder = new PathTracker();
			string newLine = Environment.NewLine;
			ConnectionStringCursor keys = this.persistedSettings.GetKeys();
			while (keys.MoveNext())
			{
				string key = (string)keys.Current();
				if (!StringUtil.IsNullOrEmpty(this.GetSetting(key)))
				{
					builder.Append(key).Append("=").Append(this.GetSetting(key)).Append(newLine);
				}
			}
			return builder.ToString();
		}

		public void Reauthenticate()
		{
			this.Authenticate(AuthMode.Default);
		}

		/// <summary>
		/// Full token flow: filter by auth scheme, read stored tokens, validate client settings,
		/// then obtain, refresh, re-encrypt or persist tokens as needed and finally copy persisted
		/// values onto the plain keys. An empty scheme counts as "auto"; under "auto" OAuth is
		/// skipped when any credential property is set, unless EnforceOAuth is true, in which case
		/// user and password are blanked first.
		/// </summary>
		public void Authenticate(AuthMode mode)
		{
			if (mode == AuthMode.None || !this.ShouldAuthenticate())
			{
				return;
			}
			string scheme = this.connection.GetStringProperty("");
			if (StringUtil.IsNullOrEmpty(scheme))
			{
				scheme = "auto";
			}
			if (!this.IsOAuthScheme(scheme))
			{
				if (!StringUtil.EqualsIgnoreCase(scheme, "auto"))
				{
					return;
				}
				bool enforceOAuth = StringUtil.ParseBool(this.GetSetting("EnforceOAuth"), false);
				if (!enforceOAuth && this.HasAnyCredential())
				{
					return;
				}
				if (enforceOAuth)
				{
					this.connection.SetProperty("user", "");
					this.connection.SetProperty("password", "");
				}
			}
			// All token state changes below happen under the process-wide syncRoot.
			lock (OAuthManager.syncRoot)
			{
				OpenConnection store = this.connection.GetTokenStore();
				string[] algorithm = new string[1];
				LookupTable<string, string> stored = this.ReadStoredSettings(algorithm, store);
				int initiate = this.GetInitiateOAuthMode();
				// InitiateOAuth is off, so stored values pushed onto the connection by the read
				// above are left as they are and no token work happens.
				if (initiate == 0)
				{
					return;
				}
				string clientId = this.GetSetting("oauthclientid");
				string clientSecret = this.GetSetting("oauthclientsecret");
				// A flow counts as non-interactive when the grant type (from the setting or the
				// connection feature) is "password" or "client", when client credentials are
				// required, or when the scheme is "auto" with a JWT certificate set and flowType
				// is not 2.
				bool nonInteractive = StringUtil.ContainsIgnoreCase(OAuthManager.clientGrantTypes, this.GetSetting("oauthgranttype")) || StringUtil.ContainsIgnoreCase(OAuthManager.clientGrantTypes, (string)this.connection.GetSettingValue(ConnectionFeature.OAuthGrantType)) || OAuthManager.RequiresClientCredentials(this.connection) || StringUtil.EqualsIgnoreCase("auto", this.GetSetting("authscheme")) && !StringUtil.IsNullOrEmpty(this.GetSetting("oauthjwtcert")) && this.flowType != 2;
				bool skipClientValidation = this.connection.IsBoolSetting(ConnectionFeature.SkipOAuthClientValidation);
				bool preferPersisted = StringUtil.ParseBool(this.GetSetting("PreferPersistedTokens"), false);
				OAuthManager.SettingsReader reader = new OAuthManager.SettingsReader(this);
				// Flows 2 to 4 need only a client id; other flows need id and secret, unless
				// validation is skipped or the flow is non-interactive. Under "auto" with
				// credential properties defined, missing client settings end authentication
				// quietly instead of throwing.
				if (this.flowType == 2 || this.flowType == 3 || this.flowType == 4)
				{
					if (!(clientId.Length > 0 || skipClientValidation || nonInteractive))
					{
						if (this.HasCredentialProperties() && StringUtil.EqualsIgnoreCase(scheme, "auto"))
						{
							return;
						}
						throw MessageFormatter.Create("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
					}
				}
				else if (!(clientId.Length > 0 && clientSecret.Length > 0 || skipClientValidation || nonInteractive))
				{
					if (this.HasCredentialProperties() && StringUtil.EqualsIgnoreCase(scheme, "auto"))
					{
						return;
					}
					throw MessageFormatter.Create("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
				}
				// In REFRESH mode with nothing stored, the connection's own tokens are copied into
				// the persisted keys so they can be refreshed and written to the store.
				bool persistCurrent = (stored == null || stored.Count() == 0) && initiate == 2;
				if (persistCurrent)
				{
					this.ApplyTokens(reader, OAuthManager.TokenSource.Connection);
				}
				OAuthManager.TokenState state = this.GetTokenState();
				this.connection.Log(5, LogCategory.OAuth, "AuthToken is {0}, created at {1}, expired in {2} s.", new object[] { state, this.GetTokenTimestamp(), this.GetExpiresIn() });
				// Store work is needed when the token is not Valid, when current tokens must be
				// persisted, or when the stored text uses a different encryption than configured.
				if (state != OAuthManager.TokenState.Valid || persistCurrent || this.NeedsReencryption(algorithm))
				{
					// Without a store there is nothing to lock, so tokens are obtained directly
					// and copied back to the plain keys.
					if (store == null || !store.HasStore("oauth"))
					{
						if (preferPersisted)
						{
							this.ApplyTokens(reader, OAuthManager.TokenSource.Persisted);
						}
						this.AcquireToken(state, nonInteractive, false, store);
						this.ApplyTokens(reader, OAuthManager.TokenSource.Persisted);
						return;
					}
					int timeout = this.connection.GetTimeout() * 1000;
					long lockStart = Clock.Now();
					store.AcquireLock("oauth", timeout);
					long lockEnd = Clock.Now();
					this.connection.Log(4, LogCategory.OAuth, "acquireLock operation took {0} ms", new object[] { lockEnd - lockStart });
					try
					{
						// The store is read again after the lock is taken, because another holder
						// may have written new tokens while this call was waiting.
						stored = this.ReadStoredSettings(algorithm, store);
						persistCurrent = (stored == null || stored.Count() == 0) && initiate == 2;
						if (persistCurrent)
						{
							this.ApplyTokens(reader, OAuthManager.TokenSource.Connection);
						}
						// A still-valid token only needs rewriting with the current encryption, so
						// no new token is requested.
						if (state == OAuthManager.TokenState.Valid && this.NeedsReencryption(algorithm))
						{
							persistCurrent = false;
							this.WriteStoredSettings(store, false);
						}
						else
						{
							state = this.GetTokenState();
							this.connection.Log(5, LogCategory.OAuth, "AuthToken created at {0}, expired in {1}", new object[] { this.GetTokenTimestamp(), this.GetExpiresIn() });
							if (state != OAuthManager.TokenState.Valid)
							{
								if (preferPersisted)
								{
									this.ApplyTokens(reader, OAuthManager.TokenSource.Persisted);
								}
								persistCurrent = false;
								this.AcquireToken(state, nonInteractive, true, store);
							}
						}
						// Reached with a token that is still Valid, so AcquireToken requests
						// nothing and only writes the copied connection tokens to the store.
						if (persistCurrent)
						{
							this.AcquireToken(state, nonInteractive, false, store);
						}
					}
					finally
					{
						long releaseStart = Clock.Now();
						store.ReleaseLock("oauth");
						long releaseEnd = Clock.Now();
						this.connection.Log(4, LogCategory.OAuth, "releaseLock operation took {0} ms", new object[] { releaseEnd - releaseStart });
					}
				}
				if (this.forceRefresh)
				{
					this.forceRefresh = false;
				}
				this.ApplyTokens(reader, OAuthManager.TokenSource.Persisted);
			}
		}

		/// <summary>
		/// Busy-waits in 50 ms sleeps until OAuthTokenLeaseTime (default 2000) has passed on the
		/// Clock; zero or a negative value skips the wait.
		/// </summary>
		private void WaitForTokenLease()
		{
			int leaseTime = StringUtil.ParseInt(this.GetSetting("OAuthTokenLeaseTime"), 2000);
			if (leaseTime > 0)
			{
				long start = Clock.Now();
				while (Clock.Now() - start < leaseTime)
				{
					StringUtil.Sleep(OAuthManager.leaseLock, 50, true);
				}
			}
		}

		/// <summary>
		/// Chooses how to obtain a token from its state. A Missing or Unknown token with a refresh
		/// token is refreshed; a Missing one without is requested when allowed; an Expired or
		/// ExpiringSoon one is requested anew for non-interactive flows, else refreshed, else
		/// requested under GETANDREFRESH. Everything except an Unknown token with no refresh token
		/// then reaches the store write at the end.
		/// </summary>
		private void AcquireToken(OAuthManager.TokenState state, bool nonInteractive, bool waitForLease, OpenConnection store)
		{
			int initiate = this.GetInitiateOAuthMode();
			string refreshToken = this.GetRefreshToken();
			// New tokens may be requested under GETANDREFRESH, or under REFRESH only when an OAuth
			// verifier is present.
			bool canRequest = initiate == 1 || initiate == 2 && !StringUtil.IsNullOrEmpty(this.GetSetting("OAuthVerifier"));
			if ((state == OAuthManager.TokenState.Missing || state == OAuthManager.TokenState.Unknown) && refreshToken.Length > 0)
			{
				if (waitForLease && state == OAuthManager.TokenState.Unknown)
				{
					this.WaitForTokenLease();
				}
				this.RefreshOrReacquire(initiate);
			}
			else if (state == OAuthManager.TokenState.Missing && canRequest)
			{
				this.RequestNewToken(nonInteractive);
			}
			else if (state == OAuthManager.TokenState.Expired || state == OAuthManager.TokenState.ExpiringSoon)
			{
				// The lease wait applies only when the caller holds the store lock and the token
				// is merely ExpiringSoon.
				bool wait = waitForLease && state == OAuthManager.TokenState.ExpiringSoon;
				if (nonInteractive)
				{
					if (wait)
					{
						this.WaitForTokenLease();
					}
					this.RequestNewToken(true);
				}
				else if (refreshToken.Length > 0)
				{
					if (wait)
					{
						this.WaitForTokenLease();
					}
					this.RefreshOrReacquire(initiate);
				}
				else if (initiate == 1)
				{
					if (wait)
					{
						this.WaitForTokenLease();
					}
					this.RequestNewToken(false);
				}
			}
			else if (state == OAuthManager.TokenState.Unknown)
			{
				return;
			}
			this.WriteStoredSettings(store, false);
		}

		/// <summary>
		/// Under GETANDREFRESH a failed refresh is logged and followed by a full token request;
		/// under REFRESH the failure propagates.
		/// </summary>
		private void RefreshOrReacquire(int initiate)
		{
			try
			{
				this.RefreshAccessToken();
			}
			catch (Exception ex)
			{
				if (initiate == 1)
				{
					this.connection.GetRequestContext().Log(1, LogCategory.OAuth, ex);
					this.connection.Log(1, LogCategory.OAuth, "Failed refreshing access token, attempting to get a new token.", new object[0]);
					this.RequestNewToken(false);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Prefers the "_persist_" value and falls back to the plain key; GetSetting never returns
		/// null, so the length check is safe.
		/// </summary>
		private string GetPersistedOrCurrent(string persistedKey, string key)
		{
			string value = this.GetSetting(persistedKey);
			if (value.Length <= 0)
			{
				value = this.GetSetting(key);
			}
			return value;
		}

		private string GetAccessToken()
		{
			return this.GetPersistedOrCurrent("_persist_oauthaccesstoken", "oauthaccesstoken");
		}

		private string GetExpiresIn()
		{
			return this.GetPersistedOrCurrent("_persist_oauthexpiresin", "oauthexpiresin");
		}

		private string GetTokenTimestamp()
		{
			return this.GetPersistedOrCurrent("_persist_oauthtokentimestamp", "oauthtokentimestamp");
		}

		private string GetRefreshToken()
		{
			return this.GetPersistedOrCurrent("_persist_oauthrefreshtoken", "oauthrefreshtoken");
		}

		private string GetRefreshContext()
		{
			return this.GetPersistedOrCurrent("_persist_oauthrefreshcontext", "oauthrefreshcontext");
		}

		/// <summary>
		/// Maps InitiateOAuth to 0 (OFF, empty, "0", n, no, false), 1 (GETANDREFRESH, 1, y, yes,
		/// true) or 2 (REFRESH), ignoring case except for "0"; client-credential flows always give
		/// 1, and any other value throws.
		/// </summary>
		protected internal int GetInitiateOAuthMode()
		{
			string value = this.GetSetting("initiateoauth");
			if (OAuthManager.RequiresClientCredentials(this.connection))
			{
				return 1;
			}
			if (StringUtil.IsNullOrEmpty(value) || TextSlicer.EqualsIgnoreCase(value, "OFF"))
			{
				return 0;
			}
			if (TextSlicer.EqualsIgnoreCase(value, "GETANDREFRESH"))
			{
				return 1;
			}
			if (TextSlicer.EqualsIgnoreCase(value, "REFRESH"))
			{
				return 2;
			}
			if (TextSlicer.EqualsIgnoreCase(value, "1") || TextSlicer.EqualsIgnoreCase(value, "y") || TextSlicer.EqualsIgnoreCase(value, "yes") || TextSlicer.EqualsIgnoreCase(value, "true"))
			{
				return 1;
			}
			if (value.Equals("0") || TextSlicer.EqualsIgnoreCase(value, "n") || TextSlicer.EqualsIgnoreCase(value, "no") || TextSlicer.EqualsIgnoreCase(value, "false"))
			{
				return 0;
			}
			throw MessageFormatter.Create("ConnectionException", "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", new object[] { value });
		}

		private string GetVerifier()
		{
			return this.GetSetting("oauthverifier");
		}

		/// <summary>
		/// Missing properties come back as "" so callers can test Length without null checks.
		/// </summary>
		protected internal string GetSetting(string name)
		{
			string value = this.connection.GetStringProperty(name);
			return value == null ? "" : value;
		}

		private bool HasCredentialProperties()
		{
			string names = this.connection.GetStringSetting(ConnectionFeature.CredentialProperties);
			return !StringUtil.IsNullOrEmpty(names);
		}

		/// <summary>
		/// CredentialProperties is a comma-separated list of property names; the result is true
		/// only when at least one named property has a non-blank value.
		/// </summary>
		private bool HasAnyCredential()
		{
			string names = this.connection.GetStringSetting(ConnectionFeature.CredentialProperties);
			if (!StringUtil.IsNullOrEmpty(names))
			{
				string[] list = StringUtil.Split(names, true, ',');
				for (int i = 0; i < list.Length; i++)
				{
					if (this.GetSetting(list[i]).Trim().Length > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A non-interactive caller passes true so the PromptMode "noprompt" rule is not applied;
		/// otherwise "noprompt" with CheckPromptMode on (the default) refuses the request.
		/// </summary>
		private void RequestNewToken(bool allowWithoutPrompt)
		{
			bool checkPromptMode = this.connection.GetBoolSetting("CheckPromptMode", true);
			string promptMode = StringUtil.DefaultIfEmpty(this.connection.GetStringProperty("PromptMode"), "prompt");
			if (checkPromptMode && TextSlicer.EqualsIgnoreCase(promptMode, "noprompt") && !allowWithoutPrompt)
			{
				throw MessageFormatter.Create("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new object[0]);
			}
			this.FetchToken(1);
		}

		private void RefreshAccessToken()
		{
			this.FetchToken(0);
		}

		/// <summary>
		/// Operation 1 requests a new access token through GetOAuthAccessToken.rsb; operation 0
		/// refreshes through the connection's OAuth handler, or this manager when none is set.
		/// </summary>
		private void FetchToken(int operation)
		{
			// The timestamp is stamped before the request, so token age is counted from when the
			// request started.
			this.connection.SetProperty("_persist_oauthtokentimestamp", string.Concat(Clock.Now()));
			switch (operation)
			{
			case 1:
			{
				ConnectionStringDictionary parameters = new ConnectionStringDictionary();
				// A verifier selects the WEB mode and is passed along; without one the APP mode is
				// used.
				if (!StringUtil.IsNullOrEmpty(this.GetVerifier()))
				{
					parameters.Set("authmode", "WEB");
					parameters.Set("Verifier", this.GetVerifier());
				}
				else
				{
					parameters.Set("authmode", "APP");
				}
				if (!StringUtil.IsNullOrEmpty(this.GetSetting("authtoken")))
				{
					parameters.Set("AuthToken", this.GetSetting("authtoken"));
				}
				if (!StringUtil.IsNullOrEmpty(this.GetSetting("authkey")))
				{
					parameters.Set("AuthKey", this.GetSetting("authkey"));
				}
				using (ServiceClient span = Tracing.Current.StartSpan(TracingInfo.Prefix + ".oauth.getaccesstoken"))
				{
					span.Start();
					ItemList<SearchRow> rows = this.SendOAuthRequest(0, "GetOAuthAccessToken.rsb", parameters, 0, AuthMode.Default);
					if (rows.Count() > 0)
					{
						// Only the first returned row is applied; with no rows the existing tokens
						// stay as they were.
						this.ApplyTokens(new OAuthManager.ResponseTokenReader(rows.Get(0)), OAuthManager.TokenSource.Response);
					}
				}
				break;
			}
			case 0:
			{
				OAuthBase handler = this.connection.GetOAuthHandler();
				if (handler == null)
				{
					handler = this;
				}
				ConnectionStringDictionary parameters = new ConnectionStringDictionary();
				parameters.Set("oauthrefreshtoken", this.GetRefreshToken());
				parameters.Set("oauthrefreshcontext", this.GetRefreshContext());
				OAuthManager.ITokenReader reader = handler.RefreshTokens(parameters);
				this.ApplyTokens(reader, OAuthManager.TokenSource.Response);
				break;
			}
			}
		}

		/// <summary>
		/// Default refresh handler: drops the refresh context from the shared parameter object,
		/// runs RefreshOAuthAccessToken.rsb and wraps its first row, or returns null when there are
		/// no rows.
		/// </summary>
		public OAuthManager.ITokenReader RefreshTokens(IDictionary parameters)
		{
			ConnectionStringDictionary request = (ConnectionStringDictionary)parameters;
			parameters.Remove("oauthrefreshcontext");
			using (ServiceClient span = Tracing.Current.StartSpan(TracingInfo.Prefix + ".oauth.refreshaccesstoken"))
			{
				span.Start();
				ItemList<SearchRow> rows = this.SendOAuthRequest(0, "RefreshOAuthAccessToken.rsb", request, 0, AuthMode.Default);
				if (rows.Count() == 0)
				{
					return null;
				}
				return new OAuthManager.ResponseTokenReader(rows.Get(0));
			}
		}

		/// <summary>
		/// Copies token values in a direction set by source: Persisted copies "_persist_x" to "x";
		/// Connection copies "x" to "_persist_x"; Response reads "x" (with "expiresin" standing in
		/// for "oauthexpiresin") and sets both keys. Empty values never overwrite anything.
		/// </summary>
		private void ApplyTokens(OAuthManager.ITokenReader reader, OAuthManager.TokenSource source)
		{
			ConnectionStringCursor keys = this.persistedSettings.GetKeys();
			while (keys.MoveNext())
			{
				string persistedKey = (string)keys.Current();
				string key = this.persistedSettings.Get(persistedKey);
				string readKey;
				string targetKey;
				if (source == OAuthManager.TokenSource.Persisted)
				{
					readKey = persistedKey;
					targetKey = key;
				}
				else
				{
					if (source == OAuthManager.TokenSource.Response && TextSlicer.EqualsIgnoreCase(key, "oauthexpiresin"))
					{
						readKey = "expiresin";
					}
					else
					{
						readKey = key;
					}
					targetKey = persistedKey;
				}
				string value = reader.GetValue(readKey);
				if (!StringUtil.IsNullOrEmpty(value))
				{
					this.connection.SetParameter(targetKey, value);
					if (source == OAuthManager.TokenSource.Response)
					{
						this.connection.SetParameter(key, value);
					}
				}
			}
		}

		/// <summary>
		/// An empty access token or a pending forced refresh both count as Missing; otherwise
		/// expiry and timestamp decide.
		/// </summary>
		private OAuthManager.TokenState GetTokenState()
		{
			if (this.GetAccessToken().Length <= 0)
			{
				return OAuthManager.TokenState.Missing;
			}
			if (this.forceRefresh)
			{
				return OAuthManager.TokenState.Missing;
			}
			string expiresIn = this.GetExpiresIn();
			string timestamp = this.GetTokenTimestamp();
			return OAuthManager.ComputeTokenState(expiresIn, timestamp);
		}

		/// <summary>
		/// Lifetime is expiresIn seconds times 1000, compared with Clock ages in milliseconds. For
		/// 3600 s the lifetime is 3,600,000; with ratio 0.9 and margin 10000 an age of 3,300,000
		/// exceeds 3,240,000 and is below 3,602,000, so ExpiringSoon; an age of 3,700,000 gives
		/// Expired. An expiresIn of -1 never expires, and empty values give Unknown.
		/// </summary>
		public static OAuthManager.TokenState ComputeTokenState(string expiresIn, string timestamp)
		{
			if (!(expiresIn.Length > 0 && timestamp.Length > 0))
			{
				return OAuthManager.TokenState.Unknown;
			}
			long expiresInSeconds = long.Parse(expiresIn);
			if (expiresInSeconds == -1L)
			{
				return OAuthManager.TokenState.Valid;
			}
			long created = long.Parse(timestamp);
			long now = Clock.Now();
			long age = now - created;
			long lifetime = expiresInSeconds * 1000L;
			double ratio = 0.9;
			// Ratio and margin may be overridden by provider properties; a value that fails to
			// parse keeps the default.
			string ratioSetting = ProviderBootstrap.Properties.GetValue(ConnectionFeature.TokenRefreshRatio);
			if (!StringUtil.IsNullOrEmpty(ratioSetting))
			{
				try
				{
					ratio = StringUtil.ParseDouble(ratioSetting, ratio);
				}
				catch (Exception)
				{
				}
			}
			int margin = 10000;
			string marginSetting = ProviderBootstrap.Properties.GetValue(ConnectionFeature.TokenRefreshMargin);
			if (!StringUtil.IsNullOrEmpty(marginSetting))
			{
				try
				{
					margin = StringUtil.ParseInt(marginSetting, margin);
				}
				catch (Exception)
				{
				}
			}
			if (age > lifetime * ratio || lifetime - age < margin)
			{
				if (age < lifetime + 2000L)
				{
					return OAuthManager.TokenState.ExpiringSoon;
				}
				return OAuthManager.TokenState.Expired;
			}
			return OAuthManager.TokenState.Valid;
		}

		/// <summary>
		/// Runs a request script with the given parameters through the lazily created handler,
		/// throws the first script error if any and otherwise returns the collected rows.
		/// </summary>
		protected internal ItemList<SearchRow> SendOAuthRequest(int operation, object script, ConnectionStringDictionary parameters, int flags, AuthMode mode)
		{
			RequestOptions options = new RequestOptions();
			ScriptRequest request = new ScriptRequest(null, null, null, operation, script, flags, mode, parameters);
			AuthRequestHandler handler = this.GetRequestHandler();
			ConfigSource context = handler.CreateContext(request, options);
			ResultCollector collector = new ScriptResultCollector(handler, context, script, parameters);
			ScriptExecutor executor = new ScriptExecutor(this.connection, collector);
			executor.Execute();
			ItemList<ScriptError> errors = executor.GetErrors();
			if (errors.Count() > 0)
			{
				throw errors.Get(0);
			}
			return collector.GetRows();
		}

		protected internal void RequestForcedRefresh()
		{
			this.forceRefresh = true;
		}

		/// <summary>
		/// Created once per manager; the manager passes itself as the warning node only when it
		/// also implements WarningNode.
		/// </summary>
		private AuthRequestHandler GetRequestHandler()
		{
			if (this.requestHandler == null)
			{
				WarningNode node = null;
				if ((object)this is WarningNode)
				{
					node = (WarningNode)(object)this;
				}
				this.requestHandler = new AuthRequestHandler(this.connection, node);
			}
			return this.requestHandler;
		}

		/// <summary>
		/// True when the scheme is in the built-in client-credential list, the grant type is
		/// "password" or "client", or a DataConnection lists the scheme in its
		/// ClientCredentialSchemes feature.
		/// </summary>
		public static bool RequiresClientCredentials(Connection settings)
		{
			string scheme = settings.GetStringProperty("");
			string grantType = (string)settings.GetSettingValue(ConnectionFeature.OAuthGrantType);
			if (StringUtil.ContainsIgnoreCase(OAuthManager.clientCredentialSchemes, scheme) || StringUtil.ContainsIgnoreCase(OAuthManager.clientGrantTypes, grantType))
			{
				return true;
			}
			string[] schemes = null;
			if (settings is DataConnection)
			{
				schemes = ((DataConnection)settings).GetStringArraySettingOrDefault(ConnectionFeature.ClientCredentialSchemes, null);
			}
			if (schemes == null)
			{
				return false;
			}
			return StringUtil.ContainsIgnoreCase(schemes, scheme);
		}

		/// <summary>
		/// Without a key every request falls back to a PASSWORD cipher with the default key,
		/// whatever algorithm was asked for; ParseSettings relies on this to detect a missing key.
		/// </summary>
		public static Cipher CreateCipher(string algorithm, string encryptKey)
		{
			if (!StringUtil.IsNullOrEmpty(encryptKey))
			{
				return Cipher.Create(algorithm, encryptKey);
			}
			return Cipher.Create("PASSWORD", StringUtil.ToText(Cipher.DefaultKey));
		}

		/// <summary>
		/// With an encryption key, stored text must use AES256PKNEW or AES256PK; without one it
		/// must use PASSWORD when encryption is on and have no detected algorithm when it is off.
		/// Any mismatch means the store should be rewritten.
		/// </summary>
		private bool NeedsReencryption(string[] algorithm)
		{
			bool hasKey = !StringUtil.IsNullOrEmpty(this.GetSetting("OAuthEncryptKey"));
			if (hasKey)
			{
				bool keyed = StringUtil.EqualsIgnoreCase(algorithm[0], "AES256PKNEW") || StringUtil.EqualsIgnoreCase(algorithm[0], "AES256PK");
				return !keyed;
			}
			string expected;
			if (this.encryptOAuthSettings)
			{
				expected = "PASSWORD";
			}
			else
			{
				expected = null;
			}
			return !StringUtil.EqualsIgnoreCase(expected, algorithm[0]);
		}

		private bool IsOAuthScheme(string scheme)
		{
			if (StringUtil.ContainsIgnoreCase(OAuthManager.oauthSchemes, scheme))
			{
				return true;
			}
			if (this.additionalOAuthSchemes == null)
			{
				return false;
			}
			return StringUtil.ContainsIgnoreCase(this.additionalOAuthSchemes, scheme);
		}

		/// <summary>
		/// Initialises all the static tables and monitors before any instance is created.
		/// </summary>
		static OAuthManager()
		{
			OAuthManager.leaseLock = new object();
			OAuthManager.encryptedPrefixes = new string[]
			{
				"encrypted:AES256:",
				"AES256",
				"encrypted:AES256PK:",
				"AES256PK",
				"encrypted:AES256PKNEW:",
				"AES256PKNEW",
				"encrypted:PASSWORD:",
				"PASSWORD"
			};
			OAuthManager.syncRoot = new object();
			OAuthManager.oauthSchemes = new string[]
			{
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
			OAuthManager.clientCredentialSchemes = new string[]
			{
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
			OAuthManager.clientGrantTypes = new string[]
			{
				"password",
				"client"
			};
		}

		/// <summary>
		/// Reads token values from the connection's current properties, as used for the Connection
		/// and Persisted copies.
		/// </summary>
		public sealed class SettingsReader : OAuthManager.ITokenReader
		{
			private OAuthManager owner;

			public SettingsReader(OAuthManager owner)
			{
				this.owner = owner;
			}

			public string GetValue(string name)
			{
				return this.owner.GetSetting(name);
			}
		}

		/// <summary>
		/// Reads token values from the columns of a result row returned by a token script.
		/// </summary>
		public sealed class ResponseTokenReader : OAuthManager.ITokenReader
		{
			private SearchRow row;

			public ResponseTokenReader(SearchRow row)
			{
				this.row = row;
			}

			public string GetValue(string name)
			{
				return this.row.GetString(name);
			}
		}

		/// <summary>
		/// Reads token values from a dictionary; any stored value must be a string or the cast
		/// throws.
		/// </summary>
		public sealed class DictionaryTokenReader : OAuthManager.ITokenReader
		{
			private IDictionary values;

			public DictionaryTokenReader(IDictionary values)
			{
				this.values = values;
			}

			public string GetValue(string name)
			{
				return (string)this.values[name];
			}
		}

		/// <summary>
		/// Single lookup that lets ApplyTokens copy tokens from connection properties, script rows
		/// or dictionaries the same way.
		/// </summary>
		public interface ITokenReader
		{
			string GetValue(string name);
		}
	}
}
