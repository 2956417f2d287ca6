using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Odbc;
using System.Globalization;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using Archiving;
namespace ZenraRa {
/// <summary>
/// A lightweight and flexible ODBC connection string manager.
/// You may also use the ConnectionString property to specify custom connection properties that are not exposed as properties directly.
/// CUSTOM: sorted properties
/// </summary>
#if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DefaultProperty("AuthScheme")]
#endif
[TypeConverter(typeof(MySQLConnectionStringBuilderPropertySorter))]

public class MySQLConnectionStringBuilder : DbConnectionStringBuilder
{

    #region Private Members

    private PropertyManager _platPropertyManager;

    private Dictionary<string, string> _undocumentedProperties = null;

    private ConnectionSettings _userInputProperties = null;

    private List<string> _providerUndocumentedPropertyList = null;

    private ReadOnlyCollection<string> _validKeyWords = null;

    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the MySQLConnectionStringBuilder class with default property values.
    /// </summary>
    public MySQLConnectionStringBuilder()
        : this(String.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the MySQLConnectionStringBuilder class with the specified connection string.
    /// </summary>
    public MySQLConnectionStringBuilder(string connString)
    {
        this.ConnectionString = connString;
    }

    #endregion

    #region Internal properties

    [System.ComponentModel.Browsable(false)]
    internal PropertyManager PropertyManagerInternal
    {
        get
        {
            if (_platPropertyManager == null)
            {
                _platPropertyManager = PropertyManager.p(null);
            }
            return _platPropertyManager;
        }
    }

    #endregion

    #region Public members

    /// <summary>
    /// Gets or sets the connection string. When a connection string is set, the platform edition is detected from the EvdeFenApp
    /// property in the connection string. By default, the platform edition is "odbc".
    /// </summary>
    public string ConnectionString
    {
        get
        {
            // Builds the connection string from the serializable keywords.
            XmlDataProvider.ConnectionStringComposer iOutBuilder = new XmlDataProvider.ConnectionStringComposer();
            
            foreach (string key in this.Keys)
            {
                string rKeyword = key.ToLowerInvariant();
                object value;
                if (this.ShouldSerialize(rKeyword) && this.TryGetValue(rKeyword, out value))
                {
                    iOutBuilder.Append(rKeyword, (this[rKeyword] == null) ? null : Convert.ToString(this[rKeyword], CultureInfo.InvariantCulture));
                }
            }

            // Append undocumented properties
            foreach (string propertyName in this.ProviderUndocumentedPropertyList)
            {
                string rKeyword = propertyName.ToLowerInvariant();
                if (this.UndocumentedProperties.ContainsKey(rKeyword))
                {
                    iOutBuilder.Append(rKeyword, this.UndocumentedProperties[rKeyword]);
                }
            }

            return iOutBuilder.GetConnectionString();
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                base.ConnectionString = value;
            }
            else
            {
                this._platPropertyManager = PropertyManager.p(GetPlatform(value));

                QueryEngine.ConnectionStringParser parser = new QueryEngine.ConnectionStringParser(value);
                XmlDataProvider.ConnectionStringComposer builder = new XmlDataProvider.ConnectionStringComposer();

                QueryEngine.ConnectionSettings pair;
                while ((pair = parser.ReadNextPair()) != null)
                {
                    builder.Append(pair.Value, pair.Description);
                }

                base.ConnectionString = builder.GetConnectionString(); // executes TrySetValue for each entry
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Always)]
    [Description(@"Specifies whether user-defined variables (prefixed with @) are allowed in SQL queries. When enabled, the driver treats these as in-query user variables instead of parameter placeholders, allowing advanced SQL scripting patterns, such as variable assignment and conditional logic.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]
    [DisplayName("Allow User Variables")]
    
    public bool AllowUserVariables 
    {
		get
		{
			return this.PropertyManagerInternal.V;
		}
   		set
		{
			this.PropertyManagerInternal.V = value;
			this.SetValue("Allow User Variables", value);
		}
    }
    [Category(@"Authentication")]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif

    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Specifies the authentication scheme used to connect to the data source. This determines how the user or application credentials are validated. Choose an option supported by your MySQL server database.")]
    [DisplayName("Auth Scheme")]
    [DefaultValue("Password")]
    [CandidateValue("Password,NTLM,AzureAD,AzurePassword,AzureMSI,AwsIAMRoles,AwsEC2Roles,LDAP")]

    public string AuthScheme 
    {
		get
		{
			return this.PropertyManagerInternal.C;
		}
		set
		{
			this.PropertyManagerInternal.C = value;
			this.SetValue("Auth Scheme", value);
		}
    }
    [Description(@"Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [Category(@"Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Auto Cache")]
    #endif

    public bool AutoCache 
    {
		get
		{
			return this.PropertyManagerInternal.n;
		}
		set
		{
			this.PropertyManagerInternal.n = value;
			this.SetValue("Auto Cache", value);
		}
    }
    [Category(@"AWS Authentication")]
    [Description(@"Specifies your AWS account access key. This value is accessible from your AWS security credentials page.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName(@"AWS Access Key")]
    [MyBrowsable]
    [DefaultValue("")]

    public string AWSAccessKey 
    {
		get
		{
			return this.PropertyManagerInternal.e;
		}
		set
		{
			this.PropertyManagerInternal.e = value;
			this.SetValue("AWS Access Key", value);
		}
    }
    [Description(@"The Amazon Resource Name of the role to use when authenticating.")]
    [Category(@"AWS Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName(@"AWS Role ARN")]
    [MyBrowsable]
    [DefaultValue("")]

    public string AWSRoleARN 
    {
		get
		{
			return this.PropertyManagerInternal.b;
		}
		set
		{
			this.PropertyManagerInternal.b = value;
			this.SetValue("AWS Role ARN", value);
		}
    }
    [DisplayName(@"AWS Secret Key")]
    [MyBrowsable]
    [Category(@"AWS Authentication")]
    [DefaultValue("")]
    [Description(@"Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSSecretKey 
    {
		get
		{
			return this.PropertyManagerInternal.d;
		}
		set
		{
			this.PropertyManagerInternal.d = value;
			this.SetValue("AWS Secret Key", value);
		}
    }
    [Category(@"Azure Authentication")]
    [DisplayName(@"Azure Tenant")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description(@"Identifies the MySQL tenant being used to access data. Accepts either the tenant's domain name (for example, contoso.onmicrosoft.com) or its directory (tenant) ID.")]
    public string AzureTenant 
    {
		get
		{
			return this.PropertyManagerInternal.q;
		}
		set
		{
			this.PropertyManagerInternal.q = value;
			this.SetValue("Azure Tenant", value);
		}
    }
    [Description(@"Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [DefaultValue(0)]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Batch Size")]
    #endif

    public int BatchSize 
    {
		get
		{
			return this.PropertyManagerInternal.f;
		}
		set
		{
			this.PropertyManagerInternal.f = value;
			this.SetValue("Batch Size", value);
		}
    }
    [DefaultValue("")]
    [Description(@"Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    [Category(@"Schema")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Browsable Schemas")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    public string BrowsableSchemas 
    {
		get
		{
			return this.PropertyManagerInternal.M;
		}
		set
		{
			this.PropertyManagerInternal.M = value;
			this.SetValue("Browsable Schemas", value);
		}
    }
	[RefreshProperties(RefreshProperties.All)]
    [Description(@"The connection string for the specified cache database.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Cache Connection")]
    #endif
    [Category(@"Caching")]
    [DefaultValue("")]
    public string CacheConnection 
    {
		get
		{
			return this.PropertyManagerInternal.A;
		}
		set
		{
			this.PropertyManagerInternal.A = value;
			this.SetValue("Cache Connection", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Cache Driver")]
    #endif
    [DefaultValue("")]
    [Category(@"Caching")]
    public string CacheDriver 
    {
		get
		{
			return this.PropertyManagerInternal.U;
		}
		set
		{
			this.PropertyManagerInternal.U = value;
			this.SetValue("Cache Driver", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Description(@"Specifies the path to the cache when caching to a file.")]
    [DefaultValue(@"%APPDATA%\CData\MySQL Data Provider")]
    [Category(@"Caching")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Cache Location")]
    #endif

    public string CacheLocation 
    {
		get
		{
			return this.PropertyManagerInternal.X;
		}
		set
		{
			this.PropertyManagerInternal.X = value;
			this.SetValue("Cache Location", value);
		}
    }
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Cache Metadata")]
    #endif
    [Category(@"Caching")]
    [Description(@"Determines whether the provider caches table metadata to a file-based cache database.")]
    public bool CacheMetadata 
    {
		get
		{
			return this.PropertyManagerInternal.acw;
		}
		set
		{
			this.PropertyManagerInternal.acw = value;
			this.SetValue("Cache Metadata", value);
		}
    }
    [Description(@"The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [DefaultValue("")]
    [Category(@"Caching")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Cache Provider")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider 
    {
		get
		{
			return this.PropertyManagerInternal.O;
		}
		set
		{
			this.PropertyManagerInternal.O = value;
			this.SetValue("Cache Provider", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"The tolerance, in seconds, for stale data in the specified cache database.")]
    [Category(@"Caching")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Cache Tolerance")]
    #endif
    [DefaultValue(600)]

    public int CacheTolerance 
    {
		get
		{
			return this.PropertyManagerInternal.acx;
		}
		set
		{
			this.PropertyManagerInternal.acx = value;
			this.SetValue("Cache Tolerance", value);
		}
    }
    [Category(@"")]
    [Description(@"Specifies the default client character set used by the provider for encoding queries it sends to the server.")]
    [DisplayName(@"Characterset")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]

    public string Characterset 
    {
		get
		{
			return this.PropertyManagerInternal.acy;
		}
		set
		{
			this.PropertyManagerInternal.acy = value;
			this.SetValue("Characterset", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Database")]
    #endif
    [DefaultValue("")]
    [Description(@"Specifies the name of the MySQL database to connect to by default. This determines the active schema used for queries unless explicitly overridden.")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [Category(@"Authentication")]
    public string Database 
    {
		get
		{
			return this.PropertyManagerInternal.acz;
		}
		set
		{
			this.PropertyManagerInternal.acz = value;
			this.SetValue("Database", value);
		}
    }
    [DefaultValue(@"SERVER")]
    [Category(@"")]
    [Description(@"Specifies the timezone to apply to DATETIME types.")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Date Time Time Zone")]
    #endif

    public string DateTimeTimeZone 
    {
		get
		{
			return this.PropertyManagerInternal.ada;
		}
		set
		{
			this.PropertyManagerInternal.ada = value;
			this.SetValue("Date Time Time Zone", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Default Domain")]
    #endif
    [Description(@"This property is used for the Oracle Database Gateway for ODBC.")]
    [DefaultValue("")]

    public string DefaultDomain 
    {
		get
		{
			return this.PropertyManagerInternal.R;
		}
		set
		{
			this.PropertyManagerInternal.R = value;
			this.SetValue("Default Domain", value);
		}
    }
    [DefaultValue("")]
    [Description(@"Specifies the Windows domain name to use when the AuthScheme is NTLM, which enables Windows Integrated Authentication using the NTLM protocol. This value is required if the user account belongs to a domain other than the local machine or default network domain.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Domain")]
    #endif
    [Category(@"Authentication")]
    [RefreshProperties(RefreshProperties.All)]

    public string Domain 
    {
		get
		{
			return this.PropertyManagerInternal.l;
		}
		set
		{
			this.PropertyManagerInternal.l = value;
			this.SetValue("Domain", value);
		}
    }
    [Description(@"Whether to detect the foreign keys in ODBC.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName(@"Enable Foreign Key Detection")]
    [Category(@"")]
    [DefaultValue(false)]

    public bool EnableForeignKeyDetection 
    {
		get
		{
			return this.PropertyManagerInternal.adb;
		}
		set
		{
			this.PropertyManagerInternal.adb = value;
			this.SetValue("Enable Foreign Key Detection", value);
		}
    }
    [Category(@"")]
    [Description(@"Setting this property to 'true' means that provider pings the server before performing a request, so the driver knows if the connection has been dropped since the last request.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Ensure Keep Alive")]
    #endif
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]

    public bool EnsureKeepAlive 
    {
		get
		{
			return this.PropertyManagerInternal.adc;
		}
		set
		{
			this.PropertyManagerInternal.adc = value;
			this.SetValue("Ensure Keep Alive", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Firewall Password")]
    #endif
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Specifies the password of the user account authenticating to a proxy-based firewall.")]
    [Category(@"Firewall")]
    [DefaultValue("")]

    public string FirewallPassword 
    {
		get
		{
			return this.PropertyManagerInternal.j;
		}
		set
		{
			this.PropertyManagerInternal.j = value;
			this.SetValue("Firewall Password", value);
		}
    }
    [Category(@"Firewall")]
    [DisplayName(@"Firewall Port")]
    [Description(@"Specifies the TCP port to be used for a proxy-based firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]

    public int FirewallPort 
    {
		get
		{
			return this.PropertyManagerInternal.ade;
		}
		set
		{
			this.PropertyManagerInternal.ade = value;
			this.SetValue("Firewall Port", value);
		}
    }
    [Category(@"Firewall")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Firewall Server")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description(@"Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    public string FirewallServer 
    {
		get
		{
			return this.PropertyManagerInternal.adf;
		}
		set
		{
			this.PropertyManagerInternal.adf = value;
			this.SetValue("Firewall Server", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
    [Description(@"Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Firewall Type")]
    #endif
    [Category(@"Firewall")]
    [DefaultValue("NONE")]

    public string FirewallType 
    {
		get
		{
			return this.PropertyManagerInternal.adg;
		}
		set
		{
			this.PropertyManagerInternal.adg = value;
			this.SetValue("Firewall Type", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Firewall User")]
    #endif
    [DefaultValue("")]
    [Category(@"Firewall")]

    public string FirewallUser 
    {
		get
		{
			return this.PropertyManagerInternal.F;
		}
		set
		{
			this.PropertyManagerInternal.F = value;
			this.SetValue("Firewall User", value);
		}
    }
    [DefaultValue(false)]
    [Description(@"Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Include Dual Table")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]

    public bool IncludeDualTable 
    {
		get
		{
			return this.PropertyManagerInternal.H;
		}
		set
		{
			this.PropertyManagerInternal.H = value;
			this.SetValue("Include Dual Table", value);
		}
    }
    [DefaultValue("GETANDREFRESH")]
    [Category(@"OAuth")]
    [Description(@"Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
    [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Initiate OAuth")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif

    public string InitiateOAuth 
    {
		get
		{
			return this.PropertyManagerInternal.adh;
		}
		set
		{
			this.PropertyManagerInternal.adh = value;
			this.SetValue("Initiate OAuth", value);
		}
    }
    [Description(@"Specifies the Windows user account to be used when authenticating with NTLM. This value is only applicable when AuthScheme=NTLM and is used to explicitly identify the integrated user for domain-based authentication.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Integrated User")]
    #endif
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"Authentication")]

    public string IntegratedUser 
    {
		get
		{
			return this.PropertyManagerInternal.adi;
		}
		set
		{
			this.PropertyManagerInternal.adi = value;
			this.SetValue("Integrated User", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Limit Key Size")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(255)]
    [Description(@"The maximum length of a primary key column.")]
    [Category(@"")]

    public int LimitKeySize 
    {
		get
		{
			return this.PropertyManagerInternal.adj;
		}
		set
		{
			this.PropertyManagerInternal.adj = value;
			this.SetValue("Limit Key Size", value);
		}
    }
    [Description(@"Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue(@"%APPDATA%\CData\MySQL Data Provider\Schema")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Location")]
    #endif
    [Category(@"Schema")]
    [RefreshProperties(RefreshProperties.All)]

    public string Location 
    {
		get
		{
			return this.PropertyManagerInternal.s;
		}
		set
		{
			this.PropertyManagerInternal.s = value;
			this.SetValue("Location", value);
		}
    }
    [Description(@"Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [DefaultValue("")]
    [Category(@"Logging")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Logfile")]
    #endif
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]

    public string Logfile 
    {
		get
		{
			return this.PropertyManagerInternal.T;
		}
		set
		{
			this.PropertyManagerInternal.T = value;
			this.SetValue("Logfile", value);
		}
    }
    [Category(@"Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName(@"Log Modules")]
    [Description(@"Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]

    public string LogModules 
    {
		get
		{
			return this.PropertyManagerInternal.w;
		}
		set
		{
			this.PropertyManagerInternal.w = value;
			this.SetValue("Log Modules", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Map Bigint To Varchar")]
    #endif
    [Description(@"This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [Category(@"")]

    public bool MapBigintToVarchar 
    {
		get
		{
			return this.PropertyManagerInternal.adk;
		}
		set
		{
			this.PropertyManagerInternal.adk = value;
			this.SetValue("Map Bigint To Varchar", value);
		}
    }
    [Description(@"This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [DisplayName(@"Map To Int")]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]
    [DefaultValue(false)]

    public bool MapToInt 
    {
		get
		{
			return this.PropertyManagerInternal.adl;
		}
		set
		{
			this.PropertyManagerInternal.adl = value;
			this.SetValue("Map To Int", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Map To Long Varchar")]
    #endif
    [DefaultValue("-1")]
    [Description(@"This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [Category(@"")]
    [RefreshProperties(RefreshProperties.All)]

    public string MapToLongVarchar 
    {
		get
		{
			return this.PropertyManagerInternal.Y;
		}
		set
		{
			this.PropertyManagerInternal.Y = value;
			this.SetValue("Map To Long Varchar", value);
		}
    }
    [Category(@"")]
    [Description(@"This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName(@"Map To WVarchar")]
    [DefaultValue(true)]

    public bool MapToWVarchar 
    {
		get
		{
			return this.PropertyManagerInternal.K;
		}
		set
		{
			this.PropertyManagerInternal.K = value;
			this.SetValue("Map To WVarchar", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"The maximum column size.")]
    [Category(@"")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Maximum Column Size")]
    #endif
    [DefaultValue(16000)]

    public int MaximumColumnSize 
    {
		get
		{
			return this.PropertyManagerInternal.adm;
		}
		set
		{
			this.PropertyManagerInternal.adm = value;
			this.SetValue("Maximum Column Size", value);
		}
    }
    [Category(@"Logging")]
    [DefaultValue(-1)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Max Log File Count")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]

    public int MaxLogFileCount 
    {
		get
		{
			return this.PropertyManagerInternal.adn;
		}
		set
		{
			this.PropertyManagerInternal.adn = value;
			this.SetValue("Max Log File Count", value);
		}
    }
    [Category(@"Logging")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Max Log File Size")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(@"100MB")]
    [Description(@"Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]

    public string MaxLogFileSize 
    {
		get
		{
			return this.PropertyManagerInternal.z;
		}
		set
		{
			this.PropertyManagerInternal.z = value;
			this.SetValue("Max Log File Size", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [Description(@"Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Max Rows")]
    #endif
    [Category(@"")]

    public int MaxRows 
    {
		get
		{
			return this.PropertyManagerInternal.y;
		}
		set
		{
			this.PropertyManagerInternal.y = value;
			this.SetValue("Max Rows", value);
		}
    }
    [DefaultValue("1")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"NTLM Version")]
    #endif
    [Category(@"Authentication")]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif
    [CandidateValue("1,2")]
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Specifies the version of the NTLM protocol to use when authenticating with Windows credentials. This setting is only applicable when AuthScheme=NTLM.")]

    public string NTLMVersion 
    {
		get
		{
			return this.PropertyManagerInternal.eC;
		}
		set
		{
			this.PropertyManagerInternal.eC = value;
			this.SetValue("NTLM Version", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Access Token")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Specifies the OAuth access token used to authenticate requests to the data source. This token is issued by the authorization server after a successful OAuth exchange.")]
    [DefaultValue("")]
    [Category(@"OAuth")]

    public string OAuthAccessToken 
    {
		get
		{
			return this.PropertyManagerInternal.ee;
		}
		set
		{
			this.PropertyManagerInternal.ee = value;
			this.SetValue("OAuth Access Token", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category(@"OAuth")]
    [Description(@"Specifies the client ID (also known as the consumer key) assigned to your custom OAuth application. This ID is required to identify the application to the OAuth authorization server during authentication.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Client Id")]
    #endif

    public string OAuthClientId 
    {
		get
		{
			return this.PropertyManagerInternal.eb;
		}
		set
		{
			this.PropertyManagerInternal.eb = value;
			this.SetValue("OAuth Client Id", value);
		}
    }
    [Category(@"OAuth")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Client Secret")]
    #endif
    [Description(@"Specifies the client secret assigned to your custom OAuth application. This confidential value is used to authenticate the application to the OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]

    public string OAuthClientSecret 
    {
		get
		{
			return this.PropertyManagerInternal.ed;
		}
		set
		{
			this.PropertyManagerInternal.ed = value;
			this.SetValue("OAuth Client Secret", value);
		}
    }
    [DefaultValue("")]
    [Category(@"OAuth")]
    [Description(@"Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Expires In")]
    #endif

    public string OAuthExpiresIn 
    {
		get
		{
			string value = this.PropertyManagerInternal.eq;
			return value;
		}
		set
		{
			this.PropertyManagerInternal.eq = value;
			this.SetValue("OAuth Expires In", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Refresh Token")]
    #endif
    [Description(@"Specifies the OAuth refresh token used to request a new access token after the original has expired.")]
    [DefaultValue("")]
    [Category(@"OAuth")]

    public string OAuthRefreshToken 
    {
		get
		{
			string value = this.PropertyManagerInternal.eM;
			return value;
		}
		set
		{
			this.PropertyManagerInternal.eM = value;
			this.SetValue("OAuth Refresh Token", value);
		}
    }
    [Description(@"Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"OAuth")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Settings Location")]
    #endif
    [DefaultValue(@"registry://%DSN%")]

    public string OAuthSettingsLocation 
    {
		get
		{
			return this.PropertyManagerInternal.eA;
		}
		set
		{
			this.PropertyManagerInternal.eA = value;
			this.SetValue("OAuth Settings Location", value);
		}
    }
    [Description(@"Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    [Category(@"OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Token Timestamp")]
    #endif

    public string OAuthTokenTimestamp 
    {
		get
		{
			return this.PropertyManagerInternal.eU;
		}
		set
		{
			this.PropertyManagerInternal.eU = value;
			this.SetValue("OAuth Token Timestamp", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"OAuth Verifier")]
    #endif
    [Category(@"OAuth")]
    [Description(@"Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]

    public string OAuthVerifier 
    {
		get
		{
			return this.PropertyManagerInternal.eX;
		}
		set
		{
			this.PropertyManagerInternal.eX = value;
			this.SetValue("OAuth Verifier", value);
		}
    }

    [DefaultValue(false)]
    [Category(@"Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Get the data from the specified cache database instead of live MySQL data.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Offline")]
    #endif

    public bool Offline 
    {
		get
		{
			return this.PropertyManagerInternal.t;
		}
		set
		{
			this.PropertyManagerInternal.t = value;
			this.SetValue("Offline", value);
		}
    }
        [Category(@"")]
        [DisplayName("Other")]
        [Description(@"Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other 
        {
		    get
		{
			return this.PropertyManagerInternal.eO;
		}
		set
		{
			this.PropertyManagerInternal.eO = value;
			this.SetValue("Other", value);
		}
        }
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Password")]
    #endif
    [Category(@"Authentication")]
    [DefaultValue("")]
    [Description(@"Specifies the password of the authenticating user account.")]
    [PasswordPropertyText(true)]
    [MyBrowsable]

    public string Password 
    {
		get
		{
			return this.PropertyManagerInternal.ek;
		}
		set
		{
			this.PropertyManagerInternal.ek = value;
			this.SetValue("Password", value);
		}
    }
    [MyBrowsable]
    [DefaultValue("3306")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Port")]
    #endif
    [Description(@"Specifies the port number used to connect to the MySQL server. This property supports both single-node and clustered environments. For clusters, you may specify a comma-separated list of ports that correspond to each server in the Server property.")]
    [Category(@"Authentication")]
    [RefreshProperties(RefreshProperties.All)]

    public string Port 
    {
		get
		{
			return this.PropertyManagerInternal.eV;
		}
		set
		{
			this.PropertyManagerInternal.eV = value;
			this.SetValue("Port", value);
		}
    }
		#if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
		[DisplayName(@"Proxy Auth Scheme")]
		#endif
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [Description(@"Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [RefreshProperties(RefreshProperties.All)]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif
    [Category(@"Proxy")]
    [DefaultValue("BASIC")]

    public string ProxyAuthScheme 
    {
		get
		{
			return this.PropertyManagerInternal.ei;
		}
		set
		{
			this.PropertyManagerInternal.ei = value;
			this.SetValue("Proxy Auth Scheme", value);
		}
    }
		#if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
		[DisplayName(@"Proxy Auto Detect")]
		#endif
    [Description(@"Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"Proxy")]

    public bool ProxyAutoDetect 
    {
		get
		{
			return this.PropertyManagerInternal.ado;
		}
		set
		{
			this.PropertyManagerInternal.ado = value;
			this.SetValue("Proxy Auto Detect", value);
		}
    }
		#if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
		[DisplayName(@"Proxy Exceptions")]
		#endif
    [Description(@"A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [Category(@"Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]

    public string ProxyExceptions 
    {
		get
		{
			return this.PropertyManagerInternal.eR;
		}
		set
		{
			this.PropertyManagerInternal.eR = value;
			this.SetValue("Proxy Exceptions", value);
		}
    }
		[Category(@"Proxy")]
		#if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
		[DisplayName(@"Proxy Password")]
		#endif
    [DefaultValue("")]
    [Description(@"The password associated with the user specified in the ProxyUser connection property.")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]

    public string ProxyPassword 
    {
		get
		{
			return this.PropertyManagerInternal.el;
		}
		set
		{
			this.PropertyManagerInternal.el = value;
			this.SetValue("Proxy Password", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"Proxy")]
    [Description(@"The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [DefaultValue(80)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Proxy Port")]
    #endif

    public int ProxyPort 
    {
		get
		{
			return this.PropertyManagerInternal.adp;
		}
		set
		{
			this.PropertyManagerInternal.adp = value;
			this.SetValue("Proxy Port", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description(@"The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    [Category(@"Proxy")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Proxy Server")]
    #endif

    public string ProxyServer 
    {
		get
		{
			return this.PropertyManagerInternal.ej;
		}
		set
		{
			this.PropertyManagerInternal.ej = value;
			this.SetValue("Proxy Server", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Proxy SSL Type")]
    #endif
    [Description(@"The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("AUTO")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [Category(@"Proxy")]

    public string ProxySSLType 
    {
		get
		{
			return this.PropertyManagerInternal.eg;
		}
		set
		{
			this.PropertyManagerInternal.eg = value;
			this.SetValue("Proxy SSL Type", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Proxy User")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"Proxy")]
    [Description(@"The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    [DefaultValue("")]

    public string ProxyUser 
    {
		get
		{
			return this.PropertyManagerInternal.ep;
		}
		set
		{
			this.PropertyManagerInternal.ep = value;
			this.SetValue("Proxy User", value);
		}
    }
    [DefaultValue(true)]
    [Description(@"This option passes the query to the MySQL server as is.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Query Passthrough")]
    #endif

    public bool QueryPassthrough 
    {
		get
		{
			return this.PropertyManagerInternal.adq;
		}
		set
		{
			this.PropertyManagerInternal.adq = value;
			this.SetValue("Query Passthrough", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Readonly")]
    #endif
    [Category(@"")]
    [Description(@"Toggles read-only access to MySQL from the provider.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]

    public bool Readonly 
    {
		get
		{
			return this.PropertyManagerInternal.E;
		}
		set
		{
			this.PropertyManagerInternal.E = value;
			this.SetValue("Readonly", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Return Schema")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Controls whether schema information is included in metadata queries such as getSchemas, getTables, getViews, getProcedures, getColumns, getProcedureParameters, and getIndex.")]
    [DefaultValue(false)]
    [Category(@"")]

    public bool ReturnSchema 
    {
		get
		{
			return this.PropertyManagerInternal.m;
		}
		set
		{
			this.PropertyManagerInternal.m = value;
			this.SetValue("Return Schema", value);
		}
    }
    [Description(@"Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    [Category(@"")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"RTK")]
    #endif

    public string RTK 
    {
		get
		{
			string value = this.PropertyManagerInternal.eF;
			return value;
		}
		set
		{
			this.PropertyManagerInternal.eF = value;
			this.SetValue("RTK", value);
		}
    }
    [Category(@"Authentication")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Server")]
    #endif
    [Description(@"Specifies the host name or IP address of the MySQL server to connect to. This property supports both single-server and clustered environments through comma-separated values.")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [DefaultValue("")]

    public string Server 
    {
		get
		{
			return this.PropertyManagerInternal.eH;
		}
		set
		{
			this.PropertyManagerInternal.eH = value;
			this.SetValue("Server", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Server Time Zone")]
    #endif
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description(@"Specifies the timezone identifier for the MySQL server, based on the current edition and platform. This setting controls how the driver interprets and converts datetime values between the server and client.")]
    [Category(@"")]

    public string ServerTimeZone 
    {
		get
		{
			return this.PropertyManagerInternal.eN;
		}
		set
		{
			this.PropertyManagerInternal.eN = value;
			this.SetValue("Server Time Zone", value);
		}
    }
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif
    [Description(@"The authentication method used when establishing an SSH Tunnel to the service.")]
    [DefaultValue("Password")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("None,Password,Public_Key")]
    [Category(@"SSH")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Auth Mode")]
    #endif

    public string SSHAuthMode 
    {
		get
		{
			return this.PropertyManagerInternal.es;
		}
		set
		{
			this.PropertyManagerInternal.es = value;
			this.SetValue("SSH Auth Mode", value);
		}
    }
    [Category(@"SSH")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Client Cert")]
    #endif
    [Description(@"A certificate to be used for authenticating the SSHUser.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]

    public string SSHClientCert 
    {
		get
		{
			return this.PropertyManagerInternal.eT;
		}
		set
		{
			this.PropertyManagerInternal.eT = value;
			this.SetValue("SSH Client Cert", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Client Cert Password")]
    #endif
    [Description(@"The password of the SSHClientCert key if it has one.")]
    [Category(@"SSH")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]

    public string SSHClientCertPassword 
    {
		get
		{
			return this.PropertyManagerInternal.ew;
		}
		set
		{
			this.PropertyManagerInternal.ew = value;
			this.SetValue("SSH Client Cert Password", value);
		}
    }
    [Description(@"The subject of the SSH client certificate.")]
    [Category(@"SSH")]
    [DefaultValue("*")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Client Cert Subject")]
    #endif
    [RefreshProperties(RefreshProperties.All)]

    public string SSHClientCertSubject 
    {
		get
		{
			return this.PropertyManagerInternal.eY;
		}
		set
		{
			this.PropertyManagerInternal.eY = value;
			this.SetValue("SSH Client Cert Subject", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Client Cert Type")]
    #endif
    [TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("PEMKEY_FILE")]
    [Description(@"The type of SSHClientCert private key.")]
    [Category(@"SSH")]

    public string SSHClientCertType 
    {
		get
		{
			return this.PropertyManagerInternal.ez;
		}
		set
		{
			this.PropertyManagerInternal.ez = value;
			this.SetValue("SSH Client Cert Type", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description(@"The SSH password.")]
    [PasswordPropertyText(true)]
    [Category(@"SSH")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Password")]
    #endif

    public string SSHPassword 
    {
		get
		{
			return this.PropertyManagerInternal.bC;
		}
		set
		{
			this.PropertyManagerInternal.bC = value;
			this.SetValue("SSH Password", value);
		}
    }
    [DefaultValue("22")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Port")]
    #endif
    [Description(@"The SSH port.")]
    [Category(@"SSH")]

    public string SSHPort 
    {
		get
		{
			return this.PropertyManagerInternal.be;
		}
		set
		{
			this.PropertyManagerInternal.be = value;
			this.SetValue("SSH Port", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Server")]
    #endif
    [DefaultValue("")]
    [Description(@"The SSH server.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"SSH")]

    public string SSHServer 
    {
		get
		{
			return this.PropertyManagerInternal.bb;
		}
		set
		{
			this.PropertyManagerInternal.bb = value;
			this.SetValue("SSH Server", value);
		}
    }
    [DefaultValue("")]
    [Description(@"The SSH server fingerprint.")]
    [Category(@"SSH")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH Server Fingerprint")]
    #endif

    public string SSHServerFingerprint 
    {
		get
		{
			return this.PropertyManagerInternal.bd;
		}
		set
		{
			this.PropertyManagerInternal.bd = value;
			this.SetValue("SSH Server Fingerprint", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSH User")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description(@"The SSH user.")]
    [Category(@"SSH")]

    public string SSHUser 
    {
		get
		{
			return this.PropertyManagerInternal.bq;
		}
		set
		{
			this.PropertyManagerInternal.bq = value;
			this.SetValue("SSH User", value);
		}
    }
    [Description(@"Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"SSL")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSL Client Cert")]
    #endif

    public string SSLClientCert 
    {
		get
		{
			return this.PropertyManagerInternal.bM;
		}
		set
		{
			this.PropertyManagerInternal.bM = value;
			this.SetValue("SSL Client Cert", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Description(@"Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
    [Category(@"SSL")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSL Client Cert Password")]
    #endif

    public string SSLClientCertPassword 
    {
		get
		{
			return this.PropertyManagerInternal.bA;
		}
		set
		{
			this.PropertyManagerInternal.bA = value;
			this.SetValue("SSL Client Cert Password", value);
		}
    }
    [Category(@"SSL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("*")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSL Client Cert Subject")]
    #endif
    [Description(@"Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]

    public string SSLClientCertSubject 
    {
		get
		{
			return this.PropertyManagerInternal.bU;
		}
		set
		{
			this.PropertyManagerInternal.bU = value;
			this.SetValue("SSL Client Cert Subject", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSL Client Cert Type")]
    #endif
    [DefaultValue("USER")]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [Description(@"Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
    [Category(@"SSL")]

    public string SSLClientCertType 
    {
		get
		{
			return this.PropertyManagerInternal.bX;
		}
		set
		{
			this.PropertyManagerInternal.bX = value;
			this.SetValue("SSL Client Cert Type", value);
		}
    }
    [DefaultValue("")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"SSL Server Cert")]
    #endif
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category(@"SSL")]
    [Description(@"Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]

    public string SSLServerCert 
    {
		get
		{
			return this.PropertyManagerInternal.bO;
		}
		set
		{
			this.PropertyManagerInternal.bO = value;
			this.SetValue("SSL Server Cert", value);
		}
    }
    [Description(@"Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Tables")]
    #endif
    [Category(@"Schema")]

    public string Tables 
    {
		get
		{
			return this.PropertyManagerInternal.bk;
		}
		set
		{
			this.PropertyManagerInternal.bk = value;
			this.SetValue("Tables", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(30)]
    [Category(@"")]
    [Description(@"This setting defines how long (in seconds) an operation is allowed to run before the system automatically considers it as having timed out. If the operation does not finish within the specified time, a timeout error is thrown. The default value is set to 30 seconds.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Timeout")]
    #endif

    public int Timeout 
    {
		get
		{
			return this.PropertyManagerInternal.J;
		}
		set
		{
			this.PropertyManagerInternal.J = value;
			this.SetValue("Timeout", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("TINYINT,BIT,BOOLEAN")]
#if NETFRAMEWORK
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#else
		[TypeConverter(typeof(MySQLConnectionStringBuilderConverter))]
#endif
    [Category(@"")]
    [DefaultValue(@"TINYINT")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Tiny Int1 Type")]
    #endif
    [Description(@"Defines the presentation type used to display small integer values.")]

    public string TinyInt1Type 
    {
		get
		{
			return this.PropertyManagerInternal.bV;
		}
		set
		{
			this.PropertyManagerInternal.bV = value;
			this.SetValue("Tiny Int1 Type", value);
		}
    }
    [Description(@"This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Upper Case Identifiers")]
    #endif
    [Category(@"")]
    [DefaultValue(false)]

    public bool UpperCaseIdentifiers 
    {
		get
		{
			return this.PropertyManagerInternal.S;
		}
		set
		{
			this.PropertyManagerInternal.S = value;
			this.SetValue("Upper Case Identifiers", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"User")]
    #endif
    [Category(@"Authentication")]
    [Description(@"Specifies the user ID of the authenticating MySQL user account.")]
    [MyBrowsable]

    public string User 
    {
		get
		{
			return this.PropertyManagerInternal.bi;
		}
		set
		{
			this.PropertyManagerInternal.bi = value;
			this.SetValue("User", value);
		}
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description(@"Whether to tunnel the MySQL connection over SSH. Use SSH.")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Use SSH")]
    #endif
    [Category(@"SSH")]

    public bool UseSSH 
    {
		get
		{
			return this.PropertyManagerInternal.adr;
		}
		set
		{
			this.PropertyManagerInternal.adr = value;
			this.SetValue("Use SSH", value);
		}
    }
    [Description(@"This property determines whether Secure Sockets Layer (SSL) is enabled for communication. By default, SSL is set to 'false', meaning that communications are not encrypted unless explicitly enabled.")]
    [Category(@"Authentication")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Use SSL")]
    #endif

    public bool UseSSL 
    {
		get
		{
			return this.PropertyManagerInternal.P;
		}
		set
		{
			this.PropertyManagerInternal.P = value;
			this.SetValue("Use SSL", value);
		}
    }
    [Category(@"Logging")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Verbosity")]
    #endif
    [DefaultValue("1")]
    [Description(@"Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [RefreshProperties(RefreshProperties.All)]

    public string Verbosity 
    {
		get
		{
			return this.PropertyManagerInternal.bR;
		}
		set
		{
			this.PropertyManagerInternal.bR = value;
			this.SetValue("Verbosity", value);
		}
    }
    [Category(@"Schema")]
    [Description(@"Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Views")]
    #endif
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]

    public string Views 
    {
		get
		{
			return this.PropertyManagerInternal.bl;
		}
		set
		{
			this.PropertyManagerInternal.bl = value;
			this.SetValue("Views", value);
		}
    }
    #if !EVDEFEN_ADONET_USE_EF_DISPLAYNAME_ATTRIBUTE
    [DisplayName(@"Zero Dates To Null")]
    #endif
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category(@"")]
    [Description(@"This property determines whether Date and DateTime values consisting entirely of zeros (for example, '0000-00-00' or '0000-00-00 00:00:00') are returned as NULL values. By default, this property is set to 'true', meaning any invalid date or datetime values represented as all zeros is returned as NULL instead of their original value.")]

    public bool ZeroDatesToNull 
    {
		get
		{
			return this.PropertyManagerInternal.ads;
		}
		set
		{
			this.PropertyManagerInternal.ads = value;
			this.SetValue("Zero Dates To Null", value);
		}
    }

    #endregion

    #region Override Members
    public override object this[string key]
    {
        get
        {
            object retValue = null;
            if (TryGetValue(key, out retValue))
            {
                return retValue;
            }

            throw InvalidKeyword(key);
        }
        set
        {
            if (!TrySetValue(key, value))
            {
                throw InvalidKeyword(key);
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
        PropertyManagerInternal.N();
        _undocumentedProperties = null;
        _userInputProperties = null;
    }

    public override ICollection Keys
    {
        get
        {
            if (_validKeyWords == null)
            {
                List<string> validKeywords = PropertyManagerInternal.Q();
                _validKeyWords = new ReadOnlyCollection<string>(validKeywords.ToArray());
            }
            return _validKeyWords;
        }
    }


    public override bool Remove(string key)
    {
        if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
        {
            return true;
        }
        string displayName = PropertyManagerInternal.h(regex.Replace(key, string.Empty).ToLowerInvariant());
        key = string.IsNullOrEmpty(displayName) ? key : displayName;
        if (base.Remove(key) && this.PropertyManagerInternal.i(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override bool ContainsKey(string keyword)
    {
        //
        // Checks whether the object contains a keyword.
        // Return true if the connection string contains the keyword. otherwise, return false.
        //
        if (this.PropertyManagerInternal.g(keyword))
        {
            return true;
        }

        return base.ContainsKey(keyword);
    }
    #endregion

    #region Private Methods
    private static string GetPlatform(string connString)
    {
        string platString = "odbc";
        string evdeFenAppKeyword = "EvdeFenApp";
        int appIdx = connString.IndexOf(evdeFenAppKeyword);
        int appKeywLen = evdeFenAppKeyword.Length;

        if (appIdx > -1 && appIdx + appKeywLen < connString.Length && (connString[appIdx + appKeywLen] == ' ' || connString[appIdx + appKeywLen] == '='))
        {
            int sepIndex = connString.IndexOf(";", appIdx);
            string appKeyAndValue = String.Empty;
            if (sepIndex > -1)
            {
                appKeyAndValue = connString.Substring(appIdx, sepIndex - appIdx);
            }
            else
            {
                appKeyAndValue = connString.Substring(appIdx);
            }

            int eqIndex = appKeyAndValue.IndexOf("=");

            if (eqIndex > -1 && eqIndex + 1 < appKeyAndValue.Length)
            {
                platString = appKeyAndValue.Substring(eqIndex + 1);
            }
        }

        return platString;
    }

    private Exception InvalidKeyword(string keyword)
    {
        return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    private void SetValue(string key, object value)
    {
        // Set for the base connection string
        base[key] = (value == null) ? null : Convert.ToString(value);

        // Create a keyword without whitespace to send to the internal representation.
        string normalizedKeyword = regex.Replace(key, string.Empty).ToLowerInvariant();

        // Add the property to the internal representation
        this.UserInputProperties.V(normalizedKeyword, value);
    }

    public override bool TryGetValue(string key, out object value)
    {
        // Create a keyword without whitespace to send to the internal representation.
        string rKey = regex.Replace(key, string.Empty).ToLowerInvariant();

        // Default value is null
        value = null;

        // Attempt to get the platform-specific value
        if (this.PropertyManagerInternal.W(rKey, out value))
        {
            return true;
        }

        // Not in platform, so get the value from the internal dictionary objects
        if (ProviderUndocumentedPropertyList.Contains(rKey))
        {
            if (UndocumentedProperties.ContainsKey(rKey))
            {
                value = UndocumentedProperties[rKey];
            }
            else
            {
                value = null;
            }

            return true;
        }
        else if (rKey.StartsWith("_persist_"))
        {
            // A "_persist_" key returns its stored value, or null when none was stored.
            value = UndocumentedProperties.ContainsKey(rKey) ? UndocumentedProperties[rKey] : null;
            return true;
        }

        // The search was unsuccessful.
        return false;
    }

    internal Dictionary<string, string> UndocumentedProperties
    {
        get
        {
            if (_undocumentedProperties == null)
            {
                _undocumentedProperties = new Dictionary<string, string>();
            }
            return _undocumentedProperties;
        }
    }

    internal ConnectionSettings UserInputProperties
    {
        get
        {
            if (_userInputProperties == null)
            {
                _userInputProperties = new ConnectionSettings();
            }

            return _userInputProperties;
        }
    }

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

    private static List<string> GetDefaultUndocumentedPropertyList()
    {
        return new List<string>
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
            "databaseisschema",
            "datestringformat",
            "datetimestringformat",
            "dbtable",
            "decimalroundingmode",
            "defaultbinarysize",
            "defaultcolumnsize",
            "defaultdecimalprecision",
            "defaultdecimalscale",
            "defaultfetchsize",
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
            "fulltextsearchmode",
            "hideconnectionstringinlog",
            "hidecustomerdatainexceptions",
            "hideproperties",
            "identifierquotestring",
            "ignoretypeerrors",
            "ignoretypes",
            "includesynonyms",
            "integratedsecurity",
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
            "maxbytesinflight",
            "maxkeycolumnsize",
            "maxprecision",
            "maxthreads",
            "metadatabidiformatstr",
            "metadatasources",
            "minimumdatetime",
            "netwritetimeout",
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
            "reportsignedtypes",
            "returncatalog",
            "returnschema",
            "returnviewsastables",
            "rewritebatchedstatements",
            "schemacacheduration",
            "scope",
            "selectmethod",
            "serialization.format",
            "setbigstringtryclob",
            "sqldbmsname",
            "sslcert",
            "sslenabledprotocols",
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
            "usecursorfetch",
            "useinternalsecurityapi",
            "useplatformsslvalidator",
            "username",
            "validatestoredprocedureparameters",
            "webservertimeout",
            "yearisdatetype"
        };
    }

    private bool TrySetValue(string key, object value)
    {
        // Create a keyword without whitespace to send to the internal representation.
        string rKey = regex.Replace(key, string.Empty).ToLowerInvariant();

        if (this.PropertyManagerInternal.i(rKey, value))
        {
            string outputKey = this.PropertyManagerInternal.h(rKey);
            if (string.IsNullOrEmpty(outputKey))
            {
                return false;
            }

            SetValue(outputKey, value);
            return true;
        }

        if (ProviderUndocumentedPropertyList.Contains(rKey) || rKey.StartsWith("_persist_"))
        {
            if (UndocumentedProperties.ContainsKey(rKey))
            {
                UndocumentedProperties[rKey] = Convert.ToString(value);
            }
            else
            {
                UndocumentedProperties.Add(rKey, Convert.ToString(value));
            }

            return true;
        }
        return false;
    }

    private static Regex regex = new Regex(@"\s+");

    #endregion
}
}
