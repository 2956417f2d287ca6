/*
 * Holds the shared connection state and logic for the Twitter provider. It keeps a property bag
 * keyed by normalized names, runs an open/close lifecycle, and answers metadata queries for
 * catalogs, schemas, tables, views, columns, procedures and parameters. Each metadata query
 * consults a per-connection schema cache before asking a lazily created provider connection. Open
 * runs OpenConnection, which loads nested property sources, runtime settings and defaults,
 * prepares the cache and logging, connects the provider, fills in a default catalog and schema,
 * and registers the connection in the pool. Close disconnects, and ResetState discards the
 * properties, the cache and the lazily built helpers. Query trees are also walked to map each
 * table alias to the columns that SQL resolution can use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace TwitterConnector {
/// <summary>
/// Abstract base that every concrete connection extends; subclasses must supply GetDialect, and
/// everything else (properties, metadata, logging, lifecycle) lives here and is shared through the
/// IConnectionContext members.
/// </summary>
internal abstract class ConnectionBase : ConnectionSettings, IConnectionContext {
  /// <summary>
  /// Built on first use by GetConnection and set back to null by ResetState, so each open gets a
  /// fresh provider.
  /// </summary>
  private IProviderConnection _provider;
  /// <summary>
  /// Created once in the constructor with a reference to this connection and never replaced;
  /// ResetState only clears its contents.
  /// </summary>
  private ISchemaCache _cache;
  /// <summary>
  /// Installed through SetSinkHandler; ResetState closes it when present.
  /// </summary>
  private ISinkHandler _connectionEventCache;
  private IMetadataReader _connectionCapabilities;
  private IRuntimeSettings _runtimeSettings;
  /// <summary>
  /// Lazily built by GetDateTimeFormatter from the current properties; ResetState nulls it so the
  /// next open rebuilds it with the new settings.
  /// </summary>
  private IDateTimeFormatter _tableDateMetadata;
  /// <summary>
  /// Lazily built by GetDateFormatter; it is nulled together with the formatter above on reset.
  /// </summary>
  private IDateTimeFormatter _columnDateMetadata;

  public abstract StatementFactory GetDialect();

  public int ordinal = -1;
  /// <summary>
  /// Property values keyed by the names SetProperty produces (normalized, with whitespace removed).
  /// Values may be any object, but GetStringProperty yields null for anything that is not a string.
  /// </summary>
  private Dictionary2<string,object> _properties = new Dictionary2<string,object>();
  private IConnectionStringBuilder _connectionStringBuilder = new IConnectionStringBuilder();
  /// <summary>
  /// Per-instance identifier used as the pool key and as the suffix of the sinkevent log target.
  /// </summary>
  string _sessionID = InstanceIdentifier.NewId();
  /// <summary>
  /// Set by InitializeLogging when a log target exists; while it is null, WriteTrace skips the
  /// TraceWriter and writes only to _log.
  /// </summary>
  string _logInstanceID = null;
  /// <summary>
  /// Sequential id from NextConnectionId; it prefixes every TraceWriter line and is returned for
  /// the virtual "_userconnection" property.
  /// </summary>
  string _connectionUID = null;
  /// <summary>
  /// Becomes true only as the last step of OpenConnection. It changes how catalog and schema names
  /// default, and it limits which properties TrySetProperty may change.
  /// </summary>
  bool _isOpen = false;
  /// <summary>
  /// When set, InitializeLogging logs even without a log file and raises verbosity to at least 3.
  /// </summary>
  ITraceListener _traceListener = null;
  /// <summary>
  /// Secondary log sink; WriteTrace filters it by GetVerbosity.
  /// </summary>
  IMessageSink _log = null;
  /// <summary>
  /// Default value mode; LoadValueModes replaces it when an "emptyvaluemode" property is present.
  /// </summary>
  internal ColumnModeFlags emptyValueMode = ColumnModeFlags.EmptyMode;
  /// <summary>
  /// Replaced by LoadValueModes when a "nullvaluemode" property is present.
  /// </summary>
  internal ColumnModeFlags nullValueMode = ColumnModeFlags.NullMode;
  IFunctionRegistry _functionRegistry = new IFunctionRegistry();
  bool _hasRecording = false;
  /// <summary>
  /// Stopped and released by CloseKeepAlive.
  /// </summary>
  IKeepAliveTimer _keepAliveTimer = null;
  int _commandTimeout = -1;

#pragma warning disable

  public ConnectionBase() : this(null) {
  }

  /// <summary>
  /// The id is assigned before the cache is built so that the cache is created against a fully
  /// identified connection; the connection string goes to the builder as given.
  /// </summary>
  public ConnectionBase(string connectionString) {
    _connectionUID = NextConnectionId();
    _cache = new ISchemaCache(this);
    _connectionStringBuilder.SetConnectionString(connectionString);
  }

  /// <summary>
  /// While the connection is closed and no catalog is set, the name "EvdeFen" is returned. Once
  /// the connection is open, a missing catalog becomes "". With UpperCaseIdentifiers the result is
  /// upper-cased.
  /// </summary>
  public string GetCatalogName() {
    string catalog;
    // A configured CatalogPropertyName makes the catalog come from a differently named property;
    // SetProperty also mirrors such a property into "catalog".
    string prop = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.CatalogPropertyName);
    if (StringUtil.IsNullOrEmpty(prop)) {
      catalog = GetStringProperty("catalog");
    } else {
      catalog = GetStringProperty(prop);
    }
    // The placeholder is used only while the connection is closed and no catalog is set. Once
    // open, an unset catalog stays null here and becomes "" in the next step.
    if (!(_isOpen || catalog != null)) {
      catalog = "EvdeFen";
    }
    if (StringUtil.IsNullOrEmpty(catalog)) {
      catalog = "";
    }
    if (IsUpperCaseIdentifiers()) {
      catalog = catalog.ToUpper();
    }
    return catalog;
  }

  public string GetSchemaName() {
    // GetSchemaSetting returns "" unless UseSchemaProperty is configured, so by default the schema
    // is read from the property lookup below.
    var schema = GetSchemaSetting();
    if (schema == null || schema.Length == 0) {
      string prop = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.SchemaPropertyName);
      if (StringUtil.IsNullOrEmpty(prop)) {
        schema = GetStringProperty("schema");
      } else {
        schema = GetStringProperty(prop);
      }
    }
    // Closed with no schema gives "Twitter". When open with no schema, the result stays null,
    // unlike the catalog, which becomes "".
    if (!(_isOpen || schema != null)) {
      schema = "Twitter";
    }
    // The null check is needed because an open connection with no schema property still reaches
    // this point with null.
    if (IsUpperCaseIdentifiers() && schema != null) {
      schema = schema.ToUpper();
    }
    return schema;
  }

  public bool IsOpen() {
    var r = _isOpen;
    return r; 
  }

  /// <summary>
  /// Failures in Stop are swallowed so Close can continue. The field is cleared afterwards, so a
  /// second call does nothing.
  /// </summary>
  protected internal void CloseKeepAlive() {
    if (_keepAliveTimer != null) {
      try {
        _keepAliveTimer.Stop();
      }
      catch (Exception) {
        // Ignore and do not throw.
      }
      _keepAliveTimer = null;
    }
  }
  
#region FDAConnection

  /// <summary>
  /// The method to call when you need to connect to the data.
  /// </summary>
  public virtual void Open() {
    // The edition is read before the attempt so that a failure message can include it as well.
    var sb = new StringBuilderList();
    string edition = _connectionStringBuilder.GetEdition();

    // On failure, the masked connection string (BuildConnectionString with maskSecrets true) is
    // logged at verbosity 0 and the cause is wrapped in a ConnectionException. If the failure
    // happened before logging was set up, only _log can receive these lines.
    try {
      OpenConnection();
    }
    catch (Exception e) {
      sb.Append("Failed to open Twitter connection. Version: [17.0.6519.0]."); if(!StringUtil.IsNullOrEmpty(edition)) { sb.Append(" Edition: [" + edition + "]."); } WriteTrace(sb.ToString(), 0);
      WriteTrace("Connection String: " + BuildConnectionString(false, true), 0);
      throw new ConnectionException("ConnectionException", DataException.Wrap(e));
    }
    sb.Append(MessageFormatter.Format("Opened {0} connection. Version: {1}.", new object[] { "Twitter", "17.0.6519.0" })); if(!StringUtil.IsNullOrEmpty(edition)) { sb.Append(" ").Append(MessageFormatter.Format("Edition: [{0}].", new object[] { edition })); }
    WriteTrace(sb.ToString(), 1);
    WriteTrace(MessageFormatter.Format("Connection String: {0}", new object[] { BuildConnectionString(false, true) }), 1);

    // With ConnectOnOpen, the provider is asked to ensure its connection right after a successful
    // open, rather than on first use.
    if (GetBooleanProperty("ConnectOnOpen", false)) {
      Connect();
    }
  }


  /// <summary>
  /// The method to call when closing a connection to the data.
  /// </summary>
  public virtual void Close() {
    // The keep-alive timer is stopped even when the connection is not open.
    CloseKeepAlive();

    try {
      // Disconnect logs and swallows provider errors, so ResetState still runs after a failed
      // disconnect; only errors from ResetState reach the catch block.
      if (_isOpen) {
        Disconnect();
        ResetState();
      }
    }
    catch (Exception e) {
      WriteTrace("Failed to close Twitter connection. " + StringUtil.GetMessage(e), 1);
      throw new ConnectionException("ConnectionException", DataException.Wrap(e));
    }

    WriteTrace(MessageFormatter.Format("Closed {0} connection.", new object[] { "Twitter" }), 1);
    // The trace writer is removed only after the closing message, because WriteTrace needs
    // _logInstanceID to reach it.
    TraceWriter.Remove(_logInstanceID);
    _logInstanceID = null;
  }

  public void Connect() {
    IProviderConnection provider = GetConnection();
    try {
      // A ConnectionException is rethrown as it is, while any other exception is wrapped, so
      // callers always see a ConnectionException without double wrapping.
      provider.EnsureConnected();
    }
    catch (ConnectionException e) {
      throw e;
    }
    catch (Exception e) {
      throw new ConnectionException("ConnectionException", DataException.Wrap(e));
    }
  }

  public string[] GetCatalogs() {
    string[] list = null;

    // With MultipleCatalogs the provider lists the catalogs. Otherwise the result is a single
    // entry from GetCatalogName, which during open (before _isOpen is set) is the placeholder when
    // no catalog property exists.
    if (TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.MultipleCatalogs, false)) {
      try {
        list = GetConnection().GetCatalogs();
      }
      catch (Exception e) {
        WriteTrace(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) }), 1);
        throw e;
      }
    }
    else {
      list = new string[] { GetCatalogName() };
    }
    return list;
  }

  /// <summary>
  /// Returns schema entries (CatalogInfo) for a catalog, not table rows. With MultipleSchemas it
  /// reads the cache, then the provider; otherwise it builds one entry locally and ignores the
  /// catalog argument.
  /// </summary>
  public CatalogInfo[] GetTables(string catalog) {
    CatalogInfo[] list = null;

    if (TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.MultipleSchemas, false)) {
      try {
        lock (syncRoot) {
          var provider = GetConnection();

          // The cache is started before it is read; when caching of schemas is off, list stays
          // null and the provider is asked.
          if (GetBooleanProperty("cachemetadataschema", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheSchemasDefault, true))) {
            _cache.StartConnectionMetadataCache();
            list = _cache.GetSchemas(catalog);
          }

          if (list == null) {
            list = provider.GetSchemas(catalog);
            if (GetBooleanProperty("cachemetadataschema", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheSchemasDefault, true))) {
              // For a null catalog, the provider result is grouped by catalog case-insensitively.
              // The last spelling seen becomes the cache key. Example: entries for "Main", "MAIN"
              // and "Other" give key "MAIN", holding both Main and MAIN entries, and key "Other",
              // holding one. Entries with a null catalog are not cached.
              if (catalog == null) {
                var set = new Dictionary2<string,string>();
                foreach(var data in list) {
                  var c = data.GetCatalog();
                  if (c != null) {
                    set.Set(c.ToUpper(), c);
                  }
                }
                IEnumeratorWrapper keys = set.GetKeys();
                while (keys.MoveNext()) {
                  var real_catalog = set.Get((string)keys.GetCurrent());
                  var q1 = new List2<CatalogInfo>();
                  foreach(var data in list) {
                    var c = data.GetCatalog();
                    if (c != null && StringUtil.EqualsIgnoreCase(c, real_catalog)) {
                      q1.Add(data);
                    }
                  }
                  _cache.AddSchemas(real_catalog, q1.ToArray());
                }
              } else {
                _cache.AddSchemas(catalog, list);
              }
            }
          }
        }
      }
      catch (Exception e) {
        WriteTrace(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) }), 1);
        throw e;
      }
    }
    else {
      string schema;
      // In single-schema mode the schema is the configured schema only when UseSchemaProperty is
      // on; otherwise it is the fixed name "Twitter".
      if (TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.UseSchemaProperty, false)) {
        schema = GetSchemaName();
      } else {
        schema = "Twitter";
      }
      list = new CatalogInfo[] { 
        new CatalogInfo(GetCatalogName(), schema, null) 
      };
    }
    return list;
  }

  public virtual ITableSchemaRow[] GetTableSchema(string catalog, string schema) {
    var list = QueryTables(catalog, schema, null);
    return list;
  }

  public virtual ITableSchemaRow[] GetViewSchema(string catalog, string schema) {
    var list = QueryViews(catalog, schema, null);
    return list;
  }

  /// <summary>
  /// Returns the columns of one table. It uses the cache first; on a miss it asks a provider,
  /// optionally splits the result into per-table groups, rewrites names per the identifier
  /// settings, and caches each group. It throws when no group matches the requested table.
  /// </summary>
  public virtual ColumnDefinition[] GetColumnSchema(string catalog, string schema, string table) {
    var sb = new StringBuilderList();
    sb.Append(MessageFormatter.Format("Executed column schema query: [{0}],", new object[] { table }));
    long timeStart = Clock.Now();

    int returnLogLevel = 1;
    try {
      // Locks on the object ISchemaCache.GetTableLock returns for this table, not on the shared
      // syncRoot used by the other schema queries.
      lock (ISchemaCache.GetTableLock(table)) {
        bool isTableQuery = false;
        ColumnDefinition[] list = null;
        ColumnDefinition[] result = null;
        // The cache is started even when column caching is off, because later steps may still
        // write to it.
        _cache.StartConnectionMetadataCache();
        if (GetBooleanProperty("cachemetadatatablecolumns", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheColumnsDefault, true))) {
          list = _cache.GetColumns(CreateTableName(catalog, schema, table));
        }

        if (list == null) {
          WriteTrace(MessageFormatter.Format("Executing column schema query: [{0}].", new object[] { table }), 2);
          // System tables, as detected by ColumnDefinitionFactory.IsSystemTable, are answered by
          // MetadataSchemaProvider; the check at the caching step keeps their columns out of the
          // cache.
          if (!StringUtil.IsNullOrEmpty(table)) {
            isTableQuery = ColumnDefinitionFactory.IsSystemTable(table);
          }

          IProviderConnection provider;
          if (isTableQuery) {
            provider = new MetadataSchemaProvider();
            provider.SetConnection(this);
          }
          else {
            provider = GetConnection();
            // With "cachemetadata", provider calls go through a CachingDecorator in addition to
            // the schema cache.
            if (GetBooleanProperty("cachemetadata", false)) {
              provider = new CachingDecorator(this, provider);
            }
          }
          list = provider.GetColumns(catalog, schema, table);
          var columns = new List2<ColumnDefinition[]>();
          // GroupColumnsByTable lets one provider call return several tables. Rows are grouped by
          // lower-cased table name and given new ordinals per group. When a table was requested,
          // every row is grouped under that name. Example: rows t1.a, t1.b, t2.x with no table
          // give t1 (0, 1) and t2 (0).
          if (TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.GroupColumnsByTable)) {
            var temp_columns = new Dictionary2<string, List2<ColumnDefinition>>();
            var index = 0;
            foreach(var x in list) {
              var table_name = x.GetTableName();
              if (!StringUtil.IsNullOrEmpty(table)) {
                table_name = table;
              }
              var normalized_table_name = table_name.ToLower();
              List2<ColumnDefinition> c;
              if (temp_columns.ContainsKey(normalized_table_name)) {
                c = temp_columns.Get(normalized_table_name);
              }
              else {
                c = new List2<ColumnDefinition>();
                temp_columns.Set(normalized_table_name, c);
                index = 0;
              }
              c.Add(new ColumnDefinition(index++, x));
            }

            IEnumeratorWrapper keys = temp_columns.GetKeys();
            while (keys.MoveNext()) {
              List2<ColumnDefinition> q1 = temp_columns.Get((string)keys.GetCurrent());
              columns.Add(q1.ToArray());
            }
          } else {
            columns.Add(list);
          }

          foreach (ColumnDefinition[] group in columns) {
            ColumnDefinition[] values = group;
            var upperCase = IsUpperCaseIdentifiers();
            var returnCatalog = GetBooleanProperty("ReturnCatalog", true);
            var returnSchema = GetBooleanProperty("ReturnSchema", true);
            // Rows are rebuilt only when a setting changes them. Every other column attribute is
            // copied unchanged into the new ColumnDefinition.
            if (upperCase || !returnCatalog || !returnSchema) {
              var columns_result = new List2<ColumnDefinition>();
              foreach(var item in values) {
                var p = item.GetCatalog();
                var q = item.GetSchema();
                var r = item.GetTableName();
                var s = item.GetColumnName();
                if (!returnCatalog) {
                  p = null;
                }
                if (!returnSchema) {
                  q = null;
                }
                if (upperCase) {
                  p = Metadata_FormatItem(p);
                  q = Metadata_FormatItem(q);
                  r = Metadata_FormatItem(r);
                  s = Metadata_FormatItem(s);
                }
                ColumnDefinition result_item = new ColumnDefinition(
                  item.GetOrdinal(),
                  item.GetDataType(),
                  p,
                  q,
                  r,
                  s,
                  item.GetSize(),
                  item.GetPrecision(),
                  item.GetScale(),
                  item.GetDescription(),
                  item.IsNullable(),
                  item.IsAutoIncrement(),
                  item.IsUnique(),
                  item.IsHidden(),
                  item.IsReadOnly(),
                  item.IsFilterable(),
                  item.IsKey(),
                  item.IsForeignKey(),
                  item.GetDefaultValue(),
                  item.GetReference(),
                  item.GetExtendedProperties()
                  );
                columns_result.Add(result_item);
              }
              values = columns_result.ToTypedArray(typeof(ColumnDefinition));
            }
            // A group is named by its first column's table name, falling back to the requested
            // table when that name is empty.
            string new_table_name = null;
            string internal_table_name = null;
            if (values.Length > 0) {
              new_table_name = values[0].GetTableName();
              internal_table_name = values[0].GetAttribute("InternalTableName");
            }
            if (StringUtil.IsNullOrEmpty(new_table_name)) {
              new_table_name = table;
            }
            // The first group whose InternalTableName attribute or table name equals the requested
            // table, ignoring case, becomes the result. The other groups are only cached. Example:
            // a request for "users" matches a group whose first column has InternalTableName
            // "users" even if its table name differs.
            if (result == null && table != null) {
              if (StringUtil.EqualsIgnoreCase(internal_table_name, table)) {
                new_table_name = values[0].GetTableName();
                result = values;
              } else {
                if (StringUtil.EqualsIgnoreCase(new_table_name, table)) {
                  result = values;
                }
              }
            }
            // Each group is cached under its own name, so later requests for other grouped tables
            // are served from the cache. An existing entry is never overwritten.
            if (!isTableQuery && GetBooleanProperty("cachemetadatatablecolumns", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheColumnsDefault, true))) {
              if (this._cache.GetColumns(CreateTableName(catalog, schema, new_table_name)) == null) {
                this._cache.AddColumns(CreateTableName(catalog, schema, new_table_name), values);
              }
            }
          }
        } else {
          // A cache hit is logged at verbosity 4 instead of 1, so it appears only at high
          // verbosity.
          result = list;
          returnLogLevel = 4;
          WriteTrace(MessageFormatter.Format("Executing column schema query: [{0}].", new object[] { table }), returnLogLevel);
        }

        // An empty result or a miss on the requested table is reported as a ConnectionException
        // naming the table.
        if (result == null || result.Length <= 0) {
          throw ExceptionFactory.Create("ConnectionException", 
            "Unable to retrieve columns for table [{0}].", new object[] {
              table
            }
          );
        }

        long timeFinish = Clock.Now();
        // The reported count is the length of the fetched or cached list, before any grouping.
        sb.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] { list.Length, timeFinish - timeStart })); WriteTrace(sb.ToString(), returnLogLevel);
        return result;
      }
    }
    catch(Exception e) {
      sb.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) })); WriteTrace(sb.ToString(), 1);
      throw e;
    }
  }

  public virtual IProcedureSchemaRow[] GetProcedureSchema(string catalog, string schema) {

    var list = QueryProcedureRows(catalog, schema, null);
    return list;
  }

  /// <summary>
  /// Same cache-then-provider pattern as GetColumnSchema, under the shared syncRoot lock. An empty
  /// parameter list is returned and cached rather than treated as an error.
  /// </summary>
  public virtual IProcedureParameterRow[] GetProcedureParameterSchema(string catalog, string schema, string procedure) {

    var sb = new StringBuilderList();
    sb.Append(MessageFormatter.Format("Executed procedure parameters schema query: [{0}].", new object[] { procedure }));
    long timeStart = Clock.Now();

    try {
      lock (syncRoot) {
        IProcedureParameterRow[] list = null;

        // When parameter caching is off, the cache is not started here and list stays null, so the
        // provider is always asked.
        if (GetBooleanProperty("cachemetadataprocedureparameters", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheProcedureParametersDefault, true))) {
          _cache.StartConnectionMetadataCache();
          list = _cache.GetProcedureParameters(CreateTableName(catalog, schema, procedure));
        }

        if (list == null) {
          var provider = GetConnection();
          if (GetBooleanProperty("cachemetadata", false)) {
            provider = new CachingDecorator(this, provider);
          }
          
          var tempList = new List2<IProcedureParameterRow>();

          list = provider.GetProcedureParameters(catalog, schema, procedure);
          var IsUpperCase = IsUpperCaseIdentifiers();
          var returnCatalog = GetBooleanProperty("ReturnCatalog", true);
          var returnSchema = GetBooleanProperty("ReturnSchema", true);

          // Rows are rebuilt only when uppercasing or omission of catalog or schema applies.
          if(IsUpperCase || !returnCatalog || !returnSchema) {
            foreach(var item in list) {
              var cat = item.GetCatalog();
              var sch = item.GetSchema();
              var pro = item.GetProcedureName();
              var cpro = item.GetParameterName();

              if (!returnCatalog) {
                cat = null;
              }
              if (!returnSchema) {
                sch = null;
              }
              if (IsUpperCase) {
                cat = Metadata_FormatItem(cat);
                sch = Metadata_FormatItem(sch);
                pro = Metadata_FormatItem(pro);
                cpro = Metadata_FormatItem(cpro);
              }

              IProcedureParameterRow result_item = new IProcedureParameterRow(
                item.GetOrdinal(),
                item.GetDataType(),
                Metadata_FormatItem(cat),
                sch,
                pro,
                cpro,
                item.GetDirection(),
                item.GetSize(),
                item.GetPrecision(),
                item.GetScale(),
                item.IsNullable(),
                item.GetDescription(),
                item.GetDefaultValue(),
                item.IsRequired(),
                item.GetExtendedProperties()
                );
              tempList.Add(result_item);

            }
            list = tempList.ToTypedArray(typeof(IProcedureParameterRow));
          }
          
          // Rows are cached after rewriting, so cached entries already reflect the case and
          // omission settings; an existing entry is kept.
          if (GetBooleanProperty("cachemetadataprocedureparameters", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheProcedureParametersDefault, true))) {
            if (this._cache.GetProcedureParameters(CreateTableName(catalog, schema, procedure)) == null) {
              this._cache.AddProcedureParameters(CreateTableName(catalog, schema, procedure), list);
            }
          }
        }

        long timeFinish = Clock.Now();
        sb.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] { list.Length, timeFinish - timeStart })); 
        WriteTrace(sb.ToString(), 1);
        return list;
      }
    }
    catch (Exception e) {
      sb.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) })); 
      WriteTrace(sb.ToString(), 1);
      throw e;
    }
  }

  public TableInfoList BuildTableFilter(string catalog, string schema, string table) {
    // Passes false for includeHidden, so hidden tables are excluded.
    var list = CacheQuery(catalog, schema, table, SchemaQueryKind.Table, false, true);
    return list;
  }

  public TableInfoList BuildTableFilterWithSchema(string catalog, string schema, string table, bool includeCachedValues) {
    // Passes includeCachedValues on as CacheQuery's includeHidden argument.
    var list = CacheQuery(catalog, schema, table, SchemaQueryKind.Table, includeCachedValues, true);
    return list;
  }

  public TableInfoList BuildViewFilter(string catalog, string schema, string view) {
    var list = CacheQuery(catalog, schema, view, SchemaQueryKind.View, false, true);
    return list;
  }

  /// <summary>
  /// Passes includeCachedValues on as CacheQuery's includeHidden argument.
  /// </summary>
  public TableInfoList BuildViewFilterWithSchema(string catalog, string schema, string view, bool includeCachedValues) {
    var list = CacheQuery(catalog, schema, view, SchemaQueryKind.View, includeCachedValues, true);
    return list;
  }

  public ProcedureInfoList BuildProcedureFilter(string catalog, string schema, string procedure) {
    var list = QueryProcedures(catalog, schema, procedure, true);
    return list;
  }

  public ProcedureParameterCollection GetProcedureParameters(string catalog, string schema, string procedure) {
    // A named procedure is queried directly. An empty or null name lists all procedures and merges
    // each one's parameters by calling this method again per procedure.
    if(!StringUtil.IsNullOrEmpty(procedure)) {
      try {
        var list = QueryProcedureParameters(catalog, schema, procedure, true);
        return list;
      }
      catch (Exception e) {
        throw new ConnectionException("ConnectionException", DataException.Wrap(e));
      }
    }
    else {
      ProcedureInfoList procedures = BuildProcedureFilter(catalog, schema, null);
      ProcedureParameterCollection procedure_parameters = new ProcedureParameterCollection();
      for(int i = 0; i < procedures.Count(); i++) {
        string inner_catalog = procedures.GetCatalog(i);
        string inner_schema = procedures.GetSchema(i);
        string inner_name = procedures.GetName(i);
        ProcedureParameterCollection procedure_inner_parameters = GetProcedureParameters(inner_catalog, inner_schema, inner_name);
        procedure_parameters.AddRange(procedure_inner_parameters);
      }
      return procedure_parameters;
    }
  }

  public ColumnCollection GetColumns(string catalog, string schema, string table) {
    var list = GetColumnsFiltered(catalog, schema, table, true);
    return list;
  }

  public ColumnCollection GetColumnsFiltered(string catalog, string schema, string table, bool includeCachedValues) {
    // A null table is treated as empty, which selects the path that collects columns for every
    // table and view.
    table = table ?? string.Empty;
    string table_alias = ColumnDefinitionFactory.NormalizeTableName(table);
    
    if (!StringUtil.IsNullOrEmpty(table_alias)) {
      try {
        // Passes false for includeHidden and includeCachedValues as includePseudoColumns, so
        // hidden columns are dropped and pseudo columns follow the flag.
        var list = QueryColumns(catalog, schema, table_alias, false, includeCachedValues);
        return list;
      }
      catch (Exception e) {
        throw new ConnectionException("ConnectionException", DataException.Wrap(e));
      }
    }
    else {
      // Tables and views are combined, and each one's columns are fetched through this method
      // again, so each inner call takes the named path above.
      var tables = new TableInfoList();
      tables.AddRange(BuildTableFilter(catalog, schema, null));
      tables.AddRange(BuildViewFilter(catalog, schema, null));
      var columns = new ColumnCollection();
      for(int i = 0; i < tables.Count(); i++) {
        string inner_catalog = tables.GetCatalog(i);
        string inner_schema = tables.GetSchema(i);
        string inner_name = tables.GetName(i);
        var inner_columns = GetColumnsFiltered(inner_catalog, inner_schema, inner_name, includeCachedValues);

        columns.AddRange(inner_columns);
      }
      return columns;
    }
  }

  /// <summary>
  /// Keeps only key columns and columns that carry a reference. A reference must contain a dot
  /// separating table and column: "users.id" passes, while "users" throws a ConnectionException.
  /// </summary>
  public ColumnFlagsProvider GetColumnReference(string catalog, string schema, string table) {
    ColumnCollection all_columns = GetColumns(catalog, schema, table);
    List2<ColumnDefinition> columns = new List2<ColumnDefinition>();
    for (int i = 0; i < all_columns.Count(); i++) {
      ColumnDefinition raw_column = all_columns.Get(i);
      bool is_primary_column = raw_column.IsKey();
      string raw_refence = raw_column.GetReference();
      bool hasReference = !StringUtil.IsNullOrEmpty(raw_refence);
      if (hasReference && raw_refence.IndexOf('.') == -1) {
        throw ExceptionFactory.Create("ConnectionException", 
          "Reference [{0}] does not contain table name and column name.", new object[] { raw_refence }
        );
      }
      if (is_primary_column || hasReference) {
        columns.Add(raw_column);
      }
    }
    ColumnFlagsProvider result = new ColumnFlagsProvider(columns.ToTypedArray(typeof(ColumnDefinition)));
    return result;
  }

  /// <summary>
  /// Returns the stored reader when one exists; otherwise it builds a new reader on each call
  /// without storing it.
  /// </summary>
  public IMetadataReader GetMetadataReader() {
    IMetadataReader caps;
    if (_connectionCapabilities == null) {
      caps = new IMetadataReader(this);
    } else {
      caps = _connectionCapabilities;
    }
    return caps;
  }

  /// <summary>
  /// Builds a map from lower-cased table alias to columns for a parsed query; a null query gives an
  /// empty map.
  /// </summary>
  public Dictionary2<string,ColumnCollection> GetColumnsByTable(IQueryNode query) {
    if (query != null) {
      var map = new Dictionary2<string,ColumnCollection>();
      this.CollectTableColumns(query, map);
      return map;
    }
    return new Dictionary2<string,ColumnCollection>();
  }
  
  public ISinkHandler GetSinkHandler() {
    return _connectionEventCache;
  }
  
  /// <summary>
  /// Returns the stored keys as SetProperty normalized them, not as the caller spelled them.
  /// </summary>
  public List2<string> GetPropertyNames() {
    List2<string> list = new List2<string>();

    IEnumeratorWrapper vals = _properties.GetKeys();
    while (vals.MoveNext()) {
      string s = (string)vals.GetCurrent();
      list.Add(s);
    }

    return list;
  }

  public void TrySetProperty(string prop, string value) {
    // Once the connection is open, only names starting with "_" (or a null name) are accepted;
    // other changes are dropped silently.
    if (!IsOpen() || prop == null || prop.StartsWith("_")) {
      SetProperty(prop, value);
    }
  }


  public string GetStringProperty(string prop) {
    var raw = GetPropertyValue(prop);
    string result;
    // Values that are not strings, such as objects passed to SetProperty, read as null here.
    if (raw is string) {
      result = (string)raw;
    } else {
      result = null;
    }
    return result;
  }

  /// <summary>
  /// Looks up the normalized key first. Two virtual names are computed when nothing is stored.
  /// "_userconnection" gives the connection id. "_defaultlocation" gives Location, or else the
  /// directory of the schema source, with errors ignored so the value may be null.
  /// </summary>
  public object GetPropertyValue(string prop) {
    var normalized_prop = StringUtil.NormalizeKey(prop);
    object value;
    if (_properties.ContainsKey(normalized_prop)) {
      value = _properties.Get(normalized_prop);
    } else {
      if (StringUtil.IsMatch("_userconnection", prop)) {
        value = _connectionUID;
      } else if (StringUtil.IsMatch("_defaultlocation", prop)) {
        var dd = GetStringProperty("Location");
        if (dd == null || dd.Length == 0) {
          try {
            dd = new PathHelper(GetSchemaSource()).GetDirectory();
          }
          catch (Exception) {
          }
        }
        value = dd;
      } else {
        value = null;
      }
    }
    return value;
  }

  public bool GetBooleanProperty(string prop, bool defaultValue) {
    try {
      // A missing property falls back to defaultValue through ToBoolean, and a ConnectionException
      // while converting also gives defaultValue.
      var returnValue = StringUtil.ToBoolean(GetStringProperty(prop), defaultValue);
      return returnValue;
    }
    catch (ConnectionException) {
      return defaultValue;
    }
  }

  public int GetIntProperty(string prop, int defaultValue) {
    try {
      // Mirrors GetBooleanProperty: any ConnectionException during conversion gives defaultValue.
      var returnValue = StringUtil.ToInt32(GetStringProperty(prop), defaultValue);
      return returnValue;
    }
    catch (ConnectionException) {
      return defaultValue;
    }
  }


  public bool HasRecording() {
    bool recording = this._hasRecording;
    return recording;
  }

  /// <summary>
  /// Writes to two sinks. The TraceWriter applies the verbosity it was created with. _log is
  /// filtered here: -1 always passes, and other levels pass only up to GetVerbosity. Example: with
  /// Verbosity "2", levels 1 and 2 reach _log while level 4 (a cache hit) does not. All errors are
  /// swallowed so logging cannot break an operation.
  /// </summary>
  public void WriteTrace(string message, int verbosity) {

    try {
      if (_logInstanceID != null) {
        var instance = TraceWriter.Get(_logInstanceID);
        instance.Write(verbosity, "[Connection: {0}]\t{1}", new string[] { _connectionUID, message });
      }


      if (_log != null && (verbosity == -1 || verbosity <= GetVerbosity())) {
        _log.Write(message);
      }
    }
    catch (Exception) {
    }
  }

  /// <summary>
  /// True when QueryPassthrough is set, or when the configuration says SQL parsing is not supported
  /// (SupportsSqlParsing defaults to true).
  /// </summary>
  public bool IsPassthroughQuery() {
    var q1 = GetBooleanProperty("QueryPassthrough", false);
    bool ret;
    if (!q1) {
      q1 = !TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.SupportsSqlParsing, true);
    }
    ret = q1;
    return ret;
  }
    
  public IConnectionStringBuilder GetProperties() {
    IConnectionStringBuilder setting = _connectionStringBuilder;
    return setting;
  }

  /// <summary>
  /// The provider is created once per open and reused by every metadata query; ResetState clears
  /// it.
  /// </summary>
  public virtual IProviderConnection GetConnection() {
    if (_provider == null) {
      _provider = CreateConnection();
    }
    return _provider;
  }

  public virtual IProviderConnection CreateConnection() {
    ProviderKind level;
    // "supportenhancedsql" chooses the Enhanced kind; without it the Standard kind is used.
    if (GetBooleanProperty("supportenhancedsql", false)) {
      level = ProviderKind.Enhanced;
    }
    else {
      level = ProviderKind.Standard;
    }
    var model = CreateConnectionOfKind(level);
    return model;
  }

  public IProviderConnection CreateConnectionOfKind(ProviderKind level) {
    IProviderConnection provider;
    // Pipeline builds a generic provider directly, and every other kind comes from the registry;
    // the provider is always bound to this connection before it is returned.
    if (level == ProviderKind.Pipeline) {
      provider = new GenericProviderConnection(this, null);
    } else {
      provider = TwitterOperationRegistry.BuildPipeline(level);
    }
    provider.SetConnection(this);
    return provider;
  }

  public string GetConnectionName() {
    var key = _connectionUID;
    return key;
  }

  public IFunctionProvider GetFunctionRegistry() {
    IFunctionProvider registry = _functionRegistry;
    return registry;
  }

  /// <summary>
  /// Built once and then reused, so property changes made after the first call take effect only
  /// after ResetState. AdjustToGmt and ConvertToGmt are both taken from the same
  /// "convertdatetimetogmt" property.
  /// </summary>
  public IDateTimeFormatter GetDateTimeFormatter() {
    if (_tableDateMetadata == null) {
      _tableDateMetadata = IDateTimeFormatter.DateTimeFormats.GetCurrent();
      _tableDateMetadata.SetLocalize(TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.LocalizeDateTimes, false));
      _tableDateMetadata.SetAdjustToGmt(GetBooleanProperty("convertdatetimetogmt", false));
      _tableDateMetadata.SetConvertToGmt(GetBooleanProperty("convertdatetimetogmt", false));
      _tableDateMetadata.SetCulture(_connectionStringBuilder.GetFormatCulture());

      var dt_format = GetStringProperty("DateTimeStringFormat");
      if (StringUtil.IsNullOrEmpty(dt_format)) {
        // Without DateTimeStringFormat, the target pattern is ISO-like, with milliseconds and a
        // zone offset.
        dt_format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
      }
      _tableDateMetadata.SetTargetFormat(dt_format);

      _tableDateMetadata.SetSourceFormats(new string[0]);

      _tableDateMetadata.SetMode(IDateTimeFormatter.OffsetMode.Default);
    }
    return _tableDateMetadata;
  }

  /// <summary>
  /// Unlike GetDateTimeFormatter, this one uses the "culture"-based culture and takes its source
  /// formats, target format and GMT adjustment (default true) from configuration. It also applies
  /// the two replace-invalid properties and the OdbcSQLOffset mode.
  /// </summary>
  public IDateTimeFormatter GetDateFormatter() {
    if (_columnDateMetadata == null) {
      _columnDateMetadata = IDateTimeFormatter.DateTimeFormats.GetCurrent();
      _columnDateMetadata.SetCulture(_connectionStringBuilder.GetCulture());
      _columnDateMetadata.SetLocalize(TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.LocalizeDateTimes, false));
      _columnDateMetadata.SetConvertToGmt(GetBooleanProperty("convertdatetimetogmt", false));
      _columnDateMetadata.SetAdjustToGmt(TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.AdjustDateTimes, true));
      _columnDateMetadata.SetSourceFormats(TwitterOperationRegistry.ConfigProperties.GetStringArray(ConfigKey.SourceDateTimeFormats, new string[0]));
      _columnDateMetadata.SetTargetFormat(TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.TargetDateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
      _columnDateMetadata.SetReplaceInvalid(GetBooleanProperty("replaceinvaliddateswithnull", false));
      _columnDateMetadata.SetReplaceInvalidWithNull(GetBooleanProperty("ReplaceInvalidTypesWithNull", false));
      _columnDateMetadata.SetMode(IDateTimeFormatter.OffsetMode.OdbcSQLOffset);
    }
    return _columnDateMetadata;
  }

  public void RegisterFunction(CustomFunction s) {
    _functionRegistry.Register(s);
  }

  public CustomFunction FindFunction(string directive) {
    CustomFunction data = _functionRegistry.Find(directive);
    return data;
  }

  public ICommandBuilder CreateCommandBuilder() {
    // A configured command builder object is used when present; otherwise a new CommandBuilder is
    // created. Either way it is bound to this connection.
    ICommandBuilder reader = (ICommandBuilder)TwitterOperationRegistry.ConfigProperties.GetObject(ConfigKey.CommandBuilderType);
    if (reader == null) {
      reader = new CommandBuilder();
    }
    reader.SetConnection(this);
    return reader;
  }

  internal ISchemaCache GetSchemaCache() {
    var cache = _cache;
    return cache;
  }

  internal NameQuoting GetNameQuoting() {
    var converter = NameQuoting.None;
    var open = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.OpenQuote, null);
    var close = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.CloseQuote, null);

    // Quoting applies only when both quote strings are configured. Example: "[" and "]" give the
    // pattern "[{0}]"; with either one missing, NameQuoting.None is returned.
    if (open != null && close != null) {
      converter = new NameQuoting(open+"{0}"+close, "@", true, false, true, false, false);
    }

    return converter;
  }

  internal int GetTimeout() {
    // 15 is kept when Timeout is missing or fails to parse, because any parse exception is
    // ignored.
    var timeout = 15;
    try {
      timeout = BooleanParser.ParseInt(GetStringProperty("Timeout"));
    }
    catch (Exception) {
      // Ignore error, return default
    }
    return timeout;
  }

  /// <summary>
  /// Empty and absolute paths come back unchanged. Next comes the path under the current directory:
  /// with assemblyPath it is accepted when StringUtil.Exists finds it, otherwise only when a file
  /// exists there. Last comes the path under the executing assembly's directory, with no existence
  /// check. Any exception gives null.
  /// </summary>
  public string ResolveFilePath(string location, bool assemblyPath) {
    try {
      if (StringUtil.IsNullOrEmpty(location)) return location;
      if (StringUtil.IsAbsolutePath(location)) return location;

      string localpath = GetUserFromHome(location);
      if (localpath != null)
        return localpath;

      string cd = StringUtil.CombinePath(Directory.GetCurrentDirectory(), location);

      if (assemblyPath && StringUtil.Exists(cd)) {
        return cd;
      }
      if (StringUtil.FileExists(cd)) return cd;
      return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), location);
    }
    catch (Exception) {
      return null;
    }
  }

  public string GetLocation() {
    string location = GetStringProperty("Location");
    location = ResolveFileLocation(location);
    // Normalized through ResolveFileLocation, and never null: a missing Location becomes "".
    return location == null ? "" : location;
  }

  /// <summary>
  /// Chooses the folder for schema files. With MultipleSchemas it is Location itself. Otherwise a
  /// schema other than "Twitter" (compared ignoring case) names a subfolder: Location "data" with
  /// schema "Archive" gives data combined with Archive.
  /// </summary>
  internal string GetLocationForSchema() {
    string location;
    if (TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.MultipleSchemas)) {
      location = GetLocation();
    } else {
      string schema = GetSchemaName();
      if (schema == null || PathUtils.EqualsIgnoreCase(schema, "Twitter")) {
        location = GetLocation();
      } else {
        location = StringUtil.CombinePath(GetLocation(), schema);
      }
    }
    return location;
  }

  internal string GetSchemaSetting() {
    string result;
    // Without UseSchemaProperty this is "", which sends GetSchemaName to its property lookup; with
    // it, "schema" is used, falling back to "profile".
    if (!TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.UseSchemaProperty)) {
      result = "";
    } else {
      string schema = GetStringProperty("schema");
      if (schema == null || schema.Length == 0) {
        schema = GetStringProperty("profile");
      }
      result = schema;
    }
    return result;
  }

  internal string GetLogFile() {
    string logFile = GetStringProperty("Logfile");
    logFile = ResolveFileLocation(logFile);
    // Resolved like Location and never null; an empty result means no log file.
    return logFile == null ? "" : logFile;
  }

  internal int GetVerbosity() {
    // Defaults to 1 when Verbosity is missing, empty, or fails to convert with a
    // ConnectionException.
    int verbosity = 1;
    try {
      string value = GetStringProperty("Verbosity");
      if (value != null && !value.Equals("")) {
        verbosity = StringUtil.ToInt32(GetStringProperty("Verbosity"), 1);
      }
    }
    catch (ConnectionException) {
      verbosity = 1;
    }
    return verbosity;
  }

  internal bool IsUpperCaseIdentifiers() {
    bool upper = GetBooleanProperty("UpperCaseIdentifiers", false);
    return upper;
  }

  internal int GetDefaultColumnSize() {
    string size = GetStringProperty("defaultcolumnsize");
    // A missing or empty setting becomes "2000" before conversion.
    if (!(size != null && size.Length > 0)) {
      size = "2000";
    }
    return ConnectionHelper2.ToInt32(size);
  }

  /// <summary>
  /// The three nested connection strings are applied in this order. Each key goes through
  /// SetProperty, so for the same key "profilesettings" overrides "applicationsettings", which
  /// overrides "other".
  /// </summary>
  internal void LoadDefaultProperties() {
    if (_properties.ContainsKey("other")) {
      ApplyConnectionString((string)_properties.Get("other"));
    }
    if (_properties.ContainsKey("applicationsettings")) {
      ApplyConnectionString((string)_properties.Get("applicationsettings"));
    }
    if (_properties.ContainsKey("profilesettings")) {
      ApplyConnectionString((string)_properties.Get("profilesettings"));
    }
  }

  internal void ApplyConnectionString(string connectionString) {
    // Every parsed pair goes through SetProperty, so key normalization and the catalog/schema and
    // uid/pwd aliases apply to nested settings too.
    ConnectionPropertySet props = ConnectionHelper2.ParseConnectionString(connectionString);
    IEnumeratorWrapper keys = props.GetKeys();
    while (keys.MoveNext()) {
      string key = (string)keys.GetCurrent();
      SetProperty(key, (string)props.Get(key));
    }
  }

  internal string GetInstanceId() {
    string id = _sessionID;
    return id;
  }

  public string GetConnectionStringNoPassword(bool filtered) {
    // Passes maskSecrets as false, so values are written as stored; only the filtered flag decides
    // which keys appear.
    string value = BuildConnectionString(filtered, false);
    return value;
  }

  /// <summary>
  /// Keys are sorted, so the output order does not depend on insertion order. Non-string values and
  /// "connectionobject" are always skipped. With filtered, "_" keys and names rejected by
  /// IsConnectionStringProperty are dropped. Example output: location="x";verbosity="3".
  /// </summary>
  public string BuildConnectionString(bool filtered, bool maskSecrets) {
    var sb = new StringBuilderList();
    var keys = new ObjectList();
    IEnumeratorWrapper it = _properties.GetKeys();
    while (it.MoveNext()) {
      keys.Add((string)it.GetCurrent());
    }
    keys.Sort();
    for (int i = 0; i < keys.Count(); i++) {
      string key = (string)keys.Get(i);
      object raw = _properties.Get(key);
      if (!(raw is string)) {
        continue;
      }
      string value = (string)raw;
      if (key.Equals("connectionobject")) {
        continue;
      }
      if (filtered && key.StartsWith("_")) {
        continue;
      }
      if (filtered && !IsConnectionStringProperty(key)) {
        continue;
      }
      // "cacheconnection" holds a whole connection string and is masked as one; every other value
      // is masked according to its key.
      if (maskSecrets) {
        if (key.ToLower().Equals("cacheconnection")) {
          value = StringUtil.MaskConnectionString(value, false);
        } else {
          value = StringUtil.MaskValue(key, value);
        }
      }
      // Embedded quotes are doubled inside the surrounding quotes: a"b becomes "a""b".
      value = "\"" + value.Replace("\"", "\"\"") + "\"";
      if (sb.Length() > 0) {
        sb.Append(";");
      }
      sb.Append(StringUtil.Format("{0}={1}", new string[] { key, value }));
    }
    return sb.ToString();
  }

  public string GetSchemaSource() {
    string source = this._cache.GetSchemaSource();
    return source;
  }

  /// <summary>
  /// A non-empty exact name is looked up in the cache first. Otherwise the full table or view list
  /// is queried, then filtered by hidden flag and by name ignoring case. Sorting follows
  /// SortTables, which defaults to true.
  /// </summary>
  internal TableInfoList QueryRestricted(string catalog, string schema, string table, SchemaQueryKind kind, bool includeHidden, bool log) {
    ITableSchemaRow[] rows = null;
    if (!StringUtil.IsNullOrEmpty(table)) {
      ITableSchemaRow cached = this._cache.GetTable(CreateTableName(catalog, schema, table), kind);
      if (cached != null) {
        rows = new ITableSchemaRow[] { cached };
      }
    }
    if (rows == null) {
      try {
        if (kind == SchemaQueryKind.View) {
          rows = QueryViews(catalog, schema, table);
        } else {
          rows = QueryTables(catalog, schema, table);
        }
      }
      catch (Exception e) {
        throw new ConnectionException("ConnectionException", DataException.Wrap(e));
      }
    }
    // No filtering happens only when hidden rows are wanted and no name is given; in every other
    // case both tests run.
    if (!(includeHidden && table == null)) {
      var filtered = new List2<ITableSchemaRow>();
      foreach (var row in rows) {
        if (!includeHidden && row.IsHidden()) {
          continue;
        }
        if (table == null || PathUtils.EqualsIgnoreCase(table, row.GetName())) {
          filtered.Add(row);
        }
      }
      rows = filtered.ToTypedArray(typeof(ITableSchemaRow));
    }
    var result = new TableInfoList(rows);
    if (TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.SortTables, true)) {
      result.Sort();
    }
    return result;
  }

  internal ColumnCollection QueryColumns(string catalog, string schema, string table, bool includeHidden, bool includePseudoColumns) {
    ColumnDefinition[] columns;
    try {
      columns = GetColumnSchema(catalog, schema, table);
      // Filtering is skipped only when both flags are true. Whenever it runs, hidden columns are
      // dropped even if includeHidden is true, and pseudo columns (IsPseudoColumn attribute) are
      // dropped only when includePseudoColumns is false.
      if (!(includeHidden && includePseudoColumns)) {
        var filtered = new List2<ColumnDefinition>();
        foreach (var column in columns) {
          if (!includePseudoColumns && StringUtil.ToBoolean(column.GetAttribute("IsPseudoColumn"), false)) {
            continue;
          }
          if (!column.IsHidden()) {
            filtered.Add(column);
          }
        }
        columns = filtered.ToTypedArray(typeof(ColumnDefinition));
      }
    }
    catch (Exception e) {
      throw new ConnectionException("ConnectionException", DataException.Wrap(e));
    }
    return new ColumnCollection(columns);
  }

  internal ProcedureInfoList QueryProcedures(string catalog, string schema, string procedure, bool log) {
    var sb = new StringBuilderList();
    sb.Append(MessageFormatter.Format("Executing procedure schema query: [{0}],", new object[] { procedure }));
    // Logged at verbosity 3 only when log is set.
    if (log) {
      WriteTrace(sb.ToString(), 3);
    }
    IProcedureSchemaRow[] rows;
    try {
      rows = QueryProcedureRows(catalog, schema, procedure);
    }
    catch (Exception e) {
      throw new ConnectionException("ConnectionException", DataException.Wrap(e));
    }
    // Filtering by name, ignoring case, happens only when a procedure name was given and rows
    // exist.
    if (!(rows == null || procedure == null)) {
      var filtered = new List2<IProcedureSchemaRow>();
      foreach (var row in rows) {
        if (procedure == null || PathUtils.EqualsIgnoreCase(procedure, row.GetName())) {
          filtered.Add(row);
        }
      }
      rows = filtered.ToTypedArray(typeof(IProcedureSchemaRow));
    }
    var result = new ProcedureInfoList(rows);
    if (TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.SortProcedures, true)) {
      result.Sort();
    }
    return result;
  }

  internal ProcedureParameterCollection QueryProcedureParameters(string catalog, string schema, string procedure, bool log) {
    IProcedureParameterRow[] rows;
    try {
      // Any failure, including the ConnectionException that GetProcedureParameterSchema itself may
      // raise, is wrapped in a new ConnectionException.
      rows = GetProcedureParameterSchema(catalog, schema, procedure);
    }
    catch (Exception e) {
      throw new ConnectionException("ConnectionException", DataException.Wrap(e));
    }
    return new ProcedureParameterCollection(rows);
  }

  protected internal virtual IRuntimeSettings GetRuntimeSettings() {
    if (_runtimeSettings == null) {
      _runtimeSettings = TwitterOperationRegistry.ConfigProperties.CreateRuntimeSettings();
    }
    return _runtimeSettings;
  }

  /// <summary>
  /// Order matters: the sink closes first, then the cache, the paging semaphores and the properties
  /// are cleared. Properties are replaced with an empty dictionary, so a reopen starts without
  /// earlier SetProperty values. The finally block removes the pool entry even if a step fails.
  /// </summary>
  internal void ResetState() {
    try {
      ISinkHandler handler = GetSinkHandler();
      if (handler != null) {
        handler.Close();
      }
      this._cache.Clear();
      PagedQueryCommand.ClearSemaphores(this);
      _properties = new Dictionary2<string,object>();
      _isOpen = false;
      _provider = null;
      _tableDateMetadata = null;
      _columnDateMetadata = null;
      _runtimeSettings = null;
    }
    finally {
      ConnectionPool.Instance().Remove(_sessionID);
    }
  }

  internal void SetSinkHandler(ISinkHandler handler) {
    _connectionEventCache = handler;
  }

  internal void ValidateLocation() {
    string location = GetLocation();
    // Checked only when Location is non-empty; the full path must exist as a file or folder.
    if (!StringUtil.IsNullOrEmpty(location)) {
      string path = StringUtil.GetFullPath(location);
      if (!StringUtil.Exists(path)) {
        throw ExceptionFactory.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
      }
    }
  }

  /// <summary>
  /// Steps run in a fixed order. Nested settings load first so that later steps see them. Runtime
  /// settings load before LoadPropertyDefaults, which only fills unset keys. Logging starts before
  /// the provider connects, so the connect is traced. The default catalog and schema are set after
  /// connecting because they may query the provider. The pool entry and _isOpen come last, so any
  /// failure leaves the connection closed.
  /// </summary>
  private void OpenConnection() {
    LoadDefaultProperties();
    _connectionStringBuilder.SetFormatCulture(GetFormatCulture());
    _connectionStringBuilder.SetCulture(GetCulture());
    ValidateLocation();
    _runtimeSettings = GetRuntimeSettings();
    LoadRuntimeSettings();
    this.LoadPropertyDefaults();
    this._cache.Initialize();
    this._cache.SetStale(true);
    LoadValueModes();
    InitializeLogging();
    ExecuteConnect();
    InitializeDefaultCatalogAndSchema();
    this._cache.Load();
    // Read straight from the dictionary and cast to string; a non-integer value raises "The
    // MaxConnections property requires an integer value."
    string maxConnections = (string)_properties.Get("maxconnections");
    if (maxConnections != null && maxConnections.Length > 0) {
      try {
        int count = int.Parse(maxConnections);
        ConnectionPool.SetMaxConnections(count);
      }
      catch (Exception) {
        throw ExceptionFactory.Create("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
      }
    }
    this.ConfigureCustomFunctions();
    ConnectionPool.Instance().Add(_sessionID, this);
    _isOpen = true;
  }

  public void SetProperty(string name, object value) {
    // Whitespace is stripped after normalization, so a name written with spaces is stored under
    // the same key as its spaced-out form.
    string key = StringUtil.NormalizeKey(name);
    key = StringUtil.RegexReplace(key, "\\s+", "");
    if (_properties == null) {
      _properties = new Dictionary2<string,object>();
    }
    // A null value stores nothing and removes nothing; only the cache's stale flag is reset.
    if (value != null) {
      string catalogProp = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.CatalogPropertyName);
      string schemaProp = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.SchemaPropertyName);
      // A value for the configured catalog or schema property name is also stored under "catalog"
      // or "schema", which the rest of this class reads.
      if (!StringUtil.IsNullOrEmpty(catalogProp) && StringUtil.EqualsIgnoreCase(key, catalogProp)) {
        _properties.Set("catalog", value);
      } else if (!StringUtil.IsNullOrEmpty(schemaProp) && StringUtil.EqualsIgnoreCase(key, schemaProp)) {
        _properties.Set("schema", value);
      }
      _properties.Set(key, value);
      // The "uid" and "pwd" aliases compare the raw name exactly, so "uid" also sets "user", but
      // "UID" does not.
      if (name.Equals("uid")) {
        _properties.Set("user", value);
      }
      if (name.Equals("pwd")) {
        _properties.Set("password", value);
      }
    }
    // Every call sets the cache's stale flag to false, including calls made during OpenConnection
    // after it set the flag to true.
    this._cache.SetStale(false);
  }

  /// <summary>
  /// Turns a name pattern into a filter mode. Null or "%" gives mode 0 (no filter). "%user%" gives
  /// 4 with "user", "user%" gives 2 with "user", "%user" gives 3 with "user", and "users" gives 1.
  /// Only mode 1 passes an exact name to QueryRestricted; the others fetch all rows and then apply
  /// the filter.
  /// </summary>
  private TableInfoList CacheQuery(string catalog, string schema, string table, SchemaQueryKind kind, bool includeHidden, bool log) {
    int mode;
    string exactName = null;
    if (table == null) {
      mode = 0;
    } else if (table.Equals("%")) {
      mode = 0;
    } else if (table.StartsWith("%") && table.EndsWith("%")) {
      mode = 4;
      table = PathUtils.SubstringRange(table, 1, table.Length - 1);
    } else if (table.EndsWith("%")) {
      mode = 2;
      table = PathUtils.SubstringRange(table, 0, table.Length - 1);
    } else if (table.StartsWith("%")) {
      mode = 3;
      table = PathUtils.SubstringFrom(table, 1);
    } else {
      mode = 1;
      exactName = StringUtil.Unescape(table);
    }
    if (table != null) {
      table = StringUtil.Unescape(table);
    }
    TableInfoList list = QueryRestricted(catalog, schema, exactName, kind, includeHidden, log);
    if (mode != 0) {
      list.ApplyFilter(mode, table);
    }
    return list;
  }

  /// <summary>
  /// Runs during open, before _isOpen is set. In single-catalog mode with no catalog property,
  /// GetCatalogs returns GetCatalogName's placeholder, which is stored as the catalog. In
  /// single-schema mode the schema is taken from GetTables' single entry.
  /// </summary>
  private void InitializeDefaultCatalogAndSchema() {
    if (GetStringProperty("catalog") == null) {
      if (!TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.MultipleCatalogs, false)) {
        string[] catalogs = GetCatalogs();
        if (catalogs != null && catalogs.Length > 0) {
          SetProperty("catalog", catalogs[0]);
        }
      }
    }
    if (GetStringProperty("schema") == null) {
      if (!TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.MultipleSchemas, false)) {
        CatalogInfo[] schemas = this.GetTables(GetCatalogName());
        if (schemas != null && schemas.Length > 0) {
          SetProperty("schema", schemas[0].GetSchema());
        }
      }
    }
  }

  private void InitializeLogging() {
    try {
      string logFile = GetLogFilePath();
      int verbosity = GetVerbosity();
      // With a trace listener but no log file, logging goes to a sinkevent target named after the
      // instance id.
      if (StringUtil.IsNullOrEmpty(logFile) && _traceListener != null) {
        logFile = "sinkevent://" + GetInstanceId();
      }
      if (logFile != null && logFile.Length > 0) {
        if (_traceListener != null) {
          SetProperty("logfile", logFile);
          // With a listener, verbosity is raised to at least 3 and written back to the properties:
          // Verbosity 1 becomes 3, and 5 stays 5.
          int level = StringUtil.ToInt32(GetStringProperty("Verbosity"), 3);
          if (level < 3) {
            level = 3;
          }
          SetProperty("verbosity", StringUtil.IntToString(level));
          verbosity = level;
        }
        // Errors while creating the writer are swallowed, so a bad log path never prevents
        // opening; _logInstanceID then stays null.
        TraceWriter writer = TraceWriter.Create(logFile, verbosity, this.GetMaxLogFileSize());
        if (_traceListener != null) {
          writer.AddListener(_traceListener);
        }
        _logInstanceID = writer.GetId();
      }
    }
    catch (Exception) {
    }
  }

  private string GetLogFilePath() {
    string logFile = GetLogFile();
    if (logFile != null && logFile.Length > 0) {
      string baseDirectory = GetBaseDirectory();
      // A relative log path is placed under the base directory, which is Location when set.
      if (!Path.IsPathRooted(logFile)) {
        logFile = StringUtil.CombinePath(baseDirectory, logFile);
      }
    }
    return logFile;
  }

  private string GetBaseDirectory() {
    string location = GetLocation();
    if (location != null) {
      return location;
    }
    return Directory.GetCurrentDirectory();
  }

  private System.Globalization.CultureInfo GetFormatCulture() {
    // The format culture always comes from the fixed name "Current", unlike GetCulture, which
    // reads a property.
    string name = "Current";
    System.Globalization.CultureInfo culture = IDateTimeFormatter.GetCultureByName(name);
    return culture;
  }

  private System.Globalization.CultureInfo GetCulture() {
    string name = GetStringProperty("culture");
    // An empty "culture" property falls back to the configured default culture.
    if (StringUtil.IsNullOrEmpty(name)) {
      name = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.DefaultCulture);
    }
    System.Globalization.CultureInfo culture = IDateTimeFormatter.ParseCulture(name);
    return culture;
  }

  private string GetMaxLogFileSize() {
    string size = GetStringProperty("maxlogfilesize");
    return size;
  }

  /// <summary>
  /// The file must exist. Its content is trimmed, and each line becomes one key=value pair by
  /// turning line breaks into semicolons. Example: "a=1\r\nb=2\n" trims to "a=1\r\nb=2", which
  /// becomes "a=1;b=2". Each pair then goes through SetProperty.
  /// </summary>
  private void LoadRuntimeSettings() {
    string file = (string)_properties.Get("runtimesettings");
    if (file != null && file.Length > 0) {
      var path = new PathHelper(file);
      if (!path.Exists()) {
        throw ExceptionFactory.Create("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { file });
      }
      string content = StringUtil.ReadAllText(file);
      int start = 0;
      while (start < content.Length && char.IsWhiteSpace(content[start])) {
        start++;
      }
      int end = content.Length - 1;
      while (end > start && char.IsWhiteSpace(content[end])) {
        end--;
      }
      content = PathUtils.SubstringRange(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      ConnectionPropertySet props = ConnectionHelper2.ParseConnectionString(content);
      IEnumeratorWrapper keys = props.GetKeys();
      while (keys.MoveNext()) {
        string key = (string)keys.GetCurrent();
        SetProperty(key, (string)props.Get(key));
      }
    }
  }

  private void LoadPropertyDefaults() {
    // Only runs when the runtime settings ask for defaults. Names from the sys_connect rows are
    // lower-cased and stripped of whitespace. Only keys not already set are filled, with "" when
    // no default is given.
    if (_runtimeSettings.UseDefaults()) {
      List2<IInfoRow> rows = GetConnectInfoRows();
      foreach (IInfoRow row in rows) {
        string name = row.GetValue("info:name");
        if (name != null) {
          name = StringUtil.RegexReplace(name.ToLower(), "\\s+", "");
          if (!_properties.ContainsKey(name)) {
            string defaultValue = row.GetValue("info:default");
            // Written straight into the dictionary, bypassing SetProperty, so no aliasing happens
            // and the stale flag does not change.
            _properties.Set(name, defaultValue == null ? "" : defaultValue);
          }
        }
      }
    }
  }

  /// <summary>
  /// Runs the sys_connect.rsd query bound to this connection. A ConnectionException yields an empty
  /// list, and rows typed SUMMARY (ignoring case) are dropped.
  /// </summary>
  internal List2<IInfoRow> GetConnectInfoRows() {
    List2<IInfoRow> rows;
    try {
      var query = new SysConnectQuery(null);
      query.SetConnection(this);
      rows = query.Execute("sys_connect.rsd", true);
    }
    catch (ConnectionException) {
      rows = null;
    }
    var result = new List2<IInfoRow>();
    if (rows != null) {
      foreach (IInfoRow row in rows) {
        string type = row.GetValue("info:type");
        if (!StringUtil.EqualsIgnoreCase("SUMMARY", type)) {
          result.Add(row);
        }
      }
    }
    return result;
  }

  private void ExecuteConnect() {
    var sb = new StringBuilderList();
    sb.Append("Executed connect: ");
    long timeStart = Clock.Now();
    try {
      IProviderConnection provider = GetConnection();
      // Failures are logged at verbosity 0 and wrapped with an empty message, which Open then
      // wraps again; success is logged at verbosity 4.
      provider.Connect();
    }
    catch (Exception e) {
      sb.Append(" Error: " + StringUtil.GetMessage(e));
      WriteTrace(sb.ToString(), 0);
      throw new ConnectionException("", DataException.Wrap(e));
    }
    long timeFinish = Clock.Now();
    sb.Append("Success: (" + (timeFinish - timeStart) + " ms)");
    WriteTrace(sb.ToString(), 4);
  }

  private void Disconnect() {
    var sb = new StringBuilderList();
    sb.Append("Executed sys_disconnect: ");
    long timeStart = Clock.Now();
    try {
      IProviderConnection provider = GetConnection();
      // Provider errors are logged at verbosity 0 and swallowed, so Close continues with
      // ResetState.
      provider.Disconnect();
    }
    catch (Exception e) {
      sb.Append(" Error: " + StringUtil.GetMessage(e));
      WriteTrace(sb.ToString(), 0);
      return;
    }
    long timeFinish = Clock.Now();
    sb.Append("Success: (" + (timeFinish - timeStart) + " ms)");
    WriteTrace(sb.ToString(), 4);
  }

  private string Metadata_FormatItem(string value) {
    // Null and empty values pass through unchanged, so callers can apply this to optional catalog
    // and schema names.
    if (IsUpperCaseIdentifiers() && !StringUtil.IsNullOrEmpty(value)) {
      value = value.ToUpper();
    }
    return value;
  }

  private void ConfigureCustomFunctions() {
    _functionRegistry.SetAllowCustomFunctions(GetBooleanProperty("allowcustomfunctions", false));
  }

  private void LoadValueModes() {
    // A value mode changes only when its property exists; otherwise the field defaults stay.
    if (_properties.ContainsKey("emptyvaluemode")) {
      emptyValueMode = ColumnModeFlags.ParseEmpty((string)_properties.Get("emptyvaluemode"));
    }
    if (_properties.ContainsKey("nullvaluemode")) {
      nullValueMode = ColumnModeFlags.ParseNull((string)_properties.Get("nullvaluemode"));
    }
  }

  private bool IsConnectionStringProperty(string name) {
    bool result = false;
    // With a configured list, a name counts when its lower-cased form occurs in the list text.
    // Without one, every name except "schemacacheduration" and "other" counts.
    string props = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.ConnectionStringProperties);
    if (!StringUtil.IsNullOrEmpty(props)) {
      if (props.IndexOf(name.ToLower()) != -1) {
        result = true;
      }
    } else {
      if (!(name.ToLower().Equals("schemacacheduration") || name.ToLower().Equals("other"))) {
        result = true;
      }
    }
    return result;
  }

  /// <summary>
  /// Combines the column sets of all mapped tables; a second column with the same name and alias
  /// raises a DataException.
  /// </summary>
  private ColumnCollection MergeColumns(Dictionary2<string,ColumnCollection> tables) {
    var merged = new ColumnCollection();
    IEnumeratorWrapper keys = tables.GetKeys();
    while (keys.MoveNext()) {
      string key = keys.GetCurrent().ToString();
      ColumnCollection columns = tables.Get(key);
      for (int i = 0; i < columns.Count(); i++) {
        ColumnDefinition column = columns.Get(i);
        if (!merged.Contains(column.GetColumnName(), column.GetColumnAlias())) {
          merged.Add(column);
        } else {
          throw new DataException("Duplicate column name '" + column.GetColumnName() + "'");
        }
      }
    }
    return merged;
  }

  /// <summary>
  /// Resolves the select list against the alias map. A pseudo item replaces the whole result:
  /// unqualified, it takes the query table's columns, or the merge of all tables when that table is
  /// not mapped; qualified, it takes that table's columns. Other items add single columns found
  /// through the main table or the resolved alias, and items not found are skipped.
  /// </summary>
  private ColumnCollection ResolveSelectColumns(IQueryNode query, Dictionary2<string,ColumnCollection> tables) {
    var result = new ColumnCollection();
    INodeList<INodeItem> items = query.GetColumns();
    foreach (INodeItem item in items) {
      ITableNameRef table = item.GetTable();
      if (item is IPseudoNode) {
        if (table == null) {
          string tableName = query.GetTableName();
          if (!tables.ContainsKey(tableName.ToLower())) {
            result = MergeColumns(tables);
          } else {
            result = tables.Get(tableName.ToLower());
          }
        } else {
          if (tables.ContainsKey(table.GetName().ToLower())) {
            result = tables.Get(table.GetName().ToLower());
          }
        }
      } else {
        if (table == null) {
          ITableNameRef mainTable = query.GetMainTable();
          if (mainTable != null && tables.ContainsKey(mainTable.GetName().ToLower())) {
            ColumnCollection columns = tables.Get(mainTable.GetName().ToLower());
            if (columns.Contains(item.GetName(), item.GetAlias())) {
              result.Add(columns.Find(item.GetName(), item.GetAlias()));
            }
          }
        } else {
          string alias = query.ResolveAlias(table.GetName());
          if (tables.ContainsKey(alias.ToLower())) {
            ColumnCollection columns = tables.Get(alias.ToLower());
            if (columns.Contains(query.FindColumn(alias, item.GetName()).GetName(), item.GetAlias())) {
              result.Add(columns.Find(query.FindColumn(alias, item.GetName()).GetName(), item.GetAlias()));
            }
          }
        }
      }
    }
    return result;
  }

  private void CollectTableColumns(IQueryNode query, Dictionary2<string,ColumnCollection> tables) {
    // WITH tables are resolved first and stored under their aliases, so later references to them
    // find columns in the map.
    if (query.GetWithTables() != null) {
      foreach (ITableNameRef table in query.GetWithTables()) {
        if (table.GetQuery() != null) {
          this.CollectTableColumns(table.GetQuery(), tables);
          tables.Set(table.GetAlias().ToLower(), this.ResolveSelectColumns(table.GetQuery(), tables));
        }
      }
    }
    bool hasJoins = false;
    INodeList<INodeChild> children = null;
    INodeList<ITableNameRef> sources = null;
    CommandParameters parameters = query as CommandParameters;
    if (parameters != null) {
      children = parameters.GetChildren();
      IQueryNodeWithSource withSource = query as IQueryNodeWithSource;
      if (withSource != null) {
        sources = withSource.GetTables();
      }
    }
    // More than one source table, or any child node, marks the query as joined, which changes how
    // base-table columns are stored below.
    if ((sources != null && sources.Count() > 1) || (children != null && children.Count() > 0)) {
      hasJoins = true;
    }
    if (children != null) {
      foreach (INodeChild child in children) {
        if (child.GetTable() != null) {
          CollectTableRefColumns(child.GetTable(), tables, hasJoins);
        }
      }
    }
    if (sources != null) {
      foreach (ITableNameRef source in sources) {
        CollectTableRefColumns(source, tables, hasJoins);
      }
    }
    if (query.GetMainTable() != null) {
      CollectTableRefColumns(query.GetMainTable(), tables, hasJoins);
    }
  }

  /// <summary>
  /// Recurses into subqueries, joined tables and the next table in the chain, then loads columns
  /// for a named, non-function table whose alias is not yet mapped. Pseudo columns come from the
  /// PseudoColumns property, and joined queries get columns rebuilt by ToJoinedColumns.
  /// </summary>
  private void CollectTableRefColumns(ITableNameRef table, Dictionary2<string,ColumnCollection> tables, bool joined) {
    if (table.GetQuery() != null) {
      this.CollectTableColumns(table.GetQuery(), tables);
      tables.Set(table.GetAlias().ToLower(), this.ResolveSelectColumns(table.GetQuery(), tables));
    }
    if (table.GetJoin() != null) {
      ITableNameRef joinTable = table.GetJoin().GetTable();
      if (joinTable != null) {
        CollectTableRefColumns(joinTable, tables, joined);
      }
    }
    ITableNameRef next = table.GetNext();
    if (next != null) {
      CollectTableRefColumns(next, tables, joined);
    }
    if (table.GetFunction() == null && !StringUtil.IsNullOrEmpty(table.GetName())) {
      string alias = table.GetAlias().ToLower();
      if (!tables.ContainsKey(alias)) {
        string pseudoColumns = GetStringProperty("PseudoColumns");
        ColumnCollection columns = this.GetColumnsFiltered(table.GetCatalog(), table.GetSchema(), table.GetName(), true).WithPseudoColumns(table.GetName(), false, pseudoColumns);
        if (joined) {
          columns = ToJoinedColumns(columns);
        }
        tables.Set(alias, columns);
      }
    }
  }

  /// <summary>
  /// Serves the table list from the cache when it has rows for the requested catalog and schema,
  /// otherwise from the provider. Provider rows are rewritten for the identifier settings and
  /// cached under each row's own catalog, schema and name. Names from the "Tables" property are
  /// then added.
  /// </summary>
  private ITableSchemaRow[] QueryTables(string catalog, string schema, string table) {
    var sb = new StringBuilderList();
    sb.Append(MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[] { table }));
    long timeStart = Clock.Now();

    try {
      lock (syncRoot) {
        WriteTrace(MessageFormatter.Format("Executing table schema query: [{0}].", new object[] { table }), 2);
        IProviderConnection provider = GetConnection();
        if (GetBooleanProperty("cachemetadata", false)) {
          provider = new CachingDecorator(this, provider);
        }
        var tempList = new List2<ITableSchemaRow>();
        ITableSchemaRow[] list = null;
        if (GetBooleanProperty("cachemetadatatable", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheTablesDefault, true))) {
          this._cache.StartConnectionMetadataCache();
          list = this._cache.GetTables(SchemaQueryKind.Table);
        }
        // FilterTables returns null when nothing matches, which sends the query on to the provider
        // below.
        if (list != null) {
          list = FilterTables(list, catalog, schema);
        }
        if (list == null) {
          list = provider.GetTables(catalog, schema);
          var upperCase = IsUpperCaseIdentifiers();
          var returnCatalog = GetBooleanProperty("ReturnCatalog", true);
          var returnSchema = GetBooleanProperty("ReturnSchema", true);
          if (upperCase || !returnCatalog || !returnSchema) {
            foreach (var item in list) {
              var cat = item.GetCatalog();
              var sch = item.GetSchema();
              var name = item.GetName();
              if (!returnCatalog) {
                cat = null;
              }
              if (!returnSchema) {
                sch = null;
              }
              if (upperCase) {
                cat = Metadata_FormatItem(cat);
                sch = Metadata_FormatItem(sch);
                name = Metadata_FormatItem(name);
              }
              tempList.Add(new ITableSchemaRow(cat, sch, name, item.GetTableType(), item.GetDescription(), item.GetLabel(), item.IsHidden(), item.GetExtendedProperties()));
            }
            list = tempList.ToTypedArray(typeof(ITableSchemaRow));
          }
          if (GetBooleanProperty("cachemetadatatable", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheTablesDefault, true))) {
            foreach (var item in list) {
              this._cache.AddTable(CreateTableName(item.GetCatalog(), item.GetSchema(), item.GetName()), item, SchemaQueryKind.Table);
            }
          }
        }
        string extraTables = GetStringProperty("Tables");
        if (!StringUtil.IsNullOrEmpty(extraTables)) {
          var tables = new TableInfoList(list);
          // Each comma-separated name from "Tables" is added as a TABLE row in the current catalog
          // and schema. A name already listed with that same catalog and schema (ignoring case) is
          // skipped.
          string[] names = StringUtil.Split(extraTables, true, ',', true, true);
          foreach (string extraName in names) {
            string cat = Metadata_FormatItem(GetCatalogName());
            string sch = Metadata_FormatItem(GetSchemaName());
            string tableName = Metadata_FormatItem(extraName);
            if (tables.Contains(tableName)) {
              var existing = tables.Find(tableName);
              if (StringUtil.EqualsIgnoreCase(existing.GetCatalog(), cat) && StringUtil.EqualsIgnoreCase(existing.GetSchema(), sch)) {
                continue;
              }
            }
            tables.Add(new ITableSchemaRow(cat, sch, tableName, "TABLE", null, null, false, null));
          }
          list = tables.ToList().ToTypedArray(typeof(ITableSchemaRow));
        }
        long timeFinish = Clock.Now();
        sb.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] { list.Length, timeFinish - timeStart }));
        WriteTrace(sb.ToString(), 1);
        return list;
      }
    }
    catch (Exception e) {
      sb.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) }));
      WriteTrace(sb.ToString(), 1);
      throw e;
    }
  }

  /// <summary>
  /// Same flow as QueryTables, with views and the "Views" property. Cache entries are keyed by the
  /// requested catalog and schema, filled in through CreateTableName, rather than each row's own
  /// values.
  /// </summary>
  private ITableSchemaRow[] QueryViews(string catalog, string schema, string view) {
    var sb = new StringBuilderList();
    sb.Append(MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[] { view }));
    long timeStart = Clock.Now();

    try {
      lock (syncRoot) {
        IProviderConnection provider = GetConnection();
        if (GetBooleanProperty("cachemetadata", false)) {
          provider = new CachingDecorator(this, provider);
        }
        var tempList = new List2<ITableSchemaRow>();
        ITableSchemaRow[] list = null;
        if (GetBooleanProperty("cachemetadatatable", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheTablesDefault, true))) {
          this._cache.StartConnectionMetadataCache();
          list = this._cache.GetTables(SchemaQueryKind.View);
        }
        if (list != null) {
          list = FilterTables(list, catalog, schema);
        }
        if (list == null) {
          list = provider.GetViews(catalog, schema);
          var upperCase = IsUpperCaseIdentifiers();
          var returnCatalog = GetBooleanProperty("ReturnCatalog", true);
          var returnSchema = GetBooleanProperty("ReturnSchema", true);
          if (upperCase || !returnCatalog || !returnSchema) {
            foreach (var item in list) {
              var cat = item.GetCatalog();
              var sch = item.GetSchema();
              var name = item.GetName();
              if (!returnCatalog) {
                cat = null;
              }
              if (!returnSchema) {
                sch = null;
              }
              if (upperCase) {
                cat = Metadata_FormatItem(cat);
                sch = Metadata_FormatItem(sch);
                name = Metadata_FormatItem(name);
              }
              tempList.Add(new ITableSchemaRow(cat, sch, name, item.GetTableType(), item.GetDescription(), item.GetLabel(), item.IsHidden(), item.GetExtendedProperties()));
            }
            list = tempList.ToTypedArray(typeof(ITableSchemaRow));
          }
          if (GetBooleanProperty("cachemetadatatable", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheTablesDefault, true))) {
            foreach (var item in list) {
              this._cache.AddTable(CreateTableName(catalog, schema, item.GetName()), item, SchemaQueryKind.View);
            }
          }
        }
        string extraViews = GetStringProperty("Views");
        if (!StringUtil.IsNullOrEmpty(extraViews)) {
          var views = new TableInfoList(list);
          string[] names = StringUtil.Split(extraViews, true, ',', true, true);
          foreach (string extraName in names) {
            string cat = Metadata_FormatItem(GetCatalogName());
            string sch = Metadata_FormatItem(GetSchemaName());
            string viewName = Metadata_FormatItem(extraName);
            if (views.Contains(viewName)) {
              var existing = views.Find(viewName);
              if (StringUtil.EqualsIgnoreCase(existing.GetCatalog(), cat) && StringUtil.EqualsIgnoreCase(existing.GetSchema(), sch)) {
                continue;
              }
            }
            views.Add(new ITableSchemaRow(cat, sch, viewName, "VIEW", null, null, false, null));
          }
          list = views.ToList().ToTypedArray(typeof(ITableSchemaRow));
        }
        long timeFinish = Clock.Now();
        sb.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] { list.Length, timeFinish - timeStart }));
        WriteTrace(sb.ToString(), 1);
        return list;
      }
    }
    catch (Exception e) {
      sb.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) }));
      WriteTrace(sb.ToString(), 1);
      throw e;
    }
  }

  /// <summary>
  /// Same flow as QueryTables for procedures. Cache entries are keyed by the requested catalog and
  /// schema, and the CachingDecorator is applied only when the provider is actually queried.
  /// </summary>
  private IProcedureSchemaRow[] QueryProcedureRows(string catalog, string schema, string procedure) {
    var sb = new StringBuilderList();
    sb.Append(MessageFormatter.Format("Executed procedure schema query: [{0}],", new object[] { procedure }));
    long timeStart = Clock.Now();

    try {
      lock (syncRoot) {
        IProviderConnection provider = GetConnection();
        IProcedureSchemaRow[] list = null;
        if (GetBooleanProperty("cachemetadataprocedures", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheProceduresDefault, true))) {
          this._cache.StartConnectionMetadataCache();
          list = this._cache.GetProcedures();
        }
        if (list != null) {
          list = this.FilterProcedures(list, catalog, schema);
        }
        if (list == null) {
          if (GetBooleanProperty("cachemetadata", false)) {
            provider = new CachingDecorator(this, provider);
          }
          var tempList = new List2<IProcedureSchemaRow>();
          list = provider.GetProcedures(catalog, schema);
          var upperCase = IsUpperCaseIdentifiers();
          var returnCatalog = GetBooleanProperty("ReturnCatalog", true);
          var returnSchema = GetBooleanProperty("ReturnSchema", true);
          if (upperCase || !returnCatalog || !returnSchema) {
            foreach (var item in list) {
              var cat = item.GetCatalog();
              var sch = item.GetSchema();
              var name = item.GetName();
              if (!returnCatalog) {
                cat = null;
              }
              if (!returnSchema) {
                sch = null;
              }
              if (upperCase) {
                cat = Metadata_FormatItem(cat);
                sch = Metadata_FormatItem(sch);
                name = Metadata_FormatItem(name);
              }
              tempList.Add(new IProcedureSchemaRow(cat, sch, name, item.GetProcedureType(), item.GetDescription(), item.GetExtendedProperties()));
            }
            list = tempList.ToTypedArray(typeof(IProcedureSchemaRow));
          }
          if (GetBooleanProperty("cachemetadataprocedures", TwitterOperationRegistry.ConfigProperties.GetBoolean(ConfigKey.CacheProceduresDefault, true))) {
            foreach (var item in list) {
              this._cache.AddProcedure(CreateTableName(catalog, schema, item.GetName()), item);
            }
          }
        }
        long timeFinish = Clock.Now();
        sb.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] { list.Length, timeFinish - timeStart }));
        WriteTrace(sb.ToString(), 1);
        return list;
      }
    }
    catch (Exception e) {
      sb.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[] { StringUtil.GetMessage(e) }));
      WriteTrace(sb.ToString(), 1);
      throw e;
    }
  }

  /// <summary>
  /// Fills null parts from the current settings: (null, null, "users") becomes (GetCatalogName(),
  /// GetSchemaName(), "users").
  /// </summary>
  private ITableNameRef CreateTableName(string catalog, string schema, string table) {
    string cat = catalog;
    if (catalog == null) {
      cat = GetCatalogName();
    }
    string sch = schema;
    if (sch == null) {
      sch = GetSchemaName();
    }
    return new ITableNameRef(cat, sch, table);
  }

  /// <summary>
  /// Filters only in multi-catalog or multi-schema mode when the matching argument is given, and
  /// rows with a null catalog or schema always pass. An empty result becomes null, so callers treat
  /// it as a cache miss.
  /// </summary>
  private ITableSchemaRow[] FilterTables(ITableSchemaRow[] rows, string catalog, string schema) {
    bool byCatalog = TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.MultipleCatalogs) && catalog != null;
    bool bySchema = TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.MultipleSchemas) && schema != null;
    if (!(byCatalog || bySchema)) {
      return rows;
    }
    var filtered = new List2<ITableSchemaRow>();
    foreach (var row in rows) {
      if (byCatalog) {
        string rowCatalog = row.GetCatalog();
        if (rowCatalog != null && !StringUtil.EqualsIgnoreCase(rowCatalog, catalog)) {
          continue;
        }
      }
      if (bySchema) {
        string rowSchema = row.GetSchema();
        if (rowSchema != null && !StringUtil.EqualsIgnoreCase(rowSchema, schema)) {
          continue;
        }
      }
      filtered.Add(row);
    }
    if (filtered.Count() == 0) {
      return null;
    }
    return filtered.ToArray();
  }

  private IProcedureSchemaRow[] FilterProcedures(IProcedureSchemaRow[] rows, string catalog, string schema) {
    bool byCatalog = TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.MultipleCatalogs) && catalog != null;
    bool bySchema = TwitterOperationRegistry.ConfigProperties.IsSet(ConfigKey.MultipleSchemas) && schema != null;
    if (!(byCatalog || bySchema)) {
      return rows;
    }
    var filtered = new List2<IProcedureSchemaRow>();
    foreach (var row in rows) {
      if (byCatalog) {
        string rowCatalog = row.GetCatalog();
        if (rowCatalog != null && !StringUtil.EqualsIgnoreCase(rowCatalog, catalog)) {
          continue;
        }
      }
      if (bySchema) {
        string rowSchema = row.GetSchema();
        if (rowSchema != null && !StringUtil.EqualsIgnoreCase(rowSchema, schema)) {
          continue;
        }
      }
      filtered.Add(row);
    }
    if (filtered.Count() == 0) {
      return null;
    }
    return filtered.ToArray();
  }

  /// <summary>
  /// Rebuilds each column with its ordinal set to its position in the collection and fixed flag
  /// values in place of the original ones. The reference is dropped, while names, aliases, type,
  /// size and extended properties are kept.
  /// </summary>
  private static ColumnCollection ToJoinedColumns(ColumnCollection columns) {
    var result = new List2<ColumnDefinition>();
    if (columns != null) {
      for (int i = 0; i < columns.Count(); i++) {
        ColumnDefinition column = columns.Get(i);
        result.Add(new ColumnDefinition(i, column.GetDataType(), column.GetCatalog(), column.GetSchema(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetSize(), column.GetPrecision(), column.GetScale(), column.GetDescription(), column.IsNullable(), false, false, false, true, false, false, false, column.GetDefaultValue(), null, column.GetExtendedProperties()));
      }
    }
    return new ColumnCollection(result.ToArray());
  }

  internal static string NextConnectionId() {
    string id = "";
    // The shared lock keeps ids unique across threads; the first id handed out is "1".
    lock (syncRoot) {
      long x = _idCounter;
      _idCounter++;
      id = x + "";
    }
    return id;
  }

  internal static string ResolveFileLocation(string location) {
    if (location == null || location.Length == 0) {
      return location;
    }
    location = PathUtil.Normalize(location);
    // A leading '~' is replaced only when GetUserFromHome returns a path; otherwise the normalized
    // location is kept.
    if (location[0] == '~') {
      string home = GetUserFromHome(location);
      if (home != null) {
        location = home;
      }
    }
    return location;
  }

  private static string GetUserFromHome(string location) {
    string directory = null;
    return directory;
  }

  /// <summary>
  /// Static, so this one lock serializes the table, view, procedure, schema and parameter queries
  /// of all connection instances, as well as id generation.
  /// </summary>
  public static object syncRoot = new object();
  /// <summary>
  /// Counter behind NextConnectionId; it is shared by all instances and starts at 1.
  /// </summary>
  private static long _idCounter = 1L;
#endregion
}
}
