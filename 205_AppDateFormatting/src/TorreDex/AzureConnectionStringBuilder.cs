/*
 * Keeps a data provider's connection options as typed fields and mirrors each one into the base
 * DbConnectionStringBuilder dictionary, so property-grid editing, indexer access and the
 * connection string text stay in step. Each public property setter writes its field and then calls
 * SetValue, which stores the value as text under the option's spaced display name, such as
 * "Firewall Port". The indexer goes through TryGetValue and TrySetValue; both remove whitespace
 * from the key and compare it case-insensitively with compact names, so "firewall port" and
 * "FIREWALLPORT" reach the same property. TrySetValue also accepts names from a lazily built
 * extra-name list and keeps those values in a separate dictionary. Clear and Remove put fields
 * back to the defaults that their DefaultValue attributes declare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using App.DateFormatting;


namespace TorreDex {
	/// <summary>
	/// DefaultProperty makes a property grid select Account first. The class-level TypeConverter
	/// attribute names AzureConnectionStringBuilderPropertySorter as the converter the component
	/// model uses for this builder.
	/// </summary>
	[DefaultProperty("Account")]
	[TypeConverter(typeof(AzureConnectionStringBuilderPropertySorter))]
	public class AzureConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Chains to the string constructor with "", which takes the empty-string branch of
		/// ConnectionString, so a new builder starts with the text "Offline=False".
		/// </summary>
		public AzureConnectionStringBuilder() : this("") { }
		#region Properties

		/// <summary>
		/// Cache for Keys, built on its first read and then reused. Clear leaves it alone because
		/// the option names never change.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Used for every key comparison in Remove, TryGetValue and TrySetValue. Ordinal
		/// ignore-case matching applies no culture rules, so "ACCESSKEY" and "accesskey" compare
		/// equal.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Each backing field holds the typed current value of one option. The getters read only
		/// these fields and never the base dictionary, and Clear assigns every one of them its
		/// default.
		/// </summary>
		private string _AccessKey;
		private string _Account;
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _DeletePropertyValue;
		private string _FirewallPassword;
		private string _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private bool _IncludeDualTable;
		private string _LimitKeySize;
		private string _Location;
		private string _Logfile;
		private bool _MapToInt;
		private string _MapToLongVarchar;
		private bool _MapToWVarchar;
		private string _MaximumColumnSize;
		private string _MaxLogFileSize;
		private bool _Offline;
		private string _Other;
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyPassword;
		private string _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;
		private string _PseudoColumns;
		private string _QueryCache;
		private bool _Readonly;
		private string _RowScanDepth;
		private string _RTK;
		private string _SSLCert;
		private string _Tables;
		private string _Timeout;
		private string _TypeDetectionScheme;
		private bool _UpperCaseIdentifiers;
		private string _Verbosity;
		/// <summary>
		/// Values for names accepted from the extra-name list, keyed by the lowercased, space-free
		/// name. It stays null until UndocumentedProperties is first read, and Clear sets it back
		/// to null.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Extra option names that TrySetValue accepts besides the listed options. It is built once
		/// on first use, holds lowercased names with no whitespace, and Clear does not reset it.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		#endregion // Properties

		#region Constructors
		/// <summary>
		/// Clear runs first so that every field holds its default before the connection string is
		/// assigned. The empty-string branch of the ConnectionString setter reads Offline, so it
		/// must already hold its reset value (false) at that point.
		/// </summary>
		public AzureConnectionStringBuilder(string connString) {
			Clear();
			ConnectionString = connString;
		}
		
		/// <summary>
		/// This property is declared without override, so it hides the base member. Code that holds
		/// the object as a DbConnectionStringBuilder reaches the base property directly and skips
		/// the empty-string substitution below.
		/// </summary>
		public string ConnectionString {
			get {
				// The text is produced by the base class from the entries that SetValue has placed
				// in its dictionary.
				string _str = base.ConnectionString;
				return _str;
			}
			set {
				// Null and "" are treated alike. Either one is replaced by
				// GetDefaultConnectionString, for example "Offline=False" while Offline is false.
				bool _b_req = (String.IsNullOrEmpty(value));
				if (!_b_req) {
					// Non-empty text is handed to the base class unchanged.
					base.ConnectionString = value;
				} else {
					base.ConnectionString = GetDefaultConnectionString();
				}
			}
		}
		
		/// <summary>
		/// Formatting the bool with string.Format gives "True" or "False". With Offline false the
		/// result is "Offline=False".
		/// </summary>
		public string GetDefaultConnectionString() {
			string _defaultConnectionString = string.Format("Offline={0}", Offline);
			return _defaultConnectionString;
		}
		
		// AccessKey
		[MyBrowsable()]
		[Category("Authentication")]
		[DisplayName("Access Key")]
		[Description("The Windows Azure shared base64-encoded key.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string AccessKey {
			// Returns the typed field. The base dictionary entry matches it only when changes come
			// through this setter, Clear or Remove.
			get {
				string _value = _AccessKey;
				return _value;
			}
			// The field is written first, and then SetValue records the value under "Access Key".
			// That spaced name is the one that appears in ConnectionString and in Keys.
			set {
				_AccessKey = value;
				// A null value is stored in the field as null, but Convert.ToString on a null
				// object gives "", so the dictionary entry becomes empty text.
				SetValue("Access Key", value);
			}
		}
		
		// Account
		[MyBrowsable()]
		[Category("Authentication")]
		[DisplayName("Account")]
		[Description("The Windows Azure account name.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Account {
			get {
				string _value = _Account;
				return _value;
			}
			// Account is also the DefaultProperty named on the class, so a property grid selects
			// it first.
			set {
				_Account = value;
				SetValue("Account", value);
			}
		}
		
		// AutoCache
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool AutoCache {
			get {
				bool _value = _AutoCache;
				return _value;
			}
			// The field keeps the bool, while SetValue stores its text, so setting true puts
			// "True" into the dictionary.
			set {
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}
		
		// CacheConnection
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheConnection {
			get {
				string _value = _CacheConnection;
				return _value;
			}
			// Stored as one opaque string. The setter does not parse the cache connection text.
			set {
				_CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}
		
		// CacheLocation
		[Category("Caching")]
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheLocation {
			get {
				string _value = _CacheLocation;
				return _value;
			}
			set {
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}
		
		// CacheMetadata
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool CacheMetadata {
			get {
				bool _value = _CacheMetadata;
				return _value;
			}
			// Like every bool option here, the dictionary receives "True" or "False" and the
			// getter returns the typed field.
			set {
				_CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}
		
		// DeletePropertyValue
		[Category("")]
		[DisplayName("Delete Property Value")]
		[Description("Specifies the value that signifies a property should be deleted from an entity on an update.  Default is empty string meaning if the property is set to empty string, the property is deleted from the entity rather than set to empty string.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string DeletePropertyValue {
			get {
				string _value = _DeletePropertyValue;
				return _value;
			}
			// An empty string is a meaningful value for this option, so "" is both the reset value
			// and a valid setting.
			set {
				_DeletePropertyValue = value;
				SetValue("Delete Property Value", value);
			}
		}
		
		// FirewallPassword
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		public string FirewallPassword {
			get {
				string _value = _FirewallPassword;
				return _value;
			}
			// PasswordPropertyText only masks the value in a property grid. The setter stores it
			// the same way as any other text option.
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}
		
		// FirewallPort
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallPort {
			get {
				string _value = _FirewallPort;
				return _value;
			}
			// The port is kept as text and is never parsed, so "8080" and "abc" are both stored as
			// given.
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}
		
		// FirewallServer
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallServer {
			get {
				string _value = _FirewallServer;
				return _value;
			}
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}
		
		// FirewallType
		[Category("Firewall")]
		[DisplayName("Firewall Type")]
		[Description("The type of firewall to connect through.")]
		[TypeConverter(typeof(AzureConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("NONE")]
		public string FirewallType {
			get {
				string _value = _FirewallType;
				return _value;
			}
			// CandidateValue lists NONE, TUNNEL, SOCKS4 and SOCKS5 for the grid converter. The
			// setter does not check against that list, so any string is stored.
			set {
				_FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}
		
		// FirewallUser
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[Description("The user name to authenticate with the firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallUser {
			get {
				string _value = _FirewallUser;
				return _value;
			}
			set {
				_FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}
		
		// IncludeDualTable
		[Category("")]
		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool IncludeDualTable {
			get {
				bool _value = _IncludeDualTable;
				return _value;
			}
			// Like the other flags, this stores true or false in the field and "True" or "False"
			// in the dictionary.
			set {
				_IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}
		
		// LimitKeySize
		[Category("")]
		[DisplayName("Limit Key Size")]
		[Description("The maximum length of a primary key column.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("255")]
		public string LimitKeySize {
			get {
				string _value = _LimitKeySize;
				return _value;
			}
			// The numeric limit is kept as text. The default "255" is restored by Clear and by
			// Remove.
			set {
				_LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}
		
		// Location
		[Category("Schema")]
		[DisplayName("Location")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Location {
			get {
				string _value = _Location;
				return _value;
			}
			// The FolderSelector editor lets a grid user pick a folder. The chosen path is stored
			// as plain text.
			set {
				_Location = value;
				SetValue("Location", value);
			}
		}
		
		// Logfile
		[Category("Logging")]
		[DisplayName("Logfile")]
		[Description("A path to the log file.")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Logfile {
			get {
				string _value = _Logfile;
				return _value;
			}
			// The FileSelector editor provides a file picker in a grid. The setter stores the
			// resulting path text unchanged.
			set {
				_Logfile = value;
				SetValue("Logfile", value);
			}
		}
		
		// MapToInt
		[Category("")]
		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool MapToInt {
			get {
				bool _value = _MapToInt;
				return _value;
			}
			// Default false; Clear and Remove both set it back to false.
			set {
				_MapToInt = value;
				SetValue("Map To Int", value);
			}
		}
		
		// MapToLongVarchar
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
		public string MapToLongVarchar {
			get {
				string _value = _MapToLongVarchar;
				return _value;
			}
			// The default "-1" is kept as a string, not as a number, in both the field and the
			// dictionary.
			set {
				_MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		
		// MapToWVarchar
		[Category("")]
		[DisplayName("Map To WVarchar")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool MapToWVarchar {
			get {
				bool _value = _MapToWVarchar;
				return _value;
			}
			// This is one of the two flags whose default is true (the other is ProxyAutoDetect),
			// so Clear and Remove restore true here rather than false.
			set {
				_MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}
		
		// MaximumColumnSize
		[Category("")]
		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("16000")]
		public string MaximumColumnSize {
			get {
				string _value = _MaximumColumnSize;
				return _value;
			}
			// Default "16000", kept as text and not range-checked.
			set {
				_MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}
		
		// MaxLogFileSize
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string MaxLogFileSize {
			get {
				string _value = _MaxLogFileSize;
				return _value;
			}
			// Size text such as "10MB" is stored verbatim. No unit parsing happens in this class.
			set {
				_MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}
		
		// Offline
		[Category("Caching")]
		[DisplayName("Offline")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool Offline {
			get {
				bool _value = _Offline;
				return _value;
			}
			// Besides its dictionary entry, this value feeds GetDefaultConnectionString, but only
			// when ConnectionString is later assigned null or empty.
			set {
				_Offline = value;
				SetValue("Offline", value);
			}
		}
		
		// Other
		[Category("")]
		[DisplayName("Other")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Other {
			get {
				string _value = _Other;
				return _value;
			}
			// Free-form text with any extra parameters, stored as one value.
			set {
				_Other = value;
				SetValue("Other", value);
			}
		}

		// ProxyAuthScheme
		[Category("Proxy")]
		[DisplayName("Proxy Auth Scheme")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[TypeConverter(typeof(AzureConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyAuthScheme {
			get {
				string _value = _ProxyAuthScheme;
				return _value;
			}
			// CandidateValue lists the schemes the grid converter offers. The reset value is "",
			// not one of those candidates.
			set {
				_ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		// ProxyAutoDetect
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool ProxyAutoDetect {
			get {
				bool _value = _ProxyAutoDetect;
				return _value;
			}
			// The other flag with a true default; Clear and Remove restore true.
			set {
				_ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		// ProxyPassword
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		[Description("A password, if authenticating with a proxy server.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		public string ProxyPassword {
			get {
				string _value = _ProxyPassword;
				return _value;
			}
			// Masked in a grid by PasswordPropertyText, but otherwise handled like the other text
			// options.
			set {
				_ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		
		// ProxyPort
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyPort {
			get {
				string _value = _ProxyPort;
				return _value;
			}
			// Reset value is "". The port is stored as text and is never parsed.
			set {
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}
		
		// ProxyServer
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyServer {
			get {
				string _value = _ProxyServer;
				return _value;
			}
			set {
				_ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		
		// ProxySSLType
		[Category("Proxy")]
		[DisplayName("Proxy SSL Type")]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[TypeConverter(typeof(AzureConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxySSLType {
			get {
				string _value = _ProxySSLType;
				return _value;
			}
			// The grid converter offers AUTO, ALWAYS, NEVER and TUNNEL. The stored value is
			// whatever string arrives.
			set {
				_ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		
		// ProxyUser
		[Category("Proxy")]
		[DisplayName("Proxy User")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyUser {
			get {
				string _value = _ProxyUser;
				return _value;
			}
			set {
				_ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		
		// PseudoColumns
		[Category("")]
		[DisplayName("Pseudo Columns")]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string PseudoColumns {
			get {
				string _value = _PseudoColumns;
				return _value;
			}
			// Kept as a string even though the description speaks of including columns; no
			// conversion to bool happens.
			set {
				_PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		
		// QueryCache
		[Category("Caching")]
		[DisplayName("Query Cache")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string QueryCache {
			get {
				string _value = _QueryCache;
				return _value;
			}
			// A duration in seconds held as text. An empty string is the reset value.
			set {
				_QueryCache = value;
				SetValue("Query Cache", value);
			}
		}
		
		// Readonly
		[Category("")]
		[DisplayName("Readonly")]
		[Description("You can use this property to enforce read-only access to Azure from the provider.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool Readonly {
			get {
				bool _value = _Readonly;
				return _value;
			}
			// Default false. When set through the indexer, the value goes through
			// Convert.ToBoolean.
			set {
				_Readonly = value;
				SetValue("Readonly", value);
			}
		}
		
		// RowScanDepth
		[Category("")]
		[DisplayName("Row Scan Depth")]
		[Description("The maximum number of rows to scan to look for columns available in the table.  If TypeDetectionScheme is set to RowScan, this property will also control how many rows to scan in order to determine data type.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("50")]
		public string RowScanDepth {
			get {
				string _value = _RowScanDepth;
				return _value;
			}
			// Default "50", stored as text without a range check.
			set {
				_RowScanDepth = value;
				SetValue("Row Scan Depth", value);
			}
		}
		
		// RTK
		[Category("")]
		[DisplayName("RTK")]
		[Description("The runtime key used for licensing.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string RTK {
			get {
				string _value = _RTK;
				return _value;
			}
			// Stored as text under the key "RTK". The compact form used by TryGetValue and
			// TrySetValue is "rtk".
			set {
				_RTK = value;
				SetValue("RTK", value);
			}
		}
		
		// SSLCert
		[Category("")]
		[DisplayName("SSL Cert")]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string SSLCert {
			get {
				string _value = _SSLCert;
				return _value;
			}
			// The MultilineStringEditor lets a grid user enter several lines. Line breaks are kept
			// in the stored text.
			set {
				_SSLCert = value;
				SetValue("SSL Cert", value);
			}
		}
		
		// Tables
		[Category("Schema")]
		[DisplayName("Tables")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Tables {
			get {
				string _value = _Tables;
				return _value;
			}
			// A list such as "TableA,TableB" is stored as one string. This class does not split
			// it.
			set {
				_Tables = value;
				SetValue("Tables", value);
			}
		}
		
		// Timeout
		[Category("")]
		[DisplayName("Timeout")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("60")]
		public string Timeout {
			get {
				string _value = _Timeout;
				return _value;
			}
			// "timeout" also appears in the default extra-name list, but TrySetValue matches this
			// property first, so the value always lands here and never in UndocumentedProperties.
			set {
				_Timeout = value;
				SetValue("Timeout", value);
			}
		}
		
		// TypeDetectionScheme
		[Category("")]
		[DisplayName("Type Detection Scheme")]
		[Description("Determines how to determine the data type of columns.")]
		[TypeConverter(typeof(AzureConnectionStringBuilderConverter))]
		[CandidateValue("None,RowScan")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("RowScan")]
		public string TypeDetectionScheme {
			get {
				string _value = _TypeDetectionScheme;
				return _value;
			}
			// The grid converter offers None and RowScan. The default "RowScan" is restored by
			// Clear and Remove.
			set {
				_TypeDetectionScheme = value;
				SetValue("Type Detection Scheme", value);
			}
		}
		
		// UpperCaseIdentifiers
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool UpperCaseIdentifiers {
			get {
				bool _value = _UpperCaseIdentifiers;
				return _value;
			}
			set {
				// Default false; stored in the dictionary as "True" or "False".
				_UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		// Verbosity
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("1")]
		public string Verbosity {
			get {
				string _value = _Verbosity;
				return _value;
			}
			set {
				// The level is kept as text with default "1".
				_Verbosity = value;
				SetValue("Verbosity", value);
			}
		}
		#endregion //Constructors
		
		/// <summary>
		/// Reads go through TryGetValue, which returns a boxed bool for flag options and a string
		/// for the rest. For example, this["auto cache"] gives false on a new builder.
		/// </summary>
		public override object this[string key] {
			get {
				object _object;
				bool _b_req = (TryGetValue(key, out _object));
				if (_b_req) {
					return _object;
				} else {
					// An unknown name raises ArgumentException with the message "Keyword not
					// supported: 'name'".
					throw InvalidKeyword(key);
				}
			}
			// Writes go through TrySetValue. A conversion error, such as this["Offline"] =
			// "maybe", throws FormatException from Convert.ToBoolean before any field changes.
			set {
				bool _b_req= (TrySetValue(key, value));
				if (!_b_req) {
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// The base dictionary is emptied first, and then the fields are assigned directly rather
		/// than through their setters. No entries are re-added, so afterwards ConnectionString is
		/// empty while each property reads its default.
		/// </summary>
		public override void Clear() {
			base.Clear();
			_AccessKey = "";
			_Account = "";
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_DeletePropertyValue = "";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_IncludeDualTable = false;
			_LimitKeySize = "255";
			_Location = "";
			_Logfile = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = "16000";
			_MaxLogFileSize = "";
			_Offline = false;
			_Other = "";
			_ProxyAuthScheme = "";
			_ProxyAutoDetect = true;
			_ProxyPassword = "";
			_ProxyPort = "";
			_ProxyServer = "";
			_ProxySSLType = "";
			_ProxyUser = "";
			_PseudoColumns = "";
			_QueryCache = "";
			_Readonly = false;
			_RowScanDepth = "50";
			_RTK = "";
			_SSLCert = "";
			_Tables = "";
			_Timeout = "60";
			_TypeDetectionScheme = "RowScan";
			_UpperCaseIdentifiers = false;
			_Verbosity = "1";
			// The next read of UndocumentedProperties creates a fresh empty dictionary. The
			// extra-name list is kept.
			_undocumentedProperties=null;
		}

		/// <summary>
		/// Returns the spaced display names, which are the same names SetValue writes. The names
		/// are listed in the order the properties are declared, and extra option names are not
		/// included.
		/// </summary>
		public override ICollection Keys {
			get {
				if (_validKeyWords == null) {
					var _pvalues = new List<string>();
					_pvalues.Add("Access Key");
					_pvalues.Add("Account");
					_pvalues.Add("Auto Cache");
					_pvalues.Add("Cache Connection");
					_pvalues.Add("Cache Location");
					_pvalues.Add("Cache Metadata");
					_pvalues.Add("Delete Property Value");
					_pvalues.Add("Firewall Password");
					_pvalues.Add("Firewall Port");
					_pvalues.Add("Firewall Server");
					_pvalues.Add("Firewall Type");
					_pvalues.Add("Firewall User");
					_pvalues.Add("Include Dual Table");
					_pvalues.Add("Limit Key Size");
					_pvalues.Add("Location");
					_pvalues.Add("Logfile");
					_pvalues.Add("Map To Int");
					_pvalues.Add("Map To Long Varchar");
					_pvalues.Add("Map To WVarchar");
					_pvalues.Add("Maximum Column Size");
					_pvalues.Add("Max Log File Size");
					_pvalues.Add("Offline");
					_pvalues.Add("Other");
					_pvalues.Add("Proxy Auth Scheme");
					_pvalues.Add("Proxy Auto Detect");
					_pvalues.Add("Proxy Password");
					_pvalues.Add("Proxy Port");
					_pvalues.Add("Proxy Server");
					_pvalues.Add("Proxy SSL Type");
					_pvalues.Add("Proxy User");
					_pvalues.Add("Pseudo Columns");
					_pvalues.Add("Query Cache");
					_pvalues.Add("Readonly");
					_pvalues.Add("Row Scan Depth");
					_pvalues.Add("RTK");
					_pvalues.Add("SSL Cert");
					_pvalues.Add("Tables");
					_pvalues.Add("Timeout");
					_pvalues.Add("Type Detection Scheme");
					_pvalues.Add("Upper Case Identifiers");
					_pvalues.Add("Verbosity");
					// Wrapping the array in a ReadOnlyCollection stops callers from adding or
					// removing names in the cached list.
					_validKeyWords = new ReadOnlyCollection<string>((string[]) _pvalues.ToArray());
				}
				return _validKeyWords;
			}
		}
		
		/// <summary>
		/// Each test compares the key with the spaced display name and removes no whitespace, so
		/// Remove("access key") can match while Remove("AccessKey") cannot. Because of &amp;&amp;,
		/// base.Remove runs only for a matching name, and the field is reset only when the
		/// dictionary actually held that entry.
		/// </summary>
		public override bool Remove(string key) {
			bool _b_req = ((_comparer.Compare(key, "Access Key") == 0) && base.Remove(key));
			if (_b_req) {
				_AccessKey="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Account") == 0) && base.Remove(key));
			if (_b_req) {
				_Account="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Auto Cache") == 0) && base.Remove(key));
			if (_b_req) {
				_AutoCache=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Cache Connection") == 0) && base.Remove(key));
			if (_b_req) {
				_CacheConnection="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Cache Location") == 0) && base.Remove(key));
			if (_b_req) {
				_CacheLocation="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Cache Metadata") == 0) && base.Remove(key));
			if (_b_req) {
				_CacheMetadata=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Delete Property Value") == 0) && base.Remove(key));
			if (_b_req) {
				_DeletePropertyValue="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Firewall Password") == 0) && base.Remove(key));
			if (_b_req) {
				_FirewallPassword="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Firewall Port") == 0) && base.Remove(key));
			if (_b_req) {
				_FirewallPort="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Firewall Server") == 0) && base.Remove(key));
			if (_b_req) {
				_FirewallServer="";
				return true;
			}
			// For example, after FirewallType is set to "SOCKS5", removing "Firewall Type" drops
			// the dictionary entry and returns the field to "NONE".
			_b_req = ((_comparer.Compare(key, "Firewall Type") == 0) && base.Remove(key));
			if (_b_req) {
				_FirewallType="NONE";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Firewall User") == 0) && base.Remove(key));
			if (_b_req) {
				_FirewallUser="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Include Dual Table") == 0) && base.Remove(key));
			if (_b_req) {
				_IncludeDualTable=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Limit Key Size") == 0) && base.Remove(key));
			if (_b_req) {
				_LimitKeySize="255";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Location") == 0) && base.Remove(key));
			if (_b_req) {
				_Location="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Logfile") == 0) && base.Remove(key));
			if (_b_req) {
				_Logfile="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Map To Int") == 0) && base.Remove(key));
			if (_b_req) {
				_MapToInt=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Map To Long Varchar") == 0) && base.Remove(key));
			if (_b_req) {
				_MapToLongVarchar="-1";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Map To WVarchar") == 0) && base.Remove(key));
			if (_b_req) {
				_MapToWVarchar=true;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Maximum Column Size") == 0) && base.Remove(key));
			if (_b_req) {
				_MaximumColumnSize="16000";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Max Log File Size") == 0) && base.Remove(key));
			if (_b_req) {
				_MaxLogFileSize="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Offline") == 0) && base.Remove(key));
			if (_b_req) {
				_Offline=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Other") == 0) && base.Remove(key));
			if (_b_req) {
				_Other="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy Auth Scheme") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxyAuthScheme="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy Auto Detect") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxyAutoDetect=true;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy Password") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxyPassword="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy Port") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxyPort="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy Server") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxyServer="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy SSL Type") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxySSLType="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Proxy User") == 0) && base.Remove(key));
			if (_b_req) {
				_ProxyUser="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Pseudo Columns") == 0) && base.Remove(key));
			if (_b_req) {
				_PseudoColumns="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Query Cache") == 0) && base.Remove(key));
			if (_b_req) {
				_QueryCache="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Readonly") == 0) && base.Remove(key));
			if (_b_req) {
				_Readonly=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Row Scan Depth") == 0) && base.Remove(key));
			if (_b_req) {
				_RowScanDepth="50";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "RTK") == 0) && base.Remove(key));
			if (_b_req) {
				_RTK="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "SSL Cert") == 0) && base.Remove(key));
			if (_b_req) {
				_SSLCert="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Tables") == 0) && base.Remove(key));
			if (_b_req) {
				_Tables="";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Timeout") == 0) && base.Remove(key));
			if (_b_req) {
				_Timeout="60";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Type Detection Scheme") == 0) && base.Remove(key));
			if (_b_req) {
				_TypeDetectionScheme="RowScan";
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Upper Case Identifiers") == 0) && base.Remove(key));
			if (_b_req) {
				_UpperCaseIdentifiers=false;
				return true;
			}
			_b_req = ((_comparer.Compare(key, "Verbosity") == 0) && base.Remove(key));
			if (_b_req) {
				_Verbosity="1";
				return true;
			}
			// This is reached for unknown names, for names from the extra-name list, and for
			// listed names that had no dictionary entry. In every such case nothing changes.
			return false;
		}
		
		/// <summary>
		/// The exception is returned rather than thrown, so the indexer can write throw
		/// InvalidKeyword(key) in both its getter and setter.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
		}
		
		/// <summary>
		/// Every value becomes text through Convert.ToString, so true becomes "True" and null
		/// becomes "". Writing through base[key] instead of this[key] matters: this[key] would
		/// route back into TrySetValue and the property setter, which would call SetValue again
		/// without end.
		/// </summary>
		private void SetValue(string key, object value) {
			base[key] = Convert.ToString(value);
		}
		
		/// <summary>
		/// Whitespace is removed but case is kept. The case-insensitive comparer still matches, so
		/// "Proxy SSL Type" becomes "ProxySSLType", which equals "proxyssltype".
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = Regex.Replace(key,@"\s+", String.Empty);
			// Set to null first, so a false result always comes back with value null.
			value = null;
			bool _b_req = (_comparer.Compare(key, "accesskey") == 0);
			if (_b_req) {
				value = AccessKey;
				return true;
			}
			_b_req = (_comparer.Compare(key, "account") == 0);
			if (_b_req) {
				value = Account;
				return true;
			}
			_b_req = (_comparer.Compare(key, "autocache") == 0);
			if (_b_req) {
				value = AutoCache;
				return true;
			}
			_b_req = (_comparer.Compare(key, "cacheconnection") == 0);
			if (_b_req) {
				value = CacheConnection;
				return true;
			}
			_b_req = (_comparer.Compare(key, "cachelocation") == 0);
			if (_b_req) {
				value = CacheLocation;
				return true;
			}
			_b_req = (_comparer.Compare(key, "cachemetadata") == 0);
			if (_b_req) {
				value = CacheMetadata;
				return true;
			}
			_b_req = (_comparer.Compare(key, "deletepropertyvalue") == 0);
			if (_b_req) {
				value = DeletePropertyValue;
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewallpassword") == 0);
			if (_b_req) {
				value = FirewallPassword;
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewallport") == 0);
			if (_b_req) {
				value = FirewallPort;
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewallserver") == 0);
			if (_b_req) {
				value = FirewallServer;
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewalltype") == 0);
			if (_b_req) {
				value = FirewallType;
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewalluser") == 0);
			if (_b_req) {
				value = FirewallUser;
				return true;
			}
			_b_req = (_comparer.Compare(key, "includedualtable") == 0);
			if (_b_req) {
				value = IncludeDualTable;
				return true;
			}
			_b_req = (_comparer.Compare(key, "limitkeysize") == 0);
			if (_b_req) {
				value = LimitKeySize;
				return true;
			}
			_b_req = (_comparer.Compare(key, "location") == 0);
			if (_b_req) {
				value = Location;
				return true;
			}
			_b_req = (_comparer.Compare(key, "logfile") == 0);
			if (_b_req) {
				value = Logfile;
				return true;
			}
			_b_req = (_comparer.Compare(key, "maptoint") == 0);
			if (_b_req) {
				value = MapToInt;
				return true;
			}
			_b_req = (_comparer.Compare(key, "maptolongvarchar") == 0);
			if (_b_req) {
				value = MapToLongVarchar;
				return true;
			}
			_b_req = (_comparer.Compare(key, "maptowvarchar") == 0);
			if (_b_req) {
				value = MapToWVarchar;
				return true;
			}
			_b_req = (_comparer.Compare(key, "maximumcolumnsize") == 0);
			if (_b_req) {
				value = MaximumColumnSize;
				return true;
			}
			_b_req = (_comparer.Compare(key, "maxlogfilesize") == 0);
			if (_b_req) {
				value = MaxLogFileSize;
				return true;
			}
			_b_req = (_comparer.Compare(key, "offline") == 0);
			if (_b_req) {
				value = Offline;
				return true;
			}
			_b_req = (_comparer.Compare(key, "other") == 0);
			if (_b_req) {
				value = Other;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyauthscheme") == 0);
			if (_b_req) {
				value = ProxyAuthScheme;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyautodetect") == 0);
			if (_b_req) {
				value = ProxyAutoDetect;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxypassword") == 0);
			if (_b_req) {
				value = ProxyPassword;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyport") == 0);
			if (_b_req) {
				value = ProxyPort;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyserver") == 0);
			if (_b_req) {
				value = ProxyServer;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyssltype") == 0);
			if (_b_req) {
				value = ProxySSLType;
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyuser") == 0);
			if (_b_req) {
				value = ProxyUser;
				return true;
			}
			_b_req = (_comparer.Compare(key, "pseudocolumns") == 0);
			if (_b_req) {
				value = PseudoColumns;
				return true;
			}
			_b_req = (_comparer.Compare(key, "querycache") == 0);
			if (_b_req) {
				value = QueryCache;
				return true;
			}
			_b_req = (_comparer.Compare(key, "readonly") == 0);
			if (_b_req) {
				value = Readonly;
				return true;
			}
			_b_req = (_comparer.Compare(key, "rowscandepth") == 0);
			if (_b_req) {
				value = RowScanDepth;
				return true;
			}
			_b_req = (_comparer.Compare(key, "rtk") == 0);
			if (_b_req) {
				value = RTK;
				return true;
			}
			_b_req = (_comparer.Compare(key, "sslcert") == 0);
			if (_b_req) {
				value = SSLCert;
				return true;
			}
			_b_req = (_comparer.Compare(key, "tables") == 0);
			if (_b_req) {
				value = Tables;
				return true;
			}
			_b_req = (_comparer.Compare(key, "timeout") == 0);
			if (_b_req) {
				value = Timeout;
				return true;
			}
			_b_req = (_comparer.Compare(key, "typedetectionscheme") == 0);
			if (_b_req) {
				value = TypeDetectionScheme;
				return true;
			}
			_b_req = (_comparer.Compare(key, "uppercaseidentifiers") == 0);
			if (_b_req) {
				value = UpperCaseIdentifiers;
				return true;
			}
			_b_req = (_comparer.Compare(key, "verbosity") == 0);
			if (_b_req) {
				value = Verbosity;
				return true;
			}
			// Names from the extra-name list are not looked up here, so they also fall through to
			// false.
			return false;
		}

		/// <summary>
		/// Created on first read so that builders without extra options never allocate a
		/// dictionary. Keys are the normalized names produced by TrySetValue.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}
		
		/// <summary>
		/// The list is built on first use: the default names first, then any names taken from the
		/// "UndocumentedProperties" setting. The result is cached for the life of this builder.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
					// Reads the setting through OperationRegistry.SettingsBag.i. A null or empty
					// result adds no names beyond the defaults.
					string _undocumentedPropertiesString = OperationRegistry.SettingsBag.i("UndocumentedProperties");
					if (!String.IsNullOrEmpty(_undocumentedPropertiesString)) {
						// Each string in the array returned by StringHelper.i becomes one
						// candidate name.
						string[] _propertyNames = StringHelper.i(_undocumentedPropertiesString, true, ",");
						for (int i = 0; i < _propertyNames.Length; i++) {
							String _key = _propertyNames[i];
							// Lowercasing and then removing whitespace gives the same form that
							// TrySetValue produces, so "Client Culture" is stored as
							// "clientculture" and Contains can match it.
							string _fixedKey = Regex.Replace(_key.ToLower(),@"\s+", String.Empty);
							_providerUndocumentedPropertyList.Add(_fixedKey);
						}
					}
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// The defaults are already lowercase and space-free. A new List is built on every call, so
		/// additions from the setting never alter the array literal.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			string[] _defaultUndocPropArray = new string[] {"allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout"};
			return new List<string>(_defaultUndocPropArray);
		}
		
		/// <summary>
		/// The key is first reduced to a lowercase, space-free form, so "Auto Cache", "autocache"
		/// and "AUTO CACHE" all match. Flag options go through Convert.ToBoolean: the string "TRUE"
		/// gives true and the integer 1 gives true, but the string "1" throws FormatException.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			key = Regex.Replace(key,@"\s+", String.Empty).ToLowerInvariant();
			bool _b_req = (_comparer.Compare(key, "accesskey") == 0);
			if (_b_req) {
				// Each branch assigns through the public property, so the field and the dictionary
				// entry are updated together. For example, "Proxy Port" with 8080 stores "8080"
				// under "Proxy Port".
				AccessKey = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "account") == 0);
			if (_b_req) {
				Account = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "autocache") == 0);
			if (_b_req) {
				// Convert.ToBoolean of a null object gives false, so assigning null to a flag
				// option sets it to false instead of failing.
				AutoCache = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "cacheconnection") == 0);
			if (_b_req) {
				CacheConnection = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "cachelocation") == 0);
			if (_b_req) {
				CacheLocation = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "cachemetadata") == 0);
			if (_b_req) {
				CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "deletepropertyvalue") == 0);
			if (_b_req) {
				DeletePropertyValue = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewallpassword") == 0);
			if (_b_req) {
				FirewallPassword = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewallport") == 0);
			if (_b_req) {
				FirewallPort = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewallserver") == 0);
			if (_b_req) {
				FirewallServer = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewalltype") == 0);
			if (_b_req) {
				FirewallType = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "firewalluser") == 0);
			if (_b_req) {
				FirewallUser = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "includedualtable") == 0);
			if (_b_req) {
				IncludeDualTable = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "limitkeysize") == 0);
			if (_b_req) {
				LimitKeySize = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "location") == 0);
			if (_b_req) {
				Location = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "logfile") == 0);
			if (_b_req) {
				Logfile = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "maptoint") == 0);
			if (_b_req) {
				MapToInt = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "maptolongvarchar") == 0);
			if (_b_req) {
				MapToLongVarchar = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "maptowvarchar") == 0);
			if (_b_req) {
				MapToWVarchar = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "maximumcolumnsize") == 0);
			if (_b_req) {
				MaximumColumnSize = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "maxlogfilesize") == 0);
			if (_b_req) {
				MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "offline") == 0);
			if (_b_req) {
				Offline = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "other") == 0);
			if (_b_req) {
				Other = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyauthscheme") == 0);
			if (_b_req) {
				ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyautodetect") == 0);
			if (_b_req) {
				ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxypassword") == 0);
			if (_b_req) {
				ProxyPassword = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyport") == 0);
			if (_b_req) {
				ProxyPort = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyserver") == 0);
			if (_b_req) {
				ProxyServer = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyssltype") == 0);
			if (_b_req) {
				ProxySSLType = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "proxyuser") == 0);
			if (_b_req) {
				ProxyUser = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "pseudocolumns") == 0);
			if (_b_req) {
				PseudoColumns = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "querycache") == 0);
			if (_b_req) {
				QueryCache = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "readonly") == 0);
			if (_b_req) {
				Readonly = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "rowscandepth") == 0);
			if (_b_req) {
				RowScanDepth = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "rtk") == 0);
			if (_b_req) {
				RTK = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "sslcert") == 0);
			if (_b_req) {
				SSLCert = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "tables") == 0);
			if (_b_req) {
				Tables = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "timeout") == 0);
			if (_b_req) {
				Timeout = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "typedetectionscheme") == 0);
			if (_b_req) {
				TypeDetectionScheme = Convert.ToString(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "uppercaseidentifiers") == 0);
			if (_b_req) {
				UpperCaseIdentifiers = Convert.ToBoolean(value);
				return true;
			}
			_b_req = (_comparer.Compare(key, "verbosity") == 0);
			if (_b_req) {
				Verbosity = Convert.ToString(value);
				return true;
			}
			// Only reached when no listed option matched, so a listed option always wins over an
			// extra option with the same name. The key here has its spaces removed and is
			// lowercased, so for example "ClientCulture" matches the stored "clientculture".
			_b_req = (ProviderUndocumentedPropertyList.Contains(key));
			if (_b_req) {
				// These values go only into UndocumentedProperties and never into the base
				// dictionary, so they appear in neither ConnectionString nor Keys. Setting the
				// same name again overwrites the earlier value.
				UndocumentedProperties[key] = Convert.ToString(value);
				return true;
			}
			// A false result here makes the indexer setter throw InvalidKeyword.
			return false;
		}
	}
}
