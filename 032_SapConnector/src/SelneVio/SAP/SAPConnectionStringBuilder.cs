/*
 * Holds the options of an SAP connection in two synchronized forms: a typed backing field per
 * option, and the string dictionary inherited from DbConnectionStringBuilder, keyed by display
 * names such as "Auto Cache". Each property setter writes its field and then calls SetValue, so
 * the dictionary, and with it the ConnectionString text, only carries options that were set.
 * Parsing a connection string goes through the base setter, which runs the Clear override and
 * hands each pair to the overridden indexer. TrySetValue routes each key to a typed property or to
 * UndocumentedProperties. Reads through TryGetValue return the typed fields, defaults included.
 */
namespace SelneVio.SAP {
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data.Common;
  using System.ComponentModel;
  using System;
  using System.Text.RegularExpressions;
  using SapConnector;

  /// <summary>
  /// DefaultProperty names ConnectionType as the property a designer selects first, and the
  /// class-level TypeConverter attribute supplies the converter a designer uses for this object as
  /// a whole.
  /// </summary>
  [DefaultProperty("ConnectionType")]
  [TypeConverter(typeof(SAPConnectionStringBuilderPropertySorter))]
  public class SAPConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Getters read only these backing fields and never the base dictionary. The setters, Clear and
    /// Remove are what keep the fields and the dictionary in step.
    /// </summary>
    private string _Client;
    private string _ConnectionType;
    private string _Group;
    private string _Host;
    private string _Language;
    private string _MessageServer;
    private string _Password;
    private string _RFCUrl;
    private string _SystemId;
    private string _SystemNumber;
    private string _User;

    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;

    private string _ProxyAuthScheme;
    private bool _ProxyAutoDetect;
    private string _ProxyPassword;
    private string _ProxyPort;
    private string _ProxyServer;
    private string _ProxySSLType;
    private string _ProxyUser;

    private string _Logfile;
    private string _MaxLogFileSize;
    private string _Verbosity;

    /// <summary>
    /// The boolean options are real bool fields. SetValue writes them to the dictionary as "True"
    /// or "False", and TrySetValue parses incoming text back with Convert.ToBoolean.
    /// </summary>
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private bool _Offline;
    private string _QueryCache;

    private string _Charset;
    private string _Destination;
    private string _EndianType;
    private string _GatewayHost;
    private string _GatewayService;
    private string _InitialValueMode;
    private string _Location;
    /// <summary>
    /// Numeric-looking options such as MaxRows, Pagesize, Timeout, SystemNumber and the ports are
    /// kept as strings. This class never parses or range-checks them, so any text is stored and
    /// passed on as given.
    /// </summary>
    private string _MaxRows;
    private string _Other;
    private string _Pagesize;
    private bool _Readonly;
    private string _ReadTableFunction;
    private string _SNCLibPath;
    private bool _SNCMode;
    private string _SNCName;
    private string _SNCPartnerName;
    private string _SNCQop;
    private string _SSLCert;
    private string _Tables;
    private string _Timeout;
    private bool _UseUnicodeRFC;
    /// <summary>
    /// Holds values for passthrough keys that match no named option, keyed by the whitespace-free
    /// lowercase form. It is created lazily by UndocumentedProperties and set back to null by
    /// Clear, so assigning a new connection string discards earlier entries. Nothing here is
    /// written to the base dictionary, so these values never appear in ConnectionString.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Caches the accepted passthrough key names. Unlike _undocumentedProperties it is not reset by
    /// Clear, so it is computed at most once per instance.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Delegates to the string constructor with an empty string, which results in the default
    /// connection string "Offline=False".
    /// </summary>
    public SAPConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Caches the result of Keys. It stays null until the first access and is then reused
    /// unchanged.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Field initializers run before the constructor body, so this comparer already exists when the
    /// constructor calls Clear and the ConnectionString setter, which lead into TrySetValue.
    /// OrdinalIgnoreCase makes "HOST" and "host" compare equal without culture rules.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Every field is reset to its default before parsing, so options absent from connString keep
    /// their defaults. Example: "Host=h1;Max Rows=50" leaves Host as "h1", MaxRows as "50" and all
    /// other fields at their defaults, and ConnectionString then reads back as "Host=h1;Max
    /// Rows=50".
    /// </summary>
    public SAPConnectionStringBuilder(string connString) {
      // This calls the Clear override below, so the typed fields hold their defaults before any
      // key is parsed.
      Clear();
      this.ConnectionString = connString;
    }

    /// <summary>
    /// This property is declared without override, so it hides the base property. Code that holds
    /// the object as a DbConnectionStringBuilder calls the base setter directly, and an empty
    /// string there is not replaced by the default.
    /// </summary>
    public string ConnectionString {
      get {
        // The base getter builds the text from the dictionary. That dictionary holds the
        // display-name keys written by SetValue, such as "Max Rows", not the run-together forms a
        // caller may have typed.
        return base.ConnectionString;
      }

      set {
        // Null and empty both fall back to the default. For any other string, the base setter
        // clears the builder, which runs the Clear override, and then gives each parsed pair to
        // the overridden indexer. An unknown key makes that indexer throw ArgumentException, which
        // escapes from this setter.
        if (string.IsNullOrEmpty(value)) {
          // Feeding "Offline=False" back through the base setter routes it to the Offline
          // property, which puts an Offline entry into the dictionary. So even an empty builder
          // reports ConnectionString as "Offline=False".
          base.ConnectionString = GetDefaultConnectionString();
        } else {
          // Example: "AutoCache=true" reaches TrySetValue as "autocache" and sets AutoCache
          // through its property. SetValue then stores "Auto Cache" = "True", so ConnectionString
          // reads back as "Auto Cache=True".
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// The result is built from the current Offline field: "Offline=False" after Clear, or
    /// "Offline=True" once Offline has been set. string.Format renders the bool as True or False.
    /// </summary>
    public string GetDefaultConnectionString() {
      return string.Format("Offline={0}", Offline);
    }

/// <summary>
/// The AutoCache property controls automatic caching of data.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Description("The AutoCache property controls automatic caching of data.")]
[DefaultValue(false)]
[Category("Caching")]
[DisplayName("Auto Cache")]
public bool AutoCache {
  get {
    return _AutoCache;
  }

  // Every property setter follows this order: field first, then SetValue with the display name.
  // This keeps TryGetValue, which reads the field, in agreement with ConnectionString, which reads
  // the dictionary. The name passed to SetValue must match the entry in Keys and in Remove, apart
  // from case.
  set {
    _AutoCache = value;
    SetValue("Auto Cache", value);
  }
}
/// <summary>
/// The connection string for the cache database.
/// </summary>
[DisplayName("Cache Connection")]
[Category("Caching")]
[RefreshProperties(RefreshProperties.All)]
[Description("The connection string for the cache database.")]
[DefaultValue("")]
public string CacheConnection {
  get {
    return _CacheConnection;
  }

  set {
    _CacheConnection = value;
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
    return _CacheLocation;
  }

  set {
    _CacheLocation = value;
    SetValue("Cache Location", value);
  }
}
/// <summary>
/// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
/// </summary>
[DefaultValue(false)]
[DisplayName("Cache Metadata")]
[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
[Category("Caching")]
[RefreshProperties(RefreshProperties.All)]
public bool CacheMetadata {
  get {
    return _CacheMetadata;
  }

  // Like the other boolean options, the dictionary receives the text "True" or "False", not a
  // bool.
  set {
    _CacheMetadata = value;
    SetValue("Cache Metadata", value);
  }
}
/// <summary>
/// The system code page used for Unicode to Multibyte translations.
/// </summary>
[Description("The system code page used for Unicode to Multibyte translations.")]
[Category("")]
[DisplayName("Charset")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("DEFAULT")]
public string Charset {
  get {
    return _Charset;
  }

  // The default "DEFAULT" is literal text, not an empty string. Clear and Remove restore the same
  // text that the DefaultValue attribute declares, and the two must stay equal for a property grid
  // to treat the property as unchanged.
  set {
    _Charset = value;
    SetValue("Charset", value);
  }
}
/// <summary>
/// The client authenticating to the SAP system.
/// </summary>
[Description("The client authenticating to the SAP system.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Authentication")]
[DisplayName("Client")]
[MyBrowsable]
public string Client {
  get {
    return _Client;
  }

  set {
    _Client = value;
    SetValue("Client", value);
  }
}
/// <summary>
/// The type of connection you are making.
/// </summary>
[CandidateValue("Classic,Classic_Unicode,NetWeaver,JCo,Soap")]
[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
[DisplayName("Connection Type")]
[Category("Authentication")]
[RefreshProperties(RefreshProperties.All)]
[MyBrowsable]
[DefaultValue("Classic")]
[Description("The type of connection you are making.")]
public string ConnectionType {
  get {
    return _ConnectionType;
  }

  // Any string is stored. The CandidateValue list is only attribute metadata, and this setter does
  // no check against it, so "Classic", "classic" and any other text are all kept as given.
  set {
    _ConnectionType = value;
    SetValue("Connection Type", value);
  }
}
/// <summary>
/// Reference to an existing destination that is specified in a local saprfc.ini file.
/// </summary>
[Description("Reference to an existing destination that is specified in a local saprfc.ini file.")]
[DefaultValue("")]
[Category("")]
[DisplayName("Destination")]
[RefreshProperties(RefreshProperties.All)]
public string Destination {
  get {
    return _Destination;
  }

  set {
    _Destination = value;
    SetValue("Destination", value);
  }
}
/// <summary>
/// The endian type for the SAP server. Enter either Big or Little.
/// </summary>
[DefaultValue("")]
[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
[CandidateValue("Big,Little")]
[Category("")]
[DisplayName("Endian Type")]
[RefreshProperties(RefreshProperties.All)]
[Description("The endian type for the SAP server. Enter either Big or Little.")]
public string EndianType {
  get {
    return _EndianType;
  }

  // The default is the empty string even though the candidates are only Big and Little, so an
  // unset value stays distinct from both.
  set {
    _EndianType = value;
    SetValue("Endian Type", value);
  }
}
/// <summary>
/// A password, if authentication is required to connect through a firewall.
/// </summary>
[DisplayName("Firewall Password")]
[Category("Firewall")]
[Description("A password, if authentication is required to connect through a firewall.")]
[PasswordPropertyText(true)]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallPassword {
  get {
    return _FirewallPassword;
  }

  set {
    // Like Password and ProxyPassword, this property carries PasswordPropertyText, so a property
    // grid shows its value masked.
    _FirewallPassword = value;
    SetValue("Firewall Password", value);
  }
}
/// <summary>
/// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
/// </summary>
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Firewall Port")]
[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
[Category("Firewall")]
public string FirewallPort {
  get {
    return _FirewallPort;
  }

  set {
    _FirewallPort = value;
    SetValue("Firewall Port", value);
  }
}
/// <summary>
/// Specify a firewall name or IP address to authenticate requested connections, if necessary.
/// </summary>
[Category("Firewall")]
[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
[DisplayName("Firewall Server")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public string FirewallServer {
  get {
    return _FirewallServer;
  }

  set {
    _FirewallServer = value;
    SetValue("Firewall Server", value);
  }
}
/// <summary>
/// The type of firewall to connect through.
/// </summary>
[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
[RefreshProperties(RefreshProperties.All)]
[Description("The type of firewall to connect through.")]
[DefaultValue("NONE")]
[Category("Firewall")]
[DisplayName("Firewall Type")]
public string FirewallType {
  get {
    return _FirewallType;
  }

  set {
    // The default "NONE" is itself one of the candidate values. ProxySSLType and ProxyAuthScheme
    // instead default to empty strings in Clear and Remove.
    _FirewallType = value;
    SetValue("Firewall Type", value);
  }
}
/// <summary>
/// The user name to authenticate with the firewall.
/// </summary>
[DisplayName("Firewall User")]
[DefaultValue("")]
[Category("Firewall")]
[Description("The user name to authenticate with the firewall.")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallUser {
  get {
    return _FirewallUser;
  }

  set {
    _FirewallUser = value;
    SetValue("Firewall User", value);
  }
}
/// <summary>
/// The gateway host you wish to connect to.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Description("The gateway host you wish to connect to.")]
[DefaultValue("")]
[Category("")]
[DisplayName("Gateway Host")]
public string GatewayHost {
  get {
    return _GatewayHost;
  }

  set {
    _GatewayHost = value;
    SetValue("Gateway Host", value);
  }
}
/// <summary>
/// The gateway service you wish to connect to.
/// </summary>
[Category("")]
[Description("The gateway service you wish to connect to.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Gateway Service")]
[DefaultValue("")]
public string GatewayService {
  get {
    return _GatewayService;
  }

  set {
    _GatewayService = value;
    SetValue("Gateway Service", value);
  }
}
/// <summary>
/// The Logon Group being used. This typically only needs to be specified when connecting to an SAP system that uses load balancing.
/// </summary>
[DefaultValue("")]
[Description("The Logon Group being used. This typically only needs to be specified when connecting to an SAP system that uses load balancing.")]
[Category("Authentication")]
[DisplayName("Group")]
[RefreshProperties(RefreshProperties.All)]
public string Group {
  get {
    return _Group;
  }

  set {
    _Group = value;
    SetValue("Group", value);
  }
}
/// <summary>
/// Host name of the target system.
/// </summary>
[Description("Host name of the target system.")]
[DefaultValue("")]
[Category("Authentication")]
[DisplayName("Host")]
[RefreshProperties(RefreshProperties.All)]
[MyBrowsable]
public string Host {
  get {
    return _Host;
  }

  set {
    _Host = value;
    SetValue("Host", value);
  }
}
/// <summary>
/// How to treat initial values in SAP.
/// </summary>
[CandidateValue("Null,InitialValue")]
[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
[Description("How to treat initial values in SAP.")]
[Category("")]
[DisplayName("Initial Value Mode")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("Null")]
public string InitialValueMode {
  get {
    return _InitialValueMode;
  }

  set {
    // The default "Null" is the text of a candidate value, not a null reference; Clear and Remove
    // store exactly that string.
    _InitialValueMode = value;
    SetValue("Initial Value Mode", value);
  }
}
/// <summary>
/// The language value to be used when connecting SAP system. This should be set to the ISO 639-1 for the language the SAP system uses.
/// </summary>
[Category("")]
[Description("The language value to be used when connecting SAP system. This should be set to the ISO 639-1 for the language the SAP system uses.")]
[DisplayName("Language")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("EN")]
public string Language {
  get {
    return _Language;
  }

  set {
    // Clear and Remove both restore "EN", the same text as the DefaultValue attribute.
    _Language = value;
    SetValue("Language", value);
  }
}
/// <summary>
/// A path to the directory that contains the schema files defining tables, views, and stored procedures to work with your chosen data source.  This must be set in order to add new tables to provider.
/// </summary>
[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures to work with your chosen data source.  This must be set in order to add new tables to provider.")]
[Category("Authentication")]
[DisplayName("Location")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
public string Location {
  get {
    return _Location;
  }

  set {
    _Location = value;
    SetValue("Location", value);
  }
}
/// <summary>
/// A path to the log file.
/// </summary>
[Category("Logging")]
[Description("A path to the log file.")]
[DisplayName("Logfile")]
[RefreshProperties(RefreshProperties.All)]
[System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
[DefaultValue("")]
public string Logfile {
  get {
    return _Logfile;
  }

  set {
    _Logfile = value;
    SetValue("Logfile", value);
  }
}
/// <summary>
/// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
/// </summary>
[DisplayName("Max Log File Size")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Logging")]
[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
public string MaxLogFileSize {
  get {
    return _MaxLogFileSize;
  }

  set {
    _MaxLogFileSize = value;
    SetValue("Max Log File Size", value);
  }
}
/// <summary>
/// The maximum number of rows to return. Defaults to 1000.
/// </summary>
[Description("The maximum number of rows to return. Defaults to 1000.")]
[DefaultValue("1000")]
[Category("")]
[DisplayName("Max Rows")]
[RefreshProperties(RefreshProperties.All)]
public string MaxRows {
  get {
    return _MaxRows;
  }

  set {
    // The default is the text "1000". Converting it to a number, if that happens at all, is left
    // to whoever reads the property.
    _MaxRows = value;
    SetValue("Max Rows", value);
  }
}
/// <summary>
/// The message server must be specified when connecting to an SAP system that uses load balancing.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Description("The message server must be specified when connecting to an SAP system that uses load balancing.")]
[DefaultValue("")]
[DisplayName("Message Server")]
[Category("Authentication")]
public string MessageServer {
  get {
    return _MessageServer;
  }

  set {
    _MessageServer = value;
    SetValue("Message Server", value);
  }
}
/// <summary>
/// Use offline mode to get the data from the cache instead of the live source.
/// </summary>
[DefaultValue(false)]
[Description("Use offline mode to get the data from the cache instead of the live source.")]
[DisplayName("Offline")]
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
public bool Offline {
  get {
    return _Offline;
  }

  set {
    // GetDefaultConnectionString also reads this field, so the default connection-string text
    // follows its current value.
    _Offline = value;
    SetValue("Offline", value);
  }
}
/// <summary>
/// The other parameters necessary to connect to a data source, such as username and password, when applicable.
/// </summary>
[DisplayName("Other")]
[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public string Other {
  get {
    return _Other;
  }

  set {
    _Other = value;
    SetValue("Other", value);
  }
}
/// <summary>
/// The number of results to return per page from SAP. Only used for SAP tables.
/// </summary>
[Category("")]
[DisplayName("Pagesize")]
[Description("The number of results to return per page from SAP. Only used for SAP tables.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public string Pagesize {
  get {
    return _Pagesize;
  }

  set {
    _Pagesize = value;
    SetValue("Pagesize", value);
  }
}
/// <summary>
/// The password used to authenticate to the SAP system.
/// </summary>
[Description("The password used to authenticate to the SAP system.")]
[PasswordPropertyText(true)]
[MyBrowsable]
[Category("Authentication")]
[DisplayName("Password")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public string Password {
  get {
    return _Password;
  }

  set {
    _Password = value;
    SetValue("Password", value);
  }
}
/// <summary>
/// The proxy server authorization scheme (default: BASIC).
/// </summary>
[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[DefaultValue("")]
[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
[Description("The proxy server authorization scheme (default: BASIC).")]
[DisplayName("Proxy Auth Scheme")]
public string ProxyAuthScheme {
  get {
    return _ProxyAuthScheme;
  }

  set {
    _ProxyAuthScheme = value;
    SetValue("Proxy Auth Scheme", value);
  }
}
/// <summary>
/// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
/// </summary>
[DefaultValue(true)]
[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
[DisplayName("Proxy Auto Detect")]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
public bool ProxyAutoDetect {
  get {
    return _ProxyAutoDetect;
  }

  set {
    // The default is true. Only this option and UseUnicodeRFC start as true among the boolean
    // options, and Clear and Remove both restore true for them.
    _ProxyAutoDetect = value;
    SetValue("Proxy Auto Detect", value);
  }
}
/// <summary>
/// A password, if authenticating with a proxy server.
/// </summary>
[DisplayName("Proxy Password")]
[DefaultValue("")]
[Description("A password, if authenticating with a proxy server.")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
[PasswordPropertyText(true)]
public string ProxyPassword {
  get {
    return _ProxyPassword;
  }

  set {
    _ProxyPassword = value;
    SetValue("Proxy Password", value);
  }
}
/// <summary>
/// The TCP port for the proxy ProxyServer (default: 80).
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Description("The TCP port for the proxy ProxyServer (default: 80).")]
[Category("Proxy")]
[DisplayName("Proxy Port")]
public string ProxyPort {
  get {
    return _ProxyPort;
  }

  set {
    _ProxyPort = value;
    SetValue("Proxy Port", value);
  }
}
/// <summary>
/// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
/// </summary>
[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
[DisplayName("Proxy Server")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Proxy")]
public string ProxyServer {
  get {
    return _ProxyServer;
  }

  set {
    _ProxyServer = value;
    SetValue("Proxy Server", value);
  }
}
/// <summary>
/// The SSL type to use when connecting to the proxy server (default: AUTO).
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
[Category("Proxy")]
[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
[DisplayName("Proxy SSL Type")]
public string ProxySSLType {
  get {
    return _ProxySSLType;
  }

  set {
    _ProxySSLType = value;
    SetValue("Proxy SSL Type", value);
  }
}
/// <summary>
/// A user name, if authentication is to be used for the proxy.
/// </summary>
[Category("Proxy")]
[Description("A user name, if authentication is to be used for the proxy.")]
[DisplayName("Proxy User")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public string ProxyUser {
  get {
    return _ProxyUser;
  }

  set {
    _ProxyUser = value;
    SetValue("Proxy User", value);
  }
}
/// <summary>
/// The time duration, in seconds, for which the in-memory cached data is reused.
/// </summary>
[Category("Caching")]
[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
[DefaultValue("")]
[DisplayName("Query Cache")]
[RefreshProperties(RefreshProperties.All)]
public string QueryCache {
  get {
    return _QueryCache;
  }

  set {
    _QueryCache = value;
    SetValue("Query Cache", value);
  }
}
/// <summary>
/// You can use this property to enforce read-only access to SAP from the provider.
/// </summary>
[Category("")]
[DisplayName("Readonly")]
[RefreshProperties(RefreshProperties.All)]
[Description("You can use this property to enforce read-only access to SAP from the provider.")]
[DefaultValue(false)]
public bool Readonly {
  get {
    return _Readonly;
  }

  set {
    // Only the flag is recorded; no method in this class checks it.
    _Readonly = value;
    SetValue("Readonly", value);
  }
}
/// <summary>
/// The function to use for reading table data.
/// </summary>
[Category("")]
[DefaultValue("RFC_READ_TABLE")]
[Description("The function to use for reading table data.")]
[DisplayName("Read Table Function")]
[RefreshProperties(RefreshProperties.All)]
public string ReadTableFunction {
  get {
    return _ReadTableFunction;
  }

  set {
    // Clear and Remove restore "RFC_READ_TABLE", matching the DefaultValue attribute.
    _ReadTableFunction = value;
    SetValue("Read Table Function", value);
  }
}
/// <summary>
/// The URL of the SOAP interface to connect with SAP.
/// </summary>
[MyBrowsable]
[RefreshProperties(RefreshProperties.All)]
[Description("The URL of the SOAP interface to connect with SAP.")]
[DisplayName("RFC Url")]
[Category("Authentication")]
[DefaultValue("")]
public string RFCUrl {
  get {
    return _RFCUrl;
  }

  set {
    _RFCUrl = value;
    SetValue("RFC Url", value);
  }
}
/// <summary>
/// An optional input detailing the path and file name of the external library.
/// </summary>
[Description("An optional input detailing the path and file name of the external library.")]
[RefreshProperties(RefreshProperties.All)]
[System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
[DefaultValue("")]
[Category("Security")]
[DisplayName("SNC Lib Path")]
public string SNCLibPath {
  get {
    return _SNCLibPath;
  }

  set {
    _SNCLibPath = value;
    SetValue("SNC Lib Path", value);
  }
}
/// <summary>
/// A boolean determining if you are using SNC. Set this to true to use SNC.
/// </summary>
[Category("Security")]
[DefaultValue(false)]
[DisplayName("SNC Mode")]
[RefreshProperties(RefreshProperties.All)]
[Description("A boolean determining if you are using SNC. Set this to true to use SNC.")]
public bool SNCMode {
  get {
    return _SNCMode;
  }

  set {
    _SNCMode = value;
    SetValue("SNC Mode", value);
  }
}
/// <summary>
/// An optional input with the name of your SNC connection.
/// </summary>
[Description("An optional input with the name of your SNC connection.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Security")]
[DisplayName("SNC Name")]
public string SNCName {
  get {
    return _SNCName;
  }

  set {
    _SNCName = value;
    SetValue("SNC Name", value);
  }
}
/// <summary>
/// The application server's SNC name. This is a required input when using SNC.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Security")]
[DefaultValue("")]
[DisplayName("SNC Partner Name")]
[Description("The application server's SNC name. This is a required input when using SNC.")]
public string SNCPartnerName {
  get {
    return _SNCPartnerName;
  }

  set {
    _SNCPartnerName = value;
    SetValue("SNC Partner Name", value);
  }
}
/// <summary>
/// The quality of protection for your SNC connection.
/// </summary>
[DefaultValue("")]
[Category("Security")]
[RefreshProperties(RefreshProperties.All)]
[Description("The quality of protection for your SNC connection.")]
[DisplayName("SNC Qop")]
public string SNCQop {
  get {
    return _SNCQop;
  }

  set {
    _SNCQop = value;
    SetValue("SNC Qop", value);
  }
}
/// <summary>
/// The certificate to be accepted from the server when connecting using SSL.
/// </summary>
[Description("The certificate to be accepted from the server when connecting using SSL.")]
[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("SSL Cert")]
[DefaultValue("")]
[Category("")]
public string SSLCert {
  get {
    return _SSLCert;
  }

  set {
    _SSLCert = value;
    SetValue("SSL Cert", value);
  }
}
/// <summary>
/// The System Id or R3Name of the SAP System is a string with a maximum of three characters. It is often used in load balancing connections.
/// </summary>
[DisplayName("System Id")]
[Description("The System Id or R3Name of the SAP System is a string with a maximum of three characters. It is often used in load balancing connections.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Category("Authentication")]
public string SystemId {
  get {
    return _SystemId;
  }

  set {
    _SystemId = value;
    SetValue("System Id", value);
  }
}
/// <summary>
/// The number by which the target system is defined.
/// </summary>
[DisplayName("System Number")]
[DefaultValue("0")]
[Category("")]
[MyBrowsable]
[Description("The number by which the target system is defined.")]
[RefreshProperties(RefreshProperties.All)]
public string SystemNumber {
  get {
    return _SystemNumber;
  }

  set {
    // The default is the text "0", not an empty string, in Clear, Remove and the DefaultValue
    // attribute alike.
    _SystemNumber = value;
    SetValue("System Number", value);
  }
}
/// <summary>
/// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
/// </summary>
[Category("Schema")]
[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
[DisplayName("Tables")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string Tables {
  get {
    return _Tables;
  }

  set {
    // The value is kept as one comma-separated string; no splitting happens in this class.
    _Tables = value;
    SetValue("Tables", value);
  }
}
/// <summary>
/// The value in seconds until the timeout error is thrown, canceling the operation.
/// </summary>
[Category("")]
[DefaultValue("60")]
[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
[DisplayName("Timeout")]
[RefreshProperties(RefreshProperties.All)]
public string Timeout {
  get {
    return _Timeout;
  }

  set {
    // The default is the text "60", restored by both Clear and Remove.
    _Timeout = value;
    SetValue("Timeout", value);
  }
}
/// <summary>
/// The user that is authenticating to the SAP system.
/// </summary>
[MyBrowsable]
[Description("The user that is authenticating to the SAP system.")]
[DisplayName("User")]
[Category("Authentication")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string User {
  get {
    return _User;
  }

  set {
    _User = value;
    SetValue("User", value);
  }
}
/// <summary>
/// A boolean indicating if you want to use RFC_GET_UNICODE_STRUCTURE to get structure information.
/// </summary>
[DefaultValue(true)]
[Description("A boolean indicating if you want to use RFC_GET_UNICODE_STRUCTURE to get structure information.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Use Unicode RFC")]
public bool UseUnicodeRFC {
  get {
    return _UseUnicodeRFC;
  }

  set {
    // The default is true, matching the DefaultValue attribute, and Remove restores true rather
    // than false.
    _UseUnicodeRFC = value;
    SetValue("Use Unicode RFC", value);
  }
}
/// <summary>
/// The verbosity level that determines the amount of detail included in the log file.
/// </summary>
[DefaultValue("1")]
[RefreshProperties(RefreshProperties.All)]
[Description("The verbosity level that determines the amount of detail included in the log file.")]
[Category("Logging")]
[DisplayName("Verbosity")]
    public string Verbosity {
      get {
        return _Verbosity;
      }

      set {
        // The default is the text "1", restored by Clear and Remove.
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Gets and sets by keyword, accepting any spacing and case, so "MaxRows", "max rows" and "Max
    /// Rows" all reach MaxRows. An unrecognized key throws in both directions. The base
    /// ConnectionString setter uses this setter for every parsed pair.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;

        // The typed value is returned, so boolean options come back boxed as bool, not as the
        // "True" text held in the dictionary.
        if (TryGetValue(key, out value)) {
          return value;
        }
        else {
          // Passthrough keys are not readable here. TryGetValue does not consult
          // UndocumentedProperties, so reading such a key throws even after it was set
          // successfully.
          throw InvalidKeyword(key);
        }
      }

      set {
        // A null value is converted rather than rejected: string options become "" through
        // Convert.ToString, and boolean options become false through Convert.ToBoolean.
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// This runs from the constructor and from the base ConnectionString setter before parsing. It
    /// resets the dictionary and every typed field to the same defaults that the DefaultValue
    /// attributes and Remove use.
    /// </summary>
    public override void Clear() {
      // base.Clear empties only the dictionary. The defaults below are written straight to the
      // fields without SetValue, so after Clear the properties already report their defaults while
      // the dictionary has no entries.
      base.Clear();
      this._AutoCache = false;
      this._CacheConnection = "";
      this._CacheLocation = "";
      this._CacheMetadata = false;
      this._Charset = "DEFAULT";
      this._Client = "";
      this._ConnectionType = "Classic";
      this._Destination = "";
      this._EndianType = "";
      this._FirewallPassword = "";
      this._FirewallPort = "";
      this._FirewallServer = "";
      this._FirewallType = "NONE";
      this._FirewallUser = "";
      this._GatewayHost = "";
      this._GatewayService = "";
      this._Group = "";
      this._Host = "";
      this._InitialValueMode = "Null";
      this._Language = "EN";
      this._Location = "";
      this._Logfile = "";
      this._MaxLogFileSize = "";
      this._MaxRows = "1000";
      this._MessageServer = "";
      this._Offline = false;
      this._Other = "";
      this._Pagesize = "";
      this._Password = "";
      this._ProxyAuthScheme = "";
      // Proxy auto-detection starts enabled, unlike the other boolean options apart from
      // UseUnicodeRFC.
      this._ProxyAutoDetect = true;
      this._ProxyPassword = "";
      this._ProxyPort = "";
      this._ProxyServer = "";
      this._ProxySSLType = "";
      this._ProxyUser = "";
      this._QueryCache = "";
      this._Readonly = false;
      this._ReadTableFunction = "RFC_READ_TABLE";
      this._RFCUrl = "";
      this._SNCLibPath = "";
      this._SNCMode = false;
      this._SNCName = "";
      this._SNCPartnerName = "";
      this._SNCQop = "";
      this._SSLCert = "";
      this._SystemId = "";
      this._SystemNumber = "0";
      this._Tables = "";
      this._Timeout = "60";
      this._User = "";
      this._UseUnicodeRFC = true;
      this._Verbosity = "1";
      // Passthrough values are dropped here, but the cached list of allowed passthrough names in
      // _providerUndocumentedPropertyList is kept.
      this._undocumentedProperties = null;
    }

    /// <summary>
    /// Unlike the base class, this lists all 53 known display-name keywords whether or not they are
    /// set. The spelling matches what SetValue stores, and passthrough keys are not included.
    /// </summary>
    public override ICollection Keys {
      get {
        // The collection is built once per instance on first access. It is read-only, so callers
        // cannot alter the cached list, and later calls return the same object.
        if (_validKeyWords == null) {
          var kwlist = new List<string>();
          kwlist.Add("Auto Cache");
          kwlist.Add("Cache Connection");
          kwlist.Add("Cache Location");
          kwlist.Add("Cache Metadata");
          kwlist.Add("Charset");
          kwlist.Add("Client");
          kwlist.Add("Connection Type");
          kwlist.Add("Destination");
          kwlist.Add("Endian Type");
          kwlist.Add("Firewall Password");
          kwlist.Add("Firewall Port");
          kwlist.Add("Firewall Server");
          kwlist.Add("Firewall Type");
          kwlist.Add("Firewall User");
          kwlist.Add("Gateway Host");
          kwlist.Add("Gateway Service");
          kwlist.Add("Group");
          kwlist.Add("Host");
          kwlist.Add("Initial Value Mode");
          kwlist.Add("Language");
          kwlist.Add("Location");
          kwlist.Add("Logfile");
          kwlist.Add("Max Log File Size");
          kwlist.Add("Max Rows");
          kwlist.Add("Message Server");
          kwlist.Add("Offline");
          kwlist.Add("Other");
          kwlist.Add("Pagesize");
          kwlist.Add("Password");
          kwlist.Add("Proxy Auth Scheme");
          kwlist.Add("Proxy Auto Detect");
          kwlist.Add("Proxy Password");
          kwlist.Add("Proxy Port");
          kwlist.Add("Proxy Server");
          kwlist.Add("Proxy SSL Type");
          kwlist.Add("Proxy User");
          kwlist.Add("Query Cache");
          kwlist.Add("Readonly");
          kwlist.Add("Read Table Function");
          kwlist.Add("RFC Url");
          kwlist.Add("SNC Lib Path");
          kwlist.Add("SNC Mode");
          kwlist.Add("SNC Name");
          kwlist.Add("SNC Partner Name");
          kwlist.Add("SNC Qop");
          kwlist.Add("SSL Cert");
          kwlist.Add("System Id");
          kwlist.Add("System Number");
          kwlist.Add("Tables");
          kwlist.Add("Timeout");
          kwlist.Add("User");
          kwlist.Add("Use Unicode RFC");
          kwlist.Add("Verbosity");
          _validKeyWords = new ReadOnlyCollection<string>(kwlist.ToArray());
        }

        return _validKeyWords;
      }
    }

    /// <summary>
    /// The key is matched case-insensitively against display names with spaces. Unlike the indexer,
    /// whitespace is not stripped, so Remove("MaxRows") returns false while Remove("max rows")
    /// works.
    /// </summary>
    public override bool Remove(string key) {
      // The field is reset only when base.Remove actually deleted an entry. Example: on a fresh
      // builder Remove("Host") finds no "Host" entry, falls through to return false and leaves
      // _Host alone. After Host = "h1" was set, it deletes the entry, resets _Host to "" and
      // returns true.
      if (0 == _comparer.Compare(key, "Auto Cache") && base.Remove(key)) {
        this._AutoCache = false;
        return true;
      }

      if (0 == _comparer.Compare(key, "Cache Connection") && base.Remove(key)) {
        this._CacheConnection = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Cache Location") && base.Remove(key)) {
        this._CacheLocation = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Cache Metadata") && base.Remove(key)) {
        this._CacheMetadata = false;
        return true;
      }

      if (0 == _comparer.Compare(key, "Charset") && base.Remove(key)) {
        this._Charset = "DEFAULT";
        return true;
      }

      if (0 == _comparer.Compare(key, "Client") && base.Remove(key)) {
        this._Client = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Connection Type") && base.Remove(key)) {
        this._ConnectionType = "Classic";
        return true;
      }

      if (0 == _comparer.Compare(key, "Destination") && base.Remove(key)) {
        this._Destination = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Endian Type") && base.Remove(key)) {
        this._EndianType = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Firewall Password") && base.Remove(key)) {
        this._FirewallPassword = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Firewall Port") && base.Remove(key)) {
        this._FirewallPort = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Firewall Server") && base.Remove(key)) {
        this._FirewallServer = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Firewall Type") && base.Remove(key)) {
        this._FirewallType = "NONE";
        return true;
      }

      if (0 == _comparer.Compare(key, "Firewall User") && base.Remove(key)) {
        this._FirewallUser = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Gateway Host") && base.Remove(key)) {
        this._GatewayHost = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Gateway Service") && base.Remove(key)) {
        this._GatewayService = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Group") && base.Remove(key)) {
        this._Group = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Host") && base.Remove(key)) {
        this._Host = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Initial Value Mode") && base.Remove(key)) {
        this._InitialValueMode = "Null";
        return true;
      }

      if (0 == _comparer.Compare(key, "Language") && base.Remove(key)) {
        this._Language = "EN";
        return true;
      }

      if (0 == _comparer.Compare(key, "Location") && base.Remove(key)) {
        this._Location = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Logfile") && base.Remove(key)) {
        this._Logfile = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key)) {
        this._MaxLogFileSize = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Max Rows") && base.Remove(key)) {
        this._MaxRows = "1000";
        return true;
      }

      if (0 == _comparer.Compare(key, "Message Server") && base.Remove(key)) {
        this._MessageServer = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Offline") && base.Remove(key)) {
        this._Offline = false;
        return true;
      }

      if (0 == _comparer.Compare(key, "Other") && base.Remove(key)) {
        this._Other = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Pagesize") && base.Remove(key)) {
        this._Pagesize = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Password") && base.Remove(key)) {
        this._Password = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Proxy Auth Scheme") && base.Remove(key)) {
        this._ProxyAuthScheme = "";
        return true;
      }

      // Removing this option resets the field to true, not false, matching its default.
      if (0 == _comparer.Compare(key, "Proxy Auto Detect") && base.Remove(key)) {
        this._ProxyAutoDetect = true;
        return true;
      }

      if (0 == _comparer.Compare(key, "Proxy Password") && base.Remove(key)) {
        this._ProxyPassword = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Proxy Port") && base.Remove(key)) {
        this._ProxyPort = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Proxy Server") && base.Remove(key)) {
        this._ProxyServer = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Proxy SSL Type") && base.Remove(key)) {
        this._ProxySSLType = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Proxy User") && base.Remove(key)) {
        this._ProxyUser = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Query Cache") && base.Remove(key)) {
        this._QueryCache = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Readonly") && base.Remove(key)) {
        this._Readonly = false;
        return true;
      }

      if (0 == _comparer.Compare(key, "Read Table Function") && base.Remove(key)) {
        this._ReadTableFunction = "RFC_READ_TABLE";
        return true;
      }

      if (0 == _comparer.Compare(key, "RFC Url") && base.Remove(key)) {
        this._RFCUrl = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "SNC Lib Path") && base.Remove(key)) {
        this._SNCLibPath = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "SNC Mode") && base.Remove(key)) {
        this._SNCMode = false;
        return true;
      }

      if (0 == _comparer.Compare(key, "SNC Name") && base.Remove(key)) {
        this._SNCName = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "SNC Partner Name") && base.Remove(key)) {
        this._SNCPartnerName = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "SNC Qop") && base.Remove(key)) {
        this._SNCQop = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "SSL Cert") && base.Remove(key)) {
        this._SSLCert = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "System Id") && base.Remove(key)) {
        this._SystemId = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "System Number") && base.Remove(key)) {
        this._SystemNumber = "0";
        return true;
      }

      if (0 == _comparer.Compare(key, "Tables") && base.Remove(key)) {
        this._Tables = "";
        return true;
      }

      if (0 == _comparer.Compare(key, "Timeout") && base.Remove(key)) {
        this._Timeout = "60";
        return true;
      }

      if (0 == _comparer.Compare(key, "User") && base.Remove(key)) {
        this._User = "";
        return true;
      }

      // Like ProxyAutoDetect, removal restores true, since true is this option's default.
      if (0 == _comparer.Compare(key, "Use Unicode RFC") && base.Remove(key)) {
        this._UseUnicodeRFC = true;
        return true;
      }

      if (0 == _comparer.Compare(key, "Verbosity") && base.Remove(key)) {
        this._Verbosity = "1";
        return true;
      }

      // This is reached for unknown keys, passthrough keys, keys written without spaces, and known
      // keys that have no dictionary entry. Nothing is changed in any of these cases.
      return false;
    }

    /// <summary>
    /// This builds the exception but does not throw it; both indexer accessors throw what it
    /// returns. The message comes from App.Items.MessageFormatter.n, with the caller's keyword as
    /// its only argument.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// This writes through base[key], the inherited indexer, not the override in this class, so the
    /// display-name key is stored as is and TrySetValue is not entered again. Convert.ToString
    /// turns true into "True" and null into "".
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = Convert.ToString(value);
    }

    /// <summary>
    /// The key is normalized by removing all whitespace and then compared case-insensitively with
    /// each option's run-together name; the first match returns that field's current value.
    /// Example: on a fresh builder TryGetValue("Max Rows") returns true with "1000", although the
    /// dictionary has no "Max Rows" entry.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      // A null key makes Regex.Replace throw ArgumentNullException before any comparison is made.
      key = Regex.Replace(key, @"\s+", string.Empty);
      // value is reset first, so every false return leaves it null.
      value = null;
      // These comparisons use whitespace-free names, so "Auto Cache", "AutoCache" and "auto
      // cache" all match here.
      if (0 == _comparer.Compare(key, "autocache")) {
        value = AutoCache;
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection")) {
        value = CacheConnection;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation")) {
        value = CacheLocation;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata")) {
        value = CacheMetadata;
        return true;
      }
      if (0 == _comparer.Compare(key, "charset")) {
        value = Charset;
        return true;
      }
      if (0 == _comparer.Compare(key, "client")) {
        value = Client;
        return true;
      }
      if (0 == _comparer.Compare(key, "connectiontype")) {
        value = ConnectionType;
        return true;
      }
      if (0 == _comparer.Compare(key, "destination")) {
        value = Destination;
        return true;
      }
      if (0 == _comparer.Compare(key, "endiantype")) {
        value = EndianType;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallpassword")) {
        value = FirewallPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallport")) {
        value = FirewallPort;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallserver")) {
        value = FirewallServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalltype")) {
        value = FirewallType;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalluser")) {
        value = FirewallUser;
        return true;
      }
      if (0 == _comparer.Compare(key, "gatewayhost")) {
        value = GatewayHost;
        return true;
      }
      if (0 == _comparer.Compare(key, "gatewayservice")) {
        value = GatewayService;
        return true;
      }
      if (0 == _comparer.Compare(key, "group")) {
        value = Group;
        return true;
      }
      if (0 == _comparer.Compare(key, "host")) {
        value = Host;
        return true;
      }
      if (0 == _comparer.Compare(key, "initialvaluemode")) {
        value = InitialValueMode;
        return true;
      }
      if (0 == _comparer.Compare(key, "language")) {
        value = Language;
        return true;
      }
      if (0 == _comparer.Compare(key, "location")) {
        value = Location;
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile")) {
        value = Logfile;
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        value = MaxLogFileSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "maxrows")) {
        value = MaxRows;
        return true;
      }
      if (0 == _comparer.Compare(key, "messageserver")) {
        value = MessageServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "offline")) {
        value = Offline;
        return true;
      }
      if (0 == _comparer.Compare(key, "other")) {
        value = Other;
        return true;
      }
      if (0 == _comparer.Compare(key, "pagesize")) {
        value = Pagesize;
        return true;
      }
      if (0 == _comparer.Compare(key, "password")) {
        value = Password;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyauthscheme")) {
        value = ProxyAuthScheme;
        return true;
      }
      // Boolean options such as this one are returned as bool values, not as text.
      if (0 == _comparer.Compare(key, "proxyautodetect")) {
        value = ProxyAutoDetect;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxypassword")) {
        value = ProxyPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyport")) {
        value = ProxyPort;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyserver")) {
        value = ProxyServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyssltype")) {
        value = ProxySSLType;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyuser")) {
        value = ProxyUser;
        return true;
      }
      if (0 == _comparer.Compare(key, "querycache")) {
        value = QueryCache;
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly")) {
        value = Readonly;
        return true;
      }
      if (0 == _comparer.Compare(key, "readtablefunction")) {
        value = ReadTableFunction;
        return true;
      }
      if (0 == _comparer.Compare(key, "rfcurl")) {
        value = RFCUrl;
        return true;
      }
      if (0 == _comparer.Compare(key, "snclibpath")) {
        value = SNCLibPath;
        return true;
      }
      if (0 == _comparer.Compare(key, "sncmode")) {
        value = SNCMode;
        return true;
      }
      if (0 == _comparer.Compare(key, "sncname")) {
        value = SNCName;
        return true;
      }
      if (0 == _comparer.Compare(key, "sncpartnername")) {
        value = SNCPartnerName;
        return true;
      }
      if (0 == _comparer.Compare(key, "sncqop")) {
        value = SNCQop;
        return true;
      }
      if (0 == _comparer.Compare(key, "sslcert")) {
        value = SSLCert;
        return true;
      }
      if (0 == _comparer.Compare(key, "systemid")) {
        value = SystemId;
        return true;
      }
      if (0 == _comparer.Compare(key, "systemnumber")) {
        value = SystemNumber;
        return true;
      }
      if (0 == _comparer.Compare(key, "tables")) {
        value = Tables;
        return true;
      }
      if (0 == _comparer.Compare(key, "timeout")) {
        value = Timeout;
        return true;
      }
      if (0 == _comparer.Compare(key, "user")) {
        value = User;
        return true;
      }
      if (0 == _comparer.Compare(key, "useunicoderfc")) {
        value = UseUnicodeRFC;
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity")) {
        value = Verbosity;
        return true;
      }
      // Unknown keys and passthrough keys end here with value null; UndocumentedProperties is
      // never searched.
      return false;
    }

    /// <summary>
    /// The dictionary is created on first access, including the access from TrySetValue. It is
    /// internal, so other code in the assembly can read the passthrough values. Keys use the
    /// whitespace-free lowercase form: "Culture=fr" in a connection string is stored as "culture"
    /// with the value "fr".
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
    /// Combines the fixed default names with extra names taken from the "UndocumentedProperties"
    /// value. It is computed once, on its first use from TrySetValue.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

          // The string obtained for "UndocumentedProperties" is optional; when it is null or
          // empty, only the default names are allowed.
          String providerPassthroughProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          if (!string.IsNullOrEmpty(providerPassthroughProperties)) {
            // Each item that A returns for that string, called with true and a comma, is
            // normalized below before being added.
            var propertyList = App.Items.AttributeHelper.A(providerPassthroughProperties, true, ",");
            foreach (var property in propertyList) {
              // Entries are lowercased and stripped of whitespace to match the form TrySetValue
              // produces, because List.Contains compares case-sensitively; for example " Max
              // Precision" becomes "maxprecision". A name that is already a default is added
              // again, which does no harm because the list is only used with Contains.
              var normalizedProperty = Regex.Replace(property.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(normalizedProperty);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }
    /// <summary>
    /// A new list is returned on each call, so the provider names added later go only into this
    /// instance's copy. The entries are already whitespace-free and lowercase, the form TrySetValue
    /// compares against.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      var list = new List<string>(new string[] {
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
      return list;
    }

    /// <summary>
    /// Routes a keyword to the matching typed property, whose setter updates both its field and the
    /// dictionary. It returns false only when the key matches neither a named option nor a
    /// passthrough name. Boolean options go through Convert.ToBoolean, so "true" or "FALSE" parse,
    /// but "yes" throws FormatException, which the indexer does not catch.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Lowercasing does not matter for the case-insensitive comparisons, but the passthrough
      // lookup at the end is case-sensitive and needs it.
      key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
      if (0 == _comparer.Compare(key, "autocache")) {
        // Assigning through the property rather than the field is what keeps the dictionary in
        // step; writing only _AutoCache would leave ConnectionString without the new value.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection")) {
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
      if (0 == _comparer.Compare(key, "charset")) {
        Charset = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "client")) {
        Client = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "connectiontype")) {
        ConnectionType = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "destination")) {
        Destination = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "endiantype")) {
        EndianType = Convert.ToString(value);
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
      if (0 == _comparer.Compare(key, "gatewayhost")) {
        GatewayHost = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "gatewayservice")) {
        GatewayService = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "group")) {
        Group = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "host")) {
        Host = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "initialvaluemode")) {
        InitialValueMode = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "language")) {
        Language = Convert.ToString(value);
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
      if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maxrows")) {
        // Example: an int 50 becomes "50". Any text is accepted here without a range check.
        MaxRows = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "messageserver")) {
        MessageServer = Convert.ToString(value);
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
      if (0 == _comparer.Compare(key, "pagesize")) {
        Pagesize = Convert.ToString(value);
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
        // Convert.ToBoolean(null) gives false, so an explicit null turns auto-detection off even
        // though the default is true.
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
      if (0 == _comparer.Compare(key, "readtablefunction")) {
        ReadTableFunction = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "rfcurl")) {
        RFCUrl = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "snclibpath")) {
        SNCLibPath = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sncmode")) {
        SNCMode = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sncname")) {
        SNCName = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sncpartnername")) {
        SNCPartnerName = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sncqop")) {
        SNCQop = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sslcert")) {
        SSLCert = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "systemid")) {
        SystemId = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "systemnumber")) {
        SystemNumber = Convert.ToString(value);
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
      if (0 == _comparer.Compare(key, "useunicoderfc")) {
        UseUnicodeRFC = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity")) {
        Verbosity = Convert.ToString(value);
        return true;
      }
      // This is reached only when no named option matched. The key has its whitespace stripped and
      // is lowercased, like the list entries.
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        // Indexer assignment replaces any earlier value for the same key, so when a connection
        // string repeats a passthrough key, the last occurrence wins. The value is stored as text
        // and kept out of the base dictionary.
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      // The indexer turns this false into an ArgumentException that names the key as the caller
      // passed it, before normalization.
      return false;
    }
  }
}
