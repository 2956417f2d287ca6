/*
 * Builds and hands out one flat table of connection-property definitions, stored as a single
 * string array in which consecutive runs of 19 strings each describe one property. The array is
 * built on the first call to GetProperties and kept in a private field, so later calls return the
 * same instance without rebuilding it. A shared static instance is created when the type is
 * initialized, so callers can read the table without constructing their own object. There is no
 * parsing and no validation here: every value, including booleans and numbers, is stored as text,
 * and any interpretation is left to the code that reads the array.
 */
using System;

namespace SapHanaConnector
{
  /// <summary>
  /// Derives from CatalogBase and adds only the lazily built property table, the public constructor
  /// and the shared Instance field. Because the type is sealed and internal, the table's layout can
  /// only be relied on inside this assembly. No other state is kept, so any number of instances can
  /// coexist, each holding its own copy of the array once its GetProperties has run.
  /// </summary>
  internal sealed class ConnectionProperties : CatalogBase
  {
    /// <summary>
    /// Holds the flattened table after the first GetProperties call and stays null until then. The
    /// null check in GetProperties depends on this null state to decide whether to build the array.
    /// Since the array is handed to callers by reference, any element a caller overwrites here is
    /// also what later calls to GetProperties return on this instance.
    /// </summary>
    private string[] properties;
    
    /// <summary>
    /// Returns the property table for this instance, building it on the first call and reusing it
    /// afterwards. Callers read it by fixed stride: the row for property k starts at index k * 19,
    /// and field j of that row is at index k * 19 + j. For example, AutoCache is the second row, so
    /// its name is at index 19, its type string "bool" at 21 and its default "false" at 22. Adding,
    /// removing or reordering a field within a row shifts every later index, so any reader that
    /// walks the array by stride must change along with it.
    /// </summary>
    public string[] GetProperties()
    {
      // The array is built only while the field is null, so the large literal below is allocated
      // once per instance rather than on every call. After the first call this branch is skipped
      // and the cached reference is returned unchanged.
      if (this.properties == null)
      {
        // Field order within a row, as the values show: name, display name, type ("string", "bool"
        // or "int"), default, comma-separated allowed values, description, a true/false flag,
        // category, a second true/false flag, a marker such as PASSWORD or SENSITIVE, two numeric
        // strings, a condition written as Name=Value1,Value2, a flag, UI hints such as
        // FOLDERSELECTOR or MULTILINE, the name repeated, RequiredBasic or UnrequiredBasic,
        // example text, and a last flag. The earlier rows carry descriptions and "true" in the
        // ninth field. From OAuthAccessToken onward, descriptions are empty and that field is
        // "false". Boolean defaults appear as "false", "False" and "True", so comparing them with
        // case-sensitive equality would split equal values.
        this.properties = new string[]
        {
          "AuthScheme", "Auth Scheme", "string", "Password", "Password,OKTA,Kerberos", "The scheme used for authentication. Accepted entries are Password.", "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",
          "AutoCache", "Auto Cache", "bool", "false", "", "Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.", "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",
          "BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
          "CacheConnection", "Cache Connection", "string", "", "", "The connection string for the specified cache database.", "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
          "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\SAPHANA Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
          "CacheMetadata", "Cache Metadata", "bool", "false", "", "Determines whether the provider caches table metadata to a file-based cache database.", "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
          "CacheProvider", "Cache Provider", "string", "", "", "The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.", "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
          "CacheTolerance", "Cache Tolerance", "int", "600", "", "The tolerance, in seconds, for stale data in the specified cache database.", "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
          "Database", "Database", "string", "", "", "The name of the SAP HANA database.", "false", "Authentication", "true", "", "4", "1", "", "", "", "Database", "UnrequiredBasic", "", "",
          "EmptyTimestampIsNull", "Empty Timestamp Is Null", "bool", "true", "", "When enabled, inserts DATE, TIME, SECONDDATE, and TIMESTAMP values as empty strings that are returned as NULLs.", "false", "", "true", "", "", "99", "", "", "", "EmptyTimestampIsNull", "", "", "",
          "FirewallPassword", "Firewall Password", "string", "", "", "Specifies the password of the user account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
          "FirewallPort", "Firewall Port", "int", "0", "", "Specifies the TCP port to be used for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
          "FirewallServer", "Firewall Server", "string", "", "", "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
          "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
          "FirewallUser", "Firewall User", "string", "", "", "Identifies the user ID of the account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
          "IncludeSystemObjects", "Include System Objects", "bool", "false", "", "Set IncludeSystemObjects to True to fetch Hana System schema and tables.", "false", "Authentication", "true", "", "7", "1", "", "", "ORDINAL=7", "IncludeSystemObjects", "UnrequiredBasic", "", "",
          "IncludeTableTypes", "Include Table Types", "bool", "False", "", "If set to true, the provider will report the types of individual tables and views.", "false", "", "true", "", "", "99", "", "", "", "IncludeTableTypes", "", "", "",
          "KerberosKDC", "Kerberos KDC", "string", "", "", "The Kerberos Key Distribution Center (KDC) service used to authenticate the user.", "false", "Kerberos", "true", "", "5", "15", "AuthScheme=Kerberos", "", "", "KerberosKDC", "RequiredBasic", "", "",
          "KerberosKeytabFile", "Kerberos Keytab File", "string", "", "", "The Keytab file containing your pairs of Kerberos principals and encrypted keys.", "false", "Kerberos", "true", "", "20", "15", "AuthScheme=Kerberos", "", "", "KerberosKeytabFile", "UnrequiredBasic", "", "",
          "KerberosRealm", "Kerberos Realm", "string", "", "", "The Kerberos Realm used to authenticate the user.", "false", "Kerberos", "true", "", "10", "15", "AuthScheme=Kerberos", "", "", "KerberosRealm", "RequiredBasic", "", "",
          "KerberosServiceKDC", "Kerberos Service KDC", "string", "", "", "The Kerberos KDC of the service.", "false", "Kerberos", "true", "", "30", "15", "AuthScheme=Kerberos", "", "", "KerberosServiceKDC", "", "", "",
          "KerberosServiceRealm", "Kerberos Service Realm", "string", "", "", "The Kerberos realm of the service.", "false", "Kerberos", "true", "", "25", "15", "AuthScheme=Kerberos", "", "", "KerberosServiceRealm", "", "", "",
          "KerberosSPN", "Kerberos SPN", "string", "", "", "The service principal name (SPN) for the Kerberos Domain Controller.", "false", "Kerberos", "true", "", "15", "15", "AuthScheme=Kerberos", "", "", "KerberosSPN", "RequiredBasic", "", "",
          "KerberosTicketCache", "Kerberos Ticket Cache", "string", "", "", "The full file path to an MIT Kerberos credential cache file.", "false", "Kerberos", "true", "", "35", "15", "AuthScheme=Kerberos", "", "", "KerberosTicketCache", "UnrequiredBasic", "", "",
          "KerberosUser", "Kerberos User", "string", "", "", "The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.", "false", "Kerberos", "true", "", "15", "15", "AuthScheme=Kerberos", "", "", "KerberosUser", "RequiredBasic", "", "",
          "Location", "Location", "string", "%APPDATA%\\EvdeFen\\SAPHANA Data Provider\\Schema", "", "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
          "Logfile", "Logfile", "string", "", "", "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
          "LogModules", "Log Modules", "string", "", "", "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
          "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
          "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
          "MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
          "OAuthClientId", "OAuth Client Id", "string", "", "", "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzurePassword", "", "OAUTHFIELD UNREQUIREDJITTERBIT", "OAuthClientId", "RequiredBasic", "", "",
          "OAuthClientSecret", "OAuth Client Secret", "string", "", "", "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD UNREQUIREDJITTERBIT", "OAuthClientSecret", "RequiredBasic", "", "",
          "Offline", "Offline", "bool", "false", "", "Get the data from the specified cache database instead of live SAP HANA data.", "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",
          "Other", "Other", "string", "", "", "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
          "Password", "Password", "string", "", "", "Specifies the password of the authenticating user account.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Password,OKTA,Kerberos", "", "", "Password", "RequiredBasic", "", "true",
          "Port", "Port", "string", "39013", "", "The port of the SAP HANA database.", "true", "Authentication", "true", "", "3", "1", "", "", "", "Port", "RequiredBasic", "", "",
          "QueryPassthrough", "Query Passthrough", "bool", "False", "", "This option passes the query to the SAP HANA server as is.", "false", "", "true", "", "", "99", "", "", "", "QueryPassthrough", "", "", "",
          "Readonly", "Readonly", "bool", "false", "", "Toggles read-only access to SAP HANA from the provider.", "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",
          "Schema", "Schema", "string", "", "", "The schema of the SAP Hana database.", "false", "Schema", "true", "", "5", "1", "", "", "", "Schema", "UnrequiredBasic", "", "",
          "Server", "Server", "string", "", "", "The name of the server running SAP HANA database.", "true", "Authentication", "true", "", "2", "1", "", "", "", "Server", "RequiredBasic", "", "",
          "SessionVariables", "Session Variables", "string", "", "", "A comma-separated list of session variables to set on the current connection.", "false", "", "true", "", "", "99", "", "", "", "SessionVariables", "", "", "",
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
          "SSOProperties", "SSO Properties", "string", "", "", "Additional properties required to connect to the identity provider in a semicolon-separated list.", "false", "SSO", "true", "", "10", "5", "AuthScheme=OKTA", "", "", "SSOProperties", "RequiredBasic", "e.g. SSOProperty1=value1;SSOProperty2=value2;", "",
          "Tables", "Tables", "string", "", "", "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
          "Timeout", "Timeout", "int", "30", "", "A timeout for the provider.", "false", "", "true", "", "", "99", "", "", "", "Timeout", "", "", "",
          "User", "User", "string", "", "", "Specifies the user ID of the authenticating SAP HANA user account.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=Password,OKTA,Kerberos", "", "", "User", "RequiredBasic", "", "true",
          "UseSSH", "Use SSH", "bool", "false", "", "Whether to tunnel the SAP HANA connection over SSH. Use SSH.", "false", "SSH", "true", "", "15", "21", "", "", "", "UseSSH", "", "", "",
          "UseSSL", "Use SSL", "bool", "false", "", "This field sets whether SSL is enabled.", "false", "Authentication", "true", "", "8", "1", "", "", "", "UseSSL", "UnrequiredBasic", "", "",
          "Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",
          "Views", "Views", "string", "", "", "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
          "OAuthAccessToken", "OAuth Access Token", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT", "OAuthAccessToken", "", "", "false",
          "OAuthExpiresIn", "OAuth Expires In", "string", "", "", "", "false", "OAuth", "false", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false",
          "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "", "false", "OAuth", "false", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "",
          "OAuthVerifier", "OAuth Verifier", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "OAuthVerifier", "", "", "false",
          "RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "",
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
          "FetchSize", "Fetch Size", "int", "32766", "", "", "false", "", "false", "", "", "99", "", "", "", "FetchSize", "", "", "",
          "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
          "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
          "HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
          "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
          "IgnoreAliasInMerge", "Ignore Alias In Merge", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "IgnoreAliasInMerge", "", "", "",
          "IgnoreDatabase", "Ignore Database", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "IgnoreDatabase", "", "", "",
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
          "KerberosUseTCP", "Kerberos Use TCP", "bool", "True", "", "", "false", "Kerberos", "false", "", "40", "15", "", "", "", "KerberosUseTCP", "", "", "",
          "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
          "MaxBinarySize", "Max Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",
          "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
          "MaxPacketSize", "Max Packet Size", "int", "130000", "", "", "false", "", "false", "", "", "99", "", "", "", "MaxPacketSize", "", "", "",
          "MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
          "MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",
          "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
          "MetadataSources", "Metadata Sources", "string", "ALL", "ALL,User", "", "false", "", "false", "", "", "", "", "", "", "MetadataSources", "", "", "",
          "MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
          "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",
          "OAuthRefreshContext", "OAuth Refresh Context", "string", "", "", "", "false", "OAuth", "false", "", "", "", "", "true", "", "OAuthRefreshContext", "", "", "",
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
          "ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
          "ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
          "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
          "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
          "Scope", "Scope", "string", "", "", "", "false", "OAuth", "false", "", "16", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "Scope", "", "", "",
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
          "TokenStoreContext", "Token Store Context", "string", "", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "TokenStoreContext", "", "", "",
          "TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",
          "UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
          "URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",
          "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
          "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
          "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
          "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
          "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
          "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
          "WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", ""
        };
      }
      // Returns the cached reference itself, not a copy, so every caller of this instance sees the
      // same array. This also holds when the branch above was skipped because an earlier call had
      // already built it.
      return this.properties;
    }
    
    /// <summary>
    /// Leaves the property table null, so construction stays cheap and the array is built only if
    /// GetProperties is called. Because the constructor is public, code can create instances
    /// besides the shared Instance, and each one builds and caches its own separate array.
    /// </summary>
    public ConnectionProperties()
    {
    }
    
    /// <summary>
    /// Shared instance, created during type initialization so that callers can reach the table
    /// through this field without constructing an object. Only the object exists at that point: its
    /// property array is still built lazily on the first GetProperties call. The field is public
    /// and not readonly, so assigning to it replaces the object that later readers of Instance
    /// receive.
    /// </summary>
    public static ConnectionProperties Instance = new ConnectionProperties();
  }
}
