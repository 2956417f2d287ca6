/*
 * Keeps the typed connection options of the MSProject provider in step with the text key/value
 * pairs held by DbConnectionStringBuilder. Each property setter stores its value in a private
 * field and, through SetValue, as a text pair under its spaced display name. TryGetValue reads the
 * fields back, so a known key yields a value, its default when no pair is stored. Text that comes
 * in through the indexer or through ConnectionString goes to TrySetValue, which strips spaces from
 * the key and either calls the matching setter or files the value in a side dictionary of extra
 * options. Clear and Remove reset the fields to defaults that must agree with each DefaultValue
 * attribute, and the constructor runs Clear before parsing so that no field starts null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelneVio.MSProject {

  /// <summary>
  /// DefaultProperty names Url as the property a designer selects first when it shows this builder.
  /// </summary>
  [TypeConverter(typeof(MSProjectConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Url")]
  public class MSProjectConnectionStringBuilder : DbConnectionStringBuilder {
    #region Members
  
    /// <summary>
    /// Backing fields, one for each public property and 49 in all. Setters write them before
    /// writing the base pair, TryGetValue reads them, and Clear and Remove reset them. Boolean
    /// options keep a real bool here, while the base dictionary keeps only the text "True" or
    /// "False", so the setters are the only link between the two views.
    /// </summary>
    string _AuthCookie;
    string _AuthScheme;
    bool _AutoCache;
    string _CacheConnection;
    string _CacheLocation;
    bool _CacheMetadata;
    string _CacheProvider;
    string _CallbackURL;
    bool _ContinueOnError;
    string _CustomHeaders;
    string _CustomUrlParams;
    string _DataFormat;
    string _FirewallPassword;
    string _FirewallPort;
    string _FirewallServer;
    string _FirewallType;
    string _FirewallUser;
    string _KerberosSPN;
    string _Location;
    string _Logfile;
    string _MaxLogFileSize;
    string _OAuthAccessTokenURL;
    string _OAuthAuthorizationURL;
    string _OAuthClientId;
    string _OAuthClientSecret;
    string _OAuthParams;
    string _OAuthRequestTokenURL;
    string _OAuthVersion;
    string _ODataVersion;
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
    string _SSLServerCert;
    string _Tables;
    string _Timeout;
    string _Url;
    string _UseEtags;
    string _UseIdUrl;
    string _User;
    string _Verbosity;
    /// <summary>
    /// Side store for options accepted through the extra-option list in TrySetValue. Keys are
    /// lowercase with no spaces and values are their text form. The dictionary is created on first
    /// use through UndocumentedProperties and set to null by Clear. It is never written to the base
    /// dictionary, so these options do not appear in ConnectionString text.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Cache of the accepted extra-option names. ProviderUndocumentedPropertyList fills it once per
    /// instance from the built-in list plus the configured setting, and Clear leaves it in place.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;
    #endregion

    /// <summary>
    /// Chains with an empty string, which the ConnectionString setter replaces with
    /// GetDefaultConnectionString, so a new builder starts with the text "Offline=False".
    /// </summary>
    public MSProjectConnectionStringBuilder() : this("") {}

    #region Overridable Methods

    /// <summary>
    /// Keys fills this on its first read and returns the same read-only list on every later read
    /// for this instance.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparer used for every key dispatch in Remove, TryGetValue and
    /// TrySetValue. "OFFLINE", "offline" and "Offline" all compare equal, and culture rules play no
    /// part.
    /// </summary>
    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    #endregion

    #region Constructors

    /// <summary>
    /// Field initializers have already run here, but the 49 option fields are still null, so Clear
    /// must run first to seed the defaults. GetDefaultConnectionString reads Offline, which Clear
    /// has just set to false. The ConnectionString assignment then parses the given text on top of
    /// those defaults.
    /// </summary>
    public MSProjectConnectionStringBuilder(string connString) {
      this.Clear();
      ConnectionString = connString;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Declared without override, so it hides the base property. Code that holds this object as a
    /// DbConnectionStringBuilder reaches the base property directly and skips the empty-string
    /// substitution below.
    /// </summary>
    public string ConnectionString {
      get {
        // The base builds this text from the stored pairs, keyed by the spaced names that SetValue
        // uses, such as Auth Scheme=NTLM.
        return base.ConnectionString;
      }
      set {
        // Null and empty are treated alike. The default text is built from the current Offline
        // value before the base setter runs. For example, if Offline is true and "" is assigned,
        // the text becomes "Offline=True" and Offline is still true after parsing.
        if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = this.GetDefaultConnectionString();
        } else {
          // The base setter parses the text, calls this class's Clear and hands each pair to the
          // overridden indexer. Assigning a connection string therefore replaces every option
          // instead of merging with the earlier ones. An unknown keyword ends in the
          // ArgumentException that the indexer throws.
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// If the default connection string needs to be changed, use this function.
    /// </summary>
    public string GetDefaultConnectionString() {
      // string.Format writes the bool through its ToString, giving "Offline=False" or
      // "Offline=True". Only Offline is carried over, so every other option starts from the value
      // that Clear gives it.
      return string.Format("Offline={0}", Offline);
    }

    /// <summary>
    /// The indexer and parser also accept this option as "AuthCookie" or "authcookie", because
    /// TrySetValue and TryGetValue strip whitespace and ignore case. Remove needs the spaced form
    /// "Auth Cookie".
    /// </summary>
    [DefaultValue(""), RefreshProperties(RefreshProperties.All), Category("Authentication"), DisplayName("Auth Cookie"), Description("The cookie to use for authenticating to the online SharePoint server.")]
    public string AuthCookie {
      get { return _AuthCookie; }
      set {
        _AuthCookie = value;
        SetValue("Auth Cookie", value);
      }
    }

    /// <summary>
    /// The default "SHAREPOINTONLINE" appears in three places that must agree: this DefaultValue
    /// attribute, Clear and Remove. The setter stores whatever text it receives; the candidate list
    /// is carried only by the attribute.
    /// </summary>
    [DefaultValue("SHAREPOINTONLINE"), MyBrowsable, Category("Authentication"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("Auth Scheme"), Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE."), CandidateValue("NONE,NTLM,BASIC,DIGEST,NEGOTIATE,SHAREPOINTONLINE"), RefreshProperties(RefreshProperties.All)]
    public string AuthScheme {
      get { return _AuthScheme; }
      set {
        _AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }

    /// <summary>
    /// First of the bool options. SetValue turns the bool into "True" or "False" for the base pair.
    /// Text that arrives through the indexer goes through Convert.ToBoolean, which accepts "true"
    /// or "FALSE" in any case, turns a null value into false and throws FormatException for "1" or
    /// "yes".
    /// </summary>
    [DefaultValue(false), Category("Caching"), DisplayName("Auto Cache"), Description("The AutoCache property controls automatic caching of data."), RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// The value is itself a connection string. When the base writes ConnectionString it quotes any
    /// value holding ';' or '=', so this nested text reads back as a single value.
    /// </summary>
    [DefaultValue(""), Category("Caching"), DisplayName("Cache Connection"), Description("The connection string for the cache database."), RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get { return _CacheConnection; }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// Empty by default in the attribute, in Clear and in Remove alike. No path check happens here;
    /// the text is stored exactly as given.
    /// </summary>
    [DefaultValue(""), Category("Caching"), DisplayName("Cache Location"), Description("Specifies the path to the cache when caching to a file."), RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get { return _CacheLocation; }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// Bool option with default false. TryGetValue returns it as a boxed bool, not as the "False"
    /// text held in the base dictionary.
    /// </summary>
    [DefaultValue(false), Category("Caching"), DisplayName("Cache Metadata"), Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."), RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get { return _CacheMetadata; }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    [DefaultValue(""), Category("Caching"), DisplayName("Cache Provider"), Description("The name of the provider to be used to cache data."), RefreshProperties(RefreshProperties.All)]
    public string CacheProvider {
      get { return _CacheProvider; }
      set {
        _CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Looked up as "callbackurl" once spaces are removed. Because matching ignores case, "Callback
    /// URL", "CallbackUrl" and "callback url" all reach this property.
    /// </summary>
    [DefaultValue(""), Category("OAuth"), DisplayName("Callback URL"), Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings."), RefreshProperties(RefreshProperties.All)]
    public string CallbackURL {
      get { return _CallbackURL; }
      set {
        _CallbackURL = value;
        SetValue("Callback URL", value);
      }
    }

    /// <summary>
    /// Remove resets this to false only when a "Continue On Error" pair was actually stored;
    /// otherwise the field keeps its current value.
    /// </summary>
    [DefaultValue(false), Category("Misc"), DisplayName("Continue On Error"), Description("Whether or not to continue after encountering an error on a batch request."), RefreshProperties(RefreshProperties.All)]
    public bool ContinueOnError {
      get { return _ContinueOnError; }
      set {
        _ContinueOnError = value;
        SetValue("Continue On Error", value);
      }
    }

    [DefaultValue(""), Category("Misc"), DisplayName("Custom Headers"), Description("Other headers as determined by the user (optional)."), RefreshProperties(RefreshProperties.All)]
    public string CustomHeaders {
      get { return _CustomHeaders; }
      set {
        _CustomHeaders = value;
        SetValue("Custom Headers", value);
      }
    }

    /// <summary>
    /// Held as one text value. Any '&amp;' or '=' characters stay inside it, because the base
    /// quotes such a value when it writes ConnectionString.
    /// </summary>
    [DefaultValue(""), Category("Misc"), DisplayName("Custom Url Params"), Description("The custom query string to be included in the request."), RefreshProperties(RefreshProperties.All)]
    public string CustomUrlParams {
      get { return _CustomUrlParams; }
      set {
        _CustomUrlParams = value;
        SetValue("Custom Url Params", value);
      }
    }

    /// <summary>
    /// The default is the empty string, which is not one of the two candidates. The setter accepts
    /// it, and any other text, without checking.
    /// </summary>
    [DefaultValue(""), Category("Misc"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("Data Format"), Description("The data format to retrieve data in. Select either ATOM or JSON."), CandidateValue("ATOM,JSON"), RefreshProperties(RefreshProperties.All)]
    public string DataFormat {
      get { return _DataFormat; }
      set {
        _DataFormat = value;
        SetValue("Data Format", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText masks the value only in a property grid. The setter still stores the
    /// text in the field and in the base pair, so it is part of the ConnectionString output.
    /// </summary>
    [DefaultValue(""), Category("Firewall"), PasswordPropertyText(true), DisplayName("Firewall Password"), Description("A password, if authentication is required to connect through a firewall."), RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword {
      get { return _FirewallPassword; }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Kept as a string, so "8080" and "abc" are both stored unchanged; this class does no number
    /// parsing.
    /// </summary>
    [DefaultValue(""), Category("Firewall"), DisplayName("Firewall Port"), Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."), RefreshProperties(RefreshProperties.All)]
    public string FirewallPort {
      get { return _FirewallPort; }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    [DefaultValue(""), Category("Firewall"), DisplayName("Firewall Server"), Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."), RefreshProperties(RefreshProperties.All)]
    public string FirewallServer {
      get { return _FirewallServer; }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// Default "NONE" must match the value in Clear and in Remove, unlike most options here, whose
    /// default is empty.
    /// </summary>
    [DefaultValue("NONE"), Category("Firewall"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("Firewall Type"), Description("The type of firewall to connect through."), CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"), RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get { return _FirewallType; }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    [DefaultValue(""), Category("Firewall"), DisplayName("Firewall User"), Description("The user name to authenticate with the firewall."), RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    [DefaultValue(""), Category("Misc"), DisplayName("Kerberos SPN"), Description("The service principal name for the Kerberos domain controller."), RefreshProperties(RefreshProperties.All)]
    public string KerberosSPN {
      get { return _KerberosSPN; }
      set {
        _KerberosSPN = value;
        SetValue("Kerberos SPN", value);
      }
    }

    /// <summary>
    /// The Editor attribute changes only how a designer edits the value. The stored value is still
    /// a plain string with an empty default.
    /// </summary>
    [DefaultValue(""), Category("Schema"), DisplayName("Location"), Description("A path to the directory that contains the schema files defining tables, views, and stored procedures."), Editor(typeof(FolderSelector),typeof(UITypeEditor)), RefreshProperties(RefreshProperties.All)]
    public string Location {
      get { return _Location; }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }

    [DefaultValue(""), Category("Logging"), DisplayName("Logfile"), Description("A path to the log file."), Editor(typeof(FileSelector),typeof(UITypeEditor)), RefreshProperties(RefreshProperties.All)]
    public string Logfile {
      get { return _Logfile; }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// Size text such as "10MB" is stored unchanged; no unit parsing happens here.
    /// </summary>
    [DefaultValue(""), Category("Logging"), DisplayName("Max Log File Size"), Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."), RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    [DefaultValue(""), Category("OAuth"), DisplayName("OAuth Access Token URL"), Description("The URL to retrieve the OAuth access token from."), RefreshProperties(RefreshProperties.All)]
    public string OAuthAccessTokenURL {
      get { return _OAuthAccessTokenURL; }
      set {
        _OAuthAccessTokenURL = value;
        SetValue("OAuth Access Token URL", value);
      }
    }

    [DefaultValue(""), Category("OAuth"), DisplayName("OAuth Authorization URL"), Description("The authorization URL for the OAuth service."), RefreshProperties(RefreshProperties.All)]
    public string OAuthAuthorizationURL {
      get { return _OAuthAuthorizationURL; }
      set {
        _OAuthAuthorizationURL = value;
        SetValue("OAuth Authorization URL", value);
      }
    }

    [DefaultValue(""), Category("OAuth"), DisplayName("OAuth Client Id"), Description("The client Id assigned when you register your application with an OAuth authorization server."), RefreshProperties(RefreshProperties.All)]
    public string OAuthClientId {
      get { return _OAuthClientId; }
      set {
        _OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }

    [DefaultValue(""), Category("OAuth"), DisplayName("OAuth Client Secret"), Description("The client secret assigned when you register your application with an OAuth authorization server."), RefreshProperties(RefreshProperties.All)]
    public string OAuthClientSecret {
      get { return _OAuthClientSecret; }
      set {
        _OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }

    /// <summary>
    /// The comma-separated list is a single value to this builder; it is stored and returned whole,
    /// with no splitting.
    /// </summary>
    [DefaultValue(""), Category("OAuth"), DisplayName("OAuth Params"), Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value."), RefreshProperties(RefreshProperties.All)]
    public string OAuthParams {
      get { return _OAuthParams; }
      set {
        _OAuthParams = value;
        SetValue("OAuth Params", value);
      }
    }

    [DefaultValue(""), Category("OAuth"), DisplayName("OAuth Request Token URL"), Description("The URL the service provides to retrieve request tokens from. Required in OAuth 1.0."), RefreshProperties(RefreshProperties.All)]
    public string OAuthRequestTokenURL {
      get { return _OAuthRequestTokenURL; }
      set {
        _OAuthRequestTokenURL = value;
        SetValue("OAuth Request Token URL", value);
      }
    }

    /// <summary>
    /// Empty by default, which is outside the candidates "1.0" and "2.0". The value stays text, so
    /// "2" and "2.0" are different values here.
    /// </summary>
    [DefaultValue(""), Category("OAuth"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("OAuth Version"), Description("The version of OAuth being used. Enter 1.0 or 2.0."), CandidateValue("1.0,2.0"), RefreshProperties(RefreshProperties.All)]
    public string OAuthVersion {
      get { return _OAuthVersion; }
      set {
        _OAuthVersion = value;
        SetValue("OAuth Version", value);
      }
    }

    /// <summary>
    /// Default "AUTO" must match Clear and Remove. TryGetValue finds this option under
    /// "odataversion".
    /// </summary>
    [DefaultValue("AUTO"), Category("Misc"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("OData Version"), Description("The version of OData to use. By default the provider will attempt to auto detect the version."), CandidateValue("AUTO,2.0,3.0,4.0"), RefreshProperties(RefreshProperties.All)]
    public string ODataVersion {
      get { return _ODataVersion; }
      set {
        _ODataVersion = value;
        SetValue("OData Version", value);
      }
    }

    /// <summary>
    /// Besides its own pair, this value feeds GetDefaultConnectionString. It therefore decides the
    /// text used whenever ConnectionString is assigned null or empty.
    /// </summary>
    [DefaultValue(false), Category("Caching"), DisplayName("Offline"), Description("Use offline mode to get the data from the cache instead of the live source."), RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get { return _Offline; }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// One free-text value. Any name=value content inside it is not split into separate options by
    /// this builder.
    /// </summary>
    [DefaultValue(""), Category(""), DisplayName("Other"), Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."), RefreshProperties(RefreshProperties.All)]
    public string Other {
      get { return _Other; }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// As with the other password fields, masking affects only designer display. Remove("Password")
    /// resets the field to "" only when a stored pair exists.
    /// </summary>
    [MyBrowsable, PasswordPropertyText(true), DefaultValue(""), Category("Authentication"), DisplayName("Password"), Description("The password used to authenticate to the MSProject site."), RefreshProperties(RefreshProperties.All)]
    public string Password {
      get { return _Password; }
      set {
        _Password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// Empty by default even though several candidates are listed; the setter does not pick one of
    /// them when none is given.
    /// </summary>
    [DefaultValue(""), Category("Proxy"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("Proxy Auth Scheme"), Description("The proxy server authorization scheme (default: BASIC)."), CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme {
      get { return _ProxyAuthScheme; }
      set {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// The only bool option whose default is true. Clear and Remove both set it to true, so after
    /// its pair is removed TryGetValue still returns true while the base dictionary holds no "Proxy
    /// Auto Detect" entry.
    /// </summary>
    [DefaultValue(true), Category("Proxy"), DisplayName("Proxy Auto Detect"), Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings."), RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    [DefaultValue(""), Category("Proxy"), PasswordPropertyText(true), DisplayName("Proxy Password"), Description("A password, if authenticating with a proxy server."), RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword {
      get { return _ProxyPassword; }
      set {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    [DefaultValue(""), Category("Proxy"), DisplayName("Proxy Port"), Description("The TCP port for the proxy ProxyServer (default: 80)."), RefreshProperties(RefreshProperties.All)]
    public string ProxyPort {
      get { return _ProxyPort; }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    [DefaultValue(""), Category("Proxy"), DisplayName("Proxy Server"), Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."), RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get { return _ProxyServer; }
      set {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    /// <summary>
    /// Matched as "proxyssltype" once spaces are removed, so "Proxy SSL Type" and "ProxySslType"
    /// reach the same property.
    /// </summary>
    [DefaultValue(""), Category("Proxy"), TypeConverter(typeof(MSProjectConnectionStringBuilderConverter)), DisplayName("Proxy SSL Type"), Description("The SSL type to use when connecting to the proxy server (default: AUTO)."), CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL"), RefreshProperties(RefreshProperties.All)]
    public string ProxySSLType {
      get { return _ProxySSLType; }
      set {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    [DefaultValue(""), Category("Proxy"), DisplayName("Proxy User"), Description("A user name, if authentication is to be used for the proxy."), RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get { return _ProxyUser; }
      set {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    /// <summary>
    /// The seconds are held as text, so "30" and "30.5" are both stored unchanged; there is no
    /// range or numeric check here.
    /// </summary>
    [DefaultValue(""), Category("Caching"), DisplayName("Query Cache"), Description("The time duration, in seconds, for which the in-memory cached data is reused."), RefreshProperties(RefreshProperties.All)]
    public string QueryCache {
      get { return _QueryCache; }
      set {
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }

    /// <summary>
    /// Bool option. "readonly" is matched before any extra-option lookup, so "Readonly=true" in a
    /// connection string sets this property to true.
    /// </summary>
    [DefaultValue(false), Category(""), DisplayName("Readonly"), Description("You can use this property to enforce read-only access to MSProject from the provider."), RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get { return _Readonly; }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// The multiline editor lets the value hold line breaks. It is still one string in the field
    /// and one base pair.
    /// </summary>
    [DefaultValue(""), Category(""), DisplayName("SSL Server Cert"), Description("The certificate to be accepted from the server when connecting using TLS/SSL."), RefreshProperties(RefreshProperties.All), Editor(typeof(System.ComponentModel.Design.MultilineStringEditor),typeof(UITypeEditor))]
    public string SSLServerCert {
      get { return _SSLServerCert; }
      set {
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// A list such as "TableA,TableB" is kept as one text value. This class does no splitting or
    /// trimming of the table names.
    /// </summary>
    [DefaultValue(""), Category("Schema"), DisplayName("Tables"), Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."), RefreshProperties(RefreshProperties.All)]
    public string Tables {
      get { return _Tables; }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// A string with default "60" rather than a number. Clear and Remove restore "60", and
    /// TryGetValue returns the string "60", not an int.
    /// </summary>
    [DefaultValue("60"), Category(""), DisplayName("Timeout"), Description("The value in seconds until the timeout error is thrown, canceling the operation."), RefreshProperties(RefreshProperties.All)]
    public string Timeout {
      get { return _Timeout; }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Named as the class's DefaultProperty. Because its default is empty and Clear writes no
    /// pairs, a fresh builder has no Url pair until one is set.
    /// </summary>
    [MyBrowsable, DefaultValue(""), Category("Authentication"), DisplayName("Url"), Description("URL to the Organization root or the MSProject services file. For example, http://MySite/MyOrganization."), RefreshProperties(RefreshProperties.All)]
    public string Url {
      get { return _Url; }
      set {
        _Url = value;
        SetValue("Url", value);
      }
    }

    /// <summary>
    /// Looks boolean but is typed as string, with the text "False" as its default. Values are
    /// stored unchanged without Convert.ToBoolean, so "yes" is accepted here, where a bool option
    /// would throw.
    /// </summary>
    [DefaultValue("False"), Category(""), DisplayName("Use Etags"), Description("Whether or  not the OData source uses Etags."), RefreshProperties(RefreshProperties.All)]
    public string UseEtags {
      get { return _UseEtags; }
      set {
        _UseEtags = value;
        SetValue("Use Etags", value);
      }
    }

    /// <summary>
    /// Also string-typed, with the default text "True"; Clear and Remove restore exactly that text.
    /// </summary>
    [DefaultValue("True"), Category(""), DisplayName("Use Id Url"), Description("Boolean determining if the Id column representing the direct URL to a given entity will be displayed."), RefreshProperties(RefreshProperties.All)]
    public string UseIdUrl {
      get { return _UseIdUrl; }
      set {
        _UseIdUrl = value;
        SetValue("Use Id Url", value);
      }
    }

    /// <summary>
    /// TryGetValue compares the whole key against "user". "User Name" becomes "UserName", which
    /// matches no branch, so the indexer throws for it.
    /// </summary>
    [MyBrowsable, DefaultValue(""), Category("Authentication"), DisplayName("User"), Description("The user who is authenticating to the MSProject site."), RefreshProperties(RefreshProperties.All)]
    public string User {
      get { return _User; }
      set {
        _User = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// Level text such as "1" or "3" is stored unchanged; Clear and Remove restore "1".
    /// </summary>
    [DefaultValue("1"), Category("Logging"), DisplayName("Verbosity"), Description("The verbosity level that determines the amount of detail included in the log file."), RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get { return _Verbosity; }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }


    /// <summary>
    /// Indexer for all connection properties, returns a value if the given keyword can be found in the
    /// connection string.
    /// Throws <see cref="ArgumentException"/> if the keyword is not supported.
    /// </summary>
    public override object this[string key] {
      get {
        object val = null;
        // TryGetValue normalizes the key and answers from the fields. Any of the 49 names, in any
        // spacing or case, returns a value even when no pair is stored.
        if (TryGetValue(key, out val)) {
          return val;
        }
        // Any other key becomes the ArgumentException built by InvalidKeyword, which names the key
        // as the caller wrote it.
        throw this.InvalidKeyword(key);
      }
      set {
        // Callers and the base ConnectionString parser both use this write path. A false from
        // TrySetValue becomes an ArgumentException, so one unknown keyword in parsed text fails
        // the whole assignment.
        if (!TrySetValue(key, value))
          throw this.InvalidKeyword(key);
      }
    }

    #endregion

    /// <summary>
    /// Clears the members and returns this to its default state.
    /// </summary>
    public override void Clear() {
      // base.Clear empties the stored pairs. Right after Clear, ConnectionString reads "" even
      // though every field holds its default, because the fields below are not written back
      // through SetValue.
      base.Clear();
      // These defaults must match each property's DefaultValue attribute and the values Remove
      // assigns. The pairs in the base dictionary are cleared as well.
      _AuthCookie = "";
      _AuthScheme = "SHAREPOINTONLINE";
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CallbackURL = "";
      _ContinueOnError = false;
      _CustomHeaders = "";
      _CustomUrlParams = "";
      _DataFormat = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _KerberosSPN = "";
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _OAuthAccessTokenURL = "";
      _OAuthAuthorizationURL = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _OAuthParams = "";
      _OAuthRequestTokenURL = "";
      _OAuthVersion = "";
      _ODataVersion = "AUTO";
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
      _QueryCache = "";
      _Readonly = false;
      _SSLServerCert = "";
      _Tables = "";
      _Timeout = "60";
      _Url = "";
      _UseEtags = "False";
      _UseIdUrl = "True";
      _User = "";
      _Verbosity = "1";
      // The extra options are dropped together with the dictionary, and UndocumentedProperties
      // makes a new empty one on next use. The cached list of accepted extra names is kept.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Returns the set of valid keys.
    /// </summary>
    public override ICollection Keys {
      get {
        // Built once per instance. The list holds the same 49 spaced names in a fixed order
        // whatever pairs are stored, so Keys reports every supported option, not only the ones
        // that are set. Names from the extra-option list are not included.
        if (_validKeyWords == null) {
          List<string> webKeywords = new List<string>();
          webKeywords.Add("Auth Cookie");
          webKeywords.Add("Auth Scheme");
          webKeywords.Add("Auto Cache");
          webKeywords.Add("Cache Connection");
          webKeywords.Add("Cache Location");
          webKeywords.Add("Cache Metadata");
          webKeywords.Add("Cache Provider");
          webKeywords.Add("Callback URL");
          webKeywords.Add("Continue On Error");
          webKeywords.Add("Custom Headers");
          webKeywords.Add("Custom Url Params");
          webKeywords.Add("Data Format");
          webKeywords.Add("Firewall Password");
          webKeywords.Add("Firewall Port");
          webKeywords.Add("Firewall Server");
          webKeywords.Add("Firewall Type");
          webKeywords.Add("Firewall User");
          webKeywords.Add("Kerberos SPN");
          webKeywords.Add("Location");
          webKeywords.Add("Logfile");
          webKeywords.Add("Max Log File Size");
          webKeywords.Add("OAuth Access Token URL");
          webKeywords.Add("OAuth Authorization URL");
          webKeywords.Add("OAuth Client Id");
          webKeywords.Add("OAuth Client Secret");
          webKeywords.Add("OAuth Params");
          webKeywords.Add("OAuth Request Token URL");
          webKeywords.Add("OAuth Version");
          webKeywords.Add("OData Version");
          webKeywords.Add("Offline");
          webKeywords.Add("Other");
          webKeywords.Add("Password");
          webKeywords.Add("Proxy Auth Scheme");
          webKeywords.Add("Proxy Auto Detect");
          webKeywords.Add("Proxy Password");
          webKeywords.Add("Proxy Port");
          webKeywords.Add("Proxy Server");
          webKeywords.Add("Proxy SSL Type");
          webKeywords.Add("Proxy User");
          webKeywords.Add("Query Cache");
          webKeywords.Add("Readonly");
          webKeywords.Add("SSL Server Cert");
          webKeywords.Add("Tables");
          webKeywords.Add("Timeout");
          webKeywords.Add("Url");
          webKeywords.Add("Use Etags");
          webKeywords.Add("Use Id Url");
          webKeywords.Add("User");
          webKeywords.Add("Verbosity");
          // ToArray copies the names, so the ReadOnlyCollection wraps an array that nothing else
          // holds and callers cannot change it.
          _validKeyWords = new ReadOnlyCollection<string>(webKeywords.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Removes the entry with the specified key from the DbConnectionStringBuilder instance.
    /// 
    /// <param name="keyword">The key of the key/value pair to be removed from the connection string in this DbConnectionStringBuilder.</param>
    /// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
    /// </summary>
    public override bool Remove(string key) {
      // The key must be the spaced name, compared while ignoring case: "auth cookie" matches but
      // "AuthCookie" does not. A branch fires only when the name matches and base.Remove finds a
      // stored pair. Otherwise the chain moves on, no later name can match, and the method returns
      // false with the field unchanged.
      if (0 == _comparer.Compare("Auth Cookie", key) && base.Remove("Auth Cookie")) {
        _AuthCookie = "";
      } else if (0 == _comparer.Compare("Auth Scheme", key) && base.Remove("Auth Scheme")) {
        // Reset to the same default used by Clear and the DefaultValue attribute, not to an empty
        // string.
        _AuthScheme = "SHAREPOINTONLINE";
      } else if (0 == _comparer.Compare("Auto Cache", key) && base.Remove("Auto Cache")) {
        _AutoCache = false;
      } else if (0 == _comparer.Compare("Cache Connection", key) && base.Remove("Cache Connection")) {
        _CacheConnection = "";
      } else if (0 == _comparer.Compare("Cache Location", key) && base.Remove("Cache Location")) {
        _CacheLocation = "";
      } else if (0 == _comparer.Compare("Cache Metadata", key) && base.Remove("Cache Metadata")) {
        _CacheMetadata = false;
      } else if (0 == _comparer.Compare("Cache Provider", key) && base.Remove("Cache Provider")) {
        _CacheProvider = "";
      } else if (0 == _comparer.Compare("Callback URL", key) && base.Remove("Callback URL")) {
        _CallbackURL = "";
      } else if (0 == _comparer.Compare("Continue On Error", key) && base.Remove("Continue On Error")) {
        _ContinueOnError = false;
      } else if (0 == _comparer.Compare("Custom Headers", key) && base.Remove("Custom Headers")) {
        _CustomHeaders = "";
      } else if (0 == _comparer.Compare("Custom Url Params", key) && base.Remove("Custom Url Params")) {
        _CustomUrlParams = "";
      } else if (0 == _comparer.Compare("Data Format", key) && base.Remove("Data Format")) {
        _DataFormat = "";
      } else if (0 == _comparer.Compare("Firewall Password", key) && base.Remove("Firewall Password")) {
        _FirewallPassword = "";
      } else if (0 == _comparer.Compare("Firewall Port", key) && base.Remove("Firewall Port")) {
        _FirewallPort = "";
      } else if (0 == _comparer.Compare("Firewall Server", key) && base.Remove("Firewall Server")) {
        _FirewallServer = "";
      } else if (0 == _comparer.Compare("Firewall Type", key) && base.Remove("Firewall Type")) {
        // Returns to "NONE", as Clear does, rather than to "".
        _FirewallType = "NONE";
      } else if (0 == _comparer.Compare("Firewall User", key) && base.Remove("Firewall User")) {
        _FirewallUser = "";
      } else if (0 == _comparer.Compare("Kerberos SPN", key) && base.Remove("Kerberos SPN")) {
        _KerberosSPN = "";
      } else if (0 == _comparer.Compare("Location", key) && base.Remove("Location")) {
        _Location = "";
      } else if (0 == _comparer.Compare("Logfile", key) && base.Remove("Logfile")) {
        _Logfile = "";
      } else if (0 == _comparer.Compare("Max Log File Size", key) && base.Remove("Max Log File Size")) {
        _MaxLogFileSize = "";
      } else if (0 == _comparer.Compare("OAuth Access Token URL", key) && base.Remove("OAuth Access Token URL")) {
        _OAuthAccessTokenURL = "";
      } else if (0 == _comparer.Compare("OAuth Authorization URL", key) && base.Remove("OAuth Authorization URL")) {
        _OAuthAuthorizationURL = "";
      } else if (0 == _comparer.Compare("OAuth Client Id", key) && base.Remove("OAuth Client Id")) {
        _OAuthClientId = "";
      } else if (0 == _comparer.Compare("OAuth Client Secret", key) && base.Remove("OAuth Client Secret")) {
        _OAuthClientSecret = "";
      } else if (0 == _comparer.Compare("OAuth Params", key) && base.Remove("OAuth Params")) {
        _OAuthParams = "";
      } else if (0 == _comparer.Compare("OAuth Request Token URL", key) && base.Remove("OAuth Request Token URL")) {
        _OAuthRequestTokenURL = "";
      } else if (0 == _comparer.Compare("OAuth Version", key) && base.Remove("OAuth Version")) {
        _OAuthVersion = "";
      } else if (0 == _comparer.Compare("OData Version", key) && base.Remove("OData Version")) {
        _ODataVersion = "AUTO";
      } else if (0 == _comparer.Compare("Offline", key) && base.Remove("Offline")) {
        _Offline = false;
      } else if (0 == _comparer.Compare("Other", key) && base.Remove("Other")) {
        _Other = "";
      } else if (0 == _comparer.Compare("Password", key) && base.Remove("Password")) {
        _Password = "";
      } else if (0 == _comparer.Compare("Proxy Auth Scheme", key) && base.Remove("Proxy Auth Scheme")) {
        _ProxyAuthScheme = "";
      } else if (0 == _comparer.Compare("Proxy Auto Detect", key) && base.Remove("Proxy Auto Detect")) {
        // Returns to true, matching Clear, so removing the pair does not leave the field false.
        _ProxyAutoDetect = true;
      } else if (0 == _comparer.Compare("Proxy Password", key) && base.Remove("Proxy Password")) {
        _ProxyPassword = "";
      } else if (0 == _comparer.Compare("Proxy Port", key) && base.Remove("Proxy Port")) {
        _ProxyPort = "";
      } else if (0 == _comparer.Compare("Proxy Server", key) && base.Remove("Proxy Server")) {
        _ProxyServer = "";
      } else if (0 == _comparer.Compare("Proxy SSL Type", key) && base.Remove("Proxy SSL Type")) {
        _ProxySSLType = "";
      } else if (0 == _comparer.Compare("Proxy User", key) && base.Remove("Proxy User")) {
        _ProxyUser = "";
      } else if (0 == _comparer.Compare("Query Cache", key) && base.Remove("Query Cache")) {
        _QueryCache = "";
      } else if (0 == _comparer.Compare("Readonly", key) && base.Remove("Readonly")) {
        _Readonly = false;
      } else if (0 == _comparer.Compare("SSL Server Cert", key) && base.Remove("SSL Server Cert")) {
        _SSLServerCert = "";
      } else if (0 == _comparer.Compare("Tables", key) && base.Remove("Tables")) {
        _Tables = "";
      } else if (0 == _comparer.Compare("Timeout", key) && base.Remove("Timeout")) {
        // Restores the text "60", the same default as Clear, not an empty value.
        _Timeout = "60";
      } else if (0 == _comparer.Compare("Url", key) && base.Remove("Url")) {
        _Url = "";
      } else if (0 == _comparer.Compare("Use Etags", key) && base.Remove("Use Etags")) {
        _UseEtags = "False";
      } else if (0 == _comparer.Compare("Use Id Url", key) && base.Remove("Use Id Url")) {
        _UseIdUrl = "True";
      } else if (0 == _comparer.Compare("User", key) && base.Remove("User")) {
        _User = "";
      } else if (0 == _comparer.Compare("Verbosity", key) && base.Remove("Verbosity")) {
        _Verbosity = "1";
      } else {
        // Reached for an unknown key, for the unspaced form of a known key, and for a known key
        // with no stored pair. For example, right after Clear, Remove("Timeout") returns false
        // because no pair was stored, and Timeout stays "60".
        return false;
      }
      return true;
    }

    #region Private Methods

    private Exception InvalidKeyword(string keyword) {
      // Returned rather than thrown, so each caller writes throw itself. The message carries the
      // key as the caller gave it, before any space stripping.
      return new ArgumentException(StringFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    private void SetValue(string key, object value) {
      // Writes through the base indexer, not this class's indexer. Going through this[key] would
      // reach TrySetValue, then the property setter, then this method again, without end.
      // Convert.ToString gives "True" or "False" for bools and "" for null, so every base pair
      // holds text.
      base[key] = Convert.ToString(value);
    }

    #endregion

    #region TryGetValue and associated properties

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this <see cref="MSProjectConnectionStringBuilder"/>.
    /// 
    /// 
    /// <param name="keyword">The key of the item to retrieve.</param>
    /// <param name="value">The value corresponding to the key.</param>
    /// 
    /// <returns>If <paramref name="keyword"/> was found within the connection string, <see langword="true"/> is returned and the value is stored in <paramref name="value"/> if it is provided.  Otherwise <see langword="false"/> is returned and <paramref name="value"/>.</returns>
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      // Whitespace anywhere in the key is removed, so "Proxy SSL Type", "ProxySSLType" and " proxy
      // ssl type " all become one form that is matched while ignoring case. For a null key,
      // Regex.Replace throws ArgumentNullException before any branch runs.
      key = Regex.Replace(key, @"\s+", String.Empty);
      // Stays null when no branch matches, and the method then returns false.
      value = null;
      if (0 == _comparer.Compare("authcookie", key)) {
        // The value comes from the field through the property, so a known key returns its default,
        // here "", even when no pair is stored.
        value = this.AuthCookie;
        return true;
      } else if (0 == _comparer.Compare("authscheme", key)) {
        value = this.AuthScheme;
        return true;
      } else if (0 == _comparer.Compare("autocache", key)) {
        value = this.AutoCache;
        // Bool options come back as boxed bools. For example, AutoCache gives false, not the
        // "False" text of the base pair.
        return true;
      } else if (0 == _comparer.Compare("cacheconnection", key)) {
        value = this.CacheConnection;
        return true;
      } else if (0 == _comparer.Compare("cachelocation", key)) {
        value = this.CacheLocation;
        return true;
      } else if (0 == _comparer.Compare("cachemetadata", key)) {
        value = this.CacheMetadata;
        return true;
      } else if (0 == _comparer.Compare("cacheprovider", key)) {
        value = this.CacheProvider;
        return true;
      } else if (0 == _comparer.Compare("callbackurl", key)) {
        value = this.CallbackURL;
        return true;
      } else if (0 == _comparer.Compare("continueonerror", key)) {
        value = this.ContinueOnError;
        return true;
      } else if (0 == _comparer.Compare("customheaders", key)) {
        value = this.CustomHeaders;
        return true;
      } else if (0 == _comparer.Compare("customurlparams", key)) {
        value = this.CustomUrlParams;
        return true;
      } else if (0 == _comparer.Compare("dataformat", key)) {
        value = this.DataFormat;
        return true;
      } else if (0 == _comparer.Compare("firewallpassword", key)) {
        value = this.FirewallPassword;
        return true;
      } else if (0 == _comparer.Compare("firewallport", key)) {
        value = this.FirewallPort;
        return true;
      } else if (0 == _comparer.Compare("firewallserver", key)) {
        value = this.FirewallServer;
        return true;
      } else if (0 == _comparer.Compare("firewalltype", key)) {
        value = this.FirewallType;
        return true;
      } else if (0 == _comparer.Compare("firewalluser", key)) {
        value = this.FirewallUser;
        return true;
      } else if (0 == _comparer.Compare("kerberosspn", key)) {
        value = this.KerberosSPN;
        return true;
      } else if (0 == _comparer.Compare("location", key)) {
        value = this.Location;
        return true;
      } else if (0 == _comparer.Compare("logfile", key)) {
        value = this.Logfile;
        return true;
      } else if (0 == _comparer.Compare("maxlogfilesize", key)) {
        value = this.MaxLogFileSize;
        return true;
      } else if (0 == _comparer.Compare("oauthaccesstokenurl", key)) {
        value = this.OAuthAccessTokenURL;
        return true;
      } else if (0 == _comparer.Compare("oauthauthorizationurl", key)) {
        value = this.OAuthAuthorizationURL;
        return true;
      } else if (0 == _comparer.Compare("oauthclientid", key)) {
        value = this.OAuthClientId;
        return true;
      } else if (0 == _comparer.Compare("oauthclientsecret", key)) {
        value = this.OAuthClientSecret;
        return true;
      } else if (0 == _comparer.Compare("oauthparams", key)) {
        value = this.OAuthParams;
        return true;
      } else if (0 == _comparer.Compare("oauthrequesttokenurl", key)) {
        value = this.OAuthRequestTokenURL;
        return true;
      } else if (0 == _comparer.Compare("oauthversion", key)) {
        value = this.OAuthVersion;
        return true;
      } else if (0 == _comparer.Compare("odataversion", key)) {
        value = this.ODataVersion;
        return true;
      } else if (0 == _comparer.Compare("offline", key)) {
        value = this.Offline;
        return true;
      } else if (0 == _comparer.Compare("other", key)) {
        value = this.Other;
        return true;
      } else if (0 == _comparer.Compare("password", key)) {
        value = this.Password;
        return true;
      } else if (0 == _comparer.Compare("proxyauthscheme", key)) {
        value = this.ProxyAuthScheme;
        return true;
      } else if (0 == _comparer.Compare("proxyautodetect", key)) {
        value = this.ProxyAutoDetect;
        return true;
      } else if (0 == _comparer.Compare("proxypassword", key)) {
        value = this.ProxyPassword;
        return true;
      } else if (0 == _comparer.Compare("proxyport", key)) {
        value = this.ProxyPort;
        return true;
      } else if (0 == _comparer.Compare("proxyserver", key)) {
        value = this.ProxyServer;
        return true;
      } else if (0 == _comparer.Compare("proxyssltype", key)) {
        value = this.ProxySSLType;
        return true;
      } else if (0 == _comparer.Compare("proxyuser", key)) {
        value = this.ProxyUser;
        return true;
      } else if (0 == _comparer.Compare("querycache", key)) {
        value = this.QueryCache;
        return true;
      } else if (0 == _comparer.Compare("readonly", key)) {
        value = this.Readonly;
        return true;
      } else if (0 == _comparer.Compare("sslservercert", key)) {
        value = this.SSLServerCert;
        return true;
      } else if (0 == _comparer.Compare("tables", key)) {
        value = this.Tables;
        return true;
      } else if (0 == _comparer.Compare("timeout", key)) {
        // Gives the string "60" by default, matching the field type rather than a parsed number.
        value = this.Timeout;
        return true;
      } else if (0 == _comparer.Compare("url", key)) {
        value = this.Url;
        return true;
      } else if (0 == _comparer.Compare("useetags", key)) {
        value = this.UseEtags;
        return true;
      } else if (0 == _comparer.Compare("useidurl", key)) {
        value = this.UseIdUrl;
        return true;
      } else if (0 == _comparer.Compare("user", key)) {
        value = this.User;
        return true;
      } else if (0 == _comparer.Compare("verbosity", key)) {
        value = this.Verbosity;
        return true;
      } else {
        // Any other key, including an empty one, gives false with value left null.
        return false;
      }
    }

    /// <summary>
    /// Lazy accessor for the extra-option store. A builder that never receives an extra option
    /// never allocates the dictionary, and Clear's null reset relies on this getter to make a fresh
    /// one.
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
    /// Returns the names that TrySetValue accepts beyond the 49 documented ones: the built-in list
    /// plus names from the configured setting. The list is computed once and kept for the life of
    /// the instance.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          // The setting is read from MsProjectRegistry.SettingValues only while the cache is
          // empty, so this instance does not see a later change to it. A null or empty result adds
          // nothing.
          string undocumentedProperties = MsProjectRegistry.SettingValues.GetValue("UndocumentedProperties");
          if (!(String.IsNullOrEmpty(undocumentedProperties))) {
            // Each piece that StringSplitter.Split returns for the "," separator is normalized and
            // appended after the built-in names.
            foreach (string undocumentedProperty in StringSplitter.Split(undocumentedProperties, true, ",")) {
              // Each configured name is lowercased and stripped of whitespace so that it matches
              // TrySetValue's key form; " Max Rows " becomes "maxrows". Repeated names are added
              // again, and Contains needs only one of them.
              string normalizedUndocumentedProperty = Regex.Replace(undocumentedProperty.ToLower(), @"\s+", String.Empty);
              _providerUndocumentedPropertyList.Add(normalizedUndocumentedProperty);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    private static List<string> GetDefaultUndocumentedPropertyList() {
      // The entries are already lowercase with no spaces, the form TrySetValue compares against. A
      // new list is built on every call, so appending configured names never changes a shared
      // instance.
      return new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "logfile", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "sslcert", "supportaccesslinkedmode", "timeout", "verbosity" });
    }

    /// <summary>
    /// Sets the associated value for the given key.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Spaces are stripped as in TryGetValue and the key lowercased, for the extra-option lookup
      // at the end of this method.
      key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
      // Branches run in a fixed order and the first match wins. The extra-option list is checked
      // last, so a name in both sets, such as "timeout", always sets the documented property.
      if (0 == _comparer.Compare("authcookie", key)) {
        // Convert.ToString on the incoming object passes parsed text through unchanged, turns null
        // into "" and turns a non-string such as 42 into "42".
        AuthCookie = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("authscheme", key)) {
        AuthScheme = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("autocache", key)) {
        // Bool options use Convert.ToBoolean, so "True" or "false" text and real bools both work
        // and null gives false. Any other text throws FormatException out of this method instead
        // of returning false.
        AutoCache = Convert.ToBoolean(value);
        return true;
      } else if (0 == _comparer.Compare("cacheconnection", key)) {
        CacheConnection = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("cachelocation", key)) {
        CacheLocation = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("cachemetadata", key)) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      } else if (0 == _comparer.Compare("cacheprovider", key)) {
        CacheProvider = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("callbackurl", key)) {
        CallbackURL = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("continueonerror", key)) {
        ContinueOnError = Convert.ToBoolean(value);
        return true;
      } else if (0 == _comparer.Compare("customheaders", key)) {
        CustomHeaders = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("customurlparams", key)) {
        CustomUrlParams = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("dataformat", key)) {
        DataFormat = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("firewallpassword", key)) {
        FirewallPassword = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("firewallport", key)) {
        FirewallPort = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("firewallserver", key)) {
        FirewallServer = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("firewalltype", key)) {
        FirewallType = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("firewalluser", key)) {
        FirewallUser = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("kerberosspn", key)) {
        KerberosSPN = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("location", key)) {
        Location = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("logfile", key)) {
        Logfile = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("maxlogfilesize", key)) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthaccesstokenurl", key)) {
        OAuthAccessTokenURL = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthauthorizationurl", key)) {
        OAuthAuthorizationURL = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthclientid", key)) {
        OAuthClientId = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthclientsecret", key)) {
        OAuthClientSecret = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthparams", key)) {
        OAuthParams = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthrequesttokenurl", key)) {
        OAuthRequestTokenURL = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("oauthversion", key)) {
        OAuthVersion = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("odataversion", key)) {
        ODataVersion = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("offline", key)) {
        Offline = Convert.ToBoolean(value);
        return true;
      } else if (0 == _comparer.Compare("other", key)) {
        Other = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("password", key)) {
        Password = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("proxyauthscheme", key)) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("proxyautodetect", key)) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      } else if (0 == _comparer.Compare("proxypassword", key)) {
        ProxyPassword = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("proxyport", key)) {
        ProxyPort = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("proxyserver", key)) {
        ProxyServer = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("proxyssltype", key)) {
        ProxySSLType = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("proxyuser", key)) {
        ProxyUser = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("querycache", key)) {
        QueryCache = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("readonly", key)) {
        Readonly = Convert.ToBoolean(value);
        return true;
      } else if (0 == _comparer.Compare("sslservercert", key)) {
        SSLServerCert = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("tables", key)) {
        Tables = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("timeout", key)) {
        // The text is stored as given, so setting 30 through the indexer gives the string "30".
        Timeout = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("url", key)) {
        Url = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("useetags", key)) {
        UseEtags = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("useidurl", key)) {
        UseIdUrl = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("user", key)) {
        User = Convert.ToString(value);
        return true;
      } else if (0 == _comparer.Compare("verbosity", key)) {
        Verbosity = Convert.ToString(value);
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      } else {
        // Unknown names return false, and the indexer turns that into an ArgumentException.
        return false;
      }
    }
    #endregion
  }
}
