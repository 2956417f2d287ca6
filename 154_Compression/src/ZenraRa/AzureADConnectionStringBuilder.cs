/*
 * Builds and parses connection strings for a data provider by layering typed properties over
 * DbConnectionStringBuilder. Each typed setter first writes the value to a property store. It then
 * goes through SetValue into the base dictionary under a spaced display keyword and is recorded in
 * a user-input schema object. Keyword lookups strip all whitespace and lowercase the key, then try
 * the store, then a fixed list of extra keywords, then any keyword starting with "_persist_";
 * extra keyword values live in a separate string dictionary. Setting ConnectionString reads a
 * platform name out of the raw text, swaps in the store that f returns for it, recomposes the text
 * and lets the base setter replay each pair through the indexer. Reading ConnectionString composes
 * text from the store's keywords plus the fixed-list entries that hold a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Linq;
namespace ZenraRa
{
	/// <summary>
	/// A property grid reads the properties through the converter named here, and AuthScheme is the
	/// property it selects by default.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(AzureADConnectionStringBuilderPropertySorter))]
	public class AzureADConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Shared by every typed property, the indexer lookups and Clear. It stays null until
		/// PropertyManagerInternal first creates it or the ConnectionString setter replaces it with
		/// the store returned for a detected platform.
		/// </summary>
		private Compression.ConnectionPropertyStore _platPropertyManager;

		/// <summary>
		/// Hidden from the property grid so the store object itself is not listed beside the
		/// connection keywords.
		/// </summary>
		[Browsable(false)]
		internal Compression.ConnectionPropertyStore PropertyManagerInternal {
			get {
				// Created with a null platform argument when nothing has set one. Construction
				// already reaches this point: assigning "" to ConnectionString runs the base
				// setter, which calls the overridden Clear, which reads this property.
				if (_platPropertyManager == null)
					_platPropertyManager = Compression.ConnectionPropertyStore.f(null);
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// Chains to the string constructor with an empty string, which the ConnectionString setter
		/// handles without platform detection or parsing.
		/// </summary>
		public AzureADConnectionStringBuilder() : this("") { }

		/// <summary>
		/// Holds values of extra keywords that the store does not accept, keyed by the normalized
		/// lowercase name with whitespace removed and held as strings. The default comparer is
		/// case-sensitive, so every writer in this class lowercases first.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Receives each value passed through SetValue under its normalized key; it is dropped by
		/// Clear and created again on next use.
		/// </summary>
		private Compression.ColumnSchema _userInputProperties;
		/// <summary>
		/// Filled once from GetDefaultUndocumentedPropertyList and kept across Clear. It decides
		/// which non-store keywords are accepted and which are written back by the ConnectionString
		/// getter.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Cache for Keys, filled from the store's J list on the first read and returned unchanged
		/// afterwards, including after Clear or a new ConnectionString.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		public AzureADConnectionStringBuilder(string connString)
		{
			// The assignment runs the ConnectionString setter, so a non-empty argument already
			// selects the platform and loads every pair before construction ends.
			ConnectionString = connString;
		}

		// Returns the well-formatted connection string
		public string ConnectionString
		{
			get
			{
				// Output is composed in two passes: store keywords first, in the order Keys
				// returns them, then fixed-list extra keywords in list order.
				Compression.ConnectionStringComposer strBld = new Compression.ConnectionStringComposer();
				foreach (string strKey in Keys)
				{
					// The key is only lowercased here. TryGetValue and the indexer also remove
					// whitespace, so if Keys yields "Auth Scheme" it is looked up as "authscheme"
					// but handed to the composer as "auth scheme".
					string key = strKey.ToLowerInvariant();
					object value;

					// A keyword is written only when ShouldSerialize agrees and the lookup
					// succeeds. The value is then read again through the indexer and converted
					// with the invariant culture, so true becomes "True" and 600 becomes "600"; a
					// null value is passed on as null.
					if (ShouldSerialize(key) && TryGetValue(key, out value))
						strBld.c(key, this[key] == null ? null :
							Convert.ToString(this[key], CultureInfo.InvariantCulture));
				}
				// Keywords that start with "_persist_" are not in this list, so such entries held
				// in UndocumentedProperties are not written by this getter. Listed keywords with
				// no stored value are skipped as well.
				foreach (string strKey in ProviderUndocumentedPropertyList)
				{
					string key = strKey.ToLowerInvariant();
					// The stored string goes to the composer as is, with no culture conversion,
					// since TrySetValue already turned the value into text.
					if (UndocumentedProperties.ContainsKey(key))
						strBld.c(key, UndocumentedProperties[key]);
				}
				// The composer's j result is returned; nothing is cached, so each read walks both
				// lists again.
				return strBld.j();
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{ //  An empty connection string is passed when the builder is created without parameters.
					// The base setter still runs, and it clears the builder through the overridden
					// Clear, so typed values and extra keywords from earlier are dropped. A null
					// value takes the same path because IsNullOrEmpty covers it.
					base.ConnectionString = value;
					return;
				}
				// The platform is read from the raw text before parsing, and the store is replaced
				// before any pair is applied, so the pairs land in the store returned for that
				// platform. Without the early return above, GetPlatform would be called with null
				// and IndexOf would throw.
				_platPropertyManager = Compression.ConnectionPropertyStore.f(GetPlatform(value));
				// The raw text is read by this reader and rebuilt by the composer below, so the
				// base class receives the composer's form of the text rather than the caller's
				// string.
				Compression.ConnectionStringReader connStrParser = new Compression.ConnectionStringReader(value);
				Compression.ConnectionEntry connectionStringValue;
				Compression.ConnectionStringComposer strBld = new Compression.ConnectionStringComposer();
				// i is called until it returns null, and each entry's D and j are passed to c in
				// the order read.
				while ((connectionStringValue = connStrParser.i()) != null)
					strBld.c(connectionStringValue.D, connectionStringValue.j);
				// In .NET the base setter parses this text, calls the overridden Clear and assigns
				// each pair through the overridden indexer. Every pair therefore passes through
				// TrySetValue, and an unrecognized keyword raises the ArgumentException built by
				// InvalidKeyword.
				base.ConnectionString = strBld.j();
			}
		}

		/// <summary>
		/// RefreshProperties.All makes a property grid re-read every property after this one
		/// changes. The CandidateValue list names the spellings offered for the value, but the
		/// setter does not check against it, so any string is stored.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Auth Scheme")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert")]
		[Description("Specifies the type of authentication to use when connecting to Azure Active Directory. If this property is left blank, the default authentication is used.")]
		[DefaultValue("AzureAD")]
		[Category("Authentication")]
		public string AuthScheme
		{
			get
			{
				// Reads come from the store, not the base dictionary, so the value seen here is
				// whatever the store holds after a typed set, an indexer set or a ConnectionString
				// load.
				return PropertyManagerInternal.W;
			}
			set
			{
				// The store is updated before SetValue, so the base dictionary and the user-input
				// record follow it. The base entry is kept under "Auth Scheme" and the user-input
				// record under "authscheme".
				PropertyManagerInternal.W = value; ;
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// DefaultValue only informs designers such as the property grid; the value read before any
		/// set comes from the store, not from this attribute.
		/// </summary>
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DefaultValue(false)]
		public bool AutoCache
		{
			get
			{
				return PropertyManagerInternal.vw;
			}
			set
			{
				// The store is assigned the bool itself, while SetValue turns it into "True" or
				// "False" for the base dictionary.
				PropertyManagerInternal.vw = value;
				SetValue("Auto Cache", value);
			}
		}

		[DisplayName("Azure Environment")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Azure Authentication")]
		[DefaultValue("GLOBAL")]
		[Description("Specifies the Azure network environment to which you will connect. Must be the same network to which your Azure account was added.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		public string AzureEnvironment
		{
			get
			{
				return PropertyManagerInternal.t;
			}
			set
			{
				// No conversion or validation happens here; a value outside GLOBAL, CHINA, USGOVT
				// and USGOVTDOD is still written to the store and to the base dictionary.
				PropertyManagerInternal.t = value;
				SetValue("Azure Environment", value);
			}
		}

		[DisplayName("Azure Tenant")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Azure Authentication")]
		[DefaultValue("")]
		[Description("Identifies the Azure Active Directory tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
		[MyBrowsable]
		public string AzureTenant
		{
			get
			{
				return PropertyManagerInternal.m;
			}
			set
			{
				PropertyManagerInternal.m = value;
				SetValue("Azure Tenant", value);
			}
		}

		/// <summary>
		/// An empty category leaves this property in an unnamed grid group, as with the other
		/// properties below that use Category("").
		/// </summary>
		[DisplayName("Batch Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(0)]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		public int BatchSize
		{
			get
			{
				return PropertyManagerInternal.xa;
			}
			set
			{
				// The int passes to SetValue, where Convert.ToString without a culture turns the
				// default 0 into "0" for the base dictionary.
				PropertyManagerInternal.xa = value;
				SetValue("Batch Size", value);
			}
		}

		[DisplayName("Browsable Schemas")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.xk;
			}
			set
			{
				PropertyManagerInternal.xk = value;
				// The comma list, such as SchemaA,SchemaB,SchemaC, is stored as one string; it is
				// not split or checked here.
				SetValue("Browsable Schemas", value);
			}
		}

		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The connection string for the specified cache database.")]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.xr;
			}
			set
			{
				// The nested connection string is kept as a single string in both the store and
				// the base dictionary.
				PropertyManagerInternal.xr = value;
				SetValue("Cache Connection", value);
			}
		}

		[DisplayName("Cache Driver")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.e;
			}
			set
			{
				PropertyManagerInternal.e = value;
				SetValue("Cache Driver", value);
			}
		}

		/// <summary>
		/// The editor attribute gives the grid a folder picker. The default path with its %APPDATA%
		/// placeholder is not expanded anywhere in this class.
		/// </summary>
		[DisplayName("Cache Location")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("%APPDATA%\\EvdeFen\\AzureAD Data Provider")]
		[Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.G;
			}
			set
			{
				PropertyManagerInternal.G = value;
				SetValue("Cache Location", value);
			}
		}

		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.a;
			}
			set
			{
				PropertyManagerInternal.a = value;
				SetValue("Cache Metadata", value);
			}
		}

		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		public string CacheProvider
		{
			get
			{
				return PropertyManagerInternal.h;
			}
			set
			{
				PropertyManagerInternal.h = value;
				SetValue("Cache Provider", value);
			}
		}

		[DisplayName("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(600)]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.yd;
			}
			set
			{
				// With the default of 600 the base dictionary holds "600"; zero and negative
				// values are not rejected here.
				PropertyManagerInternal.yd = value;
				SetValue("Cache Tolerance", value);
			}
		}

		[DisplayName("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The URL users return to after authenticating to Azure Active Directory via OAuth.")]
		public string CallbackURL
		{
			get
			{
				return PropertyManagerInternal.v;
			}
			set
			{
				PropertyManagerInternal.v = value;
				SetValue("Callback URL", value);
			}
		}

		[DisplayName("Default Domain")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.S;
			}
			set
			{
				PropertyManagerInternal.S = value;
				SetValue("Default Domain", value);
			}
		}

		[DisplayName("Enable Foreign Key Detection")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("Whether to detect the foreign keys in ODBC.")]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.B;
			}
			set
			{
				PropertyManagerInternal.B = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText masks the value only in a property grid; the setter stores the text
		/// in the store and base dictionary like any other value.
		/// </summary>
		[DisplayName("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[PasswordPropertyText(true)]
		public string FirewallPassword
		{
			get
			{
				return PropertyManagerInternal.x;
			}
			set
			{
				PropertyManagerInternal.x = value;
				SetValue("Firewall Password", value);
			}
		}

		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue(0)]
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.yz;
			}
			set
			{
				// Zero, the default, is stored like any other port number, and no range check is
				// made.
				PropertyManagerInternal.yz = value;
				SetValue("Firewall Port", value);
			}
		}

		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.U;
			}
			set
			{
				PropertyManagerInternal.U = value;
				SetValue("Firewall Server", value);
			}
		}

		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("NONE")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.d;
			}
			set
			{
				PropertyManagerInternal.d = value;
				SetValue("Firewall Type", value); ;
			}
		}

		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.O;
			}
			set
			{
				PropertyManagerInternal.O = value;
				SetValue("Firewall User", value);
			}
		}

		[DisplayName("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.y;
			}
			set
			{
				PropertyManagerInternal.y = value;
				SetValue("Include Dual Table", value);
			}
		}

		[DisplayName("Initiate OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("GETANDREFRESH")]
		[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		public string InitiateOAuth
		{
			get
			{
				return PropertyManagerInternal.P;
			}
			set
			{
				PropertyManagerInternal.P = value;
				SetValue("Initiate OAuth", value);
			}
		}

		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(255)]
		[Description("The maximum length of a primary key column.")]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.za;
			}
			set
			{
				// The 255 in DefaultValue is a designer hint; assigning a smaller or larger number
				// is passed through unchanged.
				PropertyManagerInternal.za = value;
				SetValue("Limit Key Size", value);
			}
		}

		[DisplayName("Location")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("%APPDATA%\\EvdeFen\\AzureAD Data Provider\\Schema")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		public string Location
		{
			get
			{
				return PropertyManagerInternal.l;
			}
			set
			{
				PropertyManagerInternal.l = value;
				SetValue("Location", value);
			}
		}

		/// <summary>
		/// FileSelector gives the grid a file picker for this path; the path is not checked for
		/// existence here.
		/// </summary>
		[DisplayName("Logfile")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		public string Logfile
		{
			get
			{
				return PropertyManagerInternal.zb;
			}
			set
			{
				PropertyManagerInternal.zb = value;
				SetValue("Logfile", value);
			}
		}

		[DisplayName("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.r;
			}
			set
			{
				PropertyManagerInternal.r = value;
				SetValue("Log Modules", value);
			}
		}

		[DisplayName("Map Bigint To Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.zc;
			}
			set
			{
				PropertyManagerInternal.zc = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		[DisplayName("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.p;
			}
			set
			{
				PropertyManagerInternal.p = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>
		/// The default is the string "-1" rather than an int, matching the string type of the
		/// property; the text is not parsed here.
		/// </summary>
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("-1")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar
		{
			get
			{
				return PropertyManagerInternal.c;
			}
			set
			{
				PropertyManagerInternal.c = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.L;
			}
			set
			{
				PropertyManagerInternal.L = value;
				SetValue("Map To WVarchar", value);
			}
		}

		[DisplayName("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(16000)]
		[Description("The maximum column size.")]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.zd;
			}
			set
			{
				PropertyManagerInternal.zd = value;
				SetValue("Maximum Column Size", value);
			}
		}

		[DisplayName("Max Log File Count")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue(-1)]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.ze;
			}
			set
			{
				PropertyManagerInternal.ze = value;
				SetValue("Max Log File Count", value);
			}
		}

		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("100MB")]
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		public string MaxLogFileSize
		{
			get
			{
				return PropertyManagerInternal.k;
			}
			set
			{
				// A size such as "100MB" or "10 MB" is kept as text; nothing in this class parses
				// it into bytes.
				PropertyManagerInternal.k = value;
				SetValue("Max Log File Size", value);
			}
		}

		[DisplayName("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(-1)]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.zf;
			}
			set
			{
				PropertyManagerInternal.zf = value;
				SetValue("Max Rows", value);
			}
		}

		[DisplayName("OAuth Access Token")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[MyBrowsable]
		public string OAuthAccessToken
		{
			get
			{
				return PropertyManagerInternal.Q;
			}
			set
			{
				PropertyManagerInternal.Q = value;
				SetValue("OAuth Access Token", value);
			}
		}

		[DisplayName("OAuth Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		public string OAuthClientId
		{
			get
			{
				return PropertyManagerInternal.i;
			}
			set
			{
				PropertyManagerInternal.i = value;
				SetValue("OAuth Client Id", value);
			}
		}

		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		public string OAuthClientSecret
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
			set
			{
				PropertyManagerInternal.Y = value;
				SetValue("OAuth Client Secret", value);
			}
		}

		[DisplayName("OAuth Expires In")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		public string OAuthExpiresIn
		{
			get
			{
				return PropertyManagerInternal.A;
			}
			set
			{
				PropertyManagerInternal.A = value;
				SetValue("OAuth Expires In", value);
			}
		}

		[DisplayName("OAuth Grant Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("CODE")]
		[Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("CODE,CLIENT")]
		public string OAuthGrantType
		{
			get
			{
				return PropertyManagerInternal.zg;
			}
			set
			{
				PropertyManagerInternal.zg = value;
				SetValue("OAuth Grant Type", value); ;
			}
		}

		/// <summary>
		/// MultilineStringEditor lets the grid edit a value that spans several lines; the text is
		/// stored unchanged.
		/// </summary>
		[DisplayName("OAuth JWT Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[DefaultValue("")]
		[Description("The JWT Certificate store.")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string OAuthJWTCert
		{
			get
			{
				return PropertyManagerInternal.z;
			}
			set
			{
				PropertyManagerInternal.z = value;
				SetValue("OAuth JWT Cert", value);
			}
		}

		[DisplayName("OAuth JWT Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[DefaultValue("")]
		[Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
		[PasswordPropertyText(true)]
		public string OAuthJWTCertPassword
		{
			get
			{
				return PropertyManagerInternal.tW;
			}
			set
			{
				PropertyManagerInternal.tW = value;
				SetValue("OAuth JWT Cert Password", value);
			}
		}

		[DisplayName("OAuth JWT Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[DefaultValue("*")]
		[Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
		public string OAuthJWTCertSubject
		{
			get
			{
				return PropertyManagerInternal.tt;
			}
			set
			{
				PropertyManagerInternal.tt = value;
				SetValue("OAuth JWT Cert Subject", value);
			}
		}

		[DisplayName("OAuth JWT Cert Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[DefaultValue("USER")]
		[Description("The type of key store containing the JWT Certificate.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		public string OAuthJWTCertType
		{
			get
			{
				return PropertyManagerInternal.tm;
			}
			set
			{
				PropertyManagerInternal.tm = value;
				SetValue("OAuth JWT Cert Type", value); ;
			}
		}

		[DisplayName("OAuth Refresh Token")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Gets and refreshes the currently-active OAuth Access Token.")]
		public string OAuthRefreshToken
		{
			get
			{
				return PropertyManagerInternal.tJ;
			}
			set
			{
				PropertyManagerInternal.tJ = value;
				SetValue("OAuth Refresh Token", value);
			}
		}

		[DisplayName("OAuth Settings Location")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("registry://%DSN%")]
		[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		public string OAuthSettingsLocation
		{
			get
			{
				return PropertyManagerInternal.tn;
			}
			set
			{
				PropertyManagerInternal.tn = value;
				SetValue("OAuth Settings Location", value);
			}
		}

		[DisplayName("OAuth Token Timestamp")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		public string OAuthTokenTimestamp
		{
			get
			{
				return PropertyManagerInternal.te;
			}
			set
			{
				PropertyManagerInternal.te = value;
				SetValue("OAuth Token Timestamp", value);
			}
		}

		[DisplayName("OAuth Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		public string OAuthVerifier
		{
			get
			{
				return PropertyManagerInternal.tG;
			}
			set
			{
				PropertyManagerInternal.tG = value;
				SetValue("OAuth Verifier", value);
			}
		}

		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Get the data from the specified cache database instead of live Azure Active Directory data.")]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.s;
			}
			set
			{
				PropertyManagerInternal.s = value;
				SetValue("Offline", value);
			}
		}

		/// <summary>
		/// Other is held as one string in the store. The semicolon list it may contain is not split
		/// into keywords here, so its entries do not reach UndocumentedProperties.
		/// </summary>
		[DisplayName("Other")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		public string Other
		{
			get
			{
				return PropertyManagerInternal.th;
			}
			set
			{
				PropertyManagerInternal.th = value;
				SetValue("Other", value);
			}
		}

		[DisplayName("Proxy Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("BASIC")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.tv;
			}
			set
			{
				PropertyManagerInternal.tv = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(true)]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.zh;
			}
			set
			{
				PropertyManagerInternal.zh = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		[DisplayName("Proxy Exceptions")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.tS;
			}
			set
			{
				PropertyManagerInternal.tS = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[PasswordPropertyText(true)]
		public string ProxyPassword
		{
			get
			{
				return PropertyManagerInternal.tx;
			}
			set
			{
				PropertyManagerInternal.tx = value;
				SetValue("Proxy Password", value);
			}
		}

		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(80)]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.zi;
			}
			set
			{
				// The default of 80 is a designer hint only; 0 or a value above 65535 is passed
				// through unchanged.
				PropertyManagerInternal.zi = value;
				SetValue("Proxy Port", value);
			}
		}

		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.tU;
			}
			set
			{
				PropertyManagerInternal.tU = value;
				SetValue("Proxy Server", value);
			}
		}

		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("AUTO")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[TypeConverter(typeof(AzureADConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.td;
			}
			set
			{
				PropertyManagerInternal.td = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.tO;
			}
			set
			{
				PropertyManagerInternal.tO = value;
				SetValue("Proxy User", value);
			}
		}

		[DisplayName("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.tP;
			}
			set
			{
				// A value in the 'TableName=ColumnName;TableName=ColumnName' form is kept as one
				// string and not split here.
				PropertyManagerInternal.tP = value;
				SetValue("Pseudo Columns", value);
			}
		}

		[DisplayName("Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("Toggles read-only access to Azure Active Directory from the provider.")]
		public bool Readonly
		{
			get
			{
				return PropertyManagerInternal.zj;
			}
			set
			{
				PropertyManagerInternal.zj = value;
				SetValue("Readonly", value);
			}
		}

		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		public string RTK
		{
			get
			{
				return PropertyManagerInternal.tl;
			}
			set
			{
				PropertyManagerInternal.tl = value;
				SetValue("RTK", value);
			}
		}

		[DisplayName("SSL Server Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.tB;
			}
			set
			{
				PropertyManagerInternal.tB = value;
				SetValue("SSL Server Cert", value);
			}
		}

		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.tr;
			}
			set
			{
				PropertyManagerInternal.tr = value;
				SetValue("Tables", value);
			}
		}

		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(60)]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.zk;
			}
			set
			{
				// Zero and negative values reach the store and the base dictionary unchanged; the
				// rule that zero disables the timeout is not applied in this class.
				PropertyManagerInternal.zk = value;
				SetValue("Timeout", value);
			}
		}

		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.zl;
			}
			set
			{
				PropertyManagerInternal.zl = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		[DisplayName("User Defined Views")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.tc;
			}
			set
			{
				PropertyManagerInternal.tc = value;
				SetValue("User Defined Views", value);
			}
		}

		[DisplayName("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("1")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		public string Verbosity
		{
			get
			{
				return PropertyManagerInternal.tk;
			}
			set
			{
				// A value outside 1 to 5, such as "9", is stored without complaint; the range in
				// the description is not enforced here.
				PropertyManagerInternal.tk = value;
				SetValue("Verbosity", value);
			}
		}

		[DisplayName("Views")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		public string Views
		{
			get
			{
				return PropertyManagerInternal.tQ;
			}
			set
			{
				PropertyManagerInternal.tQ = value;
				SetValue("Views", value);
			}
		}

		public override object this[string key]
		{
			get
			{
				object val = null;
				// A store keyword, a fixed-list extra keyword or a _persist_ keyword returns its
				// value, which can be null when an extra keyword was never set. Anything else
				// throws, so this["nosuch"] raises ArgumentException rather than returning null.
				if (TryGetValue(key, out val))
					return val;

				throw InvalidKeyword(key);
			}
			set
			{
				// Assignment goes through TrySetValue, which normalizes the key, so keys that
				// differ only in case or whitespace reach the same entry.
				bool ret = TrySetValue(key, value);
				if (!ret)
					throw InvalidKeyword(key);
			}
		}

		public override void Clear()
		{
			// The base dictionary is emptied first, then n is called on the store, and the two
			// lazy dictionaries are dropped. The Keys cache and the extra keyword list survive.
			base.Clear();
			PropertyManagerInternal.n();
			// Setting the fields to null lets UndocumentedProperties and UserInputProperties start
			// empty on next access instead of emptying the old instances, which outside holders
			// keep unchanged.
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		public override ICollection Keys
		{
			get
			{
				// J is asked only once per instance, and its list is copied into an array, so
				// later changes to that list do not show through.
				if (_validKeyWords == null)
				{
					List<string> keys = PropertyManagerInternal.J();
					_validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
				}
				return _validKeyWords;
			}
		}

		public override bool Remove(string key)
		{
			// The key is normalized as in TryGetValue. An extra keyword held in
			// UndocumentedProperties is removed there and the method returns at once, without
			// touching the base dictionary or the store.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// The keyword from F replaces the caller's key unless it is null or empty, in which
			// case the caller's spelling is kept for the base removal.
			string displayName = PropertyManagerInternal.F(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			// Both removals must succeed to return true. Because && short-circuits, V is called on
			// the store only when the base dictionary held the key.
			if (base.Remove(key) && PropertyManagerInternal.V(key))
				return true;

			return false;
		}
		/// <summary>
		/// Finds the platform name in a case-sensitive "EvdeFenApp=" segment and falls back to
		/// "odbc". For example, "EvdeFenApp=excel;x=1" yields "excel".
		/// </summary>
		private static string GetPlatform(string connString)
		{
			string platform = "odbc";
			// IndexOf(string) without a comparison argument uses the current culture and finds
			// only the first occurrence; if that occurrence fails the checks below, later ones are
			// not tried.
			int evdefenAppSpot = connString.IndexOf("EvdeFenApp");
			int evdefenAppLength = "EvdeFenApp".Length;
			// The marker must be followed by at least one more character, and that character must
			// be a space or '='. A key that merely begins with the marker text, or the marker at
			// the very end of the string, leaves the platform as "odbc".
			if ((evdefenAppSpot > -1) && (evdefenAppSpot + evdefenAppLength < connString.Length) && ((connString[evdefenAppSpot + evdefenAppLength] == ' ') || (connString[evdefenAppSpot + evdefenAppLength] == '=')))
			{
				int semiColonSpot;
				string appName = string.Empty;
				// The segment runs to the next ';' or to the end of the string. For
				// "a=1;EvdeFenApp=net" it is "EvdeFenApp=net".
				if ((semiColonSpot = connString.IndexOf(";", evdefenAppSpot)) > -1)
					appName = connString.Substring(evdefenAppSpot, semiColonSpot - evdefenAppSpot);
				else
					appName = connString.Substring(evdefenAppSpot);

				// The value is taken verbatim after the first '=' without trimming, so a segment
				// ending "= net" gives " net" as the platform.
				int theEqual = appName.IndexOf("=");
				// When '=' is the last character of the segment, the value would be empty, so the
				// default "odbc" is kept. With "EvdeFenApp =x" the space stays on the key side
				// and the platform is "x".
				if ((theEqual > -1) && (theEqual + 1 < appName.Length))
					platform = appName.Substring(theEqual + 1);
			}
			// The name is returned with the case it had in the connection string; only the
			// fallback is fixed as lowercase "odbc".
			return platform;
		}

		public override bool ContainsKey(string keyword)
		{
			// The store check uses the raw keyword, without the whitespace removal done by
			// TryGetValue. The base dictionary, which in .NET compares keys ignoring case, is the
			// fallback. Extra keywords held only in UndocumentedProperties are not found here.
			if (PropertyManagerInternal.I(keyword))
				return true;

			return base.ContainsKey(keyword);
		}

		private Exception InvalidKeyword(string keyword)
		{
			// The message is built through ResourceFormatter.a with the keyword as the caller gave
			// it, before normalization; the exception is returned for the caller to throw.
			return new ArgumentException(Compression.ResourceFormatter.a("Keyword not supported: '{0}'", keyword));
		}

		private void SetValue(string key, object value)
		{
			// The base dictionary receives the display keyword with its spaces and the value as
			// text from Convert.ToString in the current culture, whereas the ConnectionString
			// getter reformats values with the invariant culture. A null value is passed on as
			// null.
			base[key] = value == null ? null : Convert.ToString(value);
			// The user-input record uses the normalized key, so "Cache Tolerance" becomes
			// "cachetolerance", and it gets the original value object rather than its text.
			string formattedConnectionStringKey = regex.Replace(key, String.Empty).ToLowerInvariant();
			UserInputProperties.m(formattedConnectionStringKey, value);
		}

		//  Undocumented Properties.

		// getters
		public override bool TryGetValue(string key, out object value)
		{
			// Each lookup here strips all whitespace and lowercases, so "Proxy  SSL Type" and
			// "proxyssltype" reach the same entry.
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			value = null;
			if (PropertyManagerInternal.K(key, out value))  //  if the target key is known to the property manager, we don't have to worry about dealing with undocumented properties.
				return true;
			string keyLower = key.ToLowerInvariant();
			if (ProviderUndocumentedPropertyList.Contains(keyLower))  //  if it's a known undocumented property, get it from _undocumentedProperties.
			{
				if (UndocumentedProperties.ContainsKey(keyLower))
					value = UndocumentedProperties[keyLower];
				else
					value = null;
				// A listed extra keyword reports success even with no stored value, so the indexer
				// returns null for it instead of throwing.
				return true;
			}
			else if (keyLower.StartsWith("_persist_"))  //  any connection string property that starts with _Persist_ is, by definition, an undocumented property.
			{
				value = UndocumentedProperties.ContainsKey(keyLower) ? UndocumentedProperties[keyLower] : null;
				return true;
			}

			// False here is what makes the indexer throw for an unknown keyword.
			return false;
		}

		/// <summary>
		/// Created on first use, so Clear can drop it by setting the field to null; callers get the
		/// same instance until the next Clear.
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
		/// Created on first use after construction or Clear; SetValue is its only writer in this
		/// class.
		/// </summary>
		internal Compression.ColumnSchema UserInputProperties
		{
			get
			{
				if (_userInputProperties == null)
					_userInputProperties = new Compression.ColumnSchema();
				return _userInputProperties;
			}
		}

		/// <summary>
		/// Built once per instance from the default list and not reset by Clear.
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
		/// A new list is built on every call, so each builder gets its own copy. Entries are
		/// lowercase with no whitespace, matching normalized keys, and "serialization.format" keeps
		/// its dot because normalization removes only whitespace. Contains on this list is a linear
		/// ordinal scan.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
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
				"password",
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
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters",
				"webservertimeout",
			});
		}


		//  Setting the property for a keyword.

		private bool TrySetValue(string key, object value)
		{
			// When the store's V call with the value returns true, the keyword is handled as a
			// store keyword and the extra keyword rules below are not consulted.
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			if (PropertyManagerInternal.V(key, value))
			{
				// F supplies the keyword used for the base dictionary. When the Ts check on it
				// holds, false is returned even though V has already run, and the indexer then
				// throws.
				string trueKeyword = PropertyManagerInternal.F(key);
				if (Compression.StringUtil.Ts(trueKeyword))
					return false;
				// Writing through SetValue keeps the base dictionary and the user-input record in
				// step with the store, just as the typed setters do.
				SetValue(trueKeyword, value);
				return true;
			}

			string keyLower = key.ToLowerInvariant();
			// A known undocumented keyword, or one that starts with _persist_, is overwritten when
			// present and added otherwise. The value is kept as a string, and a null value becomes an
			// empty string through Convert.ToString.
			if (ProviderUndocumentedPropertyList.Contains(keyLower) || keyLower.StartsWith("_persist_"))
			{
				if (UndocumentedProperties.ContainsKey(keyLower))
					UndocumentedProperties[keyLower] = Convert.ToString(value);
				else
					UndocumentedProperties.Add(keyLower, Convert.ToString(value));
				return true;
			}
			// Any other keyword is refused here, which makes the indexer throw.
			return false;
		}

		/// <summary>
		/// Shared by all instances, it matches runs of any whitespace inside or around a key, so "
		/// Auth  Scheme " normalizes to "AuthScheme" before lowercasing.
		/// </summary>
		private static Regex regex = new Regex(@"\s+");
	}
}
