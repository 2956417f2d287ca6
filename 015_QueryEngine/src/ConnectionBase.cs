/*
 * Implements the shared core of a provider connection. Properties live in a map filled through
 * SetSetting. Open runs a setup sequence that loads settings, validates the location, sets up
 * logging and creates the database transaction, and Close releases all of it. Metadata requests
 * pass through one lazily built chain of ITransaction layers; its tracing layer logs every call
 * and rewrites names per the options. The Get...SchemaRows methods parse catalog, schema and name
 * patterns, query that chain, then filter and sort locally. ConnectionOptions caches option values
 * until the next SetSetting call marks them stale.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace QueryEngine {

    /// <summary>
    /// Abstract base for concrete connections. It acts as the provider context, connection context
    /// and error writer passed to the helpers it creates, so those helpers call back into its
    /// settings and logging. Subclasses supply CreateColumnBinder.
    /// </summary>
    internal abstract class ConnectionBase : IProviderContext, IConnectionContext, IErrorWriter {
        /// <summary>
        /// Shared by all connections. IsBulkOperationEnabled builds it once, on first use, from the
        /// provider's SQL keyword list. Each listed keyword maps to true, so a lookup only tests
        /// whether the key is present.
        /// </summary>
        private static AliasMap<string, bool> bulkKeywords;
        /// <summary>
        /// Property names that BuildConnectionString leaves out when it is asked to exclude
        /// internal entries and no VisibleProperties setting is configured. EnsureDefaultProperties
        /// fills it lazily.
        /// </summary>
        private static string[] defaultProperties;
        /// <summary>
        /// Cache configuration bound to this connection in the constructor. It supplies the cache
        /// driver, the cache connection string and the cache file path. ResetConnection closes its
        /// connections.
        /// </summary>
        protected internal CacheConnectionManager CacheSettings;
        /// <summary>
        /// Parsed option snapshot. Readers call LoadOptions before using a field. SetSetting and
        /// LoadDefaultProperties mark it stale, so the next load re-reads the current properties.
        /// </summary>
        protected internal ConnectionBase.ConnectionOptions Options;
        /// <summary>
        /// The database transaction. BeginTransaction, EnsureDatabase or ConnectTransport create it
        /// when first needed, and it is the innermost layer of the metadata chain. ResetConnection
        /// sets it back to null.
        /// </summary>
        private ITransaction database;
        /// <summary>
        /// Outermost layer of the metadata chain, built once by GetMetadataChain. ResetContext and
        /// SetContextValue walk inward from here, one layer at a time, through Begin.
        /// </summary>
        private ITransaction metadataChain;
        /// <summary>
        /// InitializeHelper picks this helper from the first source that yields one: the settings
        /// store's helper type, then the ConnectionHelperType setting, then
        /// ColumnCheck.CreateDefault.
        /// </summary>
        private IConnectionHelper helper;
        /// <summary>
        /// Stays null until InitializeLogging creates a FileLogger or CreateLogger builds a
        /// ProviderLogger from entryWriter. While it is null, LogErrorText and LogErrorException
        /// write nothing.
        /// </summary>
        private IErrorLogger logger;
        /// <summary>
        /// Created on the first call to GetAttributes and kept for the life of the connection.
        /// ResetConnection clears its contents but keeps the instance.
        /// </summary>
        private BatchRequest batchRequest;
        /// <summary>
        /// GetQueryBuilder returns this when it is set. While it is null, that method hands out a
        /// new BulkRowsTable on each call.
        /// </summary>
        private BulkRowsTable bulkRowsTable;
        /// <summary>
        /// Created on demand by BeginTransactionWith. ResetConnection closes it and drops it, so a
        /// later cache transaction gets a new manager.
        /// </summary>
        private CacheManager cacheManager;
        private IFileMetadataWriter callback;
        /// <summary>
        /// Created in the constructor and rebuilt lazily by GetTypeMap after ResetConnection nulls
        /// it. LoadDefaultProperties runs only when this map reports itself enabled.
        /// </summary>
        private TypeMap typeMap;
        /// <summary>
        /// Bit mask tested by HasCapability. It starts at uint.MaxValue and returns to it after
        /// ResetConnection, so every flag reads as set until LoadProviderCapabilities replaces it
        /// during Open.
        /// </summary>
        private uint capabilities;
        /// <summary>
        /// Base function registry for this connection. CreateFunctionRegistry builds per-use
        /// registries over it. CreateProvider returns it or a command-specific provider, and
        /// ApplyCustomFunctions sets whether custom functions are allowed.
        /// </summary>
        private FunctionRegistry functionRegistry;
        /// <summary>
        /// Both formatters are built on the first request, using the format stored in Settings.
        /// ResetConnection drops them, so a reopened connection picks up a changed format.
        /// </summary>
        private ValueFormatter secondaryFormatter;
        private ValueFormatter primaryFormatter;
        /// <summary>
        /// Cleared by ResetConnection, and only when it is set.
        /// </summary>
        private IEventRegistry eventRegistry;
        /// <summary>
        /// Optional provider objects created once in the constructor from configured types. Any of
        /// them may be null when no type is configured or creating it failed.
        /// </summary>
        private ConnectionBase.ProviderInstances instances;
        /// <summary>
        /// Extension columns read from the sys_extensionColumns resource. The value is kept only
        /// after a read that yields entries.
        /// </summary>
        private ColumnSet apiCallColumns;
        private string connectionKey;
        private string connectionName;

        public abstract IColumnBinder CreateColumnBinder();

        public ConnectionBase() : this((string)null) {
        }

        public int ConnectionId = -1;
        /// <summary>
        /// Property map keyed by normalized names. SetSetting writes it and ResolveSetting reads
        /// it. ResetConnection replaces it with an empty map, which drops every property when the
        /// connection closes.
        /// </summary>
        protected internal AliasMap<string, object> ConnectionProperties = new AliasMap<string, object>();
        /// <summary>
        /// Holds the location passed to the constructor along with the edition, cultures, formats
        /// and the configured database and helper types read elsewhere in the class.
        /// </summary>
        protected internal SettingsStore Settings = new SettingsStore();
        /// <summary>
        /// Fixed for the life of the connection. InitializeLogging uses it to name the sink log
        /// target when a sink is set but no log file is.
        /// </summary>
        private string uniqueId = IdGenerator.NewId();
        /// <summary>
        /// Decimal counter value from NextConnectionLabel, for example "3" for the third connection
        /// created in the process. Every log line is prefixed with it, and the _userconnection
        /// pseudo-property returns it.
        /// </summary>
        private string connectionLabel = null;
        /// <summary>
        /// Set to true only as the last step of InitializeConnection, so a failed Open leaves it
        /// false. ResetConnection sets it back to false. Several lookups fall back to default names
        /// only while it is false.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Sink passed to SetLogSink. When it is set, InitializeLogging routes the log writer to it
        /// and forces a log target and a minimum verbosity.
        /// </summary>
        private IFileSizeWriter logSink = null;
        /// <summary>
        /// If this is set when the first log call finds no logger, CreateLogger wraps it in a
        /// ProviderLogger.
        /// </summary>
        private IFileEntryWriter entryWriter = null;
        private INameSource environment = null;
        private IOptionReader profile = null;
        /// <summary>
        /// Both modes keep these defaults unless emptyvaluemode or nullvaluemode is present when
        /// LoadValueModes runs during Open.
        /// </summary>
        internal ValueMode EmptyValueMode = ValueMode.Keep;
        internal ValueMode NullValueMode = ValueMode.AsNull;
        private bool cacheEnabled = false;
        private ITransport transport = null;
        /// <summary>
        /// SetSetting uses this to strip all whitespace from a normalized key, so "Cache Location"
        /// and "CacheLocation" end up in the same entry.
        /// </summary>
        private Regex whitespace = new Regex("\\s+");

        /// <summary>
        /// The order of these steps matters. InitializeProviderInstances runs first because
        /// GetSetting reads instances.ValueConverterSet, and InitializeHelper reads settings
        /// through GetSettingValue. Errors logged during these two steps are dropped because no
        /// logger exists yet. Options must exist before anything calls SetSetting, which resets it.
        /// </summary>
        public ConnectionBase(string location) {
            InitializeProviderInstances();
            this.InitializeHelper();
            connectionLabel = NextConnectionLabel();
            this.CacheSettings = new CacheConnectionManager(this);
            functionRegistry = new FunctionRegistry((IProviderContext)this);
            Settings.SetLocation(location);
            Options = new ConnectionBase.ConnectionOptions();
            typeMap = ConfigurationLookup.Instance.CreateTypeMap();
            // All bits stay set until Open parses ProviderCapabilities.
            capabilities = uint.MaxValue;
        }

        /// <summary>
        /// Returns the catalog name: the value of the property named by CatalogPropertyName, or of
        /// "catalog" when that setting is empty. Only while the connection is closed does a null
        /// value fall back to DefaultCatalog and then to a fixed built-in name. An open connection
        /// with no catalog returns "". With UpperCaseIdentifiers set, "Main" becomes "MAIN".
        /// </summary>
        public string GetConnectionName() {
            string catalog;
            string propertyName = this.GetStringSetting(SettingKey.CatalogPropertyName);
            if (StringHelper.IsNullOrEmpty(propertyName)) {
                catalog = ResolveConnection("catalog");
            } else {
                catalog = ResolveConnection(propertyName);
            }
            // The fallback applies only to a null value. An explicitly empty catalog property is
            // not replaced and becomes "" below.
            if (!isOpen && catalog == null) {
                string defaultCatalog = this.GetStringSetting(SettingKey.DefaultCatalog);
                if (!StringHelper.IsNullOrEmpty(defaultCatalog)) {
                    catalog = defaultCatalog;
                } else {
                    catalog = "EvdeFen";
                }
            }
            if (StringHelper.IsNullOrEmpty(catalog)) {
                catalog = "";
            }
            if (this.IsUpperCaseIdentifiers()) {
                catalog = catalog.ToUpper();
            }
            return catalog;
        }

        /// <summary>
        /// Returns the schema name. GetSchemaPath returns "" unless the provider supports multiple
        /// schemas, and an empty result then reads the property named by SchemaPropertyName, or
        /// "schema". Unlike GetConnectionName, this reads SchemaPropertyName straight from
        /// ConfigurationLookup, bypassing the session scope. An open connection with no schema
        /// returns null, not "".
        /// </summary>
        public string GetDatabaseName() {
            string schema = this.GetSchemaPath();
            if (schema == null || schema.Length == 0) {
                string propertyName = ConfigurationLookup.Instance.GetString(SettingKey.SchemaPropertyName);
                if (StringHelper.IsNullOrEmpty(propertyName)) {
                    schema = ResolveConnection("schema");
                } else {
                    schema = ResolveConnection(propertyName);
                }
            }
            if (!isOpen && schema == null) {
                // Only a closed connection gets the fixed default schema name. GetSchemaLocation
                // treats that same name as meaning no subfolder.
                schema = "Garoon";
            }
            if (this.IsUpperCaseIdentifiers() && schema != null) {
                schema = schema.ToUpper();
            }
            return schema;
        }

        public bool IsOpen() {
            return isOpen;
        }

        /// <summary>
        /// Errors from Close are swallowed and the field is cleared either way, so a second call
        /// does nothing.
        /// </summary>
        protected internal void ReleaseTransport() {
            if (transport != null) {
                try {
                    transport.Close();
                } catch (Exception) {
                }
                transport = null;
            }
        }

        /// <summary>
        /// Opens the connection by running InitializeConnection, then logs the outcome together
        /// with the connection string. HideConnectionStringInLog (default false) replaces the whole
        /// string with a mask. MaskSensitiveConnectionProperties (default true) masks only secret
        /// values. A ConnectionException from setup is rethrown unchanged; any other error is
        /// wrapped in one, so callers see a single exception type.
        /// </summary>
        public virtual void Open() {
            TextBuilder message = new TextBuilder();
            string edition = Settings.GetEdition();
            bool hideConnectionString = false;
            bool maskSensitive = false;
            try {
                InitializeConnection();
            } catch (Exception ex) {
                // After a failure the masking options are read again, so they reflect only the
                // properties loaded before the failing step.
                hideConnectionString = this.HasOption("HideConnectionStringInLog", false);
                maskSensitive = this.HasOption("MaskSensitiveConnectionProperties", true);
                message.Append("Failed to open Garoon connection. Version: [19.0.7374.0].");
                if (!StringHelper.IsNullOrEmpty(edition)) {
                    message.Append(" Edition: [" + edition + "].");
                }
                // Failure lines are logged at level 0 and the success lines below at level 1. The
                // logger's verbosity decides which levels are written.
                LogErrorText(message.ToString(), 0);
                LogErrorText("Connection String: " + (hideConnectionString ? "***connection string masked***" : BuildConnectionString(false, maskSensitive)), 0);
                if (ex is ConnectionException) {
                    throw;
                }
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
            // These are read after setup, so they see values from runtime settings files and
            // provider defaults.
            hideConnectionString = this.HasOption("HideConnectionStringInLog", false);
            maskSensitive = this.HasOption("MaskSensitiveConnectionProperties", true);
            message.Append(MessageFormatter.Format("Opened {0} connection. Version: {1}.", new object[] {
                "Garoon",
                "19.0.7374.0"
            }));
            if (!StringHelper.IsNullOrEmpty(edition)) {
                message.Append(" ").Append(MessageFormatter.Format("Edition: [{0}].", new object[] {
                    edition
                }));
            }
            LogErrorText(message.ToString(), 1);
            LogErrorText(MessageFormatter.Format("Connection String: {0}", new object[] {
                hideConnectionString ? "***connection string masked***" : BuildConnectionString(false, maskSensitive)
            }), 1);
            // ConnectOnOpen defaults to false. When it is set, the metadata database is committed
            // right away, so connection problems show up during Open instead of on first use.
            if (this.HasOption("ConnectOnOpen", false)) {
                ConnectOnOpen();
            }
        }

        /// <summary>
        /// ReleaseTransport runs even when the connection never opened. The disconnect call and the
        /// reset run only for an open connection. DisconnectTransport logs and swallows its own
        /// errors, so the catch here wraps errors from ResetConnection. The closing line is logged
        /// before the logger is closed and cleared, so it still reaches the log.
        /// </summary>
        public virtual void Close() {
            ReleaseTransport();
            try {
                if (isOpen) {
                    DisconnectTransport();
                    this.ResetConnection();
                }
            } catch (Exception ex) {
                LogErrorText("Failed to close Garoon connection. " + StringHelper.DescribeException(ex), 1);
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
            LogErrorText(MessageFormatter.Format("Closed {0} connection.", new object[] {
                "Garoon"
            }), 1);
            // A FileLogger is closed so its file is released; other kinds of logger are only
            // dropped.
            if (logger != null) {
                if (logger is FileLogger) {
                    ((FileLogger)logger).Close();
                }
                logger = null;
            }
        }

        /// <summary>
        /// Gets the metadata database, which includes the user-defined view layer when one is
        /// configured, and commits it. Failures are logged with their innermost cause and surfaced
        /// as ConnectionException.
        /// </summary>
        public void ConnectOnOpen() {
            ITransaction metadataDatabase = GetMetadataDatabase();
            try {
                metadataDatabase.Commit();
            } catch (Exception ex) {
                LogErrorException(ex, 1);
                if (ex is ConnectionException) {
                    throw;
                }
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// With SupportsCatalogs set, the catalogs are requested from the metadata chain. Otherwise
        /// the only catalog is GetConnectionName's value, and there is none when ReturnCatalog is
        /// false.
        /// </summary>
        public CatalogInfo[] GetCatalogs() {
            CatalogInfo[] result;
            if (this.GetBoolSetting(SettingKey.SupportsCatalogs, false)) {
                result = GetMetadataChain().GetLocks();
            } else {
                Options.LoadOptions(this);
                if (!Options.ReturnCatalog) {
                    result = new CatalogInfo[0];
                } else {
                    result = new CatalogInfo[] {
                        new CatalogInfo(GetConnectionName(), null)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// An empty catalog argument falls back to the connection's catalog. With SupportsSchemas
        /// set, the chain is asked. Otherwise one item is built from GetDatabaseName, or from the
        /// fixed default schema name when multiple schemas are not supported. Its catalog and
        /// schema are nulled according to ReturnCatalog and ReturnSchema.
        /// </summary>
        public CatalogItem[] GetSchemas(string catalog) {
            string catalogName = catalog;
            if (StringHelper.IsNullOrEmpty(catalogName) && !StringHelper.IsNullOrEmpty(GetConnectionName())) {
                catalogName = GetConnectionName();
            }
            if (this.GetBoolSetting(SettingKey.SupportsSchemas, false)) {
                return GetMetadataChain().GetProcedureList(catalogName);
            }
            Options.LoadOptions(this);
            bool multipleSchemas = this.GetBoolSetting(SettingKey.SupportsMultipleSchemas, false);
            string schema = multipleSchemas ? this.GetDatabaseName() : "Garoon";
            return new CatalogItem[] {
                new CatalogItem(Options.ReturnCatalog ? catalogName : null, Options.ReturnSchema ? schema : null, (Hashtable)null)
            };
        }

        /// <summary>
        /// The wrapper methods from here on share one pattern: build an options object and pass it
        /// to the matching Get...SchemaRows method. This one returns table rows for the given names
        /// without expanding over catalog/schema pairs. It keeps the name column and leaves rows in
        /// the order returned.
        /// </summary>
        public virtual MetadataRecord[] GetRelations(string catalog, string schema, string table) {
            MetadataOptions options = new MetadataOptions();
            options.ExpandSchemas = false;
            options.KeepNameColumn = true;
            options.Sort = false;
            return GetTableSchemaRows(catalog, schema, table, options);
        }

        /// <summary>
        /// Same as GetRelations, but returns view rows through GetViewSchemaRows.
        /// </summary>
        public virtual MetadataRecord[] GetTriggers(string catalog, string schema, string table) {
            MetadataOptions options = new MetadataOptions();
            options.ExpandSchemas = false;
            options.KeepNameColumn = true;
            options.Sort = false;
            return this.GetViewSchemaRows(catalog, schema, table, options);
        }

        /// <summary>
        /// Column rows for the given names. A null table is not expanded over all tables, and the
        /// name column and the original column order are kept.
        /// </summary>
        public virtual ColumnDefinition[] GetLayouts(string catalog, string schema, string table) {
            ColumnOptions options = new ColumnOptions();
            options.ExpandTables = false;
            options.KeepNameColumn = true;
            options.KeepOrder = true;
            return this.GetColumnSchemaRows(catalog, schema, table, options);
        }

        /// <summary>
        /// Index rows. Unlike the neighbouring wrappers, this one drops the name column, and rows
        /// stay in the order gathered.
        /// </summary>
        public virtual IndexSchemaRow[] GetIndexes(string catalog, string schema, string table) {
            IndexOptions options = new IndexOptions();
            options.ExpandTables = false;
            options.KeepNameColumn = false;
            options.Sort = false;
            return GetIndexSchemaRows(catalog, schema, table, options);
        }

        /// <summary>
        /// Procedure rows for the given names, not expanded and not sorted.
        /// </summary>
        public virtual ProcedureInfo[] GetFieldsList(string catalog, string schema, string procedure) {
            ProcedureOptions options = new ProcedureOptions();
            options.ExpandSchemas = false;
            options.KeepNameColumn = true;
            options.Sort = false;
            return GetProcedureSchemaRows(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Parameter rows for every direction. GetValueLists below differs only by turning
        /// IncludeDirection off, which adds a Direction filter.
        /// </summary>
        public virtual ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            ProcedureParameterOptions options = new ProcedureParameterOptions();
            options.ExpandProcedures = false;
            options.KeepNameColumn = true;
            options.IncludeDirection = true;
            return GetProcedureParameterSchemaRows(catalog, schema, procedure, options);
        }

        public virtual ProcedureParameterInfo[] GetValueLists(string catalog, string schema, string procedure) {
            ProcedureParameterOptions options = new ProcedureParameterOptions();
            options.ExpandProcedures = false;
            options.KeepNameColumn = true;
            options.IncludeDirection = false;
            return GetProcedureParameterSchemaRows(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Wraps table rows in a record set, with the name column dropped.
        /// </summary>
        public MetadataRecordSet GetTableSchemaSet(string catalog, string schema, string table) {
            return GetTableSchemaSetInternal(catalog, schema, table, false);
        }

        /// <summary>
        /// Schema expansion follows the ExpandSchemas setting (default true). Sorting follows
        /// SortTables, read straight from ConfigurationLookup. When a ColumnNamesProvider setting
        /// exists, its first name list is passed down so query-building layers can restrict the
        /// columns. Every failure, including a ConnectionException, is wrapped in a new
        /// ConnectionException.
        /// </summary>
        public MetadataRecordSet GetTableSchemaSetInternal(string catalog, string schema, string table, bool keepNameColumn) {
            MetadataOptions options = new MetadataOptions();
            options.ExpandSchemas = this.GetBoolSetting(SettingKey.ExpandSchemas, true);
            options.KeepNameColumn = keepNameColumn;
            options.Sort = ConfigurationLookup.Instance.GetBool(SettingKey.SortTables, true);
            try {
                IColumnNames columnNames = (IColumnNames)this.GetSetting(SettingKey.ColumnNamesProvider);
                if (columnNames != null) {
                    return new MetadataRecordSet(GetTableSchemaRowsFiltered(catalog, schema, table, options, columnNames.GetNamesA()));
                }
                return new MetadataRecordSet(GetTableSchemaRows(catalog, schema, table, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Despite its name, this returns view rows through GetViewSchemaSetInternal.
        /// </summary>
        public MetadataRecordSet GetTableSchemaSetAll(string catalog, string schema, string table) {
            return GetViewSchemaSetInternal(catalog, schema, table, false);
        }

        /// <summary>
        /// When a ColumnNamesProvider is present, this takes the table path,
        /// GetTableSchemaRowsFiltered, with the provider's second name list. Views are queried only
        /// when no provider is set.
        /// </summary>
        public MetadataRecordSet GetViewSchemaSetInternal(string catalog, string schema, string table, bool keepNameColumn) {
            MetadataOptions options = new MetadataOptions();
            options.ExpandSchemas = this.GetBoolSetting(SettingKey.ExpandSchemas, true);
            options.KeepNameColumn = keepNameColumn;
            options.Sort = ConfigurationLookup.Instance.GetBool(SettingKey.SortTables, true);
            try {
                IColumnNames columnNames = (IColumnNames)this.GetSetting(SettingKey.ColumnNamesProvider);
                if (columnNames != null) {
                    return new MetadataRecordSet(GetTableSchemaRowsFiltered(catalog, schema, table, options, columnNames.GetNamesB()));
                }
                return new MetadataRecordSet(this.GetViewSchemaRows(catalog, schema, table, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        public ProcedureCollection GetProcedureSet(string catalog, string schema, string procedure) {
            return GetProcedureSetInternal(catalog, schema, procedure, false);
        }

        /// <summary>
        /// Expands over every matching procedure when no single procedure name is given, and keeps
        /// parameters of all directions.
        /// </summary>
        public ParameterCollection GetProcedureParameterSet(string catalog, string schema, string procedure) {
            ProcedureParameterOptions options = new ProcedureParameterOptions();
            options.ExpandProcedures = true;
            options.KeepNameColumn = false;
            options.IncludeDirection = true;
            try {
                return new ParameterCollection(GetProcedureParameterSchemaRows(catalog, schema, procedure, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Same as GetProcedureParameterSet, except that IncludeDirection is false, which adds a
        /// filter on Direction.
        /// </summary>
        public ParameterCollection GetProcedureParameterSetAlt(string catalog, string schema, string procedure) {
            ProcedureParameterOptions options = new ProcedureParameterOptions();
            options.ExpandProcedures = true;
            options.KeepNameColumn = false;
            options.IncludeDirection = false;
            try {
                return new ParameterCollection(GetProcedureParameterSchemaRows(catalog, schema, procedure, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        public ColumnSet GetColumnSet(string catalog, string schema, string table) {
            return GetColumnSetInternal(catalog, schema, table, true);
        }

        /// <summary>
        /// The table name is normalized first so the lookup matches stored names. ExpandTables is
        /// true, so a null table gathers the columns of every table and view. Passing keepOrder as
        /// false adds a filter on column order.
        /// </summary>
        public ColumnSet GetColumnSetInternal(string catalog, string schema, string table, bool keepOrder) {
            table = table != null ? SchemaUtil.NormalizeTableName(table) : table;
            ColumnOptions options = new ColumnOptions();
            options.ExpandTables = true;
            options.KeepNameColumn = false;
            options.KeepOrder = keepOrder;
            try {
                return new ColumnSet(this.GetColumnSchemaRows(catalog, schema, table, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Index lookup with a normalized table name. Results are sorted and not expanded over
        /// tables.
        /// </summary>
        public ColumnInfoList GetIndexSet(string catalog, string schema, string table) {
            table = table == null ? null : SchemaUtil.NormalizeTableName(table);
            IndexOptions options = new IndexOptions();
            options.ExpandTables = false;
            options.KeepNameColumn = false;
            options.Sort = true;
            try {
                return new ColumnInfoList(GetIndexSchemaRows(catalog, schema, table, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Keeps columns that are keys or carry a reference. A reference must contain a dot
        /// separating table and column: "Orders.Id" passes, while "Id" throws before any later
        /// column is checked.
        /// </summary>
        public ReferenceSet GetReferenceSet(string catalog, string schema, string table) {
            ColumnSet columns = GetColumnSet(catalog, schema, table);
            SimpleList<ColumnDefinition> references = new SimpleList<ColumnDefinition>();
            for (int i = 0; i < columns.Count(); i++) {
                ColumnDefinition column = columns.GetAt(i);
                bool isKey = column.IsKey();
                string reference = column.GetReference();
                bool hasReference = !StringHelper.IsNullOrEmpty(reference);
                if (hasReference && reference.IndexOf('.') == -1) {
                    throw ErrorFactory.Create("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] {
                        reference
                    });
                }
                if (isKey || hasReference) {
                    references.Add(column);
                }
            }
            return new ReferenceSet(references.ToArray(typeof(ColumnDefinition)));
        }

        /// <summary>
        /// While the field is null, each call returns a new BulkRowsTable that is not stored.
        /// </summary>
        public BulkRowsTable GetQueryBuilder() {
            if (bulkRowsTable == null) {
                return new BulkRowsTable(this);
            }
            return bulkRowsTable;
        }

        /// <summary>
        /// Opens or creates a cache database connection. The cache manager is created before
        /// validation, so it exists even if the call then throws. CacheDriver and CacheConnection
        /// must both be set. Schema settings parsed from the connection string, plus selected
        /// properties, are passed as lower-case parameters; a null value removes its key.
        /// </summary>
        public ITransaction BeginTransactionWith(bool openExisting) {
            if (this.cacheManager == null) {
                this.cacheManager = new CacheManager(this);
            }
            string providerName = GetCacheSettings().GetProviderName();
            if (StringHelper.IsNullOrEmpty(providerName)) {
                throw ErrorFactory.Create("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }
            string connectionString = GetCacheSettings().GetConnectionString();
            if (StringHelper.IsNullOrEmpty(connectionString)) {
                throw ErrorFactory.Create("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }
            ConnectionParams parameters = new ConnectionParams();
            SchemaSettings schemaSettings = CreateSchemaSettings();
            // string.Concat turns each typed value into its text form; a bool true becomes "True".
            SetParam(parameters, "storegmtdatetime", string.Concat(schemaSettings.StoreGmtDateTime));
            SetParam(parameters, "datetimestringformat", ResolveConnection("DateTimeStringFormat"));
            SetParam(parameters, "booleanasbit", ResolveConnection("BooleanAsBit"));
            SetParam(parameters, "ignoretypeerrors", ResolveConnection("ignoretypeerrors"));
            SetParam(parameters, "verbosity", ResolveConnection("Verbosity"));
            SetParam(parameters, "providername", providerName);
            SetParam(parameters, "connectionstring", connectionString);
            SetParam(parameters, "commandtimeout", string.Concat(schemaSettings.CommandTimeout));
            SetParam(parameters, "tablenamemaxsize", string.Concat(schemaSettings.TableNameMaxSize));
            SetParam(parameters, "replaceinvaliddateswithnull", string.Concat(schemaSettings.ReplaceInvalidDatesWithNull));
            SetParam(parameters, "bytespercharacter", string.Concat(schemaSettings.BytesPerCharacter));
            // The identifier-case parameters are passed only when the connection string set them,
            // so otherwise the cache side keeps its own defaults.
            if (schemaSettings.HasLowerCaseSetting) {
                SetParam(parameters, "storeslowercaseidentifiers", string.Concat(schemaSettings.StoresLowerCaseIdentifiers));
            }
            if (schemaSettings.HasUpperCaseSetting) {
                SetParam(parameters, "storesuppercaseidentifiers", string.Concat(schemaSettings.StoresUpperCaseIdentifiers));
            }
            SetParam(parameters, "schema", this.GetSchemaSetting());
            // openExisting selects OpenConnection; otherwise CreateConnection is called with the
            // same provider name and parameters.
            if (openExisting) {
                return this.cacheManager.OpenConnection(providerName, parameters);
            }
            return this.cacheManager.CreateConnection(providerName, parameters);
        }

        /// <summary>
        /// Maps each lower-cased table alias in the statement to its columns, recursing through
        /// joins and subqueries. A null spec gives an empty map.
        /// </summary>
        public AliasMap<string, ColumnSet> GetResultSetMap(ColumnSpec spec) {
            if (spec != null) {
                AliasMap<string, ColumnSet> map = new AliasMap<string, ColumnSet>();
                CollectTableColumns(spec, map);
                return map;
            }
            return new AliasMap<string, ColumnSet>();
        }

        public BatchRequest GetAttributes() {
            if (batchRequest == null) {
                batchRequest = new BatchRequest(this);
            }
            return batchRequest;
        }

        /// <summary>
        /// Names come out as stored, normalized and without whitespace, not in the form the caller
        /// first wrote.
        /// </summary>
        public SimpleList<string> GetOptions() {
            SimpleList<string> names = new SimpleList<string>();
            IValueHolder keys = ConnectionProperties.GetKeys();
            while (keys.MoveNext()) {
                string name = (string)keys.GetCurrent();
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// While the connection is closed, any name is accepted; once it is open, only names
        /// starting with "_" are. A "_modify_" prefix is stripped before storing, so
        /// "_modify_Timeout" sets "Timeout".
        /// </summary>
        public void SetDefault(string name, string value) {
            if (!IsOpen() || name == null || name.StartsWith("_")) {
                if (name.StartsWith("_modify_")) {
                    name = name.Substring("_modify_".Length);
                }
                SetSetting(name, value);
            }
        }

        /// <summary>
        /// Only string values come back. A property holding any other object reads as null here,
        /// although ResolveSetting still returns it.
        /// </summary>
        public string ResolveConnection(string name) {
            object value = ResolveSetting(name);
            if (value is string) {
                return (string)value;
            }
            return null;
        }

        /// <summary>
        /// Stored properties take precedence, so an explicit "_userconnection" or
        /// "_defaultlocation" property hides the computed values below. The two pseudo-keys are
        /// compared against the name as given, not the normalized key.
        /// </summary>
        public object ResolveSetting(string name) {
            string key = StringHelper.NormalizeKey(name);
            if (ConnectionProperties.ContainsKey(key)) {
                return ConnectionProperties.Get(key);
            }
            if (StringHelper.KeyEquals("_userconnection", name)) {
                return connectionLabel;
            }
            if (StringHelper.KeyEquals("_defaultlocation", name)) {
                string location = ResolveConnection("Location");
                if (location == null || location.Length == 0) {
                    try {
                        location = new ConfigFile(GetCacheDirectory()).GetDirectory();
                    } catch (Exception) {
                    }
                } else if (location.StartsWith("file://")) {
                    location = StringHelper.FileUrlToPath(location);
                }
                return location;
            }
            return null;
        }

        /// <summary>
        /// Parses the named property as a boolean, with defaultValue as the fallback. Only
        /// ConnectionException is caught; any other exception from parsing propagates.
        /// </summary>
        public bool HasOption(string name, bool defaultValue) {
            try {
                return StringHelper.ToBool(ResolveConnection(name), defaultValue);
            } catch (ConnectionException) {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same conversion pattern as HasOption, for integers.
        /// </summary>
        public int GetIntSetting(string name, int defaultValue) {
            try {
                return StringHelper.ToInt(ResolveConnection(name), defaultValue);
            } catch (ConnectionException) {
                return defaultValue;
            }
        }

        public bool IsCacheEnabled() {
            return cacheEnabled;
        }

        /// <summary>
        /// An existing FileLogger just takes the new sink. Otherwise logging is rebuilt, which
        /// creates a sink-backed log target when no log file is configured.
        /// </summary>
        public void SetLogSink(IFileSizeWriter sink) {
            logSink = sink;
            if (logger is FileLogger) {
                ((FileLogger)logger).SetSink(sink);
            } else {
                InitializeLogging();
            }
        }

        /// <summary>
        /// Messages are written as "[Connection: 7]\tmessage" for connection label 7. All
        /// exceptions are swallowed, so a logging failure never breaks the caller. Nothing is
        /// written when no logger exists.
        /// </summary>
        public void LogErrorText(string message, int level) {
            try {
                IErrorLogger log = this.CreateLogger();
                if (log != null) {
                    log.LogList(level, "", "[Connection: {0}]\t{1}", new string[] {
                        connectionLabel,
                        message
                    });
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Follows InnerException to the innermost exception and logs only that one, so wrapper
        /// exceptions such as ConnectionException do not appear in the log.
        /// </summary>
        public void LogErrorException(Exception exception, int level) {
            try {
                IErrorLogger log = this.CreateLogger();
                if (log != null) {
                    Exception inner = exception;
                    while (inner.InnerException != null) {
                        inner = inner.InnerException;
                    }
                    log.LogException(level, "", inner);
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Suspends the current database transaction, creating it first if needed. Failures come
        /// back as ConnectionException.
        /// </summary>
        public void BeginTransaction3() {
            ITransaction current = this.BeginTransaction();
            try {
                current.Suspend();
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Despite its name, this resumes the current database transaction; it does not commit it.
        /// </summary>
        public void CommitTransaction() {
            ITransaction current = this.BeginTransaction();
            try {
                current.Resume();
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        public SettingsStore GetSettingsStore() {
            return Settings;
        }

        public IConnectionHelper GetHelper() {
            return helper;
        }

        /// <summary>
        /// The database is created lazily. A creation failure is logged and rethrown, and the next
        /// call tries again.
        /// </summary>
        public virtual ITransaction BeginTransaction() {
            if (database == null) {
                try {
                    database = this.CreateDatabase();
                } catch (Exception ex) {
                    LogErrorText(StringHelper.DescribeException(ex), 1);
                    throw;
                }
            }
            return database;
        }

        /// <summary>
        /// The supportenhancedsql option (default false) selects the enhanced mode. The mode is
        /// ignored when the settings store names a custom database type.
        /// </summary>
        public virtual ITransaction CreateDatabase() {
            DatabaseMode mode;
            if (this.HasOption("supportenhancedsql", false)) {
                mode = DatabaseMode.Enhanced;
            } else {
                mode = DatabaseMode.Standard;
            }
            return this.CreateDatabaseInstance(mode);
        }

        /// <summary>
        /// When UserDefinedViews is set, each call builds a new CachedDatabase wrapper with a view
        /// loader. That wrapper is not stored, unlike the chain from GetMetadataChain.
        /// </summary>
        public ITransaction GetMetadataDatabase() {
            ITransaction current = this.BeginTransaction();
            if (StringHelper.IsNullOrEmpty(Options.UserDefinedViews)) {
                return current;
            }
            CachedDatabase cached = new CachedDatabase(this, current);
            cached.SetLoader(new CacheEntryLoader(this, Options.UserDefinedViews));
            return cached;
        }

        /// <summary>
        /// A configured database type is built through its first public constructor whose single
        /// parameter can take this connection, such as an IConnectionContext parameter. Without
        /// such a constructor, Activator needs a parameterless one and throws if there is none.
        /// With no configured type, ConfigurationLookup builds the database for the given mode.
        /// </summary>
        public ITransaction CreateDatabaseInstance(DatabaseMode mode) {
            Type type = GetSettingsStore().GetDatabaseType();
            if (type != null) {
                ConstructorInfo[] constructors = type.GetConstructors();
                for (int i = 0; i < constructors.Length; i++) {
                    ConstructorInfo constructor = constructors[i];
                    ParameterInfo[] parameters = constructor.GetParameters();
                    if (parameters.Length == 1 && typeof(IConnectionContext).IsAssignableFrom(parameters[0].ParameterType)) {
                        return (ITransaction)constructor.Invoke(new object[] {
                            this
                        });
                    }
                }
                return (ITransaction)Activator.CreateInstance(type);
            }
            return ConfigurationLookup.CreateDatabase(this, mode);
        }

        public string GetConnectionLabel() {
            return connectionLabel;
        }

        /// <summary>
        /// Returns a new registry built from this connection and the shared base registry, so
        /// per-use changes go on the new instance.
        /// </summary>
        public FunctionRegistry CreateFunctionRegistry() {
            return new FunctionRegistry((IProviderContext)this, functionRegistry);
        }

        /// <summary>
        /// A null spec gets the shared base registry itself; any other spec gets the registry's
        /// command-specific provider.
        /// </summary>
        public IQueryProvider CreateProvider(ColumnSpec spec) {
            if (spec == null) {
                return functionRegistry;
            }
            return functionRegistry.ForCommand(spec);
        }

        /// <summary>
        /// Builds a ProviderLogger only when no logger exists and an entry writer is set. The
        /// verbosity is fixed when the logger is created.
        /// </summary>
        public IErrorLogger CreateLogger() {
            if (logger == null && entryWriter != null) {
                logger = new ProviderLogger(entryWriter, GetVerbosity());
            }
            return logger;
        }

        public ValueFormatter GetPrimaryCommand() {
            if (primaryFormatter == null) {
                primaryFormatter = ValueFormatter.CreatePrimary(this);
                primaryFormatter.SetFormat(Settings.GetPrimaryFormat());
            }
            return primaryFormatter;
        }

        public ValueFormatter GetSecondaryCommand() {
            if (secondaryFormatter == null) {
                secondaryFormatter = ValueFormatter.CreateSecondary(this);
                secondaryFormatter.SetFormat(Settings.GetSecondaryFormat());
            }
            return secondaryFormatter;
        }

        public IOptionReader GetProfile() {
            return profile;
        }

        /// <summary>
        /// Sets the converter on the shared base registry, which CreateProvider hands out for a
        /// null spec.
        /// </summary>
        public void SetOptionsValue(IValueConverter converter) {
            functionRegistry.SetConverter(converter);
        }

        /// <summary>
        /// Returns a new factory on every call. It is an instance of the configured
        /// TransactionFactoryType, or QueryValidator2 when UseQueryValidator is set, or otherwise
        /// DefaultConnectionHandler. The factory is bound to this connection before it is returned.
        /// </summary>
        public ITransactionFactory GetSchemaOptions() {
            Type type = (Type)this.GetSetting(SettingKey.TransactionFactoryType);
            ITransactionFactory factory = type == null ? null : (ITransactionFactory)Activator.CreateInstance(type);
            if (factory == null) {
                if (ConfigurationLookup.Instance.GetBool(SettingKey.UseQueryValidator, false)) {
                    factory = new QueryValidator2();
                } else {
                    factory = new DefaultConnectionHandler();
                }
            }
            factory.SetConnection(this);
            return factory;
        }

        public IFileMetadataWriter GetCallback() {
            return callback;
        }

        public void SetCallback(IFileMetadataWriter writer) {
            callback = writer;
        }

        public void SetConnectionKey(string key) {
            connectionKey = key;
        }

        public string GetConnectionName2() {
            return this.connectionName;
        }

        public void SetConnectionName(string name) {
            this.connectionName = name;
        }

        public INameSource GetEnvironment() {
            return environment;
        }

        internal ConnectionBase.ConnectionOptions GetOptions2() {
            Options.LoadOptions(this);
            return Options;
        }

        internal CacheConnectionManager GetCacheSettings() {
            return this.CacheSettings;
        }

        /// <summary>
        /// A quote template is set only when both QuotePrefix and QuoteSuffix are configured. For
        /// "[" and "]" the template is "[{0}]".
        /// </summary>
        internal IdentifierCaseSettings GetQuoteTemplate() {
            IdentifierCaseSettings settings = IdentifierCaseSettings.Default;
            string prefix = ConfigurationLookup.Instance.GetString(SettingKey.QuotePrefix, null);
            string suffix = ConfigurationLookup.Instance.GetString(SettingKey.QuoteSuffix, null);
            if (prefix != null && suffix != null) {
                settings.SetTemplate(prefix + "{0}" + suffix);
            }
            return settings;
        }

        /// <summary>
        /// Falls back to 15 whenever parsing Timeout throws, since every exception from the parse
        /// is ignored.
        /// </summary>
        internal int GetTimeout() {
            int timeout = 15;
            try {
                timeout = NumberParser.Parse(ResolveConnection("Timeout"));
            } catch (Exception) {
            }
            return timeout;
        }

        /// <summary>
        /// Returns Location as a normalized local path. A file URL is converted first; a missing
        /// value or a null result from normalization gives "".
        /// </summary>
        public string GetLocalLocation() {
            string location = ResolveConnection("Location");
            if (StringHelper.IsNullOrEmpty(location)) {
                return "";
            }
            string scheme = StringHelper.GetScheme(location);
            if (StringHelper.EqualsIgnoreCase("file", scheme)) {
                location = StringHelper.FileUrlToPath(location);
            }
            location = StringHelper.NormalizePath(location);
            return location == null ? "" : location;
        }

        /// <summary>
        /// Returns the QueryPassthrough option, or false when it is unset. The property name for
        /// that option can be changed through QueryPassthroughProperty.
        /// </summary>
        public bool IsOffline() {
            Options.LoadOptions(this);
            if (Options.QueryPassthrough.HasValue) {
                return Options.QueryPassthrough.Value;
            }
            return false;
        }

        /// <summary>
        /// Returns the Verbosity property, or 1 when it is missing or cannot be parsed.
        /// </summary>
        public int GetVerbosity() {
            Options.LoadOptions(this);
            if (Options.Verbosity.HasValue) {
                return Options.Verbosity.Value;
            }
            return 1;
        }

        /// <summary>
        /// Returns the Offline option, not DisableTelemetry, or false when it is unset.
        /// </summary>
        public bool IsTelemetryDisabled() {
            Options.LoadOptions(this);
            if (Options.Offline.HasValue) {
                return Options.Offline.Value;
            }
            return false;
        }

        /// <summary>
        /// Maps a requested interface type to the matching provider instance; any other type gives
        /// null. The pairing goes by interface: ISessionScope yields ValueConverterSet, and
        /// IColumnSource yields ValueConverter.
        /// </summary>
        public object CreateTyped(Type type) {
            if (type == typeof(IFieldMetadata)) {
                return instances.TypeProvider;
            }
            if (type == typeof(ISessionScope)) {
                return instances.ValueConverterSet;
            }
            if (type == typeof(IQueryProvider)) {
                return instances.SchemaMapping;
            }
            if (type == typeof(IColumnSource)) {
                return instances.ValueConverter;
            }
            return null;
        }

        /// <summary>
        /// Walks from the outermost layer inward through Begin until it returns null. Query caches
        /// are invalidated, and metadata-table caches drop their tables. An exception from Begin
        /// propagates here, unlike in SetContextValue.
        /// </summary>
        public void ResetContext() {
            ITransaction current = GetMetadataChain();
            while (current != null) {
                if (current is CachingMetadataQuery) {
                    ((CachingMetadataQuery)current).Invalidate();
                } else if (current is CachingMetadataConnection) {
                    ((CachingMetadataConnection)current).DropCacheTables();
                }
                current = current.Begin();
            }
        }

        /// <summary>
        /// Only the given table's column and index cache entries are invalidated. The schema falls
        /// back to the default when it is empty. A failing Begin ends the walk.
        /// </summary>
        public void SetContextValue(string catalog, string schema, string table) {
            // An empty catalog likewise falls back to GetConnectionName's value.
            string catalogName = StringHelper.IsNullOrEmpty(catalog) ? GetConnectionName() : catalog;
            string schemaName = StringHelper.IsNullOrEmpty(schema) ? this.GetDatabaseName() : schema;
            ITransaction current = GetMetadataChain();
            while (current != null) {
                if (current is CachingMetadataQuery) {
                    ((CachingMetadataQuery)current).RecordQuery(CachingMetadataQuery.MetadataKind.Columns, catalogName, schemaName, table);
                    ((CachingMetadataQuery)current).RecordQuery(CachingMetadataQuery.MetadataKind.Indexes, catalogName, schemaName, table);
                } else if (current is CachingMetadataConnection) {
                    ((CachingMetadataConnection)current).InvalidateTable("sys_tablecolumns", catalogName, schemaName, table);
                    ((CachingMetadataConnection)current).InvalidateTable("sys_indexes", catalogName, schemaName, table);
                }
                try {
                    current = current.Begin();
                } catch (Exception) {
                    current = null;
                }
            }
        }

        public IFieldMetadata GetDataTypeMapper() {
            return instances.TypeProvider;
        }

        public IColumnSource GetValueConverter() {
            return instances.ValueConverter;
        }

        public ISplitter GetSqlRewriter() {
            return instances.SqlRewriter;
        }

        /// <summary>
        /// Returns the folder for the current schema. When the provider supports schemas, this is
        /// just the location. Otherwise a schema other than the fixed default name is combined with
        /// the location as a subfolder path.
        /// </summary>
        internal string GetSchemaLocation() {
            if (GetBoolSetting(SettingKey.SupportsSchemas)) {
                return this.GetLocalLocation();
            }
            string schema = this.GetDatabaseName();
            if (schema != null && !TextUtil.AreEqual(schema, "Garoon")) {
                return StringHelper.CombinePath(this.GetLocalLocation(), schema, false);
            }
            return this.GetLocalLocation();
        }

        /// <summary>
        /// Only providers with multiple schemas have a schema path. Without a "schema" property,
        /// the profile property is used instead. A profile ending in ".apip" has its directory
        /// prefix and the ".apip" suffix removed, leaving the bare file name as the schema.
        /// </summary>
        internal string GetSchemaPath() {
            if (!GetBoolSetting(SettingKey.SupportsMultipleSchemas)) {
                return "";
            }
            string schema = ResolveConnection("schema");
            if (schema == null || schema.Length == 0) {
                string profileName = ResolveConnection("profile");
                if (StringHelper.EndsWith(profileName, ".apip", true)) {
                    schema = StringHelper.Replace(StringHelper.Replace(profileName, StringHelper.GetDirectoryName(profileName) + "\\", ""), ".apip", "");
                } else {
                    schema = profileName;
                }
            }
            return schema;
        }

        /// <summary>
        /// Returns "" when no Logfile property is set. ConnectionOptions has already resolved a
        /// relative path against the base directory.
        /// </summary>
        internal string GetLogFile() {
            Options.LoadOptions(this);
            if (Options.LogFile != null) {
                return Options.LogFile;
            }
            return "";
        }

        internal bool IsUpperCaseIdentifiers() {
            return this.HasOption("UpperCaseIdentifiers", false);
        }

        /// <summary>
        /// Applies three properties holding connection-string text, in this order. A key set by
        /// profilesettings therefore overrides the same key from applicationsettings, which in turn
        /// overrides "other".
        /// </summary>
        internal void LoadCatalogSettings() {
            if (ConnectionProperties.ContainsKey("other")) {
                ApplySettings((string)ConnectionProperties.Get("other"));
            }
            if (ConnectionProperties.ContainsKey("applicationsettings")) {
                ApplySettings((string)ConnectionProperties.Get("applicationsettings"));
            }
            if (ConnectionProperties.ContainsKey("profilesettings")) {
                ApplySettings((string)ConnectionProperties.Get("profilesettings"));
            }
        }

        /// <summary>
        /// Parses the text as a connection string and stores each pair through SetSetting, so
        /// catalog/schema aliasing and user/password handling apply to them.
        /// </summary>
        internal void ApplySettings(string text) {
            ConnectionParams parameters = ConnectionHelper.ParseConnectionString(text);
            IValueHolder keys = parameters.GetKeys();
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                SetSetting(key, (string)parameters.Get(key));
            }
        }

        internal string GetUniqueId() {
            return uniqueId;
        }

        public string GetConnectionString(bool excludeInternal) {
            return BuildConnectionString(excludeInternal, false);
        }

        /// <summary>
        /// Builds "key=value" pairs separated by ";" from string-valued properties, in sorted key
        /// order, skipping connectionobject. With excludeInternal, keys starting with "_" and keys
        /// that IsIncludedProperty rejects are left out. Masking is chosen per key: cacheconnection
        /// is masked as a connection string, other as a property list, and anything else by its
        /// name.
        /// </summary>
        public string BuildConnectionString(bool excludeInternal, bool maskSensitive) {
            TextBuilder builder = new TextBuilder();
            NodeList keys = new NodeList();
            IValueHolder enumerator = ConnectionProperties.GetKeys();
            while (enumerator.MoveNext()) {
                string key = (string)enumerator.GetCurrent();
                keys.Add(key);
            }
            keys.Sort();
            for (int i = 0; i < keys.Count(); i++) {
                string key = (string)keys.Get(i);
                object value = ConnectionProperties.Get(key);
                if (!(value is string)) {
                    continue;
                }
                string text = (string)value;
                if (key.Equals("connectionobject")) {
                    continue;
                }
                if (excludeInternal && key.StartsWith("_")) {
                    continue;
                }
                if (excludeInternal && !this.IsIncludedProperty(key)) {
                    continue;
                }
                if (maskSensitive) {
                    if (StringHelper.EqualsIgnoreCase(key, "cacheconnection")) {
                        text = StringHelper.MaskConnectionString(text, false);
                    } else if (StringHelper.EqualsIgnoreCase(key, "other")) {
                        text = StringHelper.MaskProperties(text, false, ProviderDefaults.GetSecretPropertyNames());
                    } else {
                        text = StringHelper.MaskValue(key, text, ProviderDefaults.GetSecretPropertyNames());
                    }
                }
                // Values are always quoted, with inner quotes doubled, so a timeout value of 3"x
                // is written as timeout="3""x".
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
                if (builder.Length() > 0) {
                    builder.Append(";");
                }
                builder.Append(StringHelper.FormatStrings("{0}={1}", new string[] {
                    key,
                    text
                }));
            }
            return builder.ToString();
        }

        public string GetCacheDirectory() {
            return this.CacheSettings.ResolveCacheFilePath();
        }

        /// <summary>
        /// Table rows restricted to the given columns, wrapped in a record set. Any failure becomes
        /// a ConnectionException.
        /// </summary>
        internal MetadataRecordSet GetFilteredTableSchemaSet(string catalog, string schema, string table, string[] columns, MetadataOptions options) {
            try {
                MetadataRecordSet records = new MetadataRecordSet();
                records.AddRange(GetTableSchemaRowsFiltered(catalog, schema, table, options, columns));
                return records;
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Tables first, then views, in one unsorted set.
        /// </summary>
        public MetadataRecordSet GetTablesAndViewsSchemaSet(string catalog, string schema, string table, bool keepNameColumn) {
            MetadataOptions options = new MetadataOptions();
            options.ExpandSchemas = this.GetBoolSetting(SettingKey.ExpandSchemas, true);
            options.KeepNameColumn = keepNameColumn;
            options.Sort = false;
            try {
                MetadataRecordSet records = new MetadataRecordSet();
                records.AddRange(GetTableSchemaRows(catalog, schema, table, options));
                records.AddRange(this.GetViewSchemaRows(catalog, schema, table, options));
                return records;
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// types selects which kinds are fetched. Null means tables only, ["VIEW"] means views only
        /// and ["TABLE","VIEW"] means both. A list with neither gives an empty set.
        /// </summary>
        internal MetadataRecordSet GetSchemaSetByTypes(string catalog, string schema, string table, string[] types, MetadataOptions options) {
            bool includeTables;
            bool includeViews;
            if (types != null) {
                includeTables = StringHelper.IndexOf(types, "TABLE") > -1;
                includeViews = StringHelper.IndexOf(types, "VIEW") > -1;
            } else {
                includeTables = true;
                includeViews = false;
            }
            try {
                MetadataRecordSet records = new MetadataRecordSet();
                if (includeTables) {
                    records.AddRange(GetTableSchemaRows(catalog, schema, table, options));
                }
                if (includeViews) {
                    records.AddRange(this.GetViewSchemaRows(catalog, schema, table, options));
                }
                return records;
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// When a session scope exists, it answers every key, even with null, and
        /// ConfigurationLookup is not consulted. Without a scope, the global configuration answers.
        /// </summary>
        public object GetSetting(SettingKey key) {
            ISessionScope scope = instances.ValueConverterSet;
            if (scope != null) {
                return scope.GetScopedValue(key);
            }
            return ConfigurationLookup.Instance.GetValue(key);
        }

        public string GetStringSetting(SettingKey key) {
            return this.GetStringSetting(key, "");
        }

        /// <summary>
        /// A string[] value is joined with commas. A value of any other type, or null, gives
        /// defaultValue.
        /// </summary>
        public string GetStringSetting(SettingKey key, string defaultValue) {
            object value = this.GetSetting(key);
            if (value is string) {
                return (string)value;
            }
            if (value is string[]) {
                return StringHelper.Join(",", (string[])value, true);
            }
            return defaultValue;
        }

        public string[] GetListSetting(SettingKey key) {
            return this.GetListSetting(key, new string[0]);
        }

        /// <summary>
        /// Like the other typed getters below, this returns the default when the stored value has a
        /// different type, not only when the value is missing.
        /// </summary>
        public string[] GetListSetting(SettingKey key, string[] defaultValue) {
            object value = this.GetSetting(key);
            if (value is string[]) {
                return (string[])value;
            }
            return defaultValue;
        }

        public bool GetBoolSetting(SettingKey key) {
            return this.GetBoolSetting(key, false);
        }

        public bool GetBoolSetting(SettingKey key, bool defaultValue) {
            object value = this.GetSetting(key);
            if (value is bool) {
                return (bool)value;
            }
            return defaultValue;
        }

        public int GetIntSetting(SettingKey key, int defaultValue) {
            object value = this.GetSetting(key);
            if (value is int) {
                return (int)value;
            }
            return defaultValue;
        }

        public object GetSettingValue(SettingKey key) {
            return this.GetSetting(key);
        }

        /// <summary>
        /// Only null falls back to the default; a value of any type is returned as is.
        /// </summary>
        public object GetSettingOrDefault(SettingKey key, object defaultValue) {
            object value = this.GetSetting(key);
            if (value == null) {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// One-time lazy build, with a second null check under keywordsLock. The map is filled
        /// completely before it is assigned to the static field, so other threads either see null
        /// and wait for the lock or see the finished map.
        /// </summary>
        public bool IsBulkOperationEnabled(string name) {
            if (bulkKeywords == null) {
                lock (keywordsLock) {
                    if (bulkKeywords == null) {
                        AliasMap<string, bool> map = new AliasMap<string, bool>();
                        string[] keywords = StringHelper.Split(ProviderDefaults.GetSqlKeywords(), true, ",", true);
                        if (keywords != null) {
                            for (int i = 0; i < keywords.Length; i++) {
                                map.Set(keywords[i], true);
                            }
                        }
                        bulkKeywords = map;
                    }
                }
            }
            return bulkKeywords.ContainsKey(name);
        }

        /// <summary>
        /// BatchMode "General" always gets a BatchCommitter. Otherwise the statement type decides
        /// which keyword must be present: IBulkInsert needs BULK_INSERT, IBulkUpdate BULK_UPDATE,
        /// IBulkDelete BULK_DELETE and IBulkUpsert BULK_UPSERT. A match gives a MemoryTableCommand.
        /// Anything else, including null or empty keywords, gives a BatchExecutor.
        /// </summary>
        public IValueStore GetBulkOperation(ColumnSpec spec) {
            if (StringHelper.EqualsIgnoreCase("General", this.GetStringSetting(SettingKey.BatchMode))) {
                return new BatchCommitter(this);
            }
            string[] keywords = GetBulkKeywords(spec);
            bool supported = false;
            if (keywords != null && keywords.Length > 0) {
                if (spec is IBulkInsert) {
                    if (StringHelper.Contains(keywords, "BULK_INSERT")) {
                        supported = true;
                    }
                } else if (spec is IBulkUpdate) {
                    if (StringHelper.Contains(keywords, "BULK_UPDATE")) {
                        supported = true;
                    }
                } else if (spec is IBulkDelete) {
                    if (StringHelper.Contains(keywords, "BULK_DELETE")) {
                        supported = true;
                    }
                } else if (spec is IBulkUpsert) {
                    if (StringHelper.Contains(keywords, "BULK_UPSERT")) {
                        supported = true;
                    }
                }
            }
            if (supported) {
                return new MemoryTableCommand(this);
            }
            return new BatchExecutor(this);
        }

        /// <summary>
        /// With a SQL rewriter, keywords come from it for the statement's table. A missing catalog
        /// or schema on that table is filled from the properties named by CatalogPropertyName and
        /// SchemaPropertyName, and a spec without a table leaves the result null. Without a
        /// rewriter, the provider's global keyword list decides which BULK_ names are returned.
        /// </summary>
        public string[] GetBulkKeywords(ColumnSpec spec) {
            string[] keywords = null;
            ISplitter splitter = GetSqlRewriter();
            if (splitter != null) {
                if (spec != null && spec.GetTable() != null) {
                    IQueryClause table = spec.GetTable();
                    string catalog = table.GetCatalog();
                    if (StringHelper.IsNullOrEmpty(catalog)) {
                        string catalogProperty = this.GetStringSetting(SettingKey.CatalogPropertyName, null);
                        if (!StringHelper.IsNullOrEmpty(catalogProperty)) {
                            catalog = ResolveConnection(catalogProperty);
                        }
                    }
                    string schema = table.GetSchema();
                    if (StringHelper.IsNullOrEmpty(schema)) {
                        string schemaProperty = this.GetStringSetting(SettingKey.SchemaPropertyName, null);
                        if (!StringHelper.IsNullOrEmpty(schemaProperty)) {
                            schema = ResolveConnection(schemaProperty);
                        }
                    }
                    keywords = splitter.SplitValues(catalog, schema, table.GetName());
                }
            } else {
                SimpleList<string> list = new SimpleList<string>();
                if (IsBulkOperationEnabled("bulkinsert")) {
                    list.Add("BULK_INSERT");
                }
                if (IsBulkOperationEnabled("bulkupdate")) {
                    list.Add("BULK_UPDATE");
                }
                if (IsBulkOperationEnabled("bulkdelete")) {
                    list.Add("BULK_DELETE");
                }
                if (IsBulkOperationEnabled("bulkupsert")) {
                    list.Add("BULK_UPSERT");
                }
                keywords = list.ToArray();
            }
            return keywords;
        }

        /// <summary>
        /// True when any bit of flag is set in the mask. For example, mask 0x5 with flag 0x6 gives
        /// true through the shared 0x4 bit.
        /// </summary>
        public bool HasCapability(uint flag) {
            return (capabilities & flag) != 0u;
        }

        /// <summary>
        /// The configured ReservedWords list replaces the built-in list only when IsOffline is
        /// true; otherwise the built-in list is returned.
        /// </summary>
        internal string GetReservedWords() {
            string words = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
            if (IsOffline()) {
                words = ConfigurationLookup.Instance.GetString(SettingKey.ReservedWords, words);
            }
            return words;
        }

        /// <summary>
        /// The extension column resource is read only when ShowAPICallColumn is set. A result is
        /// cached only when it has entries, so a missing or empty resource is read again on the
        /// next call. Once a value is cached, it is returned even if the option is later turned
        /// off.
        /// </summary>
        internal ColumnSet GetApiCallColumns() {
            if (this.HasOption("ShowAPICallColumn", false)) {
                if (apiCallColumns == null) {
                    ExtensionColumnReader reader = new ExtensionColumnReader(this, null);
                    ExtensionColumnRow row = reader.Find("sys_extensionColumns.rsd");
                    if (row != null) {
                        SimpleList<IEntry> entries = reader.ReadEntries(row);
                        if (entries.Count() > 0) {
                            apiCallColumns = SchemaUtil.BuildColumns(entries, this);
                        }
                    }
                }
            }
            return apiCallColumns;
        }

        /// <summary>
        /// Column set for exactly the given names, with name-column and ordering behaviour chosen
        /// by the caller and no expansion.
        /// </summary>
        internal ColumnSet GetColumnSetWithFlags(string catalog, string schema, string table, bool keepNameColumn, bool keepOrder) {
            ColumnOptions options = new ColumnOptions();
            options.ExpandTables = false;
            options.KeepNameColumn = keepNameColumn;
            options.KeepOrder = keepOrder;
            try {
                return new ColumnSet(this.GetColumnSchemaRows(catalog, schema, table, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Sorting follows SortProcedures from ConfigurationLookup, default true.
        /// </summary>
        internal ProcedureCollection GetProcedureSetInternal(string catalog, string schema, string procedure, bool keepNameColumn) {
            ProcedureOptions options = new ProcedureOptions();
            options.ExpandSchemas = false;
            options.KeepNameColumn = keepNameColumn;
            options.Sort = ConfigurationLookup.Instance.GetBool(SettingKey.SortProcedures, true);
            try {
                return new ProcedureCollection(GetProcedureSchemaRows(catalog, schema, procedure, options));
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
        }

        protected internal virtual TypeMap GetTypeMap() {
            if (typeMap == null) {
                typeMap = ConfigurationLookup.Instance.CreateTypeMap();
            }
            return typeMap;
        }

        /// <summary>
        /// An empty value reads as null, so callers can tell "not set" apart from a real value.
        /// </summary>
        protected internal string GetCatalogSetting() {
            string catalog = ResolveConnection("cachecatalog");
            return StringHelper.IsNullOrEmpty(catalog) ? null : catalog;
        }

        protected internal string GetSchemaSetting() {
            string schema = ResolveConnection("cacheschema");
            return StringHelper.IsNullOrEmpty(schema) ? null : schema;
        }

        /// <summary>
        /// Clears per-session state in this order: pending batch requests, cache connections,
        /// registered events, a query-cache outer layer's refresh, the cache manager, and profile
        /// options. Then the property map is replaced and lazily built objects are nulled, so the
        /// next use rebuilds them from the new properties. Fields such as helper, instances and
        /// logger are not touched here.
        /// </summary>
        internal void ResetConnection() {
            BatchRequest request = this.GetAttributes();
            request.Clear();
            this.CacheSettings.CloseConnections();
            if (eventRegistry != null) {
                eventRegistry.ClearEvents();
            }
            if (metadataChain != null && metadataChain is CachingMetadataQuery) {
                ((CachingMetadataQuery)metadataChain).Refresh();
            }
            if (this.cacheManager != null) {
                this.cacheManager.Close();
            }
            if (profile != null) {
                profile.ResetOptions();
            }
            UserConnectionPageIterator.ResetConnection(this);
            ConnectionProperties = new AliasMap<string, object>();
            isOpen = false;
            database = null;
            metadataChain = null;
            primaryFormatter = null;
            secondaryFormatter = null;
            typeMap = null;
            this.cacheManager = null;
            // Restores the all-bits-set mask until the next Open parses capabilities again.
            capabilities = uint.MaxValue;
        }

        /// <summary>
        /// Checks and stores the location. An http location returns at once without touching the
        /// Location property. The provider's default location is created when missing; if that
        /// fails, the location becomes "" and the folder checks below are skipped.
        /// </summary>
        internal void ValidateLocation() {
            string location = this.GetLocalLocation();
            string scheme = StringHelper.GetScheme(location);
            if (StringHelper.EqualsIgnoreCase("http", scheme)) {
                return;
            }
            bool isDefaultLocation = false;
            string defaultLocation = ProviderDefaults.GetPropertyValue("DefaultLocation");
            defaultLocation = StringHelper.NormalizePath(defaultLocation);
            if (!StringHelper.IsNullOrEmpty(location) && location.Equals(defaultLocation)) {
                isDefaultLocation = true;
            }
            if (isDefaultLocation && !StringHelper.Exists(location)) {
                try {
                    StringHelper.CreateDirectory(defaultLocation);
                } catch (Exception) {
                    location = "";
                }
            }
            // Stores the normalized location back, so later reads see the same path.
            SetSetting("Location", location);
            string schemaLocation = GetSchemaLocation();
            // The schema subfolder is checked instead of the location only when multiple schemas
            // are supported and the schema actually changes the path.
            bool useSchemaFolder = GetBoolSetting(SettingKey.SupportsMultipleSchemas) && schemaLocation != location;
            if (!StringHelper.IsNullOrEmpty(location)) {
                string path = StringHelper.ToLocalPath(useSchemaFolder ? schemaLocation : location);
                if (!StringHelper.Exists(path)) {
                    // A missing default location is created. Any other missing path is an error,
                    // and the message mentions schema subfolders when a subfolder was being
                    // checked.
                    if (isDefaultLocation) {
                        StringHelper.CreateDirectory(path);
                    } else if (useSchemaFolder) {
                        throw ErrorFactory.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. This provider uses multiple schemas so you must ensure a subfolder exists for the specified schema. Location: {0}", new object[] {
                            path
                        });
                    } else {
                        throw ErrorFactory.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] {
                            path
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Runs Open's setup steps in dependency order. Settings nested in other,
        /// applicationsettings and profilesettings load first, so later steps see them. Provider
        /// defaults then fill only keys that are still missing. Capabilities and logging need the
        /// final properties. Database creation errors are only logged here, but the connect step,
        /// on by default through TransportConnectOnOpen, throws. Default catalog and schema are
        /// resolved while isOpen is still false.
        /// </summary>
        private void InitializeConnection() {
            LoadCatalogSettings();
            Settings.SetClientCulture(GetClientCulture());
            Settings.SetCulture(this.GetCulture());
            ValidateLocation();
            LoadRuntimeSettings();
            LoadDefaultProperties();
            this.CacheSettings.ValidateSettings();
            this.LoadProviderCapabilities();
            this.LoadValueModes();
            InitializeLogging();
            this.EnsureDatabase();
            if (this.HasOption("TransportConnectOnOpen", true)) {
                ConnectTransport();
            }
            ResolveDefaultCatalogAndSchema();
            this.ApplyCustomFunctions();
            LoadProfile();
            isOpen = true;
        }

        /// <summary>
        /// Stores a property under its normalized, whitespace-free key. A null value stores
        /// nothing, but the options are still reset. A value for the property named by
        /// CatalogPropertyName or SchemaPropertyName is also stored under "catalog" or "schema".
        /// </summary>
        public void SetSetting(string name, object value) {
            string key = StringHelper.NormalizeKey(name);
            key = whitespace.Replace(key, string.Empty);
            if (ConnectionProperties == null) {
                ConnectionProperties = new AliasMap<string, object>();
            }
            if (value != null) {
                string catalogProperty = this.GetStringSetting(SettingKey.CatalogPropertyName);
                string schemaProperty = this.GetStringSetting(SettingKey.SchemaPropertyName);
                if (!StringHelper.IsNullOrEmpty(catalogProperty) && StringHelper.EqualsIgnoreCase(key, catalogProperty)) {
                    ConnectionProperties.Set("catalog", value);
                } else if (!StringHelper.IsNullOrEmpty(schemaProperty) && StringHelper.EqualsIgnoreCase(key, schemaProperty)) {
                    ConnectionProperties.Set("schema", value);
                }
                // These four names are matched exactly as given. Setting "uid" to "u1" stores it
                // as both "user" and "uid", while "UID" takes the general branch. Empty user or
                // password values are ignored entirely.
                if (name.Equals("uid") || name.Equals("user")) {
                    if (!"".Equals(value)) {
                        ConnectionProperties.Set("user", value);
                        ConnectionProperties.Set(name, value);
                    }
                } else if (name.Equals("pwd") || name.Equals("password")) {
                    if (!"".Equals(value)) {
                        ConnectionProperties.Set("password", value);
                        ConnectionProperties.Set(name, value);
                    }
                } else {
                    ConnectionProperties.Set(key, value);
                }
            }
            // Every call marks the option snapshot stale, so the next LoadOptions sees the change.
            Options.ResetOptions();
        }

        /// <summary>
        /// Fills a missing catalog or schema property with the first value from GetCatalogs or
        /// GetSchemas. This happens only for providers that do not list catalogs or schemas
        /// themselves, so those lists come from the connection's own names. With ReturnCatalog
        /// false the catalog list is empty and no catalog is set.
        /// </summary>
        private void ResolveDefaultCatalogAndSchema() {
            if (ResolveConnection("catalog") == null) {
                if (!this.GetBoolSetting(SettingKey.SupportsCatalogs, false)) {
                    CatalogInfo[] catalogs = GetCatalogs();
                    if (catalogs != null && catalogs.Length > 0) {
                        SetSetting("catalog", catalogs[0].GetName());
                    }
                }
            }
            if (ResolveConnection("schema") == null) {
                if (!this.GetBoolSetting(SettingKey.SupportsSchemas, false)) {
                    CatalogItem[] schemas = GetSchemas(GetConnectionName());
                    if (schemas != null && schemas.Length > 0) {
                        SetSetting("schema", schemas[0].GetSchema());
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the logger from the current properties. Every error is swallowed, so logging
        /// problems never stop Open.
        /// </summary>
        private void InitializeLogging() {
            try {
                logger = null;
                string logFile = this.GetLogFile();
                int verbosity = GetVerbosity();
                // With a sink and no log file, a target named from the unique id is used, so sink
                // output still has a writer.
                if (StringHelper.IsNullOrEmpty(logFile) && logSink != null) {
                    logFile = "SINKEVENT://" + this.GetUniqueId();
                }
                if (logFile != null && logFile.Length > 0) {
                    if (logSink != null) {
                        SetSetting("logfile", logFile);
                        // With a sink, the stored verbosity is raised to at least 3: 1 becomes 3
                        // and 5 stays 5. 3 is also the fallback for a missing value.
                        int level = StringHelper.ToInt(ResolveConnection("Verbosity"), 3);
                        if (level < 3) {
                            level = 3;
                        }
                        SetSetting("verbosity", StringHelper.IntToString(level));
                    }
                    LogFileWriter writer = LogFileWriter.Open(logFile, verbosity, GetMaxLogFileSize(), GetMaxLogFileCount());
                    if (logSink != null) {
                        writer.SetSink(logSink);
                    }
                    string prefix = ResolveConnection("LogPrefix");
                    if (!StringHelper.IsNullOrEmpty(prefix)) {
                        writer.SetPrefix(prefix);
                    }
                    string path = writer.GetPath();
                    logger = new FileLogger(path, verbosity);
                }
                // Writes the chosen target back when it differs from the stored Logfile property.
                if (!logFile.Equals(ResolveConnection("Logfile"))) {
                    SetSetting("Logfile", logFile);
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Relative log file paths resolve against the location, or against the process's current
        /// directory when no location is set.
        /// </summary>
        private string GetBaseDirectory() {
            string location = this.GetLocalLocation();
            if (!StringHelper.IsNullOrEmpty(location)) {
                return location;
            }
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Without ClientCulture, the name "Current" is passed to the parser.
        /// </summary>
        private CultureInfo GetClientCulture() {
            string cultureName = ResolveConnection("ClientCulture");
            if (StringHelper.IsNullOrEmpty(cultureName)) {
                cultureName = "Current";
            }
            return ValueFormatter.ParseClientCulture(cultureName);
        }

        /// <summary>
        /// Without a culture property, the DefaultCulture setting is used.
        /// </summary>
        private CultureInfo GetCulture() {
            string cultureName = ResolveConnection("culture");
            if (StringHelper.IsNullOrEmpty(cultureName)) {
                cultureName = this.GetStringSetting(SettingKey.DefaultCulture);
            }
            return ValueFormatter.ParseCulture(cultureName);
        }

        private string GetMaxLogFileSize() {
            return ResolveConnection("maxlogfilesize");
        }

        /// <summary>
        /// -1 is passed as the fallback when maxlogfilecount cannot be read.
        /// </summary>
        private int GetMaxLogFileCount() {
            return GetIntSetting("maxlogfilecount", -1);
        }

        /// <summary>
        /// Loads a file of key=value lines named by the runtimesettings property. Leading and
        /// trailing whitespace is trimmed and every line break becomes ";", so "a=1\r\nb=2\n"
        /// becomes "a=1;b=2" and parses as two pairs. A named file that does not exist is an error;
        /// an empty name skips the step.
        /// </summary>
        private void LoadRuntimeSettings() {
            string path = (string)ConnectionProperties.Get("runtimesettings");
            if (path == null || path.Length == 0) {
                return;
            }
            // ConfigFile is used only to check that the file exists; the content is read
            // separately.
            ConfigFile file = new ConfigFile(path);
            if (!file.Exists()) {
                throw ErrorFactory.Create("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] {
                    path
                });
            }
            string content = StringHelper.ReadFile(path);
            int start = 0;
            while (start < content.Length && char.IsWhiteSpace(content[start])) {
                start++;
            }
            int end = content.Length - 1;
            while (end > start && char.IsWhiteSpace(content[end])) {
                end--;
            }
            content = TextUtil.Substring(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
            ConnectionParams parameters = ConnectionHelper.ParseConnectionString(content);
            IValueHolder keys = parameters.GetKeys();
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                SetSetting(key, (string)parameters.Get(key));
            }
        }

        /// <summary>
        /// Adds provider-declared properties that are still missing, each with its declared default
        /// or "". Values are stored directly, not through SetSetting, so no aliasing applies and
        /// existing values are never overwritten.
        /// </summary>
        private void LoadDefaultProperties() {
            if (!GetTypeMap().IsEnabled()) {
                return;
            }
            SimpleList<IEntry> entries = this.ReadConnectMetadata();
            ItemEnumerator<IEntry> enumerator = entries.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    IEntry entry = enumerator.Current;
                    string name = entry.GetAttribute("info:name");
                    if (name != null) {
                        // Names are lower-cased and stripped of whitespace, so "Cache Location"
                        // becomes "cachelocation", matching keys stored by SetSetting.
                        name = StringHelper.RegexReplace(name.ToLower(), "\\s+", "");
                        if (!ConnectionProperties.ContainsKey(name)) {
                            string defaultValue = entry.GetAttribute("info:default");
                            ConnectionProperties.Set(name, defaultValue == null ? "" : defaultValue);
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            Options.ResetOptions();
        }

        /// <summary>
        /// Reads the sys_connect entries. A ConnectionException gives an empty list instead of an
        /// error, and SUMMARY entries are left out.
        /// </summary>
        internal SimpleList<IEntry> ReadConnectMetadata() {
            SimpleList<IEntry> records;
            try {
                RealDbWrapper wrapper = new RealDbWrapper(this, null);
                records = wrapper.ReadRecords("sys_connect.rsd", true);
            } catch (ConnectionException) {
                records = null;
            }
            SimpleList<IEntry> result = new SimpleList<IEntry>();
            if (records != null) {
                ItemEnumerator<IEntry> enumerator = records.GetItemEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        IEntry entry = enumerator.Current;
                        string type = entry.GetAttribute("info:type");
                        if (!StringHelper.EqualsIgnoreCase("SUMMARY", type)) {
                            result.Add(entry);
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The connect step: creates the database if needed and calls Rollback on it, logging the
        /// elapsed milliseconds at level 4 on success. Errors are logged at level 0, both as text
        /// and as the innermost exception, then rethrown as ConnectionException.
        /// </summary>
        private void ConnectTransport() {
            TextBuilder message = new TextBuilder();
            message.Append("Executed connect: ");
            long start = Clock.Now();
            try {
                if (database == null) {
                    database = this.CreateDatabase();
                }
                database.Rollback();
            } catch (Exception ex) {
                message.Append(" Error: " + StringHelper.DescribeException(ex));
                LogErrorText(message.ToString(), 0);
                LogErrorException(ex, 0);
                if (ex is ConnectionException) {
                    throw;
                }
                throw new ConnectionException("", CryptoException.GetMessage(ex), ex);
            }
            long end = Clock.Now();
            message.Append(string.Concat("Success: (", end - start, " ms)"));
            LogErrorText(message.ToString(), 4);
        }

        /// <summary>
        /// The disconnect counterpart: calls Savepoint on the current database. Errors are logged
        /// and swallowed, so Close can still reset the connection.
        /// </summary>
        private void DisconnectTransport() {
            TextBuilder message = new TextBuilder();
            message.Append("Executed sys_disconnect: ");
            long start = Clock.Now();
            try {
                ITransaction current = this.BeginTransaction();
                current.Savepoint();
            } catch (Exception ex) {
                message.Append(" Error: " + StringHelper.DescribeException(ex));
                LogErrorText(message.ToString(), 0);
                LogErrorException(ex, 0);
                return;
            }
            long end = Clock.Now();
            message.Append(string.Concat("Success: (", end - start, " ms)"));
            LogErrorText(message.ToString(), 4);
        }

        private void ApplyCustomFunctions() {
            functionRegistry.SetAllowCustomFunctions(this.HasOption("allowcustomfunctions", false));
        }

        /// <summary>
        /// Creation errors are only logged. database stays null, so a later BeginTransaction tries
        /// again and throws.
        /// </summary>
        private void EnsureDatabase() {
            if (database == null) {
                try {
                    database = this.CreateDatabase();
                } catch (Exception ex) {
                    LogErrorText(StringHelper.DescribeException(ex), 1);
                }
            }
        }

        /// <summary>
        /// Tries three sources in order and stops at the first that yields a helper. First comes
        /// the settings store's helper type. Next is the ConnectionHelperType setting, either a
        /// helper instance or one recognized name that selects DefaultHelper. Last is
        /// ColumnCheck.CreateDefault.
        /// </summary>
        private void InitializeHelper() {
            if (helper == null) {
                try {
                    Type type = GetSettingsStore().GetHelperType();
                    if (type != null) {
                        helper = (IConnectionHelper)Activator.CreateInstance(type);
                    }
                } catch (Exception ex) {
                    LogErrorText(StringHelper.DescribeException(ex), 1);
                }
            }
            if (helper == null) {
                object value = GetSettingValue(SettingKey.ConnectionHelperType);
                if (value is IConnectionHelper) {
                    helper = (IConnectionHelper)value;
                } else if (value is string) {
                    if (StringHelper.EqualsIgnoreCase("MySQL", (string)value)) {
                        helper = new DefaultHelper();
                    }
                }
            }
            if (helper == null) {
                helper = ColumnCheck.CreateDefault();
            }
        }

        /// <summary>
        /// Creates five optional provider objects from configured types. Each has its own try, so a
        /// failure only logs and leaves that slot null.
        /// </summary>
        private void InitializeProviderInstances() {
            instances = new ConnectionBase.ProviderInstances();
            try {
                Type type = (Type)GetSettingValue(SettingKey.FieldMetadataType);
                instances.TypeProvider = type == null ? null : (IFieldMetadata)Activator.CreateInstance(type);
            } catch (Exception ex) {
                LogErrorText(StringHelper.DescribeException(ex), 1);
            }
            // Until this slot is filled, GetSettingValue reads ConfigurationLookup. Once a scope
            // is stored, the lookups below, and InitializeHelper's, go through the scope.
            try {
                Type type = (Type)GetSettingValue(SettingKey.SessionScopeType);
                ISessionScope scope = type == null ? null : (ISessionScope)Activator.CreateInstance(type);
                if (scope != null) {
                    // The scope is given this connection as its context before BeginScope runs.
                    AttachContext(scope);
                    scope.BeginScope();
                }
                instances.ValueConverterSet = scope;
            } catch (Exception ex) {
                LogErrorText(StringHelper.DescribeException(ex), 1);
            }
            try {
                // Here a non-Type value throws on the cast and is logged. The two blocks below
                // silently skip non-Type values instead.
                Type type = (Type)GetSettingValue(SettingKey.QueryProviderType);
                IQueryProvider provider = type == null ? null : (IQueryProvider)Activator.CreateInstance(type);
                AttachContext(provider);
                instances.SchemaMapping = provider;
            } catch (Exception ex) {
                LogErrorText(StringHelper.DescribeException(ex), 1);
            }
            try {
                object value = GetSettingValue(SettingKey.ColumnSourceType);
                if (value is Type) {
                    Type type = (Type)value;
                    IColumnSource source = type == null ? null : (IColumnSource)Activator.CreateInstance(type);
                    AttachContext(source);
                    instances.ValueConverter = source;
                }
            } catch (Exception ex) {
                LogErrorText(StringHelper.DescribeException(ex), 1);
            }
            try {
                object value = GetSettingValue(SettingKey.SplitterType);
                if (value is Type) {
                    Type type = (Type)value;
                    ISplitter splitter = type == null ? null : (ISplitter)Activator.CreateInstance(type);
                    AttachContext(splitter);
                    instances.SqlRewriter = splitter;
                }
            } catch (Exception ex) {
                LogErrorText(StringHelper.DescribeException(ex), 1);
            }
        }

        /// <summary>
        /// Only properties present at Open override the field defaults.
        /// </summary>
        private void LoadValueModes() {
            if (ConnectionProperties.ContainsKey("emptyvaluemode")) {
                EmptyValueMode = ValueMode.ParseEmpty((string)ConnectionProperties.Get("emptyvaluemode"));
            }
            if (ConnectionProperties.ContainsKey("nullvaluemode")) {
                NullValueMode = ValueMode.ParseNull((string)ConnectionProperties.Get("nullvaluemode"));
            }
        }

        /// <summary>
        /// Loads a profile only once per connection. It comes from a profile property ending in
        /// ".APIP", compared case-insensitively, or else from a Location ending that way.
        /// </summary>
        private void LoadProfile() {
            if (profile == null) {
                string profilePath = ResolveConnection("profile");
                if (StringHelper.EndsWith(profilePath, ".APIP", true)) {
                    profile = new ProfileSettings(profilePath);
                } else {
                    string location = this.GetLocalLocation();
                    if (StringHelper.EndsWith(location, ".APIP", true)) {
                        profile = new ProfileSettings(location);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from ProviderCapabilityFlags.Default and applies a comma-separated list: a name
        /// sets its flag and "-name" clears it, so "a,-b" sets a's bit and clears b's. Each flag
        /// comes from ParseCapability with 0 as the default, and a zero flag leaves the mask
        /// unchanged.
        /// </summary>
        private void LoadProviderCapabilities() {
            string text = ResolveConnection("ProviderCapabilities");
            uint flags = ProviderCapabilityFlags.Default;
            if (!StringHelper.IsNullOrEmpty(text)) {
                CapabilityParser parser = new CapabilityParser(text);
                parser.SetSeparator(',');
                parser.SetTrim(true);
                CapabilityToken token;
                while ((token = parser.Next()) != null) {
                    string name = StringHelper.NormalizeKey(token.Value);
                    bool enable = true;
                    if (name.IndexOf('-') == 0) {
                        // A leading "-" marks removal: "-b" becomes the name "b" with enable set
                        // to false.
                        enable = false;
                        name = TextUtil.SubstringFrom(name, 1);
                    }
                    uint flag = ConnectionHelper.ParseCapability(name, 0u);
                    if (enable) {
                        flags |= flag;
                    } else {
                        flags &= ~flag;
                    }
                }
            }
            capabilities = flags;
            string logFile = this.GetLogFile();
            // Unless the no-write flag is set, a configured log file must pass CheckAccess with
            // the result 2; any other result fails Open.
            if ((capabilities & ProviderCapabilityFlags.ProviderFlagNoWrite) == 0u && !StringHelper.IsNullOrEmpty(logFile)) {
                int access = LogFileWriter.CheckAccess(logFile);
                if (access != 2) {
                    throw ErrorFactory.Create("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", new object[] {
                        "Write to logfile"
                    });
                }
            }
        }

        /// <summary>
        /// With VisibleProperties set, a key is included when its lower-cased form occurs anywhere
        /// in that setting's text, a plain substring search. Otherwise every key except the default
        /// hidden ones is included.
        /// </summary>
        private bool IsIncludedProperty(string name) {
            bool included = false;
            string visibleProperties = this.GetStringSetting(SettingKey.VisibleProperties);
            if (!StringHelper.IsNullOrEmpty(visibleProperties)) {
                if (visibleProperties.IndexOf(name.ToLower()) != -1) {
                    included = true;
                }
            } else {
                if (!IsExcludedByDefault(name)) {
                    included = true;
                }
            }
            return included;
        }

        /// <summary>
        /// Combines the columns of all tables into one set. A column name that appears in two
        /// tables throws.
        /// </summary>
        private ColumnSet MergeColumnSets(AliasMap<string, ColumnSet> map) {
            ColumnSet merged = new ColumnSet();
            IValueHolder keys = map.GetKeys();
            while (keys.MoveNext()) {
                string key = keys.GetCurrent().ToString();
                ColumnSet columns = map.Get(key);
                for (int i = 0; i < columns.Count(); i++) {
                    ColumnDefinition column = columns.GetAt(i);
                    if (merged.Contains(column.GetName(), column.GetBaseName())) {
                        throw new CryptoException(ErrorFactory.Format("The column name [{0}] already exists.", new object[] {
                            column.GetName()
                        }));
                    }
                    merged.Add(column);
                }
            }
            return merged;
        }

        /// <summary>
        /// Resolves a subquery's select list to columns. A NameAdapter node replaces the whole
        /// result with one table's set, or with all tables merged when the default table is not in
        /// the map. Other nodes add single matching columns, from the statement's own table or from
        /// the named table after alias resolution. Columns that are not found are skipped.
        /// </summary>
        private ColumnSet ResolveSelectColumns(ColumnSpec spec, AliasMap<string, ColumnSet> map) {
            ColumnSet result = new ColumnSet();
            IReferenceList<INode> columns = spec.GetColumns();
            IReferenceEnumerator<INode> enumerator = columns.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    INode node = enumerator.Current;
                    if (node is NameAdapter) {
                        IQueryClause table = node.GetTable();
                        if (table == null) {
                            string defaultTable = spec.GetDefaultTableName();
                            if (!map.ContainsKey(defaultTable.ToLower())) {
                                result = MergeColumnSets(map);
                            } else {
                                result = map.Get(defaultTable.ToLower());
                            }
                        } else if (map.ContainsKey(table.GetName().ToLower())) {
                            result = map.Get(table.GetName().ToLower());
                        }
                    } else {
                        IQueryClause table = node.GetTable();
                        if (table == null) {
                            IQueryClause source = spec.GetTable();
                            if (source != null && map.ContainsKey(source.GetName().ToLower())) {
                                ColumnSet sourceColumns = map.Get(source.GetName().ToLower());
                                if (sourceColumns.Contains(node.GetName(), node.GetAlias())) {
                                    result.Add(sourceColumns.Find(node.GetName(), node.GetAlias()));
                                }
                            }
                        } else {
                            string tableName = spec.ResolveTableName(table.GetName());
                            if (map.ContainsKey(tableName.ToLower())) {
                                ColumnSet sourceColumns = map.Get(tableName.ToLower());
                                if (sourceColumns.Contains(spec.ResolveColumn(table.GetName(), node.GetName()).GetName(), node.GetAlias())) {
                                    result.Add(sourceColumns.Find(spec.ResolveColumn(table.GetName(), node.GetName()).GetName(), node.GetAlias()));
                                }
                            }
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the map depth-first: both sides of a join, then subqueries registered under their
        /// lower-cased alias, then condition clauses, the table list and the main table.
        /// </summary>
        private void CollectTableColumns(ColumnSpec spec, AliasMap<string, ColumnSet> map) {
            if (spec is IReferenceJoin) {
                IReferenceJoin join = (IReferenceJoin)spec;
                CollectTableColumns((ColumnSpec)join.GetLeft(), map);
                CollectTableColumns((ColumnSpec)join.GetRight(), map);
            }
            if (spec.GetSubqueries() != null) {
                IReferenceEnumerator<IQueryClause> subqueries = spec.GetSubqueries().GetEnumerator();
                try {
                    while (subqueries.MoveNext()) {
                        IQueryClause clause = subqueries.Current;
                        if (clause.GetSubquery() != null) {
                            CollectTableColumns((ColumnSpec)clause.GetSubquery(), map);
                            // Each subquery's columns are resolved after its own tables are
                            // collected, because ResolveSelectColumns reads them from the map.
                            map.Set(clause.GetAlias().ToLower(), ResolveSelectColumns((ColumnSpec)clause.GetSubquery(), map));
                        }
                    }
                } finally {
                    if (subqueries != null) {
                        ((IDisposable)subqueries).Dispose();
                    }
                }
            }
            bool flatten = false;
            IReferenceList<IReferenceCondition> conditions = null;
            IReferenceList<IQueryClause> tables = null;
            if (spec is ColumnDef) {
                conditions = ((ColumnDef)spec).GetConditions();
                if (spec is IReferenceGroup) {
                    tables = ((IReferenceGroup)spec).GetTables();
                }
            }
            // Columns are flattened when the statement lists more than one table or has any
            // condition; a plain single-table statement keeps full column metadata.
            if ((tables != null && tables.Count() > 1) || (conditions != null && conditions.Count() > 0)) {
                flatten = true;
            }
            if (conditions != null) {
                IReferenceEnumerator<IReferenceCondition> conditionEnumerator = conditions.GetEnumerator();
                try {
                    while (conditionEnumerator.MoveNext()) {
                        IReferenceCondition condition = conditionEnumerator.Current;
                        if (condition.GetClause() != null) {
                            CollectClauseColumns(condition.GetClause(), map, flatten);
                        }
                    }
                } finally {
                    if (conditionEnumerator != null) {
                        ((IDisposable)conditionEnumerator).Dispose();
                    }
                }
            }
            if (tables != null) {
                IReferenceEnumerator<IQueryClause> tableEnumerator = tables.GetEnumerator();
                try {
                    while (tableEnumerator.MoveNext()) {
                        IQueryClause clause = tableEnumerator.Current;
                        CollectClauseColumns(clause, map, flatten);
                    }
                } finally {
                    if (tableEnumerator != null) {
                        ((IDisposable)tableEnumerator).Dispose();
                    }
                }
            }
            if (spec.GetTable() != null) {
                CollectClauseColumns(spec.GetTable(), map, flatten);
            }
        }

        /// <summary>
        /// A subquery is registered under its alias. A clause with an inner clause recurses into
        /// that clause only. Otherwise a joined clause recurses, and a named table that is not a
        /// function is loaded once per alias.
        /// </summary>
        private void CollectClauseColumns(IQueryClause clause, AliasMap<string, ColumnSet> map, bool flatten) {
            if (clause.GetSubquery() != null) {
                CollectTableColumns((ColumnSpec)clause.GetSubquery(), map);
                map.Set(clause.GetAlias().ToLower(), ResolveSelectColumns((ColumnSpec)clause.GetSubquery(), map));
            }
            if (clause.GetInner() != null) {
                IQueryClause inner = clause.GetInner();
                if (inner != null) {
                    CollectClauseColumns(inner, map, flatten);
                }
            } else {
                if (clause.GetJoin() != null) {
                    IQueryClause joined = clause.GetJoin().GetClause();
                    if (joined != null) {
                        CollectClauseColumns(joined, map, flatten);
                    }
                }
                if (clause.GetFunction() == null && !StringHelper.IsNullOrEmpty(clause.GetName())) {
                    string alias = clause.GetAlias().ToLower();
                    if (!map.ContainsKey(alias)) {
                        // Columns are loaded expanded and in order, with pseudo columns from the
                        // PseudoColumns property appended. API-call columns are included when
                        // ShowAPICallColumn is set.
                        string pseudoColumns = ResolveConnection("PseudoColumns");
                        ColumnOptions options = new ColumnOptions();
                        options.ExpandTables = true;
                        options.KeepNameColumn = false;
                        options.KeepOrder = true;
                        if (this.HasOption("ShowAPICallColumn", false)) {
                            options.IncludeApiColumns = true;
                        }
                        ColumnSet columns = new ColumnSet(this.GetColumnSchemaRows(clause.GetCatalog(), clause.GetSchema(), clause.GetName(), options)).WithPseudoColumns(clause.GetName(), false, pseudoColumns);
                        if (flatten) {
                            columns = ToPlainColumns(columns);
                        }
                        map.Set(alias, columns);
                    }
                }
            }
        }

        /// <summary>
        /// Gives objects that hold a context a reference to this connection; other objects are left
        /// alone.
        /// </summary>
        private void AttachContext(object value) {
            if (value is IContextHolder) {
                IContextHolder holder = (IContextHolder)value;
                holder.SetContextHolder(this);
            }
        }

        internal MetadataRecord[] GetTableSchemaRows(string catalog, string schema, string table, MetadataOptions options) {
            return GetTableSchemaRowsFiltered(catalog, schema, table, options, (string[])null);
        }

        /// <summary>
        /// Table rows through the metadata chain, in one of two modes. When StaticMetadataKinds
        /// lists Tables, everything is fetched once and each non-empty name pattern becomes a local
        /// filter. Otherwise only names whose parsed kind is 1 are passed down, and the table name
        /// only when FilterByTableName is set. Patterns that are not passed down are applied
        /// afterwards as filters.
        /// </summary>
        internal MetadataRecord[] GetTableSchemaRowsFiltered(string catalog, string schema, string table, MetadataOptions options, string[] columns) {
            ITransaction chain = GetMetadataChain();
            ReferenceName catalogRef = ReferenceName.Parse(catalog, "CatalogName");
            ReferenceName schemaRef = ReferenceName.Parse(schema, "SchemaName");
            ReferenceName tableRef = ReferenceName.Parse(table, "TableName");
            MetadataRecordSet records = new MetadataRecordSet();
            SimpleList<ReferenceName> filters = new SimpleList<ReferenceName>();
            if (IndexOfIgnoreCase((string[])this.GetSetting(SettingKey.StaticMetadataKinds), "Tables") > -1) {
                records.AddRange(chain.GetIndexList(null, null, null));
                if (catalogRef.Kind != 0) {
                    filters.Add(catalogRef);
                }
                if (schemaRef.Kind != 0) {
                    filters.Add(schemaRef);
                }
                if (tableRef.Kind != 0) {
                    filters.Add(tableRef);
                }
            } else {
                string catalogName = catalogRef.Kind == 1 ? catalog : null;
                string schemaName = schemaRef.Kind == 1 ? schema : null;
                string tableName = null;
                if (ConfigurationLookup.Instance.GetBool(SettingKey.FilterByTableName, false)) {
                    tableName = tableRef.Kind == 1 ? table : null;
                }
                // With expansion, the chain is queried once per catalog/schema pair. A layer that
                // builds queries also receives the column list.
                if (options.ExpandSchemas) {
                    SimpleList<CatalogItem> pairs = GetCatalogSchemaPairs(catalogName, schemaName);
                    ItemEnumerator<CatalogItem> enumerator = pairs.GetItemEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            CatalogItem item = enumerator.Current;
                            if (chain is IQueryBuilder) {
                                records.AddRange(((IQueryBuilder)chain).BuildQuery(item.GetCatalog(), item.GetSchema(), tableName, columns));
                            } else {
                                records.AddRange(chain.GetIndexList(item.GetCatalog(), item.GetSchema(), tableName));
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                } else {
                    if (chain is IQueryBuilder) {
                        records.AddRange(((IQueryBuilder)chain).BuildQuery(catalogName, schemaName, tableName, columns));
                    } else {
                        records.AddRange(chain.GetIndexList(catalogName, schemaName, tableName));
                    }
                }
                if (IsFilterable(catalogRef)) {
                    filters.Add(catalogRef);
                }
                if (IsFilterable(schemaRef)) {
                    filters.Add(schemaRef);
                }
                // When the table name was not passed down, the table pattern is always added as a
                // filter, whatever its kind.
                if (tableName == null) {
                    filters.Add(tableRef);
                }
            }
            // The name column is dropped by adding a filter of the fixed kind 1001.
            if (!options.KeepNameColumn) {
                filters.Add(new ReferenceName(1001, null, "TableName"));
            }
            records.ApplyFilters(filters);
            if (options.Sort) {
                records.Sort();
            }
            return records.ToArray();
        }

        /// <summary>
        /// Same flow as GetTableSchemaRowsFiltered, but with GetKeyList, the Views entry and no
        /// column restriction.
        /// </summary>
        internal MetadataRecord[] GetViewSchemaRows(string catalog, string schema, string table, MetadataOptions options) {
            ITransaction chain = GetMetadataChain();
            ReferenceName catalogRef = ReferenceName.Parse(catalog, "CatalogName");
            ReferenceName schemaRef = ReferenceName.Parse(schema, "SchemaName");
            ReferenceName tableRef = ReferenceName.Parse(table, "TableName");
            MetadataRecordSet records = new MetadataRecordSet();
            SimpleList<ReferenceName> filters = new SimpleList<ReferenceName>();
            if (IndexOfIgnoreCase((string[])this.GetSetting(SettingKey.StaticMetadataKinds), "Views") > -1) {
                records.AddRange(chain.GetKeyList(null, null, null));
                if (catalogRef.Kind != 0) {
                    filters.Add(catalogRef);
                }
                if (schemaRef.Kind != 0) {
                    filters.Add(schemaRef);
                }
                if (tableRef.Kind != 0) {
                    filters.Add(tableRef);
                }
            } else {
                string catalogName = catalogRef.Kind == 1 ? catalog : null;
                string schemaName = schemaRef.Kind == 1 ? schema : null;
                string tableName = null;
                if (ConfigurationLookup.Instance.GetBool(SettingKey.FilterByTableName, false)) {
                    tableName = tableRef.Kind == 1 ? table : null;
                }
                if (options.ExpandSchemas) {
                    SimpleList<CatalogItem> pairs = GetCatalogSchemaPairs(catalogName, schemaName);
                    ItemEnumerator<CatalogItem> enumerator = pairs.GetItemEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            CatalogItem item = enumerator.Current;
                            records.AddRange(chain.GetKeyList(item.GetCatalog(), item.GetSchema(), tableName));
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                } else {
                    records.AddRange(chain.GetKeyList(catalogName, schemaName, tableName));
                }
                if (IsFilterable(catalogRef)) {
                    filters.Add(catalogRef);
                }
                if (IsFilterable(schemaRef)) {
                    filters.Add(schemaRef);
                }
                if (tableName == null) {
                    filters.Add(tableRef);
                }
            }
            if (!options.KeepNameColumn) {
                filters.Add(new ReferenceName(1001, null, "TableName"));
            }
            records.ApplyFilters(filters);
            if (options.Sort) {
                records.Sort();
            }
            return records.ToArray();
        }

        /// <summary>
        /// Column rows. Names starting with "sys_" that are known system tables are answered by
        /// SystemTableMetadata, with the names as given and no name filters. Other names follow the
        /// same static/dynamic split as tables, except that a table name of kind 1 is always passed
        /// down.
        /// </summary>
        internal ColumnDefinition[] GetColumnSchemaRows(string catalog, string schema, string table, ColumnOptions options) {
            ITransaction chain;
            if (StringHelper.StartsWith(table, "sys_", true) && SchemaUtil.IsSystemTable(table)) {
                chain = new SystemTableMetadata(this);
            } else {
                chain = GetMetadataChain();
            }
            ReferenceName catalogRef = ReferenceName.Parse(catalog, "CatalogName");
            ReferenceName schemaRef = ReferenceName.Parse(schema, "SchemaName");
            ReferenceName tableRef = ReferenceName.Parse(table, "TableName");
            ColumnSet columns = new ColumnSet();
            SimpleList<ReferenceName> filters = new SimpleList<ReferenceName>();
            if (chain is SystemTableMetadata) {
                columns.AddRange(chain.GetColumnList(catalog, schema, table));
            } else if (IndexOfIgnoreCase((string[])this.GetSetting(SettingKey.StaticMetadataKinds), "Columns") > -1) {
                columns.AddRange(chain.GetColumnList(null, null, null));
                if (catalogRef.Kind != 0) {
                    filters.Add(catalogRef);
                }
                if (schemaRef.Kind != 0) {
                    filters.Add(schemaRef);
                }
                if (tableRef.Kind != 0) {
                    filters.Add(tableRef);
                }
            } else {
                string catalogName = catalogRef.Kind == 1 ? catalog : null;
                string schemaName = schemaRef.Kind == 1 ? schema : null;
                string tableName = tableRef.Kind == 1 ? table : null;
                // Without a single table name, and with both ExpandTables and the ExpandSchemas
                // setting on, all tables and then all views are listed, and their columns are
                // gathered one object at a time.
                if (tableName == null && options.ExpandTables && this.GetBoolSetting(SettingKey.ExpandSchemas, true)) {
                    MetadataOptions tableOptions = new MetadataOptions();
                    tableOptions.ExpandSchemas = this.GetBoolSetting(SettingKey.ExpandSchemas, true);
                    tableOptions.KeepNameColumn = options.KeepNameColumn;
                    tableOptions.Sort = false;
                    MetadataRecord[] tables = GetTableSchemaRows(catalogName, schemaName, tableName, tableOptions);
                    MetadataRecord[] views = this.GetViewSchemaRows(catalogName, schemaName, tableName, tableOptions);
                    int tableCount = tables == null ? 0 : tables.Length;
                    int viewCount = views == null ? 0 : views.Length;
                    int total = tableCount + viewCount;
                    // i walks the tables first, then the views: with 2 tables and 3 views, i = 3
                    // reads views[1].
                    for (int i = 0; i < total; i++) {
                        MetadataRecord record = i < tableCount ? tables[i] : views[i - tableCount];
                        columns.AddRange(chain.GetColumnList(record.GetCatalog(), record.GetSchema(), record.GetName()));
                    }
                } else {
                    columns.AddRange(chain.GetColumnList(catalogName, schemaName, tableName));
                }
                if (IsFilterable(catalogRef)) {
                    filters.Add(catalogRef);
                }
                if (IsFilterable(schemaRef)) {
                    filters.Add(schemaRef);
                }
                if (IsFilterable(tableRef)) {
                    filters.Add(tableRef);
                }
            }
            // Filters of the fixed kinds 1001 and 1002 drop the name column and the column order.
            if (!options.KeepNameColumn) {
                filters.Add(new ReferenceName(1001, null, "TableName"));
            }
            if (!options.KeepOrder) {
                filters.Add(new ReferenceName(1002, null, "TableName"));
            }
            columns.ApplyFilters(filters);
            // API-call columns are appended after filtering, with ordinals continuing from the
            // last column. If the last ordinal is 7, the added columns get 8, 9 and so on. They
            // take the catalog, schema and table of that last column. Nothing is appended when the
            // result is empty, since there is no last column to copy from.
            if (options.IncludeApiColumns && columns.Count() > 0) {
                ColumnSet apiColumns = GetApiCallColumns();
                if (apiColumns != null) {
                    ColumnDefinition last = columns.GetAt(columns.Count() - 1);
                    int ordinal = last.GetOrdinal() + 1;
                    for (int i = 0; i < apiColumns.Count(); i++) {
                        ColumnDefinition apiColumn = apiColumns.GetAt(i);
                        // An extension column with no table is added to every result. One with a
                        // table is matched by comparing the requested table to the extension
                        // column's table.
                        if (StringHelper.IsNullOrEmpty(apiColumn.GetTable()) || (!StringHelper.IsNullOrEmpty(table) && StringHelper.EqualsIgnoreCase(table, apiColumn.GetTable()))) {
                            columns.Add(ColumnDefinition.Copy(apiColumn, ordinal++, last.GetCatalog(), last.GetSchema(), last.GetTable(), last.GetBaseTable(), apiColumn.GetName(), apiColumn.GetBaseName(), apiColumn.GetDataType(), apiColumn.GetColumnSize(), apiColumn.GetPrecision(), apiColumn.GetScale(), apiColumn.GetDescription(), apiColumn.IsAutoIncrement(), apiColumn.IsReadOnly(), apiColumn.IsUnique(), apiColumn.IsNullable(), apiColumn.IsHidden(), apiColumn.IsKey(), apiColumn.IsGenerated(), apiColumn.GetExtra(), apiColumn.GetReference()));
                        }
                    }
                }
            }
            // A named table with no columns left after filtering is an error, not an empty result.
            if (table != null && columns.Count() <= 0) {
                throw ErrorFactory.Create("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] {
                    table == null ? "<NULL>" : table
                });
            }
            return columns.ToArray();
        }

        /// <summary>
        /// Foreign keys are asked first from a chain layer that offers lookups, and any non-null
        /// answer, even an empty one, is returned as is. For kind 2, every table in the
        /// catalog/schema is scanned for reference columns whose referenced column and table match
        /// one of this table's key columns. Any other kind returns the table's own reference
        /// columns.
        /// </summary>
        internal ForeignKeyRow[] GetForeignKeyRows(string catalog, string schema, string table, int kind) {
            ITransaction chain = GetMetadataChain();
            ForeignKeyRow[] rows = null;
            if (chain is IMetadataLookup) {
                rows = ((IMetadataLookup)chain).LookupIndexes(catalog, schema, table, kind);
            }
            if (rows != null) {
                return rows;
            }
            if (kind == 2) {
                ColumnDefinition[] keys = GetPrimaryKeyColumns(catalog, schema, table);
                MetadataRecord[] tables = this.GetRelations(catalog, schema, null);
                ForeignKeyRowList all = new ForeignKeyRowList();
                for (int i = 0; i < tables.Length; i++) {
                    MetadataRecord record = tables[i];
                    all.AddRange(this.GetReferenceForeignKeys(record.GetCatalog(), record.GetSchema(), record.GetName()));
                }
                ForeignKeyRow[] allRows = all.ToArray();
                ForeignKeyRowList result = new ForeignKeyRowList();
                for (int i = 0; i < keys.Length; i++) {
                    ColumnDefinition key = keys[i];
                    for (int j = 0; j < allRows.Length; j++) {
                        ForeignKeyRow row = allRows[j];
                        if (StringHelper.EqualsIgnoreCase(key.GetName(), row.GetReferencedColumn()) && StringHelper.EqualsIgnoreCase(key.GetTable(), row.GetReferencedTable())) {
                            result.Add(row);
                        }
                    }
                }
                return result.ToArray();
            }
            return this.GetReferenceForeignKeys(catalog, schema, table);
        }

        /// <summary>
        /// Procedure rows, with the same static/dynamic split as tables. In the dynamic branch the
        /// procedure name is never passed down, so the procedure pattern is always applied as a
        /// local filter.
        /// </summary>
        internal ProcedureInfo[] GetProcedureSchemaRows(string catalog, string schema, string procedure, ProcedureOptions options) {
            ITransaction chain = GetMetadataChain();
            ReferenceName catalogRef = ReferenceName.Parse(catalog, "CatalogName");
            ReferenceName schemaRef = ReferenceName.Parse(schema, "SchemaName");
            ReferenceName procedureRef = ReferenceName.Parse(procedure, "ProcedureName");
            ProcedureCollection procedures = new ProcedureCollection();
            SimpleList<ReferenceName> filters = new SimpleList<ReferenceName>();
            if (IndexOfIgnoreCase((string[])this.GetSetting(SettingKey.StaticMetadataKinds), "Procedures") > -1) {
                procedures.AddRange(chain.GetPrivilegeList(null, null, null));
                if (catalogRef.Kind != 0) {
                    filters.Add(catalogRef);
                }
                if (schemaRef.Kind != 0) {
                    filters.Add(schemaRef);
                }
                if (procedureRef.Kind != 0) {
                    filters.Add(procedureRef);
                }
            } else {
                string catalogName = catalogRef.Kind == 1 ? catalog : null;
                string schemaName = schemaRef.Kind == 1 ? schema : null;
                string procedureName = null;
                if (options.ExpandSchemas) {
                    SimpleList<CatalogItem> pairs = GetCatalogSchemaPairs(catalogName, schemaName);
                    ItemEnumerator<CatalogItem> enumerator = pairs.GetItemEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            CatalogItem item = enumerator.Current;
                            procedures.AddRange(chain.GetPrivilegeList(item.GetCatalog(), item.GetSchema(), procedureName));
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                } else {
                    procedures.AddRange(chain.GetPrivilegeList(catalogName, schemaName, procedureName));
                }
                if (IsFilterable(catalogRef)) {
                    filters.Add(catalogRef);
                }
                if (IsFilterable(schemaRef)) {
                    filters.Add(schemaRef);
                }
                filters.Add(procedureRef);
            }
            if (!options.KeepNameColumn) {
                filters.Add(new ReferenceName(1001, null, "ProcedureName"));
            }
            procedures.ApplyFilters(filters);
            if (options.Sort) {
                procedures.Sort();
            }
            return procedures.ToArray();
        }

        /// <summary>
        /// Parameter rows. Without a single procedure name, and with ExpandProcedures set,
        /// procedures are listed first and the parameters of each are fetched in turn.
        /// </summary>
        internal ProcedureParameterInfo[] GetProcedureParameterSchemaRows(string catalog, string schema, string procedure, ProcedureParameterOptions options) {
            ITransaction chain = GetMetadataChain();
            ReferenceName catalogRef = ReferenceName.Parse(catalog, "CatalogName");
            ReferenceName schemaRef = ReferenceName.Parse(schema, "SchemaName");
            ReferenceName procedureRef = ReferenceName.Parse(procedure, "ProcedureName");
            ParameterCollection parameters = new ParameterCollection();
            SimpleList<ReferenceName> filters = new SimpleList<ReferenceName>();
            if (IndexOfIgnoreCase((string[])this.GetSetting(SettingKey.StaticMetadataKinds), "SPParameters") > -1) {
                parameters.AddRange(chain.GetSequenceList(null, null, null));
                if (catalogRef.Kind != 0) {
                    filters.Add(catalogRef);
                }
                if (schemaRef.Kind != 0) {
                    filters.Add(schemaRef);
                }
                if (procedureRef.Kind != 0) {
                    filters.Add(procedureRef);
                }
            } else {
                string catalogName = catalogRef.Kind == 1 ? catalog : null;
                string schemaName = schemaRef.Kind == 1 ? schema : null;
                string procedureName = procedureRef.Kind == 1 ? procedure : null;
                if (procedureName == null && options.ExpandProcedures) {
                    ProcedureOptions procedureOptions = new ProcedureOptions();
                    procedureOptions.ExpandSchemas = this.GetBoolSetting(SettingKey.ExpandSchemas, true);
                    procedureOptions.KeepNameColumn = options.KeepNameColumn;
                    procedureOptions.Sort = false;
                    ProcedureInfo[] procedures = GetProcedureSchemaRows(catalogName, schemaName, procedureName, procedureOptions);
                    if (procedures != null) {
                        for (int i = 0; i < procedures.Length; i++) {
                            ProcedureInfo info = procedures[i];
                            parameters.AddRange(chain.GetSequenceList(info.GetCatalog(), info.GetSchema(), info.GetName()));
                        }
                    }
                } else {
                    parameters.AddRange(chain.GetSequenceList(catalogName, schemaName, procedureName));
                }
                if (IsFilterable(catalogRef)) {
                    filters.Add(catalogRef);
                }
                if (IsFilterable(schemaRef)) {
                    filters.Add(schemaRef);
                }
                if (IsFilterable(procedureRef)) {
                    filters.Add(procedureRef);
                }
            }
            // When IncludeDirection is false, a Direction filter parsed from a fixed pattern is
            // added, provided that pattern parses to a filterable kind.
            if (!options.IncludeDirection) {
                ReferenceName direction = ReferenceName.Parse("!6", "Direction");
                if (IsFilterable(direction)) {
                    filters.Add(direction);
                }
            }
            parameters.ApplyFilters(filters);
            return parameters.ToArray();
        }

        /// <summary>
        /// Index rows. Key columns are turned into synthetic primary-key index rows named after the
        /// upper-cased table: table "orders" gives "ORDERS_PRIMARYKEY". With InferPrimaryKeyIndexes
        /// off, these are added first. With it on, they are added only when the chain returns no
        /// indexes.
        /// </summary>
        internal IndexSchemaRow[] GetIndexSchemaRows(string catalog, string schema, string table, IndexOptions options) {
            ReferenceName catalogRef = ReferenceName.Parse(catalog, "CatalogName");
            ReferenceName schemaRef = ReferenceName.Parse(schema, "SchemaName");
            ReferenceName tableRef = ReferenceName.Parse(table, "TableName");
            string catalogName = catalogRef.Kind == 1 ? catalog : null;
            string schemaName = schemaRef.Kind == 1 ? schema : null;
            string tableName = tableRef.Kind == 1 ? table : null;
            ColumnInfoList indexes = new ColumnInfoList();
            SimpleList<ReferenceName> filters = new SimpleList<ReferenceName>();
            bool inferWhenEmpty = this.GetBoolSetting(SettingKey.InferPrimaryKeyIndexes, false);
            if (!inferWhenEmpty) {
                ColumnOptions columnOptions = new ColumnOptions();
                columnOptions.ExpandTables = true;
                columnOptions.KeepNameColumn = options.KeepNameColumn;
                columnOptions.KeepOrder = true;
                ColumnDefinition[] columns = this.GetColumnSchemaRows(catalogName, schemaName, tableName, columnOptions);
                for (int i = 0; i < columns.Length; i++) {
                    ColumnDefinition column = columns[i];
                    if (column.IsKey()) {
                        indexes.Add(new IndexSchemaRow(column.GetCatalog(), column.GetSchema(), column.GetTable(), column.GetTable().ToUpper() + "_PRIMARYKEY", column.GetName(), true, true, 3, "A", column.GetOrdinal(), (Hashtable)null));
                    }
                }
            }
            try {
                ITransaction chain = GetMetadataChain();
                if (tableName == null && options.ExpandTables) {
                    MetadataOptions tableOptions = new MetadataOptions();
                    tableOptions.ExpandSchemas = this.GetBoolSetting(SettingKey.ExpandSchemas, true);
                    tableOptions.KeepNameColumn = false;
                    tableOptions.Sort = false;
                    MetadataRecord[] tables = GetTableSchemaRows(catalogName, schemaName, tableName, tableOptions);
                    MetadataRecord[] views = this.GetViewSchemaRows(catalogName, schemaName, tableName, tableOptions);
                    int tableCount = tables == null ? 0 : tables.Length;
                    int viewCount = views == null ? 0 : views.Length;
                    int total = tableCount + viewCount;
                    for (int i = 0; i < total; i++) {
                        // Same table-then-view indexing as in GetColumnSchemaRows: with 2 tables,
                        // i = 2 reads views[0].
                        MetadataRecord record = i < tableCount ? tables[i] : views[i - tableCount];
                        IndexSchemaRow[] rows = chain.GetConstraintList(record.GetCatalog(), record.GetSchema(), record.GetName());
                        for (int j = 0; j < rows.Length; j++) {
                            IndexSchemaRow row = rows[j];
                            // A chain row is added only when no row with the same catalog, schema,
                            // table and index name exists yet, so synthetic rows win over chain
                            // rows with the same name.
                            if (indexes.IndexOfColumn(row.GetCatalog(), row.GetSchema(), row.GetTable(), row.GetIndexName()) < 0) {
                                indexes.Add(row);
                            }
                        }
                    }
                } else {
                    IndexSchemaRow[] rows = chain.GetConstraintList(catalogName, schemaName, tableName);
                    for (int j = 0; j < rows.Length; j++) {
                        IndexSchemaRow row = rows[j];
                        if (indexes.IndexOfColumn(row.GetCatalog(), row.GetSchema(), row.GetTable(), row.GetIndexName()) < 0) {
                            indexes.Add(row);
                        }
                    }
                }
            } catch (ProviderException) {
            }
            if (inferWhenEmpty && indexes.Count() == 0) {
                ColumnOptions columnOptions = new ColumnOptions();
                columnOptions.ExpandTables = true;
                columnOptions.KeepNameColumn = options.KeepNameColumn;
                columnOptions.KeepOrder = true;
                ColumnDefinition[] columns = this.GetColumnSchemaRows(catalogName, schemaName, tableName, columnOptions);
                for (int i = 0; i < columns.Length; i++) {
                    ColumnDefinition column = columns[i];
                    if (column.IsKey()) {
                        indexes.Add(new IndexSchemaRow(column.GetCatalog(), column.GetSchema(), column.GetTable(), column.GetTable().ToUpper() + "_PRIMARYKEY", column.GetName(), true, true, 3, "A", column.GetOrdinal(), (Hashtable)null));
                    }
                }
            }
            if (IsFilterable(catalogRef)) {
                filters.Add(catalogRef);
            }
            if (IsFilterable(schemaRef)) {
                filters.Add(schemaRef);
            }
            if (IsFilterable(tableRef)) {
                filters.Add(tableRef);
            }
            indexes.ApplyFilters(filters);
            if (options.Sort) {
                indexes.Sort();
            }
            return indexes.ToArray();
        }

        /// <summary>
        /// Lists the catalog/schema pairs a metadata query should visit. When the provider supports
        /// catalogs or schemas, a missing value is taken from the property named by the matching
        /// PropertyName setting, then from "catalog" or "schema". With catalogs only, no catalog
        /// given and catalogs A and B, the pairs are (A, schema) and (B, schema). Without support
        /// for either, one pair is returned.
        /// </summary>
        private SimpleList<CatalogItem> GetCatalogSchemaPairs(string catalog, string schema) {
            CatalogInfo[] catalogs = null;
            SimpleList<CatalogItem> pairs = new SimpleList<CatalogItem>();
            bool supportsCatalogs = this.GetBoolSetting(SettingKey.SupportsCatalogs, false);
            bool supportsSchemas = this.GetBoolSetting(SettingKey.SupportsSchemas, false);
            if (supportsCatalogs && catalog == null) {
                if (!StringHelper.IsNullOrEmpty(ResolveConnection(this.GetStringSetting(SettingKey.CatalogPropertyName)))) {
                    catalog = ResolveConnection(this.GetStringSetting(SettingKey.CatalogPropertyName));
                } else if (!StringHelper.IsNullOrEmpty(ResolveConnection("catalog"))) {
                    catalog = ResolveConnection("catalog");
                }
            }
            if (supportsSchemas && schema == null) {
                if (!StringHelper.IsNullOrEmpty(ResolveConnection(this.GetStringSetting(SettingKey.SchemaPropertyName)))) {
                    schema = ResolveConnection(this.GetStringSetting(SettingKey.SchemaPropertyName));
                } else if (!StringHelper.IsNullOrEmpty(ResolveConnection("schema"))) {
                    schema = ResolveConnection("schema");
                }
            }
            try {
                if (supportsCatalogs && supportsSchemas) {
                    if (catalog != null) {
                        catalogs = new CatalogInfo[] {
                            new CatalogInfo(catalog, null)
                        };
                    } else {
                        catalogs = GetCatalogs();
                    }
                    if (catalogs != null && catalogs.Length > 0) {
                        if (schema == null) {
                            for (int i = 0; i < catalogs.Length; i++) {
                                CatalogItem[] schemas = GetSchemas(catalogs[i].GetName());
                                if (schemas != null) {
                                    for (int j = 0; j < schemas.Length; j++) {
                                        pairs.Add(schemas[j]);
                                    }
                                }
                            }
                        } else {
                            for (int i = 0; i < catalogs.Length; i++) {
                                pairs.Add(new CatalogItem(catalogs[i].GetName(), schema, (Hashtable)null));
                            }
                        }
                    }
                } else if (supportsCatalogs && !supportsSchemas) {
                    if (catalog == null) {
                        catalogs = GetCatalogs();
                        for (int i = 0; catalogs != null && i < catalogs.Length; i++) {
                            pairs.Add(new CatalogItem(catalogs[i].GetName(), schema, (Hashtable)null));
                        }
                    } else {
                        pairs.Add(new CatalogItem(catalog, schema, (Hashtable)null));
                    }
                } else if (!supportsCatalogs && supportsSchemas) {
                    if (schema == null) {
                        CatalogItem[] schemas = GetSchemas(null);
                        if (schemas != null) {
                            for (int i = 0; i < schemas.Length; i++) {
                                pairs.Add(schemas[i]);
                            }
                        }
                    } else {
                        pairs.Add(new CatalogItem(catalog, schema, (Hashtable)null));
                    }
                } else {
                    pairs.Add(new CatalogItem(catalog, schema, (Hashtable)null));
                }
            } catch (Exception ex) {
                throw new ConnectionException("ConnectionException", CryptoException.GetMessage(ex), ex);
            }
            return pairs;
        }

        /// <summary>
        /// Builds the metadata chain once and caches it for the life of the connection. The layers
        /// wrap from the inside out: the database transaction, then an optional user-defined-view
        /// layer, then tracing, then an optional metadata-table cache, then an optional query
        /// cache. The outermost layer added is the first one a call reaches. ResetConnection
        /// clears this field, so a reopen builds a new chain.
        /// </summary>
        private ITransaction GetMetadataChain() {
            if (metadataChain == null) {
                ITransaction chain = this.BeginTransaction();
                // The user-defined view layer and both caching layers are skipped when the
                // provider's RealDB property is "TRUE". The tracing layer is always added.
                if (!StringHelper.EqualsIgnoreCase(ProviderDefaults.GetPropertyValue("RealDB"), "TRUE") && !StringHelper.IsNullOrEmpty(Options.UserDefinedViews)) {
                    chain = new CachedDatabase(this, chain);
                    ((CachedDatabase)chain).SetLoader(new CacheEntryLoader(this, Options.UserDefinedViews));
                }
                chain = new ConnectionBase.TracingMetadataConnection(chain, this);
                if (!StringHelper.EqualsIgnoreCase(ProviderDefaults.GetPropertyValue("RealDB"), "TRUE")) {
                    if (this.HasOption("cachemetadata", false)) {
                        chain = new CachingMetadataConnection(this, chain);
                    }
                    OptionFlags flags = CachingMetadataQuery.BuildCapabilities(this);
                    // The query cache is added only when at least one of the capability flags
                    // computed for this connection is on.
                    if (HasAnyOption(flags)) {
                        chain = new CachingMetadataQuery(this, chain);
                    }
                }
                metadataChain = chain;
            }
            return metadataChain;
        }

        /// <summary>
        /// Key columns of the table, in the column set's order.
        /// </summary>
        private ColumnDefinition[] GetPrimaryKeyColumns(string catalog, string schema, string table) {
            ColumnSet columns = GetColumnSetInternal(catalog, schema, table, true);
            ColumnSet keys = new ColumnSet();
            ColumnDefinition[] all = columns.ToArray();
            for (int i = 0; i < all.Length; i++) {
                ColumnDefinition column = all[i];
                if (column.IsKey()) {
                    keys.Add(column);
                }
            }
            return keys.ToArray();
        }

        /// <summary>
        /// Every foreign key declared on the table's columns, parsed from each column's reference
        /// text.
        /// </summary>
        private ForeignKeyRow[] GetReferenceForeignKeys(string catalog, string schema, string table) {
            ColumnSet columns = GetColumnSetInternal(catalog, schema, table, true);
            ForeignKeyRowList rows = new ForeignKeyRowList();
            ColumnDefinition[] all = columns.ToArray();
            for (int i = 0; i < all.Length; i++) {
                ColumnDefinition column = all[i];
                if (!StringHelper.IsNullOrEmpty(column.GetReference())) {
                    rows.AddRange(ParseColumnReferences(column));
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Parses a column's reference text into foreign-key rows. The text is wrapped in
        /// parentheses so that a single reference and a list parse the same way. Each item is
        /// either a column expression or a pair whose left side names the constraint. The
        /// referenced column must be qualified by a table, or the reference is invalid. A missing
        /// constraint name is generated from the column and its target.
        /// </summary>
        private ForeignKeyRow[] ParseColumnReferences(ColumnDefinition column) {
            string reference = column.GetReference();
            ForeignKeyRowList rows = new ForeignKeyRowList();
            if (!StringHelper.IsNullOrEmpty(reference)) {
                reference = "(" + reference + ")";
                ITerm term;
                try {
                    ReferenceParser parser = new ReferenceParser(reference);
                    ColumnSpec scope = new IReferenceGroup((IConnectionHelper)null);
                    term = ReferenceResolver.Resolve(parser, scope);
                } catch (Exception ex) {
                    // Any parse failure becomes a ConnectionException, with the original as its
                    // inner exception.
                    throw new ConnectionException("ParseReference", ErrorFactory.Format("Reference value is invalid.", new object[0]), ex);
                }
                IArrayTerm terms;
                if (term is IArrayTerm) {
                    terms = (IArrayTerm)term;
                } else {
                    terms = new IArrayTerm(new ITerm[] {
                        term
                    });
                }
                ITerm[] items = terms.GetItems();
                for (int i = 0; i < items.Length; i++) {
                    ITerm item = items[i];
                    string constraintName = "";
                    string catalog = "";
                    string schema = "";
                    string table = "";
                    string columnName = "";
                    if (item is ISpanTerm) {
                        ITerm left = ((ISpanTerm)item).GetLeft();
                        if (left is ColumnExpr) {
                            constraintName = ((ColumnExpr)left).GetName();
                        }
                        ITerm right = ((ISpanTerm)item).GetRight();
                        if (right is ColumnExpr) {
                            ColumnExpr expression = (ColumnExpr)right;
                            IQueryClause source = expression.GetTable();
                            if (source == null) {
                                throw new ConnectionException("ParseReference", ErrorFactory.Format("Reference value is invalid.", new object[0]));
                            }
                            catalog = source.GetCatalog();
                            schema = source.GetSchema();
                            table = expression.GetTableName();
                            columnName = expression.GetName();
                        }
                    } else if (item is ColumnExpr) {
                        IQueryClause source = ((ColumnExpr)item).GetTable();
                        if (source == null) {
                            throw new ConnectionException("ParseReference", ErrorFactory.Format("Reference value is invalid.", new object[0]));
                        }
                        catalog = source.GetCatalog();
                        schema = source.GetSchema();
                        table = ((ColumnExpr)item).GetTableName();
                        columnName = ((ColumnExpr)item).GetName();
                    }
                    string referenceName = SchemaUtil.BuildReferenceName(catalog, schema, table, columnName);
                    if (StringHelper.IsNullOrEmpty(constraintName)) {
                        constraintName = SchemaUtil.BuildConstraintName(column, catalog, schema, table, columnName);
                    }
                    rows.Add(new ForeignKeyRow(catalog, schema, table, columnName, column.GetCatalog(), column.GetSchema(), column.GetTable(), column.GetName(), referenceName, constraintName, 7));
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// True when any of the eight flags is set.
        /// </summary>
        private bool HasAnyOption(OptionFlags flags) {
            return flags.enabled || flags.persistent || flags.shared || flags.temporary || flags.readOnly || flags.locked || flags.cached || flags.hidden;
        }

        /// <summary>
        /// Parses from the full connection string, internal properties included. Any failure gives
        /// default settings.
        /// </summary>
        public SchemaSettings CreateSchemaSettings() {
            try {
                return SchemaSettings.Parse(GetConnectionString(false), (AliasMap<string, string>)null, (SchemaSettings)null);
            } catch (Exception) {
                return new SchemaSettings();
            }
        }

        /// <summary>
        /// Copies each column with its ordinal set to its index and its column size to 0. Nullable
        /// is set on, every other flag off, and the reference is dropped.
        /// </summary>
        private static ColumnSet ToPlainColumns(ColumnSet columns) {
            SimpleList<ColumnDefinition> list = new SimpleList<ColumnDefinition>();
            if (columns != null) {
                for (int i = 0; i < columns.Count(); i++) {
                    ColumnDefinition column = columns.GetItem(i);
                    ColumnDefinition copy = ColumnDefinition.Copy(column, i, column.GetCatalog(), column.GetSchema(), column.GetTable(), column.GetBaseTable(), column.GetName(), column.GetBaseName(), column.GetDataType(), 0, column.GetPrecision(), column.GetScale(), column.GetDescription(), false, false, false, true, false, false, false, column.GetExtra(), (string)null);
                    list.Add(copy);
                }
            }
            return new ColumnSet(list.ToArray());
        }

        /// <summary>
        /// Names are lower-cased, and a null value removes an existing key instead of storing null.
        /// </summary>
        private static void SetParam(ConnectionParams parameters, string name, string value) {
            string key = name.ToLower();
            if (value == null) {
                if (parameters.ContainsKey(key)) {
                    parameters.Remove(key);
                }
            } else {
                parameters.Set(key, value);
            }
        }

        private static bool IsExcludedByDefault(string name) {
            EnsureDefaultProperties();
            for (int i = 0; i < defaultProperties.Length; i++) {
                if (StringHelper.EqualsIgnoreCase(defaultProperties[i], name)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the hidden-name list lazily; it always holds the same four names.
        /// </summary>
        private static void EnsureDefaultProperties() {
            if (defaultProperties == null) {
                defaultProperties = new string[] {
                    "Logfile",
                    "Verbosity",
                    "schemacacheduration",
                    "other"
                };
            }
        }

        /// <summary>
        /// Interlocked.Increment gives each connection a distinct label even when connections are
        /// created concurrently. The first connection in the process gets "1".
        /// </summary>
        internal static string NextConnectionLabel() {
            return string.Concat(Interlocked.Increment(ref connectionCounter));
        }

        /// <summary>
        /// Returns the case-insensitive position of value; a null array gives -1.
        /// </summary>
        private static int IndexOfIgnoreCase(string[] values, string value) {
            if (values != null) {
                for (int i = 0; i < values.Length; i++) {
                    if (StringHelper.EqualsIgnoreCase(values[i], value)) {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The pattern kinds that are applied as local filters; patterns of any other kind are not.
        /// </summary>
        private static bool IsFilterable(ReferenceName reference) {
            return reference.Kind == 4 || reference.Kind == 2 || reference.Kind == 3 || reference.Kind == 6;
        }

        public static object DefaultLock = new object();
        private static long connectionCounter = 0L;
        private static object keywordsLock = new object();

        /// <summary>
        /// Chain layer that logs each metadata call: its name at level 2 before the call, and the
        /// result count and elapsed milliseconds at level 1 after. It then rewrites the results per
        /// the connection options: catalog or schema nulled when they are not to be returned, names
        /// upper-cased and ordinals renumbered. Calls go to the next layer through Begin, and
        /// errors are logged and rethrown unchanged.
        /// </summary>
        internal sealed class TracingMetadataConnection : MetadataProviderBase, IQueryBuilder, ITransaction, IMetadataLookup {
            private ConnectionBase owner;
            private bool useColumnNames = false;

            public TracingMetadataConnection(ITransaction next, ConnectionBase owner) : base(owner, next) {
                this.owner = owner;
                // Fixed at construction: whether a ColumnNamesProvider setting exists. This
                // decides whether table queries pass a column list to the next layer.
                useColumnNames = this.owner.GetSetting(SettingKey.ColumnNamesProvider) != null;
            }

            /// <summary>
            /// When ReturnCatalog is false, a non-null result is replaced by an empty array; a null
            /// result stays null.
            /// </summary>
            public override CatalogInfo[] GetLocks() {
                this.owner.LogErrorText(MessageFormatter.Format("Executing catalog query.", new object[0]), 2);
                long start = Clock.Now();
                try {
                    CatalogInfo[] catalogs = Begin().GetLocks();
                    if (catalogs != null) {
                        this.owner.Options.LoadOptions(this.owner);
                        ConnectionBase.ConnectionOptions options = this.owner.Options;
                        if (!options.ReturnCatalog) {
                            catalogs = new CatalogInfo[0];
                        }
                    }
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed catalog query,", new object[0]),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            catalogs == null ? 0 : catalogs.Length,
                            end - start
                        })
                    }), 1);
                    return catalogs;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed catalog query,", new object[0]),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// When ReturnCatalog or ReturnSchema is false, a new array is built, holding copies of
            /// changed items and the original items where nothing changed.
            /// </summary>
            public override CatalogItem[] GetProcedureList(string catalog) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing schema query: [{0}].", new object[] {
                    catalog == null ? "<NULL>" : catalog
                }), 2);
                long start = Clock.Now();
                try {
                    CatalogItem[] schemas = Begin().GetProcedureList(catalog);
                    if (schemas != null) {
                        this.owner.Options.LoadOptions(this.owner);
                        ConnectionBase.ConnectionOptions options = this.owner.Options;
                        if (!(options.ReturnCatalog && options.ReturnSchema)) {
                            CatalogItem[] adjusted = new CatalogItem[schemas.Length];
                            for (int i = 0; i < schemas.Length; i++) {
                                CatalogItem item = schemas[i];
                                string catalogName = item.GetCatalog();
                                string schemaName = item.GetSchema();
                                bool changed = false;
                                if (!options.ReturnCatalog && catalogName != null) {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!options.ReturnSchema && schemaName != null) {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (changed) {
                                    adjusted[i] = CatalogItem.Copy(item, catalogName, schemaName);
                                } else {
                                    adjusted[i] = item;
                                }
                            }
                            schemas = adjusted;
                        }
                    }
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed schema query: [{0}],", new object[] {
                            catalog == null ? "<NULL>" : catalog
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            schemas == null ? 0 : schemas.Length,
                            end - start
                        })
                    }), 1);
                    return schemas;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed schema query: [{0}],", new object[] {
                            catalog == null ? "<NULL>" : catalog
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Tables with no column restriction, through QueryTableObjects.
            /// </summary>
            public override MetadataRecord[] GetIndexList(string catalog, string schema, string table) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing table schema query: [{0}].", new object[] {
                    table == null ? "<NULL>" : table
                }), 2);
                long start = Clock.Now();
                try {
                    MetadataRecord[] records = QueryTableObjects(catalog, schema, table, null, TableKind.Table);
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            records == null ? 0 : records.Length,
                            end - start
                        })
                    }), 1);
                    return records;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Same as GetIndexList, but passes the column list on.
            /// </summary>
            public MetadataRecord[] BuildQuery(string catalog, string schema, string table, string[] columns) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing table schema query: [{0}].", new object[] {
                    table == null ? "<NULL>" : table
                }), 2);
                long start = Clock.Now();
                try {
                    MetadataRecord[] records = QueryTableObjects(catalog, schema, table, columns, TableKind.Table);
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            records == null ? 0 : records.Length,
                            end - start
                        })
                    }), 1);
                    return records;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed table schema query: Table: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Views through QueryTableObjects, logged under the requested table pattern.
            /// </summary>
            public override MetadataRecord[] GetKeyList(string catalog, string schema, string table) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing view schema query: [{0}].", new object[] {
                    table == null ? "<NULL>" : table
                }), 2);
                long start = Clock.Now();
                try {
                    MetadataRecord[] records = QueryTableObjects(catalog, schema, table, new string[] {
                        "VIEW"
                    }, TableKind.View);
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed view schema query: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            records == null ? 0 : records.Length,
                            end - start
                        })
                    }), 1);
                    return records;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed view schema query: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Besides the catalog/schema and upper-case rewrite, ordinals are renumbered when
            /// StaticMetadataKinds lists Columns. Numbering restarts at 0 for each new
            /// catalog/schema/table, so columns t1.a, t1.b and t2.c get 0, 1 and 0. Copies set the
            /// base table and base name to the possibly upper-cased table and column names.
            /// </summary>
            public override ColumnDefinition[] GetColumnList(string catalog, string schema, string table) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing column schema query: [{0}].", new object[] {
                    table == null ? "<NULL>" : table
                }), 2);
                long start = Clock.Now();
                try {
                    ColumnDefinition[] columns = Begin().GetColumnList(catalog, schema, table);
                    this.owner.Options.LoadOptions(this.owner);
                    bool upperCase = this.owner.Options.UpperCaseIdentifiers;
                    bool returnCatalog = this.owner.Options.ReturnCatalog;
                    bool returnSchema = this.owner.Options.ReturnSchema;
                    bool renumber = ConnectionBase.IndexOfIgnoreCase((string[])this.owner.GetSetting(SettingKey.StaticMetadataKinds), "Columns") > -1;
                    if (columns != null && (upperCase || !returnCatalog || !returnSchema || renumber)) {
                        int ordinal = 0;
                        for (int i = 0; i < columns.Length; i++) {
                            ColumnDefinition column = columns[i];
                            string catalogName = column.GetCatalog();
                            string schemaName = column.GetSchema();
                            string tableName = column.GetTable();
                            string columnName = column.GetName();
                            int position = column.GetOrdinal();
                            bool changed = false;
                            if (!returnCatalog && catalogName != null) {
                                catalogName = null;
                                changed = true;
                            }
                            if (!returnSchema && schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }
                            if (upperCase) {
                                catalogName = StringHelper.ToUpper(catalogName);
                                schemaName = StringHelper.ToUpper(schemaName);
                                tableName = StringHelper.ToUpper(tableName);
                                columnName = StringHelper.ToUpper(columnName);
                                changed = true;
                            }
                            if (renumber) {
                                if (i > 0) {
                                    // The previous entry may already be the rewritten copy, so the
                                    // comparison uses names after the same rewrite.
                                    ColumnDefinition previous = columns[i - 1];
                                    if (!(StringHelper.EqualsIgnoreCase(tableName, previous.GetTable()) && StringHelper.EqualsIgnoreCase(schemaName, previous.GetSchema()) && StringHelper.EqualsIgnoreCase(catalogName, previous.GetCatalog()))) {
                                        ordinal = 0;
                                    }
                                }
                                if (position != ordinal) {
                                    position = ordinal;
                                    changed = true;
                                }
                                ordinal++;
                            }
                            if (changed) {
                                columns[i] = ColumnDefinition.Copy(column, position, catalogName, schemaName, tableName, tableName, columnName, columnName, column.GetDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetDescription(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsUnique(), column.IsNullable(), column.IsHidden(), column.IsKey(), column.IsGenerated(), column.GetExtra(), column.GetReference());
                            }
                        }
                    }
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed column schema query: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            columns == null ? 0 : columns.Length,
                            end - start
                        })
                    }), 1);
                    return columns;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed column schema query: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Same rewrite for procedures: catalog and schema nulled per the options, names
            /// upper-cased, and changed entries replaced in place.
            /// </summary>
            public override ProcedureInfo[] GetPrivilegeList(string catalog, string schema, string procedure) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing procedure schema query: [{0}],", new object[] {
                    procedure == null ? "<NULL>" : procedure
                }), 2);
                long start = Clock.Now();
                try {
                    ProcedureInfo[] procedures = Begin().GetPrivilegeList(catalog, schema, procedure);
                    if (procedures != null) {
                        this.owner.Options.LoadOptions(this.owner);
                        bool upperCase = this.owner.Options.UpperCaseIdentifiers;
                        bool returnCatalog = this.owner.Options.ReturnCatalog;
                        bool returnSchema = this.owner.Options.ReturnSchema;
                        if (upperCase || !returnCatalog || !returnSchema) {
                            int count = procedures.Length;
                            for (int i = 0; i < count; i++) {
                                ProcedureInfo info = procedures[i];
                                string catalogName = info.GetCatalog();
                                string schemaName = info.GetSchema();
                                string procedureName = info.GetName();
                                bool changed = false;
                                if (!returnCatalog && catalogName != null) {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!returnSchema && schemaName != null) {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (upperCase) {
                                    catalogName = StringHelper.ToUpper(catalogName);
                                    schemaName = StringHelper.ToUpper(schemaName);
                                    procedureName = StringHelper.ToUpper(procedureName);
                                    changed = true;
                                }
                                if (changed) {
                                    procedures[i] = ProcedureInfo.Copy(info, catalogName, schemaName, procedureName, info.GetDescription(), info.GetProperties(), info.GetProcedureType());
                                }
                            }
                        }
                    }
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed procedure schema query: [{0}],", new object[] {
                            procedure == null ? "<NULL>" : procedure
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            procedures == null ? 0 : procedures.Length,
                            end - start
                        })
                    }), 1);
                    return procedures;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed procedure schema query: [{0}],", new object[] {
                            procedure == null ? "<NULL>" : procedure
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Same rewrite for parameters. Position, direction and type data are copied unchanged.
            /// </summary>
            public override ProcedureParameterInfo[] GetSequenceList(string catalog, string schema, string procedure) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing procedure parameters schema query: [{0}],", new object[] {
                    procedure == null ? "<NULL>" : procedure
                }), 2);
                long start = Clock.Now();
                try {
                    ProcedureParameterInfo[] parameters = Begin().GetSequenceList(catalog, schema, procedure);
                    if (parameters != null) {
                        this.owner.Options.LoadOptions(this.owner);
                        bool upperCase = this.owner.Options.UpperCaseIdentifiers;
                        bool returnCatalog = this.owner.Options.ReturnCatalog;
                        bool returnSchema = this.owner.Options.ReturnSchema;
                        if (upperCase || !returnCatalog || !returnSchema) {
                            for (int i = 0; i < parameters.Length; i++) {
                                ProcedureParameterInfo parameter = parameters[i];
                                string catalogName = parameter.GetCatalog();
                                string schemaName = parameter.GetSchema();
                                string procedureName = parameter.GetProcedureName();
                                string parameterName = parameter.GetName();
                                bool changed = false;
                                if (!returnCatalog && catalogName != null) {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!returnSchema && schemaName != null) {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (upperCase) {
                                    catalogName = StringHelper.ToUpper(catalogName);
                                    schemaName = StringHelper.ToUpper(schemaName);
                                    procedureName = StringHelper.ToUpper(procedureName);
                                    parameterName = StringHelper.ToUpper(parameterName);
                                    changed = true;
                                }
                                if (changed) {
                                    parameters[i] = ProcedureParameterInfo.Copy(parameter, parameter.GetPosition(), parameter.GetDirection(), catalogName, schemaName, procedureName, parameterName, parameter.GetDataType(), parameter.GetSize(), parameter.GetPrecision(), parameter.GetScale(), parameter.GetNullable(), parameter.GetDescription(), parameter.GetDefault(), parameter.IsRequired(), parameter.GetProperties());
                                }
                            }
                        }
                    }
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed procedure parameters schema query: [{0}].", new object[] {
                            procedure == null ? "<NULL>" : procedure
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            parameters == null ? 0 : parameters.Length,
                            end - start
                        })
                    }), 1);
                    return parameters;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed procedure parameters schema query: [{0}].", new object[] {
                            procedure == null ? "<NULL>" : procedure
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// Same rewrite for index rows. The index name fills both name fields of the copy.
            /// </summary>
            public override IndexSchemaRow[] GetConstraintList(string catalog, string schema, string table) {
                this.owner.LogErrorText(MessageFormatter.Format("Executing indexes schema query: [{0}].", new object[] {
                    table == null ? "<NULL>" : table
                }), 2);
                long start = Clock.Now();
                try {
                    IndexSchemaRow[] rows = Begin().GetConstraintList(catalog, schema, table);
                    if (rows != null) {
                        this.owner.Options.LoadOptions(this.owner);
                        bool upperCase = this.owner.Options.UpperCaseIdentifiers;
                        bool returnCatalog = this.owner.Options.ReturnCatalog;
                        bool returnSchema = this.owner.Options.ReturnSchema;
                        if (upperCase || !returnCatalog || !returnSchema) {
                            for (int i = 0; i < rows.Length; i++) {
                                IndexSchemaRow row = rows[i];
                                string catalogName = row.GetCatalog();
                                string schemaName = row.GetSchema();
                                string tableName = row.GetTable();
                                string indexName = row.GetIndexName();
                                bool changed = false;
                                if (!returnCatalog && catalogName != null) {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!returnSchema && schemaName != null) {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (upperCase) {
                                    catalogName = StringHelper.ToUpper(catalogName);
                                    schemaName = StringHelper.ToUpper(schemaName);
                                    tableName = StringHelper.ToUpper(tableName);
                                    indexName = StringHelper.ToUpper(indexName);
                                    changed = true;
                                }
                                if (changed) {
                                    rows[i] = IndexSchemaRow.Copy(row, catalogName, schemaName, tableName, indexName, indexName, row.GetColumnName(), row.IsUnique(), row.IsPrimaryKey(), row.GetSortOrder(), row.GetOrdinal());
                                }
                            }
                        }
                    }
                    long end = Clock.Now();
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed indexes schema query: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Success: {0} results ({1} ms).", new object[] {
                            rows == null ? 0 : rows.Length,
                            end - start
                        })
                    }), 1);
                    return rows;
                } catch (Exception ex) {
                    this.owner.LogErrorText(StringHelper.FormatStrings("{0}{1}{2}", new string[] {
                        MessageFormatter.Format("Executed indexes schema query: [{0}],", new object[] {
                            table == null ? "<NULL>" : table
                        }),
                        " ",
                        MessageFormatter.Format("Error: {0}", new object[] {
                            StringHelper.DescribeException(ex)
                        })
                    }), 1);
                    throw;
                }
            }

            /// <summary>
            /// All three lookups delegate to the next layer when it supports them and return null
            /// otherwise. A null answer makes GetForeignKeyRows fall back to parsing references.
            /// </summary>
            public IResultSet LookupTable(string name) {
                if (nextTransaction is IMetadataLookup) {
                    return ((IMetadataLookup)nextTransaction).LookupTable(name);
                }
                return null;
            }

            public IResultSet LookupView(string name) {
                if (nextTransaction is IMetadataLookup) {
                    return ((IMetadataLookup)nextTransaction).LookupView(name);
                }
                return null;
            }

            public ForeignKeyRow[] LookupIndexes(string catalog, string schema, string table, int kind) {
                if (nextTransaction is IMetadataLookup) {
                    return ((IMetadataLookup)nextTransaction).LookupIndexes(catalog, schema, table, kind);
                }
                return null;
            }

            /// <summary>
            /// Combines the tables or views named in the Tables or Views property with those
            /// reported by the next layer. A configured list returns only its own names unless it
            /// contains "*", which also queries the next layer. Each configured name is split into
            /// catalog, schema and name; an unqualified part matches anything, and missing parts
            /// get the connection defaults. Tables "A,*" returns A plus everything the next layer
            /// reports.
            /// </summary>
            private MetadataRecord[] QueryTableObjects(string catalog, string schema, string table, string[] columns, TableKind kind) {
                bool queryNext = true;
                bool isTable = kind == TableKind.Table;
                this.owner.Options.LoadOptions(this.owner);
                ConnectionBase.ConnectionOptions options = this.owner.Options;
                MetadataRecordSet configured = new MetadataRecordSet();
                string configuredNames = isTable ? options.Tables : options.Views;
                if (!StringHelper.IsNullOrEmpty(configuredNames)) {
                    bool supportsCatalogs = this.owner.GetBoolSetting(SettingKey.SupportsCatalogs, false);
                    bool supportsSchemas = this.owner.GetBoolSetting(SettingKey.SupportsSchemas, false);
                    string defaultCatalog = this.owner.GetConnectionName();
                    string defaultSchema = this.owner.GetDatabaseName();
                    // Providers without catalog or schema support compare configured names against
                    // the connection defaults instead of the requested values.
                    string catalogName = supportsCatalogs ? catalog : defaultCatalog;
                    string schemaName = supportsSchemas ? schema : defaultSchema;
                    queryNext = false;
                    string[] names = StringHelper.SplitList(configuredNames, true, ',', true, true);
                    for (int i = 0; i < names.Length; i++) {
                        string name = names[i];
                        if (name.Equals("*")) {
                            queryNext = true;
                        } else {
                            ReferenceParser parser = new ReferenceParser(name);
                            string[] parts = ReferenceResolver.SplitName(parser);
                            if ((parts[0] == null || StringHelper.EqualsIgnoreCase(parts[0], catalogName)) && (parts[1] == null || StringHelper.EqualsIgnoreCase(parts[1], schemaName))) {
                                parts[0] = parts[0] == null ? defaultCatalog : parts[0];
                                parts[1] = parts[1] == null ? defaultSchema : parts[1];
                                parts[2] = options.UpperCaseIdentifiers ? StringHelper.ToUpper(parts[2]) : parts[2];
                                configured.Add(new MetadataRecord(parts[0], parts[1], parts[2], isTable ? "TABLE" : "VIEW", null, null, false, null));
                            }
                        }
                    }
                }
                MetadataRecordSet records = new MetadataRecordSet();
                if (queryNext) {
                    ITransaction next = Begin();
                    if (isTable) {
                        if (next is IQueryBuilder && useColumnNames) {
                            records.AddRange(((IQueryBuilder)next).BuildQuery(catalog, schema, table, columns));
                        } else {
                            records.AddRange(next.GetIndexList(catalog, schema, table));
                        }
                    } else {
                        records.AddRange(Begin().GetKeyList(catalog, schema, table));
                    }
                }
                ItemEnumerator<MetadataRecord> enumerator = configured.GetItems().GetItemEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        MetadataRecord record = enumerator.Current;
                        // A configured entry is added only when the next layer has not already
                        // reported the same catalog, schema and name.
                        if (records.IndexOf(record.GetCatalog(), record.GetSchema(), record.GetName()) < 0) {
                            records.Add(record);
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // This rewrite pass covers queried and configured entries alike.
                if (options.UpperCaseIdentifiers || !options.ReturnCatalog || !options.ReturnSchema || options.ReturnViewsAsTables) {
                    int count = records.Count();
                    for (int j = 0; j < count; j++) {
                        MetadataRecord record = records.GetAt(j);
                        string catalogName = record.GetCatalog();
                        string schemaName = record.GetSchema();
                        string name = record.GetName();
                        string type = record.GetTableType();
                        bool changed = false;
                        if (!options.ReturnCatalog && catalogName != null) {
                            catalogName = null;
                            changed = true;
                        }
                        if (!options.ReturnSchema && schemaName != null) {
                            schemaName = null;
                            changed = true;
                        }
                        if (options.UpperCaseIdentifiers) {
                            catalogName = StringHelper.ToUpper(catalogName);
                            schemaName = StringHelper.ToUpper(schemaName);
                            name = StringHelper.ToUpper(name);
                            changed = true;
                        }
                        // Only view requests are relabeled; records already typed TABLE are left
                        // alone.
                        if (options.ReturnViewsAsTables && kind == TableKind.View && !StringHelper.EqualsIgnoreCase(type, "TABLE")) {
                            type = "TABLE";
                            changed = true;
                        }
                        if (changed) {
                            MetadataRecord copy = MetadataRecord.Copy(record, catalogName, schemaName, name, type, record.GetDescription(), record.GetProperties(), record.IsReadOnly());
                            records.SetAt(j, copy);
                        }
                    }
                }
                // With ReturnViewsAsTables set, a table request also appends the views, which the
                // recursive View call has relabeled as TABLE.
                if (options.ReturnViewsAsTables && kind == TableKind.Table) {
                    records.AddRange(QueryTableObjects(catalog, schema, table, columns, TableKind.View));
                }
                return records.ToArray();
            }
        }

        /// <summary>
        /// Lazily filled snapshot of option values. LoadOptions reads every field on its first call
        /// after construction or after ResetOptions; later calls return at once. Nullable fields
        /// stay null when the property is missing or cannot be parsed, so callers can apply their
        /// own defaults.
        /// </summary>
        protected internal sealed class ConnectionOptions {
            public int? DefaultColumnSize;
            public int? DefaultDecimalPrecision;
            public int? DefaultDecimalScale;
            public int? DefaultTimestampScale;
            public int? BooleanColumnSize;
            public int? DateTimeColumnSize;
            public int? TimeColumnSize;
            public int? DateColumnSize;
            public string LogFile;
            public int? Verbosity;
            public int? MaxPrecision;
            public int? MaxKeyColumnSize;
            public bool? Offline;
            public bool? QueryPassthrough;
            public bool? DisableTelemetry;
            public bool ReturnCatalog;
            public bool ReturnSchema;
            public bool ReturnViewsAsTables;
            public string Tables;
            public string Views;
            public bool UpperCaseIdentifiers;
            public bool ConvertDateTimeToGmt;
            public string UserDefinedViews;
            private bool loaded;

            public ConnectionOptions() {
                loaded = false;
            }

            public void LoadOptions(ConnectionBase connection) {
                if (!loaded) {
                    DefaultColumnSize = ReadInt(connection, "defaultcolumnsize");
                    DefaultDecimalPrecision = ReadInt(connection, "defaultdecimalprecision");
                    DefaultDecimalScale = ReadInt(connection, "defaultdecimalscale");
                    DefaultTimestampScale = ReadInt(connection, "defaulttimestampscale");
                    BooleanColumnSize = ReadInt(connection, "booleancolumnsize");
                    DateTimeColumnSize = ReadInt(connection, "datetimecolumnsize");
                    DateColumnSize = ReadInt(connection, "datecolumnsize");
                    TimeColumnSize = ReadInt(connection, "timecolumnsize");
                    this.LogFile = ResolveLogFile(connection);
                    this.Verbosity = ReadInt(connection, "Verbosity");
                    MaxPrecision = ReadInt(connection, "maxprecision");
                    MaxKeyColumnSize = ReadInt(connection, "MaxKeyColumnSize");
                    Offline = ReadBool(connection, "offline");
                    // The name of the property holding QueryPassthrough can be changed through the
                    // QueryPassthroughProperty setting.
                    QueryPassthrough = ReadBool(connection, ConfigurationLookup.Instance.GetString(SettingKey.QueryPassthroughProperty, "QueryPassthrough"));
                    DisableTelemetry = ReadBool(connection, "DisableTelemetry");
                    // Without a DisableTelemetry property, the environment variable of the same
                    // name is read.
                    if (!DisableTelemetry.HasValue) {
                        DisableTelemetry = ReadEnvironmentBool("DisableTelemetry");
                    }
                    ReturnCatalog = connection.HasOption("ReturnCatalog", true);
                    ReturnSchema = connection.HasOption("ReturnSchema", true);
                    ReturnViewsAsTables = connection.HasOption("ReturnViewsAsTables", false);
                    Tables = connection.ResolveConnection("Tables");
                    Views = connection.ResolveConnection("Views");
                    UpperCaseIdentifiers = connection.HasOption("UpperCaseIdentifiers", false);
                    ConvertDateTimeToGmt = connection.HasOption("convertdatetimetogmt", false);
                    UserDefinedViews = connection.ResolveConnection("UserDefinedViews");
                    loaded = true;
                }
            }

            public void ResetOptions() {
                loaded = false;
            }

            /// <summary>
            /// A relative Logfile without a "://" scheme is combined with the base directory, which
            /// is the location or else the current directory. If combining fails, the value is kept
            /// as given.
            /// </summary>
            private string ResolveLogFile(ConnectionBase connection) {
                string logFile = connection.ResolveConnection("Logfile");
                if (logFile != null && logFile.Length > 0) {
                    if (!StringHelper.IsPathRooted(logFile) && logFile.IndexOf("://") < 0) {
                        try {
                            logFile = StringHelper.CombineFullPath(connection.GetBaseDirectory(), logFile);
                        } catch (Exception) {
                        }
                    }
                }
                return logFile;
            }

            /// <summary>
            /// A missing, empty or unparsable value gives null rather than an exception.
            /// </summary>
            private int? ReadInt(ConnectionBase connection, string name) {
                string text = connection.ResolveConnection(name);
                if (!StringHelper.IsNullOrEmpty(text)) {
                    try {
                        return new int?(StringHelper.ToInt(text, 0));
                    } catch (Exception) {
                    }
                }
                return null;
            }

            /// <summary>
            /// The boolean counterpart of ReadInt: missing, empty or unparsable text gives null.
            /// </summary>
            private bool? ReadBool(ConnectionBase connection, string name) {
                string text = connection.ResolveConnection(name);
                if (!StringHelper.IsNullOrEmpty(text)) {
                    try {
                        return new bool?(StringHelper.ToBool(text, false));
                    } catch (Exception) {
                    }
                }
                return null;
            }

            /// <summary>
            /// Same parsing as ReadBool, applied to a process environment variable.
            /// </summary>
            private bool? ReadEnvironmentBool(string name) {
                string text = Environment.GetEnvironmentVariable(name);
                if (!StringHelper.IsNullOrEmpty(text)) {
                    try {
                        return new bool?(StringHelper.ToBool(text, false));
                    } catch (Exception) {
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Holder for the optional provider objects. Each field is null when its type was not
        /// configured or creating it failed.
        /// </summary>
        internal sealed class ProviderInstances {
            public ISessionScope ValueConverterSet;
            public IFieldMetadata TypeProvider;
            public IQueryProvider SchemaMapping;
            public IColumnSource ValueConverter;
            public ISplitter SqlRewriter;

            public ProviderInstances() {
            }
        }
    }
}
