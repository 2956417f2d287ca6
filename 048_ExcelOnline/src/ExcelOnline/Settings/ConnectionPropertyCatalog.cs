/*
 * Describes every connection property of the Excel Online provider as one flat array of strings,
 * in fixed-width records. The catalog class keeps no fields and its one method builds the whole
 * table each time it is called. A caller must read the result in steps of 19 entries, using a
 * record's position in that step to find each field. For example, the second record starts at
 * index 19, so its default value "AzureAD" sits at index 22 and its allowed values at index 23.
 * Records with "true" at offset 8 all come first, and those with "false" follow them.
 */
namespace ExcelOnline.Settings {
  /// <summary>
  /// Holds no state of its own, so every call to BuildPropertyRecords gives the same contents. Any
  /// change to the catalog means editing the literal table below. Keep each record at exactly 19
  /// entries: one missing or extra entry shifts the offsets of every record after it, and the total
  /// length then stops being a multiple of 19.
  /// </summary>
  internal sealed class ConnectionPropertyCatalog : ConnectionSettingsBase {
    // Each property takes 19 consecutive entries: name, display name, type, default value,
    // allowed values, description, flag, category, visible, sensitivity, ordinal,
    // category ordinal, condition, flag, editor hints, lookup name, requirement and two spare entries.
    public string[] BuildPropertyRecords() {
      // Builds a new array on each call, so a caller that changes entries does not affect later
      // calls. Several fields have their own formats. Allowed values at offset 4 are
      // comma-separated, and an empty string there leaves the value open. A condition at offset 12
      // has the form Name=v1,v2, as in "AuthScheme=AzureServicePrincipal". Editor hints at offset
      // 14 can hold several space-separated words, as in "CATORDINAL=1 FILESELECTOR". Records in
      // the same category repeat the same category ordinal, for example 10 for OAuth and 40 for
      // Caching. Most uncategorized visible records use "99". Offset 15 repeats the property name
      // in every record.
      return new string[] {
        "AllowFormula", "Allow Formula", "bool", "true", "",
        "Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.",
        "false", "", "true", "", "", "99", "", "", "", "AllowFormula", "", "", "",

        "AuthScheme", "Auth Scheme", "string", "AzureAD", "AzureAD,AzureMSI,AzureServicePrincipal",
        "The type of authentication to use when connecting to Microsoft Excel Online.",
        "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",

        "AutoCache", "Auto Cache", "bool", "false", "",
        "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .",
        "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",

        "AzureEnvironment", "Azure Environment", "string", "GLOBAL", "GLOBAL,CHINA,USGOVT,USGOVTDOD",
        "The Azure Environment to use when establishing a connection.",
        "false", "Azure Authentication", "true", "", "30", "4", "", "", "", "AzureEnvironment", "", "", "",

        "AzureTenant", "Azure Tenant", "string", "", "",
        "The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.",
        "true", "Azure Authentication", "true", "", "20", "4", "AuthScheme=AzureServicePrincipal", "", "", "AzureTenant", "RequiredBasic", "", "",

        "BatchSize", "Batch Size", "int", "0", "",
        "The maximum size of each batch operation to submit.",
        "false", "", "true", "", "", "99", "", "", "", "BatchSize", "", "", "",

        "BrowsableSchemas", "Browsable Schemas", "string", "", "",
        "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.",
        "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",

        "CacheConnection", "Cache Connection", "string", "", "",
        "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.",
        "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",

        "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider", "",
        "Specifies the path to the cache when caching to a file.",
        "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",

        "CacheMetadata", "Cache Metadata", "bool", "false", "",
        "This property determines whether or not to cache the table metadata to a file store.",
        "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",

        "CacheProvider", "Cache Provider", "string", "", "",
        "The name of the provider to be used to cache data.",
        "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "",

        "CacheTolerance", "Cache Tolerance", "int", "600", "",
        "The tolerance for stale data in the cache specified in seconds when using AutoCache .",
        "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",

        "CallbackURL", "Callback URL", "string", "", "",
        "The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.",
        "false", "OAuth", "true", "", "15", "10", "AuthScheme=OAuth,OAuth2,AzureAD", "", "CATORDINAL=1", "CallbackURL", "", "", "",

        "ConnectionLifeTime", "Connection Life Time", "int", "0", "",
        "The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.",
        "false", "", "true", "", "", "99", "", "", "", "ConnectionLifeTime", "", "", "",

        "DefineTables", "Define Tables", "string", "", "",
        "Assign table names to ranges.",
        "false", "Connection", "true", "", "3", "2", "", "", "", "DefineTables", "", "", "",

        "Drive", "Drive", "string", "", "",
        "The Id of the drive.",
        "false", "Connection", "true", "", "6", "2", "", "", "", "Drive", "UnrequiredBasic", "", "",

        "FirewallPassword", "Firewall Password", "string", "", "",
        "A password used to authenticate to a proxy-based firewall.",
        "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",

        "FirewallPort", "Firewall Port", "int", "0", "",
        "The TCP port for a proxy-based firewall.",
        "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",

        "FirewallServer", "Firewall Server", "string", "", "",
        "The name or IP address of a proxy-based firewall.",
        "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",

        "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5",
        "The protocol used by a proxy-based firewall.",
        "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",

        "FirewallUser", "Firewall User", "string", "", "",
        "The user name to use to authenticate with a proxy-based firewall.",
        "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",

        "Header", "Header", "bool", "true", "",
        "Indicates whether or not the provider should detect column names from the first row.",
        "false", "", "true", "", "", "99", "", "", "", "Header", "", "", "",

        "IncludeSharePointSites", "Include Share Point Sites", "bool", "false", "",
        "Whether to retrieve drives for all SharePoint sites when querying Drives view. If 'true' the provider will retrieve all Site IDs recursively and for each of them issue a separate call to get their drives. Therefore, be aware that setting this property to 'true' may decrease performance for the Drives view. Note that the SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.",
        "false", "Connection", "true", "", "7", "2", "", "", "", "IncludeSharePointSites", "UnrequiredBasic", "", "",

        "InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,GETANDREFRESH,REFRESH",
        "Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.",
        "false", "OAuth", "true", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "CATORDINAL=1", "InitiateOAuth", "", "", "",

        "Location", "Location", "string", "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\Schema", "",
        "A path to the directory that contains the schema files defining tables, views, and stored procedures.",
        "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",

        "Logfile", "Logfile", "string", "", "",
        "A filepath which designates the name and location of the log file.",
        "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",

        "LogModules", "Log Modules", "string", "", "",
        "Core modules to be included in the log file.",
        "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",

        "MaxLogFileCount", "Max Log File Count", "int", "-1", "",
        "A string specifying the maximum file count of log files.",
        "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",

        "MaxLogFileSize", "Max Log File Size", "string", "100MB", "",
        "A string specifying the maximum size in bytes for a log file (for example, 10 MB).",
        "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",

        "MaxRows", "Max Rows", "int", "-1", "",
        "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.",
        "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",

        "OAuthAccessToken", "OAuth Access Token", "string", "", "",
        "The access token for connecting using OAuth.",
        "true", "OAuth", "true", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ CATORDINAL=1", "OAuthAccessToken", "", "", "false",

        "OAuthClientId", "OAuth Client Id", "string", "", "",
        "The client Id assigned when you register your application with an OAuth authorization server.",
        "false", "OAuth", "true", "", "3", "10", "AuthScheme=AzureServicePrincipal", "", "OAUTHFIELD CATORDINAL=1", "OAuthClientId", "RequiredBasic", "", "",

        "OAuthClientSecret", "OAuth Client Secret", "string", "", "",
        "The client secret assigned when you register your application with an OAuth authorization server.",
        "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=AzureServicePrincipal", "", "OAUTHFIELD CATORDINAL=1", "OAuthClientSecret", "RequiredBasic", "", "",

        "OAuthExpiresIn", "OAuth Expires In", "string", "", "",
        "The lifetime in seconds of the OAuth AccessToken.",
        "false", "OAuth", "true", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "true", "CATORDINAL=1", "OAuthExpiresIn", "", "", "false",

        "OAuthGrantType", "OAuth Grant Type", "string", "CODE", "CODE,CLIENT,PASSWORD",
        "The grant type for the OAuth flow.",
        "false", "OAuth", "true", "", "20", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "CATORDINAL=1", "OAuthGrantType", "", "", "",

        "OAuthJWTCert", "OAuth JWT Cert", "string", "", "",
        "The JWT Certificate store.",
        "false", "JWT OAuth", "true", "SENSITIVE", "1", "11", "AuthScheme=OAuthJWT,AzureServicePrincipal", "", "MULTILINE", "OAuthJWTCert", "UnrequiredBasic", "", "",

        "OAuthJWTCertPassword", "OAuth JWT Cert Password", "string", "", "",
        "The password for the OAuth JWT certificate.",
        "false", "JWT OAuth", "true", "PASSWORD", "3", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTCertPassword", "UnrequiredBasic", "", "",

        "OAuthJWTCertSubject", "OAuth JWT Cert Subject", "string", "*", "",
        "The subject of the OAuth JWT certificate.",
        "false", "JWT OAuth", "true", "", "4", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTCertSubject", "UnrequiredBasic", "", "",

        "OAuthJWTCertType", "OAuth JWT Cert Type", "string", "USER", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB",
        "The type of key store containing the JWT Certificate.",
        "false", "JWT OAuth", "true", "", "2", "11", "AuthScheme=OAuthJWT,AzureServicePrincipal", "", "", "OAuthJWTCertType", "UnrequiredBasic", "", "",

        "OAuthJWTIssuer", "OAuth JWT Issuer", "string", "", "",
        "The issuer of the Java Web Token.",
        "false", "JWT OAuth", "true", "", "5", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTIssuer", "RequiredBasic", "", "",

        "OAuthJWTSubject", "OAuth JWT Subject", "string", "", "",
        "The user subject for which the application is requesting delegated access.",
        "false", "JWT OAuth", "true", "", "6", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTSubject", "UnrequiredBasic", "", "",

        "OAuthRefreshToken", "OAuth Refresh Token", "string", "", "",
        "The OAuth refresh token for the corresponding OAuth access token.",
        "false", "OAuth", "true", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "true", "CATORDINAL=1", "OAuthRefreshToken", "", "", "false",

        "OAuthSettingsLocation", "OAuth Settings Location", "string", "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\OAuthSettings.txt", "",
        "The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.",
        "false", "OAuth", "true", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "CATORDINAL=1 FILESELECTOR", "OAuthSettingsLocation", "", "", "",

        "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "",
        "The Unix epoch timestamp in milliseconds when the current Access Token was created.",
        "false", "OAuth", "true", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "true", "CATORDINAL=1", "OAuthTokenTimestamp", "", "", "",

        "OAuthVerifier", "OAuth Verifier", "string", "", "",
        "The verifier code returned from the OAuth authorization URL.",
        "false", "OAuth", "true", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "CATORDINAL=1", "OAuthVerifier", "", "", "false",

        "Offline", "Offline", "bool", "false", "",
        "Use offline mode to get the data from the cache instead of the live source.",
        "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",

        "Other", "Other", "string", "", "",
        "These hidden properties are used only in specific use cases.",
        "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",

        "Pagesize", "Pagesize", "int", "-1", "",
        "The maximum number of results to return per page from Microsoft Excel Online when UsePagination is True.",
        "false", "", "true", "", "", "99", "", "", "", "Pagesize", "", "", "",

        "PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "",
        "The allowed idle time for a connection before it is closed.",
        "false", "", "true", "", "", "99", "", "", "", "PoolIdleTimeout", "", "", "",

        "PoolMaxSize", "Pool Max Size", "int", "100", "",
        "The maximum connections in the pool.",
        "false", "", "true", "", "", "99", "", "", "", "PoolMaxSize", "", "", "",

        "PoolMinSize", "Pool Min Size", "int", "1", "",
        "The minimum number of connections in the pool.",
        "false", "", "true", "", "", "99", "", "", "", "PoolMinSize", "", "", "",

        "PoolWaitTime", "Pool Wait Time", "int", "60", "",
        "The max seconds to wait for an available connection.",
        "false", "", "true", "", "", "99", "", "", "", "PoolWaitTime", "", "", "",

        "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY",
        "The authentication type to use to authenticate to the ProxyServer proxy.",
        "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",

        "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "",
        "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.",
        "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",

        "ProxyExceptions", "Proxy Exceptions", "string", "", "",
        "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .",
        "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",

        "ProxyPassword", "Proxy Password", "string", "", "",
        "A password to be used to authenticate to the ProxyServer proxy.",
        "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",

        "ProxyPort", "Proxy Port", "int", "80", "",
        "The TCP port the ProxyServer proxy is running on.",
        "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "",

        "ProxyServer", "Proxy Server", "string", "", "",
        "The hostname or IP address of a proxy to route HTTP traffic through.",
        "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "",

        "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL",
        "The SSL type to use when connecting to the ProxyServer proxy.",
        "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",

        "ProxyUser", "Proxy User", "string", "", "",
        "A user name to be used to authenticate to the ProxyServer proxy.",
        "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "",

        "PseudoColumns", "Pseudo Columns", "string", "", "",
        "This property indicates whether or not to include pseudo columns as columns to the table.",
        "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",

        "Readonly", "Readonly", "bool", "false", "",
        "You can use this property to enforce read-only access to Microsoft Excel Online from the provider.",
        "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",

        "RowScanDepth", "Row Scan Depth", "int", "50", "",
        "The maximum number of rows to scan to look for the columns available in a table.",
        "false", "", "true", "", "", "", "", "", "", "RowScanDepth", "", "", "",

        "RTK", "RTK", "string", "", "",
        "The runtime key used for licensing.",
        "false", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",

        "SharepointURL", "Sharepoint URL", "string", "", "",
        "The base URL of your Sharepoint Server.",
        "false", "", "true", "", "", "99", "", "", "", "SharepointURL", "", "", "",

        "ShowSharedDocuments", "Show Shared Documents", "bool", "false", "",
        "Whether or not to show shared documents.",
        "false", "", "true", "", "", "99", "", "", "", "ShowSharedDocuments", "UnrequiredBasic", "", "",

        "SSLServerCert", "SSL Server Cert", "string", "", "",
        "The certificate to be accepted from the server when connecting using TLS/SSL.",
        "false", "SSL", "true", "", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",

        "Tables", "Tables", "string", "", "",
        "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.",
        "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",

        "Timeout", "Timeout", "int", "60", "",
        "The value in seconds until the timeout error is thrown, canceling the operation.",
        "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",

        "TypeDetectionScheme", "Type Detection Scheme", "string", "RowScan", "None,RowScan,ColumnFormat",
        "Determines how to determine the data types of columns.",
        "false", "", "true", "", "", "99", "ValueRenderOption=UnformattedValue,Formula", "", "", "TypeDetectionScheme", "", "", "",

        "UseConnectionPooling", "Use Connection Pooling", "bool", "False", "",
        "This property enables connection pooling.",
        "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "UseConnectionPooling", "", "", "",

        "UsePagination", "Use Pagination", "bool", "false", "",
        "Whether or  not the EvdeFen ADO.NET Provider for Microsoft Excel Online should use client side paging.",
        "false", "", "true", "", "", "99", "", "", "", "UsePagination", "", "", "",

        "UserDefinedViews", "User Defined Views", "string", "", "",
        "A filepath pointing to the JSON configuration file containing your custom views.",
        "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",

        "UseSandbox", "Use Sandbox", "bool", "false", "",
        "A boolean indicating if you are using a sandbox account. The provider makes requests to the production environment by default.",
        "false", "Authentication", "true", "", "8", "1", "", "", "", "UseSandbox", "", "", "",

        "UseSimpleNames", "Use Simple Names", "bool", "False", "",
        "Boolean determining if simple names should be used for tables and columns.",
        "false", "", "true", "", "", "", "", "", "", "UseSimpleNames", "", "", "",

        "ValueInputOption", "Value Input Option", "string", "UserEntered", "UserEntered,Raw",
        "Determines how the provider parses values the user submits to Microsoft Excel Online.",
        "false", "", "true", "", "", "99", "", "", "", "ValueInputOption", "", "", "",

        "ValueRenderOption", "Value Render Option", "string", "FormattedValue", "FormattedValue,UnformattedValue,Formula",
        "Determines how the provider renders values in the output.",
        "false", "", "true", "", "", "99", "", "", "", "ValueRenderOption", "", "", "",

        "Verbosity", "Verbosity", "string", "1", "",
        "The verbosity level that determines the amount of detail included in the log file.",
        "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",

        "Views", "Views", "string", "", "",
        "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.",
        "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",

        "Workbook", "Workbook", "string", "", "",
        "The name or Id of the workbook.",
        "false", "Connection", "true", "", "4", "2", "", "", "", "Workbook", "UnrequiredBasic", "", "",

        "AllowLoadLocalInfile", "Allow Load Local Infile", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "AllowLoadLocalInfile", "", "", "",

        "AllowLocalInfile", "Allow Local Infile", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "AllowLocalInfile", "", "", "",

        "AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",

        "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",

        "AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",

        "BooleanAsBit", "Boolean As Bit", "bool", "True", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "BooleanAsBit", "", "", "",

        "BooleanColumnSize", "Boolean Column Size", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "BooleanColumnSize", "", "", "",

        "CacheCommandTimeout", "Cache Command Timeout", "string", "300", "",
        "",
        "false", "Caching", "false", "", "50", "40", "", "", "", "CacheCommandTimeout", "", "", "",

        "CacheDbHasPoolingEnabled", "Cache Db Has Pooling Enabled", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "CacheDbHasPoolingEnabled", "", "", "",

        "CacheOptions", "Cache Options", "string", "", "",
        "",
        "false", "Caching", "false", "", "53", "40", "", "", "", "CacheOptions", "", "", "",

        "CacheSchema", "Cache Schema", "string", "", "",
        "",
        "false", "Caching", "false", "", "25", "40", "", "", "", "CacheSchema", "", "", "",

        "CacheStatusConnection", "Cache Status Connection", "string", "", "",
        "",
        "false", "Caching", "false", "", "54", "40", "", "", "", "CacheStatusConnection", "", "", "",

        "CacheStatusProvider", "Cache Status Provider", "string", "", "",
        "",
        "false", "Caching", "false", "", "55", "40", "", "", "", "CacheStatusProvider", "", "", "",

        "CacheTransactionSize", "Cache Transaction Size", "string", "", "",
        "",
        "false", "Caching", "false", "", "56", "40", "", "", "", "CacheTransactionSize", "", "", "",

        "Charset", "Charset", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Charset", "", "", "",

        "CheckPromptMode", "Check Prompt Mode", "bool", "True", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "CheckPromptMode", "", "", "",

        "Class", "Class", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Class", "", "", "",

        "ClientCulture", "Client Culture", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ClientCulture", "", "", "",

        "ConnectTimeout", "Connect Timeout", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",

        "ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",

        "ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",

        "Culture", "Culture", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "",

        "CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",

        "CustomizedLog", "Customized Log", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",

        "Database", "Database", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",

        "DateStringFormat", "Date String Format", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",

        "DateTimeStringFormat", "Date Time String Format", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",

        "DbTable", "Db Table", "string", "", "",
        "",
        "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",

        "DefaultColumnSize", "Default Column Size", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DefaultColumnSize", "", "", "",

        "DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DefaultDecimalPrecision", "", "", "",

        "DefaultDecimalScale", "Default Decimal Scale", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DefaultDecimalScale", "", "", "",

        "DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DefaultLongVarcharColumnSize", "", "", "",

        "DefaultTimestampScale", "Default Timestamp Scale", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DefaultTimestampScale", "", "", "",

        "DisableTelemetry", "Disable Telemetry", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DisableTelemetry", "", "", "",

        "Driver", "Driver", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Driver", "", "", "",

        "DriverConfigOnly", "Driver Config Only", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "DriverConfigOnly", "", "", "",

        "EmptyDateValue", "Empty Date Value", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EmptyDateValue", "", "", "",

        "EnabledScriptTypes", "Enabled Script Types", "string", "", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "EnabledScriptTypes", "", "", "",

        "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",

        "EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",

        "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EnablePowerBICriteriaModifier", "", "", "",

        "EncAlgo", "Enc Algo", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EncAlgo", "", "", "",

        "EncIV", "Enc IV", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EncIV", "", "", "",

        "EncKey", "Enc Key", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EncKey", "", "", "",

        "EncKeyLen", "Enc Key Len", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "EncKeyLen", "", "", "",

        "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "string", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ExcludeEmbeddedSchemas", "", "", "",

        "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "string", "True", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ExecuteStoredProcForSchema", "", "", "",

        "FetchSize", "Fetch Size", "int", "", "",
        "",
        "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",

        "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",

        "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",

        "HideProperties", "Hide Properties", "string", "", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",

        "IdentifierQuoteString", "Identifier Quote String", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",

        "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",

        "IgnoreTypes", "Ignore Types", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",

        "IgnoreWorksheetsErrors", "Ignore Worksheets Errors", "bool", "True", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "IgnoreWorksheetsErrors", "", "", "",

        "IncludeSynonyms", "Include Synonyms", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",

        "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",

        "Jar", "Jar", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",

        "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",

        "JdbcURL", "Jdbc URL", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",

        "LogPrefix", "Log Prefix", "string", "", "",
        "",
        "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",

        "MaxKeyColumnSize", "Max Key Column Size", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",

        "MaxPrecision", "Max Precision", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",

        "MaxThreads", "Max Threads", "string", "5", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",

        "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",

        "MinimumDateTime", "Minimum Date Time", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",

        "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "",
        "",
        "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",

        "OdaDriverClass", "Oda Driver Class", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",

        "OdaJndiName", "Oda Jndi Name", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",

        "OdaPassword", "Oda Password", "string", "", "",
        "",
        "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",

        "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",

        "OdaURL", "Oda URL", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",

        "OdaUser", "Oda User", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",

        "OEMKey", "OEM Key", "string", "", "",
        "",
        "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",

        "Password", "Password", "string", "", "",
        "",
        "false", "", "false", "PASSWORD", "", "", "", "", "", "Password", "", "", "",

        "PLI", "PLI", "string", "", "",
        "",
        "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",

        "PreferredDateFormats", "Preferred Date Formats", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",

        "PreloadDataLocation", "Preload Data Location", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",

        "Prompt", "Prompt", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",

        "ProviderPermissions", "Provider Permissions", "string", "All", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",

        "PWD", "PWD", "string", "", "",
        "",
        "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",

        "Query", "Query", "string", "", "",
        "",
        "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",

        "QueryCache", "Query Cache", "string", "", "",
        "",
        "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",

        "RemarksReporting", "Remarks Reporting", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",

        "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",

        "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",

        "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "",
        "",
        "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",

        "ReplicateInterval", "Replicate Interval", "string", "", "",
        "",
        "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",

        "ReplicateStartDate", "Replicate Start Date", "string", "", "",
        "",
        "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",

        "ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",

        "ReturnCatalog", "Return Catalog", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",

        "ReturnSchema", "Return Schema", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",

        "ReturnViewsAsTables", "Return Views As Tables", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",

        "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",

        "Scope", "Scope", "string", "", "",
        "",
        "false", "OAuth", "false", "", "16", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "", "Scope", "", "", "",

        "SelectMethod", "Select Method", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",

        "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",

        "SharepointAccessToken", "Sharepoint Access Token", "string", "", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "SharepointAccessToken", "", "", "",

        "ShowExternalSharedDocuments", "Show External Shared Documents", "bool", "false", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "ShowExternalSharedDocuments", "", "", "",

        "SQLDBMSName", "SQLDBMS Name", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",

        "SSLCert", "SSL Cert", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",

        "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",

        "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",

        "SupportNativeDataType", "Support Native Data Type", "bool", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",

        "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",

        "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",

        "TestPooledConnection", "Test Pooled Connection", "bool", "false", "",
        "",
        "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",

        "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",

        "TimeStringFormat", "Time String Format", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",

        "TransactionAsBatch", "Transaction As Batch", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",

        "UID", "UID", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",

        "URL", "URL", "string", "", "",
        "",
        "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",

        "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",

        "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",

        "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",

        "User", "User", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "User", "", "", "",

        "UserAgent", "User Agent", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",

        "Username", "Username", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",

        "UserViewsSchemaName", "User Views Schema Name", "string", "", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",

        "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "string", "False", "",
        "",
        "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",

        "WorkbookId", "Workbook Id", "string", "", "",
        "",
        "false", "Connection", "false", "", "5", "2", "", "", "", "WorkbookId", "", "", ""
      };
    }
  }
}
