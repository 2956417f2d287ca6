/*
 * Exposes Google BigQuery connection options as typed, designer-visible properties on top of
 * DbConnectionStringBuilder. Each typed property reads and writes a member of a lazily created
 * settings object and mirrors the value as text in the base dictionary under its display name,
 * which is what lets the ConnectionString getter emit it later. Text keys go through TryGetValue
 * and TrySetValue, which strip whitespace, lowercase the key, and then try, in order, the settings
 * object, a fixed list of hidden names, and any "_persist_" key; hidden values live in their own
 * dictionary. Assigning ConnectionString detects a platform in the raw text, creates a fresh
 * settings object for it, and hands the recomposed text to the base setter, which feeds each pair
 * back through the overridden indexer. Clear resets the settings and drops the hidden and
 * user-input stores, which are rebuilt empty on next access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using BigQueryConnector;

namespace ZenraRa{
  /// <summary>
  /// The class-level TypeConverter is GoogleBigQueryConnectionStringBuilderPropertySorter, and
  /// DefaultProperty makes a property grid select AuthScheme first when the builder is shown.
  /// </summary>
  [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AuthScheme")]
  public class GoogleBigQueryConnectionStringBuilder: DbConnectionStringBuilder
  {
    /// <summary>
    /// Settings object behind the typed properties and the first lookup stage of TryGetValue and
    /// TrySetValue; created lazily by PropertyManagerInternal and replaced whenever non-empty text
    /// is assigned to ConnectionString.
    /// </summary>
    private BigQueryConnector.ProviderSettings _platPropertyManager;
    /// <summary>
    /// Values of hidden keys (names on the fixed list and "_persist_" keys), keyed by their
    /// whitespace-free lowercase form and held as text; Clear sets the field to null and
    /// UndocumentedProperties recreates it empty.
    /// </summary>
    private Dictionary<String, String> _undocumentedProperties;
    /// <summary>
    /// Record of what SetValue was given, keyed by the normalized name and holding the original
    /// object rather than its text; Clear discards it and UserInputProperties rebuilds it on
    /// demand.
    /// </summary>
    private BigQueryConnector.ConnectionProperties _userInputProperties;
    /// <summary>
    /// Cached copy of the fixed hidden-name list, filled on first use by
    /// ProviderUndocumentedPropertyList and kept across Clear.
    /// </summary>
    private List<String> _providerUndocumentedPropertyList;
    #region Constructors
    /// <summary>
    /// Chains to the string constructor with an empty string, so construction goes through the
    /// empty branch of the ConnectionString setter.
    /// </summary>
    public GoogleBigQueryConnectionStringBuilder()
            : this("")
        {
        }

    /// <summary>
    /// Setting names taken from the settings object on the first read of Keys; the cache is not
    /// rebuilt afterwards, neither when ConnectionString creates a new settings object nor when
    /// Clear runs.
    /// </summary>
    private ReadOnlyCollection<String> _validKeyWords = null;
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Assigning through the ConnectionString property means parsing, platform detection and
    /// settings-object creation all happen here; null or empty text skips platform detection and
    /// only clears state through the base setter.
    /// </summary>
    public GoogleBigQueryConnectionStringBuilder(String connString)
        {
            ConnectionString = connString;
        }
    #endregion
    #region Properties
    /// <summary>
    /// Hidden from the property grid. When nothing has created a settings object yet, it creates
    /// one with a null platform, so typed properties and key lookups work even on a builder whose
    /// text was never set to something non-empty.
    /// </summary>
    [Browsable(false)]
        internal BigQueryConnector.ProviderSettings PropertyManagerInternal
    {
      get
            {
                if (_platPropertyManager == null)
                {
                _platPropertyManager = BigQueryConnector.ProviderSettings.Create(null);
                }
                return _platPropertyManager;
            }
        }
  /// <summary>
  /// Declared on this class over the base property of the same name, so code holding the builder as
  /// this type gets rebuilt text on read and platform-aware parsing on write.
  /// </summary>
  public String ConnectionString
    {
      // Reading does not return the text that was assigned; it rebuilds it from the base
      // dictionary, the settings object and the hidden-value dictionary, documented settings first
      // and hidden values after them.
      get
      {
      {
        // The composer collects the pairs appended below and turns them into the final text at the
        // end.
        XmlDataProvider.ConnectionStringComposer sb = new XmlDataProvider.ConnectionStringComposer();
        String p;
        foreach (var pName in Keys)
        {
          p = (String)pName;
// Keys are emitted in lowercase, so a setting name such as "AuthScheme" would be written as
// "authscheme" whatever case Keys reports.
String key = p.ToLowerInvariant();
Object value;
// ShouldSerialize looks at the base dictionary, which typed setters fill through SetValue, so a
// setting that was never assigned is left out; the value written is then fetched again through
// this[key].
if (ShouldSerialize(key) && TryGetValue(key, out value))
          {
            // this[key] goes through TryGetValue, so the emitted value is the settings object's
            // current one; null passes through as null, and other values are formatted with the
            // invariant culture, so a decimal keeps '.' as separator whatever the current culture.
            sb.Append(key, (this[key] == null ? null : Convert.ToString(this[key], CultureInfo.InvariantCulture)));
          }
              }
        // Hidden values follow the documented settings in the order of the fixed list, and only
        // names on that list are written; keys stored purely because they start with "_persist_"
        // never reach the output.
        foreach (String key in ProviderUndocumentedPropertyList)
        {
        // List entries are already lowercase, so this lowercasing keeps the lookup in line with
        // how TrySetValue stores hidden keys.
        String key2 = key.ToLowerInvariant();
        if (UndocumentedProperties.ContainsKey(key2))
          {
            sb.Append(key2, UndocumentedProperties[key2]);
          }
        }
        return sb.GetConnectionString();
        }
      }
      // Writing rebuilds state: the platform is read from the raw text, a new settings object is
      // created for it, and the pairs are re-read and recomposed before the base setter applies
      // them.
      set
      {
      // Null or empty text bypasses GetPlatform, which calls IndexOf on the string and cannot take
      // null.
      if (String.IsNullOrEmpty(value))
        {
        // The base setter still clears existing state, and in doing so runs the overridden Clear,
        // which resets the settings object's values.
        base.ConnectionString = value;
        }
      else
        {
        {
          // The new settings object has to exist before any pair is applied, so that the base
          // setter below routes each pair into settings for the detected platform; text without
          // the platform keyword gives "odbc".
          _platPropertyManager = BigQueryConnector.ProviderSettings.Create(GetPlatform(value));
          // The reader walks the raw text one pair at a time; GetNextPair returns null after the
          // last pair, which ends the loop.
          XmlDataProvider.ConnectionStringReader parms = new XmlDataProvider.ConnectionStringReader(value);
          XmlDataProvider.ConnectionStringComposer sb = new XmlDataProvider.ConnectionStringComposer();
          XmlDataProvider.ConnectionStringPair kvp;
          while ((kvp = parms.GetNextPair()) != null)
          {
            // Key and value are copied as read, without renaming, filtering or lowercasing.
            sb.Append(kvp.Left, kvp.Right);
          }
          // The base setter parses the recomposed text, calls Clear, and assigns each pair through
          // the overridden indexer, so every key passes through TrySetValue; an unknown key raises
          // the ArgumentException built by InvalidKeyword.
          base.ConnectionString = sb.GetConnectionString();
        }
        }
      }
    }
    /// <summary>
    /// Every typed property below follows one pattern: the getter reads a member of the settings
    /// object, and the setter writes that member and then calls SetValue with the display name.
    /// Here the backing member is AllowBulkInsert and the key is "Allow Aggregate Parameters",
    /// which TryGetValue normalizes to "allowaggregateparameters".
    /// </summary>
    [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Allow Aggregate Parameters")]
        [Description("Allows raw aggregates to be used in parameters when QueryPassthrough is enabled.")]
        public bool AllowAggregateParameters
        {
          // Reads the live settings value rather than the text in the base dictionary, so a value
          // applied through the indexer or through ConnectionString is returned as well.
          get { return PropertyManagerInternal.AllowBulkInsert; }
          set
          {
            // The settings member is updated first, so the getter and TryGetValue already report
            // the new value by the time SetValue records its text.
            PropertyManagerInternal.AllowBulkInsert = value;
            // SetValue stores "True" or "False" in the base dictionary; without that entry
            // ShouldSerialize would be false and the ConnectionString getter would leave this
            // setting out.
            SetValue("Allow Aggregate Parameters", value);
          }
        }
        /// <summary>
        /// Backed by the settings member AuthScheme. The DefaultValue text
        /// "TABLE,EXTERNAL,VIEW,MATERIALIZED_VIEW" only tells designers which value counts as
        /// unchanged; it does not initialize the member.
        /// </summary>
        [DisplayName("Allowed Table Types")]
        [DefaultValue("TABLE,EXTERNAL,VIEW,MATERIALIZED_VIEW")]
        [Description("Specifies what kinds of tables will be visible.")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        public string AllowedTableTypes
        {
          get { return PropertyManagerInternal.AuthScheme; }
          set
          {
            PropertyManagerInternal.AuthScheme = value;
            SetValue("Allowed Table Types", value);
          }
        }
        /// <summary>
        /// Backed by EnableLogging. RefreshProperties.All, which these properties carry, makes a
        /// property grid re-read every value after this one changes.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Allow Large Result Sets")]
        [Category("BigQuery")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Whether or not to allow large datasets to be stored in temporary tables for large datasets.")]
        public bool AllowLargeResultSets
        {
          get { return PropertyManagerInternal.EnableLogging; }
          set
          {
            PropertyManagerInternal.EnableLogging = value;
            SetValue("Allow Large Result Sets", value);
          }
        }
        /// <summary>
        /// Backed by UseCache and stored under "Allow Updates Without Key"; the FilterColumns
        /// description refers to this flag, but this class does not tie the two together.
        /// </summary>
        [Category("BigQuery")]
        [DisplayName("Allow Updates Without Key")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Whether or not to allow update without primary keys.")]
        public bool AllowUpdatesWithoutKey
        {
          get { return PropertyManagerInternal.UseCache; }
          set
          {
            PropertyManagerInternal.UseCache = value;
            SetValue("Allow Updates Without Key", value);
          }
        }
        /// <summary>
        /// Backed by ProjectId. A string setter can receive null, which SetValue hands to the base
        /// indexer as null, and the base indexer treats that as removing the key.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Application Name")]
        [Category("")]
        [Description("An application name in the form application/version. For example, AcmeReporting/1.0.")]
        [RefreshProperties(RefreshProperties.All)]
        public string ApplicationName
        {
          get { return PropertyManagerInternal.ProjectId; }
          set
          {
            PropertyManagerInternal.ProjectId = value;
            SetValue("Application Name", value);
          }
        }
        /// <summary>
        /// Backed by DatasetName and typed as string, so the default "1000" is text and no numeric
        /// range is checked here.
        /// </summary>
        [Category("")]
        [DefaultValue("1000")]
        [Description("The maximum number of rows which will be stored within an audit table.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Audit Limit")]
        public string AuditLimit
        {
          get { return PropertyManagerInternal.DatasetName; }
          set
          {
            PropertyManagerInternal.DatasetName = value;
            SetValue("Audit Limit", value);
          }
        }
        /// <summary>
        /// Backed by TableName; like many properties here it carries an empty Category string.
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [Description("What provider actions should be recorded to audit tables.")]
        [DisplayName("Audit Mode")]
        [RefreshProperties(RefreshProperties.All)]
        public string AuditMode
        {
          get { return PropertyManagerInternal.TableName; }
          set
          {
            PropertyManagerInternal.TableName = value;
            SetValue("Audit Mode", value);
          }
        }
        /// <summary>
        /// Backed by SchemaName and preselected through DefaultProperty. CandidateValue lists
        /// OAuth, OAuthJWT, GCPInstanceAccount and AWSWorkloadIdentity together with the converter
        /// attribute; this setter stores whatever text it gets without checking it against that
        /// list.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Auth Scheme")]
        [Description("The type of authentication to use when connecting to Google BigQuery.")]
        [DefaultValue("OAuth")]
        [CandidateValue("OAuth,OAuthJWT,GCPInstanceAccount,AWSWorkloadIdentity")]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [RefreshProperties(RefreshProperties.All)]
        public string AuthScheme
        {
          get { return PropertyManagerInternal.SchemaName; }
          set
          {
            PropertyManagerInternal.SchemaName = value;
            SetValue("Auth Scheme", value);
          }
        }
        /// <summary>
        /// Backed by IncludeTables; the key "Auto Cache" becomes "autocache" once TryGetValue
        /// strips the space and lowercases it.
        /// </summary>
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [DefaultValue(false)]
        public bool AutoCache
        {
          get { return PropertyManagerInternal.IncludeTables; }
          set
          {
            PropertyManagerInternal.IncludeTables = value;
            SetValue("Auto Cache", value);
          }
        }
        /// <summary>
        /// Backed by ServiceAccountEmail; the key normalizes to "awsworkloadidentityconfig".
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("Configuration properties to provide when using Workload Identity Federation via AWS.")]
        [DisplayName("AWS Workload Identity Config")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSWorkloadIdentityConfig
        {
          get { return PropertyManagerInternal.ServiceAccountEmail; }
          set
          {
            PropertyManagerInternal.ServiceAccountEmail = value;
            SetValue("AWS Workload Identity Config", value);
          }
        }
        /// <summary>
        /// Backed by PrivateKeyPath; the comma-separated options are kept as one unsplit string.
        /// </summary>
        [Category("")]
        [Description("A comma separated list of Google BigQuery options.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Big Query Options")]
        public string BigQueryOptions
        {
          get { return PropertyManagerInternal.PrivateKeyPath; }
          set
          {
            PropertyManagerInternal.PrivateKeyPath = value;
            SetValue("Big Query Options", value);
          }
        }
        /// <summary>
        /// Backed by OAuthClientId and grouped under Authentication.
        /// </summary>
        [DisplayName("Billing Project Id")]
        [Category("Authentication")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The ProjectId of the billing project for executing jobs.")]
        public string BillingProjectId
        {
          get { return PropertyManagerInternal.OAuthClientId; }
          set
          {
            PropertyManagerInternal.OAuthClientId = value;
            SetValue("Billing Project Id", value);
          }
        }
        /// <summary>
        /// Backed by OAuthClientSecret; a list such as SchemaA,SchemaB,SchemaC is stored as one
        /// string and not parsed here.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Browsable Schemas")]
        [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [Category("Schema")]
        public string BrowsableSchemas
        {
          get { return PropertyManagerInternal.OAuthClientSecret; }
          set
          {
            PropertyManagerInternal.OAuthClientSecret = value;
            SetValue("Browsable Schemas", value);
          }
        }
        /// <summary>
        /// Backed by OAuthAccessToken; the nested connection string for the cache database is held
        /// as a single value.
        /// </summary>
        [Description("The connection string for the specified cache database.")]
        [Category("Caching")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Connection")]
        public string CacheConnection
        {
          get { return PropertyManagerInternal.OAuthAccessToken; }
          set
          {
            PropertyManagerInternal.OAuthAccessToken = value;
            SetValue("Cache Connection", value);
          }
        }
        /// <summary>
        /// Backed by OAuthRefreshToken; stored under "Cache Driver", which normalizes to
        /// "cachedriver".
        /// </summary>
        [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        [DefaultValue("")]
        [DisplayName("Cache Driver")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        public string CacheDriver
        {
          get { return PropertyManagerInternal.OAuthRefreshToken; }
          set
          {
            PropertyManagerInternal.OAuthRefreshToken = value;
            SetValue("Cache Driver", value);
          }
        }
        /// <summary>
        /// Backed by ProxyHost. The default keeps the %APPDATA% token as literal text, since
        /// nothing in this class expands it, and FolderSelector is named as its grid editor.
        /// </summary>
        [DefaultValue("%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Cache Location")]
        public string CacheLocation
        {
          get { return PropertyManagerInternal.ProxyHost; }
          set
          {
            PropertyManagerInternal.ProxyHost = value;
            SetValue("Cache Location", value);
          }
        }
        /// <summary>
        /// Backed by UseProxy; default false.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue(false)]
        [DisplayName("Cache Metadata")]
        [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        public bool CacheMetadata
        {
          get { return PropertyManagerInternal.UseProxy; }
          set
          {
            PropertyManagerInternal.UseProxy = value;
            SetValue("Cache Metadata", value);
          }
        }
        /// <summary>
        /// Backed by ProxyUser; the provider namespace is stored as plain text.
        /// </summary>
        [Category("Caching")]
        [DisplayName("Cache Provider")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
        public string CacheProvider
        {
          get { return PropertyManagerInternal.ProxyUser; }
          set
          {
            PropertyManagerInternal.ProxyUser = value;
            SetValue("Cache Provider", value);
          }
        }
        /// <summary>
        /// Backed by the int member ProxyPort. SetValue stores 600 as "600" using Convert.ToString
        /// without a culture argument.
        /// </summary>
        [DisplayName("Cache Tolerance")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        [Category("Caching")]
        [DefaultValue(600)]
        public int CacheTolerance
        {
          get { return PropertyManagerInternal.ProxyPort; }
          set
          {
            PropertyManagerInternal.ProxyPort = value;
            SetValue("Cache Tolerance", value);
          }
        }
        /// <summary>
        /// Backed by ProxyPassword and grouped under OAuth.
        /// </summary>
        [DisplayName("Callback URL")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The URL users return to after authenticating to Google BigQuery via OAuth.")]
        [Category("OAuth")]
        [DefaultValue("")]
        public string CallbackURL
        {
          get { return PropertyManagerInternal.ProxyPassword; }
          set
          {
            PropertyManagerInternal.ProxyPassword = value;
            SetValue("Callback URL", value);
          }
        }
        /// <summary>
        /// Backed by the settings member Timeout, which is a different member from the one behind
        /// the Timeout property further down.
        /// </summary>
        [Description("The DatasetId used to resolve unqualified tables.")]
        [Category("Authentication")]
        [DisplayName("Dataset Id")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string DatasetId
        {
          get { return PropertyManagerInternal.Timeout; }
          set
          {
            PropertyManagerInternal.Timeout = value;
            SetValue("Dataset Id", value);
          }
        }
        /// <summary>
        /// Backed by RetryCount, a string-typed member here.
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        [DisplayName("Default Domain")]
        [RefreshProperties(RefreshProperties.All)]
        public string DefaultDomain
        {
          get { return PropertyManagerInternal.RetryCount; }
          set
          {
            PropertyManagerInternal.RetryCount = value;
            SetValue("Default Domain", value);
          }
        }
        /// <summary>
        /// Backed by PageSize; the space-delimited account list stays one string.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("A space-delimited list of service account emails for delegated requests.")]
        [DefaultValue("")]
        [DisplayName("Delegated Service Accounts")]
        [Category("OAuth")]
        public string DelegatedServiceAccounts
        {
          get { return PropertyManagerInternal.PageSize; }
          set
          {
            PropertyManagerInternal.PageSize = value;
            SetValue("Delegated Service Accounts", value);
          }
        }
        /// <summary>
        /// Backed by MaxRows, a string-typed member here.
        /// </summary>
        [DisplayName("Destination Table")]
        [Description("This property determines where query results are stored in Google BigQuery.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("BigQuery")]
        public string DestinationTable
        {
          get { return PropertyManagerInternal.MaxRows; }
          set
          {
            PropertyManagerInternal.MaxRows = value;
            SetValue("Destination Table", value);
          }
        }
        /// <summary>
        /// Backed by TrackChanges, with true as the designer default.
        /// </summary>
        [DisplayName("Empty Arrays As Null")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("Whether empty arrays are represented as 'null' or as '[]'.")]
        [DefaultValue(true)]
        public bool EmptyArraysAsNull
        {
          get { return PropertyManagerInternal.TrackChanges; }
          set
          {
            PropertyManagerInternal.TrackChanges = value;
            SetValue("Empty Arrays As Null", value);
          }
        }
        /// <summary>
        /// Backed by ShowDataTypes; default false.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("Whether to detect the foreign keys in ODBC.")]
        [DisplayName("Enable Foreign Key Detection")]
        [Category("")]
        public bool EnableForeignKeyDetection
        {
          get { return PropertyManagerInternal.ShowDataTypes; }
          set
          {
            PropertyManagerInternal.ShowDataTypes = value;
            SetValue("Enable Foreign Key Detection", value);
          }
        }
        /// <summary>
        /// Backed by LocationRegion; the key normalizes to "filtercolumns".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Filter Columns")]
        [Description("Please set `AllowUpdatesWithoutKey` to true before you could use this property.")]
        [Category("BigQuery")]
        public string FilterColumns
        {
          get { return PropertyManagerInternal.LocationRegion; }
          set
          {
            PropertyManagerInternal.LocationRegion = value;
            SetValue("Filter Columns", value);
          }
        }
        /// <summary>
        /// Backed by QueryPriority. PasswordPropertyText(true) makes a property grid mask the value
        /// on screen; it does not change how the value is stored here.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [Category("Firewall")]
        [DisplayName("Firewall Password")]
        public string FirewallPassword
        {
          get { return PropertyManagerInternal.QueryPriority; }
          set
          {
            PropertyManagerInternal.QueryPriority = value;
            SetValue("Firewall Password", value);
          }
        }
        /// <summary>
        /// Backed by the int member ConnectionPoolSize; 0 is the designer default.
        /// </summary>
        [DefaultValue(0)]
        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Port")]
        [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        public int FirewallPort
        {
          get { return PropertyManagerInternal.ConnectionPoolSize; }
          set
          {
            PropertyManagerInternal.ConnectionPoolSize = value;
            SetValue("Firewall Port", value);
          }
        }
        /// <summary>
        /// Backed by PoolTimeout; holds a host name or address as text.
        /// </summary>
        [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Server")]
        [Category("Firewall")]
        [DefaultValue("")]
        public string FirewallServer
        {
          get { return PropertyManagerInternal.PoolTimeout; }
          set
          {
            PropertyManagerInternal.PoolTimeout = value;
            SetValue("Firewall Server", value);
          }
        }
        /// <summary>
        /// Backed by DefaultDataset; CandidateValue lists NONE, TUNNEL, SOCKS4 and SOCKS5, and
        /// "NONE" is the designer default.
        /// </summary>
        [DisplayName("Firewall Type")]
        [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [DefaultValue("NONE")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType
        {
          get { return PropertyManagerInternal.DefaultDataset; }
          set
          {
            PropertyManagerInternal.DefaultDataset = value;
            SetValue("Firewall Type", value);
          }
        }
        /// <summary>
        /// Backed by ApiEndpoint; the key normalizes to "firewalluser".
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [DisplayName("Firewall User")]
        public string FirewallUser
        {
          get { return PropertyManagerInternal.ApiEndpoint; }
          set
          {
            PropertyManagerInternal.ApiEndpoint = value;
            SetValue("Firewall User", value);
          }
        }
        /// <summary>
        /// Backed by UseLegacySql, with true as the designer default; the UseLegacySQL property
        /// below is backed by a different member.
        /// </summary>
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Determines whether the provider flattens STRUCT fields into top-level columns.")]
        [DisplayName("Flatten Objects")]
        [Category("Schema")]
        public bool FlattenObjects
        {
          get { return PropertyManagerInternal.UseLegacySql; }
          set
          {
            PropertyManagerInternal.UseLegacySql = value;
            SetValue("Flatten Objects", value);
          }
        }
        /// <summary>
        /// Backed by TempTablePrefix and grouped under Uploading with the folder property that
        /// follows.
        /// </summary>
        [Description("Specifies the name of a GCS bucket to upload bulk data for staging.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("GCS Bucket")]
        [Category("Uploading")]
        public string GCSBucket
        {
          get { return PropertyManagerInternal.TempTablePrefix; }
          set
          {
            PropertyManagerInternal.TempTablePrefix = value;
            SetValue("GCS Bucket", value);
          }
        }
        /// <summary>
        /// Backed by StorageBucket; the key "GCS Bucket Folder" normalizes to "gcsbucketfolder".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the name of the folder in GCSBucket to upload bulk data for staging.")]
        [DisplayName("GCS Bucket Folder")]
        [DefaultValue("")]
        [Category("Uploading")]
        public string GCSBucketFolder
        {
          get { return PropertyManagerInternal.StorageBucket; }
          set
          {
            PropertyManagerInternal.StorageBucket = value;
            SetValue("GCS Bucket Folder", value);
          }
        }
        /// <summary>
        /// Backed by CharsetName; CandidateValue lists Never, OnUse, OnStart and OnCreate, with
        /// "Never" as the designer default.
        /// </summary>
        [Category("")]
        [Description("Indicates the user preference as to when schemas should be generated and saved.")]
        [DisplayName("Generate Schema Files")]
        [CandidateValue("Never,OnUse,OnStart,OnCreate")]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("Never")]
        public string GenerateSchemaFiles
        {
          get { return PropertyManagerInternal.CharsetName; }
          set
          {
            PropertyManagerInternal.CharsetName = value;
            SetValue("Generate Schema Files", value);
          }
        }
        /// <summary>
        /// Backed by EnableCompression; default false.
        /// </summary>
        [DisplayName("Hide Partition Columns")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Category("")]
        [Description("Whether partition tables will show the columns _PARTITIONDATE and _PARTITIONTIME.")]
        public bool HidePartitionColumns
        {
          get { return PropertyManagerInternal.EnableCompression; }
          set
          {
            PropertyManagerInternal.EnableCompression = value;
            SetValue("Hide Partition Columns", value);
          }
        }
        /// <summary>
        /// Backed by AllowLargeResults, which is a different member from the EnableLogging member
        /// behind AllowLargeResultSets.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Include Dual Table")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DefaultValue(false)]
        public bool IncludeDualTable
        {
          get { return PropertyManagerInternal.AllowLargeResults; }
          set
          {
            PropertyManagerInternal.AllowLargeResults = value;
            SetValue("Include Dual Table", value);
          }
        }
        /// <summary>
        /// Backed by ResultCacheTable; CandidateValue lists OFF, REFRESH and GETANDREFRESH, and
        /// "GETANDREFRESH" is the designer default.
        /// </summary>
        [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
        [Category("OAuth")]
        [DisplayName("Initiate OAuth")]
        [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
        [DefaultValue("GETANDREFRESH")]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [RefreshProperties(RefreshProperties.All)]
        public string InitiateOAuth
        {
          get { return PropertyManagerInternal.ResultCacheTable; }
          set
          {
            PropertyManagerInternal.ResultCacheTable = value;
            SetValue("Initiate OAuth", value);
          }
        }
        /// <summary>
        /// Backed by ReadTimeout; CandidateValue lists Streaming, DML, Upload and GCSStaging, with
        /// "Streaming" as the designer default.
        /// </summary>
        [Description("Specifies what kind of method to use when inserting data. By default streaming INSERTs are used.")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [DefaultValue("Streaming")]
        [Category("Uploading")]
        [CandidateValue("Streaming,DML,Upload,GCSStaging")]
        [DisplayName("Insert Mode")]
        public string InsertMode
        {
          get { return PropertyManagerInternal.ReadTimeout; }
          set
          {
            PropertyManagerInternal.ReadTimeout = value;
            SetValue("Insert Mode", value);
          }
        }
        /// <summary>
        /// Backed by the int member MaxRetries; 255 is the designer default and is stored as "255"
        /// once set.
        /// </summary>
        [DisplayName("Limit Key Size")]
        [Description("The maximum length of a primary key column.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(255)]
        public int LimitKeySize
        {
          get { return PropertyManagerInternal.MaxRetries; }
          set
          {
            PropertyManagerInternal.MaxRetries = value;
            SetValue("Limit Key Size", value);
          }
        }
        /// <summary>
        /// Backed by BillingProject. The display name has no spaces, so the key normalizes simply
        /// to "location"; the %APPDATA% path is kept as literal text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        [DefaultValue("%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider\\Schema")]
        [EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Schema")]
        [DisplayName("Location")]
        public string Location
        {
          get { return PropertyManagerInternal.BillingProject; }
          set
          {
            PropertyManagerInternal.BillingProject = value;
            SetValue("Location", value);
          }
        }
        /// <summary>
        /// Backed by QuotaProject; FileSelector is named as its grid editor.
        /// </summary>
        [EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Logfile")]
        [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [DefaultValue("")]
        public string Logfile
        {
          get { return PropertyManagerInternal.QuotaProject; }
          set
          {
            PropertyManagerInternal.QuotaProject = value;
            SetValue("Logfile", value);
          }
        }
        /// <summary>
        /// Backed by KeyFilePassword; the semicolon-separated module list is kept as one string.
        /// </summary>
        [DisplayName("Log Modules")]
        [DefaultValue("")]
        [Category("Logging")]
        [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        [RefreshProperties(RefreshProperties.All)]
        public string LogModules
        {
          get { return PropertyManagerInternal.KeyFilePassword; }
          set
          {
            PropertyManagerInternal.KeyFilePassword = value;
            SetValue("Log Modules", value);
          }
        }
        /// <summary>
        /// Backed by UseServiceAccount; default false.
        /// </summary>
        [DefaultValue(false)]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Map Bigint To Varchar")]
        public bool MapBigintToVarchar
        {
          get { return PropertyManagerInternal.UseServiceAccount; }
          set
          {
            PropertyManagerInternal.UseServiceAccount = value;
            SetValue("Map Bigint To Varchar", value);
          }
        }
        /// <summary>
        /// Backed by UseSslConnection; default false.
        /// </summary>
        [DisplayName("Map To Int")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        public bool MapToInt
        {
          get { return PropertyManagerInternal.UseSslConnection; }
          set
          {
            PropertyManagerInternal.UseSslConnection = value;
            SetValue("Map To Int", value);
          }
        }
        /// <summary>
        /// Backed by SslCertificatePath; the default "-1" is text, not a number.
        /// </summary>
        [DefaultValue("-1")]
        [DisplayName("Map To Long Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [Category("")]
        public string MapToLongVarchar
        {
          get { return PropertyManagerInternal.SslCertificatePath; }
          set
          {
            PropertyManagerInternal.SslCertificatePath = value;
            SetValue("Map To Long Varchar", value);
          }
        }
        /// <summary>
        /// Backed by VerifyServerCertificate, with true as the designer default.
        /// </summary>
        [DisplayName("Map To WVarchar")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [Category("")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        public bool MapToWVarchar
        {
          get { return PropertyManagerInternal.VerifyServerCertificate; }
          set
          {
            PropertyManagerInternal.VerifyServerCertificate = value;
            SetValue("Map To WVarchar", value);
          }
        }
        /// <summary>
        /// Backed by ServerHostname; the tier is text, so no positive-integer check happens here.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("The MaximumBillingTier is a positive integer that serves as a multiplier of the basic price per TB. For example, if you set MaximumBillingTier to 2, the maximum cost for that query will be 2x basic price per TB.")]
        [DisplayName("Maximum Billing Tier")]
        public string MaximumBillingTier
        {
          get { return PropertyManagerInternal.ServerHostname; }
          set
          {
            PropertyManagerInternal.ServerHostname = value;
            SetValue("Maximum Billing Tier", value);
          }
        }
        /// <summary>
        /// Backed by ServerPort; the byte limit is kept as text.
        /// </summary>
        [DisplayName("Maximum Bytes Billed")]
        [Category("")]
        [Description("Limits how many bytes BigQuery will allow a job to consume before it is cancelled.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaximumBytesBilled
        {
          get { return PropertyManagerInternal.ServerPort; }
          set
          {
            PropertyManagerInternal.ServerPort = value;
            SetValue("Maximum Bytes Billed", value);
          }
        }
        /// <summary>
        /// Backed by the int member LoginTimeout; 16000 is the designer default.
        /// </summary>
        [Description("The maximum column size.")]
        [DisplayName("Maximum Column Size")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(16000)]
        public int MaximumColumnSize
        {
          get { return PropertyManagerInternal.LoginTimeout; }
          set
          {
            PropertyManagerInternal.LoginTimeout = value;
            SetValue("Maximum Column Size", value);
          }
        }
        /// <summary>
        /// Backed by the int member CommandTimeout; -1 is the designer default.
        /// </summary>
        [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Logging")]
        [DisplayName("Max Log File Count")]
        [DefaultValue(-1)]
        public int MaxLogFileCount
        {
          get { return PropertyManagerInternal.CommandTimeout; }
          set
          {
            PropertyManagerInternal.CommandTimeout = value;
            SetValue("Max Log File Count", value);
          }
        }
        /// <summary>
        /// Backed by LogFilePath; "100MB" stays text and is not converted to a byte count here.
        /// </summary>
        [DefaultValue("100MB")]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Max Log File Size")]
        [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        public string MaxLogFileSize
        {
          get { return PropertyManagerInternal.LogFilePath; }
          set
          {
            PropertyManagerInternal.LogFilePath = value;
            SetValue("Max Log File Size", value);
          }
        }
        /// <summary>
        /// Backed by the int member LogLevel; -1 is the designer default.
        /// </summary>
        [DisplayName("Max Rows")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [DefaultValue(-1)]
        [Category("")]
        public int MaxRows
        {
          get { return PropertyManagerInternal.LogLevel; }
          set
          {
            PropertyManagerInternal.LogLevel = value;
            SetValue("Max Rows", value);
          }
        }
        /// <summary>
        /// Backed by LogFileSize and also marked with MyBrowsable.
        /// </summary>
        [MyBrowsable()]
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
        [DisplayName("OAuth Access Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthAccessToken
        {
          get { return PropertyManagerInternal.LogFileSize; }
          set
          {
            PropertyManagerInternal.LogFileSize = value;
            SetValue("OAuth Access Token", value);
          }
        }
        /// <summary>
        /// Backed by UserAgentText; the key normalizes to "oauthclientid".
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
        [DisplayName("OAuth Client Id")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientId
        {
          get { return PropertyManagerInternal.UserAgentText; }
          set
          {
            PropertyManagerInternal.UserAgentText = value;
            SetValue("OAuth Client Id", value);
          }
        }
        /// <summary>
        /// Backed by RegionFilter; stored under "OAuth Client Secret".
        /// </summary>
        [DisplayName("OAuth Client Secret")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
        public string OAuthClientSecret
        {
          get { return PropertyManagerInternal.RegionFilter; }
          set
          {
            PropertyManagerInternal.RegionFilter = value;
            SetValue("OAuth Client Secret", value);
          }
        }
        /// <summary>
        /// Backed by SchemaFilter; the lifetime in seconds is kept as text.
        /// </summary>
        [Category("OAuth")]
        [DisplayName("OAuth Expires In")]
        [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthExpiresIn
        {
          get { return PropertyManagerInternal.SchemaFilter; }
          set
          {
            PropertyManagerInternal.SchemaFilter = value;
            SetValue("OAuth Expires In", value);
          }
        }
        /// <summary>
        /// Backed by CatalogFilter; MultilineStringEditor lets a property grid edit the value as
        /// multi-line text.
        /// </summary>
        [Description("The JWT Certificate store.")]
        [Category("JWT OAuth")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("OAuth JWT Cert")]
        [DefaultValue("")]
        [EditorAttribute(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string OAuthJWTCert
        {
          get { return PropertyManagerInternal.CatalogFilter; }
          set
          {
            PropertyManagerInternal.CatalogFilter = value;
            SetValue("OAuth JWT Cert", value);
          }
        }
        /// <summary>
        /// Backed by TableFilter and masked in a property grid by PasswordPropertyText.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [DisplayName("OAuth JWT Cert Password")]
        [Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
        [Category("JWT OAuth")]
        public string OAuthJWTCertPassword
        {
          get { return PropertyManagerInternal.TableFilter; }
          set
          {
            PropertyManagerInternal.TableFilter = value;
            SetValue("OAuth JWT Cert Password", value);
          }
        }
        /// <summary>
        /// Backed by ColumnFilter, with "*" as the designer default.
        /// </summary>
        [Category("JWT OAuth")]
        [DisplayName("OAuth JWT Cert Subject")]
        [Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
        [DefaultValue("*")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthJWTCertSubject
        {
          get { return PropertyManagerInternal.ColumnFilter; }
          set
          {
            PropertyManagerInternal.ColumnFilter = value;
            SetValue("OAuth JWT Cert Subject", value);
          }
        }
        /// <summary>
        /// Backed by ViewHandling. CandidateValue lists twenty store types, and "GOOGLEJSON" is the
        /// designer default.
        /// </summary>
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [Category("JWT OAuth")]
        [DefaultValue("GOOGLEJSON")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
        [DisplayName("OAuth JWT Cert Type")]
        [Description("The type of key store containing the JWT Certificate.")]
        public string OAuthJWTCertType
        {
          get { return PropertyManagerInternal.ViewHandling; }
          set
          {
            PropertyManagerInternal.ViewHandling = value;
            SetValue("OAuth JWT Cert Type", value);
          }
        }
        /// <summary>
        /// Backed by ProcedureHandling; grouped under JWT OAuth.
        /// </summary>
        [Description("The issuer of the Java Web Token.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("JWT OAuth")]
        [DisplayName("OAuth JWT Issuer")]
        public string OAuthJWTIssuer
        {
          get { return PropertyManagerInternal.ProcedureHandling; }
          set
          {
            PropertyManagerInternal.ProcedureHandling = value;
            SetValue("OAuth JWT Issuer", value);
          }
        }
        /// <summary>
        /// Backed by DefaultCollation; the key normalizes to "oauthjwtsubject".
        /// </summary>
        [DisplayName("OAuth JWT Subject")]
        [Description("The user subject for which the application is requesting delegated access.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("JWT OAuth")]
        [DefaultValue("")]
        public string OAuthJWTSubject
        {
          get { return PropertyManagerInternal.DefaultCollation; }
          set
          {
            PropertyManagerInternal.DefaultCollation = value;
            SetValue("OAuth JWT Subject", value);
          }
        }
        /// <summary>
        /// Backed by LocaleName; grouped under OAuth.
        /// </summary>
        [DefaultValue("")]
        [Category("OAuth")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets and refreshes the currently-active OAuth Access Token.")]
        [DisplayName("OAuth Refresh Token")]
        public string OAuthRefreshToken
        {
          get { return PropertyManagerInternal.LocaleName; }
          set
          {
            PropertyManagerInternal.LocaleName = value;
            SetValue("OAuth Refresh Token", value);
          }
        }
        /// <summary>
        /// Backed by TimeZoneName; the default keeps the %DSN% token as literal text, since nothing
        /// in this class substitutes it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
        [EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("OAuth")]
        [DefaultValue("registry://%DSN%")]
        [DisplayName("OAuth Settings Location")]
        public string OAuthSettingsLocation
        {
          get { return PropertyManagerInternal.TimeZoneName; }
          set
          {
            PropertyManagerInternal.TimeZoneName = value;
            SetValue("OAuth Settings Location", value);
          }
        }
        /// <summary>
        /// Backed by DateFormat; the timestamp is held as text.
        /// </summary>
        [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
        [Category("OAuth")]
        [DefaultValue("")]
        [DisplayName("OAuth Token Timestamp")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthTokenTimestamp
        {
          get { return PropertyManagerInternal.DateFormat; }
          set
          {
            PropertyManagerInternal.DateFormat = value;
            SetValue("OAuth Token Timestamp", value);
          }
        }
        /// <summary>
        /// Backed by TimeFormat; stored under "OAuth Verifier".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
        [DisplayName("OAuth Verifier")]
        [DefaultValue("")]
        [Category("OAuth")]
        public string OAuthVerifier
        {
          get { return PropertyManagerInternal.TimeFormat; }
          set
          {
            PropertyManagerInternal.TimeFormat = value;
            SetValue("OAuth Verifier", value);
          }
        }
        /// <summary>
        /// Backed by UseBulkApi; default false.
        /// </summary>
        [Description("Get the data from the specified cache database instead of live Google BigQuery data.")]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Offline")]
        public bool Offline
        {
          get { return PropertyManagerInternal.UseBulkApi; }
          set
          {
            PropertyManagerInternal.UseBulkApi = value;
            SetValue("Offline", value);
          }
        }
        /// <summary>
        /// Backed by BatchSize; a semicolon-separated list is held here as one value.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Other")]
        [Category("")]
        [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        public string Other
        {
          get { return PropertyManagerInternal.BatchSize; }
          set
          {
            PropertyManagerInternal.BatchSize = value;
            SetValue("Other", value);
          }
        }
        /// <summary>
        /// Backed by FetchDirection; the default "100000" is text.
        /// </summary>
        [Category("BigQuery")]
        [DisplayName("Page Size")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("100000")]
        [Description("The number of results to return per page from Google BigQuery.")]
        public string PageSize
        {
          get { return PropertyManagerInternal.FetchDirection; }
          set
          {
            PropertyManagerInternal.FetchDirection = value;
            SetValue("Page Size", value);
          }
        }
        /// <summary>
        /// Backed by ResultSetType; the default "1" is text.
        /// </summary>
        [Category("BigQuery")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("1")]
        [DisplayName("Polling Interval")]
        [Description("This determines how long to wait in seconds, between checks to see if a job has completed.")]
        public string PollingInterval
        {
          get { return PropertyManagerInternal.ResultSetType; }
          set
          {
            PropertyManagerInternal.ResultSetType = value;
            SetValue("Polling Interval", value);
          }
        }
        /// <summary>
        /// Backed by ExecutionMode; grouped under Schema.
        /// </summary>
        [Description("Set this property to define primary keys.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Schema")]
        [DisplayName("Primary Key Identifiers")]
        public string PrimaryKeyIdentifiers
        {
          get { return PropertyManagerInternal.ExecutionMode; }
          set
          {
            PropertyManagerInternal.ExecutionMode = value;
            SetValue("Primary Key Identifiers", value);
          }
        }
        /// <summary>
        /// Backed by JobPriority; the key normalizes to "privateendpointname".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("When connecting over Private Access, this property specifies the name of the custom endpoint.")]
        [DisplayName("Private Endpoint Name")]
        [DefaultValue("")]
        [Category("BigQuery")]
        public string PrivateEndpointName
        {
          get { return PropertyManagerInternal.JobPriority; }
          set
          {
            PropertyManagerInternal.JobPriority = value;
            SetValue("Private Endpoint Name", value);
          }
        }
        /// <summary>
        /// Backed by JobLabel and also marked with MyBrowsable.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("The ProjectId used to resolve unqualified tables and execute jobs.")]
        [DefaultValue("")]
        [MyBrowsable()]
        [Category("Authentication")]
        [DisplayName("Project Id")]
        public string ProjectId
        {
          get { return PropertyManagerInternal.JobLabel; }
          set
          {
            PropertyManagerInternal.JobLabel = value;
            SetValue("Project Id", value);
          }
        }
        /// <summary>
        /// Backed by JobPrefix; CandidateValue lists six schemes, and "BASIC" is the designer
        /// default.
        /// </summary>
        [DefaultValue("BASIC")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [DisplayName("Proxy Auth Scheme")]
        public string ProxyAuthScheme
        {
          get { return PropertyManagerInternal.JobPrefix; }
          set
          {
            PropertyManagerInternal.JobPrefix = value;
            SetValue("Proxy Auth Scheme", value);
          }
        }
        /// <summary>
        /// Backed by a settings member of the same name, with true as the designer default.
        /// </summary>
        [Category("Proxy")]
        [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Auto Detect")]
        public bool ProxyAutoDetect
        {
          get { return PropertyManagerInternal.ProxyAutoDetect; }
          set
          {
            PropertyManagerInternal.ProxyAutoDetect = value;
            SetValue("Proxy Auto Detect", value);
          }
        }
        /// <summary>
        /// Backed by ExportFormat; the semicolon-separated host list is one string.
        /// </summary>
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Exceptions")]
        [DefaultValue("")]
        [Category("Proxy")]
        public string ProxyExceptions
        {
          get { return PropertyManagerInternal.ExportFormat; }
          set
          {
            PropertyManagerInternal.ExportFormat = value;
            SetValue("Proxy Exceptions", value);
          }
        }
        /// <summary>
        /// Backed by ExportPath and masked in a property grid by PasswordPropertyText.
        /// </summary>
        [DisplayName("Proxy Password")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [Description("The password associated with the user specified in the ProxyUser connection property.")]
        [Category("Proxy")]
        public string ProxyPassword
        {
          get { return PropertyManagerInternal.ExportPath; }
          set
          {
            PropertyManagerInternal.ExportPath = value;
            SetValue("Proxy Password", value);
          }
        }
        /// <summary>
        /// Backed by the int member ExportChunkSize; 80 is the designer default.
        /// </summary>
        [DisplayName("Proxy Port")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
        [DefaultValue(80)]
        public int ProxyPort
        {
          get { return PropertyManagerInternal.ExportChunkSize; }
          set
          {
            PropertyManagerInternal.ExportChunkSize = value;
            SetValue("Proxy Port", value);
          }
        }
        /// <summary>
        /// Backed by ImportFormat; holds a host name or address as text.
        /// </summary>
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
        [DefaultValue("")]
        [Category("Proxy")]
        public string ProxyServer
        {
          get { return PropertyManagerInternal.ImportFormat; }
          set
          {
            PropertyManagerInternal.ImportFormat = value;
            SetValue("Proxy Server", value);
          }
        }
        /// <summary>
        /// Backed by ImportPath; CandidateValue lists AUTO, ALWAYS, NEVER and TUNNEL.
        /// </summary>
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [Category("Proxy")]
        [TypeConverter(typeof(GoogleBigQueryConnectionStringBuilderConverter))]
        [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("AUTO")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy SSL Type")]
        public string ProxySSLType
        {
          get { return PropertyManagerInternal.ImportPath; }
          set
          {
            PropertyManagerInternal.ImportPath = value;
            SetValue("Proxy SSL Type", value);
          }
        }
        /// <summary>
        /// Backed by ImportDelimiter; the key normalizes to "proxyuser".
        /// </summary>
        [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("")]
        [DisplayName("Proxy User")]
        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
          get { return PropertyManagerInternal.ImportDelimiter; }
          set
          {
            PropertyManagerInternal.ImportDelimiter = value;
            SetValue("Proxy User", value);
          }
        }
        /// <summary>
        /// Backed by ImportHeaderRow; text such as "TableName=ColumnName;TableName=ColumnName" is
        /// kept as one value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
        [Category("")]
        [DisplayName("Pseudo Columns")]
        public string PseudoColumns
        {
          get { return PropertyManagerInternal.ImportHeaderRow; }
          set
          {
            PropertyManagerInternal.ImportHeaderRow = value;
            SetValue("Pseudo Columns", value);
          }
        }
        /// <summary>
        /// Backed by SkipInvalidRows; default false.
        /// </summary>
        [DefaultValue(false)]
        [Description("This option passes the query to the Google BigQuery server as is.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Query Passthrough")]
        [Category("")]
        public bool QueryPassthrough
        {
          get { return PropertyManagerInternal.SkipInvalidRows; }
          set
          {
            PropertyManagerInternal.SkipInvalidRows = value;
            SetValue("Query Passthrough", value);
          }
        }
        /// <summary>
        /// Backed by AllowSchemaChanges; the key "Readonly" normalizes to "readonly".
        /// </summary>
        [Category("")]
        [DisplayName("Readonly")]
        [Description("Toggles read-only access to Google BigQuery from the provider.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly
        {
          get { return PropertyManagerInternal.AllowSchemaChanges; }
          set
          {
            PropertyManagerInternal.AllowSchemaChanges = value;
            SetValue("Readonly", value);
          }
        }
        /// <summary>
        /// Backed by AllowPartitioning, with true as the designer default.
        /// </summary>
        [Category("Schema")]
        [DisplayName("Refresh View Schemas")]
        [DefaultValue(true)]
        [Description("Allows the provider to determine up-to-date view schemas automatically.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool RefreshViewSchemas
        {
          get { return PropertyManagerInternal.AllowPartitioning; }
          set
          {
            PropertyManagerInternal.AllowPartitioning = value;
            SetValue("Refresh View Schemas", value);
          }
        }
        /// <summary>
        /// Backed by PartitionColumn; grouped under OAuth.
        /// </summary>
        [DefaultValue("")]
        [Description("A service account email to make a delegated request.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("OAuth")]
        [DisplayName("Requesting Service Account")]
        public string RequestingServiceAccount
        {
          get { return PropertyManagerInternal.PartitionColumn; }
          set
          {
            PropertyManagerInternal.PartitionColumn = value;
            SetValue("Requesting Service Account", value);
          }
        }
        /// <summary>
        /// Backed by ClusterColumns; the key normalizes to "rtk".
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        public string RTK
        {
          get { return PropertyManagerInternal.ClusterColumns; }
          set
          {
            PropertyManagerInternal.ClusterColumns = value;
            SetValue("RTK", value);
          }
        }
        /// <summary>
        /// Backed by CacheDirectory; space-delimited scopes are kept as one string.
        /// </summary>
        [Category("OAuth")]
        [DisplayName("Scope")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Identifies the Google API access that your application is requesting. Scopes are space-delimited.")]
        public string Scope
        {
          get { return PropertyManagerInternal.CacheDirectory; }
          set
          {
            PropertyManagerInternal.CacheDirectory = value;
            SetValue("Scope", value);
          }
        }
        /// <summary>
        /// Backed by the settings member UseQueryCache, while the UseQueryCache property below is
        /// backed by LogWarnings.
        /// </summary>
        [DisplayName("Show Table Descriptions")]
        [Description("Controls whether table descriptions are returned via the platform metadata APIs and sys_tables / sys_views.")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool ShowTableDescriptions
        {
          get { return PropertyManagerInternal.UseQueryCache; }
          set
          {
            PropertyManagerInternal.UseQueryCache = value;
            SetValue("Show Table Descriptions", value);
          }
        }
        /// <summary>
        /// Backed by MetadataSource and edited as multi-line text through MultilineStringEditor.
        /// </summary>
        [DefaultValue("")]
        [Category("SSL")]
        [EditorAttribute(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("SSL Server Cert")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
        public string SSLServerCert
        {
          get { return PropertyManagerInternal.MetadataSource; }
          set
          {
            PropertyManagerInternal.MetadataSource = value;
            SetValue("SSL Server Cert", value);
          }
        }
        /// <summary>
        /// Backed by ExtraOptions; the default "10000" is text.
        /// </summary>
        [DisplayName("Storage Page Size")]
        [Category("Storage API")]
        [Description("Specifies the page size to use for Storage API queries.")]
        [DefaultValue("10000")]
        [RefreshProperties(RefreshProperties.All)]
        public string StoragePageSize
        {
          get { return PropertyManagerInternal.ExtraOptions; }
          set
          {
            PropertyManagerInternal.ExtraOptions = value;
            SetValue("Storage Page Size", value);
          }
        }
        /// <summary>
        /// Backed by FetchTimeout; the default "100000" is text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("100000")]
        [Description("The minimum number of rows a query must return to invoke the Storage API.")]
        [Category("Storage API")]
        [DisplayName("Storage Threshold")]
        public string StorageThreshold
        {
          get { return PropertyManagerInternal.FetchTimeout; }
          set
          {
            PropertyManagerInternal.FetchTimeout = value;
            SetValue("Storage Threshold", value);
          }
        }
        /// <summary>
        /// Backed by UploadTimeout; the default "300" is text.
        /// </summary>
        [Description("How long a Storage API connection may remain active before the provider reconnects.")]
        [DisplayName("Storage Timeout")]
        [Category("")]
        [DefaultValue("300")]
        [RefreshProperties(RefreshProperties.All)]
        public string StorageTimeout
        {
          get { return PropertyManagerInternal.UploadTimeout; }
          set
          {
            PropertyManagerInternal.UploadTimeout = value;
            SetValue("Storage Timeout", value);
          }
        }
        /// <summary>
        /// Backed by AllowRetryOnTimeout; default false.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Support Case Sensitive Tables")]
        [Category("")]
        [Description("By default, the provider treats table names as case-insensitive, so if multiple tables have the same name but different casing, only one will be reported in the metadata.")]
        [DefaultValue(false)]
        public bool SupportCaseSensitiveTables
        {
          get { return PropertyManagerInternal.AllowRetryOnTimeout; }
          set
          {
            PropertyManagerInternal.AllowRetryOnTimeout = value;
            SetValue("Support Case Sensitive Tables", value);
          }
        }
        /// <summary>
        /// Backed by KeepAliveInterval; a list such as TableA,TableB,TableC is kept as one string.
        /// </summary>
        [Category("Schema")]
        [DisplayName("Tables")]
        [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string Tables
        {
          get { return PropertyManagerInternal.KeepAliveInterval; }
          set
          {
            PropertyManagerInternal.KeepAliveInterval = value;
            SetValue("Tables", value);
          }
        }
        /// <summary>
        /// Backed by IdleTimeout; the percentage is held as text.
        /// </summary>
        [Description("This determines what percent of a table is sampled with the TABLESAMPLE operator.")]
        [Category("")]
        [DisplayName("Table Sample Percent")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string TableSamplePercent
        {
          get { return PropertyManagerInternal.IdleTimeout; }
          set
          {
            PropertyManagerInternal.IdleTimeout = value;
            SetValue("Table Sample Percent", value);
          }
        }
        /// <summary>
        /// Backed by ReconnectDelay; the dataset prefix default is plain text.
        /// </summary>
        [DisplayName("Temp Table Dataset")]
        [DefaultValue("_EvdeFenTempTableDataset")]
        [Description("The prefix of the dataset that will contain temporary tables when performing bulk UPDATE or DELETE operations.")]
        [Category("Uploading")]
        [RefreshProperties(RefreshProperties.All)]
        public string TempTableDataset
        {
          get { return PropertyManagerInternal.ReconnectDelay; }
          set
          {
            PropertyManagerInternal.ReconnectDelay = value;
            SetValue("Temp Table Dataset", value);
          }
        }
        /// <summary>
        /// Backed by StatusMessageText; the default "300" is text, and the settings member named
        /// Timeout belongs to DatasetId instead.
        /// </summary>
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("300")]
        [DisplayName("Timeout")]
        public string Timeout
        {
          get { return PropertyManagerInternal.StatusMessageText; }
          set
          {
            PropertyManagerInternal.StatusMessageText = value;
            SetValue("Timeout", value);
          }
        }
        /// <summary>
        /// Backed by LogSqlStatements; default false.
        /// </summary>
        [DisplayName("Upper Case Identifiers")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [Category("")]
        public bool UpperCaseIdentifiers
        {
          get { return PropertyManagerInternal.LogSqlStatements; }
          set
          {
            PropertyManagerInternal.LogSqlStatements = value;
            SetValue("Upper Case Identifiers", value);
          }
        }
        /// <summary>
        /// Backed by LogParameterValues; grouped under Storage API.
        /// </summary>
        [Description("Specifies whether to use the Arrow format with BigQuery's Storage API.")]
        [DefaultValue(false)]
        [DisplayName("Use Arrow Format")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Storage API")]
        public bool UseArrowFormat
        {
          get { return PropertyManagerInternal.LogParameterValues; }
          set
          {
            PropertyManagerInternal.LogParameterValues = value;
            SetValue("Use Arrow Format", value);
          }
        }
        /// <summary>
        /// Backed by LogTimings; the key normalizes to "uselegacysql".
        /// </summary>
        [DisplayName("Use Legacy SQL")]
        [Description("Specifies whether to use BigQuery's legacy SQL dialect for this query. By default, Standard SQL will be used.")]
        [Category("BigQuery")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool UseLegacySQL
        {
          get { return PropertyManagerInternal.LogTimings; }
          set
          {
            PropertyManagerInternal.LogTimings = value;
            SetValue("Use Legacy SQL", value);
          }
        }
        /// <summary>
        /// Backed by LogWarnings, with true as the designer default.
        /// </summary>
        [DisplayName("Use Query Cache")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [Description("Specifies whether to use Google BigQuery's built-in query cache.")]
        [Category("BigQuery")]
        public bool UseQueryCache
        {
          get { return PropertyManagerInternal.LogWarnings; }
          set
          {
            PropertyManagerInternal.LogWarnings = value;
            SetValue("Use Query Cache", value);
          }
        }
        /// <summary>
        /// Backed by WarningText; the file path is kept as text.
        /// </summary>
        [DisplayName("User Defined Views")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
        public string UserDefinedViews
        {
          get { return PropertyManagerInternal.WarningText; }
          set
          {
            PropertyManagerInternal.WarningText = value;
            SetValue("User Defined Views", value);
          }
        }
        /// <summary>
        /// Backed by StrictTypeChecking, with true as the designer default.
        /// </summary>
        [Description("Specifies whether to use BigQuery's Storage API for bulk data reads.")]
        [Category("Storage API")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Use Storage API")]
        public bool UseStorageAPI
        {
          get { return PropertyManagerInternal.StrictTypeChecking; }
          set
          {
            PropertyManagerInternal.StrictTypeChecking = value;
            SetValue("Use Storage API", value);
          }
        }
        /// <summary>
        /// Backed by CustomTypeMap; the default "1" is text, and the 1 to 5 range in the
        /// description is not enforced here.
        /// </summary>
        [DisplayName("Verbosity")]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [DefaultValue("1")]
        public string Verbosity
        {
          get { return PropertyManagerInternal.CustomTypeMap; }
          set
          {
            PropertyManagerInternal.CustomTypeMap = value;
            SetValue("Verbosity", value);
          }
        }
        /// <summary>
        /// Backed by CustomFunctionList; a list such as ViewA,ViewB,ViewC is kept as one string.
        /// </summary>
        [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Views")]
        public string Views
        {
          get { return PropertyManagerInternal.CustomFunctionList; }
          set
          {
            PropertyManagerInternal.CustomFunctionList = value;
            SetValue("Views", value);
          }
        }
        /// <summary>
        /// Backed by UseAnsiQuotes, with true as the designer default.
        /// </summary>
        [DisplayName("Wait For Batch Results")]
        [DefaultValue(true)]
        [Category("Uploading")]
        [Description("Whether to wait for the job to complete when using the bulk upload API. Only active when InsertMode is set to Upload.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool WaitForBatchResults
        {
          get { return PropertyManagerInternal.UseAnsiQuotes; }
          set
          {
            PropertyManagerInternal.UseAnsiQuotes = value;
            SetValue("Wait For Batch Results", value);
          }
        }
        /// <summary>
        /// Backed by QuoteCharacter; the key normalizes to "workloadpoolid".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Workload Pool Id")]
        [Description("The ID of your Workload Identity Federation pool.")]
        [Category("")]
        public string WorkloadPoolId
        {
          get { return PropertyManagerInternal.QuoteCharacter; }
          set
          {
            PropertyManagerInternal.QuoteCharacter = value;
            SetValue("Workload Pool Id", value);
          }
        }
        /// <summary>
        /// Backed by EscapeCharacter; grouped with the other Workload properties under an empty
        /// category.
        /// </summary>
        [DisplayName("Workload Project Id")]
        [Description("The ID of the Google Cloud project that hosts your Workload Identity Federation pool.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string WorkloadProjectId
        {
          get { return PropertyManagerInternal.EscapeCharacter; }
          set
          {
            PropertyManagerInternal.EscapeCharacter = value;
            SetValue("Workload Project Id", value);
          }
        }
        /// <summary>
        /// Backed by the settings member ApplicationName, while the ApplicationName property is
        /// backed by ProjectId.
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Workload Provider Id")]
        [Description("The ID of your Workload Identity Federation pool provider.")]
        public string WorkloadProviderId
        {
          get { return PropertyManagerInternal.ApplicationName; }
          set
          {
            PropertyManagerInternal.ApplicationName = value;
            SetValue("Workload Provider Id", value);
          }
        }
        #endregion
    #region DbConnectionStringBuilder overrides
        /// <summary>
        /// Text-key access used by callers and by the base class. Both directions normalize the
        /// key, so "Auth Scheme", "authscheme" and "AUTH SCHEME" reach the same entry.
        /// </summary>
        public override Object this[String key]
        {
            get
            {
                Object value = null;
                // A key that TryGetValue recognizes can still give null, for example a listed
                // hidden name that was never set; only unrecognized keys throw.
                if (TryGetValue(key, out value))
                {
                    return value;
                }
                throw InvalidKeyword(key);
            }
            set
            {
                // TrySetValue returns false for unknown keys and for known settings whose name
                // comes back empty; both raise the same "Keyword not supported" error.
                if (!TrySetValue(key, value))
                {
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// Resets three kinds of state: the base dictionary, the settings object's values, and the
        /// two lazily built stores, which come back empty on next access. The cached key list and
        /// hidden-name list are kept.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // Going through PropertyManagerInternal creates the settings object first if none
            // exists, so Clear works even before any has been made.
            PropertyManagerInternal.ResetSettings();
            _undocumentedProperties = null;
            _userInputProperties = null;
        }

        /// <summary>
        /// Reports the setting names known to the settings object rather than the keys present in
        /// the base dictionary, so it lists known settings whether set or not and leaves hidden
        /// keys out.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                if (_validKeyWords == null)
                {
                    List<String> keywords = PropertyManagerInternal.ListSettingNames();

                    // ToArray copies the names, and the read-only wrapper keeps callers from
                    // changing the cached list.
                    _validKeyWords = new ReadOnlyCollection<String>(keywords.ToArray());    
                }                
                return _validKeyWords;
            }
        }

        /// <summary>
        /// Remove the key/value pair (and corresponding name/value pair in connection string)
        /// </summary>
        /// <param name="key">The keyword to remove</param>
        public override bool Remove(String key)
        {
            // Hidden keys are tried first in their whitespace-free lowercase form; for example
            // Remove("Connect Timeout") removes "connecttimeout" and returns true if it was
            // stored.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // Otherwise the normalized key is mapped to the name GetSetting returns for it; when
            // that is empty, the caller's key is used unchanged.
            string displayName = PropertyManagerInternal.GetSetting(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            // Returns true only when the base dictionary held the entry and the settings object
            // also reports the name as one of its settings.
            if (base.Remove(key) && PropertyManagerInternal.ContainsSetting(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the settings object with the keyword exactly as given, without the whitespace
        /// stripping and lowercasing TryGetValue applies, then falls back to the base dictionary; a
        /// value held only in UndocumentedProperties is not found here.
        /// </summary>
        public override Boolean ContainsKey(String keyword)
        {
            if (PropertyManagerInternal.HasSetting(keyword))
            {
                return true;
            }

            return base.ContainsKey(keyword);
        }        
    #endregion

        /// <summary>
        /// Picks the client platform from the raw connection string before any parsing. It defaults
        /// to "odbc" when the "EvdeFenApp" keyword is absent, when it ends the string, or when it
        /// runs straight into other characters. Example: "a=1;EvdeFenApp=excel;b=2" gives "excel",
        /// and "EvdeFenAppX=1" stays "odbc".
        /// </summary>
        private static string GetPlatform(string connString)
    {
      string returnValue = "odbc"; // ODBC Connection
    // The search is ordinal and case-sensitive, so "evdefenapp=x" is not detected and the
    // platform stays "odbc".
    int ix = connString.IndexOf("EvdeFenApp");
    // Keyword length, used to look at the character that directly follows the keyword.
    int ixLength = "EvdeFenApp".Length;
    // Ensure EvdeFenApp found and not at end of connection string || inside another parameter
    if (ix > -1 && (ix + ixLength) < connString.Length)
    {
      // A space is accepted as well as '=', so "keyword =value" still qualifies; the value is then
      // taken after the first '=' inside the segment.
      if (connString[ix + ixLength] == ' ' || connString[ix + ixLength] == '=')
      {
        // Product/platform was provided so grab it.
        int ix2 = connString.IndexOf(";", ix);
        // The segment runs from the keyword to the next ';' after it, or to the end of the string
        // when no ';' follows.
        string platformValue = String.Empty;
        if (ix2 > -1)
        {
          platformValue = connString.Substring(ix, ix2 - ix);
        }
        else
        {
          // With no trailing ';' the rest of the string forms the segment, so text that ends with
          // the keyword set to excel still gives "excel".
          platformValue = connString.Substring(ix);
        }
        int eqIndex = platformValue.IndexOf("=");
        // "EvdeFenApp=" with nothing after it leaves the default "odbc" in place.
        if (eqIndex > -1 && ((eqIndex + 1) < platformValue.Length))
        {
          // The value is taken verbatim, with no trimming or lowercasing, so "= Excel" yields "
          // Excel" with its leading space.
          returnValue = platformValue.Substring(eqIndex + 1);
        }
      }
    }
    return returnValue;
  }


    /// <summary>
    /// Builds the ArgumentException without throwing it; the indexer throws it, so the stack trace
    /// starts at the indexer.
    /// </summary>
    private Exception InvalidKeyword(string keyword)
    {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Used by the typed setters and by TrySetValue. It writes the text form under the key as
    /// given, with spaces (e.g. "Cache Tolerance"), into the base dictionary, then records the
    /// original object under the normalized key "cachetolerance".
    /// </summary>
    private void SetValue(string key, object value)
    {
      // Convert.ToString without a culture uses the current culture, unlike the invariant
      // formatting in the ConnectionString getter; a null value makes the base indexer remove the
      // key instead of storing it.
      base[key] = (value == null ? null : Convert.ToString(value));
      string normKey = regex.Replace(key, string.Empty).ToLowerInvariant();
      // Receives the raw object, so the user-input record keeps an int as an int and a bool as a
      // bool rather than their text.
      UserInputProperties.Set(normKey, value);
    }

    /// <summary>
    /// Matches runs of whitespace; key lookups replace them with nothing before lowercasing, e.g.
    /// "Proxy  SSL Type" becomes "proxyssltype". The instance is static and shared by all builders.
    /// </summary>
    private static Regex regex = new Regex(@"\s+");

      /// <summary>
      /// The lookup order decides which store answers: the settings object first, then the fixed
      /// hidden-name list, then any "_persist_" key, and anything else is unknown. Listed hidden
      /// names and "_persist_" keys report success even when nothing was stored, with value null.
      /// </summary>
      public override bool TryGetValue(String key, out Object value)
      {
          // The parameter itself is overwritten, so the later stages see only the normalized key.
          key = regex.Replace(key, string.Empty).ToLowerInvariant();
          value = null;
          // Settings come first, so a name known to the settings object is answered from there
          // even if it also appears on the hidden list.
          if (PropertyManagerInternal.TryGetSetting(key, out value))
          {
              return true;
          }
          else if (ProviderUndocumentedPropertyList.Contains(key))
          {
            // A listed name that was never set gives null together with true, e.g. this["pwd"]
            // before any assignment returns null instead of throwing.
            if (UndocumentedProperties.ContainsKey(key))
            {
              value = UndocumentedProperties[key];
            }
            else
            {
              value = null;
            }
            return true;
          }
          else if (key.StartsWith("_persist_"))
          {
            // Any suffix after the "_persist_" prefix is accepted, so "_Persist_Abc" normalizes to
            // "_persist_abc" and reads as null until it is set.
            value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
            return true;
          }
          else
          {
              return false;
          }
      }

    /// <summary>
    /// Creates the dictionary on demand so it exists again after Clear nulls the field. It uses the
    /// default ordinal comparer, which works because the callers in this class lowercase keys
    /// before using it.
    /// </summary>
    internal Dictionary<String, String> UndocumentedProperties
    {
      get
                {
                    if (_undocumentedProperties == null)
                    {
                      _undocumentedProperties = new Dictionary<String, String>();
                    }
                    return _undocumentedProperties;
                }
    }

    /// <summary>
    /// Creates the user-input record on demand; after Clear it starts empty and refills through
    /// SetValue.
    /// </summary>
    internal BigQueryConnector.ConnectionProperties UserInputProperties
    {
      get
                {
                    if (_userInputProperties == null)
                    {
                        _userInputProperties = new BigQueryConnector.ConnectionProperties();
                    }
                    return _userInputProperties;
                }
    }

    /// <summary>
    /// Builds the hidden-name list on first access and reuses it after that.
    /// </summary>
    private List<String> ProviderUndocumentedPropertyList
    {
      get
                {
                    if (_providerUndocumentedPropertyList == null)
                    {
                        _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                    }
                    return _providerUndocumentedPropertyList;
                }
    }

    /// <summary>
    /// Fixed names accepted as hidden keys, all written lowercase and without whitespace to match
    /// what TryGetValue and TrySetValue produce; an entry with spaces or capitals could never
    /// match. The list order sets the order in which hidden values appear in ConnectionString.
    /// </summary>
    private static List<String> GetDefaultUndocumentedPropertyList()
    {
      return new List<String>(new String[] {"allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "fixedexpirationdate", "fixedgcsfilename", "fixedjobid", "fixedmimedelimiter", "fixedtemptablename", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "insertpartitionfilter", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "password", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prettyprint", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "streambatchsize", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "supportunboundedcolumns", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "unnestarrays", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "user", "useragent", "username", "userviewsschemaname", "usestreaminginserts", "validatestoredprocedureparameters", "webservertimeout" });
    }

    /// <summary>
    /// Setting a value follows the same order as reading one. A known platform setting is applied
    /// to the settings object first; otherwise a listed hidden property or a "_persist_" key is
    /// stored as text; any other key makes the indexer throw.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      // Same normalization as TryGetValue, so reading and writing agree on the key, e.g. "Proxy
      // Port" becomes "proxyport".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // A true result from SetSetting sends the key down the documented-setting path.
      if (PropertyManagerInternal.SetSetting(key, value))
      {
        // GetSetting supplies the name under which SetValue stores the text; an empty result makes
        // the call report failure even though SetSetting has already run.
        string text = PropertyManagerInternal.GetSetting(key);
        if (StringUtils.IsNullOrEmpty(text))
        {
          return false;
        }

        // Passing the original object lets SetValue keep both the text in the base dictionary and
        // the typed value in the user-input record.
        SetValue(text, value);
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
      {
        // A repeated assignment overwrites the stored text; values go through Convert.ToString, so
        // null is stored as an empty string rather than removing the key.
        if (UndocumentedProperties.ContainsKey(key))
        {
          UndocumentedProperties[key] = Convert.ToString(value);
        }
        else
        {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }

        // Hidden keys never touch the base dictionary or UserInputProperties; they reach
        // ConnectionString only through its second loop.
        return true;
      }
      else
      {
        // Unknown keys fall through to false, which the indexer turns into the InvalidKeyword
        // exception.
        return false;
      }
    }
  }
}
