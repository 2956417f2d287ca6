/*
 * Exposes Elasticsearch connection settings as typed properties on top of
 * DbConnectionStringBuilder. Each value is kept twice: once in a private field that the property
 * getter returns, and once as a string in the base dictionary under its spaced display name. Every
 * property setter writes both copies through SetValue. The indexer routes names through
 * TryGetValue and TrySetValue, which strip whitespace and ignore case; names outside the
 * documented set are accepted for writing only when they appear in the undocumented list, and they
 * land in a separate dictionary. The ConnectionString getter walks Keys and emits only names
 * present in the base dictionary, while the setter re-composes the input and hands it to the base.
 * Adding a setting means keeping the field, its attributes, Clear, Keys, Remove, TryGetValue and
 * TrySetValue in agreement on name and default.
 */
using System;
using System.Data.Common;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Text;
using CodeMessages;
namespace SelneVio.Elasticsearch {
  /// <summary>
  /// The sorter type is the class-level TypeConverter, which property grids consult when they build
  /// the property list. DefaultProperty makes Server the property selected first in such a grid.
  /// </summary>
  [TypeConverter(typeof(ElasticsearchConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Server")]
  public class ElasticsearchConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Each field backs one property and is returned directly by its getter. Setters keep it in
    /// step with the base dictionary. Clear and Remove reset it to the same value its DefaultValue
    /// attribute names, without touching the base entry.
    /// </summary>
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _CacheProvider;
    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private string _FlattenArrays;
    private bool _FlattenObjects;
    private string _Location;
    private string _Logfile;
    private string _MaxLogFileSize;
    private string _MaxResults;
    private bool _Offline;
    private string _Other;
    private string _PageSize;
    private string _Password;
    private string _Port;
    private string _ProxyAuthScheme;
    private bool _ProxyAutoDetect;
    private string _ProxyPassword;
    private string _ProxyPort;
    private string _ProxyServer;
    private string _ProxySSLType;
    private string _ProxyUser;
    private string _QueryCache;
    private bool _QueryPassthrough;
    private bool _Readonly;
    private string _RowScanDepth;
    private string _ScrollDuration;
    private string _Server;
    private string _SSLClientCert;
    private string _SSLClientCertPassword;
    private string _SSLClientCertSubject;
    private string _SSLClientCertType;
    private string _SSLServerCert;
    private bool _SupportEnhancedSQL;
    private string _Tables;
    private string _Timeout;
    private string _User;
    private string _Verbosity;
    /// <summary>
    /// Holds values for accepted undocumented names, keyed by the lowercase, whitespace-free name.
    /// It is null until first use and set back to null by Clear. Its contents never reach the base
    /// dictionary or the composed ConnectionString.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Cached list of names that TrySetValue accepts beyond the documented ones. It is built once
    /// on first use and is not reset by Clear.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Delegates to the string constructor with an empty string, which takes the early-return path
    /// of the ConnectionString setter.
    /// </summary>
    public ElasticsearchConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Filled lazily by Keys and reused for the life of the instance.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparison used by Remove, TryGetValue and TrySetValue.
    /// TryGetValue does not lowercase its key, so its matches depend on this comparer ignoring
    /// case.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear runs before the string is applied because the fields otherwise start as null or false.
    /// Without it, Port would be null rather than "9200" and FlattenObjects false rather than true
    /// until something assigned them.
    /// </summary>
    public ElasticsearchConnectionStringBuilder(string connString) {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared without override, so it takes effect only when the instance is typed as this class.
    /// Through a DbConnectionStringBuilder-typed reference, the base property runs instead.
    /// </summary>
    public string ConnectionString {
      get {
        // Builds the string from Keys in their listed order. Each name is passed lowercased but
        // still spaced: "Auto Cache" becomes "auto cache", and TryGetValue later strips it to
        // "autocache" to find the property.
        XmlDataProvider.ConnectionStringComposer writer = new XmlDataProvider.ConnectionStringComposer();

        foreach (string name in Keys)
        {
          string lowerName = name.ToLowerInvariant();
          object obj = null;
          // ShouldSerialize asks the base dictionary, so only settings assigned since the last
          // Clear are written; a default such as Port "9200" that nobody set is left out. Example:
          // after Server = "es1" and AutoCache = true, the writer receives ("auto cache", "True")
          // and then ("server", "es1"), following the Keys order.
          if (ShouldSerialize(lowerName) && TryGetValue(lowerName, out obj)) {
            // Booleans read back from the indexer are boxed bools, and Convert.ToString with the
            // invariant culture turns them into "True" or "False". String settings pass through
            // unchanged.
            writer.Append(lowerName, this[lowerName] == null ? null :
              Convert.ToString(this[lowerName], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        return writer.GetConnectionString();
      }
      set {
        // A null or empty string goes straight to the base, which empties the builder and calls
        // the overridden Clear, so the fields return to their defaults as well.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }
        // Each parsed element is copied into a writer first, so the base setter receives one
        // normalized string. If a name is repeated, the reader keeps its last value.
        var connectParser = new XmlDataProvider.ConnectionStringReader(value);
        var connectBuilder = new XmlDataProvider.ConnectionStringComposer();
        XmlDataProvider.ConnectionStringPair connElem;
        // The loop ends at the first null pair. Each pair's name and value are handed to the
        // composer unchanged.
        while ((connElem = connectParser.GetNextPair()) != null) {
          connectBuilder.Append(connElem.Left, connElem.Right);
        }
        // The base setter calls Clear and then assigns each parsed pair through this class's
        // indexer, so every name passes through TrySetValue. An unknown name raises the
        // ArgumentException built by InvalidKeyword, and a bad boolean text raises a
        // FormatException.
        base.ConnectionString = connectBuilder.GetConnectionString();
      }
    }

    
            /// <summary>
            /// Boolean setting whose base entry holds "True" or "False" under "Auto Cache". False
            /// is the default in the attribute, in Clear and in Remove.
            /// </summary>
            [DefaultValue(false)]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Caching")]
    [Description("Persists the results of SELECT queries, allowing real-time reporting while online and offline use.")]
    [DisplayName("Auto Cache")]
    public bool AutoCache {
      get {return _AutoCache; }
      // Every setter follows this shape: the field first, then SetValue under the spaced display
      // name. The getter therefore reads the field, while ShouldSerialize and the composed string
      // see the base entry.
      set {_AutoCache = value;SetValue("Auto Cache", value);
        }
    }

    
    /// <summary>
    /// Reset to an empty string by Clear and Remove. A null assigned directly to the property
    /// reaches SetValue as null. Through the indexer, Convert.ToString turns null into an empty
    /// string first.
    /// </summary>
    [DisplayName("Cache Connection")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [Description("The connection string for the cache database.")]
    public string CacheConnection {
      get {return _CacheConnection; }
      set {_CacheConnection = value;SetValue("Cache Connection", value);
        }
    }

    
            /// <summary>
            /// The path is stored as an unchecked string; its empty default is kept in step by
            /// Clear and Remove.
            /// </summary>
            [DefaultValue("")]
    [DisplayName("Cache Location")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    public string CacheLocation {
      get {return _CacheLocation; }
      set {_CacheLocation = value;SetValue("Cache Location", value);
        }
    }

    
            /// <summary>
            /// When set by name, the value is read through Convert.ToBoolean, so "true" or "False"
            /// are accepted while text such as "1" or "yes" throws a FormatException out of the
            /// indexer.
            /// </summary>
            [DefaultValue(false)]
    [DisplayName("Cache Metadata")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Caching")]
    public bool CacheMetadata {
      get {return _CacheMetadata; }
      set {_CacheMetadata = value;SetValue("Cache Metadata", value);
        }
    }

    
            /// <summary>
            /// Stored as given. The getter returns the field, which Clear resets to an empty
            /// string.
            /// </summary>
            [DefaultValue("")]
    [Description("The name of the provider to be used to cache data.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Cache Provider")]
    public string CacheProvider {
      get {return _CacheProvider; }
      set {_CacheProvider = value;SetValue("Cache Provider", value);
        }
    }

    
            /// <summary>
            /// PasswordPropertyText masks the value in a property grid, but once it is assigned the
            /// composed ConnectionString writes it as plain text.
            /// </summary>
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A password, if authentication is required to connect through a firewall.")]
            [DefaultValue("")]
            [PasswordPropertyText(true)]
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    public string FirewallPassword {
      get {return _FirewallPassword; }
      set {_FirewallPassword = value;SetValue("Firewall Password", value);
        }
    }

    
    /// <summary>
    /// Kept as a string rather than a number, so no range check happens here. An empty string is
    /// the default.
    /// </summary>
    [DisplayName("Firewall Port")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
            [Category("Firewall")]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DefaultValue("")]
    public string FirewallPort {
      get {return _FirewallPort; }
      set {_FirewallPort = value;SetValue("Firewall Port", value);
        }
    }

    
    /// <summary>
    /// Empty by default. The attribute, Clear and Remove must agree on that value for a property
    /// grid to show the setting as unchanged.
    /// </summary>
    [DisplayName("Firewall Server")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [Category("Firewall")]
            [DefaultValue("")]
    public string FirewallServer {
      get {return _FirewallServer; }
      set {_FirewallServer = value;SetValue("Firewall Server", value);
        }
    }

    
            /// <summary>
            /// CandidateValue names four choices, but the setter stores any string without checking
            /// it against them. "NONE" is the default in the attribute, Clear and Remove.
            /// </summary>
            [DisplayName("Firewall Type")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverter(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [Category("Firewall")]
    [Description("The type of firewall to connect through.")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
            [DefaultValue("NONE")]
    public string FirewallType {
      get {return _FirewallType; }
      set {_FirewallType = value;SetValue("Firewall Type", value);
        }
    }

    
    /// <summary>
    /// Empty by default. It is stored under "Firewall User" in the base dictionary and found by
    /// TryGetValue as "firewalluser".
    /// </summary>
    [Category("Firewall")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The user name to authenticate with the firewall.")]
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    public string FirewallUser {
      get {return _FirewallUser; }
      set {_FirewallUser = value;SetValue("Firewall User", value);
        }
    }

    
    /// <summary>
    /// Declared as a string even though it carries a count, so "3" and "abc" are both stored
    /// unchanged. The default is an empty string.
    /// </summary>
    [DisplayName("Flatten Arrays")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
            [DefaultValue("")]
    [Category("")]
    [Description("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
    public string FlattenArrays {
      get {return _FlattenArrays; }
      set {_FlattenArrays = value;SetValue("Flatten Arrays", value);
        }
    }

    
    /// <summary>
    /// One of three boolean settings that default to true, alongside ProxyAutoDetect and
    /// SupportEnhancedSQL. Remove restores true, not false.
    /// </summary>
    [DisplayName("Flatten Objects")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("")]
    [Description("By default, nested objects are returned as strings of JSON. When FlattenObjects is set to true, object properties are flattened into columns of their own.")]
    [DefaultValue(true)]
    public bool FlattenObjects {
      get {return _FlattenObjects; }
      set {_FlattenObjects = value;SetValue("Flatten Objects", value);
        }
    }

    
            /// <summary>
            /// The FolderSelector editor is attached for design-time browsing. The stored value is
            /// the plain path string.
            /// </summary>
            [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
            [DefaultValue("")]
    [Category("Schema")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DisplayName("Location")]
    public string Location {
      get {return _Location; }
      set {_Location = value;SetValue("Location", value);
        }
    }

    
            /// <summary>
            /// The name also appears in the default undocumented list as "logfile", but TrySetValue
            /// matches this property first, so values set by name always land here.
            /// </summary>
            [DefaultValue("")]
    [Category("Logging")]
    [Description("A path to the log file.")]
          [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
            [DisplayName("Logfile")]
    public string Logfile {
      get {return _Logfile; }
      set {_Logfile = value;SetValue("Logfile", value);
        }
    }

    
            /// <summary>
            /// Stored exactly as written; nothing in this class parses the size text.
            /// </summary>
            [Category("Logging")]
            [DefaultValue("")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DisplayName("Max Log File Size")]
    public string MaxLogFileSize {
      get {return _MaxLogFileSize; }
      set {_MaxLogFileSize = value;SetValue("Max Log File Size", value);
        }
    }

    
    /// <summary>
    /// The default "10000" appears in the attribute, in Clear and in Remove. Changing one without
    /// the others would make Clear and Remove restore different values.
    /// </summary>
    [DisplayName("Max Results")]
    [Description("The maximum number of total results to return from Elasticsearch when using the default Search API.")]
    [DefaultValue("10000")]
          [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("")]
        public string MaxResults {
      get {return _MaxResults; }
      set {_MaxResults = value;SetValue("Max Results", value);
        }
    }

    
    /// <summary>
    /// Boolean with a false default. As with the other flags, the base entry holds "True" or
    /// "False" rather than a bool.
    /// </summary>
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Offline")]
            [DefaultValue(false)]
    public bool Offline {
      get {return _Offline; }
      set {_Offline = value;SetValue("Offline", value);
        }
    }

    
    /// <summary>
    /// Whatever text is assigned is kept as one value; this class does not split it into further
    /// settings.
    /// </summary>
    [Category("")]
            [DefaultValue("")]
    [DisplayName("Other")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    public string Other {
      get {return _Other; }
      set {_Other = value;SetValue("Other", value);
        }
    }

    
            /// <summary>
            /// Shares the "10000" default with MaxResults, but the two are held independently and
            /// never compared here.
            /// </summary>
            [RefreshPropertiesAttribute(RefreshProperties.All)]
            [DefaultValue("10000")]
    [Description("The number of results to return per request from Elasticsearch.")]
    [Category("")]
    [DisplayName("Page Size")]
    public string PageSize {
      get {return _PageSize; }
      set {_PageSize = value;SetValue("Page Size", value);
        }
    }

    
    /// <summary>
    /// Masked in the grid by PasswordPropertyText, though the composed string includes it once it
    /// has been assigned.
    /// </summary>
    [Category("Authentication")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The password used to authenticate to Elasticsearch.")]
    [DefaultValue("")]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    public string Password {
      get {return _Password; }
      set {_Password = value;SetValue("Password", value);
        }
    }

    
            /// <summary>
            /// A string that defaults to "9200". MyBrowsable is applied only here and on Server.
            /// </summary>
            [MyBrowsable]
            [Category("Authentication")]
    [Description("The port for the Elasticsearch REST server.")]
    [DisplayName("Port")]
            [DefaultValue("9200")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    public string Port {
      get {return _Port; }
      set {_Port = value;SetValue("Port", value);
        }
    }

    
    /// <summary>
    /// Defaults to "BASIC" in the attribute, Clear and Remove. The six candidate names are not
    /// enforced by the setter.
    /// </summary>
    [DisplayName("Proxy Auth Scheme")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [Category("Proxy")]
            [TypeConverter(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DefaultValue("BASIC")]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    public string ProxyAuthScheme {
      get {return _ProxyAuthScheme; }
      set {_ProxyAuthScheme = value;SetValue("Proxy Auth Scheme", value);
        }
    }

    
    /// <summary>
    /// Defaults to true, so a builder fresh from the constructor reports true here without any base
    /// entry for it.
    /// </summary>
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [DefaultValue(true)]
    public bool ProxyAutoDetect {
      get {return _ProxyAutoDetect; }
      set {_ProxyAutoDetect = value;SetValue("Proxy Auto Detect", value);
        }
    }

    
    /// <summary>
    /// Another masked secret, reset to an empty string by Clear and Remove.
    /// </summary>
    [DisplayName("Proxy Password")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("A password, if authenticating with a proxy server.")]
            [Category("Proxy")]
            [DefaultValue("")]
            [PasswordPropertyText(true)]
    public string ProxyPassword {
      get {return _ProxyPassword; }
      set {_ProxyPassword = value;SetValue("Proxy Password", value);
        }
    }

    
            /// <summary>
            /// The default "80" is a string. Remove restores it only when the base actually held a
            /// "Proxy Port" entry.
            /// </summary>
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("80")]
    [DisplayName("Proxy Port")]
            [Category("Proxy")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    public string ProxyPort {
      get {return _ProxyPort; }
      set {_ProxyPort = value;SetValue("Proxy Port", value);
        }
    }

    
            /// <summary>
            /// Empty by default. Like every documented setting, it can be assigned by name as
            /// "proxyserver" or "Proxy Server", because whitespace and case are ignored.
            /// </summary>
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
            [DisplayName("Proxy Server")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
            [Category("Proxy")]
    public string ProxyServer {
      get {return _ProxyServer; }
      set {_ProxyServer = value;SetValue("Proxy Server", value);
        }
    }

    
    /// <summary>
    /// Defaults to "AUTO". Four candidate names are listed, and the setter enforces none of them.
    /// </summary>
    [TypeConverter(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
            [DefaultValue("AUTO")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Proxy")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
            [DisplayName("Proxy SSL Type")]
    public string ProxySSLType {
      get {return _ProxySSLType; }
      set {_ProxySSLType = value;SetValue("Proxy SSL Type", value);
        }
    }

    
            /// <summary>
            /// Empty by default and stored as given under "Proxy User".
            /// </summary>
            [DefaultValue("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("Proxy")]
    [Description("A user name, if authentication is to be used for the proxy.")]
            [DisplayName("Proxy User")]
    public string ProxyUser {
      get {return _ProxyUser; }
      set {_ProxyUser = value;SetValue("Proxy User", value);
        }
    }

    
    /// <summary>
    /// The number of seconds is held as text. The empty default means the base has no entry until
    /// the setting is assigned.
    /// </summary>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
            [DisplayName("Query Cache")]
    [Category("Caching")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DefaultValue("")]
    public string QueryCache {
      get {return _QueryCache; }
      set {_QueryCache = value;SetValue("Query Cache", value);
        }
    }

    
    /// <summary>
    /// Boolean with a false default. When set by name it goes through Convert.ToBoolean like the
    /// other flags.
    /// </summary>
    [Category("")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("This option allows you to pass queries to Elasticsearch using Elasticsearch's Search DSL (which includes Query DSL) language.")]
    [DisplayName("Query Passthrough")]
    [DefaultValue(false)]
    public bool QueryPassthrough {
      get {return _QueryPassthrough; }
      set {_QueryPassthrough = value;SetValue("Query Passthrough", value);
        }
    }

    
    /// <summary>
    /// Only a stored flag here; nothing in this class refuses writes because of it.
    /// </summary>
    [DefaultValue(false)]
            [Category("")]
    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to Elasticsearch from the provider.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public bool Readonly {
      get {return _Readonly; }
      set {_Readonly = value;SetValue("Readonly", value);
        }
    }

    
    /// <summary>
    /// The default "100" is kept as text in the attribute, Clear and Remove.
    /// </summary>
    [Category("")]
            [DisplayName("Row Scan Depth")]
    [Description("The maximum number of rows to scan, when using QueryPassthrough , to look for the columns available in a table. Set this property to  gain more control over how the provider applies data types to collections.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("100")]
    public string RowScanDepth {
      get {return _RowScanDepth; }
      set {_RowScanDepth = value;SetValue("Row Scan Depth", value);
        }
    }

    
    /// <summary>
    /// Defaults to the string "0". The unit text is stored without being parsed.
    /// </summary>
    [Category("")]
    [Description("Specifies the time unit to use when retrieving results via the Scroll API.")]
    [DefaultValue("0")]
    [DisplayName("Scroll Duration")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    public string ScrollDuration {
      get {return _ScrollDuration; }
      set {_ScrollDuration = value;SetValue("Scroll Duration", value);
        }
    }

    
    /// <summary>
    /// The class attribute makes this the grid's default property. It stays empty until assigned.
    /// </summary>
    [Category("Authentication")]
            [DefaultValue("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
            [MyBrowsable]
    [Description("The host name or IP address of the Elasticsearch REST server.")]
    [DisplayName("Server")]
    public string Server {
      get {return _Server; }
      set {_Server = value;SetValue("Server", value);
        }
    }

    
    /// <summary>
    /// Uses a multiline editor for pasted certificate text. The value is one string that may span
    /// lines.
    /// </summary>
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
    [DisplayName("SSL Client Cert")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
            [DefaultValue("")]
            [Category("SSL")]
    public string SSLClientCert {
      get {return _SSLClientCert; }
      set {_SSLClientCert = value;SetValue("SSL Client Cert", value);
        }
    }

    
            /// <summary>
            /// Masked by PasswordPropertyText and reset to an empty string by Clear and Remove.
            /// </summary>
            [PasswordPropertyText(true)]
    [Description("The password for the TLS/SSL client certificate.")]
            [DisplayName("SSL Client Cert Password")]
            [Category("SSL")]
            [DefaultValue("")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public string SSLClientCertPassword {
      get {return _SSLClientCertPassword; }
      set {_SSLClientCertPassword = value;SetValue("SSL Client Cert Password", value);
        }
    }

    
    /// <summary>
    /// Defaults to "*" rather than an empty string, and Clear and Remove restore the asterisk too.
    /// </summary>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DisplayName("SSL Client Cert Subject")]
            [DefaultValue("*")]
            [Category("SSL")]
            [Description("The subject of the TLS/SSL client certificate.")]
    public string SSLClientCertSubject {
      get {return _SSLClientCertSubject; }
      set {_SSLClientCertSubject = value;SetValue("SSL Client Cert Subject", value);
        }
    }

    
    /// <summary>
    /// Sixteen candidate names are listed, but the setter stores any string. The default is empty,
    /// which is not one of them.
    /// </summary>
    [Category("SSL")]
    [DisplayName("SSL Client Cert Type")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
            [TypeConverter(typeof(ElasticsearchConnectionStringBuilderConverter))]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
            [DefaultValue("")]
    [Description("The type of key store containing the TLS/SSL client certificate.")]
    public string SSLClientCertType {
      get {return _SSLClientCertType; }
      set {_SSLClientCertType = value;SetValue("SSL Client Cert Type", value);
        }
    }

    
    /// <summary>
    /// Multiline text like SSLClientCert, empty by default.
    /// </summary>
    [DisplayName("SSL Server Cert")]
    [DefaultValue("")]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("")]
            [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string SSLServerCert {
      get {return _SSLServerCert; }
      set {_SSLServerCert = value;SetValue("SSL Server Cert", value);
        }
    }

    
    /// <summary>
    /// Defaults to true, so calling Remove after an explicit false puts it back to true.
    /// </summary>
    [Description("If set to true, the provider will cache the entire table in memory and issue the current query against the memory cache. Allows queries with aggregate functions that are otherwise unsupported. The entire memory cache is discarded after the query is executed, unlike QueryCache.")]
    [Category("")]
            [DisplayName("Support Enhanced SQL")]
            [DefaultValue(true)]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    public bool SupportEnhancedSQL {
      get {return _SupportEnhancedSQL; }
      set {_SupportEnhancedSQL = value;SetValue("Support Enhanced SQL", value);
        }
    }

    
    /// <summary>
    /// The list is stored as one comma-separated string; this class does not split it.
    /// </summary>
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
            [Category("Schema")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DisplayName("Tables")]
    [DefaultValue("")]
    public string Tables {
      get {return _Tables; }
      set {_Tables = value;SetValue("Tables", value);
        }
    }

    
    /// <summary>
    /// Defaults to "60". The name "timeout" also sits in the undocumented list, but this property
    /// is matched first.
    /// </summary>
    [DisplayName("Timeout")]
    [DefaultValue("60")]
    [Category("")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    public string Timeout {
      get {return _Timeout; }
      set {_Timeout = value;SetValue("Timeout", value);
        }
    }

    
            /// <summary>
            /// Empty by default and stored under "User".
            /// </summary>
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Description("The user who is authenticating to Elasticsearch.")]
    [DisplayName("User")]
    [DefaultValue("")]
            [Category("Authentication")]
    public string User {
      get {return _User; }
      set {_User = value;SetValue("User", value);
        }
    }

    
            /// <summary>
            /// Defaults to "1". Like Logfile and Timeout, its name is in the undocumented list yet
            /// always resolves to this property.
            /// </summary>
            [Category("Logging")]
            [DisplayName("Verbosity")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
            [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("1")]
    public string Verbosity {
      get {return _Verbosity; }
      set {_Verbosity = value;SetValue("Verbosity", value);
        }
    }
    #region DbConnectionStringBuilder Overrides

    /// <summary>
    /// Lookup tolerates any case and whitespace, so "Proxy Port", "proxyport" and "PROXY  PORT" all
    /// reach the same property. An unknown name throws rather than returning null.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        if (TryGetValue(key, out value)) {
          return value;
        }
        else {
          // TryGetValue does not search undocumented names, so reading one here throws even after
          // the setter accepted it. Its value is reachable only through UndocumentedProperties.
          throw InvalidKeyword(key);
        }
      }
      set {
        // Accepts documented names and any name in ProviderUndocumentedPropertyList. A
        // FormatException from Convert.ToBoolean propagates as it is, rather than becoming the
        // keyword error.
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Empties the base dictionary first, then writes every field directly without calling setters.
    /// Because of that, no base entries are created, and a following ConnectionString read yields
    /// no pairs.
    /// </summary>
    public override void Clear() {
      base.Clear();
      _AutoCache = false;
      _CacheConnection = ""; 
      _CacheLocation = ""; 
      _CacheMetadata = false; 
      _CacheProvider = ""; 
      _FirewallPassword = ""; 
      _FirewallPort = ""; 
      _FirewallServer = ""; 
      _FirewallType = "NONE"; 
      _FirewallUser = ""; 
      _FlattenArrays = ""; 
      _FlattenObjects = true; 
      _Location = ""; 
      _Logfile = ""; 
      _MaxLogFileSize = ""; 
      _MaxResults = "10000"; 
      _Offline = false; 
      _Other = ""; 
      _PageSize = "10000"; 
      _Password = ""; 
      _Port = "9200"; 
      _ProxyAuthScheme = "BASIC"; 
      _ProxyAutoDetect = true; 
      _ProxyPassword = ""; 
      _ProxyPort = "80"; 
      _ProxyServer = ""; 
      _ProxySSLType = "AUTO"; 
      _ProxyUser = ""; 
      _QueryCache = ""; 
      _QueryPassthrough = false; 
      _Readonly = false; 
      _RowScanDepth = "100"; 
      _ScrollDuration = "0"; 
      _Server = ""; 
      _SSLClientCert = ""; 
      _SSLClientCertPassword = ""; 
      _SSLClientCertSubject = "*"; 
      _SSLClientCertType = ""; 
      _SSLServerCert = ""; 
      _SupportEnhancedSQL = true; 
      _Tables = ""; 
      _Timeout = "60"; 
      _User = ""; 
      _Verbosity = "1"; 
	  // Dropping the dictionary discards undocumented values; the next access to
	  // UndocumentedProperties creates a new empty one. The cached undocumented-name list and the
	  // Keys collection are kept.
	  _undocumentedProperties = null;

    }

    /// <summary>
    /// Returns the 44 spaced display names, built on the first call and cached. Their order sets
    /// the pair order of the composed ConnectionString.
    /// </summary>
    public override ICollection Keys {
      get {
        if (_validKeyWords == null) {
          List<string> kwl = new List<string>();
                    kwl.Add("Auto Cache");
          kwl.Add("Cache Connection");
          kwl.Add("Cache Location");
          kwl.Add("Cache Metadata");
          kwl.Add("Cache Provider");
          kwl.Add("Firewall Password");
          kwl.Add("Firewall Port");
          kwl.Add("Firewall Server");
          kwl.Add("Firewall Type");
          kwl.Add("Firewall User");
          kwl.Add("Flatten Arrays");
          kwl.Add("Flatten Objects");
          kwl.Add("Location");
          kwl.Add("Logfile");
          kwl.Add("Max Log File Size");
          kwl.Add("Max Results");
          kwl.Add("Offline");
          kwl.Add("Other");
          kwl.Add("Page Size");
          kwl.Add("Password");
          kwl.Add("Port");
          kwl.Add("Proxy Auth Scheme");
          kwl.Add("Proxy Auto Detect");
          kwl.Add("Proxy Password");
          kwl.Add("Proxy Port");
          kwl.Add("Proxy Server");
          kwl.Add("Proxy SSL Type");
          kwl.Add("Proxy User");
          kwl.Add("Query Cache");
          kwl.Add("Query Passthrough");
          kwl.Add("Readonly");
          kwl.Add("Row Scan Depth");
          kwl.Add("Scroll Duration");
          kwl.Add("Server");
          kwl.Add("SSL Client Cert");
          kwl.Add("SSL Client Cert Password");
          kwl.Add("SSL Client Cert Subject");
          kwl.Add("SSL Client Cert Type");
          kwl.Add("SSL Server Cert");
          kwl.Add("Support Enhanced SQL");
          kwl.Add("Tables");
          kwl.Add("Timeout");
          kwl.Add("User");
          kwl.Add("Verbosity");
          // Wrapped read-only so callers cannot alter the cached list that every later call
          // returns.
          _validKeyWords = new ReadOnlyCollection<string>(kwl.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Only the spaced display form matches, compared ignoring case, so "proxy port" works but
    /// "proxyport" returns false. Undocumented names are never removed here and always return
    /// false.
    /// </summary>
    public override bool Remove(string key) {
      // The short-circuit keeps base.Remove from running for names that do not match. If a name
      // matches but the base held no entry, every later check fails too, and false is returned
      // with the field unchanged.
      if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Flatten Arrays") == 0 && base.Remove(key)) {
        _FlattenArrays = "";
        return true;
      }
      if (_comparer.Compare(key, "Flatten Objects") == 0 && base.Remove(key)) {
        _FlattenObjects = true;
        return true;
      }
      if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "";
        return true;
      }
      if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }
      if (_comparer.Compare(key, "Max Results") == 0 && base.Remove(key)) {
        _MaxResults = "10000";
        return true;
      }
      if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      }
      if (_comparer.Compare(key, "Page Size") == 0 && base.Remove(key)) {
        _PageSize = "10000";
        return true;
      }
      if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      }
      if (_comparer.Compare(key, "Port") == 0 && base.Remove(key)) {
        _Port = "9200";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        _ProxyPort = "80";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      }
      if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
        _QueryCache = "";
        return true;
      }
      if (_comparer.Compare(key, "Query Passthrough") == 0 && base.Remove(key)) {
        _QueryPassthrough = false;
        return true;
      }
      if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if (_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove(key)) {
        _RowScanDepth = "100";
        return true;
      }
      if (_comparer.Compare(key, "Scroll Duration") == 0 && base.Remove(key)) {
        _ScrollDuration = "0";
        return true;
      }
      if (_comparer.Compare(key, "Server") == 0 && base.Remove(key)) {
        _Server = "";
        return true;
      }
      if (_comparer.Compare(key, "SSL Client Cert") == 0 && base.Remove(key)) {
        _SSLClientCert = "";
        return true;
      }
      if (_comparer.Compare(key, "SSL Client Cert Password") == 0 && base.Remove(key)) {
        _SSLClientCertPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "SSL Client Cert Subject") == 0 && base.Remove(key)) {
        _SSLClientCertSubject = "*";
        return true;
      }
      if (_comparer.Compare(key, "SSL Client Cert Type") == 0 && base.Remove(key)) {
        _SSLClientCertType = "";
        return true;
      }
      if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }
      if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
        _SupportEnhancedSQL = true;
        return true;
      }
      if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = "60";
        return true;
      }
      if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      }
      if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      return false;
    }

    /// <summary>
    /// Builds the exception but does not throw it; both indexer accessors throw the result. The
    /// template text and the keyword go to the formatter member as its arguments.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// Writes the string form to the base dictionary under the spaced name. Booleans become "True"
    /// or "False", and null is passed to the base indexer unchanged.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = value == null ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Strips all whitespace but keeps case, relying on the case-insensitive comparer. Example:
    /// "Max Results" becomes "MaxResults", matches "maxresults", and yields "10000" after Clear
    /// even though no base entry exists. Booleans come back boxed as bool and other settings as
    /// string; an unknown name yields null and false.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      key = Regex.Replace(key, @"\s+", String.Empty);
      value = null;
      if (_comparer.Compare(key, "autocache") == 0) {
              value = AutoCache; 
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0) {
        value = CacheConnection;
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0) {
        value = CacheLocation;
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0) {
              value = CacheMetadata; 
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0) {
        value = CacheProvider;
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0) {
        value = FirewallPassword;
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0) {
        value = FirewallPort;
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0) {
        value = FirewallServer;
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0) {
        value = FirewallType;
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0) {
        value = FirewallUser;
        return true;
      }
      if (_comparer.Compare(key, "flattenarrays") == 0) {
        value = FlattenArrays;
        return true;
      }
      if (_comparer.Compare(key, "flattenobjects") == 0) {
              value = FlattenObjects; 
        return true;
      }
      if (_comparer.Compare(key, "location") == 0) {
        value = Location;
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0) {
        value = Logfile;
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
        return true;
      }
      if (_comparer.Compare(key, "maxresults") == 0) {
        value = MaxResults;
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0) {
              value = Offline; 
        return true;
      }
      if (_comparer.Compare(key, "other") == 0) {
        value = Other;
        return true;
      }
      if (_comparer.Compare(key, "pagesize") == 0) {
        value = PageSize;
        return true;
      }
      if (_comparer.Compare(key, "password") == 0) {
        value = Password;
        return true;
      }
      if (_comparer.Compare(key, "port") == 0) {
        value = Port;
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0) {
              value = ProxyAutoDetect; 
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0) {
        value = ProxyPassword;
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0) {
        value = ProxyPort;
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0) {
        value = ProxyServer;
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0) {
        value = ProxySSLType;
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0) {
        value = ProxyUser;
        return true;
      }
      if (_comparer.Compare(key, "querycache") == 0) {
        value = QueryCache;
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0) {
              value = QueryPassthrough; 
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0) {
              value = Readonly; 
        return true;
      }
      if (_comparer.Compare(key, "rowscandepth") == 0) {
        value = RowScanDepth;
        return true;
      }
      if (_comparer.Compare(key, "scrollduration") == 0) {
        value = ScrollDuration;
        return true;
      }
      if (_comparer.Compare(key, "server") == 0) {
        value = Server;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcert") == 0) {
        value = SSLClientCert;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
        value = SSLClientCertPassword;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
        value = SSLClientCertSubject;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcerttype") == 0) {
        value = SSLClientCertType;
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0) {
        value = SSLServerCert;
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0) {
              value = SupportEnhancedSQL; 
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0) {
        value = Tables;
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0) {
        value = Timeout;
        return true;
      }
      if (_comparer.Compare(key, "user") == 0) {
        value = User;
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0) {
        value = Verbosity;
        return true;
      }
      return false;
    }
    #endregion

    #region Undocumented Property Access Support
    /// <summary>
    /// Created on first read, so a builder with no undocumented settings carries no dictionary.
    /// Keys are whitespace-free lowercase names, and the default Dictionary comparer makes lookups
    /// case-sensitive.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Starts from the default list and appends configured names on first access. The result is
    /// cached for the instance and not reset by Clear, so later configuration changes are not seen
    /// by this builder.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList
    {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          string configVal = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          // A null or empty configured string adds nothing and leaves only the defaults.
          if (!string.IsNullOrEmpty(configVal))
          {
            foreach (string item in App.Items.AttributeHelper.A(configVal, true, ","))
            {
              // Each item is lowercased and stripped of whitespace so it compares equal to the key
              // form TrySetValue builds; for example, " Cache Options " becomes "cacheoptions". A
              // duplicate of a default entry is added again, which Contains tolerates.
              string strippedName = 
                Regex.Replace(item.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(strippedName);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on each call, so the cached copy can be appended to without affecting
    /// later defaults. The entries are already lowercase and whitespace-free; "logfile", "timeout"
    /// and "verbosity" are matched earlier by documented properties in TrySetValue.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList()
    {
      return new List<string>(
        new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "cacheoptions", "checkpromptmode", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "logfile", "maxlogsize", "maxprecision", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout", "verbosity" }
      );
    }

    #endregion

    /// <summary>
    /// Normalizes the key by stripping whitespace and lowercasing it, then tries the documented
    /// names before the undocumented list. Example: ("Page Size", 500) becomes "pagesize", which
    /// sets PageSize to "500" and the base entry "Page Size" to "500". An unknown name returns
    /// false rather than throwing.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
      if (_comparer.Compare(key, "autocache") == 0)
      {
        // A null value converts to false and an int such as 1 to true. String text must parse as a
        // Boolean, otherwise a FormatException is thrown.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0)
      {
        // Convert.ToString turns null into an empty string, so string settings set by name never
        // hold null.
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0)
      {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0)
      {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0)
      {
        CacheProvider = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0)
      {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0)
      {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0)
      {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0)
      {
        FirewallType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0)
      {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "flattenarrays") == 0)
      {
        FlattenArrays = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "flattenobjects") == 0)
      {
        FlattenObjects = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "location") == 0)
      {
        Location = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0)
      {
        Logfile = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0)
      {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "maxresults") == 0)
      {
        MaxResults = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0)
      {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "other") == 0)
      {
        Other = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "pagesize") == 0)
      {
        PageSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "password") == 0)
      {
        Password = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "port") == 0)
      {
        Port = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0)
      {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0)
      {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0)
      {
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0)
      {
        ProxyPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0)
      {
        ProxyServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0)
      {
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0)
      {
        ProxyUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "querycache") == 0)
      {
        QueryCache = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0)
      {
        QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0)
      {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "rowscandepth") == 0)
      {
        RowScanDepth = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "scrollduration") == 0)
      {
        ScrollDuration = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "server") == 0)
      {
        Server = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslclientcert") == 0)
      {
        SSLClientCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslclientcertpassword") == 0)
      {
        SSLClientCertPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslclientcertsubject") == 0)
      {
        SSLClientCertSubject = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslclientcerttype") == 0)
      {
        SSLClientCertType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0)
      {
        SSLServerCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0)
      {
        SupportEnhancedSQL = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0)
      {
        Tables = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0)
      {
        Timeout = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "user") == 0)
      {
        User = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0)
      {
        Verbosity = Convert.ToString(value);
        return true;
      }
      // The key has its whitespace stripped and is lowercased, like the list entries.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        // Overwrites any earlier value for the same name. Nothing goes to the base dictionary, so
        // the composed ConnectionString omits these values.
        UndocumentedProperties[key] = 
          Convert.ToString(value);
        return true;
      }
      // Reached for any other name; the indexer setter turns this false into the keyword
      // ArgumentException.
      return false;
    }
  }
}
