using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Drawing;
using System.Drawing.Design;

namespace Interop {
	[DefaultProperty("User"), TypeConverter(typeof(ConnectionStringConverter))]
	internal partial class SalesforceConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Passing an empty string hands the work to the other constructor, so both paths reset the
		/// fields and then apply the default connection string.
		/// </summary>
		public SalesforceConnectionStringBuilder() : this("") { }

		/// <summary>
		/// Builds the object from a connection string. A null or empty string is replaced by the
		/// default connection string before parsing.
		/// </summary>
		public SalesforceConnectionStringBuilder(string connectionString)
		{
			// Clear comes first so every backing field holds its default before the string is
			// applied. Keys the string leaves out then keep those defaults.
			Clear();
			// This runs after Clear. Applying the string first would let Clear wipe the parsed
			// values.
			ApplyConnectionString(connectionString);
		}

		/// <summary>
		/// Assigning ConnectionString makes the base class parse the string into keyword/value
		/// pairs. A null or empty string is never stored as is; the default string takes its place.
		/// </summary>
		public void ApplyConnectionString(string constring) {
      if (String.IsNullOrEmpty(constring)) ConnectionString = GetDefaultConnectionString();
      else ConnectionString = constring;
    }

		/// <summary>
		/// Each option keeps a typed backing field and a copy in the base dictionary. The getter
		/// reads the field, and the base dictionary is what ConnectionString is built from. Both
		/// must change together.
		/// </summary>
		private bool _AllOrNone = false;

		/// <summary>
		/// A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(false), DisplayName("All Or None"), Description("A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.")]
		public bool AllOrNone
		{
      // The getter returns the cached field and does not read the base dictionary. A value that
      // reaches the dictionary without going through this setter is not seen here.
      get { return _AllOrNone; }
      // Writing the base entry keeps the generated connection string in step with the property
      // grid.
      set {
        _AllOrNone = value;
        // Booleans are stored as "True" or "False", as Convert.ToString gives them. The key must
        // match the entry in knownKeywords, or Keys and the string will disagree.
        base["All Or None"] = Convert.ToString(value);
      }
		}

		private bool _AutoCache = false;

		/// <summary>
		/// The AutoCache property controls automatic caching of data.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Caching"), DefaultValue(false), DisplayName("Auto Cache"), Description("The AutoCache property controls automatic caching of data.")]
		public bool AutoCache
		{
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        base["Auto Cache"] = Convert.ToString(value);
      }
		}

		private string _CacheConnection;

		/// <summary>
		/// The connection string for the cache database.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Caching"), DefaultValue(""), DisplayName("Cache Connection"), Description("The connection string for the cache database.")]
		public string CacheConnection
		{
      get { return _CacheConnection; }
      set {
        _CacheConnection = value;
        // String options are stored in the dictionary unchanged. An empty string is still written
        // as a key with an empty value.
        base["Cache Connection"] = value;
      }
		}

		private string _CacheLocation;

		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Caching"), DefaultValue(""), DisplayName("Cache Location"), Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
      get { return _CacheLocation; }
      set {
        _CacheLocation = value;
        base["Cache Location"] = value;
      }
		}

		private bool _CacheMetadata = false;

		/// <summary>
		/// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Caching"), DefaultValue(false), DisplayName("Cache Metadata"), Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		public bool CacheMetadata
		{
      get { return _CacheMetadata; }
      set {
        _CacheMetadata = value;
        base["Cache Metadata"] = Convert.ToString(value);
      }
		}

		/// <summary>
		/// This initial value must equal the DefaultValue attribute, the reset in Clear and the
		/// reset in Remove. If they differ, the grid marks a default value as changed.
		/// </summary>
		private string _CallbackURL = "http://localhost:33333";

		/// <summary>
		/// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("OAuth"), DefaultValue("http://localhost:33333"), DisplayName("Callback URL"), Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		public string CallbackUrl
		{
      get { return _CallbackURL; }
      set {
        // The field and property names differ only in case (URL against Url). The keyword written
        // here is "Callback URL".
        _CallbackURL = value;
        base["Callback URL"] = value;
      }
		}

		private string _FirewallPassword = "";

		/// <summary>
		/// A password, if authentication is required to connect through a firewall.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Firewall"), PasswordPropertyText(true), DefaultValue(""), DisplayName("Firewall Password"), Description("A password, if authentication is required to connect through a firewall.")]
		public string FirewallPassword
		{
      get { return _FirewallPassword; }
      set {
        _FirewallPassword = value;
        base["Firewall Password"] = value;
      }
		}

		private string _FirewallPort = "";

		/// <summary>
		/// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Firewall"), DefaultValue(""), DisplayName("Firewall Port"), Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		public string FirewallPort
		{
      get { return _FirewallPort; }
      set {
        _FirewallPort = value;
        base["Firewall Port"] = value;
      }
		}

		private string _FirewallServer = "";

		/// <summary>
		/// Specify a firewall name or IP address to authenticate requested connections, if necessary.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Firewall"), DefaultValue(""), DisplayName("Firewall Server"), Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		public string FirewallServer
		{
      get { return _FirewallServer; }
      set {
        _FirewallServer = value;
        base["Firewall Server"] = value;
      }
		}

		/// <summary>
		/// The value list below drives the drop-down editor. The default "NONE" must stay one of
		/// the allowed values.
		/// </summary>
		private string _FirewallType = "NONE";

		/// <summary>
		/// The type of firewall to connect through.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), TypeConverter(typeof(ValueListConverter)), Category("Firewall"), DefaultValue("NONE"), DisplayName("Firewall Type"), Description("The type of firewall to connect through."), AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		public string FirewallType
		{
      get { return _FirewallType; }
      set {
        // Nothing here checks the value against AllowedValues. Any string typed into the
        // connection string is stored as given.
        _FirewallType = value;
        base["Firewall Type"] = value;
      }
		}

		private string _FirewallUser = "";

		/// <summary>
		/// The user name to authenticate with the firewall.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Firewall"), DefaultValue(""), DisplayName("Firewall User"), Description("The user name to authenticate with the firewall.")]
		public string FirewallUser
		{
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        base["Firewall User"] = value;
      }
		}

		private bool _IncludeDualTable = false;

		/// <summary>
		/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(false), DisplayName("Include Dual Table"), Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable
		{
      get { return _IncludeDualTable; }
      set {
        _IncludeDualTable = value;
        base["Include Dual Table"] = Convert.ToString(value);
      }
		}

		/// <summary>
		/// Numeric options such as this one are kept as strings. "255" is stored and returned as
		/// text and is never parsed here.
		/// </summary>
		private string _LimitKeySize = "255";

		/// <summary>
		/// The maximum length of a primary key column.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("255"), DisplayName("Limit Key Size"), Description("The maximum length of a primary key column.")]
		public string LimitKeySize
		{
      get { return _LimitKeySize; }
      set {
        _LimitKeySize = value;
        base["Limit Key Size"] = value;
      }
		}

		private string _Location = "";

		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Editor(typeof(FolderPathEditor), typeof(UITypeEditor)), Category("Schema"), DefaultValue(""), DisplayName("Location"), Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		public string Location
		{
      get { return _Location; }
      set {
        _Location = value;
        base["Location"] = value;
      }
		}

		private string _Logfile = "";

		/// <summary>
		/// A path to the log file.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Editor(typeof(FilePathEditor), typeof(UITypeEditor)), Category("Logging"), DefaultValue(""), DisplayName("Logfile"), Description("A path to the log file.")]
		public string LogFile
		{
      get { return _Logfile; }
      set {
        _Logfile = value;
        base["Logfile"] = value;
      }
		}

		/// <summary>
		/// The login URL default is repeated in Clear and Remove. All three must change together.
		/// </summary>
		private string _LoginURL = "https://login.salesforce.com/services/Soap/c/33.0";

		/// <summary>
		/// URL to the Salesforce server used for logging in.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("https://login.salesforce.com/services/Soap/c/33.0"), DisplayName("Login URL"), Description("URL to the Salesforce server used for logging in.")]
		public string LoginUrl
		{
      get { return _LoginURL; }
      set {
        _LoginURL = value;
        base["Login URL"] = value;
      }
		}

		private bool _MapToInt = false;

		/// <summary>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(false), DisplayName("Map To Int"), Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		public bool MapToInt
		{
      get { return _MapToInt; }
      set {
        _MapToInt = value;
        base["Map To Int"] = Convert.ToString(value);
      }
		}

		/// <summary>
		/// The default is the text "-1", not a number.
		/// </summary>
		private string _MapToLongVarchar = "-1";

		/// <summary>
		/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("-1"), DisplayName("Map To Long Varchar"), Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar
		{
      get { return _MapToLongVarchar; }
      set {
        _MapToLongVarchar = value;
        base["Map To Long Varchar"] = value;
      }
		}

		/// <summary>
		/// One of the few booleans whose default is true. Clear and Remove must reset it to true,
		/// not false.
		/// </summary>
		private bool _MapToWVarchar = true;

		/// <summary>
		/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(true), DisplayName("Map To WVarchar"), Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		public bool MapToWVarchar
		{
      get { return _MapToWVarchar; }
      set {
        _MapToWVarchar = value;
        base["Map To WVarchar"] = Convert.ToString(value);
      }
		}

		private string _MaximumColumnSize = "16000";

		/// <summary>
		/// The maximum column size.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("16000"), DisplayName("Maximum Column Size"), Description("The maximum column size.")]
		public string MaximumColumnSize
		{
      get { return _MaximumColumnSize; }
      set {
        _MaximumColumnSize = value;
        base["Maximum Column Size"] = value;
      }
		}

		private string _MaxLogFileSize = "";

		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Logging"), DefaultValue(""), DisplayName("Max Log File Size"), Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		public string MaxLogFileSize
		{
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        base["Max Log File Size"] = value;
      }
		}

		private string _OAuthClientId = "";

		/// <summary>
		/// The client Id assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("OAuth"), DefaultValue(""), DisplayName("OAuth Client Id"), Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientId
		{
      get { return _OAuthClientId; }
      set {
        _OAuthClientId = value;
        base["OAuth Client Id"] = value;
      }
		}

		private string _OAuthClientSecret = "";

		/// <summary>
		/// The client secret assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("OAuth"), DefaultValue(""), DisplayName("OAuth Client Secret"), Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientSecret
		{
      get { return _OAuthClientSecret; }
      set {
        _OAuthClientSecret = value;
        base["OAuth Client Secret"] = value;
      }
		}

		private string _OAuthServerURL = "";

		/// <summary>
		/// The server URL to use if authenticating with OAuth.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("OAuth"), DefaultValue(""), DisplayName("OAuth Server Url"), Description("The server URL to use if authenticating with OAuth.")]
		public string OAuthServerUrl
		{
      get { return _OAuthServerURL; }
      set {
        _OAuthServerURL = value;
        base["OAuth Server Url"] = value;
      }
		}

		private string _OAuthSessionExpiresIn = "900";

		/// <summary>
		/// Number of seconds until the OAuth session will expire and the OAuthAccessToken will become invalid.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("OAuth"), DefaultValue("900"), DisplayName("OAuth Session Expires In"), Description("Number of seconds until the OAuth session will expire and the OAuthAccessToken will become invalid.")]
		public string OAuthSessionExpiresIn
		{
      get { return _OAuthSessionExpiresIn; }
      set {
        _OAuthSessionExpiresIn = value;
        base["OAuth Session Expires In"] = value;
      }
		}

		private bool _Offline = false;

		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Caching"), DefaultValue(false), DisplayName("Offline"), Description("Use offline mode to get the data from the cache instead of the live source.")]
		public bool Offline
		{
      get { return _Offline; }
      set {
        _Offline = value;
        base["Offline"] = Convert.ToString(value);
      }
		}

		private string _Other = "";

		/// <summary>
		/// The other parameters necessary to connect to a data source, such as username and password, when applicable.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(""), DisplayName("Other"), Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other
		{
      get { return _Other; }
      set {
        _Other = value;
        base["Other"] = value;
      }
		}

		private string _Password = "";

		/// <summary>
		/// The password of the Salesforce account used to authenticate to the Salesforce server.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Authentication"), PasswordPropertyText(true), Credential, DefaultValue(""), DisplayName("Password"), Description("The password of the Salesforce account used to authenticate to the Salesforce server.")]
		public string Password
		{
      get { return _Password; }
      set {
        _Password = value;
        base["Password"] = value;
      }
		}

		/// <summary>
		/// The empty default means no scheme is set, even though the description names BASIC. An
		/// empty string is not among the allowed values in the list.
		/// </summary>
		private string _ProxyAuthScheme = "";

		/// <summary>
		/// The proxy server authorization scheme (default: BASIC).
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), TypeConverter(typeof(ValueListConverter)), DefaultValue(""), DisplayName("Proxy Auth Scheme"), Description("The proxy server authorization scheme (default: BASIC)."), AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme
		{
      get { return _ProxyAuthScheme; }
      set {
        _ProxyAuthScheme = value;
        base["Proxy Auth Scheme"] = value;
      }
		}

		/// <summary>
		/// A true default, repeated in Clear and Remove.
		/// </summary>
		private bool _ProxyAutoDetect = true;

		/// <summary>
		/// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), DefaultValue(true), DisplayName("Proxy Auto Detect"), Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		public bool ProxyAutoDetect
		{
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        base["Proxy Auto Detect"] = Convert.ToString(value);
      }
		}

		private string _ProxyPassword = "";

		/// <summary>
		/// A password, if authenticating with a proxy server.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), PasswordPropertyText(true), DefaultValue(""), DisplayName("Proxy Password"), Description("A password, if authenticating with a proxy server.")]
		public string ProxyPassword
		{
      get { return _ProxyPassword; }
      set {
        _ProxyPassword = value;
        base["Proxy Password"] = value;
      }
		}

		private string _ProxyPort = "";

		/// <summary>
		/// The TCP port for the proxy ProxyServer (default: 80).
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), DefaultValue(""), DisplayName("Proxy Port"), Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort
		{
      get { return _ProxyPort; }
      set {
        _ProxyPort = value;
        base["Proxy Port"] = value;
      }
		}

		private string _ProxyServer = "";

		/// <summary>
		/// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), DefaultValue(""), DisplayName("Proxy Server"), Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		public string ProxyServer
		{
      get { return _ProxyServer; }
      set {
        _ProxyServer = value;
        base["Proxy Server"] = value;
      }
		}

		/// <summary>
		/// The empty default is outside the allowed list, like Proxy Auth Scheme.
		/// </summary>
		private string _ProxySSLType = "";

		/// <summary>
		/// The SSL type to use when connecting to the proxy server (default: AUTO).
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), TypeConverter(typeof(ValueListConverter)), DefaultValue(""), DisplayName("Proxy SSL Type"), Description("The SSL type to use when connecting to the proxy server (default: AUTO)."), AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySslType
		{
      get { return _ProxySSLType; }
      set {
        _ProxySSLType = value;
        base["Proxy SSL Type"] = value;
      }
		}

		private string _ProxyUser = "";

		/// <summary>
		/// A user name, if authentication is to be used for the proxy.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Proxy"), DefaultValue(""), DisplayName("Proxy User"), Description("A user name, if authentication is to be used for the proxy.")]
		public string ProxyUser
		{
      get { return _ProxyUser; }
      set {
        _ProxyUser = value;
        base["Proxy User"] = value;
      }
		}

		private string _PseudoColumns = "";

		/// <summary>
		/// Indicates whether or not to include pseudo columns as columns to the table.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(""), DisplayName("Pseudo Columns"), Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns
		{
      get { return _PseudoColumns; }
      set {
        _PseudoColumns = value;
        base["Pseudo Columns"] = value;
      }
		}

		private string _QueryCache = "";

		/// <summary>
		/// The time duration, in seconds, for which the in-memory cached data is reused.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Caching"), DefaultValue(""), DisplayName("Query Cache"), Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		public string QueryCache
		{
      get { return _QueryCache; }
      set {
        _QueryCache = value;
        base["Query Cache"] = value;
      }
		}

		private bool _Readonly = false;

		/// <summary>
		/// You can use this property to enforce read-only access to Salesforce from the provider.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(false), DisplayName("Readonly"), Description("You can use this property to enforce read-only access to Salesforce from the provider.")]
		public bool Readonly
		{
      get { return _Readonly; }
      set {
        _Readonly = value;
        base["Readonly"] = Convert.ToString(value);
      }
		}

		private string _RTK = "";

		/// <summary>
		/// The runtime key used for licensing.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(""), DisplayName("RTK"), Description("The runtime key used for licensing.")]
		public string Rtk
		{
      get { return _RTK; }
      set {
        _RTK = value;
        base["RTK"] = value;
      }
		}

		private string _SecurityToken = "";

		/// <summary>
		/// The security token used to authenticate access to the Salesforce account.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Authentication"), Credential, DefaultValue(""), DisplayName("Security Token"), Description("The security token used to authenticate access to the Salesforce account.")]
		public string SecurityToken
		{
      get { return _SecurityToken; }
      set {
        _SecurityToken = value;
        base["Security Token"] = value;
      }
		}

		private string _SessionTimeout = "10";

		/// <summary>
		/// The time in minutes for which a Salesforce login session is reused.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("10"), DisplayName("Session Timeout"), Description("The time in minutes for which a Salesforce login session is reused.")]
		public string SessionTimeout
		{
      get { return _SessionTimeout; }
      set {
        _SessionTimeout = value;
        base["Session Timeout"] = value;
      }
		}

		/// <summary>
		/// The multiline editor lets a whole certificate text be pasted as a single value.
		/// </summary>
		private string _SSLCert = "";

		/// <summary>
		/// The certificate to be accepted from the server when connecting using SSL.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), Editor(typeof(MultilineStringEditor), typeof(UITypeEditor)), DefaultValue(""), DisplayName("SSL Cert"), Description("The certificate to be accepted from the server when connecting using SSL.")]
		public string SslCert
		{
      get { return _SSLCert; }
      set {
        _SSLCert = value;
        base["SSL Cert"] = value;
      }
		}

		private string _SSOLoginURL = "";

		/// <summary>
		/// The identity provider's login URL.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("SSO"), DefaultValue(""), DisplayName("SSO Login Url"), Description("The identity provider's login URL.")]
		public string SsoLoginUrl
		{
      get { return _SSOLoginURL; }
      set {
        _SSOLoginURL = value;
        base["SSO Login Url"] = value;
      }
		}

		private string _SSOProperties = "";

		/// <summary>
		/// Additional properties required to connect to the identity provider in a semicolon-separated list.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("SSO"), DefaultValue(""), DisplayName("SSO Properties"), Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		public string SsoProperties
		{
      get { return _SSOProperties; }
      set {
        _SSOProperties = value;
        base["SSO Properties"] = value;
      }
		}

		private string _SSOTokenURL = "";

		/// <summary>
		/// The Salesforce OAuth 2.0 token endpoint for the identity provider.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("SSO"), DefaultValue(""), DisplayName("SSO Token Url"), Description("The Salesforce OAuth 2.0 token endpoint for the identity provider.")]
		public string SsoTokenUrl
		{
      get { return _SSOTokenURL; }
      set {
        _SSOTokenURL = value;
        base["SSO Token Url"] = value;
      }
		}

		private string _Tables = "";

		/// <summary>
		/// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Schema"), DefaultValue(""), DisplayName("Tables"), Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		public string Tables
		{
      get { return _Tables; }
      set {
        _Tables = value;
        base["Tables"] = value;
      }
		}

		private string _Timeout = "60";

		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("60"), DisplayName("Timeout"), Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout
		{
      get { return _Timeout; }
      set {
        _Timeout = value;
        base["Timeout"] = value;
      }
		}

		private bool _UpperCaseIdentifiers = false;

		/// <summary>
		/// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category(""), DefaultValue(false), DisplayName("Upper Case Identifiers"), Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers
		{
      get { return _UpperCaseIdentifiers; }
      set {
        _UpperCaseIdentifiers = value;
        base["Upper Case Identifiers"] = Convert.ToString(value);
      }
		}

		private string _User = "";

		/// <summary>
		/// The username of the Salesforce account used to authenticate to the server.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Authentication"), Credential, DefaultValue(""), DisplayName("User"), Description("The username of the Salesforce account used to authenticate to the server.")]
		public string User
		{
      get { return _User; }
      set {
        _User = value;
        base["User"] = value;
      }
		}

		/// <summary>
		/// Marked as a credential even though it is a boolean, so it is grouped with User, Password
		/// and Security Token.
		/// </summary>
		private bool _UseSandbox = false;

		/// <summary>
		/// A boolean determining if the connection should be made to a Salesforce sandbox account.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Authentication"), Credential, DefaultValue(false), DisplayName("Use Sandbox"), Description("A boolean determining if the connection should be made to a Salesforce sandbox account.")]
		public bool UseSandbox
		{
      get { return _UseSandbox; }
      set {
        _UseSandbox = value;
        base["Use Sandbox"] = Convert.ToString(value);
      }
		}

		private string _Verbosity = "1";

		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Logging"), DefaultValue("1"), DisplayName("Verbosity"), Description("The verbosity level that determines the amount of detail included in the log file.")]
		public string Verbosity
		{
      get { return _Verbosity; }
      set {
        _Verbosity = value;
        base["Verbosity"] = value;
      }
		}

    /// <summary>
    /// The indexer is overridden so that unknown keywords throw instead of being accepted silently.
    /// Reads and writes both report the same ArgumentException text.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        object value = null;
        // TryGetValue looks in the base dictionary, not the typed fields. A keyword that was never
        // set or was removed counts as missing and throws.
        if (TryGetValue(keyword, out value))
        {
          return value;
        }
        else
        {
          // A missing keyword raises ArgumentException with the message "Keyword not supported".
          // It does not return null.
          throw GetException(keyword);
        }
      }
      set
      {
        // Set decides whether the keyword is accepted. When it returns false, the write fails with
        // the same exception as a failed read.
        if (!Set(keyword, value))
        {
          throw GetException(keyword);
        }
      }
    }

    /// <summary>
    /// Puts every backing field back to its declared default and drops the connection cache. Each
    /// value here must match the field initializer, the DefaultValue attribute and the matching
    /// branch in Remove.
    /// </summary>
    public override void Clear() {
      base.Clear();
      _AllOrNone = false;
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CallbackURL = "http://localhost:33333";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IncludeDualTable = false;
      _LimitKeySize = "255";
      _Location = "";
      _Logfile = "";
      _LoginURL = "https://login.salesforce.com/services/Soap/c/33.0";
      _MapToInt = false;
      _MapToLongVarchar = "-1";
      _MapToWVarchar = true;
      _MaximumColumnSize = "16000";
      _MaxLogFileSize = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _OAuthServerURL = "";
      _OAuthSessionExpiresIn = "900";
      _Offline = false;
      _Other = "";
      _Password = "";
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
      _RTK = "";
      _SecurityToken = "";
      _SessionTimeout = "10";
      _SSLCert = "";
      _SSOLoginURL = "";
      _SSOProperties = "";
      _SSOTokenURL = "";
      _Tables = "";
      _Timeout = "60";
      _UpperCaseIdentifiers = false;
      _User = "";
      _UseSandbox = false;
      _Verbosity = "1";
      // The cache is released here and created again, empty, on the next GetConnectionCache call.
      undocumentedProperties = null;
    }

    /// <summary>
    /// The fixed list of supported keywords, returned by Keys in this order. Each entry must be
    /// spelled exactly like the base key its property writes.
    /// </summary>
    private static readonly ReadOnlyCollection<string> knownKeywords = new ReadOnlyCollection<string>(new List<string>() {
			"All Or None",
			"Auto Cache",
			"Cache Connection",
			"Cache Location",
			"Cache Metadata",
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
			"Login URL",
			"Map To Int",
			"Map To Long Varchar",
			"Map To WVarchar",
			"Maximum Column Size",
			"Max Log File Size",
			"OAuth Client Id",
			"OAuth Client Secret",
			"OAuth Server Url",
			"OAuth Session Expires In",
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
			"Security Token",
			"Session Timeout",
			"SSL Cert",
			"SSO Login Url",
			"SSO Properties",
			"SSO Token Url",
			"Tables",
			"Timeout",
			"Upper Case Identifiers",
			"User",
			"Use Sandbox",
			"Verbosity"
		}.ToArray());

    /// <summary>
    /// Keys always returns the full known list, whether or not each keyword is present in the
    /// current string. A caller cannot use it to find out which keys are set.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        return knownKeywords;
      }
    }

    /// <summary>
    /// Keywords are compared ordinally and without regard to case, so "user" and "USER" both match
    /// "User".
    /// </summary>
    private static readonly StringComparer comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Removes a known keyword and resets its field to the default. It returns true only when the
    /// name matches a keyword and the base dictionary held that key.
    /// </summary>
    public override bool Remove(string keyword)
    {
      // The field is reset only after base.Remove succeeds. If the key was absent, the field stays
      // as it is and the checks go on.
      if (comparer.Compare(keyword, "All Or None") == 0 && base.Remove(keyword)) {
        _AllOrNone = false;
        return true;
      }
      if (comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
        _AutoCache = false;
        return true;
      }
      if (comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
        _CacheConnection = "";
        return true;
      }
      if (comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
        _CacheLocation = "";
        return true;
      }
      if (comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
        _CacheMetadata = false;
        return true;
      }
      if (comparer.Compare(keyword, "Callback URL") == 0 && base.Remove(keyword)) {
        _CallbackURL = "http://localhost:33333";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
        _FirewallPassword = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
        _FirewallPort = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
        _FirewallServer = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
        _FirewallType = "NONE";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
        _FirewallUser = "";
        return true;
      }
      if (comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
        _IncludeDualTable = false;
        return true;
      }
      if (comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
        _LimitKeySize = "255";
        return true;
      }
      if (comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
        _Location = "";
        return true;
      }
      if (comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
        _Logfile = "";
        return true;
      }
      if (comparer.Compare(keyword, "Login URL") == 0 && base.Remove(keyword)) {
        _LoginURL = "https://login.salesforce.com/services/Soap/c/33.0";
        return true;
      }
      if (comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
        _MapToInt = false;
        return true;
      }
      if (comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
        _MapToLongVarchar = "-1";
        return true;
      }
      if (comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
        _MapToWVarchar = true;
        return true;
      }
      if (comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
        _MaximumColumnSize = "16000";
        return true;
      }
      if (comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
        _MaxLogFileSize = "";
        return true;
      }
      if (comparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword)) {
        _OAuthClientId = "";
        return true;
      }
      if (comparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword)) {
        _OAuthClientSecret = "";
        return true;
      }
      if (comparer.Compare(keyword, "OAuth Server Url") == 0 && base.Remove(keyword)) {
        _OAuthServerURL = "";
        return true;
      }
      if (comparer.Compare(keyword, "OAuth Session Expires In") == 0 && base.Remove(keyword)) {
        _OAuthSessionExpiresIn = "900";
        return true;
      }
      if (comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
        _Offline = false;
        return true;
      }
      if (comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
        _Other = "";
        return true;
      }
      if (comparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) {
        _Password = "";
        return true;
      }
      if (comparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
        _ProxyAuthScheme = "";
        return true;
      }
      if (comparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if (comparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
        _ProxyPassword = "";
        return true;
      }
      if (comparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
        _ProxyPort = "";
        return true;
      }
      if (comparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
        _ProxyServer = "";
        return true;
      }
      if (comparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
        _ProxySSLType = "";
        return true;
      }
      if (comparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
        _ProxyUser = "";
        return true;
      }
      if (comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
        _PseudoColumns = "";
        return true;
      }
      if (comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
        _QueryCache = "";
        return true;
      }
      if (comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
        _Readonly = false;
        return true;
      }
      if (comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
        _RTK = "";
        return true;
      }
      if (comparer.Compare(keyword, "Security Token") == 0 && base.Remove(keyword)) {
        _SecurityToken = "";
        return true;
      }
      if (comparer.Compare(keyword, "Session Timeout") == 0 && base.Remove(keyword)) {
        _SessionTimeout = "10";
        return true;
      }
      if (comparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword)) {
        _SSLCert = "";
        return true;
      }
      if (comparer.Compare(keyword, "SSO Login Url") == 0 && base.Remove(keyword)) {
        _SSOLoginURL = "";
        return true;
      }
      if (comparer.Compare(keyword, "SSO Properties") == 0 && base.Remove(keyword)) {
        _SSOProperties = "";
        return true;
      }
      if (comparer.Compare(keyword, "SSO Token Url") == 0 && base.Remove(keyword)) {
        _SSOTokenURL = "";
        return true;
      }
      if (comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
        _Tables = "";
        return true;
      }
      if (comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
        _Timeout = "60";
        return true;
      }
      if (comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
        _UpperCaseIdentifiers = false;
        return true;
      }
      if (comparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) {
        _User = "";
        return true;
      }
      if (comparer.Compare(keyword, "Use Sandbox") == 0 && base.Remove(keyword)) {
        _UseSandbox = false;
        return true;
      }
      if (comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
        _Verbosity = "1";
        return true;
      }
      // Reached for unknown keywords and for known ones that were not present. Both cases return
      // false and nothing is changed.
      return false;
    }

    /// <summary>
    /// Builds the exception without throwing it, so each caller can throw it at the point of
    /// failure.
    /// </summary>
    private Exception GetException(string keyword) {
      return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Created on first use and set back to null by Clear. A null value means no cache has been
    /// made yet.
    /// </summary>
    private Dictionary<string, string> undocumentedProperties = null;

    /// <summary>
    /// Always returns a dictionary, never null. Callers share and change the same instance until
    /// Clear drops it.
    /// </summary>
    internal Dictionary<string, string> GetConnectionCache() {
        // Created lazily, so a builder that never uses the cache does not allocate one.
        if (undocumentedProperties == null) undocumentedProperties = new Dictionary<string, string>();
        return undocumentedProperties;
    }

    private List<string> undocumentedPropertyNames = null;
    /// <summary>
    /// The list of extra property names, built once for each builder and then reused. Later changes
    /// to the setting are not picked up by an instance that has already built its list.
    /// </summary>
    private List<string> UndocumentedPropertyNames {
      get {
        if (undocumentedPropertyNames == null) {
          // The built-in defaults come first, and names from the setting are added after them.
          undocumentedPropertyNames = DefaultUndocumentedProperties();
          // The setting is a comma-separated list. A missing or empty setting leaves only the
          // defaults.
          string tmp = SettingsProvider.Current.GetValue("UndocumentedProperties");
          if(!String.IsNullOrEmpty(tmp)) {
            foreach(string val in ConnectorUtil.Split(tmp, true, ",")) {
              // Names are lowercased and all whitespace is removed to match the form of the
              // defaults. For example, " Max Log Size" becomes "maxlogsize". Duplicates are not
              // removed.
              string p = Regex.Replace(val.ToLower(), @"\s+", String.Empty);
              undocumentedPropertyNames.Add(p);
            }
          }
        }
        return undocumentedPropertyNames;
      }
    }

    /// <summary>
    /// Returns a new list on each call, so names added from the setting never change a shared list.
    /// Entries are lowercase with no spaces.
    /// </summary>
    private static List<string> DefaultUndocumentedProperties() {
      return new List<string> { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" };
    }
	}
}
