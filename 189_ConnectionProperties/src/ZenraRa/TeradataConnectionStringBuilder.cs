using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Text.RegularExpressions;
using ConnectionProperties;

namespace ZenraRa
{
    /// <summary>
    /// Provides a simple way to create and manage the contents of connection strings used by the System.Data.System.Data.TeradataClient.TeradataConnection class.
    /// </summary>
    [DefaultProperty("AuthenticationString")]
    [TypeConverter(typeof(TeradataConnectionStringBuilderPropertySorter))]
    public class TeradataConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Removes every run of whitespace anywhere in a keyword. It is shared by all instances and
        /// only used for replacement, so no per-instance state is needed.
        /// </summary>
        private static Regex regex = new Regex(@"\s+");

        #region Static members
        
        /// <summary>
        /// Initializes a new instance of the TeradataConnectionStringBuilder class.
        /// </summary>
        public TeradataConnectionStringBuilder() : this(String.Empty) { }

        #endregion

		#region Internal


        /// <summary>
        /// Lazily creates a manager with no platform when nothing has been assigned yet, for
        /// example after the parameterless constructor sets an empty string. A non-empty
        /// ConnectionString replaces it with a platform-specific manager.
        /// </summary>
        [Browsable(false)]
        internal ConnectionPropertyManager PropertyManagerInternal
        {
            get
            {
                ConnectionPropertyManager rtn;
                // After the first access the manager is never null, so every typed getter and
                // setter can go through it directly.
                if (_platPropertyManager == null)
                {
                    _platPropertyManager = ConnectionPropertyManager.InitializePropertyManager(null);
                }
                rtn = _platPropertyManager;
                return rtn;
            }
        }
		#endregion internal

			#region private variables
		/// <summary>
		/// Cached key list, filled by the first read of Keys and not rebuilt afterwards.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Case-insensitive ordinal comparer. Key lookups in this class normalise keys themselves
        /// instead of using it.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
        private ConnectionPropertyManager _platPropertyManager = null;
        private Dictionary<string, string> _undocumentedProperties = null;
        private ParameterSet _userInputProperties = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the TeradataConnectionStringBuilder class.
        /// </summary>
        /// <param name="connString">Connection string to initialize the properties of the class.</param>
        public TeradataConnectionStringBuilder(string connString)
        {
            // Goes through the overridden ConnectionString setter. An empty string only resets the
            // base and leaves the manager to be created lazily.
            ConnectionString = connString;
        }
        #endregion








        /// <summary>
        /// The connection string associated with the TeradataConnectionStringBuilder.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString
        {
            // Rebuilt on every read from the typed settings and the undocumented values; the text
            // last assigned is not kept. Keys come out in lower case.
            get 
            {
                XmlDataProvider.ConnectionStringComposer connStrBuilder = new XmlDataProvider.ConnectionStringComposer();
                // Documented keys come first, in the cached Keys order, and undocumented keys
                // follow in the fixed list order. The output order is therefore stable for the
                // same settings.
                foreach (string propertyKey in Keys)
                {
                    string propKey = propertyKey.ToLowerInvariant();
                    object propValue = null;
                    // Only keys that ShouldSerialize accepts and that TryGetValue resolves are
                    // written. A key that resolves to null is still written, with a null value.
                    if (ShouldSerialize(propKey) && TryGetValue(propKey, out propValue))
                    {
                        // Values are converted with the invariant culture so that numbers and
                        // booleans read the same whatever the machine culture is. SetValue, by
                        // contrast, stores the current-culture text in the base.
                        connStrBuilder.Append(propKey, this[propKey] == null?null:Convert.ToString(this[propKey], CultureInfo.InvariantCulture));
                    }
                }
                // The fixed list drives this loop, so a value stored under a key that is not on
                // the list, such as a "_persist_" key, is never written here.
                foreach (string undocPropKey in ProviderUndocumentedPropertyList)
                {
                    string propKey = undocPropKey.ToLowerInvariant();
                    if (UndocumentedProperties.ContainsKey(propKey))
                    {
                        connStrBuilder.Append(propKey, UndocumentedProperties[propKey]);
                    }
                }
                return connStrBuilder.GetConnectionString();
            }
            // A null or empty value only resets the base string. The property manager, the
            // undocumented values and the user-input record keep their current contents.
            set 
            {
                if (String.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                }
                else
                {
                    // The property manager is rebuilt for the platform named in the new string
                    // before any pair is parsed, so every value that follows lands in the new
                    // manager and replaces all earlier typed settings.
                    _platPropertyManager = ConnectionPropertyManager.InitializePropertyManager(GetPlatform(value));

                    // The string is parsed into pairs and then reassembled in the assembler's
                    // format, so the base class always receives a normalised string and never the
                    // raw input.
                    XmlDataProvider.ConnectionStringReader connectionStringParser = new XmlDataProvider.ConnectionStringReader(value);
                    XmlDataProvider.ConnectionStringComposer connectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();
                    XmlDataProvider.ConnectionStringPair parsedProperties = null;
                    // GetProperty returns null once the input is used up, which ends the loop. A
                    // string with no pairs gives an empty assembled string.
                    while ((parsedProperties = connectionStringParser.GetNextPair()) != null)
                    {
                        connectionStringBuilder.Append(parsedProperties.Left, parsedProperties.Right);
                    }
                    base.ConnectionString = connectionStringBuilder.GetConnectionString();
                }
            }
        }






        #region public non-connection-property
        /// <summary>
        /// Gets or sets the AccountString name to be appended to the User Id when a session is logged on.
        /// </summary>
        /// <value><para>The AccountString value. The default value is (System.String.Empty).</para></value>
        [DefaultValue("")]
        [DisplayName("Account")]
        [Description("Specifies an account string to override the default account string defined for the Teradata Database user.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        public string Account
        {
            get 
            {
                return PropertyManagerInternal.Account;
            }
            set 
            {
                // Every typed setter updates the manager first and then the base entry. Getters
                // read only the manager, so the manager is what a read returns.
                PropertyManagerInternal.Account = value;
                // "Account" normalises to "account", which differs from "accountstring" for
                // Account String, so the two settings never share a user-input entry.
                SetValue("Account", value);
            }
        }






        /// <summary>
        /// AccountString is a predefined constant in the Data Dictionary that identifies an individual user account and is associated with a specific User Id.
        /// </summary>
        /// <value>The AccountString value. The default value is "".</value>
        [DefaultValue("")]
        [DisplayName("Account String")]
        [Description("Identifies an individual user account and is associated with a specific User Id.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        public string AccountString
        {
            get 
            {
                return PropertyManagerInternal.AccountString;
            }
            set 
            {
                PropertyManagerInternal.AccountString = value;
                // "Account String" is recorded as "accountstring".
                SetValue("Account String", value);
            }
        }






        /// <summary>
        /// AuthenticationString enables support for mechanisms that require additional authentication information. Currently, this authentication string value is used for CLIv2 network clients.
        /// </summary>
        /// <value><para> If LogMech is set to JWT , this property specifies the JSON Web Token. If LogMech is set to TD2 , this property holds a validator token or passcode. &nbsp. </para>
        /// <para>
        /// When LogMech is set to JWT ,the .NET Native Driver or .NET Data Provider handles the AuthenticationString value as a user credential, so it must also be set. &nbsp.
        /// </para></value>
        [DefaultValue("")]
        [DisplayName("Authentication String")]
        [Description("AuthenticationString enables support for mechanisms that require additional authentication information.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        public string AuthenticationString
        {
            get
            {
                return PropertyManagerInternal.AuthenticationString;
            }
            set
            {
                PropertyManagerInternal.AuthenticationString = value;
                // The authentication string goes to the base as plain text and is recorded under
                // "authenticationstring".
                SetValue("Authentication String", value);
            }
        }






        /// <summary>
        /// Determines which Teradata logon authentication mechanism is used for a connection. Mechanisms include enabling support for encryption, authentication, and other provided functionality. The ADO.NET providers use this property to set the LogonMech parameter for the CLIv2 network client. This also specifies the LogMech to be requested by the platform. Vendor credentials (.SASLMECHANISMNAME) are supplied by AuthenticationString, Password or User Id.
        /// </summary>
        /// <value><para>The logon mechanism for the connection. The default value is "TD2".</para></value>
        [MyBrowsable]
        [Category("Authentication")]
        [DisplayName("Auth Scheme")]
        [Description("Specifies the Logon Mechanism, which determines the connection's authentication and encryption capabilities.")]
        [TypeConverter(typeof(TeradataConnectionStringBuilderConverter))]
        [CandidateValue("TD2,LDAP")]
        [DefaultValue("TD2")]
        [RefreshProperties(RefreshProperties.All)]
        public string AuthScheme
        {
            get 
            {
                return PropertyManagerInternal.AuthScheme;
            }
            set
            {
                // Candidate values offered by the converter are TD2 and LDAP; the setter itself
                // passes any text on to the manager.
                PropertyManagerInternal.AuthScheme = value;
                SetValue("Auth Scheme", value);
            }
        }






        /// <summary>
        /// Specifies whether the content of each database table targeted by a SELECT query is automatically cached as is, without limitations, at connection or pooling intervals. By default, AutoCache is false.
        /// </summary>
        /// <value><para>Determines whether data is retrieved from a local copy of the database instead of the live database . The default value is false.</para></value>
        [Category("Caching")]
        [DefaultValue(false)]
        [DisplayName("Auto Cache")]
        [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache
        {
            get 
            {
                return PropertyManagerInternal.AutoCache;
            }
            set 
            {
                // The boolean reaches the base as current-culture text but is serialised with the
                // invariant culture by the ConnectionString getter.
                PropertyManagerInternal.AutoCache = value;
                SetValue("Auto Cache", value);
            }
        }






        /// <summary>
        /// Specifies the number of commands to be bundled together in a single batch operation. Set BatchSize to 0 to submit the entire batch as a single request. By default, BatchSize is 0. Multiple commands combined into a single batch operation can create a substantially ""longer"" query that may generate substantially more unspool space during execution than would be required for the individual commands executed separately. Please take this consideration into account when choosing a value for BatchSize and the method of execution.
        /// </summary>
        /// <value><para>Specifies the maximum number of rows grouped into each batch operation. Set BatchSize to 0 to submit the entire batch as a single request. </para>
        /// 
        /// <para>
        /// <h1>Note</h1>
        /// Combining multiple statements into a single batch operation may create a substantially longer query that can consume additional unspool space during execution compared to running the individual commands separately. Review this potential increase in unspool space when selecting a BatchSize value and an execution method.
        /// </para>
        /// 
        /// <para>
        /// <table><tr><td>Type</td><td>Integer</td></tr><tr><td>Default</td><td>0</td></tr><tr><td>Remarks </td><td>0</td></tr></table>
        /// </para>
        /// </value>
        [DefaultValue(0)]
        [DisplayName("Batch Size")]
        [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public int BatchSize
        {
            get 
            {
                return PropertyManagerInternal.BatchSize;
            }
            set 
            {
                // Per the attributes, 0 means the whole batch is sent as a single request, so 0 is
                // a valid value and not "unset".
                PropertyManagerInternal.BatchSize = value;
                SetValue("Batch Size", value);
            }
        }






        /// <summary>
        /// The BrowsableSchemas property can be set to restrict the schemas reported to a subset of all available schemas. BrowsableSchemas accepts a comma-separated list of schemas.
        /// </summary>
        /// <value>The BrowsableSchemas value. The default value is (System.String.Empty).</value>
        [DefaultValue("")]
        [DisplayName("Browsable Schemas")]
        [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        public string BrowsableSchemas
        {
            get 
            {
                return PropertyManagerInternal.BrowsableSchemas;
            }
            set 
            {
                // Comma-separated schema names are passed through as one string. Splitting them is
                // left to the manager.
                PropertyManagerInternal.BrowsableSchemas = value;

                SetValue("Browsable Schemas", value);
            }
        }






        /// <summary>
        /// Connection string for the cache database. This can be used to specify an alternative database.
        /// </summary>
        /// <value>The Connection string for the cache database.</value>
        [Description("The connection string for the specified cache database.")]
        [Category("Caching")]
        [DisplayName("Cache Connection")]
        [DefaultValue("")]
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
        /// The driver class of a JDBC driver used to connect to the target database for all caching operations.
        /// </summary>
        /// <value>The driver used for caching.</value>
        [DisplayName("Cache Driver")]
        [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        [Category("Caching")]
        [DefaultValue("")]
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
        /// <value>The location of the cache.</value>
        [Description("Specifies the path to the cache when caching to a file.")]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [Category("Caching")]
        [DefaultValue(@"%APPDATA%\CData\Teradata Data Provider")]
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
                // The default holds an unexpanded %APPDATA% token. Expanding it is left to the
                // manager.
                PropertyManagerInternal.CacheLocation = value;
                SetValue("Cache Location", value);
            }
        }






        /// <summary>
        /// Determines whether the provider caches table metadata to a cache database. A file-based cache database is created and used for caching. By default, CacheMetadata is false. Use the CacheLocation connection property to specify a location for the file.
        /// </summary>
        /// <value>Determines whether to cache metadata. The default value is <b>false</b>.</value>
        [DefaultValue(false)]
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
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
        /// The namespace of an ADO.NET provider used as the target database for all caching operations.
        /// </summary>
        /// <value>The ADO.NET provider used for caching.</value>
        [DefaultValue("")]
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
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
        /// The tolerance, in seconds, for stale data in the specified cache database. By default, CacheTolerance is 600.
        /// </summary>
        /// <value>The stale data tolerance for the specified cache database.</value>
        [DefaultValue(600)]
        [DisplayName("Cache Tolerance")]
        [Category("Caching")]
        [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        [RefreshProperties(RefreshProperties.All)]
        public int CacheTolerance
        {
            get 
            {
                return PropertyManagerInternal.CacheTolerance;
            }
            set 
            {
                // Tolerance in seconds; the default is 600.
                PropertyManagerInternal.CacheTolerance = value;
                SetValue("Cache Tolerance", value);
            }
        }






        /// <summary>
        /// The timeout in seconds before the command is aborted and the transaction rolled back. The default value is 30.
        /// </summary>
        /// <value><para> The command timeout value in seconds.
        /// </para>
        /// </value>
        [DefaultValue(30)]
        [DisplayName("Command Timeout")]
        [Description("The timeout before the command is aborted and the transaction rolled back.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public int CommandTimeout
        {
            get 
            {
                return PropertyManagerInternal.CommandTimeout;
            }
            set 
            {
                // Seconds; the default is 30.
                PropertyManagerInternal.CommandTimeout = value;
                SetValue("Command Timeout", value);
            }
        }






        /// <summary>
        /// Enables or disables connection pooling. By default, ConnectionPooling is true.
        /// </summary>
        /// <value>Determines whether to use connection pooling. The default value is <b>true</b>.</value>
        [DefaultValue(true)]
        [DisplayName("Connection Pooling")]
        [Category("Connection")]
        [Description("Enables or disables connection pooling.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ConnectionPooling
        {
            get 
            {
                return PropertyManagerInternal.ConnectionPooling;
            }
            set 
            {
                PropertyManagerInternal.ConnectionPooling = value;
                SetValue("Connection Pooling", value);
            }
        }






        /// <summary>
        /// The time, in seconds, a connection may remain idle in the connection pool before being closed. The default is 60 seconds.
        /// </summary>
        /// <value><para>The time, in seconds, a connection may remain idle in the connection pool before being closed. The default is 60 seconds.</para></value>
        [Category("Connection")]
        [DisplayName("Connection Pooling Timeout")]
        [DefaultValue(60)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the time a connection may stay idle inside the pool.")]
        public int ConnectionPoolingTimeout
        {
            get 
            {
                return PropertyManagerInternal.ConnectionPoolingTimeout;
            }
            set 
            {
                // Seconds a connection may stay idle in the pool; the default is 60.
                PropertyManagerInternal.ConnectionPoolingTimeout = value;
                SetValue("Connection Pooling Timeout", value);
            }
        }






        /// <summary>
        /// Sets the wait time for a Teradata Database session to be opened or established.
        /// </summary>
        /// <value>
        /// <para>The connection timeout wait time in seconds. For example, 5 is five seconds. The default value is 20 seconds.</para>
        /// <para><table><tr><td>Type</td><td>Integer</td></tr></table></para>
        /// </value>
        [DefaultValue(20)]
        [DisplayName("Connection Timeout")]
        [Category("Connection")]
        [Description("Specifies the time in seconds to wait for a Teradata session to be opened or established.")]
        [RefreshProperties(RefreshProperties.All)]
        public int ConnectionTimeout
        {
            get 
            {
                return PropertyManagerInternal.ConnectionTimeout;
            }
            set 
            {
                // Seconds; the default is 20. Kept apart from ConnectionPoolingTimeout and
                // Timeout.
                PropertyManagerInternal.ConnectionTimeout = value;
                SetValue("Connection Timeout", value);
            }
        }






        /// <summary>
        /// The maximum number of attempts to open a connection if the initial connection attempt fails. By default, this is 200.
        /// </summary>
        /// <value><para>Specifies the number of attempts to open a connection if the initial attempt fails. </para><para>The default value is 200.</para></value>
        [Description("The maximum number of reattempts before the connection will fail.")]
        [DisplayName("Connect Max Retry Count")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Connection")]
        [DefaultValue(200)]
        public int ConnectMaxRetryCount
        {
            get 
            {
                return PropertyManagerInternal.ConnectMaxRetryCount;
            }
            set 
            {
                // The default is 200 attempts.
                PropertyManagerInternal.ConnectMaxRetryCount = value;
                SetValue("Connect Max Retry Count", value);
            }
        }






        /// <summary>
        /// Sets the initial database the session runs against.
        /// </summary>
        /// <value>Sets the initial database. The default value is empty.</value>
        [DefaultValue("")]
        [DisplayName("Database")]
        [Category("Authentication")]
        [Description("The database selected as the default database when a Teradata connection is opened.")]
        [RefreshProperties(RefreshProperties.All)]
        public string Database
        {
            get 
            {
                return PropertyManagerInternal.Database;
            }
            set 
            {
                PropertyManagerInternal.Database = value;
                SetValue("Database", value);
            }
        }






        /// <summary>
        /// Turns session-level encryption off and on.
        /// </summary>
        /// <value>Determines whether to enable data encryption. The default value is <b>false</b>.</value>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Category("")]
        [Description("Enables or disables session-level encryption. Default: false.")]
        [DisplayName("Data Encryption")]
        public bool DataEncryption
        {
            get 
            {
                return PropertyManagerInternal.DataEncryption;
            }
            set 
            {
                PropertyManagerInternal.DataEncryption = value;
                SetValue("Data Encryption", value);
            }
        }






        /// <summary>
        /// Turns session-level Integrity on and off.
        /// </summary>
        /// <value><para>Enables or disables session-level integrity. The default value is <b>false</b>.
        /// </para></value>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("Enables or disables session-level integrity. Default: false.")]
        [DisplayName("Data Integrity")]
        [Category("")]
        public bool DataIntegrity
        {
            get 
            {
                return PropertyManagerInternal.DataIntegrity;
            }
            set 
            {
                PropertyManagerInternal.DataIntegrity = value;
                SetValue("Data Integrity", value);
            }
        }






        /// <summary>
        /// Sets the TDPID as defined in CLIv2 that ADO.NET Data Provider connects to. This property is case-sensitive, so make sure it is set in the correct case for your platform.
        /// </summary>
        /// <value>The data source server name, DBC Name or TDPID.</value>
        [DefaultValue("")]
        [DisplayName("Data Source")]
        [MyBrowsable]
        [Category("Authentication")]
        [Description("The Teradata server name or, equivalently, the DBC Name or TDPID.")]
        [RefreshProperties(RefreshProperties.All)]
        public string DataSource
        {
            get 
            {
                return PropertyManagerInternal.DataSource;
            }
            set 
            {
                // Recorded as "datasource", which is the key used in the SetValue example.
                PropertyManagerInternal.DataSource = value;
                SetValue("Data Source", value);
            }
        }






        /// <summary>
        /// Contains the number of entries defined in DNS for the DataSource.
        /// </summary>
        /// <value>The Number of DNS entries.</value>
        [Description("The number of entries defined in DNS for the DataSource .")]
        [DefaultValue("")]
        [Category("")]
        [DisplayName("Data Source Dns Entries")]
        [RefreshProperties(RefreshProperties.All)]
        public string DataSourceDnsEntries
        {
            get 
            {
                return PropertyManagerInternal.DataSourceDnsEntries;
            }
            set 
            {
                // The DNS entry count is held as a string, not an int, so the text given is passed
                // through unchanged.
                PropertyManagerInternal.DataSourceDnsEntries = value;
                SetValue("Data Source Dns Entries", value);
            }
        }






        /// <summary>
        /// DefaultDomain specifies a default domain to append onto table names.
        /// </summary>
        /// <value>A string representing the default_domain property.</value>
        [DefaultValue("")]
        [DisplayName("Default Domain")]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        [Category("")]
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
        /// Specifies whether or not to disable the autocommit when executing the batch operation.
        /// </summary>
        /// <value>A string representing the disable_autocommit_in_batch property.</value>
        [MyBrowsable]
        [DefaultValue(false)]
        [DisplayName("Disable Auto Commit In Batch")]
        [Category("")]
        [Description("Specifies whether or not disable the autocommit when executing the batch operation.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool DisableAutoCommitInBatch
        {
            get 
            {
                return PropertyManagerInternal.DisableAutoCommitInBatch;
            }
            set 
            {
                PropertyManagerInternal.DisableAutoCommitInBatch = value;

                SetValue("Disable Auto Commit In Batch", value);
            }
        }






        /// <summary>
        /// If true, <br/>TIMESTAMP/TIMESTAMP WITH TIME ZONE</br> columns are retrieved as <br/>DateTimeOffset</br> values. If false, <br/>TIMESTAMP/TIMESTAMP WITH TIME ZONE</br> columns are retrieved as UTC <br/>DateTime</br> values. If <br/>DataTable</br> column types are set to <br/>DateTimeOffset[.Net 4.0+ feature]</br> , values are returned as <br/>DateTimeOffset</br>. If<br/>DataTable</br> column types are set to <br/>DateTime</br> or not set, values are returned as UTC <br/>DateTime</br>. By default, <br/>EnableDateTimeOffset</br> is true.
        /// </summary>
        /// <value>Enables and disables the mapping of TIMESTAMP WITH ZONE to DateTimeOffset. The default value is <b>true</b>.
        /// </value>
        [DefaultValue(true)]
        [DisplayName("Enable Date Time Offset")]
        [Category("")]
        [Description("Enables and disables the mapping of TIMESTAMP WITH ZONE to DateTimeOffset. Default: true.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool EnableDateTimeOffset
        {
            get 
            {
                return PropertyManagerInternal.EnableDateTimeOffset;
            }
            set 
            {
                PropertyManagerInternal.EnableDateTimeOffset = value;
                SetValue("Enable Date Time Offset", value);
            }
        }






        /// <summary>
        /// This connection property allows you to set whether to detect the foreign keys in ODBC.
        /// </summary>
        /// <value><h1>Note</h1>
        /// <para>
        /// This requires a larger number of meta data queries and hence takes more time to retrieve meta data than other types of data sources.
        /// </para></value>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Whether to detect the foreign keys in ODBC.")]
        [DefaultValue(false)]
        [Category("")]
        [DisplayName("Enable Foreign Key Detection")]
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
        /// Set this to false, to disable all date-time datatype mapping to provider-specific types.
        /// </summary>
        /// <value><h1>Note</h1>
        /// <para>For more information, see <a href="..\..\data_types\index.html#sqlnet_dtcw_date_time_new">Date-Time Provider-Specific Classes</a>.</para></value>
        [DefaultValue(true)]
        [DisplayName("Enable Td Date Time")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Enables and disables mapping date-time types to provider-specific types. Default: true.")]
        [Category("")]
        public bool EnableTdDateTime
        {
            get 
            {
                return PropertyManagerInternal.EnableTdDateTime;
            }
            set 
            {
                PropertyManagerInternal.EnableTdDateTime = value;
                SetValue("Enable Td Date Time", value);
            }
        }






        /// <summary>
        /// Set this to false, to disable Decimal(18) mapping to the TdDecimal provider-specific type.
        /// </summary>
        /// <value><h1>Note</h1>
        /// <para>For more information, see <a href="..\..\data_types\index.html#sqlnet_dtcw_provider_specific_new">Provider-Specific Classes</a>.</para></value>
        [Description("Enables and disables mapping of Decimal(18) to the TdDecimal provider-specific type.")]
        [Category("")]
        [DisplayName("Enable Td Decimal")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool EnableTdDecimal
        {
            get 
            {
                return PropertyManagerInternal.EnableTdDecimal;
            }
            set 
            {
                PropertyManagerInternal.EnableTdDecimal = value;
                SetValue("Enable Td Decimal", value);
            }
        }






        /// <summary>
        /// Specifies the password used to authenticate the account.
        /// </summary>
        /// <value>The password associated with the user account. The default value is (System.String.Empty).</value>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Firewall")]
        [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [DisplayName("Firewall Password")]
        [PasswordPropertyText(true)]
        public string FirewallPassword
        {
            get 
            {
                return PropertyManagerInternal.FirewallPassword;
            }
            set 
            {
                // A password-flagged editor hides the value in property grids, but the base still
                // stores it as plain text.
                PropertyManagerInternal.FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }






        /// <summary>
        /// Sets the TCP port to be used for a proxy-based firewall.
        /// </summary>
        /// <value><para>The TCP port to be used for a proxy-based firewall.</para>
        /// <para>The default value is 0.</para></value>
        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(0)]
        [Category("Firewall")]
        [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        public int FirewallPort
        {
            get 
            {
                return PropertyManagerInternal.FirewallPort;
            }
            set 
            {
                // 0 is the default port value.
                PropertyManagerInternal.FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }






        /// <summary>
        /// Sets the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
        /// </summary>
        /// <value>The firewall server. The default value is (System.String.Empty).</value>
        [Category("Firewall")]
        [DisplayName("Firewall Server")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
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
        /// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.<br>The supported firewall types are as follows:</br><br></br><br>NONE</br><br></br><br>TUNNEL</br><br></br><br>SOCKS4</br><br></br><br>SOCKS5</br>
        /// </summary>
        /// <value><para>The firewall protocol in use by the proxy. The value can be NONE, TUNNEL, SOCKS4 or SOCKS5. The default value is NONE.</para></value>
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(TeradataConnectionStringBuilderConverter))]
        [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [DefaultValue("NONE")]
        [Category("Firewall")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DisplayName("Firewall Type")]
        public string FirewallType
        {
            get 
            {
                return PropertyManagerInternal.FirewallType;
            }
            set 
            {
                // Candidates are NONE, TUNNEL, SOCKS4 and SOCKS5. The setter does not check the
                // value itself.
                PropertyManagerInternal.FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }






        /// <summary>
        /// Sets the user ID of the account authenticating to a proxy-based firewall.
        /// </summary>
        /// <value>The user ID of the account authenticating to a proxy-based firewall. The default value is (System.String.Empty).</value>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [DisplayName("Firewall User")]
        [DefaultValue("")]
        [Category("Firewall")]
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
        /// Connects to the Teradata Database on the Transmission Control Protocol/Internet Protocol (TCP/IP) port specified for HTTPS/TLS connections.
        /// </summary>
        /// <value>Port on which to connect to for HTTPS/TLS connections.</value>
        [Description("Connects to the database on the Transmission Control Protocol/Internet Protocol (TCP/IP) port specified for HTTPS/TLS connections.")]
        [DisplayName("Https Port")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string HttpsPort
        {
            get 
            {
                return PropertyManagerInternal.HttpsPort;
            }
            set 
            {
                // Held as a string, unlike FirewallPort, which is an int.
                PropertyManagerInternal.HttpsPort = value;

                SetValue("Https Port", value);
            }
        }






        /// <summary>
        /// Optional connection property that adds a mock DUAL table.
        /// </summary>
        /// <value>
        /// <para>
        /// <h1>Note</h1>
        /// This property will not appear in the results for GetSchemaTable.
        /// </para></value>
        [DisplayName("Include Dual Table")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DefaultValue(false)]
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
        /// Set this to true to use Single Sign On.
        /// </summary>
        /// <value>The SingleSignOn value. The default value is (System.String.Empty).</value>
        [DefaultValue("")]
        [DisplayName("Integated Security")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Set this to true to use Single Sign On.")]
        [Category("Authentication")]
        public string IntegatedSecurity
        {
            get 
            {
                return PropertyManagerInternal.IntegatedSecurity;
            }
            set 
            {
                // The property and key keep the spelling "Integated"; the key normalises to
                // "integatedsecurity", and that is the spelling lookups must use.
                PropertyManagerInternal.IntegatedSecurity = value;

                SetValue("Integated Security", value);
            }
        }






        /// <summary>
        /// The maximum length of a primary key column. Tools will not include primary key columns longer than this length in generated queries.
        /// </summary>
        /// <value><para>WHERE/JOIN clause restriction for PRIMARY KEY columns.</para></value>
        [DefaultValue(255)]
        [DisplayName("Limit Key Size")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("The maximum length of a primary key column.")]
        public int LimitKeySize
        {
            get 
            {
                return PropertyManagerInternal.LimitKeySize;
            }
            set 
            {
                // The default is 255.
                PropertyManagerInternal.LimitKeySize = value;

                SetValue("Limit Key Size", value);
            }
        }






        /// <summary>
        /// Can be used to set the path for files containing schema definitions for tables, views, and stored procedures. Can be a relative or absolute path.
        /// </summary>
        /// <value>The Location of the schema files. The default value is "%APPDATA%\CData\Teradata Data Provider\Schema".</value>
        [Category("Schema")]
        [DisplayName("Location")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [DefaultValue(@"%APPDATA%\CData\Teradata Data Provider\Schema")]
        [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        public string Location
        {
            get 
            {
                return PropertyManagerInternal.Location;
            }
            set 
            {
                // The default contains an unexpanded %APPDATA% token, just as CacheLocation does.
                PropertyManagerInternal.Location = value;

                SetValue("Location", value);
            }
        }






        /// <summary>
        /// A string describing a location where logging should occur.
        /// </summary>
        /// <value>The logfile name. The default value is (System.String.Empty).</value>
        [Category("Logging")]
        [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [DisplayName("Logfile")]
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
        /// Can be used to include only desired modules in the log file, delimited by semicolons. By default, all modules will be included.
        /// </summary>
        /// <value>The log modules to include. The default value is (System.String.Empty).</value>
        [DisplayName("Log Modules")]
        [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        [Category("Logging")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string LogModules
        {
            get 
            {
                return PropertyManagerInternal.LogModules;
            }
            set 
            {
                // Semicolon-separated module names kept as one string. A semicolon inside the
                // value may need quoting when it is written into a connection string.
                PropertyManagerInternal.LogModules = value;

                SetValue("Log Modules", value);
            }
        }






        /// <summary>
        /// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        /// <value>
        /// <para>True if we want to map a TdBigInt to String in ado.Net provider; else false.</para>
        /// </value>
        [DefaultValue(false)]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        [DisplayName("Map Bigint To Varchar")]
        [Category("")]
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
        /// <value>
        /// <para>True if we want to map a Long(64 bit integer) to Int32 ado.Net provider else false.</para>
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        [DefaultValue(false)]
        [Category("")]
        [DisplayName("Map To Int")]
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
        /// This property controls whether or not a column is returned as SQL_LONGVARCHAR. By default, this is -1.
        /// </summary>
        /// <value><para><ul><li>True to map a column to SQL_LONGVARCHAR instead of SQL_VARCHAR
        /// False to map a column to SQL_VARCHAR and reduce overhead for driver.</li></ul></para></value>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("-1")]
        [Category("")]
        [DisplayName("Map To Long Varchar")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        public string MapToLongVarchar
        {
            get 
            {
                return PropertyManagerInternal.MapToLongVarchar;
            }
            set 
            {
                // Held as a string with the default "-1", not as a bool.
                PropertyManagerInternal.MapToLongVarchar = value;

                SetValue("Map To Long Varchar", value);
            }
        }






        /// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
        /// </summary>
        /// <value>
        /// <para>WVarchar generate Unicode code which is required for Chinese, Russian, and other characters, but SQL_VARCHAR will not.</para></value>
        [Category("")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        [DisplayName("Map To WVarchar")]
        [DefaultValue(true)]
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
        /// Used to set the maximum precision of a decimal that can be retrieved from Teradata
        /// </summary>
        /// <value>The maximum decimal precision value.
        /// </value>
        [DefaultValue("")]
        [DisplayName("Max Decimal Precision")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Used to set the maximum precision of a decimal that can be retrieved from Teradata.")]
        [Category("")]
        public string MaxDecimalPrecision
        {
            get 
            {
                return PropertyManagerInternal.MaxDecimalPrecision;
            }
            set 
            {
                PropertyManagerInternal.MaxDecimalPrecision = value;

                SetValue("Max Decimal Precision", value);
            }
        }






        /// <summary>
        /// This connection property allows you to set the maximum column size.
        /// </summary>
        /// <value><para>If a column is larger than this value, it will be returned as SQL_LONGVARCHAR. This also applies to parameter sizes in prepared commands.</para>
        /// <para>The value of this property's default is 16000.</para></value>
        [DisplayName("Maximum Column Size")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(16000)]
        [Description("The maximum column size.")]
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
        /// The maximum number of log files kept by the provider. Once reached, the oldest log file will be deleted to make space for new a new one. Defaults to -1.
        /// </summary>
        /// <value><para>The Max Log File Count placed on the provider, default is -1. </para></value>
        [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [Category("Logging")]
        [DefaultValue(-1)]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Max Log File Count")]
        public int MaxLogFileCount
        {
            get 
            {
                return PropertyManagerInternal.MaxLogFileCount;
            }
            set 
            {
                // The default is -1.
                PropertyManagerInternal.MaxLogFileCount = value;

                SetValue("Max Log File Count", value);
            }
        }






        /// <summary>
        /// The maximum size a log file can grow to before a new log file is created.  The size specification can be in bytes or greater, such as 10 MB.  Upon reaching the maximum size, a new log will be opened with the date and time appended to the name.  Defaults to 100MB.
        /// </summary>
        /// <value><para>The Max Log File Size that will be placed on the driver, default is 100MB.</para></value>
        [DefaultValue("100MB")]
        [DisplayName("Max Log File Size")]
        [Category("Logging")]
        [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize
        {
            get 
            {
                return PropertyManagerInternal.MaxLogFileSize;
            }
            set 
            {
                // Size text such as "100MB" is passed through unparsed.
                PropertyManagerInternal.MaxLogFileSize = value;

                SetValue("Max Log File Size", value);
            }
        }






        /// <summary>
        /// The maximum number of rows returned for queries without aggregation or GROUP BY clauses. By default, this is -1, which indicates no limit.
        /// </summary>
        /// <value><para>If set, bounds the maximum number of rows returned by a query without aggregation or GROUP BY clauses.</para><para>The default value of this property is -1, or that no limit is set.</para></value>
        [DisplayName("Max Rows")]
        [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(-1)]
        public int MaxRows
        {
            get 
            {
                return PropertyManagerInternal.MaxRows;
            }
            set 
            {
                // -1, the default, means no row limit.
                PropertyManagerInternal.MaxRows = value;

                SetValue("Max Rows", value);
            }
        }






        /// <summary>
        /// (Obsolete) The number of seconds that must elapse before a connection attempt is made to a node previously marked as unavailable.
        /// </summary>
        /// <value><para>The node down timeout in seconds. The default value is 900 seconds, (15 minutes).</para></value>
        [Description("(Obsolete) the number of seconds that must elapse before a connection attempt is made to a node previously marked as unavailable.")]
        [DisplayName("Node Down Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(900)]
        public int NodeDownTimeout
        {
            get 
            {
                return PropertyManagerInternal.NodeDownTimeout;
            }
            set 
            {
                PropertyManagerInternal.NodeDownTimeout = value;

                SetValue("Node Down Timeout", value);
            }
        }






        /// <summary>
        /// Offline or live mode. Use this to retrieve data from cache database instead of the live database. By default, Offline is false.
        /// </summary>
        /// <value><para>Indicates whether operating in the offline mode.  The default value is false (Not use the Offline use live mode).</para></value>
        [Description("Get the data from the specified cache database instead of live Teradata data.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Category("Caching")]
        [DisplayName("Offline")]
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
        /// Specifies additional hidden properties that are not required for the majority of cases.
        /// </summary>
        /// <value>Several hidden properties for special use cases. The default value is (System.String.Empty).</value>
        [DisplayName("Other")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        public string Other
        {
            get 
            {
                return PropertyManagerInternal.Other;
            }
            set 
            {
                // Semicolon-separated extra settings held as one string value, apart from the
                // undocumented-key dictionary.
                PropertyManagerInternal.Other = value;

                SetValue("Other", value);
            }
        }






        /// <summary>
        /// Sets the password for the Teradata Database account being used to access the Teradata Database. This property is blocked if LogMech is JWT.
        /// </summary>
        /// <value>The password associated with the database account used to access. The default value is (System.String.Empty).</value>
        [DisplayName("Password")]
        [Category("Authentication")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
        [Description("Specifies the password of the authenticating user account.")]
        [PasswordPropertyText(true)]
        public string Password
        {
            get 
            {
                return PropertyManagerInternal.Password;
            }
            set 
            {
                // Hidden in editors like FirewallPassword, and written into the rebuilt
                // ConnectionString whenever ShouldSerialize accepts the key.
                PropertyManagerInternal.Password = value;

                SetValue("Password", value);
            }
        }






        /// <summary>
        /// Retains sensitive authentication information, like the password, in the connection string. When set to true, System.Data.System.Data.TeradataClient.TeradataConnection objects will return connection strings with any authentication credentials intact.
        /// </summary>
        /// <value><para>A Boolean value that indicates whether System.Data.System.Data.TeradataClient.TeradataConnection objects will return connection strings with sensitive security authentication and relevant information intact. The default value is <b>false</b>.</para>
        /// </value>
        [Category("")]
        [DisplayName("Persist Security Info")]
        [Description("Set this to true to persist sensitive authentication information (false by default).")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool PersistSecurityInfo
        {
            get 
            {
                return PropertyManagerInternal.PersistSecurityInfo;
            }
            set 
            {
                // Only stored here. Nothing in this class strips credentials based on it.
                PropertyManagerInternal.PersistSecurityInfo = value;

                SetValue("Persist Security Info", value);
            }
        }






        /// <summary>
        /// Connects to the Teradata Database on the TCP/IP port specified. The default Teradata Database port is 1025.
        /// </summary>
        /// <value>The port on which to listen. The default value is "1025".</value>
        [DefaultValue("1025")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Connects to the Teradata Database on the TCP/IP port specified. The default Teradata Database port is 1025.")]
        [DisplayName("Port")]
        [Category("Authentication")]
        public string Port
        {
            get 
            {
                return PropertyManagerInternal.Port;
            }
            set 
            {
                // Held as a string with the default "1025".
                PropertyManagerInternal.Port = value;

                SetValue("Port", value);
            }
        }






        /// <summary>
        /// Specifies the profile name to access supported properties from the application configuration file.
        /// </summary>
        /// <value>The ProfileName value. The default value is (System.String.Empty).</value>
        [Category("")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Profile Name")]
        [Description("Specifies the profile name to access supported properties from the application configuration file.")]
        public string ProfileName
        {
            get 
            {
                return PropertyManagerInternal.ProfileName;
            }
            set 
            {
                PropertyManagerInternal.ProfileName = value;

                SetValue("Profile Name", value);
            }
        }






        /// <summary>
        /// Query Bands are defined at the connection level.
        /// </summary>
        /// <value>The QueryBand value. The default value is (System.String.Empty).</value>
        [DisplayName("Query Band")]
        [Description("Gets or sets the Query Bands that are to be defined at the connection level.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string QueryBand
        {
            get 
            {
                return PropertyManagerInternal.QueryBand;
            }
            set 
            {
                PropertyManagerInternal.QueryBand = value;

                SetValue("Query Band", value);
            }
        }






        /// <summary>
        /// Passes the query to the Teradata server as is.
        /// </summary>
        /// <value>The QueryPassthrough value. The default value is <b>true</b>.
        /// </value>
        [DisplayName("Query Passthrough")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("This option passes the query to the Teradata server as is.")]
        [DefaultValue(true)]
        public bool QueryPassthrough
        {
            get 
            {
                return PropertyManagerInternal.QueryPassthrough;
            }
            set 
            {
                PropertyManagerInternal.QueryPassthrough = value;

                SetValue("Query Passthrough", value);
            }
        }






        /// <summary>
        /// If true, read ahead is enabled; if false, read ahead is disabled. By default, ReadAhead is true.
        /// </summary>
        /// <value>The ReadAhead value. The default value is <b>true</b>.</value>
        [Category("")]
        [DisplayName("Read Ahead")]
        [DefaultValue(true)]
        [Description("Enables additional buffering of results, while the current buffer is consumed by an application. True by default.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ReadAhead
        {
            get 
            {
                return PropertyManagerInternal.ReadAhead;
            }
            set 
            {
                PropertyManagerInternal.ReadAhead = value;

                SetValue("Read Ahead", value);
            }
        }






        /// <summary>
        /// Turns read-only access to Teradata from the provider.
        /// </summary>
        /// <value>The ReadOnly value. The default value is <b>false</b>.</value>
        [DisplayName("Readonly")]
        [Description("Toggles read-only access to Teradata from the provider.")]
        [Category("")]
        [DefaultValue(false)]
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
        /// Sets Recoverable Network Protocol (RNP) and Redrive properties used during a network error or database failure.
        /// </summary>
        /// <value>RNP and Recovery properties. The default value is (System.String.Empty).</value>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Recovery")]
        [Description("Sets Recoverable Network Protocol (RNP) and Redrive properties used during a network error or database failure.")]
        [DefaultValue("")]
        [Category("")]
        public string Recovery
        {
            get 
            {
                return PropertyManagerInternal.Recovery;
            }
            set 
            {
                PropertyManagerInternal.Recovery = value;

                SetValue("Recovery", value);
            }
        }






        /// <summary>
        /// If this is <br/>FALSE</br>, the curent value in TeradataCommand.CommandTimeout is used during the reconnection process. If this is <br/>TRUE</br>, RECOVERY_TIMEOUT value will be supplied during reconnect regardless of the value TeradataCommand.CommandTimeout. As usual, if the value of TeradataCommand.CommandTimeout is <br/>0</br> ( infinite), then no timeout on the point of reconnection will occur.
        /// </summary>
        /// <value><para>TRUE is the default and a finite timeout will override the CommandTimeout.</para>
        /// <para>FALSE is set, the CommandTimeout value will be adhered to during the recovery process, i.e. a finite CommandTimeout value will not be extended.</para></value>
        [DefaultValue(true)]
        [DisplayName("Recovery Command Timeout Override")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Enables a RecoveryTimeout value to be supplied during reconnection for commands that contain a finite CommandTimeout . True by default.")]
        [Category("")]
        public bool RecoveryCommandTimeoutOverride
        {
            get 
            {
                return PropertyManagerInternal.RecoveryCommandTimeoutOverride;
            }
            set 
            {
                PropertyManagerInternal.RecoveryCommandTimeoutOverride = value;

                SetValue("Recovery Command Timeout Override", value);
            }
        }






        /// <summary>
        /// This represents the adjustment in the Recovery Interval period from the preceding Interval period. The Factor is an additive Factor in seconds. The default value is 2 seconds.
        /// </summary>
        /// <value><para>Specifies the time factor in seconds as the recovery interval period factor from the preceding interval </para></value>
        [Description("This represents the adjustment in the recovery interval period from the preceding interval period. The factor is an additive factor in seconds (2 by default).")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(2)]
        [DisplayName("Recovery Interval Factor")]
        [Category("")]
        public int RecoveryIntervalFactor
        {
            get 
            {
                return PropertyManagerInternal.RecoveryIntervalFactor;
            }
            set 
            {
                // Per the attributes, an additive step in seconds, 2 by default. Starting at 2
                // with a factor of 2, the intervals would be 2, 4, 6 and so on up to
                // RecoveryMaximumInterval.
                PropertyManagerInternal.RecoveryIntervalFactor = value;

                SetValue("Recovery Interval Factor", value);
            }
        }






        /// <summary>
        /// This represents the maximum interval time in seconds to wait while attempting to reconnect to the database. The default value is 32 seconds.
        /// </summary>
        /// <value><para>Specifies the maximum Recovery Interval Period in seconds.</para></value>
        [DisplayName("Recovery Maximum Interval")]
        [Description("This represents the maximum interval time in seconds to wait while attempting to reconnect to the database.")]
        [DefaultValue(32)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        public int RecoveryMaximumInterval
        {
            get 
            {
                return PropertyManagerInternal.RecoveryMaximumInterval;
            }
            set 
            {
                // Upper bound for the recovery interval, 32 seconds by default.
                PropertyManagerInternal.RecoveryMaximumInterval = value;

                SetValue("Recovery Maximum Interval", value);
            }
        }






        /// <summary>
        /// This represents the starting time interval in seconds after which an attempt to reconnect is done. The default value is 2 seconds.
        /// </summary>
        /// <value><para> Time factor in seconds for the starter interval period</para></value>
        [DefaultValue(2)]
        [Category("")]
        [Description("The starting time interval (in seconds) after which an attempt to retry a reconnection is performed.")]
        [DisplayName("Recovery Start Interval")]
        [RefreshProperties(RefreshProperties.All)]
        public int RecoveryStartInterval
        {
            get 
            {
                return PropertyManagerInternal.RecoveryStartInterval;
            }
            set 
            {
                PropertyManagerInternal.RecoveryStartInterval = value;

                SetValue("Recovery Start Interval", value);
            }
        }






        /// <summary>
        /// The time in seconds to wait for a recoverable network protocol (RNP) reconnection to the Teradata Database. You can set a zero (0) value for this property to wait indefinitely for a reconnection.The default value is 1200 seconds (20 minutes).
        /// </summary>
        /// <value><para>Recovery timeout period in seconds used for reconnecting a session.</para></value>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(1200)]
        [DisplayName("Recovery Timeout")]
        [Description("Recovery timeout in seconds used to re-establish a connection.")]
        public int RecoveryTimeout
        {
            get 
            {
                return PropertyManagerInternal.RecoveryTimeout;
            }
            set 
            {
                // Seconds; per the attributes 0 waits without limit, and the default is 1200.
                PropertyManagerInternal.RecoveryTimeout = value;

                SetValue("Recovery Timeout", value);
            }
        }






        /// <summary>
        /// Gets and sets the initial size of the internal communication data buffers.
        /// </summary>
        /// <value><para>The size of the response buffer. The default value is 65000.</para></value>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("Gets and sets the initial size of the internal communication data buffers.")]
        [DefaultValue(65000)]
        [DisplayName("Response Buffer Size")]
        public int ResponseBufferSize
        {
            get 
            {
                return PropertyManagerInternal.ResponseBufferSize;
            }
            set 
            {
                // The default is 65000.
                PropertyManagerInternal.ResponseBufferSize = value;

                SetValue("Response Buffer Size", value);
            }
        }






        /// <summary>
        /// Set RestrictToDefaultDatabase to true to restrict schema queries invoking GetSchema to the default database. By default, RestrictToDefaultDatabase is false.
        /// </summary>
        /// <value>Determines whether restrict to default database. The default value is false.
        /// </value>
        [Description("Set this to true to restrict schema queries invoking GetSchema to the default database (false by default).")]
        [DisplayName("Restrict To Default Database")]
        [DefaultValue(false)]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public bool RestrictToDefaultDatabase
        {
            get 
            {
                return PropertyManagerInternal.RestrictToDefaultDatabase;
            }
            set 
            {
                PropertyManagerInternal.RestrictToDefaultDatabase = value;

                SetValue("Restrict To Default Database", value);
            }
        }






        /// <summary>
        /// Specifies the runtime key for licensing the provider. If this property is not set or contains an invalid value, the license manager defaults to the standard licensing method. This property is only required in environments where the standard licensing method is unsupported or requires the runtime key.
        /// </summary>
        /// <value>The RTK value. The default value is (System.String.Empty).</value>
        [DisplayName("RTK")]
        [Category("")]
        [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string RTK
        {
            get 
            {
                string tmp = PropertyManagerInternal.RTK;
                return tmp;
            }
            set 
            {
                // Stored and serialised like any other typed value.
                PropertyManagerInternal.RTK = value;
                SetValue("RTK", value);
            }
        }






        /// <summary>
        /// This is used to set and specify the .NET Encoder of a System.Data.System.Data.TeradataClient.TeradataConnection.
        /// </summary>
        /// <value><para>The .NET Text Encoder for a connection.</para></value>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [DisplayName("Session Character Set")]
        [Description("Gets or sets the character encoding (Text.Encoding) for the connection.")]
        public string SessionCharacterSet
        {
            get 
            {
                return PropertyManagerInternal.SessionCharacterSet;
            }
            set 
            {
                PropertyManagerInternal.SessionCharacterSet = value;

                SetValue("Session Character Set", value);
            }
        }






        /// <summary>
        /// Sets the session mode to be run during the given session.
        /// </summary>
        /// <value>
        /// <para>Teradata Session Mode.</para>
        /// 
        /// <para>
        /// <table><tr><td>Type</td><td>String</td></tr></table>
        /// </para>
        /// </value>
        [Category("")]
        [Description("Specifies the session mode on a Teradata Database V2R2.0 or later system. The selected mode applies for the duration of the session.")]
        [DefaultValue("")]
        [DisplayName("Session Mode")]
        [RefreshProperties(RefreshProperties.All)]
        public string SessionMode
        {
            get 
            {
                return PropertyManagerInternal.SessionMode;
            }
            set 
            {
                PropertyManagerInternal.SessionMode = value;

                SetValue("Session Mode", value);
            }
        }






        /// <summary>
        /// Specifies the file name of a PEM file that contains Certificate Authority (CA) certificates for use with SSLMODE=VERIFY-CA or VERIFY-FULL.
        /// </summary>
        /// <value><para>The SSL certification authorities for the system. The default value is (System.String.Empty).</para></value>
        [DisplayName("Ssl Ca")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [Description("Specifies the file name of a PEM file that contains Certificate Authority (CA) certificates for use with SSLMODE=VERIFY-CA or VERIFY-FULL.")]
        public string SslCa
        {
            get 
            {
                return PropertyManagerInternal.SslCa;
            }
            set 
            {
                PropertyManagerInternal.SslCa = value;
                SetValue("Ssl Ca", value);
            }
        }






        /// <summary>
        /// Specifies a directory of PEM files that contain Certificate Authority (CA) certificates for use with SSLMODE=VERIFY-CA or VERIFY-FULL.
        /// </summary>
        /// <value><para>The SSL certification authorities for the system. The default value is "".</para></value>
        [Category("")]
        [DefaultValue("")]
        [DisplayName("Ssl Ca Path")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies a directory of PEM files that contain Certificate Authority (CA) certificates for use with SSLMODE=VERIFY-CA or VERIFY-FULL.")]
        public string SslCaPath
        {
            get 
            {
                return PropertyManagerInternal.SslCaPath;
            }
            set 
            {
                PropertyManagerInternal.SslCaPath = value;
                SetValue("Ssl Ca Path", value);
            }
        }






        /// <summary>
        /// Specifies the mode to use for connections to the database.
        /// </summary>
        /// <value><para>The SSL Operation mode.</para></value>
        [DefaultValue("")]
        [Category("")]
        [DisplayName("Ssl Mode")]
        [CandidateValue("DISABLE,ALLOW,PREFER,REQUIRE,VERIFY-CA,VERIFY-FULL,")]
        [Description("Specifies the mode for connections to the database.")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(TeradataConnectionStringBuilderConverter))]
        public string SslMode
        {
            get 
            {
                return PropertyManagerInternal.SslMode;
            }
            set 
            {
                // Candidates are DISABLE, ALLOW, PREFER, REQUIRE, VERIFY-CA and VERIFY-FULL; the
                // default is an empty string.
                PropertyManagerInternal.SslMode = value;
                SetValue("Ssl Mode", value);
            }
        }






        /// <summary>
        /// Specifies the TLS protocol to use for HTTPS connections. Supported protocols:TLS, TLSv1.0, TLSv1.1, TLSv1.2.HttpsPort and SslProtocol can be used instead of SslMode for SSL (HTTPS) connections.
        /// </summary>
        /// <value><para>The SSL protocol for a connection.</para></value>
        [DisplayName("Ssl Protocol")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the TLS protocol for HTTPS/TLS connections.")]
        [DefaultValue("")]
        [Category("")]
        public string SslProtocol
        {
            get 
            {
                return PropertyManagerInternal.SslProtocol;
            }
            set 
            {
                PropertyManagerInternal.SslProtocol = value;

                SetValue("Ssl Protocol", value);
            }
        }






        /// <summary>
        /// The Tables property can be set to restrict the tables reported to a subset of all available tables. Tables accepts a comma-separated list of tables.
        /// </summary>
        /// <value>The Tables value. The default value is (System.String.Empty).</value>
        [Category("Schema")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [DefaultValue("")]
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
        /// Specifies the amount of time, in seconds, that the provider waits for a server response before throwing a generic timeout error. The default is 60 seconds. To turn off the timeout, set this connection string property to 0.
        /// </summary>
        /// <value>The Timeout value in seconds. The default value is 60.</value>
        [DefaultValue(60)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Timeout")]
        [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
        public int Timeout
        {
            get 
            {
                return PropertyManagerInternal.Timeout;
            }
            set 
            {
                // Seconds; per the attributes 0 turns the timeout off, and the default is 60.
                PropertyManagerInternal.Timeout = value;

                SetValue("Timeout", value);
            }
        }






        /// <summary>
        /// This property allows all identifiers to be reported in uppercase. By default, this is false. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        /// <value><para>If set to true, All of the Identifiers (Schema,TableName,ColumnName) will be reported as upper case.</para></value>
        [DefaultValue(false)]
        [Category("")]
        [DisplayName("Upper Case Identifiers")]
        [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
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
        /// Provides for additional result set metadata from the GetSchemaTable method.
        /// </summary>
        /// <value>Gets or sets a Boolean value that indicates whether the GetSchemaTable method returns additional result set metadata. The default value is true.
        /// </value>
        [Description("Gets or sets a Boolean value that indicates whether the GetSchemaTable method returns additional result set metadata (default: true).")]
        [Category("")]
        [DefaultValue(true)]
        [DisplayName("Use Enhanced Schema Table")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseEnhancedSchemaTable
        {
            get 
            {
                return PropertyManagerInternal.UseEnhancedSchemaTable;
            }
            set 
            {
                PropertyManagerInternal.UseEnhancedSchemaTable = value;
                SetValue("Use Enhanced Schema Table", value);
            }
        }






        /// <summary>
        /// Sets the user ID of the Teradata Database account being used to access a Teradata Database.
        /// </summary>
        /// <value>The UserId associated with Teradata Database for the connection. The default value is (System.String.Empty).</value>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DisplayName("User")]
        [DefaultValue("")]
        [Description("Specifies the user ID of the authenticating Teradata user account.")]
        [MyBrowsable]
        public string User
        {
            get 
            {
                return PropertyManagerInternal.User;
            }
            set 
            {
                // Recorded as "user". The undocumented "uid" and "username" keys are stored
                // separately and are not linked to it.
                PropertyManagerInternal.User = value;

                SetValue("User", value);
            }
        }






        /// <summary>
        /// Specifies which Data Dictionary views should be queried to return result sets from DatabaseMetaData methods.
        /// </summary>
        /// <value>The UseXViews value. The default value is (System.String.Empty).</value>
        [DisplayName("Use XViews")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("Specifies which Data Dictionary views should be queried to return result sets from DatabaseMetaData methods.")]
        public string UseXViews
        {
            get 
            {
                return PropertyManagerInternal.UseXViews;
            }
            set 
            {
                PropertyManagerInternal.UseXViews = value;

                SetValue("Use XViews", value);
            }
        }






        /// <summary>
        /// The verbosity level that is used by the provider.  The amount of information that is logged is dependant on the verbosity level.  The value can be between one (minimal logging) and five (maximum logging).
        /// </summary>
        /// <value>If set, specifies the verbosity level of the log file--the amount of information recorded. 5 is maximum detail and 1 is minimal detail.</value>
        [DisplayName("Verbosity")]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [DefaultValue("1")]
        public string Verbosity
        {
            get 
            {
                return PropertyManagerInternal.Verbosity;
            }
            set 
            {
                // A string in the range "1" to "5" per the attributes; the default is "1". It is
                // not parsed here.
                PropertyManagerInternal.Verbosity = value;
                SetValue("Verbosity", value);
            }
        }






        /// <summary>
        /// The Views property can be set to restrict the views reported to a subset of the available tables. Views accepts a comma-separated list of views.
        /// </summary>
        /// <value>The Views value. The default value is (System.String.Empty).</value>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Views")]
        [Category("Schema")]
        [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [DefaultValue("")]
        public string Views
        {
            get 
            {
                return PropertyManagerInternal.Views;
            }
            set 
            {
                // Comma-separated view names passed through as one string, like Tables and
                // BrowsableSchemas.
                PropertyManagerInternal.Views = value;

                SetValue("Views", value);
            }
        }
        #endregion






        #region DbConnectionStringBuilder (override)
        /// <summary>
        /// Indexer to TeradataConnectionStringBuilder class.
        /// </summary>
        /// <value>The indexed value from TeradataConnectionStringBuilder.</value>
        public override object this[string key]
        {
            // A known keyword whose value was never set returns null instead of throwing. Only
            // unknown keywords throw.
            get 
            {
                object value = null;
                if (TryGetValue(key, out value))
                {
                    return value;
                }
                throw InvalidKeyword(key);
            }
            // Writes go through the same normalisation and routing as TrySetValue, and an unknown
            // keyword throws instead of returning false.
            set 
            {
                if (!TrySetValue(key, value))
                {
                    throw InvalidKeyword(key);
                }
            }
        }



        /// <summary>
        /// Clears the contents of the underlying DbConnectionStringBuilder of the TeradataConnectionStringBuilder class.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // Resets the typed values in the manager and drops the undocumented and user-input
            // records. The cached Keys list is kept.
            PropertyManagerInternal.ClearProperty();
            _undocumentedProperties = null;
            _userInputProperties = null;
        }

        /// <summary>
        /// Gets the Keys in the TeradataConnectionStringBuilder class.
        /// </summary>
        /// <value>The Keys of the TeradataConnectionStringBuilder class.</value>
        public override ICollection Keys
        {
            // The list comes from the manager that exists on the first read and is reused on every
            // later read, including in the ConnectionString getter.
            get 
            {
                if (_validKeyWords == null)
                {
                    List<string> boolPds = PropertyManagerInternal.GetListProperies();

                    _validKeyWords = new ReadOnlyCollection<string>(boolPds.ToArray());
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// Removes the entry with the specified key from the TeradataConnectionStringBuilder.DbConnectionStringBuilder instance.
        /// </summary>
        /// <param name="key">The key of the key/value pair to be removed from the connection string in this TeradataConnectionStringBuilder</param>
        /// <returns><i>true</i> if the key existed within the connection string and was removed; <i>false</i> if the key did not exist.</returns>
        public override bool Remove(string key)
        {
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // && short-circuits, so the manager is only asked to remove the key when the base
            // actually held it. True needs both removals to succeed; the base entry stays removed
            // even when the result is false.
            string displayName = PropertyManagerInternal.GetFullName(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            if (base.Remove(key) && PropertyManagerInternal.RemoveProperty(key)) //base.Remove(key) returns false when there is nothing to remove
            {
                return true;
            }
            else
            {
                return false;
            }
        }




        /// <summary>
        /// Determines whether the TeradataConnectionStringBuilder contains a specific key.
        /// </summary>
        /// <param name="keyword">The key to locate in the TeradataConnectionStringBuilder.</param>
        /// <returns>true if the TeradataConnectionStringBuilder contains an entry with the specified key; otherwise false.</returns>
        public override bool ContainsKey(string keyword)
        {
            // Typed keywords are answered by the manager first. Only keys it does not know fall
            // back to the base dictionary, which holds keys as they were passed to SetValue.
            if (PropertyManagerInternal.ContainsKeyword(keyword))
            {
                return true;
            }
            else
            {
                return base.ContainsKey(keyword);
            }
        }
      	
        #endregion

        #region private methods

        /// <summary>
        /// Finds the platform that the property manager is built for by scanning the raw connection
        /// string for the literal key "EvdeFenApp". The search is ordinal and case-sensitive, so a
        /// differently cased key is not found and the result is "odbc". Example:
        /// "user=a;EvdeFenApp=abc;port=1" gives "abc".
        /// </summary>
        private static string GetPlatform(string connString)
        {
            // Fallback platform, returned when the marker key is absent, has no '=', or has
            // nothing after its '='.
            string platformString = "odbc";
            //it means the product is odbc, we need to find the cdataapp property to check.
            int indexPlatform = connString.IndexOf("EvdeFenApp");
            // Length of the marker key, used to look at the character right after it.
            int platformLen = "EvdeFenApp".Length;
            // Match only when the name is followed directly by a space or '=', so a longer key
            // that begins with the same letters is not taken for it. The length check comes first
            // so that indexing the next character can never run past the end of the string.
            if (indexPlatform > -1 && (indexPlatform + platformLen < connString.Length && (connString[indexPlatform + platformLen] == ' ' || (connString[indexPlatform + platformLen] == '='))))
            {
                // The value runs to the next ';' after the marker. With no ';' it runs to the end
                // of the string.
                int endindex = connString.IndexOf(";", indexPlatform);
                string platformStr = String.Empty;
                if (endindex > -1)
                {
                    platformStr = connString.Substring(indexPlatform, endindex - indexPlatform);
                }
                else
                {
                    platformStr = connString.Substring(indexPlatform);
                }
                // The first '=' in the slice separates key from value. A space before '=' is
                // allowed, so "EvdeFenApp =abc" also gives "abc".
                int indexEqualSymbol = platformStr.IndexOf("=");
                // The value is not trimmed, so "EvdeFenApp= abc" gives " abc". A trailing '='
                // with nothing after it keeps the "odbc" fallback.
                if (indexEqualSymbol > -1 && indexEqualSymbol + 1 < platformStr.Length)
                {
                    platformString = platformStr.Substring(indexEqualSymbol + 1);
                }
            }
            // Always non-null, so InitializePropertyManager never gets a null platform from this
            // path.
            return platformString;
        }
        /// <summary>
        /// Returns <see cref="Exception">exception</see> that should be raised if asking for an invalid keyword. 
        /// </summary>
        /// <param name="keyword">keyword name</param>
        /// <returns></returns>
        private Exception InvalidKeyword(string keyword)
        {
            // The message names the keyword as the caller gave it, before normalisation.
            Exception ex = new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
            return ex;
        }

        /// <summary>
        /// Every typed setter ends here, after it has updated the property manager. The base entry
        /// keeps the key exactly as given; the user-input record gets the normalised key.
        /// </summary>
        private void SetValue(string key, object value)
        {
            // Values are stored in the base as current-culture text, and a null value stays null
            // rather than becoming "".
            base[key] = (value == null ? null : Convert.ToString(value));

            //Save the user properties
            //The key inside base dictionary is not trimmed and lower cased.
            //When we run circle to add the properties into connection string, we will use the original keyword with spaces and lower case.
            //But if user uses the value of keyword.. with spaces and upper case. Like: builder[" Data SOURCE "] = "test", 
            //We will also call SetValue function to add the property into base dictionary, but key is " dAtA SOURCE"
            //When we run circle, will add "Data Source=test" into final connection string.
            //While if we directly use dictionary to set val, ot must use "datasource" with lower and no space trimmed
            //If we use the full name, it will cause case issue.
            //Our own code always use "fullname & trim-space" to record the value, while user may use the "provider connection unsupported properties" in any case.
            //So our record usually keeps with app connection builder, but provider unsupported property may cause issue.
            string valueKeyword = regex.Replace(key, string.Empty).ToLowerInvariant();
            // Records what the user set, under the normalised key and with the original object
            // value, not the text form.
            UserInputProperties.AddProperty(valueKeyword, value);
        }

        /// <summary>
        /// Attempts to retrieve the value at the given keyword index.
        /// </summary>
        /// <param name="key">Index to get</param>
        /// <param name="value">Value at the given keyword</param>
        /// <returns>True if keyword exists, false otherwise.</returns>
        public override bool TryGetValue(string key, out object value)
        {
            // Keys are normalised by removing all whitespace and lower-casing, so " Data SOURCE "
            // and "datasource" look up the same entry.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            bool foundKeyword = false;
            value = null;

            // Lookup order: typed settings first, then the fixed undocumented list, then any
            // "_persist_" key. The first match wins.
            if (PropertyManagerInternal.TryGetValue(key, out value))
            {
                foundKeyword = true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key))
            {

                // A key on the list that was never set still counts as found, with a null value.
                // Callers must not treat true as meaning that a value exists.
                if (UndocumentedProperties.ContainsKey(key))
                {
                    value = UndocumentedProperties[key];
                }
                else
                {
                    // By default "ReturnCatalog" should be "False", as the base first will try to get value from base colletion, and they need all property values trimmed and in lowercase.
                    // When the key dose not exist in base collection, it will return false, and we will try to get from undocumented property list from this class.
                    //When no one set catalog value, it can not be found in either base collection nor this one, so now we will also retur false. 

                    value = null;
                }
                foundKeyword = true;
            }
            else if (key.StartsWith("_persist_"))//we'll skip the  failure condition for undocumented peroperties
            {
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                foundKeyword = true;
            }
            else
            {
                // Unknown key. The indexer turns this false into an ArgumentException.
                foundKeyword = false;
            }
            return foundKeyword;
        }
        /// <summary>
        /// Created lazily so that Clear can drop it by setting the field to null. The next access
        /// starts from an empty dictionary.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                if (_undocumentedProperties == null)
                    _undocumentedProperties = new Dictionary<string, string>();

                return _undocumentedProperties;
            }
        }


        /// <summary>
        /// Same lazy pattern as the undocumented values: Clear nulls the field and the next
        /// SetValue starts a fresh set.
        /// </summary>
        internal ParameterSet UserInputProperties
        {
            get
            {
                if (_userInputProperties == null)
                    _userInputProperties = new ParameterSet();

                return _userInputProperties;
            }
        }


        private List<string> _providerUndocumentedPropertyList = null;
        /// <summary>
        /// Built once on first use and then shared by reads, writes and serialisation for the life
        /// of the instance.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                if (_providerUndocumentedPropertyList == null)
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// All entries are lower case with no spaces, because they are compared against keys
        /// normalised with the whitespace regex and ToLowerInvariant. A new entry written with
        /// capitals or spaces would never match. The list is also the order in which undocumented
        /// values are written out.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            // List.Contains is an ordinal, case-sensitive linear search, so the exact spelling of
            // each entry matters.
            return new List<string>(new string[]
            {
             "allownormalizebitasbool",
             "allowreadonlycolumnsinupdate",
             "appendzerosuffixtodecimal",
             "authenticationmechanism",
             "booleanasbit",
             "booleancolumnsize",
             "cachecommandtimeout",
             "cachedbhaspoolingenabled",
             "cacheoptions",
             "cacheschema",
             "cachestatusconnection",
             "cachestatusprovider",
             "cachetransactionsize",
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
             "logmech",
             "logprefix",
             "maxbinarysize",
             "maxkeycolumnsize",
             "maxprecision",
             "maxthreads",
             "metadatabidiformatstr",
             "metadatasources",
             "minimumdatetime",
             "nullbytereplacementcharacter",
             "oauthencryptkey",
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
             "url",
             "usecacheinaccesslinkedmode",
             "usecolumnlabelascolumnname",
             "useinternalsecurityapi",
             "useplatformsslvalidator",
             "username",
             "validatestoredprocedureparameters",
             "webservertimeout",
            });
        }
        /// <summary>
        /// Set Value to TeradataConnectionStringBuilder class.
        /// </summary>
        /// <param name="keyword">keyword</param>
        /// <param name="value">value</param>
        /// <returns>Whether the value is set.</returns>
        private bool TrySetValue(string keyword, object value)
        {
            // Keys are normalised the same way as on read, so keys set through the indexer match
            // keys read through the indexer whatever their spacing or case.
            keyword = regex.Replace(keyword, string.Empty).ToLowerInvariant();
            // The manager decides from both the keyword and the value whether this is a typed
            // setting, so the same keyword can be refused for an unsuitable value.
            if (PropertyManagerInternal.ContainsKeyword(keyword, value))
            {
                // The base entry is stored under the manager's full name, not under the caller's
                // spelling. An empty full name means the typed setting is refused.
                string keytemp = PropertyManagerInternal.GetFullName(keyword);
                if (string.IsNullOrEmpty(keytemp))
                {
                    return false;
                }
                SetValue(keytemp, value);
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(keyword) || keyword.StartsWith("_persist_"))
            {
                // Undocumented values are kept as text and a later write replaces the earlier one.
                // Convert.ToString turns a null object into an empty string, so null is stored as
                // "".
                if (UndocumentedProperties.ContainsKey(keyword))
                {
                    UndocumentedProperties[keyword] = Convert.ToString(value);
                }
                else
                {
                    UndocumentedProperties.Add(keyword, Convert.ToString(value));
                }
                return true;
            }
            else
            {
                // Keys that are neither typed, on the list nor "_persist_" keys are refused.
                return false;
            }
        }
        #endregion  
    }







}
