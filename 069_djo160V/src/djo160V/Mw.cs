/*
 * Holds connection settings as typed properties. Each property keeps its value in a private field
 * and also writes it as text into the DbConnectionStringBuilder base entries, under its spaced
 * display name. Getters read the fields, while ConnectionString is built from the base entries, so
 * Clear and Remove reset a field whenever they drop its entry, using the values the DefaultValue
 * attributes declare. Keys and Remove cover a fixed set of 44 display names. The indexer passes
 * writes to l and raises ArgumentException for keywords it refuses or cannot find. Two lazily
 * built collections, Dictionary and UndocumentedKeysList, hold names outside that set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.ComponentModel;
using System.Text.RegularExpressions;

using System.Data.Common;
using System.Reflection;
namespace djo160V {
	/// <summary>A type-safe builder for JSONConnectionStringBuilder.</summary>
	[System.ComponentModel.DefaultProperty("AutoCache"), System.ComponentModel.TypeConverterAttribute(typeof(MX))]
	internal partial class Mw : System.Data.Common.DbConnectionStringBuilder {
		
		#region Constructors
		
		/// <summary>Initializes a new instance of the JSONConnectionStringBuilder class.</summary>
		public Mw() : this("")
		{
		}
		
		/// <summary>Initializes a new instance of the JSONConnectionStringBuilder class with the specified keyword/value pairs.</summary>
		public Mw(string connectionString) {
			// Clear runs first, so every field starts at its default and the base entries start
			// empty; any keyword the given string leaves out keeps that default.
			this.Clear();
			// Both constructors end here; the parameterless one passes an empty string, which
			// takes the y() branch below.
			this.InitializeConnectionString(connectionString);
		}
		
		#endregion

		/// <summary>Sets the connection string, or the default one when none is given.</summary>
		public void InitializeConnectionString(string connectionString) {
			// Null and empty are treated alike, and either one loads the string returned by y()
			// instead. Assigning ConnectionString goes through the base class, which parses the
			// pairs, calls this class's Clear, and hands each pair to the indexer. A keyword the
			// indexer refuses therefore makes this assignment throw ArgumentException.
			if (string.IsNullOrEmpty(connectionString))
				this.ConnectionString = y();
			else
				this.ConnectionString = connectionString;
		}
		// begin of properties
		
		#region Auth Scheme
		[System.ComponentModel.Category("Connection")]
		[System.ComponentModel.DisplayName("Auth Scheme"), System.ComponentModel.DefaultValue("NONE"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, or KERBEROSDELEGATION.")]
		public string AuthScheme {
			// Every property has this shape. The getter returns the private field, and the setter
			// writes the field and then the base entry keyed by the display name, which is the
			// text ConnectionString emits.
			get {
				return this.authScheme;
			}
			// RefreshProperties.All makes a property grid re-read all properties after this one
			// changes; the setter itself does no checking, so any scheme name, known or not, is
			// stored as text.
			set {
                authScheme = value;
                // This key must match the DisplayName attribute and the entries in Keys and
                // Remove. A different spelling would create a separate base entry that Remove
                // never resets.
                SetValue("Auth Scheme", value);
            }
		}
		/// <summary>
		/// A field is null until the constructor's Clear call gives it "NONE", the same value the
		/// DefaultValue attribute declares.
		/// </summary>
		private string authScheme;
		#endregion
		#region Auto Cache

		/// <summary>The AutoCache property controls automatic caching of data.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Auto Cache"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The AutoCache property controls automatic caching of data.")]
		public bool AutoCache {
			// The class-level DefaultProperty names this property, so a property grid selects it
			// first.
			get {
				return this.autoCache;
			}
			set {
                autoCache = value;
                // The field keeps a bool, but SetValue writes it through Convert.ToString, so the
                // connection string holds "True" or "False".
                SetValue("Auto Cache", value);
            }
		}
		/// <summary>
		/// A bool has no unset state, so a missing keyword and an explicit false read the same
		/// through the getter; Clear and Remove both set it to false.
		/// </summary>
		private bool autoCache;
		#endregion
		#region Cache Connection

		/// <summary>The connection string for the cache database.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Cache Connection"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The connection string for the cache database.")]
		public string CacheConnection {
			get {
				return this.cacheConnection;
			}
			set {
                // The nested connection string is stored as one value. When the base class builds
                // ConnectionString, it quotes a value that holds separators such as semicolons
                // rather than splitting it.
                cacheConnection = value;
                SetValue("Cache Connection", value);
            }
		}
		private string cacheConnection;
		#endregion
		#region Cache Location

		/// <summary>Specifies the path to the cache when caching to a file.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Cache Location"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation {
			get {
				return this.cacheLocation;
			}
			set {
                // Stored as given; the path is not checked against the file system here.
                cacheLocation = value;
                SetValue("Cache Location", value);
            }
		}
		private string cacheLocation;
		#endregion
		#region Cache Metadata

		/// <summary>Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Cache Metadata"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		public bool CacheMetadata {
			// Resets to false in Clear and Remove, like the other false-default booleans.
			get {
				return this.cacheMetadata;
			}
			set {
                cacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
		}
		private bool cacheMetadata;
		#endregion
		#region Cache Provider

		/// <summary>The name of the provider to be used to cache data.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Cache Provider"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The name of the provider to be used to cache data.")]
		public string CacheProvider {
			get {
				return this.cacheProvider;
			}
			set {
                // Empty by default; the provider name is kept as plain text.
                cacheProvider = value;
                SetValue("Cache Provider", value);
            }
		}
		private string cacheProvider;
		#endregion
		#region Callback URL

		/// <summary>The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.</summary>
		[System.ComponentModel.Category("OAuth"), System.ComponentModel.DisplayName("Callback URL"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		public string CallbackURL {
			get {
				return this.callbackURL;
			}
			set {
                // Not parsed as a URI; the text is stored as given.
                callbackURL = value;
                SetValue("Callback URL", value);
            }
		}
		private string callbackURL;
		#endregion
		#region Firewall Password

		/// <summary>A password, if authentication is required to connect through a firewall.</summary>
		[System.ComponentModel.Category("Firewall"), System.ComponentModel.PasswordPropertyText(true), System.ComponentModel.DisplayName("Firewall Password"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A password, if authentication is required to connect through a firewall.")]
		public string FirewallPassword {
			// PasswordPropertyText only masks the value in a property grid. The getter returns it
			// as plain text, and SetValue copies it into the base entries that make up
			// ConnectionString.
			get {
				return this.firewallPassword;
			}
			set {
                firewallPassword = value;
                SetValue("Firewall Password", value);
            }
		}
		private string firewallPassword;
		#endregion
		#region Firewall Port

		/// <summary>The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.</summary>
		[System.ComponentModel.Category("Firewall"), System.ComponentModel.DisplayName("Firewall Port"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		public string FirewallPort {
			// The port is kept as a string, so "8080" and "abc" are both accepted, and Clear and
			// Remove restore an empty string. Any parsing is left to the code that reads it.
			get {
				return this.firewallPort;
			}
			set {
                firewallPort = value;
                SetValue("Firewall Port", value);
            }
		}
		private string firewallPort;
		#endregion
		#region Firewall Server

		/// <summary>Specify a firewall name or IP address to authenticate requested connections, if necessary.</summary>
		[System.ComponentModel.Category("Firewall"), System.ComponentModel.DisplayName("Firewall Server"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		public string FirewallServer {
			get {
				return this.firewallServer;
			}
			set {
                firewallServer = value;
                SetValue("Firewall Server", value);
            }
		}
		private string firewallServer;
		#endregion
		#region Firewall Type

		/// <summary>The type of firewall to connect through.</summary>
		[System.ComponentModel.Category("Firewall"), System.ComponentModel.DisplayName("Firewall Type"), System.ComponentModel.DefaultValue("NONE"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The type of firewall to connect through.")]
		[MO("NONE,TUNNEL,SOCKS4,SOCKS5"), System.ComponentModel.TypeConverter(typeof(MA))]
		public string FirewallType {
			// The value is not compared with the list given to MO; any text is stored, and Clear
			// and Remove put back "NONE".
			get {
				return this.firewallType;
			}
			set {
                firewallType = value;
                SetValue("Firewall Type", value);
            }
		}
		private string firewallType;
		#endregion
		#region Firewall User

		/// <summary>The user name to authenticate with the firewall.</summary>
		[System.ComponentModel.Category("Firewall"), System.ComponentModel.DisplayName("Firewall User"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The user name to authenticate with the firewall.")]
		public string FirewallUser {
			get {
				return this.firewallUser;
			}
			set {
                firewallUser = value;
                SetValue("Firewall User", value);
            }
		}
		/// <summary>
		/// Empty by default and reset to empty by Clear and Remove.
		/// </summary>
		private string firewallUser;
		#endregion
		#region Include Dual Table

		/// <summary>Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Include Dual Table"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable {
			// Resets to false in Clear and Remove.
			get {
				return this.includeDualTable;
			}
			set {
                includeDualTable = value;
                SetValue("Include Dual Table", value);
            }
		}
		private bool includeDualTable;
		#endregion
		#region Limit Key Size

		/// <summary>The maximum length of a primary key column.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Limit Key Size"), System.ComponentModel.DefaultValue("255"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The maximum length of a primary key column.")]
		public string LimitKeySize {
			// The numeric default is held as the string "255". Clear and Remove restore "255", not
			// an empty string, so removing the keyword does not clear the limit.
			get {
				return this.limitKeySize;
			}
			set {
                limitKeySize = value;
                SetValue("Limit Key Size", value);
            }
		}
		private string limitKeySize;
		#endregion
		#region Location

		/// <summary>A path to the directory that contains the schema files defining tables, views, and stored procedures.</summary>
		[System.ComponentModel.Category("Schema"), System.ComponentModel.DisplayName("Location"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Mn]
		[System.ComponentModel.Editor(typeof(MP), typeof(System.Drawing.Design.UITypeEditor))]
		public string Location {
			// Apart from its attributes, this property has the same accessors as the others. The
			// path text is stored as given, with no check that the directory exists.
			get {
				return this.location;
			}
			set {
                location = value;
                SetValue("Location", value);
            }
		}
		private string location;
		#endregion
		#region Logfile

		/// <summary>A path to the log file.</summary>
		[System.ComponentModel.Category("Logging"), System.ComponentModel.DisplayName("Logfile"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A path to the log file.")]
		[System.ComponentModel.Editor(typeof(MR), typeof(System.Drawing.Design.UITypeEditor))]
		public string Logfile {
			// Its lower-case form, "logfile", is also one of the names from
			// UndocumentedKeysListBuilder, so the same name shows up in Keys and in that list.
			get {
				return this.logfile;
			}
			set {
                logfile = value;
                SetValue("Logfile", value);
            }
		}
		private string logfile;
		#endregion
		#region Map To Int

		/// <summary>This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Map To Int"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		public bool MapToInt {
			// Defaults to false; Clear and Remove restore false.
			get {
				return this.mapToInt;
			}
			set {
                mapToInt = value;
                SetValue("Map To Int", value);
            }
		}
		private bool mapToInt;
		#endregion
		#region Map To Long Varchar

		/// <summary>This property controls whether or not a column is returned as SQL_LONGVARCHAR.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Map To Long Varchar"), System.ComponentModel.DefaultValue("-1"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar {
			// The default is the string "-1", and Clear and Remove restore exactly that text
			// rather than an empty string.
			get {
				return this.mapToLongVarchar;
			}
			set {
                mapToLongVarchar = value;
                SetValue("Map To Long Varchar", value);
            }
		}
		private string mapToLongVarchar;
		#endregion
		#region Map To WVarchar

		/// <summary>This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Map To WVarchar"), System.ComponentModel.DefaultValue(true), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		public bool MapToWVarchar {
			// MapToWVarchar is one of two boolean options that default to true; the other is
			// ProxyAutoDetect. Clear and Remove set it back to true, so removing the keyword
			// leaves it on.
			get {
				return this.mapToWVarchar;
			}
			set {
                mapToWVarchar = value;
                SetValue("Map To WVarchar", value);
            }
		}
		private bool mapToWVarchar;
		#endregion
		#region Maximum Column Size

		/// <summary>The maximum column size.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Maximum Column Size"), System.ComponentModel.DefaultValue("16000"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The maximum column size.")]
		public string MaximumColumnSize {
			// Default "16000" is kept as text and restored by Clear and Remove.
			get {
				return this.maximumColumnSize;
			}
			set {
                maximumColumnSize = value;
                SetValue("Maximum Column Size", value);
            }
		}
		private string maximumColumnSize;
		#endregion
		#region Max Log File Size

		/// <summary>A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.</summary>
		[System.ComponentModel.Category("Logging"), System.ComponentModel.DisplayName("Max Log File Size"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		public string MaxLogFileSize {
			// A value with a unit, like the description's 10MB example, is stored as raw text; no
			// size is parsed here.
			get {
				return this.maxLogFileSize;
			}
			set {
                maxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
		}
		private string maxLogFileSize;
		#endregion
		#region OAuth Client Id

		/// <summary>The client Id assigned when you register your application with an OAuth authorization server.</summary>
		[System.ComponentModel.Category("OAuth"), System.ComponentModel.DisplayName("OAuth Client Id"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientId {
			// Empty by default; stored as plain text.
			get {
				return this.oauthClientId;
			}
			set {
                oauthClientId = value;
                SetValue("OAuth Client Id", value);
            }
		}
		private string oauthClientId;
		#endregion
		#region OAuth Client Secret

		/// <summary>The client secret assigned when you register your application with an OAuth authorization server.</summary>
		[System.ComponentModel.Category("OAuth"), System.ComponentModel.DisplayName("OAuth Client Secret"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientSecret {
			// It has no PasswordPropertyText attribute, so a property grid shows the text as
			// typed. Like every value, it is written into the base entries.
			get {
				return this.oauthClientSecret;
			}
			set {
                oauthClientSecret = value;
                SetValue("OAuth Client Secret", value);
            }
		}
		private string oauthClientSecret;
		#endregion
		#region Offline

		/// <summary>Use offline mode to get the data from the cache instead of the live source.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Offline"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
		public bool Offline {
			// Resets to false in Clear and Remove.
			get {
				return this.offline;
			}
			set {
                offline = value;
                SetValue("Offline", value);
            }
		}
		private bool offline;
		#endregion
		#region Other

		/// <summary>The other parameters necessary to connect to a data source, such as username and password, when applicable.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Other"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other {
			// The whole value is one string. If it holds several name=value pairs joined by
			// semicolons, the base class quotes it as a single value in ConnectionString instead
			// of splitting it into separate keywords.
			get {
				return this.other;
			}
			set {
                other = value;
                SetValue("Other", value);
            }
		}
		private string other;
		#endregion
		#region Password

		/// <summary>The password used to connect to a remote data source using HTTP.</summary>
		[System.ComponentModel.Category("Connection"), System.ComponentModel.PasswordPropertyText(true), System.ComponentModel.DisplayName("Password"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The password used to connect to a remote data source using HTTP.")]
		public string Password {
			// As with FirewallPassword, the masking attribute affects only display; the text still
			// goes into the base entries.
			get {
				return this.password;
			}
			set {
                password = value;
                SetValue("Password", value);
            }
		}
		private string password;
		#endregion
		#region Proxy Auth Scheme

		/// <summary>The proxy server authorization scheme (default: BASIC).</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.DisplayName("Proxy Auth Scheme"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC).")]
		[MO("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), System.ComponentModel.TypeConverter(typeof(MA))]
		public string ProxyAuthScheme {
			// Clear and Remove store an empty string here, not a named scheme, and the setter
			// accepts any text whatever the list given to MO holds.
			get {
				return this.proxyAuthScheme;
			}
			set {
                proxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
		}
		private string proxyAuthScheme;
		#endregion
		#region Proxy Auto Detect

		/// <summary>This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.DisplayName("Proxy Auto Detect"), System.ComponentModel.DefaultValue(true), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		public bool ProxyAutoDetect {
			// Defaults to true, so Remove puts it back to true rather than false.
			get {
				return this.proxyAutoDetect;
			}
			set {
                proxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
		}
		private bool proxyAutoDetect;
		#endregion
		#region Proxy Password

		/// <summary>A password, if authenticating with a proxy server.</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.PasswordPropertyText(true), System.ComponentModel.DisplayName("Proxy Password"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A password, if authenticating with a proxy server.")]
		public string ProxyPassword {
			// Masked in a property grid only; the value reaches the base entries like any other.
			get {
				return this.proxyPassword;
			}
			set {
                proxyPassword = value;
                SetValue("Proxy Password", value);
            }
		}
		private string proxyPassword;
		#endregion
		#region Proxy Port

		/// <summary>The TCP port for the proxy ProxyServer (default: 80).</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.DisplayName("Proxy Port"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort {
			// Kept as text with an empty default, so no port number is stored unless one is given.
			get {
				return this.proxyPort;
			}
			set {
                proxyPort = value;
                SetValue("Proxy Port", value);
            }
		}
		private string proxyPort;
		#endregion
		#region Proxy Server

		/// <summary>If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.DisplayName("Proxy Server"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		public string ProxyServer {
			// Empty by default; the host text is not checked here.
			get {
				return this.proxyServer;
			}
			set {
                proxyServer = value;
                SetValue("Proxy Server", value);
            }
		}
		private string proxyServer;
		#endregion
		#region Proxy SSL Type

		/// <summary>The SSL type to use when connecting to the proxy server (default: AUTO).</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.DisplayName("Proxy SSL Type"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[MO("AUTO,ALWAYS,NEVER,TUNNEL"), System.ComponentModel.TypeConverter(typeof(MA))]
		public string ProxySSLType {
			// Empty by default, and the setter stores any text, even one not in the MO list.
			get {
				return this.proxySSLType;
			}
			set {
                proxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
		}
		private string proxySSLType;
		#endregion
		#region Proxy User

		/// <summary>A user name, if authentication is to be used for the proxy.</summary>
		[System.ComponentModel.Category("Proxy"), System.ComponentModel.DisplayName("Proxy User"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A user name, if authentication is to be used for the proxy.")]
		public string ProxyUser {
			// Empty by default and reset to empty by Clear and Remove.
			get {
				return this.proxyUser;
			}
			set {
                proxyUser = value;
                SetValue("Proxy User", value);
            }
		}
		private string proxyUser;
		#endregion
		#region Pseudo Columns

		/// <summary>Indicates whether or not to include pseudo columns as columns to the table.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Pseudo Columns"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns {
			// Typed as a string with an empty default, so any text is stored as given.
			get {
				return this.pseudoColumns;
			}
			set {
                this.pseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
		}
		private string pseudoColumns;
		#endregion
		#region Query Cache

		/// <summary>The time duration, in seconds, for which the in-memory cached data is reused.</summary>
		[System.ComponentModel.Category("Caching"), System.ComponentModel.DisplayName("Query Cache"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		public string QueryCache {
			// The duration is kept as text, so "300" and "" are both stored unchanged; empty is
			// the default.
			get {
				return this.queryCache;
			}
			set {
                this.queryCache = value;
                SetValue("Query Cache", value);
            }
		}
		private string queryCache;
		#endregion
		#region Readonly

		/// <summary>You can use this property to enforce read-only access to JSON from the provider.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Readonly"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("You can use this property to enforce read-only access to JSON from the provider.")]
		public bool Readonly {
			// The field is named readOnly, but Keys and Remove compare against the keyword
			// "Readonly".
			get {
				return this.readOnly;
			}
			set {
                readOnly = value;
                SetValue("Readonly", value);
            }
		}
		private bool readOnly;
		#endregion
		#region RTK

		/// <summary>The runtime key used for licensing.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("RTK"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The runtime key used for licensing.")]
		public string RTK {
			// Empty by default; stored as plain text in the base entries.
			get {
				return this.rtk;
			}
			set {
                this.rtk = value;
                SetValue("RTK", value);
            }
		}
		private string rtk;
		#endregion
		#region SSL Server Cert

		/// <summary>The certificate to be accepted from the server when connecting using TLS/SSL.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("SSL Server Cert"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLServerCert {
			// MultilineStringEditor lets a property grid take a value spanning several lines; the
			// setter stores it unchanged, line breaks included.
			get {
				return this.sslServerCert;
			}
			set {
                sslServerCert = value;
                SetValue("SSL Server Cert", value);
            }
		}
		private string sslServerCert;
		#endregion
		#region Tables

		/// <summary>Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.</summary>
		[System.ComponentModel.Category("Schema"), System.ComponentModel.DisplayName("Tables"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		public string Tables {
			// The comma list is kept as one string and nothing here splits it, so "A, B" keeps its
			// space.
			get {
				return this.tables;
			}
			set {
                tables = value;
                SetValue("Tables", value);
            }
		}
		private string tables;
		#endregion
		#region Timeout

		/// <summary>The value in seconds until the timeout error is thrown, canceling the operation.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Timeout"), System.ComponentModel.DefaultValue("60"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout {
			// Default "60" is kept as text. Its lower-case form, "timeout", also appears in the
			// list from UndocumentedKeysListBuilder.
			get {
				return this.timeout;
			}
			set {
                this.timeout = value;
                SetValue("Timeout", value);
            }
		}
		private string timeout;
		#endregion
		#region Upper Case Identifiers

		/// <summary>Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.</summary>
		[System.ComponentModel.Category(""), System.ComponentModel.DisplayName("Upper Case Identifiers"), System.ComponentModel.DefaultValue(false), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers {
			// Resets to false in Clear and Remove.
			get {
				return this.upperCaseIdentifiers;
			}
			set {
                upperCaseIdentifiers = value;
                SetValue("Upper Case Identifiers", value);
            }
		}
		private bool upperCaseIdentifiers;
		#endregion
		#region URI

		/// <summary>The Uniform Resource Identifier (URI) of the JSON resource.</summary>
		[System.ComponentModel.Category("Connection"), System.ComponentModel.DisplayName("URI"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The Uniform Resource Identifier (URI) of the JSON resource.")]
		public string URI {
			// Empty by default; nothing here checks that the text is a well-formed URI.
			get {
				return this.uri;
			}
			set {
                uri = value;
                SetValue("URI", value);
            }
		}
		private string uri;
		#endregion
		#region User

		/// <summary>The username that will be used to connect to a remote data source using HTTP.</summary>
		[System.ComponentModel.Category("Connection"), System.ComponentModel.DisplayName("User"), System.ComponentModel.DefaultValue(""), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The username that will be used to connect to a remote data source using HTTP.")]
		public string User {
			// Empty by default; reset to empty by Clear and Remove.
			get {
				return this.user;
			}
			set {
                user = value;
                SetValue("User", value);
            }
		}
		private string user;
		#endregion
		#region Verbosity

		/// <summary>The verbosity level that determines the amount of detail included in the log file.</summary>
		[System.ComponentModel.Category("Logging"), System.ComponentModel.DisplayName("Verbosity"), System.ComponentModel.DefaultValue("1"), System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
		public string Verbosity {
			// Default "1" is kept as text. "verbosity" is the third name shared with
			// UndocumentedKeysListBuilder's list, after logfile and timeout.
			get {
				return this.verbosity;
			}
			set {
                this.verbosity = value;
                SetValue("Verbosity", value);
            }
		}
		private string verbosity;
		#endregion
		// end of properties
		// begin of methods

		/// <summary>Gets or sets the value associated with the specified key.</summary>
		public override object this[string keyword] {
			// Reads go through TryGetValue. When it reports no value, the getter throws the same
			// ArgumentException used for an unsupported keyword instead of returning null.
			get {
				object value; 
				if (this.TryGetValue(keyword, out value) == true)
					return value;
				throw this.GetInvalidKeyException(keyword);
			}
			set {
				// The write is handed to l with the raw keyword and value, and a false result is
				// turned into ArgumentException. Because the base ConnectionString setter writes
				// each parsed pair through this indexer, one refusal aborts the whole assignment,
				// and the base class restores the previous string before rethrowing.
				if (!this.l(keyword, value))
					throw this.GetInvalidKeyException(keyword);
			}
		}
		
		/// <summary>Clears the contents of the builder.</summary>
		public override void Clear() {
			// base.Clear must come first, because it empties the stored entries before the fields
			// below return to their DefaultValue values. The fields are set directly rather than
			// through the setters, so no default is written back and ConnectionString is empty
			// after a Clear.
			base.Clear();
			authScheme = "NONE";
			autoCache = false;
			cacheConnection = "";
			cacheLocation = "";
			cacheMetadata = false;
			cacheProvider = "";
			callbackURL = "";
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
			proxySSLType = "";
			proxyUser = "";
			this.pseudoColumns = "";
			this.queryCache = "";
			readOnly = false;
			this.rtk = "";
			sslServerCert = "";
			tables = "";
			this.timeout = "60";
			upperCaseIdentifiers = false;
			uri = "";
			user = "";
			this.verbosity = "1";
			// Dropping the map means the next Dictionary read creates a fresh empty one. keys and
			// undocumentedKeysList are left alone, since they do not depend on the values.
			dictionary = null;
		}

		/// <summary>
		/// Filled on the first Keys read and reused afterwards; Clear does not touch it.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> keys = null;
		
		/// <summary>Gets an ICollection containing the keys of the builder.</summary>
		public override ICollection Keys {
			get {
                // Keys always lists the same 44 display names in this order, whether or not a
                // value has been set; the base Keys lists only stored entries. The names are
                // copied to an array and wrapped read-only, so callers cannot add or remove any.
                if (keys == null)
					keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>((System.Collections.Generic.IList<string>) new List<string>() { 
				"Auth Scheme",
				"Auto Cache",
				"Cache Connection",
				"Cache Location",
				"Cache Metadata",
				"Cache Provider",
				"Callback URL",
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
				"Password",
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
				"RTK",
				"SSL Server Cert",
				"Tables",
				"Timeout",
				"Upper Case Identifiers",
				"URI",
				"User",
				"Verbosity"}.ToArray());
                // Later reads return this same instance.
                return keys;
			}
		}
		
		/// <summary>Removes the entry with the specified key from the DbConnectionStringBuilder instance.</summary>
		public override bool Remove(string keyword) {
			// Each test ignores case under ordinal rules, so "auth scheme" and "AUTH SCHEME" both
			// match. Because && short-circuits, base.Remove runs only for the matching name. If
			// that name has no stored entry, base.Remove returns false, the field is left as it
			// is, and the remaining tests fall through to return false.
			if (String.Compare(keyword, "Auth Scheme", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				// Resets to the value Clear uses: after Remove("Auth Scheme"), the getter reads
				// "NONE" and ConnectionString no longer lists the keyword.
				authScheme = "NONE";
				return true;
			}
			if (String.Compare(keyword, "Auto Cache", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				autoCache = false;
				return true;
			}
			if (String.Compare(keyword, "Cache Connection", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				cacheConnection = "";
				return true;
			}
			if (String.Compare(keyword, "Cache Location", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				cacheLocation = "";
				return true;
			}
			if (String.Compare(keyword, "Cache Metadata", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				cacheMetadata = false;
				return true;
			}
			if (String.Compare(keyword, "Cache Provider", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				cacheProvider = "";
				return true;
			}
			if (String.Compare(keyword, "Callback URL", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				callbackURL = "";
				return true;
			}
			if (String.Compare(keyword, "Firewall Password", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				firewallPassword = "";
				return true;
			}
			if (String.Compare(keyword, "Firewall Port", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				firewallPort = "";
				return true;
			}
			if (String.Compare(keyword, "Firewall Server", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				firewallServer = "";
				return true;
			}
			if (String.Compare(keyword, "Firewall Type", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				// Like Auth Scheme, this option goes back to "NONE" rather than an empty string.
				firewallType = "NONE";
				return true;
			}
			if (String.Compare(keyword, "Firewall User", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				firewallUser = "";
				return true;
			}
			if (String.Compare(keyword, "Include Dual Table", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				includeDualTable = false;
				return true;
			}
			if (String.Compare(keyword, "Limit Key Size", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				limitKeySize = "255";
				return true;
			}
			if (String.Compare(keyword, "Location", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				location = "";
				return true;
			}
			if (String.Compare(keyword, "Logfile", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				logfile = "";
				return true;
			}
			if (String.Compare(keyword, "Map To Int", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				mapToInt = false;
				return true;
			}
			if (String.Compare(keyword, "Map To Long Varchar", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				// Restores the text "-1", matching Clear and the DefaultValue attribute.
				mapToLongVarchar = "-1";
				return true;
			}
			if (String.Compare(keyword, "Map To WVarchar", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				mapToWVarchar = true;
				return true;
			}
			if (String.Compare(keyword, "Maximum Column Size", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				maximumColumnSize = "16000";
				return true;
			}
			if (String.Compare(keyword, "Max Log File Size", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				maxLogFileSize = "";
				return true;
			}
			if (String.Compare(keyword, "OAuth Client Id", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				oauthClientId = "";
				return true;
			}
			if (String.Compare(keyword, "OAuth Client Secret", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				oauthClientSecret = "";
				return true;
			}
			if (String.Compare(keyword, "Offline", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				offline = false;
				return true;
			}
			if (String.Compare(keyword, "Other", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				other = "";
				return true;
			}
			if (String.Compare(keyword, "Password", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				password = "";
				return true;
			}
			if (String.Compare(keyword, "Proxy Auth Scheme", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				proxyAuthScheme = "";
				return true;
			}
			if (String.Compare(keyword, "Proxy Auto Detect", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				// A true default, so removing the keyword turns auto-detection back on.
				proxyAutoDetect = true;
				return true;
			}
			if (String.Compare(keyword, "Proxy Password", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				proxyPassword = "";
				return true;
			}
			if (String.Compare(keyword, "Proxy Port", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				proxyPort = "";
				return true;
			}
			if (String.Compare(keyword, "Proxy Server", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				proxyServer = "";
				return true;
			}
			if (String.Compare(keyword, "Proxy SSL Type", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				proxySSLType = "";
				return true;
			}
			if (String.Compare(keyword, "Proxy User", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				proxyUser = "";
				return true;
			}
			if (String.Compare(keyword, "Pseudo Columns", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				this.pseudoColumns = "";
				return true;
			}
			if (String.Compare(keyword, "Query Cache", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				this.queryCache = "";
				return true;
			}
			if (String.Compare(keyword, "Readonly", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				readOnly = false;
				return true;
			}
			if (String.Compare(keyword, "RTK", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				this.rtk = "";
				return true;
			}
			if (String.Compare(keyword, "SSL Server Cert", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				sslServerCert = "";
				return true;
			}
			if (String.Compare(keyword, "Tables", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				tables = "";
				return true;
			}
			if (String.Compare(keyword, "Timeout", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				// Remove("TIMEOUT") matches here, drops the entry and sets the field back to "60".
				this.timeout = "60";
				return true;
			}
			if (String.Compare(keyword, "Upper Case Identifiers", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				upperCaseIdentifiers = false;
				return true;
			}
			if (String.Compare(keyword, "URI", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				uri = "";
				return true;
			}
			if (String.Compare(keyword, "User", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				user = "";
				return true;
			}
			if (String.Compare(keyword, "Verbosity", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(keyword))
			{
				this.verbosity = "1";
				return true;
			}
			// Reached for names outside the 44, for null, and for known names with no stored
			// entry. In each case nothing changes, and entries in Dictionary are never touched by
			// this method.
			return false;
		}

		/// <summary>
		/// Returns the exception instead of throwing it, so callers write throw with it. The
		/// message comes from FT.y, with the keyword as the only argument for the "{0}" template.
		/// </summary>
		private Exception GetInvalidKeyException(string index)
		{
			return new System.ArgumentException(FT.y("Keyword not supported: '{0}'", new object[] { index }));
		}
		
		/// <summary>
		/// Writing through base[...] skips this class's indexer override, so property setters never
		/// go through l. Convert.ToString turns true into "True" and a null value into an empty
		/// string, so the base entry is never null even when the field is.
		/// </summary>
		private void SetValue(string keyword, object value) {
		    base[keyword] = Convert.ToString(value);
		}
		#region undocumented property support

		/// <summary>
		/// Created on demand by Dictionary and set back to null by Clear.
		/// </summary>
		private Dictionary<string, string> dictionary;

		/// <summary>Gets a dictionary of unexposed connection string properties for this instance.
		/// </summary>
		internal Dictionary<string, string> Dictionary {
			// Creates an empty map on first read, so callers never see null. Its entries are kept
			// apart from the base entries that the typed properties write.
			get {
				if (!(dictionary != null))
					dictionary = new Dictionary<string, string>();
				return dictionary;
			}
		}
		
		/// <summary>
		/// Built once by UndocumentedKeysList and then kept for the builder's lifetime; Clear does
		/// not reset it.
		/// </summary>
		List<string> undocumentedKeysList;

		private List<string> UndocumentedKeysList {
			get {
                // Once built, the same list is returned. A later change to the
                // UndocumentedProperties setting is not seen by this instance.
                if (undocumentedKeysList != null)
                    return undocumentedKeysList;
                // Starts from a fresh copy of the 25 built-in names, so the names added below
                // never change the list another instance gets.
                undocumentedKeysList = UndocumentedKeysListBuilder();
                var undocumentedProperties =
                    jFB.y.K("UndocumentedProperties");

                // When K returns null or empty, the list keeps only the 25 built-in names.
                if (!string.IsNullOrEmpty(undocumentedProperties))
                {
                    foreach 
                        (var property in jnO.e(undocumentedProperties, true, ","))
                    {
                        // Each extra name is lower-cased and every run of whitespace is removed,
                        // matching the built-in names: " Max Rows " becomes "maxrows". Duplicates
                        // are not filtered, so a name already present is added a second time.
                        var normalizedProperty = Regex.Replace(
                            property.ToLower(), @"\s+", string.Empty);
                        undocumentedKeysList.Add(normalizedProperty);
                    }
                }

                return undocumentedKeysList;
            }
		}
		/// <summary>
		/// Static, returning a new list on each call. The names are all lower case with no spaces,
		/// the same form the loop above gives extra names.
		/// </summary>
		static List<string> UndocumentedKeysListBuilder()
        {
			return new List<string>(new string[] {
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
				"verbosity"});
		}
		#endregion // undocumented property support
		// end of methods
	} // JSONConnectionStringBuilder
} // djo160V
