/*
 * Keeps database metadata (catalogs, schemas, tables, procedures, columns, parameters, indexes,
 * primary keys and foreign keys) in memory, in one ScopedRegistry per connection key, held in a
 * static table that every instance shares. Each getter and setter first calls
 * GetOrCreateContainer, which upper-cases the connection's key and, under a lock on that table,
 * creates the registry on first use. Getters check HasEntries first and throw PairItem("Expired",
 * ...) when the check fails. Several setters also record with ApplyChange whether what they stored
 * is full or partial. QueryObjects drops entries by scope, Close discards every registry, and
 * Initialize and Reset2 call Acquire and Release on this key's registry when one exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace QueryEngine
{
    /// <summary>
    /// The instance holds no metadata of its own; everything lives in the shared Containers table,
    /// so two instances whose connections give the same upper-cased key read and write the same
    /// registry.
    /// </summary>
    internal sealed class MemoryMetadataStorage : SchemaReaderBase, ICatalogProvider, IExecutor
    {
        /// <summary>
        /// Value handed to every ScopedRegistry this instance creates; 3600 unless the
        /// schemacacheduration setting gives another value.
        /// </summary>
        private int cacheDuration;
        /// <summary>
        /// Grouping key of the last column seen by GroupByTable. It lives on the instance rather
        /// than in the call, so the first column of a later call is compared against the key the
        /// previous call left behind.
        /// </summary>
        private string lastKey;
        private ILogSink logSink;
        /// <summary>
        /// Upper-cased connection key that names this instance's registry in Containers; built once
        /// by ResolveCacheKey and reused afterwards.
        /// </summary>
        protected internal string CacheKey;
        /// <summary>
        /// The settings object the constructor receives, cast; every setting read in this class
        /// goes through it.
        /// </summary>
        protected internal DataConnection Connection;

        /// <summary>
        /// The order of steps matters: Connection must be assigned first, because ReadCacheDuration
        /// and ResolveCacheKey both read it. The settings object must be both a DataConnection and
        /// an AdapterOptions, or one of the casts throws InvalidCastException.
        /// </summary>
        public MemoryMetadataStorage(IConnectionSettings settings) : base(settings)
        {
            this.Connection = (DataConnection)settings;
            this.cacheDuration = this.ReadCacheDuration(3600);
            this.CacheKey = this.ResolveCacheKey();
            // If HQ gives null, Log and LogFormat skip all output, so the rest of the class never
            // checks the sink itself.
            this.logSink = ((AdapterOptions)settings).HQ();
        }

        /// <summary>
        /// Calls Acquire on this key's registry only if one already exists; unlike the getters and
        /// setters it never creates one. The early return inside try still releases the lock
        /// through finally.
        /// </summary>
        public override void Initialize()
        {
            bool lockTaken = false;
            SynchronizedTable<string, ScopedRegistry> containers = MemoryMetadataStorage.Containers;
            try
            {
                // lockTaken tells the finally block whether Enter actually took the lock, so Exit
                // is only called on a lock that was obtained.
                Monitor.Enter(containers, ref lockTaken);
                if (!MemoryMetadataStorage.Containers.ContainsKey(this.CacheKey))
                    return;
                ScopedRegistry registry = MemoryMetadataStorage.Containers.GetItem(this.CacheKey);
                registry.Acquire();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(containers);
            }
        }

        /// <summary>
        /// Counterpart of Initialize: calls Release on the existing registry for this key, and does
        /// nothing when Close or a ROOT request to QueryObjects has already removed it.
        /// </summary>
        public override void Reset2()
        {
            bool lockTaken = false;
            SynchronizedTable<string, ScopedRegistry> containers = MemoryMetadataStorage.Containers;
            try
            {
                Monitor.Enter(containers, ref lockTaken);
                if (!MemoryMetadataStorage.Containers.ContainsKey(this.CacheKey))
                    return;
                ScopedRegistry registry = MemoryMetadataStorage.Containers.GetItem(this.CacheKey);
                registry.Release();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(containers);
            }
        }

        /// <summary>
        /// Returns a fixed constant no matter how much is cached.
        /// </summary>
        public override long GetRowCount() => LongConstants.MaxUInt32;

        /// <summary>
        /// Chooses by scope what to drop. ROOT removes this key's whole registry from Containers.
        /// CATALOG or SCHEMA passes the Catalog level to registry.CacheKey and then calls Commit. A
        /// TABLE match passes the kinds named by type, and a PROCEDURE match passes Parameters. Any
        /// other scope, or a TABLE type outside the listed names, changes nothing.
        /// </summary>
        public override void QueryObjects(
          string catalog,
          string schema,
          string table,
          string scope,
          string type)
        {
            this.LogFormat(2, "MemoryMetadataStorage ", "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", table, type, catalog, schema);
            // The registry is fetched, and created if missing, before the scope is examined, so a
            // ROOT request for a key with no registry first creates one and then removes it again.
            ScopedRegistry registry = this.GetOrCreateContainer();
            // ROOT, CATALOG, SCHEMA and the type names are compared with case-sensitive
            // string.Equals, while TABLE and PROCEDURE go through StringUtil2.k.
            if (scope.Equals("ROOT"))
            {
                bool lockTaken = false;
                SynchronizedTable<string, ScopedRegistry> containers = MemoryMetadataStorage.Containers;
                try
                {
                    Monitor.Enter(containers, ref lockTaken);
                    if (!MemoryMetadataStorage.Containers.ContainsKey(this.CacheKey))
                        return;
                    // Only the table entry is removed. Any caller still holding the registry
                    // object keeps a valid reference to it, while the next GetOrCreateContainer
                    // builds a fresh one.
                    MemoryMetadataStorage.Containers.RemoveItem(this.CacheKey);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(containers);
                }
            }
            else if (scope.Equals("CATALOG") || scope.Equals("SCHEMA"))
            {
                // Catalog and schema requests ignore the catalog, schema and table arguments; null
                // is passed for all three.
                registry.CacheKey(MetadataKind.Catalog, null, null, null);
                registry.Commit();
            }
            else if (StringUtil2.k(scope, "TABLE"))
            {
                if (type.Equals("COLUMNS"))
                    registry.CacheKey(MetadataKind.Columns, catalog, schema, table);
                else if (type.Equals("INDEXES"))
                    registry.CacheKey(MetadataKind.Indexes, catalog, schema, table);
                else if (type.Equals("PRIMARYKEYS"))
                    registry.CacheKey(MetadataKind.PrimaryKeys, catalog, schema, table);
                else if (type.Equals("IMPORTED_FOREIGNKEYS"))
                    registry.CacheKey(MetadataKind.ImportedForeignKeys, catalog, schema, table);
                else if (type.Equals("EXPORTED_FOREIGNKEYS"))
                    registry.CacheKey(MetadataKind.ExportedForeignKeys, catalog, schema, table);
                else if (type.Equals("*"))
                {
                    // "*" passes each of the five table-level kinds in turn, the same as separate
                    // calls with COLUMNS, INDEXES, PRIMARYKEYS, IMPORTED_FOREIGNKEYS and
                    // EXPORTED_FOREIGNKEYS.
                    registry.CacheKey(MetadataKind.Columns, catalog, schema, table);
                    registry.CacheKey(MetadataKind.Indexes, catalog, schema, table);
                    registry.CacheKey(MetadataKind.PrimaryKeys, catalog, schema, table);
                    registry.CacheKey(MetadataKind.ImportedForeignKeys, catalog, schema, table);
                    registry.CacheKey(MetadataKind.ExportedForeignKeys, catalog, schema, table);
                }
            }
            else
            {
                // A scope that matches none of the branches ends here without touching the
                // registry; a PROCEDURE match passes the table argument with the Parameters kind.
                if (!StringUtil2.k(scope, "PROCEDURE"))
                    return;
                registry.CacheKey(MetadataKind.Parameters, catalog, schema, table);
            }
        }

        /// <summary>
        /// Drops the registries of every key, not just this instance's, by putting a new empty
        /// table into the static field. The lock is held on the table being replaced; calls that
        /// start afterwards read the static field again, so they lock and use the new table.
        /// </summary>
        public override void Close()
        {
            bool lockTaken = false;
            SynchronizedTable<string, ScopedRegistry> containers = MemoryMetadataStorage.Containers;
            try
            {
                Monitor.Enter(containers, ref lockTaken);
                MemoryMetadataStorage.Containers = new SynchronizedTable<string, ScopedRegistry>();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(containers);
            }
            this.Log(2, "MemoryMetadataStorage ", "Reset cached objects.");
        }

        /// <summary>
        /// Returns cached catalogs. Throws PairItem("Expired", "Catalogs") when the Catalog-level
        /// HasEntries check fails. A null from GetSourceItems is only logged and then returned as
        /// is, so callers must handle both outcomes.
        /// </summary>
        public override TypeNameKey[] GetSchemas()
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Catalog, null, null, null))
                throw new PairItem("Expired", "Catalogs");
            TypeNameKey[] cachedObjects = registry.GetSourceItems();
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached catalogs, count: {0}.", StringUtil.cd(cachedObjects.Length));
            else
                this.Log(3, "MemoryMetadataStorage ", "Retrieved cached catalogs failed.");
            return cachedObjects;
        }

        /// <summary>
        /// Stores the whole catalog list, then records the Catalog level as Full with null catalog,
        /// schema and table, since this method takes no filter.
        /// </summary>
        public override void SetSchemas(TypeNameKey[] catalogs)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            registry.AddSourceItems(catalogs);
            registry.ApplyChange(MetadataKind.Catalog, null, null, null, AccessLevel.Full);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached catalogs, count: {0}.", StringUtil.cd(catalogs.Length));
        }

        /// <summary>
        /// Returns the items SetColumns stored for one catalog, read through GetFields. The check
        /// before it is the Catalog-level one, not a per-catalog one, and its failure reports
        /// Schemas.
        /// </summary>
        public override NamedDescriptor[] GetColumns(string catalog)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Catalog, null, null, null))
                throw new PairItem("Expired", "Schemas");
            NamedDescriptor[] cachedObjects = registry.GetFields(catalog);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached schemas for '{0}', cached count: {1}.", catalog, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached schemas for '{0}' failed.", catalog);
            return cachedObjects;
        }

        /// <summary>
        /// Only a non-empty list is stored and changes the Catalog record. The Schema record for
        /// the catalog is written as Full even for an empty list, so an empty answer is recorded
        /// too.
        /// </summary>
        public override void SetColumns(string catalog, NamedDescriptor[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (items.Length > 0)
            {
                bool flag = this.Connection.Gy(SettingKey.CacheSchemasPerCatalog, false);
                registry.AddFields(catalog, items);
                // Catalog is recorded as Partial only when a catalog was named and
                // CacheSchemasPerCatalog is set. Example: catalog "sales" with the setting true
                // gives Partial; catalog null, or the setting false, gives Full.
                registry.ApplyChange(MetadataKind.Catalog, null, null, null, catalog == null || !flag ? AccessLevel.Full : AccessLevel.Partial);
            }
            registry.ApplyChange(MetadataKind.Schema, catalog, null, null, AccessLevel.Full);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached schemas for '{0}', count: {1}.", catalog, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// Returns table entries that GetProperties filters by catalog, schema, table and types.
        /// Like the other top-level getters it depends on the Catalog-level check, and it reports
        /// Tables when that check fails.
        /// </summary>
        public override CacheKey[] GetForeignKeys(string catalog, string schema, string table, string[] types)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Catalog, null, null, null))
                throw new PairItem("Expired", "Tables");
            CacheKey[] cachedObjects = registry.GetProperties(catalog, schema, table, types);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached tables for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// Stores the table list and then records access at up to three levels. Whatever the
        /// branch, the final ApplyChange records the Table level for this catalog, schema and
        /// types: Full when no table name was given, Partial otherwise. An empty list skips the
        /// storing but still reaches that final step.
        /// </summary>
        public override void SetForeignKeys(
          string catalog,
          string schema,
          string table,
          string[] types,
          CacheKey[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (items.Length > 0)
            {
                registry.AddProperties(catalog, schema, items);
                // When the Qg result for "Tables" in CachedMetadataTypes is above -1, Catalog and
                // Schema are both recorded as Full with no filter, regardless of the per-catalog
                // and per-schema settings.
                if (StringUtil.Qg((string[])this.Connection.HD(SettingKey.CachedMetadataTypes), "Tables") > -1)
                {
                    registry.ApplyChange(MetadataKind.Catalog, null, null, null, AccessLevel.Full);
                    registry.ApplyChange(MetadataKind.Schema, null, null, null, AccessLevel.Full);
                }
                else
                {
                    bool flag1 = this.Connection.Gy(SettingKey.CacheSchemasPerCatalog, false);
                    bool flag2 = this.Connection.Gy(SettingKey.CacheTablesPerSchema, false);
                    registry.ApplyChange(MetadataKind.Catalog, null, null, null, flag1 ? AccessLevel.Partial : AccessLevel.Full);
                    registry.ApplyChange(MetadataKind.Schema, catalog, null, null, flag2 ? AccessLevel.Partial : AccessLevel.Full);
                    // The Table level is set to Full in one step only for an unfiltered listing.
                    // It is skipped when a table or types was given, when a catalog was given with
                    // CacheSchemasPerCatalog on, or when a schema was given with
                    // CacheTablesPerSchema on. Example: with both settings false and table and
                    // types null, catalog "sales" gives Full; the same call with table "orders"
                    // does not.
                    if (!(flag1 && catalog != null || flag2 && schema != null || table != null || types != null))
                        registry.SetAccess(MetadataKind.Table, AccessLevel.Full);
                }
            }
            registry.ApplyChange(MetadataKind.Table, catalog, schema, types, table == null ? AccessLevel.Full : AccessLevel.Partial);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached tables for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// Caches a single table entry, using GetSchema as the catalog and GetTable as the schema,
        /// and records the Table level as Partial with the entry's GetAlias as the only type. The
        /// Catalog and Schema levels are not recorded here.
        /// </summary>
        public override void Execute(CacheKey entry)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            string catalog = entry.GetSchema();
            string schema = entry.GetTable();
            CacheKey[] entries = new CacheKey[1] { entry };
            registry.AddProperties(catalog, schema, entries);
            registry.ApplyChange(MetadataKind.Table, catalog, schema, new string[1]
            {
        entry.GetAlias()
            }, AccessLevel.Partial);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached specified table '{0}.{1}.{2}'.", entry.GetSchema(), entry.GetTable(), entry.GetColumn());
        }

        /// <summary>
        /// Returns procedure descriptors through GetEvents after the Catalog-level check; a failed
        /// check reports Procedures.
        /// </summary>
        public override ModuleDescriptor[] GetTriggers(string catalog, string schema, string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Catalog, null, null, null))
                throw new PairItem("Expired", "Procedures");
            ModuleDescriptor[] cachedObjects = registry.GetEvents(catalog, schema, table);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached procedures for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// table only decides the access level and reaches ApplyChange as null. A call that names
        /// one procedure records this catalog and schema as Partial, and a call with table null
        /// records them as Full.
        /// </summary>
        public override void SetTriggers(
          string catalog,
          string schema,
          string table,
          ModuleDescriptor[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            registry.AddEvents(catalog, schema, items);
            registry.ApplyChange(MetadataKind.Procedure, catalog, schema, null, table == null ? AccessLevel.Full : AccessLevel.Partial);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached procedures for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// Unlike the getters above, the check is per object: HasEntries is asked about the Columns
        /// kind for this exact catalog, schema and table, and a failure reports Columns.
        /// </summary>
        public override ColumnMetadata[] GetRoutines(string catalog, string schema, string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Columns, catalog, schema, table))
                throw new PairItem("Expired", "Columns");
            ColumnMetadata[] cachedObjects = registry.GetClasses(catalog, schema, table);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached columns for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// Either stores the columns under the given key or splits them by owning table. Splitting
        /// happens when "Columns" is in CachedMetadataTypes or CacheColumnsAcrossTables is set; a
        /// list that covers several tables then fills one registry entry per table. The filtered
        /// array that CacheColumnsByTable returns is not used here.
        /// </summary>
        public override void SetRoutines(string catalog, string schema, string table, ColumnMetadata[] columns)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            bool flag;
            if (StringUtil.Qg((string[])this.Connection.HD(SettingKey.CachedMetadataTypes), "Columns") > -1)
                flag = true;
            else
                flag = this.Connection.Gy(SettingKey.CacheColumnsAcrossTables, false);
            if (flag)
                this.CacheColumnsByTable(columns, registry, catalog, schema, table);
            else
                registry.AddClasses(catalog, schema, table, columns);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(columns.Length));
        }

        /// <summary>
        /// Uses the same storage rule as SetRoutines, but takes the key from the QueryField:
        /// GetSchemaName as catalog, GetTableName as schema and GetColumnName as table.
        /// </summary>
        public override void Dispatch(QueryField field, ColumnMetadata[] columns)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            bool flag1;
            if (StringUtil.Qg((string[])this.Connection.HD(SettingKey.CachedMetadataTypes), "Columns") > -1)
                flag1 = true;
            else
                flag1 = this.Connection.Gy(SettingKey.CacheColumnsAcrossTables, false);
            string catalog = field.GetSchemaName();
            string schema = field.GetTableName();
            string table = field.GetColumnName();
            bool flag2 = flag1;
            if (flag2)
                this.CacheColumnsByTable(columns, registry, catalog, schema, table);
            else
                registry.AddClasses(catalog, schema, table, columns);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached specified columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(columns.Length));
        }

        /// <summary>
        /// Depends on the Parameters kind for this object, the kind QueryObjects passes for a
        /// PROCEDURE scope. A failed check reports Procedures; the items come from GetStructs.
        /// </summary>
        public override ScanSettings[] GetConstraints(
          string catalog,
          string schema,
          string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Parameters, catalog, schema, table))
                throw new PairItem("Expired", "Procedures");
            ScanSettings[] cachedObjects = registry.GetStructs(catalog, schema, table);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// Stores parameters through AddStructs only; unlike SetTriggers, this method makes no
        /// ApplyChange call.
        /// </summary>
        public override void SetConstraints(
          string catalog,
          string schema,
          string table,
          ScanSettings[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            registry.AddStructs(catalog, schema, table, items);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// Returns index entries from GetConstants; the check before it is per object and uses the
        /// Indexes kind.
        /// </summary>
        public override ColumnSpec[] GetChecks(string catalog, string schema, string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.Indexes, catalog, schema, table))
                throw new PairItem("Expired", "Indexes");
            ColumnSpec[] cachedObjects = registry.GetConstants(catalog, schema, table);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached indexes for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// Returns primary-key entries from GetInterfaces; the check before it is per object and
        /// uses the PrimaryKeys kind.
        /// </summary>
        public override IndexDefinition[] GetUsers(string catalog, string schema, string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if (!registry.HasEntries(MetadataKind.PrimaryKeys, catalog, schema, table))
                throw new PairItem("Expired", "PrimaryKeys");
            IndexDefinition[] cachedObjects = registry.GetInterfaces(catalog, schema, table);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// Stores through AddInterfaces only; no access level is recorded by this method.
        /// </summary>
        public override void SetUsers(
          string catalog,
          string schema,
          string table,
          IndexDefinition[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            registry.AddInterfaces(catalog, schema, table, items);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// direction 1 selects imported foreign keys, and any other value (0, 2 or -1 alike)
        /// selects exported ones. The same kind drives both the HasEntries check and GetMethods.
        /// </summary>
        public override FieldDefinition[] GetPrivileges(string catalog, string schema, string table, int direction)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            MetadataKind kind = direction == 1 ? MetadataKind.ImportedForeignKeys : MetadataKind.ExportedForeignKeys;
            if (!registry.HasEntries(kind, catalog, schema, table))
                throw new PairItem("Expired", "ForeignKeys");
            FieldDefinition[] cachedObjects = registry.GetMethods(catalog, schema, table, kind);
            if (cachedObjects != null)
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(cachedObjects.Length));
            else
                this.LogFormat(3, "MemoryMetadataStorage ", "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
            return cachedObjects;
        }

        /// <summary>
        /// Stores index entries through AddConstants only; no access level is recorded by this
        /// method.
        /// </summary>
        public override void SetChecks(string catalog, string schema, string table, ColumnSpec[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            registry.AddConstants(catalog, schema, table, items);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// direction is passed to AddMethods unchanged; the mapping to a MetadataKind seen in
        /// GetPrivileges is not done in this method.
        /// </summary>
        public override void SetPrivileges(
          string catalog,
          string schema,
          string table,
          int direction,
          FieldDefinition[] items)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            registry.AddMethods(catalog, schema, table, direction, items);
            this.LogFormat(3, "MemoryMetadataStorage ", "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.cd(items.Length));
        }

        /// <summary>
        /// Maps a kind name to a MetadataKind and returns GetSharedValue for it. Names match
        /// case-sensitively. An unknown or null name returns null without a registry lookup,
        /// although the registry is still created first.
        /// </summary>
        public override object ExecuteQuery(string kind, string catalog, string schema, string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if ("ROOT".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Root, catalog, schema, table);
            if ("CATALOG".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Catalog, catalog, schema, table);
            if ("SCHEMA".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Schema, catalog, schema, table);
            if ("TABLE".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Table, catalog, schema, table);
            if ("VIEW".Equals(kind))
                return registry.GetSharedValue(MetadataKind.View, catalog, schema, table);
            if ("PROCEDURE".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Procedure, catalog, schema, table);
            if ("COLUMNS".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Columns, catalog, schema, table);
            if ("INDEXES".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Indexes, catalog, schema, table);
            if ("PARAMETERS".Equals(kind))
                return registry.GetSharedValue(MetadataKind.Parameters, catalog, schema, table);
            if ("PRIMARYKEYS".Equals(kind))
                return registry.GetSharedValue(MetadataKind.PrimaryKeys, catalog, schema, table);
            if ("IMPORTED_FOREIGNKEYS".Equals(kind))
                return registry.GetSharedValue(MetadataKind.ImportedForeignKeys, catalog, schema, table);
            return "EXPORTED_FOREIGNKEYS".Equals(kind) ? registry.GetSharedValue(MetadataKind.ExportedForeignKeys, catalog, schema, table) : null;
        }

        /// <summary>
        /// Uses the same mapping for GetStoreHandle, except that there is no ROOT branch, so "ROOT"
        /// returns null here.
        /// </summary>
        public override object ExecuteCommand(string kind, string catalog, string schema, string table)
        {
            ScopedRegistry registry = this.GetOrCreateContainer();
            if ("CATALOG".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Catalog, catalog, schema, table);
            if ("SCHEMA".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Schema, catalog, schema, table);
            if ("TABLE".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Table, catalog, schema, table);
            if ("VIEW".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.View, catalog, schema, table);
            if ("PROCEDURE".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Procedure, catalog, schema, table);
            if ("COLUMNS".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Columns, catalog, schema, table);
            if ("INDEXES".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Indexes, catalog, schema, table);
            if ("PARAMETERS".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.Parameters, catalog, schema, table);
            if ("PRIMARYKEYS".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.PrimaryKeys, catalog, schema, table);
            if ("IMPORTED_FOREIGNKEYS".Equals(kind))
                return registry.GetStoreHandle(MetadataKind.ImportedForeignKeys, catalog, schema, table);
            return "EXPORTED_FOREIGNKEYS".Equals(kind) ? registry.GetStoreHandle(MetadataKind.ExportedForeignKeys, catalog, schema, table) : null;
        }

        /// <summary>
        /// Returns the passed duration unless the schemacacheduration setting gives another; the
        /// constructor passes 3600. Qj is called only when yv does not hold for the setting. If Qj
        /// throws SinkException, the message is reported through Tl and the passed value is kept.
        /// </summary>
        private int ReadCacheDuration(int duration)
        {
            string s = this.Connection.Hb("schemacacheduration");
            if (!StringUtil.yv(s))
            {
                try
                {
                    duration = StringUtil.Qj(s, duration);
                }
                catch (SinkException)
                {
                    this.Connection.Tl("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
                }
            }
            return duration;
        }

        /// <summary>
        /// Builds the key only while yv holds for CacheKey and keeps it after that; the constructor
        /// and every GetOrCreateContainer call go through here.
        /// </summary>
        private string ResolveCacheKey()
        {
            if (StringUtil.yv(this.CacheKey))
                this.CacheKey = this.BuildCacheKey();
            return this.CacheKey;
        }

        /// <summary>
        /// Upper-casing with the current culture makes keys that differ only in letter case share
        /// one registry.
        /// </summary>
        private string BuildCacheKey() => this.Connection.Dy().ToUpper();

        /// <summary>
        /// The first lookup takes no lock. Only on a miss is the lock taken and the key checked
        /// again, so two threads that miss at the same moment share the registry the first one
        /// stores instead of each storing its own.
        /// </summary>
        internal ScopedRegistry GetOrCreateContainer()
        {
            string key = this.ResolveCacheKey();
            ScopedRegistry registry1 = MemoryMetadataStorage.Containers.GetItem(key);
            if (registry1 != null)
                return registry1;
            bool lockTaken = false;
            ScopedRegistry registry2;
            SynchronizedTable<string, ScopedRegistry> containers = MemoryMetadataStorage.Containers;
            try
            {
                Monitor.Enter(containers, ref lockTaken);
                if (MemoryMetadataStorage.Containers.ContainsKey(key))
                {
                    registry2 = MemoryMetadataStorage.Containers.GetItem(key);
                }
                else
                {
                    // A new registry gets this instance's cacheDuration; a registry that another
                    // instance already stored keeps the duration it was created with.
                    registry2 = new ScopedRegistry(this.Connection, this.cacheDuration);
                    MemoryMetadataStorage.Containers.Swap(key, registry2);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(containers);
            }
            return registry2;
        }

        /// <summary>
        /// Splits columns into per-table groups and stores each group under the key from its first
        /// column (GetName as catalog, GetQualifier as schema, GetSchemaName as table). It also
        /// returns the columns of the groups that pass the filters; each filter is skipped when yv
        /// holds for it and is otherwise compared with Qn. Example: columns from ORDERS and ITEMS
        /// with table "orders" store both groups and return only the group that Qn matches.
        /// </summary>
        private ColumnMetadata[] CacheColumnsByTable(ColumnMetadata[] columns, ScopedRegistry registry, string catalog, string schema, string table)
        {
            TypedList<ColumnMetadata> result = new TypedList<ColumnMetadata>();
            ComparableOrderedMap<string, TypedList<ColumnMetadata>> groups = this.GroupByTable(columns);
            foreach (string key in groups.Keys)
            {
                TypedList<ColumnMetadata> group = groups.GetValue(key);
                // With a null registry nothing is stored, and only the filtered array is built.
                if (registry != null)
                    registry.AddClasses(group.GetAt(0).GetName(), group.GetAt(0).GetQualifier(), group.GetAt(0).GetSchemaName(), group.ToTypedArray(typeof(ColumnMetadata)));
                if ((StringUtil.yv(catalog) || StringUtil.Qn(group.GetAt(0).GetName(), catalog)) && (StringUtil.yv(schema) || StringUtil.Qn(group.GetAt(0).GetQualifier(), schema)) && (StringUtil.yv(table) || StringUtil.Qn(group.GetAt(0).GetSchemaName(), table)))
                    result.AddRange(group);
            }
            return result.ToTypedArray(typeof(ColumnMetadata));
        }

        /// <summary>
        /// Groups columns in a map whose keys compare by current culture, ignoring case. A new key
        /// is built only when IsDifferentTable reports a change from lastKey, so a run of columns
        /// from one table reuses the first column's key. Columns of a table that appears again
        /// after another table get a new key from BuildKey, and they join the earlier group if the
        /// map finds the two keys equal.
        /// </summary>
        private ComparableOrderedMap<string, TypedList<ColumnMetadata>> GroupByTable(ColumnMetadata[] columns)
        {
            ComparableOrderedMap<string, TypedList<ColumnMetadata>> groups = new ComparableOrderedMap<string, TypedList<ColumnMetadata>>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
            foreach (ColumnMetadata column in columns)
            {
                // lastKey is null only before the first column this instance ever groups; after
                // that, each call begins by comparing against the previous call's last key.
                if (this.lastKey == null)
                    this.lastKey = ScopedRegistry.BuildKey(column.GetName(), column.GetQualifier(), column.GetSchemaName());
                else if (this.IsDifferentTable(column.GetName(), column.GetQualifier(), column.GetSchemaName()))
                    this.lastKey = ScopedRegistry.BuildKey(column.GetName(), column.GetQualifier(), column.GetSchemaName());
                if (groups.ContainsKey(this.lastKey))
                {
                    groups.GetValue(this.lastKey).Add(column);
                }
                else
                {
                    TypedList<ColumnMetadata> list = new TypedList<ColumnMetadata>();
                    list.Add(column);
                    groups.SetValue(this.lastKey, list);
                }
            }
            return groups;
        }

        /// <summary>
        /// Compares lastKey with table, then schema, then catalog, walking both from the end and
        /// skipping '\0' characters in the key. Input characters are upper-cased before the
        /// comparison; key characters are not. It returns true at the first mismatch or when the
        /// key runs out first. Example with lastKey "ORDERS" and yv holding for schema and catalog:
        /// table "Orders" matches all six characters, position ends at -1 and the result is false;
        /// table "Order" compares 'S' with 'R' and returns true.
        /// </summary>
        private bool IsDifferentTable(string catalog, string schema, string table)
        {
            int index = table.Length - 1;
            int position = this.lastKey.Length - 1;
            while (index >= 0)
            {
                if (position < 0)
                    return true;
                char ch = this.lastKey[position];
                if (ch == '\0')
                {
                    --position;
                }
                else if (ch != char.ToUpper(table[index]))
                {
                    return true;
                }
                else
                {
                    --index;
                    --position;
                }
            }
            // With no schema and no catalog, any non-separator character left in lastKey means the
            // key has more parts than this column, so the tables differ.
            if (StringUtil.yv(schema) && StringUtil.yv(catalog))
            {
                if (position > 0 && this.lastKey[position] != '\0')
                    return true;
            }
            else
            {
                // When only a catalog is given, yv holds for schema, so index starts at -1 and the
                // schema loop is skipped; the catalog loop then continues from where the table
                // loop stopped.
                index = StringUtil.yv(schema) ? -1 : schema.Length - 1;
                while (index >= 0)
                {
                    if (position < 0)
                        return true;
                    char ch = this.lastKey[position];
                    if (ch == '\0')
                    {
                        --position;
                    }
                    else if (ch != char.ToUpper(schema[index]))
                    {
                        return true;
                    }
                    else
                    {
                        --index;
                        --position;
                    }
                }
                if (StringUtil.yv(catalog))
                {
                    if (position > 0 && this.lastKey[position] != '\0')
                        return true;
                }
                else
                {
                    index = catalog.Length - 1;
                    while (index >= 0)
                    {
                        if (position < 0)
                            return true;
                        char ch = this.lastKey[position];
                        if (ch == '\0')
                        {
                            --position;
                        }
                        else if (ch != char.ToUpper(catalog[index]))
                        {
                            return true;
                        }
                        else
                        {
                            --index;
                            --position;
                        }
                    }
                    // After every given part has matched, a character other than '\0' at the
                    // current key position (above index 0) means the key still has more to it, so
                    // the table counts as different.
                    if (position > 0 && this.lastKey[position] != '\0')
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both logging helpers do nothing when the constructor obtained no sink, so every logging
        /// call in this class is optional.
        /// </summary>
        private void Log(int level, string category, string message)
        {
            if (this.logSink == null)
                return;
            this.logSink.LogText(level, category, message);
        }

        /// <summary>
        /// args are strings only, so every call site passes counts through StringUtil.cd first.
        /// </summary>
        private void LogFormat(int level, string category, string format, params string[] args)
        {
            if (this.logSink == null)
                return;
            this.logSink.LogList(level, category, format, args);
        }

        /// <summary>
        /// Static, so one table serves every instance and is keyed by the upper-cased connection
        /// key. It is not readonly because Close replaces it. The first lookup in
        /// GetOrCreateContainer takes no lock, while creation, removal and replacement all lock the
        /// current table.
        /// </summary>
        private static SynchronizedTable<string, ScopedRegistry> Containers = new SynchronizedTable<string, ScopedRegistry>();
    }
}
