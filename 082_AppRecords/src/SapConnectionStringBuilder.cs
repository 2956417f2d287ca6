/*
 * Keeps the settings of an SAP connection as typed properties that stay in step with the key/value
 * store of DbConnectionStringBuilder. Each property setter writes its backing field and then,
 * through SetValue, stores the string form of the value under a display keyword such as "Max
 * Rows". Clear, Remove and the Keys list repeat those same keywords and defaults, so the setter,
 * Clear, Remove and Keys must be edited together. Construction sets the case-insensitive comparer,
 * resets every field with Clear, and only then applies the connection string, which the base
 * setter parses back through the indexer. A dictionary of extra settings and a lowercase list of
 * undocumented property names are each built lazily on first use.
 */
namespace App.Records
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Collections.ObjectModel;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;

    [
    DefaultProperty("ConnectionType"), 
    TypeConverter(typeof(SapConnectionConverter))
    ]
    internal partial class SapConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Backing fields for the typed properties. Each holds the typed value, while the base
        /// dictionary holds the string form that SetValue wrote. The defaults that Clear assigns
        /// and Remove restores are written as literals, not read from the DefaultValue attributes.
        /// Numeric settings such as maxRows and timeout are kept as strings, with no parsing or
        /// range check in this class.
        /// </summary>
        private bool autoCache;

        private string cacheConnection;

        private string cacheLocation;

        private bool cacheMetadata;

        private string charset;

        private string client;

        private string connectionType;

        private string destination;

        private string endianType;

        private string firewallPassword;

        private string firewallPort;

        private string firewallServer;

        private string firewallType;

        private string firewallUser;

        private string gatewayHost;

        private string gatewayService;

        private string group;

        private string host;

        private bool includeDualTable;

        private string initialValueMode;

        private string language;

        private string limitKeySize;

        private string location;

        private string logFile;

        private bool mapToInt;

        private string mapToLongVarchar;

        private bool mapToWVarchar;

        /// <summary>
        /// Backs MaximumColumnSize, which is stored under the keyword "Maximum Column Size". The
        /// field name matches neither, so search by the keyword when tracing it through Clear and
        /// Remove.
        /// </summary>
        private string maxColumnSize;

        private string maxLogFileSize;

        private string maxRows;

        private string messageServer;

        private bool offline;

        private string other;

        /// <summary>
        /// Backs the Pagesize property under the one-word keyword "Pagesize".
        /// </summary>
        private string pageSize;

        private string password;

        private string proxyAuthScheme;

        private bool proxyAutoDetect;

        private string proxyPassword;

        private string proxyPort;

        private string proxyServer;

        private string proxySslType;

        private string proxyUser;

        private string pseudoColumns;

        private string queryCache;

        private bool readOnly;

        private string readTableFunction;

        private string rfcUrl;

        private string rtk;

        private string sncLibPath;

        private bool sncMode;

        private string sncName;

        private string sncPartnerName;

        private string sncQop;

        /// <summary>
        /// Backs SslCert under the keyword "SSL Cert". The unusual capitalisation of the field name
        /// has to be matched in Clear and Remove.
        /// </summary>
        private string sSLCert;

        private string systemId;

        private string systemNumber;

        private string tables;

        private string timeout;

        private bool uppercaseIdentifiers;

        private string user;

        private bool useUnicodeRFC;

        private string verbosity;

        /// <summary>
        /// Read-only list of supported keywords that Keys builds lazily. The constructor sets it to
        /// null and Clear leaves it alone, because Keys fills it once and it does not change for
        /// the life of the instance.
        /// </summary>
        private ReadOnlyCollection<string> keywords;

        /// <summary>
        /// Case-insensitive ordinal comparer that Remove uses to match a keyword against the
        /// display names, so "max rows" and "MAX ROWS" both select the Max Rows branch.
        /// </summary>
        private StringComparer Comparer;

        /// <summary>
        /// Settings kept outside the typed properties. GetExtraSettings creates the dictionary
        /// empty on first call, and Clear drops it to null so the next call starts a fresh one.
        /// </summary>
        private Dictionary<string, string> extraSettings;

        /// <summary>
        /// Cache for the UndocumentedProperties list. It is filled on first read and not reset by
        /// Clear, so an existing instance keeps the names it read the first time.
        /// </summary>
        private List<string> undocumentedProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="SapConnectionStringBuilder" /> class.
        /// </summary>
        public SapConnectionStringBuilder()
            : this("")
        {
        }

        /// <summary>
        /// Resets every field before the text is applied, so each keyword missing from cs keeps its
        /// default value. A null or empty cs is replaced in ApplyConnectionString by the text from
        /// CreateDefaultConnectionString.
        /// </summary>
        public SapConnectionStringBuilder(string cs)
        {
            // Starting from null means the first read of Keys builds the keyword list for this
            // instance.
            this.keywords = null;
            // Assigned before Clear and ApplyConnectionString, so any Remove call reached while
            // the string is applied already has a comparer to match keywords with.
            this.Comparer = StringComparer.OrdinalIgnoreCase;
            // Gives every backing field its default, and empties both the base dictionary and the
            // extra settings before any text is parsed.
            this.Clear();
            // Parsing runs through the base ConnectionString setter, which clears the builder and
            // passes each parsed pair to the virtual indexer. An unknown keyword therefore
            // surfaces as the ArgumentException built by UnsupportedKeyword.
            this.ApplyConnectionString(cs);
        }

        /// <summary>
        /// Replaces the whole configuration with a new connection string. A null or empty value is
        /// swapped for the text from CreateDefaultConnectionString instead of leaving the builder
        /// blank. Because the method assigns ConnectionString, which clears first, settings not
        /// named in the new text do not carry over from the previous one.
        /// </summary>
        public void ApplyConnectionString(string value)
        {
            // string.IsNullOrEmpty treats null and "" alike. A string of only spaces is not empty,
            // so it takes the else branch and is handed to the base parser unchanged.
            if (string.IsNullOrEmpty(value)) {
                this.ConnectionString = this.CreateDefaultConnectionString();
            }
            else {
                this.ConnectionString = value;
            }
        }

        /// <summary>
        /// Gets or sets the Auto Cache value.
        /// </summary>
        [
        DefaultValue(false), 
        Category("Caching"), 
        Description("The AutoCache property controls automatic caching of data."), 
        DisplayName("Auto Cache"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool AutoCache
        {
            // Every typed property follows this shape. The getter returns only the backing field
            // and never reads the base dictionary, so code using the property sees the field,
            // while ConnectionString is built from the dictionary.
            get {
                return this.autoCache;
            }
            set {
                // The field is written first and the dictionary second. Both must stay in step,
                // because Clear and Remove reset the field together with the dictionary entry and
                // the getters read only the field.
                this.autoCache = value;
                // SetValue stores the bool as text, so true becomes "True" in the base dictionary
                // and in ConnectionString. Setting a property to its default still adds the key;
                // only Remove or Clear takes it out again.
                this.SetValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// Gets or sets the Cache Connection value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The connection string for the cache database."), 
        DisplayName("Cache Connection"), 
        Category("Caching"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string CacheConnection
        {
            get {
                return this.cacheConnection;
            }
            set {
                // A connection string for another database can contain semicolons and equals
                // signs. It is stored whole as one value, and the base builder quotes it when
                // composing ConnectionString.
                this.cacheConnection = value;
                this.SetValue("Cache Connection", value);
            }
        }

        /// <summary>
        /// Gets or sets the Cache Location value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("Specifies the path to the cache when caching to a file."), 
        DisplayName("Cache Location"), 
        Category("Caching"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string CacheLocation
        {
            get {
                return this.cacheLocation;
            }
            set {
                this.cacheLocation = value;
                this.SetValue("Cache Location", value);
            }
        }

        /// <summary>
        /// Gets or sets the Cache Metadata value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."), 
        DisplayName("Cache Metadata"), 
        Category("Caching"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool CacheMetadata
        {
            get {
                return this.cacheMetadata;
            }
            set {
                // Stored as "True" or "False". The setter does not require CacheConnection or
                // CacheLocation to be set, and it does not look at them.
                this.cacheMetadata = value;
                this.SetValue("Cache Metadata", value);
            }
        }

        /// <summary>
        /// Gets or sets the Charset value.
        /// </summary>
        [
        DefaultValue("DEFAULT"), 
        Description("The system code page used for Unicode to Multibyte translations."), 
        DisplayName("Charset"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Charset
        {
            get {
                return this.charset;
            }
            set {
                // Clear and Remove reset this to the literal "DEFAULT", one of the few string
                // settings whose default is not empty.
                this.charset = value;
                this.SetValue("Charset", value);
            }
        }

        /// <summary>
        /// Gets or sets the Client value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The client authenticating to the SAP system."), 
        DisplayName("Client"), 
        Category("Authentication"), 
        ConnectionRequired, 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Client
        {
            get {
                return this.client;
            }
            set {
                this.client = value;
                this.SetValue("Client", value);
            }
        }

        /// <summary>
        /// Gets or sets the Connection Type value.
        /// </summary>
        [
        DefaultValue("Classic"), 
        Description("The type of connection you are making."), 
        DisplayName("Connection Type"), 
        Category("Authentication"), 
        TypeConverter(typeof(ValueListConverter)), 
        ConnectionRequired, 
        ValidValues("Classic,Classic_Unicode,NetWeaver,JCo,Soap"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ConnectionType
        {
            get {
                return this.connectionType;
            }
            set {
                // No check against the ValidValues list happens here. Any string, including one
                // outside Classic, Classic_Unicode, NetWeaver, JCo and Soap, is stored as given.
                // Clear and Remove restore "Classic".
                this.connectionType = value;
                this.SetValue("Connection Type", value);
            }
        }

        /// <summary>
        /// Gets or sets the Destination value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("Reference to an existing destination that is specified in a local saprfc.ini file."), 
        DisplayName("Destination"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Destination
        {
            get {
                return this.destination;
            }
            set {
                // Holds only a destination name. The setter stores the text and does not read or
                // check any saprfc.ini file.
                this.destination = value;
                this.SetValue("Destination", value);
            }
        }

        /// <summary>
        /// Gets or sets the Endian Type value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The endian type for the SAP server. Enter either Big or Little."), 
        DisplayName("Endian Type"), 
        Category(""), 
        TypeConverter(typeof(ValueListConverter)), 
        ValidValues("Big,Little"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string EndianType
        {
            get {
                return this.endianType;
            }
            set {
                // The default is the empty string rather than Big or Little, so an unset endian
                // type is carried as an empty value, not as either choice.
                this.endianType = value;
                this.SetValue("Endian Type", value);
            }
        }

        /// <summary>
        /// Gets or sets the Firewall Password value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("A password, if authentication is required to connect through a firewall."), 
        DisplayName("Firewall Password"), 
        Category("Firewall"), 
        PasswordPropertyText(true), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string FirewallPassword
        {
            get {
                return this.firewallPassword;
            }
            set {
                // PasswordPropertyText only masks the value in a property grid. The setter writes
                // the text into the base dictionary like any other setting, so it is part of
                // ConnectionString.
                this.firewallPassword = value;
                this.SetValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// Gets or sets the Firewall Port value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."), 
        DisplayName("Firewall Port"), 
        Category("Firewall"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string FirewallPort
        {
            get {
                return this.firewallPort;
            }
            set {
                // Port numbers are kept as text. "1080" is stored as is, and a non-numeric value
                // is not rejected here.
                this.firewallPort = value;
                this.SetValue("Firewall Port", value);
            }
        }

        /// <summary>
        /// Gets or sets the Firewall Server value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."), 
        DisplayName("Firewall Server"), 
        Category("Firewall"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string FirewallServer
        {
            get {
                return this.firewallServer;
            }
            set {
                this.firewallServer = value;
                this.SetValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// Gets or sets the Firewall Type value.
        /// </summary>
        [
        DefaultValue("NONE"), 
        Description("The type of firewall to connect through."), 
        DisplayName("Firewall Type"), 
        Category("Firewall"), 
        TypeConverter(typeof(ValueListConverter)), 
        ValidValues("NONE,TUNNEL,SOCKS4,SOCKS5"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string FirewallType
        {
            get {
                return this.firewallType;
            }
            set {
                // Clear and Remove restore the literal "NONE". Like the other setters, this one
                // does not check the value against NONE, TUNNEL, SOCKS4 or SOCKS5.
                this.firewallType = value;
                this.SetValue("Firewall Type", value);
            }
        }

        /// <summary>
        /// Gets or sets the Firewall User value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The user name to authenticate with the firewall."), 
        DisplayName("Firewall User"), 
        Category("Firewall"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string FirewallUser
        {
            get {
                return this.firewallUser;
            }
            set {
                this.firewallUser = value;
                this.SetValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Gets or sets the Gateway Host value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The gateway host you wish to connect to."), 
        DisplayName("Gateway Host"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string GatewayHost
        {
            get {
                return this.gatewayHost;
            }
            set {
                this.gatewayHost = value;
                // Empty by default. It is stored independently of GatewayService, and neither
                // setter requires the other to be set.
                this.SetValue("Gateway Host", value);
            }
        }

        /// <summary>
        /// Gets or sets the Gateway Service value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The gateway service you wish to connect to."), 
        DisplayName("Gateway Service"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string GatewayService
        {
            get {
                return this.gatewayService;
            }
            set {
                this.gatewayService = value;
                this.SetValue("Gateway Service", value);
            }
        }

        /// <summary>
        /// Gets or sets the Group value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The Logon Group being used. This typically only needs to be specified when connecting to an SAP system that uses load balancing."), 
        DisplayName("Group"), 
        Category("Authentication"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Group
        {
            get {
                return this.group;
            }
            set {
                this.group = value;
                this.SetValue("Group", value);
            }
        }

        /// <summary>
        /// Gets or sets the Host value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("Host name of the target system."), 
        DisplayName("Host"), 
        Category("Authentication"), 
        ConnectionRequired, 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Host
        {
            get {
                return this.host;
            }
            set {
                this.host = value;
                // Host is marked ConnectionRequired, but this setter enforces nothing; an empty
                // value is stored like any other.
                this.SetValue("Host", value);
            }
        }

        /// <summary>
        /// Gets or sets the Include Dual Table value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database."), 
        DisplayName("Include Dual Table"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool IncludeDualTable
        {
            get {
                return this.includeDualTable;
            }
            set {
                this.includeDualTable = value;
                // Stored as "True" or "False" by SetValue. Clear and Remove restore false.
                this.SetValue("Include Dual Table", value);
            }
        }

        /// <summary>
        /// Gets or sets the Initial Value Mode value.
        /// </summary>
        [
        DefaultValue("Null"), 
        Description("How to treat initial values in SAP."), 
        DisplayName("Initial Value Mode"), 
        Category(""), 
        TypeConverter(typeof(ValueListConverter)), 
        ValidValues("Null,InitialValue"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string InitialValueMode
        {
            get {
                return this.initialValueMode;
            }
            set {
                // The default "Null" is a four-letter word stored as text, not a null reference.
                // After Clear, the getter returns that string.
                this.initialValueMode = value;
                this.SetValue("Initial Value Mode", value);
            }
        }

        /// <summary>
        /// Gets or sets the Language value.
        /// </summary>
        [
        DefaultValue("EN"), 
        Description("The language value to be used when connecting SAP system. This should be set to the ISO 639-1 for the language the SAP system uses."), 
        DisplayName("Language"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Language
        {
            get {
                return this.language;
            }
            set {
                // Clear and Remove restore "EN". The description expects an ISO 639-1 code, but
                // the setter stores any text without checking it.
                this.language = value;
                this.SetValue("Language", value);
            }
        }

        /// <summary>
        /// Gets or sets the Limit Key Size value.
        /// </summary>
        [
        DefaultValue("255"), 
        Description("The maximum length of a primary key column."), 
        DisplayName("Limit Key Size"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string LimitKeySize
        {
            get {
                return this.limitKeySize;
            }
            set {
                // The default key size "255" is text; a caller that needs the number has to parse
                // it.
                this.limitKeySize = value;
                this.SetValue("Limit Key Size", value);
            }
        }

        /// <summary>
        /// Gets or sets the Location value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("A path to the directory that contains the schema files defining tables, views, and stored procedures to work with your chosen data source.  This must be set in order to add new tables to provider."), 
        DisplayName("Location"), 
        Category("Authentication"), 
        Editor(typeof(DirectoryPathEditor), typeof(System.Drawing.Design.UITypeEditor)), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Location
        {
            get {
                return this.location;
            }
            set {
                // The Editor attribute offers a folder picker in a property grid. The setter
                // itself accepts any path, whether or not it exists.
                this.location = value;
                this.SetValue("Location", value);
            }
        }

        /// <summary>
        /// Gets or sets the Logfile value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("A path to the log file."), 
        DisplayName("Logfile"), 
        Category("Logging"), 
        Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor)), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Logfile
        {
            get {
                return this.logFile;
            }
            set {
                // Backed by logFile but stored under the keyword "Logfile", which is the spelling
                // Keys lists and Remove matches.
                this.logFile = value;
                this.SetValue("Logfile", value);
            }
        }

        /// <summary>
        /// Gets or sets the Map To Int value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default."), 
        DisplayName("Map To Int"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool MapToInt
        {
            get {
                return this.mapToInt;
            }
            set {
                this.mapToInt = value;
                this.SetValue("Map To Int", value);
            }
        }

        /// <summary>
        /// Gets or sets the Map To Long Varchar value.
        /// </summary>
        [
        DefaultValue("-1"), 
        Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR."), 
        DisplayName("Map To Long Varchar"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string MapToLongVarchar
        {
            get {
                return this.mapToLongVarchar;
            }
            set {
                // Clear and Remove restore the text "-1". Like the other numeric settings, it is
                // not parsed in this class.
                this.mapToLongVarchar = value;
                this.SetValue("Map To Long Varchar", value);
            }
        }

        /// <summary>
        /// Gets or sets the Map To WVarchar value.
        /// </summary>
        [
        DefaultValue(true), 
        Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default."), 
        DisplayName("Map To WVarchar"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool MapToWVarchar
        {
            get {
                return this.mapToWVarchar;
            }
            set {
                // One of three bool settings whose default is true, along with ProxyAutoDetect and
                // UseUnicodeRFC. After Clear, the getter returns true even though the key is
                // absent from ConnectionString.
                this.mapToWVarchar = value;
                this.SetValue("Map To WVarchar", value);
            }
        }

        /// <summary>
        /// Gets or sets the Maximum Column Size value.
        /// </summary>
        [
        DefaultValue("16000"), 
        Description("The maximum column size."), 
        DisplayName("Maximum Column Size"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string MaximumColumnSize
        {
            get {
                return this.maxColumnSize;
            }
            set {
                this.maxColumnSize = value;
                // The keyword is "Maximum Column Size" while the property is MaximumColumnSize and
                // the field is maxColumnSize. Keys and Remove use the keyword, and the default
                // they restore is "16000".
                this.SetValue("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// Gets or sets the Max Log File Size value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."), 
        DisplayName("Max Log File Size"), 
        Category("Logging"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string MaxLogFileSize
        {
            get {
                return this.maxLogFileSize;
            }
            set {
                this.maxLogFileSize = value;
                // A size such as "10MB" is kept as text; no unit parsing takes place here.
                this.SetValue("Max Log File Size", value);
            }
        }

        /// <summary>
        /// Gets or sets the Max Rows value.
        /// </summary>
        [
        DefaultValue("1000"), 
        Description("The maximum number of rows to return. Defaults to 1000."), 
        DisplayName("Max Rows"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string MaxRows
        {
            get {
                return this.maxRows;
            }
            set {
                // Clear and Remove restore the default "1000". The value is stored as text and not
                // parsed here.
                this.maxRows = value;
                this.SetValue("Max Rows", value);
            }
        }

        /// <summary>
        /// Gets or sets the Message Server value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The message server must be specified when connecting to an SAP system that uses load balancing."), 
        DisplayName("Message Server"), 
        Category("Authentication"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string MessageServer
        {
            get {
                return this.messageServer;
            }
            set {
                this.messageServer = value;
                // Empty by default. It is not checked against Group or SystemId here, even though
                // load-balanced setups use them together.
                this.SetValue("Message Server", value);
            }
        }

        /// <summary>
        /// Gets or sets the Offline value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("Use offline mode to get the data from the cache instead of the live source."), 
        DisplayName("Offline"), 
        Category("Caching"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool Offline
        {
            get {
                return this.offline;
            }
            set {
                this.offline = value;
                // Stored as "True" or "False". This class does not check it against the caching
                // settings such as CacheLocation.
                this.SetValue("Offline", value);
            }
        }

        /// <summary>
        /// Gets or sets the Other value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."), 
        DisplayName("Other"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Other
        {
            get {
                return this.other;
            }
            set {
                // Meant to carry several extra parameters in one value. The whole text, semicolons
                // included, is stored under "Other" as a single entry, and the base builder quotes
                // it when composing ConnectionString.
                this.other = value;
                this.SetValue("Other", value);
            }
        }

        /// <summary>
        /// Gets or sets the Pagesize value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The number of results to return per page from SAP. Only used for SAP tables."), 
        DisplayName("Pagesize"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Pagesize
        {
            get {
                return this.pageSize;
            }
            set {
                // The keyword "Pagesize" is one word, unlike most keywords here. The empty default
                // means no page size is carried in ConnectionString until one is set.
                this.pageSize = value;
                this.SetValue("Pagesize", value);
            }
        }

        /// <summary>
        /// Gets or sets the Password value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The password used to authenticate to the SAP system."), 
        DisplayName("Password"), 
        Category("Authentication"), 
        ConnectionRequired, 
        RefreshProperties(RefreshProperties.All), 
        PasswordPropertyText(true)
        ]
        public string Password
        {
            get {
                return this.password;
            }
            set {
                // Like FirewallPassword, masked only in display. The text goes into the base
                // dictionary and ConnectionString in plain form.
                this.password = value;
                this.SetValue("Password", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy Auth Scheme value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The proxy server authorization scheme (default: BASIC)."), 
        DisplayName("Proxy Auth Scheme"), 
        Category("Proxy"), 
        TypeConverter(typeof(ValueListConverter)), 
        ValidValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ProxyAuthScheme
        {
            get {
                return this.proxyAuthScheme;
            }
            set {
                // The default here is empty. The setter does not fall back to BASIC or check the
                // value against the ValidValues list.
                this.proxyAuthScheme = value;
                this.SetValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy Auto Detect value.
        /// </summary>
        [
        DefaultValue(true), 
        Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings."), 
        DisplayName("Proxy Auto Detect"), 
        Category("Proxy"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool ProxyAutoDetect
        {
            get {
                return this.proxyAutoDetect;
            }
            set {
                // Defaults to true in Clear and Remove. Setting it to false writes "False" into
                // the connection string.
                this.proxyAutoDetect = value;
                this.SetValue("Proxy Auto Detect", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy Password value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("A password, if authenticating with a proxy server."), 
        DisplayName("Proxy Password"), 
        Category("Proxy"), 
        PasswordPropertyText(true), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ProxyPassword
        {
            get {
                return this.proxyPassword;
            }
            set {
                this.proxyPassword = value;
                this.SetValue("Proxy Password", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy Port value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The TCP port for the proxy ProxyServer (default: 80)."), 
        DisplayName("Proxy Port"), 
        Category("Proxy"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ProxyPort
        {
            get {
                return this.proxyPort;
            }
            set {
                this.proxyPort = value;
                this.SetValue("Proxy Port", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy Server value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."), 
        DisplayName("Proxy Server"), 
        Category("Proxy"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ProxyServer
        {
            get {
                return this.proxyServer;
            }
            set {
                this.proxyServer = value;
                // Empty by default, and stored without checking ProxyAutoDetect, which defaults to
                // true.
                this.SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy SSL Type value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The SSL type to use when connecting to the proxy server (default: AUTO)."), 
        DisplayName("Proxy SSL Type"), 
        Category("Proxy"), 
        TypeConverter(typeof(ValueListConverter)), 
        ValidValues("AUTO,ALWAYS,NEVER,TUNNEL"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ProxySslType
        {
            get {
                return this.proxySslType;
            }
            set {
                this.proxySslType = value;
                // Empty by default. The setter does not check the value against AUTO, ALWAYS,
                // NEVER or TUNNEL.
                this.SetValue("Proxy SSL Type", value);
            }
        }

        /// <summary>
        /// Gets or sets the Proxy User value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("A user name, if authentication is to be used for the proxy."), 
        DisplayName("Proxy User"), 
        Category("Proxy"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ProxyUser
        {
            get {
                return this.proxyUser;
            }
            set {
                this.proxyUser = value;
                this.SetValue("Proxy User", value);
            }
        }

        /// <summary>
        /// Gets or sets the Pseudo Columns value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("Indicates whether or not to include pseudo columns as columns to the table."), 
        DisplayName("Pseudo Columns"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string PseudoColumns
        {
            get {
                return this.pseudoColumns;
            }
            set {
                this.pseudoColumns = value;
                // Kept as free text with an empty default; no list of pseudo columns is parsed
                // here.
                this.SetValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// Gets or sets the Query Cache value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The time duration, in seconds, for which the in-memory cached data is reused."), 
        DisplayName("Query Cache"), 
        Category("Caching"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string QueryCache
        {
            get {
                return this.queryCache;
            }
            set {
                this.queryCache = value;
                // A duration in seconds, kept as text with an empty default.
                this.SetValue("Query Cache", value);
            }
        }

        /// <summary>
        /// Gets or sets the Readonly value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("You can use this property to enforce read-only access to SAP from the provider."), 
        DisplayName("Readonly"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool ReadOnly
        {
            get {
                return this.readOnly;
            }
            set {
                this.readOnly = value;
                // The property is ReadOnly but the keyword is "Readonly", and Keys and Remove must
                // use the keyword spelling.
                this.SetValue("Readonly", value);
            }
        }

        /// <summary>
        /// Gets or sets the Read Table Function value.
        /// </summary>
        [
        DefaultValue("RFC_READ_TABLE"), 
        Description("The function to use for reading table data."), 
        DisplayName("Read Table Function"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string ReadTableFunction
        {
            get {
                return this.readTableFunction;
            }
            set {
                // Clear and Remove restore "RFC_READ_TABLE". Any other function name is stored as
                // given.
                this.readTableFunction = value;
                this.SetValue("Read Table Function", value);
            }
        }

        /// <summary>
        /// Gets or sets the RFC Url value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The URL of the SOAP interface to connect with SAP."), 
        DisplayName("RFC Url"), 
        Category("Authentication"), 
        ConnectionRequired, 
        RefreshProperties(RefreshProperties.All)
        ]
        public string RfcUrl
        {
            get {
                return this.rfcUrl;
            }
            set {
                this.rfcUrl = value;
                // Stored under the keyword "RFC Url"; the property name RfcUrl differs only in
                // case and spacing.
                this.SetValue("RFC Url", value);
            }
        }

        /// <summary>
        /// Gets or sets the RTK value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The runtime key used for licensing."), 
        DisplayName("RTK"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Rtk
        {
            get {
                return this.rtk;
            }
            set {
                this.rtk = value;
                // Stored under the upper-case keyword "RTK". Remove matches it case-insensitively,
                // so "rtk" works too.
                this.SetValue("RTK", value);
            }
        }

        /// <summary>
        /// Gets or sets the SNC Lib Path value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("An optional input detailing the path and file name of the external library."), 
        DisplayName("SNC Lib Path"), 
        Category("Security"), 
        Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor)), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SncLibPath
        {
            get {
                return this.sncLibPath;
            }
            set {
                this.sncLibPath = value;
                // The Editor attribute offers a file picker in a property grid. The setter stores
                // any path without checking that the file exists.
                this.SetValue("SNC Lib Path", value);
            }
        }

        /// <summary>
        /// Gets or sets the SNC Mode value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("A boolean determining if you are using SNC. Set this to true to use SNC."), 
        DisplayName("SNC Mode"), 
        Category("Security"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool SncMode
        {
            get {
                return this.sncMode;
            }
            set {
                this.sncMode = value;
                // Stored as "True" or "False". The SNC name, partner name, library path and
                // quality of protection are separate settings, and none of them is checked against
                // this flag here.
                this.SetValue("SNC Mode", value);
            }
        }

        /// <summary>
        /// Gets or sets the SNC Name value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("An optional input with the name of your SNC connection."), 
        DisplayName("SNC Name"), 
        Category("Security"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SncName
        {
            get {
                return this.sncName;
            }
            set {
                this.sncName = value;
                this.SetValue("SNC Name", value);
            }
        }

        /// <summary>
        /// Gets or sets the SNC Partner Name value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The application server's SNC name. This is a required input when using SNC."), 
        DisplayName("SNC Partner Name"), 
        Category("Security"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SncPartnerName
        {
            get {
                return this.sncPartnerName;
            }
            set {
                this.sncPartnerName = value;
                // Described as required when SNC is used, but the setter stores an empty value
                // without checking SncMode.
                this.SetValue("SNC Partner Name", value);
            }
        }

        /// <summary>
        /// Gets or sets the SNC Qop value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The quality of protection for your SNC connection."), 
        DisplayName("SNC Qop"), 
        Category("Security"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SncQop
        {
            get {
                return this.sncQop;
            }
            set {
                this.sncQop = value;
                this.SetValue("SNC Qop", value);
            }
        }

        /// <summary>
        /// Gets or sets the SSL Cert value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The certificate to be accepted from the server when connecting using SSL."), 
        DisplayName("SSL Cert"), 
        Category(""), 
        Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor)), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SslCert
        {
            get {
                return this.sSLCert;
            }
            set {
                this.sSLCert = value;
                // The multiline editor allows a certificate with line breaks. The whole text is
                // one value in the base dictionary, backed by the field sSLCert.
                this.SetValue("SSL Cert", value);
            }
        }

        /// <summary>
        /// Gets or sets the System Id value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The System Id or R3Name of the SAP System is a string with a maximum of three characters. It is often used in load balancing connections."), 
        DisplayName("System Id"), 
        Category("Authentication"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SystemId
        {
            get {
                return this.systemId;
            }
            set {
                this.systemId = value;
                // The description allows at most three characters, but the setter stores text of
                // any length.
                this.SetValue("System Id", value);
            }
        }

        /// <summary>
        /// Gets or sets the System Number value.
        /// </summary>
        [
        DefaultValue("0"), 
        Description("The number by which the target system is defined."), 
        DisplayName("System Number"), 
        Category(""), 
        ConnectionRequired, 
        RefreshProperties(RefreshProperties.All)
        ]
        public string SystemNumber
        {
            get {
                return this.systemNumber;
            }
            set {
                this.systemNumber = value;
                // The default "0" is text. A value such as "00" is stored as given, not
                // normalised.
                this.SetValue("System Number", value);
            }
        }

        /// <summary>
        /// Gets or sets the Tables value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."), 
        DisplayName("Tables"), 
        Category("Schema"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Tables
        {
            get {
                return this.tables;
            }
            set {
                this.tables = value;
                // A comma-separated list such as "TableA,TableB" is stored as one string and not
                // split here.
                this.SetValue("Tables", value);
            }
        }

        /// <summary>
        /// Gets or sets the Timeout value.
        /// </summary>
        [
        DefaultValue("60"), 
        Description("The value in seconds until the timeout error is thrown, canceling the operation."), 
        DisplayName("Timeout"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Timeout
        {
            get {
                return this.timeout;
            }
            set {
                this.timeout = value;
                // The default "60" is text. The lowercase name "timeout" also appears in the list
                // from created, so it shows up in UndocumentedProperties as well as in Keys.
                this.SetValue("Timeout", value);
            }
        }

        /// <summary>
        /// Gets or sets the Upper Case Identifiers value.
        /// </summary>
        [
        DefaultValue(false), 
        Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."), 
        DisplayName("Upper Case Identifiers"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool UppercaseIdentifiers
        {
            get {
                return this.uppercaseIdentifiers;
            }
            set {
                this.uppercaseIdentifiers = value;
                // The property name is UppercaseIdentifiers but the keyword is "Upper Case
                // Identifiers", with spaces, and Keys and Remove use the keyword.
                this.SetValue("Upper Case Identifiers", value);
            }
        }

        /// <summary>
        /// Gets or sets the User value.
        /// </summary>
        [
        DefaultValue(""), 
        Description("The user that is authenticating to the SAP system."), 
        DisplayName("User"), 
        Category("Authentication"), 
        ConnectionRequired, 
        RefreshProperties(RefreshProperties.All)
        ]
        public string User
        {
            get {
                return this.user;
            }
            set {
                this.user = value;
                this.SetValue("User", value);
            }
        }

        /// <summary>
        /// Gets or sets the Use Unicode RFC value.
        /// </summary>
        [
        DefaultValue(true), 
        Description("A boolean indicating if you want to use RFC_GET_UNICODE_STRUCTURE to get structure information."), 
        DisplayName("Use Unicode RFC"), 
        Category(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        public bool UseUnicodeRFC
        {
            get {
                return this.useUnicodeRFC;
            }
            set {
                this.useUnicodeRFC = value;
                // Defaults to true, and Clear and Remove restore true, not false.
                this.SetValue("Use Unicode RFC", value);
            }
        }

        /// <summary>
        /// Gets or sets the Verbosity value.
        /// </summary>
        [
        DefaultValue("1"), 
        Description("The verbosity level that determines the amount of detail included in the log file."), 
        DisplayName("Verbosity"), 
        Category("Logging"), 
        RefreshProperties(RefreshProperties.All)
        ]
        public string Verbosity
        {
            get {
                return this.verbosity;
            }
            set {
                this.verbosity = value;
                // The default "1" is text; no range check is made on the level.
                this.SetValue("Verbosity", value);
            }
        }

        /// <summary>
        /// Gives keyword-based access for callers and for the base class's ConnectionString
        /// parsing. Reading throws ArgumentException whenever TryGetValue reports false, instead of
        /// returning null. Writing goes through TrySetValue and throws the same exception when it
        /// reports false.
        /// </summary>
        public override object this[string keyword]
        {
            get {
                object value = null;
                if (this.TryGetValue(keyword, out value))
                {
                    return value;
                }

                // Reached only after the lookup fails, so a stored value is returned even when it
                // is an empty string.
                throw UnsupportedKeyword(keyword);
            }

            set {
                // TrySetValue decides how the keyword maps onto a setting. A false result becomes
                // the same "Keyword not supported" ArgumentException as a failed read.
                if (!this.TrySetValue(keyword, value))
                {
                    throw UnsupportedKeyword(keyword);
                }
            }
        }

        /// <summary>
        /// Resets every backing field to the same value its DefaultValue attribute declares and
        /// that Remove restores. When a default changes, this method, the attribute and the
        /// matching branch in Remove all have to change together, or the property grid will show a
        /// reset value as modified. base.Clear also removes the entries held in the base
        /// dictionary.
        /// </summary>
        public override void Clear()
        {
            // Empties the base dictionary. The fields below are reset separately, because the
            // getters read only the fields and would otherwise keep showing old values.
            base.Clear();
            this.autoCache = false;
            this.cacheConnection = "";
            this.cacheLocation = "";
            this.cacheMetadata = false;
            // The non-empty string defaults are "DEFAULT", "Classic", "NONE", "Null", "EN", "255",
            // "-1", "16000", "1000", "RFC_READ_TABLE", "0", "60" and "1". Every other string
            // setting resets to the empty string.
            this.charset = "DEFAULT";
            this.client = "";
            this.connectionType = "Classic";
            this.destination = "";
            this.endianType = "";
            this.firewallPassword = "";
            this.firewallPort = "";
            this.firewallServer = "";
            this.firewallType = "NONE";
            this.firewallUser = "";
            this.gatewayHost = "";
            this.gatewayService = "";
            this.group = "";
            this.host = "";
            this.includeDualTable = false;
            this.initialValueMode = "Null";
            this.language = "EN";
            this.limitKeySize = "255";
            this.location = "";
            this.logFile = "";
            this.mapToInt = false;
            this.mapToLongVarchar = "-1";
            // mapToWVarchar, proxyAutoDetect and useUnicodeRFC are the only bools reset to true;
            // the other eight bools go to false.
            this.mapToWVarchar = true;
            this.maxColumnSize = "16000";
            this.maxLogFileSize = "";
            this.maxRows = "1000";
            this.messageServer = "";
            this.offline = false;
            this.other = "";
            this.pageSize = "";
            this.password = "";
            this.proxyAuthScheme = "";
            this.proxyAutoDetect = true;
            this.proxyPassword = "";
            this.proxyPort = "";
            this.proxyServer = "";
            this.proxySslType = "";
            this.proxyUser = "";
            this.pseudoColumns = "";
            this.queryCache = "";
            this.readOnly = false;
            this.readTableFunction = "RFC_READ_TABLE";
            this.rfcUrl = "";
            this.rtk = "";
            this.sncLibPath = "";
            this.sncMode = false;
            this.sncName = "";
            this.sncPartnerName = "";
            this.sncQop = "";
            this.sSLCert = "";
            this.systemId = "";
            this.systemNumber = "0";
            this.tables = "";
            this.timeout = "60";
            this.uppercaseIdentifiers = false;
            this.user = "";
            this.useUnicodeRFC = true;
            this.verbosity = "1";
            // Dropping the dictionary rather than clearing it means GetExtraSettings hands out a
            // new instance afterwards. A caller still holding the old dictionary keeps its
            // entries, detached from this builder.
            this.extraSettings = null;
        }

        /// <summary>
        /// Returns the 62 supported keywords in property declaration order, built once and then
        /// reused. The list covers only the typed settings, not the extra settings or the
        /// undocumented names. A new property needs its keyword added here, in Remove and in its
        /// setter, with the same spelling each time.
        /// </summary>
        public override ICollection Keys
        {
            get {
                // Checked on every read. Once the list is built, each later call returns the same
                // ReadOnlyCollection instance.
                if (this.keywords == null)
                {
                    List<string> kws = new List<string>();
                    kws.Add("Auto Cache");
                    kws.Add("Cache Connection");
                    kws.Add("Cache Location");
                    kws.Add("Cache Metadata");
                    kws.Add("Charset");
                    kws.Add("Client");
                    kws.Add("Connection Type");
                    kws.Add("Destination");
                    kws.Add("Endian Type");
                    kws.Add("Firewall Password");
                    kws.Add("Firewall Port");
                    kws.Add("Firewall Server");
                    kws.Add("Firewall Type");
                    kws.Add("Firewall User");
                    kws.Add("Gateway Host");
                    kws.Add("Gateway Service");
                    kws.Add("Group");
                    kws.Add("Host");
                    kws.Add("Include Dual Table");
                    kws.Add("Initial Value Mode");
                    kws.Add("Language");
                    kws.Add("Limit Key Size");
                    kws.Add("Location");
                    kws.Add("Logfile");
                    kws.Add("Map To Int");
                    kws.Add("Map To Long Varchar");
                    kws.Add("Map To WVarchar");
                    kws.Add("Maximum Column Size");
                    kws.Add("Max Log File Size");
                    kws.Add("Max Rows");
                    kws.Add("Message Server");
                    kws.Add("Offline");
                    kws.Add("Other");
                    kws.Add("Pagesize");
                    kws.Add("Password");
                    kws.Add("Proxy Auth Scheme");
                    kws.Add("Proxy Auto Detect");
                    kws.Add("Proxy Password");
                    kws.Add("Proxy Port");
                    kws.Add("Proxy Server");
                    kws.Add("Proxy SSL Type");
                    kws.Add("Proxy User");
                    kws.Add("Pseudo Columns");
                    kws.Add("Query Cache");
                    kws.Add("Readonly");
                    kws.Add("Read Table Function");
                    kws.Add("RFC Url");
                    kws.Add("RTK");
                    kws.Add("SNC Lib Path");
                    kws.Add("SNC Mode");
                    kws.Add("SNC Name");
                    kws.Add("SNC Partner Name");
                    kws.Add("SNC Qop");
                    kws.Add("SSL Cert");
                    kws.Add("System Id");
                    kws.Add("System Number");
                    kws.Add("Tables");
                    kws.Add("Timeout");
                    kws.Add("Upper Case Identifiers");
                    kws.Add("User");
                    kws.Add("Use Unicode RFC");
                    kws.Add("Verbosity");
                    // ToArray copies the list, and the read-only wrapper keeps callers of Keys
                    // from adding or removing keywords.
                    this.keywords = new ReadOnlyCollection<string>(kws.ToArray());
                }

                return this.keywords;
            }
        }

        /// <summary>
        /// Matches the keyword against each display name in turn with the case-insensitive
        /// comparer. On a match it removes the base dictionary entry and, only if that succeeds,
        /// resets the backing field to the value Clear uses and returns true. A known keyword with
        /// no stored entry falls through to the final return false and leaves the field untouched.
        /// An unknown keyword returns false at once without calling base.Remove.
        /// </summary>
        public override bool Remove(string keyword)
        {
            // Example: after AutoCache = true, Remove("Auto Cache") matches here, base.Remove
            // succeeds, autoCache goes back to false and the call returns true. A second call
            // finds no entry and returns false.
            if (this.Comparer.Compare(keyword, "Auto Cache") == 0)
            {
                // base.Remove receives the caller's spelling of the keyword, not the canonical
                // display name compared above.
                if (base.Remove(keyword))
                {
                    this.autoCache = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Cache Connection") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.cacheConnection = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Cache Location") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.cacheLocation = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Cache Metadata") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.cacheMetadata = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Charset") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.charset = "DEFAULT";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Client") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.client = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Connection Type") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores "Classic", the same literal used by Clear and by the DefaultValue
                    // attribute; all three must change together.
                    this.connectionType = "Classic";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Destination") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.destination = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Endian Type") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.endianType = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Firewall Password") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.firewallPassword = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Firewall Port") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.firewallPort = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Firewall Server") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.firewallServer = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Firewall Type") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores "NONE", matching Clear. A mismatch would leave Remove and Clear
                    // producing different states for the same setting.
                    this.firewallType = "NONE";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Firewall User") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.firewallUser = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Gateway Host") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.gatewayHost = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Gateway Service") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.gatewayService = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Group") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.group = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Host") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.host = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Include Dual Table") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.includeDualTable = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Initial Value Mode") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.initialValueMode = "Null";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Language") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.language = "EN";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Limit Key Size") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.limitKeySize = "255";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Location") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.location = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Logfile") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.logFile = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Map To Int") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.mapToInt = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Map To Long Varchar") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.mapToLongVarchar = "-1";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Map To WVarchar") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores true, not false, matching Clear's value for this bool.
                    this.mapToWVarchar = true;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Maximum Column Size") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.maxColumnSize = "16000";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Max Log File Size") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.maxLogFileSize = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Max Rows") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.maxRows = "1000";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Message Server") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.messageServer = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Offline") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.offline = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Other") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.other = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Pagesize") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.pageSize = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Password") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.password = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy Auth Scheme") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.proxyAuthScheme = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy Auto Detect") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores true, matching Clear, because this bool's default is on.
                    this.proxyAutoDetect = true;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy Password") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.proxyPassword = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy Port") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.proxyPort = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy Server") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.proxyServer = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy SSL Type") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.proxySslType = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Proxy User") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.proxyUser = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Pseudo Columns") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.pseudoColumns = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Query Cache") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.queryCache = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Readonly") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.readOnly = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Read Table Function") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores "RFC_READ_TABLE", the same function name Clear assigns.
                    this.readTableFunction = "RFC_READ_TABLE";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "RFC Url") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.rfcUrl = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "RTK") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.rtk = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "SNC Lib Path") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.sncLibPath = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "SNC Mode") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.sncMode = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "SNC Name") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.sncName = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "SNC Partner Name") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.sncPartnerName = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "SNC Qop") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.sncQop = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "SSL Cert") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.sSLCert = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "System Id") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.systemId = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "System Number") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.systemNumber = "0";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Tables") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.tables = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Timeout") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores "60" as text, matching Clear and the DefaultValue attribute.
                    this.timeout = "60";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Upper Case Identifiers") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.uppercaseIdentifiers = false;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "User") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.user = "";
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Use Unicode RFC") == 0)
            {
                if (base.Remove(keyword))
                {
                    // Restores true, the third of the bools whose default is on.
                    this.useUnicodeRFC = true;
                    return true;
                }
            }
            else if (this.Comparer.Compare(keyword, "Verbosity") == 0)
            {
                if (base.Remove(keyword))
                {
                    this.verbosity = "1";
                    return true;
                }
            }
            else {
                // An unknown keyword returns false without touching the base dictionary, so
                // entries stored under any other name are not removed here.
                return false;
            }

            // Reached when a keyword matched but base.Remove found nothing to remove. The field is
            // left as it was.
            return false;
        }

        /// <summary>
        /// Builds the exception instead of throwing it, so both indexer accessors can write throw
        /// UnsupportedKeyword(keyword) and keep the throw visible where it happens. The template
        /// and the keyword are passed to StringFormatter.P, whose result becomes the
        /// ArgumentException message.
        /// </summary>
        private Exception UnsupportedKeyword(string keyword)
        {
            const string ErrorMessage = "Keyword not supported: '{0}'";
            return new ArgumentException(StringFormatter.P(ErrorMessage, new object[] { keyword }));
        }

        /// <summary>
        /// Writes through base[...] rather than this[...], so the value goes straight into the base
        /// dictionary without passing back through this class's indexer and TrySetValue.
        /// </summary>
        private void SetValue(string keyword, object value)
        {
            // Convert.ToString gives "True" or "False" for bools and the text itself for strings.
            // A null string becomes "", so the entry stays present with an empty value while the
            // backing field holds null.
            base[keyword] = Convert.ToString(value);
        }

        /// <summary>
        /// Returns the same dictionary on every call until Clear sets it to null, after which a
        /// fresh empty one is created. Its keys use the default case-sensitive comparison, unlike
        /// the typed keywords.
        /// </summary>
        internal Dictionary<string, string> GetExtraSettings()
        {
            if (this.extraSettings == null)
            {
                this.extraSettings = new Dictionary<string, string>();
            }

            return this.extraSettings;
        }

        /// <summary>
        /// Builds, once per instance, a list of lowercase names with no whitespace. It holds the
        /// fixed names from created, followed by names taken from the value that
        /// ProviderResources.e.d returns for "UndocumentedProperties".
        /// </summary>
        private List<string> UndocumentedProperties
        {
            get {
                if (this.undocumentedProperties == null)
                {
                    // created returns a new list on each call, so the configured names added below
                    // stay in this instance's list.
                    this.undocumentedProperties = created();
                    string configured = ProviderResources.e.d("UndocumentedProperties");
                    // A null or empty result leaves only the fixed names.
                    if (!(string.IsNullOrEmpty(configured)))
                    {
                        // StringUtil.H is given the text, true and a comma, and each item it
                        // yields is normalised before being added. No duplicate check is made, so
                        // a configured name already in the fixed list appears twice.
                        foreach (var item in StringUtil.H(configured, true, ","))
                        {
                            // Lower-cases the item and strips every whitespace run, so " Max Rows
                            // " and "max rows" both become "maxrows", the same form as the fixed
                            // names.
                            string preProcessed = Regex.Replace(item.ToLower(), "\\s+", string.Empty);
                            this.undocumentedProperties.Add(preProcessed);
                        }
                    }
                }

                return this.undocumentedProperties;
            }
        }

        /// <summary>
        /// Fixed set of 22 names, all lowercase with no spaces and in alphabetical order. It
        /// includes "timeout", which is also the normalised form of the Timeout keyword.
        /// </summary>
        private static List<string> created()
        {
            return new List<string>{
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
                    "timeout"
                };
        }
    }
}
