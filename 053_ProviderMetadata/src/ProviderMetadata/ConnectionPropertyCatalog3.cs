/*
 * Supplies a fixed table of connection-property metadata as one flat string array, built fresh on
 * every call by the class's only method. The array holds back-to-back records of 19 strings each.
 * Nothing marks where one record ends, so only its position in the array sets its boundaries. No
 * state is kept between calls, and nothing in this code parses, validates or looks up entries; it
 * only hands the raw table to its caller.
 */
using System;

namespace ProviderMetadata {
    /// <summary>
    /// Has no fields and no constructor logic, so every instance behaves the same and returns
    /// identical content. Its whole behavior is the public method below, which supplies the entries
    /// for the IPropertyCatalog it declares.
    /// </summary>
    internal sealed class ConnectionPropertyCatalog3 : IPropertyCatalog {
        /// <summary>
        /// Each record has 19 strings; field f of record k sits at index 19*k + f - 1. In the first
        /// record, index 0 is "APIVersion", 1 is the spaced label "API Version", 2 is the type
        /// word, 3 is the default "202210", and index 19 starts "AutoCache". Field 5 is a comma
        /// list of choices, such as "NONE,TUNNEL,SOCKS4,SOCKS5" for FirewallType, and field 6 is
        /// free text. Field 10 is "", "SENSITIVE" or "PASSWORD". Field 16 repeats field 1 in every
        /// record.
        /// </summary>
        public string[] GetPropertyEntries() {
            // Declared without a value, then given the very array that b refers to. No copy is
            // made, so a and b name one object and the method returns that same object.
            string[] a;
            // The initializer runs on each call, so each caller gets its own new array, and
            // changing it affects no other call. Records whose field 9 is "true" come first, and
            // all of them carry text in field 6. The OAuth token records and the one-line records
            // after them use "false" in field 9, and most leave field 6 empty. Defaults are plain
            // strings even for "int" and "bool" entries, such as "600", "-1", "True", "true" and
            // "False". Their letter case differs from entry to entry.
            string[] b = new string[] {
                "APIVersion", "API Version", "string", "202210", "",
                "The version of the SolroLin Marketing API to be used.",
                "false", "Connection", "true", "", "1", "2", "", "", "", "APIVersion", "", "", "",

                "AutoCache", "Auto Cache", "bool", "false", "",
                "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .",
                "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",

                "BrowsableSchemas", "Browsable Schemas", "string", "", "",
                "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.",
                "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",

                "CacheConnection", "Cache Connection", "string", "", "",
                "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.",
                "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",

                "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\SolroLin Data Provider", "",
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

                "CompanyId", "Company Id", "string", "", "",
                "The company Id of the currently logged on user in the following format urn:li:organization:{thecompanyid}.",
                "true", "Authentication", "true", "SENSITIVE", "2", "1", "", "", "", "CompanyId", "UnrequiredBasic", "urn:li:organization:{thecompanyid}", "",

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

                "Location", "Location", "string", "%APPDATA%\\EvdeFen\\SolroLin Data Provider\\Schema", "",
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

                "OAuthClientId", "OAuth Client Id", "string", "", "",
                "The client Id assigned when you register your application with an OAuth authorization server.",
                "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD CATORDINAL=1", "OAuthClientId", "RequiredBasic", "", "",

                "OAuthClientSecret", "OAuth Client Secret", "string", "", "",
                "The client secret assigned when you register your application with an OAuth authorization server.",
                "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD CATORDINAL=1", "OAuthClientSecret", "RequiredBasic", "", "",

                "Offline", "Offline", "bool", "false", "",
                "Use offline mode to get the data from the cache instead of the live source.",
                "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",

                "Other", "Other", "string", "", "",
                "These hidden properties are used only in specific use cases.",
                "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",

                "Pagesize", "Pagesize", "int", "100", "",
                "The maximum number of results to return per page from SolroLin.",
                "false", "", "true", "", "", "", "", "", "", "Pagesize", "", "", "",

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

                "Readonly", "Readonly", "bool", "false", "",
                "You can use this property to enforce read-only access to SolroLin from the provider.",
                "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",

                "Scope", "Scope", "string", "", "",
                "A specific scope that the user requires the access token.",
                "false", "OAuth", "true", "", "16", "10", "", "", "", "Scope", "", "", "",

                "SSLServerCert", "SSL Server Cert", "string", "", "",
                "The certificate to be accepted from the server when connecting using TLS/SSL.",
                "false", "SSL", "true", "", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",

                "Tables", "Tables", "string", "", "",
                "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.",
                "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",

                "Timeout", "Timeout", "int", "60", "",
                "The value in seconds until the timeout error is thrown, canceling the operation.",
                "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",

                "UserDefinedViews", "User Defined Views", "string", "", "",
                "A filepath pointing to the JSON configuration file containing your custom views.",
                "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",

                "Verbosity", "Verbosity", "string", "1", "",
                "The verbosity level that determines the amount of detail included in the log file.",
                "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",

                "Views", "Views", "string", "", "",
                "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.",
                "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",

                "OAuthAccessToken", "OAuth Access Token", "string", "", "", "",
                "true", "OAuth", "false", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ CATORDINAL=1", "OAuthAccessToken", "", "", "false",

                "OAuthExpiresIn", "OAuth Expires In", "string", "", "", "",
                "false", "OAuth", "false", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "true", "CATORDINAL=1", "OAuthExpiresIn", "", "", "false",

                "OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "",
                "false", "OAuth", "false", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "true", "CATORDINAL=1", "OAuthRefreshToken", "", "", "false",

                "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "",
                "false", "OAuth", "false", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "true", "CATORDINAL=1", "OAuthTokenTimestamp", "", "", "",

                "OAuthVerifier", "OAuth Verifier", "string", "", "", "",
                "false", "OAuth", "false", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "CATORDINAL=1", "OAuthVerifier", "", "", "false",

                "PseudoColumns", "Pseudo Columns", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
                "RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "",
                "AllowLoadLocalInfile", "Allow Load Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "AllowLoadLocalInfile", "", "", "",
                "AllowLocalInfile", "Allow Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "AllowLocalInfile", "", "", "",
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
                "CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",
                "CustomizedLog", "Customized Log", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",
                "Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",
                "DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",
                "DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",
                "DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",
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
                "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",
                "EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",
                "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnablePowerBICriteriaModifier", "", "", "",
                "EncAlgo", "Enc Algo", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncAlgo", "", "", "",
                "EncIV", "Enc IV", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncIV", "", "", "",
                "EncKey", "Enc Key", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKey", "", "", "",
                "EncKeyLen", "Enc Key Len", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKeyLen", "", "", "",
                "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "string", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ExcludeEmbeddedSchemas", "", "", "",
                "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "string", "True", "", "", "false", "", "false", "", "", "", "", "", "", "ExecuteStoredProcForSchema", "", "", "",
                "FetchSize", "Fetch Size", "int", "", "", "", "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",
                "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
                "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
                "HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
                "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
                "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",
                "IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",
                "IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",
                "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",
                "Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",
                "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",
                "JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",
                "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
                "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
                "MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
                "MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",
                "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
                "MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
                "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",
                "OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",
                "OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",
                "OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",
                "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",
                "OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",
                "OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",
                "OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",
                "Password", "Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "Password", "", "", "",
                "PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",
                "PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",
                "PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",
                "Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",
                "ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",
                "PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",
                "Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",
                "QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",
                "RemarksReporting", "Remarks Reporting", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",
                "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",
                "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",
                "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "", "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",
                "ReplicateInterval", "Replicate Interval", "string", "", "", "", "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",
                "ReplicateStartDate", "Replicate Start Date", "string", "", "", "", "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",
                "ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",
                "ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
                "ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
                "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
                "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
                "SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
                "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
                "SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
                "SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
                "State", "State", "string", "", "", "", "false", "OAuth", "false", "PASSWORD", "18", "10", "", "", "", "State", "", "", "",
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
                "User", "User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "User", "", "", "",
                "UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
                "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
                "UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
                "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "string", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", ""
            };
            // Every record must keep exactly 19 strings, including its trailing empty ones, so the
            // length stays a multiple of 19. A record with 18 or 20 strings would shift the fields
            // of every record after it. Field 8 holds a group label and field 12 a number that
            // goes with it, for example Caching with 40, Firewall with 25, Proxy with 26, Logging
            // with 30 and OAuth with 10. Field 11 is a smaller number that differs between entries
            // in one group, such as 1 for FirewallType and 5 for FirewallPassword. Unlabeled
            // records leave field 12 as "99" or "".
            a = b;
            return a;
        }
    }
}
