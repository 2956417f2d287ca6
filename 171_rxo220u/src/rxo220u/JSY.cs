/*
 * Keeps the entries named by the JSJ kinds (catalogs, schemas, tables, procedures, columns,
 * parameters, indexes, primary keys and foreign keys) in one static dictionary of JSS stores,
 * keyed by an upper-cased string built from h. Every public method gets its store through j(),
 * which creates the store on first use under cachesLock. The read methods throw JSe("Expired",
 * ...) whenever cache.f returns true for the kind they check. The write methods store their arrays
 * and then record JSc.Complete or JSc.Partial for the kind and filters they were called with. r,
 * NL, NW and ND act on the stored entries, and column grouping reuses the instance field
 * currentKey from one call to the next.
 */
using rxo220u;

namespace rxo220u {
    internal sealed class JSY : kS, kJ, kc {
        /// <summary>
        /// Read once in the constructor, with 3600 as the default, and passed to each JSS this
        /// instance creates. A store that another instance created for the same key keeps that
        /// instance's value.
        /// </summary>
        private int cacheDuration;

        /// <summary>
        /// Holds the key of the last column group seen by GroupByTable. It is null until the first
        /// column is grouped and it persists between calls, so the first column of a later call is
        /// compared with the last key of the previous call.
        /// </summary>
        private string currentKey;

        /// <summary>
        /// Upper-cased cache key. The constructor fills it through GetCacheKey, and every later
        /// lookup in caches reuses it.
        /// </summary>
        protected internal string y;

        /// <summary>
        /// The constructor argument cast to tB. WH, Dc, DJ, Il and g are all called on it.
        /// </summary>
        protected internal tB h;

        /// <summary>
        /// Static, so every instance whose key is equal, case aside, shares one cache. All changes
        /// to the dictionary itself happen under a lock on cachesLock.
        /// </summary>
        private static clp<string, JSS> caches = new clp<string, JSS>();
        private static readonly object cachesLock = new object();

        public JSY(XV a) : base(a) {
            // h must be assigned before the next two lines, because both of them read from it. An
            // argument that is not a tB makes this cast throw InvalidCastException.
            this.h = (tB)a;
            this.cacheDuration = this.ReadCacheDuration(3600);
            // y is still null at this point, so GetCacheKey builds it from h.
            this.y = this.GetCacheKey();
        }

        public override void NW() {
            // Unlike j(), this only looks up the entry. It does not create a store when the key is
            // absent.
            lock (cachesLock) {
                if (caches.ContainsKey(this.y)) {
                    JSS cache = caches.m(this.y);
                    cache.b();
                }
            }
        }

        public override void ND() {
            // Behaves like NW: it acts only on a store that already exists and calls C on it.
            lock (cachesLock) {
                if (caches.ContainsKey(this.y)) {
                    JSS cache = caches.m(this.y);
                    cache.C();
                }
            }
        }

        public override long NI() {
            // Returns the constant JSI.M, which depends neither on the instance nor on the stored
            // data.
            return JSI.M;
        }

        public override void r(string catalog, string schema, string table, string type, string subType) {
            // j() runs before type is examined, so a ROOT request first creates a store if none
            // exists. A null type throws NullReferenceException at the first Equals.
            JSS cache = j();
            if (type.Equals("ROOT")) {
                // ROOT removes the whole store for this key, and the next j() call builds a fresh,
                // empty JSS.
                lock (cachesLock) {
                    if (caches.ContainsKey(this.y)) {
                        caches.n(this.y);
                    }
                }
            }else if (type.Equals("CATALOG") || type.Equals("SCHEMA")) {
                // CATALOG and SCHEMA both take this path with no catalog, schema or table, and
                // then call T on the same store.
                cache.i(JSJ.Catalog, null, null, null);
                cache.T();
            }else if (cuZ.U(type, "TABLE")) {
                // subType is read only in this branch. A value that matches none of the names
                // below changes nothing, while "*" applies all five column, index and key kinds.
                if (subType.Equals("COLUMNS")) {
                    cache.i(JSJ.Columns, catalog, schema, table);
                }else if (subType.Equals("INDEXES")) {
                    cache.i(JSJ.Indexes, catalog, schema, table);
                }else if (subType.Equals("PRIMARYKEYS")) {
                    cache.i(JSJ.PrimaryKeys, catalog, schema, table);
                }else if (subType.Equals("IMPORTED_FOREIGNKEYS")) {
                    cache.i(JSJ.ImportedForeignKeys, catalog, schema, table);
                }else if (subType.Equals("EXPORTED_FOREIGNKEYS")) {
                    cache.i(JSJ.ExportedForeignKeys, catalog, schema, table);
                }else if (subType.Equals("*")) {
                    cache.i(JSJ.Columns, catalog, schema, table);
                    cache.i(JSJ.Indexes, catalog, schema, table);
                    cache.i(JSJ.PrimaryKeys, catalog, schema, table);
                    cache.i(JSJ.ImportedForeignKeys, catalog, schema, table);
                    cache.i(JSJ.ExportedForeignKeys, catalog, schema, table);
                }
            }else if (cuZ.U(type, "PROCEDURE")) {
                // For procedures, the table argument carries the procedure name.
                cache.i(JSJ.Parameters, catalog, schema, table);
            }
        }

        public override void NL() {
            lock (cachesLock) {
                // Replaces the dictionary instead of emptying it. A JSS already returned by j()
                // stays with its holder but can no longer be found, and later j() calls create new
                // stores.
                caches = new clp<string, JSS>();
            }
        }

        public override JOd[] aZ() {
            JSS cache = j();
            // When cache.f returns true for the Catalog kind with no filters, the caller gets JSe
            // instead of the stored array.
            if (cache.f(JSJ.Catalog, null, null, null)) {
                throw new JSe("Expired", "Catalogs");
            }
            return cache.m();
        }

        public override void yt(JOd[] catalogs) {
            JSS cache = j();
            cache.R(catalogs);
            // Catalogs are always marked Complete, whatever the array length, including zero.
            cache.A(JSJ.Catalog, null, null, null, JSc.Complete);
        }

        public override JGl[] yB(string catalog) {
            JSS cache = j();
            if (cache.f(JSJ.Catalog, null, null, null)) {
                throw new JSe("Expired", "Schemas");
            }
            return cache.m(catalog);
        }

        public override void Da(string catalog, JGl[] schemas) {
            JSS cache = j();
            // An empty schema list stores nothing and leaves the Catalog mark as it was, but the
            // Schema mark below is still set.
            if (schemas.Length > 0) {
                bool supportsCatalogs = this.h.WH(JOt.SupportsCatalogs, false);
                cache.K(catalog, schemas);
                // Example: with catalog "Sales" and SupportsCatalogs true, Catalog becomes
                // Partial. With a null catalog, or with catalogs unsupported, it becomes Complete.
                cache.A(JSJ.Catalog, null, null, null, (catalog == null || !supportsCatalogs) ? JSc.Complete : JSc.Partial);
            }
            cache.A(JSJ.Schema, catalog, null, null, JSc.Complete);
        }

        public override JGM[] sW(string catalog, string schema, string table, string[] tableTypes) {
            JSS cache = j();
            // Tables are gated on the Catalog kind, as schemas and procedures are, and not on the
            // Table kind.
            if (cache.f(JSJ.Catalog, null, null, null)) {
                throw new JSe("Expired", "Tables");
            }
            return cache.E(catalog, schema, table, tableTypes);
        }

        public override void e(string catalog, string schema, string table, string[] tableTypes, JGM[] tables) {
            JSS cache = j();
            if (tables.Length > 0) {
                cache.O(catalog, schema, tables);
                // When the string array from h.Dc(JOt.CachedMetadata) contains "Tables", Catalog
                // and Schema are both marked Complete with no filters, whatever the support flags
                // say.
                if (pO.QX((string[])this.h.Dc(JOt.CachedMetadata), "Tables") > -1) {
                    cache.A(JSJ.Catalog, null, null, null, JSc.Complete);
                    cache.A(JSJ.Schema, null, null, null, JSc.Complete);
                }else {
                    bool supportsCatalogs = this.h.WH(JOt.SupportsCatalogs, false);
                    bool supportsSchemas = this.h.WH(JOt.SupportsSchemas, false);
                    // Each support flag switches its level to Partial. Schema is marked under the
                    // requested catalog, while Catalog is marked with no filter.
                    cache.A(JSJ.Catalog, null, null, null, supportsCatalogs ? JSc.Partial : JSc.Complete);
                    cache.A(JSJ.Schema, catalog, null, null, supportsSchemas ? JSc.Partial : JSc.Complete);
                    // cache.G is called only when no filter narrowed the fetch. Example: catalog
                    // "X" with SupportsCatalogs false still counts as unfiltered, but any table
                    // name or any tableTypes array, even an empty one, blocks the call.
                    if (!((supportsCatalogs && catalog != null) || (supportsSchemas && schema != null) || table != null || tableTypes != null)) {
                        cache.G(JSJ.Table, JSc.Complete);
                    }
                }
            }
            // This runs even for an empty result, so a query that found nothing is still recorded.
            // It is Complete only when no table name was given.
            cache.A(JSJ.Table, catalog, schema, tableTypes, (table == null) ? JSc.Complete : JSc.Partial);
        }

        public override void yP(JGM table) {
            JSS cache = j();
            string catalog = table.E();
            string schema = table.m();
            cache.O(catalog, schema, new JGM[]{table});
            // A single table is marked Partial under its own type, taken from table.j(), so adding
            // one table never marks the full list as fetched.
            cache.A(JSJ.Table, catalog, schema, new string[]{table.j()}, JSc.Partial);
        }

        public override JGV[] WM(string catalog, string schema, string procedure) {
            JSS cache = j();
            if (cache.f(JSJ.Catalog, null, null, null)) {
                throw new JSe("Expired", "Procedures");
            }
            return cache.V(catalog, schema, procedure);
        }

        public override void sI(string catalog, string schema, string procedure, JGV[] procedures) {
            JSS cache = j();
            cache.C(catalog, schema, procedures);
            // Procedures are stored even when the array is empty. Naming a procedure marks the
            // result Partial for that catalog and schema.
            cache.A(JSJ.Procedure, catalog, schema, null, (procedure == null) ? JSc.Complete : JSc.Partial);
        }

        public override JOl[] WJ(string catalog, string schema, string table) {
            JSS cache = j();
            if (cache.f(JSJ.Columns, catalog, schema, table)) {
                throw new JSe("Expired", "Columns");
            }
            return cache.p(catalog, schema, table);
        }

        public override void sH(string catalog, string schema, string table, JOl[] columns) {
            JSS cache = j();
            bool groupByTable;
            // Grouping is forced when the CachedMetadata list contains "Columns". Otherwise the
            // CacheColumnsByTable value decides, and it defaults to false.
            if (pO.QX((string[])this.h.Dc(JOt.CachedMetadata), "Columns") > -1) {
                groupByTable = true;
            }else {
                groupByTable = this.h.WH(JOt.CacheColumnsByTable, false);
            }
            if (groupByTable) {
                // Each table found in columns is stored under its own names, not only under the
                // requested filter.
                this.CacheGroupedColumns(columns, cache, catalog, schema, table);
            }else {
                cache.n(catalog, schema, table, columns);
            }
        }

        public override void DN(JMk table, JOl[] columns) {
            JSS cache = j();
            bool groupByTable;
            // Makes the same choice as sH, but the catalog, schema and table names come from the
            // JMk object.
            if (pO.QX((string[])this.h.Dc(JOt.CachedMetadata), "Columns") > -1) {
                groupByTable = true;
            }else {
                groupByTable = this.h.WH(JOt.CacheColumnsByTable, false);
            }
            string catalog = table.f();
            string schema = table.A();
            string tableName = table.G();
            if (groupByTable) {
                this.CacheGroupedColumns(columns, cache, catalog, schema, tableName);
            }else {
                cache.n(catalog, schema, tableName, columns);
            }
        }

        public override JGX[] WF(string catalog, string schema, string procedure) {
            JSS cache = j();
            if (cache.f(JSJ.Parameters, catalog, schema, procedure)) {
                throw new JSe("Expired", "Procedures");
            }
            return cache.f(catalog, schema, procedure);
        }

        public override void sy(string catalog, string schema, string procedure, JGX[] parameters) {
            JSS cache = j();
            cache.V(catalog, schema, procedure, parameters);
        }

        public override JOO[] Wc(string catalog, string schema, string table) {
            JSS cache = j();
            if (cache.f(JSJ.Indexes, catalog, schema, table)) {
                throw new JSe("Expired", "Indexes");
            }
            return cache.Y(catalog, schema, table);
        }

        public override JGA[] WB(string catalog, string schema, string table) {
            JSS cache = j();
            if (cache.f(JSJ.PrimaryKeys, catalog, schema, table)) {
                throw new JSe("Expired", "PrimaryKeys");
            }
            return cache.U(catalog, schema, table);
        }

        public override void sN(string catalog, string schema, string table, JGA[] primaryKeys) {
            JSS cache = j();
            cache.j(catalog, schema, table, primaryKeys);
        }

        public override JOI[] sD(string catalog, string schema, string table, int direction) {
            JSS cache = j();
            // A direction of 1 selects imported keys. Every other value, including 0 and 2,
            // selects exported keys.
            JSJ kind = (direction == 1) ? JSJ.ImportedForeignKeys : JSJ.ExportedForeignKeys;
            if (cache.f(kind, catalog, schema, table)) {
                throw new JSe("Expired", "ForeignKeys");
            }
            return cache.m(catalog, schema, table, kind);
        }

        public override void sa(string catalog, string schema, string table, JOO[] indexes) {
            JSS cache = j();
            cache.C(catalog, schema, table, indexes);
        }

        public override void o(string catalog, string schema, string table, int direction, JOI[] foreignKeys) {
            JSS cache = j();
            // The raw direction is passed on as given, not mapped to a JSJ kind as sD does.
            cache.E(catalog, schema, table, direction, foreignKeys);
        }

        public override object se(string type, string catalog, string schema, string table) {
            JSS cache = j();
            // Matching is exact and case-sensitive. Because the literal is on the left, a null
            // type falls through every test and returns null.
            if ("ROOT".Equals(type)) {
                return cache.O(JSJ.Root, catalog, schema, table);
            }
            if ("CATALOG".Equals(type)) {
                return cache.O(JSJ.Catalog, catalog, schema, table);
            }
            if ("SCHEMA".Equals(type)) {
                return cache.O(JSJ.Schema, catalog, schema, table);
            }
            if ("TABLE".Equals(type)) {
                return cache.O(JSJ.Table, catalog, schema, table);
            }
            if ("VIEW".Equals(type)) {
                return cache.O(JSJ.View, catalog, schema, table);
            }
            if ("PROCEDURE".Equals(type)) {
                return cache.O(JSJ.Procedure, catalog, schema, table);
            }
            if ("COLUMNS".Equals(type)) {
                return cache.O(JSJ.Columns, catalog, schema, table);
            }
            if ("INDEXES".Equals(type)) {
                return cache.O(JSJ.Indexes, catalog, schema, table);
            }
            if ("PARAMETERS".Equals(type)) {
                return cache.O(JSJ.Parameters, catalog, schema, table);
            }
            if ("PRIMARYKEYS".Equals(type)) {
                return cache.O(JSJ.PrimaryKeys, catalog, schema, table);
            }
            if ("IMPORTED_FOREIGNKEYS".Equals(type)) {
                return cache.O(JSJ.ImportedForeignKeys, catalog, schema, table);
            }
            if ("EXPORTED_FOREIGNKEYS".Equals(type)) {
                return cache.O(JSJ.ExportedForeignKeys, catalog, schema, table);
            }
            // An unknown type name gives null.
            return null;
        }

        public override object so(string type, string catalog, string schema, string table) {
            JSS cache = j();
            // Uses the same mapping as se, but without ROOT, so a ROOT request returns null here.
            if ("CATALOG".Equals(type)) {
                return cache.A(JSJ.Catalog, catalog, schema, table);
            }
            if ("SCHEMA".Equals(type)) {
                return cache.A(JSJ.Schema, catalog, schema, table);
            }
            if ("TABLE".Equals(type)) {
                return cache.A(JSJ.Table, catalog, schema, table);
            }
            if ("VIEW".Equals(type)) {
                return cache.A(JSJ.View, catalog, schema, table);
            }
            if ("PROCEDURE".Equals(type)) {
                return cache.A(JSJ.Procedure, catalog, schema, table);
            }
            if ("COLUMNS".Equals(type)) {
                return cache.A(JSJ.Columns, catalog, schema, table);
            }
            if ("INDEXES".Equals(type)) {
                return cache.A(JSJ.Indexes, catalog, schema, table);
            }
            if ("PARAMETERS".Equals(type)) {
                return cache.A(JSJ.Parameters, catalog, schema, table);
            }
            if ("PRIMARYKEYS".Equals(type)) {
                return cache.A(JSJ.PrimaryKeys, catalog, schema, table);
            }
            if ("IMPORTED_FOREIGNKEYS".Equals(type)) {
                return cache.A(JSJ.ImportedForeignKeys, catalog, schema, table);
            }
            if ("EXPORTED_FOREIGNKEYS".Equals(type)) {
                return cache.A(JSJ.ExportedForeignKeys, catalog, schema, table);
            }
            return null;
        }

        private int ReadCacheDuration(int defaultValue) {
            // The setting name is fixed. When pO.YF(value) is true, the method returns
            // defaultValue without calling pO.Qw.
            string value = this.h.DJ("schemacacheduration");
            if (!pO.YF(value)) {
                try {
                    return pO.Qw(value, defaultValue);
                }catch (Af) {
                    // Example: if pO.Qw throws Af for the value, the message is logged at level 3
                    // and the default of 3600 from the constructor is returned.
                    this.h.g("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
                }
            }
            return defaultValue;
        }

        private string GetCacheKey() {
            // y serves as the memo. Once it is set, BuildCacheKey and h.Il() are not called again.
            if (pO.YF(this.y)) {
                this.y = this.BuildCacheKey();
            }
            return this.y;
        }

        private string BuildCacheKey() {
            string key = this.h.Il();
            // ToUpper uses the current culture, so keys that differ only in letter case, such as
            // "abc" and "ABC", share one entry in caches.
            return key.ToUpper();
        }

        internal JSS j() {
            string key = this.GetCacheKey();
            // The fast path reads caches without the lock and returns any store it finds.
            JSS cache = caches.m(key);
            if (cache != null) {
                return cache;
            }
            lock (cachesLock) {
                // Rechecked under the lock, because another thread may have added a store after
                // the unlocked read. This way only one JSS is stored per key.
                if (caches.ContainsKey(key)) {
                    return caches.m(key);
                }
                // The new store takes this instance's h and cacheDuration. Later instances with
                // the same key reuse the store with the values it was built with.
                cache = new JSS(this.h, this.cacheDuration);
                caches.HJ(key, cache);
                return cache;
            }
        }

        private JOl[] CacheGroupedColumns(JOl[] columns, JSS cache, string catalog, string schema, string table) {
            JQl<JOl> result = new JQl<JOl>();
            clM<string, JQl<JOl>> groups = this.GroupByTable(columns);
            // groups is a sorted dictionary with a case-insensitive comparer, so the groups are
            // visited in key order, not in input order.
            using (System.Collections.Generic.SortedDictionary<string, JQl<JOl>>.KeyCollection.Enumerator keys = groups.Keys.GetEnumerator()) {
                while (keys.MoveNext()) {
                    string key = keys.Current;
                    JQl<JOl> group = groups.re(key);
                    // A null cache skips the storing step, but the filtering below still runs.
                    if (cache != null) {
                        JOl first = group.Nu(0);
                        // Each group is stored under the catalog, schema and table of its first
                        // column.
                        cache.n(first.q(), first.m(), first.Y(), group.A(typeof (JOl)));
                    }
                    // An empty filter matches anything, and the three tests chain. Example: with
                    // catalog null, schema "dbo" and table null, a group is kept only when its
                    // first column's schema passes pO.QN against "dbo".
                    bool matches = pO.YF(catalog) || pO.QN(group.Nu(0).q(), catalog);
                    matches = matches && (pO.YF(schema) || pO.QN(group.Nu(0).m(), schema));
                    matches = matches && (pO.YF(table) || pO.QN(group.Nu(0).Y(), table));
                    if (matches) {
                        result.d(group);
                    }
                }
            }
            return result.A(typeof (JOl));
        }

        private clM<string, JQl<JOl>> GroupByTable(JOl[] columns) {
            // The comparer ignores case under the current culture, so keys that differ only by
            // case land in one group.
            clM<string, JQl<JOl>> groups = new clM<string, JQl<JOl>>(System.StringComparer.CurrentCultureIgnoreCase);
            JOl column;
            JOl[] items = columns;
            for (int index = 0; index < items.Length; index++) {
                column = items[index];
                // A new key is built only for the first column this instance ever sees, or when
                // KeyDiffers reports a change. Example: columns from tables A, A, B build two
                // keys.
                if (this.currentKey == null) {
                    this.currentKey = JSS.R(column.q(), column.m(), column.Y());
                }else if (this.KeyDiffers(column.q(), column.m(), column.Y())) {
                    this.currentKey = JSS.R(column.q(), column.m(), column.Y());
                }
                // Columns of one table need not be adjacent, because a table seen again later
                // joins its existing group.
                if (groups.ContainsKey(this.currentKey)) {
                    groups.re(this.currentKey).Add(column);
                }else {
                    JQl<JOl> group = new JQl<JOl>();
                    group.Add(column);
                    groups.HB(this.currentKey, group);
                }
            }
            return groups;
        }

        /// <summary>
        /// Tells whether a column's catalog, schema and table differ from the ones held in
        /// currentKey, without building a new key. It walks currentKey backwards from its last
        /// character and skips '\0', but a '\0' inside a name means a differing name.
        /// Each non-null key character must equal the upper-cased
        /// name character, so the match ignores case. Table is checked first, then schema, then
        /// catalog.
        /// </summary>
        private bool KeyDiffers(string catalog, string schema, string table) {
            // Both indexes walk backwards from the end, and the table is compared first because
            // its characters are the last ones in currentKey.
            int nameIndex = table.Length - 1;
            int keyIndex = this.currentKey.Length - 1;
            while (nameIndex >= 0) {
                if (keyIndex < 0) {
                    return true;
                }
                char ch = this.currentKey[keyIndex];
                // Example: a key ending in "\0AB" against table "xab". 'B' and 'A' match, then
                // '\0' arrives with nameIndex 0, which is less than 2, so the method returns true.
                if (ch == '\0') {
                    if (nameIndex < table.Length - 1) {
                        return true;
                    }
                    keyIndex--;
                }else {
                    if (ch != char.ToUpper(table[nameIndex])) {
                        return true;
                    }
                    nameIndex--;
                    keyIndex--;
                }
            }
            // With no schema and no catalog, the names match only if nothing but '\0' (or the first
            // character) is left in the key. Any other character still ahead means the key holds a
            // schema that this column lacks.
            if (pO.YF(schema) && pO.YF(catalog)) {
                return keyIndex > 0 && this.currentKey[keyIndex] != '\0';
            }
            // An empty schema sets nameIndex to -1, which skips the schema walk and continues with
            // the catalog from where the table walk stopped. Example: key "...ORDERS" against
            // table "ders" leaves keyIndex on 'R', and a later test finds that letter where a '\0'
            // should be.
            nameIndex = pO.YF(schema) ? -1 : schema.Length - 1;
            while (nameIndex >= 0) {
                if (keyIndex < 0) {
                    return true;
                }
                char ch = this.currentKey[keyIndex];
                // The first '\0' met here is the separator between the table and schema parts. It
                // is skipped once, before any schema character matches.
                if (ch == '\0') {
                    if (nameIndex < schema.Length - 1) {
                        return true;
                    }
                    keyIndex--;
                }else {
                    if (ch != char.ToUpper(schema[nameIndex])) {
                        return true;
                    }
                    nameIndex--;
                    keyIndex--;
                }
            }
            // Uses the same end test as for a missing schema: any character other than '\0' left
            // in the key means the key holds a catalog that this column lacks.
            if (pO.YF(catalog)) {
                return keyIndex > 0 && this.currentKey[keyIndex] != '\0';
            }
            nameIndex = catalog.Length - 1;
            while (nameIndex >= 0) {
                if (keyIndex < 0) {
                    return true;
                }
                char ch = this.currentKey[keyIndex];
                if (ch == '\0') {
                    if (nameIndex < catalog.Length - 1) {
                        return true;
                    }
                    keyIndex--;
                }else {
                    if (ch != char.ToUpper(catalog[nameIndex])) {
                        return true;
                    }
                    nameIndex--;
                    keyIndex--;
                }
            }
            // With every part matched, the key may have nothing left but a '\0' or a lone first
            // character.
            return keyIndex > 0 && this.currentKey[keyIndex] != '\0';
        }
    }
}
