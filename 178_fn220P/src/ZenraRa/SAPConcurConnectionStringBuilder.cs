/*
 * Builds and parses connection strings for the provider, keeping each setting twice. The typed
 * value sits in a PropertyManager, and the public property getters read it. A string copy sits in
 * the base DbConnectionStringBuilder store under a display name such as "Auth Scheme". The indexer
 * strips whitespace and lowercases keys before they reach the manager, so "Cache Tolerance" and
 * "cachetolerance" are treated alike. Keywords the manager rejects go to a separate string table
 * when they are in a fixed lowercase list or start with "_persist_". Setting ConnectionString
 * picks a platform and replaces the manager, then lets the base class replay each pair through the
 * indexer.
 */
namespace ZenraRa {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Text.RegularExpressions;
    using fn240G;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    
    
    /// <summary>
    /// Property grids open on AuthScheme because of DefaultProperty. They ask
    /// SAPConcurConnectionStringBuilderPropertySorter for the property list instead of reflecting
    /// over this class directly.
    /// </summary>
    [System.ComponentModel.DefaultProperty("AuthScheme")]
    [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderPropertySorter))]
    public class SAPConcurConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
        
        /// <summary>
        /// Holds the typed values behind every public property. PropertyManagerInternal creates it
        /// lazily with a null platform, and each assignment of a non-empty ConnectionString
        /// replaces it with an instance built for the detected platform.
        /// </summary>
        private PropertyManager _platPropertyManager;

        /// <summary>
        /// String values for keywords that the manager does not accept but TrySetValue's second
        /// test lets through. Keys are normalized and values are text. It is created on first use
        /// and set back to null by Clear.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;

        /// <summary>
        /// Records the raw, unconverted value of each set property under its normalized key through
        /// F. SetValue fills it, Clear drops it, and keywords kept in the side table never reach
        /// it.
        /// </summary>
        private gEE _userInputProperties = null;

        /// <summary>
        /// Filled from GetDefaultUndocumentedPropertyList on first use and never reset. It decides
        /// which extra keywords TrySetValue stores and which ones the ConnectionString getter emits
        /// after the manager's keywords.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// Cache for the manager's keyword list, built on the first read of Keys and handed back
        /// unchanged on later reads.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Matches any run of whitespace. Replacing it with empty text and then lowercasing turns a
        /// display name like "Cache Tolerance" into the key "cachetolerance". The single instance
        /// is shared by all builders.
        /// </summary>
        private static Regex regex = new Regex(@"\s+");

        /// <summary>
        /// Chains to the string constructor with an empty string, which takes the early branch of
        /// the ConnectionString setter and leaves the manager to be created lazily.
        /// </summary>
        public SAPConcurConnectionStringBuilder() : 
                this("") {
        }

        public SAPConcurConnectionStringBuilder(string connString) {
            // Runs the overriding ConnectionString setter, so a non-empty string detects the
            // platform and fills the manager before the constructor returns. An unsupported
            // keyword makes the constructor throw ArgumentException.
            this.ConnectionString = connString;
        }

        /// <summary>
        /// Hidden from property grids. Any member that touches the manager before a connection
        /// string is assigned gets one built by U with a null platform.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        internal PropertyManager PropertyManagerInternal {
            get {
                if ((this._platPropertyManager == null)) {
                    this._platPropertyManager = PropertyManager.U(null);
                }
                return this._platPropertyManager;
            }
        }

        /// <summary>
        /// Declared with new, so code that holds this object as a DbConnectionStringBuilder reaches
        /// the base getter and setter, not the ones here.
        /// </summary>
        public new string ConnectionString {
            get {

                // The text is rebuilt from the manager and the side table on every read, instead
                // of returning the string the base store keeps.
                XmlDataProvider.ConnectionStringComposer b = new XmlDataProvider.ConnectionStringComposer();
                // Keys is the override below, so only the manager's keyword list is walked. Case
                // is lowered here but spaces are kept, and TryGetValue strips them afterwards.
                foreach (string keyword in this.Keys) {
                    string lowercaseKeyWord = keyword.ToLowerInvariant();
                    object keyValue;
                    // ShouldSerialize is not overridden, so the base implementation decides. It
                    // checks whether the base store holds an entry, and only SetValue creates such
                    // entries. TryGetValue must also succeed for the keyword to be emitted.
                    if (this.ShouldSerialize(lowercaseKeyWord) && this.TryGetValue(lowercaseKeyWord, out keyValue)) { 
                        // The value is read again through the overriding indexer and converted
                        // with the invariant culture. A bool becomes "True", and 600 becomes "600"
                        // whatever the machine culture. A null value is appended as null.
                        b.Append(lowercaseKeyWord, this[lowercaseKeyWord] == null ? null : Convert.ToString(this[lowercaseKeyWord], System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // Extra keywords follow in the fixed list's order, not the order they were set.
                // Keys with the "_persist_" prefix are stored by TrySetValue but are not in that
                // list, so this loop never emits them.
                foreach (var property in this.ProviderUndocumentedPropertyList) {
                    string lowercaseKeyWord = property.ToLowerInvariant();
                    // Only keywords that were actually assigned appear; listed keywords never set
                    // are skipped rather than written with empty values.
                    if (UndocumentedProperties.ContainsKey(lowercaseKeyWord)) { 
                        b.Append(lowercaseKeyWord, UndocumentedProperties[lowercaseKeyWord]);
                    }
                }

                return b.GetConnectionString();
            }
            set {

                // Null or empty skips platform detection and keeps the current manager. The base
                // setter still clears the builder through the overriding Clear, which resets that
                // manager with P.
                if (String.IsNullOrEmpty(value)) {
                    base.ConnectionString = value;
                    return;
                }

                // The manager must be replaced before the base setter runs. The base setter writes
                // every pair through the indexer into whatever PropertyManagerInternal returns at
                // that moment, so swapping it afterwards would lose the values.
                this._platPropertyManager = fn240G.PropertyManager.U(GetPlatform(value));

                // Reads the raw text one pair at a time. GetNextPair returns null once the pairs
                // run out, which ends the loop below.
                XmlDataProvider.ConnectionStringReader a = new XmlDataProvider.ConnectionStringReader(value);
                
                XmlDataProvider.ConnectionStringPair b;

                XmlDataProvider.ConnectionStringComposer c = new XmlDataProvider.ConnectionStringComposer();

                // Each pair is appended to a fresh composer, so the base class parses the
                // composer's rendering of the pairs rather than the text exactly as given.
                while ((b = a.GetNextPair()) != null) {
                    c.Append(b.Left, b.Right);
                } 
                // The base setter clears the builder first. That calls the overriding Clear, which
                // resets the new manager and drops both side tables. It then writes each pair
                // through the overriding indexer, and an unsupported keyword surfaces here as
                // ArgumentException.
                base.ConnectionString = c.GetConnectionString();

            }
        }
        
        /// <summary>
        /// The candidate list names three schemes for the grid's drop-down via the named converter.
        /// The setter below does no check of its own and hands any string to the manager.
        /// </summary>
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("The scheme used for authentication. Accepted entries are OAuth, OAuthPassword, and CompanyLevelAuth.")]
        [System.ComponentModel.DefaultValue("OAuth")]
        [System.ComponentModel.DisplayName("Auth Scheme")]
        [CandidateValue("OAuth,OAuthPassword,CompanyLevelAuth")]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        public string AuthScheme {
            get {
                // Reads the manager's field V, so the value reflects the latest write from either
                // this property or the indexer.
                return PropertyManagerInternal.V;
            }
            set {
                // The manager is written first, then SetValue. The base store gets the key "Auth
                // Scheme", while UserInputProperties gets "authscheme". Every property setter
                // below keeps this order and pairs its manager field with its display name.
                PropertyManagerInternal.V = value;
                this.SetValue("Auth Scheme", value);
            }
        }
        
        /// <summary>
        /// Convert.ToString in SetValue turns the bool into "True" or "False" in the base store,
        /// while the getter returns the manager's bool field E, not that text.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [System.ComponentModel.DisplayName("Auto Cache")]
        public bool AutoCache {
            get {
                return PropertyManagerInternal.E;
            }
            set {
                PropertyManagerInternal.E = value;
                this.SetValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// Setting the default 0 through this setter still writes "0" to the base store. The
        /// keyword then counts as set for ShouldSerialize and is emitted by the ConnectionString
        /// getter even though it equals DefaultValue.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Batch Size")]
        public int BatchSize {
            get {
                return PropertyManagerInternal.e;
            }
            set {
                PropertyManagerInternal.e = value;
                this.SetValue("Batch Size", value);
            }
        }
        
        /// <summary>
        /// Kept as one comma-separated string. Nothing in this class splits it into schema names.
        /// </summary>
        [System.ComponentModel.Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Browsable Schemas")]
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.DefaultValue("")]
        public string BrowsableSchemas {
            get {
                return PropertyManagerInternal.a;
            }
            set {
                PropertyManagerInternal.a = value;
                this.SetValue("Browsable Schemas", value);
            }
        }
        
        /// <summary>
        /// The value is itself a whole connection string. When the getter composes the outer
        /// string, any quoting of its ';' and '=' characters is left to the composer.
        /// </summary>
        [System.ComponentModel.Description("The connection string for the specified cache database.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Connection")]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        public string CacheConnection {
            get {
                return PropertyManagerInternal.k;
            }
            set {
                PropertyManagerInternal.k = value;
                // "Cache Connection" is recorded in UserInputProperties as "cacheconnection", the
                // same key the indexer would normalize "CacheConnection" to.
                this.SetValue("Cache Connection", value);
            }
        }
        
        [System.ComponentModel.Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Driver")]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        public string CacheDriver {
            get {
                return PropertyManagerInternal.j;
            }
            set {
                PropertyManagerInternal.j = value;
                this.SetValue("Cache Driver", value);
            }
        }
        
        /// <summary>
        /// The default holds an unexpanded %APPDATA% token, and this class does not expand it. In a
        /// grid the value is edited with FolderSelector.
        /// </summary>
        [System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Location")]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\SAPConcur Data Provider")]
        public string CacheLocation {
            get {
                return PropertyManagerInternal.l;
            }
            set {
                PropertyManagerInternal.l = value;
                this.SetValue("Cache Location", value);
            }
        }
        
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        [System.ComponentModel.DisplayName("Cache Metadata")]
        public bool CacheMetadata {
            get {
                return PropertyManagerInternal.v;
            }
            set {
                // A bool with default false. Assigning false explicitly still adds a base-store
                // entry, unlike never assigning it.
                PropertyManagerInternal.v = value;
                this.SetValue("Cache Metadata", value);
            }
        }
        
        /// <summary>
        /// The text is passed straight to the manager's field qk. No lookup of the named provider
        /// happens in this class.
        /// </summary>
        [System.ComponentModel.Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Provider")]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        public string CacheProvider {
            get {
                return PropertyManagerInternal.qk;
            }
            set {
                PropertyManagerInternal.qk = value;
                this.SetValue("Cache Provider", value);
            }
        }
        
        /// <summary>
        /// An int whose DefaultValue is 600, which SetValue stores as "600". No range check is made
        /// here, so zero or negative numbers reach the manager as given.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Tolerance")]
        [System.ComponentModel.DefaultValue(600)]
        [System.ComponentModel.Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        public int CacheTolerance {
            get {
                return PropertyManagerInternal.qo;
            }
            set {
                PropertyManagerInternal.qo = value;
                this.SetValue("Cache Tolerance", value);
            }
        }
        
        /// <summary>
        /// Plain string written to the manager's field M. Through the indexer, "callbackurl" and
        /// "Callback URL" both normalize to the same key.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The URL users return to after authenticating to SAP Concur via OAuth.")]
        [System.ComponentModel.DisplayName("Callback URL")]
        public string CallbackURL {
            get {
                return PropertyManagerInternal.M;
            }
            set {
                PropertyManagerInternal.M = value;
                this.SetValue("Callback URL", value);
            }
        }
        
        /// <summary>
        /// Belongs to the Authentication category alongside AuthScheme. This builder does not check
        /// it against the chosen scheme, so it can be set under any scheme.
        /// </summary>
        [System.ComponentModel.Description("Unique identifier of your company. This is required for Company Level Authentication.")]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [MyBrowsable]
        [System.ComponentModel.DisplayName("Company Id")]
        public string CompanyId {
            get {
                return PropertyManagerInternal.sj;
            }
            set {
                PropertyManagerInternal.sj = value;
                this.SetValue("Company Id", value);
            }
        }
        
        [System.ComponentModel.Description("The Company Request Token generated from the Company Request Token tool or retrieved from SAP Concur support.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Company Request Token")]
        [MyBrowsable]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DefaultValue("")]
        public string CompanyRequestToken {
            get {
                return PropertyManagerInternal.b;
            }
            set {
                PropertyManagerInternal.b = value;
                // SetValue records this under "companyrequesttoken" in UserInputProperties and
                // "Company Request Token" in the base store.
                this.SetValue("Company Request Token", value);
            }
        }

        /// <summary>
        /// Empty by default. "Concur Instance URL" normalizes to "concurinstanceurl", and the
        /// indexer reaches this property under that form.
        /// </summary>
        [System.ComponentModel.Description("The server URL to use. The new server URLs are backwards compatible with the legacy authentication methods, so set this only if necessary. For example, https://us2.api.concursolutions.com for some production accounts and https://us-impl.api.concursolutions.com for sandbox accounts.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DisplayName("Concur Instance URL")]
        [System.ComponentModel.DefaultValue("")]
        public string ConcurInstanceURL {
            get {
                return PropertyManagerInternal.D;
            }
            set {
                PropertyManagerInternal.D = value;
                this.SetValue("Concur Instance URL", value);
            }
        }
        
        /// <summary>
        /// The empty Category puts this among the grid's uncategorized properties. Its value is a
        /// plain string for the manager's field sk.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Default Domain")]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property is used for the Oracle Database Gateway for ODBC.")]
        public string DefaultDomain {
            get {
                return PropertyManagerInternal.sk;
            }
            set {
                PropertyManagerInternal.sk = value;
                this.SetValue("Default Domain", value);
            }
        }
        
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DisplayName("Enable Foreign Key Detection")]
        [System.ComponentModel.Description("Whether to detect the foreign keys in ODBC.")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        public bool EnableForeignKeyDetection {
            get {
                return PropertyManagerInternal.A;
            }
            set {
                // Stored as "True" or "False" in the base store under "Enable Foreign Key
                // Detection", and as "enableforeignkeydetection" with the raw bool in
                // UserInputProperties.
                PropertyManagerInternal.A = value;
                this.SetValue("Enable Foreign Key Detection", value);
            }
        }
        
        /// <summary>
        /// PasswordPropertyText only affects how a property grid displays the value. The getter and
        /// setter treat it like any other string.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.DisplayName("Firewall Password")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallPassword {
            get {
                return PropertyManagerInternal.w;
            }
            set {
                PropertyManagerInternal.w = value;
                this.SetValue("Firewall Password", value);
            }
        }
        
        /// <summary>
        /// An int defaulting to 0. SetValue writes it with Convert.ToString, so 8080 is stored as
        /// "8080".
        /// </summary>
        [System.ComponentModel.Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Firewall Port")]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue(0)]
        public int FirewallPort {
            get {
                return PropertyManagerInternal.q;
            }
            set {
                PropertyManagerInternal.q = value;
                this.SetValue("Firewall Port", value);
            }
        }
        
        [System.ComponentModel.Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Firewall Server")]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallServer {
            get {
                return PropertyManagerInternal.so;
            }
            set {
                PropertyManagerInternal.so = value;
                this.SetValue("Firewall Server", value);
            }
        }
        
        /// <summary>
        /// Four candidate strings for the grid's drop-down through the converter. The default
        /// "NONE" is one of them.
        /// </summary>
        [System.ComponentModel.Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Firewall Type")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("NONE")]
        public string FirewallType {
            get {
                return PropertyManagerInternal.su;
            }
            set {
                PropertyManagerInternal.su = value;
                this.SetValue("Firewall Type", value);
            }
        }
        
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [System.ComponentModel.DisplayName("Firewall User")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallUser {
            get {
                return PropertyManagerInternal.sx;
            }
            set {
                PropertyManagerInternal.sx = value;
                this.SetValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Plain string for the manager's field y, empty by default.
        /// </summary>
        [System.ComponentModel.Description("The GeoLocation of the account instance.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DisplayName("Geo Location")]
        [System.ComponentModel.DefaultValue("")]
        public string GeoLocation {
            get {
                return PropertyManagerInternal.y;
            }
            set {
                PropertyManagerInternal.y = value;
                this.SetValue("Geo Location", value);
            }
        }
        
        /// <summary>
        /// An odd-named manager field, c, carries this flag. The key the indexer accepts is
        /// "includedualtable".
        /// </summary>
        [System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DisplayName("Include Dual Table")]
        [System.ComponentModel.DefaultValue(false)]
        public bool IncludeDualTable {
            get {
                return PropertyManagerInternal.c;
            }
            set {
                PropertyManagerInternal.c = value;
                this.SetValue("Include Dual Table", value);
            }
        }
        
        /// <summary>
        /// Default "GETANDREFRESH", one of three candidates. It is stored as text, so the case is
        /// whatever the caller supplies.
        /// </summary>
        [System.ComponentModel.Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Initiate OAuth")]
        [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        [System.ComponentModel.DefaultValue("GETANDREFRESH")]
        public string InitiateOAuth {
            get {
                return PropertyManagerInternal.tg;
            }
            set {
                PropertyManagerInternal.tg = value;
                this.SetValue("Initiate OAuth", value);
            }
        }
        
        /// <summary>
        /// An int defaulting to 255. This setter adds no range check and passes any int to the
        /// manager.
        /// </summary>
        [System.ComponentModel.DefaultValue(255)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The maximum length of a primary key column.")]
        [System.ComponentModel.DisplayName("Limit Key Size")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        public int LimitKeySize {
            get {
                return PropertyManagerInternal.d;
            }
            set {
                PropertyManagerInternal.d = value;
                this.SetValue("Limit Key Size", value);
            }
        }
        
        /// <summary>
        /// The default path sits under %APPDATA%, left unexpanded here. FolderSelector is the
        /// editor a property grid shows for it.
        /// </summary>
        [System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\SAPConcur Data Provider\\Schema")]
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        [System.ComponentModel.DisplayName("Location")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        public string Location {
            get {
                return PropertyManagerInternal.Q;
            }
            set {
                PropertyManagerInternal.Q = value;
                this.SetValue("Location", value);
            }
        }
        
        /// <summary>
        /// FileSelector is the grid editor. An empty default means the manager's field x starts
        /// empty.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DisplayName("Logfile")]
        [System.ComponentModel.DefaultValue("")]
        public string Logfile {
            get {
                return PropertyManagerInternal.x;
            }
            set {
                PropertyManagerInternal.x = value;
                this.SetValue("Logfile", value);
            }
        }
        
        [System.ComponentModel.Description("Login ID of the user. Can be used if the user account associated with the OAuth 2.0 access token has a Concur account with one of these roles: Web Services Administrator for Professional or Can Administer for Standard.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Connection")]
        [System.ComponentModel.DisplayName("Login Id")]
        [System.ComponentModel.DefaultValue("")]
        public string LoginId {
            get {
                return PropertyManagerInternal.O;
            }
            set {
                PropertyManagerInternal.O = value;
                this.SetValue("Login Id", value);
            }
        }
        
        /// <summary>
        /// Described as a semicolon-separated module list. It is stored whole as one string and
        /// never split here.
        /// </summary>
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        [System.ComponentModel.DisplayName("Log Modules")]
        [System.ComponentModel.DefaultValue("")]
        public string LogModules {
            get {
                return PropertyManagerInternal.s;
            }
            set {
                PropertyManagerInternal.s = value;
                this.SetValue("Log Modules", value);
            }
        }
        
        /// <summary>
        /// A bool defaulting to false. The indexer reaches it through the key "mapbiginttovarchar".
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        [System.ComponentModel.DisplayName("Map Bigint To Varchar")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        public bool MapBigintToVarchar {
            get {
                return PropertyManagerInternal.ts;
            }
            set {
                PropertyManagerInternal.ts = value;
                this.SetValue("Map Bigint To Varchar", value);
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Map To Int")]
        public bool MapToInt {
            get {
                return PropertyManagerInternal.ua;
            }
            set {
                PropertyManagerInternal.ua = value;
                this.SetValue("Map To Int", value);
            }
        }
        
        /// <summary>
        /// Typed as string, not int, so the default "-1" is text. SetValue stores whatever string
        /// is given without numeric parsing.
        /// </summary>
        [System.ComponentModel.DefaultValue("-1")]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Map To Long Varchar")]
        public string MapToLongVarchar {
            get {
                return PropertyManagerInternal.t;
            }
            set {
                PropertyManagerInternal.t = value;
                this.SetValue("Map To Long Varchar", value);
            }
        }
        
        /// <summary>
        /// The only mapping flag here that defaults to true. Clear resets the manager with P, and
        /// its field u then holds whatever P sets, not necessarily this attribute value.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Map To WVarchar")]
        public bool MapToWVarchar {
            get {
                return PropertyManagerInternal.u;
            }
            set {
                PropertyManagerInternal.u = value;
                this.SetValue("Map To WVarchar", value);
            }
        }
        
        /// <summary>
        /// An int whose DefaultValue is 16000, stored as "16000" in the base store when set to that
        /// value.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The maximum column size.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Maximum Column Size")]
        [System.ComponentModel.DefaultValue(16000)]
        public int MaximumColumnSize {
            get {
                return PropertyManagerInternal.p;
            }
            set {
                PropertyManagerInternal.p = value;
                this.SetValue("Maximum Column Size", value);
            }
        }
        
        /// <summary>
        /// The default -1 is an int. Convert.ToString gives "-1" under most cultures in SetValue,
        /// while the getter's invariant conversion always gives "-1".
        /// </summary>
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [System.ComponentModel.DisplayName("Max Log File Count")]
        [System.ComponentModel.DefaultValue(-1)]
        public int MaxLogFileCount {
            get {
                return PropertyManagerInternal.ue;
            }
            set {
                PropertyManagerInternal.ue = value;
                this.SetValue("Max Log File Count", value);
            }
        }
        
        /// <summary>
        /// Typed as string, so sizes like "100MB" are kept as written. No parsing into bytes
        /// happens in this class.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        [System.ComponentModel.DisplayName("Max Log File Size")]
        [System.ComponentModel.DefaultValue("100MB")]
        public string MaxLogFileSize {
            get {
                return PropertyManagerInternal.N;
            }
            set {
                PropertyManagerInternal.N = value;
                this.SetValue("Max Log File Size", value);
            }
        }
        
        /// <summary>
        /// The default -1 sits in the manager's int field uf. No check keeps other negative values
        /// out.
        /// </summary>
        [System.ComponentModel.Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [System.ComponentModel.DefaultValue(-1)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Max Rows")]
        public int MaxRows {
            get {
                return PropertyManagerInternal.uf;
            }
            set {
                PropertyManagerInternal.uf = value;
                this.SetValue("Max Rows", value);
            }
        }
        
        /// <summary>
        /// Plain string in the manager's field I. Set through the indexer, it is written under the
        /// name f returns for "oauthaccesstoken".
        /// </summary>
        [MyBrowsable]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("OAuth Access Token")]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
        public string OAuthAccessToken {
            get {
                return PropertyManagerInternal.I;
            }
            set {
                PropertyManagerInternal.I = value;
                this.SetValue("OAuth Access Token", value);
            }
        }
        
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("OAuth Client Id")]
        [MyBrowsable]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
        public string OAuthClientId {
            // String for the manager's field uh. The normalized key is "oauthclientid".
            get {
                return PropertyManagerInternal.uh;
            }
            set {
                PropertyManagerInternal.uh = value;
                this.SetValue("OAuth Client Id", value);
            }
        }
        
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
        [System.ComponentModel.DisplayName("OAuth Client Secret")]
        [MyBrowsable]
        public string OAuthClientSecret {
            // The normalized key is "oauthclientsecret". Values go into the base store as plain
            // strings like every other property here.
            get {
                return PropertyManagerInternal.z;
            }
            set {
                PropertyManagerInternal.z = value;
                this.SetValue("OAuth Client Secret", value);
            }
        }

        /// <summary>
        /// Typed as string although it describes seconds, so no numeric conversion happens here.
        /// </summary>
        [System.ComponentModel.Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("OAuth Expires In")]
        public string OAuthExpiresIn {
            get {
                // Copying to a local first gives the same result as returning the field directly.
                System.String value = PropertyManagerInternal.aV;
                return value;
            }
            set {
                PropertyManagerInternal.aV = value;
                this.SetValue("OAuth Expires In", value);
            }
        }
        
        /// <summary>
        /// Two candidates, CODE and PASSWORD, are offered through the converter. The default is
        /// "CODE".
        /// </summary>
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue("CODE")]
        [System.ComponentModel.DisplayName("OAuth Grant Type")]
        [System.ComponentModel.Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
        [CandidateValue("CODE,PASSWORD")]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        public string OAuthGrantType {
            get {
                return PropertyManagerInternal.aa;
            }
            set {
                PropertyManagerInternal.aa = value;
                this.SetValue("OAuth Grant Type", value);
            }
        }
        
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("OAuth Refresh Token")]
        [System.ComponentModel.Description("Gets and refreshes the currently-active OAuth Access Token.")]
        [System.ComponentModel.Category("OAuth")]
        public string OAuthRefreshToken {
            get {
                return PropertyManagerInternal.ak;
            }
            set {
                PropertyManagerInternal.ak = value;
                // The normalized key "oauthrefreshtoken" is what the indexer and
                // UserInputProperties use.
                this.SetValue("OAuth Refresh Token", value);
            }
        }
        
        /// <summary>
        /// FileSelector is the grid editor. The default contains a %DSN% token that this class
        /// leaves unexpanded.
        /// </summary>
        [System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
        [System.ComponentModel.DisplayName("OAuth Settings Location")]
        [System.ComponentModel.DefaultValue("registry://%DSN%")]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        public string OAuthSettingsLocation {
            get {
                return PropertyManagerInternal.aj;
            }
            set {
                PropertyManagerInternal.aj = value;
                this.SetValue("OAuth Settings Location", value);
            }
        }
        
        /// <summary>
        /// A string, not a number, despite describing a millisecond timestamp. It is stored as
        /// given.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
        [System.ComponentModel.DisplayName("OAuth Token Timestamp")]
        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DefaultValue("")]
        public string OAuthTokenTimestamp {
            get {
                return PropertyManagerInternal.al;
            }
            set {
                PropertyManagerInternal.al = value;
                this.SetValue("OAuth Token Timestamp", value);
            }
        }

        [System.ComponentModel.Category("OAuth")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("OAuth Verifier")]
        public string OAuthVerifier {
            get {
                // Reads the manager's field aG. Nothing here checks that OAuthSettingsLocation is
                // also set.
                return PropertyManagerInternal.aG;
            }
            set {
                PropertyManagerInternal.aG = value;
                this.SetValue("OAuth Verifier", value);
            }
        }
        
        /// <summary>
        /// A bool defaulting to false. Setting it writes "True" or "False" to the base store under
        /// "Offline".
        /// </summary>
        [System.ComponentModel.DisplayName("Offline")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Get the data from the specified cache database instead of live SAP Concur data.")]
        [System.ComponentModel.Category("Caching")]
        public bool Offline {
            get {
                return PropertyManagerInternal.uj;
            }
            set {
                PropertyManagerInternal.uj = value;
                this.SetValue("Offline", value);
            }
        }
        
        /// <summary>
        /// The whole semicolon-separated text goes to the manager's field aM. This class does not
        /// split it into separate keywords.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        [System.ComponentModel.DisplayName("Other")]
        [System.ComponentModel.DefaultValue("")]
        public string Other {
            get {
                return PropertyManagerInternal.aM;
            }
            set {
                PropertyManagerInternal.aM = value;
                this.SetValue("Other", value);
            }
        }
        
        /// <summary>
        /// An int defaulting to 25 and stored as "25". Zero or negative values are not rejected
        /// here.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("The maximum number of results to return per page from SAP Concur.")]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(25)]
        [System.ComponentModel.DisplayName("Pagesize")]
        public int Pagesize {
            get {
                return PropertyManagerInternal.Y;
            }
            set {
                PropertyManagerInternal.Y = value;
                this.SetValue("Pagesize", value);
            }
        }
        
        /// <summary>
        /// Masked in a grid by PasswordPropertyText. The base-store key is "Password", and the
        /// normalized key "password" differs from the extra keyword "pwd", which stays separate.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [MyBrowsable]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.Description("The password used to authenticate the user.")]
        [System.ComponentModel.DisplayName("Password")]
        public string Password {
            get {
                return PropertyManagerInternal.af;
            }
            set {
                PropertyManagerInternal.af = value;
                this.SetValue("Password", value);
            }
        }
        
        /// <summary>
        /// Six candidate schemes are offered through the converter, and "BASIC" is the default. The
        /// setter accepts any string.
        /// </summary>
        [System.ComponentModel.DisplayName("Proxy Auth Scheme")]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        [System.ComponentModel.Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("BASIC")]
        public string ProxyAuthScheme {
            get {
                return PropertyManagerInternal.ab;
            }
            set {
                PropertyManagerInternal.ab = value;
                this.SetValue("Proxy Auth Scheme", value);
            }
        }
        
        /// <summary>
        /// One of the few bools defaulting to true. Its normalized key is "proxyautodetect".
        /// </summary>
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
        [System.ComponentModel.DisplayName("Proxy Auto Detect")]
        public bool ProxyAutoDetect {
            get {
                return PropertyManagerInternal.uk;
            }
            set {
                PropertyManagerInternal.uk = value;
                this.SetValue("Proxy Auto Detect", value);
            }
        }

        [System.ComponentModel.DisplayName("Proxy Exceptions")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
        public string ProxyExceptions {
            // Semicolon-separated text stored whole in the manager's field aD.
            get {
                return PropertyManagerInternal.aD;
            }
            set {
                PropertyManagerInternal.aD = value;
                this.SetValue("Proxy Exceptions", value);
            }
        }
        
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The password associated with the user specified in the ProxyUser connection property.")]
        [System.ComponentModel.DisplayName("Proxy Password")]
        [System.ComponentModel.Category("Proxy")]
        public string ProxyPassword {
            get {
                return PropertyManagerInternal.ae;
            }
            set {
                PropertyManagerInternal.ae = value;
                this.SetValue("Proxy Password", value);
            }
        }
        
        /// <summary>
        /// An int defaulting to 80, stored as "80".
        /// </summary>
        [System.ComponentModel.DefaultValue(80)]
        [System.ComponentModel.Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
        [System.ComponentModel.DisplayName("Proxy Port")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        public int ProxyPort {
            get {
                return PropertyManagerInternal.W;
            }
            set {
                PropertyManagerInternal.W = value;
                this.SetValue("Proxy Port", value);
            }
        }
        
        [System.ComponentModel.Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Proxy Server")]
        public string ProxyServer {
            get {
                return PropertyManagerInternal.aw;
            }
            set {
                PropertyManagerInternal.aw = value;
                this.SetValue("Proxy Server", value);
            }
        }
        
        /// <summary>
        /// Four candidates with default "AUTO", all passed on as plain text.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("AUTO")]
        [System.ComponentModel.DisplayName("Proxy SSL Type")]
        [System.ComponentModel.Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        public string ProxySSLType {
            get {
                return PropertyManagerInternal.aU;
            }
            set {
                PropertyManagerInternal.aU = value;
                this.SetValue("Proxy SSL Type", value);
            }
        }
        
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Proxy User")]
        [System.ComponentModel.Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
        [System.ComponentModel.DefaultValue("")]
        public string ProxyUser {
            get {
                return PropertyManagerInternal.ah;
            }
            set {
                PropertyManagerInternal.ah = value;
                this.SetValue("Proxy User", value);
            }
        }
        
        /// <summary>
        /// Kept in the 'TableName=ColumnName;...' form as one string, unparsed here.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Pseudo Columns")]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
        public string PseudoColumns {
            get {
                return PropertyManagerInternal.aP;
            }
            set {
                PropertyManagerInternal.aP = value;
                this.SetValue("Pseudo Columns", value);
            }
        }
        
        /// <summary>
        /// A bool defaulting to false. The normalized key is "readonly".
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Toggles read-only access to SAP Concur from the provider.")]
        [System.ComponentModel.DisplayName("Readonly")]
        public bool Readonly {
            get {
                return PropertyManagerInternal.ul;
            }
            set {
                PropertyManagerInternal.ul = value;
                this.SetValue("Readonly", value);
            }
        }
        
        /// <summary>
        /// Three candidate regions are offered, with "US" as the default. This setter does not
        /// reject other strings.
        /// </summary>
        [System.ComponentModel.DefaultValue("US")]
        [CandidateValue("US,EU,CN")]
        [System.ComponentModel.Description("The region where the server is located. Valid values are US, EU and CN.")]
        [System.ComponentModel.Category("Connection")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Region")]
        [System.ComponentModel.TypeConverterAttribute(typeof(SAPConcurConnectionStringBuilderConverter))]
        [MyBrowsable]
        public string Region {
            get {
                return PropertyManagerInternal.ay;
            }
            set {
                PropertyManagerInternal.ay = value;
                this.SetValue("Region", value);
            }
        }
        
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        [System.ComponentModel.DisplayName("RTK")]
        [System.ComponentModel.DefaultValue("")]
        public string RTK {
            get {
                // Copying to a local first gives the same result as returning the field directly.
                System.String value = PropertyManagerInternal.ar;
                return value;
            }
            set {
                PropertyManagerInternal.ar = value;
                this.SetValue("RTK", value);
            }
        }
        
        /// <summary>
        /// MultilineStringEditor lets a grid edit the value across several lines. It is stored as
        /// one string.
        /// </summary>
        [System.ComponentModel.Category("SSL")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
        [System.ComponentModel.DisplayName("SSL Server Cert")]
        public string SSLServerCert {
            get {
                return PropertyManagerInternal.aQ;
            }
            set {
                PropertyManagerInternal.aQ = value;
                this.SetValue("SSL Server Cert", value);
            }
        }
        
        [System.ComponentModel.Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Tables")]
        public string Tables {
            get {
                return PropertyManagerInternal.ax;
            }
            set {
                PropertyManagerInternal.ax = value;
                this.SetValue("Tables", value);
            }
        }
        
        /// <summary>
        /// An int defaulting to 60, stored as "60". A value of 0 is passed through like any other.
        /// </summary>
        [System.ComponentModel.Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(60)]
        [System.ComponentModel.DisplayName("Timeout")]
        public int Timeout {
            get {
                return PropertyManagerInternal.um;
            }
            set {
                PropertyManagerInternal.um = value;
                this.SetValue("Timeout", value);
            }
        }
        
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DisplayName("Upper Case Identifiers")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UpperCaseIdentifiers {
            get {
                // Reads the manager's bool field X. The normalized key is "uppercaseidentifiers".
                return PropertyManagerInternal.X;
            }
            set {
                PropertyManagerInternal.X = value;
                this.SetValue("Upper Case Identifiers", value);
            }
        }
        
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
        [System.ComponentModel.DisplayName("User Defined Views")]
        public string UserDefinedViews {
            // A file path stored as text. This class does not open or read the file.
            get {
                return PropertyManagerInternal.aO;
            }
            set {
                PropertyManagerInternal.aO = value;
                this.SetValue("User Defined Views", value);
            }
        }
        
        /// <summary>
        /// "User Id" normalizes to "userid", which differs from the extra keywords "user" and "uid"
        /// in the fixed list, so those remain separate entries.
        /// </summary>
        [System.ComponentModel.DisplayName("User Id")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Description("The unique identifier of the SAP Concur user. Used only for tables that expose V4 endpoints of the SAP Concur API.")]
        [System.ComponentModel.Category("Connection")]
        public string UserId {
            get {
                return PropertyManagerInternal.@as;
            }
            set {
                PropertyManagerInternal.@as = value;
                this.SetValue("User Id", value);
            }
        }
        
        /// <summary>
        /// The normalized key is "username", distinct from the fixed-list keyword "user".
        /// </summary>
        [MyBrowsable]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Username")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The user account used to authenticate to SAP Concur.")]
        public string Username {
            get {
                return PropertyManagerInternal.at;
            }
            set {
                PropertyManagerInternal.at = value;
                this.SetValue("Username", value);
            }
        }
        
        /// <summary>
        /// A bool defaulting to false, recorded as "usesandbox" in UserInputProperties.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("A boolean indicating if you are using a Sandbox account. The provider makes requests to the production environment by default.")]
        [System.ComponentModel.DisplayName("Use Sandbox")]
        public bool UseSandbox {
            get {
                return PropertyManagerInternal.T;
            }
            set {
                PropertyManagerInternal.T = value;
                this.SetValue("Use Sandbox", value);
            }
        }
        
        /// <summary>
        /// Typed as string with default "1". No check limits it to a range.
        /// </summary>
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [System.ComponentModel.DefaultValue("1")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Verbosity")]
        public string Verbosity {
            get {
                return PropertyManagerInternal.aN;
            }
            set {
                PropertyManagerInternal.aN = value;
                this.SetValue("Verbosity", value);
            }
        }
        
        /// <summary>
        /// Comma-separated text kept whole in the manager's field aI.
        /// </summary>
        [System.ComponentModel.Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Views")]
        public string Views {
            get {
                return PropertyManagerInternal.aI;
            }
            set {
                PropertyManagerInternal.aI = value;
                this.SetValue("Views", value);
            }
        }

        /// <summary>
        /// Both directions normalize through TryGetValue and TrySetValue, so "Cache Tolerance" and
        /// "cachetolerance" reach the same value.
        /// </summary>
        public override object this[String key] {
            get {
                object value = null;
                // A listed extra keyword that was never set still succeeds here and yields null
                // rather than throwing.
                if (TryGetValue(key, out value)) { 
                    return value;
                }
                else { 
                    // InvalidKeyword only builds the exception, and this line throws it with the
                    // key as the caller wrote it.
                    throw InvalidKeyword(key);
                }
            }
            set {
                // TrySetValue returns false both for unknown keys and for known keys whose
                // property name comes back empty. Both cases raise the same "Keyword not supported" error.
                bool rc = TrySetValue(key, value);
                if (rc == false) { 
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// Resets the manager's values and drops both side tables. It also calls base.Clear.
        /// </summary>
        public override void Clear() {
            // base.Clear empties the base store first. P then resets the manager in place,
            // creating one with a null platform if none exists yet. Nulling the side tables lets
            // the lazy properties rebuild them, and the cached Keys list and fixed keyword list
            // are kept.
            base.Clear();
            this.PropertyManagerInternal.P();
            this._undocumentedProperties = null;
            this._userInputProperties = null;
        }
        
        /// <summary>
        /// Returns the manager's keyword list, not the keys currently present in the base store.
        /// </summary>
        public override System.Collections.ICollection Keys {
            get {
                if ((this._validKeyWords == null)) {
                    // G is called at most once per builder. The result is wrapped as a read-only
                    // collection over a copied array.
                    var b = this.PropertyManagerInternal.G();
                    this._validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(b.ToArray());
                }
                return this._validKeyWords;
            }
        }
        
        /// <summary>
        /// The side table is tried first with the normalized key, so a stored extra keyword is
        /// removed without touching the manager or the base store.
        /// </summary>
        public override bool Remove(string key) {
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
                return true;
            }
            // f maps the normalized key to the name TrySetValue uses for base-store writes. When
            // it finds one, that name replaces key; otherwise the key is used exactly as passed.
            string displayName = PropertyManagerInternal.f(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            // && short-circuits. When the base store holds no entry, B is never called and false
            // is returned, even if the manager has a value for the key.
            if ((base.Remove(key) && this.PropertyManagerInternal.B(key))) {
                return true;
            }
            else {
                return false;
            }
        }
        
        public override bool ContainsKey(string keyword) {
            // Unlike the indexer, the keyword reaches r without whitespace stripping or
            // lowercasing. Only if r rejects it is the base store checked, and the side table is
            // never consulted.
            if ((this.PropertyManagerInternal.r(keyword) == true)) { 
                return true;
            }
            return base.ContainsKey(keyword);
        }

        /// <summary>
        /// Finds the platform named in the connection string and returns "odbc" when none is found.
        /// For example, "EvdeFenApp=excel;User=a" gives "excel".
        /// </summary>
        private static string GetPlatform(string connString) {
          // Returned whenever no usable keyword value is found.
          string platformInProp = "odbc";
          // Only the first occurrence is examined, and the match is case-sensitive. If that
          // occurrence is followed by anything but a space or '=', later occurrences are not tried
          // and the default stands.
          int start = connString.IndexOf("EvdeFenApp");
          int keywordLength = "EvdeFenApp".Length;
          // The length test keeps the next-character read in range. A string that ends with the
          // keyword itself gives the default.
          if (start > -1 && start + keywordLength < connString.Length &&
              (connString[start + keywordLength] == ' ' || connString[start + keywordLength] == '=')) {
                // The segment ends at the first ';' after the keyword, or runs to the end. With
                // the keyword at index 7 and no later ';', Substring(7) takes everything from the
                // keyword on.
                int end = connString.IndexOf(";", start);
                string foundPlatformInProp = "";
                if (end > -1) {
                    foundPlatformInProp = connString.Substring(start, end - start);
                } else {
                    foundPlatformInProp = connString.Substring(start);
                }
                // The first '=' in the segment separates name from value. A segment made of the
                // keyword, a space and then ';' has no '=', so the default stands.
                int doubleStart = foundPlatformInProp.IndexOf("=");
                // An empty value, as in "EvdeFenApp=;", leaves the default in place. With a space
                // before '=', text after the '=' is taken as is, including any leading space.
                if (doubleStart > -1 && doubleStart + 1 < foundPlatformInProp.Length) {
                    platformInProp = foundPlatformInProp.Substring(doubleStart + 1);
                }
          }
          return platformInProp;
        }

        /// <summary>
        /// Builds, but does not throw, the ArgumentException. MessageFormatter.n receives the
        /// keyword as its only argument, in the caller's original form.
        /// </summary>
        private Exception InvalidKeyword(string keyword) {
            return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] {
                            keyword}));
        }

        /// <summary>
        /// Called by each property setter with a display name, and by TrySetValue with the name
        /// that f returned.
        /// </summary>
        private void SetValue(string key, object value) {
            // base[key] bypasses the overriding indexer and writes the base store directly.
            // Convert.ToString here uses the current culture, while the ConnectionString getter
            // converts with the invariant culture.
            base[key] = (value == null ? null : Convert.ToString(value)) ;
            // Example: "Max Log File Size" becomes "maxlogfilesize", the same form TryGetValue and
            // TrySetValue derive from any spelling of that key.
            string lowercaseKey = regex.Replace(key, String.Empty).ToLowerInvariant();
            // F receives the raw value rather than its string form, so an int stays an int there.
            this.UserInputProperties.F(lowercaseKey, value);
        }

        /// <summary>
        /// Lookup order is the manager first, then the fixed extra-keyword list, then the
        /// "_persist_" prefix. The first rule that applies decides the result.
        /// </summary>
        public override bool TryGetValue(string key, out object value) {
                // Reassigning the parameter leaves the caller's string unchanged, which is why
                // InvalidKeyword later reports the original spelling.
                key = regex.Replace(key, String.Empty).ToLowerInvariant();
                value = null;

                // On a hit, value holds whatever h wrote to it.
                if (this.PropertyManagerInternal.h(key, out value)) { 
                    return true;
                }
                else if (this.ProviderUndocumentedPropertyList.Contains(key)) { 
                    if (this.UndocumentedProperties.ContainsKey(key)) { 
                        value = this.UndocumentedProperties[key];
                    } else { 
                        value = null;
                    }
                    // Returns true whether or not the keyword was set, with null when it was not.
                    return true;
                } else if (key.StartsWith("_persist_")) { 
                    value = this.UndocumentedProperties.ContainsKey(key) ? this.UndocumentedProperties[key] : null;
                    return true;
                }

                else { 
                    // Unknown keywords return false, and the indexer getter turns that into
                    // ArgumentException.
                    return false;
                }

        }

        internal Dictionary<string, string> UndocumentedProperties {
            get {
                // Read paths such as Remove and the ConnectionString getter also reach this, so a
                // read can allocate the dictionary.
                if ((this._undocumentedProperties == null)) {
                    this._undocumentedProperties = new Dictionary<string, string>();
                }
                return this._undocumentedProperties;
            }
        }

        internal gEE UserInputProperties { 
            get {
                if(_userInputProperties == null) { 
                    // Created by the first SetValue after construction or after Clear.
                    _userInputProperties = new gEE();
                }
                return _userInputProperties;
            }
        }

        private List<string> ProviderUndocumentedPropertyList {
            get {
                // Built once per builder. Clear does not reset it.
                if ((this._providerUndocumentedPropertyList == null)) {
                    this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }
        /// <summary>
        /// Returns a new list on each call. Every entry is lowercase with no whitespace so it can
        /// match normalized keys directly, and entries may contain other punctuation, such as the
        /// dot in "serialization.format".
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList() {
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
                "hideconnectionstringinlog",
                "hidecustomerdatainexceptions",
                "hideproperties",
                "identifierquotestring",
                "ignoretypeerrors",
                "ignoretypes",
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
                "scope",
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
                "tokenstorecontext",
                "transactionasbatch",
                "uid",
                "url",
                "usecacheinaccesslinkedmode",
                "usecolumnlabelascolumnname",
                "useinternalsecurityapi",
                "useplatformsslvalidator",
                "user",
                "useragent",
                "userviewsschemaname",
                "validatestoredprocedureparameters",
                "webservertimeout"
            });
        }

        /// <summary>
        /// The write path behind the indexer setter. It returns false when no rule takes the key,
        /// or when f gives no name for a key the manager accepted.
        /// </summary>
        private bool TrySetValue(String key, object value) {

            // Normalized the same way as in TryGetValue, so reads and writes agree on "Proxy Port"
            // versus "proxyport".
            key = regex.Replace(key, String.Empty).ToLowerInvariant();


            // B both tests and stores. When it accepts the value, the manager already holds it
            // before the name lookup below runs.
            if (PropertyManagerInternal.B(key, value)) {
                // f gives the name SetValue uses for the base store, keeping indexer writes and
                // property setters on the same base-store key.
                string canonicalKeyName = PropertyManagerInternal.f(key);
                
                if (string.IsNullOrEmpty(canonicalKeyName)) {
                    return false;
                }
                // Updates the base store and UserInputProperties. The manager was already written
                // by B, so SetValue does not touch it again.
                SetValue(canonicalKeyName, value);
            } else if (this.ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) { 
                if (UndocumentedProperties.ContainsKey(key)) { 
                    // Convert.ToString turns a null object into an empty string. Assigning null
                    // therefore stores "" rather than removing the entry, and an existing key is
                    // overwritten.
                    UndocumentedProperties[key] = Convert.ToString(value);
                } else { 
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                }
            } else {
                // Reached only for keys the manager rejected that are neither listed nor prefixed.
                // The indexer setter then throws ArgumentException.
                return false;
            }
            return true;
        }
    }
}
