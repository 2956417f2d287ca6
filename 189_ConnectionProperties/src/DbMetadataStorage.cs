namespace ConnectionProperties {
    using System;
    using System.Data;

    /// <summary>
    /// The six table descriptors are readonly and built once in the constructor. The sessions and
    /// the cache client are filled in lazily, and only when pooling is off are the sessions kept
    /// across calls.
    /// </summary>
    internal sealed class DbMetadataStorage : MetadataStoreBase {
        #region  - Status -
        /// <summary>
        /// Status rows are keyed by catalog, schema, name, level and scope, and the code here
        /// writes only the values "F" and "E" into them. The Get methods consult this table only
        /// after their data query returns no rows.
        /// </summary>
        private readonly MetadataStatusTable statusTable = null;
        #endregion  - Status -

        #region  - Table Info -
        /// <summary>
        /// One table serves catalogs, schemas, tables, procedures and functions. That is why each
        /// Save method writing any of these passes the object table's e() value to JL together with
        /// the status table's.
        /// </summary>
        private readonly ObjectTable objectTable = null;
        #endregion  - TableInfo -

        #region  - Columns -
        /// <summary>
        /// Holds column rows. SaveColumns, and SaveIndexes with level "TABLE", write to it through
        /// WriteColumns, and GetColumns reads from it.
        /// </summary>
        private readonly ColumnTable columnTable = null;
        #endregion  - Columns -

        #region  - SPParameters -
        /// <summary>
        /// Holds stored procedure parameter rows, written by SaveProcedureParameters and read by
        /// GetProcedureParameters.
        /// </summary>
        private readonly SpParameterTable spParameterTable = null;
        #endregion  - SPParameters -

        #region  - FunParameters -
        /// <summary>
        /// Holds function parameter rows, written through WriteFunctionParameters and read by
        /// GetFunctionParameters.
        /// </summary>
        private readonly FunctionParameterTable functionParameterTable = null;
        #endregion  - - FunParameters -

        #region  - Indexes -
        /// <summary>
        /// Holds index rows, written through WriteIndexes from SaveIndexInfoList and SaveIndexes,
        /// and read by GetIndexes.
        /// </summary>
        private readonly IndexTable indexTable = null;
        #endregion  - Indexes -

        /// <summary>
        /// Read once in the constructor. Together with cacheSchema it becomes the catalog and
        /// schema part of all six cache table names.
        /// </summary>
        private string cacheCatalog;
        private string cacheSchema;
        /// <summary>
        /// Used only when pooling is off. It is created by the first GetReadSession call while
        /// holding the "ROOT" monitor and then handed to every later caller, so concurrent reads
        /// share one session.
        /// </summary>
        private IDbSession readSession;
        /// <summary>
        /// Used only when pooling is off. It is created through OpenWriteSession on first demand
        /// and shared by every later Save call until ReleaseSessions.
        /// </summary>
        private IDbSession writeSession;
        /// <summary>
        /// Obtained from sharedCache on the first LookupObject or LookupValue call, using whatever
        /// storageKey holds at that moment. It is kept afterwards, so a later change of storageKey
        /// does not replace it.
        /// </summary>
        private CacheClient cacheClient;

        /// <summary>
        /// Null until Initialize builds it from the connection's BuildOAuthString result. It
        /// selects the client in sharedCache, and ReleaseSessions passes it to sharedCache.D.
        /// </summary>
        protected internal string storageKey;

        /// <summary>
        /// Chooses between a fresh session per call, released after each call, and the two cached
        /// sessions, which are released only by ReleaseSessions.
        /// </summary>
        private bool poolingEnabled = false;

        /// <summary>
        /// Only names the cache tables. No session is opened here; Initialize later checks whether
        /// the tables exist and creates any that are missing.
        /// </summary>
        public DbMetadataStorage(BaseConnection connection, string tablePrefix)
            : base(connection) {
            // Both settings are read once and reused unchanged in each of the six FilterBuilder.V
            // calls below.
            this.cacheCatalog = bxe.Mx((String)"cachecatalog");
            this.cacheSchema = bxe.Mx((String)"cacheschema");
            // The setting name and false are passed to bxe.JZ. The result is fixed for the life of
            // this instance, so sessions of both kinds are never mixed within one object.
            this.poolingEnabled = bxe.JZ((String)"CacheDbHasPoolingEnabled", (Boolean)false);
            // A tablePrefix that StringUtil2.Ak accepts adds nothing. Otherwise an underscore is
            // appended, so a tablePrefix of "app" gives a status table named
            // "app_sys_metadata_status".
            string prefix = (StringUtil2.Ak(tablePrefix) ? "" : tablePrefix + "_");
            // All six names share the same prefix, cacheCatalog and cacheSchema. Two instances
            // built with different prefixes therefore use different table names in the same cache
            // schema.
            this.statusTable = new MetadataStatusTable(FilterBuilder.V(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_status").G());
            this.columnTable = new ColumnTable(FilterBuilder.V(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_columns").G());
            this.objectTable = new ObjectTable(FilterBuilder.V(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_objects").G());
            this.indexTable = new IndexTable(FilterBuilder.V(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_indexes").G());
            this.spParameterTable = new SpParameterTable(FilterBuilder.V(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_spparams").G());
            this.functionParameterTable = new FunctionParameterTable(FilterBuilder.V(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_funcparams").G());

            // Both sessions start unset. GetReadSession and GetWriteSession create them on demand,
            // and only in non-pooled mode.
            this.readSession = null;
            this.writeSession = null;
        }

        /// <summary>
        /// The pooled path returns a new session with the DatabaseMetaDataBase.awz timeout, and the
        /// caller must hand it back through ReleaseReadSession. The non-pooled path returns the one
        /// cached session and sets no timeout.
        /// </summary>
        private IDbSession GetReadSession() {
            if (this.poolingEnabled) {
                // A fresh session on every call. ReadToken is called before SetTimeout, and the
                // timeout is applied only in this branch.
                IDbSession session = bxe.ML((bool) true);
                session.ReadToken();
                session.SetTimeout(DatabaseMetaDataBase.awz);
                return session;
            } else {
                // Double-checked creation. The outer null test skips the monitor once the session
                // exists. The inner test, made while holding the monitor, stops two threads that
                // both saw null from each creating a session.
                if (this.readSession == null) {
                    // The object that LookupObject returns for "ROOT" with null keys is the
                    // monitor. This call needs storageKey to be set, so Initialize assigns it
                    // before its own first GetReadSession call.
                    object lockObject = this.LookupObject("ROOT", (string) null, (string) null, (string) null);
                    bool lockTaken = false;
                    try {
                        // Passing lockTaken by reference lets the finally block call Exit only if
                        // Enter really acquired the monitor.
                        System.Threading.Monitor.Enter((object) lockObject, ref lockTaken);
                        if (this.readSession == null) {
                            this.readSession = bxe.ML((bool) true);
                            this.readSession.ReadToken();
                        }
                    } finally {
                        if (lockTaken) {
                            System.Threading.Monitor.Exit((object) lockObject);
                        }
                    }
                }
                // Non-pooled callers get the shared session and must not close it themselves.
                // ReleaseReadSession does nothing in this mode, so the session stays open until
                // ReleaseSessions.
                return this.readSession;
            }
            ;
        }

        /// <summary>
        /// Counterpart of GetReadSession. In pooled mode the session is handed to PeekToken after
        /// each use; the shared non-pooled session is left alone here.
        /// </summary>
        private void ReleaseReadSession(IDbSession session) {
            if (this.poolingEnabled) {
                session.PeekToken();
            }
            ;
        }

        /// <summary>
        /// Same split as GetReadSession. Both paths go through OpenWriteSession, so every write
        /// session, pooled or cached, has passed the same checks and configuration.
        /// </summary>
        private IDbSession GetWriteSession() {
            if (this.poolingEnabled) {
                // Pooled mode opens, checks and configures a new session on every call, and
                // ReleaseWriteSession gives it back afterwards.
                return this.OpenWriteSession();
            } else {
                if (this.writeSession == null) {
                    object lockObject = this.LookupObject("ROOT", (string) null, (string) null, (string) null);
                    bool lockTaken = false;
                    try {
                        System.Threading.Monitor.Enter((object) lockObject, ref lockTaken);
                        if (this.writeSession == null) {
                            // Created while holding the same "ROOT" monitor as the read session,
                            // so both lazily created sessions are guarded by the same object.
                            this.writeSession = this.OpenWriteSession();
                        }
                    } finally {
                        if (lockTaken) {
                            System.Threading.Monitor.Exit((object) lockObject);
                        }
                    }
                }
                return this.writeSession;
            }
            ;
        }

        /// <summary>
        /// Returns a session only after GetSession().P was true and SetFlag(false) succeeded. On
        /// every failing path the session, if one was opened, goes to PeekToken before the
        /// exception leaves this method.
        /// </summary>
        private IDbSession OpenWriteSession() {
            IDbSession session = null;
            // failed stays true until every check has passed. Any exception after the session
            // exists therefore reaches the finally block with failed still set, and the partly
            // configured session is handed to PeekToken rather than returned.
            bool failed = true;
            try {
                try {
                    session = bxe.ML(true);
                    session.ReadToken();
                } catch (Exception ex) {
                    // Open failures are wrapped in ProviderException with the original kept as the
                    // inner exception. session is still null at that point, so the finally block
                    // skips the release.
                    throw new ProviderException("DbMetadataStorage", "Error while connect to the write realDb: " + StringUtil2.IY(ex), ex);
                }
                // When GetSession().P is false, the message is passed to P.f (if P is set) and a
                // ProviderException is thrown. The finally block then releases the session because
                // failed is still true.
                if (!session.GetSession().P) {
                    string message = "The realDB doesn\'t support transaction! The metadata cache failed!";
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, message, new object[0]);
                    }
                    throw new ProviderException("DbMetadataStorage", message);
                }
                try {
                    // A failure of SetFlag(false) is wrapped in ProviderException with its text
                    // and inner exception. The session is released by the finally block and never
                    // reaches the caller.
                    session.SetFlag(false);
                } catch (Exception ex) {
                    throw new ProviderException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + StringUtil2.IY(ex), ex);
                }
                // Cleared only after the last check, immediately before the return, so the finally
                // block leaves the returned session open.
                failed = false;
                return session;
            } finally {
                if (failed && session != null) {
                    session.PeekToken();
                }
            }
        }

        /// <summary>
        /// Counterpart of GetWriteSession. Pooled write sessions are handed to PeekToken after each
        /// Save; the shared one stays open for ReleaseSessions.
        /// </summary>
        private void ReleaseWriteSession(IDbSession session) {
            if (this.poolingEnabled) {
                session.PeekToken();
            }
            ;
        }

        /// <summary>
        /// Must run before any Get or Save call. It builds storageKey, then makes sure all six
        /// cache tables exist, creating any that are missing.
        /// </summary>
        public override void Initialize() {
            // Base initialization runs before storageKey is built and before any session is
            // requested.
            base.Initialize();
            SegmentBuilder builder = new SegmentBuilder();
            builder.u(((DataConnection) bxe).BuildOAuthString());
            // storageKey is assigned before GetReadSession runs. In non-pooled mode GetReadSession
            // calls LookupObject, which creates cacheClient from storageKey on first use and keeps
            // it; without this order the client would be requested for a null key.
            storageKey = builder.m();
            IDbSession session = null;
            // lock(this) serializes concurrent Initialize calls on one instance. Inside it,
            // GetReadSession may also enter the "ROOT" monitor.
            lock (this) {
                session = this.GetReadSession();
                try {
                    // All six tables are checked, status table first. EnsureCacheTables reads
                    // their columns through this read session cast to ITokenReader, and any
                    // creation happens on a write session it obtains itself.
                    this.EnsureCacheTables((ITokenReader) session, new ICacheTable[]{this.statusTable, this.objectTable, this.columnTable, this.spParameterTable, this.functionParameterTable, this.indexTable});
                } finally {
                    // Released in finally, so a pooled read session is handed back even when table
                    // creation throws a MetadataException.
                    this.ReleaseReadSession(session);
                }
            }
            ;
        }

        /// <summary>
        /// Closes the two cached sessions and then calls sharedCache.D with storageKey. Pooled
        /// instances have nothing cached and return at once.
        /// </summary>
        public override void ReleaseSessions() {
            if (this.poolingEnabled) {
                // In pooled mode every session was already released after its call, so this method
                // returns before reaching sharedCache.D as well.
                return;
            }
            ;
            // Each cached session is handed to PeekToken while holding the same "ROOT" monitor
            // that guards its creation in GetReadSession and GetWriteSession.
            if (this.readSession != null) {
                object lockObject = this.LookupObject("ROOT", (string) null, (string) null, (string) null);
                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter((object) lockObject, ref lockTaken);
                    this.readSession.PeekToken();
                } finally {
                    if (lockTaken) {
                        System.Threading.Monitor.Exit((object) lockObject);
                    }
                }
            }
            ;
            // The write session is released under its own Enter and Exit pair, so a failure while
            // releasing the read session leaves this step unreached.
            if (this.writeSession != null) {
                object lockObject = this.LookupObject("ROOT", (string)null, (string)null, (string)null);
                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter((object)lockObject, ref lockTaken);
                    this.writeSession.PeekToken();
                } finally {
                    if (lockTaken) {
                        System.Threading.Monitor.Exit((object)lockObject);
                    }
                }
            }
            ;
            // Called after both sessions have been handled, because the two LookupObject calls
            // above still obtain the "ROOT" lock object through the cache client for this key.
            sharedCache.D(storageKey);
        }

        /// <summary>
        /// Works by level and scope rather than on index rows alone. "ROOT" runs the S() statement
        /// of every cache table, while "TABLE" rewrites columns, indexes or both for one table with
        /// no replacement rows. Any other level only opens and commits an empty unit of work.
        /// </summary>
        public override void SaveIndexes(string catalog, string schema, string table, string level, string scope) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    // Unlike the other Save methods, MarkToken sits inside the try whose catch
                    // rolls back. A failure to begin is therefore wrapped in ProviderException,
                    // passed to P.f, followed by a RollbackToken attempt, and then rethrown.
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                // The six S() statements run in one unit of work, in the order status, object,
                // column, index, procedure parameter, function parameter. Each p() is in a finally
                // block so it runs even when y throws; the catch below then rolls back everything
                // done so far.
                if (level.Equals("ROOT")) {
                    CacheStatement statement = this.statusTable.S();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    statement = this.objectTable.S();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    statement = this.columnTable.S();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    statement = this.indexTable.S();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    statement = this.spParameterTable.S();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    statement = this.functionParameterTable.S();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                } else {
                    // The arrays passed down are null. WriteColumns and WriteIndexes therefore run
                    // their keyed statement and the status statement for the table, but insert no
                    // rows and write no new "E" row, because both write "E" only for an empty
                    // array.
                    if (level.Equals("TABLE")) {
                        // A null scope throws the exception built by Resources2.X, which the catch
                        // below rolls back and rethrows. A scope other than "*", "INDEXES" or
                        // "COLUMNS" does no work and still commits.
                        if (scope == null) {
                            throw Resources2.X((string) "DbMetadataStorage", (string) "Not Support.", (object[]) new object[]{});
                        } else {
                            // "*" runs columns before indexes, so a failure in WriteIndexes also
                            // rolls back the column work, since both run in the same unit of work.
                            if (scope.Equals("*")) {
                                this.WriteColumns(session, catalog, schema, table, (ColumnInfo[]) null);
                                this.WriteIndexes(session, catalog, schema, table, (ColumnInfo2[]) null);
                            } else {
                                if (scope.Equals("INDEXES")) {
                                    this.WriteIndexes(session, catalog, schema, table, (ColumnInfo2[]) null);
                                } else {
                                    if (scope.Equals("COLUMNS")) {
                                        this.WriteColumns(session, catalog, schema, table, (ColumnInfo[]) null);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when no step threw; the catch below never commits.
                session.CommitToken();
            } catch (Exception ex) {
                // The error text is passed to P.f when P is set. A failure inside RollbackToken is
                // caught and also passed to P.f, so the bare throw still rethrows the first
                // exception with its stack trace.
                if (this.P != null) {
                    this.P.f((int) 1, LogCategory.Di, (string) "Error while insert IndexInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                }
                try {
                    session.RollbackToken();
                } catch (Exception fx) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                }
                throw ;
            } finally {
                // Runs on every path. When the session is the shared non-pooled one,
                // ReleaseWriteSession leaves it open.
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Shorthand for the "ROOT" branch of SaveIndexes. With that level the scope and the null
        /// keys are never read, because only the "TABLE" branch looks at scope.
        /// </summary>
        public override void RefreshAll() {
            this.SaveIndexes((string) null, (string) null, (string) null, (string) "ROOT", (string) "*");
        }

        #region  - Get -
        /// <summary>
        /// Three outcomes. The cached catalogs come back when any rows exist, an empty array when
        /// the ROOT/CATALOG status passes StringUtil2.gM against "E", and null otherwise.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            IDbSession session = this.GetReadSession();
            try {
                CatalogInfo[] catalogs;
                {
                    // The query and its conversion by objectTable.k share one try, so p() runs
                    // even when k throws.
                    CacheStatement statement = this.objectTable.X();
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        catalogs = this.objectTable.k(result);
                    } finally {
                        statement.p();
                    }
                };
                // Rows take precedence over status: a non-empty result is returned without reading
                // the status table.
                if (catalogs != null && catalogs.Length > 0) {
                    return catalogs;
                }
                ;
                string status;
                // Both branches read the ROOT/CATALOG status row with null keys, because
                // GetGlobalStatus maps "Catalogs" to exactly that pair.
                if (ConfigReader.u(bxe, (string) "Catalogs")) {
                    status = this.GetGlobalStatus(session, "Catalogs", (string) null, (string) null);
                } else {
                    status = this.GetStatus(session, (string) null, (string) null, (string) null, "ROOT", "CATALOG");
                }
                // Example: SaveCatalogs with an empty array commits the status "E" and no rows. A
                // later call then reaches this test with "E" and returns an empty array instead of
                // null.
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new CatalogInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Same three outcomes as GetCatalogs, for the schemas of one catalog. The catalog goes to
        /// objectTable.u as given, without the N call that the other Get methods apply.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog) {
            IDbSession session = this.GetReadSession();
            try {
                SchemaInfo[] schemas;
                {
                    CacheStatement statement = this.objectTable.u(catalog);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        schemas = this.objectTable.o(result);
                    } finally {
                        statement.p();
                    }
                };
                if (schemas != null && schemas.Length > 0) {
                    return schemas;
                }
                ;
                string status;
                // With "Schemas" set, the row read is the null-catalog one that SaveSchemas writes
                // in that mode. Otherwise the row keyed by this catalog at level CATALOG, scope
                // SCHEMA is used.
                if (ConfigReader.u(bxe, (string) "Schemas")) {
                    status = this.GetGlobalStatus(session, "Schemas", (string) null, (string) null);
                } else {
                    status = this.GetStatus(session, catalog, (string) null, (string) null, "CATALOG", "SCHEMA");
                }
                // Only this "E" test decides here; unlike GetTables and GetColumns, there is no
                // separate branch for "F".
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new SchemaInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// The status of each requested table type is merged with MergeStatus; a type with no
        /// status makes the answer null, so the listing counts as cached only if every type has one.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            IDbSession session = this.GetReadSession();
            try {
                // catalog and schema go through N and Q before every lookup. SaveTables applies
                // the same calls when it writes status rows, so reads and writes use matching
                // status keys.
                catalog = this.N(catalog);
                schema = this.Q(schema);
                // A null types array becomes base.U.G(), the same default SaveTables uses. A
                // listing saved with null types is therefore looked up under the same set of type
                // statuses.
                if (types == null) {
                    types = (string[]) base.U.G();
                }
                ;
                string status = null;
                // One status lookup per type, folded with MergeStatus. Example: TABLE "E" then
                // VIEW "F" gives "E", then "F". A type with no row at all gives null at once and
                // ends the loop.
                for (int index = 0; index < types.Length; index++) {
                    string typeStatus = this.GetStatus(session, catalog, schema, (string) null, (string) "SCHEMA", (string) types[index]);
                    if (typeStatus == null) {
                        status = null;
                        break;
                    }
                    status = DbMetadataStorage.MergeStatus((string) status, (string) typeStatus);
                }
                ;
                if (status == null) {
                    // Without a complete status, a listing request (table null) returns null
                    // without querying. A request for one table still tries the object rows,
                    // because single-table saves such as EnsureTable add rows but no status.
                    if (table == null) {
                        return null;
                    }
                    ;
                    TableInfo[] tables;
                    {
                        CacheStatement statement = this.objectTable.V(catalog, schema, table, types);
                        QueryResult result;
                        try {
                            result = statement.y(session);
                            tables = this.objectTable.D(result);
                        } finally {
                            statement.p();
                        }
                    };
                    if (tables != null && tables.Length > 0) {
                        return tables;
                    }
                    ;
                    return null;
                }
                ;
                // With "F" the query result is returned as is, even when it holds no rows.
                if (StringUtil2.gM((string) "F", (string) status)) {
                    TableInfo[] tables;
                    {
                        CacheStatement statement = this.objectTable.V(catalog, schema, table, types);
                        QueryResult result;
                        try {
                            result = statement.y(session);
                            tables = this.objectTable.D(result);
                        } finally {
                            statement.p();
                        }
                    };
                    return tables;
                }
                ;
                // Reached when the merged status is neither null nor accepted by gM against "F";
                // only "E" gives an empty array.
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new TableInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Same three outcomes as GetCatalogs. The procedure name narrows the row query, but the
        /// status used below is keyed by schema only.
        /// </summary>
        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
            IDbSession session = this.GetReadSession();
            try {
                catalog = this.N(catalog);
                schema = this.Q(schema);
                ProcedureInfo[] procedures;
                {
                    // catalog and schema have already gone through N and Q, while procedure is
                    // passed as given.
                    CacheStatement statement = this.objectTable.w(catalog, schema, procedure);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        procedures = this.objectTable.H(result);
                    } finally {
                        statement.p();
                    }
                };
                if (procedures != null && procedures.Length > 0) {
                    return procedures;
                }
                ;
                string status;
                if (ConfigReader.u(bxe, (string) "Procedures")) {
                    status = this.GetGlobalStatus(session, "Procedures", (string) null, (string) null);
                } else {
                    // The status row is keyed by catalog and schema only, so one schema-level
                    // PROCEDURE status answers for every procedure name in that schema.
                    status = this.GetStatus(session, catalog, schema, (string) null, (string) "SCHEMA", (string) "PROCEDURE");
                }
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new ProcedureInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Mirrors GetProcedures, using the function queries of objectTable and the SCHEMA/FUNCTION
        /// status row.
        /// </summary>
        public override ProcedureInfo[] GetFunctions(string catalog, string schema, string function) {
            IDbSession session = this.GetReadSession();
            try {
                catalog = this.N(catalog);
                schema = this.Q(schema);
                ProcedureInfo[] functions;
                {
                    CacheStatement statement = this.objectTable.r(catalog, schema, function);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        functions = this.objectTable.l(result);
                    } finally {
                        statement.p();
                    }
                };
                if (functions != null && functions.Length > 0) {
                    return functions;
                }
                ;
                string status;
                if (ConfigReader.u(bxe, (string) "Functions")) {
                    status = this.GetGlobalStatus(session, "Functions", (string) null, (string) null);
                } else {
                    // As for procedures, one schema-level FUNCTION status answers for any function
                    // name.
                    status = this.GetStatus(session, catalog, schema, (string) null, (string) "SCHEMA", (string) "FUNCTION");
                }
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new ProcedureInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Unlike the listing methods, the fallback status is kept per table, and an "F" status
        /// returns the query result instead of an empty array.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            IDbSession session = this.GetReadSession();
            try {
                catalog = this.N(catalog);
                schema = this.Q(schema);
                ColumnInfo[] columns;
                {
                    // The query key is the normalized catalog and schema plus the table name as
                    // given.
                    CacheStatement statement = this.columnTable.Q(catalog, schema, table);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        columns = this.columnTable.w(result);
                    } finally {
                        statement.p();
                    }
                };
                if (columns != null && columns.Length > 0) {
                    return columns;
                }
                ;
                string status;
                if (ConfigReader.u(bxe, (string) "Columns")) {
                    status = this.GetGlobalStatus(session, "Columns", (string) null, (string) null);
                } else {
                    // The non-global status is per table: catalog, schema and table at level
                    // TABLE, scope COLUMNS. This is the row WriteColumns writes for an empty
                    // column list.
                    status = this.GetStatus(session, catalog, schema, table, "TABLE", "COLUMNS");
                }
                // When the status passes gM against "F", columns, which at this point is null or
                // empty, is returned just as it came from the conversion.
                if (StringUtil2.gM((string) "F", (string) status)) {
                    return columns;
                }
                ;
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new ColumnInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Per-procedure cache of parameters. The status key includes the procedure name, at level
        /// PROCEDURE, scope PROCEDUREPARAMETERS.
        /// </summary>
        public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            IDbSession session = this.GetReadSession();
            try {
                catalog = this.N(catalog);
                schema = this.Q(schema);
                ProcedureParameterInfo[] parameters;
                {
                    CacheStatement statement = this.spParameterTable.G(catalog, schema, procedure);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        parameters = this.spParameterTable.G(result);
                    } finally {
                        statement.p();
                    }
                };
                if (parameters != null && parameters.Length > 0) {
                    return parameters;
                }
                ;
                string status;
                if (ConfigReader.u(bxe, (string) "SPParameters")) {
                    status = this.GetGlobalStatus(session, "SPParameters", (string) null, (string) null);
                } else {
                    // SaveProcedureParameters writes this row only as "E" for an empty list, which
                    // is what makes this method return an empty array instead of null.
                    status = this.GetStatus(session, catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
                }
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new ProcedureParameterInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Mirrors GetProcedureParameters, using functionParameterTable and the
        /// FUNCTION/FUNCTIONPARAMETERS status.
        /// </summary>
        public override ProcedureParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) {
            IDbSession session = this.GetReadSession();
            try {
                catalog = this.N(catalog);
                schema = this.Q(schema);
                ProcedureParameterInfo[] parameters;
                {
                    CacheStatement statement = this.functionParameterTable.u(catalog, schema, function);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        parameters = this.functionParameterTable.y(result);
                    } finally {
                        statement.p();
                    }
                };
                if (parameters != null && parameters.Length > 0) {
                    return parameters;
                }
                ;
                string status;
                if (ConfigReader.u(bxe, (string) "FunctionParameters")) {
                    status = this.GetGlobalStatus(session, "FunctionParameters", (string) null, (string) null);
                } else {
                    // The status key includes the function name; UpdateFunctionParameterStatus
                    // writes it only as "E" for an empty list.
                    status = this.GetStatus(session, catalog, schema, function, "FUNCTION", "FUNCTIONPARAMETERS");
                }
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new ProcedureParameterInfo[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Per-table index cache, with the same three outcomes as the other Get methods.
        /// </summary>
        public override ColumnInfo2[] GetIndexes(string catalog, string schema, string table) {
            IDbSession session = this.GetReadSession();
            try {
                catalog = this.N(catalog);
                schema = this.Q(schema);
                ColumnInfo2[] indexes;
                {
                    CacheStatement statement = this.indexTable.Q(catalog, schema, table);
                    QueryResult result;
                    try {
                        result = statement.y(session);
                        indexes = this.indexTable.p(result);
                    } finally {
                        statement.p();
                    }
                };
                if (indexes != null && indexes.Length > 0) {
                    return indexes;
                }
                ;
                string status;
                if (ConfigReader.u(bxe, (string) "Indexes")) {
                    status = this.GetGlobalStatus(session, "Indexes", (string) null, (string) null);
                } else {
                    // The non-global key is catalog, schema and table at level TABLE, scope INDEX,
                    // the row that WriteIndexes writes for an empty index list.
                    status = this.GetStatus(session, catalog, schema, table, "TABLE", "INDEX");
                }
                if (StringUtil2.gM((string) "E", (string) status)) {
                    return new ColumnInfo2[]{};
                } else {
                    return null;
                }
            } finally {
                this.ReleaseReadSession(session);
            }
        }

        /// <summary>
        /// Always returns a new empty array; no cache table or status row is read.
        /// </summary>
        public override PrimaryKeyInfo[] GetForeignKeys(string catalog, string schema, string table) {
            PrimaryKeyInfo[] keys = new PrimaryKeyInfo[0];
            return keys;
        }

        /// <summary>
        /// Always returns a new empty array, whatever the option; nothing is queried.
        /// </summary>
        public override ForeignKeyInfo[] GetIndexStatistics(string catalog, string schema, string table, int option) {
            ForeignKeyInfo[] statistics = new ForeignKeyInfo[0];
            return statistics;
        }
        #endregion - Get -

        #region  - Update -
        /// <summary>
        /// Replaces the whole catalog list in one unit of work: the object table's e() statement,
        /// one batched row per catalog, and then a new ROOT/CATALOG status row.
        /// </summary>
        public override void SaveCatalogs(CatalogInfo[] catalogs) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    // MarkToken sits outside the try that rolls back. If it fails, the
                    // ProviderException propagates without a RollbackToken call, and the outer
                    // finally still releases the session.
                    session.MarkToken();
                } catch (System.Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    CacheStatement statement = null;
                    lockTables = new ElementList<FilterBuilder>();
                    // The status table and the object table are passed to JL together. Any
                    // exception from JL, including a failed cast of the session to
                    // DatabaseMetaDataBase, is swallowed and the save goes on.
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add(((ICacheTable) this.objectTable).e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (System.Exception) {
                    }
                    // Runs before any insert and inside the same unit of work, so a rollback
                    // undoes it together with the inserts.
                    statement = this.objectTable.e();
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    // Rows are added only when there is at least one catalog and the session
                    // implements IBatchRunner. The status below is computed from the catalogs
                    // array alone.
                    if (catalogs != null && catalogs.Length > 0) {
                        ResultMetadata metadata = this.objectTable.p();
                        if (session is IBatchRunner) {
                            // One parameter set is built and reused for every row. p0 to p2 are
                            // overwritten in the loop, while p3 keeps the DecimalRange.t() value
                            // it was given here for every row.
                            Use param0 = new Use("p0", 11, (object)null);
                            Use param1 = new Use("p1", 16, (object)null);
                            Use param2 = new Use("p2", 16, (object)null);
                            Use param3 = new Use("p3", 6, (object)DecimalRange.t());
                            ParameterCollection parameters = new ParameterCollection(4);
                            parameters.Add(param0);
                            parameters.Add(param1);
                            parameters.Add(param2);
                            parameters.Add(param3);
                            IBatchRunner batch = (IBatchRunner) session;
                            ValueConverter converter = new ValueConverter();
                            for (int index = 0; index < catalogs.Length; index++) {
                                // p0 is the 1-based position, so the first catalog gets 1 and the
                                // third gets 3.
                                param0.Q((object)(1 + index));
                                param1.Q(catalogs[index].k());
                                param2.Q(converter.D((CatalogInfo) catalogs[index]));
                                batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                            }
                            ;
                            // GetResults is called once, after every row has been queued with
                            // RunWith. Reset is in finally, so it runs even when GetResults
                            // throws.
                            try {
                                batch.GetResults();
                            } finally {
                                batch.Reset();
                            }
                        }
                    }
                    ;
                    // The level list holds the single entry "CATALOG", so the V statement covers
                    // only the ROOT-level CATALOG status before the new row is written.
                    ElementList<string> levels = new ElementList<string>();
                    levels.Add("CATALOG");
                    statement = this.statusTable.V((string) null, (string) null, (string) null, "ROOT", levels);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    // A null or empty array gives "E", and one or more catalogs give "F". Example:
                    // saving three catalogs writes "F", and GetCatalogs then answers from the
                    // rows.
                    string status = (catalogs != null && catalogs.Length > 0 ? "F" : "E");
                    statement = this.statusTable.G((string) null, (string) null, (string) null, (string) "ROOT", (string) "CATALOG", (string) status);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    // Errors from xL are swallowed like those from JL, so neither call can cause a
                    // rollback.
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    // The catch passes the error to P.f, tries RollbackToken, passes any rollback
                    // failure to P.f as well, and rethrows the original exception with throw.
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert CatalogInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Same sequence as SaveCatalogs, keyed by catalog: the object table's w(catalog)
        /// statement, a batch of five-value rows, then the CATALOG-level SCHEMA status row.
        /// </summary>
        public override void SaveSchemas(string catalog, SchemaInfo[] schemas) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    CacheStatement statement = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add(((ICacheTable) this.objectTable).e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // The catalog goes to objectTable.w as given, while the status key below goes
                    // through N or is null.
                    statement = this.objectTable.w(catalog);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    if (schemas != null && schemas.Length > 0) {
                        ResultMetadata metadata = this.objectTable.y();
                        if (session is IBatchRunner) {
                            Use param0 = new Use("p0", 11, (object)null);
                            Use param1 = new Use("p1", 16, (object)null);
                            Use param2 = new Use("p2", 16, (object)null);
                            Use param3 = new Use("p3", 16, (object)null);
                            // p4 keeps DecimalRange.t() for every row. p1 and p2 take each
                            // schema's k() and r(), p3 the ValueConverter.D result, and p0 the
                            // 1-based position.
                            Use param4 = new Use("p4", 6, (object)DecimalRange.t());
                            ParameterCollection parameters = new ParameterCollection(5);
                            parameters.Add(param0);
                            parameters.Add(param1);
                            parameters.Add(param2);
                            parameters.Add(param3);
                            parameters.Add(param4);
                            IBatchRunner batch = (IBatchRunner) session;
                            ValueConverter converter = new ValueConverter();
                            for (int index = 0; index < schemas.Length; index++) {
                                param0.Q((object)(1 + index));
                                param1.Q(schemas[index].k());
                                param2.Q(schemas[index].r());
                                param3.Q(converter.D((SchemaInfo) schemas[index]));
                                batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                            }
                            ;
                            try {
                                batch.GetResults();
                            } finally {
                                batch.Reset();
                            }
                        }
                    }
                    ;
                    string statusCatalog;
                    // With the "Schemas" setting on, the status row is written with a null catalog,
                    // so one row serves all catalogs.
                    if (ConfigReader.u(bxe, (string) "Schemas")) {
                        statusCatalog = null;
                    } else {
                        statusCatalog = this.N(catalog);
                    }
                    ;
                    ElementList<string> levels = new ElementList<string>();
                    levels.Add("SCHEMA");
                    // The V statement and the G statement below share statusCatalog, so the global
                    // and per-catalog modes each rewrite only their own row.
                    statement = this.statusTable.V((string) statusCatalog, (string) null, (string) null, "CATALOG", levels);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    // A null or empty schemas array writes "E", which makes GetSchemas return an
                    // empty array for this key afterwards.
                    string status = (schemas != null && schemas.Length > 0 ? "F" : "E");
                    statement = this.statusTable.G((string) statusCatalog, (string) null, (string) null, (string) "CATALOG", (string) "SCHEMA", (string) status);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert CatalogInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Rows go through an IDbWriter when session.Execute returns one, and through batched
        /// RunWith calls otherwise. Status rows are rewritten only when table is null, that is,
        /// when a whole listing is saved rather than one table.
        /// </summary>
        public override void SaveTables(string catalog, string schema, string table, string[] types, TableInfo[] tables) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    CacheStatement statement = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add(((ICacheTable) this.objectTable).e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // Runs on every call, including single-table saves, with catalog, schema,
                    // table and types exactly as given.
                    statement = this.objectTable.w(catalog, schema, table, types);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    if (tables != null && tables.Length > 0) {
                        // The values 4000 and 1800 are passed unchanged to Execute; WriteColumns
                        // uses the same pair.
                        CacheOptions options = new CacheOptions();
                        options.X = 4000;
                        options.Y = 1800;
                        IDbWriter writer = session.Execute(options);
                        // Writer path: Enlist receives the session's GetTransaction result before
                        // any data is written, and Write names the object table before FillTable
                        // gets the rows built by objectTable.Q. writer.Commit sits in finally and
                        // runs even when FillTable throws.
                        if (writer != null) {
                            try {
                                writer.Enlist(session.GetTransaction());
                                writer.Write(((ICacheTable) this.objectTable).e());
                                writer.FillTable(this.objectTable.Q((TableInfo[]) tables));
                            } finally {
                                writer.Commit();
                            }
                            ;
                        } else {
                            ResultMetadata metadata = this.objectTable.N();
                            if (session is IBatchRunner) {
                                // Fallback path with ten parameters. p0 is the 1-based position,
                                // p1 to p6 and p8 come from the table entry and the converter, p7
                                // takes X(), and p9 keeps DecimalRange.t() for every row.
                                Use param0 = new Use("p0", 11, (object)null);
                                Use param1 = new Use("p1", 16, (object)null);
                                Use param2 = new Use("p2", 16, (object)null);
                                Use param3 = new Use("p3", 16, (object)null);
                                Use param4 = new Use("p4", 16, (object)null);
                                Use param5 = new Use("p5", 16, (object)null);
                                Use param6 = new Use("p6", 16, (object)null);
                                Use param7 = new Use("p7", 3, (object)null);
                                Use param8 = new Use("p8", 16, (object)null);
                                Use param9 = new Use("p9", 6, (object)DecimalRange.t());
                                ParameterCollection parameters = new ParameterCollection(10);
                                parameters.Add(param0);
                                parameters.Add(param1);
                                parameters.Add(param2);
                                parameters.Add(param3);
                                parameters.Add(param4);
                                parameters.Add(param5);
                                parameters.Add(param6);
                                parameters.Add(param7);
                                parameters.Add(param8);
                                parameters.Add(param9);
                                IBatchRunner batch = (IBatchRunner) session;
                                ValueConverter converter = new ValueConverter();
                                for (int index = 0; index < tables.Length; index++) {
                                    param0.Q((object)(1 + index));
                                    param1.Q((object) tables[index].y());
                                    param2.Q((object) tables[index].r());
                                    param3.Q((object) tables[index].j());
                                    param4.Q((object) tables[index].k());
                                    param5.Q((object) tables[index].e());
                                    param6.Q((object) tables[index].V());
                                    param7.Q(tables[index].X());
                                    param8.Q((object) converter.D((TableInfo) tables[index]));
                                    batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                                }
                                ;
                                try {
                                    if (tables.Length > 0) {
                                        batch.GetResults();
                                    }
                                    ;
                                } finally {
                                    batch.Reset();
                                }
                            }
                        }
                    }
                    ;
                    // Only a listing save touches status. Saving one table, as EnsureTable does,
                    // leaves the schema's status rows unchanged, so GetTables does not treat that
                    // one table as a complete listing.
                    if (table == null) {
                        string statusCatalog = this.N(catalog);
                        string statusSchema = this.Q(schema);
                        // Defaulted with base.U.G() as in GetTables, so the rows written here are
                        // exactly the ones GetTables merges for a null types argument.
                        if (types == null) {
                            types = (string[]) base.U.G();
                        }
                        ;
                        ElementList<string> typeList = new ElementList<string>();
                        for (int index = 0; index < types.Length; index++) {
                            typeList.Add(types[index]);
                        }
                        ;
                        // The V statement covers every type in the list at level SCHEMA for the
                        // normalized catalog and schema.
                        statement = this.statusTable.V((string) statusCatalog, (string) statusSchema, (string) null, "SCHEMA", (ElementList<string>) typeList);
                        try {
                            statement.y(session);
                        } finally {
                            statement.p();
                        }
                        // With tables null no new status rows are written, so GetTables then finds
                        // no status for these types and returns null for a listing. Otherwise
                        // every type gets the same value: types TABLE and VIEW with five entries,
                        // all of type TABLE, still write "F" for both.
                        if (tables != null) {
                            string status = (tables.Length > 0 ? "F" : "E");
                            for (int index = 0; index < types.Length; index++) {
                                statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) null, (string) "SCHEMA", (string) types[index], (string) status);
                                try {
                                    statement.y(session);
                                } finally {
                                    statement.p();
                                }
                            }
                            ;
                        }
                    }
                    ;
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert TableInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Same shape as SaveSchemas, applied to procedures. The status is rewritten only when
        /// procedure is null.
        /// </summary>
        public override void SaveProcedures(string catalog, string schema, string procedure, ProcedureInfo[] procedures) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    CacheStatement statement = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add(((ICacheTable) this.objectTable).e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // The objectTable.j statement uses catalog, schema and procedure as given,
                    // before any rows are queued.
                    statement = this.objectTable.j(catalog, schema, procedure);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    if (procedures != null && procedures.Length > 0) {
                        ResultMetadata metadata = this.objectTable.r();
                        if (session is IBatchRunner) {
                            // p7 keeps DecimalRange.t() for every row. p0 is the 1-based position,
                            // p1 to p5 come from N, Q, m, F and e of each entry, and p6 from the
                            // converter.
                            Use param0 = new Use("p0", 11, (object)null);
                            Use param1 = new Use("p1", 16, (object)null);
                            Use param2 = new Use("p2", 16, (object)null);
                            Use param3 = new Use("p3", 16, (object)null);
                            Use param4 = new Use("p4", 16, (object)null);
                            Use param5 = new Use("p5", 16, (object)null);
                            Use param6 = new Use("p6", 16, (object)null);
                            Use param7 = new Use("p7", 6, (object)DecimalRange.t());
                            ParameterCollection parameters = new ParameterCollection(10);
                            parameters.Add(param0);
                            parameters.Add(param1);
                            parameters.Add(param2);
                            parameters.Add(param3);
                            parameters.Add(param4);
                            parameters.Add(param5);
                            parameters.Add(param6);
                            parameters.Add(param7);
                            IBatchRunner batch = (IBatchRunner) session;
                            ValueConverter converter = new ValueConverter();
                            for (int index = 0; index < procedures.Length; index++) {
                                param0.Q((object)(1 + index));
                                param1.Q((object) procedures[index].N());
                                param2.Q((object) procedures[index].Q());
                                param3.Q((object) procedures[index].m());
                                param4.Q((object) procedures[index].F());
                                param5.Q((object) procedures[index].e());
                                param6.Q((object) converter.D((ProcedureInfo) procedures[index]));
                                batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                            }
                            ;
                            try {
                                batch.GetResults();
                            } finally {
                                batch.Reset();
                            }
                        }
                    }
                    ;
                    // Status is rewritten only for a listing save. With "Procedures" set, the row
                    // has null catalog and schema and serves every schema, which matches the
                    // global lookup in GetProcedures.
                    if (procedure == null) {
                        bool useGlobalStatus = ConfigReader.u(bxe, (string) "Procedures");
                        string statusCatalog;
                        string statusSchema;
                        if (useGlobalStatus) {
                            statusCatalog = null;
                            statusSchema = null;
                        } else {
                            statusCatalog = this.N(catalog);
                            statusSchema = this.Q(schema);
                        }
                        ;
                        ElementList<string> levels = new ElementList<string>();
                        levels.Add("PROCEDURE");
                        statement = this.statusTable.V((string) statusCatalog, (string) statusSchema, (string) null, "SCHEMA", (ElementList<string>) levels);
                        try {
                            statement.y(session);
                        } finally {
                            statement.p();
                        }
                        // A null or empty list writes "E" and any entry writes "F". Both are keyed
                        // at level SCHEMA, scope PROCEDURE.
                        string status = (procedures != null && procedures.Length > 0 ? "F" : "E");
                        statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) null, (string) "SCHEMA", (string) "PROCEDURE", (string) status);
                        try {
                            statement.y(session);
                        } finally {
                            statement.p();
                        }
                    }
                    ;
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert TableInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Same unit-of-work shape as SaveProcedures, with the row writing and the status update
        /// split into WriteFunctions and UpdateFunctionStatus.
        /// </summary>
        public override void SaveFunctions(string catalog, string schema, string function, ProcedureInfo[] functions) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add(((ICacheTable) this.objectTable).e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // Both helpers run on this session before xL and CommitToken, so a failure in
                    // either one rolls back the work of both.
                    this.WriteFunctions(session, catalog, schema, function, functions);
                    this.UpdateFunctionStatus(session, catalog, schema, function, functions);
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert TableInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Locks the status and column tables rather than the object table, then leaves both the
        /// rows and the status to WriteColumns within one unit of work.
        /// </summary>
        public override void SaveColumns(string catalog, string schema, string table, ColumnInfo[] columns) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    // The column table, not the object table, joins the status table in the JL
                    // list, because only columns and their status change here.
                    lockTables.Add((FilterBuilder) this.columnTable.e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    this.WriteColumns(session, catalog, schema, table, columns); //Columns
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert ColumnInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Rewrites one procedure's parameter rows and its PROCEDUREPARAMETERS status in one unit
        /// of work, locking the status and procedure parameter tables.
        /// </summary>
        public override void SaveProcedureParameters(string catalog, string schema, string procedure, ProcedureParameterInfo[] procedureParameters) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    CacheStatement statement = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add((FilterBuilder) this.spParameterTable.e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // spParameterTable.D runs first with the procedure key as given; the inserts
                    // follow in the same unit of work.
                    statement = this.spParameterTable.D(catalog, schema, procedure);
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    if (procedureParameters != null && procedureParameters.Length > 0) {
                        ResultMetadata metadata = this.spParameterTable.G();
                        if (session is IBatchRunner) {
                            // Eighteen parameters. p0 is the 1-based position, p1 to p16 come from
                            // the parameter entry and the converter, and p17 keeps
                            // DecimalRange.t() for every row.
                            Use param0 = new Use("p0", 11, (object)null);
                            Use param1 = new Use("p1", 11, (object)null);
                            Use param2 = new Use("p2", 16, (object)null);
                            Use param3 = new Use("p3", 16, (object)null);
                            Use param4 = new Use("p4", 16, (object)null);
                            Use param5 = new Use("p5", 16, (object)null);
                            Use param6 = new Use("p6", 16, (object)null);
                            Use param7 = new Use("p7", 11, (object)null);
                            Use param8 = new Use("p8", 11, (object)null);
                            Use param9 = new Use("p9", 11, (object)null);
                            Use param10 = new Use("p10", 11, (object)null);
                            Use param11 = new Use("p11", 11, (object)null);
                            Use param12 = new Use("p12", 3, (object)null);
                            Use param13 = new Use("p13", 3, (object)null);
                            Use param14 = new Use("p14", 16, (object)null);
                            Use param15 = new Use("p15", 16, (object)null);
                            Use param16 = new Use("p16", 16, (object)null);
                            Use param17 = new Use("p17", 6, (object)DecimalRange.t());
                            ParameterCollection parameters = new ParameterCollection(18);
                            parameters.Add(param0);
                            parameters.Add(param1);
                            parameters.Add(param2);
                            parameters.Add(param3);
                            parameters.Add(param4);
                            parameters.Add(param5);
                            parameters.Add(param6);
                            parameters.Add(param7);
                            parameters.Add(param8);
                            parameters.Add(param9);
                            parameters.Add(param10);
                            parameters.Add(param11);
                            parameters.Add(param12);
                            parameters.Add(param13);
                            parameters.Add(param14);
                            parameters.Add(param15);
                            parameters.Add(param16);
                            parameters.Add(param17);
                            IBatchRunner batch = (IBatchRunner) session;
                            ValueConverter converter = new ValueConverter();
                            for (int index = 0; index < procedureParameters.Length; index++) {
                                ProcedureParameterInfo parameter = (ProcedureParameterInfo) procedureParameters[index];
                                param0.Q((object)(1 + index));
                                param1.Q((object) parameter.j());
                                param2.Q((object) parameter.H());
                                param3.Q((object) parameter.k());
                                param4.Q((object) parameter.w());
                                param5.Q((object) parameter.N());
                                param6.Q((object) parameter.r());
                                param7.Q((object) parameter.i());
                                param8.Q((object) parameter.a());
                                param9.Q((object) parameter.e());
                                param10.Q((object) parameter.S());
                                param11.Q((object) parameter.l());
                                param12.Q((object) parameter.z());
                                param13.Q((object) parameter.Hj());
                                param14.Q((object) parameter.HH());
                                param15.Q((object) parameter.Hk());
                                param16.Q((object) converter.D((ProcedureParameterInfo) parameter));
                                batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                            }
                            ;
                            try {
                                batch.GetResults();
                            } finally {
                                batch.Reset();
                            }
                        }
                    }
                    ;
                    string statusCatalog = this.N(catalog);
                    string statusSchema = this.Q(schema);
                    // With "SPParameters" set, the status statement covers the null-keyed row that
                    // GetProcedureParameters reads through GetGlobalStatus. Otherwise it covers
                    // the row for this procedure.
                    bool useGlobalStatus = ConfigReader.u(bxe, (string) "SPParameters");
                    if (useGlobalStatus) {
                        statement = this.statusTable.e((string) null, (string) null, (string) null, "PROCEDURE", (string[]) new string[]{"PROCEDUREPARAMETERS"});
                    } else {
                        statement = this.statusTable.e((string) statusCatalog, (string) statusSchema, (string) procedure, "PROCEDURE", (string[]) new string[]{"PROCEDUREPARAMETERS"});
                    }
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                    // A status row is written only for an empty list, with the value "E". A
                    // non-empty list leaves none, since GetProcedureParameters returns rows before
                    // it looks at the status.
                    if (procedureParameters.Length == 0) {
                        if (useGlobalStatus) {
                            statement = this.statusTable.G((string) null, (string) null, (string) null, (string) "PROCEDURE", (string) "PROCEDUREPARAMETERS", (string) "E");
                        } else {
                            statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) procedure, (string) "PROCEDURE", (string) "PROCEDUREPARAMETERS", (string) "E");
                        }
                        try {
                            statement.y(session);
                        } finally {
                            statement.p();
                        }
                    }
                    ;
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert SpParameterInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Mirrors SaveProcedureParameters, with the row writing in WriteFunctionParameters and the
        /// status in UpdateFunctionParameterStatus, both inside one unit of work.
        /// </summary>
        public override void SaveFunctionParameters(string catalog, string schema, string function, ProcedureParameterInfo[] functionParameters) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add((FilterBuilder) this.functionParameterTable.e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // Rows are written before the status is updated, and both happen before xL and
                    // CommitToken.
                    this.WriteFunctionParameters(session, catalog, schema, function, functionParameters);
                    this.UpdateFunctionParameterStatus(session, catalog, schema, function, functionParameters);
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert SpParameterInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        /// <summary>
        /// Locks the status and index tables and leaves the rows and the status to WriteIndexes
        /// within one unit of work.
        /// </summary>
        public override void SaveIndexInfoList(string catalog, string schema, string table, ColumnInfo2[] indexes) {
            IDbSession session = this.GetWriteSession();
            try {
                try {
                    session.MarkToken();
                } catch (Exception ex) {
                    throw new ProviderException((string) "DbMetadataStorage", (string) "Error while beginning transaction: " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                }
                try {
                    ElementList<FilterBuilder> lockTables = null;
                    lockTables = new ElementList<FilterBuilder>();
                    lockTables.Add(this.statusTable.e());
                    lockTables.Add((FilterBuilder) this.indexTable.e());
                    try {
                        ((DatabaseMetaDataBase) session).JL(lockTables, (int) DatabaseMetaDataBase.axd);
                    } catch (Exception) {
                    }
                    // A null indexes array queues no rows and writes no "E" row, so the table is
                    // left with no status for its indexes.
                    this.WriteIndexes(session, catalog, schema, table, indexes);
                    try {
                        ((DatabaseMetaDataBase) session).xL();
                    } catch (Exception) {
                    }
                    session.CommitToken();
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 1, LogCategory.Di, (string) "Error while insert IndexInfo into the cache database. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                    try {
                        session.RollbackToken();
                    } catch (Exception fx) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) "Error while rollback transaction. " + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteSession(session);
            }
        }

        public override void SaveForeignKeys(string catalog, string schema, string table, PrimaryKeyInfo[] keys) {
        }

        public override void SaveIndexStatistics(string catalog, string schema, string table, int option, ForeignKeyInfo[] statistics) {
        }

        public override long GetVersion() {
            long version = cyc.j;
            return version;
        }
        #endregion - Update -

        #region  - Utils -
        /// <summary>
        /// Creates the cache client on first use from storageKey and passes all four arguments to
        /// its YU call. The session methods use the object returned for "ROOT" with null keys as
        /// their monitor.
        /// </summary>
        public override object LookupObject(string objectType, string catalog, string schema, string name) {
            object result;
            {
                if (this.cacheClient == null) {
                    this.cacheClient = sharedCache.G(this.storageKey);
                }
                ;
                // The result is passed back as is; callers that use it as a monitor need it to be
                // non-null, because Monitor.Enter rejects null.
                result = this.cacheClient.YU(objectType, catalog, schema, name);
            }
            ;
            return result;
        }

        /// <summary>
        /// Uses the same lazily created client as LookupObject, calling YA instead of YU.
        /// </summary>
        public override object LookupValue(string objectType, string catalog, string schema, string name) {
            object result;
            {
                if (this.cacheClient == null) {
                    this.cacheClient = sharedCache.G(this.storageKey);
                }
                ;
                result = this.cacheClient.YA(objectType, catalog, schema, name);
            }
            ;
            return result;
        }
        #endregion - Utils -

        /// <summary>
        /// Adds one table to the cache only if GetTables does not already return it. The lookup
        /// passes the table's own k() value as the single type.
        /// </summary>
        public override void EnsureTable(TableInfo table) {
            TableInfo[] existing = this.GetTables(table.y(), table.r(), table.j(), new string[]{table.k()});
            if (existing != null && existing.Length > 0) {
                return;
            }
            ;
            // A single-table SaveTables leaves the schema status untouched. This adds the row
            // without marking the listing complete.
            this.SaveTables(table.y(), table.r(), table.j(), new string[]{table.k()}, new TableInfo[]{table});
        }

        /// <summary>
        /// Same check-then-save pattern for columns. The catalog, schema and table parts come from
        /// N, Q and m of name.
        /// </summary>
        public override void EnsureColumns(FilterBuilder name, ColumnInfo[] columns) {
            ColumnInfo[] existing = this.GetColumns(name.N(), name.Q(), name.m());
            // Existing columns are kept as they are. The given columns are saved only when
            // GetColumns returns null or an empty array.
            if (existing != null && existing.Length > 0) {
                return;
            }
            ;
            this.SaveColumns(name.N(), name.Q(), name.m(), columns);
        }
        /// <summary>
        /// Folds per-type statuses for GetTables, and a null next always gives null. Traces:
        /// (null,"E") gives "E"; ("E","F") gives "F"; ("F","E") keeps "F"; ("E","E") keeps "E";
        /// (null,"X") gives null because current is returned unchanged.
        /// </summary>
        private static string MergeStatus(string current, string next) {
            if (next == null) {
                return null;
            } else {
                if (next.Equals("E")) {
                    if (current == null) {
                        return "E";
                    }
                    ;
                }
                ;
                if (next.Equals("F")) {
                    return "F";
                } else {
                    return current;
                }
            }
            ;
        }

        /// <summary>
        /// Writes one table's columns and its COLUMNS status inside the caller's unit of work. The
        /// caller must already have called MarkToken and handles commit and rollback itself.
        /// </summary>
        private void WriteColumns(IDbSession session, string catalog, string schema, string table, ColumnInfo[] columns) {
            CacheStatement statement = this.columnTable.u(catalog, schema, table);
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            // With a null or empty array the keyed statement above still runs, and only the status
            // step below decides what remains.
            if (columns != null && columns.Length > 0) {
                CacheOptions options = new CacheOptions();
                options.X = 4000;
                options.Y = 1800;
                // When Execute returns an IDbWriter, the rows go through it; the batched RunWith
                // path below is used otherwise.
                IDbWriter writer = session.Execute(options);
                if (writer != null) {
                    try {
                        writer.Enlist(session.GetTransaction());
                        writer.Write((FilterBuilder) this.columnTable.e());
                        writer.FillTable(this.columnTable.G((ColumnInfo[]) columns));
                    } finally {
                        writer.Commit();
                    }
                    ;
                } else {
                    ResultMetadata metadata = this.columnTable.y();
                    if (session is IBatchRunner) {
                        // Twenty-one parameters. Unlike the other batches, p0 takes column.e()
                        // rather than the position, and p20 keeps DecimalRange.t() for every row.
                        Use param0 = new Use("p0", 11, (object)null);
                        Use param1 = new Use("p1", 16, (object)null);
                        Use param2 = new Use("p2", 16, (object)null);
                        Use param3 = new Use("p3", 16, (object)null);
                        Use param4 = new Use("p4", 16, (object)null);
                        Use param5 = new Use("p5", 11, (object)null);
                        Use param6 = new Use("p6", 11, (object)null);
                        Use param7 = new Use("p7", 11, (object)null);
                        Use param8 = new Use("p8", 11, (object)null);
                        Use param9 = new Use("p9", 11, (object)null);
                        Use param10 = new Use("p10", 3, (object)null);
                        Use param11 = new Use("p11", 3, (object)null);
                        Use param12 = new Use("p12", 3, (object)null);
                        Use param13 = new Use("p13", 3, (object)null);
                        Use param14 = new Use("p14", 3, (object)null);
                        Use param15 = new Use("p15", 3, (object)null);
                        Use param16 = new Use("p16", 3, (object)null);
                        Use param17 = new Use("p17", 16, (object)null);
                        Use param18 = new Use("p18", 16, (object)null);
                        Use param19 = new Use("p19", 16, (object)null);
                        Use param20 = new Use("p20", 6, (object)DecimalRange.t());
                        ParameterCollection parameters = new ParameterCollection(21);
                        parameters.Add(param0);
                        parameters.Add(param1);
                        parameters.Add(param2);
                        parameters.Add(param3);
                        parameters.Add(param4);
                        parameters.Add(param5);
                        parameters.Add(param6);
                        parameters.Add(param7);
                        parameters.Add(param8);
                        parameters.Add(param9);
                        parameters.Add(param10);
                        parameters.Add(param11);
                        parameters.Add(param12);
                        parameters.Add(param13);
                        parameters.Add(param14);
                        parameters.Add(param15);
                        parameters.Add(param16);
                        parameters.Add(param17);
                        parameters.Add(param18);
                        parameters.Add(param19);
                        parameters.Add(param20);
                        IBatchRunner batch = (IBatchRunner) session;
                        ValueConverter converter = new ValueConverter();
                        for (int index = 0; index < columns.Length; index++) {
                            ColumnInfo column = columns[index];
                            param0.Q((object) column.e());
                            param1.Q((object) column.N());
                            param2.Q((object) column.k());
                            param3.Q((object) column.m());
                            param4.Q((object) column.l());
                            param5.Q((object) column.t());
                            param6.Q((object) column.w());
                            param7.Q((object) column.Ue());
                            param8.Q((object) column.p());
                            param9.Q((object) column.H());
                            param10.Q((object) column.UN());
                            param11.Q((object) column.Uq());
                            param12.Q((object) column.UJ());
                            param13.Q((object) column.UO());
                            param14.Q((object) column.Uc());
                            param15.Q((object) column.Uv());
                            param16.Q((object) column.Uk());
                            param17.Q((object) column.Ug());
                            param18.Q((object) column.Um());
                            param19.Q((object) converter.D((ColumnInfo) column));
                            batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                        }
                        ;
                        try {
                            batch.GetResults();
                        } finally {
                            batch.Reset();
                        }
                    }
                }
            }
            ;
            string statusCatalog = this.N(catalog);
            string statusSchema = this.Q(schema);
            // With "Columns" set, the status statement covers the null-keyed COLUMNS row read by
            // GetGlobalStatus. Otherwise it covers only this table's row.
            bool useGlobalStatus = ConfigReader.u(bxe, (string) "Columns");
            if (useGlobalStatus) {
                statement = this.statusTable.e((string) null, (string) null, (string) null, "TABLE", (string[]) new string[]{"COLUMNS"});
            } else {
                statement = this.statusTable.e((string) statusCatalog, (string) statusSchema, (string) table, "TABLE", (string[]) new string[]{"COLUMNS"});
            }
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            // statement is cleared so that the check at the end runs a status write only when one
            // of the branches below picked a statement.
            statement = null;
            // Traced cases: global on with five columns writes the null-keyed "F" row; global on
            // with an empty array ends with the table row "E"; global off with an empty array
            // writes the table row "E"; global off with columns, or a null array, writes nothing.
            if (useGlobalStatus && columns != null) {
                if (columns.Length == 0) {
                    statement = this.statusTable.G((string) null, (string) null, (string) null, "TABLE", "COLUMNS", "E");
                } else {
                    if (columns.Length > 0) {
                        statement = this.statusTable.G((string) null, (string) null, (string) null, "TABLE", "COLUMNS", "F");
                    }
                }
            }
            // This test runs after the global one and can replace its choice. With "Columns" set
            // and an empty array, the statement that runs carries the table's catalog, schema and
            // name with "E", not the null-keyed row.
            if (columns != null && columns.Length == 0) {
                statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) table, "TABLE", "COLUMNS", "E");
            }
            if (statement != null) {
                try {
                    statement.y(session);
                } finally {
                    statement.p();
                }
                ;
            }
        }

        /// <summary>
        /// Writes one table's index rows and its INDEX status inside the caller's unit of work.
        /// Only the batched path exists here; there is no IDbWriter branch.
        /// </summary>
        private void WriteIndexes(IDbSession session, string catalog, string schema, string table, ColumnInfo2[] indexes) {
            CacheStatement statement = this.indexTable.u(catalog, schema, table);
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            // A null or empty array skips the inserts but still reaches the status step below.
            if (indexes != null && indexes.Length > 0) {
                ResultMetadata metadata = this.indexTable.y();
                if (session is IBatchRunner) {
                    // Thirteen parameters, filled through parameters.r(0) to r(11) in the loop.
                    // Slot 12 keeps DecimalRange.t() for every row.
                    ParameterCollection parameters = new ParameterCollection(13);
                    parameters.Add(new Use("p0", 11, (object)null));
                    parameters.Add(new Use("p1", 11, (object)null));
                    parameters.Add(new Use("p2", 16, (object)null));
                    parameters.Add(new Use("p3", 16, (object)null));
                    parameters.Add(new Use("p4", 16, (object)null));
                    parameters.Add(new Use("p5", 16, (object)null));
                    parameters.Add(new Use("p6", 16, (object)null));
                    parameters.Add(new Use("p7", 16, (object)null));
                    parameters.Add(new Use("p8", 3, (object)null));
                    parameters.Add(new Use("p9", 3, (object)null));
                    parameters.Add(new Use("p10", 11, (object)null));
                    parameters.Add(new Use("p11", 16, (object)null));
                    parameters.Add(new Use("p12", 6, (object)DecimalRange.t()));
                    IBatchRunner batch = (IBatchRunner) session;
                    ValueConverter converter = new ValueConverter();
                    for (int position = 0; position < indexes.Length; position++) {
                        ColumnInfo2 index = indexes[position];
                        // The first slot gets the zero-based position, so the first index is 0,
                        // unlike the 1-based counters in the other batches.
                        parameters.r((int) 0).Q((object)position);
                        parameters.r((int) 1).Q((object) index.F());
                        parameters.r((int) 2).Q((object) index.a());
                        parameters.r((int) 3).Q((object) index.r());
                        parameters.r((int) 4).Q((object) index.p());
                        parameters.r((int) 5).Q((object) index.B());
                        parameters.r((int) 6).Q((object) index.V());
                        parameters.r((int) 7).Q((object) index.Q());
                        parameters.r((int) 8).Q((object) index.o());
                        parameters.r((int) 9).Q((object) index.S());
                        parameters.r((int) 10).Q((object) index.C());
                        parameters.r((int) 11).Q((object) converter.D((ColumnInfo2) index));
                        batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                    }
                    ;
                    try {
                        batch.GetResults();
                    } finally {
                        batch.Reset();
                    }
                }
            }
            ;
            string statusCatalog = this.N(catalog);
            string statusSchema = this.Q(schema);
            // The index status is always keyed by this table; there is no null-keyed variant in
            // this method.
            statement = this.statusTable.e((string) statusCatalog, (string) statusSchema, (string) table, "TABLE", (string[]) new string[]{"INDEX"});
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            // A null array writes no status, an empty one writes "E", and a non-empty one writes
            // none, leaving GetIndexes to return the rows themselves.
            if (indexes == null) {
            } else {
                if (indexes.Length == 0) {
                    statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) table, "TABLE", "INDEX", "E");
                    try {
                        statement.y(session);
                    } finally {
                        statement.p();
                    }
                }
            }
        }

        /// <summary>
        /// Checks each cache table by asking the read session for its columns, then creates the
        /// missing ones through X() statements on a write session, all in one unit of work.
        /// </summary>
        private void EnsureCacheTables(ITokenReader reader, ICacheTable[] tables) {
            long expireMillis = 0L;
            // The setting is in minutes, and a positive value becomes milliseconds: 30 gives 30 ×
            // 60 × 1000 = 1,800,000. Zero or a negative value leaves 0.
            long expireMinutes = bxe.xO((string) "DbCacheExpireTime", (int) 0);
            if (expireMinutes > 0) {
                expireMillis = expireMinutes * 60L * 1000L;
            }
            ;
            ElementList<ICacheTable> missing = new ElementList<ICacheTable>();
            for (int i = 0; i < tables.Length; i++) {
                bool exists = false;
                ICacheTable cacheTable = tables[i];
                try {
                    // N receives the expiry before the existence check, and it is called for every
                    // table, present or missing.
                    cacheTable.N(expireMillis);
                    // A table counts as present only when the column lookup for its catalog,
                    // schema and name returns at least one column. A lookup that throws is passed
                    // to P.f at level 2, and the table is then treated as missing.
                    ColumnInfo[] columns = reader.GetTokensPair(cacheTable.e().N(), cacheTable.e().Q(), cacheTable.e().m(), null);
                    exists = columns != null && columns.Length > 0;
                } catch (Exception ex) {
                    if (this.P != null) {
                        this.P.f((int) 2, LogCategory.Di, (string) "Warning. It\'s unable to find the table " + cacheTable.e().S() + ". \r\n" + StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                    }
                }
                if (!exists) {
                    if (missing == null) {
                        missing = new ElementList<ICacheTable>();
                    }
                    ;
                    missing.Add(cacheTable);
                }
                ;
            }
            ;
            // missing is created before the loop, so this block runs on every call. Even with no
            // table missing, a write session is obtained and MarkToken and CommitToken run with
            // nothing in between.
            if (missing != null) {
                IDbSession session = this.GetWriteSession();
                try {
                    try {
                        session.MarkToken();
                    } catch (Exception ex) {
                        throw new MetadataException((string) "DbMetadataStorage", (string) "Unable to create cache tables. " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                    }
                    try {
                        // Every missing table's X() statement runs in the same unit of work. If
                        // any fails, the rollback covers all of them and a MetadataException wraps
                        // the error.
                        for (int i = 0; i < missing.fs(); i++) {
                            ICacheTable cacheTable = missing.Kf((int) i);
                            CacheStatement statement = cacheTable.X();
                            try {
                                statement.y(session);
                            } finally {
                                statement.p();
                            }
                        }
                        ;
                        session.CommitToken();
                    } catch (Exception ex) {
                        if (this.P != null) {
                            this.P.f((int) 1, LogCategory.Di, (string) StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                        }
                        try {
                            session.RollbackToken();
                        } catch (Exception fx) {
                            if (this.P != null) {
                                this.P.f((int) 1, LogCategory.Di, (string) StringUtil2.IY((System.Exception) ex), (object[]) new object[]{});
                            }
                        }
                        // Both a failed statement and a failed CommitToken end here, wrapped in
                        // MetadataException with the original as the inner exception; Initialize
                        // does not catch it.
                        throw new MetadataException((string) "DbMetadataStorage", (string) "Unable to create cache tables. " + StringUtil2.IY((System.Exception) ex), (System.Exception) ex);
                    }
                } finally {
                    this.ReleaseWriteSession(session);
                }
            }
        }

        /// <summary>
        /// Reads one status value for an exact five-part key. When the result's qn() is false, the
        /// Jn(0, 16) value is cast to string and returned; otherwise null, which GetTables treats
        /// as an unknown type status.
        /// </summary>
        private string GetStatus(IDbSession session, string catalog, string schema, string name, string level, string scope) {
            CacheStatement statement = this.statusTable.Q(catalog, schema, name, level, scope);
            try {
                QueryResult result = statement.y(session);
                // The finally block runs p() after the return value has been taken, so the
                // statement is closed on both return paths.
                if (!result.qn()) {
                    return (string) result.Jn(0, (int) 16);
                }
            } finally {
                statement.p();
            }
            return null;
        }

        /// <summary>
        /// Maps a global scope name to the level and scope pair its Get method uses, always with
        /// null catalog, schema and name. Catalogs gives ROOT/CATALOG, Schemas CATALOG/SCHEMA,
        /// Columns TABLE/COLUMNS, Procedures SCHEMA/PROCEDURE, Indexes TABLE/INDEX, and Functions
        /// SCHEMA/FUNCTION.
        /// </summary>
        private string GetGlobalStatus(IDbSession session, string scope, string tableType, string name) {
            CacheStatement statement = null;
            QueryResult result = null;
            // Scope matching uses case-sensitive Equals, so "catalogs" in lower case reaches the
            // final else and throws.
            if (scope.Equals("Catalogs")) {
                statement = this.statusTable.Q(null, null, null, "ROOT", "CATALOG");
            } else if (scope.Equals("Schemas")) {
                statement = this.statusTable.Q(null, null, null, "CATALOG", "SCHEMA");
            } else {
                if (scope.Equals("Tables")) {
                    statement = this.statusTable.Q(null, null, null, "SCHEMA", tableType);
                } else {
                    if (scope.Equals("Columns")) {
                        statement = this.statusTable.Q(null, null, null, "TABLE", "COLUMNS");
                    } else {
                        if (scope.Equals("Procedures")) {
                            statement = this.statusTable.Q(null, null, null, "SCHEMA", "PROCEDURE");
                        } else {
                            if (scope.Equals("SPParameters")) {
                                statement = this.statusTable.Q(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
                            } else if (scope.Equals("Indexes")) {
                                statement = this.statusTable.Q(null, null, null, "TABLE", "INDEX");
                            } else if (scope.Equals("Functions")) {
                                statement = this.statusTable.Q(null, null, null, "SCHEMA", "FUNCTION");
                            } else if (scope.Equals("FunctionParameters")) {
                                statement = this.statusTable.Q(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS");
                            } else {
                                // Any other scope throws before a statement exists, so the try and
                                // finally below are never reached for it.
                                throw new System.Exception((string) "Unsupported.");
                            }
                        }
                    }
                }
            }
            try {
                result = statement.y(session);
                if (!result.qn()) {
                    return (string) result.Jn(0, (int) 16);
                }
            } finally {
                statement.p();
            }
            return null;
        }

        /// <summary>
        /// Row half of SaveFunctions. It runs objectTable.B for the key, then queues one RunWith
        /// per function with the same eight-value layout as SaveProcedures; no status is written
        /// here.
        /// </summary>
        private void WriteFunctions(IDbSession session, string catalog, string schema, string function, ProcedureInfo[] functions) {
            CacheStatement statement = this.objectTable.B(catalog, schema, function);
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            if (functions != null && functions.Length > 0) {
                ResultMetadata metadata = this.objectTable.D();
                if (session is IBatchRunner) {
                    Use param0 = new Use("p0", 11, (object)null);
                    Use param1 = new Use("p1", 16, (object)null);
                    Use param2 = new Use("p2", 16, (object)null);
                    Use param3 = new Use("p3", 16, (object)null);
                    Use param4 = new Use("p4", 16, (object)null);
                    Use param5 = new Use("p5", 16, (object)null);
                    Use param6 = new Use("p6", 16, (object)null);
                    Use param7 = new Use("p7", 6, (object)DecimalRange.t());
                    ParameterCollection parameters = new ParameterCollection(10);
                    parameters.Add(param0);
                    parameters.Add(param1);
                    parameters.Add(param2);
                    parameters.Add(param3);
                    parameters.Add(param4);
                    parameters.Add(param5);
                    parameters.Add(param6);
                    parameters.Add(param7);
                    IBatchRunner batch = (IBatchRunner) session;
                    ValueConverter converter = new ValueConverter();
                    for (int index = 0; index < functions.Length; index++) {
                        param0.Q((object)(1 + index));
                        param1.Q((object) functions[index].N());
                        param2.Q((object) functions[index].Q());
                        param3.Q((object) functions[index].m());
                        param4.Q((object) functions[index].F());
                        param5.Q((object) functions[index].e());
                        param6.Q((object) converter.D((ProcedureInfo) functions[index]));
                        batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                    }
                    ;
                    try {
                        batch.GetResults();
                    } finally {
                        batch.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Status half of SaveFunctions. "F" is computed for one or more functions and "E" for a
        /// null or empty array.
        /// </summary>
        private void UpdateFunctionStatus(IDbSession session, string catalog, string schema, string function, ProcedureInfo[] functions) {
            string status = ((functions != null && functions.Length > 0) ? "F" : "E");
            CacheStatement statement = null;
            // A save for one named function leaves the schema-level FUNCTION status untouched.
            // With "Functions" set, the status row has null catalog and schema.
            if (function == null) {
                string statusCatalog;
                string statusSchema;
                if (ConfigReader.u(bxe, (string) "Functions")) {
                    statusCatalog = null;
                    statusSchema = null;
                } else {
                    statusCatalog = this.N(catalog);
                    statusSchema = this.Q(schema);
                }
                ElementList<string> levels = new ElementList<string>();
                levels.Add("FUNCTION");
                statement = this.statusTable.V((string) statusCatalog, (string) statusSchema, (string) null, "SCHEMA", (ElementList<string>) levels);
                try {
                    statement.y(session);
                } finally {
                    statement.p();
                }
                statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) null, "SCHEMA", (string) "FUNCTION", (string) status);
                try {
                    statement.y(session);
                } finally {
                    statement.p();
                }
            }
        }

        /// <summary>
        /// Same eighteen-value layout as SaveProcedureParameters, applied to functionParameterTable
        /// after its k statement; the status is left to UpdateFunctionParameterStatus.
        /// </summary>
        private void WriteFunctionParameters(IDbSession session, string catalog, string schema, string function, ProcedureParameterInfo[] functionParameters) {
            CacheStatement statement = this.functionParameterTable.k(catalog, schema, function);
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            if (functionParameters != null && functionParameters.Length > 0) {
                ResultMetadata metadata = this.functionParameterTable.u();
                if (session is IBatchRunner) {
                    Use param0 = new Use("p0", 11, (object)null);
                    Use param1 = new Use("p1", 11, (object)null);
                    Use param2 = new Use("p2", 16, (object)null);
                    Use param3 = new Use("p3", 16, (object)null);
                    Use param4 = new Use("p4", 16, (object)null);
                    Use param5 = new Use("p5", 16, (object)null);
                    Use param6 = new Use("p6", 16, (object)null);
                    Use param7 = new Use("p7", 11, (object)null);
                    Use param8 = new Use("p8", 11, (object)null);
                    Use param9 = new Use("p9", 11, (object)null);
                    Use param10 = new Use("p10", 11, (object)null);
                    Use param11 = new Use("p11", 11, (object)null);
                    Use param12 = new Use("p12", 3, (object)null);
                    Use param13 = new Use("p13", 3, (object)null);
                    Use param14 = new Use("p14", 16, (object)null);
                    Use param15 = new Use("p15", 16, (object)null);
                    Use param16 = new Use("p16", 16, (object)null);
                    Use param17 = new Use("p17", 6, (object)DecimalRange.t());
                    ParameterCollection parameters = new ParameterCollection(18);
                    parameters.Add(param0);
                    parameters.Add(param1);
                    parameters.Add(param2);
                    parameters.Add(param3);
                    parameters.Add(param4);
                    parameters.Add(param5);
                    parameters.Add(param6);
                    parameters.Add(param7);
                    parameters.Add(param8);
                    parameters.Add(param9);
                    parameters.Add(param10);
                    parameters.Add(param11);
                    parameters.Add(param12);
                    parameters.Add(param13);
                    parameters.Add(param14);
                    parameters.Add(param15);
                    parameters.Add(param16);
                    parameters.Add(param17);
                    IBatchRunner batch = (IBatchRunner) session;
                    ValueConverter converter = new ValueConverter();
                    for (int index = 0; index < functionParameters.Length; index++) {
                        ProcedureParameterInfo parameter = (ProcedureParameterInfo) functionParameters[index];
                        param0.Q((object)(1 + index));
                        param1.Q((object) parameter.j());
                        param2.Q((object) parameter.H());
                        param3.Q((object) parameter.k());
                        param4.Q((object) parameter.w());
                        param5.Q((object) parameter.N());
                        param6.Q((object) parameter.r());
                        param7.Q((object) parameter.i());
                        param8.Q((object) parameter.a());
                        param9.Q((object) parameter.e());
                        param10.Q((object) parameter.S());
                        param11.Q((object) parameter.l());
                        param12.Q((object) parameter.z());
                        param13.Q((object) parameter.Hj());
                        param14.Q((object) parameter.HH());
                        param15.Q((object) parameter.Hk());
                        param16.Q((object) converter.D((ProcedureParameterInfo) parameter));
                        batch.RunWith(null, (ResultMetadata) metadata, (ParameterCollection) parameters);
                    }
                    ;
                    try {
                        batch.GetResults();
                    } finally {
                        batch.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the FUNCTION/FUNCTIONPARAMETERS status for one function, or the null-keyed row
        /// when "FunctionParameters" is set.
        /// </summary>
        private void UpdateFunctionParameterStatus(IDbSession session, string catalog, string schema, string function, ProcedureParameterInfo[] functionParameters) {
            CacheStatement statement = null;
            string statusCatalog = this.N(catalog);
            string statusSchema = this.Q(schema);
            bool useGlobalStatus = ConfigReader.u(bxe, (string) "FunctionParameters");
            if (useGlobalStatus) {
                statement = this.statusTable.e((string) null, (string) null, (string) null, "FUNCTION", (string[]) new string[]{"FUNCTIONPARAMETERS"});
            } else {
                statement = this.statusTable.e((string) statusCatalog, (string) statusSchema, (string) function, "FUNCTION", (string[]) new string[]{"FUNCTIONPARAMETERS"});
            }
            try {
                statement.y(session);
            } finally {
                statement.p();
            }
            // As for procedure parameters, only an empty list writes a row, with "E"; a non-empty
            // list leaves no status row.
            if (functionParameters.Length == 0) {
                if (useGlobalStatus) {
                    statement = this.statusTable.G((string) null, (string) null, (string) null, "FUNCTION", (string) "FUNCTIONPARAMETERS", (string) "E");
                } else {
                    statement = this.statusTable.G((string) statusCatalog, (string) statusSchema, (string) function, "FUNCTION", (string) "FUNCTIONPARAMETERS", (string) "E");
                }
                try {
                    statement.y(session);
                } finally {
                    statement.p();
                }
            }
        }

        /// <summary>
        /// Static, so every instance of this class shares one SharedCacheHost. Instances are told
        /// apart only by the storageKey they pass to G and D.
        /// </summary>
        private static SharedCacheHost sharedCache = new SharedCacheHost();
    }
}
