/*
 * Holds a fixed catalog of connection properties as one flat string array, where every property is
 * a record of 19 consecutive strings. GetProperties builds the array on its first call, stores it
 * in the properties field and returns that same stored array on every later call. The static
 * Instance field gives callers one shared catalog object, so the array is built at most once per
 * object. No method here parses the records; callers step through the array in strides of 19 and
 * read each column by its offset.
 */
namespace Archiving {
    /// <summary>
    /// Keeps the property table for a MySQL-style connection. The class is sealed and internal, and
    /// it is normally reached through the static Instance field. It holds no state except the
    /// lazily filled properties array, so one object can serve every caller.
    /// </summary>
    internal sealed class ConnectionPropertyCatalog : ConnectionPropertyBase {
        /// <summary>
        /// Stays null until GetProperties first runs, then holds the complete flat table. Its
        /// length is a multiple of 19, because each record has exactly 19 columns. A length that is
        /// not a multiple of 19 would shift the offsets of every record after the faulty one.
        /// </summary>
        private string[] properties;

        /// <summary>
        /// Returns the flat record array, building it on the first call and reusing it afterwards.
        /// Record k starts at index k*19. Its columns, by offset, are: 0 name, 1 display name, 2
        /// type ("bool", "int" or "string"), 3 default, 4 comma-separated allowed values, 5
        /// description, then flag, category and ordering columns, and 15 the name again. For
        /// example, AuthScheme is record 1, so it starts at index 19, its default "Password" is at
        /// index 22 and its allowed-value list is at index 23. Callers get the stored array itself
        /// rather than a copy, so writing into it changes what every later caller reads.
        /// </summary>
        public string[] GetProperties() {
            // Holds the value to return, which is always the stored array, whether it was built
            // just now or earlier.
            string[] result;
            // Builds the table only when the field has not been set. After the first call this
            // test fails, so the array literal below is not allocated again.
            if ((properties == null)) {
                // This local refers to the current object, so the assignment through it after the
                // literal sets this object's own properties field.
                ConnectionPropertyCatalog catalog = this;
                // Each record is laid out the same way. Offset 6 is "true" or "false". Offset 7 is
                // a category text such as "Authentication", "SSH" or "Caching". Offset 9 is
                // "SENSITIVE", "PASSWORD" or empty. Offset 10 is an ordering number within the
                // category. Offset 11 is a group number that mostly follows the category, such as
                // "1" with Authentication, "21" with SSH and "99" with no category. Offset 12 is a
                // condition written as another property's name, "=", and a comma list of its
                // values, such as "AuthScheme=NTLM". Offset 14 holds space-separated markers such
                // as MULTILINE or FILESELECTOR. Offset 16 is "RequiredBasic", "UnRequiredBasic" or
                // empty.
                string[] values = new string[] {
                    "AllowUserVariables", "Allow User Variables", "bool", "false", "",
                    "Specifies whether user-defined variables (prefixed with @) are allowed in SQL queries. When enabled, the driver treats these as in-query user variables instead of parameter placeholders, allowing advanced SQL scripting patterns, such as variable assignment and conditional logic.",
                    "false", "", "true", "", "", "99", "", "", "", "AllowUserVariables", "", "", "",

                    "AuthScheme", "Auth Scheme", "string", "Password", "Password,AzureAD,AzurePassword,LDAP",
                    "Specifies the authentication scheme used to connect to the data source. This determines how the user or application credentials are validated. Choose an option supported by your MySQL server database.",
                    "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",

                    "AWSAccessKey", "AWS Access Key", "string", "", "",
                    "Specifies your AWS account access key. This value is accessible from your AWS security credentials page.",
                    "true", "AWS Authentication", "true", "SENSITIVE", "5", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSAccessKey", "RequiredBasic", "", "",

                    "AWSRoleARN", "AWS Role ARN", "string", "", "",
                    "The Amazon Resource Name of the role to use when authenticating.",
                    "false", "AWS Authentication", "true", "", "10", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSRoleARN", "RequiredBasic", "arn:aws:iam::accountid:role/role-name", "",

                    "AWSSecretKey", "AWS Secret Key", "string", "", "",
                    "Your AWS account secret key. This value is accessible from your AWS security credentials page.",
                    "true", "AWS Authentication", "true", "SENSITIVE", "6", "3", "AuthScheme=AwsIAMRoles", "", "", "AWSSecretKey", "RequiredBasic", "", "",

                    "AzureTenant", "Azure Tenant", "string", "", "",
                    "Identifies the MySQL tenant being used to access data. Accepts either the tenant's domain name (for example, contoso.onmicrosoft.com) or its directory (tenant) ID.",
                    "false", "Azure Authentication", "true", "", "20", "4", "AuthScheme=AzureAD,AzurePassword,AzureMSI", "", "", "AzureTenant", "RequiredBasic", "", "",

                    "BrowsableSchemas", "Browsable Schemas", "string", "", "",
                    "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .",
                    "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",

                    "Characterset", "Characterset", "string", "", "",
                    "Specifies the default client character set used by the provider for encoding queries it sends to the server.",
                    "false", "", "true", "", "", "99", "", "", "", "Characterset", "", "", "",

                    "Database", "Database", "string", "", "",
                    "Specifies the name of the MySQL database to connect to by default. This determines the active schema used for queries unless explicitly overridden.",
                    "true", "Authentication", "true", "", "7", "1", "", "", "", "Database", "UnRequiredBasic", "", "",

                    "DateTimeTimeZone", "Date Time Time Zone", "string", "SERVER", "",
                    "Specifies the timezone to apply to DATETIME types.",
                    "false", "", "true", "", "", "99", "", "", "", "DateTimeTimeZone", "", "", "",

                    "Domain", "Domain", "string", "", "",
                    "Specifies the Windows domain name to use when the AuthScheme is NTLM, which enables Windows Integrated Authentication using the NTLM protocol. This value is required if the user account belongs to a domain other than the local machine or default network domain.",
                    "false", "Authentication", "true", "", "8", "1", "AuthScheme=NTLM", "", "", "Domain", "UnRequiredBasic", "", "",

                    "EnsureKeepAlive", "Ensure Keep Alive", "bool", "false", "",
                    "Setting this property to 'true' means that provider pings the server before performing a request, so the driver knows if the connection has been dropped since the last request.",
                    "false", "", "true", "", "", "99", "", "", "", "EnsureKeepAlive", "", "", "",

                    "IntegratedUser", "Integrated User", "string", "", "",
                    "Specifies the Windows user account to be used when authenticating with NTLM. This value is only applicable when AuthScheme=NTLM and is used to explicitly identify the integrated user for domain-based authentication.",
                    "false", "Authentication", "true", "", "11", "1", "AuthScheme=NTLM", "", "", "IntegratedUser", "", "", "",

                    "MaxRows", "Max Rows", "int", "-1", "",
                    "Specifies the maximum rows returned for queries without aggregation or GROUP BY.",
                    "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",

                    "NTLMVersion", "NTLM Version", "string", "1", "1,2",
                    "Specifies the version of the NTLM protocol to use when authenticating with Windows credentials. This setting is only applicable when AuthScheme=NTLM.",
                    "false", "Authentication", "true", "", "10", "1", "AuthScheme=NTLM", "", "", "NTLMVersion", "UnRequiredBasic", "", "",

                    "OAuthClientId", "OAuth Client Id", "string", "", "",
                    "Specifies the client ID (also known as the consumer key) assigned to your custom OAuth application. This ID is required to identify the application to the OAuth authorization server during authentication.",
                    "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzurePassword", "", "OAUTHFIELD UNREQUIREDJITTERBIT", "OAuthClientId", "RequiredBasic", "", "",

                    "OAuthClientSecret", "OAuth Client Secret", "string", "", "",
                    "Specifies the client secret assigned to your custom OAuth application. This confidential value is used to authenticate the application to the OAuth authorization server.",
                    "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD UNREQUIREDJITTERBIT", "OAuthClientSecret", "RequiredBasic", "", "",

                    "Password", "Password", "string", "", "",
                    "Specifies the password of the authenticating user account.",
                    "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Password,AzurePassword,LDAP,NTLM", "", "", "Password", "RequiredBasic", "", "true",

                    "Port", "Port", "string", "3306", "",
                    "Specifies the port number used to connect to the MySQL server. This property supports both single-node and clustered environments. For clusters, you may specify a comma-separated list of ports that correspond to each server in the Server property.",
                    "true", "Authentication", "true", "", "4", "1", "", "", "", "Port", "RequiredBasic", "", "",

                    "Server", "Server", "string", "", "",
                    "Specifies the host name or IP address of the MySQL server to connect to. This property supports both single-server and clustered environments through comma-separated values.",
                    "true", "Authentication", "true", "", "3", "1", "", "", "", "Server", "RequiredBasic", "", "",

                    "ServerTimeZone", "Server Time Zone", "string", "", "",
                    "Specifies the timezone identifier for the MySQL server, based on the current edition and platform. This setting controls how the driver interprets and converts datetime values between the server and client.",
                    "false", "", "true", "", "", "99", "", "", "", "ServerTimeZone", "", "", "",

                    "SSHAuthMode", "SSH Auth Mode", "string", "Password", "None,Password,Public_Key",
                    "The authentication method used when establishing an SSH Tunnel to the service.",
                    "false", "SSH", "true", "", "1", "21", "", "", "", "SSHAuthMode", "", "", "",

                    "SSHClientCert", "SSH Client Cert", "string", "", "",
                    "A certificate to be used for authenticating the SSHUser.",
                    "false", "SSH", "true", "SENSITIVE", "2", "21", "", "", "MULTILINE", "SSHClientCert", "", "", "",

                    "SSHClientCertPassword", "SSH Client Cert Password", "string", "", "",
                    "The password of the SSHClientCert key if it has one.",
                    "false", "SSH", "true", "PASSWORD", "3", "21", "", "", "", "SSHClientCertPassword", "", "", "",

                    "SSHClientCertSubject", "SSH Client Cert Subject", "string", "*", "",
                    "The subject of the SSH client certificate.",
                    "false", "SSH", "true", "", "4", "21", "", "", "", "SSHClientCertSubject", "", "", "",

                    "SSHClientCertType", "SSH Client Cert Type", "string", "PEMKEY_BLOB", "PFXBLOB,JKSBLOB,PEMKEY_BLOB,PPKBLOB,XMLBLOB",
                    "The type of SSHClientCert private key.",
                    "false", "SSH", "true", "", "5", "21", "", "", "", "SSHClientCertType", "", "", "",

                    "SSHPassword", "SSH Password", "string", "", "",
                    "The SSH password.",
                    "false", "SSH", "true", "PASSWORD", "9", "21", "", "", "", "SSHPassword", "", "", "",

                    "SSHPort", "SSH Port", "string", "22", "",
                    "The SSH port.",
                    "false", "SSH", "true", "", "7", "21", "", "", "", "SSHPort", "", "", "",

                    "SSHServer", "SSH Server", "string", "", "",
                    "The SSH server.",
                    "false", "SSH", "true", "", "6", "21", "", "", "", "SSHServer", "", "", "",

                    "SSHServerFingerprint", "SSH Server Fingerprint", "string", "", "",
                    "The SSH server fingerprint.",
                    "false", "SSH", "true", "", "10", "21", "", "", "", "SSHServerFingerprint", "", "", "",

                    "SSHUser", "SSH User", "string", "", "",
                    "The SSH user.",
                    "false", "SSH", "true", "", "8", "21", "", "", "", "SSHUser", "", "", "",

                    "SSLServerCert", "SSL Server Cert", "string", "", "",
                    "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.",
                    "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",

                    "Timeout", "Timeout", "int", "30", "",
                    "This setting defines how long (in seconds) an operation is allowed to run before the system automatically considers it as having timed out. If the operation does not finish within the specified time, a timeout error is thrown. The default value is set to 30 seconds.",
                    "false", "", "true", "", "", "99", "", "", "", "Timeout", "", "", "",

                    "TinyInt1Type", "Tiny Int1 Type", "string", "TINYINT", "TINYINT,BIT,BOOLEAN",
                    "Defines the presentation type used to display small integer values.",
                    "false", "", "true", "", "", "99", "", "", "", "TinyInt1Type", "", "", "",

                    "User", "User", "string", "", "",
                    "Specifies the user ID of the authenticating MySQL user account.",
                    "true", "Authentication", "true", "", "5", "1", "AuthScheme=Password,AzurePassword,AzureAD,LDAP,NTLM", "", "", "User", "RequiredBasic", "", "true",

                    "UseSSH", "Use SSH", "bool", "false", "",
                    "Whether to tunnel the MySQL connection over SSH. Use SSH.",
                    "false", "SSH", "true", "", "15", "21", "", "", "", "UseSSH", "", "", "",

                    "UseSSL", "Use SSL", "bool", "false", "",
                    "This property determines whether Secure Sockets Layer (SSL) is enabled for communication. By default, SSL is set to 'false', meaning that communications are not encrypted unless explicitly enabled.",
                    "false", "Authentication", "true", "", "13", "1", "", "", "", "UseSSL", "UnRequiredBasic", "", "",

                    "Verbosity", "Verbosity", "string", "1", "",
                    "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.",
                    "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",

                    "ZeroDatesToNull", "Zero Dates To Null", "bool", "True", "",
                    "This property determines whether Date and DateTime values consisting entirely of zeros (for example, '0000-00-00' or '0000-00-00 00:00:00') are returned as NULL values. By default, this property is set to 'true', meaning any invalid date or datetime values represented as all zeros is returned as NULL instead of their original value.",
                    "false", "", "true", "", "", "99", "", "", "", "ZeroDatesToNull", "", "", "",

                    "AutoCache", "Auto Cache", "bool", "false", "", "",
                    "false", "Caching", "false", "", "1", "40", "", "", "", "AutoCache", "", "", "",

                    "BatchSize", "Batch Size", "int", "0", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "BatchSize", "", "", "",

                    "CacheConnection", "Cache Connection", "string", "", "", "",
                    "false", "Caching", "false", "", "5", "40", "", "", "", "CacheConnection", "", "", "",

                    "CacheLocation", "Cache Location", "string", "", "", "",
                    "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",

                    "CacheMetadata", "Cache Metadata", "bool", "false", "", "",
                    "false", "Caching", "false", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",

                    "CacheProvider", "Cache Provider", "string", "", "", "",
                    "false", "Caching", "false", "", "2", "40", "", "", "", "CacheProvider", "", "", "",

                    "CacheTolerance", "Cache Tolerance", "int", "600", "", "",
                    "false", "Caching", "false", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",

                    "FirewallPassword", "Firewall Password", "string", "", "", "",
                    "false", "Firewall", "false", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",

                    "FirewallPort", "Firewall Port", "int", "0", "", "",
                    "false", "Firewall", "false", "", "3", "25", "", "", "", "FirewallPort", "", "", "",

                    "FirewallServer", "Firewall Server", "string", "", "", "",
                    "false", "Firewall", "false", "", "2", "25", "", "", "", "FirewallServer", "", "", "",

                    "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "",
                    "false", "Firewall", "false", "", "1", "25", "", "", "", "FirewallType", "", "", "",

                    "FirewallUser", "Firewall User", "string", "", "", "",
                    "false", "Firewall", "false", "", "4", "25", "", "", "", "FirewallUser", "", "", "",

                    "InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH", "",
                    "false", "OAuth", "false", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "InitiateOAuth", "", "", "",

                    "Location", "Location", "string", "", "", "",
                    "false", "Schema", "false", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",

                    "Logfile", "Logfile", "string", "", "", "",
                    "false", "Logging", "false", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",

                    "LogModules", "Log Modules", "string", "", "", "",
                    "false", "Logging", "false", "", "6", "30", "", "", "", "LogModules", "", "", "",

                    "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "",
                    "false", "Logging", "false", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",

                    "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "",
                    "false", "Logging", "false", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",

                    "OAuthAccessToken", "OAuth Access Token", "string", "", "", "",
                    "false", "OAuth", "false", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT", "OAuthAccessToken", "", "", "false",

                    "OAuthExpiresIn", "OAuth Expires In", "string", "", "", "",
                    "false", "OAuth", "false", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false",

                    "OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "",
                    "false", "OAuth", "false", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthRefreshToken", "", "", "false",

                    "OAuthSettingsLocation", "OAuth Settings Location", "string", "", "", "",
                    "false", "OAuth", "false", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "FILESELECTOR", "OAuthSettingsLocation", "", "", "",

                    "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "",
                    "false", "OAuth", "false", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "",

                    "OAuthVerifier", "OAuth Verifier", "string", "", "", "",
                    "false", "OAuth", "false", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "OAuthVerifier", "", "", "false",

                    "Offline", "Offline", "bool", "false", "", "",
                    "false", "Caching", "false", "", "16", "40", "", "", "", "Offline", "", "", "",

                    "Other", "Other", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "Other", "", "", "",

                    "PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "PoolIdleTimeout", "", "", "",

                    "PoolMaxSize", "Pool Max Size", "int", "100", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "PoolMaxSize", "", "", "",

                    "PoolMinSize", "Pool Min Size", "int", "1", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "PoolMinSize", "", "", "",

                    "PoolWaitTime", "Pool Wait Time", "int", "60", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "PoolWaitTime", "", "", "",

                    "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "",
                    "false", "Proxy", "false", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",

                    "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "",
                    "false", "Proxy", "false", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",

                    "ProxyExceptions", "Proxy Exceptions", "string", "", "", "",
                    "false", "Proxy", "false", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",

                    "ProxyPassword", "Proxy Password", "string", "", "", "",
                    "false", "Proxy", "false", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",

                    "ProxyPort", "Proxy Port", "int", "80", "", "",
                    "false", "Proxy", "false", "", "3", "26", "", "", "", "ProxyPort", "", "", "",

                    "ProxyServer", "Proxy Server", "string", "", "", "",
                    "false", "Proxy", "false", "", "2", "26", "", "", "", "ProxyServer", "", "", "",

                    "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "",
                    "false", "Proxy", "false", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",

                    "ProxyUser", "Proxy User", "string", "", "", "",
                    "false", "Proxy", "false", "", "5", "26", "", "", "", "ProxyUser", "", "", "",

                    "QueryPassthrough", "Query Passthrough", "bool", "False", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "QueryPassthrough", "", "", "",

                    "Readonly", "Readonly", "bool", "false", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "",

                    "RTK", "RTK", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "",

                    "SSLClientCert", "SSL Client Cert", "string", "", "", "",
                    "false", "SSL", "false", "SENSITIVE", "1", "20", "", "", "MULTILINE", "SSLClientCert", "", "", "",

                    "SSLClientCertPassword", "SSL Client Cert Password", "string", "", "", "",
                    "false", "SSL", "false", "PASSWORD", "3", "20", "", "", "", "SSLClientCertPassword", "", "", "",

                    "SSLClientCertSubject", "SSL Client Cert Subject", "string", "*", "", "",
                    "false", "SSL", "false", "", "4", "20", "", "", "", "SSLClientCertSubject", "", "", "",

                    "SSLClientCertType", "SSL Client Cert Type", "string", "PEMKEY_BLOB", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB", "",
                    "false", "SSL", "false", "", "2", "20", "", "", "", "SSLClientCertType", "", "", "",

                    "Tables", "Tables", "string", "", "", "",
                    "false", "Schema", "false", "", "3", "35", "", "", "", "Tables", "", "", "",

                    "Views", "Views", "string", "", "", "",
                    "false", "Schema", "false", "", "4", "35", "", "", "", "Views", "", "", "",

                    "AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",

                    "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",

                    "AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "",
                    "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",

                    "BooleanAsBit", "Boolean As Bit", "bool", "True", "", "",
                    "false", "", "false", "", "", "", "", "", "", "BooleanAsBit", "", "", "",

                    "BooleanColumnSize", "Boolean Column Size", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "BooleanColumnSize", "", "", "",

                    "CacheCommandTimeout", "Cache Command Timeout", "string", "300", "", "",
                    "false", "Caching", "false", "", "50", "40", "", "", "", "CacheCommandTimeout", "", "", "",

                    "CacheDbHasPoolingEnabled", "Cache Db Has Pooling Enabled", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "CacheDbHasPoolingEnabled", "", "", "",

                    "CacheOptions", "Cache Options", "string", "", "", "",
                    "false", "Caching", "false", "", "53", "40", "", "", "", "CacheOptions", "", "", "",

                    "CacheSchema", "Cache Schema", "string", "", "", "",
                    "false", "Caching", "false", "", "25", "40", "", "", "", "CacheSchema", "", "", "",

                    "CacheStatusConnection", "Cache Status Connection", "string", "", "", "",
                    "false", "Caching", "false", "", "54", "40", "", "", "", "CacheStatusConnection", "", "", "",

                    "CacheStatusProvider", "Cache Status Provider", "string", "", "", "",
                    "false", "Caching", "false", "", "55", "40", "", "", "", "CacheStatusProvider", "", "", "",

                    "CacheTransactionSize", "Cache Transaction Size", "string", "", "", "",
                    "false", "Caching", "false", "", "56", "40", "", "", "", "CacheTransactionSize", "", "", "",

                    "Charset", "Charset", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Charset", "", "", "",

                    "CheckPromptMode", "Check Prompt Mode", "bool", "True", "", "",
                    "false", "", "false", "", "", "", "", "", "", "CheckPromptMode", "", "", "",

                    "Class", "Class", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Class", "", "", "",

                    "ClientCulture", "Client Culture", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ClientCulture", "", "", "",

                    "ConnectTimeout", "Connect Timeout", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",

                    "ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",

                    "ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",

                    "Culture", "Culture", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "",

                    "CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultCatalogName", "", "", "",

                    "CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",

                    "CustomizedLog", "Customized Log", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",

                    "DatabaseIsSchema", "Database Is Schema", "bool", "True", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "DatabaseIsSchema", "", "", "",

                    "DateStringFormat", "Date String Format", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",

                    "DateTimeStringFormat", "Date Time String Format", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",

                    "DbTable", "Db Table", "string", "", "", "",
                    "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",

                    "DecimalRoundingMode", "Decimal Rounding Mode", "string", "HalfEven", "HalfEven,HalfUp", "",
                    "false", "", "false", "", "", "", "", "", "", "DecimalRoundingMode", "", "", "",

                    "DefaultBinarySize", "Default Binary Size", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DefaultBinarySize", "", "", "",

                    "DefaultColumnSize", "Default Column Size", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DefaultColumnSize", "", "", "",

                    "DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DefaultDecimalPrecision", "", "", "",

                    "DefaultDecimalScale", "Default Decimal Scale", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DefaultDecimalScale", "", "", "",

                    "DefaultFetchSize", "Default Fetch Size", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "DefaultFetchSize", "", "", "",

                    "DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DefaultLongVarcharColumnSize", "", "", "",

                    "DefaultTimestampScale", "Default Timestamp Scale", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DefaultTimestampScale", "", "", "",

                    "DisableTelemetry", "Disable Telemetry", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DisableTelemetry", "", "", "",

                    "Driver", "Driver", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Driver", "", "", "",

                    "DriverConfigOnly", "Driver Config Only", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "DriverConfigOnly", "", "", "",

                    "EmptyDateValue", "Empty Date Value", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EmptyDateValue", "", "", "",

                    "EnabledScriptTypes", "Enabled Script Types", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "EnabledScriptTypes", "", "", "",

                    "EnableExecSpSchemaOnlyQuery", "Enable Exec Sp Schema Only Query", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EnableExecSpSchemaOnlyQuery", "", "", "",

                    "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",

                    "EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",

                    "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EnablePowerBICriteriaModifier", "", "", "",

                    "EncAlgo", "Enc Algo", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EncAlgo", "", "", "",

                    "EncIV", "Enc IV", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EncIV", "", "", "",

                    "EncKey", "Enc Key", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EncKey", "", "", "",

                    "EncKeyLen", "Enc Key Len", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "EncKeyLen", "", "", "",

                    "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ExcludeEmbeddedSchemas", "", "", "",

                    "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "bool", "True", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ExecuteStoredProcForSchema", "", "", "",

                    "FetchSize", "Fetch Size", "int", "", "", "",
                    "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",

                    "FullTextSearchMode", "Full Text Search Mode", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "FullTextSearchMode", "", "", "",

                    "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",

                    "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",

                    "HideProperties", "Hide Properties", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",

                    "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",

                    "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",

                    "IgnoreTypes", "Ignore Types", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",

                    "IncludeSynonyms", "Include Synonyms", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",

                    "IntegratedSecurity", "Integrated Security", "bool", "False", "", "",
                    "false", "Authentication", "false", "", "12", "1", "AuthScheme=NTLM", "", "RSBN", "IntegratedSecurity", "UnRequiredBasic", "", "",

                    "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",

                    "Jar", "Jar", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",

                    "JavaTrustStorePassword", "Java Trust Store Password", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePassword", "", "", "",

                    "JavaTrustStorePath", "Java Trust Store Path", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePath", "", "", "",

                    "JavaTrustStoreProvider", "Java Trust Store Provider", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreProvider", "", "", "",

                    "JavaTrustStoreType", "Java Trust Store Type", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreType", "", "", "",

                    "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",

                    "JdbcURL", "Jdbc URL", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",

                    "LogPrefix", "Log Prefix", "string", "", "", "",
                    "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",

                    "MaxBinarySize", "Max Binary Size", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",

                    "MaxBytesInFlight", "Max Bytes In Flight", "int", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "MaxBytesInFlight", "", "", "",

                    "MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",

                    "MaxPrecision", "Max Precision", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",

                    "MaxThreads", "Max Threads", "string", "5", "", "",
                    "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",

                    "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",

                    "MetadataSources", "Metadata Sources", "string", "ALL", "ALL,User", "",
                    "false", "", "false", "", "", "", "", "", "", "MetadataSources", "", "", "",

                    "MinimumDateTime", "Minimum Date Time", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",

                    "NetWriteTimeout", "Net Write Timeout", "int", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "NetWriteTimeout", "", "", "",

                    "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "",
                    "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",

                    "OAuthRefreshContext", "OAuth Refresh Context", "string", "", "", "",
                    "false", "OAuth", "false", "", "", "", "", "true", "", "OAuthRefreshContext", "", "", "",

                    "OdaDriverClass", "Oda Driver Class", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",

                    "OdaJndiName", "Oda Jndi Name", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",

                    "OdaPassword", "Oda Password", "string", "", "", "",
                    "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",

                    "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",

                    "OdaURL", "Oda URL", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",

                    "OdaUser", "Oda User", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",

                    "OEMKey", "OEM Key", "string", "", "", "",
                    "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",

                    "PLI", "PLI", "string", "", "", "",
                    "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",

                    "PreferredDateFormats", "Preferred Date Formats", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",

                    "PreferredTimeFormats", "Preferred Time Formats", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "PreferredTimeFormats", "", "", "",

                    "PreloadDataLocation", "Preload Data Location", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",

                    "Prompt", "Prompt", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",

                    "ProviderPermissions", "Provider Permissions", "string", "All", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",

                    "PWD", "PWD", "string", "", "", "",
                    "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",

                    "Query", "Query", "string", "", "", "",
                    "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",

                    "QueryCache", "Query Cache", "string", "", "", "",
                    "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",

                    "RemarksReporting", "Remarks Reporting", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",

                    "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",

                    "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",

                    "ReplaceInvalidValuesWithNull", "Replace Invalid Values With Null", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidValuesWithNull", "", "", "",

                    "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "",
                    "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",

                    "ReplicateInterval", "Replicate Interval", "string", "", "", "",
                    "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",

                    "ReplicateStartDate", "Replicate Start Date", "string", "", "", "",
                    "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",

                    "ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",

                    "ReportSignedTypes", "Report Signed Types", "bool", "false", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "ReportSignedTypes", "", "", "",

                    "ReturnCatalog", "Return Catalog", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",

                    "ReturnSchema", "Return Schema", "bool", "true", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "ReturnSchema", "", "", "",

                    "ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",

                    "RewriteBatchedStatements", "Rewrite Batched Statements", "bool", "true", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "RewriteBatchedStatements", "", "", "",

                    "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",

                    "Scope", "Scope", "string", "", "", "",
                    "false", "OAuth", "false", "", "16", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "Scope", "", "", "",

                    "SelectMethod", "Select Method", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",

                    "Serialization.Format", "Serialization.Format", "string", "", "", "",
                    "false", "Spark", "false", "", "4", "51", "", "", "", "Serialization.Format", "", "", "",

                    "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",

                    "SQLDBMSName", "SQLDBMS Name", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",

                    "SSLCert", "SSL Cert", "string", "", "", "",
                    "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",

                    "SSLEnabledProtocols", "SSL Enabled Protocols", "int", "4032", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "SSLEnabledProtocols", "", "", "",

                    "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",

                    "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",

                    "SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",

                    "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",

                    "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",

                    "TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",

                    "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",

                    "TimeStringFormat", "Time String Format", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",

                    "TokenStoreContext", "Token Store Context", "string", "", "", "",
                    "false", "OAuth", "false", "", "", "", "", "", "", "TokenStoreContext", "", "", "",

                    "TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",

                    "UID", "UID", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",

                    "URL", "URL", "string", "", "", "",
                    "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",

                    "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",

                    "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "",
                    "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",

                    "UseCursorFetch", "Use Cursor Fetch", "string", "", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "UseCursorFetch", "", "", "",

                    "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",

                    "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",

                    "Username", "Username", "string", "", "", "",
                    "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",

                    "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "",
                    "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",

                    "WebServerTimeout", "Web Server Timeout", "int", "120", "", "",
                    "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", "",

                    "YearIsDateType", "Year Is Date Type", "bool", "true", "", "",
                    "false", "", "false", "", "", "99", "", "", "", "YearIsDateType", "", "", ""
                };
                // Stores the finished array, so later calls take the fast path and all of them see
                // this same instance.
                catalog.properties = values;
            }
            // Reads the field instead of the local literal, so the first call and every later call
            // return the same object.
            result = properties;
            // Never returns null: by this point the field has been set on this call or on an
            // earlier one.
            return result;
        }

        /// <summary>
        /// Created when the type is initialized, but the array itself is still built only on the
        /// first GetProperties call. The field is public and not readonly, so code that assigns a
        /// new object here would lose the already built array; later calls would then build it
        /// again on the new object.
        /// </summary>
        public static ConnectionPropertyCatalog Instance = new ConnectionPropertyCatalog();
    }
}
