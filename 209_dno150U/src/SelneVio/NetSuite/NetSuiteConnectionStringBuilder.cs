/*
 * Holds the settings of a NetSuite data connection as typed properties and keeps them in step with
 * the key/value store of DbConnectionStringBuilder. Each property setter first writes its backing
 * field and then stores the value as text under its spaced display key, such as "Account Id".
 * Writes by key go through the indexer and TrySetValue, and reads go through TryGetValue. Both
 * strip whitespace and ignore case before matching a fixed set of names, so "Account Id",
 * "accountid" and "ACCOUNT ID" all reach the same property. Keys outside that set are accepted
 * only when they appear in the provider's undocumented-property list, and they are then kept in a
 * separate dictionary instead of the connection string. Clear and Remove restore the same
 * per-property defaults that the DefaultValue attributes declare.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace SelneVio.NetSuite {
  /// <summary>
  /// The class-level TypeConverter names the converter a property grid uses for this builder, and
  /// DefaultProperty makes AccountId the property a grid selects by default. Both constructors run
  /// Clear before any connection string is applied, so the backing fields start from the defaults
  /// assigned there.
  /// </summary>
  [TypeConverterAttribute(typeof(NetSuiteConnectionStringBuilderPropertySorter))]
  [DefaultPropertyAttribute("AccountId")]
  public class NetSuiteConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Delegates to the string constructor with an empty string, which the ConnectionString setter
    /// replaces with the default text "Offline=False". A fresh builder therefore already has one
    /// stored key, Offline.
    /// </summary>
    public NetSuiteConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Lazily built list of the spaced key names returned by Keys. It stays null until Keys is
    /// first read and is not reset by Clear.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparison used by every key match in Remove, TryGetValue and
    /// TrySetValue, so the current culture has no effect on which name matches.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Without this Clear call, string fields would start as null and fields such as UseSessions or
    /// IncludeCustomFieldColumns as false, instead of their declared defaults.
    /// </summary>
    public NetSuiteConnectionStringBuilder(string connString) : base() {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// Hides the base ConnectionString so that an empty or null value is replaced by the default
    /// text. Code that holds this object as a DbConnectionStringBuilder calls the base property
    /// directly and skips that substitution.
    /// </summary>
    new public string ConnectionString {
      get { return base.ConnectionString; }
      set {
        // Example: assigning "" or null right after Clear stores GetDefaultConnectionString(),
        // which is "Offline=False", rather than an empty string.
        if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = GetDefaultConnectionString();
        }else{
          // The base setter parses the text, clears the builder through the Clear override, and
          // passes each key/value pair to the indexer override below. Every pair therefore runs
          // through TrySetValue, and an unsupported key there raises the ArgumentException built
          // by InvalidKeyword.
          base.ConnectionString = value;
        }
      }
    }


	/// <summary>
	/// Reads the Offline field at call time and joins it with bool.ToString. During construction
	/// the result is "Offline=False" because Clear has just reset Offline. If Offline is true when
	/// an empty string is assigned later, the result is "Offline=True".
	/// </summary>
	public string GetDefaultConnectionString(){
      return "Offline="+Offline;
    }

    /// <summary>
    /// Every property below follows this pattern: a private backing field, designer attributes
    /// whose DefaultValue matches the value Clear assigns, and a setter that updates the field and
    /// then copies the value into the base dictionary under the DisplayName text.
    /// </summary>
    private string _AccountId;
    /// <summary>
    /// RefreshProperties.All asks a property grid to re-read every property after this one changes,
    /// so the other rows stay in line with the connection string.
    /// </summary>
    [CategoryAttribute("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValueAttribute("")]
    [DescriptionAttribute("The company account your username is associated with on NetSuite.")]
    [MyBrowsable]
    [DisplayName("Account Id")]
    public string AccountId {
      get { return _AccountId; }
      set {
        // The field is written before SetValue, so TryGetValue, which reads the property, agrees
        // with the base dictionary once the setter returns. A null value leaves the field null
        // while SetValue stores an empty string in the base store.
        _AccountId = value;
        SetValue("Account Id", value);
      }
    }

    /// <summary>
    /// CandidateValueAttribute lists Ignore, List and ListAndRetrieve next to the
    /// NetSuiteConnectionStringBuilderConverter type converter. The setter itself accepts any text,
    /// so a value outside that list is stored unchanged.
    /// </summary>
    private string _AggregateColumnMode;
    [RefreshProperties(RefreshProperties.All)]
    [DescriptionAttribute("Indicating how aggregate columns should be treated.")]
    [CategoryAttribute("")]
    [DisplayName("Aggregate Column Mode")]
    [CandidateValueAttribute("Ignore,List,ListAndRetrieve")]
    [DefaultValueAttribute("Ignore")]
    [TypeConverterAttribute(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string AggregateColumnMode {
      get { return _AggregateColumnMode; }
      set {
        _AggregateColumnMode = value;
        SetValue("Aggregate Column Mode", value);
      }
    }

    /// <summary>
    /// Boolean settings such as this one are stored in the base dictionary as "True" or "False" by
    /// Convert.ToString, while TryGetValue returns the boxed bool taken from the field.
    /// </summary>
    private bool _AutoCache;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Caching")]
    [DescriptionAttribute("The AutoCache property controls automatic caching of data.")]
    [DisplayName("Auto Cache")]
    [DefaultValueAttribute(false)]
    public bool AutoCache {
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// Holds a whole connection string as one value. The base class writes it as a single quoted
    /// entry when it builds ConnectionString, so its own semicolons do not split the outer string.
    /// </summary>
    private string _CacheConnection;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Caching")]
    [DescriptionAttribute("The connection string for the cache database.")]
    [DisplayName("Cache Connection")]
    [DefaultValueAttribute("")]
    public string CacheConnection {
      get { return _CacheConnection; }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// A path kept as plain text; this class does not check that it exists.
    /// </summary>
    private string _CacheLocation;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Caching")]
    [DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
    [DisplayName("Cache Location")]
    [DefaultValueAttribute("")]
    public string CacheLocation {
      get { return _CacheLocation; }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// Defaults to false in Clear and Remove, matching its DefaultValue attribute.
    /// </summary>
    private bool _CacheMetadata;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Caching")]
    [DescriptionAttribute("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [DisplayName("Cache Metadata")]
    [DefaultValueAttribute(false)]
    public bool CacheMetadata {
      get { return _CacheMetadata; }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText(true) tells a property grid to mask this value when it is displayed.
    /// </summary>
    private string _FirewallPassword;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Firewall")]
    [DescriptionAttribute("A password, if authentication is required to connect through a firewall.")]
    [DisplayName("Firewall Password")]
    [DefaultValueAttribute("")]           
    [PasswordPropertyTextAttribute(true)]
    public string FirewallPassword {
      get { return _FirewallPassword; }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// The port is kept as text with no numeric parsing in this class, and an empty string is its
    /// default.
    /// </summary>
    private string _FirewallPort;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Firewall")]
    [DescriptionAttribute("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DisplayName("Firewall Port")]
    [DefaultValueAttribute("")]
    public string FirewallPort {
      get { return _FirewallPort; }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    /// <summary>
    /// Stored as given; this class does not resolve or validate the name.
    /// </summary>
    private string _FirewallServer;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Firewall")]
    [DescriptionAttribute("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [DisplayName("Firewall Server")]
    [DefaultValueAttribute("")]
    public string FirewallServer {
      get { return _FirewallServer; }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// The only setting here whose default is the upper-case word "NONE". Clear and Remove both
    /// restore that exact spelling.
    /// </summary>
    private string _FirewallType;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Firewall")]
    [DescriptionAttribute("The type of firewall to connect through.")]
    [DisplayName("Firewall Type")]
    [DefaultValueAttribute("NONE")]
    [CandidateValueAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [TypeConverterAttribute(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string FirewallType {
      get { return _FirewallType; }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// Paired in the Firewall category with FirewallPassword; each of the two is stored under its
    /// own key.
    /// </summary>
    private string _FirewallUser;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Firewall")]
    [DescriptionAttribute("The user name to authenticate with the firewall.")]
    [DisplayName("Firewall User")]
    [DefaultValueAttribute("")]
    public string FirewallUser {
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// Grouped under Authentication by its CategoryAttribute, although its value is an ordinary
    /// Boolean flag with default false.
    /// </summary>
    private bool _IncludeChildTables;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("A boolean indicating if child tables should be displayed.")]
    [DisplayName("Include Child Tables")]
    [DefaultValueAttribute(false)]
    public bool IncludeChildTables {
      get { return _IncludeChildTables; }
      set {
        _IncludeChildTables = value;
        SetValue("Include Child Tables", value);
      }
    }

    /// <summary>
    /// One of the few Boolean settings whose default is true. Clear and Remove both restore true,
    /// so removing the key switches custom field columns back on rather than off.
    /// </summary>
    private bool _IncludeCustomFieldColumns;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A boolean indicating if you would like to include custom field columns.")]
    [DisplayName("Include Custom Field Columns")]
    [DefaultValueAttribute(true)]
    public bool IncludeCustomFieldColumns {
      get { return _IncludeCustomFieldColumns; }
      set {
        _IncludeCustomFieldColumns = value;
        SetValue("Include Custom Field Columns", value);
      }
    }

    /// <summary>
    /// Default false, unlike IncludeCustomRecordTables below, whose default is true.
    /// </summary>
    private bool _IncludeCustomListTables;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A boolean indicating if you would like to use tables based on custom lists.")]
    [DisplayName("Include Custom List Tables")]
    [DefaultValueAttribute(false)]
    public bool IncludeCustomListTables {
      get { return _IncludeCustomListTables; }
      set {
        _IncludeCustomListTables = value;
        SetValue("Include Custom List Tables", value);
      }
    }

    /// <summary>
    /// Default true. Like IncludeCustomFieldColumns, removing its key sets it back to true.
    /// </summary>
    private bool _IncludeCustomRecordTables;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A boolean indicating if you would like to use tables based on custom record types.")]
    [DisplayName("Include Custom Record Tables")]
    [DefaultValueAttribute(true)]
    public bool IncludeCustomRecordTables {
      get { return _IncludeCustomRecordTables; }
      set {
        _IncludeCustomRecordTables = value;
        SetValue("Include Custom Record Tables", value);
      }
    }

    /// <summary>
    /// Comma-separated text kept as one string, including the space after the comma in the default
    /// "InternalId, Name"; this class does not split it.
    /// </summary>
    private string _IncludeReferenceColumns;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A comma separated list representing the columns to include when retrieving data from a field representing a record reference.")]
    [DisplayName("Include Reference Columns")]
    [DefaultValueAttribute("InternalId, Name")]
    public string IncludeReferenceColumns {
      get { return _IncludeReferenceColumns; }
      set {
        _IncludeReferenceColumns = value;
        SetValue("Include Reference Columns", value);
      }
    }

    /// <summary>
    /// EditorAttribute makes a property grid open the FolderSelector editor for this value; the
    /// stored value is still plain path text.
    /// </summary>
    private string _Location;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Schema")]
    [DescriptionAttribute("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DisplayName("Location")]
    [DefaultValueAttribute("")]
    [EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    public string Location {
      get { return _Location; }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// Uses the FileSelector editor in a property grid; the stored value is plain path text.
    /// </summary>
    private string _Logfile;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Logging")]
    [DescriptionAttribute("A path to the log file.")]
    [DisplayName("Logfile")]
    [DefaultValueAttribute("")]
    [EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    public string Logfile {
      get { return _Logfile; }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// Boolean flag with default false, converted by Convert.ToBoolean when set by key.
    /// </summary>
    private bool _LogoutUnknownSessions;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("Boolean indicating if unknown sessions already established to the user account should be removed.")]
    [DisplayName("Logout Unknown Sessions")]
    [DefaultValueAttribute(false)]
    public bool LogoutUnknownSessions {
      get { return _LogoutUnknownSessions; }
      set {
        _LogoutUnknownSessions = value;
        SetValue("Logout Unknown Sessions", value);
      }
    }

    /// <summary>
    /// A count kept as text with default "0"; no numeric parsing or range check happens in this
    /// class.
    /// </summary>
    private string _MaximumConcurrentSessions;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("The maximum number of concurrent sessions available for use by the username specified in the connection.")]
    [DisplayName("Maximum Concurrent Sessions")]
    [DefaultValueAttribute("0")]
    public string MaximumConcurrentSessions {
      get { return _MaximumConcurrentSessions; }
      set {
        _MaximumConcurrentSessions = value;
        SetValue("Maximum Concurrent Sessions", value);
      }
    }

    /// <summary>
    /// Size text such as "10MB" is kept verbatim and is not converted to a number here.
    /// </summary>
    private string _MaxLogFileSize;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Logging")]
    [DescriptionAttribute("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DisplayName("Max Log File Size")]
    [DefaultValueAttribute("")]
    public string MaxLogFileSize {
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// Uses the FolderSelector editor like Location, and is stored under the key "Netsuite Metadata
    /// Folder" with that exact capitalisation.
    /// </summary>
    private string _NetsuiteMetadataFolder;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("A path to a directory to download metadata files from NetSuite. Set this for best performance.")]
    [DisplayName("Netsuite Metadata Folder")]
    [DefaultValueAttribute("")]
    [EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    public string NetsuiteMetadataFolder {
      get { return _NetsuiteMetadataFolder; }
      set {
        _NetsuiteMetadataFolder = value;
        SetValue("Netsuite Metadata Folder", value);
      }
    }

    /// <summary>
    /// Besides being an ordinary setting, this field supplies the value that
    /// GetDefaultConnectionString writes when an empty connection string is assigned.
    /// </summary>
    private bool _Offline;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Caching")]
    [DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source.")]
    [DisplayName("Offline")]
    [DefaultValueAttribute(false)]
    public bool Offline {
      get { return _Offline; }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// Free-form text stored as a single value; this class does not parse it into further keys.
    /// </summary>
    private string _Other;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [DisplayName("Other")]
    [DefaultValueAttribute("")]
    public string Other {
      get { return _Other; }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Default is the empty string rather than "0", so an unset page size and a zero page size are
    /// different values.
    /// </summary>
    private string _Pagesize;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("The number of results to return per page from NetSuite.")]
    [DisplayName("Pagesize")]
    [DefaultValueAttribute("")]
    public string Pagesize {
      get { return _Pagesize; }
      set {
        _Pagesize = value;
        SetValue("Pagesize", value);
      }
    }

    /// <summary>
    /// Masked in a property grid through PasswordPropertyText, the same way as FirewallPassword and
    /// ProxyPassword.
    /// </summary>
    private string _Password;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("The password of the NetSuite user used to authenticate.")]
    [DisplayName("Password")]
    [DefaultValueAttribute("")]           
    [PasswordPropertyTextAttribute(true)]
    [MyBrowsableAttribute]
    public string Password {
      get { return _Password; }
      set {
        _Password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// The default is an empty string, which is not one of the listed candidate values; the setter
    /// accepts any text.
    /// </summary>
    private string _ProxyAuthScheme;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("The proxy server authorization scheme (default: BASIC).")]
    [DisplayName("Proxy Auth Scheme")]
    [DefaultValueAttribute("")]
    [CandidateValueAttribute("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [TypeConverterAttribute(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string ProxyAuthScheme {
      get { return _ProxyAuthScheme; }
      set {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// Boolean default true. Clear and Remove set it back to true, not false.
    /// </summary>
    private bool _ProxyAutoDetect;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [DisplayName("Proxy Auto Detect")]
    [DefaultValueAttribute(true)]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>
    /// Masked in a property grid by PasswordPropertyText.
    /// </summary>
    private string _ProxyPassword;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("A password, if authenticating with a proxy server.")]
    [DisplayName("Proxy Password")]
    [DefaultValueAttribute("")]           
    [PasswordPropertyTextAttribute(true)]
    public string ProxyPassword {
      get { return _ProxyPassword; }
      set {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// Kept as text with an empty default; no number is filled in by this class.
    /// </summary>
    private string _ProxyPort;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("The TCP port for the proxy ProxyServer (default: 80).")]
    [DisplayName("Proxy Port")]
    [DefaultValueAttribute("")]
    public string ProxyPort {
      get { return _ProxyPort; }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    /// <summary>
    /// Stored verbatim as host text.
    /// </summary>
    private string _ProxyServer;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [DisplayName("Proxy Server")]
    [DefaultValueAttribute("")]
    public string ProxyServer {
      get { return _ProxyServer; }
      set {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    /// <summary>
    /// Candidate list AUTO, ALWAYS, NEVER and TUNNEL sits beside the shared converter; the default
    /// is an empty string, and the setter accepts any text.
    /// </summary>
    private string _ProxySSLType;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [DisplayName("Proxy SSL Type")]
    [DefaultValueAttribute("")]
    [CandidateValueAttribute("AUTO,ALWAYS,NEVER,TUNNEL")]
    [TypeConverterAttribute(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string ProxySSLType {
      get { return _ProxySSLType; }
      set {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    /// <summary>
    /// Stored verbatim; the default is an empty string.
    /// </summary>
    private string _ProxyUser;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Proxy")]
    [DescriptionAttribute("A user name, if authentication is to be used for the proxy.")]
    [DisplayName("Proxy User")]
    [DefaultValueAttribute("")]
    public string ProxyUser {
      get { return _ProxyUser; }
      set {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    /// <summary>
    /// A duration in seconds kept as text, with an empty default and no parsing here.
    /// </summary>
    private string _QueryCache;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Caching")]
    [DescriptionAttribute("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DisplayName("Query Cache")]
    [DefaultValueAttribute("")]
    public string QueryCache {
      get { return _QueryCache; }
      set {
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }

    /// <summary>
    /// Boolean flag with default false; its key is the single word "Readonly".
    /// </summary>
    private bool _Readonly;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("You can use this property to enforce read-only access to NetSuite from the provider.")]
    [DisplayName("Readonly")]
    [DefaultValueAttribute(false)]
    public bool Readonly {
      get { return _Readonly; }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// Boolean with default false, set by key through Convert.ToBoolean.
    /// </summary>
    private bool _RequestMemorizedTransactions;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A boolean indicating if you would like to request memorized transactions when retrieving transactions from NetSuite.")]
    [DisplayName("Request Memorized Transactions")]
    [DefaultValueAttribute(false)]
    public bool RequestMemorizedTransactions {
      get { return _RequestMemorizedTransactions; }
      set {
        _RequestMemorizedTransactions = value;
        SetValue("Request Memorized Transactions", value);
      }
    }

    /// <summary>
    /// An empty string is the default and is stored as given.
    /// </summary>
    private string _RoleId;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("The RoleId is the InternalId of the role that will be used to log in to NetSuite. Leave empty to use the user's default role.")]
    [DisplayName("Role Id")]
    [DefaultValueAttribute("")]
    public string RoleId {
      get { return _RoleId; }
      set {
        _RoleId = value;
        SetValue("Role Id", value);
      }
    }

    /// <summary>
    /// MultilineStringEditor lets a property grid edit this value as multi-line text, so it can
    /// hold line breaks. The base class quotes it when building ConnectionString.
    /// </summary>
    private string _SSLCert;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("The certificate to be accepted from the server when connecting using SSL.")]
    [DisplayName("SSL Cert")]
    [DefaultValueAttribute("")]
    [EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string SSLCert {
      get { return _SSLCert; }
      set {
        _SSLCert = value;
        SetValue("SSL Cert", value);
      }
    }

    /// <summary>
    /// Comma-separated table names are kept as one string, for example "TableA,TableB", without
    /// being split here.
    /// </summary>
    private string _Tables;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Schema")]
    [DescriptionAttribute("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DisplayName("Tables")]
    [DefaultValueAttribute("")]
    public string Tables {
      get { return _Tables; }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Kept as text with default "0". TrySetValue tests this documented name before it looks at the
    /// undocumented list, which also contains "timeout", so a Timeout key is stored in this
    /// property.
    /// </summary>
    private string _Timeout;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [DisplayName("Timeout")]
    [DefaultValueAttribute("0")]
    public string Timeout {
      get { return _Timeout; }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Boolean with default false.
    /// </summary>
    private bool _UseAsyncServices;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A boolean indicating if you would like to use asynchronous services when inserting, updating, and deleting.")]
    [DisplayName("Use Async Services")]
    [DefaultValueAttribute(false)]
    public bool UseAsyncServices {
      get { return _UseAsyncServices; }
      set {
        _UseAsyncServices = value;
        SetValue("Use Async Services", value);
      }
    }

    /// <summary>
    /// Marked with MyBrowsableAttribute like AccountId, Password and UseSandbox. Its compact key
    /// "user" is matched exactly, so "User" does not collide with longer names such as
    /// "useupserts".
    /// </summary>
    private string _User;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("The user of the NetSuite account used to authenticate.")]
    [DisplayName("User")]
    [DefaultValueAttribute("")]
    [MyBrowsableAttribute]
    public string User {
      get { return _User; }
      set {
        _User = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// Boolean with default false, stored under "Use Sandbox".
    /// </summary>
    private bool _UseSandbox;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("A boolean indicating if you would like to use the sandbox instance of your NetSuite account.")]
    [DisplayName("Use Sandbox")]
    [DefaultValueAttribute(false)]
    [MyBrowsableAttribute]
    public bool UseSandbox {
      get { return _UseSandbox; }
      set {
        _UseSandbox = value;
        SetValue("Use Sandbox", value);
      }
    }

    /// <summary>
    /// Boolean whose default is true. Removing its key turns sessions back on.
    /// </summary>
    private bool _UseSessions;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("Establish sessions with NetSuite, or instead submit user credentials on each request.")]
    [DisplayName("Use Sessions")]
    [DefaultValueAttribute(true)]
    public bool UseSessions {
      get { return _UseSessions; }
      set {
        _UseSessions = value;
        SetValue("Use Sessions", value);
      }
    }

    /// <summary>
    /// Boolean with default false.
    /// </summary>
    private bool _UseUpserts;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("A boolean indicating if you would like to perform an upsert when an insert operation is used.")]
    [DisplayName("Use Upserts")]
    [DefaultValueAttribute(false)]
    public bool UseUpserts {
      get { return _UseUpserts; }
      set {
        _UseUpserts = value;
        SetValue("Use Upserts", value);
      }
    }

    /// <summary>
    /// A level kept as text with default "1" and no numeric parsing in this class.
    /// </summary>
    private string _Verbosity;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Logging")]
    [DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file.")]
    [DisplayName("Verbosity")]
    [DefaultValueAttribute("1")]
    public string Verbosity {
      get { return _Verbosity; }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// An API version string with default "2013_1", kept verbatim; it is unrelated to any assembly
    /// version.
    /// </summary>
    private string _Version;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("Authentication")]
    [DescriptionAttribute("The version of the NetSuite API in usage. Defaults to 2013_1.")]
    [DisplayName("Version")]
    [DefaultValueAttribute("2013_1")]
    public string Version {
      get { return _Version; }
      set {
        _Version = value;
        SetValue("Version", value);
      }
    }

    /// <summary>
    /// Optional host text with an empty default, stored as given.
    /// </summary>
    private string _WebServiceHost;
    [RefreshProperties(RefreshProperties.All)]
    [CategoryAttribute("")]
    [DescriptionAttribute("An optional override for the web service host such as webservices.na1.netsuite.com.")]
    [DisplayName("Web Service Host")]
    [DefaultValueAttribute("")]
    public string WebServiceHost {
      get { return _WebServiceHost; }
      set {
        _WebServiceHost = value;
        SetValue("Web Service Host", value);
      }
    }

     /// <summary>
     /// Indexer override used both by callers and by the base ConnectionString parser. Reads return
     /// the typed property value, a bool for Boolean settings and a string otherwise. Reads and
     /// writes of unknown names throw ArgumentException with "Keyword not supported". Undocumented
     /// keys can be written here but not read back, because TryGetValue does not look in
     /// UndocumentedProperties.
     /// </summary>
     override public object this[string key]
    {
      get {
        object value = null;
        // TryGetValue reports true for every known name even when the key is absent from the base
        // dictionary, so an unset property returns its default; for example, this["Version"] gives
        // "2013_1" on a fresh builder. A null key throws ArgumentNullException from Regex.Replace
        // inside TryGetValue.
        if(TryGetValue(key, out value)) {
          return value;
        } else {
          throw InvalidKeyword(key);
        }
      }
            set {
        // A value that Convert.ToBoolean cannot read, such as "yes" for a Boolean key, throws
        // FormatException from inside TrySetValue instead of this ArgumentException.
        if(!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Resets all 48 backing fields directly rather than through the setters, so nothing is written
    /// to the base dictionary. base.Clear then empties that dictionary. Afterwards ConnectionString
    /// is empty while every property reports its default. The undocumented values are dropped, but
    /// the cached Keys collection and ProviderUndocumentedPropertyList are kept.
    /// </summary>
    override public void Clear() {
      _AccountId = "";
      _AggregateColumnMode = "Ignore";
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IncludeChildTables = false;
      _IncludeCustomFieldColumns = true;
      _IncludeCustomListTables = false;
      _IncludeCustomRecordTables = true;
      _IncludeReferenceColumns = "InternalId, Name";
      _Location = "";
      _Logfile = "";
      _LogoutUnknownSessions = false;
      _MaximumConcurrentSessions = "0";
      _MaxLogFileSize = "";
      _NetsuiteMetadataFolder = "";
      _Offline = false;
      _Other = "";
      _Pagesize = "";
      _Password = "";
      _ProxyAuthScheme = "";
      _ProxyAutoDetect = true;
      _ProxyPassword = "";
      _ProxyPort = "";
      _ProxyServer = "";
      _ProxySSLType = "";
      _ProxyUser = "";
      _QueryCache = "";
      _Readonly = false;
      _RequestMemorizedTransactions = false;
      _RoleId = "";
      _SSLCert = "";
      _Tables = "";
      _Timeout = "0";
      _UseAsyncServices = false;
      _User = "";
      _UseSandbox = false;
      _UseSessions = true;
      _UseUpserts = false;
      _Verbosity = "1";
      _Version = "2013_1";
      _WebServiceHost = "";
      // Setting this to null makes UndocumentedProperties create a fresh, empty dictionary on its
      // next access.
      _undocumentedProperties = null;
      // The base ConnectionString setter also calls this override before it applies parsed pairs,
      // so assigning a new connection string resets every field that the new text does not name.
      base.Clear();
    }

    /// <summary>
    /// Returns the 48 supported spaced names in a fixed order, whichever keys are actually stored
    /// in the base dictionary. Undocumented keys are never listed.
    /// </summary>
    override public ICollection Keys {
      get {
        if (_validKeyWords == null) {
          List<string> valid = new List<string>();
          valid.Add("Account Id");
          valid.Add("Aggregate Column Mode");
          valid.Add("Auto Cache");
          valid.Add("Cache Connection");
          valid.Add("Cache Location");
          valid.Add("Cache Metadata");
          valid.Add("Firewall Password");
          valid.Add("Firewall Port");
          valid.Add("Firewall Server");
          valid.Add("Firewall Type");
          valid.Add("Firewall User");
          valid.Add("Include Child Tables");
          valid.Add("Include Custom Field Columns");
          valid.Add("Include Custom List Tables");
          valid.Add("Include Custom Record Tables");
          valid.Add("Include Reference Columns");
          valid.Add("Location");
          valid.Add("Logfile");
          valid.Add("Logout Unknown Sessions");
          valid.Add("Maximum Concurrent Sessions");
          valid.Add("Max Log File Size");
          valid.Add("Netsuite Metadata Folder");
          valid.Add("Offline");
          valid.Add("Other");
          valid.Add("Pagesize");
          valid.Add("Password");
          valid.Add("Proxy Auth Scheme");
          valid.Add("Proxy Auto Detect");
          valid.Add("Proxy Password");
          valid.Add("Proxy Port");
          valid.Add("Proxy Server");
          valid.Add("Proxy SSL Type");
          valid.Add("Proxy User");
          valid.Add("Query Cache");
          valid.Add("Readonly");
          valid.Add("Request Memorized Transactions");
          valid.Add("Role Id");
          valid.Add("SSL Cert");
          valid.Add("Tables");
          valid.Add("Timeout");
          valid.Add("Use Async Services");
          valid.Add("User");
          valid.Add("Use Sandbox");
          valid.Add("Use Sessions");
          valid.Add("Use Upserts");
          valid.Add("Verbosity");
          valid.Add("Version");
          valid.Add("Web Service Host");
          // ToArray copies the names, and ReadOnlyCollection prevents callers from adding or
          // removing entries in the cached list.
          _validKeyWords = new ReadOnlyCollection<string>(valid.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Matches the key against the spaced display names only, ignoring case but not whitespace, so
    /// Remove("accountid") returns false even though the indexer accepts that spelling. A field
    /// goes back to its Clear default only when base.Remove reports that the key was stored.
    /// Removing an unset key returns false and changes nothing, and undocumented values are not
    /// touched.
    /// </summary>
    override public bool Remove(string key) {
      // Example: after AccountId = "123", Remove("ACCOUNT ID") matches this branch, base.Remove
      // finds the stored "Account Id" entry through its case-insensitive keys, and _AccountId goes
      // back to "". Because && short-circuits, base.Remove runs only for the matching name.
      if (_comparer.Compare(key, "Account Id") == 0 && base.Remove(key)) {
        _AccountId = "";
        return true;
      }else if(_comparer.Compare(key, "Aggregate Column Mode") == 0 && base.Remove(key)) {
        _AggregateColumnMode = "Ignore";
        return true;
      }else if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }else if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }else if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }else if(_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }else if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }else if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }else if(_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }else if(_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }else if(_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }else if(_comparer.Compare(key, "Include Child Tables") == 0 && base.Remove(key)) {
        _IncludeChildTables = false;
        return true;
      }else if(_comparer.Compare(key, "Include Custom Field Columns") == 0 && base.Remove(key)) {
        _IncludeCustomFieldColumns = true;
        return true;
      }else if(_comparer.Compare(key, "Include Custom List Tables") == 0 && base.Remove(key)) {
        _IncludeCustomListTables = false;
        return true;
      }else if(_comparer.Compare(key, "Include Custom Record Tables") == 0 && base.Remove(key)) {
        _IncludeCustomRecordTables = true;
        return true;
      }else if(_comparer.Compare(key, "Include Reference Columns") == 0 && base.Remove(key)) {
        _IncludeReferenceColumns = "InternalId, Name";
        return true;
      }else if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "";
        return true;
      }else if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      }else if(_comparer.Compare(key, "Logout Unknown Sessions") == 0 && base.Remove(key)) {
        _LogoutUnknownSessions = false;
        return true;
      }else if(_comparer.Compare(key, "Maximum Concurrent Sessions") == 0 && base.Remove(key)) {
        _MaximumConcurrentSessions = "0";
        return true;
      }else if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }else if(_comparer.Compare(key, "Netsuite Metadata Folder") == 0 && base.Remove(key)) {
        _NetsuiteMetadataFolder = "";
        return true;
      }else if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      }else if(_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      }else if(_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key)) {
        _Pagesize = "";
        return true;
      }else if(_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      }else if(_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "";
        return true;
      }else if(_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }else if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }else if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        _ProxyPort = "";
        return true;
      }else if(_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }else if(_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "";
        return true;
      }else if(_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }else if(_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
        _QueryCache = "";
        return true;
      }else if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      }else if(_comparer.Compare(key, "Request Memorized Transactions") == 0 && base.Remove(key)) {
        _RequestMemorizedTransactions = false;
        return true;
      }else if(_comparer.Compare(key, "Role Id") == 0 && base.Remove(key)) {
        _RoleId = "";
        return true;
      }else if(_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key)) {
        _SSLCert = "";
        return true;
      }else if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      }else if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = "0";
        return true;
      }else if(_comparer.Compare(key, "Use Async Services") == 0 && base.Remove(key)) {
        _UseAsyncServices = false;
        return true;
      }else if(_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      }else if(_comparer.Compare(key, "Use Sandbox") == 0 && base.Remove(key)) {
        _UseSandbox = false;
        return true;
      }else if(_comparer.Compare(key, "Use Sessions") == 0 && base.Remove(key)) {
        _UseSessions = true;
        return true;
      }else if(_comparer.Compare(key, "Use Upserts") == 0 && base.Remove(key)) {
        _UseUpserts = false;
        return true;
      }else if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }else if(_comparer.Compare(key, "Version") == 0 && base.Remove(key)) {
        _Version = "2013_1";
        return true;
      }else if(_comparer.Compare(key, "Web Service Host") == 0 && base.Remove(key)) {
        _WebServiceHost = "";
        return true;
      }
      // Reached for unknown names and for known names whose key was not stored in the base
      // dictionary.
      return false;
    }

    /// <summary>
    /// Builds the exception without throwing it; the indexer throws it, so the failing accessor is
    /// where the stack trace starts.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Writes through base[key], not this[key]. Calling this[key] would go through TrySetValue back
    /// into the property setter and recurse without end. Convert.ToString turns true into "True"
    /// and null into an empty string.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = Convert.ToString(value);
    }

    /// <summary>
    /// Removes all whitespace from the key and compares it case-insensitively with compact
    /// lowercase names, so "Use Sandbox", "usesandbox" and "USE  SANDBOX" all read UseSandbox. The
    /// value comes from the property, not the base dictionary, so Boolean settings come back as
    /// bool and unset settings as their defaults.
    /// </summary>
    override public bool TryGetValue(string key, out object value) {
      // \s+ also matches tabs and line breaks, so "Account\tId" normalises to "AccountId" as well.
      // A null key throws ArgumentNullException here.
      key = Regex.Replace(key, @"\s+", string.Empty);
      value = null;
      if (_comparer.Compare(key, "accountid") == 0) {
        value = AccountId;
        return true;
      }else if(_comparer.Compare(key, "aggregatecolumnmode") == 0) {
        value = AggregateColumnMode;
        return true;
      }else if(_comparer.Compare(key, "autocache") == 0) {
        value = AutoCache;
        return true;
      }else if(_comparer.Compare(key, "cacheconnection") == 0) {
        value = CacheConnection;
        return true;
      }else if(_comparer.Compare(key, "cachelocation") == 0) {
        value = CacheLocation;
        return true;
      }else if(_comparer.Compare(key, "cachemetadata") == 0) {
        value = CacheMetadata;
        return true;
      }else if(_comparer.Compare(key, "firewallpassword") == 0) {
        value = FirewallPassword;
        return true;
      }else if(_comparer.Compare(key, "firewallport") == 0) {
        value = FirewallPort;
        return true;
      }else if(_comparer.Compare(key, "firewallserver") == 0) {
        value = FirewallServer;
        return true;
      }else if(_comparer.Compare(key, "firewalltype") == 0) {
        value = FirewallType;
        return true;
      }else if(_comparer.Compare(key, "firewalluser") == 0) {
        value = FirewallUser;
        return true;
      }else if(_comparer.Compare(key, "includechildtables") == 0) {
        value = IncludeChildTables;
        return true;
      }else if(_comparer.Compare(key, "includecustomfieldcolumns") == 0) {
        value = IncludeCustomFieldColumns;
        return true;
      }else if(_comparer.Compare(key, "includecustomlisttables") == 0) {
        value = IncludeCustomListTables;
        return true;
      }else if(_comparer.Compare(key, "includecustomrecordtables") == 0) {
        value = IncludeCustomRecordTables;
        return true;
      }else if(_comparer.Compare(key, "includereferencecolumns") == 0) {
        value = IncludeReferenceColumns;
        return true;
      }else if(_comparer.Compare(key, "location") == 0) {
        value = Location;
        return true;
      }else if(_comparer.Compare(key, "logfile") == 0) {
        value = Logfile;
        return true;
      }else if(_comparer.Compare(key, "logoutunknownsessions") == 0) {
        value = LogoutUnknownSessions;
        return true;
      }else if(_comparer.Compare(key, "maximumconcurrentsessions") == 0) {
        value = MaximumConcurrentSessions;
        return true;
      }else if(_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
        return true;
      }else if(_comparer.Compare(key, "netsuitemetadatafolder") == 0) {
        value = NetsuiteMetadataFolder;
        return true;
      }else if(_comparer.Compare(key, "offline") == 0) {
        value = Offline;
        return true;
      }else if(_comparer.Compare(key, "other") == 0) {
        value = Other;
        return true;
      }else if(_comparer.Compare(key, "pagesize") == 0) {
        value = Pagesize;
        return true;
      }else if(_comparer.Compare(key, "password") == 0) {
        value = Password;
        return true;
      }else if(_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
        return true;
      }else if(_comparer.Compare(key, "proxyautodetect") == 0) {
        value = ProxyAutoDetect;
        return true;
      }else if(_comparer.Compare(key, "proxypassword") == 0) {
        value = ProxyPassword;
        return true;
      }else if(_comparer.Compare(key, "proxyport") == 0) {
        value = ProxyPort;
        return true;
      }else if(_comparer.Compare(key, "proxyserver") == 0) {
        value = ProxyServer;
        return true;
      }else if(_comparer.Compare(key, "proxyssltype") == 0) {
        value = ProxySSLType;
        return true;
      }else if(_comparer.Compare(key, "proxyuser") == 0) {
        value = ProxyUser;
        return true;
      }else if(_comparer.Compare(key, "querycache") == 0) {
        value = QueryCache;
        return true;
      }else if(_comparer.Compare(key, "readonly") == 0) {
        value = Readonly;
        return true;
      }else if(_comparer.Compare(key, "requestmemorizedtransactions") == 0) {
        value = RequestMemorizedTransactions;
        return true;
      }else if(_comparer.Compare(key, "roleid") == 0) {
        value = RoleId;
        return true;
      }else if(_comparer.Compare(key, "sslcert") == 0) {
        value = SSLCert;
        return true;
      }else if(_comparer.Compare(key, "tables") == 0) {
        value = Tables;
        return true;
      }else if(_comparer.Compare(key, "timeout") == 0) {
        value = Timeout;
        return true;
      }else if(_comparer.Compare(key, "useasyncservices") == 0) {
        value = UseAsyncServices;
        return true;
      }else if(_comparer.Compare(key, "user") == 0) {
        value = User;
        return true;
      }else if(_comparer.Compare(key, "usesandbox") == 0) {
        value = UseSandbox;
        return true;
      }else if(_comparer.Compare(key, "usesessions") == 0) {
        value = UseSessions;
        return true;
      }else if(_comparer.Compare(key, "useupserts") == 0) {
        value = UseUpserts;
        return true;
      }else if(_comparer.Compare(key, "verbosity") == 0) {
        value = Verbosity;
        return true;
      }else if(_comparer.Compare(key, "version") == 0) {
        value = Version;
        return true;
      }else if(_comparer.Compare(key, "webservicehost") == 0) {
        value = WebServiceHost;
        return true;
      }
      // Any other key, including names accepted as undocumented by TrySetValue, leaves value null
      // and reports false.
      return false;
    }

    /// <summary>
    /// Values for accepted undocumented keys, stored under the lowercase, whitespace-free name. The
    /// dictionary is created on first use and discarded by Clear.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Creates the dictionary on demand, so callers in the assembly never receive null and see the
    /// same instance that TrySetValue fills until the next Clear.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Cached names that TrySetValue accepts as undocumented keys. It is built on first use and
    /// kept for the life of the builder; Clear does not reset it.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          // Starts from a new copy of the built-in names, so entries added from provider settings
          // stay in this builder's list only.
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          // Extra names come from the value App.Items.ProviderSettings.p.U returns for
          // "UndocumentedProperties". A null or empty result leaves only the built-in names.
          string undocumentedProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          if (!String.IsNullOrEmpty(undocumentedProperties)) {
            // The text is passed to App.Items.AttributeHelper.A with true and ",". Each returned
            // string is then lowercased and stripped of whitespace to match the key form that
            // TrySetValue produces; for example, "Max Rows" becomes "maxrows".
            string[] properties = App.Items.AttributeHelper.A(undocumentedProperties, true, ",");
            foreach (string property in properties) {
            string test = Regex.Replace(property.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(test);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Static factory that returns a new list on each call. Entries must stay lowercase and free of
    /// spaces, because TrySetValue checks them with List.Contains, which is case-sensitive.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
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
        "timeout"});
    }

    /// <summary>
    /// Normalises the key like TryGetValue and also lowercases it, because the final
    /// undocumented-list check uses case-sensitive Contains. Each documented name goes through its
    /// property setter, so the field and the base dictionary change together. Convert.ToBoolean
    /// accepts bool values and the strings "true" or "false" in any case, and maps null to false.
    /// Returns false only for names found in neither set, and the indexer turns that into an
    /// ArgumentException.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Example: "Proxy SSL Type" becomes "proxyssltype" and matches the ProxySSLType branch
      // below.
      key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
      if (_comparer.Compare(key, "accountid") == 0) {
        AccountId = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "aggregatecolumnmode") == 0) {
        AggregateColumnMode = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "autocache") == 0) {
        // Example: this["Auto Cache"] = "TRUE" sets AutoCache to true and stores "True" in the
        // base dictionary, while a string such as "1" throws FormatException.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "cacheconnection") == 0) {
        CacheConnection = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "cachelocation") == 0) {
        CacheLocation = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "cachemetadata") == 0) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "firewallport") == 0) {
        FirewallPort = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "firewallserver") == 0) {
        FirewallServer = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "firewalltype") == 0) {
        FirewallType = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "firewalluser") == 0) {
        FirewallUser = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "includechildtables") == 0) {
        IncludeChildTables = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "includecustomfieldcolumns") == 0) {
        IncludeCustomFieldColumns = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "includecustomlisttables") == 0) {
        IncludeCustomListTables = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "includecustomrecordtables") == 0) {
        IncludeCustomRecordTables = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "includereferencecolumns") == 0) {
        IncludeReferenceColumns = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "location") == 0) {
        Location = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "logfile") == 0) {
        Logfile = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "logoutunknownsessions") == 0) {
        LogoutUnknownSessions = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "maximumconcurrentsessions") == 0) {
        MaximumConcurrentSessions = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "maxlogfilesize") == 0) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "netsuitemetadatafolder") == 0) {
        NetsuiteMetadataFolder = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "offline") == 0) {
        Offline = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "other") == 0) {
        Other = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "pagesize") == 0) {
        Pagesize = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "password") == 0) {
        Password = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "proxyauthscheme") == 0) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "proxyautodetect") == 0) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "proxypassword") == 0) {
        ProxyPassword = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "proxyport") == 0) {
        ProxyPort = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "proxyserver") == 0) {
        ProxyServer = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "proxyssltype") == 0) {
        ProxySSLType = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "proxyuser") == 0) {
        ProxyUser = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "querycache") == 0) {
        QueryCache = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "readonly") == 0) {
        Readonly = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "requestmemorizedtransactions") == 0) {
        RequestMemorizedTransactions = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "roleid") == 0) {
        RoleId = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "sslcert") == 0) {
        SSLCert = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "tables") == 0) {
        Tables = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "timeout") == 0) {
        Timeout = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "useasyncservices") == 0) {
        UseAsyncServices = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "user") == 0) {
        User = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "usesandbox") == 0) {
        UseSandbox = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "usesessions") == 0) {
        UseSessions = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "useupserts") == 0) {
        UseUpserts = Convert.ToBoolean(value);
        return true;
      }else if(_comparer.Compare(key, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "version") == 0) {
        Version = Convert.ToString(value);
        return true;
      }else if(_comparer.Compare(key, "webservicehost") == 0) {
        WebServiceHost = Convert.ToString(value);
        return true;
      }else if (ProviderUndocumentedPropertyList.Contains(key)) {
        // Undocumented values are kept only in this dictionary, never in the base dictionary, so
        // they do not show up in ConnectionString. Setting the same undocumented key again replaces
        // its earlier value.
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      // Reached for a key that is neither documented nor on the undocumented list; the value is
      // discarded and the indexer reports the keyword as unsupported.
      return false;
    }
  }
}
