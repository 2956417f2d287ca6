/*
 * Holds the settings of a Dynamics CRM connection in two places at once: a typed backing field for
 * each setting, and the string store of DbConnectionStringBuilder, keyed by a spaced display name
 * such as "Auth Scheme". Each property setter first writes its field and then, through SetValue,
 * writes the string form to the base store, so the connection string the base class builds lists
 * only settings that were assigned. Keys from outside arrive through the indexer: TrySetValue
 * strips whitespace, lowercases the key and dispatches to the matching property, while TryGetValue
 * reads the typed property back. Keys that match no property but appear in the
 * undocumented-property list go to a separate dictionary instead. Clear and Remove reset fields to
 * the same defaults that the DefaultValue attributes declare, so those three places must change
 * together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Security.Cryptography;
using CrmConnector;
using System.Runtime.Versioning;

namespace SelneVio.DynamicsCRM {
  /// <summary>
  /// DefaultProperty names CRMVersion as the property a property grid selects first, and a property
  /// grid asks the type-level TypeConverter named here for the list of properties it shows.
  /// </summary>
  [ DefaultProperty("CRMVersion") ]
  [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderPropertySorter)) ]
  public class DynamicsCRMConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Chains with an empty string, which the ConnectionString setter replaces with
    /// GetDefaultConnectionString, so a new instance starts as "Offline=False" rather than as an
    /// empty string.
    /// </summary>
    public DynamicsCRMConnectionStringBuilder() : this("") {
    }
    /// <summary>
    /// Filled on the first read of Keys and returned unchanged after that.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal comparison that ignores case, used by every key match below, so "OFFLINE" and
    /// "offline" pick the same branch; it does not ignore spaces, so each caller decides whether to
    /// strip them first.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    public DynamicsCRMConnectionStringBuilder(string connString) {
      // Clear runs first so that every typed field holds its default before parsing starts;
      // GetDefaultConnectionString, which the setter evaluates, reads Offline from that reset
      // state.
      Clear();
      // This goes through this class's ConnectionString and not the base one, so a null or empty
      // argument becomes the default string.
      ConnectionString = connString;
    }

    /// <summary>
    /// This hides the base property instead of overriding it. The empty-to-default substitution
    /// therefore happens only when the caller's reference is typed as this class; through a
    /// DbConnectionStringBuilder reference, the base setter runs directly.
    /// </summary>
    public string ConnectionString {
      get { return base.ConnectionString; }
      set {
        if (string.IsNullOrEmpty(value)) {
          // Example: after Clear, Offline is false and the string assigned is "Offline=False".
          // Parsing it sends "Offline" back through TrySetValue, which stores the string "False"
          // in the base store under "Offline".
          base.ConnectionString = GetDefaultConnectionString();
        } else {
          // The base setter parses the pairs and hands each one to this class's indexer, so a key
          // that neither TrySetValue branch accepts makes the whole assignment throw the
          // ArgumentException built by InvalidKeyword.
          base.ConnectionString = value;
        }
      }
    }
    /// <summary>
    /// Reads the current Offline value, which bool formatting renders as "True" or "False"; for
    /// example, Offline = true gives "Offline=True". The value is read before the base setter
    /// clears anything, so a previously set Offline carries over.
    /// </summary>
    public string GetDefaultConnectionString() {
      return string.Format("Offline={0}", this.Offline);
    }


    #region Auth Scheme Property
    /// <summary>
    /// Typed copy that TryGetValue returns; the base store holds the same value as a string under
    /// "Auth Scheme". Clear and Remove assign this field directly and bypass the setter, so they
    /// leave the base store alone.
    /// </summary>
    string _AuthScheme;
    /// <summary>
    /// RefreshProperties.All makes a property grid re-read every property after this one changes;
    /// the same attribute appears on each setting in this class.
    /// </summary>
    [ Category("Authentication") ]
    [ DisplayName("Auth Scheme") ]
    [ Description("The authentication scheme used. Accepted entries are NTLM, BASIC, DIGEST, NONE, and KERBEROSDELEGATION.") ]
    [ DefaultValue("NTLM") ]
    [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter)) ]
    [ CandidateValue("NTLM,BASIC,DIGEST,NONE,KERBEROSDELEGATION") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string AuthScheme {
      get { return _AuthScheme; }
      // The field is written before the base store, so the two agree once the setter returns. The
      // value is not checked against the CandidateValue list here, so any string, such as "FOO",
      // is kept as given.
      set {
        _AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }
    #endregion
    #region Auto Cache Property
    /// <summary>
    /// Bool settings reach the base store as "True" or "False", because SetValue formats them with
    /// Convert.ToString.
    /// </summary>
    bool _AutoCache;
    [ Category("Caching") ]
    [ DisplayName("Auto Cache") ]
    [ Description("The AutoCache property controls automatic caching of data.") ]
    [ DefaultValue(false) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool AutoCache {
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }
    #endregion
    #region Cache Connection Property
    /// <summary>
    /// Empty by default; Clear and Remove put "" back rather than null, so readers never see null
    /// after a reset.
    /// </summary>
    string _CacheConnection;
    [ Category("Caching") ]
    [ DisplayName("Cache Connection") ]
    [ Description("The connection string for the cache database.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string CacheConnection {
      get { return _CacheConnection; }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }
    #endregion
    #region Cache Location Property
    string _CacheLocation;
    [ Category("Caching") ]
    [ DisplayName("Cache Location") ]
    [ Description("Specifies the path to the cache when caching to a file.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string CacheLocation {
      get { return _CacheLocation; }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }
    #endregion
    #region Cache Metadata Property
    /// <summary>
    /// Set through the indexer with Convert.ToBoolean: "true" and "False" parse, while text such as
    /// "yes" or "1" throws FormatException out of the indexer setter.
    /// </summary>
    bool _CacheMetadata;
    [ Category("Caching") ]
    [ DisplayName("Cache Metadata") ]
    [ Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.") ]
    [ DefaultValue(false) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool CacheMetadata {
      get { return _CacheMetadata; }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }
    #endregion
    #region Caller Id Property
    string _CallerId;
    [ Category("") ]
    [ DisplayName("Caller Id") ]
    [ Description("The Id of a user to impersonate when inserting or updating new records.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string CallerId {
      get { return _CallerId; }
      set {
        _CallerId = value;
        SetValue("Caller Id", value);
      }
    }
    #endregion
    #region CRM Version Property
    /// <summary>
    /// Defaults to "CRM 2011" in Clear, in Remove and in the DefaultValue attribute alike; changing
    /// the default means changing all three places.
    /// </summary>
    string _CRMVersion;
    [ Category("Authentication") ]
    [ DisplayName("CRM Version") ]
    [ Description("The type of Dynamics CRM server to which you are connecting. Accepted entries are CRM Online Office 365, CRM 2011, CRM 2011 IFD, CRM 4.0, CRM 4.0 IFD, CRM 2013, CRM 2013 IFD, CRM 2015, and CRM 2015 IFD.") ]
    [ DefaultValue("CRM 2011") ]
    [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter)) ]
    [ CandidateValue("CRM Online Office 365,CRM 2011,CRM 2011 IFD,CRM 4.0,CRM 4.0 IFD,CRM 2013,CRM 2013 IFD,CRM 2015,CRM 2015 IFD") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ MyBrowsableAttribute() ]
    public string CRMVersion {
      get { return _CRMVersion; }
      set {
        _CRMVersion = value;
        SetValue("CRM Version", value);
      }
    }
    #endregion
    #region Default Precision Property
    /// <summary>
    /// Kept as text so that "Auto" can sit alongside digits; nothing in this class checks the
    /// range, so "7" is stored as given.
    /// </summary>
    string _DefaultPrecision;
    [ Category("") ]
    [ DisplayName("Default Precision") ]
    [ Description("The currency precision that is used for pricing throughout the system. Valid values are 0-4 and Auto. If the value is Auto, the default value will be retrieved from the Dynamics CRM server.") ]
    [ DefaultValue("2") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string DefaultPrecision {
      get { return _DefaultPrecision; }
      set {
        _DefaultPrecision = value;
        SetValue("Default Precision", value);
      }
    }
    #endregion
    #region Device Credential Location Property
    /// <summary>
    /// Only the path string is kept; nothing in this class opens, reads or creates the file.
    /// </summary>
    string _DeviceCredentialLocation;
    [ Editor(typeof(FileSelector), typeof(UITypeEditor)) ]
    [ Category("") ]
    [ DisplayName("Device Credential Location") ]
    [ Description("The path to a file where device credentials are stored. If the file does not exist or is empty a new set of credentials will be generated and stored in that file.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string DeviceCredentialLocation {
      get { return _DeviceCredentialLocation; }
      set {
        _DeviceCredentialLocation = value;
        SetValue("Device Credential Location", value);
      }
    }
    #endregion
    #region Device Credential Password Property
    /// <summary>
    /// PasswordPropertyText affects only how a property grid displays the value; the setter still
    /// passes the plain string to the base store like any other setting.
    /// </summary>
    string _DeviceCredentialPassword;
    [ Category("") ]
    [ DisplayName("Device Credential Password") ]
    [ Description("The password used to encrypt or decrypt the credentials stored in the credentials file.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ PasswordPropertyText(true) ]
    public string DeviceCredentialPassword {
      get { return _DeviceCredentialPassword; }
      set {
        _DeviceCredentialPassword = value;
        SetValue("Device Credential Password", value);
      }
    }
    #endregion
    #region Device Name Property
    string _DeviceName;
    [ Category("") ]
    [ DisplayName("Device Name") ]
    [ Description("The device name used to authenticate along with a Windows Live Id.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string DeviceName {
      get { return _DeviceName; }
      set {
        _DeviceName = value;
        SetValue("Device Name", value);
      }
    }
    #endregion
    #region Device Password Property
    string _DevicePassword;
    [ Category("") ]
    [ DisplayName("Device Password") ]
    [ Description("The device password used to authenticate along with a Windows Live Id.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ PasswordPropertyText(true) ]
    public string DevicePassword {
      get { return _DevicePassword; }
      set {
        _DevicePassword = value;
        SetValue("Device Password", value);
      }
    }
    #endregion
    #region Firewall Password Property
    /// <summary>
    /// Written to the base store under "Firewall Password", like the other firewall settings that
    /// share this category.
    /// </summary>
    string _FirewallPassword;
    [ Category("Firewall") ]
    [ DisplayName("Firewall Password") ]
    [ Description("A password, if authentication is required to connect through a firewall.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ PasswordPropertyText(true) ]
    public string FirewallPassword {
      get { return _FirewallPassword; }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    #endregion
    #region Firewall Port Property
    /// <summary>
    /// A string, so TrySetValue passes through "8080" or any other text unchanged; no number
    /// parsing happens in this class.
    /// </summary>
    string _FirewallPort;
    [ Category("Firewall") ]
    [ DisplayName("Firewall Port") ]
    [ Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string FirewallPort {
      get { return _FirewallPort; }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    #endregion
    #region Firewall Server Property
    string _FirewallServer;
    [ Category("Firewall") ]
    [ DisplayName("Firewall Server") ]
    [ Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string FirewallServer {
      get { return _FirewallServer; }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    #endregion
    #region Firewall Type Property
    /// <summary>
    /// Defaults to "NONE" in Clear and Remove, which matches its DefaultValue attribute.
    /// </summary>
    string _FirewallType;
    [ Category("Firewall") ]
    [ DisplayName("Firewall Type") ]
    [ Description("The type of firewall to connect through.") ]
    [ DefaultValue("NONE") ]
    [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter)) ]
    [ CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string FirewallType {
      get { return _FirewallType; }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    #endregion
    #region Firewall User Property
    string _FirewallUser;
    [ Category("Firewall") ]
    [ DisplayName("Firewall User") ]
    [ Description("The user name to authenticate with the firewall.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string FirewallUser {
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    #endregion
    #region Location Property
    /// <summary>
    /// TryGetValue and TrySetValue compare the whole normalized key, so "location" reaches only
    /// this setting and never "cachelocation" or "devicecredentiallocation".
    /// </summary>
    string _Location;
    [ Category("Schema") ]
    [ DisplayName("Location") ]
    [ Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ Editor(typeof(FolderSelector), typeof(UITypeEditor)) ]
    public string Location {
      get { return _Location; }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }
    #endregion
    #region Logfile Property
    string _Logfile;
    [ Category("Logging") ]
    [ DisplayName("Logfile") ]
    [ Description("A path to the log file.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ Editor(typeof(FileSelector), typeof(UITypeEditor)) ]
    public string Logfile {
      get { return _Logfile; }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    #endregion
    #region Max Log File Size Property
    /// <summary>
    /// Stored verbatim, for example "10MB". The key "maxlogfilesize" is matched here, while
    /// "maxlogsize" is a different key that ends up in the undocumented-property dictionary.
    /// </summary>
    string _MaxLogFileSize;
    [ Category("Logging") ]
    [ DisplayName("Max Log File Size") ]
    [ Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string MaxLogFileSize {
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    #endregion
    #region Offline Property
    /// <summary>
    /// GetDefaultConnectionString reads only this setting, so its value decides what a null or
    /// empty connection string turns into.
    /// </summary>
    bool _Offline;
    [ Category("Caching") ]
    [ DisplayName("Offline") ]
    [ Description("Use offline mode to get the data from the cache instead of the live source.") ]
    [ DefaultValue(false) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool Offline {
      get { return _Offline; }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    #endregion
    #region Organization Name Property
    /// <summary>
    /// A plain string with an empty default; it is not combined with Url anywhere in this class.
    /// </summary>
    string _OrganizationName;
    [ Category("Authentication") ]
    [ DisplayName("Organization Name") ]
    [ Description("The name of organization. In Dynamics CRM 4.0 without IFD, the organization is specified in the URL; for example, http://website/organizationname. In Dynamics CRM 4.0 with IFD, this property must be set.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string OrganizationName {
      get { return _OrganizationName; }
      set {
        _OrganizationName = value;
        SetValue("Organization Name", value);
      }
    }
    #endregion
    #region Other Property
    /// <summary>
    /// A single free-form string that is stored whole; this class does not split it into further
    /// keys.
    /// </summary>
    string _Other;
    [ Category("") ]
    [ DisplayName("Other") ]
    [ Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string Other {
      get { return _Other; }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }
    #endregion
    #region Pagesize Property
    /// <summary>
    /// The default "500" is kept as text, and non-numeric values pass through unchecked.
    /// </summary>
    string _Pagesize;
    [ Category("") ]
    [ DisplayName("Pagesize") ]
    [ Description("The number of rows to return per page from the data source.") ]
    [ DefaultValue("500") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string Pagesize {
      get { return _Pagesize; }
      set {
        _Pagesize = value;
        SetValue("Pagesize", value);
      }
    }
    #endregion
    #region Password Property
    /// <summary>
    /// Stored under "Password", which Remove and the base store match without regard to case.
    /// </summary>
    string _Password;
    [ Category("Authentication") ]
    [ DisplayName("Password") ]
    [ Description("The password used to authenticate to the Dynamics CRM site.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ MyBrowsableAttribute() ]
    [ PasswordPropertyText(true) ]
    public string Password {
      get { return _Password; }
      set {
        _Password = value;
        SetValue("Password", value);
      }
    }
    #endregion
    #region Proxy Auth Scheme Property
    string _ProxyAuthScheme;
    [ Category("Proxy") ]
    [ DisplayName("Proxy Auth Scheme") ]
    [ Description("The proxy server authorization scheme (default: BASIC).") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter)) ]
    [ CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY") ]
    public string ProxyAuthScheme {
      get { return _ProxyAuthScheme; }
      set {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    #endregion
    #region Proxy Auto Detect Property
    /// <summary>
    /// This is the only bool setting whose default is true, so Clear and Remove set it to true
    /// while every other bool resets to false.
    /// </summary>
    bool _ProxyAutoDetect;
    [ Category("Proxy") ]
    [ DisplayName("Proxy Auto Detect") ]
    [ Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.") ]
    [ DefaultValue(true) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    #endregion
    #region Proxy Password Property
    string _ProxyPassword;
    [ Category("Proxy") ]
    [ DisplayName("Proxy Password") ]
    [ Description("A password, if authenticating with a proxy server.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ PasswordPropertyText(true) ]
    public string ProxyPassword {
      get { return _ProxyPassword; }
      set {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    #endregion
    #region Proxy Port Property
    /// <summary>
    /// Text with an empty default in Clear and Remove, even though the description names 80; no
    /// value is filled in here.
    /// </summary>
    string _ProxyPort;
    [ Category("Proxy") ]
    [ DisplayName("Proxy Port") ]
    [ Description("The TCP port for the proxy ProxyServer (default: 80).") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string ProxyPort {
      get { return _ProxyPort; }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    #endregion
    #region Proxy Server Property
    string _ProxyServer;
    [ Category("Proxy") ]
    [ DisplayName("Proxy Server") ]
    [ Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string ProxyServer {
      get { return _ProxyServer; }
      set {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    #endregion
    #region Proxy SSL Type Property
    string _ProxySSLType;
    [ Category("Proxy") ]
    [ DisplayName("Proxy SSL Type") ]
    [ Description("The SSL type to use when connecting to the proxy server (default: AUTO).") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter)) ]
    [ CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL") ]
    public string ProxySSLType {
      get { return _ProxySSLType; }
      set {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    #endregion
    #region Proxy User Property
    string _ProxyUser;
    [ Category("Proxy") ]
    [ DisplayName("Proxy User") ]
    [ Description("A user name, if authentication is to be used for the proxy.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string ProxyUser {
      get { return _ProxyUser; }
      set {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    #endregion
    #region Query Cache Property
    /// <summary>
    /// Seconds as text; a value such as "30" is stored without parsing.
    /// </summary>
    string _QueryCache;
    [ Category("Caching") ]
    [ DisplayName("Query Cache") ]
    [ Description("The time duration, in seconds, for which the in-memory cached data is reused.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string QueryCache {
      get { return _QueryCache; }
      set {
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }
    #endregion
    #region Query Method Property
    /// <summary>
    /// Defaults to "FetchXML" in all three places that carry defaults.
    /// </summary>
    string _QueryMethod;
    [ Category("") ]
    [ DisplayName("Query Method") ]
    [ Description("The method to use when querying data from Dynamics CRM. In most cases FetchXML will work with all tables.") ]
    [ DefaultValue("FetchXML") ]
    [ TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter)) ]
    [ CandidateValue("FetchXML,QueryExpression") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string QueryMethod {
      get { return _QueryMethod; }
      set {
        _QueryMethod = value;
        SetValue("Query Method", value);
      }
    }
    #endregion
    #region Readonly Property
    /// <summary>
    /// A bool like AutoCache, so the base store holds "True" or "False" under "Readonly".
    /// </summary>
    bool _Readonly;
    [ Category("") ]
    [ DisplayName("Readonly") ]
    [ Description("You can use this property to enforce read-only access to Dynamics CRM from the provider.") ]
    [ DefaultValue(false) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool Readonly {
      get { return _Readonly; }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }
    #endregion
    #region SSL Cert Property
    /// <summary>
    /// The editor type is given as an assembly-qualified string, so it is resolved by name rather
    /// than through a compile-time type reference.
    /// </summary>
    string _SSLCert;
    [ Category("") ]
    [ DisplayName("SSL Cert") ]
    [ Description("The certificate to be accepted from the server when connecting using SSL.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)) ]
    public string SSLCert {
      get { return _SSLCert; }
      set {
        _SSLCert = value;
        SetValue("SSL Cert", value);
      }
    }
    #endregion
    #region STSURL Property
    string _STSURL;
    [ Category("Authentication") ]
    [ DisplayName("STSURL") ]
    [ Description("The URL of the security token service (STS).This value only needs to be set for IFD instances of CRM or CRM Online with local ADFS.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string STSURL {
      get { return _STSURL; }
      set {
        _STSURL = value;
        SetValue("STSURL", value);
      }
    }
    #endregion
    #region Tables Property
    /// <summary>
    /// The comma-separated list is kept as one string; for example, "TableA,TableB" is stored as
    /// given and not split here.
    /// </summary>
    string _Tables;
    [ Category("Schema") ]
    [ DisplayName("Tables") ]
    [ Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string Tables {
      get { return _Tables; }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    #endregion
    #region Timeout Property
    /// <summary>
    /// TrySetValue tests the "timeout" branch before it checks the undocumented list, so a
    /// "Timeout" key always lands here even though the default undocumented list also names
    /// "timeout".
    /// </summary>
    string _Timeout;
    [ Category("") ]
    [ DisplayName("Timeout") ]
    [ Description("The value in seconds until the timeout error is thrown, canceling the operation.") ]
    [ DefaultValue("60") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string Timeout {
      get { return _Timeout; }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    #endregion
    #region Url Property
    /// <summary>
    /// Kept exactly as given; nothing in this class checks or normalizes the URL.
    /// </summary>
    string _Url;
    [ Category("Authentication") ]
    [ DisplayName("Url") ]
    [ Description("The root URL of the organization. For example, a CRM 4.0 or CRM 2011 URL will resemble http://MySite/MyOrganization. For CRM Online, the URL will resemble https://myOrg.crm.dynamics.com/.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ MyBrowsableAttribute() ]
    public string Url {
      get { return _Url; }
      set {
        _Url = value;
        SetValue("Url", value);
      }
    }
    #endregion
    #region Use Display Names Property
    bool _UseDisplayNames;
    [ Category("") ]
    [ DisplayName("Use Display Names") ]
    [ Description("Boolean determining if the display names for the columns should be used instead of the API names.") ]
    [ DefaultValue(false) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool UseDisplayNames {
      get { return _UseDisplayNames; }
      set {
        _UseDisplayNames = value;
        SetValue("Use Display Names", value);
      }
    }
    #endregion
    #region User Property
    /// <summary>
    /// The key "user" is compared whole, so "username" matches no branch and the indexer throws
    /// unless the undocumented list contains it.
    /// </summary>
    string _User;
    [ Category("Authentication") ]
    [ DisplayName("User") ]
    [ Description("The user who is authenticating to the Dynamics CRM site.") ]
    [ DefaultValue("") ]
    [ RefreshProperties(RefreshProperties.All) ]
    [ MyBrowsableAttribute() ]
    public string User {
      get { return _User; }
      set {
        _User = value;
        SetValue("User", value);
      }
    }
    #endregion
    #region Use Simple Names Property
    bool _UseSimpleNames;
    [ Category("") ]
    [ DisplayName("Use Simple Names") ]
    [ Description("Boolean determining if simple names should be used for tables and columns.") ]
    [ DefaultValue(false) ]
    [ RefreshProperties(RefreshProperties.All) ]
    public bool UseSimpleNames {
      get { return _UseSimpleNames; }
      set {
        _UseSimpleNames = value;
        SetValue("Use Simple Names", value);
      }
    }
    #endregion
    #region Verbosity Property
    /// <summary>
    /// The default "1" is text, like the other numeric-looking settings in this class.
    /// </summary>
    string _Verbosity;
    [ Category("Logging") ]
    [ DisplayName("Verbosity") ]
    [ Description("The verbosity level that determines the amount of detail included in the log file.") ]
    [ DefaultValue("1") ]
    [ RefreshProperties(RefreshProperties.All) ]
    public string Verbosity {
      get { return _Verbosity; }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    #endregion


    /// <summary>
    /// Both directions go through the Try methods and turn a false result into an
    /// ArgumentException. Reading an undocumented key throws, because TryGetValue checks only the
    /// named properties, while writing one succeeds.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        if ( TryGetValue(key, out value) ) {
          return value;
        } else {
          throw InvalidKeyword(key);
        }
      }
      set {
        // The base ConnectionString parser reaches this setter for each pair, so this is where
        // connection-string text becomes typed fields.
        if ( !TrySetValue(key, value) ) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// This resets the typed fields and the undocumented-property map, and calls base.Clear. The
    /// cached provider list and keyword list survive, because neither depends on
    /// the values.
    /// </summary>
    public override void Clear() {
      // base.Clear empties the string store first. The fields below are then assigned directly
      // rather than through the setters, so the store stays empty and the base connection string
      // shows none of these defaults.
      base.Clear();
      // Each value here must match the property's DefaultValue attribute and its branch in Remove.
      _AuthScheme = "NTLM";
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CallerId = "";
      _CRMVersion = "CRM 2011";
      _DefaultPrecision = "2";
      _DeviceCredentialLocation = "";
      _DeviceCredentialPassword = "";
      _DeviceName = "";
      _DevicePassword = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _Offline = false;
      _OrganizationName = "";
      _Other = "";
      _Pagesize = "500";
      _Password = "";
      _ProxyAuthScheme = "";
      _ProxyAutoDetect = true;
      _ProxyPassword = "";
      _ProxyPort = "";
      _ProxyServer = "";
      _ProxySSLType = "";
      _ProxyUser = "";
      _QueryCache = "";
      _QueryMethod = "FetchXML";
      _Readonly = false;
      _SSLCert = "";
      _STSURL = "";
      _Tables = "";
      _Timeout = "60";
      _Url = "";
      _UseDisplayNames = false;
      _User = "";
      _UseSimpleNames = false;
      _Verbosity = "1";

      // Dropping the dictionary is enough, because UndocumentedProperties creates a new one on its
      // next read.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Lists the spaced display names that SetValue uses as base-store keys, in the order the
    /// properties are declared. Undocumented keys are never listed, even after they have been set.
    /// </summary>
    public override ICollection Keys {
      get {
        if ( _validKeyWords == null ) {
          var keywords = new List<string>();
          keywords.Add("Auth Scheme");
          keywords.Add("Auto Cache");
          keywords.Add("Cache Connection");
          keywords.Add("Cache Location");
          keywords.Add("Cache Metadata");
          keywords.Add("Caller Id");
          keywords.Add("CRM Version");
          keywords.Add("Default Precision");
          keywords.Add("Device Credential Location");
          keywords.Add("Device Credential Password");
          keywords.Add("Device Name");
          keywords.Add("Device Password");
          keywords.Add("Firewall Password");
          keywords.Add("Firewall Port");
          keywords.Add("Firewall Server");
          keywords.Add("Firewall Type");
          keywords.Add("Firewall User");
          keywords.Add("Location");
          keywords.Add("Logfile");
          keywords.Add("Max Log File Size");
          keywords.Add("Offline");
          keywords.Add("Organization Name");
          keywords.Add("Other");
          keywords.Add("Pagesize");
          keywords.Add("Password");
          keywords.Add("Proxy Auth Scheme");
          keywords.Add("Proxy Auto Detect");
          keywords.Add("Proxy Password");
          keywords.Add("Proxy Port");
          keywords.Add("Proxy Server");
          keywords.Add("Proxy SSL Type");
          keywords.Add("Proxy User");
          keywords.Add("Query Cache");
          keywords.Add("Query Method");
          keywords.Add("Readonly");
          keywords.Add("SSL Cert");
          keywords.Add("STSURL");
          keywords.Add("Tables");
          keywords.Add("Timeout");
          keywords.Add("Url");
          keywords.Add("Use Display Names");
          keywords.Add("User");
          keywords.Add("Use Simple Names");
          keywords.Add("Verbosity");
          // The list is copied to an array and wrapped read-only, so callers cannot change the
          // cached keyword set.
          _validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Matches the key against the spaced display names, the same ones the base store uses,
    /// ignoring case but not spacing: "auth scheme" matches, "AuthScheme" does not. A field returns
    /// to its Clear default only when base.Remove reports that the store held the key. The
    /// undocumented dictionary is never touched here.
    /// </summary>
    public override bool Remove(string key) {
      // Example: after AuthScheme = "BASIC", Remove("AUTH SCHEME") deletes the base entry and
      // restores "NTLM"; a second call finds no base entry, falls through every branch and returns
      // false.
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
        _AuthScheme = "NTLM";
        return true;
      }else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }else if (_comparer.Compare(key, "Caller Id") == 0 && base.Remove(key)) {
        _CallerId = "";
        return true;
      }else if (_comparer.Compare(key, "CRM Version") == 0 && base.Remove(key)) {
        _CRMVersion = "CRM 2011";
        return true;
      }else if (_comparer.Compare(key, "Default Precision") == 0 && base.Remove(key)) {
        _DefaultPrecision = "2";
        return true;
      }else if (_comparer.Compare(key, "Device Credential Location") == 0 && base.Remove(key)) {
        _DeviceCredentialLocation = "";
        return true;
      }else if (_comparer.Compare(key, "Device Credential Password") == 0 && base.Remove(key)) {
        _DeviceCredentialPassword = "";
        return true;
      }else if (_comparer.Compare(key, "Device Name") == 0 && base.Remove(key)) {
        _DeviceName = "";
        return true;
      }else if (_comparer.Compare(key, "Device Password") == 0 && base.Remove(key)) {
        _DevicePassword = "";
        return true;
      }else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "";
        return true;
      }else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      }else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      }else if (_comparer.Compare(key, "Organization Name") == 0 && base.Remove(key)) {
        _OrganizationName = "";
        return true;
      }else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      }else if (_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key)) {
        _Pagesize = "500";
        return true;
      }else if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      }else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "";
        return true;
      }else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        _ProxyPort = "";
        return true;
      }else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "";
        return true;
      }else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }else if (_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
        _QueryCache = "";
        return true;
      }else if (_comparer.Compare(key, "Query Method") == 0 && base.Remove(key)) {
        _QueryMethod = "FetchXML";
        return true;
      }else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      }else if (_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key)) {
        _SSLCert = "";
        return true;
      }else if (_comparer.Compare(key, "STSURL") == 0 && base.Remove(key)) {
        _STSURL = "";
        return true;
      }else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      }else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = "60";
        return true;
      }else if (_comparer.Compare(key, "Url") == 0 && base.Remove(key)) {
        _Url = "";
        return true;
      }else if (_comparer.Compare(key, "Use Display Names") == 0 && base.Remove(key)) {
        _UseDisplayNames = false;
        return true;
      }else if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      }else if (_comparer.Compare(key, "Use Simple Names") == 0 && base.Remove(key)) {
        _UseSimpleNames = false;
        return true;
      }else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      // Reached for unknown keys and for known keys never written to the base store, such as a
      // setting still at its Clear default.
      return false;
    }

    /// <summary>
    /// Builds the exception without throwing it; callers throw the result, so the stack trace
    /// starts at the indexer.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// base[key] calls the base indexer directly rather than this class's override, so it does not
    /// loop back into TrySetValue. Convert.ToString turns a bool into "True" or "False".
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = Convert.ToString(value);
    }

    /// <summary>
    /// Strips whitespace but does not lowercase, because the case-insensitive comparer handles
    /// case. Example: "Proxy SSL Type" becomes "ProxySSLType" and matches "proxyssltype". Bool
    /// settings come back boxed as bool, not in their string form.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      // A null key makes Regex.Replace throw ArgumentNullException before any comparison runs.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty);
      // value stays null whenever the method returns false.
      value = null;
      if (_comparer.Compare(key, "authscheme") == 0) {
        value = AuthScheme;
        return true;
      } else if (_comparer.Compare(key, "autocache") == 0) {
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
      } else if (_comparer.Compare(key, "callerid") == 0) {
        value = CallerId;
        return true;
      } else if (_comparer.Compare(key, "crmversion") == 0) {
        value = CRMVersion;
        return true;
      } else if (_comparer.Compare(key, "defaultprecision") == 0) {
        value = DefaultPrecision;
        return true;
      } else if (_comparer.Compare(key, "devicecredentiallocation") == 0) {
        value = DeviceCredentialLocation;
        return true;
      } else if (_comparer.Compare(key, "devicecredentialpassword") == 0) {
        value = DeviceCredentialPassword;
        return true;
      } else if (_comparer.Compare(key, "devicename") == 0) {
        value = DeviceName;
        return true;
      } else if (_comparer.Compare(key, "devicepassword") == 0) {
        value = DevicePassword;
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
      } else if (_comparer.Compare(key, "location") == 0) {
        value = Location;
        return true;
      } else if (_comparer.Compare(key, "logfile") == 0) {
        value = Logfile;
        return true;
      } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
        return true;
      } else if (_comparer.Compare(key, "offline") == 0) {
        value = Offline;
        return true;
      } else if (_comparer.Compare(key, "organizationname") == 0) {
        value = OrganizationName;
        return true;
      } else if (_comparer.Compare(key, "other") == 0) {
        value = Other;
        return true;
      } else if (_comparer.Compare(key, "pagesize") == 0) {
        value = Pagesize;
        return true;
      } else if (_comparer.Compare(key, "password") == 0) {
        value = Password;
        return true;
      } else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
        return true;
      } else if (_comparer.Compare(key, "proxyautodetect") == 0) {
        value = ProxyAutoDetect;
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
      } else if (_comparer.Compare(key, "querycache") == 0) {
        value = QueryCache;
        return true;
      } else if (_comparer.Compare(key, "querymethod") == 0) {
        value = QueryMethod;
        return true;
      } else if (_comparer.Compare(key, "readonly") == 0) {
        value = Readonly;
        return true;
      } else if (_comparer.Compare(key, "sslcert") == 0) {
        value = SSLCert;
        return true;
      } else if (_comparer.Compare(key, "stsurl") == 0) {
        value = STSURL;
        return true;
      } else if (_comparer.Compare(key, "tables") == 0) {
        value = Tables;
        return true;
      } else if (_comparer.Compare(key, "timeout") == 0) {
        value = Timeout;
        return true;
      } else if (_comparer.Compare(key, "url") == 0) {
        value = Url;
        return true;
      } else if (_comparer.Compare(key, "usedisplaynames") == 0) {
        value = UseDisplayNames;
        return true;
      } else if (_comparer.Compare(key, "user") == 0) {
        value = User;
        return true;
      } else if (_comparer.Compare(key, "usesimplenames") == 0) {
        value = UseSimpleNames;
        return true;
      } else if (_comparer.Compare(key, "verbosity") == 0) {
        value = Verbosity;
        return true;
      }
      // Undocumented keys are not looked up here, so they return false even after TrySetValue has
      // stored them.
      return false;
    }

    /// <summary>
    /// Values for keys accepted only through the undocumented list, keyed by their normalized form;
    /// for example, "Cache Command Timeout" is stored under "cachecommandtimeout". These keys never
    /// appear in Keys.
    /// </summary>
    Dictionary<string,string> _undocumentedProperties = null;
    /// <summary>
    /// Creates the dictionary on first read, so callers never get null, even right after Clear.
    /// </summary>
    internal Dictionary<string,string> UndocumentedProperties {
      get {
        if ( _undocumentedProperties == null ) {
          _undocumentedProperties = new Dictionary<string,string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Entries are lowercase with whitespace removed, so List.Contains can compare them ordinally
    /// against the key that TrySetValue normalizes the same way.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList = null;
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          // Starts from a new copy of the default list, so adding entries below does not affect
          // other instances.
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          string undocumentedProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          // When the value returned for "UndocumentedProperties" is null or empty, only the
          // defaults are used.
          if (!string.IsNullOrEmpty(undocumentedProperties)) {
            string[] propsList = App.Items.AttributeHelper.A(undocumentedProperties, true, ",");
            for (int i = 0; i < propsList.Length; i++) {
              string prop = propsList[i];
              // Example: " Cache Command Timeout" becomes "cachecommandtimeout". A name already in
              // the defaults is added again, and Contains still works with the duplicate.
              string normalizedProp = System.Text.RegularExpressions.Regex.Replace(prop.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(normalizedProp);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on every call, so the caller may add to it freely.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      var defaultUndocumentedPropertyList = new List<string>(new string[] {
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
        "timeout",
      });
      return defaultUndocumentedPropertyList;
    }

    /// <summary>
    /// Values are converted to the property's type: Convert.ToString for text, where null becomes
    /// "", and Convert.ToBoolean for flags, where null becomes false and unparsable text throws.
    /// Branch order matters only for a name that is both a property and in the undocumented list,
    /// as "timeout" is, and there the property branch wins.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Whitespace is removed and the key lowercased, so the undocumented lookup below matches
      // in any case, as the named branches do.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
      // Example: the key "Auth Scheme" becomes "authscheme" and matches here, and the AuthScheme
      // setter stores "BASIC" in the field and in the base store under "Auth Scheme".
      if (_comparer.Compare(key, "authscheme") == 0) {
        AuthScheme = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "autocache") == 0) {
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
      } else if (_comparer.Compare(key, "callerid") == 0) {
        CallerId = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "crmversion") == 0) {
        CRMVersion = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "defaultprecision") == 0) {
        DefaultPrecision = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "devicecredentiallocation") == 0) {
        DeviceCredentialLocation = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "devicecredentialpassword") == 0) {
        DeviceCredentialPassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "devicename") == 0) {
        DeviceName = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "devicepassword") == 0) {
        DevicePassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "firewallport") == 0) {
        FirewallPort = Convert.ToString(value);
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
      } else if (_comparer.Compare(key, "location") == 0) {
        Location = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "logfile") == 0) {
        Logfile = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "offline") == 0) {
        Offline = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "organizationname") == 0) {
        OrganizationName = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "other") == 0) {
        Other = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "pagesize") == 0) {
        Pagesize = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "password") == 0) {
        Password = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyautodetect") == 0) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "proxypassword") == 0) {
        ProxyPassword = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "proxyport") == 0) {
        ProxyPort = Convert.ToString(value);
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
      } else if (_comparer.Compare(key, "querycache") == 0) {
        QueryCache = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "querymethod") == 0) {
        QueryMethod = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "readonly") == 0) {
        Readonly = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "sslcert") == 0) {
        SSLCert = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "stsurl") == 0) {
        STSURL = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "tables") == 0) {
        Tables = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "timeout") == 0) {
        Timeout = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "url") == 0) {
        Url = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "usedisplaynames") == 0) {
        UseDisplayNames = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "user") == 0) {
        User = Convert.ToString(value);
        return true;
      } else if (_comparer.Compare(key, "usesimplenames") == 0) {
        UseSimpleNames = Convert.ToBoolean(value);
        return true;
      } else if (_comparer.Compare(key, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) { 
        // A key that arrives twice, for example when a connection string names it twice, keeps the
        // later value. No value is written to the base store.
        UndocumentedProperties[key] = Convert.ToString(value);
        // Example: "Replicate Interval=30" in a connection string ends here, with
        // UndocumentedProperties["replicateinterval"] set to "30".
        return true;
      }
      // Any other key returns false, and the indexer setter then throws, which aborts a
      // connection-string assignment that contains the key.
      return false;
    }

  }
}
