/*
 * Holds the settings for a data source connection as typed properties layered over
 * DbConnectionStringBuilder's keyword dictionary. Each property keeps its value in a private
 * backing field. Through SetValue, each setter also writes the value's string form into the base
 * dictionary under the keyword from its DisplayName, so the typed view and the dictionary view
 * stay in step. Clear and Remove restore the same defaults that the DefaultValue attributes
 * declare, and Keys reports a fixed list of built-in keywords. Lazily built caches hold a
 * dictionary of known keys and a list of lowercased undocumented keyword names, some of which come
 * from a settings store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;

namespace App.Session {
  /// <summary>
  /// A collection of commonly used data source connection strings as properties.
  /// </summary>
  [DefaultProperty("URL")]
  [TypeConverter(typeof(ConnectionStringConverter))]
  partial class SageConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Backing fields for the typed properties. Each holds the value its getter returns, while the
    /// base dictionary holds the same value as text. Clear and Remove reset them to defaults
    /// matching each property's DefaultValue attribute, for example "BASIC" for Auth Scheme, "255"
    /// for Limit Key Size and "60" for Timeout.
    /// </summary>
    private string _authScheme;
    private Boolean _autoCache;
    private string _cacheConnection;
    private string _cacheLocation;
    private Boolean _cacheMetadata;
    private string _firewallPassword;
    private string _firewallPort;
    private string _firewallServer;
    private string _firewallType;
    private string _firewallUser;
    private Boolean _includeDualTable;
    private string _limitKeySize;
    private string _location;
    private string _logfile;
    private Boolean _mapToInt;
    private string _mapToLongVarchar;
    private Boolean _mapToWVarchar;
    private string _maximumColumnSize;
    private string _maxLogFileSize;
    private Boolean _offline;
    private string _other;
    private string _pageSize;
    private string _password;
    private string _proxyAuthScheme;
    private Boolean _proxyAutoDetect;
    private string _proxyPassword;
    private string _proxyPort;
    private string _proxyServer;
    private string _proxySSLType;
    private string _proxyUser;
    private string _pseudoColumns;
    private string _queryCache;
    private Boolean _readonly;
    private string _rtk;
    private string _sSLCert;
    private string _tables;
    private string _timeout;
    private Boolean _upperCaseIdentifiers;
    private string _uRL;
    private string _user;
    private string _verbosity;

    /// <summary>
    /// Created lazily by GetPropertyCache and set back to null by Clear, so after a Clear the next
    /// caller gets a new empty dictionary instead of entries gathered earlier.
    /// </summary>
    Dictionary<string, string> knownKeys;
    /// <summary>
    /// Lowercased, whitespace-free keyword names built once by GetUndocumentedKeys. Clear does not
    /// reset it, so the settings store is read at most once per builder instance.
    /// </summary>
    List<string> undocumentedKeys;
    /// <summary>
    /// Read-only list of built-in keywords, produced on the first read of Keys and reused
    /// afterwards. Clear leaves it alone because its contents never depend on the builder's values.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> cachedItems = null;

    /// <summary>
    /// Case-insensitive ordinal comparison used by Remove, so "page size", "PAGE SIZE" and "Page
    /// Size" all match the same built-in keyword.
    /// </summary>
    StringComparer Comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Initializes a new instance of the SageConnectionStringBuilder class.
    /// </summary>
    public SageConnectionStringBuilder(): this("") {
    }

    /// <summary>
    /// Initializes a new instance of the SageConnectionStringBuilder class.
    /// </summary>
    public SageConnectionStringBuilder(string connectionString) {
      // Clear runs first so every backing field holds its default before any parsing. A keyword
      // missing from the incoming string then keeps that default rather than a null or false field
      // value.
      Clear();
      ApplyConnectionString(connectionString);
    }

    /// <summary>
    /// Replaces the builder's contents with the given string, or with the result of
    /// GetDefaultConnectionString when the argument is null or empty. The base ConnectionString
    /// setter parses the pairs, calls the Clear override here, and then stores each pair through
    /// this class's indexer. That path is what keeps the backing fields in step with the
    /// dictionary.
    /// </summary>
    public void ApplyConnectionString(string connectionString) {
      // IsNullOrEmpty treats null and "" alike, so both fall back to the default string. A
      // whitespace-only argument is not empty, so it is handed to the parser as given.
      if (!string.IsNullOrEmpty(connectionString))
        ConnectionString = connectionString;
      else
        ConnectionString = GetDefaultConnectionString();
    }

    /// <summary>
    /// The scheme used for authentication. Accepted entries are BASIC, DIGEST, or NONE.
    /// </summary>
    [TypeConverter(typeof(ValueListConverter))]
    [DefaultValue("BASIC")]
    [DisplayName("Auth Scheme")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The scheme used for authentication. Accepted entries are BASIC, DIGEST, or NONE.")]
    [Credential]
    [OData50UKAllowedValues("BASIC,DIGEST,NONE")]
    [Category("Authentication")]
    public string AuthScheme {
      get {
        return _authScheme;
      }
      set {
        _authScheme = value;
        // The value is mirrored under the display keyword "Auth Scheme", not the property name,
        // and ConnectionString, Keys and Remove all use that keyword. The setter accepts any
        // string; it does not check the value against BASIC, DIGEST or NONE.
        SetValue("Auth Scheme", value);
      }
    }

    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    [DefaultValue(false)]
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The AutoCache property controls automatic caching of data.")]
    public bool AutoCache {
      get {
        return _autoCache;
      }
      set {
        // A bool reaches the dictionary as the text "True" or "False" from Convert.ToString, so
        // the rendered connection string reads, for example, Auto Cache=True.
        _autoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    [Category("Caching")]
    [Description("The connection string for the cache database.")]
    [DisplayName("Cache Connection")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CacheConnection {
      get {
        return _cacheConnection;
      }
      set {
        _cacheConnection = value;
        // Assigning null stores null in the field, but Convert.ToString(object) turns null into an
        // empty string for the dictionary. After such an assignment the getter and the dictionary
        // entry hold different values.
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    [DefaultValue("")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get {
        return _cacheLocation;
      }
      set {
        _cacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [DefaultValue(false)]
    public bool CacheMetadata {
      get {
        return _cacheMetadata;
      }
      set {
        _cacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// A password, if authentication is required to connect through a firewall.
    /// </summary>
    [PasswordPropertyText(true)]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [DisplayName("Firewall Password")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string FirewallPassword {
      get {
        return _firewallPassword;
      }
      set {
        _firewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </summary>
    [DisplayName("Firewall Port")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DefaultValue("")]
    [Category("Firewall")]
    public string FirewallPort {
      get {
        return _firewallPort;
      }
      set {
        _firewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    /// <summary>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Server")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [DefaultValue("")]
    [Category("Firewall")]
    public string FirewallServer {
      get {
        return _firewallServer;
      }
      set {
        _firewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// The type of firewall to connect through.
    /// </summary>
    [DisplayName("Firewall Type")]
    [Category("Firewall")]
    [OData50UKAllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Description("The type of firewall to connect through.")]
    [DefaultValue("NONE")]
    [TypeConverter(typeof(ValueListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get {
        return _firewallType;
      }
      set {
        _firewallType = value;
        // Any string is stored. The allowed values NONE, TUNNEL, SOCKS4 and SOCKS5 appear only in
        // attributes and are not checked by this setter.
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// The user name to authenticate with the firewall.
    /// </summary>
    [Description("The user name to authenticate with the firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    public string FirewallUser {
      get {
        return _firewallUser;
      }
      set {
        _firewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Include Dual Table")]
    public bool IncludeDualTable {
      get {
        return _includeDualTable;
      }
      set {
        _includeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }

    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Limit Key Size")]
    [Description("The maximum length of a primary key column.")]
    [DefaultValue("255")]
    public string LimitKeySize {
      get {
        return _limitKeySize;
      }
      set {
        _limitKeySize = value;
        // Numeric settings like this one are kept as strings. The setter does no parsing, so
        // non-numeric text is stored as given and any conversion happens wherever the value is
        // read.
        SetValue("Limit Key Size", value);
      }
    }

    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("")]
    [Editor(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Category("Schema")]
    public string Location {
      get {
        return _location;
      }
      set {
        _location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// A path to the log file.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Logging")]
    [Description("A path to the log file.")]
    [DisplayName("Logfile")]
    [Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string Logfile {
      get {
        return _logfile;
      }
      set {
        _logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    /// </summary>
    [DisplayName("Map To Int")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [DefaultValue(false)]
    public bool MapToInt {
      get {
        return _mapToInt;
      }
      set {
        _mapToInt = value;
        SetValue("Map To Int", value);
      }
    }

    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [Category("")]
    [DisplayName("Map To Long Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    public string MapToLongVarchar {
      get {
        return _mapToLongVarchar;
      }
      set {
        _mapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
      }
    }

    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    /// </summary>
    [DefaultValue(true)]
    [DisplayName("Map To WVarchar")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToWVarchar {
      get {
        return _mapToWVarchar;
      }
      set {
        _mapToWVarchar = value;
        // One of only two bool settings whose default is true, the other being Proxy Auto Detect.
        // Clear and Remove set it back to true, not false.
        SetValue("Map To WVarchar", value);
      }
    }

    /// <summary>
    /// The maximum column size.
    /// </summary>
    [DisplayName("Maximum Column Size")]
    [DefaultValue("16000")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum column size.")]
    [Category("")]
    public string MaximumColumnSize {
      get {
        return _maximumColumnSize;
      }
      set {
        _maximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }

    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DisplayName("Max Log File Size")]
    [DefaultValue("")]
    [Category("Logging")]
    public string MaxLogFileSize {
      get {
        return _maxLogFileSize;
      }
      set {
        _maxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Offline")]
    public bool Offline {
      get {
        return _offline;
      }
      set {
        _offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [DisplayName("Other")]
    public string Other {
      get {
        return _other;
      }
      set {
        _other = value;
        // The whole value is kept as one string even when it carries several settings; nothing in
        // this class splits or parses it.
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// The number of results to return per page from Sage UK 50 Accounts.
    /// </summary>
    [DisplayName("Page Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("1000")]
    [Description("The number of results to return per page from Sage UK 50 Accounts.")]
    [Category("")]
    public string PageSize {
      get {
        return _pageSize;
      }
      set {
        _pageSize = value;
        SetValue("Page Size", value);
      }
    }

    /// <summary>
    /// The password used to authenticate to the Sage 50 UK Accounts service.
    /// </summary>
    [PasswordPropertyText(true)]
    [DisplayName("Password")]
    [Category("Authentication")]
    [Description("The password used to authenticate to the Sage 50 UK Accounts service.")]
    [Credential]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Password {
      get {
        return _password;
      }
      set {
        _password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// The proxy server authorization scheme (default: BASIC).
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Proxy Auth Scheme")]
    [Category("Proxy")]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [OData50UKAllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ValueListConverter))]
    public string ProxyAuthScheme {
      get {
        return _proxyAuthScheme;
      }
      set {
        _proxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    public bool ProxyAutoDetect {
      get {
        return _proxyAutoDetect;
      }
      set {
        _proxyAutoDetect = value;
        // Like Map To WVarchar, this defaults to true, and both Clear and Remove restore true.
        SetValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>
    /// A password, if authenticating with a proxy server.
    /// </summary>
    [DisplayName("Proxy Password")]
    [Description("A password, if authenticating with a proxy server.")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue("")]
    public string ProxyPassword {
      get {
        return _proxyPassword;
      }
      set {
        _proxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Port")]
    [DefaultValue("")]
    [Category("Proxy")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    public string ProxyPort {
      get {
        return _proxyPort;
      }
      set {
        _proxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    /// <summary>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </summary>
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [DisplayName("Proxy Server")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get {
        return _proxyServer;
      }
      set {
        _proxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    /// <summary>
    /// The SSL type to use when connecting to the proxy server (default: AUTO).
    /// </summary>
    [DefaultValue("")]
    [OData50UKAllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [DisplayName("Proxy SSL Type")]
    [TypeConverter(typeof(ValueListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    public string ProxySslType {
      get {
        return _proxySSLType;
      }
      set {
        _proxySSLType = value;
        // The dictionary keyword is "Proxy SSL Type", while the field is _proxySSLType and the
        // property is ProxySslType. Only the keyword text matters for the dictionary, Keys and
        // Remove.
        SetValue("Proxy SSL Type", value);
      }
    }

    /// <summary>
    /// A user name, if authentication is to be used for the proxy.
    /// </summary>
    [Description("A user name, if authentication is to be used for the proxy.")]
    [Category("Proxy")]
    [DisplayName("Proxy User")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyUser {
      get {
        return _proxyUser;
      }
      set {
        _proxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [DefaultValue("")]
    [Category("")]
    public string PseudoColumns {
      get {
        return _pseudoColumns;
      }
      set {
        _pseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// The time duration, in seconds, for which the in-memory cached data is reused.
    /// </summary>
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Query Cache")]
    public string QueryCache {
      get {
        return _queryCache;
      }
      set {
        _queryCache = value;
        SetValue("Query Cache", value);
      }
    }

    /// <summary>
    /// You can use this property to enforce read-only access to Sage 50 UK from the provider.
    /// </summary>
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to Sage 50 UK from the provider.")]
    public bool ReadOnly {
      get {
        return _readonly;
      }
      set {
        _readonly = value;
        // The dictionary keyword is "Readonly" with a lowercase o, while the property is ReadOnly.
        // Keys and Remove use the same "Readonly" spelling.
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("RTK")]
    [Description("The runtime key used for licensing.")]
    public string Rtk {
      get {
        return _rtk;
      }
      set {
        _rtk = value;
        // The keyword is the upper-case "RTK". Because Remove compares case-insensitively,
        // Remove("rtk") also resets this field to an empty string.
        SetValue("RTK", value);
      }
    }

    /// <summary>
    /// The certificate to be accepted from the server when connecting using SSL.
    /// </summary>
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [Category("")]
    [DisplayName("SSL Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    public string SslCert {
      get {
        return _sSLCert;
      }
      set {
        _sSLCert = value;
        SetValue("SSL Cert", value);
      }
    }

    /// <summary>
    /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    /// </summary>
    [Category("Schema")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DisplayName("Tables")]
    public string Tables {
      get {
        return _tables;
      }
      set {
        _tables = value;
        // The comma-separated table list is stored as one string; it is not split or validated
        // here.
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// The value in seconds until the timeout error is thrown, canceling the operation.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("60")]
    [Category("")]
    [DisplayName("Timeout")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    public string Timeout {
      get {
        return _timeout;
      }
      set {
        _timeout = value;
        // Default "60", restored by both Clear and Remove. The text is stored without checking
        // that it is a number.
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DisplayName("Upper Case Identifiers")]
    [Category("")]
    [DefaultValue(false)]
    public bool UpperCaseIdentifiers {
      get {
        return _upperCaseIdentifiers;
      }
      set {
        _upperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
      }
    }

    /// <summary>
    /// URL to the Sage 50 UK SData service. For example, http://MySite:5493/sdata/accounts50/GCRM/MyDatasetId/.
    /// </summary>
    [DisplayName("URL")]
    [DefaultValue("")]
    [Category("Authentication")]
    [Credential]
    [Description("URL to the Sage 50 UK SData service. For example, http://MySite:5493/sdata/accounts50/GCRM/MyDatasetId/.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Url {
      get {
        return _uRL;
      }
      set {
        _uRL = value;
        // Stored under "URL", the same name that the class's DefaultProperty attribute points a
        // property grid at.
        SetValue("URL", value);
      }
    }

    /// <summary>
    /// The user who is authenticating to the Sage UK 50 Accounts service.
    /// </summary>
    [DefaultValue("")]
    [Credential]
    [DisplayName("User")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The user who is authenticating to the Sage UK 50 Accounts service.")]
    public string User {
      get {
        return _user;
      }
      set {
        _user = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [DefaultValue("1")]
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    public string Verbosity {
      get {
        return _verbosity;
      }
      set {
        _verbosity = value;
        // Default "1", restored by both Clear and Remove. As with the other numeric-looking
        // settings, it is held as text.
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Indexer for commonly used connection string items.
    /// </summary>
    public override object this[string keyword] {
      // Reads through TryGetValue and turns a false result into an ArgumentException naming the
      // keyword. An unknown keyword therefore fails loudly instead of yielding null.
      get {
        object value = null;
        if (TryGetValue(keyword, out value))
          return value;
        else
          throw ODBC50UKException(keyword);
      }
      // Writes through TrySetValue and rejects the keyword with the same ArgumentException when it
      // reports failure. The base ConnectionString setter also lands here for every parsed pair,
      // so an unsupported keyword in a connection string raises this exception during that
      // assignment.
      set {
        if (!TrySetValue(keyword, value))
          throw ODBC50UKException(keyword);
      }
    }

    /// <summary>
    /// Empties the base dictionary and resets every backing field to its declared default. It does
    /// not write those defaults back into the dictionary, so ConnectionString is empty after Clear
    /// even though the getters return defaults such as "BASIC" or "1000".
    /// </summary>
    public override void Clear() {
      // base.Clear empties the dictionary without going through the property setters, so each
      // field has to be reset by hand below.
      base.Clear();
      _authScheme = "BASIC";
      _autoCache = false;
      _cacheConnection = "";
      _cacheLocation = "";
      _cacheMetadata = false;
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
      _offline = false;
      _other = "";
      _pageSize = "1000";
      _password = "";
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
      _rtk = "";
      _sSLCert = "";
      _tables = "";
      _timeout = "60";
      _upperCaseIdentifiers = false;
      _uRL = "";
      _user = "";
      _verbosity = "1";
      // Dropping the reference makes GetPropertyCache create a fresh, empty dictionary on its next
      // call.
      knownKeys = null;
    }

    /// <summary>
    /// Overrides the base key list so that all 41 built-in keywords are reported whether or not
    /// they have been set. Keywords stored in the base dictionary but absent from this list do not
    /// appear here.
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
        // Built once per instance on first access; every later read returns the same collection
        // object.
        if (cachedItems == null) {
          var builtInKeywordsList = new List<string>();
          builtInKeywordsList.Add("Auth Scheme");
          builtInKeywordsList.Add("Auto Cache");
          builtInKeywordsList.Add("Cache Connection");
          builtInKeywordsList.Add("Cache Location");
          builtInKeywordsList.Add("Cache Metadata");
          builtInKeywordsList.Add("Firewall Password");
          builtInKeywordsList.Add("Firewall Port");
          builtInKeywordsList.Add("Firewall Server");
          builtInKeywordsList.Add("Firewall Type");
          builtInKeywordsList.Add("Firewall User");
          builtInKeywordsList.Add("Include Dual Table");
          builtInKeywordsList.Add("Limit Key Size");
          builtInKeywordsList.Add("Location");
          builtInKeywordsList.Add("Logfile");
          builtInKeywordsList.Add("Map To Int");
          builtInKeywordsList.Add("Map To Long Varchar");
          builtInKeywordsList.Add("Map To WVarchar");
          builtInKeywordsList.Add("Maximum Column Size");
          builtInKeywordsList.Add("Max Log File Size");
          builtInKeywordsList.Add("Offline");
          builtInKeywordsList.Add("Other");
          builtInKeywordsList.Add("Page Size");
          builtInKeywordsList.Add("Password");
          builtInKeywordsList.Add("Proxy Auth Scheme");
          builtInKeywordsList.Add("Proxy Auto Detect");
          builtInKeywordsList.Add("Proxy Password");
          builtInKeywordsList.Add("Proxy Port");
          builtInKeywordsList.Add("Proxy Server");
          builtInKeywordsList.Add("Proxy SSL Type");
          builtInKeywordsList.Add("Proxy User");
          builtInKeywordsList.Add("Pseudo Columns");
          builtInKeywordsList.Add("Query Cache");
          builtInKeywordsList.Add("Readonly");
          builtInKeywordsList.Add("RTK");
          builtInKeywordsList.Add("SSL Cert");
          builtInKeywordsList.Add("Tables");
          builtInKeywordsList.Add("Timeout");
          builtInKeywordsList.Add("Upper Case Identifiers");
          builtInKeywordsList.Add("URL");
          builtInKeywordsList.Add("User");
          builtInKeywordsList.Add("Verbosity");
          // ToArray copies the list, and ReadOnlyCollection keeps callers from adding to or
          // removing from the cached keywords.
          cachedItems = new System.Collections.ObjectModel.ReadOnlyCollection<string>(builtInKeywordsList.ToArray());
        }            
        return cachedItems;
      }
    }
  
    /// <summary>
    /// Compares the keyword case-insensitively against each built-in name in turn. On a match it
    /// removes the entry from the base dictionary, restores that field's default and returns true.
    /// For example, Remove("page size") matches "Page Size", base.Remove succeeds if the key was
    /// stored, and PageSize reads "1000" again.
    /// </summary>
    public override bool Remove(String keyword) {
      // The && short-circuits, so base.Remove runs only for the matching name. If that keyword is
      // not stored, base.Remove returns false, no later name matches, and control reaches the
      // final else with the field unchanged.
      if (Comparer.Compare(keyword, "Auth Scheme") == 0 && base.Remove(keyword)) {
        _authScheme = "BASIC";
        return true;
      }
      else if (Comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
        _autoCache = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
        _cacheConnection = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
        _cacheLocation = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
        _cacheMetadata = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
        _firewallPassword = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
        _firewallPort = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
        _firewallServer = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
        _firewallType = "NONE";
        return true;
      }
      else if (Comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
        _firewallUser = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
        _includeDualTable = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
        _limitKeySize = "255";
        return true;
      }
      else if (Comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
        _location = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
        _logfile = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
        _mapToInt = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
        _mapToLongVarchar = "-1";
        return true;
      }
      else if (Comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
        _mapToWVarchar = true;
        return true;
      }
      else if (Comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
        _maximumColumnSize = "16000";
        return true;
      }
      else if (Comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
        _maxLogFileSize = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
        _offline = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
        _other = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Page Size") == 0 && base.Remove(keyword)) {
        _pageSize = "1000";
        return true;
      }
      else if (Comparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) {
        _password = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
        _proxyAuthScheme = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
        _proxyAutoDetect = true;
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
        _proxyPassword = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
        _proxyPort = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
        _proxyServer = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
        _proxySSLType = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
        _proxyUser = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
        _pseudoColumns = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
        _queryCache = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
        _readonly = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
        _rtk = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword)) {
        _sSLCert = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
        _tables = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
        _timeout = "60";
        return true;
      }
      else if (Comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
        _upperCaseIdentifiers = false;
        return true;
      }
      else if (Comparer.Compare(keyword, "URL") == 0 && base.Remove(keyword)) {
        _uRL = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) {
        _user = "";
        return true;
      }
      else if (Comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
        _verbosity = "1";
        return true;
      }
      else {
        // Reached both for unknown keywords and for known keywords not present in the dictionary;
        // in either case no field is touched.
        return false;
      }
    }

    /// <summary>
    /// Builds the exception but does not throw it; the indexer throws what this returns. Reads and
    /// writes therefore report the same "Keyword not supported: '&lt;keyword&gt;'" message.
    /// </summary>
    private Exception ODBC50UKException(string keyword) {
      return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Writing through base[...] goes straight to DbConnectionStringBuilder's indexer and does not
    /// re-enter this class's override, which would call TrySetValue again. Convert.ToString yields
    /// "True" or "False" for bools and an empty string for null.
    /// </summary>
    void SetValue(string keyword, object value) {
      base[keyword] = Convert.ToString(value);
    }

    /// <summary>
    /// Returns the same dictionary on every call until Clear sets the field to null. Callers share
    /// it, so anything they add stays until the next Clear.
    /// </summary>
    internal Dictionary<string, string> GetPropertyCache() {
      if (knownKeys == null) {
        knownKeys = new Dictionary<string, string>();
      }
      return knownKeys;
    }

    /// <summary>
    /// Builds the list once. It starts from GetDemoUndocList and then appends names from the
    /// UndocumentedProperties setting, each normalized to that list's lowercase, no-space form.
    /// </summary>
    List<string> GetUndocumentedKeys() {
      if (undocumentedKeys == null) {
        undocumentedKeys = GetDemoUndocList();

        // A missing or empty setting leaves only the built-in undocumented names.
        string undoc = SettingsStore.Instance.Get("UndocumentedProperties");
        if (!string.IsNullOrEmpty(undoc)) {
          // The setting is split on commas into separate property names before each is normalized.
          string[] ps = StringUtil.Split(undoc, true, ",");
          foreach (string prop in ps) {
            // Lowercases the name and strips all whitespace, so " Max Log Size " becomes
            // "maxlogsize". A name already in the list is added again, because the list is not
            // deduplicated.
            string p = System.Text.RegularExpressions.Regex.Replace(prop.ToLower(), @"\s+", string.Empty);
            undocumentedKeys.Add(p);
          }
        }
      }
      return undocumentedKeys;
    }

    /// <summary>
    /// Returns a new list on each call, so GetUndocumentedKeys can append settings-store names
    /// without affecting any later call.
    /// </summary>
    static List<string> GetDemoUndocList() {
      string[] undocProps = new string[] {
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
      };
      return new List<string>(undocProps);
    }
  }
}
