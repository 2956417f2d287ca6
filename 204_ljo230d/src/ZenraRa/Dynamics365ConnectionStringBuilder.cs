/*
 * Builds and parses connection strings for a Dynamics 365 data provider while keeping three stores
 * in step. The first is a ConnectionPropertyManager that the typed properties read from and write
 * to. The second is the base DbConnectionStringBuilder dictionary, keyed by display names such as
 * "Batch Size". The third is a dictionary of extra lowercase keys that accepts only names from a
 * fixed list or names with a "_persist_" prefix. Keys from callers are normalized by removing
 * whitespace and lowercasing, so "Batch Size", "batchsize" and "BATCH SIZE" reach the same entry.
 * Assigning ConnectionString first chooses a manager from the platform pair in the text, then
 * hands the re-composed text to the base class, which calls back into Clear and the indexer here;
 * reading it rebuilds the text from the manager's keys followed by the stored extra keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using DataProvider.Metadata;

namespace ZenraRa {

/// <summary>
/// DefaultProperty only tells designers such as a property grid which property to select first. It
/// assigns no value and has no effect on what ConnectionString produces.
/// </summary>
[DefaultProperty("AuthScheme")]
[TypeConverter(typeof(Dynamics365ConnectionStringBuilderPropertySorter))]
public class Dynamics365ConnectionStringBuilder : DbConnectionStringBuilder {
  /// <summary>
  /// Chaining to the string constructor with "" runs the setter's empty branch. That branch does
  /// not touch the manager field, so the manager is created later by PropertyManagerInternal, with
  /// a null platform, the first time anything asks for it.
  /// </summary>
  public Dynamics365ConnectionStringBuilder() : this("") {}

  /// <summary>
  /// Reassigned by the ConnectionString setter from the platform found in the text, and otherwise
  /// filled on first use by PropertyManagerInternal. Every typed property goes through whatever
  /// object this field holds at the time of the call.
  /// </summary>
  private ConnectionPropertyManager _platPropertyManager;
  /// <summary>
  /// Holds the keys the manager does not take: names on ProviderUndocumentedPropertyList and any
  /// "_persist_" key. Keys are stored already normalized and values as strings. Clear sets the
  /// field to null and the accessor recreates it empty.
  /// </summary>
  private Dictionary<string,string> _undocumentedProperties;
  /// <summary>
  /// Receives a normalized key and the caller's original object for every value written through
  /// SetValue. Clear resets it to null, and UserInputProperties recreates it on demand.
  /// </summary>
  private UserInputStore _userInputProperties;
  /// <summary>
  /// Cached copy of the fixed extra-key list, built on first use. Unlike the two stores above,
  /// Clear leaves it in place, since it holds names and no values.
  /// </summary>
  private List<string> _providerUndocumentedPropertyList;

  #region Private Static Fields
  /// <summary>
  /// Matches runs of any whitespace, so normalization turns "OAuth JWT Cert" into "OAuthJWTCert"
  /// before lowercasing it to "oauthjwtcert". Punctuation is kept, so "serialization.format" passes
  /// through with its dot.
  /// </summary>
  static private Regex regex = new Regex(@"\s+");

  /// <summary>
  /// Filled once by the Keys getter and returned unchanged by every later call, including calls
  /// after Clear.
  /// </summary>
  private ReadOnlyCollection<string> _validKeyWords = null;
  private System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;
  #endregion


  /// <summary>
  /// Assigns through this class's ConnectionString rather than the base one, so the platform is
  /// detected and the pairs are re-composed before the base class parses them. Field initializers
  /// have run by this point, so the cached fields start at null.
  /// </summary>
  public Dynamics365ConnectionStringBuilder(string connString ) {
    ConnectionString = connString;
  }

  /// <summary>
  /// Browsable(false) keeps this accessor out of property grids, so only the documented settings
  /// appear there.
  /// </summary>
  [Browsable(false)]
  internal ConnectionPropertyManager PropertyManagerInternal {
    get { 
      // Lazy creation with a null platform covers builders that never received a non-empty
      // connection string. Otherwise the ConnectionString setter has already filled the field
      // before any property or keyword call needs it.
      if ( _platPropertyManager == null ) {
        _platPropertyManager = ConnectionPropertyManager.I(null);
      }
      return _platPropertyManager;
    }
  }

  /// <summary>
  /// Hides rather than overrides the base property, so code holding a DbConnectionStringBuilder
  /// reference reaches base.ConnectionString instead. That path skips both the platform detection
  /// and the rebuilt output defined here.
  /// </summary>
  public new string ConnectionString {
    get {
      XmlDataProvider.ConnectionStringComposer sb_ = new XmlDataProvider.ConnectionStringComposer();
      // Output follows the order of Keys, not the order in which values were set. A key is written
      // only if the base store reports it through ShouldSerialize and TryGetValue finds it, so a
      // setting never mirrored into the base store is left out even though its property getter
      // still returns a value.
      foreach ( string key_ in Keys ) {
        string keyLower_ = key_.ToLowerInvariant();
        object value_;
        if ( ShouldSerialize(keyLower_) && TryGetValue(keyLower_, out value_) ) {
          // The value is read again through the indexer rather than from the out variable. It is
          // formatted with the invariant culture, so an int 1000 becomes "1000" and a bool becomes
          // "True" whatever the machine locale; a null value is appended as null.
          sb_.Append(keyLower_, this[keyLower_] == null ? null : Convert.ToString(this[keyLower_], CultureInfo.InvariantCulture));
        }
      }
      // Extra keys come after all manager keys, in fixed-list order, and only when a value was
      // stored. "_persist_" keys are never on that list, so they can be set and read but are never
      // written out here.
      foreach ( string key_ in ProviderUndocumentedPropertyList) {
        string keyLower_ = key_.ToLowerInvariant();
        if ( UndocumentedProperties.ContainsKey(keyLower_) ) {
          sb_.Append(keyLower_, UndocumentedProperties[keyLower_]);
        }
      }
      return sb_.GetConnectionString();
    }
    set {
      // Null and "" both take the else branch. The manager is not replaced there, and the base
      // assignment only empties the builder.
      if ( !String.IsNullOrEmpty(value) ) {
        // The manager is swapped before the base assignment below. The base setter clears the
        // builder and sends each parsed pair through this class's Clear and indexer, and those
        // calls must reach the manager chosen for the new platform. A string with no platform
        // pair, such as "Timeout=5", selects "odbc".
        _platPropertyManager = ConnectionPropertyManager.I(GetPlatform(value));
        XmlDataProvider.ConnectionStringReader parser_ = new XmlDataProvider.ConnectionStringReader(value);
        XmlDataProvider.ConnectionStringComposer sb_ = new XmlDataProvider.ConnectionStringComposer();
        XmlDataProvider.ConnectionStringPair value_;
        // Each pair from the reader is appended again in order, so the base class receives text
        // produced by the same composer the getter uses, not the caller's raw string. Any pair
        // whose key the indexer rejects ends the assignment with an ArgumentException.
        while ( null != ( value_ = parser_.GetNextPair() ) ) {
          sb_.Append(value_.Left, value_.Right);
        }
        base.ConnectionString = sb_.GetConnectionString();
      } else {
        base.ConnectionString = value;
      }
    }
  }

  /// <summary>
  /// Every documented setting has this shape. The getter returns the manager's member, and the
  /// setter writes the manager first and then calls SetValue with the display name, which mirrors
  /// the value into the base store and the user-input store. Writing a property directly bypasses
  /// TrySetValue, so neither the display-name lookup nor the extra-key branch takes part.
  /// </summary>
  [Category("Authentication")]
  [DefaultValue("")]
  [Description("Identifies the FinOpsOnPremise ADFS Server to be used for authentication. To find this server name, enter echo %logonserver% at the command prompt.")]
  [DisplayName("ADFS Server")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string ADFSServer {
    get { var pm = PropertyManagerInternal; return pm.A;}
    set { var pm = PropertyManagerInternal; pm.A = value; SetValue("ADFS Server", value);}
  }

  /// <summary>
  /// For a bool, SetValue stores Convert.ToString of the boxed value, so true is kept as "True" in
  /// the base store. The getter still returns the bool held by the manager.
  /// </summary>
  [DisplayName("Allow Duplicate Records")]
  [Description("Notes whether or not the driver will permit the adding of duplicate records during INSERT operations.  To create the record (or update it if a duplicate is found), set this to true.  To avoid adding duplicate records, set this to false.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(true)]
  [Category("")]
  public bool AllowDuplicateRecords {
    get { var pm = PropertyManagerInternal; return pm.mk;}
    set { var pm = PropertyManagerInternal; pm.mk = value; SetValue("Allow Duplicate Records", value);}
  }

  /// <summary>
  /// DefaultValue is designer metadata only, used for resetting values and for marking non-default
  /// entries in a grid. "9.2" is never assigned here, so an unset builder returns whatever the
  /// manager holds.
  /// </summary>
  [Description("Identifies the API version being used. Keep this setting up to date to ensure that the full range of available API features are accessed during authentication.")]
  [DefaultValue("9.2")]
  [DisplayName("Api Version")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("Authentication")]
  public string ApiVersion {
    get { var pm = PropertyManagerInternal; return pm.U;}
    set { var pm = PropertyManagerInternal; pm.U = value; SetValue("Api Version", value);}
  }

  /// <summary>
  /// This is the DefaultProperty named on the class. Its allowed names are listed in the
  /// CandidateValue attribute, but the setter itself does not check against them; any string goes
  /// on to the manager and to SetValue.
  /// </summary>
  [DisplayName("Auth Scheme")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the type of authentication to use when connecting to Microsoft Dynamics 365. If this property is left blank, the default authentication is used.")]
  [CandidateValue("AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert")]
  [DefaultValue("AzureAD")]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  [Category("Authentication")]
  public string AuthScheme {
    get { var pm = PropertyManagerInternal; return pm.ms;}
    set { var pm = PropertyManagerInternal; pm.ms = value; SetValue("Auth Scheme", value);}
  }

  /// <summary>
  /// RefreshProperties.All, present on every setting, makes a property grid query all properties
  /// again after this one changes. Each getter then reads fresh from the manager.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("Caching")]
  [DefaultValue(false)]
  [DisplayName("Auto Cache")]
  [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
  public bool AutoCache {
    get { var pm = PropertyManagerInternal; return pm.b;}
    set { var pm = PropertyManagerInternal; pm.b = value; SetValue("Auto Cache", value);}
  }

  /// <summary>
  /// Both "Azure Environment" and "AZUREENVIRONMENT" arrive at the manager as the same string,
  /// "azureenvironment", because TryGetValue and TrySetValue normalize before any lookup.
  /// </summary>
  [Category("Azure Authentication")]
  [DisplayName("Azure Environment")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
  [Description("Specifies the Azure network environment to which you will connect. Must be the same network to which your Azure account was added.")]
  [DefaultValue("GLOBAL")]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  public string AzureEnvironment {
    get { var pm = PropertyManagerInternal; return pm.mt;}
    set { var pm = PropertyManagerInternal; pm.mt = value; SetValue("Azure Environment", value);}
  }

  [Category("Azure Authentication")]
  [DisplayName("Azure Tenant")]
  [MyBrowsable]
  [DefaultValue("")]
  [Description("Identifies the Microsoft Dynamics 365 tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string AzureTenant {
    get { var pm = PropertyManagerInternal; return pm.C;}
    set { var pm = PropertyManagerInternal; pm.C = value; SetValue("Azure Tenant", value);}
  }

  /// <summary>
  /// For an int, SetValue stores the current-culture text in the base store, while ConnectionString
  /// later formats the manager's value with the invariant culture. For a value like 1000 both give
  /// "1000".
  /// </summary>
  [DisplayName("Batch Size")]
  [DefaultValue(1000)]
  [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
  [Category("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public int BatchSize {
    get { var pm = PropertyManagerInternal; return pm.K;}
    set { var pm = PropertyManagerInternal; pm.K = value; SetValue("Batch Size", value);}
  }

  /// <summary>
  /// The comma-separated list is kept as one string; this builder neither splits nor checks it.
  /// </summary>
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Browsable Schemas")]
  [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
  [Category("Schema")]
  public string BrowsableSchemas {
    get { var pm = PropertyManagerInternal; return pm.my;}
    set { var pm = PropertyManagerInternal; pm.my = value; SetValue("Browsable Schemas", value);}
  }

  /// <summary>
  /// A nested connection string is kept as a single value. How it is quoted when ConnectionString
  /// is rebuilt depends on the composer, not on this property.
  /// </summary>
  [Description("The connection string for the specified cache database.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("Caching")]
  [DefaultValue("")]
  [DisplayName("Cache Connection")]
  public string CacheConnection {
    get { var pm = PropertyManagerInternal; return pm.W;}
    set { var pm = PropertyManagerInternal; pm.W = value; SetValue("Cache Connection", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("Caching")]
  [DisplayName("Cache Driver")]
  [DefaultValue("")]
  [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
  public string CacheDriver {
    get { var pm = PropertyManagerInternal; return pm.S;}
    set { var pm = PropertyManagerInternal; pm.S = value; SetValue("Cache Driver", value);}
  }

  /// <summary>
  /// The %APPDATA% in the default is plain text; nothing in this builder expands environment
  /// variables. The Editor attribute only supplies a folder picker in designers.
  /// </summary>
  [DefaultValue("%APPDATA%\\EvdeFen\\Dynamics365 Data Provider")]
  [Category("Caching")]
  [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the path to the cache when caching to a file.")]
  [DisplayName("Cache Location")]
  public string CacheLocation {
    get { var pm = PropertyManagerInternal; return pm.X;}
    set { var pm = PropertyManagerInternal; pm.X = value; SetValue("Cache Location", value);}
  }

  [DisplayName("Cache Metadata")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(false)]
  [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
  [Category("Caching")]
  public bool CacheMetadata {
    get { var pm = PropertyManagerInternal; return pm.og;}
    set { var pm = PropertyManagerInternal; pm.og = value; SetValue("Cache Metadata", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
  [Category("Caching")]
  [DisplayName("Cache Provider")]
  [DefaultValue("")]
  public string CacheProvider {
    get { var pm = PropertyManagerInternal; return pm.J;}
    set { var pm = PropertyManagerInternal; pm.J = value; SetValue("Cache Provider", value);}
  }

  [DisplayName("Cache Tolerance")]
  [DefaultValue(600)]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
  [Category("Caching")]
  public int CacheTolerance {
    get { var pm = PropertyManagerInternal; return pm.qi;}
    set { var pm = PropertyManagerInternal; pm.qi = value; SetValue("Cache Tolerance", value);}
  }

  [Category("OAuth")]
  [DisplayName("Callback URL")]
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("The URL users return to after authenticating to Microsoft Dynamics 365 via OAuth.")]
  public string CallbackURL {
    get { var pm = PropertyManagerInternal; return pm.qy;}
    set { var pm = PropertyManagerInternal; pm.qy = value; SetValue("Callback URL", value);}
  }

  [Description("Specifies whether batch requests should continue after encountering an error. (OData 4.0 and higher only.).")]
  [Category("")]
  [DisplayName("Continue On Error")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(false)]
  public bool ContinueOnError {
    get { var pm = PropertyManagerInternal; return pm.l;}
    set { var pm = PropertyManagerInternal; pm.l = value; SetValue("Continue On Error", value);}
  }

  [Category("")]
  [Description("Specifies whether data should be pulled only the user's default company, or for all companies. (FinOpsOnline, FinOpsOnPremise, or HumanResources only.).")]
  [DefaultValue(false)]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Cross Company")]
  public bool CrossCompany {
    get { var pm = PropertyManagerInternal; return pm.N;}
    set { var pm = PropertyManagerInternal; pm.N = value; SetValue("Cross Company", value);}
  }

  [DisplayName("Custom Url Params")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("")]
  [Description("A string of custom URL parameters to be included with the HTTP request, in the form field1=value1&field2=value2&field3=value3.")]
  public string CustomUrlParams {
    get { var pm = PropertyManagerInternal; return pm.Q;}
    set { var pm = PropertyManagerInternal; pm.Q = value; SetValue("Custom Url Params", value);}
  }

  [DisplayName("Default Domain")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("")]
  [Description("This property is used for the Oracle Database Gateway for ODBC.")]
  [DefaultValue("")]
  public string DefaultDomain {
    get { var pm = PropertyManagerInternal; return pm.m;}
    set { var pm = PropertyManagerInternal; pm.m = value; SetValue("Default Domain", value);}
  }

  [DisplayName("Edition")]
  [Category("Authentication")]
  [CandidateValue("CustomerService,FieldService,FinOpsOnline,FinOpsOnPremise,HumanResources,Marketing,ProjectOperations,Sales,Commerce")]
  [DefaultValue("FinOpsOnline")]
  [Description("Specifies the Microsoft Dynamics 365 edition in use. If not specified, the default (FinOpsOnline) is assumed.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [MyBrowsable]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  public string Edition {
    get { var pm = PropertyManagerInternal; return pm.g;}
    set { var pm = PropertyManagerInternal; pm.g = value; SetValue("Edition", value);}
  }

  [DisplayName("Enable Atomic Batch Operations")]
  [DefaultValue(true)]
  [Description("Specifies whether or not batch Create, Update, and Delete (CUD) operations execute independently (if one request fails, the others in the batch continue to execute) or atomically (if one request fails, the whole batch operation fails).")]
  [Category("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public bool EnableAtomicBatchOperations {
    get { var pm = PropertyManagerInternal; return pm.re;}
    set { var pm = PropertyManagerInternal; pm.re = value; SetValue("Enable Atomic Batch Operations", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(false)]
  [DisplayName("Enable Foreign Key Detection")]
  [Description("Whether to detect the foreign keys in ODBC.")]
  [Category("")]
  public bool EnableForeignKeyDetection {
    get { var pm = PropertyManagerInternal; return pm.V;}
    set { var pm = PropertyManagerInternal; pm.V = value; SetValue("Enable Foreign Key Detection", value);}
  }

  /// <summary>
  /// PasswordPropertyText only masks the text in a property grid. The value is stored, and written
  /// by ConnectionString, like any other set string.
  /// </summary>
  [Category("Firewall")]
  [DefaultValue("")]
  [PasswordPropertyText(true)]
  [DisplayName("Firewall Password")]
  [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string FirewallPassword {
    get { var pm = PropertyManagerInternal; return pm.p;}
    set { var pm = PropertyManagerInternal; pm.p = value; SetValue("Firewall Password", value);}
  }

  /// <summary>
  /// The default of 0 is designer metadata only. The setter does not check the port range, so
  /// negative or oversized values pass unchanged to the manager.
  /// </summary>
  [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
  [DefaultValue(0)]
  [DisplayName("Firewall Port")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("Firewall")]
  public int FirewallPort {
    get { var pm = PropertyManagerInternal; return pm.w;}
    set { var pm = PropertyManagerInternal; pm.w = value; SetValue("Firewall Port", value);}
  }

  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Firewall Server")]
  [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
  [Category("Firewall")]
  public string FirewallServer {
    get { var pm = PropertyManagerInternal; return pm.t;}
    set { var pm = PropertyManagerInternal; pm.t = value; SetValue("Firewall Server", value);}
  }

  /// <summary>
  /// The TypeConverter here, as on the other settings with CandidateValue, is used by designers.
  /// The value stored and returned stays a plain string.
  /// </summary>
  [DisplayName("Firewall Type")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
  [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
  [Category("Firewall")]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  [DefaultValue("NONE")]
  public string FirewallType {
    get { var pm = PropertyManagerInternal; return pm.rg;}
    set { var pm = PropertyManagerInternal; pm.rg = value; SetValue("Firewall Type", value);}
  }

  [DefaultValue("")]
  [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
  [Category("Firewall")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Firewall User")]
  public string FirewallUser {
    get { var pm = PropertyManagerInternal; return pm.rq;}
    set { var pm = PropertyManagerInternal; pm.rq = value; SetValue("Firewall User", value);}
  }

  [Category("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Include Dual Table")]
  [DefaultValue(false)]
  [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
  public bool IncludeDualTable {
    get { var pm = PropertyManagerInternal; return pm.rs;}
    set { var pm = PropertyManagerInternal; pm.rs = value; SetValue("Include Dual Table", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("")]
  [DisplayName("Include Formatted Values")]
  [Description("Specifies whether columns that hold formatted values should be exposed.")]
  [DefaultValue(false)]
  public bool IncludeFormattedValues {
    get { var pm = PropertyManagerInternal; return pm.sh;}
    set { var pm = PropertyManagerInternal; pm.sh = value; SetValue("Include Formatted Values", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(false)]
  [Category("")]
  [DisplayName("Include Look Up Logical Name")]
  [Description("Indicates if the referenced entity name for a LookUp field should be exposed.")]
  public bool IncludeLookUpLogicalName {
    get { var pm = PropertyManagerInternal; return pm.R;}
    set { var pm = PropertyManagerInternal; pm.R = value; SetValue("Include Look Up Logical Name", value);}
  }

  [Description("Specifies whether the column listing should include the primary keys of navigation properties. (JSON responses only).")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Include Navigation Keys")]
  [DefaultValue(false)]
  [Category("")]
  public bool IncludeNavigationKeys {
    get { var pm = PropertyManagerInternal; return pm.sm;}
    set { var pm = PropertyManagerInternal; pm.sm = value; SetValue("Include Navigation Keys", value);}
  }

  [Description("Specifies whether the column listing should include navigation properties.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(false)]
  [Category("")]
  [DisplayName("Include Navigation Properties")]
  public bool IncludeNavigationProperties {
    get { var pm = PropertyManagerInternal; return pm.so;}
    set { var pm = PropertyManagerInternal; pm.so = value; SetValue("Include Navigation Properties", value);}
  }

  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
  [Category("OAuth")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
  [DisplayName("Initiate OAuth")]
  [DefaultValue("GETANDREFRESH")]
  public string InitiateOAuth {
    get { var pm = PropertyManagerInternal; return pm.r;}
    set { var pm = PropertyManagerInternal; pm.r = value; SetValue("Initiate OAuth", value);}
  }

  [DisplayName("Limit Key Size")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("")]
  [DefaultValue(255)]
  [Description("The maximum length of a primary key column.")]
  public int LimitKeySize {
    get { var pm = PropertyManagerInternal; return pm.sr;}
    set { var pm = PropertyManagerInternal; pm.sr = value; SetValue("Limit Key Size", value);}
  }

  [DisplayName("Location")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
  [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
  [DefaultValue("%APPDATA%\\EvdeFen\\Dynamics365 Data Provider\\Schema")]
  [Category("Schema")]
  public string Location {
    get { var pm = PropertyManagerInternal; return pm.sx;}
    set { var pm = PropertyManagerInternal; pm.sx = value; SetValue("Location", value);}
  }

  [Category("Logging")]
  [DisplayName("Logfile")]
  [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
  public string Logfile {
    get { var pm = PropertyManagerInternal; return pm.h;}
    set { var pm = PropertyManagerInternal; pm.h = value; SetValue("Logfile", value);}
  }

  [Category("Logging")]
  [DisplayName("Log Modules")]
  [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  public string LogModules {
    get { var pm = PropertyManagerInternal; return pm.o;}
    set { var pm = PropertyManagerInternal; pm.o = value; SetValue("Log Modules", value);}
  }

  [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
  [DisplayName("Map Bigint To Varchar")]
  [DefaultValue(false)]
  [Category("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public bool MapBigintToVarchar {
    get { var pm = PropertyManagerInternal; return pm.tc;}
    set { var pm = PropertyManagerInternal; pm.tc = value; SetValue("Map Bigint To Varchar", value);}
  }

  [Category("")]
  [DefaultValue(false)]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Map To Int")]
  [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
  public bool MapToInt {
    get { var pm = PropertyManagerInternal; return pm.te;}
    set { var pm = PropertyManagerInternal; pm.te = value; SetValue("Map To Int", value);}
  }

  /// <summary>
  /// Declared as a string although its default "-1" looks numeric. SetValue and ConnectionString
  /// therefore pass it through as text, with no int conversion.
  /// </summary>
  [DisplayName("Map To Long Varchar")]
  [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
  [DefaultValue("-1")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("")]
  public string MapToLongVarchar {
    get { var pm = PropertyManagerInternal; return pm.k;}
    set { var pm = PropertyManagerInternal; pm.k = value; SetValue("Map To Long Varchar", value);}
  }

  [DisplayName("Map To WVarchar")]
  [DefaultValue(true)]
  [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("")]
  public bool MapToWVarchar {
    get { var pm = PropertyManagerInternal; return pm.T;}
    set { var pm = PropertyManagerInternal; pm.T = value; SetValue("Map To WVarchar", value);}
  }

  [Category("")]
  [DisplayName("Maximum Column Size")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(16000)]
  [Description("The maximum column size.")]
  public int MaximumColumnSize {
    get { var pm = PropertyManagerInternal; return pm.tf;}
    set { var pm = PropertyManagerInternal; pm.tf = value; SetValue("Maximum Column Size", value);}
  }

  [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(-1)]
  [DisplayName("Max Log File Count")]
  [Category("Logging")]
  public int MaxLogFileCount {
    get { var pm = PropertyManagerInternal; return pm.tg;}
    set { var pm = PropertyManagerInternal; pm.tg = value; SetValue("Max Log File Count", value);}
  }

  [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
  [Category("Logging")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Max Log File Size")]
  [DefaultValue("100MB")]
  public string MaxLogFileSize {
    get { var pm = PropertyManagerInternal; return pm.th;}
    set { var pm = PropertyManagerInternal; pm.th = value; SetValue("Max Log File Size", value);}
  }

  [DefaultValue(-1)]
  [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
  [Category("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Max Rows")]
  public int MaxRows {
    get { var pm = PropertyManagerInternal; return pm.tj;}
    set { var pm = PropertyManagerInternal; pm.tj = value; SetValue("Max Rows", value);}
  }

  [Category("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the minimum size of an Edm.String column, expressed as a number of characters.  If the column size reported by Microsoft Dynamics 365 has a value lower than this value, the EvdeFen ADO.NET Provider for Microsoft Dynamics 365 overrides the service value with the one defined in the connection string.")]
  [DisplayName("Minimum Column Size")]
  [DefaultValue(0)]
  public int MinimumColumnSize {
    get { var pm = PropertyManagerInternal; return pm.G;}
    set { var pm = PropertyManagerInternal; pm.G = value; SetValue("Minimum Column Size", value);}
  }

  [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
  [Category("OAuth")]
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("OAuth Access Token")]
  public string OAuthAccessToken {
    get { var pm = PropertyManagerInternal; return pm.tl;}
    set { var pm = PropertyManagerInternal; pm.tl = value; SetValue("OAuth Access Token", value);}
  }

  [DefaultValue("")]
  [DisplayName("OAuth Client Id")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("OAuth")]
  [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
  public string OAuthClientId {
    get { var pm = PropertyManagerInternal; return pm.z;}
    set { var pm = PropertyManagerInternal; pm.z = value; SetValue("OAuth Client Id", value);}
  }

  [DisplayName("OAuth Client Secret")]
  [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("OAuth")]
  public string OAuthClientSecret {
    get { var pm = PropertyManagerInternal; return pm.UA;}
    set { var pm = PropertyManagerInternal; pm.UA = value; SetValue("OAuth Client Secret", value);}
  }

  [Category("OAuth")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
  [DefaultValue("")]
  [DisplayName("OAuth Expires In")]
  public string OAuthExpiresIn {
    get { var pm = PropertyManagerInternal; return pm.UU;}
    set { var pm = PropertyManagerInternal; pm.UU = value; SetValue("OAuth Expires In", value);}
  }

  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  [DefaultValue("CODE")]
  [CandidateValue("CODE,CLIENT,PASSWORD")]
  [Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("OAuth")]
  [DisplayName("OAuth Grant Type")]
  public string OAuthGrantType {
    get { var pm = PropertyManagerInternal; return pm.Uf;}
    set { var pm = PropertyManagerInternal; pm.Uf = value; SetValue("OAuth Grant Type", value);}
  }

  /// <summary>
  /// MultilineStringEditor lets designers enter several lines of text. The line breaks become part
  /// of the stored string and reach the composer as is.
  /// </summary>
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("JWT OAuth")]
  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DisplayName("OAuth JWT Cert")]
  [Description("The JWT Certificate store.")]
  public string OAuthJWTCert {
    get { var pm = PropertyManagerInternal; return pm.Uv;}
    set { var pm = PropertyManagerInternal; pm.Uv = value; SetValue("OAuth JWT Cert", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("JWT OAuth")]
  [PasswordPropertyText(true)]
  [Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
  [DisplayName("OAuth JWT Cert Password")]
  public string OAuthJWTCertPassword {
    get { var pm = PropertyManagerInternal; return pm.UC;}
    set { var pm = PropertyManagerInternal; pm.UC = value; SetValue("OAuth JWT Cert Password", value);}
  }

  [Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
  [Category("JWT OAuth")]
  [DisplayName("OAuth JWT Cert Subject")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("*")]
  public string OAuthJWTCertSubject {
    get { var pm = PropertyManagerInternal; return pm.Ub;}
    set { var pm = PropertyManagerInternal; pm.Ub = value; SetValue("OAuth JWT Cert Subject", value);}
  }

  [DisplayName("OAuth JWT Cert Type")]
  [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
  [Description("The type of key store containing the JWT Certificate.")]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("JWT OAuth")]
  [DefaultValue("USER")]
  public string OAuthJWTCertType {
    get { var pm = PropertyManagerInternal; return pm.UW;}
    set { var pm = PropertyManagerInternal; pm.UW = value; SetValue("OAuth JWT Cert Type", value);}
  }

  [Category("JWT OAuth")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("OAuth JWT Issuer")]
  [DefaultValue("")]
  [Description("The issuer of the Java Web Token.")]
  public string OAuthJWTIssuer {
    get { var pm = PropertyManagerInternal; return pm.US;}
    set { var pm = PropertyManagerInternal; pm.US = value; SetValue("OAuth JWT Issuer", value);}
  }

  [DisplayName("OAuth JWT Subject")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("JWT OAuth")]
  [Description("The user subject for which the application is requesting delegated access.")]
  public string OAuthJWTSubject {
    get { var pm = PropertyManagerInternal; return pm.UX;}
    set { var pm = PropertyManagerInternal; pm.UX = value; SetValue("OAuth JWT Subject", value);}
  }

  [DisplayName("OAuth Refresh Token")]
  [Category("OAuth")]
  [Description("Gets and refreshes the currently-active OAuth Access Token.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  public string OAuthRefreshToken {
    get { var pm = PropertyManagerInternal; return pm.UJ;}
    set { var pm = PropertyManagerInternal; pm.UJ = value; SetValue("OAuth Refresh Token", value);}
  }

  /// <summary>
  /// The %DSN% placeholder in the default is not substituted by this builder.
  /// </summary>
  [DefaultValue("registry://%DSN%")]
  [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
  [Category("OAuth")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("OAuth Settings Location")]
  [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
  public string OAuthSettingsLocation {
    get { var pm = PropertyManagerInternal; return pm.UL;}
    set { var pm = PropertyManagerInternal; pm.UL = value; SetValue("OAuth Settings Location", value);}
  }

  [DisplayName("OAuth Token Timestamp")]
  [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
  [DefaultValue("")]
  [Category("OAuth")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string OAuthTokenTimestamp {
    get { var pm = PropertyManagerInternal; return pm.UQ;}
    set { var pm = PropertyManagerInternal; pm.UQ = value; SetValue("OAuth Token Timestamp", value);}
  }

  [DisplayName("OAuth Verifier")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
  [DefaultValue("")]
  [Category("OAuth")]
  public string OAuthVerifier {
    get { var pm = PropertyManagerInternal; return pm.Um;}
    set { var pm = PropertyManagerInternal; pm.Um = value; SetValue("OAuth Verifier", value);}
  }

  [DefaultValue(false)]
  [DisplayName("Offline")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Get the data from the specified cache database instead of live Microsoft Dynamics 365 data.")]
  [Category("Caching")]
  public bool Offline {
    get { var pm = PropertyManagerInternal; return pm.tm;}
    set { var pm = PropertyManagerInternal; pm.tm = value; SetValue("Offline", value);}
  }

  [Category("Authentication")]
  [MyBrowsable]
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("The URL to your Dynamics 365 organization, sometimes referred to as the resource. To find the correct URL for your Microsoft Dynamics 365 instance, search the Web Services page.")]
  [DisplayName("Organization URL")]
  public string OrganizationURL {
    get { var pm = PropertyManagerInternal; return pm.Ug;}
    set { var pm = PropertyManagerInternal; pm.Ug = value; SetValue("Organization URL", value);}
  }

  /// <summary>
  /// The display name has no spaces, so its normalized key is simply "other". Its
  /// semicolon-separated content is one value here and is not split into separate keys.
  /// </summary>
  [DisplayName("Other")]
  [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("")]
  public string Other {
    get { var pm = PropertyManagerInternal; return pm.Up;}
    set { var pm = PropertyManagerInternal; pm.Up = value; SetValue("Other", value);}
  }

  /// <summary>
  /// The display name has no space, so "Page Size" in a connection string also normalizes to
  /// "pagesize" and reaches the same manager entry.
  /// </summary>
  [DefaultValue(5000)]
  [Category("")]
  [DisplayName("Pagesize")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the maximum number of results to return from Microsoft Dynamics 365, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
  public int Pagesize {
    get { var pm = PropertyManagerInternal; return pm.tp;}
    set { var pm = PropertyManagerInternal; pm.tp = value; SetValue("Pagesize", value);}
  }

  [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
  [Category("Proxy")]
  [DefaultValue("BASIC")]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Proxy Auth Scheme")]
  public string ProxyAuthScheme {
    get { var pm = PropertyManagerInternal; return pm.Ut;}
    set { var pm = PropertyManagerInternal; pm.Ut = value; SetValue("Proxy Auth Scheme", value);}
  }

  [DisplayName("Proxy Auto Detect")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
  [Category("Proxy")]
  [DefaultValue(true)]
  public bool ProxyAutoDetect {
    get { var pm = PropertyManagerInternal; return pm.ts;}
    set { var pm = PropertyManagerInternal; pm.ts = value; SetValue("Proxy Auto Detect", value);}
  }

  [Category("Proxy")]
  [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Proxy Exceptions")]
  public string ProxyExceptions {
    get { var pm = PropertyManagerInternal; return pm.Ue;}
    set { var pm = PropertyManagerInternal; pm.Ue = value; SetValue("Proxy Exceptions", value);}
  }

  [Category("Proxy")]
  [PasswordPropertyText(true)]
  [Description("The password associated with the user specified in the ProxyUser connection property.")]
  [DisplayName("Proxy Password")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue("")]
  public string ProxyPassword {
    get { var pm = PropertyManagerInternal; return pm.UI;}
    set { var pm = PropertyManagerInternal; pm.UI = value; SetValue("Proxy Password", value);}
  }

  [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
  [DisplayName("Proxy Port")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Category("Proxy")]
  [DefaultValue(80)]
  public int ProxyPort {
    get { var pm = PropertyManagerInternal; return pm.tv;}
    set { var pm = PropertyManagerInternal; pm.tv = value; SetValue("Proxy Port", value);}
  }

  [DefaultValue("")]
  [Category("Proxy")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
  [DisplayName("Proxy Server")]
  public string ProxyServer {
    get { var pm = PropertyManagerInternal; return pm.Ur;}
    set { var pm = PropertyManagerInternal; pm.Ur = value; SetValue("Proxy Server", value);}
  }

  [DefaultValue("AUTO")]
  [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
  [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Proxy SSL Type")]
  [Category("Proxy")]
  [TypeConverter(typeof(Dynamics365ConnectionStringBuilderConverter))]
  public string ProxySSLType {
    get { var pm = PropertyManagerInternal; return pm.Ud;}
    set { var pm = PropertyManagerInternal; pm.Ud = value; SetValue("Proxy SSL Type", value);}
  }

  [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
  [DisplayName("Proxy User")]
  [DefaultValue("")]
  [Category("Proxy")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string ProxyUser {
    get { var pm = PropertyManagerInternal; return pm.Uh;}
    set { var pm = PropertyManagerInternal; pm.Uh = value; SetValue("Proxy User", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
  [DefaultValue("")]
  [Category("")]
  [DisplayName("Pseudo Columns")]
  public string PseudoColumns {
    get { var pm = PropertyManagerInternal; return pm.Uo;}
    set { var pm = PropertyManagerInternal; pm.Uo = value; SetValue("Pseudo Columns", value);}
  }

  [DefaultValue(false)]
  [Category("")]
  [Description("Toggles read-only access to Microsoft Dynamics 365 from the provider.")]
  [DisplayName("Readonly")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public bool Readonly {
    get { var pm = PropertyManagerInternal; return pm.tw;}
    set { var pm = PropertyManagerInternal; pm.tw = value; SetValue("Readonly", value);}
  }

  /// <summary>
  /// The all-caps display name lowercases to "rtk", the key that TryGetValue and TrySetValue hand
  /// to the manager.
  /// </summary>
  [DefaultValue("")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
  [Category("")]
  [DisplayName("RTK")]
  public string RTK {
    get { var pm = PropertyManagerInternal; return pm.Uk;}
    set { var pm = PropertyManagerInternal; pm.Uk = value; SetValue("RTK", value);}
  }

  [DefaultValue("")]
  [Category("SSL")]
  [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DisplayName("SSL Server Cert")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string SSLServerCert {
    get { var pm = PropertyManagerInternal; return pm.UN;}
    set { var pm = PropertyManagerInternal; pm.UN = value; SetValue("SSL Server Cert", value);}
  }

  [Category("Schema")]
  [DisplayName("Tables")]
  [DefaultValue("")]
  [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string Tables {
    get { var pm = PropertyManagerInternal; return pm.UY;}
    set { var pm = PropertyManagerInternal; pm.UY = value; SetValue("Tables", value);}
  }

  [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
  [Category("")]
  [DisplayName("Timeout")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(60)]
  public int Timeout {
    get { var pm = PropertyManagerInternal; return pm.tx;}
    set { var pm = PropertyManagerInternal; pm.tx = value; SetValue("Timeout", value);}
  }

  [DisplayName("Upper Case Identifiers")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DefaultValue(false)]
  [Category("")]
  [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
  public bool UpperCaseIdentifiers {
    get { var pm = PropertyManagerInternal; return pm.x;}
    set { var pm = PropertyManagerInternal; pm.x = value; SetValue("Upper Case Identifiers", value);}
  }

  [Category("")]
  [DisplayName("Use Client Side Paging")]
  [DefaultValue(false)]
  [Description("Specifies whether or not Microsoft Dynamics 365 should return data using client-side paging, if your source supports it. If set to false, Microsoft Dynamics 365 uses server-side paging.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public bool UseClientSidePaging {
    get { var pm = PropertyManagerInternal; return pm.q;}
    set { var pm = PropertyManagerInternal; pm.q = value; SetValue("Use Client Side Paging", value);}
  }

  [Description("Indicates whether or not stored procedures should be listed dynamically.")]
  [DisplayName("Use Dynamic Stored Procedures")]
  [Category("")]
  [DefaultValue(false)]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public bool UseDynamicStoredProcedures {
    get { var pm = PropertyManagerInternal; return pm.tz;}
    set { var pm = PropertyManagerInternal; pm.tz = value; SetValue("Use Dynamic Stored Procedures", value);}
  }

  [RefreshPropertiesAttribute(RefreshProperties.All)]
  [DisplayName("Use Entity Definitions")]
  [DefaultValue(false)]
  [Description("Specifies that queries should use entity definition metadata endpoints, rather than the standard $metadata endpoint.")]
  [Category("")]
  public bool UseEntityDefinitions {
    get { var pm = PropertyManagerInternal; return pm.ud;}
    set { var pm = PropertyManagerInternal; pm.ud = value; SetValue("Use Entity Definitions", value);}
  }

  [DefaultValue("")]
  [Category("")]
  [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
  [DisplayName("User Defined Views")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string UserDefinedViews {
    get { var pm = PropertyManagerInternal; return pm.Uz;}
    set { var pm = PropertyManagerInternal; pm.Uz = value; SetValue("User Defined Views", value);}
  }

  /// <summary>
  /// Kept as a string; the 1 to 5 range stated in the description is not checked by this setter.
  /// </summary>
  [DisplayName("Verbosity")]
  [DefaultValue("1")]
  [Category("Logging")]
  [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string Verbosity {
    get { var pm = PropertyManagerInternal; return pm.fA;}
    set { var pm = PropertyManagerInternal; pm.fA = value; SetValue("Verbosity", value);}
  }

  [Category("Schema")]
  [DefaultValue("")]
  [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
  [DisplayName("Views")]
  [RefreshPropertiesAttribute(RefreshProperties.All)]
  public string Views {
    get { var pm = PropertyManagerInternal; return pm.fU;}
    set { var pm = PropertyManagerInternal; pm.fU = value; SetValue("Views", value);}
  }

  /// <summary>
  /// Keys are normalized inside TryGetValue and TrySetValue, so "Batch Size" and "batchsize" are
  /// equivalent here. Unknown keys throw ArgumentException from InvalidKeyword for both reading and
  /// writing, whereas TryGetValue itself just returns false.
  /// </summary>
  public override object this[string key] {
    get {
      object value = null;
      if (TryGetValue(key, out value)) {
        return value;
      } else {
        throw InvalidKeyword(key);
      }
    }
    set {
      // Writing through the indexer does not run the typed property setter. TrySetValue still
      // calls SetValue with the display name, so the base store receives the value either way.
      if (!TrySetValue(key, value)) {
        throw InvalidKeyword(key);
      }
    }
  }

  /// <summary>
  /// Resets every per-instance value store: the base dictionary, the manager through its L call,
  /// and the two lazily built dictionaries. The keyword cache and the extra-key list hold no values
  /// and are kept. The base ConnectionString setter also reaches this override.
  /// </summary>
  public override void Clear() {
    base.Clear();
    PropertyManagerInternal.L();
    // The fields are set to null rather than cleared, so the lazy accessors create new instances.
    // Any reference obtained earlier through UndocumentedProperties keeps its old contents.
    _undocumentedProperties = null;
    _userInputProperties = null;
  }

  public override ICollection Keys {
    get {
      if ( _validKeyWords == null) {
        var keywords_ = PropertyManagerInternal.I();
        // ToArray copies the sequence, so later changes to the object the manager returned do not
        // show in the cached collection.
        _validKeyWords = new ReadOnlyCollection<string>(keywords_.ToArray());
      }
      return _validKeyWords;
    }
  }

  /// <summary>
  /// Tries the extra-key dictionary first with the normalized key, e.g. "Batch Size" becomes
  /// "batchsize". Otherwise the manager's Y call maps the normalized key to a display name, falling
  /// back to the caller's raw key when Y returns null or empty, because the base store is keyed by
  /// the display names SetValue used.
  /// </summary>
  public override bool Remove(string key) {
    if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
      return true;
    }
    string displayName = PropertyManagerInternal.Y(regex.Replace(key, string.Empty).ToLowerInvariant());
    key = string.IsNullOrEmpty(displayName) ? key : displayName;
    // The && short-circuits: when the base store has no entry under that name, the manager's d
    // call is skipped and false is returned. A value that exists only in the manager therefore
    // stays there.
    if ( base.Remove(key) && PropertyManagerInternal.d(key)) {
      return true;
    } else {
      return false;
    }
  }

  /// <summary>
  /// Passes the caller's raw keyword to the manager, without the whitespace removal and lowercasing
  /// used elsewhere, then falls back to the base store, whose keys are display names.
  /// UndocumentedProperties is not consulted, so ContainsKey can return false for a key that
  /// TryGetValue finds.
  /// </summary>
  public override bool ContainsKey(string keyword) {
    if ( PropertyManagerInternal.e(keyword) ) {
      return true;
    } else {
      return base.ContainsKey(keyword);
    }
  }

  /// <summary>
  /// Extracts the value of the "EvdeFenApp" pair, or returns "odbc" if there is none. For example,
  /// "EvdeFenApp=Excel;Timeout=5" gives "Excel". The name must be followed by a space or '=' so
  /// that longer key names are not matched.
  /// </summary>
  private static string GetPlatform(string connString) {
    string platform = "odbc";
    // The search is case-sensitive and examines only the first occurrence of the name. When that
    // first match is followed by another letter, as in a longer key, later matches are not tried
    // and the result stays "odbc".
    int ind = connString.IndexOf("EvdeFenApp");
    int len = ("EvdeFenApp").Length;
    // The bounds check keeps the index just after the name inside the string, so a string that
    // ends with the bare name gives "odbc" instead of throwing. A space is also accepted: with
    // "name =X", the segment's first '=' is found one position later and "X" is still returned.
    if ( ind > -1 && ind + len < connString.Length && (connString[ind + len] == ' ' || connString[ind + len] == '=') ) {
      // The segment runs from the name to the next semicolon, or to the end when there is none.
      // The value is everything after the segment's first '='.
      int semi = connString.IndexOf(";", ind);
      string app = string.Empty;
      if ( semi > -1 ) {
        app = connString.Substring(ind, semi - ind);
      } else {
        app = connString.Substring(ind);
      }
      int eq = app.IndexOf("=");
      // An empty value such as "EvdeFenApp=" keeps "odbc". The value is not trimmed, so
      // "EvdeFenApp= Excel" gives " Excel".
      if ( eq > -1 && eq + 1 < app.Length ) {
        platform = app.Substring(eq + 1);
      }
    }
    return platform;
  }

  /// <summary>
  /// Builds the exception but does not throw it, so each caller writes throw InvalidKeyword(key)
  /// and the stack trace starts at that caller. The keyword is passed as the format argument of the
  /// message.
  /// </summary>
  Exception InvalidKeyword(string keyword) { return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword)); }

  /// <summary>
  /// base[key] calls the base indexer directly; this[key] would route back into TrySetValue. The
  /// display name, such as "Batch Size", is the base-store key and null stays null, while the
  /// user-input store gets the normalized "batchsize" and the original object.
  /// </summary>
  void SetValue(string key, object value) {
    base[key] = value == null ? null : Convert.ToString(value);
    string effectiveKey = regex.Replace(key, string.Empty).ToLowerInvariant();
    UserInputProperties.h(effectiveKey, value);
  }

  /// <summary>
  /// Lookup order is the manager's v call with the normalized key, then the fixed extra-key list,
  /// then the "_persist_" prefix. Listed keys return true even when nothing was stored, with a null
  /// value. Stored entries are never null, because TrySetValue converts null to "" through
  /// Convert.ToString.
  /// </summary>
  public override bool TryGetValue(string key, out object value) {
    key = regex.Replace(key, string.Empty).ToLowerInvariant();
    value = null;

    // The manager is asked first, so a key it accepts is never looked up among the extra keys,
    // even if the same name is also on the list.
    if (PropertyManagerInternal.v(key, out value)) {
      return true;
    }
    if(ProviderUndocumentedPropertyList.Contains(key)) {
      if(UndocumentedProperties.ContainsKey(key)) {
       value = UndocumentedProperties[key];
      } else {
        value = null;
      }
      return true;
    } else {
      // A "_persist_" key that is read is reported as found. Such keys are not on the provider
      // list, so ConnectionString does not write them out.
      if (key.StartsWith("_persist_")) {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      return false;
    }
    
  }
  /// <summary>
  /// Created on first access. The default case-sensitive comparer is enough because this class
  /// lowercases every key before storing it or looking it up.
  /// </summary>
  internal Dictionary<string,string> UndocumentedProperties {
    get {
      if ( _undocumentedProperties == null ) {
        _undocumentedProperties = new Dictionary<string, string> ();
      }
      return _undocumentedProperties;
    }
  }
  /// <summary>
  /// Created by the first SetValue after construction or after Clear.
  /// </summary>
  internal UserInputStore UserInputProperties {
    get {
      if ( _userInputProperties == null ) {
        _userInputProperties = new UserInputStore();
      }
      return _userInputProperties;
    }
  }
  /// <summary>
  /// Built from GetDefaultUndocumentedPropertyList on first use and kept for the whole life of the
  /// builder.
  /// </summary>
  private List<string> ProviderUndocumentedPropertyList {
    get {
      if ( _providerUndocumentedPropertyList == null ) {
        _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
      }
      return _providerUndocumentedPropertyList;
    }
  }
  /// <summary>
  /// Every entry is lowercase with no whitespace so that it matches keys after normalization; an
  /// entry containing a space or capital letter could never match. The list is copied before it is
  /// returned, so each builder owns a separate instance.
  /// </summary>
  private static List<string> GetDefaultUndocumentedPropertyList() {
    var undocumentedPropertyList = new List<string> { "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "bindonnavigations", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enablechangetracking", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "enableuuiddatatype", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includederivedcolumns", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxfilterlength", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "password", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "readonlykeys", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsgetonpkfilter", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "usedisplaynames", "useinternalsecurityapi", "useplatformsslvalidator", "user", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
    return new List<string>(undocumentedPropertyList.ToArray());
  }

  /// <summary>
  /// The manager's d call gets first claim on the normalized key and the raw value. When it
  /// accepts, the Y call supplies the display name under which SetValue mirrors the value into the
  /// base store.
  /// </summary>
  private bool TrySetValue(string key, object value) {
    key = regex.Replace(key, string.Empty).ToLowerInvariant();
    if(PropertyManagerInternal.d(key, value)) {
      var propname = PropertyManagerInternal.Y(key);
      // An empty display name is rejected, which makes the indexer throw.
      // This happens after the manager has already been given the value.
      if ( string.IsNullOrEmpty(propname)) {
        return false;
      }
      // SetValue receives the caller's raw value, not a typed value from the manager, so the base
      // store holds Convert.ToString of whatever was passed.
      SetValue(propname, value);
      return true;
    }
    else {
      // Only listed keys and "_persist_" keys reach the dictionary. Anything else returns false,
      // so the indexer throws and an assignment to ConnectionString containing that key fails.
      // Values are stored through Convert.ToString, so null becomes "" and 5 becomes "5".
      if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        // Both branches leave one entry per key, and a later write to the same key replaces the
        // earlier value.
        if(UndocumentedProperties.ContainsKey(key)) {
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
}
