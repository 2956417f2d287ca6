/*
 * Holds Marketo provider connection settings as a DbConnectionStringBuilder that keeps two copies
 * of each setting: a typed backing field and a string entry in the base keyword dictionary. Each
 * property setter writes its field and then stores the value's string form in the base dictionary
 * under the property's display keyword, so property assignments show up in the generated
 * connection string. Parsing goes through the base ConnectionString setter, which calls the
 * overridden Clear and then the overridden indexer for each parsed pair. Clear and Remove restore
 * fields to the same values the DefaultValue attributes declare. Two lazily built lists cache the
 * keyword set and the extra property names.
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
namespace MarketoConnector
{
	[DefaultProperty("UserId"), TypeConverter(typeof(MarketoConnectionStringConverter))]
	internal partial class MarketoConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Typed backing fields, one per keyword. They start from the defaults assigned in Clear,
		/// and every property setter keeps its field and its base dictionary entry in step.
		/// </summary>
		private bool autoCache;
		private string cacheConnection;
		private string cacheLocation;
		private bool cacheMetadata;
		private string encryptionKey;
		private string firewallPassword;
		private string firewallPort;
		private string firewallServer;
		private string firewallType;
		private string firewallUser;
		private bool includeDualTable;
		/// <summary>
		/// Numeric-looking settings such as this one are kept as strings. They are stored exactly
		/// as given and are never parsed here, so "abc" is accepted as readily as "255".
		/// </summary>
		private string limitKeySize;
		private string location;
		private string logfile;
		private bool mapToInt;
		private string mapToLongVarchar;
		private bool mapToWVarchar;
		private string maximumColumnSize;
		private string maxLogFileSize;
		private string oauthClientId;
		private string oauthClientSecret;
		private bool offline;
		private string other;
		private string pageSize;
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
		private string restEndpoint;
		private string runtimeKey;
		private string schema;
		private string soapEndpoint;
		private string sslCert;
		private string tables;
		private string timeout;
		private bool upperCaseIdentifiers;
		private string userId;
		private string verbosity;
		/// <summary>
		/// Created on first request by GetOverrideMap and dropped by Clear, so the next request
		/// after a Clear starts from an empty dictionary.
		/// </summary>
		private Dictionary<string, string> overrideMap;
		/// <summary>
		/// Built once on first use from the default names plus configured names. Clear does not
		/// reset it, so it lives for the life of the instance.
		/// </summary>
		private List<string> undocumentedProperties;
		/// <summary>
		/// Cache for the Keys property. It is null until Keys is first read and is never rebuilt
		/// afterwards.
		/// </summary>
		private ReadOnlyCollection<string> keys;
		/// <summary>
		/// Case-insensitive ordinal comparer used by Remove. With it, "page size" and "PAGE SIZE"
		/// both match the "Page Size" keyword.
		/// </summary>
		private StringComparer keyComparer;
		/// <summary>
		/// Chains with an empty string, so ApplyConnectionString takes its empty-input branch
		/// instead of parsing anything.
		/// </summary>
		public MarketoConnectionStringBuilder() : this("")
		{
		}

		public MarketoConnectionStringBuilder(string connectionString)
		{
			// The keyword list is left to be built lazily on the first read of Keys.
			this.keys = null;
			// The comparer must be assigned before ApplyConnectionString runs. The base
			// ConnectionString setter can call the overridden Remove for pairs that have no value,
			// and Remove compares through this field.
			this.keyComparer = StringComparer.OrdinalIgnoreCase;
			// Puts every typed field at its default before any parsing. The base setter calls
			// Clear again, so this step matters mostly when the input is empty.
			this.Clear();
			this.ApplyConnectionString(connectionString);
		}

		[SpecialName]
		public void ApplyConnectionString(string connectionString)
		{
			// Null and "" take the same branch, so both produce the connection string returned by
			// X instead of an empty one.
			if (string.IsNullOrEmpty(connectionString))
			{
				base.ConnectionString = this.X();
			}
			else
			{
				// The base setter clears the builder, which runs the override below and resets the
				// fields. It then assigns each parsed pair through this class's indexer, so any
				// keyword that V rejects surfaces as an ArgumentException from here.
				base.ConnectionString = connectionString;
			}
		}

		/// <summary>
		/// The DefaultValue on each property matches the value Clear and Remove assign.
		/// RefreshProperties.All makes a property grid re-read every property after this one
		/// changes.
		/// </summary>
		[DefaultValue(false), Category("Caching"), Description("The AutoCache property controls automatic caching of data."), RefreshProperties(RefreshProperties.All), DisplayName("Auto Cache")]
		public bool AutoCache
		{
			get
			{
				return this.autoCache;
			}
			set
			{
				this.autoCache = value;
				// Convert.ToString turns a bool into "True" or "False". Setting AutoCache = true
				// therefore adds "Auto Cache=True" to the connection string.
				this.SetBaseValue("Auto Cache", value);
			}
		}

		[DisplayName("Cache Connection"), RefreshProperties(RefreshProperties.All), DefaultValue(""), Description("The connection string for the cache database."), Category("Caching")]
		public string CacheConnection
		{
			get
			{
				return this.cacheConnection;
			}
			set
			{
				this.cacheConnection = value;
				// A null string passed here is stored as "", because Convert.ToString of a null
				// object returns an empty string.
				this.SetBaseValue("Cache Connection", value);
			}
		}

		[Category("Caching"), DisplayName("Cache Location"), RefreshProperties(RefreshProperties.All), DefaultValue(""), Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
			get
			{
				return this.cacheLocation;
			}
			set
			{
				this.cacheLocation = value;
				this.SetBaseValue("Cache Location", value);
			}
		}

		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."), Category("Caching"), DisplayName("Cache Metadata"), RefreshProperties(RefreshProperties.All), DefaultValue(false)]
		public bool CacheMetadata
		{
			get
			{
				return this.cacheMetadata;
			}
			set
			{
				this.cacheMetadata = value;
				this.SetBaseValue("Cache Metadata", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), DisplayName("Encryption Key"), Category("SOAP Connection"), DefaultValue(""), Description("The Marketo SOAP API Encryption Key.")]
		public string EncryptionKey
		{
			get
			{
				return this.encryptionKey;
			}
			set
			{
				this.encryptionKey = value;
				this.SetBaseValue("Encryption Key", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText makes a property grid mask this value. The plain text is still
		/// stored in the base dictionary and appears in the connection string.
		/// </summary>
		[DisplayName("Firewall Password"), PasswordPropertyText(true), RefreshProperties(RefreshProperties.All), Description("A password, if authentication is required to connect through a firewall."), DefaultValue(""), Category("Firewall")]
		public string FirewallPassword
		{
			get
			{
				return this.firewallPassword;
			}
			set
			{
				this.firewallPassword = value;
				this.SetBaseValue("Firewall Password", value);
			}
		}

		[DefaultValue(""), Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."), Category("Firewall"), DisplayName("Firewall Port"), RefreshProperties(RefreshProperties.All)]
		public string FirewallPort
		{
			get
			{
				return this.firewallPort;
			}
			set
			{
				this.firewallPort = value;
				this.SetBaseValue("Firewall Port", value);
			}
		}

		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."), DefaultValue(""), Category("Firewall"), RefreshProperties(RefreshProperties.All), DisplayName("Firewall Server")]
		public string FirewallServer
		{
			get
			{
				return this.firewallServer;
			}
			set
			{
				this.firewallServer = value;
				this.SetBaseValue("Firewall Server", value);
			}
		}

		/// <summary>
		/// The allowed values are listed in an attribute only. The setter stores whatever string it
		/// receives without checking it against that list.
		/// </summary>
		[Category("Firewall"), DefaultValue("NONE"), Description("The type of firewall to connect through."), RefreshProperties(RefreshProperties.All), DisplayName("Firewall Type"), AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5"), TypeConverter(typeof(ListValueConverter))]
		public string FirewallType
		{
			get
			{
				return this.firewallType;
			}
			set
			{
				this.firewallType = value;
				this.SetBaseValue("Firewall Type", value);
			}
		}

		[Category("Firewall"), RefreshProperties(RefreshProperties.All), DefaultValue(""), Description("The user name to authenticate with the firewall."), DisplayName("Firewall User")]
		public string FirewallUser
		{
			get
			{
				return this.firewallUser;
			}
			set
			{
				this.firewallUser = value;
				this.SetBaseValue("Firewall User", value);
			}
		}

		/// <summary>
		/// An empty Category places this property in the grid's unnamed group, as with the other
		/// Category("") properties.
		/// </summary>
		[DisplayName("Include Dual Table"), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category(""), Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable
		{
			get
			{
				return this.includeDualTable;
			}
			set
			{
				this.includeDualTable = value;
				this.SetBaseValue("Include Dual Table", value);
			}
		}

		[DisplayName("Limit Key Size"), DefaultValue("255"), RefreshProperties(RefreshProperties.All), Description("The maximum length of a primary key column."), Category("")]
		public string LimitKeySize
		{
			get
			{
				return this.limitKeySize;
			}
			set
			{
				this.limitKeySize = value;
				this.SetBaseValue("Limit Key Size", value);
			}
		}

		/// <summary>
		/// The Editor attribute attaches a folder picker in design-time property grids. Runtime
		/// assignment is a plain string store.
		/// </summary>
		[DisplayName("Location"), DefaultValue(""), RefreshProperties(RefreshProperties.All), Editor(typeof(FolderPathEditor), typeof(UITypeEditor)), Category("Schema"), Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		public string Location
		{
			get
			{
				return this.location;
			}
			set
			{
				this.location = value;
				this.SetBaseValue("Location", value);
			}
		}

		[DefaultValue(""), DisplayName("Logfile"), Category("Logging"), Editor(typeof(FilePathEditor), typeof(UITypeEditor)), RefreshProperties(RefreshProperties.All), Description("A path to the log file.")]
		public string Logfile
		{
			get
			{
				return this.logfile;
			}
			set
			{
				this.logfile = value;
				this.SetBaseValue("Logfile", value);
			}
		}

		[DisplayName("Map To Int"), RefreshProperties(RefreshProperties.All), DefaultValue(false), Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default."), Category("")]
		public bool MapToInt
		{
			get
			{
				return this.mapToInt;
			}
			set
			{
				this.mapToInt = value;
				this.SetBaseValue("Map To Int", value);
			}
		}

		/// <summary>
		/// The default is the string "-1", not a number. Clear and Remove restore that same string.
		/// </summary>
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR."), RefreshProperties(RefreshProperties.All), DefaultValue("-1"), Category(""), DisplayName("Map To Long Varchar")]
		public string MapToLongVarchar
		{
			get
			{
				return this.mapToLongVarchar;
			}
			set
			{
				this.mapToLongVarchar = value;
				this.SetBaseValue("Map To Long Varchar", value);
			}
		}

		[DefaultValue(true), Category(""), Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default."), RefreshProperties(RefreshProperties.All), DisplayName("Map To WVarchar")]
		public bool MapToWVarchar
		{
			get
			{
				return this.mapToWVarchar;
			}
			set
			{
				this.mapToWVarchar = value;
				this.SetBaseValue("Map To WVarchar", value);
			}
		}

		[Description("The maximum column size."), RefreshProperties(RefreshProperties.All), DefaultValue("16000"), DisplayName("Maximum Column Size"), Category("")]
		public string MaximumColumnSize
		{
			get
			{
				return this.maximumColumnSize;
			}
			set
			{
				this.maximumColumnSize = value;
				this.SetBaseValue("Maximum Column Size", value);
			}
		}

		[DefaultValue(""), RefreshProperties(RefreshProperties.All), Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."), DisplayName("Max Log File Size"), Category("Logging")]
		public string MaxLogFileSize
		{
			get
			{
				return this.maxLogFileSize;
			}
			set
			{
				this.maxLogFileSize = value;
				this.SetBaseValue("Max Log File Size", value);
			}
		}

		/// <summary>
		/// ConnectionSetting marks this property together with a few others (client secret, REST
		/// and SOAP endpoints, schema). This class does not read that marker itself.
		/// </summary>
		[ConnectionSetting, Description("The client Id assigned when you register your application with an OAuth authorization server."), DisplayName("OAuth Client Id"), Category("OAuth"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
		public string OAuthClientId
		{
			get
			{
				return this.oauthClientId;
			}
			set
			{
				this.oauthClientId = value;
				this.SetBaseValue("OAuth Client Id", value);
			}
		}

		[ConnectionSetting, DefaultValue(""), RefreshProperties(RefreshProperties.All), Description("The client secret assigned when you register your application with an OAuth authorization server."), Category("OAuth"), DisplayName("OAuth Client Secret")]
		public string OAuthClientSecret
		{
			get
			{
				return this.oauthClientSecret;
			}
			set
			{
				this.oauthClientSecret = value;
				this.SetBaseValue("OAuth Client Secret", value);
			}
		}

		[DisplayName("Offline"), DefaultValue(false), Description("Use offline mode to get the data from the cache instead of the live source."), Category("Caching"), RefreshProperties(RefreshProperties.All)]
		public bool Offline
		{
			get
			{
				return this.offline;
			}
			set
			{
				this.offline = value;
				this.SetBaseValue("Offline", value);
			}
		}

		[DisplayName("Other"), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other
		{
			get
			{
				return this.other;
			}
			set
			{
				this.other = value;
				this.SetBaseValue("Other", value);
			}
		}

		[Category(""), DefaultValue("1000"), RefreshProperties(RefreshProperties.All), Description("The number of results to return per page from Marketo."), DisplayName("Page Size")]
		public string PageSize
		{
			get
			{
				return this.pageSize;
			}
			set
			{
				this.pageSize = value;
				this.SetBaseValue("Page Size", value);
			}
		}

		/// <summary>
		/// The attribute default here is "", which is also what Clear stores. Nothing in this class
		/// substitutes a scheme when the value is empty.
		/// </summary>
		[DisplayName("Proxy Auth Scheme"), AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), Category("Proxy"), TypeConverter(typeof(ListValueConverter)), RefreshProperties(RefreshProperties.All), DefaultValue(""), Description("The proxy server authorization scheme (default: BASIC).")]
		public string ProxyAuthScheme
		{
			get
			{
				return this.proxyAuthScheme;
			}
			set
			{
				this.proxyAuthScheme = value;
				this.SetBaseValue("Proxy Auth Scheme", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), Category("Proxy"), DefaultValue(true), Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings."), DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect
		{
			get
			{
				return this.proxyAutoDetect;
			}
			set
			{
				this.proxyAutoDetect = value;
				this.SetBaseValue("Proxy Auto Detect", value);
			}
		}

		[Description("A password, if authenticating with a proxy server."), Category("Proxy"), DisplayName("Proxy Password"), RefreshProperties(RefreshProperties.All), PasswordPropertyText(true), DefaultValue("")]
		public string ProxyPassword
		{
			get
			{
				return this.proxyPassword;
			}
			set
			{
				this.proxyPassword = value;
				this.SetBaseValue("Proxy Password", value);
			}
		}

		[DefaultValue(""), Category("Proxy"), RefreshProperties(RefreshProperties.All), DisplayName("Proxy Port"), Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort
		{
			get
			{
				return this.proxyPort;
			}
			set
			{
				this.proxyPort = value;
				this.SetBaseValue("Proxy Port", value);
			}
		}

		[Category("Proxy"), DisplayName("Proxy Server"), Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."), DefaultValue(""), RefreshProperties(RefreshProperties.All)]
		public string ProxyServer
		{
			get
			{
				return this.proxyServer;
			}
			set
			{
				this.proxyServer = value;
				this.SetBaseValue("Proxy Server", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), DisplayName("Proxy SSL Type"), DefaultValue(""), AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL"), Description("The SSL type to use when connecting to the proxy server (default: AUTO)."), Category("Proxy"), TypeConverter(typeof(ListValueConverter))]
		public string ProxySslType
		{
			get
			{
				return this.proxySslType;
			}
			set
			{
				this.proxySslType = value;
				this.SetBaseValue("Proxy SSL Type", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), Description("A user name, if authentication is to be used for the proxy."), Category("Proxy"), DefaultValue(""), DisplayName("Proxy User")]
		public string ProxyUser
		{
			get
			{
				return this.proxyUser;
			}
			set
			{
				this.proxyUser = value;
				this.SetBaseValue("Proxy User", value);
			}
		}

		[DefaultValue(""), DisplayName("Pseudo Columns"), Category(""), Description("Indicates whether or not to include pseudo columns as columns to the table."), RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				return this.pseudoColumns;
			}
			set
			{
				this.pseudoColumns = value;
				this.SetBaseValue("Pseudo Columns", value);
			}
		}

		[DisplayName("Query Cache"), DefaultValue(""), RefreshProperties(RefreshProperties.All), Description("The time duration, in seconds, for which the in-memory cached data is reused."), Category("Caching")]
		public string QueryCache
		{
			get
			{
				return this.queryCache;
			}
			set
			{
				this.queryCache = value;
				this.SetBaseValue("Query Cache", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(false), Description("You can use this property to enforce read-only access to Marketo from the provider."), DisplayName("Readonly")]
		public bool Readonly
		{
			get
			{
				return this.isReadonly;
			}
			set
			{
				this.isReadonly = value;
				this.SetBaseValue("Readonly", value);
			}
		}

		[DisplayName("REST Endpoint"), DefaultValue(""), Category("REST Connection"), RefreshProperties(RefreshProperties.All), ConnectionSetting, Description("The Marketo REST API Endpoint.")]
		public string RestEndpoint
		{
			get
			{
				return this.restEndpoint;
			}
			set
			{
				this.restEndpoint = value;
				this.SetBaseValue("REST Endpoint", value);
			}
		}

		/// <summary>
		/// The property name and the keyword differ. This value is written and removed under "RTK",
		/// so a connection string must use "RTK=..." to reach it.
		/// </summary>
		[DisplayName("RTK"), DefaultValue(""), Category(""), RefreshProperties(RefreshProperties.All), Description("The runtime key used for licensing.")]
		public string RuntimeKey
		{
			get
			{
				return this.runtimeKey;
			}
			set
			{
				this.runtimeKey = value;
				this.SetBaseValue("RTK", value);
			}
		}

		/// <summary>
		/// One of the two listed values must be chosen by the caller. Clear and Remove put back
		/// "REST".
		/// </summary>
		[Category("Schema"), DefaultValue("REST"), DisplayName("Schema"), TypeConverter(typeof(ListValueConverter)), ConnectionSetting, AllowedValues("REST,SOAP"), RefreshProperties(RefreshProperties.All), Description("The type of schema to use.")]
		public string Schema
		{
			get
			{
				return this.schema;
			}
			set
			{
				this.schema = value;
				this.SetBaseValue("Schema", value);
			}
		}

		[Description("The Marketo SOAP API Endpoint."), DisplayName("SOAP Endpoint"), Category("SOAP Connection"), ConnectionSetting, DefaultValue(""), RefreshProperties(RefreshProperties.All)]
		public string SoapEndpoint
		{
			get
			{
				return this.soapEndpoint;
			}
			set
			{
				this.soapEndpoint = value;
				this.SetBaseValue("SOAP Endpoint", value);
			}
		}

		[DisplayName("SSL Cert"), Description("The certificate to be accepted from the server when connecting using SSL."), Editor(typeof(MultilineStringEditor), typeof(UITypeEditor)), Category(""), RefreshProperties(RefreshProperties.All), DefaultValue("")]
		public string SslCert
		{
			get
			{
				return this.sslCert;
			}
			set
			{
				this.sslCert = value;
				this.SetBaseValue("SSL Cert", value);
			}
		}

		/// <summary>
		/// Stored as a single comma-separated string. No splitting happens in this class.
		/// </summary>
		[DefaultValue(""), Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."), DisplayName("Tables"), Category("Schema"), RefreshProperties(RefreshProperties.All)]
		public string Tables
		{
			get
			{
				return this.tables;
			}
			set
			{
				this.tables = value;
				this.SetBaseValue("Tables", value);
			}
		}

		/// <summary>
		/// Held as the string "60" by default. Any conversion to a number has to happen where the
		/// value is consumed.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), DisplayName("Timeout"), DefaultValue("60"), Category(""), Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout
		{
			get
			{
				return this.timeout;
			}
			set
			{
				this.timeout = value;
				this.SetBaseValue("Timeout", value);
			}
		}

		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."), Category(""), DisplayName("Upper Case Identifiers"), RefreshProperties(RefreshProperties.All), DefaultValue(false)]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return this.upperCaseIdentifiers;
			}
			set
			{
				this.upperCaseIdentifiers = value;
				this.SetBaseValue("Upper Case Identifiers", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), Description("The Marketo SOAP API User Id."), DefaultValue(""), Category("SOAP Connection"), DisplayName("User Id")]
		public string UserId
		{
			get
			{
				return this.userId;
			}
			set
			{
				this.userId = value;
				this.SetBaseValue("User Id", value);
			}
		}

		[RefreshProperties(RefreshProperties.All), DefaultValue("1"), Description("The verbosity level that determines the amount of detail included in the log file."), Category("Logging"), DisplayName("Verbosity")]
		public string Verbosity
		{
			get
			{
				return this.verbosity;
			}
			set
			{
				this.verbosity = value;
				this.SetBaseValue("Verbosity", value);
			}
		}

		/// <summary>
		/// Overrides the base indexer, so reads return the string stored in the base dictionary,
		/// not the typed field. Writes go through V instead of the base store.
		/// </summary>
		public override object this[string keyword]
		{
			get
			{
				object value;
				// Only keywords actually stored in the base dictionary succeed here. Right after
				// Clear the dictionary is empty, so reading this["Page Size"] throws even though
				// PageSize returns "1000".
				if (base.TryGetValue(keyword, out value))
				{
					return value;
				}
				throw this.CreateKeywordNotSupportedException(keyword);
			}
			set
			{
				// Every write, including each pair the base ConnectionString setter parses, lands
				// here. A false result from V becomes a keyword-not-supported ArgumentException.
				if (!this.V(keyword, value))
				{
					throw this.CreateKeywordNotSupportedException(keyword);
				}
			}
		}

		/// <summary>
		/// The base dictionary is emptied first, then every typed field is set to the default its
		/// DefaultValue attribute declares. The base ConnectionString setter calls this override
		/// before parsing, so stale values from an earlier string never survive a new one.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.autoCache = false;
			this.cacheConnection = "";
			this.cacheLocation = "";
			this.cacheMetadata = false;
			this.encryptionKey = "";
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
			this.oauthClientId = "";
			this.oauthClientSecret = "";
			this.offline = false;
			this.other = "";
			this.pageSize = "1000";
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
			this.restEndpoint = "";
			this.runtimeKey = "";
			this.schema = "REST";
			this.soapEndpoint = "";
			this.sslCert = "";
			this.tables = "";
			this.timeout = "60";
			this.upperCaseIdentifiers = false;
			this.userId = "";
			this.verbosity = "1";
			// Dropping the override dictionary means GetOverrideMap returns a fresh empty one
			// afterwards. The undocumented-property list is left untouched.
			this.overrideMap = null;
		}

		/// <summary>
		/// Returns the fixed list of supported keywords, whatever the base dictionary currently
		/// holds. The list is built on the first call and then reused.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				// Lazy one-time build. Two threads reading Keys at once could each build a list,
				// and the later assignment would win.
				if (this.keys == null)
				{
					List<string> value = new List<string>
					{
						"Auto Cache",
						"Cache Connection",
						"Cache Location",
						"Cache Metadata",
						"Encryption Key",
						"Firewall Password",
						"Firewall Port",
						"Firewall Server",
						"Firewall Type",
						"Firewall User",
						"Include Dual Table",
						"Limit Key Size",
						"Location",
						"Logfile",
						"Map To Int",
						"Map To Long Varchar",
						"Map To WVarchar",
						"Maximum Column Size",
						"Max Log File Size",
						"OAuth Client Id",
						"OAuth Client Secret",
						"Offline",
						"Other",
						"Page Size",
						"Proxy Auth Scheme",
						"Proxy Auto Detect",
						"Proxy Password",
						"Proxy Port",
						"Proxy Server",
						"Proxy SSL Type",
						"Proxy User",
						"Pseudo Columns",
						"Query Cache",
						"Readonly",
						"REST Endpoint",
						"RTK",
						"Schema",
						"SOAP Endpoint",
						"SSL Cert",
						"Tables",
						"Timeout",
						"Upper Case Identifiers",
						"User Id",
						"Verbosity"
					};
					// Wrapping a copy of the array in a ReadOnlyCollection means callers cannot
					// add or remove keywords through the returned collection.
					this.keys = new ReadOnlyCollection<string>(value.ToArray());
				}
				return this.keys;
			}
		}

		/// <summary>
		/// Checks the keyword against each supported keyword, ignoring case. When it matches and
		/// the base dictionary actually held that key, the entry is removed and the matching field
		/// goes back to its default. A keyword that matches nothing returns false without touching
		/// the base dictionary.
		/// </summary>
		public override bool Remove(string keyword)
		{
			// The field is reset only after base.Remove succeeds. If the keyword was never stored,
			// evaluation falls through the remaining checks and ends at false, leaving the field
			// as it was.
			if (this.keyComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword))
			{
				this.autoCache = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword))
			{
				this.cacheConnection = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword))
			{
				this.cacheLocation = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword))
			{
				this.cacheMetadata = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Encryption Key") == 0 && base.Remove(keyword))
			{
				this.encryptionKey = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword))
			{
				this.firewallPassword = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword))
			{
				this.firewallPort = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword))
			{
				this.firewallServer = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword))
			{
				this.firewallType = "NONE";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword))
			{
				this.firewallUser = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword))
			{
				this.includeDualTable = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword))
			{
				this.limitKeySize = "255";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword))
			{
				this.location = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword))
			{
				this.logfile = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword))
			{
				this.mapToInt = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword))
			{
				this.mapToLongVarchar = "-1";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword))
			{
				this.mapToWVarchar = true;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword))
			{
				this.maximumColumnSize = "16000";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword))
			{
				this.maxLogFileSize = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword))
			{
				this.oauthClientId = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword))
			{
				this.oauthClientSecret = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword))
			{
				this.offline = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword))
			{
				this.other = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Page Size") == 0 && base.Remove(keyword))
			{
				// Example: after PageSize = "500", Remove("page size") matches "Page Size",
				// removes the entry, restores "1000" and returns true. A second call returns
				// false.
				this.pageSize = "1000";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword))
			{
				this.proxyAuthScheme = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword))
			{
				this.proxyAutoDetect = true;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword))
			{
				this.proxyPassword = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword))
			{
				this.proxyPort = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword))
			{
				this.proxyServer = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword))
			{
				this.proxySslType = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword))
			{
				this.proxyUser = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword))
			{
				this.pseudoColumns = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword))
			{
				this.queryCache = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword))
			{
				this.isReadonly = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "REST Endpoint") == 0 && base.Remove(keyword))
			{
				this.restEndpoint = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword))
			{
				this.runtimeKey = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Schema") == 0 && base.Remove(keyword))
			{
				this.schema = "REST";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "SOAP Endpoint") == 0 && base.Remove(keyword))
			{
				this.soapEndpoint = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword))
			{
				this.sslCert = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword))
			{
				this.tables = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword))
			{
				this.timeout = "60";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword))
			{
				this.upperCaseIdentifiers = false;
				return true;
			}
			if (this.keyComparer.Compare(keyword, "User Id") == 0 && base.Remove(keyword))
			{
				this.userId = "";
				return true;
			}
			if (this.keyComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword))
			{
				this.verbosity = "1";
				return true;
			}
			// Reached when the keyword is not in the supported list or was supported but absent
			// from the base dictionary.
			return false;
		}

		/// <summary>
		/// Builds, but does not throw, an ArgumentException. The message is produced by
		/// ResourceFormatter.Y from a format string containing a {0} placeholder and the keyword as
		/// its only argument. Callers throw the result themselves.
		/// </summary>
		private Exception CreateKeywordNotSupportedException(string keyword)
		{
			return new ArgumentException(ResourceFormatter.Y("Keyword not supported: '{0}'", new object[]
			{
				keyword
			}));
		}

		/// <summary>
		/// Writes through the base indexer, not this class's override, so V is not consulted. Every
		/// value is stored in string form, with null becoming "" and bools becoming "True" or
		/// "False".
		/// </summary>
		private void SetBaseValue(string keyword, object value)
		{
			base[keyword] = Convert.ToString(value);
		}

		[SpecialName]
		internal Dictionary<string, string> GetOverrideMap()
		{
			// Lazily created on first request and handed out by reference, so callers add entries
			// straight into the builder's own dictionary.
			if (this.overrideMap == null)
			{
				this.overrideMap = new Dictionary<string, string>();
			}
			return this.overrideMap;
		}

		[SpecialName]
		private List<string> GetUndocumentedProperties()
		{
			if (this.undocumentedProperties == null)
			{
				// Starts from a freshly created default list, so later additions do not change
				// what CreateDefaultUndocumentedProperties returns next time.
				this.undocumentedProperties = MarketoConnectionStringBuilder.CreateDefaultUndocumentedProperties();
				// Extra names come from the UndocumentedProperties configuration setting. An empty
				// or missing value leaves only the defaults.
				string str = MarketoConfiguration.Settings.S("UndocumentedProperties");
				if (!string.IsNullOrEmpty(str))
				{
					string[] array = StringSplitter.S(str, true, ",");
					for (int i = 0; i < array.Length; i++)
					{
						string value = array[i];
						// Normalizes each configured name to lower case with all whitespace
						// removed. For example, " Cache Command Timeout " becomes
						// "cachecommandtimeout", matching the form of the default entries.
						// Duplicates are appended again rather than skipped.
						string item = Regex.Replace(value.ToLower(), "\\s+", string.Empty);
						this.undocumentedProperties.Add(item);
					}
				}
			}
			return this.undocumentedProperties;
		}

		/// <summary>
		/// Returns a new list on every call, holding lower-case names without spaces. A caller that
		/// appends to it does not affect later calls.
		/// </summary>
		private static List<string> CreateDefaultUndocumentedProperties()
		{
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
	}
}
