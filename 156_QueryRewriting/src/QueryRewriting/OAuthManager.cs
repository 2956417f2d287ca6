/*
 * Manages OAuth token state for a connection: it decides whether authentication should run, loads
 * and decrypts persisted token settings from the connection's credential store, refreshes or
 * re-acquires tokens that are missing or near expiry, and writes the result back. Settings move
 * between three forms: plain names, "_persist_" copies held as connection properties, and an
 * optionally encrypted name=value block stored under the store's "oauth" entry.
 * AuthenticateWithMode drives the flow under the static lockForInitAccess. It reads the block with
 * ReadPersistedSettings, judges the token with Prop_TokenExpirationStatus, updates it through
 * UpdateToken and SendOAuthRequest, and finishes with ApplyValues in Restore mode. Around an
 * update, the "oauth" entry's number is set to a lease time and the entry is removed in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal partial class OAuthManager : IConnectionFactory
	{
		/// <summary>
		/// Delegate interface for user credential
		/// </summary>
		public interface IValueSource
		{
			/// <summary>
			/// Get value by name.
			/// </summary>
			/// <returns>value of the value name</returns>
			string GetValue(string name);
		}
		/// <summary>
		/// A helper class to implement IValueSource that uses the settings of the owning manager as its data
		/// </summary>
		public sealed class ManagerValueSource : IValueSource
		{
			private OAuthManager owner = null;

			/// <summary>
			/// Initializes a new instance using the owning manager
			/// </summary>
			/// <param name="props"></param>
			public ManagerValueSource(OAuthManager props)
			{
				owner = props;
			}

			/// <summary>
			/// Implements prototype from IValueSource
			/// </summary>
			public string GetValue(string name)
			{
				// Settings are looked up through the owning manager's GetSetting, so an unset
				// setting comes back as an empty string rather than null.
				string val = owner.GetSetting(name);
				return val;
			}
		}

		/// <summary>
		/// A helper class to implement IValueSource that uses a result row as its data
		/// </summary>
		public sealed class ResponseValueSource : IValueSource
		{
			/// <summary>
			/// Values are read from the single result row given here, which AuthenticateWithMode's
			/// helpers take as the first row of a token script's result.
			/// </summary>
			public ResponseValueSource(ResultRow p)
			{
				row = p;
			}

			private ResultRow row = null;

			/// <summary>
			/// Implements prototype from IValueSource
			/// </summary>
			public string GetValue(string name)
			{
				string val = row.Br(name);
				return val;
			}
		}

		/// <summary>
		/// A helper class to implement IValueSource that uses the System.Collections.IDictionary as its data
		/// </summary>
		public sealed class DictionaryValueSource : IValueSource
		{
			/// <summary>
			/// Initializes a new instance using a hashtable
			/// </summary>
			/// <param name="props"></param>
			public DictionaryValueSource(System.Collections.IDictionary props)
			{
				values = props;
			}

			private System.Collections.IDictionary values = null;

			/// <summary>
			/// Implements prototype from IValueSource
			/// </summary>
			public string GetValue(string name)
			{
				// The indexer result is cast to string, so a stored value of another type throws
				// InvalidCastException here.
				string val = (string)values[name];
				return val;
			}
		}

		/// <summary>
		/// Static object passed to StringUtil2.p by SleepTillLeaseTimeOutIfConfigured on each pass
		/// of its wait loop.
		/// </summary>
		private static object sleepLock = new object();

		/// <summary>
		/// Pairs of a stored-text prefix and the encryption family name it stands for.
		/// DecryptOAuthData steps by two, so only even entries are matched against text and each
		/// odd entry is the family passed to CreateCipher. The AES256 prefix ends in a colon, so it
		/// does not also match text starting with the AES256PK prefixes.
		/// </summary>
		public static string[] EncryptedPrefixes = {"encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK",
		"encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD"};

		/// <summary>
		/// Static, so every manager in the process runs refreshes and authentication through this
		/// one lock; coordination beyond the process relies on the "oauth" lease entry instead.
		/// </summary>
		private static object lockForInitAccess = new object();

		/// <summary>
		/// Schemes accepted by IsAllowedAuthScheme without any consumer list; "auto" is not among
		/// them, so it takes the auto branch in AuthenticateWithMode.
		/// </summary>
		private static readonly string[] KnownOAuthSchemes = {"azuread", "azureadpkce", "awsazuread", "azuremsi", "azurepassword",
		"oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthpkce", "oauthsaml1", "oauthsaml2",
		"externalauth", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "azureserviceprincipalcert", "AzureADOpenID",
		"sharepointoauth", "genericoauth", "genericoauthclient", "gcpserviceaccount", "sapbtp", "keycloak", "aksworkloadi",
		"awsdatazoneidc", "pingoneoidc", "pingfederateclient"};

		/// <summary>
		/// Schemes that IsNonInteractive treats as needing no sign-in; a match makes
		/// ParseInitiateMode return 1 whatever InitiateOAuth says.
		/// </summary>
		private static readonly string[] NonInteractiveSchemes = {"azuremsi", "azurepassword", "azureserviceprincipal",
		"azureserviceprincipalcert", "gcpinstanceaccount", "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2",
		"gcpserviceaccount", "aksworkloadi", "pingfederateclient"};

		/// <summary>
		/// Grant type or scope values that let authentication proceed without a client id;
		/// IsNonInteractive also checks the scope against this list.
		/// </summary>
		private static readonly string[] FALLBACK_TO_OAUTH_CLIENT_ID = {"password", "client"};

		protected internal Connection Connection = null;
		/// <summary>
		/// Script repository created lazily by Prop_GetControlDevice and reused for every later
		/// token request.
		/// </summary>
		private ScriptRepository _oauthTalker = null;
		/// <summary>
		/// Set to 1 in the constructor; AuthenticateWithMode's checks for 2, 3 and 4 choose which
		/// client id and secret rule applies.
		/// </summary>
		private int clientType;
		/// <summary>
		/// Each "_persist_" name paired with its plain setting name, filled by
		/// PopulatePersistedKeys and walked by ApplyValues, GetPersistData and RunLockedRefresh.
		/// </summary>
		protected internal PropertyDictionary<string, string> PersistedValues;

		/// <summary>
		/// Together with formTokenStoreException, decides whether store read and write failures are
		/// thrown after being logged; if either is false they are only logged.
		/// </summary>
		private bool notifyExceptionIfFileNotAccessible = true;
		private bool formTokenStoreException = true;
		private string[] allowedOAuthGrantTypes = null;
		protected internal bool CheckInProgress = false;
		protected internal bool EncryptSettings = true;
		/// <summary>
		/// When set by MarkRefreshPending, Prop_TokenExpirationStatus reports Missing so the next
		/// pass renews even a token that has not expired.
		/// </summary>
		protected internal bool refreshPending = false;

		/// <summary>
		/// Fills the map with the two timing keys and every connector property whose metadata row
		/// flags it. Column 0 of each row supplies the property name and column 13 the flag
		/// compared with "true".
		/// </summary>
		private static void PopulatePersistedKeys(PropertyDictionary<string, string> values)
		{
			values.W("_persist_oauthexpiresin", "oauthexpiresin");
			values.W("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			RowReader connectorProperties = DriverMetadata.FindConnector("ado");
			while (connectorProperties.MoveNext())
			{
				string name = StringUtil2.Ct(connectorProperties.GetValue(0));
				string persisted = connectorProperties.GetValue(13);
				if (StringUtil2.uQ(persisted, "true"))
				{
					values.W("_persist_" + name, name);
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="source"></param>
		public OAuthManager(IConnectionHost source)
		{
			// Connection comes either directly or from the ConnectionBase's ye(); the option reads
			// below dereference it, so the source has to be one of those two kinds.
			if (source is Connection)
			{
				this.Connection = (Connection)source;
			}
			else if (source is ConnectionBase)
			{
				this.Connection = ((ConnectionBase)source).ye();
			}
			clientType = 1;
			PersistedValues = new PropertyDictionary<string, string>();
			PopulatePersistedKeys(PersistedValues);
			this.EncryptSettings = this.Connection.GetSettingBool("EncryptOAuthSettings", true);
			// Whether store failures throw falls back to the IGNORE_EXCEPTION_DETAILS option when
			// ThrowsTokenStoreException is not set.
			this.formTokenStoreException = this.Connection.GetSettingBool("ThrowsTokenStoreException", this.Connection.GetBoolOption(OptionKey.IGNORE_EXCEPTION_DETAILS));
			// A null list means only KnownOAuthSchemes pass IsAllowedAuthScheme.
			this.allowedOAuthGrantTypes = this.Connection.GetStringArrayOptionOr(OptionKey.ALLOWED_OAUTH_GRANT_TYPES, null);
		}

		/// <summary>
		/// AuthenticateNow runs AuthenticateWithMode in Default mode, which checks
		/// ShouldAuthenticate a second time before doing any work.
		/// </summary>
		public void EnsureAuthenticated()
		{
			if (this.ShouldAuthenticate())
			{
				this.AuthenticateNow();
			}
		}

		/// <summary>
		/// Wipes the stored token block. Under the static lock and the "oauth" lease, every
		/// persisted key becomes an empty connection property, and the now-empty block is written
		/// with writeEmpty true so it replaces what the store held. Nothing happens when there is
		/// no store or it has no "oauth" entry.
		/// </summary>
		public void RunLockedRefresh()
		{
			lock (lockForInitAccess)
			{
				IStringReader registryConnection = this.Connection.GetCredentials();
				if (registryConnection != null && registryConnection.Contains("oauth"))
				{
					// Lease length is the connection timeout times 1000; a timeout of zero or less
					// gives int.MaxValue instead.
					int leaseTime = this.Connection.GetTimeout() * 1000;
					if (leaseTime <= 0)
					{
						leaseTime = int.MaxValue;
					}

					try
					{
						// The two readings around SetNumber feed the acquireLock duration log.
						long t1 = ArrayCopier.E();
						registryConnection.SetNumber("oauth", leaseTime);
						long t2 = ArrayCopier.E();
						this.Connection.LogMessage(4, LogCategory.AuthMessage, "acquireLock operation took {0} ms", t2 - t1);

						// Clearing every persisted key means GetPersistData finds no values, so
						// the block written next carries no tokens.
						Cursor names = this.PersistedValues.G();
						while (names.xi())
						{
							string keyObj = (string)names.xC();
							this.Connection.SetConnectionProperty(keyObj, "");
						}
						WritePersistedSettings(registryConnection, true);
					}
					finally
					{
						long t1 = ArrayCopier.E();
						// Removing the entry in finally ends the lease even when clearing or
						// writing throws.
						registryConnection.Remove("oauth");
						long t2 = ArrayCopier.E();
						this.Connection.LogMessage(4, LogCategory.AuthMessage, "releaseLock operation took {0} ms", t2 - t1);
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when INITIATE_OAUTH is "*" or "Always" and the initiate mode is not 0.
		/// With "*", the GetOAuthAccessToken.rsb script must also resolve; "Always" skips that
		/// check. For example, "*" with mode 2 and no script gives false.
		/// </summary>
		protected internal bool ShouldAuthenticate()
		{
			if (this.CheckInProgress) // prevent self recursion
			{
				return false;
			}

			try
			{
				this.CheckInProgress = true;
				string initiateOAuth = this.Connection.GetStringOption(OptionKey.INITIATE_OAUTH);
				if (!"*".Equals(initiateOAuth) && !"Always".Equals(initiateOAuth))
				{
					return false;
				}
				int authMode = this.GetInitiateMode();
				bool authorizationCode = false;
				if (authMode == 0)
				{
					authorizationCode = false;
				}
				else
				{
					authorizationCode = true;
				}

				if (authorizationCode && !"Always".Equals(initiateOAuth))
				{
					ObjectInfo expirCred = this.Prop_GetControlDevice().ResolveFile("GetOAuthAccessToken.rsb");
					if (expirCred == null)
					{
						authorizationCode = false;
					}
				}

				return authorizationCode;
			}
			finally
			{
				// Reset in finally so an exception from the option reads cannot leave later checks
				// returning false for good.
				this.CheckInProgress = false;
			}
		}

		/// <summary>
		/// Reads the stored block, decrypts it into a map, copies every entry onto the connection
		/// as a property, and returns the map. DecryptOAuthData sets encryptionType[0] to the
		/// matched family and leaves it unset for plain text. Returns null when there is no store,
		/// no "oauth" entry, or nothing was read.
		/// </summary>
		private PropertyDictionary<string, string> ReadPersistedSettings(string[] encryptionType, IStringReader registryConnection)
		{
			// via the registry connection
			string oauthSettings = null;
			if (registryConnection != null && registryConnection.Contains("oauth"))
			{
				try
				{
					long t1 = ArrayCopier.E();
					oauthSettings = registryConnection.ReadValue("oauth");
					long t2 = ArrayCopier.E();
					this.Connection.LogMessage(4, LogCategory.AuthMessage, "readToken operation took {0} ms", t2 - t1);
				}
				catch (Exception e)
				{
					this.Connection.LogMessage(2, LogCategory.AuthMessage, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil2.xq(e));
					// When the failure is not thrown, oauthSettings stays null and the method
					// returns null, so the caller carries on as if nothing were stored.
					if (notifyExceptionIfFileNotAccessible && formTokenStoreException)
					{
						throw SqlExceptionFactory.WrapException(ErrorCode.Authentication, e, "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil2.xq(e));

					}
				}
				if (!StringUtil2.CZ(oauthSettings))
				{
					// decrypt
					string key = this.GetSetting("OAuthEncryptKey");
					// read the encrypt info from oauthSettings and get decrypted value
					PropertyDictionary<string, string> credProps = LoadOAuthSettings(oauthSettings, key, encryptionType);
					Cursor names = credProps.G();
					while (names.xi())
					{
						string keyObj = (string)names.xC();
						this.Connection.SetConnectionProperty(keyObj, (object)credProps.Y(keyObj));
					}
					return credProps;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Serializes the persisted settings with GetPersistData and stores them under "oauth". The
		/// block goes through a cipher when EncryptSettings is on or an OAuthEncryptKey is set.
		/// With writeEmpty false, an empty result leaves the stored value untouched.
		/// </summary>
		private void WritePersistedSettings(IStringReader registryConnection, bool writeEmpty)
		{
			if (registryConnection != null)
			{
				String key = this.GetSetting("OAuthEncryptKey");

				// no encryption is also possible
				Cipher encryptionAES = null;

				if (this.EncryptSettings || !StringUtil2.CZ(key))
				{
					// With no key, CreateCipher falls back to the PASSWORD family and its default
					// key, so EncryptSettings alone still produces encrypted output.
					encryptionAES = CreateCipher("AES256PKNEW", key);
				}


				String data = GetPersistData();

				if (encryptionAES != null)
				{
					try
					{
						// The cipher's rz() value sits between "encrypted:" and the payload so
						// DecryptOAuthData can match the prefix and strip that segment on read;
						// sj() runs in finally even if Cg throws.
						data = "encrypted:" + encryptionAES.rz() + ":" + encryptionAES.Cg(data);
					}
					finally
					{
						encryptionAES.sj();
					}
				}

				try
				{
					// Encrypted output always starts with "encrypted:", so the length test can
					// skip the write only for an empty unencrypted block.
					if (data.Length > 0 || writeEmpty)
					{
						long t1 = ArrayCopier.E();
						registryConnection.SetValue("oauth", data);
						long t2 = ArrayCopier.E();
						this.Connection.LogMessage(4, LogCategory.AuthMessage, "writeToken operation took {0} ms", t2 - t1);

					}
				}
				catch (Exception e)
				{
					this.Connection.LogMessage(2, LogCategory.AuthMessage, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil2.xq(e));
					if (notifyExceptionIfFileNotAccessible && formTokenStoreException)
					{
						throw SqlExceptionFactory.WrapException(ErrorCode.Authentication, e, "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil2.xq(e));
					}
				}
			} // registry connection
		}

		/// <summary>
		/// Decrypts OAuth setting using a private key and returns the name value properties.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static PropertyDictionary<string, string> LoadOAuthSettings(string text, string key, string[] encryptionType)
		{
			// fileType only changes the name shown in decryption error messages.
			PropertyDictionary<string, string> result = DecryptOAuthData(text, key, encryptionType, "OAuthSettings");
			return result;
		}

		/// <summary>
		/// Decrypts Credential setting using a private key and returns the name value properties.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static PropertyDictionary<string, string> LoadCredentials(string text, string key, string[] encryptionType)
		{
			PropertyDictionary<string, string> result = DecryptOAuthData(text, key, encryptionType, "Credentials");
			return result;
		}

		/** @param encryptionType as out parameter */
		private static PropertyDictionary<string, string> DecryptOAuthData(string text, string key, string[] encryptionType, string fileType)
		{
			// Picks a cipher from the first matching prefix, decrypts, checks the result and then
			// parses name=value lines. Text without a known prefix is parsed as plain text unless
			// it still starts with "encrypted:", which throws. encryptionType must have at least
			// one element; element 0 receives the matched family.
			Cipher encryptionHelper = null;

			for (int i = 0; i < EncryptedPrefixes.Length; i += 2)
			{
				if (text.StartsWith(EncryptedPrefixes[i]))
				{
					encryptionType[0] = EncryptedPrefixes[i + 1];

					// PASSWORD-prefixed data is decrypted with the default key, ignoring any
					// OAuthEncryptKey.
					if (encryptionType[0].Equals("PASSWORD"))
					{
						// use default key
						encryptionHelper = CreateCipher(EncryptedPrefixes[i+1], null);
					}
					else
					{
						encryptionHelper = CreateCipher(EncryptedPrefixes[i+1], key);
					}

					break;
				}
			}

			if (encryptionHelper != null)
			{
				// A keyed family whose cipher came back as PASSWORD means the key failed
				// CreateCipher's check and the default key was used instead, so the call fails
				// before trying to decrypt.
				if (!encryptionType[0].Equals("PASSWORD") && encryptionHelper.rz().Equals("PASSWORD"))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.Authentication, "Can't decrypt the {0} file correctly, please specify the valid encryption key.", fileType);

				}
				try
				{
					// After "encrypted:" is cut, the segment before the first colon is dropped
					// only when it matches the cipher's rz() value; otherwise the whole remainder
					// goes to CQ.
					String data = text.Substring("encrypted:".Length);

					// AES256PKNEW and PASSWORD encryption adds the encryption type and seperator to the data
					int encryptionTypeSeperator = data.IndexOf(":", StringComparison.InvariantCulture);

					if (encryptionTypeSeperator > -1)
					{
						String encryption = StringHelper.Y(data, 0, encryptionTypeSeperator);

						if (StringHelper.F(encryption, encryptionHelper.rz()))
						{
							data = StringHelper.N(data, encryptionTypeSeperator + 1);
						}
					}

					text = encryptionHelper.CQ(data);

					// A wrong key usually yields characters that fail IsUnencrypted, so a garbage
					// result becomes an authentication error instead of bad settings.
					if (!IsUnencrypted(text))
					{
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.Authentication, "Can't decrypt the {0} file correctly, please specify the valid encryption key.", fileType);

					}

				}
				finally
				{
					encryptionHelper.sj();
				}
			}
			else if (StringUtil2.UU(text, "encrypted:", true))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.Authentication, "Can't decrypt the {0} file correctly, please specify the valid encryption key.", fileType);

			}
			PropertyDictionary<string, string> prop = new PropertyDictionary<string, string>();

			// Lines end at '\r' or '\n', whichever comes first, and text after the last break
			// forms a final line. For "a=1\r\nb=2", the first pass ends at 3. The next starts at 4
			// and ends at the '\n' there, giving an empty span with no '='. The last takes from 5
			// to the text's length 8.
			int position = 0;
			int nextNewLine = 0;
			while (position <= text.Length)
			{
				int newLine = text.IndexOf('\r', position);
				int newLineN = text.IndexOf('\n', position);
				if (newLine == -1)
				{
					nextNewLine = newLineN;
				}
				else if (newLineN == -1)
				{
					nextNewLine = newLine;
				}
				else
				{
					nextNewLine = System.Math.Min(newLine, newLineN);
				}
				if (nextNewLine == -1)
				{
					if (position < text.Length)
					{
						nextNewLine = text.Length;
					}
					else
					{
						break;
					}
				}
				string line = StringHelper.Y(text, position, nextNewLine).Trim();
				// Only the first '=' splits, so a value may itself contain '='; lines without '='
				// are dropped.
				int sizator = line.IndexOf("=");
				if (sizator != -1)
				{
					String name = StringHelper.Y(line, 0, sizator);
					String value = StringHelper.N(line, sizator + 1);
					prop.W(name, value);
				}
				position = nextNewLine + 1;
			}
			return prop;
		}

		public static bool IsUnencrypted(string text)
		{
			if (StringUtil2.CZ(text))
			{
				return true;
			}
			// no need to check line feeds as they are valid single byte chaatcter
			bool nonSingleByteCharacterFound = false;
			for (int i = 0; i < text.Length; ++i)
			{
				if (text[i] >= 128)
				{
					nonSingleByteCharacterFound = true;
					break;
				}
			}
			if (nonSingleByteCharacterFound)
			{
				return text.IndexOf("_persist_") > -1;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Builds the persisted values as name=value lines.
		/// </summary>
		private string GetPersistData()
		{
			// Each persisted key whose current setting passes the non-empty check yields key=value
			// plus Environment.NewLine, which DecryptOAuthData's '\r'/'\n' split reads back; keys
			// with empty values are left out entirely.
			TextBuilder sb = new TextBuilder();
			string lineSeparator = System.Environment.NewLine;

			Cursor names = this.PersistedValues.G();
			while (names.xi())
			{
				string key = (string)names.xC();
				if (!StringUtil2.CZ(this.GetSetting(key)))
				{
					sb.Md(key).Md("=").Md(this.GetSetting(key)).Md(lineSeparator);
				}
			}
			return sb.ToString();
		}

		public void AuthenticateNow()
		{
			this.AuthenticateWithMode(ActionKind.Default);
		}


		/// <summary>
		/// Force skips ShouldAuthenticate; otherwise nothing happens unless it returns true. After
		/// the scheme checks, the rest runs under the static lock. It reads the store and returns
		/// at mode 0, then requires client credentials when no command builder exists. It seeds
		/// persisted keys in REFRESH mode when the store is empty, renews an unusable token
		/// directly or under the "oauth" lease, and finally restores persisted values onto the
		/// plain settings.
		/// </summary>
		public void AuthenticateWithMode(ActionKind others)
		{
			if (others == ActionKind.Force || this.ShouldAuthenticate())
			{
				string oauthVerifyMethod = this.Connection.GetSettingString("");
				// An empty scheme is treated as "auto".
				if (StringUtil2.CZ(oauthVerifyMethod))
				{
					oauthVerifyMethod = "auto";
				}

				// Unlisted schemes stop here except "auto", which goes on to OAuth unless prompted
				// credentials are already supplied and EnforceOAuth is off.
				if (!this.IsAllowedAuthScheme(oauthVerifyMethod))
				{
					if (StringUtil2.uQ(oauthVerifyMethod, "auto"))
					{
						bool enforceOAuth = StringUtil2.uD(this.GetSetting("EnforceOAuth"), false);
						if (!enforceOAuth && this.HasPromptedCredentials())
						{
							return;
						}

						if (enforceOAuth)
						{
							// if enforceOAuth = true, clear the credential value to establish OAuth.
							this.Connection.ApplyModifySetting("user", "");
							this.Connection.ApplyModifySetting("password", "");
						}
					}
					else
					{
						return;
					}
				}

				lock (lockForInitAccess)
				{
					IStringReader registryConnection = this.Connection.GetCredentials();
					IConnectionFactory oauthTalker = this.Connection.GetCommandBuilder();

					// Single-element array used as an out slot for the family matched by
					// DecryptOAuthData, later compared by EncryptionChanged.
					string[] encryptionType = new string[1];
					PropertyDictionary<string, string> oauthSettings = this.ReadPersistedSettings(encryptionType, registryConnection);
					int oAuthClientMode = this.GetInitiateMode();

					if (oAuthClientMode == 0)
					{
						return;
					}

					String oauthClientId = this.GetSetting("oauthclientid");
					String oauthClientSecret = this.GetSetting("oauthclientsecret");

					// True when the grant type or scope is in the fallback list, when the scheme
					// is non-interactive or ExternalAuth, or when the "auto" scheme has a JWT
					// certificate set and clientType is not 2. It relaxes the client id rule below
					// and is passed to UpdateToken as its openIdConnect flag.
					bool UseOAuthClientIdFallback = StringUtil2.uo(FALLBACK_TO_OAUTH_CLIENT_ID, this.GetSetting("oauthgranttype")) ||
						StringUtil2.uo(FALLBACK_TO_OAUTH_CLIENT_ID, (string)this.Connection.GetOption(OptionKey.SCOPE)) ||
						IsNonInteractive(this.Connection) ||
						StringUtil2.uQ(oauthVerifyMethod, "ExternalAuth") ||
						(StringUtil2.uQ("auto", this.GetSetting("authscheme")) && !StringUtil2.CZ(this.GetSetting("oauthjwtcert")) && this.clientType != 2);

					bool oidc = this.Connection.GetBoolOption(OptionKey.OIDC);
					bool preferPersistedTokens = StringUtil2.uD(this.GetSetting("PreferPersistedTokens"), false);

					ManagerValueSource reader = new ManagerValueSource(this);


					// Without a command builder the manager requests tokens itself, so it needs
					// client credentials unless a fallback applies. Missing credentials return
					// quietly only for "auto" with credential prompting configured; otherwise they
					// throw.
					if (oauthTalker == null)
					{
						if (this.clientType == 2 || this.clientType == 4 || this.clientType == 3)
						{
							// For client types 2, 3 and 4 a client id alone is enough.
							bool useClientIdFallback = oauthClientId.Length > 0 || oidc ? true : UseOAuthClientIdFallback;
							if (!useClientIdFallback)
							{
								bool promptingAllowed = this.Prop_PromptingCredentialsNotProvider();
								if (promptingAllowed && StringUtil2.uQ(oauthVerifyMethod, "auto"))
								{
									return;
								}

								throw SqlExceptionFactory.CreateExceptionWithSeverity(ErrorCode.Authentication, 196611, "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");

							}
						}
						else
						{
							bool isAwsDataZone = StringUtil2.uQ(oauthVerifyMethod, "awsdatazoneidc");
							// Other client types need both id and secret, or OIDC, the fallback
							// flag, or the scheme tested by isAwsDataZone; && binds before ||, so
							// the test reads (id and secret) or OIDC or fallback.
							bool useClientIdFallback = oauthClientId.Length > 0 && oauthClientSecret.Length > 0 || (oidc || UseOAuthClientIdFallback) ? true : isAwsDataZone;
							if (!useClientIdFallback)
							{
								bool promptingAllowed = this.Prop_PromptingCredentialsNotProvider();
								if (promptingAllowed && StringUtil2.uQ(oauthVerifyMethod, "auto"))
								{
									return;
								}

								throw SqlExceptionFactory.CreateExceptionWithSeverity(ErrorCode.Authentication, 196611, "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");

							}
						}
					}

					// In REFRESH mode with an empty store, plain token settings are copied into
					// their _persist_ keys so there is something to write.
					bool needUpdateCredentialSect = (oauthSettings == null || oauthSettings.Y() == 0) && oAuthClientMode == 2;
					if (needUpdateCredentialSect)
					{
						this.ApplyValues(reader, TokenApplyMode.Persist);
					}

					TokenState tokenState = this.Prop_TokenExpirationStatus();
					this.Connection.LogMessage(5, LogCategory.AuthMessage, "AuthToken is {0}, created at {1}, expired in {2} s.", tokenState, this.Prop_getOAuthTokenTimestamp(), this.Prop_getOAuthExpiresIn());

					// Only a valid token, with nothing to seed and unchanged encryption, skips
					// straight to the final Restore.
					if (!(tokenState == TokenState.Valid && !needUpdateCredentialSect && !this.EncryptionChanged(encryptionType)))
					{
						// Without a store entry to lease, the token is updated without any
						// waiting, and persisted values are then copied onto the plain settings.
						if (!(registryConnection != null && registryConnection.Contains("oauth")))
						{
							// PreferPersistedTokens restores stored values first so UpdateToken
							// works from them rather than from the plain settings.
							if (preferPersistedTokens)
							{
								this.ApplyValues(reader, TokenApplyMode.Restore);
							}
							this.UpdateToken(tokenState, UseOAuthClientIdFallback, false, registryConnection);
							this.ApplyValues(reader, TokenApplyMode.Restore);
							return;
						}

						int leaseTime = this.Connection.GetTimeout() * 1000;
						if (leaseTime <= 0)
						{
							leaseTime = int.MaxValue;
						}

						// With a command builder, the refresh is delegated to it and the block is
						// rewritten while the lease is held; UpdateToken is not used on this path.
						if (oauthTalker != null)
						{
							try
							{
								registryConnection.SetNumber("oauth", leaseTime);
								this.RefreshOrReauthorize(oAuthClientMode);
								WritePersistedSettings(registryConnection, false);
							}
							finally
							{
								registryConnection.Remove("oauth");
							}
							return;
						}

						// this is shared with other drivers that may be in the same process, so defend against racing conditions
						long t1 = ArrayCopier.E();
						registryConnection.SetNumber("oauth", leaseTime);
						long t2 = ArrayCopier.E();
						this.Connection.LogMessage(4, LogCategory.AuthMessage, "acquireLock operation took {0} ms", t2 - t1);
						this.Connection.LogMessage(5, LogCategory.AuthMessage, "AuthToken is {0}, created at {1}, expired in {2} s.", tokenState, this.Prop_getOAuthTokenTimestamp(), this.Prop_getOAuthExpiresIn());

						try
						{
							// see if another instance has already acquired a new token
							oauthSettings = this.ReadPersistedSettings(encryptionType, registryConnection);
							// Recomputed because the re-read block may now hold values written
							// while this manager was waiting for the lease.
							needUpdateCredentialSect = (oauthSettings == null || oauthSettings.Y() == 0) && oAuthClientMode == 2;
							if (needUpdateCredentialSect)
							{
								this.ApplyValues(reader, TokenApplyMode.Persist);
							}
							// This tokenState is still the one judged before the re-read; a valid
							// token with changed encryption only needs rewriting under the current
							// encryption.
							if (tokenState == TokenState.Valid && this.EncryptionChanged(encryptionType))
							{
								needUpdateCredentialSect = false;
								this.WritePersistedSettings(registryConnection, false);
							}
							else
							{
								tokenState = this.Prop_TokenExpirationStatus();
								this.Connection.LogMessage(5, LogCategory.AuthMessage, "AuthToken created at {}, expired in {}", this.Prop_getOAuthTokenTimestamp(), this.Prop_getOAuthExpiresIn());
								// Passing true for forceSaveRefreshToken lets UpdateToken wait out
								// the lease time before renewing.
								if (tokenState != TokenState.Valid)
								{
									if (preferPersistedTokens)
									{
										this.ApplyValues(reader, TokenApplyMode.Restore);
									}
									needUpdateCredentialSect = false;
									this.UpdateToken(tokenState, UseOAuthClientIdFallback, true, registryConnection);
								}
							}

							// Still set only when the REFRESH-mode seed ran and the token stayed
							// valid; UpdateToken, seeing a valid state, then just writes the block
							// if a token value exists.
							if (needUpdateCredentialSect)
							{
								this.UpdateToken(tokenState, UseOAuthClientIdFallback, false, registryConnection);
							}

						}
						finally
						{
							long t3 = ArrayCopier.E();
							registryConnection.Remove("oauth");
							long t4 = ArrayCopier.E();
							this.Connection.LogMessage(4, LogCategory.AuthMessage, "releaseLock operation took {0} ms", t4 - t3);
						}
					}

					// Cleared only on paths that reach this point; the early returns above leave
					// it as it was.
					if (refreshPending)
					{
						refreshPending = false;
					}
					// Copies _persist_ values back onto the plain settings so the connection uses
					// the latest token.
					this.ApplyValues(reader, TokenApplyMode.Restore);
				}
			}
		}

		/// <summary>
		/// Waits until OAuthTokenLeaseTime (2000 when unset) has passed since the call, calling
		/// StringUtil2.p with sleepLock and 50 on each pass; a value of zero or less returns at
		/// once.
		/// </summary>
		private void SleepTillLeaseTimeOutIfConfigured()
		{
			int leaseTimeLimit = StringUtil2.uB(this.GetSetting("OAuthTokenLeaseTime"), 2000);
			long t1;
			if (leaseTimeLimit <= 0)
			{
				return;
			}
			else
			{
				t1 = ArrayCopier.E();
			}

			while (ArrayCopier.E() - t1 < leaseTimeLimit)
			{
				StringUtil2.p(sleepLock, 50, true);
			}
		}

		/// <summary>
		/// Chooses between refreshing with the stored refresh token and a full acquisition, then
		/// writes the block if an access or refresh token is now persisted. Missing or Unknown with
		/// a refresh token refreshes, and Missing with a verifier path acquires. Expired or
		/// ExpiringSoon acquires in OIDC mode, refreshes when a refresh token exists, or acquires
		/// in mode 1. Unknown otherwise returns without writing.
		/// </summary>
		private void UpdateToken(TokenState expirationStatus, bool openIdConnect, bool forceSaveRefreshToken, IStringReader registryConnection)
		{
			int clientMode = this.GetInitiateMode();
			string oAuthRefreshToken = this.Prop_getOAuthRefreshToken();
			// Mode 1 always counts; mode 2 counts only when an OAuthVerifier is supplied.
			bool isOAuthClientAcquireVerifier = clientMode == 1 || (
					clientMode == 2 && !StringUtil2.CZ(this.GetSetting("OAuthVerifier")));

			if ((expirationStatus == TokenState.Missing || expirationStatus == TokenState.Unknown) && oAuthRefreshToken.Length > 0)
			{
				// With forced saving, an Unknown state waits out the lease time before refreshing.
				if (forceSaveRefreshToken && expirationStatus == TokenState.Unknown)
				{
					this.SleepTillLeaseTimeOutIfConfigured();
				}
				this.RefreshOrReauthorize(clientMode);
			}
			else if (expirationStatus == TokenState.Missing && isOAuthClientAcquireVerifier)
			{
				this.Prop_SaveOAuthSettings(openIdConnect);
			}
			else if (expirationStatus == TokenState.Expired || expirationStatus == TokenState.ExpiringSoon)
			{
				// The wait runs only when called under the lease and the token is still usable, so
				// an Expired token is replaced without delay.
				bool skipCodeAuthDialog = forceSaveRefreshToken && expirationStatus == TokenState.ExpiringSoon;
				if (openIdConnect)
				{
					// only sleep when the new access token will be acquired
					if (skipCodeAuthDialog)
					{
						this.SleepTillLeaseTimeOutIfConfigured();
					}
					this.Prop_SaveOAuthSettings(true);
				}
				else if (oAuthRefreshToken.Length > 0)
				{
					// only sleep when the new access token will be acquired
					if (skipCodeAuthDialog)
					{
						this.SleepTillLeaseTimeOutIfConfigured();
					}
					this.RefreshOrReauthorize(clientMode);
				}
				else if (clientMode == 1)
				{
					// only sleep when the new access token will be acquired
					if (skipCodeAuthDialog)
					{
						this.SleepTillLeaseTimeOutIfConfigured();
					}
					this.Prop_SaveOAuthSettings(false);
				}
			}
			else if (expirationStatus == TokenState.Unknown)
			{
				return;
			}

			// A Valid state reaches here without any request, so an existing token still gets
			// written.
			bool tokenValueExists = !StringUtil2.CZ(this.GetSetting("_persist_oauthaccesstoken")) || !StringUtil2.CZ(this.GetSetting("_persist_oauthrefreshtoken"));
			if (tokenValueExists)
			{
				this.WritePersistedSettings(registryConnection, false);
			}
		}

		/// <summary>
		/// A failed refresh in mode 1 is logged and replaced by a full acquisition without OIDC; in
		/// other modes the original exception propagates unchanged through throw;.
		/// </summary>
		private void RefreshOrReauthorize(int clientMode)
		{
			try
			{
				this.Prop_RefreshOAuthAccessToken();
			}
			catch (Exception e)
			{
				if (clientMode == 1)
				{
					this.Connection.GetClientIdentity().dd(1, (IChainBuilder)LogCategory.AuthMessage, e);
					this.Connection.LogMessage(1, LogCategory.AuthMessage, "Failed refreshing access token, attempting to get a new token.");
					this.Prop_SaveOAuthSettings(false);
				}
				else
				{
					throw;
				}
			}
		}

		private string GetOAuthSettingsLocation()
		{
			string loc = this.GetSetting("OAuthSettingsLocation");
			return loc;
		}

		/// <summary>
		/// Prefers the persisted copy and falls back to the plain setting when the persisted one is
		/// empty; GetSetting does not return null, so the length check cannot throw.
		/// </summary>
		private string GetPersistedOrPlain(string matchNameEn, string unmatchNameEn)
		{
			string val = this.GetSetting(matchNameEn);
			if (val.Length <= 0)
			{
				val = this.GetSetting(unmatchNameEn);
			}
			string result = val;
			return result;
		}

		private string GetOAuthAccessToken()
		{
			string val = this.GetPersistedOrPlain("_persist_oauthaccesstoken", "oauthaccesstoken");
			return val;
		}

		private string Prop_getOAuthExpiresIn()
		{
			string val = this.GetPersistedOrPlain("_persist_oauthexpiresin", "oauthexpiresin");
			return val;
		}

		private string Prop_getOAuthTokenTimestamp()
		{
			string val = this.GetPersistedOrPlain("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			return val;
		}

		private string Prop_getOAuthRefreshToken()
		{
			string val = this.GetPersistedOrPlain("_persist_oauthrefreshtoken", "oauthrefreshtoken");
			return val;
		}		

		private string Prop_getOAuthRefreshContext()
		{
			string val = this.GetPersistedOrPlain("_persist_oauthrefreshcontext", "oauthrefreshcontext");
			return val;
		}

		
		protected internal int GetInitiateMode()
		{
			int clientMode = ParseInitiateMode(this.Connection);
			return clientMode;
		}

		/// <summary>
		/// Non-interactive schemes return 1 before InitiateOAuth matters. Otherwise OFF or a value
		/// failing the CZ test gives 0, GETANDREFRESH gives 1 and REFRESH gives 2. The legacy yes
		/// forms give 1 and the no forms 0, and any other value throws.
		/// </summary>
		public static int ParseInitiateMode(Connection props)
		{
			string initiateOAuth = props.GetSettingString("initiateoauth");
			int resultClientMode;
			if (IsNonInteractive(props))
			{
				resultClientMode = 1;
			}
			else if (StringUtil2.CZ(initiateOAuth) || StringHelper.F(initiateOAuth, "OFF"))
			{
				resultClientMode = 0;
			}
			else if (StringHelper.F(initiateOAuth, "GETANDREFRESH"))
			{
				resultClientMode = 1;
			}
			else if (StringHelper.F(initiateOAuth, "REFRESH"))
			{
				resultClientMode = 2;
			}
			else if (StringHelper.F(initiateOAuth, "1") || StringHelper.F(initiateOAuth, "y") || StringHelper.F(initiateOAuth, "yes") || StringHelper.F(initiateOAuth, "true")) // legacy unmatch
			{
				resultClientMode = 1;
			}
			else if (initiateOAuth.Equals("0") || StringHelper.F(initiateOAuth, "n") || StringHelper.F(initiateOAuth, "no") || StringHelper.F(initiateOAuth, "false")) // legacy unmatch
			{
				resultClientMode = 0;
			}
			else
			{
				throw SqlExceptionFactory.CreateExceptionWithSeverity(ErrorCode.Authentication, 196614, "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", initiateOAuth);

			}
			return resultClientMode;

		}

		private string Prop_getOAuthVerifier()
		{
			string val = this.GetSetting("oauthverifier");
			return val;
		}

		/// <summary>
		/// Maps an unset setting to "", which lets callers use .Length without null checks.
		/// </summary>
		protected internal string GetSetting(string name)
		{
			string val = this.Connection.GetSettingString(name);
			string result = val == null ? "" : val;
			return result;
		}

		/// <summary>
		/// True when the ALLOWED_CREDENTIALS_PROMPTING option is set at all, whichever names it
		/// lists.
		/// </summary>
		private bool Prop_PromptingCredentialsNotProvider()
		{
			string t4 = this.Connection.GetStringOption(OptionKey.ALLOWED_CREDENTIALS_PROMPTING);
			bool yd8;
			if (!StringUtil2.CZ(t4))
			{
				yd8 = true;
			}
			else
			{
				yd8 = false;
			}

			return yd8;
		}

		/// <summary>
		/// The option is split on commas into setting names; any one of them holding text that is
		/// non-blank after Trim counts as supplied credentials.
		/// </summary>
		private bool HasPromptedCredentials()
		{
			string val = this.Connection.GetStringOption(OptionKey.ALLOWED_CREDENTIALS_PROMPTING);
			if (!StringUtil2.CZ(val))
			{
				string[] required = StringUtil2.US(val, true, ',');
				foreach (string k_loopVariable in required)
				{
					string k = k_loopVariable;
					if (this.GetSetting(k).Trim().Length > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Throws only when CheckPromptMode is on (default true), PromptMode is noprompt and the
		/// caller is not in OIDC mode; every other combination goes on to a full acquisition with
		/// code 1.
		/// </summary>
		private void Prop_SaveOAuthSettings(bool openIdConnectors)
		{
			bool checkPromptMode = this.Connection.GetSettingBool("CheckPromptMode", true);
			string UserPromptMode = StringUtil2.uX(this.Connection.GetSettingString("PromptMode"), "prompt");
			bool skipPrompt = !checkPromptMode || !StringHelper.F(UserPromptMode, "noprompt") ? true : openIdConnectors;

			if (!skipPrompt)
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.Authentication, "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");

			}
			else
			{
				this.Prop_performClientAcquireClientVerifier(1);
			}
		}

		private void Prop_RefreshOAuthAccessToken()
		{
			this.Prop_performClientAcquireClientVerifier(0);
		}

		private void Prop_performClientAcquireClientVerifier(int code)
		{
			// Stamped before the request, so the token's age is measured from when the request
			// started. Code 1 acquires through GetOAuthAccessToken.rsb and code 0 refreshes; any
			// other code only stamps.
			this.Connection.ApplyModifySetting("_persist_oauthtokentimestamp", string.Concat(ArrayCopier.E()));

			switch (code)
			{
				case 1:
					FPS hashargs = new FPS();
					string oauthVerifier = this.Prop_getOAuthVerifier();
					// A supplied verifier selects WEB mode and is passed on; without one the
					// script runs in APP mode.
					if (!StringUtil2.CZ(oauthVerifier))
					{
						hashargs.b("authmode", "WEB");
						hashargs.b("Verifier", oauthVerifier);
					}
					else
					{
						hashargs.b("authmode", "APP");
					}
					String authToken = this.GetSetting("authtoken");
					if (!StringUtil2.CZ(authToken))
					{
						hashargs.b("AuthToken", authToken);
					}
					String authKey = this.GetSetting("authkey");
					if (!StringUtil2.CZ(authKey))
					{
						hashargs.b("AuthKey", authKey);
					}

					ServiceChannel channel = ServiceLocator.a.S(ServiceNames.H + ".oauth.getaccesstoken");
					try
					{
						channel.c();
						ResultList<ResultRow> result = this.SendOAuthRequest(0, "GetOAuthAccessToken.rsb", hashargs, 0, ActionKind.Default);
						// Only the first result row is applied, in FromResponse mode, so both
						// _persist_ and plain keys are set.
						if (result.ra() > 0)
						{
							this.ApplyValues(new ResponseValueSource(result.LB(0)), TokenApplyMode.FromResponse);
						}

					}
					finally
					{
						if (channel != null)
						{
							((System.IDisposable)channel).Dispose();
						}
					}
					break;
				case 0:
					IConnectionFactory oauthTalker = this.Connection.GetCommandBuilder();
					// The command builder gets the full token state including the settings
					// location; the local path sends only the refresh token and context, and
					// Create drops the context before the request.
					if (oauthTalker != null)
					{
						FPS props = new FPS();
						props.b("oauthaccesstoken", this.GetOAuthAccessToken());
						props.b("oauthrefreshtoken", this.Prop_getOAuthRefreshToken());
						props.b("oauthtokentimestamp", this.Prop_getOAuthTokenTimestamp());
						props.b("oauthrefreshcontext", this.Prop_getOAuthRefreshContext());
						props.b("oauthsettingslocation", this.GetOAuthSettingsLocation());

						IValueSource credproxy = oauthTalker.Create(props);
						this.ApplyValues(credproxy, TokenApplyMode.FromResponse);
					}
					else
					{
						FPS props = new FPS();
						props.b("oauthrefreshtoken", this.Prop_getOAuthRefreshToken());
						props.b("oauthrefreshcontext", this.Prop_getOAuthRefreshContext());

						IValueSource credproxy = this.Create(props);
						this.ApplyValues(credproxy, TokenApplyMode.FromResponse);
					}
					break;
			}
		}

		public OAuthManager.IValueSource Create(IDictionary props)
		{
			// Refreshes through RefreshOAuthAccessToken.rsb and wraps the first row as a value
			// source, or returns null when the script gives no rows. props must be an FPS; the
			// cast keeps the same object, so removing oauthrefreshcontext also removes it from
			// hashargs.
			FPS hashargs = (FPS)props;
			props.Remove("oauthrefreshcontext");

			ServiceChannel channel = ServiceLocator.a.S(ServiceNames.H + ".oauth.refreshaccesstoken");
			OAuthManager.IValueSource credential;
			try
			{
				channel.c();
				ResultList<ResultRow> result = this.SendOAuthRequest(0, "RefreshOAuthAccessToken.rsb", hashargs, 0, ActionKind.Default);
				if (result.ra() == 0)
				{
					return null;
				}
				credential = new OAuthManager.ResponseValueSource(result.LB(0));
			}
			finally
			{
				if (channel != null)
				{
					((System.IDisposable)channel).Dispose();
				}

			}
			return credential;
		}

		private void ApplyValues(IValueSource credreader, TokenApplyMode save)
		{
			// Copies each persisted key between its _persist_ and plain forms. Restore reads the
			// _persist_ name and writes the plain one. FromResponse reads the plain name, or
			// "expiresin" in place of "oauthexpiresin", and writes both forms. Any other mode,
			// such as Persist, reads the plain name and writes the _persist_ key. Values failing
			// the CZ test are skipped, so absent values do not blank out existing settings.
			Cursor names = this.PersistedValues.G();
			while (names.xi())
			{
				string key = (string)names.xC();
				string name = this.PersistedValues.Y(key);
				string name2;
				string key2;
				if (save == TokenApplyMode.Restore)
				{
					name2 = key;
					key2 = name;
				}
				else if (save == TokenApplyMode.FromResponse && StringHelper.F(name, "oauthexpiresin"))
				{
					name2 = "expiresin";
					key2 = key;
				}
				else
				{
					name2 = name;
					key2 = key;
				}

				string val = credreader.GetValue(name2);

				if (!StringUtil2.CZ(val))
				{
					this.Connection.SetConnectionProperty(key2, (object)val);
					if (save == TokenApplyMode.FromResponse)
					{
						this.Connection.SetConnectionProperty(name, (object)val);
					}
				}
			}

		}

		private TokenState Prop_TokenExpirationStatus()
		{
			TokenState status;
			// Missing when there is no access token or a refresh is pending; otherwise
			// EvaluateTokenState judges from expiresin and timestamp.
			if (GetOAuthAccessToken().Length <= 0)
			{
				status = TokenState.Missing;
			}
			else if (this.refreshPending)
			{
				status = TokenState.Missing;
			}
			else
			{
				String expiresin = this.Prop_getOAuthExpiresIn();
				String timestamp = this.Prop_getOAuthTokenTimestamp();
				status = EvaluateTokenState(expiresin, timestamp);
			}
			return status;
		}

		/// <summary>
		/// Determines whether an OAuth token has expired, with a buffer window to guard against the window between 
		/// driver issuing a request and the server handling the request.
		/// </summary>
		/// <param name="expiresIn">The string representation of token expiration window.  -1 means the token does not expire.</param>
		/// <param name="timestamp">The string representation of the time when the token was obtained.</param>
		/// <returns>the state of the OAuth token specified.</returns>
		public static TokenState EvaluateTokenState(String expiresIn, String timestamp)
		{
			// Empty inputs give Unknown, and long.Parse throws on non-numeric text. With expiresIn
			// 3600, expiryMillis is 3,600,000 and the 0.9 buffer trips once interval exceeds
			// 3,240,000. At 3,300,000 the interval is still below 3,602,000, giving ExpiringSoon;
			// 3,700,000 gives Expired and 1,000,000 gives Valid.
			if (expiresIn.Length <= 0 || timestamp.Length <= 0)
			{
				return TokenState.Unknown;
			}
			long expiry = long.Parse(expiresIn);

			// access token does not expire
			if (expiry == -1L)
			{
				return TokenState.Valid;
			}
			long refreshedTime = long.Parse(timestamp);
			long currentTime = ArrayCopier.E();
			long interval = currentTime - refreshedTime;
			long expiryMillis = expiry * 1000;

			// specify a buffer and the default is 90%
			double buffer = 0.9;
			string bufferConfig = SapCommandRegistry.ConfigurationOptions.U(OptionKey.UPDATE_ACCESS_TOKEN_EXPIRED_TIME_BUFFER);
			if (!StringUtil2.CZ(bufferConfig))
			{
				try
				{
					// If producing the value throws, the default buffer stays; the lease window
					// below is handled the same way.
					buffer = StringUtil2.ua(bufferConfig, buffer);
				}
				catch (System.Exception)
				{
				}
			}

			// specify a min token lease window and the default is 10 seconds
			int minTokenLeaseTimeWindow = 10000;
			string minTokenLeaseTimeWindowConfig = SapCommandRegistry.ConfigurationOptions.U(OptionKey.UPDATE_ACCESS_TOKEN_MIN_LEASE_TIME);
			if (!StringUtil2.CZ(minTokenLeaseTimeWindowConfig))
			{
				try
				{
					minTokenLeaseTimeWindow = StringUtil2.uB(minTokenLeaseTimeWindowConfig, minTokenLeaseTimeWindow);
				}
				catch (System.Exception)
				{
				}
			}
			// Besides the buffer, a token with less than the minimum lease window left is also
			// renewed. A 5-second token has expiryMillis 5,000, already under 10,000, so it is not
			// Valid at any non-negative interval. The extra 2000 decides between ExpiringSoon and
			// Expired.
			if (interval > expiryMillis * buffer || expiryMillis - interval < minTokenLeaseTimeWindow)
			{
				if (interval < expiryMillis + 2000)
				{
					return TokenState.ExpiringSoon;
				}
				else
				{
					return TokenState.Expired;
				}

			}
			else
			{
				return TokenState.Valid;
			}

		}

		/// <summary>
		/// Runs the given OAuth request script and returns its result rows.
		/// </summary>
		protected internal ResultList<ResultRow> SendOAuthRequest(int driverIndex, object procedureOrStructuredPathOrUDFName, FPS props, int querytype, ActionKind save)
		{
			// Executes the named script through the cached repository and runs the result through
			// RequestExecutor. It throws the first collected LogException if there is one;
			// otherwise it returns every row of the result.
			RequestResult myExecContext = new RequestResult();

			ScriptRequest execRequest = new ScriptRequest(null, null, null, driverIndex, procedureOrStructuredPathOrUDFName, querytype, save, props);

			ScriptRepository talker = this.Prop_GetControlDevice();

			RequestContext tableValuedFunState = talker.Execute(execRequest, myExecContext);

			OperationBase StateReader = new SimpleIterator(talker, tableValuedFunState, procedureOrStructuredPathOrUDFName, props);


			RequestExecutor driver = new RequestExecutor(this.Connection, StateReader);
			driver.QM();

			ResultList<LogException> diag = driver.c();
			if (diag.ra() > 0)
			{
				throw diag.LB(0);
			}
			else
			{
				return StateReader.ReadAll();
			}
		}

		protected internal void MarkRefreshPending()
		{
			refreshPending = true;
		}

		private ScriptRepository Prop_GetControlDevice()
		{
			// Created once and cached; the manager is passed as the query source only when it
			// implements IQuerySource.
			if (this._oauthTalker == null)
			{
				IQuerySource wServer = null;
				if (this is IQuerySource)
				{
					wServer = (IQuerySource)this;
				}
				this._oauthTalker = new ScriptRepository(this.Connection, wServer);
			}
			ScriptRepository result = this._oauthTalker;
			return result;
		}

		/// <summary>
		/// Reports if the configured authentication scheme or scope needs no interactive sign-in.
		/// </summary>
		public static bool IsNonInteractive(IConnectionHost props)
		{
			// True when the scheme is in NonInteractiveSchemes or the scope is in the fallback
			// list. Otherwise, and only for a Connection, the ALLOWED_DL_AUTH_SCHEMES option can
			// add schemes; without that list the result is false.
			string oauthVerifyMethod = props.rx("");
			string scope = (string)props.ra(OptionKey.SCOPE);

			bool conditionSatified = StringUtil2.uo(NonInteractiveSchemes, oauthVerifyMethod) || StringUtil2.uo(FALLBACK_TO_OAUTH_CLIENT_ID, scope);
			if (conditionSatified)
			{
				return true;
			}
			else
			{
				String[] userDefinedOAuthVerifyProcFeatures = null;
				if (props is Connection)
				{
					userDefinedOAuthVerifyProcFeatures = ((Connection)props).GetStringArrayOptionOr(OptionKey.ALLOWED_DL_AUTH_SCHEMES, null);
				}
				if (userDefinedOAuthVerifyProcFeatures == null)
				{
					return false;
				}
				else {
					return StringUtil2.uo(userDefinedOAuthVerifyProcFeatures, oauthVerifyMethod);
				}
			}

		}
		/// <summary>
		/// Creates the cipher for the given encryption family, falling back to the default key.
		/// </summary>
		/// <param name="familyName">Name of the encrtyption family</param>
		/// <param name="key">psuedo-random text value or secure string</param>
		/// <returns></returns>
		public static Cipher CreateCipher(string familyName, string key)
		{
			Cipher encryptionHelper;
			// A key passing the CZ test builds the requested family. Otherwise the PASSWORD family
			// with the default key is built whatever family was asked for, which DecryptOAuthData
			// detects through rz().
			if (!StringUtil2.CZ(key))
			{
				encryptionHelper = Cipher.G(familyName, key);
			}
			else
			{
				encryptionHelper = Cipher.G("PASSWORD", StringUtil2.xy(Cipher.D));
			}
			return encryptionHelper;
		}

		private bool EncryptionChanged(string[] encryptionType)
		{
			// Compares the family read from the store with what the current settings would write.
			// With OAuthEncryptKey set, AES256PKNEW or AES256PK match. Without it, the expected
			// family is PASSWORD when EncryptSettings is on and null (plain text) when off. For
			// example, encryption on, no key and a plain stored block give null versus "PASSWORD",
			// so this returns true and the block is rewritten.
			bool wasOldStyleDecrypted = !StringUtil2.CZ(this.GetSetting("OAuthEncryptKey"));

			bool isEncryptKeyMatched;
			if (wasOldStyleDecrypted)
			{
				isEncryptKeyMatched = StringUtil2.uQ(encryptionType[0], "AES256PKNEW") || StringUtil2.uQ(encryptionType[0], "AES256PK");
			}
			else
			{
				String defaultEncrypType;
				if (this.EncryptSettings)
				{
					defaultEncrypType = "PASSWORD";
				}
				else
				{
					defaultEncrypType = null;
				}

				isEncryptKeyMatched = StringUtil2.uQ(defaultEncrypType, encryptionType[0]);
			}
			return !isEncryptKeyMatched;
		}

		/// <summary>
		/// A hook to consumer setting for OAuthGranttype
		/// </summary>
		/// <param name="grantType">Target grantType</param>
		/// <returns></returns>
		private bool IsAllowedAuthScheme(string grantType)
		{
			bool hasSet;
			// Known schemes pass first; other names pass only if listed in
			// ALLOWED_OAUTH_GRANT_TYPES, read once in the constructor.
			if (StringUtil2.uo(KnownOAuthSchemes, grantType))
			{
				hasSet = true;
			}
			else if (this.allowedOAuthGrantTypes == null)
			{
				hasSet = false;
			}
			else {
				hasSet = StringUtil2.uo(this.allowedOAuthGrantTypes, grantType);
			}
			return hasSet;
		}
	}
}
