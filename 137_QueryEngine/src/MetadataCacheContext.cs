/*
 * Wraps a live execution source with a metadata cache for catalogs, schemas, tables, columns,
 * indexes, procedures and procedure parameters. A lookup goes straight to the source when its
 * cache kind is switched off. Otherwise it is served from the cache reader and, on a miss, filled
 * from the source. BuildCacheOptions reads the per-kind switches once, in the constructor, but the
 * cache reader and cache config exist only after Rollback has run, so Rollback must come before
 * any cached lookup. Each cached lookup moves through an optional unlocked read, a read under the
 * kind's lock object, and a read under the ROOT lock that falls back to the live source and saves
 * the result. The Fetch helpers back the unlocked read, and the filter and restriction helpers
 * narrow bulk results to what the caller asked for.
 */
using System;

namespace QueryEngine {
    internal class MetadataCacheContext: ForwardingBase {
        private ISessionContext session;
        /// <summary>
        /// The cache reader shared by every lookup. It is null until Rollback assigns it, and each
        /// later Rollback replaces it with a fresh provider.
        /// </summary>
        private SchemaReaderBase2 metaCache;
        private IExecutionSource source;
        /// <summary>
        /// Set in Rollback from the session's providers. While it is null, GetTableTypeCode treats
        /// only "TABLE" as a table type.
        /// </summary>
        private CacheConfig cacheConfig;
        /// <summary>
        /// Per-kind cache switches, computed once from the session options. Each Get method checks
        /// one flag and bypasses the cache entirely when it is false.
        /// </summary>
        private ColumnFlags options;

        /// <summary>
        /// Keeps its own references to the session and source for the cached lookups. It reads the
        /// cache switches now, so later changes to the session options do not alter which kinds
        /// this instance caches.
        /// </summary>
        public MetadataCacheContext(ISessionContext config, IExecutionSource source) : base(config, source) {
            this.session = config;
            this.source = source;
            this.options = BuildCacheOptions(config);
        }

        /// <summary>
        /// Cached catalog list, gated by IsPrimary. Up to three cache reads come before any trip to
        /// the live source, each guarded differently. A caller that waited on a lock therefore
        /// rereads before fetching and can pick up an entry stored in the meantime.
        /// </summary>
        public override DataTypeEntry[] GetDatabases() {
            // With catalog caching off, the source answers directly and the cache reader is never
            // touched, so this path works even before Rollback.
            if (!this.options.IsPrimary) {
                return this.source.GetDatabases();
            }
            
            SchemaReaderBase2 cache = metaCache;
            DataTypeEntry[] catalog = null;
            
            // Fast path, taken only when the cache stamp shares a bit with LongLimits.OneValue. It
            // reads without any lock, and on a MetadataException lets FetchCatalogs do the locked
            // read or the live fetch and save.
            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    catalog = cache.GetCatalogs();
                }
                catch (MetadataException e) {
                    // If FetchCatalogs returns null (its locked read found nothing and threw
                    // nothing), control falls through to the locked stages below rather than
                    // returning null.
                    catalog = this.FetchCatalogs();
                }
                
                if (catalog != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved catalog from MetaCache Success: {0} results", new object[] { catalog.Length }), 2, "META", "Schema");
                    return catalog;    
                }
            }
            
            // Second check under the catalog lock object. A caller that waited here while another
            // filled the cache now finds the entry. A MetadataException is swallowed so that the
            // ROOT stage decides how to proceed.
            lock (cache.ReadProperty("CATALOG", null, null, null)) {
                try {
                    catalog = cache.GetCatalogs();
                }
                catch (MetadataException) {
                }
                
                if (catalog != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved catalog from MetaCache Success: {0} results", new object[] { catalog.Length }), 2, "META", "Schema");
                    return catalog;
                }
            }
            
            // Last stage, under the ROOT lock object: reread once more, then go to the live
            // source. A MetadataException from this reread is what makes LoadObjects run before
            // the save.
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    catalog = cache.GetCatalogs();
                }
                catch (MetadataException) {
                    bootstrapping = true;
                }
                
                if (catalog != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved catalog from MetaCache Success: {0} results", new object[] { catalog.Length }), 2, "META", "Schema");
                    return catalog;
                }
                
                // The live result may be null. The log then reports 0 results, and the null is
                // still passed to SaveCatalogs and returned.
                catalog = this.source.GetDatabases();
                session.WriteLog(MessageFormatter.Format("Retrieved catalog from LiveServer Success: {0} results", new object[] { catalog == null ? 0 : catalog.Length }), 2, "META", "Schema");

                // The write takes the object from ReadSetting while the ROOT lock is still held.
                // On this path ROOT is therefore taken before the catalog write lock, the same
                // order FetchCatalogs uses.
                lock (cache.ReadSetting("CATALOG", null, null, null)) {
                    if (bootstrapping) {
                        // Runs only when the ROOT-stage reread threw, passing "ROOT" as the parent
                        // level and "CATALOG" as the child. A plain miss (null without an
                        // exception) saves directly.
                        cache.LoadObjects(null, null, null, "ROOT", "CATALOG");
                    }
                    
                    cache.SaveCatalogs(catalog);
                    session.WriteLog(MessageFormatter.Format("Inserted catalog into MetaCache Success: {0} results", new object[] { catalog == null ? 0 : catalog.Length }), 2, "META", "Schema");
                }
                
                return catalog;
            }
        }

        /// <summary>
        /// Same three-stage pattern as GetDatabases, applied to the schemas of one catalog and
        /// gated by IsUnique, which BuildCacheOptions sets from the same Schemas switch as
        /// IsPrimary. The catalog argument keys both the lock objects and the cache entry, and a
        /// null catalog is logged as &lt;NULL&gt;.
        /// </summary>
        public override IIndexInfo[] GetTables(string catalog) {
            if (!this.options.IsUnique) {
                return this.source.GetTables(catalog);
            }
            
            SchemaReaderBase2 cache = metaCache;
            IIndexInfo[] schema = null;

            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    schema = cache.GetSchemas(catalog);
                }
                catch (MetadataException e) {
                    schema = this.FetchSchemas(catalog);
                }
                
                if (schema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { (catalog == null) ? "<NULL>" : catalog, schema.Length }), 2, "META", "Schema");
                    return schema;
                }
            }
            
            lock (cache.ReadProperty("SCHEMA", catalog, null, null)) {
                try {
                    schema = cache.GetSchemas(catalog);
                }
                catch (MetadataException e) {
                }
                
                if (schema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { (catalog == null) ? "<NULL>" : catalog, schema.Length }), 2, "META", "Schema");
                    return schema;
                }
            }
            
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    schema = cache.GetSchemas(catalog);
                }
                catch (MetadataException e) {
                    bootstrapping = true;
                }
                
                if (schema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { (catalog == null) ? "<NULL>" : catalog, schema.Length }), 2, "META", "Schema");
                    return schema;
                }
                
                schema = this.source.GetTables(catalog);
                session.WriteLog(MessageFormatter.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[] { (catalog == null) ? "<NULL>" : catalog, (schema == null) ? 0 : schema.Length }), 2, "META", "Schema");
                
                lock (cache.ReadSetting("SCHEMA", catalog, null, null)) {
                    if (bootstrapping) {
                        // On a first fill, the "CATALOG" to "SCHEMA" level for this catalog is
                        // loaded before the schemas are stored through SaveColumns.
                        cache.LoadObjects(catalog, null, null, "CATALOG", "SCHEMA");
                    }
                    
                    cache.SaveColumns(catalog, schema);
                    session.WriteLog(MessageFormatter.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[] { (catalog == null) ? "<NULL>" : catalog, (schema == null) ? 0 : schema.Length }), 2, "META", "Schema");
                }
                
                return schema;
            }
        }

        /// <summary>
        /// Cached table listing, gated by IsSorted. The cache is queried with at most one table
        /// type. Any narrowing to the caller's full list of types happens afterwards through
        /// FilterByTableType.
        /// </summary>
        public override ITableEntry[] GetIndexes(string catalog, string schema, string table, string[] types) {
            if (!this.options.IsSorted) {
                return this.source.GetIndexes(catalog, schema, table, types);
            }
            
            // The caller's types are kept only when exactly one type was asked and the full
            // listing does not name both Tables and Views. Examples: types {"TABLE"} with no
            // full-listing setting stays {"TABLE"}; {"TABLE","VIEW"} becomes null; {"TABLE"} with
            // both "Tables" and "Views" listed becomes null; null stays null.
            string[] requestedParentTables = (types != null && (!this.ContainsRestriction("Tables") || !this.ContainsRestriction("Views")) && types.Length == 1) ? types : null;
            SchemaReaderBase2 cache = metaCache;
            ITableEntry[] tableSchema = null;
            
            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    tableSchema = cache.GetIndexList(catalog, schema, table, requestedParentTables);
                } catch (MetadataException e) {
                    tableSchema = this.FetchTables(catalog, schema, table, requestedParentTables);
                }

                if (tableSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", 
                        new object[] { (table == null) ? "<NULL>" : table, (requestedParentTables == null) ? "<NULL>" : requestedParentTables[0], tableSchema.Length }), 2, "META", "Schema");

                    // This is a reference comparison. The two differ only when a non-null types
                    // was replaced by null above, so the untyped cache result is cut down to the
                    // caller's types. When types is null, both are null and nothing is filtered.
                    if (requestedParentTables != types) {
                        tableSchema = this.FilterByTableType(tableSchema, types);    
                    }
                    
                    return tableSchema;
                }
            }
            
            lock (cache.ReadProperty("TABLE", catalog, schema, table)) {
                try {
                    tableSchema = cache.GetIndexList(catalog, schema, table, requestedParentTables);
                }
                catch (MetadataException e) {
                }
                
                if (tableSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", 
                        new object[] { (table == null) ? "<NULL>" : table, (requestedParentTables == null) ? "<NULL>" : requestedParentTables[0], tableSchema.Length }), 2, "META", "Schema");

                    if (requestedParentTables != types) {
                        tableSchema = this.FilterByTableType(tableSchema, types);    
                    }
                    
                    return tableSchema;
                }
            }
            
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    tableSchema = cache.GetIndexList(catalog, schema, table, requestedParentTables);
                }
                catch (MetadataException e) {
                    bootstrapping = true;
                }
                
                if (tableSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", 
                        new object[] { (table == null) ? "<NULL>" : table, (requestedParentTables == null) ? "<NULL>" : requestedParentTables[0], tableSchema.Length }), 2, "META", "Schema");

                    if (requestedParentTables != types) {
                        tableSchema = this.FilterByTableType(tableSchema, types);    
                    }
                    
                    return tableSchema;
                }
                
                string theCatalog = catalog;
                string theSchema = schema;
                // By default the table name is left out of the live request, so the source returns
                // every table matching catalog and schema. The branch below passes the name
                // through only under legacy catalog semantics or when the BusOpen option is set.
                string theTableName = null;

                //If legacy catalog semantics are in place,
                if (OperationRegistry.OptionMap.GetBool(ConnectionOption.LegacyCatalogSemantics, false) || (OperationRegistry.OptionMap.GetValue(ConnectionOption.BusOpen) != null)) {
                    //We need to request the table from the top
                    theTableName = table;
                }
                
                //If we asked for all tables or views
                if (this.RequestsAllObjects(types)) {
                    //Clear the filters so we get them all                            
                    theCatalog = null;
                    theSchema = null;
                    theTableName = null;
                }
                
                // The source is asked with the adjusted filters, so the result can hold more
                // tables than were requested. LoadObjects and SaveIndexes below use the same
                // adjusted keys, matching the query that produced tableSchema.
                tableSchema = source.GetIndexes(theCatalog, theSchema, theTableName, requestedParentTables);
                
                lock (cache.ReadSetting("TABLE", catalog, schema, table)) {
                    session.WriteLog(MessageFormatter.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", 
                        new object[] { (table == null) ? "<NULL>" : table, (requestedParentTables == null) ? "<NULL>" : requestedParentTables[0], (tableSchema == null) ? 0 : tableSchema.Length }), 2, "META", "Schema");
                        
                    if (bootstrapping) {
                        cache.LoadObjects(theCatalog, theSchema, theTableName, "SCHEMA", "TABLE");
                    }
                    
                    cache.SaveIndexes(theCatalog, theSchema, theTableName, requestedParentTables, tableSchema);
                    session.WriteLog(MessageFormatter.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", 
                        new object[] { (table == null) ? "<NULL>" : table, (requestedParentTables == null) ? "<NULL>" : requestedParentTables[0], (tableSchema == null) ? 0 : tableSchema.Length }), 2, "META", "Schema");
                }
                
                // After a full-listing fetch, tableSchema holds every table, so the cache is
                // reread with the original catalog, schema and table. Example: asking for table
                // Orders with "Tables" in the full listing fetches all tables, saves them, then
                // rereads only Orders.
                if (this.RequestsAllObjects(types)) {
                    tableSchema = cache.GetIndexList(catalog, schema, table, requestedParentTables);
                }
                // Both the live source and the reread can yield null, and FilterByTableType reads
                // the array's Length, so the null check must come first.
                if (requestedParentTables != types && tableSchema != null) {
                    tableSchema = this.FilterByTableType(tableSchema, types);    
                }
                
                return tableSchema;
            }
        }
        
        /// <summary>
        /// Cached column lookup, gated by IsTemporary (the Columns switch). Columns are cached per
        /// table and filtered by column name only on the way out, so a cached table answers any
        /// single-column request. When "Columns" is in the full-listing setting, a miss loads every
        /// table's columns in one source call and rereads the answer from the cache.
        /// </summary>
        public override IColumnInfo[] GetProcedures(string catalog, string schema, string table, string column) {
            if (!this.options.IsTemporary) {
                return this.source.GetProcedures(catalog, schema, table, column);
            }
            
            SchemaReaderBase2 cache = metaCache;
            IColumnInfo[] columnSchema = null;
            
            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    columnSchema = cache.GetProcedureList(catalog, schema, table);
                }
                catch (MetadataException e) {
                    columnSchema = this.FetchColumns(catalog, schema, table, column);
                    // In full-listing mode FetchColumns returns the columns of every table, so the
                    // cache is reread for the requested table. The column filter below then
                    // narrows the result.
                    if (this.ContainsRestriction("Columns")) {
                        columnSchema = cache.GetProcedureList(catalog, schema, table);
                    }
                }
                
                if (columnSchema != null) {
                    if (!StringUtil.IsNullOrEmpty(column)) {
                        columnSchema = this.FilterByColumn(columnSchema, column);    
                    }

                    session.WriteLog(MessageFormatter.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, columnSchema.Length }), 2, "META", "Schema");

                    return columnSchema;    
                }
            }
            
            object columnsLock = cache.ReadProperty("COLUMNS", catalog, schema, table);
            // Read before any lock is taken. It is used both to widen the live query and to decide
            // the final reread after all locks are released.
            bool asParams = ContainsRestriction("Columns");
            lock (columnsLock) {
                try {
                    columnSchema = cache.GetProcedureList(catalog, schema, table);
                }
                catch (MetadataException e) {
                }
                
                if (columnSchema != null) {
                    if (!StringUtil.IsNullOrEmpty(column)) {
                        columnSchema = this.FilterByColumn(columnSchema, column);    
                    }
                    
                    session.WriteLog(MessageFormatter.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, columnSchema.Length }), 2, "META", "Schema");
                        
                    return columnSchema;
                }
            }
            
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    columnSchema = cache.GetProcedureList(catalog, schema, table);
                }
                catch (MetadataException e) {
                    bootstrapping = true;
                }
                
                if (columnSchema != null) {
                    if (!StringUtil.IsNullOrEmpty(column)) {
                        columnSchema = this.FilterByColumn(columnSchema, column);    
                    }
                    
                    session.WriteLog(MessageFormatter.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, columnSchema.Length }), 2, "META", "Schema");
                        
                    return columnSchema;
                }
                
                string theCatalog = catalog;
                string theSchema = schema;
                string theTableName = table;
                
                // Full-listing mode drops every filter, so one source call returns all columns of
                // all tables.
                if (asParams) {
                    theCatalog = null;
                    theSchema = null;
                    theTableName = null;
                }
                
                // The column name reaches the source only outside full-listing mode. In
                // full-listing mode the name is applied by FilterByColumn after the reread.
                columnSchema = source.GetProcedures(theCatalog, theSchema, theTableName, asParams ? null : column);
                
                // A live result for a single named column is returned as it is, without logging or
                // saving it under the table's keys.
                if (!asParams && !StringUtil.IsNullOrEmpty(column)) {
                    //we asked only for some columns?
                    return columnSchema;
                }
                
                session.WriteLog(MessageFormatter.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results",
                    new object[] { (table == null) ? "<NULL>" : table, (columnSchema == null) ? 0 : columnSchema.Length }), 2, "META", "Schema");
                
                // Saved under the adjusted keys, which are all null in full-listing mode, matching
                // the query that produced columnSchema. The insert log therefore shows <NULL> for
                // the catalog in that mode.
                lock (cache.ReadSetting("COLUMNS", catalog, schema, table)) {
                    if (bootstrapping) {
                        cache.LoadObjects(theCatalog, theSchema, theTableName, "TABLE", "COLUMNS");
                    }
                    
                    cache.SaveProcedures(theCatalog, theSchema, theTableName, columnSchema);
                    session.WriteLog(MessageFormatter.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results",
                        new object[] { (theCatalog == null) ? "<NULL>" : theCatalog, (columnSchema == null) ? 0 : columnSchema.Length }), 2, "META", "Schema");
                }
            }
            
            // Runs after every lock has been released. In full-listing mode columnSchema still
            // holds all tables, so the requested table is read back from the freshly filled cache.
            // Example: for table Orders and column Id, the source returns every column, all are
            // saved, the reread yields the columns of Orders, and the filter keeps Id.
            if (asParams) {
                columnSchema = cache.GetProcedureList(catalog, schema, table);
                if (!StringUtil.IsNullOrEmpty(column)) {
                    columnSchema = this.FilterByColumn(columnSchema, column);
                }
            }
            
            return columnSchema;
        }
        
        /// <summary>
        /// Index lookup with the same three stages, gated by IsExcluded (the Indexes switch).
        /// Unlike tables and columns, the live source is asked with the exact catalog, schema and
        /// table. The saved entry therefore matches the request, and no reread or filter is needed.
        /// </summary>
        public override IIndexEntry[] GetViews(string catalog, string schema, string table) {
            if (!this.options.IsExcluded) {
                return this.source.GetViews(catalog, schema, table);
            }
            
            SchemaReaderBase2 cache = metaCache;
            IIndexEntry[] indexSchema = null;
            
            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    indexSchema = cache.GetViewList(catalog, schema, table);
                }
                catch (MetadataException e) {
                    indexSchema = this.FetchIndexes(catalog, schema, table);
                }
                
                if (indexSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, indexSchema.Length }), 2, "META", "Schema");
                    return indexSchema;
                }
            }
            
            lock (cache.ReadProperty("INDEXES", catalog, schema, table)) {
                try {
                    indexSchema = cache.GetViewList(catalog, schema, table);
                }
                catch (MetadataException e) {
                }
                
                if (indexSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, indexSchema.Length }), 2, "META", "Schema");
                    return indexSchema;
                }
            }
            
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    indexSchema = cache.GetViewList(catalog, schema, table);
                }
                catch (MetadataException e) {
                    bootstrapping = true;
                }
                
                if (indexSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, indexSchema.Length }), 2, "META", "Schema");
                    return indexSchema;
                }
                
                indexSchema = this.source.GetViews(catalog, schema, table);
                session.WriteLog(MessageFormatter.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results",
                    new object[] { (table == null) ? "<NULL>" : table, (indexSchema == null) ? 0 : indexSchema.Length }), 2, "META", "Schema");
                
                lock (cache.ReadSetting("INDEXES", catalog, schema, table)) {
                    if (bootstrapping) {
                        // On a first fill, the "TABLE" to "INDEXES" level for this table is loaded
                        // before SaveViews.
                        cache.LoadObjects(catalog, schema, table, "TABLE", "INDEXES");
                    }
                    
                    cache.SaveViews(catalog, schema, table, indexSchema);
                    session.WriteLog(MessageFormatter.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results",
                        new object[] { (table == null) ? "<NULL>" : table, (indexSchema == null) ? 0 : indexSchema.Length }), 2, "META", "Schema");
                }
                
                return indexSchema;
            }
        }

        /// <summary>
        /// Procedure lookup, gated by IsGrouped (the Procedures switch), with the same shape as
        /// GetViews. Exact keys go to the source, "SCHEMA" is the parent level on a first fill, and
        /// results are stored with SaveKeys and read with GetKeyList.
        /// </summary>
        public override IProcedureInfo[] GetTriggers(string catalog, string schema, string procedure) {
            if (!this.options.IsGrouped) {
                return this.source.GetTriggers(catalog, schema, procedure);
            }
            
            SchemaReaderBase2 cache = metaCache;
            IProcedureInfo[] procedureSchema = null;
            
            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    procedureSchema = cache.GetKeyList(catalog, schema, procedure);
                }
                catch (MetadataException e) {
                    procedureSchema = this.FetchProcedures(catalog, schema, procedure);
                }
                
                if (procedureSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, procedureSchema.Length }), 2, "META", "Schema");
                    return procedureSchema;
                }
            }
            
            lock (cache.ReadProperty("PROCEDURE", catalog, schema, procedure)) {
                try {
                    procedureSchema = cache.GetKeyList(catalog, schema, procedure);
                }
                catch (MetadataException e) {
                }
                
                if (procedureSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, procedureSchema.Length }), 2, "META", "Schema");
                    return procedureSchema;
                }
            }
            
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    procedureSchema = cache.GetKeyList(catalog, schema, procedure);
                }
                catch (MetadataException e) {
                    bootstrapping = true;
                }
                
                if (procedureSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, procedureSchema.Length }), 2, "META", "Schema");
                    return procedureSchema;
                }
                
                procedureSchema = this.source.GetTriggers(catalog, schema, procedure);
                session.WriteLog(MessageFormatter.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results",
                    new object[] { (procedure == null) ? "<NULL>" : procedure, (procedureSchema == null) ? 0 : procedureSchema.Length }), 2, "META", "Schema");
                
                lock (cache.ReadSetting("PROCEDURE", catalog, schema, procedure)) {
                    if (bootstrapping) {
                        cache.LoadObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                    }
                    
                    cache.SaveKeys(catalog, schema, procedure, procedureSchema);
                    session.WriteLog(MessageFormatter.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, (procedureSchema == null) ? 0 : procedureSchema.Length }), 2, "META", "Schema");
                }
                
                return procedureSchema;
            }
        }

        /// <summary>
        /// Procedure-parameter lookup, gated by IsNullable (the ProcedureParameters switch), with
        /// the same shape. "PROCEDURE" is the parent level on a first fill, and results are stored
        /// with SaveConstraints and read with GetConstraintList.
        /// </summary>
        public override IProcedureParameter[] GetSequences(string catalog, string schema, string procedure) {
            if (!this.options.IsNullable) {
                return this.source.GetSequences(catalog, schema, procedure);
            }
            
            SchemaReaderBase2 cache = metaCache;
            IProcedureParameter[] paramSchema = null;
            
            if (HasCacheFlag(cache, LongLimits.OneValue)) {
                try {
                    paramSchema = cache.GetConstraintList(catalog, schema, procedure);
                }
                catch (MetadataException e) {
                    paramSchema = this.FetchParameters(catalog, schema, procedure);
                }
                
                if (paramSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, paramSchema.Length }), 2, "META", "Schema");
                    return paramSchema;
                }
            }
            
            lock (cache.ReadProperty("PARAMETERS", catalog, schema, procedure)) {
                try {
                    paramSchema = cache.GetConstraintList(catalog, schema, procedure);
                }
                catch (MetadataException e) {
                }
                
                if (paramSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, paramSchema.Length }), 2, "META", "Schema");
                    return paramSchema;
                }
            }
            
            lock (cache.ReadProperty("ROOT", null, null, null)) {
                bool bootstrapping = false;
                
                try {
                    paramSchema = cache.GetConstraintList(catalog, schema, procedure);
                }
                catch (MetadataException e) {
                    bootstrapping = true;
                }
                
                if (paramSchema != null) {
                    session.WriteLog(MessageFormatter.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, paramSchema.Length }), 2, "META", "Schema");
                    return paramSchema;
                }
                
                paramSchema = this.source.GetSequences(catalog, schema, procedure);
                session.WriteLog(MessageFormatter.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results",
                    new object[] { (procedure == null) ? "<NULL>" : procedure, (paramSchema == null) ? 0 : paramSchema.Length }), 2, "META", "Schema");
                
                lock (cache.ReadSetting("PARAMETERS", catalog, schema, procedure)) {
                    if (bootstrapping) {
                        cache.LoadObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                    }
                    
                    cache.SaveConstraints(catalog, schema, procedure, paramSchema);
                    session.WriteLog(MessageFormatter.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results",
                        new object[] { (procedure == null) ? "<NULL>" : procedure, (paramSchema == null) ? 0 : paramSchema.Length }), 1, "META", "Schema");
                }
                
                return paramSchema;
            }
        }

        /// <summary>
        /// Builds the cache for this context. It fetches the CacheConfig provider, creates a fresh
        /// reader through MetadataProviderFactory and has it load its metadata. Every cached Get
        /// method dereferences metaCache, so this must run first; calling it again replaces both
        /// the reader and the config.
        /// </summary>
        public override void Rollback() {
            if (this.source == null) {
                throw new CdcException("MetadataCacheContext", "There is no source DataContext!");
            }

            try {
                cacheConfig = (CacheConfig) session.GetProvider(typeof(CacheConfig));
                metaCache = new MetadataProviderFactory().CreateProvider(session);
                metaCache.LoadMetadata();
            } catch (System.Exception e) {
                // Any failure, including from the factory or LoadMetadata, is logged at level 1
                // when the session supplies a logger. It is then rethrown as a plain Exception
                // that carries the same message and keeps the original as its inner exception.
                ILogSink2 l = ((IResultSource) session).GetLogger();

                if (l != null) {
                    l.WriteLine(1, "MetadataCacheContext", StringUtil.GetMessage(e));
                }

                throw new System.Exception(StringUtil.GetMessage(e), e);
            }
        }

        /// <summary>
        /// Calls LoadCatalogs on the reader only when Rollback has created one; before that it does
        /// nothing.
        /// </summary>
        public override void ReleaseConnection() {
            if (metaCache != null) {
                metaCache.LoadCatalogs();
            }
        }

        /// <summary>
        /// Maps each cache kind to the flag its Get method checks. Schemas drives IsPrimary
        /// (catalogs) and IsUnique (schemas), Tables drives IsEnabled and IsSorted, and Columns,
        /// Procedures, ProcedureParameters and Indexes each drive one flag. CacheKind.Catalogs is
        /// never asked here, so catalog caching follows the schema setting.
        /// </summary>
        public static ColumnFlags BuildCacheOptions(ISessionContext s) {
            ColumnFlags options = new ColumnFlags();
            options.IsPrimary = options.IsUnique = IsCacheEnabled(CacheKind.Schemas, s);
            options.IsEnabled = options.IsSorted = IsCacheEnabled(CacheKind.Tables, s);
            options.IsTemporary = IsCacheEnabled(CacheKind.Columns, s);
            options.IsGrouped = IsCacheEnabled(CacheKind.Procedures, s);
            options.IsNullable = IsCacheEnabled(CacheKind.ProcedureParameters, s);
            options.IsExcluded = IsCacheEnabled(CacheKind.Indexes, s);
            return options;
        }

        internal SchemaReaderBase2 GetCache() {
            return metaCache;
        }
        
        /// <summary>
        /// Reports whether tableType appears in the CacheFullListing setting, which is read raw and
        /// cast to string[]. An unset or empty setting gives false. Callers pass "Tables", "Views"
        /// and "Columns", and a match widens the matching live fetch to the full listing.
        /// </summary>
        protected internal bool ContainsRestriction(string tableType) {
            string[] p = (string[]) session.GetRawSetting(ConnectionOption.CacheFullListing);
            return (p != null && p.Length > 0) ? (StringUtil.IndexOf(p, tableType) > -1) : false;
        }

        /// <summary>
        /// Classifies a table type name as "T" or "V". With a CacheConfig, the configured
        /// table-type list decides, and anything outside it is "V". Without one, only "TABLE",
        /// compared ignoring case, is "T"; for example "table" gives "T" and "SYSTEM TABLE" gives
        /// "V".
        /// </summary>
        protected internal string GetTableTypeCode(string object_type) {
            if (cacheConfig != null) {
                string[] tables = cacheConfig.GetTableTypes();
                return (StringUtil.IndexOf(tables, object_type) > -1) ? "T" : "V";
            }
            
            return StringUtil.EqualsIgnoreCase("TABLE", object_type) ? "T" : "V";
        }

        /// <summary>
        /// Decides one cache switch from the session. For schemas (and catalogs), tables and
        /// indexes, the singular string option wins over the plural one, and both win over the
        /// typed ConnectionOption, which defaults to true. Example: cachemetadatatable = "false"
        /// with cachemetadatatables = "true" gives false, and with nothing set the result is true.
        /// </summary>
        static private bool IsCacheEnabled(CacheKind cache_type, ISessionContext s) {
            switch (cache_type) {
            case CacheKind.Catalogs:
            case CacheKind.Schemas: {
                // Backward compatibility
                string s0 = s.GetOptionString("cachemetadataschema");
                string s1 = s.GetOptionString("cachemetadataschemas");
                bool a0 = s.GetOptionBool(ConnectionOption.CacheMetadataSchemas, true);

                // ToBool receives the typed value as its fallback, and any exception from the
                // parse also returns that typed value, so malformed text never disables caching on
                // its own.
                try {
                    if (!StringUtil.IsNullOrEmpty(s0)) {
                        return StringUtil.ToBool(s0, a0);
                    }

                    if (!StringUtil.IsNullOrEmpty(s1)) {
                        return StringUtil.ToBool(s1, a0);
                    }
                    
                    return a0;
                } catch (System.Exception e) {
                    return a0;
                }
            }
            case CacheKind.Tables: {
                // Backward compatibility
                string s0 = s.GetOptionString("cachemetadatatable");
                string s1 = s.GetOptionString("cachemetadatatables");
                bool a0 = s.GetOptionBool(ConnectionOption.CacheMetadataTables, true);

                try {
                    if (!StringUtil.IsNullOrEmpty(s0)) {
                        return StringUtil.ToBool(s0, a0);
                    }

                    if (!StringUtil.IsNullOrEmpty(s1)) {
                        return StringUtil.ToBool(s1, a0);
                    }

                    return a0;
                } catch (System.Exception e) {
                    return a0;
                }
            }
            // Columns, procedures and procedure parameters each have a single string option, with
            // the typed option (default true) as its fallback.
            case CacheKind.Columns: {
                return s.GetBoolOption("cachemetadatatablecolumns", s.GetOptionBool(ConnectionOption.CacheMetadataColumns, true));
            }
            case CacheKind.Procedures: {
                return s.GetBoolOption("cachemetadataprocedures", s.GetOptionBool(ConnectionOption.CacheMetadataProcedures, true));
            }
            case CacheKind.ProcedureParameters: {
                return s.GetBoolOption("cachemetadataprocedureparameters", s.GetOptionBool(ConnectionOption.CacheMetadataProcedureParameters, true));
            }
            case CacheKind.Indexes: {
                // Backward compatibility
                string s0 = s.GetOptionString("cachemetadataindex");
                string s1 = s.GetOptionString("cachemetadataindexes");
                bool a0 = s.GetOptionBool(ConnectionOption.CacheMetadataIndexes, true);

                try {
                    if (!StringUtil.IsNullOrEmpty(s0)) {
                        return StringUtil.ToBool(s0, a0);
                    }

                    if (!StringUtil.IsNullOrEmpty(s1)) {
                        return StringUtil.ToBool(s1, a0);
                    }

                    return a0;
                } catch (System.Exception e) {
                    return a0;
                }
            }
            // Any other kind is reported as not cached.
            default: {
                return false;
            }
            }
        }

        /// <summary>
        /// True when the cache stamp shares at least one set bit with the mask o. For example, a
        /// stamp of 6 (binary 110) gives true with mask 2 and false with mask 1. The Get methods
        /// call it with LongLimits.OneValue to decide whether to try an unlocked read first.
        /// </summary>
        private static bool HasCacheFlag(SchemaReaderBase2 c, long o) {
            if ((c.GetCacheStamp() & o) == 0) {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Fallback for the unlocked path of GetDatabases. It rereads under the catalog lock object
        /// and returns a non-null entry. A MetadataException leads to a live fetch under ROOT with
        /// unconditional LoadObjects and save. A null read without an exception returns null,
        /// leaving the caller's locked stages to fetch.
        /// </summary>
        private DataTypeEntry[] FetchCatalogs() {
            SchemaReaderBase2 c = metaCache;
            DataTypeEntry[] v;

            try {
                lock (c.ReadProperty("CATALOG", null, null, null)) {
                    v = c.GetCatalogs();
                    if (v != null) {
                        return v;
                    }
                }
            } catch (MetadataException u) {
                // The exception has already released the catalog lock, so this helper never holds
                // the catalog read lock and the ROOT lock together.
                lock (c.ReadProperty("ROOT", null, null, null)) {
                    v = this.source.GetDatabases();
                    lock (c.ReadSetting("CATALOG", null, null, null)) {
                        c.LoadObjects(null, null, null, "ROOT", "CATALOG");
                        c.SaveCatalogs(v);
                    }
                    
                    return v;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Same fallback for GetTables: a per-catalog read lock, then, on MetadataException, a live
        /// fetch for the catalog with "CATALOG" to "SCHEMA" loading and SaveColumns.
        /// </summary>
        private IIndexInfo[] FetchSchemas(string catalog) {
            SchemaReaderBase2 c = metaCache;
            IIndexInfo[] v;
            
            try {
                lock (c.ReadProperty("SCHEMA", catalog, null, null)) {
                    v = c.GetSchemas(catalog);
                    if (v != null) {
                        return v;
                    }
                }
            } catch (MetadataException u) {
                lock (c.ReadProperty("ROOT", null, null, null)) {
                    v = this.source.GetTables(catalog);
                    lock (c.ReadSetting("SCHEMA", null, null, null)) {
                        c.LoadObjects(catalog, null, null, "CATALOG", "SCHEMA");
                        c.SaveColumns(catalog, v);
                    }
                    
                    return v;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Fallback for GetProcedures. A cached hit is narrowed by column name before returning. On
        /// MetadataException, full-listing mode nulls the keys so that one source call fetches
        /// every table's columns; otherwise the source gets the exact table and the column name.
        /// </summary>
        private IColumnInfo[] FetchColumns(string catalog, string schema, string table, string column) {
            SchemaReaderBase2 c = metaCache;
            IColumnInfo[] v;
            
            try {
                lock (c.ReadProperty("COLUMNS", catalog, schema, table)) {
                    v = c.GetProcedureList(catalog, schema, table);
                    
                    if (v != null) {
                        if (!StringUtil.IsNullOrEmpty(column)) {
                            v = this.FilterByColumn(v, column);    
                        }
                        
                        return v;
                    }
                }
            } catch (MetadataException u) {
                bool asParms = this.ContainsRestriction("Columns");
                
                if (asParms) {
                    catalog = null;
                    schema = null;
                    table = null;
                }

                lock (c.ReadProperty("ROOT", null, null, null)) {
                    v = this.source.GetProcedures(catalog, schema, table, asParms ? null : column);
                    // A single-column live result is filtered by name and returned unsaved, as in
                    // GetProcedures.
                    if (!asParms && !StringUtil.IsNullOrEmpty(column)) {
                        return this.FilterByColumn(v, column);
                    }
                    
                    // Saved under the possibly nulled keys, so in full-listing mode the cache
                    // holds the columns of all tables for the caller's reread.
                    lock (c.ReadSetting("TABLE", null, null, null)) {
                        c.LoadObjects(catalog, schema, table, "TABLE", "COLUMNS");
                        c.SaveProcedures(catalog, schema, table, v);
                    }

                    // In bulk mode, v holds every table's columns. Only the column filter is
                    // applied here; GetProcedures re-reads the requested table from the cache.
                    if (asParms && !StringUtil.IsNullOrEmpty(column)) {
                        v = this.FilterByColumn(v, column);
                    }

                    return v;
                }            
            }
            
            return null;
        }

        /// <summary>
        /// Fallback for GetViews with exact keys. On MetadataException, the live result is loaded
        /// under "TABLE" to "INDEXES" and saved with SaveViews.
        /// </summary>
        private IIndexEntry[] FetchIndexes(string catalog, string schema, string table) {
            SchemaReaderBase2 c = metaCache;
            IIndexEntry[] v;
            
            try {
                lock (c.ReadProperty("INDEXES", catalog, schema, table)) {
                    v = c.GetViewList(catalog, schema, table);
                    if (v != null) {
                        return v;
                    }
                }
            } catch (MetadataException u) {
                lock (c.ReadProperty("ROOT", null, null, null)) {
                    v = this.source.GetViews(catalog, schema, table);
                    lock (c.ReadSetting("TABLE", null, null, null)) {
                        c.LoadObjects(catalog, schema, table, "TABLE", "INDEXES");
                        c.SaveViews(catalog, schema, table, v);
                    }
                    
                    return v;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Fallback for GetIndexes. Here types is the already reduced requestedParentTables. The
        /// keys are adjusted as in GetIndexes: the table name reaches the source only under legacy
        /// catalog semantics or BusOpen, and a full listing clears all keys. The fetched result is
        /// returned as it is, and GetIndexes applies its own type filter.
        /// </summary>
        private ITableEntry[] FetchTables(string catalog, string schema, string table, string[] types) {
            SchemaReaderBase2 c = metaCache;
            ITableEntry[] v;
            
            try {
                lock (c.ReadProperty("TABLE", catalog, schema, table)) {
                    v = c.GetIndexList(catalog, schema, table, types);
                    if (v != null) {
                        return v;
                    }
                }
            } catch (MetadataException u) {
                string theCatalog = catalog;
                string theSchema = schema;
                string theTableName = null;
                
                //If legacy catalog semantics are in place,
                if (OperationRegistry.OptionMap.GetBool(ConnectionOption.LegacyCatalogSemantics, false) || (OperationRegistry.OptionMap.GetValue(ConnectionOption.BusOpen) != null)) {
                    //We need to request the table from the top
                    theTableName = table;
                }
                
                //If we asked for all tables or views
                if (this.RequestsAllObjects(types)) {
                    //Clear the filters so we get them all                            
                    theCatalog = null;
                    theSchema = null;
                    theTableName = null;
                }
                
                // The source call itself runs inside both the ROOT lock and the table write lock.
                // The fetch, LoadObjects and SaveIndexes therefore form one step with respect to
                // other holders of those locks.
                lock (c.ReadProperty("ROOT", null, null, null)) {
                    lock (c.ReadSetting("TABLE", null, null, null)) {
                        v = this.source.GetIndexes(theCatalog, theSchema, theTableName, types);
                        c.LoadObjects(theCatalog, theSchema, theTableName, "SCHEMA", "TABLE");
                        c.SaveIndexes(theCatalog, theSchema, theTableName, types, v);
                    }
                    
                    return v;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Fallback for GetTriggers with exact keys and "SCHEMA" to "PROCEDURE" loading, stored
        /// through SaveKeys.
        /// </summary>
        private IProcedureInfo[] FetchProcedures(string catalog, string schema, string procedure) {
            SchemaReaderBase2 c = metaCache;
            IProcedureInfo[] v;
            
            try {
                lock (c.ReadProperty("PROCEDURE", catalog, schema, procedure)) {
                    v = c.GetKeyList(catalog, schema, procedure);
                    if (v != null) {
                        return v;
                    }
                }
            } catch (MetadataException u) {
                lock (c.ReadProperty("ROOT", null, null, null)) {
                    v = this.source.GetTriggers(catalog, schema, procedure);
                    lock (c.ReadSetting("PROCEDURE", null, null, null)) {
                        c.LoadObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                        c.SaveKeys(catalog, schema, procedure, v);
                    }
                    
                    return v;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Like the other fetch helpers, this one takes the cache locks around its read and store.
        /// </summary>
        private IProcedureParameter[] FetchParameters(string catalog, string schema, string procedure) {
            SchemaReaderBase2 c = metaCache;
            IProcedureParameter[] v;
            
            try {
                lock (c.ReadProperty("PARAMETERS", catalog, schema, procedure)) {
                    v = c.GetConstraintList(catalog, schema, procedure);
                    if (v != null) {
                        return v;
                    }
                }
            } catch (MetadataException u) {
                // On MetadataException, the live parameters are loaded under "PROCEDURE" to
                // "PARAMETERS" and saved. The write lock is keyed by the same catalog, schema and
                // procedure as the read lock.
                lock (c.ReadProperty("ROOT", null, null, null)) {
                    v = this.source.GetSequences(catalog, schema, procedure);
                    lock (c.ReadSetting("PARAMETERS", catalog, schema, procedure)) {
                        c.LoadObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                        c.SaveConstraints(catalog, schema, procedure, v);
                    }
                    
                    return v;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Keeps the entries whose GetTableType value appears in the requested list, in their
        /// original order. With no match the result is built from an empty list. tableSchema must
        /// be non-null because its Length is read.
        /// </summary>
        private ITableEntry[] FilterByTableType(ITableEntry[] tableSchema, string[] requestedParentTables) {
            TableList p = new TableList();
  
            for (int i = 0; i < tableSchema.Length; ++i) {
                ITableEntry tc = tableSchema[i];
                if (StringUtil.Contains(requestedParentTables, tc.GetTableType())) {
                    p.Add(tc);
                }
            }

            return p.ToTableArray();
        }

        /// <summary>
        /// Keeps the columns whose name equals column ignoring case, in their original order; for
        /// example, "id" keeps entries named "ID" or "Id". Callers skip it for a null or empty
        /// column name.
        /// </summary>
        private IColumnInfo[] FilterByColumn(IColumnInfo[] columnSchema, string column) {
            ColumnMetadataCollection prc = new ColumnMetadataCollection();
  
            for (int i = 0; i < columnSchema.Length; ++i) {
                IColumnInfo columnObject = columnSchema[i];
                if (StringUtil.EqualsIgnoreCase(column, columnObject.GetColumnName())) {
                    prc.Add(columnObject);
                }
            }
            
            return prc.GetAllColumns();     
        }
        
        /// <summary>
        /// Decides whether a table request should fetch the whole listing. If both "Tables" and
        /// "Views" are in the full-listing setting, the answer is yes for any types. With only one
        /// of them, every requested type must map to that kind through GetTableTypeCode, and a null
        /// or empty types counts as yes. With neither, the answer is no.
        /// </summary>
        private bool RequestsAllObjects(string[] types) {
            bool wantsTables = this.ContainsRestriction("Tables");
            bool wantsViews = this.ContainsRestriction("Views");
            
            if (wantsTables && wantsViews) {
                return(true);
            }
            else if (wantsTables) {
                // Example with only "Tables" listed and no CacheConfig: {"TABLE"} gives true,
                // while {"TABLE","VIEW"} stops at "VIEW", which maps to "V", and gives false.
                if (types != null) {
                    for (int i = 0; i < types.Length; ++i) {
                        if(!StringUtil.EqualsIgnoreCase("T", this.GetTableTypeCode(types[i]))) {
                            return (false);
                        }
                    }

                    return (true);
                }
                
                return(true);
            }
            else if (wantsViews) {
                if (types != null) {
                    for (int i = 0; i < types.Length; ++i) {
                        if(!StringUtil.EqualsIgnoreCase("V", this.GetTableTypeCode(types[i]))) {
                            return (false);
                        }
                    }
                    
                    return(true);
                }
                
                return(true);
            }
 
            return(false);
        } 
    }
}
