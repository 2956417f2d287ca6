/*
 * Holds a fixed catalog of connection settings as one flat string array. Each setting takes
 * nineteen consecutive slots: a name, a display label, a value type, a default value, an
 * allowed-value list, a description, a group name, a group number, an order within that group, a
 * condition tied to another setting, and several flag strings. GetMetadata builds the array on its
 * first call and stores it in the instance field, so every later call on the same object returns
 * that stored array. The static Instance field gives callers one shared object, and through it one
 * shared array, without constructing their own.
 */
namespace App.ConnectionMetadata {
    /// <summary>
    /// Sealed, so nothing can override the catalog contents. It only adds this cached array and the
    /// accessor on top of ConnectionSettingsBase. Any consumer has to walk the array in steps of
    /// nineteen, because the code marks no record boundaries other than by position.
    /// </summary>
    internal sealed class SettingsCatalog2 : ConnectionSettingsBase {
		/// <summary>
		/// Stays null until the first GetMetadata call and is never reset, so it is assigned once
		/// per instance. Callers get this same reference rather than a copy. If one caller writes
		/// into an element, every later caller on that instance sees the change, including callers
		/// that go through the shared Instance. Treat the returned array as read-only unless that
		/// shared effect is wanted.
		/// </summary>
		private string[] properties;
		/// <summary>
		/// Returns the whole flat table. Setting k starts at index 19*k, and its field j is at 19*k
		/// + j. For example, "AuthScheme" is the second setting, so k = 1. Its name is at index 19,
		/// its label "Auth Scheme" at 20, its type "string" at 21, its default "Basic" at 22, and
		/// its comma-separated choices "OAuth,Basic,Token,OAuthPKCE,SAPBTP" at 23. Because every
		/// record is exactly nineteen strings long, the array length is a multiple of nineteen.
		/// Adding or dropping a single slot in any record shifts every setting that follows it.
		/// </summary>
		public string[] GetMetadata() {
			// A null field is the only sign that the table has not been built yet. There is no
			// separate flag, so the null test alone decides between building the table and reusing
			// it.
			bool cached = this.properties != null;
			// Only the first call on an instance takes this branch. Later calls skip straight to
			// the return and hand back the array built here. The check and the assignment are not
			// guarded by a lock.
			if (!cached)
			{
				this.properties = new string[] {
					"APIKey", "API Key", "string", "", "", "Set this to the key of the application you have created. If you set this, User and Password are not used for authentication.", "false", "Authentication", "true", "SENSITIVE", "7", "1", "AuthScheme=Token", "", "ASTERIABASIC", "APIKey", "RequiredBasic", "", "",
					"AuthScheme", "Auth Scheme", "string", "Basic", "OAuth,Basic,Token,OAuthPKCE,SAPBTP", "The type of authentication to use when connecting to SAP Gateway.", "false", "Authentication", "true", "", "1", "1", "", "", "ASTERIABASIC", "AuthScheme", "RequiredBasic", "", "",
					"AutoCache", "Auto Cache", "bool", "false", "", "Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.", "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",
					"BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
					"CacheConnection", "Cache Connection", "string", "", "", "The connection string for the specified cache database.", "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
					"CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\SAPGateway Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
					"CacheMetadata", "Cache Metadata", "bool", "false", "", "Determines whether the provider caches table metadata to a file-based cache database.", "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
					"CacheProvider", "Cache Provider", "string", "", "", "The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.", "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
					"CacheTolerance", "Cache Tolerance", "int", "600", "", "The tolerance, in seconds, for stale data in the specified cache database.", "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
					"CallbackURL", "Callback URL", "string", "", "", "The URL users return to after authenticating to SAP Gateway via OAuth.", "false", "OAuth", "true", "", "15", "10", "AuthScheme=OAuth,OAuth2,AzureAD", "", "", "CallbackURL", "", "", "",
					"CustomUrlParams", "Custom Url Params", "string", "", "", "A string of custom URL parameters to be included with the HTTP request, in the form field1=value1&field2=value2&field3=value3.", "false", "", "true", "", "", "99", "", "", "", "CustomUrlParams", "UnrequiredBasic", "", "",
					"DataFormat", "Data Format", "string", "XML", "XML,JSON", "The data format to retrieve data in. Select either XML or JSON.", "false", "", "true", "", "", "99", "", "", "", "DataFormat", "", "", "",
					"DestinationName", "Destination Name", "string", "", "", "The name of the SAP BTP destination to retreive the authentication details from.", "false", "SAP BTP Authentication", "true", "", "2", "12", "AuthScheme=SAPBTP", "", "", "DestinationName", "", "", "",
					"DestinationURL", "Destination URL", "string", "", "", "The URL of the SAP BTP destination service.", "false", "SAP BTP Authentication", "true", "", "1", "12", "AuthScheme=SAPBTP", "", "", "DestinationURL", "", "", "",
					"FirewallPassword", "Firewall Password", "string", "", "", "Specifies the password of the user account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
					"FirewallPort", "Firewall Port", "int", "0", "", "Specifies the TCP port to be used for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
					"FirewallServer", "Firewall Server", "string", "", "", "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
					"FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
					"FirewallUser", "Firewall User", "string", "", "", "Identifies the user ID of the account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
					"InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH", "Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.", "false", "OAuth", "true", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "InitiateOAuth", "", "", "",
					"Location", "Location", "string", "%APPDATA%\\EvdeFen\\SAPGateway Data Provider\\Schema", "", "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
					"Logfile", "Logfile", "string", "", "", "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
					"LogModules", "Log Modules", "string", "", "", "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
					"MaxLogFileCount", "Max Log File Count", "int", "-1", "", "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
					"MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
					"MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
					"Namespace", "Namespace", "string", "", "", "Specify the service namespace you want to retrieve data from. This is required if the service is not specified in the URL.", "true", "Authentication", "true", "", "3", "1", "", "", "", "Namespace", "UnrequiredBasic", "", "",
					"OAuthAccessToken", "OAuth Access Token", "string", "", "", "A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.", "false", "OAuth", "true", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT", "OAuthAccessToken", "", "", "false",
					"OAuthAccessTokenURL", "OAuth Access Token URL", "string", "", "", "The URL to retrieve the OAuth access token from.", "false", "OAuth", "true", "", "26", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "OAuthAccessTokenURL", "", "", "",
					"OAuthClientId", "OAuth Client Id", "string", "", "", "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuthPKCE", "", "OAUTHFIELD UNREQUIREDJITTERBIT", "OAuthClientId", "RequiredBasic", "", "",
					"OAuthClientSecret", "OAuth Client Secret", "string", "", "", "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", "", "OAUTHFIELD UNREQUIREDJITTERBIT", "OAuthClientSecret", "RequiredBasic", "", "",
					"OAuthExpiresIn", "OAuth Expires In", "string", "", "", "Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.", "false", "OAuth", "true", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false",
					"OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "Gets and refreshes the currently-active OAuth Access Token.", "false", "OAuth", "true", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthRefreshToken", "", "", "false",
					"OAuthSettingsLocation", "OAuth Settings Location", "string", "%APPDATA%\\EvdeFen\\SAPGateway Data Provider\\OAuthSettings.txt", "", "Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.", "false", "OAuth", "true", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "FILESELECTOR", "OAuthSettingsLocation", "", "", "",
					"OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.", "false", "OAuth", "true", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "",
					"OAuthVerifier", "OAuth Verifier", "string", "", "", "Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.", "false", "OAuth", "true", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "OAuthVerifier", "", "", "false",
					"Offline", "Offline", "bool", "false", "", "Get the data from the specified cache database instead of live SAP Gateway data.", "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",
					"Other", "Other", "string", "", "", "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
					"Pagesize", "Pagesize", "int", "5000", "", "Specifies the maximum number of results to return from SAP Gateway, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.", "false", "", "true", "", "", "", "", "", "", "Pagesize", "", "", "",
					"Password", "Password", "string", "", "", "Specifies the password of the authenticating user account.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Password,Basic,NTLM,Digest,Negotiate,SharePointOnline,AzureHDInsight", "", "", "Password", "RequiredBasic", "", "true",
					"PKCEVerifier", "PKCE Verifier", "string", "", "", "The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.", "false", "OAuth", "true", "SENSITIVE", "31", "10", "AuthScheme=OAuthPKCE", "", "", "PKCEVerifier", "", "", "false",
					"ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
					"ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.", "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
					"ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.", "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
					"ProxyPassword", "Proxy Password", "string", "", "", "The password associated with the user specified in the ProxyUser connection property.", "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
					"ProxyPort", "Proxy Port", "int", "80", "", "The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.", "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
					"ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of the proxy server that you want to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
					"ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
					"ProxyUser", "Proxy User", "string", "", "", "The username of a user account registered with the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
					"PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
					"Readonly", "Readonly", "bool", "false", "", "Toggles read-only access to SAP Gateway from the provider.", "false", "", "true", "", "", "99", "", "", "", "Readonly", "", "", "",
					"RTK", "RTK", "string", "", "", "Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.", "false", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",
					"Scope", "Scope", "string", "", "", "The permission scopes in space separated values. This is required when authenticating via OAuth2.0 flow.", "false", "OAuth", "true", "", "14", "10", "AuthScheme=OAuth", "", "", "Scope", "RequiredBasic", "", "",
					"Service", "Service", "string", "", "", "Specify one or a comma-delimited list of services you want to retrieve data from. If the service is set in the URL, this property will be ignored. In case that the service is neither set in the URL nor via this property, the SAP Gateway's catalog service will be used to discover all the available services.", "true", "Authentication", "true", "", "4", "1", "", "", "", "Service", "UnrequiredBasic", "", "",
					"SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
					"Tables", "Tables", "string", "", "", "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
					"Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",
					"URL", "URL", "string", "", "", "Set this to the URL your SAP Gateway environment or to the full URL of the OData service. Any additional properties must be added using the CustomUrlParams property.", "true", "Authentication", "true", "", "2", "1", "", "", "", "URL", "RequiredBasic", "", "",
					"UseDisplayNames", "Use Display Names", "bool", "false", "", "Boolean determining whether or not to use SAP labels.", "false", "Schema", "true", "", "5", "35", "", "", "", "UseDisplayNames", "", "", "",
					"UseDynamicStoredProcedures", "Use Dynamic Stored Procedures", "bool", "false", "", "A boolean indicating if dynamic stored procedures should be exposed.", "false", "", "true", "", "", "99", "", "", "", "UseDynamicStoredProcedures", "", "", "",
					"User", "User", "string", "", "", "Specifies the user ID of the authenticating SAP Gateway user account.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=Password,Basic,NTLM,Digest,Negotiate,SharePointOnline,AzureHDInsight", "", "", "User", "RequiredBasic", "", "true",
					"UserDefinedViews", "User Defined Views", "string", "", "", "Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
					"Views", "Views", "string", "", "", "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
					"Verbosity", "Verbosity", "string", "1", "", "", "false", "Logging", "false", "", "5", "30", "", "", "", "Verbosity", "", "", "",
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
					"SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
					"Serialization.Format", "Serialization.Format", "string", "", "", "", "false", "Spark", "false", "", "4", "51", "", "", "", "Serialization.Format", "", "", "",
					"SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
					"SourceAuthenticationHeaders", "Source Authentication Headers", "string", "", "", "", "false", "SAP BTP Authentication", "false", "SENSITIVE", "3", "12", "AuthScheme=SAPBTP", "true", "", "SourceAuthenticationHeaders", "", "", "",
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
					"UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
					"UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
					"UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
					"UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
					"UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
					"Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
					"UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
					"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
					"WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", ""
				};
			}
			// Hands back the stored reference, whether it was just built or came from an earlier
			// call. The method never returns null, since the branch above assigns the field before
			// this line runs.
			return this.properties;
		}

		/// <summary>
		/// Takes no arguments and sets no state of its own. The table is not built here. Nothing is
		/// allocated until GetMetadata is first called, so constructing an object stays cheap even
		/// though the catalog is large.
		/// </summary>
		public SettingsCatalog2() {

		}
		/// <summary>
		/// A public static mutable field, initialised once when the type is first used. Code that
		/// reads GetMetadata through it shares both the object and, after the first call, the
		/// cached array. Because the field is not readonly, code with access to it can replace the
		/// instance. Later callers would then get a different object whose table is built again on
		/// its own first call.
		/// </summary>
		public static SettingsCatalog2 Instance = new SettingsCatalog2();
	}
}
