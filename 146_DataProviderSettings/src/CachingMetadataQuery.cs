/*
 * Puts a metadata cache in front of another provider context. Lookups for catalogs, schemas,
 * tables, procedures, columns, indexes and procedure parameters are answered from a shared cache
 * entry when caching for that kind is enabled, and otherwise go straight to the next context.
 * Entries live in a static map keyed by a string built from the connection's properties, so
 * instances whose connections yield the same key share one entry. On a miss, a cached lookup takes
 * a lock object from the entry, reads again, queries the next context, and stores the result under
 * a second lock object taken inside the first. Statement, transaction and connection calls are
 * forwarded unchanged, and every method tolerates a missing next context.
 */
namespace DataProviderSettings
{
    using System;

    internal class CachingMetadataQuery : ProviderContext
    {
        /// <summary>
        /// When true, each call that goes to the next context first writes a trace line to the
        /// console.
        /// </summary>
        private static bool debugEnabled = false;
        /// <summary>
        /// Handed to every cache entry this instance creates; it comes from the schemacacheduration
        /// setting, with 3600 as the fallback.
        /// </summary>
        private int cacheDuration;
        /// <summary>
        /// Static map from cache key to entry, shared by all instances. The map object itself is
        /// the lock used when entries are created under contention, checked in the constructor,
        /// removed or purged.
        /// </summary>
        private static ColumnMap<string, MetaCache2> sharedCaches = new ColumnMap<string, MetaCache2>();
        /// <summary>
        /// GetCatalogs() - Use the catalogs cache for the Catalogs.
        /// GetSchemas() - Use the schemas cache for schemas.
        /// GetTables() - Use the tables cache for GetTables.
        /// GetProcedures() - Use the procedures cache for GetProcedures.
        /// GetColumns() - Use the columns cache for GetColumns.
        /// GetIndexes() - Use the indexes cache for GetIndexes.
        /// GetProcedureParameters() - Use the procedure parameters cache for GetProcedureParameters.
        /// </summary>
        private CacheSettings cacheSettings;
        /// <summary>
        /// CacheKey is an instance field because the connection may not be open and this can change.
        /// </summary>
        protected internal string CacheKey;
        /// <summary>
        /// The constructor's IDataSource cast to this concrete connection type, so any other
        /// implementation makes construction throw InvalidCastException. Every setting, option and
        /// key lookup in this class reads from it.
        /// </summary>
        protected internal SageConnection ConnectionProperties;
        /// <summary>
        /// The wrapped context. Cache misses and uncached calls go to it; when it is null, the
        /// metadata getters return empty arrays and the other calls return null or do nothing.
        /// </summary>
        private ProviderContext nextQuery;
        /// <summary>
        /// Key of the table whose columns were grouped last. It is kept across calls so a run of
        /// columns from one table reuses the same key string instead of rebuilding it.
        /// </summary>
        private string lastTableKey;
        /// <summary>
        /// The order matters: the connection is assigned first because the settings, duration and
        /// key are all read from it, and the key must exist before the shared map is consulted.
        /// When an entry already exists for this key, O is called on it while the map lock is held;
        /// no entry is created here, only on the first cached lookup.
        /// </summary>
        public CachingMetadataQuery(IDataSource con, ProviderContext child)
        {
            this.nextQuery = child;
            this.ConnectionProperties = (SageConnection)con;
            this.cacheSettings = CreateCacheSettings(this.ConnectionProperties);
            this.cacheDuration = this.GetCacheDuration(3600);
            this.CacheKey = this.GetCacheKey();
            lock (sharedCaches)
            {
                if (sharedCaches.ContainsKey(this.CacheKey))
                {
                    MetaCache2 cache = sharedCaches.L(this.CacheKey);
                    cache.O();
                }
            }
        }
        /// <summary>
        /// Initializes the shared cache to empty.
        /// </summary>
        public static void InitializeSharedCache()
        {
            // Replaces the map reference instead of clearing it. Later lookups and creations see
            // the new empty map, and entries in the old map are no longer reachable through this
            // class.
            sharedCaches = new ColumnMap<string, MetaCache2>();
        }
        /// <summary>
        /// Returns the entry for the current key, creating it on first use. The first read is taken
        /// without the lock so hits stay uncontended; on a miss the map lock is taken and
        /// ContainsKey is checked again, so two threads racing on one key end up sharing a single
        /// entry.
        /// </summary>
        internal MetaCache2 GetOrCreateEntry()
        {
            string key = this.GetCacheKey();
            MetaCache2 cache = sharedCaches.L(key);
            if (cache != null)
            {
                return cache;
            }
            lock (sharedCaches)
            {
                if (sharedCaches.ContainsKey(key))
                {
                    return sharedCaches.L(key);
                }
                // A new entry takes this instance's connection and duration, even though later
                // instances with the same key will reuse it with their own connections.
                cache = new MetaCache2(this.ConnectionProperties, this.cacheDuration);
                sharedCaches.L(key, cache);
                return cache;
            }
        }
        /// <summary>
        /// Decides per metadata kind whether caching is on. Catalogs/Schemas, Tables and Indexes
        /// each try a singular key, then a plural key, then a connection option that defaults to
        /// true. Columns, Procedures and ProcedureParameters read one key each.
        /// </summary>
        private static bool IsCacheEnabled(CacheMetadataKind kind, SageConnection connection)
        {
            switch (kind)
            {
                // Catalogs and Schemas share one decision. For example, a value in
                // cachemetadataschema is used even if cachemetadataschemas is also set; with
                // neither set, the connection option applies.
                case CacheMetadataKind.Catalogs:
                case CacheMetadataKind.Schemas:
                    {
                        string singleSetting = connection.GetStringSetting("cachemetadataschema");
                        string pluralSetting = connection.GetStringSetting("cachemetadataschemas");
                        bool defaultValue = connection.GetBoolOption(CacheFeature.zL, true);
                        // Any exception while evaluating either key falls back to the option
                        // default, so a bad value never fails the constructor that reached this
                        // through CreateCacheSettings.
                        try
                        {
                            if (!KeywordHelper.Qk(singleSetting))
                            {
                                return KeywordHelper.nT(singleSetting, defaultValue);
                            }
                            else if (!KeywordHelper.Qk(pluralSetting))
                            {
                                return KeywordHelper.nT(pluralSetting, defaultValue);
                            }
                            else
                            {
                                return defaultValue;
                            }
                        }
                        catch (Exception)
                        {
                            return defaultValue;
                        }
                    }
                // Same singular-then-plural-then-default order as above, using the table keys.
                case CacheMetadataKind.Tables:
                    {
                        string singleSetting = connection.GetStringSetting("cachemetadatatable");
                        string pluralSetting = connection.GetStringSetting("cachemetadatatables");
                        bool defaultValue = connection.GetBoolOption(CacheFeature.zN, true);
                        try
                        {
                            if (!KeywordHelper.Qk(singleSetting))
                            {
                                return KeywordHelper.nT(singleSetting, defaultValue);
                            }
                            else if (!KeywordHelper.Qk(pluralSetting))
                            {
                                return KeywordHelper.nT(pluralSetting, defaultValue);
                            }
                            else
                            {
                                return defaultValue;
                            }
                        }
                        catch (Exception)
                        {
                            return defaultValue;
                        }
                    }
                // These kinds have a single key, read through GetBoolSetting with the connection
                // option's value as its default.
                case CacheMetadataKind.Columns:
                    return connection.GetBoolSetting("cachemetadatatablecolumns", connection.GetBoolOption(CacheFeature.zP, true));
                case CacheMetadataKind.Procedures:
                    return connection.GetBoolSetting("cachemetadataprocedures", connection.GetBoolOption(CacheFeature.zR, true));
                case CacheMetadataKind.ProcedureParameters:
                    return connection.GetBoolSetting("cachemetadataprocedureparameters", connection.GetBoolOption(CacheFeature.zT, true));
                // Same three-step order as Tables, using the index keys.
                case CacheMetadataKind.Indexes:
                    {
                        string singleSetting = connection.GetStringSetting("cachemetadataindex");
                        string pluralSetting = connection.GetStringSetting("cachemetadataindexes");
                        bool defaultValue = connection.GetBoolOption(CacheFeature.zV, true);
                        try
                        {
                            if (!KeywordHelper.Qk(singleSetting))
                            {
                                return KeywordHelper.nT(singleSetting, defaultValue);
                            }
                            else if (!KeywordHelper.Qk(pluralSetting))
                            {
                                return KeywordHelper.nT(pluralSetting, defaultValue);
                            }
                            else
                            {
                                return defaultValue;
                            }
                        }
                        catch (Exception)
                        {
                            return defaultValue;
                        }
                    }
            }
            // Any kind without a case here reports caching off.
            return false;
        }
        /// <summary>
        /// Exposes the wrapped context so callers can reach lower layers of the chain.
        /// </summary>
        public ProviderContext GetNextQuery()
        {
            return this.nextQuery;
        }
        public int GetNextInt()
        {
            // Forwarded to the wrapped context; without one the result is 0, and false for
            // GetNextFlag below.
            return (this.nextQuery != null) ? this.nextQuery.GetNextInt() : 0;
        }
        public bool GetNextFlag()
        {
            return (this.nextQuery != null) ? this.nextQuery.GetNextFlag() : false;
        }
        public CatalogInfo[] GetCatalogs()
        {
            // Without a downstream context there is nothing to query or cache, so an empty array
            // is returned and no cache entry is created.
            if (this.nextQuery == null)
            {
                return new CatalogInfo[0];
            }
            if (this.cacheSettings.CatalogsCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                // Every cached getter calls this on the entry before its first read; a new cached
                // kind should keep that order.
                metadataCache.y();
                CatalogInfo[] catalogs = metadataCache.J();
                if (catalogs != null)
                {
                    // Catalogs already exist, directly return
                    return catalogs;
                }
                // The object the entry returns for this kind and scope is the lock. The read is
                // repeated inside it because another thread may have filled the entry while this
                // one waited.
                lock (metadataCache.f(CacheMetadataKind.Catalogs, null, null, null))
                {
                    // Double checked locking
                    catalogs = metadataCache.J();
                    if (catalogs != null)
                    {
                        return catalogs;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                    }
                    // Only the thread holding the lock reaches this call, so concurrent misses on
                    // the same lock object lead to one downstream query rather than several.
                    catalogs = this.nextQuery.GetCatalogs();
                    // Storing happens under a second lock object taken while the first is still
                    // held. Every cached getter nests the two in this order, which keeps them from
                    // deadlocking against one another.
                    lock (metadataCache.E(CacheMetadataKind.Catalogs, null, null, null))
                    {
                        metadataCache.G(catalogs);
                        // Catalogs are always recorded as Complete, since the downstream call has
                        // no filter.
                        metadataCache.e(CacheMetadataKind.Catalogs, null, null, null, RefreshMode.Complete);
                    }
                    return catalogs;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                }
                return this.nextQuery.GetCatalogs();
            }
        }
        public SchemaInfo2[] GetSchemas(string catalogName)
        {
            if (this.nextQuery == null)
            {
                return new SchemaInfo2[0];
            }
            if (this.cacheSettings.SchemasCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                metadataCache.y();
                SchemaInfo2[] schemas = metadataCache.X(catalogName);
                if (schemas != null)
                {
                    return schemas;
                }
                // The lock is scoped by catalogName, so a miss for one catalog is locked
                // separately from a miss for another.
                lock (metadataCache.f(CacheMetadataKind.Schemas, catalogName, null, null))
                {
                    schemas = metadataCache.X(catalogName);
                    if (schemas != null)
                    {
                        return schemas;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getSchemas({0})", catalogName));
                    }
                    schemas = this.nextQuery.GetSchemas(catalogName);
                    lock (metadataCache.E(CacheMetadataKind.Schemas, catalogName, null, null))
                    {
                        // Schemas are stored, and the catalogs bookkeeping updated, only when at
                        // least one schema came back; the Schemas kind is recorded Complete either
                        // way.
                        if (schemas.Length > 0)
                        {
                            bool proto = ConnectionProperties.GetBoolOption(CacheFeature.TestModeErrorTolerant, false);
                            metadataCache.u(catalogName, schemas);
                            // Complete when no catalog was given or the error-tolerant test option
                            // is off. For example, catalogName "sales" with that option on gives
                            // Partial, while a null catalog gives Complete whatever the option
                            // says.
                            metadataCache.e(CacheMetadataKind.Catalogs, null, null, null, (catalogName == null || !proto) ? RefreshMode.Complete : RefreshMode.Partial);
                        }
                        metadataCache.e(CacheMetadataKind.Schemas, catalogName, null, null, RefreshMode.Complete);
                    }
                    return schemas;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getSchemas({0})", catalogName));
                }
                SchemaInfo2[] schemas = this.nextQuery.GetSchemas(catalogName);
                return schemas;
            }
        }
        public TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
        {
            if (this.nextQuery == null)
            {
                return new TableInfo[0];
            }
            if (this.cacheSettings.TablesCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                metadataCache.y();
                // The lookup also takes the table types, so requests that differ only in types can
                // be answered differently.
                TableInfo[] tables = metadataCache.n(catalogName, schemaName, tableName, tableTypes);
                if (tables != null)
                {
                    return tables;
                }
                lock (metadataCache.f(CacheMetadataKind.Tables, catalogName, schemaName, tableName))
                {
                    tables = metadataCache.n(catalogName, schemaName, tableName, tableTypes);
                    if (tables != null)
                    {
                        return tables;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getTables({0}, {1}, {2})", catalogName, schemaName, tableName));
                    }
                    tables = this.nextQuery.GetTables(catalogName, schemaName, tableName, tableTypes);
                    lock (metadataCache.E(CacheMetadataKind.Tables, catalogName, schemaName, tableName))
                    {
                        // Only a non-empty result is stored and updates the catalog and schema
                        // bookkeeping; an empty one only reaches the Tables call below.
                        if (tables.Length > 0)
                        {
                            // Fill in some specifics in the cache
                            metadataCache.k(catalogName, schemaName, tables);
                            // When the helper lookup for "Tables" in the connection's option list
                            // returns zero or more, catalogs and schemas are both recorded
                            // Complete with no catalog scope. Otherwise, each uses Partial when
                            // its own test option is on, and schemas are scoped to the requested
                            // catalog.
                            if (KeywordHelper.na((string[])this.ConnectionProperties.GetOption(CacheFeature.dH), "Tables") > -1)
                            {
                                metadataCache.e(CacheMetadataKind.Catalogs, null, null, null, RefreshMode.Complete);
                                metadataCache.e(CacheMetadataKind.Schemas, null, null, null, RefreshMode.Complete);
                            }
                            else
                            {
                                bool proto = ConnectionProperties.GetBoolOption(CacheFeature.TestModeErrorTolerant, false);
                                bool proto1 = ConnectionProperties.GetBoolOption(CacheFeature.TestModeErrorTolerant2, false);
                                metadataCache.e(CacheMetadataKind.Catalogs, null, null, null, (proto) ? RefreshMode.Partial : RefreshMode.Complete);
                                metadataCache.e(CacheMetadataKind.Schemas, catalogName, null, null, (proto1) ? RefreshMode.Partial : RefreshMode.Complete);
                            }
                        }
                        // A request with no table name lists the whole scope and is recorded
                        // Complete; a request for one table, such as "orders", is recorded
                        // Partial.
                        metadataCache.e(CacheMetadataKind.Tables, catalogName, schemaName, tableTypes, (tableName == null) ? RefreshMode.Complete : RefreshMode.Partial);
                    }
                    return tables;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getTables({0}, {1}, {2})", catalogName, schemaName, tableName));
                }
                TableInfo[] tables = this.nextQuery.GetTables(catalogName, schemaName, tableName, tableTypes);
                return tables;
            }
        }
        public ProcedureInfo[] GetProcedures(string catalogName, string schemaName, string procName)
        {
            if (this.nextQuery == null)
            {
                return new ProcedureInfo[0];
            }
            if (this.cacheSettings.ProceduresCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                metadataCache.y();
                ProcedureInfo[] procedures = metadataCache.T(catalogName, schemaName, procName);
                if (procedures != null)
                {
                    return procedures;
                }
                lock (metadataCache.f(CacheMetadataKind.Procedures, catalogName, schemaName, procName))
                {
                    procedures = metadataCache.T(catalogName, schemaName, procName);
                    if (procedures != null)
                    {
                        return procedures;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getProcedures({0}, {1}, {2})", catalogName, schemaName, procName));
                    }
                    procedures = this.nextQuery.GetProcedures(catalogName, schemaName, procName);
                    lock (metadataCache.E(CacheMetadataKind.Procedures, catalogName, schemaName, procName))
                    {
                        // Unlike tables, procedures are stored even when the array is empty. The
                        // mode is Complete when no procedure name was given and Partial otherwise,
                        // with the scope ending at the schema.
                        metadataCache.R(catalogName, schemaName, procedures);
                        metadataCache.e(CacheMetadataKind.Procedures, catalogName, schemaName, null, (procName == null) ? RefreshMode.Complete : RefreshMode.Partial);
                    }
                    return procedures;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getProcedures({0}, {1}, {2})", catalogName, schemaName, procName));
                }
                ProcedureInfo[] procedures = this.nextQuery.GetProcedures(catalogName, schemaName, procName);
                return procedures;
            }
        }
        public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
        {
            if (this.nextQuery == null)
            {
                return new ColumnInfo[0];
            }
            if (this.cacheSettings.ColumnsCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                metadataCache.y();
                ColumnInfo[] columns = metadataCache.f(catalogName, schemaName, tableName);
                if (columns != null)
                {
                    return columns;
                }
                lock (metadataCache.f(CacheMetadataKind.Columns, catalogName, schemaName, tableName))
                {
                    // Double-checked locking.
                    columns = metadataCache.f(catalogName, schemaName, tableName);
                    if (columns != null)
                    {
                        return columns;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getColumns({0}, {1}, {2})", catalogName, schemaName, tableName));
                    }
                    bool pre;
                    // When the helper finds "Columns" in the connection's option list, one
                    // unfiltered downstream call fetches every column, and pre forces the result
                    // to be split so each table gets its own entry. Otherwise the downstream call
                    // is scoped to the request, and a connection option decides whether to split.
                    if (KeywordHelper.na((string[])this.ConnectionProperties.GetOption(CacheFeature.dH), "Columns") > -1)
                    {
                        columns = this.nextQuery.GetColumns(null, null, null);
                        pre = true;
                    }
                    else
                    {
                        columns = this.nextQuery.GetColumns(catalogName, schemaName, tableName);
                        pre = ConnectionProperties.GetBoolOption(CacheFeature.zE, false);
                    }
                    lock (metadataCache.E(CacheMetadataKind.Columns, catalogName, schemaName, tableName))
                    {
                        // With splitting, the caller receives only the columns of matching tables,
                        // not the raw downstream array. Without it, the whole result is stored
                        // under the requested scope as returned.
                        if (pre)
                        {
                            columns = this.CacheColumnsByTable(columns, metadataCache, catalogName, schemaName, tableName);
                        }
                        else
                        {
                            metadataCache.d(catalogName, schemaName, tableName, columns);
                        }
                    }
                    return columns;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getColumns({0}, {1}, {2})", catalogName, schemaName, tableName));
                }
                ColumnInfo[] columns = this.nextQuery.GetColumns(catalogName, schemaName, tableName);
                // Even with column caching off, the option can require grouping; passing a null
                // cache makes CacheColumnsByTable only regroup and filter.
                if (ConnectionProperties.GetBoolOption(CacheFeature.zE, false))
                {
                    columns = this.CacheColumnsByTable(columns, null, catalogName, schemaName, tableName);
                }
                return columns;
            }
        }
        /// <summary>
        /// Not cached. Without a next context this returns null rather than the empty array the
        /// cached getters return.
        /// </summary>
        public ForeignKeyInfo[] GetSpecialColumns(string catalogName, string schemaName, string procedureName, int columnType)
        {
            if (this.nextQuery != null)
            {
                return this.nextQuery.GetSpecialColumns(catalogName, schemaName, procedureName, columnType);
            }
            return null;
        }
        public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
        {
            if (this.nextQuery == null)
            {
                return new IndexInfo[0];
            }
            if (this.cacheSettings.IndexesCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                metadataCache.y();
                IndexInfo[] indexes = metadataCache.q(catalogName, schemaName, tableName);
                if (indexes != null)
                {
                    return indexes;
                }
                lock (metadataCache.f(CacheMetadataKind.Indexes, catalogName, schemaName, tableName))
                {
                    indexes = metadataCache.q(catalogName, schemaName, tableName);
                    if (indexes != null)
                    {
                        return indexes;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getIndexes({0}, {1}, {2})", catalogName, schemaName, tableName));
                    }
                    indexes = this.nextQuery.GetIndexes(catalogName, schemaName, tableName);
                    lock (metadataCache.E(CacheMetadataKind.Indexes, catalogName, schemaName, tableName))
                    {
                        // Indexes are stored as returned, empty arrays included, and no refresh
                        // mode is recorded for them.
                        metadataCache.c(catalogName, schemaName, tableName, indexes);
                    }
                    return indexes;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getIndexes({0}, {1}, {2})", catalogName, schemaName, tableName));
                }
                IndexInfo[] indexes = this.nextQuery.GetIndexes(catalogName, schemaName, tableName);
                return indexes;
            }
        }
        public ProcedureParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procName)
        {
            if (this.nextQuery == null)
            {
                return new ProcedureParameterInfo[0];
            }
            if (this.cacheSettings.ProcedureParametersCached)
            {
                MetaCache2 metadataCache = this.GetOrCreateEntry();
                metadataCache.y();
                ProcedureParameterInfo[] paramsx = metadataCache.n(catalogName, schemaName, procName);
                if (paramsx != null)
                {
                    return paramsx;
                }
                lock (metadataCache.f(CacheMetadataKind.ProcedureParameters, catalogName, schemaName, procName))
                {
                    paramsx = metadataCache.n(catalogName, schemaName, procName);
                    if (paramsx != null)
                    {
                        return paramsx;
                    }
                    if (debugEnabled)
                    {
                        Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", catalogName, schemaName, procName));
                    }
                    paramsx = this.nextQuery.GetProcedureParameters(catalogName, schemaName, procName);
                    lock (metadataCache.E(CacheMetadataKind.ProcedureParameters, catalogName, schemaName, procName))
                    {
                        // As with indexes, parameters are stored as returned and no refresh mode
                        // is recorded.
                        metadataCache.u(catalogName, schemaName, procName, paramsx);
                    }
                    return paramsx;
                }
            }
            else
            {
                if (debugEnabled)
                {
                    Console.Out.WriteLine(KeywordHelper.mJ("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", catalogName, schemaName, procName));
                }
                ProcedureParameterInfo[] paramsx = this.nextQuery.GetProcedureParameters(catalogName, schemaName, procName);
                return paramsx;
            }
        }

        /// <summary>
        /// The statement and transaction members from here on only forward to the wrapped context;
        /// those with a result return null when there is none.
        /// </summary>
        public IDocumentContext CreateStatement(CommandRequest lockType)
        {
            if (this.nextQuery != null)
            {
                return this.nextQuery.CreateStatement(lockType);
            }
            return null;
        }

        public PreparedStatement CloseStatement(IDocumentContext tran)
        {
            if (this.nextQuery != null)
            {
                return this.nextQuery.CloseStatement(tran);
            }
            return null;
        }

        public IRowSet ExecuteStatement(IDocumentContext tran, ColumnBinder saveOp, int saveLevel)
        {
            if (this.nextQuery != null)
            {
                return this.nextQuery.ExecuteStatement(tran, saveOp, saveLevel);
            }
            return null;
        }

        public void Commit()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.Commit();
            }
        }

        public void Rollback()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.Rollback();
            }
        }

        public void Connect()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.Connect();
            }
        }

        public void Disconnect()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.Disconnect();
            }
        }

        public void SetAutoCommit(bool autoCommit)
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.SetAutoCommit(autoCommit);
            }
        }

        public void BeginTransaction()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.BeginTransaction();
            }
        }

        public void EndTransaction()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.EndTransaction();
            }
        }

        public void Flush()
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.Flush();
            }
        }

        public void SetQueryTimeout(int tranLevel)
        {
            if (this.nextQuery != null)
            {
                this.nextQuery.SetQueryTimeout(tranLevel);
            }
        }

        /// <summary>
        /// Does nothing, even when a wrapped context exists; unlike the other statement calls, this
        /// one is not forwarded.
        /// </summary>
        public void DiscardStatement(IDocumentContext tran)
        {
        }

        /// <summary>
        /// Builds the key if it is still missing, then calls the shared map only when that key is
        /// present, all under the map lock. This instance's CacheKey is left as it is.
        /// </summary>
        public void RemoveCachedEntry()
        {
            lock (sharedCaches)
            {
                string key = this.GetCacheKey();
                if (sharedCaches.ContainsKey(key))
                {
                    sharedCaches.y(key);
                }
            }
        }

        /// <summary>
        /// Creates the entry first if none exists for the key, then passes the kind and scope to
        /// it.
        /// </summary>
        public void RefreshEntry(CacheMetadataKind kind, string catalog, string schema, string table)
        {
            MetaCache2 cache = this.GetOrCreateEntry();
            cache.G(kind, catalog, schema, table);
        }

        /// <summary>
        /// Uses the stored CacheKey without building it, and does nothing when the map has no entry
        /// for it. The map itself is not modified here, unlike in RemoveCachedEntry.
        /// </summary>
        public void PurgeEntry()
        {
            lock (sharedCaches)
            {
                if (sharedCaches.ContainsKey(this.CacheKey))
                {
                    MetaCache2 cache = sharedCaches.L(this.CacheKey);
                    cache.p();
                }
            }
        }

        /// <summary>
        /// Called once per instance from the constructor, so changing connection settings later
        /// does not affect an existing instance. Catalogs share the Schemas decision, and
        /// TableListCached shares the Tables decision.
        /// </summary>
        public static CacheSettings CreateCacheSettings(SageConnection connection)
        {
            CacheSettings settings = new CacheSettings();
            settings.SchemasCached = settings.CatalogsCached = IsCacheEnabled(CacheMetadataKind.Schemas, connection);
            settings.TablesCached = settings.TableListCached = IsCacheEnabled(CacheMetadataKind.Tables, connection);
            settings.ColumnsCached = IsCacheEnabled(CacheMetadataKind.Columns, connection);
            settings.ProceduresCached = IsCacheEnabled(CacheMetadataKind.Procedures, connection);
            settings.ProcedureParametersCached = IsCacheEnabled(CacheMetadataKind.ProcedureParameters, connection);
            settings.IndexesCached = IsCacheEnabled(CacheMetadataKind.Indexes, connection);
            return settings;
        }

        /// <summary>
        /// Splits the columns into per-table groups, stores each group when a cache is given, and
        /// returns the concatenation of the groups matching the request. For example, with
        /// tableName "orders" and columns from "orders" and "items", both groups are stored but
        /// only the "orders" columns are returned.
        /// </summary>
        private ColumnInfo[] CacheColumnsByTable(ColumnInfo[] columns, MetaCache2 cache, string catalogName, string schemaName, string tableName)
        {
            RowList<ColumnInfo> result = new RowList<ColumnInfo>();
            /* In order to properly cache and retrieve columns, we must break the columns
             * down by table first. Sort them by table and then add qualifying columns to the
             * vector.
             */
            SortedColumnGroups<string, RowList<ColumnInfo>> groups = this.GroupColumnsByTable(columns);
            foreach (string key in groups.Keys)
            {
                RowList<ColumnInfo> group = groups.Hm(key);
                if (cache != null)
                {
                    // The group's first column supplies the three values the group is stored
                    // under, which works because every column in a group shares one table key.
                    cache.d(group.Nx(0).M(), group.Nx(0).f(), group.Nx(0).d(), group.R(typeof(ColumnInfo)));
                }
                // A requested part that the helper check flags places no constraint; any other
                // part must match the first column's value through the helper comparison.
                if ((KeywordHelper.Qk(catalogName) || KeywordHelper.nF(group.Nx(0).M(), catalogName)) &&
                    (KeywordHelper.Qk(schemaName) || KeywordHelper.nF(group.Nx(0).f(), schemaName)) &&
                    (KeywordHelper.Qk(tableName) || KeywordHelper.nF(group.Nx(0).d(), tableName)))
                {
                    result.y(group);
                }
            }
            return result.R(typeof(ColumnInfo));
        }
        /// <summary>
        /// Builds the key of the shared cache from the connection's OAuth string and the hash codes of its
        /// relevant non-string properties.
        /// </summary>
        private string BuildCacheKey()
        {
            // The OAuth string is the base of the key; matching property values are appended after
            // it.
            string key = this.ConnectionProperties.BuildOAuthString();
            bool oauthOff = KeywordHelper.nF("OFF", this.ConnectionProperties.GetStringSetting("initiateoauth"));
            foreach (string name in this.ConnectionProperties.GetAllNames())
            {
                // Persisted properties never contribute to the key.
                if (name.StartsWith("_persist_"))
                {
                    continue;
                }
                bool logged = this.ConnectionProperties.IsLoggedOption(name);
                // Only credential options pass this test. When initiateoauth compares as "OFF",
                // credential options that are also logged are excluded as well.
                if (!(this.ConnectionProperties.IsCredentialOption(name) && !(oauthOff && logged)))
                {
                    continue;
                }
                object value = this.ConnectionProperties.GetSetting(name);
                // String values are never appended, so only non-string credential values change
                // the key. Each one adds ";name=hash"; for example, an int 5 under name "x" adds
                // ";x=5", because an int's hash code is its value.
                if (!(value is string))
                {
                    key = key + ";" + name + "=" + value.GetHashCode();
                }
            }
            // Upper-casing makes keys that differ only in letter case identical, so such
            // connections share one entry.
            return key.ToUpper();
        }

        private int GetCacheDuration(int defaultValue)
        {
            int duration;
            string setting = this.ConnectionProperties.GetStringSetting("schemacacheduration");
            // With no setting, or when the helper conversion throws ProviderException, the default
            // (3600 from the constructor) is returned. The exception is logged at level 3 and not
            // rethrown.
            if (!KeywordHelper.Qk(setting))
            {
                try
                {
                    duration = KeywordHelper.nm(setting, defaultValue);
                }
                catch (ProviderException)
                {
                    this.ConnectionProperties.LogMessage("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
                    return defaultValue;
                }
                return duration;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Once built, the key stays in the field and every later call returns it, so property
        /// changes made after that point do not alter it.
        /// </summary>
        private string GetCacheKey()
        {
            if (KeywordHelper.Qk(this.CacheKey))
            {
                this.CacheKey = this.BuildCacheKey(); // lazily attempt to obtain a session scoped cache key.
            }
            return this.CacheKey;
        }

        /// <summary>
        /// Compares the table, then schema, then catalog name against lastTableKey from the end
        /// backwards. Zero characters in the key are skipped, and each other key character is
        /// compared with the upper-cased name character; the method returns true at the first
        /// mismatch or when the key runs out first. For example, for a key ending in a zero
        /// character followed by "ORDERS", tableName "orders" matches all six characters and stops
        /// on the zero.
        /// </summary>
        private bool TableKeyDiffers(string catalogName, string schemaName, string tableName)
        {
            // tableName must not be null, since its Length is read here; schemaName and
            // catalogName are read only when the helper check lets them through.
            int nameIndex = tableName.Length - 1;
            int keyIndex = this.lastTableKey.Length - 1;
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char current = this.lastTableKey[keyIndex];
                // A zero character is passed over without using up a name character, so separators
                // between the parts do not break the match.
                if (current == (char)0)
                {
                    keyIndex--;
                    continue;
                }
                else if (current != char.ToUpper(tableName[nameIndex]))
                {
                    return true;
                }
                nameIndex--;
                keyIndex--;
            }
            // With no schema and no catalog given, any remaining non-zero key character before
            // position 0 means the key belongs to a more qualified table.
            if (KeywordHelper.Qk(schemaName) && KeywordHelper.Qk(catalogName))
            {
                // No constraint specified, this cache expects to have the full set of columns for the table.
                if (keyIndex > 0 && this.lastTableKey[keyIndex] != (char)0)
                {
                    // This value defines something not expected.
                    return true;
                }
            }
            else
            {
                // The schema is matched from where the table match stopped; when the helper check
                // flags schemaName, this loop is skipped.
                nameIndex = KeywordHelper.Qk(schemaName) ? -1 : schemaName.Length - 1;
                while (nameIndex >= 0)
                {
                    if (keyIndex < 0)
                    {
                        return true;
                    }
                    char current = this.lastTableKey[keyIndex];
                    if (current == (char)0)
                    {
                        keyIndex--;
                        continue;
                    }
                    else if (current != char.ToUpper(schemaName[nameIndex]))
                    {
                        return true;
                    }
                    nameIndex--;
                    keyIndex--;
                }
                if (KeywordHelper.Qk(catalogName))
                {
                    // No constraint specified, this cache expects to have the full set of columns for the table.
                    if (keyIndex > 0 && this.lastTableKey[keyIndex] != (char)0)
                    {
                        // This value defines something not expected.
                        return true;
                    }
                }
                else
                {
                    // The catalog is matched last, continuing from where the schema match stopped,
                    // with the same zero-skipping and upper-case comparison.
                    nameIndex = catalogName.Length - 1;
                    while (nameIndex >= 0)
                    {
                        if (keyIndex < 0)
                        {
                            return true;
                        }
                        char current = this.lastTableKey[keyIndex];
                        if (current == (char)0)
                        {
                            keyIndex--;
                            continue;
                        }
                        else if (current != char.ToUpper(catalogName[nameIndex]))
                        {
                            return true;
                        }
                        nameIndex--;
                        keyIndex--;
                    }
                    // A remaining non-zero character at a positive index means the key's catalog
                    // part extends beyond the given name, so the keys differ.
                    if (keyIndex > 0 && this.lastTableKey[keyIndex] != (char)0)
                    {
                        // This value defines something not expected.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The groups use a case-insensitive current-culture comparer, so keys differing only in
        /// case fall into one group. The key is rebuilt only for the first column ever seen or when
        /// TableKeyDiffers reports a new table. Because lastTableKey outlives the call, a later
        /// call's first column is compared against the previous call's last table.
        /// </summary>
        private SortedColumnGroups<string, RowList<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] columns)
        {
            SortedColumnGroups<string, RowList<ColumnInfo>> groups = new SortedColumnGroups<string, RowList<ColumnInfo>>(System.StringComparer.CurrentCultureIgnoreCase);
            foreach (var column in columns)
            {
                if (this.lastTableKey == null)
                {
                    this.lastTableKey = MetaCache2.X(column.M(), column.f(), column.d());
                }
                else if (this.TableKeyDiffers(column.M(), column.f(), column.d()))
                {
                    this.lastTableKey = MetaCache2.X(column.M(), column.f(), column.d());
                }
                // Columns of one table need not be adjacent: a table seen again later in the array
                // is appended to its existing group.
                if (groups.ContainsKey(this.lastTableKey))
                {
                    groups.Hm(this.lastTableKey).Add(column);
                }
                else
                {
                    RowList<ColumnInfo> list = new RowList<ColumnInfo>();
                    list.Add(column);
                    groups.xH(this.lastTableKey, list);
                }
            }
            return groups;
        }
    }

    /// <summary>
    /// One flag per metadata kind, filled once by CreateCacheSettings and read by the getters
    /// before they choose between the cache and the next context.
    /// </summary>
    internal class CacheSettings
    {
        public bool CatalogsCached;
        public bool SchemasCached;
        public bool TablesCached;
        public bool TableListCached;
        public bool ProceduresCached;
        public bool ColumnsCached;
        public bool IndexesCached;
        public bool ProcedureParametersCached;
    }
}
