/*
 * Holds the settings of a data-provider connection string as typed properties layered on
 * DbConnectionStringBuilder. Each property keeps its value in a private field. On set, it also
 * writes the value's text form into the base keyword dictionary under a spaced display name such
 * as "Auto Cache", so the field and the dictionary entry move together. Clear and Remove put
 * fields back to the same values declared in each DefaultValue attribute. The constructor runs
 * Clear before parsing, so fields hold those defaults before any parsed pair arrives. Keys and
 * Remove cover the same forty display names the setters write, and the extra and undocumented
 * property lists are built lazily on first request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;

namespace obritec {
  [System.ComponentModel.DefaultProperty("AutoCache"),
    System.ComponentModel.TypeConverter(typeof(Qm))]
  internal partial class QF : DbConnectionStringBuilder {
    /// <summary>
    /// Backing fields, one per public property; Clear gives each its starting value, so they start
    /// non-null. Numeric settings such as key size, column size, timeout and verbosity are kept as
    /// text exactly as supplied, with no parsing in this class.
    /// </summary>
    private bool autoCache;
    private string cacheConnection;
    private string cacheLocation;
    private bool cacheMetadata;
    private string cacheProvider;
    private string callbackURL;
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
    private string oauthClientId;
    private string oauthClientSecret;
    private bool offline;
    private string other;
    private string proxyAuthScheme;
    private bool proxyAutoDetect;
    private string proxyPassword;
    private string proxyPort;
    private string proxyServer;
    private string proxySSLType;
    private string proxyUser;
    private string pseudoColumns;
    private string queryCache;
    private bool isReadonly;
    private string rtk;
    private string sslServerCert;
    private string tables;
    private string timeout;
    private bool upperCaseIdentifiers;
    private string verbosity;
    /// <summary>
    /// Created on demand by GetExtraProperties and set back to null by Clear, so a dictionary
    /// handed out before Clear is no longer the one returned afterwards.
    /// </summary>
    private Dictionary<string, string> extraProperties;
    /// <summary>
    /// Filled once by GetUndocumentedProperties and kept for the object's lifetime; Clear does not
    /// touch it.
    /// </summary>
    private List<string> undocumentedProperties;

    /// <summary>
    /// Chains to the string constructor with an empty string, which makes SetConnectionString fall
    /// back to the default string.
    /// </summary>
    public QF() : this("") {
    }

    /// <summary>
    /// Cache for the Keys property: built on first read, then the same read-only instance is
    /// returned on every later read.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> keys = null;
    /// <summary>
    /// Ordinal, case-insensitive comparison used by Remove, so "timeout" and "TIMEOUT" both match
    /// the "Timeout" keyword.
    /// </summary>
    private StringComparer comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear must run first: it empties the base dictionary and puts every field at its default, so
    /// string fields hold their defaults rather than null before any pair is parsed.
    /// </summary>
    public QF(string connectionString) {
      Clear();
      SetConnectionString(connectionString);
    }

    /// <summary>
    /// Null or empty input is replaced with the default string; anything else, including
    /// whitespace-only text, goes straight to the base ConnectionString setter. That setter clears
    /// the builder, parses the pairs and assigns each one through this class's indexer.
    /// </summary>
    public void SetConnectionString(string connectionString) {
      if (string.IsNullOrEmpty(connectionString))
        ConnectionString = GetDefaultConnectionString();
      else
        ConnectionString = connectionString;
    }

    /// <summary>
    /// Formats the current Offline flag; a bool formats as True or False, so right after Clear this
    /// yields "Offline=False" and after Offline = true it yields "Offline=True".
    /// </summary>
    public string GetDefaultConnectionString() {
      string result = string.Format("Offline={0}", Offline);
      return result;
    }

    /// <summary>
    /// Every property below follows one pattern: the getter returns the field, and the setter
    /// updates the field and then calls StoreValue so the base dictionary holds the text form under
    /// the display name. For this bool, setting true stores "True" under "Auto Cache".
    /// RefreshProperties.All asks a property grid to re-read every property after an edit.
    /// </summary>
    [System.ComponentModel.DisplayName("Auto Cache"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("The AutoCache property controls automatic caching of data."),
      System.ComponentModel.DefaultValue(false)]
    public bool AutoCache {
      get {
        return autoCache;
      }

      // Two copies are kept: the field serves the getter, while the base dictionary entry is what
      // the base ConnectionString text is built from. Assigning the field alone would leave the
      // two out of step.
      set {
        autoCache = value;
        StoreValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// A null assignment is stored in the base dictionary as an empty string, because
    /// Convert.ToString of a null object returns String.Empty, while the field itself keeps null.
    /// </summary>
    [System.ComponentModel.DisplayName("Cache Connection"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("The connection string for the cache database."),
      System.ComponentModel.DefaultValue("")]
    public string CacheConnection {
      get {
        return cacheConnection;
      }

      set {
        cacheConnection = value;
        StoreValue("Cache Connection", value);
      }
    }

    [System.ComponentModel.DisplayName("Cache Location"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("Specifies the path to the cache when caching to a file."),
      System.ComponentModel.DefaultValue("")]
    public string CacheLocation {
      get {
        return cacheLocation;
      }

      set {
        cacheLocation = value;
        StoreValue("Cache Location", value);
      }
    }

    /// <summary>
    /// The flag is only recorded here; nothing in this class reads CacheConnection or CacheLocation
    /// to decide where metadata goes.
    /// </summary>
    [System.ComponentModel.DisplayName("Cache Metadata"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."),
      System.ComponentModel.DefaultValue(false)]
    public bool CacheMetadata {
      get {
        return cacheMetadata;
      }

      set {
        cacheMetadata = value;
        StoreValue("Cache Metadata", value);
      }
    }

    [System.ComponentModel.DisplayName("Cache Provider"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("The name of the provider to be used to cache data."),
      System.ComponentModel.DefaultValue("")]
    public string CacheProvider {
      get {
        return cacheProvider;
      }

      set {
        cacheProvider = value;
        StoreValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Stored as given; nothing here checks that the text is a well-formed URL.
    /// </summary>
    [System.ComponentModel.DisplayName("Callback URL"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("OAuth"),
      System.ComponentModel.Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings."),
      System.ComponentModel.DefaultValue("")]
    public string CallbackURL {
      get {
        return callbackURL;
      }

      set {
        callbackURL = value;
        StoreValue("Callback URL", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid; StoreValue writes it into the
    /// base dictionary like any other setting, so it appears in ConnectionString.
    /// </summary>
    [System.ComponentModel.DisplayName("Firewall Password"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.PasswordPropertyText(true),
      System.ComponentModel.Category("Firewall"),
      System.ComponentModel.Description("A password, if authentication is required to connect through a firewall."),
      System.ComponentModel.DefaultValue("")]
    public string FirewallPassword {
      get {
        return firewallPassword;
      }

      set {
        firewallPassword = value;
        StoreValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Port is held as text; the setter accepts any string, for example "abc", without checking it
    /// is a number.
    /// </summary>
    [System.ComponentModel.DisplayName("Firewall Port"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Firewall"),
      System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."),
      System.ComponentModel.DefaultValue("")]
    public string FirewallPort {
      get {
        return firewallPort;
      }

      set {
        firewallPort = value;
        StoreValue("Firewall Port", value);
      }
    }

    [System.ComponentModel.DisplayName("Firewall Server"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Firewall"),
      System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."),
      System.ComponentModel.DefaultValue("")]
    public string FirewallServer {
      get {
        return firewallServer;
      }

      set {
        firewallServer = value;
        StoreValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// DefaultValue "NONE" is also the value Clear and Remove restore, so a property grid shows the
    /// property as unchanged after either call.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(QP)), QI("NONE,TUNNEL,SOCKS4,SOCKS5"),
      System.ComponentModel.DisplayName("Firewall Type"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Firewall"),
      System.ComponentModel.Description("The type of firewall to connect through."),
      System.ComponentModel.DefaultValue("NONE")]
    public string FirewallType {
      get {
        return firewallType;
      }

      set {
        firewallType = value;
        StoreValue("Firewall Type", value);
      }
    }

    [System.ComponentModel.DisplayName("Firewall User"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Firewall"),
      System.ComponentModel.Description("The user name to authenticate with the firewall."),
      System.ComponentModel.DefaultValue("")]
    public string FirewallUser {
      get {
        return firewallUser;
      }

      set {
        firewallUser = value;
        StoreValue("Firewall User", value);
      }
    }

    [System.ComponentModel.DisplayName("Include Dual Table"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database."),
      System.ComponentModel.DefaultValue(false)]
    public bool IncludeDualTable {
      get {
        return includeDualTable;
      }

      set {
        includeDualTable = value;
        StoreValue("Include Dual Table", value);
      }
    }

    /// <summary>
    /// The default "255" is a string, matching the field type; Clear and Remove restore that same
    /// text.
    /// </summary>
    [System.ComponentModel.DisplayName("Limit Key Size"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("The maximum length of a primary key column."),
      System.ComponentModel.DefaultValue("255")]
    public string LimitKeySize {
      get {
        return limitKeySize;
      }

      set {
        limitKeySize = value;
        StoreValue("Limit Key Size", value);
      }
    }

    /// <summary>
    /// The Editor attribute names QH as the grid editor for this path; the setter itself stores the
    /// text without checking the directory.
    /// </summary>
    [System.ComponentModel.DisplayName("Location"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Editor(typeof(QH), typeof(UITypeEditor)),
      System.ComponentModel.Category("Schema"),
      System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures."),
      System.ComponentModel.DefaultValue("")]
    public string Location {
      get {
        return location;
      }

      set {
        location = value;
        StoreValue("Location", value);
      }
    }

    /// <summary>
    /// The built-in undocumented list also holds "logfile", which is this display name lowercased
    /// with spaces removed.
    /// </summary>
    [System.ComponentModel.DisplayName("Logfile"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Editor(typeof(QT), typeof(UITypeEditor)),
      System.ComponentModel.Category("Logging"),
      System.ComponentModel.Description("A path to the log file."),
      System.ComponentModel.DefaultValue("")]
    public string Logfile {
      get {
        return logfile;
      }

      set {
        logfile = value;
        StoreValue("Logfile", value);
      }
    }

    [System.ComponentModel.DisplayName("Map To Int"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default."),
      System.ComponentModel.DefaultValue(false)]
    public bool MapToInt {
      get {
        return mapToInt;
      }

      set {
        mapToInt = value;
        StoreValue("Map To Int", value);
      }
    }

    /// <summary>
    /// The default "-1" is held as text; Clear and Remove restore it.
    /// </summary>
    [System.ComponentModel.DisplayName("Map To Long Varchar"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR."),
      System.ComponentModel.DefaultValue("-1")]
    public string MapToLongVarchar {
      get {
        return mapToLongVarchar;
      }

      set {
        mapToLongVarchar = value;
        StoreValue("Map To Long Varchar", value);
      }
    }

    /// <summary>
    /// One of two bool properties that default to true. Clear and Remove set the field back to true
    /// without writing to the base dictionary, so the getter reports true while ConnectionString
    /// omits the keyword.
    /// </summary>
    [System.ComponentModel.DisplayName("Map To WVarchar"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default."),
      System.ComponentModel.DefaultValue(true)]
    public bool MapToWVarchar {
      get {
        return mapToWVarchar;
      }

      set {
        mapToWVarchar = value;
        StoreValue("Map To WVarchar", value);
      }
    }

    [System.ComponentModel.DisplayName("Maximum Column Size"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("The maximum column size."),
      System.ComponentModel.DefaultValue("16000")]
    public string MaximumColumnSize {
      get {
        return maximumColumnSize;
      }

      set {
        maximumColumnSize = value;
        StoreValue("Maximum Column Size", value);
      }
    }

    /// <summary>
    /// The size limit is kept exactly as given, for example "10MB"; no parsing happens in this
    /// class.
    /// </summary>
    [System.ComponentModel.DisplayName("Max Log File Size"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Logging"),
      System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."),
      System.ComponentModel.DefaultValue("")]
    public string MaxLogFileSize {
      get {
        return maxLogFileSize;
      }

      set {
        maxLogFileSize = value;
        StoreValue("Max Log File Size", value);
      }
    }

    [System.ComponentModel.DisplayName("OAuth Client Id"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("OAuth"),
      System.ComponentModel.Description("The client Id assigned when you register your application with an OAuth authorization server."),
      System.ComponentModel.DefaultValue("")]
    public string OAuthClientId {
      get {
        return oauthClientId;
      }

      set {
        oauthClientId = value;
        StoreValue("OAuth Client Id", value);
      }
    }

    [System.ComponentModel.DisplayName("OAuth Client Secret"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("OAuth"),
      System.ComponentModel.Description("The client secret assigned when you register your application with an OAuth authorization server."),
      System.ComponentModel.DefaultValue("")]
    public string OAuthClientSecret {
      get {
        return oauthClientSecret;
      }

      set {
        oauthClientSecret = value;
        StoreValue("OAuth Client Secret", value);
      }
    }

    /// <summary>
    /// Offline is the only setting GetDefaultConnectionString reads, so it is the one keyword in
    /// the fallback string used for an empty constructor argument.
    /// </summary>
    [System.ComponentModel.DisplayName("Offline"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source."),
      System.ComponentModel.DefaultValue(false)]
    public bool Offline {
      get {
        return offline;
      }

      set {
        offline = value;
        StoreValue("Offline", value);
      }
    }

    /// <summary>
    /// Stored whole as one value under "Other"; this class does not split it into separate
    /// keywords.
    /// </summary>
    [System.ComponentModel.DisplayName("Other"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."),
      System.ComponentModel.DefaultValue("")]
    public string Other {
      get {
        return other;
      }

      set {
        other = value;
        StoreValue("Other", value);
      }
    }

    /// <summary>
    /// Clear and Remove restore the empty string here, the same value as DefaultValue.
    /// </summary>
    [System.ComponentModel.DisplayName("Proxy Auth Scheme"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.TypeConverter(typeof(QP)), QI("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC)."),
      System.ComponentModel.DefaultValue("")]
    public string ProxyAuthScheme {
      get {
        return proxyAuthScheme;
      }

      set {
        proxyAuthScheme = value;
        StoreValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// Defaults to true like MapToWVarchar; Clear and Remove put the field back to true.
    /// </summary>
    [System.ComponentModel.DisplayName("Proxy Auto Detect"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This " +
      " takes precedence over other proxy settings."),
      System.ComponentModel.DefaultValue(true)]
    public bool ProxyAutoDetect {
      get {
        return proxyAutoDetect;
      }

      set {
        proxyAutoDetect = value;
        StoreValue("Proxy Auto Detect", value);
      }
    }

    [System.ComponentModel.DisplayName("Proxy Password"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.PasswordPropertyText(true),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("A password, if authenticating with a proxy server."),
      System.ComponentModel.DefaultValue("")]
    public string ProxyPassword {
      get {
        return proxyPassword;
      }

      set {
        proxyPassword = value;
        StoreValue("Proxy Password", value);
      }
    }

    [System.ComponentModel.DisplayName("Proxy Port"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80)."),
      System.ComponentModel.DefaultValue("")]
    public string ProxyPort {
      get {
        return proxyPort;
      }

      set {
        proxyPort = value;
        StoreValue("Proxy Port", value);
      }
    }

    [System.ComponentModel.DisplayName("Proxy Server"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."),
      System.ComponentModel.DefaultValue("")]
    public string ProxyServer {
      get {
        return proxyServer;
      }

      set {
        proxyServer = value;
        StoreValue("Proxy Server", value);
      }
    }

    [System.ComponentModel.DisplayName("Proxy SSL Type"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.TypeConverter(typeof(QP)), QI("AUTO,ALWAYS,NEVER,TUNNEL"),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO)."),
      System.ComponentModel.DefaultValue("")]
    public string ProxySSLType {
      get {
        return proxySSLType;
      }

      set {
        proxySSLType = value;
        StoreValue("Proxy SSL Type", value);
      }
    }

    [System.ComponentModel.DisplayName("Proxy User"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Proxy"),
      System.ComponentModel.Description("A user name, if authentication is to be used for the proxy."),
      System.ComponentModel.DefaultValue("")]
    public string ProxyUser {
      get {
        return proxyUser;
      }

      set {
        proxyUser = value;
        StoreValue("Proxy User", value);
      }
    }

    [System.ComponentModel.DisplayName("Pseudo Columns"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table."),
      System.ComponentModel.DefaultValue("")]
    public string PseudoColumns {
      get {
        return pseudoColumns;
      }

      set {
        pseudoColumns = value;
        StoreValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// The duration is kept as text, empty by default; no conversion to seconds happens here.
    /// </summary>
    [System.ComponentModel.DisplayName("Query Cache"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Caching"),
      System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused."),
      System.ComponentModel.DefaultValue("")]
    public string QueryCache {
      get {
        return queryCache;
      }

      set {
        queryCache = value;
        StoreValue("Query Cache", value);
      }
    }

    /// <summary>
    /// The field is isReadonly, while the keyword and display name are both "Readonly".
    /// </summary>
    [System.ComponentModel.DisplayName("Readonly"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("You can use this property to enforce read-only access to Square from the provider."),
      System.ComponentModel.DefaultValue(false)]
    public bool Readonly {
      get {
        return isReadonly;
      }

      set {
        isReadonly = value;
        StoreValue("Readonly", value);
      }
    }

    [System.ComponentModel.DisplayName("RTK"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("The runtime key used for licensing."),
      System.ComponentModel.DefaultValue("")]
    public string RTK {
      get {
        return rtk;
      }

      set {
        rtk = value;
        StoreValue("RTK", value);
      }
    }

    /// <summary>
    /// The multiline string editor lets a grid accept a certificate that spans several lines;
    /// StoreValue stores the text unchanged.
    /// </summary>
    [System.ComponentModel.DisplayName("SSL Server Cert"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Editor(typeof(MultilineStringEditor), typeof(UITypeEditor)),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("The certificate to be accepted from the server when connecting using TLS/SSL."),
      System.ComponentModel.DefaultValue("")]
    public string SSLServerCert {
      get {
        return sslServerCert;
      }

      set {
        sslServerCert = value;
        StoreValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// The list text is kept whole; nothing here splits it on commas.
    /// </summary>
    [System.ComponentModel.DisplayName("Tables"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Schema"),
      System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."),
      System.ComponentModel.DefaultValue("")]
    public string Tables {
      get {
        return tables;
      }

      set {
        tables = value;
        StoreValue("Tables", value);
      }
    }

    /// <summary>
    /// Also present in the built-in undocumented list as "timeout"; the default "60" is kept as
    /// text.
    /// </summary>
    [System.ComponentModel.DisplayName("Timeout"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation."),
      System.ComponentModel.DefaultValue("60")]
    public string Timeout {
      get {
        return timeout;
      }

      set {
        timeout = value;
        StoreValue("Timeout", value);
      }
    }

    [System.ComponentModel.DisplayName("Upper Case Identifiers"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category(""),
      System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."),
      System.ComponentModel.DefaultValue(false)]
    public bool UpperCaseIdentifiers {
      get {
        return upperCaseIdentifiers;
      }

      set {
        upperCaseIdentifiers = value;
        StoreValue("Upper Case Identifiers", value);
      }
    }

    /// <summary>
    /// Default "1" as text, restored by Clear and Remove.
    /// </summary>
    [System.ComponentModel.DisplayName("Verbosity"),
      System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
      System.ComponentModel.Category("Logging"),
      System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file."),
      System.ComponentModel.DefaultValue("1")]
    public string Verbosity {
      get {
        return verbosity;
      }

      set {
        verbosity = value;
        StoreValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Reads come only from the base dictionary, so a keyword must have been stored, by a setter or
    /// by parsing, before it can be read. Otherwise the ArgumentException from KeywordNotSupported
    /// is thrown instead of a default being returned. For example, right after Clear, reading
    /// "Timeout" throws even though the field holds "60".
    /// </summary>
    public override object this[string keyword] {
      get {
        object value = null;
        if (TryGetValue(keyword, out value))
          return value;
        else
          throw this.KeywordNotSupported(keyword);
      }

      // Writes go through i; when it returns false the keyword is treated as unsupported and an
      // ArgumentException is thrown. The base ConnectionString setter feeds every parsed pair
      // through here.
      set {
        if (!i(keyword, value))
          throw this.KeywordNotSupported(keyword);
      }
    }

    /// <summary>
    /// Empties the base dictionary first, then resets each field to the value in its DefaultValue
    /// attribute. Fields are set directly, not through the properties, so no entries are written
    /// back: afterwards the getters report defaults while ConnectionString is empty. The keys cache
    /// and the undocumented list survive this call.
    /// </summary>
    public override void Clear() {
      base.Clear();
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
      sslServerCert = "";
      tables = "";
      timeout = "60";
      upperCaseIdentifiers = false;
      verbosity = "1";
      // Dropping the dictionary means GetExtraProperties hands out a fresh empty one on its next
      // call.
      extraProperties = null;
    }

    /// <summary>
    /// Lists the forty display names in property order, regardless of what the base dictionary
    /// currently holds. The list is built on the first read and cached in keys, so later reads
    /// return the same instance.
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
        if (keys == null) {
          List<string> list = new List<string>();
          list.Add("Auto Cache");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
          list.Add("Cache Provider");
          list.Add("Callback URL");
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
          list.Add("OAuth Client Id");
          list.Add("OAuth Client Secret");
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
          list.Add("RTK");
          list.Add("SSL Server Cert");
          list.Add("Tables");
          list.Add("Timeout");
          list.Add("Upper Case Identifiers");
          list.Add("Verbosity");
          // Wrapped read-only so callers cannot add or remove names from the shared cache.
          keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(list.ToArray());
        }

        return keys;
      }
    }

    /// <summary>
    /// Each test compares the keyword case-insensitively with one display name and only then asks
    /// the base to remove it; the field is reset only when the base actually held the entry. For
    /// example, Remove("timeout") after Timeout = "30" removes the entry and sets the field back to
    /// "60", while the same call right after Clear returns false. An entry stored under any name
    /// outside the forty stays in the base dictionary.
    /// </summary>
    public override bool Remove(string keyword) {
      if (comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
        autoCache = false;
        return true;
      }

      if (comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
        cacheConnection = "";
        return true;
      }

      if (comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
        cacheLocation = "";
        return true;
      }

      if (comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
        cacheMetadata = false;
        return true;
      }

      if (comparer.Compare(keyword, "Cache Provider") == 0 && base.Remove(keyword)) {
        cacheProvider = "";
        return true;
      }

      if (comparer.Compare(keyword, "Callback URL") == 0 && base.Remove(keyword)) {
        callbackURL = "";
        return true;
      }

      if (comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
        firewallPassword = "";
        return true;
      }

      if (comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
        firewallPort = "";
        return true;
      }

      if (comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
        firewallServer = "";
        return true;
      }

      if (comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
        firewallType = "NONE";
        return true;
      }

      if (comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
        firewallUser = "";
        return true;
      }

      if (comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
        includeDualTable = false;
        return true;
      }

      if (comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
        limitKeySize = "255";
        return true;
      }

      if (comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
        location = "";
        return true;
      }

      if (comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
        logfile = "";
        return true;
      }

      if (comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
        mapToInt = false;
        return true;
      }

      if (comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
        mapToLongVarchar = "-1";
        return true;
      }

      if (comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
        mapToWVarchar = true;
        return true;
      }

      if (comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
        maximumColumnSize = "16000";
        return true;
      }

      if (comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
        maxLogFileSize = "";
        return true;
      }

      if (comparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword)) {
        oauthClientId = "";
        return true;
      }

      if (comparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword)) {
        oauthClientSecret = "";
        return true;
      }

      if (comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
        offline = false;
        return true;
      }

      if (comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
        other = "";
        return true;
      }

      if (comparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
        proxyAuthScheme = "";
        return true;
      }

      if (comparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
        proxyAutoDetect = true;
        return true;
      }

      if (comparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
        proxyPassword = "";
        return true;
      }

      if (comparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
        proxyPort = "";
        return true;
      }

      if (comparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
        proxyServer = "";
        return true;
      }

      if (comparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
        proxySSLType = "";
        return true;
      }

      if (comparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
        proxyUser = "";
        return true;
      }

      if (comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
        pseudoColumns = "";
        return true;
      }

      if (comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
        queryCache = "";
        return true;
      }

      if (comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
        isReadonly = false;
        return true;
      }

      if (comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
        rtk = "";
        return true;
      }

      if (comparer.Compare(keyword, "SSL Server Cert") == 0 && base.Remove(keyword)) {
        sslServerCert = "";
        return true;
      }

      if (comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
        tables = "";
        return true;
      }

      if (comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
        timeout = "60";
        return true;
      }

      if (comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
        upperCaseIdentifiers = false;
        return true;
      }

      if (comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
        verbosity = "1";
        return true;
      }

      // Reached for names outside the forty and for known names the base dictionary did not hold.
      return false;
    }

    /// <summary>
    /// Builds the exception without throwing it; the indexer throws it, so the stack trace starts
    /// at the indexer.
    /// </summary>
    private Exception KeywordNotSupported(string keyword) {
      return new ArgumentException(KS.F("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Writes through base[...] rather than this[...], so the value goes straight into the base
    /// dictionary without passing through i or the overriding indexer. Convert.ToString turns a
    /// bool into "True" or "False" and a null into an empty string.
    /// </summary>
    private void StoreValue(string keyword, object value) {
      base[keyword] = Convert.ToString(value);
    }

    /// <summary>
    /// Creates the dictionary on first call and returns that same instance until Clear drops it, so
    /// callers may fill it in place.
    /// </summary>
    internal Dictionary<string, string> GetExtraProperties() {
      if (extraProperties == null)
        extraProperties = new Dictionary<string, string>();

      return extraProperties;
    }

    /// <summary>
    /// Built once: the built-in names come first, then each item that grI.v yields for the
    /// configured "UndocumentedProperties" value, lowercased with every whitespace run removed. For
    /// example, an item " Max Rows " becomes "maxrows". Duplicates are not filtered, and a missing
    /// or empty setting leaves only the built-in names. Later changes to the setting are not seen,
    /// because the cached list is returned from then on.
    /// </summary>
    private List<string> GetUndocumentedProperties() {
      if (undocumentedProperties == null) {
        undocumentedProperties = GetBuiltInUndocumentedProperties();
        string configured = gLd.cll.B("UndocumentedProperties");
        if (!string.IsNullOrEmpty(configured)) {
          foreach(string property in grI.v(configured, true, ",")) {
            // The pattern \s+ matches runs of spaces, tabs and line breaks anywhere in the name,
            // not only at the ends; ToLower here uses the current culture.
            string normalized = System.Text.RegularExpressions.Regex.Replace(property.ToLower(), @"\s+", string.Empty);
            undocumentedProperties.Add(normalized);
          }
        }
      }

      return undocumentedProperties;
    }

    /// <summary>
    /// Returns a new list of twenty-five lowercase, space-free names on each call, so configured
    /// names added by GetUndocumentedProperties never carry into a later call. Entries such as
    /// "logfile", "timeout" and "verbosity" match documented display names once spaces are removed
    /// and case is lowered.
    /// </summary>
    private static List<string> GetBuiltInUndocumentedProperties() {
      return new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "logfile", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "sslcert", "supportaccesslinkedmode", "timeout", "verbosity" });
    }
  }
}
