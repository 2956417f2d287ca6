namespace SalesforceConnector {
  /// <summary>
  /// Sealed subclass of OptionNameTranslator whose only member here fills the inherited settings
  /// with fixed starting values.
  /// </summary>
  internal sealed class ConnectionDefaults : OptionNameTranslator {
    /// <summary>
    /// Assigns each listed setting unconditionally in one pass, with no reads or branches. A call
    /// made after settings were changed therefore resets them to the values below, and the order of
    /// the assignments has no effect on the result.
    /// </summary>
    public override void ApplyDefaults() {
      AutoCache = false;
      APIVersion = "62.0";
      AllowShortFormName = false;
      AuthScheme = "OAuth";
      AutoGenerateSchemaFiles = false;
      AzureTenant = "";
      BatchPollingLimit = "Serial";
      BrowsableSchemas = "v1";
      // BulkLoadBatchSize, BulkLoadThreadCount, PageSize, MaxThreads and Verbosity hold numbers as
      // strings, while neighbours such as BulkLoadTimeout and ProxyPort are integers, so any
      // change here must keep each value's existing type.
      BulkLoadBatchSize = "500";
      BulkLoadThreadCount = "25";
      BulkLoadTimeout = 100;
      CallbackUrl = "";
      ClientId = "";
      // The %APPDATA% token stays literal in this string, and nothing in this method expands it.
      // The credentials file and schema location below repeat this folder as separate literals, so
      // changing it here does not move them.
      CredentialsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider";
      CredoveryMode = false;
      CustomDataPath = "";
      Timeout = 600;
      CrossObjectUrl = "http://localhost:33333";
      DineroEnvironment = false;
      DineroCredentialsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\CredentialsFile.txt";
      Domain = "";
      Dynamics365Environment = false;
      FirstClassQueries = false;
      Format = "None";
      FriendlyName = "";
      FullColumnNames = 0;
      GenerateTablesForCustomObjects = "";
      GlobalSearchScope = "NONE";
      HelpingTableLocation = "";
      IncludeCustomObjectsInReport = false;
      IncludeDeveloperUrls = "NONE";
      IncludeMetadataDescription = false;
      InferSchema = "GETANDREFRESH";
      DefaultColumnSize = 255;
      Location = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\Schema";
      LogModules = "";
      LogicalName = "";
      LogonUser = "";
      MatchColumnName = false;
      Offline = false;
      PageSize = "-1";
      PassFilterExpression = true;
      MaxUrlLength = 16000;
      MaxRows = -1;
      MaxLogFileSize = "100MB";
      MaxLogFileCount = -1;
      OAuthAccessToken = "";
      OAuthAccessTokenSecret = "";
      OAuthClientId = "";
      OAuthClientSecret = "";
      OAuthExpiresIn = "";
      OAuthIssuedAt = "";
      OAuthGrantType = "CODE";
      Resource = "";
      CertificateStore = "";
      CertificateSubject = "*";
      CertificateStoreType = "PFXFILE";
      OAuthJWTIssuer = "";
      OAuthJWTSubject = "";
      OAuthRefreshToken = "";
      OAuthServerUrl = "";
      // The %DSN% token is likewise stored unexpanded.
      OAuthSettingsLocation = "registry://%DSN%";
      OAuthVerifier = "";
      Password = "";
      PartnerBatchCompression = false;
      PseudoColumns = "";
      ProxyExceptions = "";
      ProxyPassword = "";
      ProxyAuthScheme = "BASIC";
      ProxyAutoDetect = true;
      ProxyServer = "";
      ProxyUser = "";
      ProxyPort = 80;
      ProxyDomain = "";
      ProxySSLType = "AUTO";
      SessionId = "";
      SecurityToken = "";
      QueryPassThroughOnImplicit = false;
      QueryPassThroughOnInsert = false;
      QueryPassThroughOnUpdate = false;
      SearchSyncFieldsOnObjects = false;
      ShowDeletedRecords = false;
      ServerSideAggregation = false;
      SObjectFilter = "";
      SSLServerCert = "";
      SupportEnhancedSQL = true;
      MaxThreads = "10";
      UseDisplayNames = false;
      Tables = "";
      UndeleteOnChildUpdate = false;
      UserDefinedViews = "";
      Views = "";
      SSLClientCert = "";
      SSLClientCertPassword = "";
      SSLClientCertSubject = "";
      TimeToLive = 60;
      UseConnectionPooling = false;
      UseLegacyUpsertBehavior = false;
      bulkDelete = false;
      bulkUpdate = false;
      Other = "";
      Logfile = "";
      ColumnListAggregateStar = false;
      Cursor = false;
      Verbosity = "1";
      SaveCredentials = "";
      // Any setting not assigned in this method keeps whatever value it held before the call.
      IncludeIsDeletedInQueryAll = false;
    }
  }
}
