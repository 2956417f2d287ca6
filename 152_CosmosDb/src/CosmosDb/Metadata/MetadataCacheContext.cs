/*
 * Serves database metadata (catalogs, schemas, tables, columns, indexes, procedures and procedure
 * parameters) from a cache store placed in front of a live source provider. Per-kind flags are
 * computed once in the constructor from connection settings. A Get method whose kind is switched
 * off goes straight to the source. Otherwise it reads the store, reads again under a per-key lock,
 * then again under the shared ROOT lock, and only then queries the source and writes the result
 * back under an insert lock, so concurrent callers on the same locks reuse one fetch. Initialize
 * must run before any cached lookup because it creates the store, and the private Load helpers
 * take over the read when the store raises CacheException and reports the CacheFeature.E bit.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.Serialization.Json;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
namespace CosmosDb.Metadata {
    /// <summary>
    /// Metadata provider layered over another provider. It answers from the cache store where it
    /// can and from the wrapped source otherwise, passing both contexts to the base class as well.
    /// </summary>
    internal class MetadataCacheContext : MetadataProviderBase {
        /// <summary>
        /// Connection context used for logging, option lookups and, in Initialize, for obtaining
        /// the data service and building the store.
        /// </summary>
        private ConnectionContext context;
        /// <summary>
        /// Cache store created in Initialize. It is null until then, and every cached path
        /// dereferences it without a null check.
        /// </summary>
        private ICacheStore cache;
        /// <summary>
        /// Live metadata provider that answers whenever a kind is not cached or the store has no
        /// entry. Initialize refuses to run when it is null.
        /// </summary>
        private IAuthHost source;
        /// <summary>
        /// Optional data service assigned in Initialize. GetTableTypeCode uses its table-type list
        /// when present and falls back to a literal comparison when it is null.
        /// </summary>
        private IDataContextService dataService;
        /// <summary>
        /// Per-kind switches computed once in the constructor, so connection settings changed later
        /// do not affect this instance.
        /// </summary>
        private MetadataCacheFlags flags;

        /// <summary>
        /// Keeps both contexts and evaluates the cache switches immediately. The store itself is
        /// not created until Initialize.
        /// </summary>
        public MetadataCacheContext(ConnectionContext connectionContext, IAuthHost sourceContext) : base(connectionContext, sourceContext) {
            context = connectionContext;
            source = sourceContext;
            flags = BuildCacheFlags(connectionContext);
        }


        /// <summary>
        /// Returns catalog entries, using the switch that BuildCacheFlags derives from the schema
        /// setting. The lookup has three cache stages of increasing lock scope and ends with a live
        /// fetch that is written back to the store.
        /// </summary>
        public override CatalogInfo[] GetCatalog() {
            // With catalog caching off the store is never touched, so this path works even before
            // Initialize.
            if (flags.r == false) {
                return source.he();
            }

            ICacheStore store = this.cache;
            CatalogInfo[] result = null;
            object insertLock = null;
            // Fast path, taken only when the store reports the CacheFeature.E bit. A
            // CacheException here hands the work to LoadCatalog, and the insert-lock object
            // obtained for the exception is kept for reuse at the final write.
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.XZ();
                } catch (CacheException) {
                    insertLock = store.hC("CATALOG", null, null, null);
                    result = LoadCatalog();
                }

                // A null result, whether from the store or from LoadCatalog, falls through to the
                // locked stages below instead of being returned.
                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved catalog from MetaCache Success: {0} results", new object[] { result.Length }), 2, "META", "Schema");
                    return result;
                }
            }

            // Second attempt under the per-key lock object. Any CacheException is swallowed here
            // because the ROOT stage repeats the read and records the failure itself.
            object keyLock = store.hJ("CATALOG", null, null, null);
            lock (keyLock) {
                try {
                    result = store.XZ();
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved catalog from MetaCache Success: {0} results", new object[] { result.Length }), 2, "META", "Schema");
                return result;
            }

            // The ROOT lock serialises live fetches. Reading again inside it means a value stored
            // by another caller that held this same lock is returned instead of triggering a
            // second fetch.
            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                // Separates a read that threw (true) from one that simply returned null (false).
                // Only the throwing case leads to the extra store.a call before the insert.
                bool notCached = false;

                try {
                    result = store.XZ();
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved catalog from MetaCache Success: {0} results", new object[] { result.Length }), 2, "META", "Schema");
                    return result;
                }

                // Live fetch. A null result is still written to the store, and the log reports it
                // as 0 results.
                result = source.he();
                this.context.t(MessageFormatter.m("Retrieved catalog from LiveServer Success: {0} results", new object[] { result == null ? 0 : result.Length }), 2, "META", "Schema");

                // The insert-lock object is requested only if the fast path did not already obtain
                // one, so it is requested at most once per call.
                if (insertLock == null) {
                    insertLock = store.hC("CATALOG", null, null, null);
                }

                lock (insertLock) {
                    // Runs only after the ROOT-stage read threw, passing the parent and child
                    // level names ROOT and CATALOG before the data is stored.
                    if (notCached) {
                        store.a(null, null, null, "ROOT", "CATALOG");
                    }

                    store.NI(result);
                    this.context.t(MessageFormatter.m("Inserted catalog into MetaCache Success: {0} results", new object[] { result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
            }

            return result;
        }

        /// <summary>
        /// Schema lookup for one catalog, following the same staged pattern as GetCatalog with the
        /// catalog as key. A null catalog is accepted and logged as &lt;NULL&gt;.
        /// </summary>
        public override SchemaInfo[] GetSchema(string catalog) {
            // W is set from the same schema setting as the catalog switch, so catalog and schema
            // caching turn on and off together.
            if (flags.W == false) {
                return source.hb(catalog);
            }

            ICacheStore store = this.cache;
            SchemaInfo[] result = null;
            object insertLock = null;
            // On CacheException the insert lock is keyed by the catalog, and LoadSchema performs
            // its own fetch and store.
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.No(catalog);
                } catch (CacheException) {
                    insertLock = store.hC("SCHEMA", catalog, null, null);
                    result = LoadSchema(catalog);
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }

            object keyLock = store.hJ("SCHEMA", catalog, null, null);
            lock (keyLock) {
                try {
                    result = store.No(catalog);
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result.Length }), 2, "META", "Schema");
                return result;
            }

            // Same ROOT-serialised re-read and live fetch as in GetCatalog. Here the level pair
            // passed to store.a is CATALOG then SCHEMA.
            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                bool notCached = false;

                try {
                    result = store.No(catalog);
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result.Length }), 2, "META", "Schema");
                    return result;
                }

                result = source.hb(catalog);
                this.context.t(MessageFormatter.m("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result == null ? 0 : result.Length }), 2, "META", "Schema");

                if (insertLock == null) {
                    insertLock = store.hC("SCHEMA", catalog, null, null);
                }

                lock (insertLock) {
                    if (notCached) {
                        store.a(catalog, null, null, "CATALOG", "SCHEMA");
                    }

                    store.dN(catalog, result);
                    this.context.t(MessageFormatter.m("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[] { catalog == null ? "<NULL>" : catalog, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
            }

            return result;
        }

        /// <summary>
        /// Table lookup. The cache is queried with a reduced type filter and results are narrowed
        /// to the caller's types afterwards. The live fetch may cover more objects than were asked
        /// for, depending on the table-filter options and the fetch-all object types.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
            // E is set from the table setting in BuildCacheFlags.
            if (flags.E == false) {
                return source.N(catalog, schema, table, tableTypes);
            }

            // The filter used for cache keys and the live query keeps the caller's array only when
            // it is non-null with exactly one entry and Tables and Views are not both fetch-all
            // types. Otherwise it is null. Example: {"TABLE","VIEW"} with no fetch-all types gives
            // null, so all types are read and then narrowed. {"TABLE"} stays the same array, so no
            // narrowing follows.
            string[] typeFilter = tableTypes != null && (!HasObjectType("Tables") || !HasObjectType("Views")) ? (tableTypes.Length == 1 ? tableTypes : null) : null;
            ICacheStore store = this.cache;
            TableInfo[] result = null;
            object insertLock = null;
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.hQ(catalog, schema, table, typeFilter);
                } catch (CacheException) {
                    insertLock = store.hC("TABLE", catalog, schema, table);
                    result = this.LoadTables(catalog, schema, table, typeFilter);
                }

                if (result != null) {
                    // typeFilter[0] is safe because a non-null typeFilter is always a one-element
                    // array.
                    this.context.t(MessageFormatter.m("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, typeFilter == null ? "<NULL>" : typeFilter[0], result.Length }), 2, "META", "Schema");
                    // Reference comparison. Narrowing is needed only when the filter was dropped
                    // to null, which means the cached set may hold types the caller did not ask
                    // for.
                    if (typeFilter != tableTypes) {
                        result = FilterByTableTypes(result, tableTypes);
                    }

                    return result;
                }
            }

            object keyLock = store.hJ("TABLE", catalog, schema, table);
            lock (keyLock) {
                try {
                    result = store.hQ(catalog, schema, table, typeFilter);
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, typeFilter == null ? "<NULL>" : typeFilter[0], result.Length }), 2, "META", "Schema");
                if (typeFilter != tableTypes) {
                    result = FilterByTableTypes(result, tableTypes);
                }

                return result;
            }

            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                bool notCached = false;

                try {
                    result = store.hQ(catalog, schema, table, typeFilter);
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, typeFilter == null ? "<NULL>" : typeFilter[0], result.Length }), 2, "META", "Schema");
                    if (typeFilter != tableTypes) {
                        result = FilterByTableTypes(result, tableTypes);
                    }

                    return result;
                }

                // By default the table name is left out of the live query, so a whole
                // catalog/schema is fetched and stored under a null table key. The name is kept
                // only when the TableNameFilter option or a TableFilterPattern is set.
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = null;
                bool filterByTable = ConnectorSetup.Options.m(RAW.TableNameFilter, false);
                bool hasTablePattern = ConnectorSetup.Options.T(RAW.TableFilterPattern) != null;
                if (filterByTable || hasTablePattern) {
                    liveTable = table;
                }

                // When ShouldFetchAll agrees, every object of the requested kind is fetched and
                // stored under null catalog, schema and table keys.
                if (ShouldFetchAll(tableTypes)) {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }

                result = source.N(liveCatalog, liveSchema, liveTable, typeFilter);
                if (insertLock == null) {
                    insertLock = store.hC("TABLE", catalog, schema, table);
                }

                // Unlike the other kinds, the LiveServer log line is written inside the insert
                // lock. The store.a call and the insert use the widened live keys rather than the
                // caller's, with level names SCHEMA then TABLE.
                lock (insertLock) {
                    this.context.t(MessageFormatter.m("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, typeFilter == null ? "<NULL>" : typeFilter[0], result == null ? 0 : result.Length }), 2, "META", "Schema");
                    if (notCached) {
                        store.a(liveCatalog, liveSchema, liveTable, "SCHEMA", "TABLE");
                    }

                    store.J(liveCatalog, liveSchema, liveTable, typeFilter, result);
                    this.context.t(MessageFormatter.m("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[] { table == null ? "<NULL>" : table, typeFilter == null ? "<NULL>" : typeFilter[0], result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
            }

            // The null check is needed because FilterByTableTypes reads tables.Length. A live
            // result of null is therefore returned unfiltered.
            if (typeFilter != tableTypes && result != null) {
                result = FilterByTableTypes(result, tableTypes);
            }

            return result;
        }

        /// <summary>
        /// Column lookup for a table. When Columns is a fetch-all object type, every column is
        /// fetched and cached under null keys, and the caller's table is then read back from the
        /// store.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            if (flags.L == false) {
                return source.y(catalog, schema, table);
            }

            ICacheStore store = this.cache;
            ColumnInfo[] result = null;
            object insertLock = null;
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.Qe(catalog, schema, table);
                } catch (CacheException) {
                    insertLock = store.hC("COLUMNS", catalog, schema, table);
                    result = LoadColumns(catalog, schema, table);
                    // LoadColumns may have stored the full fetch-all set, so the requested table's
                    // columns are read back from the store instead of using that wider result
                    // directly.
                    if (HasObjectType("Columns")) {
                        result = store.Qe(catalog, schema, table);
                    }
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }

            object keyLock = store.hJ("COLUMNS", catalog, schema, table);
            // Evaluated before the locks and used both to widen the live fetch and to decide on
            // the final read-back.
            bool fetchAll = HasObjectType("Columns");
            lock (keyLock) {
                try {
                    result = store.Qe(catalog, schema, table);
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                return result;
            }

            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                bool notCached = false;

                try {
                    result = store.Qe(catalog, schema, table);
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }

                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = table;
                if (fetchAll) {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }

                result = source.y(liveCatalog, liveSchema, liveTable);
                this.context.t(MessageFormatter.m("Retrieved column schema from LiveServer: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result == null ? 0 : result.Length }), 2, "META", "Schema");

                if (insertLock == null) {
                    insertLock = store.hC("COLUMNS", catalog, schema, table);
                }

                // Level names TABLE then COLUMNS go to store.a. The insert is keyed by the live
                // keys, which are all null in fetch-all mode.
                lock (insertLock) {
                    if (notCached) {
                        store.a(liveCatalog, liveSchema, liveTable, "TABLE", "COLUMNS");
                    }

                    store.hp(liveCatalog, liveSchema, liveTable, result);
                    this.context.t(MessageFormatter.m("Inserted column schema into MetaCache: [{0}] Success: {1} results", new object[] { liveCatalog == null ? "<NULL>" : liveCatalog, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
            }

            // Narrows a fetch-all result to the requested table by reading the store again. This
            // read is not wrapped in a try, so a CacheException from it reaches the caller.
            if (fetchAll) {
                result = store.Qe(catalog, schema, table);
            }

            return result;
        }

        /// <summary>
        /// Index lookup for a table, following the staged pattern with INDEXES as the key kind. The
        /// live fetch and insert always use the caller's own catalog, schema and table.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            if (flags.y == false) {
                return source.hS(catalog, schema, table);
            }

            ICacheStore store = this.cache;
            IndexInfo[] result = null;
            object insertLock = null;
            // On CacheException the insert lock is keyed by table, and LoadIndexes does the live
            // fetch itself.
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.QI(catalog, schema, table);
                } catch (CacheException) {
                    insertLock = store.hC("INDEXES", catalog, schema, table);
                    result = LoadIndexes(catalog, schema, table);
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }

            object keyLock = store.hJ("INDEXES", catalog, schema, table);
            lock (keyLock) {
                try {
                    result = store.QI(catalog, schema, table);
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                return result;
            }

            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                bool notCached = false;

                try {
                    result = store.QI(catalog, schema, table);
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result.Length }), 2, "META", "Schema");
                    return result;
                }

                result = source.hS(catalog, schema, table);
                this.context.t(MessageFormatter.m("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result == null ? 0 : result.Length }), 2, "META", "Schema");

                if (insertLock == null) {
                    insertLock = store.hC("INDEXES", catalog, schema, table);
                }

                // Level names TABLE then INDEXES are passed to store.a before the indexes are
                // stored under the caller's keys.
                lock (insertLock) {
                    if (notCached) {
                        store.a(catalog, schema, table, "TABLE", "INDEXES");
                    }

                    store.hX(catalog, schema, table, result);
                    this.context.t(MessageFormatter.m("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", new object[] { table == null ? "<NULL>" : table, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
            }

            return result;
        }

        /// <summary>
        /// Procedure lookup, following the staged pattern with PROCEDURE as the key kind and the
        /// procedure name as the last key part.
        /// </summary>
        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
            if (flags.n == false) {
                return source.hh(catalog, schema, procedure);
            }

            ICacheStore store = this.cache;
            ProcedureInfo[] result = null;
            object insertLock = null;
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.Qr(catalog, schema, procedure);
                } catch (CacheException) {
                    insertLock = store.hC("PROCEDURE", catalog, schema, procedure);
                    result = LoadProcedures(catalog, schema, procedure);
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }

            object keyLock = store.hJ("PROCEDURE", catalog, schema, procedure);
            lock (keyLock) {
                try {
                    result = store.Qr(catalog, schema, procedure);
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                return result;
            }

            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                bool notCached = false;

                try {
                    result = store.Qr(catalog, schema, procedure);
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }

                result = source.hh(catalog, schema, procedure);
                this.context.t(MessageFormatter.m("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 2, "META", "Schema");

                if (insertLock == null) {
                    insertLock = store.hC("PROCEDURE", catalog, schema, procedure);
                }

                // Level names SCHEMA then PROCEDURE go to store.a. Results are stored under the
                // caller's keys with no widening.
                lock (insertLock) {
                    if (notCached) {
                        store.a(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                    }

                    store.hG(catalog, schema, procedure, result);
                    this.context.t(MessageFormatter.m("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 2, "META", "Schema");
                }
            }

            return result;
        }

        /// <summary>
        /// Parameter lookup for one procedure, following the same staged pattern with PARAMETERS as
        /// the key kind.
        /// </summary>
        public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            if (flags.M == false) {
                return source.hQ(catalog, schema, procedure);
            }

            object insertLock = null;
            ICacheStore store = this.cache;
            ProcedureParameterInfo[] result = null;
            if (HasFeature(store, CacheFeature.E)) {
                try {
                    result = store.Qo(catalog, schema, procedure);
                } catch (CacheException) {
                    insertLock = store.hC("PARAMETERS", catalog, schema, procedure);
                    result = LoadProcedureParameters(catalog, schema, procedure);
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }
            }

            object keyLock = store.hJ("PARAMETERS", catalog, schema, procedure);
            lock (keyLock) {
                try {
                    result = store.Qo(catalog, schema, procedure);
                } catch (CacheException) {
                }
            }

            if (result != null) {
                this.context.t(MessageFormatter.m("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                return result;
            }

            object rootLock = store.hJ("ROOT", null, null, null);
            lock (rootLock) {
                bool notCached = false;

                try {
                    result = store.Qo(catalog, schema, procedure);
                } catch (CacheException) {
                    notCached = true;
                }

                if (result != null) {
                    this.context.t(MessageFormatter.m("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result.Length }), 2, "META", "Schema");
                    return result;
                }

                result = source.hQ(catalog, schema, procedure);
                this.context.t(MessageFormatter.m("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 2, "META", "Schema");

                if (insertLock == null) {
                    insertLock = store.hC("PARAMETERS", catalog, schema, procedure);
                }

                // Level names PROCEDURE then PARAMETERS go to store.a before the parameters are
                // stored.
                lock (insertLock) {
                    if (notCached) {
                        store.a(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                    }

                    store.hN(catalog, schema, procedure, result);
                    this.context.t(MessageFormatter.m("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", new object[] { procedure == null ? "<NULL>" : procedure, result == null ? 0 : result.Length }), 1, "META", "Schema");
                }
            }

            return result;
        }

        /// <summary>
        /// Must run before any Get call whose kind is cached, because those paths use the store
        /// without a null check.
        /// </summary>
        public override void Initialize() {
            if (source == null) {
                throw new ConnectorException("MetadataCacheContext", "There is no source DataContext!");
            }

            try {
                // The cast throws if the context returns another type. That exception, like any
                // failure from creating or preparing the store, is caught below.
                this.dataService = (IDataContextService) this.context.db(typeof (IDataContextService));
                this.cache = new CacheFactory().g(this.context);
                this.cache.UQ();
            } catch (Exception ex) {
                DiagnosticLogger logger = this.context.Gp();
                if (logger != null) {
                    logger.QC(1, "MetadataCacheContext", ConnectionStringUtil.PY(ex));
                }

                throw new Exception(ConnectionStringUtil.PY(ex), ex);
            }
        }

        /// <summary>
        /// Does nothing when Initialize never assigned the store.
        /// </summary>
        public override void Shutdown() {
            if (this.cache != null) {
                this.cache.Ud();
            }
        }

        /// <summary>
        /// Maps connection settings to cache switches. r and W share the schema setting, and u and
        /// E share the table setting. Columns, procedures, parameters and indexes each have their
        /// own setting.
        /// </summary>
        public static MetadataCacheFlags BuildCacheFlags(ConnectionContext connection) {
            MetadataCacheFlags result = new MetadataCacheFlags();
            result.r = result.W = IsCacheEnabled(CacheKind.Schema, connection);
            result.u = result.E = IsCacheEnabled(CacheKind.Table, connection);
            result.L = IsCacheEnabled(CacheKind.Column, connection);
            result.n = IsCacheEnabled(CacheKind.Procedure, connection);
            result.M = IsCacheEnabled(CacheKind.ProcedureParameter, connection);
            result.y = IsCacheEnabled(CacheKind.Index, connection);
            return result;
        }

        /// <summary>
        /// Returns null before Initialize has run.
        /// </summary>
        internal ICacheStore GetCache() {
            return this.cache;
        }

        /// <summary>
        /// Reports whether the named object type appears in the FetchAllObjectTypes setting. A
        /// missing or empty list yields false, so with no setting nothing is fetched in bulk.
        /// </summary>
        protected internal bool HasObjectType(string objectType) {
            string[] objectTypes = (string[]) this.context.de(RAW.FetchAllObjectTypes);
            return objectTypes != null && objectTypes.Length > 0 ? ConnectionStringUtil.jo(objectTypes, objectType) > -1 : false;
        }

        /// <summary>
        /// Classifies a table type as T or V. With the data service, any type in its table-type
        /// list is T. Without it, only a value matching TABLE is T, so an unknown type such as
        /// SYSTEM TABLE counts as V in that case.
        /// </summary>
        protected internal string GetTableTypeCode(string tableType) {
            if (dataService != null) {
                string[] tableTypes = dataService.Co();
                return ConnectionStringUtil.jo(tableTypes, tableType) > -1 ? "T" : "V";
            } else {
                return ConnectionStringUtil.jA("TABLE", tableType) ? "T" : "V";
            }
        }

        /// <summary>
        /// The singular setting is checked before the plural one. When neither passes the cI test,
        /// or evaluating either throws, the RAW connection option decides, and that option defaults
        /// to true.
        /// </summary>
        private static bool IsCacheEnabled(CacheKind kind, ConnectionContext connection) {
            switch (kind) {
                // Catalog shares this branch with Schema, although BuildCacheFlags only passes
                // Schema.
                case CacheKind.Catalog : case CacheKind.Schema : {
                    string singleValue = connection.dv("cachemetadataschema");
                    string pluralValue = connection.dv("cachemetadataschemas");
                    bool fallback = connection.QG(RAW.CacheMetadataSchemas, true);

                    try {
                        if (ConnectionStringUtil.cI(singleValue) == false) return ConnectionStringUtil.jx(singleValue, fallback);
                        if (ConnectionStringUtil.cI(pluralValue) == false) return ConnectionStringUtil.jx(pluralValue, fallback);
                        return fallback;
                    } catch (Exception) {
                        return fallback;
                    }
                }

                case CacheKind.Table : {
                    string singleValue = connection.dv("cachemetadatatable");
                    string pluralValue = connection.dv("cachemetadatatables");
                    bool fallback = connection.QG(RAW.CacheMetadataTables, true);

                    try {
                        if (ConnectionStringUtil.cI(singleValue) == false) return ConnectionStringUtil.jx(singleValue, fallback);
                        if (ConnectionStringUtil.cI(pluralValue) == false) return ConnectionStringUtil.jx(pluralValue, fallback);
                        return fallback;
                    } catch (Exception) {
                        return fallback;
                    }
                }

                // Column, procedure and parameter caching read a single setting through QS, with
                // the RAW option (default true) as its fallback.
                case CacheKind.Column : {
                    return connection.QS("cachemetadatatablecolumns", connection.QG(RAW.CacheMetadataColumns, true));
                }

                case CacheKind.Procedure : {
                    return connection.QS("cachemetadataprocedures", connection.QG(RAW.CacheMetadataProcedures, true));
                }

                case CacheKind.ProcedureParameter : {
                    return connection.QS("cachemetadataprocedureparameters", connection.QG(RAW.CacheMetadataProcedureParameters, true));
                }

                case CacheKind.Index : {
                    string singleValue = connection.dv("cachemetadataindex");
                    string pluralValue = connection.dv("cachemetadataindexes");
                    bool fallback = connection.QG(RAW.CacheMetadataIndexes, true);

                    try {
                        if (ConnectionStringUtil.cI(singleValue) == false) return ConnectionStringUtil.jx(singleValue, fallback);
                        if (ConnectionStringUtil.cI(pluralValue) == false) return ConnectionStringUtil.jx(pluralValue, fallback);
                        return fallback;
                    } catch (Exception) {
                        return fallback;
                    }
                }

                // Any kind not listed here is never cached.
                default : {
                    return false;
                }
            }
        }

        /// <summary>
        /// Bit test against the store's feature mask. Example: a mask of 6 (binary 110) tested with
        /// a feature of 4 gives 4, which is non-zero, so the result is true.
        /// </summary>
        private static bool HasFeature(ICacheStore store, long feature) {
            return (store.UG() & feature) == 0 ? false : true;
        }

        /// <summary>
        /// Fallback after a store read threw. It tries the store once more under the key lock and
        /// returns a cached non-null value. If that read returns null, it returns null so the
        /// caller continues to its locked stages.
        /// </summary>
        private CatalogInfo[] LoadCatalog() {
            ICacheStore store = this.cache;
            try {
                object keyLock = store.hJ("CATALOG", null, null, null);
                lock (keyLock) {
                    CatalogInfo[] cached = store.XZ();
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                object rootLock = store.hJ("ROOT", null, null, null);
                lock (rootLock) {
                    CatalogInfo[] result = source.he();
                    object insertLock = store.hC("CATALOG", null, null, null);

                    lock (insertLock) {
                        store.a(null, null, null, "ROOT", "CATALOG");
                        store.NI(result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Same fallback as LoadCatalog for one catalog's schemas. The insert-lock object here is
        /// requested without the catalog key.
        /// </summary>
        private SchemaInfo[] LoadSchema(string catalog) {
            ICacheStore store = this.cache;
            try {
                object keyLock = store.hJ("SCHEMA", catalog, null, null);
                lock (keyLock) {
                    SchemaInfo[] cached = store.No(catalog);
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                object rootLock = store.hJ("ROOT", null, null, null);
                lock (rootLock) {
                    SchemaInfo[] result = source.hb(catalog);
                    object insertLock = store.hC("SCHEMA", null, null, null);

                    lock (insertLock) {
                        store.a(catalog, null, null, "CATALOG", "SCHEMA");
                        store.dN(catalog, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Fallback for columns. On a second CacheException, the fetch-all setting clears all three
        /// keys before the live fetch and insert, so the returned array may cover every table.
        /// GetColumns reads the requested table back for that reason.
        /// </summary>
        private ColumnInfo[] LoadColumns(string catalog, string schema, string table) {
            ICacheStore store = this.cache;
            try {
                object keyLock = store.hJ("COLUMNS", catalog, schema, table);
                lock (keyLock) {
                    ColumnInfo[] cached = store.Qe(catalog, schema, table);
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                bool fetchAll = HasObjectType("Columns");
                if (fetchAll) {
                    catalog = null;
                    schema = null;
                    table = null;
                }

                object rootLock = store.hJ("ROOT", null, null, null);
                lock (rootLock) {
                    ColumnInfo[] result = source.y(catalog, schema, table);
                    // The insert-lock object is requested under the TABLE kind with null keys, not
                    // under COLUMNS.
                    object insertLock = store.hC("TABLE", null, null, null);

                    lock (insertLock) {
                        store.a(catalog, schema, table, "TABLE", "COLUMNS");
                        store.hp(catalog, schema, table, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Fallback for indexes. It fetches and stores under the caller's keys and takes the
        /// insert-lock object of the TABLE kind with null keys.
        /// </summary>
        private IndexInfo[] LoadIndexes(string catalog, string schema, string table) {
            ICacheStore store = this.cache;
            try {
                object keyLock = store.hJ("INDEXES", catalog, schema, table);
                lock (keyLock) {
                    IndexInfo[] cached = store.QI(catalog, schema, table);
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                object rootLock = store.hJ("ROOT", null, null, null);
                lock (rootLock) {
                    IndexInfo[] result = source.hS(catalog, schema, table);
                    object insertLock = store.hC("TABLE", null, null, null);

                    lock (insertLock) {
                        store.a(catalog, schema, table, "TABLE", "INDEXES");
                        store.hX(catalog, schema, table, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Fallback for tables, applying the same key widening as GetTables: the table name is kept
        /// only with a table-name filter or pattern, and all keys are cleared when ShouldFetchAll
        /// agrees.
        /// </summary>
        private TableInfo[] LoadTables(string catalog, string schema, string table, string[] tableTypes) {
            ICacheStore store = this.cache;
            try {
                object keyLock = store.hJ("TABLE", catalog, schema, table);
                lock (keyLock) {
                    TableInfo[] cached = store.hQ(catalog, schema, table, tableTypes);
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                string liveCatalog = catalog;
                string liveSchema = schema;
                string liveTable = null;
                bool filterByTable = ConnectorSetup.Options.m(RAW.TableNameFilter, false);
                bool hasTablePattern = ConnectorSetup.Options.T(RAW.TableFilterPattern) != null;
                if (filterByTable || hasTablePattern) {
                    liveTable = table;
                }

                if (ShouldFetchAll(tableTypes)) {
                    liveCatalog = null;
                    liveSchema = null;
                    liveTable = null;
                }

                TableInfo[] result;
                object rootLock = store.hJ("ROOT", null, null, null);
                // Here the live fetch itself runs inside the insert lock, nested in the ROOT lock,
                // so the fetch and the store.a and insert steps happen under both locks.
                lock (rootLock) {
                    object insertLock = store.hC("TABLE", null, null, null);

                    lock (insertLock) {
                        result = source.N(liveCatalog, liveSchema, liveTable, tableTypes);
                        store.a(liveCatalog, liveSchema, liveTable, "SCHEMA", "TABLE");
                        store.J(liveCatalog, liveSchema, liveTable, tableTypes, result);
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Fallback for procedures. It fetches under the ROOT lock and stores under the caller's
        /// keys with a procedure-kind insert lock that has null keys.
        /// </summary>
        private ProcedureInfo[] LoadProcedures(string catalog, string schema, string procedure) {
            ICacheStore store = this.cache;
            try {
                object keyLock = store.hJ("PROCEDURE", catalog, schema, procedure);
                lock (keyLock) {
                    ProcedureInfo[] cached = store.Qr(catalog, schema, procedure);
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                ProcedureInfo[] result;
                object rootLock = store.hJ("ROOT", null, null, null);
                lock (rootLock) {
                    result = source.hh(catalog, schema, procedure);
                    object insertLock = store.hC("PROCEDURE", null, null, null);

                    lock (insertLock) {
                        store.a(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
                        store.hG(catalog, schema, procedure, result);
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Fallback for procedure parameters. Unlike most helpers, it keys the insert lock by the
        /// caller's catalog, schema and procedure.
        /// </summary>
        private ProcedureParameterInfo[] LoadProcedureParameters(string catalog, string schema, string procedure) {
            ICacheStore store = this.cache;

            try {
                object keyLock = store.hJ("PARAMETERS", catalog, schema, procedure);
                lock (keyLock) {
                    ProcedureParameterInfo[] cached = store.Qo(catalog, schema, procedure);
                    if (cached != null) {
                        return cached;
                    }
                }
            } catch (CacheException) {
                ProcedureParameterInfo[] result;
                object rootLock = store.hJ("ROOT", null, null, null);
                lock (rootLock) {
                    result = source.hQ(catalog, schema, procedure);
                    object insertLock = store.hC("PARAMETERS", catalog, schema, procedure);

                    lock (insertLock) {
                        store.a(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
                        store.hN(catalog, schema, procedure, result);
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Keeps the entries whose m() value passes the jD test against the requested types, in
        /// original order. The tables array must not be null.
        /// </summary>
        private TableInfo[] FilterByTableTypes(TableInfo[] tables, string[] tableTypes) {
            ResultCollector collector = new ResultCollector();

            for (int index = 0; index < tables.Length; index++) {
                TableInfo tableInfo = tables[index];
                if (ConnectionStringUtil.jD(tableTypes, tableInfo.m()) == true) collector.k(tableInfo);
            }

            TableInfo[] filtered = collector.Y();
            return filtered;
        }

        /// <summary>
        /// Decides whether a table lookup should ignore its keys and fetch everything. It returns
        /// true when both Tables and Views are fetch-all types. With only one of them, it returns
        /// true when the type list is null or empty or every entry maps to that one's code. It
        /// returns false when neither is set.
        /// </summary>
        private bool ShouldFetchAll(string[] tableTypes) {
            bool allTables = HasObjectType("Tables");
            bool allViews = HasObjectType("Views");

            if (allTables == true && allViews == true) {
                return true;
            } else if (allTables == true) {
                // Example: with only Tables set and no data service, {"TABLE"} gives true, but
                // {"TABLE","VIEW"} gives false because VIEW maps to V.
                if (tableTypes == null) return true;
                for (int index = 0; index < tableTypes.Length; index++) {
                    if (ConnectionStringUtil.jA("T", GetTableTypeCode(tableTypes[index])) == false) return false;
                }

                return true;
            } else if (allViews == true) {
                if (tableTypes == null) return true;
                for (int index = 0; index < tableTypes.Length; index++) {
                    if (ConnectionStringUtil.jA("V", GetTableTypeCode(tableTypes[index])) == false) return false;
                }

                return true;
            } else {
                return false;
            }
        }
    }
}
