/*
 * Holds a flat table of connection-property metadata for a SparkSQL connection, builds it lazily
 * and hands it out through one shared object. GetPropertyEntries builds a single string array on
 * its first call, caches it in a private field, and returns that same array on every later call on
 * the same object. The array has no nested structure. Each property is a run of consecutive
 * strings, and its meaning comes from position rather than from separate objects. The static
 * Instance field gives callers one catalog object to share, and therefore one cached array.
 */
namespace App.Events
{
 /// <summary>
 /// Sealed subclass of PropertyCatalogBase that adds one accessor and a shared static instance. Its
 /// only per-object state is the cached array, so two SparkPropertyCatalog objects hold equal
 /// content but build and keep separate copies of it.
 /// </summary>
 internal sealed class SparkPropertyCatalog : PropertyCatalogBase
 {
   /// <summary>
   /// Null until the first GetPropertyEntries call on this object. After that call it keeps the
   /// same array for the object's lifetime, because nothing in this class sets it back to null or
   /// replaces it.
   /// </summary>
   private string[] _configuration;
      
   /// <summary>
   /// Returns the cached array itself, not a copy. A caller that overwrites an element, for example
   /// changing the default next to "Timeout", changes what every later caller of this same object
   /// reads. The cost of allocating the roughly two hundred property runs is paid once per object,
   /// on this first call.
   /// </summary>
   public string[] GetPropertyEntries()
   {
            // This null test is the only thing that decides whether to build the table. It works
            // because the field only moves from null to a built array, so the array literal below
            // runs once per object and later calls skip straight to the return.
            if (_configuration == null)
            {
                // Each property is written as a run of strings in fixed positions: name, display
                // name, type ("int", "string" or "bool"), default, comma-separated allowed values,
                // description, a true/false flag, category, another true/false flag, a marker such
                // as "PASSWORD" or "SENSITIVE", two numeric strings, a condition such as
                // "AuthScheme=Kerberos", two more slots that hold values like "MULTILINE" or
                // "FOLDERSELECTOR", the name again, a value like "RequiredBasic", and two trailing
                // slots. AsyncQueryTimeout fills indices 0–18, so AuthScheme starts at 19, with
                // "string" at 21 and default "Plain" at 22.
                _configuration = new[]
                {
 "AsyncQueryTimeout", "Async Query Timeout", "int", "300", "", "The timeout for asynchronous requests issued by the provider to download large result sets.", "false", "", "true", "", "", "99", "", "", "", "AsyncQueryTimeout", "", "", "",
 "AuthScheme", "Auth Scheme", "string", "Plain", "Plain,NOSASL,LDAP,Kerberos", "The authentication scheme used. Accepted entries are Plain, LDAP, NOSASL, and Kerberos.", "true", "Authentication", "true", "","1", "1", 
 "", "", "", "AuthScheme", "RequiredBasic", "", "",

 "BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", 
 "", "", "", "BrowsableSchemas", "", "", "",
 
 "Database", "Database", "string", "", "", "The name of the SparkSQL database.", "true", "Authentication", "true", "", "8", "1", 
 "", "", "", "Database", "UnRequiredBasic","", "",

 "DescribeCommand", "Describe Command", "string", "DESCRIBE", "DESCRIBE,DESC", "The describe command to determine which describe command will use to communicate with the Hive server. Accepted entries are DESCRIBE and DESC.", "false", "", "true", "", "", "99", "", "", "", "DescribeCommand", "", "", "",

 "DetectView", "Detect View", "bool", "True", "", "Specifies whether to use DECRIBE FORMATTED ... to detect the specified table is view or not.", "false", "", "true", "", "", "99", "", "", "", "DetectView", "", "", "",

 "HTTPPath", "HTTP Path", "string", "cliservice", "", "The path component of the URL endpoint when using HTTP TransportMode.", "false", "", "true", "", "", "99", "", "", "", "HTTPPath", "", "", "",

 "ImpersonationProxyUser", "Impersonation Proxy User", "string", "", "", "The proxy user of the Hive user impersonation.", "false", "Authentication", "true", "", "11", "1", 
 "", "", "", "ImpersonationProxyUser", "", "", "",

 "MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",

 "Password", "Password", "string", "", "", "The password used to authenticate with SparkSQL.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=LDAP,KERBEROS",
 "", "", "Password", "RequiredBasic","", "",

 "Port", "Port", "string", "10000", "", "The port for the SparkSQL database.", "true", "Authentication", "true", "", "3", "1",
 "", "", "", "Port", "UnRequiredBasic", "", "",
 "ProtocolVersion", "Protocol Version", "string", "8", "1,2,3,4,5,6,7,8", "The Protocol Version used to authenticate with SparkSQL.", "false", "Authentication", "true", "", "10", "1", 
 "", "", "", "ProtocolVersion", "","", "",

 "PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",

 "Server", "Server", "string", "", "", "The host name or IP address of the server hosting the SparkSQL database.", "true", "Authentication", "true", "", "2", "1",
 "", "", "", "Server", "RequiredBasic","", "",

 "ServerConfigurations", "Server Configurations", "string", "", "", "A name-value list of server configuration variables to override the server defaults.", "false", "", "true", "", "", "99", "", "", "", "ServerConfigurations", "", "", "",

 "SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",

 "Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",

 "TransportMode", "Transport Mode", "string", "BINARY", "BINARY,HTTP", "The transport mode to use to communicate with the Hive server. Accepted entries are BINARY and HTTP.", "true", "Authentication", "true", "", "13", "1", 
 "", "", "", "TransportMode", "UnRequiredBaisc","", "",

 "UseDatabricksUploadApi", "Use Databricks Upload Api", "bool", "False", "", "This option specifies whether the Databricks Upload API will be use when executing batch insert.", "false", "", "true", "", "", "99", "", "", "", "UseDatabricksUploadApi", "", "", "",

 "UseDescTableQuery", "Use Desc Table Query", "bool", "True", "", "This option specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API.The GetColumns Thrift API works for the SparkSQL 3.0.0 or later.", "false", "", "true", "", "", "99", "", "", "", "UseDescTableQuery", "", "", "",

 "UseInsertSelectSyntax", "Use Insert Select Syntax", "bool", "False", "", "Specifies whether to use an INSERT INTO SELECT statement.", "false", "", "true", "", "", "99", "", "", "", "UseInsertSelectSyntax", "", "", "",

 "User", "User", "string", "", "", "The username used to authenticate with SparkSQL.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=LDAP,KERBEROS",
 "", "", "User", "RequiredBasic","", "",

 "UseSSL", "Use SSL", "bool", "False", "", "Specifies whether to use SSL Encryption when connecting to Hive.", "false", "", "true", "", "", "99", "", "", "", "UseSSL", "", "", "",

 "Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",

 "AutoCache", "Auto Cache", "bool", "false", "", "", "false", "Caching", "false", "", "1", "40", "", "", "", "AutoCache", "", "", "",
 "BatchSize", "Batch Size", "int", "0", "", "", "false", "", "false", "", "", "99", "", "", "", "BatchSize", "", "", "",
 "CacheConnection", "Cache Connection", "string", "", "", "", "false", "Caching", "false", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
 "CacheLocation", "Cache Location", "string", "", "", "", "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
 "CacheMetadata", "Cache Metadata", "bool", "false", "", "", "false", "Caching", "false", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
 "CacheProvider", "Cache Provider", "string", "", "", "", "false", "Caching", "false", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
 "CacheTolerance", "Cache Tolerance", "int", "600", "", "", "false", "Caching", "false", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
 "FirewallPassword", "Firewall Password", "string", "", "", "", "false", "Firewall", "false", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
 "FirewallPort", "Firewall Port", "int", "0", "", "", "false", "Firewall", "false", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
 "FirewallServer", "Firewall Server", "string", "", "", "", "false", "Firewall", "false", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
 "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "", "false", "Firewall", "false", "", "1", "25", "", "", "", "FirewallType", "", "", "",
 "FirewallUser", "Firewall User", "string", "", "", "", "false", "Firewall", "false", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
 "KerberosKDC", "Kerberos KDC", "string", "", "", "", "false", "Kerberos", "false", "", "5", "15", "AuthScheme=Kerberos","", "", "KerberosKDC", "RequiredBasic","", "",
 "KerberosKeytabFile", "Kerberos Keytab File", "string", "", "", "", "false", "Kerberos", "false", "", "20", "15", "AuthScheme=Kerberos","", "", "KerberosKeytabFile", "UnrequiredBasic","", "",
 "KerberosRealm", "Kerberos Realm", "string", "", "", "", "false", "Kerberos", "false", "", "10", "15", "AuthScheme=Kerberos","", "", "KerberosRealm", "RequiredBasic","", "",
 "KerberosServiceKDC", "Kerberos Service KDC", "string", "", "", "", "false", "Kerberos", "false", "", "30", "15", "AuthScheme=Kerberos","", "", "KerberosServiceKDC", "","", "",
 "KerberosServiceRealm", "Kerberos Service Realm", "string", "", "", "", "false", "Kerberos", "false", "", "25", "15", "AuthScheme=Kerberos","", "", "KerberosServiceRealm", "","", "",
 "KerberosSPN", "Kerberos SPN", "string", "", "", "", "false", "Kerberos", "false", "", "15", "15", "AuthScheme=Kerberos","", "", "KerberosSPN", "RequiredBasic","", "",
 "KerberosTicketCache", "Kerberos Ticket Cache", "string", "", "", "", "false", "Kerberos", "false", "", "35", "15", "AuthScheme=Kerberos","", "", "KerberosTicketCache", "UnrequiredBasic","", "",
 "KerberosUser", "Kerberos User", "string", "", "", "", "false", "Kerberos", "false", "", "15", "15", "AuthScheme=Kerberos","", "", "KerberosUser", "RequiredBasic","", "",
 "Location", "Location", "string", "", "", "", "false", "Schema", "false", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
 "Logfile", "Logfile", "string", "", "", "", "false", "Logging", "false", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
 "LogModules", "Log Modules", "string", "", "", "", "false", "Logging", "false", "", "6", "30", "", "", "", "LogModules", "", "", "",
 "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "", "false", "Logging", "false", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
 "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "", "false", "Logging", "false", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
 "Offline", "Offline", "bool", "false", "", "", "false", "Caching", "false", "", "16", "40", "", "", "", "Offline", "", "", "",
 "Other", "Other", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "Other", "", "", "",
 "PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolIdleTimeout", "", "", "",
 "PoolMaxSize", "Pool Max Size", "int", "100", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolMaxSize", "", "", "",
 "PoolMinSize", "Pool Min Size", "int", "1", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolMinSize", "", "", "",
 "PoolWaitTime", "Pool Wait Time", "int", "60", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolWaitTime", "", "", "",
 "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "", "false", "Proxy", "false", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
 "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "", "false", "Proxy", "false", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
 "ProxyExceptions", "Proxy Exceptions", "string", "", "", "", "false", "Proxy", "false", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
 "ProxyPassword", "Proxy Password", "string", "", "", "", "false", "Proxy", "false", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
 "ProxyPort", "Proxy Port", "int", "80", "", "", "false", "Proxy", "false", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
 "ProxyServer", "Proxy Server", "string", "", "", "", "false", "Proxy", "false", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
 "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "", "false", "Proxy", "false", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
 "ProxyUser", "Proxy User", "string", "", "", "", "false", "Proxy", "false", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
 "QueryPassthrough", "Query Passthrough", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "QueryPassthrough", "", "", "",
 "Readonly", "Readonly", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "",
 "RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "",
 "SaslQop", "Sasl Qop", "string", "auth", "auth,auth-int,auth-conf", "", "false", "Authentication", "false", "", "12", "1", "AuthScheme=Kerberos","", "", "SaslQop", "UnRequiredBasic","", "",
 "SSLClientCert", "SSL Client Cert", "string", "", "", "", "false", "SSL", "false", "SENSITIVE", "1", "20", "", "", "MULTILINE", "SSLClientCert", "", "", "",
 "SSLClientCertPassword", "SSL Client Cert Password", "string", "", "", "", "false", "SSL", "false", "PASSWORD", "3", "20", "", "", "", "SSLClientCertPassword", "", "", "",
 "SSLClientCertSubject", "SSL Client Cert Subject", "string", "*", "", "", "false", "SSL", "false", "", "4", "20", "", "", "", "SSLClientCertSubject", "", "", "",
 "SSLClientCertType", "SSL Client Cert Type", "string", "PEMKEY_BLOB", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB", "", "false", "SSL", "false", "", "2", "20", "", "", "", "SSLClientCertType", "", "", "",
 "Tables", "Tables", "string", "", "", "", "false", "Schema", "false", "", "3", "35", "", "", "", "Tables", "", "", "",
 "UserDefinedViews", "User Defined Views", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
 "Views", "Views", "string", "", "", "", "false", "Schema", "false", "", "4", "35", "", "", "", "Views", "", "", "",
 "AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",
 "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",
 "AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",
 "BooleanAsBit", "Boolean As Bit", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "BooleanAsBit", "", "", "",
 "BooleanColumnSize", "Boolean Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "BooleanColumnSize", "", "", "",
 "CacheCommandTimeout", "Cache Command Timeout", "string", "300", "", "", "false", "Caching", "false", "", "50", "40", "", "", "", "CacheCommandTimeout", "", "", "",
 "CacheDbHasPoolingEnabled", "Cache Db Has Pooling Enabled", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "CacheDbHasPoolingEnabled", "", "", "",
 "CacheOptions", "Cache Options", "string", "", "", "", "false", "Caching", "false", "", "53", "40", "", "", "", "CacheOptions", "", "", "",
 "CacheSchema", "Cache Schema", "string", "", "", "", "false", "Caching", "false", "", "25", "40", "", "", "", "CacheSchema", "", "", "",
 "CacheStatusConnection", "Cache Status Connection", "string", "", "", "", "false", "Caching", "false", "", "54", "40", "", "", "", "CacheStatusConnection", "", "", "",
 "CacheStatusProvider", "Cache Status Provider", "string", "", "", "", "false", "Caching", "false", "", "55", "40", "", "", "", "CacheStatusProvider", "", "", "",
 "CacheTransactionSize", "Cache Transaction Size", "string", "", "", "", "false", "Caching", "false", "", "56", "40", "", "", "", "CacheTransactionSize", "", "", "",
 "Charset", "Charset", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Charset", "", "", "",
 "CheckPromptMode", "Check Prompt Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "CheckPromptMode", "", "", "",
 "Class", "Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Class", "", "", "",
 "ClientCulture", "Client Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ClientCulture", "", "", "",
 "ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",
 "ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",
 "ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",
 "Culture", "Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "",
 "CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultCatalogName", "", "", "",
 "CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",
 "CustomizedLog", "Customized Log", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",
 "DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",
 "DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",
 "DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",
 "DefaultBinarySize", "Default Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultBinarySize", "", "", "",
 "DefaultColumnSize", "Default Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultColumnSize", "", "", "",
 "DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalPrecision", "", "", "",
 "DefaultDecimalScale", "Default Decimal Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalScale", "", "", "",
 "DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultLongVarcharColumnSize", "", "", "",
 "DefaultTimestampScale", "Default Timestamp Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultTimestampScale", "", "", "",
 "DisableTelemetry", "Disable Telemetry", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DisableTelemetry", "", "", "",
 "Driver", "Driver", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Driver", "", "", "",
 "DriverConfigOnly", "Driver Config Only", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DriverConfigOnly", "", "", "",
 "EmptyDateValue", "Empty Date Value", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EmptyDateValue", "", "", "",
 "EnabledScriptTypes", "Enabled Script Types", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "EnabledScriptTypes", "", "", "",
 "EnableExecSpSchemaOnlyQuery", "Enable Exec Sp Schema Only Query", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableExecSpSchemaOnlyQuery", "", "", "",
 "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",
 "EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",
 "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnablePowerBICriteriaModifier", "", "", "",
 "EncAlgo", "Enc Algo", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncAlgo", "", "", "",
 "EncIV", "Enc IV", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncIV", "", "", "",
 "EncKey", "Enc Key", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKey", "", "", "",
 "EncKeyLen", "Enc Key Len", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKeyLen", "", "", "",
 "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ExcludeEmbeddedSchemas", "", "", "",
 "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "ExecuteStoredProcForSchema", "", "", "",
 "FailoverHosts", "Failover Hosts", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "FailoverHosts", "", "", "",
 "FetchSize", "Fetch Size", "int", "", "", "", "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",
 "HasDiscoveryFromZookeeper", "Has Discovery From Zookeeper", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "HasDiscoveryFromZookeeper", "", "", "",
 "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
 "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
 "HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
 "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
 "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",
 "IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",
 "IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",
 "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",
 "Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",
 "JavaTrustStorePassword", "Java Trust Store Password", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePassword", "", "", "",
 "JavaTrustStorePath", "Java Trust Store Path", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePath", "", "", "",
 "JavaTrustStoreProvider", "Java Trust Store Provider", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreProvider", "", "", "",
 "JavaTrustStoreType", "Java Trust Store Type", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreType", "", "", "",
 "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",
 "JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",
 "KerberosIntermediateKDCHosts", "Kerberos Intermediate KDC Hosts", "string", "", "", "", "false", "Kerberos", "false", "", "27", "15", "", "", "", "KerberosIntermediateKDCHosts", "", "", "",
 "KerberosIntermediateKDCPorts", "Kerberos Intermediate KDC Ports", "string", "", "", "", "false", "Kerberos", "false", "", "28", "15", "", "", "", "KerberosIntermediateKDCPorts", "", "", "",
 "KerberosIntermediateRealms", "Kerberos Intermediate Realms", "string", "", "", "", "false", "Kerberos", "false", "", "26", "15", "", "", "", "KerberosIntermediateRealms", "", "", "",
 "KerberosUseTCP", "Kerberos Use TCP", "bool", "True", "", "", "false", "Kerberos", "false", "", "40", "15", "", "", "", "KerberosUseTCP", "", "", "",
 "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
 "MaxBinarySize", "Max Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",
 "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
 "MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
 "MaxSQLLength", "Max SQL Length", "int", "4194304", "", "", "false", "", "false", "", "", "99", "", "", "", "MaxSQLLength", "", "", "",
 "MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",
 "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
 "MetadataSources", "Metadata Sources", "string", "ALL", "ALL,User", "", "false", "", "false", "", "", "", "", "", "", "MetadataSources", "", "", "",
 "MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
 "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",
 "OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",
 "OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",
 "OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",
 "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",
 "OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",
 "OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",
 "OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",
 "PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",
 "PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",
 "PreferredTimeFormats", "Preferred Time Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredTimeFormats", "", "", "",
 "PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",
 "Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",
 "ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",
 "PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",
 "Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",
 "QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",
 "RemarksReporting", "Remarks Reporting", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",
 "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",
 "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",
 "ReplaceInvalidValuesWithNull", "Replace Invalid Values With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidValuesWithNull", "", "", "",
 "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "", "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",
 "ReplicateInterval", "Replicate Interval", "string", "", "", "", "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",
 "ReplicateStartDate", "Replicate Start Date", "string", "", "", "", "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",
 "ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",
 "ResultQueueSize", "Result Queue Size", "int", "4", "", "", "false", "", "false", "", "", "99", "", "", "", "ResultQueueSize", "", "", "",
 "ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
 "ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
 "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
 "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
 "SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
 "Serialization.Format", "Serialization.Format", "string", "", "", "", "false", "Spark", "false", "", "4", "51", "", "", "", "Serialization.Format", "", "", "",
 "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
 "SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
 "SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
 "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",
 "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",
 "SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",
 "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",
 "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",
 "TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",
 "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",
 "TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",
 "TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",
 "UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
 "URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",
 "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
 "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
 "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
 "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
 "UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
 "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
 "UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
 "UseShowDatabasesQuery", "Use Show Databases Query", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "UseShowDatabasesQuery", "", "", "",
 "UseShowTablesQuery", "Use Show Tables Query", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "UseShowTablesQuery", "", "", "",
 "UseZookeeperDiscovery", "Use Zookeeper Discovery", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "UseZookeeperDiscovery", "", "", "",
 "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
 "WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", "",
 "ZookeeperNamespace", "Zookeeper Namespace", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "ZookeeperNamespace", "", "", "",
 "ZookeeperTimeout", "Zookeeper Timeout", "int", "40", "", "", "false", "", "false", "", "", "99", "", "", "", "ZookeeperTimeout", "", "", "",
                };
            }
            // Never null at this point. If the field was null on entry, the branch above has just
            // assigned the array; otherwise the earlier cached array is returned unchanged.
            return _configuration;
        }
 
        /// <summary>
        /// Created when the type is initialized, but its array is not built until the first
        /// GetPropertyEntries call on it. Code that goes through Instance shares one cached array,
        /// while a separately constructed SparkPropertyCatalog builds and caches its own. Because
        /// this is a plain static field, assigning a new catalog to it changes which object, and so
        /// which cached array, later readers of Instance see.
        /// </summary>
        public static SparkPropertyCatalog Instance = new SparkPropertyCatalog();
  }
}
