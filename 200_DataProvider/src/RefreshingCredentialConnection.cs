/*
 * Wraps a parent connection so that most forwarded calls sync credentials first. When the parent
 * throws a DetailedException that passes the StringUtil.CU check against WL, and the auth provider
 * supports the auth method, the call marks the expiry as stale, syncs again and retries once.
 * Syncing runs under a process-wide lock. It loads credentials persisted in the connection's
 * credential store, classifies them with GetCredentialState, requests or refreshes a token through
 * the provider's handlers when needed, and writes the result back. A store that takes the
 * "credentials" key is leased around that work. PersistKeyMap pairs each saved name with its
 * auth-response name.
 */
using System;

namespace DataProvider {
    internal partial class RefreshingCredentialConnection: RsbContextBase, IConnectionHandler
    {
        /// <summary>
        /// The three PersistKeyMap pairs drive SerializeCredentials and ApplyAuthResult: the left
        /// names are what gets saved to the store, the right names are the fields read from an auth
        /// response, and the timestamp uses one name for both.
        /// </summary>
        public RefreshingCredentialConnection(IDatabase database, IStatementBuilder builder, IBlockMap authProvider) : base((IDatabaseEx)database, builder)
        {
            this.authProvider = authProvider;
            // EncryptOAuthSettings defaults to true and replaces the field initializer;
            // SavePersistedCredentials consults it when deciding whether to create a cipher.
            this.encryptOAuthSettings = this.activeConnection.GetBoolValue("EncryptOAuthSettings", true);
            this.PersistKeyMap = new ConnectionProperties<string, string>();
            this.PersistKeyMap.I("_persist_credentialstoken", "credentialstoken");
            this.PersistKeyMap.I("_persist_expiresin", "credentialsexpiresin");
            this.PersistKeyMap.I("_persist_credentials_timestamp", "_persist_credentials_timestamp");
        }
        /// <summary>
        /// Checked on both store paths: when set, a read or write failure is rethrown as a
        /// CredentialFileException wrapping the original; otherwise it is swallowed, leaving the
        /// read data null or the store unwritten.
        /// </summary>
        private bool throwOnCredentialFileErrors = true;
        private bool encryptOAuthSettings = true;
        private IBlockMap authProvider = null;
        protected internal ConnectionProperties<string, string> PersistKeyMap;
        /// <summary>
        /// Static, so one object is shared by all instances; it is handed to the StringUtil.U call
        /// inside the lease wait loop of SyncCredentials.
        /// </summary>
        private static object waitLock = new object();
        public static ConnectionProperties<string, string> SharedSettings = new ConnectionProperties<string, string>();
        /// <summary>
        /// Static lock taken by SyncCredentials, so at most one instance in the process loads,
        /// refreshes or saves credentials at a time, and a sync on one connection blocks syncs on
        /// every other.
        /// </summary>
        private static object refreshLock = new object();
        /// <summary>
        /// Returns true when there is no parent; otherwise the answer comes from the parent chain.
        /// </summary>
        public override bool IsRoot()
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent == null)
                    return true;
                return this.parent.IsRoot();
            }
            catch (DetailedException ex)
            {
                // The retry path runs only for exceptions that pass StringUtil.CU against WL and
                // only while the auth provider supports the connection's auth method; anything
                // else is rethrown unchanged.
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    // An expires-in of 1 second makes GetCredentialState see the token as expired,
                    // so CheckState fetches a new one before the single retry.
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    // The retry call sits in the catch block, so a second failure propagates to
                    // the caller; each call refreshes and retries at most once.
                    return this.parent.IsRoot();
                }
                throw;
            }
        }
        /// <summary>
        /// Without a parent the setting is dropped without error.
        /// </summary>
        public override void SetAutoCommit(bool autoCommit)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    this.parent.SetAutoCommit(autoCommit);
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    this.parent.SetAutoCommit(autoCommit);
                }
                else
                    throw;
            }
        }
        /// <summary>
        /// BeginTransaction, Commit, Rollback and SetTimeout follow the SetAutoCommit shape: a
        /// Read-mode check, a parent call skipped when there is no parent, and one
        /// refresh-and-retry on a matching failure.
        /// </summary>
        public override void BeginTransaction()
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    this.parent.BeginTransaction();
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    this.parent.BeginTransaction();
                }
                else
                    throw;
            }
        }
        public override void Commit()
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    this.parent.Commit();
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    this.parent.Commit();
                }
                else
                    throw;
            }
        }
        public override void Rollback()
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    this.parent.Rollback();
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    this.parent.Rollback();
                }
                else
                    throw;
            }
        }
        public override int GetTransactionDepth()
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetTransactionDepth();
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetTransactionDepth();
                }
                else
                    throw;
            }
            // -1 is returned only when there is no parent to ask; a retried call returns the
            // parent's depth directly.
            return -1;
        }
        public override void SetTimeout(int timeout)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    this.parent.SetTimeout(timeout);
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    this.parent.SetTimeout(timeout);
                }
                else
                    throw;
            }
        }
        public override void Reset3() { }
        /// <summary>
        /// Syncs credentials first but, unlike GetTables, has no retry on failure; without a parent
        /// it returns an empty array rather than null, and GetSchemas behaves the same.
        /// </summary>
        public override ProviderEntry[] GetDatabases()
        {
            this.CheckState(AccessMode.Read);
            if (this.parent != null)
                return this.parent.GetDatabases();
            return new ProviderEntry[0];
        }
        public override FieldGroup[] GetSchemas(string catalog)
        {
            this.CheckState(AccessMode.Read);
            if (this.parent != null)
                return this.parent.GetSchemas(catalog);
            return new FieldGroup[0];
        }
        /// <summary>
        /// The metadata lookups from here through GetUniqueKeys return an empty array when there is
        /// no parent, so callers can iterate the result without a null check.
        /// </summary>
        public override ColumnKey[] GetTables(string catalog, string schema, string table, string[] types)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetTables(catalog, schema, table, types);
                return new ColumnKey[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetTables(catalog, schema, table, types);
                }
                throw;
            }
        }
        public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetColumns(catalog, schema, table, column);
                return new ConnectionSettings5[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetColumns(catalog, schema, table, column);
                }
                throw;
            }
        }
        /// <summary>
        /// Forwards without CheckState, so no credential sync runs first, and returns null rather
        /// than an empty array when there is no parent; GetProcedures behaves the same.
        /// </summary>
        public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
        {
            if (this.parent != null)
                return this.parent.GetIndexes(catalog, schema, table);
            return null;
        }
        public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string procedure, int kind)
        {
            if (this.parent != null)
                return this.parent.GetProcedures(catalog, schema, procedure, kind);
            return null;
        }
        public override ParameterDescriptor[] GetKeys(string catalog, string schema, string table)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetKeys(catalog, schema, table);
                return new ParameterDescriptor[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetKeys(catalog, schema, table);
                }
                throw;
            }
        }
        public override SchemaEntry[] GetSequences(string catalog, string schema, string table)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetSequences(catalog, schema, table);
                return new SchemaEntry[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetSequences(catalog, schema, table);
                }
                throw;
            }
        }
        public override ColumnInfo2[] GetConstraints(string catalog, string schema, string table)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetConstraints(catalog, schema, table);
                return new ColumnInfo2[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetConstraints(catalog, schema, table);
                }
                throw;
            }
        }
        public override SchemaEntry[] GetTriggers(string catalog, string schema, string table)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetTriggers(catalog, schema, table);
                return new SchemaEntry[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetTriggers(catalog, schema, table);
                }
                throw;
            }
        }
        public override ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table)
        {
            this.CheckState(AccessMode.Read);
            try
            {
                if (this.parent != null)
                    return this.parent.GetUniqueKeys(catalog, schema, table);
                return new ColumnInfo2[0];
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Read);
                    return this.parent.GetUniqueKeys(catalog, schema, table);
                }
                throw;
            }
        }
        /// <summary>
        /// Checks in Write mode, which syncs just as Read does. The parent's result set is given
        /// this connection through Accept before it is returned, on the first attempt and on the
        /// retry; null comes back when there is no parent.
        /// </summary>
        public override ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int maxRows)
        {
            this.CheckState(AccessMode.Write);
            try
            {
                if (this.parent != null)
                {
                    ResultSet retVal = this.parent.CreateTable(statement, parameters, maxRows);
                    retVal.Accept(this);
                    return retVal;
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Write);
                    ResultSet retried = this.parent.CreateTable(statement, parameters, maxRows);
                    retried.Accept(this);
                    return retried;
                }
                throw;
            }
            return null;
        }
        /// <summary>
        /// Uses the Write-mode check like CreateTable; with no parent nothing is opened.
        /// </summary>
        public override void Open()
        {
            this.CheckState(AccessMode.Write);
            try
            {
                if (this.parent != null)
                    this.parent.Open();
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.CheckState(AccessMode.Write);
                    this.parent.Open();
                }
                else
                    throw;
            }
        }
        /// <summary>
        /// Calls RefreshIfNeeded directly, which has the same effect as CheckState with any mode
        /// other than Bypass.
        /// </summary>
        public override void Initialize()
        {
            this.RefreshIfNeeded();
            try
            {
                if (this.parent != null)
                    this.parent.Initialize();
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(WL)) && this.authProvider.SupportsAuthMethod(this.activeConnection))
                {
                    this.activeConnection.SetConnectionProperty("credentialsexpiresin", "1");
                    this.RefreshIfNeeded();
                    this.parent.Initialize();
                }
                else
                    throw;
            }
        }
        /// <summary>
        /// Forwards without any credential check or retry.
        /// </summary>
        public override void Close()
        {
            if (this.parent != null)
                this.parent.Close();
        }
        public void RefreshIfNeeded()
        {
            if (this.NeedsRefresh())
                this.SyncCredentials();
        }
        /// <summary>
        /// After the base handles the token, credentials are synced whenever the auth provider
        /// supports the auth method, whatever the token is.
        /// </summary>
        public override void AddPageToken(object token)
        {
            base.AddPageToken(token);
            if (this.authProvider.SupportsAuthMethod(this.activeConnection))
                this.SyncCredentials();
        }
        public void OnNotified(ValueHolder value) { }
        /// <summary>
        /// AccessMode.Bypass is the one mode that skips the sync; Read and Write behave identically
        /// here.
        /// </summary>
        public void CheckState(AccessMode mode)
        {
            if (mode != AccessMode.Bypass && this.NeedsRefresh())
                this.SyncCredentials();
        }
        /// <summary>
        /// Answers whether this connection uses the provider's auth method at all, not whether the
        /// token is stale. Staleness is judged later by GetCredentialState inside SyncCredentials,
        /// so each checked call enters the sync lock. Being virtual, it may be overridden to narrow
        /// when syncing happens.
        /// </summary>
        protected internal virtual bool NeedsRefresh()
        {
            return this.authProvider.SupportsAuthMethod(this.activeConnection);
        }
        /// <summary>
        /// Does nothing without a store or when the store does not take the "credentials" key.
        /// </summary>
        private void LoadPersistedCredentials(ITagStore store)
        {
            if (store == null || !store.IsOAuthKey("credentials"))
                return;
            string data = null;
            try
            {
                // The Clock.r() readings taken around the read give the duration written to the
                // log at level 4.
                long start = Clock.r();
                data = store.ReadPersisted("credentials");
                long end = Clock.r();
                this.activeConnection.WriteLog(4, LogEntry.AuthMessageLog, "readToken operation took {0} ms", new object[] { end - start });
            }
            catch (System.Exception ex)
            {
                // With throwing disabled, a failed read leaves data null, and that null value then
                // goes to the StringUtil.vO check below.
                if (this.throwOnCredentialFileErrors)
                    throw ErrorFactory5.q("CredentialFileException", "An error was encountered when reading the credentials file: [{0}]", ex, new object[] { StringUtil.xB(ex) });
            }
            if (!StringUtil.vO(data))
            {
                // Every entry of the map that OAuthTokenManager.LoadCredentials builds from the
                // stored text and the OAuthEncryptKey setting is set as a connection property
                // under its own name.
                string encryptKey = this.GetSetting("OAuthEncryptKey");
                string[] state = new string[1];
                ConnectionProperties<string, string> settings = OAuthTokenManager.LoadCredentials(data, encryptKey, state);
                ConnectionStringEnumerator enumerator = settings.Y();
                while (enumerator.ie())
                {
                    string persistKey = (string)enumerator.ib();
                    this.activeConnection.SetConnectionProperty(persistKey, settings.j(persistKey));
                }
            }
        }
        /// <summary>
        /// Mirrors LoadPersistedCredentials: the same store checks, the same "credentials" key and
        /// the same OAuthEncryptKey setting.
        /// </summary>
        private void SavePersistedCredentials(ITagStore store)
        {
            if (store == null || !store.IsOAuthKey("credentials"))
                return;
            string encryptKey = this.GetSetting("OAuthEncryptKey");
            EncryptionProvider cipher = null;
            // Whether a cipher is created depends on the EncryptOAuthSettings flag and on the key.
            // With a cipher, the stored text becomes "encrypted:", the cipher name, ":" and the
            // ciphertext.
            if (this.encryptOAuthSettings || !StringUtil.vO(encryptKey))
                cipher = OAuthTokenManager.CreateCipher("AES256PKNEW", encryptKey);
            string data = this.SerializeCredentials();
            if (cipher != null)
            {
                try
                {
                    data = "encrypted:" + cipher.Name() + ":" + cipher.Encrypt(data);
                }
                finally
                {
                    // Flush sits in finally so it runs even when Encrypt throws.
                    cipher.Flush();
                }
            }
            try
            {
                // When no cipher is used and no persist key has a value, data is empty and nothing
                // is written, so the store keeps what it already held.
                if (data.Length > 0)
                {
                    long start = Clock.r();
                    store.WritePersisted("credentials", data);
                    long end = Clock.r();
                    this.activeConnection.WriteLog(4, LogEntry.AuthMessageLog, "writeToken operation took {0} ms", new object[] { end - start });
                }
            }
            catch (System.Exception ex)
            {
                if (this.throwOnCredentialFileErrors)
                    throw ErrorFactory5.q("CredentialFileException", "An error was encountered when writing the credentials file to disk: [{0}]", ex, new object[] { StringUtil.xB(ex) });
            }
        }
        /// <summary>
        /// Builds one name=value line per PersistKeyMap key whose setting passes the StringUtil.vO
        /// check, each followed by the platform newline, for example "_persist_expiresin=3600".
        /// Keys that fail the check are left out, so with none set the result is an empty string.
        /// </summary>
        private string SerializeCredentials()
        {
            SqlBuilder builder = new SqlBuilder();
            string line_separator = System.Environment.NewLine;
            ConnectionStringEnumerator enumerator = this.PersistKeyMap.Y();
            while (enumerator.ie())
            {
                string str = (string)enumerator.ib();
                if (!StringUtil.vO(this.GetSetting(str)))
                    builder.NM(str).NM("=").NM(this.GetSetting(str)).NM(line_separator);
            }
            return builder.ToString();
        }
        public void SyncCredentials()
        {
            // Everything below runs under refreshLock, so credentials saved by one instance are
            // visible to the next instance's load.
            lock (RefreshingCredentialConnection.refreshLock)
            {
                ITagStore store = this.activeConnection.GetCredentialProvider();
                // Loading first lets credentials saved by another connection decide the state, so
                // no refresh happens while they are still valid.
                this.LoadPersistedCredentials(store);
                RefreshingCredentialConnection.CredentialState backend_state = this.GetCredentialState();
                if (backend_state != RefreshingCredentialConnection.CredentialState.persist_needs_none)
                {
                    // Without a usable store there is no lease. Refresh runs directly, and the
                    // return also skips the token expansion at the end of this method.
                    if (store == null || !store.IsOAuthKey("credentials"))
                    {
                        Refresh(backend_state, store);
                        return;
                    }
                    // The value passed to the store is the connection timeout in seconds times
                    // 1000, so 30 gives 30000. lease_time is a separate wait read from
                    // CredentialFileLeaseTime, passed to StringUtil.tk together with 2000.
                    int lease_clock = this.activeConnection.GetTimeoutSeconds2() * 1000;
                    int lease_time = StringUtil.tk(this.GetSetting("CredentialFileLeaseTime"), 2000);
                    long start = Clock.r();
                    // This is the store call the log names acquireLock; the matching
                    // ClearRegistryOption in finally runs however the refresh ends.
                    store.SetRegistryIntOption("credentials", lease_clock);
                    long end = Clock.r();
                    this.activeConnection.WriteLog(4, LogEntry.AuthMessageLog, "acquireLock operation took {0} ms", new object[] { end - start });
                    try
                    {
                        // Reloading after setting the lease picks up anything saved meanwhile, and
                        // the state is reclassified from it.
                        this.LoadPersistedCredentials(store);
                        backend_state = this.GetCredentialState();
                        // For the expired-bearer and reinit states with a positive lease_time,
                        // StringUtil.U is called on waitLock with 50 repeatedly until Clock.r()
                        // has advanced by lease_time, 2000 under the default.
                        if ((backend_state == RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_expired_bearer || backend_state == RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_reinit) && lease_time > 0)
                        {
                            long wait_start = Clock.r();
                            while (Clock.r() - wait_start < lease_time)
                                StringUtil.U(RefreshingCredentialConnection.waitLock, 50, true);
                        }
                        // Refresh runs only if the reloaded state still calls for it.
                        if (backend_state != RefreshingCredentialConnection.CredentialState.persist_needs_none)
                            Refresh(backend_state, store);
                    }
                    finally
                    {
                        start = Clock.r();
                        store.ClearRegistryOption("credentials");
                        end = Clock.r();
                        this.activeConnection.WriteLog(4, LogEntry.AuthMessageLog, "releaseLock operation took {0} ms", new object[] { end - start });
                    }
                }
                // After a store-path sync, or when nothing needed doing, the token kept under
                // _persist_credentialstoken is expanded. Each ';'-separated entry is cut at its
                // first '=' into a property name and value, the same expansion ApplyAuthResult
                // applies to a fresh token.
                string qs = this.GetSetting("_persist_credentialstoken");
                if (qs.Length > 0)
                {
                    string[] cached_tokens = StringUtil.tQ(qs, true, ';');
                    string[] ai = cached_tokens;
                    for (int n_cached_token = 0; n_cached_token < ai.Length; ++n_cached_token)
                    {
                        string cached_token = ai[n_cached_token];
                        string name = StringSlicer.g(cached_token, 0, cached_token.IndexOf('='));
                        string value = StringSlicer.j(cached_token, cached_token.IndexOf('=') + 1);
                        this.activeConnection.SetConnectionProperty(name, value);
                    }
                }
            }
        }
        /// <summary>
        /// Picks how to get a token from the state. usernamepassword_reauth always requests a new
        /// one. cloudsave_init and cloudsave_expired_bearer refresh through the alternate handler
        /// when the provider offers one, and otherwise request a new token. cloudsave_reinit
        /// returns without contacting the provider or saving. Any other state goes straight to
        /// SavePersistedCredentials.
        /// </summary>
        private void Refresh(RefreshingCredentialConnection.CredentialState state, ITagStore store)
        {
            if (state == RefreshingCredentialConnection.CredentialState.persist_needs_usernamepassword_reauth)
                this.RequestNewToken();
            else if (state == RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_init || state == RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_expired_bearer)
            {
                if (this.authProvider.CreateAlternateHandler() != null)
                    this.TryRefreshAccessToken();
                else
                    this.RequestNewToken();
            }
            else if (state == RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_reinit)
                return;
            // Saving happens only after the request returned without throwing, so a failed request
            // leaves the store as it was.
            this.SavePersistedCredentials(store);
        }
        /// <summary>
        /// Any exception from the refresh is logged at level 1 and answered with a full new-token
        /// request; an exception from that request propagates to the caller.
        /// </summary>
        private void TryRefreshAccessToken()
        {
            try
            {
                this.RefreshAccessToken();
            }
            catch (System.Exception ex)
            {
                this.activeConnection.GetEventLog().bV(1, LogEntry.AuthMessageLog, ex);
                this.activeConnection.WriteLog(1, LogEntry.AuthMessageLog, "Failed refreshing access token, attempting to get a new token.", new object[0]);
                this.RequestNewToken();
            }
        }
        private string GetCredentialsToken()
        {
            return this.GetSetting("_persist_credentialstoken");
        }
        /// <summary>
        /// Prefers the live credentialsexpiresin value, which the retry paths set to "1". When that
        /// is empty, the persisted _persist_expiresin is used and copied into credentialsexpiresin,
        /// so later calls read it from there.
        /// </summary>
        private string GetExpiresIn()
        {
            string token = this.GetSetting("credentialsexpiresin");
            if (token.Length <= 0)
            {
                token = this.GetSetting("_persist_expiresin");
                this.activeConnection.SetConnectionProperty("credentialsexpiresin", token);
            }
            return token;
        }
        /// <summary>
        /// Turns a missing option into "", so callers can test Length and concatenate without null
        /// checks.
        /// </summary>
        private string GetSetting(string name)
        {
            string value = this.activeConnection.GetConnectionOption(name);
            return value == null ? "" : value;
        }
        /// <summary>
        /// RequestNewToken uses the provider's main handler and RefreshAccessToken its alternate
        /// one; both go through ExecuteAuthRequest.
        /// </summary>
        private void RequestNewToken()
        {
            this.ExecuteAuthRequest(this.authProvider.CreateHandler());
        }
        private void RefreshAccessToken()
        {
            this.ExecuteAuthRequest(this.authProvider.CreateAlternateHandler());
        }
        private void ExecuteAuthRequest(IIdentified handler)
        {
            // The timestamp is stored before the request is sent, so GetCredentialState measures
            // token age from the request start, and it stays set even if the request fails.
            this.activeConnection.SetConnectionOption("_persist_credentials_timestamp", "" + Clock.r());
            // The auth exchange runs as a Write-mode query with no statement and a new CookieJar.
            // Only the first returned record is applied; with an empty result no credential values
            // are applied.
            RecordList2<AttributeCollection2> result = this.ExecuteQuery(null, null, null, 0, handler, new CookieJar(), 0, AccessMode.Write);
            if (result.Length() > 0)
                this.ApplyAuthResult(result.GetAt(0));
        }
        /// <summary>
        /// For each persist key, the record field named by its PersistKeyMap partner
        /// (credentialstoken, credentialsexpiresin or _persist_credentials_timestamp) is read.
        /// Values for which StringUtil.vO is false are stored under the persist key.
        /// </summary>
        private void ApplyAuthResult(AttributeCollection2 record)
        {
            ConnectionStringEnumerator enum_keys = this.PersistKeyMap.Y();
            while (enum_keys.ie())
            {
                string str = (string)enum_keys.ib();
                string s_value = this.PersistKeyMap.j(str);
                string value = record.Lf(s_value);
                if (!StringUtil.vO(value))
                {
                    this.activeConnection.SetConnectionProperty(str, value);
                    // Non-token fields are also stored under their response name, so
                    // credentialsexpiresin is renewed for GetExpiresIn; the timestamp has the same
                    // name on both sides. The token is instead expanded into its own properties.
                    if (!"credentialstoken".Equals(s_value))
                        this.activeConnection.SetConnectionProperty(s_value, value);
                    else
                    {
                        // Parse key value pairs out of this value
                        string[] values = StringUtil.tQ(value, true, ';');
                        string[] ai = values;
                        for (int n_values = 0; n_values < ai.Length; ++n_values)
                        {
                            string kvp = ai[n_values];
                            string name = StringSlicer.g(kvp, 0, kvp.IndexOf('='));
                            string val = StringSlicer.j(kvp, kvp.IndexOf('=') + 1);
                            this.activeConnection.SetConnectionProperty(name, val);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Classifies the credentials: with no token a full reauth is needed, and with a token but
        /// no expiry or timestamp a reinit. An expiry of -1 means no refresh is ever needed.
        /// long.Parse throws on a non-numeric expiry or timestamp.
        /// </summary>
        protected internal virtual RefreshingCredentialConnection.CredentialState GetCredentialState()
        {
            if (this.GetCredentialsToken().Length == 0)
                return RefreshingCredentialConnection.CredentialState.persist_needs_usernamepassword_reauth;
            string expires_in = this.GetExpiresIn();
            string timestamp = this.GetSetting("_persist_credentials_timestamp");
            if (expires_in.Length <= 0 || timestamp.Length <= 0)
                return RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_reinit;
            long expiresIn = long.Parse(expires_in);
            if (expiresIn == -1)
                return RefreshingCredentialConnection.CredentialState.persist_needs_none;
            long refreshTimestamp = long.Parse(timestamp);
            // Example: expiresIn 3600 gives expiresMillis 3600000, and the token counts as stale
            // once diffMillis passes 3240000. With expiresIn 50 the 10000 margin trips first, at
            // 40000 rather than 45000. With the retry paths' "1", 1000 - diffMillis < 10000 holds
            // for any diffMillis above -9000.
            long now = Clock.r();
            long diffMillis = now - refreshTimestamp;
            long expiresMillis = expiresIn * 1000;
            // invalidate token 10% BEFORE its expiration date or 10 seconds before real expiration
            if (diffMillis > 0.9 * expiresMillis || expiresMillis - diffMillis < 10000)
            {
                // Up to 2000 past expiry the state is expired_bearer and beyond that it is init.
                // With expiresIn 3600, a diffMillis of 3300000 gives expired_bearer and 3700000
                // gives init. Both take the same branch in Refresh, but SyncCredentials waits out
                // the lease only for expired_bearer.
                if (diffMillis < expiresMillis + 2000)
                    return RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_expired_bearer;
                return RefreshingCredentialConnection.CredentialState.persist_needs_cloudsave_init;
            }
            return RefreshingCredentialConnection.CredentialState.persist_needs_none;
        }
    }

}
