using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.ComponentModel.Design;

namespace dzo150j {
  [TypeConverter(typeof(tt))]
  [DefaultProperty("DeveloperToken")]
  
  /// <summary>
  /// A builder class designed to easily construct connection strings for the EvdeFen ODBC Driver for Google AdWords.
  /// </summary>
  internal partial class ConnectionStringBuilder : DbConnectionStringBuilder {
    private bool autoCache;
    private string cacheConnection;
    private string cacheLocation;
    private bool cacheMetadata;
    private string clientCustomerId;
    private string developerToken;
    private string firewallPassword;
    private string firewallPort;
    private string firewallServer;
    private string firewallType;
    private string firewallUser;
    private bool includeDualTable;
    private string limitKeySize;
    private string location;
    private string logfile;
    private bool mapToInt;
    private string mapToLongVarchar;
    private bool mapToWVarchar;
    private string maximumColumnSize;
    private string maxLogFileSize;
    private string oauthClientId;
    private string oauthClientSecret;
    private string oauthJWTCert;
    private string oauthJWTCertPassword;
    private string oauthJWTCertSubject;
    private string oauthJWTCertType;
    private string oauthJWTIssuer;
    private string oauthJWTSubject;
    private bool offline;
    private string other;
    private string proxyAuthScheme;
    private bool proxyAutoDetect;
    private string proxyPassword;
    private string proxyPort;
    private string proxyServer;
    private string proxySSLType;
    private string proxyUser;
    private string pseudoColumns;
    private string queryCache;
    private bool readOnly;
    private string rtk;
    private string schema;
    private string sslCert;
    private string tables;
    private string timeout;
    private bool upperCaseIdentifiers;
    private string verbosity;
    private Dictionary<string,string> extraProperties;

    /// <summary>
    /// An empty string goes through SetConnectionString, which uses the value from N() instead.
    /// </summary>
    public ConnectionStringBuilder() : this("") {}

    private ReadOnlyCollection<string> keys = null;
    private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear runs first so every field holds its default before the connection string is applied.
    /// Keywords missing from the string then read back as their defaults.
    /// </summary>
    public ConnectionStringBuilder(string connectionString) {
      Clear();
      SetConnectionString(connectionString);
    }
    
    /// <summary>
    /// A null or empty connection string is replaced by the result of N(). Any other value is
    /// assigned unchanged to ConnectionString.
    /// </summary>
    public void SetConnectionString(string connectionString) {
	    bool hasValue = !String.IsNullOrEmpty(connectionString);
      if (!hasValue)
        ConnectionString = N();
      else
        ConnectionString = connectionString;
    }

    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    /// <remarks>
    /// Setting <b>AutoCache</b> to TRUE will cause all queried data to automatically be stored in the cache.
    /// </remarks>
    [DisplayName("Auto Cache")]
    [Description("The AutoCache property controls automatic caching of data.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool AutoCache {             get {
                 // Getters return the field, not the base store. Each setter updates both so they
                 // stay in step.
                 bool result = autoCache;
                 return result;
            }
             set {
                 autoCache = value;
                 // Stored under the display name so the key matches the Keys list and the keyword
                 // Remove looks for.
                 StoreValue("Auto Cache", value);
            }
         }
    
    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    /// <remarks>
    /// The connection string for the cache database.
    /// </remarks>
    [DisplayName("Cache Connection")]
    [Description("The connection string for the cache database.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CacheConnection {             get {
                 string result = cacheConnection;
                 return result;
            }
             set {
                 cacheConnection = value;
                 StoreValue("Cache Connection", value);
            }
         }
    
    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    /// <remarks>
    /// This property is meaningless for non-file cache types.
    /// </remarks>
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CacheLocation {             get {
                 string result = cacheLocation;
                 return result;
            }
             set {
                 cacheLocation = value;
                 StoreValue("Cache Location", value);
            }
         }
    
    /// <summary>
    /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    /// </summary>
    /// <remarks>
    /// Whether or not to cache the returned table metadata (ie: table definitions, etc.)
    /// </remarks>
    [DisplayName("Cache Metadata")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool CacheMetadata {             get {
                 bool result = cacheMetadata;
                 return result;
            }
             set {
                 cacheMetadata = value;
                 StoreValue("Cache Metadata", value);
            }
         }
    
    /// <summary>
    /// The client customer Id of the AdWords account.
    /// </summary>
    /// <remarks>
    /// The client customer Id of the AdWords account.
    /// </remarks>
    [DisplayName("Client Customer Id")]
    [Description("The client customer Id of the AdWords account.")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [tC]
    [DefaultValue("")]
    public string ClientCustomerId {
      get {
        return clientCustomerId;
      }
      set {
        // Client Customer Id, Developer Token and Schema carry the tC attribute, unlike the other
        // options.
        clientCustomerId = value;
        StoreValue("Client Customer Id", value);
      }
    }
    
    /// <summary>
    /// The developer token of the AdWords account.
    /// </summary>
    /// <remarks>
    /// The developer token of the AdWords account.
    /// </remarks>
    [DisplayName("Developer Token")]
    [Description("The developer token of the AdWords account.")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [tC]
    [DefaultValue("")]
    public string DeveloperToken {
      get {
        return developerToken;
      }
      set {
        developerToken = value;
        StoreValue("Developer Token", value);
      }
    }
    
    /// <summary>
    /// A password, if authentication is required to connect through a firewall.
    /// </summary>
    /// <remarks>
    /// A password, if authentication is required to connect through a firewall.
    /// </remarks>
    [DisplayName("Firewall Password")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string FirewallPassword {
      get {
        return firewallPassword;
      }
      set {
        firewallPassword = value;
        StoreValue("Firewall Password", value);
      }
    }
    
    /// <summary>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </summary>
    /// <remarks>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </remarks>
    [DisplayName("Firewall Port")]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string FirewallPort {
      get {
        return firewallPort;
      }
      set {
        firewallPort = value;
        StoreValue("Firewall Port", value);
      }
    }
    
    /// <summary>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </summary>
    /// <remarks>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </remarks>
    [DisplayName("Firewall Server")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string FirewallServer {
      get {
        return firewallServer;
      }
      set {
        firewallServer = value;
        StoreValue("Firewall Server", value);
      }
    }
    
    /// <summary>
    /// The type of firewall to connect through.
    /// </summary>
    /// <remarks>
    /// The following options are available: NONE, TUNNEL, SOCKS4, SOCKS5.
    /// </remarks>
    [TypeConverter(typeof(ty))]
    [tq("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DisplayName("Firewall Type")]
    [Description("The type of firewall to connect through.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("NONE")]
    public string FirewallType {
      get {
        return firewallType;
      }
      set {
        // The tq attribute lists the allowed choices for ty to offer. The setter itself accepts
        // any string.
        firewallType = value;
        StoreValue("Firewall Type", value);
      }
    }
    
    /// <summary>
    /// The user name to authenticate with the firewall.
    /// </summary>
    /// <remarks>
    /// The user name to authenticate with the firewall.
    /// </remarks>
    [DisplayName("Firewall User")]
    [Description("The user name to authenticate with the firewall.")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string FirewallUser {
      get {
        return firewallUser;
      }
      set {
        firewallUser = value;
        StoreValue("Firewall User", value);
      }
    }
    
    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    /// <remarks>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </remarks>
    [DisplayName("Include Dual Table")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IncludeDualTable {
      get {
        return includeDualTable;
      }
      set {
        includeDualTable = value;
        StoreValue("Include Dual Table", value);
      }
    }
    
    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    /// <remarks>
    /// The maximum length of a primary key column. Set to 0 if there is no limit.
    /// </remarks>
    [DisplayName("Limit Key Size")]
    [Description("The maximum length of a primary key column.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("255")]
    public string LimitKeySize {
      get {
        return limitKeySize;
      }
      set {
        limitKeySize = value;
        StoreValue("Limit Key Size", value);
      }
    }
    
    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    /// <remarks>
    /// In this directory, you can define the exact columns, parameters, and permissions of tables, views, and stored procedures that you want to expose.
    /// </remarks>
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [Category("Schema")]
    [Editor(typeof(tE), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Location {
      get {
        return location;
      }
      set {
        location = value;
        StoreValue("Location", value);
      }
    }
    
    /// <summary>
    /// A path to the log file.
    /// </summary>
    /// <remarks>
    /// This value specifies where log output should be saved.
    /// </remarks>
    [DisplayName("Logfile")]
    [Description("A path to the log file.")]
    [Category("Logging")]
    [Editor(typeof(tB), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Logfile {
      get {
        return logfile;
      }
      set {
        logfile = value;
        StoreValue("Logfile", value);
      }
    }
    
    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    /// </summary>
    /// <remarks>
    /// For old applications, it may be necessary to set this option to true.
    /// </remarks>
    [DisplayName("Map To Int")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool MapToInt {
      get {
        return mapToInt;
      }
      set {
        mapToInt = value;
        StoreValue("Map To Int", value);
      }
    }
    
    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    /// <remarks>
    /// This property allows the driver to return all text as SQL_LONGVARCHAR. This is useful sometimes for applications that do not fully implement ODBC and do not need the added information of SQL_VARCHAR columns.
    /// </remarks>
    [DisplayName("Map To Long Varchar")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    public string MapToLongVarchar {
      get {
        return mapToLongVarchar;
      }
      set {
        mapToLongVarchar = value;
        StoreValue("Map To Long Varchar", value);
      }
    }
    
    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    /// </summary>
    /// <remarks>
    /// This allows the driver to be compliant with ADO.NET API. It should not be disabled for .NET.
    /// </remarks>
    [DisplayName("Map To WVarchar")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool MapToWVarchar {
      get {
        return mapToWVarchar;
      }
      set {
        mapToWVarchar = value;
        StoreValue("Map To WVarchar", value);
      }
    }
    
    /// <summary>
    /// The maximum column size.
    /// </summary>
    /// <remarks>
    /// The default is 16000. In some cases, applications require this value to be higher. For example, when returning XML documents stored in the table, it must be set as high as 2^31 (2147483647).
    /// </remarks>
    [DisplayName("Maximum Column Size")]
    [Description("The maximum column size.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("16000")]
    public string MaximumColumnSize {
      get {
        return maximumColumnSize;
      }
      set {
        maximumColumnSize = value;
        StoreValue("Maximum Column Size", value);
      }
    }
    
    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
    /// <remarks>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </remarks>
    [DisplayName("Max Log File Size")]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string MaxLogFileSize {
      get {
        return maxLogFileSize;
      }
      set {
        maxLogFileSize = value;
        StoreValue("Max Log File Size", value);
      }
    }
    
    /// <summary>
    /// The client Id assigned when you register your application with an OAuth authorization server.
    /// </summary>
    /// <remarks>
    /// As part of the OAuth process, you obtain the client Id from the authorization server.
    /// </remarks>
    [DisplayName("OAuth Client Id")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthClientId {
      get {
        return oauthClientId;
      }
      set {
        oauthClientId = value;
        StoreValue("OAuth Client Id", value);
      }
    }
    
    /// <summary>
    /// The client secret assigned when you register your application with an OAuth authorization server.
    /// </summary>
    /// <remarks>
    /// As part of the OAuth process, you obtain the client secret from the authorization server.
    /// </remarks>
    [DisplayName("OAuth Client Secret")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthClientSecret {
      get {
        return oauthClientSecret;
      }
      set {
        oauthClientSecret = value;
        StoreValue("OAuth Client Secret", value);
      }
    }
    
    /// <summary>
    /// The JWT Certificate store.
    /// </summary>
    /// <remarks>
    /// The OAuthJWTCert is used to designate a TLS/SSL certificate to be used for JWT OAuth. It must be a string that represents a certificate in a Certificate store.
    /// </remarks>
    [DisplayName("OAuth JWT Cert")]
    [Description("The JWT Certificate store.")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public string OAuthJWTCert {
      get {
        return oauthJWTCert;
      }
      set {
        oauthJWTCert = value;
        StoreValue("OAuth JWT Cert", value);
      }
    }
    
    /// <summary>
    /// The password for the OAuth JWT certificate.
    /// </summary>
    /// <remarks>
    /// The password for the OAuth JWT certificate.
    /// </remarks>
    [DisplayName("OAuth JWT Cert Password")]
    [Description("The password for the OAuth JWT certificate.")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string OAuthJWTCertPassword {
      get {
        return oauthJWTCertPassword;
      }
      set {
        oauthJWTCertPassword = value;
        StoreValue("OAuth JWT Cert Password", value);
      }
    }
    
    /// <summary>
    /// The subject of the OAuth JWT certificate.
    /// </summary>
    /// <remarks>
    /// The subject of the OAuth JWT certificate.
    /// </remarks>
    [DisplayName("OAuth JWT Cert Subject")]
    [Description("The subject of the OAuth JWT certificate.")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("*")]
    public string OAuthJWTCertSubject {
      get {
        return oauthJWTCertSubject;
      }
      set {
        oauthJWTCertSubject = value;
        StoreValue("OAuth JWT Cert Subject", value);
      }
    }
    
    /// <summary>
    /// The type of key store containing the JWT Certificate.
    /// </summary>
    /// <remarks>
    /// This field indicates the type of Certificate store specified by OAuthJWTCert. The following types are supported:<br/>
    /// <ul>
    ///   <li><b>USER </b>: indicates a certificate store owned by the current user. </li>
    /// </ul>
    /// <ul>
    ///   <li><b>MACHINE </b>: indicates a machine store.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PFXFILE </b>: indicates a PFX (PKCS12) file containing certificates.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PFXBLOB </b>: indicates a PFX (PKCS12) blob containing certificates.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>JKSFILE </b>: indicates a Java key store (JKS) file containing certificates.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>JKSBLOB </b>: indicates a Java key store (JKS) blob containing certificates.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PEMKEY_FILE </b>: indicates a PEM/Base64 encoded certificate file.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PEMKEY_BLOB </b>: indicates a PEM/Base64 encoded certificate blob.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PUBLIC_KEY_FILE </b>: indicates a file that contains a PEM- or DER-encoded public key certificate.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PUBLIC_KEY_BLOB </b>: indicates a blob that contains a PEM- or DER-encoded public key certificate.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>SSHPUBLIC_KEY_FILE </b>: indicates a file that contains an SSH-style public key.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>SSHPUBLIC_KEY_BLOB </b>: indicates a blob that contains an SSH-style public key.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>P7BFILE </b>: indicates a PKCS7 file containing certificates.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>PPKFILE </b>: indicates a file that contains a PuTTY Private Key (PPK).</li>
    /// </ul>
    /// <ul>
    ///   <li><b>XMLFILE </b>: indicates a file that contains an XML key blob.</li>
    /// </ul>
    /// <ul>
    ///   <li><b>XMLBLOB </b>: indicates an XML key blob.</li>
    /// </ul>
    /// </remarks>
    [TypeConverter(typeof(ty))]
    [DisplayName("OAuth JWT Cert Type")]
    [Description("The type of key store containing the JWT Certificate.")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [tq("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    [DefaultValue("")]
    public string OAuthJWTCertType {
      get {
        return oauthJWTCertType;
      }
      set {
        oauthJWTCertType = value;
        StoreValue("OAuth JWT Cert Type", value);
      }
    }
    
    /// <summary>
    /// The issuer of the Java Web Token.
    /// </summary>
    /// <remarks>
    /// The issuer of the Java Web Token (JWT).  This is a value provided for some OAuth flows (JWT OAuth) to identify the token requestor.
    /// </remarks>
    [DisplayName("OAuth JWT Issuer")]
    [Description("The issuer of the Java Web Token.")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthJWTIssuer {
      get {
        return oauthJWTIssuer;
      }
      set {
        oauthJWTIssuer = value;
        StoreValue("OAuth JWT Issuer", value);
      }
    }
    
    /// <summary>
    /// The user subject for which the application is requesting delegated access.
    /// </summary>
    /// <remarks>
    /// The user subject for which the application is requesting delegated access.  This is a value that can be used with JWT OAuth, where available.
    /// 
    /// Leave this value empty to take on the value of the JWT Issuer.
    /// </remarks>
    [DisplayName("OAuth JWT Subject")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthJWTSubject {
      get {
        return oauthJWTSubject;
      }
      set {
        oauthJWTSubject = value;
        StoreValue("OAuth JWT Subject", value);
      }
    }
    
    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    /// <remarks>
    /// Set this to TRUE to always use the cache and never go to the live data.
    /// </remarks>
    [DisplayName("Offline")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool Offline {
      get {
        return offline;
      }
      set {
        offline = value;
        StoreValue("Offline", value);
      }
    }
    
    /// <summary>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </summary>
    /// <remarks>
    /// The other parameters (such as username and password) necessary to connect to a data source. Separate multiple parameters with semicolons.<br/>
    /// </remarks>
    [DisplayName("Other")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Other {
      get {
        return other;
      }
      set {
        other = value;
        StoreValue("Other", value);
      }
    }
    
    /// <summary>
    /// The proxy server authorization scheme (default: BASIC).
    /// </summary>
    /// <remarks>
    /// <p>The following options are available: </p>
    /// <ul>
    ///   <li><b>BASIC</b>: Basic authentication.</li>
    ///   <li><b>DIGEST</b>: Digest authentication.</li>
    ///   <li><b>NONE</b>: No authentication used.</li>
    ///   <li><b>NEGOTIATE</b>: Use windows credentials to authenticate. Requires Windows. .Net or Mono 4.0 or higher.</li>
    ///   <li><b>NTLM</b>: Use NTLM authentication.</li>
    ///   <li><b>PROPRIETARY</b>: Use proprietary authentication.</li>
    /// </ul>
    /// </remarks>
    [TypeConverter(typeof(ty))]
    [tq("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DisplayName("Proxy Auth Scheme")]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyAuthScheme {
      get {
        return proxyAuthScheme;
      }
      set {
        proxyAuthScheme = value;
        StoreValue("Proxy Auth Scheme", value);
      }
    }
    
    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    /// <remarks>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </remarks>
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool ProxyAutoDetect {
      get {
        return proxyAutoDetect;
      }
      set {
        proxyAutoDetect = value;
        StoreValue("Proxy Auto Detect", value);
      }
    }
    
    /// <summary>
    /// A password, if authenticating with a proxy server.
    /// </summary>
    /// <remarks>
    /// A password, if authentication is to be used for the proxy.
    /// </remarks>
    [DisplayName("Proxy Password")]
    [Description("A password, if authenticating with a proxy server.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string ProxyPassword {
      get {
        return proxyPassword;
      }
      set {
        proxyPassword = value;
        StoreValue("Proxy Password", value);
      }
    }
    
    /// <summary>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// </summary>
    /// <remarks>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// 
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </remarks>
    [DisplayName("Proxy Port")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyPort {
      get {
        return proxyPort;
      }
      set {
        proxyPort = value;
        StoreValue("Proxy Port", value);
      }
    }
    
    /// <summary>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </summary>
    /// <remarks>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </remarks>
    [DisplayName("Proxy Server")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyServer {
      get {
        return proxyServer;
      }
      set {
        proxyServer = value;
        StoreValue("Proxy Server", value);
      }
    }
    
    /// <summary>
    /// The SSL type to use when connecting to the proxy server (default: AUTO).
    /// </summary>
    /// <remarks>
    /// The following options are available: AUTO, ALWAYS, NEVER, TUNNEL
    /// </remarks>
    [TypeConverter(typeof(ty))]
    [tq("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxySSLType {
      get {
        return proxySSLType;
      }
      set {
        proxySSLType = value;
        StoreValue("Proxy SSL Type", value);
      }
    }
    
    /// <summary>
    /// A user name, if authentication is to be used for the proxy.
    /// </summary>
    /// <remarks>
    /// A user name, if authentication is to be used for the proxy.
    /// </remarks>
    [DisplayName("Proxy User")]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyUser {
      get {
        return proxyUser;
      }
      set {
        proxyUser = value;
        StoreValue("Proxy User", value);
      }
    }
    
    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    /// <remarks>
    /// legacy support for older versions, specified as a bool. If true the driver returns pseudo columns, otherwise the driver excludes pseudo columns.
    /// </remarks>
    [DisplayName("Pseudo Columns")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string PseudoColumns {
      get {
        return pseudoColumns;
      }
      set {
        pseudoColumns = value;
        StoreValue("Pseudo Columns", value);
      }
    }
    
    /// <summary>
    /// The time duration, in seconds, for which the in-memory cached data is reused.
    /// </summary>
    /// <remarks>
    /// The time duration, in seconds, for which the in-memory cached data is reused for subsequent requests. To bypass the in-memory cache, set this property to a very small value or to zero.
    /// </remarks>
    [DisplayName("Query Cache")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string QueryCache {
      get {
        return queryCache;
      }
      set {
        queryCache = value;
        StoreValue("Query Cache", value);
      }
    }
    
    /// <summary>
    /// You can use this property to enforce read-only access to Google AdWords from the provider.
    /// </summary>
    /// <remarks>
    /// When this parameter is set to true, the provider allows only SELECT operations.
    /// </remarks>
    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to Google AdWords from the provider.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool Readonly {
      get {
        return readOnly;
      }
      set {
        readOnly = value;
        StoreValue("Readonly", value);
      }
    }
    
    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    /// <remarks>
    /// Set this property if you are deploying this component with a runtime license.
    /// </remarks>
    [DisplayName("RTK")]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string RTK {
      get {
        return rtk;
      }
      set {
        rtk = value;
        StoreValue("RTK", value);
      }
    }
    
    /// <summary>
    /// The version of schema to use to get Google AdWords data.
    /// </summary>
    /// <remarks>
    /// The Schema property is used to control the version of schema to use to get Google AdWords data. Possible values are v201506, v201509.
    /// </remarks>
    [TypeConverter(typeof(ty))]
    [tq("v201506,v201509")]
    [DisplayName("Schema")]
    [Description("The version of schema to use to get Google AdWords data.")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [tC]
    [DefaultValue("v201509")]
    public string Schema {
      get {
        return schema;
      }
      set {
        // Clear and Remove reset Schema to "v201509", the same value as its DefaultValue
        // attribute.
        schema = value;
        StoreValue("Schema", value);
      }
    }
    
    /// <summary>
    /// The certificate to be accepted from the server when connecting using SSL.
    /// </summary>
    /// <remarks>
    /// The certificate to be accepted from the server when connecting using SSL.
    /// </remarks>
    [DisplayName("SSL Cert")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public string SSLCert {
      get {
        return sslCert;
      }
      set {
        sslCert = value;
        StoreValue("SSL Cert", value);
      }
    }
    
    /// <summary>
    /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    /// </summary>
    /// <remarks>
    /// The driver generates a static list of tables that should be accessible. This property restricts the tables returned by the driver at runtime based upon the supplied values. Comma-separated table names can be supplied. (Example: Tables=Table1,Table2,Table3.)
    /// </remarks>
    [DisplayName("Tables")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Tables {
      get {
        return tables;
      }
      set {
        tables = value;
        StoreValue("Tables", value);
      }
    }
    
    /// <summary>
    /// The value in seconds until the timeout error is thrown, canceling the operation.
    /// </summary>
    /// <remarks>
    /// <p>The timeout in seconds to wait for an operation to complete. A timeout of 0 means to wait indefinitely.</p>
    /// </remarks>
    [DisplayName("Timeout")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("60")]
    public string Timeout {
      get {
        return timeout;
      }
      set {
        // Held as text; Clear and Remove reset it to "60".
        timeout = value;
        StoreValue("Timeout", value);
      }
    }
    
    /// <summary>
    /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    /// <remarks>
    /// By default, the driver reports all identifiers in the case they arrive in. For non-caseful identifiers, this might result in statements that cannot be reused in other clients. Set this property to TRUE to report all identifiers in uppercase (the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway).
    /// </remarks>
    [DisplayName("Upper Case Identifiers")]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool UpperCaseIdentifiers {
      get {
        return upperCaseIdentifiers;
      }
      set {
        upperCaseIdentifiers = value;
        StoreValue("Upper Case Identifiers", value);
      }
    }
    
    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    /// <remarks>
    /// The higher the verbosity, the lower the urgency level required for log messages to be included in the log file. The verbosity levels are defined as follows:<br/>
    /// <table>
    /// <tr>
    /// <th>Level</th>
    /// <th>Name</th>
    /// <th>Description</th>
    /// </tr>
    /// <tr>
    /// <td>1</td>
    /// <td>INFORMATION</td>
    /// <td>Informational messages that trace the execution of the provider as it connects and interacts with the data source. The log includes all SQL statements executed against the data source and the type of execution (i.e. executeparams or executebatch). As well, operations that report provider-specific behavior (such as using <code>cached data</code> instead of executing against the data source), are logged at this level.</td>
    /// </tr>
    /// <tr>
    /// <td>2</td>
    /// <td>DEBUG</td>
    /// <td>Debug-level log messages include parameter values that are being processed, the types of messages being sent to the data source, and general operation flow.</td>
    /// </tr>
    /// <tr>
    /// <td>3</td>
    /// <td>VERBOSE</td>
    /// <td>Verbose details include events for acquiring and releasing resources, such as connections being added and removed from connection pools.</td>
    /// </tr>
    /// </table>
    /// </remarks>
    [DisplayName("Verbosity")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("1")]
    public string Verbosity {
      get {
        return verbosity;
      }
      set {
        // Held as text; Clear and Remove reset it to "1".
        verbosity = value;
        StoreValue("Verbosity", value);
      }
    }
    
    /// <summary>
    /// Lookups ignore case because the base store compares keywords that way. An unknown keyword
    /// throws an ArgumentException instead of returning null.
    /// </summary>
    public override object this[string keyword] {
      get {
        object result = null;
	      // TryGetValue only succeeds for keywords the base store knows. A failed lookup is
	      // reported with the same exception as an unsupported keyword.
	      bool missing = !TryGetValue(keyword, out result);
        if (!missing)
          return result;
        else
          throw KeywordNotSupported(keyword);
      }
      set {
        // P decides whether the keyword is accepted. A false result throws, so setting an unknown
        // keyword never stores it silently.
        bool accepted = P(keyword, value);
        if (!accepted)
          throw KeywordNotSupported(keyword);
      }
    }


    /// <summary>
    /// Puts every field back to the default given by its DefaultValue attribute. These values must
    /// stay in step with the resets in Remove.
    /// </summary>
    public override void Clear() {
      base.Clear();
      autoCache = false;
      cacheConnection = "";
      cacheLocation = "";
      cacheMetadata = false;
      clientCustomerId = "";
      developerToken = "";
      firewallPassword = "";
      firewallPort = "";
      firewallServer = "";
      firewallType = "NONE";
      firewallUser = "";
      includeDualTable = false;
      limitKeySize = "255";
      location = "";
      logfile = "";
      mapToInt = false;
      mapToLongVarchar = "-1";
      mapToWVarchar = true;
      maximumColumnSize = "16000";
      maxLogFileSize = "";
      oauthClientId = "";
      oauthClientSecret = "";
      oauthJWTCert = "";
      oauthJWTCertPassword = "";
      oauthJWTCertSubject = "*";
      oauthJWTCertType = "";
      oauthJWTIssuer = "";
      oauthJWTSubject = "";
      offline = false;
      other = "";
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
      schema = "v201509";
      sslCert = "";
      tables = "";
      timeout = "60";
      upperCaseIdentifiers = false;
      verbosity = "1";
      // Dropping the dictionary means the next GetExtraProperties call creates a new, empty one.
      // Any reference handed out earlier no longer reflects this builder.
      extraProperties = null;
    }

    /// <summary>
    /// The list is built once and then reused. It holds all 47 display names in the same order as
    /// the properties, and it is read-only so callers cannot change it.
    /// </summary>
    public override ICollection Keys {
      get {
        // Lazy creation means the array is only allocated the first time Keys is read.
        if (keys == null) {
          string[] names = new string[] {
            "Auto Cache", "Cache Connection", "Cache Location", "Cache Metadata",
            "Client Customer Id", "Developer Token", "Firewall Password", "Firewall Port",
            "Firewall Server", "Firewall Type", "Firewall User", "Include Dual Table",
            "Limit Key Size", "Location", "Logfile", "Map To Int",
            "Map To Long Varchar", "Map To WVarchar", "Maximum Column Size", "Max Log File Size",
            "OAuth Client Id", "OAuth Client Secret", "OAuth JWT Cert", "OAuth JWT Cert Password",
            "OAuth JWT Cert Subject", "OAuth JWT Cert Type", "OAuth JWT Issuer", "OAuth JWT Subject",
            "Offline", "Other", "Proxy Auth Scheme", "Proxy Auto Detect",
            "Proxy Password", "Proxy Port", "Proxy Server", "Proxy SSL Type",
            "Proxy User", "Pseudo Columns", "Query Cache", "Readonly",
            "RTK", "Schema", "SSL Cert", "Tables",
            "Timeout", "Upper Case Identifiers", "Verbosity"
          };
          keys = new ReadOnlyCollection<string>(names);
        }
        return keys;
      }
    }
  
    /// <summary>
    /// Resets the field behind a known keyword to its default and removes the entry from the base
    /// store. It returns true only if that entry was stored. An unknown keyword, or a known one
    /// that was never set, returns false and changes nothing.
    /// </summary>
    public override bool Remove(string keyword) {
      // Each default below must match the value set in Clear and the DefaultValue attribute on the
      // property. Otherwise a removed option and a cleared option would read back differently.
      if (RemoveKey(keyword, "Auto Cache")) { autoCache = false; return true; }
      if (RemoveKey(keyword, "Cache Connection")) { cacheConnection = ""; return true; }
      if (RemoveKey(keyword, "Cache Location")) { cacheLocation = ""; return true; }
      if (RemoveKey(keyword, "Cache Metadata")) { cacheMetadata = false; return true; }
      if (RemoveKey(keyword, "Client Customer Id")) { clientCustomerId = ""; return true; }
      if (RemoveKey(keyword, "Developer Token")) { developerToken = ""; return true; }
      if (RemoveKey(keyword, "Firewall Password")) { firewallPassword = ""; return true; }
      if (RemoveKey(keyword, "Firewall Port")) { firewallPort = ""; return true; }
      if (RemoveKey(keyword, "Firewall Server")) { firewallServer = ""; return true; }
      // Firewall Type goes back to "NONE", not to an empty string, the same as in Clear.
      if (RemoveKey(keyword, "Firewall Type")) { firewallType = "NONE"; return true; }
      if (RemoveKey(keyword, "Firewall User")) { firewallUser = ""; return true; }
      if (RemoveKey(keyword, "Include Dual Table")) { includeDualTable = false; return true; }
      // Numeric options are held as strings, so their defaults are string literals: "255", "-1",
      // "16000", "60" and "1".
      if (RemoveKey(keyword, "Limit Key Size")) { limitKeySize = "255"; return true; }
      if (RemoveKey(keyword, "Location")) { location = ""; return true; }
      if (RemoveKey(keyword, "Logfile")) { logfile = ""; return true; }
      if (RemoveKey(keyword, "Map To Int")) { mapToInt = false; return true; }
      if (RemoveKey(keyword, "Map To Long Varchar")) { mapToLongVarchar = "-1"; return true; }
      if (RemoveKey(keyword, "Map To WVarchar")) { mapToWVarchar = true; return true; }
      if (RemoveKey(keyword, "Maximum Column Size")) { maximumColumnSize = "16000"; return true; }
      if (RemoveKey(keyword, "Max Log File Size")) { maxLogFileSize = ""; return true; }
      if (RemoveKey(keyword, "OAuth Client Id")) { oauthClientId = ""; return true; }
      if (RemoveKey(keyword, "OAuth Client Secret")) { oauthClientSecret = ""; return true; }
      if (RemoveKey(keyword, "OAuth JWT Cert")) { oauthJWTCert = ""; return true; }
      if (RemoveKey(keyword, "OAuth JWT Cert Password")) { oauthJWTCertPassword = ""; return true; }
      // The certificate subject goes back to "*", not to an empty string.
      if (RemoveKey(keyword, "OAuth JWT Cert Subject")) { oauthJWTCertSubject = "*"; return true; }
      if (RemoveKey(keyword, "OAuth JWT Cert Type")) { oauthJWTCertType = ""; return true; }
      if (RemoveKey(keyword, "OAuth JWT Issuer")) { oauthJWTIssuer = ""; return true; }
      if (RemoveKey(keyword, "OAuth JWT Subject")) { oauthJWTSubject = ""; return true; }
      if (RemoveKey(keyword, "Offline")) { offline = false; return true; }
      if (RemoveKey(keyword, "Other")) { other = ""; return true; }
      if (RemoveKey(keyword, "Proxy Auth Scheme")) { proxyAuthScheme = ""; return true; }
      // Map To WVarchar and Proxy Auto Detect go back to true. Every other boolean goes back to
      // false.
      if (RemoveKey(keyword, "Proxy Auto Detect")) { proxyAutoDetect = true; return true; }
      if (RemoveKey(keyword, "Proxy Password")) { proxyPassword = ""; return true; }
      if (RemoveKey(keyword, "Proxy Port")) { proxyPort = ""; return true; }
      if (RemoveKey(keyword, "Proxy Server")) { proxyServer = ""; return true; }
      if (RemoveKey(keyword, "Proxy SSL Type")) { proxySSLType = ""; return true; }
      if (RemoveKey(keyword, "Proxy User")) { proxyUser = ""; return true; }
      if (RemoveKey(keyword, "Pseudo Columns")) { pseudoColumns = ""; return true; }
      if (RemoveKey(keyword, "Query Cache")) { queryCache = ""; return true; }
      if (RemoveKey(keyword, "Readonly")) { readOnly = false; return true; }
      if (RemoveKey(keyword, "RTK")) { rtk = ""; return true; }
      if (RemoveKey(keyword, "Schema")) { schema = "v201509"; return true; }
      if (RemoveKey(keyword, "SSL Cert")) { sslCert = ""; return true; }
      if (RemoveKey(keyword, "Tables")) { tables = ""; return true; }
      if (RemoveKey(keyword, "Timeout")) { timeout = "60"; return true; }
      if (RemoveKey(keyword, "Upper Case Identifiers")) { upperCaseIdentifiers = false; return true; }
      if (RemoveKey(keyword, "Verbosity")) { verbosity = "1"; return true; }
      // Reached for any keyword not in the list, including keywords this builder does not know.
      return false;
    }

    /// <summary>
    /// Removes the keyword from the base store only when it matches this key, ignoring case. The
    /// comparison runs first, so a non-matching key never touches the base store. base.Remove
    /// reports false when the key is not currently stored, and the caller then leaves the field as
    /// it is.
    /// </summary>
    private bool RemoveKey(string keyword, string key) {
      // Compare needs the whole string to match, so "OAuth JWT Cert" never matches "OAuth JWT Cert
      // Password" and the order of the checks in Remove does not matter.
      return keyComparer.Compare(keyword, key) == 0 && base.Remove(keyword);
    }
    
    /// <summary>
    /// Builds the ArgumentException thrown for an unsupported keyword. The message has the form
    /// "Keyword not supported: 'Foo'" for the keyword Foo.
    /// </summary>
    private static Exception KeywordNotSupported(string keyword) {
	    string format = "Keyword not supported: '{0}'";
	    Exception error;
	    object[] args = new object[1];
	    args[0] = keyword;
      error = new ArgumentException(qa.s(format, args));
      return error;
    }
    
    /// <summary>
    /// Every value goes into the base store as a string. Convert.ToString turns booleans into
    /// "True" or "False", and a null string becomes an empty string.
    /// </summary>
    private void StoreValue(string keyword, object value) {
      base[keyword] = Convert.ToString(value);
    }
    
    /// <summary>
    /// Returns the same dictionary on every call until Clear drops it. The dictionary is created
    /// when first asked for, so callers never receive null.
    /// </summary>
    internal Dictionary<string,string> GetExtraProperties() {
	    Dictionary<string,string> result;
      if (extraProperties == null)
        extraProperties = new Dictionary<string,string>();
      result = extraProperties;
      return result;
    }

    private List<string> undocumentedProperties;

    /// <summary>
    /// Builds the list once and caches it. The list holds the built-in names plus any names read
    /// from the "UndocumentedProperties" setting. Later changes to that setting have no effect on
    /// an existing builder.
    /// </summary>
    private List<string> GetUndocumentedProperties() {
	    string configured;
	    List<string> result;
      if (undocumentedProperties == null) {
        undocumentedProperties = DefaultUndocumentedProperties();
        configured = GqO.y.j("UndocumentedProperties");
	      // A missing or empty setting leaves only the built-in names.
	      bool present = !String.IsNullOrEmpty(configured);
        if (present) {
          // GXS.E splits the configured text at commas.
          string[] names = GXS.E(configured, true, ",");
          for (int index = 0; index < names.Length; index++) {
            // Names are lowercased and all whitespace is removed to match the form of the built-in
            // names. For example, " Max Precision " becomes "maxprecision".
            string name = Regex.Replace(names[index].ToLower(), "\\s+", String.Empty);
            // Names are added without checking for repeats, so a configured name that is already
            // built in appears twice.
            undocumentedProperties.Add(name);
          }
        }
      }
      result = undocumentedProperties;
      return result;
    }

    /// <summary>
    /// The built-in names are written in lowercase without spaces, the same form the configured
    /// names are reduced to.
    /// </summary>
    private static List<string> DefaultUndocumentedProperties() {
      string[] names = new string[] {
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
      };
      // A new list is created on every call, so names added by GetUndocumentedProperties never
      // change these defaults.
      return new List<string>(names);
    }
  }
}
