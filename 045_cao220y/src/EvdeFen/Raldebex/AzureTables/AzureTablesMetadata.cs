using System;

using cao220y;

namespace EvdeFen.Raldebex.AzureTables {
  /// <summary>
  /// Holds the connection setting catalogue for this provider as literal data and derives from tsG.
  /// The only member shown is GetDataSourceProperties, which keeps no state, so every call returns
  /// the same content. Each call builds a new array, so a caller can sort or overwrite the result
  /// without changing what later calls get.
  /// </summary>
  internal sealed class AzureTablesMetadata : tsG {
    /// <summary>
    /// Returns a list of data source properties and information about each property.
    /// </summary>
    public string[] GetDataSourceProperties() {
      return new string[]{
        // AccessKey
        "AccessKey", //ShortName
        "Access Key", //Name
        "string", //Type
        "", //Default
        "", //Values
        "The key for the storage account.", //Description
        "true", //Required
        "Authentication", //Category
        "true", //IsSessionProperty
        "SENSITIVE", //Hierarchy
        "4", //Position
        "1", //Values Explicit
        "AuthScheme=AccessToken", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AccessKey", //DefaultPropertyName
        "RequiredBasic", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Account
        "Account", //ShortName
        "Account", //Name
        "string", //Type
        "", //Default
        "", //Values
        "The Windows Azure Storage account name.", //Description
        "true", //Required
        "Authentication", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "2", //Position
        "1", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Account", //DefaultPropertyName
        "RequiredBasic", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AuthScheme
        "AuthScheme", //ShortName
        "Auth Scheme", //Name
        "string", //Type
        "SharedAccessSignature", //Default
        "AccessToken,SharedAccessSignature", //Values
        "The scheme used for authentication. Accepted entries are AccessToken and SharedAccessSignature.", //Description
        "false", //Required
        "Authentication", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "7", //Position
        "1", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AuthScheme", //DefaultPropertyName
        "RequiredBasic", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Backend
        "Backend", //ShortName
        "Backend", //Name
        "string", //Type
        "Storage", //Default
        "AzureStack,CosmosDB,Storage,Emulator", //Values
        "The backend where data is stored.", //Description
        "false", //Required
        "Authentication", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "8", //Position
        "1", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Backend", //DefaultPropertyName
        "UnrequiredBasic", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // BrowsableSchemas
        "BrowsableSchemas", //ShortName
        "Browsable Schemas", //Name
        "string", //Type
        "", //Default
        "", //Values
        "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.", //Description
        "false", //Required
        "Schema", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "2", //Position
        "35", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "BrowsableSchemas", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MaxRows
        "MaxRows", //ShortName
        "Max Rows", //Name
        "int", //Type
        "-1", //Default
        "", //Values
        "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MaxRows", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PseudoColumns
        "PseudoColumns", //ShortName
        "Pseudo Columns", //Name
        "string", //Type
        "", //Default
        "", //Values
        "This property indicates whether or not to include pseudo columns as columns to the table.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PseudoColumns", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // RowScanDepth
        "RowScanDepth", //ShortName
        "Row Scan Depth", //Name
        "int", //Type
        "50", //Default
        "", //Values
        "The maximum number of rows to scan to look for the columns available in a table.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "RowScanDepth", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SharedAccessSignature
        "SharedAccessSignature", //ShortName
        "Shared Access Signature", //Name
        "string", //Type
        "", //Default
        "", //Values
        "A shared access key signature that may be used for authentication.", //Description
        "true", //Required
        "Authentication", //Category
        "true", //IsSessionProperty
        "SENSITIVE", //Hierarchy
        "10", //Position
        "1", //Values Explicit
        "AuthScheme=SharedAccessSignature", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SharedAccessSignature", //DefaultPropertyName
        "RequiredBasic", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SSLServerCert
        "SSLServerCert", //ShortName
        "SSL Server Cert", //Name
        "string", //Type
        "", //Default
        "", //Values
        "The certificate to be accepted from the server when connecting using TLS/SSL.", //Description
        "false", //Required
        "SSL", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "11", //Position
        "20", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "MULTILINE", //Cache Value
        "SSLServerCert", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Timeout
        "Timeout", //ShortName
        "Timeout", //Name
        "int", //Type
        "60", //Default
        "", //Values
        "The value in seconds until the timeout error is thrown, canceling the operation.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "ASTERIABASIC", //Cache Value
        "Timeout", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // TypeDetectionScheme
        "TypeDetectionScheme", //ShortName
        "Type Detection Scheme", //Name
        "string", //Type
        "RowScan", //Default
        "None,RowScan", //Values
        "Determines how to determine the data type of columns.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "TypeDetectionScheme", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UseConnectionPooling
        "UseConnectionPooling", //ShortName
        "Use Connection Pooling", //Name
        "bool", //Type
        "False", //Default
        "", //Values
        "This property enables connection pooling.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "ASTERIABASIC", //Cache Value
        "UseConnectionPooling", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UserDefinedViews
        "UserDefinedViews", //ShortName
        "User Defined Views", //Name
        "string", //Type
        "", //Default
        "", //Values
        "A filepath pointing to the JSON configuration file containing your custom views.", //Description
        "false", //Required
        "", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UserDefinedViews", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UseSSL
        "UseSSL", //ShortName
        "Use SSL", //Name
        "bool", //Type
        "true", //Default
        "", //Values
        "This field sets whether SSL is enabled. The default is true.", //Description
        "false", //Required
        "Authentication", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "3", //Position
        "1", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UseSSL", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Verbosity
        "Verbosity", //ShortName
        "Verbosity", //Name
        "string", //Type
        "1", //Default
        "", //Values
        "The verbosity level that determines the amount of detail included in the log file.", //Description
        "false", //Required
        "Logging", //Category
        "true", //IsSessionProperty
        "", //Hierarchy
        "5", //Position
        "30", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Verbosity", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AutoCache
        "AutoCache", //ShortName
        "Auto Cache", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AutoCache", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // BatchSize
        "BatchSize", //ShortName
        "Batch Size", //Name
        "int", //Type
        "0", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "BatchSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheConnection
        "CacheConnection", //ShortName
        "Cache Connection", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "5", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheConnection", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheLocation
        "CacheLocation", //ShortName
        "Cache Location", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "10", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "FOLDERSELECTOR", //Cache Value
        "CacheLocation", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheMetadata
        "CacheMetadata", //ShortName
        "Cache Metadata", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "20", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheMetadata", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheProvider
        "CacheProvider", //ShortName
        "Cache Provider", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "2", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheProvider", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheTolerance
        "CacheTolerance", //ShortName
        "Cache Tolerance", //Name
        "int", //Type
        "600", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "15", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheTolerance", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // FirewallPassword
        "FirewallPassword", //ShortName
        "Firewall Password", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Firewall", //Category
        "false", //IsSessionProperty
        "PASSWORD", //Hierarchy
        "5", //Position
        "25", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "FirewallPassword", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // FirewallPort
        "FirewallPort", //ShortName
        "Firewall Port", //Name
        "int", //Type
        "0", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Firewall", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "3", //Position
        "25", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "FirewallPort", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // FirewallServer
        "FirewallServer", //ShortName
        "Firewall Server", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Firewall", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "2", //Position
        "25", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "FirewallServer", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // FirewallType
        "FirewallType", //ShortName
        "Firewall Type", //Name
        "string", //Type
        "NONE", //Default
        "NONE,TUNNEL,SOCKS4,SOCKS5", //Values
        "", //Description
        "false", //Required
        "Firewall", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "25", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "FirewallType", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // FirewallUser
        "FirewallUser", //ShortName
        "Firewall User", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Firewall", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "4", //Position
        "25", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "FirewallUser", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // GenerateSchemaFiles
        "GenerateSchemaFiles", //ShortName
        "Generate Schema Files", //Name
        "string", //Type
        "Never", //Default
        "Never,OnUse,OnStart,OnCreate", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "GenerateSchemaFiles", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Location
        "Location", //ShortName
        "Location", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Schema", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "35", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "DEFAULT FOLDERSELECTOR", //Cache Value
        "Location", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Logfile
        "Logfile", //ShortName
        "Logfile", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Logging", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "30", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "FILESELECTOR", //Cache Value
        "Logfile", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // LogModules
        "LogModules", //ShortName
        "Log Modules", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Logging", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "6", //Position
        "30", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "LogModules", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MaxLogFileCount
        "MaxLogFileCount", //ShortName
        "Max Log File Count", //Name
        "int", //Type
        "-1", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Logging", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "11", //Position
        "30", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MaxLogFileCount", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MaxLogFileSize
        "MaxLogFileSize", //ShortName
        "Max Log File Size", //Name
        "string", //Type
        "100MB", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Logging", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "10", //Position
        "30", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MaxLogFileSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Offline
        "Offline", //ShortName
        "Offline", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "16", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Offline", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Other
        "Other", //ShortName
        "Other", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Other", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PoolIdleTimeout
        "PoolIdleTimeout", //ShortName
        "Pool Idle Timeout", //Name
        "int", //Type
        "60", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PoolIdleTimeout", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PoolMaxSize
        "PoolMaxSize", //ShortName
        "Pool Max Size", //Name
        "int", //Type
        "100", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PoolMaxSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PoolMinSize
        "PoolMinSize", //ShortName
        "Pool Min Size", //Name
        "int", //Type
        "1", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PoolMinSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PoolWaitTime
        "PoolWaitTime", //ShortName
        "Pool Wait Time", //Name
        "int", //Type
        "60", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PoolWaitTime", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyAuthScheme
        "ProxyAuthScheme", //ShortName
        "Proxy Auth Scheme", //Name
        "string", //Type
        "BASIC", //Default
        "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "4", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyAuthScheme", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyAutoDetect
        "ProxyAutoDetect", //ShortName
        "Proxy Auto Detect", //Name
        "bool", //Type
        "True", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyAutoDetect", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyExceptions
        "ProxyExceptions", //ShortName
        "Proxy Exceptions", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "10", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyExceptions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyPassword
        "ProxyPassword", //ShortName
        "Proxy Password", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "PASSWORD", //Hierarchy
        "6", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyPassword", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyPort
        "ProxyPort", //ShortName
        "Proxy Port", //Name
        "int", //Type
        "80", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "3", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyPort", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyServer
        "ProxyServer", //ShortName
        "Proxy Server", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "2", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyServer", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxySSLType
        "ProxySSLType", //ShortName
        "Proxy SSL Type", //Name
        "string", //Type
        "AUTO", //Default
        "AUTO,ALWAYS,NEVER,TUNNEL", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "7", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxySSLType", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProxyUser
        "ProxyUser", //ShortName
        "Proxy User", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Proxy", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "5", //Position
        "26", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProxyUser", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Readonly
        "Readonly", //ShortName
        "Readonly", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Readonly", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // RTK
        "RTK", //ShortName
        "RTK", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "RTK", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Tables
        "Tables", //ShortName
        "Tables", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Schema", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "5", //Position
        "35", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Tables", //DefaultPropertyName
        "UnrequiredBasic", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Views
        "Views", //ShortName
        "Views", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Schema", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "4", //Position
        "35", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Views", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AllowLoadLocalInfile
        "AllowLoadLocalInfile", //ShortName
        "Allow Load Local Infile", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AllowLoadLocalInfile", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AllowLocalInfile
        "AllowLocalInfile", //ShortName
        "Allow Local Infile", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AllowLocalInfile", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AllowNormalizeBitAsBool
        "AllowNormalizeBitAsBool", //ShortName
        "Allow Normalize Bit As Bool", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AllowNormalizeBitAsBool", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AllowReadOnlyColumnsInUpdate
        "AllowReadOnlyColumnsInUpdate", //ShortName
        "Allow Read Only Columns In Update", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AllowReadOnlyColumnsInUpdate", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // AppendZeroSuffixToDecimal
        "AppendZeroSuffixToDecimal", //ShortName
        "Append Zero Suffix To Decimal", //Name
        "bool", //Type
        "True", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "AppendZeroSuffixToDecimal", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // BooleanAsBit
        "BooleanAsBit", //ShortName
        "Boolean As Bit", //Name
        "bool", //Type
        "True", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "BooleanAsBit", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // BooleanColumnSize
        "BooleanColumnSize", //ShortName
        "Boolean Column Size", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "BooleanColumnSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheCommandTimeout
        "CacheCommandTimeout", //ShortName
        "Cache Command Timeout", //Name
        "string", //Type
        "300", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "50", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheCommandTimeout", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheDbHasPoolingEnabled
        "CacheDbHasPoolingEnabled", //ShortName
        "Cache Db Has Pooling Enabled", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheDbHasPoolingEnabled", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheOptions
        "CacheOptions", //ShortName
        "Cache Options", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "53", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheOptions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheSchema
        "CacheSchema", //ShortName
        "Cache Schema", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "25", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheSchema", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheStatusConnection
        "CacheStatusConnection", //ShortName
        "Cache Status Connection", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "54", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheStatusConnection", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheStatusProvider
        "CacheStatusProvider", //ShortName
        "Cache Status Provider", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "55", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheStatusProvider", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CacheTransactionSize
        "CacheTransactionSize", //ShortName
        "Cache Transaction Size", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "56", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CacheTransactionSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Charset
        "Charset", //ShortName
        "Charset", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Charset", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CheckPromptMode
        "CheckPromptMode", //ShortName
        "Check Prompt Mode", //Name
        "bool", //Type
        "True", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CheckPromptMode", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Class
        "Class", //ShortName
        "Class", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Class", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ClientCulture
        "ClientCulture", //ShortName
        "Client Culture", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ClientCulture", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ConnectTimeout
        "ConnectTimeout", //ShortName
        "Connect Timeout", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ConnectTimeout", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ContentBidiFormatStr
        "ContentBidiFormatStr", //ShortName
        "Content Bidi Format Str", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ContentBidiFormatStr", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ConvertDatetimeToGMT
        "ConvertDatetimeToGMT", //ShortName
        "Convert Datetime To GMT", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ConvertDatetimeToGMT", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Culture
        "Culture", //ShortName
        "Culture", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Culture", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CustomizedDefaultSchemaName
        "CustomizedDefaultSchemaName", //ShortName
        "Customized Default Schema Name", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CustomizedDefaultSchemaName", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // CustomizedLog
        "CustomizedLog", //ShortName
        "Customized Log", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "CustomizedLog", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Database
        "Database", //ShortName
        "Database", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Database", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DateStringFormat
        "DateStringFormat", //ShortName
        "Date String Format", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DateStringFormat", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DateTimeStringFormat
        "DateTimeStringFormat", //ShortName
        "Date Time String Format", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DateTimeStringFormat", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DbTable
        "DbTable", //ShortName
        "Db Table", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Spark", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "51", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DbTable", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DefaultColumnSize
        "DefaultColumnSize", //ShortName
        "Default Column Size", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DefaultColumnSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DefaultDecimalPrecision
        "DefaultDecimalPrecision", //ShortName
        "Default Decimal Precision", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DefaultDecimalPrecision", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DefaultDecimalScale
        "DefaultDecimalScale", //ShortName
        "Default Decimal Scale", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DefaultDecimalScale", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DefaultLongVarcharColumnSize
        "DefaultLongVarcharColumnSize", //ShortName
        "Default Long Varchar Column Size", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DefaultLongVarcharColumnSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DefaultTimestampScale
        "DefaultTimestampScale", //ShortName
        "Default Timestamp Scale", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DefaultTimestampScale", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DisableTelemetry
        "DisableTelemetry", //ShortName
        "Disable Telemetry", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DisableTelemetry", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Driver
        "Driver", //ShortName
        "Driver", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Driver", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // DriverConfigOnly
        "DriverConfigOnly", //ShortName
        "Driver Config Only", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "DriverConfigOnly", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EmptyDateValue
        "EmptyDateValue", //ShortName
        "Empty Date Value", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EmptyDateValue", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EnabledScriptTypes
        "EnabledScriptTypes", //ShortName
        "Enabled Script Types", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EnabledScriptTypes", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EnableLooseCriteriaEvaluation
        "EnableLooseCriteriaEvaluation", //ShortName
        "Enable Loose Criteria Evaluation", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EnableLooseCriteriaEvaluation", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EnableMultipeSyncs
        "EnableMultipeSyncs", //ShortName
        "Enable Multipe Syncs", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EnableMultipeSyncs", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EnablePowerBICriteriaModifier
        "EnablePowerBICriteriaModifier", //ShortName
        "Enable Power BI Criteria Modifier", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EnablePowerBICriteriaModifier", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EncAlgo
        "EncAlgo", //ShortName
        "Enc Algo", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EncAlgo", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EncIV
        "EncIV", //ShortName
        "Enc IV", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EncIV", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EncKey
        "EncKey", //ShortName
        "Enc Key", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EncKey", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // EncKeyLen
        "EncKeyLen", //ShortName
        "Enc Key Len", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "EncKeyLen", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ExcludeEmbeddedSchemas
        "ExcludeEmbeddedSchemas", //ShortName
        "Exclude Embedded Schemas", //Name
        "string", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ExcludeEmbeddedSchemas", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ExecuteStoredProcForSchema
        "ExecuteStoredProcForSchema", //ShortName
        "Execute Stored Proc For Schema", //Name
        "string", //Type
        "True", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ExecuteStoredProcForSchema", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // FetchSize
        "FetchSize", //ShortName
        "Fetch Size", //Name
        "int", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Spark", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "3", //Position
        "51", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "FetchSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // HideConnectionStringInLog
        "HideConnectionStringInLog", //ShortName
        "Hide Connection String In Log", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "HideConnectionStringInLog", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // HideCustomerDataInExceptions
        "HideCustomerDataInExceptions", //ShortName
        "Hide Customer Data In Exceptions", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "HideCustomerDataInExceptions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // HideProperties
        "HideProperties", //ShortName
        "Hide Properties", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "HideProperties", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // IdentifierQuoteString
        "IdentifierQuoteString", //ShortName
        "Identifier Quote String", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "IdentifierQuoteString", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // IgnoreTypeErrors
        "IgnoreTypeErrors", //ShortName
        "Ignore Type Errors", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "IgnoreTypeErrors", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // IgnoreTypes
        "IgnoreTypes", //ShortName
        "Ignore Types", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "IgnoreTypes", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // IncludeSynonyms
        "IncludeSynonyms", //ShortName
        "Include Synonyms", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "IncludeSynonyms", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // InvariantDecimalString
        "InvariantDecimalString", //ShortName
        "Invariant Decimal String", //Name
        "bool", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "InvariantDecimalString", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Jar
        "Jar", //ShortName
        "Jar", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Jar", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // JdbcDriverClassName
        "JdbcDriverClassName", //ShortName
        "Jdbc Driver Class Name", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "JdbcDriverClassName", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // JdbcURL
        "JdbcURL", //ShortName
        "Jdbc URL", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "JdbcURL", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // LogPrefix
        "LogPrefix", //ShortName
        "Log Prefix", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Logging", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "20", //Position
        "30", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "LogPrefix", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MaxKeyColumnSize
        "MaxKeyColumnSize", //ShortName
        "Max Key Column Size", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MaxKeyColumnSize", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MaxPrecision
        "MaxPrecision", //ShortName
        "Max Precision", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MaxPrecision", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MaxThreads
        "MaxThreads", //ShortName
        "Max Threads", //Name
        "string", //Type
        "5", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MaxThreads", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MetadataBidiFormatStr
        "MetadataBidiFormatStr", //ShortName
        "Metadata Bidi Format Str", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MetadataBidiFormatStr", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // MinimumDateTime
        "MinimumDateTime", //ShortName
        "Minimum Date Time", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "MinimumDateTime", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OAuthEncryptKey
        "OAuthEncryptKey", //ShortName
        "OAuth Encrypt Key", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "OAuth", //Category
        "false", //IsSessionProperty
        "SENSITIVE", //Hierarchy
        "60", //Position
        "10", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OAuthEncryptKey", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OdaDriverClass
        "OdaDriverClass", //ShortName
        "Oda Driver Class", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OdaDriverClass", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OdaJndiName
        "OdaJndiName", //ShortName
        "Oda Jndi Name", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OdaJndiName", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OdaPassword
        "OdaPassword", //ShortName
        "Oda Password", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "PASSWORD", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OdaPassword", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OdaPropertyConfigId
        "OdaPropertyConfigId", //ShortName
        "Oda Property Config Id", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OdaPropertyConfigId", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OdaURL
        "OdaURL", //ShortName
        "Oda URL", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OdaURL", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OdaUser
        "OdaUser", //ShortName
        "Oda User", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OdaUser", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // OEMKey
        "OEMKey", //ShortName
        "OEM Key", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "SENSITIVE", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "OEMKey", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Password
        "Password", //ShortName
        "Password", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "PASSWORD", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Password", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PLI
        "PLI", //ShortName
        "PLI", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "SENSITIVE", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PLI", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PreferredDateFormats
        "PreferredDateFormats", //ShortName
        "Preferred Date Formats", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PreferredDateFormats", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PreloadDataLocation
        "PreloadDataLocation", //ShortName
        "Preload Data Location", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "FILESELECTOR", //Cache Value
        "PreloadDataLocation", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Prompt
        "Prompt", //ShortName
        "Prompt", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Prompt", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ProviderPermissions
        "ProviderPermissions", //ShortName
        "Provider Permissions", //Name
        "string", //Type
        "All", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ProviderPermissions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // PWD
        "PWD", //ShortName
        "PWD", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "PASSWORD", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "PWD", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Query
        "Query", //ShortName
        "Query", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Spark", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "2", //Position
        "51", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Query", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // QueryCache
        "QueryCache", //ShortName
        "Query Cache", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "57", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "QueryCache", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // RemarksReporting
        "RemarksReporting", //ShortName
        "Remarks Reporting", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "RemarksReporting", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReplaceInvalidDatesWithNull
        "ReplaceInvalidDatesWithNull", //ShortName
        "Replace Invalid Dates With Null", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReplaceInvalidDatesWithNull", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReplaceInvalidTypesWithNull
        "ReplaceInvalidTypesWithNull", //ShortName
        "Replace Invalid Types With Null", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReplaceInvalidTypesWithNull", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReplicateIgnoreDeletedErrors
        "ReplicateIgnoreDeletedErrors", //ShortName
        "Replicate Ignore Deleted Errors", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "58", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReplicateIgnoreDeletedErrors", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReplicateInterval
        "ReplicateInterval", //ShortName
        "Replicate Interval", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "59", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReplicateInterval", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReplicateStartDate
        "ReplicateStartDate", //ShortName
        "Replicate Start Date", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Caching", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "60", //Position
        "40", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReplicateStartDate", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReportMetadataExceptions
        "ReportMetadataExceptions", //ShortName
        "Report Metadata Exceptions", //Name
        "bool", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReportMetadataExceptions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReturnCatalog
        "ReturnCatalog", //ShortName
        "Return Catalog", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReturnCatalog", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReturnSchema
        "ReturnSchema", //ShortName
        "Return Schema", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReturnSchema", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ReturnViewsAsTables
        "ReturnViewsAsTables", //ShortName
        "Return Views As Tables", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ReturnViewsAsTables", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SchemaCacheDuration
        "SchemaCacheDuration", //ShortName
        "Schema Cache Duration", //Name
        "string", //Type
        "3600", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SchemaCacheDuration", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SelectMethod
        "SelectMethod", //ShortName
        "Select Method", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SelectMethod", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SetBigStringTryClob
        "SetBigStringTryClob", //ShortName
        "Set Big String Try Clob", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SetBigStringTryClob", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SQLDBMSName
        "SQLDBMSName", //ShortName
        "SQLDBMS Name", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SQLDBMSName", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SSLCert
        "SSLCert", //ShortName
        "SSL Cert", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "MULTILINE", //Cache Value
        "SSLCert", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SupportAccessLinkedMode
        "SupportAccessLinkedMode", //ShortName
        "Support Access Linked Mode", //Name
        "bool", //Type
        "True", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SupportAccessLinkedMode", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SupportEnhancedSQL
        "SupportEnhancedSQL", //ShortName
        "Support Enhanced SQL", //Name
        "bool", //Type
        "true", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SupportEnhancedSQL", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SupportNativeDataType
        "SupportNativeDataType", //ShortName
        "Support Native Data Type", //Name
        "bool", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SupportNativeDataType", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SupportsCatalogsInTableDefinitions
        "SupportsCatalogsInTableDefinitions", //ShortName
        "Supports Catalogs In Table Definitions", //Name
        "bool", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SupportsCatalogsInTableDefinitions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // SupportsSchemasInTableDefinitions
        "SupportsSchemasInTableDefinitions", //ShortName
        "Supports Schemas In Table Definitions", //Name
        "bool", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "SupportsSchemasInTableDefinitions", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // TestPooledConnection
        "TestPooledConnection", //ShortName
        "Test Pooled Connection", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "99", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "TestPooledConnection", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ThrowsKeyNotFound
        "ThrowsKeyNotFound", //ShortName
        "Throws Key Not Found", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ThrowsKeyNotFound", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // TimeStringFormat
        "TimeStringFormat", //ShortName
        "Time String Format", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "TimeStringFormat", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // TransactionAsBatch
        "TransactionAsBatch", //ShortName
        "Transaction As Batch", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "TransactionAsBatch", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UID
        "UID", //ShortName
        "UID", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UID", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // URL
        "URL", //ShortName
        "URL", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "Authentication", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "1", //Position
        "1", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "URL", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UseCacheInAccessLinkedMode
        "UseCacheInAccessLinkedMode", //ShortName
        "Use Cache In Access Linked Mode", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UseCacheInAccessLinkedMode", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UseColumnLabelAsColumnName
        "UseColumnLabelAsColumnName", //ShortName
        "Use Column Label As Column Name", //Name
        "bool", //Type
        "false", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UseColumnLabelAsColumnName", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UseInternalSecurityAPI
        "UseInternalSecurityAPI", //ShortName
        "Use Internal Security API", //Name
        "bool", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UseInternalSecurityAPI", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // User
        "User", //ShortName
        "User", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "User", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UserAgent
        "UserAgent", //ShortName
        "User Agent", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UserAgent", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // Username
        "Username", //ShortName
        "Username", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "Username", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // UserViewsSchemaName
        "UserViewsSchemaName", //ShortName
        "User Views Schema Name", //Name
        "string", //Type
        "", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "UserViewsSchemaName", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
        // ValidateStoredProcedureParameters
        "ValidateStoredProcedureParameters", //ShortName
        "Validate Stored Procedure Parameters", //Name
        "string", //Type
        "False", //Default
        "", //Values
        "", //Description
        "false", //Required
        "", //Category
        "false", //IsSessionProperty
        "", //Hierarchy
        "", //Position
        "", //Values Explicit
        "", //Requires Eval
        "", //Auto Resolve Eval
        "", //Cache Value
        "ValidateStoredProcedureParameters", //DefaultPropertyName
        "", //UIType

        //Newly Added Metadata
        "",
        "",

        
      };
    }
  }
}
