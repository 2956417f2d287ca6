/*
 * Builds and reads connection strings for a Windows Azure data provider on top of
 * DbConnectionStringBuilder, and exposes 41 typed settings with property-grid metadata. Each
 * property setter stores its value in a backing field and, through StoreValue, as text in the base
 * dictionary. Property getters read the fields, while the base ConnectionString is built from the
 * dictionary. Clear and Remove restore the same per-setting defaults that the DefaultValue
 * attributes declare, and Keys reports the fixed list of recognized keywords. The constructor runs
 * Clear before parsing so the fields start from those defaults. Extra properties and undocumented
 * property names are kept in side lists created on first request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace Azure.Storage
{
	[DefaultProperty("Account")]
	[TypeConverter(typeof(ConnectionStringConverter))]
	internal partial class AzureConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Each field from here through verbosity backs one public property. Until Clear runs, the
		/// strings are null and the bools false, which differs from the declared defaults
		/// (mapToWVarchar and proxyAutoDetect should start true). Only the constructor's Clear call
		/// closes that gap.
		/// </summary>
		private string accessKey;
		private string account;
		private bool autoCache;
		private string cacheConnection;
		private string cacheLocation;
		private bool cacheMetadata;
		private string deletePropertyValue;
		private string firewallPassword;
		private string firewallPort;
		private string firewallServer;
		private string firewallType;
		private string firewallUser;
		private bool includeDualTable;
		private string limitKeySize;
		private string location;
		private string logfile;
		private bool mapToInt;
		private string mapToLongVarchar;
		private bool mapToWVarchar;
		private string maximumColumnSize;
		private string maxLogFileSize;
		private bool offline;
		private string other;
		private string proxyAuthScheme;
		private bool proxyAutoDetect;
		private string proxyPassword;
		private string proxyPort;
		private string proxyServer;
		private string proxySslType;
		private string proxyUser;
		private string pseudoColumns;
		private string queryCache;
		private bool isReadonly;
		private string rowScanDepth;
		private string rtk;
		private string sslCert;
		private string tables;
		private string timeout;
		private string typeDetectionScheme;
		private bool upperCaseIdentifiers;
		private string verbosity;
		/// <summary>
		/// Stays null until GetExtraProperties first asks for it. Clear sets it back to null, so
		/// the next request starts a new empty dictionary.
		/// </summary>
		private Dictionary<string, string> extraProperties;
		/// <summary>
		/// Built once per instance by GetUndocumentedProperties. Clear does not reset it, so it
		/// lives as long as the builder.
		/// </summary>
		private List<string> undocumentedProperties;
		/// <summary>
		/// Cache for the Keys getter, filled on first read and never rebuilt.
		/// </summary>
		private ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// Used only by RemoveKeyword. Because the comparison is ordinal and ignores case, "proxy
		/// user" matches "Proxy User", but "ProxyUser" does not, since the spaces are part of each
		/// keyword.
		/// </summary>
		private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Passing "" sends SetConnectionString down its empty-input branch, so a
		/// default-constructed builder is filled from G rather than left blank.
		/// </summary>
		public AzureConnectionStringBuilder() : this("")
		{
		}

		public AzureConnectionStringBuilder(string connectionString)
		{
			// Clear has to come first so every backing field holds its default before any text is
			// parsed. Without it, a keyword absent from the string would leave, for example,
			// mapToWVarchar false instead of true and timeout null instead of "60".
			this.Clear();
			this.SetConnectionString(connectionString);
		}

		/// <summary>
		/// null and "" are treated alike. Any other text goes to the base ConnectionString setter,
		/// which splits it into keyword/value pairs and assigns each pair through the overridden
		/// indexer below.
		/// </summary>
		public void SetConnectionString(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				// The text G returns is parsed exactly as a caller-supplied string would be.
				this.ConnectionString = G();
			}
			else
			{
				this.ConnectionString = connectionString;
			}
		}

		/// <summary>
		/// Every property setter below follows the same two steps: it assigns the typed field that
		/// the getter returns, then writes the text form into the base dictionary that
		/// ConnectionString is built from. The two views agree only while values go through these
		/// setters. A keyword that has never been assigned has a field default but no dictionary
		/// entry.
		/// </summary>
		[AuthenticationProperty]
		[Category("Authentication")]
		[DisplayName("Access Key")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Windows Azure shared base64-encoded key.")]
		[DefaultValue("")]
		public string AccessKey
		{
			get { return this.accessKey; }
			// Because StoreValue passes the value as object, assigning null leaves accessKey null
			// while the dictionary entry "Access Key" becomes "" (the result of Convert.ToString
			// on a null object).
			set { this.accessKey = value; this.StoreValue("Access Key", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Account")]
		[AuthenticationProperty]
		[DefaultValue("")]
		[Description("The Windows Azure account name.")]
		[Category("Authentication")]
		public string Account
		{
			get { return this.account; }
			set { this.account = value; this.StoreValue("Account", value); }
		}

		[Description("The AutoCache property controls automatic caching of data.")]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Category("Caching")]
		public bool AutoCache
		{
			get { return this.autoCache; }
			// The bool goes through Convert.ToString, so setting true stores the text "True" and
			// false stores "False".
			set { this.autoCache = value; this.StoreValue("Auto Cache", value); }
		}

		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database.")]
		[Category("Caching")]
		public string CacheConnection
		{
			get { return this.cacheConnection; }
			set { this.cacheConnection = value; this.StoreValue("Cache Connection", value); }
		}

		[DefaultValue("")]
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		public string CacheLocation
		{
			get { return this.cacheLocation; }
			set { this.cacheLocation = value; this.StoreValue("Cache Location", value); }
		}

		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool CacheMetadata
		{
			get { return this.cacheMetadata; }
			set { this.cacheMetadata = value; this.StoreValue("Cache Metadata", value); }
		}

		[DefaultValue("")]
		[Description("Specifies the value that signifies a property should be deleted from an entity on an update.  Default is empty string meaning if the property is set to empty string, the property is deleted from the entity rather than set to empty string.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Delete Property Value")]
		public string DeletePropertyValue
		{
			get { return this.deletePropertyValue; }
			set { this.deletePropertyValue = value; this.StoreValue("Delete Property Value", value); }
		}

		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid. StoreValue still writes
		/// the text into the base dictionary like any other setting.
		/// </summary>
		[Description("A password, if authentication is required to connect through a firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DisplayName("Firewall Password")]
		[Category("Firewall")]
		[DefaultValue("")]
		public string FirewallPassword
		{
			get { return this.firewallPassword; }
			set { this.firewallPassword = value; this.StoreValue("Firewall Password", value); }
		}

		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[Category("Firewall")]
		public string FirewallPort
		{
			get { return this.firewallPort; }
			set { this.firewallPort = value; this.StoreValue("Firewall Port", value); }
		}

		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer
		{
			get { return this.firewallServer; }
			set { this.firewallServer = value; this.StoreValue("Firewall Server", value); }
		}

		/// <summary>
		/// The default "NONE" appears in three places: this attribute, Clear and Remove. A property
		/// grid treats a value equal to the DefaultValue attribute as unchanged, so changing one of
		/// the three without the others makes the grid and the reset logic disagree.
		/// </summary>
		[AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(StringListConverter))]
		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("NONE")]
		[Description("The type of firewall to connect through.")]
		[Category("Firewall")]
		public string FirewallType
		{
			get { return this.firewallType; }
			set { this.firewallType = value; this.StoreValue("Firewall Type", value); }
		}

		[Description("The user name to authenticate with the firewall.")]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser
		{
			get { return this.firewallUser; }
			set { this.firewallUser = value; this.StoreValue("Firewall User", value); }
		}

		[DisplayName("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[Category("")]
		public bool IncludeDualTable
		{
			get { return this.includeDualTable; }
			set { this.includeDualTable = value; this.StoreValue("Include Dual Table", value); }
		}

		/// <summary>
		/// Numeric settings such as this one are plain strings, and nothing in this class parses or
		/// range-checks them. "abc" is stored exactly as given, just like "255".
		/// </summary>
		[Description("The maximum length of a primary key column.")]
		[DefaultValue("255")]
		[Category("")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string LimitKeySize
		{
			get { return this.limitKeySize; }
			set { this.limitKeySize = value; this.StoreValue("Limit Key Size", value); }
		}

		[DisplayName("Location")]
		[Category("Schema")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
		public string Location
		{
			get { return this.location; }
			set { this.location = value; this.StoreValue("Location", value); }
		}

		[DisplayName("Logfile")]
		[Category("Logging")]
		[Description("A path to the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string Logfile
		{
			get { return this.logfile; }
			set { this.logfile = value; this.StoreValue("Logfile", value); }
		}

		[DisplayName("Map To Int")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt
		{
			get { return this.mapToInt; }
			set { this.mapToInt = value; this.StoreValue("Map To Int", value); }
		}

		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValue("-1")]
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		public string MapToLongVarchar
		{
			get { return this.mapToLongVarchar; }
			set { this.mapToLongVarchar = value; this.StoreValue("Map To Long Varchar", value); }
		}

		/// <summary>
		/// This and ProxyAutoDetect are the two bool settings whose default is true. After Clear,
		/// MapToWVarchar reads true even though the dictionary has no "Map To WVarchar" entry.
		/// </summary>
		[Category("")]
		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar
		{
			get { return this.mapToWVarchar; }
			set { this.mapToWVarchar = value; this.StoreValue("Map To WVarchar", value); }
		}

		[Category("")]
		[DefaultValue("16000")]
		[DisplayName("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum column size.")]
		public string MaximumColumnSize
		{
			get { return this.maximumColumnSize; }
			set { this.maximumColumnSize = value; this.StoreValue("Maximum Column Size", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Max Log File Size")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("")]
		[Category("Logging")]
		public string MaxLogFileSize
		{
			get { return this.maxLogFileSize; }
			set { this.maxLogFileSize = value; this.StoreValue("Max Log File Size", value); }
		}

		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline
		{
			get { return this.offline; }
			set { this.offline = value; this.StoreValue("Offline", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Other")]
		[DefaultValue("")]
		[Category("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other
		{
			get { return this.other; }
			set { this.other = value; this.StoreValue("Other", value); }
		}

		[AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[Category("Proxy")]
		[DisplayName("Proxy Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(StringListConverter))]
		[DefaultValue("")]
		public string ProxyAuthScheme
		{
			get { return this.proxyAuthScheme; }
			set { this.proxyAuthScheme = value; this.StoreValue("Proxy Auth Scheme", value); }
		}

		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect
		{
			get { return this.proxyAutoDetect; }
			set { this.proxyAutoDetect = value; this.StoreValue("Proxy Auto Detect", value); }
		}

		[PasswordPropertyText(true)]
		[DisplayName("Proxy Password")]
		[Description("A password, if authenticating with a proxy server.")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyPassword
		{
			get { return this.proxyPassword; }
			set { this.proxyPassword = value; this.StoreValue("Proxy Password", value); }
		}

		[DefaultValue("")]
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort
		{
			get { return this.proxyPort; }
			set { this.proxyPort = value; this.StoreValue("Proxy Port", value); }
		}

		[Category("Proxy")]
		[DefaultValue("")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer
		{
			get { return this.proxyServer; }
			set { this.proxyServer = value; this.StoreValue("Proxy Server", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy SSL Type")]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[Category("Proxy")]
		[DefaultValue("")]
		[TypeConverter(typeof(StringListConverter))]
		[AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySslType
		{
			get { return this.proxySslType; }
			set { this.proxySslType = value; this.StoreValue("Proxy SSL Type", value); }
		}

		[DefaultValue("")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[Category("Proxy")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser
		{
			get { return this.proxyUser; }
			set { this.proxyUser = value; this.StoreValue("Proxy User", value); }
		}

		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[DefaultValue("")]
		[Category("")]
		[DisplayName("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get { return this.pseudoColumns; }
			set { this.pseudoColumns = value; this.StoreValue("Pseudo Columns", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Query Cache")]
		[DefaultValue("")]
		[Category("Caching")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		public string QueryCache
		{
			get { return this.queryCache; }
			set { this.queryCache = value; this.StoreValue("Query Cache", value); }
		}

		/// <summary>
		/// The keyword is "Readonly" but the backing field is isReadonly. Clear and Remove reset
		/// that field under this keyword.
		/// </summary>
		[Category("")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("You can use this property to enforce read-only access to Azure from the provider.")]
		[DisplayName("Readonly")]
		public bool Readonly
		{
			get { return this.isReadonly; }
			set { this.isReadonly = value; this.StoreValue("Readonly", value); }
		}

		[DisplayName("Row Scan Depth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("50")]
		[Category("")]
		[Description("The maximum number of rows to scan to look for columns available in the table.  If TypeDetectionScheme is set to RowScan, this property will also control how many rows to scan in order to determine data type.")]
		public string RowScanDepth
		{
			get { return this.rowScanDepth; }
			set { this.rowScanDepth = value; this.StoreValue("Row Scan Depth", value); }
		}

		[Description("The runtime key used for licensing.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("RTK")]
		public string RTK
		{
			get { return this.rtk; }
			set { this.rtk = value; this.StoreValue("RTK", value); }
		}

		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[DisplayName("SSL Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string SslCert
		{
			get { return this.sslCert; }
			set { this.sslCert = value; this.StoreValue("SSL Cert", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		public string Tables
		{
			get { return this.tables; }
			set { this.tables = value; this.StoreValue("Tables", value); }
		}

		/// <summary>
		/// The lowercase, space-free form "timeout" also appears in the default undocumented list
		/// built further down.
		/// </summary>
		[DisplayName("Timeout")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("60")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout
		{
			get { return this.timeout; }
			set { this.timeout = value; this.StoreValue("Timeout", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Type Detection Scheme")]
		[TypeConverter(typeof(StringListConverter))]
		[Description("Determines how to determine the data type of columns.")]
		[AllowedValues("None,RowScan")]
		[DefaultValue("RowScan")]
		[Category("")]
		public string TypeDetectionScheme
		{
			get { return this.typeDetectionScheme; }
			set { this.typeDetectionScheme = value; this.StoreValue("Type Detection Scheme", value); }
		}

		[Category("")]
		[DefaultValue(false)]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Upper Case Identifiers")]
		public bool UpperCaseIdentifiers
		{
			get { return this.upperCaseIdentifiers; }
			set { this.upperCaseIdentifiers = value; this.StoreValue("Upper Case Identifiers", value); }
		}

		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("1")]
		[Category("Logging")]
		[DisplayName("Verbosity")]
		public string Verbosity
		{
			get { return this.verbosity; }
			set { this.verbosity = value; this.StoreValue("Verbosity", value); }
		}

		/// <summary>
		/// The getter does not return null for an unknown keyword. Whenever TryGetValue reports
		/// false, it throws the same ArgumentException that the setter uses.
		/// </summary>
		public override object this[string keyword]
		{
			get
			{
				object result = null;
				if (!this.TryGetValue(keyword, out result))
				{
					throw this.CreateKeywordNotSupportedException(keyword);
				}
				return result;
			}
			set
			{
				// Y decides whether the keyword is accepted. A false result becomes an
				// ArgumentException naming the keyword, so unrecognized pairs in a parsed
				// connection string surface as that exception.
				if (!this.Y(keyword, value))
				{
					throw this.CreateKeywordNotSupportedException(keyword);
				}
			}
		}

		/// <summary>
		/// Sets every backing field to its declared default, and base.Clear empties the base
		/// dictionary. extraProperties is set
		/// to null rather than emptied, so a dictionary handed out earlier by GetExtraProperties is
		/// no longer the one this builder returns.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.accessKey = "";
			this.account = "";
			this.autoCache = false;
			this.cacheConnection = "";
			this.cacheLocation = "";
			this.cacheMetadata = false;
			this.deletePropertyValue = "";
			this.firewallPassword = "";
			this.firewallPort = "";
			this.firewallServer = "";
			this.firewallType = "NONE";
			this.firewallUser = "";
			this.includeDualTable = false;
			this.limitKeySize = "255";
			this.location = "";
			this.logfile = "";
			this.mapToInt = false;
			this.mapToLongVarchar = "-1";
			this.mapToWVarchar = true;
			this.maximumColumnSize = "16000";
			this.maxLogFileSize = "";
			this.offline = false;
			this.other = "";
			this.proxyAuthScheme = "";
			this.proxyAutoDetect = true;
			this.proxyPassword = "";
			this.proxyPort = "";
			this.proxyServer = "";
			this.proxySslType = "";
			this.proxyUser = "";
			this.pseudoColumns = "";
			this.queryCache = "";
			this.isReadonly = false;
			this.rowScanDepth = "50";
			this.rtk = "";
			this.sslCert = "";
			this.tables = "";
			this.timeout = "60";
			this.typeDetectionScheme = "RowScan";
			this.upperCaseIdentifiers = false;
			this.verbosity = "1";
			this.extraProperties = null;
		}

		/// <summary>
		/// Always reports the same 41 names in a fixed order, whatever has been assigned. The list
		/// is built once and wrapped as read-only. A new setting must be added here, to Clear, to
		/// Remove, and given its own property, or the four will disagree.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				if (this.keys == null)
				{
					List<string> list = new List<string>();
					list.Add("Access Key");
					list.Add("Account");
					list.Add("Auto Cache");
					list.Add("Cache Connection");
					list.Add("Cache Location");
					list.Add("Cache Metadata");
					list.Add("Delete Property Value");
					list.Add("Firewall Password");
					list.Add("Firewall Port");
					list.Add("Firewall Server");
					list.Add("Firewall Type");
					list.Add("Firewall User");
					list.Add("Include Dual Table");
					list.Add("Limit Key Size");
					list.Add("Location");
					list.Add("Logfile");
					list.Add("Map To Int");
					list.Add("Map To Long Varchar");
					list.Add("Map To WVarchar");
					list.Add("Maximum Column Size");
					list.Add("Max Log File Size");
					list.Add("Offline");
					list.Add("Other");
					list.Add("Proxy Auth Scheme");
					list.Add("Proxy Auto Detect");
					list.Add("Proxy Password");
					list.Add("Proxy Port");
					list.Add("Proxy Server");
					list.Add("Proxy SSL Type");
					list.Add("Proxy User");
					list.Add("Pseudo Columns");
					list.Add("Query Cache");
					list.Add("Readonly");
					list.Add("Row Scan Depth");
					list.Add("RTK");
					list.Add("SSL Cert");
					list.Add("Tables");
					list.Add("Timeout");
					list.Add("Type Detection Scheme");
					list.Add("Upper Case Identifiers");
					list.Add("Verbosity");
					// ToArray copies the names, so the read-only wrapper does not share storage
					// with the temporary list.
					this.keys = new ReadOnlyCollection<string>(list.ToArray());
				}
				return this.keys;
			}
		}

		/// <summary>
		/// Compares the keyword with each known name in turn. On the first name that matches and is
		/// also removed from the base dictionary, the field is reset to its Clear default and the
		/// method returns true. If the name matches but the dictionary has no entry, every later
		/// comparison fails too, so the method returns false and leaves the field alone. For
		/// example, calling Remove("Timeout") right after Clear returns false. An unknown keyword
		/// also returns false without touching the dictionary.
		/// </summary>
		public override bool Remove(string keyword)
		{
			if (this.RemoveKeyword(keyword, "Access Key")) { this.accessKey = ""; return true; }
			if (this.RemoveKeyword(keyword, "Account")) { this.account = ""; return true; }
			if (this.RemoveKeyword(keyword, "Auto Cache")) { this.autoCache = false; return true; }
			if (this.RemoveKeyword(keyword, "Cache Connection")) { this.cacheConnection = ""; return true; }
			if (this.RemoveKeyword(keyword, "Cache Location")) { this.cacheLocation = ""; return true; }
			if (this.RemoveKeyword(keyword, "Cache Metadata")) { this.cacheMetadata = false; return true; }
			if (this.RemoveKeyword(keyword, "Delete Property Value")) { this.deletePropertyValue = ""; return true; }
			if (this.RemoveKeyword(keyword, "Firewall Password")) { this.firewallPassword = ""; return true; }
			if (this.RemoveKeyword(keyword, "Firewall Port")) { this.firewallPort = ""; return true; }
			if (this.RemoveKeyword(keyword, "Firewall Server")) { this.firewallServer = ""; return true; }
			if (this.RemoveKeyword(keyword, "Firewall Type")) { this.firewallType = "NONE"; return true; }
			if (this.RemoveKeyword(keyword, "Firewall User")) { this.firewallUser = ""; return true; }
			if (this.RemoveKeyword(keyword, "Include Dual Table")) { this.includeDualTable = false; return true; }
			if (this.RemoveKeyword(keyword, "Limit Key Size")) { this.limitKeySize = "255"; return true; }
			if (this.RemoveKeyword(keyword, "Location")) { this.location = ""; return true; }
			if (this.RemoveKeyword(keyword, "Logfile")) { this.logfile = ""; return true; }
			if (this.RemoveKeyword(keyword, "Map To Int")) { this.mapToInt = false; return true; }
			if (this.RemoveKeyword(keyword, "Map To Long Varchar")) { this.mapToLongVarchar = "-1"; return true; }
			if (this.RemoveKeyword(keyword, "Map To WVarchar")) { this.mapToWVarchar = true; return true; }
			if (this.RemoveKeyword(keyword, "Maximum Column Size")) { this.maximumColumnSize = "16000"; return true; }
			if (this.RemoveKeyword(keyword, "Max Log File Size")) { this.maxLogFileSize = ""; return true; }
			if (this.RemoveKeyword(keyword, "Offline")) { this.offline = false; return true; }
			if (this.RemoveKeyword(keyword, "Other")) { this.other = ""; return true; }
			if (this.RemoveKeyword(keyword, "Proxy Auth Scheme")) { this.proxyAuthScheme = ""; return true; }
			if (this.RemoveKeyword(keyword, "Proxy Auto Detect")) { this.proxyAutoDetect = true; return true; }
			if (this.RemoveKeyword(keyword, "Proxy Password")) { this.proxyPassword = ""; return true; }
			if (this.RemoveKeyword(keyword, "Proxy Port")) { this.proxyPort = ""; return true; }
			if (this.RemoveKeyword(keyword, "Proxy Server")) { this.proxyServer = ""; return true; }
			if (this.RemoveKeyword(keyword, "Proxy SSL Type")) { this.proxySslType = ""; return true; }
			if (this.RemoveKeyword(keyword, "Proxy User")) { this.proxyUser = ""; return true; }
			if (this.RemoveKeyword(keyword, "Pseudo Columns")) { this.pseudoColumns = ""; return true; }
			if (this.RemoveKeyword(keyword, "Query Cache")) { this.queryCache = ""; return true; }
			if (this.RemoveKeyword(keyword, "Readonly")) { this.isReadonly = false; return true; }
			if (this.RemoveKeyword(keyword, "Row Scan Depth")) { this.rowScanDepth = "50"; return true; }
			if (this.RemoveKeyword(keyword, "RTK")) { this.rtk = ""; return true; }
			if (this.RemoveKeyword(keyword, "SSL Cert")) { this.sslCert = ""; return true; }
			if (this.RemoveKeyword(keyword, "Tables")) { this.tables = ""; return true; }
			if (this.RemoveKeyword(keyword, "Timeout")) { this.timeout = "60"; return true; }
			if (this.RemoveKeyword(keyword, "Type Detection Scheme")) { this.typeDetectionScheme = "RowScan"; return true; }
			if (this.RemoveKeyword(keyword, "Upper Case Identifiers")) { this.upperCaseIdentifiers = false; return true; }
			if (this.RemoveKeyword(keyword, "Verbosity")) { this.verbosity = "1"; return true; }
			// Reached when the keyword matches no known name, or when it matches but the base
			// dictionary held no entry to remove.
			return false;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so base.Remove runs only on a name match. It is passed
		/// the caller's spelling of the keyword rather than the canonical key.
		/// </summary>
		private bool RemoveKeyword(string keyword, string key)
		{
			return this.keyComparer.Compare(keyword, key) == 0 && base.Remove(keyword);
		}

		/// <summary>
		/// Builds the exception without throwing it, so each caller throws it and the stack trace
		/// starts at that caller. The message comes from the template plus the offending keyword.
		/// </summary>
		private Exception CreateKeywordNotSupportedException(string keyword)
		{
			return new ArgumentException(ResourceFormatter.q("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		private void StoreValue(string keyword, object value)
		{
			// Convert.ToString(object) turns null into "" and a bool into "True" or "False". The
			// base dictionary therefore always receives a non-null string, whatever the property
			// type.
			base[keyword] = Convert.ToString(value);
		}

		/// <summary>
		/// Returns the same dictionary on every call until Clear nulls the field. Entries a caller
		/// adds stay visible to later callers, but a reference obtained before Clear no longer
		/// matches what this method returns.
		/// </summary>
		internal Dictionary<string, string> GetExtraProperties()
		{
			if (this.extraProperties == null)
			{
				this.extraProperties = new Dictionary<string, string>();
			}
			return this.extraProperties;
		}

		/// <summary>
		/// Built at most once per instance: first the default names, then any names configured
		/// under "UndocumentedProperties". Every entry ends up lowercase with no whitespace, so
		/// lookups must normalize names the same way.
		/// </summary>
		private List<string> GetUndocumentedProperties()
		{
			if (this.undocumentedProperties == null)
			{
				this.undocumentedProperties = GetDefaultUndocumentedProperties();
				// Configured names are added only when the returned value is non-empty. Otherwise
				// the list holds just the defaults.
				string configured = ConfigurationSettings.i("UndocumentedProperties");
				if (!string.IsNullOrEmpty(configured))
				{
					// Each entry from StringSplitter.e is lowercased and has all whitespace runs
					// removed, matching the form of the defaults. For example, "Max Log Size"
					// becomes "maxlogsize". List.Add does not check for duplicates, so a
					// configured "Timeout" adds a second "timeout".
					foreach (string name in StringSplitter.e(configured, true, ","))
					{
						this.undocumentedProperties.Add(Regex.Replace(name.ToLower(), "\\s+", string.Empty));
					}
				}
			}
			return this.undocumentedProperties;
		}

		/// <summary>
		/// Builds a new list on every call, so names added by GetUndocumentedProperties change only
		/// that builder's copy and never the defaults seen by other instances.
		/// </summary>
		private static List<string> GetDefaultUndocumentedProperties()
		{
			// Each value in this list should be all in lowercase and should not have any
			// extra whitespace.
			List<string> properties = new List<string>(new string[] {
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
			}
			);

			return properties;
		}
	}
}
