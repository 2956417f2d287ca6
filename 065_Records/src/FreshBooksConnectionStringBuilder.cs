using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Net.Security;
using System.Threading;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Records
{
	///<summary>
    ///A strongly typed wrapper for the connection properties of the FreshBooks ODBC Driver. The properties in this class correspond to the connection string parameters of the FreshBooks Driver.
    ///</summary>
	[DefaultPropertyAttribute("CompanyName")] 
	[TypeConverterAttribute(typeof(ConnectionStringConverter))]
	internal partial class FreshBooksConnectionStringBuilder : DbConnectionStringBuilder
	{	
		///<summary>
		///Initializes a new instance of the FreshBooks Driver defaults and without a connection string.
        ///</summary>
		public FreshBooksConnectionStringBuilder() : this("") {}
		
		///<summary>
		///Initializes a new instance of the FreshBooks Driver defaults with a connection string.
        ///</summary>
        public FreshBooksConnectionStringBuilder(string connectionString) {
			// The fields must be reset to their defaults before anything is applied. Otherwise a
			// builder reused through this path could keep stale typed values while the base store
			// holds new text.
			Clear(); 
			ApplyConnectionString(connectionString);
		}

		///<summary>
		///Applies the given connection string, or the offline setting when none is given.
		///</summary>
		public void ApplyConnectionString(string connectionString) {
			// A null or empty string is not left empty. It is replaced by a single "Offline=..."
			// pair, so a fresh builder's ConnectionString always holds at least that key.
			if (string.IsNullOrEmpty(connectionString)) {
				// Offline has just been reset by Clear, so for a new builder this gives
				// "Offline=False".
				this.ConnectionString = BuildOfflineSetting();
			} else {
				this.ConnectionString = connectionString;
			}
		}

		///<summary>
		///Returns a connection string that holds only the Offline setting.
		///</summary>
		public string BuildOfflineSetting() {
			// The bool is formatted with its ToString, which gives "True" or "False" as text.
			return string.Format("Offline={0}", Offline);
		}

		/// <summary>
        ///Enabling AutoCache populates the Cache Location with cached rows as you run queries.
        ///</summary>
		[CategoryAttribute("Caching")]
		[DisplayNameAttribute("Auto Cache")]
		[DescriptionAttribute("The AutoCache property controls automatic caching of data.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool AutoCache {
			// Each property below follows the same pattern. The setter updates the typed field and
			// then writes the text form into the base store under the display name. Both sides
			// must change together, or the getter and ConnectionString will disagree.
			get {
				return _autoCache;
			}
			set { 
				_autoCache = value; 
				SetValue("Auto Cache", value); 
			} 
		}
		private bool _autoCache;
		
		/// <summary>
        ///The connection string used to instantiate the Caching data store.
        ///</summary>
        [CategoryAttribute("Caching")]
		[DisplayNameAttribute("Cache Connection")]
		[DescriptionAttribute("The connection string for the cache database.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string CacheConnection {
			get {
				return _cacheConnection;
			}
			set { 
				_cacheConnection = value; 
				SetValue("Cache Connection", value); 
			} 
		}
		private string _cacheConnection;
		
		/// <summary>
        ///Specifies the file path where cached data is stored locally when caching data to files.
        ///</summary>
        [CategoryAttribute("Caching")]
		[DisplayNameAttribute("Cache Location")]
		[DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string CacheLocation {
			get {
				return _cacheLocation;
			}
			set { 
				_cacheLocation = value; 
				SetValue("Cache Location", value); 
			} 
		}
		private string _cacheLocation;
		
		/// <summary>
        ///This will cache the table metadata in the Cache Connection or Cache Location if set. Otherwise, it will be cached in memory.
        ///</summary>
        [CategoryAttribute("Caching")]
		[DisplayNameAttribute("Cache Metadata")]
		[DescriptionAttribute("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool CacheMetadata {
			get {
				return _cacheMetadata;
			}
			set { 
				_cacheMetadata = value; 
				SetValue("Cache Metadata", value); 
			} 
		}
		private bool _cacheMetadata;
		
		/// <summary>
        ///Name of CompanyName used to access FreshBooks data.
        ///</summary>
        [CategoryAttribute("Authentication")]
		[DisplayNameAttribute("Company Name")]
		[DescriptionAttribute("The company name used to access FreshBooks.")]
        [DefaultValueAttribute("")]
        [AuthenticationAttribute]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string CompanyName {
			get {
				return _companyName;
			}
			set { 
				_companyName = value; 
				SetValue("Company Name", value); 
			} 
		}
		private string _companyName;
		
		/// <summary>
        ///A password, if authentication is required to connect through a firewall.
        ///</summary>
        [CategoryAttribute("Firewall")]
		[DisplayNameAttribute("Firewall Password")]
		[DescriptionAttribute("A password, if authentication is required to connect through a firewall.")]
        [DefaultValueAttribute("")]
        [PasswordPropertyTextAttribute(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallPassword {
			get {
				return _firewallPassword;
			}
			set { 
				_firewallPassword = value; 
				SetValue("Firewall Password", value); 
			} 
		}
		private string _firewallPassword;
		
		/// <summary>
        ///The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
        ///</summary>
        [CategoryAttribute("Firewall")]
		[DisplayNameAttribute("Firewall Port")]
		[DescriptionAttribute("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallPort {
			get {
				return _firewallPort;
			}
			set { 
				_firewallPort = value; 
				SetValue("Firewall Port", value); 
			} 
		}
		private string _firewallPort;
		
		/// <summary>
        ///Specify a firewall name or IP address to authenticate requested connections, if necessary.
        ///</summary>
        [CategoryAttribute("Firewall")]
		[DisplayNameAttribute("Firewall Server")]
		[DescriptionAttribute("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallServer {
			get {
				return _firewallServer;
			}
			set { 
				_firewallServer = value; 
				SetValue("Firewall Server", value); 
			} 
		}
		private string _firewallServer;
		
		/// <summary>
        ///The type of firewall to connect through.
        ///</summary>
        [CategoryAttribute("Firewall")]
		[DisplayNameAttribute("Firewall Type")]
		[DescriptionAttribute("The type of firewall to connect through.")]
        [TypeConverterAttribute(typeof(ValueListConverter))]
		[System.ComponentModel.DefaultValueAttribute("NONE")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[AllowedValuesAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
		public string FirewallType {
			// The value is not checked against AllowedValues on set. Any string, in any case, is
			// stored as given.
			get {
				return _firewallType;
			}
			set { 
				_firewallType = value; 
				SetValue("Firewall Type", value); 
			} 
		}
		private string _firewallType;
		
		/// <summary>
        ///The user name to authenticate with the firewall.
        ///</summary>
        [CategoryAttribute("Firewall")]
		[DisplayNameAttribute("Firewall User")]
		[DescriptionAttribute("The user name to authenticate with the firewall.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallUser {
			get {
				return _firewallUser;
			}
			set { 
				_firewallUser = value; 
				SetValue("Firewall User", value); 
			} 
		}
		private string _firewallUser;
		
		/// <summary>
        ///Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Include Dual Table")]
		[DescriptionAttribute("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool IncludeDualTable {
			get {
				return _includeDualTable;
			}
			set { 
				_includeDualTable = value; 
				SetValue("Include Dual Table", value); 
			} 
		}
		private bool _includeDualTable;
		
		/// <summary>
        ///The maximum length of a primary key column.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Limit Key Size")]
		[DescriptionAttribute("The maximum length of a primary key column.")]
        [DefaultValueAttribute("255")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string LimitKeySize {
			get {
				return _limitKeySize;
			}
			set { 
				_limitKeySize = value; 
				SetValue("Limit Key Size", value); 
			} 
		}
		private string _limitKeySize;
		
		/// <summary>
        ///A path to the directory that contains the schema files defining tables, views, and stored procedures.
        ///</summary>
        [CategoryAttribute("Schema")]
		[DisplayNameAttribute("Location")]
		[DescriptionAttribute("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [DefaultValueAttribute("")]
        [EditorAttribute(typeof(LocationEditor), typeof(UITypeEditor))]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Location {
			get {
				return _location;
			}
			set { 
				_location = value; 
				SetValue("Location", value); 
			} 
		}
		private string _location;
		
		/// <summary>
        ///A path to the log file.
        ///</summary>
        [CategoryAttribute("Logging")]
		[DisplayNameAttribute("Logfile")]
		[DescriptionAttribute("A path to the log file.")]
        [DefaultValueAttribute("")]
        [EditorAttribute(typeof(LogfileEditor), typeof(UITypeEditor))]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Logfile {
			get {
				return _logfile;
			}
			set { 
				_logfile = value; 
				SetValue("Logfile", value); 
			} 
		}
		private string _logfile;
		
		/// <summary>
        ///This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Map To Int")]
		[DescriptionAttribute("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool MapToInt {
			get {
				return _mapToInt;
			}
			set { 
				_mapToInt = value; 
				SetValue("Map To Int", value); 
			} 
		}
		private bool _mapToInt;
		
		/// <summary>
        ///This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Map To Long Varchar")]
		[DescriptionAttribute("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValueAttribute("-1")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string MapToLongVarchar {
			get {
				return _mapToLongVarchar;
			}
			set { 
				_mapToLongVarchar = value; 
				SetValue("Map To Long Varchar", value); 
			} 
		}
		private string _mapToLongVarchar;
		
		/// <summary>
        ///This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Map To WVarchar")]
		[DescriptionAttribute("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [DefaultValueAttribute(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool MapToWVarchar {
			get {
				return _mapToWVarchar;
			}
			set { 
				_mapToWVarchar = value; 
				SetValue("Map To WVarchar", value); 
			} 
		}
		private bool _mapToWVarchar;
		
		/// <summary>
        ///The maximum column size.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Maximum Column Size")]
		[DescriptionAttribute("The maximum column size.")]
        [DefaultValueAttribute("16000")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string MaximumColumnSize {
			get {
				return _maximumColumnSize;
			}
			set { 
				_maximumColumnSize = value; 
				SetValue("Maximum Column Size", value); 
			} 
		}
		private string _maximumColumnSize;
		
		/// <summary>
        ///A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
        ///</summary>
        [CategoryAttribute("Logging")]
		[DisplayNameAttribute("Max Log File Size")]
		[DescriptionAttribute("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string MaxLogFileSize {
			get {
				return _maxLogFileSize;
			}
			set { 
				_maxLogFileSize = value; 
				SetValue("Max Log File Size", value); 
			} 
		}
		private string _maxLogFileSize;
		
		/// <summary>
        ///The client Id assigned when you register your application with an OAuth authorization server.
        ///</summary>
        [CategoryAttribute("OAuth")]
		[DisplayNameAttribute("OAuth Client Id")]
		[DescriptionAttribute("The client Id assigned when you register your application with an OAuth authorization server.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string OAuthClientId {
			get {
				return _oAuthClientId;
			}
			set { 
				_oAuthClientId = value; 
				SetValue("OAuth Client Id", value); 
			} 
		}
		private string _oAuthClientId;
		
		/// <summary>
        ///The client secret assigned when you register your application with an OAuth authorization server.
        ///</summary>
        [CategoryAttribute("OAuth")]
		[DisplayNameAttribute("OAuth Client Secret")]
		[DescriptionAttribute("The client secret assigned when you register your application with an OAuth authorization server.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string OAuthClientSecret {
			get {
				return _oAuthClientSecret;
			}
			set { 
				_oAuthClientSecret = value; 
				SetValue("OAuth Client Secret", value); 
			} 
		}
		private string _oAuthClientSecret;
		
		/// <summary>
        ///Use offline mode to get the data from the cache instead of the live source.
        ///</summary>
        [CategoryAttribute("Caching")]
		[DisplayNameAttribute("Offline")]
		[DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool Offline {
			get {
				return _offline;
			}
			set { 
				_offline = value; 
				SetValue("Offline", value); 
			} 
		}
		private bool _offline;
		
		/// <summary>
        ///This property allows the set of other uncommon properties to be set for more complex connections.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Other")]
		[DescriptionAttribute("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Other {
			get {
				return _other;
			}
			set { 
				_other = value; 
				SetValue("Other", value); 
			} 
		}
		private string _other;
		
		/// <summary>
        ///This is the proxy server authentication scheme to use when the ProxyServer property is set. The allowed values are  BASIC, DIGEST,  PROPRIETARY,  NONE,  NTLM, and NEGOTIATE.
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy Auth Scheme")]
		[DescriptionAttribute("The proxy server authorization scheme (default: BASIC).")]
        [TypeConverterAttribute(typeof(ValueListConverter))]
		[System.ComponentModel.DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[AllowedValuesAttribute("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme {
			// The default here is "", while the grid description says BASIC. The empty string is
			// what Clear and Remove restore.
			get {
				return _proxyAuthScheme;
			}
			set { 
				_proxyAuthScheme = value; 
				SetValue("Proxy Auth Scheme", value); 
			} 
		}
		private string _proxyAuthScheme;
		
		/// <summary>
        ///This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy Auto Detect")]
		[DescriptionAttribute("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [DefaultValueAttribute(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get {
				return _proxyAutoDetect;
			}
			set { 
				_proxyAutoDetect = value; 
				SetValue("Proxy Auto Detect", value); 
			} 
		}
		private bool _proxyAutoDetect;
		
		/// <summary>
        ///A password, if authenticating with a proxy server.
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy Password")]
		[DescriptionAttribute("A password, if authenticating with a proxy server.")]
        [DefaultValueAttribute("")]
        [PasswordPropertyTextAttribute(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyPassword {
			get {
				return _proxyPassword;
			}
			set { 
				_proxyPassword = value; 
				SetValue("Proxy Password", value); 
			} 
		}
		private string _proxyPassword;
		
		/// <summary>
        ///The TCP port for the proxy ProxyServer (default: 80).
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy Port")]
		[DescriptionAttribute("The TCP port for the proxy ProxyServer (default: 80).")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyPort {
			get {
				return _proxyPort;
			}
			set { 
				_proxyPort = value; 
				SetValue("Proxy Port", value); 
			} 
		}
		private string _proxyPort;
		
		/// <summary>
        ///If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy Server")]
		[DescriptionAttribute("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyServer {
			get {
				return _proxyServer;
			}
			set { 
				_proxyServer = value; 
				SetValue("Proxy Server", value); 
			} 
		}
		private string _proxyServer;
		
		/// <summary>
        ///This is the SSL tunneling type to use when the ProxyServer property is set. The allowed values are AUTO,  ALWAYS, NEVER,  TUNNEL.
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy SSL Type")]
		[DescriptionAttribute("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [TypeConverterAttribute(typeof(ValueListConverter))]
		[System.ComponentModel.DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[AllowedValuesAttribute("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType {
			// As with Proxy Auth Scheme, "" is the stored default and is not one of the allowed
			// values.
			get {
				return _proxySSLType;
			}
			set { 
				_proxySSLType = value; 
				SetValue("Proxy SSL Type", value); 
			} 
		}
		private string _proxySSLType;
		
		/// <summary>
        ///A user name if authentication is to be used for the proxy.
        ///</summary>
        [CategoryAttribute("Proxy")]
		[DisplayNameAttribute("Proxy User")]
		[DescriptionAttribute("A user name, if authentication is to be used for the proxy.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyUser {
			get {
				return _proxyUser;
			}
			set { 
				_proxyUser = value; 
				SetValue("Proxy User", value); 
			} 
		}
		private string _proxyUser;
		
		/// <summary>
        ///Indicates whether or not to include pseudo columns as columns to the table.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Pseudo Columns")]
		[DescriptionAttribute("Indicates whether or not to include pseudo columns as columns to the table.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string PseudoColumns {
			get {
				return _pseudoColumns;
			}
			set { 
				_pseudoColumns = value; 
				SetValue("Pseudo Columns", value); 
			} 
		}
		private string _pseudoColumns;
		
		/// <summary>
        ///The time duration, in seconds, for which the in-memory cached data is reused.
        ///</summary>
        [CategoryAttribute("Caching")]
		[DisplayNameAttribute("Query Cache")]
		[DescriptionAttribute("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string QueryCache {
			get {
				return _queryCache;
			}
			set { 
				_queryCache = value; 
				SetValue("Query Cache", value); 
			} 
		}
		private string _queryCache;
		
		/// <summary>
        ///You can use this property to enforce read-only access to FreshBooks from the provider.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Readonly")]
		[DescriptionAttribute("You can use this property to enforce read-only access to FreshBooks from the provider.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool Readonly {
			get {
				return _readonly;
			}
			set { 
				_readonly = value; 
				SetValue("Readonly", value); 
			} 
		}
		private bool _readonly;
		
		/// <summary>
        ///The runtime key used for licensing. 
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("RTK")]
		[DescriptionAttribute("The runtime key used for licensing.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string RTK {
			get {
				return _rTK;
			}
			set { 
				_rTK = value; 
				SetValue("RTK", value); 
			} 
		}
		private string _rTK;


		
		/// <summary>
        ///The certificate to be accepted from the server when connecting using SSL.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("SSL Cert")]
		[DescriptionAttribute("The certificate to be accepted from the server when connecting using SSL.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLCert {
			get {
				return _ssLCert;
			}
			set { 
				_ssLCert = value; 
				SetValue("SSL Cert", value); 
			} 
		}
		private string _ssLCert;
		
		/// <summary>
        ///A comma-separated list of tables to include. 
        ///</summary>
        [CategoryAttribute("Schema")]
		[DisplayNameAttribute("Tables")]
		[DescriptionAttribute("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Tables {
			get {
				return _tables;
			}
			set { 
				_tables = value; 
				SetValue("Tables", value); 
			} 
		}
		private string _tables;
		
		/// <summary>
        ///The value is in seconds until the timeout error is thrown, canceling the operation.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Timeout")]
		[DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DefaultValueAttribute("60")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Timeout {
			get {
				return _timeout;
			}
			set { 
				_timeout = value; 
				SetValue("Timeout", value); 
			} 
		}
		private string _timeout;
		
		/// <summary>
        ///Token provided by FreshBooks for authentication.
        ///</summary>
        [CategoryAttribute("Authentication")]
		[DisplayNameAttribute("Token")]
		[DescriptionAttribute("The Token sent to FreshBooks for authentication.")]
        [DefaultValueAttribute("")]
        [AuthenticationAttribute]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Token {
			get {
				return _token;
			}
			set { 
				_token = value; 
				SetValue("Token", value); 
			} 
		}
		private string _token;


		
		/// <summary>
        ///When set to true, the table and column names for all result sets will be reported using uppercase.  This can be helpful for better compatibility with Oracle tools, because Oracle database defaults to all uppercase identifiers.
        ///</summary>
        [CategoryAttribute("")]
		[DisplayNameAttribute("Upper Case Identifiers")]
		[DescriptionAttribute("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool UpperCaseIdentifiers {
			get {
				return _upperCaseIdentifiers;
			}
			set { 
				_upperCaseIdentifiers = value; 
				SetValue("Upper Case Identifiers", value); 
			} 
		}
		private bool _upperCaseIdentifiers;


		
		/// <summary>
        ///This verbosity level determines the amount of detail included in the log file.
        ///</summary>
        [CategoryAttribute("Logging")]
		[DisplayNameAttribute("Verbosity")]
		[DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file.")]
        [DefaultValueAttribute("1")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Verbosity {
			get {
				return _verbosity;
			}
			set { 
				_verbosity = value; 
				SetValue("Verbosity", value); 
			} 
		}
		private string _verbosity;

		///<summary>
		///Indexes the connection string to get the value of a specific key.
		///</summary>
		public override object this[string keyword] {
			get {
				object value; 
				
				// The get side reads only from the base store. A known key that has never been
				// set, or was removed, throws here even though its typed property still returns a
				// default.
				if (TryGetValue(keyword, out value)) {
					return value; 
				} else { 
					throw NoKeyException(keyword);
				} 
			}
			set { 
				// The set side goes through SetProperty, which reports whether it recognized the
				// keyword. An unrecognized keyword throws here and is never stored.
				bool recognized = SetProperty(keyword, value); 
				if (!recognized) { 
					throw NoKeyException(keyword);
				} 
			}
		}
		
		///<summary>
        ///Clears the contents of the FreshBooks Driver connection string.
        ///</summary>
        public override void Clear() {
			base.Clear();
			// These literals must stay in step with each property's DefaultValueAttribute and with
			// the resets in Remove. The property grid treats a value that matches the attribute as
			// the default.
			_autoCache = false;
			_cacheConnection = "";
			_cacheLocation = "";
			_cacheMetadata = false;
			_companyName = "";
			_firewallPassword = "";
			_firewallPort = "";
			_firewallServer = "";
			_firewallType = "NONE";
			_firewallUser = "";
			_includeDualTable = false;
			_limitKeySize = "255";
			_location = "";
			_logfile = "";
			_mapToInt = false;
			_mapToLongVarchar = "-1";
			_mapToWVarchar = true;
			_maximumColumnSize = "16000";
			_maxLogFileSize = "";
			_oAuthClientId = "";
			_oAuthClientSecret = "";
			_offline = false;
			_other = "";
			_proxyAuthScheme = "";
			_proxyAutoDetect = true;
			_proxyPassword = "";
			_proxyPort = "";
			_proxyServer = "";
			_proxySSLType = "";
			_proxyUser = "";
			_pseudoColumns = "";
			_queryCache = "";
			_readonly = false;
			_rTK = "";
			_ssLCert = "";
			_tables = "";
			_timeout = "60";
			_token = "";
			_upperCaseIdentifiers = false;
			_verbosity = "1";
			// This drops the extra-settings dictionary, so any earlier reference taken from
			// GetExtraProperties no longer belongs to this builder.
			_metaProperties = null; 
		} 
		
		/// <summary>
		/// The key list is built once on first access and shared after that. Adding a property also
		/// means adding its key here, since nothing builds this list from the attributes.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> knownKeysValue = null;

		///<summary>
		///Returns the keys known to the FreshBooks Driver connection string.
		///</summary>
		public override System.Collections.ICollection Keys {
			get {
                // The build is not locked. Two threads reading this at once may each build a list,
                // but the contents are the same, so the one that ends up stored makes no
                // difference.
                if (knownKeysValue == null) {
                    List<string> knownKeys = new List<string>(); 

                    // Each entry must match, character for character, the name passed to SetValue
                    // in the property's setter and the DisplayNameAttribute. The grid and the
                    // string store meet only through these names.
                    knownKeys.Add("Auto Cache"); 
                    knownKeys.Add("Cache Connection"); 
                    knownKeys.Add("Cache Location"); 
                    knownKeys.Add("Cache Metadata"); 
                    knownKeys.Add("Company Name"); 
                    knownKeys.Add("Firewall Password"); 
                    knownKeys.Add("Firewall Port"); 
                    knownKeys.Add("Firewall Server"); 
                    knownKeys.Add("Firewall Type"); 
                    knownKeys.Add("Firewall User"); 
                    knownKeys.Add("Include Dual Table"); 
                    knownKeys.Add("Limit Key Size"); 
                    knownKeys.Add("Location"); 
                    knownKeys.Add("Logfile"); 
                    knownKeys.Add("Map To Int"); 
                    knownKeys.Add("Map To Long Varchar"); 
                    knownKeys.Add("Map To WVarchar"); 
                    knownKeys.Add("Maximum Column Size"); 
                    knownKeys.Add("Max Log File Size"); 
                    knownKeys.Add("OAuth Client Id"); 
                    knownKeys.Add("OAuth Client Secret"); 
                    knownKeys.Add("Offline"); 
                    knownKeys.Add("Other"); 
                    knownKeys.Add("Proxy Auth Scheme"); 
                    knownKeys.Add("Proxy Auto Detect"); 
                    knownKeys.Add("Proxy Password"); 
                    knownKeys.Add("Proxy Port"); 
                    knownKeys.Add("Proxy Server"); 
                    knownKeys.Add("Proxy SSL Type"); 
                    knownKeys.Add("Proxy User"); 
                    knownKeys.Add("Pseudo Columns"); 
                    knownKeys.Add("Query Cache"); 
                    knownKeys.Add("Readonly"); 
                    knownKeys.Add("RTK"); 
                    knownKeys.Add("SSL Cert"); 
                    knownKeys.Add("Tables"); 
                    knownKeys.Add("Timeout"); 
                    knownKeys.Add("Token"); 
                    knownKeys.Add("Upper Case Identifiers"); 
                    knownKeys.Add("Verbosity"); 
					// The list is copied to an array and wrapped read-only, so callers cannot
					// change the cached key set.
					knownKeysValue = new System.Collections.ObjectModel.ReadOnlyCollection<string>(knownKeys.ToArray()); 
				}
				return knownKeysValue;
			}
		}

		///<summary>
		///Returns whether the given parameter was successfully removed.
		///</summary>
		public override bool Remove(string keyword) { 
			// Each branch matches the keyword without regard to case and resets the field only
			// when the base store actually held that key. If the key was never set, the branch
			// fails, every later comparison fails too, and the method returns false.
			if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) { 
				// Every reset value here must equal the default written in Clear and in the
				// property's DefaultValueAttribute. Otherwise a removed key would read back
				// differently from a fresh builder.
				_autoCache = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) { 
				_cacheConnection = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) { 
				_cacheLocation = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) { 
				_cacheMetadata = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Company Name") == 0 && base.Remove(keyword)) { 
				_companyName = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) { 
				_firewallPassword = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) { 
				_firewallPort = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) { 
				_firewallServer = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) { 
				// Firewall Type is reset to "NONE", not "", to match Clear and its AllowedValues
				// list.
				_firewallType = "NONE"; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) { 
				_firewallUser = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) { 
				_includeDualTable = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) { 
				// Numeric settings are kept as strings. Removing a key restores the literal
				// default text, such as "255", "-1", "16000", "60" or "1".
				_limitKeySize = "255"; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Location") == 0 && base.Remove(keyword)) { 
				_location = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) { 
				_logfile = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) { 
				_mapToInt = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) { 
				_mapToLongVarchar = "-1"; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) { 
				// This bool defaults to true, so removing the key turns type mapping to
				// SQL_WVARCHAR back on.
				_mapToWVarchar = true; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) { 
				_maximumColumnSize = "16000"; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) { 
				_maxLogFileSize = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword)) { 
				_oAuthClientId = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword)) { 
				_oAuthClientSecret = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) { 
				_offline = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Other") == 0 && base.Remove(keyword)) { 
				_other = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) { 
				_proxyAuthScheme = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) { 
				// This also defaults to true, so removing the key brings back system proxy
				// detection.
				_proxyAutoDetect = true; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) { 
				_proxyPassword = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) { 
				_proxyPort = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) { 
				_proxyServer = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) { 
				_proxySSLType = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) { 
				_proxyUser = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) { 
				_pseudoColumns = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) { 
				_queryCache = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) { 
				_readonly = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) { 
				_rTK = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword)) { 
				_ssLCert = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) { 
				_tables = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) { 
				_timeout = "60"; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Token") == 0 && base.Remove(keyword)) { 
				_token = ""; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) { 
				_upperCaseIdentifiers = false; 
				return true;
			} else if (StringComparer.OrdinalIgnoreCase.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) { 
				_verbosity = "1"; 
				return true;
			}
			// An unknown keyword, or a known keyword that is not in the base store, gives false.
			// No exception is thrown, unlike in the indexer.
			return false;
		} 
		
		///<summary>
		///Returns the exception in the situation of an unsupported parameter being used.
		///</summary>		
		private Exception NoKeyException(string keyword) {
			// The message format is passed through the message formatter with the keyword as its
			// only argument, for example "Keyword not supported: 'Foo'".
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[]{keyword}));
		}
		
		///<summary>
		///Sets the value of the connection string parameter based on the property name.
		///</summary>
		private void SetValue(string propertyName, object value) {
			// Every value is stored in the base as text. Bools go in as "True" or "False", and
			// null becomes an empty string through Convert.ToString.
			base[propertyName] = Convert.ToString(value); 
		}

		/// <summary>
		/// Extra settings that have no typed property are kept here, apart from the base key/value
		/// store. The dictionary is created on first request, and Clear drops it by setting it back
		/// to null.
		/// </summary>
		private Dictionary<string, string> _metaProperties = null;
		/// <summary>
		/// This never returns null. Callers always get the same dictionary until the next Clear, so
		/// anything they add lasts until then.
		/// </summary>
		internal Dictionary<string, string> GetExtraProperties() {
			if (_metaProperties == null) _metaProperties = new Dictionary<string, string>();
			return _metaProperties;
		}
		
		private List<string> _undocumentedProperties = null;
		/// <summary>
		/// The names in this list are lowercase with all whitespace removed. A lookup key must be
		/// normalized the same way, for example "Max Log Size" becomes "maxlogsize", or it will not
		/// match.
		/// </summary>
		private List<string> UndocumentedProperties {
			get {
				// The list is built once for each instance and then cached. Changing the registry
				// setting later has no effect on an instance that has already read it.
				if (_undocumentedProperties == null) {
					_undocumentedProperties = defaultUndocumentedProperties();
					
					// Extra names come from the comma-separated "UndocumentedProperties" setting
					// and are added to the defaults, never in place of them. A null or empty value
					// leaves only the defaults.
					string undocumentedProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
					if (!string.IsNullOrEmpty(undocumentedProperties)) {
						foreach (string property in App.Items.AttributeHelper.A(undocumentedProperties, true, ",")) {
							// This uses the same normalization as the default list, so " Cache
							// Command Timeout " is stored as "cachecommandtimeout". Duplicates are
							// not removed.
							string value = Regex.Replace(property.ToLower(), @"\s+", String.Empty);
							_undocumentedProperties.Add(value);
						}
					}
				}
				
				return _undocumentedProperties;
			} 
		}
		/// <summary>
		/// Each call returns a new list, so the additions made at line 1125 never change what a
		/// later call returns.
		/// </summary>
		private static List<string> defaultUndocumentedProperties() {
			return new List<string> { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" };
		}
	}
}
