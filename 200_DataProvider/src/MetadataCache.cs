/*
 * Keeps database metadata in memory per connection, in SchemaCache2 containers held in a static
 * map that every instance in the process shares, keyed by an uppercased connection string. Each
 * read or write first resolves this instance's key and fetches or creates its container through
 * GetOrCreateContainer. Get methods check a cache state for one CacheKind, throw
 * CacheExpiredException when it is not cached, and otherwise read the container's store. Set
 * methods add entries and, for some kinds, mark states with a CacheRefreshMode chosen from
 * connection settings. LoadSchema clears entries by level and kind, and OnStarted discards the
 * containers of every instance.
 */
using System;

namespace DataProvider {
  /// <summary>
  /// Holds no metadata itself: an instance carries only its key, duration and grouping cursor, and
  /// all cached data lives in the shared container found under that key. Two instances whose
  /// connection strings give the same key therefore read and write the same data.
  /// </summary>
  internal sealed class MetadataCache : SchemaLoaderBase, IRecordCatalog, IRecordTracker {
    //fields
    private int             cacheDuration;
    /// <summary>
    /// Key of the last column group built by GroupByTable. It persists between calls, so the first
    /// column of a new call is compared against the previous call's final key, and KeyChanged reads
    /// it character by character.
    /// </summary>
    private string          lastKey;
    /// <summary>
    /// Log only tests this for null and writes through Connection.WriteLog, so a null event log
    /// silences all of this class's logging.
    /// </summary>
    private Logger          logger;
  
    /// <summary>
    /// Uppercased connection string, built once by GetConnectionKey; it selects this instance's
    /// container in the static map.
    /// </summary>
    protected internal string                ConnectionKey;
    /// <summary>
    /// The same object as the database passed to the constructor, cast to ConnectionContext; it
    /// supplies settings, options and logging.
    /// </summary>
    protected internal ConnectionContext     Connection;

    //methods
    public     MetadataCache(IDatabaseEx database) : base(database) {
      // Connection must be set first, because ReadCacheDuration and GetConnectionKey both read it.
      // The cast throws InvalidCastException when the database is not a ConnectionContext.
      Connection    = (ConnectionContext)database;
      cacheDuration = ReadCacheDuration(3600);
      ConnectionKey = GetConnectionKey();
      logger        = database.GetEventLog();
    }

    /// <summary>
    /// Calls Acquire on this key's container only if one already exists, so it never creates a
    /// container. The lock keeps the lookup from interleaving with OnStarted swapping the map or
    /// with a ROOT LoadSchema replacing the entry.
    /// </summary>
    public override void LoadSettings() {
      lock (containersLock) {
        if (containers.ContainsKey(ConnectionKey)) {
          SchemaCache2 cache = containers.Get(ConnectionKey);
          cache.Acquire();
        }
      }
    }

    /// <summary>
    /// Counterpart of LoadSettings: it calls Release on an existing container and does nothing when
    /// there is none. It takes the same lock for the same reason.
    /// </summary>
    public override void Refresh() {
      lock (containersLock) {
        if (containers.ContainsKey(ConnectionKey)) {
          SchemaCache2 cache = containers.Get(ConnectionKey);
          cache.Release();
        }
      }
    }

    public override long GetCacheVersion() {
      long version = CacheOption.CurrentVersion;
      return version;
    }

    /// <summary>
    /// Clears cached metadata by scope. level is matched case-sensitively for ROOT, CATALOG and
    /// SCHEMA and case-insensitively for TABLE, PROCEDURE and FUNCTION. kind is matched
    /// case-sensitively and is only consulted at TABLE level. An unknown level or kind clears
    /// nothing.
    /// </summary>
    public override void LoadSchema(string catalog, string schema, string table, string level, string kind) {
      Log(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", table, kind, catalog, schema);
      // This runs before level is tested, so even a ROOT call, or a call with an unknown level,
      // creates a container when none exists.
      SchemaCache2 cache = GetOrCreateContainer();
      // ROOT swaps the whole container for the result of ForkSession instead of clearing entries,
      // so later GetOrCreateContainer calls from any instance with this key get the forked
      // container. level must not be null, or this Equals call throws NullReferenceException.
      if (level.Equals("ROOT")) {
        lock (containersLock) {
          if (containers.ContainsKey(ConnectionKey)) {
            SchemaCache2 current = containers.Get(ConnectionKey);
            containers.Put(ConnectionKey, current.ForkSession(Connection, cacheDuration));
          }
        }
      } else {
        // CATALOG and SCHEMA clear the same way: the keyless Catalogs entry, then ResetStore on
        // the whole container.
        if (level.Equals("CATALOG") || level.Equals("SCHEMA")) {
          cache.EnsureCacheEntry(CacheKind.Catalogs, null, null, null);
          cache.ResetStore();
        } else if (StringSlicer.EqualsIgnoreCase(level, "TABLE")) {
          if (kind.Equals("COLUMNS")) {
            cache.EnsureCacheEntry(CacheKind.Columns, catalog, schema, table);
          } else if (kind.Equals("INDEXES")) {
            cache.EnsureCacheEntry(CacheKind.Indexes, catalog, schema, table);
          } else if (kind.Equals("PRIMARYKEYS")) {
            cache.EnsureCacheEntry(CacheKind.PrimaryKeys, catalog, schema, table);
          } else if (kind.Equals("IMPORTED_FOREIGNKEYS")) {
            cache.EnsureCacheEntry(CacheKind.ImportedForeignkeys, catalog, schema, table);
          } else if (kind.Equals("EXPORTED_FOREIGNKEYS")) {
            cache.EnsureCacheEntry(CacheKind.ExportedForeignkeys, catalog, schema, table);
          } else if (kind.Equals("*")) {
            cache.EnsureCacheEntry(CacheKind.Columns, catalog, schema, table);
            cache.EnsureCacheEntry(CacheKind.Indexes, catalog, schema, table);
            cache.EnsureCacheEntry(CacheKind.PrimaryKeys, catalog, schema, table);
            cache.EnsureCacheEntry(CacheKind.ImportedForeignkeys, catalog, schema, table);
            cache.EnsureCacheEntry(CacheKind.ExportedForeignkeys, catalog, schema, table);
          }
        } else if (StringSlicer.EqualsIgnoreCase(level, "PROCEDURE")) {
          // For procedures and functions, the object name also travels in the table argument.
          cache.EnsureCacheEntry(CacheKind.SpParameters, catalog, schema, table);
        } else if (StringSlicer.EqualsIgnoreCase(level, "FUNCTION")) {
          cache.EnsureCacheEntry(CacheKind.FunctionParameters, catalog, schema, table);
        }
      }
    }

    /// <summary>
    /// Replaces the static map, so every instance in the process loses its containers, not only
    /// this one, and the next call on any key builds a fresh SchemaCache2. A call already holding a
    /// container in a local keeps using it.
    /// </summary>
    public override void OnStarted() {
      lock (containersLock) {
        containers = new ConnectionProperties<string, SchemaCache2>();
      }
      // Level 2 marks clear and reset messages throughout this class; level 3 marks reads and
      // writes.
      Log(2, "MemoryMetadataStorage ", "Reset cached objects.");
    }

    /// <summary>
    /// Throws when the keyless Catalogs state is not cached. A caller therefore sees null only when
    /// that state is cached but GetRoutines returned nothing.
    /// </summary>
    public override ProviderEntry[] GetDatabases() {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Catalogs, null, null, null)) {
        throw new CacheExpiredException("Expired", "Catalogs");
      }
      ProviderEntry[] catalogs = cache.GetRoutines();
      if (catalogs != null) {
        Log(3, "Retrieved cached catalogs, count: {0}.", StringUtil.ToInvariantString(catalogs.Length));
      } else {
        Log(3, "Retrieved cached catalogs failed.");
      }
      return catalogs;
    }

    /// <summary>
    /// Stores the array and marks the keyless Catalogs state at Catalog scope, which is the state
    /// GetDatabases checks. catalogs must not be null, because its Length is read for the log.
    /// </summary>
    public override void SetDatabases(ProviderEntry[] catalogs) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddRoutines(catalogs);
      cache.SetStateForKind(CacheKind.Catalogs, null, null, null, CacheRefreshMode.Catalog);
      Log(3, "Cached catalogs, count: {0}.", StringUtil.ToInvariantString(catalogs.Length));
    }

    /// <summary>
    /// Whether this serves anything depends only on the keyless Catalogs state. The catalog
    /// argument only selects entries from GetParameters.
    /// </summary>
    public override FieldGroup[] GetTableList(string catalog) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Catalogs, null, null, null)) {
        throw new CacheExpiredException("Expired", "Schemas");
      }
      FieldGroup[] schemas = cache.GetParameters(catalog);
      if (schemas != null) {
        Log(3, "Retrieved cached schemas for '{0}', cached count: {1}.", catalog, StringUtil.ToInvariantString(schemas.Length));
      } else {
        Log(3, "Retrieved cached schemas for '{0}' failed.", catalog);
      }
      return schemas;
    }

    /// <summary>
    /// Stores the schemas and marks Catalogs only for a non-empty result. The Schemas state for the
    /// catalog is marked at Catalog scope either way, so an empty answer is also recorded.
    /// </summary>
    public override void SetTables(string catalog, FieldGroup[] schemas) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (schemas.Length > 0) {
        bool perCatalog = Connection.GetBoolSetting(ConnectionOption.CacheTablesPerCatalog, false);
        cache.AddParameters(catalog, schemas);
        // Mode choice: a null catalog gives Catalog; catalog "sales" with CacheTablesPerCatalog
        // false gives Catalog; catalog "sales" with that setting true gives Level1.
        cache.SetStateForKind(CacheKind.Catalogs, null, null, null, catalog == null || !perCatalog ? CacheRefreshMode.Catalog : CacheRefreshMode.Level1);
      }
      cache.SetStateForKind(CacheKind.Schemas, catalog, null, null, CacheRefreshMode.Catalog);
      Log(3, "Cached schemas for '{0}', count: {1}.", catalog, StringUtil.ToInvariantString(schemas.Length));
    }

    /// <summary>
    /// Looks up by catalog, schema, table and an optional names filter through GetIndexes. Like
    /// GetTableList, it checks only the keyless Catalogs state before reading.
    /// </summary>
    public override ColumnKey[] GetColumnList(string catalog, string schema, string table, string[] names) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Catalogs, null, null, null)) {
        throw new CacheExpiredException("Expired", "Tables");
      }
      ColumnKey[] tables = cache.GetIndexes(catalog, schema, table, names);
      if (tables != null) {
        Log(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(tables.Length));
      } else {
        Log(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return tables;
    }

    /// <summary>
    /// An empty result skips storing and the Catalogs and Schemas marks, but the final Tables mark
    /// below still runs, so the empty lookup is recorded.
    /// </summary>
    public override void SetColumns(string catalog, string schema, string table, string[] names, ColumnKey[] tables) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (tables.Length > 0) {
        cache.AddIndexes(catalog, schema, tables);
        // When the CacheSharedObjects setting lists "Tables", both Catalogs and keyless Schemas
        // are marked at Catalog scope and the per-catalog and per-schema settings are ignored. The
        // setting's value must be a string array for this cast.
        if (StringUtil.IndexOf((string[])Connection.GetSettingValue(ConnectionOption.CacheSharedObjects), "Tables") > -1) {
          cache.SetStateForKind(CacheKind.Catalogs, null, null, null, CacheRefreshMode.Catalog);
          cache.SetStateForKind(CacheKind.Schemas, null, null, null, CacheRefreshMode.Catalog);
        } else {
          bool perCatalog = Connection.GetBoolSetting(ConnectionOption.CacheTablesPerCatalog, false);
          bool perSchema = Connection.GetBoolSetting(ConnectionOption.CacheTablesPerSchema, false);
          cache.SetStateForKind(CacheKind.Catalogs, null, null, null, perCatalog ? CacheRefreshMode.Level1 : CacheRefreshMode.Catalog);
          cache.SetStateForKind(CacheKind.Schemas, catalog, null, null, perSchema ? CacheRefreshMode.Level1 : CacheRefreshMode.Catalog);
          // Tables is marked at setting scope only for an unfiltered fetch. With both per settings
          // false and table and names null, the inner test is false and the mark is set. With
          // table "orders", or with CacheTablesPerSchema true and schema "dbo", the inner test is
          // true and the mark is skipped.
          if (!((perCatalog && catalog != null) || (perSchema && schema != null) || table != null || names != null)) {
            cache.SetSettingState(CacheKind.Tables, CacheRefreshMode.Catalog);
          }
        }
      }
      // This runs for empty results too. A null table marks Catalog scope and any table name marks
      // Level1, keyed by catalog, schema and the names filter.
      cache.SetStateForKind(CacheKind.Tables, catalog, schema, names, table == null ? CacheRefreshMode.Catalog : CacheRefreshMode.Level1);
      Log(3, "Cached tables for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(tables.Length));
    }

    /// <summary>
    /// Adds a single entry and marks the Tables state at Level1 for its catalog and schema. The
    /// mark uses a one-element names filter built from GetColumn.
    /// </summary>
    public override void OnItemAdded(ColumnKey item) {
      SchemaCache2 cache = GetOrCreateContainer();
      string catalog = item.GetCatalog();
      string schema = item.GetSchema();
      cache.AddIndexes(catalog, schema, new ColumnKey[] { item });
      cache.SetStateForKind(CacheKind.Tables, catalog, schema, new string[] { item.GetColumn() }, CacheRefreshMode.Level1);
      Log(3, "Cached specified table '{0}.{1}.{2}'.", item.GetCatalog(), item.GetSchema(), item.GetTable());
    }

    /// <summary>
    /// Reads GetConstraints for the given names, gated by the keyless Catalogs state.
    /// SetPrimaryKeys marks the Procedures state instead.
    /// </summary>
    public override SchemaEntry[] GetPrimaryKeyList(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Catalogs, null, null, null)) {
        throw new CacheExpiredException("Expired", "Procedures");
      }
      SchemaEntry[] procedures = cache.GetConstraints(catalog, schema, table);
      if (procedures != null) {
        Log(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, table, StringUtil.ToInvariantString(procedures.Length));
      } else {
        Log(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return procedures;
    }

    /// <summary>
    /// Stores through AddConstraints and marks the Procedures state for catalog and schema: Catalog
    /// scope when table is null, Level1 otherwise.
    /// </summary>
    public override void SetPrimaryKeys(string catalog, string schema, string table, SchemaEntry[] procedures) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddConstraints(catalog, schema, procedures);
      cache.SetStateForKind(CacheKind.Procedures, catalog, schema, null, table == null ? CacheRefreshMode.Catalog : CacheRefreshMode.Level1);
      Log(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(procedures.Length));
    }

    /// <summary>
    /// Reads GetForeignKeys, gated by the keyless Catalogs state. SetForeignKeys marks the
    /// Functions state.
    /// </summary>
    public override SchemaEntry[] GetForeignKeyList(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Catalogs, null, null, null)) {
        throw new CacheExpiredException("Expired", "Functions");
      }
      SchemaEntry[] functions = cache.GetForeignKeys(catalog, schema, table);
      if (functions != null) {
        Log(3, "Retrieved cached functions for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, table, StringUtil.ToInvariantString(functions.Length));
      } else {
        Log(3, "Retrieved cached functions for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return functions;
    }

    /// <summary>
    /// Same mode rule as SetPrimaryKeys: a null table gives Catalog scope, and a table name gives
    /// Level1.
    /// </summary>
    public override void SetForeignKeys(string catalog, string schema, string table, SchemaEntry[] functions) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddForeignKeys(catalog, schema, functions);
      cache.SetStateForKind(CacheKind.Functions, catalog, schema, null, table == null ? CacheRefreshMode.Catalog : CacheRefreshMode.Level1);
      Log(3, "Cached functions for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(functions.Length));
    }

    /// <summary>
    /// Gated by the Columns state for this exact catalog, schema and table, which LoadSchema clears
    /// for COLUMNS or "*".
    /// </summary>
    public override ConnectionSettings5[] GetIndexList(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Columns, catalog, schema, table)) {
        throw new CacheExpiredException("Expired", "Columns");
      }
      ConnectionSettings5[] columns = cache.GetColumns(catalog, schema, table);
      if (columns != null) {
        Log(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(columns.Length));
      } else {
        Log(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return columns;
    }

    /// <summary>
    /// Marks no state in this method. Grouping is forced when CacheSharedObjects lists "Columns"
    /// and otherwise follows CacheColumnsPerTable. Grouped storage files each column under the
    /// catalog, schema and table read from the column itself, not under the arguments.
    /// </summary>
    public override void SetIndexes(string catalog, string schema, string table, ConnectionSettings5[] columns) {
      SchemaCache2 cache = GetOrCreateContainer();
      bool groupByTable;
      if (StringUtil.IndexOf((string[])Connection.GetSettingValue(ConnectionOption.CacheSharedObjects), "Columns") > -1) {
        groupByTable = true;
      } else {
        groupByTable = Connection.GetBoolSetting(ConnectionOption.CacheColumnsPerTable, false);
      }
      if (groupByTable) {
        CacheColumnsByTable(columns, cache, catalog, schema, table);
      } else {
        cache.AddColumns(catalog, schema, table, columns);
      }
      Log(3, "Cached columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(columns.Length));
    }

    /// <summary>
    /// Same storage rule as SetIndexes, with catalog, schema and table taken from the qualified
    /// name.
    /// </summary>
    public override void OnItemsChanged(QualifiedName name, ConnectionSettings5[] columns) {
      SchemaCache2 cache = GetOrCreateContainer();
      bool groupByTable;
      if (StringUtil.IndexOf((string[])Connection.GetSettingValue(ConnectionOption.CacheSharedObjects), "Columns") > -1) {
        groupByTable = true;
      } else {
        groupByTable = Connection.GetBoolSetting(ConnectionOption.CacheColumnsPerTable, false);
      }
      string catalog = name.GetCatalog();
      string schema = name.GetSchema();
      string table = name.GetName();
      if (groupByTable) {
        CacheColumnsByTable(columns, cache, catalog, schema, table);
      } else {
        cache.AddColumns(catalog, schema, table, columns);
      }
      Log(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(columns.Length));
    }

    /// <summary>
    /// Gated by the SpParameters state, which LoadSchema clears at PROCEDURE level; reads through
    /// FindIndexes.
    /// </summary>
    public override ColumnInfo2[] GetProcedureList(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.SpParameters, catalog, schema, table)) {
        throw new CacheExpiredException("Expired", "Procedures");
      }
      ColumnInfo2[] parameters = cache.FindIndexes(catalog, schema, table);
      if (parameters != null) {
        Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(parameters.Length));
      } else {
        Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return parameters;
    }

    /// <summary>
    /// Stores through AddIndexEntries and marks no state in this method.
    /// </summary>
    public override void SetProcedures(string catalog, string schema, string table, ColumnInfo2[] parameters) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddIndexEntries(catalog, schema, table, parameters);
      Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(parameters.Length));
    }

    /// <summary>
    /// Gated by the FunctionParameters state, which LoadSchema clears at FUNCTION level; reads
    /// through FindTriggers and pairs with SetProcedureParameters.
    /// </summary>
    public override ColumnInfo2[] GetProcedureParameters(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.FunctionParameters, catalog, schema, table)) {
        throw new CacheExpiredException("Expired", "Functions");
      }
      ColumnInfo2[] parameters = cache.FindTriggers(catalog, schema, table);
      if (parameters != null) {
        Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(parameters.Length));
      } else {
        Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return parameters;
    }

    public override void SetProcedureParameters(string catalog, string schema, string table, ColumnInfo2[] parameters) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddTriggerEntries(catalog, schema, table, parameters);
      Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(parameters.Length));
    }

    /// <summary>
    /// Gated by the Indexes state and read through FindUniqueKeys; SetViews writes the same store
    /// with AddUniqueKeys.
    /// </summary>
    public override ParameterDescriptor[] GetViewList(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.Indexes, catalog, schema, table)) {
        throw new CacheExpiredException("Expired", "Indexes");
      }
      ParameterDescriptor[] indexes = cache.FindUniqueKeys(catalog, schema, table);
      if (indexes != null) {
        Log(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(indexes.Length));
      } else {
        Log(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return indexes;
    }

    /// <summary>
    /// Gated by the PrimaryKeys state and read through FindSynonyms; SetSequences writes through
    /// AddSynonyms.
    /// </summary>
    public override ConnectionDescriptor[] GetSequenceList(string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      if (!cache.IsCached(CacheKind.PrimaryKeys, catalog, schema, table)) {
        throw new CacheExpiredException("Expired", "PrimaryKeys");
      }
      ConnectionDescriptor[] keys = cache.FindSynonyms(catalog, schema, table);
      if (keys != null) {
        Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(keys.Length));
      } else {
        Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return keys;
    }

    public override void SetSequences(string catalog, string schema, string table, ConnectionDescriptor[] keys) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddSynonyms(catalog, schema, table, keys);
      Log(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(keys.Length));
    }

    public override ColumnDescriptor3[] GetDependencyList(string catalog, string schema, string table, int direction) {
      SchemaCache2 cache = GetOrCreateContainer();
      // A direction of 1 selects ImportedForeignkeys, and every other value, such as 0 or 2,
      // selects ExportedForeignkeys. SetDependencies passes direction to the container unchanged.
      CacheKind kind = direction == 1 ? CacheKind.ImportedForeignkeys : CacheKind.ExportedForeignkeys;
      if (!cache.IsCached(kind, catalog, schema, table)) {
        throw new CacheExpiredException("Expired", "ForeignKeys");
      }
      ColumnDescriptor3[] keys = cache.FindPrivileges(catalog, schema, table, kind);
      if (keys != null) {
        Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(keys.Length));
      } else {
        Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return keys;
    }

    public override void SetViews(string catalog, string schema, string table, ParameterDescriptor[] indexes) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddUniqueKeys(catalog, schema, table, indexes);
      Log(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(indexes.Length));
    }

    public override void SetDependencies(string catalog, string schema, string table, int direction, ColumnDescriptor3[] keys) {
      SchemaCache2 cache = GetOrCreateContainer();
      cache.AddPrivileges(catalog, schema, table, direction, keys);
      Log(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil.ToInvariantString(keys.Length));
    }

    /// <summary>
    /// Maps a type name to the object GetKeyedLock returns for that kind. Names match
    /// case-sensitively. Because the literal is the receiver of Equals, an unknown or null type
    /// returns null instead of throwing. PARAMETERS and FUNC_PARAMETERS name the kinds that
    /// LoadSchema reaches through its PROCEDURE and FUNCTION levels.
    /// </summary>
    public override object ReadTableRow(string type, string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      object result;
      if ("ROOT".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Root, catalog, schema, table);
      } else if ("CATALOG".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Catalogs, catalog, schema, table);
      } else if ("SCHEMA".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Schemas, catalog, schema, table);
      } else if ("TABLE".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Tables, catalog, schema, table);
      } else if ("VIEW".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Views, catalog, schema, table);
      } else if ("PROCEDURE".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Procedures, catalog, schema, table);
      } else if ("FUNCTION".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Functions, catalog, schema, table);
      } else if ("COLUMNS".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Columns, catalog, schema, table);
      } else if ("INDEXES".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.Indexes, catalog, schema, table);
      } else if ("PARAMETERS".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.SpParameters, catalog, schema, table);
      } else if ("FUNC_PARAMETERS".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.FunctionParameters, catalog, schema, table);
      } else if ("PRIMARYKEYS".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.PrimaryKeys, catalog, schema, table);
      } else if ("IMPORTED_FOREIGNKEYS".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.ImportedForeignkeys, catalog, schema, table);
      } else if ("EXPORTED_FOREIGNKEYS".Equals(type)) {
        result = cache.GetKeyedLock(CacheKind.ExportedForeignkeys, catalog, schema, table);
      } else {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// Same mapping through GetStateLock, except that ROOT is not listed, so it returns null like
    /// any unknown or null type.
    /// </summary>
    public override object ReadViewRow(string type, string catalog, string schema, string table) {
      SchemaCache2 cache = GetOrCreateContainer();
      object result;
      if ("CATALOG".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Catalogs, catalog, schema, table);
      } else if ("SCHEMA".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Schemas, catalog, schema, table);
      } else if ("TABLE".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Tables, catalog, schema, table);
      } else if ("VIEW".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Views, catalog, schema, table);
      } else if ("PROCEDURE".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Procedures, catalog, schema, table);
      } else if ("FUNCTION".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Functions, catalog, schema, table);
      } else if ("COLUMNS".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Columns, catalog, schema, table);
      } else if ("INDEXES".Equals(type)) {
        result = cache.GetStateLock(CacheKind.Indexes, catalog, schema, table);
      } else if ("PARAMETERS".Equals(type)) {
        result = cache.GetStateLock(CacheKind.SpParameters, catalog, schema, table);
      } else if ("FUNC_PARAMETERS".Equals(type)) {
        result = cache.GetStateLock(CacheKind.FunctionParameters, catalog, schema, table);
      } else if ("PRIMARYKEYS".Equals(type)) {
        result = cache.GetStateLock(CacheKind.PrimaryKeys, catalog, schema, table);
      } else if ("IMPORTED_FOREIGNKEYS".Equals(type)) {
        result = cache.GetStateLock(CacheKind.ImportedForeignkeys, catalog, schema, table);
      } else if ("EXPORTED_FOREIGNKEYS".Equals(type)) {
        result = cache.GetStateLock(CacheKind.ExportedForeignkeys, catalog, schema, table);
      } else {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// A null or empty option gives the default without parsing. Otherwise ParseInt also receives
    /// the default, and a DetailedException it throws is logged and yields the default too. An
    /// absent option therefore gives 3600.
    /// </summary>
    private int ReadCacheDuration(int defaultValue) {
      string value = Connection.GetConnectionOption("schemacacheduration");
      int duration;
      if (!StringUtil.IsNullOrEmpty(value)) {
        try {
          duration = StringUtil.ParseInt(value, defaultValue);
        } catch (DetailedException) {
          Connection.WriteLog(3, LogEntry.MetaCacheLog, "The QueryCache property requires a numeric value.", new object[0]);
          duration = defaultValue;
        }
      } else {
        duration = defaultValue;
      }
      return duration;
    }

    /// <summary>
    /// Builds the key once and stores it in ConnectionKey. Because the test treats empty like null,
    /// an empty result from BuildConnectionKey is rebuilt on every call.
    /// </summary>
    private string GetConnectionKey() {
      string key;
      if (StringUtil.IsNullOrEmpty(ConnectionKey)) {
        ConnectionKey = BuildConnectionKey();
      }
      key = ConnectionKey;
      return key;
    }

    /// <summary>
    /// ToUpper uses the current culture, so connection strings that differ only in letter case
    /// share one key and one container. A null connection string throws NullReferenceException
    /// here.
    /// </summary>
    private string BuildConnectionKey() {
      string value = Connection.GetOAuthInitiateString();
      string key = value.ToUpper();
      return key;
    }

    /// <summary>
    /// Reads the map without the lock first and locks only on a miss, checking again inside so that
    /// two threads missing together create a single container. The instance that creates a key's
    /// container fixes its Connection and cacheDuration; later instances with the same key reuse it
    /// as it is.
    /// </summary>
    internal SchemaCache2 GetOrCreateContainer() {
      string key = GetConnectionKey();
      SchemaCache2 cache = containers.Get(key);
      SchemaCache2 result;
      if (cache != null) {
        result = cache;
      } else {
        lock (containersLock) {
          if (containers.ContainsKey(key)) {
            result = containers.Get(key);
          } else {
            cache = new SchemaCache2(Connection, cacheDuration);
            containers.Put(key, cache);
            result = cache;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Stores each group under the catalog, schema and table given by its first column's GetHost,
    /// GetDatabase and GetUsername. It returns the columns of the groups that match the arguments.
    /// A null or empty argument matches anything, and names compare case-insensitively; for
    /// example, a null catalog, schema "dbo" and a null table return every group whose first
    /// column's GetDatabase is "dbo" in any case.
    /// </summary>
    private ConnectionSettings5[] CacheColumnsByTable(ConnectionSettings5[] columns, SchemaCache2 cache, string catalog, string schema, string table) {
      RecordList2<ConnectionSettings5> matches = new RecordList2<ConnectionSettings5>();
      OrderedMap<string, RecordList2<ConnectionSettings5>> groups = GroupByTable(columns);
      foreach (string key in groups.Keys) {
        RecordList2<ConnectionSettings5> group = groups.Get(key);
        if (cache != null)
          cache.AddColumns(group.GetAt(0).GetHost(), group.GetAt(0).GetDatabase(), group.GetAt(0).GetUsername(), (ConnectionSettings5[])group.ToTypedArray(typeof(ConnectionSettings5)));
        if ((StringUtil.IsNullOrEmpty(catalog) || StringUtil.EqualsIgnoreCase(group.GetAt(0).GetHost(), catalog)) && (StringUtil.IsNullOrEmpty(schema) || StringUtil.EqualsIgnoreCase(group.GetAt(0).GetDatabase(), schema)) && (StringUtil.IsNullOrEmpty(table) || StringUtil.EqualsIgnoreCase(group.GetAt(0).GetUsername(), table))) {
          matches.AddAll(group);
        }
      }
      return (ConnectionSettings5[])matches.ToTypedArray(typeof(ConnectionSettings5));
    }

    /// <summary>
    /// Groups columns by the key SchemaCache2.BuildKey makes from each column's three parts, in a
    /// map using current-culture, case-insensitive comparison. lastKey is rebuilt only when
    /// KeyChanged reports a difference, so a run of columns from one table reuses one key string. A
    /// later run with an equal key joins the existing group rather than starting a new one.
    /// </summary>
    private OrderedMap<string, RecordList2<ConnectionSettings5>> GroupByTable(ConnectionSettings5[] columns) {
      OrderedMap<string, RecordList2<ConnectionSettings5>> groups = new OrderedMap<string, RecordList2<ConnectionSettings5>>(StringComparer.CurrentCultureIgnoreCase);
      foreach (ConnectionSettings5 column in columns) {
        // lastKey is null only before the first column this instance ever groups; after that it
        // carries over between calls.
        if (lastKey == null) {
          lastKey = SchemaCache2.BuildKey(column.GetHost(), column.GetDatabase(), column.GetUsername());
        } else if (KeyChanged(column.GetHost(), column.GetDatabase(), column.GetUsername())) {
          lastKey = SchemaCache2.BuildKey(column.GetHost(), column.GetDatabase(), column.GetUsername());
        }
        if (groups.ContainsKey(lastKey)) {
          groups.Get(lastKey).Add(column);
        } else {
          RecordList2<ConnectionSettings5> group = new RecordList2<ConnectionSettings5>();
          group.Add(column);
          groups.Put(lastKey, group);
        }
      }
      return groups;
    }

    /// <summary>
    /// Walks lastKey backwards from its end, first against table, then schema, then catalog, each
    /// also from its last character. Zero characters in lastKey are skipped, and every other
    /// character is compared with the uppercased input character. For example, if lastKey ends in
    /// "ORDERS" and table is "Orders", all six characters match and the walk moves on to schema.
    /// Running out of lastKey before a part is used up means the key changed. table must not be
    /// null.
    /// </summary>
    private bool KeyChanged(string catalog, string schema, string table) {
      int position = table.Length - 1;
      int keyPosition = lastKey.Length - 1;
      while (position >= 0) {
        if (keyPosition < 0) {
          return true;
        }
        char current = lastKey[keyPosition];
        if (current == 0) {
          keyPosition--;
        } else {
          if (current != char.ToUpper(table[position])) {
            return true;
          }
          position--;
          keyPosition--;
        }
      }
      // With no schema and no catalog, any non-zero character left before the matched table means
      // the previous key carried more parts than this column, so the key changed.
      if (StringUtil.IsNullOrEmpty(schema) && StringUtil.IsNullOrEmpty(catalog)) {
        if (keyPosition > 0 && lastKey[keyPosition] != 0) {
          return true;
        }
      } else {
        // A null or empty schema sets position to -1, so the schema walk is skipped and only the
        // catalog is compared next.
        position = StringUtil.IsNullOrEmpty(schema) ? -1 : schema.Length - 1;
        while (position >= 0) {
          if (keyPosition < 0) {
            return true;
          }
          char current = lastKey[keyPosition];
          if (current == 0) {
            keyPosition--;
          } else {
            if (current != char.ToUpper(schema[position])) {
              return true;
            }
            position--;
            keyPosition--;
          }
        }
        // Without a catalog, only the trailing check remains, the same as in the no-schema case
        // above.
        if (StringUtil.IsNullOrEmpty(catalog)) {
          if (keyPosition > 0 && lastKey[keyPosition] != 0) {
            return true;
          }
        } else {
          position = catalog.Length - 1;
          while (position >= 0) {
            if (keyPosition < 0) {
              return true;
            }
            char current = lastKey[keyPosition];
            if (current == 0) {
              keyPosition--;
            } else {
              if (current != char.ToUpper(catalog[position])) {
                return true;
              }
              position--;
              keyPosition--;
            }
          }
          if (keyPosition > 0 && lastKey[keyPosition] != 0) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Every entry is written under LogEntry.MetaMemoryStorageLog, whatever the level.
    /// </summary>
    private void Log(int level, string format, params object[] args) {
      if (logger != null) {
        Connection.WriteLog(level, LogEntry.MetaMemoryStorageLog, format, args);
      }
    }
    
    /// <summary>
    /// A static map shared by every MetadataCache in the process, keyed by connection key. Every
    /// change to the set of containers locks on containersLock.
    /// </summary>
    private static ConnectionProperties<string, SchemaCache2> containers = new ConnectionProperties<string, SchemaCache2>();
    /// <summary>
    /// Static like the map, so a lock taken by one instance blocks all others. LoadSettings,
    /// Refresh, LoadSchema's ROOT branch and OnStarted take it for their whole access, while
    /// GetOrCreateContainer reads first without it and locks only on a miss.
    /// </summary>
    private static readonly object containersLock = new object();
  }
}
