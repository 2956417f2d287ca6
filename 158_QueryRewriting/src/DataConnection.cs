/*
 * Holds one connection's property bag and drives its life cycle: Open runs Initialize, which
 * expands grouped properties, loads pluggable services from configured types, resolves the
 * location, permissions, logger, token store and data source, and sets isOpen as its last step.
 * Close disconnects the transport and calls ReleaseResources, which clears lazily built members
 * and replaces connectionValues, so the instance must be given its properties again before it can
 * reopen. Metadata queries (catalogs, schemas, tables, columns, keys, procedures, functions,
 * indexes) go through IDataSource chains that the nested MetadataCacheFactory builds and caches
 * per bit-flag key. LIKE-style patterns are parsed for each query: exact values are passed to the
 * source and the rest are applied afterwards as filters. SetValue is the one write path that
 * normalizes keys and resets the parsed ConnectionSettingsValues, so later reads see new values.
 */
using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
namespace QueryRewriting
{
  internal class DataConnection : ConfigSource, ConfigReader, ITraceSink
  {
    public static Object SyncRoot = new Object();
    /// <summary>
    /// Process-wide counter read only through Interlocked.Increment in NextConnectionId, so each
    /// instance gets a distinct id string; the first instance created gets "1".
    /// </summary>
    private static long connectionCounter = 0;
    /// <summary>
    /// Union of permission bits that ApplyProviderPermissions clears from the grant when the
    /// "readonly" setting is true; being public and static, a change here affects every connection
    /// opened afterwards.
    /// </summary>
    public static uint DefaultPermissions = TraceOptions.FlagOne | TraceOptions.FlagTwo | TraceOptions.FlagFour | TraceOptions.FlagEight | TraceOptions.MaskByIgnoreFlag | TraceOptions.MaskByLookupFlag | TraceOptions.FlagSixtyFour | TraceOptions.FlagOneTwentyEight | TraceOptions.FilterLogSettingsFlag;
    /// <summary>
    /// Built once per process by IsBulkKeyword from the driver configuration and never rebuilt, so
    /// every connection shares the same keyword set.
    /// </summary>
    private static LookupTable<String,bool> bulkKeywords = null;
    /// <summary>
    /// Guards the one-time build of bulkKeywords inside the double-checked lock in IsBulkKeyword.
    /// </summary>
    private static Object bulkKeywordsLock = new Object();
    /// <summary>
    /// Created in the constructor with this connection; Initialize calls its Initialize,
    /// BuildCacheOptions reads its driver and connection string, and ReleaseResources closes it.
    /// </summary>
    internal protected CacheConfig CacheDatabase = null;
    /// <summary>
    /// Parsed settings view over the property bag; readers call Initialize(this) first, and
    /// SetValue calls Reset for any key not starting with "_" so the next read parses the current
    /// values.
    /// </summary>
    internal protected ServerConfiguration ConnectionSettingsValues = null;
    public int Generation = -1;
    private GetLogFilePath oauthProvider = null;
    private IDataSource dataSource = null;
    private SqlDialect sqlDialect = null;
    /// <summary>
    /// Property bag keyed by normalized names, filled through SetValue, ApplyDefaultGroups,
    /// LoadRuntimeSettings and ApplySummaryDefaults; ReleaseResources replaces it with an empty
    /// table.
    /// </summary>
    internal protected LookupTable<String,Object> connectionValues = new LookupTable<String,Object>();
    /// <summary>
    /// Holds the properties parsed from the constructor's connection string, kept apart from
    /// connectionValues; it supplies the edition, the config-only and metadata-only switches, store
    /// and dialect types, and cultures.
    /// </summary>
    internal protected ConnectionProperties connectionProperties = new ConnectionProperties();
    /// <summary>
    /// Starts as the shared NullLogger so log calls are harmless before ConfigureLogger runs;
    /// ConfigureLogger may leave it null, and Log and GetLogger handle both cases.
    /// </summary>
    private CommandContext logger = null;
    private String defaultCatalogName = null;
    private String userViewsSchemaName = null;
    /// <summary>
    /// Built on first GetDescriptorCache call; ResetDescriptorCache drops it and ReleaseResources
    /// clears it.
    /// </summary>
    private ISqlDialect descriptorCache = null;
    private BulkRowsTable rowSetter = null;
    private CacheConnectionFactory cacheConnectionFactory = null;
    private IMappingBuilder journal = null;
    private ConnectionScope sqlFormatter = null;
    private ColumnEncodings connectionOverrides = null;
    /// <summary>
    /// uint.MaxValue stands for every bit granted until ApplyProviderPermissions computes the real
    /// grant during Initialize; ReleaseResources sets it back to uint.MaxValue.
    /// </summary>
    private uint permissions = uint.MaxValue;
    private CreateDefaultStore metadataStore = null;
    private FunctionRegistry functionRegistry = null;
    private ValueParser2 importParser;
    private ValueParser2 exportParser;
    private ValueParser2 defaultParser;
    private String sinkEventId = IdGenerator.GenerateId();
    /// <summary>
    /// Attached to every log category by DecorateCategory, so log lines carry this name;
    /// SetQueryIdName can change it at any time.
    /// </summary>
    private String queryIdName = "Q-Id";
    /// <summary>
    /// Assigned in the constructor from NextConnectionId; returned by GetValue for the virtual
    /// "_userconnection" key and passed to loggers and the cache options.
    /// </summary>
    private String userConnectionId = null;
    /// <summary>
    /// Set true only as the final step of a full Initialize and false in ReleaseResources; it
    /// decides whether names resolve in connected mode, whether Close releases anything, and
    /// whether GetActiveStore returns the stored dialect.
    /// </summary>
    private bool isOpen = false;
    private LogRecord logSink = null;
    private ILogRecordSource logRecordSource = null;
    private SchemaBase queryLog = null;
    private IConfigReader profile = null;
    private IResultWriter dataCache = null;
    /// <summary>
    /// Set by ResolveLocation when the location equals the product default; ValidateFileLocation
    /// then steps out of a folder named "schema" before probing.
    /// </summary>
    private bool usesDefaultLocation = false;
    /// <summary>
    /// Null until Initialize creates it; while null, GetRegisteredService and the service getters
    /// return null and ReadRawProperty falls back to static defaults.
    /// </summary>
    private ServiceSet services = null;
    /// <summary>
    /// Defaults used until LoadValueModes finds an "emptyvaluemode" property; nullValueMode below
    /// works the same way with "nullvaluemode".
    /// </summary>
    internal ValueMode emptyValueMode = ValueMode.Empty;
    internal ValueMode nullValueMode = ValueMode.Null;
    private bool passthroughEnabled = false;
    private ColumnMapping apiCallColumns = null;
    private ISchemaSource schemaSource;
    private ITransaction transaction;
    private String clientInfo;
    private String pendingName;
    private String connectionStringValue;
    private String catalogName;
    private String schemaName;
    private String userDefinedViewsFile;
    private ConnectionPropertyFilter propertyFilter = null;
    private ITokenStore tokenStore = null;
    /// <summary>
    /// True only when a static refresher is registered and the OAuthRefreshContext property is set;
    /// ConfigureTokenStore decides it and GetOAuthRefresher reads it.
    /// </summary>
    private bool useExternalRefresher = false;
    private QueryFactory queryFactory = null;
    private PseudoColumnSet pseudoColumns = null;
    private IConnectionState connectionState = null;
    /// <summary>
    /// Removes every whitespace run from normalized keys in SetValue, so a name given with spaces,
    /// for example "a b", is stored under the same key as "ab".
    /// </summary>
    private Regex whitespacePattern = new Regex("\\s+");
    /// <summary>
    /// Static table, empty after the static constructor; ValidateProviderRules runs it before the
    /// provider's own validators.
    /// </summary>
    private static LookupTable<String,ValidatorBase[]> defaultValidators;
    /// <summary>
    /// Creates the shared default validator table once per process, before any instance uses it.
    /// </summary>
    static DataConnection()
    {
      defaultValidators = new LookupTable<String,ValidatorBase[]>();
    }
    public DataConnection() : this(null)
    {
    }
    /// <summary>
    /// Order matters: the id comes first because later members may log with it, the cache config
    /// and function registry are bound to this instance, and the connection string goes only to
    /// connectionProperties, so connectionValues starts empty.
    /// </summary>
    public DataConnection(String connectionString)
    {
      userConnectionId = NextConnectionId();
      CacheDatabase = new CacheConfig(this);
      functionRegistry = new FunctionRegistry((ConfigSource)this);
      this.metadataStore = null;
      connectionProperties.Parse(connectionString);
      this.ConnectionSettingsValues = new ServerConfiguration();
      permissions = uint.MaxValue;
      pseudoColumns = null;
      // Start with the shared no-op logger so any Log call made before Open does nothing instead
      // of failing.
      logger = NullLogger.GetInstance();
      flags = new ConnectionFeatureSet();
    }
    /// <summary>
    /// Returns the catalog fixed by ResolveDefaultCatalogAndSchema after a transport connect;
    /// otherwise resolves it on every call, and while the connection is not open the resolution
    /// substitutes default catalog names.
    /// </summary>
    public String GetCatalogName()
    {
      String name;
      if (catalogName != null)
      {
        name = catalogName;
      }
      else
      {
        name = this.ResolveCatalogName(isOpen);
      }
      return name;
    }
    /// <summary>
    /// Same pattern as GetCatalogName: the cached schema when present, else a fresh resolution that
    /// fills in default schema names only while the connection is not open.
    /// </summary>
    public String GetSchemaName()
    {
      String name;
      if (schemaName != null)
      {
        name = schemaName;
      }
      else
      {
        name = this.ResolveSchemaName(isOpen);
      }
      return name;
    }
    public bool IsOpen()
    {
      bool open = isOpen;
      return open;
    }
    /// <summary>
    /// A null or empty prefix removes every key; otherwise the match is a case-sensitive
    /// String.StartsWith, so callers pass lowercased names, and "httptestfile" also removes
    /// "httptestfileparams".
    /// </summary>
    internal protected void RemoveKeysWithPrefix(String prefix)
    {
      IStreamSource keys = connectionValues.GetKeyEnumerator();
      while (keys.Next())
      {
        String key = (String)keys.Current();
        if (StringUtil.IsNullOrEmpty(prefix) || key.StartsWith(prefix))
        {
          connectionValues.RemoveKey(key);
        }
      }
    }
    /// <summary>
    /// Wraps initialization and its log lines in a tracing span that is disposed in the finally
    /// block whether or not Initialize throws; license registration and the optional Connect run
    /// after the span ends.
    /// </summary>
    public virtual void Open()
    {
      ICursorHandle span = Tracer.Instance.StartSpan(Constants2.TracePrefix + ".connect");
      try
      {
        span.Start();
        // Stays empty unless an edition is set, in which case " Edition: [x]." is appended to both
        // the success and the failure log lines.
        String edition = "";
        if (!StringUtil.IsNullOrEmpty(connectionProperties.GetEdition()))
        {
          edition = " " + StringFormatter.Format("Edition: [{0}].", connectionProperties.GetEdition());
        }
        try
        {
          // The config-only switch selects the short Initialize path that loads services, the
          // logger and the profile but does not set isOpen.
          Initialize(this.GetConnectionProperties().IsConfigOnly());
        }
        catch (Exception ex)
        {
          // On failure the details are logged before Close runs, because Close replaces a file
          // logger with the null logger.
          Log(0, LogCategory.InfoConnect, "Failed to open {0} connection. Version: [{1}]. Git: {2}. {3}", "ActiveDirectory", "26.0.9796.0", "772bfddd06de9028298b10c8016dc7f89999d119", edition);
          Log(0, LogCategory.InfoConnect, "Connection String: {0}", GetMaskedConnectionString());
          LogEnvironmentValue("EVDEFEN_LOG_FILE");
          LogEnvironmentValue("EVDEFEN_LOG_VERBOSITY");
          // Close only disconnects and releases when isOpen is true, and Initialize sets isOpen
          // last, so after a failed Initialize this call mainly closes and resets the logger.
          this.Close();
          // Rethrown wrapped with the Connection error code so callers see one error kind for any
          // opening failure.
          throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
        }
        // Formats the current process id and machine name as "pid@host", for example
        // "4242@SERVER1".
        String processInfo = System.Diagnostics.Process.GetCurrentProcess().Id + "@" + System.Environment.MachineName;
        Log(1, LogCategory.InfoConnect, StringFormatter.Format("Opened {0} connection. Version: {1}. Git: {2}. Process: {3}. PID@Host: {4}.", "ActiveDirectory", "26.0.9796.0", "772bfddd06de9028298b10c8016dc7f89999d119", LogCategory.GetSessionTag(), processInfo) + edition);
        Log(1, LogCategory.InfoConnect, StringFormatter.Format("Connection String: {0}", GetMaskedConnectionString()));
        LogEnvironmentValue("EVDEFEN_LOG_FILE");
        LogEnvironmentValue("EVDEFEN_LOG_VERBOSITY");
        // Each returned environment line is logged separately at level 1 under the connect
        // category.
        String[] environmentLines = StringUtil.GetEnvironmentInfo(3);
        foreach (String line in environmentLines)
        {
          Log(1, LogCategory.InfoConnect, line);
        }
      }
      finally
      {
        if (span != null)
        {
          ((IDisposable)span).Dispose();
        }
      }
      // License registration is skipped for embedded use, as decided by the settings object from
      // CreateAuthFlags; ReleaseResources mirrors this check when releasing.
      if (!this.CreateAuthFlags().IsEmbedded())
      {
        LicenseData license = DriverConfig.LoadConfiguration();
        if (license != null)
        {
          license.Register(this);
        }
      }
      // The "ConnectOnOpen" setting defaults to false; when true, Connect begins a transaction on
      // the cached store right after opening.
      if (GetBoolSetting("ConnectOnOpen", false))
      {
        this.Connect();
      }
    }
    /// <summary>
    /// The span covers disconnect, release and the closing log line; DisconnectTransport swallows
    /// its own errors, so a failure here comes from ReleaseResources.
    /// </summary>
    public virtual void Close()
    {
      ICursorHandle span = Tracer.Instance.StartSpan(Constants2.TracePrefix + ".disconnect");
      try
      {
        try
        {
          if (isOpen)
          {
            DisconnectTransport();
            this.ReleaseResources();
          }
        }
        catch (Exception ex)
        {
          Log(1, LogCategory.InfoConnect, "Failed to close {0} connection. {1}", "ActiveDirectory", StringUtil.GetErrorMessage(ex));
          throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
        }
        // Logged before the logger is replaced, so the closing message still reaches the file
        // logger.
        Log(1, LogCategory.InfoConnect, StringFormatter.Format("Closed {0} connection", "ActiveDirectory"));
        if (logger != null)
        {
          // A file logger is closed before being dropped so its output is flushed and the file
          // handle is released; other logger kinds are simply replaced.
          if (logger is FileLogger)
          {
            ((FileLogger)logger).Close();
          }
          logger = NullLogger.GetInstance();
        }
      }
      finally
      {
        if (span != null)
        {
          ((IDisposable)span).Dispose();
        }
      }
    }
    /// <summary>
    /// Builds a fresh cached store wrapper on each call and starts a transaction on it; failures
    /// are reported at level 2 with the exception, then wrapped as Connection errors.
    /// </summary>
    public virtual void Connect()
    {
      IDataSource source = this.CreateCachedStore();
      try
      {
        source.BeginTransaction();
      }
      catch (Exception ex)
      {
        logger.Report(2, LogCategory.Info, ex);
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    /// <summary>
    /// Walks the wrapper chain from the outermost source inward and calls Finish on the first
    /// ContextResolver layer; only layers that wrap another source are tested, and the loop stops
    /// at the innermost one.
    /// </summary>
    public void FinishReaders()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        while (source.GetInner() != null)
        {
          if (source is ContextResolver)
          {
            ((ContextResolver)source).Finish();
            break;
          }
          source = source.GetInner();
        }
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    private bool IsExternalToken(String value)
    {
      bool result = !StringUtil.IsNullOrEmpty(value) && StringUtil.StartsWith(value, "externalToken://", true);
      return result;
    }
    /// <summary>
    /// Returns the single external token shared by every token property: the TokenStoreProperties
    /// array is read as pairs whose odd entries name properties, followed by "credentialslocation"
    /// and "OAuthSettingsLocation".
    /// </summary>
    private String GetExternalTokenContext()
    {
      String sourceName = null;
      String token = null;
      String[] properties = this.GetStringArrayProperty(ConnectionFlag.TokenStoreProperties);
      if (properties != null)
      {
        // Steps by two because entries come in pairs; the array must have an even length or the
        // index + 1 read goes past the end.
        for (int index = 0; index < properties.Length; index += 2)
        {
          String propertyName = properties[index + 1];
          String value = this.GetRawString(propertyName);
          if (this.IsExternalToken(value))
          {
            if (StringUtil.IsNullOrEmpty(token))
            {
              sourceName = propertyName;
              token = value;
            }
            else if (!token.Equals(value))
            {
              throw CacheErrorFactory.CreateWithState(ErrorCode.Connection, 327683, "externalToken:// properties '{0}' and '{1}' have different values", sourceName, propertyName);
            }
          }
        }
      }
      String credentials = GetLocalProperty("credentialslocation");
      if (this.IsExternalToken(credentials))
      {
        if (StringUtil.IsNullOrEmpty(token))
        {
          sourceName = "credentialslocation";
          token = credentials;
        }
        else if (!token.Equals(credentials))
        {
          throw CacheErrorFactory.CreateWithState(ErrorCode.Connection, 327683, "externalToken:// properties '{0}' and '{1}' have different values", sourceName, "credentialslocation");
        }
      }
      String oauthSettings = GetLocalProperty("OAuthSettingsLocation");
      if (this.IsExternalToken(oauthSettings))
      {
        if (StringUtil.IsNullOrEmpty(token))
        {
          sourceName = "OAuthSettingsLocation";
          token = oauthSettings;
        }
        else if (!token.Equals(oauthSettings))
        {
          throw CacheErrorFactory.CreateWithState(ErrorCode.Connection, 327683, "externalToken:// properties '{0}' and '{1}' have different values", sourceName, "OAuthSettingsLocation");
        }
      }
      // With no external token anywhere the result is the empty string rather than null.
      String result = StringUtil.DefaultIfNull(token, "");
      return result;
    }
    /// <summary>
    /// Builds the default token store from a map of store key to location: each pair in
    /// TokenStoreProperties maps its even entry to the value of the property named by its odd
    /// entry, skipping empty values.
    /// </summary>
    private ITokenStore CreateTokenStore()
    {
      LookupTable<String,String> locations = new LookupTable<String,String>();
      String[] properties = this.GetStringArrayProperty(ConnectionFlag.TokenStoreProperties);
      if (properties != null)
      {
        for (int index = 0; index < properties.Length; index += 2)
        {
          String propertyName = properties[index + 1];
          String value = GetLocalProperty(propertyName);
          if (!StringUtil.IsNullOrEmpty(value))
          {
            // For a pair ["k", "P"] with property P set to "v", the map gets k -> "v"; the two
            // fixed properties are added after the loop under "credentials" and "oauth".
            locations.Set(properties[index], value);
          }
        }
      }
      String credentials = GetLocalProperty("credentialslocation");
      if (!StringUtil.IsNullOrEmpty(credentials))
      {
        locations.Set("credentials", credentials);
      }
      String oauthSettings = GetLocalProperty("OAuthSettingsLocation");
      if (!StringUtil.IsNullOrEmpty(oauthSettings))
      {
        locations.Set("oauth", oauthSettings);
      }
      ITokenStore store = new DefaultTokenStore(this, locations);
      return store;
    }
    /// <summary>
    /// Null until ConfigureTokenStore runs during Initialize, and null again after
    /// ReleaseResources.
    /// </summary>
    public ITokenStore GetTokenStore()
    {
      ITokenStore store = tokenStore;
      return store;
    }
    /// <summary>
    /// Hands out the process-wide refresher only when ConfigureTokenStore found an
    /// OAuthRefreshContext for this connection; otherwise null, meaning the internal refresher is
    /// used.
    /// </summary>
    public IOAuthRefresher GetOAuthRefresher()
    {
      IOAuthRefresher refresher = useExternalRefresher ? oauthRefresher : null;
      return refresher;
    }
    /// <summary>
    /// Process-wide factory; ConfigureTokenStore reads it at open time, so a change affects
    /// connections opened afterwards, not ones already open.
    /// </summary>
    private static TokenStoreAdapter tokenStoreFactory = null;
    public static void SetTokenStoreFactory(TokenStoreAdapter factory)
    {
      tokenStoreFactory = factory;
    }
    /// <summary>
    /// Process-wide refresher used by every connection whose OAuthRefreshContext is set; read at
    /// open time by ConfigureTokenStore.
    /// </summary>
    private static OAuthRefresherAdapter oauthRefresher = null;
    public static void SetOAuthRefresher(OAuthRefresherAdapter refresher)
    {
      oauthRefresher = refresher;
    }
    /// <summary>
    /// Returns the property descriptions of the default connector, or an empty list when no default
    /// connector name is configured.
    /// </summary>
    public static ValueList<DataTypeInfo> GetLogFactories()
    {
      String name = ConnectorLookup.GetDefaultName();
      ValueList<DataTypeInfo> infos;
      if (StringUtil.IsNullOrEmpty(name))
      {
        infos = new ValueList<DataTypeInfo>();
      }
      else
      {
        infos = LoadPropertyInfos(name);
      }
      return infos;
    }
    /// <summary>
    /// Reads the connector's property table row by row and keeps only rows whose column 8 is
    /// truthy; a null or empty name falls back to "ado".
    /// </summary>
    public static ValueList<DataTypeInfo> LoadPropertyInfos(String name)
    {
      if (StringUtil.IsNullOrEmpty(name))
      {
        name = "ado";
      }
      ValueList<DataTypeInfo> infos = new ValueList<DataTypeInfo>();
      ArrayCursor cursor = DriverConfig.CreateConnector(name);
      if (cursor == null)
      {
        return infos;
      }
      // Each row is addressed by fixed column positions; the required flag and the minimum and
      // maximum bounds come from columns 6, 11 and 10.
      while (cursor.MoveNext())
      {
        String requiredText = cursor.GetValueAt(6);
        String minText = cursor.GetValueAt(11);
        String maxText = cursor.GetValueAt(10);
        String flagText = cursor.GetValueAt(8);
        if (!StringUtil.IsTrue(flagText, false))
        {
          continue;
        }
        // Parse failures are swallowed so a malformed cell leaves the default: not required,
        // minimum 255 and maximum 65535 when the cells are empty.
        bool required = false;
        if (!StringUtil.IsNullOrEmpty(requiredText))
        {
          try
          {
            required = StringUtil.ToBool(requiredText, false);
          }
          catch (Exception) {}
        }
        int minimum = 255;
        if (!StringUtil.IsNullOrEmpty(minText))
        {
          try
          {
            minimum = StringUtil.ToInt(minText, 255);
          }
          catch (Exception) {}
        }
        int maximum = 65535;
        if (!StringUtil.IsNullOrEmpty(maxText))
        {
          try
          {
            maximum = StringUtil.ToInt(maxText, 255);
          }
          catch (Exception) {}
        }
        infos.Add(new DataTypeInfo(cursor.GetValueAt(0), cursor.GetValueAt(7), cursor.GetValueAt(1), cursor.GetValueAt(2), cursor.GetValueAt(3), cursor.GetValueAt(5), cursor.GetValueAt(4), cursor.GetValueAt(15), cursor.GetValueAt(16), cursor.GetValueAt(17), required, minimum, maximum));
      }
      return infos;
    }
    /// <summary>
    /// Loads and sorts with DataTypeInfo.Compare; an empty or null list yields a zero-length array
    /// instead of null.
    /// </summary>
    public static DataTypeInfo[] GetSortedPropertyInfos(String name)
    {
      ValueList<DataTypeInfo> infos = LoadPropertyInfos(name);
      DataTypeInfo[] result;
      if (infos != null && infos.GetCount() != 0)
      {
        infos.Sort(new Comparison<DataTypeInfo>(DataTypeInfo.Compare));
        result = infos.ToArray(typeof(DataTypeInfo));
      }
      else
      {
        result = new DataTypeInfo[0];
      }
      return result;
    }
    /// <summary>
    /// Two regimes: when the SupportsCatalogs flag is false and the connection is not
    /// metadata-only, catalogs come from the metadata source; otherwise a single catalog is built
    /// from GetCatalogName.
    /// </summary>
    public NamedValues[] GetCatalogs()
    {
      NamedValues[] catalogs;
      if (!GetBoolProperty(ConnectionFlag.SupportsCatalogs, false) && !connectionProperties.IsMetadataOnly())
      {
        catalogs = this.GetMetadataSource().GetTables();
        // browsableCatalogs is a comma-separated allow list matched case-insensitively; with "A,B"
        // and catalogs [a, c] the result is [a]. A name listed twice adds the catalog twice.
        if (!StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableCatalogs))
        {
          String[] browsable = StringUtil.Split(this.ConnectionSettingsValues.browsableCatalogs, ",");
          CatalogList filtered = new CatalogList();
          foreach (NamedValues catalog in catalogs)
          {
            foreach (String browsableName in browsable)
            {
              if (StringUtil.EqualsIgnoreCase(browsableName, catalog.Name()))
              {
                filtered.Add(catalog);
              }
            }
          }
          return filtered.ToArray();
        }
        return catalogs;
      }
      // Settings are parsed before returnCatalog is read; when returnCatalog is false no catalogs
      // are reported at all.
      this.ConnectionSettingsValues.Initialize(this);
      if (!this.ConnectionSettingsValues.returnCatalog)
      {
        return new NamedValues[0];
      }
      catalogs = new NamedValues[]{new NamedValues(this.GetCatalogName(), null)};
      NamedValues[] userCatalogs = null;
      // User-defined views add their own catalogs; a stored views provider, when present, is added
      // before the file-based one.
      if (!connectionProperties.IsMetadataOnly() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsFile()))
      {
        UserViewsSource views = new UserViewsSource(this, null);
        if (GetValue("UserDefinedViewsStore") != null)
        {
          Object store = GetValue("UserDefinedViewsStore");
          views.AddProvider(new StoredViewsProvider(this, store));
        }
        views.AddProvider(FileViewsProvider.Create(this, this.GetUserDefinedViewsFile()));
        if (views.HasViews())
        {
          userCatalogs = views.GetCatalogs();
        }
      }
      // Merges user-view catalogs by name, keeping the connection's own catalog first and dropping
      // duplicates.
      if (userCatalogs != null)
      {
        CatalogList merged = new CatalogList(catalogs);
        foreach (NamedValues catalog in userCatalogs)
        {
          if (merged.IndexOf(catalog.Name()) == -1)
          {
            merged.Add(catalog);
          }
        }
        return merged.ToArray();
      }
      return catalogs;
    }
    public SchemaInfo[] GetSchemas(String catalog)
    {
      SchemaInfo[] schemas = this.GetSchemas(catalog, false);
      return schemas;
    }
    /// <summary>
    /// Fills an empty catalog with the current catalog unless native metadata is used, then either
    /// queries the source (SupportsSchemas false) or synthesizes one schema entry.
    /// </summary>
    public SchemaInfo[] GetSchemas(String catalog, bool ignoreErrors)
    {
      String catalogName = catalog;
      if (!GetBoolPropertyDefault(ConnectionFlag.NativeMetadata) && StringUtil.IsNullOrEmpty(catalogName) && !StringUtil.IsNullOrEmpty(this.GetCatalogName()))
      {
        catalogName = this.GetCatalogName();
      }
      SchemaInfo[] schemas;
      if (!GetBoolProperty(ConnectionFlag.SupportsSchemas, false) && !connectionProperties.IsMetadataOnly())
      {
        // With an allow list of catalogs, schemas are gathered catalog by catalog from
        // ResolveCatalogs; the ignoreErrors flag is passed down so per-catalog failures can be
        // skipped.
        if (!StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableCatalogs))
        {
          NamedValues[] catalogs = ResolveCatalogs(catalogName, ignoreErrors);
          SchemaList collected = new SchemaList();
          foreach (NamedValues entry in catalogs)
          {
            collected.AddRange(this.GetMetadataSource().GetIndexes(entry.Name()));
          }
          schemas = collected.ToArray();
        }
        else
        {
          schemas = this.GetMetadataSource().GetIndexes(catalogName);
        }
        // browsableSchemas works like browsableCatalogs: a comma-separated, case-insensitive allow
        // list applied after the schemas are read.
        if (!StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableSchemas))
        {
          String[] browsable = StringUtil.Split(this.ConnectionSettingsValues.browsableSchemas, ",");
          SchemaList filtered = new SchemaList();
          foreach (SchemaInfo schema in schemas)
          {
            foreach (String browsableName in browsable)
            {
              if (StringUtil.EqualsIgnoreCase(browsableName, schema.GetSchemaName()))
              {
                filtered.Add(schema);
              }
            }
          }
          return filtered.ToArray();
        }
        else
        {
          return schemas;
        }
      }
      this.ConnectionSettingsValues.Initialize(this);
      String schemaValue = GetSchemaName();
      // Applies upper-casing only when the parsed settings ask for upper-case identifiers, so the
      // synthesized entry matches how names are reported.
      schemaValue = this.ConnectionSettingsValues.upperCaseIdentifiers ? StringUtil.ToUpperSafe(schemaValue) : schemaValue;
      // returnCatalog and returnSchema decide whether the synthesized entry carries each part; a
      // false flag leaves that part null.
      schemas = new SchemaInfo[]{new SchemaInfo(this.ConnectionSettingsValues.returnCatalog ? catalogName : null, this.ConnectionSettingsValues.returnSchema ? schemaValue : null, null)};
      SchemaInfo[] userSchemas = null;
      if (!connectionProperties.IsMetadataOnly() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsFile()))
      {
        UserViewsSource views = new UserViewsSource(this, null);
        if (GetValue("UserDefinedViewsStore") != null)
        {
          Object store = GetValue("UserDefinedViewsStore");
          views.AddProvider(new StoredViewsProvider(this, store));
        }
        views.AddProvider(FileViewsProvider.Create(this, this.GetUserDefinedViewsFile()));
        if (views.HasViews())
        {
          userSchemas = views.GetSchemas();
        }
      }
      // User-view schemas are merged by the (catalog, schema) pair, so a view schema with the same
      // pair as the connection's own is not added twice.
      if (userSchemas != null)
      {
        SchemaList merged = new SchemaList(schemas);
        foreach (SchemaInfo schema in userSchemas)
        {
          if (merged.IndexOf(schema.GetCatalogName(), schema.GetSchemaName()) == -1)
          {
            merged.Add(schema);
          }
        }
        return merged.ToArray();
      }
      else
      {
        return schemas;
      }
    }
    /// <summary>
    /// Asks for the table types of the schema source with trimming on, no null filtering and no
    /// sorting; patterns are parsed with Debug false.
    /// </summary>
    public virtual TableInfo[] GetTables(String catalog, String schema, String table)
    {
      OptionFlags2 options = new OptionFlags2();
      options.AllowNull = false;
      options.Trim = true;
      options.Quiet = false;
      options.Debug = false;
      ISchemaSource source = this.GetSchemaSourceOrDefault();
      TableInfo[] tables = GetTableInfos(catalog, schema, table, source.GetTableTypes(), options);
      return tables;
    }
    public virtual TableInfo[] GetViews(String catalog, String schema, String table)
    {
      OptionFlags2 options = new OptionFlags2();
      options.AllowNull = false;
      options.Trim = true;
      options.Quiet = false;
      options.Debug = false;
      ISchemaSource source = this.GetSchemaSourceOrDefault();
      TableInfo[] views = GetTableInfos(catalog, schema, table, source.GetViewTypes(), options);
      return views;
    }
    /// <summary>
    /// Passes null table types so GetTableInfos covers both table and view types, and Trim false so
    /// GetTableInfos adds its extra TableName filter at the end.
    /// </summary>
    public virtual TableInfo[] GetAllTables(String catalog, String schema, String table)
    {
      OptionFlags2 options = new OptionFlags2();
      options.AllowNull = false;
      options.Trim = false;
      options.Quiet = false;
      options.Debug = false;
      TableInfo[] tables = GetTableInfos(catalog, schema, table, null, options);
      return tables;
    }
    /// <summary>
    /// UseStream limits user views to calls that target the user views schema; UseIndex and UseJoin
    /// true keep GetColumnsInternal from adding its two extra filters.
    /// </summary>
    public virtual ColumnDescriptor[] GetColumnsWithKeys(String catalog, String schema, String table)
    {
      FeatureFlags options = new FeatureFlags();
      options.UseCache = false;
      options.UseIndex = true;
      options.UseJoin = true;
      options.UseBatch = false;
      options.UseStream = true;
      ColumnDescriptor[] columns = this.GetColumns(catalog, schema, table, options);
      return columns;
    }
    /// <summary>
    /// All option flags are false, so GetIndexesInternal only enumerates tables when a literal
    /// table name is given, and the results are not sorted.
    /// </summary>
    public virtual ConnectionSettings[] GetIndexes(String catalog, String schema, String table)
    {
      SqlFunctionExtendedOptions options = new SqlFunctionExtendedOptions();
      options.Primary = false;
      options.Secondary = false;
      options.Nullable = false;
      options.Unique = false;
      ConnectionSettings[] indexes = this.GetIndexesInternal(catalog, schema, table, options);
      return indexes;
    }
    public virtual FieldDescriptor[] GetPrimaryKeys(String catalog, String schema, String table)
    {
      SqlDialectOptions options = new SqlDialectOptions();
      FieldDescriptor[] keys = this.GetPrimaryKeysInternal(catalog, schema, table, options);
      return keys;
    }
    /// <summary>
    /// Visible true skips the extra ProcedureName filter and Negated false skips sorting;
    /// procedures are read without per-schema enumeration.
    /// </summary>
    public virtual ProcedureInfo[] GetProcedures(String catalog, String schema, String procedure)
    {
      SqlDialectBasicOptions options = new SqlDialectBasicOptions();
      options.Enabled = false;
      options.Visible = true;
      options.Negated = false;
      options.Trimmed = false;
      ProcedureInfo[] procedures = this.GetProceduresInternal(catalog, schema, procedure, options);
      return procedures;
    }
    /// <summary>
    /// Negated true here is what separates parameters from GetProcedureColumns: with Negated false
    /// GetProcedureParametersInternal adds a Direction filter that removes some rows.
    /// </summary>
    public virtual ParameterInfo2[] GetProcedureParameters(String catalog, String schema, String procedure)
    {
      SqlDialectExtendedOptions options = new SqlDialectExtendedOptions();
      options.Enabled = false;
      options.Visible = true;
      options.Negated = true;
      options.Ordered = false;
      ParameterInfo2[] parameters = this.GetProcedureParametersInternal(catalog, schema, procedure, options);
      return parameters;
    }
    public virtual ParameterInfo2[] GetProcedureColumns(String catalog, String schema, String procedure)
    {
      SqlDialectExtendedOptions options = new SqlDialectExtendedOptions();
      options.Enabled = false;
      options.Visible = true;
      options.Negated = false;
      options.Ordered = false;
      ParameterInfo2[] parameters = this.GetProcedureParametersInternal(catalog, schema, procedure, options);
      return parameters;
    }
    /// <summary>
    /// Functions are read without schema enumeration or sorting, and Visible true skips the extra
    /// FunctionName filter.
    /// </summary>
    public virtual ProcedureInfo[] GetFunctions(String catalog, String schema, String function)
    {
      SqlDialectLimitedOptions options = new SqlDialectLimitedOptions();
      options.Enabled = false;
      options.Visible = true;
      options.Trimmed = false;
      ProcedureInfo[] functions = GetFunctionsInternal(catalog, schema, function, options);
      return functions;
    }
    /// <summary>
    /// Secondary true becomes Visible for any function enumeration, and Primary false means the
    /// source is queried once instead of function by function.
    /// </summary>
    public virtual ParameterInfo2[] GetFunctionParameters(String catalog, String schema, String function)
    {
      SqlFunctionOptions options = new SqlFunctionOptions();
      options.Primary = false;
      options.Secondary = true;
      options.Nullable = false;
      ParameterInfo2[] parameters = GetFunctionParametersInternal(catalog, schema, function, options);
      return parameters;
    }
    public TableCollection GetTableCollection(String catalog, String schema, String table)
    {
      TableCollection tables = this.GetTableCollection(catalog, schema, table, false);
      return tables;
    }
    /// <summary>
    /// EnumerateAllSchemas (default true) turns on per-schema enumeration and SortTables (default
    /// true) turns on sorting through the Quiet option; errors are rewrapped as Metadata errors.
    /// </summary>
    public TableCollection GetTableCollection(String catalog, String schema, String table, bool trim)
    {
      OptionFlags2 options = new OptionFlags2();
      options.AllowNull = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
      options.Trim = trim;
      options.Quiet = GetBoolProperty(ConnectionFlag.SortTables, true);
      try
      {
        ISchemaSource source = this.GetSchemaSourceOrDefault();
        return new TableCollection(GetTableInfos(catalog, schema, table, source.GetTableTypes(), options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    public TableCollection GetViewCollection(String catalog, String schema, String table)
    {
      TableCollection views = this.GetViewCollection(catalog, schema, table, false);
      return views;
    }
    /// <summary>
    /// Same options as GetTableCollection but over the schema source's view types.
    /// </summary>
    public TableCollection GetViewCollection(String catalog, String schema, String table, bool trim)
    {
      OptionFlags2 options = new OptionFlags2();
      options.AllowNull = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
      options.Trim = trim;
      options.Quiet = GetBoolProperty(ConnectionFlag.SortTables, true);
      try
      {
        ISchemaSource source = this.GetSchemaSourceOrDefault();
        return new TableCollection(GetTableInfos(catalog, schema, table, source.GetViewTypes(), options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    public ProcedureList GetProcedureCollection(String catalog, String schema, String procedure)
    {
      ProcedureList procedures = this.GetProcedureCollection(catalog, schema, procedure, false);
      return procedures;
    }
    /// <summary>
    /// Enabled true enumerates procedures when names are not exact, and Negated true keeps the rows
    /// that GetProcedureColumnList filters out by direction.
    /// </summary>
    public ParameterList GetProcedureParameterList(String catalog, String schema, String procedure)
    {
      SqlDialectExtendedOptions options = new SqlDialectExtendedOptions();
      options.Enabled = true;
      options.Visible = false;
      options.Negated = true;
      try
      {
        return new ParameterList(this.GetProcedureParametersInternal(catalog, schema, procedure, options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    public ParameterList GetProcedureColumnList(String catalog, String schema, String procedure)
    {
      SqlDialectExtendedOptions options = new SqlDialectExtendedOptions();
      options.Enabled = true;
      options.Visible = false;
      options.Negated = false;
      try
      {
        return new ParameterList(this.GetProcedureParametersInternal(catalog, schema, procedure, options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    /// <summary>
    /// The single-table mapping path: UseJoin defaults to true, and the table name is normalized
    /// before lookup.
    /// </summary>
    public ColumnMapping GetColumnMapping(String catalog, String schema, String table)
    {
      ColumnMapping columns = GetColumnMapping(catalog, schema, table, true);
      return columns;
    }
    public ColumnMapping GetColumnMapping(String catalog, String schema, String table, bool useJoin)
    {
      // Normalizes only non-null names; a null table stays null so the column query covers every
      // table that matches the other patterns.
      table = table != null ? DefaultValues2.NormalizeTableName(table) : table;
      FeatureFlags options = new FeatureFlags();
      options.UseCache = true;
      options.UseIndex = false;
      options.UseJoin = useJoin;
      try
      {
        return new ColumnMapping(this.GetColumns(catalog, schema, table, options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    /// <summary>
    /// Keeps columns whose IsSigned flag is set or that carry a reference in GetCatalogName; a
    /// reference must contain a dot, so "Orders.Id" is accepted and "Orders" throws.
    /// </summary>
    public KeyColumnSet GetKeyColumns(String catalog, String schema, String table)
    {
      ColumnMapping columns = this.GetColumnMapping(catalog, schema, table);
      ValueList<ColumnDescriptor> keyColumns = new ValueList<ColumnDescriptor>();
      for (int index = 0; index < columns.GetCount(); index++)
      {
        ColumnDescriptor column = columns.GetAt(index);
        bool isKey = column.IsSigned();
        String reference = column.GetCatalogName();
        bool hasReference = !StringUtil.IsNullOrEmpty(reference);
        if (hasReference && reference.IndexOf('.') == -1)
        {
          throw CacheErrorFactory.Create(ErrorCode.Metadata, "Reference [{0}] does not contain table name and column name.", reference);
        }
        if (isKey || hasReference)
        {
          keyColumns.Add(column);
        }
      }
      KeyColumnSet result = new KeyColumnSet(keyColumns.ToArray(typeof(ColumnDescriptor)));
      return result;
    }
    /// <summary>
    /// Returns the stored table when one is set; while the field is null, each call builds a new
    /// BulkRowsTable for this connection.
    /// </summary>
    public BulkRowsTable GetRowSetter()
    {
      BulkRowsTable table;
      if (rowSetter == null)
      {
        table = new BulkRowsTable(this);
      }
      else
      {
        table = rowSetter;
      }
      return table;
    }
    /// <summary>
    /// Builds a connection to the cache database; both CacheDriver and CacheConnection must be set,
    /// otherwise the call throws before any options are built.
    /// </summary>
    public DbConnection2 BuildCacheOptions(bool pooled)
    {
      if (cacheConnectionFactory == null)
      {
        cacheConnectionFactory = new CacheConnectionFactory(this);
      }
      String driver = this.GetCacheConfig().GetDriver();
      if (StringUtil.IsNullOrEmpty(driver))
      {
        throw CacheErrorFactory.CreateWithState(ErrorCode.Connection, 327683, "No driver for the cache database was configured. Set this with the CacheDriver property.");
      }
      String cacheConnection = this.GetCacheConfig().GetConnectionString();
      if (StringUtil.IsNullOrEmpty(cacheConnection))
      {
        throw CacheErrorFactory.CreateWithState(ErrorCode.Connection, 327683, "The connection string to the cache was not configured. Set this with the CacheConnection property.");
      }
      // Option values are strings; booleans and numbers are concatenated with "" so true becomes
      // "True", and SetOption drops any key whose value is null.
      ColumnEncodings options = new ColumnEncodings();
      LoggingConfig config = this.CreateLoggingConfig();
      SetOption(options, "storegmtdatetime", config.StoreGmtDateTime + "");
      SetOption(options, "datetimestringformat", GetLocalProperty("DateTimeStringFormat"));
      SetOption(options, "booleanasbit", GetLocalProperty("BooleanAsBit"));
      SetOption(options, "ignoretypeerrors", GetLocalProperty("ignoretypeerrors"));
      SetOption(options, "verbosity", GetLocalProperty("Verbosity"));
      SetOption(options, "providername", driver);
      SetOption(options, "connectionstring", cacheConnection);
      SetOption(options, "commandtimeout", config.CommandTimeout + "");
      SetOption(options, "tablenamemaxsize", config.TableNameMaxSize + "");
      SetOption(options, "replaceinvaliddateswithnull", config.ReplaceInvalidDatesWithNull + "");
      SetOption(options, "bytespercharacter", config.BytesPerCharacter + "");
      SetOption(options, "userconnectionid", GetUserConnectionId());
      SetOption(options, "storevalueascaesensitive", GetBoolProperty(ConnectionFlag.StoreValuesCaseSensitive, false) + "");
      // The identifier-case options are sent only when the logging config reports that they were
      // set, so unset values keep the cache driver's own behavior.
      if (config.HasLowerCaseSetting)
      {
        SetOption(options, "storeslowercaseidentifiers", config.StoresLowerCase + "");
      }
      if (config.HasUpperCaseSetting)
      {
        SetOption(options, "storesuppercaseidentifiers", config.StoresUpperCase + "");
      }
      // GetCacheSchema maps an empty value to null, which makes SetOption remove "schema" instead
      // of sending an empty string.
      SetOption(options, "schema", this.GetCacheSchema());
      DbConnection2 connection;
      if (pooled)
      {
        connection = cacheConnectionFactory.CreatePooled(driver, options);
      }
      else
      {
        connection = cacheConnectionFactory.Create(driver, options);
      }
      return connection;
    }
    public LookupTable<String,ColumnMapping> GetTableColumns(DbObject query)
    {
      LookupTable<String,ColumnMapping> columns = this.GetTableColumns(query, GetPseudoColumns());
      return columns;
    }
    /// <summary>
    /// Returns a map from lowercased table alias to that table's columns, built by walking the
    /// statement tree; a null query gives an empty map.
    /// </summary>
    public virtual LookupTable<String,ColumnMapping> GetTableColumns(DbObject query, PseudoColumnSet pseudo)
    {
      if (query != null)
      {
        LookupTable<String,ColumnMapping> columns = new LookupTable<String,ColumnMapping>();
        this.CollectColumns(query, columns, null, pseudo);
        return columns;
      }
      else
      {
        return new LookupTable<String,ColumnMapping>();
      }
    }
    public ISqlDialect GetDescriptorCache()
    {
      if (descriptorCache == null)
      {
        descriptorCache = new ISqlDialect(this);
      }
      return descriptorCache;
    }
    /// <summary>
    /// Dropping the reference makes the next GetDescriptorCache call build a new cache.
    /// </summary>
    public void ResetDescriptorCache()
    {
      descriptorCache = null;
    }
    /// <summary>
    /// Returns every key in the property bag, because GetValueKeys treats a null prefix as a match
    /// for all keys.
    /// </summary>
    public ValueList<String> GetTableNames()
    {
      ValueList<String> names = this.GetValueKeys(null);
      return names;
    }
    /// <summary>
    /// Prefix matching is case-insensitive; a null key in the bag is always included.
    /// </summary>
    public ValueList<String> GetValueKeys(String prefix)
    {
      ValueList<String> keys = new ValueList<String>();
      IStreamSource enumerator = connectionValues.GetKeyEnumerator();
      while (enumerator.Next())
      {
        String key = (String)enumerator.Current();
        if (prefix == null || key == null || StringUtil.StartsWith(key, prefix, true))
        {
          keys.Add(key);
        }
      }
      return keys;
    }
    /// <summary>
    /// Writes while the connection is closed, or for names starting with "_"; a "_modify_" prefix
    /// is stripped, so "_modify_Timeout" stores "Timeout" even on an open connection.
    /// </summary>
    public void ReplaceConfigPrefix(String name, String value)
    {
      if (!IsOpen() || name == null || name.StartsWith("_"))
      {
        if (name.StartsWith("_modify_"))
        {
          name = name.Substring("_modify_".Length);
        }
        SetValue(name, value);
      }
    }
    /// <summary>
    /// Only string values are returned; an object stored under a key, such as a views store, reads
    /// as null here.
    /// </summary>
    public String GetLocalProperty(String name)
    {
      Object value = GetValue(name);
      String result;
      if (value is String)
      {
        result = (String)value;
      }
      else
      {
        result = null;
      }
      return result;
    }
    public String GetRawString(String name)
    {
      Object value = GetRawValue(name);
      String result;
      if (value is String)
      {
        result = (String)value;
      }
      else
      {
        result = null;
      }
      return result;
    }
    /// <summary>
    /// Same lookup as GetValue without the "_defaultlocation" case; "_userconnection" still
    /// resolves to the connection id when nothing is stored under it.
    /// </summary>
    public Object GetRawValue(String name)
    {
      String key = StringUtil.NormalizeKey(name);
      Object value = connectionValues.Get(key);
      if (value != null)
      {
        return value;
      }
      else if (key.Equals("_userconnection"))
      {
        return userConnectionId;
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Stored values win; otherwise two virtual keys are computed: "_userconnection" returns the
    /// connection id and "_defaultlocation" derives a folder.
    /// </summary>
    public Object GetValue(String name)
    {
      String key = StringUtil.NormalizeKey(name);
      Object value = connectionValues.Get(key);
      String location;
      if (value != null)
      {
        return value;
      }
      else if (key.Equals("_userconnection"))
      {
        return userConnectionId;
      }
      else if (key.Equals("_defaultlocation"))
      {
        // The Location property is used first; when it is empty, the parent folder of the cache's
        // default location is used, and errors there leave the empty value.
        location = GetLocalProperty("Location");
        if (location == null || location.Length <= 0)
        {
          try
          {
            location = new LogFile(GetDefaultLocation()).GetParent();
          }
          catch (Exception)
          {
          }
        }
        else if (location.StartsWith("file://"))
        {
          location = StringUtil.FileUrlToPath(location);
        }
        return location;
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Only parse failures reported as CodedException fall back to the default; other exceptions
    /// propagate to the caller.
    /// </summary>
    public bool GetBoolSetting(String name, bool defaultValue)
    {
      try
      {
        return StringUtil.ToBool(this.GetLocalProperty(name), defaultValue);
      }
      catch (CodedException)
      {
        return defaultValue;
      }
    }
    public int GetIntSetting(String name, int defaultValue)
    {
      try
      {
        return StringUtil.ToInt(this.GetLocalProperty(name), defaultValue);
      }
      catch (CodedException)
      {
        return defaultValue;
      }
    }
    public void SetPassthroughEnabled(bool enabled)
    {
      passthroughEnabled = enabled;
    }
    public bool IsPassthroughEnabled()
    {
      bool enabled = passthroughEnabled;
      return enabled;
    }
    /// <summary>
    /// Stores the sink for later; an active file logger gets it directly, and an open connection
    /// without one rebuilds its logger so the sink target can be chosen.
    /// </summary>
    public void SetLogSink(LogRecord sink)
    {
      logSink = sink;
      if (logger is FileLogger)
      {
        ((FileLogger)logger).SetSink(sink);
      }
      else if (isOpen)
      {
        this.ConfigureLogger();
      }
    }
    /// <summary>
    /// Checks IsEnabled before formatting so disabled levels cost nothing; every exception is
    /// swallowed so logging can never break the caller.
    /// </summary>
    public void Log(int level, ErrorCategory category, String message, params Object[] args)
    {
      try
      {
        CommandContext current = this.GetLogger();
        if (current != null && current.IsEnabled(level, category))
        {
          this.WriteLog(current, level, category, message, args);
        }
      }
      catch (Exception) {}
    }
    /// <summary>
    /// The entry delegate is only invoked when the level is enabled, so expensive messages are
    /// built only when they will be written.
    /// </summary>
    public void LogDeferred(int level, ErrorCategory category, LogEntry entry)
    {
      try
      {
        CommandContext current = this.GetLogger();
        if (current != null && entry != null && current.IsEnabled(level, category))
        {
          current.ReportFormatted(level, this.DecorateCategory(category), entry());
        }
      }
      catch (Exception) {}
    }
    public void WriteLog(CommandContext target, int level, ErrorCategory category, String message, params Object[] args)
    {
      try
      {
        target.ReportFormatted(level, this.DecorateCategory(category), message, args);
      }
      catch (Exception) {}
    }
    /// <summary>
    /// A null category stays null; otherwise the connection id, current thread id and query id name
    /// are attached to each log record.
    /// </summary>
    private ErrorCategory DecorateCategory(ErrorCategory category)
    {
      ErrorCategory result = category == null ? null : category.WithSource(userConnectionId).WithThreadId(StringUtil.GetThreadId()).WithIndex(queryIdName);
      return result;
    }
    public String GetQueryIdName()
    {
      String name = queryIdName;
      return name;
    }
    public void SetQueryIdName(String name)
    {
      queryIdName = name;
    }
    /// <summary>
    /// Like the other transaction helpers below, it uses the lazily created metadata store and
    /// rewraps any failure with the Connection error code.
    /// </summary>
    public bool IsReady()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        return source.IsReady();
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    public void SetAutoCommit(bool enabled)
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        source.SetEnabled(enabled);
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    public void CloseDataSource()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        source.Close();
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    public void Commit()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        source.Commit();
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    public void Rollback()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        source.Rollback();
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    public int GetTransactionCount()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        return source.GetDepth();
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    /// <summary>
    /// The level is passed to SetDepth, the same member whose value GetTransactionCount reads
    /// through GetDepth.
    /// </summary>
    public void SetIsolationLevel(int level)
    {
      IDataSource source = this.GetMetadataStoreLazy();
      try
      {
        source.SetDepth(level);
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
    }
    public ConnectionProperties GetConnectionProperties()
    {
      ConnectionProperties properties = connectionProperties;
      return properties;
    }
    /// <summary>
    /// An open connection returns the dialect built during Initialize; a closed one builds a new
    /// dialect on each call.
    /// </summary>
    public SqlDialect GetActiveStore()
    {
      SqlDialect dialect;
      if (isOpen)
      {
        dialect = this.sqlDialect;
      }
      else
      {
        dialect = this.CreateSqlDialect();
      }
      return dialect;
    }
    /// <summary>
    /// Creates the store once; on failure the message is logged and the exception rethrown with its
    /// stack intact, leaving the field null so the next call tries again.
    /// </summary>
    public virtual IDataSource GetMetadataStoreLazy()
    {
      if (dataSource == null)
      {
        try
        {
          dataSource = this.CreateMetadataStore();
        }
        catch (Exception ex)
        {
          Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
          throw;
        }
      }
      return dataSource;
    }
    /// <summary>
    /// A local "supportenhancedsql" setting overrides the provider flag, which defaults to true;
    /// true builds the store with TypeKind.Unset, false with TypeKind.Default.
    /// </summary>
    public virtual IDataSource CreateMetadataStore()
    {
      IDataSource source;
      if (GetBoolSetting("supportenhancedsql", GetBoolProperty(ConnectionFlag.SupportsEnhancedSql, true)))
      {
        source = CreateStoreByType(TypeKind.Unset);
      }
      else
      {
        source = CreateStoreByType(TypeKind.Default);
      }
      return source;
    }
    /// <summary>
    /// Wraps the shared store in a new UserViewsSource on each call when a views file is configured
    /// and the connection is not metadata-only; the wrapper is not cached.
    /// </summary>
    public virtual IDataSource CreateCachedStore()
    {
      IDataSource source = this.GetMetadataStoreLazy();
      if (!connectionProperties.IsMetadataOnly() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsFile()))
      {
        source = new UserViewsSource(this, source);
        if (GetValue("UserDefinedViewsStore") != null)
        {
          Object store = GetValue("UserDefinedViewsStore");
          ((UserViewsSource)source).AddProvider(new StoredViewsProvider(this, store));
        }
        ((UserViewsSource)source).AddProvider(FileViewsProvider.Create(this, this.GetUserDefinedViewsFile()));
      }
      return source;
    }
    /// <summary>
    /// A configured store type is preferred: a one-parameter constructor taking a ConfigReader gets
    /// this connection, otherwise the parameterless constructor is used and the kind is ignored.
    /// </summary>
    public IDataSource CreateStoreByType(TypeKind kind)
    {
      System.Type storeType = GetConnectionProperties().GetStoreType();
      if (storeType != null)
      {
        ConstructorInfo[] constructors = storeType.GetConstructors();
        foreach (ConstructorInfo constructor in constructors)
        {
          System.Reflection.ParameterInfo[] parameters = constructor.GetParameters();
          if (parameters.Length == 1 && typeof(ConfigReader).IsAssignableFrom(parameters[0].ParameterType))
          {
            return (IDataSource)constructor.Invoke(new object[]{this});
          }
        }
        return (IDataSource)System.Activator.CreateInstance(storeType);
      }
      else
      {
        // Without a configured store type, LdapConnectionFactory builds the store and receives the
        // requested kind.
        return LdapConnectionFactory.CreateConnection(this, kind);
      }
    }
    public String GetUserConnectionId()
    {
      String id = userConnectionId;
      return id;
    }
    /// <summary>
    /// Each call builds a new registry that is given the connection's own registry as its second
    /// argument.
    /// </summary>
    public FunctionRegistry CreateTableMapper()
    {
      FunctionRegistry registry = new FunctionRegistry((ConfigSource)this, functionRegistry);
      return registry;
    }
    /// <summary>
    /// A null query returns the connection-wide registry; otherwise the registry's per-query view
    /// is returned.
    /// </summary>
    public TypeResolver GetTableMapper(DbObject query)
    {
      TypeResolver resolver;
      if (query == null)
      {
        resolver = functionRegistry;
      }
      else
      {
        resolver = functionRegistry.ForQuery(query);
      }
      return resolver;
    }
    /// <summary>
    /// Prefers a registered service of the GetLogFilePath type and otherwise falls back to a
    /// DefaultOAuthProvider bound to this connection; the result is cached until ReleaseResources.
    /// </summary>
    public GetLogFilePath GetOAuthProviderOrDefault()
    {
      if (oauthProvider == null)
      {
        oauthProvider = (GetLogFilePath)this.GetRegisteredService(typeof(GetLogFilePath));
        if (oauthProvider == null)
        {
          oauthProvider = new DefaultOAuthProvider();
          ((DefaultOAuthProvider)oauthProvider).SetConnection(this);
        }
      }
      return oauthProvider;
    }
    /// <summary>
    /// Prefers a registered schema source and falls back to DefaultSchemaSource; the chosen source
    /// is kept across Close because ReleaseResources does not clear this field.
    /// </summary>
    public ISchemaSource GetSchemaSourceOrDefault()
    {
      if (schemaSource == null)
      {
        schemaSource = (ISchemaSource)this.GetRegisteredService(typeof(ISchemaSource));
        if (schemaSource == null)
        {
          schemaSource = new DefaultSchemaSource();
        }
      }
      return schemaSource;
    }
    /// <summary>
    /// Builds a SinkLogger only when the current logger is null or the shared null logger and a
    /// record source exists; a missing connection id is shown as "NO_ID".
    /// </summary>
    public CommandContext GetLogger()
    {
      if (!(logger != null && logger != NullLogger.GetInstance() || logRecordSource == null))
      {
        logger = new SinkLogger(logRecordSource, this.GetVerbosity(), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
      }
      return logger;
    }
    public IConnectionState GetConnectionState()
    {
      IConnectionState state = connectionState;
      return state;
    }
    /// <summary>
    /// Created on first use with the export culture and the current logger; ReleaseResources clears
    /// it so the next connection rebuilds it with its own settings.
    /// </summary>
    public ValueParser2 GetExportTool()
    {
      if (exportParser == null)
      {
        exportParser = ValueParser2.CreateFromConfig((ConfigSource)this);
        exportParser.SetCulture(connectionProperties.GetExportCulture());
        exportParser.SetLogger(this.GetLogger());
      }
      return exportParser;
    }
    /// <summary>
    /// Same lazy pattern as GetExportTool, using the format-aware factory and the import culture.
    /// </summary>
    public ValueParser2 GetImportTool()
    {
      if (importParser == null)
      {
        importParser = ValueParser2.CreateWithFormats((ConfigSource)this);
        importParser.SetCulture(connectionProperties.GetImportCulture());
        importParser.SetLogger(this.GetLogger());
      }
      return importParser;
    }
    /// <summary>
    /// A per-connection clone of ValueParser2.Default, created once and cleared in
    /// ReleaseResources.
    /// </summary>
    public ValueParser2 GetDefaultValueParser()
    {
      if (defaultParser == null)
      {
        defaultParser = ValueParser2.Default.Clone();
      }
      return defaultParser;
    }
    public IConfigReader GetInstanceStore()
    {
      IConfigReader reader = profile;
      return reader;
    }
    public void RegisterFunction(ConnectionFunction function)
    {
      functionRegistry.Register(function);
    }
    /// <summary>
    /// Builds a new handler on each call: the configured type when set, else NullMarker, wrapped in
    /// QueryTranslator when the parsed settings are case sensitive; SetContext runs last on the
    /// outermost object.
    /// </summary>
    public IDispatcher GetEncryptionHandler()
    {
      System.Type handlerType = (System.Type)ReadRawProperty(ConnectionFlag.EncryptionHandlerType);
      IDispatcher handler = handlerType == null ? null : (IDispatcher)System.Activator.CreateInstance(handlerType);
      if (handler == null)
      {
        handler = new NullMarker();
      }
      if (GetSettingsHandle().caseSensitive)
      {
        handler = new QueryTranslator(handler);
      }
      handler.SetContext(this);
      return handler;
    }
    public IMappingBuilder GetJournal()
    {
      IMappingBuilder current = journal;
      return current;
    }
    public void SetJournal(IMappingBuilder value)
    {
      journal = value;
    }
    public String GetClientInfo()
    {
      String info = clientInfo;
      return info;
    }
    public void SetClientInfo(String value)
    {
      clientInfo = value;
    }
    public void SetPendingName(String value)
    {
      pendingName = value;
    }
    /// <summary>
    /// Computes once and caches until ReleaseResources: each non-empty string property becomes
    /// "key=value;", and a checksum over the same keys and values is appended.
    /// </summary>
    public String BuildConnectionStringValue()
    {
      if (StringUtil.IsNullOrEmpty(connectionStringValue))
      {
        CacheNameReader checksum = new CacheNameReader();
        TextBuilder builder = new TextBuilder();
        IStreamSource keys = connectionValues.GetKeyEnumerator();
        try
        {
          while (keys.Next())
          {
            String key = (String)keys.Current();
            if (StringUtil.IsNullOrEmpty(key))
            {
              continue;
            }
            // Private, hidden and log-setting keys and the URL and URI keys are left out of both
            // the text and the checksum.
            if (this.GetKeywordRegistry().IsPrivateKey(key) || this.GetKeywordRegistry().IsHiddenKey(key) || this.GetKeywordRegistry().IsLogSetting(key) || StringUtil.EqualsIgnoreCase(key, "URL") || StringUtil.EqualsIgnoreCase(key, "URI"))
            {
              continue;
            }
            Object value = connectionValues.Get(key);
            if (!(value is String))
            {
              continue;
            }
            if (StringUtil.IsNullOrEmpty((String)value))
            {
              continue;
            }
            // For a = "1" and b = "2" the text becomes "a=1;b=2;" followed by the checksum of "a",
            // "1", "b", "2" in enumeration order.
            builder.Append(key).Append("=").Append((String)value).Append(";");
            checksum.Append(key);
            checksum.Append((String)value);
          }
          connectionStringValue = builder.Append(checksum.GetChecksum()).ToString();
        }
        catch (Exception ex)
        {
          throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
        }
      }
      String result = connectionStringValue;
      return result;
    }
    public SchemaBase GetQueryLog()
    {
      SchemaBase log = queryLog;
      return log;
    }
    /// <summary>
    /// Created on first use with whatever logger is current at that moment; ReleaseResources closes
    /// it.
    /// </summary>
    public IResultWriter GetDataCache()
    {
      if (dataCache == null)
      {
        dataCache = new DataCache(this.GetLogger());
      }
      return dataCache;
    }
    /// <summary>
    /// Built once from provider properties, each with its own default, and kept for the life of the
    /// instance.
    /// </summary>
    public ITransaction GetTransaction()
    {
      if (transaction == null)
      {
        String isolation = GetStringProperty(ConnectionFlag.TransactionIsolation, LiteralValue.Defaults.IsolationLevel);
        String defaultIsolation = GetStringProperty(ConnectionFlag.TransactionIsolation, DbParameter2.Defaults.DefaultIsolation);
        String name = GetStringProperty(ConnectionFlag.TransactionName, null);
        String timeout = GetStringProperty(ConnectionFlag.TransactionTimeout, LiteralValue.Defaults.Timeout);
        String mode = GetStringProperty(ConnectionFlag.TransactionMode, LiteralValue.Defaults.Mode);
        transaction = new ITransaction(isolation, defaultIsolation, name, timeout, mode);
      }
      return transaction;
    }
    /// <summary>
    /// Built once with no query or columns and kept across Close.
    /// </summary>
    public IMetadataSource2 GetMetadataStore()
    {
      IMetadataSource2 store;
      if (metadataStore == null)
      {
        metadataStore = new CreateDefaultStore(this, null, null);
      }
      store = metadataStore;
      return store;
    }
    /// <summary>
    /// The raw provider property is cast to a string array, so a value of any other type fails
    /// here.
    /// </summary>
    public ColumnSet GetSettingsList()
    {
      String[] names = (String[])ReadRawProperty(ConnectionFlag.SettingsList);
      ColumnSet settings = ColumnSet.FromArray(names);
      return settings;
    }
    public ICacheStore GetHostInfo()
    {
      ICacheStore store = ResultBuilder.Default;
      return store;
    }
    /// <summary>
    /// Parses the settings if needed and returns the shared settings object.
    /// </summary>
    internal ServerConfiguration GetSettingsHandle()
    {
      this.ConnectionSettingsValues.Initialize(this);
      ServerConfiguration settings = this.ConnectionSettingsValues;
      return settings;
    }
    public CacheConfig GetCacheConfig()
    {
      CacheConfig config = CacheDatabase;
      return config;
    }
    /// <summary>
    /// Built once; a format is set only when both prefix and suffix are configured, for example "["
    /// and "]" give "[{0}]".
    /// </summary>
    public ConnectionScope GetSqlFormatter()
    {
      if (sqlFormatter == null)
      {
        sqlFormatter = ConnectionScope.Factory.Create();
        String prefix = GetStringProperty(ConnectionFlag.FormatPrefix, null);
        String suffix = GetStringProperty(ConnectionFlag.FormatSuffix, null);
        if (prefix != null && suffix != null)
        {
          sqlFormatter.SetFormat(prefix + "{0}" + suffix);
        }
      }
      return sqlFormatter;
    }
    /// <summary>
    /// Defaults to 15 and keeps it when the Timeout property is missing or does not parse.
    /// </summary>
    public int GetTimeout()
    {
      int timeout = 15;
      try
      {
        timeout = ValueParser.ParseInt(this.GetRawString("Timeout"));
      }
      catch (Exception) {}
      return timeout;
    }
    /// <summary>
    /// Returns "" for an unset location; "file" URLs are turned into paths before normalizing, and
    /// a null normalization result also becomes "".
    /// </summary>
    public String GetLocationPath()
    {
      String location = GetLocalProperty("Location");
      if (StringUtil.IsNullOrEmpty(location))
      {
        return "";
      }
      String scheme = StringUtil.GetScheme(location);
      if (StringUtil.EqualsIgnoreCase("file", scheme))
      {
        location = StringUtil.FileUrlToPath(location);
      }
      location = StringUtil.NormalizePath(location);
      return location == null ? "" : location;
    }
    /// <summary>
    /// Uses the UserDefinedViews property, else "UserDefinedViews.json" inside the location; with
    /// no location it stays null and is looked up again on the next call.
    /// </summary>
    public String GetUserDefinedViewsFile()
    {
      if (userDefinedViewsFile == null)
      {
        userDefinedViewsFile = GetLocalProperty("UserDefinedViews");
        if (StringUtil.IsNullOrEmpty(userDefinedViewsFile))
        {
          String location = this.GetLocationPath();
          if (StringUtil.IsNullOrEmpty(location))
          {
            userDefinedViewsFile = null;
          }
          else
          {
            userDefinedViewsFile = StringUtil.CombinePath(location, "UserDefinedViews.json");
          }
        }
      }
      return userDefinedViewsFile;
    }
    /// <summary>
    /// Unset means false, so passthrough must be turned on explicitly.
    /// </summary>
    public bool IsQueryPassthrough()
    {
      this.ConnectionSettingsValues.Initialize(this);
      if (this.ConnectionSettingsValues.queryPassthrough.HasValue)
      {
        return this.ConnectionSettingsValues.queryPassthrough.Value;
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// Any error while resolving is treated as verbosity 1, so this getter never throws.
    /// </summary>
    public int GetVerbosity()
    {
      try
      {
        return ResolveVerbosity(false);
      }
      catch (Exception)
      {
        return 1;
      }
    }
    /// <summary>
    /// Looks at the logging environment variable first and the Verbosity property second, clamps to
    /// 1..5 and caches the result in the parsed settings until the next Reset.
    /// </summary>
    private int ResolveVerbosity(bool validate)
    {
      if (!this.ConnectionSettingsValues.verbosity.HasValue)
      {
        String value = DataTypeConverter.GetEnvironmentVariable("EVDEFEN_LOG_VERBOSITY", null, null);
        if (StringUtil.IsNullOrEmpty(value))
        {
          value = this.GetLocalProperty("Verbosity");
        }
        // Only ConfigureLogger validates; it passes true, so a non-integer value fails Initialize
        // instead of being quietly replaced.
        if (validate && !StringUtil.IsNullOrEmpty(value) && !StringUtil.IsInteger(value))
        {
          throw CacheErrorFactory.CreateWithState(ErrorCode.Connection, 327683, "Invalid Verbosity value: {0}, acceptable values for Verbosity are 1,2,3,4,5", value);
        }
        // Clamped between 1 and 5: "9" gives 5, "0" gives 1, and an empty value uses the ToInt
        // default of 1.
        this.ConnectionSettingsValues.verbosity = new int?(Math.Min(Math.Max(StringUtil.ToInt(value, 1), 1), 5));
      }
      return this.ConnectionSettingsValues.verbosity.Value;
    }
    /// <summary>
    /// Unset means false, like IsQueryPassthrough.
    /// </summary>
    public bool IsOffline()
    {
      this.ConnectionSettingsValues.Initialize(this);
      if (this.ConnectionSettingsValues.offline.HasValue)
      {
        return this.ConnectionSettingsValues.offline.Value;
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// A new settings object on each call; Open and ReleaseResources use it to skip license
    /// handling for embedded use.
    /// </summary>
    public CachedSettings CreateAuthFlags()
    {
      return new CachedSettings(this);
    }
    /// <summary>
    /// Maps an exact requested type to its slot in the service set; subclasses of the listed types
    /// and any other type get null, and so does every request made before Initialize.
    /// </summary>
    public Object GetRegisteredService(System.Type serviceType)
    {
      if (services == null)
      {
        return null;
      }
      else if (serviceType == typeof(ProviderBase))
      {
        return services.EngineSettings;
      }
      else if (serviceType == typeof(PropertyProvider))
      {
        return services.PropertyProvider;
      }
      else if (serviceType == typeof(TypeResolver))
      {
        return services.TypeResolver;
      }
      else if (serviceType == typeof(IProviderHandler))
      {
        return services.ProviderHandler;
      }
      else if (serviceType == typeof(ISchemaSource))
      {
        return services.SchemaSource;
      }
      else if (serviceType == typeof(TableColumnReaderBase))
      {
        return services.TableColumnReader;
      }
      else if (serviceType == typeof(ColumnReaderBase))
      {
        return services.ColumnReader;
      }
      else if (serviceType == typeof(GetLogFilePath))
      {
        return services.OAuthProvider;
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Commits every statement sink found in the metadata chain, in outer-to-inner order, through
    /// one composite sink.
    /// </summary>
    public void ProcessPendingUpdates()
    {
      IStatementSink sink = this.GetUpdateSink();
      if (sink != null)
      {
        sink.Commit();
      }
    }
    /// <summary>
    /// Empty catalog or schema arguments fall back to the connection's current ones before the
    /// target table is loaded into the sinks.
    /// </summary>
    public void ApplyUpdatePayload(String catalog, String schema, String table)
    {
      String catalogName = StringUtil.IsNullOrEmpty(catalog) ? this.GetCatalogName() : catalog;
      String schemaName = StringUtil.IsNullOrEmpty(schema) ? GetSchemaName() : schema;
      IStatementSink sink = GetUpdateSink();
      if (sink != null)
      {
        sink.LoadTable(MappingSpec.Create(catalogName, schemaName, table).Resolve());
      }
    }
    /// <summary>
    /// Walks the whole chain, including the innermost source, and collects sinks: caching layers
    /// contribute their own statement sink, other layers count if they are sinks themselves.
    /// </summary>
    public IStatementSink GetUpdateSink()
    {
      IDataSource source = this.GetMetadataSource();
      ValueList<IStatementSink> sinks = new ValueList<IStatementSink>();
      while (source != null)
      {
        if (source is CacheContextFactory)
        {
          sinks.Add(((CacheContextFactory)source).GetStatementSink());
        }
        else if (source is IStatementSink)
        {
          sinks.Add((IStatementSink)source);
        }
        source = source.GetInner();
      }
      // Returns null rather than an empty composite when no layer can accept statements.
      if (sinks.GetCount() == 0)
      {
        return null;
      }
      return new CompositeStatementSink(sinks);
    }
    public ProviderBase GetEngineSettings()
    {
      ProviderBase settings;
      if (services == null)
      {
        settings = null;
      }
      else
      {
        settings = services.EngineSettings;
      }
      return settings;
    }
    public IProviderHandler GetProviderHandler()
    {
      IProviderHandler handler;
      if (services == null)
      {
        handler = null;
      }
      else
      {
        handler = services.ProviderHandler;
      }
      return handler;
    }
    public IStringSplitter GetPipelineHandler()
    {
      IStringSplitter splitter;
      if (services == null)
      {
        splitter = null;
      }
      else
      {
        splitter = services.StringSplitter;
      }
      return splitter;
    }
    /// <summary>
    /// When SupportsSchemas is set, writes go to the location itself; otherwise a custom schema
    /// adds a subfolder, while the built-in default and the customized default schema names map to
    /// the location itself.
    /// </summary>
    public String GetSchemaForWrite()
    {
      if (this.GetBoolPropertyDefault(ConnectionFlag.SupportsSchemas))
      {
        return this.GetLocationPath();
      }
      String schema = GetSchemaName();
      if (schema != null && !StringUtil.EqualsIgnoreCase(schema, "ActiveDirectory") && !StringUtil.EqualsIgnoreCase(schema, GetLocalProperty("CustomizedDefaultSchemaName")))
      {
        // With location "/data" and schema "sales", the result is the location with "sales"
        // appended as a path segment.
        return StringUtil.AppendPath(this.GetLocationPath(), schema, false);
      }
      else
      {
        return this.GetLocationPath();
      }
    }
    /// <summary>
    /// Active only when the SchemaFromProfile flag is set: the "schema" property wins, else the
    /// profile's file name without its ".apip" extension, so "/p/crm.apip" gives "crm".
    /// </summary>
    internal String GetProfileSchema()
    {
      if (!this.GetBoolPropertyDefault(ConnectionFlag.SchemaFromProfile))
      {
        return "";
      }
      String schema = GetLocalProperty("schema");
      if (schema == null || schema.Length <= 0)
      {
        String profileName = GetLocalProperty("profile");
        if (StringUtil.EndsWith(profileName, ".apip", true))
        {
          try
          {
            schema = StringUtil.ReplaceIgnoreCase(StringUtil.GetFileName(profileName), ".apip", "");
          }
          catch (Exception)
          {
            // If the file name cannot be taken, the whole profile value is used as the schema.
            schema = profileName;
          }
        }
        else
        {
          schema = profileName;
        }
      }
      return schema;
    }
    /// <summary>
    /// Returns "" when no log file is configured, so callers can test with IsNullOrEmpty.
    /// </summary>
    internal String GetLogFileName()
    {
      this.ConnectionSettingsValues.Initialize(this);
      if (this.ConnectionSettingsValues.logFile != null)
      {
        return this.ConnectionSettingsValues.logFile;
      }
      else
      {
        return "";
      }
    }
    public String GetLogPrefix()
    {
      this.ConnectionSettingsValues.Initialize(this);
      if (!StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.logModules))
      {
        return this.ConnectionSettingsValues.logModules;
      }
      else
      {
        return "";
      }
    }
    public bool UsesUpperCaseIdentifiers()
    {
      bool upper = GetBoolSetting("UpperCaseIdentifiers", false);
      return upper;
    }
    /// <summary>
    /// Expands three grouped properties into single keys in a fixed order: "other", then
    /// "applicationsettings", then "profilesettings", so a later group overwrites an earlier one
    /// for the same key.
    /// </summary>
    internal void ApplyDefaultGroups()
    {
      String group = (String)connectionValues.Get("other");
      if (group != null)
      {
        this.ApplyPropertyGroup(group);
      }
      group = (String)connectionValues.Get("applicationsettings");
      if (group != null)
      {
        this.ApplyPropertyGroup(group);
      }
      group = (String)connectionValues.Get("profilesettings");
      if (group != null)
      {
        this.ApplyPropertyGroup(group);
      }
    }
    /// <summary>
    /// The group text is parsed as a connection string; each pair goes through SetValue so
    /// normalization and settings reset apply, and the enumerator is always disposed.
    /// </summary>
    internal void ApplyPropertyGroup(String group)
    {
      Enumerator2<PagingToken> pairs = DataTypeConverter.ParseConnectionString(group).Enumerate();
      try
      {
        while (pairs.MoveNext())
        {
          PagingToken pair = pairs.Current;
          SetValue(pair.token, pair.GetNextTokenOrEmpty());
        }
      }
      finally
      {
        if (pairs != null)
        {
          ((IDisposable)pairs).Dispose();
        }
      }
    }
    internal String GetSinkEventPrefix()
    {
      String prefix = sinkEventId;
      return prefix;
    }
    /// <summary>
    /// Logs the variable only when it is set and non-empty.
    /// </summary>
    public void LogEnvironmentValue(String name)
    {
      String value = DataTypeConverter.GetEnvironmentVariable(name, null, null);
      if (!StringUtil.IsNullOrEmpty(value))
      {
        Log(1, LogCategory.InfoConnect, StringFormatter.Format("Environment Variable: {0}={1}", name, value));
      }
    }
    /// <summary>
    /// Builds the masked text that CreateLoggingConfig parses, using a fixed flag set distinct from
    /// the one used for log output.
    /// </summary>
    public String GetConnectionStringLogged()
    {
      ConnectionStringMasker masker = new ConnectionStringMasker(this);
      int maskFlags = 8193;
      masker.SetFlags(maskFlags);
      String result = masker.Build();
      return result;
    }
    public String GetMaskedConnectionString()
    {
      String result = MaskConnectionString(null);
      return result;
    }
    /// <summary>
    /// With HideConnectionStringInLog the whole string becomes a fixed placeholder; otherwise a
    /// masker built from this connection, or from the given text, is used.
    /// </summary>
    public String MaskConnectionString(String connectionString)
    {
      if (GetBoolSetting("HideConnectionStringInLog", false))
      {
        return "***connection string masked***";
      }
      else
      {
        // MaskSensitiveConnectionProperties defaults to true, which ORs four more bits into 8449
        // and gives 13617.
        bool maskSensitive = GetBoolSetting("MaskSensitiveConnectionProperties", true);
        int maskFlags = 8449;
        if (maskSensitive)
        {
          maskFlags |= 32;
          maskFlags |= 16;
          maskFlags |= 1024;
          maskFlags |= 4096;
        }
        ConnectionStringMasker masker;
        if (connectionString == null)
        {
          masker = new ConnectionStringMasker(this);
        }
        else
        {
          masker = new ConnectionStringMasker(this, connectionString);
        }
        masker.SetFlags(maskFlags);
        return masker.Build();
      }
    }
    /// <summary>
    /// Masks with fixed flags; when "initiateoauth" is "OFF" (any case), the driver's ignored
    /// properties are excluded from the result.
    /// </summary>
    public String GetOAuthProperties()
    {
      ConnectionStringMasker masker = new ConnectionStringMasker(this);
      int maskFlags = 2817;
      masker.SetFlags(maskFlags);
      if (StringUtil.EqualsIgnoreCase("OFF", GetLocalProperty("initiateoauth")))
      {
        String[] ignored = DriverConfig.GetIgnoredProperties();
        foreach (String key in ignored)
        {
          masker.AddExcludedKey(key);
        }
      }
      String result = masker.Build();
      return result;
    }
    public String GetDefaultLocation()
    {
      String location = CacheDatabase.GetDefaultLocation();
      return location;
    }
    /// <summary>
    /// Trace true makes GetTableInfos include user views only when the catalog and schema name the
    /// user views schema; tables come before views in the result.
    /// </summary>
    public TableCollection GetTablesAndViews(String catalog, String schema, String table, bool trim)
    {
      OptionFlags2 options = new OptionFlags2();
      options.AllowNull = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
      options.Trim = trim;
      options.Quiet = false;
      options.Trace = true;
      try
      {
        TableCollection tables = new TableCollection();
        tables.AddRange(GetTablesInternal(catalog, schema, table, options));
        tables.AddRange(GetViewsInternal(catalog, schema, table, options));
        return tables;
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    /// <summary>
    /// Reads from the loaded property provider when there is one, otherwise from the static
    /// defaults in LdapConnectionFactory.Options, which is always the case before Initialize loads
    /// services.
    /// </summary>
    public Object ReadRawProperty(ConnectionFlag flag)
    {
      if (services != null)
      {
        PropertyProvider provider = services.PropertyProvider;
        if (provider != null)
        {
          return provider.GetProperty(flag);
        }
      }
      return LdapConnectionFactory.Options.GetValue(flag);
    }
    public String GetPropertyValue(ConnectionFlag flag)
    {
      String value = GetStringProperty(flag, "");
      return value;
    }
    /// <summary>
    /// A string array is joined with "," so ["a","b"] reads as "a,b"; any other type or null
    /// returns the default.
    /// </summary>
    public String GetStringProperty(ConnectionFlag flag, String defaultValue)
    {
      Object raw = ReadRawProperty(flag);
      String value;
      if (raw is String)
      {
        value = (String)raw;
      }
      else if (raw is String[])
      {
        value = StringUtil.Join(",", (String[])raw, true);
      }
      else
      {
        value = defaultValue;
      }
      return value;
    }
    public String[] GetStringArrayProperty(ConnectionFlag flag)
    {
      String[] values = GetStringArrayOrDefault(flag, new String[0]);
      return values;
    }
    /// <summary>
    /// Returns the value only when it already is a string array; no conversion is attempted.
    /// </summary>
    public String[] GetStringArrayOrDefault(ConnectionFlag flag, String[] defaultValue)
    {
      Object raw = ReadRawProperty(flag);
      String[] values;
      if (raw is String[])
      {
        values = (String[])raw;
      }
      else
      {
        values = defaultValue;
      }
      return values;
    }
    public bool GetBoolPropertyDefault(ConnectionFlag flag)
    {
      bool value = GetBoolProperty(flag, false);
      return value;
    }
    /// <summary>
    /// Only a stored bool counts; a string such as "true" is not parsed and yields the default.
    /// </summary>
    public bool GetBoolProperty(ConnectionFlag flag, bool defaultValue)
    {
      Object raw = ReadRawProperty(flag);
      bool value;
      if (raw is bool)
      {
        value = (bool)raw;
      }
      else
      {
        value = defaultValue;
      }
      return value;
    }
    /// <summary>
    /// Only a boxed int counts; other types yield the default without conversion.
    /// </summary>
    public int GetIntProperty(ConnectionFlag flag, int defaultValue)
    {
      Object raw = ReadRawProperty(flag);
      int value;
      if (raw is int)
      {
        value = (int)raw;
      }
      else
      {
        value = defaultValue;
      }
      return value;
    }
    public Object GetRawProperty(ConnectionFlag flag)
    {
      Object raw = ReadRawProperty(flag);
      return raw;
    }
    public Object GetPropertyOrDefault(ConnectionFlag flag, Object defaultValue)
    {
      Object raw = ReadRawProperty(flag);
      Object value;
      if (raw == null)
      {
        value = defaultValue;
      }
      else
      {
        value = raw;
      }
      return value;
    }
    /// <summary>
    /// Null when no profile has been loaded.
    /// </summary>
    public LookupTable<String,String> GetSettingsDictionary()
    {
      LookupTable<String,String> settings;
      if (profile != null)
      {
        settings = profile.GetSettings();
      }
      else
      {
        settings = null;
      }
      return settings;
    }
    /// <summary>
    /// Double-checked locking: the table is built once under the lock, and later calls read it
    /// without locking.
    /// </summary>
    public virtual bool IsBulkKeyword(String keyword)
    {
      if (bulkKeywords == null)
      {
        lock (bulkKeywordsLock)
        {
          if (bulkKeywords == null)
          {
            LookupTable<String,bool> keywords = new LookupTable<String,bool>();
            // The configured keyword list is split on commas; each name is stored as a key with
            // value true.
            String[] names = StringUtil.SplitList(DriverConfig.GetBulkKeywords(), true, ",", true);
            if (names != null)
            {
              foreach (String name in names)
              {
                keywords.Set(name, true);
              }
            }
            bulkKeywords = keywords;
          }
        }
      }
      return bulkKeywords.ContainsKey(keyword);
    }
    public bool IsKeywordEnabled(String keyword)
    {
      bool enabled = StringUtil.ContainsIgnoreCase(DriverConfig.GetEnabledKeywords(), keyword);
      return enabled;
    }
    public DataConnection GetSelf()
    {
      DataConnection self = this;
      return self;
    }
    /// <summary>
    /// Demands the permission that matches the statement kind, then picks the writer: the "General"
    /// batch mode always uses BatchCommand, otherwise bulk or row-by-row depending on the keywords.
    /// </summary>
    public BulkWriter GetCommandHandler(DbObject statement)
    {
      if (statement is PlainInsertStatement)
      {
        DemandPermission(TraceOptions.FlagTwo, "INSERT");
      }
      else if (statement is QueryBlock)
      {
        DemandPermission(TraceOptions.FlagFour, "UPDATE");
      }
      else if (statement is DeleteStatement3)
      {
        DemandPermission(TraceOptions.MaskByIgnoreFlag, "DELETE");
      }
      else if (statement is UpsertStatement)
      {
        DemandPermission(TraceOptions.FlagEight, "UPSERT");
      }
      BulkWriter writer;
      if (StringUtil.EqualsIgnoreCase("General", this.GetPropertyValue(ConnectionFlag.BatchMode)))
      {
        writer = new BatchCommand(this);
      }
      else
      {
        String[] keywords = this.GetBulkOperationKeywords(statement);
        bool useBulk = false;
        // Bulk is used only when the keyword list has the BULK_ entry for this statement kind, for
        // example an insert with "BULK_INSERT" in the list; the check ignores case.
        if (keywords != null && keywords.Length > 0)
        {
          if (statement is PlainInsertStatement)
          {
            if (StringUtil.ContainsIgnoreCase(keywords, "BULK_INSERT"))
            {
              useBulk = true;
            }
          }
          else if (statement is QueryBlock)
          {
            if (StringUtil.ContainsIgnoreCase(keywords, "BULK_UPDATE"))
            {
              useBulk = true;
            }
          }
          else if (statement is DeleteStatement3)
          {
            if (StringUtil.ContainsIgnoreCase(keywords, "BULK_DELETE"))
            {
              useBulk = true;
            }
          }
          else if (statement is UpsertStatement)
          {
            if (StringUtil.ContainsIgnoreCase(keywords, "BULK_UPSERT"))
            {
              useBulk = true;
            }
          }
        }
        if (useBulk)
        {
          writer = new BulkBatchCommand(this);
        }
        else
        {
          writer = new RowBatchCommand(this);
        }
      }
      // Batch writers get options 1 and 2 from QueryHelper.ParseColumnFlags; other writer types
      // receive no column flags.
      if (writer is BatchCommandBase)
      {
        ((BatchCommandBase)writer).SetOption(1, QueryHelper.ParseColumnFlags(this, 1));
        ((BatchCommandBase)writer).SetOption(2, QueryHelper.ParseColumnFlags(this, 2));
      }
      return writer;
    }
    /// <summary>
    /// With a pipeline splitter, keywords are looked up for the statement's target; without one, a
    /// global list is built from the driver's bulk keyword settings.
    /// </summary>
    public String[] GetBulkOperationKeywords(DbObject statement)
    {
      String[] keywords = null;
      IStringSplitter splitter = GetPipelineHandler();
      if (splitter != null)
      {
        // With a splitter, a null statement or a statement without a target returns null rather
        // than an empty array.
        if (statement != null && statement.GetIdentifier() != null)
        {
          MappingSpec target = statement.GetIdentifier();
          String catalog = target.GetCatalog();
          // An empty catalog or schema on the target falls back to the property named by the
          // provider's catalog or schema property name flag.
          if (StringUtil.IsNullOrEmpty(catalog))
          {
            String catalogProperty = GetStringProperty(ConnectionFlag.CatalogPropertyName, null);
            if (!StringUtil.IsNullOrEmpty(catalogProperty))
            {
              catalog = GetLocalProperty(catalogProperty);
            }
          }
          String schema = target.GetSchema();
          if (StringUtil.IsNullOrEmpty(schema))
          {
            String schemaProperty = GetStringProperty(ConnectionFlag.SchemaPropertyName, null);
            if (!StringUtil.IsNullOrEmpty(schemaProperty))
            {
              schema = GetLocalProperty(schemaProperty);
            }
          }
          // A splitter that is also an IPathResolver receives the connection and the statement as
          // well as the names.
          if (splitter is IPathResolver)
          {
            keywords = ((IPathResolver)splitter).ResolveBulkKeywords(this, statement, catalog, schema, target.GetTableName());
          }
          else
          {
            keywords = splitter.GetBulkKeywords(catalog, schema, target.GetTableName());
          }
        }
      }
      else
      {
        // The fallback list holds only the operations whose lowercase keyword is configured, for
        // example "bulkinsert" adds "BULK_INSERT".
        ValueList<String> names = new ValueList<String>();
        if (IsBulkKeyword("bulkinsert"))
        {
          names.Add("BULK_INSERT");
        }
        if (IsBulkKeyword("bulkupdate"))
        {
          names.Add("BULK_UPDATE");
        }
        if (IsBulkKeyword("bulkdelete"))
        {
          names.Add("BULK_DELETE");
        }
        if (IsBulkKeyword("bulkupsert"))
        {
          names.Add("BULK_UPSERT");
        }
        keywords = names.ToArray();
      }
      return keywords;
    }
    public uint GetPermissions()
    {
      uint current = permissions;
      return current;
    }
    public bool HasPermission(uint permission)
    {
      bool granted = DataTypeConverter.HasPermission(this, permission);
      return granted;
    }
    public void CheckPermission(String name, String operation)
    {
      DataTypeConverter.CheckPermission(this, name, operation);
    }
    public void DemandPermission(uint permission, String operation)
    {
      DataTypeConverter.DemandPermission(this, permission, operation);
    }
    /// <summary>
    /// Parsed once from the PseudoColumns property and kept until ReleaseResources clears it.
    /// </summary>
    public PseudoColumnSet GetPseudoColumns()
    {
      if (pseudoColumns == null)
      {
        String definition = GetLocalProperty("PseudoColumns");
        pseudoColumns = PseudoColumnSet.Parse(definition);
      }
      return pseudoColumns;
    }
    private ITraceSink listener = null;
    public void SetListener(ITraceSink value)
    {
      listener = value;
    }
    /// <summary>
    /// Forwards trace events only when a listener has been set; otherwise the event is dropped.
    /// </summary>
    public void TraceEvent(String name, int code, String message, bool isError)
    {
      if (listener != null)
      {
        listener.TraceEvent(name, code, message, isError);
      }
    }
    public ValueMode GetEmptyValueMode()
    {
      ValueMode mode = emptyValueMode;
      return mode;
    }
    public ValueMode GetNullValueMode()
    {
      ValueMode mode = nullValueMode;
      return mode;
    }
    /// <summary>
    /// Resolves and caches the default catalog name and the user views schema name, each from a
    /// property with a built-in fallback; a null catalog matches any catalog, while the schema must
    /// match case-insensitively.
    /// </summary>
    internal bool IsUserViewsSchema(String catalog, String schema)
    {
      if (StringUtil.IsNullOrEmpty(defaultCatalogName))
      {
        defaultCatalogName = GetLocalProperty("CustomizedDefaultCatalogName");
        if (StringUtil.IsNullOrEmpty(defaultCatalogName))
        {
          defaultCatalogName = "EvdeFen";
        }
      }
      if (StringUtil.IsNullOrEmpty(userViewsSchemaName))
      {
        userViewsSchemaName = GetLocalProperty("UserViewsSchemaName");
        if (StringUtil.IsNullOrEmpty(userViewsSchemaName))
        {
          userViewsSchemaName = "UserViews";
        }
      }
      bool result = (catalog == null || StringUtil.EqualsIgnoreCase(catalog, defaultCatalogName)) && StringUtil.EqualsIgnoreCase(schema, userViewsSchemaName);
      return result;
    }
    /// <summary>
    /// Returns a fixed keyword list; only in passthrough mode may the provider replace it, and a
    /// provider string array is joined with commas.
    /// </summary>
    internal String GetReservedKeywords()
    {
      String keywords = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
      if (this.IsQueryPassthrough())
      {
        keywords = GetStringProperty(ConnectionFlag.ReservedKeywords, keywords);
      }
      return keywords;
    }
    /// <summary>
    /// When ShowAPICallColumn is off, the cached value is returned without loading anything; when
    /// on, the columns are loaded once from the "sys_extensionColumns.rsd" definition.
    /// </summary>
    public ColumnMapping GetApiCallColumns()
    {
      if (!GetBoolSetting("ShowAPICallColumn", false))
      {
        return apiCallColumns;
      }
      if (apiCallColumns == null)
      {
        QueryFactory factory = GetQueryFactory();
        ConfigEntry file = factory.FindFile("sys_extensionColumns.rsd");
        if (file != null)
        {
          ValueList<IStringList> items = factory.ReadItems(file);
          if (items.GetCount() > 0)
          {
            apiCallColumns = DefaultValues2.BuildColumns(items, this);
          }
        }
      }
      return apiCallColumns;
    }
    /// <summary>
    /// Like GetColumnMapping but with caching off and the caller choosing the two flags that decide
    /// GetColumnsInternal's extra filters.
    /// </summary>
    public ColumnMapping GetColumnList(String catalog, String schema, String table, bool useIndex, bool useJoin)
    {
      FeatureFlags options = new FeatureFlags();
      options.UseCache = false;
      options.UseIndex = useIndex;
      options.UseJoin = useJoin;
      try
      {
        return new ColumnMapping(this.GetColumns(catalog, schema, table, options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    /// <summary>
    /// The SortProcedures flag, default true, goes into Negated, which sorts the result; the
    /// visible argument decides whether the extra ProcedureName filter is added.
    /// </summary>
    public ProcedureList GetProcedureCollection(String catalog, String schema, String procedure, bool visible)
    {
      SqlDialectBasicOptions options = new SqlDialectBasicOptions();
      options.Enabled = false;
      options.Visible = visible;
      options.Negated = GetBoolProperty(ConnectionFlag.SortProcedures, true);
      try
      {
        return new ProcedureList(this.GetProceduresInternal(catalog, schema, procedure, options));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
      }
    }
    /// <summary>
    /// An empty value is turned into null so callers need a single null check.
    /// </summary>
    public String GetCacheCatalog()
    {
      String value = GetLocalProperty("cachecatalog");
      String result = StringUtil.IsNullOrEmpty(value) ? null : value;
      return result;
    }
    public String GetCacheSchema()
    {
      String value = this.GetLocalProperty("cacheschema");
      String result = StringUtil.IsNullOrEmpty(value) ? null : value;
      return result;
    }
    /// <summary>
    /// Releases external resources first (license, caches, cache database, data cache, cache
    /// connections, profile, metadata stores, token store, open readers) and then resets every
    /// cached field so a reopen starts clean.
    /// </summary>
    internal void ReleaseResources()
    {
      if (!this.CreateAuthFlags().IsEmbedded())
      {
        LicenseData license = DriverConfig.LoadConfiguration();
        if (license != null)
        {
          license.Release((ConfigReader)this, 3);
        }
      }
      ISqlDialect cache = GetDescriptorCache();
      cache.Clear();
      CacheDatabase.Close();
      if (dataCache != null)
      {
        dataCache.Close();
      }
      if (cacheConnectionFactory != null)
      {
        cacheConnectionFactory.Close();
      }
      if (profile != null)
      {
        profile.Close();
      }
      if (metadataCacheFactory != null)
      {
        metadataCacheFactory.Clear();
      }
      if (tokenStore is IPlanState)
      {
        ((IPlanState)tokenStore).Pump();
      }
      ReaderIterator.RemoveAllForConnection(this);
      // A new empty bag replaces the old one, so every property must be set again before this
      // instance opens another time.
      connectionValues = new LookupTable<String,Object>();
      pseudoColumns = null;
      connectionStringValue = null;
      // Cleared together with dataSource and metadataCacheFactory so the next Open builds a new
      // store chain.
      isOpen = false;
      dataSource = null;
      metadataCacheFactory = null;
      exportParser = importParser = defaultParser = null;
      cacheConnectionFactory = null;
      permissions = uint.MaxValue;
      usesDefaultLocation = false;
      oauthProvider = null;
      catalogName = schemaName = userDefinedViewsFile = null;
      propertyFilter = null;
      connectionOverrides = null;
      defaultCatalogName = userViewsSchemaName = null;
      tokenStore = null;
    }
    public virtual IQueryBuilder CreateQueryBuilder()
    {
      IQueryBuilder builder = new StatementFactory();
      return builder;
    }
    /// <summary>
    /// Normalizes the location and writes it back; an "http" location is left untouched and nothing
    /// else here runs for it.
    /// </summary>
    internal void ResolveLocation()
    {
      String location = GetLocationPath();
      String scheme = StringUtil.GetScheme(location);
      if (StringUtil.EqualsIgnoreCase("http", scheme))
      {
        return;
      }
      bool isDefault = false;
      String defaultLocation = DriverConfig.GetProductProperty("DefaultLocation");
      defaultLocation = StringUtil.NormalizePath(defaultLocation);
      // Only the product's default location is created when missing; if creating it fails, the
      // location is blanked rather than kept pointing at a missing folder.
      if (!StringUtil.IsNullOrEmpty(location) && location.Equals(defaultLocation))
      {
        usesDefaultLocation = true;
        isDefault = true;
      }
      if (isDefault && !StringUtil.PathExists(location))
      {
        try
        {
          StringUtil.CreateDirectory(defaultLocation);
        }
        catch (Exception)
        {
          location = "";
        }
      }
      SetValue("Location", location);
      String writeLocation = GetSchemaForWrite();
      // When schemas come from the profile and the write folder differs from the location, the
      // write folder's directory is checked instead of the location's.
      bool useWriteLocation = GetBoolPropertyDefault(ConnectionFlag.SchemaFromProfile) && !StringUtil.PathEquals(writeLocation, location);
      if (!StringUtil.IsNullOrEmpty(location))
      {
        String directory = StringUtil.GetDirectory(useWriteLocation ? writeLocation : location);
        if (!StringUtil.PathExists(directory))
        {
          // A missing directory is only created for the default location, and errors while
          // creating it are ignored.
          if (isDefault)
          {
            try
            {
              StringUtil.CreateDirectory(directory);
            }
            catch (Exception) {}
          }
        }
      }
    }
    /// <summary>
    /// Passthrough mode and a user-defined views file cannot be combined; the check only runs when
    /// the views file actually exists.
    /// </summary>
    internal void ValidatePassthroughFile()
    {
      String file = GetUserDefinedViewsFile();
      if (file != null && StringUtil.PathExists(file) && this.IsQueryPassthrough())
      {
        throw CacheErrorFactory.Create(ErrorCode.Connection, "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", file);
      }
    }
    /// <summary>
    /// Runs every open-time step in a fixed order; each step relies on the ones before it, so
    /// reordering changes which values later steps see.
    /// </summary>
    private void Initialize(bool configOnly)
    {
      // Group properties are expanded first so every later step sees their individual keys.
      ApplyDefaultGroups();
      // The service set must exist before LoadPropertyProvider stores into it, after which
      // ReadRawProperty reads from the provider.
      services = new ServiceSet();
      this.LoadPropertyProvider();
      // The config-only path loads services, the logger and the profile, but not the data source
      // or permissions, and it leaves isOpen false.
      if (configOnly)
      {
        this.LoadServices();
        this.ConfigureLogger();
        this.LoadProfile();
      }
      else
      {
        // Validation runs on the raw property bag before services and settings are used, so
        // invalid values fail early.
        ValidateProviderRules();
        this.LoadServices();
        if (GetBoolSetting("EnableFIPSMode", false))
        {
          DriverConfig.EnableFipsCompliance();
        }
        connectionProperties.SetClientCulture(GetClientCulture());
        connectionProperties.SetCulture(this.GetCulture());
        // Location is resolved before passthrough validation because the default views file path
        // is derived from it.
        this.ResolveLocation();
        this.ValidatePassthroughFile();
        // Runtime settings load after the location is resolved, so a Location value in that file
        // does not take part in ResolveLocation.
        this.LoadRuntimeSettings();
        // Summary defaults only fill keys that are still missing, so they run after both the
        // connection string and the runtime settings.
        ApplySummaryDefaults();
        this.LoadCertificates();
        // The factory computes its keys from the settings present at this point, so later changes
        // to caching or views settings do not change the cached chains.
        metadataCacheFactory = new DataConnection.MetadataCacheFactory(this);
        CacheDatabase.Initialize();
        functionRegistry.Initialize();
        sqlDialect = this.CreateSqlDialect();
        // Permissions are applied before the logger is configured because this step may strip test
        // and recording keys and may demand permission for a file log target.
        this.ApplyProviderPermissions();
        this.LoadValueModes();
        this.ConfigureLogger();
        this.ConfigureTempFileEncryption();
        ConfigureTokenStore();
        // Data source creation errors are only logged here; the transport connect below or the
        // first metadata call creates it again.
        this.EnsureDataSource();
        LogConnectionProperties();
        this.CreateConnectionState();
        // TransportConnectOnOpen defaults to true; default catalog and schema are resolved only
        // after the transport is connected.
        if (GetBoolSetting("TransportConnectOnOpen", true))
        {
          ConnectTransport();
          this.ResolveDefaultCatalogAndSchema();
        }
        this.ConfigureCustomFunctions();
        this.LoadProfile();
        // Set last, so any failure above leaves the connection closed and makes Close skip the
        // release steps.
        isOpen = true;
      }
    }
    /// <summary>
    /// The overrides are only read by LogConnectionProperties, which logs them during Initialize.
    /// </summary>
    public void SetConnectionOverrides(ColumnEncodings overrides)
    {
      connectionOverrides = overrides;
    }
    /// <summary>
    /// The only write path that normalizes keys; a null value stores nothing and does not remove an
    /// existing entry, but a non-underscore key still resets the parsed settings.
    /// </summary>
    public void SetValue(String name, Object value)
    {
      String key = StringUtil.NormalizeKey(name);
      key = whitespacePattern.Replace(key, String.Empty);
      if (value != null)
      {
        String catalogProperty = this.GetPropertyValue(ConnectionFlag.CatalogPropertyName);
        String schemaProperty = this.GetPropertyValue(ConnectionFlag.SchemaPropertyName);
        // A provider-specific catalog or schema property is also mirrored into the generic
        // "catalog" or "schema" key.
        if (!StringUtil.IsNullOrEmpty(catalogProperty) && StringUtil.EqualsIgnoreCase(key, catalogProperty))
        {
          connectionValues.Set("catalog", value);
        }
        else if (!StringUtil.IsNullOrEmpty(schemaProperty) && StringUtil.EqualsIgnoreCase(key, schemaProperty))
        {
          connectionValues.Set("schema", value);
        }
        // These comparisons use the name as given, not the normalized key; "uid" or "user" stores
        // the value under "user" and under the given name, and an empty string is ignored.
        if (name.Equals("uid") || name.Equals("user"))
        {
          if (!"".Equals(value))
          {
            connectionValues.Set("user", value);
            connectionValues.Set(name, value);
          }
        }
        else if (name.Equals("pwd") || name.Equals("password"))
        {
          if (!"".Equals(value))
          {
            connectionValues.Set("password", value);
            connectionValues.Set(name, value);
          }
        }
        else
        {
          connectionValues.Set(key, value);
        }
      }
      // Keys starting with "_" are internal and do not invalidate the parsed settings.
      if (!key.StartsWith("_"))
      {
        this.ConnectionSettingsValues.Reset();
      }
    }
    /// <summary>
    /// Built on first use and cleared by ReleaseResources.
    /// </summary>
    public virtual ConnectionPropertyFilter GetKeywordRegistry()
    {
      if (propertyFilter == null)
      {
        propertyFilter = new ConnectionPropertyFilter(this);
      }
      return propertyFilter;
    }
    /// <summary>
    /// Returns 0 when the type is one of the schema source's table types and 1 for anything else;
    /// GetTableInfos uses the result to route each type.
    /// </summary>
    public int ResolveSearchMode(String tableType)
    {
      ISchemaSource source = this.GetSchemaSourceOrDefault();
      String[] tableTypes = source.GetTableTypes();
      foreach (String type in tableTypes)
      {
        if (StringUtil.EqualsIgnoreCase(type, tableType))
        {
          return 0;
        }
      }
      return 1;
    }
    private ConnectionFeatureSet flags = null;
    public ConnectionFeatureSet GetFlags()
    {
      ConnectionFeatureSet current = flags;
      return current;
    }
    private static LoggerFactoryAdapter customLogFactory = null;
    public static void SetCustomLogFactory(LoggerFactoryAdapter factory)
    {
      customLogFactory = factory;
    }
    /// <summary>
    /// Acts only when a custom log factory is registered: a file logger is closed, ignoring errors,
    /// and replaced by the null logger.
    /// </summary>
    public void ResetLogger()
    {
      if (customLogFactory != null)
      {
        if (logger is FileLogger)
        {
          try
          {
            ((FileLogger)logger).Close();
          }
          catch (Exception) {}
        }
        logger = NullLogger.GetInstance();
      }
    }
    /// <summary>
    /// Rebuilds the logger only when a custom factory exists and the null logger is active;
    /// configuration errors are swallowed.
    /// </summary>
    public void RestoreLogger()
    {
      if (customLogFactory != null && logger == NullLogger.GetInstance())
      {
        try
        {
          this.ConfigureLogger();
        }
        catch (Exception) {}
      }
    }
    /// <summary>
    /// Logs only the explicit overrides, hiding hidden properties and masking secrets: "other" and
    /// "ssoproperties" are masked as connection strings, "profilesettings" through the profile, and
    /// the rest by the driver's secret key list.
    /// </summary>
    private void LogConnectionProperties()
    {
      if (connectionOverrides != null && logger != null)
      {
        IStreamSource keys = connectionOverrides.GetKeyEnumerator();
        while (keys.Next())
        {
          String key = (String)keys.Current();
          if (this.GetKeywordRegistry().IsHiddenProperty(key))
          {
            continue;
          }
          Object raw = connectionOverrides.Get(key);
          String value = raw == null ? "" : StringUtil.ToStringValue(raw);
          if (key != null && (StringSlice.EqualsIgnoreCase(key, "other") || StringSlice.EqualsIgnoreCase(key, "ssoproperties")))
          {
            value = MaskConnectionString(value);
          }
          // LoadProfile does nothing once a profile exists, so repeating it per key only matters
          // until the first profile is found.
          this.LoadProfile();
          if (StringUtil.EqualsIgnoreCase(key, "profilesettings") && profile != null)
          {
            value = profile.MaskSecrets(value, "*****");
          }
          else
          {
            value = StringUtil.MaskSecret(key, value, DriverConfig.GetAllSecretKeys());
          }
          Log(2, LogCategory.InfoConnect, "Connection Property: {0} = {1}", key, value);
          this.WarnIfDeprecated(key, (Object)value);
        }
      }
    }
    /// <summary>
    /// Called while isOpen is still false, so GetCatalogName and GetSchemaName here still
    /// substitute default names.
    /// </summary>
    private void ResolveDefaultCatalogAndSchema()
    {
      if (this.GetLocalProperty("catalog") == null)
      {
        // When the SupportsCatalogs flag is false, the first catalog reported becomes the
        // "catalog" property; schemas follow the same rule.
        if (!GetBoolProperty(ConnectionFlag.SupportsCatalogs, false))
        {
          NamedValues[] catalogs = GetCatalogs();
          if (catalogs != null && catalogs.Length > 0)
          {
            SetValue("catalog", catalogs[0].Name());
          }
        }
      }
      if (this.GetLocalProperty("schema") == null)
      {
        if (!GetBoolProperty(ConnectionFlag.SupportsSchemas, false))
        {
          SchemaInfo[] schemas = GetSchemas(this.GetCatalogName());
          if (schemas != null && schemas.Length > 0)
          {
            SetValue("schema", schemas[0].GetSchemaName());
          }
        }
      }
      // The final names are resolved in connected mode, without default substitution, and cached
      // for GetCatalogName and GetSchemaName.
      catalogName = this.ResolveCatalogName(true);
      schemaName = this.ResolveSchemaName(true);
    }
    /// <summary>
    /// Validates verbosity outside the try block so an invalid Verbosity fails Initialize; every
    /// later error is swallowed and may leave the logger null.
    /// </summary>
    private void ConfigureLogger()
    {
      int verbosity = ResolveVerbosity(true);
      try
      {
        // A logger that is not the shared null logger is dropped before a new one is built, so
        // with no target configured the logger ends up null.
        if (logger != NullLogger.GetInstance())
        {
          logger = null;
        }
        String logFile = this.GetLogFileName();
        String modules = this.GetLogPrefix();
        String prefix = this.GetLocalProperty("LogPrefix");
        Object customLog;
        if (customLogFactory == null)
        {
          customLog = this.GetValue("CustomizedLog");
        }
        else
        {
          customLog = customLogFactory.CreateLogger(connectionValues);
        }
        if (StringUtil.IsNullOrEmpty(logFile) && logSink != null)
        {
          logFile = "SINKEVENT://" + this.GetSinkEventPrefix();
        }
        if (customLog != null && !(customLog is String))
        {
          if (!StringUtil.StartsWith(logFile, "CUSTOM://", true))
          {
            logFile = "CUSTOM://";
          }
          customLog = new LogBridge(customLog);
        }
        else
        {
          customLog = null;
        }
        if (!StringUtil.IsNullOrEmpty(logFile))
        {
          // With a sink, the chosen target and a verbosity defaulting to 3 are written back into
          // the properties.
          if (logSink != null)
          {
            SetValue("logfile", logFile);
            int level = StringUtil.ToInt(this.GetLocalProperty("Verbosity"), 3);
            SetValue("verbosity", StringUtil.IntToString(level));
          }
          FileLogger fileLogger = new FileLogger(LogWriterFactory.Create(prefix, logFile, verbosity, this.GetMaxLogFileSize(), this.GetMaxLogFileCount(), customLog), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
          fileLogger.SetProductName("ActiveDirectory");
          fileLogger.SetSink(logSink);
          fileLogger.SetBridge((LogBridge)customLog);
          fileLogger.SetModules(modules);
          fileLogger.SetPrefix(StringUtil.IsNullOrEmpty(prefix) ? null : prefix);
          logger = fileLogger;
        }
        // The final target is stored as Logfile when it differs; the SetValue call also resets the
        // parsed settings.
        if (logFile != null && !logFile.Equals(GetLocalProperty("Logfile")))
        {
          SetValue("Logfile", logFile);
        }
      }
      catch (Exception) {}
    }
    /// <summary>
    /// Registers a cipher key under "fileutil" on the data cache, built from OAuthEncryptKey and
    /// the EncryptTempFiles flag, which defaults to false.
    /// </summary>
    private void ConfigureTempFileEncryption()
    {
      bool encrypt = GetBoolSetting("EncryptTempFiles", false);
      String key = GetLocalProperty("OAuthEncryptKey");
      this.GetDataCache().Register("fileutil", new CipherKey(key, encrypt));
    }
    /// <summary>
    /// Falls back to the name "Invariant" when ClientCulture is not set.
    /// </summary>
    private CultureInfo GetClientCulture()
    {
      String name = this.GetLocalProperty("ClientCulture");
      if (StringUtil.IsNullOrEmpty(name))
      {
        name = "Invariant";
      }
      CultureInfo culture = ValueParser2.GetCurrentCulture(name);
      return culture;
    }
    /// <summary>
    /// Falls back to the provider's DefaultCulture property when the "culture" property is not set.
    /// </summary>
    private CultureInfo GetCulture()
    {
      String name = this.GetLocalProperty("culture");
      if (StringUtil.IsNullOrEmpty(name))
      {
        name = this.GetPropertyValue(ConnectionFlag.DefaultCulture);
      }
      CultureInfo culture = ValueParser2.GetInvariantCulture(name);
      return culture;
    }
    private String GetMaxLogFileSize()
    {
      String size = this.GetLocalProperty("maxlogfilesize");
      return size;
    }
    /// <summary>
    /// Returns -1 when the setting is missing or unparsable.
    /// </summary>
    private int GetMaxLogFileCount()
    {
      int count = GetIntSetting("maxlogfilecount", -1);
      return count;
    }
    /// <summary>
    /// Loads extra properties from a file: missing files throw, surrounding whitespace is trimmed,
    /// and each line becomes one "key=value" pair.
    /// </summary>
    private void LoadRuntimeSettings()
    {
      String path = (String)connectionValues.Get("runtimesettings");
      if (path == null || path.Length <= 0)
      {
        return;
      }
      LogFile file = new LogFile(path);
      if (!StringUtil.FileExists(file))
      {
        throw CacheErrorFactory.Create(ErrorCode.Connection, "Loading runtime settings failed. The file specified does not exist. File: {0}.", path);
      }
      String content = ScriptFileWriter.ReadAllText(DataTypeConverter.GetScriptEncoding(this), path, 2);
      int start = 0;
      while (start < content.Length && char.IsWhiteSpace(content[start]))
      {
        start++;
      }
      int end = content.Length - 1;
      while (end > start && char.IsWhiteSpace(content[end]))
      {
        end--;
      }
      // Line breaks become ';' so the text parses as a connection string: "a=1\r\nb=2" becomes
      // "a=1;b=2".
      content = StringSlice.Substring(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      Enumerator2<PagingToken> pairs = DataTypeConverter.ParseConnectionString(content).Enumerate();
      try
      {
        while (pairs.MoveNext())
        {
          PagingToken pair = pairs.Current;
          SetValue(pair.token, pair.GetNextTokenOrEmpty());
        }
      }
      finally
      {
        if (pairs != null)
        {
          ((IDisposable)pairs).Dispose();
        }
      }
    }
    /// <summary>
    /// Fills missing properties with defaults from the summary metadata when the provider asks for
    /// it; names are lowercased and stripped of whitespace before the existence check.
    /// </summary>
    private void ApplySummaryDefaults()
    {
      if (!GetBoolProperty(ConnectionFlag.ApplySummaryDefaults, false))
      {
        return;
      }
      ValueList<IStringList> items = ReadSummaryMetadata();
      Enumerator2<IStringList> enumerator = items.Enumerate();
      try
      {
        while (enumerator.MoveNext())
        {
          IStringList item = enumerator.Current;
          String name = item.Get("info:name");
          if (name != null)
          {
            name = StringUtil.RegexReplace(name.ToLower(), "\\s+", "");
            // Written straight into the bag, bypassing SetValue, so there is no mirroring; a null
            // default becomes "" and the settings are reset once after the loop.
            if (!connectionValues.ContainsKey(name))
            {
              String defaultValue = item.Get("info:default");
              connectionValues.Set(name, defaultValue == null ? "" : defaultValue);
            }
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      this.ConnectionSettingsValues.Reset();
    }
    /// <summary>
    /// Reads "sys_connect.rsd" and keeps every item whose info:type is not "SUMMARY"; a
    /// CodedException while reading gives an empty list.
    /// </summary>
    internal ValueList<IStringList> ReadSummaryMetadata()
    {
      ValueList<IStringList> items;
      try
      {
        ScriptReader reader = new ScriptReader(this, null);
        items = reader.ReadItems("sys_connect.rsd", true);
      }
      catch (CodedException)
      {
        items = null;
      }
      ValueList<IStringList> result = new ValueList<IStringList>();
      if (items != null)
      {
        Enumerator2<IStringList> enumerator = items.Enumerate();
        try
        {
          while (enumerator.MoveNext())
          {
            IStringList item = enumerator.Current;
            String type = item.Get("info:type");
            if (!StringUtil.EqualsIgnoreCase("SUMMARY", type))
            {
              result.Add(item);
            }
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Creates the store when needed and runs its connect step through EndTransaction; the elapsed
    /// time is logged at level 4.
    /// </summary>
    private void ConnectTransport()
    {
      long started = ArrayUtil.GetTimestamp();
      try
      {
        if (dataSource == null)
        {
          dataSource = CreateMetadataStore();
        }
        dataSource.EndTransaction();
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, "Executed connect: Error: {0}", StringUtil.GetErrorMessage(ex));
        if (logger != null) logger.Report(2, LogCategory.Info, ex);
        // Coded exceptions are rethrown unchanged to keep their codes; other errors are wrapped as
        // Connection errors.
        if (ex is CodedException)
        {
          throw;
        }
        throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
      }
      long finished = ArrayUtil.GetTimestamp();
      Log(4, LogCategory.InfoConnect, "Success: ({0} ms)", finished - started);
    }
    /// <summary>
    /// Errors are logged and swallowed so Close can still release resources after a failed
    /// disconnect.
    /// </summary>
    private void DisconnectTransport()
    {
      long started = ArrayUtil.GetTimestamp();
      try
      {
        IDataSource source = this.GetMetadataStoreLazy();
        source.Cancel();
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, "Executed sys_disconnect: Error: {0}", StringUtil.GetErrorMessage(ex));
        if (logger != null) logger.Report(2, LogCategory.Info, ex);
        return;
      }
      long finished = ArrayUtil.GetTimestamp();
      Log(4, LogCategory.InfoConnect, "Executed sys_disconnect: Success: ({0} ms)", finished - started);
    }
    /// <summary>
    /// Custom functions stay disabled unless "allowcustomfunctions" is true.
    /// </summary>
    private void ConfigureCustomFunctions()
    {
      functionRegistry.SetAllowCustom(GetBoolSetting("allowcustomfunctions", false));
    }
    /// <summary>
    /// Failure only logs; dataSource stays null and a later GetMetadataStoreLazy or
    /// ConnectTransport call tries again.
    /// </summary>
    private void EnsureDataSource()
    {
      if (dataSource == null)
      {
        try
        {
          dataSource = CreateMetadataStore();
        }
        catch (Exception ex)
        {
          Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
        }
      }
    }
    /// <summary>
    /// With a registered factory, the store is created from TokenStoreContext or from the external
    /// token context, which can throw on conflicting tokens; otherwise the default store is built
    /// from the location properties.
    /// </summary>
    private void ConfigureTokenStore()
    {
      if (tokenStoreFactory != null)
      {
        String context = this.GetRawString("TokenStoreContext");
        if (StringUtil.IsNullOrEmpty(context))
        {
          context = GetExternalTokenContext();
        }
        tokenStore = tokenStoreFactory.Create(context);
      }
      else
      {
        tokenStore = this.CreateTokenStore();
      }
      // The external refresher is used only when both a refresher is registered and
      // OAuthRefreshContext is set; each mismatch is logged as a warning.
      if (oauthRefresher != null)
      {
        String refreshContext = this.GetRawString("OAuthRefreshContext");
        if (StringUtil.IsNullOrEmpty(refreshContext))
        {
          useExternalRefresher = false;
          Log(1, LogCategory.InfoConnect, "Warning: OAuthRefreshContext was not set, ignoring external refresher.");
        }
        else
        {
          useExternalRefresher = true;
        }
      }
      else
      {
        useExternalRefresher = false;
        String refreshContext = this.GetRawString("OAuthRefreshContext");
        if (!StringUtil.IsNullOrEmpty(refreshContext))
        {
          Log(1, LogCategory.InfoConnect, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.");
        }
      }
    }
    /// <summary>
    /// For certificate properties whose value the fetcher recognizes as a location it handles, the
    /// content is downloaded and stored inline; for client certificates the type is switched to its
    /// blob form first.
    /// </summary>
    private void LoadCertificates()
    {
      String jwtCert = GetLocalProperty("");
      if (GetS3Fetcher().IsS3Location(jwtCert))
      {
        String jwtType = GetLocalProperty("OAuthJWTCertType");
        String blobType = NormalizeCertType(jwtType);
        // The download happens only when the type maps to a blob form; an unknown type leaves the
        // property as it is.
        if (!StringUtil.IsNullOrEmpty(blobType))
        {
          // ReplaceConfigPrefix writes here because isOpen is still false during Initialize.
          ReplaceConfigPrefix("OAuthJWTCertType", blobType);
          byte[] content = GetS3Fetcher().Download(jwtCert);
          ReplaceConfigPrefix("oauthjwtcert", StringUtil.ToBase64(content));
        }
      }
      String clientCert = GetLocalProperty("SSLClientCert");
      if (GetS3Fetcher().IsS3Location(clientCert))
      {
        String clientType = GetLocalProperty("SSLClientCertType");
        String blobType = NormalizeCertType(clientType);
        if (!StringUtil.IsNullOrEmpty(blobType))
        {
          ReplaceConfigPrefix("SSLClientCertType", blobType);
          byte[] content = GetS3Fetcher().Download(clientCert);
          ReplaceConfigPrefix("SSLClientCert", StringUtil.ToBase64(content));
        }
      }
      String serverCert = GetLocalProperty("SSLServerCert");
      if (GetS3Fetcher().IsS3Location(serverCert))
      {
        byte[] content = GetS3Fetcher().Download(serverCert);
        // The server certificate has no type property, so its content is always converted to
        // certificate text.
        ReplaceConfigPrefix("SSLServerCert", StringUtil.ToCertString(content));
      }
    }
    private S3ObjectFetcher s3Fetcher = null;
    private S3ObjectFetcher GetS3Fetcher()
    {
      if (s3Fetcher == null)
      {
        s3Fetcher = new S3ObjectFetcher(this);
      }
      return s3Fetcher;
    }
    /// <summary>
    /// Maps each file or blob certificate type to its blob name, ignoring case, so "pfxfile" gives
    /// "PFXBLOB"; unknown types give null.
    /// </summary>
    private static String NormalizeCertType(String type)
    {
      if (StringSlice.EqualsIgnoreCase(type, "PFXFILE") || StringSlice.EqualsIgnoreCase(type, "PFXBLOB"))
      {
        return "PFXBLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "JKSFILE") || StringSlice.EqualsIgnoreCase(type, "JKSBLOB"))
      {
        return "JKSBLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "PEMKEY_FILE") || StringSlice.EqualsIgnoreCase(type, "PEMKEY_BLOB"))
      {
        return "PEMKEY_BLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "PUBLIC_KEY_FILE") || StringSlice.EqualsIgnoreCase(type, "PUBLIC_KEY_BLOB"))
      {
        return "PUBLIC_KEY_BLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "SSHPUBLIC_KEY_FILE") || StringSlice.EqualsIgnoreCase(type, "SSHPUBLIC_KEY_BLOB"))
      {
        return "SSHPUBLIC_KEY_BLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "P7BFILE") || StringSlice.EqualsIgnoreCase(type, "P7BBLOB"))
      {
        return "P7BBLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "PPKFILE") || StringSlice.EqualsIgnoreCase(type, "PPKBLOB"))
      {
        return "PPKBLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "XMLFILE") || StringSlice.EqualsIgnoreCase(type, "XMLBLOB"))
      {
        return "XMLBLOB";
      }
      if (StringSlice.EqualsIgnoreCase(type, "BCFKSFILE") || StringSlice.EqualsIgnoreCase(type, "BCFKSBLOB"))
      {
        return "BCFKSBLOB";
      }
      return null;
    }
    /// <summary>
    /// Tries three sources in order: the dialect type from connectionProperties, then the
    /// provider's DialectType property, then the default dialect; instantiation errors are logged
    /// and the next source is tried.
    /// </summary>
    private SqlDialect CreateSqlDialect()
    {
      SqlDialect dialect = null;
      try
      {
        System.Type dialectType = GetConnectionProperties().GetDialectType();
        if (dialectType != null)
        {
          dialect = (SqlDialect)System.Activator.CreateInstance(dialectType);
        }
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      if (dialect == null)
      {
        Object configured = this.GetRawProperty(ConnectionFlag.DialectType);
        // The provider property may hold a ready dialect object, used as given, or a name string
        // of which only one is recognized.
        if (configured is SqlDialect)
        {
          dialect = (SqlDialect)configured;
        }
        else if (configured is String)
        {
          if (StringUtil.EqualsIgnoreCase("MySQL", (String)configured))
          {
            dialect = new MySqlDialect();
          }
        }
      }
      if (dialect == null)
      {
        dialect = QueryDefinition.CreateDefaultDialect();
      }
      return dialect;
    }
    /// <summary>
    /// Errors are logged and the provider stays null, so ReadRawProperty keeps using the static
    /// defaults.
    /// </summary>
    private void LoadPropertyProvider()
    {
      try
      {
        System.Type providerType = (System.Type)this.GetRawProperty(ConnectionFlag.PropertyProviderType);
        PropertyProvider provider = providerType == null ? null : (PropertyProvider)System.Activator.CreateInstance(providerType);
        if (provider != null)
        {
          // The provider is attached to the connection before its own Initialize runs.
          AttachConnection(provider);
          provider.Initialize();
        }
        services.PropertyProvider = provider;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
    }
    /// <summary>
    /// Each service is loaded in its own try block so one failing type does not stop the others;
    /// the column readers and the OAuth provider get built-in defaults when no type is configured.
    /// </summary>
    private void LoadServices()
    {
      try
      {
        System.Type serviceType = (System.Type)this.GetRawProperty(ConnectionFlag.EngineSettingsType);
        ProviderBase engine = serviceType == null ? null : (ProviderBase)System.Activator.CreateInstance(serviceType);
        if (engine != null)
        {
          AttachConnection(engine);
        }
        services.EngineSettings = engine;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        System.Type serviceType = (System.Type)this.GetRawProperty(ConnectionFlag.OAuthProviderType);
        DefaultOAuthProvider provider;
        if (serviceType != null)
        {
          // A configured OAuth provider type must derive from DefaultOAuthProvider, since the
          // instance is cast to it.
          provider = (DefaultOAuthProvider)System.Activator.CreateInstance(serviceType);
        }
        else
        {
          provider = new DefaultOAuthProvider();
        }
        provider.SetConnection(this);
        AttachConnection(provider);
        services.OAuthProvider = provider;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        System.Type serviceType = (System.Type)this.GetRawProperty(ConnectionFlag.TypeResolverType);
        TypeResolver resolver = serviceType == null ? null : (TypeResolver)System.Activator.CreateInstance(serviceType);
        AttachConnection(resolver);
        services.TypeResolver = resolver;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        Object configured = this.GetRawProperty(ConnectionFlag.ProviderHandlerType);
        // The handler and splitter slots are filled only when the provider property holds a Type.
        if (configured is System.Type)
        {
          System.Type serviceType = (System.Type)configured;
          IProviderHandler handler = serviceType == null ? null : (IProviderHandler)System.Activator.CreateInstance(serviceType);
          AttachConnection(handler);
          services.ProviderHandler = handler;
        }
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        Object configured = this.GetRawProperty(ConnectionFlag.StringSplitterType);
        if (configured is System.Type)
        {
          System.Type serviceType = (System.Type)configured;
          IStringSplitter splitter = serviceType == null ? null : (IStringSplitter)System.Activator.CreateInstance(serviceType);
          AttachConnection(splitter);
          services.StringSplitter = splitter;
        }
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        System.Type serviceType = (System.Type)this.GetRawProperty(ConnectionFlag.SchemaSourceType);
        ISchemaSource source = serviceType == null ? null : (ISchemaSource)System.Activator.CreateInstance(serviceType);
        if (source != null)
        {
          AttachConnection(source);
        }
        services.SchemaSource = source;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        System.Type serviceType = (System.Type)this.GetRawProperty(ConnectionFlag.TableColumnReaderType);
        TableColumnReaderBase reader = serviceType == null ? new TableColumnReader()
         : (TableColumnReaderBase)System.Activator.CreateInstance(serviceType);
        if (reader != null)
        {
          AttachConnection(reader);
        }
        services.TableColumnReader = reader;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
      try
      {
        System.Type serviceType = (System.Type)this.GetRawProperty(ConnectionFlag.ColumnReaderType);
        ColumnReaderBase reader = serviceType == null ? new SchemaColumnReader()
         : (ColumnReaderBase)System.Activator.CreateInstance(serviceType);
        if (reader != null)
        {
          AttachConnection(reader);
        }
        services.ColumnReader = reader;
      }
      catch (Exception ex)
      {
        Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
      }
    }
    /// <summary>
    /// Each mode changes only when its property is present; these casts expect string values.
    /// </summary>
    private void LoadValueModes()
    {
      String emptyMode = (String)connectionValues.Get("emptyvaluemode");
      if (emptyMode != null)
      {
        emptyValueMode = ValueMode.ParseEmptyMode(emptyMode);
      }
      String nullMode = (String)connectionValues.Get("nullvaluemode");
      if (nullMode != null)
      {
        nullValueMode = ValueMode.ParseNullMode(nullMode);
      }
    }
    /// <summary>
    /// Loads once: an explicit profile path ending in ".APIP" (any case) wins, else the location
    /// path is used when it ends that way.
    /// </summary>
    private void LoadProfile()
    {
      if (profile == null)
      {
        String profileName = GetLocalProperty("profile");
        if (StringUtil.EndsWith(profileName, ".APIP", true))
        {
          profile = new ProfileReader(profileName);
        }
        else
        {
          profileName = GetLocationPath();
          if (StringUtil.EndsWith(profileName, ".APIP", true))
          {
            profile = new ProfileReader(profileName);
          }
        }
      }
    }
    /// <summary>
    /// Starts from all flags and applies a comma-separated list: a plain name grants its bits, a
    /// "-" prefix revokes them, and unknown names parse to 0 and change nothing.
    /// </summary>
    private void ApplyProviderPermissions()
    {
      String configured = GetLocalProperty("ProviderPermissions");
      uint granted = TraceOptions.AllFlags;
      if (!StringUtil.IsNullOrEmpty(configured))
      {
        ConnectionStringParser parser = new ConnectionStringParser(configured);
        parser.SetSeparator(',');
        parser.SetStrictMode(true);
        PagingToken pair;
        while (null != (pair = parser.ReadPair()))
        {
          String name = StringUtil.NormalizeKey(pair.cursor);
          bool grant = true;
          if (name.IndexOf('-') == 0)
          {
            grant = false;
            name = StringSlice.Skip(name, 1);
          }
          uint bits = DataTypeConverter.ParsePermission(name, 0u);
          if (grant)
          {
            // Entries apply left to right, so later entries win for shared bits; "-X,Y" gives (all
            // & ~X) | Y.
            granted |= bits;
          }
          else
          {
            granted &= ~bits;
          }
        }
      }
      // "readonly" removes every DefaultPermissions bit after the list has been applied.
      if (GetBoolSetting("readonly", false))
      {
        granted &= ~DefaultPermissions;
      }
      // Assigned before the checks below, which test the new grant.
      permissions = granted;
      String logFile = GetLogFileName();
      if (!StringUtil.IsNullOrEmpty(logFile))
      {
        int targetKind = LogWriterFactory.GetTargetKind(logFile);
        // A log target of kind 1 needs its permission; the demand comes from DataTypeConverter.
        if (targetKind == 1)
        {
          DemandPermission(TraceOptions.FilterRestrictedKeysFlag, "Write to logfile");
        }
      }
      // Without this permission the HTTP test file keys are stripped from the bag, each through a
      // lowercase prefix removal.
      if (!HasPermission(TraceOptions.FlagSixteenK))
      {
        if (!StringUtil.IsNullOrEmpty(GetLocalProperty("HTTPTestFile")))
        {
          RemoveKeysWithPrefix("HTTPTestFile".ToLower());
        }
        if (!StringUtil.IsNullOrEmpty(GetLocalProperty("GenerateHTTPTestFile")))
        {
          RemoveKeysWithPrefix("GenerateHTTPTestFile".ToLower());
        }
        if (!StringUtil.IsNullOrEmpty(GetLocalProperty("GenerateHTTPTestFileParams")))
        {
          RemoveKeysWithPrefix("GenerateHTTPTestFileParams".ToLower());
        }
        if (!StringUtil.IsNullOrEmpty(GetLocalProperty("GenerateHTTPTestFileStreamDir")))
        {
          RemoveKeysWithPrefix("GenerateHTTPTestFileStreamDir".ToLower());
        }
      }
      // Without this permission, disk-backed caching is refused when a file-based cache driver has
      // a connection and a cache location other than ":memory:" with metadata caching or autocache
      // on, and RecordToFile is stripped.
      if (!HasPermission(TraceOptions.HashNonStringFlag))
      {
        if (CacheDriverHelper.IsFileBased(GetLocalProperty("cachedriver")))
        {
          if (!StringUtil.IsNullOrEmpty(GetLocalProperty("cacheconnection")))
          {
            String cacheLocation = GetLocalProperty("cachelocation");
            if (!StringUtil.IsNullOrEmpty(cacheLocation) && !StringUtil.EqualsIgnoreCase(cacheLocation, ":memory:"))
            {
              if (GetBoolSetting("cachemetadata", false))
              {
                throw CacheErrorFactory.Create(ErrorCode.Connection, "Access to the disk is denied.");
              }
              if (GetBoolSetting("autocache", false))
              {
                throw CacheErrorFactory.Create(ErrorCode.Connection, "Access to the disk is denied.");
              }
            }
          }
        }
        if (!StringUtil.IsNullOrEmpty(GetLocalProperty("RecordToFile")))
        {
          RemoveKeysWithPrefix("RecordToFile".ToLower());
        }
      }
    }
    /// <summary>
    /// Checks that the location is writable by opening or creating "stat.txt" next to it and
    /// returns that file's path; a non-writable location throws.
    /// </summary>
    public String ValidateFileLocation()
    {
      String location = this.GetLocationPath();
      bool writable = false;
      LogFile statFile = null;
      if (!StringUtil.IsNullOrEmpty(location))
      {
        LogFile folder = new LogFile(location);
        // With the default location, a last folder named "schema" is skipped so the probe sits in
        // its parent.
        if (usesDefaultLocation && StringUtil.EqualsIgnoreCase(folder.GetName(), "schema"))
        {
          folder = new LogFile(folder.GetParent());
        }
        // A directory gets the probe inside it; a file path gets the probe in its parent
        // directory.
        if (folder.IsDirectory())
        {
          statFile = new LogFile(folder.GetFullPath(), "stat.txt");
        }
        else
        {
          statFile = new LogFile(folder.GetParent(), "stat.txt");
        }
        if (StringUtil.FileExists(statFile))
        {
          try
          {
            // Opening an existing file for read and write and closing it right away is the test;
            // any failure marks the location as not writable.
            FileStream stream = new FileStream(statFile.GetFullPath(), FileMode.Open, FileAccess.ReadWrite);
            try {}
            finally
            {
              if (stream != null)
              {
                ((IDisposable)stream).Dispose();
              }
            }
            writable = true;
          }
          catch
          {
            writable = false;
          }
        }
        else
        {
          try
          {
            writable = statFile.CreateNew();
          }
          catch (IOException ex)
          {
            writable = false;
            Log(1, LogCategory.InfoConnect, StringUtil.GetErrorMessage(ex));
          }
        }
        if (!writable || statFile == null)
        {
          throw CacheErrorFactory.Create(ErrorCode.Connection, "The file or the folder provided in the connection string is not writable. Please create a path where the driver can write files. Location: {0}", location);
        }
      }
      String path = statFile.GetFullPath();
      return path;
    }
    private void CreateConnectionState()
    {
      connectionState = ConnectionStateFactory.Create(this);
    }
    /// <summary>
    /// Reads the catalog from the provider's catalog property name, else "catalog"; only when not
    /// connected does a missing value fall back to DefaultCatalog, then to the customized or
    /// built-in default name.
    /// </summary>
    private String ResolveCatalogName(bool connected)
    {
      String catalogProperty = this.GetPropertyValue(ConnectionFlag.CatalogPropertyName);
      String catalog;
      if (StringUtil.IsNullOrEmpty(catalogProperty))
      {
        catalog = GetLocalProperty("catalog");
      }
      else
      {
        catalog = GetLocalProperty(catalogProperty);
      }
      if (!connected && catalog == null)
      {
        String defaultCatalog = this.GetPropertyValue(ConnectionFlag.DefaultCatalog);
        if (!StringUtil.IsNullOrEmpty(defaultCatalog))
        {
          catalog = defaultCatalog;
        }
        else if (!GetBoolProperty(ConnectionFlag.SupportsCatalogs, false))
        {
          String customized = GetLocalProperty("CustomizedDefaultCatalogName");
          if (!StringUtil.IsNullOrEmpty(customized))
          {
            catalog = customized;
          }
          else
          {
            catalog = "EvdeFen";
          }
        }
      }
      // A null or empty result becomes "", so callers never receive null here.
      if (StringUtil.IsNullOrEmpty(catalog))
      {
        catalog = "";
      }
      // Upper-cases when UpperCaseIdentifiers is set, so "sales" becomes "SALES".
      if (UsesUpperCaseIdentifiers() && catalog != null)
      {
        catalog = catalog.ToUpper();
      }
      return catalog;
    }
    /// <summary>
    /// Prefers the profile schema, then the provider-named or plain "schema" property; defaults are
    /// filled in only when not connected, so a connected call can return null.
    /// </summary>
    private String ResolveSchemaName(bool connected)
    {
      String schema = GetProfileSchema();
      if (schema == null || schema.Length <= 0)
      {
        String schemaProperty = GetPropertyValue(ConnectionFlag.SchemaPropertyName);
        if (StringUtil.IsNullOrEmpty(schemaProperty))
        {
          schema = GetLocalProperty("schema");
        }
        else
        {
          schema = GetLocalProperty(schemaProperty);
        }
      }
      if (!connected && schema == null)
      {
        String customized = GetLocalProperty("CustomizedDefaultSchemaName");
        if (!StringUtil.IsNullOrEmpty(customized))
        {
          schema = customized;
        }
        else
        {
          schema = "ActiveDirectory";
        }
      }
      if (UsesUpperCaseIdentifiers() && schema != null)
      {
        schema = schema.ToUpper();
      }
      return schema;
    }
    /// <summary>
    /// Combines every table's columns into one mapping and throws when two tables share the same
    /// native type name and base column name pair.
    /// </summary>
    private ColumnMapping MergeColumns(LookupTable<String,ColumnMapping> tables)
    {
      ColumnMapping merged = new ColumnMapping();
      IStreamSource keys = tables.GetKeyEnumerator();
      while (keys.Next())
      {
        String key = keys.Current().ToString();
        ColumnMapping columns = tables.Get(key);
        for (int index = 0; index < columns.GetCount(); index++)
        {
          ColumnDescriptor column = columns.GetAt(index);
          if (!merged.ContainsColumn(column.GetNativeTypeName(), column.GetBaseColumnName()))
          {
            merged.Add(column);
          }
          else
          {
            throw CacheErrorFactory.Create(ErrorCode.Connection, "The column name [{0}] already exists.", column.GetNativeTypeName());
          }
        }
      }
      return merged;
    }
    /// <summary>
    /// Builds the output columns of a subquery, tagged with tableName, from its definition list
    /// using the column maps of the tables it reads.
    /// </summary>
    private ColumnMapping BuildDerivedColumns(DbObject query, LookupTable<String,ColumnMapping> tables, String tableName)
    {
      ColumnMapping result = new ColumnMapping();
      ColumnCollection<NamedReference> definitions = query.GetDefinitionColumns();
      ListEnumerator<NamedReference> enumerator = definitions.Enumerate();
      try
      {
        while (enumerator.MoveNext())
        {
          NamedReference reference = enumerator.Current;
          // A ComputedColumn without an owner copies all columns of the query's own alias, or of
          // every table merged when that alias is unknown; with an owner it copies that alias's
          // columns.
          if (reference is ComputedColumn)
          {
            MappingSpec owner = reference.GetOwner();
            ColumnMapping source = null;
            if (owner == null)
            {
              String key = query.GetIdentifier() == null ? null : query.GetIdentifier().GetAliasName().ToLower();
              if (key == null || !tables.ContainsKey(key))
              {
                source = this.MergeColumns(tables);
              }
              else
              {
                source = tables.Get(key);
              }
            }
            else if (tables.ContainsKey(owner.GetAliasName().ToLower()))
            {
              source = tables.Get(owner.GetAliasName().ToLower());
            }
            if (source != null)
            {
              for (int index = 0; index < source.GetCount(); index++)
              {
                ColumnDescriptor column = source.GetAt(index);
                result.Add(ColumnDescriptor.CreateWithFlags(column, column.GetOrdinal(), null, null, tableName, null, column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName()));
              }
            }
          }
          else if (reference is NamedExpression)
          {
            MappingSpec owner = reference.GetOwner();
            ColumnDescriptor match = null;
            String name = reference.GetName();
            if (owner == null)
            {
              String key = query.GetIdentifier() == null ? null : query.GetIdentifier().GetAliasName().ToLower();
              if (key != null && tables.ContainsKey(key))
              {
                ColumnMapping columns = tables.Get(key);
                if (columns.Contains(name))
                {
                  match = columns.Find(name);
                }
              }
            }
            else
            {
              MappingSpec resolved = query.ResolveObjectByName(owner.GetAliasName());
              if (resolved != null)
              {
                String key = resolved.GetAliasName().ToLower();
                if (tables.ContainsKey(key))
                {
                  ColumnMapping columns = tables.Get(key);
                  if (columns.Contains(query.FindColumn(owner.GetTableName(), name).GetName()))
                  {
                    match = columns.Find(query.FindColumn(owner.GetTableName(), name).GetName());
                  }
                }
              }
            }
            if (match != null)
            {
              result.Add(ColumnDescriptor.CreateWithFlags(match, match.GetOrdinal(), null, null, tableName, null, reference.GetAlias(), reference.GetAlias(), match.GetColumnSize(), match.GetPrecision(), match.GetScale(), match.GetFlags(), match.GetOffset(), match.IsUnique(), match.IsAutoIncrement(), match.IsReadOnly(), match.IsHidden(), match.IsExpression(), match.IsSigned(), match.IsNullable(), match.GetBaseTableName(), match.GetCatalogName()));
            }
          }
          else
          {
            ColumnSource columnSource = this.GetHostInfo().GetColumnSource(reference);
            ColumnMapping resolvedColumns = new ColumnResolver(tables).ResolveColumns(reference);
            CreateDefaultStore store = new CreateDefaultStore(this, query, resolvedColumns.ToArray());
            ResolvedInfo info = columnSource.Resolve(store);
            ColumnDescriptor column = new ColumnDescriptor(0, (String)null, (String)null, tableName, null, reference.GetAlias(), reference.GetAlias(), TypeResolver2.ToTypeName(info.TypeCode), 0, info.Size, info.Precision, info.Scale, false, false, false, false, false, false, false, null, null, (Hashtable)null);
            result.Add(column);
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return result;
    }
    /// <summary>
    /// Walks the statement tree and fills tables with lowercased alias -&gt; columns: binary nodes
    /// recurse on both sides, named dependencies are processed first, then bindings, sources, the
    /// target and any INTO target.
    /// </summary>
    private void CollectColumns(DbObject query, LookupTable<String,ColumnMapping> tables, String tableName, PseudoColumnSet pseudo)
    {
      if (query is BinaryOperatorNode)
      {
        BinaryOperatorNode node = (BinaryOperatorNode)query;
        this.CollectColumns(node.GetLeft(), tables, tableName, pseudo);
        this.CollectColumns(node.GetRight(), tables, tableName, pseudo);
      }
      if (query.GetDependencies() != null)
      {
        ListEnumerator<DependencyEntry> dependencies = query.GetDependencies().Enumerate();
        try
        {
          while (dependencies.MoveNext())
          {
            DependencyEntry dependency = dependencies.Current;
            if (dependency.GetQuery() != null)
            {
              // A dependency's own query is collected first so its derived columns can refer to
              // tables inside it.
              this.CollectColumns(dependency.GetQuery(), tables, dependency.GetName(), pseudo);
              ColumnMapping columns = this.BuildDerivedColumns(dependency.GetQuery(), tables, dependency.GetName());
              ValueList<String> aliases = dependency.GetColumnAliases();
              if (aliases != null)
              {
                // Aliases rename derived columns by position; with 3 columns and 2 aliases the
                // third keeps its name.
                for (int index = 0; index < columns.GetCount(); index++)
                {
                  ColumnDescriptor column = columns.GetAt(index);
                  if (index >= aliases.GetCount())
                  {
                    break;
                  }
                  String alias = aliases.Get(index);
                  ColumnDescriptor renamed = ColumnDescriptor.CreateWithFlags(column, column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), alias, alias, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName());
                  columns.SetAt(index, renamed);
                }
              }
              tables.Set(dependency.GetName().ToLower(), columns);
            }
          }
        }
        finally
        {
          if (dependencies != null)
          {
            ((IDisposable)dependencies).Dispose();
          }
        }
      }
      bool readOnlyColumns = false;
      ColumnCollection<Binding> bindings = null;
      ColumnCollection<MappingSpec> sources = null;
      if (query is SourceItem)
      {
        bindings = ((SourceItem)query).GetBindings();
        if (query is SelectStatement2)
        {
          sources = ((SelectStatement2)query).GetSources();
        }
      }
      // Columns become read-only when the query reads more than one source or has bindings.
      if ((sources != null && sources.GetCount() > 1) || (bindings != null && bindings.GetCount() > 0))
      {
        readOnlyColumns = true;
      }
      if (bindings != null)
      {
        ListEnumerator<Binding> bindingEnumerator = bindings.Enumerate();
        try
        {
          while (bindingEnumerator.MoveNext())
          {
            Binding binding = bindingEnumerator.Current;
            if (binding.GetTable() != null)
            {
              this.CollectTableColumns(binding.GetTable(), tables, readOnlyColumns, tableName, pseudo);
            }
          }
        }
        finally
        {
          if (bindingEnumerator != null)
          {
            ((IDisposable)bindingEnumerator).Dispose();
          }
        }
      }
      if (sources != null)
      {
        ListEnumerator<MappingSpec> sourceEnumerator = sources.Enumerate();
        try
        {
          while (sourceEnumerator.MoveNext())
          {
            MappingSpec source = sourceEnumerator.Current;
            this.CollectTableColumns(source, tables, readOnlyColumns, tableName, pseudo);
          }
        }
        finally
        {
          if (sourceEnumerator != null)
          {
            ((IDisposable)sourceEnumerator).Dispose();
          }
        }
      }
      if (query.GetIdentifier() != null)
      {
        this.CollectTableColumns(query.GetIdentifier(), tables, readOnlyColumns, tableName, pseudo);
      }
      if (query is IntoClauseStatement && ((IntoClauseStatement)query).GetTarget() != null)
      {
        // The INTO target is never marked read-only because rows are written to it.
        this.CollectTableColumns(((IntoClauseStatement)query).GetTarget(), tables, false, tableName, pseudo);
      }
    }
    /// <summary>
    /// Adds a table's columns under its lowercased alias: a subquery adds derived columns, a nested
    /// item recurses, and a plain table is looked up unless it refers to itself or is already
    /// present.
    /// </summary>
    private void CollectTableColumns(MappingSpec table, LookupTable<String,ColumnMapping> tables, bool readOnlyColumns, String tableName, PseudoColumnSet pseudo)
    {
      if (table.GetSubquery() != null)
      {
        this.CollectColumns(table.GetSubquery(), tables, tableName, pseudo);
        tables.Set(table.GetAliasName().ToLower(), this.BuildDerivedColumns(table.GetSubquery(), tables, table.GetAliasName()));
      }
      if (table.GetNested() != null)
      {
        MappingSpec nested = table.GetNested();
        if (nested != null)
        {
          this.CollectTableColumns(nested, tables, readOnlyColumns, tableName, pseudo);
        }
      }
      else
      {
        if (table.GetJoin() != null)
        {
          MappingSpec joined = table.GetJoin().GetTarget();
          if (joined != null)
          {
            this.CollectTableColumns(joined, tables, readOnlyColumns, tableName, pseudo);
          }
        }
        if (table.GetFunction() == null)
        {
          if (!StringUtil.IsNullOrEmpty(table.GetTableName()))
          {
            // An unqualified name equal to the table being defined counts as a self reference and
            // is skipped, which stops endless lookups.
            bool isSelfReference = StringUtil.IsNullOrEmpty(table.GetCatalog()) && StringUtil.IsNullOrEmpty(table.GetSchema()) && StringUtil.EqualsIgnoreCase(tableName, table.GetTableName());
            String key = table.GetAliasName().ToLower();
            if (!isSelfReference && !tables.ContainsKey(key))
            {
              FeatureFlags options = new FeatureFlags();
              options.UseCache = true;
              options.UseIndex = false;
              options.UseJoin = true;
              options.UseStream = true;
              // ShowAPICallColumn turns on UseSafe so GetColumnsInternal appends the API call
              // columns.
              if (GetBoolSetting("ShowAPICallColumn", false))
              {
                options.UseSafe = true;
              }
              ColumnMapping columns = new ColumnMapping(this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetTableName(), options)).WithPseudoColumns(table.GetTableName(), false, pseudo);
              if (readOnlyColumns)
              {
                columns = ToReadOnlyColumns(columns);
              }
              tables.Set(key, columns);
            }
          }
        }
      }
    }
    /// <summary>
    /// Only services implementing IRecordStore receive the connection; null services are skipped
    /// because the type test fails for null.
    /// </summary>
    private void AttachConnection(Object service)
    {
      if (service is IRecordStore)
      {
        IRecordStore store = (IRecordStore)service;
        store.SetConnection(this);
      }
    }
    public TableInfo[] GetTablesInternal(String catalog, String schema, String table, OptionFlags2 options)
    {
      ISchemaSource source = this.GetSchemaSourceOrDefault();
      TableInfo[] tables = GetTableInfos(catalog, schema, table, source.GetTableTypes(), options);
      return tables;
    }
    /// <summary>
    /// Reads table entries for the given patterns and types; exact names go to the source, and
    /// other patterns are applied afterwards as filters.
    /// </summary>
    public TableInfo[] GetTableInfos(String catalog, String schema, String table, String[] tableTypes, OptionFlags2 options)
    {
      IDataSource source;
      // With Trace set, user views are included only when the call targets the user views schema;
      // otherwise they always are.
      bool includeUserViews = options.Trace ? this.IsUserViewsSchema(catalog, schema) : true;
      source = this.GetCachedStore(includeUserViews);
      TableCollection tables = new TableCollection();
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      // Patterns with Kind 1 are passed to the source as exact values; other non-zero kinds become
      // filters applied after reading.
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Debug);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Debug);
      LikePattern tablePattern = LikePattern.Parse(table, "TableName", options.Debug);
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        // With native metadata, the source does the matching; the call fans out per catalog when
        // Strict and a catalog allow list are set, or per schema when Verbose and a schema allow
        // list are set.
        if (options.Strict && !StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableCatalogs))
        {
          NamedValues[] catalogs = ResolveCatalogs(catalog, options.Ordered);
          foreach (NamedValues catalogEntry in catalogs)
          {
            try
            {
              SchemaInfo[] schemas = this.ResolveSchemas(catalogEntry.Name(), schema, includeUserViews, options.Ordered, options.Debug);
              foreach (SchemaInfo schemaInfo in schemas)
              {
                tables.AddRange(source.GetForeignKeys(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table, tableTypes));
              }
            }
            catch (Exception ex)
            {
              // A failure in one catalog is skipped unless it is a metadata error with Ordered
              // set, or ShouldRethrow decides otherwise.
              if (ExceptionFactory.IsMetadataError(ex) && options.Ordered || ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
        }
        else if (options.Verbose && !StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableSchemas))
        {
          SchemaInfo[] schemas = this.ResolveSchemas(catalog, schema, includeUserViews, options.Ordered, options.Debug);
          foreach (SchemaInfo schemaInfo in schemas)
          {
            try
            {
              tables.AddRange(source.GetForeignKeys(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table, tableTypes));
            }
            catch (Exception ex)
            {
              if (ExceptionFactory.IsMetadataError(ex) && options.Ordered || ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
        }
        else
        {
          tables.AddRange(source.GetForeignKeys(catalog, schema, table, tableTypes));
        }
      }
      else
      {
        // Without native metadata, the types are split into a direct list queried once and an
        // enumerated list that can be read schema by schema, depending on DirectMetadataTypes.
        String[] directTypes = (String[])ReadRawProperty(ConnectionFlag.DirectMetadataTypes);
        bool directTables = IndexOf(directTypes, "Tables") > -1;
        bool directViews = IndexOf(directTypes, "Views") > -1;
        ValueList<String> directList = new ValueList<String>();
        ValueList<String> enumeratedList = new ValueList<String>();
        // Null types mean every table and view type; with DirectMetadataTypes containing "Tables",
        // all table types go to the direct list and view types follow the "Views" entry.
        if (tableTypes == null)
        {
          ISchemaSource schemaSourceValue = this.GetSchemaSourceOrDefault();
          if (directTables)
          {
            StringUtil.AddAll<String>(directList, schemaSourceValue.GetTableTypes());
          }
          else
          {
            StringUtil.AddAll<String>(enumeratedList, schemaSourceValue.GetTableTypes());
          }
          if (directViews)
          {
            StringUtil.AddAll<String>(directList, schemaSourceValue.GetViewTypes());
          }
          else
          {
            StringUtil.AddAll<String>(enumeratedList, schemaSourceValue.GetViewTypes());
          }
        }
        else
        {
          foreach (String tableType in tableTypes)
          {
            // A type from the schema source's table list follows the "Tables" entry; any other
            // type follows the "Views" entry.
            int mode = this.ResolveSearchMode(tableType);
            if (mode == 0)
            {
              if (directTables)
              {
                directList.Add(tableType);
              }
              else
              {
                enumeratedList.Add(tableType);
              }
            }
            else if (mode == 1)
            {
              if (directViews)
              {
                directList.Add(tableType);
              }
              else
              {
                enumeratedList.Add(tableType);
              }
            }
          }
        }
        String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        String tableValue = tablePattern.Kind == 1 ? tablePattern.Original : null;
        // Direct types are queried once with exact values, and every non-zero pattern is then
        // applied as a filter.
        if (directList.GetCount() > 0)
        {
          tables.AddRange(source.GetForeignKeys(catalogValue, schemaValue, tableValue, directList.ToArray()));
          if (catalogPattern.Kind != 0)
          {
            filters.Add(catalogPattern);
          }
          if (schemaPattern.Kind != 0)
          {
            filters.Add(schemaPattern);
          }
          if (tablePattern.Kind != 0)
          {
            filters.Add(tablePattern);
          }
          if (filters.GetCount() > 0)
          {
            tables.ApplyFilters(filters);
          }
        }
        if (enumeratedList.GetCount() > 0)
        {
          filters.Clear();
          CacheOptions cacheOptions = CacheContextFactory.GetOptions(this);
          // The table name is sent to the source only when caching applies, that is when the
          // connection is not metadata-only or caching is forced, and batch or cache options are
          // on.
          if (!((!connectionProperties.IsMetadataOnly() || GetBoolSetting("ForceMetadataCache", false)) && (cacheOptions.IsBatch || cacheOptions.UseCache)))
          {
            tableValue = null;
          }
          bool filterTableNames = GetBoolProperty(ConnectionFlag.FilterTableNames, false);
          bool hasResourceLocator = ReadRawProperty(ConnectionFlag.ResourceLocatorType) != null;
          // FilterTableNames or a resource locator type sends an exact table name to the source in
          // every case.
          if (filterTableNames || hasResourceLocator)
          {
            tableValue = tablePattern.Kind == 1 ? tablePattern.Original : null;
          }
          String[] enumeratedTypes = enumeratedList.ToArray();
          if (options.Strict && !StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableCatalogs))
          {
            NamedValues[] catalogs = ResolveCatalogs(catalog, options.Ordered);
            foreach (NamedValues catalogEntry in catalogs)
            {
              try
              {
                SchemaInfo[] schemas = this.ResolveSchemas(catalogEntry.Name(), schema, includeUserViews, options.Ordered, options.Debug);
                foreach (SchemaInfo schemaInfo in schemas)
                {
                  tables.AddRange(source.GetForeignKeys(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), tableValue, enumeratedTypes));
                }
              }
              catch (Exception ex)
              {
                if (ExceptionFactory.IsMetadataError(ex) && options.Ordered || ShouldRethrow((ConfigSource)this, ex))
                {
                  throw;
                }
              }
            }
          }
          else if (options.Verbose && !StringUtil.IsNullOrEmpty(this.ConnectionSettingsValues.browsableSchemas))
          {
            SchemaInfo[] schemas = this.ResolveSchemas(catalog, schema, includeUserViews, options.Ordered, options.Debug);
            foreach (SchemaInfo schemaInfo in schemas)
            {
              try
              {
                tables.AddRange(source.GetForeignKeys(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), tableValue, enumeratedTypes));
              }
              catch (Exception ex)
              {
                if (ExceptionFactory.IsMetadataError(ex) && options.Ordered || ShouldRethrow((ConfigSource)this, ex))
                {
                  throw;
                }
              }
            }
          }
          else if (options.AllowNull)
          {
            SchemaInfo[] schemas = this.ResolveSchemas(catalog, schema, includeUserViews, options.Ordered, options.Debug);
            foreach (SchemaInfo schemaInfo in schemas)
            {
              try
              {
                tables.AddRange(source.GetForeignKeys(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), tableValue, enumeratedTypes));
              }
              catch (Exception ex)
              {
                if (ExceptionFactory.IsMetadataError(ex) && options.Ordered || ShouldRethrow((ConfigSource)this, ex))
                {
                  throw;
                }
              }
            }
          }
          else
          {
            tables.AddRange(source.GetForeignKeys(catalogValue, schemaValue, tableValue, enumeratedTypes));
          }
          if (IsFilterPattern(catalogPattern))
          {
            filters.Add(catalogPattern);
          }
          if (IsFilterPattern(schemaPattern))
          {
            filters.Add(schemaPattern);
          }
          // The table pattern is always applied as a filter unless the source already filtered by
          // an exact name; these filters also act on rows gathered through the direct path.
          if (!(filterTableNames && tableValue != null))
          {
            filters.Add(tablePattern);
          }
          if (filters.GetCount() > 0)
          {
            tables.ApplyFilters(filters);
          }
        }
      }
      // Trim false adds a fixed TableName filter, and Quiet true sorts the result.
      if (!options.Trim)
      {
        filters.Clear();
        filters.Add(new LikePattern(1001, null, null, "TableName"));
        tables.ApplyFilters(filters);
      }
      if (options.Quiet)
      {
        tables.Sort();
      }
      TableInfo[] result = tables.ToArray();
      return result;
    }
    public TableInfo[] GetViewsInternal(String catalog, String schema, String table, OptionFlags2 options)
    {
      ISchemaSource source = this.GetSchemaSourceOrDefault();
      TableInfo[] views = GetTableInfos(catalog, schema, table, source.GetViewTypes(), options);
      return views;
    }
    public ColumnDescriptor[] GetColumns(String catalog, String schema, String table, FeatureFlags options)
    {
      ColumnDescriptor[] columns = GetColumnsInternal(catalog, schema, table, null, options);
      return columns;
    }
    /// <summary>
    /// Chooses the source first: system tables use the direct metadata source, temp tables the row
    /// setter, and everything else the cached store.
    /// </summary>
    public ColumnDescriptor[] GetColumnsInternal(String catalog, String schema, String table, String column, FeatureFlags options)
    {
      IDataSource source;
      if (DefaultValues2.IsSystemTable(catalog, schema, table))
      {
        source = new DirectMetadataSource(this);
      }
      else if (!StringUtil.IsNullOrEmpty(table) && SqlHelpers.IsTempTable(table))
      {
        source = GetRowSetter().GetTableByName(table);
      }
      else
      {
        bool includeUserViews = options.UseStream ? this.IsUserViewsSchema(catalog, schema) : true;
        source = this.GetCachedStore(includeUserViews);
      }
      ColumnMapping columns = new ColumnMapping();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.UseBatch);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.UseBatch);
      LikePattern tablePattern = LikePattern.Parse(table, "TableName", options.UseBatch);
      LikePattern columnPattern = LikePattern.Parse(column, "ColumnName", options.UseBatch);
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      // Native metadata, the direct source and the bulk store take the original text; the bulk
      // store also gets a normalized table name.
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        columns.AddRange(source.GetViews(catalog, schema, table, column));
      }
      else if (source is DirectMetadataSource)
      {
        columns.AddRange(source.GetViews(catalogPattern.Original, schemaPattern.Original, tablePattern.Original, columnPattern.Original));
      }
      else if (source is BulkStore)
      {
        columns.AddRange(source.GetViews(catalogPattern.Original, schemaPattern.Original, DefaultValues2.NormalizeTableName(tablePattern.Original), columnPattern.Original));
      }
      else if (IndexOf((String[])ReadRawProperty(ConnectionFlag.DirectMetadataTypes), "Columns") > -1)
      {
        ConfigEntry schemaFile = null;
        if (!StringUtil.IsNullOrEmpty(table))
        {
          QueryFactory factory = GetQueryFactory();
          schemaFile = factory.FindFile(table + ".rsd");
          if (schemaFile != null)
          {
            columns.AddRange(this.GetDirectMetadataSource().GetViews(catalog, schema, table, column));
          }
        }
        if (schemaFile == null)
        {
          String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
          String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
          String tableValue = tablePattern.Kind == 1 ? tablePattern.Original : null;
          String columnValue = columnPattern.Kind == 1 ? columnPattern.Original : null;
          columns.AddRange(source.GetViews(catalogValue, schemaValue, tableValue, columnValue));
          if (catalogPattern.Kind != 0)
          {
            filters.Add(catalogPattern);
          }
          if (schemaPattern.Kind != 0)
          {
            filters.Add(schemaPattern);
          }
          if (tablePattern.Kind != 0)
          {
            filters.Add(tablePattern);
          }
          if (columnPattern.Kind != 0)
          {
            filters.Add(columnPattern);
          }
        }
      }
      else
      {
        String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        String tableValue = tablePattern.Kind == 1 ? tablePattern.Original : null;
        String columnValue = columnPattern.Kind == 1 ? columnPattern.Original : null;
        bool metadataOnly = connectionProperties.IsMetadataOnly();
        bool supportsCatalogs = GetBoolProperty(ConnectionFlag.SupportsCatalogs, false);
        // Missing catalog or schema names fall back to the current ones when the provider supports
        // them and the connection is not metadata-only.
        if (catalogValue == null && supportsCatalogs && !metadataOnly)
        {
          String currentCatalog = this.GetCatalogName();
          if (!StringUtil.IsNullOrEmpty(currentCatalog))
          {
            catalogValue = currentCatalog;
          }
        }
        bool supportsSchemas = GetBoolProperty(ConnectionFlag.SupportsSchemas, false);
        if (schemaValue == null && supportsSchemas && !metadataOnly)
        {
          String currentSchema = GetSchemaName();
          if (!StringUtil.IsNullOrEmpty(currentSchema))
          {
            schemaValue = currentSchema;
          }
        }
        bool enumerateAll = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
        bool enumerateCatalogs = catalogValue == null && enumerateAll && supportsCatalogs;
        bool enumerateSchemas = schemaValue == null && enumerateAll && supportsSchemas;
        bool enumerateTables = tableValue == null && enumerateAll;
        // A single query is enough unless caching is requested, something is left to enumerate,
        // the connection is not metadata-only and no schema file matches.
        if (!options.UseCache || !(enumerateTables || enumerateCatalogs || enumerateSchemas) || metadataOnly || this.FindSchemaFile(catalogValue, schemaValue, tableValue, "rsd") != null)
        {
          columns.AddRange(source.GetViews(catalogValue, schemaValue, tableValue, columnValue));
          if (IsFilterPattern(catalogPattern))
          {
            filters.Add(catalogPattern);
          }
          if (IsFilterPattern(schemaPattern))
          {
            filters.Add(schemaPattern);
          }
          if (IsFilterPattern(tablePattern))
          {
            filters.Add(tablePattern);
          }
          if (columnPattern.Kind != 0)
          {
            filters.Add(columnPattern);
          }
        }
        else
        {
          // Enumerates tables and then views, and reads columns per table, so cached metadata is
          // built table by table.
          OptionFlags2 tableOptions = new OptionFlags2();
          tableOptions.AllowNull = true;
          tableOptions.Trim = options.UseIndex;
          tableOptions.Quiet = false;
          tableOptions.Debug = true;
          tableOptions.Ordered = options.UseTrace;
          TableInfo[] tables = null;
          try
          {
            tables = GetTablesInternal(catalog, schema, table, tableOptions);
          }
          catch (Exception ex)
          {
            if (ExceptionFactory.IsMetadataError(ex) && options.UseTrace || ShouldRethrow((ConfigSource)this, ex))
            {
              throw;
            }
          }
          TableInfo[] views = null;
          try
          {
            views = GetViewsInternal(catalog, schema, table, tableOptions);
          }
          catch (Exception ex)
          {
            if (ExceptionFactory.IsMetadataError(ex) && options.UseTrace || ShouldRethrow((ConfigSource)this, ex))
            {
              throw;
            }
          }
          int tableCount = tables == null ? 0 : tables.Length;
          int viewCount = views == null ? 0 : views.Length;
          int total = tableCount + viewCount;
          for (int index = 0; index < total; index++)
          {
            try
            {
              // One index runs over both arrays: with 3 tables and 2 views, indexes 0-2 read
              // tables and 3-4 read views[0] and views[1].
              TableInfo info = index < tableCount ? tables[index] : views[index - tableCount];
              columns.AddRange(source.GetViews(info.GetCatalog(), info.GetSchema(), info.GetName(), columnValue));
            }
            catch (Exception ex)
            {
              if (ExceptionFactory.IsMetadataError(ex) && options.UseTrace || ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
          // If the enumeration found nothing, one direct query with exact values and filters is
          // used instead.
          if (tableCount + viewCount == 0)
          {
            columns.AddRange(source.GetViews(catalogValue, schemaValue, tableValue, columnValue));
            if (IsFilterPattern(catalogPattern))
            {
              filters.Add(catalogPattern);
            }
            if (IsFilterPattern(schemaPattern))
            {
              filters.Add(schemaPattern);
            }
            if (IsFilterPattern(tablePattern))
            {
              filters.Add(tablePattern);
            }
          }
          if (columnPattern.Kind != 0)
          {
            filters.Add(columnPattern);
          }
        }
      }
      // UseIndex false and UseJoin false each add a fixed TableName filter before the filters are
      // applied.
      if (!options.UseIndex)
      {
        filters.Add(new LikePattern(1001, null, null, "TableName"));
      }
      if (!options.UseJoin)
      {
        filters.Add(new LikePattern(1002, null, null, "TableName"));
      }
      columns.ApplyFilters(filters);
      // API call columns are appended after the last column with consecutive ordinals; after a
      // last ordinal of 7, two extras get 8 and 9.
      if (!(source is DirectMetadataSource) && options.UseSafe && columns.GetCount() > 0)
      {
        ColumnMapping extraColumns = this.GetApiCallColumns();
        if (extraColumns != null)
        {
          ColumnDescriptor last = columns.GetAt(columns.GetCount() - 1);
          int ordinal = last.GetOrdinal() + 1;
          for (int index = 0; index < extraColumns.GetCount(); index++)
          {
            ColumnDescriptor extra = extraColumns.GetAt(index);
            // An extra column is added when it names no table in its schema name slot, or names
            // this table ignoring case.
            if (StringUtil.IsNullOrEmpty(extra.GetSchemaName()) || (!StringUtil.IsNullOrEmpty(table) && StringUtil.EqualsIgnoreCase(table, extra.GetSchemaName())))
            {
              columns.Add(ColumnDescriptor.CreateWithFlags(extra, ordinal++, last.GetColumnName(), last.GetTableName(), last.GetSchemaName(), last.GetBaseSchemaName(), extra.GetNativeTypeName(), extra.GetBaseColumnName(), extra.GetColumnSize(), extra.GetPrecision(), extra.GetScale(), extra.GetFlags(), extra.GetOffset(), extra.IsUnique(), extra.IsAutoIncrement(), extra.IsReadOnly(), extra.IsHidden(), extra.IsExpression(), extra.IsSigned(), extra.IsNullable(), extra.GetBaseTableName(), extra.GetCatalogName()));
            }
          }
        }
      }
      // Asking for a named table and getting no columns throws a non-reportable metadata error.
      if (table != null && columns.GetCount() <= 0)
      {
        throw CacheErrorFactory.Create(ErrorCode.Metadata, "Unable to retrieve columns for table [{0}].", table == null ? "<NULL>" : table).SetReportable(false);
      }
      ColumnDescriptor[] result = columns.ToArray();
      return result;
    }
    /// <summary>
    /// Returns primary key entries; system tables have none, and when the source returns null for a
    /// table the keys are derived from its columns.
    /// </summary>
    internal FieldDescriptor[] GetPrimaryKeysInternal(String catalog, String schema, String table, SqlDialectOptions options)
    {
      if (DefaultValues2.IsSystemTable(catalog, schema, table))
      {
        return new FieldDescriptor[0];
      }
      IDataSource source = this.GetMetadataSource();
      PrimaryKeyList keys = new PrimaryKeyList();
      ColumnMapping columns = new ColumnMapping();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Trimmed);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Distinct);
      LikePattern tablePattern = LikePattern.Parse(table, "TableName", options.Ordered);
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      String catalogValue = null;
      String schemaValue = null;
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        keys.AddRange(source.GetFunctions(catalog, schema, table));
      }
      else
      {
        catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        String tableValue = tablePattern.Kind == 1 ? tablePattern.Original : null;
        // With Enabled and EnumerateAllSchemas, every table and view is asked for its keys, and
        // tables whose source returns null contribute their columns.
        if (options.Enabled && GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true))
        {
          OptionFlags2 tableOptions = new OptionFlags2();
          tableOptions.AllowNull = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
          tableOptions.Trim = options.Hidden;
          tableOptions.Quiet = false;
          tableOptions.Debug = false;
          tableOptions.Ordered = options.Strict;
          TableInfo[] tables = null;
          try
          {
            tables = GetTablesInternal(catalogValue, schemaValue, tableValue, tableOptions);
          }
          catch (Exception ex)
          {
            if (ExceptionFactory.IsMetadataError(ex) && options.Strict || ShouldRethrow((ConfigSource)this, ex))
            {
              throw;
            }
          }
          TableInfo[] views = null;
          try
          {
            views = GetViewsInternal(catalogValue, schemaValue, tableValue, tableOptions);
          }
          catch (Exception ex)
          {
            if (ExceptionFactory.IsMetadataError(ex) && options.Strict || ShouldRethrow((ConfigSource)this, ex))
            {
              throw;
            }
          }
          int tableCount = tables == null ? 0 : tables.Length;
          int viewCount = views == null ? 0 : views.Length;
          int total = tableCount + viewCount;
          for (int index = 0; index < total; index++)
          {
            try
            {
              TableInfo info = index < tableCount ? tables[index] : views[index - tableCount];
              FieldDescriptor[] found = source.GetFunctions(info.GetCatalog(), info.GetSchema(), info.GetName());
              if (found != null)
              {
                keys.AddRange(found);
              }
              else
              {
                FeatureFlags columnOptions = new FeatureFlags();
                columnOptions.UseCache = options.Enabled;
                columnOptions.UseBatch = options.Ordered;
                columnOptions.UseIndex = options.Hidden;
                columnOptions.UseJoin = options.Negated;
                columnOptions.UseTrace = options.Strict;
                columns.AddRange(this.GetColumns(info.GetCatalog(), info.GetSchema(), info.GetName(), columnOptions));
              }
            }
            catch (Exception ex)
            {
              if (ExceptionFactory.IsMetadataError(ex) && options.Strict || ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
        }
        else
        {
          FieldDescriptor[] found = source.GetFunctions(catalogValue, schemaValue, tableValue);
          if (found != null)
          {
            keys.AddRange(found);
          }
          else
          {
            FeatureFlags columnOptions = new FeatureFlags();
            columnOptions.UseCache = options.Enabled;
            columnOptions.UseBatch = options.Ordered;
            columnOptions.UseIndex = options.Hidden;
            columnOptions.UseJoin = options.Negated;
            columnOptions.UseTrace = options.Strict;
            columns.AddRange(this.GetColumns(catalogValue, schemaValue, tableValue, columnOptions));
          }
          if (IsFilterPattern(catalogPattern))
          {
            filters.Add(catalogPattern);
          }
          if (IsFilterPattern(schemaPattern))
          {
            filters.Add(schemaPattern);
          }
          if (IsFilterPattern(tablePattern))
          {
            filters.Add(tablePattern);
          }
        }
      }
      // Keys from the source are filtered and returned as they are; the derivation below runs only
      // when none were found.
      if (keys != null && keys.GetCount() > 0)
      {
        keys.ApplyFilters(filters);
        return keys.ToArray();
      }
      else
      {
        String defaultCatalog = this.GetCatalogName();
        String defaultSchema = GetSchemaName();
        TextBuilder builder = new TextBuilder(30);
        LookupTable<String,short> sequences = new LookupTable<String,short>();
        for (int index = 0; index < columns.GetCount(); index++)
        {
          ColumnDescriptor column = columns.ItemAt(index);
          // Key columns are those with IsSigned set; catalog and schema come from the column or
          // fall back to the connection's current names.
          if (column.IsSigned())
          {
            catalogValue = column.GetColumnName();
            if (catalogValue == null)
            {
              catalogValue = defaultCatalog;
            }
            schemaValue = column.GetTableName();
            if (schemaValue == null)
            {
              schemaValue = defaultSchema;
            }
            String keyName = column.GetStringProperty("PrimaryKeyName");
            builder.SetLength(0);
            // Without a PrimaryKeyName property, the name is built as
            // "catalog_schema_table_PRIMARYKEY", for example "c_s_t_PRIMARYKEY".
            if (StringUtil.IsNullOrEmpty(keyName))
            {
              if (catalogValue != null)
              {
                builder.Append(catalogValue).Append("_");
              }
              if (schemaValue != null)
              {
                builder.Append(schemaValue).Append("_");
              }
              builder.Append(column.GetSchemaName()).Append("_PRIMARYKEY");
            }
            else
            {
              builder.Append(keyName);
            }
            String name = builder.ToString();
            short sequence;
            // Sequence numbers count per key name, so the two key columns of one table get 1 and
            // 2.
            if (!sequences.ContainsKey(name))
            {
              sequence = 1;
            }
            else
            {
              sequence = (short)(1 + sequences.Get(name));
            }
            sequences.Set(name, sequence);
            keys.Add(new FieldDescriptor(sequence, name, catalogValue, schemaValue, column.GetSchemaName(), column.GetNativeTypeName(), null));
          }
        }
        keys.ApplyFilters(filters);
        return keys.ToArray();
      }
    }
    /// <summary>
    /// Asks the source first; when it returns null, direction 2 finds references that point at this
    /// table's key columns and any other direction reads the references declared by this table.
    /// </summary>
    internal ServerDetails[] GetForeignKeyInfos(String catalog, String schema, String table, int direction, bool ignoreErrors)
    {
      IDataSource source = this.GetMetadataSource();
      ServerDetails[] found = source.GetParameters(catalog, schema, table, direction);
      if (found == null)
      {
        if (2 == direction)
        {
          ColumnDescriptor[] keyColumns = this.GetKeyColumnArray(catalog, schema, table);
          // Scans every table in scope for references; failures per table follow the same skip
          // rule as the other metadata calls.
          TableInfo[] tables = this.GetAllTables(catalog, schema, null);
          ReferenceList references = new ReferenceList();
          foreach (TableInfo info in tables)
          {
            try
            {
              references.AddRange(this.GetReferences(info.GetCatalog(), info.GetSchema(), info.GetName(), ignoreErrors));
            }
            catch (Exception ex)
            {
              bool ignorable = ExceptionFactory.IsMetadataError(ex) && ignoreErrors;
              if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
          ServerDetails[] allReferences = references.ToArray();
          ReferenceList matching = new ReferenceList();
          foreach (ColumnDescriptor keyColumn in keyColumns)
          {
            foreach (ServerDetails reference in allReferences)
            {
              // A reference matches when its GetPassword value equals the key column's native type
              // name and its GetUser value equals the column's schema name, both ignoring case.
              if (StringUtil.EqualsIgnoreCase(keyColumn.GetNativeTypeName(), reference.GetPassword()) && StringUtil.EqualsIgnoreCase(keyColumn.GetSchemaName(), reference.GetUser()))
              {
                matching.Add(reference);
              }
            }
          }
          return matching.ToArray();
        }
        else
        {
          return this.GetReferences(catalog, schema, table, ignoreErrors);
        }
      }
      else
      {
        return found;
      }
    }
    /// <summary>
    /// Lists procedures: native metadata passes names through, a "Procedures" direct type reads
    /// everything and filters, and other sources are read per schema when Enabled is set.
    /// </summary>
    internal ProcedureInfo[] GetProceduresInternal(String catalog, String schema, String procedure, SqlDialectBasicOptions options)
    {
      IDataSource source = this.GetMetadataSource();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Trimmed);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Trimmed);
      LikePattern procedurePattern = LikePattern.Parse(procedure, "ProcedureName", options.Trimmed);
      ProcedureList procedures = new ProcedureList();
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        procedures.AddRange(source.GetSynonyms(catalog, schema, procedure));
      }
      else if (IndexOf((String[])ReadRawProperty(ConnectionFlag.DirectMetadataTypes), "Procedures") > -1)
      {
        procedures.AddRange(source.GetSynonyms(null, null, null));
        if (catalogPattern.Kind != 0)
        {
          filters.Add(catalogPattern);
        }
        if (schemaPattern.Kind != 0)
        {
          filters.Add(schemaPattern);
        }
        if (procedurePattern.Kind != 0)
        {
          filters.Add(procedurePattern);
        }
      }
      else
      {
        String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        // The procedure name is never sent to the source on this path; the procedure pattern is
        // always added as a filter instead.
        String procedureValue = null;
        if (options.Enabled)
        {
          SchemaInfo[] schemas = this.ResolveSchemas(catalog, schema, false, options.Distinct, options.Trimmed);
          foreach (SchemaInfo schemaInfo in schemas)
          {
            try
            {
              procedures.AddRange(source.GetSynonyms(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), procedureValue));
            }
            catch (Exception ex)
            {
              bool ignorable = ExceptionFactory.IsMetadataError(ex) && options.Distinct;
              if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
        }
        else
        {
          procedures.AddRange(source.GetSynonyms(catalogValue, schemaValue, procedureValue));
        }
        if (IsFilterPattern(catalogPattern))
        {
          filters.Add(catalogPattern);
        }
        if (IsFilterPattern(schemaPattern))
        {
          filters.Add(schemaPattern);
        }
        filters.Add(procedurePattern);
      }
      // Visible false adds a fixed ProcedureName filter, and Negated true sorts the result.
      if (!options.Visible)
      {
        filters.Add(new LikePattern(1001, null, null, "ProcedureName"));
      }
      procedures.ApplyFilters(filters);
      if (options.Negated)
      {
        procedures.Sort();
      }
      ProcedureInfo[] result = procedures.ToArray();
      return result;
    }
    /// <summary>
    /// Lists procedure parameters; for a "SPParameters" direct type, system procedures are read
    /// only when their ".rsb" file exists, and other procedures are read all at once and filtered.
    /// </summary>
    internal ParameterInfo2[] GetProcedureParametersInternal(String catalog, String schema, String procedure, SqlDialectExtendedOptions options)
    {
      IDataSource source = this.GetMetadataSource();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Ordered);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Ordered);
      LikePattern procedurePattern = LikePattern.Parse(procedure, "ProcedureName", options.Ordered);
      ParameterList parameters = new ParameterList();
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        parameters.AddRange(source.GetTriggers(catalog, schema, procedure));
      }
      else if (IndexOf((String[])ReadRawProperty(ConnectionFlag.DirectMetadataTypes), "SPParameters") > -1)
      {
        if (DefaultValues2.IsSystemProcedure(procedure))
        {
          QueryFactory factory = GetQueryFactory();
          ConfigEntry file = factory.FindFile(procedure + ".rsb");
          if (file != null)
          {
            parameters.AddRange(this.GetDirectMetadataSource().GetTriggers(catalog, schema, procedure));
          }
        }
        else
        {
          parameters.AddRange(source.GetTriggers(null, null, null));
          if (catalogPattern.Kind != 0)
          {
            filters.Add(catalogPattern);
          }
          if (schemaPattern.Kind != 0)
          {
            filters.Add(schemaPattern);
          }
          if (procedurePattern.Kind != 0)
          {
            filters.Add(procedurePattern);
          }
        }
      }
      else
      {
        String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        String procedureValue = procedurePattern.Kind == 1 ? procedurePattern.Original : null;
        bool metadataOnly = connectionProperties.IsMetadataOnly();
        bool supportsCatalogs = GetBoolProperty(ConnectionFlag.SupportsCatalogs, false);
        if (catalogValue == null && supportsCatalogs && !metadataOnly)
        {
          String currentCatalog = this.GetCatalogName();
          if (!StringUtil.IsNullOrEmpty(currentCatalog))
          {
            catalogValue = currentCatalog;
          }
        }
        bool supportsSchemas = GetBoolProperty(ConnectionFlag.SupportsSchemas, false);
        if (schemaValue == null && supportsSchemas && !metadataOnly)
        {
          String currentSchema = GetSchemaName();
          if (!StringUtil.IsNullOrEmpty(currentSchema))
          {
            schemaValue = currentSchema;
          }
        }
        bool enumerateAll = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
        bool enumerateCatalogs = catalogValue == null && enumerateAll && supportsCatalogs;
        bool enumerateSchemas = schemaValue == null && enumerateAll && supportsSchemas;
        bool enumerateProcedures = procedureValue == null && enumerateAll;
        // Enumerates procedures only when Enabled is set, something remains to enumerate, the
        // connection is not metadata-only and no ".rsb" file matches; otherwise one query is made.
        if (!(!options.Enabled || !(enumerateProcedures || enumerateCatalogs || enumerateSchemas) || metadataOnly || this.FindSchemaFile(catalogValue, schemaValue, procedureValue, "rsb") != null))
        {
          SqlDialectBasicOptions procedureOptions = new SqlDialectBasicOptions();
          procedureOptions.Enabled = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
          procedureOptions.Visible = options.Visible;
          procedureOptions.Negated = false;
          procedureOptions.Distinct = options.Strict;
          ProcedureInfo[] procedures = this.GetProceduresInternal(catalogValue, schemaValue, procedureValue, procedureOptions);
          if (procedures != null)
          {
            foreach (ProcedureInfo info in procedures)
            {
              try
              {
                parameters.AddRange(source.GetTriggers(info.GetCatalog(), info.GetSchema(), info.GetName()));
              }
              catch (Exception ex)
              {
                bool ignorable = ExceptionFactory.IsMetadataError(ex) && options.Strict;
                if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
                {
                  throw;
                }
              }
            }
          }
        }
        else
        {
          parameters.AddRange(source.GetTriggers(catalogValue, schemaValue, procedureValue));
        }
        if (IsFilterPattern(catalogPattern))
        {
          filters.Add(catalogPattern);
        }
        if (IsFilterPattern(schemaPattern))
        {
          filters.Add(schemaPattern);
        }
        if (IsFilterPattern(procedurePattern))
        {
          filters.Add(procedurePattern);
        }
      }
      // Three option-driven filters follow: Negated false adds a Direction filter, Trimmed false a
      // second Direction filter, and Distinct false a ColumnName filter.
      if (!options.Negated)
      {
        LikePattern outputFilter = new LikePattern(6, "3", null, "Direction");
        if (IsFilterPattern(outputFilter))
        {
          filters.Add(outputFilter);
        }
      }
      if (!options.Trimmed)
      {
        LikePattern returnFilter = new LikePattern(6, "5", null, "Direction");
        filters.Add(returnFilter);
      }
      if (!options.Distinct)
      {
        LikePattern columnFilter = new LikePattern(6, "*", null, "ColumnName");
        filters.Add(columnFilter);
      }
      parameters.ApplyFilters(filters);
      ParameterInfo2[] result = parameters.ToArray();
      return result;
    }
    /// <summary>
    /// Same structure as GetProceduresInternal, reading through GetConstraints and filtering on
    /// FunctionName.
    /// </summary>
    internal ProcedureInfo[] GetFunctionsInternal(String catalog, String schema, String function, SqlDialectLimitedOptions options)
    {
      IDataSource source = this.GetMetadataSource();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Trimmed);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Trimmed);
      LikePattern functionPattern = LikePattern.Parse(function, "FunctionName", options.Trimmed);
      ProcedureList functions = new ProcedureList();
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        functions.AddRange(source.GetConstraints(catalog, schema, function));
      }
      else if (IndexOf((String[])ReadRawProperty(ConnectionFlag.DirectMetadataTypes), "Functions") > -1)
      {
        functions.AddRange(source.GetConstraints(null, null, null));
        if (catalogPattern.Kind != 0)
        {
          filters.Add(catalogPattern);
        }
        if (schemaPattern.Kind != 0)
        {
          filters.Add(schemaPattern);
        }
        if (functionPattern.Kind != 0)
        {
          filters.Add(functionPattern);
        }
      }
      else
      {
        String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        String functionValue = null;
        if (options.Enabled)
        {
          SchemaInfo[] schemas = this.ResolveSchemas(catalog, schema, false, options.Distinct, options.Trimmed);
          foreach (SchemaInfo schemaInfo in schemas)
          {
            try
            {
              functions.AddRange(source.GetConstraints(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), functionValue));
            }
            catch (Exception ex)
            {
              bool ignorable = ExceptionFactory.IsMetadataError(ex) && options.Distinct;
              if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
        }
        else
        {
          functions.AddRange(source.GetConstraints(catalogValue, schemaValue, functionValue));
        }
        if (IsFilterPattern(catalogPattern))
        {
          filters.Add(catalogPattern);
        }
        if (IsFilterPattern(schemaPattern))
        {
          filters.Add(schemaPattern);
        }
        filters.Add(functionPattern);
      }
      if (!options.Visible)
      {
        filters.Add(new LikePattern(1001, null, null, "FunctionName"));
      }
      functions.ApplyFilters(filters);
      if (options.Negated)
      {
        functions.Sort();
      }
      ProcedureInfo[] result = functions.ToArray();
      return result;
    }
    /// <summary>
    /// Lists function parameters; enumeration by function runs only when the name is not exact,
    /// Primary is set and EnumerateAllSchemas is on.
    /// </summary>
    internal ParameterInfo2[] GetFunctionParametersInternal(String catalog, String schema, String function, SqlFunctionOptions options)
    {
      IDataSource source = this.GetMetadataSource();
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Nullable);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Nullable);
      LikePattern functionPattern = LikePattern.Parse(function, "FunctionName", options.Nullable);
      ParameterList parameters = new ParameterList();
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        parameters.AddRange(source.GetPartitions(catalog, schema, function));
      }
      else if (IndexOf((String[])ReadRawProperty(ConnectionFlag.DirectMetadataTypes), "FunctionParameters") > -1)
      {
        parameters.AddRange(source.GetPartitions(null, null, null));
        if (catalogPattern.Kind != 0)
        {
          filters.Add(catalogPattern);
        }
        if (schemaPattern.Kind != 0)
        {
          filters.Add(schemaPattern);
        }
        if (functionPattern.Kind != 0)
        {
          filters.Add(functionPattern);
        }
      }
      else
      {
        String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
        String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
        String functionValue = functionPattern.Kind == 1 ? functionPattern.Original : null;
        if (functionValue == null && options.Primary && GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true))
        {
          SqlDialectLimitedOptions functionOptions = new SqlDialectLimitedOptions();
          functionOptions.Enabled = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
          functionOptions.Visible = options.Secondary;
          functionOptions.Negated = false;
          functionOptions.Distinct = options.Unique;
          ProcedureInfo[] functions = this.GetFunctionsInternal(catalogValue, schemaValue, functionValue, functionOptions);
          if (functions != null)
          {
            foreach (ProcedureInfo info in functions)
            {
              try
              {
                parameters.AddRange(source.GetPartitions(info.GetCatalog(), info.GetSchema(), info.GetName()));
              }
              catch (Exception ex)
              {
                bool ignorable = ExceptionFactory.IsMetadataError(ex) && options.Unique;
                if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
                {
                  throw;
                }
              }
            }
          }
        }
        else
        {
          parameters.AddRange(source.GetPartitions(catalogValue, schemaValue, functionValue));
        }
        if (IsFilterPattern(catalogPattern))
        {
          filters.Add(catalogPattern);
        }
        if (IsFilterPattern(schemaPattern))
        {
          filters.Add(schemaPattern);
        }
        if (IsFilterPattern(functionPattern))
        {
          filters.Add(functionPattern);
        }
      }
      // A ColumnType filter is always added, whichever branch produced the rows.
      LikePattern typeFilter = new LikePattern(6, "3", null, "ColumnType");
      filters.Add(typeFilter);
      parameters.ApplyFilters(filters);
      ParameterInfo2[] result = parameters.ToArray();
      return result;
    }
    /// <summary>
    /// Lists indexes; when the source returns null for a table, DataTypeConverter.BuildIndexes
    /// builds them from the connection's metadata.
    /// </summary>
    internal ConnectionSettings[] GetIndexesInternal(String catalog, String schema, String table, SqlFunctionExtendedOptions options)
    {
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", options.Unique);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", options.Unique);
      LikePattern tablePattern = LikePattern.Parse(table, "TableName", options.Unique);
      String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
      String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
      String tableValue = tablePattern.Kind == 1 ? tablePattern.Original : null;
      IndexList indexes = new IndexList();
      ValueList<LikePattern> filters = new ValueList<LikePattern>();
      IDataSource source = this.GetMetadataSource();
      if (GetBoolProperty(ConnectionFlag.NativeMetadata, false))
      {
        ConnectionSettings[] found = source.GetSequences(catalog, schema, table);
        if (found == null)
        {
          found = DataTypeConverter.BuildIndexes(this, catalog, schema, table);
        }
        indexes.AddRange(found);
      }
      else
      {
        // Tables and views are enumerated when an exact table name is given or Primary is set;
        // otherwise one query covers everything.
        if (tableValue != null || options.Primary)
        {
          OptionFlags2 tableOptions = new OptionFlags2();
          tableOptions.AllowNull = GetBoolProperty(ConnectionFlag.EnumerateAllSchemas, true);
          tableOptions.Trim = options.Secondary;
          tableOptions.Quiet = false;
          tableOptions.Debug = true;
          tableOptions.Ordered = options.Indexed;
          TableInfo[] tables = null;
          try
          {
            tables = GetTablesInternal(catalog, schema, table, tableOptions);
          }
          catch (Exception ex)
          {
            if (ExceptionFactory.IsMetadataError(ex) && options.Indexed || ShouldRethrow((ConfigSource)this, ex))
            {
              throw;
            }
          }
          TableInfo[] views = null;
          try
          {
            views = GetViewsInternal(catalog, schema, table, tableOptions);
          }
          catch (Exception ex)
          {
            if (ExceptionFactory.IsMetadataError(ex) && options.Indexed || ShouldRethrow((ConfigSource)this, ex))
            {
              throw;
            }
          }
          int tableCount = tables == null ? 0 : tables.Length;
          int viewCount = views == null ? 0 : views.Length;
          int total = tableCount + viewCount;
          for (int index = 0; index < total; index++)
          {
            try
            {
              TableInfo info = index < tableCount ? tables[index] : views[index - tableCount];
              ConnectionSettings[] found = source.GetSequences(info.GetCatalog(), info.GetSchema(), info.GetName());
              if (found == null)
              {
                found = DataTypeConverter.BuildIndexes(this, info.GetCatalog(), info.GetSchema(), info.GetName());
              }
              indexes.AddRange(found);
            }
            catch (Exception ex)
            {
              if (ExceptionFactory.IsMetadataError(ex) && options.Indexed || ShouldRethrow((ConfigSource)this, ex))
              {
                throw;
              }
            }
          }
        }
        else
        {
          ConnectionSettings[] found = source.GetSequences(catalogValue, schemaValue, tableValue);
          if (found == null)
          {
            found = DataTypeConverter.BuildIndexes(this, catalogValue, schemaValue, tableValue);
          }
          indexes.AddRange(found);
        }
        if (IsFilterPattern(catalogPattern))
        {
          filters.Add(catalogPattern);
        }
        if (IsFilterPattern(schemaPattern))
        {
          filters.Add(schemaPattern);
        }
        if (IsFilterPattern(tablePattern))
        {
          filters.Add(tablePattern);
        }
      }
      indexes.ApplyFilters(filters);
      // Nullable true sorts the result.
      if (options.Nullable)
      {
        indexes.Sort();
      }
      ConnectionSettings[] result = indexes.ToArray();
      return result;
    }
    /// <summary>
    /// Resolves the catalogs to visit: an exact name is used as given, else the provider-named or
    /// "catalog" property when catalogs are supported, else the current catalog.
    /// </summary>
    private NamedValues[] ResolveCatalogs(String catalog, bool ignoreErrors)
    {
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", true);
      String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
      CatalogList catalogs = new CatalogList();
      bool supportsCatalogs = GetBoolProperty(ConnectionFlag.SupportsCatalogs, false);
      if (catalogValue == null)
      {
        if (supportsCatalogs)
        {
          if (!StringUtil.IsNullOrEmpty(GetLocalProperty(this.GetPropertyValue(ConnectionFlag.CatalogPropertyName))))
          {
            catalogValue = GetLocalProperty(this.GetPropertyValue(ConnectionFlag.CatalogPropertyName));
          }
          else if (!StringUtil.IsNullOrEmpty(GetLocalProperty("catalog")))
          {
            catalogValue = GetLocalProperty("catalog");
          }
        }
        else
        {
          catalogValue = this.GetCatalogName();
        }
      }
      try
      {
        // Supported catalogs with no value enumerate every catalog; a pattern filter is applied
        // only when no exact value was found.
        if (supportsCatalogs)
        {
          if (catalogValue == null)
          {
            NamedValues[] available = GetCatalogs();
            for (int index = 0; index < available.Length; index++)
            {
              catalogs.Add(new NamedValues(available[index].Name(), null));
            }
          }
          else
          {
            catalogs.Add(new NamedValues(catalogValue, null));
          }
        }
        else
        {
          catalogs.Add(new NamedValues(catalogValue, null));
        }
        if (catalogValue == null)
        {
          ValueList<LikePattern> filters = new ValueList<LikePattern>();
          if (catalogPattern.Kind != 0)
          {
            filters.Add(catalogPattern);
          }
          if (filters.GetCount() > 0)
          {
            catalogs.ApplyFilters(filters);
          }
        }
      }
      catch (Exception ex)
      {
        // Failures are skipped under the ignore rule, returning what was collected; otherwise they
        // are wrapped as Metadata errors.
        bool ignorable = ExceptionFactory.IsMetadataError(ex) && ignoreErrors;
        if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
        {
          throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
        }
      }
      return catalogs.ToArray();
    }
    /// <summary>
    /// Resolves catalog and schema pairs to visit, choosing among four cases by the
    /// SupportsCatalogs and SupportsSchemas flags.
    /// </summary>
    private SchemaInfo[] ResolveSchemas(String catalog, String schema, bool includeUserViews, bool ignoreErrors, bool usePatterns)
    {
      // An empty schema is treated as null so the fallbacks below apply.
      schema = StringUtil.IsNullOrEmpty(schema) ? null : schema;
      LikePattern catalogPattern = LikePattern.Parse(catalog, "CatalogName", usePatterns);
      LikePattern schemaPattern = LikePattern.Parse(schema, "SchemaName", usePatterns);
      String catalogValue = catalogPattern.Kind == 1 ? catalogPattern.Original : null;
      String schemaValue = schemaPattern.Kind == 1 ? schemaPattern.Original : null;
      NamedValues[] catalogs = null;
      SchemaList schemas = new SchemaList();
      bool supportsCatalogs = GetBoolProperty(ConnectionFlag.SupportsCatalogs, false);
      bool supportsSchemas = GetBoolProperty(ConnectionFlag.SupportsSchemas, false);
      if (catalogValue == null)
      {
        if (supportsCatalogs)
        {
          if (!StringUtil.IsNullOrEmpty(GetLocalProperty(this.GetPropertyValue(ConnectionFlag.CatalogPropertyName))))
          {
            catalogValue = GetLocalProperty(this.GetPropertyValue(ConnectionFlag.CatalogPropertyName));
          }
          else if (!StringUtil.IsNullOrEmpty(GetLocalProperty("catalog")))
          {
            catalogValue = GetLocalProperty("catalog");
          }
        }
        else
        {
          catalogValue = this.GetCatalogName();
        }
      }
      if (schemaValue == null)
      {
        if (supportsSchemas)
        {
          if (!StringUtil.IsNullOrEmpty(GetLocalProperty(this.GetPropertyValue(ConnectionFlag.SchemaPropertyName))))
          {
            schemaValue = GetLocalProperty(this.GetPropertyValue(ConnectionFlag.SchemaPropertyName));
          }
          else if (!StringUtil.IsNullOrEmpty(GetLocalProperty("schema")))
          {
            schemaValue = GetLocalProperty("schema");
          }
        }
        else
        {
          schemaValue = this.GetSchemaName();
        }
      }
      try
      {
        // With both supported and both names known, one pair is used; otherwise schemas are read
        // and kept when the schema name matches or none was given.
        if (supportsCatalogs && supportsSchemas)
        {
          SchemaInfo[] found;
          if (catalogValue != null && schemaValue != null)
          {
            found = new SchemaInfo[]{new SchemaInfo(catalogValue, schemaValue, null)};
          }
          else
          {
            found = this.GetSchemas(catalogValue, ignoreErrors);
          }
          if (found != null)
          {
            foreach (SchemaInfo schemaInfo in found)
            {
              if (schemaValue == null || StringUtil.EqualsIgnoreCase(schemaInfo.GetSchemaName(), schemaValue))
              {
                schemas.Add(schemaInfo);
              }
            }
          }
        }
        else if (supportsCatalogs && !supportsSchemas)
        {
          if (catalogValue == null)
          {
            catalogs = GetCatalogs();
            for (int index = 0; catalogs != null && index < catalogs.Length; index++)
            {
              schemas.Add(new SchemaInfo(catalogs[index].Name(), schemaValue, null));
            }
          }
          else
          {
            schemas.Add(new SchemaInfo(catalogValue, schemaValue, null));
          }
        }
        else if (!supportsCatalogs && supportsSchemas)
        {
          if (schemaValue == null)
          {
            SchemaInfo[] found = this.GetSchemas(null, ignoreErrors);
            if (found != null)
            {
              foreach (SchemaInfo schemaInfo in found)
              {
                schemas.Add(schemaInfo);
              }
            }
          }
          else
          {
            schemas.Add(new SchemaInfo(catalogValue, schemaValue, null));
          }
        }
        else
        {
          schemas.Add(new SchemaInfo(catalogValue, schemaValue, null));
        }
        // User view schemas are added once each when includeUserViews is set and a views file
        // exists.
        if (includeUserViews && !connectionProperties.IsMetadataOnly() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsFile()))
        {
          UserViewsSource views = new UserViewsSource(this, null);
          if (GetValue("UserDefinedViewsStore") != null)
          {
            Object store = GetValue("UserDefinedViewsStore");
            views.AddProvider(new StoredViewsProvider(this, store));
          }
          views.AddProvider(FileViewsProvider.Create(this, this.GetUserDefinedViewsFile()));
          if (views.HasViews())
          {
            SchemaInfo[] userSchemas = views.GetSchemas();
            foreach (SchemaInfo schemaInfo in userSchemas)
            {
              if (schemas.IndexOf(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName()) == -1)
              {
                schemas.Add(schemaInfo);
              }
            }
          }
        }
        // The pattern filter runs only when no schema value could be resolved.
        if (schemaValue == null)
        {
          ValueList<LikePattern> filters = new ValueList<LikePattern>();
          if (catalogPattern.Kind != 0)
          {
            filters.Add(catalogPattern);
          }
          if (schemaPattern.Kind != 0)
          {
            filters.Add(schemaPattern);
          }
          if (filters.GetCount() > 0)
          {
            schemas.ApplyFilters(filters);
          }
        }
      }
      catch (Exception ex)
      {
        bool ignorable = ExceptionFactory.IsMetadataError(ex) && ignoreErrors;
        if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
        {
          throw ExceptionFactory.Wrap(ex, ErrorCode.Metadata);
        }
      }
      return schemas.ToArray();
    }
    /// <summary>
    /// Built in Initialize or on first use and cleared in ReleaseResources; it caches one store
    /// chain per key.
    /// </summary>
    private DataConnection.MetadataCacheFactory metadataCacheFactory;
    private DataConnection.MetadataCacheFactory GetMetadataCacheFactory()
    {
      if (metadataCacheFactory == null)
      {
        metadataCacheFactory = new DataConnection.MetadataCacheFactory(this);
      }
      return metadataCacheFactory;
    }
    /// <summary>
    /// Metadata calls go through the default key, which includes user views when a views file is
    /// configured.
    /// </summary>
    private IDataSource GetMetadataSource()
    {
      IDataSource source = this.GetCachedStore(true);
      return source;
    }
    /// <summary>
    /// XOR removes the user views bit from the default key, so key 22 (2|4|16) becomes 6 and
    /// selects a chain without the views layer.
    /// </summary>
    private IDataSource GetCachedStore(bool includeUserViews)
    {
      DataConnection.MetadataCacheFactory factory = GetMetadataCacheFactory();
      long key = factory.DefaultKey;
      if (!includeUserViews)
      {
        key = key ^ DataConnection.MetadataCacheFactory.UserViewsFlag;
      }
      IDataSource source = factory.GetStore(key);
      return source;
    }
    /// <summary>
    /// The direct key never includes the caching bit, so direct reads skip the caching layer.
    /// </summary>
    private IDataSource GetDirectMetadataSource()
    {
      IDataSource source;
      if (metadataCacheFactory == null)
      {
        metadataCacheFactory = new DataConnection.MetadataCacheFactory(this);
      }
      source = metadataCacheFactory.GetStore(metadataCacheFactory.DirectKey);
      return source;
    }
    public ProfileSet GetProfileSet()
    {
      Object configured = this.GetRawProperty(ConnectionFlag.ProfileSet);
      // Returns the provider's profile set when the property holds one, else ProfileSet.Default.
      return configured is ProfileSet ? (ProfileSet)configured : ProfileSet.Default;
    }
    /// <summary>
    /// Keeps the columns with IsSigned set, read with UseJoin on.
    /// </summary>
    private ColumnDescriptor[] GetKeyColumnArray(String catalog, String schema, String table)
    {
      ColumnMapping columns = GetColumnMapping(catalog, schema, table, true);
      ColumnMapping keyColumns = new ColumnMapping();
      ColumnDescriptor[] all = columns.ToArray();
      foreach (ColumnDescriptor column in all)
      {
        if (column.IsSigned())
        {
          keyColumns.Add(column);
        }
      }
      ColumnDescriptor[] result = keyColumns.ToArray();
      return result;
    }
    /// <summary>
    /// Turns referencing columns into reference entries; columns whose GetCatalogName is set carry
    /// a reference, and the encodings cache is shared across them.
    /// </summary>
    private ServerDetails[] GetReferences(String catalog, String schema, String table, bool ignoreErrors)
    {
      ColumnDescriptor[] columns = null;
      try
      {
        FeatureFlags options = new FeatureFlags();
        options.UseCache = true;
        options.UseIndex = false;
        options.UseJoin = true;
        options.UseTrace = ignoreErrors;
        columns = this.GetColumns(catalog, schema, table, options);
      }
      catch (Exception ex)
      {
        bool ignorable = ExceptionFactory.IsMetadataError(ex) && ignoreErrors;
        if (!ignorable && !ShouldRethrow((ConfigSource)this, ex))
        {
          throw;
        }
      }
      // Columns that could not be read, or that carry no references, give the shared empty result.
      if (columns == null)
      {
        return DefaultValues2.EmptyReferences;
      }
      ReferenceList references = null;
      ColumnEncodings cache = new ColumnEncodings();
      for (int index = 0; index < columns.Length; index++)
      {
        ColumnDescriptor column = columns[index];
        if (!StringUtil.IsNullOrEmpty(column.GetCatalogName()))
        {
          if (references == null)
          {
            references = new ReferenceList();
          }
          references.AddRange(DataTypeConverter.CreateReference(column, cache));
        }
      }
      if (references == null)
      {
        return DefaultValues2.EmptyReferences;
      }
      else
      {
        return references.ToArray();
      }
    }
    /// <summary>
    /// Any single caching option turns the caching layer on.
    /// </summary>
    private static bool IsCachingEnabled(CacheOptions options)
    {
      return options.AllowNulls || options.IsVerbose || options.IsCompact || options.TraceEnabled || options.IsStrict || options.IsReadOnly || options.IsDebug || options.IsEnabled || options.IsEnabled || options.IsBatch || options.UseCache;
    }
    /// <summary>
    /// Built once and kept for the life of the instance.
    /// </summary>
    private QueryFactory GetQueryFactory()
    {
      if (queryFactory == null)
      {
        queryFactory = new QueryFactory(this, null);
      }
      return queryFactory;
    }
    /// <summary>
    /// Parses the masked connection string; any parsing error falls back to default logging
    /// settings.
    /// </summary>
    public LoggingConfig CreateLoggingConfig()
    {
      LoggingConfig config;
      try
      {
        config = LoggingConfig.Parse(GetConnectionStringLogged(), (LookupTable<String,String>)null, (LoggingConfig)null);
      }
      catch (Exception)
      {
        config = new LoggingConfig();
      }
      return config;
    }
    /// <summary>
    /// Finds "name.extension" and accepts it only when its first item matches: catalog and schema
    /// are compared when both sides have values, and info:name must equal the name ignoring case.
    /// </summary>
    private ConfigEntry FindSchemaFile(String catalog, String schema, String name, String extension)
    {
      if (name == null)
      {
        return null;
      }
      QueryFactory factory = GetQueryFactory();
      ConfigEntry file = factory.FindFile(name + "." + extension);
      if (file == null)
      {
        return null;
      }
      ValueList<IStringList> items = factory.ReadItems(file);
      if (items.GetCount() <= 0)
      {
        return null;
      }
      IStringList first = items.Get(0);
      String fileCatalog = first.Get("other:catalog");
      if (catalog != null && fileCatalog != null && (!StringUtil.EqualsIgnoreCase(catalog, fileCatalog)))
      {
        return null;
      }
      String fileSchema = first.Get("other:schema");
      if (schema != null && fileSchema != null && (!StringUtil.EqualsIgnoreCase(schema, fileSchema)))
      {
        return null;
      }
      String fileName = first.Get("info:name");
      if (!StringUtil.EqualsIgnoreCase(name, fileName))
      {
        return null;
      }
      return file;
    }
    /// <summary>
    /// Copies each column with its position as ordinal and precision 0; every boolean slot is false
    /// except the one other calls fill from IsHidden, and the last reference argument is null.
    /// </summary>
    private static ColumnMapping ToReadOnlyColumns(ColumnMapping columns)
    {
      ValueList<ColumnDescriptor> result = new ValueList<ColumnDescriptor>();
      if (columns != null)
      {
        for (int index = 0; index < columns.GetCount(); index++)
        {
          ColumnDescriptor column = columns.ItemAt(index);
          ColumnDescriptor copy = ColumnDescriptor.CreateWithFlags(column, index, column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), 0, column.GetScale(), column.GetFlags(), column.GetOffset(), false, false, false, true, false, false, false, column.GetBaseTableName(), null);
          result.Add(copy);
        }
      }
      ColumnMapping mapping = new ColumnMapping(result.ToArray());
      return mapping;
    }
    /// <summary>
    /// Lowercases the key; a null value removes any existing entry so stale options are not sent.
    /// </summary>
    private static void SetOption(ColumnEncodings options, String name, String value)
    {
      String key = name.ToLower();
      if (value == null)
      {
        if (options.ContainsKey(key))
        {
          options.Remove(key);
        }
      }
      else
      {
        options.Put(key, value);
      }
    }
    /// <summary>
    /// Interlocked.Increment keeps ids unique even when connections are created on several threads
    /// at once.
    /// </summary>
    internal static String NextConnectionId()
    {
      String id = Convert.ToString(Interlocked.Increment(ref connectionCounter));
      return id;
    }
    /// <summary>
    /// Case-insensitive search that returns -1 for a null array or no match.
    /// </summary>
    private static int IndexOf(String[] values, String value)
    {
      if (values != null)
      {
        for (int index = 0; index < values.Length; index++)
        {
          if (StringUtil.EqualsIgnoreCase(values[index], value))
          {
            return index;
          }
        }
      }
      return -1;
    }
    /// <summary>
    /// True for kinds 2 through 6; kind 0 and kind 1, which is sent to the source as an exact
    /// value, are never applied as filters here.
    /// </summary>
    private static bool IsFilterPattern(LikePattern pattern)
    {
      return pattern.Kind == 4 || pattern.Kind == 2 || pattern.Kind == 3 || pattern.Kind == 5 || pattern.Kind == 6;
    }
    public static bool ShouldRethrow(ConfigSource source, Exception ex)
    {
      return ShouldRethrow(source, DataTypeConverter.GetMetadataExceptionMode(source), ex);
    }
    /// <summary>
    /// The metadata exception mode decides: rethrow only metadata errors, rethrow everything, or
    /// nothing; errors that are swallowed are logged at level 1.
    /// </summary>
    public static bool ShouldRethrow(ConfigSource source, MetadataExceptionMode mode, Exception ex)
    {
      bool rethrow;
      switch (mode)
      {
        case MetadataExceptionMode.ThrowMetadataErrors:
          rethrow = ExceptionFactory.IsMetadataError(ex);
          break;
        case MetadataExceptionMode.ThrowAll:
          rethrow = true;
          break;
        default:
          rethrow = false;
          break;
      }
      if (!rethrow)
      {
        source.Log(1, LogCategory.SqlTransaction, ErrorMessages.Format(ex));
      }
      return rethrow;
    }
    /// <summary>
    /// Runs the default validators, then the provider's validators, over the property bag, and
    /// throws the collected error if any rule failed.
    /// </summary>
    public void ValidateProviderRules()
    {
      ValueList<DataTypeInfo> infos = GetLogFactories();
      if (infos != null && infos.GetCount() != 0)
      {
        ValidationRunner runner = new ValidationRunner(connectionValues, infos, this.GetDefaultValueParser());
        runner.ValidateAll(defaultValidators);
        LookupTable<String,ValidatorBase[]> validators = (LookupTable<String,ValidatorBase[]>)GetPropertyOrDefault(ConnectionFlag.Validators, null);
        runner.ValidateAll(validators);
        CodedException error = runner.ThrowIfErrors();
        if (error != null)
        {
          throw error;
        }
      }
    }
    /// <summary>
    /// Warns when a deprecated string property is set to something other than its recorded default;
    /// the driver tables are indexed by fixed offsets from the property's position.
    /// </summary>
    private void WarnIfDeprecated(String name, Object value)
    {
      if (value is String)
      {
        int index = DriverConfig.IndexOfOperator(name);
        if (index >= 0)
        {
          String defaultValue = DriverConfig.SearchTerms[index + DriverConfig.MinimumThreads];
          if (!StringUtil.EqualsIgnoreCase(defaultValue, (String)value))
          {
            Log(1, LogCategory.InfoConnect, "Warning: The property {0} has been deprecated, and will be removed in future versions of {1}. To make sure this connection keeps working, please unset this property. Explanation: {2}", name, DriverConfig.DatasourceName, DriverConfig.SearchTerms[index + DriverConfig.DataHubSource]);
          }
        }
      }
    }
    /// <summary>
    /// Caches one IDataSource chain per bit-flag key and builds it layer by layer from the
    /// connection's metadata store, innermost first.
    /// </summary>
    internal sealed class MetadataCacheFactory
    {
      public readonly long DirectKey;
      public readonly long DefaultKey;
      private DataConnection connection;
      private LookupTable<long, IDataSource> stores = new LookupTable<long, IDataSource>();
      public MetadataCacheFactory(DataConnection owner)
      {
        connection = owner;
        DirectKey = ComputeDirectKey();
        DefaultKey = ComputeDefaultKey();
      }
      /// <summary>
      /// Double-checked lookup: the table is read without the lock first, and creation happens
      /// under the lock so each key is built only once.
      /// </summary>
      public IDataSource GetStore(long key)
      {
        IDataSource store = stores.Get(key);
        if (store == null)
        {
          lock (stores)
          {
            store = stores.Get(key);
            if (store == null)
            {
              store = CreateStore(key);
              stores.Set(key, store);
            }
          }
        }
        return store;
      }
      /// <summary>
      /// Pumps any layer that implements IPlanState before dropping it, so pending work is handled
      /// before the chain goes away.
      /// </summary>
      public void Clear()
      {
        lock (stores)
        {
          IStreamSource keys = stores.GetKeyEnumerator();
          while (keys.Next())
          {
            long key = (long)keys.Current();
            IDataSource store = stores.Get(key);
            if (store is IPlanState)
            {
              ((IPlanState)store).Pump();
            }
            stores.RemoveKey(key);
          }
        }
      }
      /// <summary>
      /// Layers from the inside out: SchemaReader when the base bit is set, always a
      /// ValidatingSource, a caching layer that connects at once, a resource layer, and a user
      /// views layer outermost.
      /// </summary>
      private IDataSource CreateStore(long key)
      {
        IDataSource store = connection.GetMetadataStoreLazy();
        if ((key & BaseFlag) > 0L)
        {
          store = new SchemaReader(store, connection);
        }
        store = new ValidatingSource(connection, store);
        if ((key & CacheFlag) > 0L)
        {
          store = new CacheContextFactory(connection, store);
          // The caching layer connects immediately; failure is logged under the schema category
          // and wrapped as a Connection error.
          try
          {
            store.EndTransaction();
          }
          catch (Exception ex)
          {
            connection.Log(1, LogCategory.MetaSchema, StringUtil.GetErrorMessage(ex));
            throw ExceptionFactory.Wrap(ex, ErrorCode.Connection);
          }
        }
        if ((key & ResourceFlag) > 0L)
        {
          store = new ResourceSource(connection, store, CreateResourceLocator());
        }
        if ((key & UserViewsFlag) > 0L)
        {
          store = new UserViewsSource(connection, store);
          if (connection.GetValue("UserDefinedViewsStore") != null)
          {
            Object viewsStore = connection.GetValue("UserDefinedViewsStore");
            ((UserViewsSource)store).AddProvider(new StoredViewsProvider(connection, viewsStore));
          }
          ((UserViewsSource)store).AddProvider(FileViewsProvider.Create(connection, connection.GetUserDefinedViewsFile()));
        }
        return store;
      }
      /// <summary>
      /// Built from the base bit plus the resource bit when a locator type is configured and the
      /// user views bit when a views file exists.
      /// </summary>
      private long ComputeDirectKey()
      {
        long key = BaseFlag;
        System.Type locatorType = (System.Type)connection.ReadRawProperty(ConnectionFlag.ResourceLocatorType);
        if (locatorType != null)
        {
          key |= ResourceFlag;
        }
        if (!StringUtil.IsNullOrEmpty(connection.GetUserDefinedViewsFile()))
        {
          key |= UserViewsFlag;
        }
        return key;
      }
      /// <summary>
      /// Adds the caching bit when caching is allowed and any caching option is on; with caching
      /// and a views file but no locator, the key is 2|4|16 = 22.
      /// </summary>
      private long ComputeDefaultKey()
      {
        long key = BaseFlag;
        if (!connection.connectionProperties.IsMetadataOnly() || connection.GetBoolSetting("ForceMetadataCache", false))
        {
          CacheOptions options = CacheContextFactory.GetOptions(connection);
          if (DataConnection.IsCachingEnabled(options))
          {
            key |= CacheFlag;
          }
        }
        System.Type locatorType = (System.Type)connection.ReadRawProperty(ConnectionFlag.ResourceLocatorType);
        if (locatorType != null)
        {
          key |= ResourceFlag;
        }
        if (!StringUtil.IsNullOrEmpty(connection.GetUserDefinedViewsFile()))
        {
          key |= UserViewsFlag;
        }
        return key;
      }
      /// <summary>
      /// Creates the configured locator and binds it to the connection; with no configured type,
      /// null is returned.
      /// </summary>
      private IResourceLocator CreateResourceLocator()
      {
        System.Type locatorType = (System.Type)connection.ReadRawProperty(ConnectionFlag.ResourceLocatorType);
        IResourceLocator locator = locatorType == null ? null : (IResourceLocator)System.Activator.CreateInstance(locatorType);
        if (locatorType != null)
        {
          locator.SetConnection(connection);
        }
        return locator;
      }
      /// <summary>
      /// Distinct single-bit flags combined with OR into store keys; UserViewsFlag is public
      /// because GetCachedStore toggles it.
      /// </summary>
      private static long BaseFlag = 2;
      private static long CacheFlag = 4;
      private static long ResourceFlag = 8;
      public static long UserViewsFlag = 16;
    }
  }
}
