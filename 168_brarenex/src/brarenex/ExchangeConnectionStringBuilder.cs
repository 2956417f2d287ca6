/*
 * Holds the settings for an Exchange data connection as typed properties and keeps them mirrored
 * into the keyword dictionary of the base DbConnectionStringBuilder. Each property setter writes
 * its backing field and then stores the value as text under the property's display name, so the
 * field and the dictionary entry change together. Clear, the constructors and Remove restore the
 * fields to the same defaults that the DefaultValue attributes declare, while the base dictionary
 * holds only keywords that were actually assigned. Reads through the indexer look in that
 * dictionary first and fall back to reflection over DisplayName, so an unset but supported keyword
 * still returns its default. A separate, lazily built list collects extra keyword names from a
 * fixed default set plus a configured value.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;

namespace brarenex {
	[TypeConverter(typeof(Oa))]
	[DefaultProperty("User")]
	partial class ExchangeConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Delegates with an empty string, which SetConnectionString replaces with
		/// GetDefaultConnectionString, so a builder made this way starts from a connection string
		/// holding only Offline.
		/// </summary>
		public ExchangeConnectionStringBuilder() : this("") {}

		#region Constructors
		/// <summary>
		/// Clear runs first so every backing field holds its default and the base dictionary is
		/// empty before SetConnectionString applies the incoming text; GetDefaultConnectionString
		/// depends on this, because it reads the Offline field.
		/// </summary>
		public ExchangeConnectionStringBuilder(string connectionString) {
			Clear();
			SetConnectionString(connectionString);
		}

		/// <summary>
		/// Null and empty input are treated the same and replaced by the default string. Any other
		/// text goes to the base ConnectionString setter, which parses it, calls the overridden
		/// Clear (resetting every field to its default) and then assigns each parsed pair through
		/// this class's indexer. Calling this again on an existing builder therefore drops earlier
		/// settings rather than merging with them, and malformed text raises ArgumentException from
		/// the base parser.
		/// </summary>
		public void SetConnectionString(string connectionString) {
			if (String.IsNullOrEmpty(connectionString)) {
				ConnectionString = GetDefaultConnectionString();
			} else {
				ConnectionString = connectionString;
			}
		}

		/// <summary>
		/// String.Format renders the bool with its ToString form, so right after Clear this yields
		/// "Offline=False"; if Offline was set to true beforehand, it yields "Offline=True".
		/// </summary>
		public string GetDefaultConnectionString() {
			string connectionString = String.Format(@"Offline={0}", Offline);
			return connectionString;
		}

		#endregion

		#region Properties
		/// <summary>
		/// Every property below follows this pattern: the getter returns the backing field, and the
		/// setter writes the field first and then mirrors the value into the base dictionary
		/// through SetValue. The keyword passed to SetValue must match the DisplayName attribute
		/// and the entry in Keys and Remove exactly, because the indexer fallback finds properties
		/// by DisplayName and Remove matches keywords by name. The setter itself does not check the
		/// value against the choices listed in the OC attribute.
		/// </summary>
		[TypeConverter(typeof(Od))]
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Authentication")]
		[OC("NTLM,BASIC,DIGEST,NONE,NEGOTIATE,KERBEROSDELEGATION")]
		[Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, and KERBEROSDELEGATION.")]
		[DefaultValue("BASIC")]
		[DisplayName("Auth Scheme")]
		public string AuthScheme {
			get{ return authScheme; }
			set { authScheme = value; SetValue("Auth Scheme", value); }
		}
		string authScheme;

		/// <summary>
		/// Bool properties reach the dictionary as "True" or "False" because SetValue converts them
		/// with Convert.ToString; Clear sets this one to false explicitly, matching its
		/// DefaultValue.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[DefaultValue(false)]
		[DisplayName("Auto Cache")]
		public bool AutoCache {
			get{ return autoCache; }
			set { autoCache = value; SetValue("Auto Cache", value); }
		}
		bool autoCache;

		/// <summary>
		/// Assigning null leaves the field null but stores an empty string in the dictionary, since
		/// Convert.ToString of a null object returns String.Empty; the same holds for every string
		/// property here.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[Description("The connection string for the cache database.")]
		[DefaultValue("")]
		[DisplayName("Cache Connection")]
		public string CacheConnection {
			get{ return cacheConnection; }
			set { cacheConnection = value; SetValue("Cache Connection", value); }
		}
		string cacheConnection;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DefaultValue("")]
		[DisplayName("Cache Location")]
		public string CacheLocation {
			get{ return cacheLocation; }
			set { cacheLocation = value; SetValue("Cache Location", value); }
		}
		string cacheLocation;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		public bool CacheMetadata {
			get{ return cacheMetadata; }
			set { cacheMetadata = value; SetValue("Cache Metadata", value); }
		}
		bool cacheMetadata;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]
		[PasswordPropertyText(true)]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[DefaultValue("")]
		[DisplayName("Firewall Password")]
		public string FirewallPassword {
			get{ return firewallPassword; }
			set { firewallPassword = value; SetValue("Firewall Password", value); }
		}
		string firewallPassword;

		/// <summary>
		/// Kept as text rather than a number. The setter does no parsing, so a non-numeric port is
		/// stored exactly as given.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[DefaultValue("")]
		[DisplayName("Firewall Port")]
		public string FirewallPort {
			get{ return firewallPort; }
			set { firewallPort = value; SetValue("Firewall Port", value); }
		}
		string firewallPort;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		public string FirewallServer {
			get{ return firewallServer; }
			set { firewallServer = value; SetValue("Firewall Server", value); }
		}
		string firewallServer;

		/// <summary>
		/// Clear and Remove both reset this to "NONE", the same value as its DefaultValue
		/// attribute.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]
		[TypeConverter(typeof(Od))]
		[OC("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[Description("The type of firewall to connect through.")]
		[DefaultValue("NONE")]
		[DisplayName("Firewall Type")]
		public string FirewallType {
			get{ return firewallType; }
			set { firewallType = value; SetValue("Firewall Type", value); }
		}
		string firewallType;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]
		[Description("The user name to authenticate with the firewall.")]
		[DefaultValue("")]
		[DisplayName("Firewall User")]
		public string FirewallUser {
			get{ return firewallUser; }
			set { firewallUser = value; SetValue("Firewall User", value); }
		}
		string firewallUser;

		/// <summary>
		/// The "PrincipalName" default appears in the DefaultValue attribute, in Clear and in
		/// Remove; a change to the default has to be made in all three places, or the property grid
		/// and the reset paths will disagree.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[TypeConverter(typeof(Od))]
		[OC("PrincipalName,SID,PrimarySmtpAddress,SmtpAddress")]
		[Description("The type of identifier to use with impersonation while sending requests to the Exchange site.")]
		[DefaultValue("PrincipalName")]
		[DisplayName("Impersonation Type")]
		public string ImpersonationType {
			get{ return impersonationType; }
			set { impersonationType = value; SetValue("Impersonation Type", value); }
		}
		string impersonationType;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The user to impersonate while sending requests to the Exchange site.")]
		[DefaultValue("")]
		[DisplayName("Impersonation User")]
		public string ImpersonationUser {
			get{ return impersonationUser; }
			set { impersonationUser = value; SetValue("Impersonation User", value); }
		}
		string impersonationUser;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValue(false)]
		[DisplayName("Include Dual Table")]
		public bool IncludeDualTable {
			get{ return includeDualTable; }
			set { includeDualTable = value; SetValue("Include Dual Table", value); }
		}
		bool includeDualTable;

		/// <summary>
		/// A numeric limit held as the string "255". Nothing converts it here, so any text is
		/// accepted and mirrored unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The maximum length of a primary key column.")]
		[DefaultValue("255")]
		[DisplayName("Limit Key Size")]
		public string LimitKeySize {
			get{ return limitKeySize; }
			set { limitKeySize = value; SetValue("Limit Key Size", value); }
		}
		string limitKeySize;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Schema")]
		[Editor(typeof(Ow), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DefaultValue("")]
		[DisplayName("Location")]
		public string Location {
			get{ return location; }
			set { location = value; SetValue("Location", value); }
		}
		string location;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[Editor(typeof(OO), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("A path to the log file.")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		public string Logfile {
			get{ return logfile; }
			set { logfile = value; SetValue("Logfile", value); }
		}
		string logfile;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[DefaultValue(false)]
		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		public bool MapToInt {
			get{ return mapToInt; }
			set { mapToInt = value; SetValue("Map To Int", value); }
		}
		bool mapToInt;

		/// <summary>
		/// The default "-1" is a string, not an int; Clear and Remove restore that exact text.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValue("-1")]
		[DisplayName("Map To Long Varchar")]
		public string MapToLongVarchar {
			get{ return mapToLongVarchar; }
			set { mapToLongVarchar = value; SetValue("Map To Long Varchar", value); }
		}
		string mapToLongVarchar;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[DefaultValue(true)]
		[DisplayName("Map To WVarchar")]
		public bool MapToWVarchar {
			get{ return mapToWVarchar; }
			set { mapToWVarchar = value; SetValue("Map To WVarchar", value); }
		}
		bool mapToWVarchar;

		/// <summary>
		/// Default "16000" kept as text, reset in Clear and Remove the same way as the other
		/// numeric-looking string settings.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The maximum column size.")]
		[DefaultValue("16000")]
		[DisplayName("Maximum Column Size")]
		public string MaximumColumnSize {
			get{ return maximumColumnSize; }
			set { maximumColumnSize = value; SetValue("Maximum Column Size", value); }
		}
		string maximumColumnSize;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("")]
		[DisplayName("Max Log File Size")]
		public string MaxLogFileSize {
			get{ return maxLogFileSize; }
			set { maxLogFileSize = value; SetValue("Max Log File Size", value); }
		}
		string maxLogFileSize;

		/// <summary>
		/// GetDefaultConnectionString reads only this field, so its value at the moment that method
		/// runs is the single setting the default connection string carries.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DefaultValue(false)]
		[DisplayName("Offline")]
		public bool Offline {
			get{ return offline; }
			set { offline = value; SetValue("Offline", value); }
		}
		bool offline;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[DefaultValue("")]
		[DisplayName("Other")]
		public string Other {
			get{ return other; }
			set { other = value; SetValue("Other", value); }
		}
		string other;

		/// <summary>
		/// Stored as text with default "1000"; the setter performs no range or format check.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The number of results to return per page of data retrieved from the Exchange server.")]
		[DefaultValue("1000")]
		[DisplayName("Page Size")]
		public string PageSize {
			get{ return pageSize; }
			set { pageSize = value; SetValue("Page Size", value); }
		}
		string pageSize;

		/// <summary>
		/// PasswordPropertyText masks the value in a property grid, but the setter still copies the
		/// plain value into the base dictionary like any other keyword.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Authentication")]
		[Description("The password used to authenticate to the Exchange site.")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[DisplayName("Password")]
		[Oj]
		public string Password {
			get{ return password; }
			set { password = value; SetValue("Password", value); }
		}
		string password;

		/// <summary>
		/// Defaults to "Exchange_Online" in Clear and Remove, matching the DefaultValue attribute;
		/// the OC attribute lists the other accepted names.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Authentication")]
		[Description("The Platform associated with the Exchange server.")]
		[TypeConverter(typeof(Od))]
		[OC("Exchange2007,Exchange2007_SP1,Exchange2010,Exchange2010_SP1,Exchange2010_SP2,Exchange2013,Exchange2013_SP1,Exchange_Online")]
		[DefaultValue("Exchange_Online")]
		[DisplayName("Platform")]
		[Oj]
		public string Platform {
			get{ return platform; }
			set { platform = value; SetValue("Platform", value); }
		}
		string platform;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[TypeConverter(typeof(Od))]
		[OC("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[DefaultValue("")]
		[DisplayName("Proxy Auth Scheme")]
		public string ProxyAuthScheme {
			get{ return proxyAuthScheme; }
			set { proxyAuthScheme = value; SetValue("Proxy Auth Scheme", value); }
		}
		string proxyAuthScheme;

		/// <summary>
		/// One of the few bool settings whose default is true; Clear and Remove both restore true,
		/// so removing the keyword turns auto-detection back on rather than off.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect {
			get{ return proxyAutoDetect; }
			set { proxyAutoDetect = value; SetValue("Proxy Auto Detect", value); }
		}
		bool proxyAutoDetect;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[PasswordPropertyText(true)]
		[Description("A password, if authenticating with a proxy server.")]
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		public string ProxyPassword {
			get{ return proxyPassword; }
			set { proxyPassword = value; SetValue("Proxy Password", value); }
		}
		string proxyPassword;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DefaultValue("")]
		[DisplayName("Proxy Port")]
		public string ProxyPort {
			get{ return proxyPort; }
			set { proxyPort = value; SetValue("Proxy Port", value); }
		}
		string proxyPort;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		public string ProxyServer {
			get{ return proxyServer; }
			set { proxyServer = value; SetValue("Proxy Server", value); }
		}
		string proxyServer;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[TypeConverter(typeof(Od))]
		[OC("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[DefaultValue("")]
		[DisplayName("Proxy SSL Type")]
		public string ProxySSLType {
			get{ return proxySSLType; }
			set { proxySSLType = value; SetValue("Proxy SSL Type", value); }
		}
		string proxySSLType;

		/// <summary>
		/// Uses an explicit this qualifier, but it behaves the same as the other properties: field
		/// first, then the dictionary.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[DefaultValue("")]
		[DisplayName("Proxy User")]
		public string ProxyUser {
			get{ return this.proxyUser; }
			set { this.proxyUser = value; SetValue("Proxy User", value); }
		}
		string proxyUser;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		public string PseudoColumns {
			get{ return pseudoColumns; }
			set { pseudoColumns = value; SetValue("Pseudo Columns", value); }
		}
		string pseudoColumns;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DefaultValue("")]
		[DisplayName("Query Cache")]
		public string QueryCache {
			get{ return queryCache; }
			set { queryCache = value; SetValue("Query Cache", value); }
		}
		string queryCache;

		/// <summary>
		/// The backing field is isReadonly, while the keyword and DisplayName are "Readonly"; the
		/// indexer fallback and Remove match on the keyword, not the field name.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("You can use this property to enforce read-only access to Exchange from the provider.")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		public bool Readonly {
			get{ return isReadonly; }
			set { isReadonly = value; SetValue("Readonly", value); }
		}
		bool isReadonly;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The runtime key used for licensing.")]
		[DefaultValue("")]
		[DisplayName("RTK")]
		public string RTK {
			get{ return rtk; }
			set { rtk = value; SetValue("RTK", value); }
		}
		string rtk;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Authentication")]
		[Description("The address of the Exchange server to which you are connecting.")]
		[DefaultValue("")]
		[DisplayName("Server")]
		[Oj]
		public string Server {
			get{ return server; }
			set { server = value; SetValue("Server", value); }
		}
		string server;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[DefaultValue("")]
		[DisplayName("SSL Cert")]
		public string SSLCert {
			get{ return sslCert; }
			set { sslCert = value; SetValue("SSL Cert", value); }
		}
		string sslCert;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Schema")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		public string Tables {
			get{ return tables; }
			set { tables = value; SetValue("Tables", value); }
		}
		string tables;

		/// <summary>
		/// Default "60" is set as text in Clear and Remove. The undocumented list also contains
		/// "timeout"; that list is separate and does not change this property.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DefaultValue("60")]
		[DisplayName("Timeout")]
		public string Timeout {
			get{ return timeout; }
			set { timeout = value; SetValue("Timeout", value); }
		}
		string timeout;

		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		[DisplayName("Upper Case Identifiers")]
		public bool UpperCaseIdentifiers {
			get{ return upperCaseIdentifiers; }
			set { upperCaseIdentifiers = value; SetValue("Upper Case Identifiers", value); }
		}
		bool upperCaseIdentifiers;

		/// <summary>
		/// The class-level DefaultProperty attribute names this property.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Authentication")]
		[Description("The user who is authenticating to the Exchange site.")]
		[DefaultValue("")]
		[DisplayName("User")]
		[Oj]
		public string User {
			get{ return user; }
			set { user = value; SetValue("User", value); }
		}
		string user;

		/// <summary>
		/// Last of the typed settings; Keys lists each setting's display name in the same order the
		/// properties are declared.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DefaultValue("1")]
		[DisplayName("Verbosity")]
		public string Verbosity {
			get{ return verbosity; }
			set { verbosity = value; SetValue("Verbosity", value); }
		}
		string verbosity;
		#endregion

		#region DbConnectionStringBuilder overrides
		/// <summary>
		/// On read, the base TryGetValue answers first for keywords already in the dictionary,
		/// whose keys are compared case-insensitively. Otherwise TryGetFieldValue reads the
		/// matching typed property. For example, this["timeout"] on a fresh builder returns "60"
		/// from the field even though the dictionary has no Timeout entry. A keyword matching
		/// neither raises ArgumentException.
		/// </summary>
		public override object this[string keyword] {
			get {
				object value = null;
				if (TryGetValue(keyword, out value) || TryGetFieldValue(keyword, out value)) {
					return value;
				} else {
					throw KeywordNotSupported(keyword);
				}
			}
			// Storing is left entirely to r. When it returns false, the same ArgumentException as
			// for an unknown keyword on read is thrown, so a failed write never passes silently.
			set {
				if (!r(keyword, value)) {
					throw KeywordNotSupported(keyword);
				}
			}
		}

		/// <summary>
		/// base.Clear empties the dictionary, and the fields are then reset without calling
		/// SetValue, so after Clear the dictionary stays empty while every getter returns its
		/// default. The base ConnectionString setter also reaches this override before applying
		/// parsed pairs.
		/// </summary>
		public override void Clear() {
			base.Clear();
			authScheme = "BASIC";
			autoCache = false;
			cacheConnection = "";
			cacheLocation = "";
			cacheMetadata = false;
			firewallPassword = "";
			firewallPort = "";
			firewallServer = "";
			firewallType = "NONE";
			firewallUser = "";
			impersonationType = "PrincipalName";
			impersonationUser = "";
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
			pageSize = "1000";
			password = "";
			platform = "Exchange_Online";
			proxyAuthScheme = "";
			proxyAutoDetect = true;
			proxyPassword = "";
			proxyPort = "";
			proxyServer = "";
			proxySSLType = "";
			proxyUser = "";
			pseudoColumns = "";
			queryCache = "";
			isReadonly = false;
			rtk = "";
			server = "";
			sslCert = "";
			tables = "";
			timeout = "60";
			upperCaseIdentifiers = false;
			user = "";
			verbosity = "1";
			// Dropping the dictionary makes the next GetExtraProperties call start with an empty
			// one. The undocumented-property list is not reset here and is kept for the life of
			// the instance.
			extraProperties = null;
		}

		/// <summary>
		/// Built on the first read of Keys and then reused; Clear does not reset it, because the
		/// list of supported keywords never changes.
		/// </summary>
		ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// Ordinal, case-insensitive comparison shared by Remove and TryGetFieldValue, so "page
		/// size" and "Page Size" are treated as the same keyword.
		/// </summary>
		StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Lists every supported keyword, whether or not it has been assigned, so its count does
		/// not track how many entries the dictionary actually holds.
		/// </summary>
		public override ICollection Keys {
			get {
				if (keys == null) {
					var keyList = new List<string>();
					keyList.Add("Auth Scheme");
					keyList.Add("Auto Cache");
					keyList.Add("Cache Connection");
					keyList.Add("Cache Location");
					keyList.Add("Cache Metadata");
					keyList.Add("Firewall Password");
					keyList.Add("Firewall Port");
					keyList.Add("Firewall Server");
					keyList.Add("Firewall Type");
					keyList.Add("Firewall User");
					keyList.Add("Impersonation Type");
					keyList.Add("Impersonation User");
					keyList.Add("Include Dual Table");
					keyList.Add("Limit Key Size");
					keyList.Add("Location");
					keyList.Add("Logfile");
					keyList.Add("Map To Int");
					keyList.Add("Map To Long Varchar");
					keyList.Add("Map To WVarchar");
					keyList.Add("Maximum Column Size");
					keyList.Add("Max Log File Size");
					keyList.Add("Offline");
					keyList.Add("Other");
					keyList.Add("Page Size");
					keyList.Add("Password");
					keyList.Add("Platform");
					keyList.Add("Proxy Auth Scheme");
					keyList.Add("Proxy Auto Detect");
					keyList.Add("Proxy Password");
					keyList.Add("Proxy Port");
					keyList.Add("Proxy Server");
					keyList.Add("Proxy SSL Type");
					keyList.Add("Proxy User");
					keyList.Add("Pseudo Columns");
					keyList.Add("Query Cache");
					keyList.Add("Readonly");
					keyList.Add("RTK");
					keyList.Add("Server");
					keyList.Add("SSL Cert");
					keyList.Add("Tables");
					keyList.Add("Timeout");
					keyList.Add("Upper Case Identifiers");
					keyList.Add("User");
					keyList.Add("Verbosity");
					// Wrapping an array copy in a ReadOnlyCollection stops callers from adding or
					// removing entries in the cached list.
					keys = new ReadOnlyCollection<string>(keyList.ToArray());
				}
				return keys;
			}
		}

		/// <summary>
		/// A branch runs only when the keyword matches its name case-insensitively and the base
		/// dictionary actually held an entry; only then is the field restored to its default. For
		/// example, after Timeout = "30", Remove("TIMEOUT") deletes the entry, sets timeout back to
		/// "60" and returns true. If the keyword matches but was never assigned, base.Remove
		/// returns false, no later branch matches, and the field keeps its value.
		/// </summary>
		public override bool Remove(string keyword) {
			if (keyComparer.Compare(keyword, "Auth Scheme") == 0 && base.Remove(keyword)) {
				authScheme = "BASIC";
				return true;
			} else if (keyComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
				autoCache = false;
				return true;
			} else if (keyComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
				cacheConnection = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
				cacheLocation = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
				cacheMetadata = false;
				return true;
			} else if (keyComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
				firewallPassword = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
				firewallPort = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
				firewallServer = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
				firewallType = "NONE";
				return true;
			} else if (keyComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
				firewallUser = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Impersonation Type") == 0 && base.Remove(keyword)) {
				impersonationType = "PrincipalName";
				return true;
			} else if (keyComparer.Compare(keyword, "Impersonation User") == 0 && base.Remove(keyword)) {
				impersonationUser = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
				includeDualTable = false;
				return true;
			} else if (keyComparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
				limitKeySize = "255";
				return true;
			} else if (keyComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
				location = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
				logfile = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
				mapToInt = false;
				return true;
			} else if (keyComparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
				mapToLongVarchar = "-1";
				return true;
			} else if (keyComparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
				mapToWVarchar = true;
				return true;
			} else if (keyComparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
				maximumColumnSize = "16000";
				return true;
			} else if (keyComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
				maxLogFileSize = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
				offline = false;
				return true;
			} else if (keyComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
				other = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Page Size") == 0 && base.Remove(keyword)) {
				pageSize = "1000";
				return true;
			} else if (keyComparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) {
				password = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Platform") == 0 && base.Remove(keyword)) {
				platform = "Exchange_Online";
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
				proxyAuthScheme = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
				proxyAutoDetect = true;
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
				proxyPassword = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
				proxyPort = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
				proxyServer = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
				proxySSLType = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
				proxyUser = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
				pseudoColumns = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
				queryCache = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
				isReadonly = false;
				return true;
			} else if (keyComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
				rtk = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Server") == 0 && base.Remove(keyword)) {
				server = "";
				return true;
			} else if (keyComparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword)) {
				sslCert = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
				tables = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
				timeout = "60";
				return true;
			} else if (keyComparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
				upperCaseIdentifiers = false;
				return true;
			} else if (keyComparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) {
				user = "";
				return true;
			} else if (keyComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
				verbosity = "1";
				return true;
			}
			// Reached both for unknown keywords and for known keywords with no dictionary entry;
			// in both cases no field changes.
			return false;
		}

		/// <summary>
		/// Returns the exception rather than throwing it, so callers write "throw
		/// KeywordNotSupported(...)" and both branches of the indexer end in a visible throw. The
		/// message comes from jI.w applied to the template and the keyword.
		/// </summary>
		Exception KeywordNotSupported(string keyword) {
			string msg = "Keyword not supported: '{0}'";
			return new ArgumentException(jI.w(msg, keyword));
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Writes through base[...], which is a non-virtual call to the DbConnectionStringBuilder
		/// indexer. It therefore bypasses the overridden indexer and r, so a property setter never
		/// loops back into itself.
		/// </summary>
		void SetValue(string keyword, object value) {
			base[keyword] = Convert.ToString(value);
		}

		/// <summary>
		/// Reads the typed property whose DisplayName matches the keyword, in its string form.
		/// </summary>
		bool TryGetFieldValue(string keyword, out object value) {
			// Starting from null means a miss hands the caller null along with the false result.
			value = null;
			// GetProperties returns the public properties, including inherited ones; only those
			// carrying a DisplayNameAttribute can match, and the first match ends the search.
			foreach (var prop in GetType().GetProperties()) {
				var attr = (DisplayNameAttribute)Attribute.GetCustomAttribute(prop, typeof(DisplayNameAttribute));
				if (attr != null && keyComparer.Compare(attr.DisplayName, keyword) == 0) {
					// Converting with Convert.ToString makes the fallback return the same text
					// form that SetValue stores, so a read gives "False" whether or not the
					// keyword was ever assigned.
					value = Convert.ToString(prop.GetValue(this, null));
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Private Internal Stuff
		/// <summary>
		/// Created on demand by GetExtraProperties and set back to null by Clear.
		/// </summary>
		Dictionary<string, string> extraProperties;
		/// <summary>
		/// Lazily creates the dictionary, so callers always get a non-null instance; after Clear a
		/// new, empty one is built on the next call.
		/// </summary>
		internal Dictionary<string, string> GetExtraProperties() {
			if (extraProperties == null) {
				extraProperties = new Dictionary<string, string>();
			}
			return extraProperties;
		}

		/// <summary>
		/// Filled on first use by GetUndocumentedProperties and kept afterwards, so later changes
		/// to the configured value do not affect an instance that has already built the list.
		/// </summary>
		List<string> undocumentedProperties;
		List<string> GetUndocumentedProperties() {
			if (undocumentedProperties == null) {
				undocumentedProperties = GetDefaultUndocumentedProperties();
				// The value named "UndocumentedProperties" comes from PjE.T.ko. If it is null or
				// empty, the list keeps just the defaults.
				var configured = PjE.T.ko("UndocumentedProperties");
				if (!string.IsNullOrEmpty(configured)) {
					// Each name returned by PgY.O is normalized below and appended to the
					// defaults.
					string[] names = PgY.O(configured, true, ",");
					foreach (var name in names) {
						// Lowercasing and removing all whitespace turns " Max Precision " into
						// "maxprecision", the same form as the default entries. Duplicates are not
						// filtered, so a configured name that is already a default appears twice.
						var normalized = Regex.Replace(name.ToLower(), @"\s+", string.Empty);
						undocumentedProperties.Add(normalized);
					}
				}
			}
			return undocumentedProperties;
		}

		/// <summary>
		/// Returns a new list on every call, so appending configured names never changes what a
		/// later call returns; every entry is lowercase with no spaces.
		/// </summary>
		static List<string> GetDefaultUndocumentedProperties() {
			return new List<string>(new string[]
			{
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
		}
		#endregion
	}
}
