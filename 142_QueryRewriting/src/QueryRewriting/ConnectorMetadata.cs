/*
 * Holds a fixed catalogue of connection properties as one flat string array, built on the first
 * request and handed back on each later request. Each property takes a run of 19 consecutive
 * strings: its name, a spaced display name, a value type, a default, allowed values, a
 * description, a category, then flags, ordinals, a dependency condition, tags and example text.
 * Consumers reach the table through the shared Instance, or a newly constructed object, and then
 * GetMetadata. They must walk it in steps of 19 to find one property's fields. Nothing here parses
 * or checks values, so booleans and integers stay as text.
 */
namespace QueryRewriting {
	using System;
	using System.Data;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Data.SqlTypes;
	using System.Security;

	using Exception = System.Exception;
	using Math = System.Math;
	using DataTable = System.Data.DataTable;
	using AppDomain = System.AppDomain;

	using evdefen.env;
	using evdefen.util;
	using evdefen.port;

	/// <summary>
	/// Sealed and internal, so only code in this assembly can reach the table and no subclass can
	/// override GetMetadata. Beyond what its base class holds, it keeps only the lazily filled
	/// array and the shared Instance. The constructor does no work, so an object costs almost
	/// nothing until GetMetadata is first called on it. Two separate objects each build and keep
	/// their own copy of the table.
	/// </summary>
	sealed internal class ConnectorMetadata : MetadataBase {
		/// <summary>
		/// Null until GetMetadata first runs on this object, then the full table; the shown code
		/// assigns it only in that null branch. Defaults are stored as raw text with mixed casing,
		/// such as True, true, False and false on bool entries. Some bool and int entries, for
		/// example ConvertDatetimeToGMT and FetchSize, have an empty default, and int.Parse on an
		/// empty string throws. Code that converts defaults therefore has to handle case and empty
		/// text itself.
		/// </summary>
		private string[] metadata;
		/// <summary>
		/// Returns the array itself, not a copy, so every caller using the same object sees one
		/// shared array, and a write into any element changes what later callers read. To read
		/// zero-based property k, take indexes k*19 through k*19+18. For example, AuthScheme fills
		/// 0 to 18 with its default "Basic" at 3. BrowsableSchemas starts at 19 with an empty
		/// default at 22, and DisplayValue starts at 38 with default "FALSE" at 41.
		/// </summary>
		public string[] GetMetadata() {
			// The big initializer runs only while the field is still null, so it runs at most once
			// for a given object between resets; later calls go straight to the return with the
			// array already built.
			if (metadata == null) {
				// Slot order inside each 19-string group: 0 name, 1 display name, 2 type (string,
				// bool or int), 3 default, 4 comma-separated allowed values, 5 description, 6 a
				// true/false flag, 7 category, 8 another true/false flag, 9 a PASSWORD or
				// SENSITIVE marker, 10 order within the category, 11 category number, 12 a
				// condition written Name=value,value, 13 true or empty, 14 space-separated tags
				// such as FILESELECTOR or CATORDINAL=1, 15 the name repeated, 16 RequiredBasic or
				// empty, 17 example text, 18 a last true/false slot. Empty strings mark unset
				// slots.
				metadata = new string[] {
					"AuthScheme", "Auth Scheme", "string", "Basic", "Basic,OAuth,OAuthPassword,OKTA,ADFS,OneLogin,PingFederate", "The authorization scheme to be used when server authorization is to be performed.", "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "", 
				 	"BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
					"DisplayValue", "Display Value", "string", "FALSE", "TRUE,FALSE,ALL", "Based on this value, the provider retrieves the display value or the actual value from the database.", "false", "", "true", "", "", "99", "", "", "", "DisplayValue", "", "", "", 
					"DisplayValueColumnName", "Display Value Column Name", "string", "{0}_display_value", "", "Pattern for displaying column names when DisplayValue property is set to ALL.", "false", "", "true", "", "", "", "", "", "", "DisplayValueColumnName", "", "", "", 
					"EnforceColumnValues", "Enforce Column Values", "bool", "false", "", "Controls whether available values for an element are retrieved and checked when executing INSERT or UPDATE statements.", "false", "", "true", "", "", "99", "", "", "", "EnforceColumnValues", "", "", "", 
					"ExcludeReferenceLink", "Exclude Reference Link", "bool", "false", "", "Based on this value, the additional information provided for reference fields will be suppressed or not.", "false", "", "true", "", "", "99", "", "", "", "ExcludeReferenceLink", "", "", "", 
					"GetColumnsMetadata", "Get Columns Metadata", "string", "OnUse", "OnStart,OnUse", "Indicates the user preference as to when and how the provider should get the columns metadata.", "false", "", "true", "", "", "99", "", "", "", "GetColumnsMetadata", "", "", "", 
					"IncludeDatabaseViews", "Include Database Views", "bool", "false", "", "Controls whether to expose the Database Views or not.", "false", "Schema", "true", "", "5", "35", "", "", "", "IncludeDatabaseViews", "", "", "", 
					"IncludeSystemTables", "Include System Tables", "bool", "True", "", "Controls whether to expose the system tables or not.", "false", "Schema", "true", "", "5", "35", "", "", "", "IncludeSystemTables", "", "", "", 
					"MaxRows", "Max Rows", "int", "-1", "", "Specifies the maximum rows returned for queries without aggregation or GROUP BY.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "", 
					"OAuthClientId", "OAuth Client Id", "string", "", "", "Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "", "3", "10", "AuthScheme=OAuth,OAuthPassword", "", "OAUTHFIELD UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthClientId", "RequiredBasic", "", "", 
					"OAuthClientSecret", "OAuth Client Secret", "string", "", "", "Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.", "false", "OAuth", "true", "SENSITIVE", "4", "10", "AuthScheme=OAuth,OAuthPassword", "", "OAUTHFIELD UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthClientSecret", "RequiredBasic", "", "", 
					"OAuthGrantType", "OAuth Grant Type", "string", "CODE", "CODE,PASSWORD", "Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.", "false", "OAuth", "true", "", "20", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1", "OAuthGrantType", "", "", "", 
					"Pagesize", "Pagesize", "int", "5000", "", "Specifies the maximum number of results to return from ServiceNow, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.", "false", "", "true", "", "", "", "", "", "", "Pagesize", "", "", "", 
					"Password", "Password", "string", "", "", "Specifies the password of the authenticating user account.", "false", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=Basic,OAuthPassword,OKTA,ADFS,OneLogin,PingFederate", "", "", "Password", "RequiredBasic", "", "true", 
					"PseudoColumns", "Pseudo Columns", "string", "", "", "Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "", 
					"PushEmptyValuesAsNull", "Push Empty Values As Null", "bool", "false", "", "Indicates whether to read the empty values as empty or as null.", "false", "Data Formatting", "true", "", "14", "96", "", "", "", "PushEmptyValuesAsNull", "", "", "", 
					"ShowDescriptions", "Show Descriptions", "string", "NONE", "NONE,TableLabels,ColumnLabels,TableAndColumnLabels,ColumnComments", "Controls whether column and table descriptions are returned via the sys_documentation and sys_db_object API endpoints.", "false", "", "true", "", "", "99", "", "", "", "ShowDescriptions", "", "", "", 
					"SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "", 
					"SSOLoginURL", "SSO Login URL", "string", "", "", "The identity provider's login URL.", "false", "SSO", "true", "", "8", "5", "AuthScheme=ADFS,OKTA,PingFederate,Crowd,CyberArk", "", "", "SSOLoginURL", "RequiredBasic", "", "", 
					"SSOProperties", "SSO Properties", "string", "", "", "Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.", "false", "SSO", "true", "", "10", "5", "AuthScheme=ADFS,OKTA,OneLogin,PingFederate,AzureAD,CyberArk", "", "", "SSOProperties", "RequiredBasic", "e.g. SSOProperty1=value1;SSOProperty2=value2;", "", 
					"Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "", 
					"URL", "URL", "string", "", "", "The base URL of your ServiceNow instance.", "true", "Authentication", "true", "", "3", "1", "", "", "", "URL", "RequiredBasic", "https://MyInstance12345.service-now.com/", "", 
					"UseDisplayColumnNames", "Use Display Column Names", "bool", "False", "", "If True, the provider uses the display (GUI) names of columns instead of the API names.", "false", "", "true", "", "", "99", "", "", "", "UseDisplayColumnNames", "", "", "", 
					"UseDisplayTableNames", "Use Display Table Names", "bool", "False", "", "Boolean determining if the display names for the table should be used instead of the API names.", "false", "", "true", "", "", "99", "", "", "", "UseDisplayTableNames", "", "", "", 
					"User", "User", "string", "", "", "Specifies the user ID of the authenticating ServiceNow user account.", "false", "Authentication", "true", "", "5", "1", "AuthScheme=Basic,OAuthPassword,OKTA,ADFS,OneLogin,PingFederate", "", "", "User", "RequiredBasic", "", "true", 
					"Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "", 
					"AutoCache", "Auto Cache", "bool", "false", "", "", "false", "Caching", "false", "", "1", "40", "", "", "", "AutoCache", "", "", "", 
					"BatchSize", "Batch Size", "int", "0", "", "", "false", "", "false", "", "", "99", "", "", "", "BatchSize", "", "", "", 
					"CacheConnection", "Cache Connection", "string", "", "", "", "false", "Caching", "false", "", "5", "40", "", "", "", "CacheConnection", "", "", "", 
					"CacheLocation", "Cache Location", "string", "", "", "", "false", "Caching", "false", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "", 
					"CacheMetadata", "Cache Metadata", "bool", "false", "", "", "false", "Caching", "false", "", "20", "40", "", "", "", "CacheMetadata", "", "", "", 
					"CacheProvider", "Cache Provider", "string", "", "", "", "false", "Caching", "false", "", "2", "40", "", "", "", "CacheProvider", "", "", "", 
					"CacheTolerance", "Cache Tolerance", "int", "600", "", "", "false", "Caching", "false", "", "15", "40", "", "", "", "CacheTolerance", "", "", "", 
					"CallbackURL", "Callback URL", "string", "https://oauth.evdefen.com/oauth/", "", "", "false", "OAuth", "false", "", "15", "10", "AuthScheme=OAuth,OAuth2,AzureAD", "", "CATORDINAL=1", "CallbackURL", "", "", "", 
					"CredentialsLocation", "Credentials Location", "string", "", "", "", "false", "SSO", "false", "", "15", "5", "AuthScheme=OKTA", "", "FILESELECTOR", "CredentialsLocation", "", "", "", 
					"FirewallPassword", "Firewall Password", "string", "", "", "", "false", "Firewall", "false", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "", 
					"FirewallPort", "Firewall Port", "int", "0", "", "", "false", "Firewall", "false", "", "3", "25", "", "", "", "FirewallPort", "", "", "", 
					"FirewallServer", "Firewall Server", "string", "", "", "", "false", "Firewall", "false", "", "2", "25", "", "", "", "FirewallServer", "", "", "", 
					"FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "", "false", "Firewall", "false", "", "1", "25", "", "", "", "FirewallType", "", "", "", 
					"FirewallUser", "Firewall User", "string", "", "", "", "false", "Firewall", "false", "", "4", "25", "", "", "", "FirewallUser", "", "", "", 
					"InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,REFRESH,GETANDREFRESH", "", "false", "OAuth", "false", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1", "InitiateOAuth", "", "", "", 
					"Location", "Location", "string", "", "", "", "false", "Schema", "false", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "", 
					"Logfile", "Logfile", "string", "", "", "", "false", "Logging", "false", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "", 
					"LogModules", "Log Modules", "string", "", "", "", "false", "Logging", "false", "", "6", "30", "", "", "", "LogModules", "", "", "", 
					"MaxLogFileCount", "Max Log File Count", "int", "-1", "", "", "false", "Logging", "false", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "", 
					"MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "", "false", "Logging", "false", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "", 
					"OAuthAccessToken", "OAuth Access Token", "string", "", "", "", "true", "OAuth", "false", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthAccessToken", "", "", "false", 
					"OAuthExpiresIn", "OAuth Expires In", "string", "", "", "", "false", "OAuth", "false", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false", 
					"OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthRefreshToken", "", "", "false", 
					"OAuthSettingsLocation", "OAuth Settings Location", "string", "", "", "", "false", "OAuth", "false", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1 FILESELECTOR", "OAuthSettingsLocation", "", "", "", 
					"OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "", "false", "OAuth", "false", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "", 
					"OAuthVerifier", "OAuth Verifier", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1", "OAuthVerifier", "", "", "false", 
					"Offline", "Offline", "bool", "false", "", "", "false", "Caching", "false", "", "16", "40", "", "", "", "Offline", "", "", "", 
					"Other", "Other", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "Other", "", "", "", 
					"PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolIdleTimeout", "", "", "", 
					"PoolMaxSize", "Pool Max Size", "int", "100", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolMaxSize", "", "", "", 
					"PoolMinSize", "Pool Min Size", "int", "1", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolMinSize", "", "", "", 
					"PoolWaitTime", "Pool Wait Time", "int", "60", "", "", "false", "", "false", "", "", "99", "", "", "", "PoolWaitTime", "", "", "", 
					"ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "", "false", "Proxy", "false", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "", 
					"ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "", "false", "Proxy", "false", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "", 
					"ProxyExceptions", "Proxy Exceptions", "string", "", "", "", "false", "Proxy", "false", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "", 
					"ProxyPassword", "Proxy Password", "string", "", "", "", "false", "Proxy", "false", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "", 
					"ProxyPort", "Proxy Port", "int", "80", "", "", "false", "Proxy", "false", "", "3", "26", "", "", "", "ProxyPort", "", "", "", 
					"ProxyServer", "Proxy Server", "string", "", "", "", "false", "Proxy", "false", "", "2", "26", "", "", "", "ProxyServer", "", "", "", 
					"ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "", "false", "Proxy", "false", "", "7", "26", "", "", "", "ProxySSLType", "", "", "", 
					"ProxyUser", "Proxy User", "string", "", "", "", "false", "Proxy", "false", "", "5", "26", "", "", "", "ProxyUser", "", "", "", 
					"Readonly", "Readonly", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "", 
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
					"FullOrderByPushDown", "Full Order By Push Down", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "FullOrderByPushDown", "", "", "", 
					"HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "", 
					"HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "", 
					"HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "", 
					"IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "", 
					"IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "", 
					"IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "", 
					"IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "", 
					"Instance", "Instance", "string", "", "", "", "false", "Authentication", "false", "", "4", "1", "", "", "", "Instance", "", "", "", 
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
					"MinimumDecimalPrecision", "Minimum Decimal Precision", "int", "0", "", "", "false", "", "false", "", "", "99", "", "", "", "MinimumDecimalPrecision", "", "", "", 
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
					"QueryParameter", "Query Parameter", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "QueryParameter", "", "", "", 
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
					"SSOPassword", "SSO Password", "string", "", "", "", "false", "SSO", "false", "PASSWORD", "100", "5", "", "", "", "SSOPassword", "", "", "", 
					"SSOProvider", "SSO Provider", "string", "OKTA", "OKTA,OneLogin,ADFS", "", "false", "SSO", "false", "", "101", "5", "", "", "", "SSOProvider", "", "", "", 
					"SSOUser", "SSO User", "string", "", "", "", "false", "SSO", "false", "", "99", "5", "", "", "", "SSOUser", "", "", "", 
					"SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "", 
					"SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "", 
					"SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "", 
					"SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "", 
					"SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "", 
					"TableList", "Table List", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "TableList", "", "", "", 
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
					"Username", "Username", "string", "", "", "", "true", "Authentication", "false", "", "2", "1", "", "", "", "Username", "", "", "", 
					"UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "", 
					"UseSimpleNames", "Use Simple Names", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "UseSimpleNames", "", "", "", 
					"UseSSO", "Use SSO", "bool", "false", "", "", "false", "SSO", "false", "", "7", "5", "AuthScheme=OKTA,ADFS,OneLogin,PingFederate", "", "", "UseSSO", "", "", "", 
					"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "", 
					"ValidateUpdates", "Validate Updates", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "ValidateUpdates", "", "", "", 
					"ViewList", "View List", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "ViewList", "", "", "", 
					"WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", "", 
				};
			}
			// Entries from AuthScheme through Verbosity carry a description and true in slot 8.
			// From AutoCache on, the description is empty and slot 8 is false. Entries in one
			// category mostly share their slot 11 number: Authentication uses 1, OAuth 10, Proxy
			// 26, Logging 30 and Caching 40. Slot 12 ties an entry to another property's values.
			// OAuthClientId holds AuthScheme=OAuth,OAuthPassword, while OAuthAccessToken names
			// InitiateOAuth with REFRESH,OFF.
			return metadata;
		}
		/// <summary>
		/// Takes no arguments and sets nothing, so the field starts null and the table is only
		/// filled by the first GetMetadata call on the new object.
		/// </summary>
		public ConnectorMetadata() {}
		
		/// <summary>
		/// Shared object created once when the class is initialized, and callers that go through it
		/// share one lazily built table. As a public static field without readonly, code that can
		/// see this internal class can assign a different object to it. After that, later readers
		/// get that object and its own table.
		/// </summary>
		public static ConnectorMetadata Instance = new ConnectorMetadata();
	}
}
