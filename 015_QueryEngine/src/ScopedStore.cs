/*
 * Caches database metadata for one default catalog and schema. Catalogs, schemas, views, tables
 * and procedures live in a StoreRoot tree of StoreNode and ResultCache objects. The Set methods
 * write into that tree and the Get methods read from it, and a read returns null whenever the tree
 * cannot answer in full. Columns, indexes and procedure parameters sit instead in three flat maps
 * keyed by BuildKey over catalog, schema and name. ApplyState records how complete a level is,
 * RegisterCache forwards to StoreRoot.ApplyOperation or rebuilds a flat map, and ResetIfExpired
 * starts everything over once StoreRoot.IsExpired reports true.
 */
using System;
using MetadataKind = QueryEngine.CachingMetadataQuery.MetadataKind;
using CacheMode = QueryEngine.CachingMetadataQuery.CacheMode;

namespace QueryEngine
{
    /// <summary>
    /// referenceCount starts at 1 in the constructor, and only Retain and Release change it.
    /// </summary>
    internal sealed class ScopedStore
    {

        /// <summary>
        /// Used when a schema argument is null, or when the QueryAllSchemas lookup returns false.
        /// It may itself be null, and a null schema makes tree reads cover every schema of the
        /// chosen catalogs.
        /// </summary>
        private string defaultSchema;

        /// <summary>
        /// Plays the same role for catalogs. If it is null and a null catalog reaches the tree, the
        /// request applies to every catalog node.
        /// </summary>
        private string defaultCatalog;

        /// <summary>
        /// Also serves as the lock object handed out by GetRoot, so when ResetIfExpired replaces
        /// it, later callers lock a different object.
        /// </summary>
        private StoreRoot root;

        private int referenceCount;

        private int expirySeconds;

        /// <summary>
        /// Maps each BuildKey key to a lock object that GetLock creates on first request.
        /// ResetIfExpired keeps this map.
        /// </summary>
        private AliasMap<string, object> locks = new AliasMap<string, object>();

        private AliasMap<string, CacheItem> indexEntries = new AliasMap<string, CacheItem>();

        /// <summary>
        /// Read by GetMethods, written by StoreColumns, and replaced by a clone in RegisterCache
        /// for kind Columns. The index and parameter maps next to it work the same way.
        /// </summary>
        private AliasMap<string, CacheItem> columnEntries = new AliasMap<string, CacheItem>();

        private AliasMap<string, CacheItem> parameterEntries = new AliasMap<string, CacheItem>();

        /// <summary>
        /// A new store starts with an empty tree in state None, so list queries return null until
        /// ApplyState marks levels Complete.
        /// </summary>
        public ScopedStore(string catalog, string schema, int expirySeconds)
        {
            defaultSchema = schema;
            defaultCatalog = catalog;
            root = new StoreRoot();
            this.expirySeconds = expirySeconds;
            referenceCount = 1;
        }

        /// <summary>
        /// Tree map keys are upper-cased, so "Sales" and "SALES" give the same key "SALES". A null
        /// key is turned into an empty string first, so null and an empty name share one key.
        /// </summary>
        public static string NormalizeKey(string key)
        {
            string normalized = key == null ? "" : key.ToUpper();
            return normalized;
        }

        /// <summary>
        /// Each part is given to builder.Ys only when StringHelper.Ev does not hold for it, but a
        /// "\0" goes to builder.Ys after every part. An omitted part therefore still leaves its
        /// separator, and the three slots keep their places. GetMethods relies on this when it
        /// builds prefixes.
        /// </summary>
        public static string BuildKey(string catalog, string schema, string name)
        {
            TextBuilder builder = new TextBuilder();
            if (!StringHelper.Ev(catalog))
            {
                builder.Ys(catalog);
            }

            builder.Ys("\0");
            if (!StringHelper.Ev(schema))
            {
                builder.Ys(schema);
            }

            builder.Ys("\0");
            if (!StringHelper.Ev(name))
            {
                builder.Ys(name);
            }

            builder.Ys("\0");
            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// Every catalog given gets a fresh StoreNode. The root's state is left as it was.
        /// </summary>
        public void LoadDefinitions(CatalogInfo[] catalogs)
        {
            root.LoadNodes(catalogs);
        }

        /// <summary>
        /// Returns null unless the root state is Complete, because a catalog-wide listing is only
        /// answered from a complete tree. Otherwise it returns the definition of every catalog
        /// node.
        /// </summary>
        public CatalogInfo[] GetDefinitions()
        {
            Off<object> values = root.CollectValues(MetadataKind.Catalogs, (string)null, (string)null, (string)null);
            if (values == null)
            {
                return null;
            }

            CatalogInfo[] result = new CatalogInfo[values.S()];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = (CatalogInfo)values.PQ(index);
            }

            return result;
        }

        /// <summary>
        /// Each item goes under the Schemas level, keyed by item.y(). Its catalog is item.M() when
        /// StringHelper.Ev does not hold for it, otherwise the argument, otherwise defaultCatalog.
        /// A later item with the same key replaces the earlier one.
        /// </summary>
        public void SetValues(string catalog, CatalogItem[] items)
        {
            for (int index = 0; index < items.Length; index++)
            {
                CatalogItem item = items[index];
                string catalogName = ResolveCatalog(catalog, item.M());
                string schemaName = item.y();
                root.AddValue(MetadataKind.Schemas, catalogName, null, schemaName, item);
            }
        }

        /// <summary>
        /// No default is substituted here. A null catalog needs the root to be Complete, and each
        /// node must be Complete to list all its schemas; otherwise null is returned.
        /// </summary>
        public CatalogItem[] GetValues(string catalog)
        {
            Off<object> values = root.CollectValues(MetadataKind.Schemas, catalog, (string)null, (string)null);
            if (values == null)
            {
                return null;
            }

            CatalogItem[] result = new CatalogItem[values.S()];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = (CatalogItem)values.PQ(index);
            }

            return result;
        }

        /// <summary>
        /// Records go to the Views level under record.S(). Catalog and schema come from the record
        /// where usable, then from the arguments, then from the defaults.
        /// </summary>
        public void SetAttributes(string catalog, string schema, MetadataRecord[] records)
        {
            for (int index = 0; index < records.Length; index++)
            {
                MetadataRecord record = records[index];
                string catalogName = ResolveCatalog(catalog, record.W());
                string schemaName = ResolveSchema(schema, record.F());
                root.AddValue(MetadataKind.Views, catalogName, schemaName, record.S(), record);
            }
        }

        /// <summary>
        /// Unless the QueryAllCatalogs lookup returns true, the catalog argument is discarded in
        /// favor of defaultCatalog. The same holds for schema with QueryAllSchemas, so by default
        /// only the store's own catalog and schema are read. Null means a level on the path was not
        /// Complete, a node or schema was absent, or some ResultCache returned null.
        /// </summary>
        public MetadataRecord[] GetAttributes(string catalog, string schema, string name)
        {
            if (!ConfigurationLookup.v.j(SettingKey.QueryAllCatalogs, false))
            {
                catalog = defaultCatalog;
            }

            if (!ConfigurationLookup.v.j(SettingKey.QueryAllSchemas, false))
            {
                schema = defaultSchema;
            }

            Off<object> values = root.CollectValues(MetadataKind.Views, catalog, schema, name);
            if (values == null)
            {
                return null;
            }

            MetadataRecord[] result = new MetadataRecord[values.S()];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = (MetadataRecord)values.PQ(index);
            }

            return result;
        }

        /// <summary>
        /// Uses the same routing as SetAttributes, but into the Tables level that GetFields and
        /// GetFieldsExcept read.
        /// </summary>
        public void SetFields(string catalog, string schema, MetadataRecord[] records)
        {
            for (int index = 0; index < records.Length; index++)
            {
                MetadataRecord record = records[index];
                string catalogName = ResolveCatalog(catalog, record.W());
                string schemaName = ResolveSchema(schema, record.F());
                root.AddValue(MetadataKind.Tables, catalogName, schemaName, record.S(), record);
            }
        }

        /// <summary>
        /// Reads the Tables level like GetFields, then keeps a record when types is null or
        /// StringHelper.mF(types, record.j()) holds. An empty outcome is returned as null, which is
        /// the same value as a cache miss.
        /// </summary>
        public MetadataRecord[] GetFieldsExcept(string catalog, string schema, string name, string[] types)
        {
            if (!ConfigurationLookup.v.j(SettingKey.QueryAllCatalogs, false))
            {
                catalog = defaultCatalog;
            }

            if (!ConfigurationLookup.v.j(SettingKey.QueryAllSchemas, false))
            {
                schema = defaultSchema;
            }

            Off<object> values = root.CollectValues(MetadataKind.Tables, catalog, schema, name);
            if (values == null)
            {
                return null;
            }

            Off<MetadataRecord> matches = new Off<MetadataRecord>(values.S());
            for (int index = 0; index < values.S(); index++)
            {
                MetadataRecord record = (MetadataRecord)values.PQ(index);
                if (types == null || StringHelper.mF(types, record.j()))
                {
                    matches.Add(record);
                }
            }

            if (matches.S() == 0)
            {
                return null;
            }

            return matches.p();
        }

        /// <summary>
        /// Applies the same catalog and schema override as GetAttributes and reads the Tables level
        /// without filtering.
        /// </summary>
        public MetadataRecord[] GetFields(string catalog, string schema, string name)
        {
            if (!ConfigurationLookup.v.j(SettingKey.QueryAllCatalogs, false))
            {
                catalog = defaultCatalog;
            }

            if (!ConfigurationLookup.v.j(SettingKey.QueryAllSchemas, false))
            {
                schema = defaultSchema;
            }

            Off<object> values = root.CollectValues(MetadataKind.Tables, catalog, schema, name);
            if (values == null)
            {
                return null;
            }

            MetadataRecord[] result = new MetadataRecord[values.S()];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = (MetadataRecord)values.PQ(index);
            }

            return result;
        }

        /// <summary>
        /// Procedures go to the Procedures level under procedure.U(). Catalog comes from
        /// procedure.e() and schema from procedure.t() when usable.
        /// </summary>
        public void SetEvents(string catalog, string schema, ProcedureInfo[] procedures)
        {
            for (int index = 0; index < procedures.Length; index++)
            {
                ProcedureInfo procedure = procedures[index];
                string catalogName = ResolveCatalog(catalog, procedure.e());
                string schemaName = ResolveSchema(schema, procedure.t());
                root.AddValue(MetadataKind.Procedures, catalogName, schemaName, procedure.U(), procedure);
            }
        }

        /// <summary>
        /// Follows the same override and null rules as GetAttributes, on the Procedures level.
        /// </summary>
        public ProcedureInfo[] GetEvents(string catalog, string schema, string name)
        {
            if (!ConfigurationLookup.v.j(SettingKey.QueryAllCatalogs, false))
            {
                catalog = defaultCatalog;
            }

            if (!ConfigurationLookup.v.j(SettingKey.QueryAllSchemas, false))
            {
                schema = defaultSchema;
            }

            Off<object> values = root.CollectValues(MetadataKind.Procedures, catalog, schema, name);
            if (values == null)
            {
                return null;
            }

            ProcedureInfo[] result = new ProcedureInfo[values.S()];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = (ProcedureInfo)values.PQ(index);
            }

            return result;
        }

        /// <summary>
        /// Unlike the tree getters, this ignores the settings: a null catalog or schema takes the
        /// default, and a non-null one is kept. With a table name, the result is one exact flat
        /// entry, or null if none was stored. An empty array stored by StoreMethods comes back as
        /// an empty array, not null.
        /// </summary>
        public ColumnDefinition[] GetMethods(string catalog, string schema, string table)
        {
            if (catalog == null)
            {
                catalog = defaultCatalog;
            }

            if (schema == null)
            {
                schema = defaultSchema;
            }

            string key = BuildKey(catalog, schema, table);
            if (table != null)
            {
                if (!columnEntries.ContainsKey(key))
                {
                    return null;
                }

                CacheItem item = columnEntries.U(key);
                return (ColumnDefinition[])item.Value;
            }

            // Without a table name, the columns of every entry whose key passes StringHelper.F
            // against a prefix are gathered. Null is returned when no entry passes.
            Off<ColumnDefinition> columns = null;
            string prefix;
            // The length given to TextUtil.t is the key length less one for each empty slot. That
            // is 1 when catalog and schema are known, 2 when only catalog is, and 3 when catalog
            // is null. When catalog is null the schema is never used, so every entry is gathered.
            if (catalog != null)
            {
                if (schema != null)
                {
                    prefix = BuildKey(catalog, schema, (string)null);
                    prefix = TextUtil.t(prefix, 0, prefix.Length - 1);
                }
                else
                {
                    prefix = BuildKey(catalog, (string)null, (string)null);
                    prefix = TextUtil.t(prefix, 0, prefix.Length - 2);
                }
            }
            else
            {
                prefix = BuildKey(catalog, (string)null, (string)null);
                prefix = TextUtil.t(prefix, 0, prefix.Length - 3);
            }

            IValueHolder keys = columnEntries.q();
            while (keys.YK())
            {
                string entryKey = (string)keys.Yg();
                if (StringHelper.F(entryKey, prefix, false))
                {
                    if (columns == null)
                    {
                        columns = new Off<ColumnDefinition>();
                    }

                    ColumnDefinition[] entryColumns = (ColumnDefinition[])columnEntries.U(entryKey).Value;
                    foreach (ColumnDefinition column in entryColumns)
                    {
                        columns.Add(column);
                    }
                }
            }

            return columns == null ? null : columns.p();
        }

        public ProcedureParameterInfo[] GetListeners(string catalog, string schema, string procedure)
        {
            if (catalog == null)
            {
                catalog = defaultCatalog;
            }

            if (schema == null)
            {
                schema = defaultSchema;
            }

            string key = BuildKey(catalog, schema, procedure);
            if (!parameterEntries.ContainsKey(key))
            {
                return null;
            }

            CacheItem item = parameterEntries.U(key);
            return (ProcedureParameterInfo[])item.Value;
        }

        public IndexSchemaRow[] GetProperties(string catalog, string schema, string table)
        {
            if (catalog == null)
            {
                catalog = defaultCatalog;
            }

            if (schema == null)
            {
                schema = defaultSchema;
            }

            string key = BuildKey(catalog, schema, table);
            if (!indexEntries.ContainsKey(key))
            {
                return null;
            }

            CacheItem item = indexEntries.U(key);
            return (IndexSchemaRow[])item.Value;
        }

        /// <summary>
        /// A null or empty list is still cached as an empty array, so a later GetProperties returns
        /// that array instead of null. Otherwise the catalog and schema come from the first row,
        /// and all rows share that one key.
        /// </summary>
        public void StorePropertyList(string catalog, string schema, string table, IndexSchemaRow[] indexes)
        {
            string key;
            if (indexes == null || indexes.Length == 0)
            {
                key = BuildKey(ResolveCatalog(catalog, (string)null), ResolveSchema(schema, (string)null), table);
                StoreIndexes(key, new IndexSchemaRow[0]);
            }
            else
            {
                key = BuildKey(ResolveCatalog(catalog, indexes[0].x()), ResolveSchema(schema, indexes[0].S()), table);
                StoreIndexes(key, indexes);
            }
        }

        /// <summary>
        /// Null or empty input caches an empty array under a key built from the arguments and
        /// defaults, as StorePropertyList does.
        /// </summary>
        public void StoreMethods(string catalog, string schema, string table, ColumnDefinition[] columns)
        {
            string key;
            if (columns == null || columns.Length == 0)
            {
                key = BuildKey(ResolveCatalog(catalog, (string)null), ResolveSchema(schema, (string)null), table);
                StoreColumns(key, new ColumnDefinition[0]);
                return;
            }

            // Grouping is used when the columns may span several tables: no table name was given,
            // or a null catalog or schema met a QueryAll lookup that returns true. Each column is
            // then keyed by its own catalog, schema and table. For example, columns of ORDERS and
            // ITEMS in one call become two flat entries that GetMethods can read one table at a
            // time.
            bool groupByTable = table == null
                || (catalog == null && ConfigurationLookup.v.j(SettingKey.QueryAllCatalogs, false))
                || (schema == null && ConfigurationLookup.v.j(SettingKey.QueryAllSchemas, false));
            if (groupByTable)
            {
                AliasMap<string, Off<ColumnDefinition>> groups = new AliasMap<string, Off<ColumnDefinition>>();
                foreach (ColumnDefinition column in columns)
                {
                    string catalogName = ResolveCatalog(catalog, column.o());
                    string schemaName = ResolveSchema(schema, column.a());
                    string tableName = column.d();
                    string columnKey = BuildKey(catalogName, schemaName, tableName);
                    Off<ColumnDefinition> group;
                    if (groups.ContainsKey(columnKey))
                    {
                        group = groups.U(columnKey);
                    }
                    else
                    {
                        group = new Off<ColumnDefinition>();
                        groups.j(columnKey, group);
                    }

                    group.Add(column);
                }

                IValueHolder keys = groups.q();
                while (keys.YK())
                {
                    key = (string)keys.Yg();
                    Off<ColumnDefinition> group = groups.U(key);
                    StoreColumns(key, group.p());
                }
            }
            else
            {
                // For a single table, the whole array goes under one key built from the first
                // column's catalog and schema and the table argument.
                key = BuildKey(ResolveCatalog(catalog, columns[0].o()), ResolveSchema(schema, columns[0].a()), table);
                StoreColumns(key, columns);
            }
        }

        /// <summary>
        /// Mirrors StorePropertyList for procedure parameters, taking catalog and schema from the
        /// first parameter when there is one.
        /// </summary>
        public void StoreListeners(string catalog, string schema, string procedure, ProcedureParameterInfo[] parameters)
        {
            string key;
            if (parameters == null || parameters.Length == 0)
            {
                key = BuildKey(ResolveCatalog(catalog, (string)null), ResolveSchema(schema, (string)null), procedure);
                StoreParameters(key, new ProcedureParameterInfo[0]);
            }
            else
            {
                key = BuildKey(ResolveCatalog(catalog, parameters[0].a()), ResolveSchema(schema, parameters[0].p()), procedure);
                StoreParameters(key, parameters);
            }
        }

        /// <summary>
        /// Catalogs sets the root's mode, Schemas sets one or all catalog nodes, and Tables, Views
        /// and Procedures set the per-schema caches. Any other kind matches no branch and changes
        /// nothing.
        /// </summary>
        public void ApplyState(MetadataKind kind, string catalog, string schema, CacheMode mode)
        {
            if (kind == MetadataKind.Catalogs)
            {
                SetRootMode(mode);
            }
            else if (kind == MetadataKind.Schemas)
            {
                SetCatalogMode(catalog, mode);
            }
            else if (kind == MetadataKind.Tables)
            {
                MarkFields(catalog, schema, mode);
            }
            else if (kind == MetadataKind.Views)
            {
                MarkAttributes(catalog, schema, mode);
            }
            else if (kind == MetadataKind.Procedures)
            {
                MarkEvents(catalog, schema, mode);
            }
        }

        /// <summary>
        /// If the current root has expired, it and the three flat maps are replaced together while
        /// its lock is held. The new root starts in None, so list queries return null until
        /// ApplyState runs again.
        /// </summary>
        public void ResetIfExpired()
        {
            object sync = GetRoot(MetadataKind.Catalogs, (string)null, (string)null, (string)null);
            lock (sync)
            {
                if (root.IsExpired(expirySeconds))
                {
                    root = new StoreRoot();
                    indexEntries = new AliasMap<string, CacheItem>();
                    columnEntries = new AliasMap<string, CacheItem>();
                    parameterEntries = new AliasMap<string, CacheItem>();
                }
            }
        }

        /// <summary>
        /// NormalizeParts narrows the request first. Catalogs always reaches
        /// StoreRoot.ApplyOperation with a null catalog, which resets the whole tree. Schemas keeps
        /// only the catalog. Tables, Views and Procedures lose the name, so a whole schema level is
        /// affected.
        /// </summary>
        public void RegisterCache(MetadataKind kind, string catalog, string schema, string name)
        {
            string[] parts = NormalizeParts(kind, catalog, schema, name);
            object sync = GetRoot(kind, catalog, schema, name);
            string key;
            switch (kind)
            {
                case MetadataKind.Catalogs:
                case MetadataKind.Schemas:
                case MetadataKind.Tables:
                case MetadataKind.Views:
                case MetadataKind.Procedures:
                    lock (sync)
                    {
                        root.ApplyOperation(kind, parts[0], parts[1], parts[2]);
                    }
                    break;
                case MetadataKind.Columns:
                    key = BuildKey(parts[0], parts[1], parts[2]);
                    // The unlocked ContainsKey check skips the lock when the key is absent. The
                    // check is repeated under the lock, and then the field is replaced by a clone
                    // on which k(key) was called.
                    if (columnEntries.ContainsKey(key))
                    {
                        lock (sync)
                        {
                            if (columnEntries.ContainsKey(key))
                            {
                                AliasMap<string, CacheItem> copy = (AliasMap<string, CacheItem>)columnEntries.Clone();
                                copy.k(key);
                                columnEntries = copy;
                            }
                        }
                    }
                    break;
                case MetadataKind.Indexes:
                    key = BuildKey(parts[0], parts[1], parts[2]);
                    if (indexEntries.ContainsKey(key))
                    {
                        lock (sync)
                        {
                            if (indexEntries.ContainsKey(key))
                            {
                                AliasMap<string, CacheItem> copy = (AliasMap<string, CacheItem>)indexEntries.Clone();
                                copy.k(key);
                                indexEntries = copy;
                            }
                        }
                    }
                    break;
                case MetadataKind.ProcedureParameters:
                    key = BuildKey(parts[0], parts[1], parts[2]);
                    if (parameterEntries.ContainsKey(key))
                    {
                        lock (sync)
                        {
                            if (parameterEntries.ContainsKey(key))
                            {
                                AliasMap<string, CacheItem> copy = (AliasMap<string, CacheItem>)parameterEntries.Clone();
                                copy.k(key);
                                parameterEntries = copy;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates each lock object under lock(locks), with a second ContainsKey check so that a
        /// key another caller has just filled does not get a second object. NormalizeParts drops
        /// the name for tree kinds, so all tables of one schema share a lock, while Columns keys
        /// keep the table name.
        /// </summary>
        public object GetLock(MetadataKind kind, string catalog, string schema, string name)
        {
            string[] parts = NormalizeParts(kind, catalog, schema, name);
            string key = BuildKey(parts[0], parts[1], parts[2]);
            if (!locks.ContainsKey(key))
            {
                lock (locks)
                {
                    if (!locks.ContainsKey(key))
                    {
                        locks.j(key, new object());
                    }
                }
            }

            return locks.U(key);
        }

        /// <summary>
        /// Ignores its arguments and returns whichever root is current.
        /// </summary>
        public object GetRoot(MetadataKind kind, string catalog, string schema, string name)
        {
            object sync = root;
            return sync;
        }

        public void Retain()
        {
            referenceCount++;
        }

        public void Release()
        {
            referenceCount--;
        }

        /// <summary>
        /// Wraps the array in a CacheItem with Timestamp from Clock.F() and passes it to
        /// columnEntries.j under key. StoreIndexes and StoreParameters do the same for their own
        /// maps.
        /// </summary>
        private void StoreColumns(string key, ColumnDefinition[] columns)
        {
            CacheItem item = new CacheItem();
            item.Value = columns;
            item.Timestamp = Clock.F();
            columnEntries.j(key, item);
        }

        private void StoreIndexes(string key, IndexSchemaRow[] indexes)
        {
            CacheItem item = new CacheItem();
            item.Value = indexes;
            item.Timestamp = Clock.F();
            indexEntries.j(key, item);
        }

        private void StoreParameters(string key, ProcedureParameterInfo[] parameters)
        {
            CacheItem item = new CacheItem();
            item.Value = parameters;
            item.Timestamp = Clock.F();
            parameterEntries.j(key, item);
        }

        /// <summary>
        /// A Complete root is never lowered here. Lowering it takes StoreRoot.ApplyOperation or a
        /// new root.
        /// </summary>
        private void SetRootMode(CacheMode mode)
        {
            if (root.state != CacheMode.Complete)
            {
                root.state = mode;
            }
        }

        /// <summary>
        /// A null catalog applies the mode to every node, and a named catalog missing from the tree
        /// is skipped. Nodes that are already Complete keep that state.
        /// </summary>
        private void SetCatalogMode(string catalog, CacheMode mode)
        {
            StoreNode node;
            if (catalog == null)
            {
                Off<StoreNode> nodes = root.GetAllNodes();
                for (int index = 0; index < nodes.S(); index++)
                {
                    node = nodes.PQ(index);
                    if (node.state != CacheMode.Complete)
                    {
                        node.state = mode;
                    }
                }
            }
            else
            {
                node = root.FindNode(catalog);
                if (node != null && node.state != CacheMode.Complete)
                {
                    node.state = mode;
                }
            }
        }

        /// <summary>
        /// A null catalog spreads the Views mode to every node; otherwise it goes to the named node
        /// if present. StoreNode.ApplyToChildren then chooses schemas in the same way.
        /// </summary>
        private void MarkAttributes(string catalog, string schema, CacheMode mode)
        {
            StoreNode node;
            if (catalog == null)
            {
                Off<StoreNode> nodes = root.GetAllNodes();
                for (int index = 0; index < nodes.S(); index++)
                {
                    node = nodes.PQ(index);
                    node.MarkAsAttribute(schema, mode);
                }
            }
            else
            {
                node = root.FindNode(catalog);
                if (node != null)
                {
                    node.MarkAsAttribute(schema, mode);
                }
            }
        }

        /// <summary>
        /// Uses the same fan-out as MarkAttributes, for the Tables level.
        /// </summary>
        private void MarkFields(string catalog, string schema, CacheMode mode)
        {
            StoreNode node;
            if (catalog == null)
            {
                Off<StoreNode> nodes = root.GetAllNodes();
                for (int index = 0; index < nodes.S(); index++)
                {
                    node = nodes.PQ(index);
                    node.MarkAsField(schema, mode);
                }
            }
            else
            {
                node = root.FindNode(catalog);
                if (node != null)
                {
                    node.MarkAsField(schema, mode);
                }
            }
        }

        /// <summary>
        /// Uses the same fan-out as MarkAttributes, for the Procedures level.
        /// </summary>
        private void MarkEvents(string catalog, string schema, CacheMode mode)
        {
            StoreNode node;
            if (catalog == null)
            {
                Off<StoreNode> nodes = root.GetAllNodes();
                for (int index = 0; index < nodes.S(); index++)
                {
                    node = nodes.PQ(index);
                    node.MarkAsEvent(schema, mode);
                }
            }
            else
            {
                node = root.FindNode(catalog);
                if (node != null)
                {
                    node.MarkAsEvent(schema, mode);
                }
            }
        }

        /// <summary>
        /// Starts from value, falls back to the argument when StringHelper.Ev holds for value, and
        /// falls back to defaultCatalog when Ev still holds. A record's own catalog therefore wins
        /// over the caller's.
        /// </summary>
        private string ResolveCatalog(string fallback, string value)
        {
            string result = value;
            if (StringHelper.Ev(value))
            {
                result = fallback;
            }

            if (StringHelper.Ev(result))
            {
                result = defaultCatalog;
            }

            return result;
        }

        /// <summary>
        /// Makes the same three-step choice for schemas, ending at defaultSchema.
        /// </summary>
        private string ResolveSchema(string fallback, string value)
        {
            string result = value;
            if (StringHelper.Ev(value))
            {
                result = fallback;
            }

            if (StringHelper.Ev(result))
            {
                result = defaultSchema;
            }

            return result;
        }

        /// <summary>
        /// Keeps only the parts that identify a cache level: nothing for Catalogs, the catalog for
        /// Schemas, catalog and schema for Tables, Views and Procedures, and all three for every
        /// other kind. Null catalog and schema are filled from the defaults wherever they are kept.
        /// </summary>
        private string[] NormalizeParts(MetadataKind kind, string catalog, string schema, string name)
        {
            switch (kind)
            {
                case MetadataKind.Catalogs:
                    name = null;
                    schema = null;
                    catalog = null;
                    break;
                case MetadataKind.Schemas:
                    catalog = (catalog != null ? catalog : defaultCatalog);
                    name = null;
                    schema = null;
                    break;
                case MetadataKind.Tables:
                case MetadataKind.Views:
                case MetadataKind.Procedures:
                    catalog = (catalog != null ? catalog : defaultCatalog);
                    schema = (schema != null ? schema : defaultSchema);
                    name = null;
                    break;
                case MetadataKind.ProcedureParameters:
                default:
                    catalog = (catalog != null ? catalog : defaultCatalog);
                    schema = (schema != null ? schema : defaultSchema);
                    break;
            }

            return new string[] { catalog, schema, name };
        }

    }

}
