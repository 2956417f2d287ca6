/*
 * Restores connection options to fixed defaults: one method overwrites each listed settings
 * property with a literal value. The class is sealed, so no subclass can replace this reset. It is
 * partial, so other declarations of it may add members.
 */
namespace BigQueryConnector {
  internal sealed partial class ConnectionOptionSetter : ProviderSettings {

    /// <summary>
    /// Every assignment is unconditional and nothing is read first, so the result does not depend
    /// on the earlier state, and calling it twice leaves the same values as calling it once.
    /// Because it is an override, callers holding a ProviderSettings reference to this object run
    /// this version.
    /// </summary>
    public override void ResetSettings() {
      AllowBulkInsert = false;
      // Values go in exactly as written, with no parsing or validation, so each string property
      // holds this text until something else assigns it.
      AuthScheme = "TABLE,EXTERNAL,VIEW,MATERIALIZED_VIEW";
      EnableLogging = false;
      UseCache = false;
      ProjectId = "";
      DatasetName = "1000";
      TableName = "";
      SchemaName = "OAuth";
      IncludeTables = false;
      ServiceAccountEmail = "";
      PrivateKeyPath = "";
      OAuthClientId = "";
      OAuthClientSecret = "";
      OAuthAccessToken = "";
      OAuthRefreshToken = "";
      // Placeholders such as %APPDATA% are stored as literal characters; this method does not
      // expand them.
      ProxyHost = "%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider";
      UseProxy = false;
      ProxyUser = "";
      // Int and bool properties get typed literals. Many count- or time-like properties, such as
      // Timeout, RetryCount and PageSize, are strings and are set to empty text here.
      ProxyPort = 600;
      ProxyPassword = "";
      Timeout = "";
      RetryCount = "";
      PageSize = "";
      MaxRows = "";
      TrackChanges = true;
      ShowDataTypes = false;
      LocationRegion = "";
      QueryPriority = "";
      ConnectionPoolSize = 0;
      PoolTimeout = "";
      DefaultDataset = "NONE";
      ApiEndpoint = "";
      UseLegacySql = true;
      TempTablePrefix = "";
      StorageBucket = "";
      CharsetName = "Never";
      EnableCompression = false;
      AllowLargeResults = false;
      ResultCacheTable = "GETANDREFRESH";
      ReadTimeout = "Streaming";
      MaxRetries = 255;
      BillingProject = "%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider\\Schema";
      QuotaProject = "";
      KeyFilePassword = "";
      UseServiceAccount = false;
      UseSslConnection = false;
      SslCertificatePath = "-1";
      VerifyServerCertificate = true;
      ServerHostname = "";
      ServerPort = "";
      LoginTimeout = 16000;
      // Negative literals such as -1 are stored unchanged, with no range check.
      CommandTimeout = -1;
      LogFilePath = "100MB";
      LogLevel = -1;
      LogFileSize = "";
      UserAgentText = "";
      RegionFilter = "";
      SchemaFilter = "";
      CatalogFilter = "";
      TableFilter = "";
      ColumnFilter = "*";
      ViewHandling = "GOOGLEJSON";
      ProcedureHandling = "";
      DefaultCollation = "";
      LocaleName = "";
      // The %DSN% token stays unresolved in the stored string.
      TimeZoneName = "registry://%DSN%";
      DateFormat = "";
      TimeFormat = "";
      UseBulkApi = false;
      BatchSize = "";
      FetchDirection = "100000";
      ResultSetType = "1";
      ExecutionMode = "";
      JobPriority = "";
      JobLabel = "";
      JobPrefix = "BASIC";
      ProxyAutoDetect = true;
      ExportFormat = "";
      ExportPath = "";
      ExportChunkSize = 80;
      ImportFormat = "";
      ImportPath = "AUTO";
      ImportDelimiter = "";
      ImportHeaderRow = "";
      SkipInvalidRows = false;
      AllowSchemaChanges = false;
      AllowPartitioning = true;
      PartitionColumn = "";
      ClusterColumns = "";
      CacheDirectory = "";
      UseQueryCache = false;
      MetadataSource = "";
      ExtraOptions = "10000";
      FetchTimeout = "100000";
      UploadTimeout = "300";
      AllowRetryOnTimeout = false;
      KeepAliveInterval = "";
      IdleTimeout = "";
      ReconnectDelay = "_EvdeFenTempTableDataset";
      StatusMessageText = "300";
      LogSqlStatements = false;
      LogParameterValues = false;
      LogTimings = false;
      LogWarnings = true;
      WarningText = "";
      StrictTypeChecking = true;
      CustomTypeMap = "1";
      CustomFunctionList = "";
      UseAnsiQuotes = true;
      QuoteCharacter = "";
      EscapeCharacter = "";
      // A property not assigned in this method keeps whatever value it had before the call.
      ApplicationName = "";
    }
  }
}
