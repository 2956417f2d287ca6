/*
 * Builds and parses connection strings for the NetSuite provider on top of
 * DbConnectionStringBuilder, and exposes each documented setting as a typed, attributed property
 * for a property grid. Each typed property reads and writes a slot on a lazily created settings
 * manager, then mirrors the value into the base dictionary under its display text through
 * SetValue. Keyword access runs through TryGetValue and TrySetValue, which strip whitespace and
 * lower-case the key before asking the manager. Keys the manager does not know fall back to a
 * fixed list of undocumented keys or to the "_persist_" prefix, and those values live in a
 * separate string dictionary. Assigning ConnectionString rebuilds the manager for the platform
 * named in the string before the base parser feeds each pair back through the indexer. Reading it
 * writes the manager-known keywords first and the undocumented ones after them, in list order.
 */
using System.Collections;using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;using System.Text.RegularExpressions;
using System.Text;using System;
using System.ComponentModel;using System.Drawing.Design;
using System.Windows.Forms.Design;
namespace ZenraRa
{
  /// <summary>
  /// DefaultProperty makes a property grid select AuthScheme first, and the class-level
  /// TypeConverter attaches the sorter type that designers use for this builder.
  /// </summary>
  [DefaultProperty("AuthScheme")]
  [TypeConverter(typeof(NetSuiteConnectionStringBuilderPropertySorter))]
  public class NetSuiteConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Holds the value behind every typed property. It is created lazily by PropertyManagerInternal
    /// and replaced whenever a non-empty ConnectionString is assigned, so values set before that
    /// assignment carry over only if the new string repeats them.
    /// </summary>
    private NetSuiteConnector.ConnectionSettingsBase _platPropertyManager;
    /// <summary>
    /// Values of the listed undocumented keys and of "_persist_" keys, stored as strings under
    /// their whitespace-free, lower-case keys. It is null until first use and is set back to null
    /// by Clear.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Receives every value passed through SetValue under the whitespace-free, lower-case key, and
    /// keeps the original object rather than its string form. It is set back to null by Clear.
    /// </summary>
    private NetSuiteConnector.ConnectionStringDictionary _userInputProperties;
    /// <summary>
    /// Filled lazily from GetDefaultUndocumentedPropertyList. Its order is the order in which the
    /// ConnectionString getter writes undocumented entries.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Chains to the string constructor with an empty string, which takes the empty branch of the
    /// ConnectionString setter. The manager therefore comes from Create(null) rather than from a
    /// parsed platform.
    /// </summary>
    public NetSuiteConnectionStringBuilder() : this("") {}

    /// <summary>
    /// Cached keyword list behind Keys. It is built once from the manager's setting names and kept
    /// even when Clear runs or the manager is replaced.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    private System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;

    public NetSuiteConnectionStringBuilder(string connString)
    {      
      // All parsing happens in the ConnectionString setter, so this constructor and a later
      // assignment behave the same way. Null or an empty string leaves the base dictionary with no
      // entries.
      this.ConnectionString = connString;
    }

    /// <summary>
    /// Hidden from the property grid because it exposes the manager object itself rather than a
    /// setting.
    /// </summary>
    [Browsable(false)]
    internal NetSuiteConnector.ConnectionSettingsBase PropertyManagerInternal {
      get
      {
        // Created on first access with a null platform. The ConnectionString setter replaces it
        // with a manager built for the platform found in the assigned string.
        if (_platPropertyManager == null)
        {
          _platPropertyManager = NetSuiteConnector.ConnectionSettingsBase.Create(null);
        }
        return _platPropertyManager;
      }
    }

    public new string ConnectionString {
      get
      {
        // Output is built fresh on every read from the current manager values and undocumented
        // entries, not taken from the string stored by the base class.
        NetSuiteConnector.ConnectionStringWriter sb = new NetSuiteConnector.ConnectionStringWriter();
        string val;
        // Keywords come from Keys, which are the manager's setting names, and are lower-cased
        // first. ShouldSerialize, inherited from DbConnectionStringBuilder, decides whether each
        // keyword is written, and TryGetValue must also resolve it.
        foreach(string keyword in this.Keys) {
          val = keyword.ToLowerInvariant();
          if ( ShouldSerialize(val) && this.TryGetValue(val, out object tmp) ) {
            // Values are formatted with the invariant culture, so numbers are written the same way
            // whatever the thread culture is. A null value reaches the writer as null.
            sb.Append(val, this[val] == null ? null : Convert.ToString(this[val], System.Globalization.CultureInfo.InvariantCulture));
          }
        }
        // Undocumented entries follow the documented ones, in the fixed list order, and only when
        // a value was stored for them. Entries under a "_persist_" key are not on the list, so
        // they never appear in this output.
        foreach(string key in ProviderUndocumentedPropertyList) {
          val = key.ToLowerInvariant();
          if ( UndocumentedProperties.ContainsKey(val) ) {
            sb.Append(val, UndocumentedProperties[val]);
          }
        }
        return sb.Build();
      }
      set { 
        // Null or empty goes straight to the base setter and skips the platform lookup. The
        // current manager is kept and is only reset through the Clear override that the base
        // setter calls.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = (value);
          return;
        }

        //Always reset PlatPropertyManager...
        _platPropertyManager = NetSuiteConnector.ConnectionSettingsBase.Create(GetPlatform(value));

        //Strip extraneous whitespace from keyword=value-pairs.
        NetSuiteConnector.ConnectionStringNavigator csb = new NetSuiteConnector.ConnectionStringNavigator(value);
        NetSuiteConnector.ConnectionStringNode member = null;
        // The writer re-emits each pair the navigator reads, in the same order. The base parser
        // then receives a normalized string, while the manager built above already matches the
        // platform keyword.
        NetSuiteConnector.ConnectionStringWriter stripped = new NetSuiteConnector.ConnectionStringWriter();
        
        // Each node is one keyword/value pair, and the loop ends when ReadNext returns null.
        while((member = csb.ReadNext()) != null) {
          stripped.Append(member.Key,member.Value);
        }

        // The base setter clears the builder, which runs the Clear override and resets the new
        // manager. It then assigns each parsed pair through this class's indexer, so any keyword
        // that TrySetValue rejects raises the InvalidKeyword exception.
        base.ConnectionString = (stripped.Build());
      }
    }

    /// <summary>
    /// Every setting property below follows this shape: the getter returns a fixed manager slot,
    /// and the setter writes that slot and then calls SetValue with the display name. SetValue
    /// stores the string form in the base dictionary and the raw value in UserInputProperties, here
    /// under "accountid". Typed setters never go through TrySetValue, so no keyword lookup happens
    /// on this path.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Account Id")]
    [Description("The company account your username is associated with on NetSuite.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string AccountId {
      get {
        return PropertyManagerInternal.SettingText01;
      }
      set {
        PropertyManagerInternal.SettingText01 = value;
        SetValue("Account Id", value);
      }
    }

    /// <summary>
    /// Boolean settings reach the base dictionary through Convert.ToString, so true is stored as
    /// "True" under "Account Supports Suite Analytics Connect".
    /// </summary>
    [Category("")]
    [DisplayName("Account Supports Suite Analytics Connect")]
    [Description("A boolean indicating if Connect Service Feature is enabled for the authenticated account.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool AccountSupportsSuiteAnalyticsConnect {
      get {
        return PropertyManagerInternal.SettingFlag01;
      }
      set {
        PropertyManagerInternal.SettingFlag01 = value;
        SetValue("Account Supports Suite Analytics Connect", value);
      }
    }

    /// <summary>
    /// CandidateValue lists Ignore, List and ListAndRetrieve for the attached converter, but the
    /// setter itself stores whatever string it is given.
    /// </summary>
    [Category("")]
    [DisplayName("Aggregate Column Mode")]
    [Description("Indicating how aggregate columns should be treated.")]
    [CandidateValue("Ignore,List,ListAndRetrieve")]
    [DefaultValue("Ignore")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string AggregateColumnMode {
      get {
        return PropertyManagerInternal.SettingText02;
      }
      set {
        PropertyManagerInternal.SettingText02 = value;
        SetValue("Aggregate Column Mode", value);
      }
    }

    /// <summary>
    /// Text, flag and number slots are numbered separately in declaration order. This is the third
    /// text slot, even though SettingFlag01 went to the boolean declared just before it.
    /// </summary>
    [Category("")]
    [DisplayName("Application Id")]
    [Description("As of version 2020.1, requests to NetSuite require an application ID.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ApplicationId {
      get {
        return PropertyManagerInternal.SettingText03;
      }
      set {
        PropertyManagerInternal.SettingText03 = value;
        SetValue("Application Id", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("Auth Key")]
    [Description("The authentication secret used to request and obtain the OAuth Access Token.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AuthKey {
      get {
        return PropertyManagerInternal.SettingText04;
      }
      set {
        PropertyManagerInternal.SettingText04 = value;
        SetValue("Auth Key", value);
      }
    }

    /// <summary>
    /// The property that DefaultProperty names. DefaultValue "Token" only tells designers which
    /// value counts as unchanged; the actual value is always read back from SettingText05.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Auth Scheme")]
    [Description("The type of authentication to use when connecting to NetSuite.")]
    [CandidateValue("Basic,Token,OAuth,OAuthJWT")]
    [DefaultValue("Token")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string AuthScheme {
      get {
        return PropertyManagerInternal.SettingText05;
      }
      set {
        PropertyManagerInternal.SettingText05 = value;
        SetValue("Auth Scheme", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("Auth Token")]
    [Description("The authentication token used to request and obtain the OAuth Access Token.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AuthToken {
      get {
        return PropertyManagerInternal.SettingText06;
      }
      set {
        PropertyManagerInternal.SettingText06 = value;
        SetValue("Auth Token", value);
      }
    }

    /// <summary>
    /// Flag slot 02. The base dictionary holds it as "True" or "False" under "Auto Cache", and the
    /// ConnectionString getter writes it under the lower-cased keyword taken from Keys.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        return PropertyManagerInternal.SettingFlag02;
      }
      set {
        PropertyManagerInternal.SettingFlag02 = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// The comma-separated list is kept as one string. Splitting it into schema names happens
    /// wherever SettingText07 is read, not here.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Browsable Schemas")]
    [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string BrowsableSchemas {
      get {
        return PropertyManagerInternal.SettingText07;
      }
      set {
        PropertyManagerInternal.SettingText07 = value;
        SetValue("Browsable Schemas", value);
      }
    }

    /// <summary>
    /// A nested connection string is stored as a single value. Whether its own semicolons survive
    /// in the output depends on how ConnectionStringWriter quotes values.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [Description("The connection string for the specified cache database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get {
        return PropertyManagerInternal.SettingText08;
      }
      set {
        PropertyManagerInternal.SettingText08 = value;
        SetValue("Cache Connection", value);
      }
    }

    [Category("Caching")]
    [DisplayName("Cache Driver")]
    [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheDriver {
      get {
        return PropertyManagerInternal.SettingText09;
      }
      set {
        PropertyManagerInternal.SettingText09 = value;
        SetValue("Cache Driver", value);
      }
    }

    /// <summary>
    /// The %APPDATA% text in DefaultValue is the literal value designers compare against; this
    /// class does not expand the variable. The folder editor only changes how a path is picked, not
    /// how it is stored.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\NetSuite Data Provider")]
    [Editor(typeof(FolderSelector),typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get {
        return PropertyManagerInternal.SettingText10;
      }
      set {
        PropertyManagerInternal.SettingText10 = value;
        SetValue("Cache Location", value);
      }
    }

    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        return PropertyManagerInternal.SettingFlag03;
      }
      set {
        PropertyManagerInternal.SettingFlag03 = value;
        SetValue("Cache Metadata", value);
      }
    }

    [Category("Caching")]
    [DisplayName("Cache Provider")]
    [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider {
      get {
        return PropertyManagerInternal.SettingText11;
      }
      set {
        PropertyManagerInternal.SettingText11 = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Integer settings are mirrored with Convert.ToString under the current culture, while the
    /// ConnectionString getter formats the value it reads back with the invariant culture. 600
    /// becomes "600" either way.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Tolerance")]
    [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    [DefaultValue(600)]
    [RefreshProperties(RefreshProperties.All)]
    public int CacheTolerance {
      get {
        return PropertyManagerInternal.SettingNumber01;
      }
      set {
        PropertyManagerInternal.SettingNumber01 = value;
        SetValue("Cache Tolerance", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("Callback URL")]
    [Description("The URL users return to after authenticating to NetSuite via OAuth.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CallbackURL {
      get {
        return PropertyManagerInternal.SettingText12;
      }
      set {
        PropertyManagerInternal.SettingText12 = value;
        SetValue("Callback URL", value);
      }
    }

    [Category("")]
    [DisplayName("Custom Field Permissions")]
    [Description("A comma separated list of custom field permissions that gives you more control than IncludeCustomFieldColumns .")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CustomFieldPermissions {
      get {
        return PropertyManagerInternal.SettingText13;
      }
      set {
        PropertyManagerInternal.SettingText13 = value;
        SetValue("Custom Field Permissions", value);
      }
    }

    [Category("")]
    [DisplayName("Default Domain")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string DefaultDomain {
      get {
        return PropertyManagerInternal.SettingText14;
      }
      set {
        PropertyManagerInternal.SettingText14 = value;
        SetValue("Default Domain", value);
      }
    }

    [Category("")]
    [DisplayName("Enable Foreign Key Detection")]
    [Description("Whether to detect the foreign keys in ODBC.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool EnableForeignKeyDetection {
      get {
        return PropertyManagerInternal.SettingFlag04;
      }
      set {
        PropertyManagerInternal.SettingFlag04 = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText changes only how a property grid displays the value. Storage in the
    /// manager and base dictionary, and output through the ConnectionString getter, are the same as
    /// for other strings.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string FirewallPassword {
      get {
        return PropertyManagerInternal.SettingText15;
      }
      set {
        PropertyManagerInternal.SettingText15 = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// DefaultValue(0) is an int that matches the property type, so designers compare it directly.
    /// MapToLongVarchar is different: its numeric-looking default is a string.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Port")]
    [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    [DefaultValue(0)]
    [RefreshProperties(RefreshProperties.All)]
    public int FirewallPort {
      get {
        return PropertyManagerInternal.SettingNumber02;
      }
      set {
        PropertyManagerInternal.SettingNumber02 = value;
        SetValue("Firewall Port", value);
      }
    }

    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer {
      get {
        return PropertyManagerInternal.SettingText16;
      }
      set {
        PropertyManagerInternal.SettingText16 = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// NONE, TUNNEL, SOCKS4 and SOCKS5 are listed for the attached converter. The setter stores the
    /// text exactly as given, including its case.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Type")]
    [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DefaultValue("NONE")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string FirewallType {
      get {
        return PropertyManagerInternal.SettingText17;
      }
      set {
        PropertyManagerInternal.SettingText17 = value;
        SetValue("Firewall Type", value);
      }
    }

    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get {
        return PropertyManagerInternal.SettingText18;
      }
      set {
        PropertyManagerInternal.SettingText18 = value;
        SetValue("Firewall User", value);
      }
    }

    [Category("Authentication")]
    [DisplayName("Include Child Tables")]
    [Description("A boolean indicating if child tables should be displayed.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeChildTables {
      get {
        return PropertyManagerInternal.SettingFlag05;
      }
      set {
        PropertyManagerInternal.SettingFlag05 = value;
        SetValue("Include Child Tables", value);
      }
    }

    /// <summary>
    /// One of the boolean settings whose DefaultValue is true, so a designer treats false as the
    /// changed state.
    /// </summary>
    [Category("")]
    [DisplayName("Include Custom Field Columns")]
    [Description("A boolean indicating if you would like to include custom field columns.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeCustomFieldColumns {
      get {
        return PropertyManagerInternal.SettingFlag06;
      }
      set {
        PropertyManagerInternal.SettingFlag06 = value;
        SetValue("Include Custom Field Columns", value);
      }
    }

    [Category("")]
    [DisplayName("Include Custom List Tables")]
    [Description("A boolean indicating if you would like to use tables based on custom lists.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeCustomListTables {
      get {
        return PropertyManagerInternal.SettingFlag07;
      }
      set {
        PropertyManagerInternal.SettingFlag07 = value;
        SetValue("Include Custom List Tables", value);
      }
    }

    [Category("")]
    [DisplayName("Include Custom Record Tables")]
    [Description("A boolean indicating if you would like to use tables based on custom record types.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeCustomRecordTables {
      get {
        return PropertyManagerInternal.SettingFlag08;
      }
      set {
        PropertyManagerInternal.SettingFlag08 = value;
        SetValue("Include Custom Record Tables", value);
      }
    }

    [Category("")]
    [DisplayName("Include Dual Table")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeDualTable {
      get {
        return PropertyManagerInternal.SettingFlag09;
      }
      set {
        PropertyManagerInternal.SettingFlag09 = value;
        SetValue("Include Dual Table", value);
      }
    }

    [Category("")]
    [DisplayName("Include Long Text Columns")]
    [Description("A boolean indicating if you would like to support long or rich text custom fields.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeLongTextColumns {
      get {
        return PropertyManagerInternal.SettingFlag10;
      }
      set {
        PropertyManagerInternal.SettingFlag10 = value;
        SetValue("Include Long Text Columns", value);
      }
    }

    /// <summary>
    /// The default has a space after the comma. The value is stored verbatim, so any spacing inside
    /// the list is carried into the connection string.
    /// </summary>
    [Category("")]
    [DisplayName("Include Reference Columns")]
    [Description("A comma separated list representing the columns to include when retrieving data from a field representing a record reference.")]
    [DefaultValue("InternalId, Name")]
    [RefreshProperties(RefreshProperties.All)]
    public string IncludeReferenceColumns {
      get {
        return PropertyManagerInternal.SettingText19;
      }
      set {
        PropertyManagerInternal.SettingText19 = value;
        SetValue("Include Reference Columns", value);
      }
    }

    /// <summary>
    /// OFF, REFRESH and GETANDREFRESH are converter candidates only. SettingText20 receives any
    /// string the caller assigns.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("Initiate OAuth")]
    [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
    [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    [DefaultValue("GETANDREFRESH")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string InitiateOAuth {
      get {
        return PropertyManagerInternal.SettingText20;
      }
      set {
        PropertyManagerInternal.SettingText20 = value;
        SetValue("Initiate OAuth", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("JWT Scope")]
    [Description("The scope of the JWT, which specifies the level of access the token grants to NetSuite data.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string JWTScope {
      get {
        return PropertyManagerInternal.SettingText21;
      }
      set {
        PropertyManagerInternal.SettingText21 = value;
        SetValue("JWT Scope", value);
      }
    }

    [Category("")]
    [DisplayName("Limit Key Size")]
    [Description("The maximum length of a primary key column.")]
    [DefaultValue(255)]
    [RefreshProperties(RefreshProperties.All)]
    public int LimitKeySize {
      get {
        return PropertyManagerInternal.SettingNumber03;
      }
      set {
        PropertyManagerInternal.SettingNumber03 = value;
        SetValue("Limit Key Size", value);
      }
    }

    /// <summary>
    /// The display name is a single word, so the whitespace-free key is simply "location". That is
    /// the same key TryGetValue and TrySetValue look up.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Location")]
    [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\NetSuite Data Provider\\Schema")]
    [Editor(typeof(FolderSelector),typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string Location {
      get {
        return PropertyManagerInternal.SettingText22;
      }
      set {
        PropertyManagerInternal.SettingText22 = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// The file editor only supplies a path string, which SettingText23 receives unchanged.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Logfile")]
    [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector),typeof(UITypeEditor))]
    public string Logfile {
      get {
        return PropertyManagerInternal.SettingText23;
      }
      set {
        PropertyManagerInternal.SettingText23 = value;
        SetValue("Logfile", value);
      }
    }

    [Category("Logging")]
    [DisplayName("Log Modules")]
    [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules {
      get {
        return PropertyManagerInternal.SettingText24;
      }
      set {
        PropertyManagerInternal.SettingText24 = value;
        SetValue("Log Modules", value);
      }
    }

    [Category("")]
    [DisplayName("Map Bigint To Varchar")]
    [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapBigintToVarchar {
      get {
        return PropertyManagerInternal.SettingFlag11;
      }
      set {
        PropertyManagerInternal.SettingFlag11 = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }

    [Category("")]
    [DisplayName("Map To Int")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToInt {
      get {
        return PropertyManagerInternal.SettingFlag12;
      }
      set {
        PropertyManagerInternal.SettingFlag12 = value;
        SetValue("Map To Int", value);
      }
    }

    /// <summary>
    /// DefaultValue is the string "-1" because the property is a string. Designers compare it as
    /// text, so an assigned "-01" counts as changed.
    /// </summary>
    [Category("")]
    [DisplayName("Map To Long Varchar")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [DefaultValue("-1")]
    [RefreshProperties(RefreshProperties.All)]
    public string MapToLongVarchar {
      get {
        return PropertyManagerInternal.SettingText25;
      }
      set {
        PropertyManagerInternal.SettingText25 = value;
        SetValue("Map To Long Varchar", value);
      }
    }

    [Category("")]
    [DisplayName("Map To WVarchar")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToWVarchar {
      get {
        return PropertyManagerInternal.SettingFlag13;
      }
      set {
        PropertyManagerInternal.SettingFlag13 = value;
        SetValue("Map To WVarchar", value);
      }
    }

    [Category("")]
    [DisplayName("Maximum Column Size")]
    [Description("The maximum column size.")]
    [DefaultValue(16000)]
    [RefreshProperties(RefreshProperties.All)]
    public int MaximumColumnSize {
      get {
        return PropertyManagerInternal.SettingNumber04;
      }
      set {
        PropertyManagerInternal.SettingNumber04 = value;
        SetValue("Maximum Column Size", value);
      }
    }

    /// <summary>
    /// No range check happens in the setter, so any int, including a negative one, reaches
    /// SettingNumber05.
    /// </summary>
    [Category("")]
    [DisplayName("Maximum Concurrent Sessions")]
    [Description("The maximum number of concurrent sessions available for use in the connection.")]
    [DefaultValue(0)]
    [RefreshProperties(RefreshProperties.All)]
    public int MaximumConcurrentSessions {
      get {
        return PropertyManagerInternal.SettingNumber05;
      }
      set {
        PropertyManagerInternal.SettingNumber05 = value;
        SetValue("Maximum Concurrent Sessions", value);
      }
    }

    /// <summary>
    /// DefaultValue(-1) is a plain int. The setter checks no range, so any negative value other
    /// than -1 is stored just as it is.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Count")]
    [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    [DefaultValue(-1)]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount {
      get {
        return PropertyManagerInternal.SettingNumber06;
      }
      set {
        PropertyManagerInternal.SettingNumber06 = value;
        SetValue("Max Log File Count", value);
      }
    }

    /// <summary>
    /// Kept as text, so "100MB" and "10 MB" are both stored without parsing; this class does not
    /// interpret the unit.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    [DefaultValue("100MB")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get {
        return PropertyManagerInternal.SettingText26;
      }
      set {
        PropertyManagerInternal.SettingText26 = value;
        SetValue("Max Log File Size", value);
      }
    }

    [Category("")]
    [DisplayName("Max Rows")]
    [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    [DefaultValue(-1)]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxRows {
      get {
        return PropertyManagerInternal.SettingNumber07;
      }
      set {
        PropertyManagerInternal.SettingNumber07 = value;
        SetValue("Max Rows", value);
      }
    }

    [Category("")]
    [DisplayName("Netsuite Date Format")]
    [Description("The preferred date format set in NetSuite UI.")]
    [DefaultValue("MM-dd-yyyy")]
    [RefreshProperties(RefreshProperties.All)]
    public string NetsuiteDateFormat {
      get {
        return PropertyManagerInternal.SettingText27;
      }
      set {
        PropertyManagerInternal.SettingText27 = value;
        SetValue("Netsuite Date Format", value);
      }
    }

    [Category("")]
    [DisplayName("Netsuite Long Date Format")]
    [Description("The preffered long date format set in NetSuite UI.")]
    [DefaultValue("MMM dd, yyyy")]
    [RefreshProperties(RefreshProperties.All)]
    public string NetsuiteLongDateFormat {
      get {
        return PropertyManagerInternal.SettingText28;
      }
      set {
        PropertyManagerInternal.SettingText28 = value;
        SetValue("Netsuite Long Date Format", value);
      }
    }

    [Category("Authentication")]
    [DisplayName("Netsuite Metadata Folder")]
    [Description("A path to a directory to download metadata files from NetSuite. Set this for best performance.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector),typeof(UITypeEditor))]
    public string NetsuiteMetadataFolder {
      get {
        return PropertyManagerInternal.SettingText29;
      }
      set {
        PropertyManagerInternal.SettingText29 = value;
        SetValue("Netsuite Metadata Folder", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Access Token")]
    [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string OAuthAccessToken {
      get {
        return PropertyManagerInternal.SettingText30;
      }
      set {
        PropertyManagerInternal.SettingText30 = value;
        SetValue("OAuth Access Token", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Access Token Secret")]
    [Description("The OAuth access token secret for connecting using OAuth.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string OAuthAccessTokenSecret {
      get {
        return PropertyManagerInternal.SettingText31;
      }
      set {
        PropertyManagerInternal.SettingText31 = value;
        SetValue("OAuth Access Token Secret", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Client Id")]
    [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string OAuthClientId {
      get {
        return PropertyManagerInternal.SettingText32;
      }
      set {
        PropertyManagerInternal.SettingText32 = value;
        SetValue("OAuth Client Id", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Client Secret")]
    [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string OAuthClientSecret {
      get {
        return PropertyManagerInternal.SettingText33;
      }
      set {
        PropertyManagerInternal.SettingText33 = value;
        SetValue("OAuth Client Secret", value);
      }
    }

    /// <summary>
    /// Described in seconds but typed as a string, so an empty string is a valid stored value and
    /// is also the designer default.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Expires In")]
    [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthExpiresIn {
      get {
        string value = PropertyManagerInternal.SettingText34;
        return value;
      }
      set {
        PropertyManagerInternal.SettingText34 = value;
        SetValue("OAuth Expires In", value);
      }
    }

    /// <summary>
    /// The multiline string editor lets a property grid accept text with line breaks. That text is
    /// mirrored into the base dictionary unchanged.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert")]
    [Description("The JWT Certificate store.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor( typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor) )]
    public string OAuthJWTCert {
      get {
        return PropertyManagerInternal.SettingText35;
      }
      set {
        PropertyManagerInternal.SettingText35 = value;
        SetValue("OAuth JWT Cert", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Password")]
    [Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string OAuthJWTCertPassword {
      get {
        return PropertyManagerInternal.SettingText36;
      }
      set {
        PropertyManagerInternal.SettingText36 = value;
        SetValue("OAuth JWT Cert Password", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Subject")]
    [Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
    [DefaultValue("*")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTCertSubject {
      get {
        return PropertyManagerInternal.SettingText37;
      }
      set {
        PropertyManagerInternal.SettingText37 = value;
        SetValue("OAuth JWT Cert Subject", value);
      }
    }

    /// <summary>
    /// The long candidate list only feeds the attached converter. The setter stores any of these
    /// names, or any other string, in SettingText38.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Type")]
    [Description("The type of key store containing the JWT Certificate.")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [DefaultValue("USER")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string OAuthJWTCertType {
      get {
        return PropertyManagerInternal.SettingText38;
      }
      set {
        PropertyManagerInternal.SettingText38 = value;
        SetValue("OAuth JWT Cert Type", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Encryption")]
    [Description("The encryption algorithm to be used in JWT authentication.")]
    [CandidateValue("RS256,RS384,RS512,ES256,ES384,ES512,HS256,HS384,HS512")]
    [DefaultValue("RS256")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string OAuthJWTEncryption {
      get {
        return PropertyManagerInternal.SettingText39;
      }
      set {
        PropertyManagerInternal.SettingText39 = value;
        SetValue("OAuth JWT Encryption", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Encryption Key")]
    [Description("The key used used for HMAC signatures with JWT tokens.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string OAuthJWTEncryptionKey {
      get {
        return PropertyManagerInternal.SettingText40;
      }
      set {
        PropertyManagerInternal.SettingText40 = value;
        SetValue("OAuth JWT Encryption Key", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Headers")]
    [Description("A collection of extra headers to include in the JWT.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTHeaders {
      get {
        return PropertyManagerInternal.SettingText41;
      }
      set {
        PropertyManagerInternal.SettingText41 = value;
        SetValue("OAuth JWT Headers", value);
      }
    }

    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Issuer")]
    [Description("The issuer of the Java Web Token.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTIssuer {
      get {
        return PropertyManagerInternal.SettingText42;
      }
      set {
        PropertyManagerInternal.SettingText42 = value;
        SetValue("OAuth JWT Issuer", value);
      }
    }

    /// <summary>
    /// Stored as an int in SettingNumber08. With the invariant formatting in the ConnectionString
    /// getter, 3600 is written as "3600".
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Validity Time")]
    [Description("How long the JWT should remain valid, in seconds.")]
    [DefaultValue(3600)]
    [RefreshProperties(RefreshProperties.All)]
    public int OAuthJWTValidityTime {
      get {
        return PropertyManagerInternal.SettingNumber08;
      }
      set {
        PropertyManagerInternal.SettingNumber08 = value;
        SetValue("OAuth JWT Validity Time", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Refresh Token")]
    [Description("Gets and refreshes the currently-active OAuth Access Token.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthRefreshToken {
      get {
        return PropertyManagerInternal.SettingText43;
      }
      set {
        PropertyManagerInternal.SettingText43 = value;
        SetValue("OAuth Refresh Token", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Settings Location")]
    [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
    [DefaultValue("registry://%DSN%")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector),typeof(UITypeEditor))]
    public string OAuthSettingsLocation {
      get {
        return PropertyManagerInternal.SettingText44;
      }
      set {
        PropertyManagerInternal.SettingText44 = value;
        SetValue("OAuth Settings Location", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Token Timestamp")]
    [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthTokenTimestamp {
      get {
        return PropertyManagerInternal.SettingText45;
      }
      set {
        PropertyManagerInternal.SettingText45 = value;
        SetValue("OAuth Token Timestamp", value);
      }
    }

    /// <summary>
    /// The description ties this setting to OAuthSettingsLocation, but each setter here works alone
    /// and does not check the other property.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Verifier")]
    [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthVerifier {
      get {
        return PropertyManagerInternal.SettingText46;
      }
      set {
        PropertyManagerInternal.SettingText46 = value;
        SetValue("OAuth Verifier", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("OAuth Version")]
    [Description("The version of OAuth being used.")]
    [CandidateValue("AUTO,1.0,2.0")]
    [DefaultValue("AUTO")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string OAuthVersion {
      get {
        return PropertyManagerInternal.SettingText47;
      }
      set {
        PropertyManagerInternal.SettingText47 = value;
        SetValue("OAuth Version", value);
      }
    }

    [Category("Caching")]
    [DisplayName("Offline")]
    [Description("Get the data from the specified cache database instead of live NetSuite data.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get {
        return PropertyManagerInternal.SettingFlag14;
      }
      set {
        PropertyManagerInternal.SettingFlag14 = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// The whole semicolon-separated text is one value here and is not split into keywords, so
    /// entries inside it never reach UndocumentedProperties.
    /// </summary>
    [Category("")]
    [DisplayName("Other")]
    [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other {
      get {
        return PropertyManagerInternal.SettingText48;
      }
      set {
        PropertyManagerInternal.SettingText48 = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Kept as a string with an empty default, so no numeric check happens before the value reaches
    /// SettingText49.
    /// </summary>
    [Category("")]
    [DisplayName("Pagesize")]
    [Description("The number of results to return per page from NetSuite.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Pagesize {
      get {
        return PropertyManagerInternal.SettingText49;
      }
      set {
        PropertyManagerInternal.SettingText49 = value;
        SetValue("Pagesize", value);
      }
    }

    /// <summary>
    /// The undocumented list also holds "pwd". Unless the manager itself accepts that key,
    /// TrySetValue stores it in UndocumentedProperties rather than in this slot.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Password")]
    [Description("The password of the NetSuite user used to authenticate.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [MyBrowsable]
    public string Password {
      get {
        return PropertyManagerInternal.SettingText50;
      }
      set {
        PropertyManagerInternal.SettingText50 = value;
        SetValue("Password", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("BASIC")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string ProxyAuthScheme {
      get {
        return PropertyManagerInternal.SettingText51;
      }
      set {
        PropertyManagerInternal.SettingText51 = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get {
        return PropertyManagerInternal.SettingFlag15;
      }
      set {
        PropertyManagerInternal.SettingFlag15 = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy Exceptions")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyExceptions {
      get {
        return PropertyManagerInternal.SettingText52;
      }
      set {
        PropertyManagerInternal.SettingText52 = value;
        SetValue("Proxy Exceptions", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    [Description("The password associated with the user specified in the ProxyUser connection property.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ProxyPassword {
      get {
        return PropertyManagerInternal.SettingText53;
      }
      set {
        PropertyManagerInternal.SettingText53 = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// Int slot SettingNumber09 with default 80. No range check is made, so 0 or 70000 is stored as
    /// given.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [DefaultValue(80)]
    [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort {
      get {
        return PropertyManagerInternal.SettingNumber09;
      }
      set {
        PropertyManagerInternal.SettingNumber09 = value;
        SetValue("Proxy Port", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy Server")]
    [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get {
        return PropertyManagerInternal.SettingText54;
      }
      set {
        PropertyManagerInternal.SettingText54 = value;
        SetValue("Proxy Server", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("AUTO")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string ProxySSLType {
      get {
        return PropertyManagerInternal.SettingText55;
      }
      set {
        PropertyManagerInternal.SettingText55 = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    [Category("Proxy")]
    [DisplayName("Proxy User")]
    [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get {
        return PropertyManagerInternal.SettingText56;
      }
      set {
        PropertyManagerInternal.SettingText56 = value;
        SetValue("Proxy User", value);
      }
    }

    [Category("")]
    [DisplayName("Pseudo Columns")]
    [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns {
      get {
        return PropertyManagerInternal.SettingText57;
      }
      set {
        PropertyManagerInternal.SettingText57 = value;
        SetValue("Pseudo Columns", value);
      }
    }

    [Category("")]
    [DisplayName("Readonly")]
    [Description("Toggles read-only access to NetSuite from the provider.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get {
        return PropertyManagerInternal.SettingFlag16;
      }
      set {
        PropertyManagerInternal.SettingFlag16 = value;
        SetValue("Readonly", value);
      }
    }

    [Category("")]
    [DisplayName("Report Doubles As Decimal")]
    [Description("Indicates if doubles should be reported as decimal.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool ReportDoublesAsDecimal {
      get {
        return PropertyManagerInternal.SettingFlag17;
      }
      set {
        PropertyManagerInternal.SettingFlag17 = value;
        SetValue("Report Doubles As Decimal", value);
      }
    }

    [Category("")]
    [DisplayName("Request Memorized Transactions")]
    [Description("A boolean indicating if you want to request memorized transactions when retrieving transactions from NetSuite.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool RequestMemorizedTransactions {
      get {
        return PropertyManagerInternal.SettingFlag18;
      }
      set {
        PropertyManagerInternal.SettingFlag18 = value;
        SetValue("Request Memorized Transactions", value);
      }
    }

    [Category("Authentication")]
    [DisplayName("Role Id")]
    [Description("The RoleId is the InternalId of the role that will be used to log in to NetSuite. Leave empty to use the user's default role.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RoleId {
      get {
        return PropertyManagerInternal.SettingText58;
      }
      set {
        PropertyManagerInternal.SettingText58 = value;
        SetValue("Role Id", value);
      }
    }

    /// <summary>
    /// Numeric in meaning but typed as a string, so "1000" stays text in the manager, the base
    /// dictionary and the output.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Row Scan Depth")]
    [Description("The number of rows to scan when dynamically determining columns for the table.")]
    [DefaultValue("1000")]
    [RefreshProperties(RefreshProperties.All)]
    public string RowScanDepth {
      get {
        return PropertyManagerInternal.SettingText59;
      }
      set {
        PropertyManagerInternal.SettingText59 = value;
        SetValue("Row Scan Depth", value);
      }
    }

    [Category("")]
    [DisplayName("RTK")]
    [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK {
      get {
        string value = PropertyManagerInternal.SettingText60;
        return value;
      }
      set {
        PropertyManagerInternal.SettingText60 = value;
        SetValue("RTK", value);
      }
    }

    /// <summary>
    /// The display name "Schema" becomes the key "schema". SuiteTalk, SuiteQL or any other string
    /// is stored as given.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Schema")]
    [Description("The type of schema to use.")]
    [CandidateValue("SuiteTalk,SuiteQL")]
    [DefaultValue("SuiteTalk")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string Schema {
      get {
        return PropertyManagerInternal.SettingText61;
      }
      set {
        PropertyManagerInternal.SettingText61 = value;
        SetValue("Schema", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("Scope")]
    [Description("Specify scope to obtain the initial access and refresh token with OAuth 2.0.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Scope {
      get {
        return PropertyManagerInternal.SettingText62;
      }
      set {
        PropertyManagerInternal.SettingText62 = value;
        SetValue("Scope", value);
      }
    }

    [Category("SSL")]
    [DisplayName("SSL Server Cert")]
    [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor( typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor) )]
    public string SSLServerCert {
      get {
        return PropertyManagerInternal.SettingText63;
      }
      set {
        PropertyManagerInternal.SettingText63 = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// Whitespace stripping turns "Suite QL Date Format" into "suiteqldateformat", the same key a
    /// user gets by writing it without spaces.
    /// </summary>
    [Category("")]
    [DisplayName("Suite QL Date Format")]
    [Description("An optional override for Date format.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SuiteQLDateFormat {
      get {
        return PropertyManagerInternal.SettingText64;
      }
      set {
        PropertyManagerInternal.SettingText64 = value;
        SetValue("Suite QL Date Format", value);
      }
    }

    [Category("")]
    [DisplayName("Suite QL Datetime Format")]
    [Description("An optional override for Datetime format.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SuiteQLDatetimeFormat {
      get {
        return PropertyManagerInternal.SettingText65;
      }
      set {
        PropertyManagerInternal.SettingText65 = value;
        SetValue("Suite QL Datetime Format", value);
      }
    }

    [Category("")]
    [DisplayName("Suite QL Datetime Formula")]
    [Description("An optional override for formula used when filtering on date field types.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SuiteQLDatetimeFormula {
      get {
        return PropertyManagerInternal.SettingText66;
      }
      set {
        PropertyManagerInternal.SettingText66 = value;
        SetValue("Suite QL Datetime Formula", value);
      }
    }

    [Category("Schema")]
    [DisplayName("Tables")]
    [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Tables {
      get {
        return PropertyManagerInternal.SettingText67;
      }
      set {
        PropertyManagerInternal.SettingText67 = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Written by the ConnectionString getter with invariant formatting, so the default 300 appears
    /// as "300".
    /// </summary>
    [Category("")]
    [DisplayName("Timeout")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [DefaultValue(300)]
    [RefreshProperties(RefreshProperties.All)]
    public int Timeout {
      get {
        return PropertyManagerInternal.SettingNumber10;
      }
      set {
        PropertyManagerInternal.SettingNumber10 = value;
        SetValue("Timeout", value);
      }
    }

    [Category("")]
    [DisplayName("Upper Case Identifiers")]
    [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UpperCaseIdentifiers {
      get {
        return PropertyManagerInternal.SettingFlag19;
      }
      set {
        PropertyManagerInternal.SettingFlag19 = value;
        SetValue("Upper Case Identifiers", value);
      }
    }

    [Category("")]
    [DisplayName("Use Async Services")]
    [Description("A boolean indicating if you would like to use asynchronous services when inserting, updating, and deleting.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseAsyncServices {
      get {
        return PropertyManagerInternal.SettingFlag20;
      }
      set {
        PropertyManagerInternal.SettingFlag20 = value;
        SetValue("Use Async Services", value);
      }
    }

    [Category("")]
    [DisplayName("Use Internal Names For Customizations")]
    [Description("A enum indicating whether you want to use internal names or labels for customizations. The default behavior of the NetSuite displays records and columns with their internal names.")]
    [CandidateValue("None,TablesOnly,TablesAndColumns")]
    [DefaultValue("None")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
    public string UseInternalNamesForCustomizations {
      get {
        return PropertyManagerInternal.SettingText68;
      }
      set {
        PropertyManagerInternal.SettingText68 = value;
        SetValue("Use Internal Names For Customizations", value);
      }
    }

    /// <summary>
    /// The key is "user". "uid" and "username" are separate entries on the undocumented list, so a
    /// value given under either of them is handled as an undocumented key, not through this slot,
    /// unless the manager claims it.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("User")]
    [Description("The user of the NetSuite account used to authenticate.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string User {
      get {
        return PropertyManagerInternal.SettingText69;
      }
      set {
        PropertyManagerInternal.SettingText69 = value;
        SetValue("User", value);
      }
    }

    [Category("")]
    [DisplayName("User Defined Views")]
    [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string UserDefinedViews {
      get {
        return PropertyManagerInternal.SettingText70;
      }
      set {
        PropertyManagerInternal.SettingText70 = value;
        SetValue("User Defined Views", value);
      }
    }

    [Category("")]
    [DisplayName("User Timezone Offset")]
    [Description("Your user timezone offset as defined in your NetSuite preferences under Home --> Preferences --> Time Zone. Ex: EST.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string UserTimezoneOffset {
      get {
        return PropertyManagerInternal.SettingText71;
      }
      set {
        PropertyManagerInternal.SettingText71 = value;
        SetValue("User Timezone Offset", value);
      }
    }

    [Category("")]
    [DisplayName("Use Simple Names")]
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSimpleNames {
      get {
        return PropertyManagerInternal.SettingFlag21;
      }
      set {
        PropertyManagerInternal.SettingFlag21 = value;
        SetValue("Use Simple Names", value);
      }
    }

    [Category("")]
    [DisplayName("Use Upserts")]
    [Description("A boolean indicating if you would like to perform an upsert when an INSERT operation is used.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseUpserts {
      get {
        return PropertyManagerInternal.SettingFlag22;
      }
      set {
        PropertyManagerInternal.SettingFlag22 = value;
        SetValue("Use Upserts", value);
      }
    }

    /// <summary>
    /// Documented as 1 to 5, but it is a string with no range check, so "9" is stored unchanged.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get {
        return PropertyManagerInternal.SettingText72;
      }
      set {
        PropertyManagerInternal.SettingText72 = value;
        SetValue("Verbosity", value);
      }
    }

    [Category("Authentication")]
    [DisplayName("Version")]
    [Description("The version of the NetSuite API in usage. Defaults to 2022_2.")]
    [DefaultValue("2022_2")]
    [RefreshProperties(RefreshProperties.All)]
    public string Version {
      get {
        return PropertyManagerInternal.SettingText73;
      }
      set {
        PropertyManagerInternal.SettingText73 = value;
        SetValue("Version", value);
      }
    }

    [Category("Schema")]
    [DisplayName("Views")]
    [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views {
      get {
        return PropertyManagerInternal.SettingText74;
      }
      set {
        PropertyManagerInternal.SettingText74 = value;
        SetValue("Views", value);
      }
    }

    /// <summary>
    /// The last text slot, SettingText75. Text slots run from 01 to 75 without gaps, flags from 01
    /// to 22, and numbers from 01 to 10.
    /// </summary>
    [Category("")]
    [DisplayName("Web Service Host")]
    [Description("An optional override for the web service host such as webservices.na1.netsuite.com.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string WebServiceHost {
      get {
        return PropertyManagerInternal.SettingText75;
      }
      set {
        PropertyManagerInternal.SettingText75 = value;
        SetValue("Web Service Host", value);
      }
    }

    /// <summary>
    /// Both directions go through whitespace-stripping, lower-casing lookups, so "Auth Scheme",
    /// "authscheme" and "AUTH SCHEME" address the same setting. An unknown keyword throws
    /// ArgumentException instead of returning null.
    /// </summary>
    public override object this[string key]
    {
      get
      {
        object value = null;
        // A listed undocumented key that was never set still counts as found, so this["Batch
        // Size"] returns null rather than throwing.
        if (TryGetValue(key, out value)) {
          return value;
        } else {
          throw InvalidKeyword(key);
        }
      }
      set
      {
        // Setting never adds arbitrary keys: TrySetValue accepts only manager settings, listed
        // undocumented keys and "_persist_" keys.
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Resets the property manager and drops both caches. The base dictionary is cleared too; the
    /// cached keyword list is kept.
    /// </summary>
    public override void Clear()
    {
      // The base ConnectionString setter also calls this override before it re-adds the parsed
      // pairs, so everything below runs on each non-empty assignment.
      base.Clear();
      // Reset goes through PropertyManagerInternal, so a builder whose manager was never created
      // gets one with a null platform here.
      PropertyManagerInternal.Reset();
      // The caches are set to null rather than emptied, and their lazy getters allocate fresh
      // dictionaries on next use.
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    public override ICollection Keys {
      get {
        // The list is computed once per builder from whichever manager exists at first read. Later
        // replacements by the ConnectionString setter do not refresh it.
        if (_validKeyWords == null)
        {
          List<string> keywordList = PropertyManagerInternal.ListSettingNames();
          // The getter hands out the same read-only instance every time, so callers cannot add
          // keywords through the returned collection.
          _validKeyWords = new ReadOnlyCollection<string>(keywordList.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
    /// Returns true only when the base entry was removed and the manager reports that the key is
    /// defined. A setting that exists only in the manager can never be removed this way.
    /// </summary>
    public override bool Remove(string key)
    {
      // Normalization matches TrySetValue, so "Batch Size" removes the entry stored as
      // "batchsize". A true result here leaves the base dictionary untouched.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      string displayName = PropertyManagerInternal.GetSettingText(regex.Replace(key, string.Empty).ToLowerInvariant());
      // SetValue writes documented settings into the base dictionary under their display text, so
      // the display text returned by the manager is the key to remove. When the manager returns
      // none, the caller's key is tried as given.
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      // HasSetting is asked only after the base entry was removed. Nothing here clears the manager
      // slot, so the typed property still returns its value after a successful Remove.
      if (base.Remove(key) && PropertyManagerInternal.HasSetting(key))
      {
        return true;
      } else {
        return false;
      }
    }

    public override bool ContainsKey(string keyword)
    {
      // The keyword goes to the manager as given, without the whitespace stripping that
      // TryGetValue applies. Otherwise the base dictionary is checked, which holds documented
      // settings under their display text; UndocumentedProperties is not consulted.
      if (PropertyManagerInternal.IsSettingDefined(keyword)) {
        return true;
      } else {
        return base.ContainsKey(keyword);
      }
    }

    /// <summary>
    /// Reads the platform name from a "EvdeFenApp" keyword in the raw connection string, and falls
    /// back to "odbc" when there is none. The keyword counts only when the character right after it
    /// is a space or '='. Example: "EvdeFenApp=excel;User=a" yields "excel", and "EvdeFenAppX=1"
    /// yields "odbc". The match is case-sensitive and does not check that the keyword begins an
    /// entry.
    /// </summary>
    private static string GetPlatform(string connString)
    {
      // The default stays when the keyword is absent or not followed by a space or '='.
      // ConnectionString passes the result straight to ConnectionSettingsBase.Create.
      string platform = "odbc";
      // IndexOf(string) without a comparison argument uses culture-sensitive matching and finds
      // only the first occurrence, so a later repeat of the keyword is ignored.
      int appStart = connString.IndexOf("EvdeFenApp");
      int tokenLen = ("EvdeFenApp".Length);
      // The bounds check guards the character read that follows. When the keyword ends the string,
      // as in "...EvdeFenApp", there is nothing to inspect and the default stays.
      if (appStart > -1 && appStart + tokenLen < connString.Length && ((connString[appStart + tokenLen] == ' ') || (connString[appStart + tokenLen] == '='))) {
        // The entry runs to the first ';' after the keyword, or to the end of the string. For
        // "x;EvdeFenApp=json" the entry is "EvdeFenApp=json" and the platform is "json".
        int endIdx = connString.IndexOf(";",appStart);
        string val = string.Empty;
        if(endIdx > -1) {
          val = connString.Substring(appStart,endIdx-appStart);
        } else {
          val = connString.Substring(appStart);
        }
        // Everything after the first '=' becomes the platform, including any spaces around it. A
        // form like "EvdeFenApp =x" therefore yields "x", and "EvdeFenApp = x" yields " x".
        int keyIdx = val.IndexOf("=");
        // At least one character must follow the '='. "EvdeFenApp=" and "EvdeFenApp=;User=a" both
        // leave the default "odbc".
        if (keyIdx > -1 && (keyIdx + 1 < val.Length)) {
          platform = val.Substring(keyIdx + 1);
        }
      }
      return platform;
    }


    /// <summary>
    /// Builds the exception but does not throw it; the indexer throws. The message quotes the
    /// keyword as the caller wrote it, before normalization.
    /// </summary>
    private Exception InvalidKeyword(string keyword)
    {
      return new ArgumentException(NetSuiteConnector.MessageFormatter.Format("Keyword not supported: \'{0}\'", keyword));
    }

    /// <summary>
    /// Shared by every typed setter and by TrySetValue. The key is display text such as "Auth
    /// Scheme".
    /// </summary>
    private void SetValue(string key, object value)
    {
      // Convert.ToString without a culture uses the current culture, so a boolean is stored as
      // "True" or "False". A null value is passed on as null rather than as an empty string.
      base[key] = (value == null) ? (null) : Convert.ToString(value);
      // The second copy uses the normalized form, so "Auth Scheme" becomes "authscheme", and it
      // receives the value object itself rather than its string.
      string internal_key = regex.Replace(key, string.Empty).ToLowerInvariant();
      UserInputProperties.Set(internal_key, value);
    }

    /// <summary>
    /// Lookup order is the manager, then the undocumented list, then the "_persist_" prefix, and
    /// only a key matching none of them returns false. For example, "Fetch Size" becomes
    /// "fetchsize", which is on the list.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      // All whitespace is removed, not only at the ends, and the result is lower-cased
      // invariantly, so "Cache Location " becomes "cachelocation".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // A key the manager knows is answered from its slot, so a documented setting never falls
      // through to UndocumentedProperties.
      if (PropertyManagerInternal.TryGetSetting(key, out value)) {
        return true;
      } else {
        // Listed keys report success even when never set, yielding null. The ConnectionString
        // getter uses ContainsKey on the store instead and skips such keys.
        if (ProviderUndocumentedPropertyList.Contains(key)) {
          if (UndocumentedProperties.ContainsKey(key)) {
            value = UndocumentedProperties[key];
          } else {
            value = null;
          }
          return true;
        } else if (key.StartsWith("_persist_")) {
          // A "_persist_" key reports success and returns its stored value, or null when none
          // was stored.
          if (UndocumentedProperties.TryGetValue(key, out string stored)) {
            value = stored;
          }
          return true;
        } else {
          // Any other key is unknown, and the indexer getter turns this false into the
          // InvalidKeyword exception.
          return false;
        }
      }
    }

    /// <summary>
    /// Keys arrive here only in normalized form, from TrySetValue, so lookups must use the
    /// whitespace-free, lower-case form.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    { 
      get
      {
        if(_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Created on first use, so after Clear it stays null until the next SetValue or read recreates
    /// it empty.
    /// </summary>
    internal NetSuiteConnector.ConnectionStringDictionary UserInputProperties
    {
      get
      {
        if (_userInputProperties == null) {
          _userInputProperties = new NetSuiteConnector.ConnectionStringDictionary();
        }
        return _userInputProperties;
      }
    }

    /// <summary>
    /// Built on first use and not reset by Clear; nothing in this class changes its contents.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList 
    { 
      get 
      {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Every entry is already whitespace-free and lower-case, matching the normalized keys it is
    /// compared against. List.Contains compares ordinally and case-sensitively, so an entry written
    /// with upper case would never match. The order here is the output order in ConnectionString.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {"allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendcreatedatfilter", "appendzerosuffixtodecimal", "batchsize", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "columnsizes", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "countwarningsaserrors", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultaggregatesize", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disablemandatorycustomfieldvalidation", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablemultithreadselect", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "hidesynctables", "identifierquotestring", "ignorereadonly", "ignoretypeerrors", "ignoretypes", "includecustomtransactiontables", "includeparentcolumnsonchild", "includesynonyms", "internalidcolumnsize", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "labelbypass", "logoutunknownsessions", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "oauthsignmethod", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pushexactnetsuitexml", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "selectmethod", "serialization.format", "sessiondirectory", "sessionfile", "sessionlastmodifiedtimeout", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "triggerworkflows", "uid", "url", "useaggregatepostfix", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "usesandbox", "useselectcolumns", "usesessions", "validatestoredprocedureparameters", "webservertimeout", "writemetadatafiles"});
    }
    /// <summary>
    /// Matches runs of any whitespace, and replacing them with an empty string folds "Auth  Scheme"
    /// and "AuthScheme" to the same key. As a static field, it is one pattern shared by all
    /// builders.
    /// </summary>
    private static Regex regex = new Regex(@"\s+");

    /// <summary>
    /// Documented keys go to the property manager and then mirror into the base dictionary under
    /// their display text. Listed undocumented keys and "_persist_" keys are kept as strings. Any
    /// other key returns false, and the indexer turns that into an exception.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      // Normalization comes before any lookup, so the undocumented store and the prefix test both
      // see the lower-case form; "_Persist_X" becomes "_persist_x" and is accepted.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      if (PropertyManagerInternal.SetSetting(key, value)) {
        // The manager's display text becomes the base dictionary key, so ConnectionString and
        // Remove find it under the same text a typed setter would use.
        string setting_key = PropertyManagerInternal.GetSettingText(key);
        if(NetSuiteConnector.StringUtil.IsNullOrEmpty(setting_key)) {
          // Without display text there is nothing to mirror, and the call reports failure even
          // though SetSetting returned true.
          return false;
        } else {
          SetValue(setting_key, value);
          return true;
        }
      } else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        // An existing entry is overwritten, so the last assignment wins and the ConnectionString
        // getter writes that key once.
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      } else {
        return false;
      }
    }
  }
}
