/*
 * Manages one connector connection: it holds the connection's settings and named parameters, opens
 * and closes the session, builds and caches the driver pipeline, and answers metadata, cache,
 * transaction and logging requests on behalf of callers. The constructor loads the connection text
 * into Cache, and later lookups read named values from Parameters, whose keys are normalized by
 * StringUtil.NormalizeKey. Open initializes the connection inside a telemetry span, and Close2
 * disconnects and swaps in a fresh default log writer. Most calls reach the service through
 * GetDriver, which creates the driver once and caches it in ActiveConnection; transaction calls
 * wrap any failure in ConnectorException2. Catalog and schema listings either ask the metadata
 * driver directly or combine a single default entry with entries read from user-defined view
 * sources.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Reflection;

using NetSuiteConnector;


namespace NetSuiteConnector{
  internal partial class DataConnection : IConnectable, Connection, ILogSink {
    /// <summary>
    /// Static map shared by every instance of the class rather than held per connection.
    /// </summary>
    private static LookupTable<string, bool> stringBoolCache;

    /// <summary>
    /// Transport built in the constructor around this connection; GetCacheConnection reads the
    /// cache driver and cache connection string from it.
    /// </summary>
    protected internal Transport Channel;
    /// <summary>
    /// Public command timeout that starts at -1.
    /// </summary>
    public int CommandTimeout = -1;
    protected internal ConnectionSettings Options;
    protected internal MetadataSource Logger;
    /// <summary>
    /// Named connection values keyed by normalized names; the Get and Set property methods read and
    /// write it.
    /// </summary>
    protected internal LookupTable<string, object> Parameters = new LookupTable<string, object>();
    protected internal ConnectionCache Cache = new ConnectionCache();
    /// <summary>
    /// Driver pipeline cached by GetDriver; it stays null until CreateDriver first succeeds.
    /// </summary>
    private WarningNode ActiveConnection;
    /// <summary>
    /// Per-session provider that GetDataProvider returns only while isOpen is true.
    /// </summary>
    private DataProvider sessionState;
    /// <summary>
    /// Current log writer; Close2 closes it when it is a LogEntryWriter and then replaces it with a
    /// fresh default writer.
    /// </summary>
    private ErrorLogger LogWriter;
    private string RawSettings = SettingsDefaults.GetRawSettings();
    private string catalogName;
    /// <summary>
    /// Request key that Log attaches to every scope; it starts as "Q-Id" and SetRequestIdKey can
    /// replace it.
    /// </summary>
    private string RequestIdKey = "Q-Id";
    /// <summary>
    /// Identifier set once by the constructor; it is used for the "_userconnection" lookup, for log
    /// scopes and for the cache settings.
    /// </summary>
    private string userConnectionId = null;
    private string viewsSchemaName;
    /// <summary>
    /// Open flag that selects between cached and freshly built state in GetCatalogName,
    /// GetSchemaName, IsPooled and GetDataProvider.
    /// </summary>
    private bool isOpen = false;
    private DataConnectionEventArgs Tracer = null;
    private ConnectionConfiguration configuration = null;
    private SchemaProviderBase statistics = null;
    private ProfileSettings ProfileSettings = null;
    private TableCache tableCache;
    private ParameterGroups schemaReader;
    private CacheFactory cacheFactory;
    private DataHandler dataHandler;
    private MessageBuilder messageBuilder;
    private ConnectionStringDictionary Properties;
    internal ValueMode EmptyValueMode = ValueMode.Empty;
    internal ValueMode NullValueMode = ValueMode.Null;
    private uint flags;
    private bool isDirty = false;
    private MetadataCache metadataCache;
    private FunctionRegistry CustomFunctions;
    private CultureResolver simpleCommand;
    private CultureResolver ownerCommand;
    private CultureResolver defaultCommand;
    private IStateStore cacheStore;
    /// <summary>
    /// Pattern matching each run of one or more whitespace characters.
    /// </summary>
    private System.Text.RegularExpressions.Regex keyCleaner = new System.Text.RegularExpressions.Regex(@"\s+");
    private ComponentSet Components;
    private ColumnCollection apiCallColumns;
    private MetadataComponent2 reader;
    private ResolvedSource connectionInfo;
    private string userName;
    private string tempName;
    private string connectionString;
    /// <summary>
    /// Explicit catalog; while it is null, GetCatalogName falls back to GetDefaultCatalog.
    /// </summary>
    private string Catalog;
    /// <summary>
    /// Explicit schema; while it is null, GetSchemaName falls back to GetDefaultSchema.
    /// </summary>
    private string Schema;
    private string userViewsPath;
    private string[] HiddenProperties;
    /// <summary>
    /// Static factory shared by all connections and set through SetTokenStoreFactory.
    /// </summary>
    private static TokenStoreFactoryAdapter TokenStoreFactory;
    private OpenConnection TokenStore;
    /// <summary>
    /// Static refresher shared by all connections; GetOAuthRefresher hands it out only when
    /// UsesExternalRefresher is true.
    /// </summary>
    private static OAuthRefresherAdapter OAuthRefresherFactory;
    private bool UsesExternalRefresher;
    private AuthRequestHandler authRequestHandler;
    private ConnectionSetup setup;
    private PseudoColumnSet pseudoColumns;
    private ILogSink logSink;
    private CertificateHelper CertificateStore;

    private static long ElapsedTicks;
    public static uint DefaultFlags;
    public static object SharedInstance;

    /// <summary>
    /// Delegates to the main constructor with null connection text.
    /// </summary>
    public DataConnection() : this(null) {
    }

    ///<summary>Instantiates a new instance of the <see cref="DataConnection"/> class.</summary>
    public DataConnection(string connectionText) {
      // The connection id is created first, so that the objects built after it can already refer
      // to this connection.
      userConnectionId = CreateConnectionId();
      Channel = new Transport(this);
      CustomFunctions = new FunctionRegistry((IConnectable)this);
      metadataCache = null;
      // Parses the supplied connection text into the settings cache, which GetSettings later
      // exposes.
      Cache.Load(connectionText);
      Options = new ConnectionSettings();
      // Starts with every bit of the flag word set.
      flags = System.UInt32.MaxValue;
      pseudoColumns = null;
      // Creates a default writer here so that Log has a writer to use before logging is
      // configured.
      LogWriter = LogSource.CreateDefault();
    }

    public string GetCatalogName() {
      string result;
      // An explicit Catalog wins; otherwise the default is computed, and the current open state is
      // passed along so the lookup can depend on it.
      bool isUnset = Catalog == null;
      if (!(isUnset)) {
        result = Catalog;
      } else {
        result = this.GetDefaultCatalog(isOpen);
      }
      return result;
    }

    public string GetSchemaName() {
      string result;
      // Same fallback rule as GetCatalogName, but for the schema.
      bool isUnset = Schema == null;
      if (!(isUnset)) {
        result = Schema;
      } else {
        result = GetDefaultSchema(isOpen);
      }
      return result;
    }

    public bool IsPooled() {
      // Returns the open flag itself, so a connection counts as pooled exactly while it is open.
      bool result = isOpen;
      return result;
    }

    public virtual void Open() {
      // The span covers both initialization and the log lines; VerifyConnection runs after the
      // span has been disposed.
      ServiceClient span = Telemetry.Instance.StartSpan(TraceNames.Root + ".connect");
      bool skip;
      try {
        span.Start();
        string edition = "";
        // The edition suffix is appended to the open and failure log lines only when the settings
        // cache reports a non-empty edition.
        skip = StringUtil.IsNullOrEmpty(Cache.GetEdition());
        if (!(skip)) {
          edition = " " + StringFormatter.Format("Edition: [{0}].", Cache.GetEdition());
        }

        try {
          // Initializes the connection with whatever connect decision the settings cache returns
          // from ShouldConnect.
          InitializeConnection(GetSettings().ShouldConnect());
        } catch (System.Exception ex) {
          // On failure, diagnostics are logged at level 0, the two logging environment variables
          // are reported, and Close2 releases any partial state before the exception leaves.
          Log(0, LogCategory.Connection, "Failed to open {0} connection. Version: [{1}].{2}", "NetSuite", "24.0.9175.0", edition);
          Log(0, LogCategory.Connection, "Connection String: {0}", GetLogConnectionString());
          WarnEnvironmentVariable("EVDEFEN_LOG_FILE");
          WarnEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
          Close2();
          // A ConnectorException2 is rethrown unchanged so its own code and message survive; any
          // other exception is wrapped with code "ConnectionException".
          skip = !(ex is ConnectorException2);
          if (!(skip)) {
            throw;
          }
          throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
        }

        // Reached only after a successful initialization, because the catch block above always
        // throws.
        Log(1, LogCategory.Connection, StringFormatter.Format("Opened {0} connection. Version: {1}. Git: {2}.", "NetSuite", "24.0.9175.0", "671f3e04809e5b1d6f193d4a66a86c7b633c3a05") + edition);
        Log(1, LogCategory.Connection, StringFormatter.Format("Connection String: {0}", GetLogConnectionString()));
        WarnEnvironmentVariable("EVDEFEN_LOG_FILE");
        WarnEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
        // Writes the three lines returned by StringUtil.GetDiagnosticLines to the log at level 1.
        string[] lines = StringUtil.GetDiagnosticLines(3);
        for (int index = 0; index < lines.Length; index++) {
          string line = lines[index];
          Log(1, LogCategory.Connection, line);
        }
      }

      finally {
        skip = span == null;
        if (!skip) {
          ((System.IDisposable)span).Dispose();
        }
      }

      // With ConnectOnOpen set to true, Open also checks the connection at once through
      // VerifyConnection; a missing or unparsable value counts as false.
      skip = !GetBoolSetting("ConnectOnOpen", false);
      if (!skip) {
        this.VerifyConnection();
      }
    }

    public virtual void Close2() {
      ServiceClient span = Telemetry.Instance.StartSpan(TraceNames.Root + ".disconnect");
      bool skip;
      try {
        try {
          // Disconnect and Close run only when the connection is open, so calling Close2 on a
          // closed connection just logs and resets the writer.
          skip = !isOpen;
          if (!skip) {
            Disconnect();
            Close();
          }
        }
        catch (System.Exception ex) {
          Log(1, LogCategory.Connection, "Failed to close {0} connection. {1}", "NetSuite", StringUtil.GetErrorMessage(ex));
          // Every close failure is wrapped, including one that is already a ConnectorException2,
          // unlike Open, which keeps those unchanged.
          throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
        }

        Log(1, LogCategory.Connection, StringFormatter.Format("Closed {0} connection", "NetSuite"));
        skip = LogWriter == null;
        if (!(skip)) {
          // Only a LogEntryWriter is closed explicitly, but the writer is replaced with a default
          // one whatever its type.
          skip = !(LogWriter is LogEntryWriter);
          if (!(skip)) {
            ((LogEntryWriter)LogWriter).Close();
          }

          LogWriter = LogSource.CreateDefault();
        }
      }
      finally {
        skip = span == null;
        if (!skip) {
          ((System.IDisposable)span).Dispose();
        }
      }
    }

    public void VerifyConnection() {
      // Verifies through the view-aware driver, so configured user-defined view sources take part
      // in the check.
      WarningNode driver = GetViewAwareDriver();
      try {
        driver.Verify();
      }
      catch (System.Exception ex) {
        // The failure is logged at level 2 under the error category before it is rethrown or
        // wrapped.
        LogWriter.Log(2, LogCategory.Errors, ex);
        bool wrap = !(ex is ConnectorException2);
        if (!(wrap)) {
          throw;
        }
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public void CloseChain() {
      WarningNode node = GetDriver();
      try {
        // Walks the driver chain through GetNext, releases the first ThrottleHandler it meets and
        // stops there; the loop body runs only for nodes that have a successor.
        while (!(node.GetNext() == null)) {
          bool notThrottle = !(node is ThrottleHandler);
          if (!(notThrottle)) {
            ((ThrottleHandler)node).Release();
            break;
          }
          node = node.GetNext();
        }
      }
      catch (System.Exception ex) {
        // GetDriver is outside the try, so only failures from walking the chain or releasing are
        // wrapped here.
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    private bool IsExternalToken(string value) {
      bool result = !(StringUtil.IsNullOrEmpty(value)) && StringUtil.StartsWith(value, "externalToken://", true);
      return result;
    }

    private string GetExternalTokenSource() {
      string sourceName = null;
      string source = null;
      // The mapping array holds pairs, a key followed by a property name, so the loop steps by two
      // and reads the name from the odd slot; for {"a","PropA","b","PropB"} it checks PropA and
      // then PropB.
      string[] mappings = this.GetStringArraySetting(ConnectionFeature.ExternalTokenProperties);
      bool hasMappings = mappings != null;
      if (hasMappings) {
        for (int index = 0; index < mappings.Length; index = index + 2) {
          string propertyName = mappings[index + 1];
          // Mapped properties are read as raw values, whereas the two location properties below go
          // through GetStringProperty.
          string value = GetStringValue(propertyName);
          bool isToken = IsExternalToken(value);
          if (isToken) {
            // The first token-valued property is remembered together with its name, so that a
            // later mismatch can report both properties.
            bool isFirst = StringUtil.IsNullOrEmpty(source);
            if (isFirst) {
              sourceName = propertyName;
              source = value;
            } else {
              isFirst = source.Equals(value);
              if (!(isFirst)) {
                string code = "ConnectionException";
                string message = "externalToken:// properties '{0}' and '{1}' have different values";
                object[] args = new object[] {sourceName, propertyName};
                throw MessageFormatter.CreateException(code, message, args);
              }
            }
          }
        }
      }

      string credentials = GetStringProperty("credentialslocation");
      bool credentialsIsToken = IsExternalToken(credentials);
      if (credentialsIsToken) {
        bool isFirst = StringUtil.IsNullOrEmpty(source);
        if (isFirst) {
          sourceName = "credentialslocation";
          source = credentials;
        } else {
          isFirst = source.Equals(credentials);
          if (!(isFirst)) {
            string code = "ConnectionException";
            string message = "externalToken:// properties '{0}' and '{1}' have different values";
            object[] args = new object[] {sourceName, "credentialslocation"};
            throw MessageFormatter.CreateException(code, message, args);
          }
        }
      }

      string oauthSettings = GetStringProperty("OAuthSettingsLocation");
      bool oauthIsToken = IsExternalToken(oauthSettings);
      if (oauthIsToken) {
        bool isFirst = StringUtil.IsNullOrEmpty(source);
        if (isFirst) {
          sourceName = "OAuthSettingsLocation";
          source = oauthSettings;
        } else {
          isFirst = source.Equals(oauthSettings);
          if (!(isFirst)) {
            string code = "ConnectionException";
            string message = "externalToken:// properties '{0}' and '{1}' have different values";
            object[] args = new object[] {sourceName, "OAuthSettingsLocation"};
            throw MessageFormatter.CreateException(code, message, args);
          }
        }
      }

      // Converts a null source into an empty string for callers.
      string result = StringUtil.DefaultIfEmpty(source, "");
      return result;
    }

    /// <summary>
    /// Builds the token source from location keys to property values; the keys are the even mapping
    /// entries plus "credentials" and "oauth", and properties that are empty or unset are left out.
    /// </summary>
    private OpenConnection CreateTokenStore() {
      LookupTable<string, string> locations = new LookupTable<string, string>();
      string[] mappings = this.GetStringArraySetting(ConnectionFeature.ExternalTokenProperties);
      bool hasMappings = mappings != null;
      if (hasMappings) {
        for (int index = 0; index < mappings.Length; index = index + 2) {
          string propertyName = mappings[index + 1];
          string value = GetStringProperty(propertyName);
          bool isEmpty = StringUtil.IsNullOrEmpty(value);
          if (!(isEmpty)) {
            // Here the key is the mapping's own key, not the property name used to read the value.
            locations.Put(mappings[index], value);
          }
        }
      }

      string credentials = GetStringProperty("credentialslocation");
      bool noCredentials = StringUtil.IsNullOrEmpty(credentials);
      if (!(noCredentials)) {
        locations.Put("credentials", credentials);
      }

      string oauthSettings = GetStringProperty("OAuthSettingsLocation");
      bool noOAuthSettings = StringUtil.IsNullOrEmpty(oauthSettings);
      if (!(noOAuthSettings)) {
        locations.Put("oauth", oauthSettings);
      }

      OpenConnection store = new ExternalTokenSource(this, locations);
      return store;
    }

    public OpenConnection GetTokenStore() {
      OpenConnection store = TokenStore;
      return store;
    }

    public OAuthBase GetOAuthRefresher() {
      // The shared static refresher is handed out only when this connection is flagged to use an
      // external refresher; otherwise the result is null.
      OAuthBase refresher = UsesExternalRefresher ? OAuthRefresherFactory : null;
      return refresher;
    }

    public static void SetTokenStoreFactory(TokenStoreFactoryAdapter factory) {
      TokenStoreFactory = factory;
    }

    public static void SetOAuthRefresherFactory(OAuthRefresherAdapter factory) {
      OAuthRefresherFactory = factory;
    }

    /// <summary>
    /// Builds the visible connection-property descriptions for a provider, using "ado" when the
    /// provider is null or empty.
    /// </summary>
    public static ConnectionPropertyInfo[] GetPropertyInfos(string provider) {
      bool hasValue = !(StringUtil.IsNullOrEmpty(provider));
      if (!(hasValue)) {
        provider = "ado";
      }

      ConfigSection section = DriverMetadata.GetProvider(provider);
      hasValue = !(section == null);
      if (!(hasValue)) {
        // An unknown provider gives an empty array rather than null.
        return new ConnectionPropertyInfo[0];
      }

      ItemList<ConnectionPropertyInfo> infos = new ItemList<ConnectionPropertyInfo>();
      while (section.Read()) {
        string requiredText = section.GetValue(6);
        string lengthText = section.GetValue(11);
        string precisionText = section.GetValue(10);
        string visibleText = section.GetValue(8);
        // Rows whose visible column is empty or does not parse as true are skipped, because ToBool
        // is given a default of false.
        hasValue = StringUtil.ToBool(visibleText, false);
        if (!(hasValue)) {
          continue;
        }

        bool required = false;
        hasValue = StringUtil.IsNullOrEmpty(requiredText);
        if (!(hasValue)) {
          try {
            // Parse failures are swallowed, so a bad value leaves the default: required stays
            // false, length stays 255 and precision stays 65535.
            required = StringUtil.ParseBool(requiredText, false);
          }
          catch (System.Exception) {
          }

        }

        int length = 255;
        hasValue = StringUtil.IsNullOrEmpty(lengthText);
        if (!(hasValue)) {
          try {
            length = StringUtil.ParseInt(lengthText, 255);
          }
          catch (System.Exception) {
          }

        }

        // An empty precision text keeps 65535; a non-empty text goes through ParseInt with 255 as
        // the fallback value.
        int precision = 65535;
        hasValue = StringUtil.IsNullOrEmpty(precisionText);
        if (!(hasValue)) {
          try {
            precision = StringUtil.ParseInt(precisionText, 255);
          }
          catch (System.Exception) {
          }

        }

        infos.Add(new ConnectionPropertyInfo(section.GetValue(0), section.GetValue(7), section.GetValue(1), section.GetValue(2), section.GetValue(3), section.GetValue(5), section.GetValue(4), section.GetValue(15), section.GetValue(16), section.GetValue(17), required, length, precision));
      }

      // Results are ordered by ConnectionPropertyInfo.Compare before the array is built.
      infos.Sort(new System.Comparison<ConnectionPropertyInfo>(ConnectionPropertyInfo.Compare));
      ConnectionPropertyInfo[] result = infos.ToArray(typeof (ConnectionPropertyInfo));
      return result;
    }

    public CatalogInfo[] GetCatalogs() {
      // The metadata driver answers directly when DriverCatalogs is true or when the settings
      // cache uses driver metadata.
      bool flag = !GetBoolSettingOrDefault(ConnectionFeature.DriverCatalogs, false) && !(Cache.UsesDriverMetadata());
      if (!(flag)) {
        CatalogInfo[] driverCatalogs = GetMetadataDriver().GetCatalogs();
        return driverCatalogs;
      }

      // Options are reloaded from this connection on every call, so the catalog support flag
      // reflects the current settings.
      Options.Load(this);
      bool supported = Options.SupportsCatalogs;
      if (!(supported)) {
        return new CatalogInfo[0];
      }

      // The first entry is always the connection's own catalog, and view catalogs are appended
      // after it.
      CatalogInfo[] defaults = {new CatalogInfo(GetCatalogName(), null)};
      CatalogInfo[] views = null;

      // View sources are read only when a user-defined views path is set and driver metadata is
      // not in use.
      flag = Cache.UsesDriverMetadata() || StringUtil.IsNullOrEmpty(GetUserDefinedViewsPath());
      if (!(flag)) {
        UserViewDriver viewDriver = new UserViewDriver(this, null);
        flag = GetPropertyValue("UserDefinedViewsStore") == null;
        if (!(flag)) {
          object store = GetPropertyValue("UserDefinedViewsStore");
          // When a store object is present it is added as a source before the file source.
          viewDriver.AddSource(new ViewStoreSource(this, store));
        }

        viewDriver.AddSource(FileViewSource.Create(this, GetUserDefinedViewsPath()));
        flag = !viewDriver.HasViews();
        if (!(flag)) {
          views = viewDriver.GetCatalogs();
        }
      }

      flag = views == null;
      if (flag) {
        return defaults;
      }

      CatalogList merged = new CatalogList(defaults);
      foreach(CatalogInfo view in views) {
        // A view catalog is added only if no catalog of that name is already listed, so duplicates
        // from the view sources collapse into one entry.
        flag = !(merged.IndexOf(view.GetName()) == -1);
        if (!(flag)) {
          merged.Add(view);
        }
      }

      CatalogInfo[] result = merged.ToArray();
      return result;
    }

    public TableMetadata[] GetSchemas(string catalog) {
      string effectiveCatalog = catalog;
      // Unless IgnoreDefaultCatalog is set, an empty catalog argument is replaced by the default
      // catalog, provided that default is not empty itself.
      bool ignoreDefault = IsBoolSetting(ConnectionFeature.IgnoreDefaultCatalog);
      if (!(ignoreDefault)) {
        bool keep = !(StringUtil.IsNullOrEmpty(effectiveCatalog)) || StringUtil.IsNullOrEmpty(GetCatalogName());
        if (!(keep)) {
          effectiveCatalog = GetCatalogName();
        }
      }

      bool flag = !GetBoolSettingOrDefault(ConnectionFeature.DriverSchemas, false) && !(Cache.UsesDriverMetadata());
      if (!(flag)) {
        TableMetadata[] schemas = GetMetadataDriver().GetSchemas(effectiveCatalog);
        // When a SchemaFilter is set, it is a comma-separated list, and the driver's schemas are
        // kept when their name matches an entry, compared with case ignored.
        bool noFilter = StringUtil.IsNullOrEmpty(Options.SchemaFilter);
        if (!(noFilter)) {
          string[] filters = StringUtil.Split(Options.SchemaFilter, ",");
          TableInfoList matches = new TableInfoList();
          int schemaCount = schemas.Length;
          int schemaIndex = (int)0;
          while (schemaIndex < schemaCount) {
            TableMetadata schema = schemas[schemaIndex];
            int filterCount = filters.Length;
            int filterIndex = (int)0;
            while (filterIndex < filterCount) {
              string filter = filters[filterIndex];
              bool matches2 = StringUtil.EqualsIgnoreCase(filter, schema.GetSchema());
              if (matches2) {
                matches.Add(schema);
              }

              filterIndex += 1;
            }

            schemaIndex += 1;
          }

          TableMetadata[] filtered = matches.ToArray();
          return filtered;
        } else {
          return schemas;
        }
      }

      Options.Load(this);
      string schemaName = GetSchemaName();
      // When UppercaseSchemas is set, the schema name is normalized through
      // StringUtil.NormalizeCase before it is listed.
      schemaName = Options.UppercaseSchemas ? StringUtil.NormalizeCase(schemaName) : schemaName;
      // The catalog or schema part of the default entry is null when the options say that part is
      // not supported.
      TableMetadata[] defaults = {new TableMetadata(Options.SupportsCatalogs ? effectiveCatalog : null, Options.SupportsSchemas ? schemaName : null, null)};
      TableMetadata[] views = null;

      flag = Cache.UsesDriverMetadata() || StringUtil.IsNullOrEmpty(GetUserDefinedViewsPath());
      if (!(flag)) {
        UserViewDriver viewDriver = new UserViewDriver(this, null);
        flag = GetPropertyValue("UserDefinedViewsStore") == null;
        if (!(flag)) {
          object store = GetPropertyValue("UserDefinedViewsStore");
          viewDriver.AddSource(new ViewStoreSource(this, store));
        }

        viewDriver.AddSource(FileViewSource.Create(this, GetUserDefinedViewsPath()));
        flag = !viewDriver.HasViews();
        if (!(flag)) {
          views = viewDriver.GetSchemas();
        }
      }

      flag = views == null;
      if (flag) {
        return defaults;
      }

      TableInfoList merged = new TableInfoList(defaults);
      foreach(TableMetadata view in views) {
        // View entries are merged by the pair of catalog and schema, so a pair that is already
        // listed is not added again.
        flag = !(merged.FindIndex(view.GetCatalog(), view.GetSchema()) == -1);
        if (!(flag)) {
          merged.Add(view);
        }
      }

      TableMetadata[] result = merged.ToArray();
      return result;
    }

    /// <summary>
    /// Gets detailed, uncached table metadata limited to the table types reported by the metadata
    /// reader.
    /// </summary>
    public virtual RecordMetadata[] GetTables(string catalog, string schema, string table) {
      TableQueryOptions options = new TableQueryOptions();
      options.UseCache = false;
      options.Detailed = true;
      options.IncludeDescriptions = false;
      options.Strict = false;
      MetadataComponent2 metadataReader = GetReader();
      RecordMetadata[] result = QueryTables(catalog, schema, table, metadataReader.GetTableTypes(), options);
      return result;
    }

    public virtual RecordMetadata[] GetViews(string catalog, string schema, string table) {
      TableQueryOptions options = new TableQueryOptions();
      options.UseCache = false;
      options.Detailed = true;
      options.IncludeDescriptions = false;
      options.Strict = false;
      MetadataComponent2 metadataReader = GetReader();
      RecordMetadata[] result = QueryTables(catalog, schema, table, metadataReader.GetViewTypes(), options);
      return result;
    }

    /// <summary>
    /// Passing null table types and Detailed set to false asks QueryTables for every table kind in
    /// a light form.
    /// </summary>
    public virtual RecordMetadata[] GetAllTables(string catalog, string schema, string table) {
      TableQueryOptions options = new TableQueryOptions();
      options.UseCache = false;
      options.Detailed = false;
      options.IncludeDescriptions = false;
      options.Strict = false;
      RecordMetadata[] result = QueryTables(catalog, schema, table, (string[])null, options);
      return result;
    }

    /// <summary>
    /// Returns detailed column metadata that includes hidden columns.
    /// </summary>
    public virtual ColumnDefinition2[] GetColumns(string catalog, string schema, string table) {
      ColumnQueryOptions options = new ColumnQueryOptions();
      options.ForCollection = false;
      options.Detailed = true;
      options.IncludeHidden = true;
      options.Strict = false;
      ColumnDefinition2[] result = QueryColumns(catalog, schema, table, options);
      return result;
    }

    public virtual IndexMetadata[] GetIndexes(string catalog, string schema, string table) {
      IndexQueryOptions options = new IndexQueryOptions();
      options.Unique = false;
      options.Approximate = false;
      options.Detailed = false;
      options.Strict = false;
      IndexMetadata[] result = QueryIndexes(catalog, schema, table, options);
      return result;
    }

    public virtual KeyMetadata[] GetKeys(string catalog, string schema, string table) {
      KeyQueryOptions options = new KeyQueryOptions();
      KeyMetadata[] result = QueryKeys(catalog, schema, table, options);
      return result;
    }

    public virtual ProcedureMetadata[] GetProcedures(string catalog, string schema, string procedure) {
      ProcedureQueryOptions options = new ProcedureQueryOptions();
      options.UseCache = false;
      options.Detailed = true;
      options.IncludeDescriptions = false;
      options.Strict = false;
      ProcedureMetadata[] result = QueryProcedures(catalog, schema, procedure, options);
      return result;
    }

    public virtual ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure) {
      ParameterQueryOptions options = new ParameterQueryOptions();
      options.ForCommand = false;
      options.Detailed = true;
      options.IncludeOutput = true;
      options.Strict = false;
      ParameterInfo2[] result = QueryParameters(catalog, schema, procedure, options);
      return result;
    }

    public virtual ParameterInfo2[] GetInputParameters(string catalog, string schema, string procedure) {
      ParameterQueryOptions options = new ParameterQueryOptions();
      options.ForCommand = false;
      options.Detailed = true;
      options.IncludeOutput = false;
      options.Strict = false;
      ParameterInfo2[] result = QueryParameters(catalog, schema, procedure, options);
      return result;
    }

    public virtual ProcedureMetadata[] GetFunctions(string catalog, string schema, string function) {
      FunctionQueryOptions options = new FunctionQueryOptions();
      options.UseCache = false;
      options.Detailed = true;
      options.IncludeDescriptions = false;
      ProcedureMetadata[] result = QueryFunctions(catalog, schema, function, options);
      return result;
    }

    public virtual ParameterInfo2[] GetFunctionParameters(string catalog, string schema, string function) {
      FunctionParameterQueryOptions options = new FunctionParameterQueryOptions();
      options.UseCache = false;
      options.Detailed = true;
      options.IncludeDescriptions = false;
      ParameterInfo2[] result = QueryFunctionParameters(catalog, schema, function, options);
      return result;
    }

    /// <summary>
    /// Delegates with detailed set to false.
    /// </summary>
    public ColumnCatalog GetTableCatalog(string catalog, string schema, string table) {
      ColumnCatalog result = GetTableCatalog(catalog, schema, table, false);
      return result;
    }

    public ColumnCatalog GetTableCatalog(string catalog, string schema, string table, bool detailed) {
      TableQueryOptions options = new TableQueryOptions();
      // Unlike GetTables, caching and descriptions here follow the CacheMetadata and
      // IncludeDescriptions settings, both of which default to true.
      options.UseCache = GetBoolSettingOrDefault(ConnectionFeature.CacheMetadata, true);
      options.Detailed = detailed;
      options.IncludeDescriptions = ProviderBootstrap.Properties.GetBool(ConnectionFeature.IncludeDescriptions, true);
      try {
        MetadataComponent2 metadataReader = GetReader();
        return new ColumnCatalog(QueryTables(catalog, schema, table, metadataReader.GetTableTypes(), options));
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public ColumnCatalog GetViewCatalog(string catalog, string schema, string table) {
      ColumnCatalog result = GetViewCatalog(catalog, schema, table, false);
      return result;
    }

    /// <summary>
    /// Same as GetTableCatalog, but limited to the view types reported by the metadata reader.
    /// </summary>
    public ColumnCatalog GetViewCatalog(string catalog, string schema, string table, bool detailed) {
      TableQueryOptions options = new TableQueryOptions();
      options.UseCache = GetBoolSettingOrDefault(ConnectionFeature.CacheMetadata, true);
      options.Detailed = detailed;
      options.IncludeDescriptions = ProviderBootstrap.Properties.GetBool(ConnectionFeature.IncludeDescriptions, true);
      try {
        MetadataComponent2 metadataReader = GetReader();
        return new ColumnCatalog(QueryTables(catalog, schema, table, metadataReader.GetViewTypes(), options));
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public ProcedureInfoList GetProcedureList(string catalog, string schema, string procedure) {
      ProcedureInfoList result = OpenSchemaReader(catalog, schema, procedure, false);
      return result;
    }

    /// <summary>
    /// Builds command-oriented parameter info that includes output parameters; GetInputCommandInfo
    /// below differs only in leaving them out.
    /// </summary>
    public CommandInfo GetProcedureCommandInfo(string catalog, string schema, string procedure) {
      ParameterQueryOptions options = new ParameterQueryOptions();
      options.ForCommand = true;
      options.Detailed = false;
      options.IncludeOutput = true;
      try {
        return new CommandInfo(QueryParameters(catalog, schema, procedure, options));
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public CommandInfo GetInputCommandInfo(string catalog, string schema, string procedure) {
      ParameterQueryOptions options = new ParameterQueryOptions();
      options.ForCommand = true;
      options.Detailed = false;
      options.IncludeOutput = false;
      try {
        return new CommandInfo(QueryParameters(catalog, schema, procedure, options));
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public ColumnCollection GetColumnCollection(string catalog, string schema, string table) {
      // Hidden columns are included by default.
      ColumnCollection result = GetColumnCollection(catalog, schema, table, true);
      return result;
    }

    public ColumnCollection GetColumnCollection(string catalog, string schema, string table, bool includeHidden) {
      // A non-null table name is first unescaped with DateTimeConstants.Unescape before the
      // columns are queried.
      table = table != null ? DateTimeConstants.Unescape(table) : table;
      ColumnQueryOptions options = new ColumnQueryOptions();
      options.ForCollection = true;
      options.Detailed = false;
      options.IncludeHidden = includeHidden;
      try {
        return new ColumnCollection(QueryColumns(catalog, schema, table, options));
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public ReferenceColumnSet GetReferenceColumns(string catalog, string schema, string table) {
      ColumnCollection columns = GetColumnCollection(catalog, schema, table);
      ItemList<ColumnDefinition2> references = new ItemList<ColumnDefinition2>();
      for (int index = 0; index < columns.GetCount(); index += 1) {
        ColumnDefinition2 column = columns.GetAt(index);
        bool isForeignKey = column.IsForeignKey();
        string reference = column.GetReference();
        bool hasReference = !(StringUtil.IsNullOrEmpty(reference));
        // A non-empty reference must contain a dot to separate table and column, as in
        // "Orders.Id"; a reference with no dot throws.
        bool valid = !(hasReference) || !(reference.IndexOf('.') == -1);
        if (!(valid)) {
          string code = "ConnectionException";
          string message = "Reference [{0}] does not contain table name and column name.";
          object[] args = new object[] {reference};
          throw MessageFormatter.CreateException(code, message, args);
        }

        // Columns that are foreign keys or carry a reference are collected, and all others are
        // skipped.
        valid = !(isForeignKey) && !(hasReference);
        if (!(valid)) {
          references.Add(column);
        }
      }

      ReferenceColumnSet result = new ReferenceColumnSet(references.ToArray(typeof (ColumnDefinition2)));
      return result;
    }

    public ParameterGroups GetSchemaReader() {
      ParameterGroups result;
      // The field is not assigned here, so while it is null every call returns a newly built
      // ParameterGroups.
      bool exists = !(schemaReader == null);
      if (!(exists)) {
        result = new ParameterGroups(this);
      } else {
        result = schemaReader;
      }
      return result;
    }

    ///<summary>Returns the cache manager.</summary>
    ///<param name="exclusive">true to return a new instance, otherwise false.</param>
    public CacheConnection GetCacheConnection(bool exclusive) {
      // The factory is created on first use and reused on later calls.
      bool exists = !(cacheFactory == null);
      if (!(exists)) {
        cacheFactory = new CacheFactory(this);
      }

      // Both the cache driver and the cache connection string must be non-empty; if either is
      // missing, a CacheException tells which property to set.
      string cacheDriver = GetTransport().GetCacheDriver();
      bool configured = !(StringUtil.IsNullOrEmpty(cacheDriver));
      if (!(configured)) {
        throw MessageFormatter.CreateException("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.");
      }

      string cacheConnectionString = GetTransport().GetCacheConnection();
      configured = !(StringUtil.IsNullOrEmpty(cacheConnectionString));
      if (!(configured)) {
        throw MessageFormatter.CreateException("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.");
      }

      ConnectionStringDictionary settings = new ConnectionStringDictionary();
      CacheOptions cacheOptions = GetCacheOptions();
      // Numbers and booleans are passed as text through string concatenation, so a boolean becomes
      // "True" or "False".
      AddCacheProperty(settings, "storegmtdatetime", cacheOptions.StoreGmtDateTime + "");
      AddCacheProperty(settings, "datetimestringformat", GetStringProperty("DateTimeStringFormat"));
      AddCacheProperty(settings, "booleanasbit", GetStringProperty("BooleanAsBit"));
      AddCacheProperty(settings, "ignoretypeerrors", GetStringProperty("ignoretypeerrors"));
      AddCacheProperty(settings, "verbosity", GetStringProperty("Verbosity"));
      AddCacheProperty(settings, "providername", cacheDriver);
      AddCacheProperty(settings, "connectionstring", cacheConnectionString);
      AddCacheProperty(settings, "commandtimeout", cacheOptions.CommandTimeout + "");
      AddCacheProperty(settings, "tablenamemaxsize", cacheOptions.TableNameMaxSize + "");
      AddCacheProperty(settings, "replaceinvaliddateswithnull", cacheOptions.ReplaceInvalidDatesWithNull + "");
      AddCacheProperty(settings, "bytespercharacter", cacheOptions.BytesPerCharacter + "");
      AddCacheProperty(settings, "userconnectionid", GetUserConnectionId());
      AddCacheProperty(settings, "storevalueascaesensitive", "" + GetBoolSettingOrDefault(ConnectionFeature.CaseSensitiveValues, false));
      // The identifier-case settings are passed only when the cache options mark them as
      // specified.
      configured = !(cacheOptions.LowercaseSpecified);
      if (!(configured)) {
        AddCacheProperty(settings, "storeslowercaseidentifiers", cacheOptions.StoresLowercaseIdentifiers + "");
      }

      configured = !(cacheOptions.UppercaseSpecified);
      if (!(configured)) {
        AddCacheProperty(settings, "storesuppercaseidentifiers", cacheOptions.StoresUppercaseIdentifiers + "");
      }

      AddCacheProperty(settings, "schema", GetCacheSchema());
      configured = !(exclusive);
      CacheConnection result;
      // exclusive set to true asks the factory for a new instance; otherwise the factory's shared
      // instance is used.
      if (!(configured)) {
        result = cacheFactory.CreateExclusive(cacheDriver, settings);
      } else {
        result = cacheFactory.GetShared(cacheDriver, settings);
      }

      return result;
    }

    public LookupTable<string, ColumnCollection> GetResultColumns(StatementMetadata statement) {
      // Uses the connection's pseudo columns.
      LookupTable<string, ColumnCollection> result = GetResultColumns(statement, GetPseudoColumns());
      return result;
    }

    public LookupTable<string, ColumnCollection> GetResultColumns(StatementMetadata statement, PseudoColumnSet pseudo) {
      // A null statement gives an empty table instead of an error.
      bool noStatement = statement == null;
      LookupTable<string, ColumnCollection> result;
      if (!(noStatement)) {
        LookupTable<string, ColumnCollection> columns = new LookupTable<string, ColumnCollection>();
        CollectColumns(statement, columns, (string)null, pseudo);
        result = columns;
      } else {
        result = new LookupTable<string, ColumnCollection>();
      }

      return result;
    }

    public TableCache GetTableCache() {
      // Created on first request and kept for the life of the connection.
      bool exists = !(tableCache == null);
      if (!(exists)) {
        tableCache = new TableCache(this);
      }

      TableCache result = tableCache;
      return result;
    }

    public ItemList<string> GetParameterNames() {
      ItemList<string> result = GetParameterNames((string)null);
      return result;
    }

    public ItemList<string> GetParameterNames(string prefix) {
      ItemList<string> names = new ItemList<string>();
      ConnectionStringCursor cursor = Parameters.GetKeys();
      while (cursor.MoveNext()) {
        string name = (string) cursor.GetCurrent();
        // A null prefix lists every name, and a null name is always included; all other names must
        // pass StringUtil.StartsWith with the prefix.
        bool include = prefix == null || name == null;
        if (!(include)) {
          include = StringUtil.StartsWith(name, prefix, true);
          if (!(include)) {
            continue;
          }
        }

        names.Add(name);
      }

      ItemList<string> result = names;
      return result;
    }

    public void SetProperty(string name, string value) {
      // While the connection counts as pooled, only names starting with "_" are applied.
      bool apply = !(IsPooled()) || name == null || name.StartsWith("_");
      if (apply) {
        // A "_modify_" prefix is removed before storing, so "_modify_Timeout" is saved as
        // "Timeout".
        bool notModify = !name.StartsWith("_modify_");
        if (!(notModify)) {
          name = name.Substring("_modify_".Length);
        }

        SetParameter(name, (object)value);
      }
    }

    public string GetStringProperty(string name) {
      object value = GetPropertyValue(name);
      // Non-string values, including null, come back as null.
      bool isString = value is string;
      string result;
      if (!(isString)) {
        result = null;
      } else {
        result = (string) value;
      }

      return result;
    }

    public string GetStringValue(string name) {
      object value = GetRawValue(name);
      bool isString = value is string;
      string result;
      if (!(isString)) {
        result = null;
      } else {
        result = (string) value;
      }

      return result;
    }

    public object GetRawValue(string name) {
      // Looks the name up under its normalized key; besides stored parameters, only
      // "_userconnection" resolves, and it gives the connection id.
      string key = StringUtil.NormalizeKey(name);
      bool found = Parameters.ContainsKey(key);
      object result;
      if (!(found)) {
        found = !(StringUtil.KeyEquals("_userconnection", name));
        if (!(found)) {
          result = userConnectionId;
        } else {
          result = null;
        }
      } else {
        result = Parameters.Get(key);
      }

      return result;
    }

    public object GetPropertyValue(string name) {
      string key = StringUtil.NormalizeKey(name);
      bool found = Parameters.ContainsKey(key);
      object result;
      if (!(found)) {
        // Adds one more virtual name to the lookup: "_defaultlocation", derived from the Location
        // property.
        found = !(StringUtil.KeyEquals("_userconnection", name));
        if (!(found)) {
          result = userConnectionId;
        } else {
          found = !(StringUtil.KeyEquals("_defaultlocation", name));
          if (!(found)) {
            string location = GetStringProperty("Location");
            // An empty Location falls back to the protocol's default location, and any failure
            // there is ignored, leaving the empty value.
            bool hasLocation = location != null && location.Length > 0;
            if (!(hasLocation)) {
              try {
                location = new PathHelper(GetProtocolName()).GetDefaultLocation();
              }
              catch (System.Exception) {
              }

            } else {
              hasLocation = !(location.StartsWith("file://"));
              if (!(hasLocation)) {
                location = StringUtil.FileUrlToPath(location);
              }
            }

            result = location;
          } else {
            result = null;
          }
        }
      } else {
        result = Parameters.Get(key);
      }

      return result;
    }

    public bool GetBoolSetting(string name, bool defaultValue) {
      try {
        // A missing or non-string property reaches the parser as null; a ConnectorException2 from
        // parsing gives the default instead of failing.
        return StringUtil.ParseBool(GetStringProperty(name), defaultValue);
      }
      catch (ConnectorException2) {
        return defaultValue;
      }
    }

    public int GetIntSetting(string name, int defaultValue) {
      try {
        return StringUtil.ParseInt(GetStringProperty(name), defaultValue);
      }
      catch (ConnectorException2) {
        return defaultValue;
      }
    }

    public void SetDirty(bool value) {
      isDirty = value;
    }

    public bool IsDirty() {
      bool result = isDirty;
      return result;
    }

    public void SetTracer(DataConnectionEventArgs tracer) {
      Tracer = tracer;
      // An existing LogEntryWriter just receives the tracer; any other writer leads to
      // InitializeLogging.
      bool notEntryWriter = !(LogWriter is LogEntryWriter);
      if (!(notEntryWriter)) {
        ((LogEntryWriter)LogWriter).SetTracer(tracer);
      } else {
        InitializeLogging();
      }
    }

    public void Log(int level, LogScope scope, string format, params object[] args) {
      // Every exception is swallowed, so a failure while logging never reaches the caller.
      try {
        ErrorLogger writer = GetRequestContext();
        bool skip = writer == null;
        if (!(skip)) {
          // Nothing is written when there is no writer or when the writer has the level and scope
          // turned off.
          skip = !(writer.IsEnabled(level, scope));
          if (!(skip)) {
            skip = scope == null;
            if (!(skip)) {
              // A non-null scope is tagged with the connection id, the current thread id and the
              // request key before it is written.
              scope = ((scope.WithConnectionId(userConnectionId)).WithThreadId(StringUtil.CurrentThreadId())).WithRequestKey(RequestIdKey);
            }

            writer.Write(level, scope, format, args);
          }
        }
      }
      catch (System.Exception) {
      }

    }

    public string GetRequestIdKey() {
      string result = RequestIdKey;
      return result;
    }

    public void SetRequestIdKey(string key) {
      RequestIdKey = key;
    }

    /// <summary>
    /// GetDriver runs outside the try, so a failure to create the driver leaves unwrapped; failures
    /// of the call itself are wrapped as ConnectionException. The transaction and isolation methods
    /// below follow the same pattern.
    /// </summary>
    public bool GetAutoCommit() {
      WarningNode driver = GetDriver();
      try {
        return driver.GetAutoCommit();
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public void SetAutoCommit(bool value) {
      WarningNode driver = GetDriver();
      try {
        driver.SetAutoCommit(value);
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public void BeginTransaction() {
      WarningNode driver = GetDriver();
      try {
        driver.BeginTransaction();
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public void CommitTransaction() {
      WarningNode driver = GetDriver();
      try {
        driver.Commit();
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public void RollbackTransaction() {
      WarningNode driver = GetDriver();
      try {
        driver.Rollback();
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public int GetIsolationLevel() {
      WarningNode driver = GetDriver();
      try {
        return driver.GetIsolationLevel();
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public void SetIsolationLevel(int level) {
      WarningNode driver = GetDriver();
      try {
        driver.SetIsolationLevel(level);
      }
      catch (System.Exception ex) {
        throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
      }
    }

    public ConnectionCache GetSettings() {
      ConnectionCache result = Cache;
      return result;
    }

    public DataProvider GetDataProvider() {
      DataProvider result;
      // While the connection is open the session's provider is returned; while it is closed, each
      // call builds a new one.
      bool closed = !(isOpen);
      if (!(closed)) {
        result = sessionState;
      } else {
        result = CreateDataProvider();
      }

      return result;
    }

    ///<summary>Gets the connection data or creates a new one.</summary>
    ///<returns>The connection data.</returns>
    public virtual WarningNode GetDriver() {
      // A failed creation leaves ActiveConnection null, so the next call tries again; the error is
      // logged at level 1 and rethrown unchanged.
      bool created = !(ActiveConnection == null);
      if (!(created)) {
        try {
          ActiveConnection = CreateDriver();
        }
        catch (System.Exception ex) {
          Log(1, LogCategory.Connection, StringUtil.GetErrorMessage(ex), new object[0]);
          throw;
        }
      }

      WarningNode result = ActiveConnection;
      return result;
    }

    public virtual WarningNode CreateDriver() {
      // An explicit "supportenhancedsql" property overrides the feature default, which is true; a
      // false value selects Basic mode.
      bool basic = !(GetBoolSetting("supportenhancedsql", GetBoolSettingOrDefault(ConnectionFeature.SupportEnhancedSql, true)));
      ServiceMode mode;
      if (!(basic)) {
        mode = ServiceMode.Enhanced;
      } else {
        mode = ServiceMode.Basic;
      }

      WarningNode result = CreateDriverInstance(mode);
      return result;
    }

    public WarningNode GetViewAwareDriver() {
      WarningNode driver = GetDriver();
      // Each call wraps the cached driver in a new UserViewDriver when a views path is set and
      // driver metadata is not in use; otherwise it returns the plain driver.
      bool skip = GetSettings().UsesDriverMetadata() || StringUtil.IsNullOrEmpty(GetUserDefinedViewsPath());
      if (!(skip)) {
        driver = new UserViewDriver(this, driver);
        skip = GetPropertyValue("UserDefinedViewsStore") == null;
        if (!(skip)) {
          object store = GetPropertyValue("UserDefinedViewsStore");
          ((UserViewDriver)driver).AddSource(new ViewStoreSource(this, store));
        }

        ((UserViewDriver)driver).AddSource(FileViewSource.Create(this, GetUserDefinedViewsPath()));
      }

      WarningNode result = driver;
      return result;
    }

    public WarningNode CreateDriverInstance(ServiceMode mode) {
      // A driver type from the settings takes priority over the default pipeline built for the
      // chosen mode.
      Type driverType = GetSettings().GetDriverType();
      bool noType = !(driverType != null);
      WarningNode driver;
      if (!(noType)) {
        ConstructorInfo[] constructors = driverType.GetConstructors();
        for (int index = 0; index < constructors.Length; index += 1) {
          ConstructorInfo constructor = constructors[index];
          System.Reflection.ParameterInfo[] parameters = constructor.GetParameters();
          // The first public constructor with exactly one parameter that accepts a Connection is
          // called with this connection.
          noType = parameters.Length != 1 || !(typeof (Connection).IsAssignableFrom(parameters[0].ParameterType));
          if (!(noType)) {
            object[] args = new object[] {this};
            driver = (WarningNode)constructor.Invoke(args);
            return driver;
          }
        }

        // Without such a constructor, the type must provide a public parameterless constructor for
        // Activator.CreateInstance.
        driver = (WarningNode)System.Activator.CreateInstance(driverType);
      } else {
        driver = ProviderBootstrap.BuildPipeline(this, mode);
      }

      return driver;
    }

    ///<summary>Returns the id of this connection.</summary>
    ///<returns>The id of this connection.</returns>
    public string GetUserConnectionId() {
      string result = userConnectionId;
      return result;
    }

    public FunctionRegistry CreateFunctionRegistry() {
      // Each call returns a new registry built on top of the connection's shared custom functions.
      FunctionRegistry result = new FunctionRegistry((IConnectable)this, CustomFunctions);
      return result;
    }

    public MetadataComponent GetFunctionScope(StatementMetadata statement) {
      MetadataComponent result;
      bool hasStatement = !(statement == null);
      // A null statement gives the shared registry; otherwise the registry returns a view scoped
      // to that statement.
      if (!(hasStatement)) {
        result = CustomFunctions;
      } else {
        result = CustomFunctions.ForStatement(statement);
      }

      return result;
    }

    public virtual MetadataSource GetMetadata() {
      // Created on first request and then cached in the Logger field.
      bool exists = !(Logger == null);
      if (!(exists)) {
        Logger = new ConnectionMetadataSource(this);
      }

      MetadataSource result = Logger;
      return result;
    }
  }
}
