/*
 * Holds a fixed table of connection-property metadata as one flat string array and hands it out
 * through a shared instance. GetPropertyValues builds the array the first time it is called and
 * returns that same array on every later call, so the cached reference is the instance's only
 * state. The array is not split into objects: callers read it in strides of 19 values per
 * property, and nothing here validates, parses or indexes those values. Instance is created when
 * the type is initialized, but the table exists only after the first GetPropertyValues call on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DataProviderCore {
/// <summary>
/// Provides access to properties that map to connection string properties
/// </summary>
internal sealed class ConnectionPropertyCatalog2 : CatalogBase {
	/// <summary>
	/// Lazily filled cache of the flattened table. It is null until the first GetPropertyValues
	/// call and is then the array every later call returns. Because it is an array reference, an
	/// element written by any caller stays changed for every later caller on this instance.
	/// </summary>
	private string[] propertyValues;
	/// <summary>
	/// Returns the flattened table, where property k occupies indices 19*k through 19*k+18. Within
	/// a row, the first value is the key and the second a spaced display name. The third is one of
	/// string, bool or int, the fourth a default, the fifth a comma-separated list of allowed
	/// values or empty, and the sixth a description. For example, AuthScheme is row 0, so its
	/// default NTLM sits at index 3. AutoCache is row 1, so its name is at 19 and its default false
	/// at 22. File is row 9, starting at 171, with its seventh value "true" at 177.
	/// </summary>
	public string[] GetPropertyValues(){
		// Holds the same reference as the field, not a copy, so the caller receives the cached
		// array itself.
		string[] result;
		// This null test alone decides whether to build. The first call on an instance fills the
		// field, and every later call skips to the return. Row numbers come only from position in
		// the literal below, so inserting or removing a row shifts the starting index of every row
		// after it. A search that compares the key at each multiple of 19 still finds a row after
		// such a change, while a hard-coded offset would not.
		if (propertyValues == null) {
			// Every row is written as 19 values. Past the first six: the seventh is "true" only
			// for File, Password, SharePointVersion, URL and User. The eighth is a category such
			// as Caching or Proxy, or empty. The ninth is "true" on rows through Views and "false"
			// from PseudoColumns on, where descriptions are empty. The tenth is empty, PASSWORD or
			// SENSITIVE, and the eleventh and twelfth are numeric text or empty. The thirteenth is
			// empty or a condition such as AuthScheme=Kerberos. The fifteenth is empty or a tag
			// such as FOLDERSELECTOR or MULTILINE. The sixteenth repeats the key, and the
			// seventeenth is empty, RequiredBasic, UnRequiredBasic or UnrequiredBasic.
			propertyValues = new string[] {
				"AuthScheme", "Auth Scheme", "string", "NTLM", "NTLM,Basic,Digest,Forms,None,Negotiate,ADFS", "The scheme used for authentication. Accepted entries are NTLM,Basic,Digest,Forms,None,Negotiate,ADFS.", "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "", 
				"AutoCache", "Auto Cache", "bool", "false", "", "Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.", "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "", 
				"BrowsableSchemas", "Browsable Schemas", "string", "", "", "Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "", 
				"CacheConnection", "Cache Connection", "string", "", "", "The connection string for the specified cache database.", "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "", 
				"CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "", 
				"CacheMetadata", "Cache Metadata", "bool", "false", "", "Determines whether the provider caches table metadata to a file-based cache database.", "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "", 
				"CacheProvider", "Cache Provider", "string", "", "", "The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.", "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "", 
				"CacheTolerance", "Cache Tolerance", "int", "600", "", "The tolerance, in seconds, for stale data in the specified cache database.", "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "", 
				"DefineTables", "Define Tables", "string", "", "", "Define the tables within a spreadsheet.", "false", "Connection", "true", "", "1", "2", "", "", "", "DefineTables", "", "", "", 
				"File", "File", "string", "", "", "The name of the Excel file to which to connect.", "true", "Connection", "true", "", "3", "2", "", "", "", "File", "RequiredBasic", "", "", 
				"FirewallPassword", "Firewall Password", "string", "", "", "Specifies the password of the user account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "", 
				"FirewallPort", "Firewall Port", "int", "0", "", "Specifies the TCP port to be used for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "", 
				"FirewallServer", "Firewall Server", "string", "", "", "Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "", 
				"FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "", 
				"FirewallUser", "Firewall User", "string", "", "", "Identifies the user ID of the account authenticating to a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "", 
				"Folder", "Folder", "string", "", "", "The folder containing the workbook specified by the File property.", "false", "Connection", "true", "", "4", "2", "", "", "", "Folder", "UnRequiredBasic", "", "", 
				"Header", "Header", "bool", "true", "", "Indicates whether the first row should be used as a column header when using the REST API.", "false", "Connection", "true", "", "5", "2", "", "", "", "Header", "", "", "", 
				"IgnoreCalcError", "Ignore Calc Error", "bool", "true", "", "Indicates whether to ignore errors that occurred during the calculation.", "false", "Connection", "true", "", "7", "2", "", "", "", "IgnoreCalcError", "", "", "", 
				"IncludeNavigationParentColumns", "Include Navigation Parent Columns", "bool", "true", "", "Indicates if navigation parent columns should be included on navigation views.", "false", "", "true", "", "", "99", "", "", "", "IncludeNavigationParentColumns", "", "", "", 
				"KerberosKDC", "Kerberos KDC", "string", "", "", "The Kerberos Key Distribution Center (KDC) service used to authenticate the user.", "false", "Kerberos", "true", "", "5", "15", "AuthScheme=Kerberos", "", "", "KerberosKDC", "RequiredBasic", "", "", 
				"KerberosKeytabFile", "Kerberos Keytab File", "string", "", "", "The Keytab file containing your pairs of Kerberos principals and encrypted keys.", "false", "Kerberos", "true", "", "20", "15", "AuthScheme=Kerberos", "", "", "KerberosKeytabFile", "UnrequiredBasic", "", "", 
				"KerberosRealm", "Kerberos Realm", "string", "", "", "The Kerberos Realm used to authenticate the user.", "false", "Kerberos", "true", "", "10", "15", "AuthScheme=Kerberos", "", "", "KerberosRealm", "RequiredBasic", "", "", 
				"KerberosServiceKDC", "Kerberos Service KDC", "string", "", "", "The Kerberos KDC of the service.", "false", "Kerberos", "true", "", "30", "15", "AuthScheme=Kerberos", "", "", "KerberosServiceKDC", "", "", "", 
				"KerberosServiceRealm", "Kerberos Service Realm", "string", "", "", "The Kerberos realm of the service.", "false", "Kerberos", "true", "", "25", "15", "AuthScheme=Kerberos", "", "", "KerberosServiceRealm", "", "", "", 
			    "KerberosSPN", "Kerberos SPN", "string", "", "", "The service principal name (SPN) for the Kerberos Domain Controller.", "false", "Kerberos", "true", "", "15", "15", "AuthScheme=Kerberos", "", "", "KerberosSPN", "RequiredBasic", "", "", 
				"KerberosTicketCache", "Kerberos Ticket Cache", "string", "", "", "The full file path to an MIT Kerberos credential cache file.", "false", "Kerberos", "true", "", "35", "15", "AuthScheme=Kerberos", "", "", "KerberosTicketCache", "UnrequiredBasic", "", "", 
				"KerberosUser", "Kerberos User", "string", "", "", "The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.", "false", "Kerberos", "true", "", "15", "15", "AuthScheme=Kerberos", "", "", "KerberosUser", "RequiredBasic", "", "", 
				"Library", "Library", "string", "", "", "The Document Library to which to connect.", "false", "Connection", "true", "", "6", "2", "", "", "", "Library", "UnRequiredBasic", "", "", 
				"Location", "Location", "string", "%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider\\Schema", "", "Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "", 
				"Logfile", "Logfile", "string", "", "", "Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "", 
				"LogModules", "Log Modules", "string", "", "", "Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "", 
				"MaxLogFileCount", "Max Log File Count", "int", "-1", "", "Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "", 
				"MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "", 
				"MaxRows", "Max Rows", "string", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "Connection", "true", "", "8", "2", "", "", "", "MaxRows", "", "", "", 
				"Offline", "Offline", "bool", "false", "", "Get the data from the specified cache database instead of live Excel Services data.", "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "", 
				"Other", "Other", "string", "", "", "Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "", 
				"Password", "Password", "string", "", "", "The password of the account used to authenticate to the server.", "true", "Authentication", "true", "PASSWORD", "6", "1", "AuthScheme=NTLM,Basic,Digest,Forms,Negotiate,ADFS", "", "", "Password", "RequiredBasic", "", "", 
				"ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "", 
				"ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.", "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "", 
				"ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.", "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "", 
				"ProxyPassword", "Proxy Password", "string", "", "", "The password associated with the user specified in the ProxyUser connection property.", "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "", 
				"ProxyPort", "Proxy Port", "int", "80", "", "The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.", "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "", 
				"ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of the proxy server that you want to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "", 
				"ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "", 
				"ProxyUser", "Proxy User", "string", "", "", "The username of a user account registered with the proxy server specified in the ProxyServer connection property.", "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "", 
				"RowScanDepth", "Row Scan Depth", "int", "50", "", "The maximum number of rows to scan to look for the columns available in a table.", "false", "", "true", "", "", "", "", "", "", "RowScanDepth", "", "", "", 
				"SharePointVersion", "Share Point Version", "string", "SharePoint 2013", "SharePoint 2013,SharePoint 2010", "The version of the SharePoint server to which you are connecting.", "true", "Authentication", "true", "", "10", "1", "", "", "", "SharePointVersion", "RequiredBasic", "", "", 
				"ShowEmptyRows", "Show Empty Rows", "bool", "true", "", "Indicates whether or not the empty rows should be pushed when UseRESTAPI = true.", "false", "", "true", "", "", "99", "", "", "", "ShowEmptyRows", "", "", "", 
				"SSLServerCert", "SSL Server Cert", "string", "", "", "Specifies the certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "", 
				"SSODomain", "SSO Domain", "string", "", "", "The domain of the user when using single sign-on (SSO).", "false", "SSO", "true", "", "9", "5", "AuthScheme=ADFS", "", "", "SSODomain", "RequiredBasic", "", "", 
				"SSOLoginURL", "SSO Login URL", "string", "", "", "The identity provider's login URL.", "false", "SSO", "true", "", "8", "5", "AuthScheme=ADFS,OKTA,PingFederate,Crowd,CyberArk", "", "", "SSOLoginURL", "RequiredBasic", "", "", 
				"SSOProperties", "SSO Properties", "string", "", "", "Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.", "false", "SSO", "true", "", "10", "5", "AuthScheme=ADFS,OKTA,OneLogin,PingFederate,AzureAD,CyberArk", "", "", "SSOProperties", "RequiredBasic", "e.g. SSOProperty1=value1;SSOProperty2=value2;", "", 
				"STSURL", "STSURL", "string", "", "", "The URL of the security token service (STS) when using Single Sign On (SSO).", "false", "Authentication", "true", "", "11", "1", "AuthScheme=ADFS", "", "", "STSURL", "RequiredBasic", "", "", 
				"Tables", "Tables", "string", "", "", "Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "", 
				"Timeout", "Timeout", "int", "60", "", "Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "", 
				"TypeDetectionScheme", "Type Detection Scheme", "string", "RowScan", "None,RowScan", "Determines how to determine the data type of columns.", "false", "Connection", "true", "", "9", "2", "", "", "", "TypeDetectionScheme", "", "", "", 
				"URL", "URL", "string", "", "", "The base URL for a site or site collection.", "true", "Authentication", "true", "", "4", "1", "", "", "KERBEROSSPN", "URL", "RequiredBasic", "", "", 
				"UseNTLMV1", "Use NTLMV1", "bool", "False", "", "Determines whether the driver will attempt to connect with NTLMv1 or NTLMv2 (default).", "false", "Authentication", "true", "", "12", "1", "", "", "", "UseNTLMV1", "", "", "", 
				"User", "User", "string", "", "", "The username of the account used to authenticate to the server.", "true", "Authentication", "true", "", "5", "1", "AuthScheme=NTLM,Basic,Digest,Forms,Negotiate,ADFS", "", "", "User", "RequiredBasic", "", "", 
				"UserDefinedViews", "User Defined Views", "string", "", "", "Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "", 
				"UseRESTAPI", "Use RESTAPI", "bool", "True", "", "Whether or not the REST API is used for retrieving data.", "false", "Connection", "true", "", "10", "2", "", "", "", "UseRESTAPI", "UnRequiredBasic", "", "", 
				"Verbosity", "Verbosity", "string", "1", "", "Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "", 
				"Views", "Views", "string", "", "", "Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "", 
				"PseudoColumns", "Pseudo Columns", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "PseudoColumns", "", "", "", 
				"RTK", "RTK", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "RTK", "", "", "", 
				"AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "", 
				"AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "", 
				"AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "", 
				"BindOnNavigations", "Bind On Navigations", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "BindOnNavigations", "", "", "", 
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
				"ColumnSize", "Column Size", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "ColumnSize", "", "", "", 
				"ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "", 
				"ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "", 
				"ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "", 
				"Culture", "Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "", 
			    "CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultCatalogName", "", "", "",
				"CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",
				"CustomizedLog", "Customized Log", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "", 
				"Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "", 
				"DataFormat", "Data Format", "string", "AUTO", "AUTO,ATOM,JSON", "", "false", "", "false", "", "", "99", "", "", "", "DataFormat", "", "", "", 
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
				"IncludeDerivedColumns", "Include Derived Columns", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "IncludeDerivedColumns", "", "", "", 
				"IncludeLinkedColumns", "Include Linked Columns", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "IncludeLinkedColumns", "", "", "", 
				"IncludeNavigationKeys", "Include Navigation Keys", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "IncludeNavigationKeys", "", "", "", 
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
				"MinimumColumnSize", "Minimum Column Size", "int", "0", "", "", "false", "", "false", "", "", "99", "", "", "", "MinimumColumnSize", "", "", "", 
				"MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "", 
				"NavigationPropertiesAsViews", "Navigation Properties As Views", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "NavigationPropertiesAsViews", "", "", "", 
				"OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "", 
				"OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "", 
				"OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "", 
				"OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "", 
				"OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "", 
				"OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "", 
				"OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "", 
				"OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "", 
				"OnlyBindOnNavigations", "Only Bind On Navigations", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "OnlyBindOnNavigations", "", "", "", 
				"PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "", 
				"PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "", 
				"PreferredTimeFormats", "Preferred Time Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredTimeFormats", "", "", "", 
				"PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "", 
				"Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "", 
				"ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "", 
				"PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "", 
				"Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "", 
				"QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "", 
				"Readonly", "Readonly", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "", 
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
				"SSOProvider", "SSO Provider", "string", "OKTA", "OKTA,OneLogin,ADFS", "", "false", "SSO", "false", "", "101", "5", "", "", "", "SSOProvider", "", "", "", 
				"SSOUser", "SSO User", "string", "", "", "", "false", "SSO", "false", "", "99", "5", "", "", "", "SSOUser", "", "", "", 
				"StoredProceduresAsViews", "Stored Procedures As Views", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "StoredProceduresAsViews", "", "", "", 
				"SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "", 
				"SupportEnhancedSQL", "Support Enhanced SQL", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "", 
				"SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "", 
				"SupportsBinds", "Supports Binds", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportsBinds", "", "", "", 
				"SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "", 
				"SupportsExpand", "Supports Expand", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "SupportsExpand", "", "", "", 
				"SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "", 
				"TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "", 
				"ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "", 
				"TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "", 
				"TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "", 
				"UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "", 
				"UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "", 
				"UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "", 
				"UseEtags", "Use Etags", "bool", "true", "", "", "false", "", "false", "", "", "99", "", "", "", "UseEtags", "", "", "", 
				"UseIdURL", "Use Id URL", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "UseIdURL", "", "", "", 
				"UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "", 
				"UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "", 
				"UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "", 
				"Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "", 
				"UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "", 
				"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "", 
				"WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", "",
			};
		}
		// All values are text, so readers must convert them. Bool defaults appear as true, True,
		// false, False or empty (ConvertDatetimeToGMT, ReturnCatalog). bool.Parse accepts either
		// casing but throws on the empty ones. An int row can also have an empty default
		// (FetchSize). Some numeric-looking settings are typed string, such as MaxRows with -1 and
		// Verbosity with 1. Defaults may carry an environment token, as the CacheLocation default
		// beginning with %APPDATA% does, and that token is left unexpanded in the table.
		result = this.propertyValues;
		return result;
	}

	/// <summary>
	/// Does nothing; the table is built by GetPropertyValues, not here. A new instance, including
	/// one made alongside Instance, therefore starts with a null cache and builds its own array on
	/// first use.
	/// </summary>
	public ConnectionPropertyCatalog2() {
	}

	/// <summary>
	/// Created once during type initialization through the empty constructor, so reading Instance
	/// costs no table construction until GetPropertyValues is called on it. The field is public and
	/// not readonly, so assigning it changes which object, and which cache, later readers of
	/// Instance get.
	/// </summary>
	public static ConnectionPropertyCatalog2 Instance = new ConnectionPropertyCatalog2();
}

}
