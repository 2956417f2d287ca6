/*
 * Supplies a fixed catalog of connection properties as one flat array of strings, built on the
 * first call to GetDefinitions and kept in a field for later calls. Each property takes a run of
 * consecutive strings holding its name, a display label, a value type, a default, a list of
 * choices, help text, grouping data, conditions on other properties and several marker fields.
 * Nothing here parses, checks or indexes the entries, so readers must walk the array by a fixed
 * stride and convert the text values themselves. The static Instance field gives one shared
 * object, so repeated calls through it reuse the cached array instead of rebuilding it.
 */
using EvdeFen.ODBCm;

namespace fpp240k
{
    /// <summary>
    /// Holds no state except the cached array. Because the class is sealed and the field is
    /// private, the catalog can be reached only through GetDefinitions, called on Instance or on a
    /// new object. Each new object builds its own separate array on first use. Offsets within a
    /// record, counting from 0: 0 is the name, 1 the label, 2 the type, 3 the default, 4 the
    /// choices, 5 the description, 7 a group label paired with a group number at 11 (for example
    /// Authentication with 1, SSH with 21, Caching with 40), and 10 the order within that group.
    /// </summary>
    internal sealed class ConnectionPropertyCatalog : Le
    {
        /// <summary>
        /// Stays null until the first GetDefinitions call and then holds the flat catalog. No code
        /// in this class sets it back to null, so every call after the first returns the array
        /// built on that first call.
        /// </summary>
        private string[] definitions;

        /// <summary>
        /// Returns the catalog and builds it on the first call. Every caller gets the same array
        /// reference, not a copy, so any write into it changes what later calls return. Entries are
        /// positional: with 19 strings per record, offset k of record r is found at index r * 19 +
        /// k. A caller that uses a different stride reads fields from the wrong property.
        /// </summary>
        public string[] GetDefinitions()
        {
            // This null check is the only thing that decides whether to build the array. A second
            // call finds the field already set and goes straight to the return, so the literal
            // below is evaluated once per object.
            if (definitions == null)
            {
                // Each record here spans 19 strings. AllowPreparedStatement fills indexes 0 to 18,
                // so AuthScheme starts at 19, its type is at 21, its default Password is at 22 and
                // its choice list is at 23; Password is one of those seven choices. Every value is
                // text, so defaults such as -1, 600 or True must be parsed, and boolean casing
                // varies between True and true. Offset 12 holds conditions such as
                // AuthScheme=AwsIAMRoles or InitiateOAuth=REFRESH,OFF, which name another property
                // and its values. Offset 9 holds markers such as SENSITIVE or PASSWORD, and offset
                // 14 holds markers such as MULTILINE or FILESELECTOR.
                definitions = new string[]
                {
                    "AllowPreparedStatement", "Allow Prepared Statement", "bool", "True", "", "Prepare a query statement before its execution.", "false", "", "true", "", "", "99", "", "", "", "AllowPreparedStatement", "", "", "",
                    "AuthScheme", "Auth Scheme", "string", "Password", "Password,AzureAD,AzurePassword,AzureMSI,AwsIAMRoles,AwsEC2Roles,GCPServiceAccount", "The scheme used for authentication. Accepted entries are Password, AzureAD, AzurePassword, AzureMSI, AwsIAMRoles, AwsEC2Roles, GCPServiceAccount.", "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",
                    "AWSAccessKey", "AWS Access Key", "string", "", "", "Specifies your AWS account access key. This value is accessible from your AWS security credentials page.", "false", "AWS Authentication", "true", "SENSITIVE", "5", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSAccessKey", "RequiredBasic", "", "",
                    "AWSExternalId", "AWS External Id", "string", "", "", "A unique identifier that might be required when you assume a role in another account.", "false", "AWS Authentication", "true", "", "45", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSExternalId", "UnrequiredBasic", "", "",
                    "AWSRoleARN", "AWS Role ARN", "string", "", "", "The Amazon Resource Name of the role to use when authenticating.", "false", "AWS Authentication", "true", "", "10", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSRoleARN", "RequiredBasic", "arn:aws:iam::accountid:role/role-name", "",
                    "AWSSecretKey", "AWS Secret Key", "string", "", "", "Your AWS account secret key. This value is accessible from your AWS security credentials page.", "false", "AWS Authentication", "true", "SENSITIVE", "6", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSSecretKey", "RequiredBasic", "", "",
                    "AzureTenant", "Azure Tenant", "string", "", "", "Identifies the PostgreSQL tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).", "false", "Azure Authentication", "true", "", "20", "4", "AuthScheme=AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzurePassword", "", "", "AzureTenant", "RequiredBasic", "", "",
                    "BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
                    "BrowsePartitions", "Browse Partitions", "bool", "true", "", "By default the provider exposes the super table and its partitions by metadata. You may hide sub partitions by setting this property to false.", "false", "", "true", "", "", "99", "", "", "", "BrowsePartitions", "", "", "",
                    "Database", "Database", "string", "", "", "The name of the PostgreSQL database.", "true", "Authentication", "true", "", "4", "1", "", "", "", "Database", "UnrequiredBasic", "", "",
                    "FetchResultSetMetadata", "Fetch Result Set Metadata", "bool", "false", "", "This field sets whether the provider retrieves metadata pertaining to the schema and table name for resultset columns returned by the server.", "false", "", "true", "", "", "99", "", "", "", "FetchResultSetMetadata", "", "", "",
                    "IgnoredSchemas", "Ignored Schemas", "string", "", "", "Visibility restriction filter which is used to hide schemas from the list of schemas obtained by querying metadata. For example, 'information_schema, pg_catalog'. Schema names are case sensitive.", "false", "Schema", "true", "", "5", "35", "", "", "", "IgnoredSchemas", "", "", "",
                    "InsertMode", "Insert Mode", "string", "DML", "DML,CSVStream", "Specifies what method to use when inserting bulk data. By default DML mode is used.", "false", "", "true", "", "", "99", "", "", "", "InsertMode", "", "", "",
                    "MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
                    "OAuthClientId", "OAuth Client Id", "string", "", "", "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzurePassword", "", "OAUTHFIELD UNREQUIREDSOLVOMEX", "OAuthClientId", "RequiredBasic", "", "",
                    "OAuthClientSecret", "OAuth Client Secret", "string", "", "", "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD UNREQUIREDSOLVOMEX", "OAuthClientSecret", "RequiredBasic", "", "",
                    "OAuthGrantType", "OAuth Grant Type", "string", "CODE", "CODE,CLIENT", "Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.", "false", "OAuth", "true", "", "20", "10", "AuthScheme=AzureAD", "", "", "OAuthGrantType", "", "", "",
                    "OAuthJWTCert", "OAuth JWT Cert", "string", "", "", "The JWT Certificate store.", "false", "JWT OAuth", "true", "SENSITIVE", "1", "11", "AuthScheme=GCPServiceAccount", "", "MULTILINE UNREQUIREDSOLVOMEX", "OAuthJWTCert", "RequiredBasic", "", "",
                    "OAuthJWTCertPassword", "OAuth JWT Cert Password", "string", "", "", "The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.", "false", "JWT OAuth", "true", "PASSWORD", "3", "11", "AuthScheme=GCPServiceAccount", "", "", "OAuthJWTCertPassword", "UnrequiredBasic", "", "",
                    "OAuthJWTCertSubject", "OAuth JWT Cert Subject", "string", "*", "", "The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.", "false", "JWT OAuth", "true", "", "4", "11", "AuthScheme=GCPServiceAccount", "", "", "OAuthJWTCertSubject", "UnrequiredBasic", "", "",
                    "OAuthJWTCertType", "OAuth JWT Cert Type", "string", "PEMKEY_BLOB", "PFXBLOB,JKSBLOB,PEMKEY_BLOB,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,XMLBLOB,BCFKSBLOB,GOOGLEJSONBLOB", "The type of key store containing the JWT Certificate.", "false", "JWT OAuth", "true", "", "2", "11", "AuthScheme=GCPServiceAccount", "", "UNREQUIREDSOLVOMEX", "OAuthJWTCertType", "RequiredBasic", "", "",
                    "Password", "Password", "string", "", "", "Specifies the password of the authenticating user account.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Password,AzurePassword", "", "", "Password", "RequiredBasic", "", "true",
                    "Port", "Port", "string", "5432", "", "The port number of the PostgreSQL server.", "true", "Authentication", "true", "", "7", "1", "", "", "", "Port", "UnrequiredBasic", "", "",
                    "Server", "Server", "string", "", "", "The host name or IP address of the server.", "true", "Authentication", "true", "", "3", "1", "", "", "", "Server", "RequiredBasic", "", "",
                    "SSHAuthMode", "SSH Auth Mode", "string", "Password", "None,Password,Public_Key", "The authentication method used when establishing an SSH Tunnel to the service.", "false", "SSH", "true", "", "1", "21", "", "", "", "SSHAuthMode", "", "", "",
                    "SSHClientCert", "SSH Client Cert", "string", "", "", "A certificate to be used for authenticating the SSHUser.", "false", "SSH", "true", "SENSITIVE", "2", "21", "", "", "MULTILINE", "SSHClientCert", "", "", "",
                    "SSHClientCertPassword", "SSH Client Cert Password", "string", "", "", "The password of the SSHClientCert key if it has one.", "false", "SSH", "true", "PASSWORD", "3", "21", "", "", "", "SSHClientCertPassword", "", "", "",
                    "SSHClientCertSubject", "SSH Client Cert Subject", "string", "*", "", "The subject of the SSH client certificate.", "false", "SSH", "true", "", "4", "21", "", "", "", "SSHClientCertSubject", "", "", "",
                    "SSHClientCertType", "SSH Client Cert Type", "string", "PEMKEY_BLOB", "PFXBLOB,JKSBLOB,PEMKEY_BLOB,PPKBLOB,XMLBLOB", "The type of SSHClientCert private key.", "false", "SSH", "true", "", "5", "21", "", "", "", "SSHClientCertType", "", "", "",
                    "SSHPassword", "SSH Password", "string", "", "", "The SSH password.", "false", "SSH", "true", "PASSWORD", "9", "21", "", "", "", "SSHPassword", "", "", "",
                    "SSHPort", "SSH Port", "string", "22", "", "The SSH port.", "false", "SSH", "true", "", "7", "21", "", "", "", "SSHPort", "", "", "",
                    "SSHServer", "SSH Server", "string", "", "", "The SSH server.", "false", "SSH", "true", "", "6", "21", "", "", "", "SSHServer", "", "", "",
                    "SSHServerFingerprint", "SSH Server Fingerprint", "string", "", "", "The SSH server fingerprint.", "false", "SSH", "true", "", "10", "21", "", "", "", "SSHServerFingerprint", "", "", "",
                    "SSHUser", "SSH User", "string", "", "", "The SSH user.", "false", "SSH", "true", "", "8", "21", "", "", "", "SSHUser", "", "", "",
                    "SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
                    "Timeout", "Timeout", "int", "30", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "DRAVERABASIC", "Timeout", "", "", "",
                    "TimeZone", "Time Zone", "string", "", "", "Sets the time zone the server will use to return datetime/timestamp columns.", "false", "", "true", "", "", "99", "", "", "", "TimeZone", "", "", "",
                    "User", "User", "string", "", "", "Specifies the user ID of the authenticating PostgreSQL user account.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=Password,AzurePassword,AzureAD,AzureMSI,AwsIAMRoles", "", "", "User", "RequiredBasic", "", "true",
                    "UseSSH", "Use SSH", "bool", "false", "", "Whether to tunnel the PostgreSQL connection over SSH. Use SSH.", "false", "SSH", "true", "", "15", "21", "", "", "", "UseSSH", "", "", "",
                    "UseSSL", "Use SSL", "bool", "false", "", "This field sets whether SSL is enabled.", "false", "Authentication", "true", "", "8", "1", "", "", "", "UseSSL", "", "", "",
                    "Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",
                    "Visibility", "Visibility", "string", "", "", "Filters metadata for the user's permitted tables as a comma-separated list of queries. For example, to restrict visibility for SELECT and INSERT queries, specify 'SELECT,INSERT'. Permitted values: SELECT, INSERT, UPDATE, DELETE.", "false", "Authentication", "true", "", "10", "1", "", "", "", "Visibility", "", "", "",
                    "AutoCache", "Auto Cache", "bool", "false", "", "", "false", "Caching", "false", "", "1", "40", "", "", "", "AutoCache", "", "", "",
                    "BatchSize", "Batch Size", "int", "0", "", "", "false", "", "false", "", "", "99", "", "", "", "BatchSize", "", "", "",
                    "CacheConnection", "Cache Connection", "string", "", "", "", "false", "Caching", "false", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
                    "CacheLocation", "Cache Location", "string", "", "", "", "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
                    "CacheMetadata", "Cache Metadata", "bool", "false", "", "", "false", "Caching", "false", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
                    "CacheProvider", "Cache Provider", "string", "", "", "", "false", "Caching", "false", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
                    "CacheTolerance", "Cache Tolerance", "int", "600", "", "", "false", "Caching", "false", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
                    "CallbackURL", "Callback URL", "string", "https://oauth.vendor.example/oauth/", "", "", "false", "OAuth", "false", "", "15", "10", "AuthScheme=AzureAD", "", "", "CallbackURL", "RequiredBasic", "", "",
                    "FirewallPassword", "Firewall Password", "string", "", "", "", "false", "Firewall", "false", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
                    "FirewallPort", "Firewall Port", "int", "0", "", "", "false", "Firewall", "false", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
                    "FirewallServer", "Firewall Server", "string", "", "", "", "false", "Firewall", "false", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
                    "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "", "false", "Firewall", "false", "", "1", "25", "", "", "", "FirewallType", "", "", "",
                    "FirewallUser", "Firewall User", "string", "", "", "", "false", "Firewall", "false", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
                    "IncludeTableTypes", "Include Table Types", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "IncludeTableTypes", "", "", "",
                    "InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH", "", "false", "OAuth", "false", "", "1", "10", "AuthScheme=AzureAD", "", "", "InitiateOAuth", "", "", "",
                    "KerberosKDC", "Kerberos KDC", "string", "", "", "", "false", "Kerberos", "false", "", "5", "15", "AuthScheme=Kerberos", "", "", "KerberosKDC", "RequiredBasic", "", "",
                    "KerberosKeytabFile", "Kerberos Keytab File", "string", "", "", "", "false", "Kerberos", "false", "", "20", "15", "AuthScheme=Kerberos", "", "", "KerberosKeytabFile", "UnrequiredBasic", "", "",
                    "KerberosRealm", "Kerberos Realm", "string", "", "", "", "false", "Kerberos", "false", "", "10", "15", "AuthScheme=Kerberos", "", "", "KerberosRealm", "RequiredBasic", "", "",
                    "KerberosServiceKDC", "Kerberos Service KDC", "string", "", "", "", "false", "Kerberos", "false", "", "30", "15", "AuthScheme=Kerberos", "", "", "KerberosServiceKDC", "", "", "",
                    "KerberosServiceRealm", "Kerberos Service Realm", "string", "", "", "", "false", "Kerberos", "false", "", "25", "15", "AuthScheme=Kerberos", "", "", "KerberosServiceRealm", "", "", "",
                    "KerberosSPN", "Kerberos SPN", "string", "", "", "", "false", "Kerberos", "false", "", "15", "15", "AuthScheme=Kerberos", "", "", "KerberosSPN", "RequiredBasic", "", "",
                    "KerberosTicketCache", "Kerberos Ticket Cache", "string", "", "", "", "false", "Kerberos", "false", "", "35", "15", "AuthScheme=Kerberos", "", "", "KerberosTicketCache", "UnrequiredBasic", "", "",
                    "KerberosUser", "Kerberos User", "string", "", "", "", "false", "Kerberos", "false", "", "15", "15", "AuthScheme=Kerberos", "", "", "KerberosUser", "RequiredBasic", "", "",
                    "Location", "Location", "string", "", "", "", "false", "Schema", "false", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
                    "Logfile", "Logfile", "string", "", "", "", "false", "Logging", "false", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
                    "LogModules", "Log Modules", "string", "", "", "", "false", "Logging", "false", "", "6", "30", "", "", "", "LogModules", "", "", "",
                    "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "", "false", "Logging", "false", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
                    "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "", "false", "Logging", "false", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
                    "OAuthAccessToken", "OAuth Access Token", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDSOLVOMEX", "OAuthAccessToken", "", "", "false",
                    "OAuthExpiresIn", "OAuth Expires In", "string", "", "", "", "false", "OAuth", "false", "", "37", "10", "AuthScheme=AzureAD", "true", "UNREQUIREDSOLVOMEX", "OAuthExpiresIn", "", "", "false",
                    "OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "36", "10", "AuthScheme=AzureAD", "true", "UNREQUIREDSOLVOMEX", "OAuthRefreshToken", "", "", "false",
                    "OAuthSettingsLocation", "OAuth Settings Location", "string", "", "", "", "false", "OAuth", "false", "", "10", "10", "AuthScheme=AzureAD", "", "FILESELECTOR", "OAuthSettingsLocation", "", "", "",
                    "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "", "false", "OAuth", "false", "", "40", "10", "AuthScheme=AzureAD", "true", "UNREQUIREDSOLVOMEX", "OAuthTokenTimestamp", "", "", "",
                    "OAuthVerifier", "OAuth Verifier", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "30", "10", "AuthScheme=AzureAD", "", "", "OAuthVerifier", "", "", "false",
                    "Offline", "Offline", "bool", "false", "", "", "false", "Caching", "false", "", "16", "40", "", "", "", "Offline", "", "", "",
                    "Other", "Other", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "Other", "", "", "",
                    "PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolIdleTimeout", "", "", "",
                    "PoolMaxSize", "Pool Max Size", "int", "100", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolMaxSize", "", "", "",
                    "PoolMinSize", "Pool Min Size", "int", "1", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolMinSize", "", "", "",
                    "PoolWaitTime", "Pool Wait Time", "int", "60", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolWaitTime", "", "", "",
                    "QueryPassthrough", "Query Passthrough", "bool", "False", "", "", "false", "", "false", "", "", "99", "", "", "", "QueryPassthrough", "", "", "",
                    "Readonly", "Readonly", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "",
                    "RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "",
                    "SSLClientCert", "SSL Client Cert", "string", "", "", "", "false", "SSL", "false", "SENSITIVE", "1", "20", "", "", "MULTILINE", "SSLClientCert", "", "", "",
                    "SSLClientCertPassword", "SSL Client Cert Password", "string", "", "", "", "false", "SSL", "false", "PASSWORD", "3", "20", "", "", "", "SSLClientCertPassword", "", "", "",
                    "SSLClientCertSubject", "SSL Client Cert Subject", "string", "*", "", "", "false", "SSL", "false", "", "4", "20", "", "", "", "SSLClientCertSubject", "", "", "",
                    "SSLClientCertType", "SSL Client Cert Type", "string", "PEMKEY_BLOB", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB", "", "false", "SSL", "false", "", "2", "20", "", "", "", "SSLClientCertType", "", "", "",
                    "Tables", "Tables", "string", "", "", "", "false", "Schema", "false", "", "3", "35", "", "", "", "Tables", "", "", "",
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
                    "CancelPendingStatement", "Cancel Pending Statement", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "CancelPendingStatement", "", "", "",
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
                    "FetchSize", "Fetch Size", "int", "0", "", "", "false", "", "false", "", "", "99", "", "", "", "FetchSize", "", "", "",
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
                    "LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
                    "MaxBinarySize", "Max Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",
                    "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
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
                    "Scope", "Scope", "string", "", "", "", "false", "OAuth", "false", "", "16", "10", "AuthScheme=AzureAD", "", "", "Scope", "", "", "",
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
                    "SupportUnboundedColumns", "Support Unbounded Columns", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportUnboundedColumns", "", "", "",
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
            // Returns the cached reference. After the first call this is the same array every
            // time, and it is never null, because the literal above always has entries.
            return definitions;
        }

        /// <summary>
        /// A shared instance created when the type is initialized. Because the cache lives on the
        /// object, callers that all go through this field share a single built array, while code
        /// that creates its own ConnectionPropertyCatalog pays for a separate build.
        /// </summary>
        public static ConnectionPropertyCatalog Instance = new ConnectionPropertyCatalog();
    }
}
