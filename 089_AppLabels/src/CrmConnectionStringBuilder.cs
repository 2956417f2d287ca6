/*
 * Holds the settings for a CRM data provider connection as forty named keywords on top of
 * DbConnectionStringBuilder. Each keyword is kept both in a private field and in the base class's
 * key/value dictionary. Every property setter writes its field and then stores the value as text
 * under its spaced keyword through SetBaseValue, so the base ConnectionString reflects it; getters
 * read only the field. Clear and Remove reset fields to the same defaults the DefaultValue
 * attributes declare, and the indexer turns a failed TryGetValue or TrySetValue into an
 * ArgumentException. A lazily built custom-property dictionary and a list of normalized
 * undocumented property names sit beside the fixed keyword set.
 */
namespace App.Labels
{
	[System.ComponentModel.TypeConverterAttribute(typeof(ConnectionBuilderConverter))]
	[System.ComponentModel.DefaultProperty("User")]
	internal partial class CrmConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
	{
		/// <summary>
		/// Each of the forty fields below backs one keyword property, and the property getter
		/// returns the field directly. Because the constructor runs Clear, the string fields start
		/// as empty text (or their listed default) rather than null.
		/// </summary>
		private string authToken;
		
		/// <summary>
		/// Boolean fields reach the base dictionary through Convert.ToString, so true is stored as
		/// the text True and false as False.
		/// </summary>
		private bool autoCache;
		
		private string cacheConnection;
		
		private string cacheLocation;
		
		private bool cacheMetadata;
		
		private string firewallPassword;
		
		private string firewallPort;
		
		private string firewallServer;
		
		/// <summary>
		/// Starts as NONE, the only non-empty default among the firewall fields, and removing
		/// "Firewall Type" restores that same value.
		/// </summary>
		private string firewallType;
		
		private string firewallUser;
		
		private bool includeDualTable;
		
		/// <summary>
		/// Numeric settings such as this one are held as strings; Clear sets it to "255" and
		/// nothing in this class parses or range-checks the text.
		/// </summary>
		private string limitKeySize;
		
		private string location;
		
		private string logfile;
		
		private bool mapToInt;
		
		/// <summary>
		/// The default "-1" appears as text in three places, the DefaultValue attribute, Clear and
		/// Remove, and all three must change together.
		/// </summary>
		private string mapToLongVarchar;
		
		/// <summary>
		/// One of only two boolean fields whose default is true; the other is proxyAutoDetect.
		/// </summary>
		private bool mapToWVarchar;
		
		private string maximumColumnSize;
		
		private string maxLogFileSize;
		
		/// <summary>
		/// Also read, through the Offline property, by BuildDefaultConnectionString when the
		/// builder starts from an empty string.
		/// </summary>
		private bool offline;
		
		private string other;
		
		private string pageSize;
		
		private string password;
		
		private string proxyAuthScheme;
		
		private bool proxyAutoDetect;
		
		private string proxyPassword;
		
		private string proxyPort;
		
		private string proxyServer;
		
		private string proxySslType;
		
		private string proxyUser;
		
		private string pseudoColumns;
		
		private string queryCache;
		
		private bool readOnly;
		
		/// <summary>
		/// Stored under the upper-case keyword "RTK", which differs from the property name Rtk;
		/// keyComparer ignores case, so Remove("rtk") still matches.
		/// </summary>
		private string rtk;
		
		private string sslCert;
		
		private string tables;
		
		private string timeout;
		
		private bool upperCaseIdentifiers;
		
		private string user;
		
		private string verbosity;
		
		/// <summary>
		/// Created on the first GetCustomProperties call and set back to null by Clear, which the
		/// constructor also runs, so its entries do not survive a Clear.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> customProperties;
		
		/// <summary>
		/// Filled by GetUndocumentedProperties with lowercase, whitespace-free names; Clear does
		/// not reset it, so once built it is reused.
		/// </summary>
		private System.Collections.Generic.List<string> undocumentedProperties;
		/// <summary>
		/// Delegates with an empty string, which SetConnectionString replaces with the
		/// BuildDefaultConnectionString text, so a new builder begins by assigning Offline=False
		/// rather than an empty connection string.
		/// </summary>
		public CrmConnectionStringBuilder() : this("")
		{
		}
		/// <summary>
		/// Cache for the Keys property, filled on its first read; Clear does not reset it, so the
		/// keyword list is allocated once per instance.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// With OrdinalIgnoreCase, Remove matches "page size" to "Page Size", but "PageSize"
		/// without the space does not match.
		/// </summary>
		private System.StringComparer keyComparer = System.StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Builds from a connection string; null and empty input both fall back to the default
		/// text.
		/// </summary>
		public CrmConnectionStringBuilder(string connectionString)
		{
			// Resets every field to its default before parsing, so keywords absent from
			// connectionString keep those defaults.
			Clear();
			// Assigning ConnectionString lets the base class parse the text and pass each
			// key/value pair through this class's indexer.
			SetConnectionString(connectionString);
		}
		/// <summary>
		/// Replaces the whole connection string. Null and empty input are treated alike, and both
		/// produce the default built by BuildDefaultConnectionString.
		/// </summary>
		public void SetConnectionString(string connectionString)
		{
			bool hasValue =!string.IsNullOrEmpty(connectionString);
			if (!hasValue)
			{
				// The default text is built before the assignment, so it reflects the Offline
				// value at this moment: false after construction, but Offline=True if Offline had
				// been set to true beforehand.
				this.ConnectionString = BuildDefaultConnectionString();
			}
			else
			{
				// Non-empty text is passed unchanged; text the base parser cannot read is rejected
				// there with an exception.
				this.ConnectionString = connectionString;
			}
		}
		/// <summary>
		/// string.Format renders the bool as True or False, giving for example Offline=False.
		/// </summary>
		public string BuildDefaultConnectionString(){
			return string.Format("Offline={0}", Offline);
		}
		
		/// <summary>
		/// AuthToken, Password and User are grouped under Authentication and carry the Credential
		/// attribute; the firewall and proxy credentials do not.
		/// </summary>
		[Credential]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DisplayName("Auth Token")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The Authentication Token of the account connecting to Evdeza CRM.")]
		public string AuthToken {
			get {
				return authToken;
			}
			set {
				authToken = value;
				// The keyword "Auth Token" must match the entry in Keys and the comparison in
				// Remove, or removing this setting will not find it.
				SetBaseValue("Auth Token", value);
			}
		}
		
		/// <summary>
		/// The DefaultValue(false) here matches the value Clear and Remove assign to autoCache.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("The AutoCache property controls automatic caching of data.")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DisplayName("Auto Cache")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public bool AutoCache {
			get {
				return autoCache;
			}
			set {
				autoCache = value;
				SetBaseValue("Auto Cache", value);
			}
		}
		
		/// <summary>
		/// Free text, not parsed here; an empty string is the default and is still written to the
		/// base dictionary when assigned.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The connection string for the cache database.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Cache Connection")]
		[System.ComponentModel.Category("Caching")]
		public string CacheConnection {
			get {
				return cacheConnection;
			}
			set {
				cacheConnection = value;
				// A null assignment leaves the field null but stores empty text in the base
				// dictionary, because Convert.ToString turns null into an empty string.
				SetBaseValue("Cache Connection", value);
			}
		}
		
		/// <summary>
		/// The Caching category groups this with AutoCache, CacheConnection, CacheMetadata, Offline
		/// and QueryCache in a property grid.
		/// </summary>
		[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Cache Location")]
		public string CacheLocation {
			get {
				return cacheLocation;
			}
			set {
				cacheLocation = value;
				SetBaseValue("Cache Location", value);
			}
		}
		
		[System.ComponentModel.DisplayName("Cache Metadata")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public bool CacheMetadata {
			get {
				return cacheMetadata;
			}
			set {
				cacheMetadata = value;
				SetBaseValue("Cache Metadata", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText(true) makes a property grid show this value masked; the same
		/// attribute is on Password and ProxyPassword.
		/// </summary>
		[System.ComponentModel.DisplayName("Firewall Password")]
		[System.ComponentModel.Description("A password, if authentication is required to connect through a firewall.")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		public string FirewallPassword {
			get {
				return firewallPassword;
			}
			set {
				firewallPassword = value;
				SetBaseValue("Firewall Password", value);
			}
		}
		
		/// <summary>
		/// Held as text, so a port such as 1080 is stored as the string "1080" and no range check
		/// happens in this class.
		/// </summary>
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Firewall Port")]
		[System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string FirewallPort {
			get {
				return firewallPort;
			}
			set {
				firewallPort = value;
				SetBaseValue("Firewall Port", value);
			}
		}
		
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Server")]
		[System.ComponentModel.DefaultValue("")]
		public string FirewallServer {
			get {
				return firewallServer;
			}
			set {
				firewallServer = value;
				SetBaseValue("Firewall Server", value);
			}
		}
		
		/// <summary>
		/// ValueListConverter is paired with the AllowedValues list for editing. The setter itself
		/// accepts any string, including values outside NONE, TUNNEL, SOCKS4 and SOCKS5.
		/// </summary>
		[AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The type of firewall to connect through.")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.DefaultValue("NONE")]
		[System.ComponentModel.DisplayName("Firewall Type")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ValueListConverter))]
		public string FirewallType {
			get {
				return firewallType;
			}
			set {
				firewallType = value;
				SetBaseValue("Firewall Type", value);
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Firewall User")]
		[System.ComponentModel.Description("The user name to authenticate with the firewall.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]
		public string FirewallUser {
			get {
				return firewallUser;
			}
			set {
				firewallUser = value;
				SetBaseValue("Firewall User", value);
			}
		}
		
		[System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Include Dual Table")]
		public bool IncludeDualTable {
			get {
				return includeDualTable;
			}
			set {
				includeDualTable = value;
				SetBaseValue("Include Dual Table", value);
			}
		}
		
		/// <summary>
		/// DefaultValue holds the string "255", so a property grid treats only that exact text as
		/// the default; "0255" counts as changed even though it reads as the same number.
		/// </summary>
		[System.ComponentModel.DisplayName("Limit Key Size")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue("255")]
		[System.ComponentModel.Description("The maximum length of a primary key column.")]
		public string LimitKeySize {
			get {
				return limitKeySize;
			}
			set {
				limitKeySize = value;
				SetBaseValue("Limit Key Size", value);
			}
		}
		
		/// <summary>
		/// FolderPathEditor supplies the design-time editor; at runtime the value is plain text
		/// stored under Location.
		/// </summary>
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.DisplayName("Location")]
		[System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Editor(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string Location {
			get {
				return location;
			}
			set {
				location = value;
				SetBaseValue("Location", value);
			}
		}
		
		/// <summary>
		/// Uses FilePathEditor, where Location uses the folder editor.
		/// </summary>
		[System.ComponentModel.Description("A path to the log file.")]
		[System.ComponentModel.DisplayName("Logfile")]
		[System.ComponentModel.Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.DefaultValue("")]
		public string Logfile {
			get {
				return logfile;
			}
			set {
				logfile = value;
				SetBaseValue("Logfile", value);
			}
		}
		
		[System.ComponentModel.DisplayName("Map To Int")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		public bool MapToInt {
			get {
				return mapToInt;
			}
			set {
				mapToInt = value;
				SetBaseValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// Although the value reads as a number, the default "-1" is kept as a string in the
		/// attribute, in Clear and in Remove.
		/// </summary>
		[System.ComponentModel.DefaultValue("-1")]
		[System.ComponentModel.DisplayName("Map To Long Varchar")]
		[System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		public string MapToLongVarchar {
			get {
				return mapToLongVarchar;
			}
			set {
				mapToLongVarchar = value;
				SetBaseValue("Map To Long Varchar", value);
			}
		}
		
		/// <summary>
		/// DefaultValue(true) matches Clear and Remove, which both set mapToWVarchar to true, so
		/// removing this keyword turns the mapping back on rather than off.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.DisplayName("Map To WVarchar")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public bool MapToWVarchar {
			get {
				return mapToWVarchar;
			}
			set {
				mapToWVarchar = value;
				SetBaseValue("Map To WVarchar", value);
			}
		}
		
		/// <summary>
		/// Default text "16000"; like the other size settings it is stored as given, without
		/// conversion.
		/// </summary>
		[System.ComponentModel.DisplayName("Maximum Column Size")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue("16000")]
		[System.ComponentModel.Description("The maximum column size.")]
		public string MaximumColumnSize {
			get {
				return maximumColumnSize;
			}
			set {
				maximumColumnSize = value;
				SetBaseValue("Maximum Column Size", value);
			}
		}
		
		/// <summary>
		/// Text such as 10MB is stored verbatim; this class does not parse the unit or the number.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Max Log File Size")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[System.ComponentModel.DefaultValue("")]
		public string MaxLogFileSize {
			get {
				return maxLogFileSize;
			}
			set {
				maxLogFileSize = value;
				// The keyword "Max Log File Size" is distinct from the "maxlogsize" entry in
				// CreateUndocumentedPropertyList.
				SetBaseValue("Max Log File Size", value);
			}
		}
		
		/// <summary>
		/// Besides being stored under its own keyword, this value is read by
		/// BuildDefaultConnectionString.
		/// </summary>
		[System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
		[System.ComponentModel.DisplayName("Offline")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		public bool Offline {
			get {
				return offline;
			}
			set {
				offline = value;
				SetBaseValue("Offline", value);
			}
		}
		
		/// <summary>
		/// Kept as a single string; this class does not split its contents.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Other")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other {
			get {
				return other;
			}
			set {
				other = value;
				SetBaseValue("Other", value);
			}
		}
		
		[System.ComponentModel.DisplayName("Page Size")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The number of results to return per page of data retrieved from the Evdeza CRM server.")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue("200")]
		public string PageSize {
			get {
				return pageSize;
			}
			set {
				pageSize = value;
				// Setting 500 stores the text "500" under "Page Size"; the default "200" is
				// restored by Clear and Remove.
				SetBaseValue("Page Size", value);
			}
		}
		
		/// <summary>
		/// This is the one property that carries both Credential and PasswordPropertyText.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The password used to authenticate to Evdeza CRM.")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DisplayName("Password")]
		[Credential]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string Password {
			get {
				return password;
			}
			set {
				password = value;
				SetBaseValue("Password", value);
			}
		}
		
		/// <summary>
		/// AllowedValues lists six schemes for ValueListConverter, while the default kept by the
		/// attribute, Clear and Remove is the empty string.
		/// </summary>
		[AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC).")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ValueListConverter))]
		[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
		public string ProxyAuthScheme {
			get {
				return proxyAuthScheme;
			}
			set {
				proxyAuthScheme = value;
				SetBaseValue("Proxy Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Removing this keyword restores true, so Remove turns auto-detection back on.
		/// </summary>
		[System.ComponentModel.DisplayName("Proxy Auto Detect")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool ProxyAutoDetect {
			get {
				return proxyAutoDetect;
			}
			set {
				proxyAutoDetect = value;
				SetBaseValue("Proxy Auto Detect", value);
			}
		}
		
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.Description("A password, if authenticating with a proxy server.")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DisplayName("Proxy Password")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string ProxyPassword {
			get {
				return proxyPassword;
			}
			set {
				proxyPassword = value;
				SetBaseValue("Proxy Password", value);
			}
		}
		
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Port")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort {
			get {
				return proxyPort;
			}
			set {
				proxyPort = value;
				SetBaseValue("Proxy Port", value);
			}
		}
		
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Proxy Server")]
		public string ProxyServer {
			get {
				return proxyServer;
			}
			set {
				proxyServer = value;
				SetBaseValue("Proxy Server", value);
			}
		}
		
		/// <summary>
		/// FirewallType, ProxyAuthScheme and this property are the three that use
		/// ValueListConverter with an AllowedValues list.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DisplayName("Proxy SSL Type")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		[System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ValueListConverter))]
		public string ProxySslType {
			get {
				return proxySslType;
			}
			set {
				proxySslType = value;
				SetBaseValue("Proxy SSL Type", value);
			}
		}
		
		[System.ComponentModel.Description("A user name, if authentication is to be used for the proxy.")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DisplayName("Proxy User")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		public string ProxyUser {
			get {
				return proxyUser;
			}
			set {
				proxyUser = value;
				SetBaseValue("Proxy User", value);
			}
		}
		
		/// <summary>
		/// The value is a string defaulting to empty, not a bool.
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pseudo Columns")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns {
			get {
				return pseudoColumns;
			}
			set {
				pseudoColumns = value;
				SetBaseValue("Pseudo Columns", value);
			}
		}
		
		/// <summary>
		/// A number of seconds held as text, with an empty default.
		/// </summary>
		[System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DisplayName("Query Cache")]
		[System.ComponentModel.DefaultValue("")]
		public string QueryCache {
			get {
				return queryCache;
			}
			set {
				queryCache = value;
				SetBaseValue("Query Cache", value);
			}
		}
		
		/// <summary>
		/// The property and keyword are spelled Readonly and the field readOnly; Keys and Remove
		/// use "Readonly".
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("You can use this property to enforce read-only access to Evdeza CRM from the provider.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.DisplayName("Readonly")]
		public bool Readonly {
			get {
				return readOnly;
			}
			set {
				readOnly = value;
				SetBaseValue("Readonly", value);
			}
		}
		
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The runtime key used for licensing.")]
		[System.ComponentModel.DisplayName("RTK")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string Rtk {
			get {
				string value = rtk;
				return value;
			}
			set {
				rtk = value;
				SetBaseValue("RTK", value);
			}
		}
		
		/// <summary>
		/// MultilineStringEditor lets a property grid edit text spanning several lines; the whole
		/// text is stored as one keyword value.
		/// </summary>
		[System.ComponentModel.Description("The certificate to be accepted from the server when connecting using SSL.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("SSL Cert")]
		public string SslCert {
			get {
				return sslCert;
			}
			set {
				sslCert = value;
				SetBaseValue("SSL Cert", value);
			}
		}
		
		/// <summary>
		/// The comma-separated list stays one string; this class does not split it.
		/// </summary>
		[System.ComponentModel.DisplayName("Tables")]
		[System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string Tables {
			get {
				return tables;
			}
			set {
				tables = value;
				SetBaseValue("Tables", value);
			}
		}
		
		[System.ComponentModel.DisplayName("Timeout")]
		[System.ComponentModel.DefaultValue("60")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout {
			get {
				return timeout;
			}
			set {
				timeout = value;
				SetBaseValue("Timeout", value);
			}
		}
		
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[System.ComponentModel.DisplayName("Upper Case Identifiers")]
		public bool UpperCaseIdentifiers {
			get {
				return upperCaseIdentifiers;
			}
			set {
				upperCaseIdentifiers = value;
				SetBaseValue("Upper Case Identifiers", value);
			}
		}
		
		/// <summary>
		/// DefaultProperty("User") on the class makes this the property a designer selects first.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[Credential]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("User")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The user who is authenticating to Evdeza CRM.")]
		public string User {
			get {
				return user;
			}
			set {
				user = value;
				SetBaseValue("User", value);
			}
		}
		
		/// <summary>
		/// The default "1" appears in the attribute, Clear and Remove.
		/// </summary>
		[System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
		[System.ComponentModel.DefaultValue("1")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.DisplayName("Verbosity")]
		public string Verbosity {
			get {
				return verbosity;
			}
			set {
				verbosity = value;
				SetBaseValue("Verbosity", value);
			}
		}
		
		/// <summary>
		/// Reads and writes go through TryGetValue and TrySetValue. A keyword either call rejects
		/// raises ArgumentException naming the keyword instead of returning null.
		/// </summary>
		public override object this[string keyword]
		{
			get {
				object found = null;
				object result;
				bool missing =!TryGetValue(keyword, out found);
				if (!missing)
				{
					result = found;
				}
				else
				{
					// KeywordNotSupported only builds the exception; throwing it here makes the
					// indexer the throw site in the stack trace.
					throw KeywordNotSupported(keyword);
				}
				return result;
			}
			set {
				// TrySetValue decides what a keyword means; a false result becomes the same
				// ArgumentException as on the read path.
				bool accepted = TrySetValue(keyword, value);
				if (!accepted)
				{
					throw KeywordNotSupported(keyword);
				}
			}
		}
		/// <summary>
		/// Empties the base dictionary, then gives every field the value its DefaultValue attribute
		/// declares. The defaults are not written back to the base dictionary, so after Clear the
		/// ConnectionString is empty while the getters return defaults.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			authToken = "";
			autoCache = false;
			cacheConnection = "";
			cacheLocation = "";
			cacheMetadata = false;
			firewallPassword = "";
			firewallPort = "";
			firewallServer = "";
			firewallType = "NONE";
			firewallUser = "";
			includeDualTable = false;
			limitKeySize = "255";
			location = "";
			logfile = "";
			mapToInt = false;
			mapToLongVarchar = "-1";
			mapToWVarchar = true;
			maximumColumnSize = "16000";
			maxLogFileSize = "";
			offline = false;
			other = "";
			pageSize = "200";
			password = "";
			proxyAuthScheme = "";
			proxyAutoDetect = true;
			proxyPassword = "";
			proxyPort = "";
			proxyServer = "";
			proxySslType = "";
			proxyUser = "";
			pseudoColumns = "";
			queryCache = "";
			readOnly = false;
			rtk = "";
			sslCert = "";
			tables = "";
			timeout = "60";
			upperCaseIdentifiers = false;
			user = "";
			verbosity = "1";
			// The next GetCustomProperties call then starts from an empty dictionary; keys and
			// undocumentedProperties are left as they are.
			customProperties = null;
		}
		/// <summary>
		/// Returns the forty fixed keywords in property order, built once into a read-only
		/// collection; custom properties are not part of this list.
		/// </summary>
		public override System.Collections.ICollection Keys {
			get {
				System.Collections.Generic.List<string> names;
				System.Collections.ICollection result;
				bool cached =!(keys == null);
				if (!cached)
				{
					// A keyword string appears here, in its property setter and in Remove, and the
					// three must change together.
					names = new System.Collections.Generic.List<string>();
					names.Add("Auth Token");
					names.Add("Auto Cache");
					names.Add("Cache Connection");
					names.Add("Cache Location");
					names.Add("Cache Metadata");
					names.Add("Firewall Password");
					names.Add("Firewall Port");
					names.Add("Firewall Server");
					names.Add("Firewall Type");
					names.Add("Firewall User");
					names.Add("Include Dual Table");
					names.Add("Limit Key Size");
					names.Add("Location");
					names.Add("Logfile");
					names.Add("Map To Int");
					names.Add("Map To Long Varchar");
					names.Add("Map To WVarchar");
					names.Add("Maximum Column Size");
					names.Add("Max Log File Size");
					names.Add("Offline");
					names.Add("Other");
					names.Add("Page Size");
					names.Add("Password");
					names.Add("Proxy Auth Scheme");
					names.Add("Proxy Auto Detect");
					names.Add("Proxy Password");
					names.Add("Proxy Port");
					names.Add("Proxy Server");
					names.Add("Proxy SSL Type");
					names.Add("Proxy User");
					names.Add("Pseudo Columns");
					names.Add("Query Cache");
					names.Add("Readonly");
					names.Add("RTK");
					names.Add("SSL Cert");
					names.Add("Tables");
					names.Add("Timeout");
					names.Add("Upper Case Identifiers");
					names.Add("User");
					names.Add("Verbosity");
					// ToArray copies the names, and ReadOnlyCollection stops callers from adding
					// or removing entries.
					keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(names.ToArray());
				}
				result = keys;
				return result;
			}
		}
		/// <summary>
		/// Tests each of the forty keywords in turn with keyComparer. On a match it removes the key
		/// from the base dictionary and resets the field to its Clear default. Returns false for an
		/// unknown keyword and for a known keyword that is not currently present.
		/// </summary>
		public override bool Remove(string keyword)
		{
			bool removed;
			// The || short-circuits, so base.Remove runs only when the keyword matches. If the
			// keyword matches but base.Remove returns false, skip stays true and the search
			// continues; no later name can match, so the call ends with false and the field keeps
			// its value.
			bool skip =keyComparer.Compare(keyword, "Auth Token") != 0 || !base.Remove(keyword);
			if (!skip)
			{
				authToken = "";
				removed = true;
			}
			else
			{
				skip =keyComparer.Compare(keyword, "Auto Cache") != 0 || !base.Remove(keyword);
				if (!skip)
				{
					autoCache = false;
					removed = true;
				}
				else
				{
					skip =keyComparer.Compare(keyword, "Cache Connection") != 0 || !base.Remove(keyword);
					if (!skip)
					{
						cacheConnection = "";
						removed = true;
					}
					else
					{
						skip =keyComparer.Compare(keyword, "Cache Location") != 0 || !base.Remove(keyword);
						if (!skip)
						{
							cacheLocation = "";
							removed = true;
						}
						else
						{
							skip =keyComparer.Compare(keyword, "Cache Metadata") != 0 || !base.Remove(keyword);
							if (!skip)
							{
								cacheMetadata = false;
								removed = true;
							}
							else
							{
								skip =keyComparer.Compare(keyword, "Firewall Password") != 0 || !base.Remove(keyword);
								if (!skip)
								{
									firewallPassword = "";
									removed = true;
								}
								else
								{
									skip =keyComparer.Compare(keyword, "Firewall Port") != 0 || !base.Remove(keyword);
									if (!skip)
									{
										firewallPort = "";
										removed = true;
									}
									else
									{
										skip =keyComparer.Compare(keyword, "Firewall Server") != 0 || !base.Remove(keyword);
										if (!skip)
										{
											firewallServer = "";
											removed = true;
										}
										else
										{
											skip =keyComparer.Compare(keyword, "Firewall Type") != 0 || !base.Remove(keyword);
											if (!skip)
											{
												// Firewall Type goes back to NONE, not to empty
												// text, matching Clear.
												firewallType = "NONE";
												removed = true;
											}
											else
											{
												skip =keyComparer.Compare(keyword, "Firewall User") != 0 || !base.Remove(keyword);
												if (!skip)
												{
													firewallUser = "";
													removed = true;
												}
												else
												{
													skip =keyComparer.Compare(keyword, "Include Dual Table") != 0 || !base.Remove(keyword);
													if (!skip)
													{
														includeDualTable = false;
														removed = true;
													}
													else
													{
														skip =keyComparer.Compare(keyword, "Limit Key Size") != 0 || !base.Remove(keyword);
														if (!skip)
														{
															// For example, Remove("LIMIT KEY SIZE") matches
															// despite the case, removes the key and puts
															// limitKeySize back to "255".
															limitKeySize = "255";
															removed = true;
														}
														else
														{
															skip =keyComparer.Compare(keyword, "Location") != 0 || !base.Remove(keyword);
															if (!skip)
															{
																location = "";
																removed = true;
															}
															else
															{
																skip =keyComparer.Compare(keyword, "Logfile") != 0 || !base.Remove(keyword);
																if (!skip)
																{
																	logfile = "";
																	removed = true;
																}
																else
																{
																	skip =keyComparer.Compare(keyword, "Map To Int") != 0 || !base.Remove(keyword);
																	if (!skip)
																	{
																		mapToInt = false;
																		removed = true;
																	}
																	else
																	{
																		skip =keyComparer.Compare(keyword, "Map To Long Varchar") != 0 || !base.Remove(keyword);
																		if (!skip)
																		{
																			mapToLongVarchar = "-1";
																			removed = true;
																		}
																		else
																		{
																			skip =keyComparer.Compare(keyword, "Map To WVarchar") != 0 || !base.Remove(keyword);
																			if (!skip)
																			{
																				// One of the two branches that restore a true
																				// boolean; the other is Proxy Auto Detect.
																				mapToWVarchar = true;
																				removed = true;
																			}
																			else
																			{
																				skip =keyComparer.Compare(keyword, "Maximum Column Size") != 0 || !base.Remove(keyword);
																				if (!skip)
																				{
																					maximumColumnSize = "16000";
																					removed = true;
																				}
																				else
																				{
																					skip =keyComparer.Compare(keyword, "Max Log File Size") != 0 || !base.Remove(keyword);
																					if (!skip)
																					{
																						maxLogFileSize = "";
																						removed = true;
																					}
																					else
																					{
																						skip =keyComparer.Compare(keyword, "Offline") != 0 || !base.Remove(keyword);
																						if (!skip)
																						{
																							offline = false;
																							removed = true;
																						}
																						else
																						{
																							skip =keyComparer.Compare(keyword, "Other") != 0 || !base.Remove(keyword);
																							if (!skip)
																							{
																								other = "";
																								removed = true;
																							}
																							else
																							{
																								skip =keyComparer.Compare(keyword, "Page Size") != 0 || !base.Remove(keyword);
																								if (!skip)
																								{
																									pageSize = "200";
																									removed = true;
																								}
																								else
																								{
																									skip =keyComparer.Compare(keyword, "Password") != 0 || !base.Remove(keyword);
																									if (!skip)
																									{
																										password = "";
																										removed = true;
																									}
																									else
																									{
																										skip =keyComparer.Compare(keyword, "Proxy Auth Scheme") != 0 || !base.Remove(keyword);
																										if (!skip)
																										{
																											proxyAuthScheme = "";
																											removed = true;
																										}
																										else
																										{
																											skip =keyComparer.Compare(keyword, "Proxy Auto Detect") != 0 || !base.Remove(keyword);
																											if (!skip)
																											{
																												proxyAutoDetect = true;
																												removed = true;
																											}
																											else
																											{
																												skip =keyComparer.Compare(keyword, "Proxy Password") != 0 || !base.Remove(keyword);
																												if (!skip)
																												{
																													proxyPassword = "";
																													removed = true;
																												}
																												else
																												{
																													skip =keyComparer.Compare(keyword, "Proxy Port") != 0 || !base.Remove(keyword);
																													if (!skip)
																													{
																														proxyPort = "";
																														removed = true;
																													}
																													else
																													{
																														skip =keyComparer.Compare(keyword, "Proxy Server") != 0 || !base.Remove(keyword);
																														if (!skip)
																														{
																															proxyServer = "";
																															removed = true;
																														}
																														else
																														{
																															skip =keyComparer.Compare(keyword, "Proxy SSL Type") != 0 || !base.Remove(keyword);
																															if (!skip)
																															{
																																proxySslType = "";
																																removed = true;
																															}
																															else
																															{
																																skip =keyComparer.Compare(keyword, "Proxy User") != 0 || !base.Remove(keyword);
																																if (!skip)
																																{
																																	proxyUser = "";
																																	removed = true;
																																}
																																else
																																{
																																	skip =keyComparer.Compare(keyword, "Pseudo Columns") != 0 || !base.Remove(keyword);
																																	if (!skip)
																																	{
																																		pseudoColumns = "";
																																		removed = true;
																																	}
																																	else
																																	{
																																		skip =keyComparer.Compare(keyword, "Query Cache") != 0 || !base.Remove(keyword);
																																		if (!skip)
																																		{
																																			queryCache = "";
																																			removed = true;
																																		}
																																		else
																																		{
																																			skip =keyComparer.Compare(keyword, "Readonly") != 0 || !base.Remove(keyword);
																																			if (!skip)
																																			{
																																				readOnly = false;
																																				removed = true;
																																			}
																																			else
																																			{
																																				skip =keyComparer.Compare(keyword, "RTK") != 0 || !base.Remove(keyword);
																																				if (!skip)
																																				{
																																					rtk = "";
																																					removed = true;
																																				}
																																				else
																																				{
																																					skip =keyComparer.Compare(keyword, "SSL Cert") != 0 || !base.Remove(keyword);
																																					if (!skip)
																																					{
																																						sslCert = "";
																																						removed = true;
																																					}
																																					else
																																					{
																																						skip =keyComparer.Compare(keyword, "Tables") != 0 || !base.Remove(keyword);
																																						if (!skip)
																																						{
																																							tables = "";
																																							removed = true;
																																						}
																																						else
																																						{
																																							skip =keyComparer.Compare(keyword, "Timeout") != 0 || !base.Remove(keyword);
																																							if (!skip)
																																							{
																																								timeout = "60";
																																								removed = true;
																																							}
																																							else
																																							{
																																								skip =keyComparer.Compare(keyword, "Upper Case Identifiers") != 0 || !base.Remove(keyword);
																																								if (!skip)
																																								{
																																									upperCaseIdentifiers = false;
																																									removed = true;
																																								}
																																								else
																																								{
																																									skip =keyComparer.Compare(keyword, "User") != 0 || !base.Remove(keyword);
																																									if (!skip)
																																									{
																																										user = "";
																																										removed = true;
																																									}
																																									else
																																									{
																																										skip =keyComparer.Compare(keyword, "Verbosity") != 0 || !base.Remove(keyword);
																																										if (!skip)
																																										{
																																											verbosity = "1";
																																											removed = true;
																																										}
																																										else
																																										{
																																											// Reached for any keyword outside the forty names.
																																											// Such a keyword is never passed to base.Remove, so
																																											// any entry for it in the base dictionary stays.
																																											removed = false;
																																										}
																																									}
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return removed;
		}
		/// <summary>
		/// Builds the exception without throwing it, so each caller throws it itself. The format
		/// has one placeholder, passed with the keyword to MessageFormatter.n.
		/// </summary>
		private System.Exception KeywordNotSupported(string keyword)
		{
			string format = "Keyword not supported: '{0}'";
			System.Exception exception;
			object[] args = new object[]{keyword};
			exception = new System.ArgumentException(App.Items.MessageFormatter.n(format, args));
			return exception;
		}
		/// <summary>
		/// Writes straight to the base class indexer, bypassing this class's override and so
		/// TrySetValue. Convert.ToString yields True or False for bools and empty text for null, so
		/// a null string still leaves the key present.
		/// </summary>
		private void SetBaseValue(string keyword, object value)
		{
			base[keyword] = System.Convert.ToString(value);
		}
		/// <summary>
		/// Creates the dictionary on first use and returns that same instance afterwards, so
		/// callers change the builder's state directly. It uses the default case-sensitive string
		/// comparer, unlike keyComparer.
		/// </summary>
		internal System.Collections.Generic.Dictionary<string, string> GetCustomProperties()
		{
			System.Collections.Generic.Dictionary<string, string> result;
			bool exists =!(customProperties == null);
			if (!exists)
			{
				customProperties = new System.Collections.Generic.Dictionary<string, string>();
			}
			result = customProperties;
			return result;
		}
		/// <summary>
		/// Builds the list once, with the built-in names first and then any names from the
		/// UndocumentedProperties provider setting.
		/// </summary>
		private System.Collections.Generic.List<string> GetUndocumentedProperties()
		{
			string setting, name, normalized;
			System.Collections.Generic.List<string> result;
			bool loaded =!(undocumentedProperties == null);
			if (!loaded)
			{
				undocumentedProperties = CreateUndocumentedPropertyList();
				// A null or empty setting leaves only the built-in names in the list.
				setting = App.Items.ProviderSettings.p.U("UndocumentedProperties");
				bool empty = string.IsNullOrEmpty(setting);
				if (!empty)
				{
					// AttributeHelper.A returns the names split on ","; duplicates are not
					// filtered, so a name that is already built in can appear twice.
					string[] names = App.Items.AttributeHelper.A(setting, true, ",");
					for (int index = 0; index < names.Length; index++)
					{
						name = names[index];
						// ToLower uses the current culture, and the \s+ pattern deletes every run
						// of whitespace, including inner spaces, so "Max Rows" becomes "maxrows"
						// like the built-in entries.
						normalized = System.Text.RegularExpressions.Regex.Replace(name.ToLower(), "\\s+", string.Empty);
						undocumentedProperties.Add(normalized);
					}
				}
			}
			result = undocumentedProperties;
			return result;
		}
		/// <summary>
		/// Returns a new list on each call, so the caller can append to it without affecting other
		/// instances. All twenty-two entries are already lowercase with no spaces.
		/// </summary>
		private static System.Collections.Generic.List<string> CreateUndocumentedPropertyList()
		{
			System.Collections.Generic.List<string> list;
			list = new System.Collections.Generic.List<string>(new string[]{"allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout"});
			return list;
		}
	}
}
