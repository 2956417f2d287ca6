/*
 * Holds the settings of a feed data connection as a DbConnectionStringBuilder, exposing each
 * keyword both as a typed, attributed property for a property grid and as a string entry in the
 * base dictionary. Each property setter writes its private field and then mirrors the value,
 * converted to a string, into the base dictionary under a spaced display keyword, so the two views
 * stay in step. Clear and Remove put the fields back to the same defaults the initializers use,
 * and Keys reports a fixed keyword list rather than what is stored. Construction resets state and
 * then applies either the given connection string or a default one. A separate lazily built list
 * names extra keywords in lowercase, space-free form, extended from a configured value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SqlTypes;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
namespace App.Reporting  {
 [System.ComponentModel.DefaultProperty("Password")]
	[System.ComponentModel.TypeConverter(typeof(FeedConnectionStringBuilderConverter))]	
	internal partial class FeedConnectionStringBuilder : DbConnectionStringBuilder {

		#region Fields

	/// <summary>
	/// Numeric-looking settings such as "255", "16000" and "60" are kept as strings, so no parsing
	/// or range check happens on assignment; a value like "abc" for Timeout is accepted and
	/// mirrored as given.
	/// </summary>
	private string _auth_token = "";
	private bool _auto_cache = false;
	private string _cache_connection = "";
	private string _cache_location = "";
	private bool _cache_metadata = false;
	private string _firewallpassword = "";
	private string _firewallport = "";
	private string _firewallserver = "";
	private string _firewalltype = "NONE";
	private string _firewalluser = "";
	private bool _include_dual_table = false;
	private string _key_max_size = "255";
	private string _location = "";
	private string _logfile = "";
	private bool _map_to_int = false;
	private string _map_to_long_varchar = "-1";
	/// <summary>
	/// One of three bool fields that start as true, with _proxy_auto_detect and
	/// _support_enhanced_sql; Clear and Remove reset each to true, and SetValue mirrors it as
	/// "True".
	/// </summary>
	private bool _map_to_wvarchar = true;
	private string _maxcolumnsize = "16000";
	private string _max_log_file_size = "";
	private bool _offline = false;
	private string _other = "";
	private string _password = "";
	private string _proxy_auth_scheme = "";
	private bool _proxy_auto_detect = true;
	private string _proxy_password = "";
	private string _proxy_port = "";
	private string _proxy_server = "";
	private string _proxy_ssl_type = "";
	private string _proxy_user = "";
	private string _pseudo_columns = "";
	private string _query_cache = "";
	private bool _readonly = false;
	private string _rtk = "";
	private string _ssl_cert = "";
	private bool _support_enhanced_sql = true;
	private string _tables = "";
	private string _timeout = "60";
	private bool _upper_case_identifiers = false;
	private string _url = "";
	private string _user = "";
	private string _verbosity = "1";

	/// <summary>
	/// Extra key/value pairs outside the typed set; it stays null until
	/// GetOrCreateUndocumentedPropertyValues first asks for it, and Clear sets it back to null,
	/// discarding any pairs stored.
	/// </summary>
	private Dictionary<string, string> Capabilities = null;
	/// <summary>
	/// Cache for GetUndocumentedProperties, built once per instance; Clear does not reset it, so
	/// the configured names are fetched only on the first call.
	/// </summary>
	private List<string> _undocumentedProperties = null;

	/// <summary>
	/// Cache for Keys, filled on first read and kept for the life of the instance.
	/// </summary>
	private ReadOnlyCollection<string> _knownKeywords = null;
	/// <summary>
	/// Used only by Remove, matching keywords with an ordinal, case-insensitive comparison, so
	/// "timeout" and "TIMEOUT" both reach the Timeout branch.
	/// </summary>
	private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		#endregion Fields

		#region Constructors

	/// <summary>
	/// Passing "" sends the call through the empty-string branch of ApplyConnectionString, so a
	/// builder made this way starts from GetDefaultConnectionString rather than from nothing.
	/// </summary>
	public FeedConnectionStringBuilder() : this("")
	{
	}		
	
	public FeedConnectionStringBuilder(string connectionString)
	{
		// Clear runs first so the fields, the base dictionary and Capabilities are at their
		// defaults before any keyword from the string is applied.
		Clear();
		ApplyConnectionString(connectionString);
	}

	/// <summary>
	/// Public so a caller can apply a string again later; the assignment goes through the base
	/// ConnectionString setter, which replaces the current contents rather than merging with them
	/// and throws ArgumentException for a malformed string.
	/// </summary>
	public void ApplyConnectionString(string connectionString)
	{
		// Null and "" are treated alike: both fall back to the value GetDefaultConnectionString
		// returns.
		if (string.IsNullOrEmpty(connectionString)) {
			ConnectionString = GetDefaultConnectionString();
		} else {
			ConnectionString = connectionString;
		}
	}

		#endregion Constructors


		#region Public Properties

		/// <summary>
		///  Auth Token
		/// </summary>
		[System.ComponentModel.DisplayName("Auth Token")]
		[System.ComponentModel.Description("The token used for authentication.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Feed")]


		public string AuthToken
		{
			get { return _auth_token;  }
			// The field is written before SetValue, and SetValue uses the base indexer directly,
			// so assigning a property never runs the overridden indexer or SetKeywordValue; the
			// keyword literal here must match the entry in Keys and the one in Remove, apart from
			// case.
			set { _auth_token = value; SetValue("Auth Token", value); }
		}

		/// <summary>
		///  Auto Cache
		/// </summary>
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("The AutoCache property controls automatic caching of data.")]
		[System.ComponentModel.DisplayName("Auto Cache")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue(false)]

		public bool AutoCache
		{
			get { return _auto_cache;  }
			// For bool properties Convert.ToString yields "True" or "False", so AutoCache = true
			// leaves the pair Auto Cache=True in ConnectionString.
			set { _auto_cache = value; SetValue("Auto Cache", value); }
		}

		/// <summary>
		///  Cache Connection
		/// </summary>
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("The connection string for the cache database.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Connection")]
		[System.ComponentModel.DefaultValue("")]

		public string CacheConnection
		{
			get { return _cache_connection;  }
			set { _cache_connection = value; SetValue("Cache Connection", value); }
		}

		/// <summary>
		///  Cache Location
		/// </summary>
		[System.ComponentModel.DisplayName("Cache Location")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]

		public string CacheLocation
		{
			get { return _cache_location;  }
			set { _cache_location = value; SetValue("Cache Location", value); }
		}

		/// <summary>
		///  Cache Metadata
		/// </summary>
		[System.ComponentModel.DisplayName("Cache Metadata")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]

		public bool CacheMetadata
		{
			get { return _cache_metadata;  }
			// Stored as a plain flag; the setter does not look at CacheConnection or
			// CacheLocation.
			set { _cache_metadata = value; SetValue("Cache Metadata", value); }
		}

		/// <summary>
		///  Firewall Password
		/// </summary>
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A password, if authentication is required to connect through a firewall.")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.DisplayName("Firewall Password")]

		public string FirewallPassword
		{
			get { return _firewallpassword;  }
			// PasswordPropertyText only affects how the grid shows the value; the setter stores it
			// in the field and in the base dictionary the same way as any other key.
			set { _firewallpassword = value; SetValue("Firewall Password", value); }
		}

		/// <summary>
		///  Firewall Port
		/// </summary>
		[System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[System.ComponentModel.DisplayName("Firewall Port")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Firewall")]

		public string FirewallPort
		{
			get { return _firewallport;  }
			set { _firewallport = value; SetValue("Firewall Port", value); }
		}

		/// <summary>
		///  Firewall Server
		/// </summary>
		[System.ComponentModel.DisplayName("Firewall Server")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]

		public string FirewallServer
		{
			get { return _firewallserver;  }
			set { _firewallserver = value; SetValue("Firewall Server", value); }
		}

		/// <summary>
		///  Firewall Type
		/// </summary>
		[System.ComponentModel.Description("The type of firewall to connect through.")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.TypeConverter(typeof(ValueListConverter))]
		[ValidValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[System.ComponentModel.DisplayName("Firewall Type")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("NONE")]

		public string FirewallType
		{
			get { return _firewalltype;  }
			// ValidValues and ValueListConverter shape what the grid offers, but this setter
			// stores any string, so "socks5" or an unlisted name is kept exactly as given.
			set { _firewalltype = value; SetValue("Firewall Type", value); }
		}

		/// <summary>
		///  Firewall User
		/// </summary>
		[System.ComponentModel.Description("The user name to authenticate with the firewall.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.DisplayName("Firewall User")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public string FirewallUser
		{
			get { return _firewalluser;  }
			set { _firewalluser = value; SetValue("Firewall User", value); }
		}

		/// <summary>
		///  Include Dual Table
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Include Dual Table")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[System.ComponentModel.DefaultValue(false)]

		public bool IncludeDualTable
		{
			get { return _include_dual_table;  }
			set { _include_dual_table = value; SetValue("Include Dual Table", value); }
		}

		/// <summary>
		///  Limit Key Size
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Limit Key Size")]
		[System.ComponentModel.DefaultValue("255")]
		[System.ComponentModel.Description("The maximum length of a primary key column.")]

		public string LimitKeySize
		{
			get { return _key_max_size;  }
			// Property name, field name and keyword differ here: LimitKeySize writes _key_max_size
			// and the keyword "Limit Key Size", with the string default "255".
			set { _key_max_size = value; SetValue("Limit Key Size", value); }
		}

		/// <summary>
		///  Location
		/// </summary>
		[System.ComponentModel.DisplayName("Location")]
		[System.ComponentModel.Editor(typeof(DirectoryPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]

		public string Location
		{
			get { return _location;  }
			// The Editor attribute only adds a folder picker to the grid; the setter does not
			// check that the path exists.
			set { _location = value; SetValue("Location", value); }
		}

		/// <summary>
		///  Logfile
		/// </summary>
		[System.ComponentModel.DisplayName("Logfile")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("A path to the log file.")]
		[System.ComponentModel.Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]

		public string Logfile
		{
			get { return _logfile;  }
			set { _logfile = value; SetValue("Logfile", value); }
		}

		/// <summary>
		///  Map To Int
		/// </summary>
		[System.ComponentModel.DisplayName("Map To Int")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public bool MapToInt
		{
			get { return _map_to_int;  }
			set { _map_to_int = value; SetValue("Map To Int", value); }
		}

		/// <summary>
		///  Map To Long Varchar
		/// </summary>
		[System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[System.ComponentModel.DefaultValue("-1")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Map To Long Varchar")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public string MapToLongVarchar
		{
			get { return _map_to_long_varchar;  }
			// The default "-1" is kept as a string; the setter neither parses nor checks it.
			set { _map_to_long_varchar = value; SetValue("Map To Long Varchar", value); }
		}

		/// <summary>
		///  Map To WVarchar
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Map To WVarchar")]
		[System.ComponentModel.DefaultValue(true)]

		public bool MapToWVarchar
		{
			get { return _map_to_wvarchar;  }
			set { _map_to_wvarchar = value; SetValue("Map To WVarchar", value); }
		}

		/// <summary>
		///  Maximum Column Size
		/// </summary>
		[System.ComponentModel.DefaultValue("16000")]
		[System.ComponentModel.Description("The maximum column size.")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Maximum Column Size")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public string MaxClobSize
		{
			get { return _maxcolumnsize;  }
			// MaxClobSize is stored under the keyword "Maximum Column Size", so code going through
			// the indexer, Remove or ConnectionString must use that keyword, not the property
			// name.
			set { _maxcolumnsize = value; SetValue("Maximum Column Size", value); }
		}

		/// <summary>
		///  Max Log File Size
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Max Log File Size")]

		public string MaxLogFileSize
		{
			get { return _max_log_file_size;  }
			// Free text such as "10MB" is stored unparsed.
			set { _max_log_file_size = value; SetValue("Max Log File Size", value); }
		}

		/// <summary>
		///  Offline
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.DisplayName("Offline")]

		public bool Offline
		{
			get { return _offline;  }
			set { _offline = value; SetValue("Offline", value); }
		}

		/// <summary>
		///  Other
		/// </summary>
		[System.ComponentModel.DisplayName("Other")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public string Other
		{
			get { return _other;  }
			// Stored as one value under "Other" even when it holds several name=value pairs of its
			// own.
			set { _other = value; SetValue("Other", value); }
		}

		/// <summary>
		///  Password
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DisplayName("Password")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The password to use during authentication.")]
		[System.ComponentModel.Category("Authentication")]

		public string Password
		{
			get { return _password;  }
			set { _password = value; SetValue("Password", value); }
		}

		/// <summary>
		///  Proxy Auth Scheme
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(ValueListConverter))]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
		[System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC).")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DefaultValue("")]
		[ValidValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]

		public string ProxyAuthScheme
		{
			get { return _proxy_auth_scheme;  }
			// The empty default writes an empty entry; ValidValues lists the choices the grid
			// shows, but the setter accepts any string.
			set { _proxy_auth_scheme = value; SetValue("Proxy Auth Scheme", value); }
		}

		/// <summary>
		///  Proxy Auto Detect
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Auto Detect")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[System.ComponentModel.DefaultValue(true)]

		public bool ProxyAutoDetect
		{
			get { return _proxy_auto_detect;  }
			// True by default, and Clear and Remove restore true, so removing the keyword turns
			// the flag back on rather than off.
			set { _proxy_auto_detect = value; SetValue("Proxy Auto Detect", value); }
		}

		/// <summary>
		///  Proxy Password
		/// </summary>
		[System.ComponentModel.Description("A password, if authenticating with a proxy server.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Proxy Password")]
		[System.ComponentModel.Category("Proxy")]

		public string ProxyPassword
		{
			get { return _proxy_password;  }
			set { _proxy_password = value; SetValue("Proxy Password", value); }
		}

		/// <summary>
		///  Proxy Port
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Proxy Port")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80).")]

		public string ProxyPort
		{
			get { return _proxy_port;  }
			set { _proxy_port = value; SetValue("Proxy Port", value); }
		}

		/// <summary>
		///  Proxy Server
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[System.ComponentModel.DisplayName("Proxy Server")]
		[System.ComponentModel.DefaultValue("")]

		public string ProxyServer
		{
			get { return _proxy_server;  }
			set { _proxy_server = value; SetValue("Proxy Server", value); }
		}

		/// <summary>
		///  Proxy SSL Type
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.TypeConverter(typeof(ValueListConverter))]
		[ValidValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		[System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy SSL Type")]

		public string ProxySslType
		{
			get { return _proxy_ssl_type;  }
			set { _proxy_ssl_type = value; SetValue("Proxy SSL Type", value); }
		}

		/// <summary>
		///  Proxy User
		/// </summary>
		[System.ComponentModel.Description("A user name, if authentication is to be used for the proxy.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Proxy User")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public string ProxyUser
		{
			get { return _proxy_user;  }
			set { _proxy_user = value; SetValue("Proxy User", value); }
		}

		/// <summary>
		///  Pseudo Columns
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Pseudo Columns")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

		public string PseudoColumns
		{
			get { return _pseudo_columns;  }
			set { _pseudo_columns = value; SetValue("Pseudo Columns", value); }
		}

		/// <summary>
		///  Query Cache
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Query Cache")]

		public string QueryCache
		{
			get { return _query_cache;  }
			// A number of seconds kept as a string; the empty default is stored as an empty value.
			set { _query_cache = value; SetValue("Query Cache", value); }
		}

		/// <summary>
		///  Readonly
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Readonly")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("You can use this property to enforce read-only access to RSS from the provider.")]

		public bool ReadOnly
		{
			get { return _readonly;  }
			// The keyword is "Readonly" with a lowercase o, unlike the property name ReadOnly;
			// because Remove compares without case, either spelling removes it.
			set { _readonly = value; SetValue("Readonly", value); }
		}

		/// <summary>
		///  RTK
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The runtime key used for licensing.")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("RTK")]

		public string Rtk
		{
			get { return _rtk;  }
			// Stored under the uppercase keyword "RTK".
			set { _rtk = value; SetValue("RTK", value); }
		}

		/// <summary>
		///  SSL Cert
		/// </summary>
		[System.ComponentModel.DisplayName("SSL Cert")]
		[System.ComponentModel.Editor(typeof (System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The certificate to be accepted from the server when connecting using SSL.")]

		public string SslCert
		{
			get { return _ssl_cert;  }
			// The multiline editor lets the value contain line breaks, which are kept inside the
			// one stored string.
			set { _ssl_cert = value; SetValue("SSL Cert", value); }
		}

		/// <summary>
		///  Support Enhanced SQL
		/// </summary>
		[System.ComponentModel.Category("Data")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.DisplayName("Support Enhanced SQL")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("If the property is set to true, the provider will be able to handle SQL queries using a temporary database.")]

		public bool SupportEnhancedSQL
		{
			get { return _support_enhanced_sql;  }
			set { _support_enhanced_sql = value; SetValue("Support Enhanced SQL", value); }
		}

		/// <summary>
		///  Tables
		/// </summary>
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Tables")]

		public string Tables
		{
			get { return _tables;  }
			// The comma-separated list is stored as a single string and is not split here.
			set { _tables = value; SetValue("Tables", value); }
		}

		/// <summary>
		///  Timeout
		/// </summary>
		[System.ComponentModel.DisplayName("Timeout")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("60")]
		[System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[System.ComponentModel.Category("")]

		public string Timeout
		{
			get { return _timeout;  }
			// Default "60" as a string; the lowercase form "timeout" also appears in
			// BaseUndocumentedProperties.
			set { _timeout = value; SetValue("Timeout", value); }
		}

		/// <summary>
		///  Upper Case Identifiers
		/// </summary>
		[System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Upper Case Identifiers")]

		public bool UpperCaseIdentifiers
		{
			get { return _upper_case_identifiers;  }
			set { _upper_case_identifiers = value; SetValue("Upper Case Identifiers", value); }
		}

		/// <summary>
		///  URL
		/// </summary>
		[Url]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("URL")]
		[System.ComponentModel.Category("Feed")]
		[System.ComponentModel.Description("The URL of the feed.")]
		[System.ComponentModel.DefaultValue("")]

		public string Url
		{
			get { return _url;  }
			// Keyword is the uppercase "URL"; the text is stored without any format check in this
			// setter.
			set { _url = value; SetValue("URL", value); }
		}

		/// <summary>
		///  User
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DisplayName("User")]
		[System.ComponentModel.Description("The username to use during authentication.")]
		[System.ComponentModel.DefaultValue("")]

		public string User
		{
			get { return _user;  }
			set { _user = value; SetValue("User", value); }
		}

		/// <summary>
		///  Verbosity
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("1")]
		[System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.DisplayName("Verbosity")]

		public string Verbosity
		{
			get { return _verbosity;  }
			// Default "1" as a string, not a number.
			set { _verbosity = value; SetValue("Verbosity", value); }
		}

		#endregion Public Properties


		#region DbConnectionStringBuilder overrides

		/// <summary>
		/// Replaces the base indexer so that only keywords this builder accepts can be read or
		/// written; reads come from the stored entries and writes are handed to SetKeywordValue.
		/// </summary>
		public override object this[string keyword] {
			get {
				object val = null;
				// A keyword TryGetValue cannot find is treated as unknown, so the getter throws
				// ArgumentException instead of returning null; values written through the typed
				// properties come back as strings, such as "True" rather than a bool.
				if (!TryGetValue(keyword, out val)) throw UnknownKeyword(keyword);
				return val;
			}
			set {
				// SetKeywordValue decides whether the keyword is accepted; when it returns false
				// the setter throws the same kind of exception as the getter.
				if (!SetKeywordValue(keyword, value)) throw UnknownKeyword(keyword);
			}
		}

		/// <summary>
		/// These defaults must stay identical to the field initializers, the DefaultValue
		/// attributes and the values Remove restores. Examples are "NONE" for Firewall Type, "255"
		/// for Limit Key Size, "-1" for Map To Long Varchar, "16000" for Maximum Column Size, "60"
		/// for Timeout and "1" for Verbosity. The typed fields and Capabilities are reset here, and
		/// base.Clear empties the base dictionary.
		/// </summary>
		public override void Clear() {
			// _knownKeywords and _undocumentedProperties are left as they are, since they list
			// keyword names rather than values.
			base.Clear();
			_auth_token = "";
			_auto_cache = false;
			_cache_connection = "";
			_cache_location = "";
			_cache_metadata = false;
			_firewallpassword = "";
			_firewallport = "";
			_firewallserver = "";
			_firewalltype = "NONE";
			_firewalluser = "";
			_include_dual_table = false;
			_key_max_size = "255";
			_location = "";
			_logfile = "";
			_map_to_int = false;
			_map_to_long_varchar = "-1";
			_map_to_wvarchar = true;
			_maxcolumnsize = "16000";
			_max_log_file_size = "";
			_offline = false;
			_other = "";
			_password = "";
			_proxy_auth_scheme = "";
			_proxy_auto_detect = true;
			_proxy_password = "";
			_proxy_port = "";
			_proxy_server = "";
			_proxy_ssl_type = "";
			_proxy_user = "";
			_pseudo_columns = "";
			_query_cache = "";
			_readonly = false;
			_rtk = "";
			_ssl_cert = "";
			_support_enhanced_sql = true;
			_tables = "";
			_timeout = "60";
			_upper_case_identifiers = false;
			_url = "";
			_user = "";
			_verbosity = "1";
			// Dropping the dictionary instead of emptying it means the next
			// GetOrCreateUndocumentedPropertyValues call returns a new instance, so a reference
			// taken earlier no longer changes this builder.
			Capabilities = null;
		}

		/// <summary>
		/// Returns the fixed list of documented keywords whether or not each has a value, unlike
		/// the base, which lists the keys currently stored; keys held in Capabilities or named in
		/// the undocumented list do not appear.
		/// </summary>
		public override ICollection Keys {
			get {
				// The list is built only on first access and reused afterwards.
				if (_knownKeywords == null) {
					List<string> keywords = new List<string>();
					keywords.Add("Auth Token");
					keywords.Add("Auto Cache");
					keywords.Add("Cache Connection");
					keywords.Add("Cache Location");
					keywords.Add("Cache Metadata");
					keywords.Add("Firewall Password");
					keywords.Add("Firewall Port");
					keywords.Add("Firewall Server");
					keywords.Add("Firewall Type");
					keywords.Add("Firewall User");
					keywords.Add("Include Dual Table");
					keywords.Add("Limit Key Size");
					keywords.Add("Location");
					keywords.Add("Logfile");
					keywords.Add("Map To Int");
					keywords.Add("Map To Long Varchar");
					keywords.Add("Map To WVarchar");
					keywords.Add("Maximum Column Size");
					keywords.Add("Max Log File Size");
					keywords.Add("Offline");
					keywords.Add("Other");
					keywords.Add("Password");
					keywords.Add("Proxy Auth Scheme");
					keywords.Add("Proxy Auto Detect");
					keywords.Add("Proxy Password");
					keywords.Add("Proxy Port");
					keywords.Add("Proxy Server");
					keywords.Add("Proxy SSL Type");
					keywords.Add("Proxy User");
					keywords.Add("Pseudo Columns");
					keywords.Add("Query Cache");
					keywords.Add("Readonly");
					keywords.Add("RTK");
					keywords.Add("SSL Cert");
					keywords.Add("Support Enhanced SQL");
					keywords.Add("Tables");
					keywords.Add("Timeout");
					keywords.Add("Upper Case Identifiers");
					keywords.Add("URL");
					keywords.Add("User");
					keywords.Add("Verbosity");
					// Wrapping the array in ReadOnlyCollection keeps callers from adding or
					// removing keywords through the returned ICollection; enumeration follows the
					// order added above.
					_knownKeywords = new ReadOnlyCollection<string>(keywords.ToArray());
				}
				return _knownKeywords;
			}
		}

		/// <summary>
		/// Checks each known keyword in turn; a branch fires only when the name matches and
		/// base.Remove reports that the key was present, and it then resets the matching field to
		/// its default and returns true.
		/// </summary>
		public override bool Remove(string keyword) {
			// Example: Remove("auth token") matches "Auth Token"; if the entry is stored, it is
			// removed, _auth_token becomes "" and the call returns true. If it is not stored,
			// base.Remove returns false, no later name can match, and the call ends at return
			// false with the field untouched.
			if (_comparer.Compare("Auth Token", keyword)==0 && base.Remove(keyword)) { _auth_token = ""; return true; }
			if (_comparer.Compare("Auto Cache", keyword)==0 && base.Remove(keyword)) { _auto_cache = false; return true; }
			if (_comparer.Compare("Cache Connection", keyword)==0 && base.Remove(keyword)) { _cache_connection = ""; return true; }
			if (_comparer.Compare("Cache Location", keyword)==0 && base.Remove(keyword)) { _cache_location = ""; return true; }
			if (_comparer.Compare("Cache Metadata", keyword)==0 && base.Remove(keyword)) { _cache_metadata = false; return true; }
			if (_comparer.Compare("Firewall Password", keyword)==0 && base.Remove(keyword)) { _firewallpassword = ""; return true; }
			if (_comparer.Compare("Firewall Port", keyword)==0 && base.Remove(keyword)) { _firewallport = ""; return true; }
			if (_comparer.Compare("Firewall Server", keyword)==0 && base.Remove(keyword)) { _firewallserver = ""; return true; }
			// Unlike most string keywords, Firewall Type resets to "NONE" rather than "".
			if (_comparer.Compare("Firewall Type", keyword)==0 && base.Remove(keyword)) { _firewalltype = "NONE"; return true; }
			if (_comparer.Compare("Firewall User", keyword)==0 && base.Remove(keyword)) { _firewalluser = ""; return true; }
			if (_comparer.Compare("Include Dual Table", keyword)==0 && base.Remove(keyword)) { _include_dual_table = false; return true; }
			if (_comparer.Compare("Limit Key Size", keyword)==0 && base.Remove(keyword)) { _key_max_size = "255"; return true; }
			if (_comparer.Compare("Location", keyword)==0 && base.Remove(keyword)) { _location = ""; return true; }
			if (_comparer.Compare("Logfile", keyword)==0 && base.Remove(keyword)) { _logfile = ""; return true; }
			if (_comparer.Compare("Map To Int", keyword)==0 && base.Remove(keyword)) { _map_to_int = false; return true; }
			if (_comparer.Compare("Map To Long Varchar", keyword)==0 && base.Remove(keyword)) { _map_to_long_varchar = "-1"; return true; }
			if (_comparer.Compare("Map To WVarchar", keyword)==0 && base.Remove(keyword)) { _map_to_wvarchar = true; return true; }
			// Only the keyword "Maximum Column Size" resets _maxcolumnsize to "16000";
			// Remove("MaxClobSize") matches no branch and returns false.
			if (_comparer.Compare("Maximum Column Size", keyword)==0 && base.Remove(keyword)) { _maxcolumnsize = "16000"; return true; }
			if (_comparer.Compare("Max Log File Size", keyword)==0 && base.Remove(keyword)) { _max_log_file_size = ""; return true; }
			if (_comparer.Compare("Offline", keyword)==0 && base.Remove(keyword)) { _offline = false; return true; }
			if (_comparer.Compare("Other", keyword)==0 && base.Remove(keyword)) { _other = ""; return true; }
			if (_comparer.Compare("Password", keyword)==0 && base.Remove(keyword)) { _password = ""; return true; }
			if (_comparer.Compare("Proxy Auth Scheme", keyword)==0 && base.Remove(keyword)) { _proxy_auth_scheme = ""; return true; }
			if (_comparer.Compare("Proxy Auto Detect", keyword)==0 && base.Remove(keyword)) { _proxy_auto_detect = true; return true; }
			if (_comparer.Compare("Proxy Password", keyword)==0 && base.Remove(keyword)) { _proxy_password = ""; return true; }
			if (_comparer.Compare("Proxy Port", keyword)==0 && base.Remove(keyword)) { _proxy_port = ""; return true; }
			if (_comparer.Compare("Proxy Server", keyword)==0 && base.Remove(keyword)) { _proxy_server = ""; return true; }
			if (_comparer.Compare("Proxy SSL Type", keyword)==0 && base.Remove(keyword)) { _proxy_ssl_type = ""; return true; }
			if (_comparer.Compare("Proxy User", keyword)==0 && base.Remove(keyword)) { _proxy_user = ""; return true; }
			if (_comparer.Compare("Pseudo Columns", keyword)==0 && base.Remove(keyword)) { _pseudo_columns = ""; return true; }
			if (_comparer.Compare("Query Cache", keyword)==0 && base.Remove(keyword)) { _query_cache = ""; return true; }
			if (_comparer.Compare("Readonly", keyword)==0 && base.Remove(keyword)) { _readonly = false; return true; }
			if (_comparer.Compare("RTK", keyword)==0 && base.Remove(keyword)) { _rtk = ""; return true; }
			if (_comparer.Compare("SSL Cert", keyword)==0 && base.Remove(keyword)) { _ssl_cert = ""; return true; }
			if (_comparer.Compare("Support Enhanced SQL", keyword)==0 && base.Remove(keyword)) { _support_enhanced_sql = true; return true; }
			if (_comparer.Compare("Tables", keyword)==0 && base.Remove(keyword)) { _tables = ""; return true; }
			if (_comparer.Compare("Timeout", keyword)==0 && base.Remove(keyword)) { _timeout = "60"; return true; }
			if (_comparer.Compare("Upper Case Identifiers", keyword)==0 && base.Remove(keyword)) { _upper_case_identifiers = false; return true; }
			if (_comparer.Compare("URL", keyword)==0 && base.Remove(keyword)) { _url = ""; return true; }
			if (_comparer.Compare("User", keyword)==0 && base.Remove(keyword)) { _user = ""; return true; }
			if (_comparer.Compare("Verbosity", keyword)==0 && base.Remove(keyword)) { _verbosity = "1"; return true; }
			// Reached for unknown keywords and for known ones with no stored value; Capabilities
			// is never consulted, so extra pairs cannot be removed here.
			return false;
		}

		/// <summary>
		/// Builds the exception without throwing it, and both indexer accessors throw the returned
		/// object; the message pattern and the keyword are passed to MessageFormatter.n, whose
		/// result becomes the ArgumentException message.
		/// </summary>
		private Exception UnknownKeyword(string keyword) {
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes straight to the base indexer, so property setters never re-enter the overridden
		/// indexer or SetKeywordValue. Convert.ToString turns bools into "True" or "False" and null
		/// into "", so assigning null to a string property stores an empty value in the dictionary
		/// while the field itself holds null.
		/// </summary>
		private void SetValue(string keyword, object value) {
			base[keyword] = System.Convert.ToString(value);
		}

		/// <summary>
		/// Returns the one Capabilities dictionary, creating it on the first call; every caller
		/// shares and changes that same instance until Clear sets the field back to null.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		internal Dictionary<string, string> GetOrCreateUndocumentedPropertyValues() {
			if (Capabilities == null) {
				Capabilities = new Dictionary<string, string>();
			}

			return Capabilities;
		}

		/// <summary>
		/// Builds, once per instance, the list of lowercase, space-free keyword names treated as
		/// undocumented: the base list plus any names found in the string returned for
		/// "UndocumentedProperties".
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		private List<string> GetUndocumentedProperties() {
			if (_undocumentedProperties == null) {
				// BaseUndocumentedProperties returns a new list on each read, so the Add calls
				// below change only this instance's cache and never the base set seen by other
				// instances.
				_undocumentedProperties = BaseUndocumentedProperties;
				string connectorUndocumentedProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
				// A null or empty result leaves the cache as the base list alone.
				if (!string.IsNullOrEmpty(connectorUndocumentedProperties)) {
					// The configured string is passed to AttributeHelper.A together with true and
					// ",", and each element of the returned array is processed in turn.
					string [] connectorUndocumentedPropertiesArray = App.Items.AttributeHelper.A(connectorUndocumentedProperties, true, ",");
					foreach (string s in connectorUndocumentedPropertiesArray) {
						// Each element is lowercased and stripped of all whitespace, so " Max Rows
						// " becomes "maxrows", the same form as the base entries; duplicates are
						// not filtered, so a configured "Time out" adds a second "timeout".
						string _undocumentedPropertyName = System.Text.RegularExpressions.Regex.Replace(s.ToLower(), @"\s+", string.Empty);
						_undocumentedProperties.Add(_undocumentedPropertyName);
					}
				}
			}
			return _undocumentedProperties;
		}

		/// <summary>
		/// Creates a new list with fixed entries on every read, all lowercase and without spaces;
		/// of these, only "timeout" is the squeezed form of a keyword in Keys.
		/// </summary>
		private static List<string> BaseUndocumentedProperties {
			get {
				List<string> _undocumentedProps = new List<string>(new string[] { 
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
				// Because each read returns a fresh list, adding to the returned list never alters
				// the fixed entries seen by later reads.
				return _undocumentedProps;
			}
		}

		#endregion DbConnectionStringBuilder overrides

	}
} 
