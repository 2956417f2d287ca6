/*
 * Supplies a fixed catalog of connection settings as one flat string array that is built on first
 * request and then kept. The shared object in Instance is created when the type is initialized,
 * but the array itself only comes into being when GetSettings is first called, and later calls
 * hand back that same array. Inside the literal, the settings are laid out one after another as
 * runs of 19 strings, so code reading it has to walk it by that stride rather than element by
 * element. Nothing here parses, validates or changes the entries, and their text is returned
 * exactly as written.
 */
using System;

namespace ConnectionProperties{
	/// <summary>
	/// Being sealed and internal, the catalog cannot be subclassed and is visible only inside its
	/// assembly. It derives from SettingsProviderBase, but GetSettings is declared here without
	/// override or new. Callers normally reach it through the static Instance field. The implicit
	/// public parameterless constructor still allows separate objects, and each of those would
	/// build and cache its own copy of the array on its first GetSettings call.
	/// </summary>
	internal sealed class ConnectionSettingsCatalog2:SettingsProviderBase{
		/// <summary>
		/// Cache for the array built by GetSettings, where null means it has not been built yet.
		/// The explicit null matches the default a reference field gets anyway. This class never
		/// clears or replaces it once set, so after the first GetSettings call it holds the same
		/// reference for the life of the object.
		/// </summary>
		private string[] settings=null;
		/// <summary>
		/// Returns the whole catalog as one flat array rather than as record objects, so grouping
		/// the strings into settings is left to the caller. The first call builds the array. Later
		/// calls skip the block and return the cached reference, so the cost of the large literal
		/// is paid once per object. The method takes no arguments and never returns null. It also
		/// does no filtering, so entries with an empty description come back alongside the
		/// documented ones.
		/// </summary>
		public string[] GetSettings(){
			// Lazy initialization check. Without it, every call would allocate a fresh array of
			// several thousand elements, and with it only the first call does. The string literals
			// themselves are interned by the runtime, so each build allocates only the array that
			// holds references to them.
			if(this.settings==null){
				// Positions within each 19-string record, as the data shows them: 1 key, 2 display
				// name, 3 type word (string, bool or int), 4 default as text, 5 comma-separated
				// choices when the setting is one (FirewallType lists NONE,TUNNEL,SOCKS4,SOCKS5),
				// 6 description, 7 "true" only on HostURL, Password and Username, 8 group label, 9
				// "true" from BrowsableSchemas through Views and "false" from AutoCache onward, 10
				// a PASSWORD or SENSITIVE marker, 11 and 12 numbers, 15 a hint such as
				// FOLDERSELECTOR or MULTILINE, 16 the key repeated, 17 RequiredBasic on the same
				// three required entries, 19 "true" only on Password.
				string[] b=new string[]{
					"BrowsableSchemas","Browsable Schemas","string","","","Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .","false","Schema","true","","2","35","","","","BrowsableSchemas","","","",
					"ExpandFields","Expand Fields","bool","true","","Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.","false","","true","","","99","","","","ExpandFields","","","",
					"FirewallPassword","Firewall Password","string","","","Specifies the password of the user account authenticating to a proxy-based firewall.","false","Firewall","true","PASSWORD","5","25","","","","FirewallPassword","","","",
					"FirewallPort","Firewall Port","int","0","","Specifies the TCP port to be used for a proxy-based firewall.","false","Firewall","true","","3","25","","","","FirewallPort","","","",
					"FirewallServer","Firewall Server","string","","","Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.","false","Firewall","true","","2","25","","","","FirewallServer","","","",
					"FirewallType","Firewall Type","string","NONE","NONE,TUNNEL,SOCKS4,SOCKS5","Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.","false","Firewall","true","","1","25","","","","FirewallType","","","",
					"FirewallUser","Firewall User","string","","","Identifies the user ID of the account authenticating to a proxy-based firewall.","false","Firewall","true","","4","25","","","","FirewallUser","","","",
					"GenerateSchemaFiles","Generate Schema Files","string","Never","Never,OnUse,OnStart,OnCreate","Indicates the user preference as to when schemas should be generated and saved.","false","","true","","","99","","","","GenerateSchemaFiles","","","",
					"HostURL","Host URL","string","","","The URL to the Oracle Sales server used for logging in.","true","Authentication","true","","2","1","","","","HostURL","RequiredBasic","","",
					"IncludeCustomFields","Include Custom Fields","bool","true","","Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.","false","Connection","true","","1","2","","","","IncludeCustomFields","","","",
					"IncludeCustomObjects","Include Custom Objects","bool","false","","Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.","false","Connection","true","","3","2","","","","IncludeCustomObjects","","","",
					"Location","Location","string","","","Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.","false","Schema","true","","1","35","","","DEFAULT FOLDERSELECTOR","Location","","","",
					"LogModules","Log Modules","string","","","Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.","false","Logging","true","","6","30","","","","LogModules","","","",
					"MaxRows","Max Rows","int","-1","","Specifies the maximum rows returned for queries without aggregation or GROUP BY.","false","","true","","","99","","","","MaxRows","","","",
					"Other","Other","string","","","Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.","false","","true","","","99","","","","Other","","","",
					"Pagesize","Pagesize","int","100","","Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.","false","","true","","","","","","","Pagesize","","","",
					"Password","Password","string","","","Specifies the password of the authenticating user account.","true","Authentication","true","PASSWORD","6","1","","","","Password","RequiredBasic","","true",
					"ProxyAuthScheme","Proxy Auth Scheme","string","BASIC","BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY","Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.","false","Proxy","true","","4","26","","","","ProxyAuthScheme","","","",
					"ProxyAutoDetect","Proxy Auto Detect","bool","True","","Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.","false","Proxy","true","","1","26","","","","ProxyAutoDetect","","","",
					"ProxyExceptions","Proxy Exceptions","string","","","A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.","false","Proxy","true","","10","26","","","","ProxyExceptions","","","",
					"ProxyPassword","Proxy Password","string","","","The password associated with the user specified in the ProxyUser connection property.","false","Proxy","true","PASSWORD","6","26","","","","ProxyPassword","","","",
					"ProxyPort","Proxy Port","int","80","","The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.","false","Proxy","true","","3","26","","","","ProxyPort","","","",
					"ProxyServer","Proxy Server","string","","","The hostname or IP address of the proxy server that you want to route HTTP traffic through.","false","Proxy","true","","2","26","","","","ProxyServer","","","",
					"ProxySSLType","Proxy SSL Type","string","AUTO","AUTO,ALWAYS,NEVER,TUNNEL","The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.","false","Proxy","true","","7","26","","","","ProxySSLType","","","",
					"ProxyUser","Proxy User","string","","","The username of a user account registered with the proxy server specified in the ProxyServer connection property.","false","Proxy","true","","5","26","","","","ProxyUser","","","",
					"PseudoColumns","Pseudo Columns","string","","","Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.","false","","true","","","99","","","","PseudoColumns","","","",
					"SSLServerCert","SSL Server Cert","string","","","Specifies the certificate to be accepted from the server when connecting using TLS/SSL.","false","SSL","true","SENSITIVE","11","20","","","MULTILINE","SSLServerCert","","","",
					"Tables","Tables","string","","","Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .","false","Schema","true","","3","35","","","","Tables","","","",
					"Timeout","Timeout","int","60","","Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.","false","","true","","","99","","","ASTERIABASIC","Timeout","","","",
					"UserDefinedViews","User Defined Views","string","","","Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.","false","","true","","","","","","","UserDefinedViews","","","",
					"Username","Username","string","","","The username of the Oracle Sales account used to authenticate to the server.","true","Authentication","true","","4","1","","","","Username","RequiredBasic","","",
					"Views","Views","string","","","Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .","false","Schema","true","","4","35","","","","Views","","","",
					"AutoCache","Auto Cache","bool","false","","","false","Caching","false","","1","40","","","","AutoCache","","","",
					"BatchSize","Batch Size","int","0","","","false","","false","","","99","","","","BatchSize","","","",
					"CacheConnection","Cache Connection","string","","","","false","Caching","false","","5","40","","","","CacheConnection","","","",
					"CacheLocation","Cache Location","string","","","","false","Caching","false","","10","40","","","FOLDERSELECTOR","CacheLocation","","","",
					"CacheMetadata","Cache Metadata","bool","false","","","false","Caching","false","","20","40","","","","CacheMetadata","","","",
					"CacheProvider","Cache Provider","string","","","","false","Caching","false","","2","40","","","","CacheProvider","","","",
					"CacheTolerance","Cache Tolerance","int","600","","","false","Caching","false","","15","40","","","","CacheTolerance","","","",
					"Logfile","Logfile","string","","","","false","Logging","false","","1","30","","","FILESELECTOR","Logfile","","","",
					"MaxLogFileCount","Max Log File Count","int","-1","","","false","Logging","false","","11","30","","","","MaxLogFileCount","","","",
					"MaxLogFileSize","Max Log File Size","string","100MB","","","false","Logging","false","","10","30","","","","MaxLogFileSize","","","",
					"Offline","Offline","bool","false","","","false","Caching","false","","16","40","","","","Offline","","","",
					"PoolIdleTimeout","Pool Idle Timeout","int","60","","","false","","false","","","99","","","","PoolIdleTimeout","","","",
					"PoolMaxSize","Pool Max Size","int","100","","","false","","false","","","99","","","","PoolMaxSize","","","",
					"PoolMinSize","Pool Min Size","int","1","","","false","","false","","","99","","","","PoolMinSize","","","",
					"PoolWaitTime","Pool Wait Time","int","60","","","false","","false","","","99","","","","PoolWaitTime","","","",
					"Readonly","Readonly","bool","false","","","false","","false","","","99","","","","Readonly","","","",
					"RTK","RTK","string","","","","false","","false","","","99","","","","RTK","","","",
					"Verbosity","Verbosity","string","1","","","false","Logging","false","","5","30","","","","Verbosity","","","",
					"AllowNormalizeBitAsBool","Allow Normalize Bit As Bool","bool","false","","","false","","false","","","","","","","AllowNormalizeBitAsBool","","","",
					"AllowReadOnlyColumnsInUpdate","Allow Read Only Columns In Update","bool","false","","","false","","false","","","","","","","AllowReadOnlyColumnsInUpdate","","","",
					"AppendZeroSuffixToDecimal","Append Zero Suffix To Decimal","bool","True","","","false","","false","","","","","","","AppendZeroSuffixToDecimal","","","",
					"ApplicationType","Application Type","string","","","","false","Connection","false","","4","2","","","","ApplicationType","","","",
					"BooleanAsBit","Boolean As Bit","bool","True","","","false","","false","","","","","","","BooleanAsBit","","","",
					"BooleanColumnSize","Boolean Column Size","string","","","","false","","false","","","","","","","BooleanColumnSize","","","",
					"CacheCommandTimeout","Cache Command Timeout","string","300","","","false","Caching","false","","50","40","","","","CacheCommandTimeout","","","",
					"CacheDbHasPoolingEnabled","Cache Db Has Pooling Enabled","bool","false","","","false","","false","","","","","","","CacheDbHasPoolingEnabled","","","",
					"CacheOptions","Cache Options","string","","","","false","Caching","false","","53","40","","","","CacheOptions","","","",
					"CacheSchema","Cache Schema","string","","","","false","Caching","false","","25","40","","","","CacheSchema","","","",
					"CacheStatusConnection","Cache Status Connection","string","","","","false","Caching","false","","54","40","","","","CacheStatusConnection","","","",
					"CacheStatusProvider","Cache Status Provider","string","","","","false","Caching","false","","55","40","","","","CacheStatusProvider","","","",
					"CacheTransactionSize","Cache Transaction Size","string","","","","false","Caching","false","","56","40","","","","CacheTransactionSize","","","",
					"Charset","Charset","string","","","","false","","false","","","","","","","Charset","","","",
					"CheckPromptMode","Check Prompt Mode","bool","True","","","false","","false","","","","","","","CheckPromptMode","","","",
					"Class","Class","string","","","","false","","false","","","","","","","Class","","","",
					"ClientCulture","Client Culture","string","","","","false","","false","","","","","","","ClientCulture","","","",
					"ConnectTimeout","Connect Timeout","string","","","","false","","false","","","","","","","ConnectTimeout","","","",
					"ContentBidiFormatStr","Content Bidi Format Str","string","","","","false","","false","","","","","","","ContentBidiFormatStr","","","",
					"ConvertDatetimeToGMT","Convert Datetime To GMT","bool","","","","false","","false","","","","","","","ConvertDatetimeToGMT","","","",
					"Culture","Culture","string","","","","false","","false","","","","","","","Culture","","","",
					"CustomizedDefaultCatalogName","Customized Default Catalog Name","string","","","","false","","false","","","","","","","CustomizedDefaultCatalogName","","","",
					"CustomizedDefaultSchemaName","Customized Default Schema Name","string","","","","false","","false","","","","","","","CustomizedDefaultSchemaName","","","",
					"CustomizedLog","Customized Log","string","","","","false","","false","","","","","","","CustomizedLog","","","",
					"Database","Database","string","","","","false","","false","","","","","","","Database","","","",
					"DateStringFormat","Date String Format","string","","","","false","","false","","","","","","","DateStringFormat","","","",
					"DateTimeStringFormat","Date Time String Format","string","","","","false","","false","","","","","","","DateTimeStringFormat","","","",
					"DbTable","Db Table","string","","","","false","Spark","false","","1","51","","","","DbTable","","","",
					"DefaultBinarySize","Default Binary Size","string","","","","false","","false","","","","","","","DefaultBinarySize","","","",
					"DefaultColumnSize","Default Column Size","string","","","","false","","false","","","","","","","DefaultColumnSize","","","",
					"DefaultDecimalPrecision","Default Decimal Precision","string","","","","false","","false","","","","","","","DefaultDecimalPrecision","","","",
					"DefaultDecimalScale","Default Decimal Scale","string","","","","false","","false","","","","","","","DefaultDecimalScale","","","",
					"DefaultLongVarcharColumnSize","Default Long Varchar Column Size","string","","","","false","","false","","","","","","","DefaultLongVarcharColumnSize","","","",
					"DefaultTimestampScale","Default Timestamp Scale","string","","","","false","","false","","","","","","","DefaultTimestampScale","","","",
					"DisableTelemetry","Disable Telemetry","string","","","","false","","false","","","","","","","DisableTelemetry","","","",
					"Driver","Driver","string","","","","false","","false","","","","","","","Driver","","","",
					"DriverConfigOnly","Driver Config Only","string","","","","false","","false","","","","","","","DriverConfigOnly","","","",
					"EmptyDateValue","Empty Date Value","string","","","","false","","false","","","","","","","EmptyDateValue","","","",
					"EnabledScriptTypes","Enabled Script Types","string","","","","false","","false","","","99","","","","EnabledScriptTypes","","","",
					"EnableExecSpSchemaOnlyQuery","Enable Exec Sp Schema Only Query","bool","false","","","false","","false","","","","","","","EnableExecSpSchemaOnlyQuery","","","",
					"EnableLooseCriteriaEvaluation","Enable Loose Criteria Evaluation","bool","false","","","false","","false","","","","","","","EnableLooseCriteriaEvaluation","","","",
					"EnableMultipeSyncs","Enable Multipe Syncs","bool","false","","","false","","false","","","","","","","EnableMultipeSyncs","","","",
					"EnablePowerBICriteriaModifier","Enable Power BI Criteria Modifier","bool","false","","","false","","false","","","","","","","EnablePowerBICriteriaModifier","","","",
					"EncAlgo","Enc Algo","string","","","","false","","false","","","","","","","EncAlgo","","","",
					"EncIV","Enc IV","string","","","","false","","false","","","","","","","EncIV","","","",
					"EncKey","Enc Key","string","","","","false","","false","","","","","","","EncKey","","","",
					"EncKeyLen","Enc Key Len","string","","","","false","","false","","","","","","","EncKeyLen","","","",
					"ExcludeEmbeddedSchemas","Exclude Embedded Schemas","bool","False","","","false","","false","","","","","","","ExcludeEmbeddedSchemas","","","",
					"ExecuteStoredProcForSchema","Execute Stored Proc For Schema","bool","True","","","false","","false","","","","","","","ExecuteStoredProcForSchema","","","",
					"FetchSize","Fetch Size","int","","","","false","Spark","false","","3","51","","","","FetchSize","","","",
					"HideConnectionStringInLog","Hide Connection String In Log","bool","false","","","false","","false","","","","","","","HideConnectionStringInLog","","","",
					"HideCustomerDataInExceptions","Hide Customer Data In Exceptions","bool","false","","","false","","false","","","","","","","HideCustomerDataInExceptions","","","",
					"HideProperties","Hide Properties","string","","","","false","","false","","","99","","","","HideProperties","","","",
					"IdentifierQuoteString","Identifier Quote String","string","","","","false","","false","","","","","","","IdentifierQuoteString","","","",
					"IgnoreTypeErrors","Ignore Type Errors","string","","","","false","","false","","","","","","","IgnoreTypeErrors","","","",
					"IgnoreTypes","Ignore Types","string","","","","false","","false","","","","","","","IgnoreTypes","","","",
					"IncludeSynonyms","Include Synonyms","string","","","","false","","false","","","","","","","IncludeSynonyms","","","",
					"InvariantDecimalString","Invariant Decimal String","bool","False","","","false","","false","","","","","","","InvariantDecimalString","","","",
					"Jar","Jar","string","","","","false","","false","","","","","","","Jar","","","",
					"JavaTrustStorePassword","Java Trust Store Password","string","","","","false","","false","","","","","","","JavaTrustStorePassword","","","",
					"JavaTrustStorePath","Java Trust Store Path","string","","","","false","","false","","","","","","","JavaTrustStorePath","","","",
					"JavaTrustStoreProvider","Java Trust Store Provider","string","","","","false","","false","","","","","","","JavaTrustStoreProvider","","","",
					"JavaTrustStoreType","Java Trust Store Type","string","","","","false","","false","","","","","","","JavaTrustStoreType","","","",
					"JdbcDriverClassName","Jdbc Driver Class Name","string","","","","false","","false","","","","","","","JdbcDriverClassName","","","",
					"JdbcURL","Jdbc URL","string","","","","false","","false","","","","","","","JdbcURL","","","",
					"LogPrefix","Log Prefix","string","","","","false","Logging","false","","20","30","","","","LogPrefix","","","",
					"MaxBinarySize","Max Binary Size","string","","","","false","","false","","","","","","","MaxBinarySize","","","",
					"MaxKeyColumnSize","Max Key Column Size","string","","","","false","","false","","","","","","","MaxKeyColumnSize","","","",
					"MaxPrecision","Max Precision","string","","","","false","","false","","","","","","","MaxPrecision","","","",
					"MaxThreads","Max Threads","string","5","","","false","","false","","","","","","","MaxThreads","","","",
					"MetadataBidiFormatStr","Metadata Bidi Format Str","string","","","","false","","false","","","","","","","MetadataBidiFormatStr","","","",
					"MetadataSources","Metadata Sources","string","ALL","ALL,User","","false","","false","","","","","","","MetadataSources","","","",
					"MinimumDateTime","Minimum Date Time","bool","","","","false","","false","","","","","","","MinimumDateTime","","","",
					"OAuthEncryptKey","OAuth Encrypt Key","string","","","","false","OAuth","false","SENSITIVE","60","10","","","","OAuthEncryptKey","","","",
					"OdaDriverClass","Oda Driver Class","string","","","","false","","false","","","","","","","OdaDriverClass","","","",
					"OdaJndiName","Oda Jndi Name","string","","","","false","","false","","","","","","","OdaJndiName","","","",
					"OdaPassword","Oda Password","string","","","","false","","false","PASSWORD","","","","","","OdaPassword","","","",
					"OdaPropertyConfigId","Oda Property Config Id","string","","","","false","","false","","","","","","","OdaPropertyConfigId","","","",
					"OdaURL","Oda URL","string","","","","false","","false","","","","","","","OdaURL","","","",
					"OdaUser","Oda User","string","","","","false","","false","","","","","","","OdaUser","","","",
					"OEMKey","OEM Key","string","","","","false","","false","SENSITIVE","","","","","","OEMKey","","","",
					"PLI","PLI","string","","","","false","","false","SENSITIVE","","","","","","PLI","","","",
					"PreferredDateFormats","Preferred Date Formats","string","","","","false","","false","","","","","","","PreferredDateFormats","","","",
					"PreferredTimeFormats","Preferred Time Formats","string","","","","false","","false","","","","","","","PreferredTimeFormats","","","",
					"PreloadDataLocation","Preload Data Location","string","","","","false","","false","","","","","","FILESELECTOR","PreloadDataLocation","","","",
					"Prompt","Prompt","string","","","","false","","false","","","","","","","Prompt","","","",
					"ProviderPermissions","Provider Permissions","string","All","","","false","","false","","","","","","","ProviderPermissions","","","",
					"PWD","PWD","string","","","","false","","false","PASSWORD","","","","","","PWD","","","",
					"Query","Query","string","","","","false","Spark","false","","2","51","","","","Query","","","",
					"QueryCache","Query Cache","string","","","","false","Caching","false","","57","40","","","","QueryCache","","","",
					"RemarksReporting","Remarks Reporting","string","","","","false","","false","","","","","","","RemarksReporting","","","",
					"ReplaceInvalidDatesWithNull","Replace Invalid Dates With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidDatesWithNull","","","",
					"ReplaceInvalidTypesWithNull","Replace Invalid Types With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidTypesWithNull","","","",
					"ReplaceInvalidValuesWithNull","Replace Invalid Values With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidValuesWithNull","","","",
					"ReplicateIgnoreDeletedErrors","Replicate Ignore Deleted Errors","bool","false","","","false","Caching","false","","58","40","","","","ReplicateIgnoreDeletedErrors","","","",
					"ReplicateInterval","Replicate Interval","string","","","","false","Caching","false","","59","40","","","","ReplicateInterval","","","",
					"ReplicateStartDate","Replicate Start Date","string","","","","false","Caching","false","","60","40","","","","ReplicateStartDate","","","",
					"ReportMetadataExceptions","Report Metadata Exceptions","bool","False","","","false","","false","","","","","","","ReportMetadataExceptions","","","",
					"ReturnCatalog","Return Catalog","bool","","","","false","","false","","","","","","","ReturnCatalog","","","",
					"ReturnSchema","Return Schema","bool","","","","false","","false","","","","","","","ReturnSchema","","","",
					"ReturnViewsAsTables","Return Views As Tables","string","","","","false","","false","","","","","","","ReturnViewsAsTables","","","",
					"SchemaCacheDuration","Schema Cache Duration","string","3600","","","false","","false","","","","","","","SchemaCacheDuration","","","",
					"SelectMethod","Select Method","string","","","","false","","false","","","","","","","SelectMethod","","","",
					"Serialization.Format","Serialization.Format","string","","","","false","Spark","false","","4","51","","","","Serialization.Format","","","",
					"SetBigStringTryClob","Set Big String Try Clob","bool","","","","false","","false","","","","","","","SetBigStringTryClob","","","",
					"SQLDBMSName","SQLDBMS Name","string","","","","false","","false","","","","","","","SQLDBMSName","","","",
					"SSLCert","SSL Cert","string","","","","false","","false","SENSITIVE","","","","","MULTILINE","SSLCert","","","",
					"SupportAccessLinkedMode","Support Access Linked Mode","bool","True","","","false","","false","","","","","","","SupportAccessLinkedMode","","","",
					"SupportEnhancedSQL","Support Enhanced SQL","bool","true","","","false","","false","","","99","","","","SupportEnhancedSQL","","","",
					"SupportNativeDataType","Support Native Data Type","bool","False","","","false","","false","","","","","","","SupportNativeDataType","","","",
					"SupportsCatalogsInTableDefinitions","Supports Catalogs In Table Definitions","bool","False","","","false","","false","","","","","","","SupportsCatalogsInTableDefinitions","","","",
					"SupportsSchemasInTableDefinitions","Supports Schemas In Table Definitions","bool","False","","","false","","false","","","","","","","SupportsSchemasInTableDefinitions","","","",
					"TestPooledConnection","Test Pooled Connection","bool","false","","","false","","false","","","99","","","","TestPooledConnection","","","",
					"ThrowsKeyNotFound","Throws Key Not Found","bool","","","","false","","false","","","","","","","ThrowsKeyNotFound","","","",
					"TimeStringFormat","Time String Format","string","","","","false","","false","","","","","","","TimeStringFormat","","","",
					"TransactionAsBatch","Transaction As Batch","bool","false","","","false","","false","","","","","","","TransactionAsBatch","","","",
					"UID","UID","string","","","","false","","false","","","","","","","UID","","","",
					"URL","URL","string","","","","false","Authentication","false","","1","1","","","","URL","","","",
					"UseCacheInAccessLinkedMode","Use Cache In Access Linked Mode","string","","","","false","","false","","","","","","","UseCacheInAccessLinkedMode","","","",
					"UseColumnLabelAsColumnName","Use Column Label As Column Name","bool","false","","","false","","false","","","","","","","UseColumnLabelAsColumnName","","","",
					"UseInternalSecurityAPI","Use Internal Security API","bool","","","","false","","false","","","","","","","UseInternalSecurityAPI","","","",
					"UsePlatformSSLValidator","Use Platform SSL Validator","bool","","","","false","","false","","","","","","","UsePlatformSSLValidator","","","",
					"User","User","string","","","","false","","false","","","","","","","User","","","",
					"UserAgent","User Agent","string","","","","false","","false","","","","","","","UserAgent","","","",
					"UserViewsSchemaName","User Views Schema Name","string","","","","false","","false","","","","","","","UserViewsSchemaName","","","",
					"ValidateStoredProcedureParameters","Validate Stored Procedure Parameters","bool","False","","","false","","false","","","","","","","ValidateStoredProcedureParameters","","","",
					"WebServerTimeout","Web Server Timeout","int","120","","","false","OAuth","false","","","","","","","WebServerTimeout","","",""
				};
				// Publishing the fully built array in one assignment means the field goes straight
				// from null to a complete catalog, with no partly filled state reachable through
				// this.settings. Values stay as text. Numbers such as MaxRows "-1" or Timeout "60"
				// are not converted, and booleans appear as "true", "True" or "False". Some bool
				// or int entries, such as ConvertDatetimeToGMT and FetchSize, have an empty
				// default, so a consumer parsing them will meet both casings and empty text.
				// Boolean.Parse accepts either casing but throws on an empty string.
				this.settings=b;
			}
			// After the first call this is the same reference every time, so all callers share one
			// array and see the same contents. To find a setting, step by 19: BrowsableSchemas
			// occupies indices 0 to 18 and ExpandFields starts at 19, so its default "true"
			// (position 4, offset 3) sits at index 22, and FirewallPassword starts at 38. Within a
			// group, position 12 repeats one number (25 on every Firewall entry, 26 on every Proxy
			// entry, 40 on every Caching entry) while position 11 varies, for example FirewallType
			// 1, FirewallServer 2, FirewallPort 3, FirewallUser 4, FirewallPassword 5.
			return this.settings;
		}

		/// <summary>
		/// Set by the static field initializer, so it exists once the type is initialized. Creating
		/// it is cheap because the array is only built on the first GetSettings call. The field is
		/// not readonly, so each read returns whichever ConnectionSettingsCatalog2 it currently
		/// holds, and the cached array belongs to that object.
		/// </summary>
		public static ConnectionSettingsCatalog2 Instance=new ConnectionSettingsCatalog2();
	}
}
