/*
 * Supplies a fixed table of connection settings in which each setting is a run of 19 strings
 * stored back to back in one flat array. The first call to GetPropertyMetadata on an instance
 * builds the array and keeps it in that instance's private field. Every later call hands back that
 * same array unchanged. The static Instance field gives one shared catalog, so code that goes
 * through it builds the table only once. Readers find a setting by index arithmetic: record n
 * starts at n * 19, and a given offset holds the same kind of value in every record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NetSuiteConnector {
	/// <summary>
	/// Sealed catalog whose only instance state is the cached table; to PropertyCatalogBase it adds
	/// GetPropertyMetadata, a public constructor and the shared Instance. The table falls into two
	/// runs. Entries from AccountId through WebServiceHost have a description at offset 5 and
	/// "true" at offset 8. Entries from Verbosity onward have an empty description and "false" at
	/// offset 8. Each run is roughly in case-insensitive alphabetical order. Verbosity sits at the
	/// head of the second run and breaks that order, so code that looks up a key should scan the
	/// table rather than binary-search it.
	/// </summary>
	internal sealed class ConnectionPropertyCatalog2: PropertyCatalogBase {
		/// <summary>
		/// Cached table. It is null on a new object and is set once by GetPropertyMetadata. Its
		/// length is a multiple of 19: the key of record n is properties[n * 19], and offset k of
		/// that record is properties[n * 19 + k]. Example: AccountId fills indexes 0 to 18, so its
		/// display name is at 1 and its type "string" is at 2. The next record,
		/// AccountSupportsSuiteAnalyticsConnect, starts at 19, and its default "false" is at 22.
		/// Adding or dropping a single string shifts every later record, so each record must stay
		/// exactly 19 strings long.
		/// </summary>
		private string[] properties;
		/// <summary>
		/// Returns the table and builds it only while the cached field is still null. No copy is
		/// made. Every call after the first returns the very array stored in the field, so writing
		/// into an element changes what all later callers on this instance see, including users of
		/// the shared Instance. Nothing here parses or checks the strings. Every slot is raw text,
		/// and turning it into a bool, an int or a list is left to the caller.
		/// </summary>
		public string[] GetPropertyMetadata() {
			// Holds the result so that one return at the end serves both the call that builds the
			// table and the later calls that reuse it.
			string[] a;
			// Only the first call on an instance enters this block. No lock is taken, so two
			// threads making that first call together can each build an array. Both arrays hold
			// the same strings, and whichever assignment runs last is the one the field keeps.
			if (properties == null) {
				// Alias for the current object. The assignment after the literal writes through
				// it, so the array lands in this catalog's own field.
				ConnectionPropertyCatalog2 d = this;
				// Offsets within each record: 0 key; 1 display name; 2 type name such as "string",
				// "bool" or "int"; 3 default as text; 4 comma-separated allowed values or empty; 5
				// description; 6 and 8 "true" or "false"; 7 group label; 9 a marker such as
				// SENSITIVE or PASSWORD; 10 a number ordering entries within a label; 11 a number
				// paired with the label; 12 condition text; 13 "true" or empty; 14 space-separated
				// tags; 15 the key again; 16 RequiredBasic, UnrequiredBasic or empty. Example:
				// AuthScheme has default "Token", allowed values "Basic,Token,OAuth,OAuthJWT",
				// label Authentication, and numbers 1 and 1.
				string[] c = new string[] {
					"AccountId", "Account Id", "string", "", "", "The company account your username is associated with on NetSuite.", "true", "Authentication", "true", "", "2", "1", "", "", "", "AccountId", "RequiredBasic", "", "",
					"AccountSupportsSuiteAnalyticsConnect", "Account Supports Suite Analytics Connect", "bool", "false", "", "A boolean indicating if Connect Service Feature is enabled for the authenticated account.", "false", "", "true", "", "", "99", "", "", "", "AccountSupportsSuiteAnalyticsConnect", "", "", "",
					"AggregateColumnMode", "Aggregate Column Mode", "string", "Ignore", "Ignore,List,ListAndRetrieve", "Indicating how aggregate columns should be treated.", "false", "", "true", "", "", "99", "", "", "", "AggregateColumnMode", "", "", "",
					"ApplicationId", "Application Id", "string", "", "", "As of version 2020.1, requests to NetSuite require an application ID.", "false", "", "true", "", "", "99", "", "", "", "ApplicationId", "", "", "",
					"AuthKey", "Auth Key", "string", "", "", "The authentication secret used to request and obtain the OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "33", "10", "OAuthVersion=1.0", "", "OAUTHFIELD", "AuthKey", "", "", "",
					"AuthScheme", "Auth Scheme", "string", "Token", "Basic,Token,OAuth,OAuthJWT", "The type of authentication to use when connecting to NetSuite.", "false", "Authentication", "true", "", "1", "1", "Schema=SuiteTalk,SuiteQL", "", "ASTERIABASIC", "AuthScheme", "RequiredBasic", "", "",
					"AuthToken", "Auth Token", "string", "", "", "The authentication token used to request and obtain the OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "32", "10", "OAuthVersion=1.0", "", "OAUTHFIELD", "AuthToken", "", "", "",
					"AutoCache", "Auto Cache", "bool", "false", "", "Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.", "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",
					"BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
					"CacheConnection", "Cache Connection", "string", "", "", "The connection string for the specified cache database.", "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
					"CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\NetSuite Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
					"CacheMetadata", "Cache Metadata", "bool", "false", "", "Determines whether the provider caches table metadata to a file-based cache database.", "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
					"CacheProvider", "Cache Provider", "string", "", "", "The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.", "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
					"CacheTolerance", "Cache Tolerance", "int", "600", "", "The tolerance, in seconds, for stale data in the specified cache database.", "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
					"CallbackURL", "Callback URL", "string", "", "", "The URL users return to after authenticating to NetSuite via OAuth.", "false", "OAuth", "true", "", "15", "10", "AuthScheme=OAuth,OAuth2,AzureAD", "", "ASTERIABASIC", "CallbackURL", "", "", "",
					"CustomFieldPermissions", "Custom Field Permissions", "string", "", "", "A comma separated list of custom field permissions that gives you more control than IncludeCustomFieldColumns .", "false", "", "true", "", "", "99", "", "", "", "CustomFieldPermissions", "", "", "",
					"FirewallPassword", "Firewall Password", "string", "", "", "Specifies the password of the user account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
					"FirewallPort", "Firewall Port", "int", "0", "", "Specifies the TCP port to be used for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
					"FirewallServer", "Firewall Server", "string", "", "", "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
					"FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
					"FirewallUser", "Firewall User", "string", "", "", "Identifies the user ID of the account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
					"IncludeChildTables", "Include Child Tables", "bool", "false", "", "A boolean indicating if child tables should be displayed.", "false", "Authentication", "true", "", "8", "1", "", "", "", "IncludeChildTables", "", "", "",
					"IncludeCustomFieldColumns", "Include Custom Field Columns", "bool", "true", "", "A boolean indicating if you would like to include custom field columns.", "false", "", "true", "", "", "99", "", "", "", "IncludeCustomFieldColumns", "", "", "",
					"IncludeCustomListTables", "Include Custom List Tables", "bool", "false", "", "A boolean indicating if you would like to use tables based on custom lists.", "false", "", "true", "", "", "99", "", "", "", "IncludeCustomListTables", "", "", "",
					"IncludeCustomRecordTables", "Include Custom Record Tables", "bool", "true", "", "A boolean indicating if you would like to use tables based on custom record types.", "false", "", "true", "", "", "99", "", "", "", "IncludeCustomRecordTables", "", "", "",
					"IncludeLongTextColumns", "Include Long Text Columns", "bool", "false", "", "A boolean indicating if you would like to support long or rich text custom fields.", "false", "", "true", "", "", "99", "", "", "", "IncludeLongTextColumns", "", "", "",
					"IncludeReferenceColumns", "Include Reference Columns", "string", "InternalId, Name", "", "A comma separated list representing the columns to include when retrieving data from a field representing a record reference.", "false", "", "true", "", "", "99", "", "", "", "IncludeReferenceColumns", "", "", "",
					"InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH", "Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.", "false", "OAuth", "true", "", "1", "10", "AuthScheme=Token,OAuth", "", "ASTERIABASIC", "InitiateOAuth", "", "", "",
					"JWTScope", "JWT Scope", "string", "", "", "The scope of the JWT, which specifies the level of access the token grants to NetSuite data.", "false", "JWT OAuth", "true", "", "9", "6", "AuthScheme=OAuthJWT", "", "", "JWTScope", "RequiredBasic", "", "",
					"Location", "Location", "string", "%APPDATA%\\EvdeFen\\NetSuite Data Provider\\Schema", "", "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
					"Logfile", "Logfile", "string", "", "", "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
					"LogModules", "Log Modules", "string", "", "", "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
					"MaximumConcurrentSessions", "Maximum Concurrent Sessions", "int", "0", "", "The maximum number of concurrent sessions available for use in the connection.", "false", "", "true", "", "", "99", "", "", "", "MaximumConcurrentSessions", "", "", "",
					"MaxLogFileCount", "Max Log File Count", "int", "-1", "", "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
					"MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
					"MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
					"NetsuiteDateFormat", "Netsuite Date Format", "string", "MM-dd-yyyy", "", "The preferred date format set in NetSuite UI.", "false", "", "true", "", "", "99", "", "", "", "NetsuiteDateFormat", "", "", "",
					"NetsuiteLongDateFormat", "Netsuite Long Date Format", "string", "MMM dd, yyyy", "", "The preffered long date format set in NetSuite UI.", "false", "", "true", "", "", "99", "", "", "", "NetsuiteLongDateFormat", "", "", "",
					"NetsuiteMetadataFolder", "Netsuite Metadata Folder", "string", "", "", "A path to a directory to download metadata files from NetSuite. Set this for best performance.", "false", "Authentication", "true", "", "12", "1", "", "", "FOLDERSELECTOR", "NetsuiteMetadataFolder", "", "", "",
					"OAuthAccessToken", "OAuth Access Token", "string", "", "", "A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.", "true", "OAuth", "true", "SENSITIVE", "5", "10", "AuthScheme=Token", "true", "OAUTHREQ  ASTERIABASIC UNREQUIREDJITTERBIT", "OAuthAccessToken", "RequiredBasic", "", "false",
					"OAuthAccessTokenSecret", "OAuth Access Token Secret", "string", "", "", "The OAuth access token secret for connecting using OAuth.", "true", "OAuth", "true", "SENSITIVE", "6", "10", "AuthScheme=Token", "true", "OAUTHREQ  ASTERIABASIC UNREQUIREDJITTERBIT", "OAuthAccessTokenSecret", "RequiredBasic", "", "",
					"OAuthClientId", "OAuth Client Id", "string", "", "", "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.", "true", "OAuth", "true", "", "3", "10", "AuthScheme=Token", "", "OAUTHFIELD  ASTERIABASIC UNREQUIREDJITTERBIT", "OAuthClientId", "RequiredBasic", "", "",
					"OAuthClientSecret", "OAuth Client Secret", "string", "", "", "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.", "true", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=Token", "", "OAUTHFIELD  ASTERIABASIC UNREQUIREDJITTERBIT", "OAuthClientSecret", "RequiredBasic", "", "",
					"OAuthExpiresIn", "OAuth Expires In", "string", "", "", "Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.", "false", "OAuth", "true", "", "37", "10", "AuthScheme=Token,OAuth", "true", "UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false",
					"OAuthJWTCert", "OAuth JWT Cert", "string", "", "", "The JWT Certificate store.", "false", "JWT OAuth", "true", "SENSITIVE", "1", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "MULTILINE UNREQUIREDJITTERBIT", "OAuthJWTCert", "RequiredBasic", "", "",
					"OAuthJWTCertPassword", "OAuth JWT Cert Password", "string", "", "", "The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.", "false", "JWT OAuth", "true", "PASSWORD", "3", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "", "OAuthJWTCertPassword", "UnrequiredBasic", "", "",
					"OAuthJWTCertSubject", "OAuth JWT Cert Subject", "string", "*", "", "The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.", "false", "JWT OAuth", "true", "", "4", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "", "OAuthJWTCertSubject", "UnrequiredBasic", "", "",
					"OAuthJWTCertType", "OAuth JWT Cert Type", "string", "USER", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB", "The type of key store containing the JWT Certificate.", "false", "JWT OAuth", "true", "", "2", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "UNREQUIREDJITTERBIT", "OAuthJWTCertType", "RequiredBasic", "", "",
					"OAuthJWTEncryption", "OAuth JWT Encryption", "string", "RS256", "RS256,RS384,RS512,ES256,ES384,ES512,HS256,HS384,HS512", "The encryption algorithm to be used in JWT authentication.", "false", "JWT OAuth", "true", "", "", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTEncryption", "RequiredBasic", "", "",
					"OAuthJWTEncryptionKey", "OAuth JWT Encryption Key", "string", "", "", "The key used used for HMAC signatures with JWT tokens.", "false", "JWT OAuth", "true", "PASSWORD", "3", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTEncryptionKey", "", "", "",
					"OAuthJWTHeaders", "OAuth JWT Headers", "string", "", "", "A collection of extra headers to include in the JWT.", "false", "JWT OAuth", "true", "", "", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTHeaders", "RequiredBasic", "", "",
					"OAuthJWTIssuer", "OAuth JWT Issuer", "string", "", "", "The issuer of the Java Web Token.", "false", "JWT OAuth", "true", "", "5", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTIssuer", "RequiredBasic", "", "",
					"OAuthJWTValidityTime", "OAuth JWT Validity Time", "int", "3600", "", "How long the JWT should remain valid, in seconds.", "false", "JWT OAuth", "true", "", "", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTValidityTime", "UnrequiredBasic", "", "",
					"OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "Gets and refreshes the currently-active OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "36", "10", "AuthScheme=Token,OAuth", "true", "UNREQUIREDJITTERBIT", "OAuthRefreshToken", "", "", "false",
					"OAuthSettingsLocation", "OAuth Settings Location", "string", "%APPDATA%\\EvdeFen\\NetSuite Data Provider\\OAuthSettings.txt", "", "Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.", "false", "OAuth", "true", "", "10", "10", "AuthScheme=Token,OAuth", "", "ASTERIABASIC FILESELECTOR", "OAuthSettingsLocation", "", "", "",
					"OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.", "false", "OAuth", "true", "", "40", "10", "AuthScheme=Token,OAuth", "true", "UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "",
					"OAuthVerifier", "OAuth Verifier", "string", "", "", "Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.", "false", "OAuth", "true", "SENSITIVE", "30", "10", "AuthScheme=Token,OAuth", "", "", "OAuthVerifier", "", "", "false",
					"OAuthVersion", "OAuth Version", "string", "AUTO", "AUTO,1.0,2.0", "The version of OAuth being used.", "false", "OAuth", "true", "", "2", "10", "OAuthVersion=SuiteTalk,SuiteQL", "", "", "OAuthVersion", "", "", "",
					"Offline", "Offline", "bool", "false", "", "Get the data from the specified cache database instead of live NetSuite data.", "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",
					"Other", "Other", "string", "", "", "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
					"Pagesize", "Pagesize", "string", "", "", "The number of results to return per page from NetSuite.", "false", "", "true", "", "", "99", "", "", "", "Pagesize", "", "", "",
					"Password", "Password", "string", "", "", "The password of the NetSuite user used to authenticate.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Basic", "", "ASTERIABASIC", "Password", "RequiredBasic", "", "",
					"ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
					"ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.", "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
					"ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.", "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
					"ProxyPassword", "Proxy Password", "string", "", "", "The password associated with the user specified in the ProxyUser connection property.", "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
					"ProxyPort", "Proxy Port", "int", "80", "", "The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.", "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
					"ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of the proxy server that you want to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
					"ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
					"ProxyUser", "Proxy User", "string", "", "", "The username of a user account registered with the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
					"PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
					"Readonly", "Readonly", "bool", "false", "", "Toggles read-only access to NetSuite from the provider.", "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",
					"ReportDoublesAsDecimal", "Report Doubles As Decimal", "bool", "true", "", "Indicates if doubles should be reported as decimal.", "false", "", "true", "", "", "99", "", "", "", "ReportDoublesAsDecimal", "", "", "",
					"RequestMemorizedTransactions", "Request Memorized Transactions", "bool", "false", "", "A boolean indicating if you want to request memorized transactions when retrieving transactions from NetSuite.", "false", "", "true", "", "", "99", "", "", "", "RequestMemorizedTransactions", "", "", "",
					"RoleId", "Role Id", "string", "", "", "The RoleId is the InternalId of the role that will be used to log in to NetSuite. Leave empty to use the user's default role.", "false", "Authentication", "true", "", "4", "1", "", "", "", "RoleId", "", "", "",
					"RowScanDepth", "Row Scan Depth", "string", "1000", "", "The number of rows to scan when dynamically determining columns for the table.", "false", "Schema", "true", "", "10", "35", "Schema=SuiteQL", "", "", "RowScanDepth", "", "", "",
					"RTK", "RTK", "string", "", "", "Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.", "false", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",
					"Schema", "Schema", "string", "SuiteTalk", "SuiteTalk,SuiteQL", "The type of schema to use.", "true", "Schema", "true", "", "5", "35", "", "", "", "Schema", "RequiredBasic", "", "",
					"Scope", "Scope", "string", "", "", "Specify scope to obtain the initial access and refresh token with OAuth 2.0.", "false", "OAuth", "true", "", "16", "10", "AuthScheme=Token,OAuth", "", "", "Scope", "", "", "",
					"SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
					"SuiteQLDateFormat", "Suite QL Date Format", "string", "", "", "An optional override for Date format.", "false", "", "true", "", "", "99", "", "", "", "SuiteQLDateFormat", "", "", "",
					"SuiteQLDatetimeFormat", "Suite QL Datetime Format", "string", "", "", "An optional override for Datetime format.", "false", "", "true", "", "", "99", "", "", "", "SuiteQLDatetimeFormat", "", "", "",
					"SuiteQLDatetimeFormula", "Suite QL Datetime Formula", "string", "", "", "An optional override for formula used when filtering on date field types.", "false", "", "true", "", "", "99", "", "", "", "SuiteQLDatetimeFormula", "", "", "",
					"Tables", "Tables", "string", "", "", "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
					"Timeout", "Timeout", "int", "300", "", "The value in seconds until the timeout error is thrown, canceling the operation.", "false", "", "true", "", "", "99", "", "", "", "Timeout", "", "", "",
					"UseAsyncServices", "Use Async Services", "bool", "false", "", "A boolean indicating if you would like to use asynchronous services when inserting, updating, and deleting.", "false", "", "true", "", "", "99", "", "", "", "UseAsyncServices", "", "", "",
					"UseInternalNamesForCustomizations", "Use Internal Names For Customizations", "string", "None", "None,TablesOnly,TablesAndColumns", "A enum indicating whether you want to use internal names or labels for customizations. The default behavior of the NetSuite displays records and columns with their internal names.", "false", "", "true", "", "", "99", "", "", "", "UseInternalNamesForCustomizations", "", "", "",
					"User", "User", "string", "", "", "The user of the NetSuite account used to authenticate.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=Basic", "", "ASTERIABASIC", "User", "RequiredBasic", "", "",
					"UserDefinedViews", "User Defined Views", "string", "", "", "Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
					"UserTimezoneOffset", "User Timezone Offset", "string", "", "", "Your user timezone offset as defined in your NetSuite preferences under Home --> Preferences --> Time Zone. Ex: EST.", "false", "", "true", "", "", "99", "", "", "", "UserTimezoneOffset", "", "", "",
					"UseSimpleNames", "Use Simple Names", "bool", "False", "", "Boolean determining if simple names should be used for tables and columns.", "false", "", "true", "", "", "", "", "", "", "UseSimpleNames", "", "", "",
					"UseUpserts", "Use Upserts", "bool", "false", "", "A boolean indicating if you would like to perform an upsert when an INSERT operation is used.", "false", "", "true", "", "", "99", "", "", "", "UseUpserts", "", "", "",
					"Version", "Version", "string", "2022_2", "", "The version of the NetSuite API in usage. Defaults to 2022_2.", "false", "Authentication", "true", "", "7", "1", "", "", "", "Version", "", "", "",
					"Views", "Views", "string", "", "", "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
					"WebServiceHost", "Web Service Host", "string", "", "", "An optional override for the web service host such as webservices.na1.netsuite.com.", "false", "", "true", "", "", "99", "", "", "", "WebServiceHost", "", "", "",
					"Verbosity", "Verbosity", "string", "1", "", "", "false", "Logging", "false", "", "5", "30", "", "", "", "Verbosity", "", "", "",
					"AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",
					"AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",
					"AppendCreatedAtFilter", "Append Created At Filter", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "AppendCreatedAtFilter", "", "", "",
					"AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",
					"BatchSize", "Batch Size", "int", "", "", "", "false", "", "false", "", "", "99", "", "", "", "BatchSize", "", "", "",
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
					"ColumnSizes", "Column Sizes", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "ColumnSizes", "", "", "",
					"ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",
					"ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",
					"ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",
					"CountWarningsAsErrors", "Count Warnings As Errors", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "CountWarningsAsErrors", "", "", "",
					"Culture", "Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "",
					"CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultCatalogName", "", "", "",
					"CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",
					"CustomizedLog", "Customized Log", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",
					"Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",
					"DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",
					"DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",
					"DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",
					"DefaultAggregateSize", "Default Aggregate Size", "int", "", "", "", "false", "", "false", "", "", "99", "", "", "", "DefaultAggregateSize", "", "", "",
					"DefaultBinarySize", "Default Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultBinarySize", "", "", "",
					"DefaultColumnSize", "Default Column Size", "int", "", "", "", "false", "", "false", "", "", "99", "", "", "", "DefaultColumnSize", "", "", "",
					"DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalPrecision", "", "", "",
					"DefaultDecimalScale", "Default Decimal Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalScale", "", "", "",
					"DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultLongVarcharColumnSize", "", "", "",
					"DefaultTimestampScale", "Default Timestamp Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultTimestampScale", "", "", "",
					"DisableMandatoryCustomFieldValidation", "Disable Mandatory Custom Field Validation", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "DisableMandatoryCustomFieldValidation", "", "", "",
					"DisableTelemetry", "Disable Telemetry", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DisableTelemetry", "", "", "",
					"Driver", "Driver", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Driver", "", "", "",
					"DriverConfigOnly", "Driver Config Only", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DriverConfigOnly", "", "", "",
					"EmptyDateValue", "Empty Date Value", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EmptyDateValue", "", "", "",
					"EnabledScriptTypes", "Enabled Script Types", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "EnabledScriptTypes", "", "", "",
					"EnableExecSpSchemaOnlyQuery", "Enable Exec Sp Schema Only Query", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableExecSpSchemaOnlyQuery", "", "", "",
					"EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",
					"EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",
					"EnableMultiThreadSelect", "Enable Multi Thread Select", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "EnableMultiThreadSelect", "", "", "",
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
					"HideSyncTables", "Hide Sync Tables", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "HideSyncTables", "", "", "",
					"IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
					"IgnoreReadOnly", "Ignore Read Only", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "IgnoreReadOnly", "", "", "",
					"IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",
					"IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",
					"IncludeCustomTransactionTables", "Include Custom Transaction Tables", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "IncludeCustomTransactionTables", "", "", "",
					"IncludeParentColumnsOnChild", "Include Parent Columns On Child", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "IncludeParentColumnsOnChild", "", "", "",
					"IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",
					"InternalIdColumnSize", "Internal Id Column Size", "int", "", "", "", "false", "", "false", "", "", "99", "", "", "", "InternalIdColumnSize", "", "", "",
					"InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",
					"Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",
					"JavaTrustStorePassword", "Java Trust Store Password", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePassword", "", "", "",
					"JavaTrustStorePath", "Java Trust Store Path", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePath", "", "", "",
					"JavaTrustStoreProvider", "Java Trust Store Provider", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreProvider", "", "", "",
					"JavaTrustStoreType", "Java Trust Store Type", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreType", "", "", "",
					"JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",
					"JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",
					"LabelBypass", "Label Bypass", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "LabelBypass", "", "", "",
					"LogoutUnknownSessions", "Logout Unknown Sessions", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "LogoutUnknownSessions", "", "", "",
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
					"OAuthSignMethod", "OAuth Sign Method", "string", "", "", "", "false", "OAuth", "false", "", "49", "10", "", "", "", "OAuthSignMethod", "", "", "",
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
					"PushExactNetsuiteXML", "Push Exact Netsuite XML", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "PushExactNetsuiteXML", "", "", "",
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
					"SessionDirectory", "Session Directory", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "SessionDirectory", "", "", "",
					"SessionFile", "Session File", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "SessionFile", "", "", "",
					"SessionLastModifiedTimeout", "Session Last Modified Timeout", "int", "10", "", "", "false", "", "false", "", "", "99", "", "", "", "SessionLastModifiedTimeout", "", "", "",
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
					"TriggerWorkflows", "Trigger Workflows", "bool", "", "", "", "false", "", "false", "", "", "99", "", "", "", "TriggerWorkflows", "", "", "",
					"UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
					"URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",
					"UseAggregatePostfix", "Use Aggregate Postfix", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "UseAggregatePostfix", "", "", "",
					"UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
					"UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
					"UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
					"UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
					"UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
					"Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
					"UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
					"UseSandbox", "Use Sandbox", "bool", "false", "", "", "false", "Authentication", "false", "", "11", "1", "", "", "", "UseSandbox", "", "", "",
					"UseSelectColumns", "Use Select Columns", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "UseSelectColumns", "", "", "",
					"UseSessions", "Use Sessions", "bool", "true", "", "", "false", "Authentication", "false", "", "10", "1", "", "", "", "UseSessions", "", "", "",
					"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
					"WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", "",
					"WriteMetadataFiles", "Write Metadata Files", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "WriteMetadataFiles", "", "", ""
				};
				// Stores the finished table so later calls skip the literal. Bool defaults appear
				// as "false", "False", "true" and "True", so a case-sensitive compare misses some
				// of them; bool.Parse ignores case. Some int and bool entries, such as BatchSize,
				// FetchSize and ConvertDatetimeToGMT, have an empty default, which int.Parse and
				// bool.Parse reject, so a reader must treat empty as no default. Defaults such as
				// CacheLocation keep %APPDATA% unexpanded until something like
				// Environment.ExpandEnvironmentVariables resolves it. MaxLogFileSize ("100MB") and
				// RowScanDepth ("1000") are typed string, not int.
				d.properties = c;
			}
			// Reads the field rather than the local c so that the building path and the cached
			// path return the same stored reference.
			a = properties;
			// Condition text at offset 12 has the form Name=value,value, for example
			// "AuthScheme=Token" on OAuthAccessToken or "Schema=SuiteQL" on RowScanDepth. Split it
			// once on '=' and then split the right side on ','. Some tag lists at offset 14, such
			// as OAuthClientId's, separate tokens with two spaces, so a split on a single space
			// yields empty tokens unless StringSplitOptions.RemoveEmptyEntries is used. Keys are
			// not all plain identifiers: Serialization.Format contains a dot.
			return a;
		}
		/// <summary>
		/// Leaves the cache null. Each catalog created with this constructor therefore builds its
		/// own copy of the table on its first request and does not share the array held by
		/// Instance.
		/// </summary>
		public ConnectionPropertyCatalog2() {
		}
		/// <summary>
		/// Shared catalog, created during type initialization before Instance is first read. It is
		/// a plain public static field, not readonly. Assigning another catalog to it changes what
		/// every later reader gets, and the earlier catalog's cached table is no longer reached
		/// through this field. Apart from concurrent first calls, code that uses Instance builds
		/// the table once for each catalog held here.
		/// </summary>
		public static ConnectionPropertyCatalog2 Instance = new ConnectionPropertyCatalog2();
	}
}
