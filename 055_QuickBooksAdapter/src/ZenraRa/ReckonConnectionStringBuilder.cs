/*
 * Keeps connection settings both as typed fields and as strings in the base
 * DbConnectionStringBuilder dictionary, and converts them to and from connection-string text.
 * Property setters update their field and mirror text through SetValue. The indexer, Remove and
 * ContainsKey match keywords case-insensitively, and TryGetValue and TrySetValue also strip
 * whitespace, so 'Company File' and 'companyfile' reach the same setting. Keywords from
 * GetDefaultUndocumentedPropertyList, or starting with '_persist_', go to the separate
 * UndocumentedProperties dictionary. Reading ConnectionString writes the assigned named settings
 * and then the listed extra keywords. Writing it hands normalised text to the base parser, which
 * feeds each pair back through the indexer.
 */
namespace ZenraRa
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Globalization;

    using System.Drawing.Design;
    using System.Text.RegularExpressions;

    /// <summary>
    /// TypeDescriptor returns the converter named here for this type, so designers that list the
    /// builder's properties go through it. DefaultProperty makes CompanyFile the property a
    /// property grid selects first.
    /// </summary>
    [TypeConverterAttribute(typeof(ReckonConnectionStringBuilderPropertySorter))]
    [DefaultProperty("CompanyFile")]
    public class ReckonConnectionStringBuilder : DbConnectionStringBuilder 
    {
        /// <summary>
        /// Each field holds a setting in its typed form. Until Clear runs they sit at the language
        /// defaults (null, false, 0). Every public setter writes its field and then a string copy
        /// into the base dictionary, so the two change together. Any new setting needs a field, a
        /// property, an entry in Keys and matching branches in Clear, Remove, ContainsKey,
        /// TryGetValue and TrySetValue.
        /// </summary>
        private string _ApplicationName;
        private bool _AutoCache;
        private string _BrowsableSchemas;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private string _CacheProvider;
        private int _CacheTolerance;
        private string _CompanyFile;
        private bool _ConnectDirectly;
        private string _CustomFieldMode;
        private string _DelayAfterClose;
        private string _FirewallPassword;
        private int _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private bool _IncludeLineItems;
        private bool _IncludeLinkedTxns;
        private string _Location;
        private string _Logfile;
        private string _LogModules;
        private int _MaximumColumnSize;
        private int _MaxLogFileCount;
        private string _MaxLogFileSize;
        private int _MaxRows;
        private bool _Offline;
        private string _Other;
        private int _Pagesize;
        private string _Password;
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
        private string _RTK;
        private string _SSLServerCert;
        private bool _SupportEnhancedSQL;
        private string _Tables;
        private int _Timeout;
        private string _URL;
        private string _User;
        private bool _UseRDS;
        private string _Verbosity;
        private string _Views;
        /// <summary>
        /// Values for accepted keywords outside the named properties, keyed by the lowercase,
        /// whitespace-free keyword. It is created on demand by UndocumentedProperties and set back
        /// to null by Clear.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;
        /// <summary>
        /// Per-instance cache of the accepted extra keywords. It is filled on first use and kept
        /// across Clear, because it does not depend on any value.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// Chains to the string constructor with an empty string. That takes the empty path of the
        /// ConnectionString setter, so a new builder holds only the defaults that Clear assigns and
        /// no assigned pairs.
        /// </summary>
        public ReckonConnectionStringBuilder() : this("")
        {
        }

        /// <summary>
        /// Cache for Keys, built once on first read. It lists only the spaced display names of the
        /// named properties and never the extra keywords.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Ordinal, case-insensitive comparer used for every keyword test, so 'COMPANY FILE'
        /// matches 'Company File'. It does not fold whitespace; TryGetValue and TrySetValue remove
        /// whitespace separately with the regex.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        public ReckonConnectionStringBuilder(string connString) : base()
        {
            // The base constructor leaves the fields at null, 0 and false. Clear replaces these
            // with the same defaults the DefaultValue attributes declare before any text is
            // parsed, so settings absent from connString still read as their defaults.
            this.Clear();
            // Goes through this class's ConnectionString, so the text is first re-serialised by
            // the reader and writer. A keyword that TrySetValue does not know makes the indexer
            // throw ArgumentException out of the constructor.
            ConnectionString = connString;
        }

        /// <summary>
        /// Declared without override, so it hides the base property. Code that holds the object as
        /// DbConnectionStringBuilder reaches the base getter and setter instead of this one.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // The writer collects pairs in the order appended: named settings in Keys order
                // first, then extra keywords in the order of the built-in list.
                QuickBooksAdapter.ConnectionStringWriter newConnectionString = new QuickBooksAdapter.ConnectionStringWriter();
                string connString;
                string keyword;
                foreach (string key in this.Keys)
                {
                    // Keys yields spaced display names such as 'Company File'. Lowercasing them
                    // keeps them valid lookups, because ShouldSerialize ignores case and
                    // TryGetValue strips the space as well.
                    keyword = key.ToLowerInvariant();
                    object value;
                    // ShouldSerialize reports whether the base dictionary holds the key, so only
                    // settings that were assigned are written, by a setter, the indexer or
                    // parsing, even when the value equals the default. After Pagesize is set to
                    // 500 the output carries it, while an untouched Timeout of 300 is left out.
                    if (this.ShouldSerialize(keyword) == true && this.TryGetValue(keyword, out value) == true)
                    {
                        // The value is read again through the indexer and converted with the
                        // invariant culture. A bool becomes 'True' or 'False' and an int its plain
                        // digits, whatever the machine's culture; a null value reaches the writer
                        // as null.
                        newConnectionString.Append(keyword, (this[keyword] == null) ? null : Convert.ToString(this[keyword], CultureInfo.InvariantCulture));
                    }
                }

                // Extra keywords are emitted only from the built-in list. A '_persist_' key held
                // in UndocumentedProperties is accepted by TrySetValue and read back by
                // TryGetValue, but this loop never writes it.
                foreach (string propertyName in ProviderUndocumentedPropertyList)
                {
                    keyword = propertyName.ToLowerInvariant();
                    // Only extra keywords that have been assigned appear. The list entries are
                    // already lowercase, so the lookup uses the same key form that TrySetValue
                    // stored.
                    if (UndocumentedProperties.ContainsKey(keyword))
                    {
                        newConnectionString.Append(keyword, UndocumentedProperties[keyword]);
                    }
                }

                connString = newConnectionString.GetConnectionString();
                return connString;
            }

            set
            {
                // Null and empty text skip the reader and go straight to the base setter, which
                // leaves the builder with no assigned pairs.
                if (string.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                }
                else
                {
                    // NextProperty yields one name/value pair per call and null once the text is
                    // used up. Each pair is re-appended to a writer, so the base parser receives
                    // the writer's format rather than the caller's raw text.
                    QuickBooksAdapter.ConnectionStringReader connProperties = new QuickBooksAdapter.ConnectionStringReader(value);
                    QuickBooksAdapter.ConnectionStringWriter connString = new QuickBooksAdapter.ConnectionStringWriter();
                    QuickBooksAdapter.ConnectionStringPair propDef;
                    while ((propDef = connProperties.NextProperty()) != null)
                    {
                        connString.Append(propDef.Name, propDef.Value);
                    }

                    // The base setter clears the builder, which runs this class's Clear and resets
                    // every field and the extra keywords. It then stores each parsed pair through
                    // this class's indexer, which is how the typed fields and
                    // UndocumentedProperties get filled. An unknown keyword or a value that fails
                    // conversion throws out of this setter.
                    base.ConnectionString = connString.GetConnectionString();
                }
            }
        }

        /// <summary>
        /// Keyword 'Application Name', also reached as 'ApplicationName' through the indexer. The
        /// default here must equal the text Clear and Remove assign, or a property grid shows a
        /// freshly cleared builder as changed and its Reset command restores a different value.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Application Name")]
        [DefaultValue("EvdeFen Reckon Connector")]
        [Description("The name of the developer's application.")]
        [RefreshProperties(RefreshProperties.All)]
        public string ApplicationName
        {
            // Returns the field, not the base dictionary's text, so callers see the typed value
            // even though the base copy is a culture-formatted string.
            get
            {
                return _ApplicationName;
            }

            // Writes the field and then the base dictionary. A null assigned directly is stored in
            // the field and passed as null to the base indexer, which drops the key. A null set
            // through the indexer arrives here as an empty string, because Convert.ToString turns
            // null into ''.
            set
            {
                _ApplicationName = value;
                SetValue("Application Name", value);
            }
        }

        /// <summary>
        /// Stored in the base dictionary as 'True' or 'False'. Through the indexer only values that
        /// Convert.ToBoolean accepts get in: 'true' and 'false' in any case, or a number. Text such
        /// as '1' or 'yes' throws FormatException before the field changes.
        /// </summary>
        [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Auto Cache")]
        [DefaultValue(false)]
        public bool AutoCache
        {
            get
            {
                return _AutoCache;
            }

            set
            {
                _AutoCache = value;
                SetValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// Held as raw comma-separated text. Nothing in this class splits, trims or checks the
        /// names, so the value is emitted exactly as written.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Browsable Schemas")]
        [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        public string BrowsableSchemas
        {
            get
            {
                return _BrowsableSchemas;
            }

            set
            {
                _BrowsableSchemas = value;
                SetValue("Browsable Schemas", value);
            }
        }

        /// <summary>
        /// The description's rules tying this to CacheProvider and CacheLocation are not applied in
        /// this class. Each of the three is stored and emitted on its own, and none of their
        /// setters reads the others.
        /// </summary>
        [DefaultValue("")]
        [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        public string CacheConnection
        {
            get
            {
                return _CacheConnection;
            }

            set
            {
                _CacheConnection = value;
                SetValue("Cache Connection", value);
            }
        }

        /// <summary>
        /// The default keeps the environment variable unexpanded. This class stores and emits the
        /// path text as written, and Clear and Remove assign the same literal, which must stay
        /// identical to the attribute.
        /// </summary>
        [DisplayName("Cache Location")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [DefaultValue(@"%APPDATA%\CData\Reckon Data Provider")]
        [Description("Specifies the path to the cache when caching to a file.")]
        public string CacheLocation
        {
            get
            {
                return _CacheLocation;
            }

            set
            {
                _CacheLocation = value;
                SetValue("Cache Location", value);
            }
        }

        /// <summary>
        /// Boolean key whose compact form 'cachemetadata' is what TryGetValue and TrySetValue
        /// compare against once the space is removed.
        /// </summary>
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property determines whether or not to cache the table metadata to a file store.")]
        [Category("Caching")]
        [DisplayName("Cache Metadata")]
        public bool CacheMetadata
        {
            get
            {
                return _CacheMetadata;
            }

            set
            {
                _CacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
        }

        /// <summary>
        /// Free text with an empty default. Remove resets it to empty only when the base dictionary
        /// held 'Cache Provider'.
        /// </summary>
        [Description("The name of the provider to be used to cache data.")]
        [DisplayName("Cache Provider")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        public string CacheProvider
        {
            get
            {
                return _CacheProvider;
            }

            set
            {
                _CacheProvider = value;
                SetValue("Cache Provider", value);
            }
        }

        /// <summary>
        /// Seconds, default 600. Through the indexer Convert.ToInt32 parses text, so '900' becomes
        /// 900, '9.5' throws FormatException and text beyond the Int32 range throws
        /// OverflowException. No range check follows, so zero or negative values are stored as
        /// given.
        /// </summary>
        [DefaultValue(600)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
        [DisplayName("Cache Tolerance")]
        public int CacheTolerance
        {
            get
            {
                return _CacheTolerance;
            }

            set
            {
                _CacheTolerance = value;
                SetValue("Cache Tolerance", value);
            }
        }

        /// <summary>
        /// Default property of the class. Stored as text with no check that the file exists, and,
        /// like every string setting, emitted only once it has been assigned.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Company File")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The name of the CompanyFile to open.")]
        [DefaultValue("")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        public string CompanyFile
        {
            get
            {
                return _CompanyFile;
            }

            set
            {
                _CompanyFile = value;
                SetValue("Company File", value);
            }
        }

        /// <summary>
        /// An empty Category string puts this in an unnamed group in a property grid, together with
        /// the other settings whose Category is empty.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("A boolean indicating if you wish to connect directly to QuickBooks.")]
        [DefaultValue(false)]
        [DisplayName("Connect Directly")]
        public bool ConnectDirectly
        {
            get
            {
                return _ConnectDirectly;
            }

            set
            {
                _ConnectDirectly = value;
                SetValue("Connect Directly", value);
            }
        }

        /// <summary>
        /// Default 'XML'. The setter and TrySetValue accept any text, so a value outside the
        /// candidate list is stored unchanged; nothing in this class checks the value or its case.
        /// </summary>
        [DisplayName("Custom Field Mode")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(ReckonConnectionStringBuilderConverter))]
        [Category("")]
        [DefaultValue("XML")]
        [CandidateValue("XML,JSON")]
        [Description("How custom fields should display.")]
        public string CustomFieldMode
        {
            get
            {
                return _CustomFieldMode;
            }

            set
            {
                _CustomFieldMode = value;
                SetValue("Custom Field Mode", value);
            }
        }

        /// <summary>
        /// Typed as string although the description speaks of milliseconds, so no numeric parsing
        /// happens here. '250' and 'abc' are both stored and emitted as given.
        /// </summary>
        [DisplayName("Delay After Close")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("")]
        [Description("A delay in milliseconds to be applied each time a connection to Reckon is closed.")]
        public string DelayAfterClose
        {
            get
            {
                return _DelayAfterClose;
            }

            set
            {
                _DelayAfterClose = value;
                SetValue("Delay After Close", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText only masks the value on display in a property grid. The
        /// ConnectionString getter writes it like any other assigned setting, and TryGetValue
        /// returns it unmasked.
        /// </summary>
        [DisplayName("Firewall Password")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Description("A password used to authenticate to a proxy-based firewall.")]
        [Category("Firewall")]
        public string FirewallPassword
        {
            get
            {
                return _FirewallPassword;
            }

            set
            {
                _FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// Default 0, parsed with Convert.ToInt32 when set through the indexer. No port range is
        /// applied, so 70000 or -1 is kept as given.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(0)]
        [DisplayName("Firewall Port")]
        [Category("Firewall")]
        [Description("The TCP port for a proxy-based firewall.")]
        public int FirewallPort
        {
            get
            {
                return _FirewallPort;
            }

            set
            {
                _FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }

        /// <summary>
        /// Host name or address held as plain text. Because the key contains a space, only
        /// 'Firewall Server' or 'FirewallServer' passes ContainsKey, while TryGetValue also accepts
        /// other spacing.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Firewall Server")]
        [Description("The name or IP address of a proxy-based firewall.")]
        [Category("Firewall")]
        public string FirewallServer
        {
            get
            {
                return _FirewallServer;
            }

            set
            {
                _FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// Default 'NONE'. Neither membership in the candidate list nor case is checked, so
        /// 'socks5' is stored in lower case exactly as given.
        /// </summary>
        [TypeConverter(typeof(ReckonConnectionStringBuilderConverter))]
        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Type")]
        [Description("The protocol used by a proxy-based firewall.")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DefaultValue("NONE")]
        public string FirewallType
        {
            get
            {
                return _FirewallType;
            }

            set
            {
                _FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }

        /// <summary>
        /// Remove resets this to an empty string only when the base dictionary held 'Firewall
        /// User'; a name without the space removes nothing.
        /// </summary>
        [DisplayName("Firewall User")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The user name to use to authenticate with a proxy-based firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        public string FirewallUser
        {
            get
            {
                return _FirewallUser;
            }

            set
            {
                _FirewallUser = value;
                SetValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Boolean with compact key 'includelineitems'. Like every bool here it is mirrored as
        /// 'True' or 'False' text in the base dictionary.
        /// </summary>
        [DisplayName("Include Line Items")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("Whether or not to request Line Item responses from Reckon when retrieving a base transaction, such as Invoices.")]
        [Category("")]
        public bool IncludeLineItems
        {
            get
            {
                return _IncludeLineItems;
            }

            set
            {
                _IncludeLineItems = value;
                SetValue("Include Line Items", value);
            }
        }

        /// <summary>
        /// Default false, restored by both Clear and Remove.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Include Linked Txns")]
        [Description("Whether or not to request Linked Transactions from Reckon when retrieving a base transaction, such as Invoices.")]
        public bool IncludeLinkedTxns
        {
            get
            {
                return _IncludeLinkedTxns;
            }

            set
            {
                _IncludeLinkedTxns = value;
                SetValue("Include Linked Txns", value);
            }
        }

        /// <summary>
        /// Its compact and spaced forms are the same word, so ContainsKey's two comparisons test
        /// the same text. The default mirrors the path literal in Clear and Remove.
        /// </summary>
        [DisplayName("Location")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [Category("Schema")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [DefaultValue(@"%APPDATA%\CData\Reckon Data Provider\Schema")]
        public string Location
        {
            get
            {
                return _Location;
            }

            set
            {
                _Location = value;
                SetValue("Location", value);
            }
        }

        /// <summary>
        /// Path text only; this class neither creates nor checks the file.
        /// </summary>
        [Description("A filepath which designates the name and location of the log file.")]
        [Category("Logging")]
        [DefaultValue("")]
        [DisplayName("Logfile")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Logfile
        {
            get
            {
                return _Logfile;
            }

            set
            {
                _Logfile = value;
                SetValue("Logfile", value);
            }
        }

        /// <summary>
        /// Free text with an empty default; no list parsing happens here.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Log Modules")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Core modules to be included in the log file.")]
        [DefaultValue("")]
        public string LogModules
        {
            get
            {
                return _LogModules;
            }

            set
            {
                _LogModules = value;
                SetValue("Log Modules", value);
            }
        }

        /// <summary>
        /// Default 16000, parsed with Convert.ToInt32 through the indexer. A null value sets 0, not
        /// 16000, because Convert.ToInt32 maps null to zero.
        /// </summary>
        [Description("The maximum column size.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(16000)]
        [DisplayName("Maximum Column Size")]
        [Category("")]
        public int MaximumColumnSize
        {
            get
            {
                return _MaximumColumnSize;
            }

            set
            {
                _MaximumColumnSize = value;
                SetValue("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// Default -1. SetValue writes the base copy using the current culture, while the
        /// ConnectionString getter re-reads the field through TryGetValue and formats it with the
        /// invariant culture.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("A string specifying the maximum file count of log files.")]
        [DisplayName("Max Log File Count")]
        [Category("Logging")]
        [DefaultValue(-1)]
        public int MaxLogFileCount
        {
            get
            {
                return _MaxLogFileCount;
            }

            set
            {
                _MaxLogFileCount = value;
                SetValue("Max Log File Count", value);
            }
        }

        /// <summary>
        /// Kept as text such as the '100MB' default. No unit or size parsing happens in this class.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("100MB")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Max Log File Size")]
        [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
        public string MaxLogFileSize
        {
            get
            {
                return _MaxLogFileSize;
            }

            set
            {
                _MaxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
        }

        /// <summary>
        /// Default -1, stored as an int. TrySetValue converts with Convert.ToInt32, so a null value
        /// sets 0 rather than restoring -1; only Remove or Clear brings back the default.
        /// </summary>
        [Category("")]
        [DisplayName("Max Rows")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(-1)]
        [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
        public int MaxRows
        {
            get
            {
                return _MaxRows;
            }

            set
            {
                _MaxRows = value;
                SetValue("Max Rows", value);
            }
        }

        /// <summary>
        /// Boolean with compact key 'offline'. The flag is only stored here; nothing in this class
        /// reads it.
        /// </summary>
        [Category("Caching")]
        [DisplayName("Offline")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        public bool Offline
        {
            get
            {
                return _Offline;
            }

            set
            {
                _Offline = value;
                SetValue("Offline", value);
            }
        }

        /// <summary>
        /// A single named free-text setting. Unlike the extra keywords in UndocumentedProperties,
        /// it appears in Keys and in the base dictionary.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("These hidden properties are used only in specific use cases.")]
        [Category("")]
        [DisplayName("Other")]
        [DefaultValue("")]
        public string Other
        {
            get
            {
                return _Other;
            }

            set
            {
                _Other = value;
                SetValue("Other", value);
            }
        }

        /// <summary>
        /// Default 500. Convert.ToInt32 through the indexer means '500' and a boxed 500 both work,
        /// and '5e2' throws FormatException.
        /// </summary>
        [DefaultValue(500)]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The maximum number of results to return per page from Reckon.")]
        [DisplayName("Pagesize")]
        public int Pagesize
        {
            get
            {
                return _Pagesize;
            }

            set
            {
                _Pagesize = value;
                SetValue("Pagesize", value);
            }
        }

        /// <summary>
        /// This property has no alias: 'pwd' is a separate extra keyword held in
        /// UndocumentedProperties, so setting 'pwd' does not change Password.
        /// </summary>
        [DisplayName("Password")]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Category("Remote")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A password for the Remote Connector connection.")]
        public string Password
        {
            get
            {
                return _Password;
            }

            set
            {
                _Password = value;
                SetValue("Password", value);
            }
        }

        /// <summary>
        /// Default 'BASIC'. Any text is accepted and stored without case folding or checks against
        /// the candidate list.
        /// </summary>
        [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(ReckonConnectionStringBuilderConverter))]
        [DisplayName("Proxy Auth Scheme")]
        [DefaultValue("BASIC")]
        [Category("Proxy")]
        public string ProxyAuthScheme
        {
            get
            {
                return _ProxyAuthScheme;
            }

            set
            {
                _ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// Default true, one of only two booleans here whose default is true. Clear and Remove both
        /// restore true, and the attribute must match them.
        /// </summary>
        [Category("Proxy")]
        [DisplayName("Proxy Auto Detect")]
        [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect
        {
            get
            {
                return _ProxyAutoDetect;
            }

            set
            {
                _ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }

        /// <summary>
        /// Held as one string, with no splitting on the semicolons the description mentions.
        /// </summary>
        [DisplayName("Proxy Exceptions")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
        [Category("Proxy")]
        public string ProxyExceptions
        {
            get
            {
                return _ProxyExceptions;
            }

            set
            {
                _ProxyExceptions = value;
                SetValue("Proxy Exceptions", value);
            }
        }

        /// <summary>
        /// Masked only on display in a grid. The value is emitted by the ConnectionString getter
        /// once assigned.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Category("Proxy")]
        [DisplayName("Proxy Password")]
        [Description("A password to be used to authenticate to the ProxyServer proxy.")]
        public string ProxyPassword
        {
            get
            {
                return _ProxyPassword;
            }

            set
            {
                _ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }

        /// <summary>
        /// Default 80, restored by Clear and Remove. Through the indexer a boxed double such as
        /// 8080.5 is rounded to 8080 by Convert.ToInt32.
        /// </summary>
        [DisplayName("Proxy Port")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The TCP port the ProxyServer proxy is running on.")]
        [Category("Proxy")]
        [DefaultValue(80)]
        public int ProxyPort
        {
            get
            {
                return _ProxyPort;
            }

            set
            {
                _ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }

        /// <summary>
        /// Plain host text with no format check.
        /// </summary>
        [Category("Proxy")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
        public string ProxyServer
        {
            get
            {
                return _ProxyServer;
            }

            set
            {
                _ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// Default 'AUTO'. Any text is stored as given.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(ReckonConnectionStringBuilderConverter))]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
        [Category("Proxy")]
        [DefaultValue("AUTO")]
        [DisplayName("Proxy SSL Type")]
        public string ProxySSLType
        {
            get
            {
                return _ProxySSLType;
            }

            set
            {
                _ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }

        [Category("Proxy")]
        [DefaultValue("")]
        [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
            get
            {
                return _ProxyUser;
            }

            set
            {
                _ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }

        /// <summary>
        /// Typed as string although described like a switch, so values are kept as text and not
        /// parsed.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Pseudo Columns")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
        public string PseudoColumns
        {
            get
            {
                return _PseudoColumns;
            }

            set
            {
                _PseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// Compact key 'readonly'. This class only stores the flag; its own setters keep working
        /// when it is true.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Readonly")]
        [Description("You can use this property to enforce read-only access to Reckon from the provider.")]
        public bool Readonly
        {
            get
            {
                return _Readonly;
            }

            set
            {
                _Readonly = value;
                SetValue("Readonly", value);
            }
        }

        /// <summary>
        /// All-caps keyword. After lowercasing, TryGetValue and TrySetValue compare against 'rtk'.
        /// </summary>
        [Description("The runtime key used for licensing.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("RTK")]
        [DefaultValue("")]
        public string RTK
        {
            get
            {
                return _RTK;
            }

            set
            {
                _RTK = value;
                SetValue("RTK", value);
            }
        }

        /// <summary>
        /// The multiline editor lets the value hold line breaks. It is stored as one string, and
        /// how such text survives the round trip is up to the reader and writer.
        /// </summary>
        [DisplayName("SSL Server Cert")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [DefaultValue("")]
        [Category("SSL")]
        public string SSLServerCert
        {
            get
            {
                return _SSLServerCert;
            }

            set
            {
                _SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

        /// <summary>
        /// Default true. Clear and Remove must restore true to stay consistent with this attribute.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [Category("")]
        [DisplayName("Support Enhanced SQL")]
        [Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
        public bool SupportEnhancedSQL
        {
            get
            {
                return _SupportEnhancedSQL;
            }

            set
            {
                _SupportEnhancedSQL = value;
                SetValue("Support Enhanced SQL", value);
            }
        }

        /// <summary>
        /// Comma-separated table names kept as raw text.
        /// </summary>
        [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Tables")]
        [Category("Schema")]
        public string Tables
        {
            get
            {
                return _Tables;
            }

            set
            {
                _Tables = value;
                SetValue("Tables", value);
            }
        }

        /// <summary>
        /// Seconds, default 300. Parsed with Convert.ToInt32 through the indexer; zero or negative
        /// values are accepted as given.
        /// </summary>
        [Category("")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(300)]
        public int Timeout
        {
            get
            {
                return _Timeout;
            }

            set
            {
                _Timeout = value;
                SetValue("Timeout", value);
            }
        }

        /// <summary>
        /// Compact key 'url'. The value is not checked to be a well-formed URL.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("URL")]
        [DefaultValue("")]
        [Description("The URL for the Remote Connector. For example, http://localhost:8166.")]
        [Category("Remote")]
        public string URL
        {
            get
            {
                return _URL;
            }

            set
            {
                _URL = value;
                SetValue("URL", value);
            }
        }

        /// <summary>
        /// This property has no alias: 'uid' and 'username' are separate extra keywords, so setting
        /// them leaves User unchanged.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("User")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A username for the Remote Connector connection.")]
        [Category("Remote")]
        public string User
        {
            get
            {
                return _User;
            }

            set
            {
                _User = value;
                SetValue("User", value);
            }
        }

        /// <summary>
        /// Its compact key is 'userds', which differs from User's 'user'. Because the comparisons
        /// test whole strings, 'Use RDS' and 'User' never collide. The description's exclusion with
        /// the Remote settings is not enforced here.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("Whether the provider will connect using Remote Data Sharing (RDS). Cannot be used together with the Remote Connector.")]
        [DefaultValue(false)]
        [DisplayName("Use RDS")]
        public bool UseRDS
        {
            get
            {
                return _UseRDS;
            }

            set
            {
                _UseRDS = value;
                SetValue("Use RDS", value);
            }
        }

        /// <summary>
        /// String default '1', so a numeric level is kept and emitted as text, and any text is
        /// accepted.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Verbosity")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [DefaultValue("1")]
        public string Verbosity
        {
            get
            {
                return _Verbosity;
            }

            set
            {
                _Verbosity = value;
                SetValue("Verbosity", value);
            }
        }

        /// <summary>
        /// Comma-separated view names kept as raw text.
        /// </summary>
        [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
        [Category("Schema")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Views")]
        public string Views
        {
            get
            {
                return _Views;
            }

            set
            {
                _Views = value;
                SetValue("Views", value);
            }
        }

        /// <summary>
        /// Every lookup goes through TryGetValue, so any spacing and case of a known name works:
        /// 'Max Rows', 'maxrows' and 'MAX ROWS' all return the boxed int.
        /// </summary>
        public override object this[string key]
        {
            get
            {
                object value = null;
                if (TryGetValue(key, out value))
                {
                    return value;
                }

                // Unknown keywords throw instead of returning null. An accepted extra keyword that
                // was never set returns null without throwing.
                throw InvalidKeyword(key);
            }

            set
            {
                // TrySetValue converts and stores the value. Conversion errors escape as
                // FormatException, InvalidCastException or OverflowException; only an unrecognised
                // keyword becomes ArgumentException here.
                if (!TrySetValue(key, value))
                {
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// Empties the base dictionary and restores every field to its default. The literals here
        /// must match the DefaultValue attributes and the resets in Remove, since the three
        /// describe the same defaults.
        /// </summary>
        public override void Clear()
        {
            // Runs first so the base copies are gone before the fields are reset. Afterwards
            // ShouldSerialize is false for every named key, so the ConnectionString getter writes
            // no pairs until something is assigned.
            base.Clear();
            _ApplicationName = "EvdeFen Reckon Connector";
            _AutoCache = false;
            _BrowsableSchemas = "";
            _CacheConnection = "";
            _CacheLocation = @"%APPDATA%\CData\Reckon Data Provider";
            _CacheMetadata = false;
            _CacheProvider = "";
            _CacheTolerance = 600;
            _CompanyFile = "";
            _ConnectDirectly = false;
            _CustomFieldMode = "XML";
            _DelayAfterClose = "";
            _FirewallPassword = "";
            _FirewallPort = 0;
            _FirewallServer = "";
            _FirewallType = "NONE";
            _FirewallUser = "";
            _IncludeLineItems = false;
            _IncludeLinkedTxns = false;
            _Location = @"%APPDATA%\CData\Reckon Data Provider\Schema";
            _Logfile = "";
            _LogModules = "";
            _MaximumColumnSize = 16000;
            _MaxLogFileCount = -1;
            _MaxLogFileSize = "100MB";
            _MaxRows = -1;
            _Offline = false;
            _Other = "";
            _Pagesize = 500;
            _Password = "";
            _ProxyAuthScheme = "BASIC";
            _ProxyAutoDetect = true;
            _ProxyExceptions = "";
            _ProxyPassword = "";
            _ProxyPort = 80;
            _ProxyServer = "";
            _ProxySSLType = "AUTO";
            _ProxyUser = "";
            _PseudoColumns = "";
            _Readonly = false;
            _RTK = "";
            _SSLServerCert = "";
            _SupportEnhancedSQL = true;
            _Tables = "";
            _Timeout = 300;
            _URL = "";
            _User = "";
            _UseRDS = false;
            _Verbosity = "1";
            _Views = "";
            // Dropping the dictionary discards every extra keyword, including '_persist_' ones;
            // the next access to UndocumentedProperties creates an empty one. The two cached
            // keyword lists are left as they are.
            _undocumentedProperties = null;
        }

        /// <summary>
        /// Returns the display names only. Extra keywords and '_persist_' keys are never listed, so
        /// code that walks Keys, such as the ConnectionString getter, sees just the named
        /// properties.
        /// </summary>
        public override System.Collections.ICollection Keys
        {
            get
            {
                // Built once and wrapped read-only, so callers cannot add names. The order here is
                // the order in which named settings appear in ConnectionString output.
                if (_validKeyWords == null)
                {
                    List<string> keys = new List<string>();
                    keys.Add("Application Name");
                    keys.Add("Auto Cache");
                    keys.Add("Browsable Schemas");
                    keys.Add("Cache Connection");
                    keys.Add("Cache Location");
                    keys.Add("Cache Metadata");
                    keys.Add("Cache Provider");
                    keys.Add("Cache Tolerance");
                    keys.Add("Company File");
                    keys.Add("Connect Directly");
                    keys.Add("Custom Field Mode");
                    keys.Add("Delay After Close");
                    keys.Add("Firewall Password");
                    keys.Add("Firewall Port");
                    keys.Add("Firewall Server");
                    keys.Add("Firewall Type");
                    keys.Add("Firewall User");
                    keys.Add("Include Line Items");
                    keys.Add("Include Linked Txns");
                    keys.Add("Location");
                    keys.Add("Logfile");
                    keys.Add("Log Modules");
                    keys.Add("Maximum Column Size");
                    keys.Add("Max Log File Count");
                    keys.Add("Max Log File Size");
                    keys.Add("Max Rows");
                    keys.Add("Offline");
                    keys.Add("Other");
                    keys.Add("Pagesize");
                    keys.Add("Password");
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
                    keys.Add("RTK");
                    keys.Add("SSL Server Cert");
                    keys.Add("Support Enhanced SQL");
                    keys.Add("Tables");
                    keys.Add("Timeout");
                    keys.Add("URL");
                    keys.Add("User");
                    keys.Add("Use RDS");
                    keys.Add("Verbosity");
                    keys.Add("Views");
                    _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
                }

                return _validKeyWords;
            }
        }

        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// Only the spaced display name is matched, for example "Company File" and not
        /// "CompanyFile". The field is reset only when the base dictionary actually held the key,
        /// and a false return leaves the field unchanged.
        /// </summary>
        public override bool Remove(string key)
        {
            // Whitespace is stripped and the key lowercased to match how TrySetValue stored it, so
            // 'Pool Max Size' removes 'poolmaxsize'. Dictionary.Remove returns false when the key
            // is absent, and the named checks below then run.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // Each branch tests the name first. base.Remove runs only for a matching name because
            // && short-circuits, and a matching name whose key is absent falls through the
            // remaining branches, which cannot match, and returns false.
            if (_comparer.Compare(key, "Application Name") == 0 && base.Remove(key))
            {
                // Same default text Clear assigns, so a removed key and a cleared builder read
                // alike.
                _ApplicationName = "EvdeFen Reckon Connector";
                return true;
            }
            else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key))
            {
                _AutoCache = false;
                return true;
            }
            else if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key))
            {
                _BrowsableSchemas = "";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key))
            {
                _CacheConnection = "";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key))
            {
                // Restores the same unexpanded path literal Clear assigns.
                _CacheLocation = @"%APPDATA%\CData\Reckon Data Provider";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key))
            {
                _CacheMetadata = false;
                return true;
            }
            else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key))
            {
                _CacheProvider = "";
                return true;
            }
            else if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key))
            {
                // Back to 600 seconds, the value CacheTolerance's attribute declares.
                _CacheTolerance = 600;
                return true;
            }
            else if (_comparer.Compare(key, "Company File") == 0 && base.Remove(key))
            {
                _CompanyFile = "";
                return true;
            }
            else if (_comparer.Compare(key, "Connect Directly") == 0 && base.Remove(key))
            {
                _ConnectDirectly = false;
                return true;
            }
            else if (_comparer.Compare(key, "Custom Field Mode") == 0 && base.Remove(key))
            {
                // Restores 'XML', matching the attribute and Clear.
                _CustomFieldMode = "XML";
                return true;
            }
            else if (_comparer.Compare(key, "Delay After Close") == 0 && base.Remove(key))
            {
                _DelayAfterClose = "";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key))
            {
                _FirewallPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key))
            {
                _FirewallPort = 0;
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key))
            {
                _FirewallServer = "";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key))
            {
                // Restores 'NONE', matching the attribute and Clear.
                _FirewallType = "NONE";
                return true;
            }
            else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key))
            {
                _FirewallUser = "";
                return true;
            }
            else if (_comparer.Compare(key, "Include Line Items") == 0 && base.Remove(key))
            {
                _IncludeLineItems = false;
                return true;
            }
            else if (_comparer.Compare(key, "Include Linked Txns") == 0 && base.Remove(key))
            {
                _IncludeLinkedTxns = false;
                return true;
            }
            else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key))
            {
                _Location = @"%APPDATA%\CData\Reckon Data Provider\Schema";
                return true;
            }
            else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key))
            {
                _Logfile = "";
                return true;
            }
            else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key))
            {
                _LogModules = "";
                return true;
            }
            else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key))
            {
                // Back to 16000, matching MaximumColumnSize's attribute.
                _MaximumColumnSize = 16000;
                return true;
            }
            else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key))
            {
                // Back to -1, the same value Clear assigns.
                _MaxLogFileCount = -1;
                return true;
            }
            else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key))
            {
                _MaxLogFileSize = "100MB";
                return true;
            }
            else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key))
            {
                // Back to -1, so removing the key undoes a 0 set through a null value.
                _MaxRows = -1;
                return true;
            }
            else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key))
            {
                _Offline = false;
                return true;
            }
            else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key))
            {
                _Other = "";
                return true;
            }
            else if (_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key))
            {
                // Back to 500, matching Pagesize's attribute.
                _Pagesize = 500;
                return true;
            }
            else if (_comparer.Compare(key, "Password") == 0 && base.Remove(key))
            {
                _Password = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key))
            {
                // Restores 'BASIC', matching the attribute and Clear.
                _ProxyAuthScheme = "BASIC";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key))
            {
                // Reset to true, not false, matching ProxyAutoDetect's attribute.
                _ProxyAutoDetect = true;
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key))
            {
                _ProxyExceptions = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key))
            {
                _ProxyPassword = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key))
            {
                // Back to port 80, matching the attribute.
                _ProxyPort = 80;
                return true;
            }
            else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key))
            {
                _ProxyServer = "";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key))
            {
                // Restores 'AUTO', matching the attribute and Clear.
                _ProxySSLType = "AUTO";
                return true;
            }
            else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key))
            {
                _ProxyUser = "";
                return true;
            }
            else if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key))
            {
                _PseudoColumns = "";
                return true;
            }
            else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key))
            {
                _Readonly = false;
                return true;
            }
            else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key))
            {
                _RTK = "";
                return true;
            }
            else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key))
            {
                _SSLServerCert = "";
                return true;
            }
            else if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key))
            {
                // Reset to true, matching SupportEnhancedSQL's attribute.
                _SupportEnhancedSQL = true;
                return true;
            }
            else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key))
            {
                _Tables = "";
                return true;
            }
            else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key))
            {
                // Back to 300 seconds, matching Timeout's attribute.
                _Timeout = 300;
                return true;
            }
            else if (_comparer.Compare(key, "URL") == 0 && base.Remove(key))
            {
                _URL = "";
                return true;
            }
            else if (_comparer.Compare(key, "User") == 0 && base.Remove(key))
            {
                _User = "";
                return true;
            }
            else if (_comparer.Compare(key, "Use RDS") == 0 && base.Remove(key))
            {
                _UseRDS = false;
                return true;
            }
            else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key))
            {
                // Restores the text '1', matching Verbosity's attribute.
                _Verbosity = "1";
                return true;
            }
            else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key))
            {
                _Views = "";
                return true;
            }

            // Reached for names that match no branch, or whose key the base dictionary did not
            // hold. No field changes on this path.
            return false;
        }

        /// <summary>
        /// Answers whether a keyword is supported, not whether it was assigned. Every named setting
        /// returns true in its compact or single-spaced form, set or not, so ContainsKey('Timeout')
        /// is true on a fresh builder while ShouldSerialize('Timeout') is false.
        /// </summary>
        public override bool ContainsKey(string keyword)
        {
            // Unlike TryGetValue, no whitespace is stripped here. Only the exact compact form and
            // the single-spaced display form match, so 'Application  Name' with two spaces falls
            // through to base.ContainsKey.
            if (_comparer.Compare(keyword, "ApplicationName") == 0 || _comparer.Compare(keyword, "Application Name") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "BrowsableSchemas") == 0 || _comparer.Compare(keyword, "Browsable Schemas") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CompanyFile") == 0 || _comparer.Compare(keyword, "Company File") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ConnectDirectly") == 0 || _comparer.Compare(keyword, "Connect Directly") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "CustomFieldMode") == 0 || _comparer.Compare(keyword, "Custom Field Mode") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "DelayAfterClose") == 0 || _comparer.Compare(keyword, "Delay After Close") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "IncludeLineItems") == 0 || _comparer.Compare(keyword, "Include Line Items") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "IncludeLinkedTxns") == 0 || _comparer.Compare(keyword, "Include Linked Txns") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Pagesize") == 0 || _comparer.Compare(keyword, "Pagesize") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "URL") == 0 || _comparer.Compare(keyword, "URL") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "UseRDS") == 0 || _comparer.Compare(keyword, "Use RDS") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0)
            {
                return true;
            }
            else if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0)
            {
                return true;
            }

            // Anything else is answered by the base dictionary. This class stores extra keywords
            // only in UndocumentedProperties, so an assigned 'pwd' is not found through this call.
            return base.ContainsKey(keyword);
        }

        /// <summary>
        /// Builds the exception but does not throw it. The callers throw it, so the stack trace
        /// starts at the indexer. The message is formatted by MessageFormatter with the keyword as
        /// its only argument.
        /// </summary>
        private System.Exception InvalidKeyword(string keyword)
        {
           return new ArgumentException(QuickBooksAdapter.MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
        }

        /// <summary>
        /// Mirrors a typed value into the base dictionary under its display name, so
        /// ShouldSerialize sees it. Convert.ToString uses the current culture; null is passed
        /// through as null, which the base indexer treats as removing the key.
        /// </summary>
        private void SetValue(string key, object value)
        {
            base[key] = (value == null) ? null : Convert.ToString(value);
        }
        
        /// <summary>
        /// Reports a keyword's typed value by reading the fields, not the base dictionary. An
        /// unassigned named setting still returns its default together with true.
        /// </summary>
        public override bool TryGetValue(string key, out object value)
        {
            // 'Cache  Tolerance' with any run of spaces, tabs or line breaks becomes
            // 'cachetolerance'. A null key makes Regex.Replace throw ArgumentNullException.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // Set before the branches so that every false return leaves value null.
            value = null;
            if (_comparer.Compare(key, "applicationname") == 0)
            {
                // Values come back boxed in their property types, as bools and ints rather than
                // strings. Callers that need text must format them, as the ConnectionString getter
                // does with the invariant culture.
                value = this.ApplicationName;
                return true;
            }
            else if (_comparer.Compare(key, "autocache") == 0)
            {
                value = this.AutoCache;
                return true;
            }
            else if (_comparer.Compare(key, "browsableschemas") == 0)
            {
                value = this.BrowsableSchemas;
                return true;
            }
            else if (_comparer.Compare(key, "cacheconnection") == 0)
            {
                value = this.CacheConnection;
                return true;
            }
            else if (_comparer.Compare(key, "cachelocation") == 0)
            {
                value = this.CacheLocation;
                return true;
            }
            else if (_comparer.Compare(key, "cachemetadata") == 0)
            {
                value = this.CacheMetadata;
                return true;
            }
            else if (_comparer.Compare(key, "cacheprovider") == 0)
            {
                value = this.CacheProvider;
                return true;
            }
            else if (_comparer.Compare(key, "cachetolerance") == 0)
            {
                value = this.CacheTolerance;
                return true;
            }
            else if (_comparer.Compare(key, "companyfile") == 0)
            {
                value = this.CompanyFile;
                return true;
            }
            else if (_comparer.Compare(key, "connectdirectly") == 0)
            {
                value = this.ConnectDirectly;
                return true;
            }
            else if (_comparer.Compare(key, "customfieldmode") == 0)
            {
                value = this.CustomFieldMode;
                return true;
            }
            else if (_comparer.Compare(key, "delayafterclose") == 0)
            {
                value = this.DelayAfterClose;
                return true;
            }
            else if (_comparer.Compare(key, "firewallpassword") == 0)
            {
                value = this.FirewallPassword;
                return true;
            }
            else if (_comparer.Compare(key, "firewallport") == 0)
            {
                value = this.FirewallPort;
                return true;
            }
            else if (_comparer.Compare(key, "firewallserver") == 0)
            {
                value = this.FirewallServer;
                return true;
            }
            else if (_comparer.Compare(key, "firewalltype") == 0)
            {
                value = this.FirewallType;
                return true;
            }
            else if (_comparer.Compare(key, "firewalluser") == 0)
            {
                value = this.FirewallUser;
                return true;
            }
            else if (_comparer.Compare(key, "includelineitems") == 0)
            {
                value = this.IncludeLineItems;
                return true;
            }
            else if (_comparer.Compare(key, "includelinkedtxns") == 0)
            {
                value = this.IncludeLinkedTxns;
                return true;
            }
            else if (_comparer.Compare(key, "location") == 0)
            {
                // 'location' is matched whole, so 'Cache Location', which normalises to
                // 'cachelocation', reaches its own branch above and never this one.
                value = this.Location;
                return true;
            }
            else if (_comparer.Compare(key, "logfile") == 0)
            {
                value = this.Logfile;
                return true;
            }
            else if (_comparer.Compare(key, "logmodules") == 0)
            {
                value = this.LogModules;
                return true;
            }
            else if (_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
                value = this.MaximumColumnSize;
                return true;
            }
            else if (_comparer.Compare(key, "maxlogfilecount") == 0)
            {
                value = this.MaxLogFileCount;
                return true;
            }
            else if (_comparer.Compare(key, "maxlogfilesize") == 0)
            {
                value = this.MaxLogFileSize;
                return true;
            }
            else if (_comparer.Compare(key, "maxrows") == 0)
            {
                value = this.MaxRows;
                return true;
            }
            else if (_comparer.Compare(key, "offline") == 0)
            {
                value = this.Offline;
                return true;
            }
            else if (_comparer.Compare(key, "other") == 0)
            {
                value = this.Other;
                return true;
            }
            else if (_comparer.Compare(key, "pagesize") == 0)
            {
                value = this.Pagesize;
                return true;
            }
            else if (_comparer.Compare(key, "password") == 0)
            {
                value = this.Password;
                return true;
            }
            else if (_comparer.Compare(key, "proxyauthscheme") == 0)
            {
                value = this.ProxyAuthScheme;
                return true;
            }
            else if (_comparer.Compare(key, "proxyautodetect") == 0)
            {
                value = this.ProxyAutoDetect;
                return true;
            }
            else if (_comparer.Compare(key, "proxyexceptions") == 0)
            {
                value = this.ProxyExceptions;
                return true;
            }
            else if (_comparer.Compare(key, "proxypassword") == 0)
            {
                value = this.ProxyPassword;
                return true;
            }
            else if (_comparer.Compare(key, "proxyport") == 0)
            {
                value = this.ProxyPort;
                return true;
            }
            else if (_comparer.Compare(key, "proxyserver") == 0)
            {
                value = this.ProxyServer;
                return true;
            }
            else if (_comparer.Compare(key, "proxyssltype") == 0)
            {
                value = this.ProxySSLType;
                return true;
            }
            else if (_comparer.Compare(key, "proxyuser") == 0)
            {
                value = this.ProxyUser;
                return true;
            }
            else if (_comparer.Compare(key, "pseudocolumns") == 0)
            {
                value = this.PseudoColumns;
                return true;
            }
            else if (_comparer.Compare(key, "readonly") == 0)
            {
                value = this.Readonly;
                return true;
            }
            else if (_comparer.Compare(key, "rtk") == 0)
            {
                value = this.RTK;
                return true;
            }
            else if (_comparer.Compare(key, "sslservercert") == 0)
            {
                value = this.SSLServerCert;
                return true;
            }
            else if (_comparer.Compare(key, "supportenhancedsql") == 0)
            {
                value = this.SupportEnhancedSQL;
                return true;
            }
            else if (_comparer.Compare(key, "tables") == 0)
            {
                value = this.Tables;
                return true;
            }
            else if (_comparer.Compare(key, "timeout") == 0)
            {
                value = this.Timeout;
                return true;
            }
            else if (_comparer.Compare(key, "url") == 0)
            {
                value = this.URL;
                return true;
            }
            else if (_comparer.Compare(key, "user") == 0)
            {
                value = this.User;
                return true;
            }
            else if (_comparer.Compare(key, "userds") == 0)
            {
                // 'Use RDS' normalises to 'userds', which is distinct from the 'user' compared
                // just above.
                value = this.UseRDS;
                return true;
            }
            else if (_comparer.Compare(key, "verbosity") == 0)
            {
                value = this.Verbosity;
                return true;
            }
            else if (_comparer.Compare(key, "views") == 0)
            {
                value = this.Views;
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key))
            {
                // A listed extra keyword counts as known even when unset: the method returns true
                // with a null value, so the indexer returns null rather than throwing.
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
                // Keys that start with '_persist_' after normalisation are accepted without a list
                // entry. As with listed keys, an unset one returns true with null.
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                return true;
            }

            // Anything else is unknown, which the indexer turns into ArgumentException.
            return false;
        }

        /// <summary>
        /// Internal, so other code in the assembly can read or change extra keywords directly. Such
        /// callers must use the lowercase, whitespace-free key, because the dictionary uses the
        /// default case-sensitive comparer.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                // Created on demand, so this getter never returns null, even right after Clear has
                // set the field to null.
                if (_undocumentedProperties == null)
                {
                    _undocumentedProperties = new Dictionary<string, string>();
                }

                return _undocumentedProperties;
            }
        }

        /// <summary>
        /// Loaded once per instance. TryGetValue, TrySetValue and the ConnectionString getter all
        /// read the same list.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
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
        /// Returns a new list on every call, so changing one instance's cached list cannot affect
        /// another instance. Entries must stay lowercase with no spaces, because keys are
        /// normalised that way before List.Contains, which compares case-sensitively. The order
        /// here is also the order these keywords appear in ConnectionString output.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            List<string> undocumentedPropertyList = new List<string>
            {
                "allowloadlocalinfile",
                "allowlocalinfile",
                "allowreadonlycolumnsinupdate",
                "batchsize",
                "booleanasbit",
                "booleancolumnsize",
                "cachecommandtimeout",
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
                "database",
                "datestringformat",
                "datetimestringformat",
                "dbtable",
                "defaultcolumnsize",
                "defaultdecimalprecision",
                "defaultdecimalscale",
                "defaultdomain",
                "defaulttimestampscale",
                "delayafteropen",
                "directquerylimit",
                "disabletelemetry",
                "driver",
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
                "hideconnectionstringinlog",
                "hideproperties",
                "ignoretypeerrors",
                "ignoretypes",
                "includedualtable",
                "includesynonyms",
                "jar",
                "jdbcdriverclassname",
                "jdbcurl",
                "limitkeysize",
                "logprefix",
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
                "pli",
                "poolidletimeout",
                "poolmaxsize",
                "poolminsize",
                "poolwaittime",
                "preferreddateformats",
                "preloaddatalocation",
                "preserveaggregatewhitespace",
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
                "returncatalog",
                "returnschema",
                "returnviewsastables",
                "schemacacheduration",
                "selectmethod",
                "setbigstringtryclob",
                "simplifyaggregates",
                "sslcert",
                "supportaccesslinkedmode",
                "supportnativedatatype",
                "supportscatalogsintabledefinitions",
                "supportsschemasintabledefinitions",
                "throwskeynotfound",
                "timestringformat",
                "transactionasbatch",
                "uid",
                "uppercaseidentifiers",
                "usecacheinaccesslinkedmode",
                "useconnectionpooling",
                "usedefaultaddress",
                "useinternalsecurityapi",
                "userdefinedviews",
                "username",
                "userviewsschemaname",
                "validatestoredprocedureparameters",
                "writetofile"
            };

            return undocumentedPropertyList;
        }

        /// <summary>
        /// Normalises the keyword as TryGetValue does and assigns through the public property, so
        /// each branch updates the field and mirrors the text into the base dictionary. Conversion
        /// happens before the setter runs, so a failed conversion leaves both unchanged.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            // For example 'Proxy Port' becomes 'proxyport'. That branch then calls
            // Convert.ToInt32, so '8080' sets 8080 and a null value sets 0.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            if (_comparer.Compare(key, "applicationname") == 0)
            {
                // Convert.ToString turns null into an empty string, so a null set through the
                // indexer stores '' instead of removing the key.
                ApplicationName = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "autocache") == 0)
            {
                // Convert.ToBoolean accepts a bool, a number (non-zero is true) or the text 'True'
                // or 'False' in any case with surrounding spaces. Other text throws
                // FormatException, and null yields false.
                AutoCache = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "browsableschemas") == 0)
            {
                BrowsableSchemas = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "cacheconnection") == 0)
            {
                CacheConnection = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "cachelocation") == 0)
            {
                CacheLocation = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "cachemetadata") == 0)
            {
                CacheMetadata = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "cacheprovider") == 0)
            {
                CacheProvider = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "cachetolerance") == 0)
            {
                // Convert.ToInt32 parses text with the current culture and throws FormatException
                // for '6.5' and OverflowException past the Int32 range. A boxed double 6.5 is
                // rounded to the even neighbour, giving 6.
                CacheTolerance = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "companyfile") == 0)
            {
                CompanyFile = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "connectdirectly") == 0)
            {
                ConnectDirectly = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "customfieldmode") == 0)
            {
                CustomFieldMode = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "delayafterclose") == 0)
            {
                DelayAfterClose = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "firewallpassword") == 0)
            {
                FirewallPassword = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "firewallport") == 0)
            {
                FirewallPort = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "firewallserver") == 0)
            {
                FirewallServer = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "firewalltype") == 0)
            {
                FirewallType = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "firewalluser") == 0)
            {
                FirewallUser = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "includelineitems") == 0)
            {
                IncludeLineItems = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "includelinkedtxns") == 0)
            {
                IncludeLinkedTxns = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "location") == 0)
            {
                // Compact and spaced forms are the same word. The whole-string test keeps
                // 'cachelocation' out of this branch.
                Location = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "logfile") == 0)
            {
                Logfile = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "logmodules") == 0)
            {
                LogModules = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
                MaximumColumnSize = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "maxlogfilecount") == 0)
            {
                MaxLogFileCount = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "maxlogfilesize") == 0)
            {
                MaxLogFileSize = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "maxrows") == 0)
            {
                MaxRows = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "offline") == 0)
            {
                Offline = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "other") == 0)
            {
                Other = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "pagesize") == 0)
            {
                Pagesize = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "password") == 0)
            {
                Password = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyauthscheme") == 0)
            {
                ProxyAuthScheme = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyautodetect") == 0)
            {
                ProxyAutoDetect = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyexceptions") == 0)
            {
                ProxyExceptions = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxypassword") == 0)
            {
                ProxyPassword = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyport") == 0)
            {
                ProxyPort = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyserver") == 0)
            {
                ProxyServer = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyssltype") == 0)
            {
                ProxySSLType = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "proxyuser") == 0)
            {
                ProxyUser = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "pseudocolumns") == 0)
            {
                PseudoColumns = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "readonly") == 0)
            {
                Readonly = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "rtk") == 0)
            {
                RTK = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "sslservercert") == 0)
            {
                SSLServerCert = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "supportenhancedsql") == 0)
            {
                SupportEnhancedSQL = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "tables") == 0)
            {
                Tables = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "timeout") == 0)
            {
                Timeout = Convert.ToInt32(value);
                return true;
            }
            else if (_comparer.Compare(key, "url") == 0)
            {
                URL = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "user") == 0)
            {
                User = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "userds") == 0)
            {
                // 'Use RDS' arrives here as 'userds'. The whole-string test keeps it apart from
                // the 'user' branch above.
                UseRDS = Convert.ToBoolean(value);
                return true;
            }
            else if (_comparer.Compare(key, "verbosity") == 0)
            {
                Verbosity = Convert.ToString(value);
                return true;
            }
            else if (_comparer.Compare(key, "views") == 0)
            {
                Views = Convert.ToString(value);
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Listed extra keywords and any '_persist_' key are stored as text under the
                // normalised key. Setting one twice replaces the earlier value, and a null value
                // is stored as an empty string rather than removed.
                if (UndocumentedProperties.ContainsKey(key))
                {
                    UndocumentedProperties[key] = Convert.ToString(value);
                }
                else
                {
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                }

                return true;
            }

            // Unknown keywords change nothing and return false, which the indexer turns into
            // ArgumentException.
            return false;
        }

        /// <summary>
        /// Matches each run of one or more whitespace characters. One static instance is shared by
        /// all builders to normalise keywords.
        /// </summary>
        private static Regex regex = new Regex("\\s+");
    }
}
