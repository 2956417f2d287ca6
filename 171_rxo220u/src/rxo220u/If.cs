/*
 * Runs the OAuth side of a connection (bek). It decides whether OAuth applies, reads persisted
 * token settings from the store's "oauth" entry, grades the current token by age, and gets or
 * refreshes a token through the GetOAuthAccessToken.rsb and RefreshOAuthAccessToken.rsb scripts
 * before writing the results back. The map e links each "_persist_" key to the setting it fills,
 * and loading, applying, storing and serializing all walk it. Y and m hold the static syncRoot
 * monitor and, when an "oauth" entry exists, the store's "oauth" lock. Stored text may be plain or
 * start with an "encrypted:<mode>:" prefix listed in H.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace rxo220u
{
	internal partial class If
	{
		protected internal tB bek;
		/// <summary>
		/// Maps each persisted key, such as "_persist_oauthexpiresin", to the setting name it
		/// copies to; filled in the constructor.
		/// </summary>
		protected internal clp<string, string> e;
		private Ot scriptEngine;
		private int authFlowMode;
		private bool throwOnStorageErrors;
		/// <summary>
		/// Reentrancy guard for C(): while it is set, a nested C() returns false at once.
		/// </summary>
		protected internal bool W;
		/// <summary>
		/// Encrypt stored settings even without an explicit key; read from EncryptOAuthSettings,
		/// true by default.
		/// </summary>
		protected internal bool bel;
		/// <summary>
		/// Set by Bm(). It makes GetTokenState report RequiredMissing even when an access token
		/// exists, and Y clears it near the end of a run.
		/// </summary>
		protected internal bool F;
		private static object waitLock;
		private static readonly string[] oauthSchemes;
		private static readonly string[] clientSchemes;
		/// <summary>
		/// Pairs of stored-text prefix and encryption mode, read two at a time by G.
		/// </summary>
		public static string[] H;
		/// <summary>
		/// Static monitor shared by all instances; serializes Y and m.
		/// </summary>
		private static object syncRoot;
		public If(Xl connection)
		{
			throwOnStorageErrors = true;
			W = false;
			bel = true;
			F = false;
			bool check = !(connection is tB);
			if (!check)
			{
				bek = (tB)connection;
			}
			else
			{
				check = !(connection is XV);
				if (!check)
				{
					bek = ((XV)connection).IQ();
				}
			}
			this.authFlowMode = 1;
			e = new clp<string, string>();
			RegisterPersistedKeys(e);
			bel = bek.Ws("EncryptOAuthSettings", true);
		}
		public void E()
		{
			bool check = !C();
			if (!check)
			{
				n();
			}
		}
		/// <summary>
		/// Sets every persisted setting to "" and force-writes the result, but only when the store
		/// already has an "oauth" entry. The store lock waits up to Op()*1000 ms and is released in
		/// the finally block even if saving throws.
		/// </summary>
		public void m()
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				kQ store = bek.V();
				bool check = store != null && store.yZ("oauth");
				if (!check)
				{
					return;
				}
				int timeout = bek.Op() * 1000;
				try
				{
					long start = cuW.i();
					store.Do("oauth", timeout);
					long acquired = cuW.i();
					bek.g("acquireLock operation took " + (acquired - start) + " ms", 4, "AUTH", "Messag");
					cuV keys = e.U();
					while (keys.Ft())
					{
						string key = (string)keys.FB();
						bek.i(key, "");
					}
					SavePersistedSettings(store, true);
				}
				finally
				{
					long releaseStart = cuW.i();
					store.yX("oauth");
					long released = cuW.i();
					bek.g("releaseLock operation took " + (released - releaseStart) + " ms", 4, "AUTH", "Messag");
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// True only when GetAuthSchemes is "*" or "Always" and A() is not 0. With "*", the
		/// GetOAuthAccessToken.rsb script must also be found.
		/// </summary>
		protected internal bool C()
		{
			bool result;
			bool check = !W;
			if (!check)
			{
				result = false;
			}
			else
			{
				result = false;
				try
				{
					W = true;
					string schemes = bek.jB(JOt.GetAuthSchemes);
					check = "*".Equals(schemes) || "Always".Equals(schemes);
					if (!check)
					{
						result = false;
					}
					else
					{
						int initiateMode = A();
						bool enabled = false;
						check = !(initiateMode == 0);
						if (!check)
						{
							enabled = false;
						}
						else
						{
							enabled = true;
						}
						check = !enabled || "Always".Equals(schemes);
						if (!check)
						{
							OI script = GetScriptEngine().E("GetOAuthAccessToken.rsb");
							check = !(script == null);
							if (!check)
							{
								enabled = false;
							}
						}
						result = enabled;
					}
				}
				finally
				{
					W = false;
				}
			}
			return result;
		}
		private void LoadPersistedSettings(string[] storedMode, kQ store)
		{
			// With no store or no "oauth" entry, both the settings and storedMode stay as they
			// are.
			bool check = store != null && store.yZ("oauth");
			if (!check)
			{
				return;
			}
			string content = null;
			try
			{
				long start = cuW.i();
				content = store.yg("oauth");
				long finished = cuW.i();
				bek.g("readToken operation took " + (finished - start) + " ms", 4, "AUTH", "Messag");
			}
			catch (Exception ex)
			{
				// A failed read is rethrown as CredentialsException while throwOnStorageErrors is
				// set, which the constructor does; otherwise content stays null.
				check = !throwOnStorageErrors;
				if (!check)
				{
					throw GJ.f("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]", ex, new object[] { pO.Fh(ex) });
				}
			}
			check = pO.YF(content);
			if (!check)
			{
				// Decoded pairs are written into bek under their persisted keys, and G records the
				// encryption mode it found in storedMode[0].
				string encryptKey = n("OAuthEncryptKey");
				clp<string, string> settings = G(content, encryptKey, storedMode);
				cuV keys = settings.U();
				while (keys.Ft())
				{
					string key = (string)keys.FB();
					bek.i(key, settings.m(key));
				}
			}
		}
		private void SavePersistedSettings(kQ store, bool force)
		{
			bool check = !(store == null);
			if (!check)
			{
				return;
			}
			string encryptKey = n("OAuthEncryptKey");
			JAQ cipher = null;
			// A cipher is used unless bel is off and no key is set. With a key, the mode is
			// AES256PKNEW; with bel and no key, O falls back to PASSWORD. The stored text becomes
			// "encrypted:" + mode + ":" + ciphertext, and eg() runs even if encryption throws.
			check = !bel && pO.YF(encryptKey);
			if (!check)
			{
				cipher = O("AES256PKNEW", encryptKey);
			}
			string content = SerializeSettings();
			check = cipher == null;
			if (!check)
			{
				try
				{
					content = "encrypted:" + cipher.eQ() + ":" + cipher.NL(content);
				}
				finally
				{
					cipher.eg();
				}
			}
			try
			{
				// Empty content is written only when force is set, as m does when clearing.
				check = content.Length <= 0 && !force;
				if (!check)
				{
					long start = cuW.i();
					store.De("oauth", content);
					long finished = cuW.i();
					bek.g("writeToken operation took " + (finished - start) + " ms", 4, "AUTH", "Messag");
				}
			}
			catch (Exception ex)
			{
				check = !throwOnStorageErrors;
				if (!check)
				{
					throw GJ.f("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", ex, new object[] { pO.Fh(ex) });
				}
			}
		}
		/// <summary>
		/// Decodes stored text into a settings map and reports its encryption mode in mode[0], so
		/// mode needs at least one slot. Plain text leaves mode[0] unchanged.
		/// </summary>
		public static clp<string, string> G(string content, string encryptKey, string[] mode)
		{
			JAQ cipher = null;
			int index = 0;
			bool check;
			// H stores prefix and mode in pairs, so index advances by 2 and H[index + 1] is the
			// mode. PASSWORD mode ignores the supplied key.
			while (index < H.Length)
			{
				check = !content.StartsWith(H[index]);
				if (!check)
				{
					mode[0] = H[index + 1];
					check = !mode[0].Equals("PASSWORD");
					if (!check)
					{
						cipher = O(H[index + 1], null);
					}
					else
					{
						cipher = O(H[index + 1], encryptKey);
					}
					break;
				}
				index += 2;
			}
			// Text that starts with "encrypted:" but matches no known prefix cannot be read and
			// throws.
			check = cipher != null;
			if (!check)
			{
				check = !pO.U(content, "encrypted:", true);
				if (!check)
				{
					throw GJ.b("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
				}
			}
			else
			{
				// O returns a PASSWORD cipher when the key is empty. So a non-PASSWORD file read
				// without a key throws here, for example "encrypted:AES256PKNEW:..." with no
				// OAuthEncryptKey.
				check = mode[0].Equals("PASSWORD") || !cipher.eQ().Equals("PASSWORD");
				if (!check)
				{
					throw GJ.b("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
				}
				try
				{
					// After "encrypted:" is removed, the text before the first ":" is also removed
					// when cuZ.U matches it to the cipher's mode. The decrypted text must pass h,
					// or the key is treated as wrong.
					string payload = cuZ.l(content, "encrypted:".Length);
					int separator = payload.IndexOf(":");
					check = separator <= -1;
					if (!check)
					{
						string prefix = cuZ.m(payload, 0, separator);
						check = !cuZ.U(prefix, cipher.eQ());
						if (!check)
						{
							payload = cuZ.l(payload, separator + 1);
						}
					}
					content = cipher.Ns(payload);
					check = h(content);
					if (!check)
					{
						throw GJ.b("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
					}
				}
				finally
				{
					cipher.eg();
				}
			}
			clp<string, string> settings = new clp<string, string>();
			int lineStart = 0;
			int lineEnd = 0;
			// A line ends at the first '\r' or '\n'. For "a=b\r\nc=d", the first line is "a=b",
			// the '\n' then yields an empty line that is skipped, and the last line is "c=d". Each
			// trimmed line splits at its first '='; lines without one are ignored.
			while (true)
			{
				check = lineStart >= content.Length;
				if (check)
				{
					break;
				}
				int carriageReturn = content.IndexOf('\r', lineStart);
				int lineFeed = content.IndexOf('\n', lineStart);
				check = !(carriageReturn == -1);
				if (!check)
				{
					lineEnd = lineFeed;
				}
				else
				{
					check = !(lineFeed == -1);
					if (!check)
					{
						lineEnd = carriageReturn;
					}
					else
					{
						lineEnd = Math.Min(carriageReturn, lineFeed);
					}
				}
				check = !(lineEnd == -1);
				if (!check)
				{
					lineEnd = content.Length;
				}
				string line = cuZ.m(content, lineStart, lineEnd).Trim();
				int equalsIndex = line.IndexOf("=");
				check = equalsIndex == -1;
				if (!check)
				{
					string key = cuZ.m(line, 0, equalsIndex);
					string value = cuZ.l(line, equalsIndex + 1);
					settings.HJ(key, value);
				}
				lineStart = lineEnd + 1;
			}
			clp<string, string> result;
			result = settings;
			return result;
		}
		/// <summary>
		/// Accepts empty text, all-ASCII text, or text containing "_persist_". Any other text with
		/// a character of 0x80 or above counts as a bad decryption.
		/// </summary>
		public static bool h(string content)
		{
			bool check = !pO.YF(content);
			bool result;
			if (!check)
			{
				result = true;
			}
			else
			{
				bool hasNonAscii = false;
				int index = 0;
				while (index < content.Length)
				{
					check = content[index] < '\u0080';
					if (!check)
					{
						hasNonAscii = true;
						break;
					}
					index++;
				}
				check = !hasNonAscii;
				if (!check)
				{
					result = (content.IndexOf("_persist_") > -1);
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Writes "key=value" lines, each ended by Environment.NewLine, for every persisted key
		/// whose current value is non-empty.
		/// </summary>
		private string SerializeSettings()
		{
			ckS builder = new ckS();
			string newLine = Environment.NewLine;
			cuV keys = e.U();
			while (keys.Ft())
			{
				string key = (string)keys.FB();
				bool check = pO.YF(n(key));
				if (!check)
				{
					builder.Mg(key).Mg("=").Mg(n(key)).Mg(newLine);
				}
			}
			string result;
			result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Besides the two fixed expiry keys, each "ado" property whose column 13 matches "true" is
		/// persisted as "_persist_" plus the name from column 0.
		/// </summary>
		private static void RegisterPersistedKeys(clp<string, string> keys)
		{
			keys.HJ("_persist_oauthexpiresin", "oauthexpiresin");
			keys.HJ("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			Ol properties = rxo220u.f.G("ado");
			while (properties.h())
			{
				string name = pO.Wh(properties.w(0));
				string persisted = properties.w(13);
				bool check = !pO.QN(persisted, "true");
				if (!check)
				{
					keys.HJ("_persist_" + name, name);
				}
			}
		}
		public void n()
		{
			Y(uX.DontRequireAuthentication);
		}
		/// <summary>
		/// Returns at once for AllowAnyScheme or when C() is false. An empty scheme is treated as
		/// "auto".
		/// </summary>
		public void Y(uX requirement)
		{
			bool check = requirement == uX.AllowAnyScheme || !C();
			if (check)
			{
				return;
			}
			string scheme = bek.DJ("");
			check = !pO.YF(scheme);
			if (!check)
			{
				scheme = "auto";
			}
			// A non-OAuth scheme other than "auto" returns. Under "auto", OAuth continues only if
			// EnforceOAuth is set, which also blanks user and password, or if no credential named
			// by GetAuthType has a value.
			check = IsOAuthScheme(scheme);
			if (!check)
			{
				check = !pO.QN(scheme, "auto");
				if (check)
				{
					return;
				}
				bool enforce = pO.QH(n("EnforceOAuth"), false);
				check = enforce || !HasCredentialValues();
				if (!check)
				{
					return;
				}
				check = !enforce;
				if (!check)
				{
					bek.sX("user", "");
					bek.sX("password", "");
				}
			}
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				kQ store = bek.V();
				string[] storedMode = new string[1];
				LoadPersistedSettings(storedMode, store);
				// InitiateOAuth mode 0 (see A) stops here, after the persisted values are loaded.
				check = !(A() == 0);
				if (!check)
				{
					return;
				}
				string clientId = n("oauthclientid");
				string clientSecret = n("oauthclientsecret");
				// n("") reads the same setting as the scheme lookup above. No prompt is needed for
				// PASSWORD or CLIENT grant types or prompt settings, for client schemes, or for
				// "auto" outside authFlowMode 2.
				bool noPrompt = pO.Qs(new string[] { "PASSWORD", "CLIENT" }, n("oauthgranttype"))
					|| pO.Qs(new string[] { "PASSWORD", "CLIENT" }, (string)bek.Dc(JOt.TokenRetrievalUserPrompt))
					|| pO.Qs(clientSchemes, n(""))
					|| (pO.QN("auto", n("")) && !pO.YF(n("")) && !(authFlowMode == 2));
				bool promptRequired = bek.jE(JOt.GetPromptRequired);
				bool preferPersisted = pO.QH(n("PreferPersistedTokens"), false);
				// Flow modes 2 and 3 need only a client id; other modes need both an id and a
				// secret, unless a prompt is required or not needed. Without them, "auto" with
				// auth types returns quietly and every other case throws.
				check = authFlowMode != 2 && !(authFlowMode == 3);
				if (!check)
				{
					check = clientId.Length > 0 || promptRequired ? true : noPrompt;
				}
				else
				{
					check = clientId.Length > 0 && clientSecret.Length > 0 || promptRequired ? true : noPrompt;
				}
				if (!check)
				{
					bool hasAuthTypes = HasAuthTypes();
					check = !hasAuthTypes || !pO.QN(scheme, "auto");
					if (!check)
					{
						return;
					}
					throw GJ.b("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
				}
				If.Hn state = GetTokenState();
				// A still-valid token stored in an unchanged encryption mode skips all token work.
				check = state == If.Hn.DontPrompt && !EncryptionModeChanged(storedMode);
				if (!check)
				{
					// With no "oauth" entry there is nothing to lock, so the token is acquired
					// directly.
					check = store != null && store.yZ("oauth");
					if (!check)
					{
						if (preferPersisted)
						{
							ApplyPersistedValues();
						}
						AcquireToken(state, noPrompt, store);
						ApplyPersistedValues();
						return;
					}
					int timeout = bek.Op() * 1000;
					int leaseTime = pO.Qw(n("OAuthTokenLeaseTime"), 2000);
					long start = cuW.i();
					store.Do("oauth", timeout);
					long acquired = cuW.i();
					bek.g("acquireLock operation took " + (acquired - start) + " ms", 4, "AUTH", "Messag");
					try
					{
						// Settings are reloaded under the store lock because another holder may
						// have renewed the token while this one waited.
						LoadPersistedSettings(storedMode, store);
						// A valid token stored in a different encryption mode is only rewritten in
						// the current mode.
						check = state != If.Hn.DontPrompt || !EncryptionModeChanged(storedMode);
						if (!check)
						{
							SavePersistedSettings(store, false);
						}
						else
						{
							state = GetTokenState();
							// For CanRefresh or CanPromptAndDontRequire with a positive
							// OAuthTokenLeaseTime (default 2000 ms), the code waits that long in
							// 50 ms steps before acquiring.
							check = state != If.Hn.CanRefresh && state != If.Hn.CanPromptAndDontRequire || !(leaseTime > 0);
							if (!check)
							{
								long waitStart = cuW.i();
								while (cuW.i() - waitStart < leaseTime)
								{
									pO.Y(waitLock, 50, true);
								}
							}
							check = state == If.Hn.DontPrompt;
							if (!check)
							{
								if (preferPersisted)
								{
									ApplyPersistedValues();
								}
								AcquireToken(state, noPrompt, store);
							}
						}
					}
					finally
					{
						long releaseStart = cuW.i();
						store.yX("oauth");
						long released = cuW.i();
						bek.g("releaseLock operation took " + (released - releaseStart) + " ms", 4, "AUTH", "Messag");
					}
				}
				// Every path that reaches here clears F and copies the persisted values to their
				// target settings.
				check = !F;
				if (!check)
				{
					F = false;
				}
				ApplyPersistedValues();
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Picks the request type. With a refresh token, RequiredMissing or CanPromptAndDontRequire
		/// refreshes. RequiredMissing with mode 1, or with mode 2 and a verifier, prompts.
		/// RefreshRequired or CanRefresh prompts when no prompt is needed, otherwise refreshes if a
		/// refresh token exists, otherwise prompts in mode 1. CanPromptAndDontRequire without a
		/// refresh token returns without saving; all other paths save.
		/// </summary>
		private void AcquireToken(If.Hn state, bool noPrompt, kQ store)
		{
			int initiateMode = A();
			string refreshToken = GetRefreshToken();
			bool check = state != If.Hn.RequiredMissing && state != If.Hn.CanPromptAndDontRequire || !(refreshToken.Length > 0);
			if (!check)
			{
				RefreshOrPrompt(initiateMode);
			}
			else
			{
				check = state != If.Hn.RequiredMissing || initiateMode != 1 && (initiateMode != 2 || pO.YF(n("OAuthVerifier")));
				if (!check)
				{
					RequestTokenWithPrompt(noPrompt);
				}
				else
				{
					check = state != If.Hn.RefreshRequired && !(state == If.Hn.CanRefresh);
					if (!check)
					{
						check = !noPrompt;
						if (!check)
						{
							RequestTokenWithPrompt(true);
						}
						else
						{
							check = refreshToken.Length <= 0;
							if (!check)
							{
								RefreshOrPrompt(initiateMode);
							}
							else
							{
								check = !(initiateMode == 1);
								if (!check)
								{
									RequestTokenWithPrompt(false);
								}
							}
						}
					}
					else
					{
						check = !(state == If.Hn.CanPromptAndDontRequire);
						if (!check)
						{
							return;
						}
					}
				}
			}
			SavePersistedSettings(store, false);
		}
		/// <summary>
		/// In mode 1, a failed refresh is logged and replaced by a new token request that may not
		/// prompt; in other modes the error is rethrown.
		/// </summary>
		private void RefreshOrPrompt(int initiateMode)
		{
			try
			{
				RefreshToken();
			}
			catch (Exception ex)
			{
				bool check = !(initiateMode == 1);
				if (!check)
				{
					bek.WL(ex, 1);
					bek.g("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
					RequestTokenWithPrompt(false);
				}
				else
				{
					throw;
				}
			}
		}
		/// <summary>
		/// Each of these getters prefers the "_persist_" value and falls back to the plain setting
		/// when it is empty.
		/// </summary>
		private string GetAccessToken()
		{
			string value = n("_persist_oauthaccesstoken");
			bool check = value.Length > 0;
			if (!check)
			{
				value = n("oauthaccesstoken");
			}
			return value;
		}
		private string GetExpiresIn()
		{
			string value = n("_persist_oauthexpiresin");
			bool check = value.Length > 0;
			if (!check)
			{
				value = n("oauthexpiresin");
			}
			return value;
		}
		private string GetTokenTimestamp()
		{
			string value = n("_persist_oauthtokentimestamp");
			bool check = value.Length > 0;
			if (!check)
			{
				value = n("oauthtokentimestamp");
			}
			return value;
		}
		private string GetRefreshToken()
		{
			string value = n("_persist_oauthrefreshtoken");
			bool check = value.Length > 0;
			if (!check)
			{
				value = n("oauthrefreshtoken");
			}
			return value;
		}
		/// <summary>
		/// Client schemes give mode 1. Otherwise, an empty or OFF InitiateOAuth gives 0,
		/// GETANDREFRESH gives 1, REFRESH gives 2, and any other value gives 1 or 0 as IV.j
		/// decides.
		/// </summary>
		protected internal int A()
		{
			string initiate = n("initiateoauth");
			string scheme = bek.DJ("");
			bool check = pO.QX(clientSchemes, scheme) == -1;
			int mode;
			if (!check)
			{
				mode = 1;
			}
			else
			{
				check = !pO.YF(initiate) && !cuZ.U(initiate, "OFF");
				if (!check)
				{
					mode = 0;
				}
				else
				{
					check = !cuZ.U(initiate, "GETANDREFRESH");
					if (!check)
					{
						mode = 1;
					}
					else
					{
						check = !cuZ.U(initiate, "REFRESH");
						if (!check)
						{
							mode = 2;
						}
						else
						{
							check = !IV.j(initiate);
							if (!check)
							{
								mode = 1;
							}
							else
							{
								mode = 0;
							}
						}
					}
				}
			}
			return mode;
		}
		private string GetVerifier()
		{
			string verifier = n("oauthverifier");
			return verifier;
		}
		protected internal string n(string name)
		{
			string value = bek.DJ(name);
			string result = value == null ? "" : value;
			return result;
		}
		private bool HasAuthTypes()
		{
			string authTypes = bek.jB(JOt.GetAuthType);
			bool result;
			bool check = pO.YF(authTypes);
			if (!check)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		private bool HasCredentialValues()
		{
			string authTypes = bek.jB(JOt.GetAuthType);
			bool check = pO.YF(authTypes);
			if (!check)
			{
				string[] names = pO.fV(authTypes, true, ',');
				int index = 0;
				while (index < names.Length)
				{
					string name = names[index];
					check = n(name).Trim().Length <= 0;
					if (!check)
					{
						return true;
					}
					index++;
				}
			}
			return false;
		}
		/// <summary>
		/// Throws when CheckPromptMode (default true) is on, PromptMode (default "prompt") is
		/// noprompt, and the caller did not allow it; otherwise requests a full token.
		/// </summary>
		private void RequestTokenWithPrompt(bool allowed)
		{
			bool checkPromptMode = bek.Ws("CheckPromptMode", true);
			string promptMode = pO.Qf(bek.DJ("PromptMode"), "prompt");
			bool check = !checkPromptMode || !cuZ.U(promptMode, "noprompt") ? true : allowed;
			if (!check)
			{
				throw GJ.b("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new object[0]);
			}
			this.RequestToken(1);
		}
		private void RefreshToken()
		{
			this.RequestToken(0);
		}
		private void RequestToken(int mode)
		{
			cut inputs = new cut();
			JQl<cOA> results = null;
			// The timestamp is set before the request, so p measures the token's age from this
			// moment.
			bek.sX("_persist_oauthtokentimestamp", string.Concat((object)cuW.i()));
			bool check;
			switch (mode)
			{
				// Mode 1 sends authmode WEB with the verifier when one is set, or APP otherwise,
				// plus AuthToken and AuthKey when present. Mode 0 sends only the refresh token.
				case 1:
					{
						check = pO.YF(this.GetVerifier());
						if (!check)
						{
							inputs.E("authmode", "WEB");
							inputs.E("Verifier", this.GetVerifier());
						}
						else
						{
							inputs.E("authmode", "APP");
						}
						check = pO.YF(n("authtoken"));
						if (!check)
						{
							inputs.E("AuthToken", n("authtoken"));
						}
						check = pO.YF(n("authkey"));
						if (!check)
						{
							inputs.E("AuthKey", n("authkey"));
						}
						results = this.h(0, "GetOAuthAccessToken.rsb", inputs, 0, uX.DontRequireAuthentication);
						break;
					}
				case 0:
					{
						inputs.E("oauthrefreshtoken", this.GetRefreshToken());
						results = this.h(0, "RefreshOAuthAccessToken.rsb", inputs, 0, uX.DontRequireAuthentication);
						break;
					}
			}
			// Only the first result row is stored.
			check = results == null || !(results.oc() > 0);
			if (!check)
			{
				StoreTokenResponse(results.Nu(0));
			}
		}
		private void ApplyPersistedValues()
		{
			cuV keys = e.U();
			while (keys.Ft())
			{
				string key = (string)keys.FB();
				string target = e.m(key);
				string value = n(key);
				bool check = pO.YF(value);
				if (!check)
				{
					bek.i(target, value);
				}
			}
		}
		private void StoreTokenResponse(cOA response)
		{
			cuV keys = e.U();
			while (keys.Ft())
			{
				string key = (string)keys.FB();
				string target = e.m(key);
				// Each response field is named after its target setting, except oauthexpiresin,
				// which is read from "expiresin". Every value is written under both the persisted
				// key and the target name.
				string field = cuZ.U(target, "oauthexpiresin") ? "expiresin" : target;
				string value = response.MH(field);
				bool check = pO.YF(value);
				if (!check)
				{
					bek.i(key, value);
					bek.i(target, value);
				}
			}
		}
		private If.Hn GetTokenState()
		{
			bool check = this.GetAccessToken().Length > 0;
			If.Hn state;
			if (!check)
			{
				state = If.Hn.RequiredMissing;
			}
			else
			{
				check = !F;
				if (!check)
				{
					state = If.Hn.RequiredMissing;
				}
				else
				{
					string expiresIn = this.GetExpiresIn();
					string timestamp = GetTokenTimestamp();
					state = p(expiresIn, timestamp);
				}
			}
			return state;
		}
		/// <summary>
		/// Grades a token by age. A missing expiry or timestamp gives CanPromptAndDontRequire, and
		/// an expiry of -1 gives DontPrompt. With expiresIn 3600 and factor 0.9, lifetime is
		/// 3,600,000. The token is DontPrompt up to 3,240,000 elapsed (with at least 10,000 left),
		/// CanRefresh below 3,602,000, and RefreshRequired after that.
		/// </summary>
		public static If.Hn p(string expiresIn, string timestamp)
		{
			bool check = expiresIn.Length > 0 && timestamp.Length > 0;
			If.Hn state;
			if (!check)
			{
				state = If.Hn.CanPromptAndDontRequire;
			}
			else
			{
				long seconds = long.Parse(expiresIn);
				check = !(seconds == -1L);
				if (!check)
				{
					state = If.Hn.DontPrompt;
				}
				else
				{
					long issued = long.Parse(timestamp);
					long now = cuW.i();
					long elapsed = now - issued;
					long lifetime = seconds * 1000L;
					double factor = 0.9;
					string factorSetting = WhY.H.V(JOt.OAuthTokenLeaseTimeFactor);
					check = pO.YF(factorSetting);
					if (!check)
					{
						try
						{
							// An OAuthTokenLeaseTimeFactor that cannot be parsed keeps the factor
							// at 0.9.
							factor = pO.QL(factorSetting, factor);
						}
						catch (Exception)
						{
						}
					}
					check = !(elapsed > lifetime * factor) && !(lifetime - elapsed < 10000L);
					if (!check)
					{
						check = elapsed < lifetime + 2000L;
						if (!check)
						{
							state = If.Hn.RefreshRequired;
						}
						else
						{
							state = If.Hn.CanRefresh;
						}
					}
					else
					{
						state = If.Hn.DontPrompt;
					}
				}
			}
			return state;
		}
		/// <summary>
		/// Runs a script through Ot and JlB. The first error from the run is thrown; otherwise the
		/// executor's result rows are returned.
		/// </summary>
		protected internal JQl<cOA> h(int operation, object script, cut inputs, int flags, uX requirement)
		{
			un output = new un();
			Oe request = new Oe(null, null, null, operation, script, flags, requirement, inputs);
			Ot engine = GetScriptEngine();
			cef context = engine.f(request, output);
			JYu executor = new Jll(engine, context, script, inputs);
			JlB runner = new JlB(bek, executor);
			runner.Nc();
			JQl<pp> errors = runner.w();
			bool check = errors.oc() <= 0;
			if (!check)
			{
				throw errors.Nu(0);
			}
			JQl<cOA> results = executor.NB();
			return results;
		}
		protected internal void Bm()
		{
			F = true;
		}
		/// <summary>
		/// The engine is created once and reused; this instance is its owner only when it is a dd.
		/// </summary>
		private Ot GetScriptEngine()
		{
			bool check = !(scriptEngine == null);
			if (!check)
			{
				dd owner = null;
				check = !(this is dd);
				if (!check)
				{
					owner = (dd)this;
				}
				scriptEngine = new Ot(bek, owner);
			}
			return scriptEngine;
		}
		/// <summary>
		/// An empty key gives a PASSWORD cipher keyed from pO.FM(JAQ.i) instead of the requested
		/// algorithm.
		/// </summary>
		public static JAQ O(string algorithm, string key)
		{
			bool check = pO.YF(key);
			JAQ cipher;
			if (!check)
			{
				cipher = JAQ.p(algorithm, key);
			}
			else
			{
				cipher = JAQ.p("PASSWORD", pO.FM(JAQ.i));
			}
			return cipher;
		}
		/// <summary>
		/// The expected mode is AES256PKNEW with a key, PASSWORD with bel and no key, and null
		/// otherwise. Plain stored text leaves storedMode[0] null, so it matches the null case.
		/// </summary>
		private bool EncryptionModeChanged(string[] storedMode)
		{
			bool hasKey = !pO.YF(n("OAuthEncryptKey"));
			bool check = !hasKey;
			string expectedMode;
			if (!check)
			{
				expectedMode = "AES256PKNEW";
			}
			else
			{
				check = !bel;
				if (!check)
				{
					expectedMode = "PASSWORD";
				}
				else
				{
					expectedMode = null;
				}
			}
			bool changed = !pO.QN(expectedMode, storedMode[0]);
			return changed;
		}
		private bool IsOAuthScheme(string scheme)
		{
			bool result = pO.QX(oauthSchemes, scheme) > -1;
			return result;
		}
		static If()
		{
			waitLock = new object();
			H = new string[] { "encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK", "encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD" };
			syncRoot = new object();
			oauthSchemes = new string[] { "azuread", "awsazuread", "azuremsi", "azurepassword", "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "AzureADOpenID", "sharepointoauth", "genericoauth" };
			clientSchemes = new string[] { "azuremsi", "azurepassword", "azureserviceprincipal", "gcpinstanceaccount", "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2" };
		}
	}
}
