/*
 * Serves metadata lookups as one handler in a chain of dd objects. Catalogs, schemas, tables,
 * columns, procedures, procedure parameters and indexes are answered from a JSS cache when the
 * connection's settings enable caching for that kind; otherwise the request goes straight to the
 * next handler. Caches live in one static map keyed by an upper-cased string from the connection,
 * so every instance whose connection yields the same string shares one JSS. On a miss, the cache
 * is re-read under a per-entry lock from JSS.O before next is asked, and the result is written
 * back under the lock from JSS.A. All other calls are forwarded unchanged.
 */
using System;
using rxo220u;
namespace rxo220u
{
    internal class JJp : dd, tp
    {
        /// <summary>
        /// Lifetime handed to each JSS this instance creates. It comes from the schemacacheduration
        /// property, and is 3600 when that is unset or when parsing it throws Af.
        /// </summary>
        private int cacheDuration;
        /// <summary>
        /// The following handler in the chain. With no next handler, the cached lookups return
        /// empty arrays, Z, a and the statement calls return null, and the void calls do nothing.
        /// </summary>
        private dd next;
        /// <summary>
        /// Per-kind switches computed once in the constructor; property changes made later are not
        /// seen by this instance.
        /// </summary>
        private JJd cacheFlags;
        /// <summary>
        /// Key into the shared cache map, set in the constructor; GetCacheKey rebuilds it only
        /// while pO.YF reports it unset.
        /// </summary>
        protected internal string L;
        protected internal tB Y;
        /// <summary>
        /// Combined key of the last column seen by GroupByTable. It survives between calls, so the
        /// next batch of columns is first compared against the last table of the previous batch.
        /// </summary>
        private string lastKey;
        /// <summary>
        /// When true, every call that reaches next is traced to standard output; nothing in this
        /// class ever sets it.
        /// </summary>
        private static bool debug = false;
        /// <summary>
        /// One JSS per cache key, shared by all instances in the process; lookups that must be
        /// atomic lock on this map.
        /// </summary>
        private static clp<string, JSS> caches = new clp<string, JSS>();
        /// <summary>
        /// Y must be assigned before the flags, duration and key are read from it. An existing
        /// cache for the key is reused and gets b() under the map lock; no cache is created here, S
        /// does that on first use.
        /// </summary>
        public JJp(Xl connection, dd next)
        {
            this.next = next;
            this.Y = (tB)connection;
            this.cacheFlags = JJp.m(this.Y);
            this.cacheDuration = this.GetCacheDuration(3600);
            this.L = this.GetCacheKey();
            lock (JJp.caches)
            {
                if (JJp.caches.ContainsKey(this.L))
                {
                    JSS cache = JJp.caches.m(this.L);
                    cache.b();
                }
            }
        }
        /// <summary>
        /// Returns this connection's shared cache, creating it on first use. The unlocked read
        /// serves the common hit quickly. ContainsKey is repeated under the lock so that two
        /// threads missing together still create only one JSS, and the second thread receives the
        /// first thread's instance.
        /// </summary>
        internal JSS S()
        {
            string key = this.GetCacheKey();
            JSS cache = JJp.caches.m(key);
            if (cache != null)
            {
                return cache;
            }
            JSS result;
            lock (JJp.caches)
            {
                if (JJp.caches.ContainsKey(key))
                {
                    result = JJp.caches.m(key);
                }
                else
                {
                    // A new cache takes this instance's duration; later instances sharing the key
                    // reuse it whatever their own duration is.
                    cache = new JSS(this.Y, this.cacheDuration);
                    JJp.caches.HJ(key, cache);
                    result = cache;
                }
            }
            return result;
        }
        /// <summary>
        /// Decides from connection properties whether a kind is cached. For schemas, tables and
        /// indexes, a singular and a plural property name are accepted: a set singular value wins
        /// over the plural one, and an exception while parsing falls back to the default from WH.
        /// Columns, procedures and parameters read one property through Ws. Any kind not listed
        /// returns false.
        /// </summary>
        private static bool IsCacheEnabled(JSJ kind, tB connection)
        {
            switch (kind)
            {
            // Ye and FE share the schema setting, which is why the catalog and schema flags always
            // match.
            case JSJ.Ye:
            case JSJ.FE:
                {
                    string single = connection.DJ("cachemetadataschema");
                    string plural = connection.DJ("cachemetadataschemas");
                    bool defaultValue = connection.WH(JOt.CacheMetadataSchemas, true);
                    try
                    {
                        if (!pO.YF(single))
                        {
                            return pO.QH(single, defaultValue);
                        }
                        if (!pO.YF(plural))
                        {
                            return pO.QH(plural, defaultValue);
                        }
                        return defaultValue;
                    }
                    catch (Exception)
                    {
                        return defaultValue;
                    }
                }
            case JSJ.UT:
                {
                    string single = connection.DJ("cachemetadatatable");
                    string plural = connection.DJ("cachemetadatatables");
                    bool defaultValue = connection.WH(JOt.CacheMetadataTables, true);
                    try
                    {
                        if (!pO.YF(single))
                        {
                            return pO.QH(single, defaultValue);
                        }
                        if (!pO.YF(plural))
                        {
                            return pO.QH(plural, defaultValue);
                        }
                        return defaultValue;
                    }
                    catch (Exception)
                    {
                        return defaultValue;
                    }
                }
            case JSJ.Ci:
                return connection.Ws("cachemetadatatablecolumns", connection.WH(JOt.CacheMetadataTableColumns, true));
            case JSJ.RA:
                return connection.Ws("cachemetadataprocedures", connection.WH(JOt.CacheMetadataProcedures, true));
            case JSJ.Je:
                return connection.Ws("cachemetadataprocedureparameters", connection.WH(JOt.CacheMetadataProcedureParameters, true));
            case JSJ.Zu:
                {
                    string single = connection.DJ("cachemetadataindex");
                    string plural = connection.DJ("cachemetadataindexes");
                    bool defaultValue = connection.WH(JOt.CacheMetadataIndexes, true);
                    try
                    {
                        if (!pO.YF(single))
                        {
                            return pO.QH(single, defaultValue);
                        }
                        if (!pO.YF(plural))
                        {
                            return pO.QH(plural, defaultValue);
                        }
                        return defaultValue;
                    }
                    catch (Exception)
                    {
                        return defaultValue;
                    }
                }
            default:
                return false;
            }
        }
        /// <summary>
        /// Exposes the next handler so callers can walk the chain.
        /// </summary>
        public dd su()
        {
            return this.next;
        }
        /// <summary>
        /// Pure delegation; 0 and false are the answers when there is no next handler.
        /// </summary>
        public int sk()
        {
            if (this.next != null)
            {
                return this.next.sk();
            }
            return 0;
        }
        public bool sM()
        {
            if (this.next != null)
            {
                return this.next.sM();
            }
            return false;
        }
        /// <summary>
        /// Catalog list. In the cached path, f() runs before the read and a hit returns at once. On
        /// a miss, the O lock for the catalog entry is taken and the cache re-checked, so only the
        /// first of several concurrent callers queries next. The result is stored with R and marked
        /// eo, even when next returns an empty array.
        /// </summary>
        public JOd[] sJ()
        {
            if (this.next == null)
            {
                return new JOd[0];
            }
            if (this.cacheFlags.e)
            {
                JSS cache = this.S();
                cache.f();
                JOd[] catalogs = cache.m();
                if (catalogs != null)
                {
                    return catalogs;
                }
                lock (cache.O(JSJ.Ye, null, null, null))
                {
                    catalogs = cache.m();
                    if (catalogs != null)
                    {
                        return catalogs;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
                    }
                    catalogs = this.next.sJ();
                    // The write nests the A lock inside the O lock taken above; every cached
                    // lookup in this class takes them in that order.
                    lock (cache.A(JSJ.Ye, null, null, null))
                    {
                        cache.R(catalogs);
                        cache.A(JSJ.Ye, null, null, null, JSc.eo);
                    }
                }
                return catalogs;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
            }
            return this.next.sJ();
        }
        /// <summary>
        /// Schema list for one catalog; null is passed through as is. Only a non-empty result is
        /// stored, and it also updates the catalog entry: QC when a specific catalog was asked and
        /// option ek is on, eo otherwise. The schema entry is marked eo in every case, so an empty
        /// answer is still recorded.
        /// </summary>
        public JGl[] sX(string catalog)
        {
            if (this.next == null)
            {
                return new JGl[0];
            }
            if (this.cacheFlags.G)
            {
                JSS cache = this.S();
                cache.f();
                JGl[] schemas = cache.m(catalog);
                if (schemas != null)
                {
                    return schemas;
                }
                lock (cache.O(JSJ.FE, catalog, null, null))
                {
                    schemas = cache.m(catalog);
                    if (schemas != null)
                    {
                        return schemas;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getSchemas({0})", new string[]
                        {
                            catalog
                        }));
                    }
                    schemas = this.next.sX(catalog);
                    lock (cache.A(JSJ.FE, catalog, null, null))
                    {
                        if (schemas.Length > 0)
                        {
                            // ek defaults to false, so without it the catalog entry is always
                            // marked eo here.
                            bool catalogOption = this.Y.WH(JOt.ek, false);
                            cache.K(catalog, schemas);
                            cache.A(JSJ.Ye, null, null, null, (catalog == null || !catalogOption) ? JSc.eo : JSc.QC);
                        }
                        cache.A(JSJ.FE, catalog, null, null, JSc.eo);
                    }
                }
                return schemas;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getSchemas({0})", new string[]
                {
                    catalog
                }));
            }
            return this.next.sX(catalog);
        }
        /// <summary>
        /// Table list filtered by catalog, schema, name and types. A non-empty result from next is
        /// stored and the catalog and schema entries are updated. The type entry, keyed by
        /// tableTypes, is marked QC for a name-filtered query and eo otherwise: y(null, "S", "T",
        /// null) gives QC, while y(null, "S", null, null) gives eo.
        /// </summary>
        public JGM[] y(string catalog, string schema, string table, string[] tableTypes)
        {
            if (this.next == null)
            {
                return new JGM[0];
            }
            if (this.cacheFlags.r)
            {
                JSS cache = this.S();
                cache.f();
                JGM[] tables = cache.E(catalog, schema, table, tableTypes);
                if (tables != null)
                {
                    return tables;
                }
                lock (cache.O(JSJ.UT, catalog, schema, table))
                {
                    tables = cache.E(catalog, schema, table, tableTypes);
                    if (tables != null)
                    {
                        return tables;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[]
                        {
                            catalog,
                            schema,
                            table
                        }));
                    }
                    tables = this.next.y(catalog, schema, table, tableTypes);
                    lock (cache.A(JSJ.UT, catalog, schema, table))
                    {
                        if (tables.Length > 0)
                        {
                            cache.O(catalog, schema, tables);
                            // QX gives the position of "Tables" in the connection's JOt.ZB list,
                            // -1 when absent; when present, catalogs and schemas are marked eo for
                            // all catalogs rather than by options ek and kl.
                            if (pO.QX((string[])this.Y.Dc(JOt.ZB), "Tables") > -1)
                            {
                                cache.A(JSJ.Ye, null, null, null, JSc.eo);
                                cache.A(JSJ.FE, null, null, null, JSc.eo);
                            }
                            else
                            {
                                bool catalogOption = this.Y.WH(JOt.ek, false);
                                bool schemaOption = this.Y.WH(JOt.kl, false);
                                cache.A(JSJ.Ye, null, null, null, catalogOption ? JSc.QC : JSc.eo);
                                cache.A(JSJ.FE, catalog, null, null, schemaOption ? JSc.QC : JSc.eo);
                            }
                        }
                        cache.A(JSJ.UT, catalog, schema, tableTypes, (table != null) ? JSc.QC : JSc.eo);
                    }
                }
                return tables;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[]
                {
                    catalog,
                    schema,
                    table
                }));
            }
            return this.next.y(catalog, schema, table, tableTypes);
        }
        /// <summary>
        /// Procedures. Unlike schemas and tables, the result is stored even when empty. The
        /// procedure entry is recorded under a null name, QC when a name filter was given and eo
        /// otherwise.
        /// </summary>
        public JGV[] ss(string catalog, string schema, string procedure)
        {
            if (this.next == null)
            {
                return new JGV[0];
            }
            if (this.cacheFlags.w)
            {
                JSS cache = this.S();
                cache.f();
                JGV[] procedures = cache.V(catalog, schema, procedure);
                if (procedures != null)
                {
                    return procedures;
                }
                lock (cache.O(JSJ.RA, catalog, schema, procedure))
                {
                    procedures = cache.V(catalog, schema, procedure);
                    if (procedures != null)
                    {
                        return procedures;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[]
                        {
                            catalog,
                            schema,
                            procedure
                        }));
                    }
                    procedures = this.next.ss(catalog, schema, procedure);
                    lock (cache.A(JSJ.RA, catalog, schema, procedure))
                    {
                        cache.C(catalog, schema, procedures);
                        cache.A(JSJ.RA, catalog, schema, null, (procedure == null) ? JSc.eo : JSc.QC);
                    }
                }
                return procedures;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[]
                {
                    catalog,
                    schema,
                    procedure
                }));
            }
            return this.next.ss(catalog, schema, procedure);
        }
        /// <summary>
        /// Columns. With "Columns" in the JOt.ZB list, a miss fetches every column from next, and
        /// GroupColumns stores each table's columns separately before returning only those matching
        /// the request, so one fetch fills the cache for all tables. Otherwise the filtered result
        /// is stored whole, or split per table when option WL is on.
        /// </summary>
        public JOl[] X(string catalog, string schema, string table)
        {
            if (this.next == null)
            {
                return new JOl[0];
            }
            if (this.cacheFlags.d)
            {
                JSS cache = this.S();
                cache.f();
                JOl[] columns = cache.p(catalog, schema, table);
                if (columns != null)
                {
                    return columns;
                }
                lock (cache.O(JSJ.Ci, catalog, schema, table))
                {
                    columns = cache.p(catalog, schema, table);
                    if (columns != null)
                    {
                        return columns;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[]
                        {
                            catalog,
                            schema,
                            table
                        }));
                    }
                    bool groupColumns;
                    if (pO.QX((string[])this.Y.Dc(JOt.ZB), "Columns") > -1)
                    {
                        // Filters are dropped for this fetch; GroupColumns applies them again
                        // afterwards.
                        columns = this.next.X(null, null, null);
                        groupColumns = true;
                    }
                    else
                    {
                        columns = this.next.X(catalog, schema, table);
                        groupColumns = this.Y.WH(JOt.WL, false);
                    }
                    lock (cache.A(JSJ.Ci, catalog, schema, table))
                    {
                        if (groupColumns)
                        {
                            columns = this.GroupColumns(columns, cache, catalog, schema, table);
                        }
                        else
                        {
                            cache.n(catalog, schema, table, columns);
                        }
                    }
                }
                return columns;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[]
                {
                    catalog,
                    schema,
                    table
                }));
            }
            // Even without caching, option WL still regroups the result by table; GroupColumns
            // with a null cache only groups and filters.
            JOl[] nextColumns = this.next.X(catalog, schema, table);
            if (this.Y.WH(JOt.WL, false))
            {
                nextColumns = this.GroupColumns(nextColumns, null, catalog, schema, table);
            }
            return nextColumns;
        }
        /// <summary>
        /// Not cached; unlike the cached lookups, it returns null rather than an empty array when
        /// there is no next handler.
        /// </summary>
        public JGA[] Z(string catalog, string schema, string table)
        {
            if (this.next != null)
            {
                return this.next.Z(catalog, schema, table);
            }
            return null;
        }
        /// <summary>
        /// Same pass-through, with type forwarded unchanged.
        /// </summary>
        public JOI[] a(string catalog, string schema, string table, int type)
        {
            if (this.next != null)
            {
                return this.next.a(catalog, schema, table, type);
            }
            return null;
        }
        /// <summary>
        /// Indexes. A miss stores whatever next returns and sets no state marker, unlike catalogs,
        /// schemas, tables and procedures.
        /// </summary>
        public JOO[] sL(string catalog, string schema, string table)
        {
            if (this.next == null)
            {
                return new JOO[0];
            }
            if (this.cacheFlags.P)
            {
                JSS cache = this.S();
                cache.f();
                JOO[] indexes = cache.Y(catalog, schema, table);
                if (indexes != null)
                {
                    return indexes;
                }
                lock (cache.O(JSJ.Zu, catalog, schema, table))
                {
                    indexes = cache.Y(catalog, schema, table);
                    if (indexes != null)
                    {
                        return indexes;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[]
                        {
                            catalog,
                            schema,
                            table
                        }));
                    }
                    indexes = this.next.sL(catalog, schema, table);
                    lock (cache.A(JSJ.Zu, catalog, schema, table))
                    {
                        cache.C(catalog, schema, table, indexes);
                    }
                }
                return indexes;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[]
                {
                    catalog,
                    schema,
                    table
                }));
            }
            return this.next.sL(catalog, schema, table);
        }
        /// <summary>
        /// Procedure parameters, cached like indexes: stored as returned, with no marker call.
        /// </summary>
        public JGX[] sW(string catalog, string schema, string procedure)
        {
            if (this.next == null)
            {
                return new JGX[0];
            }
            if (this.cacheFlags.k)
            {
                JSS cache = this.S();
                cache.f();
                JGX[] parameters = cache.f(catalog, schema, procedure);
                if (parameters != null)
                {
                    return parameters;
                }
                lock (cache.O(JSJ.Je, catalog, schema, procedure))
                {
                    parameters = cache.f(catalog, schema, procedure);
                    if (parameters != null)
                    {
                        return parameters;
                    }
                    if (JJp.debug)
                    {
                        Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[]
                        {
                            catalog,
                            schema,
                            procedure
                        }));
                    }
                    parameters = this.next.sW(catalog, schema, procedure);
                    lock (cache.A(JSJ.Je, catalog, schema, procedure))
                    {
                        cache.V(catalog, schema, procedure, parameters);
                    }
                }
                return parameters;
            }
            if (JJp.debug)
            {
                Console.Out.WriteLine(pO.rr("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[]
                {
                    catalog,
                    schema,
                    procedure
                }));
            }
            return this.next.sW(catalog, schema, procedure);
        }
        /// <summary>
        /// Statement preparation and execution are never cached; they go to next or return null.
        /// </summary>
        public XZ sZ(JGh request)
        {
            if (this.next != null)
            {
                return this.next.sZ(request);
            }
            return null;
        }
        public JGW WL(XZ statement)
        {
            if (this.next != null)
            {
                return this.next.WL(statement);
            }
            return null;
        }
        public lO sD(XZ statement, JGp parameters, int count)
        {
            if (this.next != null)
            {
                return this.next.sD(statement, parameters, count);
            }
            return null;
        }
        /// <summary>
        /// The void calls from here on are only forwarded.
        /// </summary>
        public void sF()
        {
            if (this.next != null)
            {
                this.next.sF();
            }
        }
        public void sc()
        {
            if (this.next != null)
            {
                this.next.sc();
            }
        }
        public void sB()
        {
            if (this.next != null)
            {
                this.next.sB();
            }
        }
        public void st()
        {
            if (this.next != null)
            {
                this.next.st();
            }
        }
        public void Ws(bool value)
        {
            if (this.next != null)
            {
                this.next.Ws(value);
            }
        }
        public void sP()
        {
            if (this.next != null)
            {
                this.next.sP();
            }
        }
        public void sQ()
        {
            if (this.next != null)
            {
                this.next.sQ();
            }
        }
        public void sg()
        {
            if (this.next != null)
            {
                this.next.sg();
            }
        }
        public void WW(int value)
        {
            if (this.next != null)
            {
                this.next.WW(value);
            }
        }
        public void WD(XZ statement)
        {
        }
        /// <summary>
        /// Drops this key's cache from the shared map, so every instance sharing the key starts
        /// over. The next cached lookup creates a fresh JSS through S. A call already holding the
        /// old JSS in its local variable keeps using it until it returns.
        /// </summary>
        public void x()
        {
            lock (JJp.caches)
            {
                string key = this.GetCacheKey();
                if (JJp.caches.ContainsKey(key))
                {
                    JJp.caches.n(key);
                }
            }
        }
        /// <summary>
        /// Hands one entry (kind plus catalog, schema and name) to the cache's i method; because it
        /// goes through S, a cache is created if none exists.
        /// </summary>
        public void m(JSJ kind, string catalog, string schema, string name)
        {
            JSS cache = this.S();
            cache.i(kind, catalog, schema, name);
        }
        /// <summary>
        /// Calls C() on the existing cache for L, if any; unlike m above, it never creates one.
        /// </summary>
        public void HJ()
        {
            lock (JJp.caches)
            {
                if (JJp.caches.ContainsKey(this.L))
                {
                    JSS cache = JJp.caches.m(this.L);
                    cache.C();
                }
            }
        }
        /// <summary>
        /// Builds the flags from the connection. e and G both come from the schema setting, and f
        /// and r both from the tables setting; f and U are not read by any lookup in this class.
        /// </summary>
        public static JJd m(tB connection)
        {
            JJd flags = new JJd();
            flags.e = flags.G = JJp.IsCacheEnabled(JSJ.FE, connection);
            flags.f = flags.r = JJp.IsCacheEnabled(JSJ.UT, connection);
            flags.d = JJp.IsCacheEnabled(JSJ.Ci, connection);
            flags.w = JJp.IsCacheEnabled(JSJ.RA, connection);
            flags.k = JJp.IsCacheEnabled(JSJ.Je, connection);
            flags.P = JJp.IsCacheEnabled(JSJ.Zu, connection);
            flags.U = JJp.IsCacheEnabled(JSJ.Tm, connection);
            return flags;
        }
        /// <summary>
        /// Splits columns by table through GroupByTable. When a cache is given, each group is
        /// stored under its first column's q, m and Y values. Only groups matching the filters are
        /// kept: a filter part for which pO.YF is true matches anything, otherwise pO.QN compares
        /// it with the group's value. For filters (null, "S", "T"), a group from schema S and table
        /// T is returned, while one from table U is only cached.
        /// </summary>
        private JOl[] GroupColumns(JOl[] columns, JSS cache, string catalog, string schema, string table)
        {
            JQl<JOl> result = new JQl<JOl>();
            clM<string, JQl<JOl>> groups = this.GroupByTable(columns);
            foreach (string key in groups.Keys)
            {
                JQl<JOl> group = groups.re(key);
                if (cache != null)
                {
                    cache.n(group.Nu(0).q(), group.Nu(0).m(), group.Nu(0).Y(), group.A(typeof(JOl)));
                }
                if ((pO.YF(catalog) || pO.QN(group.Nu(0).q(), catalog)) && (pO.YF(schema) || pO.QN(group.Nu(0).m(), schema)) && (pO.YF(table) || pO.QN(group.Nu(0).Y(), table)))
                {
                    result.d(group);
                }
            }
            return result.A(typeof(JOl));
        }
        /// <summary>
        /// The key is the connection's Il() upper-cased, so strings differing only in letter case
        /// share one cache.
        /// </summary>
        private string BuildCacheKey()
        {
            string text = this.Y.Il();
            return text.ToUpper();
        }
        /// <summary>
        /// When schemacacheduration is present it is parsed by pO.Qw. An Af failure is logged
        /// through the connection's g method and defaultValue is returned (3600 from the
        /// constructor).
        /// </summary>
        private int GetCacheDuration(int defaultValue)
        {
            string text = this.Y.DJ("schemacacheduration");
            if (!pO.YF(text))
            {
                try
                {
                    return pO.Qw(text, defaultValue);
                }
                catch (Af)
                {
                    this.Y.g("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Builds L lazily and then keeps it, so later callers get the same string.
        /// </summary>
        private string GetCacheKey()
        {
            if (pO.YF(this.L))
            {
                this.L = this.BuildCacheKey();
            }
            return this.L;
        }
        /// <summary>
        /// Tells whether a column's catalog, schema and table differ from lastKey without building
        /// a new key. It walks lastKey backward from its end, skipping NUL characters, and matches
        /// it against table, then schema, then catalog, each read from its end and upper-cased;
        /// running out of key or finding a mismatch means different. table and lastKey are used
        /// without null checks. Example: lastKey "C\0S\0T" with ("c", "s", "t"), where pO.YF is
        /// false for both names, matches T, S and C, ends with keyIndex -1, and returns false.
        /// </summary>
        private bool DiffersFromLastKey(string catalog, string schema, string table)
        {
            int index = table.Length - 1;
            int keyIndex = this.lastKey.Length - 1;
            while (index >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char current = this.lastKey[keyIndex];
                if (current == '\0')
                {
                    keyIndex--;
                }
                else
                {
                    if (current != char.ToUpper(table[index]))
                    {
                        return true;
                    }
                    index--;
                    keyIndex--;
                }
            }
            // With no schema and no catalog, a non-NUL character still left in the key means the
            // old key had more parts.
            if (pO.YF(schema) && pO.YF(catalog))
            {
                if (keyIndex > 0 && this.lastKey[keyIndex] != '\0')
                {
                    return true;
                }
            }
            else
            {
                // When pO.YF is true for schema, the schema loop is skipped and keyIndex stays
                // where the table loop stopped.
                index = pO.YF(schema) ? -1 : schema.Length - 1;
                while (index >= 0)
                {
                    if (keyIndex < 0)
                    {
                        return true;
                    }
                    char current = this.lastKey[keyIndex];
                    if (current == '\0')
                    {
                        keyIndex--;
                    }
                    else
                    {
                        if (current != char.ToUpper(schema[index]))
                        {
                            return true;
                        }
                        index--;
                        keyIndex--;
                    }
                }
                if (pO.YF(catalog))
                {
                    if (keyIndex > 0 && this.lastKey[keyIndex] != '\0')
                    {
                        return true;
                    }
                }
                else
                {
                    index = catalog.Length - 1;
                    while (index >= 0)
                    {
                        if (keyIndex < 0)
                        {
                            return true;
                        }
                        char current = this.lastKey[keyIndex];
                        if (current == '\0')
                        {
                            keyIndex--;
                        }
                        else
                        {
                            if (current != char.ToUpper(catalog[index]))
                            {
                                return true;
                            }
                            index--;
                            keyIndex--;
                        }
                    }
                    if (keyIndex > 0 && this.lastKey[keyIndex] != '\0')
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Groups columns by the key from JSS.R, compared ignoring case under the current culture.
        /// Consecutive columns of the same table reuse lastKey, so JSS.R runs only when
        /// DiffersFromLastKey reports a change.
        /// </summary>
        private clM<string, JQl<JOl>> GroupByTable(JOl[] columns)
        {
            clM<string, JQl<JOl>> groups = new clM<string, JQl<JOl>>(StringComparer.CurrentCultureIgnoreCase);
            for (int i = 0; i < columns.Length; i++)
            {
                JOl column = columns[i];
                if (this.lastKey == null)
                {
                    // The first column this instance ever groups seeds lastKey; later batches
                    // compare against whatever the previous batch left behind.
                    this.lastKey = JSS.R(column.q(), column.m(), column.Y());
                }
                else
                {
                    if (this.DiffersFromLastKey(column.q(), column.m(), column.Y()))
                    {
                        this.lastKey = JSS.R(column.q(), column.m(), column.Y());
                    }
                }
                if (groups.ContainsKey(this.lastKey))
                {
                    groups.re(this.lastKey).Add(column);
                }
                else
                {
                    JQl<JOl> group = new JQl<JOl>();
                    group.Add(column);
                    groups.HB(this.lastKey, group);
                }
            }
            return groups;
        }
    }
}
