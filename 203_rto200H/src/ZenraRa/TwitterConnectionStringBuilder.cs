/*
 * Holds the settings for a Twitter data provider connection as typed properties on top of
 * DbConnectionStringBuilder, and converts them to and from a connection string. Each typed
 * property keeps its value in a private field and copies it as text into the base dictionary under
 * its spaced display name through SetValue. The indexer, TryGetValue, TrySetValue and Remove all
 * normalize a keyword by removing whitespace and lowercasing it. They then pick the matching
 * property, or fall back to a fixed list of extra names and a "_persist_" prefix whose values live
 * in UndocumentedProperties. The ConnectionString getter rebuilds the text from the typed values
 * in Keys order, then the listed extra names, while Clear and Remove restore per-property
 * defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
namespace ZenraRa {
#pragma warning disable 1591
    // Class-level designer metadata: the TypeConverter attaches
    // TwitterConnectionStringBuilderPropertySorter to the class, and DefaultProperty names
    // CallbackURL as the property a designer such as a property grid selects first. Neither
    // attribute takes part in parsing or serializing the connection string.
    [TypeConverter(typeof(TwitterConnectionStringBuilderPropertySorter))]
    [DefaultProperty("CallbackURL")]
#pragma warning restore 1591
  public class TwitterConnectionStringBuilder
    : DbConnectionStringBuilder
  {
    #region Fields

#pragma warning disable 1591
    /// <summary>
    /// Backing fields for the typed properties, one per keyword in Keys. Their starting values come
    /// from Clear, not from field initializers or the DefaultValue attributes, so a changed default
    /// must be written in Clear, in the matching Remove branch and in the attribute alike. The
    /// field type decides conversion in TrySetValue: string fields use Convert.ToString, bool
    /// fields use Convert.ToBoolean and int fields use Convert.ToInt32.
    /// </summary>
    string _AccountId;
    string _AuthKey;
    string _AuthToken;
    /// <summary>
    /// False after Clear or Remove. The indexer sets it through Convert.ToBoolean, so "true" or
    /// "False" parse, while "1" or "yes" throw FormatException.
    /// </summary>
    bool _AutoCache;
    string _CacheConnection;
    string _CacheLocation;
    bool _CacheMetadata;
    string _CacheProvider;
    /// <summary>
    /// 600 after Clear or Remove. TryGetValue returns it boxed as an int, and the ConnectionString
    /// getter writes it with the invariant culture, so 600 becomes "600".
    /// </summary>
    int _CacheTolerance;
    /// <summary>
    /// Empty after Clear; the class-level DefaultProperty attribute points designers at the
    /// property this field backs.
    /// </summary>
    string _CallbackURL;
    string _DefaultDomain;
    bool _EnableForeignKeyDetection;
    /// <summary>
    /// Stored as plain text like every other field. The PasswordPropertyText attribute on its
    /// property only affects how a designer shows it, and the ConnectionString getter writes it
    /// like any other string whenever ShouldSerialize admits the key.
    /// </summary>
    string _FirewallPassword;
    /// <summary>
    /// An int that is 0 after Clear or Remove; non-numeric text assigned through the indexer throws
    /// from Convert.ToInt32.
    /// </summary>
    int _FirewallPort;
    string _FirewallServer;
    /// <summary>
    /// "NONE" after Clear. The property's CandidateValue attribute lists NONE, TUNNEL, SOCKS4 and
    /// SOCKS5, but the setter stores any string, so no check against that list happens in this
    /// class.
    /// </summary>
    string _FirewallType;
    string _FirewallUser;
    bool _IncludeDualTable;
    /// <summary>
    /// "OFF" after Clear or Remove. As with the firewall type, the CandidateValue list OFF,
    /// GETANDREFRESH, REFRESH is designer metadata only; TrySetValue accepts any text.
    /// </summary>
    string _InitiateOAuth;
    bool _IsPremiumTwitter;
    /// <summary>
    /// 255 after Clear or Remove, held as an int.
    /// </summary>
    int _LimitKeySize;
    /// <summary>
    /// Defaults to a path beginning with the literal text %APPDATA%. Nothing in this class expands
    /// environment variables, so that exact text is what TryGetValue returns and what the
    /// ConnectionString getter writes.
    /// </summary>
    string _Location;
    string _Logfile;
    string _LogModules;
    bool _MapToInt;
    /// <summary>
    /// Kept as a string even though its default "-1" looks numeric, so TrySetValue converts with
    /// Convert.ToString and accepts any text without a parse error.
    /// </summary>
    string _MapToLongVarchar;
    bool _MapToWVarchar;
    /// <summary>
    /// 16000 after Clear or Remove, held as an int.
    /// </summary>
    int _MaximumColumnSize;
    /// <summary>
    /// -1 after Clear or Remove. Unlike the file size next to it, this one is an int, so it is
    /// parsed on assignment.
    /// </summary>
    int _MaxLogFileCount;
    /// <summary>
    /// "100MB" after Clear. Held as a string so that a size with its unit can be stored as given;
    /// nothing here parses it.
    /// </summary>
    string _MaxLogFileSize;
    /// <summary>
    /// "60" after Clear. It is a string, so assigning "abc" through the indexer succeeds here,
    /// whereas the same text for the int Timeout throws FormatException.
    /// </summary>
    string _MaxRateLimitDelay;
    /// <summary>
    /// -1 after Clear or Remove, held as an int.
    /// </summary>
    int _MaxRows;
    /// <summary>
    /// Empty after Clear or Remove. It is stored and serialized as plain text like the other OAuth
    /// fields that follow.
    /// </summary>
    string _OAuthAccessToken;
    string _OAuthAccessTokenSecret;
    string _OAuthClientId;
    string _OAuthClientSecret;
    string _OAuthSettingsLocation;
    string _OAuthVerifier;
    /// <summary>
    /// False after Clear or Remove, set through Convert.ToBoolean.
    /// </summary>
    bool _Offline;
    /// <summary>
    /// One free-form string, stored whole. Nothing in this class splits it into separate settings.
    /// </summary>
    string _Other;
    /// <summary>
    /// "BASIC" after Clear. The CandidateValue list on its property is not enforced by the setter.
    /// </summary>
    string _ProxyAuthScheme;
    /// <summary>
    /// This is one of the bool fields whose default is true (MapToWVarchar and SupportEnhancedSQL
    /// are the others). Its Remove branch therefore resets it to true, not false.
    /// </summary>
    bool _ProxyAutoDetect;
    string _ProxyExceptions;
    string _ProxyPassword;
    /// <summary>
    /// 80 after Clear or Remove, held as an int.
    /// </summary>
    int _ProxyPort;
    string _ProxyServer;
    /// <summary>
    /// "AUTO" after Clear or Remove. The candidate list AUTO, ALWAYS, NEVER, TUNNEL is only
    /// attached as metadata.
    /// </summary>
    string _ProxySSLType;
    string _ProxyUser;
    string _PseudoColumns;
    bool _Readonly;
    /// <summary>
    /// Empty after Clear; stored and serialized like any other string field.
    /// </summary>
    string _RTK;
    string _SearchTerms;
    string _SSLServerCert;
    /// <summary>
    /// "50" after Clear. A numeric-looking value kept as a string, so it takes any text.
    /// </summary>
    string _StreamPageSize;
    /// <summary>
    /// "0" after Clear, likewise a string rather than an int.
    /// </summary>
    string _StreamTimeout;
    bool _SupportEnhancedSQL;
    /// <summary>
    /// The list text is kept as one string. Nothing in this class splits or validates the names in
    /// it; the same holds for the views field.
    /// </summary>
    string _Tables;
    /// <summary>
    /// 60 after Clear or Remove, held as an int, so non-numeric text assigned through the indexer
    /// throws FormatException.
    /// </summary>
    int _Timeout;
    bool _UpperCaseIdentifiers;
    bool _UseAppOnlyAuthentication;
    /// <summary>
    /// "1" after Clear. A string, so any text is accepted.
    /// </summary>
    string _Verbosity;
    string _Views;

#pragma warning restore 1591

    /// <summary>
    /// Holds values for keywords outside the typed properties: names from
    /// ProviderUndocumentedPropertyList and any name starting with "_persist_". Keys are stored
    /// already stripped of whitespace and lowercased, because this Dictionary uses the default
    /// case-sensitive comparer and all lookups pass normalized keys. The field is null until
    /// UndocumentedProperties first creates it, and Clear sets it back to null, dropping every
    /// stored value.
    /// </summary>
    private Dictionary<string,string> _undocumentedProperties;
    /// <summary>
    /// Filled lazily from GetDefaultUndocumentedPropertyList by ProviderUndocumentedPropertyList.
    /// Clear does not reset it, since it lists accepted names and holds no values.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    #endregion // Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the TwitterConnectionStringBuilder class.
    /// </summary>
    public TwitterConnectionStringBuilder()
        : this("")
    {
    }

    #endregion // Constructors

    #region Properties

    // a collection that consists of all standard keys supported by this ConnectionStringBuilder
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparison used by the if-chains that match typed keywords. In
    /// Remove and ContainsKey it is what lets "proxy port" or "PROXY PORT" match "Proxy Port". In
    /// TryGetValue and TrySetValue the key is already lowercased, so it compares against lowercase
    /// literals.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Initializes a new instance of the TwitterConnectionStringBuilder class.
    /// </summary>
    public TwitterConnectionStringBuilder(string connString)
    {
      // Resets the typed fields and the base dictionary before anything is parsed. Keywords absent
      // from connString therefore keep their real defaults rather than the zero values of their
      // field types, such as null strings or a ProxyPort of 0.
      Clear();
      // Runs this class's ConnectionString setter. An empty or null string, which is what the
      // parameterless constructor passes, reaches the base class unchanged; any other text is
      // first re-read by ConnectionStringParser.
      ConnectionString = connString;
    }

    /// <summary>
    /// Gets or sets the connection string associated with the connection.
    /// </summary>
    public string ConnectionString {
        // Builds the text from the typed properties instead of returning base.ConnectionString.
        // Because this property is declared without override, it hides the base property: code
        // that holds the object as a DbConnectionStringBuilder uses the base getter and setter and
        // never reaches these.
        get {
            // Collects pairs in the order they are appended. That order is the Keys order first,
            // then the order of the undocumented name list.
            TokenizedStringBuilder builder = new TokenizedStringBuilder();
            // first, loop through the supported keywords and append those values in the order
            // specified in the Keys property
            foreach (string key in Keys) {
              // Lowercases the display name but keeps its spaces, so "Proxy Port" becomes "proxy
              // port". This spaced lowercase form is the key written into the output, and
              // TryGetValue still resolves it because it removes whitespace before matching.
              string normalizedKey = key.ToLowerInvariant();
              object value;
              // ShouldSerialize is inherited unchanged and decides which typed keys appear.
              // TryGetValue succeeds for every name taken from Keys, so the first test is what
              // filters. The value it returns is not used, because the indexer is read again
              // below.
              if (ShouldSerialize(normalizedKey) && TryGetValue(normalizedKey, out value))
              {
                  // Each value is turned into text with the invariant culture. For example,
                  // ProxyPort 8080 gives the pair ("proxy port", "8080"), and a bool gives "True"
                  // or "False". The null check passes null through to the builder instead of
                  // converting it.
                  builder.Append(normalizedKey, (this[normalizedKey] != null) ? Convert.ToString(this[normalizedKey], CultureInfo.InvariantCulture) : null);
              }
            }
            // Undocumented values follow the typed ones, in the fixed order of
            // ProviderUndocumentedPropertyList, and only names present in UndocumentedProperties
            // are written. Keys stored under the "_persist_" prefix are not in that list, so this
            // getter does not emit them.
            foreach (string key in ProviderUndocumentedPropertyList) {
                string normalizedKey = key.ToLowerInvariant();
                if (UndocumentedProperties.ContainsKey(normalizedKey))
                {
                  // The stored string is appended as is, without the invariant-culture conversion
                  // used above, because TrySetValue already turned the value into text when it was
                  // stored.
                  builder.Append(normalizedKey, UndocumentedProperties[normalizedKey]);
                }
            }
            string connectionString = builder.ToString();
            return connectionString;
        }
        // Setting the text does not assign any typed field directly in this setter; the result is
        // handed only to the base class's ConnectionString.
        set
        {
          // Null or empty text skips the parser and goes straight to the base setter.
          if (string.IsNullOrEmpty(value)) {
            base.ConnectionString = value;
          } else {
            // Non-empty text is read pair by pair and written again through a fresh
            // TokenizedStringBuilder. The base class therefore receives a string rebuilt from the
            // parsed pairs, not the caller's raw text.
            ConnectionStringParser parser = new ConnectionStringParser((string)value);
            ConnectionStringPair pair;
            TokenizedStringBuilder builder = new TokenizedStringBuilder();
            // parser.Next returns null once no pair is left, which ends the loop. Pairs are
            // appended in the order they appear in the input.
            while ((pair = parser.Next()) != null)
            {
              builder.Append(pair.Key, pair.Value);
            }
            base.ConnectionString = builder.ToString();
          }
        }
    }
#pragma warning disable 1591

      
      /// <summary>
      /// The account ID from adsapi/accounts API.
      /// </summary>
    [DisplayName("Account Id")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Authentication")]
    [Description("Identifier of the advertising account. This Id is used to get analytic stats for the account that is identified by this Id. The AddAccounts view can be used to list available accounts with their specific Ids.")]
public string AccountId { get { return _AccountId; } set { _AccountId = value; SetValue("Account Id", value); } }
    /// <summary>
    /// This is the pattern every typed property in this class follows. The getter returns the
    /// backing field; the setter stores the field first, then copies the value as text into the
    /// base dictionary through SetValue, here under "Auth Key". The DisplayName, the name passed to
    /// SetValue and the Keys entry must stay identical, because the ConnectionString getter walks
    /// Keys and Remove matches those same spaced names.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The authentication key used to request and obtain the OAuth Access Token.")]
    [DisplayName("Auth Key")]
    [Category("OAuth")]
public string AuthKey { get { return _AuthKey; } set { _AuthKey = value; SetValue("Auth Key", value); } }
    /// <summary>
    /// DefaultValue is designer metadata only; the value a new builder actually holds comes from
    /// Clear. RefreshProperties.All asks a property grid to re-read all properties after this one
    /// changes.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("Auth Token")]
    [Description("The authentication token used to request and obtain the OAuth Access Token.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
public string AuthToken { get { return _AuthToken; } set { _AuthToken = value; SetValue("Auth Token", value); } }
      /// <summary>
      /// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . 
      /// </summary>
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Auto Cache")]
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
public bool AutoCache { get { return _AutoCache; } set { _AutoCache = value; SetValue("Auto Cache", value); } }
      /// <summary>
      /// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Cache Connection")]
    [Category("Caching")]
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
public string CacheConnection { get { return _CacheConnection; } set { _CacheConnection = value; SetValue("Cache Connection", value); } }
      /// <summary>
      /// Specifies the path to the cache when caching to a file. 
      /// </summary>
    [DefaultValue(@"%APPDATA%\CData\Twitter Data Provider")]
    [DisplayName("Cache Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Caching")]
    [Description("Specifies the path to the cache when caching to a file.")]
public string CacheLocation { get { return _CacheLocation; } set { _CacheLocation = value; SetValue("Cache Location", value); } }
      /// <summary>
      /// This property determines whether or not to cache the table metadata to a file store.
      /// </summary>
    [DefaultValue(false)]
    [Description("This property determines whether or not to cache the table metadata to a file store.")]
    [DisplayName("Cache Metadata")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
public bool CacheMetadata { get { return _CacheMetadata; } set { _CacheMetadata = value; SetValue("Cache Metadata", value); } }
      /// <summary>
      /// The name of the provider to be used to cache data.
      /// </summary>
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Cache Provider")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The name of the provider to be used to cache data.")]
public string CacheProvider { get { return _CacheProvider; } set { _CacheProvider = value; SetValue("Cache Provider", value); } }
      /// <summary>
      /// The tolerance for stale data in the cache specified in seconds when using AutoCache .
      /// </summary>
    [Category("Caching")]
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [DisplayName("Cache Tolerance")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(600)]
public int CacheTolerance { get { return _CacheTolerance; } set { _CacheTolerance = value; SetValue("Cache Tolerance", value); } }
      /// <summary>
      /// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("OAuth")]
    [DisplayName("Callback URL")]
    [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
public string CallbackURL { get { return _CallbackURL; } set { _CallbackURL = value; SetValue("Callback URL", value); } }
      /// <summary>
      /// This property is used for the Oracle Database Gateway for ODBC. 
      /// </summary>
    [DisplayName("Default Domain")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
public string DefaultDomain { get { return _DefaultDomain; } set { _DefaultDomain = value; SetValue("Default Domain", value); } }
      /// <summary>
      /// Whether to detect the foreign keys in ODBC. 
      /// </summary>
    [Description("Whether to detect the foreign keys in ODBC.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Enable Foreign Key Detection")]
public bool EnableForeignKeyDetection { get { return _EnableForeignKeyDetection; } set { _EnableForeignKeyDetection = value; SetValue("Enable Foreign Key Detection", value); } }
      /// <summary>
      /// A password used to authenticate to a proxy-based firewall. 
      /// </summary>
    [Category("Firewall")]
    [DefaultValue("")]
    [Description("A password used to authenticate to a proxy-based firewall.")]
    [DisplayName("Firewall Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
public string FirewallPassword { get { return _FirewallPassword; } set { _FirewallPassword = value; SetValue("Firewall Password", value); } }
      /// <summary>
      /// The TCP port for a proxy-based firewall. 
      /// </summary>
    [Category("Firewall")]
    [Description("The TCP port for a proxy-based firewall.")]
    [DefaultValue(0)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Port")]
public int FirewallPort { get { return _FirewallPort; } set { _FirewallPort = value; SetValue("Firewall Port", value); } }
      /// <summary>
      /// The name or IP address of a proxy-based firewall. 
      /// </summary>
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The name or IP address of a proxy-based firewall.")]
    [Category("Firewall")]
public string FirewallServer { get { return _FirewallServer; } set { _FirewallServer = value; SetValue("Firewall Server", value); } }
      /// <summary>
      /// The protocol used by a proxy-based firewall. 
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [global::System.ComponentModel.TypeConverter(typeof(TwitterConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DisplayName("Firewall Type")]
    [DefaultValue("NONE")]
    [Description("The protocol used by a proxy-based firewall.")]
    [Category("Firewall")]
public string FirewallType { get { return _FirewallType; } set { _FirewallType = value; SetValue("Firewall Type", value); } }
      /// <summary>
      /// A user name used to authentcate to a proxy-based firewall. 
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    [Category("Firewall")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
public string FirewallUser { get { return _FirewallUser; } set { _FirewallUser = value; SetValue("Firewall User", value); } }
      /// <summary>
      /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
      /// </summary>
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [Category("Misc")]
    [DefaultValue(false)]
    [DisplayName("Include Dual Table")]
    [RefreshProperties(RefreshProperties.All)]
public bool IncludeDualTable { get { return _IncludeDualTable; } set { _IncludeDualTable = value; SetValue("Include Dual Table", value); } }
      /// <summary>
      /// Set this property to initiate the process to obtain or refresh the OAuth access token when you connect. 
      /// </summary>
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [DefaultValue("OFF")]
    [DisplayName("Initiate OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [global::System.ComponentModel.TypeConverter(typeof(TwitterConnectionStringBuilderConverter))]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
public string InitiateOAuth { get { return _InitiateOAuth; } set { _InitiateOAuth = value; SetValue("Initiate OAuth", value); } }
      /// <summary>
      /// Specifies if is Twitter Premium account. This is false by default.
      /// </summary>
    [Category("")]
    [DisplayName("Is Premium Twitter")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Specifies if is Twitter Premium account. This is false by default.")]
    [DefaultValue(false)]
public bool IsPremiumTwitter { get { return _IsPremiumTwitter; } set { _IsPremiumTwitter = value; SetValue("Is Premium Twitter", value); } }
      /// <summary>
      /// The maximum length of a primary key column. 
      /// </summary>
    [Description("The maximum length of a primary key column.")]
    [DisplayName("Limit Key Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(255)]
    [Category("Misc")]
public int LimitKeySize { get { return _LimitKeySize; } set { _LimitKeySize = value; SetValue("Limit Key Size", value); } }
      /// <summary>
      /// A path to the directory that contains the schema files defining tables, views, and stored procedures. 
      /// </summary>
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(@"%APPDATA%\CData\Twitter Data Provider\Schema")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
public string Location { get { return _Location; } set { _Location = value; SetValue("Location", value); } }
    /// <summary>
    /// The display name has no spaces, so the Keys entry, the SetValue key and both names tested in
    /// ContainsKey are the same string "Logfile". TryGetValue and TrySetValue match it as
    /// "logfile". The Editor attribute attaches FileSelector for designers only.
    /// </summary>
    [DisplayName("Logfile")]
    [Description(@"A filepath which designates the name and location of the log file.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
public string Logfile { get { return _Logfile; } set { _Logfile = value; SetValue("Logfile", value); } }
      /// <summary>
      /// Core modules to be included in the log file.
      /// </summary>
    [DisplayName("Log Modules")]
    [Description("Core modules to be included in the log file.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
public string LogModules { get { return _LogModules; } set { _LogModules = value; SetValue("Log Modules", value); } }
      /// <summary>
      /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
      /// </summary>
    [DefaultValue(false)]
    [DisplayName("Map To Int")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Misc")]
public bool MapToInt { get { return _MapToInt; } set { _MapToInt = value; SetValue("Map To Int", value); } }
      /// <summary>
      /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
      /// </summary>
    [Category("Misc")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [DisplayName("Map To Long Varchar")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
public string MapToLongVarchar { get { return _MapToLongVarchar; } set { _MapToLongVarchar = value; SetValue("Map To Long Varchar", value); } }
      /// <summary>
      /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
      /// </summary>
    [Category("Misc")]
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
public bool MapToWVarchar { get { return _MapToWVarchar; } set { _MapToWVarchar = value; SetValue("Map To WVarchar", value); } }
      /// <summary>
      /// The maximum column size.
      /// </summary>
    [Description("The maximum column size.")]
    [DefaultValue(16000)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Maximum Column Size")]
    [Category("Misc")]
public int MaximumColumnSize { get { return _MaximumColumnSize; } set { _MaximumColumnSize = value; SetValue("Maximum Column Size", value); } }
      /// <summary>
      /// A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DisplayName("Max Log File Count")]
    [DefaultValue(-1)]
    [Description("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.")]
public int MaxLogFileCount { get { return _MaxLogFileCount; } set { _MaxLogFileCount = value; SetValue("Max Log File Count", value); } }
      /// <summary>
      /// A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
      /// </summary>
    [DisplayName("Max Log File Size")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DefaultValue("100MB")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
public string MaxLogFileSize { get { return _MaxLogFileSize; } set { _MaxLogFileSize = value; SetValue("Max Log File Size", value); } }
      /// <summary>
      /// The maximum amount of time to delay (in seconds) before submitting a request if it would be rate limited.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("60")]
    [DisplayName("Max Rate Limit Delay")]
    [Description("The maximum amount of time to delay (in seconds) before submitting a request if it would be rate limited.")]
    [Category("")]
public string MaxRateLimitDelay { get { return _MaxRateLimitDelay; } set { _MaxRateLimitDelay = value; SetValue("Max Rate Limit Delay", value); } }
      /// <summary>
      /// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
      /// </summary>
    [Category("Misc")]
    [DisplayName("Max Rows")]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [DefaultValue(-1)]
    [RefreshProperties(RefreshProperties.All)]
public int MaxRows { get { return _MaxRows; } set { _MaxRows = value; SetValue("Max Rows", value); } }
      /// <summary>
      /// The access token for connecting using OAuth.
      /// </summary>
    [Description("The access token for connecting using OAuth.")]
    [DisplayName("OAuth Access Token")]
    [Category("OAuth")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
public string OAuthAccessToken { get { return _OAuthAccessToken; } set { _OAuthAccessToken = value; SetValue("OAuth Access Token", value); } }
      /// <summary>
      /// The OAuth access token secret for connecting using OAuth.
      /// </summary>
    [DisplayName("OAuth Access Token Secret")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [MyBrowsable]
    [DefaultValue("")]
    [Description("The OAuth access token secret for connecting using OAuth.")]
public string OAuthAccessTokenSecret { get { return _OAuthAccessTokenSecret; } set { _OAuthAccessTokenSecret = value; SetValue("OAuth Access Token Secret", value); } }
      /// <summary>
      /// The client ID assigned when you register your application with an OAuth authorization server.
      /// </summary>
    [Description("The client ID assigned when you register your application with an OAuth authorization server.")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Client Id")]
    [DefaultValue("")]
    [MyBrowsable]
public string OAuthClientId { get { return _OAuthClientId; } set { _OAuthClientId = value; SetValue("OAuth Client Id", value); } }
      /// <summary>
      /// The client secret assigned when you register your application with an OAuth authorization server.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Client Secret")]
    [Category("OAuth")]
    [MyBrowsable]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
public string OAuthClientSecret { get { return _OAuthClientSecret; } set { _OAuthClientSecret = value; SetValue("OAuth Client Secret", value); } }
      /// <summary>
      /// The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.
      /// </summary>
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
    [DefaultValue(@"%APPDATA%\CData\Twitter Data Provider\OAuthSettings.txt")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [DisplayName("OAuth Settings Location")]
    [Category("OAuth")]
public string OAuthSettingsLocation { get { return _OAuthSettingsLocation; } set { _OAuthSettingsLocation = value; SetValue("OAuth Settings Location", value); } }
      /// <summary>
      /// The verifier code returned from the OAuth authorization URL.
      /// </summary>
    [Description("The verifier code returned from the OAuth authorization URL.")]
    [DisplayName("OAuth Verifier")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
public string OAuthVerifier { get { return _OAuthVerifier; } set { _OAuthVerifier = value; SetValue("OAuth Verifier", value); } }
      /// <summary>
      /// Use offline mode to get the data from the cache instead of the live source.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [Category("Caching")]
public bool Offline { get { return _Offline; } set { _Offline = value; SetValue("Offline", value); } }
      /// <summary>
      /// These hidden properties are used only in specific use cases.
      /// </summary>
    [DefaultValue("")]
    [Category("Misc")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Other")]
    [Description("These hidden properties are used only in specific use cases.")]
public string Other { get { return _Other; } set { _Other = value; SetValue("Other", value); } }
      /// <summary>
      /// The authentication type to use to authenticate to the ProxyServer proxy.
      /// </summary>
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("BASIC")]
    [global::System.ComponentModel.TypeConverter(typeof(TwitterConnectionStringBuilderConverter))]
public string ProxyAuthScheme { get { return _ProxyAuthScheme; } set { _ProxyAuthScheme = value; SetValue("Proxy Auth Scheme", value); } }
      /// <summary>
      /// This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.
      /// </summary>
    [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Auto Detect")]
    [Category("Proxy")]
    [DefaultValue(true)]
public bool ProxyAutoDetect { get { return _ProxyAutoDetect; } set { _ProxyAutoDetect = value; SetValue("Proxy Auto Detect", value); } }
      /// <summary>
      /// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
      /// </summary>
    [DefaultValue("")]
    [DisplayName("Proxy Exceptions")]
    [Category("Proxy")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    [RefreshProperties(RefreshProperties.All)]
public string ProxyExceptions { get { return _ProxyExceptions; } set { _ProxyExceptions = value; SetValue("Proxy Exceptions", value); } }
      /// <summary>
      /// A password to be used to authenticate to the ProxyServer proxy.
      /// </summary>
    [DefaultValue("")]
    [Category("Proxy")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [DisplayName("Proxy Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
public string ProxyPassword { get { return _ProxyPassword; } set { _ProxyPassword = value; SetValue("Proxy Password", value); } }
      /// <summary>
      /// The TCP port the ProxyServer proxy is running on.
      /// </summary>
    [DisplayName("Proxy Port")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port the ProxyServer proxy is running on.")]
    [DefaultValue(80)]
    [Category("Proxy")]
public int ProxyPort { get { return _ProxyPort; } set { _ProxyPort = value; SetValue("Proxy Port", value); } }
      /// <summary>
      /// The hostname or IP address of a proxy to route HTTP traffic through.
      /// </summary>
    [DisplayName("Proxy Server")]
    [Category("Proxy")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
public string ProxyServer { get { return _ProxyServer; } set { _ProxyServer = value; SetValue("Proxy Server", value); } }
      /// <summary>
      /// The SSL type to use when connecting to the ProxyServer proxy.
      /// </summary>
    [global::System.ComponentModel.TypeConverter(typeof(TwitterConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("AUTO")]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DisplayName("Proxy SSL Type")]
public string ProxySSLType { get { return _ProxySSLType; } set { _ProxySSLType = value; SetValue("Proxy SSL Type", value); } }
      /// <summary>
      /// A user name to be used to authenticate to the ProxyServer proxy.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [DisplayName("Proxy User")]
    [Category("Proxy")]
public string ProxyUser { get { return _ProxyUser; } set { _ProxyUser = value; SetValue("Proxy User", value); } }
      /// <summary>
      /// This property indicates whether or not to include pseudo columns as columns to the table.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")]
    [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("Misc")]
public string PseudoColumns { get { return _PseudoColumns; } set { _PseudoColumns = value; SetValue("Pseudo Columns", value); } }
      /// <summary>
      /// You can use this property to enforce read-only access to Twitter from the provider.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("You can use this property to enforce read-only access to Twitter from the provider.")]
    [Category("Misc")]
    [DisplayName("Readonly")]
public bool Readonly { get { return _Readonly; } set { _Readonly = value; SetValue("Readonly", value); } }
      /// <summary>
      /// The runtime key used for licensing.
      /// </summary>
    [DefaultValue("")]
    [DisplayName("RTK")]
    [Description("The runtime key used for licensing.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Misc")]
public string RTK { get { return _RTK; } set { _RTK = value; SetValue("RTK", value); } }
      /// <summary>
      /// Default SearchTerms if none are specified. Used for some tables such as Tweets where SearchTerms may be specified.
      /// </summary>
    [DisplayName("Search Terms")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Default SearchTerms if none are specified. Used for some tables such as Tweets where SearchTerms may be specified.")]
    [DefaultValue("")]
public string SearchTerms { get { return _SearchTerms; } set { _SearchTerms = value; SetValue("Search Terms", value); } }
      /// <summary>
      /// The certificate to be accepted from the server when connecting using TLS/SSL.
      /// </summary>
    [DefaultValue("")]
    [DisplayName("SSL Server Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [Category("SSL")]
public string SSLServerCert { get { return _SSLServerCert; } set { _SSLServerCert = value; SetValue("SSL Server Cert", value); } }
      /// <summary>
      /// The number of results to return per page of data retrieved from the Twitter stream.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("50")]
    [Category("")]
    [Description("The number of results to return per page of data retrieved from the Twitter stream.")]
    [DisplayName("Stream Page Size")]
public string StreamPageSize { get { return _StreamPageSize; } set { _StreamPageSize = value; SetValue("Stream Page Size", value); } }
      /// <summary>
      /// The maximum number of seconds to continue waiting for results while streaming. When this value is reached and no tweets are returned, then the connection will be closed.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("0")]
    [Description("The maximum number of seconds to continue waiting for results while streaming. When this value is reached and no tweets are returned, then the connection will be closed.")]
    [Category("")]
    [DisplayName("Stream Timeout")]
public string StreamTimeout { get { return _StreamTimeout; } set { _StreamTimeout = value; SetValue("Stream Timeout", value); } }
      /// <summary>
      /// This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
      /// </summary>
    [Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Misc")]
    [DefaultValue(true)]
    [DisplayName("Support Enhanced SQL")]
public bool SupportEnhancedSQL { get { return _SupportEnhancedSQL; } set { _SupportEnhancedSQL = value; SetValue("Support Enhanced SQL", value); } }
      /// <summary>
      /// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
      /// </summary>
    [DefaultValue("")]
    [DisplayName("Tables")]
    [Category("Schema")]
    [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [RefreshProperties(RefreshProperties.All)]
public string Tables { get { return _Tables; } set { _Tables = value; SetValue("Tables", value); } }
      /// <summary>
      /// The value in seconds until the timeout error is thrown, canceling the operation.
      /// </summary>
    [DefaultValue(60)]
    [DisplayName("Timeout")]
    [Category("Misc")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
public int Timeout { get { return _Timeout; } set { _Timeout = value; SetValue("Timeout", value); } }
      /// <summary>
      /// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
      /// </summary>
    [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DisplayName("Upper Case Identifiers")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Misc")]
public bool UpperCaseIdentifiers { get { return _UpperCaseIdentifiers; } set { _UpperCaseIdentifiers = value; SetValue("Upper Case Identifiers", value); } }
      /// <summary>
      /// A boolean that indicates whether or not you would like to use app-only authentication.
      /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("A boolean that indicates whether or not you would like to use app-only authentication.")]
    [Category("Authentication")]
    [DefaultValue(false)]
    [DisplayName("Use App Only Authentication")]
public bool UseAppOnlyAuthentication { get { return _UseAppOnlyAuthentication; } set { _UseAppOnlyAuthentication = value; SetValue("Use App Only Authentication", value); } }
      /// <summary>
      /// The verbosity level that determines the amount of detail included in the log file.
      /// </summary>
    [Category("Logging")]
    [DefaultValue("1")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
public string Verbosity { get { return _Verbosity; } set { _Verbosity = value; SetValue("Verbosity", value); } }
      /// <summary>
      /// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
      /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [DisplayName("Views")]
public string Views { get { return _Views; } set { _Views = value; SetValue("Views", value); } }

#pragma warning restore 1591

    #endregion

    /// <summary>
    /// Keyword indexer used by callers and by the ConnectionString getter. Both directions accept
    /// the spaced or compact form of a name in any case, because TryGetValue and TrySetValue remove
    /// whitespace and lowercase the key first.
    /// </summary>
    override public object this[string key]
    {
      get
      {
        object value = null;
        // A known keyword returns its typed value boxed: this["Proxy Port"] returns the int 80
        // after Clear, not the string "80". Names from the undocumented list, or with the
        // "_persist_" prefix, return their stored string or null without throwing.
        if (TryGetValue(key, out value))
        {
          return value;
        }
        else
        {
          // Only a keyword that matches no typed name, no listed name and no "_persist_" prefix
          // ends here, as an ArgumentException built by InvalidKeyword.
          throw InvalidKeyword(key);
        }
      }
      // Null is converted by Convert, not rejected: a string keyword becomes "", an int keyword 0
      // and a bool keyword false.
      set
      {
          // TrySetValue returns false only for unknown keywords. A known keyword whose value
          // cannot convert fails inside Convert instead, so this["Timeout"] = "abc" and this["Auto
          // Cache"] = "1" both throw FormatException rather than the ArgumentException below.
          bool convertSuccess = TrySetValue(key, value);
          if (!convertSuccess)
          {
            throw InvalidKeyword(key);
          }
      }
    }

      /// <summary>
      /// Restores every typed field to its default and drops all undocumented values. base.Clear
      /// runs first so the base dictionary is empty before the fields are reset. The assignments go
      /// straight to the backing fields rather than through the properties, so nothing is copied
      /// back into the emptied dictionary.
      /// </summary>
      public override void Clear() {
        base.Clear();
        _AccountId = "";
        _AuthKey = "";
        _AuthToken = "";
        _AutoCache = false;
        _CacheConnection = "";
        // The %APPDATA% token stays as literal text, both here and in the other default paths
        // below.
        _CacheLocation = @"%APPDATA%\CData\Twitter Data Provider";
        _CacheMetadata = false;
        _CacheProvider = "";
        // Each default here must equal the DefaultValue attribute on its property and the value
        // set in the matching Remove branch; for example, 600 for Cache Tolerance appears in all
        // three places.
        _CacheTolerance = 600;
        _CallbackURL = "";
        _DefaultDomain = "";
        _EnableForeignKeyDetection = false;
        _FirewallPassword = "";
        _FirewallPort = 0;
        _FirewallServer = "";
        _FirewallType = "NONE";
        _FirewallUser = "";
        _IncludeDualTable = false;
        _InitiateOAuth = "OFF";
        _IsPremiumTwitter = false;
        _LimitKeySize = 255;
        _Location = @"%APPDATA%\CData\Twitter Data Provider\Schema";
        _Logfile = "";
        _LogModules = "";
        _MapToInt = false;
        // Several numeric-looking settings are strings, so their defaults are text: "-1" here, and
        // "100MB", "60", "50", "0" and "1" further down.
        _MapToLongVarchar = "-1";
        _MapToWVarchar = true;
        _MaximumColumnSize = 16000;
        _MaxLogFileCount = -1;
        _MaxLogFileSize = "100MB";
        _MaxRateLimitDelay = "60";
        _MaxRows = -1;
        _OAuthAccessToken = "";
        _OAuthAccessTokenSecret = "";
        _OAuthClientId = "";
        _OAuthClientSecret = "";
        _OAuthSettingsLocation = @"%APPDATA%\CData\Twitter Data Provider\OAuthSettings.txt";
        _OAuthVerifier = "";
        _Offline = false;
        _Other = "";
        _ProxyAuthScheme = "BASIC";
        // One of three bool defaults that are true, along with MapToWVarchar and
        // SupportEnhancedSQL.
        _ProxyAutoDetect = true;
        _ProxyExceptions = "";
        _ProxyPassword = "";
        _ProxyPort = 80;
        _ProxyServer = "";
        _ProxySSLType = "AUTO";
        _ProxyUser = "";
        _PseudoColumns = "";
        _Readonly = false;
        _RTK = "";
        _SearchTerms = "";
        _SSLServerCert = "";
        _StreamPageSize = "50";
        _StreamTimeout = "0";
        _SupportEnhancedSQL = true;
        _Tables = "";
        _Timeout = 60;
        _UpperCaseIdentifiers = false;
        _UseAppOnlyAuthentication = false;
        _Verbosity = "1";
        _Views = "";
        // Setting the dictionary to null, rather than emptying it, lets UndocumentedProperties
        // create a fresh one on next use. The provider name list is left alone because it holds
        // names, not values.
        _undocumentedProperties = null;
      }

      /// <summary>
      /// Gets an <see cref="T:System.Collections.ICollection"/> containing the supported keywords.
      /// </summary>
      public override ICollection Keys {
        // Returns only the typed keyword names, in their spaced display form; undocumented names
        // are never part of this collection. The order of this list is the order in which the
        // ConnectionString getter writes typed pairs.
        get {
          // Built once per instance on first use and cached in _validKeyWords. Nothing resets the
          // cache, since the list of names is fixed.
          if (_validKeyWords == null)
          {
            List<string> list = new List<string>();
            list.Add("Account Id");
            list.Add("Auth Key");
            list.Add("Auth Token");
            list.Add("Auto Cache");
            list.Add("Cache Connection");
            list.Add("Cache Location");
            list.Add("Cache Metadata");
            list.Add("Cache Provider");
            list.Add("Cache Tolerance");
            list.Add("Callback URL");
            list.Add("Default Domain");
            list.Add("Enable Foreign Key Detection");
            list.Add("Firewall Password");
            list.Add("Firewall Port");
            list.Add("Firewall Server");
            list.Add("Firewall Type");
            list.Add("Firewall User");
            list.Add("Include Dual Table");
            list.Add("Initiate OAuth");
            list.Add("Is Premium Twitter");
            list.Add("Limit Key Size");
            list.Add("Location");
            list.Add("Logfile");
            list.Add("Log Modules");
            list.Add("Map To Int");
            list.Add("Map To Long Varchar");
            list.Add("Map To WVarchar");
            list.Add("Maximum Column Size");
            list.Add("Max Log File Count");
            list.Add("Max Log File Size");
            list.Add("Max Rate Limit Delay");
            list.Add("Max Rows");
            list.Add("OAuth Access Token");
            list.Add("OAuth Access Token Secret");
            list.Add("OAuth Client Id");
            list.Add("OAuth Client Secret");
            list.Add("OAuth Settings Location");
            list.Add("OAuth Verifier");
            list.Add("Offline");
            list.Add("Other");
            list.Add("Proxy Auth Scheme");
            list.Add("Proxy Auto Detect");
            list.Add("Proxy Exceptions");
            list.Add("Proxy Password");
            list.Add("Proxy Port");
            list.Add("Proxy Server");
            list.Add("Proxy SSL Type");
            list.Add("Proxy User");
            list.Add("Pseudo Columns");
            list.Add("Readonly");
            list.Add("RTK");
            list.Add("Search Terms");
            list.Add("SSL Server Cert");
            list.Add("Stream Page Size");
            list.Add("Stream Timeout");
            list.Add("Support Enhanced SQL");
            list.Add("Tables");
            list.Add("Timeout");
            list.Add("Upper Case Identifiers");
            list.Add("Use App Only Authentication");
            list.Add("Verbosity");
            list.Add("Views");
            // Wrapped in a ReadOnlyCollection so callers cannot change the keyword set through the
            // returned ICollection. It holds 62 names, one for each backing field.
            _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
          }
          return _validKeyWords;
        }
      }

      /// <summary>
      /// Removes a keyword and restores its default. Undocumented names are tried first, using the
      /// normalized key. For typed names, the key must match the spaced display name apart from
      /// case, so "proxy port" works but "ProxyPort" does not, and the base dictionary must
      /// actually hold the key.
      /// </summary>
      public override bool Remove(string key) {
        // Normalizes the key the same way TryGetValue does, so "Batch Size" becomes "batchsize". A
        // success here returns at once, and the typed chain below is not consulted.
        if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
          return true;
        }
        // Both conditions must hold. base.Remove succeeds only if the key is in the base
        // dictionary, which is true once the property has been set through its setter. If the name
        // matches but base.Remove fails, the chain keeps testing the remaining names, none of
        // which match, and the method returns false with the field unchanged.
        if (_comparer.Compare(key, "Account Id") == 0 && base.Remove(key)) {
          // Writes the backing field, not the property, so the default is not copied back into the
          // base dictionary and the key stays absent there.
          _AccountId = "";
          return true;
        } else if (_comparer.Compare(key, "Auth Key") == 0 && base.Remove(key)) {
          _AuthKey = "";
          return true;
        } else if (_comparer.Compare(key, "Auth Token") == 0 && base.Remove(key)) {
          _AuthToken = "";
          return true;
        } else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
          _AutoCache = false;
          return true;
        } else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
          _CacheConnection = "";
          return true;
        } else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
          _CacheLocation = @"%APPDATA%\CData\Twitter Data Provider";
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
        } else if (_comparer.Compare(key, "Default Domain") == 0 && base.Remove(key)) {
          _DefaultDomain = "";
          return true;
        } else if (_comparer.Compare(key, "Enable Foreign Key Detection") == 0 && base.Remove(key)) {
          _EnableForeignKeyDetection = false;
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
        } else if (_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key)) {
          _IncludeDualTable = false;
          return true;
        } else if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
          _InitiateOAuth = "OFF";
          return true;
        } else if (_comparer.Compare(key, "Is Premium Twitter") == 0 && base.Remove(key)) {
          _IsPremiumTwitter = false;
          return true;
        } else if (_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key)) {
          _LimitKeySize = 255;
          return true;
        } else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
          _Location = @"%APPDATA%\CData\Twitter Data Provider\Schema";
          return true;
        } else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
          _Logfile = "";
          return true;
        } else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
          _LogModules = "";
          return true;
        } else if (_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key)) {
          _MapToInt = false;
          return true;
        } else if (_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key)) {
          _MapToLongVarchar = "-1";
          return true;
        } else if (_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key)) {
          _MapToWVarchar = true;
          return true;
        } else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
          _MaximumColumnSize = 16000;
          return true;
        } else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
          _MaxLogFileCount = -1;
          return true;
        } else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
          _MaxLogFileSize = "100MB";
          return true;
        } else if (_comparer.Compare(key, "Max Rate Limit Delay") == 0 && base.Remove(key)) {
          _MaxRateLimitDelay = "60";
          return true;
        } else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
          _MaxRows = -1;
          return true;
        } else if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove(key)) {
          _OAuthAccessToken = "";
          return true;
        } else if (_comparer.Compare(key, "OAuth Access Token Secret") == 0 && base.Remove(key)) {
          _OAuthAccessTokenSecret = "";
          return true;
        } else if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
          _OAuthClientId = "";
          return true;
        } else if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
          _OAuthClientSecret = "";
          return true;
        } else if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove(key)) {
          _OAuthSettingsLocation = @"%APPDATA%\CData\Twitter Data Provider\OAuthSettings.txt";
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
          // For example, after ProxyPort = 8080, Remove("Proxy Port") drops "Proxy Port" from the
          // base dictionary and sets the field back to 80, so this["Proxy Port"] returns 80 again.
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
        } else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
          _Readonly = false;
          return true;
        } else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
          _RTK = "";
          return true;
        } else if (_comparer.Compare(key, "Search Terms") == 0 && base.Remove(key)) {
          _SearchTerms = "";
          return true;
        } else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
          _SSLServerCert = "";
          return true;
        } else if (_comparer.Compare(key, "Stream Page Size") == 0 && base.Remove(key)) {
          _StreamPageSize = "50";
          return true;
        } else if (_comparer.Compare(key, "Stream Timeout") == 0 && base.Remove(key)) {
          _StreamTimeout = "0";
          return true;
        } else if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
          _SupportEnhancedSQL = true;
          return true;
        } else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
          _Tables = "";
          return true;
        } else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
          _Timeout = 60;
          return true;
        } else if (_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key)) {
          _UpperCaseIdentifiers = false;
          return true;
        } else if (_comparer.Compare(key, "Use App Only Authentication") == 0 && base.Remove(key)) {
          _UseAppOnlyAuthentication = false;
          return true;
        } else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
          _Verbosity = "1";
          return true;
        } else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
          _Views = "";
          return true;
        } else return false;
      }

      /// <summary>
      /// Reports true for every typed keyword whether or not it has been set, in compact
      /// ("ProxyPort") or spaced ("Proxy Port") form, in any case. Unlike TryGetValue it does not
      /// remove whitespace, so "Proxy  Port" with two spaces is not matched here and falls through
      /// to the base check.
      /// </summary>
      public override bool ContainsKey(string keyword) {
        if (_comparer.Compare(keyword, "AccountId") == 0 || _comparer.Compare(keyword, "Account Id") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "AuthKey") == 0 || _comparer.Compare(keyword, "Auth Key") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "AuthToken") == 0 || _comparer.Compare(keyword, "Auth Token") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "CallbackURL") == 0 || _comparer.Compare(keyword, "Callback URL") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "DefaultDomain") == 0 || _comparer.Compare(keyword, "Default Domain") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "EnableForeignKeyDetection") == 0 || _comparer.Compare(keyword, "Enable Foreign Key Detection") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "IncludeDualTable") == 0 || _comparer.Compare(keyword, "Include Dual Table") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "InitiateOAuth") == 0 || _comparer.Compare(keyword, "Initiate OAuth") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "IsPremiumTwitter") == 0 || _comparer.Compare(keyword, "Is Premium Twitter") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "LimitKeySize") == 0 || _comparer.Compare(keyword, "Limit Key Size") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MapToInt") == 0 || _comparer.Compare(keyword, "Map To Int") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MapToLongVarchar") == 0 || _comparer.Compare(keyword, "Map To Long Varchar") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MapToWVarchar") == 0 || _comparer.Compare(keyword, "Map To WVarchar") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MaxRateLimitDelay") == 0 || _comparer.Compare(keyword, "Max Rate Limit Delay") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "OAuthAccessToken") == 0 || _comparer.Compare(keyword, "OAuth Access Token") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "OAuthAccessTokenSecret") == 0 || _comparer.Compare(keyword, "OAuth Access Token Secret") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "OAuthClientId") == 0 || _comparer.Compare(keyword, "OAuth Client Id") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "OAuthClientSecret") == 0 || _comparer.Compare(keyword, "OAuth Client Secret") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "OAuthSettingsLocation") == 0 || _comparer.Compare(keyword, "OAuth Settings Location") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "OAuthVerifier") == 0 || _comparer.Compare(keyword, "OAuth Verifier") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "SearchTerms") == 0 || _comparer.Compare(keyword, "Search Terms") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "StreamPageSize") == 0 || _comparer.Compare(keyword, "Stream Page Size") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "StreamTimeout") == 0 || _comparer.Compare(keyword, "Stream Timeout") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "UpperCaseIdentifiers") == 0 || _comparer.Compare(keyword, "Upper Case Identifiers") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "UseAppOnlyAuthentication") == 0 || _comparer.Compare(keyword, "Use App Only Authentication") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0) {
          return true;
        } else if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0) {
          return true;
        }
        else return base.ContainsKey(keyword);
      }

    /// <summary>
    /// Builds the exception for an unknown keyword but does not throw it; the indexer throws the
    /// returned object itself, so the stack trace starts there.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Copies a typed property into the base dictionary under its spaced display name. It uses the
    /// base indexer, not this class's overridden one, so it stores a plain string without running
    /// TrySetValue again, which would call the property setter and come back here.
    /// </summary>
    private void SetValue(string key, object value) {
      // Convert.ToString without a provider uses the current culture, unlike the invariant
      // conversion in the ConnectionString getter. Null is passed on as null.
      base[key] = (value != null) ? Convert.ToString(value) : null;
    }

    /// <summary>
    /// Matches any run of whitespace, including tabs and newlines. Replacing it with nothing turns
    /// "Proxy SSL Type" into "ProxySSLType", which the callers then lowercase to "proxyssltype".
    /// Shared by TryGetValue, TrySetValue and Remove.
    /// </summary>
    private static Regex regex = new Regex(@"\s+");

    /// <summary>
    /// Resolves a keyword to its current value. After normalization it compares against the
    /// lowercase compact names of the typed properties, returning the property value boxed as a
    /// string, bool or int. Next it tries the undocumented name list and then the "_persist_"
    /// prefix, and it returns false only when none of these match.
    /// </summary>
    public override bool TryGetValue(string key, out object value)
    {
      // keyword passed to the connection string instance might contain
      // spaces. We'll remove all whitespace from keyword before
      // we compare it to anything else.
      //
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // Set up front so that the final false return leaves value null.
      value = null;
      // Each branch compares the normalized key with one lowercase compact name, in the same order
      // as Keys, and the first match returns.
      if (_comparer.Compare(key, "accountid") == 0) {
          // Typed values are read through the property getter, which returns the backing field.
          // The string copy in the base dictionary is not consulted.
          value = AccountId;
          return true;
      } else if (_comparer.Compare(key, "authkey") == 0) {
          value = AuthKey;
          return true;
      } else if (_comparer.Compare(key, "authtoken") == 0) {
          value = AuthToken;
          return true;
      } else if (_comparer.Compare(key, "autocache") == 0) {
          // Bool properties come back boxed as bool, so this["Auto Cache"] is (object)false after
          // Clear.
          value = AutoCache;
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
      } else if (_comparer.Compare(key, "defaultdomain") == 0) {
          value = DefaultDomain;
          return true;
      } else if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
          value = EnableForeignKeyDetection;
          return true;
      } else if (_comparer.Compare(key, "firewallpassword") == 0) {
          value = FirewallPassword;
          return true;
      } else if (_comparer.Compare(key, "firewallport") == 0) {
          // Int properties come back boxed as int: FirewallPort is 0 after Clear, so value is
          // (object)0, not "0".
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
      } else if (_comparer.Compare(key, "includedualtable") == 0) {
          value = IncludeDualTable;
          return true;
      } else if (_comparer.Compare(key, "initiateoauth") == 0) {
          value = InitiateOAuth;
          return true;
      } else if (_comparer.Compare(key, "ispremiumtwitter") == 0) {
          value = IsPremiumTwitter;
          return true;
      } else if (_comparer.Compare(key, "limitkeysize") == 0) {
          value = LimitKeySize;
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
      } else if (_comparer.Compare(key, "maptoint") == 0) {
          value = MapToInt;
          return true;
      } else if (_comparer.Compare(key, "maptolongvarchar") == 0) {
          value = MapToLongVarchar;
          return true;
      } else if (_comparer.Compare(key, "maptowvarchar") == 0) {
          value = MapToWVarchar;
          return true;
      } else if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
          value = MaximumColumnSize;
          return true;
      } else if (_comparer.Compare(key, "maxlogfilecount") == 0) {
          value = MaxLogFileCount;
          return true;
      } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
          value = MaxLogFileSize;
          return true;
      } else if (_comparer.Compare(key, "maxratelimitdelay") == 0) {
          value = MaxRateLimitDelay;
          return true;
      } else if (_comparer.Compare(key, "maxrows") == 0) {
          value = MaxRows;
          return true;
      } else if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
          value = OAuthAccessToken;
          return true;
      } else if (_comparer.Compare(key, "oauthaccesstokensecret") == 0) {
          value = OAuthAccessTokenSecret;
          return true;
      } else if (_comparer.Compare(key, "oauthclientid") == 0) {
          value = OAuthClientId;
          return true;
      } else if (_comparer.Compare(key, "oauthclientsecret") == 0) {
          value = OAuthClientSecret;
          return true;
      } else if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
          value = OAuthSettingsLocation;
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
      } else if (_comparer.Compare(key, "readonly") == 0) {
          value = Readonly;
          return true;
      } else if (_comparer.Compare(key, "rtk") == 0) {
          value = RTK;
          return true;
      } else if (_comparer.Compare(key, "searchterms") == 0) {
          value = SearchTerms;
          return true;
      } else if (_comparer.Compare(key, "sslservercert") == 0) {
          value = SSLServerCert;
          return true;
      } else if (_comparer.Compare(key, "streampagesize") == 0) {
          value = StreamPageSize;
          return true;
      } else if (_comparer.Compare(key, "streamtimeout") == 0) {
          value = StreamTimeout;
          return true;
      } else if (_comparer.Compare(key, "supportenhancedsql") == 0) {
          value = SupportEnhancedSQL;
          return true;
      } else if (_comparer.Compare(key, "tables") == 0) {
          value = Tables;
          return true;
      } else if (_comparer.Compare(key, "timeout") == 0) {
          value = Timeout;
          return true;
      } else if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
          value = UpperCaseIdentifiers;
          return true;
      } else if (_comparer.Compare(key, "useapponlyauthentication") == 0) {
          value = UseAppOnlyAuthentication;
          return true;
      } else if (_comparer.Compare(key, "verbosity") == 0) {
          value = Verbosity;
          return true;
      } else if (_comparer.Compare(key, "views") == 0) {
          value = Views;
          return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
          if (UndocumentedProperties.ContainsKey(key))
          {
            value = UndocumentedProperties[key];
          }
          else
          {
            // A listed name that was never set still counts as found. The method returns true with
            // null, so the indexer returns null instead of throwing.
            value = null;
          }
          return true;
      } else if (key.StartsWith("_persist_")) {
          // Returns the stored string or null, and true in both cases, the same rule as for listed
          // names.
          value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
          return true;
      }
      else return false;
    }

    /// <summary>
    /// Creates the dictionary on first access, which lets Clear drop all values by setting the
    /// field to null. Being internal, it can be read and changed by other code in the assembly;
    /// such code must use lowercase, whitespace-free keys to match what TrySetValue stores.
    /// </summary>
    internal Dictionary<string,string> UndocumentedProperties {
        get {
            if (_undocumentedProperties == null)
            {
                _undocumentedProperties = new Dictionary<string,string>();
            }
            return _undocumentedProperties;
        }
    }

    /// <summary>
    /// Per-instance cache of the accepted undocumented names. GetDefaultUndocumentedPropertyList
    /// builds a new List on every call, and the cache keeps it from being rebuilt on every lookup.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
        get {
            if (_providerUndocumentedPropertyList == null)
            {
                _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
            }
            return _providerUndocumentedPropertyList;
        }
    }

    /// <summary>
    /// Fixed set of extra keyword names accepted beyond the typed properties. Entries are lowercase
    /// with no whitespace because they are compared case-sensitively against normalized keys; an
    /// entry written with capitals or spaces would never match in TryGetValue or TrySetValue. This
    /// order is also the order in which the ConnectionString getter writes their values.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
        return new List<string>(new string[] {
        "allowloadlocalinfile",
        "allowlocalinfile",
        "allowreadonlycolumnsinupdate",
        "batchsize",
        "booleanasbit",
        "booleancolumnsize",
        "cachecommandtimeout",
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
        "database",
        "datestringformat",
        "datetimestringformat",
        "defaultcolumnsize",
        "defaultdecimalprecision",
        "defaultdecimalscale",
        "defaulttimestampscale",
        "directquerylimit",
        "disabletelemetry",
        "driver",
        "emptydatevalue",
        "enableloosecriteriaevaluation",
        "enablemultipesyncs",
        "enablepowerbicriteriamodifier",
        "encalgo",
        "enciv",
        "enckey",
        "enckeylen",
        "excludeembeddedschemas",
        "executestoredprocforschema",
        "hideconnectionstringinlog",
        "hideproperties",
        "ignoretypeerrors",
        "ignoretypes",
        "includesynonyms",
        "jar",
        "jdbcdriverclassname",
        "jdbcurl",
        "logprefix",
        "maxkeycolumnsize",
        "maxprecision",
        "maxthreads",
        "metadatabidiformatstr",
        "minimumdatetime",
        "oauthencryptkey",
        "oauthtokenleasetime",
        "odadriverclass",
        "odajndiname",
        "odapassword",
        "odapropertyconfigid",
        "odaurl",
        "odauser",
        "oemkey",
        "password",
        "poolidletimeout",
        "poolmaxsize",
        "poolminsize",
        "poolwaittime",
        "preferreddateformats",
        "preloaddatalocation",
        "prompt",
        "providerpermissions",
        "pwd",
        "querycache",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "schemacacheduration",
        "selectmethod",
        "setbigstringtryclob",
        "sslcert",
        "supportaccesslinkedmode",
        "supportscatalogsintabledefinitions",
        "supportsschemasintabledefinitions",
        "throwskeynotfound",
        "timestringformat",
        "transactionasbatch",
        "uid",
        "url",
        "usecacheinaccesslinkedmode",
        "useconnectionpooling",
        "useinternalsecurityapi",
        "user",
        "userdefinedviews",
        "username",
        "userviewsschemaname",
        "validatestoredprocedureparameters",
        });
    }
#pragma warning restore 1591

    /// <summary>
    /// Assigns a keyword through its typed property, converting the value with Convert to the
    /// property's type; the property setter then copies it into the base dictionary. Listed
    /// undocumented names and "_persist_" names are stored as strings in UndocumentedProperties
    /// instead. Returns false only for unknown names; conversion errors throw from Convert.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // keyword passed to the connection string instance might contain
      // spaces. We'll remove all whitespace from keyword before
      // we compare it to anything else.
      //
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // For example, key "Cache Tolerance" with value "300" normalizes to "cachetolerance" and
      // becomes the int 300 through Convert.ToInt32. CacheTolerance's setter then stores 300 in
      // the field and "300" in the base dictionary under "Cache Tolerance".
      if (_comparer.Compare(key, "accountid") == 0) {
          // Convert.ToString turns a null value into an empty string, so a string keyword set to
          // null holds "" rather than null.
          AccountId = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "authkey") == 0) {
          AuthKey = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "authtoken") == 0) {
          AuthToken = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "autocache") == 0) {
          // Convert.ToBoolean accepts a bool, or the strings "True" and "False" in any case. Null
          // gives false, and other text such as "1" throws FormatException.
          AutoCache = Convert.ToBoolean(value);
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
          // Convert.ToInt32 gives 0 for null and throws FormatException for non-numeric text. It
          // throws OverflowException for values beyond the int range, such as "3000000000".
          CacheTolerance = Convert.ToInt32(value);
          return true;
      } else if (_comparer.Compare(key, "callbackurl") == 0) {
          CallbackURL = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "defaultdomain") == 0) {
          DefaultDomain = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
          EnableForeignKeyDetection = Convert.ToBoolean(value);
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
      } else if (_comparer.Compare(key, "includedualtable") == 0) {
          IncludeDualTable = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "initiateoauth") == 0) {
          InitiateOAuth = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "ispremiumtwitter") == 0) {
          IsPremiumTwitter = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "limitkeysize") == 0) {
          LimitKeySize = Convert.ToInt32(value);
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
      } else if (_comparer.Compare(key, "maptoint") == 0) {
          MapToInt = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "maptolongvarchar") == 0) {
          MapToLongVarchar = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "maptowvarchar") == 0) {
          MapToWVarchar = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
          MaximumColumnSize = Convert.ToInt32(value);
          return true;
      } else if (_comparer.Compare(key, "maxlogfilecount") == 0) {
          MaxLogFileCount = Convert.ToInt32(value);
          return true;
      } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
          MaxLogFileSize = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "maxratelimitdelay") == 0) {
          MaxRateLimitDelay = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "maxrows") == 0) {
          MaxRows = Convert.ToInt32(value);
          return true;
      } else if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
          OAuthAccessToken = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "oauthaccesstokensecret") == 0) {
          OAuthAccessTokenSecret = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "oauthclientid") == 0) {
          OAuthClientId = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "oauthclientsecret") == 0) {
          OAuthClientSecret = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
          OAuthSettingsLocation = Convert.ToString(value);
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
      } else if (_comparer.Compare(key, "readonly") == 0) {
          Readonly = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "rtk") == 0) {
          RTK = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "searchterms") == 0) {
          SearchTerms = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "sslservercert") == 0) {
          SSLServerCert = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "streampagesize") == 0) {
          StreamPageSize = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "streamtimeout") == 0) {
          StreamTimeout = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "supportenhancedsql") == 0) {
          SupportEnhancedSQL = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "tables") == 0) {
          Tables = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "timeout") == 0) {
          Timeout = Convert.ToInt32(value);
          return true;
      } else if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
          UpperCaseIdentifiers = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "useapponlyauthentication") == 0) {
          UseAppOnlyAuthentication = Convert.ToBoolean(value);
          return true;
      } else if (_comparer.Compare(key, "verbosity") == 0) {
          Verbosity = Convert.ToString(value);
          return true;
      } else if (_comparer.Compare(key, "views") == 0) {
          Views = Convert.ToString(value);
          return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
          // An existing entry has its text replaced and a new name is added, so setting the same
          // key twice keeps only the last value.
          if (UndocumentedProperties.ContainsKey(key))
          {
              UndocumentedProperties[key] = Convert.ToString(value);
          }
          else
          {
              // Dictionary.Add throws on a duplicate key, which the ContainsKey check above rules
              // out.
              UndocumentedProperties.Add(key, Convert.ToString(value));
          }
          return true;
	  }
      else return false;
    }
  }
}
