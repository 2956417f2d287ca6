/*
 * Fronts a process-wide metadata store for a connection. The constructor takes the session as a
 * SageConnection, reads a duration setting and builds a key from the connection's options; every
 * later call fetches or creates the MetaCache2 held under that key in a static map, so instances
 * with equal keys share one store. Get methods throw MetadataException with "Expired" when the
 * store's X check returns true, and otherwise return the store's arrays. Set methods hand arrays
 * to the store and then record a Complete or Partial mode, chosen from the request's name filters
 * and the connection's options. Column sets may first be split into per-table groups, tracked
 * through the lastTableKey field across calls.
 */
using DataProviderSettings;
using System;

namespace DataProviderSettings
{
    internal sealed class MetaDataProvider : MetaCache, IBatchStore, IEventHandler
    {
        public MetaDataProvider(ISession session) : base(session)
        {
            // Connection must be assigned first, because GetCacheDuration and GetCacheKey both
            // read it.
            Connection = (SageConnection)session;
            // 3600 is the fallback, used when Qk holds for the schemacacheduration setting or when
            // parsing it throws ProviderException.
            cacheDuration = GetCacheDuration(3600);
            // GetCacheKey already stores the built key in CacheKey; this assignment writes the
            // same string again.
            CacheKey = GetCacheKey();
        }

        internal static void InitializeCaches()
        {
            // Replacing the map drops the MetaCache2 for every key, so each provider builds a
            // fresh store on its next GetOrCreateCache.
            lock (caches)
            {
                caches = new ColumnMap<string, MetaCache2>();
            }
        }

        public override void RefreshCache()
        {
            // Refresh and clear both read the CacheKey field directly. They do nothing when no
            // store exists for it, and they never create one.
            lock (caches)
            {
                if (caches.ContainsKey(CacheKey))
                {
                    var cache = caches.L(CacheKey);
                    cache.O();
                }
            }
        }

        public override void ClearCache()
        {
            lock (caches)
            {
                if (caches.ContainsKey(CacheKey))
                {
                    var cache = caches.L(CacheKey);
                    // Same guard as RefreshCache, but here p is called on the stored entry instead
                    // of O.
                    cache.p();
                }
            }
        }

        public override long GetCacheVersion()
        {
            // The same constant is returned on every call, whatever the store holds.
            long version = NumericBounds.MaxUnsigned;
            return version;
        }

        public override void PopulateMetaData(string catalog, string schema, string table, string objectType, string collection)
        {
            // objectType must not be null, since Equals is called on it; collection is
            // dereferenced only in the second branch.
            MetaCache2 cache = this.GetOrCreateCache();
            // Any of these six types loads only the Catalogs kind, with no names. Because "TABLE"
            // is caught here, the next branch only sees other values for which StringHelper2.L
            // holds.
            if (objectType.Equals("ROOT") || objectType.Equals("CATALOG") || objectType.Equals("SCHEMA") || objectType.Equals("TABLE") || objectType.Equals("VIEW") || objectType.Equals("PROCEDURE"))
            {
                cache.G(CacheMetadataKind.Catalogs, null, null, null);
            }
            else if (StringHelper2.L(objectType, "TABLE"))
            {
                if (collection.Equals("COLUMNS"))
                {
                    cache.G(CacheMetadataKind.Columns, catalog, schema, table);
                }
                else if (collection.Equals("INDEXES"))
                {
                    cache.G(CacheMetadataKind.Indexes, catalog, schema, table);
                }
                else if (collection.Equals("PARAMETERS"))
                {
                    cache.G(CacheMetadataKind.Parameters, catalog, schema, table);
                }
                else if (collection.Equals("*"))
                {
                    cache.G(CacheMetadataKind.Columns, catalog, schema, table);
                    cache.G(CacheMetadataKind.Indexes, catalog, schema, table);
                }
            }
        }

        public override CatalogInfo[] GetCatalogs()
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // The checks for catalogs, schemas, tables and procedures all use the Catalogs kind
            // with no names, so one answer from X governs all four lookups.
            if (cache.X(CacheMetadataKind.Catalogs, null, null, null))
            {
                throw new MetadataException("Expired", "Catalogs");
            }
            CatalogInfo[] result = cache.J();
            return result;
        }

        public override void SetCatalogs(CatalogInfo[] catalogs)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // The array goes to the store first. The Catalogs kind is then marked Complete with no
            // names, since the catalog list takes no filter here.
            cache.G(catalogs);
            cache.e(CacheMetadataKind.Catalogs, (string)null, null, null, RefreshMode.Complete);
        }

        public override SchemaInfo2[] GetSchemas(string catalog)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            if (cache.X(CacheMetadataKind.Catalogs, null, null, null))
            {
                throw new MetadataException("Expired", "Schemas");
            }
            SchemaInfo2[] result = cache.X(catalog);
            return result;
        }

        public override void SetSchemas(string catalog, SchemaInfo2[] schemas)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // With an empty schema array nothing is stored and Catalogs is not marked, but the
            // Schemas mark below still runs.
            if (schemas.Length > 0)
            {
                bool partialCatalogs = this.Connection.GetBoolOption(CacheFeature.PartialCatalogs, false);
                cache.u(catalog, schemas);
                // Example: catalog "Sales" with PartialCatalogs on gives Partial; a null catalog,
                // or the option off, gives Complete.
                cache.e(CacheMetadataKind.Catalogs, null, null, null, (catalog is null || !partialCatalogs) ? RefreshMode.Complete : RefreshMode.Partial);
            }
            // Complete is used whatever the array's length, so an empty answer is still recorded
            // for that catalog.
            cache.e(CacheMetadataKind.Schemas, catalog, (string)null, null, RefreshMode.Complete);
        }

        public override TableInfo[] GetTables(string catalog, string schema, string table, string tableType)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            if (cache.X(CacheMetadataKind.Catalogs, null, null, null))
            {
                throw new MetadataException("Expired", "Tables");
            }

            TableInfo[] result = cache.n(catalog, schema, table, new string[] { tableType });
            return result;
        }

        public override void SetTables(string catalog, string schema, string table, string tableType, TableInfo[] tables)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            if (tables.Length > 0)
            {
                cache.k(catalog, schema, tables);
                // When KeywordHelper.na, given the FullMetadataTypes option and "Tables", returns
                // more than -1, catalogs and schemas are both marked Complete with no names.
                // Otherwise each mark follows its own Partial option, and the Schemas mark is
                // scoped to the given catalog.
                if (KeywordHelper.na((string[])this.Connection.GetOption(CacheFeature.FullMetadataTypes), "Tables") > -1)
                {
                    cache.e(CacheMetadataKind.Catalogs, null, null, null, RefreshMode.Complete);
                    cache.e(CacheMetadataKind.Schemas, null, null, null, RefreshMode.Complete);
                }
                else
                {
                    bool partialCatalogs = this.Connection.GetBoolOption(CacheFeature.PartialCatalogs, false);
                    bool partialSchemas = this.Connection.GetBoolOption(CacheFeature.PartialSchemas, false);
                    cache.e(CacheMetadataKind.Catalogs, null, null, null, partialCatalogs ? RefreshMode.Partial : RefreshMode.Complete);
                    cache.e(CacheMetadataKind.Schemas, catalog, (string)null, null, partialSchemas ? RefreshMode.Partial : RefreshMode.Complete);
                }
            }
            // A null table name gives Complete for the type, and a named table gives Partial. This
            // mark is recorded even when tables is empty.
            cache.e(CacheMetadataKind.Tables, catalog, schema, new string[] { tableType }, table is null ? RefreshMode.Complete : RefreshMode.Partial);
        }

        public void AddTable(TableInfo table)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // The single table is stored under the values Ha and HK return for it. Its HQ type is
            // marked Partial, so adding one row never marks that type's list as Complete.
            string catalog = table.Ha();
            string schema = table.HK();
            cache.k(catalog, schema, new TableInfo[] { table });
            cache.e(CacheMetadataKind.Tables, catalog, schema, new string[] { table.HQ() }, RefreshMode.Partial);
        }

        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            if (cache.X(CacheMetadataKind.Catalogs, null, null, null))
            {
                throw new MetadataException("Expired", "Procedures");
            }
            ProcedureInfo[] result = cache.T(catalog, schema, procedure);
            return result;
        }

        public override void SetProcedures(string catalog, string schema, string procedure, ProcedureInfo[] procedures)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            cache.R(catalog, schema, procedures);
            // As in SetTables, a null procedure name gives Complete for the catalog and schema,
            // and a named one gives Partial.
            cache.e(CacheMetadataKind.Procedures, catalog, schema, null, (procedure is null) ? RefreshMode.Complete : RefreshMode.Partial);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // Columns, indexes and parameters each check their own kind with the full name triple,
            // unlike the catalog-level lookups.
            if (cache.X(CacheMetadataKind.Columns, catalog, schema, table))
            {
                throw new MetadataException("Expired", "Columns");
            }
            ColumnInfo[] result = cache.f(catalog, schema, table);
            return result;
        }

        public override void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            bool groupColumns;
            // Grouping is forced when na finds "Columns" in FullMetadataTypes (result above -1).
            // Otherwise the GroupColumnsByTable option decides, with false as its default.
            if (KeywordHelper.na((string[])this.Connection.GetOption(CacheFeature.FullMetadataTypes), "Columns") > -1)
            {
                groupColumns = true;
            }
            else
            {
                groupColumns = this.Connection.GetBoolOption(CacheFeature.GroupColumnsByTable, false);
            }
            if (groupColumns)
            {
                // MergeColumns stores each table group separately; the filtered array it returns
                // is not used here.
                this.MergeColumns(columns, cache, catalog, schema, table);
            }
            else
            {
                // Without grouping, the whole array goes to the store under the given names as it
                // is.
                cache.d(catalog, schema, table, columns);
            }
        }

        public void SetColumnsByRestriction(ClientInfo identifier, ColumnInfo[] columns)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            bool groupColumns;
            if (KeywordHelper.na((string[])this.Connection.GetOption(CacheFeature.FullMetadataTypes), "Columns") > -1)
            {
                groupColumns = true;
            }
            else
            {
                groupColumns = this.Connection.GetBoolOption(CacheFeature.GroupColumnsByTable, false);
            }
            // Same flow as SetColumns, with the three names read from the identifier by f, R and
            // v.
            string catalog = identifier.f();
            string schema = identifier.R();
            string table = identifier.v();
            if (groupColumns)
            {
                this.MergeColumns(columns, cache, catalog, schema, table);
            }
            else
            {
                cache.d(catalog, schema, table, columns);
            }
        }

        public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            if (cache.X(CacheMetadataKind.Parameters, catalog, schema, procedure))
            {
                throw new MetadataException("Expired", "Procedures");
            }
            ProcedureParameterInfo[] result = cache.n(catalog, schema, procedure);
            return result;
        }

        public override void SetProcedureParameters(string catalog, string schema, string procedure, ProcedureParameterInfo[] parameters)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // Parameters and indexes are stored with no Complete or Partial mark, unlike tables
            // and procedures.
            cache.u(catalog, schema, procedure, parameters);
        }

        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            if (cache.X(CacheMetadataKind.Indexes, catalog, schema, table))
            {
                throw new MetadataException("Expired", "Indexes");
            }
            IndexInfo[] result = cache.q(catalog, schema, table);
            return result;
        }

        public override void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            cache.c(catalog, schema, table, indexes);
        }

        public override object GetMetaDataCollection(string objectType, string catalog, string schema, string name)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // The literal is on the left, so a null objectType matches nothing and the method
            // returns null instead of throwing. Each match is exact and case-sensitive.
            if ("CATALOG".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Catalogs, catalog, schema, name);
            }

            if ("SCHEMA".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Schemas, catalog, schema, name);
            }

            if ("TABLE".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Tables, catalog, schema, name);
            }

            if ("VIEW".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Views, catalog, schema, name);
            }

            if ("PROCEDURE".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Procedures, catalog, schema, name);
            }

            if ("COLUMNS".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Columns, catalog, schema, name);
            }

            if ("INDEXES".Equals(objectType))
            {
                return cache.f(CacheMetadataKind.Indexes, catalog, schema, name);
            }

            // Any objectType outside the eight listed names returns null.
            return "PARAMETERS".Equals(objectType) ? ((object)cache.f(CacheMetadataKind.Parameters, catalog, schema, name)) : ((object)null);
        }

        public override object GetMetaDataCollectionValues(string objectType, string catalog, string schema, string name)
        {
            MetaCache2 cache = this.GetOrCreateCache();
            // Same mapping as GetMetaDataCollection, but each kind goes through E instead of f.
            if ("CATALOG".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Catalogs, catalog, schema, name);
            }

            if ("SCHEMA".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Schemas, catalog, schema, name);
            }

            if ("TABLE".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Tables, catalog, schema, name);
            }

            if ("VIEW".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Views, catalog, schema, name);
            }

            if ("PROCEDURE".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Procedures, catalog, schema, name);
            }

            if ("COLUMNS".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Columns, catalog, schema, name);
            }

            if ("INDEXES".Equals(objectType))
            {
                return cache.E(CacheMetadataKind.Indexes, catalog, schema, name);
            }

            return "PARAMETERS".Equals(objectType) ? ((object)cache.E(CacheMetadataKind.Parameters, catalog, schema, name)) : ((object)null);
        }

        private int GetCacheDuration(int defaultDuration)
        {
            string setting;
            // The setting is read once and tested with Qk; when Qk holds, the default is returned
            // without parsing.
            if (KeywordHelper.Qk(setting = this.Connection.GetStringSetting("schemacacheduration")))
            {
                return defaultDuration;
            }
            int duration;
            try
            {
                // nm also receives the default. Only a ProviderException from it is caught; it is
                // logged at level 3 under "META" and turned into the default.
                duration = KeywordHelper.nm(setting, defaultDuration);
            }
            catch (ProviderException)
            {
                this.Connection.LogMessage("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
                return defaultDuration;
            }
            return duration;
        }

        private string GetCacheKey()
        {
            string key;
            // The key is built once and kept in CacheKey, so later calls reuse it without scanning
            // the options again.
            if (KeywordHelper.Qk(CacheKey))
            {
                CacheKey = BuildCacheKey();
            }

            key = CacheKey;
            return key;
        }

        private string BuildCacheKey()
        {
            // The key starts from BuildOAuthString, and options from the connection's name list
            // are appended to it.
            string cs = this.Connection.BuildOAuthString();
            bool oauthOff = KeywordHelper.nF("OFF", this.Connection.GetStringSetting("initiateoauth"));
            using (ColumnEnumerator<string> names = this.Connection.GetAllNames().k())
            {
                while (names.MoveNext())
                {
                    string name = names.Current;
                    // Names beginning with "_persist_" never affect the key.
                    if (name.StartsWith("_persist_"))
                    {
                        continue;
                    }
                    bool logged = this.Connection.IsLoggedOption(name);
                    // Credential options are skipped unless the nF test of "OFF" against
                    // initiateoauth holds and IsLoggedOption is true for the name.
                    if (this.Connection.IsCredentialOption(name) && !(oauthOff && logged))
                    {
                        continue;
                    }
                    object value = this.Connection.GetSetting(name);
                    // Only non-string values are appended, as their hash codes. An Int32 option
                    // named Timeout set to 30 adds ";Timeout=30", because an Int32 hashes to its
                    // own value.
                    if (!(value is string))
                    {
                        cs = string.Concat(cs, ";", name, "=", value.GetHashCode());
                    }
                }
            }

            // Upper-casing makes keys that differ only in letter case share one store.
            string key = cs.ToUpper();
            return key;
        }

        internal MetaCache2 GetOrCreateCache()
        {
            string key = GetCacheKey();
            // The first lookup takes no lock. Only a null result takes the lock, and ContainsKey
            // is then checked again so threads racing on one key end up sharing a single
            // MetaCache2.
            MetaCache2 cache = caches.L(key);
            if (cache is null)
            {
                lock (caches)
                {
                    if (caches.ContainsKey(key))
                    {
                        cache = caches.L(key);
                    }
                    else
                    {
                        // The new store gets this connection and the duration read at
                        // construction, and is passed to L under the key.
                        cache = new MetaCache2(this.Connection, cacheDuration);
                        caches.L(key, cache);
                    }
                }
            }

            return cache;
        }

        private ColumnInfo[] MergeColumns(ColumnInfo[] columns, MetaCache2 cache, string catalog, string schema, string table)
        {
            RowList<ColumnInfo> matching = new RowList<ColumnInfo>();
            // Each group holds the columns of one table key.
            SortedColumnGroups<string, RowList<ColumnInfo>> groups = GroupColumnsByTable(columns);
            foreach (string key in groups.Keys)
            {
                RowList<ColumnInfo> group = groups.Hm(key);
                if (cache != null)
                {
                    // Every group is stored under the names M, f and d return for its first
                    // column, whether or not it passes the filters below.
                    cache.d(group.Nx(0).M(), group.Nx(0).f(), group.Nx(0).d(), group.R(typeof(ColumnInfo)));
                }

                // A filter passes when Qk holds for it, or when nF accepts it against the first
                // column's value. So every table in the input is stored, while the returned array
                // keeps only groups that pass all three filters.
                if ((KeywordHelper.Qk(catalog) || KeywordHelper.nF(group.Nx(0).M(), catalog)) && (KeywordHelper.Qk(schema) || KeywordHelper.nF(group.Nx(0).f(), schema)) && (KeywordHelper.Qk(table) || KeywordHelper.nF(group.Nx(0).d(), table)))
                {
                    matching.y(group);
                }
            }

            ColumnInfo[] array = matching.R(typeof(ColumnInfo));
            return array;
        }

        private SortedColumnGroups<string, RowList<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] columns)
        {
            // CurrentCultureIgnoreCase puts keys that differ only in case into one group.
            SortedColumnGroups<string, RowList<ColumnInfo>> groups = new SortedColumnGroups<string, RowList<ColumnInfo>>(StringComparer.CurrentCultureIgnoreCase);
            foreach (ColumnInfo column in columns)
            {
                // lastTableKey is an instance field and is not cleared after the loop, so the
                // first column of a later call is compared with the last key of the previous call.
                if (this.lastTableKey == null)
                {
                    this.lastTableKey = MetaCache2.X(column.M(), column.f(), column.d());
                }
                else if (this.IsDifferentTable(column.M(), column.f(), column.d()))
                {
                    this.lastTableKey = MetaCache2.X(column.M(), column.f(), column.d());
                }

                if (groups.ContainsKey(this.lastTableKey))
                {
                    groups.Hm(this.lastTableKey).Add(column);
                    continue;
                }

                RowList<ColumnInfo> group = new RowList<ColumnInfo>();
                group.Add(column);
                groups.xH(this.lastTableKey, group);
            }

            SortedColumnGroups<string, RowList<ColumnInfo>> result = groups;

            return result;
        }

        /// <summary>
        /// Walks the key backward from its end against table, then schema, then catalog. It skips
        /// every '\0' in the key and compares each other key character with the upper-cased name
        /// character. Running out of key, or any mismatch, returns true. table must be non-null,
        /// since its Length is read.
        /// </summary>
        private bool IsDifferentTable(string catalog, string schema, string table)
        {
            int nameIndex = table.Length - 1;
            int keyIndex = this.lastTableKey.Length - 1;
            // Example: key "ORDERS" and table "orders" match all six characters, leaving keyIndex
            // at -1. Key "ORDERS" and table "ders" match four, leaving keyIndex at 1 on 'R'.
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char c = this.lastTableKey[keyIndex];
                if (c == '\0')
                {
                    keyIndex--;
                    continue;
                }

                if (c != char.ToUpper(table[nameIndex]))
                {
                    return true;
                }

                nameIndex--;
                keyIndex--;
            }

            // With no schema and no catalog, the key still counts as a different table if
            // characters other than '\0' remain before the table part.
            if (KeywordHelper.Qk(schema) && KeywordHelper.Qk(catalog))
            {
                // For the examples above, -1 gives false (same table) and index 1 on 'R' gives
                // true. A keyIndex of 0 also gives false.
                return keyIndex > 0 && this.lastTableKey[keyIndex] != '\0';
            }

            // When Qk holds for the schema but not the catalog, the schema contributes no
            // characters and the walk goes straight to the catalog part.
            nameIndex = KeywordHelper.Qk(schema) ? -1 : schema.Length - 1;
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char c = this.lastTableKey[keyIndex];
                if (c == '\0')
                {
                    keyIndex--;
                    continue;
                }

                if (c != char.ToUpper(schema[nameIndex]))
                {
                    return true;
                }

                nameIndex--;
                keyIndex--;
            }

            // Once the schema part is consumed, the same leftover rule decides when Qk holds for
            // the catalog.
            if (KeywordHelper.Qk(catalog))
            {
                return keyIndex > 0 && this.lastTableKey[keyIndex] != '\0';
            }

            nameIndex = catalog.Length - 1;
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char c = this.lastTableKey[keyIndex];
                if (c == '\0')
                {
                    keyIndex--;
                    continue;
                }

                if (c != char.ToUpper(catalog[nameIndex]))
                {
                    return true;
                }

                nameIndex--;
                keyIndex--;
            }

            // After the catalog, any non-'\0' character left above index 0 means the key has more
            // parts than the names given.
            return keyIndex > 0 && this.lastTableKey[keyIndex] != '\0';
        }

        /// <summary>
        /// Passed to each MetaCache2 this instance creates.
        /// </summary>
        private int cacheDuration;

        /// <summary>
        /// Holds the table key of the most recently grouped column and is read by IsDifferentTable.
        /// </summary>
        private string lastTableKey;

        /// <summary>
        /// Built once per instance from the connection's options; instances with equal keys share
        /// one entry in caches.
        /// </summary>
        protected internal string CacheKey;

        protected internal SageConnection Connection;

        /// <summary>
        /// Static, so it is shared by all instances in the process. Writes in these methods happen
        /// under a lock on the map, while the first read in GetOrCreateCache takes no lock.
        /// </summary>
        private static ColumnMap<string, MetaCache2> caches = new ColumnMap<string, MetaCache2>();
    }
}
