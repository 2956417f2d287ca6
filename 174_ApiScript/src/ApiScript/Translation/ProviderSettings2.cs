/*
 * Builds a flat table of connection-setting descriptions, stored as consecutive strings with one
 * row per setting, and shares it through a static instance. GetDefinitions fills the private array
 * on its first call and returns that same array on later calls, so each object builds the table
 * once. The table is read by position. Rows have no delimiter, so finding a setting means stepping
 * through the array by the row width; the AuthDatabase row, for instance, holds 19 strings. Apart
 * from these members, the class relies on its base type.
 */
namespace ApiScript.Translation
{
    /// <summary>
    /// Sealed, so no subclass can change GetDefinitions or the cache field. The public constructor
    /// still allows objects other than Instance. Each such object builds and caches its own table
    /// on first use.
    /// </summary>
    internal sealed class ProviderSettings2 : ConnectionSettingsBase
    {
        /// <summary>
        /// Null until the first GetDefinitions call, then holds the whole table for the life of the
        /// object. Nothing in the class resets or rebuilds it. After the first build, its contents
        /// change only if a caller writes into the returned array.
        /// </summary>
        private string[] definitions;

        /// <summary>
        /// Returns the full definition table, building it only while the cache is null. Slot order,
        /// traced on the Compression row: key "Compression", label "Compression", type "string",
        /// default "None", choices "None,Snappy,Zlib", then the description. Compression is the
        /// fifth row, so with 19-string rows its key sits at index 4*19 = 76, its default at 79 and
        /// its choices at 80. Type words include "int" and "bool", but every default is text. Bool
        /// defaults mix "true", "True", "false" and "False", and rows such as ConvertDatetimeToGMT
        /// and FetchSize have an empty default. Converting code must therefore accept mixed case
        /// and empty strings.
        /// </summary>
        public string[] GetDefinitions()
        {
            // This null check is the only guard, and there is no lock. Two threads making the
            // first call together can each build an array, and the last assignment is the one
            // kept. Both arrays hold the same contents, because the initializer is a fixed list of
            // literals.
            if (definitions == null)
            {
                // Slots as the rows show them. The first is the key, the second a spaced label,
                // the third a type word, the fourth a default and the fifth an optional
                // comma-separated choice list. The sixth is a description, the seventh and ninth
                // are true/false words, the eighth a group word such as "SSH", the tenth a marker
                // like "PASSWORD", and the eleventh and twelfth numeric strings. The thirteenth
                // may hold a "Key=value,value" condition naming another row, as in Password. The
                // fifteenth holds editor words such as "MULTILINE". A new row must fill every
                // slot, empty ones included, or every later row shifts out of alignment.
                definitions = new string[]
                {
                    "AuthDatabase", "Auth Database", "string", "", "", "The name of the MongoDB database for authentication.", "false", "Authentication", "true", "", "10", "1", "", "", "", "AuthDatabase", "UnRequiredBasic", "", "",
                    "AuthScheme", "Auth Scheme", "string", "NONE", "MONGODB-CR,SCRAM-SHA-1,SCRAM-SHA-256,PLAIN,GSSAPI,X509,NONE", "The authentication mechanism that MongoDB will use to authenticate the connection.", "false", "Authentication", "true", "", "2", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",
                    "BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
                    "BuiltInColumnMapping", "Built In Column Mapping", "string", "", "", "A list of column name mappings for MongoDB's built-in columns.", "false", "", "true", "", "", "99", "", "", "", "BuiltInColumnMapping", "", "", "",
                    "Compression", "Compression", "string", "None", "None,Snappy,Zlib", "Specify the compression method. Compression is not enabled when it is None.", "false", "", "true", "", "", "99", "", "", "", "Compression", "", "", "",
                    "Database", "Database", "string", "", "", "The name of the MongoDB database.", "true", "Authentication", "true", "", "7", "1", "", "", "", "Database", "UnRequiredBasic", "", "",
                    "DataModel", "Data Model", "string", "DOCUMENT", "DOCUMENT,RELATIONAL", "By default, the provider will not automatically discover the metadata for a child table as its own distinct table. To enable this functionality, set DataModel to Relational .", "false", "", "true", "", "", "99", "", "", "", "DataModel", "", "", "",
                    "DNSServer", "DNS Server", "string", "", "", "Specify the DNS server when resolving MongoDB seed list.", "false", "Authentication", "true", "", "14", "1", "", "", "", "DNSServer", "UnRequiredBasic", "", "",
                    "FirewallPassword", "Firewall Password", "string", "", "", "Specifies the password of the user account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
                    "FirewallPort", "Firewall Port", "int", "0", "", "Specifies the TCP port to be used for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
                    "FirewallServer", "Firewall Server", "string", "", "", "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
                    "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
                    "FirewallUser", "Firewall User", "string", "", "", "Identifies the user ID of the account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
                    "FlattenArrays", "Flatten Arrays", "string", "", "", "By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.", "false", "", "true", "", "", "99", "", "", "", "FlattenArrays", "", "", "",
                    "FlattenObjects", "Flatten Objects", "bool", "true", "", "Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.", "false", "", "true", "", "", "99", "", "", "", "FlattenObjects", "", "", "",
                    "GenerateSchemaFiles", "Generate Schema Files", "string", "Never", "Never,OnUse,OnStart,OnCreate", "Indicates the user preference as to when schemas should be generated and saved.", "false", "", "true", "", "", "99", "", "", "", "GenerateSchemaFiles", "", "", "",
                    "KerberosKDC", "Kerberos KDC", "string", "", "", "The Kerberos Key Distribution Center (KDC) service used to authenticate the user.", "false", "Kerberos", "true", "", "5", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosKDC", "RequiredBasic", "", "",
                    "KerberosKeytabFile", "Kerberos Keytab File", "string", "", "", "The Keytab file containing your pairs of Kerberos principals and encrypted keys.", "false", "Kerberos", "true", "", "20", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosKeytabFile", "UnrequiredBasic", "", "",
                    "KerberosRealm", "Kerberos Realm", "string", "", "", "The Kerberos Realm used to authenticate the user.", "false", "Kerberos", "true", "", "10", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosRealm", "RequiredBasic", "", "",
                    "KerberosServiceKDC", "Kerberos Service KDC", "string", "", "", "The Kerberos KDC of the service.", "false", "Kerberos", "true", "", "30", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosServiceKDC", "", "", "",
                    "KerberosServiceRealm", "Kerberos Service Realm", "string", "", "", "The Kerberos realm of the service.", "false", "Kerberos", "true", "", "25", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosServiceRealm", "", "", "",
                    "KerberosSPN", "Kerberos SPN", "string", "", "", "The service principal name (SPN) for the Kerberos Domain Controller.", "false", "Kerberos", "true", "", "15", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosSPN", "RequiredBasic", "", "",
                    "KerberosTicketCache", "Kerberos Ticket Cache", "string", "", "", "The full file path to an MIT Kerberos credential cache file.", "false", "Kerberos", "true", "", "35", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosTicketCache", "UnrequiredBasic", "", "",
                    "KerberosUser", "Kerberos User", "string", "", "", "The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.", "false", "Kerberos", "true", "", "15", "15", "AuthScheme=Kerberos,GSSAPI", "", "", "KerberosUser", "RequiredBasic", "", "",
                    "Location", "Location", "string", "%APPDATA%\\EvdeFen\\MongoDB Data Provider\\Schema", "", "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
                    "Logfile", "Logfile", "string", "", "", "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
                    "LogModules", "Log Modules", "string", "", "", "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
                    "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
                    "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
                    "MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
                    "NoCursorTimeout", "No Cursor Timeout", "bool", "false", "", "The server normally times out idle cursors after an inactivity period (10 minutes) to prevent excess memory use. Set this option to prevent that.", "false", "", "true", "", "", "99", "", "", "", "NoCursorTimeout", "", "", "",
                    "Other", "Other", "string", "", "", "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
                    "Pagesize", "Pagesize", "int", "4096", "", "Specifies the maximum number of results to return from MongoDB, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.", "false", "", "true", "", "", "", "", "", "", "Pagesize", "", "", "",
                    "Password", "Password", "string", "", "", "Specifies the password of the authenticating user account.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=MONGODB-CR,SCRAM-SHA-1,SCRAM-SHA-256,PLAIN,X509", "", "", "Password", "RequiredBasic", "", "true",
                    "Port", "Port", "string", "27017", "", "The port for the MongoDB database.", "true", "Authentication", "true", "", "4", "1", "", "", "", "Port", "RequiredBasic", "", "",
                    "PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
                    "QueryPassthrough", "Query Passthrough", "bool", "False", "", "This option passes the query to MongoDB as-is.", "false", "", "true", "", "", "99", "", "", "", "QueryPassthrough", "", "", "",
                    "Readonly", "Readonly", "bool", "false", "", "Toggles read-only access to MongoDB from the provider.", "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",
                    "ReadPreference", "Read Preference", "string", "primary", "primary,primaryPreferred,secondary,secondaryPreferred,nearest", "Set this to a strategy for reading from a replica set. Accepted values are primary, primaryPreferred, secondary, secondaryPreferred, and nearest.", "false", "", "true", "", "", "99", "", "", "", "ReadPreference", "", "", "",
                    "ReadPreferenceTags", "Read Preference Tags", "string", "", "", "Use this property to target a replica set member or members that are associated with tags.", "false", "", "true", "", "", "99", "", "", "", "ReadPreferenceTags", "", "", "",
                    "ReplicaSet", "Replica Set", "string", "", "", "This property allows you to specify multiple servers in addition to the one configured in Server and Port . Specify both a server name and port; separate servers with a comma.", "false", "Authentication", "true", "", "11", "1", "", "", "", "ReplicaSet", "UnRequiredBasic", "e.g. 'server_url_1:27017,server_url_2:27017,...'", "",
                    "RowScanDepth", "Row Scan Depth", "int", "100", "", "The maximum number of rows to scan to look for the columns available in a table.", "false", "", "true", "", "", "", "", "", "", "RowScanDepth", "", "", "",
                    "RTK", "RTK", "string", "", "", "Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.", "true", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",
                    "Server", "Server", "string", "localhost", "", "The host name or IP address of the server hosting the MongoDB database.", "true", "Authentication", "true", "", "3", "1", "", "", "", "Server", "RequiredBasic", "", "",
                    "ServiceKind", "Service Kind", "string", "MongoDB", "MongoDB,DocumentDB", "Specify the kind of service.", "false", "", "true", "", "", "99", "", "", "", "ServiceKind", "", "", "",
                    "SlaveOK", "Slave OK", "bool", "false", "", "This property sets whether the provider is allowed to read from secondary (slave) servers.", "false", "", "true", "", "", "99", "", "", "", "SlaveOK", "", "", "",
                    "SSHAuthMode", "SSH Auth Mode", "string", "Password", "None,Password,Public_Key", "The authentication method used when establishing an SSH Tunnel to the service.", "false", "SSH", "true", "", "1", "21", "", "", "", "SSHAuthMode", "", "", "",
                    "SSHClientCert", "SSH Client Cert", "string", "", "", "A certificate to be used for authenticating the SSHUser.", "false", "SSH", "true", "SENSITIVE", "2", "21", "", "", "MULTILINE", "SSHClientCert", "", "", "",
                    "SSHClientCertPassword", "SSH Client Cert Password", "string", "", "", "The password of the SSHClientCert key if it has one.", "false", "SSH", "true", "PASSWORD", "3", "21", "", "", "", "SSHClientCertPassword", "", "", "",
                    "SSHClientCertSubject", "SSH Client Cert Subject", "string", "*", "", "The subject of the SSH client certificate.", "false", "SSH", "true", "", "4", "21", "", "", "", "SSHClientCertSubject", "", "", "",
                    "SSHClientCertType", "SSH Client Cert Type", "string", "PEMKEY_FILE", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB", "The type of SSHClientCert private key.", "false", "SSH", "true", "", "5", "21", "", "", "", "SSHClientCertType", "", "", "",
                    "SSHPassword", "SSH Password", "string", "", "", "The SSH password.", "false", "SSH", "true", "PASSWORD", "9", "21", "", "", "", "SSHPassword", "", "", "",
                    "SSHPort", "SSH Port", "string", "22", "", "The SSH port.", "false", "SSH", "true", "", "7", "21", "", "", "", "SSHPort", "", "", "",
                    "SSHServer", "SSH Server", "string", "", "", "The SSH server.", "false", "SSH", "true", "", "6", "21", "", "", "", "SSHServer", "", "", "",
                    "SSHServerFingerprint", "SSH Server Fingerprint", "string", "", "", "The SSH server fingerprint.", "false", "SSH", "true", "", "10", "21", "", "", "", "SSHServerFingerprint", "", "", "",
                    "SSHUser", "SSH User", "string", "", "", "The SSH user.", "false", "SSH", "true", "", "8", "21", "", "", "", "SSHUser", "", "", "",
                    "SSLClientCert", "SSL Client Cert", "string", "", "", "Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.", "false", "SSL", "true", "SENSITIVE", "1", "20", "", "", "MULTILINE", "SSLClientCert", "", "", "",
                    "SSLClientCertPassword", "SSL Client Cert Password", "string", "", "", "Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.", "false", "SSL", "true", "PASSWORD", "3", "20", "", "", "", "SSLClientCertPassword", "", "", "",
                    "SSLClientCertSubject", "SSL Client Cert Subject", "string", "*", "", "Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.", "false", "SSL", "true", "", "4", "20", "", "", "", "SSLClientCertSubject", "", "", "",
                    "SSLClientCertType", "SSL Client Cert Type", "string", "USER", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB", "Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.", "false", "SSL", "true", "", "2", "20", "", "", "", "SSLClientCertType", "", "", "",
                    "SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
                    "Tables", "Tables", "string", "", "", "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
                    "Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",
                    "TypeDetectionScheme", "Type Detection Scheme", "string", "RowScan", "RowScan,None,Recent", "Comma-separated options for how the provider will scan the data to determine the fields and datatypes in each document collection.", "false", "", "true", "", "", "99", "", "", "", "TypeDetectionScheme", "", "", "",
                    "UpdateScheme", "Update Scheme", "string", "Default", "Default,Merge", "Sets replacing or merging target document with updating fields is performed by executing update statement.", "false", "", "true", "", "", "99", "", "", "", "UpdateScheme", "", "", "",
                    "UseFindAPI", "Use Find API", "bool", "True", "", "Execute MongoDB queries using db.collection.find().", "false", "", "true", "", "", "99", "", "", "", "UseFindAPI", "", "", "",
                    "User", "User", "string", "", "", "Specifies the user ID of the authenticating MongoDB user account.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=MONGODB-CR,SCRAM-SHA-1,SCRAM-SHA-256,PLAIN,X509", "", "", "User", "RequiredBasic", "", "true",
                    "UserDefinedViews", "User Defined Views", "string", "", "", "Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
                    "UseSSH", "Use SSH", "bool", "false", "", "Whether to tunnel the MongoDB connection over SSH. Use SSH.", "false", "SSH", "true", "", "15", "21", "", "", "", "UseSSH", "", "", "",
                    "UseSSL", "Use SSL", "bool", "false", "", "This field sets whether SSL is enabled.", "false", "Authentication", "true", "", "8", "1", "", "", "", "UseSSL", "UnRequiredBasic", "", "",
                    "Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",
                    "Views", "Views", "string", "", "", "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
                    "WriteConcern", "Write Concern", "string", "0", "", "Requests acknowledgment that the write operation has propagated to the specified number of mongod instances.", "false", "", "true", "", "", "99", "", "", "", "WriteConcern", "", "", "",
                    "WriteConcernJournaled", "Write Concern Journaled", "bool", "True", "", "Requires acknowledgment that the mongod instances, as specified in the WriteConcern property, have written to the on-disk journal.", "false", "", "true", "", "", "99", "", "", "", "WriteConcernJournaled", "", "", "",
                    "WriteConcernTimeout", "Write Concern Timeout", "string", "0", "", "This option specifies a time limit, in milliseconds, for the write concern.", "false", "", "true", "", "", "99", "", "", "", "WriteConcernTimeout", "", "", "",
                    "WriteScheme", "Write Scheme", "string", "Metadata", "RawValue,Metadata", "Sets whether the object type for inserted or updated objects is determined from the existing column metadata or the input value type.", "false", "", "true", "", "", "99", "", "", "", "WriteScheme", "", "", "",
                    "AutoCache", "Auto Cache", "bool", "false", "", "", "false", "Caching", "false", "", "1", "40", "", "", "", "AutoCache", "", "", "",
                    "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\MongoDB Data Provider", "", "", "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
                    "CacheMetadata", "Cache Metadata", "bool", "false", "", "", "false", "Caching", "false", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
                    "CacheTolerance", "Cache Tolerance", "int", "600", "", "", "false", "Caching", "false", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
                    "Offline", "Offline", "bool", "false", "", "", "false", "Caching", "false", "", "16", "40", "", "", "", "Offline", "", "", "",
                    "AllowDiskUse", "Allow Disk Use", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "AllowDiskUse", "", "", "",
                    "AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",
                    "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",
                    "AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",
                    "AttrNameDelimiter", "Attr Name Delimiter", "string", "_", "", "", "false", "", "false", "", "", "99", "", "", "", "AttrNameDelimiter", "", "", "",
                    "AuthMechanism", "Auth Mechanism", "string", "NONE", "MONGODB-CR,SCRAM-SHA-1,SCRAM-SHA-256,PLAIN,GSSAPI,X509,NONE", "", "false", "Authentication", "false", "", "2", "1", "", "", "", "AuthMechanism", "", "", "",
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
                    "CMKLocation", "CMK Location", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "CMKLocation", "", "", "",
                    "ColumnSizeDetect", "Column Size Detect", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "ColumnSizeDetect", "", "", "",
                    "ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",
                    "ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",
                    "ContinueOnError", "Continue On Error", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "ContinueOnError", "", "", "",
                    "ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",
                    "CreateTableOnInsert", "Create Table On Insert", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "CreateTableOnInsert", "", "", "",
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
                    "FetchSize", "Fetch Size", "int", "", "", "", "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",
                    "GenerateId", "Generate Id", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "GenerateId", "", "", "",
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
                    "LegacyGuidRepresentation", "Legacy Guid Representation", "string", "Standard", "Standard,CSharpLegacy,JavaLegacy,PythonLegacy", "", "false", "", "false", "", "", "99", "", "", "", "LegacyGuidRepresentation", "", "", "",
                    "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
                    "MaxBinarySize", "Max Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",
                    "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
                    "MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
                    "MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",
                    "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
                    "MetadataSources", "Metadata Sources", "string", "ALL", "ALL,User", "", "false", "", "false", "", "", "", "", "", "", "MetadataSources", "", "", "",
                    "MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
                    "MultiUpdate", "Multi Update", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "MultiUpdate", "", "", "",
                    "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",
                    "ObjectIDFormat", "Object ID Format", "string", "IMPLICIT", "EXPLICIT,IMPLICIT", "", "false", "", "false", "", "", "99", "", "", "", "ObjectIDFormat", "", "", "",
                    "OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",
                    "OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",
                    "OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",
                    "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",
                    "OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",
                    "OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",
                    "OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",
                    "PeriodsSeparator", "Periods Separator", "string", ".", "", "", "false", "", "false", "", "", "99", "", "", "", "PeriodsSeparator", "", "", "",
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
                    "ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
                    "ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
                    "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
                    "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
                    "SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
                    "Serialization.Format", "Serialization.Format", "string", "", "", "", "false", "Spark", "false", "", "4", "51", "", "", "", "Serialization.Format", "", "", "",
                    "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
                    "SingleRemove", "Single Remove", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "SingleRemove", "", "", "",
                    "SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
                    "SQLEngine", "SQL Engine", "string", "NoSQL", "NoSQL,SQL", "", "false", "", "false", "", "", "99", "", "", "", "SQLEngine", "", "", "",
                    "SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
                    "StrictMode", "Strict Mode", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "StrictMode", "", "", "",
                    "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",
                    "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "True", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",
                    "SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",
                    "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",
                    "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",
                    "TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",
                    "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",
                    "TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",
                    "TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",
                    "UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
                    "Upsert", "Upsert", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Upsert", "", "", "",
                    "URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",
                    "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
                    "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
                    "UseCount", "Use Count", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "UseCount", "", "", "",
                    "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
                    "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
                    "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
                    "UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
                    "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
                    "WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", ""
                };
            }
            // Returns the cached array itself, not a copy. A write a caller makes to any element
            // changes the table for every later caller of this object, which includes every user
            // of Instance. Rows from AutoCache onward, as in the CacheLocation and
            // WebServerTimeout rows, carry an empty description and "false" in the ninth slot. The
            // seventeenth slot shows RequiredBasic, UnRequiredBasic and UnrequiredBasic with
            // differing case, so matching on it depends on the string comparison used.
            return definitions;
        }

        /// <summary>
        /// Public with an empty body, so construction runs only the base type's parameterless
        /// constructor. The table stays unbuilt until GetDefinitions is first called on the new
        /// object.
        /// </summary>
        public ProviderSettings2()
        {
        }

        /// <summary>
        /// Shared object created when the type is initialized. It is a public field without
        /// readonly, so any code can replace it. A replacement starts with a null cache and builds
        /// its own table on first use. References taken before the replacement keep pointing at the
        /// old object and its already built array.
        /// </summary>
        public static ProviderSettings2 Instance = new ProviderSettings2();
    }
}
