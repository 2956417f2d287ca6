/*
 * Holds the settings of a Xero data connection twice: as typed private fields and as a keyword
 * dictionary inherited from DbConnectionStringBuilder. Each property setter stores its value in
 * its field and then writes a string form of it into the base dictionary under a fixed display
 * name, so the two views stay in step whenever changes go through the properties. Clear empties
 * the dictionary and restores every field to the value named by its DefaultValueAttribute, and
 * Remove does the same for one keyword. The constructor runs Clear before applying a connection
 * string. Keys lists the 47 display names, and a value cache and a list of normalized known
 * property names are built only on first request.
 */
using System;
using System.Security.Cryptography;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Threading;

namespace Buffering
{
    [DefaultPropertyAttribute("XeroAppAuthentication")]
    [TypeConverterAttribute(typeof(ConnectionStringConverter))]
    partial class XeroConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Typed backing fields, one per public property. Clear and Remove reset them to the
        /// defaults their properties' DefaultValueAttribute names, and the setters mirror them into
        /// the base dictionary. Numeric and enumerated options such as Timeout or FirewallType are
        /// held as strings, so nothing here parses or range-checks them.
        /// </summary>
        private bool autoCache;
  private String cacheConnection;
  private String cacheLocation;
  private bool cacheMetadata;
  private String certificateStore;
  private String certificateStorePassword;
  private String certificateStoreType;
  private String certificateSubject;
  private String firewallPassword;
  private String firewallPort;
  private String firewallServer;
  private String firewallType;
  private String firewallUser;
  private String includeArchived;
  private bool includeDualTable;
  private String limitKeySize;
  private String location;
  private String logfile;
  private bool mapToInt;
  private String mapToLongVarchar;
  private bool mapToWVarchar;
  private String maximumColumnSize;
  private String maxLogFileSize;
  private String oauthAccessToken;
  private String oauthAccessTokenSecret;
  private String oauthClientId;
  private String oauthClientSecret;
  private bool offline;
  private String other;
  private String proxyAuthScheme;
  private bool proxyAutoDetect;
  private String proxyPassword;
  private String proxyPort;
  private String proxyServer;
  private String proxySslType;
  private String proxyUser;
  private String pseudoColumns;
  private String queryCache;
  private bool readOnly;
  private String rtk;
  private String sslCert;
  private bool supportEnhancedSql;
  private String tables;
  private String timeout;
  private bool upperCaseIdentifiers;
  private String verbosity;
  private String xeroAppAuthentication;
  /// <summary>
  /// Cached, read-only list of the 47 keyword display names. It is built on the first Keys call and
  /// never reset, not even by Clear, because its contents do not depend on which keywords are set.
  /// </summary>
  private ReadOnlyCollection<string> keys = null;
  /// <summary>
  /// Ordinal, case-insensitive comparison used by Remove, so "timeout", "TIMEOUT" and "Timeout" all
  /// select the Timeout branch.
  /// </summary>
  private StringComparer keywordComparer = StringComparer.OrdinalIgnoreCase;
  /// <summary>
  /// Created by the first GetValueCache call. Clear sets it back to null, so the next call hands
  /// out a new, empty dictionary.
  /// </summary>
  private Dictionary<string, string> valueCache = null;
  /// <summary>
  /// Filled once by GetKnownProperties and kept for the life of the instance. Clear does not reset
  /// it.
  /// </summary>
  private List<String> knownProperties = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="XeroConnectionStringBuilder"/> class
        /// </summary>
        public XeroConnectionStringBuilder() : this(String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XeroConnectionStringBuilder"/> class
        /// </summary>
        public XeroConnectionStringBuilder(String connectionstring)
        : base()
        {
            // Clear runs first so every backing field holds its documented default before the
            // connection string is applied. Without it the fields would keep their language
            // defaults of false or null, which differ from values such as mapToWVarchar = true or
            // timeout = "60".
            Clear();
            // Goes through the setter below, so null or empty input is replaced by the default
            // string instead of leaving the builder with no connection string.
            this.ConnectionString = connectionstring;
        }

  /// <summary>
  /// Declared without override, so it hides the base property and offers only a setter. Code
  /// holding a DbConnectionStringBuilder reference calls the base setter directly and skips the
  /// blank-input substitution done here.
  /// </summary>
  public String ConnectionString 
  {
    set
    {
      // Both null and "" count as blank. A string of only spaces is not blank by this test and
      // reaches the base setter as is.
      if (String.IsNullOrEmpty(value)) 
      {
        // Right after Clear, offline is false, so a blank input hands "Offline=False" to the base
        // setter.
        base.ConnectionString = GetDefaultConnectionString();
      }
      else
      {
        // Non-blank text goes to the base class unchanged; this setter does no checking of its
        // own.
        base.ConnectionString = value;
      }
    }
  }

  /// <summary>
  /// Builds the fallback connection string from the current Offline value. Composite formatting of
  /// a bool yields "Offline=False" or "Offline=True".
  /// </summary>
  public String GetDefaultConnectionString() 
  {
    return string.Format(@"Offline={0}", Offline);
  }

  /// <summary>
  /// Every property below follows this pattern. The getter reads the backing field. The setter
  /// writes the field and then calls SetValue with the display name, which is the same text listed
  /// in Keys and tested in Remove.
  /// </summary>
  [DisplayNameAttribute("Auto Cache")]
  [CategoryAttribute("Caching")]
  [DescriptionAttribute("The AutoCache property controls automatic caching of data.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute(false)]
  public bool AutoCache
  {
    get { return autoCache; }
    set
    {
      autoCache = value;
      // A bool reaches the base dictionary as "True" or "False" through Convert.ToString in
      // SetValue.
      SetValue("Auto Cache", value);
    }
  }
  
  /// <summary>
  /// Assigning this property updates both the field and the base dictionary. Clear updates only the
  /// field, so after Clear the keyword is absent from the dictionary until the setter runs again.
  /// </summary>
  [DescriptionAttribute("The connection string for the cache database.")]
  [CategoryAttribute("Caching")]
  [DisplayNameAttribute("Cache Connection")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute("")]
  public String CacheConnection
  {
    get { return cacheConnection; }
    set
    {
      cacheConnection = value;
      // A null assignment leaves null in the field but stores "" in the base dictionary, because
      // Convert.ToString returns String.Empty for a null object.
      SetValue("Cache Connection", value);
    }
  }
  
  /// <summary>
  /// A free-form path string; the setter performs no file-system check.
  /// </summary>
  [CategoryAttribute("Caching")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute("")]
  [DisplayNameAttribute("Cache Location")]
  [DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
  public String CacheLocation
  {
    get { return cacheLocation; }
    set
    {
      cacheLocation = value;
      SetValue("Cache Location", value);
    }
  }
  
  /// <summary>
  /// Clear and Remove both restore false here, matching the DefaultValueAttribute.
  /// </summary>
  [CategoryAttribute("Caching")]
  [DescriptionAttribute("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
  [DefaultValueAttribute(false)]
  [DisplayNameAttribute("Cache Metadata")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public bool CacheMetadata
  {
    get { return cacheMetadata; }
    set
    {
      cacheMetadata = value;
      SetValue("Cache Metadata", value);
    }
  }
  
  [DescriptionAttribute("The certificate store used with Xero Private Application authentication.")]
  [DisplayNameAttribute("Certificate Store")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("OAuth")]
  public String CertificateStore
  {
    get { return certificateStore; }
    set
    {
      certificateStore = value;
      SetValue("Certificate Store", value);
    }
  }
  
  /// <summary>
  /// PasswordPropertyTextAttribute masks the text only in a property grid. The setter stores and
  /// mirrors the value like any other string property.
  /// </summary>
  [PasswordPropertyTextAttribute(true)]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Certificate Store Password")]
  [DescriptionAttribute("The password of the certificate store used with Xero Private Application authentication.")]
  [CategoryAttribute("OAuth")]
  public String CertificateStorePassword
  {
    get { return certificateStorePassword; }
    set
    {
      certificateStorePassword = value;
      SetValue("Certificate Store Password", value);
    }
  }
  
  /// <summary>
  /// AllowedValuesAttribute and StringListConverter describe the choices to a designer. The setter
  /// itself stores whatever string it receives, and Clear restores "User".
  /// </summary>
  [DescriptionAttribute("The type of certificate store used with Xero Private Application authentication.")]
  [AllowedValuesAttribute(@"USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,SSHPUBLIC_KEY_FILE,PPKFILE,XMLFILE,XMLBLOB")]
  [TypeConverterAttribute(typeof(StringListConverter))]
  [DefaultValueAttribute("User")]
  [DisplayNameAttribute("Certificate Store Type")]
  [CategoryAttribute("OAuth")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String CertificateStoreType
  {
    get { return certificateStoreType; }
    set
    {
      certificateStoreType = value;
      SetValue("Certificate Store Type", value);
    }
  }
  
  [DefaultValueAttribute("")]
  [DescriptionAttribute("The subject of the certificate used with Xero Private Application authentication.")]
  [CategoryAttribute("OAuth")]
  [DisplayNameAttribute("Certificate Subject")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String CertificateSubject
  {
    get { return certificateSubject; }
    set
    {
      certificateSubject = value;
      SetValue("Certificate Subject", value);
    }
  }
  
  [PasswordPropertyTextAttribute(true)]
  [DescriptionAttribute("A password, if authentication is required to connect through a firewall.")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("Firewall")]
  [DisplayNameAttribute("Firewall Password")]
  public String FirewallPassword
  {
    get { return firewallPassword; }
    set
    {
      firewallPassword = value;
      SetValue("Firewall Password", value);
    }
  }
  
  /// <summary>
  /// The port is held as text, with an empty string as the default. No numeric conversion or range
  /// check happens in this class.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Firewall Port")]
  [DescriptionAttribute("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
  [DefaultValueAttribute("")]
  [CategoryAttribute("Firewall")]
  public String FirewallPort
  {
    get { return firewallPort; }
    set
    {
      firewallPort = value;
      SetValue("Firewall Port", value);
    }
  }
  
  [DescriptionAttribute("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Firewall Server")]
  [CategoryAttribute("Firewall")]
  public String FirewallServer
  {
    get { return firewallServer; }
    set
    {
      firewallServer = value;
      SetValue("Firewall Server", value);
    }
  }
  
  /// <summary>
  /// Clear and Remove restore "NONE", the value DefaultValueAttribute names. The setter does not
  /// check new values against the allowed list.
  /// </summary>
  [DefaultValueAttribute("NONE")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [AllowedValuesAttribute(@"NONE,TUNNEL,SOCKS4,SOCKS5")]
  [DescriptionAttribute("The type of firewall to connect through.")]
  [CategoryAttribute("Firewall")]
  [TypeConverterAttribute(typeof(StringListConverter))]
  [DisplayNameAttribute("Firewall Type")]
  public String FirewallType
  {
    get { return firewallType; }
    set
    {
      firewallType = value;
      SetValue("Firewall Type", value);
    }
  }
  
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute("")]
  [CategoryAttribute("Firewall")]
  [DescriptionAttribute("The user name to authenticate with the firewall.")]
  [DisplayNameAttribute("Firewall User")]
  public String FirewallUser
  {
    get { return firewallUser; }
    set
    {
      firewallUser = value;
      SetValue("Firewall User", value);
    }
  }
  
  /// <summary>
  /// Unlike the bool properties, this is a string that the attribute limits to "True" or "False".
  /// Its default text "False" matches what SetValue would write for a bool false.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DescriptionAttribute("Set this property to include archived records.")]
  [DisplayNameAttribute("Include Archived")]
  [TypeConverterAttribute(typeof(StringListConverter))]
  [CategoryAttribute("")]
  [AllowedValuesAttribute(@"True,False")]
  [DefaultValueAttribute("False")]
  public String IncludeArchived
  {
    get { return includeArchived; }
    set
    {
      includeArchived = value;
      SetValue("Include Archived", value);
    }
  }
  
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Include Dual Table")]
  [DescriptionAttribute("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
  [CategoryAttribute("")]
  [DefaultValueAttribute(false)]
  public bool IncludeDualTable
  {
    get { return includeDualTable; }
    set
    {
      includeDualTable = value;
      SetValue("Include Dual Table", value);
    }
  }
  
  /// <summary>
  /// A numeric option kept as text. Clear and Remove reset it to "255".
  /// </summary>
  [DescriptionAttribute("The maximum length of a primary key column.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute("255")]
  [DisplayNameAttribute("Limit Key Size")]
  [CategoryAttribute("")]
  public String LimitKeySize
  {
    get { return limitKeySize; }
    set
    {
      limitKeySize = value;
      SetValue("Limit Key Size", value);
    }
  }
  
  /// <summary>
  /// The EditorAttribute only supplies a folder picker in a designer. The setter stores the path
  /// text unchanged.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("Schema")]
  [EditorAttribute(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DescriptionAttribute("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
  [DefaultValueAttribute("")]
  [DisplayNameAttribute("Location")]
  public String Location
  {
    get { return location; }
    set
    {
      location = value;
      SetValue("Location", value);
    }
  }
  
  /// <summary>
  /// Same pattern as Location, but with a file picker. An empty string is the default.
  /// </summary>
  [EditorAttribute(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DisplayNameAttribute("Logfile")]
  [CategoryAttribute("Logging")]
  [DescriptionAttribute("A path to the log file.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute("")]
  public String Logfile
  {
    get { return logfile; }
    set
    {
      logfile = value;
      SetValue("Logfile", value);
    }
  }
  
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Map To Int")]
  [CategoryAttribute("")]
  [DescriptionAttribute("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
  [DefaultValueAttribute(false)]
  public bool MapToInt
  {
    get { return mapToInt; }
    set
    {
      mapToInt = value;
      SetValue("Map To Int", value);
    }
  }
  
  /// <summary>
  /// A numeric option kept as text, with "-1" as its default in Clear and Remove.
  /// </summary>
  [DescriptionAttribute("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
  [DefaultValueAttribute("-1")]
  [CategoryAttribute("")]
  [DisplayNameAttribute("Map To Long Varchar")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String MapToLongVarchar
  {
    get { return mapToLongVarchar; }
    set
    {
      mapToLongVarchar = value;
      SetValue("Map To Long Varchar", value);
    }
  }
  
  /// <summary>
  /// One of the three bool properties whose default is true, together with ProxyAutoDetect and
  /// SupportEnhancedSql. Removing its keyword therefore sets the field back to true, not false.
  /// </summary>
  [DefaultValueAttribute(true)]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DescriptionAttribute("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
  [CategoryAttribute("")]
  [DisplayNameAttribute("Map To WVarchar")]
  public bool MapToWVarchar
  {
    get { return mapToWVarchar; }
    set
    {
      mapToWVarchar = value;
      SetValue("Map To WVarchar", value);
    }
  }
  
  /// <summary>
  /// Kept as the text "16000" by default; nothing here converts it to a number.
  /// </summary>
  [DefaultValueAttribute("16000")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DescriptionAttribute("The maximum column size.")]
  [DisplayNameAttribute("Maximum Column Size")]
  [CategoryAttribute("")]
  public String MaximumColumnSize
  {
    get { return maximumColumnSize; }
    set
    {
      maximumColumnSize = value;
      SetValue("Maximum Column Size", value);
    }
  }
  
  /// <summary>
  /// Held as raw text such as a size with a unit suffix. This class does no parsing of it.
  /// </summary>
  [DisplayNameAttribute("Max Log File Size")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("Logging")]
  [DescriptionAttribute("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
  public String MaxLogFileSize
  {
    get { return maxLogFileSize; }
    set
    {
      maxLogFileSize = value;
      SetValue("Max Log File Size", value);
    }
  }
  
  /// <summary>
  /// This is one of four OAuth strings that all default to empty and are reset independently by
  /// Remove.
  /// </summary>
  [CategoryAttribute("OAuth")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("OAuth Access Token")]
  [DescriptionAttribute("The OAuth access token of the authenticated account.")]
  public String OAuthAccessToken
  {
    get { return oauthAccessToken; }
    set
    {
      oauthAccessToken = value;
      SetValue("OAuth Access Token", value);
    }
  }
  
  [CategoryAttribute("OAuth")]
  [DisplayNameAttribute("OAuth Access Token Secret")]
  [DescriptionAttribute("The OAuth access token secret of the authenticated account.")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String OAuthAccessTokenSecret
  {
    get { return oauthAccessTokenSecret; }
    set
    {
      oauthAccessTokenSecret = value;
      SetValue("OAuth Access Token Secret", value);
    }
  }
  
  [CategoryAttribute("OAuth")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("OAuth Client Id")]
  [DescriptionAttribute("The client Id assigned when you register your application with an OAuth authorization server.")]
  public String OAuthClientId
  {
    get { return oauthClientId; }
    set
    {
      oauthClientId = value;
      SetValue("OAuth Client Id", value);
    }
  }
  
  /// <summary>
  /// Like CertificateStorePassword, the value is written into the base dictionary as plain text.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("OAuth")]
  [DefaultValueAttribute("")]
  [DisplayNameAttribute("OAuth Client Secret")]
  [DescriptionAttribute("The client secret assigned when you register your application with an OAuth authorization server.")]
  public String OAuthClientSecret
  {
    get { return oauthClientSecret; }
    set
    {
      oauthClientSecret = value;
      SetValue("OAuth Client Secret", value);
    }
  }
  
  /// <summary>
  /// Apart from its own keyword, this value feeds GetDefaultConnectionString. It therefore decides
  /// the text applied when a blank connection string is assigned.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute(false)]
  [DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source.")]
  [DisplayNameAttribute("Offline")]
  [CategoryAttribute("Caching")]
  public bool Offline
  {
    get { return offline; }
    set
    {
      offline = value;
      SetValue("Offline", value);
    }
  }
  
  /// <summary>
  /// A free-form string stored as one keyword value. This class does not split it into separate
  /// settings.
  /// </summary>
  [DescriptionAttribute("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
  [DefaultValueAttribute("")]
  [CategoryAttribute("")]
  [DisplayNameAttribute("Other")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String Other
  {
    get { return other; }
    set
    {
      other = value;
      SetValue("Other", value);
    }
  }
  
  /// <summary>
  /// Clear restores an empty string here, not any entry of the allowed list.
  /// </summary>
  [DescriptionAttribute("The proxy server authorization scheme (default: BASIC).")]
  [DefaultValueAttribute("")]
  [DisplayNameAttribute("Proxy Auth Scheme")]
  [AllowedValuesAttribute(@"BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
  [TypeConverterAttribute(typeof(StringListConverter))]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("Proxy")]
  public String ProxyAuthScheme
  {
    get { return proxyAuthScheme; }
    set
    {
      proxyAuthScheme = value;
      SetValue("Proxy Auth Scheme", value);
    }
  }
  
  /// <summary>
  /// Its default is true, so both Clear and Remove leave it true.
  /// </summary>
  [DisplayNameAttribute("Proxy Auto Detect")]
  [CategoryAttribute("Proxy")]
  [DescriptionAttribute("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute(true)]
  public bool ProxyAutoDetect
  {
    get { return proxyAutoDetect; }
    set
    {
      proxyAutoDetect = value;
      SetValue("Proxy Auto Detect", value);
    }
  }
  
  /// <summary>
  /// Masked only in a property grid; the value is mirrored in plain form like the other proxy
  /// settings.
  /// </summary>
  [CategoryAttribute("Proxy")]
  [DefaultValueAttribute("")]
  [DisplayNameAttribute("Proxy Password")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [PasswordPropertyTextAttribute(true)]
  [DescriptionAttribute("A password, if authenticating with a proxy server.")]
  public String ProxyPassword
  {
    get { return proxyPassword; }
    set
    {
      proxyPassword = value;
      SetValue("Proxy Password", value);
    }
  }
  
  /// <summary>
  /// Held as text; empty by default, with no numeric check.
  /// </summary>
  [DefaultValueAttribute("")]
  [CategoryAttribute("Proxy")]
  [DisplayNameAttribute("Proxy Port")]
  [DescriptionAttribute("The TCP port for the proxy ProxyServer (default: 80).")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String ProxyPort
  {
    get { return proxyPort; }
    set
    {
      proxyPort = value;
      SetValue("Proxy Port", value);
    }
  }
  
  [DisplayNameAttribute("Proxy Server")]
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DescriptionAttribute("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
  [CategoryAttribute("Proxy")]
  public String ProxyServer
  {
    get { return proxyServer; }
    set
    {
      proxyServer = value;
      SetValue("Proxy Server", value);
    }
  }
  
  /// <summary>
  /// Like ProxyAuthScheme, its default is the empty string rather than an allowed value.
  /// </summary>
  [CategoryAttribute("Proxy")]
  [TypeConverterAttribute(typeof(StringListConverter))]
  [DescriptionAttribute("The SSL type to use when connecting to the proxy server (default: AUTO).")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Proxy SSL Type")]
  [AllowedValuesAttribute(@"AUTO,ALWAYS,NEVER,TUNNEL")]
  [DefaultValueAttribute("")]
  public String ProxySslType
  {
    get { return proxySslType; }
    set
    {
      proxySslType = value;
      SetValue("Proxy SSL Type", value);
    }
  }
  
  [DefaultValueAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Proxy User")]
  [DescriptionAttribute("A user name, if authentication is to be used for the proxy.")]
  [CategoryAttribute("Proxy")]
  public String ProxyUser
  {
    get { return proxyUser; }
    set
    {
      proxyUser = value;
      SetValue("Proxy User", value);
    }
  }
  
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("")]
  [DisplayNameAttribute("Pseudo Columns")]
  [DescriptionAttribute("Indicates whether or not to include pseudo columns as columns to the table.")]
  [DefaultValueAttribute("")]
  public String PseudoColumns
  {
    get { return pseudoColumns; }
    set
    {
      pseudoColumns = value;
      SetValue("Pseudo Columns", value);
    }
  }
  
  /// <summary>
  /// A number of seconds kept as text, empty by default.
  /// </summary>
  [DefaultValueAttribute("")]
  [DescriptionAttribute("The time duration, in seconds, for which the in-memory cached data is reused.")]
  [DisplayNameAttribute("Query Cache")]
  [CategoryAttribute("Caching")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String QueryCache
  {
    get { return queryCache; }
    set
    {
      queryCache = value;
      SetValue("Query Cache", value);
    }
  }
  
  /// <summary>
  /// "Readonly" is the keyword used in the base dictionary, Keys and Remove, while the backing
  /// field is named readOnly.
  /// </summary>
  [DescriptionAttribute("You can use this property to enforce read-only access to Xero from the provider.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CategoryAttribute("")]
  [DisplayNameAttribute("Readonly")]
  [DefaultValueAttribute(false)]
  public bool Readonly
  {
    get { return readOnly; }
    set
    {
      readOnly = value;
      SetValue("Readonly", value);
    }
  }
  
  /// <summary>
  /// The keyword is upper-case "RTK". Remove still matches "rtk" through the case-insensitive
  /// comparer.
  /// </summary>
  [DisplayNameAttribute("RTK")]
  [DescriptionAttribute("The runtime key used for licensing.")]
  [CategoryAttribute("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValueAttribute("")]
  public String Rtk
  {
    get { return rtk; }
    set
    {
      rtk = value;
      SetValue("RTK", value);
    }
  }
  
  /// <summary>
  /// A multi-line editor lets a designer paste certificate text. The setter stores the whole string
  /// unchanged.
  /// </summary>
  [DisplayNameAttribute("SSL Cert")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DefaultValueAttribute("")]
  [DescriptionAttribute("The certificate to be accepted from the server when connecting using SSL.")]
  [CategoryAttribute("")]
  public String SslCert
  {
    get { return sslCert; }
    set
    {
      sslCert = value;
      SetValue("SSL Cert", value);
    }
  }
  
  /// <summary>
  /// One of the bool options defaulting to true, restored to true by Clear and Remove.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Support Enhanced SQL")]
  [DefaultValueAttribute(true)]
  [CategoryAttribute("Data")]
  [DescriptionAttribute("If the property is set to true, handle SQL queries using a temporary database.")]
  public bool SupportEnhancedSql
  {
    get { return supportEnhancedSql; }
    set
    {
      supportEnhancedSql = value;
      SetValue("Support Enhanced SQL", value);
    }
  }
  
  /// <summary>
  /// Kept as one comma-separated string; nothing here splits it into table names.
  /// </summary>
  [CategoryAttribute("Schema")]
  [DescriptionAttribute("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
  [DefaultValueAttribute("")]
  [DisplayNameAttribute("Tables")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public String Tables
  {
    get { return tables; }
    set
    {
      tables = value;
      SetValue("Tables", value);
    }
  }
  
  /// <summary>
  /// Defaults to the text "60". The name also appears as "timeout" in the list returned by
  /// CreateKnownProperties.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Timeout")]
  [DefaultValueAttribute("60")]
  [CategoryAttribute("")]
  [DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation.")]
  public String Timeout
  {
    get { return timeout; }
    set
    {
      timeout = value;
      SetValue("Timeout", value);
    }
  }
  
  [DisplayNameAttribute("Upper Case Identifiers")]
  [CategoryAttribute("")]
  [DefaultValueAttribute(false)]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DescriptionAttribute("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
  public bool UpperCaseIdentifiers
  {
    get { return upperCaseIdentifiers; }
    set
    {
      upperCaseIdentifiers = value;
      SetValue("Upper Case Identifiers", value);
    }
  }
  
  /// <summary>
  /// A level kept as text, with "1" as the default in Clear and Remove.
  /// </summary>
  [DefaultValueAttribute("1")]
  [DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file.")]
  [CategoryAttribute("Logging")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayNameAttribute("Verbosity")]
  public String Verbosity
  {
    get { return verbosity; }
    set
    {
      verbosity = value;
      SetValue("Verbosity", value);
    }
  }
  
  /// <summary>
  /// Defaults to "PUBLIC". The class-level DefaultPropertyAttribute names this property, so a
  /// property grid selects it first.
  /// </summary>
  [CategoryAttribute("OAuth")]
  [DefaultValueAttribute("PUBLIC")]
  [AllowedValuesAttribute(@"PUBLIC,PRIVATE,PARTNER")]
  [DescriptionAttribute("The application authentication type you wish to use to connect to Xero.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [TypeConverterAttribute(typeof(StringListConverter))]
  [DisplayNameAttribute("Xero App Authentication")]
  public String XeroAppAuthentication
  {
    get { return xeroAppAuthentication; }
    set
    {
      xeroAppAuthentication = value;
      SetValue("Xero App Authentication", value);
    }
  }

        /// <summary>
        /// Reads come only from the base dictionary, and writes go through TrySetValue. Both paths
        /// throw an ArgumentException for a keyword they cannot handle.
        /// </summary>
        public override object this[string keyword]
        {
            get
            {
                object value = null;
                // Clear does not push defaults into the base dictionary. A keyword whose value
                // comes only from Clear is therefore missing here and the getter throws, even
                // though the matching typed property returns its default.
                if (base.TryGetValue(keyword, out value))
                {
                    return value;
                }
                // KeywordNotSupported only builds the exception; the throw happens here, so the
                // stack trace points at the indexer.
                throw this.KeywordNotSupported(keyword);
            }
            set
            {
                // The exception is raised only when TrySetValue returns false. It is the same
                // ArgumentException the getter raises on a miss.
                if (!this.TrySetValue(keyword, value))
                {
                    throw this.KeywordNotSupported(keyword);
                }
            }
        }

        /// <summary>
        /// base.Clear runs first and empties the keyword dictionary. The block then restores each
        /// field to its DefaultValueAttribute value without calling SetValue, so the dictionary
        /// stays empty while the typed getters report defaults.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            {
                autoCache = false;
                cacheConnection = @"";
                cacheLocation = @"";
                cacheMetadata = false;
                certificateStore = @"";
                certificateStorePassword = @"";
                certificateStoreType = @"User";
                certificateSubject = @"";
                firewallPassword = @"";
                firewallPort = @"";
                firewallServer = @"";
                firewallType = @"NONE";
                firewallUser = @"";
                includeArchived = @"False";
                includeDualTable = false;
                limitKeySize = @"255";
                location = @"";
                logfile = @"";
                mapToInt = false;
                mapToLongVarchar = @"-1";
                mapToWVarchar = true;
                maximumColumnSize = @"16000";
                maxLogFileSize = @"";
                oauthAccessToken = @"";
                oauthAccessTokenSecret = @"";
                oauthClientId = @"";
                oauthClientSecret = @"";
                offline = false;
                other = @"";
                proxyAuthScheme = @"";
                proxyAutoDetect = true;
                proxyPassword = @"";
                proxyPort = @"";
                proxyServer = @"";
                proxySslType = @"";
                proxyUser = @"";
                pseudoColumns = @"";
                queryCache = @"";
                readOnly = false;
                rtk = @"";
                sslCert = @"";
                supportEnhancedSql = true;
                tables = @"";
                timeout = @"60";
                upperCaseIdentifiers = false;
                verbosity = @"1";
                xeroAppAuthentication = @"PUBLIC";
                // Dropping the cache means the next GetValueCache call starts from an empty
                // dictionary. The keys and knownProperties lists are left alone because neither
                // depends on the current settings.
                valueCache = null;
            }
        }

        /// <summary>
        /// Returns the same 47 names no matter which keywords are currently set, in the order the
        /// properties are declared.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                // Built once, on first access, and reused by every later call.
                if (this.keys == null)
                {
                    List<string> list = new List<string>();
                    {
                        list.Add(@"Auto Cache");
                        list.Add(@"Cache Connection");
                        list.Add(@"Cache Location");
                        list.Add(@"Cache Metadata");
                        list.Add(@"Certificate Store");
                        list.Add(@"Certificate Store Password");
                        list.Add(@"Certificate Store Type");
                        list.Add(@"Certificate Subject");
                        list.Add(@"Firewall Password");
                        list.Add(@"Firewall Port");
                        list.Add(@"Firewall Server");
                        list.Add(@"Firewall Type");
                        list.Add(@"Firewall User");
                        list.Add(@"Include Archived");
                        list.Add(@"Include Dual Table");
                        list.Add(@"Limit Key Size");
                        list.Add(@"Location");
                        list.Add(@"Logfile");
                        list.Add(@"Map To Int");
                        list.Add(@"Map To Long Varchar");
                        list.Add(@"Map To WVarchar");
                        list.Add(@"Maximum Column Size");
                        list.Add(@"Max Log File Size");
                        list.Add(@"OAuth Access Token");
                        list.Add(@"OAuth Access Token Secret");
                        list.Add(@"OAuth Client Id");
                        list.Add(@"OAuth Client Secret");
                        list.Add(@"Offline");
                        list.Add(@"Other");
                        list.Add(@"Proxy Auth Scheme");
                        list.Add(@"Proxy Auto Detect");
                        list.Add(@"Proxy Password");
                        list.Add(@"Proxy Port");
                        list.Add(@"Proxy Server");
                        list.Add(@"Proxy SSL Type");
                        list.Add(@"Proxy User");
                        list.Add(@"Pseudo Columns");
                        list.Add(@"Query Cache");
                        list.Add(@"Readonly");
                        list.Add(@"RTK");
                        list.Add(@"SSL Cert");
                        list.Add(@"Support Enhanced SQL");
                        list.Add(@"Tables");
                        list.Add(@"Timeout");
                        list.Add(@"Upper Case Identifiers");
                        list.Add(@"Verbosity");
                        list.Add(@"Xero App Authentication");
                    }
                    // Copying to an array and wrapping it in ReadOnlyCollection stops callers from
                    // adding or removing names through the returned collection.
                    this.keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(list.ToArray());
                }
                return this.keys;
            }
        }

        /// <summary>
        /// Tests the keyword against each known name in turn. Because of &amp;&amp;
        /// short-circuiting, base.Remove runs only after a name match. On success, the field is
        /// reset to the same default Clear uses.
        /// </summary>
        public override bool Remove(string keyword)
        {
            // Worked case: Remove("auto cache") matches here case-insensitively. If the base
            // dictionary holds the key, it is removed, autoCache becomes false, and true is
            // returned. If the key is absent, base.Remove returns false, no later name can match,
            // and the method ends with false.
            if (0 == keywordComparer.Compare(keyword, @"Auto Cache") && base.Remove(keyword))
            {
                autoCache = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Cache Connection") && base.Remove(keyword))
            {
                cacheConnection = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Cache Location") && base.Remove(keyword))
            {
                cacheLocation = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Cache Metadata") && base.Remove(keyword))
            {
                cacheMetadata = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Certificate Store") && base.Remove(keyword))
            {
                certificateStore = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Certificate Store Password") && base.Remove(keyword))
            {
                certificateStorePassword = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Certificate Store Type") && base.Remove(keyword))
            {
                // Reset to "User", the same mixed-case text Clear assigns, not to any upper-case
                // entry of the allowed list.
                certificateStoreType = @"User";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Certificate Subject") && base.Remove(keyword))
            {
                certificateSubject = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Firewall Password") && base.Remove(keyword))
            {
                firewallPassword = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Firewall Port") && base.Remove(keyword))
            {
                firewallPort = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Firewall Server") && base.Remove(keyword))
            {
                firewallServer = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Firewall Type") && base.Remove(keyword))
            {
                firewallType = @"NONE";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Firewall User") && base.Remove(keyword))
            {
                firewallUser = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Include Archived") && base.Remove(keyword))
            {
                includeArchived = @"False";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Include Dual Table") && base.Remove(keyword))
            {
                includeDualTable = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Limit Key Size") && base.Remove(keyword))
            {
                limitKeySize = @"255";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Location") && base.Remove(keyword))
            {
                location = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Logfile") && base.Remove(keyword))
            {
                logfile = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Map To Int") && base.Remove(keyword))
            {
                mapToInt = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Map To Long Varchar") && base.Remove(keyword))
            {
                mapToLongVarchar = @"-1";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Map To WVarchar") && base.Remove(keyword))
            {
                mapToWVarchar = true;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Maximum Column Size") && base.Remove(keyword))
            {
                maximumColumnSize = @"16000";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Max Log File Size") && base.Remove(keyword))
            {
                maxLogFileSize = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"OAuth Access Token") && base.Remove(keyword))
            {
                oauthAccessToken = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"OAuth Access Token Secret") && base.Remove(keyword))
            {
                oauthAccessTokenSecret = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"OAuth Client Id") && base.Remove(keyword))
            {
                oauthClientId = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"OAuth Client Secret") && base.Remove(keyword))
            {
                oauthClientSecret = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Offline") && base.Remove(keyword))
            {
                offline = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Other") && base.Remove(keyword))
            {
                other = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy Auth Scheme") && base.Remove(keyword))
            {
                proxyAuthScheme = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy Auto Detect") && base.Remove(keyword))
            {
                // One of three branches that reset a bool to true rather than false, matching that
                // property's DefaultValueAttribute.
                proxyAutoDetect = true;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy Password") && base.Remove(keyword))
            {
                proxyPassword = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy Port") && base.Remove(keyword))
            {
                proxyPort = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy Server") && base.Remove(keyword))
            {
                proxyServer = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy SSL Type") && base.Remove(keyword))
            {
                proxySslType = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Proxy User") && base.Remove(keyword))
            {
                proxyUser = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Pseudo Columns") && base.Remove(keyword))
            {
                pseudoColumns = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Query Cache") && base.Remove(keyword))
            {
                queryCache = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Readonly") && base.Remove(keyword))
            {
                readOnly = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"RTK") && base.Remove(keyword))
            {
                rtk = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"SSL Cert") && base.Remove(keyword))
            {
                sslCert = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Support Enhanced SQL") && base.Remove(keyword))
            {
                supportEnhancedSql = true;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Tables") && base.Remove(keyword))
            {
                tables = @"";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Timeout") && base.Remove(keyword))
            {
                timeout = @"60";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Upper Case Identifiers") && base.Remove(keyword))
            {
                upperCaseIdentifiers = false;
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Verbosity") && base.Remove(keyword))
            {
                verbosity = @"1";
                return true;
            }
            if (0 == keywordComparer.Compare(keyword, @"Xero App Authentication") && base.Remove(keyword))
            {
                xeroAppAuthentication = @"PUBLIC";
                return true;
            }
            // Reached for unknown keywords and for known ones absent from the base dictionary.
            // Neither case changes any field or the dictionary.
            return false;
        }

        /// <summary>
        /// Returns rather than throws, so callers write throw KeywordNotSupported(...). The message
        /// template and the keyword are handed to ResourceFormatter.T, whose result becomes the
        /// exception message.
        /// </summary>
        private Exception KeywordNotSupported(string keyword)
        {
            return new ArgumentException(ResourceFormatter.T(@"Keyword not supported: '{0}'", new object[] {keyword}));
        }

        private void SetValue(String keyword, object value)
        {
            // Every property setter funnels here. The value goes straight into the base indexer,
            // not this class's indexer, so TrySetValue is not involved. Convert.ToString turns
            // false into "False" and null into "".
            base[keyword] = Convert.ToString(value);
        }

  /// <summary>
  /// Hands out one dictionary per instance, created on demand. All callers share and fill the same
  /// object until Clear drops it.
  /// </summary>
  internal Dictionary<string, string> GetValueCache() 
  {
    if (valueCache == null) 
    {
      valueCache = new Dictionary<string, string>();
    }
    return valueCache;
  }


  /// <summary>
  /// Builds, once per instance, a list of lower-case, whitespace-free property names. It holds the
  /// fixed set from CreateKnownProperties plus any names taken from the "UndocumentedProperties"
  /// resource entry.
  /// </summary>
  private List<String> GetKnownProperties() 
  {
    if (knownProperties == null) 
    {
      knownProperties = CreateKnownProperties();

      // ResourceStrings.o.I is asked for the "UndocumentedProperties" entry. A null or empty
      // result adds nothing to the list.
      String s = ResourceStrings.o.I(@"UndocumentedProperties");
      if (!String.IsNullOrEmpty(s)) 
      {
        // The string, the value true and a comma are passed to StringListSplitter.K, and each item
        // of its result is normalized below.
        var undoc = StringListSplitter.K(s, true, ",");
        foreach(String prop in undoc) 
        {
          // Lower-casing and removing every whitespace run gives the same shape as the built-in
          // names; for example " Cache Command Timeout" becomes "cachecommandtimeout". No
          // duplicate check is made, so a name already present is appended again.
          String processed_prop = Regex.Replace(prop.ToLower(), @"\s+", String.Empty);
          knownProperties.Add(processed_prop);
        }
      }
    }
    return knownProperties;
  }

  /// <summary>
  /// Returns a fresh list on every call, so GetKnownProperties can append to its own copy without
  /// affecting any other caller's list.
  /// </summary>
  private static List<String> CreateKnownProperties() 
  {
    // Holds 22 built-in names, already in the lower-case, whitespace-free form that
    // GetKnownProperties produces for resource entries.
    List<String> known_props = new List<String>(){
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
    };
    // Copying known_props gives the caller a list separate from the initializer list, with the
    // same 22 names in the same order.
    return new List<String>(known_props);
  }
    }
}
