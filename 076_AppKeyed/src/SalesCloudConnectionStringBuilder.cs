/*
 * Holds the typed settings of a connection string: each of the 41 keywords listed by Keys has a
 * backing field and a property. The property's setter updates the field and then writes the
 * value's string form into the base DbConnectionStringBuilder under a spaced display-name key.
 * Construction clears every field to its default and then parses the given text. That parsing
 * reads the text pair by pair, rebuilds it through a composer, and hands the result to the base
 * class. Clear and Remove keep the fields in step with the base entries, restoring the same
 * defaults the DefaultValue attributes declare. The indexer throws ArgumentException for keywords
 * it cannot get or set, and two lazily built collections hold extra options and additional keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data.Common;

namespace App.Keyed {
  /// <summary>
  /// A builder object that exposes typed properties for all supported connection string properties.
  /// </summary>
    [TypeConverter(typeof(SortedPropertiesConverter))]
    [DefaultProperty("HostURL")]
  internal partial class SalesCloudConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// A builder object that exposes typed properties for all supported connection string properties.
    /// </summary>
    public SalesCloudConnectionStringBuilder() : this(String.Empty) {
    }

    /// <summary>
    /// Built on the first call to GetAdditionalKeys and reused afterwards. Clear does not reset it,
    /// so the defaults and the provider setting are read at most once per instance.
    /// </summary>
    List<String> additionalKeys;
    /// <summary>
    /// Created on demand by GetOptions. Clear sets it back to null, so entries gathered before a
    /// Clear are dropped and the next GetOptions call starts from an empty dictionary.
    /// </summary>
    Dictionary<String,String> options;
    /// <summary>
    /// Cache for the Keys property. It is null until Keys is first read, then holds a read-only
    /// collection that later reads share and that Clear never resets.
    /// </summary>
    System.Collections.ObjectModel.ReadOnlyCollection<string> keywords = null;

    /// <summary>
    /// Case-insensitive ordinal comparison used by Remove, so "proxy port" and "Proxy Port" select
    /// the same field. StringComparer.Compare also accepts null without throwing.
    /// </summary>
    private System.StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;


    /// <summary>
    /// Populates a builder object with the given connection string.
    /// </summary>
    /// <param name="strConn">The connection string.</param>
    public SalesCloudConnectionStringBuilder(string strConn) {
      // Clear runs before parsing so every backing field starts at its declared default. The field
      // initializers, keyComparer among them, have already run by the time this body executes.
      Clear();
      // For the parameterless constructor the text is String.Empty, which takes the early-return
      // branch and leaves the builder in its cleared state.
      ParseConnectionString(strConn);
    }

      /// <summary>
      /// Sets the ConnectionString, and inits builder.
      /// </summary>
      /// <param name="connectionString">Connection string.</param>
    public void ParseConnectionString(string connectionString) {
        // Null and empty text bypass the reader and go straight to the base setter, so no pair
        // parsing happens for them.
        if (string.IsNullOrEmpty(connectionString)) {
                base.ConnectionString = connectionString;
                return;
        }
        // The reader hands out one key/value pair per GetNextPair call. Each pair is appended to
        // the composer in the order it was read.
        XmlDataProvider.ConnectionStringReader strconnParser = new XmlDataProvider.ConnectionStringReader(connectionString);
        XmlDataProvider.ConnectionStringComposer json = new XmlDataProvider.ConnectionStringComposer();
        XmlDataProvider.ConnectionStringPair q;
        // The assignment inside the condition both fetches the next pair and ends the loop when
        // the reader returns null. A text with no pairs leaves the composer empty.
        while ((q = strconnParser.GetNextPair()) != null) {
            json.Append(q.Left, q.Right);
        }
        // The composed text, not the raw input, becomes the base connection string. This method
        // itself assigns none of the typed backing fields.
        base.ConnectionString = json.GetConnectionString();
    }

      /// <summary>
      /// Every setting follows one pattern. A private field is returned by the getter, and the
      /// setter updates that field and then calls SetValue with the spaced display name, so
      /// ConnectionString reflects the change. Setting AutoCache to true stores true here and
      /// "True" under "Auto Cache".
      /// </summary>
      private bool autoCache;
    /// <summary>
    /// RefreshProperties.All asks a property grid to re-query every property after this one
    /// changes. DefaultValue(false) agrees with the value that Clear and Remove restore.
    /// </summary>
    [Description("The AutoCache property controls the automatic caching of data.")]
    [DisplayName("Auto Cache")]
    [RefreshProperties(RefreshProperties.All)]

    [DefaultValue(false)]

    [Category("Caching")]

    public bool AutoCache {
      get { return autoCache; }
      set {
        autoCache = value;
        // This key must be spelled the same as its entry in Keys and its test in Remove. Otherwise
        // Remove could not clear the base entry this setter writes.
        SetValue("Auto Cache", value);

      }
    }

      /// <summary>
      /// String settings reset to "" in Clear and Remove, matching DefaultValue(""). Assigning null
      /// stores null in the field and passes null on to SetValue.
      /// </summary>
      private string cacheConnection;
    [DefaultValue("")]
    [Description("The connection string for the cache database.")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Caching")]

    [DisplayName("Cache Connection")]

    public string CacheConnection {
      get { return cacheConnection; }
      set {
        cacheConnection = value;
        SetValue("Cache Connection", value);

      }
    }

      private string cacheLocation;

    [Category("Caching")]
       
    [RefreshProperties(RefreshProperties.All)]

    [DefaultValue("")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DisplayName("Cache Location")]

    public string CacheLocation {
      get { return cacheLocation; }
      set {
        cacheLocation = value;
        SetValue("Cache Location", value);

      }
    }

      private bool cacheMetadata;

    [Category("Caching")]
    [DefaultValue(false)]
    [DisplayName("Cache Metadata")]

    [RefreshProperties(RefreshProperties.All)]

    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]

    public bool CacheMetadata {
      get { return cacheMetadata; }
      set {
        cacheMetadata = value;
        SetValue("Cache Metadata", value);

      }
    }

      private string cacheProvider;

    [DefaultValue("")]
    [DisplayName("Cache Provider")]

    [Category("Caching")]

    [RefreshProperties(RefreshProperties.All)]

    [Description("The name of the provider to be used to cache data.")]

    public string CacheProvider {
      get { return cacheProvider; }
      set {
        cacheProvider = value;
        SetValue("Cache Provider", value);

      }
    }

      /// <summary>
      /// PasswordPropertyText(true) affects only how a property grid displays the value. The setter
      /// stores and forwards it like any other string.
      /// </summary>
      private string firewallPassword;
    [DefaultValue("")]

    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Password")]

    [PasswordPropertyText(true)]

    [Category("Firewall")]

    [Description("A password, if authentication is required to connect through a firewall.")]

    public string FirewallPassword {
      get { return firewallPassword; }
      set {
        firewallPassword = value;
        SetValue("Firewall Password", value);

      }
    }

      /// <summary>
      /// Port numbers are held as strings. Nothing in this class parses or range-checks them, so
      /// the text passes into the connection string as given.
      /// </summary>
      private string firewallPort;
    [DefaultValue("")]
    [DisplayName("Firewall Port")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Firewall")]

    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]

    public string FirewallPort {
      get { return firewallPort; }
      set {
        firewallPort = value;
        SetValue("Firewall Port", value);

      }
    }

      private string firewallServer;

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Firewall Server")]

    [Category("Firewall")]
    [DefaultValue("")]

    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    public string FirewallServer {
      get { return firewallServer; }
      set {
        firewallServer = value;
        SetValue("Firewall Server", value);

      }
    }

      /// <summary>
      /// Clear and Remove restore "NONE", matching DefaultValue. The setter itself stores whatever
      /// string it receives and does not consult the ValueList.
      /// </summary>
      private string firewallType;

    [TypeConverter(typeof(DelimitedValuesConverter))]

    [DefaultValue("NONE")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Firewall Type")]

    [Category("Firewall")]

    [Description("The type of firewall to connect through.")]
       
    [ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
        
    public string FirewallType {
      get { return firewallType; }
      set {
        firewallType = value;
        SetValue("Firewall Type", value);

      }
    }

      private string firewallUser;

    [DefaultValue("")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Firewall User")]

    [Category("Firewall")]

    [Description("The user name to authenticate with the firewall.")]

    public string FirewallUser {
      get { return firewallUser; }
      set {
        firewallUser = value;
        SetValue("Firewall User", value);

      }
    }

      /// <summary>
      /// The base key is "Host URL", with a space, while the property is HostUrl. Keys and Remove
      /// both use the spaced form.
      /// </summary>
      private string hostUrl;
    [DefaultValue("")]

    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Host URL")]

    [Category("Authentication")]
    
    [Marker]

    [Description("The URL to the Oracle Sales Cloud server used for logging in.")]

    public string HostUrl {
      get {
       return hostUrl;
}
      set {
        hostUrl = value;
        SetValue("Host URL", value);
      }
    }

      private bool includeDualTable;

    [DefaultValue(false)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("")]
       
    [DisplayName("Include Dual Table")]

    public bool IncludeDualTable {
      get { return includeDualTable; }
      set {
        includeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }

      /// <summary>
      /// Numeric defaults such as "255" here, "16000" and "60" are strings in both DefaultValue and
      /// Clear. A reset field therefore equals the attribute value without any conversion.
      /// </summary>
      private string limitKeySize;
    [DefaultValue("255")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("")]

    [DisplayName("Limit Key Size")]

    [Description("The maximum length of a primary key column.")]

    public string LimitKeySize {
      get { return limitKeySize; }
      set {
        limitKeySize = value;
        SetValue("Limit Key Size", value);

      }
    }

      private string location;
    [Category("Schema")]

    [DefaultValue("")]

    [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]

    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]

    [DisplayName("Location")]

    [RefreshProperties(RefreshProperties.All)]
    public string Location {
      get { return location; }
      set {
        location = value;
        SetValue("Location", value);

      }
    }

      /// <summary>
      /// The lowercase, space-free form "logfile" also appears in the default additional keys, as
      /// do "timeout" and "verbosity".
      /// </summary>
      private string logfile;
    [DisplayName("Logfile")]

    [RefreshProperties(RefreshProperties.All)]

    [DefaultValue("")]

    [Description("A path to the log file.")]

    [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]

    [Category("Logging")]
       
    public string Logfile {
      get { return logfile; }
      set {
        logfile = value;
        SetValue("Logfile", value);

      }
    }

      private bool mapToInt;
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]

    [DefaultValue(false)]

    [Category("")]

    [DisplayName("Map To Int")]

    [RefreshProperties(RefreshProperties.All)]
    public bool MapToInt {
      get { return mapToInt; }
      set {
        mapToInt = value;
        SetValue("Map To Int", value);

      }
    }

      /// <summary>
      /// The default "-1" is a string, and Clear and Remove restore it as text.
      /// </summary>
      private string mapToLongVarchar;
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]

    [Category("")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Map To Long Varchar")]

    [DefaultValue("-1")]
       
    public string MapToLongVarchar {
      get { return mapToLongVarchar; }
      set {
        mapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);

      }
    }

      /// <summary>
      /// This is one of three bool settings that default to true, with ProxyAutoDetect and
      /// SupportEnhancedSql. Clear and Remove restore true for them rather than false.
      /// </summary>
      private bool mapToWvarchar;

    [DefaultValue(true)]

    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]

    [RefreshProperties(RefreshProperties.All)]
       
    [DisplayName("Map To WVarchar")]

    [Category("")]
       
    public bool MapToWvarchar {
      get { return mapToWvarchar; }
      set {
        mapToWvarchar = value;
        SetValue("Map To WVarchar", value);

      }
    }

      private string maximumColumnSize;

    [DefaultValue("16000")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("")]

    [DisplayName("Maximum Column Size")]

    [Description("The maximum column size.")]

    public string MaximumColumnSize {
      get { return maximumColumnSize; }
      set {
        maximumColumnSize = value;
        SetValue("Maximum Column Size", value);

      }
    }
    /// <summary>
    /// Held exactly as given, so a value such as "10MB" stays unchanged. Nothing here converts it
    /// to a byte count.
    /// </summary>
    private string maxLogFileSize;
    [Category("Logging")]

    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]

    [DisplayName("Max Log File Size")]
       
    [RefreshProperties(RefreshProperties.All)]

    [DefaultValue("")]
    public string MaxLogFileSize {
      get { return maxLogFileSize; }
      set {
        maxLogFileSize = value;
        SetValue("Max Log File Size", value);

      }
    }

      private bool offline;

    [DefaultValue(false)]

    [DisplayName("Offline")]

    [Description("Use offline mode to get the data from the cache instead of the live source.")]

    [RefreshProperties(RefreshProperties.All)]
       
    [Category("Caching")]
       
    public bool Offline {
      get { return offline; }
      set {
        offline = value;
        SetValue("Offline", value);

      }
    }

    /// <summary>
    /// Kept as a single string. This class does not split it into separate key/value pairs.
    /// </summary>
    private string other;

    [DefaultValue("")]
    [DisplayName("Other")]

    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("")]
       
    public string Other {
      get { return other; }
      set {
        other = value;
        SetValue("Other", value);

      }
    }

      private string password;
    [DefaultValue("")]

    [Marker]

    [Category("Authentication")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Password")]

    [Description("The password of the Oracle Sales Cloud account used to authenticate to the Oracle Sales Cloud server.")]

    [PasswordPropertyText(true)]
       
    public string Password {
      get { return password; }
      set {
        password = value;
        SetValue("Password", value);

      }
    }

      /// <summary>
      /// Clear and Remove restore "BASIC". As with the other ValueList settings, the setter accepts
      /// any string.
      /// </summary>
      private string proxyAuthScheme;
    [Category("Proxy")]
    [DefaultValue("BASIC")]
    [TypeConverter(typeof(DelimitedValuesConverter))]

    [ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]

    [RefreshProperties(RefreshProperties.All)]

    [Description("The proxy server authorization scheme (default: BASIC).")]

    [DisplayName("Proxy Auth Scheme")]



    public string ProxyAuthScheme {
      get { return proxyAuthScheme; }
      set {
        proxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);

      }
    }

      private bool proxyAutoDetect;

    [DefaultValue(true)]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Proxy")]

    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]

    [DisplayName("Proxy Auto Detect")]

    public bool ProxyAutoDetect {
      get { return proxyAutoDetect; }
      set {
        proxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);

      }
    }

      private string proxyPassword;
    [DefaultValue("")]

    [DisplayName("Proxy Password")]

    [Category("Proxy")]

    [RefreshProperties(RefreshProperties.All)]

    [Description("A password, if authenticating with a proxy server.")]

    [PasswordPropertyText(true)]
       
    public string ProxyPassword {
      get { return proxyPassword; }
      set {
        proxyPassword = value;
        SetValue("Proxy Password", value);

      }
    }

      /// <summary>
      /// Clear and Remove restore "80", the same string DefaultValue declares.
      /// </summary>
      private string proxyPort;
    [DisplayName("Proxy Port")]

    [RefreshProperties(RefreshProperties.All)]

    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
       
    [Category("Proxy")]
       
    [DefaultValue("80")]

    public string ProxyPort {
      get { return proxyPort; }
      set {
        proxyPort = value;
        SetValue("Proxy Port", value);

      }
    }

      private string proxyServer;
    [DefaultValue("")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Proxy")]

    [DisplayName("Proxy Server")]

    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]

    public string ProxyServer {
      get { return proxyServer; }
      set {
        proxyServer = value;
        SetValue("Proxy Server", value);

      }
    }

      /// <summary>
      /// Clear and Remove restore "AUTO". The setter stores any string without checking it against
      /// the listed values.
      /// </summary>
      private string proxySslType;

    [DisplayName("Proxy SSL Type")]

    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]

    [DefaultValue("AUTO")]

    [TypeConverter(typeof(DelimitedValuesConverter))]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Proxy")]

    [ValueList("AUTO,ALWAYS,NEVER,TUNNEL")]
    public string ProxySslType {
      get { return proxySslType; }
      set {
        proxySslType = value;
        SetValue("Proxy SSL Type", value);

      }
    }

      private string proxyUser;
    [DefaultValue("")]

    [Category("Proxy")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Proxy User")]

    [Description("A user name, if authentication is to be used for the proxy.")]

    public string ProxyUser {
      get { return proxyUser; }
      set {
        proxyUser = value;
        SetValue("Proxy User", value);

      }
    }

      private string pseudoColumns;
    [Category("")]

    [RefreshProperties(RefreshProperties.All)]

    [DefaultValue("")]

    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]

    [DisplayName("Pseudo Columns")]
       
    public string PseudoColumns {
      get { return pseudoColumns; }
      set {
        pseudoColumns = value;
        SetValue("Pseudo Columns", value);

      }
    }

      /// <summary>
      /// A duration in seconds, held as text. The reset value is "", and nothing here converts it.
      /// </summary>
      private string queryCache;
    [DefaultValue("")]

    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Caching")]
       
    [DisplayName("Query Cache")]
       
    public string QueryCache {
      get { return queryCache; }
      set {
        queryCache = value;
        SetValue("Query Cache", value);

      }
    }

      /// <summary>
      /// The base key is "Readonly" while the property is ReadOnly. Remove matches it through
      /// keyComparer, which ignores case.
      /// </summary>
      private bool readOnly;

    [RefreshProperties(RefreshProperties.All)]

    [Category("")]

    [DefaultValue(false)]
    [Description("You can use this property to enforce read-only access to Oracle Sales Cloud from the provider.")]

    [DisplayName("Readonly")]

    public bool ReadOnly {
      get { return readOnly; }
      set {
        readOnly = value;
        SetValue("Readonly", value);

      }
    }

      private string rtk;

    [Description("The runtime key used for licensing.")]

    [Category("")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("RTK")]

    [DefaultValue("")]
       
    public string Rtk {
      get { return rtk; }
      set {
        rtk = value;
        SetValue("RTK", value);

      }
    }

    /// <summary>
    /// MultilineStringEditor lets a property grid edit the value over several lines. The setter
    /// stores the text unchanged.
    /// </summary>
    private string sslServerCert;
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]

    [DefaultValue("")]

    [DisplayName("SSL Server Cert")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]

    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    public string SslServerCert {
      get { return sslServerCert; }
      set {
        sslServerCert = value;
        SetValue("SSL Server Cert", value);

      }
    }

      private bool supportEnhancedSql;
    [Description("If set to true, the provider will cache the entire table in memory and issue the current query against the memory cache. Allows queries with aggregate functions that are otherwise unsupported. The entire memory cache is discarded after the query is executed, unlike QueryCache.")]

    [Category("")]

    [DisplayName("Support Enhanced SQL")]
       
    [DefaultValue(true)]

    [RefreshProperties(RefreshProperties.All)]
    public bool SupportEnhancedSql {
      get { return supportEnhancedSql; }
      set {
        supportEnhancedSql = value;
        SetValue("Support Enhanced SQL", value);

      }
    }
    /// <summary>
    /// Kept as one comma-separated string. This class does not split or validate the list.
    /// </summary>
    private string tables;

    [DisplayName("Tables")]
       
    [DefaultValue("")]

    [RefreshProperties(RefreshProperties.All)]

    [Category("Schema")]

    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]

    public string Tables {
      get { return tables; }
      set {
        tables = value;
        SetValue("Tables", value);

      }
    }

      /// <summary>
      /// Clear and Remove restore "60", matching DefaultValue.
      /// </summary>
      private string timeout;
    [DefaultValue("60")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]

    [RefreshProperties(RefreshProperties.All)]

    [DisplayName("Timeout")]

    [Category("")]
    public string Timeout {
      get { return timeout; }
      set {
        timeout = value;
        SetValue("Timeout", value);

      }
    }

      private bool upperCaseIdentifiers;

    [RefreshProperties(RefreshProperties.All)]

    [Category("")]

    [DefaultValue(false)]
       
    [DisplayName("Upper Case Identifiers")]
       
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
       
    public bool UpperCaseIdentifiers {
      get { return upperCaseIdentifiers; }
      set {
        upperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);

      }
    }

      private string username;
    [Marker]

    [Category("Authentication")]

    [DefaultValue("")]

    [Description("The username of the Oracle Sales Cloud account used to authenticate to the server.")]

    [DisplayName("Username")]

    [RefreshProperties(RefreshProperties.All)]
    public string Username {
      get { return username; }
      set {
        username = value;
        SetValue("Username", value);

      }
    }

      /// <summary>
      /// Clear and Remove restore "1", held as a string like the other numeric settings.
      /// </summary>
      private string verbosity;

    [RefreshProperties(RefreshProperties.All)]

    [Description("The verbosity level that determines the amount of detail included in the log file.")]
       
    [DisplayName("Verbosity")]

    [DefaultValue("1")]

    [Category("Logging")]
       
    public string Verbosity {
      get { return verbosity; }
      set {
        verbosity = value;
        SetValue("Verbosity", value);

      }
    }

    /// <summary>
    /// Gets or sets the value associated with the specified key.
    /// </summary>
    public override object this[string keyword] {
      // Lookup goes through TryGetValue. A keyword it does not find raises the ArgumentException
      // from UnsupportedKeyword instead of returning null.
      get {
        object value = null;
        if (TryGetValue(keyword, out value)) {
          return value;
        } else {
          throw UnsupportedKeyword(keyword);
        }
      }
      // Every write through this indexer goes to p. A false result from it becomes the same
      // ArgumentException the getter throws.
      set {
        if (!p(keyword, value)) {
          throw UnsupportedKeyword(keyword);
        }
      }
    }

    /// <summary>
    /// Clears the contents of the builder.
    /// </summary>
    public override void Clear() {
      // base.Clear runs first and empties the key/value store. The assignments below reset fields
      // without calling SetValue, so the getters return defaults while ConnectionString holds none
      // of them. For example, right after Clear, Timeout returns "60" but ConnectionString has no
      // Timeout entry.
      base.Clear();
      autoCache = false;
      cacheConnection = "";
      cacheLocation = "";
      cacheMetadata = false;
      cacheProvider = "";
      firewallPassword = "";
      firewallPort = "";
      firewallServer = "";
      firewallType = @"NONE";
      firewallUser = "";
      hostUrl = "";
      includeDualTable = false;
      limitKeySize = "255";
      location = "";
      logfile = "";
      mapToInt = false;
      mapToLongVarchar = "-1";
      mapToWvarchar = true;
      maximumColumnSize = "16000";
      maxLogFileSize = "";
      offline = false;
      other = "";
      password = "";
      proxyAuthScheme = "BASIC";
      proxyAutoDetect = true;
      proxyPassword = "";
      proxyPort = "80";
      proxyServer = "";
      proxySslType = "AUTO";
      proxyUser = "";
      pseudoColumns = "";
      queryCache = "";
      readOnly = false;
      rtk = "";
      sslServerCert = "";
      supportEnhancedSql = true;
      tables = "";
      timeout = "60";
      upperCaseIdentifiers = false;
      username = "";
      verbosity = "1";
      // Dropping options makes the next GetOptions call build a new empty dictionary. The
      // additionalKeys and keywords caches survive Clear.
      options = null;
    }

    /// <summary>
    /// Gets an ICollection that contains the keys in the builder.
    /// </summary>
    public override ICollection Keys {
      get {
        // The list is built once per instance. The local list shadows the field, which is reached
        // through this.keywords.
        if (this.keywords == null) {
            List<String> keywords = new List<String>();
            keywords.Add(@"Auto Cache");
            keywords.Add(@"Cache Connection");
            keywords.Add(@"Cache Location");
            keywords.Add(@"Cache Metadata");
            keywords.Add(@"Cache Provider");
            keywords.Add(@"Firewall Password");
            keywords.Add(@"Firewall Port");
            keywords.Add(@"Firewall Server");
            keywords.Add(@"Firewall Type");
            keywords.Add(@"Firewall User");
            keywords.Add(@"Host URL");
            keywords.Add(@"Include Dual Table");
            keywords.Add(@"Limit Key Size");
            keywords.Add(@"Location");
            keywords.Add(@"Logfile");
            keywords.Add(@"Map To Int");
            keywords.Add(@"Map To Long Varchar");
            keywords.Add(@"Map To WVarchar");
            keywords.Add(@"Maximum Column Size");
            keywords.Add(@"Max Log File Size");
            keywords.Add(@"Offline");
            keywords.Add(@"Other");
            keywords.Add(@"Password");
            keywords.Add(@"Proxy Auth Scheme");
            keywords.Add(@"Proxy Auto Detect");
            keywords.Add(@"Proxy Password");
            keywords.Add(@"Proxy Port");
            keywords.Add(@"Proxy Server");
            keywords.Add(@"Proxy SSL Type");
            keywords.Add(@"Proxy User");
            keywords.Add(@"Pseudo Columns");
            keywords.Add(@"Query Cache");
            keywords.Add(@"Readonly");
            keywords.Add(@"RTK");
            keywords.Add(@"SSL Server Cert");
            keywords.Add(@"Support Enhanced SQL");
            keywords.Add(@"Tables");
            keywords.Add(@"Timeout");
            keywords.Add(@"Upper Case Identifiers");
            keywords.Add(@"Username");
            keywords.Add(@"Verbosity");
            // Wrapping a copied array in ReadOnlyCollection keeps callers from adding or removing
            // keywords. The 41 names are the display names SetValue writes and Remove tests, in
            // the same order. Names from GetAdditionalKeys are not included.
            this.keywords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(keywords.ToArray());
        }
        return this.keywords;
      }
    }

    /// <summary>
    /// Removes the entry with the specified key from the DbConnectionStringBuilder instance.
    /// </summary>
    /// <param name="keyword">The key of the key/value pair to be removed from the connection string in this DbConnectionStringBuilder.</param>
    /// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
    public override bool Remove(String keyword) {
      // Each test needs both a case-insensitive name match and a successful base.Remove. Only then
      // is the field reset to its Clear default and true returned. A failed base.Remove falls
      // through to the remaining tests.
      if (this.keyComparer.Compare(keyword, @"Auto Cache") == 0 && base.Remove(keyword)) {
        autoCache = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Cache Connection") == 0 && base.Remove(keyword)) {
        cacheConnection = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Cache Location") == 0 && base.Remove(keyword)) {
        cacheLocation = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Cache Metadata") == 0 && base.Remove(keyword)) {
        cacheMetadata = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Cache Provider") == 0 && base.Remove(keyword)) {
        cacheProvider = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Firewall Password") == 0 && base.Remove(keyword)) {
        firewallPassword = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Firewall Port") == 0 && base.Remove(keyword)) {
        firewallPort = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Firewall Server") == 0 && base.Remove(keyword)) {
        firewallServer = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Firewall Type") == 0 && base.Remove(keyword)) {
        firewallType = @"NONE";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Firewall User") == 0 && base.Remove(keyword)) {
        firewallUser = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Host URL") == 0 && base.Remove(keyword)) {
        hostUrl = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Include Dual Table") == 0 && base.Remove(keyword)) {
        includeDualTable = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Limit Key Size") == 0 && base.Remove(keyword)) {
        limitKeySize = "255";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Location") == 0 && base.Remove(keyword)) {
        location = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Logfile") == 0 && base.Remove(keyword)) {
        logfile = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Map To Int") == 0 && base.Remove(keyword)) {
        mapToInt = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Map To Long Varchar") == 0 && base.Remove(keyword)) {
        mapToLongVarchar = "-1";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Map To WVarchar") == 0 && base.Remove(keyword)) {
        mapToWvarchar = true;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Maximum Column Size") == 0 && base.Remove(keyword)) {
        maximumColumnSize = "16000";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Max Log File Size") == 0 && base.Remove(keyword)) {
        maxLogFileSize = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Offline") == 0 && base.Remove(keyword)) {
        offline = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Other") == 0 && base.Remove(keyword)) {
        other = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Password") == 0 && base.Remove(keyword)) {
        password = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
        proxyAuthScheme = "BASIC";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Proxy Auto Detect") == 0 && base.Remove(keyword)) {
        proxyAutoDetect = true;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Proxy Password") == 0 && base.Remove(keyword)) {
        proxyPassword = "";
        return true;
}
      // After ProxyPort = "8080", the base holds "Proxy Port" = "8080". Remove("Proxy Port")
      // matches here, base.Remove deletes the entry, and proxyPort goes back to "80".
      if (this.keyComparer.Compare(keyword, @"Proxy Port") == 0 && base.Remove(keyword)) {
        proxyPort = "80";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Proxy Server") == 0 && base.Remove(keyword)) {
        proxyServer = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Proxy SSL Type") == 0 && base.Remove(keyword)) {
        proxySslType = "AUTO";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Proxy User") == 0 && base.Remove(keyword)) {
        proxyUser = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Pseudo Columns") == 0 && base.Remove(keyword)) {
        pseudoColumns = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Query Cache") == 0 && base.Remove(keyword)) {
        queryCache = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Readonly") == 0 && base.Remove(keyword)) {
        readOnly = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"RTK") == 0 && base.Remove(keyword)) {
        rtk = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"SSL Server Cert") == 0 && base.Remove(keyword)) {
        sslServerCert = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Support Enhanced SQL") == 0 && base.Remove(keyword)) {
        supportEnhancedSql = true;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Tables") == 0 && base.Remove(keyword)) {
        tables = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Timeout") == 0 && base.Remove(keyword)) {
        timeout = "60";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Upper Case Identifiers") == 0 && base.Remove(keyword)) {
        upperCaseIdentifiers = false;
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Username") == 0 && base.Remove(keyword)) {
        username = "";
        return true;
}
      if (this.keyComparer.Compare(keyword, @"Verbosity") == 0 && base.Remove(keyword)) {
        verbosity = "1";
        return true;
}
      // Reached for unknown keywords and for a known keyword with no base entry, in which case
      // that field is left as it is. It is also reached for null, because StringComparer orders
      // null before any string, so no test matches and base.Remove is never called.
      return false;
    }


    /// <summary>
    /// Returns the exception rather than throwing it. Callers write throw
    /// UnsupportedKeyword(keyword), so each such branch visibly ends in a throw.
    /// </summary>
    private Exception UnsupportedKeyword(String keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// Writes through base[...] and so bypasses this class's own indexer and its keyword check.
    /// Non-null values become text through Convert.ToString, so true becomes "True", while null is
    /// passed on as null.
    /// </summary>
    private void SetValue(String keyword, object value) {
      base[keyword] = ((value == null) ? null : Convert.ToString(value));
    }
    /// <summary>
    /// Returns the same dictionary on every call until Clear drops it. Callers share it and change
    /// it directly.
    /// </summary>
    internal Dictionary<String,String> GetOptions() {
      if ((options == null)) {
        options = new Dictionary<String,String>();
      }
      return options;
    }
    private List<String> GetAdditionalKeys() {
      // Only the first call does this work. Later calls return the cached list even if the
      // provider setting has changed since.
      if ((this.additionalKeys == null)) {
        this.additionalKeys = CreateDefaultAdditionalKeys();
        String setting = App.Items.ProviderSettings.p.U("AdditionalProperties");
        if (!string.IsNullOrEmpty(setting)) {
          // The resulting names are appended after the defaults, with no duplicate check. A name
          // already in the default list therefore appears twice.
          string[] names = App.Items.AttributeHelper.A(setting, true, ",");
          for (int index=0; (index < names.Length); index = (index + 1)) {
            String name = names[index];
            // Each name is lowercased and stripped of all whitespace to match the form of the
            // defaults. For example, "Max Log Size" becomes "maxlogsize".
            String key = System.Text.RegularExpressions.Regex.Replace(name.ToLower(), "\\s+", string.Empty);
            this.additionalKeys.Add(key);
          }
        }
      }
      return this.additionalKeys;
    }

    /// <summary>
    /// A new list is built on every call, so names one instance appends in GetAdditionalKeys never
    /// reach another instance's list. Every entry is already lowercase with no spaces.
    /// </summary>
    private static List<String> CreateDefaultAdditionalKeys() {
      return new List<String>(new String[] {
              "allowreadonlycolumnsinupdate",
              "cachecommandtimeout",
              "cachetransactionsize",
              "cacheoptions",
              "checkpromptmode",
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
              "oauthsettingslocation",
              "preloaddatalocation",
              "replaceinvaliddateswithnull",
              "replicateignoredeletederrors",
              "replicateinterval",
              "replicatestartdate",
              "schemacacheduration",
              "supportaccesslinkedmode",
              "timeout",
              "verbosity"});
    }
  }
}
