/*
 * Holds the settings for a Twitter data connection as typed fields and keeps the same values as
 * text in the DbConnectionStringBuilder dictionary, keyed by each property's display name. Every
 * property setter writes its field and then calls SetValue, which stores the converted text in the
 * base dictionary; Clear and Remove go the other way and put fields back to their defaults.
 * Construction first resets all fields with Clear and then applies a connection string, falling
 * back to one built from the Offline value when none is given. The indexer sends keyword writes
 * through ReString and turns an unsupported keyword into an ArgumentException, while Keys exposes
 * the fixed list of known names. Two lazily created collections hold extra properties and
 * lower-case undocumented property names.
 */
namespace App.Drivers {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data.Common;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Text.RegularExpressions;

	[DefaultProperty("OAuthClientId")]
	[TypeConverter(typeof(ConnectionStringConverter))]
	internal partial class TwitterConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Each field holds the typed value behind one property, while the base dictionary holds
		/// the same value as text. Clear and Remove set these fields directly, without SetValue, so
		/// they change only the typed value and leave the dictionary to base.Clear or base.Remove.
		/// </summary>
		bool autoCache;
		string cacheConnection;
		string cacheLocation;
		bool cacheMetadata;
		string firewallPassword;
		string firewallPort;
		string firewallServer;
		string firewallType;
		string firewallUser;
		bool includeDualTable;
		string limitKeySize;
		string location;
		string logfile;
		bool mapToInt;
		string mapToLongVarchar;
		bool mapToWVarchar;
		string maximumColumnSize;
		string maxLogFileSize;
		string oauthCallbackUrl;
		string oauthClientId;
		string oauthClientSecret;
		bool offline;
		string other;
		string password;
		string proxyAuthScheme;
		bool proxyAutoDetect;
		string proxyPassword;
		string proxyPort;
		string proxyServer;
		string proxySslType;
		string proxyUser;
		string pseudoColumns;
		string queryCache;
		/// <summary>
		/// isReadonly backs the Readonly property; readonly is a C# keyword and cannot be used as a
		/// plain field name.
		/// </summary>
		bool isReadonly;
		string rtk;
		string searchTerms;
		string sslCert;
		string tables;
		string timeout;
		bool upperCaseIdentifiers;
		bool useAppOnlyAuthentication;
		string user;
		string verbosity;
		/// <summary>
		/// Created on the first GetExtraProperties call and set back to null by Clear, so a Clear
		/// drops every entry added since.
		/// </summary>
		Dictionary<string, string> extraProperties;
		/// <summary>
		/// Built once by GetUndocumentedProperties and kept for the life of the builder; Clear does
		/// not reset it, so the configured names are not read again.
		/// </summary>
		List<string> undocumentedProperties;
		/// <summary>
		/// Passing an empty string sends construction down the default path in
		/// ApplyConnectionString, so a new builder starts as "Offline=False" rather than with an
		/// empty dictionary.
		/// </summary>
		public TwitterConnectionStringBuilder() : this("") {}
		/// <summary>
		/// Cache for the Keys property, filled on the first read and never reset, since the list of
		/// known keywords is fixed.
		/// </summary>
		ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// Used only by Remove to match keywords against the known names. It is ordinal and
		/// case-insensitive, so Remove("proxy port") matches "Proxy Port". A null keyword compares
		/// lower than every name, so Remove(null) matches nothing and returns false.
		/// </summary>
		StringComparer comparer = StringComparer.OrdinalIgnoreCase;
		public TwitterConnectionStringBuilder(string connectionString) {
			// Clear puts every field at its default before anything reads them; without it the
			// string fields would be null until set, and the default path reads Offline.
			Clear();
			// An ArgumentException for an unsupported keyword in the string comes out of the
			// constructor.
			ApplyConnectionString(connectionString);
		}
		public void ApplyConnectionString(string connectionString) {
			// A string of only spaces is neither null nor empty, so it goes to the parser rather
			// than the default path.
			if (String.IsNullOrEmpty(connectionString)) {
				// Null and "" are treated alike: the builder gets a string built from the current
				// Offline field, which is false after Clear.
				this.ConnectionString = BuildDefaultConnectionString();
			} else {
				// The base ConnectionString setter clears the builder and assigns each parsed pair
				// through this class's indexer. Keywords the string does not mention therefore
				// stay at the defaults that Clear sets.
				this.ConnectionString = connectionString;
			}
		}
		public string BuildDefaultConnectionString() {
			// Offline is a bool, so String.Format writes "False" or "True"; with Offline true the
			// result is "Offline=True". The keyword matches the Offline display name, so it parses
			// back to the same property.
			string result = String.Format("Offline={0}", Offline);
			return result;
		}
		/// <summary>
		/// This is the pattern every property below follows. The getter returns the field, and the
		/// setter writes the field and then stores the text under the display-name keyword. The
		/// keyword passed to SetValue must match the DisplayName, the entry in Keys and the name
		/// tested in Remove, or the typed value and the dictionary drift apart.
		/// </summary>
		[DisplayName("Auto Cache")]
		[Category("Caching")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The AutoCache property controls automatic caching of data.")]
		[DefaultValue(false)]
		public bool AutoCache {
			get {
				bool result = autoCache;
				return result;
			} set {
				autoCache = value;
				// Convert.ToString turns the bool into "True" or "False" before it enters the
				// dictionary.
				SetValue("Auto Cache", value);
			}
		}
		[DefaultValue("")]
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The connection string for the cache database.")]
		public string CacheConnection {
			get {
				string result = cacheConnection;
				return result;
			} set {
				cacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Cache Location")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("Specifies the path to the cache when caching to a file.")]
		[Category("Caching")]
		public string CacheLocation {
			get {
				string result = cacheLocation;
				return result;
			} set {
				cacheLocation = value;
				SetValue("Cache Location", value);
			}
		}
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool CacheMetadata {
			get {
				bool result = cacheMetadata;
				return result;
			} set {
				cacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Firewall Password")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Category("Firewall")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		public string FirewallPassword {
			// PasswordPropertyText masks only the display in a property grid; the value still goes
			// into the dictionary and the ConnectionString like any other.
			get {
				string result = firewallPassword;
				return result;
			} set {
				firewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Firewall Port")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Firewall")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		public string FirewallPort {
			get {
				string result = firewallPort;
				return result;
			} set {
				firewallPort = value;
				SetValue("Firewall Port", value);
			}
		}
		[DefaultValue("")]
		[Category("Firewall")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DisplayName("Firewall Server")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallServer {
			get {
				string result = firewallServer;
				return result;
			} set {
				firewallServer = value;
				SetValue("Firewall Server", value);
			}
		}
		[DisplayName("Firewall Type")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[ValueList(@"NONE,TUNNEL,SOCKS4,SOCKS5")]
		[Category("Firewall")]
		[Description("The type of firewall to connect through.")]
		[DefaultValue("NONE")]
		[TypeConverter(typeof(ValueListConverter))]
		public string FirewallType {
			// The setter takes any string; nothing here checks the value against the names given
			// in the ValueList attribute.
			get {
				string result = firewallType;
				return result;
			} set {
				firewallType = value;
				SetValue("Firewall Type", value);
			}
		}
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("The user name to authenticate with the firewall.")]
		[DisplayName("Firewall User")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallUser {
			get {
				string result = firewallUser;
				return result;
			} set {
				firewallUser = value;
				SetValue("Firewall User", value);
			}
		}
		[DefaultValue(false)]
		[DisplayName("Include Dual Table")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[Category("")]
		public bool IncludeDualTable {
			get {
				bool result = includeDualTable;
				return result;
			} set {
				includeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}
		[DefaultValue("255")]
		[DisplayName("Limit Key Size")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[Description("The maximum length of a primary key column.")]
		public string LimitKeySize {
			// Numeric settings such as this one are kept as strings. "255" is never parsed here,
			// so any text passes through to the dictionary unchanged.
			get {
				string result = limitKeySize;
				return result;
			} set {
				limitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}
		[DisplayName("Location")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		[Category("Schema")]
		public string Location {
			get {
				string result = location;
				return result;
			} set {
				location = value;
				SetValue("Location", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Logfile")]
		[Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
		[Category("Logging")]
		[Description("A path to the log file.")]
		[DefaultValue("")]
		public string Logfile {
			get {
				string result = logfile;
				return result;
			} set {
				logfile = value;
				SetValue("Logfile", value);
			}
		}
		[DefaultValue(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[Category("")]
		public bool MapToInt {
			get {
				bool result = mapToInt;
				return result;
			} set {
				mapToInt = value;
				SetValue("Map To Int", value);
			}
		}
		[DefaultValue("-1")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Map To Long Varchar")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[Category("")]
		public string MapToLongVarchar {
			get {
				string result = mapToLongVarchar;
				return result;
			} set {
				mapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		[DefaultValue(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Map To WVarchar")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[Category("")]
		public bool MapToWVarchar {
			get {
				// The default for this bool is true, unlike most flags here; Clear and Remove both
				// restore true.
				bool result = mapToWVarchar;
				return result;
			} set {
				mapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}
		[DefaultValue("16000")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		[Category("")]
		public string MaximumColumnSize {
			get {
				string result = maximumColumnSize;
				return result;
			} set {
				maximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Logging")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("")]
		[DisplayName("Max Log File Size")]
		public string MaxLogFileSize {
			get {
				string result = maxLogFileSize;
				return result;
			} set {
				maxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("The OAuth callback URL to return to when authenticating. Set this property to the Callback URL in your Twitter App.")]
		[DisplayName("OAuth Callback URL")]
		[DefaultValue("")]
		public string OAuthCallbackUrl {
			get {
				string result = oauthCallbackUrl;
				return result;
			} set {
				oauthCallbackUrl = value;
				SetValue("OAuth Callback URL", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[Category("OAuth")]
		[DefaultValue("")]
		[DisplayName("OAuth Client Id")]
		[SecretValue()]
		public string OAuthClientId {
			// Named by the class's DefaultProperty attribute, so a property grid selects it first.
			get {
				string result = oauthClientId;
				return result;
			} set {
				oauthClientId = value;
				SetValue("OAuth Client Id", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[DisplayName("OAuth Client Secret")]
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[SecretValue()]
		public string OAuthClientSecret {
			get {
				string result = oauthClientSecret;
				return result;
			} set {
				oauthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
		}
		[DefaultValue(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Offline")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[Category("Caching")]
		public bool Offline {
			// BuildDefaultConnectionString reads this field, so the default connection string
			// depends on its value at the moment that method runs.
			get {
				bool result = offline;
				return result;
			} set {
				offline = value;
				SetValue("Offline", value);
			}
		}
		[DefaultValue("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Other")]
		[Category("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other {
			get {
				string result = other;
				return result;
			} set {
				other = value;
				SetValue("Other", value);
			}
		}
		[Category("XAuth")]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Password")]
		[Description("Your Twitter password. Specify only if the OAuth access token is not specified.")]
		public string Password {
			get {
				string result = password;
				return result;
			} set {
				password = value;
				SetValue("Password", value);
			}
		}
		[DefaultValue("")]
		[ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DisplayName("Proxy Auth Scheme")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[TypeConverter(typeof(ValueListConverter))]
		public string ProxyAuthScheme {
			get {
				string result = proxyAuthScheme;
				return result;
			} set {
				proxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		[DefaultValue(true)]
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		public bool ProxyAutoDetect {
			get {
				// Defaults to true in the attribute, in Clear and in Remove alike, so a reset
				// turns detection back on.
				bool result = proxyAutoDetect;
				return result;
			} set {
				proxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Description("A password, if authenticating with a proxy server.")]
		[Category("Proxy")]
		public string ProxyPassword {
			get {
				string result = proxyPassword;
				return result;
			} set {
				proxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		[DefaultValue("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort {
			get {
				string result = proxyPort;
				return result;
			} set {
				proxyPort = value;
				SetValue("Proxy Port", value);
			}
		}
		[DefaultValue("")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		public string ProxyServer {
			get {
				string result = proxyServer;
				return result;
			} set {
				proxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[ValueList("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Category("Proxy")]
		[DefaultValue("")]
		[TypeConverter(typeof(ValueListConverter))]
		[DisplayName("Proxy SSL Type")]
		public string ProxySslType {
			get {
				string result = proxySslType;
				return result;
			} set {
				proxySslType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		[DefaultValue("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy User")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		public string ProxyUser {
			get {
				string result = proxyUser;
				return result;
			} set {
				proxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[Category("")]
		public string PseudoColumns {
			get {
				string result = pseudoColumns;
				return result;
			} set {
				pseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Query Cache")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[Category("Caching")]
		public string QueryCache {
			get {
				string result = queryCache;
				return result;
			} set {
				queryCache = value;
				SetValue("Query Cache", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("You can use this property to enforce read-only access to Twitter from the provider.")]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		public bool Readonly {
			get {
				bool result = isReadonly;
				return result;
			} set {
				isReadonly = value;
				SetValue("Readonly", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("RTK")]
		[Description("The runtime key used for licensing.")]
		public string Rtk {
			get {
				string result = rtk;
				return result;
			} set {
				rtk = value;
				SetValue("RTK", value);
			}
		}
		[DefaultValue("")]
		[DisplayName("Search Terms")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("Default SearchTerms if none are specified. Used for some tables such as Tweets where SearchTerms may be specified.")]
		[Category("Misc")]
		public string SearchTerms {
			get {
				string result = searchTerms;
				return result;
			} set {
				searchTerms = value;
				SetValue("Search Terms", value);
			}
		}
		[Category("")]
		[DefaultValue("")]
		[DisplayName("SSL Cert")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public string SslCert {
			// The multiline editor lets certificate text with line breaks be entered in a
			// designer; the setter stores it unchanged.
			get {
				string result = sslCert;
				return result;
			} set {
				sslCert = value;
				SetValue("SSL Cert", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Schema")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		public string Tables {
			get {
				string result = tables;
				return result;
			} set {
				tables = value;
				SetValue("Tables", value);
			}
		}
		[DefaultValue("60")]
		[Category("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Timeout")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout {
			// Stored as text; "60" is its default in the attribute, in Clear and in Remove.
			get {
				string result = timeout;
				return result;
			} set {
				timeout = value;
				SetValue("Timeout", value);
			}
		}
		[DefaultValue(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DisplayName("Upper Case Identifiers")]
		public bool UpperCaseIdentifiers {
			get {
				bool result = upperCaseIdentifiers;
				return result;
			} set {
				upperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		[DefaultValue(false)]
		[Category("Authentication")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Use App Only Authentication")]
		[Description("A boolean that indicates whether or not you would like to use app-only authentication.")]
		public bool UseAppOnlyAuthentication {
			get {
				bool result = useAppOnlyAuthentication;
				return result;
			} set {
				useAppOnlyAuthentication = value;
				SetValue("Use App Only Authentication", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("XAuth")]
		[DisplayName("User")]
		[Description("Your Twitter user account. Specify only if the access token is not specified.")]
		public string User {
			get {
				string result = user;
				return result;
			} set {
				user = value;
				SetValue("User", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DefaultValue("1")]
		[Category("Logging")]
		[DisplayName("Verbosity")]
		public string Verbosity {
			get {
				string result = verbosity;
				return result;
			} set {
				verbosity = value;
				SetValue("Verbosity", value);
			}
		}
		/// <summary>
		/// Reads go through TryGetValue and writes through ReString. A failure on either side ends
		/// in an ArgumentException naming the keyword, not in a false or null result.
		/// </summary>
		public override object this[string keyword] {
			get {
				object value = null;
				if (!TryGetValue(keyword, out value)) {
					// The exception carries the keyword exactly as the caller passed it, including
					// its case.
					throw InvalidPropertyString(keyword);
				}
				return value;
			} set {
				// The base ConnectionString setter reaches this path for every parsed pair, so an
				// unsupported keyword inside a connection string fails here.
				if (!ReString(keyword, value)) {
					throw InvalidPropertyString(keyword);
				}
			}
		}
		/// <summary>
		/// Each value here must equal the DefaultValue attribute on its property and the value
		/// restored in Remove. The property grid compares against the attribute to decide what
		/// counts as changed and what Reset restores. base.Clear empties the base dictionary too.
		/// </summary>
		public override void Clear() {
			// The fields below are set directly rather than through the properties, so no default
			// is written into the dictionary and ConnectionString is empty after a Clear.
			base.Clear();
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
			oauthCallbackUrl = "";
			oauthClientId = "";
			oauthClientSecret = "";
			offline = false;
			other = "";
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
			isReadonly = false;
			rtk = "";
			searchTerms = "";
			sslCert = "";
			tables = "";
			timeout = "60";
			upperCaseIdentifiers = false;
			useAppOnlyAuthentication = false;
			user = "";
			verbosity = "1";
			// Dropping the dictionary makes the next GetExtraProperties call start a new, empty
			// one; undocumentedProperties and keys are left as they are.
			extraProperties = null;
		}
		public override ICollection Keys {
			get {
				// The base Keys lists only keywords that hold a value. This one returns every
				// known keyword, set or not, in the order the properties are declared.
				if (keys == null) {
					var names = new List<string>();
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
					names.Add("OAuth Callback URL");
					names.Add("OAuth Client Id");
					names.Add("OAuth Client Secret");
					names.Add("Offline");
					names.Add("Other");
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
					names.Add("Search Terms");
					names.Add("SSL Cert");
					names.Add("Tables");
					names.Add("Timeout");
					names.Add("Upper Case Identifiers");
					names.Add("Use App Only Authentication");
					names.Add("User");
					names.Add("Verbosity");
					// Wrapping the array in a ReadOnlyCollection keeps callers from changing the
					// cached list that later reads return.
					keys = new ReadOnlyCollection<String>(names.ToArray());
				}
				return keys;
			}
		}
		public override bool Remove(string keyword) {
			// Each known name is checked in turn, and a field is reset only when base.Remove
			// actually removed an entry. For example, after Timeout = "30", Remove("TIMEOUT")
			// matches "Timeout", base.Remove succeeds (the base dictionary ignores case), timeout
			// goes back to "60" and true is returned. A second Remove("TIMEOUT") finds no entry,
			// falls through all later checks and returns false.
			if ((0 == comparer.Compare(keyword, "Auto Cache")) && base.Remove(keyword)) {
				autoCache = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Cache Connection")) && base.Remove(keyword)) {
				cacheConnection = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Cache Location")) && base.Remove(keyword)) {
				cacheLocation = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Cache Metadata")) && base.Remove(keyword)) {
				cacheMetadata = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Firewall Password")) && base.Remove(keyword)) {
				firewallPassword = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Firewall Port")) && base.Remove(keyword)) {
				firewallPort = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Firewall Server")) && base.Remove(keyword)) {
				firewallServer = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Firewall Type")) && base.Remove(keyword)) {
				firewallType = "NONE";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Firewall User")) && base.Remove(keyword)) {
				firewallUser = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Include Dual Table")) && base.Remove(keyword)) {
				includeDualTable = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Limit Key Size")) && base.Remove(keyword)) {
				limitKeySize = "255";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Location")) && base.Remove(keyword)) {
				location = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Logfile")) && base.Remove(keyword)) {
				logfile = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Map To Int")) && base.Remove(keyword)) {
				mapToInt = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Map To Long Varchar")) && base.Remove(keyword)) {
				mapToLongVarchar = "-1";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Map To WVarchar")) && base.Remove(keyword)) {
				// Map To WVarchar defaults to true, so removing it turns the mapping back on
				// rather than off.
				mapToWVarchar = true;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Maximum Column Size")) && base.Remove(keyword)) {
				maximumColumnSize = "16000";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Max Log File Size")) && base.Remove(keyword)) {
				maxLogFileSize = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "OAuth Callback URL")) && base.Remove(keyword)) {
				oauthCallbackUrl = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "OAuth Client Id")) && base.Remove(keyword)) {
				oauthClientId = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "OAuth Client Secret")) && base.Remove(keyword)) {
				oauthClientSecret = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Offline")) && base.Remove(keyword)) {
				offline = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Other")) && base.Remove(keyword)) {
				other = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Password")) && base.Remove(keyword)) {
				password = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy Auth Scheme")) && base.Remove(keyword)) {
				proxyAuthScheme = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy Auto Detect")) && base.Remove(keyword)) {
				// Removing Proxy Auto Detect restores true, which turns automatic proxy detection
				// back on.
				proxyAutoDetect = true;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy Password")) && base.Remove(keyword)) {
				proxyPassword = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy Port")) && base.Remove(keyword)) {
				proxyPort = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy Server")) && base.Remove(keyword)) {
				proxyServer = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy SSL Type")) && base.Remove(keyword)) {
				proxySslType = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Proxy User")) && base.Remove(keyword)) {
				proxyUser = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Pseudo Columns")) && base.Remove(keyword)) {
				pseudoColumns = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Query Cache")) && base.Remove(keyword)) {
				queryCache = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Readonly")) && base.Remove(keyword)) {
				isReadonly = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "RTK")) && base.Remove(keyword)) {
				rtk = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Search Terms")) && base.Remove(keyword)) {
				searchTerms = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "SSL Cert")) && base.Remove(keyword)) {
				sslCert = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Tables")) && base.Remove(keyword)) {
				tables = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Timeout")) && base.Remove(keyword)) {
				timeout = "60";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Upper Case Identifiers")) && base.Remove(keyword)) {
				upperCaseIdentifiers = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Use App Only Authentication")) && base.Remove(keyword)) {
				useAppOnlyAuthentication = false;
				return true;
			}
			if ((0 == comparer.Compare(keyword, "User")) && base.Remove(keyword)) {
				user = "";
				return true;
			}
			if ((0 == comparer.Compare(keyword, "Verbosity")) && base.Remove(keyword)) {
				verbosity = "1";
				return true;
			}
			// Reached for unknown keywords, for null, and for known keywords with no stored entry.
			// In the last case the field keeps whatever value it holds, and no exception is
			// thrown.
			return false;
		}
		/// <summary>
		/// Returns the exception instead of throwing it, so both indexer paths can throw it
		/// themselves and the stack trace starts at the indexer.
		/// </summary>
		private Exception InvalidPropertyString(string keyword) {
			string message = "Keyword not supported: '{0}'";
			// The message goes through ResourceFormatter.F with the keyword as its only argument.
			return new ArgumentException(ResourceFormatter.F(message, new object[] { keyword }));
		}
		private void SetValue(string keyword, object value) {
			// Writes through base[...] rather than this[...], so the value skips ReString and
			// cannot call back into the property setters. Convert.ToString gives "True" or "False"
			// for bools and "" for null. A string property set to null therefore holds null in its
			// field but "" in the dictionary.
			base[keyword] = Convert.ToString(value);
		}
		internal Dictionary<string, string> GetExtraProperties() {
			// Created on first call; the same instance is handed out until Clear sets the field
			// back to null, and callers add to it directly. Its keys use the default,
			// case-sensitive string comparison.
			if (extraProperties == null) {
				var properties = new Dictionary<string, String>();
				extraProperties = properties;
			}
			return extraProperties;
		}
		private List<string> GetUndocumentedProperties() {
			// Built once: the default names come first, then the names from the
			// UndocumentedProperties setting. Duplicates are not removed, and a missing or empty
			// setting leaves only the defaults.
			if (undocumentedProperties == null) {
				undocumentedProperties = GetDefaultUndocumentedProperties();
				// The setting is read only on this first call, so later changes to it are not seen
				// by this builder.
				string configured = TwitterRegistry.ConnectionSettings.GetSetting("UndocumentedProperties");
				if (! String.IsNullOrEmpty(configured)) {
					foreach (var name in ApiHelpers.Split(configured,true,",")) {
						// Each configured name is lower-cased with the current culture and
						// stripped of all whitespace, giving the same form as the defaults. For a
						// piece " Row Scan Depth" the added entry is "rowscandepth".
						string normalized = Regex.Replace(name.ToLower(),@"\s+", String.Empty);
						undocumentedProperties.Add(normalized);
					}
				}
			}
			return undocumentedProperties;
		}
		private static List<string> GetDefaultUndocumentedProperties() {
			// Returns a new list on each call, so the caller can append configured names without
			// changing what the next call returns. Entries are lower case with no spaces, the form
			// that configured names are normalized to.
			var names = new List<string> {
				"allowreadonlycolumnsinupdate",
				"cachecommandtimeout",
				"cachetransactionsize",
				"clientculture",
				"culture",
				"defaultcolumnsize",
				"enablemultiplesyncs",
				"executestoredprocforschema",
				"ignoretypes",
				"initiateoauth",
				"maxlogsize",
				"maxprecision",
				"oauthrefreshtoken",
				"oauthsettingslocation",
				"preloaddatalocation",
				"replaceinvaliddateswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"schemacacheduration",
				"supportaccesslinkedmode",
				"timeout"
			};
			return names;
		}
	}
}
