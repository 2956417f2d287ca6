using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.ComponentModel.Design;
using owo240q;
namespace ZenraRa
{
	#region SnowflakeConnectionStringBuilder

    /// <summary>
    /// This class simplifies creating and manipulating ADO.NET connection strings for the EvdeFen ODBC Driver for Snowflake.
    /// </summary>
	/// <preliminary/>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(SnowflakeConnectionStringBuilderPropertySorter))]
	public class SnowflakeConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
	{

        private eD _platPropertyManager;
        private Dictionary<string, string> _undocumentedProperties = null;

        private Ruf _userInputProperties = null;

        private List<string> _providerUndocumentedPropertyList = null;

        /// <summary>
        /// Initializes a new instance of the SnowflakeConnectionStringBuilder class.
        /// </summary>
        /// <preliminary/>
        public SnowflakeConnectionStringBuilder() : this("")
        {
        }
        private ReadOnlyCollection<string> _validKeyWords = null;
		private System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Initializes a new instance of the SnowflakeConnectionStringBuilder class.
		/// </summary>
		/// <preliminary/>
		/// <param name="connString">The connection string.</param>
		public SnowflakeConnectionStringBuilder(String connString) : base()
		{
			// This runs through the ConnectionString setter, so a non-empty string already picks
			// the platform and parses its values here. An empty string leaves the manager to be
			// created lazily.
			ConnectionString = connString;
        }

        [Browsable(false)]
        internal eD PropertyManagerInternal
        {
            get
            {
                // The manager is created lazily with no platform. It is replaced once a non-empty
                // connection string is assigned.
                if (_platPropertyManager == null)
                    _platPropertyManager = eD.f(null);
                return _platPropertyManager;
            }
        }

        /// <summary>
        /// The connection string used for connecting.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // The string is rebuilt from the property manager's view of the values, not from
                // the base dictionary. The known keywords are written first, then the hidden
                // pass-through settings.
                XmlDataProvider.ConnectionStringComposer b = new XmlDataProvider.ConnectionStringComposer();
                foreach (string keyword in Keys)
                {
                    // Keywords are lower-cased before lookup because TryGetValue also strips
                    // whitespace and lower-cases its key.
                    string name = keyword.ToLowerInvariant();
                    object prop;
                    // Only values that ShouldSerialize reports for are written; TryGetValue alone
                    // is not enough for a value to appear. A null value is written as null, and
                    // other values are converted with the invariant culture so numbers do not
                    // depend on the current locale.
                    if (ShouldSerialize(name) && TryGetValue(name, out prop))
                        b.Append(name, this[name] == null ? null : Convert.ToString(this[name], CultureInfo.InvariantCulture));
                }

                // Hidden settings are written only when a value was stored for them. Their order
                // follows the fixed list, not the order in which they were set.
                foreach (string keyword in ProviderUndocumentedPropertyList)
                {
                    string name = keyword.ToLowerInvariant();
                    if (UndocumentedProperties.ContainsKey(name))
                        b.Append(name, UndocumentedProperties[name]);
                }

                return b.GetConnectionString();
            }
            set
            {
                // A null or empty string goes straight to the base class, and the current property
                // manager is left as it is.
                if (String.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                }
                else
                {
                    // The property manager is rebuilt for the platform named in the incoming
                    // string before any key is parsed. This replaces every value the old manager
                    // held.
                    this._platPropertyManager = eD.f(GetPlatform(value));
                    XmlDataProvider.ConnectionStringReader a = new XmlDataProvider.ConnectionStringReader(value);
                    XmlDataProvider.ConnectionStringComposer c = new XmlDataProvider.ConnectionStringComposer();
                    XmlDataProvider.ConnectionStringPair b = null;
                    // Each parsed pair is written back through the writer in the order it appears.
                    // The base class then receives the rewritten string rather than the raw input.
                    while ((b = a.GetNextPair()) != null)
                    {
                        c.Append(b.Left, b.Right);
                    }
                    base.ConnectionString = c.GetConnectionString();
                }
            }
        }

    /// <summary>
          /// The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.")]
        [DisplayName("Account")]
        [RefreshProperties(RefreshProperties.All)]
        public string Account
        {
          get
          {
          // Every typed property reads and writes through the property manager, which holds the
          // actual values. The setter then mirrors the value into the base dictionary and the
          // user-input store through SetValue.
          return PropertyManagerInternal.w;
          }

          set
          {
          PropertyManagerInternal.w = value;
          SetValue("Account", value);
          }
        }
		/// <summary>
        /// Prepare a query statement before its execution.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Prepare a query statement before its execution.")]
        [DisplayName("Allow Prepared Statement")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AllowPreparedStatement
        {
          get
          {
          return PropertyManagerInternal.v;
          }

          set
          {
          PropertyManagerInternal.v = value;
          SetValue("Allow Prepared Statement", value);
          }
        }
		/// <summary>
        /// When set to True, user variables (prefixed by an $) can be used in SQL queries.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("When set to True, user variables (prefixed by an $) can be used in SQL queries.")]
        [DisplayName("Allow User Variables")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AllowUserVariables
        {
          get
          {
          return PropertyManagerInternal.n;
          }

          set
          {
          PropertyManagerInternal.n = value;
          SetValue("Allow User Variables", value);
          }
        }
		/// <summary>
          /// The application name connection string property expresses the HTTP User-Agent.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
          [Description("The application name connection string property expresses the HTTP User-Agent.")]
        [DisplayName("Application Name")]
        [RefreshProperties(RefreshProperties.All)]
        public string ApplicationName
        {
          get
          {
          return PropertyManagerInternal.y;
          }

          set
          {
          PropertyManagerInternal.y = value;
          SetValue("Application Name", value);
          }
        }
		/// <summary>
        /// The timeout for asynchronous requests issued by the provider to download large result sets.
        /// </summary>
        [Category("")]
        [DefaultValue(300)]
        [Description("The timeout for asynchronous requests issued by the provider to download large result sets.")]
        [DisplayName("Async Query Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public int AsyncQueryTimeout
        {
          get
          {
          return PropertyManagerInternal.a;
          }

          set
          {
          PropertyManagerInternal.a = value;
          SetValue("Async Query Timeout", value);
          }
        }
		/// <summary>
          /// The authentication scheme used. Accepted entries are Password, OKTA, PrivateKey, AzureAD, AzureMSI, OAuth, PingFederate, or ExternalBrowser.
        /// </summary>
        [Category("Authentication")]
        [CandidateValue("Password,OKTA,PrivateKey,AzureAD,AzureMSI,OAuth,OAuthClient,PingFederate,ExternalBrowser")]
        [DefaultValue("OAuth")]
          [Description("The authentication scheme used. Accepted entries are Password, OKTA, PrivateKey, AzureAD, AzureMSI, OAuth, PingFederate, or ExternalBrowser.")]
        [DisplayName("Auth Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string AuthScheme
        {
          get
          {
          return PropertyManagerInternal.C;
          }

          set
          {
          PropertyManagerInternal.C = value;
          SetValue("Auth Scheme", value);
          }
        }
		/// <summary>
        /// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache
        {
          get
          {
          return PropertyManagerInternal.R;
          }

          set
          {
          PropertyManagerInternal.R = value;
          SetValue("Auto Cache", value);
          }
        }
		/// <summary>
          /// The Azure Active resource to authenticate to (used during Azure Managed Service Identity exchange).It should be set to the App Id URI.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
          [Description("The Azure Active resource to authenticate to (used during Azure Managed Service Identity exchange).It should be set to the App Id URI.")]
        [DisplayName("Azure Resource")]
        [RefreshProperties(RefreshProperties.All)]
        public string AzureResource
        {
          get
          {
          return PropertyManagerInternal.t;
          }

          set
          {
          PropertyManagerInternal.t = value;
          SetValue("Azure Resource", value);
          }
        }
		/// <summary>
          /// Identifies the Snowflake tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).
        /// </summary>
        [Category("Azure Authentication")]
        [DefaultValue("")]
          [Description("Identifies the Snowflake tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
        [DisplayName("Azure Tenant")]
        [MyBrowsable]
        [RefreshProperties(RefreshProperties.All)]
        public string AzureTenant
        {
          get
          {
          return PropertyManagerInternal.o;
          }

          set
          {
          PropertyManagerInternal.o = value;
          SetValue("Azure Tenant", value);
          }
        }
		/// <summary>
        /// Allow specifying the batch mode. Default: Auto.
        /// </summary>
        [Category("")]
        [CandidateValue("Auto,Binding,Upload")]
        [DefaultValue("Auto")]
        [Description("Allow specifying the batch mode. Default: Auto.")]
        [DisplayName("Batch Mode")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string BatchMode
        {
          get
          {
          return PropertyManagerInternal.qt;
          }

          set
          {
          PropertyManagerInternal.qt = value;
          SetValue("Batch Mode", value);
          }
        }
		/// <summary>
        /// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
        /// </summary>
        [Category("")]
        [DefaultValue(0)]
        [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
        [DisplayName("Batch Size")]
        [RefreshProperties(RefreshProperties.All)]
        public int BatchSize
        {
          get
          {
          return PropertyManagerInternal.J;
          }

          set
          {
          PropertyManagerInternal.J = value;
          SetValue("Batch Size", value);
          }
        }
		/// <summary>
          /// Allow specifying the binding type for the Date, Time and Timestamp_* type.
        /// </summary>
        [Category("")]
        [CandidateValue("DEFAULT,TEXT")]
        [DefaultValue("DEFAULT")]
          [Description("Allow specifying the binding type for the Date, Time and Timestamp_* type.")]
        [DisplayName("Binding Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string BindingType
        {
          get
          {
          return PropertyManagerInternal.Q;
          }

          set
          {
          PropertyManagerInternal.Q = value;
          SetValue("Binding Type", value);
          }
        }
		/// <summary>
          /// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
          [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [DisplayName("Browsable Schemas")]
        [RefreshProperties(RefreshProperties.All)]
        public string BrowsableSchemas
        {
          get
          {
          return PropertyManagerInternal.p;
          }

          set
          {
          PropertyManagerInternal.p = value;
          SetValue("Browsable Schemas", value);
          }
        }
		/// <summary>
        /// The connection string for the specified cache database.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The connection string for the specified cache database.")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection
        {
          get
          {
          return PropertyManagerInternal.U;
          }

          set
          {
          PropertyManagerInternal.U = value;
          SetValue("Cache Connection", value);
          }
        }
		/// <summary>
        /// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        [DisplayName("Cache Driver")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheDriver
        {
          get
          {
          return PropertyManagerInternal.qu;
          }

          set
          {
          PropertyManagerInternal.qu = value;
          SetValue("Cache Driver", value);
          }
        }
		/// <summary>
        /// Specifies the path to the cache when caching to a file.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("%APPDATA%\\EvdeFen\\Snowflake Data Provider")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DisplayName("Cache Location")]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheLocation
        {
          get
          {
          return PropertyManagerInternal.qv;
          }

          set
          {
          PropertyManagerInternal.qv = value;
          SetValue("Cache Location", value);
          }
        }
		/// <summary>
        /// Determines whether the provider caches table metadata to a file-based cache database.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheMetadata
        {
          get
          {
          return PropertyManagerInternal.D;
          }

          set
          {
          PropertyManagerInternal.D = value;
          SetValue("Cache Metadata", value);
          }
        }
		/// <summary>
        /// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheProvider
        {
          get
          {
          return PropertyManagerInternal.B;
          }

          set
          {
          PropertyManagerInternal.B = value;
          SetValue("Cache Provider", value);
          }
        }
		/// <summary>
        /// The tolerance, in seconds, for stale data in the specified cache database.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(600)]
        [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        [DisplayName("Cache Tolerance")]
        [RefreshProperties(RefreshProperties.All)]
        public int CacheTolerance
        {
          get
          {
          return PropertyManagerInternal.T;
          }

          set
          {
          PropertyManagerInternal.T = value;
          SetValue("Cache Tolerance", value);
          }
        }
		/// <summary>
          /// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your Add-In settings.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
          [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your Add-In settings.")]
        [DisplayName("Callback URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string CallbackURL
        {
          get
          {
          return PropertyManagerInternal.qw;
          }

          set
          {
          PropertyManagerInternal.qw = value;
          SetValue("Callback URL", value);
          }
        }
		/// <summary>
        /// The location of the settings file where credentials are saved.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("%APPDATA%\\EvdeFen\\Snowflake Data Provider\\CredentialsFile.txt")]
        [Description("The location of the settings file where credentials are saved.")]
        [DisplayName("Credentials Location")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string CredentialsLocation
        {
          get
          {
          return PropertyManagerInternal.x;
          }

          set
          {
          PropertyManagerInternal.x = value;
          SetValue("Credentials Location", value);
          }
        }
		/// <summary>
          /// The name of a custom stage to use during bulk write operations.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
          [Description("The name of a custom stage to use during bulk write operations.")]
        [DisplayName("Custom Stage")]
        [RefreshProperties(RefreshProperties.All)]
        public string CustomStage
        {
          get
          {
          return PropertyManagerInternal.i;
          }

          set
          {
          PropertyManagerInternal.i = value;
          SetValue("Custom Stage", value);
          }
        }
		/// <summary>
        /// The name of the Snowflake database.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
        [Description("The name of the Snowflake database.")]
        [DisplayName("Database")]
        [RefreshProperties(RefreshProperties.All)]
        public string Database
        {
          get
          {
          return PropertyManagerInternal.s;
          }

          set
          {
          PropertyManagerInternal.s = value;
          SetValue("Database", value);
          }
        }
		/// <summary>
        /// This property is used for the Oracle Database Gateway for ODBC.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        [DisplayName("Default Domain")]
        [RefreshProperties(RefreshProperties.All)]
        public string DefaultDomain
        {
          get
          {
          return PropertyManagerInternal.qx;
          }

          set
          {
          PropertyManagerInternal.qx = value;
          SetValue("Default Domain", value);
          }
        }
		/// <summary>
        /// Whether to detect the foreign keys in ODBC.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Whether to detect the foreign keys in ODBC.")]
        [DisplayName("Enable Foreign Key Detection")]
        [RefreshProperties(RefreshProperties.All)]
        public bool EnableForeignKeyDetection
        {
          get
          {
          return PropertyManagerInternal.X;
          }

          set
          {
          PropertyManagerInternal.X = value;
          SetValue("Enable Foreign Key Detection", value);
          }
        }
		/// <summary>
        /// Your AWS account access key. Only used when defining a CustomStage for bulk write operations.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("Your AWS account access key. Only used when defining a CustomStage for bulk write operations.")]
        [DisplayName("External Stage AWS Access Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string ExternalStageAWSAccessKey
        {
          get
          {
          return PropertyManagerInternal.qy;
          }

          set
          {
          PropertyManagerInternal.qy = value;
          SetValue("External Stage AWS Access Key", value);
          }
        }
		/// <summary>
        /// Your AWS account secret key. Only used when defining a CustomStage for bulk write operations.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("Your AWS account secret key. Only used when defining a CustomStage for bulk write operations.")]
        [DisplayName("External Stage AWS Secret Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string ExternalStageAWSSecretKey
        {
          get
          {
          return PropertyManagerInternal.qz;
          }

          set
          {
          PropertyManagerInternal.qz = value;
          SetValue("External Stage AWS Secret Key", value);
          }
        }
		/// <summary>
          /// The string value of the Azure Blob shared access signature.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
          [Description("The string value of the Azure Blob shared access signature.")]
        [DisplayName("External Stage Azure SAS Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string ExternalStageAzureSASToken
        {
          get
          {
          return PropertyManagerInternal.M;
          }

          set
          {
          PropertyManagerInternal.M = value;
          SetValue("External Stage Azure SAS Token", value);
          }
        }
		/// <summary>
        /// The External Token for authentication with the Snowflake database. This is usually derived from the external handler. For example, handle the callback URL from procedure GetSSOAuthorizationURL will get this token.
        /// </summary>
        [Category("SSO")]
        [DefaultValue("")]
          [Description("The External Token for authentication with the Snowflake database. This is usually derived from the external handler. For example, handle the callback URL from procedure GetSSOAuthorizationURL will get this token.")]
        [DisplayName("External Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string ExternalToken
        {
          get
          {
          return PropertyManagerInternal.ri;
          }

          set
          {
          PropertyManagerInternal.ri = value;
          SetValue("External Token", value);
          }
        }
		/// <summary>
        /// Specifies the password of the user account authenticating to a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [DisplayName("Firewall Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPassword
        {
          get
          {
          return PropertyManagerInternal.h;
          }

          set
          {
          PropertyManagerInternal.h = value;
          SetValue("Firewall Password", value);
          }
        }
		/// <summary>
        /// Specifies the TCP port to be used for a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue(0)]
        [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        public int FirewallPort
        {
          get
          {
          return PropertyManagerInternal.rm;
          }

          set
          {
          PropertyManagerInternal.rm = value;
          SetValue("Firewall Port", value);
          }
        }
		/// <summary>
          /// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
          [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
        [DisplayName("Firewall Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallServer
        {
          get
          {
          return PropertyManagerInternal.E;
          }

          set
          {
          PropertyManagerInternal.E = value;
          SetValue("Firewall Server", value);
          }
        }
		/// <summary>
        /// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DefaultValue("NONE")]
        [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [DisplayName("Firewall Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string FirewallType
        {
          get
          {
          return PropertyManagerInternal.N;
          }

          set
          {
          PropertyManagerInternal.N = value;
          SetValue("Firewall Type", value);
          }
        }
		/// <summary>
        /// Identifies the user ID of the account authenticating to a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [DisplayName("Firewall User")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallUser
        {
          get
          {
          return PropertyManagerInternal.ro;
          }

          set
          {
          PropertyManagerInternal.ro = value;
          SetValue("Firewall User", value);
          }
        }
		/// <summary>
        /// Whether to ignore case in identifiers. Default: false.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Whether to ignore case in identifiers. Default: false.")]
        [DisplayName("Ignore Case")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IgnoreCase
        {
          get
          {
          return PropertyManagerInternal.rz;
          }

          set
          {
          PropertyManagerInternal.rz = value;
          SetValue("Ignore Case", value);
          }
        }
		/// <summary>
        /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DisplayName("Include Dual Table")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable
        {
          get
          {
          return PropertyManagerInternal.ud;
          }

          set
          {
          PropertyManagerInternal.ud = value;
          SetValue("Include Dual Table", value);
          }
        }
		/// <summary>
        /// If set to true, the provider will report the types of individual tables and views.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("If set to true, the provider will report the types of individual tables and views.")]
        [DisplayName("Include Table Types")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeTableTypes
        {
          get
          {
          return PropertyManagerInternal.O;
          }

          set
          {
          PropertyManagerInternal.O = value;
          SetValue("Include Table Types", value);
          }
        }
		/// <summary>
        /// Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.
        /// </summary>
        [Category("OAuth")]
        [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
        [DefaultValue("GETANDREFRESH")]
          [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
        [DisplayName("Initiate OAuth")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string InitiateOAuth
        {
          get
          {
          return PropertyManagerInternal.z;
          }

          set
          {
          PropertyManagerInternal.z = value;
          SetValue("Initiate OAuth", value);
          }
        }
		/// <summary>
        /// The maximum length of a primary key column.
        /// </summary>
        [Category("")]
        [DefaultValue(255)]
        [Description("The maximum length of a primary key column.")]
        [DisplayName("Limit Key Size")]
        [RefreshProperties(RefreshProperties.All)]
        public int LimitKeySize
        {
          get
          {
          return PropertyManagerInternal.H;
          }

          set
          {
          PropertyManagerInternal.H = value;
          SetValue("Limit Key Size", value);
          }
        }
		/// <summary>
          /// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("%APPDATA%\\EvdeFen\\Snowflake Data Provider\\Schema")]
          [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        [DisplayName("Location")]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Location
        {
          get
          {
          return PropertyManagerInternal.yw;
          }

          set
          {
          PropertyManagerInternal.yw = value;
          SetValue("Location", value);
          }
        }
		/// <summary>
        /// Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("")]
        [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [DisplayName("Logfile")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string Logfile
        {
          get
          {
          return PropertyManagerInternal.yy;
          }

          set
          {
          PropertyManagerInternal.yy = value;
          SetValue("Logfile", value);
          }
        }
		/// <summary>
        /// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("")]
        [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        [DisplayName("Log Modules")]
        [RefreshProperties(RefreshProperties.All)]
        public string LogModules
        {
          get
          {
          return PropertyManagerInternal.yC;
          }

          set
          {
          PropertyManagerInternal.yC = value;
          SetValue("Log Modules", value);
          }
        }
		/// <summary>
        /// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        [DisplayName("Map Bigint To Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapBigintToVarchar
        {
          get
          {
          return PropertyManagerInternal.e;
          }

          set
          {
          PropertyManagerInternal.e = value;
          SetValue("Map Bigint To Varchar", value);
          }
        }
		/// <summary>
          /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
          [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        [DisplayName("Map To Int")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToInt
        {
          get
          {
          return PropertyManagerInternal.S;
          }

          set
          {
          PropertyManagerInternal.S = value;
          SetValue("Map To Int", value);
          }
        }
		/// <summary>
          /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        /// </summary>
        [Category("")]
        [DefaultValue("-1")]
          [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [DisplayName("Map To Long Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        public string MapToLongVarchar
        {
          get
          {
          return PropertyManagerInternal.yt;
          }

          set
          {
          PropertyManagerInternal.yt = value;
          SetValue("Map To Long Varchar", value);
          }
        }
		/// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
        /// </summary>
        [Category("")]
        [DefaultValue(true)]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        [DisplayName("Map To WVarchar")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToWVarchar
        {
          get
          {
          return PropertyManagerInternal.c;
          }

          set
          {
          PropertyManagerInternal.c = value;
          SetValue("Map To WVarchar", value);
          }
        }
		/// <summary>
        /// The maximum column size.
        /// </summary>
        [Category("")]
        [DefaultValue(16000)]
        [Description("The maximum column size.")]
        [DisplayName("Maximum Column Size")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaximumColumnSize
        {
          get
          {
          return PropertyManagerInternal.G;
          }

          set
          {
          PropertyManagerInternal.G = value;
          SetValue("Maximum Column Size", value);
          }
        }
		/// <summary>
        /// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
        /// </summary>
        [Category("Logging")]
        [DefaultValue(-1)]
        [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [DisplayName("Max Log File Count")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaxLogFileCount
        {
          get
          {
          return PropertyManagerInternal.ug;
          }

          set
          {
          PropertyManagerInternal.ug = value;
          SetValue("Max Log File Count", value);
          }
        }
		/// <summary>
          /// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("100MB")]
          [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        [DisplayName("Max Log File Size")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize
        {
          get
          {
          return PropertyManagerInternal.yo;
          }

          set
          {
          PropertyManagerInternal.yo = value;
          SetValue("Max Log File Size", value);
          }
        }
		/// <summary>
        /// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
        /// </summary>
        [Category("")]
        [DefaultValue(-1)]
        [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [DisplayName("Max Rows")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaxRows
        {
          get
          {
          return PropertyManagerInternal.ul;
          }

          set
          {
          PropertyManagerInternal.ul = value;
          SetValue("Max Rows", value);
          }
        }
		/// <summary>
        /// Specifies the number of concurrent requests.
        /// </summary>
        [Category("")]
        [DefaultValue("5")]
        [Description("Specifies the number of concurrent requests.")]
        [DisplayName("Max Threads")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxThreads
        {
          get
          {
          return PropertyManagerInternal.yg;
          }

          set
          {
          PropertyManagerInternal.yg = value;
          SetValue("Max Threads", value);
          }
        }
		/// <summary>
        /// A boolean indicating whether batch DELETE statements should be converted to MERGE statements automatically. Only used when the DELETE statement's where clause contains a table's primary key field only and they are combined with AND logical operator.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("A boolean indicating whether batch DELETE statements should be converted to MERGE statements automatically. Only used when the DELETE statement's where clause contains a table's primary key field only and they are combined with AND logical operator.")]
        [DisplayName("Merge Delete")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MergeDelete
        {
          get
          {
          return PropertyManagerInternal.ur;
          }

          set
          {
          PropertyManagerInternal.ur = value;
          SetValue("Merge Delete", value);
          }
        }
		/// <summary>
        /// A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.")]
        [DisplayName("Merge Insert")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MergeInsert
        {
          get
          {
          return PropertyManagerInternal.j;
          }

          set
          {
          PropertyManagerInternal.j = value;
          SetValue("Merge Insert", value);
          }
        }
		/// <summary>
        /// A boolean indicating whether batch UPDATE statements should be converted to MERGE statements automatically. Only used when the UPDATE statement's where clause contains a table's primary key field only and they are combined with AND logical operator.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("A boolean indicating whether batch UPDATE statements should be converted to MERGE statements automatically. Only used when the UPDATE statement's where clause contains a table's primary key field only and they are combined with AND logical operator.")]
        [DisplayName("Merge Update")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MergeUpdate
        {
          get
          {
          return PropertyManagerInternal.P;
          }

          set
          {
          PropertyManagerInternal.P = value;
          SetValue("Merge Update", value);
          }
        }
		/// <summary>
        /// Specifies the passcode to use for multi-factor authentication.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("Specifies the passcode to use for multi-factor authentication.")]
        [DisplayName("MFA Passcode")]
        [RefreshProperties(RefreshProperties.All)]
        public string MFAPasscode
        {
          get
          {
          return PropertyManagerInternal.yQ;
          }

          set
          {
          PropertyManagerInternal.yQ = value;
          SetValue("MFA Passcode", value);
          }
        }
		/// <summary>
          /// A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
          [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
        [DisplayName("OAuth Access Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthAccessToken
        {
          get
          {
          return PropertyManagerInternal.yp;
          }

          set
          {
          PropertyManagerInternal.yp = value;
          SetValue("OAuth Access Token", value);
          }
        }
		/// <summary>
        /// The URL to retrieve the OAuth access token from.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The URL to retrieve the OAuth access token from.")]
        [DisplayName("OAuth Access Token URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthAccessTokenURL
        {
          get
          {
          return PropertyManagerInternal.yU;
          }

          set
          {
          PropertyManagerInternal.yU = value;
          SetValue("OAuth Access Token URL", value);
          }
        }
		/// <summary>
        /// This determines the authenticator that the OAuth application requests from Snowflake.
        /// </summary>
        [Category("OAuth")]
        [CandidateValue("None,Azure,OKTA,Other")]
        [DefaultValue("None")]
        [Description("This determines the authenticator that the OAuth application requests from Snowflake.")]
        [DisplayName("OAuth Authenticator")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string OAuthAuthenticator
        {
          get
          {
          return PropertyManagerInternal.yJ;
          }

          set
          {
          PropertyManagerInternal.yJ = value;
          SetValue("OAuth Authenticator", value);
          }
        }
		/// <summary>
        /// The authorization URL for the OAuth service.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The authorization URL for the OAuth service.")]
        [DisplayName("OAuth Authorization URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthAuthorizationURL
        {
          get
          {
          return PropertyManagerInternal.yR;
          }

          set
          {
          PropertyManagerInternal.yR = value;
          SetValue("OAuth Authorization URL", value);
          }
        }
		/// <summary>
          /// Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
          [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
        [DisplayName("OAuth Client Id")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientId
        {
          get
          {
          return PropertyManagerInternal.yB;
          }

          set
          {
          PropertyManagerInternal.yB = value;
          SetValue("OAuth Client Id", value);
          }
        }
		/// <summary>
        /// Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
        [DisplayName("OAuth Client Secret")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientSecret
        {
          get
          {
          return PropertyManagerInternal.yk;
          }

          set
          {
          PropertyManagerInternal.yk = value;
          SetValue("OAuth Client Secret", value);
          }
        }
		/// <summary>
        /// Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
        [DisplayName("OAuth Expires In")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthExpiresIn
        {
          get
          {
          string value = PropertyManagerInternal.yx;
          return value;
          }

          set
          {
          PropertyManagerInternal.yx = value;
          SetValue("OAuth Expires In", value);
          }
        }
		/// <summary>
        /// Gets and refreshes the currently-active OAuth Access Token.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Gets and refreshes the currently-active OAuth Access Token.")]
        [DisplayName("OAuth Refresh Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthRefreshToken
        {
          get
          {
          return PropertyManagerInternal.yi;
          }

          set
          {
          PropertyManagerInternal.yi = value;
          SetValue("OAuth Refresh Token", value);
          }
        }
		/// <summary>
        /// Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("registry://%DSN%")]
        [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
        [DisplayName("OAuth Settings Location")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthSettingsLocation
        {
          get
          {
          return PropertyManagerInternal.ys;
          }

          set
          {
          PropertyManagerInternal.ys = value;
          SetValue("OAuth Settings Location", value);
          }
        }
		/// <summary>
        /// Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
        [DisplayName("OAuth Token Timestamp")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthTokenTimestamp
        {
          get
          {
          return PropertyManagerInternal.yv;
          }

          set
          {
          PropertyManagerInternal.yv = value;
          SetValue("OAuth Token Timestamp", value);
          }
        }
		/// <summary>
        /// Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
        [DisplayName("OAuth Verifier")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthVerifier
        {
          get
          {
          return PropertyManagerInternal.yl;
          }

          set
          {
          PropertyManagerInternal.yl = value;
          SetValue("OAuth Verifier", value);
          }
        }
		/// <summary>
        /// Get the data from the specified cache database instead of live Snowflake data.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Get the data from the specified cache database instead of live Snowflake data.")]
        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Offline
        {
          get
          {
          return PropertyManagerInternal.uw;
          }

          set
          {
          PropertyManagerInternal.uw = value;
          SetValue("Offline", value);
          }
        }
		/// <summary>
          /// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
          [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other
        {
          get
          {
          return PropertyManagerInternal.yd;
          }

          set
          {
          PropertyManagerInternal.yd = value;
          SetValue("Other", value);
          }
        }
		/// <summary>
          /// Specifies the maximum number of results to return from Snowflake, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
        /// </summary>
        [Category("")]
        [DefaultValue(5000)]
          [Description("Specifies the maximum number of results to return from Snowflake, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
        [DisplayName("Pagesize")]
        [RefreshProperties(RefreshProperties.All)]
        public int Pagesize
        {
          get
          {
          return PropertyManagerInternal.vn;
          }

          set
          {
          PropertyManagerInternal.vn = value;
          SetValue("Pagesize", value);
          }
        }
		/// <summary>
        /// The user's password.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The user's password.")]
        [DisplayName("Password")]
        [MyBrowsable]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Password
        {
          get
          {
          return PropertyManagerInternal.yM;
          }

          set
          {
          PropertyManagerInternal.yM = value;
          SetValue("Password", value);
          }
        }
		/// <summary>
        /// A random value used as input for calling GetOAuthAccessToken in the PKCE flow.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("A random value used as input for calling GetOAuthAccessToken in the PKCE flow.")]
        [DisplayName("PKCE Verifier")]
        [RefreshProperties(RefreshProperties.All)]
        public string PKCEVerifier
        {
          get
          {
          return PropertyManagerInternal.yA;
          }

          set
          {
          PropertyManagerInternal.yA = value;
          SetValue("PKCE Verifier", value);
          }
        }
		/// <summary>
        /// The private key provided for key pair authentication with Snowflake.
        /// </summary>
        [Category("KeyPairAuth")]
        [DefaultValue("")]
        [Description("The private key provided for key pair authentication with Snowflake.")]
        [DisplayName("Private Key")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string PrivateKey
        {
          get
          {
          return PropertyManagerInternal.yh;
          }

          set
          {
          PropertyManagerInternal.yh = value;
          SetValue("Private Key", value);
          }
        }
		/// <summary>
        /// The password for the private key specified in the PrivateKey property, if required.
        /// </summary>
        [Category("KeyPairAuth")]
        [DefaultValue("")]
        [Description("The password for the private key specified in the PrivateKey property, if required.")]
        [DisplayName("Private Key Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string PrivateKeyPassword
        {
          get
          {
          return PropertyManagerInternal.yE;
          }

          set
          {
          PropertyManagerInternal.yE = value;
          SetValue("Private Key Password", value);
          }
        }
		/// <summary>
        /// The subject of the certificate containing the private key to use with key pair authentication.
        /// </summary>
        [Category("KeyPairAuth")]
        [DefaultValue("*")]
        [Description("The subject of the certificate containing the private key to use with key pair authentication.")]
        [DisplayName("Private Key Subject")]
        [RefreshProperties(RefreshProperties.All)]
        public string PrivateKeySubject
        {
          get
          {
          return PropertyManagerInternal.yN;
          }

          set
          {
          PropertyManagerInternal.yN = value;
          SetValue("Private Key Subject", value);
          }
        }
		/// <summary>
        /// The type of key store containing the private key to use with key pair authentication.
        /// </summary>
        [Category("KeyPairAuth")]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
        [DefaultValue("USER")]
        [Description("The type of key store containing the private key to use with key pair authentication.")]
        [DisplayName("Private Key Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string PrivateKeyType
        {
          get
          {
          return PropertyManagerInternal.yf;
          }

          set
          {
          PropertyManagerInternal.yf = value;
          SetValue("Private Key Type", value);
          }
        }
		/// <summary>
        /// The ProofKey for authentication with Snowflake database. This is usually derived from GetSSOAuthorizationURL call.
        /// </summary>
        [Category("SSO")]
        [DefaultValue("")]
        [Description("The ProofKey for authentication with Snowflake database. This is usually derived from GetSSOAuthorizationURL call.")]
        [DisplayName("Proof Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProofKey
        {
          get
          {
          return PropertyManagerInternal.yz;
          }

          set
          {
          PropertyManagerInternal.yz = value;
          SetValue("Proof Key", value);
          }
        }
		/// <summary>
          /// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
        /// </summary>
        [Category("Proxy")]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [DefaultValue("BASIC")]
          [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
        [DisplayName("Proxy Auth Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string ProxyAuthScheme
        {
          get
          {
          return PropertyManagerInternal.Cw;
          }

          set
          {
          PropertyManagerInternal.Cw = value;
          SetValue("Proxy Auth Scheme", value);
          }
        }
		/// <summary>
        /// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue(true)]
        [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
        [DisplayName("Proxy Auto Detect")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect
        {
          get
          {
          return PropertyManagerInternal.wb;
          }

          set
          {
          PropertyManagerInternal.wb = value;
          SetValue("Proxy Auto Detect", value);
          }
        }
		/// <summary>
          /// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
          [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
        [DisplayName("Proxy Exceptions")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyExceptions
        {
          get
          {
          return PropertyManagerInternal.Cy;
          }

          set
          {
          PropertyManagerInternal.Cy = value;
          SetValue("Proxy Exceptions", value);
          }
        }
		/// <summary>
        /// The password associated with the user specified in the ProxyUser connection property.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The password associated with the user specified in the ProxyUser connection property.")]
        [DisplayName("Proxy Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPassword
        {
          get
          {
          return PropertyManagerInternal.CC;
          }

          set
          {
          PropertyManagerInternal.CC = value;
          SetValue("Proxy Password", value);
          }
        }
		/// <summary>
          /// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue(80)]
        [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
        [DisplayName("Proxy Port")]
        [RefreshProperties(RefreshProperties.All)]
        public int ProxyPort
        {
          get
          {
          return PropertyManagerInternal.wd;
          }

          set
          {
          PropertyManagerInternal.wd = value;
          SetValue("Proxy Port", value);
          }
        }
		/// <summary>
          /// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
          [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyServer
        {
          get
          {
          return PropertyManagerInternal.Ct;
          }

          set
          {
          PropertyManagerInternal.Ct = value;
          SetValue("Proxy Server", value);
          }
        }
		/// <summary>
        /// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
        /// </summary>
        [Category("Proxy")]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [DefaultValue("AUTO")]
        [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        [DisplayName("Proxy SSL Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
        public string ProxySSLType
        {
          get
          {
          return PropertyManagerInternal.Co;
          }

          set
          {
          PropertyManagerInternal.Co = value;
          SetValue("Proxy SSL Type", value);
          }
        }
		/// <summary>
          /// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
          [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
          get
          {
          return PropertyManagerInternal.Cg;
          }

          set
          {
          PropertyManagerInternal.Cg = value;
          SetValue("Proxy User", value);
          }
        }
		/// <summary>
        /// This option passes the query to the Snowflake server as is.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("This option passes the query to the Snowflake server as is.")]
        [DisplayName("Query Passthrough")]
        [RefreshProperties(RefreshProperties.All)]
        public bool QueryPassthrough
        {
          get
          {
          return PropertyManagerInternal.wg;
          }

          set
          {
          PropertyManagerInternal.wg = value;
          SetValue("Query Passthrough", value);
          }
        }
		/// <summary>
        /// Toggles read-only access to Snowflake from the provider.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Toggles read-only access to Snowflake from the provider.")]
        [DisplayName("Readonly")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly
        {
          get
          {
          return PropertyManagerInternal.b;
          }

          set
          {
          PropertyManagerInternal.b = value;
          SetValue("Readonly", value);
          }
        }
		/// <summary>
        /// Specifies whether to repalce invalid UTF8 characters with a '?'.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Specifies whether to repalce invalid UTF8 characters with a '?'.")]
        [DisplayName("Replace Invalid UTF8 Chars")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ReplaceInvalidUTF8Chars
        {
          get
          {
          return PropertyManagerInternal.wj;
          }

          set
          {
          PropertyManagerInternal.wj = value;
          SetValue("Replace Invalid UTF8 Chars", value);
          }
        }
		/// <summary>
        /// Whether or not to retry when network issues occur at during chunk downloading.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Whether or not to retry when network issues occur at during chunk downloading.")]
        [DisplayName("Retry On S3 Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public bool RetryOnS3Timeout
        {
          get
          {
          return PropertyManagerInternal.wn;
          }

          set
          {
          PropertyManagerInternal.wn = value;
          SetValue("Retry On S3 Timeout", value);
          }
        }
		/// <summary>
          /// The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
          [Description("The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.")]
        [DisplayName("Role Name")]
        [RefreshProperties(RefreshProperties.All)]
        public string RoleName
        {
          get
          {
          return PropertyManagerInternal.CQ;
          }

          set
          {
          PropertyManagerInternal.CQ = value;
          SetValue("Role Name", value);
          }
        }
		/// <summary>
        /// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        public string RTK
        {
          get
          {
          string value = PropertyManagerInternal.Cp;
          return value;
          }

          set
          {
          PropertyManagerInternal.Cp = value;
          SetValue("RTK", value);
          }
        }
		/// <summary>
          /// The URI of the S3 bucket you are using as your Snowflake S3 stage.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
          [Description("The URI of the S3 bucket you are using as your Snowflake S3 stage.")]
        [DisplayName("S3 Domain")]
        [RefreshProperties(RefreshProperties.All)]
        public string S3Domain
        {
          get
          {
          return PropertyManagerInternal.CU;
          }

          set
          {
          PropertyManagerInternal.CU = value;
          SetValue("S3 Domain", value);
          }
        }
		/// <summary>
        /// The schema of the Snowflake database.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
        [Description("The schema of the Snowflake database.")]
        [DisplayName("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        public string Schema
        {
          get
          {
          return PropertyManagerInternal.CJ;
          }

          set
          {
          PropertyManagerInternal.CJ = value;
          SetValue("Schema", value);
          }
        }
		/// <summary>
        /// This determines the scopes that the OAuth application requests from Snowflake.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("This determines the scopes that the OAuth application requests from Snowflake.")]
        [DisplayName("Scope")]
        [RefreshProperties(RefreshProperties.All)]
        public string Scope
        {
          get
          {
          return PropertyManagerInternal.CR;
          }

          set
          {
          PropertyManagerInternal.CR = value;
          SetValue("Scope", value);
          }
        }
		/// <summary>
        /// The timeout minutes for Session, the values comes from Snowflake's session policy, which indicate the session policy parameter SESSION_IDLE_TIMEOUT_MINS. The default value is 240 minutes.
        /// </summary>
        [Category("")]
        [DefaultValue(240)]
        [Description("The timeout minutes for Session, the values comes from Snowflake's session policy, which indicate the session policy parameter SESSION_IDLE_TIMEOUT_MINS. The default value is 240 minutes.")]
        [DisplayName("Session Idle Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public int SessionIdleTimeout
        {
          get
          {
          return PropertyManagerInternal.wo;
          }

          set
          {
          PropertyManagerInternal.wo = value;
          SetValue("Session Idle Timeout", value);
          }
        }
		/// <summary>
          /// The session parameters for Snowflake. For example: SessionParameters='QUERY_TAG=MyTag;QUOTED_IDENTIFIERS_IGNORE_CASE=True;';.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
          [Description("The session parameters for Snowflake. For example: SessionParameters='QUERY_TAG=MyTag;QUOTED_IDENTIFIERS_IGNORE_CASE=True;';.")]
        [DisplayName("Session Parameters")]
        [RefreshProperties(RefreshProperties.All)]
        public string SessionParameters
        {
          get
          {
          return PropertyManagerInternal.CB;
          }

          set
          {
          PropertyManagerInternal.CB = value;
          SetValue("Session Parameters", value);
          }
        }
		/// <summary>
        /// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
        /// </summary>
        [Category("SSL")]
        [DefaultValue("")]
        [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
        [DisplayName("SSL Server Cert")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLServerCert
        {
          get
          {
          return PropertyManagerInternal.Ck;
          }

          set
          {
          PropertyManagerInternal.Ck = value;
          SetValue("SSL Server Cert", value);
          }
        }
		/// <summary>
          /// Additional properties required to connect to the identity provider in a semicolon-separated list.
        /// </summary>
        [Category("SSO")]
        [DefaultValue("")]
          [Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
        [DisplayName("SSO Properties")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSOProperties
        {
          get
          {
          return PropertyManagerInternal.Cx;
          }

          set
          {
          PropertyManagerInternal.Cx = value;
          SetValue("SSO Properties", value);
          }
        }
		/// <summary>
        /// An optional value that has meaning for your OAuth App.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("An optional value that has meaning for your OAuth App.")]
        [DisplayName("State")]
        [RefreshProperties(RefreshProperties.All)]
        public string State
        {
          get
          {
          return PropertyManagerInternal.Ci;
          }

          set
          {
          PropertyManagerInternal.Ci = value;
          SetValue("State", value);
          }
        }
		/// <summary>
          /// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
          [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        public string Tables
        {
          get
          {
          return PropertyManagerInternal.Cs;
          }

          set
          {
          PropertyManagerInternal.Cs = value;
          SetValue("Tables", value);
          }
        }
		/// <summary>
        /// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
        /// </summary>
        [Category("")]
        [DefaultValue(120)]
        [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public int Timeout
        {
          get
          {
          return PropertyManagerInternal.wr;
          }

          set
          {
          PropertyManagerInternal.wr = value;
          SetValue("Timeout", value);
          }
        }
		/// <summary>
          /// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
          [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DisplayName("Upper Case Identifiers")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UpperCaseIdentifiers
        {
          get
          {
          return PropertyManagerInternal.ws;
          }

          set
          {
          PropertyManagerInternal.ws = value;
          SetValue("Upper Case Identifiers", value);
          }
        }
		/// <summary>
        /// The URL of Snowflake database.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The URL of Snowflake database.")]
        [DisplayName("URL")]
        [MyBrowsable]
        [RefreshProperties(RefreshProperties.All)]
        public string URL
        {
          get
          {
          return PropertyManagerInternal.Cv;
          }

          set
          {
          PropertyManagerInternal.Cv = value;
          SetValue("URL", value);
          }
        }
		/// <summary>
        /// The username provided for authentication with the Snowflake database.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The username provided for authentication with the Snowflake database.")]
        [DisplayName("User")]
        [MyBrowsable]
        [RefreshProperties(RefreshProperties.All)]
        public string User
        {
          get
          {
          return PropertyManagerInternal.Cl;
          }

          set
          {
          PropertyManagerInternal.Cl = value;
          SetValue("User", value);
          }
        }
		/// <summary>
          /// If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.
        /// </summary>
        [Category("Connection")]
        [DefaultValue(true)]
          [Description("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
        [DisplayName("Use Virtual Hosting")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseVirtualHosting
        {
          get
          {
          return PropertyManagerInternal.K;
          }

          set
          {
          PropertyManagerInternal.K = value;
          SetValue("Use Virtual Hosting", value);
          }
        }
		/// <summary>
          /// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("1")]
          [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [DisplayName("Verbosity")]
        [RefreshProperties(RefreshProperties.All)]
        public string Verbosity
        {
          get
          {
          return PropertyManagerInternal.Cd;
          }

          set
          {
          PropertyManagerInternal.Cd = value;
          SetValue("Verbosity", value);
          }
        }
		/// <summary>
          /// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
          [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [DisplayName("Views")]
        [RefreshProperties(RefreshProperties.All)]
        public string Views
        {
          get
          {
          return PropertyManagerInternal.CM;
          }

          set
          {
          PropertyManagerInternal.CM = value;
          SetValue("Views", value);
          }
        }
		/// <summary>
        /// The name of the Snowflake warehouse.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The name of the Snowflake warehouse.")]
        [DisplayName("Warehouse")]
        [MyBrowsable]
        [RefreshProperties(RefreshProperties.All)]
        public string Warehouse
        {
          get
          {
          return PropertyManagerInternal.CA;
          }

          set
          {
          PropertyManagerInternal.CA = value;
          SetValue("Warehouse", value);
          }
        }
        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <preliminary/>
        /// <param name="key">The key of the item to get or set.</param>
        /// <value>
        /// The value associated with the specified key.  
        /// </value>
        public override object this[string key]
        {
            get
            {
            object prop = null;
            if (TryGetValue(key, out prop))
                return prop;
            // Reading a key that neither the manager nor the hidden list knows throws "Keyword not
            // supported".
            throw InvalidKeyword(key);
            }
            set
            {
                // Writing an unknown key throws rather than failing quietly, just as reading one
                // does.
                if (TrySetValue(key, value) == false)
                    throw InvalidKeyword(key);
            }
        }

        /// <summary>
        /// Clears the contents of the SnowflakeConnectionStringBuilder instance.
        /// </summary>
        /// <preliminary/>
        public override void Clear()
        {
            base.Clear();
            // Clear resets the manager's values and drops the hidden and user-input stores. The
            // stores are recreated empty the next time they are used. The base dictionary is
            // cleared too.
            PropertyManagerInternal.k();
            this._undocumentedProperties = null;
            _userInputProperties = null;
        }

        /// <summary>
        /// Gets an ICollection that contains the keys of the SnowflakeConnectionStringBuilder.
        /// </summary>
        /// <preliminary/>
        /// <value>
        /// An ICollection that contains the keys of the SnowflakeConnectionStringBuilder.
        /// </value>
        public override ICollection Keys
        {
            get
            {
                // The keyword list is built from the manager once and then cached. If the manager
                // is later replaced by setting ConnectionString for another platform, the cached
                // list stays as it was.
                if (_validKeyWords == null)
                {
                    List<string> keywords = PropertyManagerInternal.g();
                    _validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// Removes the entry with the specified key from the SnowflakeConnectionStringBuilder instance.
        /// </summary>
        /// <preliminary/>
        /// <param name="key">The key of the key/value pair to be removed from the connection string in this SnowflakeConnectionStringBuilder.</param>
        /// <returns>true if the key existed within the connection string and was removed, false if the key did not exist.</returns>
        public override bool Remove(string key)
        {
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // Remove reports true only when the base dictionary and the manager both had the key.
            // Because && short-circuits, the manager is not told to remove the key when the base
            // did not have it.
            string displayName = PropertyManagerInternal.d(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            if (base.Remove(key) && 
                PropertyManagerInternal.I(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Indicates whether the SnowflakeConnectionStringBuilder contains a specific key.
        /// </summary>
        /// <preliminary/>
        /// <param name="keyword">The key to locate in the SnowflakeConnectionStringBuilder.</param>
        /// <returns>true if the SnowflakeConnectionStringBuilder contains an entry with the specified key; otherwise false.</returns>
        public override bool ContainsKey(string keyword)
        {
            // The manager is checked first, and the base dictionary only when the manager does not
            // know the keyword.
            if (PropertyManagerInternal.W(keyword))
            {
                return true;
            }
            return base.ContainsKey(keyword);
        }
        /// <summary>
        /// This matches any run of whitespace and is used to normalize keys. It is static and
        /// shared by every instance.
        /// </summary>
        static Regex regex = new Regex("\\s+");
        
        /// <summary>
        /// Picks the platform from the EvdeFenApp setting and defaults to "odbc". The keyword must
        /// be followed by a space or '=' so that a longer key such as "EvdeFenAppX" is not taken
        /// for it. The value runs from the first '=' after the keyword up to the next ';', or to
        /// the end of the string. For example "EvdeFenApp=foo;User=x" gives "foo". The match is
        /// case-sensitive and ordinal, and the returned value is not trimmed.
        /// </summary>
        static string GetPlatform(string connString) 
        {
            string platform = "odbc";

            int appIndex = connString.IndexOf("EvdeFenApp");
            int appKeyWordLen = "EvdeFenApp".Length;
            // The bounds check comes first so that a connection string ending exactly in
            // "EvdeFenApp" does not index past its end.
            if (appIndex > -1 && (appIndex + appKeyWordLen < connString.Length && (connString[appIndex + appKeyWordLen] == ' ' || connString[appIndex + appKeyWordLen] == '=')))
            {
                int delimitIndex = connString.IndexOf(";", appIndex);
                string platString = String.Empty;

                if (delimitIndex > -1)
                {
                    platString = connString.Substring(appIndex, delimitIndex - appIndex);
                }
                else
                {
                    platString = connString.Substring(appIndex);
                }                    

                // Only the first '=' in the segment splits key from value, so any later '='
                // characters stay part of the platform value.
                int valueIndex = platString.IndexOf("=");
                // If nothing follows the '=', as in "EvdeFenApp=;", the default "odbc" is kept
                // and an empty platform is never returned.
                if (valueIndex > -1 && valueIndex + 1 < platString.Length)
                {
                    platform = platString.Substring(valueIndex + 1);
                }                    
            }

            return platform;
        }
        private Exception InvalidKeyword(string keyword)
        {
            // The message is built through MessageFormatter.n with the rejected keyword as its only argument.
            return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[1] { keyword }));
        }

        /// <summary>
        /// Every typed property setter comes through here. The value goes into the base dictionary
        /// as its invariant string form, or null, under the display-name key. The raw object is
        /// also recorded in the user-input store under the whitespace-free, lower-case name.
        /// </summary>
        private void SetValue(string key, object value)
        {
            base[key] = (value == null ? null : Convert.ToString(value));
            // The user-input store is keyed by the same normalized form TryGetValue uses, so "Auth
            // Scheme" is stored as "authscheme".
            string baseName = regex.Replace(key, String.Empty).ToLowerInvariant();
            UserInputProperties.P(baseName, value);
        }

        /// <summary>
        /// Retrieves a value corresponding to the supplied key from this DbConnectionStringBuilder.
        /// </summary>
        /// <preliminary/>
        /// <param name="key">The key of the item to retrieve.</param>
        /// <param name="value">The value corresponding to the key.</param>
        /// <returns>true if keyword was found within the connection string, false otherwise.</returns>
        public override bool TryGetValue(string key, out object value)
        {
            // All whitespace is removed and the key is lower-cased. This makes "Auth Scheme",
            // "AuthScheme" and "authscheme" the same key.
            key = regex.Replace(key, String.Empty).ToLowerInvariant();            
            value = null;
            // The property manager is asked first, so a documented property always wins over a
            // hidden one of the same normalized name.
            if (PropertyManagerInternal.A(key, out value))
                return true;
            else if (ProviderUndocumentedPropertyList.Contains(key))
            {
                if (UndocumentedProperties.ContainsKey(key))
                    value = UndocumentedProperties[key];
                else 
                    value = null;
                return true;
            }
            else if (key.StartsWith("_persist_"))
            {
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                return true;
            }            
            return false;             
        }

        /// <summary>
        /// Created on first use so that Clear can drop it by setting the field to null. Keys are
        /// the normalized, lower-case names.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {
            get {
                if(_undocumentedProperties == null)
                    _undocumentedProperties = new Dictionary<string,string>();
                return this._undocumentedProperties; 
            }
        }
        
        /// <summary>
        /// Created on first use so that Clear can reset it to an empty store.
        /// </summary>
        internal Ruf UserInputProperties
        {
            get {
                if (_userInputProperties == null)
                    _userInputProperties = new Ruf();
                return _userInputProperties;
            }
        }        

        /// <summary>
        /// The fixed list is built once per instance. Its entries are already lower-case with no
        /// spaces, so they match normalized keys directly.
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
        /// These settings have no typed property and are passed through as plain strings. Every
        /// entry must be lower-case with no whitespace, or a normalized key will never match it.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            List<string> list = new List<string>(new string[]
			{
			"allownormalizebitasbool",
			"allowreadonlycolumnsinupdate",
			"appendzerosuffixtodecimal",
			"asyncqueryinterval",
			"awspartslimitation",
			"azurepartslimitation",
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
			"downcastnumbers",
			"driver",
			"driverconfigonly",
			"emptydatevalue",
			"enablebuiltinprocedure",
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
			"externalstagegcppresignedurl",
			"fetchsize",
			"gcppartslimitation",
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
			"memorythreshold",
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
			"pagebuffersize",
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
			"savearrowchunks",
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
			"tokenstorecontext",
			"transactionasbatch",
			"uid",
			"useasyncquery",
			"usecacheinaccesslinkedmode",
			"usecolumnlabelascolumnname",
			"useinternalsecurityapi",
			"useplatformsslvalidator",
			"useragent",
			"username",
			"validatestoredprocedureparameters",
			"webservertimeout",
			});
            return list;
        }

        /// <summary>
        /// Setting a value takes the same order as reading one: the property manager first, then
        /// the fixed hidden list and the "_persist_" prefix. Other keys are rejected, and the
        /// indexer turns that rejection into an ArgumentException.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            key = regex.Replace(key, String.Empty).ToLowerInvariant();
            if (PropertyManagerInternal.I(key, value))
            {
                // The key the manager accepted is mapped back to its stored property name, and
                // that name becomes the base key. If the name comes back empty,
                // the set is reported as failed even though the manager already took the value.
                string foundProp = PropertyManagerInternal.d(key);
                if (string.IsNullOrEmpty(foundProp))
                {
                    return false;
                }

                SetValue(foundProp, value);
                return true;
            }
            // A hidden setting is stored as a string, and a repeated set overwrites the earlier
            // value instead of adding a duplicate.
            if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                if (UndocumentedProperties.ContainsKey(key))
                    UndocumentedProperties[key] = Convert.ToString(value);
                else
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                return true;
            }
            return false;
        }
    }
}

#endregion
