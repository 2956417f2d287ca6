/*
 * Caches schema metadata (catalogs, schemas, tables, columns, procedures, procedure parameters and
 * indexes) in five database tables and answers lookups from them. The read overrides query cached
 * rows on a read session. When nothing comes back, they read a status row: "E" was written for a
 * list saved empty and "F" for one saved with rows. The write overrides run on a write session
 * between oo and ob: they delete the old rows of the scope, batch-insert the new ones, then
 * rewrite the status row, calling oD on failure. LoadMetadata sets connectionKey, whose entryCache
 * entry supplies the lock object that guards lazy session creation.
 */
namespace QueryEngine {
    /// <summary>
    /// Several override names differ from the data they carry, so go by the types. GetIndexList and
    /// SaveIndexes handle tables, GetKeyList and SaveKeys procedures, GetProcedureList and
    /// SaveProcedures columns, GetConstraintList and SaveConstraints procedure parameters, and
    /// GetViewList and SaveViews indexes; SaveColumns stores schemas. With poolingEnabled, every
    /// operation opens its own cache connection and closes it in the matching Release method.
    /// Without it, one read session and one write session are created once and shared by all calls
    /// on the instance.
    /// </summary>
    internal sealed class DbMetadataStorage : SchemaReaderBase2 {
        /// <summary>
        /// Wrappers for the five cache tables, built once in the constructor and never replaced.
        /// Every statement this class runs is produced by one of them, and the status table is
        /// shared by all kinds of metadata.
        /// </summary>
        private readonly DbMetadataStorage.StatusTable statusTable;
        private readonly DbMetadataStorage.ObjectTable objectTable;
        private readonly DbMetadataStorage.ColumnTable columnTable;
        private readonly DbMetadataStorage.ParameterTable parameterTable;
        /// <summary>
        /// IndexTable derives from ColumnTable, so index reads and deletes go through the inherited
        /// SelectColumns and SelectColumnFilter working on IndexTable's own templates.
        /// </summary>
        private readonly DbMetadataStorage.IndexTable indexTable;
        /// <summary>
        /// Catalog and schema read from the "cachecatalog" and "cacheschema" options; the
        /// constructor qualifies all five table names with them.
        /// </summary>
        private string            cacheCatalog;
        private string            cacheSchema;
        /// <summary>
        /// Shared read session, used only when pooling is off. It is created on first need under
        /// the ROOT lock and kept open for every later read.
        /// </summary>
        private DbSession readSession;
        /// <summary>
        /// Shared write session, with the same rules as readSession. It is made by
        /// OpenWriteSession, so it has already passed the ou().H check and had oN(false) applied.
        /// </summary>
        private DbSession         writeSession;
        /// <summary>
        /// Handle for connectionKey in the static entryCache. It is obtained on the first
        /// ReadProperty or ReadSetting call and then reused, so a later change of connectionKey
        /// does not refresh it.
        /// </summary>
        private CountedHandle     entryHandle;
        /// <summary>
        /// Set in LoadMetadata through KeyBuilder from BuildOAuthConnectionString. It is the key
        /// passed to entryCache.GetOrAdd and entryCache.Release.
        /// </summary>
        protected internal string connectionKey;
        /// <summary>
        /// Read from the "CacheDbHasPoolingEnabled" option, false when absent. It decides whether
        /// sessions are opened per call or shared.
        /// </summary>
        private bool poolingEnabled;

        /// <summary>
        /// Only reads options and builds the table wrappers; no connection is opened until a
        /// session is first requested.
        /// </summary>
        public DbMetadataStorage(ISessionContext context, string prefix) : base(context) {
            cacheCatalog = connection.GetOptionString("cachecatalog");
            cacheSchema = connection.GetOptionString("cacheschema");
            poolingEnabled = connection.GetBoolOption("CacheDbHasPoolingEnabled", false);
            // When StringUtil.wF(prefix) is false, a prefix of "app" gives "app_" and tables such
            // as "app_sys_metadata_status". When it is true, the names carry no prefix.
            string tablePrefix = StringUtil.wF(prefix) ? "" : prefix + "_";
            statusTable    = new DbMetadataStorage.StatusTable(new TableInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_status"));
            columnTable    = new DbMetadataStorage.ColumnTable(new TableInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_columns"));
            objectTable    = new DbMetadataStorage.ObjectTable(new TableInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_objects"));
            indexTable     = new DbMetadataStorage.IndexTable(new TableInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_indexes"));
            parameterTable = new DbMetadataStorage.ParameterTable(new TableInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_spparams"));
            // The session fields start null so that GetReadSession and GetWriteSession can create
            // them on first need.
            readSession    = null;
            writeSession   = null;
        }
        /// <summary>
        /// With pooling, each call opens a new cache connection, applies os and
        /// by(DatabaseMetaDataBase.X), and hands ownership to the caller, who must pass it to
        /// ReleaseReadSession. Without pooling, it returns the shared readSession, creating it
        /// once, and ReleaseReadSession then leaves it open.
        /// </summary>
        private DbSession GetReadSession() {
            DbSession pooled;
            bool skip = !poolingEnabled;
            if (!skip) {
                pooled = connection.CreateCacheConnection(true);
                pooled.os();
                pooled.by(DatabaseMetaDataBase.X);
                return pooled;
            }
            // Double-checked creation. This unlocked test skips the lock once the session exists.
            // The repeat test inside the lock stops two threads that both saw null from opening
            // two sessions.
            skip = !(readSession == null);
            if (!skip) {
                // The lock object is what ReadProperty("ROOT", ...) resolves through the
                // entryCache entry for connectionKey. This path therefore depends on LoadMetadata
                // having set connectionKey.
                object rootLock = this.ReadProperty("ROOT", null, null, null);
                bool locked = false;
                try {
                    // Monitor.Enter sets locked only after the lock is held, so the finally exits
                    // only a lock this call really took.
                    System.Threading.Monitor.Enter(rootLock, ref locked);
                    skip = !(readSession == null);
                    if (!skip) {
                        readSession = connection.CreateCacheConnection(true);
                        readSession.os();
                    }
                } finally {
                    skip = !locked;
                    if (!skip) {
                        System.Threading.Monitor.Exit(rootLock);
                    }
                }
            }
            // Returns the shared session. Callers still pair it with ReleaseReadSession, which
            // does nothing in this mode.
            return readSession;
        }
        /// <summary>
        /// Calls oh only in pooled mode, where GetReadSession opened a connection just for this
        /// caller. The shared session must survive for later reads, so it is left alone.
        /// </summary>
        private void ReleaseReadSession(DbSession target) {
            bool skip = !poolingEnabled;
            if (!skip) {
                target.oh();
            }
        }
        /// <summary>
        /// Same shape as GetReadSession. Pooled mode returns a fresh OpenWriteSession result for
        /// each call; otherwise one writeSession is created under the ROOT lock and reused.
        /// </summary>
        private DbSession GetWriteSession() {
            bool skip = !poolingEnabled;
            if (!skip) {
                return OpenWriteSession();
            }
            skip = !(writeSession == null);
            if (!skip) {
                // The lock object comes from the same ReadProperty("ROOT", ...) call that
                // GetReadSession uses.
                object rootLock = this.ReadProperty("ROOT", null, null, null);
                bool locked = false;
                try {
                    System.Threading.Monitor.Enter(rootLock, ref locked);
                    skip = !(writeSession == null);
                    if (!skip) {
                        writeSession = OpenWriteSession();
                    }
                } finally {
                    skip = !locked;
                    if (!skip) {
                        System.Threading.Monitor.Exit(rootLock);
                    }
                }
            }
            return writeSession;
        }
        /// <summary>
        /// Opens a cache connection for writing and checks it before returning it. failed stays
        /// true until every step has passed, so if any step throws after the connection exists, the
        /// finally calls oh on it. On success the caller owns the connection.
        /// </summary>
        private DbSession OpenWriteSession() {
            DbSession writer = null;
            bool failed      = true;
            try {
                try {
                    writer = connection.CreateCacheConnection(true);
                    writer.os();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while connect to the write realDb: " + StringUtil.jE(ex), ex);
                }
                // When writer.ou().H is false, the message is logged at level 1 if a session
                // exists, and a CdcException is thrown. The finally then calls oh because failed
                // is still true.
                if (!writer.ou().H) {
                    string message = "The realDB doesn't support transaction! The metadata cache failed!";
                    if (session != null) { 
                        session.yZ(1, "DbMetadataStorage", message);
                    }
                    throw new CdcException("DbMetadataStorage", message);
                }
                try {
                    // oN(false) must succeed before the connection is handed out. The Save methods
                    // bracket their writes with oo, ob and oD themselves.
                    writer.oN(false);
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + StringUtil.jE(ex), ex);
                }
                failed = false;
                return writer;
            } finally {
                if (failed && writer != null) {
                    writer.oh();
                }
            }
        }
        /// <summary>
        /// Mirror of ReleaseReadSession for writers: oh in pooled mode, nothing otherwise.
        /// </summary>
        private void ReleaseWriteSession(DbSession target) {
            bool skip = !poolingEnabled;
            if (!skip) {
                target.oh();
            }
        }
        /// <summary>
        /// Runs the base load, sets connectionKey, then makes sure every cache table exists. The
        /// key must be set before GetReadSession, because in non-pooled mode that method takes its
        /// lock from ReadProperty, which looks up entryCache by connectionKey. The table check runs
        /// while this instance is locked, so concurrent LoadMetadata calls on one object take
        /// turns.
        /// </summary>
        public override void LoadMetadata() {
            base.LoadMetadata();
            KeyBuilder keyBuilder = new KeyBuilder();
            // The only input to KeyBuilder here is the string returned by
            // BuildOAuthConnectionString.
            keyBuilder.H(((DataConnection)connection).BuildOAuthConnectionString());
            connectionKey = keyBuilder.U();
            DbSession reader;
            bool locked = false;
            DbMetadataStorage self = null;
            try {
                // The lock on this instance is separate from the ROOT lock, which GetReadSession
                // may take while this one is held.
                System.Threading.Monitor.Enter(self = this, ref locked);
                reader = GetReadSession();
                try {
                    IExecutionSource source = reader;
                    // Order matters for creation: missing tables are created in this order, status
                    // table first, inside one transaction.
                    DbMetadataStorage.CacheTableBase[] tables = new DbMetadataStorage.CacheTableBase[] { statusTable, objectTable, columnTable, parameterTable, indexTable };
                    EnsureCacheTables(source, tables);
                } finally {
                    // The read session is released before the instance lock, which the outer
                    // finally drops last.
                    ReleaseReadSession(reader);
                }
            } finally {
                bool skip = !locked;
                if (!skip) {
                    System.Threading.Monitor.Exit(self);
                }
            }
        }
        /// <summary>
        /// Pooled mode has nothing shared to close, so it returns at once and leaves the entryCache
        /// entry alone. Otherwise, each shared session that exists gets oh under the ROOT lock. The
        /// entry for connectionKey is then passed to entryCache.Release.
        /// </summary>
        public override void LoadCatalogs() {
            bool skip = !poolingEnabled;
            if (!skip) {
                return;
            }
            skip = readSession == null;
            if (!skip) {
                // Each session has its own lock block. An exception from the first oh therefore
                // propagates past the second block and the Release call.
                object rootLock = this.ReadProperty("ROOT", null, null, null);
                bool locked = false;
                try {
                    System.Threading.Monitor.Enter(rootLock, ref locked);
                    readSession.oh();
                } finally {
                    skip = !locked;
                    if (!skip) {
                        System.Threading.Monitor.Exit(rootLock);
                    }
                }
            }
            skip = writeSession == null;
            if (!skip) {
                object rootLock = this.ReadProperty("ROOT", null, null, null);
                bool locked = false;
                try {
                    System.Threading.Monitor.Enter(rootLock, ref locked);
                    writeSession.oh();
                } finally {
                    skip = !locked;
                    if (!skip) {
                        System.Threading.Monitor.Exit(rootLock);
                    }
                }
            }
            // Reached only on the non-pooled path, and only after both oh calls returned.
            entryCache.Release(connectionKey);
        }
        /// <summary>
        /// Invalidates cached data in one write transaction. objectType "ROOT" empties all five
        /// tables, status rows included. "TABLE" needs a subType: "*" clears the columns and
        /// indexes of the named table, "INDEXES" only its indexes, and "COLUMNS" only its columns.
        /// Other subTypes and other objectTypes change nothing but still reach ob.
        /// </summary>
        public override void LoadObjects(string catalog, string schema, string table, string objectType, string subType) {
            DbSession writer = GetWriteSession();
            try {
                DbMetadataStorage.CacheCommand command;
                bool skip;
                try {
                    try {
                        // A failure in oo is wrapped in CdcException outside the inner try, so it
                        // bypasses the oD catch below. The outer finally still releases the
                        // writer.
                        writer.oo();
                    } catch (System.Exception ex) {
                        throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                    }
                    // "ROOT" is checked first, so the catalog, schema and table arguments are
                    // ignored in that branch.
                    skip = !objectType.Equals("ROOT");
                    if (!skip) {
                        // Each CreateDeleteCommand wraps the table's unfiltered delete template,
                        // so these five deletes remove every row. Release runs in each finally
                        // even if Execute throws.
                        command = statusTable.CreateDeleteCommand();
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                        command = objectTable.CreateDeleteCommand();
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                        command = columnTable.CreateDeleteCommand();
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                        command = indexTable.CreateDeleteCommand();
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                        command = parameterTable.CreateDeleteCommand();
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                    } else {
                        skip = !objectType.Equals("TABLE");
                        if (!skip) {
                            if (subType == null) {
                                // The exception made by ErrorFactory2.g is thrown inside the
                                // transaction. The catch below logs it, calls oD and rethrows it.
                                throw ErrorFactory2.g("DbMetadataStorage", "Not Support.", new object[0]);
                            }
                            skip = !subType.Equals("*");
                            if (!skip) {
                                // Null arrays make WriteColumns and WriteIndexes delete the
                                // table's rows and their COLUMNS or INDEX status rows, without
                                // inserting rows or an "E" status.
                                WriteColumns(writer, catalog, schema, table, null);
                                WriteIndexes(writer, catalog, schema, table, null);
                            } else {
                                skip = !subType.Equals("INDEXES");
                                if (!skip) {
                                    WriteIndexes(writer, catalog, schema, table, null);
                                } else {
                                    skip = !subType.Equals("COLUMNS");
                                    if (!skip) {
                                        WriteColumns(writer, catalog, schema, table, null);
                                    }
                                }
                            }
                        }
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    // Any failure is logged at level 1, then oD is tried. A failure of oD is
                    // logged with the original exception's text and swallowed. throw then rethrows
                    // the original exception with its stack.
                    skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                // In pooled mode this closes the writer whether the work reached ob or failed.
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Goes through the "ROOT" branch of LoadObjects, deleting every cached row and every
        /// status row in one transaction. The "*" subType has no effect in that branch.
        /// </summary>
        public override void Flush() {
            LoadObjects(null, null, null, "ROOT", "*");
        }
        /// <summary>
        /// Returns cached catalogs when any rows exist. Otherwise it reads the ROOT/CATALOG status:
        /// through ReadGlobalStatus when DbUtilities.ContainsValue(connection, "Catalogs") is true,
        /// and through ReadStatus with all names null otherwise. For catalogs both build the same
        /// select. When StringUtil.Ay("E", status) holds, an empty array is returned; in every
        /// other case, including no status row, null is returned.
        /// </summary>
        public override DataTypeEntry[] GetCatalogs() {
            DbSession reader    = GetReadSession();
            try {
                DataTypeEntry[] catalogs;
                // SelectAllObjects selects only rows whose ObjectType is "CATALOG", ordered by
                // Index.
                DbMetadataStorage.CacheCommand command = objectTable.SelectAllObjects();
                try {
                    DataReader rows = command.Execute(reader);
                    // Rows are read inside the try because Release in the finally closes the
                    // reader. If the first row is past the expiry, ReadCatalogs throws
                    // MetadataException, which propagates after the read session is released.
                    catalogs = objectTable.ReadCatalogs(rows);
                } finally {
                    command.Release();
                }
                // A null or empty result is not final. It can mean nothing was cached or that an
                // empty list was cached, and only the status row tells the two apart.
                bool skip = catalogs == null || !(catalogs.Length > 0);
                if (!skip) {
                    return catalogs;
                }
                skip = !DbUtilities.ContainsValue(connection, "Catalogs");
                string status;
                if (!skip) {
                    status = ReadGlobalStatus(reader, "Catalogs", null, null);
                } else {
                    status = ReadStatus(reader, null, null, null, "ROOT", "CATALOG");
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new DataTypeEntry[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Same steps as GetCatalogs, for the schemas of one catalog. SelectCatalogs adds a
        /// CatalogName filter only for a non-null catalog, so null returns every cached schema. The
        /// non-shared status is the CATALOG/SCHEMA row for that catalog.
        /// </summary>
        public override IIndexInfo[] GetSchemas(string catalog) {
            DbSession reader    = GetReadSession();
            try {
                IIndexInfo[] schemas;
                DbMetadataStorage.CacheCommand command = objectTable.SelectCatalogs(catalog);
                try {
                    DataReader rows = command.Execute(reader);
                    schemas = objectTable.ReadSchemas(rows);
                } finally {
                    command.Release();
                }
                bool skip = schemas == null || !(schemas.Length > 0);
                if (!skip) {
                    return schemas;
                }
                skip = !DbUtilities.ContainsValue(connection, "Schemas");
                string status;
                if (!skip) {
                    status = ReadGlobalStatus(reader, "Schemas", null, null);
                } else {
                    // CreateSelectCommand matches a Catalog equal to catalog or one tested by IS,
                    // so a row saved with no catalog also answers here.
                    status = ReadStatus(reader, catalog, null, null, "CATALOG", "SCHEMA");
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new IIndexInfo[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Looks up cached tables after ResolveCatalog and ResolveSchema. The status rows of all
        /// requested types are merged first, and a type with no row makes the whole status null.
        /// With a null status it queries only when table is given, returning null for no rows. With
        /// "F" it queries and returns what is found, even an empty array. "E" gives an empty array;
        /// anything else gives null.
        /// </summary>
        public override ITableEntry[] GetIndexList(string catalog, string schema, string table, string[] tableTypes) {
            DbSession reader    = GetReadSession();
            try {
                catalog = ResolveCatalog(catalog);
                schema = ResolveSchema(schema);
                bool skip = tableTypes == null;
                if (!skip) {
                } else {
                    // A null tableTypes becomes every entry of tableNames, so the status check
                    // covers all known types.
                    tableTypes = tableNames.ToArray();
                }
                string status = null;
                // Example: for types TABLE and VIEW whose rows are "E" and "F", MergeStatus(null,
                // "E") gives "E" and MergeStatus("E", "F") gives "F". One filled type makes the
                // merged status "F".
                for (int index = 0; index < tableTypes.Length; index++) {
                    string typeStatus = ReadStatus(reader, catalog, schema, null, "SCHEMA", tableTypes[index]);
                    if (typeStatus == null) {
                        status = null;
                        break;
                    }
                    status = MergeStatus(status, typeStatus);
                }
                skip = !(status == null);
                if (!skip) {
                    // With no status and no name, nothing is queried. With a name, the object rows
                    // are still searched, since Write can cache a single table without any status
                    // row.
                    skip = !(table == null);
                    if (!skip) {
                        return null;
                    }
                    // SelectTables binds catalog, schema, name and types as named parameters,
                    // adding each filter only when the value is given.
                    DbMetadataStorage.CacheCommand command = objectTable.SelectTables(catalog, schema, table, tableTypes);
                    try {
                        DataReader rows = command.Execute(reader);
                        ITableEntry[] tables = objectTable.ReadTables(rows);
                        skip = tables == null || !(tables.Length > 0);
                        if (!skip) {
                            return tables;
                        }
                        return null;
                    } finally {
                        command.Release();
                    }
                }
                // "F" returns the query result as is, so an empty array can come back here, unlike
                // the no-status path above, which turns it into null.
                skip = !StringUtil.Ay("F", status);
                if (!skip) {
                    DbMetadataStorage.CacheCommand command = objectTable.SelectTables(catalog, schema, table, tableTypes);
                    try {
                        DataReader rows = command.Execute(reader);
                        return objectTable.ReadTables(rows);
                    } finally {
                        command.Release();
                    }
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new ITableEntry[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Procedure lookup by catalog, schema and name, each filter added only when non-null. The
        /// status fallback is the shared "Procedures" row or the SCHEMA/PROCEDURE row of the
        /// schema; neither depends on name.
        /// </summary>
        public override IProcedureInfo[] GetKeyList(string catalog, string schema, string name) {
            DbSession reader    = GetReadSession();
            try {
                IProcedureInfo[] procedures;
                catalog = ResolveCatalog(catalog);
                schema = ResolveSchema(schema);
                // SelectProcedures embeds the values as literals and passes no parameters.
                DbMetadataStorage.CacheCommand command = objectTable.SelectProcedures(catalog, schema, name);
                try {
                    DataReader rows = command.Execute(reader);
                    procedures = objectTable.ReadProcedures(rows);
                } finally {
                    command.Release();
                }
                bool skip = procedures == null || !(procedures.Length > 0);
                if (!skip) {
                    return procedures;
                }
                skip = !DbUtilities.ContainsValue(connection, "Procedures");
                string status;
                if (!skip) {
                    status = ReadGlobalStatus(reader, "Procedures", null, null);
                } else {
                    status = ReadStatus(reader, catalog, schema, null, "SCHEMA", "PROCEDURE");
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new IProcedureInfo[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Column lookup for one table. An empty result falls back to the shared "Columns" row or
        /// the table's TABLE/COLUMNS row. "F" returns the array just read, which is empty at that
        /// point; "E" returns a new empty array; anything else returns null.
        /// </summary>
        public override IColumnInfo[] GetProcedureList(string catalog, string schema, string table) {
            DbSession reader    = GetReadSession();
            try {
                IColumnInfo[] columns;
                catalog = ResolveCatalog(catalog);
                schema = ResolveSchema(schema);
                DbMetadataStorage.CacheCommand command = columnTable.SelectColumns(catalog, schema, table);
                try {
                    DataReader rows = command.Execute(reader);
                    columns = columnTable.ReadColumns(rows);
                } finally {
                    command.Release();
                }
                bool skip = columns == null || !(columns.Length > 0);
                if (!skip) {
                    return columns;
                }
                // The "Columns" key chosen here must agree with the one WriteColumns checks when
                // it writes status rows. Otherwise reads and writes would look at different rows.
                skip = !DbUtilities.ContainsValue(connection, "Columns");
                string status;
                if (!skip) {
                    status = ReadGlobalStatus(reader, "Columns", null, null);
                } else {
                    status = ReadStatus(reader, catalog, schema, table, "TABLE", "COLUMNS");
                }
                skip = !StringUtil.Ay("F", status);
                if (!skip) {
                    return columns;
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new IColumnInfo[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Procedure parameters: the fallback status is read from the shared "SPParameters" row or
        /// from the per-procedure PROCEDUREPARAMETERS row.
        /// </summary>
        public override IProcedureParameter[] GetConstraintList(string catalog, string schema, string procedure) {
            // Parameter lookup. Each of catalog, schema and procedure narrows the select only when
            // non-null, and BuildParameterList keeps just the values whose names the WHERE clause
            // references.
            DbSession reader    = GetReadSession();
            try {
                IProcedureParameter[] parameters;
                catalog = ResolveCatalog(catalog);
                schema = ResolveSchema(schema);
                DbMetadataStorage.CacheCommand command = parameterTable.SelectParameters(catalog, schema, procedure);
                try {
                    DataReader rows = command.Execute(reader);
                    parameters = parameterTable.ReadProcedureParameters(rows);
                } finally {
                    command.Release();
                }
                bool skip = parameters == null || !(parameters.Length > 0);
                if (!skip) {
                    return parameters;
                }
                // The "SPParameters" key must match the one SaveConstraints checks, or reads and
                // writes would use different status rows.
                skip = !DbUtilities.ContainsValue(connection, "SPParameters");
                string status;
                if (!skip) {
                    status = ReadGlobalStatus(reader, "SPParameters", null, null);
                } else {
                    status = ReadStatus(reader, catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new IProcedureParameter[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Index lookup through the index table. The fallback status is per table
        /// ("TABLE"/"INDEX") unless shared.
        /// </summary>
        public override IIndexEntry[] GetViewList(string catalog, string schema, string table) {
            DbSession reader    = GetReadSession();
            try {
                IIndexEntry[] indexes;
                catalog = ResolveCatalog(catalog);
                schema = ResolveSchema(schema);
                // indexTable.SelectColumns is the ColumnTable method inherited by IndexTable. It
                // filters the index table on CatalogName, SchemaName and TableName, each only when
                // given.
                DbMetadataStorage.CacheCommand command = indexTable.SelectColumns(catalog, schema, table);
                try {
                    DataReader rows = command.Execute(reader);
                    indexes = indexTable.ReadIndexes(rows);
                } finally {
                    command.Release();
                }
                bool skip = indexes == null || !(indexes.Length > 0);
                if (!skip) {
                    return indexes;
                }
                skip = !DbUtilities.ContainsValue(connection, "Indexes");
                string status;
                if (!skip) {
                    status = ReadGlobalStatus(reader, "Indexes", null, null);
                } else {
                    status = ReadStatus(reader, catalog, schema, table, "TABLE", "INDEX");
                }
                skip = !StringUtil.Ay("E", status);
                if (!skip) {
                    return new IIndexEntry[0];
                }
                return null;
            } finally {
                ReleaseReadSession(reader);
            }
        }
        /// <summary>
        /// Sequences are not cached. This method and GetSequenceValueList return new empty arrays,
        /// and the matching Save methods have empty bodies.
        /// </summary>
        public override ColumnRef[] GetSequenceList(string catalog, string schema, string name) {
            ColumnRef[] result = new ColumnRef[0];
            return result;
        }
        public override IForeignKeyInfo[] GetSequenceValueList(string catalog, string schema, string name, int count) {
            IForeignKeyInfo[] result = new IForeignKeyInfo[0];
            return result;
        }
        /// <summary>
        /// Replaces the cached catalog list in one transaction. It tries a yN lock on the status
        /// and object tables, deletes all CATALOG rows, and batch-inserts the new list. It then
        /// replaces the ROOT/CATALOG status with "E" for a null or empty list and "F" otherwise. A
        /// failure anywhere after oo is logged, followed by oD, and rethrown.
        /// </summary>
        public override void SaveCatalogs(DataTypeEntry[] catalogs) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                bool skip;
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    lockedTables.Add(objectTable.GetTableId());
                    // An exception from yN is swallowed, and the save goes on without it inside
                    // the same transaction.
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    // CatalogInsertTemplate wraps catalogDelete, so this removes every CATALOG row
                    // before the inserts.
                    DbMetadataStorage.CacheCommand command = objectTable.CatalogInsertTemplate();
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    skip = catalogs == null || !(catalogs.Length > 0);
                    if (!skip) {
                        CommandParameter insert = objectTable.CatalogInsertCommand();
                        // Rows are inserted only when the writer implements IBatchExecutor. The
                        // parameter objects are made once and rebound with B for each row before
                        // lw is called.
                        skip = !(writer is IBatchExecutor);
                        if (!skip) {
                            IParameterItem indexParam = new IParameterItem("p0", 11, null);
                            IParameterItem nameParam = new IParameterItem("p1", 16, null);
                            IParameterItem extraParam = new IParameterItem("p2", 16, null);
                            // The time value is captured once here and never rebound in the loop,
                            // so every row of the batch gets the same CreateTime.
                            IParameterItem timeParam = new IParameterItem("p3", 6, TimeValueBox.M());
                            ExecutionContext values = new ExecutionContext(4);
                            values.Add(indexParam);
                            values.Add(nameParam);
                            values.Add(extraParam);
                            values.Add(timeParam);
                            IBatchExecutor batch = (IBatchExecutor) writer;
                            QueryTextParser serializer = new QueryTextParser();
                            // Index is 1-based, so three catalogs get 1, 2 and 3. ReadCatalogs
                            // sees them in that order because catalogSelect sorts by Index.
                            for (int index = 0; index < catalogs.Length; index++) {
                                indexParam.B(1 + index);
                                nameParam.B(catalogs[index].F());
                                // ExtraInfo keeps the whole entry as ToJson output; ReadCatalogs
                                // passes it to ParseConnectionString.
                                extraParam.B(serializer.ToJson(catalogs[index]));
                                batch.lw(null, insert, values);
                            }
                            // oK sits in the finally, so it runs even when oc throws.
                            try {
                                batch.oc();
                            } finally {
                                batch.oK();
                            }
                        }
                    }
                    ItemList<string> subTypes = new ItemList<string>();
                    subTypes.Add("CATALOG");
                    // The old status row is removed before the new one is inserted, so there is at
                    // most one status row for ROOT/CATALOG.
                    command = statusTable.CreateRemoveCommand(null, null, null, "ROOT", subTypes);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    // A null or empty list records "E"; any non-empty list, such as three
                    // catalogs, records "F".
                    string status = (catalogs == null || catalogs.Length <= 0) ? "E" : "F";
                    command = statusTable.CreateInsertCommand(null, null, null, "ROOT", "CATALOG", status);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    // Any exception from ov is swallowed, so the save still reaches ob.
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Replaces the cached schemas of one catalog, in the same steps as SaveCatalogs. SCHEMA
        /// rows are deleted, narrowed to CatalogName when catalog is non-null. The new schemas are
        /// then batch-inserted with 1-based Index, and the CATALOG/SCHEMA status is rewritten.
        /// </summary>
        public override void SaveColumns(string catalog, IIndexInfo[] schemas) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                bool skip;
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    lockedTables.Add(objectTable.GetTableId());
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    // SelectSchemaObjects builds a delete, not a select.
                    DbMetadataStorage.CacheCommand command = objectTable.SelectSchemaObjects(catalog);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    skip = schemas == null || !(schemas.Length > 0);
                    if (!skip) {
                        CommandParameter insert = objectTable.SchemaInsertCommand();
                        skip = !(writer is IBatchExecutor);
                        if (!skip) {
                            IParameterItem indexParam = new IParameterItem("p0", 11, null);
                            IParameterItem catalogParam = new IParameterItem("p1", 16, null);
                            IParameterItem nameParam = new IParameterItem("p2", 16, null);
                            IParameterItem extraParam = new IParameterItem("p3", 16, null);
                            IParameterItem timeParam = new IParameterItem("p4", 6, TimeValueBox.M());
                            ExecutionContext values = new ExecutionContext(5);
                            values.Add(indexParam);
                            values.Add(catalogParam);
                            values.Add(nameParam);
                            values.Add(extraParam);
                            values.Add(timeParam);
                            IBatchExecutor batch = (IBatchExecutor) writer;
                            QueryTextParser serializer = new QueryTextParser();
                            for (int index = 0; index < schemas.Length; index++) {
                                indexParam.B(1 + index);
                                catalogParam.B(schemas[index].R());
                                nameParam.B(schemas[index].p());
                                extraParam.B(serializer.ToJson(schemas[index]));
                                batch.lw(null, insert, values);
                            }
                            try {
                                batch.oc();
                            } finally {
                                batch.oK();
                            }
                        }
                    }
                    string statusCatalog;
                    // When DbUtilities.ContainsValue(connection, "Schemas") is true, the status
                    // row is written with no catalog, which is the row GetSchemas reads in that
                    // case. Otherwise the row carries the resolved catalog.
                    skip = !DbUtilities.ContainsValue(connection, "Schemas");
                    if (!skip) {
                        statusCatalog = null;
                    } else {
                        statusCatalog = ResolveCatalog(catalog);
                    }
                    ItemList<string> subTypes = new ItemList<string>();
                    subTypes.Add("SCHEMA");
                    command = statusTable.CreateRemoveCommand(statusCatalog, null, null, "CATALOG", subTypes);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    // Null or empty gives "E", and any saved schema gives "F".
                    string status = (schemas != null && schemas.Length > 0) ? "F" : "E";
                    command = statusTable.CreateInsertCommand(statusCatalog, null, null, "CATALOG", "SCHEMA", status);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Replaces cached tables for a scope. Old TABLE rows are deleted by type, catalog, schema
        /// and name, each filter used only when given. New rows go through the bulk builder from
        /// writer.bE when it returns one, otherwise through an IBatchExecutor batch. Status rows
        /// are rewritten only when table is null, with one SCHEMA row per table type.
        /// </summary>
        public override void SaveIndexes(string catalog, string schema, string table, string[] tableTypes, ITableEntry[] tables) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                bool skip;
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    lockedTables.Add(objectTable.GetTableId());
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    // SelectTableObjects is a delete. With types null or empty it adds no Type
                    // filter, so every TABLE row in the catalog, schema and name scope is removed.
                    DbMetadataStorage.CacheCommand command = objectTable.SelectTableObjects(catalog, schema, table, tableTypes);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    skip = tables == null || !(tables.Length > 0);
                    if (!skip) {
                        // The two SyncOptions fields are passed to bE as set here. When bE returns
                        // null, the batch path below is used instead.
                        SyncOptions options = new SyncOptions();
                        options.i = 4000;
                        options.r = 1800;
                        DbCommandBuilder builder = writer.bE(options);
                        skip = builder == null;
                        if (!skip) {
                            try {
                                // The builder receives writer.ow(), the object table's TableInfo
                                // and the DataTable from BuildTablesTable. DJ runs in the finally
                                // even if one of these calls throws.
                                builder.Dh(writer.ow());
                                builder.Dt(objectTable.GetTableId());
                                builder.Db(objectTable.BuildTablesTable(tables));
                            } finally {
                                builder.DJ();
                            }
                        } else {
                            // The batch path binds ten parameters to @p0 through @p9 of
                            // tableInsert. ObjectType, Version and Edition are literals in the
                            // template.
                            CommandParameter insert = objectTable.TableInsertCommand();
                            skip = !(writer is IBatchExecutor);
                            if (!skip) {
                                IParameterItem indexParam = new IParameterItem("p0", 11, null);
                                IParameterItem catalogParam = new IParameterItem("p1", 16, null);
                                IParameterItem schemaParam = new IParameterItem("p2", 16, null);
                                IParameterItem nameParam = new IParameterItem("p3", 16, null);
                                IParameterItem typeParam = new IParameterItem("p4", 16, null);
                                IParameterItem propertiesParam = new IParameterItem("p5", 16, null);
                                IParameterItem remarkParam = new IParameterItem("p6", 16, null);
                                IParameterItem hiddenParam = new IParameterItem("p7", 3, null);
                                IParameterItem extraParam = new IParameterItem("p8", 16, null);
                                IParameterItem timeParam = new IParameterItem("p9", 6, TimeValueBox.M());
                                ExecutionContext values = new ExecutionContext(10);
                                values.Add(indexParam);
                                values.Add(catalogParam);
                                values.Add(schemaParam);
                                values.Add(nameParam);
                                values.Add(typeParam);
                                values.Add(propertiesParam);
                                values.Add(remarkParam);
                                values.Add(hiddenParam);
                                values.Add(extraParam);
                                values.Add(timeParam);
                                IBatchExecutor batch = (IBatchExecutor) writer;
                                QueryTextParser serializer = new QueryTextParser();
                                for (int index = 0; index < tables.Length; index++) {
                                    indexParam.B(1 + index);
                                    catalogParam.B(tables[index].M());
                                    schemaParam.B(tables[index].V());
                                    nameParam.B(tables[index].W());
                                    typeParam.B(tables[index].B());
                                    propertiesParam.B(tables[index].n());
                                    remarkParam.B(tables[index].S());
                                    hiddenParam.B(tables[index].U());
                                    extraParam.B(serializer.ToJson(tables[index]));
                                    batch.lw(null, insert, values);
                                }
                                skip = tables.Length <= 0;
                                if (!skip) {
                                    try {
                                        batch.oc();
                                    } finally {
                                        batch.oK();
                                    }
                                }
                            }
                        }
                    }
                    // A call for one named table writes no status rows. Only a call with table
                    // null rewrites them, across every table type of the resolved catalog and
                    // schema.
                    skip = !(table == null);
                    if (!skip) {
                        string resolvedCatalog = ResolveCatalog(catalog);
                        string resolvedSchema = ResolveSchema(schema);
                        skip = tableTypes == null;
                        if (!skip) {
                        } else {
                            // A null tableTypes uses every entry of tableNames, the same default
                            // GetIndexList applies when reading.
                            tableTypes = tableNames.ToArray();
                        }
                        ItemList<string> subTypes = new ItemList<string>();
                        for (int index = 0; index < tableTypes.Length; index++) {
                            subTypes.Add(tableTypes[index]);
                        }
                        command = statusTable.CreateRemoveCommand(resolvedCatalog, resolvedSchema, null, "SCHEMA", subTypes);
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                        // Null tables removes the status rows without adding new ones. Otherwise
                        // every type gets the same value: for types TABLE and VIEW with two tables
                        // saved, both rows become "F", even when all tables have one type.
                        skip = tables == null;
                        if (!skip) {
                            string status = (tables.Length > 0) ? "F" : "E";
                            for (int index = 0; index < tableTypes.Length; index++) {
                                command = statusTable.CreateInsertCommand(resolvedCatalog, resolvedSchema, null, "SCHEMA", tableTypes[index], status);
                                try {
                                    command.Execute(writer);
                                } finally {
                                    command.Release();
                                }
                            }
                        }
                    }
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Replaces cached procedures for the catalog, schema and name scope.
        /// SelectProcedureObjects deletes the matching PROCEDURE rows, and the new list is
        /// batch-inserted with 1-based Index. The SCHEMA/PROCEDURE status is rewritten only when
        /// name is null.
        /// </summary>
        public override void SaveKeys(string catalog, string schema, string name, IProcedureInfo[] procedures) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                bool skip;
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    lockedTables.Add(objectTable.GetTableId());
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    DbMetadataStorage.CacheCommand command = objectTable.SelectProcedureObjects(catalog, schema, name);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    skip = procedures == null || !(procedures.Length > 0);
                    if (!skip) {
                        CommandParameter insert = objectTable.ProcedureInsertCommand();
                        skip = !(writer is IBatchExecutor);
                        if (!skip) {
                            IParameterItem indexParam = new IParameterItem("p0", 11, null);
                            IParameterItem catalogParam = new IParameterItem("p1", 16, null);
                            IParameterItem schemaParam = new IParameterItem("p2", 16, null);
                            IParameterItem nameParam = new IParameterItem("p3", 16, null);
                            IParameterItem typeParam = new IParameterItem("p4", 16, null);
                            IParameterItem descriptionParam = new IParameterItem("p5", 16, null);
                            IParameterItem extraParam = new IParameterItem("p6", 16, null);
                            IParameterItem timeParam = new IParameterItem("p7", 6, TimeValueBox.M());
                            ExecutionContext values = new ExecutionContext(10);
                            values.Add(indexParam);
                            values.Add(catalogParam);
                            values.Add(schemaParam);
                            values.Add(nameParam);
                            values.Add(typeParam);
                            values.Add(descriptionParam);
                            values.Add(extraParam);
                            values.Add(timeParam);
                            IBatchExecutor batch = (IBatchExecutor) writer;
                            QueryTextParser serializer = new QueryTextParser();
                            for (int index = 0; index < procedures.Length; index++) {
                                indexParam.B(1 + index);
                                catalogParam.B(procedures[index].Q());
                                schemaParam.B(procedures[index].A());
                                nameParam.B(procedures[index].e());
                                typeParam.B(procedures[index].j());
                                descriptionParam.B(procedures[index].B());
                                extraParam.B(serializer.ToJson(procedures[index]));
                                batch.lw(null, insert, values);
                            }
                            try {
                                batch.oc();
                            } finally {
                                batch.oK();
                            }
                        }
                    }
                    skip = !(name == null);
                    if (!skip) {
                        // With the shared "Procedures" key the status row has no catalog or
                        // schema; otherwise it carries the resolved ones. This matches what
                        // GetKeyList reads.
                        bool sharedStatus = DbUtilities.ContainsValue(connection, "Procedures");
                        string statusCatalog;
                        string statusSchema;
                        skip = !sharedStatus;
                        if (!skip) {
                            statusCatalog = null;
                            statusSchema = null;
                        } else {
                            statusCatalog = ResolveCatalog(catalog);
                            statusSchema = ResolveSchema(schema);
                        }
                        ItemList<string> subTypes = new ItemList<string>();
                        subTypes.Add("PROCEDURE");
                        command = statusTable.CreateRemoveCommand(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                        // Null or empty gives "E", and any saved procedure gives "F".
                        string status = (procedures != null && procedures.Length > 0) ? "F" : "E";
                        command = statusTable.CreateInsertCommand(statusCatalog, statusSchema, null, "SCHEMA", "PROCEDURE", status);
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                    }
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Stores one table's columns. It tries yN on the status and column tables. WriteColumns
        /// then deletes the old rows, inserts the new ones and rewrites the COLUMNS status, all
        /// inside this transaction.
        /// </summary>
        public override void SaveProcedures(string catalog, string schema, string table, IColumnInfo[] columns) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    lockedTables.Add(columnTable.GetTableId());
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    // columns may be null; WriteColumns then deletes without inserting.
                    WriteColumns(writer, catalog, schema, table, columns);
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    bool skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert ColumnInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Replaces the cached parameters of one procedure scope. It deletes the matching rows and
        /// batch-inserts the new list with 1-based Index. It then deletes the
        /// PROCEDURE/PROCEDUREPARAMETERS status and writes "E" only for an empty list.
        /// </summary>
        public override void SaveConstraints(string catalog, string schema, string procedure, IProcedureParameter[] procedureParameters) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                bool skip;
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    // ParameterTable declares its own GetTableId returning a CommandParameter,
                    // which hides the base method. The cast selects the base version, which
                    // returns the TableInfo that yN takes.
                    lockedTables.Add(((DbMetadataStorage.CacheTableBase) parameterTable).GetTableId());
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    // SelectParameterFilter is a delete narrowed by each non-null of catalog,
                    // schema and procedure.
                    DbMetadataStorage.CacheCommand command = parameterTable.SelectParameterFilter(catalog, schema, procedure);
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    skip = procedureParameters == null || !(procedureParameters.Length > 0);
                    if (!skip) {
                        // Here GetTableId is ParameterTable's own method, returning
                        // parameterInsert wrapped in a CommandParameter.
                        CommandParameter insert = parameterTable.GetTableId();
                        skip = !(writer is IBatchExecutor);
                        if (!skip) {
                            IParameterItem indexParam = new IParameterItem("p0", 11, null);
                            IParameterItem ordinalParam = new IParameterItem("p1", 11, null);
                            IParameterItem idParam = new IParameterItem("p2", 16, null);
                            IParameterItem catalogParam = new IParameterItem("p3", 16, null);
                            IParameterItem schemaParam = new IParameterItem("p4", 16, null);
                            IParameterItem procedureParam = new IParameterItem("p5", 16, null);
                            IParameterItem nameParam = new IParameterItem("p6", 16, null);
                            IParameterItem paramTypeParam = new IParameterItem("p7", 11, null);
                            IParameterItem dataTypeParam = new IParameterItem("p8", 11, null);
                            IParameterItem sizeParam = new IParameterItem("p9", 11, null);
                            IParameterItem precisionParam = new IParameterItem("p10", 11, null);
                            IParameterItem scaleParam = new IParameterItem("p11", 11, null);
                            IParameterItem nullableParam = new IParameterItem("p12", 3, null);
                            IParameterItem requiredParam = new IParameterItem("p13", 3, null);
                            IParameterItem typeNameParam = new IParameterItem("p14", 16, null);
                            IParameterItem descriptionParam = new IParameterItem("p15", 16, null);
                            IParameterItem extraParam = new IParameterItem("p16", 16, null);
                            IParameterItem timeParam = new IParameterItem("p17", 6, TimeValueBox.M());
                            // The eighteen items bind @p0 to @p17 of parameterInsert in order,
                            // from Index to CreateTime. Version and Edition are literals in the
                            // template.
                            ExecutionContext values = new ExecutionContext(18);
                            values.Add(indexParam);
                            values.Add(ordinalParam);
                            values.Add(idParam);
                            values.Add(catalogParam);
                            values.Add(schemaParam);
                            values.Add(procedureParam);
                            values.Add(nameParam);
                            values.Add(paramTypeParam);
                            values.Add(dataTypeParam);
                            values.Add(sizeParam);
                            values.Add(precisionParam);
                            values.Add(scaleParam);
                            values.Add(nullableParam);
                            values.Add(requiredParam);
                            values.Add(typeNameParam);
                            values.Add(descriptionParam);
                            values.Add(extraParam);
                            values.Add(timeParam);
                            IBatchExecutor batch = (IBatchExecutor) writer;
                            QueryTextParser serializer = new QueryTextParser();
                            for (int index = 0; index < procedureParameters.Length; index++) {
                                IProcedureParameter parameter = procedureParameters[index];
                                indexParam.B(1 + index);
                                ordinalParam.B(parameter.U());
                                idParam.B(parameter.x());
                                catalogParam.B(parameter.C());
                                schemaParam.B(parameter.e());
                                procedureParam.B(parameter.T());
                                nameParam.B(parameter.d());
                                paramTypeParam.B(parameter.W());
                                dataTypeParam.B(parameter.H());
                                sizeParam.B(parameter.S());
                                precisionParam.B(parameter.B());
                                scaleParam.B(parameter.g());
                                nullableParam.B(parameter.k());
                                requiredParam.B(parameter.z());
                                typeNameParam.B(parameter.xU());
                                descriptionParam.B(parameter.xx());
                                extraParam.B(serializer.ToJson(parameter));
                                batch.lw(null, insert, values);
                            }
                            try {
                                batch.oc();
                            } finally {
                                batch.oK();
                            }
                        }
                    }
                    string resolvedCatalog = ResolveCatalog(catalog);
                    string resolvedSchema = ResolveSchema(schema);
                    // The status scope follows the "SPParameters" key that GetConstraintList
                    // checks. With that key the row has no catalog, schema or procedure; otherwise
                    // it carries the resolved catalog and schema and the procedure.
                    bool sharedStatus = DbUtilities.ContainsValue(connection, "SPParameters");
                    skip = !sharedStatus;
                    if (!skip) {
                        command = statusTable.BuildFilteredCommand(null, null, null, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
                    } else {
                        command = statusTable.BuildFilteredCommand(resolvedCatalog, resolvedSchema, procedure, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
                    }
                    try {
                        command.Execute(writer);
                    } finally {
                        command.Release();
                    }
                    // Only an empty, non-null array writes "E". A filled array writes no status,
                    // so reads rely on its rows, and a null array only removes the status.
                    if (procedureParameters != null && procedureParameters.Length == 0) {
                        skip = !sharedStatus;
                        if (!skip) {
                            command = statusTable.CreateInsertCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                        } else {
                            command = statusTable.CreateInsertCommand(resolvedCatalog, resolvedSchema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                        }
                        try {
                            command.Execute(writer);
                        } finally {
                            command.Release();
                        }
                    }
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert SpParameterInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Stores one table's indexes. It tries yN on the status and index tables, then
        /// WriteIndexes deletes, inserts and rewrites the INDEX status within this transaction.
        /// </summary>
        public override void SaveViews(string catalog, string schema, string table, IIndexEntry[] indexes) {
            DbSession writer    = GetWriteSession();
            try {
                try {
                    writer.oo();
                } catch (System.Exception ex) {
                    throw new CdcException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.jE(ex), ex);
                }
                try {
                    ItemList<TableInfo> lockedTables = new ItemList<TableInfo>();
                    lockedTables.Add(statusTable.GetTableId());
                    lockedTables.Add(indexTable.GetTableId());
                    try {
                        ((DatabaseMetaDataBase) writer).yN(lockedTables, DatabaseMetaDataBase.f);
                    } catch (System.Exception) {
                    }
                    WriteIndexes(writer, catalog, schema, table, indexes);
                    try {
                        ((DatabaseMetaDataBase) writer).ov();
                    } catch (System.Exception) {
                    }
                    writer.ob();
                } catch (System.Exception ex) {
                    bool skip = session == null;
                    if (!skip) {
                        session.yZ(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + StringUtil.jE(ex));
                    }
                    try {
                        writer.oD();
                    } catch (System.Exception) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil.jE(ex));
                        }
                    }
                    throw;
                }
            } finally {
                ReleaseWriteSession(writer);
            }
        }
        /// <summary>
        /// Sequences are not cached; this method and SaveSequenceValues do nothing.
        /// </summary>
        public override void SaveSequences(string catalog, string schema, string name, ColumnRef[] sequences) {
        }
        public override void SaveSequenceValues(string catalog, string schema, string name, int count, IForeignKeyInfo[] values) {
        }
        /// <summary>
        /// Every call returns LongLimits.ZeroValue; no stamp is kept here.
        /// </summary>
        public override long GetCacheStamp() {
            long stamp = LongLimits.ZeroValue;
            return stamp;
        }
        /// <summary>
        /// Gets the entryCache handle for connectionKey on first use and then answers through its
        /// ResolvePrimary. The "ROOT" calls made by the session getters land here, so their lock
        /// object comes from this handle.
        /// </summary>
        public override object ReadProperty(string catalog, string schema, string name, string type) {
            bool missing = entryHandle == null;
            if (missing) {
                entryHandle = entryCache.GetOrAdd(connectionKey);
            }
            object result = entryHandle.ResolvePrimary(catalog, schema, name, type);
            return result;
        }
        /// <summary>
        /// Uses the same lazily fetched handle as ReadProperty, answered through ResolveSecondary.
        /// </summary>
        public override object ReadSetting(string catalog, string schema, string name, string type) {
            bool missing = entryHandle == null;
            if (missing) {
                entryHandle = entryCache.GetOrAdd(connectionKey);
            }
            object result = entryHandle.ResolveSecondary(catalog, schema, name, type);
            return result;
        }
        /// <summary>
        /// Saves one table entry only when GetIndexList returns null or an empty array for its
        /// catalog, schema, name and type. An entry already cached is left unchanged. A table name
        /// is always passed, so SaveIndexes writes no status row for it.
        /// </summary>
        public override void Write(ITableEntry entry) {
            ITableEntry[] existing = this.GetIndexList(entry.M(), entry.V(), entry.W(), new string[] { entry.B() });
            bool skip = existing == null || !(existing.Length > 0);
            if (!skip) {
            } else {
                // The delete inside SaveIndexes is narrowed to this entry's catalog, schema, name
                // and type, so other cached tables stay.
                this.SaveIndexes(entry.M(), entry.V(), entry.W(), new string[] { entry.B() }, new ITableEntry[] { entry });
            }
        }
        /// <summary>
        /// Saves the columns of one table only when GetProcedureList returns null or an empty array
        /// for it. An "E" status also yields an empty array, so a table cached as having no columns
        /// is written again.
        /// </summary>
        public override void WriteBatch(TableInfo table, IColumnInfo[] columns) {
            IColumnInfo[] existing = this.GetProcedureList(table.I(), table.V(), table.A());
            bool skip = existing == null || !(existing.Length > 0);
            if (!skip) {
            } else {
                this.SaveProcedures(table.I(), table.V(), table.A(), columns);
            }
        }
        /// <summary>
        /// Combines one type's status into the running status. A null next gives null; "E" with no
        /// current gives "E"; "F" always gives "F"; anything else keeps current. So ("E","E") stays
        /// "E", ("F","E") stays "F" and ("E","F") becomes "F": one filled type outweighs empty
        /// ones.
        /// </summary>
        private static string MergeStatus(string current, string next) {
            bool skip = next == null;
            if (!skip) {
                skip = !next.Equals("E");
                if (!skip) {
                    skip = !(current == null);
                    if (!skip) {
                        return "E";
                    }
                }
                skip = !next.Equals("F");
                string merged;
                if (!skip) {
                    merged = "F";
                } else {
                    merged = current;
                }
                return merged;
            }
            return null;
        }
        /// <summary>
        /// Rewrites one table's cached columns on the given writer. It opens no transaction of its
        /// own; both callers have already called oo. It deletes the scope's rows, inserts the new
        /// ones by bulk builder or batch, deletes the COLUMNS status row, then may insert one. A
        /// null columns skips the inserts entirely.
        /// </summary>
        private void WriteColumns(DbSession writer, string catalog, string schema, string table, IColumnInfo[] columns) {
            // SelectColumnFilter is a delete narrowed by each non-null of catalog, schema and
            // table, with the values as literals.
            DbMetadataStorage.CacheCommand command = columnTable.SelectColumnFilter(catalog, schema, table);
            try {
                command.Execute(writer);
            } finally {
                command.Release();
            }
            bool skip = columns == null || !(columns.Length > 0);
            if (!skip) {
                // Same bulk path as SaveIndexes, fed by BuildColumnsTable. The batch path below is
                // used only when bE returns null.
                SyncOptions options = new SyncOptions();
                options.i = 4000;
                options.r = 1800;
                DbCommandBuilder builder = writer.bE(options);
                skip = builder == null;
                if (!skip) {
                    try {
                        builder.Dh(writer.ow());
                        builder.Dt(columnTable.GetTableId());
                        builder.Db(columnTable.BuildColumnsTable(columns));
                    } finally {
                        builder.DJ();
                    }
                } else {
                    CommandParameter insert = columnTable.ColumnInsertCommand();
                    skip = !(writer is IBatchExecutor);
                    if (!skip) {
                        // p0 is Ordinal here, because columnInsert has no Index column. @p0 to
                        // @p20 map to its first 21 columns in order, with CreateTime last.
                        IParameterItem ordinalParam = new IParameterItem("p0", 11, null);
                        IParameterItem catalogParam = new IParameterItem("p1", 16, null);
                        IParameterItem schemaParam = new IParameterItem("p2", 16, null);
                        IParameterItem tableParam = new IParameterItem("p3", 16, null);
                        IParameterItem nameParam = new IParameterItem("p4", 16, null);
                        IParameterItem sizeParam = new IParameterItem("p5", 11, null);
                        IParameterItem precisionParam = new IParameterItem("p6", 11, null);
                        IParameterItem scaleParam = new IParameterItem("p7", 11, null);
                        IParameterItem dataTypeParam = new IParameterItem("p8", 11, null);
                        IParameterItem binaryTypeParam = new IParameterItem("p9", 11, null);
                        IParameterItem generatedParam = new IParameterItem("p10", 3, null);
                        IParameterItem ownedParam = new IParameterItem("p11", 3, null);
                        IParameterItem hiddenParam = new IParameterItem("p12", 3, null);
                        IParameterItem nullableParam = new IParameterItem("p13", 3, null);
                        IParameterItem readonlyParam = new IParameterItem("p14", 3, null);
                        IParameterItem keyParam = new IParameterItem("p15", 3, null);
                        IParameterItem autoIncrementParam = new IParameterItem("p16", 3, null);
                        IParameterItem descriptionParam = new IParameterItem("p17", 16, null);
                        IParameterItem referenceParam = new IParameterItem("p18", 16, null);
                        IParameterItem extraParam = new IParameterItem("p19", 16, null);
                        IParameterItem timeParam = new IParameterItem("p20", 6, TimeValueBox.M());
                        ExecutionContext values = new ExecutionContext(21);
                        values.Add(ordinalParam);
                        values.Add(catalogParam);
                        values.Add(schemaParam);
                        values.Add(tableParam);
                        values.Add(nameParam);
                        values.Add(sizeParam);
                        values.Add(precisionParam);
                        values.Add(scaleParam);
                        values.Add(dataTypeParam);
                        values.Add(binaryTypeParam);
                        values.Add(generatedParam);
                        values.Add(ownedParam);
                        values.Add(hiddenParam);
                        values.Add(nullableParam);
                        values.Add(readonlyParam);
                        values.Add(keyParam);
                        values.Add(autoIncrementParam);
                        values.Add(descriptionParam);
                        values.Add(referenceParam);
                        values.Add(extraParam);
                        values.Add(timeParam);
                        IBatchExecutor batch = (IBatchExecutor) writer;
                        QueryTextParser serializer = new QueryTextParser();
                        for (int index = 0; index < columns.Length; index++) {
                            IColumnInfo column = columns[index];
                            ordinalParam.B(column.mJ());
                            catalogParam.B(column.mw());
                            schemaParam.B(column.mK());
                            tableParam.B(column.mc());
                            nameParam.B(column.mf());
                            sizeParam.B(column.mr());
                            precisionParam.B(column.mv());
                            scaleParam.B(column.mG());
                            dataTypeParam.B(column.mm());
                            binaryTypeParam.B(column.mX());
                            generatedParam.B(column.mN());
                            ownedParam.B(column.mZ());
                            hiddenParam.B(column.Xa());
                            nullableParam.B(column.XE());
                            readonlyParam.B(column.Xl());
                            keyParam.B(column.Xy());
                            autoIncrementParam.B(column.Xi());
                            descriptionParam.B(column.Xs());
                            referenceParam.B(column.Xh());
                            extraParam.B(serializer.ToJson(column));
                            batch.lw(null, insert, values);
                        }
                        try {
                            batch.oc();
                        } finally {
                            batch.oK();
                        }
                    }
                }
            }
            string resolvedCatalog = ResolveCatalog(catalog);
            string resolvedSchema = ResolveSchema(schema);
            // The "Columns" key decides the status scope, matching GetProcedureList: shared rows
            // have no catalog, schema or table.
            bool sharedStatus = DbUtilities.ContainsValue(connection, "Columns");
            skip = !sharedStatus;
            if (!skip) {
                command = statusTable.BuildFilteredCommand(null, null, null, "TABLE", new string[] { "COLUMNS" });
            } else {
                command = statusTable.BuildFilteredCommand(resolvedCatalog, resolvedSchema, table, "TABLE", new string[] { "COLUMNS" });
            }
            try {
                command.Execute(writer);
            } finally {
                command.Release();
            }
            // Cleared so that nothing runs when neither rule below applies, for example a
            // per-table status with a filled list.
            command = null;
            skip = !sharedStatus || columns == null;
            if (!skip) {
                // Shared status with a non-null list: an empty list gives a global "E" and a
                // filled one a global "F".
                if (columns.Length == 0) {
                    command = statusTable.CreateInsertCommand(null, null, null, "TABLE", "COLUMNS", "E");
                } else {
                    skip = columns.Length <= 0;
                    if (!skip) {
                        command = statusTable.CreateInsertCommand(null, null, null, "TABLE", "COLUMNS", "F");
                    }
                }
            }
            // If both rules apply, meaning a shared status and an empty list, this per-table "E"
            // replaces the global "E" assigned above, since only the last assigned command runs.
            if (columns != null && columns.Length == 0) {
                command = statusTable.CreateInsertCommand(resolvedCatalog, resolvedSchema, table, "TABLE", "COLUMNS", "E");
            }
            skip = command == null;
            if (!skip) {
                try {
                    command.Execute(writer);
                } finally {
                    command.Release();
                }
            }
        }
        /// <summary>
        /// Same steps as WriteColumns for the index table, but without a bulk builder path and with
        /// status rows that are always per table.
        /// </summary>
        private void WriteIndexes(DbSession writer, string catalog, string schema, string table, IIndexEntry[] indexes) {
            DbMetadataStorage.CacheCommand command = indexTable.SelectColumnFilter(catalog, schema, table);
            try {
                command.Execute(writer);
            } finally {
                command.Release();
            }
            bool skip = indexes == null || !(indexes.Length > 0);
            if (!skip) {
                CommandParameter insert = indexTable.ColumnInsertCommand();
                skip = !(writer is IBatchExecutor);
                if (!skip) {
                    // Thirteen parameters addressed by position through values.A(i). Positions 0
                    // to 11 are rebound for each row; position 12 keeps the time captured here for
                    // the whole batch.
                    ExecutionContext values = new ExecutionContext(13);
                    values.Add(new IParameterItem("p0", 11, null));
                    values.Add(new IParameterItem("p1", 11, null));
                    values.Add(new IParameterItem("p2", 16, null));
                    values.Add(new IParameterItem("p3", 16, null));
                    values.Add(new IParameterItem("p4", 16, null));
                    values.Add(new IParameterItem("p5", 16, null));
                    values.Add(new IParameterItem("p6", 16, null));
                    values.Add(new IParameterItem("p7", 16, null));
                    values.Add(new IParameterItem("p8", 3, null));
                    values.Add(new IParameterItem("p9", 3, null));
                    values.Add(new IParameterItem("p10", 11, null));
                    values.Add(new IParameterItem("p11", 16, null));
                    values.Add(new IParameterItem("p12", 6, TimeValueBox.M()));
                    IBatchExecutor batch = (IBatchExecutor) writer;
                    QueryTextParser serializer = new QueryTextParser();
                    for (int index = 0; index < indexes.Length; index++) {
                        IIndexEntry entry = indexes[index];
                        // Index counts from 0 here, while the other writers start at 1.
                        values.A(0).B(index);
                        values.A(1).B(entry.B());
                        values.A(2).B(entry.U());
                        values.A(3).B(entry.x());
                        values.A(4).B(entry.C());
                        values.A(5).B(entry.T());
                        values.A(6).B(entry.e());
                        values.A(7).B(entry.W());
                        values.A(8).B(entry.H());
                        values.A(9).B(entry.S());
                        values.A(10).B(entry.d());
                        values.A(11).B(serializer.ToJson(entry));
                        batch.lw(null, insert, values);
                    }
                    try {
                        batch.oc();
                    } finally {
                        batch.oK();
                    }
                }
            }
            string resolvedCatalog = ResolveCatalog(catalog);
            string resolvedSchema = ResolveSchema(schema);
            // Unlike WriteColumns, there is no shared-key check: the INDEX status row is always
            // keyed by the resolved catalog and schema and the table.
            command = statusTable.BuildFilteredCommand(resolvedCatalog, resolvedSchema, table, "TABLE", new string[] { "INDEX" });
            try {
                command.Execute(writer);
            } finally {
                command.Release();
            }
            // Only an empty, non-null array records "E"; a filled array leaves no status row.
            if (indexes != null && indexes.Length == 0) {
                command = statusTable.CreateInsertCommand(resolvedCatalog, resolvedSchema, table, "TABLE", "INDEX", "E");
                try {
                    command.Execute(writer);
                } finally {
                    command.Release();
                }
            }
        }
        /// <summary>
        /// Sets each table's expiry and probes whether the table exists. Missing tables are created
        /// through their create statements in one write transaction. A failure there is logged,
        /// followed by oD, and rethrown wrapped in mmu.
        /// </summary>
        private void EnsureCacheTables(IExecutionSource source, DbMetadataStorage.CacheTableBase[] tables) {
            long expiry = 0;
            // DbCacheExpireTime is multiplied by 60 × 1000: 30 becomes 1,800,000. A value of 0 or
            // less keeps 0, which turns CheckExpiry off.
            long minutes = connection.GetIntOption("DbCacheExpireTime", 0);
            bool skip = minutes <= 0;
            if (!skip) {
                expiry = minutes * 60 * 1000;
            }
            ItemList<DbMetadataStorage.CacheTableBase> missing = new ItemList<DbMetadataStorage.CacheTableBase>();
            for (int index = 0; index < tables.Length; index++) {
                bool exists = false;
                DbMetadataStorage.CacheTableBase table = tables[index];
                try {
                    // Expiry is set before the existence probe, so even a table that fails the
                    // probe gets it.
                    table.SetExpiry(expiry);
                    // A table counts as present when source.Eq returns at least one column for its
                    // catalog, schema and name. An exception here is logged at level 2, and the
                    // table counts as missing.
                    IColumnInfo[] columns = source.Eq(table.GetTableId().I(), table.GetTableId().V(), table.GetTableId().A(), null);
                    exists = columns != null && columns.Length > 0;
                } catch (System.Exception ex) {
                    skip = session == null;
                    if (!skip) {
                        session.yZ(2, "DbMetadataStorage", "Warning. It's unable to find the table " + table.GetTableId().g() + ". \r\n" + StringUtil.jE(ex));
                    }
                }
                skip = exists;
                if (!skip) {
                    skip = !(missing == null);
                    if (!skip) {
                        missing = new ItemList<DbMetadataStorage.CacheTableBase>();
                    }
                    missing.Add(table);
                }
            }
            skip = missing == null;
            if (!skip) {
                DbSession writer = GetWriteSession();
                try {
                    try {
                        writer.oo();
                    } catch (System.Exception ex) {
                        // Unlike the Save methods, failures here surface as mmu, with the original
                        // exception as the inner one.
                        throw new mmu("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.jE(ex), ex);
                    }
                    try {
                        for (int index = 0; index < missing.CountItems(); index++) {
                            DbMetadataStorage.CacheTableBase table = missing.GetAt(index);
                            // CreateSnapshotCommand wraps the create statement built from the
                            // table's columnDefinitions.
                            DbMetadataStorage.CacheCommand command = table.CreateSnapshotCommand();
                            try {
                                command.Execute(writer);
                            } finally {
                                command.Release();
                            }
                        }
                        writer.ob();
                    } catch (System.Exception ex) {
                        skip = session == null;
                        if (!skip) {
                            session.yZ(1, "DbMetadataStorage", StringUtil.jE(ex));
                        }
                        try {
                            writer.oD();
                        } catch (System.Exception) {
                            skip = session == null;
                            if (!skip) {
                                session.yZ(1, "DbMetadataStorage", StringUtil.jE(ex));
                            }
                        }
                        throw new mmu("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.jE(ex), ex);
                    }
                } finally {
                    ReleaseWriteSession(writer);
                }
            }
        }
        /// <summary>
        /// Returns the Status column of the first row of the select, or null when there is none.
        /// The select sets no order, so when several rows match, such as a catalog-specific one and
        /// one stored without a catalog, the order the rows come back in decides.
        /// </summary>
        private string ReadStatus(DbSession reader, string catalog, string schema, string name, string type, string subType) {
            DbMetadataStorage.CacheCommand command = statusTable.CreateSelectCommand(catalog, schema, name, type, subType);
            try {
                DataReader rows = command.Execute(reader);
                bool skip = !rows.HasRows();
                if (!skip) {
                    return (string) rows.GetMappedValue(0, 16);
                }
            } finally {
                command.Release();
            }
            return null;
        }
        /// <summary>
        /// Reads the shared status row, where catalog, schema and name are all NULL, for one kind.
        /// Any unknown kind throws.
        /// </summary>
        private string ReadGlobalStatus(DbSession reader, string kind, string tableType, string name) {
            // "Tables" passes the tableType argument on as the SubType.
            DbMetadataStorage.CacheCommand command;
            bool skip = !kind.Equals("Catalogs");
            if (!skip) {
                command = statusTable.CreateSelectCommand(null, null, null, "ROOT", "CATALOG");
            } else {
                skip = !kind.Equals("Schemas");
                if (!skip) {
                    command = statusTable.CreateSelectCommand(null, null, null, "CATALOG", "SCHEMA");
                } else {
                    skip = !kind.Equals("Tables");
                    if (!skip) {
                        command = statusTable.CreateSelectCommand(null, null, null, "SCHEMA", tableType);
                    } else {
                        skip = !kind.Equals("Columns");
                        if (!skip) {
                            command = statusTable.CreateSelectCommand(null, null, null, "TABLE", "COLUMNS");
                        } else {
                            skip = !kind.Equals("Procedures");
                            if (!skip) {
                                command = statusTable.CreateSelectCommand(null, null, null, "SCHEMA", "PROCEDURE");
                            } else {
                                skip = !kind.Equals("SPParameters");
                                if (!skip) {
                                    command = statusTable.CreateSelectCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
                                } else {
                                    skip = !kind.Equals("Indexes");
                                    if (!skip) {
                                        command = statusTable.CreateSelectCommand(null, null, null, "TABLE", "INDEX");
                                    } else {
                                        // An unknown kind throws System.Exception before any
                                        // command is created, so nothing needs releasing.
                                        throw new System.Exception("Unsupported.");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            try {
                DataReader rows = command.Execute(reader);
                skip = !rows.HasRows();
                if (!skip) {
                    return (string) rows.GetMappedValue(0, 16);
                }
            } finally {
                command.Release();
            }
            return null;
        }

        /// <summary>
        /// Static, so all instances share one cache. Entries are obtained through GetOrAdd in
        /// ReadProperty and ReadSetting and passed to Release in LoadCatalogs, both keyed by
        /// connectionKey.
        /// </summary>
        private static ReferencedEntryCache entryCache = new ReferencedEntryCache();

        /// <summary>
        /// Base of the five table wrappers. It holds the table's TableInfo, its column definitions,
        /// a create statement, an unfiltered delete statement and the expiry used when reading. It
        /// also offers builders for select, delete and insert trees, null-tolerant cell readers and
        /// the WHERE-parameter matcher.
        /// </summary>
        internal abstract class CacheTableBase {
            protected readonly string serverVersion;
            protected readonly string serverEdition;
            protected TableInfo                   tableId;
            protected NodeList<ColumnDefinition>  columnDefinitions;
            protected DeleteSelect                deleteTemplate;
            protected TableIdentifier             snapshotTemplate;
            protected long                        expireMilliseconds;
            protected CacheTableBase() {
                // Version and Edition are read from ProviderInfo once per wrapper. They are
                // written as literals into every insert template and into every bulk DataTable
                // row.
                serverVersion      = ProviderInfo.GetProductSetting("Version");
                this.serverEdition = ProviderInfo.GetProductSetting("Edition");
            }
            /// <summary>
            /// Set by EnsureCacheTables on every table; 0 disables CheckExpiry.
            /// </summary>
            public void SetExpiry(long milliseconds) {
                expireMilliseconds = milliseconds;
            }
            /// <summary>
            /// Returns the TableInfo given to InitializeTable; ParameterTable hides this method
            /// with one of the same name.
            /// </summary>
            public TableInfo GetTableId() {
                TableInfo result = this.tableId;
                return result;
            }
            /// <summary>
            /// Wraps the create statement built in InitializeTable, with no parameters.
            /// </summary>
            public DbMetadataStorage.CacheCommand CreateSnapshotCommand() {
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(snapshotTemplate), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Wraps the unfiltered delete, so executing it empties the table.
            /// </summary>
            public DbMetadataStorage.CacheCommand CreateDeleteCommand() {
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(deleteTemplate), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Builds a select over this table with the given columns, an AND of equality filters,
            /// and ascending order on orderColumns. With no filters there is no WHERE. ObjectTable
            /// passes ObjectType = "CATALOG" and order Index to get catalogSelect.
            /// </summary>
            protected JoinStatement BuildSelect(string[] columns, string[] filterColumns, object[] filterValues, string[] orderColumns) {
                JoinStatement select = new JoinStatement(null);
                select.KP(this.tableId);
                NodeList<Expression> items = new NodeList<Expression>(columns.Length);
                for (int index = 0; index < columns.Length; index++) {
                    items.Add(new ColumnExpression(columns[index]));
                }
                select.KX(items);
                bool skip = filterColumns == null || !(filterColumns.Length > 0);
                if (!skip) {
                    ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                    for (int index = 0; index < filterColumns.Length; index++) {
                        object value = filterValues[index];
                        // String filter values become string constants, and Expr values are used
                        // as given. A value of any other type adds no condition. filterValues must
                        // be at least as long as filterColumns.
                        skip = !(value is string);
                        if (!skip) {
                            conditions.Add(new ComparisonNode(new ColumnExpression(filterColumns[index]), CompareOp.Equal, new BoolConstant(DataKind.String, (string) value)));
                        } else {
                            skip = !(value is Expr);
                            if (!skip) {
                                conditions.Add(new ComparisonNode(new ColumnExpression(filterColumns[index]), CompareOp.Equal, (Expr) value));
                            }
                        }
                    }
                    select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                }
                skip = orderColumns == null || !(orderColumns.Length > 0);
                if (!skip) {
                    NodeList<OrderItem> order = new NodeList<OrderItem>();
                    for (int index = 0; index < orderColumns.Length; index++) {
                        order.Add(new OrderItem(new ColumnExpression(orderColumns[index]), SortDirection.Ascending, false, false));
                    }
                    select.ca(order);
                }
                JoinStatement result = select;
                return result;
            }
            /// <summary>
            /// Delete counterpart of BuildSelect, with the same rules for filter values. With no
            /// filters it targets every row.
            /// </summary>
            protected DeleteSelect BuildDelete(string[] filterColumns, object[] filterValues) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(this.tableId);
                bool skip = filterColumns == null || !(filterColumns.Length > 0);
                if (!skip) {
                    ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                    for (int index = 0; index < filterColumns.Length; index++) {
                        object value = filterValues[index];
                        skip = !(value is string);
                        if (!skip) {
                            conditions.Add(new ComparisonNode(new ColumnExpression(filterColumns[index]), CompareOp.Equal, new BoolConstant(DataKind.String, (string) value)));
                        } else {
                            skip = !(value is Expr);
                            if (!skip) {
                                conditions.Add(new ComparisonNode(new ColumnExpression(filterColumns[index]), CompareOp.Equal, (Expr) value));
                            }
                        }
                    }
                    delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                }
                DeleteSelect result = delete;
                return result;
            }
            protected InsertSelect BuildInsert(string[] columns, object[] values) {
                InsertSelect insert = new InsertSelect(null);
                insert.KP(this.tableId);
                NodeList<Expression> items = new NodeList<Expression>(columns.Length);
                for (int index = 0; index < columns.Length; index++) {
                    object value = values[index];
                    bool skip = !(value == null);
                    if (!skip) {
                        items.Add(new ColumnExpression(columns[index], new BoolConstant(MarkerStyle.j())));
                    } else {
                        skip = !(value is string);
                        if (!skip) {
                            items.Add(new ColumnExpression(columns[index], new BoolConstant(DataKind.String, (string) value)));
                        } else {
                            skip = !(value is BoolConstant);
                            if (!skip) {
                                items.Add(new ColumnExpression(columns[index], (BoolConstant) value));
                            }
                        }
                    }
                }
                insert.KX(items);
                InsertSelect result = insert;
                return result;
            }
            /// <summary>
            /// Records name, SQL type and size; size may be null, as for INT and TIMESTAMP columns.
            /// </summary>
            protected ColumnDefinition CreateColumnDefinition(string name, string type, string size) {
                ColumnDefinition definition = new ColumnDefinition();
                definition.Y = name;
                definition.L = type;
                definition.b = size;
                ColumnDefinition result = definition;
                return result;
            }
            /// <summary>
            /// A DBNull cell reads as null, and null yields fallback.
            /// </summary>
            protected string ReadStringOrDefault(DataReader reader, int column, string fallback) {
                object cell = reader.GetMappedValue(column, 16);
                string value = (cell == System.DBNull.Value) ? null : (string) cell;
                string result;
                bool present     = !(value == null);
                if (!present) {
                    result = fallback;
                } else {
                    result = value;
                }
                return result;
            }
            /// <summary>
            /// Both null and DBNull yield fallback; anything else is cast to bool, so a cell of
            /// another type throws InvalidCastException.
            /// </summary>
            protected bool ReadBoolOrDefault(DataReader reader, int column, bool fallback) {
                object value = reader.GetMappedValue(column, 3);
                bool result;
                bool present     = value != null && !(value == System.DBNull.Value);
                if (!present) {
                    result = fallback;
                } else {
                    result = (bool) value;
                }
                return result;
            }
            /// <summary>
            /// Same rules as ReadBoolOrDefault, with the cell cast to int.
            /// </summary>
            protected int ReadIntOrDefault(DataReader reader, int column, int fallback) {
                object value  = reader.GetMappedValue(column, 11);
                int result;
                bool present     = value != null && !(value == System.DBNull.Value);
                if (!present) {
                    result = fallback;
                } else {
                    result = (int) value;
                }
                return result;
            }
            /// <summary>
            /// Throws MetadataException when expiry is on and the creation stamp's Jd() plus
            /// expireMilliseconds is below TimeValueBox.M().Jd(). Example: with created Jd() 1,000
            /// and expiry 500, the call throws once the current Jd() exceeds 1,500. A value that is
            /// not a TimeValueBox, such as DBNull, is never checked.
            /// </summary>
            protected void CheckExpiry(object created) {
                bool expires  = expireMilliseconds > 0;
                if (!expires) {
                    return;
                }
                bool skip = !(created is TimeValueBox);
                if (!skip) {
                    long now = TimeValueBox.M().Jd();
                    skip = ((TimeValueBox) created).Jd() + expireMilliseconds >= now;
                    if (!skip) {
                        throw new MetadataException("DbMetadataStorage", "Cache is expired.");
                    }
                }
            }
            /// <summary>
            /// Returns only the parameters the WHERE clause refers to. Without a clause, the list
            /// is empty even when values were supplied.
            /// </summary>
            protected ExecutionContext BuildParameterList(DbObject statement, ExecutionContext available) {
                bool hasCondition = statement != null && statement.fw() != null;
                ExecutionContext result;
                if (!hasCondition) {
                    result = new ExecutionContext();
                } else {
                    ExecutionContext matched = new ExecutionContext();
                    CollectMatchingParams(statement.fw(), available, matched);
                    result = matched;
                }
                return result;
            }
            /// <summary>
            /// Walks the WHERE tree. A BinaryNode recurses into C() and W(). A ComparisonNode whose
            /// I() is a BoolConstant, or an ExprList of them, supplies names. A name starting with
            /// '@' goes through LikeMatcher.F(name, 1). The first available parameter whose Q()
            /// passes StringUtil.Ay with that name is then added, once per reference.
            /// </summary>
            protected void CollectMatchingParams(Expr condition, ExecutionContext available, ExecutionContext matched) {
                bool skip = !(condition is BinaryNode);
                if (!skip) {
                    BinaryNode binary    = (BinaryNode) condition;
                    Expr left    = binary.C();
                    CollectMatchingParams(left, available, matched);
                    Expr right    = binary.W();
                    CollectMatchingParams(right, available, matched);
                } else {
                    skip = !(condition is ComparisonNode);
                    if (!skip) {
                        ComparisonNode comparison = (ComparisonNode) condition;
                        skip = !(comparison.I() is BoolConstant);
                        if (!skip) {
                            BoolConstant constant    = (BoolConstant) comparison.I();
                            string name = constant.S();
                            // StringUtil.wF(name) is tested first, so name[0] is read only when wF
                            // returns false.
                            name = StringUtil.wF(name) ? name : name[0] == '@' ? LikeMatcher.F(name, 1) : name;
                            for (int index = 0; index < available.fv(); index++) {
                                skip = !StringUtil.Ay(name, available.A(index).Q());
                                if (!skip) {
                                    matched.Add(available.A(index));
                                    break;
                                }
                            }
                        } else {
                            skip = !(comparison.I() is ExprList);
                            if (!skip) {
                                // For an IN list, such as Type IN (@Type0, @Type1), each element
                                // is looked up on its own, in list order.
                                Expr[] items = ((ExprList) comparison.I()).S();
                                for (int item = 0; item < items.Length; item++) {
                                    Expr element = items[item];
                                    skip = !(element is BoolConstant);
                                    if (!skip) {
                                        BoolConstant value = (BoolConstant) element;
                                        string valueName = value.S();
                                        valueName = StringUtil.wF(valueName) ? valueName : valueName[0] == '@' ? LikeMatcher.F(valueName, 1) : valueName;
                                        for (int index = 0; index < available.fv(); index++) {
                                            skip = !StringUtil.Ay(valueName, available.A(index).Q());
                                            if (!skip) {
                                                matched.Add(available.A(index));
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Order matters. tableId is set first, then an empty columnDefinitions list is
            /// created, then the create and delete templates are built from them. Subclass
            /// constructors call this first and add their definitions afterwards to the same list
            /// object.
            /// </summary>
            protected void InitializeTable(TableInfo table, int columnCount) {
                this.tableId      = table;
                columnDefinitions = new NodeList<ColumnDefinition>(columnCount);
                snapshotTemplate  = BuildCreateTable();
                deleteTemplate    = BuildDeleteAll();
            }
            private TableIdentifier BuildCreateTable() {
                TableIdentifier create = new TableIdentifier(null);
                create.KP(this.tableId);
                create.cl(columnDefinitions);
                TableIdentifier result = create;
                return result;
            }
            private DeleteSelect BuildDeleteAll() {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(this.tableId);
                DeleteSelect result = delete;
                return result;
            }
        }
        /// <summary>
        /// Holds one Status value per Catalog, Schema, Name, Type and SubType. The Type/SubType
        /// pairs used in this class are ROOT/CATALOG, CATALOG/SCHEMA, SCHEMA/&lt;table type&gt;,
        /// SCHEMA/PROCEDURE, TABLE/COLUMNS, TABLE/INDEX and PROCEDURE/PROCEDUREPARAMETERS.
        /// </summary>
        internal sealed class StatusTable : DbMetadataStorage.CacheTableBase {
            private readonly JoinStatement statusSelect;
            private readonly InsertSelect statusInsert;
            private readonly DeleteSelect statusDelete;
            public StatusTable(TableInfo table) {
                InitializeTable(table, 6);
                columnDefinitions.Add(CreateColumnDefinition("Catalog", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Schema", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("SubType", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Status", "VARCHAR", "5"));
                // statusSelect is a template: CreateSelectCommand copies its table and column list
                // and adds its own WHERE. BuildFilteredCommand uses statusDelete the same way.
                statusSelect = BuildSelect(new string[] { "Status" }, null, null, null);
                statusInsert = BuildInsert(new string[] { "Catalog", "Schema", "Name", "Type", "SubType", "Status" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), new BoolConstant("@p4"), new BoolConstant("@p5"), new BoolConstant("@p6") });
                statusDelete = BuildDelete(null, null);
            }
            /// <summary>
            /// Values are positional: p0 to p5 bind Catalog, Schema, Name, Type, SubType and
            /// Status. Passing null for catalog, schema and name is how the shared rows are
            /// written.
            /// </summary>
            public DbMetadataStorage.CacheCommand CreateInsertCommand(string catalog, string schema, string name, string type, string subType, string status) {
                ExecutionContext values = new ExecutionContext(6);
                values.Add(new IParameterItem("p0", (object) catalog));
                values.Add(new IParameterItem("p1", (object) schema));
                values.Add(new IParameterItem("p2", (object) name));
                values.Add(new IParameterItem("p3", (object) type));
                values.Add(new IParameterItem("p4", (object) subType));
                values.Add(new IParameterItem("p5", (object) status));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(statusInsert), values);
                return command;
            }
            /// <summary>
            /// Converts the ItemList to an array and hands it to BuildFilteredCommand.
            /// </summary>
            public DbMetadataStorage.CacheCommand CreateRemoveCommand(string catalog, string schema, string name, string type, ItemList<string> subTypes) {
                string[] list = null;
                bool skip = subTypes == null;
                if (!skip) {
                    list = subTypes.ToArray();
                }
                DbMetadataStorage.CacheCommand command = BuildFilteredCommand(catalog, schema, name, type, list);
                return command;
            }
            /// <summary>
            /// Builds a delete of status rows filtered on Type equal to type and on catalog, schema
            /// and name. Each of those three is compared with = when given and with an IS test
            /// against MarkerStyle.j() when null. Nothing is parameterized; the values are
            /// literals.
            /// </summary>
            public DbMetadataStorage.CacheCommand BuildFilteredCommand(string catalog, string schema, string name, string type, string[] subTypes) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(statusDelete.fu());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(new ComparisonNode(new ColumnExpression("Type"), CompareOp.Equal, new BoolConstant(DataKind.String, type)));
                bool skip = !(subTypes == null);
                if (!skip) {
                } else {
                    skip = !(subTypes.Length == 1);
                    if (!skip) {
                        conditions.Add(new ComparisonNode(new ColumnExpression("SubType"), CompareOp.Equal, new BoolConstant(DataKind.String, subTypes[0])));
                    } else {
                        Expr[] items = new Expr[subTypes.Length];
                        for (int index = 0; index < subTypes.Length; index++) {
                            items[index] = new BoolConstant(DataKind.String, subTypes[index]);
                        }
                        conditions.Add(new ComparisonNode(new ColumnExpression("SubType"), CompareOp.In, new ExprList(items)));
                    }
                }
                skip = catalog == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Catalog"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Catalog"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                }
                skip = schema == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Schema"), CompareOp.Equal, new BoolConstant(DataKind.String, schema)));
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Schema"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                }
                skip = name == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Equal, new BoolConstant(DataKind.String, name)));
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                }
                skip = conditions.CountItems() <= 0;
                if (!skip) {
                    delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                }
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(delete), new ExecutionContext());
                return command;
            }
            public DbMetadataStorage.CacheCommand CreateSelectCommand(string catalog, string schema, string name, string type, string subType) {
                JoinStatement select = new JoinStatement(null);
                select.KP(statusSelect.fu());
                select.KX(statusSelect.fJ());
                ExecutionContext values     = new ExecutionContext();
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                bool skip     = !(catalog == null);
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Catalog"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                } else {
                    // Example: catalog "sales" yields (Catalog = @Catalog OR Catalog IS ...) with
                    // the parameter Catalog bound to "sales".
                    BinaryNode catalogCondition = new BinaryNode(new ComparisonNode(new ColumnExpression("Catalog"), CompareOp.Equal, new BoolConstant("@Catalog")), LogicalOperator.Or, new ComparisonNode(new ColumnExpression("Catalog"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                    conditions.Add(catalogCondition);
                    values.Add(new IParameterItem("Catalog", (object) catalog));
                }
                skip = !(schema == null);
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Schema"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                } else {
                    BinaryNode schemaCondition = new BinaryNode(new ComparisonNode(new ColumnExpression("Schema"), CompareOp.Equal, new BoolConstant("@Schema")), LogicalOperator.Or, new ComparisonNode(new ColumnExpression("Schema"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                    conditions.Add(schemaCondition);
                    values.Add(new IParameterItem("Schema", (object) schema));
                }
                skip = !(name == null);
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                } else {
                    BinaryNode nameCondition = new BinaryNode(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Equal, new BoolConstant("@Name")), LogicalOperator.Or, new ComparisonNode(new ColumnExpression("Name"), CompareOp.Is, new BoolConstant(MarkerStyle.j())));
                    conditions.Add(nameCondition);
                    values.Add(new IParameterItem("Name", (object) name));
                }
                conditions.Add(new ComparisonNode(new ColumnExpression("Type"), CompareOp.Equal, new BoolConstant(DataKind.String, type)));
                conditions.Add(new ComparisonNode(new ColumnExpression("SubType"), CompareOp.Equal, new BoolConstant(DataKind.String, subType)));
                select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(select), BuildParameterList(select, values));
                return command;
            }
        }
        /// <summary>
        /// Stores catalogs, schemas, tables and procedures in one table, told apart by the
        /// ObjectType literal each template carries. Each kind has a select ordered by Index, a
        /// delete filtered on its ObjectType, and an insert whose ObjectType, Version and Edition
        /// are fixed in the template.
        /// </summary>
        internal sealed class ObjectTable : DbMetadataStorage.CacheTableBase {
            private readonly JoinStatement catalogSelect;
            private readonly JoinStatement schemaSelect;
            private readonly JoinStatement tableSelect;
            private readonly JoinStatement procedureSelect;
            private readonly DeleteSelect catalogDelete;
            private readonly DeleteSelect schemaDelete;
            private readonly DeleteSelect tableDelete;
            private readonly DeleteSelect procedureDelete;
            private readonly InsertSelect catalogInsert;
            private readonly InsertSelect schemaInsert;
            private readonly InsertSelect tableInsert;
            private readonly InsertSelect procedureInsert;
            public ObjectTable(TableInfo table) {
                InitializeTable(table, 14);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INT", null));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Properties", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Remark", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("ObjectType", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // Every select lists CreateTime first, so the Read methods check expiry on column
                // 0 and read data from column 1 on.
                catalogSelect   = BuildSelect(new string[] { "CreateTime", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "CATALOG" }, new string[] { "Index" });
                catalogDelete   = BuildDelete(new string[] { "ObjectType" }, new object[] { "CATALOG" });
                catalogInsert   = BuildInsert(new string[] { "Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), "CATALOG", new BoolConstant("@p3"), this.serverVersion, this.serverEdition });
                schemaSelect    = BuildSelect(new string[] { "CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "SCHEMA" }, new string[] { "Index" });
                schemaDelete    = BuildDelete(new string[] { "ObjectType" }, new object[] { "SCHEMA" });
                schemaInsert    = BuildInsert(new string[] { "Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), "SCHEMA", new BoolConstant("@p4"), this.serverVersion, this.serverEdition });
                tableSelect     = BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "TABLE" }, new string[] { "Index" });
                tableDelete     = BuildDelete(new string[] { "ObjectType" }, new object[] { "TABLE" });
                tableInsert     = BuildInsert(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), new BoolConstant("@p4"), new BoolConstant("@p5"), new BoolConstant("@p6"), new BoolConstant("@p7"), new BoolConstant("@p8"), "TABLE", new BoolConstant("@p9"), this.serverVersion, this.serverEdition });
                procedureSelect = BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "PROCEDURE" }, new string[] { "Index" });
                procedureDelete = BuildDelete(new string[] { "ObjectType" }, new object[] { "PROCEDURE" });
                this.procedureInsert  = BuildInsert(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), new BoolConstant("@p4"), new BoolConstant("@p5"), new BoolConstant("@p6"), "PROCEDURE", new BoolConstant("@p7"), this.serverVersion, this.serverEdition });
            }
            /// <summary>
            /// Selects CATALOG rows only, ordered by Index, with no parameters.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectAllObjects() {
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(catalogSelect), new ExecutionContext());
                return command;
            }
            public DbMetadataStorage.CacheCommand SelectCatalogs(string catalog) {
                JoinStatement select = new JoinStatement(null);
                select.KP(schemaSelect.fu());
                select.KX(schemaSelect.fJ());
                ExecutionContext values     = new ExecutionContext();
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                bool skip     = schemaSelect.fw() == null;
                if (!skip) {
                    conditions.Add(schemaSelect.fw());
                }
                skip     = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant("@CatalogName")));
                    values.Add(new IParameterItem("CatalogName", (object) catalog));
                }
                select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                select.ca(schemaSelect.my());
                DbMetadataStorage.CacheCommand command   = new DbMetadataStorage.CacheCommand(new CommandParameter(select), BuildParameterList(select, values));
                return command;
            }
            public DbMetadataStorage.CacheCommand SelectTables(string catalog, string schema, string name, string[] types) {
                JoinStatement select = new JoinStatement(null);
                select.KP(tableSelect.fu());
                select.KX(tableSelect.fJ());
                ExecutionContext values     = new ExecutionContext();
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(tableSelect.fw());
                bool skip     = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant("@CatalogName")));
                    values.Add(new IParameterItem("CatalogName", (object) catalog));
                }
                skip = !(schema == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant("@SchemaName")));
                    values.Add(new IParameterItem("SchemaName", (object) schema));
                }
                skip = !(name == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Equal, new BoolConstant("@Name")));
                    values.Add(new IParameterItem("Name", (object) name));
                }
                skip = types != null && types.Length != 0;
                if (!skip) {
                } else {
                    skip = !(types.Length == 1);
                    if (!skip) {
                        conditions.Add(new ComparisonNode(new ColumnExpression("Type"), CompareOp.Equal, new BoolConstant("@Type")));
                        values.Add(new IParameterItem("Type", (object) types[0]));
                    } else {
                        Expr[] items = new Expr[types.Length];
                        for (int index = 0; index < types.Length; index++) {
                            items[index] = new BoolConstant("@Type" + index);
                            values.Add(new IParameterItem("Type" + index, (object) types[index]));
                        }
                        conditions.Add(new ComparisonNode(new ColumnExpression("Type"), CompareOp.In, new ExprList(items)));
                    }
                }
                select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                select.ca(tableSelect.my());
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(select), BuildParameterList(select, values));
                return command;
            }
            /// <summary>
            /// Unlike the other selects, the values are embedded as string literals and the command
            /// gets an empty parameter list.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectProcedures(string catalog, string schema, string name) {
                JoinStatement select = new JoinStatement(null);
                select.KP(procedureSelect.fu());
                select.KX(procedureSelect.fJ());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(procedureSelect.fw());
                bool skip = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                }
                skip = !(schema == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant(DataKind.String, schema)));
                }
                skip = !(name == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Equal, new BoolConstant(DataKind.String, name)));
                }
                select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                select.ca(procedureSelect.my());
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(select), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Despite the name, this returns the CATALOG delete, which SaveCatalogs runs to clear
            /// the old list.
            /// </summary>
            public DbMetadataStorage.CacheCommand CatalogInsertTemplate() {
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(catalogDelete), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Delete of SCHEMA rows, narrowed to CatalogName when catalog is non-null; values are
            /// literals.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectSchemaObjects(string catalog) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(schemaDelete.fu());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(schemaDelete.fw());
                bool skip = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                }
                delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(delete), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Delete of TABLE rows. Each of types, catalog, schema and name narrows it only when
            /// given, with one type as = and several as IN.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectTableObjects(string catalog, string schema, string name, string[] types) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(tableDelete.fu());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(tableDelete.fw());
                bool skip = types != null && types.Length != 0;
                if (!skip) {
                } else {
                    skip = !(types.Length == 1);
                    if (!skip) {
                        conditions.Add(new ComparisonNode(new ColumnExpression("Type"), CompareOp.Equal, new BoolConstant(DataKind.String, types[0])));
                    } else {
                        Expr[] items = new Expr[types.Length];
                        for (int index = 0; index < types.Length; index++) {
                            items[index] = new BoolConstant(DataKind.String, types[index]);
                        }
                        ExprList typeList = new ExprList(items);
                        conditions.Add(new ComparisonNode(new ColumnExpression("Type"), CompareOp.In, typeList));
                    }
                }
                skip = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                }
                skip = !(schema == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant(DataKind.String, schema)));
                }
                skip = !(name == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Equal, new BoolConstant(DataKind.String, name)));
                }
                delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(delete), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Delete of PROCEDURE rows, narrowed by each non-null of catalog, schema and name.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectProcedureObjects(string catalog, string schema, string name) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(procedureDelete.fu());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(procedureDelete.fw());
                bool skip = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                }
                skip = !(schema == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant(DataKind.String, schema)));
                }
                skip = !(name == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("Name"), CompareOp.Equal, new BoolConstant(DataKind.String, name)));
                }
                delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(delete), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Each insert method wraps its template for IBatchExecutor.lw; the row values come
            /// from the caller's ExecutionContext.
            /// </summary>
            public CommandParameter CatalogInsertCommand() {
                CommandParameter command = new CommandParameter(catalogInsert);
                return command;
            }
            public CommandParameter SchemaInsertCommand() {
                CommandParameter command = new CommandParameter(schemaInsert);
                return command;
            }
            public CommandParameter TableInsertCommand() {
                CommandParameter command = new CommandParameter(tableInsert);
                return command;
            }
            public CommandParameter ProcedureInsertCommand() {
                CommandParameter command = new CommandParameter(procedureInsert);
                return command;
            }
            /// <summary>
            /// Reads CATALOG rows into DataTypeEntry objects. Only the first row's CreateTime is
            /// checked by CheckExpiry; rows written by one batch in SaveCatalogs share that value.
            /// </summary>
            public DataTypeEntry[] ReadCatalogs(DataReader reader) {
                ItemList<DataTypeEntry> result = new ItemList<DataTypeEntry>();
                QueryTextParser parser     = new QueryTextParser();
                bool first     = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(0, 6));
                        first  = false;
                    }
                    string name = (string) reader.GetMappedValue(1, 16);
                    string extra = (string) reader.GetMappedValue(2, 16);
                    result.Add(new DataTypeEntry(name, parser.ParseConnectionString(extra)));
                }
                DataTypeEntry[] entries = result.ToArray();
                return entries;
            }
            public IIndexInfo[] ReadSchemas(DataReader reader) {
                ItemList<IIndexInfo> result = new ItemList<IIndexInfo>();
                QueryTextParser parser     = new QueryTextParser();
                bool first     = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(0, 6));
                        first  = false;
                    }
                    string catalog = (string) reader.GetMappedValue(1, 16);
                    string name = (string) reader.GetMappedValue(2, 16);
                    string extra = (string) reader.GetMappedValue(3, 16);
                    result.Add(new IIndexInfo(catalog, name, parser.ParseConnectionString(extra)));
                }
                IIndexInfo[] entries = result.ToArray();
                return entries;
            }
            /// <summary>
            /// Same reading scheme for TABLE rows: CreateTime at column 0, then catalog, schema,
            /// name, type, properties, remark, hidden flag and extra info at columns 1 to 8.
            /// IsHidden is cast directly, with no DBNull fallback.
            /// </summary>
            public ITableEntry[] ReadTables(DataReader reader) {
                ItemList<ITableEntry> result = new ItemList<ITableEntry>();
                QueryTextParser parser     = new QueryTextParser();
                bool first     = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(0, 6));
                        first  = false;
                    }
                    string catalog = (string) reader.GetMappedValue(1, 16);
                    string schema = (string) reader.GetMappedValue(2, 16);
                    string name = (string) reader.GetMappedValue(3, 16);
                    string type = (string) reader.GetMappedValue(4, 16);
                    string properties = (string) reader.GetMappedValue(5, 16);
                    string remark = (string) reader.GetMappedValue(6, 16);
                    bool hidden   =  (bool) reader.GetMappedValue(7, 3);
                    string extra = (string) reader.GetMappedValue(8, 16);
                    result.Add(new ITableEntry(catalog, schema, name, type, properties, remark, hidden, parser.ParseConnectionString(extra)));
                }
                ITableEntry[] entries = result.ToArray();
                return entries;
            }
            /// <summary>
            /// Procedure rows: values at columns 1 to 6, after CreateTime at column 0.
            /// </summary>
            public IProcedureInfo[] ReadProcedures(DataReader reader) {
                ItemList<IProcedureInfo> result = new ItemList<IProcedureInfo>();
                QueryTextParser parser     = new QueryTextParser();
                bool first     = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(0, 6));
                        first  = false;
                    }
                    string catalog = (string) reader.GetMappedValue(1, 16);
                    string schema = (string) reader.GetMappedValue(2, 16);
                    string name = (string) reader.GetMappedValue(3, 16);
                    string type = (string) reader.GetMappedValue(4, 16);
                    string description = (string) reader.GetMappedValue(5, 16);
                    string extra = (string) reader.GetMappedValue(6, 16);
                    result.Add(new IProcedureInfo(catalog, schema, name, type, description, parser.ParseConnectionString(extra)));
                }
                IProcedureInfo[] entries = result.ToArray();
                return entries;
            }
            /// <summary>
            /// Builds a System.Data.DataTable with one column per columnDefinitions entry, typed
            /// through MetaHelper.x and SchemaDefinitions.GetDefaultClrType, and one row per table.
            /// Index is 1-based like the batch path, but CreateTime is DateTime.Now taken per row
            /// rather than one shared value.
            /// </summary>
            public System.Data.DataTable BuildTablesTable(ITableEntry[] tables) {
                System.Data.DataTable result = new System.Data.DataTable();
                for (int index = 0; index < columnDefinitions.Count; index++) {
                    ColumnDefinition definition = columnDefinitions[index];
                    int typeCode = MetaHelper.x(definition.L);
                    result.Columns.Add(new System.Data.DataColumn(definition.Y, SchemaDefinitions.GetDefaultClrType(typeCode)));
                }
                QueryTextParser serializer = new QueryTextParser();
                for (int index = 0; index < tables.Length; index++) {
                    ITableEntry table = tables[index];
                    System.Data.DataRow row = result.NewRow();
                    row["Index"] = 1 + index;
                    row["CatalogName"] = table.M();
                    row["SchemaName"] = table.V();
                    row["Name"] = table.W();
                    row["Type"] = table.B();
                    row["Properties"] = table.n();
                    row["Remark"] = table.S();
                    row["IsHidden"] = table.U();
                    row["ExtraInfo"] = serializer.ToJson(table);
                    row["ObjectType"] = "TABLE";
                    row["CreateTime"] = System.DateTime.Now;
                    row["Version"] = this.serverVersion;
                    row["Edition"] = this.serverEdition;
                    result.Rows.Add(row);
                }
                System.Data.DataTable table2 = result;
                return table2;
            }
        }
        /// <summary>
        /// Column cache table. It is not sealed because IndexTable reuses its select, delete and
        /// insert members with its own templates.
        /// </summary>
        internal class ColumnTable : DbMetadataStorage.CacheTableBase {
            protected JoinStatement columnSelect;
            protected DeleteSelect columnFilter;
            protected InsertSelect columnInsert;
            /// <summary>
            /// Does nothing, so that IndexTable's constructor can call InitializeTable with its own
            /// layout instead of this one.
            /// </summary>
            protected ColumnTable() {
            }
            public ColumnTable(TableInfo table) {
                InitializeTable(table, 26);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("TableName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
                columnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsReadonly", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsKey", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("Reference", "VARCHAR", "2000"));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("TableType", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
                columnSelect = BuildSelect(new string[] { "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition" }, null, null, null);
                columnFilter = BuildDelete(null, null);
                columnInsert = BuildInsert(new string[] { "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), new BoolConstant("@p4"), new BoolConstant("@p5"), new BoolConstant("@p6"), new BoolConstant("@p7"), new BoolConstant("@p8"), new BoolConstant("@p9"), new BoolConstant("@p10"), new BoolConstant("@p11"), new BoolConstant("@p12"), new BoolConstant("@p13"), new BoolConstant("@p14"), new BoolConstant("@p15"), new BoolConstant("@p16"), new BoolConstant("@p17"), new BoolConstant("@p18"), new BoolConstant("@p19"), new BoolConstant("@p20"), this.serverVersion, this.serverEdition });
            }
            /// <summary>
            /// Each non-null of catalog, schema and table adds an equality filter on a named
            /// parameter. With all three null there is no WHERE, and every row of the table comes
            /// back.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectColumns(string catalog, string schema, string table) {
                JoinStatement select = new JoinStatement(null);
                select.KP(columnSelect.fu());
                select.KX(columnSelect.fJ());
                ExecutionContext values = new ExecutionContext();
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                bool skip = catalog == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant("@CatalogName")));
                    values.Add(new IParameterItem("CatalogName", (object) catalog));
                }
                skip = schema == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant("@SchemaName")));
                    values.Add(new IParameterItem("SchemaName", (object) schema));
                }
                skip = table == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("TableName"), CompareOp.Equal, new BoolConstant("@TableName")));
                    values.Add(new IParameterItem("TableName", (object) table));
                }
                skip = conditions.CountItems() <= 0;
                if (!skip) {
                    select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                }
                select.ca(columnSelect.my());
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(select), BuildParameterList(select, values));
                return command;
            }
            /// <summary>
            /// Delete counterpart of SelectColumns, with literal values, narrowed by each non-null
            /// of catalog, schema and table.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectColumnFilter(string catalog, string schema, string table) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(columnFilter.fu());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(columnFilter.fw());
                bool skip = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                }
                skip = !(schema == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant(DataKind.String, schema)));
                }
                skip = !(table == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("TableName"), CompareOp.Equal, new BoolConstant(DataKind.String, table)));
                }
                delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(delete), new ExecutionContext());
                return command;
            }
            public CommandParameter ColumnInsertCommand() {
                CommandParameter command = new CommandParameter(columnInsert);
                return command;
            }
            /// <summary>
            /// Reads columns. CreateTime sits at column 20 here because columnSelect lists it after
            /// ExtraInfo, so expiry is checked there on the first row. Every int and bool cell is
            /// cast directly.
            /// </summary>
            public IColumnInfo[] ReadColumns(DataReader reader) {
                ItemList<IColumnInfo> result = new ItemList<IColumnInfo>();
                QueryTextParser parser     = new QueryTextParser();
                bool first     = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(20, 6));
                        first  = false;
                    }
                    int ordinal  = (int) reader.GetMappedValue(0, 11);
                    string catalog = (string) reader.GetMappedValue(1, 16);
                    string schema = (string) reader.GetMappedValue(2, 16);
                    string table = (string) reader.GetMappedValue(3, 16);
                    string name = (string) reader.GetMappedValue(4, 16);
                    int size  = (int) reader.GetMappedValue(5, 11);
                    int precision  =  (int) reader.GetMappedValue(6, 11);
                    int scale =  (int) reader.GetMappedValue(7, 11);
                    int dataType =  (int) reader.GetMappedValue(8, 11);
                    int binaryType =  (int) reader.GetMappedValue(9, 11);
                    bool generated =  (bool) reader.GetMappedValue(10, 3);
                    bool owned =  (bool) reader.GetMappedValue(11, 3);
                    bool hidden =  (bool) reader.GetMappedValue(12, 3);
                    bool nullable =  (bool) reader.GetMappedValue(13, 3);
                    bool isReadonly =  (bool) reader.GetMappedValue(14, 3);
                    bool isKey =  (bool) reader.GetMappedValue(15, 3);
                    bool autoIncrement =  (bool) reader.GetMappedValue(16, 3);
                    string description = (string) reader.GetMappedValue(17, 16);
                    string reference = (string) reader.GetMappedValue(18, 16);
                    string extra = (string) reader.GetMappedValue(19, 16);
                    result.Add(new IColumnInfo(ordinal, catalog, schema, table, name, dataType, binaryType, size, precision, scale, generated, owned, hidden, nullable, isReadonly, isKey, autoIncrement, description, reference, parser.ParseConnectionString(extra)));
                }
                IColumnInfo[] entries = result.ToArray();
                return entries;
            }
            /// <summary>
            /// Same construction as ObjectTable.BuildTablesTable, with one row per column and
            /// CreateTime set to DateTime.Now for each row. columnInsert has no Index column
            /// either, so neither write path fills Index.
            /// </summary>
            public System.Data.DataTable BuildColumnsTable(IColumnInfo[] columns) {
                System.Data.DataTable result = new System.Data.DataTable();
                for (int index = 0; index < columnDefinitions.Count; index++) {
                    ColumnDefinition definition = columnDefinitions[index];
                    int typeCode = MetaHelper.x(definition.L);
                    result.Columns.Add(new System.Data.DataColumn(definition.Y, SchemaDefinitions.GetDefaultClrType(typeCode)));
                }
                QueryTextParser serializer = new QueryTextParser();
                for (int index = 0; index < columns.Length; index++) {
                    IColumnInfo column = columns[index];
                    System.Data.DataRow row = result.NewRow();
                    row["Ordinal"] = column.mJ();
                    row["CatalogName"] = column.mw();
                    row["SchemaName"] = column.mK();
                    row["TableName"] = column.mc();
                    row["ColumnName"] = column.mf();
                    row["ColumnSize"] = column.mr();
                    row["Precision"] = column.mv();
                    row["Scale"] = column.mG();
                    row["DataType"] = column.mm();
                    row["BinaryDataType"] = column.mX();
                    row["IsDbGenerated"] = column.mN();
                    row["IsOwnedByDB"] = column.mZ();
                    row["IsHidden"] = column.Xa();
                    row["IsNullable"] = column.XE();
                    row["IsReadonly"] = column.Xl();
                    row["IsKey"] = column.Xy();
                    row["IsAutoIncrement"] = column.Xi();
                    row["Description"] = column.Xs();
                    row["Reference"] = column.Xh();
                    row["ExtraInfo"] = serializer.ToJson(column);
                    row["CreateTime"] = System.DateTime.Now;
                    row["Version"] = this.serverVersion;
                    row["Edition"] = this.serverEdition;
                    result.Rows.Add(row);
                }
                System.Data.DataTable table = result;
                return table;
            }
        }
        /// <summary>
        /// Procedure parameter cache table. Its GetTableId hides the base method and returns the
        /// insert statement.
        /// </summary>
        internal sealed class ParameterTable : DbMetadataStorage.CacheTableBase {
            private JoinStatement parameterSelect;
            private DeleteSelect parameterDelete;
            private InsertSelect parameterInsert;
            public ParameterTable(TableInfo table) {
                InitializeTable(table, 20);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Id", "VARCHAR", "2000"));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ProcedureName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ParamType", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("IsRequired", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // CreateTime is at position 16 of parameterSelect, where ReadProcedureParameters
                // checks expiry.
                parameterSelect = BuildSelect(new string[] { "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime" }, null, null, new string[] { "Index" });
                parameterDelete = BuildDelete(null, null);
                parameterInsert = BuildInsert(new string[] { "Index", "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), new BoolConstant("@p4"), new BoolConstant("@p5"), new BoolConstant("@p6"), new BoolConstant("@p7"), new BoolConstant("@p8"), new BoolConstant("@p9"), new BoolConstant("@p10"), new BoolConstant("@p11"), new BoolConstant("@p12"), new BoolConstant("@p13"), new BoolConstant("@p14"), new BoolConstant("@p15"), new BoolConstant("@p16"), new BoolConstant("@p17"), this.serverVersion, this.serverEdition });
            }
            /// <summary>
            /// Like ColumnTable.SelectColumns, but keyed on ProcedureName instead of TableName;
            /// there is no WHERE when all three are null.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectParameters(string catalog, string schema, string procedure) {
                JoinStatement select = new JoinStatement(null);
                select.KP(parameterSelect.fu());
                select.KX(parameterSelect.fJ());
                ExecutionContext values = new ExecutionContext();
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                bool skip = catalog == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant("@CatalogName")));
                    values.Add(new IParameterItem("CatalogName", (object) catalog));
                }
                skip = schema == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant("@SchemaName")));
                    values.Add(new IParameterItem("SchemaName", (object) schema));
                }
                skip = procedure == null;
                if (!skip) {
                    conditions.Add(new ComparisonNode(new ColumnExpression("ProcedureName"), CompareOp.Equal, new BoolConstant("@ProcedureName")));
                    values.Add(new IParameterItem("ProcedureName", (object) procedure));
                }
                skip = conditions.CountItems() <= 0;
                if (!skip) {
                    select.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                }
                select.ca(parameterSelect.my());
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(select), BuildParameterList(select, values));
                return command;
            }
            /// <summary>
            /// Delete narrowed by each non-null of catalog, schema and procedure, with literal
            /// values.
            /// </summary>
            public DbMetadataStorage.CacheCommand SelectParameterFilter(string catalog, string schema, string procedure) {
                DeleteSelect delete = new DeleteSelect(null);
                delete.KP(parameterDelete.fu());
                ItemList<CaptureFilter> conditions = new ItemList<CaptureFilter>();
                conditions.Add(parameterDelete.fw());
                bool skip = !(catalog == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("CatalogName"), CompareOp.Equal, new BoolConstant(DataKind.String, catalog)));
                }
                skip = !(schema == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("SchemaName"), CompareOp.Equal, new BoolConstant(DataKind.String, schema)));
                }
                skip = !(procedure == null);
                if (!skip) {
                } else {
                    conditions.Add(new ComparisonNode(new ColumnExpression("ProcedureName"), CompareOp.Equal, new BoolConstant(DataKind.String, procedure)));
                }
                delete.Kr(IdentifierValidator.F(conditions, LogicalOperator.And));
                DbMetadataStorage.CacheCommand command = new DbMetadataStorage.CacheCommand(new CommandParameter(delete), new ExecutionContext());
                return command;
            }
            /// <summary>
            /// Hides CacheTableBase.GetTableId. Callers that need the TableInfo must cast to the
            /// base type, as SaveConstraints does.
            /// </summary>
            public CommandParameter GetTableId() {
                CommandParameter command = new CommandParameter(parameterInsert);
                return command;
            }
            /// <summary>
            /// Unlike the other readers, every cell goes through the OrDefault helpers. A missing
            /// ordinal reads as 0, DataType as 16, ColumnSize and Precision as 255, Scale as 0,
            /// IsNullable as true, IsRequired as false, and strings as null.
            /// </summary>
            public IProcedureParameter[] ReadProcedureParameters(DataReader reader) {
                ParameterNameList result = new ParameterNameList();
                QueryTextParser parser = new QueryTextParser();
                bool first  = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(16, 6));
                        first  = false;
                    }
                    int ordinal  = ReadIntOrDefault(reader, 0, 0);
                    string id = ReadStringOrDefault(reader, 1, null);
                    string catalog = ReadStringOrDefault(reader, 2, null);
                    string schema = ReadStringOrDefault(reader, 3, null);
                    string procedure = ReadStringOrDefault(reader, 4, null);
                    string name = ReadStringOrDefault(reader, 5, null);
                    int paramType  = ReadIntOrDefault(reader, 6, 0);
                    int dataType  = ReadIntOrDefault(reader, 7, 16);
                    int size = ReadIntOrDefault(reader, 8, 255);
                    int precision = ReadIntOrDefault(reader, 9, 255);
                    int scale = ReadIntOrDefault(reader, 10, 0);
                    bool nullable = ReadBoolOrDefault(reader, 11, true);
                    bool required = ReadBoolOrDefault(reader, 12, false);
                    string typeName = ReadStringOrDefault(reader, 13, null);
                    string description = ReadStringOrDefault(reader, 14, null);
                    string extra = ReadStringOrDefault(reader, 15, null);
                    result.Q(new IProcedureParameter(ordinal, id, catalog, schema, procedure, name, paramType, dataType, size, precision, scale, nullable, required, typeName, description, parser.ParseConnectionString(extra)));
                }
                IProcedureParameter[] entries = result.W();
                return entries;
            }
        }
        /// <summary>
        /// Index cache table built on ColumnTable. It calls InitializeTable with its own 15 columns
        /// and fills the inherited columnSelect, columnFilter and columnInsert, so SelectColumns,
        /// SelectColumnFilter and ColumnInsertCommand work on it unchanged.
        /// </summary>
        internal sealed class IndexTable : DbMetadataStorage.ColumnTable {
            public IndexTable(TableInfo table) {
                InitializeTable(table, 15);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("TableName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("IndexName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
                columnDefinitions.Add(CreateColumnDefinition("IsUnique", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("IsPrimary", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("Type", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
                columnSelect = BuildSelect(new string[] { "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition" }, null, null, new string[] { "Index" });
                columnFilter = BuildDelete(null, null);
                columnInsert = BuildInsert(new string[] { "Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new BoolConstant("@p0"), new BoolConstant("@p1"), new BoolConstant("@p2"), new BoolConstant("@p3"), new BoolConstant("@p4"), new BoolConstant("@p5"), new BoolConstant("@p6"), new BoolConstant("@p7"), new BoolConstant("@p8"), new BoolConstant("@p9"), new BoolConstant("@p10"), new BoolConstant("@p11"), new BoolConstant("@p12"), this.serverVersion, this.serverEdition });
            }
            /// <summary>
            /// CreateTime is at column 11 of this select. Values are read from columns 0 to 10 and
            /// cast directly.
            /// </summary>
            public IIndexEntry[] ReadIndexes(DataReader reader) {
                ColumnInfoComparer result = new ColumnInfoComparer();
                QueryTextParser parser = new QueryTextParser();
                bool first = true;
                while (reader.HasRows()) {
                    if (first) {
                        CheckExpiry(reader.GetMappedValue(11, 6));
                        first  = false;
                    }
                    int ordinal = (int) reader.GetMappedValue(0, 11);
                    string catalog = (string) reader.GetMappedValue(1, 16);
                    string schema = (string) reader.GetMappedValue(2, 16);
                    string table = (string) reader.GetMappedValue(3, 16);
                    string column = (string) reader.GetMappedValue(4, 16);
                    string indexName = (string) reader.GetMappedValue(5, 16);
                    string sortOrder = (string) reader.GetMappedValue(6, 16);
                    bool unique = (bool) reader.GetMappedValue(7, 3);
                    bool primary = (bool) reader.GetMappedValue(8, 3);
                    int type = (int) reader.GetMappedValue(9, 11);
                    string extra = (string) reader.GetMappedValue(10, 16);
                    result.Q(new IIndexEntry(catalog, schema, table, indexName, column, unique, primary, type, sortOrder, ordinal, parser.ParseConnectionString(extra)));
                }
                IIndexEntry[] entries = result.GetColumnInfoArray();
                return entries;
            }
        }
        /// <summary>
        /// Wraps one statement with its parameters and keeps the cursor and reader of its last
        /// Execute so that Release can close them. Callers run Execute, read all rows, then call
        /// Release in a finally.
        /// </summary>
        internal sealed class CacheCommand {
            private readonly CommandParameter statement;
            private readonly ExecutionContext parameters;
            private IResultCursor cursor;
            private DataReader reader;
            public CacheCommand(CommandParameter statement, ExecutionContext parameters) {
                this.statement  = statement;
                this.parameters = parameters;
            }
            /// <summary>
            /// Opens a cursor for the statement through source.oG, then gets the reader from
            /// source.lu with the parameters. Calling it twice keeps only the second pair for
            /// Release.
            /// </summary>
            public DataReader Execute(IExecutionSource source) {
                cursor    = source.oG(new DbRequest(statement, 1));
                reader    = source.lu(cursor, parameters, 0);
                DataReader result    = reader;
                return result;
            }
            /// <summary>
            /// Closes the reader, then calls Reset on the cursor, ignoring exceptions from either.
            /// Calling it from a finally after a failed Execute therefore raises nothing from these
            /// two calls.
            /// </summary>
            public void Release() {
                bool skip = reader == null;
                if (!skip) {
                    try {
                        reader.Close();
                    } catch (System.Exception) {
                    }
                }
                skip = cursor == null;
                if (!skip) {
                    try {
                        cursor.Reset();
                    } catch (System.Exception) {
                    }
                }
            }
        }
    }

}
