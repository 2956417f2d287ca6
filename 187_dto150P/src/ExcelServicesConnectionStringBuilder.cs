/*
 * A connection-string builder that keeps every known setting twice: as a typed private field and
 * as a text entry in the DbConnectionStringBuilder base store, keyed by a spaced name such as
 * "Auth Scheme". Construction resets the fields to defaults and then assigns a connection string.
 * That string comes from the caller, or from h() when the caller passes null or empty. The base
 * class parses it and passes each pair to this class's indexer, whose setter relies on F. Property
 * setters, Clear and Remove keep each field and its base entry in step, and Keys reports only the
 * typed names. Two lazily built collections sit alongside: a dictionary of additional properties
 * that Clear discards, and a list of undocumented names that combines built-in entries with ones
 * from application settings.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using dto150P;
namespace dto150P {
  [DefaultProperty("URL")]
  [TypeConverter(typeof(ConnectionStringConverter))]
  internal partial class ExcelServicesConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Backing fields for the typed properties. Each holds the typed value, while the base store
    /// holds its text under the key noted beside it. Clear and Remove reset each field to the value
    /// its property's DefaultValue attribute declares, so changing one of those three places means
    /// changing all of them.
    /// </summary>
    private string authScheme; // Auth Scheme
    private bool autoCache; // Auto Cache
    private string cacheConnection; // Cache Connection
    private string cacheLocation; // Cache Location
    private bool cacheMetadata; // Cache Metadata
    private string file; // File
    private string firewallPassword; // Firewall Password
    private string firewallPort; // Firewall Port
    private string firewallServer; // Firewall Server
    private string firewallType; // Firewall Type
    private string firewallUser; // Firewall User
    private string folder; // Folder
    private bool includeDualTable; // Include Dual Table
    private string library; // Library
    private string limitKeySize; // Limit Key Size
    private string location; // Location
    private string logfile; // Logfile
    private bool mapToInt; // Map To Int
    private string mapToLongVarchar; // Map To Long Varchar
    private bool mapToWVarchar; // Map To WVarchar
    private string maximumColumnSize; // Maximum Column Size
    private string maxLogFileSize; // Max Log File Size
    private bool offline; // Offline
    private string other; // Other
    private string password; // Password
    private string proxyAuthScheme; // Proxy Auth Scheme
    private bool proxyAutoDetect; // Proxy Auto Detect
    private string proxyPassword; // Proxy Password
    private string proxyPort; // Proxy Port
    private string proxyServer; // Proxy Server
    private string proxySSLType; // Proxy SSL Type
    private string proxyUser; // Proxy User
    private string pseudoColumns; // Pseudo Columns
    private string queryCache; // Query Cache
    private bool readOnly; // Readonly
    private string rtk; // RTK
    private string sharePointEdition; // Share Point Edition
    private string sslCert; // SSL Cert
    private string tables; // Tables
    private string timeout; // Timeout
    private bool upperCaseIdentifiers; // Upper Case Identifiers
    private string url; // URL
    private string user; // User
    private string verbosity; // Verbosity
    /// <summary>
    /// Stays null until GetAdditionalProperties first runs, and Clear sets it back to null. Entries
    /// added through that method therefore last only until the next Clear.
    /// </summary>
    private Dictionary<string, string> additionalProperties = null;
    /// <summary>
    /// Filled on first use by GetUndocumentedProperties. Clear does not touch it, so a cleared
    /// builder keeps the list it has already built.
    /// </summary>
    private List<string> undocumentedProperties;
    /// <summary>
    /// Passes an empty string, which SetConnectionString does not store; it substitutes the result
    /// of h() instead.
    /// </summary>
    public ExcelServicesConnectionStringBuilder()
      : this("")
    {
    }
    /// <summary>
    /// Holds the Keys collection once it has been built. Clear leaves it in place because the typed
    /// names never change.
    /// </summary>
    private ReadOnlyCollection<string> keys = null;
    /// <summary>
    /// Ordinal, case-insensitive comparer used by Remove, so "timeout", "TIMEOUT" and "Timeout" all
    /// match the same branch. As a field initializer it is assigned before any constructor body
    /// runs, so it is ready even for the Clear call in the constructor.
    /// </summary>
    private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Clear runs first so every field holds its declared default before SetConnectionString
    /// assigns anything.
    /// </summary>
    public ExcelServicesConnectionStringBuilder(string connectionString) {
      Clear();
      SetConnectionString(connectionString);
    }
    /// <summary>
    /// Public so an existing builder can be reloaded after construction. A null or empty argument
    /// is never assigned as given; the string returned by h() is assigned in its place.
    /// </summary>
    public void SetConnectionString(string connectionString) {
      if (String.IsNullOrEmpty(connectionString)) {
        this.ConnectionString = h();
      }
      else {
        // Assigning ConnectionString goes through the DbConnectionStringBuilder setter, which
        // parses the text into keyword/value pairs and assigns each one through this class's
        // indexer. A pair for which F returns false therefore ends in the ArgumentException built
        // by KeywordNotSupported.
        this.ConnectionString = connectionString;
      }
    }
    /// <summary>
    /// The attributes drive property-grid display. DefaultValue("NTLM") must equal what Clear and
    /// Remove assign, and RefreshProperties.All makes the grid re-read every property after this
    /// one changes.
    /// </summary>
    [TypeConverter(typeof(StringListConverter))]
    [Category("Authentication")]
    [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, FORMS, NONE, NEGOTIATE, and KERBEROSDELEGATION.")]
    [DefaultValue("NTLM")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Auth Scheme")]
    [AllowedValuesAttribute("NTLM,BASIC,DIGEST,FORMS,NONE,NEGOTIATE,KERBEROSDELEGATION")]
    public string AuthScheme 
      {
      get { return authScheme; }
      // Setter pattern shared by every typed property: store the typed value, then write its text
      // into the base store under the spaced key. The ConnectionString that the base class builds
      // from that store then reflects the change.
      set { authScheme = value; SetBaseValue("Auth Scheme", value);}
    }
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [Description("The AutoCache property controls automatic caching of data.")]
    public bool AutoCache 
      {
      get { return autoCache; }
      // Booleans pass through Convert.ToString in SetBaseValue, so setting true leaves the text
      // "True" in the base store, not a bool.
      set { autoCache = value; SetBaseValue("Auto Cache", value);}
    }
    /// <summary>
    /// Setting a property to its default value still writes an entry into the base store through
    /// SetBaseValue. That entry then stays until Remove or Clear deletes it.
    /// </summary>
    [DefaultValue("")]
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [Description("The connection string for the cache database.")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection 
      {
      get { return cacheConnection; }
      set { cacheConnection = value; SetBaseValue("Cache Connection", value);}
    }
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation 
      {
      get { return cacheLocation; }
      set { cacheLocation = value; SetBaseValue("Cache Location", value);}
    }
    [DisplayName("Cache Metadata")]
    [Category("Caching")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata 
      {
      get { return cacheMetadata; }
      set { cacheMetadata = value; SetBaseValue("Cache Metadata", value);}
    }
    /// <summary>
    /// ConnectionSettingAttribute marks this property. File, Password, SharePointEdition, URL and
    /// User are the only properties here that carry it.
    /// </summary>
    [DisplayName("File")]
    [Category("Connection")]
    [Description("The name of the Excel file to which to connect.")]
    [ConnectionSettingAttribute]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string File 
      {
      get { return file; }
      set { file = value; SetBaseValue("File", value);}
    }
    /// <summary>
    /// PasswordPropertyText changes only how a property grid shows the value. Storage follows the
    /// same setter pattern as every other property.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    public string FirewallPassword 
      {
      get { return firewallPassword; }
      set { firewallPassword = value; SetBaseValue("Firewall Password", value);}
    }
    /// <summary>
    /// The port is held as a string, so this class does no numeric or range check on it. Any text,
    /// including empty, is stored as given.
    /// </summary>
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DisplayName("Firewall Port")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPort 
      {
      get { return firewallPort; }
      set { firewallPort = value; SetBaseValue("Firewall Port", value);}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Server")]
    [DefaultValue("")]
    [Category("Firewall")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    public string FirewallServer 
      {
      get { return firewallServer; }
      set { firewallServer = value; SetBaseValue("Firewall Server", value);}
    }
    /// <summary>
    /// AllowedValuesAttribute lists choices for the editor, but the setter accepts and stores any
    /// string, including one outside that list.
    /// </summary>
    [TypeConverter(typeof(StringListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Type")]
    [Category("Firewall")]
    [Description("The type of firewall to connect through.")]
    [AllowedValuesAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DefaultValue("NONE")]
    public string FirewallType 
      {
      get { return firewallType; }
      set { firewallType = value; SetBaseValue("Firewall Type", value);}
    }
    [Description("The user name to authenticate with the firewall.")]
    [Category("Firewall")]
    [DefaultValue("")]
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser 
      {
      get { return firewallUser; }
      set { firewallUser = value; SetBaseValue("Firewall User", value);}
    }
    [DefaultValue("")]
    [Description("The folder containing the File .")]
    [Category("Connection")]
    [DisplayName("Folder")]
    [RefreshProperties(RefreshProperties.All)]
    public string Folder 
      {
      get { return folder; }
      set { folder = value; SetBaseValue("Folder", value);}
    }
    /// <summary>
    /// An empty Category string, as used by several properties here, differs from the named groups
    /// such as "Caching", "Proxy" and "Logging" that the other properties use.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Include Dual Table")]
    [Category("")]
    [DefaultValue(false)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    public bool IncludeDualTable 
      {
      get { return includeDualTable; }
      set { includeDualTable = value; SetBaseValue("Include Dual Table", value);}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Document Library to which to connect.")]
    [Category("Connection")]
    [DisplayName("Library")]
    public string Library 
      {
      get { return library; }
      set { library = value; SetBaseValue("Library", value);}
    }
    /// <summary>
    /// Numeric limits such as this one are kept as text. The default "255" written by Clear and
    /// Remove must match DefaultValue("255") character for character for designers to treat the
    /// value as unchanged.
    /// </summary>
    [DefaultValue("255")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Limit Key Size")]
    [Description("The maximum length of a primary key column.")]
    public string LimitKeySize 
      {
      get { return limitKeySize; }
      set { limitKeySize = value; SetBaseValue("Limit Key Size", value);}
    }
    /// <summary>
    /// The Editor attribute tells a property grid to edit this path with FolderPathEditor, while
    /// Logfile uses FilePathEditor. Both still store plain strings.
    /// </summary>
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("")]
    [Category("Schema")]
    [DisplayName("Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string Location 
      {
      get { return location; }
      set { location = value; SetBaseValue("Location", value);}
    }
    [DisplayName("Logfile")]
    [Category("Logging")]
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    public string Logfile 
      {
      get { return logfile; }
      set { logfile = value; SetBaseValue("Logfile", value);}
    }
    [DefaultValue(false)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Map To Int")]
    [Category("")]
    public bool MapToInt 
      {
      get { return mapToInt; }
      set { mapToInt = value; SetBaseValue("Map To Int", value);}
    }
    [Category("")]
    [DisplayName("Map To Long Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    public string MapToLongVarchar 
      {
      get { return mapToLongVarchar; }
      set { mapToLongVarchar = value; SetBaseValue("Map To Long Varchar", value);}
    }
    /// <summary>
    /// One of the two boolean settings whose default is true, the other being ProxyAutoDetect.
    /// Clear and Remove set it to true, not false.
    /// </summary>
    [Category("")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [DisplayName("Map To WVarchar")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool MapToWVarchar 
      {
      get { return mapToWVarchar; }
      set { mapToWVarchar = value; SetBaseValue("Map To WVarchar", value);}
    }
    /// <summary>
    /// Stored as text "16000" by default. Because no parsing happens in this class, a non-numeric
    /// value is accepted here unchanged.
    /// </summary>
    [Description("The maximum column size.")]
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("16000")]
    [Category("")]
    public string MaximumColumnSize 
      {
      get { return maximumColumnSize; }
      set { maximumColumnSize = value; SetBaseValue("Maximum Column Size", value);}
    }
    /// <summary>
    /// Size text such as "10MB" is stored exactly as given; this class does not parse units.
    /// </summary>
    [Category("Logging")]
    [DefaultValue("")]
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    public string MaxLogFileSize 
      {
      get { return maxLogFileSize; }
      set { maxLogFileSize = value; SetBaseValue("Max Log File Size", value);}
    }
    /// <summary>
    /// Offline, AutoCache and CacheMetadata all start false after Clear, so caching behaviour is
    /// off unless a connection string or caller turns it on.
    /// </summary>
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Offline")]
    [Category("Caching")]
    [DefaultValue(false)]
    public bool Offline 
      {
      get { return offline; }
      set { offline = value; SetBaseValue("Offline", value);}
    }
    [DisplayName("Other")]
    [Category("")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other 
      {
      get { return other; }
      set { other = value; SetBaseValue("Other", value);}
    }
    /// <summary>
    /// Password and User together identify the account. Both default to empty and are restored to
    /// empty by Remove.
    /// </summary>
    [Description("The password of the SharePoint Online account used to authenticate to the SharePoint Online server.")]
    [Category("Authentication")]
    [DisplayName("Password")]
    [RefreshProperties(RefreshProperties.All)]
    [ConnectionSettingAttribute]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string Password 
      {
      get { return password; }
      set { password = value; SetBaseValue("Password", value);}
    }
    [AllowedValuesAttribute("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Auth Scheme")]
    [Category("Proxy")]
    [TypeConverter(typeof(StringListConverter))]
    [DefaultValue("")]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    public string ProxyAuthScheme 
      {
      get { return proxyAuthScheme; }
      set { proxyAuthScheme = value; SetBaseValue("Proxy Auth Scheme", value);}
    }
    /// <summary>
    /// Defaults to true in DefaultValue, Clear and Remove alike, so it stays true after a reset
    /// even though most booleans here reset to false.
    /// </summary>
    [DisplayName("Proxy Auto Detect")]
    [DefaultValue(true)]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect 
      {
      get { return proxyAutoDetect; }
      set { proxyAutoDetect = value; SetBaseValue("Proxy Auto Detect", value);}
    }
    [DisplayName("Proxy Password")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A password, if authenticating with a proxy server.")]
    [Category("Proxy")]
    public string ProxyPassword 
      {
      get { return proxyPassword; }
      set { proxyPassword = value; SetBaseValue("Proxy Password", value);}
    }
    /// <summary>
    /// Like FirewallPort, kept as a string with no range check. An empty value means no port was
    /// given.
    /// </summary>
    [Category("Proxy")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [DisplayName("Proxy Port")]
    public string ProxyPort 
      {
      get { return proxyPort; }
      set { proxyPort = value; SetBaseValue("Proxy Port", value);}
    }
    [DisplayName("Proxy Server")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyServer 
      {
      get { return proxyServer; }
      set { proxyServer = value; SetBaseValue("Proxy Server", value);}
    }
    [Category("Proxy")]
    [TypeConverter(typeof(StringListConverter))]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [AllowedValuesAttribute("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DisplayName("Proxy SSL Type")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxySSLType 
      {
      get { return proxySSLType; }
      set { proxySSLType = value; SetBaseValue("Proxy SSL Type", value);}
    }
    [Description("A user name, if authentication is to be used for the proxy.")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy User")]
    public string ProxyUser 
      {
      get { return proxyUser; }
      set { proxyUser = value; SetBaseValue("Proxy User", value);}
    }
    /// <summary>
    /// Kept as a single string; any splitting or interpretation of its contents is left to code
    /// outside this class.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("")]
    public string PseudoColumns 
      {
      get { return pseudoColumns; }
      set { pseudoColumns = value; SetBaseValue("Pseudo Columns", value);}
    }
    [DefaultValue("")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [Category("Caching")]
    [DisplayName("Query Cache")]
    [RefreshProperties(RefreshProperties.All)]
    public string QueryCache 
      {
      get { return queryCache; }
      set { queryCache = value; SetBaseValue("Query Cache", value);}
    }
    /// <summary>
    /// The property name Readonly, the key "Readonly" and the field readOnly differ only in letter
    /// case. Remove matches the key case-insensitively.
    /// </summary>
    [DefaultValue(false)]
    [DisplayName("Readonly")]
    [Category("")]
    [Description("You can use this property to enforce read-only access to Excel Services from the provider.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly 
      {
      get { return readOnly; }
      set { readOnly = value; SetBaseValue("Readonly", value);}
    }
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    [DisplayName("RTK")]
    public string RTK 
      {
      get { var value = rtk; return value; }
      set { rtk = value; SetBaseValue("RTK", value);}
    }
    /// <summary>
    /// The allowed values contain spaces. Clear and Remove both reinstate "SharePoint Online" as
    /// the value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The edition of SharePoint being used. Set either SharePoint Online or SharePoint On-Premise.")]
    [Category("Authentication")]
    [AllowedValuesAttribute("SharePoint Online,SharePoint OnPremise")]
    [DefaultValue("SharePoint Online")]
    [DisplayName("Share Point Edition")]
    [TypeConverter(typeof(StringListConverter))]
    [ConnectionSettingAttribute]
    public string SharePointEdition 
      {
      get { return sharePointEdition; }
      set { sharePointEdition = value; SetBaseValue("Share Point Edition", value);}
    }
    /// <summary>
    /// MultilineStringEditor lets a property grid edit text that spans several lines, such as a
    /// certificate body. The whole text is stored as one string.
    /// </summary>
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("SSL Cert")]
    [DefaultValue("")]
    [Category("")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    public string SSLCert 
      {
      get { return sslCert; }
      set { sslCert = value; SetBaseValue("SSL Cert", value);}
    }
    /// <summary>
    /// The comma-separated list is held as one string; nothing in this class splits it into table
    /// names.
    /// </summary>
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DisplayName("Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DefaultValue("")]
    public string Tables 
      {
      get { return tables; }
      set { tables = value; SetBaseValue("Tables", value);}
    }
    /// <summary>
    /// Remove restores "60" for this key. Its lowercase, space-free form "timeout" also appears
    /// among the built-in undocumented names.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [DefaultValue("60")]
    [Category("")]
    [DisplayName("Timeout")]
    public string Timeout 
      {
      get { return timeout; }
      set { timeout = value; SetBaseValue("Timeout", value);}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DefaultValue(false)]
    [DisplayName("Upper Case Identifiers")]
    public bool UpperCaseIdentifiers 
      {
      get { return upperCaseIdentifiers; }
      set { upperCaseIdentifiers = value; SetBaseValue("Upper Case Identifiers", value);}
    }
    /// <summary>
    /// URL is the class's DefaultProperty, so a property grid selects it first.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("URL")]
    [Description("URL to the Organization root or the SharePoint online services file. For example, https://tenant.sharepoint.example.")]
    [RefreshProperties(RefreshProperties.All)]
    [ConnectionSettingAttribute]
    [DefaultValue("")]
    public string URL 
      {
      get { return url; }
      set { url = value; SetBaseValue("URL", value);}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [DisplayName("User")]
    [ConnectionSettingAttribute]
    [DefaultValue("")]
    [Description("The username of the SharePoint Online account used to authenticate to the server.")]
    public string User 
      {
      get { return user; }
      set { user = value; SetBaseValue("User", value);}
    }
    /// <summary>
    /// The default "1" is text, and it is what Clear and Remove restore.
    /// </summary>
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity 
      {
      get { return verbosity; }
      set { verbosity = value; SetBaseValue("Verbosity", value);}
    }
    /// <summary>
    /// Reading returns the value TryGetValue yields and throws the exception from
    /// KeywordNotSupported when TryGetValue returns false. Writing hands the keyword and value to F
    /// and throws the same exception when F returns false.
    /// </summary>
    public override object this[string keyword] {
      get { object value=null; if (TryGetValue(keyword, out value)) { return value; } else { throw KeywordNotSupported(keyword); } }
      set { if (!F(keyword, value)) { throw KeywordNotSupported(keyword); } }
    }
    /// <summary>
    /// base.Clear empties the text store first. The fields are then reset directly rather than
    /// through their setters, so the base store stays empty and the defaults are not written into
    /// ConnectionString until a value is set again.
    /// </summary>
    public override void Clear() {
      base.Clear();
      authScheme = "NTLM";
      autoCache = false;
      cacheConnection = "";
      cacheLocation = "";
      cacheMetadata = false;
      file = "";
      firewallPassword = "";
      firewallPort = "";
      firewallServer = "";
      firewallType = "NONE";
      firewallUser = "";
      folder = "";
      includeDualTable = false;
      library = "";
      limitKeySize = "255";
      location = "";
      logfile = "";
      mapToInt = false;
      mapToLongVarchar = "-1";
      mapToWVarchar = true;
      maximumColumnSize = "16000";
      maxLogFileSize = "";
      offline = false;
      other = "";
      password = "";
      proxyAuthScheme = "";
      proxyAutoDetect = true;
      proxyPassword = "";
      proxyPort = "";
      proxyServer = "";
      proxySSLType = "";
      proxyUser = "";
      pseudoColumns = "";
      queryCache = "";
      readOnly = false;
      rtk = "";
      sharePointEdition = "SharePoint Online";
      sslCert = "";
      tables = "";
      timeout = "60";
      upperCaseIdentifiers = false;
      url = "";
      user = "";
      verbosity = "1";
      // Discards any additional properties. The next GetAdditionalProperties call creates a new
      // empty dictionary.
      additionalProperties = null;
    }
    /// <summary>
    /// Built once and then cached in keys. It lists the typed keys in field order and excludes
    /// anything else the base store might hold, as well as additional and undocumented names.
    /// </summary>
    public override ICollection Keys {
      get {
        if (keys == null) {
          var names = new List<string>();
          names.Add("Auth Scheme");
          names.Add("Auto Cache");
          names.Add("Cache Connection");
          names.Add("Cache Location");
          names.Add("Cache Metadata");
          names.Add("File");
          names.Add("Firewall Password");
          names.Add("Firewall Port");
          names.Add("Firewall Server");
          names.Add("Firewall Type");
          names.Add("Firewall User");
          names.Add("Folder");
          names.Add("Include Dual Table");
          names.Add("Library");
          names.Add("Limit Key Size");
          names.Add("Location");
          names.Add("Logfile");
          names.Add("Map To Int");
          names.Add("Map To Long Varchar");
          names.Add("Map To WVarchar");
          names.Add("Maximum Column Size");
          names.Add("Max Log File Size");
          names.Add("Offline");
          names.Add("Other");
          names.Add("Password");
          names.Add("Proxy Auth Scheme");
          names.Add("Proxy Auto Detect");
          names.Add("Proxy Password");
          names.Add("Proxy Port");
          names.Add("Proxy Server");
          names.Add("Proxy SSL Type");
          names.Add("Proxy User");
          names.Add("Pseudo Columns");
          names.Add("Query Cache");
          names.Add("Readonly");
          names.Add("RTK");
          names.Add("Share Point Edition");
          names.Add("SSL Cert");
          names.Add("Tables");
          names.Add("Timeout");
          names.Add("Upper Case Identifiers");
          names.Add("URL");
          names.Add("User");
          names.Add("Verbosity");
          // Wrapping the names in a ReadOnlyCollection means a caller that casts Keys to IList
          // gets NotSupportedException on any edit, so the cached list cannot be altered.
          keys = new ReadOnlyCollection<string>(names.ToArray());
        }
        return keys;
      }
    }
    /// <summary>
    /// Each test needs both a case-insensitive name match and a successful base.Remove; only then
    /// is the field reset to its Clear default and true returned. Example: after Timeout = "30",
    /// Remove("Timeout") matches, removes the entry and sets timeout back to "60". If Timeout was
    /// never set, base.Remove returns false, no later name matches, and the method returns false.
    /// </summary>
    public override bool Remove(string keyword) {
      if (keyComparer.Compare(keyword, "Auth Scheme")==0 && base.Remove(keyword)) {
        authScheme = "NTLM";
        return true;
      }
      if (keyComparer.Compare(keyword, "Auto Cache")==0 && base.Remove(keyword)) {
        autoCache = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "Cache Connection")==0 && base.Remove(keyword)) {
        cacheConnection = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Cache Location")==0 && base.Remove(keyword)) {
        cacheLocation = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Cache Metadata")==0 && base.Remove(keyword)) {
        cacheMetadata = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "File")==0 && base.Remove(keyword)) {
        file = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Firewall Password")==0 && base.Remove(keyword)) {
        firewallPassword = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Firewall Port")==0 && base.Remove(keyword)) {
        firewallPort = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Firewall Server")==0 && base.Remove(keyword)) {
        firewallServer = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Firewall Type")==0 && base.Remove(keyword)) {
        firewallType = "NONE";
        return true;
      }
      if (keyComparer.Compare(keyword, "Firewall User")==0 && base.Remove(keyword)) {
        firewallUser = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Folder")==0 && base.Remove(keyword)) {
        folder = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Include Dual Table")==0 && base.Remove(keyword)) {
        includeDualTable = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "Library")==0 && base.Remove(keyword)) {
        library = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Limit Key Size")==0 && base.Remove(keyword)) {
        limitKeySize = "255";
        return true;
      }
      if (keyComparer.Compare(keyword, "Location")==0 && base.Remove(keyword)) {
        location = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Logfile")==0 && base.Remove(keyword)) {
        logfile = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Map To Int")==0 && base.Remove(keyword)) {
        mapToInt = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "Map To Long Varchar")==0 && base.Remove(keyword)) {
        mapToLongVarchar = "-1";
        return true;
      }
      if (keyComparer.Compare(keyword, "Map To WVarchar")==0 && base.Remove(keyword)) {
        mapToWVarchar = true;
        return true;
      }
      if (keyComparer.Compare(keyword, "Maximum Column Size")==0 && base.Remove(keyword)) {
        maximumColumnSize = "16000";
        return true;
      }
      if (keyComparer.Compare(keyword, "Max Log File Size")==0 && base.Remove(keyword)) {
        maxLogFileSize = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Offline")==0 && base.Remove(keyword)) {
        offline = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "Other")==0 && base.Remove(keyword)) {
        other = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Password")==0 && base.Remove(keyword)) {
        password = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy Auth Scheme")==0 && base.Remove(keyword)) {
        proxyAuthScheme = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy Auto Detect")==0 && base.Remove(keyword)) {
        proxyAutoDetect = true;
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy Password")==0 && base.Remove(keyword)) {
        proxyPassword = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy Port")==0 && base.Remove(keyword)) {
        proxyPort = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy Server")==0 && base.Remove(keyword)) {
        proxyServer = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy SSL Type")==0 && base.Remove(keyword)) {
        proxySSLType = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Proxy User")==0 && base.Remove(keyword)) {
        proxyUser = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Pseudo Columns")==0 && base.Remove(keyword)) {
        pseudoColumns = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Query Cache")==0 && base.Remove(keyword)) {
        queryCache = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Readonly")==0 && base.Remove(keyword)) {
        readOnly = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "RTK")==0 && base.Remove(keyword)) {
        rtk = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Share Point Edition")==0 && base.Remove(keyword)) {
        sharePointEdition = "SharePoint Online";
        return true;
      }
      if (keyComparer.Compare(keyword, "SSL Cert")==0 && base.Remove(keyword)) {
        sslCert = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Tables")==0 && base.Remove(keyword)) {
        tables = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Timeout")==0 && base.Remove(keyword)) {
        timeout = "60";
        return true;
      }
      if (keyComparer.Compare(keyword, "Upper Case Identifiers")==0 && base.Remove(keyword)) {
        upperCaseIdentifiers = false;
        return true;
      }
      if (keyComparer.Compare(keyword, "URL")==0 && base.Remove(keyword)) {
        url = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "User")==0 && base.Remove(keyword)) {
        user = "";
        return true;
      }
      if (keyComparer.Compare(keyword, "Verbosity")==0 && base.Remove(keyword)) {
        verbosity = "1";
        return true;
      }
      // Reached for keywords outside the typed list, which are never passed to base.Remove, and
      // for typed keywords that have no entry in the base store.
      return false;
    }
    /// <summary>
    /// Builds the exception but does not throw it; the indexer throws the result. The keyword is
    /// the single argument for the '{0}' placeholder in the message template.
    /// </summary>
    private Exception KeywordNotSupported(string keyword) {
      return new ArgumentException(MessageFormatter.s("Keyword not supported: \'{0}\'", new object[] { keyword }));
    }
    /// <summary>
    /// Every value becomes text via Convert.ToString before it is stored. Booleans land as "True"
    /// or "False", and a null string, passed as object, becomes an empty string.
    /// </summary>
    private void SetBaseValue(string keyword, object value) {
      base[keyword] = System.Convert.ToString(value);
    }
    /// <summary>
    /// Creates the dictionary on the first call and returns that same instance until Clear sets it
    /// to null, so callers add entries in place. The new Dictionary uses the default case-sensitive
    /// key comparison.
    /// </summary>
    internal Dictionary<string, string> GetAdditionalProperties () {
      if (additionalProperties == null) {
        additionalProperties = new Dictionary<string, string>();
      }
      return additionalProperties;
    }
    /// <summary>
    /// Returns the built-in names plus any listed under the "UndocumentedProperties" setting read
    /// through AppSettings.f.i. The lookup happens only on the first call.
    /// </summary>
    private List<string> GetUndocumentedProperties () {
      if (undocumentedProperties == null) {
        undocumentedProperties = GetDefaultUndocumentedProperties();
        var configured = "";
        configured = AppSettings.f.i("UndocumentedProperties");
        if (!string.IsNullOrEmpty(configured)) {
          // Each name returned by ytj.e is normalized below before it is added.
          var names = ytj.e(configured, true, ",");
          foreach (string name in names) {
            // Lowercases the name with the current culture and removes all whitespace anywhere in
            // it, so " Cache Duration " becomes "cacheduration". That is the same shape as the
            // built-in names.
            var normalized = Regex.Replace(name.ToLower(), "\\s+", string.Empty);
            // List.Add keeps duplicates, so a configured name equal to a built-in one appears
            // twice in the list.
            undocumentedProperties.Add(normalized);
          }
        }
      }
      return undocumentedProperties;
    }
    /// <summary>
    /// Returns a new list on every call, so names appended in GetUndocumentedProperties never reach
    /// a shared instance. The entries are already lowercase with no spaces, matching the normalized
    /// form.
    /// </summary>
    private static List<string> GetDefaultUndocumentedProperties() {
      return new List<string>(new string[]{"allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout"});
    }
  }
}
