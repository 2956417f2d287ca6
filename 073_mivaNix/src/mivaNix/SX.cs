/*
 * Holds the settings of an OData ODBC connection as typed properties on top of the standard
 * DbConnectionStringBuilder keyword dictionary. Each property setter writes its backing field and
 * then stores the value, converted to text, under a spaced keyword such as "Auth Scheme", so the
 * field and the dictionary entry stay in step. Clear puts every field back to its default and
 * empties the dictionary. Remove does the same for one keyword, and Keys lists the 58 supported
 * keywords. The constructor needs its comparer in place before it loads any string. Two lazily
 * built collections hold extra and undocumented settings.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace mivaNix {
    /// <summary>Connection string of the ODBC Driver for OData.</summary>
    [DefaultProperty("Url")]
    [TypeConverter(typeof(Sf))]
    internal partial class SX : System.Data.Common.DbConnectionStringBuilder {

        /// <summary>
        /// Backing fields for the 58 public properties, one per keyword in Keys. Flags are typed
        /// bool. Every other setting, numeric ones included, is kept as the raw string the caller
        /// supplied, so nothing here parses or range-checks a port, size or timeout. Clear gives
        /// each field its default, and Remove restores one of them.
        /// </summary>
        string authScheme;
        bool autoCache;

        string cacheConnection;
        string cacheLocation;
        bool cacheMetadata;
        bool continueOnError;
        string customHeaders;
        string customUrlParams;
        string dataFormat;
        string firewallPassword;
        string firewallPort;
        string firewallServer;
        string firewallType;
        string firewallUser;
        bool includeDualTable;
        string initiateOAuth;
        string kerberosSPN;
        /// <summary>
        /// Kept as text with a default of "255"; the string is stored as given and never converted
        /// to a number in this class.
        /// </summary>
        string limitKeySize;
        string location;
        string logfile;
        bool mapToInt;
        string mapToLongVarchar;
        bool mapToWVarchar;
        string maxColumnWidth;
        string maxLogFileSize;
        string oAuthAccessTokenURL;
        string oAuthAuthorizationURL;
        string oAuthCallbackURL;
        string oAuthClientId;
        string oAuthClientSecret;
        string oAuthParams;
        string oAuthRequestTokenURL;
        string oAuthSettingsLocation;
        string oAuthVersion;
        string oDataVersion;
        bool offline;
        string other;
        string password;
        string proxyAuthScheme;
        bool proxyAutoDetect;
        string proxyPassword;
        string proxyPort;
        string proxyServer;
        string proxySSLType;
        string proxyUser;
        string pseudoColumns;
        string queryCache;
        /// <summary>
        /// Backs the Readonly property and the "Readonly" keyword. The name differs from the
        /// property because readonly is a reserved word in C#.
        /// </summary>
        bool readonlyAccess;
        string rtk;
        string sslCert;
        string tables;
        /// <summary>
        /// Seconds as text, default "60", stored exactly as given. "abc" would be accepted here
        /// just as "30" would.
        /// </summary>
        string timeout;
        bool upperCaseIdentifiers;
        string url;
        string useETags;
        string useIdUrl;
        string user;
        string verbosity;
        /// <summary>
        /// Cached, read-only list of keywords returned by Keys. The constructor sets it to null,
        /// and Keys fills it on first use. Clear does not reset it because the keyword set never
        /// changes.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<string> keys;
        /// <summary>
        /// Case-insensitive ordinal comparer used by Remove to match a caller's keyword against the
        /// canonical spelling, so "timeout", "TIMEOUT" and "Timeout" all select the same branch.
        /// </summary>
        StringComparer keywordComparer;
        /// <summary>
        /// Extra name/value pairs handed out by GetAdditionalProperties. Clear sets it back to
        /// null, so the next call starts from a fresh empty dictionary.
        /// </summary>
        Dictionary<string, string> additionalProperties;
        /// <summary>
        /// Normalized names built once by GetUndocumentedProperties from a fixed default list plus
        /// configured entries. Clear does not reset it, so it keeps its contents for the life of
        /// the builder.
        /// </summary>
        List<string> undocumentedProperties;
        


    /// <summary>
    /// Delegates with an empty string, which LoadConnectionString replaces with the default
    /// connection string, so a new builder starts out as "Offline=False".
    /// </summary>
    public SX() : this("") {
    }

    /// <summary>
    /// The order of steps matters. The comparer must exist before anything can reach Remove. Clear
    /// must set the field defaults before DefaultConnectionString reads Offline. Only then is the
    /// connection string loaded.
    /// </summary>
    public SX(string connectionString) {
      // Forces Keys to build its list on first access instead of reusing one.
      keys = null;
      // Keywords are compared case-insensitively and without regard to culture, in line with how
      // connection-string keywords are usually treated.
      keywordComparer = StringComparer.OrdinalIgnoreCase;
      // Resets the base dictionary and gives every backing field its default before any input is
      // applied. Without this, the fields would hold null or false and DefaultConnectionString
      // would read an uninitialized Offline.
      Clear();
      // Applies either the caller's string or the default one through the base ConnectionString
      // setter.
      LoadConnectionString(connectionString);
    }

	  /// <summary>
	  /// Replaces the whole state of the builder. The base ConnectionString setter clears the
	  /// builder, which runs the Clear override here, and then passes each parsed keyword/value
	  /// pair through this class's indexer. Values that were set earlier but are absent from the
	  /// new string therefore fall back to their defaults.
	  /// </summary>
	  public void LoadConnectionString(string connStr) {
      // Null and "" are treated alike. Both lead to the default string instead of an empty
      // connection string.
      bool isEmpty = string.IsNullOrEmpty(connStr);
      if (isEmpty) {
        // An empty builder is still given one explicit entry. After Clear this yields
        // "Offline=False", which the indexer then records.
        this.ConnectionString = DefaultConnectionString();
      }
      else {
        // A malformed string or an unsupported keyword makes the base setter or the indexer throw,
        // and the exception propagates to the caller.
        this.ConnectionString = connStr;
      }
    }

    /// <summary>
    /// Builds the minimal string used when no connection string is supplied. It reads the current
    /// Offline property, so the result depends on state: true if Offline was set beforehand, false
    /// right after Clear.
    /// </summary>
    public string DefaultConnectionString() {
      // Formatting a bool gives "True" or "False", so the result is "Offline=False" or
      // "Offline=True" and never lower case.
      string connectionBuilder = string.Format("Offline={0}", Offline);
      return connectionBuilder;
    }


    /// <summary>How the client authenticates with the HTTP server.</summary>
    [DisplayName("Auth Scheme")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [TypeConverter(typeof(Sk))]
    [DefaultValue("NONE")]
    [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE.")]
    [Sm("NONE,NTLM,BASIC,DIGEST,NEGOTIATE,SHAREPOINTONLINE")]
    [SV]
    public string AuthScheme {
      // Returns only the backing field; the base dictionary is not consulted, so this reflects the
      // last value given to the setter, Clear or Remove.
      get {
        string authScheme = this.authScheme;
        return authScheme;
      }
      // Any string is stored as given, including values outside the listed schemes. The field is
      // written first and the dictionary entry second, so both hold the same setting once the
      // setter returns.
      set {
        this.authScheme = value;
        SetKeywordValue("Auth Scheme", value);
      }
    }

    /// <summary>Controls automatic caching of data.</summary>
    [DisplayName("Auto Cache")]
    [Description("The AutoCache property controls automatic caching of data.")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        bool autoCache = this.autoCache;
        return autoCache;
      }
      // The bool reaches the dictionary as text, so setting true stores "True" under "Auto Cache",
      // and the connection string then shows Auto Cache=True.
      set {
        this.autoCache = value;
        SetKeywordValue("Auto Cache", value);
      }
    }


    /// <summary>
    /// The value is itself a connection string. When the base builder writes it back out, a value
    /// containing separators such as ';' is quoted, so the outer string can still be parsed.
    /// </summary>
    [Category("Caching")]
    [Description("The connection string for the cache database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Connection")]
    public string CacheConnection {
      get {
        string cacheConnection = this.cacheConnection;
        return cacheConnection;
      }
      set {
        this.cacheConnection = value;
        SetKeywordValue("Cache Connection", value);
      }
    }

    /// <summary>The file path to the folder where the cached query results are stored.</summary>
    [Description("Specifies the path to the cache when caching to a file.")]
    [DisplayName("Cache Location")]
    [Category("Caching")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get {
        string cacheLocation = this.cacheLocation;
        return cacheLocation;
      }
      // An empty string is the default and is stored as "", the same as an unset location.
      set {
        this.cacheLocation = value;
        SetKeywordValue("Cache Location", value);
      }
    }

    /// <summary>Specifies whether or not  to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.</summary>
    [DefaultValue(false)]
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        bool cacheMetadata = this.cacheMetadata;
        return cacheMetadata;
      }
      // Like the other flags, false is stored as "False" instead of being left out, so explicitly
      // setting the default still adds the keyword to the connection string.
      set {
        this.cacheMetadata = value;
        SetKeywordValue("Cache Metadata", value);
      }
    }

    /// <summary>Specify whether execution continues if there is an error executing a request.</summary>
    [Description("Whether or not to continue after encountering an error on a batch request.")]
    [DisplayName("Continue On Error")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Misc")]
    public bool ContinueOnError {
      get {
        bool continueOnError = this.continueOnError;
        return continueOnError;
      }
      // Stored under "Continue On Error" with spaces; the spaced form is the keyword Remove and
      // Keys expect.
      set {
        this.continueOnError = value;
        SetKeywordValue("Continue On Error", value);
      }
    }

    /// <summary>Other headers as determined by the user.</summary>
    [Description("Other headers as determined by the user (optional).")]
    [DisplayName("Custom Headers")]
    [Category("Misc")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CustomHeaders {
      get {
        string customHeaders = this.customHeaders;
        return customHeaders;
      }
      // Setting null keeps null in the field, but Convert.ToString turns it into "" for the
      // dictionary. The property then reads null while the keyword holds an empty string.
      set {
        this.customHeaders = value;
        SetKeywordValue("Custom Headers", value);
      }
    }

    /// <summary>
    /// Default "" means no extra query string. The text is stored as given, with no encoding
    /// applied here.
    /// </summary>
    [DefaultValue("")]
    [Description("The custom query string to be included in the request.")]
    [Category("Misc")]
    [DisplayName("Custom Url Params")]
    [RefreshProperties(RefreshProperties.All)]
    public string CustomUrlParams {
      get {
        string customUrlParams = this.customUrlParams;
        return customUrlParams;
      }
      set {
        this.customUrlParams = value;
        SetKeywordValue("Custom Url Params", value);
      }
    }

    /// <summary>Specifies whether data is retrieved as ATOM or JSON. Accepted entries are: ATOM and JSON.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Data Format")]
    [Sm("ATOM,JSON")]
    [TypeConverter(typeof(Sk))]
    [Category("Misc")]
    [Description("The data format to retrieve data in. Select either ATOM or JSON.")]
    [RefreshProperties(RefreshProperties.All)]
    public string DataFormat {
      get {
        string dataFormat = this.dataFormat;
        return dataFormat;
      }
      // The default is "", which is neither of the two listed formats, so an empty value stands
      // for "not chosen" and not for ATOM or JSON.
      set {
        this.dataFormat = value;
        SetKeywordValue("Data Format", value);
      }
    }

    /// <summary>A password, if authentication is required to connect through a firewall. See also FirewallType.</summary>
    [Description("A password, if authentication is required to connect through a firewall.")]
    [PasswordPropertyText(true)]
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword {
      get {
        string firewallPassword = this.firewallPassword;
        return firewallPassword;
      }
      // The value goes into the same dictionary as every other keyword, so it appears in
      // ConnectionString like any other setting. The PasswordPropertyText attribute only masks it
      // in a property grid.
      set {
        this.firewallPassword = value;
        SetKeywordValue("Firewall Password", value);
      }
    }

    /// <summary>Specify the TCP port being used by the firewall.</summary>
    [DisplayName("Firewall Port")]
    [DefaultValue("")]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPort {
      get {
        string firewallPort = this.firewallPort;
        return firewallPort;
      }
      // Held as text with an empty default. A port such as "1080" is not converted or
      // range-checked here.
      set {
        this.firewallPort = value;
        SetKeywordValue("Firewall Port", value);
      }
    }

    /// <summary>Specify the name or IP address of a firewall.</summary>
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [DisplayName("Firewall Server")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string FirewallServer {
      get {
        string firewallServer = this.firewallServer;
        return firewallServer;
      }
      // Together with Firewall Type, Firewall Port, Firewall User and Firewall Password, this
      // makes up the firewall group. Each is stored independently, and nothing here checks that
      // they are consistent with each other.
      set {
        this.firewallServer = value;
        SetKeywordValue("Firewall Server", value);
      }
    }

    /// <summary>Specify the firewall type being used (NONE, TUNNEL, SOCKS4, or SOCKS5).</summary>
    [DisplayName("Firewall Type")]
    [Category("Firewall")]
    [Sm("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Description("The type of firewall to connect through.")]
    [DefaultValue("NONE")]
    [TypeConverter(typeof(Sk))]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get {
        string firewallType = this.firewallType;
        return firewallType;
      }
      // The default "NONE" is restored by both Clear and Remove, matching the DefaultValue
      // attribute.
      set {
        this.firewallType = value;
        SetKeywordValue("Firewall Type", value);
      }
    }

    /// <summary>A user name, if authentication is required to connect through a firewall. See also FirewallType.</summary>
    [Description("The user name to authenticate with the firewall.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    public string FirewallUser {
      get {
        string firewallUser = this.firewallUser;
        return firewallUser;
      }
      // Stored as given; an empty default means no firewall user.
      set {
        this.firewallUser = value;
        SetKeywordValue("Firewall User", value);
      }
    }

    /// <summary>
    /// An empty Category string places this property in no named group in a property grid. The
    /// keyword and backing field work like every other flag.
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DisplayName("Include Dual Table")]
    public bool IncludeDualTable {
      get {
        bool includeDualTable = this.includeDualTable;
        return includeDualTable;
      }
      set {
        this.includeDualTable = value;
        SetKeywordValue("Include Dual Table", value);
      }
    }

    /// <summary>Whether to obtain or refresh the OAuth access token when connecting. Accepted entries are OFF, GETANDREFRESH and REFRESH.</summary>
    [DefaultValue("OFF")]
    [Sm("OFF,GETANDREFRESH,REFRESH")]
    [TypeConverter(typeof(Sk))]
    [Category("OAuth")]
    [DisplayName("Initiate OAuth")]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [RefreshProperties(RefreshProperties.All)]
    public string InitiateOAuth {
      get {
        string initiateOAuth = this.initiateOAuth;
        return initiateOAuth;
      }
      // The default is "OFF". Note that the normalized name "initiateoauth" also appears in the
      // default undocumented list built by DefaultUndocumentedProperties.
      set {
        this.initiateOAuth = value;
        SetKeywordValue("Initiate OAuth", value);
      }
    }

    /// <summary>
    /// Has no summary comment; it is stored under "Kerberos SPN" with an empty default.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The service principal name for the Kerberos domain controller.")]
    [Category("Misc")]
    [DisplayName("Kerberos SPN")]
    [DefaultValue("")]
    public string KerberosSPN {
      get {
        string kerberosSPN = this.kerberosSPN;
        return kerberosSPN;
      }
      set {
        this.kerberosSPN = value;
        SetKeywordValue("Kerberos SPN", value);
      }
    }

    /// <summary>You can use this property to limit the maximum length of a primary key column.</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("255")]
    [DisplayName("Limit Key Size")]
    [Description("The maximum length of a primary key column.")]
    [Category("")]
    public string LimitKeySize {
      get {
        string limitKeySize = this.limitKeySize;
        return limitKeySize;
      }
      // Stored as text, so "255" and " 255 " are distinct values as far as this class is
      // concerned.
      set {
        this.limitKeySize = value;
        SetKeywordValue("Limit Key Size", value);
      }
    }

    /// <summary>
    /// A directory path with an editor attribute for design-time use. The setter itself does not
    /// check that the path exists.
    /// </summary>
    [DefaultValue("")]
    [Category("Schema")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DisplayName("Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(Sb), typeof(UITypeEditor))]
    public string Location {
      get {
        string location = this.location;
        return location;
      }
      set {
        this.location = value;
        SetKeywordValue("Location", value);
      }
    }

    /// <summary>Specifies the filepath to a log file.</summary>
    [DefaultValue("")]
    [Editor(typeof(SA), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A path to the log file.")]
    [DisplayName("Logfile")]
    [Category("Logging")]
    public string Logfile {
      get {
        string logfile = this.logfile;
        return logfile;
      }
      // The path is stored unchanged; no file is opened or created by this property.
      set {
        this.logfile = value;
        SetKeywordValue("Logfile", value);
      }
    }

    /// <summary>You can use this property to control whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [Category("")]
    [DisplayName("Map To Int")]
    public bool MapToInt {
      get {
        bool mapToInt = this.mapToInt;
        return mapToInt;
      }
      // The default false is stored as "False" only once the property is set; until then the
      // keyword is absent from the dictionary.
      set {
        this.mapToInt = value;
        SetKeywordValue("Map To Int", value);
      }
    }

    /// <summary>You can use this property to control whether or not a column is returned as SQL_LONGVARCHAR.</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [Category("")]
    [DisplayName("Map To Long Varchar")]
    public string MapToLongVarchar {
      get {
        string mapToLongVarchar = this.mapToLongVarchar;
        return mapToLongVarchar;
      }
      // The default is the text "-1", kept as a string like the other numeric-looking settings.
      set {
        this.mapToLongVarchar = value;
        SetKeywordValue("Map To Long Varchar", value);
      }
    }

    /// <summary>You can use this property to control whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.</summary>
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [Category("")]
    public bool MapToWVarchar {
      get {
        bool mapToWVarchar = this.mapToWVarchar;
        return mapToWVarchar;
      }
      // One of only two flags whose default is true; Clear and Remove both restore true, not
      // false.
      set {
        this.mapToWVarchar = value;
        SetKeywordValue("Map To WVarchar", value);
      }
    }

    /// <summary>You can use this property to control the maximum column size.</summary>
    [DefaultValue("16000")]
    [Category("")]
    [Description("The maximum column size.")]
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxColumnWidth {
      get {
        string maxColumnWidth = this.maxColumnWidth;
        return maxColumnWidth;
      }
      // The keyword is "Maximum Column Size", not a spaced form of the property name. Remove and
      // Keys use that same spelling, so any rename must change all three places together.
      set {
        this.maxColumnWidth = value;
        SetKeywordValue("Maximum Column Size", value);
      }
    }

    /// <summary>A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.</summary>
    [Category("Logging")]
    [DefaultValue("")]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Max Log File Size")]
    public string MaxLogFileSize {
      get {
        string maxLogFileSize = this.maxLogFileSize;
        return maxLogFileSize;
      }
      // Free text such as "10MB" is accepted as is; units are not parsed here.
      set {
        this.maxLogFileSize = value;
        SetKeywordValue("Max Log File Size", value);
      }
    }

    /// <summary>The URL to retrieve the OAuth access token from.</summary>
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The URL to retrieve the OAuth access token from.")]
    [DisplayName("OAuth Access Token URL")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthAccessTokenURL {
      get {
        string oAuthAccessTokenURL = this.oAuthAccessTokenURL;
        return oAuthAccessTokenURL;
      }
      // Part of the OAuth group. Each OAuth URL is stored independently, with an empty default.
      set {
        this.oAuthAccessTokenURL = value;
        SetKeywordValue("OAuth Access Token URL", value);
      }
    }

    /// <summary>The authorization URL for the OAuth service.</summary>
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("The authorization URL for the OAuth service.")]
    [DisplayName("OAuth Authorization URL")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthAuthorizationURL {
      get {
        string oAuthAuthorizationURL = this.oAuthAuthorizationURL;
        return oAuthAuthorizationURL;
      }
      set {
        this.oAuthAuthorizationURL = value;
        SetKeywordValue("OAuth Authorization URL", value);
      }
    }

    /// <summary>The OAuth callback URL to return to when authenticating.</summary>
    [Description("The OAuth callback URL to return to when authenticating.")]
    [DisplayName("OAuth Callback URL")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [SV]
    [DefaultValue("")]
    public string OAuthCallbackURL {
      get {
        string oAuthCallbackURL = this.oAuthCallbackURL;
        return oAuthCallbackURL;
      }
      set {
        this.oAuthCallbackURL = value;
        SetKeywordValue("OAuth Callback URL", value);
      }
    }

    /// <summary>The client Id assigned when you register your application with an OAuth authorization server.</summary>
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Client Id")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    public string OAuthClientId {
      get {
        string oAuthClientId = this.oAuthClientId;
        return oAuthClientId;
      }
      // Stored under "OAuth Client Id"; the casing of "Id" doesn't matter to Remove, which
      // compares keywords case-insensitively.
      set {
        this.oAuthClientId = value;
        SetKeywordValue("OAuth Client Id", value);
      }
    }

    /// <summary>The client secret assigned when you register your application with an OAuth authorization server.</summary>
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DisplayName("OAuth Client Secret")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthClientSecret {
      get {
        string oAuthClientSecret = this.oAuthClientSecret;
        return oAuthClientSecret;
      }
      // Stored in the shared dictionary, so the secret appears in ConnectionString with the other
      // settings.
      set {
        this.oAuthClientSecret = value;
        SetKeywordValue("OAuth Client Secret", value);
      }
    }

    /// <summary>A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.</summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Params")]
    [Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
    [DefaultValue("")]
    [Category("OAuth")]
    public string OAuthParams {
      get {
        string oAuthParams = this.oAuthParams;
        return oAuthParams;
      }
      // A single string holding the comma-separated list; it is not split into pairs in this
      // class.
      set {
        this.oAuthParams = value;
        SetKeywordValue("OAuth Params", value);
      }
    }

    /// <summary>The URL the service provides to retrieve request tokens from. Required in OAuth 1.0.</summary>
    [Description("The URL the service provides to retrieve request tokens from. Required in OAuth 1.0.")]
    [DefaultValue("")]
    [Category("OAuth")]
    [DisplayName("OAuth Request Token URL")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthRequestTokenURL {
      get {
        string oAuthRequestTokenURL = this.oAuthRequestTokenURL;
        return oAuthRequestTokenURL;
      }
      set {
        this.oAuthRequestTokenURL = value;
        SetKeywordValue("OAuth Request Token URL", value);
      }
    }

    /// <summary>The file where the OAuth values are saved.</summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH.")]
    [DisplayName("OAuth Settings Location")]
    [Category("OAuth")]
    [DefaultValue("%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt")]
    public string OAuthSettingsLocation {
      get {
        string oAuthSettingsLocation = this.oAuthSettingsLocation;
        return oAuthSettingsLocation;
      }
      // The default contains the %APPDATA% token as literal text. Nothing in this class expands
      // environment variables, so the token is stored and returned as written.
      set {
        this.oAuthSettingsLocation = value;
        SetKeywordValue("OAuth Settings Location", value);
      }
    }

    /// <summary>Used to specify the version of OAuth being employed by the service providing OAuth access. Acceptable values are 1.0 and 2.0.</summary>
    [DefaultValue("")]
    [Description("The version of OAuth being used. Enter 1.0 or 2.0.")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(Sk))]
    [Sm("1.0,2.0")]
    [DisplayName("OAuth Version")]
    public string OAuthVersion {
      get {
        string oAuthVersion = this.oAuthVersion;
        return oAuthVersion;
      }
      // The default is "", meaning no version chosen. The two listed versions are not enforced by
      // the setter.
      set {
        this.oAuthVersion = value;
        SetKeywordValue("OAuth Version", value);
      }
    }

    /// <summary>Specifies the version of OData to use. By default the provider will attempt to auto detect the version.</summary>
    [DefaultValue("AUTO")]
    [DisplayName("OData Version")]
    [Sm("")]
    [Category("Misc")]
    [Description("The version of OData to use. By default the provider will attempt to auto detect the version.")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(Sk))]
    public string ODataVersion {
      get {
        string oDataVersion = this.oDataVersion;
        return oDataVersion;
      }
      // The default is "AUTO", although the list passed to Sm is empty; the setter stores any
      // text.
      set {
        this.oDataVersion = value;
        SetKeywordValue("OData Version", value);
      }
    }

    /// <summary>The Offline property indicates whether information is returned from the cache (True) or from the live source (False).</summary>
    [DisplayName("Offline")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline {
      get {
        bool offline = this.offline;
        return offline;
      }
      // DefaultConnectionString reads this property, so setting Offline before
      // LoadConnectionString is called with an empty string changes the default string to
      // "Offline=True".
      set {
        this.offline = value;
        SetKeywordValue("Offline", value);
      }
    }

    /// <summary>
    /// The value can itself hold several settings, but it is stored here as one opaque string under
    /// "Other".
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [Category("")]
    [DisplayName("Other")]
    public string Other {
      get {
        string other = this.other;
        return other;
      }
      set {
        this.other = value;
        SetKeywordValue("Other", value);
      }
    }

    /// <summary>Specifies the authentication password being used to connect to the server.</summary>
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [SV]
    [Category("Authentication")]
    [Description("The password used to authenticate to the OData site.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password {
      // Returns only the backing field; the local variable has no effect on the result.
      get {
        string pProperty = this.password;
        return pProperty;
      }
      // Stored as plain text in both the field and the dictionary, so it is included whenever
      // ConnectionString is read.
      set {
        this.password = value;
        SetKeywordValue("Password", value);
      }
    }

    /// <summary>How the client authenticates with the HTTP(S) proxy server.</summary>
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [Sm("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("")]
    [TypeConverter(typeof(Sk))]
    [DisplayName("Proxy Auth Scheme")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme {
      get {
        string proxyAuthScheme = this.proxyAuthScheme;
        return proxyAuthScheme;
      }
      // The empty default differs from the value named in the description; Clear and Remove both
      // restore "", not a scheme name.
      set {
        this.proxyAuthScheme = value;
        SetKeywordValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>This field determines whether to automatically detect and use the system proxy settings.</summary>
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool ProxyAutoDetect {
      get {
        bool proxyAutoDetect = this.proxyAutoDetect;
        return proxyAutoDetect;
      }
      // Defaults to true, like MapToWVarchar. Remove restores true, so removing the keyword turns
      // auto-detection back on instead of off.
      set {
        this.proxyAutoDetect = value;
        SetKeywordValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>A password, if authentication is to be used for the proxy. See also ProxyAuthScheme.</summary>
    [Description("A password, if authenticating with a proxy server.")]
    [DisplayName("Proxy Password")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string ProxyPassword {
      get {
        string proxyPassword = this.proxyPassword;
        return proxyPassword;
      }
      // Part of the proxy group. Like the other password fields, it is masked only in property
      // grids.
      set {
        this.proxyPassword = value;
        SetKeywordValue("Proxy Password", value);
      }
    }

    /// <summary>Specify the TCP port being used by the proxy. See also ProxyServer.</summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    [DefaultValue("")]
    public string ProxyPort {
      get {
        string proxyPort = this.proxyPort;
        return proxyPort;
      }
      // Held as text with an empty default, even though the description names a port number;
      // nothing here fills in a number.
      set {
        this.proxyPort = value;
        SetKeywordValue("Proxy Port", value);
      }
    }

    /// <summary>Specify the name or IP address of a proxy server. If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.</summary>
    [DisplayName("Proxy Server")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    public string ProxyServer {
      get {
        string proxyServer = this.proxyServer;
        return proxyServer;
      }
      // Stored as given. Whether a proxy is actually used depends on code that reads these values,
      // not on this class.
      set {
        this.proxyServer = value;
        SetKeywordValue("Proxy Server", value);
      }
    }

    /// <summary>This property specifies the SSL type that is used when connecting to the proxy server. See also ProxyAuthScheme.</summary>
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [Sm("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("")]
    [DisplayName("Proxy SSL Type")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(Sk))]
    [Category("Proxy")]
    public string ProxySSLType {
      get {
        string proxySSLType = this.proxySSLType;
        return proxySSLType;
      }
      // The empty default is not one of the listed SSL types; it stands for "not set".
      set {
        this.proxySSLType = value;
        SetKeywordValue("Proxy SSL Type", value);
      }
    }

    /// <summary>A user name, if authentication is to be used for the proxy. See also ProxyAuthScheme.</summary>
    [DefaultValue("")]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [Category("Proxy")]
    [DisplayName("Proxy User")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get {
        string proxyUser = this.proxyUser;
        return proxyUser;
      }
      // Stored under "Proxy User" with an empty default.
      set {
        this.proxyUser = value;
        SetKeywordValue("Proxy User", value);
      }
    }

    /// <summary>
    /// Has no summary comment. It is a free-text setting with an empty default, reset by Clear and
    /// Remove like the others.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    public string PseudoColumns {
      get {
        string pseudoColumns = this.pseudoColumns;
        return pseudoColumns;
      }
      set {
        this.pseudoColumns = value;
        SetKeywordValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// The duration is kept as text; an empty string is the default and means no value has been
    /// set.
    /// </summary>
    [Category("Caching")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DefaultValue("")]
    [DisplayName("Query Cache")]
    [RefreshProperties(RefreshProperties.All)]
    public string QueryCache {
      get {
        string queryCache = this.queryCache;
        return queryCache;
      }
      set {
        this.queryCache = value;
        SetKeywordValue("Query Cache", value);
      }
    }

    /// <summary>The Readonly property is used if you need to enforce read-only access to OData from the ODBC Driver.</summary>
    [Description("You can use this property to enforce read-only access to OData from the provider.")]
    [DefaultValue(false)]
    [Category("")]
    [DisplayName("Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      // Reads the readonlyAccess field, which is the storage behind the "Readonly" keyword.
      get {
        bool readonlyProperty = this.readonlyAccess;
        return readonlyProperty;
      }
      set {
        this.readonlyAccess = value;
        SetKeywordValue("Readonly", value);
      }
    }

    /// <summary>
    /// Stored and reset like any other string keyword, with an empty default.
    /// </summary>
    [DefaultValue("")]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    [DisplayName("RTK")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK {
      get {
        string rTKProperty = this.rtk;
        return rTKProperty;
      }
      set {
        this.rtk = value;
        SetKeywordValue("RTK", value);
      }
    }

    /// <summary>
    /// Uses a multiline text editor at design time because the value can span several lines. The
    /// setter stores it unchanged.
    /// </summary>
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [Category("")]
    [DisplayName("SSL Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string SSLCert {
      get {
        string sSLCertProperty = this.sslCert;
        return sSLCertProperty;
      }
      set {
        this.sslCert = value;
        SetKeywordValue("SSL Cert", value);
      }
    }

    /// <summary>
    /// One comma-separated string such as "TableA,TableB"; it is not split or trimmed here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DefaultValue("")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DisplayName("Tables")]
    public string Tables {
      get {
        string tables = this.tables;
        return tables;
      }
      set {
        this.tables = value;
        SetKeywordValue("Tables", value);
      }
    }

    /// <summary>The value in seconds until the timeout error is thrown, canceling the operation.</summary>
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [DefaultValue("60")]
    [Category("")]
    [DisplayName("Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    public string Timeout {
      get {
        string timeout = this.timeout;
        return timeout;
      }
      // Clear and Remove both restore "60". The undocumented list also contains the normalized
      // name "timeout".
      set {
        this.timeout = value;
        SetKeywordValue("Timeout", value);
      }
    }

    /// <summary>Controls whether or not to report all identifiers in uppercase.</summary>
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DefaultValue(false)]
    [Category("")]
    [DisplayName("Upper Case Identifiers")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UpperCaseIdentifiers {
      get {
        bool upperCaseIdentifiers = this.upperCaseIdentifiers;
        return upperCaseIdentifiers;
      }
      // Stored as "True" or "False" under "Upper Case Identifiers".
      set {
        this.upperCaseIdentifiers = value;
        SetKeywordValue("Upper Case Identifiers", value);
      }
    }

    /// <summary>URL to the Organization root or the OData services file.</summary>
    [SV]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Url")]
    [Category("Authentication")]
    [Description("URL to the Organization root or the OData services file. For example, http://MySite/MyOrganization.")]
    [DefaultValue("")]
    public string Url {
      get {
        string url = this.url;
        return url;
      }
      // Marked with SV like AuthScheme, User, Password and OAuthCallbackURL. The setter does not
      // validate the URL's format.
      set {
        this.url = value;
        SetKeywordValue("Url", value);
      }
    }

    /// <summary>
    /// The keyword is "Use Etags", while the property is UseETags. Remove matches either casing
    /// because the comparer ignores case. The default is the string "True", not a bool.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("Whether or  not the OData source uses Etags.")]
    [Category("")]
    [DefaultValue("True")]
    [DisplayName("Use Etags")]
    public string UseETags {
      get {
        string useETagsProperty = this.useETags;
        return useETagsProperty;
      }
      set {
        this.useETags = value;
        SetKeywordValue("Use Etags", value);
      }
    }

    /// <summary>
    /// A flag kept as the string "True" instead of a bool, so it accepts any text. Remove and Clear
    /// restore "True".
    /// </summary>
    [DisplayName("Use Id Url")]
    [DefaultValue("True")]
    [Description("Boolean determining if the Id column representing the direct URL to a given entity will be displayed.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public string UseIdUrl {
      get {
        string useIdUrl = this.useIdUrl;
        return useIdUrl;
      }
      set {
        this.useIdUrl = value;
        SetKeywordValue("Use Id Url", value);
      }
    }

    /// <summary>Specifies the authentication user name being used to connect to the server.</summary>
    [DefaultValue("")]
    [SV]
    [Description("The user who is authenticating to the OData site.")]
    [Category("Authentication")]
    [DisplayName("User")]
    [RefreshProperties(RefreshProperties.All)]
    public string User {
      get {
        string user = this.user;
        return user;
      }
      // Stored under "User" with an empty default; Remove resets it to "".
      set {
        this.user = value;
        SetKeywordValue("User", value);
      }
    }

    /// <summary>The verbosity level that determines the amount of detail included in the log file.</summary>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    public string Verbosity {
      get {
        string verbosity = this.verbosity;
        return verbosity;
      }
      // The default level is the string "1"; other levels are stored as whatever text is given.
      set {
        this.verbosity = value;
        SetKeywordValue("Verbosity", value);
      }
    }






    /// <summary>Gets or sets the named connection string value.</summary>
    public override object this[string keyword] {
      // Reading an unknown keyword and reading one that TryGetValue does not report both end in
      // the same "Keyword not supported" ArgumentException; the getter never returns null for a
      // missing entry.
      get {
        object value = null;
        // TryGetValue decides which keywords count as present, and the stored text is returned
        // when it succeeds.
        bool containsValue = this.TryGetValue(keyword, out value);
        if (containsValue) {
          return value;
        }
        else {
          // UnsupportedKeyword only builds the exception, so it is thrown here.
          throw UnsupportedKeyword(keyword);
        }
      }
      // This is the path the base ConnectionString setter uses for each parsed pair. A false
      // result from n makes the keyword unsupported, so a connection string with an unknown
      // keyword fails to load.
      set {
        // The keyword and value are passed unchanged to n. Only its boolean result is used here.
        bool isSuccess = this.n(keyword, value);
        if (!isSuccess) {
          // The exception names the keyword as given, in the caller's own casing.
          throw UnsupportedKeyword(keyword);
        }
      }
    }

    /// <summary>Restores the default values for the connection string.</summary>
    public override void Clear() {
      // Empties the base dictionary first. The defaults below go only into the fields and are not
      // written back as keywords, so after Clear the ConnectionString is empty while each property
      // reports its default.
      base.Clear();
      // Each default here matches the DefaultValue attribute on its property and the value Remove
      // restores. Changing one of them requires changing the other two to keep the builder
      // consistent.
      this.authScheme = "NONE";
      this.autoCache = false;
      this.cacheConnection = "";
      this.cacheLocation = "";
      this.cacheMetadata = false;
      this.continueOnError = false;
      this.customHeaders = "";
      this.customUrlParams = "";
      this.dataFormat = "";
      this.firewallPassword = "";
      this.firewallPort = "";
      this.firewallServer = "";
      this.firewallType = "NONE";
      this.firewallUser = "";
      this.includeDualTable = false;
      this.initiateOAuth = "OFF";
      this.kerberosSPN = "";
      this.limitKeySize = "255";
      this.location = "";
      this.logfile = "";
      this.mapToInt = false;
      this.mapToLongVarchar = "-1";
      this.mapToWVarchar = true;
      this.maxColumnWidth = "16000";
      this.maxLogFileSize = "";
      this.oAuthAccessTokenURL = "";
      this.oAuthAuthorizationURL = "";
      this.oAuthCallbackURL = "";
      this.oAuthClientId = "";
      this.oAuthClientSecret = "";
      this.oAuthParams = "";
      this.oAuthRequestTokenURL = "";
      // The literal path default is identical to the one in Remove and in the DefaultValue
      // attribute.
      this.oAuthSettingsLocation = "%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt";
      this.oAuthVersion = "";
      this.oDataVersion = "AUTO";
      this.offline = false;
      this.other = "";
      this.password = "";
      this.proxyAuthScheme = "";
      this.proxyAutoDetect = true;
      this.proxyPassword = "";
      this.proxyPort = "";
      this.proxyServer = "";
      this.proxySSLType = "";
      this.proxyUser = "";
      this.pseudoColumns = "";
      this.queryCache = "";
      this.readonlyAccess = false;
      this.rtk = "";
      this.sslCert = "";
      this.tables = "";
      this.timeout = "60";
      this.upperCaseIdentifiers = false;
      this.url = "";
      this.useETags = "True";
      this.useIdUrl = "True";
      this.user = "";
      this.verbosity = "1";
      // Dropping the dictionary makes the next GetAdditionalProperties call return a new empty
      // instance. Callers still holding the old dictionary keep it, but it is no longer part of
      // this builder.
      this.additionalProperties = null;
    }


    /// <summary>Gets an ICollection that contains the keys in the DbConnectionStringBuilder.</summary>
    public override ICollection Keys {
      // Returns all supported keywords, whether or not they currently have values, in a fixed
      // order that follows the property names. Each entry uses the exact spelling the setters pass
      // to SetKeywordValue.
      get {
        List<string> list;
        ICollection toReturn;
        // The list is built once per instance and reused afterwards; the constructor is the only
        // place that resets keys to null.
        bool isNoKey = (keys == null);
        if (isNoKey) {
          list = new List<string>();
          list.Add("Auth Scheme");
          list.Add("Auto Cache");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
          list.Add("Continue On Error");
          list.Add("Custom Headers");
          list.Add("Custom Url Params");
          list.Add("Data Format");
          list.Add("Firewall Password");
          list.Add("Firewall Port");
          list.Add("Firewall Server");
          list.Add("Firewall Type");
          list.Add("Firewall User");
          list.Add("Include Dual Table");
          list.Add("Initiate OAuth");
          list.Add("Kerberos SPN");
          list.Add("Limit Key Size");
          list.Add("Location");
          list.Add("Logfile");
          list.Add("Map To Int");
          list.Add("Map To Long Varchar");
          list.Add("Map To WVarchar");
          list.Add("Maximum Column Size");
          list.Add("Max Log File Size");
          list.Add("OAuth Access Token URL");
          list.Add("OAuth Authorization URL");
          list.Add("OAuth Callback URL");
          list.Add("OAuth Client Id");
          list.Add("OAuth Client Secret");
          list.Add("OAuth Params");
          list.Add("OAuth Request Token URL");
          list.Add("OAuth Settings Location");
          list.Add("OAuth Version");
          list.Add("OData Version");
          list.Add("Offline");
          list.Add("Other");
          list.Add("Password");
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
          list.Add("SSL Cert");
          list.Add("Tables");
          list.Add("Timeout");
          list.Add("Upper Case Identifiers");
          list.Add("Url");
          list.Add("Use Etags");
          list.Add("Use Id Url");
          list.Add("User");
          list.Add("Verbosity");
          // Copying to an array and wrapping it read-only stops callers from adding or removing
          // keywords through the returned collection.
          keys = new ReadOnlyCollection<string>(list.ToArray());
        }
        // Every call after the first returns the same cached instance.
        toReturn = keys;
        return toReturn;
      }
    }


    /// <summary>Removes the entry with the specified key and restores its default value.</summary>
    /// <param name="keyword">The key of the key/value pair to be removed from the connection string in this DbConnectionStringBuilder.</param>
    public override bool Remove(string keyword) {
      // Tests the keyword against each supported name in turn. When one matches and the base
      // dictionary held an entry for it, that entry is removed, the field is reset to its default
      // and true is returned. Otherwise false is returned, and no exception is thrown for unknown
      // keywords.
      bool result;
      // The comparer ignores case, so "auth scheme" selects this branch. base.Remove runs only
      // when the names match, because && short-circuits.
      bool isAuthScheme = keywordComparer.Compare(keyword, "Auth Scheme") == 0;
      // If the keyword matches but was never set, base.Remove returns false and control falls into
      // the later branches. None of them can match the same name, so the result is false and the
      // field keeps its value. Example: Remove("Auth Scheme") after the property was set to
      // "BASIC" returns true and resets it to "NONE"; a second call returns false.
      if (isAuthScheme && base.Remove(keyword)) {
        this.authScheme = "NONE";
        result = true;
      }
      else {
        bool isAutoCache = keywordComparer.Compare(keyword, "Auto Cache") == 0;
        if (isAutoCache && base.Remove(keyword)) {
          this.autoCache = false;
          result = true;
        }
        else {
          bool isCacheConnection = keywordComparer.Compare(keyword, "Cache Connection") == 0;
          if (isCacheConnection && base.Remove(keyword)) {
            this.cacheConnection = "";
            result = true;
          }
          else {
            bool isCacheLocation = keywordComparer.Compare(keyword, "Cache Location") == 0;
            if (isCacheLocation && base.Remove(keyword)) {
              this.cacheLocation = "";
              result = true;
            }
            else {
              bool isCacheMetadata = keywordComparer.Compare(keyword, "Cache Metadata") == 0;
              if (isCacheMetadata && base.Remove(keyword)) {
                this.cacheMetadata = false;
                result = true;
              }
              else {
                bool isContinueOnError = keywordComparer.Compare(keyword, "Continue On Error") == 0;
                if (isContinueOnError && base.Remove(keyword)) {
                  this.continueOnError = false;
                  result = true;
                }
                else {
                  bool isCustomHeaders = keywordComparer.Compare(keyword, "Custom Headers") == 0;
                  if (isCustomHeaders && base.Remove(keyword)) {
                    this.customHeaders = "";
                    result = true;
                  }
                  else {
                    bool isCustomUrlParams = keywordComparer.Compare(keyword, "Custom Url Params") == 0;
                    if (isCustomUrlParams && base.Remove(keyword)) {
                      this.customUrlParams = "";
                      result = true;
                    }
                    else {
                      bool isDataFormat = keywordComparer.Compare(keyword, "Data Format") == 0;
                      if (isDataFormat && base.Remove(keyword)) {
                        this.dataFormat = "";
                        result = true;
                      }
                      else {
                        bool isFirewallPassword = keywordComparer.Compare(keyword, "Firewall Password") == 0;
                        if (isFirewallPassword && base.Remove(keyword)) {
                          this.firewallPassword = "";
                          result = true;
                        }
                        else {
                          bool isFirewallPort = keywordComparer.Compare(keyword, "Firewall Port") == 0;
                          if (isFirewallPort && base.Remove(keyword)) {
                            this.firewallPort = "";
                            result = true;
                          }
                          else {
                            bool isFirewallServer = keywordComparer.Compare(keyword, "Firewall Server") == 0;
                            if (isFirewallServer && base.Remove(keyword)) {
                              this.firewallServer = "";
                              result = true;
                            }
                            else {
                              bool isFirewallType = keywordComparer.Compare(keyword, "Firewall Type") == 0;
                              if (isFirewallType && base.Remove(keyword)) {
                                this.firewallType = "NONE";
                                result = true;
                              }
                              else {
                                bool isFirewallUser = keywordComparer.Compare(keyword, "Firewall User") == 0;
                                if (isFirewallUser && base.Remove(keyword)) {
                                  this.firewallUser = "";
                                  result = true;
                                }
                                else {
                                  bool isIncludeDualTable = keywordComparer.Compare(keyword, "Include Dual Table") == 0;
                                  if (isIncludeDualTable && base.Remove(keyword)) {
                                    this.includeDualTable = false;
                                    result = true;
                                  }
                                  else {
                                    bool isInitiateOAuth = keywordComparer.Compare(keyword, "Initiate OAuth") == 0;
                                    if (isInitiateOAuth && base.Remove(keyword)) {
                                      this.initiateOAuth = "OFF";
                                      result = true;
                                    }
                                    else {
                                      bool isKerberosSPN = keywordComparer.Compare(keyword, "Kerberos SPN") == 0;
                                      if (isKerberosSPN && base.Remove(keyword)) {
                                        this.kerberosSPN = "";
                                        result = true;
                                      }
                                      else {
                                        bool isLimitKeySize = keywordComparer.Compare(keyword, "Limit Key Size") == 0;
                                        if (isLimitKeySize && base.Remove(keyword)) {
                                          this.limitKeySize = "255";
                                          result = true;
                                        }
                                        else {
                                          bool isLocation = keywordComparer.Compare(keyword, "Location") == 0;
                                          if (isLocation && base.Remove(keyword)) {
                                            this.location = "";
                                            result = true;
                                          }
                                          else {
                                            bool isLogfile = keywordComparer.Compare(keyword, "Logfile") == 0;
                                            if (isLogfile && base.Remove(keyword)) {
                                              this.logfile = "";
                                              result = true;
                                            }
                                            else {
                                              bool isMapToInt = keywordComparer.Compare(keyword, "Map To Int") == 0;
                                              if (isMapToInt && base.Remove(keyword)) {
                                                this.mapToInt = false;
                                                result = true;
                                              }
                                              else {
                                                bool isMapToLongVarchar = keywordComparer.Compare(keyword, "Map To Long Varchar") == 0;
                                                if (isMapToLongVarchar && base.Remove(keyword)) {
                                                  this.mapToLongVarchar = "-1";
                                                  result = true;
                                                }
                                                else {
                                                  bool isMapToWVarchar = keywordComparer.Compare(keyword, "Map To WVarchar") == 0;
                                                  if (isMapToWVarchar && base.Remove(keyword)) {
                                                    this.mapToWVarchar = true;
                                                    result = true;
                                                  }
                                                  else {
                                                    // Matches on "Maximum Column Size", the keyword, and
                                                    // resets maxColumnWidth. Passing the property name
                                                    // "MaxColumnWidth" matches nothing and returns
                                                    // false.
                                                    bool isMaximumColumnSize = keywordComparer.Compare(keyword, "Maximum Column Size") == 0;
                                                    if (isMaximumColumnSize && base.Remove(keyword)) {
                                                      this.maxColumnWidth = "16000";
                                                      result = true;
                                                    }
                                                    else {
                                                      bool isMaxLogFileSize = keywordComparer.Compare(keyword, "Max Log File Size") == 0;
                                                      if (isMaxLogFileSize && base.Remove(keyword)) {
                                                        this.maxLogFileSize = "";
                                                        result = true;
                                                      }
                                                      else {
                                                        bool isOAuthAccessTokenURL = keywordComparer.Compare(keyword, "OAuth Access Token URL") == 0;
                                                        if (isOAuthAccessTokenURL && base.Remove(keyword)) {
                                                          this.oAuthAccessTokenURL = "";
                                                          result = true;
                                                        }
                                                        else {
                                                          bool isOAuthAuthorizationURL = keywordComparer.Compare(keyword, "OAuth Authorization URL") == 0;
                                                          if (isOAuthAuthorizationURL && base.Remove(keyword)) {
                                                            this.oAuthAuthorizationURL = "";
                                                            result = true;
                                                          }
                                                          else {
                                                            bool isOAuthCallbackURL = keywordComparer.Compare(keyword, "OAuth Callback URL") == 0;
                                                            if (isOAuthCallbackURL && base.Remove(keyword)) {
                                                              this.oAuthCallbackURL = "";
                                                              result = true;
                                                            }
                                                            else {
                                                              bool isOAuthClientId = keywordComparer.Compare(keyword, "OAuth Client Id") == 0;
                                                              if (isOAuthClientId && base.Remove(keyword)) {
                                                                this.oAuthClientId = "";
                                                                result = true;
                                                              }
                                                              else {
                                                                bool isOAuthClientSecret = keywordComparer.Compare(keyword, "OAuth Client Secret") == 0;
                                                                if (isOAuthClientSecret && base.Remove(keyword)) {
                                                                  this.oAuthClientSecret = "";
                                                                  result = true;
                                                                }
                                                                else {
                                                                  bool isOAuthParams = keywordComparer.Compare(keyword, "OAuth Params") == 0;
                                                                  if (isOAuthParams && base.Remove(keyword)) {
                                                                    this.oAuthParams = "";
                                                                    result = true;
                                                                  }
                                                                  else {
                                                                    bool isOAuthRequestTokenURL = keywordComparer.Compare(keyword, "OAuth Request Token URL") == 0;
                                                                    if (isOAuthRequestTokenURL && base.Remove(keyword)) {
                                                                      this.oAuthRequestTokenURL = "";
                                                                      result = true;
                                                                    }
                                                                    else {
                                                                      // Restores the same %APPDATA% path that Clear uses.
                                                                      bool isOAuthSettingsLocation = keywordComparer.Compare(keyword, "OAuth Settings Location") == 0;
                                                                      if (isOAuthSettingsLocation && base.Remove(keyword)) {
                                                                        this.oAuthSettingsLocation = "%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt";
                                                                        result = true;
                                                                      }
                                                                      else {
                                                                        bool isOAuthVersion = keywordComparer.Compare(keyword, "OAuth Version") == 0;
                                                                        if (isOAuthVersion && base.Remove(keyword)) {
                                                                          this.oAuthVersion = "";
                                                                          result = true;
                                                                        }
                                                                        else {
                                                                          bool isODataVersion = keywordComparer.Compare(keyword, "OData Version") == 0;
                                                                          if (isODataVersion && base.Remove(keyword)) {
                                                                            this.oDataVersion = "AUTO";
                                                                            result = true;
                                                                          }
                                                                          else {
                                                                            bool isOffline = keywordComparer.Compare(keyword, "Offline") == 0;
                                                                            if (isOffline && base.Remove(keyword)) {
                                                                              this.offline = false;
                                                                              result = true;
                                                                            }
                                                                            else {
                                                                              bool isOther = keywordComparer.Compare(keyword, "Other") == 0;
                                                                              if (isOther && base.Remove(keyword)) {
                                                                                this.other = "";
                                                                                result = true;
                                                                              }
                                                                              else {
                                                                                bool isPassword = keywordComparer.Compare(keyword, "Password") == 0;
                                                                                if (isPassword && base.Remove(keyword)) {
                                                                                  this.password = "";
                                                                                  result = true;
                                                                                }
                                                                                else {
                                                                                  bool isProxyAuthScheme = keywordComparer.Compare(keyword, "Proxy Auth Scheme") == 0;
                                                                                  if (isProxyAuthScheme && base.Remove(keyword)) {
                                                                                    this.proxyAuthScheme = "";
                                                                                    result = true;
                                                                                  }
                                                                                  else {
                                                                                    bool isProxyAutoDetect = keywordComparer.Compare(keyword, "Proxy Auto Detect") == 0;
                                                                                    if (isProxyAutoDetect && base.Remove(keyword)) {
                                                                                      this.proxyAutoDetect = true;
                                                                                      result = true;
                                                                                    }
                                                                                    else {
                                                                                      bool isProxyPassword = keywordComparer.Compare(keyword, "Proxy Password") == 0;
                                                                                      if (isProxyPassword && base.Remove(keyword)) {
                                                                                        this.proxyPassword = "";
                                                                                        result = true;
                                                                                      }
                                                                                      else {
                                                                                        bool isProxyPort = keywordComparer.Compare(keyword, "Proxy Port") == 0;
                                                                                        if (isProxyPort && base.Remove(keyword)) {
                                                                                          this.proxyPort = "";
                                                                                          result = true;
                                                                                        }
                                                                                        else {
                                                                                          bool isProxyServer = keywordComparer.Compare(keyword, "Proxy Server") == 0;
                                                                                          if (isProxyServer && base.Remove(keyword)) {
                                                                                            this.proxyServer = "";
                                                                                            result = true;
                                                                                          }
                                                                                          else {
                                                                                            bool isProxySSLType = keywordComparer.Compare(keyword, "Proxy SSL Type") == 0;
                                                                                            if (isProxySSLType && base.Remove(keyword)) {
                                                                                              this.proxySSLType = "";
                                                                                              result = true;
                                                                                            }
                                                                                            else {
                                                                                              bool isProxyUser = keywordComparer.Compare(keyword, "Proxy User") == 0;
                                                                                              if (isProxyUser && base.Remove(keyword)) {
                                                                                                this.proxyUser = "";
                                                                                                result = true;
                                                                                              }
                                                                                              else {
                                                                                                bool isPseudoColumns = keywordComparer.Compare(keyword, "Pseudo Columns") == 0;
                                                                                                if (isPseudoColumns && base.Remove(keyword)) {
                                                                                                  this.pseudoColumns = "";
                                                                                                  result = true;
                                                                                                }
                                                                                                else {
                                                                                                  bool isQueryCache = keywordComparer.Compare(keyword, "Query Cache") == 0;
                                                                                                  if (isQueryCache && base.Remove(keyword)) {
                                                                                                    this.queryCache = "";
                                                                                                    result = true;
                                                                                                  }
                                                                                                  else {
                                                                                                    // The "Readonly" keyword maps to the readonlyAccess
                                                                                                    // field, which is reset to false.
                                                                                                    bool isReadonly = keywordComparer.Compare(keyword, "Readonly") == 0;
                                                                                                    if (isReadonly && base.Remove(keyword)) {
                                                                                                      this.readonlyAccess = false;
                                                                                                      result = true;
                                                                                                    }
                                                                                                    else {
                                                                                                      bool isRTK = keywordComparer.Compare(keyword, "RTK") == 0;
                                                                                                      if (isRTK && base.Remove(keyword)) {
                                                                                                        this.rtk = "";
                                                                                                        result = true;
                                                                                                      }
                                                                                                      else {
                                                                                                        bool isSSLCert = keywordComparer.Compare(keyword, "SSL Cert") == 0;
                                                                                                        if (isSSLCert && base.Remove(keyword)) {
                                                                                                          this.sslCert = "";
                                                                                                          result = true;
                                                                                                        }
                                                                                                        else {
                                                                                                          bool isTables = keywordComparer.Compare(keyword, "Tables") == 0;
                                                                                                          if (isTables && base.Remove(keyword)) {
                                                                                                            this.tables = "";
                                                                                                            result = true;
                                                                                                          }
                                                                                                          else {
                                                                                                            bool isTimeout = keywordComparer.Compare(keyword, "Timeout") == 0;
                                                                                                            if (isTimeout && base.Remove(keyword)) {
                                                                                                              this.timeout = "60";
                                                                                                              result = true;
                                                                                                            }
                                                                                                            else {
                                                                                                              bool isUpperCaseIdentifiers = keywordComparer.Compare(keyword, "Upper Case Identifiers") == 0;
                                                                                                              if (isUpperCaseIdentifiers && base.Remove(keyword)) {
                                                                                                                this.upperCaseIdentifiers = false;
                                                                                                                result = true;
                                                                                                              }
                                                                                                              else {
                                                                                                                bool isUrl = keywordComparer.Compare(keyword, "Url") == 0;
                                                                                                                if (isUrl && base.Remove(keyword)) {
                                                                                                                  this.url = "";
                                                                                                                  result = true;
                                                                                                                }
                                                                                                                else {
                                                                                                                  // "Use Etags" and "Use ETags" both match here
                                                                                                                  // because of the case-insensitive comparer; the
                                                                                                                  // field goes back to the string "True".
                                                                                                                  bool isUseEtags = keywordComparer.Compare(keyword, "Use Etags") == 0;
                                                                                                                  if (isUseEtags && base.Remove(keyword)) {
                                                                                                                    this.useETags = "True";
                                                                                                                    result = true;
                                                                                                                  }
                                                                                                                  else {
                                                                                                                    bool isUseIdUrl = keywordComparer.Compare(keyword, "Use Id Url") == 0;
                                                                                                                    if (isUseIdUrl && base.Remove(keyword)) {
                                                                                                                      this.useIdUrl = "True";
                                                                                                                      result = true;
                                                                                                                    }
                                                                                                                    else {
                                                                                                                      bool isUser = keywordComparer.Compare(keyword, "User") == 0;
                                                                                                                      if (isUser && base.Remove(keyword)) {
                                                                                                                        this.user = "";
                                                                                                                        result = true;
                                                                                                                      }
                                                                                                                      else {
                                                                                                                        bool isVerbosity = keywordComparer.Compare(keyword, "Verbosity") == 0;
                                                                                                                        if (isVerbosity && base.Remove(keyword)) {
                                                                                                                          this.verbosity = "1";
                                                                                                                          result = true;
                                                                                                                        }
                                                                                                                        else {
                                                                                                                          // Reached for an unsupported keyword or a supported
                                                                                                                          // one with no stored entry; nothing is changed in
                                                                                                                          // either case.
                                                                                                                          result = false;
                                                                                                                        }
                                                                                                                      }
                                                                                                                    }
                                                                                                                  }
                                                                                                                }
                                                                                                              }
                                                                                                            }
                                                                                                          }
                                                                                                        }
                                                                                                      }
                                                                                                    }
                                                                                                  }
                                                                                                }
                                                                                              }
                                                                                            }
                                                                                          }
                                                                                        }
                                                                                      }
                                                                                    }
                                                                                  }
                                                                                }
                                                                              }
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      // A single result flag carries the outcome of whichever branch ran, so there is one exit
      // point.
      return result;
    }


    /// <summary>
    /// Builds, but does not throw, the ArgumentException for an unknown keyword. The indexer uses
    /// it in both directions so the message is the same.
    /// </summary>
    private Exception UnsupportedKeyword(string keyword) {
      string text = "Keyword not supported: '{0}'";
      // Passes the template and the keyword, wrapped in an object array, to EZ.O and uses the
      // returned text as the exception message.
      Exception toReturn = new ArgumentException(EZ.O(text, new object[] { keyword }));
      return toReturn;
    }


    /// <summary>
    /// The central write used by every property setter. It goes straight to the base indexer, not
    /// to this class's override, so n is not called and no unsupported-keyword check runs for these
    /// built-in keywords.
    /// </summary>
    private void SetKeywordValue(string key, object value) {
      // Convert.ToString turns true into "True", and it turns a null object into "", so the base
      // dictionary always receives a string and never null.
      base[key] = Convert.ToString(value);
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so entries a caller adds stay attached to this
    /// builder until Clear drops the dictionary.
    /// </summary>
    internal Dictionary<string, string> GetAdditionalProperties() {
      Dictionary<string, string> toReturn;
      bool isNullOrder = (additionalProperties == null);
      // Created on first request, which avoids allocating it for builders that never use extra
      // properties.
      if (isNullOrder) {
        additionalProperties = new Dictionary<string, string>();
      }
      // Later calls return the same instance, so two callers share and see each other's changes.
      toReturn = additionalProperties;
      return toReturn;
    }

    /// <summary>
    /// Builds the undocumented list once. It copies the fixed default names, appends entries from
    /// the "UndocumentedProperties" value when one exists, and normalizes each appended name. The
    /// cached list is reused afterwards, and Clear does not reset it.
    /// </summary>
    List<string> GetUndocumentedProperties() {
      string value, key;
      List<string> toReturn;
      // The null check is the only guard: once the list exists, even an empty one, the configured
      // value is not read again.
      bool isNullValue = (undocumentedProperties == null);
      if (isNullValue) {
        // Starts from a new copy of the defaults, so adding entries below never changes what
        // DefaultUndocumentedProperties returns next time.
        undocumentedProperties = DefaultUndocumentedProperties();
        // The value is looked up by the name "UndocumentedProperties". A null or empty result
        // leaves only the defaults in the list.
        value = Lrw.R.G("UndocumentedProperties");
        isNullValue = string.IsNullOrEmpty(value);
        if (!isNullValue) {
          string[] properties;
          // The value and "," are passed to Lck.d, and each returned element is processed below in
          // order.
          properties = Lck.d(value, true, ",");
          for(int index = 0; index < properties.Length; index++){
            key = properties[index];
            // Lower-cases the entry and removes all whitespace, so " Max Log Size " becomes
            // "maxlogsize" and has the same form as the default names. ToLower uses the current
            // culture.
            string property = Regex.Replace(key.ToLower(), @"\s+", string.Empty);
            // Entries are appended without a duplicate check, so a configured name already in the
            // defaults appears twice.
            undocumentedProperties.Add(property);
          }
        }
      }
      // The same list instance is returned every time, so callers share it.
      toReturn = undocumentedProperties;
      return toReturn;
    }

    /// <summary>
    /// Returns a new list on each call, so a caller can modify the result without affecting later
    /// calls.
    /// </summary>
    private static List<string> DefaultUndocumentedProperties() {
      // The 22 names are already lower case with no spaces, matching the form
      // GetUndocumentedProperties gives to configured entries. Three of them ("initiateoauth",
      // "oauthsettingslocation" and "timeout") are the same as documented keywords in Keys once
      // spaces are removed and the text is lower-cased.
      List<string> toReturn = new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" });
      return toReturn;
    }
  }
}
