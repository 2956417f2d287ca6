/*
 * Supplies a fixed catalog of connection-property descriptions as one flat string array. The rows
 * are written inline with fifteen fields each, one row per property, and then joined end to end in
 * declaration order. A caller finds the k-th property's record at offset 15 × k and reads each
 * field by its position. No state is kept between calls: each call rebuilds the table and returns
 * a new array. The earlier rows carry description text and hold true in their ninth field. The
 * later rows leave the description empty and hold false there.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksAdapter
{
    /// <summary>
    /// Fulfils the ConnectionPropertyProvider contract with one method and declares no fields.
    /// Instances therefore carry no state of their own, and any instance returns the same content.
    /// Being sealed and internal, it cannot be subclassed and is reachable only within this
    /// assembly. To change the catalog, edit the row table inside GetPropertyMetadata; nothing else
    /// in this class holds property data.
    /// </summary>
    internal sealed class PropertyMetadataCatalog : ConnectionPropertyProvider
    {
        /// <summary>
        /// Builds the result in two steps. First it lays out a jagged array of rows, then it
        /// flattens them into a single string array. The array initializer and the list are both
        /// created inside the method, so every call produces fresh objects. A caller that changes
        /// the returned array does not change what the next call returns. Values come back as text
        /// even for int and bool properties, for example "500" for Pagesize and "-1" for MaxRows.
        /// Bool defaults are written as True, true, False or false, so a case-sensitive comparison
        /// would treat them as different values.
        /// </summary>
        public string[] GetPropertyMetadata()
        {
            // Field positions, as the rows use them: 0 is the property key, and 1 is a display
            // label with spaces. 2 is the type: string, int or bool. 3 is the default as text. 4
            // is a comma-separated list of allowed values where one is given, such as
            // NONE,TUNNEL,SOCKS4,SOCKS5 for FirewallType. 5 is the description, and 7 a category
            // such as Firewall, Proxy, Logging, Caching or Schema. 9 is a marker such as PASSWORD
            // or SENSITIVE, and 10 and 11 are numbers, for example 2 and 35 on BrowsableSchemas.
            // 12 is a condition such as FirewallServer=NotEmpty, and 14 a marker such as
            // FILESELECTOR or MULTILINE.
            var properties = new string[][] {
new[]{"BrowsableSchemas", "Browsable Schemas", "string", "", "", "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.", "false", "Schema", "true", "", "2", "35", "", "", ""},
new[]{"CompanyFile", "Company File", "string", "", "", "The name of the CompanyFile to open.", "false", "Authentication", "true", "", "2", "1", "", "", "FILESELECTOR"},
new[]{"CustomFieldMode", "Custom Field Mode", "string", "XML", "XML,JSON", "How custom fields should display.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"DelayAfterClose", "Delay After Close", "string", "", "", "A delay in milliseconds to be applied each time a connection to Reckon is closed.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"FirewallPassword", "Firewall Password", "string", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "FirewallServer=NotEmpty", "", ""},
new[]{"FirewallPort", "Firewall Port", "int", "0", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "FirewallServer=NotEmpty", "", ""},
new[]{"FirewallServer", "Firewall Server", "string", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "true", "", "2", "25", "FirewallType=TUNNEL,SOCKS4,SOCKS5", "", ""},
new[]{"FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", ""},
new[]{"FirewallUser", "Firewall User", "string", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "FirewallServer=NotEmpty", "", ""},
new[]{"IncludeLineItems", "Include Line Items", "bool", "False", "", "Whether or not to request Line Item responses from Reckon when retrieving a base transaction, such as Invoices.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"IncludeLinkedTxns", "Include Linked Txns", "bool", "False", "", "Whether or not to request Linked Transactions from Reckon when retrieving a base transaction, such as Invoices.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"Location", "Location", "string", "", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR"},
new[]{"LogModules", "Log Modules", "string", "", "", "Core modules to be included in the log file.", "false", "Logging", "true", "", "6", "30", "", "", ""},
new[]{"MaxLogFileCount", "Max Log File Count", "int", "-1", "", "A string specifying the maximum file count of log files.", "false", "Logging", "true", "", "11", "30", "Logfile=NotEmpty", "", ""},
new[]{"MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "A string specifying the maximum size in bytes for a log file (for example, 10 MB).", "false", "Logging", "true", "", "10", "30", "Logfile=NotEmpty", "", ""},
new[]{"MaxRows", "Max Rows", "int", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"Other", "Other", "string", "", "", "These hidden properties are used only in specific use cases.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"Pagesize", "Pagesize", "int", "500", "", "The maximum number of results to return per page from Reckon.", "false", "", "true", "", "", "", "", "", ""},
new[]{"Password", "Password", "string", "", "", "A password for the Remote Connector connection.", "false", "Remote", "true", "PASSWORD", "2", "6", "", "", ""},
new[]{"ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "", "4", "26", "ProxyAutoDetect=false", "", ""},
new[]{"ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.", "false", "Proxy", "true", "", "1", "26", "", "", ""},
new[]{"ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "true", "", "10", "26", "ProxyServer=NotEmpty", "", ""},
new[]{"ProxyPassword", "Proxy Password", "string", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "PASSWORD", "6", "26", "ProxyAuthScheme=BASIC,DIGEST,NEGOTIATE,NTLM,PROPRIETARY", "", ""},
new[]{"ProxyPort", "Proxy Port", "int", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "true", "", "3", "26", "ProxyServer=NotEmpty", "", ""},
new[]{"ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "ProxyAutoDetect=false", "", ""},
new[]{"ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "true", "", "7", "26", "ProxyServer=NotEmpty", "", ""},
new[]{"ProxyUser", "Proxy User", "string", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "", "5", "26", "ProxyAuthScheme=BASIC,DIGEST,NEGOTIATE,NTLM,PROPRIETARY", "", ""},
new[]{"PseudoColumns", "Pseudo Columns", "string", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"Readonly", "Readonly", "bool", "false", "", "You can use this property to enforce read-only access to Reckon from the provider.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"SSLServerCert", "SSL Server Cert", "string", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "", "11", "20", "", "", "MULTILINE"},
new[]{"SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"Tables", "Tables", "string", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "true", "", "3", "35", "", "", ""},
new[]{"Timeout", "Timeout", "int", "300", "", "The value in seconds until the timeout error is thrown, canceling the operation.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC"},
new[]{"URL", "URL", "string", "", "", "The URL for the Remote Connector. For example, http://localhost:8166.", "false", "Remote", "true", "", "3", "6", "", "", ""},
new[]{"User", "User", "string", "", "", "A username for the Remote Connector connection.", "false", "Remote", "true", "", "1", "6", "", "", ""},
new[]{"UseRDS", "Use RDS", "bool", "false", "", "Whether the provider will connect using Remote Data Sharing (RDS). Cannot be used together with the Remote Connector.", "false", "", "true", "", "", "99", "", "", ""},
new[]{"Verbosity", "Verbosity", "string", "1", "", "The verbosity level that determines the amount of detail included in the log file.", "false", "Logging", "true", "", "5", "30", "", "", ""},
new[]{"Views", "Views", "string", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "true", "", "4", "35", "", "", ""},
new[]{"ApplicationName", "Application Name", "string", "EvdeFen Reckon Connector", "", "", "false", "Authentication", "false", "", "3", "1", "", "", ""},
new[]{"AutoCache", "Auto Cache", "bool", "false", "", "", "false", "Caching", "false", "", "1", "40", "", "", ""},
new[]{"CacheConnection", "Cache Connection", "string", "", "", "", "false", "Caching", "false", "", "5", "40", "", "", ""},
new[]{"CacheLocation", "Cache Location", "string", "", "", "", "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR"},
new[]{"CacheMetadata", "Cache Metadata", "bool", "false", "", "", "false", "Caching", "false", "", "20", "40", "", "", ""},
new[]{"CacheProvider", "Cache Provider", "string", "", "", "", "false", "Caching", "false", "", "2", "40", "", "", ""},
new[]{"CacheTolerance", "Cache Tolerance", "int", "600", "", "", "false", "Caching", "false", "", "15", "40", "", "", ""},
new[]{"Logfile", "Logfile", "string", "", "", "", "false", "Logging", "false", "", "1", "30", "", "", "FILESELECTOR"},
new[]{"Offline", "Offline", "bool", "false", "", "", "false", "Caching", "false", "", "16", "40", "", "", ""},
new[]{"RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", ""},
new[]{"AllowLoadLocalInfile", "Allow Load Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"AllowLocalInfile", "Allow Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"BooleanAsBit", "Boolean As Bit", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"BooleanColumnSize", "Boolean Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"CacheCommandTimeout", "Cache Command Timeout", "string", "300", "", "", "false", "Caching", "false", "", "50", "40", "", "", ""},
new[]{"CacheOptions", "Cache Options", "string", "", "", "", "false", "Caching", "false", "", "53", "40", "", "", ""},
new[]{"CacheSchema", "Cache Schema", "string", "", "", "", "false", "Caching", "false", "", "25", "40", "", "", ""},
new[]{"CacheStatusConnection", "Cache Status Connection", "string", "", "", "", "false", "Caching", "false", "", "54", "40", "", "", ""},
new[]{"CacheStatusProvider", "Cache Status Provider", "string", "", "", "", "false", "Caching", "false", "", "55", "40", "", "", ""},
new[]{"CacheTransactionSize", "Cache Transaction Size", "string", "", "", "", "false", "Caching", "false", "", "56", "40", "", "", ""},
new[]{"Charset", "Charset", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"CheckPromptMode", "Check Prompt Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"Class", "Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ClientCulture", "Client Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"Culture", "Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", ""},
new[]{"DefaultColumnSize", "Default Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DefaultDecimalScale", "Default Decimal Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DefaultTimestampScale", "Default Timestamp Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DelayAfterOpen", "Delay After Open", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"DisableTelemetry", "Disable Telemetry", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"Driver", "Driver", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EmptyDateValue", "Empty Date Value", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EnabledScriptTypes", "Enabled Script Types", "string", "", "", "", "false", "", "false", "", "", "99", "", "", ""},
new[]{"EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EncAlgo", "Enc Algo", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EncIV", "Enc IV", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EncKey", "Enc Key", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"EncKeyLen", "Enc Key Len", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "string", "False", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "string", "True", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", ""},
new[]{"IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", ""},
new[]{"MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "AuthScheme=Auto,OAuth,OAuth2,OAuthJWT,AzureAD", "", ""},
new[]{"OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", ""},
new[]{"OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", ""},
new[]{"PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", ""},
new[]{"PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR"},
new[]{"PreserveAggregateWhitespace", "Preserve Aggregate Whitespace", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", ""},
new[]{"Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", ""},
new[]{"Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", ""},
new[]{"QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", ""},
new[]{"RemarksReporting", "Remarks Reporting", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "", "false", "Caching", "false", "", "58", "40", "", "", ""},
new[]{"ReplicateInterval", "Replicate Interval", "string", "", "", "", "false", "Caching", "false", "", "59", "40", "", "", ""},
new[]{"ReplicateStartDate", "Replicate Start Date", "string", "", "", "", "false", "Caching", "false", "", "60", "40", "", "", ""},
new[]{"ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SimplifyAggregates", "Simplify Aggregates", "bool", "true", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "", "", "", "", "", "MULTILINE"},
new[]{"SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"UseDefaultAddress", "Use Default Address", "bool", "true", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"UserDefinedViews", "User Defined Views", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "string", "False", "", "", "false", "", "false", "", "", "", "", "", ""},
new[]{"WriteToFile", "Write To File", "string", "", "", "", "false", "", "false", "", "", "", "", "", ""},
            };

            // Collects the flattened fields. It starts with no preset capacity and grows as rows
            // are appended. Its final count is the sum of the row lengths. The positional layout
            // holds only while every row keeps the same length. If one row had fourteen fields,
            // every record after it would start one slot early. A reader stepping by fifteen would
            // then take the next row's key as the previous row's last field.
            var ret = new List<string>();
            // Walks the rows in the order they are written, so that order fixes the order of
            // records in the output. Nothing here sorts the rows or checks keys for repeats. A key
            // written twice would appear twice in the result, and which copy a caller sees would
            // depend on how it searches. An empty row would add nothing and would not shift
            // offsets, but a short or long row would.
            foreach (var p in properties) {
                // Appends this row's fields in their written order, so field j of row k lands at
                // index 15 × k + j. For example, CompanyFile is row 1, and its description, field
                // 5, ends up at 15 × 1 + 5 = 20. Its label is at 16 and its FILESELECTOR marker,
                // field 14, is at 29. BrowsableSchemas, row 0, fills indices 0 through 14 before
                // it.
                ret.AddRange(p);
            }
            // Copies the collected fields into a new array sized exactly to the list's count, then
            // drops the list. The caller receives only this array. The rows' structure is gone, so
            // any grouping back into records has to be rebuilt from the fixed stride of fifteen.
            return ret.ToArray();
        }
    }
}
