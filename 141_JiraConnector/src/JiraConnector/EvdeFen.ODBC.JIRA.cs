/*
 * Holds a table of connection-property metadata as one flat string array and hands it out on
 * request. GetPropertyEntries builds the array on its first call, stores it in the instance field,
 * and returns that same array on every later call, so all callers of one instance read a single
 * shared array. The static Instance gives one ready-made catalog that callers can share. Nothing
 * in the array marks where one property ends and the next begins. A value's meaning therefore
 * comes only from its slot within its fixed-width row, counted from the start of the array.
 */
using JiraConnector;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Security;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Concurrent;
using System.Windows.Forms.Design;
namespace JiraConnector {
    /// <summary>
    /// Sealed catalog that derives from ConfigurationBase and adds one lazily built string table.
    /// None of the base type's members are used here. The class adds no state besides the cached
    /// array.
    /// </summary>
    internal sealed class ConnectionPropertyCatalog3 : ConfigurationBase {
        /// <summary>
        /// Stays null until GetPropertyEntries first runs, then points at the cached table for the
        /// rest of the instance's life. The array is never replaced after that, so a caller that
        /// writes into an element changes what every later caller of this instance sees.
        /// </summary>
        private string[] entries;

        // Each property occupies 19 consecutive entries.
        public string[] GetPropertyEntries() {
            // The null test makes the large literal below run once per instance rather than once
            // per call. With two instances, each builds its own copy. Through the shared Instance
            // there is only one copy.
            if (entries == null) {
                // Property k starts at index 19*k. For example, AcceptLanguage fills indices 0 to
                // 18, so APIToken starts at 19. Its type, the third slot, is entries[21] =
                // "string", and entries[34], the sixteenth slot, repeats the name "APIToken".
                // Adding or dropping a single string in any row shifts every later row and breaks
                // all of these offsets. Rows are added or removed only as whole groups of
                // nineteen. Slot order must stay the same in every row.
                entries = new string[] {
                    "AcceptLanguage", "Accept Language", "string", "", "", "Set this Property to send the Accept-Language request header. The accepted values follow the IETF BCP 47 standard for language tags and if is set to a unknown locale it will be ignored.", "false", "", "true", "", "", "99", "", "", "", "AcceptLanguage", "", "", "",
                    "APIToken", "API Token", "string", "", "", "APIToken of the currently authenticated user.", "true", "Authentication", "true", "SENSITIVE", "7", "1", "AuthScheme=APIToken", "", "", "APIToken", "RequiredBasic", "", "",
                    "AuthKey", "Auth Key", "string", "", "", "The authentication secret used to request and obtain the OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "33", "10", "OAuthVersion=1.0", "", "OAUTHFIELD", "AuthKey", "", "", "",
                    "AuthScheme", "Auth Scheme", "string", "OAuth", "Anonymous,OAuth,PAT,APIToken,Basic,Crowd,OKTA,LDAP", "The type of authentication to use when connecting to Jira.", "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",
                    "AuthToken", "Auth Token", "string", "", "", "The authentication token used to request and obtain the OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "32", "10", "OAuthVersion=1.0", "", "OAUTHFIELD", "AuthToken", "", "", "",
                    "BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
                    "CallbackURL", "Callback URL", "string", "", "", "The URL users return to after authenticating to Jira via OAuth.", "false", "OAuth", "true", "", "15", "10", "AuthScheme=OAuth,OAuth2,AzureAD", "", "CATORDINAL=1", "CallbackURL", "", "", "",
                    "CertificateStore", "Certificate Store", "string", "", "", "The certificate store used for Jira authentication.", "false", "OAuth", "true", "", "42", "10", "OAuthVersion=1.0", "", "FILESELECTOR", "CertificateStore", "", "", "",
                    "CertificateStorePassword", "Certificate Store Password", "string", "", "", "The password of the certificate store used with Jira authentication.", "false", "OAuth", "true", "PASSWORD", "44", "10", "OAuthVersion=1.0", "", "", "CertificateStorePassword", "", "", "",
                    "CertificateStoreType", "Certificate Store Type", "string", "USER", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P10BFILE,SSHPUBLIC_KEY_FILE,PPKFILE,XMLFILE,XMLBLOB", "The type of certificate store used with Jira Private Application authentication.", "false", "OAuth", "true", "", "41", "10", "OAuthVersion=1.0", "", "", "CertificateStoreType", "", "", "",
                    "CertificateSubject", "Certificate Subject", "string", "", "", "The subject of the certificate used with Jira Private Application authentication.", "false", "OAuth", "true", "", "43", "10", "OAuthVersion=1.0", "", "", "CertificateSubject", "", "", "",
                    "CloudId", "Cloud Id", "string", "", "", "The Cloud Id for the Atlassian site that was authorized.", "false", "OAuth", "true", "", "17", "10", "OAuthVersion=2.0", "true", "", "CloudId", "", "", "",
                    "FirewallPassword", "Firewall Password", "string", "", "", "Specifies the password of the user account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
                    "FirewallPort", "Firewall Port", "int", "0", "", "Specifies the TCP port to be used for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
                    "FirewallServer", "Firewall Server", "string", "", "", "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
                    "FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
                    "FirewallUser", "Firewall User", "string", "", "", "Identifies the user ID of the account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
                    "IncludeCustomFields", "Include Custom Fields", "bool", "false", "", "A boolean indicating whether custom fields should be included in the column listing of the Issues table.", "false", "", "true", "", "", "", "", "", "", "IncludeCustomFields", "UnrequiredBasic", "", "",
                    "IncludeMetadataDescription", "Include Metadata Description", "string", "NONE", "NONE,Columns", "Set this property to Columns to retrieve descriptions for custom fields. If retrieval of descriptions for custom fields fails (e.g., due to permission restrictions), the driver will revert to the default behavior (Descriptions will be null) and log the reason for failure.", "false", "", "true", "", "", "99", "", "", "", "IncludeMetadataDescription", "", "", "",
                    "InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH", "Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.", "false", "OAuth", "true", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1", "InitiateOAuth", "", "", "",
                    "KeyColumnOperators", "Key Column Operators", "string", "Server-Side", "", "Specifies how to handle logical and comparison operators applied to Id and Key columns when constructing JQL filters. This property helps manage cases where invalid Id or Key values in JQL filters might otherwise lead to errors or unexpected results, particularly when paired with the UseJqlSearchEndpoint connection property on Jira Cloud.", "false", "", "true", "", "", "", "", "", "", "KeyColumnOperators", "", "", "",
                    "Location", "Location", "string", "%APPDATA%\\EvdeFen\\JIRA Data Provider\\Schema", "", "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
                    "Logfile", "Logfile", "string", "", "", "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
                    "LogModules", "Log Modules", "string", "", "", "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
                    "MaxLogFileCount", "Max Log File Count", "int", "-1", "", "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
                    "MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
                    "MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
                    "MaxThreads", "Max Threads", "string", "20", "", "Specifies the number of concurrent requests.", "false", "", "true", "", "", "99", "", "", "", "MaxThreads", "", "", "",
                    "OAuthAccessToken", "OAuth Access Token", "string", "", "", "A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.", "true", "OAuth", "true", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthAccessToken", "", "", "false",
                    "OAuthAccessTokenSecret", "OAuth Access Token Secret", "string", "", "", "The OAuth access token secret for connecting using OAuth.", "true", "OAuth", "true", "SENSITIVE", "6", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthAccessTokenSecret", "", "", "",
                    "OAuthClientId", "OAuth Client Id", "string", "", "", "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzurePassword", "", "OAUTHFIELD UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthClientId", "", "", "",
                    "OAuthClientSecret", "OAuth Client Secret", "string", "", "", "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthClientSecret", "", "", "",
                    "OAuthExpiresIn", "OAuth Expires In", "string", "", "", "Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.", "false", "OAuth", "true", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false",
                    "OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "Gets and refreshes the currently-active OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthRefreshToken", "", "", "false",
                    "OAuthSettingsLocation", "OAuth Settings Location", "string", "%APPDATA%\\EvdeFen\\JIRA Data Provider\\OAuthSettings.txt", "", "Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.", "false", "OAuth", "true", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1 FILESELECTOR", "OAuthSettingsLocation", "", "", "",
                    "OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.", "false", "OAuth", "true", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "",
                    "OAuthVerifier", "OAuth Verifier", "string", "", "", "Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.", "false", "OAuth", "true", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1", "OAuthVerifier", "", "", "false",
                    "OAuthVersion", "OAuth Version", "string", "2.0", "1.0,2.0", "The version of OAuth being used.", "false", "OAuth", "true", "", "2", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "CATORDINAL=1", "OAuthVersion", "", "", "",
                    "Other", "Other", "string", "", "", "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
                    "Pagesize", "Pagesize", "int", "5000", "", "Specifies the maximum number of results to return from Jira, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.", "false", "", "true", "", "", "", "", "", "", "Pagesize", "", "", "",
                    "Password", "Password", "string", "", "", "Specifies the password of the authenticating user account.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Basic,LDAP,OKTA,CROWD", "", "", "Password", "RequiredBasic", "", "true",
                    "PAT", "PAT", "string", "", "", "Personal Access Token of the currently authenticated user.", "true", "Authentication", "true", "SENSITIVE", "8", "1", "AuthScheme=PAT", "", "", "PAT", "RequiredBasic", "", "",
                    "ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
                    "ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.", "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
                    "ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.", "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
                    "ProxyPassword", "Proxy Password", "string", "", "", "The password associated with the user specified in the ProxyUser connection property.", "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
                    "ProxyPort", "Proxy Port", "int", "80", "", "The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.", "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
                    "ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of the proxy server that you want to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
                    "ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
                    "ProxyUser", "Proxy User", "string", "", "", "The username of a user account registered with the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
                    "PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
                    "Readonly", "Readonly", "bool", "false", "", "Toggles read-only access to Jira from the provider.", "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",
                    "RTK", "RTK", "string", "", "", "Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.", "true", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",
                    "Scope", "Scope", "string", "", "", "This determines the scopes that the OAuth application requests from Jira. The default scopes are: read:jira-work manage:jira-project manage:jira-configuration read:jira-user write:jira-work manage:jira-data-provider read:board-scope:jira-software write:board-scope:jira-software read:board-scope.admin:jira-software read:epic:jira-software read:sprint:jira-software write:sprint:jira-software delete:sprint:jira-software read:project:jira read:issue-details:jira read:jql:jira offline_access.", "false", "OAuth", "true", "", "7", "10", "", "", "", "Scope", "", "", "",
                    "SSLClientCert", "SSL Client Cert", "string", "", "", "Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.", "false", "SSL", "true", "SENSITIVE", "1", "20", "", "", "MULTILINE", "SSLClientCert", "", "", "",
                    "SSLClientCertPassword", "SSL Client Cert Password", "string", "", "", "Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.", "false", "SSL", "true", "PASSWORD", "3", "20", "", "", "", "SSLClientCertPassword", "", "", "",
                    "SSLClientCertSubject", "SSL Client Cert Subject", "string", "*", "", "Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.", "false", "SSL", "true", "", "4", "20", "", "", "", "SSLClientCertSubject", "", "", "",
                    "SSLClientCertType", "SSL Client Cert Type", "string", "USER", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB", "Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.", "false", "SSL", "true", "", "2", "20", "", "", "", "SSLClientCertType", "", "", "",
                    "SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
                    "SSOAppName", "SSO App Name", "string", "", "", "App Name used with SSO for IdPs that require it.", "false", "SSO", "true", "", "19", "5", "AuthScheme=Crowd", "", "", "SSOAppName", "RequiredBasic", "", "",
                    "SSOAppPassword", "SSO App Password", "string", "", "", "App Password used with SSO for IdPs that require it.", "false", "SSO", "true", "SENSITIVE", "20", "5", "AuthScheme=Crowd", "", "", "SSOAppPassword", "RequiredBasic", "", "",
                    "SSOExchangeUrl", "SSO Exchange Url", "string", "", "", "The URL used for consuming the SAML response and exchanging it for service specific credentials.", "false", "SSO", "true", "", "11", "5", "AuthScheme=ADFS,Okta,OneLogin,PingFederate,CROWD", "", "", "SSOExchangeUrl", "RequiredBasic", "https://<authority of Jira instance>/plugins/servlet/samlsso", "",
                    "SSOLoginURL", "SSO Login URL", "string", "", "", "The identity provider's login URL.", "false", "SSO", "true", "", "8", "5", "AuthScheme=OKTA,Crowd", "", "", "SSOLoginURL", "RequiredBasic", "", "",
                    "SSOProperties", "SSO Properties", "string", "", "", "Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.", "false", "SSO", "true", "", "10", "5", "AuthScheme=ADFS,OKTA,OneLogin,PingFederate,AzureAD,CyberArk", "", "", "SSOProperties", "RequiredBasic", "e.g. APIToken=my_token;MFAType=OktaVerify;MFAPassCode=my_mfa_passcode;", "",
                    "Tables", "Tables", "string", "", "", "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
                    "Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",
                    "Timezone", "Timezone", "string", "", "", "Specify the timezone of the Jira instance in order to use the datetime filters accordingly and retrieve the results according to your timezone. An example of a timezone would be America/New_York.", "false", "", "true", "", "", "99", "", "", "", "Timezone", "", "", "",
                    "URL", "URL", "string", "", "", "The URL to your Jira endpoint.", "true", "Authentication", "true", "", "2", "1", "", "", "", "URL", "RequiredBasic", "https://yoursitename.atlassian.net", "",
                    "UseDefaultOrderBy", "Use Default Order By", "bool", "true", "", "Indicates if a default order by should be applied if none is specified in the query.", "false", "", "true", "", "", "99", "", "", "", "UseDefaultOrderBy", "", "", "",
                    "UseDisplayNames", "Use Display Names", "bool", "True", "", "Boolean determining if the display names for custom fields should be used instead of the API names.", "false", "", "true", "", "", "99", "", "", "", "UseDisplayNames", "", "", "",
                    "UseJqlSearchEndpoint", "Use Jql Search Endpoint", "bool", "true", "", "Enables the use of the new /rest/api/2/search/jql endpoint for querying issues and related entities in Jira Cloud.", "false", "", "true", "", "", "99", "", "", "", "UseJqlSearchEndpoint", "", "", "",
                    "User", "User", "string", "", "", "Specifies the user ID of the authenticating Jira user account.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=Basic,APIToken,LDAP,OKTA,CROWD", "", "", "User", "RequiredBasic", "", "true",
                    "UserDefinedViews", "User Defined Views", "string", "", "", "Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
                    "UseSimpleNames", "Use Simple Names", "bool", "False", "", "Boolean determining if simple names should be used for tables and columns.", "false", "", "true", "", "", "", "", "", "", "UseSimpleNames", "", "", "",
                    "Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",
                    "Views", "Views", "string", "", "", "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
                    "AutoCache", "Auto Cache", "bool", "false", "", "", "false", "Caching", "false", "", "1", "40", "", "", "", "AutoCache", "", "", "",
                    "CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\JIRA Data Provider", "", "", "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
                    "CacheMetadata", "Cache Metadata", "bool", "false", "", "", "false", "Caching", "false", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
                    "CacheTolerance", "Cache Tolerance", "int", "600", "", "", "false", "Caching", "false", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
                    "Offline", "Offline", "bool", "false", "", "", "false", "Caching", "false", "", "16", "40", "", "", "", "Offline", "", "", "",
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
                    "Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",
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
                    "HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
                    "HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
                    "HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
                    "IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
                    "IgnorePermissionsErrors", "Ignore Permissions Errors", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "IgnorePermissionsErrors", "", "", "",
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
                    "MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
                    "MetadataSources", "Metadata Sources", "string", "ALL", "ALL,User", "", "false", "", "false", "", "", "", "", "", "", "MetadataSources", "", "", "",
                    "MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
                    "NotifyUsers", "Notify Users", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "NotifyUsers", "", "", "",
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
                    "SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
                    "Serialization.Format", "Serialization.Format", "string", "", "", "", "false", "Spark", "false", "", "4", "51", "", "", "", "Serialization.Format", "", "", "",
                    "SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
                    "SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
                    "SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
                    "SSOPassword", "SSO Password", "string", "", "", "", "false", "SSO", "false", "PASSWORD", "100", "5", "", "", "", "SSOPassword", "", "", "",
                    "SSOProvider", "SSO Provider", "string", "CROWD", "CROWD", "", "false", "SSO", "false", "", "101", "5", "", "", "", "SSOProvider", "", "", "",
                    "SSOUser", "SSO User", "string", "", "", "", "false", "SSO", "false", "", "99", "5", "", "", "", "SSOUser", "", "", "",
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
                    "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
                    "UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
                    "UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
                    "UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
                    "UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
                    "Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
                    "UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
                    "UseSSO", "Use SSO", "bool", "false", "", "", "false", "SSO", "false", "", "102", "5", "", "", "", "UseSSO", "", "", "",
                    "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
                    "WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", ""
                };
            }
            // Returns the cached array itself rather than a copy. On the first call this is the
            // array just built; on later calls it is the one stored earlier.
            return entries;
        }
        /// <summary>
        /// Does no work of its own, so a new catalog starts with entries null. Its table is built
        /// only when GetPropertyEntries is first called on it.
        /// </summary>
        public ConnectionPropertyCatalog3() {
        }
        /// <summary>
        /// Created once when the type is initialized. Because the table is cached per instance,
        /// every caller going through this field shares one array and pays the build cost only on
        /// the first GetPropertyEntries call. The field is not readonly, so an assignment to it
        /// would replace the shared catalog for all later readers.
        /// </summary>
        public static ConnectionPropertyCatalog3 Instance = new ConnectionPropertyCatalog3();
    }
}
