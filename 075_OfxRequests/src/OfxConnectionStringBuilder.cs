/*
 * Builds and parses OFX connection strings as a DbConnectionStringBuilder with a fixed keyword
 * set, keeping each value twice: in a typed backing field and as a string entry in the base
 * dictionary. A property setter writes its field and then calls SetEntry, so both copies agree
 * after a property assignment. Clear and Remove go the other way: they drop base entries and run
 * the per-keyword reset actions from GetResetActions to put fields back to their defaults. The
 * constructor runs Clear before ApplyConnectionString, so every field starts at its default before
 * any parsed value lands. The reset-action list is the keyword registry that Keys, Clear and
 * Remove read, and its defaults match the properties' DefaultValue attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using OfxRequests;

namespace OfxRequests {
	[TypeConverter(typeof(OfxConnectionStringBuilderConverter))]
	[DefaultProperty("OFXUser")]
	partial class OfxConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Typed backing fields, one per keyword. Each getter returns its field directly, so a
		/// value exists here even when the base dictionary holds no entry for the keyword, as right
		/// after Clear.
		/// </summary>
		string accountId;
		string accountType;
		string applicationId;
		string applicationVersion;
		bool autoCache;
		string bankId;
		string brokerId;
		string cacheConnection;
		string cacheLocation;
		bool cacheMetadata;
		string ccNumber;
		string clientUid;
		string fiId;
		string fiOrganizationName;
		string firewallPassword;
		string firewallPort;
		string firewallServer;
		string firewallType;
		string firewallUser;
		string fiUrl;
		bool includeDualTable;
		string limitKeySize;
		string location;
		string logfile;
		bool mapToInt;
		string mapToLongVarchar;
		bool mapToWVarchar;
		string maximumColumnSize;
		string maxLogFileSize;
		bool offline;
		string ofxPassword;
		string ofxUser;
		string ofxVersion;
		string other;
		string proxyAuthScheme;
		bool proxyAutoDetect;
		string proxyPassword;
		string proxyPort;
		string proxyServer;
		string proxySslType;
		string proxyUser;
		string pseudoColumns;
		string queryCache;
		bool readOnly;
		string runtimeKey;
		string sslCert;
		string tables;
		string timeout;
		bool upperCaseIdentifiers;
		string verbosity;
		/// <summary>
		/// Extra keyword/value pairs kept outside the base dictionary. GetCustomProperties creates
		/// it lazily and Clear sets it back to null, so none survive a Clear or a new
		/// ConnectionString.
		/// </summary>
		Dictionary<string, string> customProperties;
		/// <summary>
		/// Lowercased, whitespace-free names. GetUndocumentedProperties fills this once on first
		/// use, and Clear does not reset it.
		/// </summary>
		List<string> undocumentedProperties;
		/// <summary>
		/// Keyword/reset pairs in registration order, built lazily by GetResetActions. Keys, Clear
		/// and Remove all read this list.
		/// </summary>
		List<KeyValuePair<string, Action>> resetActions;
		/// <summary>
		/// Chains with an empty string, which ApplyConnectionString treats the same as null.
		/// </summary>
		public OfxConnectionStringBuilder() :this("") {
		}
		/// <summary>
		/// Cached result of Keys. It is built once from the reset-action keywords and never
		/// rebuilt, since that list does not change after it is built.
		/// </summary>
		ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// Case-insensitive ordinal comparison that Remove uses to match a caller's keyword, so
		/// "account id" finds the "Account Id" entry.
		/// </summary>
		StringComparer comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Clear runs first so each typed field holds its default before any keyword from the
		/// string is applied. GetResetActions builds the reset list on this first call.
		/// </summary>
		public OfxConnectionStringBuilder(string connectionString) {
			Clear();
			ApplyConnectionString(connectionString);
		}
		/// <summary>
		/// Null or empty input is replaced by GetDefaultConnectionString. Assigning
		/// ConnectionString makes the base class clear itself, which runs the Clear override here.
		/// It then routes each parsed pair through the indexer setter, so fields and entries are
		/// rebuilt from the new string.
		/// </summary>
		public void ApplyConnectionString(string connectionString) {
			bool hasValue = !(string.IsNullOrEmpty(connectionString));
			if (!hasValue) {
				ConnectionString = GetDefaultConnectionString();
			}
			else {
				ConnectionString = connectionString;
			}
		}
		/// <summary>
		/// Every property follows one pattern: the setter stores the raw value in its field, then
		/// SetEntry writes the string form under the display keyword, so ConnectionString reflects
		/// the change at once. RefreshProperties.All tells a property grid to re-read all values
		/// after an edit.
		/// </summary>
		[DisplayName("Account Id")]
		[Description("The account number assigned to the account by the financial institution.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string AccountId {
			get {
				string result = accountId;
				return result;
			}
			set {
				accountId = value;
				SetEntry("Account Id", value);
			}
		}
		/// <summary>
		/// AllowedValues lists the choices offered through ValueListConverter, but the setter
		/// stores whatever string it is given. Clear and Remove reset the field to "CHECKING".
		/// </summary>
		[DisplayName("Account Type")]
		[AuthenticationField]
		[Description("Indicates the type of bank account.")]
		[Category("Authentication")]
		[AllowedValues("CHECKING,SAVINGS,MONEYMARKET,LINEOFCREDIT")]
		[TypeConverter(typeof(ValueListConverter))]
		[DefaultValue("CHECKING")]
		[RefreshProperties(RefreshProperties.All)]
		public string AccountType {
			get {
				string result = accountType;
				return result;
			}
			set {
				accountType = value;
				SetEntry("Account Type", value);
			}
		}
		[Description("OFX application identifier.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Application Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string ApplicationId {
			get {
				string result = applicationId;
				return result;
			}
			set {
				applicationId = value;
				SetEntry("Application Id", value);
			}
		}
		[Description("OFX application version string.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Application Version")]
		[RefreshProperties(RefreshProperties.All)]
		public string ApplicationVersion {
			get {
				string result = applicationVersion;
				return result;
			}
			set {
				applicationVersion = value;
				SetEntry("Application Version", value);
			}
		}
		[Description("The AutoCache property controls automatic caching of data.")]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
			get {
				bool result = autoCache;
				return result;
			}
			// The bool is passed to SetEntry as an object, so the stored entry text is "True" or
			// "False".
			set {
				autoCache = value;
				SetEntry("Auto Cache", value);
			}
		}
		[Description("Number that identifies the bank.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Bank Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string BankId {
			get {
				string result = bankId;
				return result;
			}
			set {
				bankId = value;
				SetEntry("Bank Id", value);
			}
		}
		[Description("Unique broker identifier of the financial institution.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Broker Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrokerId {
			get {
				string result = brokerId;
				return result;
			}
			set {
				brokerId = value;
				SetEntry("Broker Id", value);
			}
		}
		[Description("The connection string for the cache database.")]
		[DefaultValue("")]
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection {
			get {
				string result = cacheConnection;
				return result;
			}
			set {
				cacheConnection = value;
				SetEntry("Cache Connection", value);
			}
		}
		[Description("Specifies the path to the cache when caching to a file.")]
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
			get {
				string result = cacheLocation;
				return result;
			}
			set {
				cacheLocation = value;
				SetEntry("Cache Location", value);
			}
		}
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
			get {
				bool result = cacheMetadata;
				return result;
			}
			set {
				cacheMetadata = value;
				SetEntry("Cache Metadata", value);
			}
		}
		[Description("Credit card number.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("CC Number")]
		[RefreshProperties(RefreshProperties.All)]
		public string CcNumber {
			get {
				string result = ccNumber;
				return result;
			}
			set {
				ccNumber = value;
				SetEntry("CC Number", value);
			}
		}
		[Description("Unique ID identifying OFX Client.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Client UID")]
		[RefreshProperties(RefreshProperties.All)]
		public string ClientUid {
			get {
				string result = clientUid;
				return result;
			}
			set {
				clientUid = value;
				SetEntry("Client UID", value);
			}
		}
		[Description("Financial institution identifier.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("FI Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string FiId {
			get {
				string result = fiId;
				return result;
			}
			set {
				fiId = value;
				SetEntry("FI Id", value);
			}
		}
		[Description("Financial institution organization name.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("FI Organization Name")]
		[RefreshProperties(RefreshProperties.All)]
		public string FiOrganizationName {
			get {
				string result = fiOrganizationName;
				return result;
			}
			set {
				fiOrganizationName = value;
				SetEntry("FI Organization Name", value);
			}
		}
		/// <summary>
		/// PasswordPropertyText makes a property grid mask the value. The text itself is still held
		/// in the field and in the base entry like any other keyword.
		/// </summary>
		[Description("A password, if authentication is required to connect through a firewall.")]
		[Category("Firewall")]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		[DisplayName("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPassword {
			get {
				string result = firewallPassword;
				return result;
			}
			set {
				firewallPassword = value;
				SetEntry("Firewall Password", value);
			}
		}
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPort {
			get {
				string result = firewallPort;
				return result;
			}
			set {
				firewallPort = value;
				SetEntry("Firewall Port", value);
			}
		}
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer {
			get {
				string result = firewallServer;
				return result;
			}
			set {
				firewallServer = value;
				SetEntry("Firewall Server", value);
			}
		}
		/// <summary>
		/// Resets to "NONE", matching its DefaultValue, unlike the other firewall fields, which
		/// reset to an empty string.
		/// </summary>
		[Description("The type of firewall to connect through.")]
		[AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[Category("Firewall")]
		[DefaultValue("NONE")]
		[DisplayName("Firewall Type")]
		[TypeConverter(typeof(ValueListConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType {
			get {
				string result = firewallType;
				return result;
			}
			set {
				firewallType = value;
				SetEntry("Firewall Type", value);
			}
		}
		[Description("The user name to authenticate with the firewall.")]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser {
			get {
				string result = firewallUser;
				return result;
			}
			set {
				firewallUser = value;
				SetEntry("Firewall User", value);
			}
		}
		[Description("URL of the financial institution.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("FI Url")]
		[RefreshProperties(RefreshProperties.All)]
		public string FiUrl {
			get {
				string result = fiUrl;
				return result;
			}
			set {
				fiUrl = value;
				SetEntry("FI Url", value);
			}
		}
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable {
			get {
				bool result = includeDualTable;
				return result;
			}
			set {
				includeDualTable = value;
				SetEntry("Include Dual Table", value);
			}
		}
		/// <summary>
		/// Numeric settings like this one are kept as strings. The default is the text "255", and
		/// nothing in this class parses it.
		/// </summary>
		[Description("The maximum length of a primary key column.")]
		[Category("")]
		[DefaultValue("255")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string LimitKeySize {
			get {
				string result = limitKeySize;
				return result;
			}
			set {
				limitKeySize = value;
				SetEntry("Limit Key Size", value);
			}
		}
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(DirectoryPathEditor), typeof(UITypeEditor))]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string Location {
			get {
				string result = location;
				return result;
			}
			set {
				location = value;
				SetEntry("Location", value);
			}
		}
		[Description("A path to the log file.")]
		[Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
		[Category("Logging")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		public string Logfile {
			get {
				string result = logfile;
				return result;
			}
			set {
				logfile = value;
				SetEntry("Logfile", value);
			}
		}
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt {
			get {
				bool result = mapToInt;
				return result;
			}
			set {
				mapToInt = value;
				SetEntry("Map To Int", value);
			}
		}
		/// <summary>
		/// The default is the text "-1", both in DefaultValue and in the reset action.
		/// </summary>
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[Category("")]
		[DefaultValue("-1")]
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		public string MapToLongVarchar {
			get {
				string result = mapToLongVarchar;
				return result;
			}
			set {
				mapToLongVarchar = value;
				SetEntry("Map To Long Varchar", value);
			}
		}
		/// <summary>
		/// One of only two boolean keywords whose default is true; the other is ProxyAutoDetect.
		/// </summary>
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[Category("")]
		[DefaultValue(true)]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar {
			get {
				bool result = mapToWVarchar;
				return result;
			}
			set {
				mapToWVarchar = value;
				SetEntry("Map To WVarchar", value);
			}
		}
		[Description("The maximum column size.")]
		[Category("")]
		[DefaultValue("16000")]
		[DisplayName("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaximumColumnSize {
			get {
				string result = maximumColumnSize;
				return result;
			}
			set {
				maximumColumnSize = value;
				SetEntry("Maximum Column Size", value);
			}
		}
		/// <summary>
		/// Kept as raw text such as "10MB"; this class does no unit parsing.
		/// </summary>
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[Category("Logging")]
		[DefaultValue("")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize {
			get {
				string result = maxLogFileSize;
				return result;
			}
			set {
				maxLogFileSize = value;
				SetEntry("Max Log File Size", value);
			}
		}
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline {
			get {
				bool result = offline;
				return result;
			}
			set {
				offline = value;
				SetEntry("Offline", value);
			}
		}
		[Description("The password used to connect to the OFX server.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("OFX Password")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string OfxPassword {
			get {
				string result = ofxPassword;
				return result;
			}
			set {
				ofxPassword = value;
				SetEntry("OFX Password", value);
			}
		}
		[Description("The username used to connect to the OFX server.")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("OFX User")]
		[RefreshProperties(RefreshProperties.All)]
		public string OfxUser {
			get {
				string result = ofxUser;
				return result;
			}
			set {
				ofxUser = value;
				SetEntry("OFX User", value);
			}
		}
		/// <summary>
		/// DefaultValue and the reset action both give "102", the first of the listed versions.
		/// </summary>
		[Description("OFX API version used for all requests to the financial institution server.")]
		[AllowedValues("102,103,200,201,203,210,211")]
		[AuthenticationField]
		[Category("Authentication")]
		[DefaultValue("102")]
		[DisplayName("OFX Version")]
		[TypeConverter(typeof(ValueListConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string OfxVersion {
			get {
				string result = ofxVersion;
				return result;
			}
			set {
				ofxVersion = value;
				SetEntry("OFX Version", value);
			}
		}
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Other")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other {
			get {
				string result = other;
				return result;
			}
			set {
				other = value;
				SetEntry("Other", value);
			}
		}
		/// <summary>
		/// DefaultValue and the reset action are both the empty string.
		/// </summary>
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Auth Scheme")]
		[TypeConverter(typeof(ValueListConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme {
			get {
				string result = proxyAuthScheme;
				return result;
			}
			set {
				proxyAuthScheme = value;
				SetEntry("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// Defaults to true, so after Clear the getter reports true even though the base dictionary
		/// holds no entry for this keyword.
		/// </summary>
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[Category("Proxy")]
		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get {
				bool result = proxyAutoDetect;
				return result;
			}
			set {
				proxyAutoDetect = value;
				SetEntry("Proxy Auto Detect", value);
			}
		}
		[Description("A password, if authenticating with a proxy server.")]
		[Category("Proxy")]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPassword {
			get {
				string result = proxyPassword;
				return result;
			}
			set {
				proxyPassword = value;
				SetEntry("Proxy Password", value);
			}
		}
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPort {
			get {
				string result = proxyPort;
				return result;
			}
			set {
				proxyPort = value;
				SetEntry("Proxy Port", value);
			}
		}
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer {
			get {
				string result = proxyServer;
				return result;
			}
			set {
				proxyServer = value;
				SetEntry("Proxy Server", value);
			}
		}
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy SSL Type")]
		[TypeConverter(typeof(ValueListConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxySslType {
			get {
				string result = proxySslType;
				return result;
			}
			set {
				proxySslType = value;
				SetEntry("Proxy SSL Type", value);
			}
		}
		[Description("A user name, if authentication is to be used for the proxy.")]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser {
			get {
				string result = proxyUser;
				return result;
			}
			set {
				proxyUser = value;
				SetEntry("Proxy User", value);
			}
		}
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns {
			get {
				string result = pseudoColumns;
				return result;
			}
			set {
				pseudoColumns = value;
				SetEntry("Pseudo Columns", value);
			}
		}
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Query Cache")]
		[RefreshProperties(RefreshProperties.All)]
		public string QueryCache {
			get {
				string result = queryCache;
				return result;
			}
			set {
				queryCache = value;
				SetEntry("Query Cache", value);
			}
		}
		/// <summary>
		/// The keyword is "Readonly", which differs in case from the property name. Lookups by
		/// keyword must use that spelling, though Remove and the base dictionary ignore case.
		/// </summary>
		[Description("You can use this property to enforce read-only access to OFX from the provider.")]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ReadOnly {
			get {
				bool result = readOnly;
				return result;
			}
			set {
				readOnly = value;
				SetEntry("Readonly", value);
			}
		}
		/// <summary>
		/// Stored under the short keyword "RTK", so Keys and ConnectionString show "RTK" rather
		/// than the property name.
		/// </summary>
		[Description("The runtime key used for licensing.")]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		public string RuntimeKey {
			get {
				string result = runtimeKey;
				return result;
			}
			set {
				runtimeKey = value;
				SetEntry("RTK", value);
			}
		}
		/// <summary>
		/// MultilineStringEditor gives a property grid a multi-line text box, so the value may span
		/// several lines in one string.
		/// </summary>
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("SSL Cert")]
		[RefreshProperties(RefreshProperties.All)]
		public string SslCert {
			get {
				string result = sslCert;
				return result;
			}
			set {
				sslCert = value;
				SetEntry("SSL Cert", value);
			}
		}
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables {
			get {
				string result = tables;
				return result;
			}
			set {
				tables = value;
				SetEntry("Tables", value);
			}
		}
		/// <summary>
		/// The lowercase form "timeout" also appears in the default undocumented-property list.
		/// </summary>
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[Category("")]
		[DefaultValue("60")]
		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public string Timeout {
			get {
				string result = timeout;
				return result;
			}
			set {
				timeout = value;
				SetEntry("Timeout", value);
			}
		}
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers {
			get {
				bool result = upperCaseIdentifiers;
				return result;
			}
			set {
				upperCaseIdentifiers = value;
				SetEntry("Upper Case Identifiers", value);
			}
		}
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[Category("Logging")]
		[DefaultValue("1")]
		[DisplayName("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
			get {
				string result = verbosity;
				return result;
			}
			set {
				verbosity = value;
				SetEntry("Verbosity", value);
			}
		}
		/// <summary>
		/// Reads go through TryGetValue and throw an ArgumentException when the keyword is not
		/// found. Writes go through TrySetProperty and throw the same kind of exception when it
		/// returns false.
		/// </summary>
		public override object this[string keyword] {
			get {
				object value = null;
				object result;
				bool missing = !TryGetValue(keyword, out value);
				if (!missing) {
					result = value;
				}
				else {
					throw CreateKeywordNotSupportedException(keyword);
				}
				return result;
			}
			set {
				bool applied = TrySetProperty(keyword, value);
				if (!applied) {
					throw CreateKeywordNotSupportedException(keyword);
				}
			}
		}
		/// <summary>
		/// Empties the base dictionary, then runs every reset action so the fields return to their
		/// defaults. Reset actions do not call SetEntry, so afterwards the getters report defaults
		/// while the base dictionary stays empty.
		/// </summary>
		public override void Clear() {
			base.Clear();
			foreach (KeyValuePair<string, Action> entry in GetResetActions()) {
				entry.Value();
			}
			// Dropped here; the next GetCustomProperties call re-creates it empty.
			customProperties = null;
		}
		/// <summary>
		/// Always lists the 50 registered keywords in registration order, from "Account Id" to
		/// "Verbosity", regardless of what the base dictionary holds. Custom properties are not
		/// included.
		/// </summary>
		public override ICollection Keys {
			get {
				if (keys == null) {
					List<string> names = new List<string>();
					foreach (KeyValuePair<string, Action> entry in GetResetActions()) {
						names.Add(entry.Key);
					}
					// ToArray copies the names, so the read-only collection does not share the
					// temporary list.
					keys = new ReadOnlyCollection<string>(names.ToArray());
				}
				return keys;
			}
		}
		/// <summary>
		/// Only registered keywords can be removed; an unknown one returns false without touching
		/// the base dictionary. For a known keyword the base entry must exist. Removing a set
		/// "Account Type" deletes the entry and resets the field to "CHECKING". If the entry is
		/// absent, the method returns false and the field keeps its value.
		/// </summary>
		public override bool Remove(string keyword) {
			foreach (KeyValuePair<string, Action> entry in GetResetActions()) {
				if (comparer.Compare(keyword, entry.Key) == 0) {
					if (!base.Remove(keyword)) {
						return false;
					}
					entry.Value();
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Builds the registry on first call. Each lambda sets a field to the same default its
		/// DefaultValue attribute declares. This order is the order Keys reports and Remove scans.
		/// </summary>
		List<KeyValuePair<string, Action>> GetResetActions() {
			if (resetActions == null) {
				resetActions = new List<KeyValuePair<string, Action>>();
				AddResetAction("Account Id", () => accountId = "");
				AddResetAction("Account Type", () => accountType = "CHECKING");
				AddResetAction("Application Id", () => applicationId = "");
				AddResetAction("Application Version", () => applicationVersion = "");
				AddResetAction("Auto Cache", () => autoCache = false);
				AddResetAction("Bank Id", () => bankId = "");
				AddResetAction("Broker Id", () => brokerId = "");
				AddResetAction("Cache Connection", () => cacheConnection = "");
				AddResetAction("Cache Location", () => cacheLocation = "");
				AddResetAction("Cache Metadata", () => cacheMetadata = false);
				AddResetAction("CC Number", () => ccNumber = "");
				AddResetAction("Client UID", () => clientUid = "");
				AddResetAction("FI Id", () => fiId = "");
				AddResetAction("FI Organization Name", () => fiOrganizationName = "");
				AddResetAction("Firewall Password", () => firewallPassword = "");
				AddResetAction("Firewall Port", () => firewallPort = "");
				AddResetAction("Firewall Server", () => firewallServer = "");
				AddResetAction("Firewall Type", () => firewallType = "NONE");
				AddResetAction("Firewall User", () => firewallUser = "");
				AddResetAction("FI Url", () => fiUrl = "");
				AddResetAction("Include Dual Table", () => includeDualTable = false);
				AddResetAction("Limit Key Size", () => limitKeySize = "255");
				AddResetAction("Location", () => location = "");
				AddResetAction("Logfile", () => logfile = "");
				AddResetAction("Map To Int", () => mapToInt = false);
				AddResetAction("Map To Long Varchar", () => mapToLongVarchar = "-1");
				AddResetAction("Map To WVarchar", () => mapToWVarchar = true);
				AddResetAction("Maximum Column Size", () => maximumColumnSize = "16000");
				AddResetAction("Max Log File Size", () => maxLogFileSize = "");
				AddResetAction("Offline", () => offline = false);
				AddResetAction("OFX Password", () => ofxPassword = "");
				AddResetAction("OFX User", () => ofxUser = "");
				AddResetAction("OFX Version", () => ofxVersion = "102");
				AddResetAction("Other", () => other = "");
				AddResetAction("Proxy Auth Scheme", () => proxyAuthScheme = "");
				AddResetAction("Proxy Auto Detect", () => proxyAutoDetect = true);
				AddResetAction("Proxy Password", () => proxyPassword = "");
				AddResetAction("Proxy Port", () => proxyPort = "");
				AddResetAction("Proxy Server", () => proxyServer = "");
				AddResetAction("Proxy SSL Type", () => proxySslType = "");
				AddResetAction("Proxy User", () => proxyUser = "");
				AddResetAction("Pseudo Columns", () => pseudoColumns = "");
				AddResetAction("Query Cache", () => queryCache = "");
				AddResetAction("Readonly", () => readOnly = false);
				AddResetAction("RTK", () => runtimeKey = "");
				AddResetAction("SSL Cert", () => sslCert = "");
				AddResetAction("Tables", () => tables = "");
				AddResetAction("Timeout", () => timeout = "60");
				AddResetAction("Upper Case Identifiers", () => upperCaseIdentifiers = false);
				AddResetAction("Verbosity", () => verbosity = "1");
			}
			return resetActions;
		}
		/// <summary>
		/// Requires resetActions to exist already; only GetResetActions calls it, after creating
		/// the list.
		/// </summary>
		void AddResetAction(string keyword, Action reset) {
			resetActions.Add(new KeyValuePair<string, Action>(keyword, reset));
		}
		/// <summary>
		/// Returns the exception rather than throwing it; both indexer accessors throw it
		/// themselves. The keyword is passed as the single argument for the {0} slot to
		/// MessageFormatter.Format.
		/// </summary>
		Exception CreateKeywordNotSupportedException(string keyword) {
			string format = "Keyword not supported: '{0}'";
			Exception result;
			object[] args = new object[1];
			args[0] = keyword;
			result = new ArgumentException(MessageFormatter.Format(format, args));
			return result;
		}
		/// <summary>
		/// Stores every value as text. Convert.ToString turns a bool into "True" or "False" and a
		/// null object into an empty string. So assigning null to a string property leaves the
		/// field null while the base entry holds an empty string.
		/// </summary>
		void SetEntry(string keyword, object value) {
			base[keyword] = System.Convert.ToString(value);
		}
		/// <summary>
		/// Creates the dictionary on first request and returns the same instance afterwards, so
		/// callers add to it in place. After Clear, a fresh empty one is made.
		/// </summary>
		internal Dictionary<string, string> GetCustomProperties() {
			Dictionary<string, string> result;
			bool exists = !(customProperties == null);
			if (!exists) {
				customProperties = new Dictionary<string, string>();
			}
			result = customProperties;
			return result;
		}
		/// <summary>
		/// Computed once per instance. The default list is extended by the comma-separated names in
		/// the UndocumentedProperties setting, each lowercased with all whitespace removed, so "Max
		/// Rows" becomes "maxrows". Names are appended without a duplicate check, so "Timeout" in
		/// the setting adds a second "timeout".
		/// </summary>
		List<string> GetUndocumentedProperties() {
			if (undocumentedProperties == null) {
				undocumentedProperties = GetDefaultUndocumentedProperties();
				string setting = OfxModuleRegistry.Settings.GetValue("UndocumentedProperties");
				// A missing or empty setting leaves only the defaults.
				if (!string.IsNullOrEmpty(setting)) {
					foreach (string name in StringUtil.Split(setting, true, ",")) {
						undocumentedProperties.Add(Regex.Replace(name.ToLower(), "\\s+", string.Empty));
					}
				}
			}
			return undocumentedProperties;
		}
		/// <summary>
		/// Returns a new list on each call, so the names GetUndocumentedProperties appends stay
		/// with the instance that asked. Each default is already lowercase with no spaces, the same
		/// form the setting names are normalized to.
		/// </summary>
		static List<string> GetDefaultUndocumentedProperties() {
			List<string> result;
			result = new List<string>(new string[] {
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
			});
			return result;
		}
	}
}
