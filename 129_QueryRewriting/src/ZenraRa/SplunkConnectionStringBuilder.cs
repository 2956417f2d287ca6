/*
 * Exposes connection settings for a Splunk data provider as typed properties that designers can
 * show, on top of DbConnectionStringBuilder. Each typed setter writes its value to a platform
 * property manager. It then copies the string form into the base key/value store under the
 * property's display name, and records the raw value in a user-input map. The indexer,
 * TryGetValue, TrySetValue and Remove normalize keys by deleting whitespace and lowercasing. They
 * look in the manager first, then in a side dictionary that holds a fixed list of hidden keys and
 * any "_persist_" key. Assigning ConnectionString reads a platform name from the raw text,
 * installs a manager for that platform and passes a re-assembled string to the base class. Reading
 * it rebuilds the text from the manager's key names plus any stored hidden keys.
 */
namespace ZenraRa {
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;

/// <summary>
///   Represents a DbConnectionStringBuilder subclass that provides 
///   type-safe access to the properties supported by the EVDEFEN ADO.NET Data Provider for Splunk.
/// </summary>
[TypeConverter(typeof(SplunkConnectionStringBuilderPropertySorter))]
[DefaultProperty ("AuthScheme")]
public class SplunkConnectionStringBuilder : DbConnectionStringBuilder
{

  /// <summary>
  /// The flat property manager contains all properties and their values.
  /// </summary>
  private QueryRewriting.PlatformPropertyManager _platPropertyManager;

  /// <summary>
  /// Values for hidden keys, keyed by lowercase names without whitespace and always stored as
  /// strings. UndocumentedProperties creates it on first use, and Clear sets it back to null so the
  /// next access starts empty.
  /// </summary>
  private System.Collections.Generic.Dictionary<string,string> _undocumentedProperties;

  /// <summary>
  /// Raw, unconverted values from every call to SetValue, keyed by the same normalized names as the
  /// hidden dictionary. UserInputProperties creates it lazily and Clear drops it.
  /// </summary>
  private QueryRewriting.ParameterMap _userInputProperties;

  /// <summary>
  /// Per-instance copy of the hidden key names. Only names in this list are written back out by the
  /// ConnectionString getter. Being in the list lets TryGetValue report a key as present before it
  /// has a value.
  /// </summary>
  private System.Collections.Generic.List<string> _providerUndocumentedPropertyList;

  /// <summary>
  /// Create an instance of the SplunkConnectionStringBuilder class using the default constructor.
  /// </summary>
  public SplunkConnectionStringBuilder() : this("") {
  }

  /// <summary>
  /// Keyword collection returned by Keys. It is filled once from whichever manager exists on first
  /// access and then kept, even after a later ConnectionString assignment installs a manager for
  /// another platform.
  /// </summary>
  private ReadOnlyCollection<string> _validKeyWords = null;
  private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

  /// <summary>
  /// Create a new instance of class SplunkConnectionStringBuilder with initial value of the connectionString. 
  /// </summary> 
  /// <param name="connString">An initial connection string for assignment to this class.</param> 
  public SplunkConnectionStringBuilder(string connString)
  {
    // The default constructor passes an empty string here, which only reaches the base store. The
    // manager is then created lazily, with no platform, on the first property access.
    this.ConnectionString = connString;
  }

  /// <summary>
  /// Return the property manager associated with this instance of SplunkConnectionStringBuilder.
  /// </summary>
  [Browsable(false)]
  internal QueryRewriting.PlatformPropertyManager PropertyManagerInternal {
    // Creates a manager with a null platform only when none exists yet. The ConnectionString
    // setter writes this field directly with a platform-specific manager, bypassing this check.
    get {
      if (_platPropertyManager == null)
        _platPropertyManager = QueryRewriting.PlatformPropertyManager.Create(null);
      return _platPropertyManager;
    }
  }

  /// <summary>
  /// The ConnectionString for SplunkConnectionStringBuilder
  /// </summary> 
  public string ConnectionString {
    get {
      // Rebuilds the text instead of returning the base store's copy. Each manager key name is
      // lowercased and emitted only when ShouldSerialize finds it in the base store and
      // TryGetValue resolves it.
      QueryRewriting.ConnectionStringAssembler builder = new QueryRewriting.ConnectionStringAssembler(); 
      foreach (string s in Keys) { 
        string upperCaseKey = s.ToLowerInvariant();
        object value;
        if (ShouldSerialize(upperCaseKey) && TryGetValue(upperCaseKey, out value)) 
        {
          // Reading this[key] goes through the overridden indexer, which repeats the lookup
          // TryGetValue just did. Non-null values are formatted with the invariant culture, so
          // ints and bools print the same on any machine; null stays null.
          builder.Add(upperCaseKey, this[upperCaseKey] == null ? null : Convert.ToString(this[upperCaseKey], System.Globalization.CultureInfo.InvariantCulture));
        }
      }
      // Hidden keys follow the typed keys, in list order, and only when a value was stored. Names
      // stored under the "_persist_" prefix are not in this list, so they are not written out
      // here.
      foreach(string s in ProviderUndocumentedPropertyList) {
        string upperCaseKey = s.ToLowerInvariant();
        if (UndocumentedProperties.ContainsKey(upperCaseKey))
          builder.Add(upperCaseKey, UndocumentedProperties[upperCaseKey]);
      }
      return builder.Build();
    } 
    set {
      // Null or empty input skips platform detection. The current manager is kept and only the
      // base store receives the value.
      if (String.IsNullOrEmpty(value)) {
        base.ConnectionString = value;
        return;
      }
      // The platform has to be read from the raw text before parsing. For example, a string whose
      // platform entry is "excel" gets the manager for "excel", and text without that entry gets
      // "odbc".
      this._platPropertyManager = QueryRewriting.PlatformPropertyManager.Create(GetPlatform(value));
      // The caller's text is parsed into pairs and re-emitted by a fresh assembler, so the base
      // class receives the assembler's output rather than the exact input string.
      QueryRewriting.ConnectionStringParser propertyIterator = new QueryRewriting.ConnectionStringParser(value);
      QueryRewriting.ConnectionStringAssembler builder = new QueryRewriting.ConnectionStringAssembler();
      QueryRewriting.ConnectionStringPair pair;
      // Next returns null when the input is exhausted; pairs are added in the order they were
      // found.
      while ((pair = propertyIterator.Next()) != null)
        builder.Add(pair.Key, pair.Value);
      base.ConnectionString = builder.Build();
    }
  }

  /// <summary>
  /// Every typed property follows the same two steps. The getter reads the current manager. The
  /// setter stores the value in the manager, then calls SetValue with the display name, which
  /// updates the base store and the user-input map.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  /// <summary>
  /// The Access Token used for accessing your Splunk account.
  /// </summary>
  [DefaultValue("")]
  [Category ("Authentication")]
  [DisplayName ("Access Token")]
  [Description ("The Access Token used for accessing your Splunk account.")]
   public string AccessToken {
    // The getter never reads the base store, so it returns whatever the manager holds, including
    // the manager's own default when nothing was set.
    get {
      return PropertyManagerInternal.AccessToken;
    }
    set {
      // The base-store entry written by SetValue is what ShouldSerialize checks. So the
      // ConnectionString getter emits this key only after a setter or indexer write has put it
      // there.
      PropertyManagerInternal.AccessToken = value;
      SetValue("Access Token", value);
    }
  }

  /// <summary>
  /// CandidateValue lists the choices the shared converter offers in a designer. This setter adds
  /// no check of its own against that list.
  /// </summary>
  [DefaultValue("Basic")]
  [Description ("Whether to use Basic Authentication, AccessToken or HTTPEventCollectorToken Authentication when connecting to Splunk.")]
  [Category ("Authentication")]
  [DisplayName ("Auth Scheme")]
  [RefreshProperties(RefreshProperties.All)]
  [MyBrowsable]
  [CandidateValue ("Basic,AccessToken,HTTPEventCollectorToken")]
   [TypeConverter(typeof(SplunkConnectionStringBuilderConverter))]
  public string AuthScheme {
    get {
      return PropertyManagerInternal.AuthScheme;
    }
    set {
      PropertyManagerInternal.AuthScheme = value;
      SetValue("Auth Scheme", value);
    }
  }

  /// <summary>
  /// DefaultValue only tells designers and serializers the expected default and initializes
  /// nothing. The value actually read comes from the manager's getter.
  /// </summary>
  [DefaultValue(false)]
  [DisplayName ("Auto Cache")]
  [Category ("Caching")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
   public bool AutoCache {
    get {
      return PropertyManagerInternal.AutoCache;
    }
    set {
      PropertyManagerInternal.AutoCache = value;
      SetValue("Auto Cache", value);
    }
  }

  /// <summary>
  /// Worked case: setting BatchSize to 500 stores 500 in the manager, "500" as base["Batch Size"],
  /// and 500 under "batchsize" in the user-input map.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(0)]
  [Description ("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
  [DisplayName ("Batch Size")]
  [Category ("")]
   public int BatchSize {
    get {
      return PropertyManagerInternal.BatchSize;
    }
    set {
      // SetValue converts the int with Convert.ToString in the current culture, while the
      // ConnectionString getter formats the manager's value with the invariant culture.
      PropertyManagerInternal.BatchSize = value;
      SetValue("Batch Size", value);
    }
  }

  /// <summary>
  /// A list such as SchemaA,SchemaB is stored as one string; nothing here splits or validates it.
  /// </summary>
  [Description ("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
  [DefaultValue("")]
  [DisplayName ("Browsable Schemas")]
  [RefreshProperties(RefreshProperties.All)]
  [Category ("Schema")]
   public string BrowsableSchemas {
    get {
      return PropertyManagerInternal.BrowsableSchemas;
    }
    set {
      PropertyManagerInternal.BrowsableSchemas = value;
      SetValue("Browsable Schemas", value);
    }
  }

  /// <summary>
  /// Its value is itself a connection string, kept unparsed as a single value of this builder.
  /// </summary>
  [Category ("Caching")]
  [DisplayName ("Cache Connection")]
  [DefaultValue("")]
  [Description ("The connection string for the specified cache database.")]
  [RefreshProperties(RefreshProperties.All)]
   public string CacheConnection {
    get {
      return PropertyManagerInternal.CacheConnection;
    }
    set {
      PropertyManagerInternal.CacheConnection = value;
      SetValue("Cache Connection", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Cache Driver")]
  [Description ("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
  [DefaultValue("")]
  [Category ("Caching")]
   public string CacheDriver {
    get {
      return PropertyManagerInternal.CacheDriver;
    }
    set {
      PropertyManagerInternal.CacheDriver = value;
      SetValue("Cache Driver", value);
    }
  }

  /// <summary>
  /// The Editor attribute attaches FolderSelector as the designer's picker. The %APPDATA% default
  /// is plain text, and nothing here expands the environment variable.
  /// </summary>
  [DefaultValue("%APPDATA%\\EvdeFen\\Splunk Data Provider")]
  [Description ("Specifies the path to the cache when caching to a file.")]
  [Editor (typeof(FolderSelector), typeof(UITypeEditor))]
  [DisplayName ("Cache Location")]
  [Category ("Caching")]
  [RefreshProperties(RefreshProperties.All)]
   public string CacheLocation {
    get {
      return PropertyManagerInternal.CacheLocation;
    }
    set {
      PropertyManagerInternal.CacheLocation = value;
      SetValue("Cache Location", value);
    }
  }

  [DisplayName ("Cache Metadata")]
  [Category ("Caching")]
  [DefaultValue(false)]
  [Description ("Determines whether the provider caches table metadata to a file-based cache database.")]
  [RefreshProperties(RefreshProperties.All)]
   public bool CacheMetadata {
    get {
      return PropertyManagerInternal.CacheMetadata;
    }
    set {
      PropertyManagerInternal.CacheMetadata = value;
      SetValue("Cache Metadata", value);
    }
  }

  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Cache Provider")]
  [Category ("Caching")]
  [Description ("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
   public string CacheProvider {
    get {
      return PropertyManagerInternal.CacheProvider;
    }
    set {
      PropertyManagerInternal.CacheProvider = value;
      SetValue("Cache Provider", value);
    }
  }

  [DisplayName ("Cache Tolerance")]
  [DefaultValue(600)]
  [Category ("Caching")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("The tolerance, in seconds, for stale data in the specified cache database.")]
   public int CacheTolerance {
    get {
      return PropertyManagerInternal.CacheTolerance;
    }
    set {
      PropertyManagerInternal.CacheTolerance = value;
      SetValue("Cache Tolerance", value);
    }
  }

  [Description ("This property is used for the Oracle Database Gateway for ODBC.")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Default Domain")]
  [Category ("")]
   public string DefaultDomain {
    get {
      return PropertyManagerInternal.DefaultDomain;
    }
    set {
      PropertyManagerInternal.DefaultDomain = value;
      SetValue("Default Domain", value);
    }
  }

  [Description ("Whether to detect the foreign keys in ODBC.")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [Category ("")]
  [DisplayName ("Enable Foreign Key Detection")]
   public bool EnableForeignKeyDetection {
    get {
      return PropertyManagerInternal.EnableForeignKeyDetection;
    }
    set {
      PropertyManagerInternal.EnableForeignKeyDetection = value;
      SetValue("Enable Foreign Key Detection", value);
    }
  }

  /// <summary>
  /// PasswordPropertyText only masks the value in a property grid. The text is still held as-is in
  /// the manager, the base store and the user-input map, and it is emitted with the other keys once
  /// set.
  /// </summary>
  [Category ("Firewall")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  [Description ("Specifies the password of the user account authenticating to a proxy-based firewall.")]
  [DefaultValue("")]
  [DisplayName ("Firewall Password")]
   public string FirewallPassword {
    get {
      return PropertyManagerInternal.FirewallPassword;
    }
    set {
      PropertyManagerInternal.FirewallPassword = value;
      SetValue("Firewall Password", value);
    }
  }

  [Description ("Specifies the TCP port to be used for a proxy-based firewall.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Firewall Port")]
  [Category ("Firewall")]
  [DefaultValue(0)]
   public int FirewallPort {
    get {
      return PropertyManagerInternal.FirewallPort;
    }
    set {
      PropertyManagerInternal.FirewallPort = value;
      SetValue("Firewall Port", value);
    }
  }

  [DisplayName ("Firewall Server")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description ("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
  [Category ("Firewall")]
   public string FirewallServer {
    get {
      return PropertyManagerInternal.FirewallServer;
    }
    set {
      PropertyManagerInternal.FirewallServer = value;
      SetValue("Firewall Server", value);
    }
  }

  [TypeConverter(typeof(SplunkConnectionStringBuilderConverter))]
  [CandidateValue ("NONE,TUNNEL,SOCKS4,SOCKS5")]
  [DisplayName ("Firewall Type")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
  [DefaultValue("NONE")]
  [Category ("Firewall")]
   public string FirewallType {
    get {
      return PropertyManagerInternal.FirewallType;
    }
    set {
      PropertyManagerInternal.FirewallType = value;
      SetValue("Firewall Type", value);
    }
  }

  [Description ("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Firewall User")]
  [Category ("Firewall")]
  [DefaultValue("")]
   public string FirewallUser {
    get {
      return PropertyManagerInternal.FirewallUser;
    }
    set {
      PropertyManagerInternal.FirewallUser = value;
      SetValue("Firewall User", value);
    }
  }

  /// <summary>
  /// The display name holds spaces and capitals; the user-input key becomes
  /// "httpeventcollectortoken" once whitespace is removed and the text is lowercased.
  /// </summary>
  [Category ("Authentication")]
  [Description ("The HTTP Event Collector Token is used for accessing the HTTP Event Controller feature on your Splunk account.")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("HTTP Event Collector Token")]
   public string HTTPEventCollectorToken {
    get {
      return PropertyManagerInternal.HTTPEventCollectorToken;
    }
    set {
      PropertyManagerInternal.HTTPEventCollectorToken = value;
      SetValue("HTTP Event Collector Token", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Category ("")]
  [DefaultValue(false)]
  [DisplayName ("Include Dual Table")]
  [Description ("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
   public bool IncludeDualTable {
    get {
      return PropertyManagerInternal.IncludeDualTable;
    }
    set {
      PropertyManagerInternal.IncludeDualTable = value;
      SetValue("Include Dual Table", value);
    }
  }

  [Category ("")]
  [Description ("Whether or not the EvdeFen ADO.NET Provider for Splunk should push the internal fields. These fields include: user, eventtype, etc.")]
  [DefaultValue(false)]
  [DisplayName ("Include Internal Fields")]
  [RefreshProperties(RefreshProperties.All)]
   public bool IncludeInternalFields {
    get {
      return PropertyManagerInternal.IncludeInternalFields;
    }
    set {
      PropertyManagerInternal.IncludeInternalFields = value;
      SetValue("Include Internal Fields", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Description ("The maximum length of a primary key column.")]
  [DisplayName ("Limit Key Size")]
  [DefaultValue(255)]
  [Category ("")]
   public int LimitKeySize {
    get {
      return PropertyManagerInternal.LimitKeySize;
    }
    set {
      PropertyManagerInternal.LimitKeySize = value;
      SetValue("Limit Key Size", value);
    }
  }

  [Description ("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Location")]
  [Category ("Schema")]
  [DefaultValue("%APPDATA%\\EvdeFen\\Splunk Data Provider\\Schema")]
  [Editor (typeof(FolderSelector), typeof(UITypeEditor))]
   public string Location {
    get {
      return PropertyManagerInternal.Location;
    }
    set {
      PropertyManagerInternal.Location = value;
      SetValue("Location", value);
    }
  }

  [Editor (typeof(FileSelector), typeof(UITypeEditor))]
  [Category ("Logging")]
  [Description ("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Logfile")]
  [DefaultValue("")]
   public string Logfile {
    get {
      return PropertyManagerInternal.Logfile;
    }
    set {
      PropertyManagerInternal.Logfile = value;
      SetValue("Logfile", value);
    }
  }

  [DisplayName ("Log Modules")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description ("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
  [Category ("Logging")]
   public string LogModules {
    get {
      return PropertyManagerInternal.LogModules;
    }
    set {
      PropertyManagerInternal.LogModules = value;
      SetValue("Log Modules", value);
    }
  }

  [DisplayName ("Map Bigint To Varchar")]
  [Description ("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [Category ("")]
   public bool MapBigintToVarchar {
    get {
      return PropertyManagerInternal.MapBigintToVarchar;
    }
    set {
      PropertyManagerInternal.MapBigintToVarchar = value;
      SetValue("Map Bigint To Varchar", value);
    }
  }

  [Category ("")]
  [DisplayName ("Map To Int")]
  [Description ("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
   public bool MapToInt {
    get {
      return PropertyManagerInternal.MapToInt;
    }
    set {
      PropertyManagerInternal.MapToInt = value;
      SetValue("Map To Int", value);
    }
  }

  /// <summary>
  /// Declared as a string with default "-1", unlike the int-typed size properties, so the setter
  /// passes the text on exactly as given.
  /// </summary>
  [DisplayName ("Map To Long Varchar")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
  [DefaultValue("-1")]
  [Category ("")]
   public string MapToLongVarchar {
    get {
      return PropertyManagerInternal.MapToLongVarchar;
    }
    set {
      PropertyManagerInternal.MapToLongVarchar = value;
      SetValue("Map To Long Varchar", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(true)]
  [DisplayName ("Map To WVarchar")]
  [Description ("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
  [Category ("")]
   public bool MapToWVarchar {
    get {
      return PropertyManagerInternal.MapToWVarchar;
    }
    set {
      PropertyManagerInternal.MapToWVarchar = value;
      SetValue("Map To WVarchar", value);
    }
  }

  [Category ("")]
  [Description ("The maximum column size.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Maximum Column Size")]
  [DefaultValue(16000)]
   public int MaximumColumnSize {
    get {
      return PropertyManagerInternal.MaximumColumnSize;
    }
    set {
      PropertyManagerInternal.MaximumColumnSize = value;
      SetValue("Maximum Column Size", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(-1)]
  [Description ("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
  [DisplayName ("Max Log File Count")]
  [Category ("Logging")]
   public int MaxLogFileCount {
    get {
      return PropertyManagerInternal.MaxLogFileCount;
    }
    set {
      PropertyManagerInternal.MaxLogFileCount = value;
      SetValue("Max Log File Count", value);
    }
  }

  /// <summary>
  /// A size written as text, such as "100MB" or "10 MB". This pair stores it untouched and does no
  /// unit parsing.
  /// </summary>
  [DefaultValue("100MB")]
  [DisplayName ("Max Log File Size")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
  [Category ("Logging")]
   public string MaxLogFileSize {
    get {
      return PropertyManagerInternal.MaxLogFileSize;
    }
    set {
      PropertyManagerInternal.MaxLogFileSize = value;
      SetValue("Max Log File Size", value);
    }
  }

  /// <summary>
  /// The int reaches the manager unchanged, so negative values such as the -1 default are passed
  /// through as they are.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(-1)]
  [Category ("")]
  [DisplayName ("Max Rows")]
  [Description ("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
   public int MaxRows {
    get {
      return PropertyManagerInternal.MaxRows;
    }
    set {
      PropertyManagerInternal.MaxRows = value;
      SetValue("Max Rows", value);
    }
  }

  /// <summary>
  /// Numeric in meaning but declared as a string with default "5"; no parsing happens in this
  /// accessor pair.
  /// </summary>
  [Description ("Specifies the number of concurrent requests. Only used when UseJobs is true.")]
  [Category ("")]
  [DisplayName ("Max Threads")]
  [DefaultValue("5")]
  [RefreshProperties(RefreshProperties.All)]
   public string MaxThreads {
    get {
      return PropertyManagerInternal.MaxThreads;
    }
    set {
      PropertyManagerInternal.MaxThreads = value;
      SetValue("Max Threads", value);
    }
  }

  [Category ("Caching")]
  [DisplayName ("Offline")]
  [DefaultValue(false)]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Get the data from the specified cache database instead of live Splunk data.")]
   public bool Offline {
    get {
      return PropertyManagerInternal.Offline;
    }
    set {
      PropertyManagerInternal.Offline = value;
      SetValue("Offline", value);
    }
  }

  /// <summary>
  /// A semicolon-separated list is held as one value here. Unlike hidden keys passed straight to
  /// the indexer, its parts do not become separate entries.
  /// </summary>
  [Description ("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
  [RefreshProperties(RefreshProperties.All)]
  [Category ("")]
  [DisplayName ("Other")]
  [DefaultValue("")]
   public string Other {
    get {
      return PropertyManagerInternal.Other;
    }
    set {
      PropertyManagerInternal.Other = value;
      SetValue("Other", value);
    }
  }

  [Category ("")]
  [Description ("Specifies the maximum number of results to return from Splunk, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
  [DisplayName ("Pagesize")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(10000)]
   public int Pagesize {
    get {
      return PropertyManagerInternal.Pagesize;
    }
    set {
      PropertyManagerInternal.Pagesize = value;
      SetValue("Pagesize", value);
    }
  }

  /// <summary>
  /// Like AuthScheme, URL and User, this property carries MyBrowsable. As with the firewall and
  /// proxy passwords, masking affects display only.
  /// </summary>
  [DisplayName ("Password")]
  [Description ("Specifies the password of the authenticating user account.")]
  [DefaultValue("")]
  [Category ("Authentication")]
  [PasswordPropertyText(true)]
  [MyBrowsable]
  [RefreshProperties(RefreshProperties.All)]
   public string Password {
    get {
      return PropertyManagerInternal.Password;
    }
    set {
      PropertyManagerInternal.Password = value;
      SetValue("Password", value);
    }
  }

  [DefaultValue("BASIC")]
  [Description ("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
  [DisplayName ("Proxy Auth Scheme")]
  [Category ("Proxy")]
  [CandidateValue ("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
  [TypeConverter(typeof(SplunkConnectionStringBuilderConverter))]
  [RefreshProperties(RefreshProperties.All)]
   public string ProxyAuthScheme {
    get {
      return PropertyManagerInternal.ProxyAuthScheme;
    }
    set {
      PropertyManagerInternal.ProxyAuthScheme = value;
      SetValue("Proxy Auth Scheme", value);
    }
  }

  /// <summary>
  /// A bool: SetValue stores it in the base store as "True" or "False" through Convert.ToString.
  /// </summary>
  [Category ("Proxy")]
  [DisplayName ("Proxy Auto Detect")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(true)]
  [Description ("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
   public bool ProxyAutoDetect {
    get {
      return PropertyManagerInternal.ProxyAutoDetect;
    }
    set {
      PropertyManagerInternal.ProxyAutoDetect = value;
      SetValue("Proxy Auto Detect", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [Category ("Proxy")]
  [DefaultValue("")]
  [DisplayName ("Proxy Exceptions")]
  [Description ("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
   public string ProxyExceptions {
    get {
      return PropertyManagerInternal.ProxyExceptions;
    }
    set {
      PropertyManagerInternal.ProxyExceptions = value;
      SetValue("Proxy Exceptions", value);
    }
  }

  [Description ("The password associated with the user specified in the ProxyUser connection property.")]
  [Category ("Proxy")]
  [DisplayName ("Proxy Password")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [PasswordPropertyText(true)]
   public string ProxyPassword {
    get {
      return PropertyManagerInternal.ProxyPassword;
    }
    set {
      PropertyManagerInternal.ProxyPassword = value;
      SetValue("Proxy Password", value);
    }
  }

  /// <summary>
  /// Worked case: ProxyPort = 8080 sets the manager, base["Proxy Port"] = "8080" and user-input
  /// "proxyport" = 8080. TryGetValue("Proxy Port") then asks the manager for "proxyport".
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [Description ("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
  [Category ("Proxy")]
  [DisplayName ("Proxy Port")]
  [DefaultValue(80)]
   public int ProxyPort {
    get {
      return PropertyManagerInternal.ProxyPort;
    }
    set {
      PropertyManagerInternal.ProxyPort = value;
      SetValue("Proxy Port", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Category ("Proxy")]
  [DisplayName ("Proxy Server")]
  [Description ("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
   public string ProxyServer {
    get {
      return PropertyManagerInternal.ProxyServer;
    }
    set {
      PropertyManagerInternal.ProxyServer = value;
      SetValue("Proxy Server", value);
    }
  }

  [TypeConverter(typeof(SplunkConnectionStringBuilderConverter))]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("AUTO")]
  [Category ("Proxy")]
  [DisplayName ("Proxy SSL Type")]
  [Description ("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
  [CandidateValue ("AUTO,ALWAYS,NEVER,TUNNEL")]
   public string ProxySSLType {
    get {
      return PropertyManagerInternal.ProxySSLType;
    }
    set {
      PropertyManagerInternal.ProxySSLType = value;
      SetValue("Proxy SSL Type", value);
    }
  }

  [Category ("Proxy")]
  [Description ("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
  [DefaultValue("")]
  [DisplayName ("Proxy User")]
  [RefreshProperties(RefreshProperties.All)]
   public string ProxyUser {
    get {
      return PropertyManagerInternal.ProxyUser;
    }
    set {
      PropertyManagerInternal.ProxyUser = value;
      SetValue("Proxy User", value);
    }
  }

  /// <summary>
  /// The 'TableName=ColumnName;...' format contains '=' and ';'. The value is stored whole and
  /// nothing here splits it into pairs.
  /// </summary>
  [Category ("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Pseudo Columns")]
  [Description ("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
  [DefaultValue("")]
   public string PseudoColumns {
    get {
      return PropertyManagerInternal.PseudoColumns;
    }
    set {
      PropertyManagerInternal.PseudoColumns = value;
      SetValue("Pseudo Columns", value);
    }
  }

  [DisplayName ("Readonly")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Toggles read-only access to Splunk from the provider.")]
  [Category ("")]
  [DefaultValue(false)]
   public bool Readonly {
    get {
      return PropertyManagerInternal.Readonly;
    }
    set {
      PropertyManagerInternal.Readonly = value;
      SetValue("Readonly", value);
    }
  }

  [Category ("")]
  [DisplayName ("Row Scan Depth")]
  [Description ("Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.")]
  [DefaultValue("50")]
  [RefreshProperties(RefreshProperties.All)]
   public string RowScanDepth {
    get {
      return PropertyManagerInternal.RowScanDepth;
    }
    set {
      PropertyManagerInternal.RowScanDepth = value;
      SetValue("Row Scan Depth", value);
    }
  }

  /// <summary>
  /// The getter copies the manager value into a local before returning it; the result matches the
  /// direct form of the other getters.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [Category ("")]
  [DisplayName ("RTK")]
  [DefaultValue("")]
  [Description ("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
   public string RTK {
    get {
      var value = PropertyManagerInternal.RTK;
      return value;
    }
    set {
      PropertyManagerInternal.RTK = value;
      SetValue("RTK", value);
    }
  }

  /// <summary>
  /// MultilineStringEditor lets a designer paste a certificate spanning several lines; the setter
  /// passes the line breaks through unchanged.
  /// </summary>
  [RefreshProperties(RefreshProperties.All)]
  [Editor (typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
  [Category ("SSL")]
  [Description ("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
  [DisplayName ("SSL Server Cert")]
  [DefaultValue("")]
   public string SSLServerCert {
    get {
      return PropertyManagerInternal.SSLServerCert;
    }
    set {
      PropertyManagerInternal.SSLServerCert = value;
      SetValue("SSL Server Cert", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName ("Tables")]
  [Category ("Schema")]
  [Description ("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
   public string Tables {
    get {
      return PropertyManagerInternal.Tables;
    }
    set {
      PropertyManagerInternal.Tables = value;
      SetValue("Tables", value);
    }
  }

  [Category ("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(60)]
  [Description ("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
  [DisplayName ("Timeout")]
   public int Timeout {
    get {
      return PropertyManagerInternal.Timeout;
    }
    set {
      PropertyManagerInternal.Timeout = value;
      SetValue("Timeout", value);
    }
  }

  [TypeConverter(typeof(SplunkConnectionStringBuilderConverter))]
  [CandidateValue ("None,RowScan")]
  [Description ("Determines how to determine the data type of columns.")]
  [Category ("")]
  [DefaultValue("RowScan")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName ("Type Detection Scheme")]
   public string TypeDetectionScheme {
    get {
      return PropertyManagerInternal.TypeDetectionScheme;
    }
    set {
      PropertyManagerInternal.TypeDetectionScheme = value;
      SetValue("Type Detection Scheme", value);
    }
  }

  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [Description ("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
  [Category ("")]
  [DisplayName ("Upper Case Identifiers")]
   public bool UpperCaseIdentifiers {
    get {
      return PropertyManagerInternal.UpperCaseIdentifiers;
    }
    set {
      PropertyManagerInternal.UpperCaseIdentifiers = value;
      SetValue("Upper Case Identifiers", value);
    }
  }

  [Category ("Authentication")]
  [DefaultValue("")]
  [Description ("The URL to your Splunk endpoint.")]
  [DisplayName ("URL")]
  [RefreshProperties(RefreshProperties.All)]
  [MyBrowsable]
   public string URL {
    get {
      return PropertyManagerInternal.URL;
    }
    set {
      PropertyManagerInternal.URL = value;
      SetValue("URL", value);
    }
  }

  /// <summary>
  /// MaxThreads is described as applying only with this flag, but the two setters are independent:
  /// neither reads or changes the other.
  /// </summary>
  [DefaultValue(false)]
  [Category ("")]
  [DisplayName ("Use Jobs")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Specifies whether to use the jobs endpoint instead of the export endpoint.  If set to true, the maximum number of returned rows is configured Splunk's limit.conf file.")]
   public bool UseJobs {
    get {
      return PropertyManagerInternal.UseJobs;
    }
    set {
      PropertyManagerInternal.UseJobs = value;
      SetValue("Use Jobs", value);
    }
  }

  [DisplayName ("User")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [MyBrowsable]
  [Description ("Specifies the user ID of the authenticating Splunk user account.")]
  [Category ("Authentication")]
   public string User {
    get {
      return PropertyManagerInternal.User;
    }
    set {
      PropertyManagerInternal.User = value;
      SetValue("User", value);
    }
  }

  [DisplayName ("User Defined Views")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description ("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
  [Category ("")]
   public string UserDefinedViews {
    get {
      return PropertyManagerInternal.UserDefinedViews;
    }
    set {
      PropertyManagerInternal.UserDefinedViews = value;
      SetValue("User Defined Views", value);
    }
  }

  /// <summary>
  /// Declared as a string although its description gives a 1 to 5 range; this setter does no range
  /// check.
  /// </summary>
  [DisplayName ("Verbosity")]
  [DefaultValue("1")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
  [Category ("Logging")]
   public string Verbosity {
    get {
      return PropertyManagerInternal.Verbosity;
    }
    set {
      PropertyManagerInternal.Verbosity = value;
      SetValue("Verbosity", value);
    }
  }

  [DisplayName ("Views")]
  [Category ("Schema")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Description ("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
   public string Views {
    get {
      return PropertyManagerInternal.Views;
    }
    set {
      PropertyManagerInternal.Views = value;
      SetValue("Views", value);
    }
  }

  	/// <summary>
    /// Gets or sets a value associated with the specified key.
    /// </summary>
    /// <exception cref="ArgumentNullException">The key is a null reference (Nothing in Basic).</exception>
    /// <exception cref="ArgumentException">An unknown key is used.</exception>
    public override object this[string key]
    {
      // May return null for a listed hidden key not yet set. An unknown key throws
      // ArgumentException from InvalidKeyword. A null key fails earlier, inside the whitespace
      // regex, with ArgumentNullException.
      get
      {
        object value = null;
        if (TryGetValue(key, out value))
          return value;
        else
         throw InvalidKeyword(key);
      }
      set
      {
        // Writes go through TrySetValue. A manager key updates the manager and the base store, a
        // listed or "_persist_" key goes into the hidden dictionary, and anything else throws.
        if (!TrySetValue(key, value))
          throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// Clears the contents of the connection builder instance and resets it to its default values.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      // Resets the manager's values and drops the hidden and user-input maps. The base dictionary
      // is cleared too; the cached key list is kept.
      PropertyManagerInternal.Reset();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>
    /// Gets an ICollection that contains the keys in the connection builder instance.
    /// </summary>
    public override ICollection Keys
    {
      get 
      {
        // Built once. ToArray copies the manager's names, so later changes to that list do not
        // show through the read-only wrapper.
        if (_validKeyWords == null) {
          List<string> keys = PropertyManagerInternal.GetKeyNames();
          _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
        }
        return _validKeyWords;
      }  
    }

    /// <summary>
    /// Removes the entry with the specified key from the connection builder instance.
    /// </summary>
    /// <param name="key">The key of the key/value pair to be removed.</param>
    /// <returns>true if the key existed; otherwise false.</returns>
    /// <exception cref="ArgumentNullException">The key is a null reference (Nothing in Basic).</exception>
    /// <exception cref="ArgumentException">An unknown key is used.</exception>
    public override bool Remove(string key)
    {
      // Hidden keys are tried first under the normalized name, for example "Char Set" becomes
      // "charset". Listed and "_persist_" keys share this dictionary, so both are removed here.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
      {
        return true;
      }
      // For any other key the normalized name is mapped to a display name. When the manager
      // returns none, the caller's original key is used unchanged.
      string displayName = PropertyManagerInternal.GetDisplayName(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      // True requires both stores to drop the key. Because of &&, the manager is not asked when
      // the base store had no entry, such as a property whose value is only the manager's default.
      if (base.Remove(key) && PropertyManagerInternal.Remove(key))
        return true;
      else
        return false;
    }
    /// <summary>
    /// Indicates whether the specified key exists in this connection string builder instance.
    /// </summary>
    /// <param name="keyword">The key to locate in the connection string builder instance.</param>
    /// <returns>true if the connection string builder instance contains an entry with the specified key; otherwise false.</returns>
    public override bool ContainsKey(string keyword)
    {
      // The keyword goes to the manager exactly as given, without the whitespace stripping and
      // lowercasing that TryGetValue applies; the base store is the fallback.
      if (PropertyManagerInternal.ContainsKey(keyword))
        return true;
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Reads the platform name from the "EvdeFenApp" entry of a raw connection string, before any
    /// parsing. The match is case-sensitive and must be followed directly by a space or '=';
    /// otherwise "odbc" is returned. Example: "User=a;EvdeFenApp=excel;URL=x" yields "excel".
    /// </summary>
    private static String GetPlatform(string connString) {
      string platform = "odbc";
      // Only the first occurrence is examined. If that one is followed by another character, as
      // inside a longer key name, later occurrences are not searched and "odbc" stays.
      int si = connString.IndexOf("EvdeFenApp");
      int length = "EvdeFenApp".Length;
      // The bound check handles a name that ends the text, with nothing after it, and returns
      // "odbc" without indexing past the end.
      if (si > -1 && si + length < connString.Length && (connString[si + length] == ' ' || connString[si + length] == '=')) {
        int ei = connString.IndexOf(";", si);
        string p = string.Empty;

        // The entry runs from the name to the next ';' or to the end of the text. The value is not
        // trimmed, so "= excel" yields " excel" with its leading space.
        if (ei > -1) { p = connString.Substring(si, ei - si); }
        else p = connString.Substring(si);
        int ti = p.IndexOf("=");
        // An empty value such as "EvdeFenApp=;" leaves the platform as "odbc", because ti + 1
        // equals the substring length.
        if (ti > -1 && ti + 1 < p.Length)
          platform = p.Substring(ti + 1);
      }
      return platform;
    }

    private Exception InvalidKeyword(string keyword)
    {
      // Returns the exception rather than throwing it, so the indexer's own throw statement raises
      // it.
      return new ArgumentException(QueryRewriting.MessageFormatter.Format("Keyword not supported: '{0}'", keyword));
    }

    private void SetValue(string key, object value)
    {
      // The base store gets the display name and a string, or null. Convert.ToString without a
      // culture follows the current culture.
      base[key] = value == null ? null : Convert.ToString(value);
      string cleanKey = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The user-input map keeps the original object, not the string, under the normalized key;
      // "Max Rows" becomes "maxrows".
      UserInputProperties.Set(cleanKey, value);
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this connection string builder instance.
    /// </summary>
    /// <param name="key">The key of the item to retrieve.</param>
    /// <param name="value">The value corresponding to the specified key.</param>
    /// <returns>true if keyword was found; otherwise, false.</returns>
    public override bool TryGetValue(string key, out object value)
    {
      // Normalization makes "Proxy Server", "proxyserver" and "PROXY SERVER" the same key. It also
      // lets "_PERSIST_X" match the prefix test below.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // The manager is asked before the hidden list, so a name known to both resolves from the
      // manager.
      if (PropertyManagerInternal.TryGetValue(key, out value))
        return true;
      else if (this.ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key))
          value = UndocumentedProperties[key];
        else
          value = null;
        // A listed hidden key always counts as found, with null as its value until something is
        // stored.
        return true;
      }
      else if (key.StartsWith("_persist_")) {
        // A "_persist_" key returns its stored value, or null when none was stored.
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      // Only a name unknown to the manager, absent from the list and lacking the prefix returns
      // false, which makes the indexer throw.
      return false;
    }

    internal Dictionary<string,string> UndocumentedProperties {
      get
      {
        // Created on demand, so Clear can release the dictionary just by nulling the field.
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new System.Collections.Generic.Dictionary<string,string>();
        }
        return _undocumentedProperties;
      }
    }

  internal QueryRewriting.ParameterMap UserInputProperties {
    get
    {
      // Same lazy pattern as the hidden dictionary; within this class, SetValue is its only
      // writer.
      if (_userInputProperties == null) {
        _userInputProperties = new QueryRewriting.ParameterMap();
      }
      return _userInputProperties;
    }
  }
  private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList
    {
      get
      {
        // Each instance gets its own list from a fresh call, so changing one builder's list cannot
        // affect another. Clear leaves it in place.
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    private static System.Collections.Generic.List<string> GetDefaultUndocumentedPropertyList()
    {
      // Every name is lowercase with no whitespace, matching the normalized form that TryGetValue,
      // TrySetValue and Remove compare against. A name with a capital letter or space would never
      // match.
      return new System.Collections.Generic.List<string>(new string[] {
          "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout"});
    }

    /// <summary>
    /// Matches runs of whitespace; replacing them with nothing turns "Cache Tolerance" into
    /// "CacheTolerance" before lowercasing. The pattern is static and shared by all instances.
    /// </summary>
    private static Regex regex = new Regex("\\s+");

    private bool TrySetValue(string key, object value)
    {

      key = regex.Replace(key, string.Empty).ToLowerInvariant();

      // A key the manager accepts must also have a display name. If it has none, the method
      // returns false and the indexer throws, though the manager call has already run.
      if (PropertyManagerInternal.TrySetValue(key, value))
      {
        string displayName = PropertyManagerInternal.GetDisplayName(key);
        if (QueryRewriting.Compare.IsNullOrEmpty(displayName))
          return false;
        else
        {
          // Goes through SetValue so the base store holds the value under its display name, which
          // is the form ShouldSerialize and Remove look for.
          SetValue(displayName, value);
          return true;
        }
      }
      else if (this.ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
      {
        // Hidden values are stored as strings. Convert.ToString on a null object gives an empty
        // string, so assigning null stores "" instead of removing the key.
        if (UndocumentedProperties.ContainsKey(key))
          UndocumentedProperties[key] = Convert.ToString(value);
        else
          UndocumentedProperties.Add(key, Convert.ToString(value));

        // Hidden keys get no display name and no base-store entry. They live only in this
        // dictionary, where the ConnectionString getter and TryGetValue read them.
        return true;
      }
      else
        return false;
    }

}

}
