/*
 * Exposes the provider's connection settings in two forms at once: as typed properties with
 * attributes for a designer property grid, and as keyword/value pairs in the
 * DbConnectionStringBuilder dictionary. Each property keeps its value in a private field. Every
 * set also writes the string form into the base dictionary under a spaced keyword such as "Cache
 * Location", so the fields and the dictionary move together. Clear and Remove put fields back to
 * their defaults, Keys reports the fixed keyword list, and the indexer reads through TryGetValue
 * and writes through K, throwing an ArgumentException when either one refuses. An empty connection
 * string is replaced with an Offline pair at construction, and two lazily built helpers hold a
 * metadata dictionary and a lowercased list of extra property names.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Drawing.Design;

using System.ComponentModel;
using System.ComponentModel.Design;

namespace App.Connector.Data
{
  [System.ComponentModel.DefaultProperty("OAuthJWTCert")]
  [TypeConverter(typeof(ConnectionStringBuilderConverter))]
  internal partial class ProviderConnectionStringBuilder : DbConnectionStringBuilder
  {
/// <summary>
/// Backing fields, one per keyword. Numeric settings such as Limit Key Size, Maximum Column Size,
/// Row Scan Depth and Timeout are stored as strings. Each initializer must match three other
/// places: the DefaultValue attribute of its property, the value assigned in Clear and the value
/// restored in Remove.
/// </summary>
private bool autoCache = false;
    private string cacheConnection = "";
    private string cacheLocation = "";
    private bool cacheMetadata = false;
    private string cacheProvider = "";
    private string firewallPassword = "";
    private string firewallPort = "";
    private string firewallServer = "";
    private string firewallType = "NONE";
    private string firewallUser = "";
    private bool header = true;
    private bool includeDualTable = false;
    private string limitKeySize = "255";
    private string location = "";
    private string logfile = "";
    private bool mapToInt = false;
    private string mapToLongVarchar = "-1";
    private bool mapToWVarchar = true;
    private string maximumColumnSize = "16000";
    private string oauthClientId = "";
    private string oauthClientSecret = "";
    private string oauthJwtCert = "";
    private string oauthJwtCertPassword = "";
    private string oauthJwtCertSubject = "*";
    private string oauthJwtCertType = "";
    private string oauthJwtIssuer = "";
    private string oauthJwtSubject = "";
    private bool offline = false;
    private string other = "";
    private string proxyAuthScheme = "";
    private bool proxyAutoDetect = true;
    private string proxyPassword = "";
    private string proxyPort = "";
    private string proxyServer = "";
    private string proxySslType = "";
    private string proxyUser = "";
    private string pseudoColumns = "";
    private string queryCache = "";
    private bool isReadonly = false;
    private string rowScanDepth = "15";
    private string rtk = "";
    private string spreadsheet = "";
    private string sslCert = "";
    private bool supportEnhancedSql = true;
    private string tables = "";
    private string timeout = "60";
    private string typeDetectionScheme = "RowScan";
    private bool upperCaseIdentifiers = false;
    private string verbosity = "1";
    /// <summary>
    /// Created on the first call to GetMetadataCache and set back to null by Clear, so a cleared
    /// builder hands out a new, empty dictionary next time.
    /// </summary>
    private Dictionary<string, string> metadataCache = null;
    /// <summary>
    /// Filled once by GetUndocumentedProperties and kept for the builder's lifetime; Clear does not
    /// touch it, so names read from configuration on first use stay in effect.
    /// </summary>
    private List<string> undocumentedProperties = null;

    /// <summary>
    /// Chains to the string constructor with an empty string, which ends in the Offline pair built
    /// by BuildOfflineSetting rather than in an empty builder.
    /// </summary>
    public ProviderConnectionStringBuilder() : this("") {}
    /// <summary>
    /// Although declared after the constructor, field initializers run before any constructor body,
    /// so keys is null and comparer is set by the time Clear and SetConnectionString run. keys
    /// caches the list that the Keys getter builds.
    /// </summary>
    private ReadOnlyCollection<string> keys = null;
    /// <summary>
    /// Ordinal, case-insensitive matching used by Remove, so "timeout" and "TIMEOUT" both match the
    /// "Timeout" keyword.
    /// </summary>
    private StringComparer comparer = StringComparer.OrdinalIgnoreCase;

    public ProviderConnectionStringBuilder(string connectionString) 
    {
      // Resets the base dictionary and every field first, so Offline is false when
      // SetConnectionString falls back to BuildOfflineSetting.
      Clear();
      SetConnectionString(connectionString);
    }

    /// <summary>
    /// Accepts any string, but a null or empty one is replaced with the Offline pair, so this path
    /// never leaves the builder with an empty connection string.
    /// </summary>
    public void SetConnectionString(string connectionString)
    {
      // Assigning ConnectionString makes the base class clear its pairs through this class's
      // Clear, parse the text and pass each parsed keyword to this class's indexer setter. A
      // keyword that K refuses therefore raises the exception from CreateKeywordException.
      // Example: after Clear, an empty argument gives "Offline=False".
      bool isEmpty = string.IsNullOrEmpty(connectionString); if (isEmpty) { this.ConnectionString = BuildOfflineSetting(); } else { this.ConnectionString = connectionString; }
    }

    /// <summary>
    /// string.Format renders a bool as "True" or "False", so a fresh builder yields
    /// "Offline=False". The value is read through the property at call time, so calling this after
    /// Offline = true yields "Offline=True".
    /// </summary>
    public string BuildOfflineSetting() 
    {
      return string.Format("Offline={0}", this.Offline  );
    }
    /// <summary>
    /// Every property below follows one pattern. The getter returns the field; the setter stores
    /// the field and then calls SetValue, using the property's DisplayName text as the dictionary
    /// keyword. The attributes only drive designers: DefaultValue, DisplayName, Category and
    /// Description feed a property grid, and RefreshProperties.All makes the grid re-read every
    /// property after a change.
    /// </summary>
    [DefaultValue(false)]
    [DisplayName("Auto Cache")] 
    [Category("Caching")]
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool AutoCache 
    {
      get { return this.autoCache; }
      // SetValue writes "True" or "False", the Convert.ToString form of the bool, into the base
      // dictionary under "Auto Cache".
      set { this.autoCache = value; SetValue("Auto Cache", value); }
    }
    [DefaultValue("")]
    [DisplayName("Cache Connection")] 
    [Category("Caching")]
    [Description("The connection string for the cache database.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string CacheConnection 
    {
      get { return this.cacheConnection; }
      set { this.cacheConnection = value; SetValue("Cache Connection", value); }
    }
    [DefaultValue("")]
    [DisplayName("Cache Location")] 
    [Category("Caching")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string CacheLocation 
    {
      get { return this.cacheLocation; }
      set { this.cacheLocation = value; SetValue("Cache Location", value); }
    }
    [DefaultValue(false)]
    [DisplayName("Cache Metadata")] 
    [Category("Caching")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool CacheMetadata 
    {
      // Only the flag is stored here; nothing in this class reads CacheConnection or CacheLocation
      // to decide where metadata goes.
      get { return this.cacheMetadata; }
      set { this.cacheMetadata = value; SetValue("Cache Metadata", value); }
    }
    [DefaultValue("")]
    [DisplayName("Cache Provider")] 
    [Category("Caching")]
    [Description("The name of the provider to be used to cache data.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string CacheProvider 
    {
      get { return this.cacheProvider; }
      set { this.cacheProvider = value; SetValue("Cache Provider", value); }
    }
    /// <summary>
    /// PasswordPropertyText masks the value in a property grid. The text still goes into the base
    /// dictionary and so into ConnectionString, like any other value.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Firewall Password")] 
    [Category("Firewall")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [RefreshProperties(RefreshProperties.All)] 
[PasswordPropertyText(true)]
    public string FirewallPassword 
    {
      get { return this.firewallPassword; }
      set { this.firewallPassword = value; SetValue("Firewall Password", value); }
    }
    /// <summary>
    /// Held as a string like the other numeric settings, so any text passes through the setter
    /// unchanged.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Firewall Port")] 
    [Category("Firewall")]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string FirewallPort 
    {
      get { return this.firewallPort; }
      set { this.firewallPort = value; SetValue("Firewall Port", value); }
    }
    [DefaultValue("")]
    [DisplayName("Firewall Server")] 
    [Category("Firewall")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string FirewallServer 
    {
      get { return this.firewallServer; }
      set { this.firewallServer = value; SetValue("Firewall Server", value); }
    }
    /// <summary>
    /// The AllowedValues list, together with ValueListConverter, supplies the choices a designer
    /// offers; the setter itself stores whatever string it is given.
    /// </summary>
    [DefaultValue("NONE")]
    [TypeConverter(typeof(ValueListConverter))]
    [DisplayName("Firewall Type")] 
    [AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [Description("The type of firewall to connect through.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string FirewallType 
    {
      get { return this.firewallType; }
      set { this.firewallType = value; SetValue("Firewall Type", value); }
    }
    [DefaultValue("")]
    [DisplayName("Firewall User")] 
    [Category("Firewall")]
    [Description("The user name to authenticate with the firewall.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string FirewallUser 
    {
      get { return this.firewallUser; }
      set { this.firewallUser = value; SetValue("Firewall User", value); }
    }
    /// <summary>
    /// Defaults to true, as do MapToWVarchar, ProxyAutoDetect and SupportEnhancedSql; Clear and
    /// Remove restore true for each of the four.
    /// </summary>
    [DefaultValue(true)]
    [DisplayName("Header")] 
    [Category("")]
    [Description("Indicates whether or not the first row should be used as a column header.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool Header 
    {
      get { return this.header; }
      set { this.header = value; SetValue("Header", value); }
    }
    [DefaultValue(false)]
    [DisplayName("Include Dual Table")] 
    [Category("")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool IncludeDualTable 
    {
      get { return this.includeDualTable; }
      set { this.includeDualTable = value; SetValue("Include Dual Table", value); }
    }
    /// <summary>
    /// The default "255" is text, matching the field, Clear and Remove; a value assigned here
    /// reaches the dictionary unchanged.
    /// </summary>
    [DefaultValue("255")]
    [DisplayName("Limit Key Size")] 
    [Category("")]
    [Description("The maximum length of a primary key column.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string LimitKeySize 
    {
      get { return this.limitKeySize; }
      set { this.limitKeySize = value; SetValue("Limit Key Size", value); }
    }
    /// <summary>
    /// Editor attributes choose the designer dialog: DirectoryPathEditor here and FilePathEditor on
    /// Logfile, both registered as a UITypeEditor.
    /// </summary>
    [Editor(typeof(DirectoryPathEditor), typeof(UITypeEditor))]
    [DisplayName("Location")] 
    [Category("Schema")]
    [DefaultValue("")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Location 
    {
      get { return this.location; }
      set { this.location = value; SetValue("Location", value); }
    }
    [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("Logfile")] 
    [Category("Logging")]
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Logfile 
    {
      get { return this.logfile; }
      set { this.logfile = value; SetValue("Logfile", value); }
    }
    [DefaultValue(false)]
    [DisplayName("Map To Int")] 
    [Category("")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool MapToInt 
    {
      get { return this.mapToInt; }
      set { this.mapToInt = value; SetValue("Map To Int", value); }
    }
    [DefaultValue("-1")]
    [DisplayName("Map To Long Varchar")] 
    [Category("")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string MapToLongVarchar 
    {
      get { return this.mapToLongVarchar; }
      set { this.mapToLongVarchar = value; SetValue("Map To Long Varchar", value); }
    }
    [DefaultValue(true)]
    [DisplayName("Map To WVarchar")] 
    [Category("")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool MapToWVarchar 
    {
      get { return this.mapToWVarchar; }
      set { this.mapToWVarchar = value; SetValue("Map To WVarchar", value); }
    }
    [DefaultValue("16000")]
    [DisplayName("Maximum Column Size")] 
    [Category("")]
    [Description("The maximum column size.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string MaximumColumnSize 
    {
      get { return this.maximumColumnSize; }
      set { this.maximumColumnSize = value; SetValue("Maximum Column Size", value); }
    }
    /// <summary>
    /// The OAuth and JWT OAuth properties below are plain string holders; none of their setters
    /// checks a value or combines it with another property.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("OAuth Client Id")] 
    [Category("OAuth")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string OAuthClientId 
    {
      get { return this.oauthClientId; }
      set { this.oauthClientId = value; SetValue("OAuth Client Id", value); }
    }
    [DefaultValue("")]
    [DisplayName("OAuth Client Secret")] 
    [Category("OAuth")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string OAuthClientSecret 
    {
      get { return this.oauthClientSecret; }
      set { this.oauthClientSecret = value; SetValue("OAuth Client Secret", value); }
    }
    [DefaultValue("")]
    [DisplayName("OAuth JWT Cert")] 
    [Category("JWT OAuth")]
    [Description("The JWT Certificate store.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string OAuthJwtCert 
    {
      get { return this.oauthJwtCert; }
      set { this.oauthJwtCert = value; SetValue("OAuth JWT Cert", value); }
    }
    /// <summary>
    /// One of three properties marked PasswordPropertyText, with FirewallPassword and
    /// ProxyPassword; masking affects only the designer display.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("OAuth JWT Cert Password")] 
    [Category("JWT OAuth")]
    [Description("The password for the OAuth JWT certificate.")]
    [RefreshProperties(RefreshProperties.All)] 
[PasswordPropertyText(true)]
    public string OAuthJwtCertPassword 
    {
      get { return this.oauthJwtCertPassword; }
      set { this.oauthJwtCertPassword = value; SetValue("OAuth JWT Cert Password", value); }
    }
    [DefaultValue("*")]
    [DisplayName("OAuth JWT Cert Subject")] 
    [Category("JWT OAuth")]
    [Description("The subject of the OAuth JWT certificate.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string OAuthJwtCertSubject 
    {
      get { return this.oauthJwtCertSubject; }
      set { this.oauthJwtCertSubject = value; SetValue("OAuth JWT Cert Subject", value); }
    }
    [DefaultValue("")]
    [DisplayName("OAuth JWT Cert Type")] 
    [Category("JWT OAuth")]
    [Description("The type of key store containing the JWT Certificate.")]
    [RefreshProperties(RefreshProperties.All)] 
    [TypeConverter(typeof(ValueListConverter))]
    [AllowedValues("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    public string OAuthJwtCertType 
    {
      get { return this.oauthJwtCertType; }
      set { this.oauthJwtCertType = value; SetValue("OAuth JWT Cert Type", value); }
    }
    [DefaultValue("")]
    [DisplayName("OAuth JWT Issuer")] 
    [Category("JWT OAuth")]
    [Description("The issuer of the Java Web Token.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string OAuthJwtIssuer 
    {
      get { return this.oauthJwtIssuer; }
      set { this.oauthJwtIssuer = value; SetValue("OAuth JWT Issuer", value); }
    }
    [DefaultValue("")]
    [DisplayName("OAuth JWT Subject")] 
    [Category("JWT OAuth")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string OAuthJwtSubject 
    {
      get { return this.oauthJwtSubject; }
      set { this.oauthJwtSubject = value; SetValue("OAuth JWT Subject", value); }
    }
    /// <summary>
    /// Read by BuildOfflineSetting when the constructor gets an empty connection string.
    /// </summary>
    [DefaultValue(false)]
    [DisplayName("Offline")] 
    [Category("Caching")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool Offline 
    {
      get { return this.offline; }
      // Setting Offline puts an "Offline" pair in the dictionary, the same keyword the
      // constructor's fallback string supplies through ConnectionString.
      set { this.offline = value; SetValue("Offline", value); }
    }
    /// <summary>
    /// Kept as one opaque string; this class does not split it into separate pairs.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Other")] 
    [Category("")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Other 
    {
      get { return this.other; }
      set { this.other = value; SetValue("Other", value); }
    }
    [DefaultValue("")]
    [DisplayName("Proxy Auth Scheme")] 
    [Category("Proxy")]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [TypeConverter(typeof(ValueListConverter))]
    [AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)] 
    public string ProxyAuthScheme 
    {
      get { return this.proxyAuthScheme; }
      set { this.proxyAuthScheme = value; SetValue("Proxy Auth Scheme", value); }
    }
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")] 
    [Category("Proxy")]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool ProxyAutoDetect 
    {
      get { return this.proxyAutoDetect; }
      set { this.proxyAutoDetect = value; SetValue("Proxy Auto Detect", value); }
    }
    [DefaultValue("")]
    [DisplayName("Proxy Password")] 
    [Category("Proxy")]
    [Description("A password, if authenticating with a proxy server.")]
    [RefreshProperties(RefreshProperties.All)] 
[PasswordPropertyText(true)]
    public string ProxyPassword 
    {
      get { return this.proxyPassword; }
      set { this.proxyPassword = value; SetValue("Proxy Password", value); }
    }
    [DefaultValue("")]
    [DisplayName("Proxy Port")] 
    [Category("Proxy")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [RefreshProperties(RefreshProperties.All)] 
    public string ProxyPort 
    {
      get { return this.proxyPort; }
      set { this.proxyPort = value; SetValue("Proxy Port", value); }
    }
    [DefaultValue("")]
    [DisplayName("Proxy Server")] 
    [Category("Proxy")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string ProxyServer 
    {
      get { return this.proxyServer; }
      set { this.proxyServer = value; SetValue("Proxy Server", value); }
    }
    [DefaultValue("")]
    [DisplayName("Proxy SSL Type")] 
    [Category("Proxy")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [TypeConverter(typeof(ValueListConverter))]
    [AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
    [RefreshProperties(RefreshProperties.All)] 
    public string ProxySslType 
    {
      get { return this.proxySslType; }
      set { this.proxySslType = value; SetValue("Proxy SSL Type", value); }
    }
    [DefaultValue("")]
    [DisplayName("Proxy User")] 
    [Category("Proxy")]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string ProxyUser 
    {
      get { return this.proxyUser; }
      set { this.proxyUser = value; SetValue("Proxy User", value); }
    }
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")] 
    [Category("")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string PseudoColumns 
    {
      get { return this.pseudoColumns; }
      set { this.pseudoColumns = value; SetValue("Pseudo Columns", value); }
    }
    [DefaultValue("")]
    [DisplayName("Query Cache")] 
    [Category("Caching")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string QueryCache 
    {
      get { return this.queryCache; }
      set { this.queryCache = value; SetValue("Query Cache", value); }
    }
    [DefaultValue(false)]
    [DisplayName("Readonly")] 
    [Category("")]
    [Description("You can use this property to enforce read-only access to Google Spreadsheets from the provider.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool Readonly 
    {
      get { return this.isReadonly; }
      set { this.isReadonly = value; SetValue("Readonly", value); }
    }
    /// <summary>
    /// Text "15" by default. Its description ties it to TypeDetectionScheme being RowScan, but the
    /// setter stores it whatever that setting is.
    /// </summary>
    [DefaultValue("15")]
    [DisplayName("Row Scan Depth")] 
    [Category("")]
    [Description("Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string RowScanDepth 
    {
      get { return this.rowScanDepth; }
      set { this.rowScanDepth = value; SetValue("Row Scan Depth", value); }
    }
    /// <summary>
    /// The keyword is "RTK" in capitals; Remove still matches "rtk" because its comparer ignores
    /// case.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("RTK")] 
    [Category("")]
    [Description("The runtime key used for licensing.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Rtk 
    {
      get { return this.rtk; }
      set { this.rtk = value; SetValue("RTK", value); }
    }
    /// <summary>
    /// Spreadsheet is the only property here marked PrimaryProperty.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Spreadsheet")] 
    [Category("Authentication")]
    [Description("The name or feed link of the spreadsheet to be viewed.")]
    [RefreshProperties(RefreshProperties.All)] 
[PrimaryProperty]
    public string Spreadsheet 
    {
      get { return this.spreadsheet; }
      set { this.spreadsheet = value; SetValue("Spreadsheet", value); }
    }
    [DefaultValue("")]
    [DisplayName("SSL Cert")] 
    [Category("")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string SslCert 
    {
      get { return this.sslCert; }
      set { this.sslCert = value; SetValue("SSL Cert", value); }
    }
    [DefaultValue(true)]
    [DisplayName("Support Enhanced SQL")] 
    [Category("Data")]
    [Description("If the property is set to true, the provider will be able to handle SQL queries using a temporary database.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool SupportEnhancedSql 
    {
      get { return this.supportEnhancedSql; }
      set { this.supportEnhancedSql = value; SetValue("Support Enhanced SQL", value); }
    }
    /// <summary>
    /// Kept as the raw comma-separated text, for example "TableA,TableB"; this class does not split
    /// it into table names.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Tables")] 
    [Category("Schema")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Tables 
    {
      get { return this.tables; }
      set { this.tables = value; SetValue("Tables", value); }
    }
    /// <summary>
    /// "Timeout" is a keyword here and also appears, lowercased, in
    /// GetDefaultUndocumentedProperties' list.
    /// </summary>
    [DefaultValue("60")]
    [DisplayName("Timeout")] 
    [Category("")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Timeout 
    {
      get { return this.timeout; }
      set { this.timeout = value; SetValue("Timeout", value); }
    }
    /// <summary>
    /// Defaults to "RowScan", one of the two entries in its AllowedValues list "None,RowScan".
    /// </summary>
    [TypeConverter(typeof(ValueListConverter))]
    [DefaultValue("RowScan")]
    [DisplayName("Type Detection Scheme")] 
    [AllowedValues("None,RowScan")]
    [Category("")]
    [Description("Determines how to determine the data type of columns.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string TypeDetectionScheme 
    {
      get { return this.typeDetectionScheme; }
      set { this.typeDetectionScheme = value; SetValue("Type Detection Scheme", value); }
    }
    [DefaultValue(false)]
    [DisplayName("Upper Case Identifiers")] 
    [Category("")]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [RefreshProperties(RefreshProperties.All)] 
    public bool UpperCaseIdentifiers 
    {
      get { return this.upperCaseIdentifiers; }
      set { this.upperCaseIdentifiers = value; SetValue("Upper Case Identifiers", value); }
    }
    [DefaultValue("1")]
    [DisplayName("Verbosity")] 
    [Category("Logging")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [RefreshProperties(RefreshProperties.All)] 
    public string Verbosity 
    {
      get { return this.verbosity; }
      set { this.verbosity = value; SetValue("Verbosity", value); }
    }

    /// <summary>
    /// Both accessors throw the ArgumentException from CreateKeywordException instead of returning
    /// null or ignoring the write. Reads succeed only when TryGetValue reports the keyword, and
    /// writes succeed only when K returns true.
    /// </summary>
    public override object this[string keyword] 
    {
      get { 
        object result = null;
        // The exception depends on this result, not on the value, so a keyword that is found but
        // holds null is returned as null.
        bool found = TryGetValue(keyword, out result);
        if (found) { return result; } else { throw CreateKeywordException(keyword); }

      }
      // The base ConnectionString setter calls this for each parsed pair, so one refused keyword
      // makes the whole ConnectionString assignment throw.
      set { bool accepted = K(keyword, value); if (!accepted) { throw CreateKeywordException(keyword); } }
    }

    /// <summary>
    /// These defaults mirror the field initializers and the DefaultValue attributes; a change to
    /// one default has to be made in all three places and in Remove. base.Clear empties the base
    /// dictionary too.
    /// </summary>
    public override void Clear()
    {
        // The fields below are assigned directly, not through the property setters, so the
        // dictionary stays empty while the properties read back their defaults. Example: after
        // Clear, Timeout returns "60", yet ConnectionString holds no Timeout pair.
        base.Clear();
        autoCache = false;
    cacheConnection = "";
    cacheLocation = "";
    cacheMetadata = false;
    cacheProvider = "";
    firewallPassword = "";
    firewallPort = "";
    firewallServer = "";
    firewallType = "NONE";
    firewallUser = "";
    header = true;
    includeDualTable = false;
    limitKeySize = "255";
    location = "";
    logfile = "";
    mapToInt = false;
    mapToLongVarchar = "-1";
    mapToWVarchar = true;
    maximumColumnSize = "16000";
    oauthClientId = "";
    oauthClientSecret = "";
    oauthJwtCert = "";
    oauthJwtCertPassword = "";
    oauthJwtCertSubject = "*";
    oauthJwtCertType = "";
    oauthJwtIssuer = "";
    oauthJwtSubject = "";
    offline = false;
    other = "";
    proxyAuthScheme = "";
    proxyAutoDetect = true;
    proxyPassword = "";
    proxyPort = "";
    proxyServer = "";
    proxySslType = "";
    proxyUser = "";
    pseudoColumns = "";
    queryCache = "";
    isReadonly = false;
    rowScanDepth = "15";
    rtk = "";
    spreadsheet = "";
    sslCert = "";
    supportEnhancedSql = true;
    tables = "";
    timeout = "60";
    typeDetectionScheme = "RowScan";
    upperCaseIdentifiers = false;
    verbosity = "1";
      
      // Dropping the metadata dictionary makes GetMetadataCache start a new one; the
      // undocumented-property list and the cached keys are not reset here.
      metadataCache = null;
    }

    /// <summary>
    /// Returns the 49 keywords in the order the properties are declared. The list is fixed: it
    /// lists the supported keywords, not the pairs currently in the dictionary.
    /// </summary>
    public override System.Collections.ICollection Keys
    {
      get { 
        // Built lazily on the first read; later reads return the same ReadOnlyCollection instance.
        if (keys == null) {
          List<string> keyList = new List<string>();
            keyList.Add("Auto Cache");
            keyList.Add("Cache Connection");
            keyList.Add("Cache Location");
            keyList.Add("Cache Metadata");
            keyList.Add("Cache Provider");
            keyList.Add("Firewall Password");
            keyList.Add("Firewall Port");
            keyList.Add("Firewall Server");
            keyList.Add("Firewall Type");
            keyList.Add("Firewall User");
            keyList.Add("Header");
            keyList.Add("Include Dual Table");
            keyList.Add("Limit Key Size");
            keyList.Add("Location");
            keyList.Add("Logfile");
            keyList.Add("Map To Int");
            keyList.Add("Map To Long Varchar");
            keyList.Add("Map To WVarchar");
            keyList.Add("Maximum Column Size");
            keyList.Add("OAuth Client Id");
            keyList.Add("OAuth Client Secret");
            keyList.Add("OAuth JWT Cert");
            keyList.Add("OAuth JWT Cert Password");
            keyList.Add("OAuth JWT Cert Subject");
            keyList.Add("OAuth JWT Cert Type");
            keyList.Add("OAuth JWT Issuer");
            keyList.Add("OAuth JWT Subject");
            keyList.Add("Offline");
            keyList.Add("Other");
            keyList.Add("Proxy Auth Scheme");
            keyList.Add("Proxy Auto Detect");
            keyList.Add("Proxy Password");
            keyList.Add("Proxy Port");
            keyList.Add("Proxy Server");
            keyList.Add("Proxy SSL Type");
            keyList.Add("Proxy User");
            keyList.Add("Pseudo Columns");
            keyList.Add("Query Cache");
            keyList.Add("Readonly");
            keyList.Add("Row Scan Depth");
            keyList.Add("RTK");
            keyList.Add("Spreadsheet");
            keyList.Add("SSL Cert");
            keyList.Add("Support Enhanced SQL");
            keyList.Add("Tables");
            keyList.Add("Timeout");
            keyList.Add("Type Detection Scheme");
            keyList.Add("Upper Case Identifiers");
            keyList.Add("Verbosity");
          // Wrapping the array copy from ToArray means callers cannot add to the list, and the
          // collection does not share storage with keyList.
          keys = new ReadOnlyCollection<string>(keyList.ToArray());
        }
        return keys; 
      }
    }

    #pragma warning disable 109

    /// <summary>
    /// Checks the keyword against each of the 49 known keywords in turn, using the case-insensitive
    /// comparer. On a match where base.Remove also succeeds, it resets that field to the default
    /// Clear uses and returns true. Every other case, including an unknown keyword, falls through
    /// to return false without throwing.
    /// </summary>
    public override bool Remove(string keyword) 
    {
  // notRemoved is true when the names differ, or when the name matches but the dictionary has no
  // such pair. The || short-circuits, so base.Remove runs only for the matching keyword. Example:
  // after Timeout = "30", Remove("Timeout") drops the pair, sets timeout back to "60" and returns
  // true.
  bool notRemoved = (comparer.Compare(keyword, "Auto Cache") != 0 || !base.Remove(keyword));
        // If the keyword matched but no pair was present, the field keeps its value and every
        // later comparison fails, so the method ends by returning false.
        if (!notRemoved) { this.autoCache = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Cache Connection") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.cacheConnection = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Cache Location") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.cacheLocation = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Cache Metadata") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.cacheMetadata = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Cache Provider") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.cacheProvider = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Firewall Password") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.firewallPassword = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Firewall Port") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.firewallPort = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Firewall Server") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.firewallServer = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Firewall Type") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.firewallType = "NONE"; return true; }
  notRemoved = (comparer.Compare(keyword, "Firewall User") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.firewallUser = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Header") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.header = true; return true; }
  notRemoved = (comparer.Compare(keyword, "Include Dual Table") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.includeDualTable = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Limit Key Size") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.limitKeySize = "255"; return true; }
  notRemoved = (comparer.Compare(keyword, "Location") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.location = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Logfile") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.logfile = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Map To Int") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.mapToInt = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Map To Long Varchar") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.mapToLongVarchar = "-1"; return true; }
  notRemoved = (comparer.Compare(keyword, "Map To WVarchar") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.mapToWVarchar = true; return true; }
  notRemoved = (comparer.Compare(keyword, "Maximum Column Size") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.maximumColumnSize = "16000"; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth Client Id") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthClientId = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth Client Secret") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthClientSecret = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth JWT Cert") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthJwtCert = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth JWT Cert Password") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthJwtCertPassword = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth JWT Cert Subject") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthJwtCertSubject = "*"; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth JWT Cert Type") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthJwtCertType = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth JWT Issuer") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthJwtIssuer = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "OAuth JWT Subject") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.oauthJwtSubject = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Offline") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.offline = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Other") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.other = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy Auth Scheme") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxyAuthScheme = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy Auto Detect") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxyAutoDetect = true; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy Password") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxyPassword = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy Port") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxyPort = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy Server") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxyServer = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy SSL Type") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxySslType = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Proxy User") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.proxyUser = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Pseudo Columns") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.pseudoColumns = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Query Cache") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.queryCache = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Readonly") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.isReadonly = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Row Scan Depth") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.rowScanDepth = "15"; return true; }
  notRemoved = (comparer.Compare(keyword, "RTK") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.rtk = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Spreadsheet") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.spreadsheet = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "SSL Cert") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.sslCert = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Support Enhanced SQL") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.supportEnhancedSql = true; return true; }
  notRemoved = (comparer.Compare(keyword, "Tables") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.tables = ""; return true; }
  notRemoved = (comparer.Compare(keyword, "Timeout") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.timeout = "60"; return true; }
  notRemoved = (comparer.Compare(keyword, "Type Detection Scheme") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.typeDetectionScheme = "RowScan"; return true; }
  notRemoved = (comparer.Compare(keyword, "Upper Case Identifiers") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.upperCaseIdentifiers = false; return true; }
  notRemoved = (comparer.Compare(keyword, "Verbosity") != 0 || !base.Remove(keyword));
        if (!notRemoved) { this.verbosity = "1"; return true; }
// Reached for an unknown keyword, or for a known one that has no pair in the dictionary.
return false;
    }

    #pragma warning restore 109

    /// <summary>
    /// Builds the exception rather than throwing it, so both indexer accessors can throw it. The
    /// format and the keyword are passed to ResourceFormatter.t, and its result becomes the
    /// ArgumentException message.
    /// </summary>
    private   Exception CreateKeywordException(string keyword) 
    { string format = "Keyword not supported: '{0}'";
     Exception exception = new ArgumentException(ResourceFormatter.t(format, new object[1] { keyword }));
      return exception;
    }

    /// <summary>
    /// Writes through base[keyword], the base dictionary indexer, not this class's indexer, so
    /// property setters bypass K and never raise the keyword exception. Convert.ToString turns a
    /// bool into "True" or "False" and passes strings through as they are.
    /// </summary>
    private     void SetValue(string keyword, object value)
    {
      base[keyword] = Convert.ToString(value);
    }

    /// <summary>
    /// Returns the same dictionary on every call until Clear sets the field back to null; each new
    /// dictionary starts empty.
    /// </summary>
    internal  Dictionary<string, string> GetMetadataCache()
    {
      if (metadataCache == null) { metadataCache = new Dictionary<string, string>(); }
      return metadataCache;
    }

    // Undocumented Properties 
    private List<string> GetUndocumentedProperties()
    {
      // Built only on the first call; later calls return the cached list, including whatever the
      // configuration added at that time.
      if (undocumentedProperties == null)
      {
        // create base list
        undocumentedProperties = GetDefaultUndocumentedProperties();

        // extend with the configured list if present
        string customList = global::ConfigurationReader.Y("UndocumentedProperties");
        // Configured names are added only when the looked-up value is non-empty; otherwise the
        // list holds just the five defaults.
        if (!string.IsNullOrEmpty(customList))
        {
          // Each entry of the array returned by StringSplitter.Q is normalized before it is added.
          string[] items = StringSplitter.Q(customList, true, ",");
          for (int i = 0; i < items.Length;i++)
          {
            string item = items[i];
            // Lowercases the item and removes every run of whitespace, so " Max Rows " becomes
            // "maxrows", the same form as built-in names such as "maxprecision". Duplicates are
            // not filtered, so a configured "Timeout" adds a second "timeout".
            string name = System.Text.RegularExpressions.Regex.Replace(item.ToLower(), @"\s+", string.Empty);
            undocumentedProperties.Add(name);
          }
        }
      }
      return undocumentedProperties;
    }
    /// <summary>
    /// Returns a new list on each call, so the caller can add configured names without changing
    /// what later calls return.
    /// </summary>
    private static List<string> GetDefaultUndocumentedProperties()
    {
      // Five names, already lowercase and free of spaces, matching the normalization applied to
      // configured entries.
      return new List<string>(new string[] { "culture", "ignoretypes", "maxprecision", "initiateoauth", "timeout" });
    }
  }
}
