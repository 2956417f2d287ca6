/*
 * Puts a metadata cache store in front of a wrapped source so that catalog, schema, table, column,
 * index, procedure and function metadata queries are answered from the store when it holds an
 * entry, and otherwise fetched live and written back. Per-kind switches, read from connection
 * properties once in the constructor, let a query skip the store entirely. Each public query walks
 * the same ladder: an unlocked read when the store does not require locking, a read under the
 * kind's read lock, a recheck under the ROOT read lock, and then a live fetch whose result is
 * inserted under the kind's write lock. The private Load helpers do the read-then-fetch step for
 * the unlocked path. Table and column queries can widen a live fetch to a whole schema or
 * everything, depending on dynamic schema options, and filter the result afterwards.
 */
using Compression;
using System;

namespace Compression
{
    /// <summary>
    /// The constructor hands the same context and source to ForwardingLayer. The overrides below
    /// reach the source directly through the source field whenever a query bypasses or misses the
    /// store.
    /// </summary>
    internal class CachedSchemaContext : ForwardingLayer
    {
        /// <summary>
        /// Supplies connection properties, settings, services and the logger. Cache hits, live
        /// fetches and inserts are all logged through it under the MetaCache category.
        /// </summary>
        private SourceContext context;
        /// <summary>
        /// Stays null until Initialize creates and opens it. Every cached path reads the store's
        /// flags first, so Initialize must run before any query whose cache switch is on.
        /// </summary>
        private MetaCacheStore metaCache;
        /// <summary>
        /// The lower layer consulted on every bypass and every store miss. Initialize throws when
        /// it is null.
        /// </summary>
        private ConnectionHandle source;
        /// <summary>
        /// Optional service looked up in Initialize. When the lookup yields null, GetTableTypeCode
        /// falls back to comparing the type with TABLE.
        /// </summary>
        private CatalogNameCache catalogNames;
        /// <summary>
        /// Per-kind switches computed once at construction, so property changes made afterwards do
        /// not change which queries use the store.
        /// </summary>
        private CacheSettings settings;
        /// <summary>
        /// Only keeps the references and computes the switches here. The store itself is created
        /// later in Initialize.
        /// </summary>
        public CachedSchemaContext(SourceContext context, ConnectionHandle source) : base(context, source)
        {
            this.context = context;
            this.source = source;
            this.settings = CachedSchemaContext.CreateSettings(context);
        }
        /// <summary>
        /// Catalog lookup using the ladder shared by all cached queries in this class. A null from
        /// the store counts as not found yet and moves on to the next step. In the final step, a
        /// MetaCacheMissException also makes the insert ensure the parent entry first. The live
        /// data comes from the source's GetParameters, and whatever it returns, null included, is
        /// stored.
        /// </summary>
        public override CatalogInfo[] GetParameters()
        {
            // With catalog caching off the store is never touched, so this path needs no prior
            // Initialize.
            bool bypassCache = !this.settings.CacheCatalogs;
            if (bypassCache)
            {
                return this.source.GetParameters();
            }
            MetaCacheStore cache = this.metaCache;
            CatalogInfo[] items = null;
            // The store's flags decide whether a first read without any lock is allowed. With the
            // RequireLocking bit set, every read goes through the locked steps below.
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetCatalogs();
                }
                catch (MetaCacheMissException)
                {
                    // On a miss, LoadCatalogs repeats the read under the read lock and fetches
                    // from the source if the store still misses. It returns null only when the
                    // store answers null without throwing, and control then falls through to the
                    // locked steps.
                    items = this.LoadCatalogs();
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
                    {
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            // A miss here is swallowed: items stays null, and the ROOT step below repeats the
            // lookup and records whether it was a miss.
            object readLock = cache.GetReadLock("CATALOG", null, null, null);
            lock (readLock)
            {
                try
                {
                    items = cache.GetCatalogs();
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
                {
                    items.Length
                }), new object[0]);
                return items;
            }
            // The CATALOG read lock is already released when ROOT is taken, so another caller may
            // have filled the store in between. Rechecking under ROOT returns that caller's result
            // instead of fetching again.
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                // True only when the store threw a miss rather than returning null. It decides
                // whether EnsureParent runs before the insert.
                bool missing = false;
                try
                {
                    items = cache.GetCatalogs();
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
                    {
                        items.Length
                    }), new object[0]);
                    return items;
                }
                // The live fetch runs while ROOT is held, so other callers locking the same ROOT
                // object wait until the insert below is done. A null result is not an error: it is
                // logged as 0 results and stored as given.
                items = this.source.GetParameters();
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved catalog from LiveServer Success: {0} results", new object[]
                {
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                // The write lock is taken inside ROOT, here and in every other method that holds
                // both. The two are therefore never acquired in opposite orders.
                object writeLock = cache.GetWriteLock("CATALOG", null, null, null);
                lock (writeLock)
                {
                    if (missing)
                    {
                        // After a miss, the ROOT-to-CATALOG parent is ensured before PutCatalogs.
                        // When the store had merely returned null, the put runs without it.
                        cache.EnsureParent(null, null, null, "ROOT", "CATALOG");
                    }
                    cache.PutCatalogs(items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted catalog into MetaCache Success: {0} results", new object[]
                    {
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            // Reached only after a live fetch, so the result may be null when the source returned
            // null.
            return items;
        }
        /// <summary>
        /// Caches the schema list of one catalog with the same ladder as GetParameters. It uses the
        /// SCHEMA lock for that catalog, and live data comes from the source's GetProcedureColumns.
        /// A null catalog is a valid key and is logged as &lt;NULL&gt;.
        /// </summary>
        public override SchemaTableInfo[] GetProcedureColumns(string catalog)
        {
            bool bypassCache = !this.settings.CacheSchemas;
            if (bypassCache)
            {
                return this.source.GetProcedureColumns(catalog);
            }
            MetaCacheStore cache = this.metaCache;
            SchemaTableInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetSchemas(catalog);
                }
                catch (MetaCacheMissException)
                {
                    // LoadSchemas fills the store on a miss. A null from it sends control on to
                    // the locked steps.
                    items = this.LoadSchemas(catalog);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (catalog == null) ? "<NULL>" : catalog,
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            object readLock = cache.GetReadLock("SCHEMA", catalog, null, null);
            lock (readLock)
            {
                try
                {
                    items = cache.GetSchemas(catalog);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (catalog == null) ? "<NULL>" : catalog,
                    items.Length
                }), new object[0]);
                return items;
            }
            // Recheck under ROOT because the SCHEMA read lock has already been released.
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetSchemas(catalog);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (catalog == null) ? "<NULL>" : catalog,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                items = this.source.GetProcedureColumns(catalog);
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (catalog == null) ? "<NULL>" : catalog,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("SCHEMA", catalog, null, null);
                lock (writeLock)
                {
                    if (missing)
                    {
                        // After a miss, the CATALOG-to-SCHEMA parent for this catalog is ensured
                        // before the schemas are put.
                        cache.EnsureParent(catalog, null, null, "CATALOG", "SCHEMA");
                    }
                    cache.PutSchemas(catalog, items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (catalog == null) ? "<NULL>" : catalog,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            return items;
        }
        /// <summary>
        /// Adds type filtering to the ladder. The store is queried with cachedTypes, which is
        /// either the caller's single-type array or null, meaning all types. Whenever that differs
        /// from the caller's array, the result is narrowed back to the requested types. Live
        /// fetches may also be widened to a whole schema or to everything, depending on provider
        /// settings and dynamic schema options.
        /// </summary>
        public override ODataRequest[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            bool bypassCache = !this.settings.CacheTables;
            if (bypassCache)
            {
                return this.source.GetTables(catalog, schema, table, tableTypes);
            }
            // A type filter reaches the store only when types were given and the options do not
            // list both Tables and Views. Example: tableTypes {"VIEW"} with options {"Tables"}
            // gives cachedTypes {"VIEW"}; {"TABLE","VIEW"} gives null because more than one type
            // is requested; any tableTypes with options {"Tables","Views"} gives null. A
            // single-type cachedTypes has exactly one element, which the logging below reads as
            // cachedTypes[0].
            bool typeFilterUsable = tableTypes != null && (!this.IsCachedType("Tables") || !this.IsCachedType("Views"));
            string[] cachedTypes;
            if (typeFilterUsable)
            {
                bool singleType = tableTypes.Length == 1;
                if (singleType)
                {
                    cachedTypes = tableTypes;
                }
                else
                {
                    cachedTypes = null;
                }
            }
            else
            {
                cachedTypes = null;
            }
            MetaCacheStore cache = this.metaCache;
            ODataRequest[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetTables(catalog, schema, table, cachedTypes);
                }
                catch (MetaCacheMissException)
                {
                    items = this.LoadTables(catalog, schema, table, cachedTypes);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        (cachedTypes == null) ? "<NULL>" : cachedTypes[0],
                        items.Length
                    }), new object[0]);
                    // This is a reference comparison: cachedTypes either is the caller's array or
                    // is null. They differ exactly when the caller gave types but the store was
                    // queried with null; FilterTables then keeps only rows of the listed types.
                    // With tableTypes null both are null, and every row is returned.
                    if (cachedTypes != tableTypes)
                    {
                        items = this.FilterTables(items, tableTypes);
                    }
                    return items;
                }
            }
            // Second step, under the TABLE read lock for this catalog, schema and table. A miss
            // leaves items null for the ROOT recheck.
            object readLock = cache.GetReadLock("TABLE", catalog, schema, table);
            lock (readLock)
            {
                try
                {
                    items = cache.GetTables(catalog, schema, table, cachedTypes);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
                {
                    (table == null) ? "<NULL>" : table,
                    (cachedTypes == null) ? "<NULL>" : cachedTypes[0],
                    items.Length
                }), new object[0]);
                if (cachedTypes != tableTypes)
                {
                    items = this.FilterTables(items, tableTypes);
                }
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetTables(catalog, schema, table, cachedTypes);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        (cachedTypes == null) ? "<NULL>" : cachedTypes[0],
                        items.Length
                    }), new object[0]);
                    if (cachedTypes != tableTypes)
                    {
                        items = this.FilterTables(items, tableTypes);
                    }
                    return items;
                }
                // By default the live fetch asks the source for every table in the catalog and
                // schema (table name null), and the store receives that list under a null table
                // name. The table name is kept only when the sample-as-columns provider setting is
                // on or excluded schemas are configured.
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = null;
                bool sampleAsColumns = ProcedureRegistry.ProviderSettings.GetBool(ColumnKind.DYNAMIC_SCHEMA_SAMPLE_AS_COLUMNS, false);
                bool hasExcludedSchemas = !(ProcedureRegistry.ProviderSettings.GetValue(ColumnKind.EXCLUDE_SCHEMAS) == null);
                bool useTableName = sampleAsColumns || hasExcludedSchemas;
                if (useTableName)
                {
                    liveTable = table;
                }
                // When ShouldFetchAll agrees, catalog and schema are dropped too, and the whole
                // table list for the type filter is fetched and stored.
                bool fetchAll = this.ShouldFetchAll(tableTypes);
                if (fetchAll)
                {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }
                // The source gets cachedTypes, not tableTypes. With several requested types it is
                // therefore asked with no type filter, and the filter at the end narrows the rows.
                items = this.source.GetTables(liveCatalog, liveSchema, liveTable, cachedTypes);
                // The write lock is keyed by the caller's catalog, schema and table, while
                // EnsureParent and PutTables use the possibly widened live keys. missing still
                // comes from the ROOT recheck.
                object writeLock = cache.GetWriteLock("TABLE", catalog, schema, table);
                lock (writeLock)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        (cachedTypes == null) ? "<NULL>" : cachedTypes[0],
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                    if (missing)
                    {
                        cache.EnsureParent(liveCatalog, liveSchema, liveTable, "SCHEMA", "TABLE");
                    }
                    cache.PutTables(liveCatalog, liveSchema, liveTable, cachedTypes, items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        (cachedTypes == null) ? "<NULL>" : cachedTypes[0],
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            // Live results pass through the same type filter as store hits. A null from the source
            // is returned as null without filtering.
            if (cachedTypes != tableTypes && items != null)
            {
                items = this.FilterTables(items, tableTypes);
            }
            return items;
        }
        /// <summary>
        /// Reads whole-table column lists from the store and narrows them to one column with
        /// FilterColumns. If the dynamic schema options list Columns, a live fetch loads the
        /// columns of every table at once, and the answer is then read back from the store.
        /// Otherwise, a live fetch for a single named column is returned without being stored.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            bool bypassCache = !this.settings.CacheColumns;
            if (bypassCache)
            {
                return this.source.GetColumns(catalog, schema, table, column);
            }
            MetaCacheStore cache = this.metaCache;
            ColumnInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetColumns(catalog, schema, table);
                }
                catch (MetaCacheMissException)
                {
                    // With Columns cached, LoadColumns stores its wide fetch under null keys. Its
                    // return value is therefore replaced by a fresh store read with the caller's
                    // table keys.
                    items = this.LoadColumns(catalog, schema, table, column);
                    if (this.IsCachedType("Columns"))
                    {
                        items = cache.GetColumns(catalog, schema, table);
                    }
                }
                if (items != null)
                {
                    // A non-empty column name is matched ignoring case; for example, column "id"
                    // keeps entries named ID, Id or id. Filtering a list that LoadColumns already
                    // filtered changes nothing, since it holds only matching names.
                    if (!StringUtil.IsNullOrEmpty(column))
                    {
                        items = this.FilterColumns(items, column);
                    }
                    ProviderLog logger = this.context.GetLogger();
                    if (logger != null)
                    {
                        this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
                        {
                            (table == null) ? "<NULL>" : table,
                            items.Length
                        }), new object[0]);
                    }
                    return items;
                }
            }
            object readLock = cache.GetReadLock("COLUMNS", catalog, schema, table);
            // Fixed before any lock is taken. It decides both how wide the live fetch is and
            // whether the store is read again at the end.
            bool fetchAll = this.IsCachedType("Columns");
            lock (readLock)
            {
                try
                {
                    items = cache.GetColumns(catalog, schema, table);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                if (!StringUtil.IsNullOrEmpty(column))
                {
                    items = this.FilterColumns(items, column);
                }
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (table == null) ? "<NULL>" : table,
                    items.Length
                }), new object[0]);
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetColumns(catalog, schema, table);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    if (!StringUtil.IsNullOrEmpty(column))
                    {
                        items = this.FilterColumns(items, column);
                    }
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = table;
                // With Columns cached, all three keys become null so one source call returns the
                // columns of every table. No column name is passed, so nothing is dropped before
                // storing.
                if (fetchAll)
                {
                    liveCatalog = (liveSchema = (liveTable = null));
                }
                items = this.source.GetColumns(liveCatalog, liveSchema, liveTable, fetchAll ? null : column);
                // Without fetchAll and with a column name, the source was asked for one column
                // only. That partial list is returned directly and never stored, so it cannot
                // stand in the store as the table's full column list.
                bool skipCache = !fetchAll && !StringUtil.IsNullOrEmpty(column);
                if (skipCache)
                {
                    return items;
                }
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (table == null) ? "<NULL>" : table,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("COLUMNS", catalog, schema, table);
                lock (writeLock)
                {
                    // The insert uses the live keys, which are all null under fetchAll. The
                    // TABLE-to-COLUMNS parent is ensured only after a miss.
                    if (missing)
                    {
                        cache.EnsureParent(liveCatalog, liveSchema, liveTable, "TABLE", "COLUMNS");
                    }
                    cache.PutColumns(liveCatalog, liveSchema, liveTable, items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (liveCatalog == null) ? "<NULL>" : liveCatalog,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            // Under fetchAll the stored list spans every table. The caller's own table is
            // therefore read back from the store with the original keys and then narrowed to the
            // column, if one was named.
            if (fetchAll)
            {
                items = cache.GetColumns(catalog, schema, table);
                if (!StringUtil.IsNullOrEmpty(column))
                {
                    items = this.FilterColumns(items, column);
                }
            }
            return items;
        }
        /// <summary>
        /// Caches primary key information as index entries per table, under the INDEXES lock key
        /// and the TABLE-to-INDEXES parent. Catalog, schema and table go to the source unchanged,
        /// with no widening or filtering.
        /// </summary>
        public override IndexInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            bool bypassCache = !this.settings.CacheIndexes;
            if (bypassCache)
            {
                return this.source.GetPrimaryKeys(catalog, schema, table);
            }
            MetaCacheStore cache = this.metaCache;
            IndexInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetIndexes(catalog, schema, table);
                }
                catch (MetaCacheMissException)
                {
                    // LoadIndexes repeats the read under lock and fills the store on a miss. A
                    // null from it falls through to the locked steps.
                    items = this.LoadIndexes(catalog, schema, table);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            object readLock = cache.GetReadLock("INDEXES", catalog, schema, table);
            lock (readLock)
            {
                try
                {
                    items = cache.GetIndexes(catalog, schema, table);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (table == null) ? "<NULL>" : table,
                    items.Length
                }), new object[0]);
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetIndexes(catalog, schema, table);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                // Live primary keys are fetched with the caller's keys while ROOT is held, and
                // stored as returned, null included.
                items = this.source.GetPrimaryKeys(catalog, schema, table);
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (table == null) ? "<NULL>" : table,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("INDEXES", catalog, schema, table);
                lock (writeLock)
                {
                    if (missing)
                    {
                        cache.EnsureParent(catalog, schema, table, "TABLE", "INDEXES");
                    }
                    cache.PutIndexes(catalog, schema, table, items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (table == null) ? "<NULL>" : table,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            return items;
        }
        /// <summary>
        /// Procedure lookup following the GetParameters ladder under the PROCEDURE key for the
        /// given catalog, schema and procedure name. A miss links SCHEMA to PROCEDURE before the
        /// put.
        /// </summary>
        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            bool bypassCache = !this.settings.CacheProcedures;
            if (bypassCache)
            {
                return this.source.GetProcedures(catalog, schema, procedure);
            }
            MetaCacheStore cache = this.metaCache;
            ProcedureInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetProcedures(catalog, schema, procedure);
                }
                catch (MetaCacheMissException)
                {
                    // LoadProcedures does the locked read and the live fill for the unlocked path.
                    items = this.LoadProcedures(catalog, schema, procedure);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure,
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            object readLock = cache.GetReadLock("PROCEDURE", catalog, schema, procedure);
            lock (readLock)
            {
                try
                {
                    items = cache.GetProcedures(catalog, schema, procedure);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure,
                    items.Length
                }), new object[0]);
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetProcedures(catalog, schema, procedure);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                items = this.source.GetProcedures(catalog, schema, procedure);
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("PROCEDURE", catalog, schema, procedure);
                lock (writeLock)
                {
                    if (missing)
                    {
                        cache.EnsureParent(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                    }
                    cache.PutProcedures(catalog, schema, procedure, items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            return items;
        }
        /// <summary>
        /// Procedure parameter lookup under the PARAMETERS key. Live data comes from the source's
        /// GetPrivileges with the same three arguments, and after a miss the
        /// PROCEDURE-to-PARAMETERS parent is ensured before the put.
        /// </summary>
        public override ParameterInfo[] GetPrivileges(string catalog, string schema, string procedure)
        {
            bool bypassCache = !this.settings.CacheProcedureParameters;
            if (bypassCache)
            {
                return this.source.GetPrivileges(catalog, schema, procedure);
            }
            MetaCacheStore cache = this.metaCache;
            ParameterInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetProcedureParameters(catalog, schema, procedure);
                }
                catch (MetaCacheMissException)
                {
                    // LoadProcedureParameters returns null only when the store answered null
                    // without a miss.
                    items = this.LoadProcedureParameters(catalog, schema, procedure);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure,
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            object readLock = cache.GetReadLock("PARAMETERS", catalog, schema, procedure);
            lock (readLock)
            {
                try
                {
                    items = cache.GetProcedureParameters(catalog, schema, procedure);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure,
                    items.Length
                }), new object[0]);
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetProcedureParameters(catalog, schema, procedure);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                items = this.source.GetPrivileges(catalog, schema, procedure);
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("PARAMETERS", catalog, schema, procedure);
                lock (writeLock)
                {
                    if (missing)
                    {
                        cache.EnsureParent(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                    }
                    cache.PutProcedureParameters(catalog, schema, procedure, items);
                    this.context.Log(1, LogCategory.MetaCache, StringFormatter.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            return items;
        }
        /// <summary>
        /// Function lookup, kept as ProcedureInfo entries under the FUNCTION key. The source's
        /// GetSpecialColumns supplies live data, and after a miss the SCHEMA-to-FUNCTION parent is
        /// ensured.
        /// </summary>
        public override ProcedureInfo[] GetSpecialColumns(string catalog, string schema, string function)
        {
            bool bypassCache = !this.settings.CacheFunctions;
            if (bypassCache)
            {
                return this.source.GetSpecialColumns(catalog, schema, function);
            }
            MetaCacheStore cache = this.metaCache;
            ProcedureInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetFunctions(catalog, schema, function);
                }
                catch (MetaCacheMissException)
                {
                    // LoadFunctions fills the store on a miss. A null from it continues to the
                    // locked steps.
                    items = this.LoadFunctions(catalog, schema, function);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (function == null) ? "<NULL>" : function,
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            object readLock = cache.GetReadLock("FUNCTION", catalog, schema, function);
            lock (readLock)
            {
                try
                {
                    items = cache.GetFunctions(catalog, schema, function);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (function == null) ? "<NULL>" : function,
                    items.Length
                }), new object[0]);
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetFunctions(catalog, schema, function);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (function == null) ? "<NULL>" : function,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                items = this.source.GetSpecialColumns(catalog, schema, function);
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (function == null) ? "<NULL>" : function,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("FUNCTION", catalog, schema, function);
                lock (writeLock)
                {
                    if (missing)
                    {
                        cache.EnsureParent(catalog, schema, function, "SCHEMA", "FUNCTION");
                    }
                    cache.PutFunctions(catalog, schema, function, items);
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Inserted function schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (function == null) ? "<NULL>" : function,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            return items;
        }
        /// <summary>
        /// Function parameter lookup under the FUNC_PARAMETERS key, with a
        /// FUNCTION-to-FUNC_PARAMETERS parent. The live call is the source's GetTablePrivileges.
        /// </summary>
        public override ParameterInfo[] GetTablePrivileges(string catalog, string schema, string function)
        {
            bool bypassCache = !this.settings.CacheFunctionParameters;
            if (bypassCache)
            {
                return this.source.GetTablePrivileges(catalog, schema, function);
            }
            MetaCacheStore cache = this.metaCache;
            ParameterInfo[] items = null;
            bool tryUnlocked = !CachedSchemaContext.HasFlag(cache, CacheFlags.RequireLocking);
            if (tryUnlocked)
            {
                try
                {
                    items = cache.GetFunctionParameters(catalog, schema, function);
                }
                catch (MetaCacheMissException)
                {
                    // LoadFunctionParameters reads and fills the store directly. A null from it
                    // falls through to the locked steps.
                    items = this.LoadFunctionParameters(catalog, schema, function);
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (function == null) ? "<NULL>" : function,
                        items.Length
                    }), new object[0]);
                    return items;
                }
            }
            object readLock = cache.GetReadLock("FUNC_PARAMETERS", catalog, schema, function);
            lock (readLock)
            {
                try
                {
                    items = cache.GetFunctionParameters(catalog, schema, function);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (items != null)
            {
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
                {
                    (function == null) ? "<NULL>" : function,
                    items.Length
                }), new object[0]);
                return items;
            }
            object rootLock = cache.GetReadLock("ROOT", null, null, null);
            lock (rootLock)
            {
                bool missing = false;
                try
                {
                    items = cache.GetFunctionParameters(catalog, schema, function);
                }
                catch (MetaCacheMissException)
                {
                    missing = true;
                }
                if (items != null)
                {
                    this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (function == null) ? "<NULL>" : function,
                        items.Length
                    }), new object[0]);
                    return items;
                }
                items = this.source.GetTablePrivileges(catalog, schema, function);
                this.context.Log(2, LogCategory.MetaCache, StringFormatter.Format("Retrieved function parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
                {
                    (function == null) ? "<NULL>" : function,
                    (items == null) ? 0 : items.Length
                }), new object[0]);
                object writeLock = cache.GetWriteLock("FUNC_PARAMETERS", catalog, schema, function);
                lock (writeLock)
                {
                    if (missing)
                    {
                        cache.EnsureParent(catalog, schema, function, "FUNCTION", "FUNC_PARAMETERS");
                    }
                    cache.PutFunctionParameters(catalog, schema, function, items);
                    this.context.Log(1, LogCategory.MetaCache, StringFormatter.Format("Inserted function parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
                    {
                        (function == null) ? "<NULL>" : function,
                        (items == null) ? 0 : items.Length
                    }), new object[0]);
                }
            }
            return items;
        }
        /// <summary>
        /// Must run before any query whose cache switch is on. It checks the source, looks up the
        /// optional CatalogNameCache service, and then creates and opens the store through
        /// CachedSchemaFactory. A failure in any of those steps is logged and rethrown.
        /// </summary>
        public override void Initialize()
        {
            bool noSource = this.source == null;
            if (noSource)
            {
                // Without a source there is nothing to fetch on a miss, so the store is not
                // created at all.
                throw new CodedException("MetadataCacheContext", "There is no source DataContext!");
            }
            try
            {
                // A null from GetService casts cleanly and leaves catalogNames null. A service of
                // another type makes the cast throw InvalidCastException, which the handler below
                // logs and rethrows.
                this.catalogNames = (CatalogNameCache)this.context.GetService(typeof(CatalogNameCache));
                // metaCache is assigned before Open is called. If Open throws, the field already
                // refers to the created store.
                this.metaCache = new CachedSchemaFactory().Create(this.context);
                this.metaCache.Open();
            }
            catch (System.Exception ex)
            {
                // The logger may be null, in which case the failure is only rethrown. Callers
                // receive a System.Exception carrying the same message, with the original
                // exception as InnerException.
                ProviderLog logger = this.context.GetLogger();
                if (logger != null)
                {
                    logger.Write(1, LogCategory.Context.ForComponent("MetadataCacheContext"), StringUtil.GetMessage(ex), new object[0]);
                }
                throw new System.Exception(StringUtil.GetMessage(ex), ex);
            }
        }
        /// <summary>
        /// Asks the store to flush. It does nothing before Initialize, or when Initialize failed
        /// before the store was assigned.
        /// </summary>
        public override void FlushTransactions()
        {
            if (this.metaCache != null)
            {
                this.metaCache.Flush();
            }
        }
        /// <summary>
        /// Builds the switch set for one context. Catalogs and schemas share one switch, and tables
        /// and table types share another, so each pair is always on or off together.
        /// </summary>
        public static CacheSettings CreateSettings(SourceContext context)
        {
            CacheSettings settings = new CacheSettings();
            // For example, cachemetadataschemas=false with cachemetadataschema unset turns off
            // both CacheCatalogs and CacheSchemas.
            settings.CacheCatalogs = settings.CacheSchemas = CachedSchemaContext.IsCacheEnabled(CacheKind.Schema, context);
            settings.CacheTableTypes = settings.CacheTables = CachedSchemaContext.IsCacheEnabled(CacheKind.Table, context);
            settings.CacheColumns = CachedSchemaContext.IsCacheEnabled(CacheKind.Column, context);
            settings.CacheProcedures = CachedSchemaContext.IsCacheEnabled(CacheKind.Procedure, context);
            settings.CacheFunctions = CachedSchemaContext.IsCacheEnabled(CacheKind.Function, context);
            settings.CacheProcedureParameters = CachedSchemaContext.IsCacheEnabled(CacheKind.ProcedureParameter, context);
            settings.CacheFunctionParameters = CachedSchemaContext.IsCacheEnabled(CacheKind.FunctionParameter, context);
            settings.CacheIndexes = CachedSchemaContext.IsCacheEnabled(CacheKind.Index, context);
            return settings;
        }
        /// <summary>
        /// Returns the store to code in the same assembly; the result is null before Initialize.
        /// </summary>
        internal MetaCacheStore GetMetaCache()
        {
            return this.metaCache;
        }
        /// <summary>
        /// True only when the DYNAMIC_SCHEMA_OPTIONS setting is a non-empty array containing type.
        /// A null or empty array gives false.
        /// </summary>
        protected internal bool IsCachedType(string type)
        {
            // The setting must be a string array or null; any other type makes this cast throw.
            string[] options = (string[])((ServiceContext)this.context).GetSetting(ColumnKind.DYNAMIC_SCHEMA_OPTIONS);
            // Example: options {"Tables","Columns"} make IsCachedType("Columns") true and
            // IsCachedType("Views") false.
            return !(options == null) && options.Length > 0 && StringUtil.IndexOf(options, type) > -1;
        }
        /// <summary>
        /// Classifies a table type as T or V. Anything not recognised as a table counts as a view.
        /// </summary>
        protected internal string GetTableTypeCode(string tableType)
        {
            bool hasNames = this.catalogNames != null;
            string result;
            if (hasNames)
            {
                string[] tableNames = this.catalogNames.GetTableNames();
                // With the catalog name service, a type is T only if it appears in the service's
                // table name list. For example, a list {"TABLE","BASE"} gives T for BASE and V for
                // VIEW.
                result = ((StringUtil.IndexOf(tableNames, tableType) > -1) ? "T" : "V");
            }
            else
            {
                // Without the service, only TABLE in any letter case is T. So "table" gives T,
                // while "VIEW" and "SYSTEM TABLE" give V.
                result = (StringUtil.EqualsIgnoreCase("TABLE", tableType) ? "T" : "V");
            }
            return result;
        }
        /// <summary>
        /// Resolves one kind's switch from connection properties. Schema, table and index kinds
        /// accept a singular and a plural property name, checked singular first. The other kinds
        /// read a single property through GetBoolProperty. Every kind's default comes from
        /// GetDefaultBool, which itself falls back to true.
        /// </summary>
        private static bool IsCacheEnabled(CacheKind kind, SourceContext context)
        {
            switch (kind)
            {
                // Catalog shares the schema properties, though CreateSettings asks only for
                // Schema.
                case CacheKind.Catalog:
                case CacheKind.Schema:
                {
                    string schemaValue = context.GetProperty("cachemetadataschema");
                    string schemasValue = context.GetProperty("cachemetadataschemas");
                    bool defaultValue = context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_SCHEMAS, true);
                    try
                    {
                        // A non-empty singular value wins even when the plural is also set:
                        // cachemetadataschema=true with cachemetadataschemas=false gives true. The
                        // default applies only when both are empty.
                        if (!StringUtil.IsNullOrEmpty(schemaValue))
                        {
                            return StringUtil.ToBool(schemaValue, defaultValue);
                        }
                        if (!StringUtil.IsNullOrEmpty(schemasValue))
                        {
                            return StringUtil.ToBool(schemasValue, defaultValue);
                        }
                        return defaultValue;
                    }
                    catch (System.Exception)
                    {
                        // An exception thrown while converting a value yields the default instead
                        // of escaping into construction.
                        return defaultValue;
                    }
                }
                case CacheKind.Table:
                {
                    string tableValue = context.GetProperty("cachemetadatatable");
                    string tablesValue = context.GetProperty("cachemetadatatables");
                    bool defaultValue = context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_TABLES, true);
                    try
                    {
                        if (!StringUtil.IsNullOrEmpty(tableValue))
                        {
                            return StringUtil.ToBool(tableValue, defaultValue);
                        }
                        if (!StringUtil.IsNullOrEmpty(tablesValue))
                        {
                            return StringUtil.ToBool(tablesValue, defaultValue);
                        }
                        return defaultValue;
                    }
                    catch (System.Exception)
                    {
                        return defaultValue;
                    }
                }
                // For these kinds, GetBoolProperty combines the single property with its default
                // in one call.
                case CacheKind.Column:
                    return context.GetBoolProperty("cachemetadatatablecolumns", context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_TABLECOLUMNS, true));
                case CacheKind.Procedure:
                    return context.GetBoolProperty("cachemetadataprocedures", context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_PROCEDURES, true));
                case CacheKind.ProcedureParameter:
                    return context.GetBoolProperty("cachemetadataprocedureparameters", context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_PROCEDUREPARAMETERS, true));
                case CacheKind.Function:
                    return context.GetBoolProperty("cachemetadatafunctions", context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_FUNCTIONS, true));
                case CacheKind.FunctionParameter:
                    return context.GetBoolProperty("cachemetadatafunctionparameters", context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_FUNCTIONPARAMETERS, true));
                case CacheKind.Index:
                {
                    string indexValue = context.GetProperty("cachemetadataindex");
                    string indexesValue = context.GetProperty("cachemetadataindexes");
                    bool defaultValue = context.GetDefaultBool(ColumnKind.DYNAMIC_SCHEMA_CACHE_INDEXES, true);
                    try
                    {
                        if (!StringUtil.IsNullOrEmpty(indexValue))
                        {
                            return StringUtil.ToBool(indexValue, defaultValue);
                        }
                        if (!StringUtil.IsNullOrEmpty(indexesValue))
                        {
                            return StringUtil.ToBool(indexesValue, defaultValue);
                        }
                        return defaultValue;
                    }
                    catch (System.Exception)
                    {
                        return defaultValue;
                    }
                }
                // Any other CacheKind value is reported as not cached.
                default:
                    return false;
            }
        }
        /// <summary>
        /// Tests one bit mask against the store's flags, which are read afresh on every call.
        /// Example: flags 0b0110 and mask 0b0010 give 0b0010, which is non-zero, so the result is
        /// true.
        /// </summary>
        private static bool HasFlag(MetaCacheStore cache, long flag)
        {
            return (cache.GetFlags() & flag) != 0L;
        }
        /// <summary>
        /// Called by GetParameters when its unlocked read missed. It reads again under the CATALOG
        /// read lock: a hit is returned, a null result falls through to the final null, and a miss
        /// leads to a live fetch stored under the ROOT and write locks.
        /// </summary>
        private CatalogInfo[] LoadCatalogs()
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("CATALOG", null, null, null);
                lock (readLock)
                {
                    CatalogInfo[] items = cache.GetCatalogs();
                    if (items != null)
                    {
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                // The miss was thrown inside the read lock, so leaving that lock block released it
                // before this handler takes ROOT. EnsureParent runs unconditionally because this
                // branch is reached only on a miss.
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    CatalogInfo[] items = this.source.GetParameters();
                    object writeLock = cache.GetWriteLock("CATALOG", null, null, null);
                    lock (writeLock)
                    {
                        cache.EnsureParent(null, null, null, "ROOT", "CATALOG");
                        cache.PutCatalogs(items);
                    }
                    return items;
                }
            }
            // Null here means the store answered null without a miss. GetParameters then continues
            // with its own locked steps.
            return null;
        }
        /// <summary>
        /// Schema counterpart of LoadCatalogs. It reads under the SCHEMA lock for the catalog; on a
        /// miss it fetches from the source and stores the result under ROOT and a SCHEMA write lock
        /// obtained with null keys, linking CATALOG to SCHEMA first.
        /// </summary>
        private SchemaTableInfo[] LoadSchemas(string catalog)
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("SCHEMA", catalog, null, null);
                lock (readLock)
                {
                    SchemaTableInfo[] items = cache.GetSchemas(catalog);
                    if (items != null)
                    {
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    SchemaTableInfo[] items = this.source.GetProcedureColumns(catalog);
                    object writeLock = cache.GetWriteLock("SCHEMA", null, null, null);
                    lock (writeLock)
                    {
                        cache.EnsureParent(catalog, null, null, "CATALOG", "SCHEMA");
                        cache.PutSchemas(catalog, items);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Column counterpart used by the unlocked path of GetColumns; a store hit is narrowed to
        /// the named column. On a miss, Columns in the dynamic schema options widens the fetch to
        /// every table under null keys. Otherwise only the named column is fetched, or the whole
        /// table when no name is given.
        /// </summary>
        private ColumnInfo[] LoadColumns(string catalog, string schema, string table, string column)
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("COLUMNS", catalog, schema, table);
                lock (readLock)
                {
                    ColumnInfo[] items = cache.GetColumns(catalog, schema, table);
                    if (items != null)
                    {
                        if (!StringUtil.IsNullOrEmpty(column))
                        {
                            items = this.FilterColumns(items, column);
                        }
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                bool fetchAll = this.IsCachedType("Columns");
                if (fetchAll)
                {
                    // The parameters themselves are cleared, so the put below stores the wide
                    // result under null keys, matching the live path of GetColumns.
                    catalog = (schema = (table = null));
                }
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    ColumnInfo[] items = this.source.GetColumns(catalog, schema, table, fetchAll ? null : column);
                    // A fetch restricted to one column is filtered and returned without being
                    // stored. Example: fetchAll false with column "id" returns at once; fetchAll
                    // false with an empty column stores the whole table; fetchAll true always
                    // stores.
                    bool cacheResult = fetchAll || StringUtil.IsNullOrEmpty(column);
                    if (!cacheResult)
                    {
                        items = this.FilterColumns(items, column);
                        return items;
                    }
                    object writeLock = cache.GetWriteLock("TABLE", null, null, null);
                    lock (writeLock)
                    {
                        cache.EnsureParent(catalog, schema, table, "TABLE", "COLUMNS");
                        cache.PutColumns(catalog, schema, table, items);
                    }
                    // A wide fetch holds the columns of every table, and this filter is by column
                    // name only, so matches may come from several tables. GetColumns replaces this
                    // result with a store re-read whenever Columns is cached.
                    bool filterResult = fetchAll && !StringUtil.IsNullOrEmpty(column);
                    if (filterResult)
                    {
                        items = this.FilterColumns(items, column);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Index counterpart. It reads under the INDEXES lock; on a miss it fetches primary keys
        /// from the source with the caller's keys and stores them, linking TABLE to INDEXES.
        /// </summary>
        private IndexInfo[] LoadIndexes(string catalog, string schema, string table)
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("INDEXES", catalog, schema, table);
                lock (readLock)
                {
                    IndexInfo[] items = cache.GetIndexes(catalog, schema, table);
                    if (items != null)
                    {
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    IndexInfo[] items = this.source.GetPrimaryKeys(catalog, schema, table);
                    object writeLock = cache.GetWriteLock("TABLE", null, null, null);
                    lock (writeLock)
                    {
                        cache.EnsureParent(catalog, schema, table, "TABLE", "INDEXES");
                        cache.PutIndexes(catalog, schema, table, items);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Table counterpart used by the unlocked path of GetTables, with the already reduced type
        /// filter. Live keys are derived as in GetTables: the table name is kept only for
        /// sample-as-columns or excluded schemas, and ShouldFetchAll clears all three keys.
        /// </summary>
        private ODataRequest[] LoadTables(string catalog, string schema, string table, string[] tableTypes)
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("TABLE", catalog, schema, table);
                lock (readLock)
                {
                    ODataRequest[] items = cache.GetTables(catalog, schema, table, tableTypes);
                    if (items != null)
                    {
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = null;
                bool sampleAsColumns = ProcedureRegistry.ProviderSettings.GetBool(ColumnKind.DYNAMIC_SCHEMA_SAMPLE_AS_COLUMNS, false);
                bool hasExcludedSchemas = !(ProcedureRegistry.ProviderSettings.GetValue(ColumnKind.EXCLUDE_SCHEMAS) == null);
                bool useTableName = sampleAsColumns || hasExcludedSchemas;
                if (useTableName)
                {
                    liveTable = table;
                }
                bool fetchAll = this.ShouldFetchAll(tableTypes);
                if (fetchAll)
                {
                    liveCatalog = (liveSchema = (liveTable = null));
                }
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    object writeLock = cache.GetWriteLock("TABLE", null, null, null);
                    ODataRequest[] items;
                    // Here the source call itself runs inside the write lock, not only the insert,
                    // so the write lock is held for the whole live fetch.
                    lock (writeLock)
                    {
                        items = this.source.GetTables(liveCatalog, liveSchema, liveTable, tableTypes);
                        cache.EnsureParent(liveCatalog, liveSchema, liveTable, "SCHEMA", "TABLE");
                        cache.PutTables(liveCatalog, liveSchema, liveTable, tableTypes, items);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Procedure counterpart. It reads under the PROCEDURE lock; on a miss it fetches from the
        /// source and stores the result with a SCHEMA-to-PROCEDURE link.
        /// </summary>
        private ProcedureInfo[] LoadProcedures(string catalog, string schema, string procedure)
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("PROCEDURE", catalog, schema, procedure);
                lock (readLock)
                {
                    ProcedureInfo[] items = cache.GetProcedures(catalog, schema, procedure);
                    if (items != null)
                    {
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    ProcedureInfo[] items = this.source.GetProcedures(catalog, schema, procedure);
                    object writeLock = cache.GetWriteLock("PROCEDURE", null, null, null);
                    lock (writeLock)
                    {
                        cache.EnsureParent(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                        cache.PutProcedures(catalog, schema, procedure, items);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Like the other loaders, this one reads, fetches and stores under the read, root and
        /// write locks.
        /// </summary>
        private ParameterInfo[] LoadProcedureParameters(string catalog, string schema, string procedure)
        {
            MetaCacheStore cache = this.metaCache;
            ParameterInfo[] items;
            try
            {
                object readLock = cache.GetReadLock("PARAMETERS", catalog, schema, procedure);
                lock (readLock)
                {
                    items = cache.GetProcedureParameters(catalog, schema, procedure);
                    if (items != null)
                    {
                        // A null from the store leaves through the final null, so GetPrivileges
                        // continues with its locked steps.
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    items = this.source.GetPrivileges(catalog, schema, procedure);
                    // Unlike the other loaders, this write lock is keyed by catalog, schema and
                    // procedure rather than by null keys.
                    object writeLock = cache.GetWriteLock("PARAMETERS", catalog, schema, procedure);
                    lock (writeLock)
                    {
                        cache.EnsureParent(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                        cache.PutProcedureParameters(catalog, schema, procedure, items);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Function counterpart. It reads under the FUNCTION lock; on a miss it fetches from the
        /// source's GetSpecialColumns and stores the result with a SCHEMA-to-FUNCTION link.
        /// </summary>
        private ProcedureInfo[] LoadFunctions(string catalog, string schema, string function)
        {
            MetaCacheStore cache = this.metaCache;
            try
            {
                object readLock = cache.GetReadLock("FUNCTION", catalog, schema, function);
                lock (readLock)
                {
                    ProcedureInfo[] items = cache.GetFunctions(catalog, schema, function);
                    if (items != null)
                    {
                        return items;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                object rootLock = cache.GetReadLock("ROOT", null, null, null);
                lock (rootLock)
                {
                    ProcedureInfo[] items = this.source.GetSpecialColumns(catalog, schema, function);
                    object writeLock = cache.GetWriteLock("FUNCTION", null, null, null);
                    lock (writeLock)
                    {
                        cache.EnsureParent(catalog, schema, function, "SCHEMA", "FUNCTION");
                        cache.PutFunctions(catalog, schema, function, items);
                    }
                    return items;
                }
            }
            return null;
        }
        /// <summary>
        /// Takes no locks, unlike LoadProcedureParameters and the other loaders.
        /// </summary>
        private ParameterInfo[] LoadFunctionParameters(string catalog, string schema, string function)
        {
            MetaCacheStore cache = this.metaCache;
            ParameterInfo[] items;
            try
            {
                // Reads the store directly. A null result returns null below, and
                // GetTablePrivileges then goes on to its locked steps.
                items = cache.GetFunctionParameters(catalog, schema, function);
                if (items != null)
                {
                    return items;
                }
            }
            catch (MetaCacheMissException)
            {
                // On a miss, the FUNCTION-to-FUNC_PARAMETERS parent is ensured, and the source
                // result is stored and then returned.
                items = this.source.GetTablePrivileges(catalog, schema, function);
                cache.EnsureParent(catalog, schema, function, "FUNCTION", "FUNC_PARAMETERS");
                cache.PutFunctionParameters(catalog, schema, function, items);
                return items;
            }
            return null;
        }
        /// <summary>
        /// Keeps the entries whose table type appears in tableTypes, in their original order; an
        /// empty input gives an empty array. Callers filter only when tableTypes differs from a
        /// null cachedTypes, so tableTypes is never null here.
        /// </summary>
        private ODataRequest[] FilterTables(ODataRequest[] tables, string[] tableTypes)
        {
            TableFilter filter = new TableFilter();
            for (int index = 0; index < tables.Length; index++)
            {
                ODataRequest entry = tables[index];
                // Example: tableTypes {"TABLE","VIEW"} keeps TABLE and VIEW entries and drops
                // entries of any other type.
                bool matches = StringUtil.Contains(tableTypes, entry.GetTableType());
                if (matches)
                {
                    filter.Add(entry);
                }
            }
            return filter.ToArray();
        }
        /// <summary>
        /// Keeps entries whose name equals column ignoring case, in input order. Duplicate names in
        /// the input all survive.
        /// </summary>
        private ColumnInfo[] FilterColumns(ColumnInfo[] columns, string column)
        {
            ColumnFilter filter = new ColumnFilter();
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnInfo entry = columns[index];
                bool matches = StringUtil.EqualsIgnoreCase(column, entry.GetName());
                if (matches)
                {
                    filter.Add(entry);
                }
            }
            return filter.ToArray();
        }
        /// <summary>
        /// Decides whether a live table fetch may ignore catalog, schema and table. It is true when
        /// both Tables and Views are dynamic schema options. With only one of them listed, it is
        /// true when no types are given or when every requested type classifies as that kind
        /// through GetTableTypeCode. Otherwise it is false.
        /// </summary>
        private bool ShouldFetchAll(string[] tableTypes)
        {
            bool tablesCached = this.IsCachedType("Tables");
            bool viewsCached = this.IsCachedType("Views");
            if (tablesCached && viewsCached)
            {
                return true;
            }
            if (tablesCached)
            {
                if (tableTypes == null)
                {
                    return true;
                }
                // Example with only Tables listed and no catalog name service: {"TABLE"} gives
                // true, while {"TABLE","VIEW"} stops at VIEW and gives false. An empty array skips
                // the loop and gives true.
                for (int index = 0; index < tableTypes.Length; index++)
                {
                    bool isTable = StringUtil.EqualsIgnoreCase("T", this.GetTableTypeCode(tableTypes[index]));
                    if (!isTable)
                    {
                        return false;
                    }
                }
                return true;
            }
            if (viewsCached)
            {
                if (tableTypes == null)
                {
                    return true;
                }
                // Same check for views. With only Views listed and no service, {"VIEW","SYSTEM
                // VIEW"} gives true, because anything other than TABLE classifies as V.
                for (int index = 0; index < tableTypes.Length; index++)
                {
                    bool isView = StringUtil.EqualsIgnoreCase("V", this.GetTableTypeCode(tableTypes[index]));
                    if (!isView)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
