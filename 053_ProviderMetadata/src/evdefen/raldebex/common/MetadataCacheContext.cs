/*
 * Wraps another IDataContext and answers catalog, schema, table, column, index, procedure and
 * parameter lookups from a MetaCache. It goes to the wrapped source only on a miss and stores what
 * the source returns. Per-kind caching switches are read from driver properties and settings once,
 * in the constructor; a kind that is switched off passes straight through to the source. Open must
 * run before any cached lookup, because it creates the MetaCache and loads TableTypeInfo. Each
 * lookup tries an optional unlocked read, then a read under the node lock, then a read and live
 * fetch under the shared ROOT lock, with the cache write nested under an insert lock.
 */
using System;
using System.Linq;

namespace evdefen.raldebex.common
{
    /// <summary>
    /// Decorates the source through BaseDataContext. Every Get* override either delegates to source
    /// or consults metaCache first, and Close releases the cache that Open created.
    /// </summary>
    class MetadataCacheContext : BaseDataContext
    {
        /// <summary>
        /// Used for settings, the TableTypeInfo service, the cache factory and logging.
        /// </summary>
        private Driver driver;
        /// <summary>
        /// The wrapped context that answers every cache miss and every lookup whose kind is not
        /// cached.
        /// </summary>
        private IDataContext source;
        /// <summary>
        /// Null until Open succeeds. Every cached lookup and cache() depend on it being set.
        /// </summary>
        private MetaCache metaCache;
        /// <summary>
        /// Optional service fetched in Open. When it is null, GetTableType treats only the type
        /// name TABLE as a table.
        /// </summary>
        private TableTypeInfo tableTypeInfo;
        /// <summary>
        /// Per-kind switches fixed at construction. A false field makes the matching Get* call go
        /// straight to source without touching metaCache.
        /// </summary>
        private SnapshotType snapshotType;
        /// <summary>
        /// The switches are read here and never again, so a property changed on the driver
        /// afterwards has no effect on this instance.
        /// </summary>
        public MetadataCacheContext(Driver driver, IDataContext src) : base(driver, src) { 
            this.driver = driver; 
            this.source = src;
            snapshotType = OpenSnapshotType(driver);
        }
        /// <summary>
        /// Builds the switches from the driver. CATALOG copies the SCHEMA answer and VIEW copies
        /// the TABLE answer, so each pair is always on or off together.
        /// </summary>
        public static SnapshotType OpenSnapshotType(Driver d)
        {
            SnapshotType ret = new SnapshotType();
            // Chained assignment: one lookup of the schema setting feeds both fields.
            ret.CATALOG = ret.SCHEMA = CheckSnapshotType(SnapshotTypeConstants.SCHEMA, d);
            ret.VIEW = ret.TABLE = CheckSnapshotType(SnapshotTypeConstants.TABLE, d);
            ret.COLUMNS = CheckSnapshotType(SnapshotTypeConstants.COLUMNS, d);
            ret.PROCEDURE = CheckSnapshotType(SnapshotTypeConstants.PROCEDURE, d);
            ret.PROCPARAMS = CheckSnapshotType(SnapshotTypeConstants.PROCPARAMS, d);
            ret.INDEXINFO = CheckSnapshotType(SnapshotTypeConstants.INDEXINFO, d);
            return ret;
        }

        /// <summary>
        /// Returns the cache object itself. It is null before Open, and Close does not clear it.
        /// </summary>
        internal MetaCache cache()
        {
            return this.metaCache;
        }

        /// <summary>
        /// Maps a kind to its boolean switch. Schema, table and index kinds accept a singular or a
        /// plural property name. Columns, procedures and parameters use a single property whose
        /// default comes from the driver setting, which itself defaults to true. Any kind not
        /// listed returns false.
        /// </summary>
        static bool CheckSnapshotType(SnapshotTypeConstants value, Driver d)
        {
            switch (value)
            {
                case SnapshotTypeConstants.CATALOG:
                case SnapshotTypeConstants.SCHEMA:
                    // CATALOG falls through to the SCHEMA case, so both kinds read the same pair
                    // of properties.
                    return ReadCacheSetting(d, "cachemetadataschema", "cachemetadataschemas", DriverSetting.CACHE_METADATA_SCHEMAS);
                case SnapshotTypeConstants.TABLE:
                    return ReadCacheSetting(d, "cachemetadatatable", "cachemetadatatables", DriverSetting.CACHE_METADATA_TABLES);
                case SnapshotTypeConstants.COLUMNS:
                    // The inner getBooleanSetting call supplies the default that
                    // getBooleanProperty uses when the property is not given.
                    return d.getBooleanProperty("cachemetadatatablecolumns", d.getBooleanSetting(DriverSetting.CACHE_METADATA_COLUMNS, true));
                case SnapshotTypeConstants.PROCEDURE:
                    return d.getBooleanProperty("cachemetadataprocedures", d.getBooleanSetting(DriverSetting.CACHE_METADATA_PROCEDURES, true));
                case SnapshotTypeConstants.PROCPARAMS:
                    return d.getBooleanProperty("cachemetadataprocedureparameters", d.getBooleanSetting(DriverSetting.CACHE_METADATA_PROCEDURE_PARAMETERS, true));
                case SnapshotTypeConstants.INDEXINFO:
                    return ReadCacheSetting(d, "cachemetadataindex", "cachemetadataindexes", DriverSetting.CACHE_METADATA_INDEXES);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The singular property wins over the plural one, and each falls back to the driver
        /// setting, which defaults to true. For example, cachemetadatatable=false with
        /// cachemetadatatables=true yields false. With both properties empty, the setting decides.
        /// </summary>
        private static bool ReadCacheSetting(Driver d, string name, string pluralName, DriverSetting setting)
        {
            string value = d.getProperty(name);
            string pluralValue = d.getProperty(pluralName);
            // These reads happen before the try, so a failure while fetching the setting is not
            // caught here. Only the parsing below falls back to defaultValue on an exception.
            bool defaultValue = d.getBooleanSetting(setting, true);
            try
            {
                // The plural value is consulted only when the singular one is null or empty, not
                // when the singular one fails to parse.
                if (!Util.isNullOrEmpty(value))
                {
                    return Util.parseBoolean(value, defaultValue);
                }
                if (!Util.isNullOrEmpty(pluralValue))
                {
                    return Util.parseBoolean(pluralValue, defaultValue);
                }
                return defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Tests one bit of the cache's flag word. With getFlags() returning 6 (binary 110) and
        /// flag 2 (binary 010), the AND gives 2, so the result is true.
        /// </summary>
        private static bool HasFlag(MetaCache cache, long flag)
        {
            return (cache.getFlags() & flag) != 0L;
        }

        /// <summary>
        /// Logs at level 2 under the META and Schema categories. The format uses {0}-style
        /// placeholders that are filled from args.
        /// </summary>
        private void debug(string format, params object[] args)
        {
            driver.log(MessageFormat.format(format, args), 2, "META", "Schema");
        }

        /// <summary>
        /// Staged lookup. The first stage is an unlocked read when DIRECT_READ is set. Next comes a
        /// read under the CATALOG node lock. Last is a read under ROOT, followed by a live fetch
        /// and a cache insert. A null source result is stored as well and returned as null.
        /// </summary>
        public override ITable[] GetCatalogs()
        {
            // Catalog caching is off: metaCache is never touched, so this branch also works before
            // Open.
            if (snapshotType.CATALOG == false)
            {
                return source.GetCatalogs();
            }

            ITable[] catalogs = null;
            // Set only when the unlocked read misses. The insert step then reuses that same lock
            // object instead of asking the cache for it again.
            object insertLock = null;

            // Under DIRECT_READ the read takes no node lock. On a miss, LoadCatalogs does its own
            // locked read and fetch. A null from LoadCatalogs means its locked re-read found
            // nothing without throwing, so control falls through to the stages below.
            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    catalogs = metaCache.getCatalogs();
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("CATALOG", null, null, null);
                    catalogs = LoadCatalogs();
                }
                if (catalogs != null)
                {
                    debug("Retrieved catalog from MetaCache Success: {0} results", catalogs.Length);
                    return catalogs;
                }
            }

            // Second read, under the node lock. A miss is ignored here because the ROOT stage
            // repeats the read and records whether it missed.
            lock (metaCache.getNodeLockObject("CATALOG", null, null, null))
            {
                try
                {
                    catalogs = metaCache.getCatalogs();
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (catalogs != null)
            {
                debug("Retrieved catalog from MetaCache Success: {0} results", catalogs.Length);
                return catalogs;
            }

            // ROOT is shared by every live fetch in this class. Re-reading after acquiring it lets
            // a thread that waited find the entry that another thread has just stored, instead of
            // fetching again.
            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    catalogs = metaCache.getCatalogs();
                }
                catch (MetaCacheMissException)
                {
                    // Only a thrown miss marks the entry as not authoritative. A null return
                    // without an exception leaves the flag false, and removeFromNotAuthoritative
                    // is skipped below.
                    notAuthoritative = true;
                }
                if (catalogs != null)
                {
                    debug("Retrieved catalog from MetaCache Success: {0} results", catalogs.Length);
                    return catalogs;
                }

                catalogs = source.GetCatalogs();
                debug("Retrieved catalog from LiveServer Success: {0} results", catalogs == null ? 0 : catalogs.Length);
                // Still null unless the DIRECT_READ miss path ran earlier in this call.
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("CATALOG", null, null, null);
                }
                // The insert lock is taken while ROOT is held. This is the same ROOT-then-insert
                // nesting that every Load helper uses.
                lock (insertLock)
                {
                    if (notAuthoritative)
                    {
                        // Passes the parent and child node names for this level (ROOT, CATALOG)
                        // before the new value is stored.
                        metaCache.removeFromNotAuthoritative(null, null, null, "ROOT", "CATALOG");
                    }
                    metaCache.setCatalogs(catalogs);
                    debug("Inserted catalog into MetaCache Success: {0} results", catalogs == null ? 0 : catalogs.Length);
                }
            }
            // Only the live-fetch path reaches here. Every cache hit returned earlier from inside
            // its stage.
            return catalogs;
        }

        /// <summary>
        /// Same staged lookup as GetCatalogs, keyed by catalog. A null catalog is a valid key and
        /// is logged as &lt;NULL&gt;.
        /// </summary>
        public override NSchema[] GetSchemas(string catalog)
        {
            if (snapshotType.SCHEMA == false)
            {
                return source.GetSchemas(catalog);
            }

            NSchema[] schemas = null;
            object insertLock = null;

            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    schemas = metaCache.getSchemas(catalog);
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("SCHEMA", catalog, null, null);
                    schemas = LoadSchemas(catalog);
                }
                if (schemas != null)
                {
                    debug("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas.Length);
                    return schemas;
                }
            }

            // The node lock is per catalog, so lookups for different catalogs do not wait on each
            // other at this stage. All of them still share ROOT below.
            lock (metaCache.getNodeLockObject("SCHEMA", catalog, null, null))
            {
                try
                {
                    schemas = metaCache.getSchemas(catalog);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (schemas != null)
            {
                debug("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas.Length);
                return schemas;
            }

            // Last cache read under ROOT before the live fetch. A thrown miss sets
            // notAuthoritative.
            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    schemas = metaCache.getSchemas(catalog);
                }
                catch (MetaCacheMissException)
                {
                    notAuthoritative = true;
                }
                if (schemas != null)
                {
                    debug("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas.Length);
                    return schemas;
                }

                schemas = source.GetSchemas(catalog);
                debug("Retrieved schema from LiveServer: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length);
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("SCHEMA", catalog, null, null);
                }
                lock (insertLock)
                {
                    if (notAuthoritative)
                    {
                        // Node pair CATALOG, SCHEMA: one level below the ROOT, CATALOG pair used
                        // for catalogs.
                        metaCache.removeFromNotAuthoritative(catalog, null, null, "CATALOG", "SCHEMA");
                    }
                    metaCache.setSchemas(catalog, schemas);
                    debug("Inserted schema into MetaCache: [{0}] Success: {1} results", catalog == null ? "<NULL>" : catalog, schemas == null ? 0 : schemas.Length);
                }
            }
            return schemas;
        }

        /// <summary>
        /// Staged lookup for tables. Two things differ from the other lookups. The cache key's type
        /// list may be reduced to null, with the result filtered by type afterwards. The live fetch
        /// may also widen catalog, schema and name according to the bulk and filter settings.
        /// </summary>
        public override ITableSchema[] GetTables(string catalog, string schema, string name, string[] types)
        {
            if (snapshotType.TABLE == false)
            {
                return source.GetTables(catalog, schema, name, types);
            }
            string[] xTypes;
            // When bulk covers both Tables and Views, or when types is null, the key has no type.
            // Otherwise one requested type becomes the key, and several types fall back to null.
            // Example: types {"TABLE","VIEW"} with bulk {"Tables"} gives xTypes null. The cache is
            // then read for all types, and FilterByType keeps TABLE and VIEW rows.
            if (types != null && (!want("Tables") || !want("Views")))
            {
                if (types.Length == 1)
                {
                    xTypes = types;
                }
                else
                {
                    xTypes = null;
                }
            }
            else
            {
                xTypes = null;
            }

            ITableSchema[] tables = null;
            object insertLock = null;

            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    tables = metaCache.getTables(catalog, schema, name, xTypes);
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("TABLE", catalog, schema, name);
                    tables = LoadTables(catalog, schema, name, xTypes);
                }
                if (tables != null)
                {
                    debug("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results",
                        name == null ? "<NULL>" : name, xTypes == null ? "<NULL>" : xTypes[0], tables.Length);
                    // This is a reference comparison. Filtering runs only when xTypes was set to
                    // null while types was not. In that case types is non-null, which FilterByType
                    // needs.
                    if (xTypes != types)
                    {
                        tables = FilterByType(tables, types);
                    }
                    return tables;
                }
            }

            lock (metaCache.getNodeLockObject("TABLE", catalog, schema, name))
            {
                try
                {
                    tables = metaCache.getTables(catalog, schema, name, xTypes);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (tables != null)
            {
                debug("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results",
                    name == null ? "<NULL>" : name, xTypes == null ? "<NULL>" : xTypes[0], tables.Length);
                if (xTypes != types)
                {
                    tables = FilterByType(tables, types);
                }
                return tables;
            }

            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    tables = metaCache.getTables(catalog, schema, name, xTypes);
                }
                catch (MetaCacheMissException)
                {
                    notAuthoritative = true;
                }
                if (tables != null)
                {
                    debug("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results",
                        name == null ? "<NULL>" : name, xTypes == null ? "<NULL>" : xTypes[0], tables.Length);
                    if (xTypes != types)
                    {
                        tables = FilterByType(tables, types);
                    }
                    return tables;
                }

                // The live fetch widens the request. The name is dropped unless TABLE_NAME_FILTER
                // is true or a TABLE_FILTER_HANDLER is set. By default, therefore, the whole
                // schema is fetched and stored under a null name.
                string xCatalog = catalog;
                string xSchema = schema;
                string xName = null;
                bool nameFilter = GlobalSettings.Instance.getBoolean(DriverSetting.TABLE_NAME_FILTER, false);
                bool filterHandler = GlobalSettings.Instance.getValue(DriverSetting.TABLE_FILTER_HANDLER) != null;
                if (nameFilter || filterHandler)
                {
                    xName = name;
                }

                // When T finds that the bulk setting covers every requested type, catalog and
                // schema are dropped too, and one fetch covers everything. Example: bulk
                // {"Tables"}, types {"TABLE"} and no TableTypeInfo. TABLE maps to T, so all three
                // arguments become null.
                if (T(types))
                {
                    xCatalog = null;
                    xSchema = null;
                    xName = null;
                }

                // xTypes is passed instead of types, so a request for several types is fetched as
                // all types and trimmed after the locks are released.
                tables = source.GetTables(xCatalog, xSchema, xName, xTypes);
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("TABLE", catalog, schema, name);
                }
                lock (insertLock)
                {
                    debug("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results",
                        name == null ? "<NULL>" : name, xTypes == null ? "<NULL>" : xTypes[0], tables == null ? 0 : tables.Length);
                    if (notAuthoritative)
                    {
                        // Uses the widened key, which matches the key that setTables stores below.
                        metaCache.removeFromNotAuthoritative(xCatalog, xSchema, xName, "SCHEMA", "TABLE");
                    }
                    // Stored under the widened key, not under the caller's catalog, schema and
                    // name.
                    metaCache.setTables(xCatalog, xSchema, xName, xTypes, tables);
                    debug("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results",
                        name == null ? "<NULL>" : name, xTypes == null ? "<NULL>" : xTypes[0], tables == null ? 0 : tables.Length);
                }
            }

            // Reached after a live fetch. A null result from the source is returned unfiltered.
            if (xTypes != types && tables != null)
            {
                tables = FilterByType(tables, types);
            }
            return tables;
        }

        /// <summary>
        /// Staged lookup for columns. When the bulk setting lists Columns, the live fetch asks the
        /// source for every column with null arguments and stores the result under the null key. It
        /// then re-reads the cache with the caller's key.
        /// </summary>
        public override IColumnSchema[] GetColumns(string catalog, string schema, string name)
        {
            if (snapshotType.COLUMNS == false)
            {
                return source.GetColumns(catalog, schema, name);
            }

            IColumnSchema[] columns = null;
            object insertLock = null;

            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    columns = metaCache.getColumns(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("COLUMNS", catalog, schema, name);
                    columns = LoadColumns(catalog, schema, name);
                }
                if (columns != null)
                {
                    debug("Retrieved column schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, columns.Length);
                    return columns;
                }
            }

            object nodeLock = metaCache.getNodeLockObject("COLUMNS", catalog, schema, name);
            // Read once before locking, so the same choice governs both the fetch arguments and
            // the final re-read.
            bool bulk = want("Columns");
            lock (nodeLock)
            {
                try
                {
                    columns = metaCache.getColumns(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (columns != null)
            {
                debug("Retrieved column schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, columns.Length);
                return columns;
            }

            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    columns = metaCache.getColumns(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    notAuthoritative = true;
                }
                if (columns != null)
                {
                    debug("Retrieved column schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, columns.Length);
                    return columns;
                }

                string xCatalog = catalog;
                string xSchema = schema;
                string xName = name;
                // Bulk mode replaces the caller's key with nulls for both the fetch and the cache
                // write.
                if (bulk)
                {
                    xCatalog = null;
                    xSchema = null;
                    xName = null;
                }
                columns = source.GetColumns(xCatalog, xSchema, xName);
                debug("Retrieved column schema from LiveServer: [{0}] Success: {1} results", name == null ? "<NULL>" : name, columns == null ? 0 : columns.Length);
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("COLUMNS", catalog, schema, name);
                }
                lock (insertLock)
                {
                    if (notAuthoritative)
                    {
                        metaCache.removeFromNotAuthoritative(xCatalog, xSchema, xName, "TABLE", "COLUMNS");
                    }
                    metaCache.setColumns(xCatalog, xSchema, xName, columns);
                    debug("Inserted column schema into MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, columns == null ? 0 : columns.Length);
                }
            }

            // This runs outside any lock and outside any try, so a miss here passes
            // MetaCacheMissException to the caller. Without bulk, the live result is returned as
            // is.
            if (bulk)
            {
                columns = metaCache.getColumns(catalog, schema, name);
            }
            return columns;
        }

        /// <summary>
        /// Same staged lookup under node INDEXES, keyed by catalog, schema and table name. There is
        /// no widening: the source is asked exactly what the caller asked.
        /// </summary>
        public override IIndexInfo[] GetIndexes(string catalog, string schema, string name)
        {
            if (snapshotType.INDEXINFO == false)
            {
                return source.GetIndexes(catalog, schema, name);
            }

            IIndexInfo[] indexes = null;
            object insertLock = null;

            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    indexes = metaCache.getIndexes(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("INDEXES", catalog, schema, name);
                    indexes = LoadIndexes(catalog, schema, name);
                }
                if (indexes != null)
                {
                    debug("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, indexes.Length);
                    return indexes;
                }
            }

            lock (metaCache.getNodeLockObject("INDEXES", catalog, schema, name))
            {
                try
                {
                    indexes = metaCache.getIndexes(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (indexes != null)
            {
                debug("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, indexes.Length);
                return indexes;
            }

            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    indexes = metaCache.getIndexes(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    notAuthoritative = true;
                }
                if (indexes != null)
                {
                    debug("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, indexes.Length);
                    return indexes;
                }

                // The caller's arguments go to the source unchanged, and the result is stored
                // under that same key.
                indexes = source.GetIndexes(catalog, schema, name);
                debug("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", name == null ? "<NULL>" : name, indexes == null ? 0 : indexes.Length);
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("INDEXES", catalog, schema, name);
                }
                lock (insertLock)
                {
                    if (notAuthoritative)
                    {
                        // Node pair TABLE, INDEXES: indexes sit under a table, as columns do.
                        metaCache.removeFromNotAuthoritative(catalog, schema, name, "TABLE", "INDEXES");
                    }
                    metaCache.setIndexes(catalog, schema, name, indexes);
                    debug("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, indexes == null ? 0 : indexes.Length);
                }
            }
            return indexes;
        }

        /// <summary>
        /// Same staged lookup under node PROCEDURE, keyed by catalog, schema and procedure name,
        /// with no widening of the source call.
        /// </summary>
        public override IProcedureSchema[] GetProcedures(string catalog, string schema, string name)
        {
            if (snapshotType.PROCEDURE == false)
            {
                return source.GetProcedures(catalog, schema, name);
            }

            IProcedureSchema[] procedures = null;
            object insertLock = null;

            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    procedures = metaCache.getProcedures(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("PROCEDURE", catalog, schema, name);
                    procedures = LoadProcedures(catalog, schema, name);
                }
                if (procedures != null)
                {
                    debug("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, procedures.Length);
                    return procedures;
                }
            }

            lock (metaCache.getNodeLockObject("PROCEDURE", catalog, schema, name))
            {
                try
                {
                    procedures = metaCache.getProcedures(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (procedures != null)
            {
                debug("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, procedures.Length);
                return procedures;
            }

            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    procedures = metaCache.getProcedures(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    notAuthoritative = true;
                }
                if (procedures != null)
                {
                    debug("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, procedures.Length);
                    return procedures;
                }

                procedures = source.GetProcedures(catalog, schema, name);
                debug("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", name == null ? "<NULL>" : name, procedures == null ? 0 : procedures.Length);
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("PROCEDURE", catalog, schema, name);
                }
                lock (insertLock)
                {
                    if (notAuthoritative)
                    {
                        // Node pair SCHEMA, PROCEDURE: procedures sit directly under a schema,
                        // like tables.
                        metaCache.removeFromNotAuthoritative(catalog, schema, name, "SCHEMA", "PROCEDURE");
                    }
                    metaCache.setProcedures(catalog, schema, name, procedures);
                    debug("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, procedures == null ? 0 : procedures.Length);
                }
            }
            return procedures;
        }

        /// <summary>
        /// Same staged lookup under node PARAMETERS, keyed by catalog, schema and procedure name.
        /// The source is asked exactly what the caller asked.
        /// </summary>
        public override IProcedureParameterSchema[] GetProcedureParams(string catalog, string schema, string name)
        {
            if (snapshotType.PROCPARAMS == false)
            {
                return source.GetProcedureParams(catalog, schema, name);
            }

            object insertLock = null;
            IProcedureParameterSchema[] parameters = null;

            if (HasFlag(metaCache, MetaCacheFlags.DIRECT_READ))
            {
                try
                {
                    parameters = metaCache.getProcedureParams(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    insertLock = metaCache.getNodeInsertLockObject("PARAMETERS", catalog, schema, name);
                    parameters = LoadProcedureParams(catalog, schema, name);
                }
                if (parameters != null)
                {
                    debug("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, parameters.Length);
                    return parameters;
                }
            }

            lock (metaCache.getNodeLockObject("PARAMETERS", catalog, schema, name))
            {
                try
                {
                    parameters = metaCache.getProcedureParams(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                }
            }
            if (parameters != null)
            {
                debug("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, parameters.Length);
                return parameters;
            }

            lock (metaCache.getNodeLockObject("ROOT", null, null, null))
            {
                bool notAuthoritative = false;
                try
                {
                    parameters = metaCache.getProcedureParams(catalog, schema, name);
                }
                catch (MetaCacheMissException)
                {
                    notAuthoritative = true;
                }
                if (parameters != null)
                {
                    debug("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", name == null ? "<NULL>" : name, parameters.Length);
                    return parameters;
                }

                parameters = source.GetProcedureParams(catalog, schema, name);
                debug("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", name == null ? "<NULL>" : name, parameters == null ? 0 : parameters.Length);
                if (insertLock == null)
                {
                    insertLock = metaCache.getNodeInsertLockObject("PARAMETERS", catalog, schema, name);
                }
                lock (insertLock)
                {
                    if (notAuthoritative)
                    {
                        metaCache.removeFromNotAuthoritative(catalog, schema, name, "PROCEDURE", "PARAMETERS");
                    }
                    metaCache.setProcedureParams(catalog, schema, name, parameters);
                    // Logged at level 1 directly, rather than through debug, which logs at level
                    // 2.
                    driver.log(MessageFormat.format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results",
                        new object[] { name == null ? "<NULL>" : name, parameters == null ? 0 : parameters.Length }), 1, "META", "Schema");
                }
            }
            return parameters;
        }

        /// <summary>
        /// Must run before any cached lookup. It needs a source, loads the optional TableTypeInfo
        /// service, creates the cache through MetaCacheFactory and calls usePurge on it.
        /// </summary>
        public override void Open()
        {
            if (source == null)
            {
                // Checked first, so no cache is created when there is nothing to wrap.
                throw new DataContextException("MetadataCacheContext", "There is no source DataContext!");
            }

            try
            {
                // Casting null gives null, which GetTableType handles. A service of another type
                // throws InvalidCastException, which the catch below handles. tableTypeInfo is
                // assigned before the cache is created, so it may be set even when creation fails.
                tableTypeInfo = (TableTypeInfo)driver.getService(typeof(TableTypeInfo));
                this.metaCache = new MetaCacheFactory().create(driver);
                // Called once, right after creation and before any lookup can use the cache.
                this.metaCache.usePurge();
            }
            catch (Exception arg)
            {
                // Logs at level 1 when a logger exists. It then rethrows as a plain Exception that
                // carries the same message and keeps the original as the inner exception.
                Logger logger = driver.getLogger();
                if (logger != null)
                {
                    logger.log(1, "MetadataCacheContext", Util.getMessage(arg));
                }

                throw new Exception(Util.getMessage(arg), arg);
            }
        }

        /// <summary>
        /// Does nothing when Open never assigned the cache, for example when Open threw before
        /// creation finished.
        /// </summary>
        public override void Close()
        {
            if (metaCache != null)
            {
                this.metaCache.close();
            }
        }

        /// <summary>
        /// Reports whether the BULK_METADATA setting, a string array, lists the given kind. A
        /// missing or empty array means no bulk loading. Example: with the setting
        /// {"Tables","Columns"}, want("Columns") is true and want("Views") is false.
        /// </summary>
        protected internal bool want(string a)
        {
            // Casting null gives null, which the check below treats as no bulk. A value of another
            // type throws InvalidCastException.
            string[] array = (string[])driver.getSetting(DriverSetting.BULK_METADATA);
            bool result;
            if (array != null && array.Length > 0)
            {
                result = (Util.indexOf(array, a) > -1);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Called only from the DIRECT_READ miss path. It re-reads under the node lock. A miss
        /// leaves that lock before the catch takes ROOT, so the node lock is never held while
        /// waiting for ROOT. A null read without an exception returns null, and the caller
        /// continues with its own stages.
        /// </summary>
        private ITable[] LoadCatalogs()
        {
            try
            {
                lock (metaCache.getNodeLockObject("CATALOG", null, null, null))
                {
                    ITable[] catalogs = metaCache.getCatalogs();
                    if (catalogs != null)
                    {
                        return catalogs;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    // No cache re-read happens under ROOT here: the source is queried as soon as
                    // ROOT is held.
                    ITable[] catalogs = source.GetCatalogs();
                    lock (metaCache.getNodeInsertLockObject("CATALOG", null, null, null))
                    {
                        // Reaching this catch means the read threw a miss, so the mark is cleared
                        // every time rather than behind a flag.
                        metaCache.removeFromNotAuthoritative(null, null, null, "ROOT", "CATALOG");
                        metaCache.setCatalogs(catalogs);
                    }
                    return catalogs;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape as LoadCatalogs, applied to one catalog's schemas, with the pair CATALOG,
        /// SCHEMA.
        /// </summary>
        private NSchema[] LoadSchemas(string catalog)
        {
            try
            {
                lock (metaCache.getNodeLockObject("SCHEMA", catalog, null, null))
                {
                    NSchema[] schemas = metaCache.getSchemas(catalog);
                    if (schemas != null)
                    {
                        return schemas;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    NSchema[] schemas = source.GetSchemas(catalog);
                    lock (metaCache.getNodeInsertLockObject("SCHEMA", null, null, null))
                    {
                        metaCache.removeFromNotAuthoritative(catalog, null, null, "CATALOG", "SCHEMA");
                        metaCache.setSchemas(catalog, schemas);
                    }
                    return schemas;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape as the other Load helpers, plus the bulk widening of GetColumns. After a bulk
        /// fetch and store, the caller's key is re-read from the cache once the locks are released.
        /// </summary>
        private IColumnSchema[] LoadColumns(string catalog, string schema, string name)
        {
            try
            {
                lock (metaCache.getNodeLockObject("COLUMNS", catalog, schema, name))
                {
                    IColumnSchema[] columns = metaCache.getColumns(catalog, schema, name);
                    if (columns != null)
                    {
                        return columns;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                // Evaluated only after a miss, so a cache hit never reads the bulk setting.
                bool bulk = want("Columns");
                string xCatalog = catalog;
                string xSchema = schema;
                string xName = name;
                if (bulk)
                {
                    xCatalog = null;
                    xSchema = null;
                    xName = null;
                }
                IColumnSchema[] columns = null;
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    columns = source.GetColumns(xCatalog, xSchema, xName);
                    lock (metaCache.getNodeInsertLockObject("TABLE", null, null, null))
                    {
                        metaCache.removeFromNotAuthoritative(xCatalog, xSchema, xName, "TABLE", "COLUMNS");
                        metaCache.setColumns(xCatalog, xSchema, xName, columns);
                    }
                }
                if (bulk)
                {
                    // Not inside any try: a miss on this re-read propagates through GetColumns to
                    // its caller.
                    columns = metaCache.getColumns(catalog, schema, name);
                }
                return columns;
            }
            return null;
        }

        /// <summary>
        /// Same shape as LoadProcedures, keyed by table under the pair TABLE, INDEXES, with no
        /// widening.
        /// </summary>
        private IIndexInfo[] LoadIndexes(string catalog, string schema, string name)
        {
            try
            {
                lock (metaCache.getNodeLockObject("INDEXES", catalog, schema, name))
                {
                    IIndexInfo[] indexes = metaCache.getIndexes(catalog, schema, name);
                    if (indexes != null)
                    {
                        return indexes;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    IIndexInfo[] indexes = source.GetIndexes(catalog, schema, name);
                    lock (metaCache.getNodeInsertLockObject("TABLE", null, null, null))
                    {
                        metaCache.removeFromNotAuthoritative(catalog, schema, name, "TABLE", "INDEXES");
                        metaCache.setIndexes(catalog, schema, name, indexes);
                    }
                    return indexes;
                }
            }
            return null;
        }

        /// <summary>
        /// Widening matches the live path of GetTables, and types is the already reduced xTypes
        /// from the caller. The source call runs while ROOT and the TABLE insert lock are both
        /// held.
        /// </summary>
        private ITableSchema[] LoadTables(string catalog, string schema, string name, string[] types)
        {
            try
            {
                lock (metaCache.getNodeLockObject("TABLE", catalog, schema, name))
                {
                    ITableSchema[] tables = metaCache.getTables(catalog, schema, name, types);
                    if (tables != null)
                    {
                        return tables;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                string xCatalog = catalog;
                string xSchema = schema;
                string xName = null;
                bool nameFilter = GlobalSettings.Instance.getBoolean(DriverSetting.TABLE_NAME_FILTER, false);
                bool filterHandler = GlobalSettings.Instance.getValue(DriverSetting.TABLE_FILTER_HANDLER) != null;
                if (nameFilter || filterHandler)
                {
                    xName = name;
                }
                if (T(types))
                {
                    xCatalog = null;
                    xSchema = null;
                    xName = null;
                }
                ITableSchema[] tables = null;
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    lock (metaCache.getNodeInsertLockObject("TABLE", null, null, null))
                    {
                        // The fetch runs inside the insert lock here, whereas the other Load
                        // helpers fetch before taking it.
                        tables = source.GetTables(xCatalog, xSchema, xName, types);
                        metaCache.removeFromNotAuthoritative(xCatalog, xSchema, xName, "SCHEMA", "TABLE");
                        metaCache.setTables(xCatalog, xSchema, xName, types, tables);
                    }
                }
                // Returns the source result for the widened key. GetTables applies any type
                // filtering after this returns.
                return tables;
            }
            return null;
        }

        /// <summary>
        /// Re-reads under the PROCEDURE node lock. On a miss it fetches under ROOT and stores the
        /// result with the pair SCHEMA, PROCEDURE. It returns null only when the locked read gave
        /// null without throwing.
        /// </summary>
        private IProcedureSchema[] LoadProcedures(string catalog, string schema, string name)
        {
            try
            {
                lock (metaCache.getNodeLockObject("PROCEDURE", catalog, schema, name))
                {
                    IProcedureSchema[] procedures = metaCache.getProcedures(catalog, schema, name);
                    if (procedures != null)
                    {
                        return procedures;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                IProcedureSchema[] procedures = null;
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    procedures = source.GetProcedures(catalog, schema, name);
                    lock (metaCache.getNodeInsertLockObject("PROCEDURE", null, null, null))
                    {
                        metaCache.removeFromNotAuthoritative(catalog, schema, name, "SCHEMA", "PROCEDURE");
                        metaCache.setProcedures(catalog, schema, name, procedures);
                    }
                }
                return procedures;
            }
            return null;
        }

        /// <summary>
        /// Same as LoadProcedures, keyed by catalog, schema and name.
        /// </summary>
        private IProcedureParameterSchema[] LoadProcedureParams(string catalog, string schema, string name)
        {
            // Declared outside the try so that both the locked read and the fetch branch assign
            // the same variable. The insert lock is keyed by catalog, schema and name, as in
            // GetProcedureParams.
            IProcedureParameterSchema[] parameters;
            try
            {
                lock (metaCache.getNodeLockObject("PARAMETERS", catalog, schema, name))
                {
                    parameters = metaCache.getProcedureParams(catalog, schema, name);
                    if (parameters != null)
                    {
                        return parameters;
                    }
                }
            }
            catch (MetaCacheMissException)
            {
                lock (metaCache.getNodeLockObject("ROOT", null, null, null))
                {
                    parameters = source.GetProcedureParams(catalog, schema, name);
                    lock (metaCache.getNodeInsertLockObject("PARAMETERS", catalog, schema, name))
                    {
                        metaCache.removeFromNotAuthoritative(catalog, schema, name, "PROCEDURE", "PARAMETERS");
                        metaCache.setProcedureParams(catalog, schema, name, parameters);
                    }
                }
                return parameters;
            }
            return null;
        }

        /// <summary>
        /// Keeps each table whose getTableType() appears in types. Both arrays must be non-null.
        /// Example: types {"VIEW"} over tables typed TABLE, VIEW, TABLE returns only the VIEW
        /// table.
        /// </summary>
        private ITableSchema[] FilterByType(ITableSchema[] tables, string[] types)
        {
            TableSchemaList list = new TableSchemaList();
            for (int i = 0; i < tables.Length; i++)
            {
                ITableSchema table = tables[i];
                if (Util.contains(types, table.getTableType()))
                {
                    list.add(table);
                }
            }
            return list.toArray();
        }

        /// <summary>
        /// Decides whether one bulk fetch covers every requested type. It is true when bulk lists
        /// both Tables and Views. With only Tables, it is true when every type maps to T. With only
        /// Views, it is true when every type maps to V. With neither, it is false. A null array is
        /// covered whenever either kind is listed.
        /// </summary>
        private bool T(string[] a)
        {
            bool flag = want("Tables");
            bool flag2 = want("Views");
            bool result;
            // Both kinds are listed, so any type request is covered without checking the array.
            if (flag && flag2)
            {
                result = true;
            }
            else if (flag)
            {
                result = true;
                if (a != null)
                {
                    for (int key = 0; key < a.Length; key++)
                    {
                        // Example: bulk {"Tables"}, types {"TABLE","VIEW"} and no TableTypeInfo.
                        // VIEW maps to V, so the result is false and the fetch keeps its catalog
                        // and schema.
                        if (!Util.equalsIgnoreCase("T", GetTableType(a[key])))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            else if (flag2)
            {
                result = true;
                if (a != null)
                {
                    for (int key = 0; key < a.Length; key++)
                    {
                        if (!Util.equalsIgnoreCase("V", GetTableType(a[key])))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Classifies a type name as T (table) or V (everything else). When TableTypeInfo is
        /// present it decides; otherwise only the name TABLE counts.
        /// </summary>
        protected internal string GetTableType(string a)
        {
            string[] array;
            string result;
            if (tableTypeInfo != null)
            {
                array = tableTypeInfo.getTableTypes();
                // A name found in the service's type list is a table. Every name not found,
                // including null, is classed as V.
                result = (Util.indexOf(array, a) > -1) ? "T" : "V";
            }
            else
            {
                // Case-insensitive fallback: "table" and "TABLE" both give T, while "SYSTEM TABLE"
                // gives V.
                result = Util.equalsIgnoreCase("TABLE", a) ? "T" : "V";
            }
            return result;
        }
    }
}
