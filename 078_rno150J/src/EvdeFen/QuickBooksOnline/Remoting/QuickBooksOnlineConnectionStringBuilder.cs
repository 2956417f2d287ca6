using System;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using EvdeFen.QuickBooksOnline.Remoting;
namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// A strongly-typed class for holding QuickBooks Online connection settings.
  /// </summary>
  [TypeConverter(typeof(ConnectionStringBuilderConverter))]
  [DefaultProperty("OAuthClientId")]
  internal partial class QuickBooksOnlineConnectionStringBuilder : DbConnectionStringBuilder {
    private bool autoCache;
    private string cacheConnection;
    private string cacheLocation;
    private bool cacheMetadata;
    private string companyId;
    private string countryCode;
    private string firewallPassword;
    private string firewallPort;
    private string firewallServer;
    private string firewallType;
    private string firewallUser;
    private bool hideLineTotals;
    private bool includeDualTable;
    private string limitKeySize;
    private string location;
    private string logfile;
    private bool mapToInt;
    private string mapToLongVarchar;
    private bool mapToWVarchar;
    private string maximumColumnSize;
    private string maxLogFileSize;
    private string oAuthCallbackURL;
    private string oAuthClientId;
    private string oAuthClientSecret;
    private bool offline;
    private string other;
    private string pageSize;
    private string proxyAuthScheme;
    private bool proxyAutoDetect;
    private string proxyPassword;
    private string proxyPort;
    private string proxyServer;
    private string proxySSLType;
    private string proxyUser;
    private string pseudoColumns;
    private string queryCache;
    private bool readonly_;
    private string rTK;
    private string sSLAcceptServerCert;
    private string sSLCert;
    private bool supportEnhancedSQL;
    private string tables;
    private string timeout;
    private bool upperCaseIdentifiers;
    private bool useSandbox;
    private string verbosity;
    private Dictionary<string, string> customProperties;
    private List<string> undocumentedProperties;
    private System.Collections.ObjectModel.ReadOnlyCollection<string> readOnlyKeys = null;

    public QuickBooksOnlineConnectionStringBuilder() : this("") {}
    /// <summary>
    /// Clear() runs first so every field holds its default before the connection string is parsed.
    /// Keys missing from the string then keep those defaults rather than the language defaults of
    /// null or false.
    /// </summary>
    public QuickBooksOnlineConnectionStringBuilder(string connectionString) {
      Clear();
      InitialConnectionString = connectionString;
    }
    /// <summary>
    /// Sets the connection string for the QuickBooks Online provider, using the default one when it is empty.
    /// </summary>
    public string InitialConnectionString {
      set {
        // A null or empty string falls back to GetDefaultConnectionString(). For example, new
        // QuickBooksOnlineConnectionStringBuilder() ends up with "Offline=False".
        if (string.IsNullOrEmpty(value)) {
          ConnectionString = GetDefaultConnectionString();
        } else {
          ConnectionString = value;
        }
      }
    }
    /// <summary>
    /// This reads the offline field, so the result depends on the current state. Right after
    /// Clear() it is "Offline=False", because a bool formats as "True" or "False".
    /// </summary>
    public string GetDefaultConnectionString() {
			// The field is formatted directly, so no dictionary entry is needed for this to work.
			return string.Format("Offline={0}", offline);
    }
    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    [DisplayName("Auto Cache")]
    [Category("Caching")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The AutoCache property controls automatic caching of data.")]
    [DefaultValue(false)]
    public bool AutoCache {
      // Each setter writes the field and then the base dictionary, so the getter and the
      // connection string stay in step. Writing only the field would leave ConnectionString stale.
      get { return autoCache; }
      set { 
				autoCache = value;
        // The key text must match the Keys entry exactly. A differing spelling would store an
        // extra pair that Remove cannot reset.
        SetValue("Auto Cache", value);
			}
    }
    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    [DisplayName("Cache Connection")]
    [Category("Caching")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The connection string for the cache database.")]
    [DefaultValue("")]
    public string CacheConnection {
      get { return cacheConnection; }
      set { 
				cacheConnection = value;
        SetValue("Cache Connection", value);
			}
    }
    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    [DisplayName("Cache Location")]
    [Category("Caching")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DefaultValue("")]
    public string CacheLocation {
      get { return cacheLocation; }
      set { 
				cacheLocation = value;
        SetValue("Cache Location", value);
			}
    }
    /// <summary>
    /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    /// </summary>
    [DisplayName("Cache Metadata")]
    [Category("Caching")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [DefaultValue(false)]
    public bool CacheMetadata {
      get { return cacheMetadata; }
      set { 
				cacheMetadata = value;
        SetValue("Cache Metadata", value);
			}
    }
    /// <summary>
    /// The unique identifier of a given company in QuickBooks Online.
    /// </summary>
    [DisplayName("Company Id")]
    [Category("Authentication")]
    [SecretProperty]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The unique identifier of a given company in QuickBooks Online.")]
    [DefaultValue("")]
    public string CompanyId {
      get { return companyId; }
      set { 
				companyId = value;
        SetValue("Company Id", value);
			}
    }
    /// <summary>
    /// The country code for the edition of QuickBooks Online being used.
    /// </summary>
    [DisplayName("Country Code")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverter(typeof(EvdeFen.QuickBooksOnline.Remoting.StandardValuesConverter))]
    [Description("The country code for the edition of QuickBooks Online being used.")]
    [StandardValues("US,AU,CA,IN,UK")]
    [DefaultValue("US")]
    public string CountryCode {
      // Values outside the StandardValues list are not rejected here. The converter only offers
      // the list in property grids.
      get { return countryCode; }
      set { 
				countryCode = value;
        SetValue("Country Code", value);
			}
    }
    /// <summary>
    /// A password, if authentication is required to connect through a firewall.
    /// </summary>
    [DisplayName("Firewall Password")]
    [Category("Firewall")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [DefaultValue("")]
    public string FirewallPassword {
      get { return firewallPassword; }
      set { 
				firewallPassword = value;
        SetValue("Firewall Password", value);
			}
    }
    /// <summary>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </summary>
    [DisplayName("Firewall Port")]
    [Category("Firewall")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DefaultValue("")]
    public string FirewallPort {
      get { return firewallPort; }
      set { 
				firewallPort = value;
        SetValue("Firewall Port", value);
			}
    }
    /// <summary>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </summary>
    [DisplayName("Firewall Server")]
    [Category("Firewall")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [DefaultValue("")]
    public string FirewallServer {
      get { return firewallServer; }
      set { 
				firewallServer = value;
        SetValue("Firewall Server", value);
			}
    }
    /// <summary>
    /// The type of firewall to connect through.
    /// </summary>
    [DisplayName("Firewall Type")]
    [Category("Firewall")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverter(typeof(EvdeFen.QuickBooksOnline.Remoting.StandardValuesConverter))]
    [Description("The type of firewall to connect through.")]
    [StandardValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DefaultValue("NONE")]
    public string FirewallType {
      get { return firewallType; }
      set { 
				firewallType = value;
        SetValue("Firewall Type", value);
			}
    }
    /// <summary>
    /// The user name to authenticate with the firewall.
    /// </summary>
    [DisplayName("Firewall User")]
    [Category("Firewall")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The user name to authenticate with the firewall.")]
    [DefaultValue("")]
    public string FirewallUser {
      get { return firewallUser; }
      set { 
				firewallUser = value;
        SetValue("Firewall User", value);
			}
    }
    /// <summary>
    /// Whether or not to hide line totals on line item tables.
    /// </summary>
    [DisplayName("Hide Line Totals")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Whether or not to hide line totals on line item tables.")]
    [DefaultValue(false)]
    public bool HideLineTotals {
      get { return hideLineTotals; }
      set { 
				hideLineTotals = value;
        SetValue("Hide Line Totals", value);
			}
    }
    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    [DisplayName("Include Dual Table")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DefaultValue(false)]
    public bool IncludeDualTable {
      get { return includeDualTable; }
      set { 
				includeDualTable = value;
        SetValue("Include Dual Table", value);
			}
    }
    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    [DisplayName("Limit Key Size")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The maximum length of a primary key column.")]
    [DefaultValue("255")]
    public string LimitKeySize {
      // Numeric settings are kept as strings, so "255" and " 255" are stored as given. No range
      // check happens in this class.
      get { return limitKeySize; }
      set { 
				limitKeySize = value;
        SetValue("Limit Key Size", value);
			}
    }
    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    [DisplayName("Location")]
    [Category("Schema")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Editor(typeof(EvdeFen.QuickBooksOnline.Remoting.FolderLocationEditor), typeof(UITypeEditor))]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("")]
    public string Location {
      get { return location; }
      set { 
				location = value;
        SetValue("Location", value);
			}
    }
    /// <summary>
    /// A path to the log file.
    /// </summary>
    [DisplayName("Logfile")]
    [Category("Logging")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Editor(typeof(EvdeFen.QuickBooksOnline.Remoting.FileLocationEditor), typeof(UITypeEditor))]
    [Description("A path to the log file.")]
    [DefaultValue("")]
    public string Logfile {
      get { return logfile; }
      set { 
				logfile = value;
        SetValue("Logfile", value);
			}
    }
    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    /// </summary>
    [DisplayName("Map To Int")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [DefaultValue(false)]
    public bool MapToInt {
      get { return mapToInt; }
      set { 
				mapToInt = value;
        SetValue("Map To Int", value);
			}
    }
    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    [DisplayName("Map To Long Varchar")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [DefaultValue("-1")]
    public string MapToLongVarchar {
      get { return mapToLongVarchar; }
      set { 
				mapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
			}
    }
    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    /// </summary>
    [DisplayName("Map To WVarchar")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [DefaultValue(true)]
    public bool MapToWVarchar {
      get { return mapToWVarchar; }
      set { 
				mapToWVarchar = value;
        SetValue("Map To WVarchar", value);
			}
    }
    /// <summary>
    /// The maximum column size.
    /// </summary>
    [DisplayName("Maximum Column Size")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The maximum column size.")]
    [DefaultValue("16000")]
    public string MaximumColumnSize {
      get { return maximumColumnSize; }
      set { 
				maximumColumnSize = value;
        SetValue("Maximum Column Size", value);
			}
    }
    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [Category("Logging")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DefaultValue("")]
    public string MaxLogFileSize {
      get { return maxLogFileSize; }
      set { 
				maxLogFileSize = value;
        SetValue("Max Log File Size", value);
			}
    }
    /// <summary>
    /// The OAuth callback URL to return to when authenticating. Set this property to the Launch URL for your QuickBooks App.
    /// </summary>
    [DisplayName("OAuth Callback URL")]
    [Category("OAuth")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The OAuth callback URL to return to when authenticating. Set this property to the Launch URL for your QuickBooks App.")]
    [DefaultValue("")]
    public string OAuthCallbackURL {
      get { return oAuthCallbackURL; }
      set { 
				oAuthCallbackURL = value;
        SetValue("OAuth Callback URL", value);
			}
    }
    /// <summary>
    /// The client Id assigned when you register your application with an OAuth authorization server.
    /// </summary>
    [DisplayName("OAuth Client Id")]
    [Category("OAuth")]
    [SecretProperty]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
    public string OAuthClientId {
      get { return oAuthClientId; }
      set { 
				oAuthClientId = value;
        SetValue("OAuth Client Id", value);
			}
    }
    /// <summary>
    /// The client secret assigned when you register your application with an OAuth authorization server.
    /// </summary>
    [DisplayName("OAuth Client Secret")]
    [Category("OAuth")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [SecretProperty]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
    public string OAuthClientSecret {
      get { return oAuthClientSecret; }
      set { 
				oAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
			}
    }
    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    [DisplayName("Offline")]
    [Category("Caching")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [DefaultValue(false)]
    public bool Offline {
      get { return offline; }
      set { 
				offline = value;
        SetValue("Offline", value);
			}
    }
    /// <summary>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </summary>
    [DisplayName("Other")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [DefaultValue("")]
    public string Other {
      get { return other; }
      set { 
				other = value;
        SetValue("Other", value);
			}
    }
    /// <summary>
    /// The maximum number of results to return per page from QuickBooks Online.
    /// </summary>
    [DisplayName("Pagesize")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The maximum number of results to return per page from QuickBooks Online.")]
    [DefaultValue("500")]
    public string PageSize {
      get { return pageSize; }
      set { 
				pageSize = value;
        // The stored key is "Pagesize" while the property is PageSize. Keep the DisplayName, the
        // Keys entry and the Remove branch spelled the same way.
        SetValue("Pagesize", value);
			}
    }
    /// <summary>
    /// The proxy server authorization scheme (default: BASIC).
    /// </summary>
    [DisplayName("Proxy Auth Scheme")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverter(typeof(EvdeFen.QuickBooksOnline.Remoting.StandardValuesConverter))]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [StandardValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("")]
    public string ProxyAuthScheme {
      // The empty default means nothing is written to the dictionary until set. The "BASIC" named
      // in the description is not applied here.
      get { return proxyAuthScheme; }
      set { 
				proxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
			}
    }
    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    [DisplayName("Proxy Auto Detect")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [DefaultValue(true)]
    public bool ProxyAutoDetect {
      get { return proxyAutoDetect; }
      set { 
				proxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
			}
    }
    /// <summary>
    /// A password, if authenticating with a proxy server.
    /// </summary>
    [DisplayName("Proxy Password")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Description("A password, if authenticating with a proxy server.")]
    [DefaultValue("")]
    public string ProxyPassword {
      get { return proxyPassword; }
      set { 
				proxyPassword = value;
        SetValue("Proxy Password", value);
			}
    }
    /// <summary>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// </summary>
    [DisplayName("Proxy Port")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [DefaultValue("")]
    public string ProxyPort {
      // Empty by default, so the "80" named in the description comes from elsewhere, not from this
      // class.
      get { return proxyPort; }
      set { 
				proxyPort = value;
        SetValue("Proxy Port", value);
			}
    }
    /// <summary>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </summary>
    [DisplayName("Proxy Server")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [DefaultValue("")]
    public string ProxyServer {
      get { return proxyServer; }
      set { 
				proxyServer = value;
        SetValue("Proxy Server", value);
			}
    }
    /// <summary>
    /// The SSL type to use when connecting to the proxy server (default: AUTO).
    /// </summary>
    [DisplayName("Proxy SSL Type")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverter(typeof(EvdeFen.QuickBooksOnline.Remoting.StandardValuesConverter))]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [StandardValues("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("")]
    public string ProxySSLType {
      // Empty by default, so the "AUTO" named in the description is not applied by this class.
      get { return proxySSLType; }
      set { 
				proxySSLType = value;
        SetValue("Proxy SSL Type", value);
			}
    }
    /// <summary>
    /// A user name, if authentication is to be used for the proxy.
    /// </summary>
    [DisplayName("Proxy User")]
    [Category("Proxy")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [DefaultValue("")]
    public string ProxyUser {
      get { return proxyUser; }
      set { 
				proxyUser = value;
        SetValue("Proxy User", value);
			}
    }
    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [DefaultValue("")]
    public string PseudoColumns {
      get { return pseudoColumns; }
      set { 
				pseudoColumns = value;
        SetValue("Pseudo Columns", value);
			}
    }
    /// <summary>
    /// The time duration, in seconds, for which the in-memory cached data is reused.
    /// </summary>
    [DisplayName("Query Cache")]
    [Category("Caching")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DefaultValue("")]
    public string QueryCache {
      get { return queryCache; }
      set { 
				queryCache = value;
        SetValue("Query Cache", value);
			}
    }
    /// <summary>
    /// You can use this property to enforce read-only access to QuickBooks Online from the provider.
    /// </summary>
    [DisplayName("Readonly")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("You can use this property to enforce read-only access to QuickBooks Online from the provider.")]
    [DefaultValue(false)]
    public bool Readonly {
      // The field carries a trailing underscore because "readonly" is a C# keyword. The stored key
      // stays "Readonly".
      get { return readonly_; }
      set { 
				readonly_ = value;
        SetValue("Readonly", value);
			}
    }
    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    [DisplayName("RTK")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The runtime key used for licensing.")]
    [DefaultValue("")]
    public string RTK {
      get { return rTK; }
      set { 
				rTK = value;
        SetValue("RTK", value);
			}
    }
    /// <summary>
    /// The SSL certificate to be used.
    /// </summary>
    [DisplayName("SSL Accept Server Cert")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The SSL certificate to be used.")]
    [DefaultValue("")]
    public string SSLAcceptServerCert {
      get { return sSLAcceptServerCert; }
      set { 
				sSLAcceptServerCert = value;
        SetValue("SSL Accept Server Cert", value);
			}
    }
    /// <summary>
    /// The certificate to be accepted from the server when connecting using SSL.
    /// </summary>
    [DisplayName("SSL Cert")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [DefaultValue("")]
    public string SSLCert {
      get { return sSLCert; }
      set { 
				sSLCert = value;
        SetValue("SSL Cert", value);
			}
    }
    /// <summary>
    /// If the property is set to true, the provider will be able to handle SQL queries using a temporary database.
    /// </summary>
    [DisplayName("Support Enhanced SQL")]
    [Category("Data")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("If the property is set to true, the provider will be able to handle SQL queries using a temporary database.")]
    [DefaultValue(false)]
    public bool SupportEnhancedSQL {
      get { return supportEnhancedSQL; }
      set { 
				supportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
			}
    }
    /// <summary>
    /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    /// </summary>
    [DisplayName("Tables")]
    [Category("Schema")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DefaultValue("")]
    public string Tables {
      get { return tables; }
      set { 
				tables = value;
        SetValue("Tables", value);
			}
    }
    /// <summary>
    /// A timeout, in seconds, for the provider to keep open the connection to QuickBooks Online. The value must be greater than 0. If not set or set to 0, the Timeout will default to 60.
    /// </summary>
    [DisplayName("Timeout")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A timeout, in seconds, for the provider to keep open the connection to QuickBooks Online. The value must be greater than 0. If not set or set to 0, the Timeout will default to 60.")]
    [DefaultValue("60")]
    public string Timeout {
      // Kept as text. The rule that 0 or empty means 60 is stated in the description, but this
      // class stores whatever it is given.
      get { return timeout; }
      set { 
				timeout = value;
        SetValue("Timeout", value);
			}
    }
    /// <summary>
    /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    [DisplayName("Upper Case Identifiers")]
    [Category("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DefaultValue(false)]
    public bool UpperCaseIdentifiers {
      get { return upperCaseIdentifiers; }
      set { 
				upperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
			}
    }
    /// <summary>
    /// A boolean indicating if you are using a Sandbox account.
    /// </summary>
    [DisplayName("Use Sandbox")]
    [Category("Authentication")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A boolean indicating if you are using a Sandbox account.")]
    [DefaultValue(false)]
    public bool UseSandbox {
      get { return useSandbox; }
      set { 
				useSandbox = value;
        SetValue("Use Sandbox", value);
			}
    }
    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [DisplayName("Verbosity")]
    [Category("Logging")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DefaultValue("1")]
    public string Verbosity {
      // Stored as the string "1" by default, not as a number.
      get { return verbosity; }
      set { 
				verbosity = value;
        SetValue("Verbosity", value);
			}
    }
    /// <summary>
    /// Both directions throw ArgumentException for an unknown keyword instead of returning null or
    /// ignoring the write. Callers that probe for optional keys should use TryGetValue.
    /// </summary>
    public override object this[string keyword] {
      get {
        object value = null;
        if (TryGetValue(keyword, out value)) {
          return value;
        } else {
          throw CreateException(keyword);
        }
      }
      set {
        // A false result from SetPropertyValue is treated as an unsupported keyword.
        if (!SetPropertyValue(keyword, value)) {
          throw CreateException(keyword);
        }
      }
    }
    /// <summary>
    /// These literals are the single source of the runtime defaults. They must agree with each
    /// property's DefaultValue attribute, otherwise property grids show a value as changed when it
    /// is not. base.Clear drops the stored key/value pairs as well.
    /// </summary>
    public override void Clear() {
      base.Clear();
      autoCache = false;
      cacheConnection = "";
      cacheLocation = "";
      cacheMetadata = false;
      companyId = "";
      // Must be one of the StandardValues listed on CountryCode.
      countryCode = "US";
      firewallPassword = "";
      firewallPort = "";
      firewallServer = "";
      // Must be one of the StandardValues listed on FirewallType.
      firewallType = "NONE";
      firewallUser = "";
      hideLineTotals = false;
      includeDualTable = false;
      limitKeySize = "255";
      location = "";
      logfile = "";
      mapToInt = false;
      mapToLongVarchar = "-1";
      // This and proxyAutoDetect are the only flags that default to true. Remove restores them to
      // true as well.
      mapToWVarchar = true;
      maximumColumnSize = "16000";
      maxLogFileSize = "";
      oAuthCallbackURL = "";
      oAuthClientId = "";
      oAuthClientSecret = "";
      offline = false;
      other = "";
      pageSize = "500";
      proxyAuthScheme = "";
      proxyAutoDetect = true;
      proxyPassword = "";
      proxyPort = "";
      proxyServer = "";
      proxySSLType = "";
      proxyUser = "";
      pseudoColumns = "";
      queryCache = "";
      readonly_ = false;
      rTK = "";
      sSLAcceptServerCert = "";
      sSLCert = "";
      supportEnhancedSQL = false;
      tables = "";
      timeout = "60";
      upperCaseIdentifiers = false;
      useSandbox = false;
      verbosity = "1";
      // Dropping the dictionary is enough. CustomProperties recreates an empty one on next access.
      customProperties = null;
    }

		/// <summary>
		/// OrdinalIgnoreCase makes "auto cache" match "Auto Cache", but "AutoCache" does not match.
		/// Spaces count, and no culture rules apply.
		/// </summary>
		StringComparer invariantComparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// The list is built once and cached. Its order is the order keys are reported in. Each entry
    /// must equal a property's DisplayName and SetValue key, including spacing such as "Pagesize"
    /// and "Map To WVarchar".
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
				// readOnlyKeys is filled lazily without locking. Two threads racing here build
				// equal lists, and the last one assigned wins.
				if (readOnlyKeys == null) {
          List<string> keys = new List<string>();
          keys.Add("Auto Cache");
          keys.Add("Cache Connection");
          keys.Add("Cache Location");
          keys.Add("Cache Metadata");
          keys.Add("Company Id");
          keys.Add("Country Code");
          keys.Add("Firewall Password");
          keys.Add("Firewall Port");
          keys.Add("Firewall Server");
          keys.Add("Firewall Type");
          keys.Add("Firewall User");
          keys.Add("Hide Line Totals");
          keys.Add("Include Dual Table");
          keys.Add("Limit Key Size");
          keys.Add("Location");
          keys.Add("Logfile");
          keys.Add("Map To Int");
          keys.Add("Map To Long Varchar");
          keys.Add("Map To WVarchar");
          keys.Add("Maximum Column Size");
          keys.Add("Max Log File Size");
          keys.Add("OAuth Callback URL");
          keys.Add("OAuth Client Id");
          keys.Add("OAuth Client Secret");
          keys.Add("Offline");
          keys.Add("Other");
          keys.Add("Pagesize");
          keys.Add("Proxy Auth Scheme");
          keys.Add("Proxy Auto Detect");
          keys.Add("Proxy Password");
          keys.Add("Proxy Port");
          keys.Add("Proxy Server");
          keys.Add("Proxy SSL Type");
          keys.Add("Proxy User");
          keys.Add("Pseudo Columns");
          keys.Add("Query Cache");
          keys.Add("Readonly");
          keys.Add("RTK");
          keys.Add("SSL Accept Server Cert");
          keys.Add("SSL Cert");
          keys.Add("Support Enhanced SQL");
          keys.Add("Tables");
          keys.Add("Timeout");
          keys.Add("Upper Case Identifiers");
          keys.Add("Use Sandbox");
          keys.Add("Verbosity");
          // Copied to an array and wrapped so callers cannot change the cached list.
          readOnlyKeys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(keys.ToArray());
				}
        return readOnlyKeys;
			}
    }

		/// <summary>
		/// A keyword is matched case-insensitively against each known key. The field is reset only
		/// when base.Remove actually removed an entry. An unknown keyword, or a known one that was
		/// never set, returns false and leaves the field as it is.
		/// </summary>
		public override bool Remove(string keyword) {
      // Each branch resets the field to the same default used by Clear() and by the property's
      // DefaultValue attribute. Change all three together, or a removed key and a cleared builder
      // will report different values.
      if (invariantComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
        autoCache = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
        cacheConnection = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
        cacheLocation = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
        cacheMetadata = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Company Id") == 0 && base.Remove(keyword)) {
        companyId = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Country Code") == 0 && base.Remove(keyword)) {
        countryCode = "US";
        return true;
      } else if (invariantComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
        firewallPassword = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
        firewallPort = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
        firewallServer = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
        firewallType = "NONE";
        return true;
      } else if (invariantComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
        firewallUser = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Hide Line Totals") == 0 && base.Remove(keyword)) {
        hideLineTotals = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
        includeDualTable = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
        limitKeySize = "255";
        return true;
      } else if (invariantComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
        location = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
        logfile = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
        mapToInt = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
        mapToLongVarchar = "-1";
        return true;
      } else if (invariantComparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
        mapToWVarchar = true;
        return true;
      } else if (invariantComparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
        maximumColumnSize = "16000";
        return true;
      } else if (invariantComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
        maxLogFileSize = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "OAuth Callback URL") == 0 && base.Remove(keyword)) {
        oAuthCallbackURL = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword)) {
        oAuthClientId = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword)) {
        oAuthClientSecret = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
        offline = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
        other = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Pagesize") == 0 && base.Remove(keyword)) {
        pageSize = "500";
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
        proxyAuthScheme = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
        proxyAutoDetect = true;
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
        proxyPassword = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
        proxyPort = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
        proxyServer = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
        proxySSLType = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
        proxyUser = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
        pseudoColumns = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
        queryCache = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
        readonly_ = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
        rTK = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "SSL Accept Server Cert") == 0 && base.Remove(keyword)) {
        sSLAcceptServerCert = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword)) {
        sSLCert = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Support Enhanced SQL") == 0 && base.Remove(keyword)) {
        supportEnhancedSQL = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
        tables = "";
        return true;
      } else if (invariantComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
        timeout = "60";
        return true;
      } else if (invariantComparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
        upperCaseIdentifiers = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Use Sandbox") == 0 && base.Remove(keyword)) {
        useSandbox = false;
        return true;
      } else if (invariantComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
        verbosity = "1";
        return true;
      } else {
        return false;
      }
		}

		/// <summary>
		/// The message goes through Localizer.Format, with {0} replaced by the keyword as the
		/// caller passed it.
		/// </summary>
		private Exception CreateException(string keyword) {
				return new ArgumentException(Localizer.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Every property setter funnels through here, so the base dictionary only ever holds strings.
    /// Convert.ToString turns true into "True" and a null object into an empty string. The keyword
    /// passed in must match the entry in Keys exactly, or the key list and the stored pairs drift
    /// apart.
    /// </summary>
    private void SetValue(string keyword, object value) {
      // Replacing through the base indexer overwrites an existing pair with the same key rather
      // than adding a duplicate.
      base[keyword] = Convert.ToString(value);
    }

    /// <summary>
    /// Created lazily, and reset to null by Clear(). It never returns null to callers.
    /// </summary>
    internal Dictionary<string, string> CustomProperties {
      get {
        if (customProperties == null) {
          customProperties = new Dictionary<string, string>();
        }
        return customProperties;
      }
    }
		/// <summary>
		/// Built once on first access: the built-in names plus any extra names from the
		/// "UndocumentedProperties" setting. Later changes to that setting are not picked up by
		/// this instance.
		/// </summary>
		private List<string> UndocumentedProperties {
			get {
				if (undocumentedProperties == null) {
					undocumentedProperties = GetDefaultUndocumentedProperties();
					// Settings.Instance is read only on this first access.
					string undocumentedPropertyString = Settings.Instance.GetString("UndocumentedProperties");
					// A missing or empty setting leaves only the built-in names.
					if (!string.IsNullOrEmpty(undocumentedPropertyString)) {
						string[] properties = StringUtil.Split(undocumentedPropertyString, true, ",");
						for (int i = 0; i < properties.Length; i++)	 {
							string property = properties[i];
							// Names are lowercased and all whitespace removed, so " Max Log Size "
							// becomes "maxlogsize". This matches the form of the built-in entries.
							// No duplicate check is made, so a configured name already in the
							// built-in list appears twice.
							string newProperty = Regex.Replace(property.ToLower(), @"\s+", string.Empty);
							undocumentedProperties.Add(newProperty);
						}
					}
				}
				return undocumentedProperties;
			}
		}
		/// <summary>
		/// Every entry is lowercase with no spaces, the same form the configured names are
		/// normalized to. "timeout" appears here even though Timeout is also a listed key.
		/// </summary>
		private static List<string> GetDefaultUndocumentedProperties() {
			return new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" });
		}
  }
}
