/*
 * Presents a provider connection string as typed, designer-friendly properties on top of
 * DbConnectionStringBuilder's keyword dictionary. Each property keeps its value in a private field
 * and, when set, also writes it as text into the base dictionary under a spaced display keyword,
 * so the field and the base entry change together. Clear and Remove put every field back to the
 * same default that the property's DefaultValue attribute names, and Keys reports the fixed set of
 * display keywords. The constructor clears first and then applies a connection string; for null or
 * empty input it applies the result of A() instead. Two lazily built side collections hang off the
 * same instance: a string map and a list of extra normalized keyword names.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace App.Identity
{
	[TypeConverter(typeof(PropertySortingConverter))]
	[DefaultProperty("CallbackURL")]
	internal partial class ProviderConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Chains to the string constructor with an empty string, so a new builder takes the
		/// fallback branch in ApplyConnectionString and starts from whatever A() returns rather
		/// than from an empty dictionary.
		/// </summary>
		public ProviderConnectionStringBuilder() : this("")
		{
		}

		// start helper fields        --------------------------------------------

		private bool autoCache;
		/// <summary>
		/// These are the backing fields for the typed properties: they hold the typed values while
		/// the base dictionary holds the same values as text. Their starting values come from
		/// Clear, which the constructor runs before anything else, not from these declarations.
		/// </summary>
		private string cacheConnection;
		private string cacheLocation;
		private bool cacheMetadata;
		private string cacheProvider;
		private string callbackUrl;
		private string firewallPassword;
		private string firewallPort;
		private string firewallServer;
		private string firewallType;
		private string firewallUser;
		private bool includeDualTable;
		private string limitKeySize;
		private string location;
		private string logFile;
		private bool mapToInt;
		private string mapToLongVarchar;
		private bool mapToWVarchar;
		private string maximumColumnSize;
		private string maxLogFileSize;
		private string oauthClientId;
		private string oauthClientSecret;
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
		private bool readOnly;
		private string runtimeKey;
		private string sslServerCert;
		private string tables;
		private string timeout;
		private bool upperCaseIdentifiers;
		private string verbosity;

		/// <summary>
		/// This map is created lazily. Clear drops it by setting it to null, so the first
		/// GetCachedValues call after a Clear hands out a fresh empty dictionary, and a reference
		/// taken earlier no longer belongs to this builder.
		/// </summary>
		private Dictionary<string, string> cachedValues;
		[SpecialName]
		internal Dictionary<string, string> GetCachedValues()
		{
			// The map is created on first use only; every caller shares and changes the same
			// instance until the next Clear.
			if (this.cachedValues == null)
			{
				this.cachedValues = new Dictionary<string, string>();
			}
			return this.cachedValues;
		}

		/// <summary>
		/// The list is built on first request and then kept for the life of the builder. Clear does
		/// not reset it, so the configuration read at that moment stays in effect.
		/// </summary>
		private List<string> undocumentedProperties = null;
		[SpecialName]
		private List<string> GetUndocumentedProperties()
		{
			if (this.undocumentedProperties == null)
			{
				// Each build starts from a new copy of the built-in names, so adding configured
				// names never changes the list that GetDefaultUndocumentedProperties returns next
				// time.
				this.undocumentedProperties = ProviderConnectionStringBuilder.GetDefaultUndocumentedProperties();
				// Extra names come from the "UndocumentedProperties" setting, read through
				// App.Items.ProviderSettings; a null or empty result leaves only the built-in
				// list.
				string configured = App.Items.ProviderSettings.p.U("UndocumentedProperties");

				if (!string.IsNullOrEmpty(configured))
				{
					// AttributeHelper.A, called with true and ",", turns the configured text into
					// an array of names that are added one by one.
					string[] names = App.Items.AttributeHelper.A(configured, true, ",");
					foreach (string name in names)
					{
						// Each name is lower-cased and has every whitespace run removed, so it
						// takes the same form as the built-in entries. For example " Max Log Size
						// " becomes "maxlogsize". A name already in the list is added again,
						// because nothing checks for duplicates.
						string normalized = Regex.Replace(name.ToLower(), "\\s+", string.Empty);
						this.undocumentedProperties.Add(normalized);
					}
				}
			}
			return this.undocumentedProperties;
		}

		/// <summary>
		/// The built-in names are lower-case with no spaces. Several of them, such as logfile,
		/// timeout and verbosity, are the lower-cased, space-stripped forms of keywords this
		/// builder also exposes as typed properties.
		/// </summary>
		private static List<string> GetDefaultUndocumentedProperties()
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
				"logfile",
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
				"sslcert",
				"supportaccesslinkedmode",
				"timeout",
				"verbosity"
			});
		}
		/// <summary>
		/// Holds the result of the Keys getter. It is built on first access and never reset, since
		/// the keyword set is fixed.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> keys = null;
		/// <summary>
		/// Remove uses this ordinal, case-insensitive comparison, so "auto cache" and "AUTO CACHE"
		/// both match "Auto Cache".
		/// </summary>
		private System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;

		// constructor with current value ----------------------------------------------------
		public ProviderConnectionStringBuilder(string connectionString)
		{
			// Clear has to come first. It empties the base dictionary and sets every backing field
			// to its default, so values from the applied string land on a known baseline.
			this.Clear();
			this.ApplyConnectionString(connectionString);
		}

		// end constructor with current value ------------------------------------------------


		[SpecialName]
		public void ApplyConnectionString(string connectionString)
		{
			// Null and empty are handled the same way and replaced by the value returned from A().
			// Any other text, even whitespace only, goes straight to the base ConnectionString
			// setter, which parses it into keyword/value pairs.
			if (string.IsNullOrEmpty(connectionString))
			{
				this.ConnectionString = this.A();
			}
			else {
				this.ConnectionString = connectionString;
			}
		}


		// start standard properties ---------------------------------------------------------

		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache
		{
			// Reads only the field; the text copy in the base dictionary is written by the setter
			// and is never read here.
			get
			{
				return this.autoCache;
			}
			// The field is written before StoreValue. Convert.ToString stores the bool as the text
			// "True" or "False", so the connection text carries Auto Cache=True rather than a
			// number.
			set
			{
				this.autoCache = value;
				this.StoreValue("Auto Cache", value);
			}
		}


		/// <summary>
		/// Setting null leaves the field null, but Convert.ToString turns it into an empty string
		/// in the base dictionary, so the getter and the stored text differ in that case.
		/// </summary>
		[Description("The connection string for the cache database.")]
		[DisplayName("Cache Connection")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheConnection
		{
			get
			{
				return this.cacheConnection;
			}
			set
			{
				this.cacheConnection = value;
				this.StoreValue("Cache Connection", value);
			}
		}

		[Description("Specifies the path to the cache when caching to a file.")]
		[DisplayName("Cache Location")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheLocation
		{
			get
			{
				return this.cacheLocation;
			}
			set
			{
				this.cacheLocation = value;
				this.StoreValue("Cache Location", value);
			}
		}

		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[DisplayName("Cache Metadata")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool CacheMetadata
		{
			get
			{
				return this.cacheMetadata;
			}
			set
			{
				this.cacheMetadata = value;
				this.StoreValue("Cache Metadata", value);
			}
		}


		[Description("The name of the provider to be used to cache data.")]
		[DisplayName("Cache Provider")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheProvider
		{
			get
			{
				return this.cacheProvider;
			}
			set
			{
				this.cacheProvider = value;
				this.StoreValue("Cache Provider", value);
			}
		}


		/// <summary>
		/// The keyword is "Callback URL" with URL in capitals. The display name, the Keys entry and
		/// Remove all use this exact spelling, although Remove accepts any casing.
		/// </summary>
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[DisplayName("Callback URL")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CallbackUrl
		{
			get
			{
				return this.callbackUrl;
			}
			set
			{
				this.callbackUrl = value;
				this.StoreValue("Callback URL", value);
			}
		}


		/// <summary>
		/// PasswordPropertyText makes a property grid mask the value, but the setter still writes
		/// the plain text into the base dictionary, and from there into the ConnectionString text.
		/// </summary>
		[Description("A password, if authentication is required to connect through a firewall.")]
		[PasswordPropertyText(true)]
		[DisplayName("Firewall Password")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallPassword
		{
			get
			{
				return this.firewallPassword;
			}
			set
			{
				this.firewallPassword = value;
				this.StoreValue("Firewall Password", value);
			}
		}


		/// <summary>
		/// The port is kept as a string, not a number, so no range or format check happens here;
		/// "abc" is stored exactly as given.
		/// </summary>
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[DisplayName("Firewall Port")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallPort
		{
			get
			{
				return this.firewallPort;
			}
			set
			{
				this.firewallPort = value;
				this.StoreValue("Firewall Port", value);
			}
		}


		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DisplayName("Firewall Server")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallServer
		{
			get
			{
				return this.firewallServer;
			}
			set
			{
				this.firewallServer = value;
				this.StoreValue("Firewall Server", value);
			}
		}


		/// <summary>
		/// The default "NONE" is the first of the listed standard values, and both Clear and Remove
		/// reset the field to it.
		/// </summary>
		[Description("The type of firewall to connect through.")]
		[DisplayName("Firewall Type")]
		[Category("Firewall")]
		[StandardValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(DelimitedValuesConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("NONE")]
		public string FirewallType
		{
			get
			{
				return this.firewallType;
			}
			set
			{
				this.firewallType = value;
				this.StoreValue("Firewall Type", value);
			}
		}


		[Description("The user name to authenticate with the firewall.")]
		[DisplayName("Firewall User")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallUser
		{
			get
			{
				return this.firewallUser;
			}
			set
			{
				this.firewallUser = value;
				this.StoreValue("Firewall User", value);
			}
		}

		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DisplayName("Include Dual Table")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool IncludeDualTable
		{
			get
			{
				return this.includeDualTable;
			}
			set
			{
				this.includeDualTable = value;
				this.StoreValue("Include Dual Table", value);
			}
		}

		/// <summary>
		/// Numeric settings such as this one, Maximum Column Size and Timeout are strings. Clear
		/// and Remove restore their defaults ("255", "16000", "60") in the field only, without
		/// writing anything to the base dictionary.
		/// </summary>
		[Description("The maximum length of a primary key column.")]
		[DisplayName("Limit Key Size")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("255")]
		public string LimitKeySize
		{
			get
			{
				return this.limitKeySize;
			}
			set
			{
				this.limitKeySize = value;
				this.StoreValue("Limit Key Size", value);
			}
		}


		/// <summary>
		/// Editor names the UITypeEditor type a property grid opens for this value; what gets
		/// stored is just the path text.
		/// </summary>
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
		[DisplayName("Location")]
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Location
		{
			get
			{
				return this.location;
			}
			set
			{
				this.location = value;
				this.StoreValue("Location", value);
			}
		}


		/// <summary>
		/// The property is called LogFile but its keyword is "Logfile". Code that reads the base
		/// dictionary or calls Remove must use the keyword, not the property name.
		/// </summary>
		[Description("A path to the log file.")]
		[Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
		[DisplayName("Logfile")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string LogFile
		{
			get
			{
				return this.logFile;
			}
			set
			{
				this.logFile = value;
				this.StoreValue("Logfile", value);
			}
		}

		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[DisplayName("Map To Int")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool MapToInt
		{
			get
			{
				return this.mapToInt;
			}
			set
			{
				this.mapToInt = value;
				this.StoreValue("Map To Int", value);
			}
		}

		/// <summary>
		/// The default "-1" is kept as text; nothing in this class interprets it.
		/// </summary>
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DisplayName("Map To Long Varchar")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
		public string MapToLongVarchar
		{
			get
			{
				return this.mapToLongVarchar;
			}
			set
			{
				this.mapToLongVarchar = value;
				this.StoreValue("Map To Long Varchar", value);
			}
		}

		/// <summary>
		/// This is one of only two bool properties whose default is true, the other being Proxy
		/// Auto Detect, so Clear and Remove set it to true rather than false.
		/// </summary>
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[DisplayName("Map To WVarchar")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool MapToWVarchar
		{
			get
			{
				return this.mapToWVarchar;
			}
			set
			{
				this.mapToWVarchar = value;
				this.StoreValue("Map To WVarchar", value);
			}
		}


		[Description("The maximum column size.")]
		[DisplayName("Maximum Column Size")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("16000")]
		public string MaximumColumnSize
		{
			get
			{
				return this.maximumColumnSize;
			}
			set
			{
				this.maximumColumnSize = value;
				this.StoreValue("Maximum Column Size", value);
			}
		}

		/// <summary>
		/// Free-form text such as 10MB; this class does no parsing or unit check on it.
		/// </summary>
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DisplayName("Max Log File Size")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string MaxLogFileSize
		{
			get
			{
				return this.maxLogFileSize;
			}
			set
			{
				this.maxLogFileSize = value;
				this.StoreValue("Max Log File Size", value);
			}
		}


		[DisplayName("OAuth Client Id")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientId
		{
			get
			{
				return this.oauthClientId;
			}
			set
			{
				this.oauthClientId = value;
				this.StoreValue("OAuth Client Id", value);
			}
		}

		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[DisplayName("OAuth Client Secret")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string OAuthClientSecret
		{
			get
			{
				return this.oauthClientSecret;
			}
			set
			{
				this.oauthClientSecret = value;
				this.StoreValue("OAuth Client Secret", value);
			}
		}


		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DisplayName("Offline")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool Offline
		{
			get
			{
				return this.offline;
			}
			set
			{
				this.offline = value;
				this.StoreValue("Offline", value);
			}
		}

		/// <summary>
		/// Holds further settings as one text value under the single keyword "Other"; this class
		/// does not split it into parts.
		/// </summary>
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Other")]
		[DefaultValue("")]
		public string Other
		{
			get
			{
				return this.other;
			}
			set
			{
				this.other = value;
				this.StoreValue("Other", value);
			}
		}

		/// <summary>
		/// Unlike Firewall Type, the reset value here is empty rather than one of the standard
		/// values, so an untouched builder leaves the scheme blank.
		/// </summary>
		[DisplayName("Proxy Auth Scheme")]
		[Category("Proxy")]
		[TypeConverter(typeof(DelimitedValuesConverter))]
		[StandardValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[DefaultValue("")]
		public string ProxyAuthScheme
		{
			get
			{
				return this.proxyAuthScheme;
			}
			set
			{
				this.proxyAuthScheme = value;
				this.StoreValue("Proxy Auth Scheme", value);
			}
		}

		[DisplayName("Proxy Auto Detect")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[DefaultValue(true)]
		public bool ProxyAutoDetect
		{
			get
			{
				return this.proxyAutoDetect;
			}
			set
			{
				this.proxyAutoDetect = value;
				this.StoreValue("Proxy Auto Detect", value);
			}
		}


		[Description("A password, if authenticating with a proxy server.")]
		[DisplayName("Proxy Password")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string ProxyPassword
		{
			get
			{
				return this.proxyPassword;
			}
			set
			{
				this.proxyPassword = value;
				this.StoreValue("Proxy Password", value);
			}
		}


		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DisplayName("Proxy Port")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyPort
		{
			get
			{
				return this.proxyPort;
			}
			set
			{
				this.proxyPort = value;
				this.StoreValue("Proxy Port", value);
			}
		}


		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DisplayName("Proxy Server")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyServer
		{
			get
			{
				return this.proxyServer;
			}
			set
			{
				this.proxyServer = value;
				this.StoreValue("Proxy Server", value);
			}
		}


		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[DisplayName("Proxy SSL Type")]
		[Category("Proxy")]
		[StandardValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		[TypeConverter(typeof(DelimitedValuesConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxySslType
		{
			get
			{
				return this.proxySslType;
			}
			set
			{
				this.proxySslType = value;
				this.StoreValue("Proxy SSL Type", value);
			}
		}


		[Description("A user name, if authentication is to be used for the proxy.")]
		[DisplayName("Proxy User")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyUser
		{
			get
			{
				return this.proxyUser;
			}
			set
			{
				this.proxyUser = value;
				this.StoreValue("Proxy User", value);
			}
		}

		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[DisplayName("Pseudo Columns")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string PseudoColumns
		{
			get
			{
				return this.pseudoColumns;
			}
			set
			{
				this.pseudoColumns = value;
				this.StoreValue("Pseudo Columns", value);
			}
		}


		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DisplayName("Query Cache")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string QueryCache
		{
			get
			{
				return this.queryCache;
			}
			set
			{
				this.queryCache = value;
				this.StoreValue("Query Cache", value);
			}
		}

		/// <summary>
		/// The keyword is "Readonly", written as one word, not "Read Only".
		/// </summary>
		[Description("You can use this property to enforce read-only access to Smartsheet from the provider.")]
		[DisplayName("Readonly")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get
			{
				return this.readOnly;
			}
			set
			{
				this.readOnly = value;
				this.StoreValue("Readonly", value);
			}
		}

		/// <summary>
		/// Stored under the short keyword "RTK", which is also the display name, so Remove("Runtime
		/// Key") returns false.
		/// </summary>
		[Description("The runtime key used for licensing.")]
		[DisplayName("RTK")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string RuntimeKey
		{
			get
			{
				return this.runtimeKey;
			}
			set
			{
				this.runtimeKey = value;
				this.StoreValue("RTK", value);
			}
		}


		/// <summary>
		/// MultilineStringEditor lets a property grid edit this as multi-line text, and the whole
		/// text, line breaks included, goes into the base dictionary.
		/// </summary>
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DisplayName("SSL Server Cert")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string SslServerCert
		{
			get
			{
				return this.sslServerCert;
			}
			set
			{
				this.sslServerCert = value;
				this.StoreValue("SSL Server Cert", value);
			}
		}

		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[Category("Schema")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Tables
		{
			get
			{
				return this.tables;
			}
			set
			{
				this.tables = value;
				this.StoreValue("Tables", value);
			}
		}

		[DefaultValue("60")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DisplayName("Timeout")]
		public string Timeout
		{
			get
			{
				return this.timeout;
			}
			set
			{
				this.timeout = value;
				this.StoreValue("Timeout", value);
			}
		}

		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DisplayName("Upper Case Identifiers")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return this.upperCaseIdentifiers;
			}
			set
			{
				this.upperCaseIdentifiers = value;
				this.StoreValue("Upper Case Identifiers", value);
			}
		}

		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DisplayName("Verbosity")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("1")]
		public string Verbosity
		{
			get
			{
				return this.verbosity;
			}
			set
			{
				this.verbosity = value;
				this.StoreValue("Verbosity", value);
			}
		}


		// end standard properties -----------------------------------------------------------


		// start system indexer --------------------------------

		public override object this[string keyword]
		{
			// Looks the keyword up through TryGetValue. When that returns false, the getter throws
			// an ArgumentException naming the keyword instead of returning null.
			get
			{
				object result = null;
				if (this.TryGetValue(keyword, out result))
				{
					return result;
				}
				throw this.KeywordNotSupported(keyword);
			}
			// Hands the work to T. A false result is treated as an unsupported keyword and raises
			// the same exception as the getter.
			set
			{
				if (!this.T(keyword, value))
				{
					throw this.KeywordNotSupported(keyword);
				}
			}
		}

		// end system indexer --------------------------------



		// start overriden methods --------------------------------

		public override void Clear()
		{
			// base.Clear empties the keyword dictionary first. The resets that follow change the
			// fields only, so after Clear, FirewallType returns "NONE" while the base dictionary
			// has no Firewall Type entry until a setter runs.
			base.Clear();
			this.autoCache = false;
			this.cacheConnection = "";
			this.cacheLocation = "";
			this.cacheMetadata = false;
			this.cacheProvider = "";
			this.callbackUrl = "";
			this.firewallPassword = "";
			this.firewallPort = "";
			this.firewallServer = "";
			this.firewallType = "NONE";
			this.firewallUser = "";
			this.includeDualTable = false;
			this.limitKeySize = "255";
			this.location = "";
			this.logFile = "";
			this.mapToInt = false;
			this.mapToLongVarchar = "-1";
			this.mapToWVarchar = true;
			this.maximumColumnSize = "16000";
			this.maxLogFileSize = "";
			this.oauthClientId = "";
			this.oauthClientSecret = "";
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
			this.readOnly = false;
			this.runtimeKey = "";
			this.sslServerCert = "";
			this.tables = "";
			this.timeout = "60";
			this.upperCaseIdentifiers = false;
			this.verbosity = "1";
			// Dropping the map here is what makes GetCachedValues start over. The keys collection
			// and the undocumented-name list both survive Clear.
			this.cachedValues = null;
		}

		public override System.Collections.ICollection Keys
		{
			get
			{
				// The collection is built only once; every later call returns the same read-only
				// collection, so callers cannot add keys through it.
				if (this.keys == null)
				{
					List<string> f = new List<string>();

					// There is one keyword per typed property, in the order the properties are
					// declared. Each string must match the keyword that property passes to
					// StoreValue and the one Remove tests for.
					f.Add("Auto Cache");

					f.Add("Cache Connection");

					f.Add("Cache Location");

					f.Add("Cache Metadata");

					f.Add("Cache Provider");

					f.Add("Callback URL");

					f.Add("Firewall Password");

					f.Add("Firewall Port");

					f.Add("Firewall Server");

					f.Add("Firewall Type");

					f.Add("Firewall User");

					f.Add("Include Dual Table");

					f.Add("Limit Key Size");

					f.Add("Location");

					f.Add("Logfile");

					f.Add("Map To Int");

					f.Add("Map To Long Varchar");

					f.Add("Map To WVarchar");

					f.Add("Maximum Column Size");

					f.Add("Max Log File Size");

					f.Add("OAuth Client Id");

					f.Add("OAuth Client Secret");

					f.Add("Offline");

					f.Add("Other");

					f.Add("Proxy Auth Scheme");

					f.Add("Proxy Auto Detect");

					f.Add("Proxy Password");

					f.Add("Proxy Port");

					f.Add("Proxy Server");

					f.Add("Proxy SSL Type");

					f.Add("Proxy User");

					f.Add("Pseudo Columns");

					f.Add("Query Cache");

					f.Add("Readonly");

					f.Add("RTK");

					f.Add("SSL Server Cert");

					f.Add("Tables");

					f.Add("Timeout");

					f.Add("Upper Case Identifiers");

					f.Add("Verbosity");

					// Copying to an array before wrapping means the cached collection does not
					// depend on the temporary list.
					this.keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(f.ToArray());
				}
				return this.keys;
			}

		}

		public override bool Remove(string keyword)
		{
			// Each test first matches the keyword case-insensitively and only then calls
			// base.Remove, so a field is reset only when an entry really existed. If the name
			// matches but the base dictionary has no entry, && yields false and control falls
			// through to the remaining tests, none of which match, ending at return false.
			if ((this.comparer.Compare(keyword, "Auto Cache") == 0) && base.Remove(keyword))
			{

				this.autoCache = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Cache Connection") == 0) && base.Remove(keyword))
			{

				this.cacheConnection = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Cache Location") == 0) && base.Remove(keyword))
			{

				this.cacheLocation = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Cache Metadata") == 0) && base.Remove(keyword))
			{

				this.cacheMetadata = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Cache Provider") == 0) && base.Remove(keyword))
			{

				this.cacheProvider = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Callback URL") == 0) && base.Remove(keyword))
			{

				this.callbackUrl = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Firewall Password") == 0) && base.Remove(keyword))
			{

				this.firewallPassword = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Firewall Port") == 0) && base.Remove(keyword))
			{

				this.firewallPort = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Firewall Server") == 0) && base.Remove(keyword))
			{

				this.firewallServer = "";

				return true;
			}

			// Example: after FirewallType = "SOCKS5", Remove("firewall type") removes the base
			// entry, sets the field back to "NONE" and returns true. A second call returns false
			// because base.Remove finds nothing.
			if ((this.comparer.Compare(keyword, "Firewall Type") == 0) && base.Remove(keyword))
			{

				this.firewallType = "NONE";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Firewall User") == 0) && base.Remove(keyword))
			{

				this.firewallUser = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Include Dual Table") == 0) && base.Remove(keyword))
			{

				this.includeDualTable = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Limit Key Size") == 0) && base.Remove(keyword))
			{

				this.limitKeySize = "255";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Location") == 0) && base.Remove(keyword))
			{

				this.location = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Logfile") == 0) && base.Remove(keyword))
			{

				this.logFile = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Map To Int") == 0) && base.Remove(keyword))
			{

				this.mapToInt = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Map To Long Varchar") == 0) && base.Remove(keyword))
			{

				this.mapToLongVarchar = "-1";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Map To WVarchar") == 0) && base.Remove(keyword))
			{

				this.mapToWVarchar = true;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Maximum Column Size") == 0) && base.Remove(keyword))
			{

				this.maximumColumnSize = "16000";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Max Log File Size") == 0) && base.Remove(keyword))
			{

				this.maxLogFileSize = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "OAuth Client Id") == 0) && base.Remove(keyword))
			{

				this.oauthClientId = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "OAuth Client Secret") == 0) && base.Remove(keyword))
			{

				this.oauthClientSecret = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Offline") == 0) && base.Remove(keyword))
			{

				this.offline = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Other") == 0) && base.Remove(keyword))
			{

				this.other = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy Auth Scheme") == 0) && base.Remove(keyword))
			{

				this.proxyAuthScheme = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy Auto Detect") == 0) && base.Remove(keyword))
			{

				this.proxyAutoDetect = true;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy Password") == 0) && base.Remove(keyword))
			{

				this.proxyPassword = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy Port") == 0) && base.Remove(keyword))
			{

				this.proxyPort = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy Server") == 0) && base.Remove(keyword))
			{

				this.proxyServer = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy SSL Type") == 0) && base.Remove(keyword))
			{

				this.proxySslType = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Proxy User") == 0) && base.Remove(keyword))
			{

				this.proxyUser = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Pseudo Columns") == 0) && base.Remove(keyword))
			{

				this.pseudoColumns = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Query Cache") == 0) && base.Remove(keyword))
			{

				this.queryCache = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Readonly") == 0) && base.Remove(keyword))
			{

				this.readOnly = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "RTK") == 0) && base.Remove(keyword))
			{

				this.runtimeKey = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "SSL Server Cert") == 0) && base.Remove(keyword))
			{

				this.sslServerCert = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Tables") == 0) && base.Remove(keyword))
			{

				this.tables = "";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Timeout") == 0) && base.Remove(keyword))
			{

				this.timeout = "60";

				return true;
			}

			if ((this.comparer.Compare(keyword, "Upper Case Identifiers") == 0) && base.Remove(keyword))
			{

				this.upperCaseIdentifiers = false;

				return true;
			}

			if ((this.comparer.Compare(keyword, "Verbosity") == 0) && base.Remove(keyword))
			{

				this.verbosity = "1";

				return true;
			}

			// Reached for any keyword outside the fixed set, and for a known keyword that has no
			// stored entry. Unlike the indexer, Remove never throws for unknown keywords here.
			return false;
		}

		// end overriden methods -------------------------------

		// start internal support methods ----------------------

		private Exception KeywordNotSupported(string keyword)
		{
			// Builds the exception without throwing it, so callers write throw
			// KeywordNotSupported(...). The message goes through MessageFormatter.n with the
			// keyword as its only argument.
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		private void StoreValue(string keyword, object value)
		{
			// Writes through base rather than this, so the store skips the overridden indexer and
			// its T call. Convert.ToString turns bools into "True" or "False" and null into an
			// empty string.
			base[keyword] = Convert.ToString(value);
		}

		// end internal support methods ------------------------
	}
}
