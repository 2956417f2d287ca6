/*
 * Keeps a fixed catalogue of connection properties as one flat string array and hands it out
 * through GetMetadata. The array is built the first time GetMetadata runs on an instance, stored
 * in the properties field, and returned as that same reference on later calls. Each property takes
 * 19 consecutive strings, so readers step through the array in strides of 19 and pick a field by
 * its offset within the record. The records come in two runs: first, properties that carry a
 * description and have "true" at offset 8; then properties with an empty description and "false"
 * at offset 8.
 */
using System;

namespace Archiving
{
    /// <summary>
    /// Sealed table of property records. Its only instance state is the lazily filled array, and
    /// the static Instance field gives callers one shared object, so the array is normally built
    /// once for the whole program rather than once per caller. The public constructor does no work,
    /// so an instance costs nothing until GetMetadata is first called on it.
    /// </summary>
    internal sealed class PropertyMetadataTable : ConnectionPropertyBase
    {
        /// <summary>
        /// Null until GetMetadata first runs on this instance. After that it holds the whole flat
        /// table, 19 strings per property, and nothing here resets it or sets it back to null. The
        /// null test in GetMetadata is the only thing that decides whether the table still has to
        /// be built.
        /// </summary>
        private string[] properties;
        /// <summary>
        /// Returns the cached array, building it on the first call. The result is the field's own
        /// reference, not a copy, so a caller that writes into an element changes the table for
        /// every later caller of this instance. To read property k, take the 19 strings that start
        /// at index 19 * k. The number of properties is the array length divided by 19.
        /// </summary>
        public string[] GetMetadata()
        {
            // This is properties != null written as a negation. A null field is the only sign that
            // the table has not been built yet, so anything that cleared the field would make the
            // next call build the array again.
            bool loaded = !(properties == null);
            // The build runs only on the first call for this instance. No lock guards it, so two
            // threads that enter at the same time can each build an array and store it. The final
            // return reads the field, so a caller gets whichever array was stored last. Both
            // arrays come from the same literal and hold the same strings.
            if (!loaded)
            {
                // table is only a second reference to this object. The table.properties assignment
                // after the literal sets this instance's own field, which is the same field tested
                // above and returned at the end.
                PropertyMetadataTable table = this;
                // Record offsets: 0 name; 1 spaced display form of the name; 2 type text (bool,
                // string or int); 3 default as text, possibly empty; 4 comma-separated accepted
                // values or empty; 5 description; 6 true/false; 7 category label (Authentication,
                // SSH, Caching) or empty; 8 true/false; 9 empty, SENSITIVE or PASSWORD; 10 small
                // number within the category; 11 group number; 12 Name=Value1,Value2 condition or
                // empty; 13 true or empty; 14 space-separated flags such as FILESELECTOR or
                // MULTILINE; 15 the name again; 16 RequiredBasic, UnRequiredBasic or empty; 17
                // example value; 18 true, false or empty.
                string[] entries = new string[]
                {
                    "AllowUserVariables", "Allow User Variables", "bool", "false", "",
                    "Specifies whether user-defined variables (prefixed with @) are allowed in SQL queries. When enabled, the driver treats these as in-query user variables instead of parameter placeholders, allowing advanced SQL scripting patterns, such as variable assignment and conditional logic.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "AllowUserVariables", "", "", "",

                    "AuthScheme", "Auth Scheme", "string", "Password", "Password,NTLM,AzureAD,AzurePassword,AzureMSI,AwsIAMRoles,AwsEC2Roles,LDAP",
                    "Specifies the authentication scheme used to connect to the data source. This determines how the user or application credentials are validated. Choose an option supported by your MySQL server database.",
                    "false", "Authentication", "true", "", "1", "1", "", "", "",
                    "AuthScheme", "RequiredBasic", "", "",

                    "AutoCache", "Auto Cache", "bool", "false", "",
                    "Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.",
                    "false", "Caching", "true", "", "1", "40", "", "", "",
                    "AutoCache", "", "", "",

                    "AWSAccessKey", "AWS Access Key", "string", "", "",
                    "Specifies your AWS account access key. This value is accessible from your AWS security credentials page.",
                    "true", "AWS Authentication", "true", "SENSITIVE", "5", "3", "AuthScheme=AwsIAMRoles", "", "",
                    "AWSAccessKey", "RequiredBasic", "", "",

                    "AWSRoleARN", "AWS Role ARN", "string", "", "",
                    "The Amazon Resource Name of the role to use when authenticating.",
                    "true", "AWS Authentication", "true", "", "10", "3", "AuthScheme=AwsIAMRoles", "", "",
                    "AWSRoleARN", "RequiredBasic", "arn:aws:iam::accountid:role/role-name", "",

                    "AWSSecretKey", "AWS Secret Key", "string", "", "",
                    "Your AWS account secret key. This value is accessible from your AWS security credentials page.",
                    "true", "AWS Authentication", "true", "SENSITIVE", "6", "3", "AuthScheme=AwsIAMRoles", "", "",
                    "AWSSecretKey", "RequiredBasic", "", "",

                    "AzureTenant", "Azure Tenant", "string", "", "",
                    "Identifies the MySQL tenant being used to access data. Accepts either the tenant's domain name (for example, contoso.onmicrosoft.com) or its directory (tenant) ID.",
                    "true", "Azure Authentication", "true", "", "20", "4", "AuthScheme=AzureAD,AzurePassword,AzureMSI", "", "",
                    "AzureTenant", "RequiredBasic", "", "",

                    "BatchSize", "Batch Size", "int", "0", "",
                    "Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "BatchSize", "", "", "",

                    "BrowsableSchemas", "Browsable Schemas", "string", "", "",
                    "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .",
                    "false", "Schema", "true", "", "2", "35", "", "", "",
                    "BrowsableSchemas", "", "", "",

                    "CacheConnection", "Cache Connection", "string", "", "",
                    "The connection string for the specified cache database.",
                    "false", "Caching", "true", "", "5", "40", "", "", "",
                    "CacheConnection", "", "", "",

                    "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\MySQL Data Provider", "",
                    "Specifies the path to the cache when caching to a file.",
                    "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR",
                    "CacheLocation", "", "", "",

                    "CacheMetadata", "Cache Metadata", "bool", "false", "",
                    "Determines whether the provider caches table metadata to a file-based cache database.",
                    "false", "Caching", "true", "", "20", "40", "", "", "",
                    "CacheMetadata", "", "", "",

                    "CacheProvider", "Cache Provider", "string", "", "",
                    "The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.",
                    "false", "Caching", "true", "", "2", "40", "", "", "",
                    "CacheProvider", "", "", "",

                    "CacheTolerance", "Cache Tolerance", "int", "600", "",
                    "The tolerance, in seconds, for stale data in the specified cache database.",
                    "false", "Caching", "true", "", "15", "40", "", "", "",
                    "CacheTolerance", "", "", "",

                    "Characterset", "Characterset", "string", "", "",
                    "Specifies the default client character set used by the provider for encoding queries it sends to the server.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "Characterset", "", "", "",

                    "ConnectionLifeTime", "Connection Life Time", "int", "0", "",
                    "Specifies the maximum lifetime of a connection in seconds. When the specified time elapses, the provider closes the connection. Set to 0 or leave empty for no time limit.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "ConnectionLifeTime", "", "", "",

                    "Database", "Database", "string", "", "",
                    "Specifies the name of the MySQL database to connect to by default. This determines the active schema used for queries unless explicitly overridden.",
                    "true", "Authentication", "true", "", "7", "1", "", "", "",
                    "Database", "UnRequiredBasic", "", "",

                    "DateTimeTimeZone", "Date Time Time Zone", "string", "SERVER", "",
                    "Specifies the timezone to apply to DATETIME types.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "DateTimeTimeZone", "", "", "",

                    "Domain", "Domain", "string", "", "",
                    "Specifies the Windows domain name to use when the AuthScheme is NTLM, which enables Windows Integrated Authentication using the NTLM protocol. This value is required if the user account belongs to a domain other than the local machine or default network domain.",
                    "false", "Authentication", "true", "", "8", "1", "AuthScheme=NTLM", "", "",
                    "Domain", "UnRequiredBasic", "", "",

                    "EnsureKeepAlive", "Ensure Keep Alive", "bool", "false", "",
                    "Setting this property to 'true' means that provider pings the server before performing a request, so the driver knows if the connection has been dropped since the last request.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "EnsureKeepAlive", "", "", "",

                    "FirewallPassword", "Firewall Password", "string", "", "",
                    "Specifies the password of the user account authenticating to a proxy-based firewall.",
                    "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "",
                    "FirewallPassword", "", "", "",

                    "FirewallPort", "Firewall Port", "int", "0", "",
                    "Specifies the TCP port to be used for a proxy-based firewall.",
                    "false", "Firewall", "true", "", "3", "25", "", "", "",
                    "FirewallPort", "", "", "",

                    "FirewallServer", "Firewall Server", "string", "", "",
                    "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.",
                    "false", "Firewall", "true", "", "2", "25", "", "", "",
                    "FirewallServer", "", "", "",

                    "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5",
                    "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.",
                    "false", "Firewall", "true", "", "1", "25", "", "", "",
                    "FirewallType", "", "", "",

                    "FirewallUser", "Firewall User", "string", "", "",
                    "Identifies the user ID of the account authenticating to a proxy-based firewall.",
                    "false", "Firewall", "true", "", "4", "25", "", "", "",
                    "FirewallUser", "", "", "",

                    "InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH",
                    "Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.",
                    "false", "OAuth", "true", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "",
                    "InitiateOAuth", "", "", "",

                    "IntegratedUser", "Integrated User", "string", "", "",
                    "Specifies the Windows user account to be used when authenticating with NTLM. This value is only applicable when AuthScheme=NTLM and is used to explicitly identify the integrated user for domain-based authentication.",
                    "false", "Authentication", "true", "", "11", "1", "AuthScheme=NTLM", "", "",
                    "IntegratedUser", "", "", "",

                    "Location", "Location", "string", "%APPDATA%\\EvdeFen\\MySQL Data Provider\\Schema", "",
                    "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.",
                    "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR",
                    "Location", "", "", "",

                    "Logfile", "Logfile", "string", "", "",
                    "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.",
                    "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR",
                    "Logfile", "", "", "",

                    "LogModules", "Log Modules", "string", "", "",
                    "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.",
                    "false", "Logging", "true", "", "6", "30", "", "", "",
                    "LogModules", "", "", "",

                    "MaxLogFileCount", "Max Log File Count", "int", "-1", "",
                    "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.",
                    "false", "Logging", "true", "", "11", "30", "", "", "",
                    "MaxLogFileCount", "", "", "",

                    "MaxLogFileSize", "Max Log File Size", "string", "100MB", "",
                    "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.",
                    "false", "Logging", "true", "", "10", "30", "", "", "",
                    "MaxLogFileSize", "", "", "",

                    "MaxRows", "Max Rows", "int", "-1", "",
                    "Specifies the maximum rows returned for queries without aggregation or GROUP BY.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "MaxRows", "", "", "",

                    "NTLMVersion", "NTLM Version", "string", "1", "1,2",
                    "Specifies the version of the NTLM protocol to use when authenticating with Windows credentials. This setting is only applicable when AuthScheme=NTLM.",
                    "false", "Authentication", "true", "", "10", "1", "AuthScheme=NTLM", "", "",
                    "NTLMVersion", "UnRequiredBasic", "", "",

                    "OAuthAccessToken", "OAuth Access Token", "string", "", "",
                    "Specifies the OAuth access token used to authenticate requests to the data source. This token is issued by the authorization server after a successful OAuth exchange.",
                    "false", "OAuth", "true", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT",
                    "OAuthAccessToken", "", "", "false",

                    "OAuthClientId", "OAuth Client Id", "string", "", "",
                    "Specifies the client ID (also known as the consumer key) assigned to your custom OAuth application. This ID is required to identify the application to the OAuth authorization server during authentication.",
                    "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzurePassword", "", "OAUTHFIELD UNREQUIREDJITTERBIT",
                    "OAuthClientId", "RequiredBasic", "", "",

                    "OAuthClientSecret", "OAuth Client Secret", "string", "", "",
                    "Specifies the client secret assigned to your custom OAuth application. This confidential value is used to authenticate the application to the OAuth authorization server.",
                    "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD UNREQUIREDJITTERBIT",
                    "OAuthClientSecret", "RequiredBasic", "", "",

                    "OAuthExpiresIn", "OAuth Expires In", "string", "", "",
                    "Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.",
                    "false", "OAuth", "true", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT",
                    "OAuthExpiresIn", "", "", "false",

                    "OAuthRefreshToken", "OAuth Refresh Token", "string", "", "",
                    "Specifies the OAuth refresh token used to request a new access token after the original has expired.",
                    "false", "OAuth", "true", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT",
                    "OAuthRefreshToken", "", "", "false",

                    "OAuthSettingsLocation", "OAuth Settings Location", "string", "%APPDATA%\\EvdeFen\\MySQL Data Provider\\OAuthSettings.txt", "",
                    "Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.",
                    "false", "OAuth", "true", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "FILESELECTOR",
                    "OAuthSettingsLocation", "", "", "",

                    "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "",
                    "Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.",
                    "false", "OAuth", "true", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT",
                    "OAuthTokenTimestamp", "", "", "",

                    "OAuthVerifier", "OAuth Verifier", "string", "", "",
                    "Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.",
                    "false", "OAuth", "true", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "",
                    "OAuthVerifier", "", "", "false",

                    "Offline", "Offline", "bool", "false", "",
                    "Get the data from the specified cache database instead of live MySQL data.",
                    "false", "Caching", "true", "", "16", "40", "", "", "",
                    "Offline", "", "", "",

                    "Other", "Other", "string", "", "",
                    "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "Other", "", "", "",

                    "Password", "Password", "string", "", "",
                    "Specifies the password of the authenticating user account.",
                    "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Password,AzurePassword,LDAP,NTLM", "", "",
                    "Password", "RequiredBasic", "", "true",

                    "PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "",
                    "Specifies the maximum idle time, in seconds, that a connection can remain in the pool before being closed.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "PoolIdleTimeout", "", "", "",

                    "PoolMaxSize", "Pool Max Size", "int", "100", "",
                    "Specifies the maximum number of connections allowed in the connection pool. The default value is 100. Set to 0 or a negative value to disable pooling.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "PoolMaxSize", "", "", "",

                    "PoolMinSize", "Pool Min Size", "int", "1", "",
                    "Specifies the minimum number of connections maintained in the connection pool. The default value is 1.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "PoolMinSize", "", "", "",

                    "PoolWaitTime", "Pool Wait Time", "int", "60", "",
                    "Specifies the maximum number of seconds a connection request waits for an available connection in the pool. If the wait exceeds this time, an error is returned. The default is 60 seconds.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "PoolWaitTime", "", "", "",

                    "Port", "Port", "string", "3306", "",
                    "Specifies the port number used to connect to the MySQL server. This property supports both single-node and clustered environments. For clusters, you may specify a comma-separated list of ports that correspond to each server in the Server property.",
                    "true", "Authentication", "true", "", "4", "1", "", "", "",
                    "Port", "RequiredBasic", "", "",

                    "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY",
                    "Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.",
                    "false", "Proxy", "true", "", "4", "26", "", "", "",
                    "ProxyAuthScheme", "", "", "",

                    "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "",
                    "Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.",
                    "false", "Proxy", "true", "", "1", "26", "", "", "",
                    "ProxyAutoDetect", "", "", "",

                    "ProxyExceptions", "Proxy Exceptions", "string", "", "",
                    "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.",
                    "false", "Proxy", "true", "", "10", "26", "", "", "",
                    "ProxyExceptions", "", "", "",

                    "ProxyPassword", "Proxy Password", "string", "", "",
                    "The password associated with the user specified in the ProxyUser connection property.",
                    "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "",
                    "ProxyPassword", "", "", "",

                    "ProxyPort", "Proxy Port", "int", "80", "",
                    "The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.",
                    "false", "Proxy", "true", "", "3", "26", "", "", "",
                    "ProxyPort", "", "", "",

                    "ProxyServer", "Proxy Server", "string", "", "",
                    "The hostname or IP address of the proxy server that you want to route HTTP traffic through.",
                    "false", "Proxy", "true", "", "2", "26", "", "", "",
                    "ProxyServer", "", "", "",

                    "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL",
                    "The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.",
                    "false", "Proxy", "true", "", "7", "26", "", "", "",
                    "ProxySSLType", "", "", "",

                    "ProxyUser", "Proxy User", "string", "", "",
                    "The username of a user account registered with the proxy server specified in the ProxyServer connection property.",
                    "false", "Proxy", "true", "", "5", "26", "", "", "",
                    "ProxyUser", "", "", "",

                    "QueryPassthrough", "Query Passthrough", "bool", "true", "",
                    "This option passes the query to the MySQL server as is.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "QueryPassthrough", "", "", "",

                    "Readonly", "Readonly", "bool", "false", "",
                    "Toggles read-only access to MySQL from the provider.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "Readonly", "", "", "",

                    "RTK", "RTK", "string", "", "",
                    "Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "RTK", "", "", "",

                    "Server", "Server", "string", "", "",
                    "Specifies the host name or IP address of the MySQL server to connect to. This property supports both single-server and clustered environments through comma-separated values.",
                    "true", "Authentication", "true", "", "3", "1", "", "", "",
                    "Server", "RequiredBasic", "", "",

                    "ServerTimeZone", "Server Time Zone", "string", "", "",
                    "Specifies the timezone identifier for the MySQL server, based on the current edition and platform. This setting controls how the driver interprets and converts datetime values between the server and client.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "ServerTimeZone", "", "", "",

                    "SSHAuthMode", "SSH Auth Mode", "string", "Password", "None,Password,Public_Key",
                    "The authentication method used when establishing an SSH Tunnel to the service.",
                    "false", "SSH", "true", "", "1", "21", "", "", "",
                    "SSHAuthMode", "", "", "",

                    "SSHClientCert", "SSH Client Cert", "string", "", "",
                    "A certificate to be used for authenticating the SSHUser.",
                    "false", "SSH", "true", "SENSITIVE", "2", "21", "", "", "MULTILINE",
                    "SSHClientCert", "", "", "",

                    "SSHClientCertPassword", "SSH Client Cert Password", "string", "", "",
                    "The password of the SSHClientCert key if it has one.",
                    "false", "SSH", "true", "PASSWORD", "3", "21", "", "", "",
                    "SSHClientCertPassword", "", "", "",

                    "SSHClientCertSubject", "SSH Client Cert Subject", "string", "*", "",
                    "The subject of the SSH client certificate.",
                    "false", "SSH", "true", "", "4", "21", "", "", "",
                    "SSHClientCertSubject", "", "", "",

                    "SSHClientCertType", "SSH Client Cert Type", "string", "PEMKEY_FILE", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB",
                    "The type of SSHClientCert private key.",
                    "false", "SSH", "true", "", "5", "21", "", "", "",
                    "SSHClientCertType", "", "", "",

                    "SSHPassword", "SSH Password", "string", "", "",
                    "The SSH password.",
                    "false", "SSH", "true", "PASSWORD", "9", "21", "", "", "",
                    "SSHPassword", "", "", "",

                    "SSHPort", "SSH Port", "string", "22", "",
                    "The SSH port.",
                    "false", "SSH", "true", "", "7", "21", "", "", "",
                    "SSHPort", "", "", "",

                    "SSHServer", "SSH Server", "string", "", "",
                    "The SSH server.",
                    "false", "SSH", "true", "", "6", "21", "", "", "",
                    "SSHServer", "", "", "",

                    "SSHServerFingerprint", "SSH Server Fingerprint", "string", "", "",
                    "The SSH server fingerprint.",
                    "false", "SSH", "true", "", "10", "21", "", "", "",
                    "SSHServerFingerprint", "", "", "",

                    "SSHUser", "SSH User", "string", "", "",
                    "The SSH user.",
                    "false", "SSH", "true", "", "8", "21", "", "", "",
                    "SSHUser", "", "", "",

                    "SSLClientCert", "SSL Client Cert", "string", "", "",
                    "Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.",
                    "false", "SSL", "true", "SENSITIVE", "1", "20", "", "", "MULTILINE",
                    "SSLClientCert", "", "", "",

                    "SSLClientCertPassword", "SSL Client Cert Password", "string", "", "",
                    "Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.",
                    "false", "SSL", "true", "PASSWORD", "3", "20", "", "", "",
                    "SSLClientCertPassword", "", "", "",

                    "SSLClientCertSubject", "SSL Client Cert Subject", "string", "*", "",
                    "Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.",
                    "false", "SSL", "true", "", "4", "20", "", "", "",
                    "SSLClientCertSubject", "", "", "",

                    "SSLClientCertType", "SSL Client Cert Type", "string", "USER", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB",
                    "Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.",
                    "false", "SSL", "true", "", "2", "20", "", "", "",
                    "SSLClientCertType", "", "", "",

                    "SSLServerCert", "SSL Server Cert", "string", "", "",
                    "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.",
                    "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE",
                    "SSLServerCert", "", "", "",

                    "Tables", "Tables", "string", "", "",
                    "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .",
                    "false", "Schema", "true", "", "3", "35", "", "", "",
                    "Tables", "", "", "",

                    "Timeout", "Timeout", "int", "30", "",
                    "This setting defines how long (in seconds) an operation is allowed to run before the system automatically considers it as having timed out. If the operation does not finish within the specified time, a timeout error is thrown. The default value is set to 30 seconds.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "Timeout", "", "", "",

                    "TinyInt1Type", "Tiny Int1 Type", "string", "TINYINT", "TINYINT,BIT,BOOLEAN",
                    "Defines the presentation type used to display small integer values.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "TinyInt1Type", "", "", "",

                    "UseConnectionPooling", "Use Connection Pooling", "bool", "False", "",
                    "Enables the connection pooling feature, which allows the provider to reuse existing connections instead of creating new ones for each request.",
                    "false", "", "true", "", "", "99", "", "", "ASTERIABASIC",
                    "UseConnectionPooling", "", "", "",

                    "User", "User", "string", "", "",
                    "Specifies the user ID of the authenticating MySQL user account.",
                    "true", "Authentication", "true", "", "5", "1", "AuthScheme=Password,AzurePassword,AzureAD,LDAP,NTLM", "", "",
                    "User", "RequiredBasic", "", "true",

                    "UseSSH", "Use SSH", "bool", "false", "",
                    "Whether to tunnel the MySQL connection over SSH. Use SSH.",
                    "false", "SSH", "true", "", "15", "21", "", "", "",
                    "UseSSH", "", "", "",

                    "UseSSL", "Use SSL", "bool", "false", "",
                    "This property determines whether Secure Sockets Layer (SSL) is enabled for communication. By default, SSL is set to 'false', meaning that communications are not encrypted unless explicitly enabled.",
                    "false", "Authentication", "true", "", "13", "1", "", "", "",
                    "UseSSL", "UnRequiredBasic", "", "",

                    "Verbosity", "Verbosity", "string", "1", "",
                    "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.",
                    "false", "Logging", "true", "", "5", "30", "", "", "",
                    "Verbosity", "", "", "",

                    "Views", "Views", "string", "", "",
                    "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .",
                    "false", "Schema", "true", "", "4", "35", "", "", "",
                    "Views", "", "", "",

                    "ZeroDatesToNull", "Zero Dates To Null", "bool", "True", "",
                    "This property determines whether Date and DateTime values consisting entirely of zeros (for example, '0000-00-00' or '0000-00-00 00:00:00') are returned as NULL values. By default, this property is set to 'true', meaning any invalid date or datetime values represented as all zeros is returned as NULL instead of their original value.",
                    "false", "", "true", "", "", "99", "", "", "",
                    "ZeroDatesToNull", "", "", "",

                    "AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "AllowNormalizeBitAsBool", "", "", "",

                    "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "AllowReadOnlyColumnsInUpdate", "", "", "",

                    "AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "AppendZeroSuffixToDecimal", "", "", "",

                    "BooleanAsBit", "Boolean As Bit", "bool", "True", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "BooleanAsBit", "", "", "",

                    "BooleanColumnSize", "Boolean Column Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "BooleanColumnSize", "", "", "",

                    "CacheCommandTimeout", "Cache Command Timeout", "string", "300", "",
                    "",
                    "false", "Caching", "false", "", "50", "40", "", "", "",
                    "CacheCommandTimeout", "", "", "",

                    "CacheDbHasPoolingEnabled", "Cache Db Has Pooling Enabled", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "CacheDbHasPoolingEnabled", "", "", "",

                    "CacheOptions", "Cache Options", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "53", "40", "", "", "",
                    "CacheOptions", "", "", "",

                    "CacheSchema", "Cache Schema", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "25", "40", "", "", "",
                    "CacheSchema", "", "", "",

                    "CacheStatusConnection", "Cache Status Connection", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "54", "40", "", "", "",
                    "CacheStatusConnection", "", "", "",

                    "CacheStatusProvider", "Cache Status Provider", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "55", "40", "", "", "",
                    "CacheStatusProvider", "", "", "",

                    "CacheTransactionSize", "Cache Transaction Size", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "56", "40", "", "", "",
                    "CacheTransactionSize", "", "", "",

                    "Charset", "Charset", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Charset", "", "", "",

                    "CheckPromptMode", "Check Prompt Mode", "bool", "True", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "CheckPromptMode", "", "", "",

                    "Class", "Class", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Class", "", "", "",

                    "ClientCulture", "Client Culture", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ClientCulture", "", "", "",

                    "ConnectTimeout", "Connect Timeout", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ConnectTimeout", "", "", "",

                    "ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ContentBidiFormatStr", "", "", "",

                    "ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ConvertDatetimeToGMT", "", "", "",

                    "Culture", "Culture", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Culture", "", "", "",

                    "CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "CustomizedDefaultCatalogName", "", "", "",

                    "CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "CustomizedDefaultSchemaName", "", "", "",

                    "CustomizedLog", "Customized Log", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "CustomizedLog", "", "", "",

                    "DatabaseIsSchema", "Database Is Schema", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "DatabaseIsSchema", "", "", "",

                    "DateStringFormat", "Date String Format", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DateStringFormat", "", "", "",

                    "DateTimeStringFormat", "Date Time String Format", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DateTimeStringFormat", "", "", "",

                    "DbTable", "Db Table", "string", "", "",
                    "",
                    "false", "Spark", "false", "", "1", "51", "", "", "",
                    "DbTable", "", "", "",

                    "DecimalRoundingMode", "Decimal Rounding Mode", "string", "HalfEven", "HalfEven,HalfUp",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DecimalRoundingMode", "", "", "",

                    "DefaultBinarySize", "Default Binary Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DefaultBinarySize", "", "", "",

                    "DefaultColumnSize", "Default Column Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DefaultColumnSize", "", "", "",

                    "DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DefaultDecimalPrecision", "", "", "",

                    "DefaultDecimalScale", "Default Decimal Scale", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DefaultDecimalScale", "", "", "",

                    "DefaultFetchSize", "Default Fetch Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "DefaultFetchSize", "", "", "",

                    "DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DefaultLongVarcharColumnSize", "", "", "",

                    "DefaultTimestampScale", "Default Timestamp Scale", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DefaultTimestampScale", "", "", "",

                    "DisableTelemetry", "Disable Telemetry", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DisableTelemetry", "", "", "",

                    "Driver", "Driver", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Driver", "", "", "",

                    "DriverConfigOnly", "Driver Config Only", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "DriverConfigOnly", "", "", "",

                    "EmptyDateValue", "Empty Date Value", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EmptyDateValue", "", "", "",

                    "EnabledScriptTypes", "Enabled Script Types", "string", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "EnabledScriptTypes", "", "", "",

                    "EnableExecSpSchemaOnlyQuery", "Enable Exec Sp Schema Only Query", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EnableExecSpSchemaOnlyQuery", "", "", "",

                    "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EnableLooseCriteriaEvaluation", "", "", "",

                    "EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EnableMultipeSyncs", "", "", "",

                    "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EnablePowerBICriteriaModifier", "", "", "",

                    "EncAlgo", "Enc Algo", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EncAlgo", "", "", "",

                    "EncIV", "Enc IV", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EncIV", "", "", "",

                    "EncKey", "Enc Key", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EncKey", "", "", "",

                    "EncKeyLen", "Enc Key Len", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "EncKeyLen", "", "", "",

                    "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ExcludeEmbeddedSchemas", "", "", "",

                    "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "bool", "True", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ExecuteStoredProcForSchema", "", "", "",

                    "FetchSize", "Fetch Size", "int", "", "",
                    "",
                    "false", "Spark", "false", "", "3", "51", "", "", "",
                    "FetchSize", "", "", "",

                    "FullTextSearchMode", "Full Text Search Mode", "string", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "FullTextSearchMode", "", "", "",

                    "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "HideConnectionStringInLog", "", "", "",

                    "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "HideCustomerDataInExceptions", "", "", "",

                    "HideProperties", "Hide Properties", "string", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "HideProperties", "", "", "",

                    "IdentifierQuoteString", "Identifier Quote String", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "IdentifierQuoteString", "", "", "",

                    "IgnoreTypeErrors", "Ignore Type Errors", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "IgnoreTypeErrors", "", "", "",

                    "IgnoreTypes", "Ignore Types", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "IgnoreTypes", "", "", "",

                    "IncludeSynonyms", "Include Synonyms", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "IncludeSynonyms", "", "", "",

                    "IntegratedSecurity", "Integrated Security", "bool", "False", "",
                    "",
                    "false", "Authentication", "false", "", "12", "1", "AuthScheme=NTLM", "", "RSBN",
                    "IntegratedSecurity", "UnRequiredBasic", "", "",

                    "InvariantDecimalString", "Invariant Decimal String", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "InvariantDecimalString", "", "", "",

                    "Jar", "Jar", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Jar", "", "", "",

                    "JavaTrustStorePassword", "Java Trust Store Password", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "JavaTrustStorePassword", "", "", "",

                    "JavaTrustStorePath", "Java Trust Store Path", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "JavaTrustStorePath", "", "", "",

                    "JavaTrustStoreProvider", "Java Trust Store Provider", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "JavaTrustStoreProvider", "", "", "",

                    "JavaTrustStoreType", "Java Trust Store Type", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "JavaTrustStoreType", "", "", "",

                    "JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "JdbcDriverClassName", "", "", "",

                    "JdbcURL", "Jdbc URL", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "JdbcURL", "", "", "",

                    "LogPrefix", "Log Prefix", "string", "", "",
                    "",
                    "false", "Logging", "false", "", "20", "30", "", "", "",
                    "LogPrefix", "", "", "",

                    "MaxBinarySize", "Max Binary Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MaxBinarySize", "", "", "",

                    "MaxBytesInFlight", "Max Bytes In Flight", "int", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "MaxBytesInFlight", "", "", "",

                    "MaxKeyColumnSize", "Max Key Column Size", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MaxKeyColumnSize", "", "", "",

                    "MaxPrecision", "Max Precision", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MaxPrecision", "", "", "",

                    "MaxThreads", "Max Threads", "string", "5", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MaxThreads", "", "", "",

                    "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MetadataBidiFormatStr", "", "", "",

                    "MetadataSources", "Metadata Sources", "string", "ALL", "ALL,User",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MetadataSources", "", "", "",

                    "MinimumDateTime", "Minimum Date Time", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "MinimumDateTime", "", "", "",

                    "NetWriteTimeout", "Net Write Timeout", "int", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "NetWriteTimeout", "", "", "",

                    "OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "",
                    "",
                    "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "",
                    "OAuthEncryptKey", "", "", "",

                    "OAuthRefreshContext", "OAuth Refresh Context", "string", "", "",
                    "",
                    "false", "OAuth", "false", "", "", "", "", "true", "",
                    "OAuthRefreshContext", "", "", "",

                    "OdaDriverClass", "Oda Driver Class", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "OdaDriverClass", "", "", "",

                    "OdaJndiName", "Oda Jndi Name", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "OdaJndiName", "", "", "",

                    "OdaPassword", "Oda Password", "string", "", "",
                    "",
                    "false", "", "false", "PASSWORD", "", "", "", "", "",
                    "OdaPassword", "", "", "",

                    "OdaPropertyConfigId", "Oda Property Config Id", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "OdaPropertyConfigId", "", "", "",

                    "OdaURL", "Oda URL", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "OdaURL", "", "", "",

                    "OdaUser", "Oda User", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "OdaUser", "", "", "",

                    "OEMKey", "OEM Key", "string", "", "",
                    "",
                    "false", "", "false", "SENSITIVE", "", "", "", "", "",
                    "OEMKey", "", "", "",

                    "PLI", "PLI", "string", "", "",
                    "",
                    "false", "", "false", "SENSITIVE", "", "", "", "", "",
                    "PLI", "", "", "",

                    "PreferredDateFormats", "Preferred Date Formats", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "PreferredDateFormats", "", "", "",

                    "PreferredTimeFormats", "Preferred Time Formats", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "PreferredTimeFormats", "", "", "",

                    "PreloadDataLocation", "Preload Data Location", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "FILESELECTOR",
                    "PreloadDataLocation", "", "", "",

                    "Prompt", "Prompt", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Prompt", "", "", "",

                    "ProviderPermissions", "Provider Permissions", "string", "All", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ProviderPermissions", "", "", "",

                    "PWD", "PWD", "string", "", "",
                    "",
                    "false", "", "false", "PASSWORD", "", "", "", "", "",
                    "PWD", "", "", "",

                    "Query", "Query", "string", "", "",
                    "",
                    "false", "Spark", "false", "", "2", "51", "", "", "",
                    "Query", "", "", "",

                    "QueryCache", "Query Cache", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "57", "40", "", "", "",
                    "QueryCache", "", "", "",

                    "RemarksReporting", "Remarks Reporting", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "RemarksReporting", "", "", "",

                    "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ReplaceInvalidDatesWithNull", "", "", "",

                    "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ReplaceInvalidTypesWithNull", "", "", "",

                    "ReplaceInvalidValuesWithNull", "Replace Invalid Values With Null", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ReplaceInvalidValuesWithNull", "", "", "",

                    "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "",
                    "",
                    "false", "Caching", "false", "", "58", "40", "", "", "",
                    "ReplicateIgnoreDeletedErrors", "", "", "",

                    "ReplicateInterval", "Replicate Interval", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "59", "40", "", "", "",
                    "ReplicateInterval", "", "", "",

                    "ReplicateStartDate", "Replicate Start Date", "string", "", "",
                    "",
                    "false", "Caching", "false", "", "60", "40", "", "", "",
                    "ReplicateStartDate", "", "", "",

                    "ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ReportMetadataExceptions", "", "", "",

                    "ReportSignedTypes", "Report Signed Types", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "ReportSignedTypes", "", "", "",

                    "ReturnCatalog", "Return Catalog", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ReturnCatalog", "", "", "",

                    "ReturnSchema", "Return Schema", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "ReturnSchema", "", "", "",

                    "ReturnViewsAsTables", "Return Views As Tables", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ReturnViewsAsTables", "", "", "",

                    "RewriteBatchedStatements", "Rewrite Batched Statements", "bool", "true", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "RewriteBatchedStatements", "", "", "",

                    "SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SchemaCacheDuration", "", "", "",

                    "Scope", "Scope", "string", "", "",
                    "",
                    "false", "OAuth", "false", "", "16", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "",
                    "Scope", "", "", "",

                    "SelectMethod", "Select Method", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SelectMethod", "", "", "",

                    "Serialization.Format", "Serialization.Format", "string", "", "",
                    "",
                    "false", "Spark", "false", "", "4", "51", "", "", "",
                    "Serialization.Format", "", "", "",

                    "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SetBigStringTryClob", "", "", "",

                    "SQLDBMSName", "SQLDBMS Name", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SQLDBMSName", "", "", "",

                    "SSLCert", "SSL Cert", "string", "", "",
                    "",
                    "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE",
                    "SSLCert", "", "", "",

                    "SSLEnabledProtocols", "SSL Enabled Protocols", "int", "4032", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "SSLEnabledProtocols", "", "", "",

                    "SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SupportAccessLinkedMode", "", "", "",

                    "SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "SupportEnhancedSQL", "", "", "",

                    "SupportNativeDataType", "Support Native Data Type", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SupportNativeDataType", "", "", "",

                    "SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SupportsCatalogsInTableDefinitions", "", "", "",

                    "SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "SupportsSchemasInTableDefinitions", "", "", "",

                    "TestPooledConnection", "Test Pooled Connection", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "TestPooledConnection", "", "", "",

                    "ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ThrowsKeyNotFound", "", "", "",

                    "TimeStringFormat", "Time String Format", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "TimeStringFormat", "", "", "",

                    "TokenStoreContext", "Token Store Context", "string", "", "",
                    "",
                    "false", "OAuth", "false", "", "", "", "", "", "",
                    "TokenStoreContext", "", "", "",

                    "TransactionAsBatch", "Transaction As Batch", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "TransactionAsBatch", "", "", "",

                    "UID", "UID", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "UID", "", "", "",

                    "URL", "URL", "string", "", "",
                    "",
                    "false", "Authentication", "false", "", "1", "1", "", "", "",
                    "URL", "", "", "",

                    "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "UseCacheInAccessLinkedMode", "", "", "",

                    "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "UseColumnLabelAsColumnName", "", "", "",

                    "UseCursorFetch", "Use Cursor Fetch", "string", "", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "UseCursorFetch", "", "", "",

                    "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "UseInternalSecurityAPI", "", "", "",

                    "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "UsePlatformSSLValidator", "", "", "",

                    "Username", "Username", "string", "", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "Username", "", "", "",

                    "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "",
                    "",
                    "false", "", "false", "", "", "", "", "", "",
                    "ValidateStoredProcedureParameters", "", "", "",

                    "WebServerTimeout", "Web Server Timeout", "int", "120", "",
                    "",
                    "false", "OAuth", "false", "", "", "", "", "", "",
                    "WebServerTimeout", "", "", "",

                    "YearIsDateType", "Year Is Date Type", "bool", "true", "",
                    "",
                    "false", "", "false", "", "", "99", "", "", "",
                    "YearIsDateType", "", "", ""
                };
                // Worked example: AuthScheme is the second record, so its name is at index 19 and
                // its default Password at 22. Its accepted list Password,NTLM,… is at 23, its
                // category Authentication at 26 and its empty condition at 31. When offset 11 is
                // filled, it follows the category: Authentication 1, OAuth 10, SSL 20, SSH 21,
                // Firewall 25, Proxy 26, Logging 30, Schema 35, Caching 40, Spark 51.
                // Uncategorized rows use 99 or leave it empty. Names within each run are in
                // alphabetical order, ignoring case.
                table.properties = entries;
            }
            // Reads the field rather than the local entries, so this line serves both the first
            // call and every cached call. After a concurrent first build, it returns whichever
            // array was stored last.
            return properties;
        }
        /// <summary>
        /// Empty constructor: the table is not built here but on the first GetMetadata call. Each
        /// instance created with it keeps its own separate array, independent of the shared
        /// Instance.
        /// </summary>
        public PropertyMetadataTable()
        {
        }
        /// <summary>
        /// Shared instance, created when the type is initialized. Its array is still built only
        /// when GetMetadata is first called on it. It is a plain static field, not readonly, so
        /// code with access to it can replace it with another instance. That replacement would
        /// start with an unbuilt table.
        /// </summary>
        public static PropertyMetadataTable Instance = new PropertyMetadataTable();
    }
}
