/*
 * Supplies the connection-setting catalogue for an Azure Cosmos DB provider as one flat table of
 * strings, with no logic beyond building and returning it. Each setting is a fixed run of field
 * values (name, label, data type, default, allowed values, description, grouping and ordering
 * hints, and so on), so callers recover individual settings by stepping through the array in
 * equal-sized strides. The first block of settings carries descriptions and has its global field
 * set to "true", and the later block leaves descriptions empty and sets global to "false". No
 * state is kept between calls and no call order is required.
 */
namespace CosmosDb.Metadata {

	/// <summary>
	/// Sealed and holding no fields, so every instance behaves the same and the only observable
	/// member here is the catalogue method. It derives from ConnectionSettingsProvider, and what
	/// that base type requires of it is not visible in this file.
	/// </summary>
	internal sealed class SettingsMetadataProvider : ConnectionSettingsProvider {
		/// <summary>
		/// Builds a brand-new array literal on every call, so a caller that edits or reorders the
		/// returned array cannot affect what later callers receive. The cost is a fresh allocation
		/// of the whole catalogue each time, so a caller that looks up many settings should keep
		/// one result rather than call again per lookup. No input is taken and nothing is read from
		/// the environment; the `%APPDATA%` text in the CacheLocation, Location and
		/// OAuthSettingsLocation defaults is returned verbatim, left for whoever consumes the value
		/// to expand.
		/// </summary>
		public string[] GetSettingsMetadata() {
			return new string[] { @"AccountEndpoint"   // name
			  , @"Account Endpoint"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The value should be the Cosmos DB account URL from the Keys blade of the Cosmos DB account."   // long-description
			  , @"true"   // hierarchical
			  , @"Authentication"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"1"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AccountEndpoint"   // aliases
			  , @"RequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"AccountKey"   // name
			  , @"Account Key"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A master key token or a resource token for connecting to the Azure Cosmos DB REST API."   // long-description
			  , @"true"   // hierarchical
			  , @"Authentication"   // category
			  , @"true"   // global
			  , @"SENSITIVE"   // secret
			  , @"3"   // order
			  , @"1"   // logical-order
			  , @"AuthScheme=AccountKey"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AccountKey"   // aliases
			  , @"RequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"AuthScheme"   // name
			  , @"Auth Scheme"   // label
			  , @"string"   // data-type
			  , @"AccountKey"   // default-value
			  , @"AccountKey,AzureAD,AzureServicePrincipal"   // possible-values
			  , @"The type of authentication to use when connecting to Azure Cosmos DB."   // long-description
			  , @"false"   // hierarchical
			  , @"Authentication"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"1"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AuthScheme"   // aliases
			  , @"RequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"AutoCache"   // name
			  , @"Auto Cache"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @"Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider ."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AutoCache"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"AzureEnvironment"   // name
			  , @"Azure Environment"   // label
			  , @"string"   // data-type
			  , @"GLOBAL"   // default-value
			  , @"GLOBAL,CHINA,USGOVT,USGOVTDOD"   // possible-values
			  , @"The Azure Environment to use when establishing a connection."   // long-description
			  , @"false"   // hierarchical
			  , @"Azure Authentication"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"30"   // order
			  , @"4"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AzureEnvironment"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"AzureTenant"   // name
			  , @"Azure Tenant"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used."   // long-description
			  , @"true"   // hierarchical
			  , @"Azure Authentication"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"20"   // order
			  , @"4"   // logical-order
			  , @"AuthScheme=AzureAD,AzureServicePrincipal,AzurePassword"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AzureTenant"   // aliases
			  , @"RequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"BatchSize"   // name
			  , @"Batch Size"   // label
			  , @"int"   // data-type
			  , @"0"   // default-value
			  , @""   // possible-values
			  , @"The maximum size of each batch operation to submit."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"BatchSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"BrowsableSchemas"   // name
			  , @"Browsable Schemas"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC."   // long-description
			  , @"false"   // hierarchical
			  , @"Schema"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"35"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"BrowsableSchemas"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CacheConnection"   // name
			  , @"Cache Connection"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"5"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheConnection"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CacheLocation"   // name
			  , @"Cache Location"   // label
			  , @"string"   // data-type
			  , @"%APPDATA%\CData\CosmosDB Data Provider"   // default-value
			  , @""   // possible-values
			  , @"Specifies the path to the cache when caching to a file."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"10"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"FOLDERSELECTOR"   // required-on
			  , @"CacheLocation"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CacheMetadata"   // name
			  , @"Cache Metadata"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @"This property determines whether or not to cache the table metadata to a file store."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"20"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheMetadata"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CacheProvider"   // name
			  , @"Cache Provider"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The name of the provider to be used to cache data."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheProvider"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CacheTolerance"   // name
			  , @"Cache Tolerance"   // label
			  , @"int"   // data-type
			  , @"600"   // default-value
			  , @""   // possible-values
			  , @"The tolerance for stale data in the cache specified in seconds when using AutoCache ."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"15"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheTolerance"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CalculateAggregates"   // name
			  , @"Calculate Aggregates"   // label
			  , @"bool"   // data-type
			  , @"true"   // default-value
			  , @""   // possible-values
			  , @"Specifies whether will return the calculated value of the aggregates or grouped by partiton range."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CalculateAggregates"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"CallbackURL"   // name
			  , @"Callback URL"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"15"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,AzureAD"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CallbackURL"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ConnectionLifeTime"   // name
			  , @"Connection Life Time"   // label
			  , @"int"   // data-type
			  , @"0"   // default-value
			  , @""   // possible-values
			  , @"The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ConnectionLifeTime"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ConsistencyLevel"   // name
			  , @"Consistency Level"   // label
			  , @"string"   // data-type
			  , @"SESSION"   // default-value
			  , @"STRONG,BOUNDED,SESSION,CONSISTENTPREFIX,EVENTUAL"   // possible-values
			  , @"Denotes the type of token: master or resource."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ConsistencyLevel"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FirewallPassword"   // name
			  , @"Firewall Password"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A password used to authenticate to a proxy-based firewall."   // long-description
			  , @"false"   // hierarchical
			  , @"Firewall"   // category
			  , @"true"   // global
			  , @"PASSWORD"   // secret
			  , @"5"   // order
			  , @"25"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FirewallPassword"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FirewallPort"   // name
			  , @"Firewall Port"   // label
			  , @"int"   // data-type
			  , @"0"   // default-value
			  , @""   // possible-values
			  , @"The TCP port for a proxy-based firewall."   // long-description
			  , @"false"   // hierarchical
			  , @"Firewall"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"3"   // order
			  , @"25"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FirewallPort"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FirewallServer"   // name
			  , @"Firewall Server"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The name or IP address of a proxy-based firewall."   // long-description
			  , @"false"   // hierarchical
			  , @"Firewall"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"25"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FirewallServer"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FirewallType"   // name
			  , @"Firewall Type"   // label
			  , @"string"   // data-type
			  , @"NONE"   // default-value
			  , @"NONE,TUNNEL,SOCKS4,SOCKS5"   // possible-values
			  , @"The protocol used by a proxy-based firewall."   // long-description
			  , @"false"   // hierarchical
			  , @"Firewall"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"25"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FirewallType"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FirewallUser"   // name
			  , @"Firewall User"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The user name to use to authenticate with a proxy-based firewall."   // long-description
			  , @"false"   // hierarchical
			  , @"Firewall"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"4"   // order
			  , @"25"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FirewallUser"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FlattenArrays"   // name
			  , @"Flatten Arrays"   // label
			  , @"string"   // data-type
			  , @"0"   // default-value
			  , @""   // possible-values
			  , @"By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FlattenArrays"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"FlattenObjects"   // name
			  , @"Flatten Objects"   // label
			  , @"bool"   // data-type
			  , @"true"   // default-value
			  , @""   // possible-values
			  , @"Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FlattenObjects"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"GenerateSchemaFiles"   // name
			  , @"Generate Schema Files"   // label
			  , @"string"   // data-type
			  , @"Never"   // default-value
			  , @"Never,OnUse,OnStart,OnCreate"   // possible-values
			  , @"Indicates the user preference as to when schemas should be generated and saved."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"GenerateSchemaFiles"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"InitiateOAuth"   // name
			  , @"Initiate OAuth"   // label
			  , @"string"   // data-type
			  , @"OFF"   // default-value
			  , @"OFF,GETANDREFRESH,REFRESH"   // possible-values
			  , @"Set this property to initiate the process to obtain or refresh the OAuth access token when you connect."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"InitiateOAuth"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Location"   // name
			  , @"Location"   // label
			  , @"string"   // data-type
			  , @"%APPDATA%\CData\CosmosDB Data Provider\Schema"   // default-value
			  , @""   // possible-values
			  , @"A path to the directory that contains the schema files defining tables, views, and stored procedures."   // long-description
			  , @"false"   // hierarchical
			  , @"Schema"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"35"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"DEFAULT FOLDERSELECTOR"   // required-on
			  , @"Location"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Logfile"   // name
			  , @"Logfile"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A filepath which designates the name and location of the log file."   // long-description
			  , @"false"   // hierarchical
			  , @"Logging"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"30"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"FILESELECTOR"   // required-on
			  , @"Logfile"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"LogModules"   // name
			  , @"Log Modules"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"Core modules to be included in the log file."   // long-description
			  , @"false"   // hierarchical
			  , @"Logging"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"6"   // order
			  , @"30"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"LogModules"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"MaxLogFileCount"   // name
			  , @"Max Log File Count"   // label
			  , @"int"   // data-type
			  , @"-1"   // default-value
			  , @""   // possible-values
			  , @"A string specifying the maximum file count of log files."   // long-description
			  , @"false"   // hierarchical
			  , @"Logging"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"11"   // order
			  , @"30"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MaxLogFileCount"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"MaxLogFileSize"   // name
			  , @"Max Log File Size"   // label
			  , @"string"   // data-type
			  , @"100MB"   // default-value
			  , @""   // possible-values
			  , @"A string specifying the maximum size in bytes for a log file (for example, 10 MB)."   // long-description
			  , @"false"   // hierarchical
			  , @"Logging"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"10"   // order
			  , @"30"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MaxLogFileSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"MaxRows"   // name
			  , @"Max Rows"   // label
			  , @"int"   // data-type
			  , @"-1"   // default-value
			  , @""   // possible-values
			  , @"Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MaxRows"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"MaxThreads"   // name
			  , @"Max Threads"   // label
			  , @"int"   // data-type
			  , @"200"   // default-value
			  , @""   // possible-values
			  , @"Specifies the maximum number of concurrent requests for Batch CUD (Create, Update, Delete) operations."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MaxThreads"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"MultiThreadCount"   // name
			  , @"Multi Thread Count"   // label
			  , @"string"   // data-type
			  , @"5"   // default-value
			  , @""   // possible-values
			  , @"Aggregate queries in partitioned collections will require parallel requests for different partition ranges. Set this to the number of parallel request to be issued in the same time."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MultiThreadCount"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"OAuthAccessToken"   // name
			  , @"OAuth Access Token"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The access token for connecting using OAuth."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @"SENSITIVE"   // secret
			  , @"5"   // order
			  , @"10"   // logical-order
			  , @"InitiateOAuth=REFRESH,OFF"   // specified
			  , @"true"   // cache-value
			  , @"OAUTHREQ"   // required-on
			  , @"OAuthAccessToken"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @"false"   // folder-text

			  , @"OAuthClientId"   // name
			  , @"OAuth Client Id"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The client Id assigned when you register your application with an OAuth authorization server."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"3"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @"OAUTHFIELD"   // required-on
			  , @"OAuthClientId"   // aliases
			  , @"RequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"OAuthClientSecret"   // name
			  , @"OAuth Client Secret"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The client secret assigned when you register your application with an OAuth authorization server."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @"SENSITIVE"   // secret
			  , @"4"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @"OAUTHFIELD"   // required-on
			  , @"OAuthClientSecret"   // aliases
			  , @"RequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"OAuthExpiresIn"   // name
			  , @"OAuth Expires In"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The lifetime in seconds of the OAuth AccessToken."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"37"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @"true"   // cache-value
			  , @""   // required-on
			  , @"OAuthExpiresIn"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @"false"   // folder-text

			  , @"OAuthGrantType"   // name
			  , @"OAuth Grant Type"   // label
			  , @"string"   // data-type
			  , @"CODE"   // default-value
			  , @"CODE,CLIENT,PASSWORD"   // possible-values
			  , @"The grant type for the OAuth flow."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"20"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OAuthGrantType"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"OAuthRefreshToken"   // name
			  , @"OAuth Refresh Token"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The OAuth refresh token for the corresponding OAuth access token."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @"SENSITIVE"   // secret
			  , @"36"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @"true"   // cache-value
			  , @""   // required-on
			  , @"OAuthRefreshToken"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @"false"   // folder-text

			  , @"OAuthSettingsLocation"   // name
			  , @"OAuth Settings Location"   // label
			  , @"string"   // data-type
			  , @"%APPDATA%\CData\CosmosDB Data Provider\OAuthSettings.txt"   // default-value
			  , @""   // possible-values
			  , @"The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"10"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @"FILESELECTOR"   // required-on
			  , @"OAuthSettingsLocation"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"OAuthTokenTimestamp"   // name
			  , @"OAuth Token Timestamp"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The Unix epoch timestamp in milliseconds when the current Access Token was created."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"40"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @"true"   // cache-value
			  , @""   // required-on
			  , @"OAuthTokenTimestamp"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"OAuthVerifier"   // name
			  , @"OAuth Verifier"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The verifier code returned from the OAuth authorization URL."   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"true"   // global
			  , @"SENSITIVE"   // secret
			  , @"30"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OAuthVerifier"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @"false"   // folder-text

			  , @"Offline"   // name
			  , @"Offline"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @"Use offline mode to get the data from the cache instead of the live source."   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"16"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Offline"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Other"   // name
			  , @"Other"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"These hidden properties are used only in specific use cases."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Other"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Pagesize"   // name
			  , @"Pagesize"   // label
			  , @"int"   // data-type
			  , @"1000"   // default-value
			  , @""   // possible-values
			  , @"The maximum number of results to return per page from Azure Cosmos DB."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Pagesize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"PoolIdleTimeout"   // name
			  , @"Pool Idle Timeout"   // label
			  , @"int"   // data-type
			  , @"60"   // default-value
			  , @""   // possible-values
			  , @"The allowed idle time for a connection before it is closed."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PoolIdleTimeout"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"PoolMaxSize"   // name
			  , @"Pool Max Size"   // label
			  , @"int"   // data-type
			  , @"100"   // default-value
			  , @""   // possible-values
			  , @"The maximum connections in the pool."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PoolMaxSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"PoolMinSize"   // name
			  , @"Pool Min Size"   // label
			  , @"int"   // data-type
			  , @"1"   // default-value
			  , @""   // possible-values
			  , @"The minimum number of connections in the pool."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PoolMinSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"PoolWaitTime"   // name
			  , @"Pool Wait Time"   // label
			  , @"int"   // data-type
			  , @"60"   // default-value
			  , @""   // possible-values
			  , @"The max seconds to wait for an available connection."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PoolWaitTime"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyAuthScheme"   // name
			  , @"Proxy Auth Scheme"   // label
			  , @"string"   // data-type
			  , @"BASIC"   // default-value
			  , @"BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"   // possible-values
			  , @"The authentication type to use to authenticate to the ProxyServer proxy."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"4"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyAuthScheme"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyAutoDetect"   // name
			  , @"Proxy Auto Detect"   // label
			  , @"bool"   // data-type
			  , @"True"   // default-value
			  , @""   // possible-values
			  , @"This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyAutoDetect"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyExceptions"   // name
			  , @"Proxy Exceptions"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer ."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"10"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyExceptions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyPassword"   // name
			  , @"Proxy Password"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A password to be used to authenticate to the ProxyServer proxy."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @"PASSWORD"   // secret
			  , @"6"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyPassword"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyPort"   // name
			  , @"Proxy Port"   // label
			  , @"int"   // data-type
			  , @"80"   // default-value
			  , @""   // possible-values
			  , @"The TCP port the ProxyServer proxy is running on."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"3"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyPort"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyServer"   // name
			  , @"Proxy Server"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The hostname or IP address of a proxy to route HTTP traffic through."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyServer"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxySSLType"   // name
			  , @"Proxy SSL Type"   // label
			  , @"string"   // data-type
			  , @"AUTO"   // default-value
			  , @"AUTO,ALWAYS,NEVER,TUNNEL"   // possible-values
			  , @"The SSL type to use when connecting to the ProxyServer proxy."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"7"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxySSLType"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"ProxyUser"   // name
			  , @"Proxy User"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A user name to be used to authenticate to the ProxyServer proxy."   // long-description
			  , @"false"   // hierarchical
			  , @"Proxy"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"5"   // order
			  , @"26"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProxyUser"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"PseudoColumns"   // name
			  , @"Pseudo Columns"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"This property indicates whether or not to include pseudo columns as columns to the table."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PseudoColumns"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Readonly"   // name
			  , @"Readonly"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @"You can use this property to enforce read-only access to Azure Cosmos DB from the provider."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Readonly"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"RowScanDepth"   // name
			  , @"Row Scan Depth"   // label
			  , @"int"   // data-type
			  , @"100"   // default-value
			  , @""   // possible-values
			  , @"The maximum number of rows to scan to look for the columns available in a table."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"RowScanDepth"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"RTK"   // name
			  , @"RTK"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The runtime key used for licensing."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"RTK"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Schema"   // name
			  , @"Schema"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"Specify the Azure Cosmos DB database you want to work with."   // long-description
			  , @"false"   // hierarchical
			  , @"Schema"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"5"   // order
			  , @"35"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Schema"   // aliases
			  , @"UnrequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SeparatorCharacter"   // name
			  , @"Separator Character"   // label
			  , @"string"   // data-type
			  , @"."   // default-value
			  , @""   // possible-values
			  , @"The character or characters used to denote hierarchy."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SeparatorCharacter"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SetPartitionKeyAsPK"   // name
			  , @"Set Partition Key As PK"   // label
			  , @"bool"   // data-type
			  , @"true"   // default-value
			  , @""   // possible-values
			  , @"Whether or not to use the collection's Partition Key field as part of composite Primary Key for the corresponding exposed table."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SetPartitionKeyAsPK"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SSLClientCert"   // name
			  , @"SSL Client Cert"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL)."   // long-description
			  , @"false"   // hierarchical
			  , @"SSL"   // category
			  , @"true"   // global
			  , @"SENSITIVE"   // secret
			  , @"1"   // order
			  , @"20"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"MULTILINE"   // required-on
			  , @"SSLClientCert"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SSLClientCertPassword"   // name
			  , @"SSL Client Cert Password"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The password for the TLS/SSL client certificate."   // long-description
			  , @"false"   // hierarchical
			  , @"SSL"   // category
			  , @"true"   // global
			  , @"PASSWORD"   // secret
			  , @"3"   // order
			  , @"20"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SSLClientCertPassword"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SSLClientCertSubject"   // name
			  , @"SSL Client Cert Subject"   // label
			  , @"string"   // data-type
			  , @"*"   // default-value
			  , @""   // possible-values
			  , @"The subject of the TLS/SSL client certificate."   // long-description
			  , @"false"   // hierarchical
			  , @"SSL"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"4"   // order
			  , @"20"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SSLClientCertSubject"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SSLClientCertType"   // name
			  , @"SSL Client Cert Type"   // label
			  , @"string"   // data-type
			  , @"USER"   // default-value
			  , @"USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB"   // possible-values
			  , @"The type of key store containing the TLS/SSL client certificate."   // long-description
			  , @"false"   // hierarchical
			  , @"SSL"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"20"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SSLClientCertType"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"SSLServerCert"   // name
			  , @"SSL Server Cert"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"The certificate to be accepted from the server when connecting using TLS/SSL."   // long-description
			  , @"false"   // hierarchical
			  , @"SSL"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"11"   // order
			  , @"20"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"MULTILINE"   // required-on
			  , @"SSLServerCert"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Tables"   // name
			  , @"Tables"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC."   // long-description
			  , @"false"   // hierarchical
			  , @"Schema"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"3"   // order
			  , @"35"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Tables"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Timeout"   // name
			  , @"Timeout"   // label
			  , @"int"   // data-type
			  , @"60"   // default-value
			  , @""   // possible-values
			  , @"The value in seconds until the timeout error is thrown, canceling the operation."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"ASTERIABASIC"   // required-on
			  , @"Timeout"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"TokenType"   // name
			  , @"Token Type"   // label
			  , @"string"   // data-type
			  , @"master"   // default-value
			  , @"master,resource"   // possible-values
			  , @"Denotes the type of token: master or resource."   // long-description
			  , @"false"   // hierarchical
			  , @"Authentication"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"4"   // order
			  , @"1"   // logical-order
			  , @"AuthScheme=AccountKey"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"TokenType"   // aliases
			  , @"UnrequiredBasic"   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"TypeDetectionScheme"   // name
			  , @"Type Detection Scheme"   // label
			  , @"string"   // data-type
			  , @"RowScan,Recent"   // default-value
			  , @""   // possible-values
			  , @"Comma-separated options for how the provider will scan the data to determine the fields and datatypes in each document collection."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"TypeDetectionScheme"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"UseConnectionPooling"   // name
			  , @"Use Connection Pooling"   // label
			  , @"bool"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @"This property enables connection pooling."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"ASTERIABASIC"   // required-on
			  , @"UseConnectionPooling"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"UserDefinedViews"   // name
			  , @"User Defined Views"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"A filepath pointing to the JSON configuration file containing your custom views."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UserDefinedViews"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"UseRidAsPk"   // name
			  , @"Use Rid As Pk"   // label
			  , @"bool"   // data-type
			  , @"true"   // default-value
			  , @""   // possible-values
			  , @"Set this property to false to switch using the id column as primary key instead the default _rid."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UseRidAsPk"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Verbosity"   // name
			  , @"Verbosity"   // label
			  , @"string"   // data-type
			  , @"1"   // default-value
			  , @""   // possible-values
			  , @"The verbosity level that determines the amount of detail included in the log file."   // long-description
			  , @"false"   // hierarchical
			  , @"Logging"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"5"   // order
			  , @"30"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Verbosity"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"Views"   // name
			  , @"Views"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @"Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC."   // long-description
			  , @"false"   // hierarchical
			  , @"Schema"   // category
			  , @"true"   // global
			  , @""   // secret
			  , @"4"   // order
			  , @"35"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Views"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text

			  , @"WriteThroughputBudget"   // name
			  , @"Write Throughput Budget"   // label
			  , @"int"   // data-type
			  , @"1000"   // default-value
			  , @""   // possible-values
			  , @"Defines the Requests Units (RU) budget per Second that the Batch CUD (Create, Update, Delete) operations should not exceed."   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"true"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"WriteThroughputBudget"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"AllowLoadLocalInfile"   // name
			  , @"Allow Load Local Infile"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AllowLoadLocalInfile"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"AllowLocalInfile"   // name
			  , @"Allow Local Infile"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AllowLocalInfile"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"AllowNormalizeBitAsBool"   // name
			  , @"Allow Normalize Bit As Bool"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AllowNormalizeBitAsBool"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"AllowReadOnlyColumnsInUpdate"   // name
			  , @"Allow Read Only Columns In Update"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"AllowReadOnlyColumnsInUpdate"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"BaseRUCostPerStatement"   // name
			  , @"Base RU Cost Per Statement"   // label
			  , @"int"   // data-type
			  , @"0"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"BaseRUCostPerStatement"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"BooleanAsBit"   // name
			  , @"Boolean As Bit"   // label
			  , @"bool"   // data-type
			  , @"True"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"BooleanAsBit"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"BooleanColumnSize"   // name
			  , @"Boolean Column Size"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"BooleanColumnSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheCommandTimeout"   // name
			  , @"Cache Command Timeout"   // label
			  , @"string"   // data-type
			  , @"300"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"50"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheCommandTimeout"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheDbHasPoolingEnabled"   // name
			  , @"Cache Db Has Pooling Enabled"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheDbHasPoolingEnabled"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheOptions"   // name
			  , @"Cache Options"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"53"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheOptions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheSchema"   // name
			  , @"Cache Schema"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"25"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheSchema"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheStatusConnection"   // name
			  , @"Cache Status Connection"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"54"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheStatusConnection"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheStatusProvider"   // name
			  , @"Cache Status Provider"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"55"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheStatusProvider"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CacheTransactionSize"   // name
			  , @"Cache Transaction Size"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"56"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CacheTransactionSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Charset"   // name
			  , @"Charset"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Charset"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CheckPromptMode"   // name
			  , @"Check Prompt Mode"   // label
			  , @"bool"   // data-type
			  , @"True"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CheckPromptMode"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Class"   // name
			  , @"Class"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Class"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ClientCulture"   // name
			  , @"Client Culture"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ClientCulture"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ConnectTimeout"   // name
			  , @"Connect Timeout"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ConnectTimeout"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ContentBidiFormatStr"   // name
			  , @"Content Bidi Format Str"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ContentBidiFormatStr"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ConvertDatetimeToGMT"   // name
			  , @"Convert Datetime To GMT"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ConvertDatetimeToGMT"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Culture"   // name
			  , @"Culture"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Culture"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CustomizedDefaultSchemaName"   // name
			  , @"Customized Default Schema Name"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CustomizedDefaultSchemaName"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"CustomizedLog"   // name
			  , @"Customized Log"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"CustomizedLog"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Database"   // name
			  , @"Database"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Database"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DateStringFormat"   // name
			  , @"Date String Format"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DateStringFormat"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DateTimeStringFormat"   // name
			  , @"Date Time String Format"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DateTimeStringFormat"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DbTable"   // name
			  , @"Db Table"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Spark"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"51"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DbTable"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DefaultColumnSize"   // name
			  , @"Default Column Size"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DefaultColumnSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DefaultDecimalPrecision"   // name
			  , @"Default Decimal Precision"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DefaultDecimalPrecision"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DefaultDecimalScale"   // name
			  , @"Default Decimal Scale"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DefaultDecimalScale"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DefaultLongVarcharColumnSize"   // name
			  , @"Default Long Varchar Column Size"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DefaultLongVarcharColumnSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DefaultTimestampScale"   // name
			  , @"Default Timestamp Scale"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DefaultTimestampScale"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DisableTelemetry"   // name
			  , @"Disable Telemetry"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DisableTelemetry"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Driver"   // name
			  , @"Driver"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Driver"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"DriverConfigOnly"   // name
			  , @"Driver Config Only"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"DriverConfigOnly"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EmptyDateValue"   // name
			  , @"Empty Date Value"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EmptyDateValue"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EnabledScriptTypes"   // name
			  , @"Enabled Script Types"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EnabledScriptTypes"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EnableLooseCriteriaEvaluation"   // name
			  , @"Enable Loose Criteria Evaluation"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EnableLooseCriteriaEvaluation"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EnableMultipeSyncs"   // name
			  , @"Enable Multipe Syncs"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EnableMultipeSyncs"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EnablePowerBICriteriaModifier"   // name
			  , @"Enable Power BI Criteria Modifier"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EnablePowerBICriteriaModifier"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EncAlgo"   // name
			  , @"Enc Algo"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EncAlgo"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EncIV"   // name
			  , @"Enc IV"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EncIV"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EncKey"   // name
			  , @"Enc Key"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EncKey"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"EncKeyLen"   // name
			  , @"Enc Key Len"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"EncKeyLen"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ExcludeEmbeddedSchemas"   // name
			  , @"Exclude Embedded Schemas"   // label
			  , @"string"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ExcludeEmbeddedSchemas"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ExecuteStoredProcForSchema"   // name
			  , @"Execute Stored Proc For Schema"   // label
			  , @"string"   // data-type
			  , @"True"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ExecuteStoredProcForSchema"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"FetchSize"   // name
			  , @"Fetch Size"   // label
			  , @"int"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Spark"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"3"   // order
			  , @"51"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"FetchSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"HideConnectionStringInLog"   // name
			  , @"Hide Connection String In Log"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"HideConnectionStringInLog"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"HideCustomerDataInExceptions"   // name
			  , @"Hide Customer Data In Exceptions"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"HideCustomerDataInExceptions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"HideProperties"   // name
			  , @"Hide Properties"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"HideProperties"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"IdentifierQuoteString"   // name
			  , @"Identifier Quote String"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"IdentifierQuoteString"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"IgnoreTypeErrors"   // name
			  , @"Ignore Type Errors"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"IgnoreTypeErrors"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"IgnoreTypes"   // name
			  , @"Ignore Types"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"IgnoreTypes"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"IncludeSynonyms"   // name
			  , @"Include Synonyms"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"IncludeSynonyms"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"InvariantDecimalString"   // name
			  , @"Invariant Decimal String"   // label
			  , @"bool"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"InvariantDecimalString"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Jar"   // name
			  , @"Jar"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Jar"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"JdbcDriverClassName"   // name
			  , @"Jdbc Driver Class Name"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"JdbcDriverClassName"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"JdbcURL"   // name
			  , @"Jdbc URL"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"JdbcURL"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"LogPrefix"   // name
			  , @"Log Prefix"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Logging"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"20"   // order
			  , @"30"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"LogPrefix"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"MaxKeyColumnSize"   // name
			  , @"Max Key Column Size"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MaxKeyColumnSize"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"MaxPrecision"   // name
			  , @"Max Precision"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MaxPrecision"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"MetadataBidiFormatStr"   // name
			  , @"Metadata Bidi Format Str"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MetadataBidiFormatStr"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"MinimumDateTime"   // name
			  , @"Minimum Date Time"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"MinimumDateTime"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OAuthEncryptKey"   // name
			  , @"OAuth Encrypt Key"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"false"   // global
			  , @"SENSITIVE"   // secret
			  , @"60"   // order
			  , @"10"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OAuthEncryptKey"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OdaDriverClass"   // name
			  , @"Oda Driver Class"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OdaDriverClass"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OdaJndiName"   // name
			  , @"Oda Jndi Name"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OdaJndiName"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OdaPassword"   // name
			  , @"Oda Password"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @"PASSWORD"   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OdaPassword"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OdaPropertyConfigId"   // name
			  , @"Oda Property Config Id"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OdaPropertyConfigId"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OdaURL"   // name
			  , @"Oda URL"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OdaURL"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OdaUser"   // name
			  , @"Oda User"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OdaUser"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"OEMKey"   // name
			  , @"OEM Key"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @"SENSITIVE"   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"OEMKey"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Password"   // name
			  , @"Password"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @"PASSWORD"   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Password"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"PLI"   // name
			  , @"PLI"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @"SENSITIVE"   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PLI"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"PreferredDateFormats"   // name
			  , @"Preferred Date Formats"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PreferredDateFormats"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"PreloadDataLocation"   // name
			  , @"Preload Data Location"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"FILESELECTOR"   // required-on
			  , @"PreloadDataLocation"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Prompt"   // name
			  , @"Prompt"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Prompt"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ProviderPermissions"   // name
			  , @"Provider Permissions"   // label
			  , @"string"   // data-type
			  , @"All"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ProviderPermissions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"PWD"   // name
			  , @"PWD"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @"PASSWORD"   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"PWD"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Query"   // name
			  , @"Query"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Spark"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"2"   // order
			  , @"51"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Query"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"QueryCache"   // name
			  , @"Query Cache"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"57"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"QueryCache"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"RemarksReporting"   // name
			  , @"Remarks Reporting"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"RemarksReporting"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReplaceInvalidDatesWithNull"   // name
			  , @"Replace Invalid Dates With Null"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReplaceInvalidDatesWithNull"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReplaceInvalidTypesWithNull"   // name
			  , @"Replace Invalid Types With Null"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReplaceInvalidTypesWithNull"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReplicateIgnoreDeletedErrors"   // name
			  , @"Replicate Ignore Deleted Errors"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"58"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReplicateIgnoreDeletedErrors"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReplicateInterval"   // name
			  , @"Replicate Interval"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"59"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReplicateInterval"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReplicateStartDate"   // name
			  , @"Replicate Start Date"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Caching"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"60"   // order
			  , @"40"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReplicateStartDate"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReportMetadataExceptions"   // name
			  , @"Report Metadata Exceptions"   // label
			  , @"bool"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReportMetadataExceptions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReturnCatalog"   // name
			  , @"Return Catalog"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReturnCatalog"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReturnSchema"   // name
			  , @"Return Schema"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReturnSchema"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ReturnViewsAsTables"   // name
			  , @"Return Views As Tables"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ReturnViewsAsTables"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SchemaCacheDuration"   // name
			  , @"Schema Cache Duration"   // label
			  , @"string"   // data-type
			  , @"3600"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SchemaCacheDuration"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Scope"   // name
			  , @"Scope"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"OAuth"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"16"   // order
			  , @"10"   // logical-order
			  , @"AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal"   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Scope"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SelectMethod"   // name
			  , @"Select Method"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SelectMethod"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SetBigStringTryClob"   // name
			  , @"Set Big String Try Clob"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SetBigStringTryClob"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SQLDBMSName"   // name
			  , @"SQLDBMS Name"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SQLDBMSName"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SSLCert"   // name
			  , @"SSL Cert"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @"MULTILINE"   // required-on
			  , @"SSLCert"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"StripJSONQuotes"   // name
			  , @"Strip JSON Quotes"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"StripJSONQuotes"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SupportAccessLinkedMode"   // name
			  , @"Support Access Linked Mode"   // label
			  , @"bool"   // data-type
			  , @"True"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SupportAccessLinkedMode"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SupportEnhancedSQL"   // name
			  , @"Support Enhanced SQL"   // label
			  , @"bool"   // data-type
			  , @"True"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SupportEnhancedSQL"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SupportNativeDataType"   // name
			  , @"Support Native Data Type"   // label
			  , @"bool"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SupportNativeDataType"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SupportsCatalogsInTableDefinitions"   // name
			  , @"Supports Catalogs In Table Definitions"   // label
			  , @"bool"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SupportsCatalogsInTableDefinitions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"SupportsSchemasInTableDefinitions"   // name
			  , @"Supports Schemas In Table Definitions"   // label
			  , @"bool"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"SupportsSchemasInTableDefinitions"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"TestPooledConnection"   // name
			  , @"Test Pooled Connection"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @"99"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"TestPooledConnection"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ThrowsKeyNotFound"   // name
			  , @"Throws Key Not Found"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ThrowsKeyNotFound"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"TimeStringFormat"   // name
			  , @"Time String Format"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"TimeStringFormat"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"TransactionAsBatch"   // name
			  , @"Transaction As Batch"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"TransactionAsBatch"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"UID"   // name
			  , @"UID"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UID"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"URL"   // name
			  , @"URL"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @"Authentication"   // category
			  , @"false"   // global
			  , @""   // secret
			  , @"1"   // order
			  , @"1"   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"URL"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"UseCacheInAccessLinkedMode"   // name
			  , @"Use Cache In Access Linked Mode"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UseCacheInAccessLinkedMode"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"UseColumnLabelAsColumnName"   // name
			  , @"Use Column Label As Column Name"   // label
			  , @"bool"   // data-type
			  , @"false"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UseColumnLabelAsColumnName"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"UseInternalSecurityAPI"   // name
			  , @"Use Internal Security API"   // label
			  , @"bool"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UseInternalSecurityAPI"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"User"   // name
			  , @"User"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"User"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"UserAgent"   // name
			  , @"User Agent"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UserAgent"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"Username"   // name
			  , @"Username"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"Username"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"UserViewsSchemaName"   // name
			  , @"User Views Schema Name"   // label
			  , @"string"   // data-type
			  , @""   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"UserViewsSchemaName"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text


			  , @"ValidateStoredProcedureParameters"   // name
			  , @"Validate Stored Procedure Parameters"   // label
			  , @"string"   // data-type
			  , @"False"   // default-value
			  , @""   // possible-values
			  , @""   // long-description
			  , @"false"   // hierarchical
			  , @""   // category
			  , @"false"   // global
			  , @""   // secret
			  , @""   // order
			  , @""   // logical-order
			  , @""   // specified
			  , @""   // cache-value
			  , @""   // required-on
			  , @"ValidateStoredProcedureParameters"   // aliases
			  , @""   // metadata-string
			  , @""   // file-filter
			  , @""   // folder-text
			};
		}

	}

}
