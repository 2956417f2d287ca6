using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Data.SqlClient;
using ue240u;

namespace ZenraRa
{
    /// <summary>
    /// Manages connection parameters for the EpicorERP Connection.
    /// </summary>
    /// <remarks>
    /// <para><see cref="EpicorERPConnectionStringBuilder"/> provides strong typing of connection string parameters.</para>
    /// <para><see cref="EpicorERPConnectionStringBuilder"/> properties can be read and written to using the
    /// property name, or through the indexer using the connection parameter's name.
    /// </para>
    /// <para>Finally, note that the properties of <see cref="EpicorERPConnectionStringBuilder"/>
    /// are case-insensitive.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(EpicorERPConnectionStringBuilderPropertySorter))]
    [DefaultProperty("AuthScheme")]
    public class EpicorERPConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Matches any run of whitespace. Keys are stripped of it and lower-cased, so "Auth
        /// Scheme", "AuthScheme" and "AUTH  SCHEME" all become "authscheme".
        /// </summary>
        private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\s+");     

        private EpicorERPPropertyManager _platPropertyManager;

        private Dictionary<string, string> _undocumentedProperties;

        private ZenraRa.UserInputProperties _userInputProperties;

        private List<string> _providerUndocumentedPropertyList;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EpicorERPConnectionStringBuilder"/> class, and sets the
        /// ConnectionString to an empty string.
        /// </summary>
        public EpicorERPConnectionStringBuilder()
            : this("")
        {
        }

        /// <summary>
        /// Filled once, on the first read of Keys, from whichever property manager is current at
        /// that moment.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;

        private System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;

        /// <summary>
        ///  Initializes a new instance of the <see cref="EpicorERPConnectionStringBuilder"/> class.
        /// </summary>
        /// <param name="connString">The initial connection string used to connect by this instance.</param>
        public EpicorERPConnectionStringBuilder(string connString) 
        {
            // Goes through the ConnectionString setter rather than the base class, so the platform
            // is chosen and the entries are normalized even for the initial string.
            ConnectionString = connString;
        }

        ///<summary>Gets the internal PropertyManager for the EpicorERPConnectionStringBuilder.</summary>
        ///<value>An EpicorERPPropertyManager containing connection information.</value>
        [Browsable(false)]
        internal ZenraRa.EpicorERPPropertyManager PropertyManagerInternal
        {
            get
            {
                // The manager is created lazily for the default platform when no connection string
                // has picked one. The setter replaces it whenever a non-empty string is assigned.
                if (_platPropertyManager == null)
                {
                    _platPropertyManager = EpicorERPPropertyManager.GetPropertyManager(null);
                }
                return _platPropertyManager;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ConnectionString as built by this instance of the <see cref="EpicorERPConnectionStringBuilder"/> class.
        /// </summary>
        /// <value>The ConnectionString used by this instance.</value>
        public new string ConnectionString
        {
            get
            {
                // Rebuilds the string from the typed keys rather than returning the base text.
                // Only keys that ShouldSerialize reports as set are written, under lower-cased
                // names.
                ConnectionStringWriter _base = new ConnectionStringWriter();
                foreach (string key in Keys)
                {
                    string pname = key.ToLowerInvariant();
                    object val;
                    if (ShouldSerialize(pname) && TryGetValue(pname, out val))
                    {
                        // Values are formatted with the invariant culture, so numbers and booleans
                        // read back the same on any machine.
                        _base.Append(pname, this[pname] == null ? null : System.Convert.ToString(this[pname], System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // Undocumented settings come after the typed ones, in the fixed order of the
                // provider list. They are written only if a value was stored for them.
                foreach (string pname in ProviderUndocumentedPropertyList)
                {
                    if (UndocumentedProperties.ContainsKey(pname.ToLowerInvariant()))
                    {
                        _base.Append(pname.ToLowerInvariant(), UndocumentedProperties[pname.ToLowerInvariant()]);
                    }
                }
                return _base.Build();
            }
            set
            {
                // A null or empty string goes straight to the base class and keeps the current
                // property manager and its values.
                if (string.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                }
                else
                {
                    // The manager is swapped before parsing, so the values held by the previous
                    // manager no longer show through the typed properties. The platform comes from
                    // the EvdeFenApp entry, or "odbc" when that entry is absent.
                    _platPropertyManager = EpicorERPPropertyManager.GetPropertyManager(GetPlatform(value));
                    ConnectionStringParser parser = new ConnectionStringParser(value);
                    ConnectionStringWriter _base = new ConnectionStringWriter();
                    ConnectionStringEntry entry;
                    // Each parsed entry is written back out so the base class receives the text in
                    // the writer's format, not the caller's raw text.
                    while ((entry = parser.ReadNext()) != null) 
                    {                        
                        _base.Append(entry.Key, entry.Value);
                    }
                    base.ConnectionString = _base.Build();
                }
            }
        }

        /// <summary>
        /// Optional, some services may require ApiKey to get data.
        /// </summary>
        /// <value>Optional, some services may require ApiKey to get data.</value>
        [Category("Connection")]
        [Description("Optional, some services may require ApiKey to get data.")]
        [DefaultValue("")]
        [DisplayName("Api Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string ApiKey
        {
            get
            {
                return PropertyManagerInternal.ApiKey;
            }
            set 
            { 
                // Every typed setter follows this order: the manager first, then SetValue. The
                // manager holds the typed value the getter returns, and SetValue keeps the base
                // dictionary and the user-input record in step under the display name.
                PropertyManagerInternal.ApiKey = value;
                SetValue("Api Key", value);
            }
        }

        /// <summary>
        /// Specify the version of Epicor Kinetic API.
        /// </summary>
        /// <value>Specify the version of Epicor Kinetic API.</value>
        [Category("Connection")]
        [TypeConverter(typeof(EpicorERPConnectionStringBuilderConverter))]
        [DisplayName("Api Version")]
        [Description("Specify the version of Epicor Kinetic API.")]
        [DefaultValue("v1")]
        [CandidateValue("v1,v2")]
        [RefreshProperties(RefreshProperties.All)]
        public string ApiVersion
        {
            get
            {
                return PropertyManagerInternal.ApiVersion;
            }
            set 
            { 
                PropertyManagerInternal.ApiVersion = value;
                SetValue("Api Version", value);
            }
        }

        /// <summary>
        /// The type of authentication to use when connecting to Epicor Kinetic.
        /// </summary>
        /// <value>The type of authentication to use when connecting to Epicor Kinetic.</value>
        [Category("Authentication")]
        [TypeConverter(typeof(EpicorERPConnectionStringBuilderConverter))]
        [DisplayName("Auth Scheme")]
        [Description("The type of authentication to use when connecting to Epicor Kinetic.")]
        [DefaultValue("Basic")]
        [CandidateValue("Basic,AzureADOpenID")]
        [RefreshProperties(RefreshProperties.All)]
        public string AuthScheme
        {
            get
            {
                return PropertyManagerInternal.AuthScheme;
            }
            set 
            { 
                PropertyManagerInternal.AuthScheme = value;
                SetValue("Auth Scheme", value);
            }
        }

        /// <summary>
        /// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
        /// </summary>
        /// <value>Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.</value>
        [Category("Caching")]
        [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [DefaultValue(false)]
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache
        {
            get
            {
                return PropertyManagerInternal.AutoCache;
            }
            set 
            {
                PropertyManagerInternal.AutoCache = value;
                SetValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// Identifies the Epicor Kinetic tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).
        /// </summary>
        /// <value>Identifies the Epicor Kinetic tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).</value>
        [Category("Azure Authentication")]
        [Description("Identifies the Epicor Kinetic tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
        [DefaultValue("")]
        [DisplayName("Azure Tenant")]
        [MyBrowsable, RefreshProperties(RefreshProperties.All)]
        public string AzureTenant
        {
            get
            {
                return PropertyManagerInternal.AzureTenant;
            }
            set 
            { 
                PropertyManagerInternal.AzureTenant = value;
                SetValue("Azure Tenant", value);
            }
        }

        /// <summary>
        /// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
        /// </summary>
        /// <value>Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.</value>
        [Category("")]
        [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
        [DefaultValue(0)]
        [DisplayName("Batch Size")]
        [RefreshProperties(RefreshProperties.All)]
        public int BatchSize
        {
            get
            {
                return PropertyManagerInternal.BatchSize;
            }
            set 
            { 
                // 0 means the whole batch goes in one request, so 0 must not be treated as "unset"
                // when this value is read.
                PropertyManagerInternal.BatchSize = value;
                SetValue("Batch Size", value);
            }
        }

        /// <summary>
        /// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
        /// </summary>
        /// <value>Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .</value>
        [Category("Schema")]
        [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [DefaultValue("")]
        [DisplayName("Browsable Schemas")]
        [RefreshProperties(RefreshProperties.All)]
        public string BrowsableSchemas
        {
            get
            {
                return PropertyManagerInternal.BrowsableSchemas;
            }
            set 
            { 
                PropertyManagerInternal.BrowsableSchemas = value;
                SetValue("Browsable Schemas", value);
            }
        }

        /// <summary>
        /// The connection string for the specified cache database.
        /// </summary>
        /// <value>The connection string for the specified cache database.</value>
        [Category("Caching")]
        [Description("The connection string for the specified cache database.")]
        [DefaultValue("")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection
        {
            get
            {
                return PropertyManagerInternal.CacheConnection;
            }
            set 
            { 
                PropertyManagerInternal.CacheConnection = value;
                SetValue("Cache Connection", value);
            }
        }

        /// <summary>
        /// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
        /// </summary>
        /// <value>The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.</value>
        [Category("Caching")]
        [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        [DefaultValue("")]
        [DisplayName("Cache Driver")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheDriver
        {
            get
            {
                return PropertyManagerInternal.CacheDriver;
            }
            set 
            { 
                PropertyManagerInternal.CacheDriver = value;
                SetValue("Cache Driver", value);
            }
        }

        /// <summary>
        /// Specifies the path to the cache when caching to a file.
        /// </summary>
        /// <value>Specifies the path to the cache when caching to a file.</value>
        [Category("Caching")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DefaultValue("%APPDATA%\\EvdeFen\\EpicorERP Data Provider")]
        [Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Cache Location")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheLocation
        {
            get
            {
                return PropertyManagerInternal.CacheLocation;
            }
            set 
            { 
                PropertyManagerInternal.CacheLocation = value;
                SetValue("Cache Location", value);
            }
        }

        /// <summary>
        /// Determines whether the provider caches table metadata to a file-based cache database.
        /// </summary>
        /// <value>Determines whether the provider caches table metadata to a file-based cache database.</value>
        [Category("Caching")]
        [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        [DefaultValue(false)]
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheMetadata
        {
            get
            {
                return PropertyManagerInternal.CacheMetadata;
            }
            set 
            { 
                PropertyManagerInternal.CacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
        }

        /// <summary>
        /// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
        /// </summary>
        /// <value>The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.</value>
        [Category("Caching")]
        [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
        [DefaultValue("")]
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheProvider
        {
            get
            {
                return PropertyManagerInternal.CacheProvider;
            }
            set 
            { 
                PropertyManagerInternal.CacheProvider = value;
                SetValue("Cache Provider", value);
            }
        }

        /// <summary>
        /// The tolerance, in seconds, for stale data in the specified cache database.
        /// </summary>
        /// <value>The tolerance, in seconds, for stale data in the specified cache database.</value>
        [Category("Caching")]
        [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        [DefaultValue(600)]
        [DisplayName("Cache Tolerance")]
        [RefreshProperties(RefreshProperties.All)]
        public int CacheTolerance
        {
            get
            {
                return PropertyManagerInternal.CacheTolerance;
            }
            set 
            { 
                PropertyManagerInternal.CacheTolerance = value;
                SetValue("Cache Tolerance", value);
            }
        }

        /// <summary>
        /// The URL users return to after authenticating to Epicor Kinetic via OAuth.
        /// </summary>
        /// <value>The URL users return to after authenticating to Epicor Kinetic via OAuth.</value>
        [Category("OAuth")]
        [Description("The URL users return to after authenticating to Epicor Kinetic via OAuth.")]
        [DefaultValue("")]
        [DisplayName("Callback URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string CallbackURL
        {
            get
            {
                return PropertyManagerInternal.CallbackURL;
            }
            set 
            { 
                PropertyManagerInternal.CallbackURL = value;
                SetValue("Callback URL", value);
            }
        }

        /// <summary>
        /// Name of the company you want to retrieve data from. This is required if you have set API Version to v2.
        /// </summary>
        /// <value>Name of the company you want to retrieve data from. This is required if you have set API Version to v2.</value>
        [Category("Connection")]
        [Description("Name of the company you want to retrieve data from. This is required if you have set API Version to v2.")]
        [DefaultValue("")]
        [DisplayName("Company")]
        [RefreshProperties(RefreshProperties.All)]
        public string Company
        {
            get
            {
                return PropertyManagerInternal.Company;
            }
            set 
            { 
                PropertyManagerInternal.Company = value;
                SetValue("Company", value);
            }
        }

        /// <summary>
        /// This property is used for the Oracle Database Gateway for ODBC.
        /// </summary>
        /// <value>This property is used for the Oracle Database Gateway for ODBC.</value>
        [Category("")]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        [DefaultValue("")]
        [DisplayName("Default Domain")]
        [RefreshProperties(RefreshProperties.All)]
        public string DefaultDomain
        {
            get
            {
                return PropertyManagerInternal.DefaultDomain;
            }
            set 
            { 
                PropertyManagerInternal.DefaultDomain = value;
                SetValue("Default Domain", value);
            }
        }

        /// <summary>
        /// Whether to detect the foreign keys in ODBC.
        /// </summary>
        /// <value>Whether to detect the foreign keys in ODBC.</value>
        [Category("")]
        [Description("Whether to detect the foreign keys in ODBC.")]
        [DefaultValue(false)]
        [DisplayName("Enable Foreign Key Detection")]
        [RefreshProperties(RefreshProperties.All)]
        public bool EnableForeignKeyDetection
        {
            get
            {
                return PropertyManagerInternal.EnableForeignKeyDetection;
            }
            set 
            {
                PropertyManagerInternal.EnableForeignKeyDetection = value;
                SetValue("Enable Foreign Key Detection", value);
            }
        }

        /// <summary>
        /// The name of the installed ERP application.
        /// </summary>
        /// <value>The name of the installed ERP application.</value>
        [Category("Authentication")]
        [Description("The name of the installed ERP application.")]
        [DefaultValue("")]
        [DisplayName("ERP Instance")]
        [MyBrowsable, RefreshProperties(RefreshProperties.All)]
        public string ERPInstance
        {
            get
            {
                return PropertyManagerInternal.ERPInstance;
            }
            set 
            { 
                PropertyManagerInternal.ERPInstance = value;
                SetValue("ERP Instance", value);
            }
        }

        /// <summary>
        /// Specifies the password of the user account authenticating to a proxy-based firewall.
        /// </summary>
        /// <value>Specifies the password of the user account authenticating to a proxy-based firewall.</value>
        [Category("Firewall")]
        [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [DefaultValue("")]
        [DisplayName("Firewall Password")]
        [PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
        public string FirewallPassword
        {
            get
            {
                return PropertyManagerInternal.FirewallPassword;
            }
            set 
            { 
                PropertyManagerInternal.FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// Specifies the TCP port to be used for a proxy-based firewall.
        /// </summary>
        /// <value>Specifies the TCP port to be used for a proxy-based firewall.</value>
        [Category("Firewall")]
        [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        [DefaultValue(0)]
        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        public int FirewallPort
        {
            get
            {
                return PropertyManagerInternal.FirewallPort;
            }
            set 
            { 
                PropertyManagerInternal.FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }

        /// <summary>
        /// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
        /// </summary>
        /// <value>Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.</value>
        [Category("Firewall")]
        [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
        [DefaultValue("")]
        [DisplayName("Firewall Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallServer
        {
            get
            {
                return PropertyManagerInternal.FirewallServer;
            }
            set 
            { 
                PropertyManagerInternal.FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
        /// </summary>
        /// <value>Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.</value>
        [Category("Firewall")]
        [TypeConverter(typeof(EpicorERPConnectionStringBuilderConverter))]
        [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [DefaultValue("NONE")]
        [DisplayName("Firewall Type")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallType
        {
            get
            {
                return PropertyManagerInternal.FirewallType;
            }
            set 
            { 
                PropertyManagerInternal.FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }

        /// <summary>
        /// Identifies the user ID of the account authenticating to a proxy-based firewall.
        /// </summary>
        /// <value>Identifies the user ID of the account authenticating to a proxy-based firewall.</value>
        [Category("Firewall")]
        [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [DefaultValue("")]
        [DisplayName("Firewall User")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallUser
        {
            get
            {
                return PropertyManagerInternal.FirewallUser;
            }
            set 
            { 
                PropertyManagerInternal.FirewallUser = value;
                SetValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        /// </summary>
        /// <value>Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.</value>
        [Category("")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DefaultValue(false)]
        [DisplayName("Include Dual Table")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable
        {
            get
            {
                return PropertyManagerInternal.IncludeDualTable;
            }
            set 
            { 
                PropertyManagerInternal.IncludeDualTable = value;
                SetValue("Include Dual Table", value);
            }
        }

        /// <summary>
        /// Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.
        /// </summary>
        /// <value>Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.</value>
        [Category("OAuth")]
        [TypeConverter(typeof(EpicorERPConnectionStringBuilderConverter))]
        [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
        [DefaultValue("GETANDREFRESH")]
        [DisplayName("Initiate OAuth")]
        [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
        [RefreshProperties(RefreshProperties.All)]
        public string InitiateOAuth
        {
            get
            {
                return PropertyManagerInternal.InitiateOAuth;
            }
            set 
            { 
                PropertyManagerInternal.InitiateOAuth = value;
                SetValue("Initiate OAuth", value);
            }
        }

        /// <summary>
        /// The maximum length of a primary key column.
        /// </summary>
        /// <value>The maximum length of a primary key column.</value>
        [Category("")]
        [Description("The maximum length of a primary key column.")]
        [DefaultValue(255)]
        [DisplayName("Limit Key Size")]
        [RefreshProperties(RefreshProperties.All)]
        public int LimitKeySize
        {
            get
            {
                return PropertyManagerInternal.LimitKeySize;
            }
            set 
            { 
                PropertyManagerInternal.LimitKeySize = value;
                SetValue("Limit Key Size", value);
            }
        }

        /// <summary>
        /// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
        /// </summary>
        /// <value>Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.</value>
        [Category("Schema")]
        [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        [DefaultValue("%APPDATA%\\EvdeFen\\EpicorERP Data Provider\\Schema")]
        [DisplayName("Location")]
        [Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Location
        {
            get
            {
                return PropertyManagerInternal.Location;
            }
            set 
            { 
                PropertyManagerInternal.Location = value;
                SetValue("Location", value);
            }
        }

        /// <summary>
        /// Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.
        /// </summary>
        /// <value>Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.</value>
        [Category("Logging")]
        [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [DefaultValue("")]
        [DisplayName("Logfile")]
        [Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Logfile
        {
            get
            {
                return PropertyManagerInternal.Logfile;
            }
            set 
            { 
                PropertyManagerInternal.Logfile = value;
                SetValue("Logfile", value);
            }
        }

        /// <summary>
        /// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
        /// </summary>
        /// <value>Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.</value>
        [Category("Logging")]
        [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        [DefaultValue("")]
        [DisplayName("Log Modules")]
        [RefreshProperties(RefreshProperties.All)]
        public string LogModules
        {
            get
            {
                return PropertyManagerInternal.LogModules;
            }
            set 
            { 
                PropertyManagerInternal.LogModules = value;
                SetValue("Log Modules", value);
            }
        }

        /// <summary>
        /// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        /// <value>This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.</value>
        [Category("")]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        [DefaultValue(false)]
        [DisplayName("Map Bigint To Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapBigintToVarchar
        {
            get
            {
                return PropertyManagerInternal.MapBigintToVarchar;
            }
            set 
            { 
                PropertyManagerInternal.MapBigintToVarchar = value;
                SetValue("Map Bigint To Varchar", value);
            }
        }

        /// <summary>
        /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        /// <value>This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.</value>
        [Category("")]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        [DefaultValue(false)]
        [DisplayName("Map To Int")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToInt
        {
            get
            {
                return PropertyManagerInternal.MapToInt;
            }
            set 
            { 
                PropertyManagerInternal.MapToInt = value;
                SetValue("Map To Int", value);
            }
        }

        /// <summary>
        /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        /// </summary>
        /// <value>This property controls whether or not a column is returned as SQL_LONGVARCHAR.</value>
        [Category("")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [DefaultValue("-1")]
        [DisplayName("Map To Long Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        public string MapToLongVarchar
        {
            get
            {
                return PropertyManagerInternal.MapToLongVarchar;
            }
            set 
            { 
                PropertyManagerInternal.MapToLongVarchar = value;
                SetValue("Map To Long Varchar", value);
            }
        }

        /// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
        /// </summary>
        /// <value>This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.</value>
        [Category("")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        [DefaultValue(true)]
        [DisplayName("Map To WVarchar")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToWVarchar
        {
            get
            {
                return PropertyManagerInternal.MapToWVarchar;
            }
            set 
            { 
                PropertyManagerInternal.MapToWVarchar = value;
                SetValue("Map To WVarchar", value);
            }
        }

        /// <summary>
        /// The maximum column size.
        /// </summary>
        /// <value>The maximum column size.</value>
        [Category("")]
        [Description("The maximum column size.")]
        [DefaultValue(16000)]
        [DisplayName("Maximum Column Size")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaximumColumnSize
        {
            get
            {
                return PropertyManagerInternal.MaximumColumnSize;
            }
            set 
            { 
                PropertyManagerInternal.MaximumColumnSize = value;
                SetValue("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
        /// </summary>
        /// <value>Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.</value>
        [Category("Logging")]
        [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [DefaultValue(-1)]
        [DisplayName("Max Log File Count")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaxLogFileCount
        {
            get
            {
                return PropertyManagerInternal.MaxLogFileCount;
            }
            set 
            { 
                PropertyManagerInternal.MaxLogFileCount = value;
                SetValue("Max Log File Count", value);
            }
        }

        /// <summary>
        /// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
        /// </summary>
        /// <value>Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.</value>
        [Category("Logging")]
        [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        [DefaultValue("100MB")]
        [DisplayName("Max Log File Size")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize
        {
            get
            {
                return PropertyManagerInternal.MaxLogFileSize;
            }
            set 
            { 
                PropertyManagerInternal.MaxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
        }

        /// <summary>
        /// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
        /// </summary>
        /// <value>Specifies the maximum rows returned for queries without aggregation or GROUP BY.</value>
        [Category("")]
        [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [DefaultValue(-1)]
        [DisplayName("Max Rows")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaxRows
        {
            get
            {
                return PropertyManagerInternal.MaxRows;
            }
            set 
            { 
                PropertyManagerInternal.MaxRows = value;
                SetValue("Max Rows", value);
            }
        }

        /// <summary>
        /// A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.
        /// </summary>
        /// <value>A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.</value>
        [Category("OAuth")]
        [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
        [DefaultValue("")]
        [DisplayName("OAuth Access Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthAccessToken
        {
            get
            {
                return PropertyManagerInternal.OAuthAccessToken;
            }
            set 
            { 
                PropertyManagerInternal.OAuthAccessToken = value;
                SetValue("OAuth Access Token", value);
            }
        }

        /// <summary>
        /// Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.
        /// </summary>
        /// <value>Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.</value>
        [Category("OAuth")]
        [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
        [DefaultValue("")]
        [DisplayName("OAuth Client Id")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientId
        {
            get
            {
                return PropertyManagerInternal.OAuthClientId;
            }
            set 
            { 
                PropertyManagerInternal.OAuthClientId = value;
                SetValue("OAuth Client Id", value);
            }
        }

        /// <summary>
        /// Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.
        /// </summary>
        /// <value>Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.</value>
        [Category("OAuth")]
        [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
        [DefaultValue("")]
        [DisplayName("OAuth Client Secret")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientSecret
        {
            get
            {
                return PropertyManagerInternal.OAuthClientSecret;
            }
            set 
            { 
                PropertyManagerInternal.OAuthClientSecret = value;
                SetValue("OAuth Client Secret", value);
            }
        }

        /// <summary>
        /// Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.
        /// </summary>
        /// <value>Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.</value>
        [Category("OAuth")]
        [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
        [DefaultValue("")]
        [DisplayName("OAuth Expires In")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthExpiresIn
        {
            get
            {
                return PropertyManagerInternal.OAuthExpiresIn;
            }
            set 
            { 
                PropertyManagerInternal.OAuthExpiresIn = value;
                SetValue("OAuth Expires In", value);
            }
        }

        /// <summary>
        /// Gets and refreshes the currently-active OAuth Access Token.
        /// </summary>
        /// <value>Gets and refreshes the currently-active OAuth Access Token.</value>
        [Category("OAuth")]
        [Description("Gets and refreshes the currently-active OAuth Access Token.")]
        [DefaultValue("")]
        [DisplayName("OAuth Refresh Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthRefreshToken
        {
            get
            {
                return PropertyManagerInternal.OAuthRefreshToken;
            }
            set 
            { 
                PropertyManagerInternal.OAuthRefreshToken = value;
                SetValue("OAuth Refresh Token", value);
            }
        }

        /// <summary>
        /// Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.
        /// </summary>
        /// <value>Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.</value>
        [Category("OAuth")]
        [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
        [DefaultValue("registry://%DSN%")]
        [DisplayName("OAuth Settings Location")]
        [Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthSettingsLocation
        {
            get
            {
                return PropertyManagerInternal.OAuthSettingsLocation;
            }
            set 
            { 
                PropertyManagerInternal.OAuthSettingsLocation = value;
                SetValue("OAuth Settings Location", value);
            }
        }

        /// <summary>
        /// Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.
        /// </summary>
        /// <value>Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.</value>
        [Category("OAuth")]
        [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
        [DefaultValue("")]
        [DisplayName("OAuth Token Timestamp")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthTokenTimestamp
        {
            get
            {
                return PropertyManagerInternal.OAuthTokenTimestamp;
            }
            set 
            { 
                PropertyManagerInternal.OAuthTokenTimestamp = value;
                SetValue("OAuth Token Timestamp", value);
            }
        }

        /// <summary>
        /// Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.
        /// </summary>
        /// <value>Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.</value>
        [Category("OAuth")]
        [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
        [DefaultValue("")]
        [DisplayName("OAuth Verifier")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthVerifier
        {
            get
            {
                return PropertyManagerInternal.OAuthVerifier;
            }
            set 
            { 
                PropertyManagerInternal.OAuthVerifier = value;
                SetValue("OAuth Verifier", value);
            }
        }

        /// <summary>
        /// Get the data from the specified cache database instead of live Epicor Kinetic data.
        /// </summary>
        /// <value>Get the data from the specified cache database instead of live Epicor Kinetic data.</value>
        [Category("Caching")]
        [Description("Get the data from the specified cache database instead of live Epicor Kinetic data.")]
        [DefaultValue(false)]
        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Offline
        {
            get
            {
                return PropertyManagerInternal.Offline;
            }
            set 
            { 
                PropertyManagerInternal.Offline = value;
                SetValue("Offline", value);
            }
        }

        /// <summary>
        /// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
        /// </summary>
        /// <value>Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.</value>
        [Category("")]
        [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        [DefaultValue("")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other
        {
            get
            {
                return PropertyManagerInternal.Other;
            }
            set 
            { 
                PropertyManagerInternal.Other = value;
                SetValue("Other", value);
            }
        }

        /// <summary>
        /// Specifies the maximum number of results to return from Epicor Kinetic, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
        /// </summary>
        /// <value>Specifies the maximum number of results to return from Epicor Kinetic, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.</value>
        [Category("")]
        [Description("Specifies the maximum number of results to return from Epicor Kinetic, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
        [DefaultValue(1000)]
        [DisplayName("Pagesize")]
        [RefreshProperties(RefreshProperties.All)]
        public int Pagesize
        {
            get
            {
                return PropertyManagerInternal.Pagesize;
            }
            set 
            { 
                PropertyManagerInternal.Pagesize = value;
                SetValue("Pagesize", value);
            }
        }

        /// <summary>
        /// Specifies the password of the authenticating user account.
        /// </summary>
        /// <value>Specifies the password of the authenticating user account.</value>
        [Category("Authentication")]
        [Description("Specifies the password of the authenticating user account.")]
        [DefaultValue("")]
        [DisplayName("Password")]
        [MyBrowsable, PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Password
        {
            get
            {
                return PropertyManagerInternal.Password;
            }
            set 
            { 
                PropertyManagerInternal.Password = value;
                SetValue("Password", value);
            }
        }

        /// <summary>
        /// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
        /// </summary>
        /// <value>Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.</value>
        [Category("Proxy")]
        [TypeConverter(typeof(EpicorERPConnectionStringBuilderConverter))]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("BASIC")]
        [DisplayName("Proxy Auth Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyAuthScheme
        {
            get
            {
                return PropertyManagerInternal.ProxyAuthScheme;
            }
            set 
            { 
                PropertyManagerInternal.ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
        /// </summary>
        /// <value>Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.</value>
        [Category("Proxy")]
        [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
        [DefaultValue(true)]
        [DisplayName("Proxy Auto Detect")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect
        {
            get
            {
                return PropertyManagerInternal.ProxyAutoDetect;
            }
            set 
            { 
                PropertyManagerInternal.ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }

        /// <summary>
        /// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
        /// </summary>
        /// <value>A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.</value>
        [Category("Proxy")]
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
        [DefaultValue("")]
        [DisplayName("Proxy Exceptions")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyExceptions
        {
            get
            {
                return PropertyManagerInternal.ProxyExceptions;
            }
            set 
            { 
                PropertyManagerInternal.ProxyExceptions = value;
                SetValue("Proxy Exceptions", value);
            }
        }

        /// <summary>
        /// The password associated with the user specified in the ProxyUser connection property.
        /// </summary>
        /// <value>The password associated with the user specified in the ProxyUser connection property.</value>
        [Category("Proxy")]
        [Description("The password associated with the user specified in the ProxyUser connection property.")]
        [DefaultValue("")]
        [DisplayName("Proxy Password")]
        [PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
        public string ProxyPassword
        {
            get
            {
                return PropertyManagerInternal.ProxyPassword;
            }
            set 
            { 
                PropertyManagerInternal.ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }

        /// <summary>
        /// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
        /// </summary>
        /// <value>The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.</value>
        [Category("Proxy")]
        [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
        [DefaultValue(80)]
        [DisplayName("Proxy Port")]
        [RefreshProperties(RefreshProperties.All)]
        public int ProxyPort
        {
            get
            {
                return PropertyManagerInternal.ProxyPort;
            }
            set 
            { 
                PropertyManagerInternal.ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }

        /// <summary>
        /// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
        /// </summary>
        /// <value>The hostname or IP address of the proxy server that you want to route HTTP traffic through.</value>
        [Category("Proxy")]
        [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
        [DefaultValue("")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyServer
        {
            get
            {
                return PropertyManagerInternal.ProxyServer;
            }
            set 
            { 
                PropertyManagerInternal.ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
        /// </summary>
        /// <value>The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.</value>
        [Category("Proxy")]
        [TypeConverter(typeof(EpicorERPConnectionStringBuilderConverter))]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("AUTO")]
        [DisplayName("Proxy SSL Type")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxySSLType
        {
            get
            {
                return PropertyManagerInternal.ProxySSLType;
            }
            set 
            { 
                PropertyManagerInternal.ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }

        /// <summary>
        /// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
        /// </summary>
        /// <value>The username of a user account registered with the proxy server specified in the ProxyServer connection property.</value>
        [Category("Proxy")]
        [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
            get
            {
                return PropertyManagerInternal.ProxyUser;
            }
            set 
            { 
                PropertyManagerInternal.ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }

        /// <summary>
        /// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
        /// </summary>
        /// <value>Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.</value>
        [Category("")]
        [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
        [DefaultValue("")]
        [DisplayName("Pseudo Columns")]
        [RefreshProperties(RefreshProperties.All)]
        public string PseudoColumns
        {
            get
            {
                return PropertyManagerInternal.PseudoColumns;
            }
            set 
            { 
                PropertyManagerInternal.PseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// Toggles read-only access to Epicor Kinetic from the provider.
        /// </summary>
        /// <value>Toggles read-only access to Epicor Kinetic from the provider.</value>
        [Category("")]
        [Description("Toggles read-only access to Epicor Kinetic from the provider.")]
        [DefaultValue(false)]
        [DisplayName("Readonly")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly
        {
            get
            {
                return PropertyManagerInternal.Readonly;
            }
            set 
            { 
                PropertyManagerInternal.Readonly = value;
                SetValue("Readonly", value);
            }
        }

        /// <summary>
        /// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
        /// </summary>
        /// <value>Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.</value>
        [Category("")]
        [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        [DefaultValue("")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        public string RTK
        {
            get
            {
                return PropertyManagerInternal.RTK;
            }
            set 
            { 
                PropertyManagerInternal.RTK = value;
                SetValue("RTK", value);
            }
        }

        /// <summary>
        /// Specify the service you want to retrieve data from.
        /// </summary>
        /// <value>Specify the service you want to retrieve data from.</value>
        [Category("Authentication")]
        [Description("Specify the service you want to retrieve data from.")]
        [DefaultValue("")]
        [DisplayName("Service")]
        [MyBrowsable, RefreshProperties(RefreshProperties.All)]
        public string Service
        {
            get
            {
                return PropertyManagerInternal.Service;
            }
            set 
            { 
                PropertyManagerInternal.Service = value;
                SetValue("Service", value);
            }
        }

        /// <summary>
        /// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
        /// </summary>
        /// <value>Specifies the certificate to be accepted from the server when connecting using TLS/SSL.</value>
        [Category("SSL")]
        [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
        [DefaultValue("")]
        [DisplayName("SSL Server Cert")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLServerCert
        {
            get
            {
                return PropertyManagerInternal.SSLServerCert;
            }
            set 
            { 
                PropertyManagerInternal.SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

        /// <summary>
        /// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
        /// </summary>
        /// <value>Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .</value>
        [Category("Schema")]
        [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [DefaultValue("")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        public string Tables
        {
            get
            {
                return PropertyManagerInternal.Tables;
            }
            set 
            { 
                PropertyManagerInternal.Tables = value;
                SetValue("Tables", value);
            }
        }

        /// <summary>
        /// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
        /// </summary>
        /// <value>Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.</value>
        [Category("")]
        [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
        [DefaultValue(60)]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public int Timeout
        {
            get
            {
                return PropertyManagerInternal.Timeout;
            }
            set 
            { 
                PropertyManagerInternal.Timeout = value;
                SetValue("Timeout", value);
            }
        }

        /// <summary>
        /// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        /// <value>This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.</value>
        [Category("")]
        [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DefaultValue(false)]
        [DisplayName("Upper Case Identifiers")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UpperCaseIdentifiers
        {
            get
            {
                return PropertyManagerInternal.UpperCaseIdentifiers;
            }
            set 
            { 
                PropertyManagerInternal.UpperCaseIdentifiers = value;
                SetValue("Upper Case Identifiers", value);
            }
        }

        /// <summary>
        /// Set this to the URL of the server where ERP instance is hosted.
        /// </summary>
        /// <value>Set this to the URL of the server where ERP instance is hosted.</value>
        [Category("Authentication")]
        [Description("Set this to the URL of the server where ERP instance is hosted.")]
        [DefaultValue("")]
        [DisplayName("URL")]
        [MyBrowsable, RefreshProperties(RefreshProperties.All)]
        public string URL
        {
            get
            {
                return PropertyManagerInternal.URL;
            }
            set 
            { 
                PropertyManagerInternal.URL = value;
                SetValue("URL", value);
            }
        }

        /// <summary>
        /// Specifies the user ID of the authenticating Epicor Kinetic user account.
        /// </summary>
        /// <value>Specifies the user ID of the authenticating Epicor Kinetic user account.</value>
        [Category("Authentication")]
        [Description("Specifies the user ID of the authenticating Epicor Kinetic user account.")]
        [DefaultValue("")]
        [DisplayName("User")]
        [MyBrowsable, RefreshProperties(RefreshProperties.All)]
        public string User
        {
            get
            {
                return PropertyManagerInternal.User;
            }
            set 
            { 
                PropertyManagerInternal.User = value;
                SetValue("User", value);
            }
        }

        /// <summary>
        /// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
        /// </summary>
        /// <value>Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.</value>
        [Category("")]
        [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
        [DefaultValue("")]
        [DisplayName("User Defined Views")]
        [RefreshProperties(RefreshProperties.All)]
        public string UserDefinedViews
        {
            get
            {
                return PropertyManagerInternal.UserDefinedViews;
            }
            set 
            { 
                PropertyManagerInternal.UserDefinedViews = value;
                SetValue("User Defined Views", value);
            }
        }

        /// <summary>
        /// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
        /// </summary>
        /// <value>Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.</value>
        [Category("Logging")]
        [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [DefaultValue("1")]
        [DisplayName("Verbosity")]
        [RefreshProperties(RefreshProperties.All)]
        public string Verbosity
        {
            get
            {
                return PropertyManagerInternal.Verbosity;
            }
            set 
            { 
                PropertyManagerInternal.Verbosity = value;
                SetValue("Verbosity", value);
            }
        }

        /// <summary>
        /// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
        /// </summary>
        /// <value>Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .</value>
        [Category("Schema")]
        [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [DefaultValue("")]
        [DisplayName("Views")]
        [RefreshProperties(RefreshProperties.All)]
        public string Views
        {
            get
            {
                return PropertyManagerInternal.Views;
            }
            set 
            { 
                PropertyManagerInternal.Views = value;
                SetValue("Views", value);
            }
        }
        /// <summary>
        ///  The current indexer for this property.
        /// </summary>
        /// <value>The indexer object is corresponded with the connection key specified.</value>
        public override object this[string key]
        {
            get
            {
                object value = null;
                // An unknown key raises ArgumentException instead of returning null. Use
                // TryGetValue to probe for a key.
                if (TryGetValue(key, out value))
                {
                    return value;
                }
                else
                {
                    throw InvalidKeyword(key);
                }
            }
            set
            {
                // Documented keys go to the manager, and keys in the undocumented list are stored
                // as strings. Any other key is rejected.
                if (!TrySetValue(key, value))
                {
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// Clears the contents of the <see cref="EpicorERPConnectionStringBuilder"/> instance.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // The manager's values are reset. The two dictionaries are dropped and recreated empty
            // the next time they are read.
            PropertyManagerInternal.Reset();
            _undocumentedProperties = null;
            _userInputProperties = null;
        }

        /// <summary>
        /// Gets an ICollection containing the keys of the EpicorERPConnectionStringBuilder.
        /// </summary>
        /// <value>An <see cref="ICollection"/> object containing the keys of the <see cref="EpicorERPConnectionStringBuilder"/>.</value>
        public override ICollection Keys
        {
            get
            {
                // Computed once and then cached, so the key set stays the one taken from the
                // manager in use at the first read.
                if (_validKeyWords == null)
                {
                    List<string> _desciptors = PropertyManagerInternal.GetKeywords();
                    _validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(_desciptors.ToArray());
                }
                return _validKeyWords;
            }
        }
        /// <summary>
        /// Removes the value with the specified key from the EpicorERPConnectionStringBuilder instance.
        /// </summary>
        /// <param name="key">The key of the key/value pair to remove.</param>
        /// <returns>true if a hidden key was dropped from UndocumentedProperties, or the key was removed from both the connection string and the property manager; otherwise, false.</returns>
        public override bool Remove(string key)
        {
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // True only when both stores held the key. Because of the short-circuit, the manager
            // is not asked when the base class had no such key.
            string displayName = PropertyManagerInternal.GetPropertyName(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            if (base.Remove(key) && PropertyManagerInternal.RemoveProperty(key))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        ///  Indicates whether the EpicorERPConnectionStringBuilder contains a specific key.
        /// </summary>
        /// <param name="keyword">The key to locate within the <see cref="EpicorERPConnectionStringBuilder"/>.</param>
        /// <returns>true if the EpicorERPConnectionStringBuilder contains an element that has the specified key; otherwise, false.</returns>
        public override bool ContainsKey(string keyword)
        {
            // The manager is consulted first, so a documented property counts as present even if
            // it never appeared in the base string.
            if (PropertyManagerInternal.ContainsProperty(keyword))
            {
                return true;
            }
            else
            {
                return base.ContainsKey(keyword);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the text after '=' in the EvdeFenApp entry, or "odbc". The search is
        /// case-sensitive, and the name must be followed by a space or '='. For example,
        /// "User=a;EvdeFenApp=jdbc;Timeout=5" gives "jdbc", and a trailing "EvdeFenApp=" with
        /// nothing after it gives "odbc".
        /// </summary>
        private static string GetPlatform(string connString)
        {
            string defaultVal = "odbc";
            //value of Optional EvdeFenApp property from the connection string
            int index = connString.IndexOf("EvdeFenApp");
            // The character right after the name is checked so that a longer key merely starting
            // with "EvdeFenApp" is not taken for it.
            int connApplen = "EvdeFenApp".Length;
            if (index > -1 && index + connApplen < connString.Length &&
                (connString[index + connApplen] == ' ' || connString[index + connApplen] == '='))
            {
                //find the ';'
                int index1 = connString.IndexOf(";", index);
                string connectionStringOptional = String.Empty;
                // Without a following ';' the entry runs to the end of the string.
                if (index1 > -1)
                {
                    connectionStringOptional = connString.Substring(index, (index1 - index));
                }
                else
                {
                    connectionStringOptional = connString.Substring(index);
                }
                int index2 = connectionStringOptional.IndexOf("=");
                // Anything after '=' is taken as is, including spaces. For example, "EvdeFenApp
                // =jdbc" gives "jdbc", while "EvdeFenApp= jdbc" gives " jdbc".
                if (index2 > -1 && index2 + 1 < connectionStringOptional.Length)
                {
                    defaultVal = connectionStringOptional.Substring(index2 + 1);
                }
            }
            return defaultVal;
        }

        private static System.Exception InvalidKeyword(string keyword)
        {
            // Creates the exception without throwing it, so callers write "throw
            // InvalidKeyword(key)". The message quotes the key as the caller gave it.
            return new System.ArgumentException(StringFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
        }
        /// <summary>
        /// Sets the value associated with the specific key.
        /// </summary>
        /// <param name="key">The item to set.</param>
        /// <param name="value">The value to store.</param>
        private void SetValue(string key, object value)
        {
            // null stays null in the base dictionary. Every other value is turned into a string
            // with the current culture.
            base[key] = value == null ? null : System.Convert.ToString(value);
            // The user-input record uses the same whitespace-free, lower-case form of the key as
            // lookups do.
            UserInputProperties.Set(regex.Replace(key, string.Empty).ToLowerInvariant(), value);
        }
        /// <summary>
        /// Retrieves a value corresponding to the supplied key from this <see cref="EpicorERPConnectionStringBuilder"/>.
        /// </summary>
        /// <param name="key">The key of the item to retrieve.</param>
        /// <param name="value">The value corresponding to <paramref name="key" />.</param>
        /// <returns>true if <paramref name="key" /> was found within the connection string, false otherwise.</returns>
        public override bool TryGetValue(string key, out object value)
        {
            // Keys are normalized before any lookup. For example, "Proxy Port" and "proxyport"
            // find the same entry.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            value = null;
            // Order matters: documented properties first, then the undocumented list, then the
            // "_persist_" prefix.
            if (PropertyManagerInternal.TryGetProperty(key, out value))
            {
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key))
            {
                if (UndocumentedProperties.ContainsKey(key))
                {
                    value = UndocumentedProperties[key];
                }
                else
                {
                    value = null;
                }
                // A listed undocumented key counts as found even when no value was stored for it.
                // In that case the value is null.
                return true;
            }
            else if (key.StartsWith("_persist_"))
            {
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                return true;
            }
            return false;
        }
        #endregion

        #region Internal Members

        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                // Created on first use, so it is also rebuilt after Clear.
                if (_undocumentedProperties == null)
                {
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }

        internal ZenraRa.UserInputProperties UserInputProperties
        {
            get
            {
                // Created on first use, so it is also rebuilt after Clear.
                if (_userInputProperties == null)
                {
                    _userInputProperties = new ZenraRa.UserInputProperties();
                }
                return _userInputProperties;
            }
        }

        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                // The same default list is built for every instance, once, on first use.
                if (_providerUndocumentedPropertyList == null)
                {
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }

        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            // Entries are lower-case with no spaces, because they are compared with List.Contains,
            // which is case-sensitive, against keys already normalized. A new entry must follow
            // the same form or it will never match.
            return new List<string>(new string[] 
                {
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
                    "oauthjwtcert",
                    "oauthjwtcertpassword",
                    "oauthjwtcertsubject",
                    "oauthjwtcerttype",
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
                    "reportsgmttime",
                    "returncatalog",
                    "returnschema",
                    "returnviewsastables",
                    "schemacacheduration",
                    "scope",
                    "selectmethod",
                    "serialization.format",
                    "serveroffset",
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
                    "usecacheinaccesslinkedmode",
                    "usecolumnlabelascolumnname",
                    "useinternalsecurityapi",
                    "useplatformsslvalidator",
                    "useragent",
                    "username",
                    "userviewsschemaname",
                    "validatestoredprocedureparameters",
                    "webservertimeout"
                });
        }

        private bool TrySetValue(string key, object value)
        {
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // The manager accepts the value first. Its display name is then needed so the base
            // dictionary stores the entry under the same name the typed setters use.
            if (PropertyManagerInternal.TrySetProperty(key, value))
            {
                string _base = PropertyManagerInternal.GetPropertyName(key);
                // A key the manager accepts but cannot name is reported as unsupported, and the
                // indexer then throws.
                if (StringHelper.IsNullOrEmpty(_base))
                {
                    return false;
                }
                SetValue(_base, value);
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Setting a key again overwrites its value, so duplicates keep the last one.
                // Convert.ToString turns a null object into an empty string, so a stored value is
                // never null.
                if (UndocumentedProperties.ContainsKey(key))
                {
                    UndocumentedProperties[key] = System.Convert.ToString(value);
                }
                else
                {
                    UndocumentedProperties.Add(key, System.Convert.ToString(value));
                }
                return true;
            }
            return false;
        }

        #endregion     
    }
}
