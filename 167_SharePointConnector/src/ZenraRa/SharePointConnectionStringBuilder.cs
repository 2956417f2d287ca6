/*
 * Builds and parses connection strings for the provider by putting typed, designer-annotated
 * properties on top of DbConnectionStringBuilder. Each typed property reads its value from a
 * lazily created option store. Setting a property writes three places: that store, the base key
 * dictionary under the spaced display name, and a user-input record under the lower-case name with
 * whitespace removed. Setting ConnectionString picks a platform from the raw text, replaces the
 * store for it, and hands a re-composed string to the base parser. Reading ConnectionString walks
 * the store's key list and then appends stored extra names from a fixed list. Keys the store does
 * not know are accepted only if they are on that list or start with _persist_; they are kept as
 * strings in a separate map.
 */
namespace ZenraRa {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Data.Common;
  using System.Globalization;
  using System.Text.RegularExpressions;
  using System.ComponentModel.Design;
  using System.Drawing.Design;

  /// <summary>
  /// DefaultProperty makes AuthScheme the row a property grid selects first. A property grid asks
  /// the class-level type converter for the rows it shows, so that converter, not this class,
  /// decides the list presented in designers.
  /// </summary>
  [DefaultProperty("AuthScheme")]
  [TypeConverter(typeof(SharePointConnectionStringBuilderPropertySorter))]
  public class SharePointConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Option store for the current platform, and the single source every typed getter reads.
    /// PropertyManagerInternal builds it lazily with no platform. It is replaced whenever a
    /// non-empty connection string is assigned. Clear empties it but keeps the object.
    /// </summary>
    private SharePointConnector.OptionStore _platPropertyManager;
    /// <summary>
    /// Values for accepted keys that the option store does not know, kept as strings under
    /// lower-case names with whitespace removed. It stays null until first use through
    /// UndocumentedProperties, and Clear drops it.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Record of every typed-property write. SetValue fills it under the lower-case,
    /// whitespace-free name with the value object as given (not its string form). Clear drops it,
    /// and UserInputProperties recreates it on demand.
    /// </summary>
    private SharePointConnector.UserInputCollection _userInputProperties;
    /// <summary>
    /// Fixed list of extra key names, filled once from GetDefaultUndocumentedPropertyList. It is
    /// not reset by Clear. Its order is the order in which those values are written by the
    /// ConnectionString getter.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// An empty string hits the early return in the ConnectionString setter, so no option store is
    /// built here. The first property access then creates one with a null platform.
    /// </summary>
    public SharePointConnectionStringBuilder() : this("") {
    }

    /// <summary>
    /// Loading goes entirely through the ConnectionString setter. A non-empty string selects the
    /// platform and fills the store; null or empty only passes through the base setter.
    /// </summary>
    public SharePointConnectionStringBuilder(string connString) {
      this.ConnectionString = connString;
    }

    /// <summary>
    /// Browsable(false) keeps the store itself out of property grids. The lazy creation with a null
    /// platform lets typed properties work on a builder that has never been given a connection
    /// string.
    /// </summary>
    [Browsable(false)]
    internal SharePointConnector.OptionStore PropertyManagerInternal {
      get {

        if(_platPropertyManager == null) {
          _platPropertyManager = SharePointConnector.OptionStore.Create(null);
        }
        return _platPropertyManager;
      }
    }
    
    /// <summary>
    /// Declared with 'new', so it hides the base property rather than overriding it. Code that
    /// holds this object through a DbConnectionStringBuilder reference reaches the base
    /// implementation, not this composer-based text.
    /// </summary>
    public new string ConnectionString {
      get {
        // The text is built in two passes: option-store keys first, in Keys order, then extra
        // names in list order. Each pass appends to the same composer, and the composer renders
        // the final string.
        XmlDataProvider.ConnectionStringComposer str = new XmlDataProvider.ConnectionStringComposer();
        foreach (string key in this.Keys) {
          // ToLowerInvariant changes only case. A key containing spaces keeps them for both the
          // base lookup and the emitted name, while TryGetValue removes spaces itself before
          // asking the store.
          string lwrKey = key.ToLowerInvariant();
          object obj;
          // A store key is written only when ShouldSerialize finds it in the base dictionary and
          // TryGetValue also resolves it. The base dictionary is filled through SetValue, so unset
          // options are left out of the output.
          if (ShouldSerialize(lwrKey) && TryGetValue(lwrKey, out obj)) {
            // The value is re-read through the indexer and formatted with the invariant culture.
            // For example, an Int32 600 is written as 600 and a Boolean true as True. A null value
            // is passed on as null, not turned into an empty string.
            str.Append(lwrKey, this[lwrKey] == null ? null : Convert.ToString(this[lwrKey], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        // This walks the fixed list, not the map. Map entries stored under _persist_ names are
        // therefore not written by this getter, and listed names with no stored value are skipped.
        foreach (string key in ProviderUndocumentedPropertyList) {
          string lwrKey = key.ToLowerInvariant();
          // The list and the map both use lower-case, whitespace-free names, so the lowercasing
          // here keeps list entries and map keys comparable.
          if (UndocumentedProperties.ContainsKey(lwrKey)) {
            str.Append(lwrKey, UndocumentedProperties[lwrKey]);
          }
        }

        return str.GetConnectionString();
      }
      set {
        // Null or empty goes straight to the base setter and returns before a platform is read or
        // a new option store is created.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }
        // The previous store object is dropped here, so values it held are not carried into the
        // new one by this setter. The platform must be known before the pairs below can be routed
        // into the store.
        _platPropertyManager = SharePointConnector.OptionStore.Create(GetPlatform(value));
        // The reader splits the raw text into key/value pairs, and the composer writes them back.
        // The base parser therefore receives the composer's rendering of each pair rather than the
        // caller's original text.
        XmlDataProvider.ConnectionStringReader connectionString = new XmlDataProvider.ConnectionStringReader(value);
        XmlDataProvider.ConnectionStringComposer prop = new XmlDataProvider.ConnectionStringComposer();
        XmlDataProvider.ConnectionStringPair entry;
        // The loop stops when GetNextPair returns null. Pairs are appended in input order, and
        // repeated keys are passed on as read, leaving their handling to the composer and the base
        // parser.
        while ((entry = connectionString.GetNextPair()) != null)
          prop.Append(entry.Left, entry.Right);
        // The base setter parses the composed text. In DbConnectionStringBuilder it calls the
        // virtual Clear and then this class's indexer for each pair, which is how every pair
        // reaches TrySetValue and the new store. An unsupported key makes the indexer throw
        // ArgumentException.
        base.ConnectionString = prop.GetConnectionString();
      }
    }

    /// <summary>
    /// RefreshProperties.All makes a grid re-read every property after this one changes, which
    /// matters because other properties' values may depend on the chosen scheme in the store.
    /// DefaultValue("NTLM") is designer metadata for reset and bold display; the getter's result
    /// comes from the store.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Auth Scheme")]
    [DefaultValue("NTLM")]
    [Description("The scheme used for authenticating to SharePoint.")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("AzureAD,AzureServicePrincipalCert,AzurePassword,AzureMSI,PingFederate,ADFS,OneLogin,Okta,SharePointOAuth,NTLM,Basic,OAuth,OAuthJWT,Negotiate,None")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    public String AuthScheme {
      get {
        // The getter never reads the base dictionary, so the option store alone decides what a
        // typed property returns.
        return PropertyManagerInternal.AuthScheme;
      }
      set {
        // The store is written first, then SetValue. If the store throws for a value, neither the
        // base dictionary nor the user-input record is touched. Here the base key is "Auth Scheme"
        // and the user-input key is "authscheme".
        PropertyManagerInternal.AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }

    /// <summary>
    /// A Boolean setter passes through SetValue's Convert.ToString. For example, true is kept as
    /// the text "True" under "Auto Cache" in the base dictionary, while the user-input record
    /// receives the boxed bool under "autocache".
    /// </summary>
    [DisplayName("Auto Cache")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [DefaultValue(false)]
    public Boolean AutoCache {
      get {
        return PropertyManagerInternal.AutoCache;
      }
      set {
        PropertyManagerInternal.AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// Only keys are compacted; values keep their spelling. "Azure Environment" becomes the
    /// user-input key "azureenvironment", and a value such as USGOVT is stored exactly as given.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [Description("The Azure Environment to use when establishing a connection.")]
    [Category("Azure Authentication")]
    [DisplayName("Azure Environment")]
    [DefaultValue("GLOBAL")]
    public String AzureEnvironment {
      get {
        return PropertyManagerInternal.AzureEnvironment;
      }
      set {
        PropertyManagerInternal.AzureEnvironment = value;
        SetValue("Azure Environment", value);
      }
    }

    /// <summary>
    /// The tenant is accepted as free text. No format check on name or ID happens in this class, so
    /// whatever the store accepts is kept.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Identifies the Microsoft SharePoint tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
    [MyBrowsable]
    [Category("Azure Authentication")]
    [DisplayName("Azure Tenant")]
    public String AzureTenant {
      get {
        return PropertyManagerInternal.AzureTenant;
      }
      set {
        PropertyManagerInternal.AzureTenant = value;
        SetValue("Azure Tenant", value);
      }
    }

    /// <summary>
    /// An Int32 setter copies the value into the base dictionary through Convert.ToString with the
    /// current culture, for example 500 becomes "500". The ConnectionString getter instead formats
    /// the store's value with the invariant culture.
    /// </summary>
    [DefaultValue(0)]
    [DisplayName("Batch Size")]
    [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public Int32 BatchSize {
      get {
        return PropertyManagerInternal.BatchSize;
      }
      set {
        PropertyManagerInternal.BatchSize = value;
        SetValue("Batch Size", value);
      }
    }

    /// <summary>
    /// The comma-separated schema list is kept as one string. Nothing in this class splits or
    /// validates the names.
    /// </summary>
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Browsable Schemas")]
    [DefaultValue("")]
    [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    public String BrowsableSchemas {
      get {
        return PropertyManagerInternal.BrowsableSchemas;
      }
      set {
        PropertyManagerInternal.BrowsableSchemas = value;
        SetValue("Browsable Schemas", value);
      }
    }

    /// <summary>
    /// A whole connection string for the cache database is stored as one opaque value. This class
    /// does not parse it, so its inner separators are handled only when the composer renders the
    /// outer string.
    /// </summary>
    [Description("The connection string for the specified cache database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Connection")]
    [Category("Caching")]
    public String CacheConnection {
      get {
        return PropertyManagerInternal.CacheConnection;
      }
      set {
        PropertyManagerInternal.CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// Like the other caching strings, the driver class name is stored verbatim in the store and
    /// mirrored as text in the base dictionary.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Driver")]
    [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public String CacheDriver {
      get {
        return PropertyManagerInternal.CacheDriver;
      }
      set {
        PropertyManagerInternal.CacheDriver = value;
        SetValue("Cache Driver", value);
      }
    }

    /// <summary>
    /// Editor attaches the FolderSelector dialog to this grid row. The %APPDATA% text in the
    /// default is literal designer metadata; this class never expands environment variables.
    /// </summary>
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    [DefaultValue("%APPDATA%\\EvdeFen\\SharePoint Data Provider")]
    [RefreshProperties(RefreshProperties.All)]
    public String CacheLocation {
      get {
        return PropertyManagerInternal.CacheLocation;
      }
      set {
        PropertyManagerInternal.CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// A Boolean copied as "True" or "False" into the base dictionary under "Cache Metadata"; the
    /// user-input key is "cachemetadata".
    /// </summary>
    [DisplayName("Cache Metadata")]
    [Category("Caching")]
    [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean CacheMetadata {
      get {
        return PropertyManagerInternal.CacheMetadata;
      }
      set {
        PropertyManagerInternal.CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// A provider namespace stored as plain text. It is not resolved or loaded by this class.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Provider")]
    [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [Category("Caching")]
    [DefaultValue("")]
    public String CacheProvider {
      get {
        return PropertyManagerInternal.CacheProvider;
      }
      set {
        PropertyManagerInternal.CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// DefaultValue(600) is an int, matching the Int32 property type, so a designer can compare it
    /// with the current value for bold display and reset.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(600)]
    [Category("Caching")]
    [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    [DisplayName("Cache Tolerance")]
    public Int32 CacheTolerance {
      get {
        return PropertyManagerInternal.CacheTolerance;
      }
      set {
        PropertyManagerInternal.CacheTolerance = value;
        SetValue("Cache Tolerance", value);
      }
    }

    /// <summary>
    /// Category("") leaves this row without a named category. The type converter and candidate list
    /// only affect grid editing; the setter itself stores whatever string it receives.
    /// </summary>
    [DefaultValue("Calculated")]
    [Description("The data type to be used for calculated fields. This property applies only to the SOAP schema.")]
    [Category("")]
    [CandidateValue("Calculated,Boolean,Date,DateTime,Double,Integer,String")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Calculated Data Type")]
    public String CalculatedDataType {
      get {
        return PropertyManagerInternal.CalculatedDataType;
      }
      set {
        PropertyManagerInternal.CalculatedDataType = value;
        SetValue("Calculated Data Type", value);
      }
    }

    /// <summary>
    /// The URL is stored verbatim; no validation or normalization happens here.
    /// </summary>
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("The URL users return to after authenticating to Microsoft SharePoint via OAuth.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Callback URL")]
    public String CallbackURL {
      get {
        return PropertyManagerInternal.CallbackURL;
      }
      set {
        PropertyManagerInternal.CallbackURL = value;
        SetValue("Callback URL", value);
      }
    }

    /// <summary>
    /// DefaultValue(true), so in a grid the row appears changed only when set to false. The
    /// user-input key is "continueonerror".
    /// </summary>
    [Category("")]
    [DisplayName("Continue On Error")]
    [Description("Indicates whether to continue updating items in a batch after an error.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public Boolean ContinueOnError {
      get {
        return PropertyManagerInternal.ContinueOnError;
      }
      set {
        PropertyManagerInternal.ContinueOnError = value;
        SetValue("Continue On Error", value);
      }
    }

    /// <summary>
    /// "Create ID Columns" compacts to "createidcolumns" for the user-input record, with the
    /// acronym lower-cased like any other word.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("Create supplemental ID columns for SharePoint columns that use values from information stored in other Lists. This property applies only to the SOAP schema.")]
    [DefaultValue(true)]
    [DisplayName("Create ID Columns")]
    [Category("")]
    public Boolean CreateIDColumns {
      get {
        return PropertyManagerInternal.CreateIDColumns;
      }
      set {
        PropertyManagerInternal.CreateIDColumns = value;
        SetValue("Create ID Columns", value);
      }
    }

    /// <summary>
    /// Plain text option; the empty default is designer metadata only.
    /// </summary>
    [Category("")]
    [DisplayName("Default Domain")]
    [DefaultValue("")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [RefreshProperties(RefreshProperties.All)]
    public String DefaultDomain {
      get {
        return PropertyManagerInternal.DefaultDomain;
      }
      set {
        PropertyManagerInternal.DefaultDomain = value;
        SetValue("Default Domain", value);
      }
    }

    /// <summary>
    /// A Boolean that becomes "True" or "False" in the base dictionary. The record-count behaviour
    /// it controls lives in the store's consumers, not here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("")]
    [DisplayName("Disable Filter Limit")]
    [Description("Microsoft SharePoint natively supports listing up to 5000 records as they appear in your list filter. Use this property to pull more than 5000 records from the list filter at the cost of additional performance overhead. This property applies only to the REST schema.")]
    public Boolean DisableFilterLimit {
      get {
        return PropertyManagerInternal.DisableFilterLimit;
      }
      set {
        PropertyManagerInternal.DisableFilterLimit = value;
        SetValue("Disable Filter Limit", value);
      }
    }

    /// <summary>
    /// The compacted name is "enableforeignkeydetection". The base dictionary keeps the spaced
    /// display name as its key.
    /// </summary>
    [DefaultValue(false)]
    [Description("Whether to detect the foreign keys in ODBC.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Enable Foreign Key Detection")]
    public Boolean EnableForeignKeyDetection {
      get {
        return PropertyManagerInternal.EnableForeignKeyDetection;
      }
      set {
        PropertyManagerInternal.EnableForeignKeyDetection = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText masks only the grid display. The setter still copies the plain text
    /// into the base dictionary and the user-input record, and the ConnectionString getter writes
    /// it like any other set key.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    public String FirewallPassword {
      get {
        return PropertyManagerInternal.FirewallPassword;
      }
      set {
        PropertyManagerInternal.FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// DefaultValue(0) is an int to match the Int32 type. A port value is not range-checked in this
    /// class.
    /// </summary>
    [DefaultValue(0)]
    [DisplayName("Firewall Port")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    public Int32 FirewallPort {
      get {
        return PropertyManagerInternal.FirewallPort;
      }
      set {
        PropertyManagerInternal.FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    /// <summary>
    /// A host name or address stored as text, with no lookup or parsing here.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    [DefaultValue("")]
    public String FirewallServer {
      get {
        return PropertyManagerInternal.FirewallServer;
      }
      set {
        PropertyManagerInternal.FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// Candidate values are uppercase words. The stored string keeps whatever case the caller used,
    /// since only keys are lower-cased.
    /// </summary>
    [DefaultValue("NONE")]
    [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Type")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    public String FirewallType {
      get {
        return PropertyManagerInternal.FirewallType;
      }
      set {
        PropertyManagerInternal.FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// Stored verbatim. The firewall user and password are independent properties with no
    /// cross-check in this class.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall User")]
    [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    [DefaultValue("")]
    [Category("Firewall")]
    public String FirewallUser {
      get {
        return PropertyManagerInternal.FirewallUser;
      }
      set {
        PropertyManagerInternal.FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// The option store receives the string as given. Any rejection of a value outside the
    /// candidates would come from the store or the converter, not from this setter.
    /// </summary>
    [DisplayName("Folder Option")]
    [DefaultValue("RecursiveAll")]
    [Description("An option to determine how to display folders in results. Enter either FilesOnly, FilesAndFolders, Recursive, or RecursiveAll. This property applies only to the SOAP schema.")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [Category("")]
    [CandidateValue("FilesOnly,FilesAndFolders,RecursiveAll")]
    [RefreshProperties(RefreshProperties.All)]
    public String FolderOption {
      get {
        return PropertyManagerInternal.FolderOption;
      }
      set {
        PropertyManagerInternal.FolderOption = value;
        SetValue("Folder Option", value);
      }
    }

    /// <summary>
    /// The compacted user-input key is "getcolumnsmetadata". Values such as OnUse keep their mixed
    /// case.
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Get Columns Metadata")]
    [Description("Specifies when the provider should retrieve column metadata. This property applies only to the REST schema.")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [DefaultValue("OnUse")]
    [CandidateValue("OnUse,OnStart")]
    public String GetColumnsMetadata {
      get {
        return PropertyManagerInternal.GetColumnsMetadata;
      }
      set {
        PropertyManagerInternal.GetColumnsMetadata = value;
        SetValue("Get Columns Metadata", value);
      }
    }

    /// <summary>
    /// Boolean flag mirrored as "True" or "False" under "Include Dual Table".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Include Dual Table")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DefaultValue(false)]
    public Boolean IncludeDualTable {
      get {
        return PropertyManagerInternal.IncludeDualTable;
      }
      set {
        PropertyManagerInternal.IncludeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }

    /// <summary>
    /// DefaultValue(true) matches the Boolean type; the key is compacted to "includelookupcolumns".
    /// </summary>
    [Category("")]
    [Description("This option controls whether the driver returns the lookup columns defined on a table. This property applies only to the SOAP schema.")]
    [DefaultValue(true)]
    [DisplayName("Include Lookup Columns")]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean IncludeLookupColumns {
      get {
        return PropertyManagerInternal.IncludeLookupColumns;
      }
      set {
        PropertyManagerInternal.IncludeLookupColumns = value;
        SetValue("Include Lookup Columns", value);
      }
    }

    /// <summary>
    /// The longest display name here compacts to "includelookupdisplayvaluecolumns". The spaced
    /// form remains the base-dictionary key.
    /// </summary>
    [DisplayName("Include Lookup Display Value Columns")]
    [Category("")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Determines whether the display values for lookup columns should be included. This property applies only to the REST schema.")]
    public Boolean IncludeLookupDisplayValueColumns {
      get {
        return PropertyManagerInternal.IncludeLookupDisplayValueColumns;
      }
      set {
        PropertyManagerInternal.IncludeLookupDisplayValueColumns = value;
        SetValue("Include Lookup Display Value Columns", value);
      }
    }

    /// <summary>
    /// Candidate values OFF, REFRESH and GETANDREFRESH are offered through the converter; the
    /// setter stores the string unchanged.
    /// </summary>
    [DisplayName("Initiate OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
    [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    [Category("OAuth")]
    [DefaultValue("GETANDREFRESH")]
    public String InitiateOAuth {
      get {
        return PropertyManagerInternal.InitiateOAuth;
      }
      set {
        PropertyManagerInternal.InitiateOAuth = value;
        SetValue("Initiate OAuth", value);
      }
    }

    /// <summary>
    /// The Kerberos properties follow the same setter pattern; each is a separate store entry with
    /// no dependency checks between them here.
    /// </summary>
    [DefaultValue("")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos KDC")]
    public String KerberosKDC {
      get {
        return PropertyManagerInternal.KerberosKDC;
      }
      set {
        PropertyManagerInternal.KerberosKDC = value;
        SetValue("Kerberos KDC", value);
      }
    }

    /// <summary>
    /// A file path kept as text. The file is not opened or checked by this class.
    /// </summary>
    [DisplayName("Kerberos Keytab File")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DefaultValue("")]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    public String KerberosKeytabFile {
      get {
        return PropertyManagerInternal.KerberosKeytabFile;
      }
      set {
        PropertyManagerInternal.KerberosKeytabFile = value;
        SetValue("Kerberos Keytab File", value);
      }
    }

    /// <summary>
    /// Stored verbatim as the realm text; the user-input key is "kerberosrealm".
    /// </summary>
    [Description("The Kerberos Realm used to authenticate the user.")]
    [DefaultValue("")]
    [DisplayName("Kerberos Realm")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    public String KerberosRealm {
      get {
        return PropertyManagerInternal.KerberosRealm;
      }
      set {
        PropertyManagerInternal.KerberosRealm = value;
        SetValue("Kerberos Realm", value);
      }
    }

    /// <summary>
    /// The compacted key is "kerberosservicekdc", distinct from "kerberoskdc" above, so the two
    /// never collide.
    /// </summary>
    [DefaultValue("")]
    [Category("Kerberos")]
    [Description("The Kerberos KDC of the service.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Kerberos Service KDC")]
    public String KerberosServiceKDC {
      get {
        return PropertyManagerInternal.KerberosServiceKDC;
      }
      set {
        PropertyManagerInternal.KerberosServiceKDC = value;
        SetValue("Kerberos Service KDC", value);
      }
    }

    /// <summary>
    /// The compacted key "kerberosservicerealm" is distinct from "kerberosrealm".
    /// </summary>
    [Description("The Kerberos realm of the service.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Kerberos Service Realm")]
    public String KerberosServiceRealm {
      get {
        return PropertyManagerInternal.KerberosServiceRealm;
      }
      set {
        PropertyManagerInternal.KerberosServiceRealm = value;
        SetValue("Kerberos Service Realm", value);
      }
    }

    /// <summary>
    /// "Kerberos SPN" compacts to "kerberosspn".
    /// </summary>
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Kerberos")]
    [DisplayName("Kerberos SPN")]
    public String KerberosSPN {
      get {
        return PropertyManagerInternal.KerberosSPN;
      }
      set {
        PropertyManagerInternal.KerberosSPN = value;
        SetValue("Kerberos SPN", value);
      }
    }

    /// <summary>
    /// A credential cache path kept as text with no existence check here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Kerberos Ticket Cache")]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    public String KerberosTicketCache {
      get {
        return PropertyManagerInternal.KerberosTicketCache;
      }
      set {
        PropertyManagerInternal.KerberosTicketCache = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }

    /// <summary>
    /// The principal text is stored without parsing its host/user@realm parts.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Kerberos User")]
    [Category("Kerberos")]
    [DefaultValue("")]
    [Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
    public String KerberosUser {
      get {
        return PropertyManagerInternal.KerberosUser;
      }
      set {
        PropertyManagerInternal.KerberosUser = value;
        SetValue("Kerberos User", value);
      }
    }

    /// <summary>
    /// DefaultValue(255) is an int to match the Int32 type. The value is not range-checked in this
    /// class.
    /// </summary>
    [DisplayName("Limit Key Size")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum length of a primary key column.")]
    [DefaultValue(255)]
    public Int32 LimitKeySize {
      get {
        return PropertyManagerInternal.LimitKeySize;
      }
      set {
        PropertyManagerInternal.LimitKeySize = value;
        SetValue("Limit Key Size", value);
      }
    }

    /// <summary>
    /// Uses the same folder editor as CacheLocation. Its default is also literal %APPDATA% text
    /// that this class does not expand.
    /// </summary>
    [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Location")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\SharePoint Data Provider\\Schema")]
    public String Location {
      get {
        return PropertyManagerInternal.Location;
      }
      set {
        PropertyManagerInternal.Location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// FileSelector supplies a file-picking dialog in the grid. The path is only stored here and
    /// not created or opened.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [Category("Logging")]
    [DefaultValue("")]
    [DisplayName("Logfile")]
    public String Logfile {
      get {
        return PropertyManagerInternal.Logfile;
      }
      set {
        PropertyManagerInternal.Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// The semicolon-separated module list is one value in the store. Splitting it into a list is
    /// left to the store's consumers.
    /// </summary>
    [Category("Logging")]
    [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    [DisplayName("Log Modules")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public String LogModules {
      get {
        return PropertyManagerInternal.LogModules;
      }
      set {
        PropertyManagerInternal.LogModules = value;
        SetValue("Log Modules", value);
      }
    }

    /// <summary>
    /// Boolean flag; the display name compacts to "mapbiginttovarchar".
    /// </summary>
    [Category("")]
    [DisplayName("Map Bigint To Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [DefaultValue(false)]
    public Boolean MapBigintToVarchar {
      get {
        return PropertyManagerInternal.MapBigintToVarchar;
      }
      set {
        PropertyManagerInternal.MapBigintToVarchar = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }

    /// <summary>
    /// Boolean flag; the display name compacts to "maptoint".
    /// </summary>
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [DisplayName("Map To Int")]
    public Boolean MapToInt {
      get {
        return PropertyManagerInternal.MapToInt;
      }
      set {
        PropertyManagerInternal.MapToInt = value;
        SetValue("Map To Int", value);
      }
    }

    /// <summary>
    /// Unlike the neighbouring flags this is a String, and its default "-1" is text. A designer
    /// therefore compares against the string "-1", not a number.
    /// </summary>
    [Category("")]
    [DisplayName("Map To Long Varchar")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    public String MapToLongVarchar {
      get {
        return PropertyManagerInternal.MapToLongVarchar;
      }
      set {
        PropertyManagerInternal.MapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
      }
    }

    /// <summary>
    /// DefaultValue(true) matches the Boolean type; the compacted key is "maptowvarchar".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [Category("")]
    [DefaultValue(true)]
    [DisplayName("Map To WVarchar")]
    public Boolean MapToWVarchar {
      get {
        return PropertyManagerInternal.MapToWVarchar;
      }
      set {
        PropertyManagerInternal.MapToWVarchar = value;
        SetValue("Map To WVarchar", value);
      }
    }

    /// <summary>
    /// DefaultValue(16000) is an int; the setter mirrors it as "16000" in the base dictionary.
    /// </summary>
    [Category("")]
    [Description("The maximum column size.")]
    [DefaultValue(16000)]
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    public Int32 MaximumColumnSize {
      get {
        return PropertyManagerInternal.MaximumColumnSize;
      }
      set {
        PropertyManagerInternal.MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }

    /// <summary>
    /// DefaultValue(-1) is an int, matching the Int32 property. No limit checking happens in this
    /// class.
    /// </summary>
    [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DisplayName("Max Log File Count")]
    [DefaultValue(-1)]
    public Int32 MaxLogFileCount {
      get {
        return PropertyManagerInternal.MaxLogFileCount;
      }
      set {
        PropertyManagerInternal.MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }

    /// <summary>
    /// The size is a string such as "100MB" and is not parsed into a number here, so any size
    /// syntax is interpreted by the store's consumers.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DefaultValue("100MB")]
    [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    public String MaxLogFileSize {
      get {
        return PropertyManagerInternal.MaxLogFileSize;
      }
      set {
        PropertyManagerInternal.MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// An Int32 row limit with a -1 default in designer metadata. The setter applies no bounds.
    /// </summary>
    [DisplayName("Max Rows")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    [DefaultValue(-1)]
    public Int32 MaxRows {
      get {
        return PropertyManagerInternal.MaxRows;
      }
      set {
        PropertyManagerInternal.MaxRows = value;
        SetValue("Max Rows", value);
      }
    }

    /// <summary>
    /// Not marked PasswordPropertyText, so a grid shows the token in clear text. It is stored and
    /// mirrored like any other string.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Access Token")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
    public String OAuthAccessToken {
      get {
        return PropertyManagerInternal.OAuthAccessToken;
      }
      set {
        PropertyManagerInternal.OAuthAccessToken = value;
        SetValue("OAuth Access Token", value);
      }
    }

    /// <summary>
    /// Stored verbatim; the user-input key is "oauthclientid".
    /// </summary>
    [DisplayName("OAuth Client Id")]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)]
    public String OAuthClientId {
      get {
        return PropertyManagerInternal.OAuthClientId;
      }
      set {
        PropertyManagerInternal.OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }

    /// <summary>
    /// Not marked PasswordPropertyText, so a grid shows the secret in clear text. It is mirrored
    /// into the base dictionary like other strings.
    /// </summary>
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Client Secret")]
    [DefaultValue("")]
    [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
    public String OAuthClientSecret {
      get {
        return PropertyManagerInternal.OAuthClientSecret;
      }
      set {
        PropertyManagerInternal.OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }

    /// <summary>
    /// Typed as String even though it holds a duration, so no numeric conversion or validation
    /// happens in this class.
    /// </summary>
    [DisplayName("OAuth Expires In")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    public String OAuthExpiresIn {
      get {
        string value = PropertyManagerInternal.OAuthExpiresIn;
        return value;
      }
      set {
        PropertyManagerInternal.OAuthExpiresIn = value;
        SetValue("OAuth Expires In", value);
      }
    }

    /// <summary>
    /// Candidate grant types are offered through the converter. The setter stores the chosen text
    /// as given.
    /// </summary>
    [Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
    [Category("OAuth")]
    [DisplayName("OAuth Grant Type")]
    [CandidateValue("CODE,PASSWORD,SAML_1,CLIENT")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("CODE")]
    public String OAuthGrantType {
      get {
        return PropertyManagerInternal.OAuthGrantType;
      }
      set {
        PropertyManagerInternal.OAuthGrantType = value;
        SetValue("OAuth Grant Type", value);
      }
    }

    /// <summary>
    /// MultilineStringEditor lets the grid edit a value spanning several lines. The whole text is
    /// one store value.
    /// </summary>
    [Description("The JWT Certificate store.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DisplayName("OAuth JWT Cert")]
    public String OAuthJWTCert {
      get {
        return PropertyManagerInternal.OAuthJWTCert;
      }
      set {
        PropertyManagerInternal.OAuthJWTCert = value;
        SetValue("OAuth JWT Cert", value);
      }
    }

    /// <summary>
    /// Masked only in the grid, like the other password rows; the text is still mirrored into the
    /// base dictionary.
    /// </summary>
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Password")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
    public String OAuthJWTCertPassword {
      get {
        return PropertyManagerInternal.OAuthJWTCertPassword;
      }
      set {
        PropertyManagerInternal.OAuthJWTCertPassword = value;
        SetValue("OAuth JWT Cert Password", value);
      }
    }

    /// <summary>
    /// Uses the same candidate list as SSLClientCertType, but the two are separate store entries.
    /// </summary>
    [Category("JWT OAuth")]
    [DefaultValue("USER")]
    [DisplayName("OAuth JWT Cert Type")]
    [Description("The type of key store containing the JWT Certificate.")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public String OAuthJWTCertType {
      get {
        return PropertyManagerInternal.OAuthJWTCertType;
      }
      set {
        PropertyManagerInternal.OAuthJWTCertType = value;
        SetValue("OAuth JWT Cert Type", value);
      }
    }

    /// <summary>
    /// The issuer is plain text; the compacted key is "oauthjwtissuer".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth JWT Issuer")]
    [Category("JWT OAuth")]
    [DefaultValue("")]
    [Description("The issuer of the Java Web Token.")]
    public String OAuthJWTIssuer {
      get {
        return PropertyManagerInternal.OAuthJWTIssuer;
      }
      set {
        PropertyManagerInternal.OAuthJWTIssuer = value;
        SetValue("OAuth JWT Issuer", value);
      }
    }

    /// <summary>
    /// Stored verbatim; whatever the store does with refreshed tokens happens outside this setter.
    /// </summary>
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Gets and refreshes the currently-active OAuth Access Token.")]
    [DisplayName("OAuth Refresh Token")]
    [DefaultValue("")]
    public String OAuthRefreshToken {
      get {
        return PropertyManagerInternal.OAuthRefreshToken;
      }
      set {
        PropertyManagerInternal.OAuthRefreshToken = value;
        SetValue("OAuth Refresh Token", value);
      }
    }

    /// <summary>
    /// The registry-style default is literal designer text. The %DSN% part is not substituted by
    /// this class.
    /// </summary>
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [DefaultValue("registry://%DSN%")]
    [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Settings Location")]
    [Category("OAuth")]
    public String OAuthSettingsLocation {
      get {
        return PropertyManagerInternal.OAuthSettingsLocation;
      }
      set {
        PropertyManagerInternal.OAuthSettingsLocation = value;
        SetValue("OAuth Settings Location", value);
      }
    }

    /// <summary>
    /// A timestamp kept as a string, so no numeric parsing happens here.
    /// </summary>
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Token Timestamp")]
    public String OAuthTokenTimestamp {
      get {
        return PropertyManagerInternal.OAuthTokenTimestamp;
      }
      set {
        PropertyManagerInternal.OAuthTokenTimestamp = value;
        SetValue("OAuth Token Timestamp", value);
      }
    }

    /// <summary>
    /// Stored verbatim; the display name compacts to "oauthverifier".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Verifier")]
    [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
    [Category("OAuth")]
    public String OAuthVerifier {
      get {
        return PropertyManagerInternal.OAuthVerifier;
      }
      set {
        PropertyManagerInternal.OAuthVerifier = value;
        SetValue("OAuth Verifier", value);
      }
    }

    /// <summary>
    /// Boolean flag mirrored as "True" or "False" under "Offline".
    /// </summary>
    [DefaultValue(false)]
    [DisplayName("Offline")]
    [Description("Get the data from the specified cache database instead of live Microsoft SharePoint data.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean Offline {
      get {
        return PropertyManagerInternal.Offline;
      }
      set {
        PropertyManagerInternal.Offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// The semicolon-separated list stays a single value in the store and base dictionary. How its
    /// inner semicolons appear in the output text depends on the composer.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Other")]
    public String Other {
      get {
        return PropertyManagerInternal.Other;
      }
      set {
        PropertyManagerInternal.Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// DefaultValue(1000) is an int matching the Int32 type; the display name "Pagesize" has no
    /// space, so the compacted key is "pagesize".
    /// </summary>
    [Description("Specifies the maximum number of results to return from Microsoft SharePoint, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
    [Category("")]
    [DisplayName("Pagesize")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(1000)]
    public Int32 Pagesize {
      get {
        return PropertyManagerInternal.Pagesize;
      }
      set {
        PropertyManagerInternal.Pagesize = value;
        SetValue("Pagesize", value);
      }
    }

    /// <summary>
    /// Masked in the grid only. The plain text is stored and mirrored the same way as every other
    /// string property.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Password")]
    [Category("Authentication")]
    [DefaultValue("")]
    [Description("The password used to authenticate the user.")]
    [MyBrowsable]
    [PasswordPropertyText(true)]
    public String Password {
      get {
        return PropertyManagerInternal.Password;
      }
      set {
        PropertyManagerInternal.Password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// A proxy scheme separate from AuthScheme, with its own candidate list and store entry.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("BASIC")]
    [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    public String ProxyAuthScheme {
      get {
        return PropertyManagerInternal.ProxyAuthScheme;
      }
      set {
        PropertyManagerInternal.ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// DefaultValue(true); the row appears changed in a grid only when turned off.
    /// </summary>
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean ProxyAutoDetect {
      get {
        return PropertyManagerInternal.ProxyAutoDetect;
      }
      set {
        PropertyManagerInternal.ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>
    /// A semicolon-separated exemption list kept as one value. Like Other, its rendering in the
    /// output depends on the composer.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [DisplayName("Proxy Exceptions")]
    [DefaultValue("")]
    [Category("Proxy")]
    public String ProxyExceptions {
      get {
        return PropertyManagerInternal.ProxyExceptions;
      }
      set {
        PropertyManagerInternal.ProxyExceptions = value;
        SetValue("Proxy Exceptions", value);
      }
    }

    /// <summary>
    /// Masked in the grid; the value is still kept as plain text in the base dictionary and the
    /// user-input record.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Description("The password associated with the user specified in the ProxyUser connection property.")]
    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    public String ProxyPassword {
      get {
        return PropertyManagerInternal.ProxyPassword;
      }
      set {
        PropertyManagerInternal.ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// DefaultValue(80) is an int matching the Int32 type. The port is not range-checked here.
    /// </summary>
    [DisplayName("Proxy Port")]
    [Category("Proxy")]
    [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [DefaultValue(80)]
    [RefreshProperties(RefreshProperties.All)]
    public Int32 ProxyPort {
      get {
        return PropertyManagerInternal.ProxyPort;
      }
      set {
        PropertyManagerInternal.ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    /// <summary>
    /// Host name or address stored as text with no resolution here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Proxy")]
    [DisplayName("Proxy Server")]
    [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    public String ProxyServer {
      get {
        return PropertyManagerInternal.ProxyServer;
      }
      set {
        PropertyManagerInternal.ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    /// <summary>
    /// Candidate SSL modes come through the converter; the stored string keeps the caller's case.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
    [DefaultValue("AUTO")]
    [Category("Proxy")]
    public String ProxySSLType {
      get {
        return PropertyManagerInternal.ProxySSLType;
      }
      set {
        PropertyManagerInternal.ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    /// <summary>
    /// Stored verbatim; the compacted key is "proxyuser".
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy User")]
    [Category("Proxy")]
    [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    public String ProxyUser {
      get {
        return PropertyManagerInternal.ProxyUser;
      }
      set {
        PropertyManagerInternal.ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    /// <summary>
    /// The TableName=ColumnName pairs are kept as one string, and this class does not parse them.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
    public String PseudoColumns {
      get {
        return PropertyManagerInternal.PseudoColumns;
      }
      set {
        PropertyManagerInternal.PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// A Boolean flag mirrored as "True" or "False"; enforcing read-only behaviour is outside this
    /// class.
    /// </summary>
    [Category("")]
    [DefaultValue(false)]
    [Description("Toggles read-only access to Microsoft SharePoint from the provider.")]
    [DisplayName("Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean Readonly {
      get {
        return PropertyManagerInternal.Readonly;
      }
      set {
        PropertyManagerInternal.Readonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// Plain string; the empty default is designer metadata and the value is not inspected here.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("RTK")]
    [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    public String RTK {
      get {
        string value = PropertyManagerInternal.RTK;
        return value;
      }
      set {
        PropertyManagerInternal.RTK = value;
        SetValue("RTK", value);
      }
    }

    /// <summary>
    /// The schema choice is a plain string in the store; properties that apply to only one schema
    /// are not hidden or checked here.
    /// </summary>
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [CandidateValue("SOAP,REST")]
    [DefaultValue("SOAP")]
    [Description("The type of schema to use.")]
    [DisplayName("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [Category("Schema")]
    public String Schema {
      get {
        return PropertyManagerInternal.Schema;
      }
      set {
        PropertyManagerInternal.Schema = value;
        SetValue("Schema", value);
      }
    }

    /// <summary>
    /// Candidate values include ".default", which is stored with its leading dot because only keys
    /// are compacted.
    /// </summary>
    [DisplayName("Scope")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [CandidateValue("NONE,AllSites.Manage,AllSites.Read,AllSites.Write,.default")]
    [Category("OAuth")]
    [DefaultValue("NONE")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The scope used for the OAuth flow to access data from the Application.")]
    public String Scope {
      get {
        return PropertyManagerInternal.Scope;
      }
      set {
        PropertyManagerInternal.Scope = value;
        SetValue("Scope", value);
      }
    }

    /// <summary>
    /// The display name "Share Point Edition" compacts to "sharepointedition". The candidate values
    /// contain spaces and are stored with them, because whitespace is removed only from keys.
    /// </summary>
    [DisplayName("Share Point Edition")]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [CandidateValue("SharePoint Online,SharePoint OnPremise")]
    [DefaultValue("SharePoint OnPremise")]
    [MyBrowsable]
    [Description("The edition of SharePoint being used. Set either SharePoint Online or SharePoint On-Premise.")]
    public String SharePointEdition {
      get {
        return PropertyManagerInternal.SharePointEdition;
      }
      set {
        PropertyManagerInternal.SharePointEdition = value;
        SetValue("Share Point Edition", value);
      }
    }

    /// <summary>
    /// Boolean flag; the compacted key is "showhiddencolumns".
    /// </summary>
    [DisplayName("Show Hidden Columns")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("")]
    [Description("Boolean determining if hidden columns should be shown or not. If false, all hidden columns will be removed from the column listing.")]
    public Boolean ShowHiddenColumns {
      get {
        return PropertyManagerInternal.ShowHiddenColumns;
      }
      set {
        PropertyManagerInternal.ShowHiddenColumns = value;
        SetValue("Show Hidden Columns", value);
      }
    }

    /// <summary>
    /// DefaultValue(true) matches the Boolean type; the compacted key is "showpredefinedcolumns".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Show Predefined Columns")]
    [Description("Boolean determining if predefined columns should be shown or not. If false, all columns derived from a base type will be removed from the column listing.")]
    [Category("")]
    public Boolean ShowPredefinedColumns {
      get {
        return PropertyManagerInternal.ShowPredefinedColumns;
      }
      set {
        PropertyManagerInternal.ShowPredefinedColumns = value;
        SetValue("Show Predefined Columns", value);
      }
    }

    /// <summary>
    /// Boolean flag; the compacted key is "showversionviews".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Show Version Views")]
    [Category("")]
    [Description("Indicates whether to include the list version views during metadata discovery. This property applies only to the SOAP schema.")]
    public Boolean ShowVersionViews {
      get {
        return PropertyManagerInternal.ShowVersionViews;
      }
      set {
        PropertyManagerInternal.ShowVersionViews = value;
        SetValue("Show Version Views", value);
      }
    }

    /// <summary>
    /// Multi-line editor as for OAuthJWTCert; the whole text is a single store value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
    [DisplayName("SSL Client Cert")]
    [Category("SSL")]
    public String SSLClientCert {
      get {
        return PropertyManagerInternal.SSLClientCert;
      }
      set {
        PropertyManagerInternal.SSLClientCert = value;
        SetValue("SSL Client Cert", value);
      }
    }

    /// <summary>
    /// Masked only in the grid; the text is still mirrored into the base dictionary and user-input
    /// record.
    /// </summary>
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [DisplayName("SSL Client Cert Password")]
    [Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
    public String SSLClientCertPassword {
      get {
        return PropertyManagerInternal.SSLClientCertPassword;
      }
      set {
        PropertyManagerInternal.SSLClientCertPassword = value;
        SetValue("SSL Client Cert Password", value);
      }
    }

    /// <summary>
    /// The "*" default is literal designer text; subject matching happens outside this class.
    /// </summary>
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("*")]
    [DisplayName("SSL Client Cert Subject")]
    [Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
    public String SSLClientCertSubject {
      get {
        return PropertyManagerInternal.SSLClientCertSubject;
      }
      set {
        PropertyManagerInternal.SSLClientCertSubject = value;
        SetValue("SSL Client Cert Subject", value);
      }
    }

    /// <summary>
    /// Same candidate list as OAuthJWTCertType, but a separate store entry under
    /// "sslclientcerttype".
    /// </summary>
    [DefaultValue("USER")]
    [Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
    [Category("SSL")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [DisplayName("SSL Client Cert Type")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(SharePointConnectionStringBuilderConverter))]
    public String SSLClientCertType {
      get {
        return PropertyManagerInternal.SSLClientCertType;
      }
      set {
        PropertyManagerInternal.SSLClientCertType = value;
        SetValue("SSL Client Cert Type", value);
      }
    }

    /// <summary>
    /// Multi-line editor for the accepted server certificate text, stored as a single value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [Category("SSL")]
    [DisplayName("SSL Server Cert")]
    [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    public String SSLServerCert {
      get {
        return PropertyManagerInternal.SSLServerCert;
      }
      set {
        PropertyManagerInternal.SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// SSO strings are stored independently; the compacted key here is "ssodomain".
    /// </summary>
    [DisplayName("SSO Domain")]
    [Description("The domain of the user when using single sign-on (SSO).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("SSO")]
    [DefaultValue("")]
    public String SSODomain {
      get {
        return PropertyManagerInternal.SSODomain;
      }
      set {
        PropertyManagerInternal.SSODomain = value;
        SetValue("SSO Domain", value);
      }
    }

    /// <summary>
    /// A URL stored verbatim with no validation here.
    /// </summary>
    [Description("The identity provider's login URL.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("SSO")]
    [DisplayName("SSO Login URL")]
    public String SSOLoginURL {
      get {
        return PropertyManagerInternal.SSOLoginURL;
      }
      set {
        PropertyManagerInternal.SSOLoginURL = value;
        SetValue("SSO Login URL", value);
      }
    }

    /// <summary>
    /// The semicolon-separated list is kept as one value and not split in this class.
    /// </summary>
    [DisplayName("SSO Properties")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
    [Category("SSO")]
    public String SSOProperties {
      get {
        return PropertyManagerInternal.SSOProperties;
      }
      set {
        PropertyManagerInternal.SSOProperties = value;
        SetValue("SSO Properties", value);
      }
    }

    /// <summary>
    /// Marked PasswordPropertyText, so the grid masks it, while the value is mirrored as plain text
    /// like the others.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Description("Optional value for representing extra OAuth state information.")]
    [DisplayName("State")]
    [Category("OAuth")]
    public String State {
      get {
        return PropertyManagerInternal.State;
      }
      set {
        PropertyManagerInternal.State = value;
        SetValue("State", value);
      }
    }

    /// <summary>
    /// The display name "STSURL" has no spaces, so the base key "STSURL" and the user-input key
    /// "stsurl" differ only in case.
    /// </summary>
    [Category("")]
    [Description("The URL of the security token service (STS) when using single sign-on (SSO).")]
    [DisplayName("STSURL")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public String STSURL {
      get {
        return PropertyManagerInternal.STSURL;
      }
      set {
        PropertyManagerInternal.STSURL = value;
        SetValue("STSURL", value);
      }
    }

    /// <summary>
    /// A comma-separated table filter kept as one string; no splitting happens here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [DisplayName("Tables")]
    [Category("Schema")]
    public String Tables {
      get {
        return PropertyManagerInternal.Tables;
      }
      set {
        PropertyManagerInternal.Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// DefaultValue(60) is an int matching the Int32 type. Zero and negative values pass through
    /// this setter unchecked.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
    [DisplayName("Timeout")]
    [Category("")]
    public Int32 Timeout {
      get {
        return PropertyManagerInternal.Timeout;
      }
      set {
        PropertyManagerInternal.Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Boolean flag; the compacted key is "uppercaseidentifiers".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Upper Case Identifiers")]
    [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [Category("")]
    public Boolean UpperCaseIdentifiers {
      get {
        return PropertyManagerInternal.UpperCaseIdentifiers;
      }
      set {
        PropertyManagerInternal.UpperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
      }
    }

    /// <summary>
    /// The base site URL is stored verbatim. No trailing-slash or scheme handling happens in this
    /// class.
    /// </summary>
    [DisplayName("URL")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [DefaultValue("")]
    [Description("The base URL for the site.")]
    [Category("Authentication")]
    public String URL {
      get {
        return PropertyManagerInternal.URL;
      }
      set {
        PropertyManagerInternal.URL = value;
        SetValue("URL", value);
      }
    }

    /// <summary>
    /// DefaultValue(true); the compacted key is "usedisplaynames".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Use Display Names")]
    [Description("Boolean determining if the display names for the columns should be used instead of the API names.")]
    [Category("")]
    public Boolean UseDisplayNames {
      get {
        return PropertyManagerInternal.UseDisplayNames;
      }
      set {
        PropertyManagerInternal.UseDisplayNames = value;
        SetValue("Use Display Names", value);
      }
    }

    /// <summary>
    /// Boolean flag; the compacted key is "useentitytypename".
    /// </summary>
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Use Entity Type Name")]
    [Description("Boolean determining if the list's EntityTypeName field should be used as the table name during metadata discovery instead of the Title field. This property applies only to the REST schema.")]
    public Boolean UseEntityTypeName {
      get {
        return PropertyManagerInternal.UseEntityTypeName;
      }
      set {
        PropertyManagerInternal.UseEntityTypeName = value;
        SetValue("Use Entity Type Name", value);
      }
    }

    /// <summary>
    /// "Use NTLMV1" compacts to "usentlmv1"; the Boolean is mirrored as "True" or "False".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Use NTLMV1")]
    [DefaultValue(false)]
    [Description("Determines whether the driver will attempt to connect with NTLMv1 or NTLMv2 (default).")]
    [Category("")]
    public Boolean UseNTLMV1 {
      get {
        return PropertyManagerInternal.UseNTLMV1;
      }
      set {
        PropertyManagerInternal.UseNTLMV1 = value;
        SetValue("Use NTLMV1", value);
      }
    }

    /// <summary>
    /// Stored verbatim; User and Password are separate store entries with no pairing check here.
    /// </summary>
    [DisplayName("User")]
    [MyBrowsable]
    [DefaultValue("")]
    [Description("The SharePoint user account used to authenticate.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    public String User {
      get {
        return PropertyManagerInternal.User;
      }
      set {
        PropertyManagerInternal.User = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// A path to a JSON file kept as text; the file is not read by this class.
    /// </summary>
    [DisplayName("User Defined Views")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
    [Category("")]
    public String UserDefinedViews {
      get {
        return PropertyManagerInternal.UserDefinedViews;
      }
      set {
        PropertyManagerInternal.UserDefinedViews = value;
        SetValue("User Defined Views", value);
      }
    }

    /// <summary>
    /// Boolean flag; the compacted key is "usesimplenames".
    /// </summary>
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Use Simple Names")]
    public Boolean UseSimpleNames {
      get {
        return PropertyManagerInternal.UseSimpleNames;
      }
      set {
        PropertyManagerInternal.UseSimpleNames = value;
        SetValue("Use Simple Names", value);
      }
    }

    /// <summary>
    /// A String with text default "1". The documented 1 to 5 range is not enforced in this class.
    /// </summary>
    [DisplayName("Verbosity")]
    [Category("Logging")]
    [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    public String Verbosity {
      get {
        return PropertyManagerInternal.Verbosity;
      }
      set {
        PropertyManagerInternal.Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// A comma-separated view filter kept as one string, like Tables.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    [DisplayName("Views")]
    [Category("Schema")]
    public String Views {
      get {
        return PropertyManagerInternal.Views;
      }
      set {
        PropertyManagerInternal.Views = value;
        SetValue("Views", value);
      }
    }

    /// <summary>
    /// Overrides the base indexer so every key read or write goes through TryGetValue and
    /// TrySetValue. Unknown keys raise ArgumentException, but listed extra names and _persist_
    /// names read as null when unset instead of throwing.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // For example, this["Auth Scheme"] is compacted to "authscheme" inside TryGetValue and
        // answered by the store.
        if (this.TryGetValue(key, out value))
          return value;
        throw InvalidKeyword(key);
      }
      set {
        // On success TrySetValue has already updated the store or the extra-name map, so nothing
        // more is needed here.
        if (this.TrySetValue(key, value))
          return;
        throw InvalidKeyword(key);
      }
    }

    public override void Clear() {
      // Empties the base dictionary first, then the store's values. The two maps are dropped and
      // rebuilt empty on next use. The extra-name list and the cached Keys are kept.
      base.Clear();
      // Going through PropertyManagerInternal means Clear on a fresh builder creates a store (with
      // a null platform) just to clear it.
      this.PropertyManagerInternal.Clear();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>
    /// Cache for Keys, built from the store present at its first read. Nothing in this class resets
    /// it, so later reads return the same collection.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;

    /// <summary>
    /// Returns the store's key list rather than the base dictionary's keys, so the result is not
    /// filtered by what has been set here. Extra names and _persist_ names are not included.
    /// </summary>
    public override ICollection Keys {
      get {
        if (_validKeyWords == null) {
          // ToArray copies the list, so the read-only wrapper does not change if the store's list
          // is changed later.
          List<string> plwrKeys = this.PropertyManagerInternal.GetKeys();
          _validKeyWords = new ReadOnlyCollection<string>(plwrKeys.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Returns true only when the base store held the key and the option store also removed it.
    /// Because of &amp;&amp;, the option store is not touched when the base store lacks the key.
    /// A value in the undocumented map is removed from that map first.
    /// </summary>
    public override bool Remove(string key) {
      // The name is compacted before the map lookup: "Cache Tolerance" becomes "cachetolerance",
      // matching how TrySetValue stores map entries.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // GetKeyName maps the compacted name to the key that SetValue used in the base dictionary,
      // the same call TrySetValue makes before SetValue. An empty result falls back to the
      // caller's original key.
      string displayName = PropertyManagerInternal.GetKeyName(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      if (base.Remove(key) && this.PropertyManagerInternal.RemoveOption(key)) {
        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// The keyword goes to the store exactly as given, without the whitespace removal and
    /// lowercasing the other lookups apply. The fallback checks only the base dictionary; the
    /// extra-name map is not consulted.
    /// </summary>
    public override bool ContainsKey(string keyword) {
      if (PropertyManagerInternal.ContainsOption(keyword)) {
        return true;
      } else {
        return base.ContainsKey(keyword);
      }
    }

    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Reads the platform name from the raw text before any parsing, because the option store has
    /// to be built for that platform before the parsed keys can be routed into it. Only the first
    /// occurrence of "EvdeFenApp" is looked at, and it may sit inside another key's value. The
    /// search is case-sensitive and uses the current culture's comparison. When nothing usable is
    /// found, the result is "odbc".
    /// </summary>
    static string GetPlatform(string connString) {
      string plat = "odbc";
      int idx = connString.IndexOf("EvdeFenApp");
      int len = "EvdeFenApp".Length;
      // The name counts as the keyword only when a space or '=' follows it. In "EvdeFenAppX=1"
      // the next character is 'X', so this branch keeps "odbc". The same happens when the name is
      // the last thing in the text.
      if (idx > -1 && ((idx + len) >= connString.Length || (connString[idx + len] != ' ' && connString[idx + len] != '='))) {
        /* Another keyword merely starts with this name; keep the default platform */
      } else if (idx > -1) {
        // The segment runs to the next ';' after the name, or to the end of the text. Example:
        // "EvdeFenApp=abc;User=u" gives next = 15 and the segment "EvdeFenApp=abc".
        int next = connString.IndexOf(";", idx);
        string platstr = string.Empty;
        if (next > -1) {
          platstr = connString.Substring(idx, next - idx);
        } else {
          platstr = connString.Substring(idx);
        }
        int eqIdx = platstr.IndexOf("=");
        // Everything after the first '=' is taken as is, with no trimming or unquoting, so
        // "EvdeFenApp= abc" yields " abc" with the leading space. An empty value, as in
        // "EvdeFenApp=;", fails the length test (eqIdx 11, length 12) and leaves "odbc".
        if (eqIdx > -1 && (eqIdx + 1) < platstr.Length) {
          plat = platstr.Substring(eqIdx + 1);
        }
      }
      // The result, default or found, is passed unchanged to OptionStore.Create by the
      // ConnectionString setter.
      return plat;
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so call sites read "throw
    /// InvalidKeyword(key)". The message carries the key as the caller wrote it, before compaction,
    /// because TryGetValue and TrySetValue only reassign their own copy.
    /// </summary>
    Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
    }

    void SetValue(string key, object value) {
      // base[key] calls DbConnectionStringBuilder's indexer directly, not this class's override,
      // so writing the mirror never re-enters TrySetValue. Convert.ToString without a provider
      // uses the current culture; null stays null.
      base[key] = value == null ? null : Convert.ToString(value);
      string keyname = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The user-input record gets the original object, not the string copy, under the compacted
      // name. For example, "Max Rows" with 50 records the Int32 50 under "maxrows".
      UserInputProperties.Set(keyname, value);
    }

    /// <summary>
    /// Each run of whitespace is removed, not replaced with one space: "Max Log File Size" becomes
    /// "MaxLogFileSize", then lower-case "maxlogfilesize". The instance is static and shared by
    /// every builder.
    /// </summary>
    static Regex regex = new Regex(@"\s+");

    public override bool TryGetValue(string key, out object value) {
      // The compacted, lower-case form is what the store, the extra-name list and the map all use,
      // so "Auth Scheme", "AUTHSCHEME" and "auth scheme" all resolve alike.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // The store is asked first, so a name known to both the store and the extra-name list is
      // answered by the store.
      if (PropertyManagerInternal.TryGetOption(key, out value))
        return true;

      // A listed name reports success even when no value was ever set, with value null, so the
      // indexer returns null instead of throwing.
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        }else{
          value = null;
        }
        return true;
      } else if (key.StartsWith("_persist_")) {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      // Only here does the indexer getter raise its ArgumentException.
      return false;
    }

    internal Dictionary<string, string> UndocumentedProperties {
      // Created on first use, so a builder that never sees an extra name never allocates the map.
      // After Clear the next access starts with an empty one.
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    internal SharePointConnector.UserInputCollection UserInputProperties {
      // Created on first use, so every SetValue call has a collection to write into, including
      // right after Clear.
      get {
        if (_userInputProperties == null) {
          _userInputProperties = new SharePointConnector.UserInputCollection();
        }
        return _userInputProperties;
      }
    }

    List<string> ProviderUndocumentedPropertyList {
      // Filled once per instance; this class never changes the list after creation.
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Each call returns a new list. Entries are lower-case with no whitespace because lookups
    /// compare compacted keys with the case-sensitive List.Contains. "serialization.format" keeps
    /// its dot because only whitespace is removed.
    /// </summary>
    static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {
        "accesstoken",
        "allownormalizebitasbool",
        "allowreadonlycolumnsinupdate",
        "appendinternalname",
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
        "defaultbinarysize",
        "defaultcolumnsize",
        "defaultdecimalprecision",
        "defaultdecimalscale",
        "defaultlongvarcharcolumnsize",
        "defaulttimestampscale",
        "disabletelemetry",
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
        "fullclientfilter",
        "hideconnectionstringinlog",
        "hidecustomerdatainexceptions",
        "hideproperties",
        "identifierquotestring",
        "ignoretypeerrors",
        "ignoretypes",
        "includereferencecolumn",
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
        "maxselectlength",
        "maxthreads",
        "metadatabidiformatstr",
        "metadatasources",
        "minimumdatetime",
        "oauthencryptkey",
        "oauthrefreshcontext",
        "odadriverclass",
        "odajndiname",
        "odapassword",
        "odapropertyconfigid",
        "odaurl",
        "odauser",
        "oemkey",
        "pli",
        "preferreddateformats",
        "preferredtimeformats",
        "preloaddatalocation",
        "prompt",
        "providerpermissions",
        "pwd",
        "query",
        "querycache",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replaceinvalidvalueswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "reportmetadataexceptions",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "schemacacheduration",
        "selectmethod",
        "serialization.format",
        "setbigstringtryclob",
        "sqldbmsname",
        "sslcert",
        "ssopassword",
        "ssoprovider",
        "ssouser",
        "supportaccesslinkedmode",
        "supportenhancedsql",
        "supportnativedatatype",
        "supportscatalogsintabledefinitions",
        "supportsschemasintabledefinitions",
        "tenant",
        "testpooledconnection",
        "throwskeynotfound",
        "timestringformat",
        "tokenstorecontext",
        "transactionasbatch",
        "uid",
        "usecacheinaccesslinkedmode",
        "usecolumnlabelascolumnname",
        "useinternalsecurityapi",
        "useplatformsslvalidator",
        "useragent",
        "username",
        "userviewsschemaname",
        "usesso",
        "validatestoredprocedureparameters",
        "webservertimeout"
      });
    }

    bool TrySetValue(string key, object value) {
      // Compacted the same way as in TryGetValue, so a value set under "Cache Tolerance" is found
      // again under "cachetolerance".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The store is offered the key first. Only names it refuses can reach the extra-name map, so
      // a store option never ends up in that map.
      if (this.PropertyManagerInternal.TrySetOption(key, value)) {
        // GetKeyName gives the display name that SetValue uses as the base-dictionary key. For
        // example, "authscheme" maps back to the spaced form the typed properties write.
        string lwrKeyword = this.PropertyManagerInternal.GetKeyName(key);
        // Returning false here makes the indexer throw, because no base-dictionary key is known to
        // mirror the value under.
        if (string.IsNullOrEmpty(lwrKeyword))
          return false;
        SetValue(lwrKeyword, value);
        return true;
      }
      // Listed names and any _persist_ name are kept in the map as strings. Everything else is
      // rejected, and the indexer turns that into an ArgumentException.
      if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        if (UndocumentedProperties.ContainsKey(key)) {
          // Convert.ToString(null) returns an empty string, so assigning null stores "" rather
          // than removing the entry. Numbers are formatted with the current culture.
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          // Add is only reached when the key is absent, so it cannot hit a duplicate-key
          // exception.
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }
      // Returning false signals an unsupported key; the indexer setter then throws InvalidKeyword
      // with the caller's original spelling.
      return false;
    }
  }
}
