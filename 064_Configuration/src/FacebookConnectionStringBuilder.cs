/*
 * Holds the settings of a Facebook data connection as typed properties on top of
 * DbConnectionStringBuilder, so a property grid or the connection-string text can edit the same
 * values. Each property keeps its value in a private field and, in its setter, copies it as text
 * into the base dictionary under a spaced keyword, so the ConnectionString text follows every
 * change. Clear resets all the fields to the defaults that the DefaultValue attributes also
 * declare, and Remove resets one field when its keyword leaves the base dictionary. The
 * constructor must call Clear before the text is parsed, so that settings the text does not name
 * keep those defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.ComponentModel;

namespace Configuration {
    [TypeConverter(typeof(ConnectionStringBuilderConverter))]
    [DefaultProperty("Version")]
    [DefaultMember("Item")]
    internal partial class FacebookConnectionStringBuilder : DbConnectionStringBuilder {
    #region Fields

    /// <summary>
    /// Backing fields, one for each of the 45 keywords. Getters read only these fields; setters
    /// write the field first and then mirror it into the base dictionary. Numeric settings such as
    /// ports, sizes and timeouts are kept as strings, so they are stored as given and never parsed
    /// here.
    /// </summary>
    private string aggregateFormat;
    private string authenticateAsPage;
    private bool autoCache;
    private string cacheConnection;
    private string cacheLocation;
    private bool cacheMetadata;
    private string firewallPassword;
    private string firewallPort;
    private string firewallServer;
    private string firewallType;
    private string firewallUser;
    private bool includeDualTable;
    /// <summary>
    /// Text, not a number: Clear and Remove put back the string "255", and the setter accepts any
    /// string.
    /// </summary>
    private string limitKeySize;
    private string location;
    private string logfile;
    private bool mapToInt;
    private string mapToLongVarchar;
    private bool mapToWVarchar;
    private string maximumColumnSize;
    private string maxLogFileSize;
    private string oauthCallbackUrl;
    private string oauthClientId;
    private string oauthClientSecret;
    private bool offline;
    private string other;
    private string permissions;
    private string proxyAuthScheme;
    private bool proxyAutoDetect;
    private string proxyPassword;
    private string proxyPort;
    private string proxyServer;
    private string proxySslType;
    private string proxyUser;
    private string pseudoColumns;
    private string queryCache;
    /// <summary>
    /// Exposed through the keyword "Readonly", not "ReadOnly"; both Keys and Remove use that
    /// spelling.
    /// </summary>
    private bool readOnly;
    /// <summary>
    /// Stored in the base dictionary under the short keyword "RTK" rather than under the property
    /// name.
    /// </summary>
    private string runtimeKey;
    private string searchTerms;
    private string sslCert;
    private string tables;
    private string target;
    private string timeout;
    private bool upperCaseIdentifiers;
    private string verbosity;
    private string version;

    /// <summary>
    /// Created lazily by GetExtraSettings and set back to null by Clear, so a dictionary handed out
    /// before a Clear is no longer the one the builder holds afterwards.
    /// </summary>
    private Dictionary<string, string> extraSettings;
    /// <summary>
    /// Filled on first use by GetUndocumentedProperties. Clear does not touch it, so once built the
    /// list lasts for the life of the instance.
    /// </summary>
    private List<string> undocumentedProperties;

    #endregion

    #region Constructors
    /// <summary>
    /// Passes an empty string, which SetConnectionString turns into the default text, so a new
    /// builder starts out holding "Offline=False".
    /// </summary>
    public FacebookConnectionStringBuilder()
      : this("") {
    }
    /// <summary>
    /// Cache for the Keys property, built on its first read. Nothing else writes it, so the same
    /// read-only collection is returned for every later call, including after Clear.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> keys = null;
    /// <summary>
    /// Case-insensitive ordinal comparison used by Remove, so "aggregate format" and "AGGREGATE
    /// FORMAT" both match "Aggregate Format".
    /// </summary>
    private StringComparer keywordComparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Field initializers for keys and keywordComparer run before this body, so Remove can use the
    /// comparer even while the text is still being parsed.
    /// </summary>
    public FacebookConnectionStringBuilder(string text) : base() {
      // Clear has to run before the text is applied: it puts every field at its default, and only
      // the keywords named in the text replace those values afterwards.
      this.Clear();
      this.SetConnectionString(text);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Null and empty text are treated alike, and both give the default string instead of an empty
    /// builder.
    /// </summary>
    public void SetConnectionString(string value) {
      if (string.IsNullOrEmpty(value)) {
        // GetDefaultConnectionString reads Offline at the time of the call; on a new instance that
        // gives "Offline=False", which then goes through the normal parse path like any other
        // text.
        this.ConnectionString = this.GetDefaultConnectionString();
      } else {
        // The base ConnectionString setter parses the text and assigns each key/value pair through
        // the overridden indexer, so every pair has to pass the check in its setter.
        this.ConnectionString = value;
      }
    }

    ///<summary>
    ///Creates the default connection string.
    ///<para>Offline={0}</para>
    ///</summary>
    public string GetDefaultConnectionString() {
      // A bool formats through its ToString, so this gives "Offline=False" by default, or
      // "Offline=True" if Offline was set to true beforehand.
      string connectionString = String.Format(
        "Offline={0}",
        this.Offline
      );
      return connectionString;
    }


    ///<summary>
    ///The format aggregate or collection columns should return in.
    ///</summary>
    [Category("Misc")]
    [TypeConverter(typeof(OptionListConverter))]
    [AllowedValues("JSON,XML")]
    [Description("The format aggregate or collection columns should return in.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Aggregate Format")]
    [DefaultValue("JSON")]
    public string AggregateFormat {
      // Returns the typed field, not the base dictionary entry; the two agree because the setter
      // below always writes both.
      get {
        return this.aggregateFormat;
      }
      // Any string is stored as given: the AllowedValues list on this property is not consulted in
      // the setter. Setting "XML" leaves the field at "XML" and the base entry "Aggregate Format"
      // at "XML", so the pair shows up in ConnectionString.
      set {
        this.aggregateFormat = value;
        this.SetBaseValue("Aggregate Format", value);
      }
    }
    ///<summary>
    ///The name or Id of a page to authenticate as when making requests to Facebook.
    ///</summary>
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The name or Id of a page to authenticate as when making requests to Facebook.")]
    [DisplayName("Authenticate As Page")]
    public string AuthenticateAsPage {
      get {
        return this.authenticateAsPage;
      }
      // The keyword passed to SetBaseValue is the same text as the DisplayName attribute; the
      // indexer, Keys and Remove all depend on that exact spelling.
      set {
        this.authenticateAsPage = value;
        this.SetBaseValue("Authenticate As Page", value);
      }
    }
    ///<summary>
    ///The AutoCache property controls automatic caching of data.
    ///</summary>
    [DisplayName("Auto Cache")]
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("Caching")]
    public bool AutoCache {
      get {
        return this.autoCache;
      }
      // A bool goes into the base dictionary as text, so true is stored as "True" and false as
      // "False".
      set {
        this.autoCache = value;
        this.SetBaseValue("Auto Cache", value);
      }
    }
    ///<summary>
    ///The connection string for the cache database.
    ///</summary>
    [DefaultValue("")]
    [Description("The connection string for the cache database.")]
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get {
        return this.cacheConnection;
      }
      set {
        // A nested connection string is kept here as one opaque value; this class does not parse
        // it.
        this.cacheConnection = value;
        this.SetBaseValue("Cache Connection", value);
      }
    }
    ///<summary>
    ///Specifies the path to the cache when caching to a file.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DefaultValue("")]
    [Category("Caching")]
    public string CacheLocation {
      get {
        return this.cacheLocation;
      }
      set {
        this.cacheLocation = value;
        this.SetBaseValue("Cache Location", value);
      }
    }
    ///<summary>
    ///Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    ///</summary>
    [DisplayName("Cache Metadata")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    public bool CacheMetadata {
      get {
        return this.cacheMetadata;
      }
      set {
        // Changing this flag does not by itself change CacheConnection or CacheLocation; each
        // setting is stored on its own.
        this.cacheMetadata = value;
        this.SetBaseValue("Cache Metadata", value);
      }
    }
    ///<summary>
    ///A password, if authentication is required to connect through a firewall.
    ///</summary>
    [Description("A password, if authentication is required to connect through a firewall.")]
    [DefaultValue("")]
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string FirewallPassword {
      get {
        return this.firewallPassword;
      }
      set {
        // PasswordPropertyText only masks the value in a property grid; the setter still writes
        // the plain text into the base dictionary, so it appears in ConnectionString.
        this.firewallPassword = value;
        this.SetBaseValue("Firewall Password", value);
      }
    }
    ///<summary>
    ///The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    ///</summary>
    [DefaultValue("")]
    [DisplayName("Firewall Port")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    public string FirewallPort {
      get {
        return this.firewallPort;
      }
      set {
        // Kept as a string, so "8080" and non-numeric text are both accepted without any check
        // here.
        this.firewallPort = value;
        this.SetBaseValue("Firewall Port", value);
      }
    }
    ///<summary>
    ///Specify a firewall name or IP address to authenticate requested connections, if necessary.
    ///</summary>
    [DefaultValue("")]
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    public string FirewallServer {
      get {
        return this.firewallServer;
      }
      set {
        this.firewallServer = value;
        this.SetBaseValue("Firewall Server", value);
      }
    }
    ///<summary>
    ///The type of firewall to connect through.
    ///</summary>
    [DefaultValue("NONE")]
    [AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DisplayName("Firewall Type")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The type of firewall to connect through.")]
    [TypeConverter(typeof(OptionListConverter))]
    [Category("Firewall")]
    public string FirewallType {
      get {
        return this.firewallType;
      }
      set {
        // As with AggregateFormat, the value is not checked against the AllowedValues list; Clear
        // and Remove put back "NONE".
        this.firewallType = value;
        this.SetBaseValue("Firewall Type", value);
      }
    }
    ///<summary>
    ///The user name to authenticate with the firewall.
    ///</summary>
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    [Description("The user name to authenticate with the firewall.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get {
        return this.firewallUser;
      }
      set {
        this.firewallUser = value;
        this.SetBaseValue("Firewall User", value);
      }
    }
    ///<summary>
    ///Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    ///</summary>
    [Category("")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Include Dual Table")]
    public bool IncludeDualTable {
      get {
        return this.includeDualTable;
      }
      set {
        this.includeDualTable = value;
        // Stored as "True" or "False"; Clear and Remove reset the field to false.
        this.SetBaseValue("Include Dual Table", value);
      }
    }
    ///<summary>
    ///The maximum length of a primary key column.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum length of a primary key column.")]
    [DefaultValue("255")]
    [Category("")]
    [DisplayName("Limit Key Size")]
    public string LimitKeySize {
      get {
        return this.limitKeySize;
      }
      set {
        this.limitKeySize = value;
        // The primary key length stays text, so "255" and "0" are stored unchanged and never
        // parsed.
        this.SetBaseValue("Limit Key Size", value);
      }
    }
    ///<summary>
    ///A path to the directory that contains the schema files defining tables, views, and stored procedures.
    ///</summary>
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("")]
    [DisplayName("Location")]
    public string Location {
      get {
        return this.location;
      }
      set {
        // Here the keyword "Location" is also the property name, unlike the spaced keywords of
        // most other properties.
        this.location = value;
        this.SetBaseValue("Location", value);
      }
    }
    ///<summary>
    ///A path to the log file.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Logging")]
    [Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("A path to the log file.")]
    [DisplayName("Logfile")]
    public string Logfile {
      get {
        return this.logfile;
      }
      set {
        this.logfile = value;
        // Only the path text is stored; no file is opened or checked here.
        this.SetBaseValue("Logfile", value);
      }
    }
    ///<summary>
    ///This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    ///</summary>
    [Category("")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Map To Int")]
    public bool MapToInt {
      get {
        return this.mapToInt;
      }
      set {
        this.mapToInt = value;
        // Default false; the description text and the Clear value agree on that.
        this.SetBaseValue("Map To Int", value);
      }
    }
    ///<summary>
    ///This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    ///</summary>
    [DefaultValue("-1")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Map To Long Varchar")]
    [Category("")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    public string MapToLongVarchar {
      get {
        return this.mapToLongVarchar;
      }
      set {
        // The default "-1" is kept as a string, and Remove puts the same string back.
        this.mapToLongVarchar = value;
        this.SetBaseValue("Map To Long Varchar", value);
      }
    }
    ///<summary>
    ///This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    ///</summary>
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public bool MapToWVarchar {
      get {
        return this.mapToWVarchar;
      }
      set {
        // One of two bool settings whose default is true (the other is ProxyAutoDetect); Clear and
        // Remove set it back to true, not false.
        this.mapToWVarchar = value;
        this.SetBaseValue("Map To WVarchar", value);
      }
    }
    ///<summary>
    ///The maximum column size.
    ///</summary>
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("16000")]
    [Description("The maximum column size.")]
    [Category("")]
    public string MaximumColumnSize {
      get {
        return this.maximumColumnSize;
      }
      set {
        // The default "16000" is text; any other string is accepted unchanged.
        this.maximumColumnSize = value;
        this.SetBaseValue("Maximum Column Size", value);
      }
    }
    ///<summary>
    ///A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    ///</summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DisplayName("Max Log File Size")]
    [Category("Logging")]
    public string MaxLogFileSize {
      get {
        return this.maxLogFileSize;
      }
      set {
        // Values like "10MB" keep their unit suffix because the field is a plain string.
        this.maxLogFileSize = value;
        this.SetBaseValue("Max Log File Size", value);
      }
    }
    ///<summary>
    ///The OAuth callback URL to return to when authenticating. Set this property to the App Domain or Site URL property on Facebook.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The OAuth callback URL to return to when authenticating. Set this property to the App Domain or Site URL property on Facebook.")]
    [DisplayName("OAuth Callback URL")]
    [DefaultValue("")]
    [Category("OAuth")]
    public string OAuthCallbackUrl {
      get {
        return this.oauthCallbackUrl;
      }
      set {
        // Stored under "OAuth Callback URL", with URL in capitals, which Keys and Remove spell the
        // same way.
        this.oauthCallbackUrl = value;
        this.SetBaseValue("OAuth Callback URL", value);
      }
    }
    ///<summary>
    ///The client Id assigned when you register your application with an OAuth authorization server.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [DisplayName("OAuth Client Id")]
    public string OAuthClientId {
      get {
        return this.oauthClientId;
      }
      set {
        this.oauthClientId = value;
        this.SetBaseValue("OAuth Client Id", value);
      }
    }
    ///<summary>
    ///The client secret assigned when you register your application with an OAuth authorization server.
    ///</summary>
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DisplayName("OAuth Client Secret")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("OAuth")]
    public string OAuthClientSecret {
      get {
        return this.oauthClientSecret;
      }
      set {
        this.oauthClientSecret = value;
        // Written into the base dictionary in plain text like every other setting, so it is part
        // of ConnectionString.
        this.SetBaseValue("OAuth Client Secret", value);
      }
    }
    ///<summary>
    ///Use offline mode to get the data from the cache instead of the live source.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    public bool Offline {
      get {
        return this.offline;
      }
      set {
        // This is the one key that GetDefaultConnectionString emits, so after the default path the
        // base dictionary holds only this keyword.
        this.offline = value;
        this.SetBaseValue("Offline", value);
      }
    }
    ///<summary>
    ///The other parameters necessary to connect to a data source, such as username and password, when applicable.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Other")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [Category("")]
    [DefaultValue("")]
    public string Other {
      get {
        return this.other;
      }
      set {
        this.other = value;
        // Free-form text; this class does not split it into further settings.
        this.SetBaseValue("Other", value);
      }
    }
    ///<summary>
    ///The permissions to use when authenticating to Facebook.
    ///</summary>
    [Description("The permissions to use when authenticating to Facebook.")]
    [DisplayName("Permissions")]
    [DefaultValue("All")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Permissions {
      get {
        return this.permissions;
      }
      set {
        // Default "All", which both Clear and Remove restore.
        this.permissions = value;
        this.SetBaseValue("Permissions", value);
      }
    }
    ///<summary>
    ///The proxy server authorization scheme (default: BASIC).
    ///</summary>
    [DefaultValue("")]
    [AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DisplayName("Proxy Auth Scheme")]
    [TypeConverter(typeof(OptionListConverter))]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    public string ProxyAuthScheme {
      get {
        return this.proxyAuthScheme;
      }
      set {
        // Default is the empty string, both in the DefaultValue attribute and in Clear; no value
        // is filled in here when it is left empty.
        this.proxyAuthScheme = value;
        this.SetBaseValue("Proxy Auth Scheme", value);
      }
    }
    ///<summary>
    ///This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    ///</summary>
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [DefaultValue(true)]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Auto Detect")]
    public bool ProxyAutoDetect {
      get {
        return this.proxyAutoDetect;
      }
      set {
        // Default true, like MapToWVarchar; Remove resets the field to true when the keyword
        // leaves the base dictionary.
        this.proxyAutoDetect = value;
        this.SetBaseValue("Proxy Auto Detect", value);
      }
    }
    ///<summary>
    ///A password, if authenticating with a proxy server.
    ///</summary>
    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A password, if authenticating with a proxy server.")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string ProxyPassword {
      get {
        return this.proxyPassword;
      }
      set {
        this.proxyPassword = value;
        // Masked only in a property grid; the base dictionary keeps the plain value.
        this.SetBaseValue("Proxy Password", value);
      }
    }
    ///<summary>
    ///The TCP port for the proxy ProxyServer (default: 80).
    ///</summary>
    [DisplayName("Proxy Port")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [Category("Proxy")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPort {
      get {
        return this.proxyPort;
      }
      set {
        this.proxyPort = value;
        // Stored as a string with default "", so no port number is supplied when it is unset.
        this.SetBaseValue("Proxy Port", value);
      }
    }
    ///<summary>
    ///If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    ///</summary>
    [DisplayName("Proxy Server")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [Category("Proxy")]
    public string ProxyServer {
      get {
        return this.proxyServer;
      }
      set {
        this.proxyServer = value;
        this.SetBaseValue("Proxy Server", value);
      }
    }
    ///<summary>
    ///The SSL type to use when connecting to the proxy server (default: AUTO).
    ///</summary>
    [TypeConverter(typeof(OptionListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [Category("Proxy")]
    [DefaultValue("")]
    [DisplayName("Proxy SSL Type")]
    public string ProxySslType {
      get {
        return this.proxySslType;
      }
      set {
        // Keyword "Proxy SSL Type" with SSL in capitals; the value is not checked against the
        // AllowedValues list.
        this.proxySslType = value;
        this.SetBaseValue("Proxy SSL Type", value);
      }
    }
    ///<summary>
    ///A user name, if authentication is to be used for the proxy.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy User")]
    [DefaultValue("")]
    [Category("Proxy")]
    [Description("A user name, if authentication is to be used for the proxy.")]
    public string ProxyUser {
      get {
        return this.proxyUser;
      }
      set {
        this.proxyUser = value;
        this.SetBaseValue("Proxy User", value);
      }
    }
    ///<summary>
    ///Indicates whether or not to include pseudo columns as columns to the table.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Pseudo Columns")]
    [Category("")]
    [DefaultValue("")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    public string PseudoColumns {
      get {
        return this.pseudoColumns;
      }
      set {
        this.pseudoColumns = value;
        this.SetBaseValue("Pseudo Columns", value);
      }
    }
    ///<summary>
    ///The time duration, in seconds, for which the in-memory cached data is reused.
    ///</summary>
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DisplayName("Query Cache")]
    [DefaultValue("")]
    public string QueryCache {
      get {
        return this.queryCache;
      }
      set {
        this.queryCache = value;
        // Seconds are kept as text; an empty string is the default and is stored as is.
        this.SetBaseValue("Query Cache", value);
      }
    }
    ///<summary>
    ///You can use this property to enforce read-only access to Facebook from the provider.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to Facebook from the provider.")]
    public bool ReadOnly {
      get {
        return this.readOnly;
      }
      set {
        this.readOnly = value;
        // The keyword is "Readonly", so code that reads this setting through the indexer must use
        // that spelling.
        this.SetBaseValue("Readonly", value);
      }
    }
    ///<summary>
    ///The runtime key used for licensing.
    ///</summary>
    [Description("The runtime key used for licensing.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [DisplayName("RTK")]
    public string RuntimeKey {
      get {
        return this.runtimeKey;
      }
      set {
        this.runtimeKey = value;
        // Mirrored under "RTK", so the connection string holds "RTK=..." rather than the property
        // name.
        this.SetBaseValue("RTK", value);
      }
    }
    ///<summary>
    ///Default SearchTerms if none are specified. Used for some tables, such as Users, where SearchTerms may be specified.
    ///</summary>
    [DisplayName("Search Terms")]
    [Category("Misc")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Default SearchTerms if none are specified. Used for some tables, such as Users, where SearchTerms may be specified.")]
    [DefaultValue("")]
    public string SearchTerms {
      get {
        return this.searchTerms;
      }
      set {
        this.searchTerms = value;
        this.SetBaseValue("Search Terms", value);
      }
    }
    ///<summary>
    ///The certificate to be accepted from the server when connecting using SSL.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [DisplayName("SSL Cert")]
    public string SslCert {
      get {
        return this.sslCert;
      }
      set {
        this.sslCert = value;
        // The MultilineStringEditor lets a grid user paste multi-line certificate text; it is
        // stored exactly as given.
        this.SetBaseValue("SSL Cert", value);
      }
    }
    ///<summary>
    ///Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    ///</summary>
    [Category("Schema")]
    [DisplayName("Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    public string Tables {
      get {
        return this.tables;
      }
      set {
        this.tables = value;
        // The comma-separated list is stored as one string; it is not split here.
        this.SetBaseValue("Tables", value);
      }
    }
    ///<summary>
    ///A default target if none is specified. Used for some tables, such as Comments, where a target may be specified.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("A default target if none is specified. Used for some tables, such as Comments, where a target may be specified.")]
    [Category("Misc")]
    [DisplayName("Target")]
    public string Target {
      get {
        return this.target;
      }
      set {
        this.target = value;
        this.SetBaseValue("Target", value);
      }
    }
    ///<summary>
    ///The value in seconds until the timeout error is thrown, canceling the operation.
    ///</summary>
    [Category("")]
    [DefaultValue("60")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [DisplayName("Timeout")]
    public string Timeout {
      get {
        return this.timeout;
      }
      set {
        this.timeout = value;
        // The default "60" is text; Clear and Remove restore the same string.
        this.SetBaseValue("Timeout", value);
      }
    }
    ///<summary>
    ///Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    ///</summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DefaultValue(false)]
    [DisplayName("Upper Case Identifiers")]
    public bool UpperCaseIdentifiers {
      get {
        return this.upperCaseIdentifiers;
      }
      set {
        this.upperCaseIdentifiers = value;
        this.SetBaseValue("Upper Case Identifiers", value);
      }
    }
    ///<summary>
    ///The verbosity level that determines the amount of detail included in the log file.
    ///</summary>
    [Category("Logging")]
    [DefaultValue("1")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    public string Verbosity {
      get {
        return this.verbosity;
      }
      set {
        this.verbosity = value;
        // Verbosity is text with default "1"; no range is enforced here.
        this.SetBaseValue("Verbosity", value);
      }
    }
    ///<summary>
    ///The Facebook Graph API version to use.
    ///</summary>
    [DisplayName("Version")]
    [DefaultValue("2.5")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [Description("The Facebook Graph API version to use.")]
    public string Version {
      get {
        return this.version;
      }
      set {
        this.version = value;
        // DefaultProperty on the class names this property, so a property grid selects it first;
        // its default is "2.5".
        this.SetBaseValue("Version", value);
      }
    }

    #endregion

    #region Indexers
    /// <summary>
    /// DefaultMember("Item") on the class names this indexer. Both accessors report an unknown
    /// keyword with the same ArgumentException.
    /// </summary>
    public override object this[string keyword] {
      get {
        Object value = null;
        // Whatever TryGetValue reports found is returned as is; entries that setters wrote are
        // strings made by SetBaseValue.
        if (this.TryGetValue(keyword, out value)) {
          return value;
        } else {
          // A keyword that isn't found gives an ArgumentException whose message names the keyword.
          throw this.CreateUnsupportedKeywordException(keyword);
        }
      }
      set {
        // E receives both keyword and value; a false result becomes an exception, so the
        // ConnectionString setter fails on the first pair that E refuses.
        if (!this.E(keyword, value)) {
          throw this.CreateUnsupportedKeywordException(keyword);
        }
      }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Also runs from the constructor before any text is parsed.
    /// </summary>
    public override void Clear() {
      // base.Clear empties the dictionary, and the defaults below go straight into the fields, not
      // through the setters, so they don't appear in ConnectionString. After Clear, Timeout
      // returns "60" while the text holds no Timeout pair.
      base.Clear();
      this.aggregateFormat = "JSON";
      this.authenticateAsPage = "";
      this.autoCache = false;
      this.cacheConnection = "";
      this.cacheLocation = "";
      this.cacheMetadata = false;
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
      this.oauthCallbackUrl = "";
      this.oauthClientId = "";
      this.oauthClientSecret = "";
      this.offline = false;
      this.other = "";
      this.permissions = "All";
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
      this.searchTerms = "";
      this.sslCert = "";
      this.tables = "";
      this.target = "";
      this.timeout = "60";
      this.upperCaseIdentifiers = false;
      this.verbosity = "1";
      this.version = "2.5";
      // Drops the extra-settings dictionary; the next GetExtraSettings call creates a new empty
      // one.
      this.extraSettings = null;
    }

    /// <summary>
    /// Lists all 45 keywords in the order of the fields, whether or not a value is set.
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
        if (this.keys == null) {
          List<string> list = new List<string>();
          list.Add("Aggregate Format");
          list.Add("Authenticate As Page");
          list.Add("Auto Cache");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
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
          list.Add("OAuth Callback URL");
          list.Add("OAuth Client Id");
          list.Add("OAuth Client Secret");
          list.Add("Offline");
          list.Add("Other");
          list.Add("Permissions");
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
          list.Add("Search Terms");
          list.Add("SSL Cert");
          list.Add("Tables");
          list.Add("Target");
          list.Add("Timeout");
          list.Add("Upper Case Identifiers");
          list.Add("Verbosity");
          list.Add("Version");
          // The list is copied to an array and wrapped read-only, so callers can't add or remove
          // keywords; the result is cached in keys.
          this.keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>((IList<string>)list.ToArray());
        }
        return this.keys;
      }
    }

    /// <summary>
    /// Each test requires both a keyword match and a successful base.Remove before the field is
    /// reset; the base entry is removed first and the field follows.
    /// </summary>
    public override bool Remove(string keyword) {
      // If the keyword matches but the base dictionary holds no such entry, base.Remove returns
      // false; the following tests don't match either, so the method returns false and the field
      // keeps its value.
      if (keywordComparer.Compare(keyword, "Aggregate Format") == 0 &&
        base.Remove(keyword)) {
        this.aggregateFormat = "JSON";
        return true;
      }
      // The same pattern repeats for all 45 keywords, and each branch restores the value that
      // Clear also assigns.
      if (keywordComparer.Compare(keyword, "Authenticate As Page") == 0 &&
        base.Remove(keyword)) {
        this.authenticateAsPage = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Auto Cache") == 0 &&
        base.Remove(keyword)) {
        this.autoCache = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Cache Connection") == 0 &&
        base.Remove(keyword)) {
        this.cacheConnection = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Cache Location") == 0 &&
        base.Remove(keyword)) {
        this.cacheLocation = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Cache Metadata") == 0 &&
        base.Remove(keyword)) {
        this.cacheMetadata = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Password") == 0 &&
        base.Remove(keyword)) {
        this.firewallPassword = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Port") == 0 &&
        base.Remove(keyword)) {
        this.firewallPort = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Server") == 0 &&
        base.Remove(keyword)) {
        this.firewallServer = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Type") == 0 &&
        base.Remove(keyword)) {
        this.firewallType = "NONE";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall User") == 0 &&
        base.Remove(keyword)) {
        this.firewallUser = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Include Dual Table") == 0 &&
        base.Remove(keyword)) {
        this.includeDualTable = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Limit Key Size") == 0 &&
        base.Remove(keyword)) {
        this.limitKeySize = "255";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Location") == 0 &&
        base.Remove(keyword)) {
        this.location = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Logfile") == 0 &&
        base.Remove(keyword)) {
        this.logfile = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Map To Int") == 0 &&
        base.Remove(keyword)) {
        this.mapToInt = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Map To Long Varchar") == 0 &&
        base.Remove(keyword)) {
        this.mapToLongVarchar = "-1";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Map To WVarchar") == 0 &&
        base.Remove(keyword)) {
        // Unlike most bool settings, removing "Map To WVarchar" restores true.
        this.mapToWVarchar = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Maximum Column Size") == 0 &&
        base.Remove(keyword)) {
        this.maximumColumnSize = "16000";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Max Log File Size") == 0 &&
        base.Remove(keyword)) {
        this.maxLogFileSize = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "OAuth Callback URL") == 0 &&
        base.Remove(keyword)) {
        this.oauthCallbackUrl = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "OAuth Client Id") == 0 &&
        base.Remove(keyword)) {
        this.oauthClientId = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "OAuth Client Secret") == 0 &&
        base.Remove(keyword)) {
        this.oauthClientSecret = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Offline") == 0 &&
        base.Remove(keyword)) {
        this.offline = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Other") == 0 &&
        base.Remove(keyword)) {
        this.other = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Permissions") == 0 &&
        base.Remove(keyword)) {
        this.permissions = "All";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Auth Scheme") == 0 &&
        base.Remove(keyword)) {
        this.proxyAuthScheme = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Auto Detect") == 0 &&
        base.Remove(keyword)) {
        // Removing "Proxy Auto Detect" also restores true, the default from Clear.
        this.proxyAutoDetect = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Password") == 0 &&
        base.Remove(keyword)) {
        this.proxyPassword = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Port") == 0 &&
        base.Remove(keyword)) {
        this.proxyPort = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Server") == 0 &&
        base.Remove(keyword)) {
        this.proxyServer = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy SSL Type") == 0 &&
        base.Remove(keyword)) {
        this.proxySslType = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy User") == 0 &&
        base.Remove(keyword)) {
        this.proxyUser = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Pseudo Columns") == 0 &&
        base.Remove(keyword)) {
        this.pseudoColumns = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Query Cache") == 0 &&
        base.Remove(keyword)) {
        this.queryCache = "";
        return true;
      }
      // Matches "Readonly", the stored keyword, not the property name "ReadOnly".
      if (keywordComparer.Compare(keyword, "Readonly") == 0 &&
        base.Remove(keyword)) {
        this.readOnly = false;
        return true;
      }
      // Removal goes through the short keyword "RTK".
      if (keywordComparer.Compare(keyword, "RTK") == 0 &&
        base.Remove(keyword)) {
        this.runtimeKey = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Search Terms") == 0 &&
        base.Remove(keyword)) {
        this.searchTerms = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "SSL Cert") == 0 &&
        base.Remove(keyword)) {
        this.sslCert = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Tables") == 0 &&
        base.Remove(keyword)) {
        this.tables = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Target") == 0 &&
        base.Remove(keyword)) {
        this.target = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Timeout") == 0 &&
        base.Remove(keyword)) {
        this.timeout = "60";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Upper Case Identifiers") == 0 &&
        base.Remove(keyword)) {
        this.upperCaseIdentifiers = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Verbosity") == 0 &&
        base.Remove(keyword)) {
        this.verbosity = "1";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Version") == 0 &&
        base.Remove(keyword)) {
        this.version = "2.5";
        return true;
      }
      // An unknown keyword, or a known one with no base entry, returns false and throws nothing,
      // unlike the indexer.
      return false;
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Builds the exception without throwing it; the indexer throws it, so the stack trace starts
    /// at the indexer.
    /// </summary>
    private Exception CreateUnsupportedKeywordException(string key) {
      // The message template is passed to StringFormatter.r together with the keyword, as in
      // "Keyword not supported: 'Foo'".
      return new ArgumentException(StringFormatter.r("Keyword not supported: '{0}'", key));
    }

    /// <summary>
    /// Convert.ToString(object) turns true into "True" and null into "", so a null string property
    /// still leaves an entry holding "".
    /// </summary>
    private void SetBaseValue(string keyword, object value) {
      // Writes through base[...] rather than this[...], so the value skips the overridden indexer
      // and E and cannot re-enter the property setters.
      base[keyword] = Convert.ToString(value);
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Lazy: the first call creates the dictionary and later calls return that same object until
    /// Clear sets it back to null.
    /// </summary>
    internal Dictionary<string, string> GetExtraSettings() {
      if (this.extraSettings == null) {
        this.extraSettings = new Dictionary<string, string>();
      }
      return this.extraSettings;
    }
    /// <summary>
    /// Built once per instance and then reused; later calls don't re-read the registry value.
    /// </summary>
    private List<string> GetUndocumentedProperties() {
      if (this.undocumentedProperties == null) {
        // Starts from the 22 built-in names, which are already lowercase and contain no spaces.
        this.undocumentedProperties = GetBuiltInUndocumentedProperties();
        // If the value read for "UndocumentedProperties" is null or empty, the list keeps only the
        // built-in names.
        String undocumentedPropertyList = OperationRegistry.ConnectionSettings.q("UndocumentedProperties");
        if (!String.IsNullOrEmpty(undocumentedPropertyList)) {
          String[] undocumentedArray = StringHelper.t(undocumentedPropertyList, true, ",");
          for (int i = 0; i < undocumentedArray.Length; i++) {
            String s = undocumentedArray[i];
            // Each piece is lowercased and stripped of all whitespace, so "Max Precision " becomes
            // "maxprecision", the same form as the built-in names. Duplicates are not removed.
            string c = Regex.Replace(s.ToLower(), @"\s+", string.Empty);
            this.undocumentedProperties.Add(c);
          }
        }
      }
      return this.undocumentedProperties;
    }

    /// <summary>
    /// Static and returns a new list on each call, so names added to one instance's list don't
    /// reach other instances.
    /// </summary>
    private static List<string> GetBuiltInUndocumentedProperties() {
      List<string> list = new List<string>(new string[] {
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
      // The caller takes ownership of this list and appends the names read from configuration to
      // it.
      return list;
    }

    #endregion
  }
}
