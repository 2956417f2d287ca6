/*
 * Holds the settings of a SugarCRM provider connection string as typed properties on top of
 * DbConnectionStringBuilder, so that a property grid can edit, group, mask and reset each one.
 * Each property setter writes its private field and then passes the same value to StoreValue,
 * which stores it as a string in the base keyword dictionary under the property's display name.
 * Clear and Remove put the fields back to the literals in the DefaultValue attributes, and the
 * constructor calls Clear before it loads a connection string. Keys, Remove, the setters and Clear
 * must all use the same 42 display names and the same defaults. Custom options and undocumented
 * property names are held in collections that are built on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Drawing.Design;

using System.Text.RegularExpressions;
using System.Data.Common;

namespace App.Records {
	#region ProviderConnection
	[DefaultProperty("User")]
	[TypeConverter(typeof(BuilderTypeConverter))]
	partial class SugarCrmConnectionStringBuilder : DbConnectionStringBuilder {
		#region Constructors
		/// <summary>
		/// The parameterless constructor passes an empty string, and SetConnectionString replaces
		/// it with the result of U.
		/// </summary>
		public SugarCrmConnectionStringBuilder() : this("") { }
		/// <summary>
		/// Clear runs before the connection string is loaded, so every field starts at its
		/// DefaultValue. Without it, bool fields would start false and string fields null, which is
		/// wrong for mapToWVarchar and proxyAutoDetect, whose defaults are true, and for the
		/// numeric-looking strings such as timeout ("60").
		/// </summary>
		public SugarCrmConnectionStringBuilder(string connectionString) {
			Clear();
			SetConnectionString(connectionString);
		}

		/// <summary>
		/// Null and empty input are handled the same way: both assign the value returned by U. Any
		/// other string is assigned as given. For example, SetConnectionString(null) and
		/// SetConnectionString("") produce the same builder state.
		/// </summary>
		public void SetConnectionString(string connectionString) { bool flag = !string.IsNullOrEmpty(connectionString);
 if (!flag) { this.ConnectionString = U();
} else { this.ConnectionString = connectionString; } }
		#endregion
		#region Properties
		#region AuthSettingsLocation Property
		/// <summary>
		/// Mirrors the "Auth Settings Location" entry in the base dictionary. Clear and Remove
		/// reset it to the empty string, which matches its DefaultValue, so the grid does not show
		/// it as changed.
		/// </summary>
		private string authSettingsLocation;
		
		/// <summary>
		/// Every property uses this pattern. DisplayName doubles as the keyword passed to
		/// StoreValue, Category groups it in the grid, and RefreshProperties.All makes the grid
		/// re-read all properties after any change.
		/// </summary>
		[DefaultValue("")]
		[DisplayName("Auth Settings Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The location of the settings file where the authentication token is saved.")]
		[Category("Authentication")]
		public string AuthSettingsLocation {
			get { return authSettingsLocation; }
			set {
				// The setter always writes the base entry, even when the value equals the default.
				// After AuthSettingsLocation = "" the keyword is present in the base dictionary,
				// although Clear left it absent.
				authSettingsLocation = value; StoreValue("Auth Settings Location", value); }}
		#endregion
		
		#region AutoCache Property
		/// <summary>
		/// Bool settings pass through Convert.ToString in StoreValue, so the base entry holds
		/// "True" or "False" rather than a lowercase form.
		/// </summary>
		private bool autoCache;
		
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
			get { return autoCache; }
			set {
				autoCache = value; StoreValue("Auto Cache", value); }}
		#endregion
		
		#region CacheConnection Property
		/// <summary>
		/// Holds a second connection string as plain text. Setting it stores the whole string as
		/// one value under "Cache Connection".
		/// </summary>
		private string cacheConnection;
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database.")]
		public string CacheConnection {
			get { return cacheConnection; }
			set {
				cacheConnection = value; StoreValue("Cache Connection", value); }}
		#endregion
		
		#region CacheLocation Property
		/// <summary>
		/// Its description calls it the file path used when caching to a file. It defaults to
		/// empty, and Clear and Remove restore that.
		/// </summary>
		private string cacheLocation;
		
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
			get { return cacheLocation; }
			set {
				cacheLocation = value; StoreValue("Cache Location", value); }}
		#endregion
		
		#region CacheMetadata Property
		/// <summary>
		/// Its description says that with no CacheConnection or CacheLocation set, the metadata
		/// cache stays in memory. That behaviour is not carried out in this code.
		/// </summary>
		private bool cacheMetadata;
		
		[DisplayName("Cache Metadata")]
		[DefaultValue(false)]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		public bool CacheMetadata {
			get { return cacheMetadata; }
			set {
				cacheMetadata = value; StoreValue("Cache Metadata", value); }}
		#endregion
		
		#region FirewallPassword Property
		/// <summary>
		/// The PasswordPropertyText attribute on this property only changes how the grid displays
		/// it. StoreValue still writes the value as given into the base dictionary.
		/// </summary>
		private string firewallPassword;
		
		[Description("A password, if authentication is required to connect through a firewall.")]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPassword {
			get { return firewallPassword; }
			set {
				firewallPassword = value; StoreValue("Firewall Password", value); }}
		#endregion
		
		#region FirewallPort Property
		/// <summary>
		/// The port is kept as a string, so nothing here checks that it is numeric. An empty string
		/// means not set and matches DefaultValue "".
		/// </summary>
		private string firewallPort;
		
		[DisplayName("Firewall Port")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[DefaultValue("")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPort {
			get { return firewallPort; }
			set {
				firewallPort = value; StoreValue("Firewall Port", value); }}
		#endregion
		
		#region FirewallServer Property
		private string firewallServer;
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		public string FirewallServer {
			get { return firewallServer; }
			set {
				firewallServer = value; StoreValue("Firewall Server", value); }}
		#endregion
		
		#region FirewallType Property
		/// <summary>
		/// Unlike most string settings, its default is "NONE" rather than empty. Clear, Remove and
		/// the DefaultValue attribute must use that same literal.
		/// </summary>
		private string firewallType;
		
		[DisplayName("Firewall Type")]
		[DefaultValue("NONE")]
		[TypeConverter(typeof(ValueListConverter))]
		[Description("The type of firewall to connect through.")]
		[Category("Firewall")]
		[ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType {
			get { return this.firewallType; }
			set {
				this.firewallType = value; StoreValue("Firewall Type", value); }}
		#endregion
		
		#region FirewallUser Property
		private string firewallUser;
		
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The user name to authenticate with the firewall.")]
		[Category("Firewall")]
		public string FirewallUser {
			get { return this.firewallUser; }
			set {
				this.firewallUser = value; StoreValue("Firewall User", value); }}
		#endregion
		
		#region IncludeDualTable Property
		/// <summary>
		/// Defaults to false. It is one of several settings with an empty Category, so the grid
		/// does not place it in a named group.
		/// </summary>
		private bool includeDualTable;
		
		[DefaultValue(false)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[Category("")]
		[DisplayName("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable {
			get { return includeDualTable; }
			set {
				includeDualTable = value; StoreValue("Include Dual Table", value); }}
		#endregion
		
		#region KeySize Property
		/// <summary>
		/// Kept as a string with default "255". Clear and Remove both restore "255", so reading
		/// LimitKeySize after either returns that text, not an empty string.
		/// </summary>
		private string limitKeySize;
		
		[Description("The maximum length of a primary key column.")]
		[Category("")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("255")]
		public string LimitKeySize {
			get { return limitKeySize; }
			set {
				limitKeySize = value; StoreValue("Limit Key Size", value); }}
		#endregion
		
		#region Location Property
		private string location;
		
		[DisplayName("Location")]
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DefaultValue("")]
		[Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
		public string Location {
			get { return location; }
			set {
				location = value; StoreValue("Location", value); }}
		#endregion
		
		#region Logfile Property
		private string logfile;
		
		/// <summary>
		/// FilePathEditor is attached as the UITypeEditor, so the grid offers it for this log file
		/// path.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		[Description("A path to the log file.")]
		[Category("Logging")]
		[DisplayName("Logfile")]
		public string Logfile {
			get { return logfile; }
			set {
				logfile = value; StoreValue("Logfile", value); }}
		#endregion
		
		#region MapToInt Property
		/// <summary>
		/// A bool whose description ties it to SQL_INTEGER versus SQL_BIGINT. Here it is only
		/// stored, as "True" or "False".
		/// </summary>
		private bool mapToInt;
		
		[Category("")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[DisplayName("Map To Int")]
		public bool MapToInt {
			get { return mapToInt; }
			set {
				mapToInt = value; StoreValue("Map To Int", value); }}
		#endregion
		
		#region MapToLongVarchar Property
		/// <summary>
		/// Default "-1", stored as a string. Clear and Remove restore that literal, so "-1" rather
		/// than empty is the unchanged state.
		/// </summary>
		private string mapToLongVarchar;
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DisplayName("Map To Long Varchar")]
		[Category("")]
		public string MapToLongVarchar {
			get { return mapToLongVarchar; }
			set {
				mapToLongVarchar = value; StoreValue("Map To Long Varchar", value); }}
		#endregion
		
		#region MapToWVarchar Property
		/// <summary>
		/// Its default is true, one of the two bool settings that Clear and Remove set to true. A
		/// freshly cleared builder therefore reports MapToWVarchar as true.
		/// </summary>
		private bool mapToWVarchar;
		
		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[DisplayName("Map To WVarchar")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar {
			get { return mapToWVarchar; }
			set {
				mapToWVarchar = value; StoreValue("Map To WVarchar", value); }}
		#endregion
		
		#region MaxColumnSize Property
		/// <summary>
		/// Default "16000", kept as text. Any string can be set, and nothing here converts or
		/// range-checks it.
		/// </summary>
		private string maximumColumnSize;
		
		[Description("The maximum column size.")]
		[DisplayName("Maximum Column Size")]
		[DefaultValue("16000")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaximumColumnSize {
			get { return maximumColumnSize; }
			set {
				maximumColumnSize = value; StoreValue("Maximum Column Size", value); }}
		#endregion
		
		#region MaxLogFileSize Property
		/// <summary>
		/// Kept as a string because its description allows a unit suffix such as "10MB", which a
		/// numeric type could not hold.
		/// </summary>
		private string maxLogFileSize;
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DisplayName("Max Log File Size")]
		[DefaultValue("")]
		[Category("Logging")]
		public string MaxLogFileSize {
			get { return maxLogFileSize; }
			set {
				maxLogFileSize = value; StoreValue("Max Log File Size", value); }}
		#endregion
		
		#region OAuthClientId Property
		/// <summary>
		/// OAuth client id and secret are plain strings. Both reset to empty, and only the setters
		/// write them to the base dictionary.
		/// </summary>
		private string oauthClientId;
		
		[Category("OAuth")]
		[DisplayName("OAuth Client Id")]
		[DefaultValue("")]
		[Description("The consumer key obtained from the OAuth token settings.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId {
			get { return oauthClientId; }
			set {
				oauthClientId = value; StoreValue("OAuth Client Id", value); }}
		#endregion
		
		#region OAuthClientSecret Property
		private string oauthClientSecret;
		
		[Description("The consumer secret obtained during application registration.")]
		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthClientSecret {
			get { return oauthClientSecret; }
			set {
				oauthClientSecret = value; StoreValue("OAuth Client Secret", value); }}
		#endregion
		
		#region Offline Property
		/// <summary>
		/// A bool in the Caching group. Like every other setting, it is written to the field and to
		/// the base entry together.
		/// </summary>
		private bool offline;
		
		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Offline")]
		public bool Offline {
			get { return offline; }
			set {
				offline = value; StoreValue("Offline", value); }}
		#endregion
		
		#region Other Property
		/// <summary>
		/// A single free-form string. StoreValue keeps it under "Other" as one value and does not
		/// split it into its own parameters.
		/// </summary>
		private string other;
		
		[DisplayName("Other")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other {
			get { return other; }
			set {
				other = value; StoreValue("Other", value); }}
		#endregion
		
		#region Password Property
		/// <summary>
		/// Carries both PasswordPropertyText, which masks it in the grid, and CredentialField. The
		/// base entry holds the same text as the field.
		/// </summary>
		private string password;
		
		[PasswordPropertyText(true)]
		[CredentialField]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[Description("The password of the Sugar CRM account.")]
		[DisplayName("Password")]
		[DefaultValue("")]
		public string Password {
			get { return this.password; }
			set {
				this.password = value; StoreValue("Password", value); }}
		#endregion
		
		#region ProxyAuthScheme Property
		/// <summary>
		/// The default is empty even though the ValueList offers named schemes. An empty string
		/// means no choice has been made.
		/// </summary>
		private string proxyAuthScheme;
		
		[ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[TypeConverter(typeof(ValueListConverter))]
		[DefaultValue("")]
		[DisplayName("Proxy Auth Scheme")]
		[Category("Proxy")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme {
			get { return proxyAuthScheme; }
			set {
				proxyAuthScheme = value; StoreValue("Proxy Auth Scheme", value); }}
		#endregion
		
		#region ProxyAutoDetect Property
		/// <summary>
		/// Defaults to true, like mapToWVarchar. Clear and Remove must keep setting it to true to
		/// match DefaultValue(true).
		/// </summary>
		private bool proxyAutoDetect;
		
		[DefaultValue(true)]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get { return proxyAutoDetect; }
			set {
				proxyAutoDetect = value; StoreValue("Proxy Auto Detect", value); }}
		#endregion
		
		#region ProxyPassword Property
		private string proxyPassword;
		
		[DefaultValue("")]
		[Description("A password, if authenticating with a proxy server.")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DisplayName("Proxy Password")]
		public string ProxyPassword {
			get { return proxyPassword; }
			set {
				proxyPassword = value; StoreValue("Proxy Password", value); }}
		#endregion
		
		#region ProxyPort Property
		private string proxyPort;
		
		[DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Port")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort {
			get { return proxyPort; }
			set {
				proxyPort = value; StoreValue("Proxy Port", value); }}
		#endregion
		
		#region ProxyServer Property
		private string proxyServer;
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Server")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[Category("Proxy")]
		[DefaultValue("")]
		public string ProxyServer {
			get { return proxyServer; }
			set {
				proxyServer = value; StoreValue("Proxy Server", value); }}
		#endregion
		
		#region ProxySSLType Property
		/// <summary>
		/// Its ValueList offers AUTO, ALWAYS, NEVER and TUNNEL, but the default stays empty, as
		/// with ProxyAuthScheme.
		/// </summary>
		private string proxySslType;
		
		[Category("Proxy")]
		[TypeConverter(typeof(ValueListConverter))]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[DisplayName("Proxy SSL Type")]
		[DefaultValue("")]
		[ValueList("AUTO,ALWAYS,NEVER,TUNNEL")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxySslType {
			get { return proxySslType; }
			set {
				proxySslType = value; StoreValue("Proxy SSL Type", value); }}
		#endregion
		
		#region ProxyUser Property
		private string proxyUser;
		
		[DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[DisplayName("Proxy User")]
		public string ProxyUser {
			get { return proxyUser; }
			set {
				proxyUser = value; StoreValue("Proxy User", value); }}
		#endregion
		
		#region PseudoColumns Property
		private string pseudoColumns;
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[Category("")]
		[DisplayName("Pseudo Columns")]
		public string PseudoColumns {
			get { return pseudoColumns; }
			set {
				pseudoColumns = value; StoreValue("Pseudo Columns", value); }}
		#endregion
		
		#region QueryCache Property
		/// <summary>
		/// Its description gives the value in seconds, but it is kept as a string with an empty
		/// default, so unset and zero are different values.
		/// </summary>
		private string queryCache;
		
		[DisplayName("Query Cache")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DefaultValue("")]
		public string QueryCache {
			get { return queryCache; }
			set {
				queryCache = value; StoreValue("Query Cache", value); }}
		#endregion
		
		#region Readonly Property
		/// <summary>
		/// The field name differs from the property name Readonly. The keyword stored is
		/// "Readonly", which is the name Keys and Remove use.
		/// </summary>
		private bool readonlyAccess;
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("You can use this property to enforce read-only access to SugarCRM from the provider.")]
		[Category("")]
		[DisplayName("Readonly")]
		public bool Readonly {
			get { return readonlyAccess; }
			set {
				readonlyAccess = value; StoreValue("Readonly", value); }}
		#endregion
		
		#region RTK Property
		/// <summary>
		/// Exposed as RuntimeKey but stored under the keyword "RTK". Keys lists only "RTK" and
		/// Remove matches only "RTK", so Remove("RuntimeKey") returns false.
		/// </summary>
		private string runtimeKey;
		
		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The runtime key used for licensing.")]
		[Category("")]
		public string RuntimeKey {
			// Returns the field as it is. After Clear that is "", and if a null was assigned the
			// getter returns null while the base entry holds "".
			get { string value = runtimeKey; return value; }
			set {
				runtimeKey = value; StoreValue("RTK", value); }}
		#endregion
		
		#region SSLCert Property
		private string sslCert;
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[DisplayName("SSL Cert")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string SslCert {
			get { return sslCert; }
			set {
				sslCert = value; StoreValue("SSL Cert", value); }}
		#endregion
		
		#region Tables Property
		/// <summary>
		/// A comma-separated list kept as a single string. Nothing here splits or validates the
		/// names.
		/// </summary>
		private string tables;
		
		[DisplayName("Tables")]
		[DefaultValue("")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		public string Tables {
			get { return tables; }
			set {
				tables = value; StoreValue("Tables", value); }}
		#endregion
		
		#region Timeout Property
		/// <summary>
		/// Default "60", kept as a string. Both Clear and Remove restore "60", so an unchanged
		/// builder reports Timeout as "60".
		/// </summary>
		private string timeout;
		
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("60")]
		[DisplayName("Timeout")]
		public string Timeout {
			get { return timeout; }
			set {
				timeout = value; StoreValue("Timeout", value); }}
		#endregion
		
		#region UpperCaseIdentifiers Property
		private bool upperCaseIdentifiers;
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[DefaultValue(false)]
		public bool UpperCaseIdentifiers {
			get { return upperCaseIdentifiers; }
			set {
				upperCaseIdentifiers = value; StoreValue("Upper Case Identifiers", value); }}
		#endregion
		
		#region URL Property
		/// <summary>
		/// Stored under the keyword "URL". The OrdinalIgnoreCase comparer in Remove also accepts
		/// "url" or "Url".
		/// </summary>
		private string url;
		
		[DisplayName("URL")]
		[RefreshProperties(RefreshProperties.All)]
		[CredentialField]
		[DefaultValue("")]
		[Description("The URL of the SugarCRM account.")]
		[Category("Authentication")]
		public string Url {
			get { return url; }
			set {
				url = value; StoreValue("URL", value); }}
		#endregion
		
		#region User Property
		private string user;
		
		[Description("The user of the Sugar CRM account.")]
		[DisplayName("User")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[CredentialField]
		[DefaultValue("")]
		public string User {
			get { return user; }
			set {
				user = value; StoreValue("User", value); }}
		#endregion
		
		#region Verbosity Property
		/// <summary>
		/// Default "1", kept as a string. Clear and Remove must restore that same literal so the
		/// grid treats it as unchanged.
		/// </summary>
		private string verbosity;
		
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("1")]
		public string Verbosity {
			get { return verbosity; }
			set {
				verbosity = value; StoreValue("Verbosity", value); }}
		#endregion
		#endregion
		/// <summary>
		/// Stays null until GetCustomOptions first runs. Clear sets it back to null, discarding any
		/// entries added earlier.
		/// </summary>
		private Dictionary<string, string> customOptions;
		/// <summary>
		/// Built once per instance by GetUndocumentedProperties. Clear does not reset it, so a
		/// builder keeps the list it first read.
		/// </summary>
		private List<string> undocumentedProperties;

		#region Indexers
		public override object this[string keyword] {
			get {
				object value = null;
				object result;
				// The value comes from TryGetValue. A keyword it does not find makes the getter
				// throw ArgumentException instead of returning null.
				bool notFound = !TryGetValue(keyword, out value);
				if (!notFound) { result = value; }
				else { throw UnsupportedKeyword(keyword); }
				return result; }
			set {
				// The setter writes neither the base dictionary nor any field itself; it hands the
				// pair to M. If M returns false, the keyword is rejected with ArgumentException.
				bool accepted = M(keyword, value);
				if (!accepted) { throw UnsupportedKeyword(keyword); }}}
		#endregion
		#region Methods
		/// <summary>
		/// Every value here must equal the property's DefaultValue attribute. The property grid
		/// compares against that attribute to show a value as changed and to reset it. Remove must
		/// also restore these same values. Example: limitKeySize "255", maximumColumnSize "16000",
		/// timeout "60" and verbosity "1" match their attributes. base.Clear empties the base
		/// dictionary, and StoreValue is not called. customOptions is set to null, so the next
		/// GetCustomOptions call builds a new empty dictionary.
		/// </summary>
		public override void Clear() { base.Clear(); authSettingsLocation = ""; autoCache = false; cacheConnection = ""; cacheLocation = ""; cacheMetadata = false; firewallPassword = ""; firewallPort = ""; firewallServer = ""; this.firewallType = "NONE"; this.firewallUser = ""; includeDualTable = false; limitKeySize = "255"; location = ""; logfile = ""; mapToInt = false; mapToLongVarchar = "-1"; mapToWVarchar = true; maximumColumnSize = "16000"; maxLogFileSize = ""; oauthClientId = ""; oauthClientSecret = ""; offline = false; other = ""; this.password = ""; proxyAuthScheme = ""; proxyAutoDetect = true; proxyPassword = ""; proxyPort = ""; proxyServer = ""; proxySslType = ""; proxyUser = ""; pseudoColumns = ""; queryCache = ""; readonlyAccess = false; runtimeKey = ""; sslCert = ""; tables = ""; timeout = "60"; upperCaseIdentifiers = false; url = ""; user = ""; verbosity = "1"; customOptions = null;
 }
		/// <summary>
		/// Caches the fixed key list after the first read of Keys. Every later read returns the
		/// same read-only instance.
		/// </summary>
		private ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// Keyword matches in Remove ignore case but compare spaces as written. For example, "auto
		/// cache" matches "Auto Cache", but "AutoCache" does not.
		/// </summary>
		private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// The list is fixed and does not depend on what the base dictionary holds. Custom option
		/// names never appear in it, and it names the same 42 keywords the setters store under, in
		/// property order.
		/// </summary>
		public override ICollection Keys { get {
				List<string> _value;
				ICollection result;
				bool cached = !(keys == null);
				if (!cached) {
					_value = new List<string>();
					_value.Add("Auth Settings Location");
_value.Add("Auto Cache");
_value.Add("Cache Connection");
_value.Add("Cache Location");
_value.Add("Cache Metadata");
_value.Add("Firewall Password");
_value.Add("Firewall Port");
_value.Add("Firewall Server");
_value.Add("Firewall Type");
_value.Add("Firewall User");
_value.Add("Include Dual Table");
_value.Add("Limit Key Size");
_value.Add("Location");
_value.Add("Logfile");
_value.Add("Map To Int");
_value.Add("Map To Long Varchar");
_value.Add("Map To WVarchar");
_value.Add("Maximum Column Size");
_value.Add("Max Log File Size");
_value.Add("OAuth Client Id");
_value.Add("OAuth Client Secret");
_value.Add("Offline");
_value.Add("Other");
_value.Add("Password");
_value.Add("Proxy Auth Scheme");
_value.Add("Proxy Auto Detect");
_value.Add("Proxy Password");
_value.Add("Proxy Port");
_value.Add("Proxy Server");
_value.Add("Proxy SSL Type");
_value.Add("Proxy User");
_value.Add("Pseudo Columns");
_value.Add("Query Cache");
_value.Add("Readonly");
_value.Add("RTK");
_value.Add("SSL Cert");
_value.Add("Tables");
_value.Add("Timeout");
_value.Add("Upper Case Identifiers");
_value.Add("URL");
_value.Add("User");
_value.Add("Verbosity");
					// The list is copied to an array and wrapped in a ReadOnlyCollection, so
					// callers cannot add or remove names from the cached keys.
					keys = new ReadOnlyCollection<string>(_value.ToArray());
				}
				result = keys;
				return result; } }
		/// <summary>
		/// Each step compares the keyword with one display name and, only on a match, calls
		/// base.Remove; the short-circuiting || means base.Remove is never reached for an unknown
		/// keyword. Example: after Timeout = "30", Remove("timeout") matches "Timeout", the base
		/// entry goes, timeout is reset to "60", and the result is true. A second Remove("Timeout")
		/// matches again, but base.Remove fails, so no later name matches and the result is false.
		/// </summary>
		public override bool Remove(string keyword) { bool removed;
 // A name that matches but has no base entry falls through to the next comparison rather than
 // stopping, and ends at removed = false.
 bool notMatched = keyComparer.Compare(keyword, "Auth Settings Location") != 0 || !base.Remove(keyword);
 if (!notMatched) { authSettingsLocation = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Auto Cache") != 0 || !base.Remove(keyword);
 if (!notMatched) { autoCache = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Cache Connection") != 0 || !base.Remove(keyword);
 if (!notMatched) { cacheConnection = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Cache Location") != 0 || !base.Remove(keyword);
 if (!notMatched) { cacheLocation = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Cache Metadata") != 0 || !base.Remove(keyword);
 if (!notMatched) { cacheMetadata = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Firewall Password") != 0 || !base.Remove(keyword);
 if (!notMatched) { firewallPassword = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Firewall Port") != 0 || !base.Remove(keyword);
 if (!notMatched) { firewallPort = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Firewall Server") != 0 || !base.Remove(keyword);
 if (!notMatched) { firewallServer = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Firewall Type") != 0 || !base.Remove(keyword);
 if (!notMatched) { this.firewallType = "NONE"; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Firewall User") != 0 || !base.Remove(keyword);
 if (!notMatched) { this.firewallUser = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Include Dual Table") != 0 || !base.Remove(keyword);
 if (!notMatched) { includeDualTable = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Limit Key Size") != 0 || !base.Remove(keyword);
 if (!notMatched) { limitKeySize = "255"; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Location") != 0 || !base.Remove(keyword);
 if (!notMatched) { location = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Logfile") != 0 || !base.Remove(keyword);
 if (!notMatched) { logfile = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Map To Int") != 0 || !base.Remove(keyword);
 if (!notMatched) { mapToInt = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Map To Long Varchar") != 0 || !base.Remove(keyword);
 if (!notMatched) { mapToLongVarchar = "-1"; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Map To WVarchar") != 0 || !base.Remove(keyword);
 if (!notMatched) { mapToWVarchar = true; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Maximum Column Size") != 0 || !base.Remove(keyword);
 if (!notMatched) { maximumColumnSize = "16000"; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Max Log File Size") != 0 || !base.Remove(keyword);
 if (!notMatched) { maxLogFileSize = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "OAuth Client Id") != 0 || !base.Remove(keyword);
 if (!notMatched) { oauthClientId = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "OAuth Client Secret") != 0 || !base.Remove(keyword);
 if (!notMatched) { oauthClientSecret = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Offline") != 0 || !base.Remove(keyword);
 if (!notMatched) { offline = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Other") != 0 || !base.Remove(keyword);
 if (!notMatched) { other = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Password") != 0 || !base.Remove(keyword);
 if (!notMatched) { this.password = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy Auth Scheme") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxyAuthScheme = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy Auto Detect") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxyAutoDetect = true; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy Password") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxyPassword = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy Port") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxyPort = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy Server") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxyServer = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy SSL Type") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxySslType = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Proxy User") != 0 || !base.Remove(keyword);
 if (!notMatched) { proxyUser = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Pseudo Columns") != 0 || !base.Remove(keyword);
 if (!notMatched) { pseudoColumns = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Query Cache") != 0 || !base.Remove(keyword);
 if (!notMatched) { queryCache = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Readonly") != 0 || !base.Remove(keyword);
 if (!notMatched) { readonlyAccess = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "RTK") != 0 || !base.Remove(keyword);
 if (!notMatched) { runtimeKey = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "SSL Cert") != 0 || !base.Remove(keyword);
 if (!notMatched) { sslCert = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Tables") != 0 || !base.Remove(keyword);
 if (!notMatched) { tables = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Timeout") != 0 || !base.Remove(keyword);
 if (!notMatched) { timeout = "60"; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Upper Case Identifiers") != 0 || !base.Remove(keyword);
 if (!notMatched) { upperCaseIdentifiers = false; removed = true; } else { notMatched = keyComparer.Compare(keyword, "URL") != 0 || !base.Remove(keyword);
 if (!notMatched) { url = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "User") != 0 || !base.Remove(keyword);
 if (!notMatched) { user = ""; removed = true; } else { notMatched = keyComparer.Compare(keyword, "Verbosity") != 0 || !base.Remove(keyword);
 // Reached only when no display name matched with a base entry present. The result is then false,
 // and neither the base dictionary nor any field is changed.
 if (!notMatched) { verbosity = "1"; removed = true; } else { removed = false; }
 }}}}}}}}}}
 }}}}}}}}}}
 }}}}}}}}}}
 }}}}}}}}}}
 }
 // The result is true exactly when a known keyword had an entry that was removed and its field was
 // reset to the value Clear uses.
 return removed; }
		/// <summary>
		/// Returns the exception instead of throwing it, so callers write throw
		/// UnsupportedKeyword(keyword). The message comes from MessageFormatter.n, given a template
		/// and the keyword.
		/// </summary>
		private Exception UnsupportedKeyword(string keyword) {
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
		}
		private void StoreValue(string keyword, object value) {
			// Writes through the base indexer, not this class's overridden one, so M is not called
			// and the keyword is not rejected here. Convert.ToString turns true into "True" and a
			// null value into an empty string.
			base[keyword] = Convert.ToString(value);
		}
		/// <summary>
		/// Builds the dictionary on first use and returns that same instance on every later call
		/// until Clear sets the field back to null.
		/// </summary>
		internal Dictionary<string, string> GetCustomOptions() { bool flag = !(customOptions == null);
 if (!flag) { customOptions = new Dictionary<string, string>(); } return customOptions; }
		// Returns the undocumented connection properties, extended by those listed in the "UndocumentedProperties" setting.
		private List<string> GetUndocumentedProperties() {
			string setting, name;
List<string> result;
// The list is assembled only on the first call. Later calls return the cached list, so a changed
// setting is not picked up by this builder.
bool cached = !(undocumentedProperties == null);
			if (!cached) { undocumentedProperties = GetDefaultUndocumentedProperties();
// The setting value comes from ProviderSettings.p.U. When it is null or empty, only the defaults
// are kept.
setting = App.Items.ProviderSettings.p.U("UndocumentedProperties");
bool empty = string.IsNullOrEmpty(setting);
if (!empty) { string[] parts = App.Items.AttributeHelper.A(setting, true, ",");
for (int index = 0; index < parts.Length; index++) {
 // Each part is lowercased and all whitespace is removed. For example, " Max Rows " becomes
 // "maxrows", the same form as the default names.
 name = Regex.Replace(parts[index].ToLower(), "\\s+", string.Empty);
// Names are appended without a duplicate check. A part that is already in the defaults, such as
// "timeout", appears twice in the list.
undocumentedProperties.Add(name);
 } } } result = undocumentedProperties;
return result; }
		/// <summary>
		/// Returns a new list on each call, so names appended for one builder do not end up in the
		/// defaults seen by another.
		/// </summary>
		private static List<string> GetDefaultUndocumentedProperties() { List<string> _value;
 // The 22 default names are lowercase with no spaces, the form that the normalization in
 // GetUndocumentedProperties produces.
 _value = new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" });
 return _value; }
		#endregion
	}
	#endregion
}
