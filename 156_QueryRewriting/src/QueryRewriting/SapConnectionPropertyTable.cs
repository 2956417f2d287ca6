/*
 * Supplies a fixed, flat table of string metadata about connection settings through the
 * IListProvider GetList method. The table is built on the first call and the same array is handed
 * back on every later call. The array is one long run of strings that reads as rows of 19 entries,
 * each row starting with a setting name and a spaced display form of it. A consumer therefore has
 * to step through it in strides of 19 rather than treat each element on its own. The private rows
 * field is the only state: it starts null, is filled once by GetList and is not cleared
 * afterwards. The static Default instance gives callers one shared object, so callers that go
 * through it read the same array.
 */
using System;
using System.Linq;

namespace QueryRewriting
{
    /// <summary>
    /// Each row here carries more than its key columns. Index 12 is blank or holds a condition that
    /// names another row, such as Host's 'ConnectionScheme=ApplicationServer' and Group's
    /// 'ConnectionScheme=GroupServer'. Both of those values appear in ConnectionScheme's index-4
    /// list 'ApplicationServer,GroupServer'. Index 14 holds words such as 'FOLDERSELECTOR',
    /// 'FILESELECTOR' or 'MULTILINE', or is blank. Index 16 reads 'RequiredBasic' on rows such as
    /// Client, Host, Group and RFCURL. Every instance builds an equal table but holds its own
    /// array, so sharing Default keeps a single copy in memory.
    /// </summary>
    internal sealed class SapConnectionPropertyTable : IListProvider
    {
        /// <summary>
        /// Cache for the built table; null means GetList has not run yet on this instance. Index 6
        /// of each row is 'true' or 'false'; it is 'true' on Client, ConnectionScheme,
        /// ConnectionType, Host, Password, SAPEdition, SystemNumber and User. Index 7 is a group
        /// word such as 'Authentication', 'Security', 'Caching', 'Logging' or 'Proxy', or is blank.
        /// Index 8 is 'true' from BAPINameSeparator through X509Certificate and 'false' from
        /// AutoCache onward. Index 9 is 'PASSWORD', 'SENSITIVE' or blank. Index 11 mostly follows
        /// the group: '1' beside Authentication, '6' beside Security, '40' beside Caching, and '99'
        /// or blank beside a blank group.
        /// </summary>
        private string[] rows;

        /// <summary>
        /// Returns the table, building it lazily. The first call allocates the whole literal. Every
        /// later call costs one null check and returns the identical reference, so a caller may
        /// keep that reference. Callers read the result in strides of 19: for row r, the key is at
        /// r*19 and its type word is at r*19+2. The returned array is the cached one, not a copy,
        /// so a caller that writes into it changes what later calls on this instance return. No
        /// lock guards the check. If two threads make the first call together, each may build and
        /// store its own array, and the later store stays in the field.
        /// </summary>
        public string[] GetList()
        {
            string[] result;
            // The test is on null only. Any non-null array already in rows counts as loaded and is
            // returned unchanged, even if it were empty.
            bool notLoaded = this.rows == null;
            // On the loaded path this whole block is skipped, so no second array is allocated.
            if (notLoaded)
            {
                // target is just another reference to this instance, so storing through it below
                // has the same effect as assigning this.rows directly.
                SapConnectionPropertyTable target = this;
                // The literal is laid out row-major, so entry p of row r sits at index r*19+p.
                // Index 0 is the key and index 1 is a spaced label. Index 2 is a type word:
                // 'string', 'bool' or 'int'. Index 3 is a value such as '_', 'UTF-8', '60' or
                // '-1', or blank. Index 4 is a comma list of choices or blank, and index 5 is
                // prose text or blank. Index 15 repeats the key. Example: row 0 is
                // BAPINameSeparator, with 'string' at index 2 and '_' at index 3. Row 1 starts at
                // index 19 with BrowsableSchemas, and its key repeats at 19+15=34.
                string[] table = new string[]
                {
                    "BAPINameSeparator", "BAPI Name Separator", "string", "_", "", "A prefix used to differentiate columns in a query result that originated in different tables, but have the same name. Each of these columns is given a prefix consisting of the name its containing table, followed by the character(s) specified in this connection property.", "false", "", "true", "", "", "99", "", "", "", "BAPINameSeparator", "", "", "",
                    "BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
                    "Charset", "Charset", "string", "UTF-8", "", "The system code page to use when converting SAP Unicode byte arrays to strings.", "false", "", "true", "", "", "99", "", "", "", "Charset", "", "", "",
                    "CheckDecimalNotation", "Check Decimal Notation", "bool", "False", "", "Specifies whether to read decimal values using the decimal notation specified in the user profile of the connected SAP user.", "false", "", "true", "", "", "99", "", "", "", "CheckDecimalNotation", "", "", "",
                    "Client", "Client", "string", "", "", "The name of the SAP client, among those in the targeted SAP installation, that you want to connect to.", "true", "Authentication", "true", "", "8", "1", "", "", "", "Client", "RequiredBasic", "", "",
                    "ConnectionScheme", "Connection Scheme", "string", "ApplicationServer", "ApplicationServer,GroupServer", "Specifies whether to connect to an SAP system with a message server (GroupServer) or without one (ApplicationServer).", "true", "Authentication", "true", "", "3", "1", "ConnectionType=Classic,Classic_Unicode,NetWeaver,JCo", "", "", "ConnectionScheme", "RequiredBasic", "", "",
                    "ConnectionType", "Connection Type", "string", "NetWeaver", "Classic,Classic_Unicode,NetWeaver,Soap", "The method used to connect to SAP ERP data.", "true", "Authentication", "true", "", "2", "1", "", "", "", "ConnectionType", "RequiredBasic", "", "",
                    "CustomTableFilter", "Custom Table Filter", "string", "", "", "Specifies which SAP ERP tables are displayed as views when the TableMode is set to 'Custom'.", "false", "", "true", "", "", "99", "", "", "", "CustomTableFilter", "", "", "",
                    "Destination", "Destination", "string", "", "", "The name of a destination, defined in a local saprfc.ini or sapnwrfc.ini file. When this connection property is set, the connection details embedded in this destination are used to connect.", "false", "", "true", "", "", "99", "", "", "", "Destination", "", "", "",
                    "EndianType", "Endian Type", "string", "Auto", "Auto,Big,Little", "The endian type of your SAP server.", "false", "", "true", "", "", "99", "", "", "", "EndianType", "", "", "",
                    "GatewayHost", "Gateway Host", "string", "", "", "The gateway host you want to connect to.", "false", "", "true", "", "", "99", "", "", "", "GatewayHost", "", "", "",
                    "GatewayService", "Gateway Service", "string", "", "", "The port used to connect to the SAP Gateway server specified in the GatewayHost connection property.", "false", "", "true", "", "", "99", "", "", "", "GatewayService", "", "", "",
                    "GenerateSchemaFiles", "Generate Schema Files", "string", "Never", "Never,OnUse,OnStart", "Determines how and when schema files are generated.", "false", "", "true", "", "", "99", "", "", "", "GenerateSchemaFiles", "", "", "",
                    "Group", "Group", "string", "", "", "The Logon Group on your message server to which the current user belongs.", "false", "Authentication", "true", "", "11", "1", "ConnectionScheme=GroupServer", "", "", "Group", "RequiredBasic", "", "",
                    "Host", "Host", "string", "", "", "Host name of the target SAP system.", "true", "Authentication", "true", "", "4", "1", "ConnectionScheme=ApplicationServer", "", "", "Host", "RequiredBasic", "", "",
                    "IncludeMetadataDescription", "Include Metadata Description", "string", "Columns", "NONE,Columns,Tables,TablesAndColumns", "Controls whether the provider retrieves descriptions for tables, columns, or both from SAP metadata.", "false", "", "true", "", "", "99", "", "", "", "IncludeMetadataDescription", "", "", "",
                    "InitialValueMode", "Initial Value Mode", "string", "Null", "Null,InitialValue", "Controls whether empty column values are displayed as NULL or an initial (non-NULL) value.", "false", "", "true", "", "", "99", "", "", "", "InitialValueMode", "", "", "",
                    "Language", "Language", "string", "EN", "", "The ISO 639-1 language code used by your SAP system.", "false", "", "true", "", "", "99", "", "", "", "Language", "", "", "",
                    "Location", "Location", "string", "", "", "The path where generated schema files are placed.", "false", "", "true", "", "", "99", "", "", "FOLDERSELECTOR", "Location", "", "", "",
                    "MapNUMCToVarchar", "Map NUMC To Varchar", "bool", "true", "", "Specifies whether to map SAP table fields of NUMC and ACCP types to Varchar type.", "false", "", "true", "", "", "99", "", "", "", "MapNUMCToVarchar", "", "", "",
                    "MapRAWToVarchar", "Map RAW To Varchar", "bool", "false", "", "Specifies whether to map the SAP RAW and LRAW types to Varchar type.", "false", "", "true", "", "", "99", "", "", "", "MapRAWToVarchar", "", "", "",
                    "MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum number of rows returned for queries that do not include either aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
                    "MessageServer", "Message Server", "string", "", "", "The host name or IP address of the message server (central load balancing server) you want to use to connect to SAP data.", "false", "Authentication", "true", "", "10", "1", "ConnectionScheme=GroupServer", "", "", "MessageServer", "RequiredBasic", "", "",
                    "MessageServerService", "Message Server Service", "string", "", "", "The name of the service where the message server specified in the MessageServer connection property can be reached.", "false", "Authentication", "true", "", "15", "1", "ConnectionScheme=GroupServer", "", "", "MessageServerService", "RequiredBasic", "", "",
                    "Pagesize", "Pagesize", "string", "", "", "The maximum number of records per page the provider returns when requesting data from SAP ERP. Only used for SAP tables.", "false", "", "true", "", "", "99", "", "", "", "Pagesize", "", "", "",
                    "PaginationScheme", "Pagination Scheme", "string", "Default", "Default,Key,MaxRows", "Determines how to handle the pagination query.", "false", "", "true", "", "", "99", "", "", "", "PaginationScheme", "", "", "",
                    "Password", "Password", "string", "", "", "The password used to authenticate to the SAP system.", "true", "Authentication", "true", "PASSWORD", "7", "1", "", "", "", "Password", "RequiredBasic", "", "",
                    "PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns, expressed as a string in the format 'TableName=ColumnName;TableName=ColumnName'.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
                    "QueryMode", "Query Mode", "string", "None", "None,Global,Local,All", "Determines which SAP Queries are displayed as views, if any.", "false", "", "true", "", "", "99", "", "", "", "QueryMode", "", "", "",
                    "ReadTableDelimiter", "Read Table Delimiter", "string", "", "", "The delimiter used by the read table function specified in the ReadTableFunction connection property.", "false", "", "true", "", "", "99", "", "", "", "ReadTableDelimiter", "", "", "",
                    "ReadTableFunction", "Read Table Function", "string", "RFC_READ_TABLE", "", "The function to use for reading table data.", "false", "", "true", "", "", "99", "", "", "", "ReadTableFunction", "", "", "",
                    "RFCURL", "RFCURL", "string", "", "", "The URL of the SOAP interface you want to use to connect to SAP.", "false", "Authentication", "true", "", "13", "1", "ConnectionType=SOAP", "", "", "RFCURL", "RequiredBasic", "", "",
                    "SAPEdition", "SAP Edition", "string", "OnPremise", "OnPremise", "The edition of SAP you want to use.", "true", "", "true", "", "1", "1", "", "", "", "SAPEdition", "RequiredBasic", "", "",
                    "SNCLibPath", "SNC Lib Path", "string", "", "", "An optional input detailing the path and file name of the SAP cryptographic library.", "false", "Security", "true", "", "5", "6", "SNCMode=true", "", "FILESELECTOR", "SNCLibPath", "", "", "",
                    "SNCMode", "SNC Mode", "bool", "false", "", "Specifies whether to use Secure Network Communications (SNC).", "false", "Security", "true", "", "1", "6", "", "", "", "SNCMode", "", "", "",
                    "SNCName", "SNC Name", "string", "", "", "An optional input with the name of your SNC connection.", "false", "Security", "true", "", "2", "6", "SNCMode=true", "", "", "SNCName", "", "", "",
                    "SNCPartnerName", "SNC Partner Name", "string", "", "", "The SNC name of the SAP instance you want to connect to.", "false", "Security", "true", "", "4", "6", "SNCMode=true", "", "", "SNCPartnerName", "", "", "",
                    "SNCQop", "SNC Qop", "string", "", "", "The quality of protection for your SNC connection.", "false", "Security", "true", "", "3", "6", "SNCMode=true", "", "", "SNCQop", "", "", "",
                    "SNCSSO", "SNCSSO", "string", "1", "0,1", "Specifies whether to connect via the SAP SSO (using the Secure Login Library).", "false", "Security", "true", "", "6", "6", "SNCMode=true", "", "", "SNCSSO", "", "", "",
                    "SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
                    "StoredProcedureFilter", "Stored Procedure Filter", "string", "BAPI*", "", "A filter controlling which function modules are reported as stored procedures.", "false", "", "true", "", "", "99", "", "", "", "StoredProcedureFilter", "", "", "",
                    "SupportServerSideCount", "Support Server Side Count", "bool", "false", "", "Enables server-side execution of the COUNT function in supported SAP installations.", "false", "", "true", "", "", "99", "", "", "", "SupportServerSideCount", "", "", "",
                    "SystemId", "System Id", "string", "", "", "The System Id or R3Name of the message server specified in the MessageServer connection property.", "false", "Authentication", "true", "", "12", "1", "ConnectionScheme=GroupServer", "", "", "SystemId", "RequiredBasic", "", "",
                    "SystemNumber", "System Number", "string", "0", "", "The instance number associated with the server specified in the Host connection property.", "true", "Authentication", "true", "", "5", "1", "ConnectionScheme=ApplicationServer", "", "", "SystemNumber", "RequiredBasic", "", "",
                    "TableMode", "Table Mode", "string", "TransparentApplication", "TransparentApplication,TransparentCustomer,TransparentSystem,Pooled,Cluster,InternalTable,View,AppendTable,All,None,Custom", "Specifies which SAP ERP tables are displayed as views.", "false", "", "true", "", "", "99", "", "", "", "TableMode", "", "", "",
                    "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "false", "", "Specifies whether or not throws an exception if there is no rows updated.", "false", "", "true", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",
                    "Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",
                    "TrimStrings", "Trim Strings", "string", "TrimAll", "TrimLeft,TrimRight,TrimAll,None", "Specifies which, if any, leading and trailing whitespaces are omitted from varchar columns.", "false", "", "true", "", "", "99", "", "", "", "TrimStrings", "", "", "",
                    "UseInternalNames", "Use Internal Names", "bool", "false", "", "Specifies whether to use the internal names of columns in query results rather than the display name.", "false", "", "true", "", "", "99", "", "", "", "UseInternalNames", "", "", "",
                    "UseLabels", "Use Labels", "string", "NONE", "NONE,Columns,Tables,TablesAndColumns", "Controls whether the human-readable names or internal names of tables and columns are displayed in query results.", "false", "", "true", "", "", "99", "", "", "", "UseLabels", "", "", "",
                    "User", "User", "string", "", "", "The user that is authenticating to the SAP system.", "true", "Authentication", "true", "", "6", "1", "", "", "", "User", "RequiredBasic", "", "",
                    "UseSimpleNames", "Use Simple Names", "bool", "False", "", "Specifies whether or not simple names should be used for tables and columns.", "false", "", "true", "", "", "", "", "", "", "UseSimpleNames", "", "", "",
                    "UseUnicodeRFC", "Use Unicode RFC", "bool", "true", "", "Specifies whether to use the RFC_GET_UNICODE_STRUCTURE function module to get structure information.", "false", "", "true", "", "", "99", "", "", "", "UseUnicodeRFC", "", "", "",
                    "Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",
                    "WhitespaceToNull", "Whitespace To Null", "bool", "false", "", "Specifies whether to return string fields with an empty value as null.", "false", "", "true", "", "", "99", "", "", "", "WhitespaceToNull", "", "", "",
                    "X509Certificate", "X509Certificate", "string", "", "", "The X509 certificate used for login as an alternative to logging in with User and Password.", "false", "Authentication", "true", "", "9", "1", "", "", "FILESELECTOR", "X509Certificate", "", "", "",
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
                    "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM", "", "false", "Proxy", "false", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
                    "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "", "false", "Proxy", "false", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
                    "ProxyExceptions", "Proxy Exceptions", "string", "", "", "", "false", "Proxy", "false", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
                    "ProxyPassword", "Proxy Password", "string", "", "", "", "false", "Proxy", "false", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
                    "ProxyPort", "Proxy Port", "int", "80", "", "", "false", "Proxy", "false", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
                    "ProxyServer", "Proxy Server", "string", "", "", "", "false", "Proxy", "false", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
                    "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "", "false", "Proxy", "false", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
                    "ProxyUser", "Proxy User", "string", "", "", "", "false", "Proxy", "false", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
                    "RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "",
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
                    "Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",
                    "DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",
                    "DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",
                    "DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",
                    "DecimalRoundingMode", "Decimal Rounding Mode", "string", "HalfEven", "HalfEven,HalfUp", "", "false", "", "false", "", "", "", "", "", "", "DecimalRoundingMode", "", "", "",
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
                    "FetchSize", "Fetch Size", "int", "", "", "", "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",
                    "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
                    "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
                    "HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
                    "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
                    "IgnoreInvalidDates", "Ignore Invalid Dates", "bool", "false", "", "", "false", "", "false", "", "0", "99", "", "", "", "IgnoreInvalidDates", "", "", "",
                    "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",
                    "IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",
                    "IncludeSpResultColumns", "Include Sp Result Columns", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSpResultColumns", "", "", "",
                    "IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",
                    "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",
                    "Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",
                    "JavaTrustStorePassword", "Java Trust Store Password", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePassword", "", "", "",
                    "JavaTrustStorePath", "Java Trust Store Path", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePath", "", "", "",
                    "JavaTrustStoreProvider", "Java Trust Store Provider", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreProvider", "", "", "",
                    "JavaTrustStoreType", "Java Trust Store Type", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreType", "", "", "",
                    "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",
                    "JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",
                    "LangCodeFormat", "Lang Code Format", "string", "SAP", "", "", "false", "", "false", "", "0", "99", "", "", "", "LangCodeFormat", "", "", "",
                    "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
                    "LogSapData", "Log Sap Data", "bool", "true", "", "", "false", "", "false", "", "0", "99", "", "", "", "LogSapData", "", "", "",
                    "MaxBinarySize", "Max Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",
                    "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
                    "MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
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
                    "PlatformSSLValidatorMode", "Platform SSL Validator Mode", "string", "ChainAndHostname", "ChainAndHostname,ChainOnly,None", "", "false", "", "false", "", "", "", "", "", "", "PlatformSSLValidatorMode", "", "", "",
                    "PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",
                    "PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",
                    "PreferredTimeFormats", "Preferred Time Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredTimeFormats", "", "", "",
                    "PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",
                    "Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",
                    "ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",
                    "PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",
                    "Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",
                    "QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",
                    "QueryEngineMode", "Query Engine Mode", "string", "CaseInsensitive", "CaseInsensitive,CaseSensitive", "", "false", "", "false", "", "", "", "", "", "", "QueryEngineMode", "", "", "",
                    "Readonly", "Readonly", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "",
                    "RefreshMetadataOnSchemaDiscovery", "Refresh Metadata On Schema Discovery", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "RefreshMetadataOnSchemaDiscovery", "", "", "",
                    "RemarksReporting", "Remarks Reporting", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",
                    "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",
                    "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",
                    "ReplaceInvalidValuesWithNull", "Replace Invalid Values With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidValuesWithNull", "", "", "",
                    "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "", "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",
                    "ReplicateInterval", "Replicate Interval", "string", "", "", "", "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",
                    "ReplicateStartDate", "Replicate Start Date", "string", "", "", "", "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",
                    "ReportMetadataExceptions", "Report Metadata Exceptions", "string", "None", "None,Fatal,All", "", "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",
                    "ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
                    "ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
                    "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
                    "RFCReadTableOptions", "RFC Read Table Options", "string", "USE_ET_DATA_4_RETURN", "", "", "false", "", "false", "", "", "99", "", "", "", "RFCReadTableOptions", "", "", "",
                    "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
                    "SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
                    "Serialization.Format", "Serialization.Format", "string", "", "", "", "false", "Spark", "false", "", "4", "51", "", "", "", "Serialization.Format", "", "", "",
                    "ServerTimeZone", "Server Time Zone", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "ServerTimeZone", "", "", "",
                    "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
                    "SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
                    "SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
                    "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",
                    "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",
                    "SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",
                    "SupportOrsInQuery", "Support Ors In Query", "bool", "false", "", "", "false", "", "false", "", "0", "99", "", "", "", "SupportOrsInQuery", "", "", "",
                    "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",
                    "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",
                    "TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",
                    "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",
                    "TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",
                    "TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",
                    "UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
                    "URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "2", "1", "", "", "", "URL", "", "", "",
                    "UseAdvancedReplication", "Use Advanced Replication", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "UseAdvancedReplication", "", "", "",
                    "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
                    "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
                    "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
                    "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
                    "UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
                    "UserId", "User Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserId", "", "", "",
                    "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
                    "UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
                    "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
                    "WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", ""
                };
                // The field is assigned only after the whole literal exists, so a reader never
                // sees a partly filled table through rows. The key ThrowsKeyNotFound occurs twice
                // in this literal. The first copy has description text and 'true' at index 8; the
                // later copy has a blank description and 'false' at index 8. Anything that walks
                // the whole array meets both rows.
                target.rows = table;
            }
            // Both the fresh and the cached path end here, so every call returns through one read
            // of the field. That read is non-null, because the branch above fills the field
            // whenever it was null.
            result = this.rows;
            return result;
        }

        /// <summary>
        /// Does nothing, and rows stays null until the first GetList call. Creating an instance is
        /// cheap and allocates no table up front.
        /// </summary>
        public SapConnectionPropertyTable()
        {
        }

        /// <summary>
        /// Shared instance, created when the class is first initialized. It is a plain public
        /// static field rather than readonly, so any code that can see this class can replace it.
        /// Callers that saved the old instance, or an array it returned, keep using those objects.
        /// </summary>
        public static SapConnectionPropertyTable Default = new SapConnectionPropertyTable();
    }
}
