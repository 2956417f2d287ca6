/*
 * Holds a Salesforce connection's settings both as typed fields and as key/value pairs in the
 * DbConnectionStringBuilder store. Each property setter updates its field and then calls SetValue,
 * which writes the value as text into the base store under the spaced display name, so
 * ConnectionString reflects it. Keys that arrive by name go through the indexer to TrySetValue.
 * TrySetValue removes whitespace from the key, lowercases it and routes it to the matching
 * property, or files it in a separate dictionary when the name is on the undocumented-property
 * list. Reads by name go through TryGetValue and return the field rather than the stored text,
 * while Clear and Remove reset fields to the same defaults the DefaultValue attributes declare.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace SelneVio.Salesforce {
  /// <summary>
  /// The converter type named here applies to the whole builder when a designer such as a property
  /// grid inspects it. DefaultProperty makes User the entry a grid selects first. Every public
  /// setting below follows one pattern: a private field, a getter that returns the field, and a
  /// setter that also calls SetValue with the spaced display name that Keys, Remove and the base
  /// store use.
  /// </summary>
  [TypeConverter(typeof(SalesforceConnectionStringBuilderPropertySorter))]
  [DefaultProperty("User")]
  public class SalesforceConnectionStringBuilder : DbConnectionStringBuilder {

    /// <summary>
    /// Cached result of the Keys getter. It stays null until Keys is first read, after which the
    /// same read-only collection is returned for the life of the instance. Clear does not reset it,
    /// because the keyword set is fixed.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparison used for every keyword match in TryGetValue,
    /// TrySetValue and Remove, so "USER", "User" and "user" all select the same property without
    /// culture-specific casing rules.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Typed backing values for the 42 documented settings. Getters and TryGetValue read these
    /// fields, never the base store. Clear and Remove each restore every field to the literal its
    /// DefaultValue attribute declares, so a changed default has to be changed in all three places.
    /// </summary>
    bool _AllOrNone;
		bool _AutoCache;
		string _CacheConnection;
		string _CacheLocation;
		bool _CacheMetadata;
		string _CallbackURL;
		string _FirewallPassword;
		string _FirewallPort;
		string _FirewallServer;
		string _FirewallType;
		string _FirewallUser;
		string _Location;
		string _Logfile;
		string _LoginURL;
		string _MaxLogFileSize;
		string _OAuthClientId;
		string _OAuthClientSecret;
		string _OAuthServerUrl;
		string _OAuthSessionExpiresIn;
		bool _Offline;
		string _Other;
		string _Password;
		string _ProxyAuthScheme;
		bool _ProxyAutoDetect;
		string _ProxyPassword;
		string _ProxyPort;
		string _ProxyServer;
		string _ProxySSLType;
		string _ProxyUser;
		string _QueryCache;
		bool _Readonly;
		string _SecurityToken;
		string _SessionTimeout;
		string _SSLCert;
		string _SSOLoginUrl;
		string _SSOProperties;
		string _SSOTokenUrl;
		string _Tables;
		string _Timeout;
		string _User;
		bool _UseSandbox;
		string _Verbosity;

    /// <summary>
    /// Values for keys that TrySetValue accepts only because they appear in
    /// ProviderUndocumentedPropertyList, keyed by the whitespace-free lowercase name. They are kept
    /// apart from the base store, so they never appear in ConnectionString. Clear sets this to
    /// null, and the UndocumentedProperties getter recreates it empty on next use.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Lazily built list of lowercase, whitespace-free key names that TrySetValue accepts beyond
    /// the documented ones. Unlike the dictionary above, Clear leaves it cached.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;
    #region Constructors

    /// <summary>
    /// Chains to the string constructor with an empty string, which the ConnectionString setter
    /// replaces with the default, so a new builder starts as "Offline=False".
    /// </summary>
    public SalesforceConnectionStringBuilder()
        : this("") {
    }

    public SalesforceConnectionStringBuilder(string connString) {
        // Clear runs first so every field holds its default before the connection string is
        // applied.
        Clear();
        // This assignment goes through the property declared below, not the base one, so an empty
        // or null string becomes the default connection string.
        ConnectionString = connString;
    }
    #endregion
    #region Properties

    /// <summary>
    /// Gets/sets the underlying connection string that will be used by the connector.
    /// </summary>
    public string ConnectionString {
      // Returns the text the base builder composes from its stored pairs. It holds only keys
      // written by SetValue, so values kept in UndocumentedProperties are absent from it.
      get { return base.ConnectionString; }
      set {
        // Null or empty input is replaced by GetDefaultConnectionString, so assigning "" while
        // Offline is false yields "Offline=False". Any other value goes to the base setter. That
        // setter parses the pairs, clears the builder through the overridden Clear, and assigns
        // each pair through this class's indexer, so an unrecognized keyword throws
        // ArgumentException from there.
        if (String.IsNullOrEmpty(value))
          base.ConnectionString = GetDefaultConnectionString();
        else
          base.ConnectionString = value;
      }
    }
		/// <summary>
		/// Gets the default connection string to use.
		/// </summary>
		public string GetDefaultConnectionString() {
			// Formats the current Offline field, so the result is "Offline=False" after Clear and
			// "Offline=True" once Offline is set; bool formatting supplies the capitalized word.
			return string.Format("Offline={0}", Offline);
		}

		#region All Or None

		/// <summary>
		/// Gets/sets a boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.
		/// </summary>
		[Category("")]
		[Description("A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.")]
		[DefaultValue(false)]
		[DisplayName("All Or None")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AllOrNone {
			get { return _AllOrNone; }
			set {
				_AllOrNone = value;
				// SetValue stores the bool as "True" or "False" under the display name "All Or
				// None". The field assigned on the line above is what the getter and TryGetValue
				// report.
				SetValue("All Or None", value);
			}
		}

		#endregion

		#region Auto Cache

		/// <summary>
		/// The AutoCache property controls automatic caching of data.
		/// </summary>
		[Category("Caching")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[DefaultValue(false)]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
			get { return _AutoCache; }
			set {
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}

		#endregion

		#region Cache Connection

		/// <summary>
		/// The connection string for the cache database.
		/// </summary>
		[Category("Caching")]
		[Description("The connection string for the cache database.")]
		[DefaultValue("")]
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection {
			get { return _CacheConnection; }
			set {
				_CacheConnection = value;
				// The value is stored as given. When the base builder composes ConnectionString,
				// it quotes values that contain characters such as ';' or '=', so a nested
				// connection string survives the round trip.
				SetValue("Cache Connection", value);
			}
		}

		#endregion

		#region Cache Location

		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[Category("Caching")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DefaultValue("")]
		[DisplayName("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
			get { return _CacheLocation; }
			set {
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}

		#endregion

		#region Cache Metadata

		/// <summary>
		/// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
		/// </summary>
		[Category("Caching")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
			get { return _CacheMetadata; }
			set {
				_CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}

		#endregion

		#region Callback URL

		/// <summary>
		/// This property and the three OAuth properties after it carry no summary; their
		/// Description attribute is the text a designer shows. The default URL here is repeated in
		/// Clear and in Remove.
		/// </summary>
		[Category("OAuth")]
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[DefaultValue("http://localhost:33333")]
		[DisplayName("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string CallbackURL {
			get { return _CallbackURL; }
			set {
				_CallbackURL = value;
				SetValue("Callback URL", value);
			}
		}

		#endregion

		#region Firewall Password

		/// <summary>
		/// A password, if authentication is required to connect through a firewall.
		/// </summary>
		[Category("Firewall")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[DefaultValue("")]
		[DisplayName("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string FirewallPassword {
			// PasswordPropertyText masks the value only in a property grid. SetValue still writes
			// it into ConnectionString as entered.
			get { return _FirewallPassword; }
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}

		#endregion

		#region Firewall Port

		/// <summary>
		/// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
		/// </summary>
		[Category("Firewall")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[DefaultValue("")]
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPort {
			get { return _FirewallPort; }
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}

		#endregion

		#region Firewall Server

		/// <summary>
		/// Specify a firewall name or IP address to authenticate requested connections, if necessary.
		/// </summary>
		[Category("Firewall")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer {
			get { return _FirewallServer; }
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}

		#endregion

		#region Firewall Type

		/// <summary>
		/// The type of firewall to connect through.
		/// </summary>
		[Category("Firewall")]
		[Description("The type of firewall to connect through.")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[DefaultValue("NONE")]
		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType {
			// The CandidateValue list offers NONE, TUNNEL, SOCKS4 and SOCKS5 to the designer. The
			// setter, however, stores any string unchecked, and TrySetValue passes the text
			// through Convert.ToString.
			get { return _FirewallType; }
			set {
				_FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}

		#endregion

		#region Firewall User

		/// <summary>
		/// The user name to authenticate with the firewall.
		/// </summary>
		[Category("Firewall")]
		[Description("The user name to authenticate with the firewall.")]
		[DefaultValue("")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser {
			get { return _FirewallUser; }
			set {
				_FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}

		#endregion

		#region Location

		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[Category("Schema")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DefaultValue("")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string Location {
			get { return _Location; }
			set {
				_Location = value;
				SetValue("Location", value);
			}
		}

		#endregion

		#region Logfile

		/// <summary>
		/// A path to the log file.
		/// </summary>
		[Category("Logging")]
		[Description("A path to the log file.")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string Logfile {
			get { return _Logfile; }
			set {
				_Logfile = value;
				SetValue("Logfile", value);
			}
		}

		#endregion

		#region Login URL

		/// <summary>
		/// URL to the Salesforce server used for logging in.
		/// </summary>
		[Category("")]
		[Description("URL to the Salesforce server used for logging in.")]
		[DefaultValue("https://login.salesforce.com/services/Soap/c/33.0")]
		[DisplayName("Login URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string LoginURL {
			get { return _LoginURL; }
			set {
				_LoginURL = value;
				SetValue("Login URL", value);
			}
		}

		#endregion

		#region Max Log File Size

		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
		/// </summary>
		[Category("Logging")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize {
			get { return _MaxLogFileSize; }
			set {
				_MaxLogFileSize = value;
				// Kept as text such as "10MB"; nothing in this class parses the size.
				SetValue("Max Log File Size", value);
			}
		}

		#endregion

		#region OAuth Client Id

		[Category("OAuth")]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[DefaultValue("")]
		[DisplayName("OAuth Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId {
			get { return _OAuthClientId; }
			set {
				_OAuthClientId = value;
				SetValue("OAuth Client Id", value);
			}
		}

		#endregion

		#region OAuth Client Secret

		[Category("OAuth")]
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[DefaultValue("")]
		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret {
			get { return _OAuthClientSecret; }
			set {
				_OAuthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
		}

		#endregion

		#region OAuth Server Url

		[Category("OAuth")]
		[Description("The server URL to use if authenticating with OAuth.")]
		[DefaultValue("")]
		[DisplayName("OAuth Server Url")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthServerUrl {
			get { return _OAuthServerUrl; }
			set {
				_OAuthServerUrl = value;
				SetValue("OAuth Server Url", value);
			}
		}

		#endregion

		#region OAuth Session Expires In

		[Category("OAuth")]
		[Description("Number of seconds until the OAuth session will expire and the OAuthAccessToken will become invalid.")]
		[DefaultValue("900")]
		[DisplayName("OAuth Session Expires In")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthSessionExpiresIn {
			get { return _OAuthSessionExpiresIn; }
			set {
				_OAuthSessionExpiresIn = value;
				// Kept as a string. "900" is the default that Clear and Remove restore, and no
				// numeric check happens before the value is written to the store.
				SetValue("OAuth Session Expires In", value);
			}
		}

		#endregion

		#region Offline

		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[Category("Caching")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DefaultValue(false)]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline {
			get { return _Offline; }
			set {
				_Offline = value;
				// Besides the store, this field feeds GetDefaultConnectionString, which the
				// ConnectionString setter uses whenever it receives null or empty input.
				SetValue("Offline", value);
			}
		}

		#endregion

		#region Other

		/// <summary>
		/// The other parameters necessary to connect to a data source, such as username and password, when applicable.
		/// </summary>
		[Category("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[DefaultValue("")]
		[DisplayName("Other")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other {
			get { return _Other; }
			set {
				_Other = value;
				SetValue("Other", value);
			}
		}

		#endregion

		#region Password

		/// <summary>
		/// The password of the Salesforce account used to authenticate to the Salesforce server.
		/// </summary>
		[Category("Authentication")]
		[Description("The password of the Salesforce account used to authenticate to the Salesforce server.")]
		[DefaultValue("")]
		[DisplayName("Password")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[PasswordPropertyText(true)]
		public string Password {
			get { return _Password; }
			set {
				_Password = value;
				SetValue("Password", value);
			}
		}

		#endregion

		#region Proxy Auth Scheme

		/// <summary>
		/// The proxy server authorization scheme (default: BASIC).
		/// </summary>
		[Category("Proxy")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[DefaultValue("")]
		[DisplayName("Proxy Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme {
			get { return _ProxyAuthScheme; }
			set {
				_ProxyAuthScheme = value;
				// The declared default and the Clear value are both the empty string, so an unset
				// scheme leaves the stored value empty rather than any of the candidate names.
				SetValue("Proxy Auth Scheme", value);
			}
		}

		#endregion

		#region Proxy Auto Detect

		/// <summary>
		/// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
		/// </summary>
		[Category("Proxy")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get { return _ProxyAutoDetect; }
			set {
				_ProxyAutoDetect = value;
				// The only bool whose default is true. Clear and Remove assign true explicitly
				// instead of default(bool), matching DefaultValue(true).
				SetValue("Proxy Auto Detect", value);
			}
		}

		#endregion

		#region Proxy Password

		/// <summary>
		/// A password, if authenticating with a proxy server.
		/// </summary>
		[Category("Proxy")]
		[Description("A password, if authenticating with a proxy server.")]
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string ProxyPassword {
			get { return _ProxyPassword; }
			set {
				_ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}

		#endregion

		#region Proxy Port

		/// <summary>
		/// The TCP port for the proxy ProxyServer (default: 80).
		/// </summary>
		[Category("Proxy")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DefaultValue("")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPort {
			get { return _ProxyPort; }
			set {
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}

		#endregion

		#region Proxy Server

		/// <summary>
		/// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
		/// </summary>
		[Category("Proxy")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer {
			get { return _ProxyServer; }
			set {
				_ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}

		#endregion

		#region Proxy SSL Type

		/// <summary>
		/// The SSL type to use when connecting to the proxy server (default: AUTO).
		/// </summary>
		[Category("Proxy")]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[DefaultValue("")]
		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxySSLType {
			get { return _ProxySSLType; }
			set {
				_ProxySSLType = value;
				// CandidateValue lists AUTO, ALWAYS, NEVER and TUNNEL for the designer, but the
				// stored default is empty and any text is accepted.
				SetValue("Proxy SSL Type", value);
			}
		}

		#endregion

		#region Proxy User

		/// <summary>
		/// A user name, if authentication is to be used for the proxy.
		/// </summary>
		[Category("Proxy")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[DefaultValue("")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser {
			get { return _ProxyUser; }
			set {
				_ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}

		#endregion

		#region Query Cache

		/// <summary>
		/// The time duration, in seconds, for which the in-memory cached data is reused.
		/// </summary>
		[Category("Caching")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DefaultValue("")]
		[DisplayName("Query Cache")]
		[RefreshProperties(RefreshProperties.All)]
		public string QueryCache {
			get { return _QueryCache; }
			set {
				_QueryCache = value;
				SetValue("Query Cache", value);
			}
		}

		#endregion

		#region Readonly

		/// <summary>
		/// You can use this property to enforce read-only access to Salesforce from the provider.
		/// </summary>
		[Category("")]
		[Description("You can use this property to enforce read-only access to Salesforce from the provider.")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly {
			get { return _Readonly; }
			set {
				_Readonly = value;
				SetValue("Readonly", value);
			}
		}

		#endregion

		#region Security Token

		/// <summary>
		/// The security token used to authenticate access to the Salesforce account.
		/// </summary>
		[Category("Authentication")]
		[Description("The security token used to authenticate access to the Salesforce account.")]
		[DefaultValue("")]
		[DisplayName("Security Token")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string SecurityToken {
			get { return _SecurityToken; }
			set {
				_SecurityToken = value;
				SetValue("Security Token", value);
			}
		}

		#endregion

		#region Session Timeout

		/// <summary>
		/// The time in minutes for which a Salesforce login session is reused.
		/// </summary>
		[Category("")]
		[Description("The time in minutes for which a Salesforce login session is reused.")]
		[DefaultValue("10")]
		[DisplayName("Session Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public string SessionTimeout {
			get { return _SessionTimeout; }
			set {
				_SessionTimeout = value;
				// Minutes are kept as text; "10" is the default that Clear and Remove restore.
				SetValue("Session Timeout", value);
			}
		}

		#endregion

		#region SSL Cert

		/// <summary>
		/// The certificate to be accepted from the server when connecting using SSL.
		/// </summary>
		[Category("")]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[DefaultValue("")]
		[DisplayName("SSL Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLCert {
			get { return _SSLCert; }
			set {
				_SSLCert = value;
				SetValue("SSL Cert", value);
			}
		}

		#endregion

		#region SSO Login Url

		/// <summary>
		/// The identity provider's login URL.
		/// </summary>
		[Category("SSO")]
		[Description("The identity provider's login URL.")]
		[DefaultValue("")]
		[DisplayName("SSO Login Url")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOLoginUrl {
			get { return _SSOLoginUrl; }
			set {
				_SSOLoginUrl = value;
				SetValue("SSO Login Url", value);
			}
		}

		#endregion

		#region SSO Properties

		/// <summary>
		/// Additional properties required to connect to the identity provider in a semicolon-separated list.
		/// </summary>
		[Category("SSO")]
		[Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[DefaultValue("")]
		[DisplayName("SSO Properties")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOProperties {
			get { return _SSOProperties; }
			set {
				_SSOProperties = value;
				SetValue("SSO Properties", value);
			}
		}

		#endregion

		#region SSO Token Url

		/// <summary>
		/// The Salesforce OAuth 2.0 token endpoint for the identity provider.
		/// </summary>
		[Category("SSO")]
		[Description("The Salesforce OAuth 2.0 token endpoint for the identity provider.")]
		[DefaultValue("")]
		[DisplayName("SSO Token Url")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOTokenUrl {
			get { return _SSOTokenUrl; }
			set {
				_SSOTokenUrl = value;
				SetValue("SSO Token Url", value);
			}
		}

		#endregion

		#region Tables

		/// <summary>
		/// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
		/// </summary>
		[Category("Schema")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables {
			get { return _Tables; }
			set {
				_Tables = value;
				SetValue("Tables", value);
			}
		}

		#endregion

		#region Timeout

		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[Category("")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DefaultValue("60")]
		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public string Timeout {
			get { return _Timeout; }
			set {
				_Timeout = value;
				// "timeout" also appears in the default undocumented list, but TrySetValue matches
				// this property first, so values set by that name always land here and in the
				// store.
				SetValue("Timeout", value);
			}
		}
		#endregion

		#region User

		/// <summary>
		/// The username of the Salesforce account used to authenticate to the server.
		/// </summary>
		[Category("Authentication")]
		[Description("The username of the Salesforce account used to authenticate to the server.")]
		[DefaultValue("")]
		[DisplayName("User")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string User {
			get { return _User; }
			set {
				_User = value;
				// User is the DefaultProperty named on the class, so a property grid selects this
				// entry first.
				SetValue("User", value);
			}
		}

		#endregion

		#region Use Sandbox

		/// <summary>
		/// A boolean determining if the connection should be made to a Salesforce sandbox account.
		/// </summary>
		[Category("Authentication")]
		[Description("A boolean determining if the connection should be made to a Salesforce sandbox account.")]
		[DefaultValue(false)]
		[DisplayName("Use Sandbox")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public bool UseSandbox {
			get { return _UseSandbox; }
			set {
				_UseSandbox = value;
				SetValue("Use Sandbox", value);
			}
		}

		#endregion

		#region Verbosity

		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[Category("Logging")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DefaultValue("1")]
		[DisplayName("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
			get { return _Verbosity; }
			set {
				_Verbosity = value;
				// The level is kept as text; "1" is the default in Clear and Remove.
				SetValue("Verbosity", value);
			}
		}
		#endregion


    #endregion

    #region DbConnectionStringBuilder Overrides

    /// <summary>
    /// Name-based access used by callers and by the base ConnectionString setter. The getter
    /// reports the typed field value through TryGetValue, and the setter routes through
    /// TrySetValue; both throw ArgumentException when the key is unknown.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        if (TryGetValue(key, out value))
          return value;

        // For example, this["Port"] finds no match after whitespace removal and throws "Keyword
        // not supported: 'Port'".
        throw InvalidKeyword(key);
      }
      set {
        // A bool keyword given text other than true or false makes Convert.ToBoolean throw
        // FormatException inside TrySetValue before flag is set, so that error reaches the caller
        // instead of the keyword error.
        bool flag = TrySetValue(key, value);
        if (!flag)
          throw InvalidKeyword(key);
      }
    }

    public override void Clear() {
		// base.Clear empties the stored pairs first. The fields below are then reset directly, not
		// through their setters, so nothing is written back. As a result ConnectionString is empty
		// after Clear even though fields such as Timeout hold "60".
		base.Clear();
		_AllOrNone = default(bool);
		_AutoCache = default(bool);
		_CacheConnection = String.Empty;
		_CacheLocation = String.Empty;
		_CacheMetadata = default(bool);
		_CallbackURL = "http://localhost:33333";
		_FirewallPassword = String.Empty;
		_FirewallPort = String.Empty;
		_FirewallServer = String.Empty;
		_FirewallType = "NONE";
		_FirewallUser = String.Empty;
		_Location = String.Empty;
		_Logfile = String.Empty;
		_LoginURL = "https://login.salesforce.com/services/Soap/c/33.0";
		_MaxLogFileSize = String.Empty;
		_OAuthClientId = String.Empty;
		_OAuthClientSecret = String.Empty;
		_OAuthServerUrl = String.Empty;
		_OAuthSessionExpiresIn = "900";
		_Offline = default(bool);
		_Other = String.Empty;
		_Password = String.Empty;
		_ProxyAuthScheme = String.Empty;
		_ProxyAutoDetect = true;
		_ProxyPassword = String.Empty;
		_ProxyPort = String.Empty;
		_ProxyServer = String.Empty;
		_ProxySSLType = String.Empty;
		_ProxyUser = String.Empty;
		_QueryCache = String.Empty;
		_Readonly = default(bool);
		_SecurityToken = String.Empty;
		_SessionTimeout = "10";
		_SSLCert = String.Empty;
		_SSOLoginUrl = String.Empty;
		_SSOProperties = String.Empty;
		_SSOTokenUrl = String.Empty;
		_Tables = String.Empty;
		_Timeout = "60";
		_User = String.Empty;
		_UseSandbox = default(bool);
		_Verbosity = "1";
		// The dictionary is dropped rather than emptied; the UndocumentedProperties getter creates
		// a fresh one on the next access.
		_undocumentedProperties = null;
    }

    /// <summary>
    /// Returns the 42 spaced display names in field order, built once into _validKeyWords.
    /// Undocumented names are not listed, so the keyword set enumerated here is narrower than what
    /// the indexer setter accepts.
    /// </summary>
    public override ICollection Keys {
      get {
        // Null only before the first read; every later read skips the rebuild.
        if (_validKeyWords == null) {
          List<string> keys = new List<string>();

        keys.Add("All Or None");
        keys.Add("Auto Cache");
        keys.Add("Cache Connection");
        keys.Add("Cache Location");
        keys.Add("Cache Metadata");
        keys.Add("Callback URL");
        keys.Add("Firewall Password");
        keys.Add("Firewall Port");
        keys.Add("Firewall Server");
        keys.Add("Firewall Type");
        keys.Add("Firewall User");
        keys.Add("Location");
        keys.Add("Logfile");
        keys.Add("Login URL");
        keys.Add("Max Log File Size");
        keys.Add("OAuth Client Id");
        keys.Add("OAuth Client Secret");
        keys.Add("OAuth Server Url");
        keys.Add("OAuth Session Expires In");
        keys.Add("Offline");
        keys.Add("Other");
        keys.Add("Password");
        keys.Add("Proxy Auth Scheme");
        keys.Add("Proxy Auto Detect");
        keys.Add("Proxy Password");
        keys.Add("Proxy Port");
        keys.Add("Proxy Server");
        keys.Add("Proxy SSL Type");
        keys.Add("Proxy User");
        keys.Add("Query Cache");
        keys.Add("Readonly");
        keys.Add("Security Token");
        keys.Add("Session Timeout");
        keys.Add("SSL Cert");
        keys.Add("SSO Login Url");
        keys.Add("SSO Properties");
        keys.Add("SSO Token Url");
        keys.Add("Tables");
        keys.Add("Timeout");
        keys.Add("User");
        keys.Add("Use Sandbox");
        keys.Add("Verbosity");

          // Wrapping a copied array makes the cached collection read-only to callers, and every
          // later read returns this same instance.
          _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
        }
        return _validKeyWords;
      }
    }

    public override bool Remove(string key) {
      // Matches the spaced display name case-insensitively without removing whitespace, unlike
      // TryGetValue and TrySetValue: "all or none" matches but "AllOrNone" does not. Because of
      // the &&, base.Remove runs only for the matching name, and the field is reset only when the
      // base store really held that key. Otherwise every later test fails and false is returned.
      if (0 == _comparer.Compare("All Or None", key) && base.Remove(key)) {
          // Reset to the same default Clear uses, so a removed key reads back as its declared
          // default.
          _AllOrNone = default(bool);
        return true;
      }
      else if (0 == _comparer.Compare("Auto Cache", key) && base.Remove(key)) {
          _AutoCache = default(bool);
        return true;
      }
      else if (0 == _comparer.Compare("Cache Connection", key) && base.Remove(key)) {
          _CacheConnection = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Cache Location", key) && base.Remove(key)) {
          _CacheLocation = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Cache Metadata", key) && base.Remove(key)) {
          _CacheMetadata = default(bool);
        return true;
      }
      else if (0 == _comparer.Compare("Callback URL", key) && base.Remove(key)) {
          _CallbackURL = "http://localhost:33333";
        return true;
      }
      else if (0 == _comparer.Compare("Firewall Password", key) && base.Remove(key)) {
          _FirewallPassword = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Firewall Port", key) && base.Remove(key)) {
          _FirewallPort = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Firewall Server", key) && base.Remove(key)) {
          _FirewallServer = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Firewall Type", key) && base.Remove(key)) {
          _FirewallType = "NONE";
        return true;
      }
      else if (0 == _comparer.Compare("Firewall User", key) && base.Remove(key)) {
          _FirewallUser = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Location", key) && base.Remove(key)) {
          _Location = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Logfile", key) && base.Remove(key)) {
          _Logfile = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Login URL", key) && base.Remove(key)) {
          _LoginURL = "https://login.salesforce.com/services/Soap/c/33.0";
        return true;
      }
      else if (0 == _comparer.Compare("Max Log File Size", key) && base.Remove(key)) {
          _MaxLogFileSize = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("OAuth Client Id", key) && base.Remove(key)) {
          _OAuthClientId = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("OAuth Client Secret", key) && base.Remove(key)) {
          _OAuthClientSecret = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("OAuth Server Url", key) && base.Remove(key)) {
          _OAuthServerUrl = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("OAuth Session Expires In", key) && base.Remove(key)) {
          _OAuthSessionExpiresIn = "900";
        return true;
      }
      else if (0 == _comparer.Compare("Offline", key) && base.Remove(key)) {
          _Offline = default(bool);
        return true;
      }
      else if (0 == _comparer.Compare("Other", key) && base.Remove(key)) {
          _Other = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Password", key) && base.Remove(key)) {
          _Password = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy Auth Scheme", key) && base.Remove(key)) {
          _ProxyAuthScheme = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy Auto Detect", key) && base.Remove(key)) {
          // Restores true, the declared default, rather than default(bool).
          _ProxyAutoDetect = true;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy Password", key) && base.Remove(key)) {
          _ProxyPassword = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy Port", key) && base.Remove(key)) {
          _ProxyPort = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy Server", key) && base.Remove(key)) {
          _ProxyServer = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy SSL Type", key) && base.Remove(key)) {
          _ProxySSLType = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Proxy User", key) && base.Remove(key)) {
          _ProxyUser = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Query Cache", key) && base.Remove(key)) {
          _QueryCache = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Readonly", key) && base.Remove(key)) {
          _Readonly = default(bool);
        return true;
      }
      else if (0 == _comparer.Compare("Security Token", key) && base.Remove(key)) {
          _SecurityToken = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Session Timeout", key) && base.Remove(key)) {
          _SessionTimeout = "10";
        return true;
      }
      else if (0 == _comparer.Compare("SSL Cert", key) && base.Remove(key)) {
          _SSLCert = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("SSO Login Url", key) && base.Remove(key)) {
          _SSOLoginUrl = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("SSO Properties", key) && base.Remove(key)) {
          _SSOProperties = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("SSO Token Url", key) && base.Remove(key)) {
          _SSOTokenUrl = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Tables", key) && base.Remove(key)) {
          _Tables = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Timeout", key) && base.Remove(key)) {
          _Timeout = "60";
        return true;
      }
      else if (0 == _comparer.Compare("User", key) && base.Remove(key)) {
          _User = String.Empty;
        return true;
      }
      else if (0 == _comparer.Compare("Use Sandbox", key) && base.Remove(key)) {
          _UseSandbox = default(bool);
        return true;
      }
      else if (0 == _comparer.Compare("Verbosity", key) && base.Remove(key)) {
          _Verbosity = "1";
        return true;
      }
      // Reached for unknown or undocumented keys, and for a documented key the base store did not
      // hold; in that last case the field keeps its current value.
      return false;
    }

    /// <summary>
    /// Builds the ArgumentException without throwing it; the indexer throws it for both reads and
    /// writes, so the message format is defined once.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Stores the value of a connection property in the underlying connection string.
    /// </summary>
    /// <param name="key">The key of the connection property.</param>
    /// <param name="value">The value of the connection property.</param>
    private void SetValue(string key, object value) {
      // Writes through base[key], which skips this class's overridden indexer; going through
      // this[key] would re-enter TrySetValue and call the property setter again. Convert.ToString
      // turns a bool into "True" or "False" and a null object into an empty string.
      base[key] = Convert.ToString(value);
    }

    public override bool TryGetValue(string key, out object value) {
			// Removes all whitespace but keeps case, leaving the comparer to ignore it. For
			// example, "Proxy  Auto Detect" becomes "ProxyAutoDetect", matches "proxyautodetect"
			// and returns the boxed bool true by default. Bool settings come back as bool, all
			// others as string.
			key = Regex.Replace(key, @"\s+", string.Empty);
			// Left null when no name matches. UndocumentedProperties is not searched here, so
			// those keys report false.
			value = null;
      if(0 == _comparer.Compare(key, "allornone")) {
        value = AllOrNone;
        return true;
      }
      if(0 == _comparer.Compare(key, "autocache")) {
        value = AutoCache;
        return true;
      }
      if(0 == _comparer.Compare(key, "cacheconnection")) {
        value = CacheConnection;
        return true;
      }
      if(0 == _comparer.Compare(key, "cachelocation")) {
        value = CacheLocation;
        return true;
      }
      if(0 == _comparer.Compare(key, "cachemetadata")) {
        value = CacheMetadata;
        return true;
      }
      if(0 == _comparer.Compare(key, "callbackurl")) {
        value = CallbackURL;
        return true;
      }
      if(0 == _comparer.Compare(key, "firewallpassword")) {
        value = FirewallPassword;
        return true;
      }
      if(0 == _comparer.Compare(key, "firewallport")) {
        value = FirewallPort;
        return true;
      }
      if(0 == _comparer.Compare(key, "firewallserver")) {
        value = FirewallServer;
        return true;
      }
      if(0 == _comparer.Compare(key, "firewalltype")) {
        value = FirewallType;
        return true;
      }
      if(0 == _comparer.Compare(key, "firewalluser")) {
        value = FirewallUser;
        return true;
      }
      if(0 == _comparer.Compare(key, "location")) {
        value = Location;
        return true;
      }
      if(0 == _comparer.Compare(key, "logfile")) {
        value = Logfile;
        return true;
      }
      if(0 == _comparer.Compare(key, "loginurl")) {
        value = LoginURL;
        return true;
      }
      if(0 == _comparer.Compare(key, "maxlogfilesize")) {
        value = MaxLogFileSize;
        return true;
      }
      if(0 == _comparer.Compare(key, "oauthclientid")) {
        value = OAuthClientId;
        return true;
      }
      if(0 == _comparer.Compare(key, "oauthclientsecret")) {
        value = OAuthClientSecret;
        return true;
      }
      if(0 == _comparer.Compare(key, "oauthserverurl")) {
        value = OAuthServerUrl;
        return true;
      }
      if(0 == _comparer.Compare(key, "oauthsessionexpiresin")) {
        value = OAuthSessionExpiresIn;
        return true;
      }
      if(0 == _comparer.Compare(key, "offline")) {
        value = Offline;
        return true;
      }
      if(0 == _comparer.Compare(key, "other")) {
        value = Other;
        return true;
      }
      if(0 == _comparer.Compare(key, "password")) {
        value = Password;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxyauthscheme")) {
        value = ProxyAuthScheme;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxyautodetect")) {
        value = ProxyAutoDetect;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxypassword")) {
        value = ProxyPassword;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxyport")) {
        value = ProxyPort;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxyserver")) {
        value = ProxyServer;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxyssltype")) {
        value = ProxySSLType;
        return true;
      }
      if(0 == _comparer.Compare(key, "proxyuser")) {
        value = ProxyUser;
        return true;
      }
      if(0 == _comparer.Compare(key, "querycache")) {
        value = QueryCache;
        return true;
      }
      if(0 == _comparer.Compare(key, "readonly")) {
        value = Readonly;
        return true;
      }
      if(0 == _comparer.Compare(key, "securitytoken")) {
        value = SecurityToken;
        return true;
      }
      if(0 == _comparer.Compare(key, "sessiontimeout")) {
        value = SessionTimeout;
        return true;
      }
      if(0 == _comparer.Compare(key, "sslcert")) {
        value = SSLCert;
        return true;
      }
      if(0 == _comparer.Compare(key, "ssologinurl")) {
        value = SSOLoginUrl;
        return true;
      }
      if(0 == _comparer.Compare(key, "ssoproperties")) {
        value = SSOProperties;
        return true;
      }
      if(0 == _comparer.Compare(key, "ssotokenurl")) {
        value = SSOTokenUrl;
        return true;
      }
      if(0 == _comparer.Compare(key, "tables")) {
        value = Tables;
        return true;
      }
      if(0 == _comparer.Compare(key, "timeout")) {
        value = Timeout;
        return true;
      }
      if(0 == _comparer.Compare(key, "user")) {
        value = User;
        return true;
      }
      if(0 == _comparer.Compare(key, "usesandbox")) {
        value = UseSandbox;
        return true;
      }
      if(0 == _comparer.Compare(key, "verbosity")) {
        value = Verbosity;
        return true;
      }
      return false;
    }

	/// <summary>
	/// Created on first access, so a builder that never sees an undocumented key allocates no
	/// dictionary. Internal callers read the values TrySetValue stored, under lowercase,
	/// whitespace-free names.
	/// </summary>
	internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    private List<string> ProviderUndocumentedPropertyList {

      get {
        // Built once per instance from the default names plus any names in the
        // "UndocumentedProperties" provider setting. For example, a setting of "Foo Bar,Baz" adds
        // "foobar" and "baz" after the defaults.
        if (_providerUndocumentedPropertyList == null) {
          // Starts from a fresh copy of the defaults, so the additions below do not alter any
          // other instance's list.
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          // The raw comma-separated text is read through App.Items.ProviderSettings; a null or
          // empty result leaves only the defaults.
          string x = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          if (!string.IsNullOrEmpty(x)) {
            // RemoveEmptyEntries drops zero-length pieces, so "a,,b" yields two names, not three.
            string[] x0 = x.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            for(int i0 = 0; i0 < x0.Length; i0++) {
              string curr = x0[i0];
              // Lowercased and stripped of whitespace so entries have the same shape as the key
              // TrySetValue looks up with List.Contains, which compares case-sensitively.
              string name = Regex.Replace(curr.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(name);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on every call. The names are already lowercase and space-free because
    /// TrySetValue looks them up in that form.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {"allowreadonlycolumnsinupdate",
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

    private bool TrySetValue(string key, object value) {
			// Whitespace removal matches TryGetValue. The extra lowercasing serves the final
			// List.Contains check, which compares exactly, while the named comparisons ignore case
			// anyway. For example, "Cache Metadata" becomes "cachemetadata" and sets
			// CacheMetadata.
			key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
        if (0 == _comparer.Compare(key, "allornone")) {
          // Convert.ToBoolean accepts "true" or "false" in any case, with surrounding spaces
          // trimmed, and returns false for null. Other text such as "yes" or "1" throws
          // FormatException, which the indexer does not catch.
          AllOrNone = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "autocache")) {
          AutoCache = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "cacheconnection")) {
          // Convert.ToString maps a null value to an empty string, so string settings never
          // receive null through this path.
          CacheConnection = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "cachelocation")) {
          CacheLocation = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "cachemetadata")) {
          CacheMetadata = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "callbackurl")) {
          CallbackURL = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "firewallpassword")) {
          FirewallPassword = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "firewallport")) {
          FirewallPort = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "firewallserver")) {
          FirewallServer = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "firewalltype")) {
          FirewallType = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "firewalluser")) {
          FirewallUser = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "location")) {
          Location = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "logfile")) {
          Logfile = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "loginurl")) {
          LoginURL = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "maxlogfilesize")) {
          MaxLogFileSize = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthclientid")) {
          OAuthClientId = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthclientsecret")) {
          OAuthClientSecret = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthserverurl")) {
          OAuthServerUrl = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthsessionexpiresin")) {
          OAuthSessionExpiresIn = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "offline")) {
          Offline = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "other")) {
          Other = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "password")) {
          Password = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyauthscheme")) {
          ProxyAuthScheme = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyautodetect")) {
          ProxyAutoDetect = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxypassword")) {
          ProxyPassword = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyport")) {
          ProxyPort = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyserver")) {
          ProxyServer = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyssltype")) {
          ProxySSLType = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyuser")) {
          ProxyUser = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "querycache")) {
          QueryCache = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "readonly")) {
          Readonly = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "securitytoken")) {
          SecurityToken = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "sessiontimeout")) {
          SessionTimeout = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "sslcert")) {
          SSLCert = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "ssologinurl")) {
          SSOLoginUrl = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "ssoproperties")) {
          SSOProperties = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "ssotokenurl")) {
          SSOTokenUrl = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "tables")) {
          Tables = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "timeout")) {
          Timeout = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "user")) {
          User = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "usesandbox")) {
          UseSandbox = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "verbosity")) {
          Verbosity = Convert.ToString(value);
          return true;
        }
        // Checked only after every documented name fails, so a name on both lists, like timeout,
        // always sets the documented property. A match stores the text in UndocumentedProperties,
        // overwriting any earlier value for the same key, and bypasses the base store.
        if (ProviderUndocumentedPropertyList.Contains(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
          return true;
        }
        // Makes the indexer setter throw the keyword error, and through it the base
        // ConnectionString setter.
        return false;
      }

    #endregion
  }
}
