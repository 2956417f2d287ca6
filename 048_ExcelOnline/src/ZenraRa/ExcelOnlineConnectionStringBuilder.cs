/*
 * Keeps the options of an Excel Online connection both as typed backing fields and as text entries
 * in the base DbConnectionStringBuilder store, and converts between them and a connection string.
 * Assigning ConnectionString re-encodes the pairs and lets the base parser send each one through
 * the overridden indexer into TrySetValue, which normalizes the key, converts the value and calls
 * a typed property setter; that setter writes its field and mirrors a string copy under the spaced
 * display key. Reading ConnectionString walks Keys, emits only options present in the base store,
 * then appends hidden options held in UndocumentedProperties. Each option name is restated by hand
 * in Keys, Clear, Remove, ContainsKey, TryGetValue and TrySetValue, so a new option must be added
 * to all of them.
 */
namespace ZenraRa {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows.Forms.Design;
    using System.Windows.Forms;
    using System.ComponentModel.Design;
    using System.Web.UI.Design;
    /// <summary>
    /// DefaultProperty names AuthScheme as the property a designer such as a property grid selects
    /// first; the TypeConverter named on the next attribute is what the component model asks when
    /// it builds this builder's property list.
    /// </summary>
    [DefaultProperty("AuthScheme")]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderPropertySorter))]
    public class ExcelOnlineConnectionStringBuilder : DbConnectionStringBuilder {
        /// <summary>
        /// Backing fields hold the typed value of each option; Clear, which the constructor calls,
        /// gives them their defaults, and the getters and TryGetValue return these fields even when
        /// the base store has no entry for the option.
        /// </summary>
        private bool _AllowFormula;
        private string _AuthScheme;
        private bool _AutoCache;
        private string _AzureEnvironment;
        private string _AzureTenant;
        private string _BrowsableSchemas;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private string _CacheProvider;
        private int _CacheTolerance;
        private string _CallbackURL;
        private string _DefineTables;
        private string _Drive;
        private string _FirewallPassword;
        private int _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private bool _Header;
        private bool _IncludeSharePointSites;
        private string _InitiateOAuth;
        private string _Location;
        private string _Logfile;
        private string _LogModules;
        private int _MaximumColumnSize;
        private int _MaxLogFileCount;
        private string _MaxLogFileSize;
        private int _MaxRows;
        private string _OAuthAccessToken;
        private string _OAuthClientId;
        private string _OAuthClientSecret;
        private string _OAuthExpiresIn;
        private string _OAuthGrantType;
        private string _OAuthJWTCert;
        private string _OAuthJWTCertPassword;
        private string _OAuthJWTCertSubject;
        private string _OAuthJWTCertType;
        private string _OAuthJWTIssuer;
        private string _OAuthJWTSubject;
        private string _OAuthRefreshToken;
        private string _OAuthSettingsLocation;
        private string _OAuthTokenTimestamp;
        private string _OAuthVerifier;
        private bool _Offline;
        private string _Other;
        private int _Pagesize;
        private string _ProxyAuthScheme;
        private bool _ProxyAutoDetect;
        private string _ProxyExceptions;
        private string _ProxyPassword;
        private int _ProxyPort;
        private string _ProxyServer;
        private string _ProxySSLType;
        private string _ProxyUser;
        private string _PseudoColumns;
        private bool _Readonly;
        private int _RowScanDepth;
        private string _RTK;
        private string _SharepointURL;
        private bool _ShowSharedDocuments;
        private string _SSLServerCert;
        private string _Tables;
        private int _Timeout;
        private string _TypeDetectionScheme;
        private bool _UsePagination;
        private string _UserDefinedViews;
        private bool _UseSandbox;
        private bool _UseSimpleNames;
        private string _ValueInputOption;
        private string _ValueRenderOption;
        private string _Verbosity;
        private string _Views;
        private string _Workbook;
        /// <summary>
        /// Matches runs of whitespace; TryGetValue, TrySetValue and the first step of Remove
        /// replace them with nothing, so "Cache Location", "cache  location" and "CacheLocation"
        /// all normalize to "cachelocation" once lowercased. It is static and shared by all
        /// instances.
        /// </summary>
        private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\s+");
        /// <summary>
        /// Hidden option values keyed by normalized name (lowercase, no whitespace); created on
        /// first use through UndocumentedProperties and set back to null by Clear. TrySetValue
        /// writes hidden values only here, never to the base store.
        /// </summary>
        private Dictionary<string,string> _undocumentedProperties;
        /// <summary>
        /// Per-instance list of hidden option names, filled lazily from
        /// GetDefaultUndocumentedPropertyList; TrySetValue accepts a key as a hidden option only
        /// when it is in this list or starts with the _persist_ prefix.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;
        /// <summary>
        /// Chains to the string constructor with an empty string, which leaves every option at its
        /// Clear default and the base store empty.
        /// </summary>
        public ExcelOnlineConnectionStringBuilder() : this("") {
        }
        /// <summary>
        /// Display keys returned by Keys, built on first access and then reused; the set is fixed,
        /// so Clear does not reset it.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Case-insensitive ordinal comparer for the option-name checks in Remove, ContainsKey,
        /// TryGetValue and TrySetValue; its initializer runs before any constructor body, so it is
        /// ready when the constructor's ConnectionString assignment calls back into TrySetValue.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Options absent from connString keep the values Clear gives them, because defaults are in
        /// place before any pair is parsed.
        /// </summary>
        public ExcelOnlineConnectionStringBuilder(string connString) {
            Clear();
            this.ConnectionString = connString;
        }
        /// <summary>
        /// This property hides the base ConnectionString rather than overriding it, so code holding
        /// the object as a DbConnectionStringBuilder reads and writes the base version, which
        /// neither re-encodes pairs nor appends the hidden options that this getter adds.
        /// </summary>
        public string ConnectionString {
            get {
                System.Text.StringBuilder tmpBuilder = new System.Text.StringBuilder();
                string newKeyword;
                string keyword;
                object value;
                // Walks display keys in the order Keys lists them, so documented options are
                // written in that fixed order whatever order they were set in.
                foreach (string tmp_loopVar_0 in this.Keys) {
                    keyword = tmp_loopVar_0;
                    // Lowercasing keeps the spaces, so the emitted key reads like "cache
                    // location"; TryGetValue strips them, and the base store still finds the
                    // lowercase form because its keys compare without regard to case.
                    newKeyword = keyword.ToLowerInvariant();
                    // ShouldSerialize is true only when the base store holds the key, which
                    // happens after a property setter has run; options left untouched are omitted
                    // even though TryGetValue returns a value for them. Example: after
                    // CacheTolerance = 300 the key "cache tolerance" passes and its value is
                    // written as "300", while an untouched Timeout is skipped although its getter
                    // returns 60.
                    if (this.ShouldSerialize(newKeyword) && this.TryGetValue(newKeyword, out value)) {
                        // The indexer runs TryGetValue again and the invariant culture fixes how
                        // numbers and booleans become text, so true is written as "True" and -1 as
                        // "-1"; a null value is passed on as null instead of being converted.
                        tmpBuilder.AppendAndEscapeDelimValue(newKeyword,this[newKeyword] == null ? null :  Convert.ToString(this[newKeyword], CultureInfo.InvariantCulture));
                    }
                }
                // Hidden options follow in the order of the provider list; only names with a
                // stored value are written, and keys saved under the _persist_ prefix are not in
                // that list, so they do not appear in the returned string.
                foreach (string tmp_loopVar_1 in ProviderUndocumentedPropertyList) {
                    keyword = tmp_loopVar_1;
                    newKeyword = keyword.ToLowerInvariant();
                    if (UndocumentedProperties.ContainsKey(newKeyword)) {
                        // Values go out exactly as stored, with no culture conversion, because
                        // TrySetValue already turned them into strings.
                        tmpBuilder.AppendAndEscapeDelimValue(newKeyword,UndocumentedProperties[newKeyword]);
                    }
                }
                // A builder with no option set and no hidden value stored returns an empty string
                // here.
                string connectionString = tmpBuilder.ToString();
                return connectionString;
            }
            // Rebuilds the text from the pairs the iterator yields and hands it to the base
            // setter, which clears the builder through the overridden Clear and stores each pair
            // through the overridden indexer; that indexer reaches TrySetValue, so typed fields
            // and hidden options are filled from the string, and an unrecognized key ends in
            // ArgumentException.
            set {
                // Null or empty input skips the iterator; the base setter still clears, so every
                // option returns to its default and every hidden value is dropped.
                if (String.IsNullOrEmpty(value)) {
                    base.ConnectionString = value;
                    return;
                }
                // Next returns null when no pair is left; while it returns non-null, the current
                // pair is read from Tuple.
                CupleIterator i = new CupleIterator(value);
                System.Text.StringBuilder tmpBuilder = new System.Text.StringBuilder();
                while ((i.Next() != null)) {
                    // Item1 is written as the key and Item2 as the value, so the base parser sees
                    // text re-encoded by AppendAndEscapeDelimValue rather than the caller's own
                    // quoting.
                    tmpBuilder.AppendAndEscapeDelimValue(i.Tuple.Item1,i.Tuple.Item2);
                }
                // For a pair of Timeout and 30 this ends with TrySetValue setting Timeout to 30
                // and the base store holding "30" under the key "Timeout".
                base.ConnectionString = tmpBuilder.ToString();
            }
        }
        /// <summary>
        /// Indicates whether the value of a cell starting with an equal sign (=) should be assumed to be a formula and passed straight through.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DefaultValue(true)]
        [Category("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
        [DisplayName("Allow Formula")]
        public bool AllowFormula {
            // Returns the backing field, which Clear sets to true, so a fresh builder reads true
            // although the base store has no entry and ConnectionString leaves the option out.
            get {
                bool value = _AllowFormula;
                return value;
            }
            // Reached directly or from the indexer through TrySetValue, where Convert.ToBoolean
            // turns "false" into false; the field is written before SetValue, so a later
            // TryGetValue sees the new value.
            set {
                _AllowFormula = value;
                // The base store receives "True" or "False" under the spaced display key, and that
                // entry is what makes ConnectionString emit "allow formula".
                this.SetValue("Allow Formula",value);
            }
        }
        /// <summary>
        /// Used to indicate the Authentication Scheme to use when connecting to Microsoft Excel Online.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• AzureAD<br/>• AzureMSI<br/>• AzureServicePrincipal
        /// </value>
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [DefaultValue("AzureAD")]
        [Category("Authentication")]
        [DisplayName("Auth Scheme")]
        [Description("The type of authentication to use when connecting to Microsoft Excel Online.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [CandidateValue("AzureAD,AzureMSI,AzureServicePrincipal")]
        public string AuthScheme {
            // Reads "AzureAD" after Clear, and again after Remove("Auth Scheme") drops a value
            // that had been set.
            get {
                string value = _AuthScheme;
                return value;
            }
            // "Auth Scheme", "authscheme" and "AUTH SCHEME" all arrive here through TrySetValue;
            // the setter does not check the value against the supported list, so any string is
            // kept as given.
            set {
                _AuthScheme = value;
                // Writing the base entry is what lets ShouldSerialize report this option, so even
                // a value equal to the default "AzureAD" is emitted once assigned.
                this.SetValue("Auth Scheme",value);
            }
        }
        /// <summary>
        /// Automatically Caches SELECT queries to a specified cache database.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [Category("Caching")]
        [DisplayName("Auto Cache")]
        [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
        [DefaultValue(false)]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public bool AutoCache {
            get {
                bool value = _AutoCache;
                return value;
            }
            // The boolean parse happens in TrySetValue before this setter runs, so "Auto
            // Cache=yes" fails there with FormatException and this field keeps its previous value.
            set {
                _AutoCache = value;
                this.SetValue("Auto Cache",value);
            }
        }
        /// <summary>
        /// The Azure Environment to use when establishing a connection.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• GLOBAL<br/>• CHINA<br/>• USGOVT<br/>• USGOVTDOD
        /// </value>
        [Description("The Azure Environment to use when establishing a connection.")]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [Category("Azure Authentication")]
        [DisplayName("Azure Environment")]
        [CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
        [DefaultValue("GLOBAL")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string AzureEnvironment {
            // Returns the stored text unchanged; the default is "GLOBAL".
            get {
                string value = _AzureEnvironment;
                return value;
            }
            // Stores the text as given, case included, so "global" and "GLOBAL" stay different
            // strings here.
            set {
                _AzureEnvironment = value;
                this.SetValue("Azure Environment",value);
            }
        }
        /// <summary>
        /// The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
        [Category("Azure Authentication")]
        [MyBrowsable]
        [DisplayName("Azure Tenant")]
        [DefaultValue("")]
        public string AzureTenant {
            get {
                string value = _AzureTenant;
                return value;
            }
            // An empty value assigned explicitly is still written to the base store and so appears
            // in ConnectionString with an empty value, unlike an option never assigned.
            set {
                _AzureTenant = value;
                this.SetValue("Azure Tenant",value);
            }
        }
        /// <summary>
        /// Restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Browsable Schemas")]
        [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
        [Category("Schema")]
        [DefaultValue("")]
        public string BrowsableSchemas {
            get {
                string value = _BrowsableSchemas;
                return value;
            }
            // Holds the comma-separated text as one string; nothing in this class splits or
            // validates the names.
            set {
                _BrowsableSchemas = value;
                this.SetValue("Browsable Schemas",value);
            }
        }
        /// <summary>
        /// Specifies the connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
        /// </summary>
        [Category("Caching")]
        [DisplayName("Cache Connection")]
        [DefaultValue("")]
        [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string CacheConnection {
            get {
                string value = _CacheConnection;
                return value;
            }
            // Matched in TrySetValue as "cacheconnection", separate from hidden names such as
            // "cachestatusconnection", because each branch compares the whole normalized key.
            set {
                _CacheConnection = value;
                this.SetValue("Cache Connection",value);
            }
        }
        /// <summary>
        /// Specifies the path to the cache when caching to a file.
        /// </summary>
        [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        [DisplayName("Cache Location")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("%APPDATA%\\EvdeFen\\ExcelOnline Data Provider")]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        public string CacheLocation {
            // The default path keeps the %APPDATA% token unexpanded; nothing in this class expands
            // environment variables, and the same literal appears in Clear and Remove.
            get {
                string value = _CacheLocation;
                return value;
            }
            // The FolderSelector editor only affects design-time editing; assignments from code or
            // the indexer store any string here.
            set {
                _CacheLocation = value;
                this.SetValue("Cache Location",value);
            }
        }
        /// <summary>
        /// This property determines whether or not to cache the table metadata to a file store.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DisplayName("Cache Metadata")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Caching")]
        [Description("This property determines whether or not to cache the table metadata to a file store.")]
        [DefaultValue(false)]
        public bool CacheMetadata {
            get {
                bool value = _CacheMetadata;
                return value;
            }
            // Default false; Remove("Cache Metadata") puts false back only when the base store
            // held the key.
            set {
                _CacheMetadata = value;
                this.SetValue("Cache Metadata",value);
            }
        }
        /// <summary>
        /// The name of the provider to be used to cache data.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Cache Provider")]
        [Category("Caching")]
        [Description("The name of the provider to be used to cache data.")]
        public string CacheProvider {
            get {
                string value = _CacheProvider;
                return value;
            }
            // Stored as a plain string; the provider name is not looked up or checked here.
            set {
                _CacheProvider = value;
                this.SetValue("Cache Provider",value);
            }
        }
        /// <summary>
        /// The tolerance for stale data in the cache specified in seconds when using AutoCache .
        /// </summary>
        [DefaultValue(600)]
        [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Caching")]
        [DisplayName("Cache Tolerance")]
        public int CacheTolerance {
            // TryGetValue boxes this int, so the indexer returns 600 as an Int32 on a fresh
            // builder, not the text "600".
            get {
                int value = _CacheTolerance;
                return value;
            }
            // Convert.ToInt32 in TrySetValue turns "300" into 300; SetValue then stores "300",
            // which ConnectionString writes under "cache tolerance".
            set {
                _CacheTolerance = value;
                this.SetValue("Cache Tolerance",value);
            }
        }
        /// <summary>
        /// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Callback URL")]
        [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
        [Category("OAuth")]
        public string CallbackURL {
            get {
                string value = _CallbackURL;
                return value;
            }
            // Kept as given; no URL parsing or validation takes place in this setter or in
            // TrySetValue.
            set {
                _CallbackURL = value;
                this.SetValue("Callback URL",value);
            }
        }
        /// <summary>
        /// Assign table names to ranges.
        /// </summary>
        [DefaultValue("")]
        [Description("Assign table names to ranges.")]
        [DisplayName("Define Tables")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Connection")]
        public string DefineTables {
            get {
                string value = _DefineTables;
                return value;
            }
            // The normalized key "definetables" is separate from "tables", so Define Tables and
            // Tables never overwrite each other.
            set {
                _DefineTables = value;
                this.SetValue("Define Tables",value);
            }
        }
        /// <summary>
        /// The Id of the drive.
        /// </summary>
        [Category("Connection")]
        [Description("The Id of the drive.")]
        [DisplayName("Drive")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        public string Drive {
            get {
                string value = _Drive;
                return value;
            }
            // Only the exact normalized key "drive" reaches here; "Driver" normalizes to "driver",
            // which is a hidden name and goes to UndocumentedProperties instead.
            set {
                _Drive = value;
                this.SetValue("Drive",value);
            }
        }
        /// <summary>
        /// A password used to authenticate to a proxy-based firewall.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [DisplayName("Firewall Password")]
        [Description("A password used to authenticate to a proxy-based firewall.")]
        [Category("Firewall")]
        public string FirewallPassword {
            get {
                string value = _FirewallPassword;
                return value;
            }
            // PasswordPropertyText masks the value only in a property grid; once set it is written
            // into ConnectionString in the same way as other options.
            set {
                _FirewallPassword = value;
                this.SetValue("Firewall Password",value);
            }
        }
        /// <summary>
        /// The TCP port for a proxy-based firewall.
        /// </summary>
        [DisplayName("Firewall Port")]
        [DefaultValue(0)]
        [Category("Firewall")]
        [Description("The TCP port for a proxy-based firewall.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public int FirewallPort {
            get {
                int value = _FirewallPort;
                return value;
            }
            // Default 0; TrySetValue converts with Convert.ToInt32, so "1080" gives 1080 and a
            // number above Int32.MaxValue throws OverflowException before this setter runs.
            set {
                _FirewallPort = value;
                this.SetValue("Firewall Port",value);
            }
        }
        /// <summary>
        /// The name or IP address of a proxy-based firewall.
        /// </summary>
        [DefaultValue("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The name or IP address of a proxy-based firewall.")]
        [DisplayName("Firewall Server")]
        [Category("Firewall")]
        public string FirewallServer {
            get {
                string value = _FirewallServer;
                return value;
            }
            // Host name or address text is kept as given, with no resolution in this class.
            set {
                _FirewallServer = value;
                this.SetValue("Firewall Server",value);
            }
        }
        /// <summary>
        /// The protocol used by a proxy-based firewall.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• NONE<br/>• TUNNEL<br/>• SOCKS4<br/>• SOCKS5
        /// </value>
        [Description("The protocol used by a proxy-based firewall.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [DisplayName("Firewall Type")]
        [DefaultValue("NONE")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [Category("Firewall")]
        public string FirewallType {
            get {
                string value = _FirewallType;
                return value;
            }
            // Default "NONE"; the setter accepts any string, including values outside the
            // supported list.
            set {
                _FirewallType = value;
                this.SetValue("Firewall Type",value);
            }
        }
        /// <summary>
        /// A user name used to authenticate to a proxy-based firewall.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The user name to use to authenticate with a proxy-based firewall.")]
        [Category("Firewall")]
        [DisplayName("Firewall User")]
        [DefaultValue("")]
        public string FirewallUser {
            get {
                string value = _FirewallUser;
                return value;
            }
            // Stored as a plain string and emitted with the other firewall options once assigned.
            set {
                _FirewallUser = value;
                this.SetValue("Firewall User",value);
            }
        }
        /// <summary>
        /// Indicates whether the first row contains an inline header or not.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DefaultValue(true)]
        [Category("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Header")]
        [Description("Indicates whether or not the provider should detect column names from the first row.")]
        public bool Header {
            // Clear sets this field to true, so a fresh builder reads true here.
            get {
                bool value = _Header;
                return value;
            }
            // Display and compact keys are both "Header", so ContainsKey and Remove accept only
            // that spelling, in any case.
            set {
                _Header = value;
                this.SetValue("Header",value);
            }
        }
        /// <summary>
        /// Whether to retrieve drives for all SharePoint sites when querying Drives view. If 'true' the provider will retrieve all Site IDs recursively and for each of them issue a separate call to get their drives. Therefore, be aware that setting this property to 'true' may decrease performance for the Drives view. Note that the SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DisplayName("Include Share Point Sites")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Connection")]
        [Description("Whether to retrieve drives for all SharePoint sites when querying Drives view. If \'true\' the provider will retrieve all Site IDs recursively and for each of them issue a separate call to get their drives. Therefore, be aware that setting this property to \'true\' may decrease performance for the Drives view. Note that the SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to \'true\' when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.")]
        [DefaultValue(false)]
        public bool IncludeSharePointSites {
            get {
                bool value = _IncludeSharePointSites;
                return value;
            }
            // The display key "Include Share Point Sites" and the compact form
            // "IncludeSharePointSites" both normalize to "includesharepointsites", because
            // whitespace is removed before matching.
            set {
                _IncludeSharePointSites = value;
                this.SetValue("Include Share Point Sites",value);
            }
        }
        /// <summary>
        /// Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• OFF<br/>• GETANDREFRESH<br/>• REFRESH
        /// </value>
        [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [Category("OAuth")]
        [DefaultValue("OFF")]
        [DisplayName("Initiate OAuth")]
        [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
        public string InitiateOAuth {
            get {
                string value = _InitiateOAuth;
                return value;
            }
            // Default "OFF"; any string is stored, so a misspelt value is kept as given.
            set {
                _InitiateOAuth = value;
                this.SetValue("Initiate OAuth",value);
            }
        }
        /// <summary>
        /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
        /// </summary>
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Schema")]
        [DefaultValue("%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\Schema")]
        [DisplayName("Location")]
        public string Location {
            get {
                string value = _Location;
                return value;
            }
            // The normalized key "location" is compared as a whole, so "Cache Location"
            // (normalized "cachelocation") never reaches this setter.
            set {
                _Location = value;
                this.SetValue("Location",value);
            }
        }
        /// <summary>
        /// A filepath which designates the name and location of the log file.
        /// </summary>
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("A filepath which designates the name and location of the log file.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Logfile")]
        [DefaultValue("")]
        [Category("Logging")]
        public string Logfile {
            get {
                string value = _Logfile;
                return value;
            }
            // Display and compact keys coincide as "Logfile"; "Log File" with a space is still
            // matched by TryGetValue and TrySetValue, which strip it, but not by ContainsKey or
            // Remove.
            set {
                _Logfile = value;
                this.SetValue("Logfile",value);
            }
        }
        /// <summary>
        /// Core modules to be included in the log file.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Log Modules")]
        [DefaultValue("")]
        [Description("Core modules to be included in the log file.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string LogModules {
            get {
                string value = _LogModules;
                return value;
            }
            // Kept as one string; this class does not split it into module names.
            set {
                _LogModules = value;
                this.SetValue("Log Modules",value);
            }
        }
        /// <summary>
        /// The maximum column size.
        /// </summary>
        [Category("")]
        [DisplayName("Maximum Column Size")]
        [Description("The maximum column size.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(16000)]
        public int MaximumColumnSize {
            get {
                int value = _MaximumColumnSize;
                return value;
            }
            // Default 16000; a numeric string is parsed by Convert.ToInt32 in TrySetValue, and a
            // null value becomes 0.
            set {
                _MaximumColumnSize = value;
                this.SetValue("Maximum Column Size",value);
            }
        }
        /// <summary>
        /// A string specifying the maximum file count of log files.
        /// </summary>
        [Description("A string specifying the maximum file count of log files.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(-1)]
        [DisplayName("Max Log File Count")]
        [Category("Logging")]
        public int MaxLogFileCount {
            get {
                int value = _MaxLogFileCount;
                return value;
            }
            // Default -1, held as an int and stored as "-1" in the base store only once assigned.
            set {
                _MaxLogFileCount = value;
                this.SetValue("Max Log File Count",value);
            }
        }
        /// <summary>
        /// A string specifying the maximum size in bytes for a log file (for example, 10 MB).
        /// </summary>
        [DisplayName("Max Log File Size")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Logging")]
        [DefaultValue("100MB")]
        [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
        public string MaxLogFileSize {
            get {
                string value = _MaxLogFileSize;
                return value;
            }
            // Kept as text such as "100MB"; no size parsing happens in this class.
            set {
                _MaxLogFileSize = value;
                this.SetValue("Max Log File Size",value);
            }
        }
        /// <summary>
        /// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(-1)]
        [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
        [DisplayName("Max Rows")]
        [Category("")]
        public int MaxRows {
            get {
                int value = _MaxRows;
                return value;
            }
            // Default -1; set through the indexer, the text passes through Convert.ToInt32 first.
            set {
                _MaxRows = value;
                this.SetValue("Max Rows",value);
            }
        }
        /// <summary>
        /// The access token for connecting using OAuth.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [MyBrowsable]
        [DefaultValue("")]
        [Description("The access token for connecting using OAuth.")]
        [Category("OAuth")]
        [DisplayName("OAuth Access Token")]
        public string OAuthAccessToken {
            get {
                string value = _OAuthAccessToken;
                return value;
            }
            // Stored as given and emitted into ConnectionString like other options once assigned.
            set {
                _OAuthAccessToken = value;
                this.SetValue("OAuth Access Token",value);
            }
        }
        /// <summary>
        /// The client Id assigned when you register your application with an OAuth authorization server.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("OAuth Client Id")]
        [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
        [Category("OAuth")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string OAuthClientId {
            get {
                string value = _OAuthClientId;
                return value;
            }
            // Plain string, default empty; TrySetValue matches it as "oauthclientid".
            set {
                _OAuthClientId = value;
                this.SetValue("OAuth Client Id",value);
            }
        }
        /// <summary>
        /// The client secret assigned when you register your application with an OAuth authorization server.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("OAuth Client Secret")]
        [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
        [Category("OAuth")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string OAuthClientSecret {
            get {
                string value = _OAuthClientSecret;
                return value;
            }
            // Once assigned, it is written into ConnectionString in the same way as every other
            // option.
            set {
                _OAuthClientSecret = value;
                this.SetValue("OAuth Client Secret",value);
            }
        }
        /// <summary>
        /// The lifetime in seconds of the OAuth AccessToken.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("OAuth Expires In")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The lifetime in seconds of the OAuth AccessToken.")]
        [Category("OAuth")]
        public string OAuthExpiresIn {
            get {
                string value = _OAuthExpiresIn;
                return value;
            }
            // Held as a string, not an int, so TrySetValue uses Convert.ToString and "3600" stays
            // the text "3600" with no numeric check.
            set {
                _OAuthExpiresIn = value;
                this.SetValue("OAuth Expires In",value);
            }
        }
        /// <summary>
        /// The grant type for the OAuth flow.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• CODE<br/>• CLIENT<br/>• PASSWORD
        /// </value>
        [DefaultValue("CODE")]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [CandidateValue("CODE,CLIENT,PASSWORD")]
        [Category("OAuth")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("OAuth Grant Type")]
        [Description("The grant type for the OAuth flow.")]
        public string OAuthGrantType {
            get {
                string value = _OAuthGrantType;
                return value;
            }
            // Default "CODE"; any string is stored as given.
            set {
                _OAuthGrantType = value;
                this.SetValue("OAuth Grant Type",value);
            }
        }
        /// <summary>
        /// The JWT Certificate store.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [Description("The JWT Certificate store.")]
        [Category("JWT OAuth")]
        [DisplayName("OAuth JWT Cert")]
        public string OAuthJWTCert {
            get {
                string value = _OAuthJWTCert;
                return value;
            }
            // Text edited through MultilineStringEditor is kept as one string and, when
            // serialized, passes through AppendAndEscapeDelimValue like other values.
            set {
                _OAuthJWTCert = value;
                this.SetValue("OAuth JWT Cert",value);
            }
        }
        /// <summary>
        /// The password for the OAuth JWT certificate.
        /// </summary>
        [DisplayName("OAuth JWT Cert Password")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("JWT OAuth")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [Description("The password for the OAuth JWT certificate.")]
        public string OAuthJWTCertPassword {
            get {
                string value = _OAuthJWTCertPassword;
                return value;
            }
            // PasswordPropertyText only masks the value in a property grid; the setter stores and
            // mirrors it like any other option.
            set {
                _OAuthJWTCertPassword = value;
                this.SetValue("OAuth JWT Cert Password",value);
            }
        }
        /// <summary>
        /// The subject of the OAuth JWT certificate.
        /// </summary>
        [DisplayName("OAuth JWT Cert Subject")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("*")]
        [Description("The subject of the OAuth JWT certificate.")]
        [Category("JWT OAuth")]
        public string OAuthJWTCertSubject {
            get {
                string value = _OAuthJWTCertSubject;
                return value;
            }
            // Default "*"; the value is stored as given.
            set {
                _OAuthJWTCertSubject = value;
                this.SetValue("OAuth JWT Cert Subject",value);
            }
        }
        /// <summary>
        /// The type of key store containing the JWT Certificate.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• USER<br/>• MACHINE<br/>• PFXFILE<br/>• PFXBLOB<br/>• JKSFILE<br/>• JKSBLOB<br/>• PEMKEY_FILE<br/>• PEMKEY_BLOB<br/>• PUBLIC_KEY_FILE<br/>• PUBLIC_KEY_BLOB<br/>• SSHPUBLIC_KEY_FILE<br/>• SSHPUBLIC_KEY_BLOB<br/>• P7BFILE<br/>• PPKFILE<br/>• XMLFILE<br/>• XMLBLOB
        /// </value>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
        [Description("The type of key store containing the JWT Certificate.")]
        [DisplayName("OAuth JWT Cert Type")]
        [DefaultValue("USER")]
        [Category("JWT OAuth")]
        public string OAuthJWTCertType {
            get {
                string value = _OAuthJWTCertType;
                return value;
            }
            // Default "USER"; values outside the supported list are stored without complaint.
            set {
                _OAuthJWTCertType = value;
                this.SetValue("OAuth JWT Cert Type",value);
            }
        }
        /// <summary>
        /// The issuer of the Java Web Token.
        /// </summary>
        [Category("JWT OAuth")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("OAuth JWT Issuer")]
        [DefaultValue("")]
        [Description("The issuer of the Java Web Token.")]
        public string OAuthJWTIssuer {
            get {
                string value = _OAuthJWTIssuer;
                return value;
            }
            // Plain string, default empty; matched as "oauthjwtissuer".
            set {
                _OAuthJWTIssuer = value;
                this.SetValue("OAuth JWT Issuer",value);
            }
        }
        /// <summary>
        /// The user subject for which the application is requesting delegated access.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The user subject for which the application is requesting delegated access.")]
        [DisplayName("OAuth JWT Subject")]
        [DefaultValue("")]
        [Category("JWT OAuth")]
        public string OAuthJWTSubject {
            get {
                string value = _OAuthJWTSubject;
                return value;
            }
            // Plain string, default empty; matched as "oauthjwtsubject", distinct from
            // "oauthjwtissuer".
            set {
                _OAuthJWTSubject = value;
                this.SetValue("OAuth JWT Subject",value);
            }
        }
        /// <summary>
        /// The OAuth refresh token for the corresponding OAuth access token.
        /// </summary>
        [DisplayName("OAuth Refresh Token")]
        [Description("The OAuth refresh token for the corresponding OAuth access token.")]
        [DefaultValue("")]
        [Category("OAuth")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string OAuthRefreshToken {
            get {
                string value = _OAuthRefreshToken;
                return value;
            }
            // Stored as given and emitted into ConnectionString once assigned.
            set {
                _OAuthRefreshToken = value;
                this.SetValue("OAuth Refresh Token",value);
            }
        }
        /// <summary>
        /// The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.
        /// </summary>
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\OAuthSettings.txt")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("OAuth Settings Location")]
        [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
        [Category("OAuth")]
        public string OAuthSettingsLocation {
            get {
                string value = _OAuthSettingsLocation;
                return value;
            }
            // The default file path keeps its %APPDATA% token unexpanded, matching the literal in
            // Clear and Remove.
            set {
                _OAuthSettingsLocation = value;
                this.SetValue("OAuth Settings Location",value);
            }
        }
        /// <summary>
        /// The Unix epoch timestamp in milliseconds when the current Access Token was created.
        /// </summary>
        [DisplayName("OAuth Token Timestamp")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("OAuth")]
        [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
        [DefaultValue("")]
        public string OAuthTokenTimestamp {
            get {
                string value = _OAuthTokenTimestamp;
                return value;
            }
            // A string field: TrySetValue stores the text as given, so a millisecond count arrives
            // as digits without range or format checks.
            set {
                _OAuthTokenTimestamp = value;
                this.SetValue("OAuth Token Timestamp",value);
            }
        }
        /// <summary>
        /// The verifier code returned from the OAuth authorization URL.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The verifier code returned from the OAuth authorization URL.")]
        [DisplayName("OAuth Verifier")]
        [DefaultValue("")]
        [Category("OAuth")]
        public string OAuthVerifier {
            get {
                string value = _OAuthVerifier;
                return value;
            }
            // Plain string, default empty; matched as "oauthverifier".
            set {
                _OAuthVerifier = value;
                this.SetValue("OAuth Verifier",value);
            }
        }
        /// <summary>
        /// Use offline mode to get the data from the cache instead of the live source.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [Category("Caching")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Offline")]
        [DefaultValue(false)]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        public bool Offline {
            get {
                bool value = _Offline;
                return value;
            }
            // Default false; "Offline=True" through the indexer becomes true after
            // Convert.ToBoolean.
            set {
                _Offline = value;
                this.SetValue("Offline",value);
            }
        }
        /// <summary>
        /// These hidden properties are used only in specific use cases.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Other")]
        [Description("These hidden properties are used only in specific use cases.")]
        [Category("")]
        public string Other {
            get {
                string value = _Other;
                return value;
            }
            // Held as a single string; this class does not parse its content into separate
            // options.
            set {
                _Other = value;
                this.SetValue("Other",value);
            }
        }
        /// <summary>
        /// The maximum number of results to return per page from Microsoft Excel Online when UsePagination is True.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Pagesize")]
        [DefaultValue(-1)]
        [Description("The maximum number of results to return per page from Microsoft Excel Online when UsePagination is True.")]
        public int Pagesize {
            get {
                int value = _Pagesize;
                return value;
            }
            // Default -1; Convert.ToInt32 in TrySetValue parses the text before this setter runs.
            set {
                _Pagesize = value;
                this.SetValue("Pagesize",value);
            }
        }
        /// <summary>
        /// The authentication type to use to authenticate to the ProxyServer proxy.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• BASIC<br/>• DIGEST<br/>• NONE<br/>• NEGOTIATE<br/>• NTLM<br/>• PROPRIETARY
        /// </value>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [DisplayName("Proxy Auth Scheme")]
        [DefaultValue("BASIC")]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
        [Category("Proxy")]
        public string ProxyAuthScheme {
            get {
                string value = _ProxyAuthScheme;
                return value;
            }
            // Default "BASIC"; any string is kept as given.
            set {
                _ProxyAuthScheme = value;
                this.SetValue("Proxy Auth Scheme",value);
            }
        }
        /// <summary>
        /// This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you\'ll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
        [DisplayName("Proxy Auto Detect")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue(true)]
        public bool ProxyAutoDetect {
            // Clear sets this to true; it is one of three boolean options with a true default,
            // together with AllowFormula and Header.
            get {
                bool value = _ProxyAutoDetect;
                return value;
            }
            // Removing the option through Remove puts true back only if the base store held the
            // key.
            set {
                _ProxyAutoDetect = value;
                this.SetValue("Proxy Auto Detect",value);
            }
        }
        /// <summary>
        /// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Proxy Exceptions")]
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
        public string ProxyExceptions {
            get {
                string value = _ProxyExceptions;
                return value;
            }
            // Kept as one semicolon-separated string; nothing here splits it.
            set {
                _ProxyExceptions = value;
                this.SetValue("Proxy Exceptions",value);
            }
        }
        /// <summary>
        /// A password to be used to authenticate to the ProxyServer proxy.
        /// </summary>
        [PasswordPropertyText(true)]
        [Category("Proxy")]
        [DefaultValue("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("A password to be used to authenticate to the ProxyServer proxy.")]
        [DisplayName("Proxy Password")]
        public string ProxyPassword {
            get {
                string value = _ProxyPassword;
                return value;
            }
            // PasswordPropertyText only masks the value in a property grid; it is serialized like
            // any other assigned option.
            set {
                _ProxyPassword = value;
                this.SetValue("Proxy Password",value);
            }
        }
        /// <summary>
        /// The TCP port the ProxyServer proxy is running on.
        /// </summary>
        [DisplayName("Proxy Port")]
        [Category("Proxy")]
        [Description("The TCP port the ProxyServer proxy is running on.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(80)]
        public int ProxyPort {
            get {
                int value = _ProxyPort;
                return value;
            }
            // Default 80; Convert.ToInt32 in TrySetValue turns "8080" into 8080 before this setter
            // stores it.
            set {
                _ProxyPort = value;
                this.SetValue("Proxy Port",value);
            }
        }
        /// <summary>
        /// The hostname or IP address of a proxy to route HTTP traffic through.
        /// </summary>
        [Category("Proxy")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Proxy Server")]
        [DefaultValue("")]
        [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
        public string ProxyServer {
            get {
                string value = _ProxyServer;
                return value;
            }
            // Plain string, default empty; matched as "proxyserver".
            set {
                _ProxyServer = value;
                this.SetValue("Proxy Server",value);
            }
        }
        /// <summary>
        /// The SSL type to use when connecting to the ProxyServer proxy.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• AUTO<br/>• ALWAYS<br/>• NEVER<br/>• TUNNEL
        /// </value>
        [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
        [Category("Proxy")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [DisplayName("Proxy SSL Type")]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [DefaultValue("AUTO")]
        public string ProxySSLType {
            get {
                string value = _ProxySSLType;
                return value;
            }
            // Default "AUTO"; any string is stored as given.
            set {
                _ProxySSLType = value;
                this.SetValue("Proxy SSL Type",value);
            }
        }
        /// <summary>
        /// A user name to be used to authenticate to the ProxyServer proxy.
        /// </summary>
        [DefaultValue("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
        [DisplayName("Proxy User")]
        [Category("Proxy")]
        public string ProxyUser {
            get {
                string value = _ProxyUser;
                return value;
            }
            // Plain string, default empty; matched as "proxyuser".
            set {
                _ProxyUser = value;
                this.SetValue("Proxy User",value);
            }
        }
        /// <summary>
        /// This property indicates whether or not to include pseudo columns as columns to the table.
        /// </summary>
        [Category("")]
        [DisplayName("Pseudo Columns")]
        [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        public string PseudoColumns {
            get {
                string value = _PseudoColumns;
                return value;
            }
            // String with an empty default; matched as "pseudocolumns".
            set {
                _PseudoColumns = value;
                this.SetValue("Pseudo Columns",value);
            }
        }
        /// <summary>
        /// You can use this property to enforce read-only access to Microsoft Excel Online from the provider.
        /// </summary>
        [Category("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("You can use this property to enforce read-only access to Microsoft Excel Online from the provider.")]
        [DisplayName("Readonly")]
        [DefaultValue(false)]
        public bool Readonly {
            get {
                bool value = _Readonly;
                return value;
            }
            // Default false; matched as "readonly", and Convert.ToBoolean rejects text other than
            // true or false.
            set {
                _Readonly = value;
                this.SetValue("Readonly",value);
            }
        }
        /// <summary>
        /// The maximum number of rows to scan to look for the columns available in a table.
        /// </summary>
        [DisplayName("Row Scan Depth")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(50)]
        [Description("The maximum number of rows to scan to look for the columns available in a table.")]
        public int RowScanDepth {
            get {
                int value = _RowScanDepth;
                return value;
            }
            // Default 50; the indexer path parses the text with Convert.ToInt32.
            set {
                _RowScanDepth = value;
                this.SetValue("Row Scan Depth",value);
            }
        }
        /// <summary>
        /// The runtime key used for licensing.
        /// </summary>
        [DisplayName("RTK")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The runtime key used for licensing.")]
        [Category("")]
        [DefaultValue("")]
        public string RTK {
            get {
                string value = _RTK;
                return value;
            }
            // The display, compact and normalized keys are all spellings of RTK, so TrySetValue
            // matches "rtk" in any case.
            set {
                _RTK = value;
                this.SetValue("RTK",value);
            }
        }
        /// <summary>
        /// The base URL of your Sharepoint Server.
        /// </summary>
        [Description("The base URL of your Sharepoint Server.")]
        [DisplayName("Sharepoint URL")]
        [Category("")]
        [DefaultValue("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string SharepointURL {
            get {
                string value = _SharepointURL;
                return value;
            }
            // "Sharepoint URL" normalizes to "sharepointurl", distinct from the hidden name
            // "sharepointaccesstoken".
            set {
                _SharepointURL = value;
                this.SetValue("Sharepoint URL",value);
            }
        }
        /// <summary>
        /// Whether or not to show shared documents.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DisplayName("Show Shared Documents")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
        [Description("Whether or not to show shared documents.")]
        [DefaultValue(false)]
        public bool ShowSharedDocuments {
            get {
                bool value = _ShowSharedDocuments;
                return value;
            }
            // Whole-key matching keeps this apart from the hidden name
            // "showexternalshareddocuments".
            set {
                _ShowSharedDocuments = value;
                this.SetValue("Show Shared Documents",value);
            }
        }
        /// <summary>
        /// The certificate to be accepted from the server when connecting using TLS/SSL.
        /// </summary>
        [DisplayName("SSL Server Cert")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [Category("SSL")]
        [Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        public string SSLServerCert {
            get {
                string value = _SSLServerCert;
                return value;
            }
            // Whole-key matching keeps "sslservercert" apart from the hidden name "sslcert".
            set {
                _SSLServerCert = value;
                this.SetValue("SSL Server Cert",value);
            }
        }
        /// <summary>
        /// Restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
        /// </summary>
        [DisplayName("Tables")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Schema")]
        [DefaultValue("")]
        [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
        public string Tables {
            get {
                string value = _Tables;
                return value;
            }
            // Holds the comma-separated text as one string; only the exact key "tables" reaches
            // here.
            set {
                _Tables = value;
                this.SetValue("Tables",value);
            }
        }
        /// <summary>
        /// The value in seconds until the timeout error is thrown, canceling the operation.
        /// </summary>
        [Category("")]
        [DefaultValue(60)]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DisplayName("Timeout")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        public int Timeout {
            // Default 60, returned even when the base store holds no entry for the option.
            get {
                int value = _Timeout;
                return value;
            }
            // "Timeout=30" through the indexer stores 30 here and "30" in the base store; "Connect
            // Timeout" normalizes to "connecttimeout", a hidden name, and does not reach this
            // option.
            set {
                _Timeout = value;
                this.SetValue("Timeout",value);
            }
        }
        /// <summary>
        /// Determines how to determine the data types of columns.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• None<br/>• RowScan<br/>• ColumnFormat
        /// </value>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [CandidateValue("None,RowScan,ColumnFormat")]
        [DisplayName("Type Detection Scheme")]
        [Description("Determines how to determine the data types of columns.")]
        [DefaultValue("RowScan")]
        [Category("")]
        public string TypeDetectionScheme {
            get {
                string value = _TypeDetectionScheme;
                return value;
            }
            // Default "RowScan"; any string is accepted.
            set {
                _TypeDetectionScheme = value;
                this.SetValue("Type Detection Scheme",value);
            }
        }
        /// <summary>
        /// Whether or  not the EvdeFen ADO.NET Provider for Microsoft Excel Online should use client side paging.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [Category("")]
        [DisplayName("Use Pagination")]
        [Description("Whether or  not the EvdeFen ADO.NET Provider for Microsoft Excel Online should use client side paging.")]
        [DefaultValue(false)]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public bool UsePagination {
            get {
                bool value = _UsePagination;
                return value;
            }
            // Default false; matched as "usepagination".
            set {
                _UsePagination = value;
                this.SetValue("Use Pagination",value);
            }
        }
        /// <summary>
        /// A filepath pointing to the JSON configuration file containing your custom views.
        /// </summary>
        [DisplayName("User Defined Views")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("")]
        [Description("A filepath pointing to the JSON configuration file containing your custom views.")]
        public string UserDefinedViews {
            get {
                string value = _UserDefinedViews;
                return value;
            }
            // Normalized key "userdefinedviews" is distinct from "views", so the two options are
            // stored separately.
            set {
                _UserDefinedViews = value;
                this.SetValue("User Defined Views",value);
            }
        }
        /// <summary>
        /// A boolean indicating if you are using a sandbox account. The provider makes requests to the production environment by default.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DisplayName("Use Sandbox")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Authentication")]
        [Description("A boolean indicating if you are using a sandbox account. The provider makes requests to the production environment by default.")]
        [DefaultValue(false)]
        public bool UseSandbox {
            get {
                bool value = _UseSandbox;
                return value;
            }
            // Default false; matched as "usesandbox".
            set {
                _UseSandbox = value;
                this.SetValue("Use Sandbox",value);
            }
        }
        /// <summary>
        /// Boolean determining if simple names should be used for tables and columns.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• false<br/>• true
        /// </value>
        [DisplayName("Use Simple Names")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("Boolean determining if simple names should be used for tables and columns.")]
        [Category("")]
        [DefaultValue(false)]
        public bool UseSimpleNames {
            get {
                bool value = _UseSimpleNames;
                return value;
            }
            // Default false; matched as "usesimplenames".
            set {
                _UseSimpleNames = value;
                this.SetValue("Use Simple Names",value);
            }
        }
        /// <summary>
        /// Determines how the provider parses values the user submits to Microsoft Excel Online.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• UserEntered<br/>• Raw
        /// </value>
        [Category("")]
        [DisplayName("Value Input Option")]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [Description("Determines how the provider parses values the user submits to Microsoft Excel Online.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("UserEntered")]
        [CandidateValue("UserEntered,Raw")]
        public string ValueInputOption {
            get {
                string value = _ValueInputOption;
                return value;
            }
            // Default "UserEntered"; the string is stored without checking it against the
            // supported list.
            set {
                _ValueInputOption = value;
                this.SetValue("Value Input Option",value);
            }
        }
        /// <summary>
        /// Determines how the provider renders values in the output.
        /// </summary>
        /// <value>
        /// Supported values are:<br/>• FormattedValue<br/>• UnformattedValue<br/>• Formula
        /// </value>
        [Category("")]
        [DisplayName("Value Render Option")]
        [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
        [Description("Determines how the provider renders values in the output.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue("FormattedValue")]
        [CandidateValue("FormattedValue,UnformattedValue,Formula")]
        public string ValueRenderOption {
            get {
                string value = _ValueRenderOption;
                return value;
            }
            // Default "FormattedValue"; any string is accepted.
            set {
                _ValueRenderOption = value;
                this.SetValue("Value Render Option",value);
            }
        }
        /// <summary>
        /// The verbosity level that determines the amount of detail included in the log file.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Verbosity")]
        [DefaultValue("1")]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public string Verbosity {
            get {
                string value = _Verbosity;
                return value;
            }
            // A string even though it looks numeric: the default is the text "1", and TrySetValue
            // keeps whatever text arrives without parsing it.
            set {
                _Verbosity = value;
                this.SetValue("Verbosity",value);
            }
        }
        /// <summary>
        /// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
        /// </summary>
        [DefaultValue("")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Schema")]
        [DisplayName("Views")]
        [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
        public string Views {
            get {
                string value = _Views;
                return value;
            }
            // Only the exact key "views" maps here; "User Defined Views" goes to UserDefinedViews
            // and "ReturnViewsAsTables" to the hidden store.
            set {
                _Views = value;
                this.SetValue("Views",value);
            }
        }
        /// <summary>
        /// The name or Id of the workbook.
        /// </summary>
        [DisplayName("Workbook")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Connection")]
        [DefaultValue("")]
        [Description("The name or Id of the workbook.")]
        public string Workbook {
            get {
                string value = _Workbook;
                return value;
            }
            // Whole-key matching keeps this apart from the hidden name "workbookid", so "Workbook
            // Id" lands in UndocumentedProperties and leaves this field unchanged.
            set {
                _Workbook = value;
                this.SetValue("Workbook",value);
            }
        }
        /// <summary>
        /// Both directions normalize the key, so this["Cache Location"], this["cachelocation"] and
        /// this["CACHE LOCATION"] reach the same option; an unknown key throws ArgumentException
        /// instead of returning null.
        /// </summary>
        public override object this[string key] {
            get {
                object value = null;
                if (this.TryGetValue(key, out value)) {
                    return value;
                }
                // A hidden name that was never set comes back as null rather than throwing,
                // because TryGetValue reports it as known.
                throw this.InvalidKeyword(key);
            }
            set {
                // Conversion failures inside TrySetValue, such as FormatException for
                // "Timeout=abc", propagate unchanged; only an unrecognized key becomes the
                // ArgumentException.
                if (!this.TrySetValue(key,value)) {
                    throw this.InvalidKeyword(key);
                }
            }
        }
        /// <summary>
        /// Resets the base store and every typed field to the same defaults the DefaultValue
        /// attributes and Remove use; all three must be changed together when a default changes.
        /// The base ConnectionString setter also calls this before parsing.
        /// </summary>
        public override void Clear() {
            // Emptying the base store first means ConnectionString emits nothing after Clear,
            // although the getters return the defaults set below.
            base.Clear();
            this._AllowFormula = true;
            this._AuthScheme = "AzureAD";
            this._AutoCache = false;
            this._AzureEnvironment = "GLOBAL";
            this._AzureTenant = "";
            this._BrowsableSchemas = "";
            this._CacheConnection = "";
            this._CacheLocation = "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider";
            this._CacheMetadata = false;
            this._CacheProvider = "";
            this._CacheTolerance = 600;
            this._CallbackURL = "";
            this._DefineTables = "";
            this._Drive = "";
            this._FirewallPassword = "";
            this._FirewallPort = 0;
            this._FirewallServer = "";
            this._FirewallType = "NONE";
            this._FirewallUser = "";
            this._Header = true;
            this._IncludeSharePointSites = false;
            this._InitiateOAuth = "OFF";
            this._Location = "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\Schema";
            this._Logfile = "";
            this._LogModules = "";
            this._MaximumColumnSize = 16000;
            this._MaxLogFileCount = -1;
            this._MaxLogFileSize = "100MB";
            this._MaxRows = -1;
            this._OAuthAccessToken = "";
            this._OAuthClientId = "";
            this._OAuthClientSecret = "";
            this._OAuthExpiresIn = "";
            this._OAuthGrantType = "CODE";
            this._OAuthJWTCert = "";
            this._OAuthJWTCertPassword = "";
            this._OAuthJWTCertSubject = "*";
            this._OAuthJWTCertType = "USER";
            this._OAuthJWTIssuer = "";
            this._OAuthJWTSubject = "";
            this._OAuthRefreshToken = "";
            this._OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\OAuthSettings.txt";
            this._OAuthTokenTimestamp = "";
            this._OAuthVerifier = "";
            this._Offline = false;
            this._Other = "";
            this._Pagesize = -1;
            this._ProxyAuthScheme = "BASIC";
            this._ProxyAutoDetect = true;
            this._ProxyExceptions = "";
            this._ProxyPassword = "";
            this._ProxyPort = 80;
            this._ProxyServer = "";
            this._ProxySSLType = "AUTO";
            this._ProxyUser = "";
            this._PseudoColumns = "";
            this._Readonly = false;
            this._RowScanDepth = 50;
            this._RTK = "";
            this._SharepointURL = "";
            this._ShowSharedDocuments = false;
            this._SSLServerCert = "";
            this._Tables = "";
            this._Timeout = 60;
            this._TypeDetectionScheme = "RowScan";
            this._UsePagination = false;
            this._UserDefinedViews = "";
            this._UseSandbox = false;
            this._UseSimpleNames = false;
            this._ValueInputOption = "UserEntered";
            this._ValueRenderOption = "FormattedValue";
            this._Verbosity = "1";
            this._Views = "";
            this._Workbook = "";
            // Dropping the dictionary discards every hidden and _persist_ value;
            // UndocumentedProperties builds a new empty one on next access.
            this._undocumentedProperties = null;
        }
        /// <summary>
        /// Returns display keys only, never the compact forms or hidden names; the ConnectionString
        /// getter iterates it to decide which documented options are written and in what order.
        /// </summary>
        public override System.Collections.ICollection Keys {
            get {
                // Built once per instance on first access and reused afterwards.
                if ((_validKeyWords == null)) {
                    List<string> keys = new List<string>();
                    keys.Add("Allow Formula");
                    keys.Add("Auth Scheme");
                    keys.Add("Auto Cache");
                    keys.Add("Azure Environment");
                    keys.Add("Azure Tenant");
                    keys.Add("Browsable Schemas");
                    keys.Add("Cache Connection");
                    keys.Add("Cache Location");
                    keys.Add("Cache Metadata");
                    keys.Add("Cache Provider");
                    keys.Add("Cache Tolerance");
                    keys.Add("Callback URL");
                    keys.Add("Define Tables");
                    keys.Add("Drive");
                    keys.Add("Firewall Password");
                    keys.Add("Firewall Port");
                    keys.Add("Firewall Server");
                    keys.Add("Firewall Type");
                    keys.Add("Firewall User");
                    keys.Add("Header");
                    keys.Add("Include Share Point Sites");
                    keys.Add("Initiate OAuth");
                    keys.Add("Location");
                    keys.Add("Logfile");
                    keys.Add("Log Modules");
                    keys.Add("Maximum Column Size");
                    keys.Add("Max Log File Count");
                    keys.Add("Max Log File Size");
                    keys.Add("Max Rows");
                    keys.Add("OAuth Access Token");
                    keys.Add("OAuth Client Id");
                    keys.Add("OAuth Client Secret");
                    keys.Add("OAuth Expires In");
                    keys.Add("OAuth Grant Type");
                    keys.Add("OAuth JWT Cert");
                    keys.Add("OAuth JWT Cert Password");
                    keys.Add("OAuth JWT Cert Subject");
                    keys.Add("OAuth JWT Cert Type");
                    keys.Add("OAuth JWT Issuer");
                    keys.Add("OAuth JWT Subject");
                    keys.Add("OAuth Refresh Token");
                    keys.Add("OAuth Settings Location");
                    keys.Add("OAuth Token Timestamp");
                    keys.Add("OAuth Verifier");
                    keys.Add("Offline");
                    keys.Add("Other");
                    keys.Add("Pagesize");
                    keys.Add("Proxy Auth Scheme");
                    keys.Add("Proxy Auto Detect");
                    keys.Add("Proxy Exceptions");
                    keys.Add("Proxy Password");
                    keys.Add("Proxy Port");
                    keys.Add("Proxy Server");
                    keys.Add("Proxy SSL Type");
                    keys.Add("Proxy User");
                    keys.Add("Pseudo Columns");
                    keys.Add("Readonly");
                    keys.Add("Row Scan Depth");
                    keys.Add("RTK");
                    keys.Add("Sharepoint URL");
                    keys.Add("Show Shared Documents");
                    keys.Add("SSL Server Cert");
                    keys.Add("Tables");
                    keys.Add("Timeout");
                    keys.Add("Type Detection Scheme");
                    keys.Add("Use Pagination");
                    keys.Add("User Defined Views");
                    keys.Add("Use Sandbox");
                    keys.Add("Use Simple Names");
                    keys.Add("Value Input Option");
                    keys.Add("Value Render Option");
                    keys.Add("Verbosity");
                    keys.Add("Views");
                    keys.Add("Workbook");
                    // ToArray copies the list and ReadOnlyCollection blocks Add and Remove, so
                    // callers cannot change the cached key set.
                    this._validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
                }
                return this._validKeyWords;
            }
        }
        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// Matches only the display form with spaces, for example "Cache Location"; "CacheLocation"
        /// returns false. The backing field is reset only when the base dictionary actually held
        /// the key. If the option was never set, the call returns false and the field stays as it
        /// is.
        /// </summary>
        public override bool Remove(string key) {
            // Normalizes the key as TryGetValue does, so "Batch Size" removes the stored
            // "batchsize"; this runs before any documented name is checked and creates an empty
            // dictionary if Clear had dropped it.
            if (UndocumentedProperties.Remove(ExcelOnlineConnectionStringBuilder.regex.Replace(key,string.Empty).ToLowerInvariant())) {
                return true;
            }
            // Each branch needs both a case-insensitive name match and a successful base.Remove;
            // when the name matches but nothing was stored, evaluation goes on through the
            // remaining branches and ends at false. Example: after AllowFormula = false,
            // Remove("allow formula") drops the base entry and puts the field back to true.
            if ((_comparer.Compare(key, "Allow Formula") == 0 && base.Remove("Allow Formula"))) {
                this._AllowFormula = true;
                return true;
            }
            else if ((_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove("Auth Scheme"))) {
                this._AuthScheme = "AzureAD";
                return true;
            }
            else if ((_comparer.Compare(key, "Auto Cache") == 0 && base.Remove("Auto Cache"))) {
                this._AutoCache = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Azure Environment") == 0 && base.Remove("Azure Environment"))) {
                this._AzureEnvironment = "GLOBAL";
                return true;
            }
            else if ((_comparer.Compare(key, "Azure Tenant") == 0 && base.Remove("Azure Tenant"))) {
                this._AzureTenant = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove("Browsable Schemas"))) {
                this._BrowsableSchemas = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Cache Connection") == 0 && base.Remove("Cache Connection"))) {
                this._CacheConnection = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Cache Location") == 0 && base.Remove("Cache Location"))) {
                // The restored path is the same literal that Clear assigns.
                this._CacheLocation = "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider";
                return true;
            }
            else if ((_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove("Cache Metadata"))) {
                this._CacheMetadata = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Cache Provider") == 0 && base.Remove("Cache Provider"))) {
                this._CacheProvider = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove("Cache Tolerance"))) {
                // After CacheTolerance = 300, Remove("Cache Tolerance") restores 600 and the key
                // no longer appears in ConnectionString.
                this._CacheTolerance = 600;
                return true;
            }
            else if ((_comparer.Compare(key, "Callback URL") == 0 && base.Remove("Callback URL"))) {
                this._CallbackURL = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Define Tables") == 0 && base.Remove("Define Tables"))) {
                this._DefineTables = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Drive") == 0 && base.Remove("Drive"))) {
                this._Drive = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Firewall Password") == 0 && base.Remove("Firewall Password"))) {
                this._FirewallPassword = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Firewall Port") == 0 && base.Remove("Firewall Port"))) {
                this._FirewallPort = 0;
                return true;
            }
            else if ((_comparer.Compare(key, "Firewall Server") == 0 && base.Remove("Firewall Server"))) {
                this._FirewallServer = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Firewall Type") == 0 && base.Remove("Firewall Type"))) {
                this._FirewallType = "NONE";
                return true;
            }
            else if ((_comparer.Compare(key, "Firewall User") == 0 && base.Remove("Firewall User"))) {
                this._FirewallUser = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Header") == 0 && base.Remove("Header"))) {
                // Header resets to true, not false, matching its Clear default.
                this._Header = true;
                return true;
            }
            else if ((_comparer.Compare(key, "Include Share Point Sites") == 0 && base.Remove("Include Share Point Sites"))) {
                this._IncludeSharePointSites = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove("Initiate OAuth"))) {
                this._InitiateOAuth = "OFF";
                return true;
            }
            else if ((_comparer.Compare(key, "Location") == 0 && base.Remove("Location"))) {
                // Only the exact display key "Location" matches; "Cache Location" is handled by
                // its own branch above.
                this._Location = "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\Schema";
                return true;
            }
            else if ((_comparer.Compare(key, "Logfile") == 0 && base.Remove("Logfile"))) {
                this._Logfile = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Log Modules") == 0 && base.Remove("Log Modules"))) {
                this._LogModules = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove("Maximum Column Size"))) {
                this._MaximumColumnSize = 16000;
                return true;
            }
            else if ((_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove("Max Log File Count"))) {
                this._MaxLogFileCount = -1;
                return true;
            }
            else if ((_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove("Max Log File Size"))) {
                this._MaxLogFileSize = "100MB";
                return true;
            }
            else if ((_comparer.Compare(key, "Max Rows") == 0 && base.Remove("Max Rows"))) {
                this._MaxRows = -1;
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove("OAuth Access Token"))) {
                this._OAuthAccessToken = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove("OAuth Client Id"))) {
                this._OAuthClientId = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove("OAuth Client Secret"))) {
                this._OAuthClientSecret = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Expires In") == 0 && base.Remove("OAuth Expires In"))) {
                this._OAuthExpiresIn = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Grant Type") == 0 && base.Remove("OAuth Grant Type"))) {
                this._OAuthGrantType = "CODE";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove("OAuth JWT Cert"))) {
                this._OAuthJWTCert = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove("OAuth JWT Cert Password"))) {
                this._OAuthJWTCertPassword = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove("OAuth JWT Cert Subject"))) {
                this._OAuthJWTCertSubject = "*";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove("OAuth JWT Cert Type"))) {
                this._OAuthJWTCertType = "USER";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove("OAuth JWT Issuer"))) {
                this._OAuthJWTIssuer = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove("OAuth JWT Subject"))) {
                this._OAuthJWTSubject = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove("OAuth Refresh Token"))) {
                this._OAuthRefreshToken = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove("OAuth Settings Location"))) {
                this._OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\OAuthSettings.txt";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Token Timestamp") == 0 && base.Remove("OAuth Token Timestamp"))) {
                this._OAuthTokenTimestamp = "";
                return true;
            }
            else if ((_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove("OAuth Verifier"))) {
                this._OAuthVerifier = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Offline") == 0 && base.Remove("Offline"))) {
                this._Offline = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Other") == 0 && base.Remove("Other"))) {
                this._Other = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Pagesize") == 0 && base.Remove("Pagesize"))) {
                this._Pagesize = -1;
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove("Proxy Auth Scheme"))) {
                this._ProxyAuthScheme = "BASIC";
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove("Proxy Auto Detect"))) {
                this._ProxyAutoDetect = true;
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove("Proxy Exceptions"))) {
                this._ProxyExceptions = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy Password") == 0 && base.Remove("Proxy Password"))) {
                this._ProxyPassword = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy Port") == 0 && base.Remove("Proxy Port"))) {
                this._ProxyPort = 80;
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy Server") == 0 && base.Remove("Proxy Server"))) {
                this._ProxyServer = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove("Proxy SSL Type"))) {
                this._ProxySSLType = "AUTO";
                return true;
            }
            else if ((_comparer.Compare(key, "Proxy User") == 0 && base.Remove("Proxy User"))) {
                this._ProxyUser = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove("Pseudo Columns"))) {
                this._PseudoColumns = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Readonly") == 0 && base.Remove("Readonly"))) {
                this._Readonly = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove("Row Scan Depth"))) {
                this._RowScanDepth = 50;
                return true;
            }
            else if ((_comparer.Compare(key, "RTK") == 0 && base.Remove("RTK"))) {
                this._RTK = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Sharepoint URL") == 0 && base.Remove("Sharepoint URL"))) {
                this._SharepointURL = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Show Shared Documents") == 0 && base.Remove("Show Shared Documents"))) {
                this._ShowSharedDocuments = false;
                return true;
            }
            else if ((_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove("SSL Server Cert"))) {
                this._SSLServerCert = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Tables") == 0 && base.Remove("Tables"))) {
                this._Tables = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Timeout") == 0 && base.Remove("Timeout"))) {
                // After Timeout = 30, removal puts 60 back in the field and the base entry is
                // gone.
                this._Timeout = 60;
                return true;
            }
            else if ((_comparer.Compare(key, "Type Detection Scheme") == 0 && base.Remove("Type Detection Scheme"))) {
                this._TypeDetectionScheme = "RowScan";
                return true;
            }
            else if ((_comparer.Compare(key, "Use Pagination") == 0 && base.Remove("Use Pagination"))) {
                this._UsePagination = false;
                return true;
            }
            else if ((_comparer.Compare(key, "User Defined Views") == 0 && base.Remove("User Defined Views"))) {
                this._UserDefinedViews = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Use Sandbox") == 0 && base.Remove("Use Sandbox"))) {
                this._UseSandbox = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Use Simple Names") == 0 && base.Remove("Use Simple Names"))) {
                this._UseSimpleNames = false;
                return true;
            }
            else if ((_comparer.Compare(key, "Value Input Option") == 0 && base.Remove("Value Input Option"))) {
                this._ValueInputOption = "UserEntered";
                return true;
            }
            else if ((_comparer.Compare(key, "Value Render Option") == 0 && base.Remove("Value Render Option"))) {
                this._ValueRenderOption = "FormattedValue";
                return true;
            }
            else if ((_comparer.Compare(key, "Verbosity") == 0 && base.Remove("Verbosity"))) {
                this._Verbosity = "1";
                return true;
            }
            else if ((_comparer.Compare(key, "Views") == 0 && base.Remove("Views"))) {
                this._Views = "";
                return true;
            }
            else if ((_comparer.Compare(key, "Workbook") == 0 && base.Remove("Workbook"))) {
                // This is the last documented option; a key matching none of the branches falls
                // through to the false return below.
                this._Workbook = "";
                return true;
            }
            // Hidden options are removed from UndocumentedProperties above; unrecognized keys
            // are not removed by this method.
            return false;
        }
        /// <summary>
        /// Reports whether a key is a recognized option name, not whether a value is held:
        /// "CacheLocation" and "Cache Location" both return true on a fresh builder. Unlike
        /// TryGetValue it does not strip whitespace, so "Cache  Location" with two spaces falls
        /// through to the base check.
        /// </summary>
        public override bool ContainsKey(string keyword) {
            // Each branch accepts the compact and the spaced spelling, compared
            // case-insensitively; for single-word options the two spellings are the same.
            if ((_comparer.Compare(keyword, "AllowFormula") == 0 || _comparer.Compare(keyword, "Allow Formula") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "AzureEnvironment") == 0 || _comparer.Compare(keyword, "Azure Environment") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "AzureTenant") == 0 || _comparer.Compare(keyword, "Azure Tenant") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "BrowsableSchemas") == 0 || _comparer.Compare(keyword, "Browsable Schemas") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "CallbackURL") == 0 || _comparer.Compare(keyword, "Callback URL") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "DefineTables") == 0 || _comparer.Compare(keyword, "Define Tables") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Drive") == 0 || _comparer.Compare(keyword, "Drive") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Header") == 0 || _comparer.Compare(keyword, "Header") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "IncludeSharePointSites") == 0 || _comparer.Compare(keyword, "Include Share Point Sites") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "InitiateOAuth") == 0 || _comparer.Compare(keyword, "Initiate OAuth") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthAccessToken") == 0 || _comparer.Compare(keyword, "OAuth Access Token") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthClientId") == 0 || _comparer.Compare(keyword, "OAuth Client Id") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthClientSecret") == 0 || _comparer.Compare(keyword, "OAuth Client Secret") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthExpiresIn") == 0 || _comparer.Compare(keyword, "OAuth Expires In") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthGrantType") == 0 || _comparer.Compare(keyword, "OAuth Grant Type") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthJWTCert") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthJWTCertPassword") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Password") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthJWTCertSubject") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Subject") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthJWTCertType") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Type") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthJWTIssuer") == 0 || _comparer.Compare(keyword, "OAuth JWT Issuer") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthJWTSubject") == 0 || _comparer.Compare(keyword, "OAuth JWT Subject") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthRefreshToken") == 0 || _comparer.Compare(keyword, "OAuth Refresh Token") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthSettingsLocation") == 0 || _comparer.Compare(keyword, "OAuth Settings Location") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthTokenTimestamp") == 0 || _comparer.Compare(keyword, "OAuth Token Timestamp") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "OAuthVerifier") == 0 || _comparer.Compare(keyword, "OAuth Verifier") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Pagesize") == 0 || _comparer.Compare(keyword, "Pagesize") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "RowScanDepth") == 0 || _comparer.Compare(keyword, "Row Scan Depth") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "SharepointURL") == 0 || _comparer.Compare(keyword, "Sharepoint URL") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ShowSharedDocuments") == 0 || _comparer.Compare(keyword, "Show Shared Documents") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "TypeDetectionScheme") == 0 || _comparer.Compare(keyword, "Type Detection Scheme") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "UsePagination") == 0 || _comparer.Compare(keyword, "Use Pagination") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "UserDefinedViews") == 0 || _comparer.Compare(keyword, "User Defined Views") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "UseSandbox") == 0 || _comparer.Compare(keyword, "Use Sandbox") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "UseSimpleNames") == 0 || _comparer.Compare(keyword, "Use Simple Names") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ValueInputOption") == 0 || _comparer.Compare(keyword, "Value Input Option") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "ValueRenderOption") == 0 || _comparer.Compare(keyword, "Value Render Option") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0)) {
                return true;
            }
            else if ((_comparer.Compare(keyword, "Workbook") == 0 || _comparer.Compare(keyword, "Workbook") == 0)) {
                return true;
            }
            // Within this class the base store receives entries only through SetValue, under
            // display keys the branches above already cover; hidden options live in
            // UndocumentedProperties, so ContainsKey("batchsize") returns false even after a value
            // is stored for it.
            return base.ContainsKey(keyword);
        }
        /// <summary>
        /// Builds the exception but does not throw it; callers throw the returned object
        /// themselves. The message quotes the key exactly as the caller passed it, before
        /// normalization.
        /// </summary>
        private Exception InvalidKeyword(string keyword) {
            return new ArgumentException(string.Format("Keyword not supported: \'{0}\'", keyword));
        }
        /// <summary>
        /// Writes through the base indexer directly, bypassing the overridden one, so no
        /// normalization or conversion runs and the entry is stored under the display key given.
        /// Convert.ToString turns 600 into "600" and true into "True"; a null value is handed on as
        /// null, which the base indexer treats as a removal rather than a stored value.
        /// </summary>
        private void SetValue(string key, object value) {
            base[key] = ((value == null) ? null :  Convert.ToString(value));
        }
        /// <summary>
        /// Normalizes the key and then answers from the typed properties rather than the base
        /// store, so an option never set still succeeds with its default. Hidden names and
        /// _persist_ keys also succeed, with null when no value is held; any other key gives false.
        /// </summary>
        public override bool TryGetValue(string key, out object value) {
            // A null key makes Regex.Replace throw ArgumentNullException before any lookup.
            // Example: "Cache Tolerance" or "CACHE TOLERANCE" both become "cachetolerance".
            key = ExcelOnlineConnectionStringBuilder.regex.Replace(key,string.Empty).ToLowerInvariant();
            // Every false return leaves value as null.
            value = null;
            if ((_comparer.Compare(key, "allowformula") == 0)) {
                // Returns the boxed bool, not its text, so callers receive true rather than
                // "True".
                value = AllowFormula;
                return true;
            }
            else if ((_comparer.Compare(key, "authscheme") == 0)) {
                value = AuthScheme;
                return true;
            }
            else if ((_comparer.Compare(key, "autocache") == 0)) {
                value = AutoCache;
                return true;
            }
            else if ((_comparer.Compare(key, "azureenvironment") == 0)) {
                value = AzureEnvironment;
                return true;
            }
            else if ((_comparer.Compare(key, "azuretenant") == 0)) {
                value = AzureTenant;
                return true;
            }
            else if ((_comparer.Compare(key, "browsableschemas") == 0)) {
                value = BrowsableSchemas;
                return true;
            }
            else if ((_comparer.Compare(key, "cacheconnection") == 0)) {
                value = CacheConnection;
                return true;
            }
            else if ((_comparer.Compare(key, "cachelocation") == 0)) {
                value = CacheLocation;
                return true;
            }
            else if ((_comparer.Compare(key, "cachemetadata") == 0)) {
                value = CacheMetadata;
                return true;
            }
            else if ((_comparer.Compare(key, "cacheprovider") == 0)) {
                value = CacheProvider;
                return true;
            }
            else if ((_comparer.Compare(key, "cachetolerance") == 0)) {
                // Boxes the int, so a fresh builder yields 600 as an Int32 here.
                value = CacheTolerance;
                return true;
            }
            else if ((_comparer.Compare(key, "callbackurl") == 0)) {
                value = CallbackURL;
                return true;
            }
            else if ((_comparer.Compare(key, "definetables") == 0)) {
                value = DefineTables;
                return true;
            }
            else if ((_comparer.Compare(key, "drive") == 0)) {
                // Whole-string comparison means "driver" does not match here and continues to the
                // hidden-name check below.
                value = Drive;
                return true;
            }
            else if ((_comparer.Compare(key, "firewallpassword") == 0)) {
                value = FirewallPassword;
                return true;
            }
            else if ((_comparer.Compare(key, "firewallport") == 0)) {
                value = FirewallPort;
                return true;
            }
            else if ((_comparer.Compare(key, "firewallserver") == 0)) {
                value = FirewallServer;
                return true;
            }
            else if ((_comparer.Compare(key, "firewalltype") == 0)) {
                value = FirewallType;
                return true;
            }
            else if ((_comparer.Compare(key, "firewalluser") == 0)) {
                value = FirewallUser;
                return true;
            }
            else if ((_comparer.Compare(key, "header") == 0)) {
                // Header has no compact form distinct from its display key; both normalize to
                // "header".
                value = Header;
                return true;
            }
            else if ((_comparer.Compare(key, "includesharepointsites") == 0)) {
                value = IncludeSharePointSites;
                return true;
            }
            else if ((_comparer.Compare(key, "initiateoauth") == 0)) {
                value = InitiateOAuth;
                return true;
            }
            else if ((_comparer.Compare(key, "location") == 0)) {
                // "cachelocation" is matched earlier, so only the exact normalized key "location"
                // returns this value.
                value = Location;
                return true;
            }
            else if ((_comparer.Compare(key, "logfile") == 0)) {
                value = Logfile;
                return true;
            }
            else if ((_comparer.Compare(key, "logmodules") == 0)) {
                value = LogModules;
                return true;
            }
            else if ((_comparer.Compare(key, "maximumcolumnsize") == 0)) {
                value = MaximumColumnSize;
                return true;
            }
            else if ((_comparer.Compare(key, "maxlogfilecount") == 0)) {
                value = MaxLogFileCount;
                return true;
            }
            else if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
                value = MaxLogFileSize;
                return true;
            }
            else if ((_comparer.Compare(key, "maxrows") == 0)) {
                value = MaxRows;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthaccesstoken") == 0)) {
                value = OAuthAccessToken;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthclientid") == 0)) {
                value = OAuthClientId;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthclientsecret") == 0)) {
                value = OAuthClientSecret;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthexpiresin") == 0)) {
                value = OAuthExpiresIn;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthgranttype") == 0)) {
                value = OAuthGrantType;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcert") == 0)) {
                value = OAuthJWTCert;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcertpassword") == 0)) {
                value = OAuthJWTCertPassword;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcertsubject") == 0)) {
                value = OAuthJWTCertSubject;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcerttype") == 0)) {
                value = OAuthJWTCertType;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtissuer") == 0)) {
                value = OAuthJWTIssuer;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtsubject") == 0)) {
                value = OAuthJWTSubject;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthrefreshtoken") == 0)) {
                value = OAuthRefreshToken;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthsettingslocation") == 0)) {
                value = OAuthSettingsLocation;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthtokentimestamp") == 0)) {
                value = OAuthTokenTimestamp;
                return true;
            }
            else if ((_comparer.Compare(key, "oauthverifier") == 0)) {
                value = OAuthVerifier;
                return true;
            }
            else if ((_comparer.Compare(key, "offline") == 0)) {
                value = Offline;
                return true;
            }
            else if ((_comparer.Compare(key, "other") == 0)) {
                value = Other;
                return true;
            }
            else if ((_comparer.Compare(key, "pagesize") == 0)) {
                value = Pagesize;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyauthscheme") == 0)) {
                value = ProxyAuthScheme;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyautodetect") == 0)) {
                value = ProxyAutoDetect;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyexceptions") == 0)) {
                value = ProxyExceptions;
                return true;
            }
            else if ((_comparer.Compare(key, "proxypassword") == 0)) {
                value = ProxyPassword;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyport") == 0)) {
                value = ProxyPort;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyserver") == 0)) {
                value = ProxyServer;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyssltype") == 0)) {
                value = ProxySSLType;
                return true;
            }
            else if ((_comparer.Compare(key, "proxyuser") == 0)) {
                value = ProxyUser;
                return true;
            }
            else if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
                value = PseudoColumns;
                return true;
            }
            else if ((_comparer.Compare(key, "readonly") == 0)) {
                value = Readonly;
                return true;
            }
            else if ((_comparer.Compare(key, "rowscandepth") == 0)) {
                value = RowScanDepth;
                return true;
            }
            else if ((_comparer.Compare(key, "rtk") == 0)) {
                value = RTK;
                return true;
            }
            else if ((_comparer.Compare(key, "sharepointurl") == 0)) {
                value = SharepointURL;
                return true;
            }
            else if ((_comparer.Compare(key, "showshareddocuments") == 0)) {
                value = ShowSharedDocuments;
                return true;
            }
            else if ((_comparer.Compare(key, "sslservercert") == 0)) {
                value = SSLServerCert;
                return true;
            }
            else if ((_comparer.Compare(key, "tables") == 0)) {
                value = Tables;
                return true;
            }
            else if ((_comparer.Compare(key, "timeout") == 0)) {
                // Returns the current Timeout field, which is 60 until something assigns it.
                value = Timeout;
                return true;
            }
            else if ((_comparer.Compare(key, "typedetectionscheme") == 0)) {
                value = TypeDetectionScheme;
                return true;
            }
            else if ((_comparer.Compare(key, "usepagination") == 0)) {
                value = UsePagination;
                return true;
            }
            else if ((_comparer.Compare(key, "userdefinedviews") == 0)) {
                value = UserDefinedViews;
                return true;
            }
            else if ((_comparer.Compare(key, "usesandbox") == 0)) {
                value = UseSandbox;
                return true;
            }
            else if ((_comparer.Compare(key, "usesimplenames") == 0)) {
                value = UseSimpleNames;
                return true;
            }
            else if ((_comparer.Compare(key, "valueinputoption") == 0)) {
                value = ValueInputOption;
                return true;
            }
            else if ((_comparer.Compare(key, "valuerenderoption") == 0)) {
                value = ValueRenderOption;
                return true;
            }
            else if ((_comparer.Compare(key, "verbosity") == 0)) {
                value = Verbosity;
                return true;
            }
            else if ((_comparer.Compare(key, "views") == 0)) {
                value = Views;
                return true;
            }
            else if ((_comparer.Compare(key, "workbook") == 0)) {
                // "workbookid" does not match here and is answered from the hidden list instead.
                value = Workbook;
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key)) {
            	if (UndocumentedProperties.ContainsKey(key)) {
                    value = UndocumentedProperties[key];
                } else {
                	value = null;
                }
                // Returns true even when no value is set, so the indexer yields null here instead
                // of throwing.
                return true;
            }
            else if (key.StartsWith("_persist_"))
            {
                // Any key with this prefix is accepted after normalization; "_Persist_ABC" is
                // looked up as "_persist_abc", and null comes back when nothing is stored.
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
            	return true;
            }
            // Keys matching no option, hidden name or prefix end here, which the indexer getter
            // turns into ArgumentException.
            return false;
        }
        /// <summary>
        /// Internal, so other code in the assembly can read or change hidden values directly; keys
        /// must already be normalized because the dictionary compares them case-sensitively.
        /// </summary>
        internal Dictionary<string,string> UndocumentedProperties {
            get {
                // Created on demand so Clear can drop it by setting null; each access after that
                // gets a fresh empty dictionary.
                if ((this._undocumentedProperties == null)) {
                    this._undocumentedProperties = new Dictionary<string,string>();
                }
                return this._undocumentedProperties;
            }
        }
        /// <summary>
        /// Lazily filled once per instance; Clear does not reset it, so the accepted hidden names
        /// stay the same for the builder's lifetime.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList {
            get {
                if ((this._providerUndocumentedPropertyList == null)) {
                    this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }
        /// <summary>
        /// Returns a fresh list on every call; all names are lowercase with no whitespace, the form
        /// TryGetValue, TrySetValue and Remove compare against, so a name added here in any other
        /// form can never match. The list order is the order in which ConnectionString writes
        /// hidden options.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList() {
            return new List<string>(new string[] {
                        "allowloadlocalinfile",
                        "allowlocalinfile",
                        "allownormalizebitasbool",
                        "allowreadonlycolumnsinupdate",
                        "appendzerosuffixtodecimal",
                        "batchsize",
                        "booleanasbit",
                        "booleancolumnsize",
                        "cachecommandtimeout",
                        "cachedbhaspoolingenabled",
                        "cachedriver",
                        "cacheoptions",
                        "cacheschema",
                        "cachestatusconnection",
                        "cachestatusprovider",
                        "cachetransactionsize",
                        "charset",
                        "checkpromptmode",
                        "class",
                        "clientculture",
                        "connectionlifetime",
                        "connectonopen",
                        "connecttimeout",
                        "contentbidiformatstr",
                        "convertdatetimetogmt",
                        "culture",
                        "customizeddefaultschemaname",
                        "customizedlog",
                        "database",
                        "datestringformat",
                        "datetimestringformat",
                        "dbtable",
                        "defaultcolumnsize",
                        "defaultdecimalprecision",
                        "defaultdecimalscale",
                        "defaultdomain",
                        "defaultlongvarcharcolumnsize",
                        "defaulttimestampscale",
                        "directquerylimit",
                        "disabletelemetry",
                        "driver",
                        "driverconfigonly",
                        "emptydatevalue",
                        "enabledscripttypes",
                        "enableforeignkeydetection",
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
                        "ignoreworksheetserrors",
                        "includedualtable",
                        "includesynonyms",
                        "invariantdecimalstring",
                        "jar",
                        "jdbcdriverclassname",
                        "jdbcurl",
                        "limitkeysize",
                        "logprefix",
                        "mapbiginttovarchar",
                        "maptoint",
                        "maptolongvarchar",
                        "maptowvarchar",
                        "maxkeycolumnsize",
                        "maxprecision",
                        "maxthreads",
                        "metadatabidiformatstr",
                        "minimumdatetime",
                        "oauthencryptkey",
                        "odadriverclass",
                        "odajndiname",
                        "odapassword",
                        "odapropertyconfigid",
                        "odaurl",
                        "odauser",
                        "oemkey",
                        "password",
                        "pli",
                        "poolidletimeout",
                        "poolmaxsize",
                        "poolminsize",
                        "poolwaittime",
                        "preferreddateformats",
                        "preloaddatalocation",
                        "prompt",
                        "providerpermissions",
                        "pwd",
                        "query",
                        "querycache",
                        "remarksreporting",
                        "replaceinvaliddateswithnull",
                        "replaceinvalidtypeswithnull",
                        "replicateignoredeletederrors",
                        "replicateinterval",
                        "replicatestartdate",
                        "reportmetadataexceptions",
                        "returncatalog",
                        "returnschema",
                        "returnviewsastables",
                        "schemacacheduration",
                        "scope",
                        "selectmethod",
                        "setbigstringtryclob",
                        "sharepointaccesstoken",
                        "showexternalshareddocuments",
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
                        "uppercaseidentifiers",
                        "url",
                        "usecacheinaccesslinkedmode",
                        "usecolumnlabelascolumnname",
                        "useconnectionpooling",
                        "useinternalsecurityapi",
                        "user",
                        "useragent",
                        "username",
                        "userviewsschemaname",
                        "validatestoredprocedureparameters",
                        "workbookid"});
        }
        /// <summary>
        /// Mirrors TryGetValue's key matching but writes through the typed property setters, so
        /// each accepted value lands in its field and, via SetValue, in the base store under its
        /// display key. Strings pass through Convert.ToString, booleans through Convert.ToBoolean
        /// and ints through Convert.ToInt32; conversion errors escape as exceptions rather than a
        /// false return.
        /// </summary>
        private bool TrySetValue(string key, object value) {
            // Normalization here is why "Allow Formula", "allowformula" and "ALLOW FORMULA" all
            // set the same option.
            key = ExcelOnlineConnectionStringBuilder.regex.Replace(key,string.Empty).ToLowerInvariant();
            if ((_comparer.Compare(key, "allowformula") == 0)) {
                // Convert.ToBoolean accepts "true" or "False" in any case but throws
                // FormatException for "1" or "yes"; a null value becomes false.
                this.AllowFormula = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "authscheme") == 0)) {
                // Convert.ToString maps a null value to an empty string, so setting Auth Scheme to
                // null through the indexer stores "" rather than restoring "AzureAD".
                this.AuthScheme = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "autocache") == 0)) {
                this.AutoCache = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "azureenvironment") == 0)) {
                this.AzureEnvironment = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "azuretenant") == 0)) {
                this.AzureTenant = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "browsableschemas") == 0)) {
                this.BrowsableSchemas = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "cacheconnection") == 0)) {
                this.CacheConnection = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "cachelocation") == 0)) {
                this.CacheLocation = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "cachemetadata") == 0)) {
                this.CacheMetadata = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "cacheprovider") == 0)) {
                this.CacheProvider = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "cachetolerance") == 0)) {
                // Convert.ToInt32("300") gives 300; "abc" throws FormatException, a value past
                // Int32.MaxValue throws OverflowException, and null gives 0.
                this.CacheTolerance = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "callbackurl") == 0)) {
                this.CallbackURL = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "definetables") == 0)) {
                this.DefineTables = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "drive") == 0)) {
                // Only "drive" matches; "driver" continues down to the hidden-name branch.
                this.Drive = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "firewallpassword") == 0)) {
                this.FirewallPassword = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "firewallport") == 0)) {
                // The port text is parsed here, so the field and base entry both hold the parsed
                // number.
                this.FirewallPort = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "firewallserver") == 0)) {
                this.FirewallServer = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "firewalltype") == 0)) {
                this.FirewallType = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "firewalluser") == 0)) {
                this.FirewallUser = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "header") == 0)) {
                // "Header=False" through the indexer sets false and the base entry becomes
                // "False".
                this.Header = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "includesharepointsites") == 0)) {
                this.IncludeSharePointSites = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "initiateoauth") == 0)) {
                this.InitiateOAuth = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "location") == 0)) {
                this.Location = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "logfile") == 0)) {
                this.Logfile = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "logmodules") == 0)) {
                this.LogModules = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "maximumcolumnsize") == 0)) {
                this.MaximumColumnSize = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "maxlogfilecount") == 0)) {
                this.MaxLogFileCount = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
                this.MaxLogFileSize = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "maxrows") == 0)) {
                this.MaxRows = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthaccesstoken") == 0)) {
                this.OAuthAccessToken = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthclientid") == 0)) {
                this.OAuthClientId = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthclientsecret") == 0)) {
                this.OAuthClientSecret = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthexpiresin") == 0)) {
                this.OAuthExpiresIn = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthgranttype") == 0)) {
                this.OAuthGrantType = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcert") == 0)) {
                this.OAuthJWTCert = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcertpassword") == 0)) {
                this.OAuthJWTCertPassword = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcertsubject") == 0)) {
                this.OAuthJWTCertSubject = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtcerttype") == 0)) {
                this.OAuthJWTCertType = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtissuer") == 0)) {
                this.OAuthJWTIssuer = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthjwtsubject") == 0)) {
                this.OAuthJWTSubject = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthrefreshtoken") == 0)) {
                this.OAuthRefreshToken = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthsettingslocation") == 0)) {
                this.OAuthSettingsLocation = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthtokentimestamp") == 0)) {
                this.OAuthTokenTimestamp = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "oauthverifier") == 0)) {
                this.OAuthVerifier = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "offline") == 0)) {
                this.Offline = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "other") == 0)) {
                this.Other = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "pagesize") == 0)) {
                // A negative value such as -1 parses like any other integer; no range is checked.
                this.Pagesize = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyauthscheme") == 0)) {
                this.ProxyAuthScheme = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyautodetect") == 0)) {
                this.ProxyAutoDetect = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyexceptions") == 0)) {
                this.ProxyExceptions = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxypassword") == 0)) {
                this.ProxyPassword = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyport") == 0)) {
                this.ProxyPort = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyserver") == 0)) {
                this.ProxyServer = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyssltype") == 0)) {
                this.ProxySSLType = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "proxyuser") == 0)) {
                this.ProxyUser = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
                this.PseudoColumns = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "readonly") == 0)) {
                // "Readonly=true" sets true; the base store then holds "True" under "Readonly".
                this.Readonly = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "rowscandepth") == 0)) {
                this.RowScanDepth = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "rtk") == 0)) {
                this.RTK = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "sharepointurl") == 0)) {
                this.SharepointURL = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "showshareddocuments") == 0)) {
                this.ShowSharedDocuments = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "sslservercert") == 0)) {
                this.SSLServerCert = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "tables") == 0)) {
                this.Tables = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "timeout") == 0)) {
                // "Timeout=30" becomes 30 here; "30s" throws FormatException and leaves the field
                // unchanged.
                this.Timeout = Convert.ToInt32(value);
                return true;
            }
            else if ((_comparer.Compare(key, "typedetectionscheme") == 0)) {
                this.TypeDetectionScheme = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "usepagination") == 0)) {
                this.UsePagination = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "userdefinedviews") == 0)) {
                this.UserDefinedViews = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "usesandbox") == 0)) {
                this.UseSandbox = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "usesimplenames") == 0)) {
                this.UseSimpleNames = Convert.ToBoolean(value);
                return true;
            }
            else if ((_comparer.Compare(key, "valueinputoption") == 0)) {
                this.ValueInputOption = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "valuerenderoption") == 0)) {
                this.ValueRenderOption = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "verbosity") == 0)) {
                // Verbosity is stored as text, so "3" stays "3" with no numeric parse.
                this.Verbosity = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "views") == 0)) {
                this.Views = Convert.ToString(value);
                return true;
            }
            else if ((_comparer.Compare(key, "workbook") == 0)) {
                // Only "workbook" matches; "workbookid" goes on to the hidden branch.
                this.Workbook = Convert.ToString(value);
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
            	// An existing value is overwritten and Add runs only for a new key, so a repeated
            	// hidden key keeps the last value without throwing.
            	if (UndocumentedProperties.ContainsKey(key)) {
                    UndocumentedProperties[key] = Convert.ToString(value);
                } else {
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                }
                return true;
            }
            // Unknown keys return false, which the indexer setter turns into ArgumentException,
            // and the base ConnectionString setter then passes that exception on to its caller.
            return false;
        }
    }
}
