/*
 * Routes metadata, transaction and query calls for one connection to a data-access implementation
 * chosen by provider name, and supplies the helpers that implementation uses.
 * RealDbDataAccessProxy.Initialize reads the caller's settings and picks the implementation. It
 * records whether catalogs and schemas are reported and, for two provider families, a default
 * schema, then passes on a ProxyConnectionContext of lower-cased settings. Later calls are
 * forwarded, with a null schema replaced by the default and unsupported qualifiers stripped from
 * results. DataAccessPool repeats the same provider choice to build and cache disconnected
 * implementations keyed by provider and settings, DataAccessMessages supplies message text and
 * exceptions, and MultipleResultReader walks the result sets of an executed DbCommand.
 */
namespace App.Records  {
 using System;
using System.Data;
using System.Data.Common;

/// <summary>
/// Wraps one DataAccessBase chosen in Initialize, which must run first. Members that call
/// EnsureAccess throw until it has, while SetParent, GetParent, GetConnectionInfo and IsInitialized
/// instead do nothing or return null or false.
/// </summary>
internal class RealDbDataAccessProxy : DataAccessBase, IDataAccessor {
    /// <summary>
    /// Schema used in place of a null schema argument by the metadata methods; only the
    /// CachedDataAccess and DelegatedDataAccess branches of Initialize set it, and every Initialize
    /// resets it first.
    /// </summary>
    private string defaultSchema;
    /// <summary>
    /// When false, GetSchemaNames returns an empty array and the Strip methods null the catalog in
    /// metadata rows.
    /// </summary>
    private bool supportsCatalogs;
    /// <summary>
    /// When false, GetIndexes returns an empty array and the Strip methods null the schema in
    /// metadata rows.
    /// </summary>
    private bool supportsSchemas;
    /// <summary>
    /// Null until Initialize runs; each later Initialize closes it and assigns a new instance.
    /// </summary>
    private DataAccessBase access = null;
    public RealDbDataAccessProxy() {
    }
    /// <summary>
    /// Safe to call again on the same proxy: any earlier implementation is closed and replaced, and
    /// the flags and default schema are recomputed.
    /// </summary>
    public void Initialize(IConnectionContext context) {
        string providerName = null;
        string schema = null;
        string connectionString = null;
        // Close failures are swallowed so a broken earlier connection cannot block
        // reinitialisation.
        if (this.access != null) {
            try {
                this.access.CloseConnection();
            }
            catch (Exception) {
            }
        }
        // Holds every setting the context lists, keyed by its normalized name; the two schema
        // resolvers read user names and the connection string from this map.
        AccessDictionary<string,string> properties = new AccessDictionary<string,string>();
        StringList names = context.GetSchemaList();
        using (StringEnumerator<string> enumerator = names.GetStringEnumerator()) {
            while (enumerator.MoveNext()) {
                string name = enumerator.Current;
                string value = context.GetSetting(name);
                properties.Put(DataHelper.NormalizeName(name),value);
                // The three steering settings match case-insensitively, so ProviderName and
                // providername both count; if two such names appear, the later value wins.
                if (DataHelper.EqualsIgnoreCase(name,"providername")) {
                    providerName = value;
                }
                else if (DataHelper.EqualsIgnoreCase(name,"schema")) {
                    schema = value;
                }
                else if (DataHelper.EqualsIgnoreCase(name,"connectionstring")) {
                    connectionString = value;
                }
            }
        }
        ConnectionSettings settings = new ConnectionSettings();
        // Cleared before the branch so a default from an earlier Initialize does not survive a
        // change of provider.
        defaultSchema = null;
        // Branches are tried in order and the first Handles that accepts the name wins. An
        // unmatched name starting with System.Data.CData. gets CDataAccess, and any other name
        // gets ProviderDataAccess, which receives the name.
        if (SimpleDataAccess.Handles(providerName)) {
            supportsCatalogs = true;
            supportsSchemas = true;
            this.access = new SimpleDataAccess();
        }
        else if (CachedDataAccess.Handles(providerName)) {
            supportsCatalogs = false;
            supportsSchemas = true;
            // Default schema comes from the explicit schema setting or a user name and is
            // upper-cased unless quoted; see ResolveOracleUserSchema.
            defaultSchema = ResolveOracleUserSchema(connectionString,properties,schema);
            this.access = new CachedDataAccess();
        }
        else if (FileDataAccess.Handles(providerName)) {
            supportsCatalogs = false;
            supportsSchemas = false;
            this.access = new FileDataAccess();
        }
        else if (LocalDataAccess.Handles(providerName)) {
            supportsCatalogs = false;
            supportsSchemas = true;
            this.access = new LocalDataAccess();
        }
        else if (ServerDataAccess.Handles(providerName)) {
            supportsCatalogs = true;
            supportsSchemas = true;
            this.access = new ServerDataAccess();
        }
        else if (DelegatedDataAccess.Handles(providerName)) {
            supportsCatalogs = false;
            supportsSchemas = true;
            defaultSchema = ResolveDb2UserSchema(connectionString,properties,schema);
            this.access = new DelegatedDataAccess();
        }
        else if (ScriptDataAccess.Handles(providerName)) {
            supportsCatalogs = false;
            supportsSchemas = false;
            this.access = new ScriptDataAccess();
        }
        else if (EmbeddedDataAccess.Handles(providerName)) {
            supportsCatalogs = true;
            supportsSchemas = true;
            this.access = new EmbeddedDataAccess();
        }
        else if (providerName.StartsWith("System.Data.CData.")) {
            supportsCatalogs = true;
            supportsSchemas = true;
            this.access = new CDataAccess();
        }
        else {
            supportsCatalogs = true;
            supportsSchemas = true;
            this.access = new ProviderDataAccess(providerName);
        }
        // The implementation sees only these eight settings. SetOrRemove stores them under
        // lower-case keys and leaves out null values.
        SetOrRemove(settings,"convertdatetimetogmt",context.GetSetting("convertdatetimetogmt"));
        SetOrRemove(settings,"DateTimeStringFormat",context.GetSetting("DateTimeStringFormat"));
        SetOrRemove(settings,"BooleanAsBit",context.GetSetting("BooleanAsBit"));
        // Read from the context with ConnectionProperties.QueryPassthroughKey but stored as
        // querypassthrough.
        SetOrRemove(settings,"QueryPassthrough",context.GetSetting(ConnectionProperties.QueryPassthroughKey));
        SetOrRemove(settings,"ignoretypeerrors",context.GetSetting("ignoretypeerrors"));
        SetOrRemove(settings,"providername",providerName);
        SetOrRemove(settings,"connectionstring",connectionString);
        SetOrRemove(settings,"commandtimeout",context.GetSetting("commandtimeout"));
        // The implementation reads these values through ProxyConnectionContext.GetSetting, which
        // lower-cases the requested name, so a lookup in any casing finds them.
        this.access.Initialize(new ProxyConnectionContext(settings,context.GetManagerContext()));
    }
    public void SetParent(IDataAccessor parent) {
        // Before Initialize this silently does nothing instead of throwing.
        bool missing = this.access == null;
        if (!missing) {
        this.access.SetParent(parent);
        }
    }
    public IDataAccessor GetParent() {
        IDataAccessor parent = this.access == null ? null : this.access.GetParent();
        return parent;
    }
    public ConnectionDescriptor GetConnectionInfo() {
        ConnectionDescriptor info = this.access == null ? null : this.access.GetConnectionInfo();
        return info;
    }
    public bool IsInitialized() {
        // False both before Initialize and when the implementation reports it is not initialised.
        bool initialized = this.access != null && this.access.IsInitialized();
        return initialized;
    }
    public void SetTransactionState(bool state) {
        EnsureAccess();
        this.access.SetTransactionState(state);
    }
    /// <summary>
    /// A null schema becomes defaultSchema when one is set, e.g. schema null with defaultSchema
    /// SCOTT sends SCOTT. An empty string is not null and passes unchanged. Unlike the column, key
    /// and view methods, the result is returned without stripping qualifiers.
    /// </summary>
    public CatalogInfo[] GetCatalogs(string catalog,string schema,string table) {
        EnsureAccess();
        CatalogInfo[] result;
        bool keepSchema = schema != null || defaultSchema == null;
        if (!keepSchema) {
        schema = defaultSchema;
        }
        result = this.access.GetCatalogs(catalog,schema,table);
        return result;
    }
    public void BeginTransaction() {
        EnsureAccess();
        this.access.BeginTransaction();
    }
    public void CommitTransaction() {
        EnsureAccess();
        this.access.CommitTransaction();
    }
    public void RollbackTransaction() {
        EnsureAccess();
        this.access.RollbackTransaction();
    }
    public int GetTransactionLevel() {
        EnsureAccess();
        int level = this.access.GetTransactionLevel();
        return level;
    }
    public void SetTimeout(int timeout) {
        EnsureAccess();
        this.access.SetTimeout(timeout);
    }
    public void ReleaseResources() {
    }
    /// <summary>
    /// Returns an empty array without calling the implementation when supportsCatalogs is false, as
    /// for the FileDataAccess branch.
    /// </summary>
    public string[] GetSchemaNames() {
        EnsureAccess();
        string[] names;
        bool unsupported = !supportsCatalogs;
        if (!unsupported) {
        names = this.access.GetSchemaNames();
        }
        else {
        names = new string[0];
        }
        return names;
    }
    /// <summary>
    /// Gated on supportsSchemas, so the FileDataAccess and ScriptDataAccess branches get an empty
    /// array and the implementation is not called.
    /// </summary>
    public IndexDescriptor[] GetIndexes(string table) {
        EnsureAccess();
        IndexDescriptor[] indexes;
        bool unsupported = !supportsSchemas;
        if (!unsupported) {
        indexes = this.access.GetIndexes(table);
        }
        else {
        indexes = new IndexDescriptor[0];
        }
        return indexes;
    }
    /// <summary>
    /// Same default-schema substitution as GetCatalogs. Rows then lose catalog and/or schema per
    /// the flags: with LocalDataAccess (no catalogs, schemas on) each row keeps its schema and its
    /// catalog becomes null.
    /// </summary>
    public TableInfo[] GetColumns(string catalog,string schema,string table) {
        EnsureAccess();
        TableInfo[] items,result;
        bool keepSchema = schema != null || defaultSchema == null;
        if (!keepSchema) {
        schema = defaultSchema;
        }
        items = this.access.GetColumns(catalog,schema,table);
        result = StripTableQualifiers(items,supportsCatalogs,supportsSchemas);
        return result;
    }
    /// <summary>
    /// Same substitution and TableInfo stripping as GetColumns, applied to procedure columns.
    /// </summary>
    public TableInfo[] GetProcedureColumns(string catalog,string schema,string table) {
        EnsureAccess();
        TableInfo[] items,result;
        bool keepSchema = schema != null || defaultSchema == null;
        if (!keepSchema) {
        schema = defaultSchema;
        }
        items = this.access.GetProcedureColumns(catalog,schema,table);
        result = StripTableQualifiers(items,supportsCatalogs,supportsSchemas);
        return result;
    }
    /// <summary>
    /// Same substitution as GetColumns; key rows are stripped by StripKeyQualifiers.
    /// </summary>
    public KeyInfo[] GetPrimaryKeys(string catalog,string schema,string table) {
        EnsureAccess();
        KeyInfo[] items,result;
        bool keepSchema = schema != null || defaultSchema == null;
        if (!keepSchema) {
        schema = defaultSchema;
        }
        items = this.access.GetPrimaryKeys(catalog,schema,table);
        result = StripKeyQualifiers(items,supportsCatalogs,supportsSchemas);
        return result;
    }
    /// <summary>
    /// Same substitution as GetColumns; ColumnInfo rows are stripped by StripColumnQualifiers.
    /// </summary>
    public ColumnInfo[] GetForeignKeys(string catalog,string schema,string table) {
        EnsureAccess();
        ColumnInfo[] items,result;
        bool keepSchema = schema != null || defaultSchema == null;
        if (!keepSchema) {
        schema = defaultSchema;
        }
        items = this.access.GetForeignKeys(catalog,schema,table);
        result = StripColumnQualifiers(items,supportsCatalogs,supportsSchemas);
        return result;
    }
    /// <summary>
    /// Same substitution as GetColumns; the IndexInfo rows returned here are stripped by
    /// StripIndexQualifiers.
    /// </summary>
    public IndexInfo[] GetViews(string catalog,string schema,string table) {
        EnsureAccess();
        IndexInfo[] items,result;
        bool keepSchema = schema != null || defaultSchema == null;
        if (!keepSchema) {
        schema = defaultSchema;
        }
        items = this.access.GetViews(catalog,schema,table);
        result = StripIndexQualifiers(items,supportsCatalogs,supportsSchemas);
        return result;
    }
    public DataReader CreateCommand(CommandInfo command) {
        EnsureAccess();
        DataReader reader = this.access.CreateCommand(command);
        return reader;
    }
    /// <summary>
    /// StatementKind.Cache statements reach the implementation only when IsProviderBacked is true.
    /// Otherwise an EmptyDataReader built with 0 is returned and nothing is executed.
    /// </summary>
    public DataReader CreateReader(CommandInfo command,CommandParameters parameters,int maxRows) {
        EnsureAccess();
        DataReader reader;
        bool passOn = command.GetStatement().GetKind() != StatementKind.Cache || IsProviderBacked();
        if (!passOn) {
        reader = new EmptyDataReader(0);
        }
        else {
        reader = this.access.CreateReader(command,parameters,maxRows);
        }
        return reader;
    }
    public void Open() {
        EnsureAccess();
        this.access.Open();
    }
    public void Disconnect() {
        EnsureAccess();
        this.access.Disconnect();
    }
    public void CloseConnection() {
        EnsureAccess();
        this.access.CloseConnection();
    }
    public DataAccessBase GetUnderlyingAccess() {
        EnsureAccess();
        DataAccessBase underlying = this.access.GetUnderlyingAccess();
        return underlying;
    }
    /// <summary>
    /// Guard used by the forwarding members; throws DataAccessException when Initialize has not yet
    /// created an implementation.
    /// </summary>
    private void EnsureAccess() {
        bool present = !(this.access == null);
        if (!present) {
        throw new DataAccessException("RealDbDataAccessProxy","Unknown DataAccess type.");
        }
    }
    /// <summary>
    /// Replaces each row with a new TableInfo whose catalog and/or schema is null per the flags,
    /// writing back into the same array and returning it. A null array, or both flags true, returns
    /// the input as is.
    /// </summary>
    private TableInfo[] StripTableQualifiers(TableInfo[] items,bool includeCatalog,bool includeSchema) {
        if (items != null && !(includeCatalog && includeSchema)) {
            for (int index = 0; index < items.Length; index++) {
                TableInfo item = items[index];
                items[index] = new TableInfo(includeCatalog ? item.GetCatalog() : null,includeSchema ? item.GetSchema() : null,item.GetTableName(),item.GetColumnName(),item.GetDataType(),item.GetColumnSize(),item.GetOrdinal(),item.IsNullable());
            }
        }
        return items;
    }
    /// <summary>
    /// Same in-place scheme as StripTableQualifiers for foreign-key rows; referenced table and
    /// column are copied unchanged.
    /// </summary>
    private ColumnInfo[] StripColumnQualifiers(ColumnInfo[] items,bool includeCatalog,bool includeSchema) {
        if (items != null && !(includeCatalog && includeSchema)) {
            for (int index = 0; index < items.Length; index++) {
                ColumnInfo item = items[index];
                items[index] = new ColumnInfo(includeCatalog ? item.GetCatalog() : null,includeSchema ? item.GetSchema() : null,item.GetTableName(),item.GetColumnName(),item.GetReferencedTable(),item.GetReferencedColumn());
            }
        }
        return items;
    }
    /// <summary>
    /// Same in-place scheme as StripTableQualifiers; every other KeyInfo property is copied into
    /// the new instance in constructor order.
    /// </summary>
    private KeyInfo[] StripKeyQualifiers(KeyInfo[] items,bool includeCatalog,bool includeSchema) {
        if (items != null && !(includeCatalog && includeSchema)) {
            for (int index = 0; index < items.Length; index++) {
                KeyInfo item = items[index];
                items[index] = new KeyInfo(item.GetColumnName(),item.GetBaseColumnName(),includeCatalog ? item.GetCatalog() : null,includeSchema ? item.GetSchema() : null,item.GetTableName(),item.GetDataType(),item.GetColumnSize(),item.GetPrecision(),item.GetScale(),item.GetOrdinal(),item.IsNullable(),item.IsKey(),item.IsUnique(),item.IsAutoIncrement(),item.IsReadOnly(),item.IsHidden(),item.IsLong(),item.IsRowVersion(),item.IsExpression(),item.IsAliased(),item.GetProviderType(),item.GetDescription(),item.GetDefaultValue(),item.GetTypeName());
            }
        }
        return items;
    }
    /// <summary>
    /// Same in-place scheme as StripTableQualifiers; every other IndexInfo property is copied into
    /// the new instance in constructor order.
    /// </summary>
    private IndexInfo[] StripIndexQualifiers(IndexInfo[] items,bool includeCatalog,bool includeSchema) {
        if (items != null && !(includeCatalog && includeSchema)) {
            for (int index = 0; index < items.Length; index++) {
                IndexInfo item = items[index];
                items[index] = new IndexInfo(item.GetIndexName(),item.GetIndexKind(),includeCatalog ? item.GetCatalog() : null,includeSchema ? item.GetSchema() : null,item.GetTableName(),item.GetColumnName(),item.GetOrdinal(),item.IsUnique(),item.IsPrimary(),item.GetSortOrder(),item.GetCardinality(),item.GetPages(),item.GetFilter(),item.GetTypeName(),item.GetDescription());
            }
        }
        return items;
    }
    /// <summary>
    /// The explicit schema wins over the user or userid entry of properties. A user or userid key
    /// inside a connectionstring entry, when present, then overrides either. Unquoted results are
    /// upper-cased, e.g. db2admin becomes DB2ADMIN; quoted results keep their case.
    /// </summary>
    private string ResolveDb2UserSchema(string connectionString,AccessDictionary<string,string> properties,string schema) {
        if (schema == null) {
            if (properties.ContainsKey("user")) {
                schema = properties.Get("user");
            }
            else if (properties.ContainsKey("userid")) {
                schema = properties.Get("userid");
            }
        }
        // Every property key is scanned, and any key that DataHelper.NameEquals matches to
        // connectionstring is parsed, not just one exact spelling.
        ObjectEnumerator keys = DataHelper.GetKeys<string,string>(properties);
        while (keys.MoveNext()) {
            string key = (string)keys.GetCurrent();
            if (DataHelper.NameEquals(key,"connectionstring")) {
                try {
                    ConnectionSettings parsed = ConnectionStringParser.Parse(properties.Get(key));
                    ObjectEnumerator parsedKeys = parsed.GetKeyEnumerator();
                    while (parsedKeys.MoveNext()) {
                        string parsedKey = (string)parsedKeys.GetCurrent();
                        if (DataHelper.EqualsIgnoreCase(parsedKey,"user") || DataHelper.EqualsIgnoreCase(parsedKey,"userid")) {
                            schema = (string)parsed.Get(parsedKey);
                        }
                    }
                }
                catch (Exception error) {
                    // Parse failures surface as DataAccessException with source DB2DataAccess,
                    // carrying the original error's message.
                    throw new DataAccessException("DB2DataAccess",DataHelper.GetErrorMessage(error));
                }
            }
        }
        if (schema != null) {
            if (schema.StartsWith("\"") && schema.EndsWith("\"")) {
                // A bare pair of quotes (length 2) is kept as is; longer quoted values go through
                // StringHelper.Substring with bounds 1 and Length - 1.
                if (schema.Length > 2) {
                    schema = StringHelper.Substring(schema,1,schema.Length - 1);
                }
            }
            else {
                // ToUpper without arguments uses the current culture's casing rules.
                schema = schema.ToUpper();
            }
        }
        return schema;
    }
    /// <summary>
    /// Same rules as ResolveDb2UserSchema, except the alternate user key is user id with a space
    /// and parse failures report source OracleDataAccess.
    /// </summary>
    private string ResolveOracleUserSchema(string connectionString,AccessDictionary<string,string> properties,string schema) {
        if (schema == null) {
            if (properties.ContainsKey("user")) {
                schema = properties.Get("user");
            }
            else if (properties.ContainsKey("user id")) {
                schema = properties.Get("user id");
            }
        }
        ObjectEnumerator keys = DataHelper.GetKeys<string,string>(properties);
        while (keys.MoveNext()) {
            string key = (string)keys.GetCurrent();
            if (DataHelper.NameEquals(key,"connectionstring")) {
                try {
                    ConnectionSettings parsed = ConnectionStringParser.Parse(properties.Get(key));
                    ObjectEnumerator parsedKeys = parsed.GetKeyEnumerator();
                    while (parsedKeys.MoveNext()) {
                        string parsedKey = (string)parsedKeys.GetCurrent();
                        if (DataHelper.EqualsIgnoreCase(parsedKey,"user") || DataHelper.EqualsIgnoreCase(parsedKey,"user id")) {
                            schema = (string)parsed.Get(parsedKey);
                        }
                    }
                }
                catch (Exception error) {
                    throw new DataAccessException("OracleDataAccess",DataHelper.GetErrorMessage(error));
                }
            }
        }
        if (schema != null) {
            if (schema.StartsWith("\"") && schema.EndsWith("\"")) {
                if (schema.Length > 2) {
                    schema = StringHelper.Substring(schema,1,schema.Length - 1);
                }
            }
            else {
                schema = schema.ToUpper();
            }
        }
        return schema;
    }
    /// <summary>
    /// The three implementations for which CreateReader lets Cache-kind statements run.
    /// </summary>
    private bool IsProviderBacked() {
        return this.access is LocalDataAccess || this.access is ProviderDataAccess || this.access is CDataAccess;
    }
    /// <summary>
    /// Lower-cases the name before use, so DateTimeStringFormat is stored as datetimestringformat.
    /// A null value removes any existing entry instead of storing null.
    /// </summary>
    private static void SetOrRemove(ConnectionSettings settings,string name,string value) {
        string key = name.ToLower();
        if (value == null) {
            if (settings.ContainsKey(key)) {
                settings.Remove(key);
            }
        }
        else {
            settings.Put(key,value);
        }
    }
    }

/// <summary>
/// Gives a data-access implementation its settings and ConnectionOptions through
/// IConnectionContext. GetSetting, GetManagerContext and BuildOptions return data from them, while
/// the database, server, schema-list and provider-info getters return null.
/// </summary>
internal class ProxyConnectionContext : IConnectionContext {
    private ConnectionOptions managerContext;
    private ProviderOptions options;
    private ConnectionSettings settings = new ConnectionSettings();
    /// <summary>
    /// Keeps a reference to the given settings map, so later changes the caller makes to it are
    /// visible through GetSetting.
    /// </summary>
    public ProxyConnectionContext(ConnectionSettings connectionSettings,ConnectionOptions connectionOptions) {
        settings = connectionSettings;
        managerContext = connectionOptions;
    }
    public string GetDatabaseName() {
        string name = null;
        return name;
    }
    public string GetServerName() {
        string name = null;
        return name;
    }
    public StringList GetSchemaList() {
        StringList list = null;
        return list;
    }
    /// <summary>
    /// Lower-cases the requested name to match keys written by SetOrRemove; the name must not be
    /// null.
    /// </summary>
    public string GetSetting(string name) {
        string value = (string)settings.Get(name.ToLower());
        return value;
    }
    public void SetSettingValue(string name,string value) {
        throw new Exception("Not implemented");
    }
    public TableInfo[] GetTables(string catalog,string schema,string table) {
        throw new Exception("Not implemented");
    }
    public TableInfo[] GetColumnList(string catalog,string schema,string table) {
        throw new Exception("Not implemented");
    }
    public KeyInfo[] GetKeyList(string catalog,string schema,string table) {
        throw new Exception("Not implemented");
    }
    public ColumnInfo[] GetViewList(string catalog,string schema,string table) {
        throw new Exception("Not implemented");
    }
    public IndexInfo[] GetIndexList(string catalog,string schema,string table) {
        throw new Exception("Not implemented");
    }
    public void SetDefinition(ColumnDefinition definition) {
    }
    public ColumnDefinition GetDefinition(string name) {
        throw new Exception("Not implemented");
    }
    public ProviderDescriptor GetProviderInfo() {
        ProviderDescriptor info = null;
        return info;
    }
    public ConnectionOptions GetManagerContext() {
        ConnectionOptions context = managerContext;
        return context;
    }
    /// <summary>
    /// Builds options from a clone of ProviderOptions.Default on the first call and caches them.
    /// Later calls return the same instance without rereading settings.
    /// </summary>
    public ProviderOptions BuildOptions() {
        string format;
        ProviderOptions result;
        bool built = !(options == null);
        if (!built) {
        options = ProviderOptions.Default.Clone();
        // Strict conversion comes from the global configuration, not from this connection's
        // settings.
        options.SetStrictConversion(ConfigurationHelper.Current.GetBoolean(ColumnType.StrictConversion,false));
        // The single convertdatetimetogmt setting drives both date-time and time conversion.
        options.SetConvertDateTimeToGmt(this.GetBoolSetting("convertdatetimetogmt",false));
        options.SetConvertTimeToGmt(this.GetBoolSetting("convertdatetimetogmt",false));
        // If FindTimeZone throws, the error is ignored and the clone keeps its existing time zone.
        try {
        options.SetTimeZone(ProviderOptions.FindTimeZone("Current"));
        }
        catch (Exception) {
        }
        // A missing or empty format falls back to a pattern with a literal T, milliseconds and a
        // zzz time-zone offset.
        format = this.GetSetting("DateTimeStringFormat");
        built = !DataHelper.IsNullOrEmpty(format);
        if (!built) {
        format = "yyyy-MM-dd\'T\'HH:mm:ss.fffzzz";
        }
        options.SetDateTimeFormat(format);
        options.SetIgnoredNames(new string[0]);
        options.SetDateKind(ProviderOptions.DateKind.Unspecified);
        options.SetBooleanAsBit(this.GetBoolSetting("BooleanAsBit",false));
        }
        result = options;
        return result;
    }
    /// <summary>
    /// Returns defaultValue when DataHelper.ToBoolean throws on the stored text, so a malformed
    /// value never raises from BuildOptions.
    /// </summary>
    private bool GetBoolSetting(string name,bool defaultValue) {
        try {
        return DataHelper.ToBoolean(this.GetSetting(name),defaultValue);
        }
        catch (Exception) {
        return defaultValue;
        }
    }
    }

/// <summary>
/// Keeps one initialised, disconnected implementation per provider-and-settings key, shared by
/// every caller; reads and writes of the cache lock on the cache object.
/// </summary>
internal class DataAccessPool {
    /// <summary>
    /// Handed to every ProxyConnectionContext that CreateAccess builds.
    /// </summary>
    protected internal ConnectionOptions connectionOptions;
    private AccessDictionary<string,DataAccessBase> accessCache = new AccessDictionary<string,DataAccessBase>();
    public DataAccessPool(ConnectionOptions options) {
        connectionOptions = options;
    }
    /// <summary>
    /// The key is computed before CreateAccess runs, so it reflects the settings as passed in.
    /// Lookup, creation and insertion share one lock, so concurrent callers with the same key get
    /// one instance and CreateAccess runs once per key until ClearCache.
    /// </summary>
    public DataAccessBase GetOrCreateAccess(string providerName,ConnectionSettings settings) {
        string key = BuildCacheKey(providerName,settings);
        DataAccessBase created;
        lock (accessCache) {
            if (accessCache.ContainsKey(key)) {
                return accessCache.Get(key);
            }
            created = CreateAccess(providerName,settings);
            // Disconnect is called before the instance is cached and handed out.
            created.Disconnect();
            accessCache.Put(key,created);
        }
        return created;
    }
    /// <summary>
    /// Virtual, so a subclass can change the choice. The order matches
    /// RealDbDataAccessProxy.Initialize, ending with the System.Data.CData. prefix test and
    /// ProviderDataAccess.
    /// </summary>
    public virtual DataAccessBase CreateAccess(string providerName,ConnectionSettings settings) {
        DataAccessBase created;
        if (SimpleDataAccess.Handles(providerName)) {
            created = new SimpleDataAccess();
        }
        else if (CachedDataAccess.Handles(providerName)) {
            // Writes into the caller's settings map: StoresUpperCaseIdentifiers becomes true only
            // when the caller did not supply it.
            if (!settings.ContainsKey("StoresUpperCaseIdentifiers")) {
                settings.Put("StoresUpperCaseIdentifiers","true");
            }
            created = new CachedDataAccess(providerName);
        }
        else if (FileDataAccess.Handles(providerName)) {
            created = new FileDataAccess();
        }
        else if (LocalDataAccess.Handles(providerName)) {
            created = new LocalDataAccess();
        }
        else if (ServerDataAccess.Handles(providerName)) {
            created = new ServerDataAccess();
        }
        else if (DelegatedDataAccess.Handles(providerName)) {
            created = new DelegatedDataAccess();
        }
        else if (ScriptDataAccess.Handles(providerName)) {
            created = new ScriptDataAccess();
        }
        else if (EmbeddedDataAccess.Handles(providerName)) {
            created = new EmbeddedDataAccess();
        }
        else if (providerName.StartsWith("System.Data.CData.")) {
            created = new CDataAccess();
        }
        else {
            created = new ProviderDataAccess(providerName);
        }
        // An exception from Initialize propagates out of GetOrCreateAccess before anything is
        // cached.
        created.Initialize(new ProxyConnectionContext(settings,connectionOptions));
        return created;
    }
    /// <summary>
    /// Closes every cached instance, ignoring failures so one bad connection does not stop the
    /// rest, then empties the cache; later requests build fresh instances.
    /// </summary>
    public void ClearCache() {
        lock (accessCache) {
            ObjectEnumerator keys = accessCache.GetKeyEnumerator();
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                DataAccessBase cached = accessCache.Get(key);
                try {
                    cached.CloseConnection();
                }
                catch (Exception) {
                }
            }
            accessCache.Clear();
        }
    }
    /// <summary>
    /// Joins the provider name with name='value'; pairs in the order DataHelper.SortStrings
    /// returns, so the settings' enumeration order does not change the key. Provider P with b=2 and
    /// a=1 gives P;a='1';b='2'; before DataHelper.BuildKey. With no provider it starts at a='1',
    /// and with no settings it is just P.
    /// </summary>
    private static string BuildCacheKey(string providerName,ConnectionSettings settings) {
        StringBuilderWrapper key = new StringBuilderWrapper();
        if (!DataHelper.IsNullOrEmpty(providerName)) {
            key.Append(providerName);
        }
        StringBuilderWrapper pairs = new StringBuilderWrapper();
        if (settings != null) {
            StringList names = new StringList();
            ObjectEnumerator keys = settings.GetKeyEnumerator();
            while (keys.MoveNext()) {
                names.Add((string)keys.GetCurrent());
            }
            string[] sortedNames = DataHelper.SortStrings(names.ToStringArray());
            foreach (string name in sortedNames) {
                pairs.Append(name).Append("='").Append((string)settings.Get(name)).Append("';");
            }
        }
        // The semicolon separator is added only when both the provider part and the pairs part are
        // non-empty.
        if (pairs.GetLength() > 0) {
            if (key.GetLength() > 0) {
                key.Append(";");
            }
            key.Append(pairs.ToString());
        }
        return DataHelper.BuildKey(key.ToString());
    }
    }

/// <summary>
/// Message catalogue for data-access errors and log text, reached through the static Instance; each
/// key is default-language text mapped to its display form.
/// </summary>
internal class DataAccessMessages : ResourceBase {
    private AccessDictionary<string,string> translations = null;
    protected internal DataAccessMessages() {
        translations = new AccessDictionary<string,string>();
        translations.Put("The \'{0}\' connection is not opened","The \'{0}\' Connection is not opened");
        translations.Put("The IDataConnection must be set.","The IDataConnection must be set.");
        translations.Put("The \'{0}\' connection open failed: {1}","The \'{0}\' connection open failed: {1}");
        translations.Put("The \'{0}\' data type is not supported.","The \'{0}\' data type is not supported.");
        translations.Put("The query string is empty.","The query string is empty.");
        translations.Put("The merge operation is not supported in {0} data base.","The merge operation is not supported in {0} data base.");
        translations.Put("The drop table operation is not supported in {0} data base.","The drop table operation is not supported in {0} data base.");
        translations.Put("The create temp table operation is not supported in {0} data base.","The create temp table operation is not supported in {0} data base.");
        translations.Put("\'{0}\' operation is not supported in \'{1}\' database.","\'{0}\' operation is not supported in \'{1}\' database.");
        translations.Put("The create \'{0}\' temp table operation failed.","The create \'{0}\' temp table operation failed.");
        translations.Put("Executed query: DROP TABLE [{0}].","Executed query: DROP TABLE [{0}].");
        translations.Put("Failed to drop table [{0}]. Error message: [{1}].","Failed to drop table [{0}]. Error message: [{1}].");
        translations.Put("The value [{0}] for column [{1}] is not suitable for type: [{2}].","The value [{0}] for column [{1}] is not suitable for type: [{2}].");
        translations.Put("Prepared Parameters: {0}.","Prepared Parameters: {0}.");
        translations.Put("[Parameter Column:{0}, DataType:{1}, Value:{2}]","[Parameter Column:{0}, DataType:{1}, Value:{2}]");
        translations.Put("Started transaction","Started transaction");
        translations.Put("Ended transaction","Ended transaction");
        translations.Put("Executing merge from [{0}] to [{1}]","Executing merge from [{0}] to [{1}]");
        translations.Put("Cache server or cache driver does not support batch operations. Using single statements.","Cache server or cache driver does not support batch operations. Using single statements.");
        translations.Put("Column name \'{0}\' does not match the name \'{1}\' found in the cache.","Column name \'{0}\' does not match the name \'{1}\' found in the cache.");
        translations.Put("Column {0} datatype \'{1}\' does not match the datatype found in the cache.","Column {0} datatype \'{1}\' does not match the datatype found in the cache.");
        translations.Put("Column {0} size ({1}) does not match the column size found in the cache ({2}).","Column {0} size ({1}) does not match the column size found in the cache ({2}).");
        translations.Put("Data time [{0}] does not fall within the expected range.","Data time [{0}] does not fall within the expected range.");
        translations.Put("The data type {0} is not supported in DDL statement.","The data type {0} is not supported in DDL statement.");
    }
    /// <summary>
    /// Looks the message up only when language equals ResourceFormatter.DefaultLanguage. Any other
    /// language, or a message with no entry, returns the message unchanged.
    /// </summary>
    public string Localize(string language,string message) {
        string result = message;
        string translated;
        bool otherLanguage = !language.Equals(ResourceFormatter.DefaultLanguage);
        if (!otherLanguage) {
        translated = translations.Get(message);
        bool missing = translated == null;
        if (!missing) {
        result = translated;
        }
        }
        return result;
    }
    /// <summary>
    /// Formats through ResourceFormatter with the shared Instance as the message source.
    /// </summary>
    public static string Format(string message,params object[] arguments) {
        string text = ResourceFormatter.Format(Instance,message,arguments);
        return text;
    }
    /// <summary>
    /// Appends DataAccess to the source, e.g. Cache becomes CacheDataAccess, before
    /// ResourceFormatter builds the exception.
    /// </summary>
    public static DataAccessException CreateException(string source,string message,params object[] arguments) {
        DataAccessException error = ResourceFormatter.CreateException(Instance,AddSuffix(source),message,arguments);
        return error;
    }
    private static string AddSuffix(string source) {
        string name = source + "DataAccess";
        return name;
    }
    /// <summary>
    /// Created during type initialisation; Format and CreateException always use this instance.
    /// </summary>
    public static DataAccessMessages Instance = new DataAccessMessages();
    }

/// <summary>
/// Runs a DbCommand once and exposes its result sets one at a time through a ResultSetReader. A
/// first result without columns is kept only as an affected-row count, and Close also closes the
/// owner's connection.
/// </summary>
internal class MultipleResultReader : DataReader,IMultipleResultSet {
    private OwningAccess owner;
    private DbDataReader reader = null;
    private ResultSetReader resultSet = null;
    /// <summary>
    /// Stays -1 unless the first result had no columns, in which case it takes
    /// DbDataReader.RecordsAffected.
    /// </summary>
    private int recordsAffected = -1;
    private bool convertValues = true;
    protected internal DbCommand command = null;
    /// <summary>
    /// Executes the command immediately, so exceptions from ExecuteReader propagate out of the
    /// constructor.
    /// </summary>
    public MultipleResultReader(DbCommand dbCommand,OwningAccess owningAccess) {
        command = dbCommand;
        owner = owningAccess;
        bool hasResultSet = true;
        int affected = -1;
        DbDataReader dataReader = null;
        dataReader = command.ExecuteReader();
        // FieldCount 0 marks a non-query first result: an UPDATE of 3 rows leaves resultSet null
        // and recordsAffected 3.
        bool hasFields = dataReader.FieldCount > 0;
        if (!hasFields) {
        hasResultSet = false;
        affected = dataReader.RecordsAffected;
        }
        reader = dataReader;
        if (hasResultSet) {
        resultSet = new ResultSetReader(dataReader,-1,owner);
        resultSet.SetConvertValues(convertValues);
        }
        else {
        this.recordsAffected = affected;
        }
    }
    /// <summary>
    /// Returns false without reading when there is no current result set. ResultSetReader failures
    /// are rethrown as DataAccessException with source RealMultipleResultSet.
    /// </summary>
    public bool Read() {
        try {
        if (resultSet != null) {
        return resultSet.Read();
        }
        }
        catch (Exception error) {
        throw new DataAccessException("RealMultipleResultSet",ExceptionHelper.GetMessage(error));
        }
        return false;
    }
    public bool ReadNext() {
        try {
        if (resultSet != null) {
        return resultSet.ReadNext();
        }
        }
        catch (Exception error) {
        throw new DataAccessException("RealMultipleResultSet",ExceptionHelper.GetMessage(error));
        }
        return false;
    }
    /// <summary>
    /// Same null check and exception wrapping as Read; count is passed to ResultSetReader.SkipRows
    /// unchanged.
    /// </summary>
    public bool SkipRows(int count) {
        try {
        if (resultSet != null) {
        return resultSet.SkipRows(count);
        }
        }
        catch (Exception error) {
        throw new DataAccessException("RealMultipleResultSet",ExceptionHelper.GetMessage(error));
        }
        return false;
    }
    /// <summary>
    /// Closes the result set, then the DbDataReader, then the owner's connection. Only a failure in
    /// the last step is wrapped, with source CacheResultSet.
    /// </summary>
    public void Close() {
        bool missing = resultSet == null;
        if (!missing) {
        resultSet.Close();
        }
        reader.Close();
        try {
        owner.CloseConnection();
        }
        catch (Exception error) {
        throw new DataAccessException("CacheResultSet",ExceptionHelper.GetMessage(error));
        }
    }
    /// <summary>
    /// Returns null when there is no current result set.
    /// </summary>
    public KeyInfo[] GetColumnInfo() {
        try {
        if (resultSet != null) {
        return resultSet.GetColumnInfo();
        }
        }
        catch (Exception error) {
        throw new DataAccessException("RealMultipleResultSet",ExceptionHelper.GetMessage(error));
        }
        return null;
    }
    public object GetValue(int column) {
        object value = resultSet.GetValue(column);
        return value;
    }
    public object GetValueAt(int row,int column) {
        object value = resultSet.GetValueAt(row,column);
        return value;
    }
    /// <summary>
    /// Returns 0 when there is no current result set, e.g. after a non-query or past the last
    /// result.
    /// </summary>
    public int GetColumnCount() {
        int count;
        bool missing = resultSet == null;
        if (!missing) {
        count = resultSet.GetColumnCount();
        }
        else {
        count = 0;
        }
        return count;
    }
    /// <summary>
    /// Prefers the current ResultSetReader's count; with no result set it falls back to the value
    /// captured in the constructor.
    /// </summary>
    public int GetRecordsAffected() {
        int count;
        bool missing = resultSet == null;
        if (!missing) {
        count = resultSet.GetRecordsAffected();
        }
        else {
        count = this.recordsAffected;
        }
        return count;
    }
    public void SetOptions(ReaderOptions options) {
    }
    /// <summary>
    /// Advances the shared DbDataReader and wraps the next result in a fresh ResultSetReader. Once
    /// no result remains, resultSet becomes null, so Read returns false and GetColumnCount returns
    /// 0.
    /// </summary>
    public bool NextResultSet() {
        bool hasNext;
        bool finished = reader == null || !reader.NextResult();
        if (!finished) {
        resultSet = new ResultSetReader(reader,-1,owner);
        resultSet.SetConvertValues(convertValues);
        }
        else {
        resultSet = null;
        }
        hasNext = !(resultSet == null);
        return hasNext;
    }
    }

}
