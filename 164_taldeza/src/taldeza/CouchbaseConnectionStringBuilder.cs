/*
 * Keeps every connection option in two places at once: a typed backing field for each option, and
 * the base DbConnectionStringBuilder key/value store, which renders the connection string text.
 * Each property setter writes its field first and then stores the value's string form through
 * SetKeyValue. Clear and Remove reset the fields to the same defaults that the DefaultValue
 * attributes declare. The constructor sets the comparer and clears state before any connection
 * string is assigned, because parsing feeds values back through the indexer. Keys, PropertiesCache
 * and UndocumentedProperties are each built on first read and then cached in a field.
 */
namespace taldeza {
    using System;
    using System.Collections;
    using System.Collections.Generic;
using System.Data.Common;
using System.Security;
using System.ComponentModel.Design;
using System.Drawing.Design;
    using System.Collections.ObjectModel;
using System.Linq;
    using System.ComponentModel;

    [DefaultProperty("User")]
    [TypeConverter(typeof(pF))]
    internal partial class CouchbaseConnectionStringBuilder : DbConnectionStringBuilder {
        /// <summary>
        /// The property "Auto Cache".
        /// </summary>
        private bool _AutoCache;
        /// <summary>
        /// The property "Cache Connection".
        /// </summary>
        private string _CacheConnection;
        /// <summary>
        /// The property "Cache Location".
        /// </summary>
        private string _CacheLocation;
        /// <summary>
        /// The property "Cache Metadata".
        /// </summary>
        private bool _CacheMetadata;
        /// <summary>
        /// The property "Detect Data Types".
        /// </summary>
        private string _DetectDataTypes;
        /// <summary>
        /// The property "Firewall Password".
        /// </summary>
        private string _FirewallPassword;
        /// <summary>
        /// The property "Firewall Port".
        /// </summary>
        private string _FirewallPort;
        /// <summary>
        /// The property "Firewall Server".
        /// </summary>
        private string _FirewallServer;
        /// <summary>
        /// The property "Firewall Type".
        /// </summary>
        private string _FirewallType;
        /// <summary>
        /// The property "Firewall User".
        /// </summary>
        private string _FirewallUser;
        /// <summary>
        /// The property "Flatten Arrays".
        /// </summary>
        private string _FlattenArrays;
        /// <summary>
        /// The property "Flatten Objects".
        /// </summary>
        private bool _FlattenObjects;
        /// <summary>
        /// The property "Include Dual Table".
        /// </summary>
        private bool _IncludeDualTable;
        /// <summary>
        /// The property "Limit Key Size".
        /// </summary>
        private string _LimitKeySize;
        /// <summary>
        /// The property "Location".
        /// </summary>
        private string _Location;
        /// <summary>
        /// The property "Logfile".
        /// </summary>
        private string _Logfile;
        /// <summary>
        /// The property "Map To Int".
        /// </summary>
        private bool _MapToInt;
        /// <summary>
        /// The property "Map To Long Varchar".
        /// </summary>
        private string _MapToLongvarchar;
        /// <summary>
        /// The property "Map To WVarchar".
        /// </summary>
        private bool _MapToWvarchar;
        /// <summary>
        /// The property "Maximum Column Size".
        /// </summary>
        private string _MaximumColumnSize;
        /// <summary>
        /// The property "Max Log File Size".
        /// </summary>
        private string _MaxLogFileSize;
        /// <summary>
        /// The property "OAuth Client Id".
        /// </summary>
        private string _OAuthClientId;
        /// <summary>
        /// The property "OAuth Client Secret".
        /// </summary>
        private string _OAuthClientSecret;
        /// <summary>
        /// The property "Offline".
        /// </summary>
        private bool _Offline;
        /// <summary>
        /// The property "Other".
        /// </summary>
        private string _Other;
        /// <summary>
        /// The property "Page Size".
        /// </summary>
        private string _PageSize;
        /// <summary>
        /// The property "Password".
        /// </summary>
        private string _Password;
        /// <summary>
        /// The property "Proxy Auth Scheme".
        /// </summary>
        private string _ProxyAuthScheme;
        /// <summary>
        /// The property "Proxy Auto Detect".
        /// </summary>
        private bool _ProxyAutoDetect;
        /// <summary>
        /// The property "Proxy Password".
        /// </summary>
        private string _ProxyPassword;
        /// <summary>
        /// The property "Proxy Port".
        /// </summary>
        private string _ProxyPort;
        /// <summary>
        /// The property "Proxy Server".
        /// </summary>
        private string _ProxyServer;
        /// <summary>
        /// The property "Proxy SSL Type".
        /// </summary>
        private string _ProxySSLType;
        /// <summary>
        /// The property "Proxy User".
        /// </summary>
        private string _ProxyUser;
        /// <summary>
        /// The property "Pseudo Columns".
        /// </summary>
        private string _PseudoColumns;
        /// <summary>
        /// The property "Query Cache".
        /// </summary>
        private string _QueryCache;
        /// <summary>
        /// The property "Query Passthrough".
        /// </summary>
        private bool _QueryPassthrough;
        /// <summary>
        /// The property "Readonly".
        /// </summary>
        private bool _Readonly;
        /// <summary>
        /// The property "Row Scan Depth".
        /// </summary>
        private string _RowScanDepth;
        /// <summary>
        /// The property "RTK".
        /// </summary>
        private string _RTK;
        /// <summary>
        /// The property "Server".
        /// </summary>
        private string _Server;
        /// <summary>
        /// The property "SSL Cert".
        /// </summary>
        private string _SSLCert;
        /// <summary>
        /// The property "Tables".
        /// </summary>
        private string _Tables;
        /// <summary>
        /// The property "Timeout".
        /// </summary>
        private string _Timeout;
        /// <summary>
        /// The property "Upper Case Identifiers".
        /// </summary>
        private bool _UpperCaseIdentifiers;
        /// <summary>
        /// The property "User".
        /// </summary>
        private string _User;
        /// <summary>
        /// The property "Verbosity".
        /// </summary>
        private string _Verbosity;
        /// <summary>
        /// Read-only list of the 47 keyword names that Keys returns. It stays null until Keys is
        /// first read, and Clear never touches it, so it is built at most once per instance.
        /// </summary>
        private ReadOnlyCollection<String> _KeyItems;
        /// <summary>
        /// Case-insensitive ordinal comparer that Remove uses to match a keyword against each known
        /// name, so "page size" and "PAGE SIZE" both match "Page Size". Because it is readonly, it
        /// can only be assigned in the constructor.
        /// </summary>
        private readonly StringComparer _Comparer;
        /// <summary>
        /// Backing dictionary for PropertiesCache. Clear sets it back to null, which drops every
        /// entry, so the next read of PropertiesCache starts from an empty dictionary.
        /// </summary>
        private Dictionary<String, String> _PropsCache;
        /// <summary>
        /// Backing list for UndocumentedProperties, holding lower-case names with no spaces. Unlike
        /// _PropsCache, Clear does not reset it, so it lives as long as the builder.
        /// </summary>
        private List<String> _undocument;

        /// <summary>
        /// Initializes a new instance of the <see cref="CouchbaseConnectionStringBuilder"/> class.
        /// </summary>
        public CouchbaseConnectionStringBuilder() : this(string.Empty) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CouchbaseConnectionStringBuilder"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public CouchbaseConnectionStringBuilder(string connectionString) {
            // _KeyItems starts null so that Keys builds its list on first read rather than during
            // construction.
            this._KeyItems = null;
            // The comparer is assigned before Clear and before the connection string is assigned.
            // Any Remove call made while the text is parsed therefore finds a comparer instead of
            // null.
            this._Comparer = StringComparer.OrdinalIgnoreCase;
            // Clear empties the base store and sets every backing field to its default before any
            // parsing happens. This leaves _Offline false, which the default connection string
            // built in the next step reads.
            this.Clear();
            // Goes through InitialConnectionString, so an empty or null argument falls back to
            // GetDefaultConnectionString. For a fresh instance that yields the text
            // "Offline=False".
            this.InitialConnectionString = connectionString;
        }

        /// <summary>
        /// Sets the connection string; an empty value sets the default connection string.
        /// </summary>
        public string InitialConnectionString {
            // The property is write-only. It only chooses between the given text and the default
            // text; the real parsing happens in the base ConnectionString setter.
            set {
                // Both null and "" take the default branch. Any other text, even whitespace only,
                // is handed unchanged to the base ConnectionString parser, which may throw on
                // malformed input.
                if (!string.IsNullOrEmpty(value)) {
                    this.ConnectionString = value;
                } else {
                    // The default text is computed before the assignment, from the value Offline
                    // has at that moment. Calling this after Offline was set to true therefore
                    // assigns "Offline=True".
                    this.ConnectionString = this.GetDefaultConnectionString();
                }
            }
        }

        /// <summary>
        /// Retrieves the default connection string.
        /// </summary>
        /// <returns>Returns the default connection string.</returns>
        public string GetDefaultConnectionString() {
            // string.Format renders the bool with its ToString form, so the result is exactly
            // "Offline=False" or "Offline=True". Offline is the only keyword in the default text;
            // every other option keeps its field default.
            string result = string.Format("Offline={0}", this.Offline);
            return result;
        }

        /// <summary>
        /// Every option property below follows one pattern. The getter returns the backing field;
        /// the setter writes the field and then stores its string form under the spaced display
        /// name. DefaultValue must equal the value set in Clear and Remove, here false, so that a
        /// property grid treats the reset value as unchanged. RefreshProperties.All makes the grid
        /// re-read all properties after any change.
        /// </summary>
        [DisplayName("Auto Cache")]
        [Description("The AutoCache property controls automatic caching of data.")]
        [Category("Caching")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache {
            // Returns the typed field, not the stored text, so this reads as a bool even though
            // the base store holds "True" or "False".
            get { return this._AutoCache; }
            set {
                this._AutoCache = value;
                // A bool is stored as "True" or "False", so after AutoCache = true the connection
                // string contains "Auto Cache=True".
                this.SetKeyValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// Stored verbatim as one value. If the text contains semicolons or equals signs, the base
        /// builder quotes it when rendering the connection string, so the inner pairs do not leak
        /// into this builder's own keys.
        /// </summary>
        [DisplayName("Cache Connection")]
        [Description("The connection string for the cache database.")]
        [Category("Caching")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection {
            get { return this._CacheConnection; }
            set {
                this._CacheConnection = value;
                // Assigning null stores an empty string, because Convert.ToString returns empty
                // for null. The "Cache Connection" key therefore stays present with an empty value
                // rather than being removed.
                this.SetKeyValue("Cache Connection", value);
            }
        }

        [DisplayName("Cache Location")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheLocation {
            get { return this._CacheLocation; }
            set {
                this._CacheLocation = value;
                this.SetKeyValue("Cache Location", value);
            }
        }

        /// <summary>
        /// Default false in the attribute, in Clear and in the Remove branch alike. Setting it
        /// writes "Cache Metadata=True" or "Cache Metadata=False" into the store.
        /// </summary>
        [DisplayName("Cache Metadata")]
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [Category("Caching")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheMetadata {
            get { return this._CacheMetadata; }
            set {
                this._CacheMetadata = value;
                this.SetKeyValue("Cache Metadata", value);
            }
        }

        /// <summary>
        /// Declared as a string with the text default "false", unlike the bool options. Clear and
        /// Remove reset it to the literal "false", and any other text, such as "yes", is stored
        /// without a check.
        /// </summary>
        [DisplayName("Detect Data Types")]
        [Description("Whether the provider will scan the data to determine the datatype for the fields in each bucket.")]
        [Category("")]
        [DefaultValue("false")]
        [RefreshProperties(RefreshProperties.All)]
        public string DetectDataTypes {
            get { return this._DetectDataTypes; }
            set {
                this._DetectDataTypes = value;
                this.SetKeyValue("Detect Data Types", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText only changes how a property grid shows the value. The setter still
        /// stores it under "Firewall Password" exactly like any other option.
        /// </summary>
        [DisplayName("Firewall Password")]
        [Description("A password, if authentication is required to connect through a firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPassword {
            get { return this._FirewallPassword; }
            set {
                this._FirewallPassword = value;
                this.SetKeyValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// The port is kept as text with no range or number check here. With the empty default, no
        /// "Firewall Port" pair exists in the store until this setter runs.
        /// </summary>
        [DisplayName("Firewall Port")]
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPort {
            get { return this._FirewallPort; }
            set {
                this._FirewallPort = value;
                this.SetKeyValue("Firewall Port", value);
            }
        }

        [DisplayName("Firewall Server")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallServer {
            get { return this._FirewallServer; }
            set {
                this._FirewallServer = value;
                this.SetKeyValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// The default is "NONE" in the attribute, in Clear and in Remove. The setter accepts any
        /// string, with no check against the comma-separated names in the attribute below.
        /// </summary>
        [DisplayName("Firewall Type")]
        [Description("The type of firewall to connect through.")]
        [Category("Firewall")]
        [DefaultValue("NONE")]
        [TypeConverter(typeof(pr))]
        [pN("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallType {
            get { return this._FirewallType; }
            set {
                this._FirewallType = value;
                this.SetKeyValue("Firewall Type", value);
            }
        }

        [DisplayName("Firewall User")]
        [Description("The user name to authenticate with the firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallUser {
            get { return this._FirewallUser; }
            set {
                this._FirewallUser = value;
                this.SetKeyValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Held as text even though it describes a count of elements. Empty is the default, and it
        /// is what Clear and Remove restore.
        /// </summary>
        [DisplayName("Flatten Arrays")]
        [Description("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
        [Category("")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FlattenArrays {
            get { return this._FlattenArrays; }
            set {
                this._FlattenArrays = value;
                this.SetKeyValue("Flatten Arrays", value);
            }
        }

        /// <summary>
        /// One of three bool options whose default is true; the other two are MapToWvarchar and
        /// ProxyAutoDetect. Clear and Remove must set true, not false, to agree with this
        /// DefaultValue.
        /// </summary>
        [DisplayName("Flatten Objects")]
        [Description("By default, object properties are flattened into columns of their own. When FlattenObjects is set to false, nested objects are returned as strings of JSON.")]
        [Category("")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool FlattenObjects {
            get { return this._FlattenObjects; }
            set {
                this._FlattenObjects = value;
                this.SetKeyValue("Flatten Objects", value);
            }
        }

        /// <summary>
        /// Default false, restored by Clear and by the "Include Dual Table" branch of Remove.
        /// </summary>
        [DisplayName("Include Dual Table")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [Category("")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable {
            get { return this._IncludeDualTable; }
            set {
                this._IncludeDualTable = value;
                this.SetKeyValue("Include Dual Table", value);
            }
        }

        /// <summary>
        /// The default "255" is text, and the same literal is repeated in Clear and Remove.
        /// Changing the default means editing all three places.
        /// </summary>
        [DisplayName("Limit Key Size")]
        [Description("The maximum length of a primary key column.")]
        [Category("")]
        [DefaultValue("255")]
        [RefreshProperties(RefreshProperties.All)]
        public string LimitKeySize {
            get { return this._LimitKeySize; }
            set {
                this._LimitKeySize = value;
                this.SetKeyValue("Limit Key Size", value);
            }
        }

        /// <summary>
        /// Editor attaches a UITypeEditor type for editing in a property grid. The value itself is
        /// stored as entered, with no path normalisation.
        /// </summary>
        [DisplayName("Location")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [Category("Schema")]
        [DefaultValue("")]
        [Editor(typeof(px), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Location {
            get { return this._Location; }
            set {
                this._Location = value;
                this.SetKeyValue("Location", value);
            }
        }

        /// <summary>
        /// Like Location, it has a designer editor type. The path string is stored unchanged under
        /// "Logfile".
        /// </summary>
        [DisplayName("Logfile")]
        [Description("A path to the log file.")]
        [Category("Logging")]
        [DefaultValue("")]
        [Editor(typeof(pb), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Logfile {
            get { return this._Logfile; }
            set {
                this._Logfile = value;
                this.SetKeyValue("Logfile", value);
            }
        }

        /// <summary>
        /// Default false; the stored form is "True" or "False".
        /// </summary>
        [DisplayName("Map To Int")]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [Category("")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToInt {
            get { return this._MapToInt; }
            set {
                this._MapToInt = value;
                this.SetKeyValue("Map To Int", value);
            }
        }

        /// <summary>
        /// The default is the text "-1", kept identical in Clear and Remove. The value is never
        /// parsed as a number in this class.
        /// </summary>
        [DisplayName("Map To Long Varchar")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [Category("")]
        [DefaultValue("-1")]
        [RefreshProperties(RefreshProperties.All)]
        public string MapToLongvarchar {
            get { return this._MapToLongvarchar; }
            set {
                this._MapToLongvarchar = value;
                this.SetKeyValue("Map To Long Varchar", value);
            }
        }

        /// <summary>
        /// A bool defaulting to true, so Clear and Remove restore true and the stored text after a
        /// reset is absent rather than "False".
        /// </summary>
        [DisplayName("Map To WVarchar")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [Category("")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToWvarchar {
            get { return this._MapToWvarchar; }
            set {
                this._MapToWvarchar = value;
                this.SetKeyValue("Map To WVarchar", value);
            }
        }

        /// <summary>
        /// The default text "16000" is mirrored in Clear and Remove.
        /// </summary>
        [DisplayName("Maximum Column Size")]
        [Description("The maximum column size.")]
        [Category("")]
        [DefaultValue("16000")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaximumColumnSize {
            get { return this._MaximumColumnSize; }
            set {
                this._MaximumColumnSize = value;
                this.SetKeyValue("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// Free text, so a value such as "10MB" is stored unchanged; no size parsing happens in
        /// this class.
        /// </summary>
        [DisplayName("Max Log File Size")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [Category("Logging")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize {
            get { return this._MaxLogFileSize; }
            set {
                this._MaxLogFileSize = value;
                this.SetKeyValue("Max Log File Size", value);
            }
        }

        /// <summary>
        /// Stored under the key "OAuth Client Id", with an empty default.
        /// </summary>
        [DisplayName("OAuth Client Id")]
        [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
        [Category("OAuth")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientId {
            get { return this._OAuthClientId; }
            set {
                this._OAuthClientId = value;
                this.SetKeyValue("OAuth Client Id", value);
            }
        }

        /// <summary>
        /// Stored under "OAuth Client Secret" in the same way as every other string option, with an
        /// empty default.
        /// </summary>
        [DisplayName("OAuth Client Secret")]
        [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
        [Category("OAuth")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientSecret {
            get { return this._OAuthClientSecret; }
            set {
                this._OAuthClientSecret = value;
                this.SetKeyValue("OAuth Client Secret", value);
            }
        }

        /// <summary>
        /// The only option that GetDefaultConnectionString reads. Its field value at the moment
        /// InitialConnectionString receives empty input decides the default text.
        /// </summary>
        [DisplayName("Offline")]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [Category("Caching")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Offline {
            get { return this._Offline; }
            set {
                this._Offline = value;
                this.SetKeyValue("Offline", value);
            }
        }

        /// <summary>
        /// A single string option. Whatever it holds is stored as one value under "Other", and the
        /// base builder quotes it when rendering if it contains separators.
        /// </summary>
        [DisplayName("Other")]
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [Category("")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other {
            get { return this._Other; }
            set {
                this._Other = value;
                this.SetKeyValue("Other", value);
            }
        }

        /// <summary>
        /// The default "100000" is text, restored by Clear and Remove.
        /// </summary>
        [DisplayName("Page Size")]
        [Description("The number of results to return per page of data retrieved from the Couchbase server.")]
        [Category("")]
        [DefaultValue("100000")]
        [RefreshProperties(RefreshProperties.All)]
        public string PageSize {
            get { return this._PageSize; }
            set {
                this._PageSize = value;
                this.SetKeyValue("Page Size", value);
            }
        }

        [pz]
        [DisplayName("Password")]
        [Description("The password used to authenticate to Couchbase.")]
        [Category("Authentication")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Password {
            // Returns the field directly, so an unset password reads as an empty string, never
            // null, because Clear assigns string.Empty.
            get { return this._Password; }
            set {
                this._Password = value;
                this.SetKeyValue("Password", value);
            }
        }

        /// <summary>
        /// The default is empty in the attribute, in Clear and in Remove. The setter accepts any
        /// string, whatever names the attribute below lists.
        /// </summary>
        [DisplayName("Proxy Auth Scheme")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
        [Category("Proxy")]
        [DefaultValue("")]
        [TypeConverter(typeof(pr))]
        [pN("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyAuthScheme {
            get { return this._ProxyAuthScheme; }
            set {
                this._ProxyAuthScheme = value;
                this.SetKeyValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// Defaults to true, so after Clear or Remove the field is true even though no "Proxy Auto
        /// Detect" pair remains in the store.
        /// </summary>
        [DisplayName("Proxy Auto Detect")]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [Category("Proxy")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect {
            get { return this._ProxyAutoDetect; }
            set {
                this._ProxyAutoDetect = value;
                this.SetKeyValue("Proxy Auto Detect", value);
            }
        }

        [DisplayName("Proxy Password")]
        [Description("A password, if authenticating with a proxy server.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPassword {
            get { return this._ProxyPassword; }
            set {
                this._ProxyPassword = value;
                this.SetKeyValue("Proxy Password", value);
            }
        }

        /// <summary>
        /// Kept as text with an empty default, so no port pair is written until a value is set.
        /// </summary>
        [DisplayName("Proxy Port")]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [Category("Proxy")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPort {
            get { return this._ProxyPort; }
            set {
                this._ProxyPort = value;
                this.SetKeyValue("Proxy Port", value);
            }
        }

        [DisplayName("Proxy Server")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyServer {
            get { return this._ProxyServer; }
            set {
                this._ProxyServer = value;
                this.SetKeyValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// The default is empty in the attribute, in Clear and in Remove. Like the other options
        /// with listed names, the setter does no check against them.
        /// </summary>
        [DisplayName("Proxy SSL Type")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [Category("Proxy")]
        [DefaultValue("")]
        [TypeConverter(typeof(pr))]
        [pN("AUTO,ALWAYS,NEVER,TUNNEL")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxySSLType {
            get { return this._ProxySSLType; }
            set {
                this._ProxySSLType = value;
                this.SetKeyValue("Proxy SSL Type", value);
            }
        }

        [DisplayName("Proxy User")]
        [Description("A user name, if authentication is to be used for the proxy.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser {
            get { return this._ProxyUser; }
            set {
                this._ProxyUser = value;
                this.SetKeyValue("Proxy User", value);
            }
        }

        [DisplayName("Pseudo Columns")]
        [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [Category("")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string PseudoColumns {
            get { return this._PseudoColumns; }
            set {
                this._PseudoColumns = value;
                this.SetKeyValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// A duration held as text; the setter never parses the number of seconds.
        /// </summary>
        [DisplayName("Query Cache")]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [Category("Caching")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string QueryCache {
            get { return this._QueryCache; }
            set {
                this._QueryCache = value;
                this.SetKeyValue("Query Cache", value);
            }
        }

        [DisplayName("Query Passthrough")]
        [Description("Whether or not the provider will pass the query to Couchbase as-is.")]
        [Category("")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool QueryPassthrough {
            get { return this._QueryPassthrough; }
            set {
                this._QueryPassthrough = value;
                this.SetKeyValue("Query Passthrough", value);
            }
        }

        /// <summary>
        /// Default false, restored by Clear and by the "Readonly" branch of Remove.
        /// </summary>
        [DisplayName("Readonly")]
        [Description("You can use this property to enforce read-only access to Couchbase from the provider.")]
        [Category("")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly {
            get { return this._Readonly; }
            set {
                this._Readonly = value;
                this.SetKeyValue("Readonly", value);
            }
        }

        /// <summary>
        /// The default text "100" is repeated in Clear and Remove.
        /// </summary>
        [DisplayName("Row Scan Depth")]
        [Description("The number of documents to scan to determine fields for the bucket.")]
        [Category("")]
        [DefaultValue("100")]
        [RefreshProperties(RefreshProperties.All)]
        public string RowScanDepth {
            get { return this._RowScanDepth; }
            set {
                this._RowScanDepth = value;
                this.SetKeyValue("Row Scan Depth", value);
            }
        }

        /// <summary>
        /// Stored under "RTK" like any other string option, with an empty default.
        /// </summary>
        [DisplayName("RTK")]
        [Description("The runtime key used for licensing.")]
        [Category("")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string RTK {
            get { return this._RTK; }
            set {
                this._RTK = value;
                this.SetKeyValue("RTK", value);
            }
        }

        [pz]
        [DisplayName("Server")]
        [Description("The address of the Couchbase server to which you are connecting.")]
        [Category("Authentication")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Server {
            // Returns the field, which starts as string.Empty after Clear rather than null.
            get { return this._Server; }
            set {
                this._Server = value;
                this.SetKeyValue("Server", value);
            }
        }

        /// <summary>
        /// MultilineStringEditor lets a property grid edit text with line breaks, so a multi-line
        /// certificate can be entered. The string is stored as is.
        /// </summary>
        [DisplayName("SSL Cert")]
        [Description("The certificate to be accepted from the server when connecting using SSL.")]
        [Category("")]
        [DefaultValue("")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLCert {
            get { return this._SSLCert; }
            set {
                this._SSLCert = value;
                this.SetKeyValue("SSL Cert", value);
            }
        }

        /// <summary>
        /// The comma-separated list is stored as one string and is never split in this class.
        /// </summary>
        [DisplayName("Tables")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [Category("Schema")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Tables {
            get { return this._Tables; }
            set {
                this._Tables = value;
                this.SetKeyValue("Tables", value);
            }
        }

        /// <summary>
        /// The default is the text "60", mirrored in Clear and Remove.
        /// </summary>
        [DisplayName("Timeout")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [Category("")]
        [DefaultValue("60")]
        [RefreshProperties(RefreshProperties.All)]
        public string Timeout {
            get { return this._Timeout; }
            set {
                this._Timeout = value;
                this.SetKeyValue("Timeout", value);
            }
        }

        [DisplayName("Upper Case Identifiers")]
        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [Category("")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool UpperCaseIdentifiers {
            get { return this._UpperCaseIdentifiers; }
            set {
                this._UpperCaseIdentifiers = value;
                this.SetKeyValue("Upper Case Identifiers", value);
            }
        }

        /// <summary>
        /// The class-level DefaultProperty("User") makes this the property a property grid selects
        /// first.
        /// </summary>
        [pz]
        [DisplayName("User")]
        [Description("The user who is authenticating to Couchbase.")]
        [Category("Authentication")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string User {
            get { return this._User; }
            set {
                this._User = value;
                this.SetKeyValue("User", value);
            }
        }

        /// <summary>
        /// The default text "1" is mirrored in Clear and Remove.
        /// </summary>
        [DisplayName("Verbosity")]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [Category("Logging")]
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        public string Verbosity {
            get { return this._Verbosity; }
            set {
                this._Verbosity = value;
                this.SetKeyValue("Verbosity", value);
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <param name="keyword">The key of the item to get or set.</param>
        /// <returns>The value associated with the specified key.</returns>
        /// <exception cref="T:System.ArgumentException">The keyword is not supported.</exception>
        public override object this[string keyword] {
            get {
                object value = null;
                // Delegates the lookup to TryGetValue. When that reports no value, an
                // ArgumentException is thrown instead of returning null, so probing code should
                // call TryGetValue or ContainsKey instead.
                if (this.TryGetValue(keyword, out value)) {
                    return value;
                } else {
                    throw this.KeywordNotSupported(keyword);
                }
            }
            set {
                // The assignment is left to I. A false result is turned into an ArgumentException
                // naming the keyword, which also reaches any caller assigning through this
                // indexer, including the base ConnectionString parser.
                bool set = this.I(keyword, value);
                if (!set) {
                    throw this.KeywordNotSupported(keyword);
                }
            }
        }

        /// <summary>
        /// Clears the contents of the <see cref="CouchbaseConnectionStringBuilder"/> instance.
        /// </summary>
        public override void Clear() {
            // base.Clear empties the key/value store first. The fields below are then set
            // directly, not through SetKeyValue, so after Clear the connection string text is
            // empty even though every property reports its default.
            base.Clear();
            this._AutoCache = false;
            this._CacheConnection = string.Empty;
            this._CacheLocation = string.Empty;
            this._CacheMetadata = false;
            // A text default for a string-typed flag. It must stay identical to the "Detect Data
            // Types" Remove branch and its DefaultValue attribute.
            this._DetectDataTypes = "false";
            this._FirewallPassword = string.Empty;
            this._FirewallPort = string.Empty;
            this._FirewallServer = string.Empty;
            // "NONE" rather than empty, matching the FirewallType attribute and its Remove branch.
            this._FirewallType = "NONE";
            this._FirewallUser = string.Empty;
            this._FlattenArrays = string.Empty;
            // True, matching DefaultValue(true) on FlattenObjects.
            this._FlattenObjects = true;
            this._IncludeDualTable = false;
            this._LimitKeySize = "255";
            this._Location = string.Empty;
            this._Logfile = string.Empty;
            this._MapToInt = false;
            this._MapToLongvarchar = "-1";
            this._MapToWvarchar = true;
            this._MaximumColumnSize = "16000";
            this._MaxLogFileSize = string.Empty;
            this._OAuthClientId = string.Empty;
            this._OAuthClientSecret = string.Empty;
            this._Offline = false;
            this._Other = string.Empty;
            this._PageSize = "100000";
            this._Password = string.Empty;
            this._ProxyAuthScheme = string.Empty;
            // True, matching DefaultValue(true) on ProxyAutoDetect.
            this._ProxyAutoDetect = true;
            this._ProxyPassword = string.Empty;
            this._ProxyPort = string.Empty;
            this._ProxyServer = string.Empty;
            this._ProxySSLType = string.Empty;
            this._ProxyUser = string.Empty;
            this._PseudoColumns = string.Empty;
            this._QueryCache = string.Empty;
            this._QueryPassthrough = false;
            this._Readonly = false;
            this._RowScanDepth = "100";
            this._RTK = string.Empty;
            this._Server = string.Empty;
            this._SSLCert = string.Empty;
            this._Tables = string.Empty;
            this._Timeout = "60";
            this._UpperCaseIdentifiers = false;
            this._User = string.Empty;
            this._Verbosity = "1";
            // Dropping the cache means every Clear, including the one the constructor makes, hands
            // out a fresh empty PropertiesCache on the next read.
            this._PropsCache = null;
        }

        /// <summary>
        /// Gets an <see cref="T:System.Collections.ICollection"/> containing the keys of the <see cref="CouchbaseConnectionStringBuilder"/>.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.ICollection"/> containing the keys of the <see cref="CouchbaseConnectionStringBuilder"/>.
        /// </returns>
        public override ICollection Keys {
            get {
                // Built once on first read and reused afterwards. Because Clear does not reset
                // _KeyItems, the same list instance is returned for the builder's whole lifetime.
                if (this._KeyItems == null) {
                    // Collects every supported keyword, in property order, using the spaced names
                    // that SetKeyValue writes and Remove compares against.
                    List<String> hideItems = new List<String>();
                    
                    hideItems.Add("Auto Cache");
                    hideItems.Add("Cache Connection");
                    hideItems.Add("Cache Location");
                    hideItems.Add("Cache Metadata");
                    hideItems.Add("Detect Data Types");
                    hideItems.Add("Firewall Password");
                    hideItems.Add("Firewall Port");
                    hideItems.Add("Firewall Server");
                    hideItems.Add("Firewall Type");
                    hideItems.Add("Firewall User");
                    hideItems.Add("Flatten Arrays");
                    hideItems.Add("Flatten Objects");
                    hideItems.Add("Include Dual Table");
                    hideItems.Add("Limit Key Size");
                    hideItems.Add("Location");
                    hideItems.Add("Logfile");
                    hideItems.Add("Map To Int");
                    hideItems.Add("Map To Long Varchar");
                    hideItems.Add("Map To WVarchar");
                    hideItems.Add("Maximum Column Size");
                    hideItems.Add("Max Log File Size");
                    hideItems.Add("OAuth Client Id");
                    hideItems.Add("OAuth Client Secret");
                    hideItems.Add("Offline");
                    hideItems.Add("Other");
                    hideItems.Add("Page Size");
                    hideItems.Add("Password");
                    hideItems.Add("Proxy Auth Scheme");
                    hideItems.Add("Proxy Auto Detect");
                    hideItems.Add("Proxy Password");
                    hideItems.Add("Proxy Port");
                    hideItems.Add("Proxy Server");
                    hideItems.Add("Proxy SSL Type");
                    hideItems.Add("Proxy User");
                    hideItems.Add("Pseudo Columns");
                    hideItems.Add("Query Cache");
                    hideItems.Add("Query Passthrough");
                    hideItems.Add("Readonly");
                    hideItems.Add("Row Scan Depth");
                    hideItems.Add("RTK");
                    hideItems.Add("Server");
                    hideItems.Add("SSL Cert");
                    hideItems.Add("Tables");
                    hideItems.Add("Timeout");
                    hideItems.Add("Upper Case Identifiers");
                    hideItems.Add("User");
                    hideItems.Add("Verbosity");
                    // Wrapping a copied array in ReadOnlyCollection stops callers from adding or
                    // removing keywords through the returned ICollection.
                    this._KeyItems = new ReadOnlyCollection<String>(hideItems.ToArray());
                }
                return this._KeyItems;
            }
        }

        /// <summary>
        /// Removes the value with the specified key from the <see cref="CouchbaseConnectionStringBuilder"/> instance.
        /// </summary>
        /// <param name="keyword">The key of the key/value pair to be removed from the connection string in this <see cref="CouchbaseConnectionStringBuilder"/>.</param>
        /// <returns>
        /// true if the key existed within the connection string and was removed; false if the key did not exist.
        /// </returns>
        public override bool Remove(string keyword) {
            // Each branch first compares case-insensitively and only then calls base.Remove, so a
            // field is reset only when its key was actually in the store. For example,
            // Remove("page size") after PageSize = "500" removes the pair and sets _PageSize back
            // to "100000".
            if (this._Comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
                this._AutoCache = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
                this._CacheConnection = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
                this._CacheLocation = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
                this._CacheMetadata = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Detect Data Types") == 0 && base.Remove(keyword)) {
                // Reset to the text "false", not string.Empty, to match Clear and the DefaultValue
                // attribute.
                this._DetectDataTypes = "false";
                return true;
            } else if (this._Comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
                this._FirewallPassword = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
                this._FirewallPort = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
                this._FirewallServer = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
                // Reset to "NONE" rather than empty, matching Clear.
                this._FirewallType = "NONE";
                return true;
            } else if (this._Comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
                this._FirewallUser = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Flatten Arrays") == 0 && base.Remove(keyword)) {
                this._FlattenArrays = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Flatten Objects") == 0 && base.Remove(keyword)) {
                // Reset to true, because FlattenObjects defaults to true.
                this._FlattenObjects = true;
                return true;
            } else if (this._Comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
                this._IncludeDualTable = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
                this._LimitKeySize = "255";
                return true;
            } else if (this._Comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
                this._Location = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
                this._Logfile = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
                this._MapToInt = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
                this._MapToLongvarchar = "-1";
                return true;
            } else if (this._Comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
                // Reset to true, because MapToWvarchar defaults to true.
                this._MapToWvarchar = true;
                return true;
            } else if (this._Comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
                this._MaximumColumnSize = "16000";
                return true;
            } else if (this._Comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
                this._MaxLogFileSize = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword)) {
                this._OAuthClientId = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword)) {
                this._OAuthClientSecret = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
                this._Offline = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
                this._Other = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Page Size") == 0 && base.Remove(keyword)) {
                this._PageSize = "100000";
                return true;
            } else if (this._Comparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) {
                this._Password = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
                this._ProxyAuthScheme = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
                // Reset to true, because ProxyAutoDetect defaults to true.
                this._ProxyAutoDetect = true;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
                this._ProxyPassword = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
                this._ProxyPort = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
                this._ProxyServer = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
                this._ProxySSLType = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
                this._ProxyUser = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
                this._PseudoColumns = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
                this._QueryCache = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Query Passthrough") == 0 && base.Remove(keyword)) {
                this._QueryPassthrough = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
                this._Readonly = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "Row Scan Depth") == 0 && base.Remove(keyword)) {
                this._RowScanDepth = "100";
                return true;
            } else if (this._Comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
                this._RTK = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Server") == 0 && base.Remove(keyword)) {
                this._Server = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword)) {
                this._SSLCert = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
                this._Tables = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
                this._Timeout = "60";
                return true;
            } else if (this._Comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
                this._UpperCaseIdentifiers = false;
                return true;
            } else if (this._Comparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) {
                this._User = string.Empty;
                return true;
            } else if (this._Comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
                this._Verbosity = "1";
                return true;
            }
            // Reached for any keyword outside the 47 known names, and also when a name matches but
            // base.Remove reports the key absent. In both cases neither the store nor any field
            // changes.
            return false;
        }

        /// <summary>
        /// Creates the exception for an unsupported keyword.
        /// </summary>
        private Exception KeywordNotSupported(string keyword) {
            // The template keeps a {0} placeholder for the keyword, and both are passed to rE.b.
            string result = "Keyword not supported: '{0}'";
            Exception functionReturnValue = default(Exception);
            // The exception is returned, not thrown, so each caller writes the throw itself, as
            // the indexer does in both its getter and its setter.
            functionReturnValue = new ArgumentException(rE.b(result, keyword));
            return functionReturnValue;
        }

        /// <summary>
        /// Stores the value as a string under the keyword.
        /// </summary>
        private void SetKeyValue(string keyword, object value) {
            // Convert.ToString turns true into "True" and null into an empty string. Writing
            // through base[...] stores the pair directly in the base store and never re-enters
            // this class's overridden indexer, so there is no recursion.
            base[keyword] = Convert.ToString(value);
        }

        /// <summary>
        /// Gets the cache of property values, creating it when needed.
        /// </summary>
        internal Dictionary<String, String> PropertiesCache {
            get {
                // Created on first read and handed out by reference, so entries a caller adds stay
                // until Clear sets the field back to null.
                if (this._PropsCache == null) {
                    this._PropsCache = new Dictionary<String, String>();
                }
                return this._PropsCache;
            }
        }

        /// <summary>
        /// Gets the normalized names of the undocumented properties.
        /// </summary>
        private List<String> UndocumentedProperties {
            get {
                // Filled only once per instance; later changes to the setting read below have no
                // effect on this builder.
                if (this._undocument == null) {
                    // Starts from a new copy of the built-in names, so appending the configured
                    // entries never changes what GetDefaultUndocumentedProperties returns on a
                    // later call.
                    this._undocument = GetDefaultUndocumentedProperties();
                    // The configured list is read with MFL.A.I under the name
                    // "UndocumentedProperties". Null or empty text leaves only the built-in names.
                    string unprops = MFL.A.I("UndocumentedProperties");
                    if (!string.IsNullOrEmpty(unprops)) {
                        // MGL.v receives the text, true and ","; the loop then walks whatever
                        // array it returns, and an empty array adds nothing.
                        string[] unitems = MGL.v(unprops, true, ",");
                        for (int ic = 0; ic < unitems.Length; ic++) {
                            string unitem = unitems[ic];
                            // Each item is lower-cased and every run of whitespace removed, so "
                            // Max Precision " becomes "maxprecision", the same form as the
                            // built-in names. An item equal to a built-in name is added again, not
                            // merged.
                            string text = System.Text.RegularExpressions.Regex.Replace(unitem.ToLower(), "\\s+", string.Empty);
                            this._undocument.Add(text);
                        }
                    }
                }
                // Returns the cached list itself, so callers see, and could change, the shared
                // instance.
                return this._undocument;
            }
        }

        /// <summary>
        /// Returns the built-in list of undocumented property names.
        /// </summary>
        private static List<String> GetDefaultUndocumentedProperties() {
            // Builds a new list on every call. Every entry is lower-case with no spaces, which is
            // the form configured names are normalised into in UndocumentedProperties.
            List<String> hashItems = new List<String>(new string[] {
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
            // The caller owns the returned list; UndocumentedProperties appends to it without
            // affecting later calls.
            return hashItems;
        }
    }
}
