/*
 * Caches database metadata obtained through an EvdeFen.Sql.IDataConnection. Column, index and
 * stored-procedure parameter arrays go in flat maps keyed by uppercased name; catalog, schema,
 * table and procedure listings go in a tree of Uz, Js and JA nodes. Each flat entry is a Um
 * stamped when stored, and each getter takes a maxAge and returns null for a missing or stale
 * entry. Tree writers resolve a null catalog or schema from each row or from the connection and
 * create nodes on demand. Tree readers return null once a node on the path is missing, stale, or
 * fails its check against 3. Locks on the tree, a catalog node and a schema node are taken one at
 * a time, never nested.
 */
#pragma warning disable 1591
namespace mivavik170S {
    using System;
    
    
    /// <summary>
    /// Pairs a cached value with the time it was stored, so a reader can refuse it once it is older
    /// than a given maxAge.
    /// </summary>
    internal sealed class Um {
        
        /// <summary>
        /// Time of storing as returned by AWq.h; S measures the entry's age from this value.
        /// </summary>
        public long t;
        
        /// <summary>
        /// The cached array, held as object and cast back to its element type by the getter that
        /// owns the map it sits in.
        /// </summary>
        public object H;
        
        /// <summary>
        /// Returns true when the entry is stale for maxAge; the getters and the sweep both use this
        /// one test, so they agree on what is stale.
        /// </summary>
        public bool S(int maxAge) {
            long age = AWq.h() - t;
            // maxAge is scaled by 1000 before it is compared with the difference of two AWq.h
            // values, and the test is strict. Example: with maxAge 30 the threshold is 30000, so
            // an entry aged exactly 30000 is still fresh and one aged 30001 is expired.
            bool expired = age > maxAge*1000;
            return expired;
        }
    }
    
    internal class UX {
        
        /// <summary>
        /// Supplies the current catalog and schema names used when a stored row reports none, and
        /// is also handed to the Uz tree at construction.
        /// </summary>
        private EvdeFen.Sql.IDataConnection connection;
        
        /// <summary>
        /// Column arrays keyed by the uppercased key given to M and V; of the three flat maps, only
        /// this one is swept by p.
        /// </summary>
        private AAz<string, Um> columnCache = new AAz<string, Um>();
        
        /// <summary>
        /// Parameter arrays written by n and read by j, keyed by uppercased name.
        /// </summary>
        private AAz<string, Um> parameterCache = new AAz<string, Um>();
        
        /// <summary>
        /// Index arrays written by h and read by Y, keyed by uppercased name.
        /// </summary>
        private AAz<string, Um> indexCache = new AAz<string, Um>();
        
        /// <summary>
        /// Root of the catalog tree. It is also the lock object for every tree-level write (G and
        /// h) and for the reads that walk all catalogs.
        /// </summary>
        private Uz tree = null;
        
        /// <summary>
        /// The tree is built from the same connection kept here, so the flat maps and the tree both
        /// follow one connection.
        /// </summary>
        public UX(EvdeFen.Sql.IDataConnection connection) {
            this.connection = connection;
            tree = new Uz(this.connection);
        }
        
        /// <summary>
        /// Walks every key of the map and deletes each entry that S reports stale for maxAge; fresh
        /// entries are left untouched.
        /// </summary>
        private void ExpireEntries(AAz<string,Um> cache, int maxAge) {
            AEO keys = cache.K();
            while (keys.OP()) {
                string key = ((string)(keys.Oe()));
                Um entry = cache.a(key);
                // The entry is read back by key and tested with the same S the getters use.
                if (entry.S(maxAge)) {
                    cache.h(key);
                }
            }
        }
        
        /// <summary>
        /// Prunes the tree only when its own n(maxAge) check returns true. Both calls run under the
        /// tree lock, the same lock the writers here take for G and h.
        /// </summary>
        private void ExpireCatalogs(Uz catalogTree, int maxAge) {
            lock (catalogTree) {
                if (catalogTree.n(maxAge)) {
                    catalogTree.L(maxAge);
                }
            }
        }
        
        /// <summary>
        /// Returns the column array cached under key, or null when there is no entry or the entry
        /// is older than maxAge.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] M(string key, int maxAge) {
            // The key is uppercased with the current culture here and in V, so lookups ignore
            // case: columns stored under "Orders" are found with "ORDERS" or "orders". A null key
            // throws NullReferenceException from ToUpper.
            Um entry = columnCache.a(key.ToUpper());
            if (((entry != null) 
                        && (entry.S(maxAge) == false))) {
                // A stale entry is not removed here; in this class, entries leave a map only
                // through the sweep in ExpireEntries.
                return ((EvdeFen.Sql.ColumnInfo[])(entry.H));
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Stores a column array under the uppercased key, stamped with the current time.
        /// </summary>
        public void V(string key, EvdeFen.Sql.ColumnInfo[] columns) {
            Um entry = new Um();
            entry.H = columns;
            // The timestamp is taken when the value is stored, so maxAge counts from this call and
            // not from when the data was read from the database.
            entry.t = AWq.h();
            columnCache.j(key.ToUpper(), entry);
        }
        
        /// <summary>
        /// Returns the index array under key with the same null-on-missing-or-stale rule as M; p
        /// never sweeps this map, so stale entries are refused here but stay stored.
        /// </summary>
        public EvdeFen.Sql.IndexInfo[] Y(string key, int maxAge) {
            Um entry = indexCache.a(key.ToUpper());
            if (((entry != null) 
                        && (entry.S(maxAge) == false))) {
                return ((EvdeFen.Sql.IndexInfo[])(entry.H));
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Stores an index array under the uppercased key with the current time, to be read back by
        /// Y.
        /// </summary>
        public void h(string key, EvdeFen.Sql.IndexInfo[] indexes) {
            Um entry = new Um();
            entry.H = indexes;
            entry.t = AWq.h();
            indexCache.j(key.ToUpper(), entry);
        }
        
        /// <summary>
        /// Returns the procedure parameter array under key, or null when there is none or it is
        /// older than maxAge.
        /// </summary>
        public EvdeFen.Sql.SpParameterInfo[] j(string key, int maxAge) {
            Um entry = parameterCache.a(key.ToUpper());
            if (((entry != null) 
                        && (entry.S(maxAge) == false))) {
                return ((EvdeFen.Sql.SpParameterInfo[])(entry.H));
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Stores a parameter array under the uppercased key with the current time; like
        /// indexCache, this map is only checked for age on read.
        /// </summary>
        public void n(string key, EvdeFen.Sql.SpParameterInfo[] parameters) {
            Um entry = new Um();
            entry.H = parameters;
            entry.t = AWq.h();
            parameterCache.j(key.ToUpper(), entry);
        }
        
        /// <summary>
        /// Hands the whole catalog-name list to the tree under its lock; i reads it back through
        /// o(maxAge) under the same lock, and a uses o the same way before walking schemas.
        /// </summary>
        public void h(string[] catalogNames) {
            lock (tree) {
                tree.V(catalogNames);
            }
        }
        
        /// <summary>
        /// Returns whatever tree.o yields for this maxAge; the array reference is taken inside the
        /// lock but returned after the lock is released.
        /// </summary>
        public string[] i(int maxAge) {
            string[] names;
            lock (tree) {
                names = tree.o(maxAge);
            }
            return names;
        }
        
        /// <summary>
        /// Stores a schema listing. With a null catalog, the rows may span catalogs, so each row is
        /// filed under its own catalog and only its schema name is recorded. With a named catalog,
        /// the whole array goes to that node's t in one call.
        /// </summary>
        public void L(string catalog, EvdeFen.Sql.SchemaInfo[] schemas) {
            int i;
            EvdeFen.Sql.SchemaInfo schema;
            string catalogName;
            Js catalogNode;
            string schemaName;
            // G runs once with the null catalog under the tree lock before any rows are filed.
            if ((catalog == null)) {
                lock (tree) {
                    tree.G(catalog);
                }
                for (i = 0; (i < schemas.Length); i = (i + 1)) {
                    schema = schemas[i];
                    // A row without a catalog name falls back to the connection's current catalog.
                    catalogName = schema.GetCatalogName();
                    if ((catalogName == null)) {
                        catalogName = connection.GetCatalogName();
                    }
                    // The lookup runs outside the tree lock, and a catalog node is created with h,
                    // under the lock, only when K returns null.
                    catalogNode = tree.K(catalogName);
                    if ((catalogNode == null)) {
                        lock (tree) {
                            catalogNode = tree.h(catalogName);
                        }
                    }
                    lock (catalogNode) {
                        // For every row, j(null) runs before h records that row's schema name, and
                        // a missing schema name falls back to the connection's current schema.
                        catalogNode.j(null);
                        schemaName = schema.GetSchemaName();
                        if ((schemaName == null)) {
                            schemaName = connection.GetSchemaName();
                        }
                        catalogNode.h(schemaName);
                    }
                }
            }
            else {
                lock (tree) {
                    tree.G(catalog);
                }
                catalogNode = tree.K(catalog);
                // Only a newly created catalog node gets j(null), under the tree lock. An existing
                // node skips that call, and in both cases the whole schemas array is passed to t
                // under the node's own lock.
                if ((catalogNode == null)) {
                    lock (tree) {
                        catalogNode = tree.h(catalog);
                        catalogNode.j(null);
                    }
                }
                lock (catalogNode) {
                    catalogNode.t(schemas);
                }
            }
        }
        
        /// <summary>
        /// Returns cached schemas: those of every catalog listed by o(maxAge) when catalog is null,
        /// or those of the named catalog otherwise. A catalog without a schema list makes the whole
        /// result null.
        /// </summary>
        public EvdeFen.Sql.SchemaInfo[] a(string catalog, int maxAge) {
            AAE<EvdeFen.Sql.SchemaInfo> result = new AAE<EvdeFen.Sql.SchemaInfo>();
            string[] catalogNames;
            int i;
            Js catalogNode;
            AAE<EvdeFen.Sql.SchemaInfo> schemas;
            if ((catalog == null)) {
                lock (tree) {
                    // The all-catalog walk is tried only when t() returns 3. Otherwise result
                    // stays empty and the method returns null at the end.
                    if ((tree.t() == 3)) {
                        catalogNames = tree.o(maxAge);
                        if ((catalogNames == null)) {
                            return null;
                        }
                        for (i = 0; (i < catalogNames.Length); i = (i + 1)) {
                            catalogNode = tree.K(catalogNames[i]);
                            // Each catalog node comes from K with the name o just returned and is
                            // read under the tree lock only, not under its own lock as in the
                            // named-catalog path.
                            schemas = catalogNode.K(maxAge);
                            if ((schemas == null)) {
                                return null;
                            }
                            result.G(schemas);
                        }
                    }
                }
            }
            else {
                // The named-catalog path looks the node up without the tree lock and then locks
                // just that node while reading its schemas.
                catalogNode = tree.K(catalog);
                if ((catalogNode == null)) {
                    return null;
                }
                lock (catalogNode) {
                    schemas = catalogNode.K(maxAge);
                    if ((schemas == null)) {
                        return null;
                    }
                    result.G(schemas);
                }
            }
            // An empty combined result is reported as null. For example, two catalogs whose schema
            // lists are both empty give result.L() == 0 and return null, the same as a miss.
            return ((result.L() == 0) ? null : result.a());
        }
        
        /// <summary>
        /// Stores a table listing for the table argument. When catalog or schema is null, each
        /// TableInfo is filed alone, as a one-element array, under its own resolved names. When
        /// both are given, the whole tables array goes to one schema node.
        /// </summary>
        public void Q(string catalog, string schema, string table, EvdeFen.Sql.TableInfo[] tables) {
            string schemaName;
            string catalogName;
            int i;
            Js catalogNode;
            EvdeFen.Sql.TableInfo info;
            if (((catalog == null) 
                        || (schema == null))) {
                for (i = 0; (i < tables.Length); i = (i + 1)) {
                    info = tables[i];
                    // Each name is resolved from the explicit argument, then the row's own value,
                    // then the connection. Example: catalog "SALES", a null schema argument and a
                    // row whose GetSchemaName returns null file the row under SALES and the
                    // connection's current schema.
                    catalogName = ((catalog == null) ? info.GetCatalogName() : catalog);
                    schemaName = ((schema == null) ? info.GetSchemaName() : schema);
                    if ((catalogName == null)) {
                        catalogName = connection.GetCatalogName();
                    }
                    if ((schemaName == null)) {
                        schemaName = connection.GetSchemaName();
                    }
                    lock (tree) {
                        // G here, and catalogNode.j further down, receive the caller's original
                        // arguments, which may be null, while K, h and S use the resolved names.
                        tree.G(catalog);
                    }
                    catalogNode = tree.K(catalogName);
                    if ((catalogNode == null)) {
                        lock (tree) {
                            tree.G(catalog);
                            catalogNode = tree.h(catalogName);
                        }
                    }
                    // j(schema) runs on the catalog node whether or not the schema node already
                    // existed; only the creation through h is skipped when S finds the node.
                    JA schemaNode = catalogNode.S(schemaName);
                    if ((schemaNode == null)) {
                        lock (catalogNode) {
                            catalogNode.j(schema);
                            schemaNode = catalogNode.h(schemaName);
                        }
                    }
                    else {
                        lock (catalogNode) {
                            catalogNode.j(schema);
                        }
                    }
                    // Under the schema node's lock, b(table) runs before t for each row, the same
                    // two-step order the bulk branch below uses.
                    lock (schemaNode) {
                        schemaNode.b(table);
                        schemaNode.t(table, new EvdeFen.Sql.TableInfo[] { info });
                    }
                }
            }
            else {
                // With both names given, there is no fallback to the connection. Nodes are still
                // created on demand, but j(schema) on the catalog node runs only when the schema
                // node is new.
                catalogNode = tree.K(catalog);
                if ((catalogNode == null)) {
                    lock (tree) {
                        tree.G(catalog);
                        catalogNode = tree.h(catalog);
                    }
                }
                JA schemaNode = catalogNode.S(schema);
                if ((schemaNode == null)) {
                    lock (catalogNode) {
                        catalogNode.j(schema);
                        schemaNode = catalogNode.h(schema);
                    }
                }
                lock (schemaNode) {
                    schemaNode.b(table);
                    schemaNode.t(table, tables);
                }
            }
        }
        
        /// <summary>
        /// Reads tables back along the catalog and schema path. A null catalog walks every catalog
        /// from tree.D(), and a null schema walks every schema of each catalog. Freshness is
        /// checked with n(maxAge) on each node, and rows come from schemaNode.j(table, maxAge).
        /// </summary>
        public EvdeFen.Sql.TableInfo[] R(string catalog, string schema, string table, int maxAge) {
            // complete starts true and any failed check clears it; the rows gathered so far are
            // then dropped by the final return.
            bool complete = true;
            AAE<EvdeFen.Sql.TableInfo> result = new AAE<EvdeFen.Sql.TableInfo>();
            AAE<Js> catalogList;
            int i;
            Js catalogNode;
            AAE<JA> schemaList;
            int k;
            JA schemaNode;
            AAE<EvdeFen.Sql.TableInfo> found;
            if ((catalog == null)) {
                lock (tree) {
                    // The null-catalog lookup fails at once unless t() returns 3.
                    if ((tree.t() != 3)) {
                        complete = false;
                    }
                    else {
                        catalogList = tree.D();
                        for (i = 0; (i < catalogList.L()); i = (i + 1)) {
                            catalogNode = catalogList.mR(i);
                            // A stale catalog clears complete and ends the walk, so the method
                            // returns null.
                            if (catalogNode.n(maxAge)) {
                                complete = false;
                                break;
                            }
                            if ((schema == null)) {
                                // When all schemas are walked, the catalog must report K() == 3. A
                                // schema whose j(table, maxAge) yields null is skipped instead of
                                // failing the lookup, unlike the single-schema branch.
                                if ((catalogNode.K() != 3)) {
                                    complete = false;
                                    break;
                                }
                                schemaList = catalogNode.j();
                                for (k = 0; (k < schemaList.L()); k = (k + 1)) {
                                    schemaNode = schemaList.mR(k);
                                    if (schemaNode.n(maxAge)) {
                                        complete = false;
                                        break;
                                    }
                                    // A stale schema clears complete; the break leaves only this
                                    // inner loop, but the return is still null.
                                    found = schemaNode.j(table, maxAge);
                                    if ((found != null)) {
                                        result.G(found);
                                    }
                                }
                                // This test counts rows gathered from all catalogs visited so far.
                                // For example, if catalog A produced two rows and catalog B none,
                                // the lookup still succeeds; it fails only while nothing has been
                                // found yet.
                                if ((result.L() == 0)) {
                                    complete = false;
                                }
                            }
                            else {
                                // With a named schema, a missing or stale schema node, or a null j
                                // result, in any catalog fails the whole lookup.
                                schemaNode = catalogNode.S(schema);
                                if (((schemaNode == null) 
                                            || schemaNode.n(maxAge))) {
                                    complete = false;
                                    break;
                                }
                                found = schemaNode.j(table, maxAge);
                                if ((found == null)) {
                                    complete = false;
                                    break;
                                }
                                result.G(found);
                            }
                        }
                    }
                }
            }
            else {
                // For a named catalog, the node is found outside the tree lock; the remaining
                // checks run under the catalog node's lock and apply the same rules to that one
                // catalog.
                catalogNode = tree.K(catalog);
                if (((catalogNode == null) 
                            || catalogNode.n(maxAge))) {
                    complete = false;
                }
                else {
                    lock (catalogNode) {
                        if ((schema == null)) {
                            if ((catalogNode.K() != 3)) {
                                complete = false;
                            }
                            else {
                                schemaList = catalogNode.j();
                                for (i = 0; (i < schemaList.L()); i = (i + 1)) {
                                    schemaNode = schemaList.mR(i);
                                    if (schemaNode.n(maxAge)) {
                                        complete = false;
                                        break;
                                    }
                                    found = schemaNode.j(table, maxAge);
                                    if ((found != null)) {
                                        result.G(found);
                                    }
                                }
                                if ((result.L() == 0)) {
                                    complete = false;
                                }
                            }
                        }
                        else {
                            schemaNode = catalogNode.S(schema);
                            if (((schemaNode == null) 
                                        || schemaNode.n(maxAge))) {
                                complete = false;
                            }
                            else {
                                found = schemaNode.j(table, maxAge);
                                if ((found == null)) {
                                    complete = false;
                                }
                                else {
                                    result.G(found);
                                }
                            }
                        }
                    }
                }
            }
            // When complete stays true but nothing matched, for example a null catalog with t() ==
            // 3 and no catalogs in tree.D(), the method returns result.a() for an empty list
            // rather than null.
            return (complete ? result.a() : null);
        }
        
        /// <summary>
        /// Same name resolution and node creation as Q, but each schema node is updated with
        /// o(table) followed by b(table, rows); J walks the same path and reads through X.
        /// </summary>
        public void L(string catalog, string schema, string table, EvdeFen.Sql.TableInfo[] tables) {
            string schemaName;
            string catalogName;
            int i;
            Js catalogNode;
            EvdeFen.Sql.TableInfo info;
            if (((catalog == null) 
                        || (schema == null))) {
                for (i = 0; (i < tables.Length); i = (i + 1)) {
                    info = tables[i];
                    catalogName = ((catalog == null) ? info.GetCatalogName() : catalog);
                    schemaName = ((schema == null) ? info.GetSchemaName() : schema);
                    if ((catalogName == null)) {
                        catalogName = connection.GetCatalogName();
                    }
                    if ((schemaName == null)) {
                        schemaName = connection.GetSchemaName();
                    }
                    lock (tree) {
                        tree.G(catalog);
                    }
                    catalogNode = tree.K(catalogName);
                    if ((catalogNode == null)) {
                        lock (tree) {
                            tree.G(catalog);
                            catalogNode = tree.h(catalogName);
                        }
                    }
                    JA schemaNode = catalogNode.S(schemaName);
                    if ((schemaNode == null)) {
                        lock (catalogNode) {
                            catalogNode.j(schema);
                            schemaNode = catalogNode.h(schemaName);
                        }
                    }
                    else {
                        lock (catalogNode) {
                            catalogNode.j(schema);
                        }
                    }
                    lock (schemaNode) {
                        // o(table) runs before b for every row under the schema node's lock,
                        // matching the two-step order used by Q and by the bulk branch below.
                        schemaNode.o(table);
                        schemaNode.b(table, new EvdeFen.Sql.TableInfo[] { info });
                    }
                }
            }
            else {
                catalogNode = tree.K(catalog);
                if ((catalogNode == null)) {
                    lock (tree) {
                        tree.G(catalog);
                        catalogNode = tree.h(catalog);
                    }
                }
                JA schemaNode = catalogNode.S(schema);
                if ((schemaNode == null)) {
                    lock (catalogNode) {
                        catalogNode.j(schema);
                        schemaNode = catalogNode.h(schema);
                    }
                }
                lock (schemaNode) {
                    schemaNode.o(table);
                    schemaNode.b(table, tables);
                }
            }
        }
        
        /// <summary>
        /// Same walk, locking and failure rules as R, with rows taken from schemaNode.X(table,
        /// maxAge) instead of j.
        /// </summary>
        public EvdeFen.Sql.TableInfo[] J(string catalog, string schema, string table, int maxAge) {
            bool complete = true;
            AAE<EvdeFen.Sql.TableInfo> result = new AAE<EvdeFen.Sql.TableInfo>();
            AAE<Js> catalogList;
            int i;
            Js catalogNode;
            AAE<JA> schemaList;
            int k;
            JA schemaNode;
            AAE<EvdeFen.Sql.TableInfo> found;
            if ((catalog == null)) {
                lock (tree) {
                    if ((tree.t() != 3)) {
                        complete = false;
                    }
                    else {
                        catalogList = tree.D();
                        for (i = 0; (i < catalogList.L()); i = (i + 1)) {
                            catalogNode = catalogList.mR(i);
                            if (catalogNode.n(maxAge)) {
                                complete = false;
                                break;
                            }
                            if ((schema == null)) {
                                if ((catalogNode.K() != 3)) {
                                    complete = false;
                                    break;
                                }
                                schemaList = catalogNode.j();
                                for (k = 0; (k < schemaList.L()); k = (k + 1)) {
                                    schemaNode = schemaList.mR(k);
                                    if (schemaNode.n(maxAge)) {
                                        complete = false;
                                        break;
                                    }
                                    // When all schemas are walked, a null from X skips this
                                    // schema. The emptiness test below again counts rows across
                                    // every catalog visited.
                                    found = schemaNode.X(table, maxAge);
                                    if ((found != null)) {
                                        result.G(found);
                                    }
                                }
                                if ((result.L() == 0)) {
                                    complete = false;
                                }
                            }
                            else {
                                schemaNode = catalogNode.S(schema);
                                if (((schemaNode == null) 
                                            || schemaNode.n(maxAge))) {
                                    complete = false;
                                    break;
                                }
                                found = schemaNode.X(table, maxAge);
                                if ((found == null)) {
                                    complete = false;
                                    break;
                                }
                                result.G(found);
                            }
                        }
                    }
                }
            }
            else {
                catalogNode = tree.K(catalog);
                if (((catalogNode == null) 
                            || catalogNode.n(maxAge))) {
                    complete = false;
                }
                else {
                    lock (catalogNode) {
                        if ((schema == null)) {
                            if ((catalogNode.K() != 3)) {
                                complete = false;
                            }
                            else {
                                schemaList = catalogNode.j();
                                for (i = 0; (i < schemaList.L()); i = (i + 1)) {
                                    schemaNode = schemaList.mR(i);
                                    if (schemaNode.n(maxAge)) {
                                        complete = false;
                                        break;
                                    }
                                    found = schemaNode.X(table, maxAge);
                                    if ((found != null)) {
                                        result.G(found);
                                    }
                                }
                                if ((result.L() == 0)) {
                                    complete = false;
                                }
                            }
                        }
                        else {
                            schemaNode = catalogNode.S(schema);
                            if (((schemaNode == null) 
                                        || schemaNode.n(maxAge))) {
                                complete = false;
                            }
                            else {
                                found = schemaNode.X(table, maxAge);
                                if ((found == null)) {
                                    complete = false;
                                }
                                else {
                                    result.G(found);
                                }
                            }
                        }
                    }
                }
            }
            return (complete ? result.a() : null);
        }
        
        /// <summary>
        /// Stores procedure listings with the same catalog and schema resolution as Q. Each schema
        /// node receives S(procedure) and then n(procedure, rows): once per row when a name is
        /// null, or once with the whole array otherwise.
        /// </summary>
        public void a(string catalog, string schema, string procedure, EvdeFen.Sql.SpInfo[] procedures) {
            string schemaName;
            string catalogName;
            int i;
            Js catalogNode;
            EvdeFen.Sql.SpInfo info;
            if (((catalog == null) 
                        || (schema == null))) {
                for (i = 0; (i < procedures.Length); i = (i + 1)) {
                    info = procedures[i];
                    catalogName = ((catalog == null) ? info.GetCatalogName() : catalog);
                    schemaName = ((schema == null) ? info.GetSchemaName() : schema);
                    if ((catalogName == null)) {
                        catalogName = connection.GetCatalogName();
                    }
                    if ((schemaName == null)) {
                        schemaName = connection.GetSchemaName();
                    }
                    lock (tree) {
                        tree.G(catalog);
                    }
                    catalogNode = tree.K(catalogName);
                    if ((catalogNode == null)) {
                        lock (tree) {
                            tree.G(catalog);
                            catalogNode = tree.h(catalogName);
                        }
                    }
                    JA schemaNode = catalogNode.S(schemaName);
                    if ((schemaNode == null)) {
                        lock (catalogNode) {
                            catalogNode.j(schema);
                            schemaNode = catalogNode.h(schemaName);
                        }
                    }
                    else {
                        lock (catalogNode) {
                            catalogNode.j(schema);
                        }
                    }
                    lock (schemaNode) {
                        // S(procedure) runs before n under the schema node's lock, the same
                        // two-step order the table writers use.
                        schemaNode.S(procedure);
                        schemaNode.n(procedure, new EvdeFen.Sql.SpInfo[] { info });
                    }
                }
            }
            else {
                catalogNode = tree.K(catalog);
                if ((catalogNode == null)) {
                    lock (tree) {
                        tree.G(catalog);
                        catalogNode = tree.h(catalog);
                    }
                }
                JA schemaNode = catalogNode.S(schema);
                if ((schemaNode == null)) {
                    lock (catalogNode) {
                        catalogNode.j(schema);
                        schemaNode = catalogNode.h(schema);
                    }
                }
                lock (schemaNode) {
                    schemaNode.S(procedure);
                    schemaNode.n(procedure, procedures);
                }
            }
        }
        
        /// <summary>
        /// Reads procedures back with the rules of R, taking rows from schemaNode.V(procedure,
        /// maxAge); any missing or stale node on the path makes the result null.
        /// </summary>
        public EvdeFen.Sql.SpInfo[] n(string catalog, string schema, string procedure, int maxAge) {
            bool complete = true;
            AAE<EvdeFen.Sql.SpInfo> result = new AAE<EvdeFen.Sql.SpInfo>();
            AAE<Js> catalogList;
            int i;
            Js catalogNode;
            AAE<JA> schemaList;
            int k;
            JA schemaNode;
            AAE<EvdeFen.Sql.SpInfo> found;
            if ((catalog == null)) {
                lock (tree) {
                    if ((tree.t() != 3)) {
                        complete = false;
                    }
                    else {
                        catalogList = tree.D();
                        for (i = 0; (i < catalogList.L()); i = (i + 1)) {
                            catalogNode = catalogList.mR(i);
                            if (catalogNode.n(maxAge)) {
                                complete = false;
                                break;
                            }
                            if ((schema == null)) {
                                if ((catalogNode.K() != 3)) {
                                    complete = false;
                                    break;
                                }
                                schemaList = catalogNode.j();
                                for (k = 0; (k < schemaList.L()); k = (k + 1)) {
                                    schemaNode = schemaList.mR(k);
                                    if (schemaNode.n(maxAge)) {
                                        complete = false;
                                        break;
                                    }
                                    // A null from V skips this schema instead of failing, while a
                                    // stale schema node clears complete.
                                    found = schemaNode.V(procedure, maxAge);
                                    if ((found != null)) {
                                        result.G(found);
                                    }
                                }
                                if ((result.L() == 0)) {
                                    complete = false;
                                }
                            }
                            else {
                                schemaNode = catalogNode.S(schema);
                                if (((schemaNode == null) 
                                            || schemaNode.n(maxAge))) {
                                    complete = false;
                                    break;
                                }
                                found = schemaNode.V(procedure, maxAge);
                                if ((found == null)) {
                                    complete = false;
                                    break;
                                }
                                result.G(found);
                            }
                        }
                    }
                }
            }
            else {
                catalogNode = tree.K(catalog);
                if (((catalogNode == null) 
                            || catalogNode.n(maxAge))) {
                    complete = false;
                }
                else {
                    lock (catalogNode) {
                        if ((schema == null)) {
                            if ((catalogNode.K() != 3)) {
                                complete = false;
                            }
                            else {
                                schemaList = catalogNode.j();
                                for (i = 0; (i < schemaList.L()); i = (i + 1)) {
                                    schemaNode = schemaList.mR(i);
                                    if (schemaNode.n(maxAge)) {
                                        complete = false;
                                        break;
                                    }
                                    found = schemaNode.V(procedure, maxAge);
                                    if ((found != null)) {
                                        result.G(found);
                                    }
                                }
                                if ((result.L() == 0)) {
                                    complete = false;
                                }
                            }
                        }
                        else {
                            schemaNode = catalogNode.S(schema);
                            if (((schemaNode == null) 
                                        || schemaNode.n(maxAge))) {
                                complete = false;
                            }
                            else {
                                found = schemaNode.V(procedure, maxAge);
                                if ((found == null)) {
                                    complete = false;
                                }
                                else {
                                    result.G(found);
                                }
                            }
                        }
                    }
                }
            }
            return (complete ? result.a() : null);
        }
        
        /// <summary>
        /// Sweeps with one maxAge: columnCache through ExpireEntries and the tree through
        /// ExpireCatalogs. parameterCache and indexCache are not passed here, so their stale
        /// entries remain until refused on read by j and Y.
        /// </summary>
        public void p(int maxAge) {
            ExpireEntries(columnCache, maxAge);
            ExpireCatalogs(tree, maxAge);
        }
    }
}
#pragma warning restore 1591
