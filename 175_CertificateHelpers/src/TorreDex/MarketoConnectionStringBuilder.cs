/*
 * Holds the settings of a Marketo connection as typed fields and mirrors each one, as text under
 * its spaced display name, in the base DbConnectionStringBuilder dictionary that produces
 * ConnectionString. Assigning a connection string goes through the base parser, which resets the
 * builder through the overridden Clear and passes each pair to the overridden indexer. TrySetValue
 * then strips whitespace from the key, matches it case-insensitively, converts the value and calls
 * the matching property setter, whose SetValue call writes the text back into the base dictionary.
 * Reads through the indexer follow the same route via TryGetValue and return the typed field. Keys
 * outside the 44 named settings are accepted only when they appear in a lazily built list of extra
 * names, and their values go to a separate dictionary rather than into the connection string.
 * Clear and Remove restore the same per-setting defaults, so the two must be kept in step with
 * each other and with the properties.
 */
namespace TorreDex {
  /// <summary>
  /// Retrieve or store information about a Marketo connection.
  /// </summary>
  [System.ComponentModel.DefaultPropertyAttribute("UserId")]
  [System.ComponentModel.TypeConverterAttribute(typeof(MarketoConnectionStringBuilderPropertySorter))]
  public class MarketoConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Typed backing fields, one per setting, each holding what its getter returns. The bool ones
    /// keep the parsed value, while the base dictionary holds only its text such as "True". Clear
    /// gives every field its default, and Remove restores one field at a time.
    /// </summary>
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _EncryptionKey;
    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private bool _IncludeDualTable;
    private string _LimitKeySize;
    private string _Location;
    private string _Logfile;
    private bool _MapToInt;
    private string _MapToLongVarchar;
    private bool _MapToWVarchar;
    private string _MaximumColumnSize;
    private string _MaxLogFileSize;
    private string _OAuthClientId;
    private string _OAuthClientSecret;
    private bool _Offline;
    private string _Other;
    private string _PageSize;
    private string _ProxyAuthScheme;
    private bool _ProxyAutoDetect;
    private string _ProxyPassword;
    private string _ProxyPort;
    private string _ProxyServer;
    private string _ProxySSLType;
    private string _ProxyUser;
    private string _PseudoColumns;
    private string _QueryCache;
    private bool _Readonly;
    private string _RESTEndpoint;
    private string _RTK;
    private string _Schema;
    private string _SOAPEndpoint;
    private string _SSLCert;
    private string _Tables;
    private string _Timeout;
    private bool _UpperCaseIdentifiers;
    private string _UserId;
    private string _Verbosity;

    /// <summary>
    /// Values for extra keys that TrySetValue accepts from ProviderUndocumentedPropertyList, keyed
    /// by lowercase name with whitespace removed. It stays null until first used, and Clear sets it
    /// back to null so that the UndocumentedProperties getter starts a new empty dictionary.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> _undocumentedProperties;

    /// <summary>
    /// Cache of allowed extra key names, built on first use by ProviderUndocumentedPropertyList.
    /// Clear does not touch it, so once built it lasts for the life of the builder.
    /// </summary>
    private System.Collections.Generic.List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Initializes a new instance of the <see cref="MarketoConnectionStringBuilder"/> class.
    /// </summary>
    public MarketoConnectionStringBuilder() : this("") {}
    /// <summary>
    /// Cache for Keys: null until Keys is first read, after which it holds the same read-only list
    /// of display names for the rest of the builder's life.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal case-insensitive comparer used by every key match in Remove, TryGetValue and
    /// TrySetValue, so "OFFLINE" and "offline" select the same setting.
    /// </summary>
    private System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Initializes a new instance of the <see cref="MarketoConnectionStringBuilder"/> class.
    /// </summary>
    public MarketoConnectionStringBuilder(string connString): base() {
      // Resets the base dictionary and puts every field at its default before parsing. Any setting
      // the string leaves out then reads back as its default rather than as the type's zero value,
      // which would be null for the strings and false for MapToWVarchar and ProxyAutoDetect.
      this.Clear();
      // Goes through this class's ConnectionString property, so an empty or null string is
      // replaced by the default string before the base class parses it. Example: new
      // MarketoConnectionStringBuilder("Page Size=500") ends with PageSize "500" and every other
      // setting at its Clear default.
      this.ConnectionString = connString;
    }

    /// <summary>
    /// Gets or sets the connection string associated with the DbConnectionStringBuilder.
    /// </summary>
    public string ConnectionString {
      get { return base.ConnectionString; }
      set {
        // A null or empty value is never handed to the base; the base receives
        // GetDefaultConnectionString's text instead, so even an empty builder renders one pair.
        // Trace: "" becomes "Offline=False", which the base parses into Offline=false and stores
        // back as the pair Offline=False.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = GetDefaultConnectionString();
        } else {
          // Any other value is parsed by the base class, which calls Clear and then assigns each
          // key/value pair through the overridden indexer. A key that TrySetValue does not know
          // makes that indexer throw ArgumentException.
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// Builds the fallback string from the current Offline field; string.Format renders the bool as
    /// "False" or "True", so right after Clear this returns "Offline=False".
    /// </summary>
    public string GetDefaultConnectionString() {
      return string.Format("Offline={0}", this.Offline);
    }

    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("The AutoCache property controls automatic caching of data.")]
    [System.ComponentModel.DisplayNameAttribute("Auto Cache")]
    [System.ComponentModel.CategoryAttribute("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool AutoCache {
      get { return _AutoCache; }
      // Keeps the typed field and the base entry "Auto Cache" in step, with the base getting
      // "True" or "False". Through the indexer the key may be written "Auto Cache", "autocache" or
      // "AUTO CACHE", and the value passes through Convert.ToBoolean first.
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }
    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The connection string for the cache database.")]
    [System.ComponentModel.DisplayNameAttribute("Cache Connection")]
    [System.ComponentModel.CategoryAttribute("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string CacheConnection {
      get { return _CacheConnection; }
      // Stores the text unchanged in the field and under "Cache Connection" in the base; Clear and
      // Remove put back the empty string. Indexer values reach here through Convert.ToString,
      // which turns a null object into the empty string.
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }
    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
    [System.ComponentModel.DisplayNameAttribute("Cache Location")]
    [System.ComponentModel.CategoryAttribute("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string CacheLocation {
      get { return _CacheLocation; }
      // Writes both the field and the base entry "Cache Location", so after any assignment, even
      // one of the empty default, the key is present in the base dictionary.
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }
    /// <summary>
    /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [System.ComponentModel.DisplayNameAttribute("Cache Metadata")]
    [System.ComponentModel.CategoryAttribute("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool CacheMetadata {
      get { return _CacheMetadata; }
      // Follows the same bool pattern as AutoCache: the field holds the parsed value and the base
      // entry "Cache Metadata" holds its text. TryGetValue returns the boxed bool from the field,
      // not that text.
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }
    /// <summary>
    /// The Marketo SOAP API Encryption Key.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The Marketo SOAP API Encryption Key.")]
    [System.ComponentModel.DisplayNameAttribute("Encryption Key")]
    [System.ComponentModel.CategoryAttribute("SOAP Connection")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string EncryptionKey {
      get { return _EncryptionKey; }
      // Stored as given under "Encryption Key". Unlike FirewallPassword and ProxyPassword, it
      // carries no PasswordPropertyText attribute, so a property grid shows it unmasked.
      set {
        _EncryptionKey = value;
        SetValue("Encryption Key", value);
      }
    }
    /// <summary>
    /// A password, if authentication is required to connect through a firewall.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("A password, if authentication is required to connect through a firewall.")]
    [System.ComponentModel.DisplayNameAttribute("Firewall Password")]
    [System.ComponentModel.PasswordPropertyTextAttribute(true)]
    [System.ComponentModel.CategoryAttribute("Firewall")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string FirewallPassword {
      get { return _FirewallPassword; }
      // The PasswordPropertyText attribute only masks the value in a property grid. The text is
      // still written in plain form to the base entry "Firewall Password" and so into
      // ConnectionString.
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    /// <summary>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [System.ComponentModel.DisplayNameAttribute("Firewall Port")]
    [System.ComponentModel.CategoryAttribute("Firewall")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string FirewallPort {
      get { return _FirewallPort; }
      // Kept as a string, so no number or range check happens here; "abc" is stored as readily as
      // "1080".
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    /// <summary>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [System.ComponentModel.DisplayNameAttribute("Firewall Server")]
    [System.ComponentModel.CategoryAttribute("Firewall")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string FirewallServer {
      get { return _FirewallServer; }
      // Stored under "Firewall Server". TrySetValue matches it as "firewallserver" after
      // whitespace is stripped, so "Firewall  Server" written with two spaces also lands here.
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    /// The type of firewall to connect through.
    /// </summary>
    [TorreDex.CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [System.ComponentModel.DefaultValueAttribute("NONE")]
    [System.ComponentModel.DescriptionAttribute("The type of firewall to connect through.")]
    [System.ComponentModel.DisplayNameAttribute("Firewall Type")]
    [System.ComponentModel.TypeConverterAttribute(typeof(MarketoConnectionStringBuilderConverter))]
    [System.ComponentModel.CategoryAttribute("Firewall")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string FirewallType {
      get { return _FirewallType; }
      // The CandidateValue list and the converter serve the designer, while this setter stores any
      // string. Clear and Remove restore "NONE", which matches the DefaultValue attribute.
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    /// <summary>
    /// The user name to authenticate with the firewall.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The user name to authenticate with the firewall.")]
    [System.ComponentModel.DisplayNameAttribute("Firewall User")]
    [System.ComponentModel.CategoryAttribute("Firewall")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string FirewallUser {
      get { return _FirewallUser; }
      // Plain text setting under "Firewall User" with an empty default; it is stored as given
      // alongside FirewallPassword, FirewallServer and FirewallPort.
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [System.ComponentModel.DisplayNameAttribute("Include Dual Table")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool IncludeDualTable {
      get { return _IncludeDualTable; }
      // Bool setting in the unnamed category. Through the indexer, "true" or "True" is accepted by
      // Convert.ToBoolean, while text such as "1" or "yes" throws FormatException before the field
      // changes.
      set {
        _IncludeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }
    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("255")]
    [System.ComponentModel.DescriptionAttribute("The maximum length of a primary key column.")]
    [System.ComponentModel.DisplayNameAttribute("Limit Key Size")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string LimitKeySize {
      get { return _LimitKeySize; }
      // Numeric in meaning but held as text. The default "255" comes from Clear and Remove rather
      // than from parsing, and the value is passed on unchecked.
      set {
        _LimitKeySize = value;
        SetValue("Limit Key Size", value);
      }
    }
    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [System.ComponentModel.DisplayNameAttribute("Location")]
    [System.ComponentModel.EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.CategoryAttribute("Schema")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Location {
      get { return _Location; }
      // The FolderSelector editor only helps pick a folder in a designer; the setter accepts any
      // text, including a path that does not exist.
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }
    /// <summary>
    /// A path to the log file.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("A path to the log file.")]
    [System.ComponentModel.DisplayNameAttribute("Logfile")]
    [System.ComponentModel.EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.CategoryAttribute("Logging")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Logfile {
      get { return _Logfile; }
      // The FileSelector editor is a designer aid; the setter itself stores the path text under
      // "Logfile" without opening or checking the file.
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [System.ComponentModel.DisplayNameAttribute("Map To Int")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool MapToInt {
      get { return _MapToInt; }
      // Bool setting whose default in Clear and Remove is false. Indexer spellings such as "Map To
      // Int" or "maptoint" both reach this setter.
      set {
        _MapToInt = value;
        SetValue("Map To Int", value);
      }
    }
    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("-1")]
    [System.ComponentModel.DescriptionAttribute("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [System.ComponentModel.DisplayNameAttribute("Map To Long Varchar")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string MapToLongVarchar {
      get { return _MapToLongVarchar; }
      // The default "-1" is set as text by Clear and Remove. The setter does not parse the value,
      // so whatever string arrives is what TryGetValue later returns.
      set {
        _MapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
      }
    }
    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(true)]
    [System.ComponentModel.DescriptionAttribute("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [System.ComponentModel.DisplayNameAttribute("Map To WVarchar")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool MapToWVarchar {
      get { return _MapToWVarchar; }
      // One of two bool settings whose default is true; the other is ProxyAutoDetect. Because the
      // field would otherwise start at false, Clear must run before the field is read, and the
      // constructor makes sure it does.
      set {
        _MapToWVarchar = value;
        SetValue("Map To WVarchar", value);
      }
    }
    /// <summary>
    /// The maximum column size.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("16000")]
    [System.ComponentModel.DescriptionAttribute("The maximum column size.")]
    [System.ComponentModel.DisplayNameAttribute("Maximum Column Size")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string MaximumColumnSize {
      get { return _MaximumColumnSize; }
      // Default "16000" as text; values are stored unparsed under "Maximum Column Size".
      set {
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [System.ComponentModel.DisplayNameAttribute("Max Log File Size")]
    [System.ComponentModel.CategoryAttribute("Logging")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string MaxLogFileSize {
      get { return _MaxLogFileSize; }
      // Free text such as "10MB" per the description, stored as given and not parsed here. The
      // extra name "maxlogsize" in the default list is a separate key: it goes to
      // UndocumentedProperties, not to this setting.
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    /// <summary>
    /// The client Id assigned when you register your application with an OAuth authorization server.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The client Id assigned when you register your application with an OAuth authorization server.")]
    [System.ComponentModel.DisplayNameAttribute("OAuth Client Id")]
    [MyBrowsableAttribute()]
    [System.ComponentModel.CategoryAttribute("OAuth")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string OAuthClientId {
      get { return _OAuthClientId; }
      set {
        // Stored under "OAuth Client Id"; the indexer also accepts "oauthclientid" in any case.
        _OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }
    /// <summary>
    /// The client secret assigned when you register your application with an OAuth authorization server.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The client secret assigned when you register your application with an OAuth authorization server.")]
    [System.ComponentModel.DisplayNameAttribute("OAuth Client Secret")]
    [MyBrowsableAttribute()]
    [System.ComponentModel.CategoryAttribute("OAuth")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string OAuthClientSecret {
      get { return _OAuthClientSecret; }
      set {
        // No PasswordPropertyText attribute is applied, so the secret shows unmasked in a property
        // grid and is written as text under "OAuth Client Secret".
        _OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }
    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source.")]
    [System.ComponentModel.DisplayNameAttribute("Offline")]
    [System.ComponentModel.CategoryAttribute("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool Offline {
      get { return _Offline; }
      set {
        // GetDefaultConnectionString reads this field, so it is the one setting written into the
        // string that replaces an empty ConnectionString.
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    /// <summary>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [System.ComponentModel.DisplayNameAttribute("Other")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Other {
      get { return _Other; }
      set {
        // Stored as one string under "Other"; this class never splits or reads its contents.
        _Other = value;
        SetValue("Other", value);
      }
    }
    /// <summary>
    /// The number of results to return per page from Marketo.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("1000")]
    [System.ComponentModel.DescriptionAttribute("The number of results to return per page from Marketo.")]
    [System.ComponentModel.DisplayNameAttribute("Page Size")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string PageSize {
      get { return _PageSize; }
      set {
        // Default "1000" as text, restored by both Clear and Remove; no number check is made on
        // assignment.
        _PageSize = value;
        SetValue("Page Size", value);
      }
    }
    /// <summary>
    /// The proxy server authorization scheme (default: BASIC).
    /// </summary>
    [TorreDex.CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The proxy server authorization scheme (default: BASIC).")]
    [System.ComponentModel.DisplayNameAttribute("Proxy Auth Scheme")]
    [System.ComponentModel.TypeConverterAttribute(typeof(MarketoConnectionStringBuilderConverter))]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ProxyAuthScheme {
      get { return _ProxyAuthScheme; }
      set {
        // The description names BASIC and the CandidateValue list offers six schemes, but Clear
        // and Remove reset this field to the empty string, and the setter stores any text.
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(true)]
    [System.ComponentModel.DescriptionAttribute("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [System.ComponentModel.DisplayNameAttribute("Proxy Auto Detect")]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        // Default true, set in Clear and Remove; writing "false" through the indexer stores false
        // here and "False" in the base.
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    /// <summary>
    /// A password, if authenticating with a proxy server.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("A password, if authenticating with a proxy server.")]
    [System.ComponentModel.DisplayNameAttribute("Proxy Password")]
    [System.ComponentModel.PasswordPropertyTextAttribute(true)]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ProxyPassword {
      get { return _ProxyPassword; }
      set {
        // Masked only in a property grid by PasswordPropertyText; the base entry "Proxy Password"
        // holds the plain text.
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    /// <summary>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The TCP port for the proxy ProxyServer (default: 80).")]
    [System.ComponentModel.DisplayNameAttribute("Proxy Port")]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ProxyPort {
      get { return _ProxyPort; }
      set {
        // Held as text with an empty default; the "80" in the description is not applied by this
        // class.
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    /// <summary>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [System.ComponentModel.DisplayNameAttribute("Proxy Server")]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ProxyServer {
      get { return _ProxyServer; }
      set {
        // Stored under "Proxy Server" with an empty default, alongside the other Proxy settings.
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    /// <summary>
    /// The SSL type to use when connecting to the proxy server (default: AUTO).
    /// </summary>
    [TorreDex.CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [System.ComponentModel.DisplayNameAttribute("Proxy SSL Type")]
    [System.ComponentModel.TypeConverterAttribute(typeof(MarketoConnectionStringBuilderConverter))]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ProxySSLType {
      get { return _ProxySSLType; }
      set {
        // Clear and Remove set the empty string rather than the "AUTO" named in the description;
        // the candidate list is not checked by this setter.
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    /// <summary>
    /// A user name, if authentication is to be used for the proxy.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("A user name, if authentication is to be used for the proxy.")]
    [System.ComponentModel.DisplayNameAttribute("Proxy User")]
    [System.ComponentModel.CategoryAttribute("Proxy")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ProxyUser {
      get { return _ProxyUser; }
      set {
        // Stored under "Proxy User"; matched from "proxyuser" in any case by TrySetValue.
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("Indicates whether or not to include pseudo columns as columns to the table.")]
    [System.ComponentModel.DisplayNameAttribute("Pseudo Columns")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string PseudoColumns {
      get { return _PseudoColumns; }
      set {
        // Although the description reads like a yes/no choice, the setting is a string and is
        // passed through Convert.ToString, not Convert.ToBoolean.
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }
    /// <summary>
    /// The time duration, in seconds, for which the in-memory cached data is reused.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [System.ComponentModel.DisplayNameAttribute("Query Cache")]
    [System.ComponentModel.CategoryAttribute("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string QueryCache {
      get { return _QueryCache; }
      set {
        // Seconds in meaning, text in storage; the empty default comes from Clear and Remove.
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }
    /// <summary>
    /// You can use this property to enforce read-only access to Marketo from the provider.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("You can use this property to enforce read-only access to Marketo from the provider.")]
    [System.ComponentModel.DisplayNameAttribute("Readonly")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool Readonly {
      get { return _Readonly; }
      set {
        // A plain identifier rather than the C# keyword. The indexer keys "readonly" and "Read
        // Only" both match after whitespace removal.
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }
    /// <summary>
    /// The Marketo REST API Endpoint.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The Marketo REST API Endpoint.")]
    [System.ComponentModel.DisplayNameAttribute("REST Endpoint")]
    [MyBrowsableAttribute()]
    [System.ComponentModel.CategoryAttribute("REST Connection")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string RESTEndpoint {
      get { return _RESTEndpoint; }
      set {
        // Stored under "REST Endpoint"; the indexer key "restendpoint" matches it, as does "REST
        // Endpoint".
        _RESTEndpoint = value;
        SetValue("REST Endpoint", value);
      }
    }
    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The runtime key used for licensing.")]
    [System.ComponentModel.DisplayNameAttribute("RTK")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string RTK {
      get { return _RTK; }
      set {
        // Stored as given under "RTK"; the indexer key "rtk" matches in any case.
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    /// <summary>
    /// The type of schema to use.
    /// </summary>
    [TorreDex.CandidateValue("REST,SOAP")]
    [System.ComponentModel.DefaultValueAttribute("REST")]
    [System.ComponentModel.DescriptionAttribute("The type of schema to use.")]
    [System.ComponentModel.DisplayNameAttribute("Schema")]
    [MyBrowsableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(MarketoConnectionStringBuilderConverter))]
    [System.ComponentModel.CategoryAttribute("Schema")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Schema {
      get { return _Schema; }
      set {
        // Default "REST", restored by Clear and Remove; the setter accepts any text, not only the
        // two candidates.
        _Schema = value;
        SetValue("Schema", value);
      }
    }
    /// <summary>
    /// The Marketo SOAP API Endpoint.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The Marketo SOAP API Endpoint.")]
    [System.ComponentModel.DisplayNameAttribute("SOAP Endpoint")]
    [MyBrowsableAttribute()]
    [System.ComponentModel.CategoryAttribute("SOAP Connection")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string SOAPEndpoint {
      get { return _SOAPEndpoint; }
      set {
        // Stored under "SOAP Endpoint" with an empty default; the indexer key "soapendpoint"
        // matches it.
        _SOAPEndpoint = value;
        SetValue("SOAP Endpoint", value);
      }
    }
    /// <summary>
    /// The certificate to be accepted from the server when connecting using SSL.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The certificate to be accepted from the server when connecting using SSL.")]
    [System.ComponentModel.DisplayNameAttribute("SSL Cert")]
    [System.ComponentModel.EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string SSLCert {
      get { return _SSLCert; }
      set {
        // The multiline editor lets a designer enter text spanning several lines; the setter keeps
        // the string unchanged.
        _SSLCert = value;
        SetValue("SSL Cert", value);
      }
    }
    /// <summary>
    /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [System.ComponentModel.DisplayNameAttribute("Tables")]
    [System.ComponentModel.CategoryAttribute("Schema")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Tables {
      get { return _Tables; }
      set {
        // Kept as one comma-separated string; this class never splits it into table names.
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    /// <summary>
    /// The value in seconds until the timeout error is thrown, canceling the operation.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("60")]
    [System.ComponentModel.DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [System.ComponentModel.DisplayNameAttribute("Timeout")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Timeout {
      get { return _Timeout; }
      set {
        // "timeout" also appears in the default extra-name list, but TrySetValue tests this named
        // setting first, so that key always lands here and never in UndocumentedProperties.
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    /// <summary>
    /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.ComponentModel.DescriptionAttribute("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [System.ComponentModel.DisplayNameAttribute("Upper Case Identifiers")]
    [System.ComponentModel.CategoryAttribute("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool UpperCaseIdentifiers {
      get { return _UpperCaseIdentifiers; }
      set {
        // Bool setting with default false, restored by Clear and Remove.
        _UpperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
    /// <summary>
    /// The Marketo SOAP API User Id.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.DescriptionAttribute("The Marketo SOAP API User Id.")]
    [System.ComponentModel.DisplayNameAttribute("User Id")]
    [System.ComponentModel.CategoryAttribute("SOAP Connection")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string UserId {
      get { return _UserId; }
      set {
        // The class-level DefaultProperty attribute names UserId, so a property grid selects this
        // setting first.
        _UserId = value;
        SetValue("User Id", value);
      }
    }
    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [System.ComponentModel.DefaultValueAttribute("1")]
    [System.ComponentModel.DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file.")]
    [System.ComponentModel.DisplayNameAttribute("Verbosity")]
    [System.ComponentModel.CategoryAttribute("Logging")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string Verbosity {
      get { return _Verbosity; }
      set {
        // Default "1" as text; the setter stores any string without a range check.
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    /// <summary>
    /// Routes both directions through the name-matching methods, so any spelling that differs only
    /// in case or whitespace reaches the same property. Unknown keys raise ArgumentException with
    /// InvalidKeyword's message instead of returning null.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // Returns the typed value: a boxed bool for flag settings and a string otherwise. A key
        // TryGetValue does not match, including one stored only in UndocumentedProperties, falls
        // through to the throw.
        if (this.TryGetValue(key, out value)) return value;
        throw InvalidKeyword(key);
      }
      set {
        // TrySetValue also accepts the extra names, whose values go to UndocumentedProperties. A
        // conversion failure, such as Convert.ToBoolean on "maybe", propagates as its own
        // exception rather than the keyword error.
        if (!TrySetValue(key, value)) throw InvalidKeyword(key);
      }
    }
    public override void Clear() {
      // Empties the base dictionary first. The defaults below are set directly, without SetValue,
      // so after Clear the base holds no pairs while every getter reports its default.
      base.Clear();
      // The non-empty defaults here are FirewallType "NONE", LimitKeySize "255", MapToLongVarchar
      // "-1", MapToWVarchar true, MaximumColumnSize "16000", PageSize "1000", ProxyAutoDetect
      // true, Schema "REST", Timeout "60" and Verbosity "1". Remove restores the same values one
      // at a time.
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _EncryptionKey = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IncludeDualTable = false;
      _LimitKeySize = "255";
      _Location = "";
      _Logfile = "";
      _MapToInt = false;
      _MapToLongVarchar = "-1";
      _MapToWVarchar = true;
      _MaximumColumnSize = "16000";
      _MaxLogFileSize = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _Offline = false;
      _Other = "";
      _PageSize = "1000";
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
      _RESTEndpoint = "";
      _RTK = "";
      _Schema = "REST";
      _SOAPEndpoint = "";
      _SSLCert = "";
      _Tables = "";
      _Timeout = "60";
      _UpperCaseIdentifiers = false;
      _UserId = "";
      _Verbosity = "1";
      // Drops the extra values, so the next UndocumentedProperties read creates a new empty
      // dictionary; the cached extra-name list and Keys list are kept.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Returns every supported keyword, whether set or not, rather than only the keys present in
    /// the base dictionary. The extra names accepted by TrySetValue are not included.
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
        // Built once on first read; later reads return the same cached collection.
        if (_validKeyWords == null) {
          System.Collections.Generic.List<string> kw = new System.Collections.Generic.List<string>();
          kw.Add("Auto Cache");
          kw.Add("Cache Connection");
          kw.Add("Cache Location");
          kw.Add("Cache Metadata");
          kw.Add("Encryption Key");
          kw.Add("Firewall Password");
          kw.Add("Firewall Port");
          kw.Add("Firewall Server");
          kw.Add("Firewall Type");
          kw.Add("Firewall User");
          kw.Add("Include Dual Table");
          kw.Add("Limit Key Size");
          kw.Add("Location");
          kw.Add("Logfile");
          kw.Add("Map To Int");
          kw.Add("Map To Long Varchar");
          kw.Add("Map To WVarchar");
          kw.Add("Maximum Column Size");
          kw.Add("Max Log File Size");
          kw.Add("OAuth Client Id");
          kw.Add("OAuth Client Secret");
          kw.Add("Offline");
          kw.Add("Other");
          kw.Add("Page Size");
          kw.Add("Proxy Auth Scheme");
          kw.Add("Proxy Auto Detect");
          kw.Add("Proxy Password");
          kw.Add("Proxy Port");
          kw.Add("Proxy Server");
          kw.Add("Proxy SSL Type");
          kw.Add("Proxy User");
          kw.Add("Pseudo Columns");
          kw.Add("Query Cache");
          kw.Add("Readonly");
          kw.Add("REST Endpoint");
          kw.Add("RTK");
          kw.Add("Schema");
          kw.Add("SOAP Endpoint");
          kw.Add("SSL Cert");
          kw.Add("Tables");
          kw.Add("Timeout");
          kw.Add("Upper Case Identifiers");
          kw.Add("User Id");
          kw.Add("Verbosity");
          // Wraps an array copy in a read-only collection so callers cannot add or remove names;
          // the 44 names follow the field order.
          this._validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(kw.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Matches the key against each spaced display name with the case-insensitive comparer. Only if
    /// the base actually held that entry does it reset the field to its Clear default and return
    /// true. Unlike the indexer, it does not strip whitespace, so "Page Size" and "page size" match
    /// but "PageSize" returns false.
    /// </summary>
    public override bool Remove(string key) {
      // The && short-circuits, so base.Remove runs only for the matching name. If the base had no
      // such entry, the field is left as it is and the later names cannot match, so the method
      // returns false.
      if ((0 == _comparer.Compare(key, "Auto Cache")) && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Cache Connection")) && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Cache Location")) && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Cache Metadata")) && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Encryption Key")) && base.Remove(key)) {
        _EncryptionKey = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Firewall Password")) && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Firewall Port")) && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Firewall Server")) && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Firewall Type")) && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Firewall User")) && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Include Dual Table")) && base.Remove(key)) {
        _IncludeDualTable = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Limit Key Size")) && base.Remove(key)) {
        _LimitKeySize = "255";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Location")) && base.Remove(key)) {
        _Location = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Logfile")) && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Map To Int")) && base.Remove(key)) {
        _MapToInt = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Map To Long Varchar")) && base.Remove(key)) {
        _MapToLongVarchar = "-1";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Map To WVarchar")) && base.Remove(key)) {
        _MapToWVarchar = true;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Maximum Column Size")) && base.Remove(key)) {
        _MaximumColumnSize = "16000";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Max Log File Size")) && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "OAuth Client Id")) && base.Remove(key)) {
        _OAuthClientId = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "OAuth Client Secret")) && base.Remove(key)) {
        _OAuthClientSecret = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Offline")) && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Other")) && base.Remove(key)) {
        _Other = "";
        return true;
      }
      // Example: after PageSize = "500", Remove("PAGE SIZE") drops the base entry and puts
      // _PageSize back to "1000".
      if ((0 == _comparer.Compare(key, "Page Size")) && base.Remove(key)) {
        _PageSize = "1000";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy Auth Scheme")) && base.Remove(key)) {
        _ProxyAuthScheme = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy Auto Detect")) && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy Password")) && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy Port")) && base.Remove(key)) {
        _ProxyPort = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy Server")) && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy SSL Type")) && base.Remove(key)) {
        _ProxySSLType = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Proxy User")) && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Pseudo Columns")) && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Query Cache")) && base.Remove(key)) {
        _QueryCache = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Readonly")) && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "REST Endpoint")) && base.Remove(key)) {
        _RESTEndpoint = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "RTK")) && base.Remove(key)) {
        _RTK = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Schema")) && base.Remove(key)) {
        _Schema = "REST";
        return true;
      }
      if ((0 == _comparer.Compare(key, "SOAP Endpoint")) && base.Remove(key)) {
        _SOAPEndpoint = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "SSL Cert")) && base.Remove(key)) {
        _SSLCert = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Tables")) && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Timeout")) && base.Remove(key)) {
        _Timeout = "60";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Upper Case Identifiers")) && base.Remove(key)) {
        _UpperCaseIdentifiers = false;
        return true;
      }
      if ((0 == _comparer.Compare(key, "User Id")) && base.Remove(key)) {
        _UserId = "";
        return true;
      }
      if ((0 == _comparer.Compare(key, "Verbosity")) && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      // Reached for unknown names, for names whose entry was absent from the base, and for extra
      // names; UndocumentedProperties is never touched here.
      return false;
    }

    private System.Exception InvalidKeyword(string keyword) {
      // Builds the exception without throwing it, so callers write throw InvalidKeyword(key); for
      // key "Foo" the message is Keyword not supported: 'Foo'.
      return new System.ArgumentException(System.String.Format("Keyword not supported: '{0}'", keyword));
    }

    private void SetValue(string key, object value) {
      // Writes through base[] rather than this[], because the overridden indexer would call
      // TrySetValue, which calls the property setter, which would come back here without end.
      // Convert.ToString turns a bool into "True" or "False".
      base[key] = System.Convert.ToString(value);
    }

    public override bool TryGetValue(string key, out object value) {
      // Removes all whitespace and then compares against lowercase spaceless names, returning on
      // the first match. Example: "Map To Long Varchar" becomes "MapToLongVarchar" and matches
      // "maptolongvarchar", which gives "-1" after Clear. A null key makes Regex.Replace throw
      // ArgumentNullException.
      key = System.Text.RegularExpressions.Regex.Replace(key, "\\s+", string.Empty);
      // Set to null up front so that every false return leaves the out value null.
      value = null;
      if (0 == _comparer.Compare(key, "autocache")) {
        // Returns the getter's typed result, so a bool setting yields a boxed bool rather than the
        // "True"/"False" text kept in the base.
        value = this.AutoCache;
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection")) {
        value = this.CacheConnection;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation")) {
        value = this.CacheLocation;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata")) {
        value = this.CacheMetadata;
        return true;
      }
      if (0 == _comparer.Compare(key, "encryptionkey")) {
        value = this.EncryptionKey;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallpassword")) {
        value = this.FirewallPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallport")) {
        value = this.FirewallPort;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallserver")) {
        value = this.FirewallServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalltype")) {
        value = this.FirewallType;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalluser")) {
        value = this.FirewallUser;
        return true;
      }
      if (0 == _comparer.Compare(key, "includedualtable")) {
        value = this.IncludeDualTable;
        return true;
      }
      if (0 == _comparer.Compare(key, "limitkeysize")) {
        value = this.LimitKeySize;
        return true;
      }
      if (0 == _comparer.Compare(key, "location")) {
        value = this.Location;
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile")) {
        value = this.Logfile;
        return true;
      }
      if (0 == _comparer.Compare(key, "maptoint")) {
        value = this.MapToInt;
        return true;
      }
      if (0 == _comparer.Compare(key, "maptolongvarchar")) {
        value = this.MapToLongVarchar;
        return true;
      }
      if (0 == _comparer.Compare(key, "maptowvarchar")) {
        value = this.MapToWVarchar;
        return true;
      }
      if (0 == _comparer.Compare(key, "maximumcolumnsize")) {
        value = this.MaximumColumnSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        value = this.MaxLogFileSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "oauthclientid")) {
        value = this.OAuthClientId;
        return true;
      }
      if (0 == _comparer.Compare(key, "oauthclientsecret")) {
        value = this.OAuthClientSecret;
        return true;
      }
      if (0 == _comparer.Compare(key, "offline")) {
        value = this.Offline;
        return true;
      }
      if (0 == _comparer.Compare(key, "other")) {
        value = this.Other;
        return true;
      }
      if (0 == _comparer.Compare(key, "pagesize")) {
        value = this.PageSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyauthscheme")) {
        value = this.ProxyAuthScheme;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyautodetect")) {
        value = this.ProxyAutoDetect;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxypassword")) {
        value = this.ProxyPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyport")) {
        value = this.ProxyPort;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyserver")) {
        value = this.ProxyServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyssltype")) {
        value = this.ProxySSLType;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyuser")) {
        value = this.ProxyUser;
        return true;
      }
      if (0 == _comparer.Compare(key, "pseudocolumns")) {
        value = this.PseudoColumns;
        return true;
      }
      if (0 == _comparer.Compare(key, "querycache")) {
        value = this.QueryCache;
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly")) {
        value = this.Readonly;
        return true;
      }
      if (0 == _comparer.Compare(key, "restendpoint")) {
        value = this.RESTEndpoint;
        return true;
      }
      if (0 == _comparer.Compare(key, "rtk")) {
        value = this.RTK;
        return true;
      }
      if (0 == _comparer.Compare(key, "schema")) {
        value = this.Schema;
        return true;
      }
      if (0 == _comparer.Compare(key, "soapendpoint")) {
        value = this.SOAPEndpoint;
        return true;
      }
      if (0 == _comparer.Compare(key, "sslcert")) {
        value = this.SSLCert;
        return true;
      }
      if (0 == _comparer.Compare(key, "tables")) {
        value = this.Tables;
        return true;
      }
      if (0 == _comparer.Compare(key, "timeout")) {
        value = this.Timeout;
        return true;
      }
      if (0 == _comparer.Compare(key, "uppercaseidentifiers")) {
        value = this.UpperCaseIdentifiers;
        return true;
      }
      if (0 == _comparer.Compare(key, "userid")) {
        value = this.UserId;
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity")) {
        value = this.Verbosity;
        return true;
      }
      // No branch reads UndocumentedProperties or the base dictionary, so extra names and unknown
      // keys always end here.
      return false;
    }
    
    internal System.Collections.Generic.Dictionary<string, string> UndocumentedProperties {
      get {
        // Created lazily, so it exists only once an extra key has been set or the dictionary has
        // been read. It uses the default case-sensitive key matching, which TrySetValue satisfies
        // by lowercasing every key before writing.
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new System.Collections.Generic.Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList {
      get {
        // Built once. It starts from a new copy of the default names and then adds each
        // comma-separated entry of the provider setting, lowercased with whitespace removed; a
        // setting of "Row Limit, Batch Mode" adds "rowlimit" and "batchmode".
        if (_providerUndocumentedPropertyList == null) {
          // Assigned before the provider setting is read, so the default names are present even
          // when that setting is empty.
          this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          
          // Reads the provider setting named "UndocumentedProperties" through
          // App.Items.ProviderSettings.p.U; a null or empty result adds nothing.
          string undocumentedPropertyString = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          if (!string.IsNullOrEmpty(undocumentedPropertyString)) {
            string[] undocumentedPropertyArray = StringUtil.Split(undocumentedPropertyString, true, ",");
            for (int i = 0; i < undocumentedPropertyArray.Length; i++) {
              string upper = undocumentedPropertyArray[i];
              // Normalizes each entry to the form TrySetValue compares with, lowercase and without
              // whitespace. A name that is already in the list is added again, which does not
              // change what Contains reports.
              string trimmed = System.Text.RegularExpressions.Regex.Replace(upper.ToLower(), "\\s+", string.Empty);
              this._providerUndocumentedPropertyList.Add(trimmed);
            }
          }
        }
        return this._providerUndocumentedPropertyList;
      }
    }

    private static System.Collections.Generic.List<string> GetDefaultUndocumentedPropertyList() {
      // Returns a new list of 22 lowercase names on each call, so additions made by one builder
      // never reach another builder's list.
      return new System.Collections.Generic.List<string>(new string[] {
        "allowreadonlycolumnsinupdate","cachecommandtimeout","cachetransactionsize","clientculture","culture","defaultcolumnsize","enablemultiplesyncs","executestoredprocforschema","ignoretypes","initiateoauth",
        "maxlogsize","maxprecision","oauthrefreshtoken","oauthsettingslocation","preloaddatalocation","replaceinvaliddateswithnull","replicateignoredeletederrors","replicateinterval","replicatestartdate","schemacacheduration",
        "supportaccesslinkedmode","timeout"});
    }

    private bool TrySetValue(string key, object value) {
      // Strips whitespace the same way TryGetValue does, so "Proxy SSL Type" becomes
      // "ProxySSLType" and matches "proxyssltype". Each match converts the value before calling
      // the setter, so a conversion exception leaves that setting and its base entry unchanged.
      key = System.Text.RegularExpressions.Regex.Replace(key, "\\s+", string.Empty);
      if (0 == _comparer.Compare(key, "autocache")) {
        // Convert.ToBoolean accepts a bool, a number (non-zero is true) or the text "true" or
        // "false" in any case. A null value gives false, and any other text throws
        // FormatException.
        AutoCache = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection")) {
        // Convert.ToString of a null object gives the empty string, so null never reaches the
        // string setters from this path.
        CacheConnection = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation")) {
        CacheLocation = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata")) {
        CacheMetadata = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "encryptionkey")) {
        EncryptionKey = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallpassword")) {
        FirewallPassword = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallport")) {
        FirewallPort = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallserver")) {
        FirewallServer = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalltype")) {
        FirewallType = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalluser")) {
        FirewallUser = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "includedualtable")) {
        IncludeDualTable = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "limitkeysize")) {
        LimitKeySize = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "location")) {
        Location = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile")) {
        Logfile = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maptoint")) {
        MapToInt = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maptolongvarchar")) {
        MapToLongVarchar = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maptowvarchar")) {
        MapToWVarchar = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maximumcolumnsize")) {
        MaximumColumnSize = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        MaxLogFileSize = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "oauthclientid")) {
        OAuthClientId = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "oauthclientsecret")) {
        OAuthClientSecret = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "offline")) {
        Offline = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "other")) {
        Other = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "pagesize")) {
        PageSize = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyauthscheme")) {
        ProxyAuthScheme = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyautodetect")) {
        ProxyAutoDetect = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxypassword")) {
        ProxyPassword = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyport")) {
        ProxyPort = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyserver")) {
        ProxyServer = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyssltype")) {
        ProxySSLType = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyuser")) {
        ProxyUser = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "pseudocolumns")) {
        PseudoColumns = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "querycache")) {
        QueryCache = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly")) {
        Readonly = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "restendpoint")) {
        RESTEndpoint = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "rtk")) {
        RTK = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "schema")) {
        Schema = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "soapendpoint")) {
        SOAPEndpoint = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sslcert")) {
        SSLCert = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "tables")) {
        Tables = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "timeout")) {
        // Tested before the extra-name list, so "timeout" stays a named setting even though the
        // default list also contains it.
        Timeout = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "uppercaseidentifiers")) {
        UpperCaseIdentifiers = System.Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "userid")) {
        UserId = System.Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity")) {
        Verbosity = System.Convert.ToString(value);
        return true;
      }
      // Consulted only after all 44 named settings miss, which also builds the list on the first
      // such key. Example: "Max Precision" becomes "MaxPrecision" and then "maxprecision", is
      // found in the default list, and its text goes into UndocumentedProperties rather than the
      // base, so it does not appear in ConnectionString.
      if (ProviderUndocumentedPropertyList.Contains(key.ToLower())) {
        UndocumentedProperties[key.ToLower()] = System.Convert.ToString(value);
        return true;
      }
      // A false result here makes the indexer setter throw ArgumentException for the key.
      return false;
    }
  }
}
