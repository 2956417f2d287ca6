/*
 * Declares the fifty settings of the builder. Each is a private backing field plus a public
 * property whose getter returns the field and whose setter writes the field, then records the same
 * value as text in the base dictionary under the spaced display name. That display name must match
 * the entry in Keys and the name Remove compares, and the DefaultValue attribute must match the
 * value Clear and Remove restore, since nothing ties them together at compile time. The attributes
 * describe the settings to designers and property grids: categories, names, descriptions, editors,
 * password masking and some candidate value lists. The setters read none of them, so any text is
 * stored as given.
 */
using System;
using System.ComponentModel;

namespace TorreDex
{
    public partial class OFXConnectionStringBuilder
    {
        #region AccountId Property
        /// <summary>
        /// Backing store returned by the getter. Clear and Remove reset it to the empty string
        /// directly, skipping the setter, and handle the base dictionary entry themselves.
        /// </summary>
        private string _AccountId;

        [Category("Authentication")]
        [DisplayName("Account Id")]
        [Description("The account number assigned to the account by the financial institution.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string AccountId
        {
            get { return _AccountId; }
            // The field is written first, and SetValue then records the same value under the key
            // Account Id, so setting 12345 makes ConnectionString contain Account Id=12345.
            set
            {
                _AccountId = value;
                this.SetValue("Account Id", value);
            }
        }
        #endregion
        

        #region AccountType Property
        /// <summary>
        /// Defaults to CHECKING after Clear, but that default reaches the connection string only
        /// once the setter runs, for example through this["Account Type"] or a parsed pair.
        /// </summary>
        private string _AccountType;

        /// <summary>
        /// The candidate values are not checked when setting; the setter stores any text, so
        /// savings in lower case or an unlisted type is kept exactly as given.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Account Type")]
        [Description("Indicates the type of bank account.")]
        [DefaultValue("CHECKING")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        [TypeConverter(typeof(OFXConnectionStringBuilderConverter))]
        [CandidateValue("CHECKING,SAVINGS,MONEYMARKET,LINEOFCREDIT")]
        public string AccountType
        {
            get { return _AccountType; }
            set
            {
                _AccountType = value;
                this.SetValue("Account Type", value);
            }
        }
        #endregion
        

        #region ApplicationId Property
        /// <summary>
        /// Empty by default; the text is neither trimmed nor validated on the way in or out.
        /// </summary>
        private string _ApplicationId;

        [Category("Authentication")]
        [DisplayName("Application Id")]
        [Description("OFX application identifier.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string ApplicationId
        {
            get { return _ApplicationId; }
            // Passing null leaves the field null while SetValue stores the empty string, because
            // Convert.ToString maps null that way, so the getter and the base dictionary then
            // differ.
            set
            {
                _ApplicationId = value;
                this.SetValue("Application Id", value);
            }
        }
        #endregion
        

        #region ApplicationVersion Property
        /// <summary>
        /// Empty default restored by Clear and Remove; the version text is not checked or parsed.
        /// </summary>
        private string _ApplicationVersion;

        [Category("Authentication")]
        [DisplayName("Application Version")]
        [Description("OFX application version string.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string ApplicationVersion
        {
            get { return _ApplicationVersion; }
            set
            {
                _ApplicationVersion = value;
                this.SetValue("Application Version", value);
            }
        }
        #endregion
        

        #region AutoCache Property
        /// <summary>
        /// The field is a bool but SetValue stores its text form, so setting true makes the
        /// connection string read Auto Cache=True while TryGetValue returns true as a bool.
        /// </summary>
        private bool _AutoCache;

        [Category("Caching")]
        [DisplayName("Auto Cache")]
        [Description("The AutoCache property controls automatic caching of data.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache
        {
            get { return _AutoCache; }
            set
            {
                _AutoCache = value;
                this.SetValue("Auto Cache", value);
            }
        }
        #endregion
        

        #region BankId Property
        /// <summary>
        /// Text identifier with an empty default; leading zeros survive because the value is never
        /// parsed as a number.
        /// </summary>
        private string _BankId;

        [Category("Authentication")]
        [DisplayName("Bank Id")]
        [Description("Number that identifies the bank.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string BankId
        {
            get { return _BankId; }
            set
            {
                _BankId = value;
                this.SetValue("Bank Id", value);
            }
        }
        #endregion
        

        #region BrokerId Property
        /// <summary>
        /// Empty default; Remove resets it only if the base dictionary held Broker Id.
        /// </summary>
        private string _BrokerId;

        [Category("Authentication")]
        [DisplayName("Broker Id")]
        [Description("Unique broker identifier of the financial institution.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string BrokerId
        {
            get { return _BrokerId; }
            set
            {
                _BrokerId = value;
                this.SetValue("Broker Id", value);
            }
        }
        #endregion
        

        #region CacheConnection Property
        /// <summary>
        /// Holds a whole inner connection string as one value. When it contains semicolons, the
        /// base builder quotes it on output so the outer string still splits into the right pairs.
        /// </summary>
        private string _CacheConnection;

        [Category("Caching")]
        [DisplayName("Cache Connection")]
        [Description("The connection string for the cache database.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection
        {
            get { return _CacheConnection; }
            set
            {
                _CacheConnection = value;
                // For any non-null string, SetValue stores the text unchanged, so the nested
                // string is kept exactly as given.
                this.SetValue("Cache Connection", value);
            }
        }
        #endregion
        

        #region CacheLocation Property
        /// <summary>
        /// A path kept as plain text; nothing here checks that it exists.
        /// </summary>
        private string _CacheLocation;

        [Category("Caching")]
        [DisplayName("Cache Location")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheLocation
        {
            get { return _CacheLocation; }
            set
            {
                _CacheLocation = value;
                this.SetValue("Cache Location", value);
            }
        }
        #endregion
        

        #region CacheMetadata Property
        /// <summary>
        /// Set directly, only a bool can be assigned; through TrySetValue the value passes
        /// Convert.ToBoolean, so text must be true or false.
        /// </summary>
        private bool _CacheMetadata;

        [Category("Caching")]
        [DisplayName("Cache Metadata")]
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheMetadata
        {
            get { return _CacheMetadata; }
            set
            {
                _CacheMetadata = value;
                this.SetValue("Cache Metadata", value);
            }
        }
        #endregion
        

        #region CCNumber Property
        /// <summary>
        /// Stored as text, so separators and leading zeros are kept; nothing here checks digits or
        /// length.
        /// </summary>
        private string _CCNumber;

        [Category("Authentication")]
        [DisplayName("CC Number")]
        [Description("Credit card number.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string CCNumber
        {
            get { return _CCNumber; }
            set
            {
                _CCNumber = value;
                this.SetValue("CC Number", value);
            }
        }
        #endregion
        

        #region ClientUID Property
        /// <summary>
        /// Empty by default and never generated here; whatever the caller supplies is stored as is.
        /// </summary>
        private string _ClientUID;

        [Category("Authentication")]
        [DisplayName("Client UID")]
        [Description("Unique ID identifying OFX Client.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string ClientUID
        {
            get { return _ClientUID; }
            set
            {
                _ClientUID = value;
                this.SetValue("Client UID", value);
            }
        }
        #endregion
        

        #region FIId Property
        /// <summary>
        /// Empty default restored by Clear and by Remove("FI Id"); the indexer also accepts fiid
        /// without the space.
        /// </summary>
        private string _FIId;

        [Category("Authentication")]
        [DisplayName("FI Id")]
        [Description("Financial institution identifier.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string FIId
        {
            get { return _FIId; }
            set
            {
                _FIId = value;
                this.SetValue("FI Id", value);
            }
        }
        #endregion
        

        #region FIOrganizationName Property
        /// <summary>
        /// Plain text with an empty default, written to the base dictionary under FI Organization
        /// Name.
        /// </summary>
        private string _FIOrganizationName;

        [Category("Authentication")]
        [DisplayName("FI Organization Name")]
        [Description("Financial institution organization name.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string FIOrganizationName
        {
            get { return _FIOrganizationName; }
            set
            {
                _FIOrganizationName = value;
                this.SetValue("FI Organization Name", value);
            }
        }
        #endregion
        

        #region FirewallPassword Property
        /// <summary>
        /// PasswordPropertyText affects only display in a property grid; the value is still stored
        /// as given in the base dictionary and appears in ConnectionString.
        /// </summary>
        private string _FirewallPassword;

        [Category("Firewall")]
        [DisplayName("Firewall Password")]
        [Description("A password, if authentication is required to connect through a firewall.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string FirewallPassword
        {
            get { return _FirewallPassword; }
            set
            {
                _FirewallPassword = value;
                this.SetValue("Firewall Password", value);
            }
        }
        #endregion
        

        #region FirewallPort Property
        /// <summary>
        /// Port held as a string with an empty default; no numeric parsing or range check happens,
        /// so both 8080 and abc are stored.
        /// </summary>
        private string _FirewallPort;

        [Category("Firewall")]
        [DisplayName("Firewall Port")]
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPort
        {
            get { return _FirewallPort; }
            set
            {
                _FirewallPort = value;
                this.SetValue("Firewall Port", value);
            }
        }
        #endregion
        

        #region FirewallServer Property
        /// <summary>
        /// Empty by default; a name or an address is accepted as any text.
        /// </summary>
        private string _FirewallServer;

        [Category("Firewall")]
        [DisplayName("Firewall Server")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallServer
        {
            get { return _FirewallServer; }
            set
            {
                _FirewallServer = value;
                this.SetValue("Firewall Server", value);
            }
        }
        #endregion
        

        #region FirewallType Property
        /// <summary>
        /// NONE is the default set by Clear and Remove, matching the DefaultValue attribute. The
        /// setter still accepts text outside NONE, TUNNEL, SOCKS4 and SOCKS5.
        /// </summary>
        private string _FirewallType;

        [Category("Firewall")]
        [DisplayName("Firewall Type")]
        [Description("The type of firewall to connect through.")]
        [DefaultValue("NONE")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(OFXConnectionStringBuilderConverter))]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType
        {
            get { return _FirewallType; }
            set
            {
                _FirewallType = value;
                this.SetValue("Firewall Type", value);
            }
        }
        #endregion
        

        #region FirewallUser Property
        /// <summary>
        /// Empty by default and stored under Firewall User.
        /// </summary>
        private string _FirewallUser;

        [Category("Firewall")]
        [DisplayName("Firewall User")]
        [Description("The user name to authenticate with the firewall.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallUser
        {
            get { return _FirewallUser; }
            set
            {
                _FirewallUser = value;
                this.SetValue("Firewall User", value);
            }
        }
        #endregion
        

        #region FIUrl Property
        /// <summary>
        /// A URL kept as plain text; no format check happens here.
        /// </summary>
        private string _FIUrl;

        [Category("Authentication")]
        [DisplayName("FI Url")]
        [Description("URL of the financial institution.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string FIUrl
        {
            get { return _FIUrl; }
            set
            {
                _FIUrl = value;
                this.SetValue("FI Url", value);
            }
        }
        #endregion
        

        #region IncludeDualTable Property
        /// <summary>
        /// Through the indexer, TrySetValue converts text with Convert.ToBoolean, so True, false or
        /// TRUE work while 1 throws FormatException.
        /// </summary>
        private bool _IncludeDualTable;

        [Category("")]
        [DisplayName("Include Dual Table")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable
        {
            get { return _IncludeDualTable; }
            set
            {
                _IncludeDualTable = value;
                this.SetValue("Include Dual Table", value);
            }
        }
        #endregion
        

        #region LimitKeySize Property
        /// <summary>
        /// Numeric limit held as a string. Clear and Remove restore the text 255, and the setter
        /// accepts any text, including non-numbers.
        /// </summary>
        private string _LimitKeySize;

        [Category("")]
        [DisplayName("Limit Key Size")]
        [Description("The maximum length of a primary key column.")]
        [DefaultValue("255")]
        [RefreshProperties(RefreshProperties.All)]
        public string LimitKeySize
        {
            get { return _LimitKeySize; }
            set
            {
                _LimitKeySize = value;
                this.SetValue("Limit Key Size", value);
            }
        }
        #endregion
        

        #region Location Property
        /// <summary>
        /// The editor attribute only chooses a folder picker for property grids; the setter stores
        /// whatever path text it receives.
        /// </summary>
        private string _Location;

        [Category("Schema")]
        [DisplayName("Location")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        public string Location
        {
            get { return _Location; }
            set
            {
                _Location = value;
                this.SetValue("Location", value);
            }
        }
        #endregion
        

        #region Logfile Property
        /// <summary>
        /// Path text with an empty default; the file picker editor plays no part when the value
        /// comes from a connection string.
        /// </summary>
        private string _Logfile;

        [Category("Logging")]
        [DisplayName("Logfile")]
        [Description("A path to the log file.")]
        [DefaultValue("")]
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Logfile
        {
            get { return _Logfile; }
            set
            {
                _Logfile = value;
                this.SetValue("Logfile", value);
            }
        }
        #endregion
        

        #region MapToInt Property
        /// <summary>
        /// Defaults to false; SetValue records False or True as text when it is assigned.
        /// </summary>
        private bool _MapToInt;

        [Category("")]
        [DisplayName("Map To Int")]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToInt
        {
            get { return _MapToInt; }
            set
            {
                _MapToInt = value;
                this.SetValue("Map To Int", value);
            }
        }
        #endregion
        

        #region MapToLongVarchar Property
        /// <summary>
        /// The default is the text -1, restored by Clear and Remove; it is never parsed here.
        /// </summary>
        private string _MapToLongVarchar;

        [Category("")]
        [DisplayName("Map To Long Varchar")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [DefaultValue("-1")]
        [RefreshProperties(RefreshProperties.All)]
        public string MapToLongVarchar
        {
            get { return _MapToLongVarchar; }
            set
            {
                _MapToLongVarchar = value;
                this.SetValue("Map To Long Varchar", value);
            }
        }
        #endregion
        

        #region MapToWVarchar Property
        /// <summary>
        /// One of two settings that default to true. Clear and Remove set it back to true, so only
        /// an explicit false sets it false.
        /// </summary>
        private bool _MapToWVarchar;

        [Category("")]
        [DisplayName("Map To WVarchar")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToWVarchar
        {
            get { return _MapToWVarchar; }
            set
            {
                _MapToWVarchar = value;
                this.SetValue("Map To WVarchar", value);
            }
        }
        #endregion
        

        #region MaximumColumnSize Property
        /// <summary>
        /// Default text 16000, which Clear, Remove and the DefaultValue attribute each repeat
        /// separately.
        /// </summary>
        private string _MaximumColumnSize;

        [Category("")]
        [DisplayName("Maximum Column Size")]
        [Description("The maximum column size.")]
        [DefaultValue("16000")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaximumColumnSize
        {
            get { return _MaximumColumnSize; }
            set
            {
                _MaximumColumnSize = value;
                this.SetValue("Maximum Column Size", value);
            }
        }
        #endregion
        

        #region MaxLogFileSize Property
        /// <summary>
        /// Free text such as 10MB; the setter neither parses the unit nor checks the size.
        /// </summary>
        private string _MaxLogFileSize;

        [Category("Logging")]
        [DisplayName("Max Log File Size")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize
        {
            get { return _MaxLogFileSize; }
            set
            {
                _MaxLogFileSize = value;
                this.SetValue("Max Log File Size", value);
            }
        }
        #endregion
        

        #region Offline Property
        /// <summary>
        /// The only setting GetDefaultConnectionString reads, so its current value is the one an
        /// empty ConnectionString assignment keeps.
        /// </summary>
        private bool _Offline;

        [Category("Caching")]
        [DisplayName("Offline")]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Offline
        {
            get { return _Offline; }
            set
            {
                _Offline = value;
                this.SetValue("Offline", value);
            }
        }
        #endregion
        

        #region OFXPassword Property
        /// <summary>
        /// Masked in a property grid by PasswordPropertyText, but kept as plain text in the field
        /// and in the base dictionary under OFX Password.
        /// </summary>
        private string _OFXPassword;

        [Category("Authentication")]
        [DisplayName("OFX Password")]
        [Description("The password used to connect to the OFX server.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        [PasswordPropertyText(true)]
        public string OFXPassword
        {
            get { return _OFXPassword; }
            set
            {
                _OFXPassword = value;
                this.SetValue("OFX Password", value);
            }
        }
        #endregion
        

        #region OFXUser Property
        /// <summary>
        /// Named by the class's DefaultProperty attribute, so a property grid selects it first;
        /// empty by default.
        /// </summary>
        private string _OFXUser;

        [Category("Authentication")]
        [DisplayName("OFX User")]
        [Description("The username used to connect to the OFX server.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        public string OFXUser
        {
            get { return _OFXUser; }
            set
            {
                _OFXUser = value;
                this.SetValue("OFX User", value);
            }
        }
        #endregion
        

        #region OFXVersion Property
        /// <summary>
        /// Default text 102; the listed versions are not enforced by the setter, so any version
        /// text is stored.
        /// </summary>
        private string _OFXVersion;

        [Category("Authentication")]
        [DisplayName("OFX Version")]
        [Description("OFX API version used for all requests to the financial institution server.")]
        [DefaultValue("102")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable()]
        [TypeConverter(typeof(OFXConnectionStringBuilderConverter))]
        [CandidateValue("102,103,200,201,203,210,211")]
        public string OFXVersion
        {
            get { return _OFXVersion; }
            set
            {
                _OFXVersion = value;
                this.SetValue("OFX Version", value);
            }
        }
        #endregion
        

        #region Other Property
        /// <summary>
        /// A single value; if it contains a semicolon, the base builder quotes it when writing
        /// ConnectionString.
        /// </summary>
        private string _Other;

        [Category("")]
        [DisplayName("Other")]
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other
        {
            get { return _Other; }
            set
            {
                _Other = value;
                this.SetValue("Other", value);
            }
        }
        #endregion
        

        #region ProxyAuthScheme Property
        /// <summary>
        /// The field default is the empty string, and the setter does not substitute any scheme
        /// when it is left empty.
        /// </summary>
        private string _ProxyAuthScheme;

        [Category("Proxy")]
        [DisplayName("Proxy Auth Scheme")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(OFXConnectionStringBuilderConverter))]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        public string ProxyAuthScheme
        {
            get { return _ProxyAuthScheme; }
            set
            {
                _ProxyAuthScheme = value;
                this.SetValue("Proxy Auth Scheme", value);
            }
        }
        #endregion
        

        #region ProxyAutoDetect Property
        /// <summary>
        /// Defaults to true, so removing the key or calling Clear leaves it true rather than false.
        /// </summary>
        private bool _ProxyAutoDetect;

        [Category("Proxy")]
        [DisplayName("Proxy Auto Detect")]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect
        {
            get { return _ProxyAutoDetect; }
            set
            {
                _ProxyAutoDetect = value;
                this.SetValue("Proxy Auto Detect", value);
            }
        }
        #endregion
        

        #region ProxyPassword Property
        /// <summary>
        /// PasswordPropertyText masks it only in a property grid; the text is still written to the
        /// connection string.
        /// </summary>
        private string _ProxyPassword;

        [Category("Proxy")]
        [DisplayName("Proxy Password")]
        [Description("A password, if authenticating with a proxy server.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string ProxyPassword
        {
            get { return _ProxyPassword; }
            set
            {
                _ProxyPassword = value;
                this.SetValue("Proxy Password", value);
            }
        }
        #endregion
        

        #region ProxyPort Property
        /// <summary>
        /// Port as a string, empty by default; the setter does not fill in a number when it is
        /// empty.
        /// </summary>
        private string _ProxyPort;

        [Category("Proxy")]
        [DisplayName("Proxy Port")]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPort
        {
            get { return _ProxyPort; }
            set
            {
                _ProxyPort = value;
                this.SetValue("Proxy Port", value);
            }
        }
        #endregion
        

        #region ProxyServer Property
        /// <summary>
        /// Empty by default; any host text is accepted.
        /// </summary>
        private string _ProxyServer;

        [Category("Proxy")]
        [DisplayName("Proxy Server")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyServer
        {
            get { return _ProxyServer; }
            set
            {
                _ProxyServer = value;
                this.SetValue("Proxy Server", value);
            }
        }
        #endregion
        

        #region ProxySSLType Property
        /// <summary>
        /// Empty default restored by Clear and Remove; values outside AUTO, ALWAYS, NEVER and
        /// TUNNEL are still accepted.
        /// </summary>
        private string _ProxySSLType;

        [Category("Proxy")]
        [DisplayName("Proxy SSL Type")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(OFXConnectionStringBuilderConverter))]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySSLType
        {
            get { return _ProxySSLType; }
            set
            {
                _ProxySSLType = value;
                this.SetValue("Proxy SSL Type", value);
            }
        }
        #endregion
        

        #region ProxyUser Property
        /// <summary>
        /// Stored under Proxy User with an empty default.
        /// </summary>
        private string _ProxyUser;

        [Category("Proxy")]
        [DisplayName("Proxy User")]
        [Description("A user name, if authentication is to be used for the proxy.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
            get { return _ProxyUser; }
            set
            {
                _ProxyUser = value;
                this.SetValue("Proxy User", value);
            }
        }
        #endregion
        

        #region PseudoColumns Property
        /// <summary>
        /// Handled as a string, not a bool, so TrySetValue uses Convert.ToString and any text is
        /// accepted.
        /// </summary>
        private string _PseudoColumns;

        [Category("")]
        [DisplayName("Pseudo Columns")]
        [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string PseudoColumns
        {
            get { return _PseudoColumns; }
            set
            {
                _PseudoColumns = value;
                this.SetValue("Pseudo Columns", value);
            }
        }
        #endregion
        

        #region QueryCache Property
        /// <summary>
        /// A duration in seconds held as text; empty by default and not parsed here.
        /// </summary>
        private string _QueryCache;

        [Category("Caching")]
        [DisplayName("Query Cache")]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string QueryCache
        {
            get { return _QueryCache; }
            set
            {
                _QueryCache = value;
                this.SetValue("Query Cache", value);
            }
        }
        #endregion
        

        #region Readonly Property
        /// <summary>
        /// Boolean with a false default; TrySetValue converts text through Convert.ToBoolean.
        /// </summary>
        private bool _Readonly;

        [Category("")]
        [DisplayName("Readonly")]
        [Description("You can use this property to enforce read-only access to OFX from the provider.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly
        {
            get { return _Readonly; }
            set
            {
                _Readonly = value;
                this.SetValue("Readonly", value);
            }
        }
        #endregion
        

        #region RTK Property
        /// <summary>
        /// Plain text with an empty default.
        /// </summary>
        private string _RTK;

        [Category("")]
        [DisplayName("RTK")]
        [Description("The runtime key used for licensing.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string RTK
        {
            get { return _RTK; }
            set
            {
                _RTK = value;
                this.SetValue("RTK", value);
            }
        }
        #endregion
        

        #region SSLCert Property
        /// <summary>
        /// The multiline editor allows line breaks, which are stored as part of the single text
        /// value.
        /// </summary>
        private string _SSLCert;

        [Category("")]
        [DisplayName("SSL Cert")]
        [Description("The certificate to be accepted from the server when connecting using SSL.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SSLCert
        {
            get { return _SSLCert; }
            set
            {
                _SSLCert = value;
                this.SetValue("SSL Cert", value);
            }
        }
        #endregion
        

        #region Tables Property
        /// <summary>
        /// Kept as one string. The comma list is not split here, and commas do not separate pairs
        /// in a connection string, so the whole list stays one value.
        /// </summary>
        private string _Tables;

        [Category("Schema")]
        [DisplayName("Tables")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Tables
        {
            get { return _Tables; }
            set
            {
                _Tables = value;
                this.SetValue("Tables", value);
            }
        }
        #endregion
        

        #region Timeout Property
        /// <summary>
        /// Default text 60. Its keyword timeout also appears in the built-in undocumented list, but
        /// TrySetValue matches this property first.
        /// </summary>
        private string _Timeout;

        [Category("")]
        [DisplayName("Timeout")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DefaultValue("60")]
        [RefreshProperties(RefreshProperties.All)]
        public string Timeout
        {
            get { return _Timeout; }
            set
            {
                _Timeout = value;
                this.SetValue("Timeout", value);
            }
        }
        #endregion
        

        #region UpperCaseIdentifiers Property
        /// <summary>
        /// False by default; setting it writes Upper Case Identifiers=True or False to the base
        /// dictionary.
        /// </summary>
        private bool _UpperCaseIdentifiers;

        [Category("")]
        [DisplayName("Upper Case Identifiers")]
        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool UpperCaseIdentifiers
        {
            get { return _UpperCaseIdentifiers; }
            set
            {
                _UpperCaseIdentifiers = value;
                this.SetValue("Upper Case Identifiers", value);
            }
        }
        #endregion
        

        #region Verbosity Property
        /// <summary>
        /// Default text 1, restored by Clear and Remove; levels are not validated here.
        /// </summary>
        private string _Verbosity;

        [Category("Logging")]
        [DisplayName("Verbosity")]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        public string Verbosity
        {
            get { return _Verbosity; }
            set
            {
                _Verbosity = value;
                this.SetValue("Verbosity", value);
            }
        }
        #endregion
        
    }
}
