/*
 * Wraps InnerManager so that most calls first sync credentials through CheckMode or
 * SyncCredentials. On a SinkException that wraps an AuthException, most calls set
 * "credentialsexpiresin" to "1", sync again and retry once. Syncing holds the static monitor x and
 * loads encrypted settings from U.n()'s store. It then derives an AuthState from the expires-in
 * and timestamp settings. When that state is not Valid, it writes a lock entry under
 * "credentials", reloads, may wait, requests or refreshes a token, saves and removes the entry.
 * Token commands run through S, and the first result row is copied into U's settings.
 */
namespace QueryEngine
{
	using System;

    /// <summary>
    ///** 
    ///* User-to-Service Level Authentication component. 
    ///*/
	internal partial class CredentialManager : CredentialManagerBase, IStateSink {

		/// <summary>
		/// Returns true when there is no inner manager. Before the retry, expires-in is set to "1".
		/// If that value is still in place when GetAuthState runs, the lifetime is 1000 ms, so
		/// "less than 10000 left" holds and the state is ExpiringSoon or Expired, which forces a
		/// renewal. A failure on the retry propagates.
		/// </summary>
		public override bool HasValidSession() {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.HasValidSession();
				}
			} catch (SinkException ex) {
				// The call is retried once, after CheckMode has resynced the credentials.
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.HasValidSession();
				}
				throw;
			}
			return true;
		}
		/// <summary>
		/// Follows the same sync, match and retry-once pattern as HasValidSession. Without an inner
		/// manager it does nothing.
		/// </summary>
		public override void SetEnabled(bool enabled) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					InnerManager.SetEnabled(enabled);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					InnerManager.SetEnabled(enabled);
				} else {
					throw;
				}
			}
		}
		public override void Reconnect() {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					InnerManager.Reconnect();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					InnerManager.Reconnect();
				} else {
					throw;
				}
			}
		}
		public override void Disconnect() {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					InnerManager.Disconnect();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					InnerManager.Disconnect();
				} else {
					throw;
				}
			}
		}
		public override void Close() {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					InnerManager.Close();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					InnerManager.Close();
				} else {
					throw;
				}
			}
		}
		/// <summary>
		/// Returns -1 when there is no inner manager.
		/// </summary>
		public override int GetSessionId() {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.GetSessionId();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.GetSessionId();
				}
				throw;
			}
			return -1;
		}
		public override void SetTimeout(int timeout) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					InnerManager.SetTimeout(timeout);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					InnerManager.SetTimeout(timeout);
				} else {
					throw;
				}
			}
		}
		/// <summary>
		/// Does nothing, and unlike its neighbours it does not sync credentials.
		/// </summary>
		public override void Reset() {
		}
		/// <summary>
		/// Syncs credentials first but has no auth retry. A SinkException here propagates
		/// unchanged.
		/// </summary>
		public override TypeNameKey[] GetColumns() {
			CheckMode(AccessMode.Metadata);
			// Delegate call to alternative statement if possible
			if (InnerManager != null) {
				return InnerManager.GetColumns();
			}

			// Return the default
			return new TypeNameKey[0];
		}
		public override NamedDescriptor[] GetTables(string s) {
			CheckMode(AccessMode.Metadata);
			// Delegate call to alternative statement if possible
			if (InnerManager != null) {
				return InnerManager.GetTables(s);
			}

			// Return the default
			return new NamedDescriptor[0];
		}
		public override CacheKey[] GetProcedures(string s, string text, string text2, string[] array) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.GetProcedures(s, text, text2, array);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.GetProcedures(s, text, text2, array);
				}
				throw;
			}

			// Return the default
			return new CacheKey[0];
		}
		public override ColumnMetadata[] GetIndexes(string s, string text, string text2) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.GetIndexes(s, text, text2);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.GetIndexes(s, text, text2);
				}
				throw;
			}

			// Return the default
			return new ColumnMetadata[0];
		}
		/// <summary>
		/// Neither syncs credentials nor retries, and returns null rather than an empty array.
		/// </summary>
		public override IndexDefinition[] GetForeignKeys(string s, string text, string text2) {
			// Delegate call to alternative statement if possible
			if (InnerManager != null) {
				return InnerManager.GetForeignKeys(s, text, text2);
			}

			// Return the default
			return null;
		}
		/// <summary>
		/// Like GetForeignKeys: no credential sync, no retry, and null without an inner manager.
		/// </summary>
		public override FieldDefinition[] GetStatistics(string s, string text, string text2, int value) {
			// Delegate call to alternative statement if possible
			if (InnerManager != null) {
				return InnerManager.GetStatistics(s, text, text2, value);
			}

			// Return the default
			return null;
		}
		public override ColumnSpec[] GetViews(string s, string text, string text2) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.GetViews(s, text, text2);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.GetViews(s, text, text2);
				}
				throw;
			}

			// Return the default
			return new ColumnSpec[0];
		}
		public override ModuleDescriptor[] GetFunctions(string s, string text, string text2) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.GetFunctions(s, text, text2);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.GetFunctions(s, text, text2);
				}
				throw;
			}

			// Return the default
			return new ModuleDescriptor[0];
		}
		public override ScanSettings[] GetTypes(string s, string text, string text2) {
			CheckMode(AccessMode.Metadata);
			try {
				if (InnerManager != null) {
					return InnerManager.GetTypes(s, text, text2);
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Metadata);
					return InnerManager.GetTypes(s, text, text2);
				}
				throw;
			}

			// Return the default
			return new ScanSettings[0];
		}
		/// <summary>
		/// Uses AccessMode.Execute. On both the first and the retried path it passes this manager
		/// to the new statement's HH as its IStateSink. Returns null without an inner manager.
		/// </summary>
		public override DbConnection2 CreateStatement(ConnectionHandle connection, DataValueCollection values, int num) {
			CheckMode(AccessMode.Execute);
			try {
				if (InnerManager != null) {
					DbConnection2 result = InnerManager.CreateStatement(connection, values, num);
					result.HH((IStateSink)this);
					return result;
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Execute);
					DbConnection2 retried = InnerManager.CreateStatement(connection, values, num);
					retried.HH((IStateSink)this);
					return retried;
				}
				throw;
			}

			// Return the default
			return null;
		}
		public override void BeginTransaction() {
			CheckMode(AccessMode.Execute);
			try {
				if (InnerManager != null) {
					InnerManager.BeginTransaction();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					CheckMode(AccessMode.Execute);
					InnerManager.BeginTransaction();
				} else {
					throw;
				}
			}
		}
		/// <summary>
		/// Calls SyncCredentials directly. This matches CheckMode with a non-Skip mode.
		/// </summary>
		public override void EnsureOpen() {
			SyncCredentials();
			try {
				if (InnerManager != null) {
					InnerManager.EnsureOpen();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(AuthException)) && SessionHelper.u(U)) {
					U.S("credentialsexpiresin", "1");
					SyncCredentials();
					InnerManager.EnsureOpen();
				} else {
					throw;
				}
			}
		}
		/// <summary>
		/// Passes straight through, with no sync and no retry.
		/// </summary>
		public override void Commit() {
			if (InnerManager != null) {
				InnerManager.Commit();
			}
		}
		/// <summary>
		/// Syncs only while IsCredentialValid, that is SessionHelper.u(U), holds.
		/// </summary>
		public void SyncCredentials() {
			if (IsCredentialValid()) {
				AcquireLockAndSync();
			}
		}
		/// <summary>
		/// After the base handling, resyncs under the same SessionHelper.u(U) gate.
		/// </summary>
		public override void Receive(object obj) {
			base.Receive(obj);
			if (SessionHelper.u(U)) {
				AcquireLockAndSync();
			}
		}
		public void Apply(ValueWrapper wrapper) {
		}
		/// <summary>
		/// Only AccessMode.Skip bypasses the sync. Metadata and Execute behave identically here.
		/// </summary>
		public void CheckMode(AccessMode mode) {
			if (mode != AccessMode.Skip && IsCredentialValid()) {
				AcquireLockAndSync();
			}
		}
		/// <summary>
		/// Virtual. Overriding it changes whether CheckMode and SyncCredentials sync at all.
		/// </summary>
		protected internal virtual bool IsCredentialValid() {
			return SessionHelper.u(U);
		}
		/// <summary>
		/// Does nothing unless the store already has a "credentials" entry. A read error becomes
		/// CredentialFileException only when H is set. Otherwise text stays null and nothing is
		/// applied.
		/// </summary>
		private void LoadCredentials(IStringStore store) {
			if (store != null && store.Contains("credentials")) {
				string text = null;
				try {
					long num = Clock.O();
					text = store.Lookup("credentials");
					long num2 = Clock.O();
					U.Tl("readToken operation took " + (num2 - num) + " ms", 4, "AUTH", "Messag");
				} catch (Exception ex) {
					if (H) {
						throw ErrorFactory.u("CredentialFileException", "An error was encountered when reading the credentials file: [{0}]", ex, new object[]
						{
							StringUtil.vb(ex)
						});
					}
				}
				if (!StringUtil.yv(text)) {
					string value = GetSetting("OAuthEncryptKey");
					string[] array = new string[1];
					// Decrypts with the "OAuthEncryptKey" setting ("" when unset) into key/value
					// pairs. Each pair is then written into U, replacing any current value of that
					// key.
					SynchronizedTable<string, string> table = CryptoHelper.L(text, value, array);
					AttributeEnumerator keys = table.GetKeyList();
					while (keys.UK()) {
						string text2 = (string)keys.UH();
						U.S(text2, table.GetItem(text2));
					}
				}
			}
		}
		/// <summary>
		/// Writes only when the store already has a "credentials" entry. It encrypts with
		/// "AES256PKNEW" when y is set or the key passes the yv check. The stored form is then
		/// "encrypted:", then xo(), then ":", then the ciphertext.
		/// </summary>
		private void SaveCredentials(IStringStore store) {
			if (store != null && store.Contains("credentials")) {
				string text = GetSetting("OAuthEncryptKey");
				Cipher encryptionHandler = null;
				if (y || !StringUtil.yv(text)) {
					encryptionHandler = CryptoHelper.W("AES256PKNEW", text);
				}
				string text2 = SerializeCredentials();
				if (encryptionHandler != null) {
					try {
						text2 = "encrypted:" + encryptionHandler.xo() + ":" + encryptionHandler.Fl(text2);
					}
					finally {
						// Calls xm() on the cipher even when encryption throws.
						encryptionHandler.xm();
					}
				}
				try {
					// An empty serialization leaves the stored value unchanged.
					if (text2.Length > 0) {
						long num = Clock.O();
						store.Store("credentials", text2);
						long num2 = Clock.O();
						U.Tl("writeToken operation took " + (num2 - num) + " ms", 4, "AUTH", "Messag");
					}
				} catch (Exception ex) {
					if (H) {
						throw ErrorFactory.u("CredentialFileException", "An error was encountered when writing the credentials file to disk: [{0}]", ex, new object[]
						{
							StringUtil.vb(ex)
						});
					}
				}
			}
		}
		/// <summary>
		/// Emits one "key=value" line per ConfigStore key whose setting passes yv, each ending with
		/// Environment.NewLine. For example, a="1" with b unset gives "a=1" plus a newline.
		/// </summary>
		private string SerializeCredentials() {
			string empty = string.Empty;
			string newLine = Environment.NewLine;
			AttributeEnumerator keys = ConfigStore.u();
			while (keys.UK()) {
				string text = (string)keys.UH();
				if (!StringUtil.yv(GetSetting(text)))
				{
					empty = empty + text + "=" + GetSetting(text) + newLine;
				}
			}
			return empty;
		}
		/// <summary>
		/// Holds the static monitor x for the whole sync, so syncs from any instance run one at a
		/// time. When the state is not Valid and the store or its "credentials" entry is missing,
		/// the method applies the state and returns early. On that path the persisted token pairs
		/// at the end are not re-applied.
		/// </summary>
		public void AcquireLockAndSync() {
			object val = x;
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(val, ref lockTaken);
				IStringStore database = U.n();
				LoadCredentials(database);
				AuthState state = GetAuthState();
				if (state != AuthState.Valid)
				{
					if (database == null || !database.Contains("credentials"))
					{
						ApplyAuthState(state, database);
						return;
					}
					else
					{
						// Writes U.sn() * 1000 under "credentials". The timing log calls this
						// acquiring the lock.
						int num = U.sn() * 1000;
						
						// StringUtil.Qj is given 2000 as its fallback for
						// "CredentialFileLeaseTime".
						int num2 = StringUtil.Qj(GetSetting("CredentialFileLeaseTime"), 2000);
						long num3 = Clock.O();
						database.StoreInt("credentials", num);
						long num4 = Clock.O();
						U.Tl("acquireLock operation took " + (num4 - num3) + " ms", 4, "AUTH", "Messag");
						try
						{
							// Reloads and rechecks after taking the lock, so credentials saved
							// meanwhile by another holder are picked up.
							LoadCredentials(database);
							state = GetAuthState();
							// For ExpiringSoon or Unknown it polls StringUtil.W(est, 50, true)
							// until num2 has elapsed, while still holding x. With the default that
							// is about 2000. The state is not re-read after the wait.
							if ((state == AuthState.ExpiringSoon || state == AuthState.Unknown) && num2 > 0)
							{
								long num5 = Clock.O();
								while (Clock.O() - num5 < num2)
								{
									StringUtil.W(est, 50, true);
								}
							}
							if (state != AuthState.Valid)
							{
								ApplyAuthState(state, database);
							}
						}
						finally
						{
							long num6 = Clock.O();
							// Removes the entry in finally, so the lock is released even when
							// ApplyAuthState throws.
							database.Remove("credentials");
							long num7 = Clock.O();
							U.Tl("releaseLock operation took " + (num7 - num6) + " ms", 4, "AUTH", "Messag");
						}
					}
				}
				string text = GetSetting("_persist_credentialstoken");
				if (text.Length > 0)
				{
					// Splits the persisted token on ';' into key=value pairs and stores each in U.
					// For example, "a=1;b=2" sets a to "1" and b to "2".
					string[] array = StringUtil.FN(text, true, ';');
					string[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						string text2 = array2[i];
						string key = StringUtil2.C(text2, 0, text2.IndexOf('='));
						string value = StringUtil2.S(text2, text2.IndexOf('=') + 1);
						U.S(key, value);
					}
				}
			}
			finally
			{
				if (lockTaken) {
					System.Threading.Monitor.Exit(val);
				}
			}
		}
		/// <summary>
		/// Missing requests a new token. Expired and ExpiringSoon refresh when SessionHelper.g()
		/// has a refresh command, otherwise they request a new token. Unknown returns without
		/// saving. Any other state skips the token request but still saves.
		/// </summary>
		private void ApplyAuthState(AuthState state, IStringStore store) {
			if (state == AuthState.Missing)
			{
				RequestNewToken();
			}
			else if (state == AuthState.Expired || state == AuthState.ExpiringSoon)
			{
				if (SessionHelper.g() != null)
				{
					RefreshOrRenew();
				}
				else
				{
					RequestNewToken();
				}
			}
			else if (state == AuthState.Unknown)
			{
				return;
			}
			SaveCredentials(store);
		}
		/// <summary>
		/// Any refresh failure is logged at level 1 and followed by a new-token request. A failure
		/// of that request propagates.
		/// </summary>
		private void RefreshOrRenew() {
			try
			{
				RefreshToken();
			}
			catch (Exception e)
			{
				U.VU(e, 1);
				U.Tl("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
				RequestNewToken();
			}
		}
		private string GetPersistedToken() {
			return GetSetting("_persist_credentialstoken");
		}
		/// <summary>
		/// When "credentialsexpiresin" is empty, falls back to "_persist_expiresin" and copies it
		/// into "credentialsexpiresin", even if that value is also empty.
		/// </summary>
		private string GetExpiresIn() {
			string text = GetSetting("credentialsexpiresin");
			if (text.Length <= 0)
			{
				text = GetSetting("_persist_expiresin");
				U.S("credentialsexpiresin", text);
			}
			return text;
		}
		/// <summary>
		/// Maps a null setting to "", so callers can test Length directly.
		/// </summary>
		private string GetSetting(string text) {
			string text2 = U.Hb(text);
			return text2 == null ? "" : text2;
		}
		private void RequestNewToken() {
			ExecuteTokenCommand(SessionHelper.T());
		}
		private void RefreshToken() {
			ExecuteTokenCommand(SessionHelper.g());
		}
		/// <summary>
		/// Stamps "_persist_credentials_timestamp" with Clock.O() before the command runs, so
		/// GetAuthState measures age from the request time. Only row 0 is applied. With no rows,
		/// only the timestamp changes.
		/// </summary>
		private void ExecuteTokenCommand(ICommand command) {
			TypedList<ColumnSpec2> rows = null;
			U.Ve("_persist_credentials_timestamp", string.Concat(Clock.O()));
			rows = S((ConnectionHandle) null, (SessionContext) null, (DataValueCollection) null, 0, command, new HeaderCollection(), 0, AccessMode.Execute);
			if (rows.CountItems() > 0) {
				ApplyTokenRow(rows.GetAt(0));
			}
		}
		/// <summary>
		/// Maps each ConfigStore key to a row column through ConfigStore.i and stores non-empty
		/// values under the key. A "credentialstoken" value is also split into ';' key=value pairs.
		/// Any other column is additionally stored under its column name.
		/// </summary>
		private void ApplyTokenRow(ColumnSpec2 row) {
			AttributeEnumerator keys = ConfigStore.u();
			while (keys.UK())
			{
				string text = (string)keys.UH();
				string text2 = ConfigStore.i(text);
				string text3 = row.eo(text2);
				if (!StringUtil.yv(text3))
				{
					U.S(text, text3);
					if ("credentialstoken".Equals(text2))
					{
						string[] array = StringUtil.FN(text3, true, ';');
						string[] array2 = array;
						for (int i = 0; i < array2.Length; i++)
						{
							string text4 = array2[i];
							string key = StringUtil2.C(text4, 0, text4.IndexOf('='));
							string value = StringUtil2.S(text4, text4.IndexOf('=') + 1);
							U.S(key, value);
						}
					}
					else
					{
						U.S(text2, text3);
					}
				}
			}
		}
		/// <summary>
		/// Uses elapsed time num4 = now - timestamp and lifetime num5 = expires-in * 1000. The
		/// state stays Valid until elapsed exceeds 90% of the lifetime or less than 10000 remains.
		/// It is then ExpiringSoon until lifetime + 2000 and Expired after. For example, with 3600:
		/// 1,000,000 gives Valid, 3,300,000 gives ExpiringSoon, and 3,603,000 gives Expired. An
		/// expires-in of -1 means Valid. A non-numeric setting makes long.Parse throw.
		/// </summary>
		protected internal virtual AuthState GetAuthState() {
			if (GetPersistedToken().Length <= 0) {
				return AuthState.Missing;
			}
			string text = GetExpiresIn();

			string text2 = GetSetting("_persist_credentials_timestamp");
			if (text.Length <= 0 || text2.Length <= 0) {
				return AuthState.Unknown;
			}
			long num = long.Parse(text);
			if (num == -1L) {
				return AuthState.Valid;
			}
			long num2 = long.Parse(text2);
			
			long num3 = Clock.O();
			long num4 = num3 - num2;
			long num5 = num * 1000L;
			if (num4 > (double) num5 * 0.9 || num5 - num4 < 10000L) {
				if (num4 < num5 + 2000L) {
					return AuthState.ExpiringSoon;
				}
				return AuthState.Expired;
			} else {
				return AuthState.Valid;
			}
		}
		/// <summary>
		/// x serializes AcquireLockAndSync, and est is what StringUtil.W is given during the lock
		/// wait. Being static, both are shared by every CredentialManager.
		/// </summary>
		static CredentialManager() {
			est = new object();
			esu = new SynchronizedTable<string, string>();
			x = new object();
		}
	}
}
