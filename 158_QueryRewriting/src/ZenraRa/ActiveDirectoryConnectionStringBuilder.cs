/*
 * Builds and reads connection settings for a directory data provider on top of
 * DbConnectionStringBuilder, keeping three stores in step: the base class's key/value table, a
 * lazily created option manager that holds the typed values, and a dictionary of pass-through text
 * settings. Each typed property reads and writes one manager member, then calls SetValue so the
 * base table and the user-input record get the same value under the display name. Assigning
 * ConnectionString reads a platform name from the raw text, creates a fresh manager for it,
 * re-emits the parsed pairs and hands the result to the base class. Reading ConnectionString
 * rebuilds text from the manager's option names plus the listed pass-through keys. The indexer,
 * TryGetValue, TrySetValue and Remove normalize keys by stripping whitespace and lowercasing, so
 * "Base DN" and "basedn" are the same key.
 */
namespace ZenraRa {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Data.Common;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Globalization;
  using System.Transactions;
  using System.Drawing.Design;
  using System.Text.RegularExpressions;

  #region ActiveDirectoryConnectionStringBuilder
  /// <summary>
  /// DefaultProperty makes Server the property a designer selects first, and the converter type
  /// named below is the one the designer uses for this builder as a whole.
  /// </summary>
  [DefaultProperty("Server")]
  [TypeConverter(typeof(ActiveDirectoryConnectionStringBuilderPropertySorter))]
  public class ActiveDirectoryConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Removes every run of whitespace from a key before it is lowercased, so "Auth Mechanism"
    /// becomes "authmechanism"; each lookup path depends on this same form.
    /// </summary>
    private static Regex regex = new Regex("\\s+");
    /// <summary>
    /// Created on first use by PropertyManagerInternal and replaced by a new instance each time a
    /// non-empty ConnectionString is assigned, which drops any values the old one held; Clear
    /// resets it in place rather than replacing it.
    /// </summary>
    QueryRewriting.ProviderOptionsBase _platPropertyManager;
    /// <summary>
    /// Pass-through values stored as text under normalized keys; Clear sets the field to null and
    /// UndocumentedProperties recreates it empty on next use.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Record of each value passed to SetValue under its normalized key, kept with the value's
    /// original type; Clear drops it.
    /// </summary>
    QueryRewriting.ColumnEncodings _userInputProperties;
    /// <summary>
    /// Filled on first use from GetDefaultUndocumentedPropertyList; it decides which keys the
    /// manager refuses are still accepted, and its order is the order in which those keys are
    /// written back.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;
    /// <summary>
    /// An empty string takes the IsNullOrEmpty branch of the ConnectionString setter, so no manager
    /// is created until a property or lookup first needs one.
    /// </summary>
    public ActiveDirectoryConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Cached key list, built on the first Keys read from whichever manager exists then; only Keys
    /// assigns it, so neither Clear nor a new ConnectionString rebuilds it.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    System.StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Runs the ConnectionString setter, so the manager and the base table are already filled from
    /// the given text when construction ends.
    /// </summary>
    public ActiveDirectoryConnectionStringBuilder(string connString) {
      ConnectionString = connString;
    }

    /// <summary>
    /// Hidden from property grids; the typed properties below are the way designers reach the
    /// manager.
    /// </summary>
    [Browsable(false)]
    internal QueryRewriting.ProviderOptionsBase PropertyManagerInternal {
      get {
        // The lazy path passes a null platform, while the ConnectionString setter always passes a
        // name, "odbc" when none is found in the text.
        if (_platPropertyManager == null) {
          _platPropertyManager = QueryRewriting.ProviderOptionsBase.Create(null);
        }
        return _platPropertyManager;
      }
    }

    /// <summary>This property manages the whole connection string for this object.</summary>
    public string ConnectionString {
      // This declaration hides the base property rather than overriding it, so code holding a
      // DbConnectionStringBuilder reference reaches the base getter and setter instead. The text
      // comes from two passes: manager options first, then pass-through keys.
      get {
        QueryRewriting.ConnectionStringWriter writer = new QueryRewriting.ConnectionStringWriter();
        foreach (string key in Keys) {
          // Keys holds the manager's option names; lowercasing them matches the normalized form
          // TryGetValue expects.
          string keyNormCase = key.ToLowerInvariant();
          object val;
          // A key is written only when the base class reports it as set and TryGetValue can
          // resolve it, so options that were never assigned stay out of the text.
          if (ShouldSerialize(keyNormCase) && TryGetValue(keyNormCase, out val)) {
            // The indexer reads the value again through TryGetValue, and the invariant culture
            // keeps numbers and booleans in a form independent of the machine's locale.
            writer.Append(keyNormCase, (this[keyNormCase] == null) ? null : Convert.ToString(this[keyNormCase], CultureInfo.InvariantCulture));
          }
        }
        // Only keys in the fixed list are written here, in list order; "_persist_" keys kept in
        // UndocumentedProperties are readable through TryGetValue but are not part of this text.
        foreach (string key in ProviderUndocumentedPropertyList) {
          string keyNormCase = key.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(keyNormCase)) {
            writer.Append(keyNormCase, UndocumentedProperties[keyNormCase]);
          }
        }


        // The writer determines the final quoting and separators.
        return writer.Build();
      }
      set {
        // Null or empty text goes straight to the base class, which clears its table; nothing is
        // parsed and no platform is chosen.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
        }
        else {
          // The platform has to be known before parsing because it selects which manager is
          // created; the earlier manager and its values are discarded here.
          _platPropertyManager = QueryRewriting.ProviderOptionsBase.Create(GetPlatform(value));
          // The parser yields pairs until it returns null; each pair is appended with its Value as
          // the key and its Description as the value, exactly as the writer receives them.
          QueryEngine.ConnectionStringParser parser = new QueryEngine.ConnectionStringParser(value);
          QueryRewriting.ConnectionStringWriter dummyProperties = new QueryRewriting.ConnectionStringWriter();

          QueryEngine.ConnectionSettings keyVal;
          while ((keyVal = parser.ReadNextPair()) != null) {
            dummyProperties.Append(keyVal.Value, keyVal.Description);
          }
          // The base setter clears the builder and assigns each parsed pair through the indexer,
          // so with the overrides in this class each pair goes through Clear and then TrySetValue,
          // which fills the new manager and the pass-through store.
          base.ConnectionString = dummyProperties.Build();
        }
      }
    }

    /// <summary>
    /// Every typed property below follows one pattern: the getter returns a fixed manager member,
    /// and the setter writes that member and then calls SetValue with the display name. The pairing
    /// is as written, so changing a manager member changes what the property reads. CandidateValue
    /// lists the words offered for this setting, and RefreshProperties.All makes a grid reload
    /// every property after a change.
    /// </summary>
    [
    Category("Authentication"),
    Description(@"The authentication mechanism to be used when connecting to the Active Directory server."),
    CandidateValue("SIMPLE,NEGOTIATE"),
    DisplayName("Auth Mechanism"),
    MyBrowsable,
    DefaultValue(@"SIMPLE"),
    TypeConverter(typeof(ActiveDirectoryConnectionStringBuilderConverter)),
    RefreshProperties(RefreshProperties.All)]
    public String AuthMechanism {
      get {
        return PropertyManagerInternal.ServerName;
      }
      set {
        PropertyManagerInternal.ServerName = value;
        SetValue("Auth Mechanism", value);
      }
    }

    /// <summary>
    /// DefaultValue is designer metadata only; the starting value of this property comes from the
    /// manager, not from the attribute.
    /// </summary>
    [
    Category("Caching"),
    Description(@"Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database."),
    DisplayName("Auto Cache"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        return PropertyManagerInternal.UseSsl;
      }
      set {
        // SetValue stores the bool in the base table as text, so true appears there as "True".
        PropertyManagerInternal.UseSsl = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// An empty DefaultValue lets a designer treat an empty string as the unchanged state.
    /// </summary>
    [
    MyBrowsable,
    Category("Authentication"),
    Description(@"The base portion of the distinguished name, used for limiting results to specific subtrees."),
    DisplayName("Base DN"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String BaseDN {
      get {
        return PropertyManagerInternal.Database;
      }
      set {
        PropertyManagerInternal.Database = value;
        SetValue("Base DN", value);
      }
    }

    /// <summary>
    /// An empty Category puts this property in the grid's unnamed group, as with the other
    /// properties whose Category is "".
    /// </summary>
    [
    Category(""),
    Description(@"Specifies the maximum number of rows included in each batch submitted during batch operations."),
    DisplayName("Batch Size"),
    DefaultValue(0),
  RefreshProperties(RefreshProperties.All)]
    public int BatchSize {
      get {
        return PropertyManagerInternal.Port;
      }
      set {
        // The int is stored in the base table as text, so 0 becomes "0".
        PropertyManagerInternal.Port = value;
        SetValue("Batch Size", value);
      }
    }

    [
    Category("Schema"),
    Description(@"Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC ."),
    DisplayName("Browsable Schemas"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String BrowsableSchemas {
      get {
        return PropertyManagerInternal.UserName;
      }
      set {
        PropertyManagerInternal.UserName = value;
        SetValue("Browsable Schemas", value);
      }
    }

    [
    Category("Caching"),
    Description(@"Specifies the connection string for the specified cache database."),
    DisplayName("Cache Connection"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String CacheConnection {
      get {
        return PropertyManagerInternal.Password;
      }
      set {
        PropertyManagerInternal.Password = value;
        SetValue("Cache Connection", value);
      }
    }

    [
    Category("Caching"),
    Description(@"The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations."),
    DisplayName("Cache Driver"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String CacheDriver {
      get {
        return PropertyManagerInternal.Domain;
      }
      set {
        PropertyManagerInternal.Domain = value;
        SetValue("Cache Driver", value);
      }
    }

    /// <summary>
    /// The default path keeps %APPDATA% unexpanded; nothing in this class expands it. The Editor
    /// attribute gives the grid a folder chooser for this value.
    /// </summary>
    [
    Category("Caching"),
    Description(@"Specifies the path to the cache when caching to a file."),
    DisplayName("Cache Location"),
    DefaultValue(@"%APPDATA%\EvdeFen\ActiveDirectory Data Provider"),
    Editor(typeof(FolderSelector), typeof(UITypeEditor)),
  RefreshProperties(RefreshProperties.All)]
    public String CacheLocation {
      get {
        return PropertyManagerInternal.BaseDn;
      }
      set {
        PropertyManagerInternal.BaseDn = value;
        SetValue("Cache Location", value);
      }
    }

    [
    Category("Caching"),
    Description(@"Determines whether the provider caches table metadata to a file-based cache database."),
    DisplayName("Cache Metadata"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        return PropertyManagerInternal.UseWindowsAuth;
      }
      set {
        PropertyManagerInternal.UseWindowsAuth = value;
        SetValue("Cache Metadata", value);
      }
    }

    [
    Category("Caching"),
    Description(@"The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations."),
    DisplayName("Cache Provider"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String CacheProvider {
      get {
        return PropertyManagerInternal.Schema;
      }
      set {
        PropertyManagerInternal.Schema = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// The attribute advertises 600 as the default, but the value actually read is whatever the
    /// manager holds, so a manager that starts elsewhere will show that value instead.
    /// </summary>
    [
    Category("Caching"),
    Description(@"Notes the tolerance, in seconds, for stale data in the specified cache database. Requires AutoCache to be set to True."),
    DisplayName("Cache Tolerance"),
    DefaultValue(600),
  RefreshProperties(RefreshProperties.All)]
    public int CacheTolerance {
      get {
        return PropertyManagerInternal.Timeout;
      }
      set {
        PropertyManagerInternal.Timeout = value;
        SetValue("Cache Tolerance", value);
      }
    }

    [
    Category(""),
    Description(@"Specifies whether the provider establishes a connection to Microsoft Active Directory immediately upon opening the connection. Set ConnectOnOpen to True if immediate connectivity verification is necessary."),
    DisplayName("Connect On Open"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool ConnectOnOpen {
      get {
        return PropertyManagerInternal.Pooling;
      }
      set {
        PropertyManagerInternal.Pooling = value;
        SetValue("Connect On Open", value);
      }
    }

    [
    Category(""),
    Description(@"This property is used for the Oracle Database Gateway for ODBC."),
    DisplayName("Default Domain"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String DefaultDomain {
      get {
        return PropertyManagerInternal.Locale;
      }
      set {
        PropertyManagerInternal.Locale = value;
        SetValue("Default Domain", value);
      }
    }

    [
    Category(""),
    Description(@"Whether to detect the foreign keys in ODBC."),
    DisplayName("Enable Foreign Key Detection"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool EnableForeignKeyDetection {
      get {
        return PropertyManagerInternal.Verbose;
      }
      set {
        PropertyManagerInternal.Verbose = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }

    [
    Category("Firewall"),
    Description(@"TBD."),
    DisplayName("Firewall Auto Detect"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool FirewallAutoDetect {
      get {
        return PropertyManagerInternal.Logging;
      }
      set {
        PropertyManagerInternal.Logging = value;
        SetValue("Firewall Auto Detect", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText makes a property grid mask the value on screen; the value is still
    /// stored as plain text in the base table and the manager.
    /// </summary>
    [
    Category("Firewall"),
    Description(@"Specifies the password of the user account authenticating to a proxy-based firewall."),
    DisplayName("Firewall Password"),
    DefaultValue(@""),
  PasswordPropertyText(true),
  RefreshProperties(RefreshProperties.All)]
    public String FirewallPassword {
      get {
        return PropertyManagerInternal.LogFile;
      }
      set {
        PropertyManagerInternal.LogFile = value;
        SetValue("Firewall Password", value);
      }
    }

    [
    Category("Firewall"),
    Description(@"Specifies the TCP port to be used for a proxy-based firewall."),
    DisplayName("Firewall Port"),
    DefaultValue(0),
  RefreshProperties(RefreshProperties.All)]
    public int FirewallPort {
      get {
        return PropertyManagerInternal.MaxPoolSize;
      }
      set {
        PropertyManagerInternal.MaxPoolSize = value;
        SetValue("Firewall Port", value);
      }
    }

    [
    Category("Firewall"),
    Description(@"Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources."),
    DisplayName("Firewall Server"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String FirewallServer {
      get {
        return PropertyManagerInternal.ProxyServer;
      }
      set {
        PropertyManagerInternal.ProxyServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// The converter named here, together with the CandidateValue list, gives a grid the four
    /// choices to offer; a value assigned from code is passed on unchecked by this setter.
    /// </summary>
    [
    Category("Firewall"),
    Description(@"Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall."),
    DisplayName("Firewall Type"),
    DefaultValue(@"NONE"),
    TypeConverter(typeof(ActiveDirectoryConnectionStringBuilderConverter)),
    CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"),
  RefreshProperties(RefreshProperties.All)]
    public String FirewallType {
      get {
        return PropertyManagerInternal.ProxyUser;
      }
      set {
        PropertyManagerInternal.ProxyUser = value;
        SetValue("Firewall Type", value);
      }
    }

    [
    Category("Firewall"),
    Description(@"Identifies the user ID of the account authenticating to a proxy-based firewall."),
    DisplayName("Firewall User"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String FirewallUser {
      get {
        return PropertyManagerInternal.ProxyPassword;
      }
      set {
        PropertyManagerInternal.ProxyPassword = value;
        SetValue("Firewall User", value);
      }
    }

    [
    Category(""),
    Description(@"Whether or not to follow referrals returned by the Active Directory server."),
    DisplayName("Follow Referrals"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool FollowReferrals {
      get {
        return PropertyManagerInternal.UseProxy;
      }
      set {
        PropertyManagerInternal.UseProxy = value;
        SetValue("Follow Referrals", value);
      }
    }

    [
    Category(""),
    Description(@"Whether to return GUID attribute values in a human readable format."),
    DisplayName("Friendly GUID"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool FriendlyGUID {
      get {
        return PropertyManagerInternal.ReadOnly;
      }
      set {
        PropertyManagerInternal.ReadOnly = value;
        SetValue("Friendly GUID", value);
      }
    }

    [
    Category(""),
    Description(@"Whether to return SID attribute values in a human readable format."),
    DisplayName("Friendly SID"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool FriendlySID {
      get {
        return PropertyManagerInternal.CacheEnabled;
      }
      set {
        PropertyManagerInternal.CacheEnabled = value;
        SetValue("Friendly SID", value);
      }
    }

    [
    Category(""),
    Description(@"Set this property to mock the Oracle DUAL table for better compatibility with Oracle database."),
    DisplayName("Include Dual Table"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool IncludeDualTable {
      get {
        return PropertyManagerInternal.EnableCacheWrites;
      }
      set {
        PropertyManagerInternal.EnableCacheWrites = value;
        SetValue("Include Dual Table", value);
      }
    }

    [
    Category("Authentication"),
    Description(@"Whether or not to use the user's current context when logging in."),
    DisplayName("Integrated Security"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool IntegratedSecurity {
      get {
        return PropertyManagerInternal.IncludeDeleted;
      }
      set {
        PropertyManagerInternal.IncludeDeleted = value;
        SetValue("Integrated Security", value);
      }
    }

    /// <summary>
    /// The default is the string "2", not a number, because this property is typed as String.
    /// </summary>
    [
    Category("Authentication"),
    Description(@"The LDAP version used to connect to and communicate with the server."),
    DisplayName("LDAP Version"),
    MyBrowsable,
    DefaultValue(@"2"),
    TypeConverter(typeof(ActiveDirectoryConnectionStringBuilderConverter)),
    CandidateValue("2,3"),
  RefreshProperties(RefreshProperties.All)]
    public String LDAPVersion {
      get {
        return PropertyManagerInternal.Filter;
      }
      set {
        PropertyManagerInternal.Filter = value;
        SetValue("LDAP Version", value);
      }
    }

    [
    Category(""),
    Description(@"The maximum length of a primary key column."),
    DisplayName("Limit Key Size"),
    DefaultValue(255),
  RefreshProperties(RefreshProperties.All)]
    public int LimitKeySize {
      get {
        return PropertyManagerInternal.PageSize;
      }
      set {
        PropertyManagerInternal.PageSize = value;
        SetValue("Limit Key Size", value);
      }
    }

    [
    Category("Schema"),
    Description(@"Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path."),
    DisplayName("Location"),
    DefaultValue(@"%APPDATA%\EvdeFen\ActiveDirectory Data Provider\Schema"),
    Editor(typeof(FolderSelector), typeof(UITypeEditor)),
  RefreshProperties(RefreshProperties.All)]
    public String Location {
      get {
        return PropertyManagerInternal.SearchScope;
      }
      set {
        PropertyManagerInternal.SearchScope = value;
        SetValue("Location", value);
      }
    }

    [
    Category("Logging"),
    Description(@"Specifies the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details."),
    DisplayName("Logfile"),
    DefaultValue(@""),
    Editor(typeof(FileSelector), typeof(UITypeEditor)),
  RefreshProperties(RefreshProperties.All)]
    public String Logfile {
      get {
        return PropertyManagerInternal.Referral;
      }
      set {
        PropertyManagerInternal.Referral = value;
        SetValue("Logfile", value);
      }
    }

    [
    Category("Logging"),
    Description(@"Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged."),
    DisplayName("Log Modules"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String LogModules {
      get {
        return PropertyManagerInternal.Language;
      }
      set {
        PropertyManagerInternal.Language = value;
        SetValue("Log Modules", value);
      }
    }

    [
    Category(""),
    Description(@"This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default."),
    DisplayName("Map Bigint To Varchar"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool MapBigintToVarchar {
      get {
        return PropertyManagerInternal.Paging;
      }
      set {
        PropertyManagerInternal.Paging = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }

    [
    Category(""),
    Description(@"This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default."),
    DisplayName("Map To Int"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool MapToInt {
      get {
        return PropertyManagerInternal.Sorting;
      }
      set {
        PropertyManagerInternal.Sorting = value;
        SetValue("Map To Int", value);
      }
    }

    /// <summary>
    /// -1 is only the advertised default here; this class gives it no special handling.
    /// </summary>
    [
    Category(""),
    Description(@"This property controls whether or not a column is returned as SQL_LONGVARCHAR."),
    DisplayName("Map To Long Varchar"),
    DefaultValue(-1),
  RefreshProperties(RefreshProperties.All)]
    public int MapToLongVarchar {
      get {
        return PropertyManagerInternal.SortTimeout;
      }
      set {
        PropertyManagerInternal.SortTimeout = value;
        SetValue("Map To Long Varchar", value);
      }
    }

    [
    Category(""),
    Description(@"This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default."),
    DisplayName("Map To WVarchar"),
    DefaultValue(true),
  RefreshProperties(RefreshProperties.All)]
    public bool MapToWVarchar {
      get {
        return PropertyManagerInternal.Trace;
      }
      set {
        PropertyManagerInternal.Trace = value;
        SetValue("Map To WVarchar", value);
      }
    }

    [
    Category(""),
    Description(@"The maximum column size."),
    DisplayName("Maximum Column Size"),
    DefaultValue(16000),
  RefreshProperties(RefreshProperties.All)]
    public int MaximumColumnSize {
      get {
        return PropertyManagerInternal.RetryCount;
      }
      set {
        PropertyManagerInternal.RetryCount = value;
        SetValue("Maximum Column Size", value);
      }
    }

    [
    Category("Logging"),
    Description(@"Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one."),
    DisplayName("Max Log File Count"),
    DefaultValue(-1),
  RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount {
      get {
        return PropertyManagerInternal.RetryDelay;
      }
      set {
        PropertyManagerInternal.RetryDelay = value;
        SetValue("Max Log File Count", value);
      }
    }

    /// <summary>
    /// The size is kept as the text given, such as "100MB"; this class does no parsing of the
    /// number or unit.
    /// </summary>
    [
    Category("Logging"),
    Description(@"Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name."),
    DisplayName("Max Log File Size"),
    DefaultValue(@"100MB"),
  RefreshProperties(RefreshProperties.All)]
    public String MaxLogFileSize {
      get {
        return PropertyManagerInternal.Culture;
      }
      set {
        PropertyManagerInternal.Culture = value;
        SetValue("Max Log File Size", value);
      }
    }

    [
    Category(""),
    Description(@"Specifies the maximum number of rows returned for queries that do not include either aggregation or GROUP BY."),
    DisplayName("Max Rows"),
    DefaultValue(-1),
  RefreshProperties(RefreshProperties.All)]
    public int MaxRows {
      get {
        return PropertyManagerInternal.ConnectTimeout;
      }
      set {
        PropertyManagerInternal.ConnectTimeout = value;
        SetValue("Max Rows", value);
      }
    }

    [
    Category("Caching"),
    Description(@"Gets the data from the specified cache database instead of live Microsoft Active Directory data."),
    DisplayName("Offline"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get {
        return PropertyManagerInternal.Compression;
      }
      set {
        PropertyManagerInternal.Compression = value;
        SetValue("Offline", value);
      }
    }

    [
    Category(""),
    Description(@"Specifies advanced connection properties for specialized scenarios. Use this property only under the guidance of our Support team to address specific issues."),
    DisplayName("Other"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String Other {
      get {
        return PropertyManagerInternal.CertificatePath;
      }
      set {
        PropertyManagerInternal.CertificatePath = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Masked in a property grid by PasswordPropertyText, but written to the base table and
    /// included in ConnectionString like any other option.
    /// </summary>
    [
    Category("Authentication"),
    Description(@"The password for the distinguished name of the specified user."),
    MyBrowsable,
    DefaultValue(@""),
    DisplayName("Password"),
    PasswordPropertyText(true),
  RefreshProperties(RefreshProperties.All)]
    public String Password {
      get {
        return PropertyManagerInternal.CertificatePassword;
      }
      set {
        PropertyManagerInternal.CertificatePassword = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// Typed as String with default "389", so the setting is stored and serialized as text rather
    /// than validated as a number.
    /// </summary>
    [
    Category("Authentication"),
    Description(@"The port the Active Directory server is running on."),
    DisplayName("Port"),
    MyBrowsable,
    DefaultValue(@"389"),
  RefreshProperties(RefreshProperties.All)]
    public String Port {
      get {
        return PropertyManagerInternal.AuthScheme;
      }
      set {
        PropertyManagerInternal.AuthScheme = value;
        SetValue("Port", value);
      }
    }

    [
    Category(""),
    Description(@"Specifies the pseudocolumns to expose as table columns, expressed as a string in the format 'TableName=ColumnName;TableName=ColumnName'."),
    DisplayName("Pseudo Columns"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String PseudoColumns {
      get {
        return PropertyManagerInternal.Realm;
      }
      set {
        PropertyManagerInternal.Realm = value;
        SetValue("Pseudo Columns", value);
      }
    }

    [
    Category(""),
    Description(@"Toggles read-only access to Microsoft Active Directory from the provider."),
    DisplayName("Readonly"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get {
        return PropertyManagerInternal.Secure;
      }
      set {
        PropertyManagerInternal.Secure = value;
        SetValue("Readonly", value);
      }
    }

    [
    Category(""),
    Description(@"Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. This property is only required in environments where the standard licensing method is unsupported or requires a runtime key."),
    DisplayName("RTK"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String RTK {
      get {
        return PropertyManagerInternal.Proxy;
      }
      set {
        PropertyManagerInternal.Proxy = value;
        SetValue("RTK", value);
      }
    }

    [
    Category("Authentication"),
    Description(@"Specify the version to connect with. Allows users to choose using the table and column information provided by Active Directory over the hard-coded column values in the .rsd files."),
    DisplayName("Schema"),
    MyBrowsable,
    DefaultValue(@"Static"),
    CandidateValue("Static,Dynamic"),
    TypeConverter(typeof(ActiveDirectoryConnectionStringBuilderConverter)),
  RefreshProperties(RefreshProperties.All)]
    public String Schema {
      get {
        return PropertyManagerInternal.ClientId;
      }
      set {
        PropertyManagerInternal.ClientId = value;
        SetValue("Schema", value);
      }
    }

    /// <summary>
    /// Attribute order has no effect; Description being listed after the others changes nothing.
    /// </summary>
    [
    Category("Authentication"),
    DisplayName("Scope"),
    DefaultValue(@"WHOLESUBTREE"),
    TypeConverter(typeof(ActiveDirectoryConnectionStringBuilderConverter)),
    CandidateValue("WHOLESUBTREE,SINGLELEVEL,BASEOBJECT"),
  Description(@"Whether to limit the scope of the search to the whole subtree (BaseDN and all of its descendants), a single level (BaseDN and its direct descendants), or the base object (BaseDN only)."),
    RefreshProperties(RefreshProperties.All),
    MyBrowsable]
    public String Scope {
      get {
        return PropertyManagerInternal.ClientSecret;
      }
      set {
        PropertyManagerInternal.ClientSecret = value;
        SetValue("Scope", value);
      }
    }

    [
    Category("Authentication"),
    Description(@"The domain name or IP of the Active Directory server."),
    DisplayName("Server"),
    DefaultValue(@""),
    MyBrowsable,
  RefreshProperties(RefreshProperties.All)]
    public String Server {
      get {
        return PropertyManagerInternal.TokenUrl;
      }
      set {
        PropertyManagerInternal.TokenUrl = value;
        SetValue("Server", value);
      }
    }

    /// <summary>
    /// MultilineStringEditor lets a grid edit values that span several lines, such as certificate
    /// text.
    /// </summary>
    [
    Category("SSL"),
    Description(@"Specifies the certificate to be accepted from the server when connecting using TLS/SSL."),
    DisplayName("SSL Server Cert"),
    DefaultValue(@""),
    Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor)),
  RefreshProperties(RefreshProperties.All)]
    public String SSLServerCert {
      get {
        return PropertyManagerInternal.Scope;
      }
      set {
        PropertyManagerInternal.Scope = value;
        SetValue("SSL Server Cert", value);
      }
    }

    [
    Category("Schema"),
    Description(@"Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC ."),
    DisplayName("Tables"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String Tables {
      get {
        return PropertyManagerInternal.Tenant;
      }
      set {
        PropertyManagerInternal.Tenant = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// The advertised default is 60; the value read always comes from the manager member.
    /// </summary>
    [
    Category(""),
    Description(@"Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error."),
    DisplayName("Timeout"),
    DefaultValue(60),
  RefreshProperties(RefreshProperties.All)]
    public int Timeout {
      get {
        return PropertyManagerInternal.MaxRows;
      }
      set {
        PropertyManagerInternal.MaxRows = value;
        SetValue("Timeout", value);
      }
    }

    [
    Category(""),
    Description(@"This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."),
    DisplayName("Upper Case Identifiers"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool UpperCaseIdentifiers {
      get {
        return PropertyManagerInternal.Anonymous;
      }
      set {
        PropertyManagerInternal.Anonymous = value;
        SetValue("Upper Case Identifiers", value);
      }
    }

    [
    Category("Authentication"),
    Description(@"Used to connect to the default Domain Controller and authenticate using the current user credentials."),
    DisplayName("Use Default DC"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool UseDefaultDC {
      get {
        return PropertyManagerInternal.Signing;
      }
      set {
        PropertyManagerInternal.Signing = value;
        SetValue("Use Default DC", value);
      }
    }

    [
    Category("Authentication"),
    Description(@"The distinguished name of a user."),
    MyBrowsable,
    DefaultValue(@""),
    DisplayName("User"),
  RefreshProperties(RefreshProperties.All)]
    public String User {
      get {
        return PropertyManagerInternal.ServerCertificate;
      }
      set {
        PropertyManagerInternal.ServerCertificate = value;
        SetValue("User", value);
      }
    }

    [
    Category(""),
    Description(@"Specifies a filepath to a JSON configuration file that defines custom views. The provider automatically detects and uses the views specified in this file."),
    DisplayName("User Defined Views"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String UserDefinedViews {
      get {
        return PropertyManagerInternal.CustomHeader;
      }
      set {
        PropertyManagerInternal.CustomHeader = value;
        SetValue("User Defined Views", value);
      }
    }

    [
    Category("Authentication"),
    Description(@"Whether or not to use SSL to connect to the server."),
    DisplayName("Use SSL"),
    DefaultValue(false),
  RefreshProperties(RefreshProperties.All)]
    public bool UseSSL {
      get {
        return PropertyManagerInternal.Strict;
      }
      set {
        PropertyManagerInternal.Strict = value;
        SetValue("Use SSL", value);
      }
    }

    /// <summary>
    /// A String property with default "1"; the range given in the description is not enforced by
    /// this setter.
    /// </summary>
    [
    Category("Logging"),
    Description(@"Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5."),
    DisplayName("Verbosity"),
    DefaultValue(@"1"),
  RefreshProperties(RefreshProperties.All)]
    public String Verbosity {
      get {
        return PropertyManagerInternal.DataSource;
      }
      set {
        PropertyManagerInternal.DataSource = value;
        SetValue("Verbosity", value);
      }
    }

    [
    Category("Schema"),
    Description(@"Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC ."),
    DisplayName("Views"),
    DefaultValue(@""),
  RefreshProperties(RefreshProperties.All)]
    public String Views {
      get {
        return PropertyManagerInternal.Catalog;
      }
      set {
        PropertyManagerInternal.Catalog = value;
        SetValue("Views", value);
      }
    }

    /// <summary>Gets or sets the value associated with the specified key.</summary>
    public override object this[string key] {
      // Unlike the base indexer, an unknown key throws ArgumentException here, while a listed
      // pass-through key that was never set returns null.
      get {
        object val = null;
        if (TryGetValue(key, out val)) {
          return val;
        }
        throw InvalidKeyword(key);
      }
      // Assignment goes through TrySetValue; a refused key throws, so a typo fails at once instead
      // of being stored.
      set {
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>Clears the contents of the ActiveDirectoryConnectionStringBuilder instance.</summary>
    public override void Clear() {
      // The base table is cleared first, then the manager is reset in place and both dictionaries
      // are dropped; the cached key list and the pass-through list are kept.
      base.Clear();
      PropertyManagerInternal.Reset();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>Returns an ICollection containing the keys of the ActiveDirectoryConnectionStringBuilder.</summary>
    public override ICollection Keys {
      // Built only once from the manager's option names; later manager replacements do not change
      // this list.
      get {
        if (_validKeyWords == null) {
          List<string> uiKeywords = PropertyManagerInternal.GetOptionNames();
          _validKeyWords = new ReadOnlyCollection<string>(uiKeywords.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>Removes the entry with the specified key from the ActiveDirectoryConnectionStringBuilder instance.</summary>
    public override bool Remove(string key) {
      // Pass-through keys are tried first under their normalized form, for example "Cache Schema"
      // removes "cacheschema".
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // The result is true only when the base class removed the key and the manager knows the
      // option; IsOptionSet then puts it back to its default.
      string displayName = PropertyManagerInternal.GetOption(regex.Replace(key, string.Empty).ToLowerInvariant());
      // When the manager maps the normalized key to a name, that name replaces the caller's key,
      // so the base table entry stored by SetValue under the display name can be found.
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      if (base.Remove(key) && PropertyManagerInternal.IsOptionSet(key)) {
        return true;
      }
      return false;
    }

    /// <summary>Determines whether the ActiveDirectoryConnectionStringBuilder contains a specific key.</summary>
    public override bool ContainsKey(String keyword) {
      // The manager is asked with the keyword as given, without the whitespace removal and
      // lowercasing the other lookups apply; if it says no, the base table's own check decides.
      if (PropertyManagerInternal.ContainsOption(keyword)) {
        return true;
      }
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Takes the platform name from the raw settings text before parsing; when nothing usable is
    /// found the result is "odbc". Example: "Server=x;EvdeFenApp=excel;User=y" yields "excel".
    /// </summary>
    static string GetPlatform(String connString) {
      String retVal = "odbc";

      // Only the first occurrence is used, and the match is case-sensitive, so a differently cased
      // marker leaves the default in place.
      var index = connString.IndexOf("EvdeFenApp");
      var count = "EvdeFenApp".Length;

      // The character after the marker must be a space or '=', so a longer word that starts with
      // the marker is ignored; the length check stops the read past the end when the marker closes
      // the string.
      if ((index > -1) && (index + count < connString.Length) && ((connString[index + count] == ' ') || (connString[index + count] == '='))) {
        // The search for ';' starts at the marker, so the segment ends at the first separator
        // after it, or at the end of the text when there is none.
        var endInd = connString.IndexOf(";", index);
        var val = String.Empty;

        if (endInd > -1) {
          val = connString.Substring(index, endInd - index);
        } else {
          val = connString.Substring(index);
        }

        var valInd = val.IndexOf("=");

        // The value is everything after the first '=' in the segment and is not trimmed: "marker =
        // excel" gives " excel" with a leading space, while "marker=;" leaves "odbc" because
        // nothing follows the '='.
        if ((valInd > -1) && (valInd + 1 < val.Length)) {
          retVal = val.Substring(valInd + 1);
        }
      }

      return retVal;
    }

    Exception InvalidKeyword(String keyword) {
      // Returned, not thrown, so the indexer's getter and setter can throw it themselves.
      return new ArgumentException(QueryRewriting.MessageFormatter.Format("Keyword not supported: '{0}'", keyword));
    }

    void SetValue(string key, object value) {
      // Convert.ToString(object) uses the current culture, unlike the invariant conversion in the
      // ConnectionString getter; null stays null in the base table.
      base[key] = (value == null) ? null : Convert.ToString(value);
      string keynoCase = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The input record is keyed by the normalized name but keeps the unconverted value.
      UserInputProperties.Set(keynoCase, value);

    }

    public override bool TryGetValue(string key, out object value) {
      // Lookup order is manager, then pass-through list, then the "_persist_" prefix; the first
      // match wins, so a key both the manager and the list know, such as "connecttimeout", is
      // answered by the manager.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      if (PropertyManagerInternal.TryGetOption(key, out value))
        return true;
      else {
        // Listed keys always resolve, with null when unset, which lets the ConnectionString getter
        // and the indexer treat them as known without a stored value.
        if (ProviderUndocumentedPropertyList.Contains(key)) {
          if (UndocumentedProperties.ContainsKey(key)) {
            value = UndocumentedProperties[key];
          }
          else {
            value = null;
          }
          return true;
        }
        else if (key.StartsWith("_persist_")) {
          value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
          return true;
        }
        // False here makes the indexer throw InvalidKeyword.
        return false;
      }
    }
    /// <summary>
    /// Created on first use, so Clear can drop the dictionary by nulling the field.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null)
          _undocumentedProperties = new Dictionary<string, string>();
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Created on first use, like UndocumentedProperties, and recreated empty after Clear.
    /// </summary>
    internal QueryRewriting.ColumnEncodings UserInputProperties {
      get {
        if (_userInputProperties == null) {
          _userInputProperties = new QueryRewriting.ColumnEncodings();
        }
        return _userInputProperties;
      }
    }

    /// <summary>
    /// Entries are lowercase and contain no spaces, matching the normalized keys they are compared
    /// with; characters such as '.' in "serialization.format" survive normalization.
    /// </summary>
    List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// A new list is built on each call, so each builder owns its copy and no change to one affects
    /// another.
    /// </summary>
    static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {
                "allownormalizebitasbool",
                "allowreadonlycolumnsinupdate",
                "appendzerosuffixtodecimal",
                "booleanasbit",
                "booleancolumnsize",
                "cachecommandtimeout",
                "cachedbhaspoolingenabled",
                "cacheoptions",
                "cacheschema",
                "cachestatusconnection",
                "cachestatusprovider",
                "cachetransactionsize",
                "charset",
                "checkpromptmode",
                "class",
                "clientculture",
                "connecttimeout",
                "contentbidiformatstr",
                "convertdatetimetogmt",
                "culture",
                "customizeddefaultcatalogname",
                "customizeddefaultschemaname",
                "customizedlog",
                "database",
                "datestringformat",
                "datetimestringformat",
                "dbtable",
                "decimalroundingmode",
                "defaultbinarysize",
                "defaultcolumnsize",
                "defaultdecimalprecision",
                "defaultdecimalscale",
                "defaultlongvarcharcolumnsize",
                "defaulttimestampscale",
                "disabletelemetry",
                "dnattributefilter",
                "driver",
                "driverconfigonly",
                "emptydatevalue",
                "enabledscripttypes",
                "enableexecspschemaonlyquery",
                "enableloosecriteriaevaluation",
                "enablemultipesyncs",
                "enablepowerbicriteriamodifier",
                "encalgo",
                "enciv",
                "enckey",
                "enckeylen",
                "excludeembeddedschemas",
                "executestoredprocforschema",
                "fetchsize",
                "hideconnectionstringinlog",
                "hidecustomerdatainexceptions",
                "hideproperties",
                "identifierquotestring",
                "ignoretypeerrors",
                "ignoretypes",
                "includespresultcolumns",
                "includesynonyms",
                "invariantdecimalstring",
                "jar",
                "javatruststorepassword",
                "javatruststorepath",
                "javatruststoreprovider",
                "javatruststoretype",
                "jdbcdriverclassname",
                "jdbcurl",
                "logprefix",
                "maxbinarysize",
                "maxkeycolumnsize",
                "maxprecision",
                "maxthreads",
                "metadatabidiformatstr",
                "metadatasources",
                "minimumdatetime",
                "oauthencryptkey",
                "odadriverclass",
                "odajndiname",
                "odapassword",
                "odapropertyconfigid",
                "odaurl",
                "odauser",
                "oemkey",
                "platformsslvalidatormode",
                "pli",
                "preferreddateformats",
                "preferredtimeformats",
                "preloaddatalocation",
                "prompt",
                "providerpermissions",
                "pwd",
                "query",
                "querycache",
                "queryenginemode",
                "refreshmetadataonschemadiscovery",
                "remarksreporting",
                "replaceinvaliddateswithnull",
                "replaceinvalidvalueswithnull",
                "replicateignoredeletederrors",
                "replicateinterval",
                "replicatestartdate",
                "reportmetadataexceptions",
                "returncatalog",
                "returnschema",
                "returnviewsastables",
                "rowsetbuffer",
                "schemacacheduration",
                "selectmethod",
                "serialization.format",
                "setbigstringtryclob",
                "sqldbmsname",
                "sslcert",
                "supportaccesslinkedmode",
                "supportenhancedsql",
                "supportnativedatatype",
                "supportscatalogsintabledefinitions",
                "supportsschemasintabledefinitions",
                "testpooledconnection",
                "throwskeynotfound",
                "timestringformat",
                "transactionasbatch",
                "uid",
                "url",
                "usecacheinaccesslinkedmode",
                "usecolumnlabelascolumnname",
                "useinternalsecurityapi",
                "useplatformsslvalidator",
                "userid",
                "username",
                "userviewsschemaname",
                "validatestoredprocedureparameters",
                "webservertimeout",
            });
    }

    /// <summary>
    /// Keys go through the same space removal and lowercasing as reads. Options the manager accepts
    /// are also written under their display name to the base class; listed pass-through keys and
    /// "_persist_" keys are stored as text. Any other key is refused, and the indexer then throws.
    /// </summary>
    bool TrySetValue(string key, object value) {
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The manager decides first whether the key is one of its options; the pass-through list is
      // consulted only when it refuses.
      if (PropertyManagerInternal.SetOption(key, value)) {
        // A display name is needed because SetValue writes the base table under that name, the
        // same key form the typed properties use.
        string propName = PropertyManagerInternal.GetOption(key);
        if (string.IsNullOrEmpty(propName)) {
          // Without a display name the set counts as refused, and the indexer throws.
          return false;
        }
        // Goes through SetValue rather than a typed property, so the base table and the input
        // record are updated the same way.
        SetValue(propName, value);
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        // Values are stored as text; Convert.ToString on a null object yields an empty string, so
        // assigning null stores "" rather than removing the key.
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        }
        else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        // Accepted pass-through values reach only the dictionary, not the manager or the base
        // table.
        return true;
      }
      else
        return false;
    }
  }
  #endregion
}
