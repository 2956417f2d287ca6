/*
 * Puts a cache in front of a live metadata provider. Each request for the catalog, schemas,
 * tables, columns, indexes, procedures or procedure parameters is answered from a SchemaReaderBase
 * when that kind's switch is on, and goes straight to the source provider when it is off. The
 * switches are computed once from the connection settings in the constructor. A cached lookup
 * moves through up to four stages: an unlocked read when the reader's row-count bit is set, a read
 * under the object ExecuteQuery returns for that level, a retry under the ROOT object, and a live
 * fetch written back under the object ExecuteCommand returns. A PairItem thrown by a reader Get
 * call sends control to the next stage or to a private Load helper, and a null result is a plain
 * miss. Initialize must run before any cached call, because it creates the reader that every
 * cached path uses, and Shutdown resets that reader.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// All seven metadata methods read the same reader field, so an entry written by one call is
    /// visible to later calls through this context.
    /// </summary>
    class MetadataCacheContext : MetadataProviderBase
    {
        /// <summary>
        /// Used for logging through Tl, for reading the prefetch options and for building the
        /// reader in Initialize; ContainsOption and Initialize cast it to AdapterOptions.
        /// </summary>
        private IConnectionSettings settings;

        /// <summary>
        /// The metadata store. It stays null until Initialize succeeds, and each cached lookup
        /// copies it into a local before use.
        /// </summary>
        private SchemaReaderBase cache;

        /// <summary>
        /// The live provider that answers cache misses and every request whose cache switch is off;
        /// Initialize throws if it is null.
        /// </summary>
        private BaseProvider source;

        /// <summary>
        /// Optional source of the table-type names that count as tables. It is set in Initialize
        /// and consulted by TableTypeOf, which uses a fixed comparison when it is null.
        /// </summary>
        private ITableListProvider tableListProvider;

        /// <summary>
        /// Per-kind switches from CreateSettings. GetCatalog uses IsNullable, GetSchema
        /// IsPrimaryKey, GetTables IsIdentity, GetColumns IsHidden, GetIndexes IsReadOnly,
        /// GetProcedures IsComputed and GetProcedureParameters IsAutoIncrement.
        /// </summary>
        private ColumnFlags cacheFlags;

        /// <summary>
        /// Stores the settings and the source, and computes the cache switches at once, so later
        /// changes to the connection properties do not change which kinds are cached; the reader
        /// itself is not created until Initialize.
        /// </summary>
        public MetadataCacheContext(IConnectionSettings connection, BaseProvider provider) : base(connection, provider)
        {
            settings = connection;
            source = provider;
            this.cacheFlags = CreateSettings(connection);
        }

        /// <summary>
        /// Returns the catalog list, preferring cached entries. The other Get methods repeat this
        /// same four-stage flow with their own level name and reader calls.
        /// </summary>
        public override TypeNameKey[] GetCatalog()
        {
            // With catalog caching off the reader is never touched, so this path works even before
            // Initialize.
            if (!this.cacheFlags.IsNullable)
            {
                return source.GetCatalog();
            }
            SchemaReaderBase reader = cache;
            TypeNameKey[] result = null;
            object writeLock = null;
            // Fast path: when the reader's row-count bit is set, an unlocked read is tried first.
            // A PairItem here takes the write object early and hands the locked read or live fetch
            // to LoadCatalog.
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetSchemas();
                }
                catch (PairItem)
                {
                    // Kept in writeLock so the final store below reuses this object instead of
                    // asking for another one.
                    writeLock = reader.ExecuteCommand("CATALOG", null, null, null);
                    result = this.LoadCatalog();
                }
                // A null result, whether from the cache or from LoadCatalog, falls through to the
                // locked stages below instead of counting as an answer.
                if (result != null)
                {
                    // result.Length cannot fail here because result was just checked to be
                    // non-null.
                    settings.Tl(LogFormat.k("Retrieved catalog from MetaCache Success: {0} results", new object[] { result.Length }), 2, "META", "Schema");
                    return result;
                }
            }
            // Second try under the CATALOG read object. A PairItem is ignored here because the
            // ROOT stage repeats the read and records the failure.
            object readLock = reader.ExecuteQuery("CATALOG", null, null, null);
            lock (readLock)
            {
                try
                {
                    result = reader.GetSchemas();
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved catalog from MetaCache Success: {0} results", new object[] { result.Length }), 2, "META", "Schema");
                return result;
            }
            // Third stage. The re-read, the live fetch and the store all happen while the ROOT
            // object is held, so the store is finished before that lock is released.
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetSchemas();
                }
                catch (PairItem)
                {
                    // A PairItem at this stage is remembered so the parent link is created with
                    // QueryObjects before the entry is stored.
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved catalog from MetaCache Success: {0} results", new object[] { result.Length }), 2, "META", "Schema");
                    return result;
                }
                // Live fetch. Its result may be null; it is stored as is, and the log reports 0
                // results in that case.
                result = source.GetCatalog();
                settings.Tl(LogFormat.k("Retrieved catalog from LiveServer Success: {0} results", new object[] { result == null ? 0 : result.Length }), 2, "META", "Schema");
                // Reuses the write object taken in the fast path when there was one, so both paths
                // lock the same object for this key.
                if (writeLock == null)
                {
                    writeLock = reader.ExecuteCommand("CATALOG", null, null, null);
                }
                lock (writeLock)
                {
                    if (missingParent)
                    {
                        // Passes ROOT as the parent level and CATALOG as the child level, the same
                        // level names used to request the lock objects.
                        reader.QueryObjects(null, null, null, "ROOT", "CATALOG");
                    }
                    reader.SetSchemas(result);
                    settings.Tl(LogFormat.k("Inserted catalog into MetaCache Success: {0} results", new object[] { result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the schemas of one catalog through the same stages as GetCatalog, keyed by
        /// catalog. The catalog may be null and is then logged as &lt;NULL&gt;.
        /// </summary>
        public override NamedDescriptor[] GetSchema(string catalog)
        {
            // CreateSettings sets IsPrimaryKey from the same schema setting as IsNullable, so
            // catalog and schema caching are switched on and off together.
            if (!this.cacheFlags.IsPrimaryKey)
            {
                return source.GetSchema(catalog);
            }
            SchemaReaderBase reader = cache;
            NamedDescriptor[] result = null;
            object writeLock = null;
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetColumns(catalog);
                }
                catch (PairItem)
                {
                    writeLock = reader.ExecuteCommand("SCHEMA", catalog, null, null);
                    // LoadSchema repeats the read under the SCHEMA object; on a PairItem it
                    // fetches from source and stores the result under the ROOT and write objects.
                    result = this.LoadSchema(catalog);
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }
            object readLock = reader.ExecuteQuery("SCHEMA", catalog, null, null);
            lock (readLock)
            {
                try
                {
                    result = reader.GetColumns(catalog);
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result.Length }), 2, "META", "Schema");
                return result;
            }
            // Unlike the first two stages, a PairItem here is recorded so the CATALOG-to-SCHEMA
            // parent link is added before the entry is stored.
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetColumns(catalog);
                }
                catch (PairItem)
                {
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result.Length }), 2, "META", "Schema");
                    return result;
                }
                result = source.GetSchema(catalog);
                settings.Tl(LogFormat.k("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result == null ? 0 : result.Length }), 2, "META", "Schema");
                if (writeLock == null)
                {
                    writeLock = reader.ExecuteCommand("SCHEMA", catalog, null, null);
                }
                lock (writeLock)
                {
                    if (missingParent)
                    {
                        reader.QueryObjects(catalog, null, null, "CATALOG", "SCHEMA");
                    }
                    reader.SetColumns(catalog, result);
                    settings.Tl(LogFormat.k("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
                return result;
            }
        }

        /// <summary>
        /// Returns tables for a catalog, schema and table name. It widens the cache key for types
        /// and for the live fetch, then narrows the returned list to the requested types.
        /// </summary>
        public override CacheKey[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            if (!this.cacheFlags.IsIdentity)
            {
                return source.GetTables(catalog, schema, table, tableTypes);
            }
            // cachedTypes is the type list used in the cache key and in the live fetch. It stays
            // null when tableTypes is null or when both Tables and Views are prefetched. A single
            // requested type keeps the same array. Two or more types become null, so one all-types
            // entry serves every mix. Example: {"TABLE","VIEW"} with no prefetch option gives
            // null, and FilterByType later keeps only rows whose alias is TABLE or VIEW.
            string[] cachedTypes = null;
            if (tableTypes != null && (!this.ContainsOption("Tables") || !this.ContainsOption("Views")))
            {
                if (tableTypes.Length == 1)
                {
                    cachedTypes = tableTypes;
                }
                else
                {
                    cachedTypes = null;
                }
            }
            SchemaReaderBase reader = cache;
            CacheKey[] result = null;
            object writeLock = null;
            // Fast path as in GetCatalog. On a PairItem, LoadTables gets cachedTypes, so whatever
            // it returns still needs the type filter below.
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetForeignKeys(catalog, schema, table, cachedTypes);
                }
                catch (PairItem)
                {
                    writeLock = reader.ExecuteCommand("TABLE", catalog, schema, table);
                    result = LoadTables(catalog, schema, table, cachedTypes);
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, (cachedTypes == null) ? "<NULL>" : cachedTypes[0], result.Length }), 2, "META", "Schema");
                    // This is a reference comparison. The two differ only when cachedTypes was set
                    // to null for a non-null tableTypes, so FilterByType never receives a null
                    // type list.
                    if (cachedTypes != tableTypes)
                    {
                        result = this.FilterByType(result, tableTypes);
                    }
                    return result;
                }
            }
            // Read under the TABLE object, keyed by the caller's catalog, schema and table; the
            // types take part only in the reader call.
            object readLock = reader.ExecuteQuery("TABLE", catalog, schema, table);
            lock (readLock)
            {
                try
                {
                    result = reader.GetForeignKeys(catalog, schema, table, cachedTypes);
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, (cachedTypes == null) ? "<NULL>" : cachedTypes[0], result.Length }), 2, "META", "Schema");
                if (cachedTypes != tableTypes)
                {
                    result = this.FilterByType(result, tableTypes);
                }
                return result;
            }
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetForeignKeys(catalog, schema, table, cachedTypes);
                }
                catch (PairItem)
                {
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, (cachedTypes == null) ? "<NULL>" : cachedTypes[0], result.Length }), 2, "META", "Schema");
                    if (cachedTypes != tableTypes)
                    {
                        result = this.FilterByType(result, tableTypes);
                    }
                    return result;
                }
                // The live request is broader than the cached one. The table name is dropped
                // unless name filtering or a table filter is switched on, so one fetch fills the
                // entry for the whole schema.
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = null;
                bool filterByName = FeatureSwitches.Current2.i(SettingKey.FilterTablesByName, false);
                bool hasTableFilter = !(FeatureSwitches.Current2.k(SettingKey.TableFilter) == null);
                if (filterByName || hasTableFilter)
                {
                    liveTable = table;
                }
                // When prefetching covers every requested type, the catalog and schema are cleared
                // too, so the full table list is fetched and stored under null keys.
                if (ShouldFetchAll(tableTypes))
                {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }
                result = source.GetTables(liveCatalog, liveSchema, liveTable, cachedTypes);
                if (writeLock == null)
                {
                    // The write object is keyed by the caller's arguments, while the stored entry
                    // below uses the live keys; the log lines also report the caller's table name.
                    writeLock = reader.ExecuteCommand("TABLE", catalog, schema, table);
                }
                lock (writeLock)
                {
                    settings.Tl(LogFormat.k("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, (cachedTypes == null) ? "<NULL>" : cachedTypes[0], result == null ? 0 : result.Length }), 2, "META", "Schema");
                    if (missingParent)
                    {
                        reader.QueryObjects(liveCatalog, liveSchema, liveTable, "SCHEMA", "TABLE");
                    }
                    // Stored under the live keys rather than the caller's, so the entry matches
                    // the broadened fetch that produced it.
                    reader.SetForeignKeys(liveCatalog, liveSchema, liveTable, cachedTypes, result);
                    settings.Tl(LogFormat.k("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, (cachedTypes == null) ? "<NULL>" : cachedTypes[0], result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
                // Only on this path can result be null, so the filter is guarded here; the earlier
                // return paths already checked it.
                if (cachedTypes != tableTypes && result != null)
                {
                    result = this.FilterByType(result, tableTypes);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns column metadata for a table. The Columns prefetch option turns a single-table
        /// miss into a fetch of every column.
        /// </summary>
        public override ColumnMetadata[] GetColumns(string catalog, string schema, string table)
        {
            if (!this.cacheFlags.IsHidden)
            {
                return source.GetColumns(catalog, schema, table);
            }
            SchemaReaderBase reader = cache;
            ColumnMetadata[] result = null;
            object writeLock = null;
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetRoutines(catalog, schema, table);
                }
                catch (PairItem)
                {
                    writeLock = reader.ExecuteCommand("COLUMNS", catalog, schema, table);
                    result = this.LoadColumns(catalog, schema, table);
                    // With Columns prefetched, LoadColumns may have stored a server-wide entry and
                    // returned every column, so the cache is read again with the caller's keys to
                    // narrow the result.
                    if (this.ContainsOption("Columns"))
                    {
                        result = reader.GetRoutines(catalog, schema, table);
                    }
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }
            object readLock = reader.ExecuteQuery("COLUMNS", catalog, schema, table);
            lock (readLock)
            {
                try
                {
                    result = reader.GetRoutines(catalog, schema, table);
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                return result;
            }
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetRoutines(catalog, schema, table);
                }
                catch (PairItem)
                {
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = table;
                // With Columns prefetched, the live call, the parent link and the store all use
                // null keys, so one round trip fills columns for every table.
                bool fetchAll = this.ContainsOption("Columns");
                if (fetchAll)
                {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }
                result = source.GetColumns(liveCatalog, liveSchema, liveTable);
                settings.Tl(LogFormat.k("Retrieved column schema from LiveServer: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result == null ? 0 : result.Length }), 2, "META", "Schema");
                if (writeLock == null)
                {
                    writeLock = reader.ExecuteCommand("COLUMNS", catalog, schema, table);
                }
                lock (writeLock)
                {
                    if (missingParent)
                    {
                        reader.QueryObjects(liveCatalog, liveSchema, liveTable, "TABLE", "COLUMNS");
                    }
                    reader.SetRoutines(liveCatalog, liveSchema, liveTable, result);
                    settings.Tl(LogFormat.k("Inserted column schema into MetaCache: [{0}] Success: {1} results", new object[] { liveCatalog == null ? "<NULL>" : liveCatalog, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
                // Re-reads with the original keys after the server-wide store, so the caller gets
                // only the requested table's columns instead of the full list.
                if (fetchAll)
                {
                    result = reader.GetRoutines(catalog, schema, table);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns index metadata through the same stages as GetCatalog, keyed by catalog, schema
        /// and table and gated by IsReadOnly. The live call here and in LoadIndexes uses the
        /// caller's keys unchanged.
        /// </summary>
        public override ColumnSpec[] GetIndexes(string catalog, string schema, string table)
        {
            if (!this.cacheFlags.IsReadOnly)
            {
                return source.GetIndexes(catalog, schema, table);
            }
            SchemaReaderBase reader = cache;
            ColumnSpec[] result = null;
            object writeLock = null;
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetChecks(catalog, schema, table);
                }
                catch (PairItem)
                {
                    writeLock = reader.ExecuteCommand("INDEXES", catalog, schema, table);
                    result = LoadIndexes(catalog, schema, table);
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }
            object readLock = reader.ExecuteQuery("INDEXES", catalog, schema, table);
            lock (readLock)
            {
                try
                {
                    result = reader.GetChecks(catalog, schema, table);
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                return result;
            }
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetChecks(catalog, schema, table);
                }
                catch (PairItem)
                {
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }
                result = source.GetIndexes(catalog, schema, table);
                settings.Tl(LogFormat.k("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result == null ? 0 : result.Length }), 2, "META", "Schema");
                if (writeLock == null)
                {
                    writeLock = reader.ExecuteCommand("INDEXES", catalog, schema, table);
                }
                lock (writeLock)
                {
                    if (missingParent)
                    {
                        // TABLE is the parent level here, so a missing table entry is linked
                        // before the index entry is written.
                        reader.QueryObjects(catalog, schema, table, "TABLE", "INDEXES");
                    }
                    reader.SetChecks(catalog, schema, table, result);
                    settings.Tl(LogFormat.k("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
                return result;
            }
        }

        /// <summary>
        /// Returns procedures matching catalog, schema and procedure name through the same stages,
        /// gated by IsComputed, with SCHEMA as the parent level.
        /// </summary>
        public override ModuleDescriptor[] GetProcedures(string catalog, string schema, string procedure)
        {
            if (!this.cacheFlags.IsComputed)
            {
                return source.GetProcedures(catalog, schema, procedure);
            }
            SchemaReaderBase reader = cache;
            ModuleDescriptor[] result = null;
            object writeLock = null;
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetTriggers(catalog, schema, procedure);
                }
                catch (PairItem)
                {
                    writeLock = reader.ExecuteCommand("PROCEDURE", catalog, schema, procedure);
                    result = LoadProcedures(catalog, schema, procedure);
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }
            object readLock = reader.ExecuteQuery("PROCEDURE", catalog, schema, procedure);
            lock (readLock)
            {
                try
                {
                    result = reader.GetTriggers(catalog, schema, procedure);
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                return result;
            }
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetTriggers(catalog, schema, procedure);
                }
                catch (PairItem)
                {
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }
                result = source.GetProcedures(catalog, schema, procedure);
                settings.Tl(LogFormat.k("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 2, "META", "Schema");
                if (writeLock == null)
                {
                    writeLock = reader.ExecuteCommand("PROCEDURE", catalog, schema, procedure);
                }
                lock (writeLock)
                {
                    if (missingParent)
                    {
                        reader.QueryObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                    }
                    reader.SetTriggers(catalog, schema, procedure, result);
                    settings.Tl(LogFormat.k("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the parameters of matching procedures through the same stages, gated by
        /// IsAutoIncrement, with PROCEDURE as the parent level of PARAMETERS.
        /// </summary>
        public override ScanSettings[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            if (!this.cacheFlags.IsAutoIncrement)
            {
                return source.GetProcedureParameters(catalog, schema, procedure);
            }
            SchemaReaderBase reader = cache;
            ScanSettings[] result = null;
            object writeLock = null;
            if (HasFlag(reader, LongConstants.One))
            {
                try
                {
                    result = reader.GetConstraints(catalog, schema, procedure);
                }
                catch (PairItem)
                {
                    writeLock = reader.ExecuteCommand("PARAMETERS", catalog, schema, procedure);
                    result = this.LoadProcedureParameters(catalog, schema, procedure);
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }
            object readLock = reader.ExecuteQuery("PARAMETERS", catalog, schema, procedure);
            lock (readLock)
            {
                try
                {
                    result = reader.GetConstraints(catalog, schema, procedure);
                }
                catch (PairItem)
                {
                }
            }
            if (result != null)
            {
                settings.Tl(LogFormat.k("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                return result;
            }
            object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missingParent = false;
                try
                {
                    result = reader.GetConstraints(catalog, schema, procedure);
                }
                catch (PairItem)
                {
                    missingParent = true;
                }
                if (result != null)
                {
                    settings.Tl(LogFormat.k("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }
                result = source.GetProcedureParameters(catalog, schema, procedure);
                settings.Tl(LogFormat.k("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 2, "META", "Schema");
                if (writeLock == null)
                {
                    writeLock = reader.ExecuteCommand("PARAMETERS", catalog, schema, procedure);
                }
                lock (writeLock)
                {
                    if (missingParent)
                    {
                        reader.QueryObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                    }
                    reader.SetConstraints(catalog, schema, procedure, result);
                    settings.Tl(LogFormat.k("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 1, "META", "Schema");
                }
                return result;
            }
        }

        /// <summary>
        /// Creates and initializes the reader. It must run before any lookup whose cache switch is
        /// on, since those paths use cache directly.
        /// </summary>
        public override void Initialize()
        {
            if (source == null)
            {
                // Checked first, because every miss and every uncached kind is forwarded to
                // source.
                throw new SinkException("MetadataCacheContext", "There is no source DataContext!");
            }
            try
            {
                // Fetched through the settings; a null result is kept and leaves TableTypeOf on
                // its fixed comparison.
                tableListProvider = (ITableListProvider)settings.Hz(typeof(ITableListProvider));
                // The factory builds the reader from the same settings, and the reader's own
                // Initialize runs before the field is used by any lookup.
                cache = new MetadataCacheFactory().CreateMetadata(settings);
                cache.Initialize();
            }
            catch (Exception ex)
            {
                // A failure is written to the adapter's log sink when one exists, then rethrown
                // wrapped with the same text and the original as inner exception.
                ILogSink logSink = ((AdapterOptions)settings).HQ();
                if (logSink != null)
                {
                    logSink.LogText(1, "MetadataCacheContext", StringUtil.vb(ex));
                }
                throw new Exception(StringUtil.vb(ex), ex);
            }
        }

        /// <summary>
        /// Resets the reader if Initialize created one. The field is not cleared, so the same
        /// reader object stays referenced.
        /// </summary>
        public override void Shutdown()
        {
            if (cache != null)
            {
                cache.Reset2();
            }
        }

        /// <summary>
        /// Maps each metadata kind to its switches: Schema sets IsNullable and IsPrimaryKey, Table
        /// sets IsUnique and IsIdentity, and Column, Procedure, ProcedureParameter and Index set
        /// one flag each. It is public and static, so the switches can be computed from settings
        /// alone.
        /// </summary>
        public static ColumnFlags CreateSettings(IConnectionSettings connection)
        {
            ColumnFlags flags = new ColumnFlags();
            flags.IsNullable = flags.IsPrimaryKey = IsCacheEnabled(MetadataKind.Schema, connection);
            flags.IsUnique = flags.IsIdentity = IsCacheEnabled(MetadataKind.Table, connection);
            flags.IsHidden = IsCacheEnabled(MetadataKind.Column, connection);
            flags.IsComputed = IsCacheEnabled(MetadataKind.Procedure, connection);
            flags.IsAutoIncrement = IsCacheEnabled(MetadataKind.ProcedureParameter, connection);
            flags.IsReadOnly = IsCacheEnabled(MetadataKind.Index, connection);
            return flags;
        }

        /// <summary>
        /// Gives internal callers the reader itself; it returns null before Initialize.
        /// </summary>
        internal SchemaReaderBase GetCache()
        {
            return cache;
        }

        /// <summary>
        /// Checks whether the PrefetchMetadata setting lists the given name, such as Tables, Views
        /// or Columns. A null or empty list yields false, and a Qf result above -1 counts as found.
        /// </summary>
        protected internal bool ContainsOption(string option)
        {
            string[] options = (string[])((AdapterOptions)settings).HD(SettingKey.PrefetchMetadata);
            if (options != null && options.Length > 0)
            {
                return StringUtil.Qf(options, option) > -1;
            }
            return false;
        }

        /// <summary>
        /// Classifies a table-type name as T or V; ShouldFetchAll uses the result to decide whether
        /// prefetching covers a request.
        /// </summary>
        protected internal string TableTypeOf(string tableType)
        {
            // With a list provider, a name found in its bH list is T and any other name is V.
            if (tableListProvider != null)
            {
                string[] tableTypes = tableListProvider.bH();
                if (StringUtil.Qf(tableTypes, tableType) <= -1)
                {
                    return "V";
                }
                return "T";
            }
            // Without a list provider, only a name that StringUtil.Qn matches against TABLE is T.
            if (!StringUtil.Qn("TABLE", tableType))
            {
                return "V";
            }
            return "T";
        }

        /// <summary>
        /// Reads whether caching is on for one metadata kind; Catalog and Schema share one branch.
        /// </summary>
        private static bool IsCacheEnabled(MetadataKind kind, IConnectionSettings connection)
        {
            switch (kind)
            {
                case MetadataKind.Catalog:
                case MetadataKind.Schema:
                    {
                        // The singular key is checked first, then the plural one, then the
                        // SettingKey default, which is true unless set. A set value is parsed by
                        // QX with the default as fallback, and any exception returns the default.
                        // Example: cachemetadataschema unset and cachemetadataschemas set to a
                        // value QX reads as false gives false.
                        string schemaValue = connection.Hb("cachemetadataschema");
                        string schemasValue = connection.Hb("cachemetadataschemas");
                        bool defaultValue = connection.Gy(SettingKey.CacheMetadataSchemas, true);
                        try
                        {
                            if (!StringUtil.yv(schemaValue))
                            {
                                return StringUtil.QX(schemaValue, defaultValue);
                            }
                            if (!StringUtil.yv(schemasValue))
                            {
                                return StringUtil.QX(schemasValue, defaultValue);
                            }
                            return defaultValue;
                        }
                        catch (Exception)
                        {
                            return defaultValue;
                        }
                    }
                case MetadataKind.Table:
                    {
                        // Same singular-then-plural order as the schema branch, using the table
                        // keys and the CacheMetadataTables default.
                        string tableValue = connection.Hb("cachemetadatatable");
                        string tablesValue = connection.Hb("cachemetadatatables");
                        bool defaultValue2 = connection.Gy(SettingKey.CacheMetadataTables, true);
                        try
                        {
                            if (!StringUtil.yv(tableValue))
                            {
                                return StringUtil.QX(tableValue, defaultValue2);
                            }
                            if (!StringUtil.yv(tablesValue))
                            {
                                return StringUtil.QX(tablesValue, defaultValue2);
                            }
                            return defaultValue2;
                        }
                        catch (Exception)
                        {
                            return defaultValue2;
                        }
                    }
                // These kinds read a single key through Vz, with the matching SettingKey value
                // (true unless set) as the fallback.
                case MetadataKind.Column:
                    return connection.Vz("cachemetadatatablecolumns", connection.Gy(SettingKey.CacheMetadataTableColumns, true));
                case MetadataKind.Procedure:
                    return connection.Vz("cachemetadataprocedures", connection.Gy(SettingKey.CacheMetadataProcedures, true));
                case MetadataKind.ProcedureParameter:
                    return connection.Vz("cachemetadataprocedureparameters", connection.Gy(SettingKey.CacheMetadataProcedureParameters, true));
                case MetadataKind.Index:
                    {
                        // Same singular-then-plural order, using the index keys and the
                        // CacheMetadataIndexes default.
                        string indexValue = connection.Hb("cachemetadataindex");
                        string indexesValue = connection.Hb("cachemetadataindexes");
                        bool defaultValue3 = connection.Gy(SettingKey.CacheMetadataIndexes, true);
                        try
                        {
                            if (!StringUtil.yv(indexValue))
                            {
                                return StringUtil.QX(indexValue, defaultValue3);
                            }
                            if (!StringUtil.yv(indexesValue))
                            {
                                return StringUtil.QX(indexesValue, defaultValue3);
                            }
                            return defaultValue3;
                        }
                        catch (Exception)
                        {
                            return defaultValue3;
                        }
                    }
                // Kinds with no branch of their own are not cached.
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when the reader's GetRowCount value shares any bit with flag. Example: binary 110
        /// against a flag of binary 010 gives true, and against 001 gives false.
        /// </summary>
        private static bool HasFlag(SchemaReaderBase reader, long flag)
        {
            if ((reader.GetRowCount() & flag) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by the fast path after an unlocked read threw PairItem. It retries the read under
        /// the CATALOG read object; if that also throws, it fetches from source and stores the
        /// result under the ROOT and write objects.
        /// </summary>
        private TypeNameKey[] LoadCatalog()
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("CATALOG", null, null, null);
                lock (readLock)
                {
                    TypeNameKey[] result = reader.GetSchemas();
                    // A null cached result leaves the lock and returns null, so GetCatalog moves
                    // on to its locked stages.
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    // There is no re-read under ROOT here: the live result goes straight to the
                    // store, and the parent link is added in every case.
                    TypeNameKey[] liveResult = source.GetCatalog();
                    object writeLock = reader.ExecuteCommand("CATALOG", null, null, null);
                    lock (writeLock)
                    {
                        reader.QueryObjects(null, null, null, "ROOT", "CATALOG");
                        reader.SetSchemas(liveResult);
                    }
                    return liveResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape as LoadCatalog for one catalog's schemas; a PairItem leads to a live fetch
        /// stored with a CATALOG-to-SCHEMA parent link.
        /// </summary>
        private NamedDescriptor[] LoadSchema(string catalog)
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("SCHEMA", catalog, null, null);
                lock (readLock)
                {
                    NamedDescriptor[] result = reader.GetColumns(catalog);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    NamedDescriptor[] result = source.GetSchema(catalog);
                    object writeLock = reader.ExecuteCommand("SCHEMA", null, null, null);
                    lock (writeLock)
                    {
                        reader.QueryObjects(catalog, null, null, "CATALOG", "SCHEMA");
                        reader.SetColumns(catalog, result);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape for columns. When Columns is prefetched, the fallback clears all three keys
        /// before fetching and storing, so the array returned holds every column and GetColumns
        /// narrows it with another read.
        /// </summary>
        private ColumnMetadata[] LoadColumns(string catalog, string schema, string table)
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("COLUMNS", catalog, schema, table);
                lock (readLock)
                {
                    ColumnMetadata[] result = reader.GetRoutines(catalog, schema, table);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                bool fetchAll = this.ContainsOption("Columns");
                if (fetchAll)
                {
                    // Clearing the parameters changes the keys used by QueryObjects and
                    // SetRoutines as well as by the live call.
                    catalog = null;
                    schema = null;
                    table = null;
                }
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    ColumnMetadata[] result = source.GetColumns(catalog, schema, table);
                    object writeLock = reader.ExecuteCommand("TABLE", null, null, null);
                    lock (writeLock)
                    {
                        reader.QueryObjects(catalog, schema, table, "TABLE", "COLUMNS");
                        reader.SetRoutines(catalog, schema, table, result);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape for indexes, using the caller's keys for both the live fetch and the store.
        /// </summary>
        private ColumnSpec[] LoadIndexes(string catalog, string schema, string table)
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("INDEXES", catalog, schema, table);
                lock (readLock)
                {
                    ColumnSpec[] result = reader.GetChecks(catalog, schema, table);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    ColumnSpec[] result = source.GetIndexes(catalog, schema, table);
                    object writeLock = reader.ExecuteCommand("TABLE", null, null, null);
                    lock (writeLock)
                    {
                        reader.QueryObjects(catalog, schema, table, "TABLE", "INDEXES");
                        reader.SetChecks(catalog, schema, table, result);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape for tables, with the key widening GetTables uses on its final stage. The live
        /// fetch runs while both the ROOT and write objects are held.
        /// </summary>
        private CacheKey[] LoadTables(string catalog, string schema, string table, string[] tableTypes)
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("TABLE", catalog, schema, table);
                lock (readLock)
                {
                    CacheKey[] result = reader.GetForeignKeys(catalog, schema, table, tableTypes);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                // Mirrors GetTables: the table name is kept only with name filtering or a table
                // filter, and prefetching that covers the types clears all three keys.
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = null;
                bool filterByName = FeatureSwitches.Current2.i(SettingKey.FilterTablesByName, false);
                bool hasTableFilter = !(FeatureSwitches.Current2.k(SettingKey.TableFilter) == null);
                if (filterByName || hasTableFilter)
                {
                    liveTable = table;
                }
                if (ShouldFetchAll(tableTypes))
                {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    object writeLock = reader.ExecuteCommand("TABLE", null, null, null);
                    lock (writeLock)
                    {
                        // tableTypes is the cachedTypes value passed by GetTables, so this result
                        // is unfiltered by type and GetTables applies FilterByType.
                        CacheKey[] result = source.GetTables(liveCatalog, liveSchema, liveTable, tableTypes);
                        reader.QueryObjects(liveCatalog, liveSchema, liveTable, "SCHEMA", "TABLE");
                        reader.SetForeignKeys(liveCatalog, liveSchema, liveTable, tableTypes, result);
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape for procedures, linking entries under the SCHEMA level.
        /// </summary>
        private ModuleDescriptor[] LoadProcedures(string catalog, string schema, string procedure)
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("PROCEDURE", catalog, schema, procedure);
                lock (readLock)
                {
                    ModuleDescriptor[] result = reader.GetTriggers(catalog, schema, procedure);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    ModuleDescriptor[] result = source.GetProcedures(catalog, schema, procedure);
                    object writeLock = reader.ExecuteCommand("PROCEDURE", null, null, null);
                    lock (writeLock)
                    {
                        reader.QueryObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                        reader.SetTriggers(catalog, schema, procedure, result);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads and writes parameter entries under read, root and write locks, like the other
        /// Load methods.
        /// </summary>
        private ScanSettings[] LoadProcedureParameters(string catalog, string schema, string procedure)
        {
            SchemaReaderBase reader = cache;
            try
            {
                object readLock = reader.ExecuteQuery("PARAMETERS", catalog, schema, procedure);
                lock (readLock)
                {
                    ScanSettings[] result = reader.GetConstraints(catalog, schema, procedure);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (PairItem)
            {
                object rootLock = reader.ExecuteQuery("ROOT", null, null, null);
                lock (rootLock)
                {
                    ScanSettings[] result = source.GetProcedureParameters(catalog, schema, procedure);
                    // The write object is requested with the caller's full key, the same key
                    // GetProcedureParameters uses for its own write object.
                    object writeLock = reader.ExecuteCommand("PARAMETERS", catalog, schema, procedure);
                    lock (writeLock)
                    {
                        reader.QueryObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                        reader.SetConstraints(catalog, schema, procedure, result);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new array holding each entry whose GetAlias value StringUtil.QI finds in
        /// tableTypes. Callers pass a non-null tables array and a non-null type list.
        /// </summary>
        private CacheKey[] FilterByType(CacheKey[] tables, string[] tableTypes)
        {
            TableInfoCollection filtered = new TableInfoCollection();
            for (int index = 0; index < tables.Length; index++)
            {
                CacheKey entry = tables[index];
                if (StringUtil.QI(tableTypes, entry.GetAlias()))
                {
                    filtered.M(entry);
                }
            }
            return filtered.GetAllTables();
        }

        /// <summary>
        /// Decides whether a table lookup may ignore catalog, schema and name and fetch the whole
        /// table list instead.
        /// </summary>
        private bool ShouldFetchAll(string[] tableTypes)
        {
            bool allTables = this.ContainsOption("Tables");
            bool allViews = this.ContainsOption("Views");
            // Both Tables and Views prefetched covers every type, whatever tableTypes holds.
            if (allTables && allViews)
            {
                return true;
            }
            // Only Tables prefetched: the answer is true for a null or empty type list, or when
            // every listed type classifies as T. Example: for types {A, B} where TableTypeOf gives
            // T for A and V for B, the loop returns false at B.
            if (allTables)
            {
                if (tableTypes == null)
                {
                    return true;
                }
                for (int index = 0; index < tableTypes.Length; index++)
                {
                    if (!StringUtil.Qn("T", TableTypeOf(tableTypes[index])))
                    {
                        return false;
                    }
                }
                return true;
            }
            // Same rule for Views alone, requiring every listed type to classify as V.
            if (allViews)
            {
                if (tableTypes == null)
                {
                    return true;
                }
                for (int index = 0; index < tableTypes.Length; index++)
                {
                    if (!StringUtil.Qn("V", TableTypeOf(tableTypes[index])))
                    {
                        return false;
                    }
                }
                return true;
            }
            // Without a Tables or Views prefetch option, the caller's keys are kept.
            return false;
        }
    }
}
