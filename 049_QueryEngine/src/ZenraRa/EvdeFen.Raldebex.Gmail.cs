/*
 * Holds the settings of a Gmail data provider connection string, keeping one typed backing field
 * per documented setting next to the string copy held by the base DbConnectionStringBuilder
 * dictionary. Key lookups in the indexer, TryGetValue and TrySetValue strip whitespace and
 * lowercase the key, so 'Auth Scheme', 'authscheme' and 'AUTH  SCHEME' reach the same property.
 * Each property setter writes its field and then mirrors the value into the base dictionary under
 * its spaced display name, and Remove depends on that mirror. Keys outside the documented set are
 * accepted only if they appear in a fixed lowercase list or start with '_persist_', and they live
 * in a separate, lazily created dictionary. Clear resets every field to the default its
 * DefaultValue attribute declares, and the ConnectionString getter rebuilds the text from the
 * fields plus the listed hidden keys.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using QueryEngine;

namespace ZenraRa {

  /// <summary>
  /// Property grid attributes drive how the settings are shown: RefreshProperties.All makes the
  /// grid re-read every value after any edit, PasswordPropertyText masks the value on screen, and
  /// Editor attributes choose the UI editor. Each DefaultValue attribute should equal the value
  /// Clear and Remove assign, because the grid treats any value that differs from DefaultValue as
  /// changed.
  /// </summary>
  [TypeConverter(typeof(GmailConnectionStringBuilderPropertySorter))]
  [DefaultProperty(nameof(AuthScheme))]
  public class GmailConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Typed backing fields, one per public property. The getters, TryGetValue and the
    /// ConnectionString getter read these and not the base dictionary. Their starting values come
    /// only from Clear, which the constructor calls, so a new setting needs a field, a default in
    /// Clear, a branch in Remove, ContainsKey, TryGetValue and TrySetValue, and an entry in Keys.
    /// </summary>
    string _AuthScheme;
    bool _AutoCache;
    string _BrowsableSchemas;
    string _CacheConnection;
    string _CacheLocation;
    bool _CacheMetadata;
    string _CacheProvider;
    int _CacheTolerance;
    string _CallbackURL;
    string _FirewallPassword;
    int _FirewallPort;
    string _FirewallServer;
    string _FirewallType;
    string _FirewallUser;
    bool _IncludeMessage;
    string _InitiateOAuth;
    bool _IsHTML;
    bool _KeepAlive;
    string _ListMailboxes;
    string _Location;
    string _Logfile;
    string _LogModules;
    int _MaximumColumnSize;
    string _MaxItems;
    int _MaxLogFileCount;
    string _MaxLogFileSize;
    int _MaxRows;
    string _MessageCharset;
    string _OAuthAccessToken;
    string _OAuthClientId;
    string _OAuthClientSecret;
    string _OAuthExpiresIn;
    string _OAuthJWTCert;
    string _OAuthJWTCertPassword;
    string _OAuthJWTCertSubject;
    string _OAuthJWTCertType;
    string _OAuthJWTIssuer;
    string _OAuthJWTSubject;
    string _OAuthRefreshToken;
    string _OAuthSettingsLocation;
    string _OAuthTokenTimestamp;
    string _OAuthVerifier;
    bool _Offline;
    string _Other;
    string _Password;
    bool _PeekMode;
    string _ProxyAuthScheme;
    bool _ProxyAutoDetect;
    string _ProxyExceptions;
    string _ProxyPassword;
    int _ProxyPort;
    string _ProxyServer;
    string _ProxySSLType;
    string _ProxyUser;
    string _PseudoColumns;
    bool _QueryFullDetails;
    bool _Readonly;
    string _RTK;
    string _Schema;
    string _Scope;
    string _SSLServerCert;
    string _Tables;
    int _Timeout;
    bool _UIDMode;
    string _User;
    string _UserDefinedViews;
    string _Verbosity;
    string _Views;

    /// <summary>
    /// Values of hidden keys, keyed by the whitespace-free lowercase name. The field is null until
    /// first use through the UndocumentedProperties accessor and is set back to null by Clear, so
    /// read it through that accessor and not directly.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Allowed hidden key names, filled lazily from GetDefaultUndocumentedPropertyList; Clear does
    /// not reset it.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Chains to the string constructor with an empty string, so a new builder holds only the
    /// defaults set by Clear.
    /// </summary>
    public GmailConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Cache for the Keys collection, built on first read and then reused for the builder's
    /// lifetime.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Case-insensitive ordinal comparison used by Remove, ContainsKey, TryGetValue and
    /// TrySetValue; culture does not affect matching, so 'USER' and 'user' compare equal on any
    /// machine.
    /// </summary>
    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear runs first so every field holds its default before the string is applied, and pairs in
    /// connString then overwrite only the settings they name. With a null or empty string the
    /// defaults stay in place.
    /// </summary>
    public GmailConnectionStringBuilder(string connString) : base() {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared without override, so this property hides the base ConnectionString. Code that holds
    /// the builder as a DbConnectionStringBuilder reaches the base getter and setter instead of
    /// these.
    /// </summary>
    public string ConnectionString {
      get {
        var newConnectionString = new ConnectionStringWriter();

        // Walks the documented display names from Keys. Lowering them keeps the output keys
        // lowercase, and TryGetValue strips the space, so 'auth scheme' still resolves.
        foreach (string key in Keys) {
          var lowerKey = key.ToLowerInvariant();
          object tempValue;
          // Only keys that ShouldSerialize accepts are written. The value is read a second time
          // through the indexer and formatted with the invariant culture, so AutoCache = true
          // reaches the writer as ("auto cache", "True") and CacheTolerance 600 as ("cache
          // tolerance", "600"). A string property set to null is passed on as null.
          if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out tempValue)) {
            newConnectionString.AddKeyValue(lowerKey, (this[lowerKey] == null) ? null : Convert.ToString(this[lowerKey], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        // Hidden keys follow in list order, and only those that have a stored value. Keys held
        // under the '_persist_' prefix are not in this list, so this loop does not write them.
        foreach (string key in ProviderUndocumentedPropertyList) {
          var lowerKey = key.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(lowerKey)) {
            newConnectionString.AddKeyValue(lowerKey, UndocumentedProperties[lowerKey]);
          }
        }
        return newConnectionString.ToConnectionString();
      }

      set {
        // A null or empty value goes straight to the base setter and skips the parser.
        if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }
        // The incoming text is parsed and re-serialized pair by pair. Each entry's Value is
        // written as the key and its Description as the value, and reading stops when ReadNextPair
        // returns null.
        var parser = new ConnectionStringParser(value);
        var newConnectionString = new ConnectionStringWriter();

        ConnectionSettings entry;
        while ((entry = parser.ReadNextPair()) != null) {
          newConnectionString.AddKeyValue(entry.Value, entry.Description);
        }
        // The base setter clears the builder, which runs the Clear override and resets every
        // field, and then assigns each parsed pair through the indexer here. An unknown key
        // therefore makes TrySetValue return false and the indexer throw ArgumentException.
        base.ConnectionString = newConnectionString.ToConnectionString();
      }
    }

    /// <summary>
    /// Every property below follows one pattern: the getter returns its backing field, and the
    /// setter stores the field and then mirrors the value into the base dictionary under the spaced
    /// display name. The setters never check the value against CandidateValue, so any string is
    /// stored as given.
    /// </summary>
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [DefaultValue("Auto")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("Basic,Auto,OAuth,OAuthJWT,GCPInstanceAccount")]
    [Description("The type of authentication to use when connecting to Gmail.")]
    [Category("Authentication")]
    [DisplayName("Auth Scheme")]
    public string AuthScheme {
      get {
        return _AuthScheme;
}
      // The field is written before SetValue so that getters and TryGetValue see the new value.
      // SetValue adds the 'Auth Scheme' entry that the base dictionary must hold for Remove to
      // succeed.
      set {
      _AuthScheme = value;
      SetValue("Auth Scheme", value);
      }
}

    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
    [DisplayName("Auto Cache")]
    public bool AutoCache {
      get {
        return _AutoCache;
}
      // Bool settings reach the base dictionary as Convert.ToString output, 'True' or 'False'.
      // Text assigned by key must be one of those words in any case, because Convert.ToBoolean
      // rejects strings such as '1' or 'yes' with FormatException.
      set {
      _AutoCache = value;
      SetValue("Auto Cache", value);
      }
}

    [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
    [DisplayName("Browsable Schemas")]
    [Category("Schema")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string BrowsableSchemas {
      get {
        return _BrowsableSchemas;
}
      set {
      _BrowsableSchemas = value;
      SetValue("Browsable Schemas", value);
      }
}

    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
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
    /// The default keeps the %APPDATA% token literally. Nothing in this class expands environment
    /// variables, so the text is stored and written out exactly as given.
    /// </summary>
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\Gmail Data Provider")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DisplayName("Cache Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    public string CacheLocation {
      get {
        return _CacheLocation;
}
      set {
      _CacheLocation = value;
      SetValue("Cache Location", value);
      }
}

    [DefaultValue(false)]
    [Description("This property determines whether or not to cache the table metadata to a file store.")]
    [DisplayName("Cache Metadata")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    public bool CacheMetadata {
      get {
        return _CacheMetadata;
}
      set {
      _CacheMetadata = value;
      SetValue("Cache Metadata", value);
      }
}

    [DisplayName("Cache Provider")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [Description("The name of the provider to be used to cache data.")]
    public string CacheProvider {
      get {
        return _CacheProvider;
}
      set {
      _CacheProvider = value;
      SetValue("Cache Provider", value);
      }
}

    /// <summary>
    /// Int settings that arrive as strings pass through Convert.ToInt32 in TrySetValue. For
    /// example, '600' becomes 600 and a null value becomes 0, while non-numeric or out-of-range
    /// text throws FormatException or OverflowException before the field changes.
    /// </summary>
    [DefaultValue(600)]
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Tolerance")]
    [Category("Caching")]
    public int CacheTolerance {
      get {
        return _CacheTolerance;
}
      set {
      _CacheTolerance = value;
      SetValue("Cache Tolerance", value);
      }
}

    [DisplayName("Callback URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
    [DefaultValue("")]
    public string CallbackURL {
      get {
        return _CallbackURL;
}
      set {
      _CallbackURL = value;
      SetValue("Callback URL", value);
      }
}

    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid. The text is still held as
    /// given in the field and the base dictionary, and the ConnectionString getter writes it out.
    /// </summary>
    [DisplayName("Firewall Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DefaultValue("")]
    [Description("A password used to authenticate to a proxy-based firewall.")]
    public string FirewallPassword {
      get {
        return _FirewallPassword;
}
      set {
      _FirewallPassword = value;
      SetValue("Firewall Password", value);
      }
}

    /// <summary>
    /// Defaults to 0 in Clear and Remove. As with the other int settings, its copy in the base
    /// dictionary is the decimal text of the number.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Port")]
    [Description("The TCP port for a proxy-based firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    public int FirewallPort {
      get {
        return _FirewallPort;
}
      set {
      _FirewallPort = value;
      SetValue("Firewall Port", value);
      }
}

    [Description("The name or IP address of a proxy-based firewall.")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Server")]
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
    /// Stored as a plain string even though candidate values are listed; the setter accepts any
    /// case or spelling without checking it.
    /// </summary>
    [DisplayName("Firewall Type")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [Category("Firewall")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DefaultValue("NONE")]
    [Description("The protocol used by a proxy-based firewall.")]
    public string FirewallType {
      get {
        return _FirewallType;
}
      set {
      _FirewallType = value;
      SetValue("Firewall Type", value);
      }
}

    [DisplayName("Firewall User")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [DefaultValue("")]
    [Category("Firewall")]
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

    [Category("")]
    [DisplayName("Include Message")]
    [Description("Whether to include message body content and attachment data or not.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IncludeMessage {
      get {
        return _IncludeMessage;
}
      set {
      _IncludeMessage = value;
      SetValue("Include Message", value);
      }
}

    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [DefaultValue("OFF")]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
    [DisplayName("Initiate OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [Category("OAuth")]
    public string InitiateOAuth {
      get {
        return _InitiateOAuth;
}
      set {
      _InitiateOAuth = value;
      SetValue("Initiate OAuth", value);
      }
}

    /// <summary>
    /// IsHTML, KeepAlive, ProxyAutoDetect and QueryFullDetails are the bool settings whose default
    /// is true. Clear and Remove both restore true for them, and every other bool here resets to
    /// false.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Is HTML")]
    [Category("")]
    [Description("Determines whether the MesssageBody is HTML or plain-text.")]
    public bool IsHTML {
      get {
        return _IsHTML;
}
      set {
      _IsHTML = value;
      SetValue("Is HTML", value);
      }
}

    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("The IMAP connection should be kept alive when this value is true.")]
    [DisplayName("Keep Alive")]
    public bool KeepAlive {
      get {
        return _KeepAlive;
}
      set {
      _KeepAlive = value;
      SetValue("Keep Alive", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [DefaultValue("All")]
    [Category("")]
    [DisplayName("List Mailboxes")]
    [CandidateValue("All,Subscribed")]
    [Description("Whether to list all mailboxes or just the subscribed IMAP mailboxes.")]
    public string ListMailboxes {
      get {
        return _ListMailboxes;
}
      set {
      _ListMailboxes = value;
      SetValue("List Mailboxes", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\Gmail Data Provider\\Schema")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DisplayName("Location")]
    [Category("Schema")]
    public string Location {
      get {
        return _Location;
}
      set {
      _Location = value;
      SetValue("Location", value);
      }
}

    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [Description("A filepath which designates the name and location of the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DefaultValue("")]
    [DisplayName("Logfile")]
    public string Logfile {
      get {
        return _Logfile;
}
      set {
      _Logfile = value;
      SetValue("Logfile", value);
      }
}

    [DefaultValue("")]
    [Category("Logging")]
    [DisplayName("Log Modules")]
    [Description("Core modules to be included in the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules {
      get {
        return _LogModules;
}
      set {
      _LogModules = value;
      SetValue("Log Modules", value);
      }
}

    [Category("")]
    [DisplayName("Maximum Column Size")]
    [Description("The maximum column size.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(16000)]
    public int MaximumColumnSize {
      get {
        return _MaximumColumnSize;
}
      set {
      _MaximumColumnSize = value;
      SetValue("Maximum Column Size", value);
      }
}

    /// <summary>
    /// Although the default is the number 100, this setting is a string. TrySetValue uses
    /// Convert.ToString, so non-numeric text is accepted and stored unchanged.
    /// </summary>
    [Description("Maximum number of items to return.")]
    [Category("")]
    [DefaultValue("100")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Max Items")]
    public string MaxItems {
      get {
        return _MaxItems;
}
      set {
      _MaxItems = value;
      SetValue("Max Items", value);
      }
}

    /// <summary>
    /// The default -1 appears in three places: this attribute, Clear and the matching Remove
    /// branch. Keep all three in step if it changes.
    /// </summary>
    [Description("A string specifying the maximum file count of log files.")]
    [DisplayName("Max Log File Count")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [Category("Logging")]
    public int MaxLogFileCount {
      get {
        return _MaxLogFileCount;
}
      set {
      _MaxLogFileCount = value;
      SetValue("Max Log File Count", value);
      }
}

    /// <summary>
    /// String setting whose default '100MB' carries a unit suffix; this class stores it as text and
    /// does no size parsing.
    /// </summary>
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("100MB")]
    [DisplayName("Max Log File Size")]
    [Category("Logging")]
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
    /// Int setting whose default -1 is repeated in Clear and Remove; Convert.ToInt32 accepts '-1'
    /// as text when the value is set by key.
    /// </summary>
    [Category("")]
    [DisplayName("Max Rows")]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    public int MaxRows {
      get {
        return _MaxRows;
}
      set {
      _MaxRows = value;
      SetValue("Max Rows", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("UTF-8")]
    [DisplayName("Message Charset")]
    [Category("")]
    [Description("Specifies the session character set for decoding character data transferred from the IMAP server.")]
    public string MessageCharset {
      get {
        return _MessageCharset;
}
      set {
      _MessageCharset = value;
      SetValue("Message Charset", value);
      }
}

    [DefaultValue("")]
    [DisplayName("OAuth Access Token")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The access token for connecting using OAuth.")]
    [Category("OAuth")]
    public string OAuthAccessToken {
      get {
        return _OAuthAccessToken;
}
      set {
      _OAuthAccessToken = value;
      SetValue("OAuth Access Token", value);
      }
}

    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Client Id")]
    [DefaultValue("")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    public string OAuthClientId {
      get {
        return _OAuthClientId;
}
      set {
      _OAuthClientId = value;
      SetValue("OAuth Client Id", value);
      }
}

    [DisplayName("OAuth Client Secret")]
    [Category("OAuth")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    public string OAuthClientSecret {
      get {
        return _OAuthClientSecret;
}
      set {
      _OAuthClientSecret = value;
      SetValue("OAuth Client Secret", value);
      }
}

    [Category("OAuth")]
    [DisplayName("OAuth Expires In")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The lifetime in seconds of the OAuth AccessToken.")]
    public string OAuthExpiresIn {
      // Kept as a string, so a lifetime such as '3600' is stored as text and not checked as a
      // number; the getter returns the field through a local.
      get {
        var value = _OAuthExpiresIn;
      return value;
}
      set {
      _OAuthExpiresIn = value;
      SetValue("OAuth Expires In", value);
      }
}

    /// <summary>
    /// MultilineStringEditor lets a property grid edit this value over several lines; the class
    /// stores the text unchanged.
    /// </summary>
    [DisplayName("OAuth JWT Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [Category("JWT OAuth")]
    [DefaultValue("")]
    [Description("The JWT Certificate store.")]
    public string OAuthJWTCert {
      get {
        return _OAuthJWTCert;
}
      set {
      _OAuthJWTCert = value;
      SetValue("OAuth JWT Cert", value);
      }
}

    [DisplayName("OAuth JWT Cert Password")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Description("The password for the OAuth JWT certificate.")]
    [Category("JWT OAuth")]
    public string OAuthJWTCertPassword {
      get {
        return _OAuthJWTCertPassword;
}
      set {
      _OAuthJWTCertPassword = value;
      SetValue("OAuth JWT Cert Password", value);
      }
}

    /// <summary>
    /// The default is the single character '*', set in Clear and Remove as well as here; an empty
    /// string is a different value.
    /// </summary>
    [DisplayName("OAuth JWT Cert Subject")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("*")]
    [Category("JWT OAuth")]
    [Description("The subject of the OAuth JWT certificate.")]
    public string OAuthJWTCertSubject {
      get {
        return _OAuthJWTCertSubject;
}
      set {
      _OAuthJWTCertSubject = value;
      SetValue("OAuth JWT Cert Subject", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("USER")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [DisplayName("OAuth JWT Cert Type")]
    [Description("The type of key store containing the JWT Certificate.")]
    [Category("JWT OAuth")]
    public string OAuthJWTCertType {
      get {
        return _OAuthJWTCertType;
}
      set {
      _OAuthJWTCertType = value;
      SetValue("OAuth JWT Cert Type", value);
      }
}

    [DisplayName("OAuth JWT Issuer")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The issuer of the Java Web Token.")]
    [Category("JWT OAuth")]
    [DefaultValue("")]
    public string OAuthJWTIssuer {
      get {
        return _OAuthJWTIssuer;
}
      set {
      _OAuthJWTIssuer = value;
      SetValue("OAuth JWT Issuer", value);
      }
}

    [DefaultValue("")]
    [DisplayName("OAuth JWT Subject")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The user subject for which the application is requesting delegated access.")]
    public string OAuthJWTSubject {
      get {
        return _OAuthJWTSubject;
}
      set {
      _OAuthJWTSubject = value;
      SetValue("OAuth JWT Subject", value);
      }
}

    [Category("OAuth")]
    [DisplayName("OAuth Refresh Token")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    public string OAuthRefreshToken {
      get {
        return _OAuthRefreshToken;
}
      set {
      _OAuthRefreshToken = value;
      SetValue("OAuth Refresh Token", value);
      }
}

    /// <summary>
    /// Like CacheLocation, the default path keeps its %APPDATA% token as literal text.
    /// </summary>
    [DefaultValue("%APPDATA%\\EvdeFen\\Gmail Data Provider\\OAuthSettings.txt")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [Category("OAuth")]
    [DisplayName("OAuth Settings Location")]
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
    public string OAuthSettingsLocation {
      get {
        return _OAuthSettingsLocation;
}
      set {
      _OAuthSettingsLocation = value;
      SetValue("OAuth Settings Location", value);
      }
}

    [Category("OAuth")]
    [DisplayName("OAuth Token Timestamp")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
    [DefaultValue("")]
    public string OAuthTokenTimestamp {
      get {
        return _OAuthTokenTimestamp;
}
      set {
      _OAuthTokenTimestamp = value;
      SetValue("OAuth Token Timestamp", value);
      }
}

    [Description("The verifier code returned from the OAuth authorization URL.")]
    [Category("OAuth")]
    [DisplayName("OAuth Verifier")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthVerifier {
      get {
        return _OAuthVerifier;
}
      set {
      _OAuthVerifier = value;
      SetValue("OAuth Verifier", value);
      }
}

    [Category("Caching")]
    [DisplayName("Offline")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline {
      get {
        return _Offline;
}
      set {
      _Offline = value;
      SetValue("Offline", value);
      }
}

    /// <summary>
    /// Held as one opaque string; this class does not split it into separate keys.
    /// </summary>
    [Description("These hidden properties are used only in specific use cases.")]
    [Category("")]
    [DisplayName("Other")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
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
    /// Resetting through Remove or Clear sets the field to an empty string, not null.
    /// </summary>
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [MyBrowsable()]
    [DefaultValue("")]
    [Description("The password used to authenticate the user.")]
    public string Password {
      get {
        return _Password;
}
      set {
      _Password = value;
      SetValue("Password", value);
      }
}

    [Category("")]
    [DefaultValue(false)]
    [DisplayName("Peek Mode")]
    [Description("When true PEEK is added to all FETCH commands sent to IMAP. Used to avoid setting the /Seen flag.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool PeekMode {
      get {
        return _PeekMode;
}
      set {
      _PeekMode = value;
      SetValue("Peek Mode", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [DefaultValue("BASIC")]
    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    public string ProxyAuthScheme {
      get {
        return _ProxyAuthScheme;
}
      set {
      _ProxyAuthScheme = value;
      SetValue("Proxy Auth Scheme", value);
      }
}

    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool ProxyAutoDetect {
      get {
        return _ProxyAutoDetect;
}
      set {
      _ProxyAutoDetect = value;
      SetValue("Proxy Auto Detect", value);
      }
}

    [DisplayName("Proxy Exceptions")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    public string ProxyExceptions {
      get {
        return _ProxyExceptions;
}
      set {
      _ProxyExceptions = value;
      SetValue("Proxy Exceptions", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [DisplayName("Proxy Password")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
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
    /// The default port 80 is repeated in Clear and Remove.
    /// </summary>
    [Description("The TCP port the ProxyServer proxy is running on.")]
    [Category("Proxy")]
    [DefaultValue(80)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Port")]
    public int ProxyPort {
      get {
        return _ProxyPort;
}
      set {
      _ProxyPort = value;
      SetValue("Proxy Port", value);
      }
}

    [DisplayName("Proxy Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue("")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    public string ProxyServer {
      get {
        return _ProxyServer;
}
      set {
      _ProxyServer = value;
      SetValue("Proxy Server", value);
      }
}

    [DisplayName("Proxy SSL Type")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("AUTO")]
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    [Category("Proxy")]
    public string ProxySSLType {
      get {
        return _ProxySSLType;
}
      set {
      _ProxySSLType = value;
      SetValue("Proxy SSL Type", value);
      }
}

    [Category("Proxy")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [DisplayName("Proxy User")]
    public string ProxyUser {
      get {
        return _ProxyUser;
}
      set {
      _ProxyUser = value;
      SetValue("Proxy User", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [DisplayName("Pseudo Columns")]
    public string PseudoColumns {
      get {
        return _PseudoColumns;
}
      set {
      _PseudoColumns = value;
      SetValue("Pseudo Columns", value);
      }
}

    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Query Full Details")]
    [Description("Determines whether to include full details of messages.")]
    public bool QueryFullDetails {
      get {
        return _QueryFullDetails;
}
      set {
      _QueryFullDetails = value;
      SetValue("Query Full Details", value);
      }
}

    [Category("")]
    [DisplayName("Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("You can use this property to enforce read-only access to Gmail from the provider.")]
    [DefaultValue(false)]
    public bool Readonly {
      get {
        return _Readonly;
}
      set {
      _Readonly = value;
      SetValue("Readonly", value);
      }
}

    [DisplayName("RTK")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [Description("The runtime key used for licensing.")]
    public string RTK {
      get {
        var value = _RTK;
      return value;
}
      set {
      _RTK = value;
      SetValue("RTK", value);
      }
}

    /// <summary>
    /// Matched under the normalized key 'schema', so the pair 'Schema=IMAP' lands here and not
    /// among the hidden keys.
    /// </summary>
    [CandidateValue("IMAP,REST")]
    [Description("Used to specify what Gmail Api to use, either REST (default) or IMAP.")]
    [Category("Authentication")]
    [MyBrowsable()]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Schema")]
    [TypeConverter(typeof(GmailConnectionStringBuilderConverter))]
    [DefaultValue("REST")]
    public string Schema {
      get {
        return _Schema;
}
      set {
      _Schema = value;
      SetValue("Schema", value);
      }
}

    [DisplayName("Scope")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable()]
    [Description("A specific scope that the user requires the access token.")]
    [DefaultValue("")]
    [Category("OAuth")]
    public string Scope {
      get {
        return _Scope;
}
      set {
      _Scope = value;
      SetValue("Scope", value);
      }
}

    [Category("SSL")]
    [DisplayName("SSL Server Cert")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLServerCert {
      get {
        return _SSLServerCert;
}
      set {
      _SSLServerCert = value;
      SetValue("SSL Server Cert", value);
      }
}

    [Category("Schema")]
    [DisplayName("Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [DefaultValue("")]
    public string Tables {
      get {
        return _Tables;
}
      set {
      _Tables = value;
      SetValue("Tables", value);
      }
}

    /// <summary>
    /// The default of 60 lives in three places: this attribute, Clear and Remove.
    /// </summary>
    [DisplayName("Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [DefaultValue(60)]
    [Category("")]
    public int Timeout {
      get {
        return _Timeout;
}
      set {
      _Timeout = value;
      SetValue("Timeout", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [Description("If true, permanent message Ids are used instead of the default temporary Ids.")]
    [DisplayName("UID Mode")]
    [DefaultValue(false)]
    [Category("")]
    public bool UIDMode {
      get {
        return _UIDMode;
}
      set {
      _UIDMode = value;
      SetValue("UID Mode", value);
      }
}

    /// <summary>
    /// The key 'user' is matched here before hidden keys are checked. The hidden list also names
    /// 'uid', 'username' and 'pwd', and those go to UndocumentedProperties and not to User or
    /// Password.
    /// </summary>
    [DefaultValue("")]
    [Category("Authentication")]
    [MyBrowsable()]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("User")]
    [Description("The Gmail user account used to authenticate.")]
    public string User {
      get {
        return _User;
}
      set {
      _User = value;
      SetValue("User", value);
      }
}

    [DefaultValue("")]
    [Description("A filepath pointing to the JSON configuration file containing your custom views.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("User Defined Views")]
    public string UserDefinedViews {
      get {
        return _UserDefinedViews;
}
      set {
      _UserDefinedViews = value;
      SetValue("User Defined Views", value);
      }
}

    /// <summary>
    /// A string setting even though its default is the digit '1'; any text is accepted.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DefaultValue("1")]
    public string Verbosity {
      get {
        return _Verbosity;
}
      set {
      _Verbosity = value;
      SetValue("Verbosity", value);
      }
}

    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [DefaultValue("")]
    [DisplayName("Views")]
    public string Views {
      get {
        return _Views;
}
      set {
      _Views = value;
      SetValue("Views", value);
      }
}

    /// <summary>
    /// Every read and write by key goes through TryGetValue or TrySetValue, so keys here ignore
    /// whitespace and case. An unrecognized key throws the ArgumentException built by
    /// InvalidKeyword instead of returning null.
    /// </summary>
    public override object this[string key] {
      get {
        object value;
        // A listed hidden key with no stored value still succeeds, so this["batchsize"] returns
        // null and does not throw.
        if (TryGetValue(key, out value)) {
          return value;
        }
        else {
          throw InvalidKeyword(key);
        }
      }
      set {
        // Conversion errors from TrySetValue, such as FormatException for 'Timeout=abc', propagate
        // unchanged; only an unknown key becomes ArgumentException.
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Empties the base dictionary and restores each field to the default its DefaultValue
    /// attribute declares. The defaults are not written into the base dictionary, so after Clear,
    /// Remove of any documented key returns false until that key's setter runs again.
    /// </summary>
    public override void Clear() {
      // base.Clear runs first to empty the base dictionary. The fields below are then assigned
      // directly, not through setters, which keeps the defaults out of that dictionary.
      base.Clear();
      // Each value here must equal the property's DefaultValue attribute and the value assigned in
      // the matching Remove branch.
      _AuthScheme = "Auto";
      _AutoCache = false;
      _BrowsableSchemas = "";
      _CacheConnection = "";
      _CacheLocation = "%APPDATA%\\EvdeFen\\Gmail Data Provider";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheTolerance = 600;
      _CallbackURL = "";
      _FirewallPassword = "";
      _FirewallPort = 0;
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IncludeMessage = false;
      _InitiateOAuth = "OFF";
      _IsHTML = true;
      _KeepAlive = true;
      _ListMailboxes = "All";
      _Location = "%APPDATA%\\EvdeFen\\Gmail Data Provider\\Schema";
      _Logfile = "";
      _LogModules = "";
      _MaximumColumnSize = 16000;
      _MaxItems = "100";
      _MaxLogFileCount = -1;
      _MaxLogFileSize = "100MB";
      _MaxRows = -1;
      _MessageCharset = "UTF-8";
      _OAuthAccessToken = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _OAuthExpiresIn = "";
      _OAuthJWTCert = "";
      _OAuthJWTCertPassword = "";
      _OAuthJWTCertSubject = "*";
      _OAuthJWTCertType = "USER";
      _OAuthJWTIssuer = "";
      _OAuthJWTSubject = "";
      _OAuthRefreshToken = "";
      _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\Gmail Data Provider\\OAuthSettings.txt";
      _OAuthTokenTimestamp = "";
      _OAuthVerifier = "";
      _Offline = false;
      _Other = "";
      _Password = "";
      _PeekMode = false;
      _ProxyAuthScheme = "BASIC";
      _ProxyAutoDetect = true;
      _ProxyExceptions = "";
      _ProxyPassword = "";
      _ProxyPort = 80;
      _ProxyServer = "";
      _ProxySSLType = "AUTO";
      _ProxyUser = "";
      _PseudoColumns = "";
      _QueryFullDetails = true;
      _Readonly = false;
      _RTK = "";
      _Schema = "REST";
      _Scope = "";
      _SSLServerCert = "";
      _Tables = "";
      _Timeout = 60;
      _UIDMode = false;
      _User = "";
      _UserDefinedViews = "";
      _Verbosity = "1";
      _Views = "";

      // Dropping the dictionary discards every hidden and '_persist_' value;
      // UndocumentedProperties creates a new empty one on the next access.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Lists only the spaced display names of the documented settings, in the same order as the
    /// properties. Hidden keys never appear here; the ConnectionString getter reaches them through
    /// its separate loop over ProviderUndocumentedPropertyList.
    /// </summary>
    public override ICollection Keys {
      get {
        // Built once per instance and wrapped read-only, so callers cannot change the list that
        // the ConnectionString getter iterates.
        if (_validKeyWords == null) {
          List<string> list = new List<string>();
          list.Add("Auth Scheme");
          list.Add("Auto Cache");
          list.Add("Browsable Schemas");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
          list.Add("Cache Provider");
          list.Add("Cache Tolerance");
          list.Add("Callback URL");
          list.Add("Firewall Password");
          list.Add("Firewall Port");
          list.Add("Firewall Server");
          list.Add("Firewall Type");
          list.Add("Firewall User");
          list.Add("Include Message");
          list.Add("Initiate OAuth");
          list.Add("Is HTML");
          list.Add("Keep Alive");
          list.Add("List Mailboxes");
          list.Add("Location");
          list.Add("Logfile");
          list.Add("Log Modules");
          list.Add("Maximum Column Size");
          list.Add("Max Items");
          list.Add("Max Log File Count");
          list.Add("Max Log File Size");
          list.Add("Max Rows");
          list.Add("Message Charset");
          list.Add("OAuth Access Token");
          list.Add("OAuth Client Id");
          list.Add("OAuth Client Secret");
          list.Add("OAuth Expires In");
          list.Add("OAuth JWT Cert");
          list.Add("OAuth JWT Cert Password");
          list.Add("OAuth JWT Cert Subject");
          list.Add("OAuth JWT Cert Type");
          list.Add("OAuth JWT Issuer");
          list.Add("OAuth JWT Subject");
          list.Add("OAuth Refresh Token");
          list.Add("OAuth Settings Location");
          list.Add("OAuth Token Timestamp");
          list.Add("OAuth Verifier");
          list.Add("Offline");
          list.Add("Other");
          list.Add("Password");
          list.Add("Peek Mode");
          list.Add("Proxy Auth Scheme");
          list.Add("Proxy Auto Detect");
          list.Add("Proxy Exceptions");
          list.Add("Proxy Password");
          list.Add("Proxy Port");
          list.Add("Proxy Server");
          list.Add("Proxy SSL Type");
          list.Add("Proxy User");
          list.Add("Pseudo Columns");
          list.Add("Query Full Details");
          list.Add("Readonly");
          list.Add("RTK");
          list.Add("Schema");
          list.Add("Scope");
          list.Add("SSL Server Cert");
          list.Add("Tables");
          list.Add("Timeout");
          list.Add("UID Mode");
          list.Add("User");
          list.Add("User Defined Views");
          list.Add("Verbosity");
          list.Add("Views");
          _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
    /// Only the spaced display name matches here, with case ignored. "AuthScheme" without the space
    /// returns false, even though ContainsKey accepts it.
    /// </summary>
    public override bool Remove(string key) {
      if (UndocumentedProperties.Remove(regex.Replace(key, String.Empty).ToLowerInvariant())) {
        return true;
      }
      // Each branch calls base.Remove only after the name matches, and returns true only if the
      // base dictionary held the key, which happens once the property's setter has run. On success
      // the field gets the same default that Clear assigns. A name that matches but was never set
      // falls through comparisons that cannot match and reaches the final return false.
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
        _AuthScheme = "Auto";
        return true;
      } else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      } else if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key)) {
        _BrowsableSchemas = "";
        return true;
      } else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      } else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "%APPDATA%\\EvdeFen\\Gmail Data Provider";
        return true;
      } else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      } else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      } else if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
        _CacheTolerance = 600;
        return true;
      } else if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key)) {
        _CallbackURL = "";
        return true;
      } else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      } else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = 0;
        return true;
      } else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      } else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      } else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      } else if (_comparer.Compare(key, "Include Message") == 0 && base.Remove(key)) {
        _IncludeMessage = false;
        return true;
      } else if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
        _InitiateOAuth = "OFF";
        return true;
      } else if (_comparer.Compare(key, "Is HTML") == 0 && base.Remove(key)) {
        _IsHTML = true;
        return true;
      } else if (_comparer.Compare(key, "Keep Alive") == 0 && base.Remove(key)) {
        _KeepAlive = true;
        return true;
      } else if (_comparer.Compare(key, "List Mailboxes") == 0 && base.Remove(key)) {
        _ListMailboxes = "All";
        return true;
      } else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "%APPDATA%\\EvdeFen\\Gmail Data Provider\\Schema";
        return true;
      } else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      } else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
        _LogModules = "";
        return true;
      } else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
        _MaximumColumnSize = 16000;
        return true;
      } else if (_comparer.Compare(key, "Max Items") == 0 && base.Remove(key)) {
        _MaxItems = "100";
        return true;
      } else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
        _MaxLogFileCount = -1;
        return true;
      } else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "100MB";
        return true;
      } else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
        _MaxRows = -1;
        return true;
      } else if (_comparer.Compare(key, "Message Charset") == 0 && base.Remove(key)) {
        _MessageCharset = "UTF-8";
        return true;
      } else if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove(key)) {
        _OAuthAccessToken = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
        _OAuthClientId = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
        _OAuthClientSecret = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth Expires In") == 0 && base.Remove(key)) {
        _OAuthExpiresIn = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove(key)) {
        _OAuthJWTCert = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove(key)) {
        _OAuthJWTCertPassword = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove(key)) {
        _OAuthJWTCertSubject = "*";
        return true;
      } else if (_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove(key)) {
        _OAuthJWTCertType = "USER";
        return true;
      } else if (_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove(key)) {
        _OAuthJWTIssuer = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove(key)) {
        _OAuthJWTSubject = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove(key)) {
        _OAuthRefreshToken = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove(key)) {
        _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\Gmail Data Provider\\OAuthSettings.txt";
        return true;
      } else if (_comparer.Compare(key, "OAuth Token Timestamp") == 0 && base.Remove(key)) {
        _OAuthTokenTimestamp = "";
        return true;
      } else if (_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key)) {
        _OAuthVerifier = "";
        return true;
      } else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      } else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      } else if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      } else if (_comparer.Compare(key, "Peek Mode") == 0 && base.Remove(key)) {
        _PeekMode = false;
        return true;
      } else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "BASIC";
        return true;
      } else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      } else if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
        _ProxyExceptions = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        _ProxyPort = 80;
        return true;
      } else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      } else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      } else if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      } else if (_comparer.Compare(key, "Query Full Details") == 0 && base.Remove(key)) {
        _QueryFullDetails = true;
        return true;
      } else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      } else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
        _RTK = "";
        return true;
      } else if (_comparer.Compare(key, "Schema") == 0 && base.Remove(key)) {
        _Schema = "REST";
        return true;
      } else if (_comparer.Compare(key, "Scope") == 0 && base.Remove(key)) {
        _Scope = "";
        return true;
      } else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      } else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      } else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = 60;
        return true;
      } else if (_comparer.Compare(key, "UID Mode") == 0 && base.Remove(key)) {
        _UIDMode = false;
        return true;
      } else if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      } else if (_comparer.Compare(key, "User Defined Views") == 0 && base.Remove(key)) {
        _UserDefinedViews = "";
        return true;
      } else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      } else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
        _Views = "";
        return true;
      } else {
        // Also reached for unknown keys: unlike the indexer, Remove does not throw for them.
        return false;
      }
    }

    /// <summary>
    /// Accepts each documented setting by its compact name or its spaced display name, with case
    /// ignored, and does not consult any stored value, so it returns true even for a setting that
    /// was never assigned. Unlike TryGetValue, it does not normalize other spellings such as a
    /// doubled space.
    /// </summary>
    public override bool ContainsKey(string keyword) {
      if (_comparer.Compare(keyword, "AuthScheme") == 0 || (_comparer.Compare(keyword, "Auth Scheme") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "AutoCache") == 0 || (_comparer.Compare(keyword, "Auto Cache") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "BrowsableSchemas") == 0 || (_comparer.Compare(keyword, "Browsable Schemas") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "CacheConnection") == 0 || (_comparer.Compare(keyword, "Cache Connection") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "CacheLocation") == 0 || (_comparer.Compare(keyword, "Cache Location") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "CacheMetadata") == 0 || (_comparer.Compare(keyword, "Cache Metadata") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "CacheProvider") == 0 || (_comparer.Compare(keyword, "Cache Provider") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "CacheTolerance") == 0 || (_comparer.Compare(keyword, "Cache Tolerance") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "CallbackURL") == 0 || (_comparer.Compare(keyword, "Callback URL") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "FirewallPassword") == 0 || (_comparer.Compare(keyword, "Firewall Password") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "FirewallPort") == 0 || (_comparer.Compare(keyword, "Firewall Port") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "FirewallServer") == 0 || (_comparer.Compare(keyword, "Firewall Server") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "FirewallType") == 0 || (_comparer.Compare(keyword, "Firewall Type") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "FirewallUser") == 0 || (_comparer.Compare(keyword, "Firewall User") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "IncludeMessage") == 0 || (_comparer.Compare(keyword, "Include Message") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "InitiateOAuth") == 0 || (_comparer.Compare(keyword, "Initiate OAuth") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "IsHTML") == 0 || (_comparer.Compare(keyword, "Is HTML") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "KeepAlive") == 0 || (_comparer.Compare(keyword, "Keep Alive") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ListMailboxes") == 0 || (_comparer.Compare(keyword, "List Mailboxes") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Location") == 0 || (_comparer.Compare(keyword, "Location") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Logfile") == 0 || (_comparer.Compare(keyword, "Logfile") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "LogModules") == 0 || (_comparer.Compare(keyword, "Log Modules") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "MaximumColumnSize") == 0 || (_comparer.Compare(keyword, "Maximum Column Size") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "MaxItems") == 0 || (_comparer.Compare(keyword, "Max Items") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || (_comparer.Compare(keyword, "Max Log File Count") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || (_comparer.Compare(keyword, "Max Log File Size") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "MaxRows") == 0 || (_comparer.Compare(keyword, "Max Rows") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "MessageCharset") == 0 || (_comparer.Compare(keyword, "Message Charset") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthAccessToken") == 0 || (_comparer.Compare(keyword, "OAuth Access Token") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthClientId") == 0 || (_comparer.Compare(keyword, "OAuth Client Id") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthClientSecret") == 0 || (_comparer.Compare(keyword, "OAuth Client Secret") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthExpiresIn") == 0 || (_comparer.Compare(keyword, "OAuth Expires In") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthJWTCert") == 0 || (_comparer.Compare(keyword, "OAuth JWT Cert") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthJWTCertPassword") == 0 || (_comparer.Compare(keyword, "OAuth JWT Cert Password") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthJWTCertSubject") == 0 || (_comparer.Compare(keyword, "OAuth JWT Cert Subject") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthJWTCertType") == 0 || (_comparer.Compare(keyword, "OAuth JWT Cert Type") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthJWTIssuer") == 0 || (_comparer.Compare(keyword, "OAuth JWT Issuer") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthJWTSubject") == 0 || (_comparer.Compare(keyword, "OAuth JWT Subject") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthRefreshToken") == 0 || (_comparer.Compare(keyword, "OAuth Refresh Token") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthSettingsLocation") == 0 || (_comparer.Compare(keyword, "OAuth Settings Location") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthTokenTimestamp") == 0 || (_comparer.Compare(keyword, "OAuth Token Timestamp") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "OAuthVerifier") == 0 || (_comparer.Compare(keyword, "OAuth Verifier") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Offline") == 0 || (_comparer.Compare(keyword, "Offline") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Other") == 0 || (_comparer.Compare(keyword, "Other") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Password") == 0 || (_comparer.Compare(keyword, "Password") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "PeekMode") == 0 || (_comparer.Compare(keyword, "Peek Mode") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || (_comparer.Compare(keyword, "Proxy Auth Scheme") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || (_comparer.Compare(keyword, "Proxy Auto Detect") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || (_comparer.Compare(keyword, "Proxy Exceptions") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyPassword") == 0 || (_comparer.Compare(keyword, "Proxy Password") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyPort") == 0 || (_comparer.Compare(keyword, "Proxy Port") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyServer") == 0 || (_comparer.Compare(keyword, "Proxy Server") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxySSLType") == 0 || (_comparer.Compare(keyword, "Proxy SSL Type") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "ProxyUser") == 0 || (_comparer.Compare(keyword, "Proxy User") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "PseudoColumns") == 0 || (_comparer.Compare(keyword, "Pseudo Columns") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "QueryFullDetails") == 0 || (_comparer.Compare(keyword, "Query Full Details") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Readonly") == 0 || (_comparer.Compare(keyword, "Readonly") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "RTK") == 0 || (_comparer.Compare(keyword, "RTK") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Schema") == 0 || (_comparer.Compare(keyword, "Schema") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Scope") == 0 || (_comparer.Compare(keyword, "Scope") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "SSLServerCert") == 0 || (_comparer.Compare(keyword, "SSL Server Cert") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Tables") == 0 || (_comparer.Compare(keyword, "Tables") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Timeout") == 0 || (_comparer.Compare(keyword, "Timeout") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "UIDMode") == 0 || (_comparer.Compare(keyword, "UID Mode") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "User") == 0 || (_comparer.Compare(keyword, "User") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "UserDefinedViews") == 0 || (_comparer.Compare(keyword, "User Defined Views") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Verbosity") == 0 || (_comparer.Compare(keyword, "Verbosity") == 0)) {
        return true;
      } else if (_comparer.Compare(keyword, "Views") == 0 || (_comparer.Compare(keyword, "Views") == 0)) {
        return true;
      }
      // The base dictionary answers for any other key. TrySetValue stores hidden and '_persist_'
      // keys only in UndocumentedProperties, so such a key yields true here only when the base
      // dictionary holds the same name.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Builds the exception without throwing it. The indexer throws it using its own key argument,
    /// so the message names the key as the caller wrote it, before normalization.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Writes the display-name copy into the base dictionary. The explicit null check stores null
    /// itself, because Convert.ToString on a null object would give an empty string.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = (value == null) ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Shared by all instances; it matches any run of whitespace, so 'Max  Log File\tCount' reduces
    /// to 'maxlogfilecount'.
    /// </summary>
    static Regex regex = new Regex("\\s+");

    /// <summary>
    /// Resolves a key to its current value. Documented settings return the property value boxed as
    /// bool, int or string; listed hidden keys and '_persist_' keys return the stored string or
    /// null; anything else returns false with a null value. The base dictionary is not read.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      // Normalizing first lets every branch compare against one compact spelling; for example,
      // 'Cache Tolerance' becomes 'cachetolerance' and yields 600 after Clear.
      key = regex.Replace(key, String.Empty).ToLowerInvariant();
      value = null;
      // The key is already lowercase, so the ignore-case comparer adds nothing in this chain; each
      // literal must stay free of whitespace to be reachable.
      if (_comparer.Compare(key, "authscheme") == 0) {
        value = AuthScheme;
        return true;
      } else if (_comparer.Compare(key, "autocache") == 0) {
        value = AutoCache;
        return true;
      } else if (_comparer.Compare(key, "browsableschemas") == 0) {
        value = BrowsableSchemas;
        return true;
      } else if (_comparer.Compare(key, "cacheconnection") == 0) {
        value = CacheConnection;
        return true;
      } else if (_comparer.Compare(key, "cachelocation") == 0) {
        value = CacheLocation;
        return true;
      } else if (_comparer.Compare(key, "cachemetadata") == 0) {
        value = CacheMetadata;
        return true;
      } else if (_comparer.Compare(key, "cacheprovider") == 0) {
        value = CacheProvider;
        return true;
      } else if (_comparer.Compare(key, "cachetolerance") == 0) {
        value = CacheTolerance;
        return true;
      } else if (_comparer.Compare(key, "callbackurl") == 0) {
        value = CallbackURL;
        return true;
      } else if (_comparer.Compare(key, "firewallpassword") == 0) {
        value = FirewallPassword;
        return true;
      } else if (_comparer.Compare(key, "firewallport") == 0) {
        value = FirewallPort;
        return true;
      } else if (_comparer.Compare(key, "firewallserver") == 0) {
        value = FirewallServer;
        return true;
      } else if (_comparer.Compare(key, "firewalltype") == 0) {
        value = FirewallType;
        return true;
      } else if (_comparer.Compare(key, "firewalluser") == 0) {
        value = FirewallUser;
        return true;
      } else if (_comparer.Compare(key, "includemessage") == 0) {
        value = IncludeMessage;
        return true;
      } else if (_comparer.Compare(key, "initiateoauth") == 0) {
        value = InitiateOAuth;
        return true;
      } else if (_comparer.Compare(key, "ishtml") == 0) {
        value = IsHTML;
        return true;
      } else if (_comparer.Compare(key, "keepalive") == 0) {
        value = KeepAlive;
        return true;
      } else if (_comparer.Compare(key, "listmailboxes") == 0) {
        value = ListMailboxes;
        return true;
      } else if (_comparer.Compare(key, "location") == 0) {
        value = Location;
        return true;
      } else if (_comparer.Compare(key, "logfile") == 0) {
        value = Logfile;
        return true;
      } else if (_comparer.Compare(key, "logmodules") == 0) {
        value = LogModules;
        return true;
      } else if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
        value = MaximumColumnSize;
        return true;
      } else if (_comparer.Compare(key, "maxitems") == 0) {
        value = MaxItems;
        return true;
      } else if (_comparer.Compare(key, "maxlogfilecount") == 0) {
        value = MaxLogFileCount;
        return true;
      } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
        return true;
      } else if (_comparer.Compare(key, "maxrows") == 0) {
        value = MaxRows;
        return true;
      } else if (_comparer.Compare(key, "messagecharset") == 0) {
        value = MessageCharset;
        return true;
      } else if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
        value = OAuthAccessToken;
        return true;
      } else if (_comparer.Compare(key, "oauthclientid") == 0) {
        value = OAuthClientId;
        return true;
      } else if (_comparer.Compare(key, "oauthclientsecret") == 0) {
        value = OAuthClientSecret;
        return true;
      } else if (_comparer.Compare(key, "oauthexpiresin") == 0) {
        value = OAuthExpiresIn;
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcert") == 0) {
        value = OAuthJWTCert;
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcertpassword") == 0) {
        value = OAuthJWTCertPassword;
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcertsubject") == 0) {
        value = OAuthJWTCertSubject;
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcerttype") == 0) {
        value = OAuthJWTCertType;
        return true;
      } else if (_comparer.Compare(key, "oauthjwtissuer") == 0) {
        value = OAuthJWTIssuer;
        return true;
      } else if (_comparer.Compare(key, "oauthjwtsubject") == 0) {
        value = OAuthJWTSubject;
        return true;
      } else if (_comparer.Compare(key, "oauthrefreshtoken") == 0) {
        value = OAuthRefreshToken;
        return true;
      } else if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
        value = OAuthSettingsLocation;
        return true;
      } else if (_comparer.Compare(key, "oauthtokentimestamp") == 0) {
        value = OAuthTokenTimestamp;
        return true;
      } else if (_comparer.Compare(key, "oauthverifier") == 0) {
        value = OAuthVerifier;
        return true;
      } else if (_comparer.Compare(key, "offline") == 0) {
        value = Offline;
        return true;
      } else if (_comparer.Compare(key, "other") == 0) {
        value = Other;
        return true;
      } else if (_comparer.Compare(key, "password") == 0) {
        value = Password;
        return true;
      } else if (_comparer.Compare(key, "peekmode") == 0) {
        value = PeekMode;
        return true;
      } else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
        return true;
      } else if (_comparer.Compare(key, "proxyautodetect") == 0) {
        value = ProxyAutoDetect;
        return true;
      } else if (_comparer.Compare(key, "proxyexceptions") == 0) {
        value = ProxyExceptions;
        return true;
      } else if (_comparer.Compare(key, "proxypassword") == 0) {
        value = ProxyPassword;
        return true;
      } else if (_comparer.Compare(key, "proxyport") == 0) {
        value = ProxyPort;
        return true;
      } else if (_comparer.Compare(key, "proxyserver") == 0) {
        value = ProxyServer;
        return true;
      } else if (_comparer.Compare(key, "proxyssltype") == 0) {
        value = ProxySSLType;
        return true;
      } else if (_comparer.Compare(key, "proxyuser") == 0) {
        value = ProxyUser;
        return true;
      } else if (_comparer.Compare(key, "pseudocolumns") == 0) {
        value = PseudoColumns;
        return true;
      } else if (_comparer.Compare(key, "queryfulldetails") == 0) {
        value = QueryFullDetails;
        return true;
      } else if (_comparer.Compare(key, "readonly") == 0) {
        value = Readonly;
        return true;
      } else if (_comparer.Compare(key, "rtk") == 0) {
        value = RTK;
        return true;
      } else if (_comparer.Compare(key, "schema") == 0) {
        value = Schema;
        return true;
      } else if (_comparer.Compare(key, "scope") == 0) {
        value = Scope;
        return true;
      } else if (_comparer.Compare(key, "sslservercert") == 0) {
        value = SSLServerCert;
        return true;
      } else if (_comparer.Compare(key, "tables") == 0) {
        value = Tables;
        return true;
      } else if (_comparer.Compare(key, "timeout") == 0) {
        value = Timeout;
        return true;
      } else if (_comparer.Compare(key, "uidmode") == 0) {
        value = UIDMode;
        return true;
      } else if (_comparer.Compare(key, "user") == 0) {
        value = User;
        return true;
      } else if (_comparer.Compare(key, "userdefinedviews") == 0) {
        value = UserDefinedViews;
        return true;
      } else if (_comparer.Compare(key, "verbosity") == 0) {
        value = Verbosity;
        return true;
      } else if (_comparer.Compare(key, "views") == 0) {
        value = Views;
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        }
        else {
          value = null;
        }
        return true;
      } else if (key.StartsWith("_persist_")) {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      // Returning false makes the indexer getter throw, while a caller of TryGetValue simply
      // receives null.
      return false;
    }

    /// <summary>
    /// Created on first access, so callers never see null; after Clear nulls the field, this getter
    /// supplies a new empty dictionary. It uses the default case-sensitive comparer, so entries
    /// must be written under the normalized lowercase key, as TrySetValue and Remove do.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    List<string> ProviderUndocumentedPropertyList {
      get {
        // Filled once per instance, so each builder gets its own list.
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }

        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on every call, so changing one builder's list does not affect another.
    /// Entries must be lowercase and contain no whitespace, because TryGetValue and TrySetValue
    /// test the normalized key with a case-sensitive Contains, and a name with a capital letter or
    /// a space could never match.
    /// </summary>
    static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[]{"allowloadlocalinfile",
      "allowlocalinfile",
      "allownormalizebitasbool",
      "allowreadonlycolumnsinupdate",
      "appendzerosuffixtodecimal",
      "autodecodeheaders",
      "batchsize",
      "booleanasbit",
      "booleancolumnsize",
      "cachecommandtimeout",
      "cachedbhaspoolingenabled",
      "cachedriver",
      "cacheoptions",
      "cacheschema",
      "cachestatusconnection",
      "cachestatusprovider",
      "cachetransactionsize",
      "charset",
      "checkpromptmode",
      "class",
      "clientculture",
      "connectionlifetime",
      "connectonopen",
      "connecttimeout",
      "contentbidiformatstr",
      "convertdatetimetogmt",
      "culture",
      "customizeddefaultschemaname",
      "customizedlog",
      "database",
      "datestringformat",
      "datetimestringformat",
      "dbtable",
      "defaultcolumnsize",
      "defaultdecimalprecision",
      "defaultdecimalscale",
      "defaultdomain",
      "defaultlongvarcharcolumnsize",
      "defaulttimestampscale",
      "directquerylimit",
      "disabletelemetry",
      "driver",
      "driverconfigonly",
      "emptydatevalue",
      "enabledscripttypes",
      "enableforeignkeydetection",
      "enableloosecriteriaevaluation",
      "enablemultipesyncs",
      "enablepowerbicriteriamodifier",
      "encalgo",
      "enciv",
      "enckey",
      "enckeylen",
      "excludeembeddedschemas",
      "executestoredprocforschema",
      "fetchsize",
      "hideconnectionstringinlog",
      "hidecustomerdatainexceptions",
      "hideproperties",
      "identifierquotestring",
      "ignoretypeerrors",
      "ignoretypes",
      "includedualtable",
      "includesynonyms",
      "invariantdecimalstring",
      "jar",
      "jdbcdriverclassname",
      "jdbcurl",
      "limitkeysize",
      "logprefix",
      "mapbiginttovarchar",
      "maptoint",
      "maptolongvarchar",
      "maptowvarchar",
      "maxkeycolumnsize",
      "maxprecision",
      "maxthreads",
      "metadatabidiformatstr",
      "minimumdatetime",
      "oauthencryptkey",
      "odadriverclass",
      "odajndiname",
      "odapassword",
      "odapropertyconfigid",
      "odaurl",
      "odauser",
      "oemkey",
      "organizeattachmentsinsubfolders",
      "pli",
      "poolidletimeout",
      "poolmaxsize",
      "poolminsize",
      "poolwaittime",
      "preferreddateformats",
      "preloaddatalocation",
      "prompt",
      "providerpermissions",
      "pwd",
      "query",
      "querycache",
      "recordtofile",
      "remarksreporting",
      "replaceinvaliddateswithnull",
      "replaceinvalidtypeswithnull",
      "replicateignoredeletederrors",
      "replicateinterval",
      "replicatestartdate",
      "reportmetadataexceptions",
      "returncatalog",
      "returnschema",
      "returnviewsastables",
      "schemacacheduration",
      "selectmethod",
      "setbigstringtryclob",
      "sqldbmsname",
      "sslcert",
      "supportaccesslinkedmode",
      "supportenhancedsql",
      "supportnativedatatype",
      "supportscatalogsintabledefinitions",
      "supportsschemasintabledefinitions",
      "testpooledconnection",
      "throwskeynotfound",
      "timestringformat",
      "transactionasbatch",
      "uid",
      "uppercaseidentifiers",
      "url",
      "usecacheinaccesslinkedmode",
      "usecolumnlabelascolumnname",
      "useconnectionpooling",
      "useinternalsecurityapi",
      "usemanagedsecurityapi",
      "useragent",
      "username",
      "userviewsschemaname",
      "validatestoredprocedureparameters"});
    }

    /// <summary>
    /// Mirrors TryGetValue. It normalizes the key the same way, converts the value to the
    /// property's type and assigns through the property, so SetValue runs too. It returns true for
    /// every documented, listed hidden or '_persist_' key, and a conversion exception leaves the
    /// field unchanged and reaches the caller.
    /// </summary>
    bool TrySetValue(string key, object value) {
      // 'Proxy Port' and 'PROXYPORT' both become 'proxyport' and select the same branch.
      key = regex.Replace(key, String.Empty).ToLowerInvariant();
      if (_comparer.Compare(key, "authscheme") == 0) {
        // Convert.ToString turns a null value into an empty string, so this["Auth Scheme"] = null
        // stores '' and does not restore the 'Auto' default; Remove is what restores defaults.
        AuthScheme = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "autocache") == 0) {
        // Convert.ToBoolean accepts a bool, a number (any non-zero value is true) or the text
        // 'true' or 'false' in any case; any other text throws FormatException.
        AutoCache = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "browsableschemas") == 0) {
        BrowsableSchemas = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "cacheconnection") == 0) {
        CacheConnection = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "cachelocation") == 0) {
        CacheLocation = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "cachemetadata") == 0) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "cacheprovider") == 0) {
        CacheProvider = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "cachetolerance") == 0) {
        // Convert.ToInt32 turns the text '600' into 600; a double such as 2.5 is rounded to the
        // even neighbour, giving 2.
        CacheTolerance = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "callbackurl") == 0) {
        CallbackURL = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "firewallport") == 0) {
        FirewallPort = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "firewallserver") == 0) {
        FirewallServer = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "firewalltype") == 0) {
        FirewallType = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "firewalluser") == 0) {
        FirewallUser = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "includemessage") == 0) {
        IncludeMessage = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "initiateoauth") == 0) {
        InitiateOAuth = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "ishtml") == 0) {
        IsHTML = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "keepalive") == 0) {
        KeepAlive = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "listmailboxes") == 0) {
        ListMailboxes = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "location") == 0) {
        Location = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "logfile") == 0) {
        Logfile = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "logmodules") == 0) {
        LogModules = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
        MaximumColumnSize = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "maxitems") == 0) {
        MaxItems = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "maxlogfilecount") == 0) {
        MaxLogFileCount = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "maxrows") == 0) {
        MaxRows = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "messagecharset") == 0) {
        MessageCharset = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
        OAuthAccessToken = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthclientid") == 0) {
        OAuthClientId = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthclientsecret") == 0) {
        OAuthClientSecret = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthexpiresin") == 0) {
        OAuthExpiresIn = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcert") == 0) {
        OAuthJWTCert = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcertpassword") == 0) {
        OAuthJWTCertPassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcertsubject") == 0) {
        OAuthJWTCertSubject = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthjwtcerttype") == 0) {
        OAuthJWTCertType = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthjwtissuer") == 0) {
        OAuthJWTIssuer = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthjwtsubject") == 0) {
        OAuthJWTSubject = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthrefreshtoken") == 0) {
        OAuthRefreshToken = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
        OAuthSettingsLocation = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthtokentimestamp") == 0) {
        OAuthTokenTimestamp = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "oauthverifier") == 0) {
        OAuthVerifier = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "offline") == 0) {
        Offline = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "other") == 0) {
        Other = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "password") == 0) {
        Password = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "peekmode") == 0) {
        PeekMode = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyautodetect") == 0) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "proxyexceptions") == 0) {
        ProxyExceptions = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxypassword") == 0) {
        ProxyPassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyport") == 0) {
        ProxyPort = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "proxyserver") == 0) {
        ProxyServer = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyssltype") == 0) {
        ProxySSLType = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyuser") == 0) {
        ProxyUser = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "pseudocolumns") == 0) {
        PseudoColumns = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "queryfulldetails") == 0) {
        QueryFullDetails = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "readonly") == 0) {
        Readonly = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "rtk") == 0) {
        RTK = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "schema") == 0) {
        Schema = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "scope") == 0) {
        Scope = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "sslservercert") == 0) {
        SSLServerCert = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "tables") == 0) {
        Tables = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "timeout") == 0) {
        Timeout = Convert.ToInt32(value);
        return true;
      } else if (_comparer.Compare(key, "uidmode") == 0) {
        UIDMode = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "user") == 0) {
        User = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "userdefinedviews") == 0) {
        UserDefinedViews = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "views") == 0) {
        Views = Convert.ToString(value);
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        // Checking first means a repeated key overwrites its entry, so Add never sees a duplicate.
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        }
        else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }

        return true;
      }
      // Returning false makes the indexer throw ArgumentException.
      return false;
    }
  }
}
