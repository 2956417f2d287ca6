using System;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

#pragma warning disable 1591

namespace SharePointProvider
{
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing.Design;
  using System.Windows.Forms;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>SharePoint ODBC Connection Settings</summary>
  [DefaultProperty("URL")]
  [TypeConverter(typeof(ConnectionStringConverter))]
  internal partial class SharePointConnectionStringBuilder : DbConnectionStringBuilder {		
    public SharePointConnectionStringBuilder() : this(String.Empty) {}

    /// <summary>
    /// Fields are reset first so that any key the connection string leaves out keeps its default,
    /// rather than the zero value of its type. For example, "Continue On Error" stays true and
    /// "Timeout" stays "60".
    /// </summary>
    public SharePointConnectionStringBuilder(string connectionString) {
      Clear();
      SetConnectionString(connectionString);
    }

    /// <summary>
    /// A null or empty string is never parsed. The builder instead loads the default connection
    /// string, so a builder made with no arguments carries the defaults in its keyword store as
    /// well as in its fields.
    /// </summary>
    public void SetConnectionString(string connectionString) {
      if (String.IsNullOrEmpty(connectionString)) {
        // Assigning ConnectionString makes the base class parse the text and route each pair
        // through the indexer setter. An unsupported keyword therefore throws here.
        this.ConnectionString = this.GetDefaultConnectionString();
      } else {
        this.ConnectionString = connectionString;
      }
    }

    string authCookie;
    /// <summary>
    /// The cookie to use for authenticating to the online SharePoint server.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Auth Cookie")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The cookie to use for authenticating to the online SharePoint server.")]
    public string AuthCookie {
      get { return authCookie; }
      // Each setter updates the field first and the keyword store second, so the property and the
      // connection string stay in step. The store key must match the one in Keys and in Remove.
      set { authCookie = value; SetValue("Auth Cookie", value); }
    }

    /// <summary>
    /// The accepted list applies in the property editor through AllowedValuesConverter. Text
    /// assigned directly or parsed from a connection string is not checked here.
    /// </summary>
    string authScheme;
    /// <summary>
    /// The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, FORMS, NONE, NEGOTIATE, and KERBEROSDELEGATION.
    /// </summary>
    [AllowedValues("NTLM,BASIC,DIGEST,FORMS,NONE,NEGOTIATE,KERBEROSDELEGATION")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Auth Scheme")]
    [Category("Authentication")]
    [DefaultValue("NTLM")]
    [TypeConverter(typeof(AllowedValuesConverter))]
    [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, FORMS, NONE, NEGOTIATE, and KERBEROSDELEGATION.")]
    public string AuthScheme {
      get { return authScheme; }
      set { authScheme = value; SetValue("Auth Scheme", value); }
    }

    bool autoCache;
    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The AutoCache property controls automatic caching of data.")]
    public bool AutoCache {
      get { return autoCache; }
      set { autoCache = value; SetValue("Auto Cache", value); }
    }

    string cacheConnection;
    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The connection string for the cache database.")]
    public string CacheConnection {
      get { return cacheConnection; }
      set { cacheConnection = value; SetValue("Cache Connection", value); }
    }

    string cacheLocation;
    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Specifies the path to the cache when caching to a file.")]
    public string CacheLocation {
      get { return cacheLocation; }
      set { cacheLocation = value; SetValue("Cache Location", value); }
    }

    bool cacheMetadata;
    /// <summary>
    /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    public bool CacheMetadata {
      get { return cacheMetadata; }
      set { cacheMetadata = value; SetValue("Cache Metadata", value); }
    }

    /// <summary>
    /// The category is an empty string, so the grid groups this with the other uncategorized
    /// settings.
    /// </summary>
    string calculatedDataType;
    /// <summary>
    /// The data type to be used for calculated fields.
    /// </summary>
    [AllowedValues("Boolean,Date,DateTime,Double,Integer,String")]
    [Category("")]
    [DisplayName("Calculated Data Type")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(AllowedValuesConverter))]
    [Description("The data type to be used for calculated fields.")]
    public string CalculatedDataType {
      get { return calculatedDataType; }
      set { calculatedDataType = value; SetValue("Calculated Data Type", value); }
    }

    bool continueOnError;
    /// <summary>
    /// Indicates whether or not to continue updating items in a batch after an error.
    /// </summary>
    [Category("")]
    [DisplayName("Continue On Error")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicates whether or not to continue updating items in a batch after an error.")]
    public bool ContinueOnError {
      get { return continueOnError; }
      set { continueOnError = value; SetValue("Continue On Error", value); }
    }

    bool createIDColumns;
    /// <summary>
    /// Indicates whether or not to create supplemental ID columns for SharePoint columns that use values from information stored in other Lists.
    /// </summary>
    [Category("")]
    [DisplayName("Create ID Columns")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicates whether or not to create supplemental ID columns for SharePoint columns that use values from information stored in other Lists.")]
    public bool CreateIdColumns {
      get { return createIDColumns; }
      set { createIDColumns = value; SetValue("Create ID Columns", value); }
    }

    /// <summary>
    /// The value is masked in the property grid, but it is stored as plain text in the keyword
    /// store and in the connection string.
    /// </summary>
    string firewallPassword;
    /// <summary>
    /// A password, if authentication is required to connect through a firewall.
    /// </summary>
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Password")]
    [DefaultValue("")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [Category("Firewall")]
    public string FirewallPassword {
      get { return firewallPassword; }
      set { firewallPassword = value; SetValue("Firewall Password", value); }
    }

    /// <summary>
    /// The port is held as text and is not checked to be a number.
    /// </summary>
    string firewallPort;
    /// <summary>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </summary>
    [DisplayName("Firewall Port")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [Category("Firewall")]
    public string FirewallPort {
      get { return firewallPort; }
      set { firewallPort = value; SetValue("Firewall Port", value); }
    }

    string firewallServer;
    /// <summary>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Server")]
    [DefaultValue("")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [Category("Firewall")]
    public string FirewallServer {
      get { return firewallServer; }
      set { firewallServer = value; SetValue("Firewall Server", value); }
    }

    /// <summary>
    /// The allowed values only feed the editor's drop-down list. The setter itself stores any
    /// string.
    /// </summary>
    string firewallType;
    /// <summary>
    /// The type of firewall to connect through.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Type")]
    [TypeConverter(typeof(AllowedValuesConverter))]
    [DefaultValue("NONE")]
    [AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Description("The type of firewall to connect through.")]
    [Category("Firewall")]
    public string FirewallType {
      get { return firewallType; }
      set { firewallType = value; SetValue("Firewall Type", value); }
    }

    string firewallUser;
    /// <summary>
    /// The user name to authenticate with the firewall.
    /// </summary>
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The user name to authenticate with the firewall.")]
    [Category("Firewall")]
    public string FirewallUser {
      get { return firewallUser; }
      set { firewallUser = value; SetValue("Firewall User", value); }
    }

    string folderOption;
    /// <summary>
    /// An option to determine how to display folders in results. Enter either FilesOnly, FilesAndFolders, Recursive, or RecursiveAll.
    /// </summary>
    [TypeConverter(typeof(AllowedValuesConverter))]
    [DefaultValue("RecursiveAll")]
    [AllowedValues("FilesOnly,FilesAndFolders,Recursive,RecursiveAll")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Folder Option")]
    [Category("")]
    [Description("An option to determine how to display folders in results. Enter either FilesOnly, FilesAndFolders, Recursive, or RecursiveAll.")]
    public string FolderOption {
      get { return folderOption; }
      set { folderOption = value; SetValue("Folder Option", value); }
    }

    bool includeDualTable;
    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    [DisplayName("Include Dual Table")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [Category("")]
    public bool IncludeDualTable {
      get { return includeDualTable; }
      set { includeDualTable = value; SetValue("Include Dual Table", value); }
    }

    string kerberosSPN;
    /// <summary>
    /// The Service Principal Name for the Kerberos Domain Controller.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Kerberos SPN")]
    [DefaultValue("")]
    [Description("The Service Principal Name for the Kerberos Domain Controller.")]
    [Category("Kerberos")]
    public string KerberosSpn {
      get { return kerberosSPN; }
      set { kerberosSPN = value; SetValue("Kerberos SPN", value); }
    }

    /// <summary>
    /// Kept as a string like the other numeric settings. The text is stored as given and not
    /// checked here, so "abc" is accepted.
    /// </summary>
    string limitKeySize;
    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    [DisplayName("Limit Key Size")]
    [DefaultValue("255")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum length of a primary key column.")]
    [Category("")]
    public string LimitKeySize {
      get { return limitKeySize; }
      set { limitKeySize = value; SetValue("Limit Key Size", value); }
    }

    /// <summary>
    /// Edited through SchemaLocationEditor. The editor's result is stored as an ordinary string.
    /// </summary>
    string location;
    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    [Editor(typeof(SchemaLocationEditor), typeof(UITypeEditor))]
    [DisplayName("Location")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [Category("Schema")]
    public string Location {
      get { return location; }
      set { location = value; SetValue("Location", value); }
    }

    /// <summary>
    /// The property name is spelled Logfile, and the store key is "Logfile". That key must match
    /// the entries in Keys and Remove.
    /// </summary>
    string logFile;
    /// <summary>
    /// A path to the log file.
    /// </summary>
    [DisplayName("Logfile")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(LogFileEditor), typeof(UITypeEditor))]
    [Description("A path to the log file.")]
    [Category("Logging")]
    public string Logfile {
      get { return logFile; }
      set { logFile = value; SetValue("Logfile", value); }
    }

    bool mapToInt;
    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    /// </summary>
    [DisplayName("Map To Int")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [Category("")]
    public bool MapToInt {
      get { return mapToInt; }
      set { mapToInt = value; SetValue("Map To Int", value); }
    }

    /// <summary>
    /// The default is the string "-1", matching both Clear and Remove.
    /// </summary>
    string mapToLongVarchar;
    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    [DisplayName("Map To Long Varchar")]
    [DefaultValue("-1")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [Category("")]
    public string MapToLongVarchar {
      get { return mapToLongVarchar; }
      set { mapToLongVarchar = value; SetValue("Map To Long Varchar", value); }
    }

    bool mapToWVarchar;
    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    /// </summary>
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [Category("")]
    public bool MapToWVarchar {
      get { return mapToWVarchar; }
      set { mapToWVarchar = value; SetValue("Map To WVarchar", value); }
    }

    /// <summary>
    /// The default "16000" is a string, matching the attribute, Clear and Remove.
    /// </summary>
    string maximumColumnSize;
    /// <summary>
    /// The maximum column size.
    /// </summary>
    [DisplayName("Maximum Column Size")]
    [DefaultValue("16000")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum column size.")]
    [Category("")]
    public string MaximumColumnSize {
      get { return maximumColumnSize; }
      set { maximumColumnSize = value; SetValue("Maximum Column Size", value); }
    }

    string maxLogFileSize;
    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [Category("Logging")]
    public string MaxLogFileSize {
      get { return maxLogFileSize; }
      set { maxLogFileSize = value; SetValue("Max Log File Size", value); }
    }

    bool offline;
    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    public bool Offline {
      get { return offline; }
      set { offline = value; SetValue("Offline", value); }
    }

    /// <summary>
    /// Holds free text that is stored as one value. Its inner contents are not split into separate
    /// keys here.
    /// </summary>
    string other;
    /// <summary>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </summary>
    [DisplayName("Other")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [Category("")]
    public string Other {
      get { return other; }
      set { other = value; SetValue("Other", value); }
    }

    /// <summary>
    /// The default "1000" is kept as text and restored by both Clear and Remove.
    /// </summary>
    string pageSize;
    /// <summary>
    /// The number of results to return per page of data retrieved from SharePoint.
    /// </summary>
    [DisplayName("Page Size")]
    [DefaultValue("1000")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The number of results to return per page of data retrieved from SharePoint.")]
    [Category("")]
    public string PageSize {
      get { return pageSize; }
      set { pageSize = value; SetValue("Page Size", value); }
    }

    /// <summary>
    /// Marked as required, like User, URL and Share Point Edition, so the settings dialog can check
    /// for these before it connects. It is masked in the grid but held as plain text.
    /// </summary>
    string password;
    /// <summary>
    /// The password used to authenticate the user.
    /// </summary>
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Password")]
    [DefaultValue("")]
    [Description("The password used to authenticate the user.")]
    [Category("Authentication")]
    [RequiredSetting]
    public string Password {
      get { return password; }
      set { password = value; SetValue("Password", value); }
    }

    /// <summary>
    /// The DefaultValue and the value restored by Clear are both an empty string. The description's
    /// default is not written into the store.
    /// </summary>
    string proxyAuthScheme;
    /// <summary>
    /// The proxy server authorization scheme (default: BASIC).
    /// </summary>
    [DisplayName("Proxy Auth Scheme")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [TypeConverter(typeof(AllowedValuesConverter))]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [Category("Proxy")]
    public string ProxyAuthScheme {
      get { return proxyAuthScheme; }
      set { proxyAuthScheme = value; SetValue("Proxy Auth Scheme", value); }
    }

    bool proxyAutoDetect;
    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    [DisplayName("Proxy Auto Detect")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    public bool ProxyAutoDetect {
      get { return proxyAutoDetect; }
      set { proxyAutoDetect = value; SetValue("Proxy Auto Detect", value); }
    }

    /// <summary>
    /// The value is masked in the grid only. The connection string still carries it as plain text.
    /// </summary>
    string proxyPassword;
    /// <summary>
    /// A password, if authenticating with a proxy server.
    /// </summary>
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Password")]
    [DefaultValue("")]
    [Description("A password, if authenticating with a proxy server.")]
    [Category("Proxy")]
    public string ProxyPassword {
      get { return proxyPassword; }
      set { proxyPassword = value; SetValue("Proxy Password", value); }
    }

    /// <summary>
    /// The port is held as a string, and an empty string is the stored default.
    /// </summary>
    string proxyPort;
    /// <summary>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Port")]
    [DefaultValue("")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [Category("Proxy")]
    public string ProxyPort {
      get { return proxyPort; }
      set { proxyPort = value; SetValue("Proxy Port", value); }
    }

    string proxyServer;
    /// <summary>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </summary>
    [DisplayName("Proxy Server")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [Category("Proxy")]
    public string ProxyServer {
      get { return proxyServer; }
      set { proxyServer = value; SetValue("Proxy Server", value); }
    }

    /// <summary>
    /// As with Proxy Auth Scheme, the stored default is an empty string, not the value named in the
    /// description.
    /// </summary>
    string proxySSLType;
    /// <summary>
    /// The SSL type to use when connecting to the proxy server (default: AUTO).
    /// </summary>
    [DisplayName("Proxy SSL Type")]
    [TypeConverter(typeof(AllowedValuesConverter))]
    [AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [Category("Proxy")]
    public string ProxySslType {
      get { return proxySSLType; }
      set { proxySSLType = value; SetValue("Proxy SSL Type", value); }
    }

    string proxyUser;
    /// <summary>
    /// A user name, if authentication is to be used for the proxy.
    /// </summary>
    [DisplayName("Proxy User")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [Category("Proxy")]
    public string ProxyUser {
      get { return proxyUser; }
      set { proxyUser = value; SetValue("Proxy User", value); }
    }

    string pseudoColumns;
    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("")]
    public string PseudoColumns {
      get { return pseudoColumns; }
      set { pseudoColumns = value; SetValue("Pseudo Columns", value); }
    }

    /// <summary>
    /// Empty by default. There is no numeric default in the store.
    /// </summary>
    string queryCache;
    /// <summary>
    /// The time duration, in seconds, for which the in-memory cached data is reused.
    /// </summary>
    [DisplayName("Query Cache")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [Category("Caching")]
    public string QueryCache {
      get { return queryCache; }
      set { queryCache = value; SetValue("Query Cache", value); }
    }

    /// <summary>
    /// The store key is "Readonly", not "Read Only". Keys and Remove use the same spelling.
    /// </summary>
    bool readOnly;
    /// <summary>
    /// You can use this property to enforce read-only access to SharePoint from the provider.
    /// </summary>
    [DisplayName("Readonly")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("You can use this property to enforce read-only access to SharePoint from the provider.")]
    [Category("")]
    public bool ReadOnly {
      get { return readOnly; }
      set { readOnly = value; SetValue("Readonly", value); }
    }

    /// <summary>
    /// Like the other settings, the value is stored as given and appears in the connection string.
    /// </summary>
    string rTK;
    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    [DisplayName("RTK")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    public string Rtk {
      get { return rTK; }
      set { rTK = value; SetValue("RTK", value); }
    }

    /// <summary>
    /// Setting the edition does not change any other setting. Online-only options such as Auth
    /// Cookie and STSURL are stored whatever the edition.
    /// </summary>
    string sharePointEdition;
    /// <summary>
    /// The edition of SharePoint being used. Set either SharePoint Online or SharePoint On-Premise.
    /// </summary>
    [AllowedValues("SharePoint Online,SharePoint OnPremise")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(AllowedValuesConverter))]
    [Category("Authentication")]
    [RequiredSetting]
    [DefaultValue("SharePoint OnPremise")]
    [DisplayName("Share Point Edition")]
    [Description("The edition of SharePoint being used. Set either SharePoint Online or SharePoint On-Premise.")]
    public string SharePointEdition {
      get { return sharePointEdition; }
      set { sharePointEdition = value; SetValue("Share Point Edition", value); }
    }

    bool showHiddenColumns;
    /// <summary>
    /// Boolean determining if hidden columns should be shown or not. If false, all hidden columns will be removed from the column listing.
    /// </summary>
    [DisplayName("Show Hidden Columns")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Boolean determining if hidden columns should be shown or not. If false, all hidden columns will be removed from the column listing.")]
    [Category("")]
    public bool ShowHiddenColumns {
      get { return showHiddenColumns; }
      set { showHiddenColumns = value; SetValue("Show Hidden Columns", value); }
    }

    bool showPredefinedColumns;
    /// <summary>
    /// Boolean determining if predefined columns should be shown or not. If false, all columns derived from a base type will be removed from the column listing.
    /// </summary>
    [DisplayName("Show Predefined Columns")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Boolean determining if predefined columns should be shown or not. If false, all columns derived from a base type will be removed from the column listing.")]
    [Category("")]
    public bool ShowPredefinedColumns {
      get { return showPredefinedColumns; }
      set { showPredefinedColumns = value; SetValue("Show Predefined Columns", value); }
    }
    
    /// <summary>
    /// Edited as multi-line text, so the stored string may contain line breaks. These are written
    /// into the connection string with the rest of the value.
    /// </summary>
    string sSLCert;
    /// <summary>
    /// The certificate to be accepted from the server when connecting using SSL.
    /// </summary>
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [Category("")]
    [DisplayName("SSL Cert")]
    public string SslCert {
      get { return sSLCert; }
      set { sSLCert = value; SetValue("SSL Cert", value); }
    }

    string sTSURL;
    /// <summary>
    /// The URL of the security token service (STS). This value only needs to be set for SharePoint Online instances with local ADFS.
    /// </summary>
    [DisplayName("STSURL")]
    [DefaultValue("")]
    [Description("The URL of the security token service (STS). This value only needs to be set for SharePoint Online instances with local ADFS.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string StsUrl {
      get { return sTSURL; }
      set { sTSURL = value; SetValue("STSURL", value); }
    }

    /// <summary>
    /// The list is kept as one string. Splitting on commas is not done in this class.
    /// </summary>
    string tables;
    /// <summary>
    /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    /// </summary>
    [DisplayName("Tables")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [Category("Schema")]
    public string Tables {
      get { return tables; }
      set { tables = value; SetValue("Tables", value); }
    }

    /// <summary>
    /// The default "60" is a string. Clear and Remove both restore that same text.
    /// </summary>
    string timeout;
    /// <summary>
    /// The value in seconds until the timeout error is thrown, canceling the operation.
    /// </summary>
    [DisplayName("Timeout")]
    [DefaultValue("60")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [Category("")]
    public string Timeout {
      get { return timeout; }
      set { timeout = value; SetValue("Timeout", value); }
    }

    bool upperCaseIdentifiers;
    /// <summary>
    /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    [DisplayName("Upper Case Identifiers")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [Category("")]
    public bool UpperCaseIdentifiers {
      get { return upperCaseIdentifiers; }
      set { upperCaseIdentifiers = value; SetValue("Upper Case Identifiers", value); }
    }

    /// <summary>
    /// Required, with an empty default. A builder made from defaults therefore starts without a
    /// usable URL.
    /// </summary>
    string url;
    /// <summary>
    /// The base URL for the site.
    /// </summary>
    [DisplayName("URL")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [RequiredSetting]
    [Description("The base URL for the site.")]
    [Category("Authentication")]
    public string Url {
      get { return url; }
      set { url = value; SetValue("URL", value); }
    }

    bool useDisplayNames;
    /// <summary>
    /// Boolean determining if the display names for the columns should be used instead of the API names.
    /// </summary>
    [DisplayName("Use Display Names")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Boolean determining if the display names for the columns should be used instead of the API names.")]
    [Category("")]
    public bool UseDisplayNames {
      get { return useDisplayNames; }
      set { useDisplayNames = value; SetValue("Use Display Names", value); }
    }

    string user;
    /// <summary>
    /// The SharePoint user account used to authenticate.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("User")]
    [DefaultValue("")]
    [RequiredSetting]
    [Description("The SharePoint user account used to authenticate.")]
    [Category("Authentication")]
    public string User {
      get { return user; }
      set { user = value; SetValue("User", value); }
    }

    bool useSimpleNames;
    /// <summary>
    /// Boolean determining if simple names should be used for tables and columns.
    /// </summary>
    [DisplayName("Use Simple Names")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [Category("")]
    public bool UseSimpleNames {
      get { return useSimpleNames; }
      set { useSimpleNames = value; SetValue("Use Simple Names", value); }
    }

    bool useSSO;
    /// <summary>
    /// Whether or not to use Single Sign On with Active Directory Federation Services (ADFS) to authenticate to SharePoint.
    /// </summary>
    [DisplayName("Use SSO")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Whether or not to use Single Sign On with Active Directory Federation Services (ADFS) to authenticate to SharePoint.")]
    [Category("Authentication")]
    public bool UseSSO {
      get { return useSSO; }
      set { useSSO = value; SetValue("Use SSO", value); }
    }

    /// <summary>
    /// The default is "1" as text, matching Clear and Remove.
    /// </summary>
    string verbosity;
    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    public string Verbosity {
      get { return verbosity; }
      set { verbosity = value; SetValue("Verbosity", value); }
    }

    /// <summary>
    /// Replaces the base indexer so that an unknown keyword throws an exception instead of
    /// returning a value or being ignored. Parsing a ConnectionString goes through this setter for
    /// every pair it finds, so one unsupported key in an assigned string makes the whole assignment
    /// throw.
    /// </summary>
    public override object this[string keyword] {
      get {
        object value;
        // A keyword counts as present only when TryGetValue finds it. A known keyword that has
        // never been stored, or has been removed, also takes the throwing branch.
        if (TryGetValue(keyword, out value)) {
          return value;
        } else {
          throw ADOException(keyword);
        }
      }
      set {
        // TrySetValue decides whether the keyword is accepted. When it returns false, nothing is
        // stored and the caller gets the same exception as an unknown read.
        if(!TrySetValue(keyword, value)) {
          throw ADOException(keyword);
        }
      }
    }

    /// <summary>
    /// Restores every backing field to the same value as its DefaultValue attribute and as its
    /// branch in Remove. Change all three places together, or the property grid, a reset and a
    /// single-key removal will disagree about the default. Numeric settings are kept as strings,
    /// such as "255", "16000", "-1", "1000" and "60", because the setters store everything as text.
    /// base.Clear empties the keyword store as well.
    /// </summary>
    public override void Clear() {
      base.Clear();
      this.authCookie = "";
      this.authScheme = "NTLM";
      this.autoCache = false;
      this.cacheConnection = "";
      this.cacheLocation = "";
      this.cacheMetadata = false;
      this.calculatedDataType = "";
      this.continueOnError = true;
      this.createIDColumns = true;
      this.firewallPassword = "";
      this.firewallPort = "";
      this.firewallServer = "";
      this.firewallType = "NONE";
      this.firewallUser = "";
      this.folderOption = "RecursiveAll";
      this.includeDualTable = false;
      this.kerberosSPN = "";
      this.limitKeySize = "255";
      this.location = "";
      this.logFile = "";
      this.mapToInt = false;
      this.mapToLongVarchar = "-1";
      this.mapToWVarchar = true;
      this.maximumColumnSize = "16000";
      this.maxLogFileSize = "";
      this.offline = false;
      this.other = "";
      this.pageSize = "1000";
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
      this.readOnly = false;
      this.rTK = "";
      this.sharePointEdition = "SharePoint OnPremise";
      this.showHiddenColumns = false;
      this.showPredefinedColumns = true;
      this.sSLCert = "";
      this.sTSURL = "";
      this.tables = "";
      this.timeout = "60";
      this.upperCaseIdentifiers = false;
      this.url = "";
      this.useDisplayNames = false;
      this.user = "";
      this.useSimpleNames = false;
      this.useSSO = false;
      this.verbosity = "1";
      // Dropping the dictionary makes the next GetSettings call hand out a fresh, empty one.
      // Earlier settings do not survive a Clear.
      this.parameters = null;
    }

    /// <summary>
    /// The keyword list is built on the first read and then reused. Its entries must match, letter
    /// for letter, the names passed to SetValue and compared in Remove. A key added to only one of
    /// these places would be settable but not listed, or listed but not removable.
    /// </summary>
    ReadOnlyCollection<string> _knownKeywordsList = null;
    /// <summary>
    /// Keyword matching in Remove ignores case and uses ordinal comparison, so the result does not
    /// depend on the current culture.
    /// </summary>
    StringComparer keywordComparer = StringComparer.OrdinalIgnoreCase;
    public override ICollection Keys {
      get {
        if (_knownKeywordsList == null) {
              List<string> tmp = new List<string>();
              tmp.Add("Auth Cookie");
              tmp.Add("Auth Scheme");
              tmp.Add("Auto Cache");
              tmp.Add("Cache Connection");
              tmp.Add("Cache Location");
              tmp.Add("Cache Metadata");
              tmp.Add("Calculated Data Type");
              tmp.Add("Continue On Error");
              tmp.Add("Create ID Columns");
              tmp.Add("Firewall Password");
              tmp.Add("Firewall Port");
              tmp.Add("Firewall Server");
              tmp.Add("Firewall Type");
              tmp.Add("Firewall User");
              tmp.Add("Folder Option");
              tmp.Add("Include Dual Table");
              tmp.Add("Kerberos SPN");
              tmp.Add("Limit Key Size");
              tmp.Add("Location");
              tmp.Add("Logfile");
              tmp.Add("Map To Int");
              tmp.Add("Map To Long Varchar");
              tmp.Add("Map To WVarchar");
              tmp.Add("Maximum Column Size");
              tmp.Add("Max Log File Size");
              tmp.Add("Offline");
              tmp.Add("Other");
              tmp.Add("Page Size");
              tmp.Add("Password");
              tmp.Add("Proxy Auth Scheme");
              tmp.Add("Proxy Auto Detect");
              tmp.Add("Proxy Password");
              tmp.Add("Proxy Port");
              tmp.Add("Proxy Server");
              tmp.Add("Proxy SSL Type");
              tmp.Add("Proxy User");
              tmp.Add("Pseudo Columns");
              tmp.Add("Query Cache");
              tmp.Add("Readonly");
              tmp.Add("RTK");
              tmp.Add("Share Point Edition");
              tmp.Add("Show Hidden Columns");
              tmp.Add("Show Predefined Columns");
              tmp.Add("SSL Cert");
              tmp.Add("STSURL");
              tmp.Add("Tables");
              tmp.Add("Timeout");
              tmp.Add("Upper Case Identifiers");
              tmp.Add("URL");
              tmp.Add("Use Display Names");
              tmp.Add("User");
              tmp.Add("Use Simple Names");
              tmp.Add("Use SSO");
              tmp.Add("Verbosity");
              // The list is wrapped as read-only so that callers cannot add or drop keywords
              // through Keys.
              this._knownKeywordsList = new ReadOnlyCollection<string>(tmp.ToArray());
          }
        return this._knownKeywordsList;
      }
    }

    /// <summary>
    /// Removes one keyword from the store and puts its backing field back to the default. Matching
    /// ignores case, so "auth cookie" and "AUTH COOKIE" both match "Auth Cookie". The field is
    /// reset only when the base store actually held the key. If the key was never stored, this
    /// returns false and the field keeps whatever value it had. A keyword that is not in the list
    /// also returns false and changes nothing.
    /// </summary>
    public override bool Remove(string keyword) {
      if (keywordComparer.Compare(keyword, "Auth Cookie") == 0) {
        // The base call must come first. It decides the return value, and it keeps the field from
        // being reset when nothing was removed.
        if (!base.Remove(keyword))
          return false;
        this.authCookie = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Auth Scheme") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.authScheme = "NTLM";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Auto Cache") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.autoCache = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Cache Connection") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.cacheConnection = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Cache Location") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.cacheLocation = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Cache Metadata") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.cacheMetadata = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Calculated Data Type") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.calculatedDataType = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Continue On Error") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.continueOnError = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Create ID Columns") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.createIDColumns = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Password") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.firewallPassword = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Port") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.firewallPort = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Server") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.firewallServer = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall Type") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.firewallType = "NONE";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Firewall User") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.firewallUser = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Folder Option") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.folderOption = "RecursiveAll";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Include Dual Table") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.includeDualTable = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Kerberos SPN") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.kerberosSPN = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Limit Key Size") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.limitKeySize = "255";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Location") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.location = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Logfile") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.logFile = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Map To Int") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.mapToInt = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Map To Long Varchar") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.mapToLongVarchar = "-1";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Map To WVarchar") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.mapToWVarchar = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Maximum Column Size") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.maximumColumnSize = "16000";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Max Log File Size") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.maxLogFileSize = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Offline") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.offline = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Other") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.other = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Page Size") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.pageSize = "1000";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Password") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.password = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Auth Scheme") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxyAuthScheme = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Auto Detect") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxyAutoDetect = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Password") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxyPassword = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Port") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxyPort = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy Server") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxyServer = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy SSL Type") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxySSLType = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Proxy User") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.proxyUser = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Pseudo Columns") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.pseudoColumns = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Query Cache") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.queryCache = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Readonly") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.readOnly = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "RTK") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.rTK = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Share Point Edition") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.sharePointEdition = "SharePoint OnPremise";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Show Hidden Columns") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.showHiddenColumns = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Show Predefined Columns") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.showPredefinedColumns = true;
        return true;
      }
      if (keywordComparer.Compare(keyword, "SSL Cert") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.sSLCert = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "STSURL") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.sTSURL = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Tables") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.tables = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Timeout") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.timeout = "60";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Upper Case Identifiers") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.upperCaseIdentifiers = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "URL") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.url = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Use Display Names") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.useDisplayNames = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "User") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.user = "";
        return true;
      }
      if (keywordComparer.Compare(keyword, "Use Simple Names") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.useSimpleNames = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Use SSO") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.useSSO = false;
        return true;
      }
      if (keywordComparer.Compare(keyword, "Verbosity") == 0) {
        if (!base.Remove(keyword))
          return false;
        this.verbosity = "1";
        return true;
      }
      // Reached only for keywords outside the known list. They are neither removed nor reported as
      // errors.
      return false;
    }

    /// <summary>
    /// Builds the error thrown for any keyword the builder does not know. It is an
    /// ArgumentException whose message names the keyword, for example "Keyword not supported:
    /// 'Foo'". Both the indexer getter and the indexer setter use it, so reading and writing report
    /// an unknown key the same way.
    /// </summary>
    private Exception ADOException(string keyword) {
      string msg = "Keyword not supported: '{0}'";
      return new ArgumentException(ErrorFormatter.P(msg, new object[] { keyword }));
    }

    /// <summary>
    /// Every value is stored in the base dictionary as its string form. A bool becomes "True" or
    /// "False", and a null string is stored as an empty string. Typed values exist only in the
    /// backing fields. The base store always holds text.
    /// </summary>
    private void SetValue(string keyword, object value) {
      base[keyword] = Convert.ToString(value);
    }
    
    /// <summary>
    /// Created on first use and set back to null by Clear. Callers that keep a reference across a
    /// Clear go on holding the old dictionary.
    /// </summary>
    Dictionary<string, string> parameters;
    /// <summary>
    /// Never returns null, and always returns the same instance until the next Clear.
    /// </summary>
    internal Dictionary<string, string> GetSettings() {
      if (parameters == null) {
        parameters = new Dictionary<string, string>(); 
      }
      return parameters;
    }

    List<string> _undocumentedProperties;
    /// <summary>
    /// Built on first read and then cached for the life of the builder. Later changes to the
    /// connector setting are not seen.
    /// </summary>
    private List<string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          // A new list is taken each time, so appending the configured names never alters the
          // built-in set.
          _undocumentedProperties = GetUndocumentedProperties();
          var value = OperationRegistry.connectorSettings.w("UndocumentedProperties");
          // A missing or empty setting leaves only the built-in names.
          if (!String.IsNullOrEmpty(value)) {
            var props = PlatformHelper.x(value, true, ",");
            foreach(var prop in props) {
              // Configured names are lowercased and stripped of all whitespace to match the form
              // of the built-in names. For example, "Cache Command Timeout" becomes
              // "cachecommandtimeout". Names already in the list are added again rather than
              // merged.
              var p = Regex.Replace(prop.ToLower(), @"\s+", String.Empty);
              _undocumentedProperties.Add(p);
            }
          }                  
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// The names are lowercase with no spaces, which is the form that configured names are
    /// normalized to before they are appended.
    /// </summary>
    private static List<string> GetUndocumentedProperties() {
      return new List<string>(
          new[] { "allowreadonlycolumnsinupdate","cachecommandtimeout","cachetransactionsize","clientculture","culture","defaultcolumnsize","enablemultiplesyncs","executestoredprocforschema","ignoretypes","initiateoauth","maxlogsize","maxprecision","oauthrefreshtoken","oauthsettingslocation","preloaddatalocation","replaceinvaliddateswithnull","replicateignoredeletederrors","replicateinterval","replicatestartdate","schemacacheduration","supportaccesslinkedmode","timeout" }
      );
    }
  }
}

#pragma warning restore 1591
