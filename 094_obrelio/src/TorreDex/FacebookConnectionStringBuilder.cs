/*
 * Builds and parses connection strings for a Facebook data provider as a DbConnectionStringBuilder
 * that keeps every setting twice: in a typed backing field and as text in the base dictionary
 * under a spaced key such as "Auto Cache". Text assigned to ConnectionString is parsed by the base
 * class and fed pair by pair through the indexer into TrySetValue. TrySetValue strips whitespace
 * from the key, converts the value to string or bool and calls the matching typed property, whose
 * setter updates its field and writes the text back through SetValue. Reads go through
 * TryGetValue, which returns the field, while Clear and Remove put fields back to their defaults.
 * A key that matches no typed setting is accepted only if it appears in a provider list built from
 * a built-in set plus a driver setting, and its value is kept in a separate dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Design;

namespace TorreDex {
    /// <summary>
    /// Version is named as the default property for property-grid style tools, and
    /// TypeDescriptor-based tools obtain the type converter named here when they ask for a
    /// converter for this class.
    /// </summary>
    [DefaultProperty("Version")]
    [TypeConverter(typeof(FacebookConnectionStringBuilderPropertySorter))]
    public class FacebookConnectionStringBuilder : DbConnectionStringBuilder {

      /// <summary>
      /// Delegates to the string constructor with an empty string, so ConnectionString falls back
      /// to GetDefaultConnectionString. Traced through, a new instance holds only Offline in its
      /// base dictionary and reads back as "Offline=False".
      /// </summary>
      public FacebookConnectionStringBuilder() : this("") {}
      #region Fields
      /// <summary>
      /// TryGetValue and the typed getters read only these fields, while ConnectionString is built
      /// from the base dictionary. Any code that changes one side must also change the other; the
      /// property setters keep both in step by writing the field and then calling SetValue.
      /// </summary>
      private string _AggregateFormat;
	private string _AuthenticateAsPage;
	private bool _AutoCache;
	private string _CacheConnection;
	private string _CacheLocation;
	private bool _CacheMetadata;
	private string _FirewallPassword;
	private string _FirewallPort;
	private string _FirewallServer;
	private string _FirewallType;
	private string _FirewallUser;
	private bool _IncludeDualTable;
	/// <summary>
	/// Numeric settings such as this one, _MaximumColumnSize and _Timeout are kept as strings, and
	/// this class never parses them, so "abc" or "-5" is stored and returned exactly as given.
	/// </summary>
	private string _LimitKeySize;
	private string _Location;
	private string _Logfile;
	private bool _MapToInt;
	private string _MapToLongVarchar;
	private bool _MapToWVarchar;
	private string _MaximumColumnSize;
	private string _MaxLogFileSize;
	private string _OAuthCallbackURL;
	private string _OAuthClientId;
	private string _OAuthClientSecret;
	private bool _Offline;
	private string _Other;
	private string _Permissions;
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
	private string _RTK;
	private string _SearchTerms;
	private string _SSLCert;
	private string _Tables;
	private string _Target;
	private string _Timeout;
	private bool _UpperCaseIdentifiers;
	private string _Verbosity;
	private string _Version;
      

      /// <summary>
      /// Holds values for keys accepted through the provider list rather than through a typed
      /// property, keyed by the whitespace-stripped, lowercased form. It stays null until
      /// UndocumentedProperties first creates it, and Clear sets it back to null.
      /// </summary>
      private Dictionary<string, string> _undocumentedProperties;
      /// <summary>
      /// Built on first use by ProviderUndocumentedPropertyList and then reused for the life of the
      /// instance; Clear does not reset it, so the driver setting is read at most once per builder.
      /// </summary>
      private List<string> _providerUndocumentedPropertyList;

      #endregion

      #region Constructors

      
      
      /// <summary>
      /// Cache for Keys, filled on first read. The key list is fixed, so building it once per
      /// instance is enough.
      /// </summary>
      private ReadOnlyCollection<String> _validKeyWords = null;
      /// <summary>
      /// Ordinal, case-insensitive comparison shared by Remove, TryGetValue and TrySetValue. It
      /// compares character codes after simple case folding and does not depend on the current
      /// culture, so "TIMEOUT" matches "timeout".
      /// </summary>
      private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

      

      /// <summary>
      /// This is the only place an instance gets its initial values; both constructors end up here.
      /// </summary>
      public FacebookConnectionStringBuilder(string connString) {
      	// Clear must run first so that every string field holds its default instead of null before
      	// any pair from the text is applied. Keys absent from the text keep these defaults.
      	Clear();
      	// This resolves to the ConnectionString declared in this class, so a null or empty
      	// argument is replaced by the default text before the base parser sees it.
      	ConnectionString = connString;
      }

      
      #endregion

      #region Properties

      


      /// <summary>
      /// This property hides the base ConnectionString rather than overriding it. Only calls made
      /// through a FacebookConnectionStringBuilder reference reach the empty-string check; a call
      /// through a DbConnectionStringBuilder reference goes straight to the base setter.
      /// </summary>
      public string ConnectionString {
      	 get {
          return base.ConnectionString;
        }
        set {
          // Both null and "" take this branch. A string made only of spaces does not, and is
          // handed to the base parser unchanged.
          if (String.IsNullOrEmpty(value)) {
            base.ConnectionString = GetDefaultConnectionString();
          } else {
            // The base setter parses the text and assigns each pair through this class's
            // overridden indexer. Every key in the text must therefore be a typed setting or
            // appear in the provider list; any other key makes the assignment fail with the
            // ArgumentException built by InvalidKeyword.
            base.ConnectionString = value;
          }
        }
      }


      /// <summary>
      /// Builds the fallback text from the current Offline value. String.Format renders the bool as
      /// "False" or "True", so right after Clear the result is "Offline=False", and parsing it
      /// writes Offline back as false.
      /// </summary>
      public String GetDefaultConnectionString() {
      	return String.Format("Offline={0}", Offline);
      }

      
      /// <summary>
      /// Like every typed setting below, the setter stores the raw value in the field and then
      /// writes its text under the DisplayName key through SetValue. That key must match the
      /// DisplayName attribute, the Keys entry and the Remove branch exactly, while TryGetValue and
      /// TrySetValue match its whitespace-free form, here "aggregateformat". Clear and Remove
      /// restore "JSON", the same value as DefaultValue.
      /// </summary>
      [Category("Misc")]
      [TypeConverter(typeof(FacebookConnectionStringBuilderConverter))]
      [CandidateValue("JSON,XML")]
      [Description("The format aggregate or collection columns should return in.")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Aggregate Format")]
      [DefaultValue("JSON")]
      public String AggregateFormat {
        get {
          return _AggregateFormat;
        }
        set {
          _AggregateFormat = value;
          SetValue("Aggregate Format", value);
        }
      }


      
      /// <summary>
      /// Assigning any value, even "", adds the key to the base dictionary. From then on
      /// Remove("Authenticate As Page") finds it and returns true; before any assignment the same
      /// call returns false because only the field holds the default.
      /// </summary>
      [Category("Authentication")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Description("The name or Id of a page to authenticate as when making requests to Facebook.")]
      [DisplayName("Authenticate As Page")]
      public String AuthenticateAsPage {
        get {
          return _AuthenticateAsPage;
        }
        set {
          _AuthenticateAsPage = value;
          SetValue("Authenticate As Page", value);
        }
      }


      
      /// <summary>
      /// Bool settings pass through Convert.ToString in SetValue, so the base dictionary and
      /// ConnectionString hold "True" or "False". TryGetValue, however, returns the boxed bool from
      /// the field, not this text.
      /// </summary>
      [DisplayName("Auto Cache")]
      [Description("The AutoCache property controls automatic caching of data.")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(false)]
      [Category("Caching")]
      public bool AutoCache {
        get {
          return _AutoCache;
        }
        set {
          _AutoCache = value;
          SetValue("Auto Cache", value);
        }
      }


      
      /// <summary>
      /// Held as opaque text. Nothing in this class parses the embedded connection string or checks
      /// it against CacheLocation.
      /// </summary>
      [DefaultValue("")]
      [Description("The connection string for the cache database.")]
      [Category("Caching")]
      [DisplayName("Cache Connection")]
      [RefreshProperties(RefreshProperties.All)]
      public String CacheConnection {
        get {
          return _CacheConnection;
        }
        set {
          _CacheConnection = value;
          SetValue("Cache Connection", value);
        }
      }


      
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Cache Location")]
      [Description("Specifies the path to the cache when caching to a file.")]
      [DefaultValue("")]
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


      
      /// <summary>
      /// Same bool pattern as AutoCache, with false restored by Clear and Remove.
      /// </summary>
      [DisplayName("Cache Metadata")]
      [Category("Caching")]
      [DefaultValue(false)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
      public bool CacheMetadata {
        get {
          return _CacheMetadata;
        }
        set {
          _CacheMetadata = value;
          SetValue("Cache Metadata", value);
        }
      }


      
      /// <summary>
      /// PasswordPropertyText only changes how a designer displays the value. The setter still
      /// writes the plain text into the base dictionary, so the value is part of ConnectionString
      /// like any other setting.
      /// </summary>
      [Description("A password, if authentication is required to connect through a firewall.")]
      [DefaultValue("")]
      [Category("Firewall")]
      [DisplayName("Firewall Password")]
      [RefreshProperties(RefreshProperties.All)]
      [PasswordPropertyText(true)]
      public String FirewallPassword {
        get {
          return _FirewallPassword;
        }
        set {
          _FirewallPassword = value;
          SetValue("Firewall Password", value);
        }
      }


      
      /// <summary>
      /// Kept as a string, and no numeric parsing or range check happens here, so "70000" or "abc"
      /// is stored as given. The reset value is "".
      /// </summary>
      [DefaultValue("")]
      [DisplayName("Firewall Port")]
      [Category("Firewall")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
      public String FirewallPort {
        get {
          return _FirewallPort;
        }
        set {
          _FirewallPort = value;
          SetValue("Firewall Port", value);
        }
      }


      
      [DefaultValue("")]
      [DisplayName("Firewall Server")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Firewall")]
      [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
      public String FirewallServer {
        get {
          return _FirewallServer;
        }
        set {
          _FirewallServer = value;
          SetValue("Firewall Server", value);
        }
      }


      
      /// <summary>
      /// The candidate values and the converter serve designers only. TrySetValue and this setter
      /// accept any text, including lowercase values or values outside the list. Clear and Remove
      /// restore "NONE" rather than an empty string.
      /// </summary>
      [DefaultValue("NONE")]
      [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
      [DisplayName("Firewall Type")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The type of firewall to connect through.")]
      [TypeConverter(typeof(FacebookConnectionStringBuilderConverter))]
      [Category("Firewall")]
      public String FirewallType {
        get {
          return _FirewallType;
        }
        set {
          _FirewallType = value;
          SetValue("Firewall Type", value);
        }
      }


      
      [Description("The user name to authenticate with the firewall.")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Category("Firewall")]
      [DisplayName("Firewall User")]
      public String FirewallUser {
        get {
          return _FirewallUser;
        }
        set {
          _FirewallUser = value;
          SetValue("Firewall User", value);
        }
      }


      
      /// <summary>
      /// One of several settings with an empty Category; its reset value in Clear and Remove is
      /// false.
      /// </summary>
      [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
      [DefaultValue(false)]
      [Category("")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Include Dual Table")]
      public bool IncludeDualTable {
        get {
          return _IncludeDualTable;
        }
        set {
          _IncludeDualTable = value;
          SetValue("Include Dual Table", value);
        }
      }


      
      /// <summary>
      /// Clear and Remove restore the text "255", matching DefaultValue, and no conversion to a
      /// number happens in this class.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Limit Key Size")]
      [DefaultValue("255")]
      [Description("The maximum length of a primary key column.")]
      [Category("")]
      public string LimitKeySize {
        get {
          return _LimitKeySize;
        }
        set {
          _LimitKeySize = value;
          SetValue("Limit Key Size", value);
        }
      }


      
      /// <summary>
      /// The Editor attribute names the UITypeEditor that designers use for this property.
      /// Assignment in code bypasses that editor and stores the text as given.
      /// </summary>
      [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
      [DisplayName("Location")]
      [Category("Schema")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
      public String Location {
        get {
          return _Location;
        }
        set {
          _Location = value;
          SetValue("Location", value);
        }
      }


      
      /// <summary>
      /// Same pattern as Location, with its own editor type. The value is a path string that this
      /// class neither checks nor resolves.
      /// </summary>
      [Description("A path to the log file.")]
      [RefreshProperties(RefreshProperties.All)]
      [Editor(typeof(FileSelector), typeof(UITypeEditor))]
      [DefaultValue("")]
      [Category("Logging")]
      [DisplayName("Logfile")]
      public String Logfile {
        get {
          return _Logfile;
        }
        set {
          _Logfile = value;
          SetValue("Logfile", value);
        }
      }


      
      [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
      [DefaultValue(false)]
      [Category("")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Map To Int")]
      public bool MapToInt {
        get {
          return _MapToInt;
        }
        set {
          _MapToInt = value;
          SetValue("Map To Int", value);
        }
      }


      
      /// <summary>
      /// The default is the text "-1", restored by Clear and Remove. It stays a string here; any
      /// numeric meaning is applied outside this class.
      /// </summary>
      [Category("")]
      [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Map To Long Varchar")]
      [DefaultValue("-1")]
      public string MapToLongVarchar {
        get {
          return _MapToLongVarchar;
        }
        set {
          _MapToLongVarchar = value;
          SetValue("Map To Long Varchar", value);
        }
      }


      
      /// <summary>
      /// One of the two bool settings whose default is true instead of false, ProxyAutoDetect being
      /// the other. Clear and Remove both set it back to true, so removing "Map To WVarchar" turns
      /// it on again.
      /// </summary>
      [DefaultValue(true)]
      [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
      [DisplayName("Map To WVarchar")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("")]
      public bool MapToWVarchar {
        get {
          return _MapToWVarchar;
        }
        set {
          _MapToWVarchar = value;
          SetValue("Map To WVarchar", value);
        }
      }


      
      /// <summary>
      /// The text "16000" is the default in DefaultValue, Clear and Remove alike.
      /// </summary>
      [DefaultValue("16000")]
      [Description("The maximum column size.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("")]
      [DisplayName("Maximum Column Size")]
      public string MaximumColumnSize {
        get {
          return _MaximumColumnSize;
        }
        set {
          _MaximumColumnSize = value;
          SetValue("Maximum Column Size", value);
        }
      }


      
      /// <summary>
      /// Accepts text with units such as "10MB" because it is never converted here. The reset value
      /// is "".
      /// </summary>
      [DisplayName("Max Log File Size")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
      [DefaultValue("")]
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


      
      [DefaultValue("")]
      [Description("The OAuth callback URL to return to when authenticating. Set this property to the App Domain or Site URL property on Facebook.")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("OAuth Callback URL")]
      [Category("OAuth")]
      public String OAuthCallbackURL {
        get {
          return _OAuthCallbackURL;
        }
        set {
          _OAuthCallbackURL = value;
          SetValue("OAuth Callback URL", value);
        }
      }


      
      /// <summary>
      /// Plain text setting with "" as its reset value; no format check is made.
      /// </summary>
      [DisplayName("OAuth Client Id")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("OAuth")]
      [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
      [DefaultValue("")]
      public String OAuthClientId {
        get {
          return _OAuthClientId;
        }
        set {
          _OAuthClientId = value;
          SetValue("OAuth Client Id", value);
        }
      }


      
      /// <summary>
      /// Unlike FirewallPassword and ProxyPassword, this carries no PasswordPropertyText attribute,
      /// so designers show the value unmasked.
      /// </summary>
      [DefaultValue("")]
      [DisplayName("OAuth Client Secret")]
      [Category("OAuth")]
      [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
      [RefreshProperties(RefreshProperties.All)]
      public String OAuthClientSecret {
        get {
          return _OAuthClientSecret;
        }
        set {
          _OAuthClientSecret = value;
          SetValue("OAuth Client Secret", value);
        }
      }


      
      /// <summary>
      /// GetDefaultConnectionString reads this field, so the fallback text reflects whatever
      /// Offline holds at the moment an empty connection string is assigned.
      /// </summary>
      [DefaultValue(false)]
      [DisplayName("Offline")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Use offline mode to get the data from the cache instead of the live source.")]
      [Category("Caching")]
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
      /// Stored as one string. Any key=value pairs written inside it are not split, matched or
      /// validated by this class.
      /// </summary>
      [DefaultValue("")]
      [Category("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
      [DisplayName("Other")]
      public String Other {
        get {
          return _Other;
        }
        set {
          _Other = value;
          SetValue("Other", value);
        }
      }


      
      /// <summary>
      /// Clear and Remove restore "All", the same as DefaultValue.
      /// </summary>
      [DefaultValue("All")]
      [Description("The permissions to use when authenticating to Facebook.")]
      [DisplayName("Permissions")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Authentication")]
      public String Permissions {
        get {
          return _Permissions;
        }
        set {
          _Permissions = value;
          SetValue("Permissions", value);
        }
      }


      
      /// <summary>
      /// Clear and Remove reset this to the empty string. Like FirewallType, the candidate list
      /// limits only what designers offer, not what the setter accepts.
      /// </summary>
      [DisplayName("Proxy Auth Scheme")]
      [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
      [Category("Proxy")]
      [TypeConverter(typeof(FacebookConnectionStringBuilderConverter))]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Description("The proxy server authorization scheme (default: BASIC).")]
      public String ProxyAuthScheme {
        get {
          return _ProxyAuthScheme;
        }
        set {
          _ProxyAuthScheme = value;
          SetValue("Proxy Auth Scheme", value);
        }
      }


      
      /// <summary>
      /// Its default is true, so a fresh builder reports true even though the key is not stored in
      /// the base dictionary until it is assigned.
      /// </summary>
      [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
      [DisplayName("Proxy Auto Detect")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(true)]
      [Category("Proxy")]
      public bool ProxyAutoDetect {
        get {
          return _ProxyAutoDetect;
        }
        set {
          _ProxyAutoDetect = value;
          SetValue("Proxy Auto Detect", value);
        }
      }


      
      /// <summary>
      /// Masked in designers like FirewallPassword, but still written as plain text into the base
      /// dictionary.
      /// </summary>
      [DisplayName("Proxy Password")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Description("A password, if authenticating with a proxy server.")]
      [Category("Proxy")]
      [PasswordPropertyText(true)]
      public String ProxyPassword {
        get {
          return _ProxyPassword;
        }
        set {
          _ProxyPassword = value;
          SetValue("Proxy Password", value);
        }
      }


      
      /// <summary>
      /// Port text with "" as its reset value; no number is parsed here.
      /// </summary>
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The TCP port for the proxy ProxyServer (default: 80).")]
      [DisplayName("Proxy Port")]
      [Category("Proxy")]
      public String ProxyPort {
        get {
          return _ProxyPort;
        }
        set {
          _ProxyPort = value;
          SetValue("Proxy Port", value);
        }
      }


      
      [Category("Proxy")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
      [DisplayName("Proxy Server")]
      [DefaultValue("")]
      public String ProxyServer {
        get {
          return _ProxyServer;
        }
        set {
          _ProxyServer = value;
          SetValue("Proxy Server", value);
        }
      }


      
      /// <summary>
      /// The reset value is "", and any text is accepted whether or not it appears in the candidate
      /// list.
      /// </summary>
      [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
      [DefaultValue("")]
      [DisplayName("Proxy SSL Type")]
      [Category("Proxy")]
      [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
      [TypeConverter(typeof(FacebookConnectionStringBuilderConverter))]
      [RefreshProperties(RefreshProperties.All)]
      public String ProxySSLType {
        get {
          return _ProxySSLType;
        }
        set {
          _ProxySSLType = value;
          SetValue("Proxy SSL Type", value);
        }
      }


      
      [DisplayName("Proxy User")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A user name, if authentication is to be used for the proxy.")]
      [Category("Proxy")]
      public String ProxyUser {
        get {
          return _ProxyUser;
        }
        set {
          _ProxyUser = value;
          SetValue("Proxy User", value);
        }
      }


      
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("")]
      [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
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


      
      /// <summary>
      /// A duration in seconds kept as text. Clear and Remove reset it to "", and no numeric check
      /// is made.
      /// </summary>
      [DefaultValue("")]
      [Category("Caching")]
      [DisplayName("Query Cache")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
      public String QueryCache {
        get {
          return _QueryCache;
        }
        set {
          _QueryCache = value;
          SetValue("Query Cache", value);
        }
      }


      
      /// <summary>
      /// The stored key is "Readonly". Because TryGetValue and TrySetValue strip whitespace, "Read
      /// Only" becomes "ReadOnly" and matches "readonly". Remove compares without stripping,
      /// though, so Remove("Read Only") returns false.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Readonly")]
      [DefaultValue(false)]
      [Category("")]
      [Description("You can use this property to enforce read-only access to Facebook from the provider.")]
      public bool Readonly {
        get {
          return _Readonly;
        }
        set {
          _Readonly = value;
          SetValue("Readonly", value);
        }
      }


      
      [DefaultValue("")]
      [Description("The runtime key used for licensing.")]
      [Category("")]
      [DisplayName("RTK")]
      [RefreshProperties(RefreshProperties.All)]
      public String RTK {
        get {
          String value = _RTK;
          return value;
        }
        set {
          _RTK = value;
          SetValue("RTK", value);
        }
      }


      
      [DisplayName("Search Terms")]
      [DefaultValue("")]
      [Description("Default SearchTerms if none are specified. Used for some tables, such as Users, where SearchTerms may be specified.")]
      [Category("Misc")]
      [RefreshProperties(RefreshProperties.All)]
      public String SearchTerms {
        get {
          return _SearchTerms;
        }
        set {
          _SearchTerms = value;
          SetValue("Search Terms", value);
        }
      }


      
      /// <summary>
      /// The multiline editor lets designers enter text with line breaks. The value, such as a PEM
      /// block, is stored as one string exactly as given.
      /// </summary>
      [Category("")]
      [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
      [Description("The certificate to be accepted from the server when connecting using SSL.")]
      [DefaultValue("")]
      [DisplayName("SSL Cert")]
      [RefreshProperties(RefreshProperties.All)]
      public String SSLCert {
        get {
          return _SSLCert;
        }
        set {
          _SSLCert = value;
          SetValue("SSL Cert", value);
        }
      }


      
      /// <summary>
      /// The comma-separated list is kept as a single string and is not split or checked in this
      /// class.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [DisplayName("Tables")]
      [Category("Schema")]
      [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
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
      /// Plain text default target with "" as its reset value.
      /// </summary>
      [DisplayName("Target")]
      [Category("Misc")]
      [DefaultValue("")]
      [Description("A default target if none is specified. Used for some tables, such as Comments, where a target may be specified.")]
      [RefreshProperties(RefreshProperties.All)]
      public String Target {
        get {
          return _Target;
        }
        set {
          _Target = value;
          SetValue("Target", value);
        }
      }


      
      /// <summary>
      /// The text "60" is the default in DefaultValue, Clear and Remove. A key written as "Time
      /// Out" also reaches this setting, because whitespace is stripped before matching.
      /// </summary>
      [DefaultValue("60")]
      [DisplayName("Timeout")]
      [Category("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
      public String Timeout {
        get {
          return _Timeout;
        }
        set {
          _Timeout = value;
          SetValue("Timeout", value);
        }
      }


      
      /// <summary>
      /// Bool setting reset to false by Clear and Remove.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
      [DefaultValue(false)]
      [DisplayName("Upper Case Identifiers")]
      [Category("")]
      public bool UpperCaseIdentifiers {
        get {
          return _UpperCaseIdentifiers;
        }
        set {
          _UpperCaseIdentifiers = value;
          SetValue("Upper Case Identifiers", value);
        }
      }


      
      /// <summary>
      /// The level is text, default "1", and is not parsed or range-checked here.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("1")]
      [Category("Logging")]
      [DisplayName("Verbosity")]
      [Description("The verbosity level that determines the amount of detail included in the log file.")]
      public string Verbosity {
        get {
          return _Verbosity;
        }
        set {
          _Verbosity = value;
          SetValue("Verbosity", value);
        }
      }


      
      /// <summary>
      /// This is the class's DefaultProperty. Clear and Remove restore "2.5".
      /// </summary>
      [Description("The Facebook Graph API version to use.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Authentication")]
      [DefaultValue("2.5")]
      [DisplayName("Version")]
      public String Version {
        get {
          return _Version;
        }
        set {
          _Version = value;
          SetValue("Version", value);
        }
      }

      /// <summary>
      /// Key lookup ignores spaces and case: this["auto cache"], this["AutoCache"] and this["AUTO
      /// CACHE"] all reach AutoCache. An unknown key throws an ArgumentException instead of
      /// returning null.
      /// </summary>
      public override object this[string key] {
        get {
          object value = null;
          // Reads consult only the typed settings. A key stored in UndocumentedProperties is not
          // found here, so reading it back through the indexer throws.
          if (TryGetValue(key, out value))
            return value;
          throw InvalidKeyword(key);
        }
        set {
          // A false result means the key matched neither a typed setting nor an entry in the
          // provider list. The exception message quotes the key as the caller wrote it, since only
          // TrySetValue's own copy is normalized.
          if (!TrySetValue(key, value))
            throw InvalidKeyword(key);
        }
      }

      /// <summary>
      /// Restores every typed field to the same value as its DefaultValue attribute and as the
      /// matching branch in Remove. When a default changes, it must change in all three places to
      /// keep the designer, Clear and Remove consistent. The base dictionary is cleared as well.
      /// </summary>
      public override void Clear() {
        // The defaults below are set only in the fields and are not written back through SetValue.
        // After Clear, ConnectionString therefore reads "", while every getter returns its
        // default.
        base.Clear();
        _AggregateFormat = "JSON";
        _AuthenticateAsPage = "";
        _AutoCache = false;
        _CacheConnection = "";
        _CacheLocation = "";
        _CacheMetadata = false;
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
        _OAuthCallbackURL = "";
        _OAuthClientId = "";
        _OAuthClientSecret = "";
        _Offline = false;
        _Other = "";
        _Permissions = "All";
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
        _RTK = "";
        _SearchTerms = "";
        _SSLCert = "";
        _Tables = "";
        _Target = "";
        _Timeout = "60";
        _UpperCaseIdentifiers = false;
        _Verbosity = "1";
        _Version = "2.5";
	
        // Drops every undocumented value; UndocumentedProperties creates a new empty dictionary on
        // its next access. The cached provider list is kept.
        _undocumentedProperties = null;
      }

      public override ICollection Keys {
        get {
          // Built once per instance on first access. The order of the Add calls sets the order in
          // which callers enumerate the keys.
          if (_validKeyWords == null) {
            List<string> temp = new List<string>();
            temp.Add("Aggregate Format");
                    temp.Add("Authenticate As Page");
                    temp.Add("Auto Cache");
                    temp.Add("Cache Connection");
                    temp.Add("Cache Location");
                    temp.Add("Cache Metadata");
                    temp.Add("Firewall Password");
                    temp.Add("Firewall Port");
                    temp.Add("Firewall Server");
                    temp.Add("Firewall Type");
                    temp.Add("Firewall User");
                    temp.Add("Include Dual Table");
                    temp.Add("Limit Key Size");
                    temp.Add("Location");
                    temp.Add("Logfile");
                    temp.Add("Map To Int");
                    temp.Add("Map To Long Varchar");
                    temp.Add("Map To WVarchar");
                    temp.Add("Maximum Column Size");
                    temp.Add("Max Log File Size");
                    temp.Add("OAuth Callback URL");
                    temp.Add("OAuth Client Id");
                    temp.Add("OAuth Client Secret");
                    temp.Add("Offline");
                    temp.Add("Other");
                    temp.Add("Permissions");
                    temp.Add("Proxy Auth Scheme");
                    temp.Add("Proxy Auto Detect");
                    temp.Add("Proxy Password");
                    temp.Add("Proxy Port");
                    temp.Add("Proxy Server");
                    temp.Add("Proxy SSL Type");
                    temp.Add("Proxy User");
                    temp.Add("Pseudo Columns");
                    temp.Add("Query Cache");
                    temp.Add("Readonly");
                    temp.Add("RTK");
                    temp.Add("Search Terms");
                    temp.Add("SSL Cert");
                    temp.Add("Tables");
                    temp.Add("Target");
                    temp.Add("Timeout");
                    temp.Add("Upper Case Identifiers");
                    temp.Add("Verbosity");
                    temp.Add("Version");
            // Wrapping a copy in a ReadOnlyCollection means callers cannot add or remove keywords
            // through the returned collection.
            _validKeyWords = new ReadOnlyCollection<String>(temp.ToArray());
          }
          // The full list is returned whether or not each key has a stored value, unlike the base
          // dictionary contents. Keys accepted through the provider list are not included.
          ICollection collection = _validKeyWords;
          return collection;
        }
      }

      /// <summary>
      /// Matches only the spaced display name, without case but also without stripping whitespace,
      /// so Remove("timeout") works while Remove("AggregateFormat") returns false. Each branch
      /// resets its field only when base.Remove succeeds, meaning the key was actually stored.
      /// </summary>
      public override bool Remove(string key) {
        // If the name matches but base.Remove finds nothing, the && fails, the field keeps its
        // current value, and the later branches are tried and also fail, ending in false.
        if (0 == _comparer.Compare(key, "Aggregate Format") && base.Remove(key)) {
  	       _AggregateFormat = "JSON";
          return true;
        }
        if (0 == _comparer.Compare(key, "Authenticate As Page") && base.Remove(key)) {
  	       _AuthenticateAsPage = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Auto Cache") && base.Remove(key)) {
  	       _AutoCache = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "Cache Connection") && base.Remove(key)) {
  	       _CacheConnection = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Cache Location") && base.Remove(key)) {
  	       _CacheLocation = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Cache Metadata") && base.Remove(key)) {
  	       _CacheMetadata = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "Firewall Password") && base.Remove(key)) {
  	       _FirewallPassword = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Firewall Port") && base.Remove(key)) {
  	       _FirewallPort = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Firewall Server") && base.Remove(key)) {
  	       _FirewallServer = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Firewall Type") && base.Remove(key)) {
  	       _FirewallType = "NONE";
          return true;
        }
        if (0 == _comparer.Compare(key, "Firewall User") && base.Remove(key)) {
  	       _FirewallUser = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Include Dual Table") && base.Remove(key)) {
  	       _IncludeDualTable = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "Limit Key Size") && base.Remove(key)) {
  	       _LimitKeySize = "255";
          return true;
        }
        if (0 == _comparer.Compare(key, "Location") && base.Remove(key)) {
  	       _Location = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Logfile") && base.Remove(key)) {
  	       _Logfile = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Map To Int") && base.Remove(key)) {
  	       _MapToInt = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "Map To Long Varchar") && base.Remove(key)) {
  	       _MapToLongVarchar = "-1";
          return true;
        }
        if (0 == _comparer.Compare(key, "Map To WVarchar") && base.Remove(key)) {
  	       _MapToWVarchar = true;
          return true;
        }
        if (0 == _comparer.Compare(key, "Maximum Column Size") && base.Remove(key)) {
  	       _MaximumColumnSize = "16000";
          return true;
        }
        if (0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key)) {
  	       _MaxLogFileSize = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "OAuth Callback URL") && base.Remove(key)) {
  	       _OAuthCallbackURL = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "OAuth Client Id") && base.Remove(key)) {
  	       _OAuthClientId = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "OAuth Client Secret") && base.Remove(key)) {
  	       _OAuthClientSecret = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Offline") && base.Remove(key)) {
  	       _Offline = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "Other") && base.Remove(key)) {
  	       _Other = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Permissions") && base.Remove(key)) {
  	       _Permissions = "All";
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy Auth Scheme") && base.Remove(key)) {
  	       _ProxyAuthScheme = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy Auto Detect") && base.Remove(key)) {
  	       _ProxyAutoDetect = true;
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy Password") && base.Remove(key)) {
  	       _ProxyPassword = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy Port") && base.Remove(key)) {
  	       _ProxyPort = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy Server") && base.Remove(key)) {
  	       _ProxyServer = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy SSL Type") && base.Remove(key)) {
  	       _ProxySSLType = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Proxy User") && base.Remove(key)) {
  	       _ProxyUser = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Pseudo Columns") && base.Remove(key)) {
  	       _PseudoColumns = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Query Cache") && base.Remove(key)) {
  	       _QueryCache = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Readonly") && base.Remove(key)) {
  	       _Readonly = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "RTK") && base.Remove(key)) {
  	       _RTK = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Search Terms") && base.Remove(key)) {
  	       _SearchTerms = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "SSL Cert") && base.Remove(key)) {
  	       _SSLCert = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Tables") && base.Remove(key)) {
  	       _Tables = "";
          return true;
        }
        if (0 == _comparer.Compare(key, "Target") && base.Remove(key)) {
  	       _Target = "";
          return true;
        }
        // Worked case: after Timeout = "30" the base dictionary holds "Timeout". Remove("TIMEOUT")
        // matches here and base.Remove finds the entry regardless of case, so _Timeout returns to
        // "60" and true is returned.
        if (0 == _comparer.Compare(key, "Timeout") && base.Remove(key)) {
  	       _Timeout = "60";
          return true;
        }
        if (0 == _comparer.Compare(key, "Upper Case Identifiers") && base.Remove(key)) {
  	       _UpperCaseIdentifiers = false;
          return true;
        }
        if (0 == _comparer.Compare(key, "Verbosity") && base.Remove(key)) {
  	       _Verbosity = "1";
          return true;
        }
        if (0 == _comparer.Compare(key, "Version") && base.Remove(key)) {
  	       _Version = "2.5";
          return true;
        }
        // Reached for unknown keys, for keys with no stored value, and for keys held in
        // UndocumentedProperties, which Remove never touches.
        return false;
      }

      
      /// <summary>
      /// Builds the exception without throwing it, so each caller decides where to throw. A key of
      /// "Foo Bar" yields the message "Keyword not supported: 'Foo Bar'".
      /// </summary>
      private Exception InvalidKeyword(string keyword) {
        return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
      }

      /// <summary>
      /// Writes through the base indexer, so this class's overridden indexer, with its key
      /// normalization and conversion, does not run a second time. Convert.ToString turns true into
      /// "True", and a null argument into "".
      /// </summary>
      private void SetValue(string key, object value) {
        base[key] = Convert.ToString(value);
      }

      
      /// <summary>
      /// Strips all whitespace from the key and then compares it, ignoring case, against each
      /// setting's compact name. For example, "Cache  Metadata" becomes "CacheMetadata" and matches
      /// "cachemetadata". Bool settings come back as boxed bools and string settings as their field
      /// text.
      /// </summary>
      public override bool TryGetValue(string key, out object value) {
        // A null key makes Regex.Replace throw ArgumentNullException before any comparison. Tabs
        // and line breaks are removed along with spaces because \s covers them.
        key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", String.Empty); // removing all white-space from given key
      	// The out parameter is given a value before the first test so that the false path at the
      	// end returns null.
      	value = null;
        if (0 == _comparer.Compare(key, "aggregateformat")) {
          value = AggregateFormat;
          return true;
        }
        if (0 == _comparer.Compare(key, "authenticateaspage")) {
          value = AuthenticateAsPage;
          return true;
        }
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
        if (0 == _comparer.Compare(key, "includedualtable")) {
          value = IncludeDualTable;
          return true;
        }
        if (0 == _comparer.Compare(key, "limitkeysize")) {
          value = LimitKeySize;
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
        if (0 == _comparer.Compare(key, "maptoint")) {
          value = MapToInt;
          return true;
        }
        if (0 == _comparer.Compare(key, "maptolongvarchar")) {
          value = MapToLongVarchar;
          return true;
        }
        if (0 == _comparer.Compare(key, "maptowvarchar")) {
          value = MapToWVarchar;
          return true;
        }
        if (0 == _comparer.Compare(key, "maximumcolumnsize")) {
          value = MaximumColumnSize;
          return true;
        }
        if (0 == _comparer.Compare(key, "maxlogfilesize")) {
          value = MaxLogFileSize;
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthcallbackurl")) {
          value = OAuthCallbackURL;
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthclientid")) {
          value = OAuthClientId;
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthclientsecret")) {
          value = OAuthClientSecret;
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
        if (0 == _comparer.Compare(key, "permissions")) {
          value = Permissions;
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyauthscheme")) {
          value = ProxyAuthScheme;
          return true;
        }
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
        if (0 == _comparer.Compare(key, "pseudocolumns")) {
          value = PseudoColumns;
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
        if (0 == _comparer.Compare(key, "rtk")) {
          value = RTK;
          return true;
        }
        if (0 == _comparer.Compare(key, "searchterms")) {
          value = SearchTerms;
          return true;
        }
        if (0 == _comparer.Compare(key, "sslcert")) {
          value = SSLCert;
          return true;
        }
        if (0 == _comparer.Compare(key, "tables")) {
          value = Tables;
          return true;
        }
        if (0 == _comparer.Compare(key, "target")) {
          value = Target;
          return true;
        }
        if (0 == _comparer.Compare(key, "timeout")) {
          value = Timeout;
          return true;
        }
        if (0 == _comparer.Compare(key, "uppercaseidentifiers")) {
          value = UpperCaseIdentifiers;
          return true;
        }
        if (0 == _comparer.Compare(key, "verbosity")) {
          value = Verbosity;
          return true;
        }
        if (0 == _comparer.Compare(key, "version")) {
          value = Version;
          return true;
        }
        // Undocumented keys are not consulted here, so they read as not found.
        return false;
      }


    /// <summary>
    /// Lazily creates the dictionary that TrySetValue fills. It uses the default case-sensitive
    /// string comparison, so lookups must use the normalized form, for example
    /// "cachecommandtimeout", and not "CacheCommandTimeout".
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
        get
        {
            if (null == _undocumentedProperties)
            {
                _undocumentedProperties = new Dictionary<string, string>();
            }
            return _undocumentedProperties;
        }
    }

    /// <summary>
    /// Combines the built-in key list with the comma-separated keys from the driver's
    /// "UndocumentedProperties" setting, normalizing each added key to the same lowercase,
    /// space-free form that TrySetValue looks up.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList
    {
        get
        {
            if (null == _providerUndocumentedPropertyList)
            {
                // Starts from a fresh list on every build, so appending the driver keys never
                // changes the list that another instance uses.
                _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

                // Read only on first access for this instance. A later change to the setting is
                // not seen until a new builder is created.
                string properties = DriverSettings.Current.GetValue("UndocumentedProperties");

                if (!String.IsNullOrEmpty(properties))
                {
                    // Empty pieces between commas are dropped. For example, " Foo Bar,,Baz "
                    // splits into " Foo Bar" and "Baz ".
                    string[] splitProperties = properties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string s in splitProperties)
                    {
                        // Continuing the example, the two pieces become "foobar" and "baz". A key
                        // that repeats a built-in entry is simply added twice, which does not
                        // change the result of Contains.
                        string sTemp = System.Text.RegularExpressions.Regex.Replace(s.ToLower(), @"\s+", String.Empty);
                        _providerUndocumentedPropertyList.Add(sTemp);
                    }
                }

            }
            return _providerUndocumentedPropertyList;
        }
    }
    /// <summary>
    /// Every entry is already lowercase and free of whitespace, because List.Contains compares
    /// exactly against the normalized key that TrySetValue builds.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList()
	{
		return new List<string>(new string[] {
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
	}

      /// <summary>
      /// Typed settings are tried first and the provider list last, so a key that names a typed
      /// setting always goes to that setting. String settings receive Convert.ToString(value),
      /// which turns a null object into "". Bool settings receive Convert.ToBoolean(value), which
      /// maps null to false.
      /// </summary>
      private bool TrySetValue(string key, object value) {
        // Lowercasing is needed only for the final provider-list lookup, because the typed
        // comparisons already ignore case.
        key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant(); // removing all white-space from given key
        if (0 == _comparer.Compare(key, "aggregateformat")) {
          AggregateFormat = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "authenticateaspage")) {
          AuthenticateAsPage = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "autocache")) {
          // Convert.ToBoolean accepts the text "true" or "False" in any case and numeric types,
          // where non-zero means true. A string such as "1" or "yes" throws FormatException, which
          // propagates out of the indexer.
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
        if (0 == _comparer.Compare(key, "includedualtable")) {
          IncludeDualTable = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "limitkeysize")) {
          LimitKeySize = Convert.ToString(value);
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
        if (0 == _comparer.Compare(key, "maptoint")) {
          MapToInt = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "maptolongvarchar")) {
          MapToLongVarchar = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "maptowvarchar")) {
          MapToWVarchar = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "maximumcolumnsize")) {
          MaximumColumnSize = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "maxlogfilesize")) {
          MaxLogFileSize = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthcallbackurl")) {
          OAuthCallbackURL = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthclientid")) {
          OAuthClientId = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "oauthclientsecret")) {
          OAuthClientSecret = Convert.ToString(value);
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
        if (0 == _comparer.Compare(key, "permissions")) {
          Permissions = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyauthscheme")) {
          ProxyAuthScheme = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "proxyautodetect")) {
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
        if (0 == _comparer.Compare(key, "pseudocolumns")) {
          PseudoColumns = Convert.ToString(value);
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
        if (0 == _comparer.Compare(key, "rtk")) {
          RTK = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "searchterms")) {
          SearchTerms = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "sslcert")) {
          SSLCert = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "tables")) {
          Tables = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "target")) {
          Target = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "timeout")) {
          Timeout = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "uppercaseidentifiers")) {
          UpperCaseIdentifiers = Convert.ToBoolean(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "verbosity")) {
          Verbosity = Convert.ToString(value);
          return true;
        }
        if (0 == _comparer.Compare(key, "version")) {
          Version = Convert.ToString(value);
          return true;
        }
        
        // The stripped key is lowercased, like every entry in the list, before it is looked up. A
        // match is stored only in UndocumentedProperties and never reaches
        // base[key], so it does not appear in the rebuilt ConnectionString.
        if (ProviderUndocumentedPropertyList.Contains(key))
        {
            // Last write wins. "Cache Command Timeout" and "cachecommandtimeout" both land on the
            // same entry, "cachecommandtimeout".
            UndocumentedProperties[key] = Convert.ToString(value);
            return true;
        }
        // The indexer turns this false into the "Keyword not supported" ArgumentException.
        return false;
      }

			#endregion
    }
}
