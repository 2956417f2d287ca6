/*
 * Puts a cache in front of a live metadata provider, so that lookups of catalogs, schemas, tables,
 * columns, indexes, procedures and procedure parameters are answered from the MetaCache when
 * possible and from the provider otherwise. Switches for each kind are read once from session
 * settings and decide whether a getter caches at all; when a switch is off, the call goes straight
 * to the provider. When a switch is on, a getter reads the cache, recovers from a
 * MetadataException through a Refresh helper or a guarded second read, and asks the provider only
 * after a further miss, then stores the provider's answer. Initialize sets up the cache and the
 * table-type source, so it must run before any caching getter is called. Lock objects come from
 * the cache by kind and key, and the object from Vj is always taken before the one from VV.
 */
using System;

namespace DataProviderSettings
{
    /// <summary>
    /// Overrides every metadata getter of MetadataContextBase. The session and provider given to
    /// the constructor go to the base and are also kept here for settings, logging and fallback
    /// fetches.
    /// </summary>
    internal class CachedMetadataContext : MetadataContextBase
    {
        /* fields */
        private ISession	    session;
        /// <summary>
        /// Assigned only in Initialize, so it is null until then. Every caching path calls
        /// TableSupport on it first, which throws a NullReferenceException on an instance that was
        /// never initialized.
        /// </summary>
        private MetaCache		metaCache;
        /// <summary>
        /// The provider that every disabled kind delegates to and that every cache miss falls back
        /// to. Initialize refuses to run when it is null.
        /// </summary>
        private ProviderContext	    source;
        /// <summary>
        /// Looked up in Initialize and allowed to stay null. In that case GetTables and
        /// GetTableOrViewCode fall back to the literal type names TABLE and VIEW.
        /// </summary>
        private TableTypeSource	    tableTypes;

        /// <summary>
        /// Holds one switch per metadata kind. Each public getter tests exactly one flag here to
        /// choose between the cache path and a direct provider call.
        /// </summary>
        private QueryOptions2 cacheOptions;

        /* constructor */
        public CachedMetadataContext(ISession pDataContext, ProviderContext pSource)
            : base(pDataContext, pSource)
        {
            session = pDataContext;
            source = pSource;
            // Settings are read only once, here, so a caching setting changed on the session later
            // has no effect on this instance.
            cacheOptions = LoadCacheOptions(pDataContext);
        }

        /// <summary>
        /// Returns catalogs through the cache in up to three attempts: an unlocked read when
        /// TableSupport allows it, a read under the Vj object, and a last read under the VV object
        /// before the provider is asked. Example: if the cache is empty and Uz throws, the first
        /// phase refreshes and the second phase reads the newly filled cache and returns it. If Uz
        /// instead returns null without throwing, the provider result is fetched, passed to UY and
        /// returned.
        /// </summary>
        public override CatalogInfo[] GetCatalog()
        {
            // LoadCacheOptions fills IsTransient from the Schema setting, so catalogs are cached
            // exactly when schemas are.
            if (cacheOptions.IsTransient)
            {
                MetaCache lDataLayer = metaCache;
                CatalogInfo[] _Catalogs = null;
                Object _Lock = null;

                // This first read takes no lock. When the bit test fails, the phase is skipped and
                // every read happens under the locks below.
                if (TableSupport(lDataLayer, NumericBounds.One))
                {
                    try
                    {
                        _Catalogs = lDataLayer.Uz();
                    }
                    catch (MetadataException ex)
                    {
                        // catalogs are missing, wait for exclusive lock and refresh them
                        // acquire resource for the current object
                        _Lock = lDataLayer.VV("CATALOG", null, null, null);
                        // The refreshed array is not assigned to _Catalogs. After this block
                        // _Catalogs is still null, so control goes on to the locked phase, which
                        // reads the cache again.
                        lock (_Lock)
                        {
                            RefreshCatalogs();
                        }
                    }

                    // Only a non-null array from the unlocked read returns here. Every log call
                    // uses ?., so a null session skips logging without failing.
                    if (_Catalogs != null)
                    {
                        // return results
                        session?.LogMessage($"Retrieved catalog from MetaCache Success: {(_Catalogs == null ? 0 : _Catalogs.Length)} results", 2, "META", "Schema");
                        return _Catalogs;
                    }
                }

                // table support do not exist, memory (non physical) database or server could not provide catalogs
                // acquire resource for the current object
                Object _Lock1 = lDataLayer.Vj("CATALOG", null, null, null);

                // The Vj object is held for the rest of the method, and in this phase the VV
                // object is only ever taken inside it. Keeping this outer-then-inner order in
                // every getter means no two paths nest the same pair of objects in opposite order.
                lock (_Lock1)
                {
                    try
                    {
                        _Catalogs = lDataLayer.Uz();
                    }
                    catch (MetadataException ex)
                    {
                        // Reuses the object obtained in the first phase if there is one, so in
                        // this method VV is called at most once on any path.
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("CATALOG", null, null, null);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            RefreshCatalogs();
                        }
                    }

                    // return results
                    if (_Catalogs != null)
                    {
                        session?.LogMessage($"Retrieved catalog from MetaCache Success: {(_Catalogs == null ? 0 : _Catalogs.Length)} results", 2, "META", "Schema");
                        return _Catalogs;
                    }
                    else
                    {
                        // Reached when the cache read returned null, or when a refresh left
                        // _Catalogs unset. The read, the server fetch and the insert below all run
                        // while the VV object is held, so no other code that locks the same object
                        // can run between them.
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("CATALOG", null, null, null);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            try
                            {
                                // Read once more after the lock is taken, because code that held
                                // the same object earlier may have filled the cache in the
                                // meantime.
                                _Catalogs = lDataLayer.Uz();
                            }
                            catch (MetadataException)
                            {
                                // A MetadataException here is swallowed after r is called with the
                                // ROOT/CATALOG pair, the same pair RefreshCatalogs passes before
                                // its insert. _Catalogs stays null, so the server path below runs.
                                lDataLayer.r(null, null, null, "ROOT", "CATALOG");
                            }

                            // return results
                            if (_Catalogs != null)
                            {
                                session?.LogMessage($"Retrieved catalog from MetaCache Success: {(_Catalogs == null ? 0 : _Catalogs.Length)} results", 2, "META", "Schema");
                                return _Catalogs;
                            }

                            // got back from server and not found in cache
                            _Catalogs = source.GetCatalog();
                            // The provider result goes to UY and is returned even when it is null;
                            // the log lines then report 0 results.
                            session?.LogMessage($"Retrieved catalog from LiveServer Success: {(_Catalogs == null ? 0 : _Catalogs.Length)} results", 2, "META", "Schema");

                            // insert catalog into cache
                            lDataLayer.UY(_Catalogs);
                            session?.LogMessage($"Inserted catalog into MetaCache Success: {(_Catalogs == null ? 0 : _Catalogs.Length)} results", 2, "META", "Schema");
                        }
                    }

                    // return results
                    return _Catalogs;
                }
            }
            else
            {
                // With catalog caching off, neither the cache nor any lock is touched, so this
                // path works even before Initialize.
                return source.GetCatalog();
            }
        }
        /// <summary>
        /// Follows the same three-phase pattern as GetCatalog, with the kind SCHEMA. pCatalog is
        /// passed as the key to VV, Vj, UI, r and Co, and is forwarded unchanged to the provider.
        /// </summary>
        public override SchemaInfo2[] GetSchema(string pCatalog)
        {
            // IsCaseSensitive is filled from the same Schema setting as IsTransient, so this
            // branch is taken exactly when GetCatalog caches.
            if (cacheOptions.IsCaseSensitive)
            {
                // get the reference to the database
                MetaCache lDataLayer = metaCache;
                SchemaInfo2[] _Schemas = null;
                Object _Lock = null;

                // check support for tables
                if (TableSupport(lDataLayer, NumericBounds.One))
                {
                    // query metacache
                    try
                    {
                        _Schemas = lDataLayer.UI(pCatalog);
                    }
                    catch (MetadataException ex)
                    {
                        // wait for exclusive lock
                        _Lock = lDataLayer.VV("SCHEMA", pCatalog, null, null);
                        lock (_Lock)
                        {
                            // As in GetCatalog, the refresh result is discarded and _Schemas stays
                            // null, so the locked phase below reads again.
                            RefreshSchemas(pCatalog);
                        }
                    }

                    // return results
                    if (_Schemas != null)
                    {
                        // A null pCatalog is logged as <NULL>, for example "Retrieved schema from
                        // MetaCache: [<NULL>] Success: 3 results".
                        session?.LogMessage($"Retrieved schema from MetaCache: [{(pCatalog == null ? "<NULL>" : pCatalog)}] Success: {(_Schemas == null ? 0 : _Schemas.Length)} results", 2, "META", "Schema");
                        return _Schemas;
                    }
                }

                // table support do not exist, memory (non physical) database or server could not provide catalog
                Object _Lock1 = lDataLayer.Vj("SCHEMA", pCatalog, null, null);

                // From here on everything runs under the Vj object for SCHEMA and pCatalog,
                // including the provider fetch further down.
                lock (_Lock1)
                {
                    // query metacache
                    try
                    {
                        _Schemas = lDataLayer.UI(pCatalog);
                    }
                    catch (MetadataException ex)
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("SCHEMA", pCatalog, null, null);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            RefreshSchemas(pCatalog);
                        }
                    }

                    // return results
                    if (_Schemas != null)
                    {
                        session?.LogMessage($"Retrieved schema from MetaCache: [{(pCatalog == null ? "<NULL>" : pCatalog)}] Success: {(_Schemas == null ? 0 : _Schemas.Length)} results", 2, "META", "Schema");
                        return _Schemas;
                    }
                    else
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("SCHEMA", pCatalog, null, null);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            try
                            {
                                // This is the last cache read before the provider. It runs under
                                // the VV object, so an entry stored by someone else who held that
                                // object is found here.
                                _Schemas = lDataLayer.UI(pCatalog);
                            }
                            catch (MetadataException)
                            {
                                // r receives the CATALOG/SCHEMA pair, the same pair RefreshSchemas
                                // uses before its own insert.
                                lDataLayer.r(pCatalog, null, null, "CATALOG", "SCHEMA");
                            }

                            // return results
                            if (_Schemas != null)
                            {
                                session?.LogMessage($"Retrieved schema from MetaCache: [{(pCatalog == null ? "<NULL>" : pCatalog)}] Success: {(_Schemas == null ? 0 : _Schemas.Length)} results", 2, "META", "Schema");
                                return _Schemas;
                            }

                            // got back from server and not found in cache
                            _Schemas = source.GetSchema(pCatalog);
                            // The provider answer, null included, is stored through Co under
                            // pCatalog and returned.
                            session?.LogMessage($"Retrieved schema from LiveServer: [{(pCatalog == null ? "<NULL>" : pCatalog)}] Success: {(_Schemas == null ? 0 : _Schemas.Length)} results", 2, "META", "Schema");

                            // insert schema into cache
                            lDataLayer.Co(pCatalog, _Schemas);
                            session?.LogMessage($"Inserted schema into MetaCache: [{(pCatalog == null ? "<NULL>" : pCatalog)}] Success: {(_Schemas == null ? 0 : _Schemas.Length)} results", 2, "META", "Schema");
                        }
                    }

                    // return results
                    return _Schemas;
                }
            }
            else
            {
                // With schema caching off, the provider is called directly and no lock or cache
                // access happens.
                return source.GetSchema(pCatalog);
            }
        }
        /// <summary>
        /// Unlike the other getters, this one does not read the cache itself. It makes one
        /// GetTablesByType call per type and joins the results in call order, table types before
        /// view types, without removing duplicates. Example: with pTableTypes null and no
        /// tableTypes, it calls GetTablesByType for TABLE and then for VIEW, and a row returned by
        /// both calls appears twice.
        /// </summary>
        public override TableInfo[] GetTables(string pCatalog, string pSchema, string pTableMask, string[] pTableTypes)
        {
            // IsNullable holds the Table setting. When it is off, the requested types, null
            // included, are passed to the provider unchanged.
            if (!cacheOptions.IsNullable)
            {
                return source.GetTables(pCatalog, pSchema, pTableMask, pTableTypes);
            }
            else
            {
                RowList<TableInfo> lTables = new RowList<TableInfo>();
                if (pTableTypes == null)
                {
                    // With no explicit types, the type lists come from tableTypes when Initialize
                    // found one, and otherwise from the two literals below.
                    if (tableTypes != null)
                    {
                        // Either list may be null; the loop guards below then skip that list
                        // instead of throwing.
                        string[] _TabTypes = tableTypes.st();
                        string[] _ViewTypes = tableTypes.sP();

                        // Each type is resolved separately, so every entry in _TabTypes costs one
                        // full cache lookup, and on a miss one provider call.
                        for (int i = 0; _TabTypes != null && i < _TabTypes.Length; i++)
                        {
                            TableInfo[] _Tables = this.GetTablesByType(pCatalog, pSchema, pTableMask, _TabTypes[i]);

                            for (int j = 0; _Tables != null && j < _Tables.Length; j++)
                            {
                                lTables.Add(_Tables[j]);
                            }
                        }

                        for (int i = 0; _ViewTypes != null && i < _ViewTypes.Length; i++)
                        {
                            TableInfo[] _Tables = this.GetTablesByType(pCatalog, pSchema, pTableMask, _ViewTypes[i]);

                            for (int j = 0; _Tables != null && j < _Tables.Length; j++)
                            {
                                lTables.Add(_Tables[j]);
                            }
                        }
                    }
                    else
                    {
                        // These defaults are used only when no TableTypeSource was found, so the
                        // result then covers exactly the TABLE and VIEW types.
                        string[] _TabTypes = new string[] { "TABLE" };
                        string[] _ViewTypes = new string[] { "VIEW" };

                        for (int i = 0; i < _TabTypes.Length; i++)
                        {
                            TableInfo[] _Tables = this.GetTablesByType(pCatalog, pSchema, pTableMask, _TabTypes[i]);

                            for (int j = 0; _Tables != null && j < _Tables.Length; j++)
                            {
                                lTables.Add(_Tables[j]);
                            }
                        }

                        for (int i = 0; i < _ViewTypes.Length; i++)
                        {
                            TableInfo[] _Tables = this.GetTablesByType(pCatalog, pSchema, pTableMask, _ViewTypes[i]);

                            for (int j = 0; _Tables != null && j < _Tables.Length; j++)
                            {
                                lTables.Add(_Tables[j]);
                            }
                        }
                    }
                }
                else
                {
                    // An empty pTableTypes array runs no iterations and gives an empty result, not
                    // the default types.
                    for (int i = 0; i < pTableTypes.Length; i++)
                    {
                        TableInfo[] _Tables = this.GetTablesByType(pCatalog, pSchema, pTableMask, pTableTypes[i]);

                        // A null array from GetTablesByType adds nothing and is not treated as an
                        // error.
                        for (int j = 0; _Tables != null && j < _Tables.Length; j++)
                        {
                            lTables.Add(_Tables[j]);
                        }
                    }
                }

                return lTables.J();
            }
        }
        /// <summary>
        /// Uses the same three-phase pattern, keyed by COLUMNS with catalog, schema and table. The
        /// difference is that when the CacheAreas option lists Columns, the final provider fetch
        /// asks for the columns of every table at once.
        /// </summary>
        public override ColumnInfo[] GetColumns(string pCatalog, string pSchema, string pTable)
        {
            // IsUpdateable is filled from the Column setting.
            if (!cacheOptions.IsUpdateable)
            {
                return source.GetColumns(pCatalog, pSchema, pTable);
            }
            else
            {
                // get the reference to the database
                MetaCache lDataLayer = metaCache;
                ColumnInfo[] _Columns = null;
                Object _Lock = null;

                // check support for tables
                if (TableSupport(lDataLayer, NumericBounds.One))
                {
                    // query metacache
                    try
                    {
                        _Columns = lDataLayer.CN(pCatalog, pSchema, pTable);
                    }
                    catch (MetadataException ex)
                    {
                        // wait for exclusive lock
                        _Lock = lDataLayer.VV("COLUMNS", pCatalog, pSchema, pTable);
                        lock (_Lock)
                        {
                            // The refresh result is discarded, so _Columns stays null and the
                            // locked phase below reads again.
                            RefreshColumns(pCatalog, pSchema, pTable);
                        }
                    }

                    // return results
                    if (_Columns != null)
                    {
                        session?.LogMessage($"Retrieved column schema from MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Columns == null ? 0 : _Columns.Length)} results", 2, "META", "Schema");
                        return _Columns;
                    }
                }

                // table support do not exist, memory (non physical) database or server could not provide columns
                Object _Lock1 = lDataLayer.Vj("COLUMNS", pCatalog, pSchema, pTable);

                // Evaluated once, before the outer lock is taken, so the choice between a fetch
                // for one table and a fetch for all tables is fixed for the whole call.
                bool lTablesArePresent = this.HasConfiguredValue("Columns");

                // The provider fetch, the store through m and the final CN read below all happen
                // while this Vj object is held.
                lock (_Lock1)
                {
                    // query metacache
                    try
                    {
                        _Columns = lDataLayer.CN(pCatalog, pSchema, pTable);
                    }
                    catch (MetadataException ex)
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("COLUMNS", pCatalog, pSchema, pTable);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            RefreshColumns(pCatalog, pSchema, pTable);
                        }
                    }

                    // return results
                    if (_Columns != null)
                    {
                        session?.LogMessage($"Retrieved column schema from MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Columns == null ? 0 : _Columns.Length)} results", 2, "META", "Schema");
                        return _Columns;
                    }
                    else
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("COLUMNS", pCatalog, pSchema, pTable);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            try
                            {
                                _Columns = lDataLayer.CN(pCatalog, pSchema, pTable);
                            }
                            catch (MetadataException ex)
                            {
                                // r receives the TABLE/COLUMNS pair, the same pair RefreshColumns
                                // uses.
                                lDataLayer.r(pCatalog, pSchema, pTable, "TABLE", "COLUMNS");
                            }

                            // return results
                            if (_Columns != null)
                            {
                                session?.LogMessage($"Retrieved column schema from MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Columns == null ? 0 : _Columns.Length)} results", 2, "META", "Schema");
                                return _Columns;
                            }

                            // By default the fetch and the store use exactly the requested
                            // catalog, schema and table.
                            string lCatStr = pCatalog;
                            string lSchemaStr = pSchema;
                            string lTableStr = pTable;

                            // query the columns of all tables at once
                            if (lTablesArePresent)
                            {
                                // Example: for catalog C, schema S and table T with Columns
                                // listed, the provider is called with three nulls, and the result
                                // is stored through m under null keys. After the VV lock is
                                // released but while Vj is still held, CN is called with C, S and
                                // T, and its return value becomes the result. The two log lines
                                // below therefore count the full fetch, not T's share of it.
                                lCatStr = null;
                                lSchemaStr = null;
                                lTableStr = null;
                            }

                            // get back from server, need to insert result if found
                            _Columns = source.GetColumns(lCatStr, lSchemaStr, lTableStr);
                            session?.LogMessage($"Retrieved column schema from LiveServer: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Columns == null ? 0 : _Columns.Length)} results", 2, "META", "Schema");

                            // insert column into cache
                            lDataLayer.m(lCatStr, lSchemaStr, lTableStr, _Columns);
                            session?.LogMessage($"Inserted column schema into MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Columns == null ? 0 : _Columns.Length)} results", 2, "META", "Schema");
                        }

                        // return back what was query based on real Catalog and Schema
                        if (lTablesArePresent)
                            _Columns = lDataLayer.CN(pCatalog, pSchema, pTable);
                    }

                    // return results
                    return _Columns;
                }
            }
        }
        /// <summary>
        /// Same pattern as GetSchema, keyed by INDEXES with catalog, schema and table. The switch
        /// is IsFiltered, filled from the Index setting, and a provider result is stored through z.
        /// </summary>
        public override IndexInfo[] GetIndexes(string pCatalog, string pSchema, string pTable)
        {
            if (!cacheOptions.IsFiltered)
            {
                return source.GetIndexes(pCatalog, pSchema, pTable);
            }
            else
            {
                // get the reference to the database
                MetaCache lDataLayer = metaCache;
                IndexInfo[] _Indexes = null;
                Object _Lock = null;

                // check support for tables
                if (TableSupport(lDataLayer, NumericBounds.One))
                {
                    // query metacache
                    try
                    {
                        _Indexes = lDataLayer.CH(pCatalog, pSchema, pTable);
                    }
                    catch (MetadataException ex)
                    {
                        // wait for exclusive lock
                        _Lock = lDataLayer.VV("INDEXES", pCatalog, pSchema, pTable);
                        lock (_Lock)
                        {
                            // The refresh result is not kept; _Indexes stays null and control
                            // reaches the locked reads below.
                            RefreshIndexes(pCatalog, pSchema, pTable);
                        }
                    }

                    // return results
                    if (_Indexes != null)
                    {
                        session?.LogMessage($"Retrieved indexes schema from MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Indexes == null ? 0 : _Indexes.Length)} results", 2, "META", "Schema");
                        return _Indexes;
                    }
                }

                // table support do not exist, memory (non physical) database or server could not provide indexes
                Object _Lock1 = lDataLayer.Vj("INDEXES", pCatalog, pSchema, pTable);

                lock (_Lock1)
                {
                    // query metacache
                    try
                    {
                        // The first read inside the Vj object. It runs on every call, including
                        // after a successful unlocked read returned null without throwing.
                        _Indexes = lDataLayer.CH(pCatalog, pSchema, pTable);
                    }
                    catch (MetadataException ex)
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("INDEXES", pCatalog, pSchema, pTable);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            RefreshIndexes(pCatalog, pSchema, pTable);
                        }
                    }

                    // return results
                    if (_Indexes != null)
                    {
                        session?.LogMessage($"Retrieved indexes schema from MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Indexes == null ? 0 : _Indexes.Length)} results", 2, "META", "Schema");
                        return _Indexes;
                    }
                    else
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("INDEXES", pCatalog, pSchema, pTable);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            try
                            {
                                _Indexes = lDataLayer.CH(pCatalog, pSchema, pTable);
                            }
                            catch (MetadataException ex)
                            {
                                // r receives the TABLE/INDEXES pair, the same pair RefreshIndexes
                                // passes.
                                lDataLayer.r(pCatalog, pSchema, pTable, "TABLE", "INDEXES");
                            }

                            // return results
                            if (_Indexes != null)
                            {
                                session?.LogMessage($"Retrieved indexes schema from MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Indexes == null ? 0 : _Indexes.Length)} results", 2, "META", "Schema");
                                return _Indexes;
                            }

                            // got back from server and not found in cache
                            _Indexes = source.GetIndexes(pCatalog, pSchema, pTable);
                            // The provider answer is stored through z under the requested keys and
                            // returned, even when it is null.
                            session?.LogMessage($"Retrieved indexes schema from LiveServer: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Indexes == null ? 0 : _Indexes.Length)} results", 2, "META", "Schema");

                            // insert indexes into cache
                            lDataLayer.z(pCatalog, pSchema, pTable, _Indexes);
                            session?.LogMessage($"Inserted indexes schema into MetaCache: [{(pTable == null ? "<NULL>" : pTable)}] Success: {(_Indexes == null ? 0 : _Indexes.Length)} results", 2, "META", "Schema");
                        }
                    }

                    // return results
                    return _Indexes;
                }
            }
        }
        /// <summary>
        /// Same pattern keyed by PROCEDURE. pProcLikeMask is passed to VV, Vj, Cg, r and F in the
        /// position where other getters pass a table name, so the mask string itself is part of
        /// every key.
        /// </summary>
        public override ProcedureInfo[] GetProcedures(string pCatalog, string pSchema, string pProcLikeMask)
        {
            // IsDistinct is filled from the Procedure setting.
            if (!cacheOptions.IsDistinct)
            {
                return source.GetProcedures(pCatalog, pSchema, pProcLikeMask);
            }
            else
            {
                // get the reference to the database
                MetaCache lDataLayer = metaCache;
                ProcedureInfo[] _Procs = null;
                Object _Lock = null;

                // check support for tables
                if (TableSupport(lDataLayer, NumericBounds.One))
                {
                    // query metacache
                    try
                    {
                        _Procs = lDataLayer.Cg(pCatalog, pSchema, pProcLikeMask);
                    }
                    catch (MetadataException ex)
                    {
                        // wait for exclusive lock
                        _Lock = lDataLayer.VV("PROCEDURE", pCatalog, pSchema, pProcLikeMask);
                        lock (_Lock)
                        {
                            // The refreshed array is discarded; _Procs stays null and control
                            // continues to the locked phase.
                            RefreshProcedures(pCatalog, pSchema, pProcLikeMask);
                        }
                    }

                    // return results
                    if (_Procs != null)
                    {
                        session?.LogMessage($"Retrieved procedure schema from MetaCache: [{(pProcLikeMask == null ? "<NULL>" : pProcLikeMask)}] Success: {(_Procs == null ? 0 : _Procs.Length)} results", 2, "META", "Schema");
                        return _Procs;
                    }
                }

                // table support do not exist, memory (non physical) database or server could not provide procedures
                Object _Lock1 = lDataLayer.Vj("PROCEDURE", pCatalog, pSchema, pProcLikeMask);

                lock (_Lock1)
                {
                    // query metacache
                    try
                    {
                        // Read again under the Vj object for the same PROCEDURE key.
                        _Procs = lDataLayer.Cg(pCatalog, pSchema, pProcLikeMask);
                    }
                    catch (MetadataException ex)
                    {
                        _Lock = lDataLayer.VV("PROCEDURE", pCatalog, pSchema, pProcLikeMask);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            RefreshProcedures(pCatalog, pSchema, pProcLikeMask);
                        }
                    }

                    // return results
                    if (_Procs != null)
                    {
                        session?.LogMessage($"Retrieved procedure schema from MetaCache: [{(pProcLikeMask == null ? "<NULL>" : pProcLikeMask)}] Success: {(_Procs == null ? 0 : _Procs.Length)} results", 2, "META", "Schema");
                        return _Procs;
                    }
                    else
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("PROCEDURE", pCatalog, pSchema, pProcLikeMask);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            try
                            {
                                _Procs = lDataLayer.Cg(pCatalog, pSchema, pProcLikeMask);
                            }
                            catch (MetadataException ex)
                            {
                                // The names passed here are "SCHEMA" and "PROCEDURE", matching
                                // RefreshProcedures.
                                lDataLayer.r(pCatalog, pSchema, pProcLikeMask, "SCHEMA", "PROCEDURE");
                            }

                            // return results
                            if (_Procs != null)
                            {
                                session?.LogMessage($"Retrieved procedure schema from MetaCache: [{(pProcLikeMask == null ? "<NULL>" : pProcLikeMask)}] Success: {(_Procs == null ? 0 : _Procs.Length)} results", 2, "META", "Schema");
                                return _Procs;
                            }

                            // got back from server and not found in cache
                            _Procs = source.GetProcedures(pCatalog, pSchema, pProcLikeMask);
                            // The provider result is stored through F under the same mask and
                            // returned, null included.
                            session?.LogMessage($"Retrieved procedure schema from LiveServer: [{(pProcLikeMask == null ? "<NULL>" : pProcLikeMask)}] Success: {(_Procs == null ? 0 : _Procs.Length)} results", 2, "META", "Schema");

                            // insert procedures into cache
                            lDataLayer.F(pCatalog, pSchema, pProcLikeMask, _Procs);
                            session?.LogMessage($"Inserted procedure schema into MetaCache: [{(pProcLikeMask == null ? "<NULL>" : pProcLikeMask)}] Success: {(_Procs == null ? 0 : _Procs.Length)} results", 2, "META", "Schema");
                        }
                    }

                    // return results
                    return _Procs;
                }
            }
        }
        /// <summary>
        /// Same pattern keyed by PARAMETERS and switched by IsAscending, which is filled from the
        /// ProcedureParameter setting. Unlike the other getters, this one assigns the refresh
        /// result, so a successful refresh in either phase returns at once instead of falling
        /// through to another read.
        /// </summary>
        public override ProcedureParameterInfo[] GetProcedureParameters(string pCatalog, string pSchema, string pProcedure)
        {
            if (!cacheOptions.IsAscending)
            {
                return source.GetProcedureParameters(pCatalog, pSchema, pProcedure);
            }
            else
            {
                // get the reference to the database
                Object _Lock = null;
                MetaCache lDataLayer = metaCache;
                ProcedureParameterInfo[] _ProcCols = null;

                // check support for tables
                if (TableSupport(lDataLayer, NumericBounds.One))
                {
                    // query metacache
                    try
                    {
                        _ProcCols = lDataLayer.Cs(pCatalog, pSchema, pProcedure);
                    }
                    catch (MetadataException ex)
                    {
                        // wait for exclusive lock
                        _Lock = lDataLayer.VV("PARAMETERS", pCatalog, pSchema, pProcedure);
                        lock (_Lock)
                        {
                            // If RefreshProcedureParameters returns null because the cache held
                            // nothing but did not throw, control goes on to the locked phase.
                            _ProcCols = RefreshProcedureParameters(pCatalog, pSchema, pProcedure);
                        }
                    }

                    // return results
                    if (_ProcCols != null)
                    {
                        session?.LogMessage($"Retrieved procedure parameters schema from MetaCache: [{(pProcedure == null ? "<NULL>" : pProcedure)}] Success: {(_ProcCols == null ? 0 : _ProcCols.Length)} results", 2, "META", "Schema");
                        return _ProcCols;
                    }
                }

                // table support do not exist, memory (non physical) database or server could not provide parameters
                Object _Lock1 = lDataLayer.Vj("PARAMETERS", pCatalog, pSchema, pProcedure);

                lock (_Lock1)
                {
                    // query metacache
                    try
                    {
                        _ProcCols = lDataLayer.Cs(pCatalog, pSchema, pProcedure);
                    }
                    catch (MetadataException ex)
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("PARAMETERS", pCatalog, pSchema, pProcedure);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            // As in the first phase, a non-null refresh result returns from the
                            // check just below.
                            _ProcCols = RefreshProcedureParameters(pCatalog, pSchema, pProcedure);
                        }
                    }

                    // return results
                    if (_ProcCols != null)
                    {                        
                        session?.LogMessage($"Retrieved procedure parameters schema from MetaCache: [{(pProcedure == null ? "<NULL>" : pProcedure)}] Success: {(_ProcCols == null ? 0 : _ProcCols.Length)} results", 2, "META", "Schema");
                        return _ProcCols;
                    }
                    else
                    {
                        if (_Lock == null)
                            _Lock = lDataLayer.VV("PARAMETERS", pCatalog, pSchema, pProcedure);

                        // wait for exclusive lock
                        lock (_Lock)
                        {
                            try
                            {
                                _ProcCols = lDataLayer.Cs(pCatalog, pSchema, pProcedure);
                            }
                            catch (MetadataException ex)
                            {
                                // r receives the PROCEDURE/PARAMETERS pair, the same pair
                                // RefreshProcedureParameters uses.
                                lDataLayer.r(pCatalog, pSchema, pProcedure, "PROCEDURE", "PARAMETERS");
                            }

                            // return results
                            if (_ProcCols != null)
                            {
                                session?.LogMessage($"Retrieved procedure parameters schema from MetaCache: [{(pProcedure == null ? "<NULL>" : pProcedure)}] Success: {(_ProcCols == null ? 0 : _ProcCols.Length)} results", 2, "META", "Schema");
                                return _ProcCols;
                            }

                            // got back from server and not found in cache
                            _ProcCols = source.GetProcedureParameters(pCatalog, pSchema, pProcedure);
                            // The provider answer is stored through o and returned, even when it
                            // is null.
                            session?.LogMessage($"Retrieved procedure parameters schema from LiveServer: [{(pProcedure == null ? "<NULL>" : pProcedure)}] Success: {(_ProcCols == null ? 0 : _ProcCols.Length)} results", 2, "META", "Schema");

                            // insert procedure parameters into cache
                            lDataLayer.o(pCatalog, pSchema, pProcedure, _ProcCols);
                            session?.LogMessage($"Inserted procedure parameters schema into MetaCache: [{(pProcedure == null ? "<NULL>" : pProcedure)}] Success: {(_ProcCols == null ? 0 : _ProcCols.Length)} results", 1, "META", "Schema");
                        }
                    }

                    // return results
                    return _ProcCols;
                }
            }
        }
        /// <summary>
        /// Prepares the two members the caching paths need, tableTypes and metaCache. It must
        /// finish before any getter whose switch is on. A missing source is reported as a
        /// ProviderException before anything else. Any failure inside the try is logged and
        /// rethrown as a plain Exception whose message is the full text of the original, with the
        /// original kept as InnerException.
        /// </summary>
        public override void Initialize()
        {
            if (this.source == null)
                throw new ProviderException("MetadataCacheContext", "There is no source DataContext!");

            try
            {
                // The explicit cast throws InvalidCastException if the provider returns some other
                // type, and that exception is wrapped by the catch below. A null result is
                // accepted and leaves tableTypes null.
                tableTypes = (TableTypeSource)session.GetProvider(typeof(TableTypeSource));

                MetaCacheFactory lMetaProv = new MetaCacheFactory();
                // metaCache is set only if q returns normally. If gV then throws, the field stays
                // assigned even though Initialize fails.
                metaCache = lMetaProv.q(session);

                // let the cache engine to check it's state
                metaCache.gV();
            }
            catch (Exception ex)
            {
                // session is cast to IDataSource here. If the cast fails, that exception escapes
                // from the catch block as it is and replaces the one being handled.
                ITraceSink lLogProvider = ((IDataSource)session).GetLogger();

                // Logging is skipped when there is no logger, but the exception is rethrown either
                // way.
                if (lLogProvider != null)
                    lLogProvider.CI(1, "MetadataCacheContex", ex.ToString());

                throw new Exception(ex.ToString(), ex);
            }
        }

        /* private static methods */
        static QueryOptions2 LoadCacheOptions(ISession pCtx)
        {
            // Maps each cache kind onto one or two flags. Schema sets IsTransient and
            // IsCaseSensitive, which cover catalogs and schemas; Table sets IsSorted and
            // IsNullable; Column, Procedure, ProcedureParameter and Index each set one flag.
            // CacheMetadataKind.Catalog is never asked for, so catalog caching follows the Schema
            // settings.
            QueryOptions2 lMetaCacheInfo = new QueryOptions2();

            lMetaCacheInfo.IsTransient = lMetaCacheInfo.IsCaseSensitive = CachingOnly(CacheMetadataKind.Schema, pCtx);
            lMetaCacheInfo.IsSorted = lMetaCacheInfo.IsNullable = CachingOnly(CacheMetadataKind.Table, pCtx);
            lMetaCacheInfo.IsUpdateable = CachingOnly(CacheMetadataKind.Column, pCtx);
            lMetaCacheInfo.IsDistinct = CachingOnly(CacheMetadataKind.Procedure, pCtx);
            lMetaCacheInfo.IsAscending = CachingOnly(CacheMetadataKind.ProcedureParameter, pCtx);
            lMetaCacheInfo.IsFiltered = CachingOnly(CacheMetadataKind.Index, pCtx);

            return lMetaCacheInfo;
        }
        /// <summary>
        /// Decides whether one kind of metadata is cached. For Schema, Table and Index, a named
        /// text setting wins over its plural alternate, and both win over the GetBoolOption value
        /// for the matching CacheFeature. For Column, Procedure and ProcedureParameter, a single
        /// GetBoolSetting call decides. Any other kind returns false.
        /// </summary>
        static bool CachingOnly(CacheMetadataKind pMetaType, ISession pCtx)
        {
            switch (pMetaType)
            {
                // Catalog and Schema share one case, so both kinds read the same two settings and
                // feature option.
                case CacheMetadataKind.Catalog:
                case CacheMetadataKind.Schema:
                    {
                        string lCachingSchema = pCtx.GetStringSetting("cachemetadataschema");
                        string lCacheMetadataSchemaAlt = pCtx.GetStringSetting("cachemetadataschemas");
                        // Read before the try, so the same value serves as the result when both
                        // settings are empty and when a setting cannot be parsed.
                        bool lEnabled = pCtx.GetBoolOption(CacheFeature.SchemaCaching, true);

                        try
                        {
                            // Convert.ToBoolean accepts only true or false, in any letter case.
                            // Example: cachemetadataschema "false" returns false whatever the
                            // alternate says, and an empty or null value moves on to
                            // cachemetadataschemas. A value like "yes" or "1" throws
                            // FormatException, and the catch returns lEnabled without looking at
                            // the alternate at all.
                            if (!String.IsNullOrEmpty(lCachingSchema))
                                return Convert.ToBoolean(lCachingSchema);
                            else if (!String.IsNullOrEmpty(lCacheMetadataSchemaAlt))
                                return Convert.ToBoolean(lCacheMetadataSchemaAlt);
                            else
                                return lEnabled;
                        }
                        catch (Exception ex)
                        {
                            return lEnabled;
                        }
                    }
                case CacheMetadataKind.Table:
                    {
                        string lCachingTable = pCtx.GetStringSetting("cachemetadatatable");
                        string lCacheMetadataTableAlt = pCtx.GetStringSetting("cachemetadatatables");
                        bool lEnabled = pCtx.GetBoolOption(CacheFeature.TableCaching, true);

                        try
                        {
                            // Same precedence as the schema case: cachemetadatatable, then
                            // cachemetadatatables, then the TableCaching option. An unparsable
                            // first setting goes straight to the option.
                            if (!String.IsNullOrEmpty(lCachingTable))
                                return Convert.ToBoolean(lCachingTable);
                            else if (!String.IsNullOrEmpty(lCacheMetadataTableAlt))
                                return Convert.ToBoolean(lCacheMetadataTableAlt);
                            else
                                return lEnabled;
                        }
                        catch (Exception ex)
                        {
                            return lEnabled;
                        }
                    }
                case CacheMetadataKind.Column:
                    {
                        // These three kinds have no alternate key and no parse guard here.
                        // GetBoolSetting receives the feature option's value as its second
                        // argument.
                        return pCtx.GetBoolSetting("cachemetadatatablecolumns", pCtx.GetBoolOption(CacheFeature.ColumnCaching, true));
                    }
                case CacheMetadataKind.Procedure:
                    {
                        return pCtx.GetBoolSetting("cachemetadataprocedures", pCtx.GetBoolOption(CacheFeature.ProcedureCaching, true));
                    }
                case CacheMetadataKind.ProcedureParameter:
                    {
                        return pCtx.GetBoolSetting("cachemetadataprocedureparameters", pCtx.GetBoolOption(CacheFeature.ProcedureParameterCaching, true));
                    }
                case CacheMetadataKind.Index:
                    {
                        string lCachingIndex = pCtx.GetStringSetting("cachemetadataindex");
                        string lCacheMetadataIndexAlt = pCtx.GetStringSetting("cachemetadataindexes");
                        bool lEnabled = pCtx.GetBoolOption(CacheFeature.IndexCaching, true);

                        try
                        {
                            // Same precedence for indexes: cachemetadataindex, then
                            // cachemetadataindexes, then the IndexCaching option.
                            if (!String.IsNullOrEmpty(lCachingIndex))
                                return Convert.ToBoolean(lCachingIndex);
                            else if (!String.IsNullOrEmpty(lCacheMetadataIndexAlt))
                                return Convert.ToBoolean(lCacheMetadataIndexAlt);
                            else
                                return lEnabled;
                        }
                        catch (Exception ex)
                        {
                            return lEnabled;
                        }
                    }
                // Reached only for kinds not listed above, which are then treated as not cached.
                default:
                    return false;
            }
        }
        /// <summary>
        /// Tests whether any bit of pCommand is also set in the value gI returns. Example: if gI
        /// returned binary 0110, a pCommand of 0010 gives a nonzero AND and true, while 0001 gives
        /// 0 and false. Every caching getter calls it with NumericBounds.One to decide whether to
        /// try the unlocked first read.
        /// </summary>
        static bool TableSupport(MetaCache pLayer, long pCommand)
        {
            if ((pLayer.gI() & pCommand) != 0)
            {
                return true;
            }

            return false;
        }

        /* protected helpers */
        internal MetaCache GetMetaCache() { return metaCache; }
        /// <summary>
        /// Checks whether pAreaName is one of the strings in the CacheAreas option. The match is
        /// exact and case-sensitive, because Array.IndexOf compares strings with Equals. A null or
        /// empty option gives false. GetColumns asks for Columns, and GetTablesByType asks for
        /// Tables or Views.
        /// </summary>
        protected internal bool HasConfiguredValue(string pAreaName)
        {
            // The cast throws InvalidCastException if the option holds something other than a
            // string array; a null option passes through the cast unchanged.
            string[] _DisAreas = (string[])((IDataSource)session).GetOption(CacheFeature.CacheAreas);

            if (_DisAreas != null && _DisAreas.Length > 0)
                return Array.IndexOf(_DisAreas, pAreaName) > -1;
            else
                return false;
        }
        /// <summary>
        /// Classifies a table type as T or V. With tableTypes, a type found in the st list is T and
        /// any other type is V. Without tableTypes, only the exact string TABLE is T. Example:
        /// without tableTypes, both "VIEW" and "table" give V. On that path pType must not be null,
        /// because Equals is called on it.
        /// </summary>
        protected internal string GetTableOrViewCode(string pType)
        {
            if (tableTypes != null)
            {
                string[] _SupTypes = tableTypes.st();
                return Array.IndexOf(_SupTypes, pType) > -1 ? "T" : "V";
            }
            else
                return pType.Equals("TABLE") ? "T" : "V";
        }

        /* private helpers */
        private TableInfo[] GetTablesByType(string pCatalog, string pSchema, string pTableMask, string pTableType)
        {
            // Runs the cache pattern for one table type under TABLE locks keyed by catalog, schema
            // and mask. pTableType is not passed to VV or Vj, so those calls get the same
            // arguments for every type with the same catalog, schema and mask. The final fetch
            // depends on the CacheAreas option. If the option lists the area for this type's code,
            // all types are fetched and stored with a null type, and the result is a fresh read
            // for the requested type. Otherwise only the requested type is fetched and stored.
            MetaCache lDataLayer = metaCache;
            TableInfo[] _Tables = null;
            Object _Lock = null;

            // check support for tables
            if (TableSupport(lDataLayer, NumericBounds.One))
            {
                // query metacache
                try
                {
                    _Tables = lDataLayer.Q(pCatalog, pSchema, pTableMask, pTableType);
                }
                catch (MetadataException ex)
                {
                    // wait for exclusive lock
                    _Lock = lDataLayer.VV("TABLE", pCatalog, pSchema, pTableMask);
                    lock (_Lock)
                    {
                        // The refresh result is discarded, so _Tables stays null and control moves
                        // on to the locked reads below.
                        this.RefreshTables(pCatalog, pSchema, pTableMask, pTableType);
                    }
                }

                // return results
                if (_Tables != null)
                {
                    session?.LogMessage($"Retrieved table schema from MetaCache: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");
                    return _Tables;
                }
            }

            // table support do not exist, memory (non physical) database or server could not provide table
            Object _Lock1 = lDataLayer.Vj("TABLE", pCatalog, pSchema, pTableMask);

            lock (_Lock1)
            {
                // query metacache
                try
                {
                    // The first read under the Vj object. It uses the same four arguments as the
                    // unlocked read, pTableType included.
                    _Tables = lDataLayer.Q(pCatalog, pSchema, pTableMask, pTableType);
                }
                catch (MetadataException ex)
                {
                    if (_Lock == null)
                        _Lock = lDataLayer.VV("TABLE", pCatalog, pSchema, pTableMask);

                    // wait for exclusive lock
                    lock (_Lock)
                    {
                        this.RefreshTables(pCatalog, pSchema, pTableMask, pTableType);
                    }
                }

                // return results
                if (_Tables != null)
                {
                    session?.LogMessage($"Retrieved table schema from MetaCache: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");
                    return _Tables;
                }

                // Example: without tableTypes, pTableType VIEW gives V and the area name Views,
                // while TABLE gives T and Tables.
                string lTabTypeStr = this.GetTableOrViewCode(pTableType);
                string lDisAreas = lTabTypeStr.Equals("T")
                                 ? "Tables"
                                 : "Views";

                // The VV object is fetched before the branch, so both branches lock the same
                // object.
                if (_Lock == null)
                    _Lock = lDataLayer.VV("TABLE", pCatalog, pSchema, pTableMask);

                if (this.HasConfiguredValue(lDisAreas))
                {
                    // wait for exclusive lock
                    lock (_Lock)
                    {
                        try
                        {
                            _Tables = lDataLayer.Q(pCatalog, pSchema, pTableMask, pTableType);
                        }
                        catch (MetadataException ex)
                        {
                            // r receives the SCHEMA/TABLE pair in both branches, the same pair
                            // RefreshTables uses.
                            lDataLayer.r(pCatalog, pSchema, pTableMask, "SCHEMA", "TABLE");
                        }

                        // return results
                        if (_Tables != null)
                        {
                            session?.LogMessage($"Retrieved table schema from MetaCache: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");
                            return _Tables;
                        }

                        // got back from server and not found in cache
                        _Tables = source.GetTables(pCatalog, pSchema, pTableMask, null);
                        // The provider is called with a null type list, and the rows are stored
                        // through H with a null type. The return value is then replaced by a fresh
                        // Q call for pTableType, so the two log lines count the full fetch.
                        session?.LogMessage($"Retrieved table schema from LiveServer: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");

                        // insert tables into cache
                        lDataLayer.H(pCatalog, pSchema, pTableMask, null, _Tables);
                        session?.LogMessage($"Inserted table schema into MetaCache: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");

                        // return back what was query based on requested Table Type
                        _Tables = lDataLayer.Q(pCatalog, pSchema, pTableMask, pTableType);
                    }
                }
                else
                {
                    // wait for exclusive lock
                    lock (_Lock)
                    {
                        try
                        {
                            _Tables = lDataLayer.Q(pCatalog, pSchema, pTableMask, pTableType);
                        }
                        catch (MetadataException ex)
                        {
                            lDataLayer.r(pCatalog, pSchema, pTableMask, "SCHEMA", "TABLE");
                        }

                        // return results
                        if (_Tables != null)
                        {
                            session?.LogMessage($"Retrieved table schema from MetaCache: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");
                            return _Tables;
                        }

                        // got back from server and not found in cache
                        _Tables = source.GetTables(pCatalog, pSchema, pTableMask, new string[] { pTableType });
                        // This branch asks the provider only for pTableType, wrapped in a
                        // one-element array, and stores the rows under that type.
                        session?.LogMessage($"Retrieved table schema from LiveServer: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");

                        // insert tables into cache
                        lDataLayer.H(pCatalog, pSchema, pTableMask, pTableType, _Tables);
                        session?.LogMessage($"Inserted table schema into MetaCache: Table: [{(pTableMask == null ? "<NULL>" : pTableMask)}] TableType: [{(pTableType == null ? "<NULL>" : pTableType)}] Success: {(_Tables == null ? 0 : _Tables.Length)} results", 2, "META", "Schema");
                    }
                }

                // return results
                return _Tables;
            }
        }
        /// <summary>
        /// Returns the cached catalogs. On a MetadataException it fetches them from the provider,
        /// calls r with the ROOT/CATALOG pair, stores them through UY and returns them. A null that
        /// Uz returns without an exception is passed back as it is. The getters call this helper
        /// while holding the VV object for CATALOG.
        /// </summary>
        private CatalogInfo[] RefreshCatalogs()
        {
            MetaCache lDataLayer = metaCache;
            CatalogInfo[] lData = null;

            try
            {
                lData = lDataLayer.Uz();
                return lData;
            }
            catch (MetadataException)
            {
                // get the data fron the server
                lData = source.GetCatalog();

                // r is called before UY, the same order the getters follow when their last cache
                // read fails.
                lDataLayer.r(null, null, null, "ROOT", "CATALOG");
                lDataLayer.UY(lData);

                return lData;
            }
        }
        /// <summary>
        /// Same shape as RefreshCatalogs, keyed by pCatalog. The CATALOG/SCHEMA pair goes to r
        /// before the provider result is stored through Co.
        /// </summary>
        private SchemaInfo2[] RefreshSchemas(string pCatalog)
        {
            MetaCache lDataLayer = metaCache;
            SchemaInfo2[] lData = null;

            try
            {
                lData = lDataLayer.UI(pCatalog);
                return lData;
            }
            catch (MetadataException)
            {
                // get the data fron the server
                lData = source.GetSchema(pCatalog);

                lDataLayer.r(pCatalog, null, null, "CATALOG", "SCHEMA");
                lDataLayer.Co(pCatalog, lData);

                return lData;
            }
        }
        /// <summary>
        /// Unlike the catalog and schema helpers, a null cache result without an exception ends in
        /// null here, with no server fetch. Only a MetadataException leads to the provider call, r
        /// with TABLE/COLUMNS, and the store through m.
        /// </summary>
        private ColumnInfo[] RefreshColumns(string pCatalog, string pSchema, string pTable)
        {
            MetaCache lDataLayer = metaCache;
            ColumnInfo[] lData = null;

            try
            {
                lData = lDataLayer.CN(pCatalog, pSchema, pTable);
                if (lData != null)
                {
                    return lData;
                }
            }
            catch (MetadataException)
            {
                // get the data fron the server
                lData = source.GetColumns(pCatalog, pSchema, pTable);

                lDataLayer.r(pCatalog, pSchema, pTable, "TABLE", "COLUMNS");
                lDataLayer.m(pCatalog, pSchema, pTable, lData);

                return lData;
            }

            // Reached only when CN returned null without throwing; the assignment has no effect
            // beyond returning null.
            return lData = null;
        }
        /// <summary>
        /// Same shape as RefreshColumns for indexes. A MetadataException leads to the provider
        /// fetch, r with TABLE/INDEXES and the store through z, while a plain null from CH is
        /// returned as null.
        /// </summary>
        private IndexInfo[] RefreshIndexes(string pCatalog, string pSchema, string pTable)
        {
            MetaCache lDataLayer = metaCache;
            IndexInfo[] _Indexes = null;

            try
            {
                _Indexes = lDataLayer.CH(pCatalog, pSchema, pTable);
                if (_Indexes != null)
                {
                    return _Indexes;
                }
            }
            catch (MetadataException)
            {
                // get the data fron the server
                _Indexes = source.GetIndexes(pCatalog, pSchema, pTable);

                lDataLayer.r(pCatalog, pSchema, pTable, "TABLE", "INDEXES");
                lDataLayer.z(pCatalog, pSchema, pTable, _Indexes);

                return _Indexes;
            }

            return _Indexes = null;
        }
        /// <summary>
        /// On a MetadataException it fetches only the requested type, wrapped in a one-element
        /// array, and stores it under that type through H. Unlike the last step of GetTablesByType,
        /// it never consults the CacheAreas option.
        /// </summary>
        private TableInfo[] RefreshTables(string pCatalog, string pSchema, string pTableMask, string pTableType)
        {
            MetaCache lDataLayer = metaCache;
            TableInfo[] lData = null;

            try
            {
                lData = lDataLayer.Q(pCatalog, pSchema, pTableMask, pTableType);
                if (lData != null)
                {
                    return lData;
                }
            }
            catch (MetadataException)
            {
                // get back from server
                lData = source.GetTables(pCatalog, pSchema, pTableMask, new string[] { pTableType });

                // The SCHEMA/TABLE pair matches the r calls GetTablesByType makes before its own
                // provider fetch.
                lDataLayer.r(pCatalog, pSchema, pTableMask, "SCHEMA", "TABLE");
                lDataLayer.H(pCatalog, pSchema, pTableMask, pTableType, lData);

                return lData;
            }

            return lData = null;
        }
        /// <summary>
        /// Same shape for procedures, keyed by the mask. A MetadataException leads to the provider
        /// fetch, r with SCHEMA/PROCEDURE and the store through F, while a null from Cg without an
        /// exception is returned as null.
        /// </summary>
        private ProcedureInfo[] RefreshProcedures(string pCatalog, string pSchema, string pProcLikeMask)
        {
            MetaCache lDataLayer = metaCache;
            ProcedureInfo[] lData = null;

            try
            {
                lData = lDataLayer.Cg(pCatalog, pSchema, pProcLikeMask);
                if (lData != null)
                {
                    return lData;
                }
            }
            catch (MetadataException)
            {
                // get the data fron the server
                lData = source.GetProcedures(pCatalog, pSchema, pProcLikeMask);

                lDataLayer.r(pCatalog, pSchema, pProcLikeMask, "SCHEMA", "PROCEDURE");
                lDataLayer.F(pCatalog, pSchema, pProcLikeMask, lData);

                return lData;
            }

            return lData = null;
        }
        /// <summary>
        /// Same shape for procedure parameters, with r receiving PROCEDURE/PARAMETERS and the store
        /// going through o. This is the only Refresh helper whose return value a getter uses.
        /// </summary>
        private ProcedureParameterInfo[] RefreshProcedureParameters(string pCatalog, string pSchema, string pProcedure)
        {
            MetaCache lDataLayer = metaCache;
            ProcedureParameterInfo[] lData = null;

            try
            {
                lData = lDataLayer.Cs(pCatalog, pSchema, pProcedure);
                if (lData != null)
                {
                    return lData;
                }
            }
            catch (MetadataException)
            {
                // get the data fron the server
                lData = source.GetProcedureParameters(pCatalog, pSchema, pProcedure);

                lDataLayer.r(pCatalog, pSchema, pProcedure, "PROCEDURE", "PARAMETERS");
                lDataLayer.o(pCatalog, pSchema, pProcedure, lData);

                return lData;
            }

            return lData = null;
        }
    }
}
