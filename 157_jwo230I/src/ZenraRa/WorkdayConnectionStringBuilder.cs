/*
 * Builds and parses connection strings through a DbConnectionStringBuilder subclass. Each named
 * property reads a member of a lazily created alviNor.PropertyManager. When set, it writes that
 * member and then copies the value into the base dictionary under a display name. Keys given as
 * text are stripped of whitespace and lowercased, then offered first to the manager and otherwise
 * to a fixed hidden-keyword list or any "_persist_" key, whose values sit in a separate string
 * dictionary. Setting ConnectionString reads a platform name from the raw text, replaces the
 * manager and hands a reader-to-writer rebuild of the text to the base class. Reading it emits the
 * manager's keywords, then any hidden keywords that were set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using ZenraRa;
namespace ZenraRa
{
	/// <summary>
	/// The class attributes are hints for designers: DefaultProperty names the property a property
	/// grid selects first, and the class-level TypeConverter is applied to the builder as a whole.
	/// Every named property below follows one pattern. The getter reads a member of
	/// PropertyManagerInternal. The setter writes that member first and then calls SetValue with
	/// the display name, so the manager and the base dictionary receive the same value in that
	/// order.
	/// </summary>
	[DefaultProperty("ConnectionType")]
	[TypeConverter(typeof(WorkdayConnectionStringBuilderPropertySorter))]
	public class WorkdayConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Backs every typed property. It stays null until first read through
		/// PropertyManagerInternal, and the ConnectionString setter reassigns it for any non-empty
		/// string.
		/// </summary>
		private alviNor.PropertyManager _platPropertyManager;

		/// <summary>
		/// Holds hidden-keyword and "_persist_" values keyed by the normalized form (whitespace
		/// removed, lowercase), stored as strings because TrySetValue converts with
		/// Convert.ToString. Created on first use; Clear sets it back to null.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;

		/// <summary>
		/// Receives the normalized key and the original, unconverted value from each SetValue call.
		/// Created on first use by UserInputProperties and dropped by Clear.
		/// </summary>
		private alviNor.WMN _userInputProperties;

		/// <summary>
		/// Cache of the hidden keyword names, filled once from GetDefaultUndocumentedPropertyList;
		/// Clear leaves it in place.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Passes an empty string, which takes the short path in the ConnectionString setter: no
		/// platform is read, and the manager stays null until PropertyManagerInternal first builds
		/// one with T(null).
		/// </summary>
		public WorkdayConnectionStringBuilder()
			: this("")
		{
		}

		/// <summary>
		/// Filled by the Keys getter on first read and reused on every later read.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;

		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Field initializers and the static regex are set up before this body runs, so they are
		/// ready when the setter is called here. The assignment resolves to this class's
		/// ConnectionString because that property hides the inherited one. A null connString also
		/// takes the empty path, since string.IsNullOrEmpty covers null.
		/// </summary>
		public WorkdayConnectionStringBuilder(string connString)
		{
			ConnectionString = connString;
		}

		[Browsable(false)]
		internal alviNor.PropertyManager PropertyManagerInternal
		{
			get
			{
				// Lazily builds the manager with a null platform argument. This covers builders
				// made from an empty or null string; a non-empty string has the setter assign the
				// field directly with the platform GetPlatform found.
				if (_platPropertyManager == null)
				{
					_platPropertyManager = alviNor.PropertyManager.T(null);
				}
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// Declared without override, so this property hides the base ConnectionString. Code
		/// holding the object as a DbConnectionStringBuilder reaches the base getter and setter,
		/// not these. Inside the class, the inherited one is reached explicitly through
		/// base.ConnectionString.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// The getter does not return the base text. It rebuilds the string on each read
				// from the manager-backed keys and the hidden keywords that are set.
				alviNor.ConnectionStringWriter builder = new alviNor.ConnectionStringWriter();
				// Keys comes from the manager's keyword list, not from the base dictionary. An
				// entry written into the base dictionary under a name the list lacks is therefore
				// not emitted here.
				foreach (string key in Keys)
				{
					// Lowercasing changes only case; any spaces in the key survive into the
					// emitted name, and TryGetValue strips them only for its own lookup.
					string lower = key.ToLowerInvariant();
					// Both tests must pass: ShouldSerialize is the inherited check, and
					// TryGetValue normalizes again and asks the manager. The value is then fetched
					// a second time through this[lower], which repeats TryGetValue.
					if (ShouldSerialize(lower) && TryGetValue(lower, out object _))
					{
						// Non-null values are turned into text with the invariant culture, so
						// numbers and booleans are written the same way under any current culture;
						// a null value is passed on as null.
						builder.h(lower, (this[lower] == null) ? null : Convert.ToString(this[lower], CultureInfo.InvariantCulture));
					}
				}
				// Hidden keywords follow the manager keys, in the fixed order of the list, and
				// only those present in UndocumentedProperties are written. Entries stored under
				// "_persist_" keys are not in the list, so they never appear in this output.
				foreach (string providerUndocumentedProperty in ProviderUndocumentedPropertyList)
				{
					string lower = providerUndocumentedProperty.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(lower))
					{
						builder.h(lower, UndocumentedProperties[lower]);
					}
				}
				return builder.a();
			}
			set
			{
				// Null or empty text goes straight to the base setter and returns before the
				// manager is touched, so the current manager keeps its values.
				if (string.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
					return;
				}
				// The platform is read from the raw text before any parsing. A string such as
				// "Tenant=t" has no platform entry and yields "odbc". The new manager replaces the
				// old one before the first pair is read.
				_platPropertyManager = alviNor.PropertyManager.T(GetPlatform(value));
				alviNor.ConnectionStringReader parser = new alviNor.ConnectionStringReader(value);
				alviNor.ConnectionStringWriter builder = new alviNor.ConnectionStringWriter();
				alviNor.ConnectionStringPair pair;
				// The reader's e returns one pair per call until it returns null, and each pair's
				// t and R are handed to the writer's h in the order read.
				while ((pair = parser.e()) != null)
				{
					builder.h(pair.t, pair.R);
				}
				// The rebuilt text, not the caller's original, is what the base builder receives.
				base.ConnectionString = builder.a();
			}
		}

		/// <summary>
		/// The CandidateValue list is not enforced by this setter. Any string goes to the manager's
		/// i and then to SetValue, where null removes "Auth Scheme" from the base dictionary and
		/// any other value is stored as given.
		/// </summary>
		[Category("Authentication")]
		[DisplayName("Auth Scheme")]
		[DefaultValue("OAuth")]
		[Description("The type of authentication to use when connecting to Workday.")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("OAuth,OAuthISU,OAuthJWT,AzureAD,Basic")]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		public string AuthScheme
		{
			get
			{
				return PropertyManagerInternal.i;
			}
			set
			{
				PropertyManagerInternal.i = value;
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// For a bool, SetValue stores Convert.ToString of the value, giving "True" or "False" in
		/// the base dictionary, while the getter reads back the manager's bool E, not that text.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		public bool AutoCache
		{
			get
			{
				return PropertyManagerInternal.E;
			}
			set
			{
				PropertyManagerInternal.E = value;
				SetValue("Auto Cache", value);
			}
		}

		[Category("Authentication")]
		[DisplayName("Base URL")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The base URL for the Workday connection.")]
		[DefaultValue("")]
		[MyBrowsable]
		public string BaseURL
		{
			get
			{
				return PropertyManagerInternal.N;
			}
			set
			{
				PropertyManagerInternal.N = value;
				SetValue("Base URL", value);
			}
		}

		/// <summary>
		/// No range check happens here; a negative number reaches the manager's aam and is stored
		/// in the base dictionary as its text, for example "-5".
		/// </summary>
		[DisplayName("Batch Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[Category("")]
		[DefaultValue(0)]
		public int BatchSize
		{
			get
			{
				return PropertyManagerInternal.aam;
			}
			set
			{
				PropertyManagerInternal.aam = value;
				SetValue("Batch Size", value);
			}
		}

		[Category("Schema")]
		[DisplayName("Browsable Schemas")]
		[DefaultValue("")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.s;
			}
			set
			{
				PropertyManagerInternal.s = value;
				SetValue("Browsable Schemas", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Description("The connection string for the specified cache database.")]
		[DisplayName("Cache Connection")]
		[DefaultValue("")]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.a;
			}
			set
			{
				PropertyManagerInternal.a = value;
				SetValue("Cache Connection", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Caching")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[DisplayName("Cache Driver")]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.X;
			}
			set
			{
				PropertyManagerInternal.X = value;
				SetValue("Cache Driver", value);
			}
		}

		/// <summary>
		/// DefaultValue only tells designers what counts as the default and assigns nothing. The
		/// getter returns whatever the manager's aan holds, and the setter stores a %APPDATA% style
		/// path exactly as written.
		/// </summary>
		[DisplayName("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Caching")]
		[DefaultValue("%APPDATA%\\EvdeFen\\Workday Data Provider")]
		[Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.aan;
			}
			set
			{
				PropertyManagerInternal.aan = value;
				SetValue("Cache Location", value);
			}
		}

		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Metadata")]
		[DefaultValue(false)]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.L;
			}
			set
			{
				PropertyManagerInternal.L = value;
				SetValue("Cache Metadata", value);
			}
		}

		[DefaultValue("")]
		[Category("Caching")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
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

		/// <summary>
		/// Example: setting 600 writes 600 to the manager's w, stores "600" under "Cache Tolerance"
		/// in the base dictionary, and hands "cachetolerance" with the integer 600 to
		/// UserInputProperties.
		/// </summary>
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[Category("Caching")]
		[DefaultValue(600)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Tolerance")]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.w;
			}
			set
			{
				PropertyManagerInternal.w = value;
				SetValue("Cache Tolerance", value);
			}
		}

		[DisplayName("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("The URL users return to after authenticating to Workday via OAuth.")]
		[DefaultValue("")]
		public string CallbackURL
		{
			get
			{
				return PropertyManagerInternal.R;
			}
			set
			{
				PropertyManagerInternal.R = value;
				SetValue("Callback URL", value);
			}
		}

		/// <summary>
		/// As with AuthScheme, the setter does not compare the value with WQL, Reports, REST or
		/// SOAP; any string is written through.
		/// </summary>
		[CandidateValue("WQL,Reports,REST,SOAP")]
		[DefaultValue("WQL")]
		[DisplayName("Connection Type")]
		[MyBrowsable]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[Description("The method to use to connect to Workday.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		public string ConnectionType
		{
			get
			{
				return PropertyManagerInternal.V;
			}
			set
			{
				PropertyManagerInternal.V = value;
				SetValue("Connection Type", value);
			}
		}

		[DisplayName("Custom Report URL")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The URL Of the report that shows all Reports as a Service (RaaS) reports.")]
		public string CustomReportURL
		{
			get
			{
				return PropertyManagerInternal.F;
			}
			set
			{
				PropertyManagerInternal.F = value;
				SetValue("Custom Report URL", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[DisplayName("Default Domain")]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.P;
			}
			set
			{
				PropertyManagerInternal.P = value;
				SetValue("Default Domain", value);
			}
		}

		[DisplayName("Enable Foreign Key Detection")]
		[Category("")]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.p;
			}
			set
			{
				PropertyManagerInternal.p = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}

		[Description("Determines whether the provider restricts queries to returning only 1 million rows.")]
		[DefaultValue(true)]
		[DisplayName("Enforce WQL Row Limit")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		public bool EnforceWQLRowLimit
		{
			get
			{
				return PropertyManagerInternal.aao;
			}
			set
			{
				PropertyManagerInternal.aao = value;
				SetValue("Enforce WQL Row Limit", value);
			}
		}

		[Category("")]
		[DisplayName("Expand ID Types")]
		[Description("Whether to expand multiple ID types when they appear in reports. Only has an effect for queries using the Reports as a Service (RaaS) API.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ExpandIDTypes
		{
			get
			{
				return PropertyManagerInternal.Q;
			}
			set
			{
				PropertyManagerInternal.Q = value;
				SetValue("Expand ID Types", value);
			}
		}

		[DisplayName("Expand Multi Value Limit")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum number of output rows that can be expanded from a single input row.")]
		[DefaultValue(500)]
		[Category("")]
		public int ExpandMultiValueLimit
		{
			get
			{
				return PropertyManagerInternal.K;
			}
			set
			{
				PropertyManagerInternal.K = value;
				SetValue("Expand Multi Value Limit", value);
			}
		}

		[DisplayName("Expand Multi Values")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Determines if multi-instance fields are expanded into separate rows.")]
		[DefaultValue(false)]
		public bool ExpandMultiValues
		{
			get
			{
				return PropertyManagerInternal.B;
			}
			set
			{
				PropertyManagerInternal.B = value;
				SetValue("Expand Multi Values", value);
			}
		}

		[Category("Firewall")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DisplayName("Firewall Password")]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		public string FirewallPassword
		{
			get
			{
				return PropertyManagerInternal.o;
			}
			set
			{
				PropertyManagerInternal.o = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>
		/// Zero is only the designer default; the setter treats it like any other int and stores
		/// "0" in the base dictionary.
		/// </summary>
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DefaultValue(0)]
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.u;
			}
			set
			{
				PropertyManagerInternal.u = value;
				SetValue("Firewall Port", value);
			}
		}

		[DisplayName("Firewall Server")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.q;
			}
			set
			{
				PropertyManagerInternal.q = value;
				SetValue("Firewall Server", value);
			}
		}

		[Category("Firewall")]
		[DefaultValue("NONE")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.aap;
			}
			set
			{
				PropertyManagerInternal.aap = value;
				SetValue("Firewall Type", value);
			}
		}

		[DisplayName("Firewall User")]
		[DefaultValue("")]
		[Category("Firewall")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.aaq;
			}
			set
			{
				PropertyManagerInternal.aaq = value;
				SetValue("Firewall User", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[DisplayName("Include Child Table Aggregates")]
		[Category("")]
		[Description("For the SOAP API, whether or not to include aggregate columns for child tables.")]
		public bool IncludeChildTableAggregates
		{
			get
			{
				return PropertyManagerInternal.I;
			}
			set
			{
				PropertyManagerInternal.I = value;
				SetValue("Include Child Table Aggregates", value);
			}
		}

		[DefaultValue(false)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DisplayName("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.aar;
			}
			set
			{
				PropertyManagerInternal.aar = value;
				SetValue("Include Dual Table", value);
			}
		}

		[Category("")]
		[Description("Determines whether the provider includes the ID in descriptor fields. This only applies when ConnectionType is WQL.")]
		[DisplayName("Include ID In Descriptor")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool IncludeIDInDescriptor
		{
			get
			{
				return PropertyManagerInternal.m;
			}
			set
			{
				PropertyManagerInternal.m = value;
				SetValue("Include ID In Descriptor", value);
			}
		}

		[DefaultValue(false)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether the provider includes tenant-specific fields in REST metadata.")]
		[DisplayName("Include REST Tenant Fields")]
		public bool IncludeRESTTenantFields
		{
			get
			{
				return PropertyManagerInternal.aas;
			}
			set
			{
				PropertyManagerInternal.aas = value;
				SetValue("Include REST Tenant Fields", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[DisplayName("Initiate OAuth")]
		[DefaultValue("GETANDREFRESH")]
		[Category("OAuth")]
		[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		public string InitiateOAuth
		{
			get
			{
				return PropertyManagerInternal.j;
			}
			set
			{
				PropertyManagerInternal.j = value;
				SetValue("Initiate OAuth", value);
			}
		}

		[DefaultValue(255)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Limit Key Size")]
		[Description("The maximum length of a primary key column.")]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.aat;
			}
			set
			{
				PropertyManagerInternal.aat = value;
				SetValue("Limit Key Size", value);
			}
		}

		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Schema")]
		[DisplayName("Location")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("%APPDATA%\\EvdeFen\\Workday Data Provider\\Schema")]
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

		[DisplayName("Logfile")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		public string Logfile
		{
			get
			{
				return PropertyManagerInternal.W;
			}
			set
			{
				PropertyManagerInternal.W = value;
				SetValue("Logfile", value);
			}
		}

		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[DisplayName("Log Modules")]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.e;
			}
			set
			{
				PropertyManagerInternal.e = value;
				SetValue("Log Modules", value);
			}
		}

		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Map Bigint To Varchar")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.aau;
			}
			set
			{
				PropertyManagerInternal.aau = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Map To Int")]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
			set
			{
				PropertyManagerInternal.Y = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>
		/// Although its default looks numeric, the property is a string, so the value is stored as
		/// given without parsing.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
		[DisplayName("Map To Long Varchar")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar
		{
			get
			{
				return PropertyManagerInternal.aav;
			}
			set
			{
				PropertyManagerInternal.aav = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[Category("")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.G;
			}
			set
			{
				PropertyManagerInternal.G = value;
				SetValue("Map To WVarchar", value);
			}
		}

		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(16000)]
		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.aaw;
			}
			set
			{
				PropertyManagerInternal.aaw = value;
				SetValue("Maximum Column Size", value);
			}
		}

		[Category("Logging")]
		[DisplayName("Max Log File Count")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(-1)]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.aax;
			}
			set
			{
				PropertyManagerInternal.aax = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>
		/// A string such as "100MB" is passed through untouched; this class does no size parsing.
		/// </summary>
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("100MB")]
		public string MaxLogFileSize
		{
			get
			{
				return PropertyManagerInternal.M;
			}
			set
			{
				PropertyManagerInternal.M = value;
				SetValue("Max Log File Size", value);
			}
		}

		[Category("")]
		[DisplayName("Max Rows")]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DefaultValue(-1)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.aay;
			}
			set
			{
				PropertyManagerInternal.aay = value;
				SetValue("Max Rows", value);
			}
		}

		[DefaultValue("")]
		[DisplayName("Metadata Filters")]
		[Description("Specifies what types of fields are ignored by the provider.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string MetadataFilters
		{
			get
			{
				return PropertyManagerInternal.k;
			}
			set
			{
				PropertyManagerInternal.k = value;
				SetValue("Metadata Filters", value);
			}
		}

		[MyBrowsable]
		[DefaultValue("")]
		[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[Category("OAuth")]
		[DisplayName("OAuth Access Token")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessToken
		{
			get
			{
				return PropertyManagerInternal.aaz;
			}
			set
			{
				PropertyManagerInternal.aaz = value;
				SetValue("OAuth Access Token", value);
			}
		}

		[Description("The Authorization Endpoint displayed on the Workday View API Clients report.")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("OAuth Authorization URL")]
		public string OAuthAuthorizationURL
		{
			get
			{
				return PropertyManagerInternal.D;
			}
			set
			{
				PropertyManagerInternal.D = value;
				SetValue("OAuth Authorization URL", value);
			}
		}

		[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[DefaultValue("")]
		[DisplayName("OAuth Client Id")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		public string OAuthClientId
		{
			get
			{
				return PropertyManagerInternal.aba;
			}
			set
			{
				PropertyManagerInternal.aba = value;
				SetValue("OAuth Client Id", value);
			}
		}

		[MyBrowsable]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[DisplayName("OAuth Client Secret")]
		[Category("OAuth")]
		public string OAuthClientSecret
		{
			get
			{
				return PropertyManagerInternal.Z;
			}
			set
			{
				PropertyManagerInternal.Z = value;
				SetValue("OAuth Client Secret", value);
			}
		}

		/// <summary>
		/// The lifetime is kept as text, not a number, and reaches the base dictionary unchanged.
		/// </summary>
		[DisplayName("OAuth Expires In")]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthExpiresIn
		{
			get
			{
				string member = PropertyManagerInternal.Ni;
				return member;
			}
			set
			{
				PropertyManagerInternal.Ni = value;
				SetValue("OAuth Expires In", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Description("The JWT Certificate store.")]
		[Category("JWT OAuth")]
		[DisplayName("OAuth JWT Cert")]
		public string OAuthJWTCert
		{
			get
			{
				return PropertyManagerInternal.NN;
			}
			set
			{
				PropertyManagerInternal.NN = value;
				SetValue("OAuth JWT Cert", value);
			}
		}

		[Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
		[DisplayName("OAuth JWT Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string OAuthJWTCertPassword
		{
			get
			{
				return PropertyManagerInternal.Ns;
			}
			set
			{
				PropertyManagerInternal.Ns = value;
				SetValue("OAuth JWT Cert Password", value);
			}
		}

		[Category("JWT OAuth")]
		[DefaultValue("*")]
		[DisplayName("OAuth JWT Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
		public string OAuthJWTCertSubject
		{
			get
			{
				return PropertyManagerInternal.Na;
			}
			set
			{
				PropertyManagerInternal.Na = value;
				SetValue("OAuth JWT Cert Subject", value);
			}
		}

		/// <summary>
		/// The setter accepts any text, not just the names in this long candidate list.
		/// </summary>
		[Category("JWT OAuth")]
		[DisplayName("OAuth JWT Cert Type")]
		[DefaultValue("USER")]
		[Description("The type of key store containing the JWT Certificate.")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertType
		{
			get
			{
				return PropertyManagerInternal.NX;
			}
			set
			{
				PropertyManagerInternal.NX = value;
				SetValue("OAuth JWT Cert Type", value);
			}
		}

		[DisplayName("OAuth JWT Issuer")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The issuer of the Java Web Token.")]
		[DefaultValue("")]
		[Category("JWT OAuth")]
		public string OAuthJWTIssuer
		{
			get
			{
				return PropertyManagerInternal.Nc;
			}
			set
			{
				PropertyManagerInternal.Nc = value;
				SetValue("OAuth JWT Issuer", value);
			}
		}

		[DisplayName("OAuth JWT Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The user subject for which the application is requesting delegated access.")]
		[Category("JWT OAuth")]
		[DefaultValue("")]
		public string OAuthJWTSubject
		{
			get
			{
				return PropertyManagerInternal.Nh;
			}
			set
			{
				PropertyManagerInternal.Nh = value;
				SetValue("OAuth JWT Subject", value);
			}
		}

		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Gets and refreshes the currently-active OAuth Access Token.")]
		[DisplayName("OAuth Refresh Token")]
		public string OAuthRefreshToken
		{
			get
			{
				return PropertyManagerInternal.NR;
			}
			set
			{
				PropertyManagerInternal.NR = value;
				SetValue("OAuth Refresh Token", value);
			}
		}

		[Category("OAuth")]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[DefaultValue("registry://%DSN%")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Settings Location")]
		public string OAuthSettingsLocation
		{
			get
			{
				return PropertyManagerInternal.NV;
			}
			set
			{
				PropertyManagerInternal.NV = value;
				SetValue("OAuth Settings Location", value);
			}
		}

		[DisplayName("OAuth Token Timestamp")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[DefaultValue("")]
		public string OAuthTokenTimestamp
		{
			get
			{
				return PropertyManagerInternal.NF;
			}
			set
			{
				PropertyManagerInternal.NF = value;
				SetValue("OAuth Token Timestamp", value);
			}
		}

		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Verifier")]
		[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		public string OAuthVerifier
		{
			get
			{
				return PropertyManagerInternal.NP;
			}
			set
			{
				PropertyManagerInternal.NP = value;
				SetValue("OAuth Verifier", value);
			}
		}

		[DefaultValue(false)]
		[Description("Get the data from the specified cache database instead of live Workday data.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Offline")]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.abb;
			}
			set
			{
				PropertyManagerInternal.abb = value;
				SetValue("Offline", value);
			}
		}

		/// <summary>
		/// The whole semicolon-separated text is stored as one value under "Other". This class does
		/// not split it into separate keys or send its parts to UndocumentedProperties.
		/// </summary>
		[Category("")]
		[DisplayName("Other")]
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other
		{
			get
			{
				return PropertyManagerInternal.No;
			}
			set
			{
				PropertyManagerInternal.No = value;
				SetValue("Other", value);
			}
		}

		/// <summary>
		/// Normalization only strips whitespace and lowercases, so this["Page Size"] and
		/// this["PAGESIZE"] both reach the same key, "pagesize".
		/// </summary>
		[Category("")]
		[DisplayName("Pagesize")]
		[Description("Specifies the maximum number of results to return from Workday, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[DefaultValue(500)]
		[RefreshProperties(RefreshProperties.All)]
		public int Pagesize
		{
			get
			{
				return PropertyManagerInternal.d;
			}
			set
			{
				PropertyManagerInternal.d = value;
				SetValue("Pagesize", value);
			}
		}

		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[MyBrowsable]
		[DisplayName("Password")]
		[Category("Authentication")]
		[Description("Specifies the password of the authenticating user account.")]
		public string Password
		{
			get
			{
				return PropertyManagerInternal.Nq;
			}
			set
			{
				PropertyManagerInternal.Nq = value;
				SetValue("Password", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[Category("Proxy")]
		[DisplayName("Proxy Auth Scheme")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[DefaultValue("BASIC")]
		public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.Ng;
			}
			set
			{
				PropertyManagerInternal.Ng = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.abc;
			}
			set
			{
				PropertyManagerInternal.abc = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		[DefaultValue("")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DisplayName("Proxy Exceptions")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.Nu;
			}
			set
			{
				PropertyManagerInternal.Nu = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		public string ProxyPassword
		{
			get
			{
				return PropertyManagerInternal.Nj;
			}
			set
			{
				PropertyManagerInternal.Nj = value;
				SetValue("Proxy Password", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(80)]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[DisplayName("Proxy Port")]
		[Category("Proxy")]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.v;
			}
			set
			{
				PropertyManagerInternal.v = value;
				SetValue("Proxy Port", value);
			}
		}

		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[Category("Proxy")]
		[DefaultValue("")]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.Nl;
			}
			set
			{
				PropertyManagerInternal.Nl = value;
				SetValue("Proxy Server", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("AUTO")]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[DisplayName("Proxy SSL Type")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Category("Proxy")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.NW;
			}
			set
			{
				PropertyManagerInternal.NW = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		[DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[DisplayName("Proxy User")]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.Ne;
			}
			set
			{
				PropertyManagerInternal.Ne = value;
				SetValue("Proxy User", value);
			}
		}

		[Category("")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[DisplayName("Pseudo Columns")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.NT;
			}
			set
			{
				PropertyManagerInternal.NT = value;
				SetValue("Pseudo Columns", value);
			}
		}

		[DefaultValue("")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[DisplayName("RTK")]
		public string RTK
		{
			get
			{
				string member = PropertyManagerInternal.NM;
				return member;
			}
			set
			{
				PropertyManagerInternal.NM = value;
				SetValue("RTK", value);
			}
		}

		[DefaultValue("")]
		[Description("The specific SOAP service or services to retrieve data from. Enter as a comma seperated list.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("Service")]
		public string Service
		{
			get
			{
				return PropertyManagerInternal.Nk;
			}
			set
			{
				PropertyManagerInternal.Nk = value;
				SetValue("Service", value);
			}
		}

		[DisplayName("Single Entry Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("Payments")]
		[Description("Treats the specified SOAP tables as having one entry per row, even if Workday says they are collections.")]
		public string SingleEntryTables
		{
			get
			{
				return PropertyManagerInternal.Ny;
			}
			set
			{
				PropertyManagerInternal.Ny = value;
				SetValue("Single Entry Tables", value);
			}
		}

		[CandidateValue("FutureEffectiveAndEntry,FutureEffective,NoEffective")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(WorkdayConnectionStringBuilderConverter))]
		[DefaultValue("FutureEffectiveAndEntry")]
		[Category("")]
		[Description("Determines how the provider assigns the As_Of_Effective_Date and As_Of_Entry_DateTime request parameters in SOAP.")]
		[DisplayName("SOAP Request Dates")]
		public string SOAPRequestDates
		{
			get
			{
				return PropertyManagerInternal.ND;
			}
			set
			{
				PropertyManagerInternal.ND = value;
				SetValue("SOAP Request Dates", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Whether the provider should split lists of prompt values when Workday only allows one.")]
		[DisplayName("Split Single Value Prompts")]
		[DefaultValue(false)]
		[Category("")]
		public bool SplitSingleValuePrompts
		{
			get
			{
				return PropertyManagerInternal.abd;
			}
			set
			{
				PropertyManagerInternal.abd = value;
				SetValue("Split Single Value Prompts", value);
			}
		}

		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DisplayName("SSL Server Cert")]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.Nb;
			}
			set
			{
				PropertyManagerInternal.Nb = value;
				SetValue("SSL Server Cert", value);
			}
		}

		[DisplayName("SSO Properties")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Additional properties required to connect to the identity provider, entered in the format 'Resource=value;AzureTenant=value;AzureClientID=value;AzureClientSecret=value;'.")]
		[Category("Authentication")]
		public string SSOProperties
		{
			get
			{
				return PropertyManagerInternal.NZ;
			}
			set
			{
				PropertyManagerInternal.NZ = value;
				SetValue("SSO Properties", value);
			}
		}

		/// <summary>
		/// The per-table overrides stay one string here; nothing in this class parses them.
		/// </summary>
		[DisplayName("Table Page Sizes")]
		[Description("Allows overriding the default page size when ConnectionType is SOAP.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		public string TablePageSizes
		{
			get
			{
				return PropertyManagerInternal.si;
			}
			set
			{
				PropertyManagerInternal.si = value;
				SetValue("Table Page Sizes", value);
			}
		}

		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[Category("Schema")]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.sN;
			}
			set
			{
				PropertyManagerInternal.sN = value;
				SetValue("Tables", value);
			}
		}

		[Description("The tenant for the account.")]
		[Category("Authentication")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Tenant")]
		[DefaultValue("")]
		public string Tenant
		{
			get
			{
				return PropertyManagerInternal.ss;
			}
			set
			{
				PropertyManagerInternal.ss = value;
				SetValue("Tenant", value);
			}
		}

		/// <summary>
		/// SetValue converts this int with the current culture, while the ConnectionString getter
		/// later formats the manager's value with the invariant culture.
		/// </summary>
		[DisplayName("Timeout")]
		[DefaultValue(60)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.abe;
			}
			set
			{
				PropertyManagerInternal.abe = value;
				SetValue("Timeout", value);
			}
		}

		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.abf;
			}
			set
			{
				PropertyManagerInternal.abf = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Description("Specifies the user ID of the authenticating Workday user account.")]
		[DisplayName("User")]
		[DefaultValue("")]
		[Category("Authentication")]
		public string User
		{
			get
			{
				return PropertyManagerInternal.sa;
			}
			set
			{
				PropertyManagerInternal.sa = value;
				SetValue("User", value);
			}
		}

		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("User Defined Views")]
		[Category("")]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.sX;
			}
			set
			{
				PropertyManagerInternal.sX = value;
				SetValue("User Defined Views", value);
			}
		}

		[Description("Whether to split WQL data sources into  multiple tables.")]
		[Category("Authentication")]
		[DisplayName("Use Split Tables")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSplitTables
		{
			get
			{
				return PropertyManagerInternal.abg;
			}
			set
			{
				PropertyManagerInternal.abg = value;
				SetValue("Use Split Tables", value);
			}
		}

		/// <summary>
		/// The 1 to 5 range given in the description is not checked here; the string goes to the
		/// manager's sc as given.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[DefaultValue("1")]
		public string Verbosity
		{
			get
			{
				return PropertyManagerInternal.sc;
			}
			set
			{
				PropertyManagerInternal.sc = value;
				SetValue("Verbosity", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Views")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[Category("Schema")]
		public string Views
		{
			get
			{
				return PropertyManagerInternal.sh;
			}
			set
			{
				PropertyManagerInternal.sh = value;
				SetValue("Views", value);
			}
		}

		[DisplayName("WQL Data Source Filters")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Determines what data source filters the provider uses when querying WQL data sources.")]
		[Category("")]
		public string WQLDataSourceFilters
		{
			get
			{
				return PropertyManagerInternal.sR;
			}
			set
			{
				PropertyManagerInternal.sR = value;
				SetValue("WQL Data Source Filters", value);
			}
		}

		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The URL to the WSDL. Only avaialble for the SOAP API.")]
		[DefaultValue("")]
		[DisplayName("WSDLURL")]
		public string WSDLURL
		{
			get
			{
				return PropertyManagerInternal.sV;
			}
			set
			{
				PropertyManagerInternal.sV = value;
				SetValue("WSDLURL", value);
			}
		}

		/// <summary>
		/// Like every named property, it has no field of its own: storage is the manager's sF, and
		/// SetValue adds the base-dictionary copy.
		/// </summary>
		[DisplayName("WSDL Version")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("v42.2")]
		[Description("The version of the WSDL to use. Only available for the SOAP API.")]
		public string WSDLVersion
		{
			get
			{
				return PropertyManagerInternal.sF;
			}
			set
			{
				PropertyManagerInternal.sF = value;
				SetValue("WSDL Version", value);
			}
		}

		/// <summary>
		/// String-key access for callers and designers. Both directions normalize inside
		/// TryGetValue or TrySetValue, so "Auth Scheme", "authscheme" and "AUTH SCHEME" address the
		/// same setting.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object member = null;
				if (TryGetValue(key, out member))
				{
					return member;
				}
				// A key that neither the manager, the hidden list nor the "_persist_" prefix
				// accepts raises an ArgumentException. It names the key exactly as the caller
				// wrote it, because reassigning the parameter inside TryGetValue does not change
				// the caller's variable.
				throw InvalidKeyword(key);
			}
			set
			{
				// A failed set throws with the same message. It covers keys unknown to every route
				// and manager keys whose J name makes alviNor.sR.TV return true in TrySetValue.
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Clears the base dictionary first, then calls the manager's c, then drops the two lazy
		/// stores so the next access creates empty ones. Reading PropertyManagerInternal here
		/// builds a manager if none exists yet. The hidden keyword list and the cached Keys
		/// collection are kept.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			PropertyManagerInternal.c();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		public override ICollection Keys
		{
			get
			{
				// Copies the names from the manager's r into a read-only collection on first read;
				// later reads reuse it without asking the manager again.
				if (_validKeyWords == null)
				{
					List<string> list = PropertyManagerInternal.r();
					_validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// base.Remove runs first, and because of &amp;&amp; the property manager is asked only
		/// when the base dictionary held the key. True means both removals succeeded.
		/// </summary>
		public override bool Remove(string key)
		{
			// The lookup uses the normalized key, so Remove("Connect Timeout") drops a stored
			// "connecttimeout" entry.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// J receives the normalized key. A non-empty result replaces the caller's key for both
			// removals below, while an empty or null result leaves the key exactly as passed,
			// spaces and case included.
			string displayName = PropertyManagerInternal.J(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if (base.Remove(key) && PropertyManagerInternal.A(key))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The keyword goes to the manager's y as given, without the whitespace removal and
		/// lowercasing that TryGetValue applies. When y returns false, the base dictionary decides,
		/// and it compares keys without regard to case. Values held in UndocumentedProperties are
		/// not consulted.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			if (PropertyManagerInternal.y(keyword))
			{
				return true;
			}
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Reads the platform name from a "EvdeFenApp" entry in the raw connection string, and
		/// returns "odbc" when that entry is absent or has no value. Only the first occurrence
		/// counts, and the keyword match is case-sensitive. Example: "EvdeFenApp=abc;User=u" finds
		/// the keyword at 0 with length 11, sees '=' at index 11, cuts at the ';' at index 15 to
		/// get "EvdeFenApp=abc", and returns "abc".
		/// </summary>
		private static string GetPlatform(string connString)
		{
			string result = "odbc";
			// IndexOf with a string argument and no comparison type uses the current culture's
			// comparison rules.
			int num = connString.IndexOf("EvdeFenApp");
			int num2 = "EvdeFenApp".Length;
			// The character right after the keyword must be a space or '=', so a longer key that
			// only starts with "EvdeFenApp" is not taken. The bounds check also means a string
			// that ends exactly at the keyword keeps the default.
			if (num > -1 && num + num2 < connString.Length && (connString[num + num2] == ' ' || connString[num + num2] == '='))
			{
				int num3 = connString.IndexOf(";", num);
				string text = string.Empty;
				// With no ';' after the keyword, the entry runs to the end of the string.
				text = ((num3 <= -1) ? connString.Substring(num) : connString.Substring(num, num3 - num));
				int num4 = text.IndexOf("=");
				// An entry that ends with '=' and has nothing after it keeps "odbc". The value is
				// not trimmed, so "EvdeFenApp= abc" yields " abc" with its leading space.
				if (num4 > -1 && num4 + 1 < text.Length)
				{
					result = text.Substring(num4 + 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the exception without throwing it, so each caller throws it itself. The message
		/// comes from ErrorFactory.V applied to the template and the keyword.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(alviNor.ErrorFactory.V("Keyword not supported: '{0}'", new object[]
			{
				keyword
			}));
		}

		/// <summary>
		/// Shared write step for every named property and for TrySetValue. The base entry keeps the
		/// key as given, and the side store gets the normalized form. Example: SetValue("Proxy
		/// Port", 8080) stores "8080" under "Proxy Port" and passes "proxyport" with 8080 to
		/// UserInputProperties.k.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// Convert.ToString uses the current culture here. A null value removes the key from
			// the base dictionary instead of storing a null.
			base[key] = ((value == null) ? null : Convert.ToString(value));
			string key2 = regex.Replace(key, string.Empty).ToLowerInvariant();
			UserInputProperties.k(key2, value);
		}

		/// <summary>
		/// Lookup order is the manager first, then the hidden list, then the "_persist_" prefix, so
		/// a manager keyword with the same normalized name wins over any hidden entry. Example:
		/// "Connect Timeout" becomes "connecttimeout". If the manager's g declines it, the hidden
		/// list contains it, and the result is true with the stored string, or null when it was
		/// never set.
		/// </summary>
		public override bool TryGetValue(string key, out object value)
		{
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			if (PropertyManagerInternal.g(key, out value))
			{
				return true;
			}
			// Known hidden keywords report success even when unset, so this[...] returns null for
			// them instead of throwing.
			if (ProviderUndocumentedPropertyList.Contains(key))
			{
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
			// This branch runs only after the property manager and the hidden list have both
			// declined the key.
			if (key.StartsWith("_persist_"))
			{
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Created on demand, so a builder that never touches hidden keywords allocates no
		/// dictionary. The default string comparer is case-sensitive, which is why every path
		/// lowercases keys before using it.
		/// </summary>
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

		/// <summary>
		/// Lazily created store written by SetValue; Clear sets the field to null so the next call
		/// starts a new one.
		/// </summary>
		internal alviNor.WMN UserInputProperties
		{
			get
			{
				if (_userInputProperties == null)
				{
					_userInputProperties = new alviNor.WMN();
				}
				return _userInputProperties;
			}
		}

		/// <summary>
		/// The first read fills the cache from a fresh list. Later reads return the same List
		/// instance, so TryGetValue, TrySetValue and the ConnectionString getter all see one shared
		/// list.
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
		/// Lists the hidden keywords that this[...] accepts beyond the manager's own properties.
		/// Every entry is already lowercase with no whitespace, matching the normalized keys it is
		/// compared against; an entry with a space or a capital letter would never match.
		/// Normalization keeps punctuation, so "serialization.format" matches only with its dot.
		/// The array size 136 must equal the number of initializers, so adding or removing a name
		/// means updating that count.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			return new List<string>(new string[136]
			{
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"apiurl",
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
				"host",
				"identifierquotestring",
				"ignorehardcodedincludes",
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
				"metadatafolder",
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
				"readonly",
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
				"usecdatacallback",
				"usecolumnlabelascolumnname",
				"usedefaultincludes",
				"useinternalsecurityapi",
				"useplatformsslvalidator",
				"useragent",
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters",
				"webservertimeout"
			});
		}

		/// <summary>
		/// Routes a write by normalized key: the manager gets the first chance through A. Otherwise
		/// hidden keywords and any "_persist_" key are stored as strings in UndocumentedProperties.
		/// Any other key returns false, which makes the indexer throw.
		/// </summary>
		private bool TrySetValue(string key, object value)
		{
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (PropertyManagerInternal.A(key, value))
			{
				// J turns the normalized key into the name passed to SetValue, so the base
				// dictionary receives that name and UserInputProperties gets its renormalized
				// form. When alviNor.sR.TV returns true for that name, the method returns false
				// after A has already run.
				string text = PropertyManagerInternal.J(key);
				if (alviNor.sR.TV(text))
				{
					return false;
				}
				SetValue(text, value);
				return true;
			}
			// The prefix test runs on the lowercased, whitespace-free key, so "_Persist_X" and
			// "_persist_ x" both become "_persist_x" and are accepted.
			if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					// Convert.ToString turns a null object into an empty string, so assigning null
					// stores "" rather than removing the entry. An existing value is overwritten,
					// not added a second time.
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else
				{
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Matches one or more whitespace characters of any kind. Replacing matches with an empty
		/// string strips spaces, tabs and line breaks from keys. Example: "Proxy  SSL" followed by
		/// a tab and "Type" becomes "ProxySSLType", then "proxyssltype".
		/// </summary>
		private static Regex regex = new Regex("\\s+");
	}
}
