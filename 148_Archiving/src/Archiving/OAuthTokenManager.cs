/*
 * Keeps a connection's OAuth token current. It decides whether OAuth applies, loads persisted
 * token text into connection settings, judges the token's age, and refreshes or requests a token
 * through request scripts before writing the values back. Authenticate is the entry point. It
 * holds the static authLock and, when the store reports the "oauth" entry, brackets its work with
 * store calls that are logged as acquireLock and releaseLock. Each token value is kept as two
 * settings, a plain name and a "_persist_" name, listed in TokenValues and copied between the two
 * sides by CopyTokenValues through the IValueLookup adapters. Persisted text is "name=value"
 * lines, optionally written as "encrypted:<algorithm>:<payload>".
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Archiving
{
	/// <summary>
	/// Base class for OAuth implementations.
	/// </summary>
	/// <seealso cref="EvdeFenConnection" />
	internal partial class OAuthTokenManager : AuthenticationBase
	{
		/// <summary>
		/// Mode codes returned by GetInitiateMode and compared in Authenticate and RenewToken.
		/// </summary>
		private const int InitiateOff = 0;

		private const int InitiateGetAndRefresh = 1;

		private const int InitiateRefresh = 2;

		/// <summary>
		/// Selectors for RequestToken: refresh the existing token or request a new one.
		/// </summary>
		private const int TokenRequestRefresh = 0;

		private const int TokenRequestNew = 1;

		/// <summary>
		/// Only passed to StringUtil.dR inside WaitForLease's polling loop.
		/// </summary>
		private static readonly object leaseWaitLock = new object();

		/// <summary>
		/// Read in pairs by LoadEncryptedSettings: each even index is a text prefix and the next
		/// index is the algorithm name recorded when that prefix matches. The colon-terminated form
		/// "encrypted:AES256:" cannot match "encrypted:AES256PK:" text.
		/// </summary>
		public static readonly string[] EncryptedPrefixes = new string[] {"encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK", "encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD"};

		/// <summary>
		/// Lock object used to make OAuth authentication thread-safe.
		/// </summary>
		private static readonly object authLock = new object();

		/// <summary>
		/// The connection being used to perform Authentication.
		/// </summary>
		protected internal EvdeFenConnection connection;

		/// <summary>
		/// Created lazily by GetMetadataStore and reused for every later request.
		/// </summary>
		private MetadataStore metadataStore;

		/// <summary>
		/// Indicates the current InitiateOAuth Mode.
		/// </summary>
		private int oauthMode;

		/// <summary>
		/// Together with throwsTokenStoreException, decides whether a token store read or write
		/// failure is thrown after it has been logged.
		/// </summary>
		private bool reportStoreErrors = true;

		private bool throwsTokenStoreException = true;

		/// <summary>
		/// Auth schemes that IsOAuthScheme accepts before it consults additionalOAuthSchemes.
		/// </summary>
		private static readonly string[] OAuthSchemes = new string[] {"azuread", "azureadpkce", "awsazuread", "azuremsi", "azurepassword", "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthpkce", "oauthsaml1", "oauthsaml2", "externalauth", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "azureserviceprincipalcert", "AzureADOpenID", "sharepointoauth", "genericoauth", "genericoauthclient", "gcpserviceaccount", "companylevelauth", "sapbtp", "companylevelauth", "keycloak", "aksworkloadi"};

		/// <summary>
		/// Extra scheme names read in the constructor; when null, only OAuthSchemes counts.
		/// </summary>
		private string[] additionalOAuthSchemes = null;

		/// <summary>
		/// Set while IsOAuthRequired runs, so that a nested call made during the check returns
		/// false instead of re-entering.
		/// </summary>
		protected internal bool InAuthCheck = false;

		/// <summary>
		/// Indicates whether certain OAuth persisted setting should be encrypted.
		/// </summary>
		protected internal bool EncryptSettings = true;

		/// <summary>
		/// Indicates whether the the driver should force the user through the authorization code flow again.
		/// </summary>
		protected internal bool ForceRefresh = false;

		/// <summary>
		/// Schemes that UsesClientGrant treats as grants needing no interactive user; such a scheme
		/// makes GetInitiateMode return InitiateGetAndRefresh.
		/// </summary>
		private static readonly string[] ClientGrantSchemes = new string[] {"azuremsi", "azurepassword", "azureserviceprincipal", "azureserviceprincipalcert", "gcpinstanceaccount", "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2", "gcpserviceaccount", "aksworkloadi"};

		/// <summary>
		/// Matched against the oauthgranttype setting and the Credentials setting.
		/// </summary>
		private static readonly string[] ClientGrantTypes = new string[] {"password", "client"};

		/// <summary>
		/// Maps each "_persist_" setting name to its plain name, for example
		/// "_persist_oauthexpiresin" to "oauthexpiresin". Its keys drive SerializeSettings and
		/// CopyTokenValues.
		/// </summary>
		protected internal KeyedStore<string, string> TokenValues;
		/// <summary>
		/// Fills the persisted-to-plain name map. It registers the expiry and timestamp pairs
		/// explicitly, then adds a pair for every row of the "ado" product settings whose column 13
		/// contains "true", named from column 0 through StringUtil.li.
		/// </summary>
		private static void RegisterPersistedKeys(KeyedStore<string, string> a)
		{
			a.e("_persist_oauthexpiresin", "oauthexpiresin");
			a.e("_persist_oauthtokentimestamp", "oauthtokentimestamp");

			ColumnReader d = DriverSettings.GetProductHandle("ado");
			while (d.MoveNext())
			{
				string e = StringUtil.li(d.GetValue(0));
				string g = d.GetValue(13);

				if (StringUtil.ContainsItem(g, "true"))
				{
					a.e("_persist_" + e, e);
				}
			}
		}
		/// <summary>
		/// The connection field stays unset unless the argument is an EvdeFenConnection or a
		/// ConnectionBase2. The settings read below all go through that field.
		/// </summary>
		public OAuthTokenManager(DbConnection2 a)
		{
			if (a is EvdeFenConnection)
			{
				connection = (EvdeFenConnection)a;
			}
			else if (a is ConnectionBase2)
			{
				connection = ((ConnectionBase2)a).GetSelf();
			}

			oauthMode = InitiateGetAndRefresh;

			TokenValues = new KeyedStore<string, string>();
			RegisterPersistedKeys(TokenValues);
			EncryptSettings = connection.GetBoolSetting("EncryptOAuthSettings", true);
			// When ThrowsTokenStoreException is not given, its default follows the PersistOAuth
			// setting.
			throwsTokenStoreException = connection.GetBoolSetting("ThrowsTokenStoreException", connection.GetBoolSetting(ContextKey.PersistOAuth));
			this.additionalOAuthSchemes = connection.GetStringArrayOr(ContextKey.EncryptionAlgorithms, null);
		}

		/// <summary>
		/// Runs the normal authentication path only when IsOAuthRequired reports that OAuth must
		/// run.
		/// </summary>
		public void RefreshIfEnabled()
		{
			if (IsOAuthRequired())
			{
				this.Connect();
			}
		}

		/// <summary>
		/// Clears the persisted token state. Under authLock and the store's "oauth" bracket, it
		/// blanks every tracked setting and then forces a write, so the stored entry is replaced by
		/// the serialization of the now-blank values. The release call runs in the finally block,
		/// even if the write throws.
		/// </summary>
		public void SyncPersistedTokens()
		{
			object u = authLock;
			bool t = false;
			try
			{
				System.Threading.Monitor.Enter(u, ref t);
				TokenStore a = connection.t();
				if (a != null && a.Eh("oauth"))
				{
					int d = connection.GetTimeout() * 1000;
					long e, g;
					try
					{
						e = Clock.j();
						a.hk("oauth", d);
						g = Clock.j();
						connection.WriteLog(4, LogEntry.AuthMessage, "acquireLock operation took {0} ms", g - e);
						for (ParamEnumerator h = TokenValues.G(); h.aT();)
						{
							string m = (string)h.aR();
							connection.SetProperty(m, "");
						}
						// The true argument forces the write even when the serialized text is
						// empty.
						WritePersistedSettings(a, true);
					}
					finally
					{
						long o = Clock.j();
						a.Eg("oauth");
						long r = Clock.j();
						connection.WriteLog(4, LogEntry.AuthMessage, "releaseLock operation took {0} ms", r - o);
					}
				}

			}
			finally
			{
				if (t)
				{
					System.Threading.Monitor.Exit(u);
				}
			}
		}
		/// <summary>
		/// True only for InitiateOAuth values "*" or "Always" with a mode other than off. "*" also
		/// requires that the metadata store finds GetOAuthAccessToken.rsb; "Always" skips that
		/// lookup. Any other value, or a call made while a check is already running, returns false.
		/// </summary>
		protected internal bool IsOAuthRequired()
		{
			if (!InAuthCheck)
			{
				try
				{
					InAuthCheck = true;
					string a = connection.GetStringSetting(ContextKey.InitiateOAuth);
					if ("*".Equals(a) || "Always".Equals(a))
					{
						int d = GetInitiateMode();
						bool e = false;
						if (d != InitiateOff)
						{
							e = true;
						}
						else
						{
							e = false;
						}
						if (e && !"Always".Equals(a))
						{
							RequestInfo2 g = GetMetadataStore().X("GetOAuthAccessToken.rsb");
							if (g == null)
							{
								e = false;
							}
						}

						return e;
					}
				}
				finally
				{
					InAuthCheck = false;
				}
			}
			return false;
		}
		/// <summary>
		/// Reads the store's "oauth" text and parses it with OAuthEncryptKey. Every parsed entry is
		/// copied onto the connection as a property, and the parsed map is returned. Returns null
		/// when the store is absent, does not report "oauth", or yields blank text. a[0] receives
		/// the algorithm name of the stored text.
		/// </summary>
		private KeyedStore<string, string> ReadPersistedSettings(string[] a, TokenStore d)
		{
			KeyedStore<string, string> r = null;
			if (d != null && d.Eh("oauth"))
			{
				string e = null;
				try
				{
					{
						long g = Clock.j();
						e = d.Ei("oauth");
						long h = Clock.j();
						connection.WriteLog(4, LogEntry.AuthMessage, "readToken operation took {0} ms", h - g);
					}
				}
				catch (System.Exception m)
				{
					// A read failure is always logged. It is rethrown only when both error flags
					// are set; otherwise e stays null and the method returns null.
					connection.WriteLog(2, LogEntry.AuthMessage, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil.GetExceptionMessage(m));
					if (reportStoreErrors && throwsTokenStoreException)
					{
						throw ErrorFactory3.f(ErrorCode.Authentication, m, "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil.GetExceptionMessage(m));
					}
				}
				if (!StringUtil.IsBlank(e))
				{
					string o = GetSetting("OAuthEncryptKey");
					KeyedStore<string, string> q = LoadOAuthSettings(e, o, a);
					ParamEnumerator t = q.G();
					while (t.aT())
					{
						string u = (string)t.aR();
						connection.SetProperty(u, q.e(u));
					}
					r = q;
				}
				else
				{
					r = null;
				}
			}
			return r;
		}
		/// <summary>
		/// Serializes the tracked settings and writes them to the store under "oauth". Encryption
		/// uses AES256PKNEW when EncryptSettings is on or a key is given; with a blank key,
		/// CreateCipher falls back to the PASSWORD cipher. Empty text is written only when d is
		/// true.
		/// </summary>
		private void WritePersistedSettings(TokenStore a, bool d)
		{
			if (a == null)
			{
				return;
			}
			string e = GetSetting("OAuthEncryptKey");

			EncryptionCipher g = null;
			if (EncryptSettings || !StringUtil.IsBlank(e))
			{
				g = CreateCipher("AES256PKNEW", e);
			}
			string h = this.SerializeSettings();

			if (g != null)
			{
				try
				{
					// Produces the "encrypted:<name>:" form that LoadEncryptedSettings matches
					// against EncryptedPrefixes. The cipher's lz call runs in the finally block
					// whether or not encryption succeeds.
					h = "encrypted:" + g.lv() + ":" + g.ER(h);
				}
				finally
				{
					g.lz();
				}
			}
			try
			{
				if (h.Length > 0 || d)
				{
					long m = Clock.j();
					a.hh("oauth", h);
					long o = Clock.j();
					connection.WriteLog(4, LogEntry.AuthMessage, "writeToken operation took {0} ms", o - m);
				}
			}
			catch (System.Exception r)
			{
				connection.WriteLog(2, LogEntry.AuthMessage, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil.GetExceptionMessage(r));
				if (reportStoreErrors && throwsTokenStoreException)
				{
					throw ErrorFactory3.f(ErrorCode.Authentication, r, "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", StringUtil.GetExceptionMessage(r));
				}
			}
		}

		/// <summary>
		/// Loads encrypted data from the passed in string; decrypts if an encryption key is provided. </summary>
		/// <param name="a"> the data to parse </param>
		/// <param name="d"> the key to decrypt encrypted data with, set to null if the key is not known </param>
		/// <param name="e"> receives the encryption algorithm of the data. </param>
		/// <exception cref="System.Exception"> if one is thrown while decrypting the data </exception>
		public static KeyedStore<string, string> LoadOAuthSettings(string a, string d, string[] e)
		{
			KeyedStore<string, string> g = OAuthTokenManager.LoadEncryptedSettings(a, d, e, "OAuthSettings");
			return g;
		}

		/// <summary>
		/// Same parsing as LoadOAuthSettings; only the name used in the decrypt error message
		/// differs.
		/// </summary>
		public static KeyedStore<string, string> LoadCredentials(string a, string d, string[] e)
		{
			KeyedStore<string, string> g = LoadEncryptedSettings(a, d, e, "Credentials");
			return g;
		}
		/// <summary>
		/// Decrypts a when it starts with a known prefix, then splits the plain text into key/value
		/// pairs. e[0] is set only when a prefix matches, so callers see their own initial value
		/// for plain text. The PASSWORD prefix always uses the built-in cipher; the other prefixes
		/// use key d.
		/// </summary>
		private static KeyedStore<string, string> LoadEncryptedSettings(string a, string d, string[] e, string g)
		{
			EncryptionCipher h = null;
			for (int m = 0; m < EncryptedPrefixes.Length; m += 2)
			{
				if (a.StartsWith(EncryptedPrefixes[m]))
				{
					e[0] = EncryptedPrefixes[m + 1];
					if (e[0].Equals("PASSWORD"))
					{
						h = CreateCipher(EncryptedPrefixes[m + 1], null);
					}
					else
					{
						h = CreateCipher(EncryptedPrefixes[m + 1], d);
					}
					break;
				}
			}

			if (h != null)
			{
				// CreateCipher builds the PASSWORD cipher when d is blank. When h.lv() reports
				// PASSWORD for AES-labelled data, it means no key was supplied, and the data is
				// rejected here before any decryption is tried.
				if (!e[0].Equals("PASSWORD") && h.lv().Equals("PASSWORD"))
				{
					throw ErrorFactory3.I(ErrorCode.Authentication, "Can't decrypt the {0} file correctly, please specify the valid encryption key.", g);
				}
				try
				{
					// Skips the length of "encrypted:". If the segment up to the next colon passes
					// StringHelper.w against h.lv(), that segment and its colon are dropped before
					// the rest reaches h.ET.
					string o = StringHelper.e(a, "encrypted:".Length);
					int r = o.IndexOf(":", System.StringComparison.InvariantCulture);
					if (r > -1)
					{
						string t = StringHelper.b(o, 0, r);
						if (StringHelper.w(t, h.lv()))
						{
							o = StringHelper.e(o, r + 1);
						}
					}

					a = h.ET(o);
					// A wrong key is detected after decryption by IsValidSettings, not by the
					// cipher, and is reported with the same message as a missing key.
					if (!IsValidSettings(a))
					{
						throw ErrorFactory3.I(ErrorCode.Authentication, "Can't decrypt the {0} file correctly, please specify the valid encryption key.", g);
					}
				}
				finally
				{
					h.lz();
				}
			}
			else if (StringUtil.da(a, "encrypted:", true))
			{
				// Text flagged by StringUtil.da against "encrypted:" but matching no known prefix
				// is refused rather than parsed as plain lines.
				throw ErrorFactory3.I(ErrorCode.Authentication, "Can't decrypt the {0} file correctly, please specify the valid encryption key.", g);
			}
			KeyedStore<string, string> u = new KeyedStore<string, string>();
			int v = 0;
			int ac;
			// Splits at whichever of '\r' or '\n' comes first. A "\r\n" pair therefore yields an
			// empty segment, which has no '=' and is skipped. The loop stops once v passes the end
			// of the text.
			while (true)
			{
				int ae = a.IndexOf('\r', v);
				int ag = a.IndexOf('\n', v);
				if (ae == -1)
				{
					ac = ag;
				}
				else if (ag == -1)
				{
					ac = ae;
				}
				else
				{
					ac = Math.Min(ae, ag);
				}
				if (ac == -1)
				{
					if (v < a.Length)
					{
						ac = a.Length;
					}
					else
					{
						break;
					}
				}
				// Each line is trimmed, and the text before the first '=' becomes the key. For
				// example, "a=b=c" stores key "a" with value "b=c".
				string aj = StringHelper.b(a, v, ac).Trim();
				int am = aj.IndexOf("=");
				if (am != -1)
				{
					string an = StringHelper.b(aj, 0, am);
					string ao = StringHelper.e(aj, am + 1);
					u.e(an, ao);
				}
				v = ac + 1;
			}
			KeyedStore<string, string> ap = u;
			return ap;
		}
		/// <summary>
		/// Plausibility check on decrypted text. Blank text passes, and text made only of
		/// characters below 128 passes. Text containing any character at or above 128 passes only
		/// if it still contains "_persist_".
		/// </summary>
		public static bool IsValidSettings(string a)
		{
			if (StringUtil.IsBlank(a))
			{
				return true;
			}

			bool d = false;
			for (int e = 0; e < a.Length; e++)
			{
				if (a[e] >= 128)
				{
					d = true;
					break;
				}
			}

			if (d)
			{
				return (a.IndexOf("_persist_") > -1);
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// Writes one "name=value" line per tracked "_persist_" setting with a non-blank value,
		/// using Environment.NewLine. When every value is blank, the result is an empty string.
		/// </summary>
		private string SerializeSettings()
		{
			HtmlWriter a = new HtmlWriter();
			string d = System.Environment.NewLine;
			for (ParamEnumerator e = TokenValues.G(); e.aT();)
			{
				string g = (string)e.aR();
				if (!StringUtil.IsBlank(GetSetting(g)))
				{
					a.pF(g).pF("=").pF(GetSetting(g)).pF(d);
				}
			}

			return a.ToString();
		}
		public void Connect()
		{
			Authenticate(AuthRequestMode.Normal);
		}
		/// <summary>
		/// Returns early for Separate mode, when OAuth is not required, for a scheme that is
		/// neither OAuth nor "auto", and for "auto" when OAuthEnforce is off and external
		/// credentials are present. With EnforceOAuth on, user and password are cleared first.
		/// Otherwise it renews the token if needed, under authLock and, when available, the store
		/// bracket. In every path that gets past the checks, it ends by copying the persisted
		/// values onto the plain settings.
		/// </summary>
		public void Authenticate(AuthRequestMode a)
		{
			object be = null;
			if (a == AuthRequestMode.Separate || !IsOAuthRequired())
			{
				return;
			}
			string d = connection.GetStringSetting("");

			if (StringUtil.IsBlank(d))
			{
				d = "auto";
			}

			if (!IsOAuthScheme(d))
			{
				if (StringUtil.ContainsItem(d, "auto"))
				{
					bool e = StringUtil.ParseBool(GetSetting("EnforceOAuth"), false);
					if (!e && HasExternalCredentials())
					{
						return;
					}

					if (e)
					{
						connection.SetModifiedProperty("user", "");
						connection.SetModifiedProperty("password", "");
					}
				}
				else
				{
					return;
				}
			}

			bool aw = false;
			try
			{
				System.Threading.Monitor.Enter(be = authLock, ref aw);
				TokenStore g = connection.t();
				AuthenticationBase h = connection.GetLogWriter();

				string[] m = new string[1];
				// m[0] receives the algorithm of the stored text, which NeedsReencryption inspects
				// later.
				KeyedStore<string, string> o = ReadPersistedSettings(m, g);

				int r = GetInitiateMode();
				if (r == InitiateOff)
				{
					return;
				}

				string t = GetSetting("oauthclientid");
				string u = GetSetting("oauthclientsecret");
				// True when the grant type, the Credentials setting, a client-grant scheme, an
				// ExternalAuth scheme or the checked literal setting marks a flow needing no
				// interactive user. RenewToken then requests a new token instead of refreshing.
				bool v = StringUtil.NQ(ClientGrantTypes, GetSetting("oauthgranttype")) || StringUtil.NQ(ClientGrantTypes, (string)connection.GetSetting(ContextKey.Credentials)) || UsesClientGrant(connection) || StringUtil.ContainsItem(d, "ExternalAuth") || (StringUtil.ContainsItem("auto", GetSetting(_Literal.r7FA997A461BA7EF1_)) && !StringUtil.IsBlank(GetSetting(_Literal.r7FA997A461BA7EF1_))) && !(oauthMode == InitiateRefresh);

				bool ac = connection.GetBoolSetting(ContextKey.UseCachedCredentialsWhenValidating);

				bool ae = StringUtil.ParseBool(GetSetting("PreferPersistedTokens"), false);

				OAuthTokenManager.SettingsLookup ag = new OAuthTokenManager.SettingsLookup(this);
				if (h == null)
				{
					// Refresh-style modes need only a client ID, while the other modes need both
					// ID and secret. Either requirement is waived by cached-credential validation
					// or a client grant. An externally managed setup with an "auto" scheme returns
					// quietly instead of throwing.
					if (oauthMode == InitiateRefresh || oauthMode == 3 || oauthMode == 4)
					{
						if (t.Length <= 0 && !ac && !v)
						{
							bool aj = IsExternallyManaged();
							if (aj && StringUtil.ContainsItem(d, "auto"))
							{
								return;
							}
							throw ErrorFactory3.q(ErrorCode.Authentication, 196611, "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
						}
					}
					else if ((t.Length <= 0 || u.Length <= 0) && !ac && !v)
					{
						bool aj = IsExternallyManaged();
						if (aj && StringUtil.ContainsItem(d, "auto"))
						{
							return;
						}
						throw ErrorFactory3.q(ErrorCode.Authentication, 196611, "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
					}
				}

				// In Refresh mode with nothing persisted, the tokens supplied on the connection
				// are copied into the "_persist_" settings, so they are checked and written back
				// like stored ones.
				bool am = (o == null || o.e() == 0) && r == InitiateRefresh;
				if (am)
				{
					CopyTokenValues(ag, TokenUpdateMode.SavePersisted);
				}

				OAuthTokenManager.TokenState an = GetTokenState();
				connection.WriteLog(5, LogEntry.AuthMessage, "AuthToken is {0}, created at {1}, expired in {2} s.", an, GetTokenTimestamp(), GetExpiresIn());
				if (an != OAuthTokenManager.TokenState.Valid || am || NeedsReencryption(m))
				{
					// Without the store's "oauth" entry there is no shared bracket. The token is
					// renewed directly, and the persisted values are then copied onto the plain
					// settings.
					if (g == null || !g.Eh("oauth"))
					{
						{
							if (ae)
							{
								CopyTokenValues(ag, TokenUpdateMode.LoadPersisted);
							}

							this.RenewToken(an, v, false, g);
							CopyTokenValues(ag, TokenUpdateMode.LoadPersisted);

							return;
						}
					}

					int ao = connection.GetTimeout() * 1000;
					// When GetLogWriter returns a value, the bracketed path always calls
					// RefreshOrReauthorize and writes, whatever the token state.
					if (h != null)
					{

						try
						{
							g.hk("oauth", ao);
							RefreshOrReauthorize(r);
							WritePersistedSettings(g, false);

						}
						finally
						{
							g.Eg("oauth");
						}
						return;
					}

					long ap = Clock.j();
					g.hk("oauth", ao);
					long at = Clock.j();
					connection.WriteLog(4, LogEntry.AuthMessage, "acquireLock operation took {0} ms", at - ap);
					connection.WriteLog(5, LogEntry.AuthMessage, "AuthToken is {0}, created at {1}, expired in {2} s.", an, GetTokenTimestamp(), GetExpiresIn());

						try
						{
							// Settings are read again and the state recomputed inside the bracket.
							// A token that became valid while the bracket was being acquired is
							// therefore not renewed a second time.
							o = ReadPersistedSettings(m, g);
							am = (o == null || o.e() == 0) && r == InitiateRefresh;
							if (am)
							{
								CopyTokenValues(ag, TokenUpdateMode.SavePersisted);
							}
							// A valid token stored under the wrong algorithm is only rewritten
							// with the current cipher, not renewed.
							if (an == OAuthTokenManager.TokenState.Valid && NeedsReencryption(m))
							{
								am = false;
								WritePersistedSettings(g, false);
							}
							else
							{
								an = GetTokenState();

								connection.WriteLog(5, LogEntry.AuthMessage, "AuthToken created at {}, expired in {}", GetTokenTimestamp(), GetExpiresIn());

								if (an != OAuthTokenManager.TokenState.Valid)
								{
									if (ae)
									{
										CopyTokenValues(ag, TokenUpdateMode.LoadPersisted);
									}
									am = false;
									// Passing true lets RenewToken wait out OAuthTokenLeaseTime
									// before acting on an Unknown or ExpiringSoon token.
									this.RenewToken(an, v, true, g);
								}


							}
							if (am)
							{
								this.RenewToken(an, v, false, g);
							}
						}
						finally
						{
							long au = Clock.j();
							g.Eg("oauth");
							long av = Clock.j();
							connection.WriteLog(4, LogEntry.AuthMessage, "releaseLock operation took {0} ms", av - au);
						}


				}
				// Clears the flag after one pass, so MarkForRefresh affects only the next
				// Authenticate.
				if (ForceRefresh)
				{
					ForceRefresh = false;
				}

				CopyTokenValues(ag, TokenUpdateMode.LoadPersisted);
			}
			finally
			{
				if (aw)
				{
					System.Threading.Monitor.Exit(be);
				}
			}
		}

		/// <summary>
		/// method to wait for OAuthTokenLeaseTime to expire
		/// </summary>
		private void WaitForLease()
		{
			// The lease time defaults to 2000 when the setting gives nothing usable; zero or a
			// negative value disables the wait. The loop calls StringUtil.dR with 50 until the
			// Clock.j difference reaches the lease time.
			int a = StringUtil.Nc(GetSetting("OAuthTokenLeaseTime"), 2000);
			if (a <= 0)
			{
				return;
			}

			long d = Clock.j();
			while (Clock.j() - d < a)
			{
				StringUtil.dR(leaseWaitLock, 50, true);
			}
		}
		/// <summary>
		/// Chooses the renewal action from the state. Missing or Unknown with a refresh token:
		/// refresh. Missing in GetAndRefresh mode, or Refresh mode with a verifier: new token.
		/// Expired or ExpiringSoon: a new token for client grants, otherwise refresh when a refresh
		/// token exists, otherwise a new token in GetAndRefresh mode. Only Unknown without a
		/// refresh token returns before the final write.
		/// </summary>
		private void RenewToken(OAuthTokenManager.TokenState a, bool d, bool e, TokenStore g)
		{
			int h = this.GetInitiateMode();
			string m = GetRefreshToken();
			bool o = h == InitiateGetAndRefresh || (h == InitiateRefresh && !StringUtil.IsBlank(GetSetting("OAuthVerifier")));
			bool r;
			if ((a == OAuthTokenManager.TokenState.Missing || a == OAuthTokenManager.TokenState.Unknown) && m.Length > 0)
			{
				if (e && a == OAuthTokenManager.TokenState.Unknown)
				{
					WaitForLease();
				}
				RefreshOrReauthorize(h);
			}
			else if (a == OAuthTokenManager.TokenState.Missing && o)
			{
				AcquireNewToken(d);
			}
			else if (a == OAuthTokenManager.TokenState.Expired || a == OAuthTokenManager.TokenState.ExpiringSoon)
			{
				// The lease wait applies only under the store bracket (e) and only for
				// ExpiringSoon, not for Expired.
				r = e && a == OAuthTokenManager.TokenState.ExpiringSoon;
				if (d)
				{
					if (r)
					{
						WaitForLease();
					}
					AcquireNewToken(true);
				}
				else if (m.Length > 0)
				{
					if (r)
					{
						WaitForLease();
					}
					RefreshOrReauthorize(h);
				}
				else if (h == InitiateGetAndRefresh)
				{
					if (r)
					{
						WaitForLease();
					}
					AcquireNewToken(false);
				}
			}

			else if (a == OAuthTokenManager.TokenState.Unknown)
			{
				return;
			}
			// Writes back whenever a persisted access or refresh token exists. This includes the
			// case where no renewal branch ran.
			if (!StringUtil.IsBlank(GetSetting("_persist_oauthaccesstoken")) || !StringUtil.IsBlank(GetSetting("_persist_oauthrefreshtoken")))
			{
				WritePersistedSettings(g, false);
			}
		}
		/// <summary>
		/// A failed refresh falls back to a new token only in GetAndRefresh mode; other modes
		/// rethrow the original exception with its stack.
		/// </summary>
		private void RefreshOrReauthorize(int a)
		{
			try
			{
				RefreshCurrentToken();
			}
			catch (System.Exception d)
			{
				if (a == InitiateGetAndRefresh)
				{
					connection.GetTracer().dh(1, LogEntry.AuthMessage, d);
					connection.WriteLog(1, LogEntry.AuthMessage, "Failed refreshing access token, attempting to get a new token.", new object[0]);
					AcquireNewToken(false);
				}
				else
				{
					throw;
				}
			}
		}

		private string GetSettingsLocation()
		{
			string a = GetSetting("OAuthSettingsLocation");

			return a;
		}
		/// <summary>
		/// The "_persist_" value wins; the plain setting is used only when the persisted one is
		/// empty. GetSetting never returns null, so Length is safe here.
		/// </summary>
		private string GetPersistedOrCurrent(string a, string d)
		{
			string e = GetSetting(a);
			if (e.Length <= 0)
			{
				e = GetSetting(d);
			}
			string g = e;

			return g;
		}
		private string GetAccessToken()
		{
			string a = GetPersistedOrCurrent("_persist_oauthaccesstoken", "oauthaccesstoken");
			return a;
		}
		private string GetExpiresIn()
		{
			string a = GetPersistedOrCurrent("_persist_oauthexpiresin", "oauthexpiresin");
			return a;
		}
		private string GetTokenTimestamp()
		{
			string a = GetPersistedOrCurrent("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			return a;
		}
		private string GetRefreshToken()
		{
			string a = GetPersistedOrCurrent("_persist_oauthrefreshtoken", "oauthrefreshtoken");
			return a;
		}
		private string GetRefreshContext()
		{
			string a = GetPersistedOrCurrent("_persist_oauthrefreshcontext", "oauthrefreshcontext");
			return a;
		}
		/// <summary>
		/// A client-grant connection always gets InitiateGetAndRefresh, whatever initiateoauth
		/// says. A blank value means off. "0" is compared exactly, while the other words go through
		/// StringHelper.w. Any unlisted value throws error 196614.
		/// </summary>
		protected internal int GetInitiateMode()
		{
			string a = GetSetting("initiateoauth");

			int d;
			if (UsesClientGrant(connection))
			{
				d = InitiateGetAndRefresh;
			}
			else if (StringUtil.IsBlank(a) || StringHelper.w(a, "OFF"))
			{
				d = InitiateOff;
			}
			else if (StringHelper.w(a, "GETANDREFRESH"))
			{
				d = InitiateGetAndRefresh;
			}
			else if (StringHelper.w(a, "REFRESH"))
			{
				d = InitiateRefresh;
			}
			else if (StringHelper.w(a, "1") || StringHelper.w(a, "y") || StringHelper.w(a, "yes") || StringHelper.w(a, "true"))
			{
				d = InitiateGetAndRefresh;
			}
			else if (a.Equals("0") || StringHelper.w(a, "n") || StringHelper.w(a, "no") || StringHelper.w(a, "false"))
			{
				d = InitiateOff;
			}
			else
			{
				throw ErrorFactory3.q(ErrorCode.Authentication, 196614, "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", a);
			}

			return d;
		}
		private string GetVerifier()
		{
			string a = GetSetting("oauthverifier");

			return a;
		}
		protected internal string GetSetting(string a)
		{
			// Maps a missing setting to an empty string, so callers can test Length without a null
			// check.
			return connection.GetStringSetting(a) ?? "";
		}
		private bool IsExternallyManaged()
		{
			string a = connection.GetStringSetting(ContextKey.ExternallyManagedAuthentication);

			return !StringUtil.IsBlank(a);
		}
		/// <summary>
		/// True when any name in the comma-separated ExternallyManagedAuthentication list has a
		/// non-blank connection setting.
		/// </summary>
		private bool HasExternalCredentials()
		{
			string a = connection.GetStringSetting(ContextKey.ExternallyManagedAuthentication);
			if (!StringUtil.IsBlank(a))
			{
				string[] g = StringUtil.Wk(a, true, ',');
				for (int m = 0; m < g.Length; m++)
				{
					string d = g[m];
					if (GetSetting(d).Trim().Length > 0)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Unless CheckPromptMode is turned off, a "noprompt" PromptMode refuses a new-token
		/// request that needs a user. Passing true bypasses the refusal, as client-grant renewals
		/// do.
		/// </summary>
		private void AcquireNewToken(bool a)
		{
			bool d = connection.GetBoolSetting("CheckPromptMode", true);

			string e = StringUtil.No(connection.GetStringSetting("PromptMode"), "prompt");
			if (d && StringHelper.w(e, "noprompt") && !a)
			{
				throw ErrorFactory3.I(ErrorCode.Authentication, "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new Object[0]);
			}
			RequestToken(TokenRequestNew);
		}
		private void RefreshCurrentToken()
		{
			RequestToken(TokenRequestRefresh);
		}
		private void RequestToken(int a)
		{
			// The timestamp is stamped before the request is sent, so the expiry is measured from
			// the request start.
			connection.SetModifiedProperty("_persist_oauthtokentimestamp", Clock.j().ToString());
			ConnectionSettings d;
			MetadataStatement e;
			ItemList2<IConfigSource> g = null;
			AuthenticationBase h;
			OAuthTokenManager.IValueLookup m;
			switch (a)
			{
				// The request runs in WEB mode with the verifier when one is set, and in APP mode
				// otherwise. AuthToken and AuthKey are forwarded only when non-blank. Only the
				// first result row is copied into the token settings.
				case TokenRequestNew:
					d = new ConnectionSettings();
					if (!StringUtil.IsBlank(this.GetVerifier()))
					{
						d.V("authmode", "WEB");
						d.V("Verifier", this.GetVerifier());
					}
					else
					{
						d.V("authmode", "APP");
					}
					if (!StringUtil.IsBlank(GetSetting("authtoken")))
					{
						d.V("AuthToken", GetSetting("authtoken"));
					}
					if (!StringUtil.IsBlank(GetSetting("authkey")))
					{
						d.V("AuthKey", GetSetting("authkey"));
					}
					e = ServiceRegistry.m.G(ProductInfo.x + ".oauth.getaccesstoken");
					try
					{
						e.A();
						g = ExecuteRequest(0, "GetOAuthAccessToken.rsb", d, 0, AuthRequestMode.Normal);
						if (g.GetLength() > 0)
						{
							CopyTokenValues(new OAuthTokenManager.TokenResultLookup(g.GetItem(0)), TokenUpdateMode.FromResult);
						}
					}
					finally
					{
						if (e != null)
						{
							((System.IDisposable)e).Dispose();
						}
					}
					break;
				case TokenRequestRefresh:
					// When GetLogWriter returns a value, the refresh is delegated to it with the
					// full token context and settings location. Otherwise only the refresh token
					// and context go to this class's RefreshAccessToken.
					h = connection.GetLogWriter();
					if (h != null)
					{
						d = new ConnectionSettings();
						d.V("oauthaccesstoken", GetAccessToken());
						d.V("oauthrefreshtoken", GetRefreshToken());
						d.V("oauthtokentimestamp", GetTokenTimestamp());
						d.V("oauthrefreshcontext", GetRefreshContext());
						d.V("oauthsettingslocation", this.GetSettingsLocation());
						m = h.RefreshAccessToken(d);
						CopyTokenValues(m, TokenUpdateMode.FromResult);
					}
					else
					{
						d = new ConnectionSettings();
						d.V("oauthrefreshtoken", GetRefreshToken());
						d.V("oauthrefreshcontext", GetRefreshContext());
						m = RefreshAccessToken(d);
						CopyTokenValues(m, TokenUpdateMode.FromResult);
					}
					break;
			}
		}

		/// <summary>
		/// The argument must be a ConnectionSettings, or the cast throws. The refresh context is
		/// removed before the script runs. Returns null when RefreshOAuthAccessToken.rsb yields no
		/// rows.
		/// </summary>
		public OAuthTokenManager.IValueLookup RefreshAccessToken(IDictionary a)
		{
			ConnectionSettings d = (ConnectionSettings)a;
			a.Remove("oauthrefreshcontext");
			MetadataStatement e = ServiceRegistry.m.G(ProductInfo.x + ".oauth.refreshaccesstoken");

			ItemList2<IConfigSource> g;
			try
			{
				e.A();
				g = ExecuteRequest(0, "RefreshOAuthAccessToken.rsb", d, 0, AuthRequestMode.Normal);
				if (g.GetLength() == 0)
				{
					return null;
				}
			}
			finally
			{
				if (e != null)
				{
					((System.IDisposable)e).Dispose();
				}
			}
			return new OAuthTokenManager.TokenResultLookup(g.GetItem(0));
		}
		/// <summary>
		/// Copies values between name forms, skipping blank lookups so existing settings survive.
		/// LoadPersisted copies "_persist_x" into "x". SavePersisted copies "x" into "_persist_x".
		/// FromResult reads "x" from the result and sets both names, except that oauthexpiresin is
		/// read from the result's "expiresin".
		/// </summary>
		private void CopyTokenValues(OAuthTokenManager.IValueLookup a, TokenUpdateMode d)
		{
			for (ParamEnumerator e = TokenValues.G(); e.aT();)
			{
				string g = (string)e.aR();
				string h = TokenValues.e(g);
				string m;
				string o;
				if (d == TokenUpdateMode.LoadPersisted)
				{
					m = g;
					o = h;
				}
				else if (d == TokenUpdateMode.FromResult && StringHelper.w(h, "oauthexpiresin"))
				{
					m = "expiresin";
					o = g;
				}
				else
				{
					m = h;
					o = g;
				}
				string r = a.Lookup(m);
				if (!StringUtil.IsBlank(r))
				{
					connection.SetProperty(o, r);
					if (d == TokenUpdateMode.FromResult)
					{
						connection.SetProperty(h, r);
					}
				}

			}
		}
		/// <summary>
		/// An empty access token, or a pending ForceRefresh, reports Missing. Otherwise the state
		/// comes from the expiry and timestamp.
		/// </summary>
		private OAuthTokenManager.TokenState GetTokenState()
		{
			if (GetAccessToken().Length <= 0)
			{
				return OAuthTokenManager.TokenState.Missing;
			}
			else if (ForceRefresh)
			{
				return OAuthTokenManager.TokenState.Missing;
			}
			else
			{
				string a = GetExpiresIn();
				string d = GetTokenTimestamp();
				return OAuthTokenManager.ComputeTokenState(a, d);
			}
		}
		/// <summary>
		/// Returns Unknown if either value is empty, and Valid if expires-in is -1. Otherwise
		/// expires-in is multiplied by 1000 and compared with the elapsed clock difference, using a
		/// 0.9 threshold and a 10000 window by default. Example: with expires-in 3600 the lifetime
		/// is 3600000; elapsed 1000000 is Valid, 3300000 is ExpiringSoon, and 3605000 is Expired,
		/// past the 2000 grace. A non-numeric value makes long.Parse throw.
		/// </summary>
		public static OAuthTokenManager.TokenState ComputeTokenState(string a, string d)
		{
			if (a.Length <= 0 || d.Length <= 0)
			{
				return OAuthTokenManager.TokenState.Unknown;
			}

			long e = long.Parse(a);
			if (e == -1L)
			{
				return OAuthTokenManager.TokenState.Valid;
			}
			long g = long.Parse(d);
			long h = Clock.j();
			long m = h - g;
			long o = e * 1000L;
			double r = 0.9;
			// Malformed threshold or window defaults are ignored, and the built-in values are
			// kept.
			string t = ConnectorSetup.DefaultSettings.X(ContextKey.OAuthRefreshThreshold);
			if (!StringUtil.IsBlank(t))
			{
				try
				{
					r = StringUtil.Nx(t, r);
				}
				catch (System.Exception)
				{
				}
			}

			int v = 10000;
			string ac = ConnectorSetup.DefaultSettings.X(ContextKey.OAuthRefreshWindow);
			if (!StringUtil.IsBlank(ac))
			{
				try
				{
					v = StringUtil.Nc(ac, v);
				}
				catch (System.Exception)
				{
				}
			}

			if (m > o * r || o - m < v)
			{
				if (m < o + 2000L)
				{
					return OAuthTokenManager.TokenState.ExpiringSoon;
				}
				else
				{
					return OAuthTokenManager.TokenState.Expired;
				}
			}
			else
			{
				return OAuthTokenManager.TokenState.Valid;
			}
		}
		/// <summary>
		/// Runs a request script through RetryPolicy. The first collected error is thrown, and
		/// results are returned only when no error was collected.
		/// </summary>
		protected internal ItemList2<IConfigSource> ExecuteRequest(int a, object d, ConnectionSettings e, int g, AuthRequestMode h)
		{
			BatchCollector m = new BatchCollector();
			PlanBuilder o = new PlanBuilder(null, null, null, a, d, g, h, e);
			MetadataStore r = GetMetadataStore();
			IConnectionContext t = r.t(o, m);
			IRequestContext u = new RequestHandler(r, t, d, e);
			RetryPolicy v = new RetryPolicy(connection, u);
			v.Run();
			ItemList2<LogException> ac = v.GetErrors();
			ItemList2<IConfigSource> ae;
			if (ac.GetLength() > 0)
			{
				throw ac.GetItem(0);
			}
			ae = u.Tp();
			return ae;
		}
		protected internal void MarkForRefresh()
		{
			ForceRefresh = true;
		}
		/// <summary>
		/// Built on first use. The ConnectionCore argument is this object only when it is one, and
		/// null otherwise.
		/// </summary>
		private MetadataStore GetMetadataStore()
		{
			if (this.metadataStore == null)
			{
				ConnectionCore a = null;
				if (this is ConnectionCore)
				{
					a = (ConnectionCore)this;
				}
				this.metadataStore = new MetadataStore(connection, a);
			}
			return this.metadataStore;
		}

		/// <summary>
		/// True for a client-grant scheme or credential type. On an EvdeFenConnection, a scheme
		/// listed in AnonymousAuthenticationTypes also counts.
		/// </summary>
		public static bool UsesClientGrant(DbConnection2 a)
		{
			string d = a.GetStringSetting("");
			string e = (string)a.GetSetting(ContextKey.Credentials);

			if (StringUtil.NQ(ClientGrantSchemes, d) || StringUtil.NQ(ClientGrantTypes, e))
			{
				return true;
			}

			string[] g = null;
			if (a is EvdeFenConnection)
			{
				g = ((EvdeFenConnection)a).GetStringArrayOr(ContextKey.AnonymousAuthenticationTypes, null);
			}

			if (g == null)
			{
				return false;
			}
			else
			{
				return StringUtil.NQ(g, d);
			}
		}

		/// <summary>
		/// With a blank key, the algorithm argument is ignored and the built-in PASSWORD cipher is
		/// returned.
		/// </summary>
		public static EncryptionCipher CreateCipher(string a, string d)
		{

			if (!StringUtil.IsBlank(d))
			{
				return EncryptionCipher.hR(a, d);
			}
			else
			{
				return EncryptionCipher.hR("PASSWORD", StringUtil.BR(EncryptionCipher.u));
			}
		}
		/// <summary>
		/// With OAuthEncryptKey set, stored text not marked AES256PK or AES256PKNEW must be
		/// rewritten. Without a key and with EncryptSettings on, anything other than PASSWORD must
		/// be rewritten.
		/// </summary>
		private bool NeedsReencryption(string[] a)
		{
			bool d = !StringUtil.IsBlank(GetSetting("OAuthEncryptKey"));

			if (d)
			{
				return !(StringUtil.ContainsItem(a[0], "AES256PKNEW") || StringUtil.ContainsItem(a[0], "AES256PK"));
			}
			else
			{
				return !StringUtil.ContainsItem(EncryptSettings ? "PASSWORD" : null, a[0]);
			}
		}
		private bool IsOAuthScheme(string a)
		{
			if (StringUtil.NQ(OAuthSchemes, a))
			{
				return true;
			}

			if (this.additionalOAuthSchemes == null)
			{
				return false;
			}

			return StringUtil.NQ(this.additionalOAuthSchemes, a);
		}

		/// <summary>
		/// Lookup over this manager's connection settings. Used to move values between the plain
		/// and "_persist_" names.
		/// </summary>
		public sealed class SettingsLookup : OAuthTokenManager.IValueLookup
		{
			private OAuthTokenManager owner;

			public SettingsLookup(OAuthTokenManager a)
			{
				owner = a;
			}

			public string Lookup(string a)
			{
				string d = owner.GetSetting(a);

				return d;
			}
		}
		/// <summary>
		/// Lookup over one result row of a token request script.
		/// </summary>
		public sealed class TokenResultLookup : OAuthTokenManager.IValueLookup
		{
			private IConfigSource row;

			public TokenResultLookup(IConfigSource a)
			{
				row = a;
			}

			public string Lookup(string a)
			{
				string d = row.pi(a);
				return d;
			}
		}
		/// <summary>
		/// Lookup over a plain dictionary. The cast throws if a stored value is not a string.
		/// </summary>
		public sealed class DictionaryLookup : OAuthTokenManager.IValueLookup
		{

			private System.Collections.IDictionary values;
			public DictionaryLookup(System.Collections.IDictionary a)
			{
				this.values = a;
			}


			public string Lookup(string a)
			{
				string d = (string)this.values[a];
				return d;
			}
		}

		/// <summary>
		/// Represents the Property/Setting value storage.
		/// </summary>
		public interface IValueLookup
		{
			string Lookup(string p0);
		}
	}
}
