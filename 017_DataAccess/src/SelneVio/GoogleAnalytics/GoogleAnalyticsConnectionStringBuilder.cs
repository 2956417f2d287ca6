/*
 * Holds the settings of a Google Analytics data connection as a DbConnectionStringBuilder, and
 * keeps each setting twice: in a typed backing field and as a string in the base key/value store
 * that renders ConnectionString. Property setters write both copies. The indexer setter, which the
 * base class also calls while parsing a connection string, drops whitespace and case from a
 * keyword and routes it to the matching property setter, or into a side dictionary when the
 * keyword is on the undocumented list. Clear and Remove restore field defaults that match the
 * DefaultValue attributes, so a changed default has to be edited in all three places. Keys always
 * reports the fixed list of documented keywords.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using SelneVio.GoogleAnalytics;
using System.Data.Common;

namespace SelneVio.GoogleAnalytics {
/// <summary>
/// Every documented setting below follows one shape: a private field, and a public property whose
/// setter also mirrors the value into the base store under its spaced display name. Each setting
/// also has matching entries in Clear, Keys, Remove, TryGetValue and TrySetValue. Adding or
/// renaming a setting means touching all of these, or the typed value and the rendered connection
/// string drift apart. DefaultProperty makes OAuthClientId the property a property grid selects
/// first.
/// </summary>
[DefaultProperty("OAuthClientId")]
[TypeConverter(typeof(GoogleAnalyticsConnectionStringBuilderPropertySorter))]
public class GoogleAnalyticsConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// One typed backing field per documented setting, read by every getter. Clear fills them with
    /// defaults without writing those defaults to the base store, so a setting absent from the
    /// connection string still reads as its default; for example Timeout reads "60".
    /// </summary>
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _DefaultFilter;
    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private string _Location;
    private string _Logfile;
    private string _MaxLogFileSize;
    private string _OAuthClientId;
    private string _OAuthClientSecret;
    private string _OAuthJWTCert;
    private string _OAuthJWTCertPassword;
    private string _OAuthJWTCertSubject;
    private string _OAuthJWTCertType;
    private string _OAuthJWTIssuer;
    private string _OAuthJWTSubject;
    private bool _Offline;
    private string _Other;
    private string _Pagesize;
    private string _Profile;
    private string _ProxyAuthScheme;
    private bool _ProxyAutoDetect;
    private string _ProxyPassword;
    private string _ProxyPort;
    private string _ProxyServer;
    private string _ProxySSLType;
    private string _ProxyUser;
    private string _QueryCache;
    private bool _Readonly;
    private string _SamplingLevel;
    private string _SSLCert;
    private string _Tables;
    private string _Timeout;
    private string _Verbosity;
    /// <summary>
    /// Values for keywords accepted only through the undocumented list, keyed by the lowercased,
    /// whitespace-free keyword. It is created on first use and set to null by Clear. These values
    /// are never written to the base store, so they never appear in ConnectionString.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Cached list of accepted undocumented keywords, built once per instance on first use. Clear
    /// does not reset it, so the provider setting read at that moment stays in effect for the
    /// builder's lifetime.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Passes an empty string, which the ConnectionString setter replaces with "Offline=False"
    /// because Clear has just set Offline to false.
    /// </summary>
    public GoogleAnalyticsConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Clear first gives every field its default, so a setting not named in connString reads as its
    /// default instead of null. The string is then parsed through the hiding ConnectionString
    /// setter. A keyword that matches neither a documented setting nor the undocumented list makes
    /// the indexer throw ArgumentException, and that exception leaves the constructor.
    /// </summary>
    public GoogleAnalyticsConnectionStringBuilder(string connString) : base() {
      this.Clear();
      this.ConnectionString = connString;
    }

    /// <summary>
    /// Hides the base property with new, so the empty-string substitution applies only when the
    /// builder is used through this type. A caller holding it as DbConnectionStringBuilder sets the
    /// base property directly. Reads return whatever the base store renders from its current pairs.
    /// </summary>
    public new string ConnectionString {
      get {
        return base.ConnectionString;
      }
      set {
        // Null or empty input becomes a string that carries the current Offline value. That string
        // is built before the base setter clears the store. So assigning "" after Offline = true
        // yields "Offline=True": every other setting is reset, but Offline survives.
        if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = this.GetDefaultConnectionString();
        }
        else {
          // The base setter clears the store, then passes each parsed pair through the overridden
          // indexer, which normalizes the key and updates the typed field. If any pair raises
          // ArgumentException, the base restores the previous string and rethrows.
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// string.Format renders the bool as "False" or "True", so the result is exactly
    /// "Offline=False" or "Offline=True". TrySetValue's Convert.ToBoolean reads that text back.
    /// </summary>
    public string GetDefaultConnectionString() {
      return string.Format("Offline={0}", this.Offline);
    }
    /// <summary>
    /// The getter returns the field, and the setter stores the field and then mirrors the value
    /// into the base store. SetValue converts the value to a string, so AutoCache = true adds "Auto
    /// Cache=True" to ConnectionString.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [DefaultValue(false)]
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        return _AutoCache;
      }
      set {
        _AutoCache = value;
        // Mirroring is what makes the setting appear in ConnectionString. Assigning only the field
        // would leave the typed value and the rendered string out of step.
        this.SetValue("Auto Cache", value);
      }
    }
    /// <summary>
    /// Stored as an opaque string. Nothing in this class parses or checks it, so a nested
    /// connection string is kept exactly as given.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [DefaultValue("")]
    [Description("The connection string for the cache database.")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get {
        return _CacheConnection;
      }
      set {
        _CacheConnection = value;
        this.SetValue("Cache Connection", value);
      }
    }
    /// <summary>
    /// As with every string setting here, a null assignment leaves the field null but stores an
    /// empty string in the base store, because SetValue passes it through Convert.ToString.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [DefaultValue("")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get {
        return _CacheLocation;
      }
      set {
        _CacheLocation = value;
        this.SetValue("Cache Location", value);
      }
    }
    /// <summary>
    /// Bool settings are rendered as "True"/"False" and parsed back with Convert.ToBoolean in
    /// TrySetValue, so a value set here survives a round trip through ConnectionString.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [DefaultValue(false)]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        return _CacheMetadata;
      }
      set {
        _CacheMetadata = value;
        this.SetValue("Cache Metadata", value);
      }
    }
    /// <summary>
    /// The attribute, Clear and Remove all use "EndDate=Today" as the default. A cleared or removed
    /// filter therefore reads back as that text, not as an empty string.
    /// </summary>
    [Category("")]
    [DisplayName("Default Filter")]
    [DefaultValue("EndDate=Today")]
    [Description("A default filter to be applied to all queries.  Convenient for setting default Dimensions, StartDate, EndDate, and Segments for all queries.  These values will be overridden if set in the query.  Example value: Dimensions=Year AND EndDate=Today.")]
    [RefreshProperties(RefreshProperties.All)]
    public string DefaultFilter {
      get {
        return _DefaultFilter;
      }
      set {
        _DefaultFilter = value;
        this.SetValue("Default Filter", value);
      }
    }
    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid. The value is still stored and
    /// rendered in ConnectionString like any other setting.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [DefaultValue("")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword {
      get {
        return _FirewallPassword;
      }
      set {
        _FirewallPassword = value;
        this.SetValue("Firewall Password", value);
      }
    }
    /// <summary>
    /// Numeric-looking settings such as this port, Pagesize, QueryCache, Timeout and Verbosity are
    /// plain strings. The class neither parses nor range-checks them and passes them on as given.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Port")]
    [DefaultValue("")]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPort {
      get {
        return _FirewallPort;
      }
      set {
        _FirewallPort = value;
        this.SetValue("Firewall Port", value);
      }
    }
    /// <summary>
    /// Server, port, type, user and password for the firewall are independent strings. Nothing here
    /// requires them to be set together.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    [DefaultValue("")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer {
      get {
        return _FirewallServer;
      }
      set {
        _FirewallServer = value;
        this.SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    /// The converter and the CandidateValue attribute attach the listed names to this setting. The
    /// setter itself accepts any string, so a value outside the list is stored unchanged.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Type")]
    [DefaultValue("NONE")]
    [TypeConverter(typeof(GoogleAnalyticsConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Description("The type of firewall to connect through.")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get {
        return _FirewallType;
      }
      set {
        _FirewallType = value;
        this.SetValue("Firewall Type", value);
      }
    }
    /// <summary>
    /// Stored and mirrored like the other firewall strings. Remove resets it to an empty string.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    [Description("The user name to authenticate with the firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get {
        return _FirewallUser;
      }
      set {
        _FirewallUser = value;
        this.SetValue("Firewall User", value);
      }
    }
    /// <summary>
    /// FolderSelector is registered as the UITypeEditor for this property. Whatever path is chosen
    /// is stored only as text.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Location")]
    [DefaultValue("")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Location {
      get {
        return _Location;
      }
      set {
        _Location = value;
        this.SetValue("Location", value);
      }
    }
    /// <summary>
    /// FileSelector is registered as the UITypeEditor here. The path is stored as text, and nothing
    /// in this class checks that it exists.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Logfile")]
    [DefaultValue("")]
    [Description("A path to the log file.")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string Logfile {
      get {
        return _Logfile;
      }
      set {
        _Logfile = value;
        this.SetValue("Logfile", value);
      }
    }
    /// <summary>
    /// Kept as text such as "10MB". No size is parsed or compared in this class.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [DefaultValue("")]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get {
        return _MaxLogFileSize;
      }
      set {
        _MaxLogFileSize = value;
        this.SetValue("Max Log File Size", value);
      }
    }
    /// <summary>
    /// This is the property named by the class-level DefaultProperty attribute. Its value is
    /// otherwise handled like any other string setting.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Client Id")]
    [DefaultValue("")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthClientId {
      get {
        return _OAuthClientId;
      }
      set {
        _OAuthClientId = value;
        this.SetValue("OAuth Client Id", value);
      }
    }
    /// <summary>
    /// Stored, mirrored and rendered into ConnectionString in the same form as every other string
    /// setting.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Client Secret")]
    [DefaultValue("")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthClientSecret {
      get {
        return _OAuthClientSecret;
      }
      set {
        _OAuthClientSecret = value;
        this.SetValue("OAuth Client Secret", value);
      }
    }
    /// <summary>
    /// MultilineStringEditor allows multi-line input, so the value may contain line breaks, which
    /// are stored unchanged.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Description("The JWT Certificate store.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTCert {
      get {
        return _OAuthJWTCert;
      }
      set {
        _OAuthJWTCert = value;
        this.SetValue("OAuth JWT Cert", value);
      }
    }
    /// <summary>
    /// Masked only in a property grid by PasswordPropertyText. The base store holds it in the same
    /// form as any other value.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Password")]
    [DefaultValue("")]
    [Description("The password for the OAuth JWT certificate.")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTCertPassword {
      get {
        return _OAuthJWTCertPassword;
      }
      set {
        _OAuthJWTCertPassword = value;
        this.SetValue("OAuth JWT Cert Password", value);
      }
    }
    /// <summary>
    /// Unlike most string settings, the default is "*". Clear and Remove both restore "*", not an
    /// empty string.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Subject")]
    [DefaultValue("*")]
    [Description("The subject of the OAuth JWT certificate.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTCertSubject {
      get {
        return _OAuthJWTCertSubject;
      }
      set {
        _OAuthJWTCertSubject = value;
        this.SetValue("OAuth JWT Cert Subject", value);
      }
    }
    /// <summary>
    /// The default is empty, although CandidateValue attaches sixteen names to this setting. The
    /// setter accepts any string, including one outside that list.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Type")]
    [DefaultValue("")]
    [TypeConverter(typeof(GoogleAnalyticsConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    [Description("The type of key store containing the JWT Certificate.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTCertType {
      get {
        return _OAuthJWTCertType;
      }
      set {
        _OAuthJWTCertType = value;
        this.SetValue("OAuth JWT Cert Type", value);
      }
    }
    /// <summary>
    /// Stored and mirrored like the other JWT strings. Its default, restored by Clear and Remove,
    /// is empty.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Issuer")]
    [DefaultValue("")]
    [Description("The issuer of the Java Web Token.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTIssuer {
      get {
        return _OAuthJWTIssuer;
      }
      set {
        _OAuthJWTIssuer = value;
        this.SetValue("OAuth JWT Issuer", value);
      }
    }
    /// <summary>
    /// Same handling as OAuthJWTIssuer, with an empty default.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Subject")]
    [DefaultValue("")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTSubject {
      get {
        return _OAuthJWTSubject;
      }
      set {
        _OAuthJWTSubject = value;
        this.SetValue("OAuth JWT Subject", value);
      }
    }
    /// <summary>
    /// Apart from being a normal setting, its current value seeds GetDefaultConnectionString. That
    /// makes it the one setting an empty ConnectionString assignment keeps.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get {
        return _Offline;
      }
      set {
        _Offline = value;
        this.SetValue("Offline", value);
      }
    }
    /// <summary>
    /// Free text. Nothing here splits it into further keywords, so its contents are never matched
    /// against the documented or undocumented lists.
    /// </summary>
    [Category("")]
    [DisplayName("Other")]
    [DefaultValue("")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other {
      get {
        return _Other;
      }
      set {
        _Other = value;
        this.SetValue("Other", value);
      }
    }
    /// <summary>
    /// Held as the string "10000" by default. Any text is accepted.
    /// </summary>
    [Category("")]
    [DisplayName("Pagesize")]
    [DefaultValue("10000")]
    [Description("The maximum number of results to return per page from Google Analytics.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Pagesize {
      get {
        return _Pagesize;
      }
      set {
        _Pagesize = value;
        this.SetValue("Pagesize", value);
      }
    }
    /// <summary>
    /// Stored as either form the caller gives. Nothing here tells an Id from a URL.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Profile")]
    [DefaultValue("")]
    [Description("The Google Analytics View (Profile). This can be set to either the Id or website URL for the Profile.  If not specified, the first Profile returned will be used.")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string Profile {
      get {
        return _Profile;
      }
      set {
        _Profile = value;
        this.SetValue("Profile", value);
      }
    }
    /// <summary>
    /// The default stored by Clear and Remove is an empty string. CandidateValue attaches six
    /// names, but the setter accepts any string.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    [DefaultValue("")]
    [TypeConverter(typeof(GoogleAnalyticsConnectionStringBuilderConverter))]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme {
      get {
        return _ProxyAuthScheme;
      }
      set {
        _ProxyAuthScheme = value;
        this.SetValue("Proxy Auth Scheme", value);
      }
    }
    /// <summary>
    /// The only bool setting whose default is true; Clear and Remove both restore true. In
    /// TrySetValue, Convert.ToBoolean turns a null value into false.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [DefaultValue(true)]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get {
        return _ProxyAutoDetect;
      }
      set {
        _ProxyAutoDetect = value;
        this.SetValue("Proxy Auto Detect", value);
      }
    }
    /// <summary>
    /// Masked only in a property grid. Stored and rendered as plain text like the other proxy
    /// strings.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    [DefaultValue("")]
    [Description("A password, if authenticating with a proxy server.")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword {
      get {
        return _ProxyPassword;
      }
      set {
        _ProxyPassword = value;
        this.SetValue("Proxy Password", value);
      }
    }
    /// <summary>
    /// Kept as a string with an empty default. Nothing in this class substitutes a port number.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    [DefaultValue("")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPort {
      get {
        return _ProxyPort;
      }
      set {
        _ProxyPort = value;
        this.SetValue("Proxy Port", value);
      }
    }
    /// <summary>
    /// An empty default means no server is set. This class does not decide how that is used.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Server")]
    [DefaultValue("")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get {
        return _ProxyServer;
      }
      set {
        _ProxyServer = value;
        this.SetValue("Proxy Server", value);
      }
    }
    /// <summary>
    /// The default is empty. CandidateValue attaches four names, and the setter stores any string.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy SSL Type")]
    [DefaultValue("")]
    [TypeConverter(typeof(GoogleAnalyticsConnectionStringBuilderConverter))]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxySSLType {
      get {
        return _ProxySSLType;
      }
      set {
        _ProxySSLType = value;
        this.SetValue("Proxy SSL Type", value);
      }
    }
    /// <summary>
    /// Stored and mirrored like the other proxy strings. Its default is empty.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy User")]
    [DefaultValue("")]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get {
        return _ProxyUser;
      }
      set {
        _ProxyUser = value;
        this.SetValue("Proxy User", value);
      }
    }
    /// <summary>
    /// A duration in seconds kept as text. An empty value is stored as is.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Query Cache")]
    [DefaultValue("")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [RefreshProperties(RefreshProperties.All)]
    public string QueryCache {
      get {
        return _QueryCache;
      }
      set {
        _QueryCache = value;
        this.SetValue("Query Cache", value);
      }
    }
    /// <summary>
    /// This class only stores and mirrors the flag.
    /// </summary>
    [Category("")]
    [DisplayName("Readonly")]
    [DefaultValue(false)]
    [Description("You can use this property to enforce read-only access to Google Analytics from the provider.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get {
        return _Readonly;
      }
      set {
        _Readonly = value;
        this.SetValue("Readonly", value);
      }
    }
    /// <summary>
    /// Default "DEFAULT", restored by Clear and Remove. Any other string is accepted by the setter.
    /// </summary>
    [Category("")]
    [DisplayName("Sampling Level")]
    [DefaultValue("DEFAULT")]
    [TypeConverter(typeof(GoogleAnalyticsConnectionStringBuilderConverter))]
    [Description("The desired sampling level. Can be set to run faster at the cost of accuracy or for higher accuracy but a decrease in query execution speed.")]
    [CandidateValue("DEFAULT,FASTER,HIGHER_PRECISION")]
    [RefreshProperties(RefreshProperties.All)]
    public string SamplingLevel {
      get {
        return _SamplingLevel;
      }
      set {
        _SamplingLevel = value;
        this.SetValue("Sampling Level", value);
      }
    }
    /// <summary>
    /// Multi-line text is allowed through MultilineStringEditor. It is stored unchanged.
    /// </summary>
    [Category("")]
    [DisplayName("SSL Cert")]
    [DefaultValue("")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLCert {
      get {
        return _SSLCert;
      }
      set {
        _SSLCert = value;
        this.SetValue("SSL Cert", value);
      }
    }
    /// <summary>
    /// The comma-separated list is kept as one string. Nothing here splits it or checks the table
    /// names.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Tables")]
    [DefaultValue("")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Tables {
      get {
        return _Tables;
      }
      set {
        _Tables = value;
        this.SetValue("Tables", value);
      }
    }
    /// <summary>
    /// Default "60", restored by Clear and Remove. The text is not converted to a number here.
    /// </summary>
    [Category("")]
    [DisplayName("Timeout")]
    [DefaultValue("60")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Timeout {
      get {
        return _Timeout;
      }
      set {
        _Timeout = value;
        this.SetValue("Timeout", value);
      }
    }
    /// <summary>
    /// Default "1", restored by Clear and Remove. The text is not converted to a number here.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get {
        return _Verbosity;
      }
      set {
        _Verbosity = value;
        this.SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Reading goes through TryGetValue, so only documented keywords resolve, in any case and
    /// spacing. A keyword that TrySetValue accepted from the undocumented list is still not found
    /// here, and reading it throws. Writing goes through TrySetValue, and a false result becomes
    /// the ArgumentException built by InvalidKeyword.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // The result is a boxed bool for bool settings and a string otherwise; for example
        // this["Auto Cache"] returns false after Clear.
        if (this.TryGetValue(key, out value)) {
          return value;
        }
        throw this.InvalidKeyword(key);
      }
      set {
        // The base ConnectionString parse calls this setter once per pair, so this is where one
        // unknown keyword rejects a whole connection string.
        bool flag = this.TrySetValue(key, value);
        if (!flag) {
          throw this.InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Empties the base store first, then resets each field to the default in its DefaultValue
    /// attribute. The defaults are not written back to the base store, so right after Clear the
    /// ConnectionString is empty while every getter returns its default.
    /// </summary>
    public override void Clear() {
      base.Clear();
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _DefaultFilter = "EndDate=Today";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _OAuthJWTCert = "";
      _OAuthJWTCertPassword = "";
      _OAuthJWTCertSubject = "*";
      _OAuthJWTCertType = "";
      _OAuthJWTIssuer = "";
      _OAuthJWTSubject = "";
      _Offline = false;
      _Other = "";
      _Pagesize = "10000";
      _Profile = "";
      _ProxyAuthScheme = "";
      _ProxyAutoDetect = true;
      _ProxyPassword = "";
      _ProxyPort = "";
      _ProxyServer = "";
      _ProxySSLType = "";
      _ProxyUser = "";
      _QueryCache = "";
      _Readonly = false;
      _SamplingLevel = "DEFAULT";
      _SSLCert = "";
      _Tables = "";
      _Timeout = "60";
      _Verbosity = "1";
      // Set to null rather than emptied, so the lazy getter creates a fresh dictionary on next
      // use. The cached undocumented keyword list is kept.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Builds the spaced display names of all 39 documented settings once per instance, in property
    /// order, and returns that same read-only collection on later calls. Unlike the base Keys, the
    /// result does not depend on which settings are present, and undocumented keywords are never
    /// listed.
    /// </summary>
    public override ICollection Keys {
      get {
        if (validKeyWords == null) {
          List<string> tmp = new List<string>();
          tmp.Add("Auto Cache");
          tmp.Add("Cache Connection");
          tmp.Add("Cache Location");
          tmp.Add("Cache Metadata");
          tmp.Add("Default Filter");
          tmp.Add("Firewall Password");
          tmp.Add("Firewall Port");
          tmp.Add("Firewall Server");
          tmp.Add("Firewall Type");
          tmp.Add("Firewall User");
          tmp.Add("Location");
          tmp.Add("Logfile");
          tmp.Add("Max Log File Size");
          tmp.Add("OAuth Client Id");
          tmp.Add("OAuth Client Secret");
          tmp.Add("OAuth JWT Cert");
          tmp.Add("OAuth JWT Cert Password");
          tmp.Add("OAuth JWT Cert Subject");
          tmp.Add("OAuth JWT Cert Type");
          tmp.Add("OAuth JWT Issuer");
          tmp.Add("OAuth JWT Subject");
          tmp.Add("Offline");
          tmp.Add("Other");
          tmp.Add("Pagesize");
          tmp.Add("Profile");
          tmp.Add("Proxy Auth Scheme");
          tmp.Add("Proxy Auto Detect");
          tmp.Add("Proxy Password");
          tmp.Add("Proxy Port");
          tmp.Add("Proxy Server");
          tmp.Add("Proxy SSL Type");
          tmp.Add("Proxy User");
          tmp.Add("Query Cache");
          tmp.Add("Readonly");
          tmp.Add("Sampling Level");
          tmp.Add("SSL Cert");
          tmp.Add("Tables");
          tmp.Add("Timeout");
          tmp.Add("Verbosity");
          validKeyWords = new ReadOnlyCollection<string>(tmp.ToArray());;
        }
        return validKeyWords;;
      }
    }

    /// <summary>
    /// Compares the key case-insensitively against the spaced display names only, unlike the
    /// indexer. So "proxy port" passes the keyword check, but "ProxyPort" never does and yields
    /// false. The field is reset only after base.Remove succeeds. Example: after Timeout = "30",
    /// Remove("Timeout") drops the base entry, sets _Timeout back to "60" and returns true; a
    /// second call returns false. Undocumented values are never touched here.
    /// </summary>
    public override bool Remove(string key) {
      if (0 == comparer.Compare(key, "Auto Cache") && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if (0 == comparer.Compare(key, "Cache Connection") && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Cache Location") && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Cache Metadata") && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if (0 == comparer.Compare(key, "Default Filter") && base.Remove(key)) {
        _DefaultFilter = "EndDate=Today";
        return true;
      }
      if (0 == comparer.Compare(key, "Firewall Password") && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Firewall Port") && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Firewall Server") && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Firewall Type") && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if (0 == comparer.Compare(key, "Firewall User") && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Location") && base.Remove(key)) {
        _Location = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Logfile") && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Max Log File Size") && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth Client Id") && base.Remove(key)) {
        _OAuthClientId = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth Client Secret") && base.Remove(key)) {
        _OAuthClientSecret = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth JWT Cert") && base.Remove(key)) {
        _OAuthJWTCert = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth JWT Cert Password") && base.Remove(key)) {
        _OAuthJWTCertPassword = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth JWT Cert Subject") && base.Remove(key)) {
        _OAuthJWTCertSubject = "*";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth JWT Cert Type") && base.Remove(key)) {
        _OAuthJWTCertType = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth JWT Issuer") && base.Remove(key)) {
        _OAuthJWTIssuer = "";
        return true;
      }
      if (0 == comparer.Compare(key, "OAuth JWT Subject") && base.Remove(key)) {
        _OAuthJWTSubject = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Offline") && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if (0 == comparer.Compare(key, "Other") && base.Remove(key)) {
        _Other = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Pagesize") && base.Remove(key)) {
        _Pagesize = "10000";
        return true;
      }
      if (0 == comparer.Compare(key, "Profile") && base.Remove(key)) {
        _Profile = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy Auth Scheme") && base.Remove(key)) {
        _ProxyAuthScheme = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy Auto Detect") && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy Password") && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy Port") && base.Remove(key)) {
        _ProxyPort = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy Server") && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy SSL Type") && base.Remove(key)) {
        _ProxySSLType = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Proxy User") && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Query Cache") && base.Remove(key)) {
        _QueryCache = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Readonly") && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if (0 == comparer.Compare(key, "Sampling Level") && base.Remove(key)) {
        _SamplingLevel = "DEFAULT";
        return true;
      }
      if (0 == comparer.Compare(key, "SSL Cert") && base.Remove(key)) {
        _SSLCert = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Tables") && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if (0 == comparer.Compare(key, "Timeout") && base.Remove(key)) {
        _Timeout = "60";
        return true;
      }
      if (0 == comparer.Compare(key, "Verbosity") && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returned rather than thrown, so callers write throw InvalidKeyword(key) and the exception's
    /// stack trace starts at the caller. The keyword is the single format argument of the message
    /// text.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// Writes through the base indexer, not this class's override, so it stores under the exact
    /// display name given and never re-enters TrySetValue. Convert.ToString turns a bool into
    /// "True"/"False" and null into an empty string.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = Convert.ToString(value);
    }

    /// <summary>
    /// Cache for Keys, null until Keys is first read.
    /// </summary>
    private ReadOnlyCollection<string> validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparison used for every keyword match. Field initializers run
    /// before any constructor body, so it is ready when the constructor's ConnectionString
    /// assignment reaches TrySetValue.
    /// </summary>
    private StringComparer comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Removes all whitespace from the key, then compares it case-insensitively with each compact
    /// lowercase name. So "Proxy Auto Detect", "proxyautodetect" and "PROXY AUTO DETECT" all return
    /// ProxyAutoDetect. The value comes from the typed property, never from the base store.
    /// Anything else, including undocumented keywords, returns false with value null. A null key
    /// makes Regex.Replace throw ArgumentNullException.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      key = Regex.Replace(key, @"\s+", String.Empty);
      value = null;
      if (0 == comparer.Compare(key, "autocache")) {
        value = AutoCache;
        return true;
      }
      if (0 == comparer.Compare(key, "cacheconnection")) {
        value = CacheConnection;
        return true;
      }
      if (0 == comparer.Compare(key, "cachelocation")) {
        value = CacheLocation;
        return true;
      }
      if (0 == comparer.Compare(key, "cachemetadata")) {
        value = CacheMetadata;
        return true;
      }
      if (0 == comparer.Compare(key, "defaultfilter")) {
        value = DefaultFilter;
        return true;
      }
      if (0 == comparer.Compare(key, "firewallpassword")) {
        value = FirewallPassword;
        return true;
      }
      if (0 == comparer.Compare(key, "firewallport")) {
        value = FirewallPort;
        return true;
      }
      if (0 == comparer.Compare(key, "firewallserver")) {
        value = FirewallServer;
        return true;
      }
      if (0 == comparer.Compare(key, "firewalltype")) {
        value = FirewallType;
        return true;
      }
      if (0 == comparer.Compare(key, "firewalluser")) {
        value = FirewallUser;
        return true;
      }
      if (0 == comparer.Compare(key, "location")) {
        value = Location;
        return true;
      }
      if (0 == comparer.Compare(key, "logfile")) {
        value = Logfile;
        return true;
      }
      if (0 == comparer.Compare(key, "maxlogfilesize")) {
        value = MaxLogFileSize;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthclientid")) {
        value = OAuthClientId;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthclientsecret")) {
        value = OAuthClientSecret;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcert")) {
        value = OAuthJWTCert;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcertpassword")) {
        value = OAuthJWTCertPassword;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcertsubject")) {
        value = OAuthJWTCertSubject;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcerttype")) {
        value = OAuthJWTCertType;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtissuer")) {
        value = OAuthJWTIssuer;
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtsubject")) {
        value = OAuthJWTSubject;
        return true;
      }
      if (0 == comparer.Compare(key, "offline")) {
        value = Offline;
        return true;
      }
      if (0 == comparer.Compare(key, "other")) {
        value = Other;
        return true;
      }
      if (0 == comparer.Compare(key, "pagesize")) {
        value = Pagesize;
        return true;
      }
      if (0 == comparer.Compare(key, "profile")) {
        value = Profile;
        return true;
      }
      if (0 == comparer.Compare(key, "proxyauthscheme")) {
        value = ProxyAuthScheme;
        return true;
      }
      if (0 == comparer.Compare(key, "proxyautodetect")) {
        value = ProxyAutoDetect;
        return true;
      }
      if (0 == comparer.Compare(key, "proxypassword")) {
        value = ProxyPassword;
        return true;
      }
      if (0 == comparer.Compare(key, "proxyport")) {
        value = ProxyPort;
        return true;
      }
      if (0 == comparer.Compare(key, "proxyserver")) {
        value = ProxyServer;
        return true;
      }
      if (0 == comparer.Compare(key, "proxyssltype")) {
        value = ProxySSLType;
        return true;
      }
      if (0 == comparer.Compare(key, "proxyuser")) {
        value = ProxyUser;
        return true;
      }
      if (0 == comparer.Compare(key, "querycache")) {
        value = QueryCache;
        return true;
      }
      if (0 == comparer.Compare(key, "readonly")) {
        value = Readonly;
        return true;
      }
      if (0 == comparer.Compare(key, "samplinglevel")) {
        value = SamplingLevel;
        return true;
      }
      if (0 == comparer.Compare(key, "sslcert")) {
        value = SSLCert;
        return true;
      }
      if (0 == comparer.Compare(key, "tables")) {
        value = Tables;
        return true;
      }
      if (0 == comparer.Compare(key, "timeout")) {
        value = Timeout;
        return true;
      }
      if (0 == comparer.Compare(key, "verbosity")) {
        value = Verbosity;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Creates the dictionary on first use, so internal callers never get null, even after Clear.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (null == _undocumentedProperties) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Built once per instance: the fixed default names first, then each entry the helper returns
    /// for the provider's "UndocumentedProperties" setting. Each added entry is lowercased with its
    /// whitespace removed, so it compares equal to a key normalized in TrySetValue. A null or empty
    /// setting leaves only the defaults. Duplicate entries do not change the result of the Contains
    /// check.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (null == _providerUndocumentedPropertyList) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          string str = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          if (!(string.IsNullOrEmpty(str))) {
            string[] strary = App.Items.AttributeHelper.A(str, true, ",");
            foreach (string prop in strary) {
              string norm = Regex.Replace(prop.ToLower(), @"\s+", String.Empty);
              _providerUndocumentedPropertyList.Add(norm);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on each call, so names appended from provider settings go into that
    /// instance's copy and never into a shared list. The names are already in the lowercase,
    /// whitespace-free form that TrySetValue produces.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {"allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout"});
    }

    /// <summary>
    /// Routes each normalized key to its property setter, which also rewrites the base entry under
    /// the display name. So parsing "autocache=true" leaves the store holding "Auto Cache=True",
    /// and ConnectionString is rendered with display names. Bool settings go through
    /// Convert.ToBoolean: "true" or "False" parse in any case, null gives false, and other text
    /// such as "yes" throws FormatException. Other values go through Convert.ToString, so the
    /// number 30 is stored as "30".
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Lowercasing matters only for the undocumented-list lookup, because List.Contains is
      // case-sensitive. The documented checks ignore case anyway.
      key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
      if (0 == comparer.Compare(key, "autocache")) {
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (0 == comparer.Compare(key, "cacheconnection")) {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "cachelocation")) {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "cachemetadata")) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (0 == comparer.Compare(key, "defaultfilter")) {
        DefaultFilter = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "firewallpassword")) {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "firewallport")) {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "firewallserver")) {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "firewalltype")) {
        FirewallType = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "firewalluser")) {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "location")) {
        Location = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "logfile")) {
        Logfile = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "maxlogfilesize")) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthclientid")) {
        OAuthClientId = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthclientsecret")) {
        OAuthClientSecret = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcert")) {
        OAuthJWTCert = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcertpassword")) {
        OAuthJWTCertPassword = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcertsubject")) {
        OAuthJWTCertSubject = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtcerttype")) {
        OAuthJWTCertType = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtissuer")) {
        OAuthJWTIssuer = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "oauthjwtsubject")) {
        OAuthJWTSubject = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "offline")) {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (0 == comparer.Compare(key, "other")) {
        Other = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "pagesize")) {
        Pagesize = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "profile")) {
        Profile = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxyauthscheme")) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxyautodetect")) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxypassword")) {
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxyport")) {
        ProxyPort = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxyserver")) {
        ProxyServer = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxyssltype")) {
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "proxyuser")) {
        ProxyUser = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "querycache")) {
        QueryCache = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "readonly")) {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (0 == comparer.Compare(key, "samplinglevel")) {
        SamplingLevel = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "sslcert")) {
        SSLCert = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "tables")) {
        Tables = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "timeout")) {
        Timeout = Convert.ToString(value);
        return true;
      }
      if (0 == comparer.Compare(key, "verbosity")) {
        Verbosity = Convert.ToString(value);
        return true;
      }
      // Only reached when no documented keyword matched. The key here is already space-stripped and
      // lowercased, like the list entries, so "InitiateOAuth" and "initiateoauth" are both
      // accepted.
      if (this.ProviderUndocumentedPropertyList.Contains(key)) {
        // Setting the same undocumented key again replaces its earlier value.
        this.UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      // No list matched. The indexer setter turns this false into an ArgumentException.
      return false;
    }
}

}
