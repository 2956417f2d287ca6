/*
 * Implements an abstract connection that keeps a per-connection settings table, opens and closes a
 * lazily created driver, and answers metadata requests for catalogs, schemas, tables, views,
 * columns, indexes, procedures and parameters. Most metadata reads first look in the DatabaseCache
 * when the matching cachemetadata* setting allows it, fall back to the driver on a miss, then
 * rewrite names (upper-casing, blanking catalog or schema) and save the result back into the
 * cache. Open runs Initialize, which merges settings, sets culture, checks the location, starts
 * logging, connects and fills in a default catalog and schema before marking the connection
 * connected. Close releases the session, disconnects and wipes all per-connection state, settings
 * included. The class also works out which columns a parsed query selects, turns LIKE-style name
 * patterns into filters, and can narrow table and view lists to names listed in the Tables and
 * Views settings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;


namespace DataProvider { 

	/// <summary>
	/// Subclasses supply CreateSessionCommand; everything else lives here. Settings are stored
	/// under normalized keys and read back through GetSetting, and many methods behave differently
	/// before and after Initialize sets connected.
	/// </summary>
	internal abstract class MongoConnection : IDataSource, IIndexWriter {
	
	/// <summary>
	/// Filled on first use by GetDriver or ExecuteConnect and cleared by ResetState, so each Open
	/// after a Close builds a new driver.
	/// </summary>
	Database driver;
	/// <summary>
	/// Built in the constructor with this connection as its owner; it stores and serves the cached
	/// metadata and the cache key that SetSetting recomputes.
	/// </summary>
	DatabaseCache cacheDatabase;
	/// <summary>
	/// Set by InitLogging only when a log file or sink is configured; Log skips file output while
	/// it is null, and Close closes and drops it.
	/// </summary>
	ILogger logger;
	CommandContext eventSink;
	BulkRowsTable bulkTable;
	DataAccessPool dataAccessPool;
	IRowSink queryExecutor;
	/// <summary>
	/// Created lazily from the global bootstrap settings; Initialize needs it before
	/// LoadDefaultConnectionProperties, which reads it without a null check.
	/// </summary>
	ProviderOptions2 nativeDriver;
	/// <summary>
	/// Built on first use by GetColumnCulture and cleared by ResetState, so a culture change takes
	/// effect only on a new instance.
	/// </summary>
	ValueConverter columnConverter;
	/// <summary>
	/// Built on first use by GetServerCulture and cleared by ResetState, in the same way as the
	/// column converter.
	/// </summary>
	ValueConverter serverConverter;

	
	public abstract IQueryBuilder CreateSessionCommand();
	/// <summary>
	/// Passes a null connection string, so the properties object starts from whatever its Load does
	/// with null.
	/// </summary>
	public MongoConnection() : this(null) { }
	
	public int cacheLevel = -1;
	
	/// <summary>
	/// Keys are normalized names; values are usually strings, and GetSetting reports any other type
	/// as null. ResetState replaces the whole table, so settings do not survive a Close.
	/// </summary>
	TypedHashtable<string, object> settings = new TypedHashtable<string, object>();
	
	/// <summary>
	/// Loaded from the connection string in the constructor; it supplies the edition for log
	/// messages, the cultures and an optional driver type override.
	/// </summary>
	ConnectionProperties properties = new ConnectionProperties();
	
	/// <summary>
	/// A generated id that names the sink log target when logging goes to a sink instead of a file.
	/// </summary>
	string nameToken = IdGenerator.NewId();
	
	/// <summary>
	/// A sequential number from NextConnectionName; it prefixes every log line and is returned for
	/// the virtual _userconnection setting.
	/// </summary>
	string connectionName = null;
	
	/// <summary>
	/// Becomes true only as the last step of Initialize and false again in ResetState. While false,
	/// catalog and schema lookups fall back to fixed defaults, and SetOption accepts any name.
	/// </summary>
	bool connected = false;
	
	/// <summary>
	/// When non-null, InitLogging sends output to a sink target and raises the Verbosity setting to
	/// at least 3.
	/// </summary>
	ILogSink logSink = null;
	
	/// <summary>
	/// Receives a message from Log when its level is -1 or not above the current verbosity.
	/// </summary>
	IConnectionTracer tracer = null;
	
	/// <summary>
	/// Default for empty values; ApplyValueModes replaces it when the emptyvaluemode setting
	/// exists.
	/// </summary>
	internal ValueMode emptyValueMode = ValueMode.AsEmpty;
	
	/// <summary>
	/// Default for null values; ApplyValueModes replaces it when the nullvaluemode setting exists.
	/// </summary>
	internal ValueMode nullValueMode = ValueMode.AsNull;
	
	/// <summary>
	/// Functions registered on this connection; ApplyFunctionSettings turns custom functions on or
	/// off from the allowcustomfunctions setting.
	/// </summary>
	FunctionRegistry functions = new FunctionRegistry();
	
	bool readyState = false;
	
	/// <summary>
	/// An open result held by the session; CloseSession closes and clears it.
	/// </summary>
	CachedResultBase cachedResult = null;
	
	/// <summary>
	/// The connection name is taken first so that every later log line carries it, and the cache is
	/// built before the connection string is loaded into the properties.
	/// </summary>
	public MongoConnection(string connectionString) {
		connectionName = NextConnectionName();
		cacheDatabase = new DatabaseCache(this);
		properties.Load(connectionString);
	}
	
	/// <summary>
	/// Picks the catalog from the globally configured property name, or from the catalog setting
	/// when none is configured. Before connecting, a missing catalog falls back to the configured
	/// default catalog, then to a hard-coded name; after connecting it becomes the empty string.
	/// With UpperCaseIdentifiers on, the name is upper-cased. Example: not connected, no catalog
	/// setting and no default configured gives the hard-coded name; connected with no catalog gives
	/// "".
	/// </summary>
	public string GetDataSourceName() {
		string catalog;
		string propertyName = ProviderBootstrap.Settings.GetString(ConfigKey.CatalogPropertyName);
		if (NameUtil.IsNullOrEmpty(propertyName)) {
			catalog = this.GetSetting("catalog");
		} else {
			catalog = this.GetSetting(propertyName);
		}
		if (!connected && catalog == null) {
			string defaultCatalog = ProviderBootstrap.Settings.GetString(ConfigKey.DefaultCatalog);
			if (!NameUtil.IsNullOrEmpty(defaultCatalog)) {
				catalog = defaultCatalog;
			} else {
				catalog = "EvdeFen";
			}
		}
		if (NameUtil.IsNullOrEmpty(catalog)) {
			catalog = "";
		}
		if (UpperCaseIdentifiers()) {
			catalog = catalog.ToUpper();
		}
		string result = catalog;
		return result;
	}

	/// <summary>
	/// Resolves the schema name from the schema setting, then from the configured property. Unlike
	/// the catalog, it can be null after connecting, in which case upper-casing is skipped.
	/// </summary>
	public string GetDatabaseName() {
		// GetSchemaSetting returns the empty string when the schema property feature is off, so in
		// that case the property-name lookup below always runs.
		string schema = this.GetSchemaSetting();
		if (schema == null || schema.Length == 0) {
			string propertyName = ProviderBootstrap.Settings.GetString(ConfigKey.SchemaPropertyName);
			if (NameUtil.IsNullOrEmpty(propertyName)) {
				schema = this.GetSetting("schema");
			} else {
				schema = this.GetSetting(propertyName);
			}
		}
		// Only before connecting is a missing schema replaced by the fixed default name; this is
		// the same name GetSchemas and GetSchemaLocation treat as the default.
		if (!connected && schema == null) {
			schema = "MongoDB";
		}
		if (UpperCaseIdentifiers() && schema != null) {
			schema = schema.ToUpper();
		}
		string result = schema;
		return result;
	}
	
	public bool IsConnected() {
		bool result = connected;
		return result;
	}
	
	/// <summary>
	/// A null or empty prefix removes every setting. The match is a case-sensitive StartsWith on
	/// the stored, already normalized key.
	/// </summary>
	protected internal void RemoveSettingsByPrefix(string prefix) {
		ItemEnumerator keys = settings.KeyList();
		for (; keys.HasNext(); ) {
			string key = (string) keys.Next();
			if (NameUtil.IsNullOrEmpty(prefix) || key.StartsWith(prefix)) {
				settings.RemoveKey(key);
			}
		}
		return;
	}
	
	/// <summary>
	/// A failure while closing the cached result is ignored, and the field is cleared either way so
	/// the result is never closed twice.
	/// </summary>
	protected internal void CloseSession() {
		if (cachedResult != null) {
			try {
				cachedResult.Close();
			} catch (Exception) {
			}
			cachedResult = null;
		}
		return;
	}
	
	/// <summary>
	/// Initialize does all the setup. On failure the edition and the masked connection string are
	/// logged at level 0 and the error is rethrown as a ConnectionException. On success the same
	/// details are logged at level 1, and a connect is made at once only when ConnectOnOpen is
	/// true.
	/// </summary>
	public virtual void Open() {
		TextBuilder message = new TextBuilder();
		string edition = properties.GetEdition();
		try {
			Initialize();
		} catch (Exception ex) {
			message.Append("Failed to open MongoDB connection. Version: [17.0.6667.0].");
			if (!NameUtil.IsNullOrEmpty(edition)) {
				message.Append(" Edition: [" + edition + "].");
			}
			// If Initialize failed before InitLogging ran, no logger is set yet and these lines
			// can only reach the tracer.
			Log(message.ToString(), 0);
			// Passing masked=true hides sensitive values, so credentials do not end up in the log.
			Log("Connection String: " + BuildConnectionString(false, true), 0);
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		message.Append(MessageFormatter.Format("Opened {0} connection. Version: {1}.", new object[]{"MongoDB", "17.0.6667.0"}));
		if (!NameUtil.IsNullOrEmpty(edition)) {
			message.Append(" ").Append(MessageFormatter.Format("Edition: [{0}].", new object[]{edition}));
		}
		Log(message.ToString(), 1);
		Log(MessageFormatter.Format("Connection String: {0}", new object[]{BuildConnectionString(false, true)}), 1);
		if (GetBoolSetting("ConnectOnOpen", false)) {
			Connect();
		}
		return;
	}
	
	/// <summary>
	/// The session is released first. Disconnect and ResetState run only when connected is set. A
	/// failure there is logged and rethrown, which skips the closing log line and leaves the logger
	/// open.
	/// </summary>
	public virtual void Close() {
		CloseSession();
		try {
			if (connected) {
				ExecuteDisconnect();
				ResetState();
			}
		} catch (Exception ex) {
			Log("Failed to close MongoDB connection. " + NameUtil.GetMessage(ex), 1);
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		// Logged before the logger is closed just below, so the line still reaches the log file.
		Log(MessageFormatter.Format("Closed {0} connection.", new object[]{"MongoDB"}), 1);
		if (logger != null) {
			if (logger is FileLogger) {
				((FileLogger) logger).Close();
			}
			logger = null;
		}
		return;
	}
	
	/// <summary>
	/// DataAccessException passes through as it is; any other error is wrapped as a
	/// ConnectionException.
	/// </summary>
	public void Connect() {
		Database database = this.GetDriver();
		try {
			database.Open();
		} catch (DataAccessException dataEx) {
			throw dataEx;
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		return;
	}
	
	/// <summary>
	/// When the cachemetadata setting (default: the global CacheMetadata flag) is on, cached
	/// catalogs are used after stale entries are purged. On a miss, the names come from the driver
	/// when catalogs are supported, or are the single data source name when they are not. The
	/// result is saved to the cache even when caching is off.
	/// </summary>
	public string[] GetCatalogNames() {
		string[] catalogs = null;
		if (GetBoolSetting("cachemetadata", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheMetadata, true))) {
			cacheDatabase.PurgeStaleEntries();
			catalogs = cacheDatabase.GetCatalogs();
		}
		if (catalogs == null) {
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
				try {
					catalogs = this.GetDriver().GetTableNames();
				} catch (Exception ex) {
					Log(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}), 1);
					throw ex;
				}
			} else {
				string[] single = new string[]{GetDataSourceName()};
				catalogs = single;
			}
			cacheDatabase.SaveCatalogs(catalogs);
		}
		string[] result = catalogs;
		return result;
	}
	
	/// <summary>
	/// When schemas are not supported, it returns one SchemaInfo pairing the data source name with
	/// either GetDatabaseName or the fixed default name, depending on UseSchemaProperty. Otherwise
	/// it uses the cache or the driver. A null catalog means all catalogs, and the driver result is
	/// then split by catalog before it is cached.
	/// </summary>
	public SchemaInfo[] GetSchemas(string catalog) {
		SchemaInfo[] schemas = null;
		if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
			try {
				// The driver is fetched before the cache check, so it is created even when the
				// cache answers.
				Database database = this.GetDriver();
				if (GetBoolSetting("cachemetadataschema", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheMetadata, true))) {
					cacheDatabase.PurgeStaleEntries();
					schemas = cacheDatabase.GetSchemas(catalog);
				}
				if (schemas == null) {
					schemas = database.GetColumns(catalog);
					if (GetBoolSetting("cachemetadataschema", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheMetadata, true))) {
						if (catalog == null) {
							// The key is the upper-cased catalog and the value the last spelling
							// seen. For example, "Sales" and "SALES" collapse into one entry that
							// is saved under whichever came last.
							TypedHashtable<string, string> catalogNames = new TypedHashtable<string, string>();
							SchemaInfo[] source = schemas;
							for (int i = 0; i < source.Length; i++) {
								SchemaInfo schemaInfo = source[i];
								string catalogName = schemaInfo.GetCatalog();
								if (catalogName != null) {
									catalogNames.Replace(catalogName.ToUpper(), catalogName);
								}
							}
							ItemEnumerator keys = catalogNames.KeyList();
							for (; keys.HasNext(); ) {
								string name = catalogNames.Lookup((string) keys.Next());
								ItemList<SchemaInfo> catalogSchemas = new ItemList<SchemaInfo>();
								source = schemas;
								for (int j = 0; j < source.Length; j++) {
									SchemaInfo schemaInfo = source[j];
									string catalogName = schemaInfo.GetCatalog();
									// The comparison ignores case, so both spellings land in one
									// group. Schemas with a null catalog are never saved in this
									// branch.
									if (catalogName != null && NameUtil.EqualsIgnoreCase(catalogName, name)) {
										catalogSchemas.Add(schemaInfo);
									}
								}
								cacheDatabase.SaveSchemas(name, catalogSchemas.ToArray());
							}
						} else {
							cacheDatabase.SaveSchemas(catalog, schemas);
						}
					}
				}
			} catch (Exception ex) {
				Log(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}), 1);
				throw ex;
			}
		} else {
			string schemaName;
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.UseSchemaProperty, false)) {
				schemaName = this.GetDatabaseName();
			} else {
				schemaName = "MongoDB";
			}
			schemas = new SchemaInfo[]{new SchemaInfo(GetDataSourceName(), schemaName, null)};
		}
		SchemaInfo[] result = schemas;
		return result;
	}
	
	/// <summary>
	/// When catalogs or schemas are not supported, the cache lookup keys on the connection's own
	/// catalog or schema names instead of the arguments. On a miss, QueryTables fetches the tables,
	/// and the result is saved under the arguments as given.
	/// </summary>
	public virtual TableInfo[] GetTables(string catalog, string schema, string table) {
		TableInfo[] tables = null;
		if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
			cacheDatabase.PurgeStaleEntries();
			string catalogName = null;
			string schemaName = null;
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
				catalogName = catalog;
			} else {
				catalogName = GetDataSourceName();
			}
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
				schemaName = schema;
			} else {
				schemaName = this.GetDatabaseName();
			}
			tables = cacheDatabase.GetTables(new SchemaInfo(catalogName, schemaName, null), table, ObjectKind.Table);
		}
		if (tables == null) {
			tables = this.QueryTables(catalog, schema, table);
			if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
				cacheDatabase.SaveTablesOrViews(catalog, schema, table, tables, ObjectKind.Table);
			}
		}
		TableInfo[] result = tables;
		return result;
	}
	
	/// <summary>
	/// Mirrors GetTables but looks up and saves ObjectKind.View entries, and fetches them through
	/// QueryViews.
	/// </summary>
	public virtual TableInfo[] GetViews(string catalog, string schema, string table) {
		TableInfo[] views = null;
		if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
			cacheDatabase.PurgeStaleEntries();
			string catalogName = null;
			string schemaName = null;
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
				catalogName = catalog;
			} else {
				catalogName = GetDataSourceName();
			}
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
				schemaName = schema;
			} else {
				schemaName = this.GetDatabaseName();
			}
			views = cacheDatabase.GetTables(new SchemaInfo(catalogName, schemaName, null), table, ObjectKind.View);
		}
		if (views == null) {
			views = QueryViews(catalog, schema, table);
			if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
				cacheDatabase.SaveTablesOrViews(catalog, schema, table, views, ObjectKind.View);
			}
		}
		TableInfo[] result = views;
		return result;
	}
	
	/// <summary>
	/// Reads are serialized per table through a lock object from DatabaseCache. On a cache miss,
	/// system tables are read through SystemTableProvider and other tables through the driver. Rows
	/// can be grouped by table name and are renamed by the case and ReturnCatalog/ReturnSchema
	/// settings. Each group is cached under its own name, and the group matching the requested
	/// table is returned. An empty or unmatched result throws.
	/// </summary>
	public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed column schema query: [{0}],", new object[]{table}));
		long start = Clock.CurrentMillis();
		// Stays 1 for a driver read; a cache hit switches it to 4, so cached reads are logged only
		// at higher verbosity.
		int level = 1;
		try {
			object lockObject = DatabaseCache.GetLockObject(table);
			lock (lockObject) {
				bool systemTable = false;
				ColumnInfo[] columns = null;
				ColumnInfo[] result = null;
				cacheDatabase.PurgeStaleEntries();
				if (GetBoolSetting("cachemetadatatablecolumns", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheColumns, true))) {
					columns = cacheDatabase.GetColumns(this.CreateTableRef(catalog, schema, table));
				}
				if (columns == null) {
					Log(MessageFormatter.Format("Executing column schema query: [{0}].", new object[]{table}), 2);
					if (!NameUtil.IsNullOrEmpty(table)) {
						systemTable = ResultMapper2.IsSystemTable(table);
					}
					Database database;
					if (systemTable) {
						database = new SystemTableProvider();
						database.SetQueryResult(this);
					} else {
						database = this.GetDriver();
						// Unlike the catalog and schema reads, this wrapper is added only when
						// cachemetadata is set explicitly; its default here is false.
						if (GetBoolSetting("cachemetadata", false)) {
							database = new SystemTableProvider2(this, database);
						}
					}
					// The column rows come from the database object's GetForeignKeys call.
					columns = database.GetForeignKeys(catalog, schema, table);
					ItemList<ColumnInfo[]> groups = new ItemList<ColumnInfo[]>();
					if (ProviderBootstrap.Settings.IsEnabled(ConfigKey.GroupColumnsByTable)) {
						// Grouping is keyed by lower-cased table name, and rows with no table name
						// count as the requested table.
						TypedHashtable<string, ItemList<ColumnInfo>> byTable = new TypedHashtable<string, ItemList<ColumnInfo>>();
						int ordinal = 0;
						ColumnInfo[] source = columns;
						for (int i = 0; i < source.Length; i++) {
							ColumnInfo column = source[i];
							string tableName = column.GetTableName();
							if (NameUtil.IsNullOrEmpty(tableName)) {
								tableName = table;
							}
							string key = tableName.ToLower();
							ItemList<ColumnInfo> list;
							if (byTable.ContainsKey(key)) {
								list = byTable.Lookup(key);
							} else {
								list = new ItemList<ColumnInfo>();
								byTable.Replace(key, list);
								// The ordinal restarts only when a table key first appears, so
								// rows arriving grouped by table are numbered 0, 1, 2 and so on
								// within each table.
								ordinal = 0;
							}
							list.Add(new ColumnInfo(ordinal++, column));
						}
						ItemEnumerator keys = byTable.KeyList();
						for (; keys.HasNext(); ) {
							ItemList<ColumnInfo> list = byTable.Lookup((string) keys.Next());
							groups.Add(list.ToArray());
						}
					} else {
						groups.Add(columns);
					}
					Cursor<ColumnInfo[]> cursor = groups.GetCursor();
					try {
						for (; cursor.MoveNext(); ) {
							object current = cursor.Current;
							ColumnInfo[] group = (ColumnInfo[]) current;
							bool upper = UpperCaseIdentifiers();
							bool returnCatalog = GetBoolSetting("ReturnCatalog", true);
							bool returnSchema = GetBoolSetting("ReturnSchema", true);
							if (upper || !returnCatalog || !returnSchema) {
								ItemList<ColumnInfo> converted = new ItemList<ColumnInfo>();
								ColumnInfo[] source = group;
								for (int i = 0; i < source.Length; i++) {
									ColumnInfo column = source[i];
									string catalogName = column.GetCatalogName();
									string schemaName = column.GetSchemaName();
									string tableName = column.GetTableName();
									string columnName = column.GetColumnName();
									if (!returnCatalog) {
										catalogName = null;
									}
									if (!returnSchema) {
										schemaName = null;
									}
									if (upper) {
										catalogName = ApplyCase(catalogName);
										schemaName = ApplyCase(schemaName);
										tableName = ApplyCase(tableName);
										columnName = ApplyCase(columnName);
									}
									// A new ColumnInfo is built because the names are changed;
									// every other attribute is copied from the original row.
									ColumnInfo copy = new ColumnInfo(column.GetOrdinal(), column.GetDataType(), catalogName, schemaName, tableName, columnName, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetRadix(), column.GetNullable(), column.GetDescription(), column.GetDefaultValue(), column.IsHidden(), column.IsAutoIncrement(), column.IsUnique(), column.IsPrimaryKey(), column.IsReadOnly(), column.GetColumnType(), column.GetReference(), column.GetExtendedProperties());
									converted.Add(copy);
								}
								group = converted.ToArray((typeof(ColumnInfo)));
							}
							string resolvedName = null;
							string internalName = null;
							if (group.Length > 0) {
								resolvedName = group[0].GetTableName();
								internalName = group[0].GetProperty("InternalTableName");
							}
							if (NameUtil.IsNullOrEmpty(resolvedName)) {
								resolvedName = table;
							}
							// The first group whose InternalTableName property or table name
							// matches the request, ignoring case, wins. On the driver path a null
							// table never selects a group, so it ends in the error below.
							if (result == null && table != null) {
								if (NameUtil.EqualsIgnoreCase(internalName, table)) {
									resolvedName = group[0].GetTableName();
									result = group;
								} else if (NameUtil.EqualsIgnoreCase(resolvedName, table)) {
									result = group;
								}
							}
							// Each group is cached under its own resolved name, and only if that
							// entry is missing, so one driver call can fill the cache for several
							// tables. System table columns are never cached.
							if (!systemTable && GetBoolSetting("cachemetadatatablecolumns", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheColumns, true))) {
								if (cacheDatabase.GetColumns(this.CreateTableRef(catalog, schema, resolvedName)) == null) {
									cacheDatabase.SaveColumns(this.CreateTableRef(catalog, schema, resolvedName), group);
								}
							}
						}
					} finally {
						if (cursor != null) {
							((IDisposable) cursor).Dispose();
						}
					}
				} else {
					result = columns;
					level = 4;
					Log(MessageFormatter.Format("Executing column schema query: [{0}].", new object[]{table}), level);
				}
				// Both null and empty results raise the same ConnectionException, naming the
				// requested table.
				if (result == null || result.Length <= 0) {
					throw CacheErrors.Create("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[]{table});
				}
				long end = Clock.CurrentMillis();
				// The count logged is the number of rows fetched before grouping, not the length
				// of the returned group.
				message.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[]{columns.Length, end - start}));
				Log(message.ToString(), level);
				ColumnInfo[] found = result;
				return found;
			}
		} catch (Exception ex) {
			message.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}));
			Log(message.ToString(), 1);
			throw ex;
		}
	}
	
	/// <summary>
	/// Runs under the static SharedLock, so index reads on all connections wait for one another.
	/// Primary key columns from GetKeyColumns become index entries first. Driver index rows for
	/// other columns are then added, and the result is renamed by the case settings and cached if
	/// it is not already cached.
	/// </summary>
	public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed indexes schema query: [{0}],", new object[]{table}));
		long start = Clock.CurrentMillis();
		try {
			lock (SharedLock) {
				IndexInfo[] indexes = null;
				if (GetBoolSetting("cachemetadataindex", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheIndexes, true))) {
					cacheDatabase.PurgeStaleEntries();
					indexes = cacheDatabase.GetIndexes(this.CreateTableRef(catalog, schema, table));
				}
				if (indexes == null) {
					ItemList<string> keyColumns = new ItemList<string>();
					ItemList<IndexInfo> list = new ItemList<IndexInfo>();
					ColumnSchema keySchema = GetKeyColumns(catalog, schema, table);
					int ordinal = 0;
					Cursor<ColumnInfo> cursor = keySchema.GetColumns().GetCursor();
					try {
						for (; cursor.MoveNext(); ) {
							ColumnInfo column = cursor.Current;
							if (column.IsPrimaryKey()) {
								// Each key column becomes a unique, primary entry named after its
								// upper-cased table. For example, key column id of table orders
								// gives ORDERS_PRIMARYKEY with ordinal 1, and a second key column
								// gets ordinal 2.
								IndexInfo index = new IndexInfo(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableName().ToUpper() + "_PRIMARYKEY", column.GetColumnName(), true, true, 3, "A", ++ordinal, null);
								// Lower-cased so that the check against driver rows below ignores
								// case.
								keyColumns.Add(column.GetColumnName().ToLower());
								list.Add(index);
							}
						}
					} finally {
						if (cursor != null) {
							((IDisposable) cursor).Dispose();
						}
					}
					Database database = this.GetDriver();
					if (GetBoolSetting("cachemetadata", false)) {
						database = new SystemTableProvider2(this, database);
					}
					try {
						// The driver's index rows come from its GetViews call, and rows for
						// columns already listed as primary key entries are skipped.
						IndexInfo[] driverIndexes = database.GetViews(catalog, schema, table);
						IndexInfo[] source = driverIndexes;
						for (int i = 0; i < source.Length; i++) {
							IndexInfo index = source[i];
							if (!keyColumns.Contains(index.GetColumnName().ToLower())) {
								list.Add(index);
							}
						}
					} catch (CommandException) {
					}
					indexes = list.ToArray((typeof(IndexInfo)));
					bool upper = UpperCaseIdentifiers();
					bool returnCatalog = GetBoolSetting("ReturnCatalog", true);
					bool returnSchema = GetBoolSetting("ReturnSchema", true);
					if (upper || !returnCatalog || !returnSchema) {
						ItemList<IndexInfo> converted = new ItemList<IndexInfo>();
						IndexInfo[] source = indexes;
						for (int i = 0; i < source.Length; i++) {
							IndexInfo index = source[i];
							string catalogName = index.GetCatalogName();
							string schemaName = index.GetSchemaName();
							string tableName = index.GetTableName();
							string columnName = index.GetColumnName();
							if (!returnCatalog) {
								catalogName = null;
							}
							if (!returnSchema) {
								schemaName = null;
							}
							if (upper) {
								catalogName = ApplyCase(catalogName);
								schemaName = ApplyCase(schemaName);
								tableName = ApplyCase(tableName);
								columnName = ApplyCase(columnName);
							}
							IndexInfo copy = new IndexInfo(catalogName, schemaName, tableName, index.GetIndexName(), columnName, index.IsUnique(), index.IsPrimaryKey(), index.GetIndexType(), index.GetSortOrder(""), index.GetOrdinalPosition(), null);
							converted.Add(copy);
						}
						indexes = converted.ToArray((typeof(IndexInfo)));
					}
					if (GetBoolSetting("cachemetadataindex", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheIndexes, true))) {
						if (cacheDatabase.GetIndexes(this.CreateTableRef(catalog, schema, table)) == null) {
							cacheDatabase.SaveIndexes(this.CreateTableRef(catalog, schema, table), indexes);
						}
					}
				}
				long end = Clock.CurrentMillis();
				message.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[]{indexes.Length, end - start}));
				Log(message.ToString(), 1);
				IndexInfo[] result = indexes;
				return result;
			}
		} catch (Exception ex) {
			message.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}));
			Log(message.ToString(), 1);
			throw ex;
		}
	}
	
	/// <summary>
	/// Caching, renaming and logging are all done inside QueryProcedures.
	/// </summary>
	public virtual ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
		ProcedureInfo[] result = this.QueryProcedures(catalog, schema, procedure);
		return result;
	}
	
	/// <summary>
	/// Works like GetIndexes: it runs under SharedLock, uses cached rows when
	/// cachemetadataprocedureparameters allows it, and otherwise reads them through the driver's
	/// GetSequences call, renames them by the case settings and caches them if no entry exists yet.
	/// </summary>
	public virtual ParameterInfo2[] GetProcedureParameterRows(string catalog, string schema, string procedure) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed procedure parameters schema query: [{0}].", new object[]{procedure}));
		long start = Clock.CurrentMillis();
		try {
			lock (SharedLock) {
				ParameterInfo2[] parameters = null;
				if (GetBoolSetting("cachemetadataprocedureparameters", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheProcedureParameters, true))) {
					cacheDatabase.PurgeStaleEntries();
					parameters = cacheDatabase.GetParameters(this.CreateTableRef(catalog, schema, procedure));
				}
				if (parameters == null) {
					Database database = this.GetDriver();
					if (GetBoolSetting("cachemetadata", false)) {
						database = new SystemTableProvider2(this, database);
					}
					ItemList<ParameterInfo2> converted = new ItemList<ParameterInfo2>();
					parameters = database.GetSequences(catalog, schema, procedure);
					bool upper = UpperCaseIdentifiers();
					bool returnCatalog = GetBoolSetting("ReturnCatalog", true);
					bool returnSchema = GetBoolSetting("ReturnSchema", true);
					if (upper || !returnCatalog || !returnSchema) {
						ParameterInfo2[] source = parameters;
						for (int i = 0; i < source.Length; i++) {
							ParameterInfo2 parameter = source[i];
							string catalogName = parameter.GetCatalogName();
							string schemaName = parameter.GetSchemaName();
							string procedureName = parameter.GetProcedureName();
							string parameterName = parameter.GetParameterName();
							if (!returnCatalog) {
								catalogName = null;
							}
							if (!returnSchema) {
								schemaName = null;
							}
							if (upper) {
								catalogName = ApplyCase(catalogName);
								schemaName = ApplyCase(schemaName);
								procedureName = ApplyCase(procedureName);
								parameterName = ApplyCase(parameterName);
							}
							ParameterInfo2 copy = new ParameterInfo2(parameter.GetOrdinal(), parameter.GetDirection(), ApplyCase(catalogName), schemaName, procedureName, parameterName, parameter.GetDataType(), parameter.GetTypeName(), parameter.GetLength(), parameter.GetPrecision(), parameter.GetScale(), parameter.GetRadix(), parameter.IsNullable(), parameter.GetDescription(), parameter.GetDefaultValue());
							converted.Add(copy);
						}
						parameters = converted.ToArray((typeof(ParameterInfo2)));
					}
					if (GetBoolSetting("cachemetadataprocedureparameters", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheProcedureParameters, true))) {
						if (cacheDatabase.GetParameters(this.CreateTableRef(catalog, schema, procedure)) == null) {
							cacheDatabase.SaveParameters(this.CreateTableRef(catalog, schema, procedure), parameters);
						}
					}
				}
				long end = Clock.CurrentMillis();
				message.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[]{parameters.Length, end - start}));
				Log(message.ToString(), 1);
				ParameterInfo2[] result = parameters;
				return result;
			}
		} catch (Exception ex) {
			message.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}));
			Log(message.ToString(), 1);
			throw ex;
		}
	}
	
	/// <summary>
	/// Passes includeSystemTables=false, so system tables are dropped on a driver read; LIKE-style
	/// patterns in the arguments are applied by GetObjectList.
	/// </summary>
	public TableList GetTableSpecs(string catalog, string schema, string table) {
		TableList result = this.GetObjectList(catalog, schema, table, ObjectKind.Table, false);
		return result;
	}
	
	public TableList GetViewSpecs(string catalog, string schema, string table) {
		TableList result = this.GetObjectList(catalog, schema, table, ObjectKind.View, false);
		return result;
	}
	
	/// <summary>
	/// Passes log=true, so the query is logged at level 3 before it runs.
	/// </summary>
	public ProcedureList GetProcedureSpecs(string catalog, string schema, string procedure) {
		ProcedureList result = this.GetProcedureList(catalog, schema, procedure, true);
		return result;
	}
	
	/// <summary>
	/// With a procedure name, it reads that procedure's parameters. With a null or empty name, it
	/// lists every procedure and calls itself once per procedure, joining the results.
	/// </summary>
	public ParameterList GetProcedureParameterSpecs(string catalog, string schema, string procedure) {
		ParameterList result;
		if (!NameUtil.IsNullOrEmpty(procedure)) {
			try {
				result = GetParameterList(catalog, schema, procedure, true);
			} catch (Exception ex) {
				throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
			}
		} else {
			ProcedureList procedures = this.GetProcedureSpecs(catalog, schema, (string) null);
			ParameterList all = new ParameterList();
			for (int i = 0; i < procedures.Size(); i++) {
				string catalogName = procedures.GetCatalogName(i);
				string schemaName = procedures.GetSchemaName(i);
				string procedureName = procedures.GetProcedureName(i);
				ParameterList parameters = GetProcedureParameterSpecs(catalogName, schemaName, procedureName);
				all.AddAll(parameters);
			}
			result = all;
		}
		return result;
	}
	
	public ScriptText GetColumnSpecs(string catalog, string schema, string table) {
		ScriptText result = this.GetColumnSpecs(catalog, schema, table, true);
		return result;
	}
	
	/// <summary>
	/// A null table is treated as the empty string and the name is normalized. An empty result
	/// means all tables and views are walked, with one call per table; a named table has its
	/// columns read, and any error is wrapped as a ConnectionException.
	/// </summary>
	public ScriptText GetColumnSpecs(string catalog, string schema, string table, bool includePseudoColumns) {
		table = table != null ? table : "";
		string tableName = ResultMapper2.NormalizeTableName(table);
		if (!NameUtil.IsNullOrEmpty(tableName)) {
			try {
				ScriptText columns = this.ReadColumns(catalog, schema, tableName, false, includePseudoColumns);
				return columns;
			} catch (Exception ex) {
				throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
			}
		} else {
			TableList tables = new TableList();
			tables.AddAll(GetTableSpecs(catalog, schema, (string) null));
			tables.AddAll(GetViewSpecs(catalog, schema, (string) null));
			ScriptText all = new ScriptText();
			for (int i = 0; i < tables.Size(); i++) {
				string catalogName = tables.GetCatalogName(i);
				string schemaName = tables.GetSchemaName(i);
				string name = tables.GetTableName(i);
				ScriptText columns = this.GetColumnSpecs(catalogName, schemaName, name, includePseudoColumns);
				all.AddAll(columns);
			}
			return all;
		}
	}
	
	/// <summary>
	/// Same walk as GetColumnSpecs but over tables only, with no views. Each recursive result is
	/// sorted, and the merged list is sorted again before it is returned.
	/// </summary>
	public IndexList GetIndexList(string catalog, string schema, string table) {
		table = table != null ? table : "";
		string tableName = ResultMapper2.NormalizeTableName(table);
		IndexList result = new IndexList();
		if (!NameUtil.IsNullOrEmpty(tableName)) {
			try {
				IndexInfo[] indexes = this.GetIndexes(catalog, schema, tableName);
				result = new IndexList(indexes);
			} catch (Exception ex) {
				throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
			}
		} else {
			TableList tables = new TableList();
			tables.AddAll(GetTableSpecs(catalog, schema, (string) null));
			for (int i = 0; i < tables.Size(); i++) {
				string catalogName = tables.GetCatalogName(i);
				string schemaName = tables.GetSchemaName(i);
				string name = tables.GetTableName(i);
				IndexList indexes = this.GetIndexList(catalogName, schemaName, name);
				result.AddAll(indexes);
			}
		}
		result.Sort();
		return result;
	}
	
	/// <summary>
	/// Keeps columns that are primary keys or carry a reference. A reference must contain a dot, as
	/// in "customers.id"; a reference such as "customers" throws.
	/// </summary>
	public ColumnSchema GetKeyColumns(string catalog, string schema, string table) {
		ScriptText columns = GetColumnSpecs(catalog, schema, table);
		ItemList<ColumnInfo> keys = new ItemList<ColumnInfo>();
		for (int i = 0; i < columns.Size(); i++) {
			ColumnInfo column = columns.Get(i);
			bool primaryKey = column.IsPrimaryKey();
			string reference = column.GetReference();
			if (!NameUtil.IsNullOrEmpty(reference)) {
				if (reference.IndexOf('.') == -1) {
					throw CacheErrors.Create("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[]{reference});
				}
			}
			if (primaryKey || !NameUtil.IsNullOrEmpty(reference)) {
				keys.Add(column);
			}
		}
		ColumnSchema result = new ColumnSchema(keys.ToArray((typeof(ColumnInfo))));
		return result;
	}
	
	public BulkRowsTable GetBulkTable() {
		BulkRowsTable result;
		if (bulkTable == null) {
			result = new BulkRowsTable(this);
		} else {
			result = bulkTable;
		}
		return result;
	}
	
	/// <summary>
	/// The pool is created on first use with the current logger. CacheDriver and CacheConnection
	/// must both resolve, or a CacheException is raised. Selected settings and parsed cache options
	/// are copied into a lower-cased option map, where a null value removes the key. create=true
	/// always builds a new data access object; false lets the pool reuse one.
	/// </summary>
	public Database CreateCacheDriver(bool create) {
		if (this.dataAccessPool == null) {
			this.dataAccessPool = new DataAccessPool(logger);
		}
		string provider = this.GetCacheDatabase().GetCacheProvider();
		if (NameUtil.IsNullOrEmpty(provider)) {
			throw CacheErrors.Create("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
		}
		string connectionString = this.GetCacheDatabase().GetCacheConnectionString();
		if (NameUtil.IsNullOrEmpty(connectionString)) {
			throw CacheErrors.Create("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
		}
		ColumnConverter options = new ColumnConverter();
		CacheOptions cacheOptions = this.GetConnectionInfo();
		SetOrRemove(options, "convertdatetimetogmt", this.GetSetting("convertdatetimetogmt"));
		SetOrRemove(options, "DateTimeStringFormat", this.GetSetting("DateTimeStringFormat"));
		SetOrRemove(options, "BooleanAsBit", this.GetSetting("BooleanAsBit"));
		SetOrRemove(options, "QueryPassthrough", this.GetSetting(PropertyNames.QueryPassthrough));
		SetOrRemove(options, "ignoretypeerrors", this.GetSetting("ignoretypeerrors"));
		SetOrRemove(options, "providername", provider);
		SetOrRemove(options, "connectionstring", connectionString);
		SetOrRemove(options, "commandtimeout", this.GetSetting("cachecommandtimeout"));
		// string.Concat with one argument turns the value into its string form, so numbers and
		// booleans pass as text.
		SetOrRemove(options, "TableNameMaxSize", string.Concat(cacheOptions.TableNameMaxSize));
		SetOrRemove(options, "ReplaceInvalidDatesWithNull", string.Concat(cacheOptions.ReplaceInvalidDatesWithNull));
		SetOrRemove(options, "BytesPerCharacter", string.Concat(cacheOptions.BytesPerCharacter));
		// These two are passed only when the parsed connection string set them, so the cache
		// provider keeps its own default otherwise.
		if (cacheOptions.HasStoresLowerCase) {
			SetOrRemove(options, "StoresLowerCaseIdentifiers", string.Concat(cacheOptions.StoresLowerCaseIdentifiers));
		}
		if (cacheOptions.HasStoresUpperCase) {
			SetOrRemove(options, "StoresUpperCaseIdentifiers", string.Concat(cacheOptions.StoresUpperCaseIdentifiers));
		}
		SetOrRemove(options, "schema", this.GetSetting("cacheschema"));
		Database database;
		if (create) {
			database = this.dataAccessPool.CreateDataAccess(provider, options);
		} else {
			database = this.dataAccessPool.GetOrCreate(provider, options);
		}
		Database result = database;
		return result;
	}
	
	/// <summary>
	/// A null query yields an empty map. Otherwise the map is keyed by lower-cased table alias and
	/// holds each source's columns, including those of subqueries and common tables.
	/// </summary>
	public TypedHashtable<string, ScriptText> GetColumnsForQuery(CacheScope query) {
		TypedHashtable<string, ScriptText> tables;
		if (query != null) {
			tables = new TypedHashtable<string, ScriptText>();
			CollectColumns(query, tables);
		} else {
			tables = new TypedHashtable<string, ScriptText>();
		}
		TypedHashtable<string, ScriptText> result = tables;
		return result;
	}
	
	public CommandContext GetEventSink() {
		CommandContext result = eventSink;
		return result;
	}
	
	/// <summary>
	/// Returns the normalized stored keys, including internal ones that start with an underscore.
	/// </summary>
	public ItemList<string> GetPropertyNames() {
		ItemList<string> names = new ItemList<string>();
		ItemEnumerator keys = settings.KeyList();
		for (; keys.HasNext(); ) {
			string key = (string) keys.Next();
			names.Add(key);
		}
		ItemList<string> result = names;
		return result;
	}
	
	/// <summary>
	/// Before connecting any setting can be written. After connecting only names starting with an
	/// underscore are stored, and other names are silently ignored.
	/// </summary>
	public void SetOption(string name, string value) {
		if (!this.IsConnected() || name == null || name.StartsWith("_")) {
			SetSetting(name, (object) value);
		}
	}
	
	/// <summary>
	/// Any value that is not a string, including a missing one, is reported as null.
	/// </summary>
	public string GetSetting(string name) {
		object value = ReadSettingValue(name);
		string result;
		if (value is string) {
			result = (string) value;
		} else {
			result = null;
		}
		return result;
	}
	
	/// <summary>
	/// A stored value always wins. Two names are otherwise computed: _userconnection returns the
	/// connection name, and _defaultlocation returns the Location setting or, when that is empty,
	/// the folder of the cache metadata file. If working out that folder fails, the empty or null
	/// location is returned.
	/// </summary>
	public object ReadSettingValue(string name) {
		string key = NameUtil.NormalizeKey(name);
		object value;
		if (settings.ContainsKey(key)) {
			value = settings.Lookup(key);
		} else if (NameUtil.KeyEquals("_userconnection", name)) {
			value = connectionName;
		} else if (NameUtil.KeyEquals("_defaultlocation", name)) {
			string location = this.GetSetting("Location");
			if (location == null || location.Length <= 0) {
				try {
					location = new FileRef(GetCacheMetadata()).GetParent();
				} catch (Exception) {
				}
			}
			value = location;
		} else {
			value = null;
		}
		return value;
	}
	
	/// <summary>
	/// A missing setting and a DataAccessException during parsing both give defaultValue.
	/// </summary>
	public bool GetBoolSetting(string name, bool defaultValue) {
		try {
			return NameUtil.ParseBool(this.GetSetting(name), defaultValue);
		} catch (DataAccessException) {
		}
		return defaultValue;
	}
	
	/// <summary>
	/// A missing setting and a DataAccessException during parsing both give defaultValue.
	/// </summary>
	public int GetIntSetting(string name, int defaultValue) {
		try {
			return NameUtil.ParseInt(this.GetSetting(name), defaultValue);
		} catch (DataAccessException) {
		}
		return defaultValue;
	}
	
	public bool IsReadyState() {
		bool result = readyState;
		return result;
	}
	
	/// <summary>
	/// Writes to the logger with the connection name as a prefix, and to the tracer when the level
	/// is -1 or within the current verbosity. Every exception is swallowed, so logging can never
	/// break the caller.
	/// </summary>
	public void Log(string message, int level) {
		try {
			ILogger current = GetConfiguration();
			if (current != null) {
				current.Write(level, "", "[Connection: {0}]\t{1}", new string[]{connectionName, message});
			}
			if (tracer != null && (level == -1 || level <= GetVerbosity())) {
				tracer.Trace(message);
			}
		} catch (Exception) {
		}
		return;
	}
	
	/// <summary>
	/// Any driver error is wrapped as a ConnectionException.
	/// </summary>
	public void BeginTransaction() {
		Database database = this.GetDriver();
		try {
			database.BeginTransaction();
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		return;
	}
	
	public void Rollback() {
		Database database = this.GetDriver();
		try {
			database.CommitTransaction();
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		return;
	}
	
	public void Commit() {
		Database database = this.GetDriver();
		try {
			database.RollbackTransaction();
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		return;
	}
	
	public void SetIsolationLevel(int level) {
		Database database = this.GetDriver();
		try {
			database.SetTimeout(level);
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		return;
	}
	
	/// <summary>
	/// True when QueryPassthrough is set for this connection, or when query parsing is turned off
	/// globally.
	/// </summary>
	public bool IsTraceEnabled() {
		bool enabled = GetBoolSetting(PropertyNames.QueryPassthrough, false);
		bool result;
		if (!enabled) {
			enabled = !ProviderBootstrap.Settings.GetBool(ConfigKey.ParseQueries, true);
		}
		result = enabled;
		return result;
	}
	
	public ConnectionProperties GetSettings() {
		ConnectionProperties result = properties;
		return result;
	}
	
	/// <summary>
	/// Created once and reused. A creation failure is logged and rethrown.
	/// </summary>
	public virtual Database GetDriver() {
		if (driver == null) {
			try {
				// CreateDriver can return null when the pipeline cannot be built; the field then
				// stays null and the next call tries again.
				driver = this.CreateDriver();
			} catch (Exception ex) {
				Log(NameUtil.GetMessage(ex), 1);
				throw;
			}
		}
		Database result = driver;
		return result;
	}
	
	/// <summary>
	/// The supportenhancedsql setting picks the Enhanced pipeline kind; otherwise the Standard kind
	/// is used.
	/// </summary>
	public virtual Database CreateDriver() {
		PipelineKind kind;
		if (GetBoolSetting("supportenhancedsql", false)) {
			kind = PipelineKind.Enhanced;
		} else {
			kind = PipelineKind.Standard;
		}
		Database result = this.CreateDriver(kind);
		return result;
	}
	
	/// <summary>
	/// The Internal kind gets a ProviderAdapter bound to this connection. Other kinds take a driver
	/// type from the properties when one is set, keeping the kind's name. A failed build is logged
	/// at level 0 and yields null. Every non-null result is bound back to this connection through
	/// SetQueryResult.
	/// </summary>
	public Database CreateDriver(PipelineKind kind) {
		Database database = null;
		// ReferenceEquals compares instances, so only the shared Internal instance matches, not an
		// equal copy.
		if (object.ReferenceEquals(kind, PipelineKind.Internal)) {
			database = new ProviderAdapter(this, null);
		} else {
			System.Type driverType = this.GetSettings().GetDriverType();
			if (!object.ReferenceEquals(driverType, null)) {
				kind = new PipelineKind(kind.Name, driverType);
			}
			try {
				database = ProviderBootstrap.BuildPipeline(kind);
			} catch (Exception ex) {
				Log(NameUtil.GetMessage(ex), 0);
			}
		}
		if (database != null) {
			database.SetQueryResult(this);
		}
		Database result = database;
		return result;
	}
	
	public string GetConnectionName() {
		string result = connectionName;
		return result;
	}
	
	public CacheProviderBase GetFunctions() {
		CacheProviderBase result = functions;
		return result;
	}
	
	public ILogger GetConfiguration() {
		ILogger result = logger;
		return result;
	}
	
	/// <summary>
	/// The culture is read from the properties once, when the converter is created.
	/// </summary>
	public ValueConverter GetServerCulture() {
		if (serverConverter == null) {
			serverConverter = ValueConverter.ForServer(this);
			serverConverter.SetCulture(properties.GetServerCulture());
		}
		ValueConverter result = serverConverter;
		return result;
	}
	
	/// <summary>
	/// Same lazy pattern as GetServerCulture, using the column culture from the properties.
	/// </summary>
	public ValueConverter GetColumnCulture() {
		if (columnConverter == null) {
			columnConverter = ValueConverter.ForColumns(this);
			columnConverter.SetCulture(properties.GetColumnCulture());
		}
		ValueConverter result = columnConverter;
		return result;
	}
	
	public void RegisterFunction(IRowStatus function) {
		functions.Register(function);
	}
	
	public IRowStatus FindFunction(string name) {
		IRowStatus result = functions.Find(name);
		return result;
	}
	
	/// <summary>
	/// A globally configured runner is used when it resolves, otherwise a DefaultQueryRunner;
	/// either way it is bound to this connection on every call.
	/// </summary>
	public IQueryRunner GetErrorHandler() {
		IQueryRunner runner = DefaultQueryRunner.Resolve((IQueryRunner) ProviderBootstrap.Settings.GetObject(ConfigKey.QueryRunner));
		if (runner == null) {
			runner = new DefaultQueryRunner();
		}
		runner.SetDataSource(this);
		IQueryRunner result = runner;
		return result;
	}
	
	public IRowSink GetQueryExecutor() {
		IRowSink result = queryExecutor;
		return result;
	}
	
	internal DatabaseCache GetCacheDatabase() {
		DatabaseCache result = cacheDatabase;
		return result;
	}
	
	/// <summary>
	/// A custom dialect is used only when both the quote prefix and the quote suffix are
	/// configured. For example, prefix "[" and suffix "]" give the identifier pattern "[{0}]".
	/// </summary>
	internal SqlDialect GetParameterMarker() {
		SqlDialect dialect = SqlDialect.Default;
		string prefix = ProviderBootstrap.Settings.GetString(ConfigKey.QuotePrefix, null);
		string suffix = ProviderBootstrap.Settings.GetString(ConfigKey.QuoteSuffix, null);
		if (prefix != null && suffix != null) {
			dialect = new SqlDialect(prefix + "{0}" + suffix, "@", true, false, true, false, false);
		}
		SqlDialect result = dialect;
		return result;
	}
	
	/// <summary>
	/// Falls back to 15 when Timeout is missing or cannot be parsed, since any exception from the
	/// parse is ignored.
	/// </summary>
	internal int GetTimeout() {
		int timeout = 15;
		try {
			timeout = NumberParser.ParseInt(this.GetSetting("Timeout"));
		} catch (Exception) {
		}
		int result = timeout;
		return result;
	}
	
	/// <summary>
	/// Null or empty and absolute paths come back as they are. Otherwise a web mapping is tried,
	/// then the current directory (a folder that exists when directory is true, or a file that
	/// exists), and finally the folder of the executing assembly. For example, "data.json" that is
	/// not found in the current directory resolves next to the assembly. Any exception gives null.
	/// </summary>
	public string ResolvePath(string path, bool directory) {
		try {
			if (NameUtil.IsNullOrEmpty(path)) {
				return path;
			}
			if (NameUtil.IsAbsolutePath(path)) {
				return path;
			}
			string mapped = MapWebPath(path);
			if (mapped != null) {
				return mapped;
			}
			string combined = NameUtil.CombinePath(Directory.GetCurrentDirectory(), path);
			if (directory && NameUtil.DirectoryExists(combined)) {
				return combined;
			}
			if (NameUtil.FileExists(combined)) {
				return combined;
			}
			return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
		} catch (Exception) {
			return null;
		}
	}
	
	/// <summary>
	/// The Location setting goes through environment variable expansion and the leading-tilde web
	/// mapping in NormalizePath; an unset location becomes the empty string.
	/// </summary>
	public string GetLocation() {
		string location = this.GetSetting("Location");
		location = NormalizePath(location);
		string result = location == null ? "" : location;
		return result;
	}
	
	/// <summary>
	/// When schemas are supported, the location is returned as it is. Otherwise a schema other than
	/// the fixed default name becomes a subfolder of the location; a null schema or the default
	/// name leaves the location unchanged.
	/// </summary>
	internal string GetSchemaLocation() {
		string schema;
		string result;
		if (ProviderBootstrap.Settings.IsEnabled(ConfigKey.SupportsSchemas)) {
			result = this.GetLocation();
		} else {
			schema = this.GetDatabaseName();
			if (schema == null || ColumnDefinitionBuilder.Matches(schema, "MongoDB")) {
				result = this.GetLocation();
			} else {
				result = NameUtil.CombinePath(this.GetLocation(), schema);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Returns the empty string when the schema property feature is off. Otherwise it returns the
	/// schema setting, falling back to profile, and the result may be null.
	/// </summary>
	internal string GetSchemaSetting() {
		string schema;
		string result;
		if (!ProviderBootstrap.Settings.IsEnabled(ConfigKey.UseSchemaProperty)) {
			result = "";
		} else {
			schema = this.GetSetting("schema");
			if (schema == null || schema.Length == 0) {
				schema = this.GetSetting("profile");
			}
			result = schema;
		}
		return result;
	}
	
	internal string GetLogFileName() {
		string logFile = this.GetSetting("Logfile");
		logFile = NormalizePath(logFile);
		string result;
		if (logFile == null) {
			result = "";
		} else {
			result = logFile;
		}
		return result;
	}
	
	/// <summary>
	/// Defaults to 1 when Verbosity is missing or empty, and also when parsing throws a
	/// DataAccessException.
	/// </summary>
	internal int GetVerbosity() {
		int verbosity = 1;
		try {
			string value = this.GetSetting("Verbosity");
			if (value != null && !value.Equals("")) {
				verbosity = NameUtil.ParseInt(this.GetSetting("Verbosity"), 1);
			}
		} catch (DataAccessException) {
			verbosity = 1;
		}
		int result = verbosity;
		return result;
	}
	
	internal bool UpperCaseIdentifiers() {
		bool result = GetBoolSetting("UpperCaseIdentifiers", false);
		return result;
	}
	
	/// <summary>
	/// Falls back to 2000 when defaultcolumnsize is unset or empty.
	/// </summary>
	internal int GetDefaultColumnSize() {
		string size = this.GetSetting("defaultcolumnsize");
		if (size == null || size.Length == 0) {
			size = "2000";
		}
		int result = BulkInserter.ParseInt(size);
		return result;
	}
	
	/// <summary>
	/// The three property strings are applied in this order, and each goes through SetSetting. Keys
	/// repeated in a later one overwrite earlier values, including values given directly.
	/// </summary>
	internal void LoadDefaultSettings() {
		if (settings.ContainsKey("other")) {
			this.ApplySettingsFrom((string) settings.Lookup("other"));
		}
		if (settings.ContainsKey("applicationsettings")) {
			this.ApplySettingsFrom((string) settings.Lookup("applicationsettings"));
		}
		if (settings.ContainsKey("profilesettings")) {
			this.ApplySettingsFrom((string) settings.Lookup("profilesettings"));
		}
		return;
	}
	
	/// <summary>
	/// The text is parsed into name/value pairs, and each pair is stored through SetSetting, so
	/// keys are normalized and the cache key is recomputed for every pair.
	/// </summary>
	internal void ApplySettingsFrom(string text) {
		ColumnConverter values = BulkInserter.ParseProperties(text);
		ItemEnumerator keys = values.Keys();
		for (; keys.HasNext(); ) {
			string key = (string) keys.Next();
			SetSetting(key, (string) values.Get(key));
		}
		return;
	}
	
	internal string GetNameToken() {
		string result = nameToken;
		return result;
	}
	
	/// <summary>
	/// Not masked, so the result can contain sensitive values.
	/// </summary>
	public string ToConnectionString(bool filtered) {
		string result = BuildConnectionString(filtered, false);
		return result;
	}
	
	/// <summary>
	/// Walks the sorted keys and skips non-string values and connectionobject. When filtered,
	/// internal underscore keys and names not allowed by IsConnectionStringProperty are dropped
	/// too. When masked, cacheconnection is masked as a connection string and other values by the
	/// sensitive-name list. Every value is quoted with inner quotes doubled, so location a"b
	/// becomes location="a""b", and pairs are joined with ";".
	/// </summary>
	public string BuildConnectionString(bool filtered, bool masked) {
		TextBuilder builder = new TextBuilder();
		NodeList names = new NodeList();
		ItemEnumerator keys = settings.KeyList();
		for (; keys.HasNext(); ) {
			string key = (string) keys.Next();
			names.Add(key);
		}
		names.Sort();
		for (int i = 0; i < names.Size(); i++) {
			string name = (string) names.Get(i);
			object value = settings.Lookup(name);
			if (!(value is string)) {
				continue;
			}
			string text = (string) value;
			if (name.Equals("connectionobject")) {
				continue;
			}
			if (filtered && name.StartsWith("_")) {
				continue;
			}
			if (filtered && !IsConnectionStringProperty(name)) {
				continue;
			}
			if (masked) {
				if (name.ToLower().Equals("cacheconnection")) {
					text = NameUtil.MaskConnectionString(text, false);
				} else {
					text = NameUtil.MaskValue(name, text, SensitiveProperties.GetNames());
				}
			}
			text = "\"" + text.Replace("\"", "\"\"") + "\"";
			if (builder.GetLength() > 0) {
				builder.Append(";");
			}
			builder.Append(NameUtil.Format("{0}={1}", new string[]{name, text}));
		}
		string result = builder.ToString();
		return result;
	}
	
	public string GetCacheMetadata() {
		string result = cacheDatabase.ResolveCacheFilePath();
		return result;
	}
	
	/// <summary>
	/// Tables and views both come from the cache if possible. A named table counts as cached when
	/// it is found in either list; with no table name, both lists must be cached. Otherwise only
	/// the missing kinds are queried per schema and saved. Views are then appended to tables and
	/// the LIKE filters applied.
	/// </summary>
	public TableList GetTablesAndViews(string catalog, string schema, string table) {
		bool cached = false;
		TableInfo[] views = null;
		TableInfo[] tables = null;
		TableList viewList = new TableList();
		TableList tableList = new TableList();
		SchemaInfo schemaInfo;
		if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
			cacheDatabase.PurgeStaleEntries();
			string catalogName = null;
			string schemaName = null;
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
				catalogName = catalog;
			} else {
				catalogName = GetDataSourceName();
			}
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
				schemaName = schema;
			} else {
				schemaName = this.GetDatabaseName();
			}
			schemaInfo = new SchemaInfo(catalogName, schemaName, null);
			tables = cacheDatabase.GetTables(schemaInfo, table, ObjectKind.Table);
			if (tables != null) {
				tableList = new TableList(tables);
			}
			views = cacheDatabase.GetTables(schemaInfo, table, ObjectKind.View);
			if (views != null) {
				viewList = new TableList(views);
			}
			// If the named table is found among cached tables while views were not cached, the
			// view list stays empty and no query runs.
			if (table != null) {
				if (tableList.Contains(table) || viewList.Contains(table)) {
					cached = true;
				}
			} else if (tables != null && views != null) {
				cached = true;
			}
		}
		if (!cached) {
			ItemList<SchemaInfo> schemas = this.GetSchemaList(catalog, schema);
			for (int i = 0; i < schemas.Size(); i++) {
				schemaInfo = schemas.Get(i);
				try {
					TableInfo[] foundTables = null;
					if (tables == null) {
						foundTables = this.QueryTables(schemaInfo.GetCatalog(), schemaInfo.GetSchema(), table);
						tableList.AddAll(new TableList(foundTables));
					}
					TableInfo[] foundViews = null;
					if (views == null) {
						foundViews = QueryViews(schemaInfo.GetCatalog(), schemaInfo.GetSchema(), table);
						viewList.AddAll(new TableList(foundViews));
					}
					if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
						if (tables == null) {
							cacheDatabase.SaveTablesOrViews(catalog, schema, table, foundTables, ObjectKind.Table);
						}
						if (views == null) {
							cacheDatabase.SaveTablesOrViews(catalog, schema, table, foundViews, ObjectKind.View);
						}
					}
				} catch (Exception ex) {
					throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
				}
			}
		}
		tableList.AddAll(viewList);
		MongoConnection.LikeFilter catalogFilter = new MongoConnection.LikeFilter(catalog);
		MongoConnection.LikeFilter schemaFilter = new MongoConnection.LikeFilter(schema);
		MongoConnection.LikeFilter tableFilter = new MongoConnection.LikeFilter(table);
		if (catalogFilter.PatternKind != 0) {
			tableList.Filter(catalogFilter.PatternKind, catalogFilter.Pattern, "CatalogName");
		}
		if (schemaFilter.PatternKind != 0) {
			tableList.Filter(schemaFilter.PatternKind, schemaFilter.Pattern, "SchemaName");
		}
		if (tableFilter.PatternKind != 0) {
			tableList.Filter(tableFilter.PatternKind, tableFilter.Pattern, "TableName");
		}
		TableList result = tableList;
		return result;
	}
	
	/// <summary>
	/// On a cache miss, the objects of the requested kind are gathered across GetSchemaList and
	/// cached before filtering. The returned array then drops system tables, unless asked to keep
	/// them, and names that do not match the table. Cached results skip that filtering. Sorting
	/// follows the global SortTables flag, which defaults to true.
	/// </summary>
	internal TableList GetTableList(string catalog, string schema, string table, ObjectKind kind, bool includeSystemTables) {
		TableInfo[] tables = null;
		if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
			cacheDatabase.PurgeStaleEntries();
			string catalogName = null;
			string schemaName = null;
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
				catalogName = catalog;
			} else {
				catalogName = GetDataSourceName();
			}
			if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
				schemaName = schema;
			} else {
				schemaName = this.GetDatabaseName();
			}
			tables = cacheDatabase.GetTables(new SchemaInfo(catalogName, schemaName, null), table, kind);
		}
		if (tables == null) {
			ItemList<SchemaInfo> schemas = this.GetSchemaList(catalog, schema);
			TableList found = new TableList();
			try {
				Cursor<SchemaInfo> cursor = schemas.GetCursor();
				try {
					for (; cursor.MoveNext(); ) {
						SchemaInfo schemaInfo = cursor.Current;
						if (kind == ObjectKind.View) {
							found.AddAll(new TableList(QueryViews(schemaInfo.GetCatalog(), schemaInfo.GetSchema(), table)));
						} else {
							found.AddAll(new TableList(this.QueryTables(schemaInfo.GetCatalog(), schemaInfo.GetSchema(), table)));
						}
					}
				} finally {
					if (cursor != null) {
						((IDisposable) cursor).Dispose();
					}
				}
				tables = found.ToArray();
			} catch (Exception ex) {
				throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
			}
			if (GetBoolSetting("cachemetadatatable", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheTables, true))) {
				cacheDatabase.SaveTablesOrViews(catalog, schema, table, tables, kind);
			}
			if (!includeSystemTables || table != null) {
				ItemList<TableInfo> filtered = new ItemList<TableInfo>();
				TableInfo[] source = tables;
				for (int i = 0; i < source.Length; i++) {
					TableInfo info = source[i];
					if (!includeSystemTables && info.IsSystemTable()) {
						continue;
					}
					if (table != null && !ColumnDefinitionBuilder.Matches(table, info.GetTableName())) {
						continue;
					}
					filtered.Add(info);
				}
				tables = filtered.ToArray((typeof(TableInfo)));
			}
		}
		TableList list = new TableList(tables);
		if (ProviderBootstrap.Settings.GetBool(ConfigKey.SortTables, true)) {
			list.Sort();
		}
		TableList result = list;
		return result;
	}
	
	/// <summary>
	/// Filtering runs unless both flags are true. In that pass, pseudo columns, marked by the
	/// IsPseudoColumn property, go when includePseudoColumns is false, and hidden columns go in
	/// every case. Any error is wrapped as a ConnectionException.
	/// </summary>
	internal ScriptText ReadColumns(string catalog, string schema, string table, bool includeHidden, bool includePseudoColumns) {
		ColumnInfo[] columns;
		try {
			columns = this.GetColumns(catalog, schema, table);
			if (!(includeHidden && includePseudoColumns)) {
				ItemList<ColumnInfo> visible = new ItemList<ColumnInfo>();
				ColumnInfo[] source = columns;
				for (int i = 0; i < source.Length; i++) {
					ColumnInfo column = source[i];
					if (!includePseudoColumns && NameUtil.ParseBool(column.GetProperty("IsPseudoColumn"), false)) {
						continue;
					}
					if (!column.IsHidden()) {
						visible.Add(column);
					}
				}
				columns = visible.ToArray((typeof(ColumnInfo)));
			}
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		ScriptText result = new ScriptText(columns);
		return result;
	}
	
	/// <summary>
	/// The procedure list comes from QueryProcedures, which handles the cache. A non-null name then
	/// keeps only procedures matching it, and the list is sorted unless SortProcedures is turned
	/// off.
	/// </summary>
	internal ProcedureList GetProcedureList(string catalog, string schema, string procedure, bool log) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executing procedure schema query: [{0}],", new object[]{procedure}));
		if (log) {
			Log(message.ToString(), 3);
		}
		ProcedureInfo[] procedures;
		try {
			procedures = this.QueryProcedures(catalog, schema, procedure);
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		if (procedures != null && procedure != null) {
			ItemList<ProcedureInfo> filtered = new ItemList<ProcedureInfo>();
			ProcedureInfo[] source = procedures;
			for (int i = 0; i < source.Length; i++) {
				ProcedureInfo info = source[i];
				if (procedure != null && !ColumnDefinitionBuilder.Matches(procedure, info.GetProcedureName())) {
					continue;
				}
				filtered.Add(info);
			}
			procedures = filtered.ToArray((typeof(ProcedureInfo)));
		}
		ProcedureList list = new ProcedureList(procedures);
		if (ProviderBootstrap.Settings.GetBool(ConfigKey.SortProcedures, true)) {
			list.Sort();
		}
		ProcedureList result = list;
		return result;
	}
	
	/// <summary>
	/// GetProcedureParameterRows handles the cache and renaming; errors are wrapped as a
	/// ConnectionException.
	/// </summary>
	internal ParameterList GetParameterList(string catalog, string schema, string procedure, bool log) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed procedure parameters schema query: [{0}].", new object[]{procedure}));
		ParameterInfo2[] parameters;
		try {
			parameters = this.GetProcedureParameterRows(catalog, schema, procedure);
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		ParameterList result = new ParameterList(parameters);
		return result;
	}
	
	protected internal virtual ProviderOptions2 GetNativeDriver() {
		ProviderOptions2 result;
		if (nativeDriver == null) {
			nativeDriver = ProviderBootstrap.Settings.CreateProviderOptions();
		}
		result = nativeDriver;
		return result;
	}
	
	/// <summary>
	/// Commands are released, caches closed, the pool cleared and throttled command state for this
	/// connection reset before the fields are dropped. Settings are wiped too, so a reopen must
	/// supply them again.
	/// </summary>
	internal void ResetState() {
		CommandContext context = GetEventSink();
		if (context != null) {
			context.ReleaseCommands();
		}
		cacheDatabase.CloseCaches();
		if (dataAccessPool != null) {
			dataAccessPool.ClearAll();
		}
		ThrottledIteratorCommand.ResetConnection(this);
		settings = new TypedHashtable<string, object>();
		connected = false;
		driver = null;
		serverConverter = null;
		columnConverter = null;
		nativeDriver = null;
		dataAccessPool = null;
		return;
	}
	
	internal void SetEventSink(CommandContext context) {
		eventSink = context;
	}
	
	/// <summary>
	/// Only the directory part of Location must exist, so a file that does not exist yet in an
	/// existing folder passes. An empty Location skips the check.
	/// </summary>
	internal void ValidateLocation() {
		string location = this.GetLocation();
		if (location != null && location.Length > 0) {
			string directory = NameUtil.GetDirectory(location);
			if (!NameUtil.DirectoryExists(directory)) {
				throw CacheErrors.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[]{location});
			}
		}
		return;
	}
	
	/// <summary>
	/// The order matters. Merged settings feed the culture and location steps, the native driver
	/// must exist before default properties are read, and runtime settings come before defaults so
	/// defaults fill only missing keys. The cache key is computed once settings settle, and logging
	/// starts before connecting. Default catalog and schema run while connected is still false, so
	/// their lookups use the fallback names.
	/// </summary>
	void Initialize() {
		this.LoadDefaultSettings();
		properties.SetCurrentCulture(this.GetCurrentCulture());
		properties.SetCulture(GetCulture());
		this.ValidateLocation();
		nativeDriver = this.GetNativeDriver();
		this.LoadRuntimeSettings();
		this.LoadDefaultConnectionProperties();
		cacheDatabase.EnsureConnection();
		cacheDatabase.ComputeCacheKey(true);
		ApplyValueModes();
		this.InitLogging();
		ExecuteConnect();
		ApplyDefaultCatalogAndSchema();
		cacheDatabase.LoadSettings();
		ApplyFunctionSettings();
		connected = true;
		return;
	}
	
	/// <summary>
	/// The key is normalized and stripped of all whitespace, so "Max Log File Size" loses its
	/// spaces. A null value stores nothing and removes nothing, but the cache key is still
	/// recomputed. A key equal to the configured catalog or schema property name is also stored as
	/// catalog or schema, and uid and pwd, compared as given with exact case, are mirrored to user
	/// and password.
	/// </summary>
	public void SetSetting(string name, object value) {
		string key = NameUtil.NormalizeKey(name);
		key = NameUtil.RegexReplace(key, "\\s+", "");
		if (settings == null) {
			settings = new TypedHashtable<string, object>();
		}
		if (value != null) {
			string catalogProperty = ProviderBootstrap.Settings.GetString(ConfigKey.CatalogPropertyName);
			string schemaProperty = ProviderBootstrap.Settings.GetString(ConfigKey.SchemaPropertyName);
			if (!NameUtil.IsNullOrEmpty(catalogProperty) && NameUtil.EqualsIgnoreCase(key, catalogProperty)) {
				settings.Replace("catalog", value);
			} else if (!NameUtil.IsNullOrEmpty(schemaProperty) && NameUtil.EqualsIgnoreCase(key, schemaProperty)) {
				settings.Replace("schema", value);
			}
			settings.Replace(key, value);
			if (name.Equals("uid")) {
				settings.Replace("user", value);
			}
			if (name.Equals("pwd")) {
				settings.Replace("password", value);
			}
		}
		cacheDatabase.ComputeCacheKey(false);
		return;
	}
	
	/// <summary>
	/// Only an exact name (PatternKind 1) narrows the underlying read; a pattern reads everything
	/// and filters afterwards. For example, table "ord%" reads all tables with a null name and then
	/// keeps those whose name starts with "ord".
	/// </summary>
	private TableList GetObjectList(string catalog, string schema, string table, ObjectKind kind, bool includeSystemTables) {
		MongoConnection.LikeFilter catalogFilter = new MongoConnection.LikeFilter(catalog);
		MongoConnection.LikeFilter schemaFilter = new MongoConnection.LikeFilter(schema);
		MongoConnection.LikeFilter tableFilter = new MongoConnection.LikeFilter(table);
		TableList list = GetTableList(catalogFilter.LiteralValue, schemaFilter.LiteralValue, tableFilter.LiteralValue, kind, includeSystemTables);
		if (catalogFilter.PatternKind != 0) {
			list.Filter(catalogFilter.PatternKind, catalogFilter.Pattern, "CatalogName");
		}
		if (schemaFilter.PatternKind != 0) {
			list.Filter(schemaFilter.PatternKind, schemaFilter.Pattern, "SchemaName");
		}
		if (tableFilter.PatternKind != 0) {
			list.Filter(tableFilter.PatternKind, tableFilter.Pattern, "TableName");
		}
		TableList result = list;
		return result;
	}
	
	/// <summary>
	/// Fills in only the missing values. When catalogs are not supported, the first catalog name is
	/// stored; on a cache miss that is the data source name, which is a fallback because connected
	/// is still false. The schema is filled in the same way from the first schema of that catalog.
	/// </summary>
	private void ApplyDefaultCatalogAndSchema() {
		if (this.GetSetting("catalog") == null) {
			if (!ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
				string[] catalogs = GetCatalogNames();
				if (catalogs != null && catalogs.Length > 0) {
					SetSetting("catalog", (object) catalogs[0]);
				}
			}
		}
		if (this.GetSetting("schema") == null) {
			if (!ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
				SchemaInfo[] schemas = GetSchemas(GetDataSourceName());
				if (schemas != null && schemas.Length > 0) {
					SetSetting("schema", (object) schemas[0].GetSchema());
				}
			}
		}
		return;
	}
	
	/// <summary>
	/// With no log file but a sink present, a sink pseudo-path built from the name token is used.
	/// With a sink, the logfile setting is written back and Verbosity is raised to at least 3. Any
	/// error is swallowed, leaving the logger null so Log only traces.
	/// </summary>
	private void InitLogging() {
		try {
			logger = null;
			string logFile = this.GetLogFilePath();
			int verbosity = GetVerbosity();
			if (NameUtil.IsNullOrEmpty(logFile) && logSink != null) {
				logFile = "SINKEVENT://" + GetNameToken();
			}
			if (logFile != null && logFile.Length > 0) {
				if (logSink != null) {
					SetSetting("logfile", (object) logFile);
					int sinkVerbosity = NameUtil.ParseInt(this.GetSetting("Verbosity"), 3);
					if (sinkVerbosity < 3) {
						sinkVerbosity = 3;
					}
					SetSetting("verbosity", (object) NameUtil.IntToString(sinkVerbosity));
				}
				LogTarget target = LogTarget.Create(logFile, verbosity, this.GetMaxLogFileSize());
				if (logSink != null) {
					target.SetSink(logSink);
				}
				string path = target.GetPath();
				logger = new FileLogger(path, verbosity);
			}
		} catch (Exception) {
		}
		return;
	}
	
	/// <summary>
	/// A relative log file name is joined to the base directory; an absolute one is kept as it is.
	/// </summary>
	private string GetLogFilePath() {
		string logFile = this.GetLogFileName();
		if (logFile != null && logFile.Length > 0) {
			string baseDirectory = this.GetBaseDirectory();
			if (!Path.IsPathRooted(logFile)) {
				logFile = NameUtil.CombinePath(baseDirectory, logFile);
			}
		}
		string result = logFile;
		return result;
	}
	
	private string GetBaseDirectory() {
		string location = this.GetLocation();
		string result;
		if (location != null) {
			result = location;
		} else {
			result = Directory.GetCurrentDirectory();
		}
		return result;
	}
	
	private CultureInfo GetCurrentCulture() {
		string name = "Current";
		CultureInfo result = ValueConverter.GetCulture(name);
		return result;
	}
	
	/// <summary>
	/// The culture setting wins; otherwise the global default culture name is parsed.
	/// </summary>
	private CultureInfo GetCulture() {
		string name = this.GetSetting("culture");
		if (NameUtil.IsNullOrEmpty(name)) {
			name = ProviderBootstrap.Settings.GetString(ConfigKey.DefaultCulture);
		}
		CultureInfo result = ValueConverter.ParseCulture(name);
		return result;
	}
	
	private string GetMaxLogFileSize() {
		string result = this.GetSetting("maxlogfilesize");
		return result;
	}
	
	/// <summary>
	/// The runtimesettings value is read straight from the table, so it must already be stored
	/// under that normalized key. A missing file raises a ConnectionException. The text is trimmed
	/// and each line becomes one property, so "a=1\r\nb=2" is parsed as "a=1;b=2", and every pair
	/// goes through SetSetting.
	/// </summary>
	private void LoadRuntimeSettings() {
		string fileName = (string) settings.Lookup("runtimesettings");
		if (fileName != null && fileName.Length > 0) {
			FileRef file = new FileRef(fileName);
			if (!file.Exists()) {
				throw CacheErrors.Create("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[]{fileName});
			}
			string text = NameUtil.ReadAllText(fileName);
			int first = 0;
			for (; first < text.Length; first++) {
				if (!char.IsWhiteSpace(text[first])) {
					break;
				}
			}
			int last = text.Length - 1;
			for (; last > first; last--) {
				if (!char.IsWhiteSpace(text[last])) {
					break;
				}
			}
			text = ColumnDefinitionBuilder.Substring(text, first, last + 1).Replace("\r\n", "\n").Replace("\n", ";");
			ColumnConverter values = BulkInserter.ParseProperties(text);
			ItemEnumerator keys = values.Keys();
			for (; keys.HasNext(); ) {
				string key = (string) keys.Next();
				SetSetting(key, (string) values.Get(key));
			}
		}
		return;
	}
	
	/// <summary>
	/// Runs only when the native driver options say so. Each row's name is lower-cased and stripped
	/// of whitespace, and its default is written straight into the table only when the key is
	/// absent. This bypasses SetSetting, so there is no cache key update and no uid/pwd mirroring;
	/// a null default is stored as "".
	/// </summary>
	private void LoadDefaultConnectionProperties() {
		if (!nativeDriver.LoadsConnectionProperties()) {
			return;
		}
		ItemList<IPropertyBag> rows = this.ReadSystemTables();
		Cursor<IPropertyBag> cursor = rows.GetCursor();
		try {
			for (; cursor.MoveNext(); ) {
				IPropertyBag row = cursor.Current;
				string name = row.Get("info:name");
				if (name != null) {
					name = NameUtil.RegexReplace(name.ToLower(), "\\s+", "");
					if (!settings.ContainsKey(name)) {
						string defaultValue = row.Get("info:default");
						settings.Replace(name, (object) (defaultValue == null ? "" : defaultValue));
					}
				}
			}
		} finally {
			if (cursor != null) {
				((IDisposable) cursor).Dispose();
			}
		}
		return;
	}
	
	/// <summary>
	/// Runs the connect script; a DataAccessException gives an empty list. SUMMARY rows are dropped
	/// and the rest are returned in order.
	/// </summary>
	internal ItemList<IPropertyBag> ReadSystemTables() {
		ItemList<IPropertyBag> rows;
		try {
			ScriptExecutor executor = new ScriptExecutor(null);
			executor.SetSource(this);
			rows = executor.Execute("sys_connect.rsd", true);
		} catch (DataAccessException) {
			rows = null;
		}
		ItemList<IPropertyBag> properties = new ItemList<IPropertyBag>();
		if (rows != null) {
			Cursor<IPropertyBag> cursor = rows.GetCursor();
			try {
				for (; cursor.MoveNext(); ) {
					IPropertyBag row = cursor.Current;
					string type = row.Get("info:type");
					if (!NameUtil.EqualsIgnoreCase("SUMMARY", type)) {
						properties.Add(row);
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable) cursor).Dispose();
				}
			}
		}
		ItemList<IPropertyBag> result = properties;
		return result;
	}
	
	private void ExecuteConnect() {
		TextBuilder message = new TextBuilder();
		message.Append("Executed connect: ");
		long start = Clock.CurrentMillis();
		try {
			if (driver == null) {
				driver = this.CreateDriver();
			}
			driver.Close();
		} catch (Exception ex) {
			message.Append(" Error: " + NameUtil.GetMessage(ex));
			Log(message.ToString(), 0);
			throw new DataAccessException("", ErrorMessages2.FromException(ex));
		}
		long end = Clock.CurrentMillis();
		message.Append("Success: (" + (end - start) + " ms)");
		Log(message.ToString(), 4);
		return;
	}
	
	/// <summary>
	/// Failures are logged at level 0 and not rethrown, so Close still goes on to ResetState.
	/// </summary>
	private void ExecuteDisconnect() {
		TextBuilder message = new TextBuilder();
		message.Append("Executed sys_disconnect: ");
		long start = Clock.CurrentMillis();
		Database database;
		try {
			database = this.GetDriver();
			database.Dispose2();
		} catch (Exception ex) {
			message.Append(" Error: " + NameUtil.GetMessage(ex));
			Log(message.ToString(), 0);
			return;
		}
		long end = Clock.CurrentMillis();
		message.Append("Success: (" + (end - start) + " ms)");
		Log(message.ToString(), 4);
		return;
	}
	
	/// <summary>
	/// Upper-cases only when UpperCaseIdentifiers is on and the name is non-empty; null and empty
	/// names pass through unchanged.
	/// </summary>
	private string ApplyCase(string name) {
		string result;
		if (UpperCaseIdentifiers() && !NameUtil.IsNullOrEmpty(name)) {
			name = name.ToUpper();
		}
		result = name;
		return result;
	}
	
	private void ApplyFunctionSettings() {
		functions.SetAllowCustomFunctions(GetBoolSetting("allowcustomfunctions", false));
		return;
	}
	
	/// <summary>
	/// Each mode keeps its field default unless the matching setting is present.
	/// </summary>
	private void ApplyValueModes() {
		if (settings.ContainsKey("emptyvaluemode")) {
			emptyValueMode = ValueMode.ParseEmptyMode((string) settings.Lookup("emptyvaluemode"));
		}
		if (settings.ContainsKey("nullvaluemode")) {
			nullValueMode = ValueMode.ParseNullMode((string) settings.Lookup("nullvaluemode"));
		}
		return;
	}
	
	/// <summary>
	/// With a configured list, the check is a substring search of the lower-cased name in the list
	/// text, so a name counts if it appears anywhere in that text. With no list, every name is
	/// allowed except schemacacheduration and other.
	/// </summary>
	private bool IsConnectionStringProperty(string name) {
		bool allowed = false;
		string names = ProviderBootstrap.Settings.GetString(ConfigKey.ConnectionStringProperties);
		if (!NameUtil.IsNullOrEmpty(names)) {
			if (names.IndexOf(name.ToLower()) != -1) {
				allowed = true;
			}
		} else if (!name.ToLower().Equals("schemacacheduration") && !name.ToLower().Equals("other")) {
			allowed = true;
		}
		bool result = allowed;
		return result;
	}
	
	/// <summary>
	/// Joins the columns of every source in map order; a second column with the same name and
	/// qualifier raises an error naming the column.
	/// </summary>
	private ScriptText MergeColumns(TypedHashtable<string, ScriptText> tables) {
		ScriptText merged = new ScriptText();
		ItemEnumerator keys = tables.KeyList();
		for (; keys.HasNext(); ) {
			string key = keys.Next().ToString();
			ScriptText columns = tables.Lookup(key);
			for (int i = 0; i < columns.Size(); i++) {
				ColumnInfo column = columns.Get(i);
				if (!merged.Contains(column.GetColumnName(), column.GetQualifier())) {
					merged.Add(column);
				} else {
					throw new ErrorMessages2(CacheErrors.Format("The column name [{0}] already exists.", new object[]{column.GetColumnName()}));
				}
			}
		}
		ScriptText result = merged;
		return result;
	}
	
	/// <summary>
	/// A wildcard without a table takes the main table's columns, or merges all sources when the
	/// main table is not in the map; a wildcard with a table takes that alias's columns. A wildcard
	/// replaces everything selected so far, while named columns are appended. Named columns resolve
	/// against the main table, or through the alias and ResolveColumn, and are skipped silently
	/// when not found.
	/// </summary>
	private ScriptText GetSelectColumns(CacheScope query, TypedHashtable<string, ScriptText> tables) {
		ScriptText selected = new ScriptText();
		Collection<ColumnDefinition> columns = query.GetColumns();
		Enumerator2<ColumnDefinition> iterator = columns.Iterate();
		try {
			for (; iterator.MoveNext(); ) {
				ColumnDefinition column = iterator.Current;
				if (column is WildcardColumn) {
					TableRef tableRef = column.GetTableRef();
					if (tableRef == null) {
						string tableName = query.GetTableName();
						if (!tables.ContainsKey(tableName.ToLower())) {
							selected = this.MergeColumns(tables);
						} else {
							selected = tables.Lookup(tableName.ToLower());
						}
					} else if (tables.ContainsKey(tableRef.GetName().ToLower())) {
						selected = tables.Lookup(tableRef.GetName().ToLower());
					}
				} else {
					TableRef tableRef = column.GetTableRef();
					if (tableRef == null) {
						TableRef source = query.GetTable();
						if (source != null) {
							if (tables.ContainsKey(source.GetName().ToLower())) {
								ScriptText sourceColumns = tables.Lookup(source.GetName().ToLower());
								if (sourceColumns.Contains(column.GetName(), column.GetQualifier())) {
									selected.Add(sourceColumns.Find(column.GetName(), column.GetQualifier()));
								}
							}
						}
					} else {
						string alias = query.ResolveAlias(tableRef.GetName());
						if (tables.ContainsKey(alias.ToLower())) {
							ScriptText sourceColumns = tables.Lookup(alias.ToLower());
							if (sourceColumns.Contains(query.ResolveColumn(alias, column.GetName()).GetName(), column.GetQualifier())) {
								selected.Add(sourceColumns.Find(query.ResolveColumn(alias, column.GetName()).GetName(), column.GetQualifier()));
							}
						}
					}
				}
			}
		} finally {
			if (iterator != null) {
				((IDisposable) iterator).Dispose();
			}
		}
		ScriptText result = selected;
		return result;
	}
	
	private void CollectColumns(CacheScope query, TypedHashtable<string, ScriptText> tables) {
		TableRef table;
		bool joined;
		Collection<JoinClause> joins;
		Collection<TableRef> sources;
		// Common tables are resolved first and stored under their aliases, so later references to
		// a common table find its columns in the map.
		if (query.GetCommonTables() != null) {
			Enumerator2<TableRef> commonTables = query.GetCommonTables().Iterate();
			try {
				for (; commonTables.MoveNext(); ) {
					table = commonTables.Current;
					if (table.GetSubquery() != null) {
						CollectColumns((CacheScope) table.GetSubquery(), tables);
						tables.Replace(table.GetAlias().ToLower(), this.GetSelectColumns((CacheScope) table.GetSubquery(), tables));
					}
				}
			} finally {
				if (commonTables != null) {
					((IDisposable) commonTables).Dispose();
				}
			}
		}
		joined = false;
		joins = null;
		sources = null;
		if (query is SourceNode2) {
			joins = ((SourceNode2) query).GetJoins();
			if (query is SelectStatement) {
				sources = ((SelectStatement) query).GetTables();
			}
		}
		// More than one FROM source or any join marks the query as joined, which makes every base
		// table's columns go through ToJoinedColumns.
		if ((sources != null && sources.Size() > 1) || (joins != null && joins.Size() > 0)) {
			joined = true;
		}
		if (joins != null) {
			Enumerator2<JoinClause> joinIterator = joins.Iterate();
			try {
				for (; joinIterator.MoveNext(); ) {
					JoinClause join = joinIterator.Current;
					if (join.GetTable() != null) {
						CollectTableColumns(join.GetTable(), tables, joined);
					}
				}
			} finally {
				if (joinIterator != null) {
					((IDisposable) joinIterator).Dispose();
				}
			}
		}
		if (sources != null) {
			Enumerator2<TableRef> sourceIterator = sources.Iterate();
			try {
				for (; sourceIterator.MoveNext(); ) {
					TableRef source = sourceIterator.Current;
					CollectTableColumns(source, tables, joined);
				}
			} finally {
				if (sourceIterator != null) {
					((IDisposable) sourceIterator).Dispose();
				}
			}
		}
		if (query.GetTable() != null) {
			CollectTableColumns(query.GetTable(), tables, joined);
		}
		return;
	}
	
	/// <summary>
	/// Subqueries are resolved recursively and stored under their alias. The join and next links
	/// are followed recursively. A base table with a name is loaded once per lower-cased alias,
	/// with pseudo columns included and then filtered by the PseudoColumns setting.
	/// </summary>
	private void CollectTableColumns(TableRef table, TypedHashtable<string, ScriptText> tables, bool joined) {
		TableRef joinedTable;
		TableRef next;
		if (table.GetSubquery() != null) {
			CollectColumns((CacheScope) table.GetSubquery(), tables);
			tables.Replace(table.GetAlias().ToLower(), this.GetSelectColumns((CacheScope) table.GetSubquery(), tables));
		}
		if (table.GetJoin() != null) {
			joinedTable = table.GetJoin().GetTable();
			if (joinedTable != null) {
				CollectTableColumns(joinedTable, tables, joined);
			}
		}
		if (table.GetNext() != null) {
			next = table.GetNext();
			if (next != null) {
				CollectTableColumns(next, tables, joined);
			}
		}
		if (table.GetSource() == null) {
			if (!NameUtil.IsNullOrEmpty(table.GetName())) {
				// An alias already in the map is never reloaded, so the first source registered
				// under an alias keeps it.
				string key = table.GetAlias().ToLower();
				if (!tables.ContainsKey(key)) {
					string pseudoColumns = this.GetSetting("PseudoColumns");
					ScriptText columns = this.GetColumnSpecs(table.GetCatalog(), table.GetSchema(), table.GetName(), true).Filter(table.GetName(), false, pseudoColumns);
					if (joined) {
						columns = ToJoinedColumns(columns);
					}
					tables.Replace(key, columns);
				}
			}
		}
		return;
	}
	
	/// <summary>
	/// The driver is optionally wrapped in SystemTableProvider2 and always in CachedSchemaReader,
	/// so the Tables setting can narrow or extend the list. On that wrapper GetIndexes returns the
	/// table list. Names are then rewritten by the case and ReturnCatalog/ReturnSchema settings,
	/// and any error is logged and rethrown.
	/// </summary>
	private TableInfo[] QueryTables(string catalog, string schema, string table) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[]{table}));
		long start = Clock.CurrentMillis();
		try {
			Log(MessageFormatter.Format("Executing table schema query: [{0}].", new object[]{table}), 2);
			Database database = this.GetDriver();
			if (GetBoolSetting("cachemetadata", false)) {
				database = new SystemTableProvider2(this, database);
			}
			database = new MongoConnection.CachedSchemaReader(database, this);
			ItemList<TableInfo> converted = new ItemList<TableInfo>();
			TableInfo[] tables = database.GetIndexes(catalog, schema, table);
			bool upper = UpperCaseIdentifiers();
			bool returnCatalog = GetBoolSetting("ReturnCatalog", true);
			bool returnSchema = GetBoolSetting("ReturnSchema", true);
			if (upper || !returnCatalog || !returnSchema) {
				TableInfo[] source = tables;
				for (int i = 0; i < source.Length; i++) {
					TableInfo info = source[i];
					string catalogName = info.GetCatalogName();
					string schemaName = info.GetSchemaName();
					string tableName = info.GetTableName();
					if (!returnCatalog) {
						catalogName = null;
					}
					if (!returnSchema) {
						schemaName = null;
					}
					if (upper) {
						catalogName = ApplyCase(catalogName);
						schemaName = ApplyCase(schemaName);
						tableName = ApplyCase(tableName);
					}
					TableInfo copy = new TableInfo(catalogName, schemaName, tableName, info.GetTableType(), info.GetDescription(), info.GetRemarks(), info.IsSystemTable(), info.GetExtendedProperties());
					converted.Add(copy);
				}
				tables = converted.ToArray((typeof(TableInfo)));
			}
			long end = Clock.CurrentMillis();
			message.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[]{tables.Length, end - start}));
			Log(message.ToString(), 1);
			TableInfo[] result = tables;
			return result;
		} catch (Exception ex) {
			message.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}));
			Log(message.ToString(), 1);
			throw ex;
		}
	}
	
	/// <summary>
	/// Same path as QueryTables, but the wrapper's GetProcedures returns views narrowed by the
	/// Views setting.
	/// </summary>
	private TableInfo[] QueryViews(string catalog, string schema, string table) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[]{table}));
		long start = Clock.CurrentMillis();
		try {
			Database database = this.GetDriver();
			if (GetBoolSetting("cachemetadata", false)) {
				database = new SystemTableProvider2(this, database);
			}
			database = new MongoConnection.CachedSchemaReader(database, this);
			ItemList<TableInfo> converted = new ItemList<TableInfo>();
			TableInfo[] views = null;
			views = database.GetProcedures(catalog, schema, table);
			bool upper = UpperCaseIdentifiers();
			bool returnCatalog = GetBoolSetting("ReturnCatalog", true);
			bool returnSchema = GetBoolSetting("ReturnSchema", true);
			if (upper || !returnCatalog || !returnSchema) {
				TableInfo[] source = views;
				for (int i = 0; i < source.Length; i++) {
					TableInfo info = source[i];
					string catalogName = info.GetCatalogName();
					string schemaName = info.GetSchemaName();
					string tableName = info.GetTableName();
					if (!returnCatalog) {
						catalogName = null;
					}
					if (!returnSchema) {
						schemaName = null;
					}
					if (upper) {
						catalogName = ApplyCase(catalogName);
						schemaName = ApplyCase(schemaName);
						tableName = ApplyCase(tableName);
					}
					TableInfo copy = new TableInfo(catalogName, schemaName, tableName, info.GetTableType(), info.GetDescription(), info.GetRemarks(), info.IsSystemTable(), info.GetExtendedProperties());
					converted.Add(copy);
				}
				views = converted.ToArray((typeof(TableInfo)));
			}
			long end = Clock.CurrentMillis();
			message.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[]{views.Length, end - start}));
			Log(message.ToString(), 1);
			TableInfo[] result = views;
			return result;
		} catch (Exception ex) {
			message.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}));
			Log(message.ToString(), 1);
			throw ex;
		}
	}
	
	/// <summary>
	/// Uses cached procedures when cachemetadataprocedures allows it. Otherwise it reads them
	/// through the driver's GetTriggers call, optionally wrapped in SystemTableProvider2, renames
	/// them by the case settings and saves them. A null result becomes an empty array only on the
	/// caching path.
	/// </summary>
	private ProcedureInfo[] QueryProcedures(string catalog, string schema, string procedure) {
		TextBuilder message = new TextBuilder();
		message.Append(MessageFormatter.Format("Executed procedure schema query: [{0}],", new object[]{procedure}));
		long start = Clock.CurrentMillis();
		try {
			Database database = this.GetDriver();
			ProcedureInfo[] procedures = null;
			if (GetBoolSetting("cachemetadataprocedures", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheProcedures, true))) {
				cacheDatabase.PurgeStaleEntries();
				string catalogName = null;
				string schemaName = null;
				if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false)) {
					catalogName = catalog;
				} else {
					catalogName = GetDataSourceName();
				}
				if (ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false)) {
					schemaName = schema;
				} else {
					schemaName = this.GetDatabaseName();
				}
				procedures = cacheDatabase.GetProcedures(new SchemaInfo(catalogName, schemaName, null), procedure);
			}
			if (procedures == null) {
				if (GetBoolSetting("cachemetadata", false)) {
					database = new SystemTableProvider2(this, database);
				}
				ItemList<ProcedureInfo> converted = new ItemList<ProcedureInfo>();
				procedures = database.GetTriggers(catalog, schema, procedure);
				bool upper = UpperCaseIdentifiers();
				bool returnCatalog = GetBoolSetting("ReturnCatalog", true);
				bool returnSchema = GetBoolSetting("ReturnSchema", true);
				if (upper || !returnCatalog || !returnSchema) {
					ProcedureInfo[] source = procedures;
					for (int i = 0; i < source.Length; i++) {
						ProcedureInfo info = source[i];
						string catalogName = info.GetCatalogName();
						string schemaName = info.GetSchemaName();
						string procedureName = info.GetProcedureName();
						if (!returnCatalog) {
							catalogName = null;
						}
						if (!returnSchema) {
							schemaName = null;
						}
						if (upper) {
							catalogName = ApplyCase(catalogName);
							schemaName = ApplyCase(schemaName);
							procedureName = ApplyCase(procedureName);
						}
						ProcedureInfo copy = new ProcedureInfo(catalogName, schemaName, procedureName, info.GetDescription(), info.GetProcedureType(), info.GetExtendedProperties());
						converted.Add(copy);
					}
					procedures = converted.ToArray((typeof(ProcedureInfo)));
				}
				if (GetBoolSetting("cachemetadataprocedures", ProviderBootstrap.Settings.GetBool(ConfigKey.CacheProcedures, true))) {
					if (procedures == null) {
						procedures = new ProcedureInfo[0];
					}
					cacheDatabase.SaveProcedures(catalog, schema, procedure, procedures);
				}
			}
			long end = Clock.CurrentMillis();
			message.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms).", new object[]{procedures.Length, end - start}));
			Log(message.ToString(), 1);
			ProcedureInfo[] result = procedures;
			return result;
		} catch (Exception ex) {
			message.Append(" ").Append(MessageFormatter.Format("Error: {0}", new object[]{NameUtil.GetMessage(ex)}));
			Log(message.ToString(), 1);
			throw ex;
		}
	}
	
	/// <summary>
	/// Null catalog and schema are replaced by the connection's own names, so cache lookups and
	/// saves for the same table use one consistent key.
	/// </summary>
	private TableRef CreateTableRef(string catalog, string schema, string table) {
		string catalogName = catalog;
		if (catalog == null) {
			catalogName = GetDataSourceName();
		}
		string schemaName = schema;
		if (schemaName == null) {
			schemaName = this.GetDatabaseName();
		}
		TableRef result = new TableRef(catalogName, schemaName, table);
		return result;
	}
	
	/// <summary>
	/// Null arguments first fall back to the catalog and schema settings for the levels that are
	/// supported. The four combinations of SupportsCatalogs and SupportsSchemas then decide whether
	/// names are listed or taken as given. For example, with neither supported it returns a single
	/// SchemaInfo built from the arguments, nulls included.
	/// </summary>
	private ItemList<SchemaInfo> GetSchemaList(string catalog, string schema) {
		string[] catalogs = null;
		ItemList<SchemaInfo> list = new ItemList<SchemaInfo>();
		bool supportsCatalogs = ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false);
		bool supportsSchemas = ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false);
		if (supportsCatalogs && catalog == null && !NameUtil.IsNullOrEmpty(this.GetSetting("catalog"))) {
			catalog = this.GetSetting("catalog");
		}
		if (supportsSchemas && schema == null && !NameUtil.IsNullOrEmpty(this.GetSetting("schema"))) {
			schema = this.GetSetting("schema");
		}
		try {
			if (supportsCatalogs && supportsSchemas) {
				if (catalog != null) {
					string[] single = new string[]{catalog};
					catalogs = single;
				} else {
					catalogs = GetCatalogNames();
				}
				if (catalogs != null && catalogs.Length > 0) {
					if (schema == null) {
						for (int i = 0; i < catalogs.Length; i++) {
							SchemaInfo[] schemas = GetSchemas(catalogs[i]);
							if (schemas != null) {
								for (int j = 0; j < schemas.Length; j++) {
									list.Add(schemas[j]);
								}
							}
						}
					} else {
						for (int i = 0; i < catalogs.Length; i++) {
							list.Add(new SchemaInfo(catalogs[i], schema, null));
						}
					}
				}
			} else if (supportsCatalogs && !supportsSchemas) {
				if (catalog == null) {
					catalogs = GetCatalogNames();
					for (int i = 0; catalogs != null && i < catalogs.Length; i++) {
						list.Add(new SchemaInfo(catalogs[i], schema, null));
					}
				} else {
					list.Add(new SchemaInfo(catalog, schema, null));
				}
			} else if (!supportsCatalogs && supportsSchemas) {
				if (schema == null) {
					SchemaInfo[] schemas = GetSchemas(null);
					if (schemas != null) {
						for (int i = 0; i < schemas.Length; i++) {
							list.Add(schemas[i]);
						}
					}
				} else {
					list.Add(new SchemaInfo(catalog, schema, null));
				}
			} else {
				list.Add(new SchemaInfo(catalog, schema, null));
			}
		} catch (Exception ex) {
			throw new DataAccessException("ConnectionException", ErrorMessages2.FromException(ex));
		}
		ItemList<SchemaInfo> result = list;
		return result;
	}
	
	/// <summary>
	/// Parses this connection's unmasked, unfiltered string; any parse failure gives default
	/// options instead of an error.
	/// </summary>
	public CacheOptions GetConnectionInfo() {
		CacheOptions options;
		try {
			options = CacheOptions.Parse(ToConnectionString(false));
		} catch (Exception) {
			options = new CacheOptions();
		}
		CacheOptions result = options;
		return result;
	}
	
	/// <summary>
	/// Each column is copied with its ordinal renumbered by position from 0. The boolean flags are
	/// replaced by the fixed values shown, and the reference argument is null.
	/// </summary>
	private static ScriptText ToJoinedColumns(ScriptText columns) {
		ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
		if (columns != null) {
			for (int i = 0; i < columns.Size(); i++) {
				ColumnInfo column = columns.GetColumn(i);
				ColumnInfo copy = new ColumnInfo(i, column.GetDataType(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetBaseColumnName(), column.GetColumnName(), column.GetQualifier(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetRadix(), column.GetNullable(), false, false, false, true, false, false, false, column.GetColumnType(), null, column.GetExtendedProperties());
				list.Add(copy);
			}
		}
		ScriptText result = new ScriptText(list.ToArray());
		return result;
	}
	
	/// <summary>
	/// The key is lower-cased; a null value removes an existing key instead of storing null.
	/// </summary>
	private static void SetOrRemove(ColumnConverter options, string name, string value) {
		string key = name.ToLower();
		if (value == null) {
			if (options.ContainsKey(key)) {
				options.Remove(key);
			}
		} else {
			options.Set(key, value);
		}
		return;
	}
	
	/// <summary>
	/// The counter is read and advanced under SharedLock, so concurrent connections get distinct
	/// names; the first one is "1", the next "2".
	/// </summary>
	internal static string NextConnectionName() {
		string name = "";
		Monitor.Enter((object) SharedLock);
		try {
			long current = connectionCounter;
			connectionCounter = current + 1;
			name = string.Concat(current);
		} finally {
			Monitor.Exit((object) SharedLock);
		}
		string result = name;
		return result;
	}
	
	/// <summary>
	/// Null and empty paths come back as they are. Environment variables are expanded, and a
	/// leading tilde is sent to MapWebPath; the expanded path is kept when mapping gives null.
	/// </summary>
	internal static string NormalizePath(string path) {
		string mapped;
		string result;
		if (path == null || path.Length <= 0) {
			result = path;
		} else {
			path = PathUtil.ExpandVariables(path);
			if (path[0] == '~') {
				mapped = MapWebPath(path);
				if (mapped != null) {
					path = mapped;
				}
			}
			result = path;
		}
		return result;
	}
	
	/// <summary>
	/// Looks for a loaded assembly whose name starts with System.Web, where the last match wins. It
	/// builds the assembly-qualified HttpContext name from the runtime's major and minor version
	/// and that assembly's public key token, then calls HttpContext.Current.Server.MapPath through
	/// reflection. It returns null when there is no web assembly or context or anything fails, and
	/// the path unchanged when the type cannot be loaded.
	/// </summary>
	static string MapWebPath(string path) {
		try {
			Assembly webAssembly = null;
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 0; i < assemblies.Length; i++) {
				if (assemblies[i].FullName.StartsWith("System.Web")) {
					webAssembly = assemblies[i];
				}
			}
			if (webAssembly == null) {
				return null;
			}
			byte[] token = webAssembly.GetName().GetPublicKeyToken();
			StringBuilder tokenText = new StringBuilder();
			for (int i = 0; i < token.Length; i++) {
				tokenText.Append(token[i].ToString("x2"));
			}
			string typeName = "System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "." + Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + tokenText.ToString();
			Type contextType = Type.GetType(typeName);
			if (contextType == null) {
				return path;
			}
			PropertyInfo currentProperty = contextType.GetProperty("Current");
			object context = currentProperty.GetValue(null, null);
			if (context == null) {
				return null;
			}
			Type type = context.GetType();
			if (type == null) {
				return null;
			}
			PropertyInfo serverProperty = type.GetProperty("Server");
			if (serverProperty == null) {
				return null;
			}
			object server = serverProperty.GetValue(context, null);
			if (server == null) {
				return null;
			}
			type = server.GetType();
			MethodInfo mapPath = type.GetMethod("MapPath");
			// A bare file name is mapped inside the app_data folder, so "db.txt" becomes
			// "~/app_data/db.txt".
			if (!path.Contains("/") && !path.Contains("\\")) {
				path = "~/app_data/" + path;
			}
			try {
				object mapped = mapPath.Invoke(server, new object[]{path});
				return mapped as string;
			} catch (Exception ex) {
				if (ex.InnerException != null) {
					throw ex.InnerException;
				}
				throw ex;
			}
		} catch (Exception) {
			return null;
		}
	}
	
	/// <summary>
	/// Static, so it is shared by every connection: it serializes GetIndexes,
	/// GetProcedureParameterRows and connection naming across all instances.
	/// </summary>
	public static object SharedLock = new object();
	
	static long connectionCounter = 1;
	
	/// <summary>
	/// Turns a LIKE-style value into a filter. Null or "%" gives kind 0, meaning no filter; "ord"
	/// gives kind 1 with LiteralValue "ord"; "ord%" gives kind 2 (prefix "ord"); "%ord" gives kind
	/// 3 (suffix "ord"); "%ord%" gives kind 4 (contains "ord"). LiteralValue is set only for kind
	/// 1, which is why GetObjectList passes null for every pattern.
	/// </summary>
	internal sealed class LikeFilter {
		public int PatternKind = 0;
		public string Pattern;
		public string LiteralValue = null;
		
		public LikeFilter(string value) {
			if (value == null) {
				PatternKind = 0;
			} else if (value.Equals("%")) {
				PatternKind = 0;
			} else if (value.StartsWith("%") && value.EndsWith("%")) {
				PatternKind = 4;
				value = ColumnDefinitionBuilder.Substring(value, 1, value.Length - 1);
			} else if (value.EndsWith("%")) {
				PatternKind = 2;
				value = ColumnDefinitionBuilder.Substring(value, 0, value.Length - 1);
			} else if (value.StartsWith("%")) {
				PatternKind = 3;
				value = ColumnDefinitionBuilder.Substring(value, 1);
			} else {
				PatternKind = 1;
				LiteralValue = NameUtil.UnescapePattern(value);
			}
			if (value != null) {
				value = NameUtil.UnescapePattern(value);
			}
			Pattern = value;
		}
	}
	
	/// <summary>
	/// Wraps a Database so that its GetIndexes answers with tables and its GetProcedures with
	/// views, both after the Tables or Views setting is applied.
	/// </summary>
	internal sealed class CachedSchemaReader : DelegatingConnection {
		MongoConnection connection;
		
		public CachedSchemaReader(Database database, MongoConnection owner) : base (database) {
			connection = owner;
		}
		
		public override TableInfo[] GetIndexes(string catalog, string schema, string table) {
			TableInfo[] result = GetObjects(catalog, schema, table, ObjectKind.Table);
			return result;
		}
		
		public override TableInfo[] GetProcedures(string catalog, string schema, string table) {
			TableInfo[] result = GetObjects(catalog, schema, table, ObjectKind.View);
			return result;
		}
		
		/// <summary>
		/// Null from the wrapped session becomes an empty list, and with no Tables or Views setting
		/// the list comes back unchanged. Otherwise each comma-separated name is parsed into
		/// catalog, schema and table parts. "*" keeps everything found; a listed name that exists
		/// is reused, and an unknown one gets a new TABLE or VIEW entry. With Tables
		/// "Orders,Missing" and found Orders and Customers, the result is Orders plus a new Missing
		/// entry.
		/// </summary>
		public TableInfo[] GetObjects(string catalog, string schema, string table, ObjectKind kind) {
			TableList found;
			TableInfo[] tables;
			TableInfo[] views;
			if (kind == ObjectKind.Table) {
				tables = innerSession.GetIndexes(catalog, schema, table);
				found = new TableList(tables == null ? new TableInfo[0] : tables);
			} else {
				views = innerSession.GetProcedures(catalog, schema, table);
				found = new TableList(views == null ? new TableInfo[0] : views);
			}
			string configured;
			if (kind == ObjectKind.Table) {
				configured = connection.GetSetting("Tables");
			} else {
				configured = connection.GetSetting("Views");
			}
			if (NameUtil.IsNullOrEmpty(configured)) {
				return found.ToArray();
			}
			bool supportsCatalogs = ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsCatalogs, false);
			bool supportsSchemas = ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsSchemas, false);
			string catalogName = supportsCatalogs ? catalog : connection.ApplyCase(connection.GetDataSourceName());
			string schemaName = supportsSchemas ? schema : connection.ApplyCase(connection.GetDatabaseName());
			string[] names = NameUtil.Split(configured, true, ',', true, true);
			ItemList<TableRef> refs = new ItemList<TableRef>();
			bool includeAll = false;
			string[] source = names;
			for (int i = 0; i < source.Length; i++) {
				string name = source[i];
				if (name.Equals("*")) {
					includeAll = true;
				} else {
					IdentifierInput input = new IdentifierInput(name);
					string[] parts = IdentifierParser.Parse(input);
					// A name is skipped when it gives a catalog part that differs from the current
					// catalog, or a schema part that differs from the current schema, ignoring
					// case.
					if (!NameUtil.IsNullOrEmpty(parts[0]) && !NameUtil.EqualsIgnoreCase(parts[0], catalogName) || !NameUtil.IsNullOrEmpty(parts[1]) && !NameUtil.EqualsIgnoreCase(parts[1], schemaName)) {
						continue;
					}
					TableRef tableRef = new TableRef(catalogName, schemaName, parts[2], parts[2]);
					refs.Add(tableRef);
				}
			}
			TableList list = new TableList();
			if (includeAll) {
				list.AddAll(found);
			}
			Cursor<TableRef> cursor = refs.GetCursor();
			try {
				for (; cursor.MoveNext(); ) {
					TableRef tableRef = cursor.Current;
					string tableName = connection.ApplyCase(tableRef.GetName());
					TableInfo info = null;
					int index = found.IndexOf(catalogName, schemaName, tableName);
					if (index > -1) {
						TableInfo existing = found.Get(index);
						// With "*" present, found entries are already in the list, so a listed
						// name that exists is not added a second time.
						if (includeAll) {
							continue;
						}
						info = existing;
					}
					if (info == null) {
						if (kind == ObjectKind.Table) {
							info = new TableInfo(catalogName, schemaName, tableName, "TABLE", null, null, false, null);
						} else {
							info = new TableInfo(catalogName, schemaName, tableName, "VIEW", null, null, false, null);
						}
					}
					list.Add(info);
				}
			} finally {
				if (cursor != null) {
					((IDisposable) cursor).Dispose();
				}
			}
			TableInfo[] result = list.ToArray();
			return result;
		}
	}
}

}
