/*
 * Builds and parses connection strings for an Apache HBase data provider, with each connection
 * setting exposed as a typed property carrying designer attributes. Each typed property reads from
 * a shared PropertyManager. Its setter writes that manager, then stores the value in the base
 * DbConnectionStringBuilder dictionary under its display name and in a user-input store under a
 * whitespace-free lowercase key. The indexer, TryGetValue, TrySetValue and Remove normalize keys
 * the same way. Keys the manager does not accept fall back to a fixed list of undocumented names,
 * plus any "_persist_" key, all kept in a separate string dictionary. Assigning ConnectionString
 * reads a platform value from the raw text, creates a new manager for it and hands the re-rendered
 * pairs to the base class; reading it writes documented keys first, then stored undocumented ones.
 */
using fendavel;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Drawing;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace ZenraRa {
	/// <summary>
	/// These designer attributes make AuthScheme the property a designer selects first and attach
	/// the named converter to the type as a whole.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderPropertySorter))]
	public class ApacheHBaseConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Backs every typed property. A non-empty connection string replaces it; otherwise it is
		/// created lazily, so code should reach it through PropertyManagerInternal rather than read
		/// this field.
		/// </summary>
		private PropertyManager _platPropertyManager;
		/// <summary>
		/// Holds values of undocumented and "_persist_" keys as strings under whitespace-free
		/// lowercase keys. It is created on first use and dropped by Clear.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Receives what SetValue records, keyed like the undocumented store. It is also created
		/// lazily and dropped by Clear.
		/// </summary>
		private Rhv _userInputProperties;
		/// <summary>
		/// Filled once from GetDefaultUndocumentedPropertyList and kept for the builder's lifetime,
		/// including across Clear.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Chaining with an empty string sends it straight to the base setter, so no platform
		/// lookup runs and the manager is later created with a null platform on first access.
		/// </summary>
		public ApacheHBaseConnectionStringBuilder()
			: this("") {
			
		}

		/// <summary>
		/// Built on the first read of Keys and then kept; nothing in this class resets it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Assignment goes through this class's ConnectionString setter, so a non-empty value picks
		/// the platform and creates the manager before any pair reaches the base dictionary.
		/// </summary>
		public ApacheHBaseConnectionStringBuilder(string connString) {
			ConnectionString = connString;
		}

		[Browsable(false)]
		internal PropertyManager PropertyManagerInternal {
			// We initialize platPropertyManager to an unspecified platform and initialize it later when a Plat is defined in the connection string.
			get {
				// The instance created here stays in the field, so all typed properties share one
				// manager until a non-empty connection string replaces it.
				if (_platPropertyManager == null) {
					_platPropertyManager = PropertyManager.Create(null);
				}
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// This property hides the non-virtual base ConnectionString rather than overriding it, so
		/// code holding a DbConnectionStringBuilder reference reaches the base version instead of
		/// this one.
		/// </summary>
		public string ConnectionString {
			get {
				ConnectionStringWriter builder = new ConnectionStringWriter();
				// Walks the cached settable keywords in lowercase form. A keyword is written only
				// when both ShouldSerialize and TryGetValue accept it.
				foreach (string key in this.Keys) {
					string lowerKey = key.ToLowerInvariant();
					if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out object ignored)) {
						// The indexer read repeats TryGetValue's normalized lookup. A non-null
						// value is formatted with the invariant culture, so the text does not
						// depend on the machine's locale, and null is passed on as null.
						builder.O(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], CultureInfo.InvariantCulture));
					}
				}

				// Undocumented keys come next, in the fixed order of the provider list rather than
				// insertion order. Only entries holding a stored value are written, and
				// "_persist_" keys are not written here because they are not in that list.
				foreach (string key in ProviderUndocumentedPropertyList) {
					string lowerKey = key.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(lowerKey)) {
					builder.O(lowerKey, UndocumentedProperties[lowerKey]);
				}
				}

				// The result comes from the writer alone; the base dictionary's own
				// ConnectionString is not consulted.
				return builder.w();
			}
			set {
				// Null or empty skips parsing and platform detection, and the current manager is
				// kept rather than recreated.
				if (String.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
					return;
				}
				// The platform is read from the raw text before any pair is stored, so the new
				// manager exists when values arrive. Text without a usable platform value yields
				// "odbc".
				_platPropertyManager = PropertyManager.Create(GetPlatform(value));
 				// The loop below pulls pairs from this reader until it hands back null.
 				fendavel.ConnectionStringReader parser = new fendavel.ConnectionStringReader(value);
				fendavel.ConnectionStringPair pair = null;
				fendavel.ConnectionStringWriter builder = new fendavel.ConnectionStringWriter();

				while(null != (pair = parser.k())) {
					// Each pair's R and C go to the writer as they are, so the base setter
					// receives the writer's rendering of the pairs, not the caller's raw string.
					builder.O(pair.R, pair.C);
				}
				// The rebuilt text goes to the base setter, which loads the base dictionary from
				// it.
				base.ConnectionString = builder.w();
			}
		}

		/// <summary>
		/// Typed properties share this shape. The getter reads straight from the manager. The
		/// setter writes the manager first, then SetValue stores the display-name entry and the
		/// normalized key. For example, AuthScheme = "Basic" leaves base["Auth Scheme"] = "Basic"
		/// and records it under "authscheme".
		/// </summary>
		[Category("Authentication")]
		[DisplayName("Auth Scheme")]
		[DefaultValue("None")]
		[Description("The scheme used for authentication. Accepted entries are None, Basic, and Negotiate (Kerberos). None is the default.")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("None,Basic,Negotiate")]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		public string AuthScheme { 
			get { 
				return PropertyManagerInternal.B; 
			}
			set { 
				PropertyManagerInternal.B = value;
				// The display name passed here is what Remove must rebuild through
				// GetProperKeyword; if the two differ, removing this key through Remove fails.
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// Booleans reach the base dictionary through Convert.ToString, so true is stored as "True"
		/// and false as "False".
		/// </summary>
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DisplayName("Auto Cache")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool AutoCache { 
			get { 
				return PropertyManagerInternal.zm; 
			}
			set { 
				PropertyManagerInternal.zm = value;
				SetValue("Auto Cache", value);
			}
		}

		/// <summary>
		/// Integers are stored as decimal text, e.g. BatchSize = 500 gives base["Batch Size"] =
		/// "500". The setter does no range check, so 0 or a negative number is handed to the
		/// manager as given.
		/// </summary>
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		[DisplayName("Batch Size")]
		[Category("")]
		public int BatchSize { 
			get { 
				return PropertyManagerInternal.t; 
			}
			set { 
				PropertyManagerInternal.t = value;
				SetValue("Batch Size", value);
			}
		}

		/// <summary>
		/// Setting null passes null to the base indexer, because SetValue skips conversion for null
		/// values.
		/// </summary>
		[Category("Schema")]
		[DisplayName("Browsable Schemas")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		public string BrowsableSchemas { 
			get { 
				return PropertyManagerInternal.zn; 
			}
			set { 
				PropertyManagerInternal.zn = value;
				SetValue("Browsable Schemas", value);
			}
		}

		/// <summary>
		/// The value is stored whole; a nested connection string inside it is not parsed by this
		/// class.
		/// </summary>
		[Category("Caching")]
		[Description("The connection string for the specified cache database.")]
		[DisplayName("Cache Connection")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection { 
			get { 
				return PropertyManagerInternal.S; 
			}
			set { 
				PropertyManagerInternal.S = value;
				SetValue("Cache Connection", value);
			}
		}

		[DisplayName("Cache Driver")]
		[DefaultValue("")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		public string CacheDriver { 
			get { 
				return PropertyManagerInternal.G; 
			}
			set { 
				PropertyManagerInternal.G = value;
				SetValue("Cache Driver", value);
			}
		}

		/// <summary>
		/// The DefaultValue text is designer metadata only. The getter returns whatever the manager
		/// holds, and no expansion of the environment-variable part happens in this class.
		/// </summary>
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Cache Location")]
		[DefaultValue("%APPDATA%\\EvdeFen\\ApacheHBase Data Provider")]
		public string CacheLocation { 
			get { 
				return PropertyManagerInternal.q; 
			}
			set { 
				PropertyManagerInternal.q = value;
				SetValue("Cache Location", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		public bool CacheMetadata { 
			get { 
				return PropertyManagerInternal.E; 
			}
			set { 
				PropertyManagerInternal.E = value;
				SetValue("Cache Metadata", value);
			}
		}

		/// <summary>
		/// Like the other string settings, the provider name is stored as text and not checked
		/// here.
		/// </summary>
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Cache Provider")]
		[Category("Caching")]
		public string CacheProvider { 
			get { 
				return PropertyManagerInternal.W; 
			}
			set { 
				PropertyManagerInternal.W = value;
				SetValue("Cache Provider", value);
			}
		}

		/// <summary>
		/// DefaultValue(600) lets a property grid show 600 as the default and offer Reset. The
		/// value actually read comes from the manager, not from this attribute.
		/// </summary>
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(600)]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[DisplayName("Cache Tolerance")]
		public int CacheTolerance { 
			get { 
				return PropertyManagerInternal.J; 
			}
			set { 
				PropertyManagerInternal.J = value;
				SetValue("Cache Tolerance", value);
			}
		}

		/// <summary>
		/// The converter and candidate list only guide designer input. The setter accepts any
		/// string, such as "utf8", and hands it to the manager unchanged.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("None")]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[Description("The Encoding used for the column values. Accepted entries are None, UTF8, and BASE64. None is the default.")]
		[DisplayName("Column Encoding")]
		[CandidateValue("None,UTF8,BASE64")]
		public string ColumnEncoding { 
			get { 
				return PropertyManagerInternal.d; 
			}
			set { 
				PropertyManagerInternal.d = value;
				SetValue("Column Encoding", value);
			}
		}

		/// <summary>
		/// The pattern is stored as text; this class never applies it to a DateTime.
		/// </summary>
		[Description("The format used when inserting datetime values into the database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("yyyy-MM-dd'T'HH:mm:ss.fffzzz")]
		[Category("")]
		[DisplayName("Datetime Format")]
		public string DatetimeFormat { 
			get { 
				return PropertyManagerInternal.n; 
			}
			set { 
				PropertyManagerInternal.n = value;
				SetValue("Datetime Format", value);
			}
		}

		[Category("")]
		[DisplayName("Default Domain")]
		[DefaultValue("")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[RefreshProperties(RefreshProperties.All)]
		public string DefaultDomain { 
			get { 
				return PropertyManagerInternal.k; 
			}
			set { 
				PropertyManagerInternal.k = value;
				SetValue("Default Domain", value);
			}
		}

		[Category("")]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[DefaultValue(false)]
		[DisplayName("Enable Foreign Key Detection")]
		[RefreshProperties(RefreshProperties.All)]
		public bool EnableForeignKeyDetection { 
			get { 
				return PropertyManagerInternal.O; 
			}
			set { 
				PropertyManagerInternal.O = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}

		[DisplayName("Expose Column Timestamp")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether to expose the cell timestamp as a separate column when executing the SELECT Statement.")]
		[DefaultValue(false)]
		[Category("")]
		public bool ExposeColumnTimestamp { 
			get { 
				return PropertyManagerInternal.T; 
			}
			set { 
				PropertyManagerInternal.T = value;
				SetValue("Expose Column Timestamp", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid. The setter still puts the
		/// plain text in the base dictionary, and the ConnectionString getter writes it out like
		/// any other key that passes its checks.
		/// </summary>
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[DisplayName("Firewall Password")]
		public string FirewallPassword { 
			get { 
				return PropertyManagerInternal.V; 
			}
			set { 
				PropertyManagerInternal.V = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>
		/// Typed as int, unlike Port, so FirewallPort = 1080 is stored as "1080".
		/// </summary>
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DisplayName("Firewall Port")]
		[DefaultValue(0)]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort { 
			get { 
				return PropertyManagerInternal.zp; 
			}
			set { 
				PropertyManagerInternal.zp = value;
				SetValue("Firewall Port", value);
			}
		}

		[DefaultValue("")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Server")]
		[Category("Firewall")]
		public string FirewallServer { 
			get { 
				return PropertyManagerInternal.e; 
			}
			set { 
				PropertyManagerInternal.e = value;
				SetValue("Firewall Server", value);
			}
		}

		/// <summary>
		/// The candidates are uppercase, while AuthScheme's are mixed case. Neither list is
		/// enforced by the setter.
		/// </summary>
		[Category("Firewall")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DisplayName("Firewall Type")]
		[DefaultValue("NONE")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		public string FirewallType { 
			get { 
				return PropertyManagerInternal.U; 
			}
			set { 
				PropertyManagerInternal.U = value;
				SetValue("Firewall Type", value);
			}
		}

		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		public string FirewallUser { 
			get { 
				return PropertyManagerInternal.c; 
			}
			set { 
				PropertyManagerInternal.c = value;
				SetValue("Firewall User", value);
			}
		}

		/// <summary>
		/// A plain flag; setting it changes only the manager and the two stored copies, with no
		/// effect on other properties here.
		/// </summary>
		[Category("")]
		[DefaultValue(false)]
		[Description("Specifies whether to retrieve disabled tables.")]
		[DisplayName("Include Disabled Tables")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDisabledTables { 
			get { 
				return PropertyManagerInternal.zs; 
			}
			set { 
				PropertyManagerInternal.zs = value;
				SetValue("Include Disabled Tables", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[Category("")]
		[DisplayName("Include Dual Table")]
		[DefaultValue(false)]
		public bool IncludeDualTable { 
			get { 
				return PropertyManagerInternal.zu; 
			}
			set { 
				PropertyManagerInternal.zu = value;
				SetValue("Include Dual Table", value);
			}
		}

		/// <summary>
		/// The Kerberos settings are independent strings. Nothing in this class checks them against
		/// AuthScheme, so one set while AuthScheme is "None" is still stored and serialized.
		/// </summary>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Kerberos KDC")]
		[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		[Category("Kerberos")]
		public string KerberosKDC { 
			get { 
				return PropertyManagerInternal.p; 
			}
			set { 
				PropertyManagerInternal.p = value;
				SetValue("Kerberos KDC", value);
			}
		}

		[DisplayName("Kerberos Keytab File")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosKeytabFile { 
			get { 
				return PropertyManagerInternal.F; 
			}
			set { 
				PropertyManagerInternal.F = value;
				SetValue("Kerberos Keytab File", value);
			}
		}

		[DisplayName("Kerberos Realm")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Kerberos")]
		[Description("The Kerberos Realm used to authenticate the user.")]
		public string KerberosRealm { 
			get { 
				return PropertyManagerInternal.zy; 
			}
			set { 
				PropertyManagerInternal.zy = value;
				SetValue("Kerberos Realm", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Kerberos Service KDC")]
		[Category("Kerberos")]
		[Description("The Kerberos KDC of the service.")]
		[DefaultValue("")]
		public string KerberosServiceKDC { 
			get { 
				return PropertyManagerInternal.R; 
			}
			set { 
				PropertyManagerInternal.R = value;
				SetValue("Kerberos Service KDC", value);
			}
		}

		[DefaultValue("")]
		[Description("The Kerberos realm of the service.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Kerberos Service Realm")]
		[Category("Kerberos")]
		public string KerberosServiceRealm { 
			get { 
				return PropertyManagerInternal.aaa; 
			}
			set { 
				PropertyManagerInternal.aaa = value;
				SetValue("Kerberos Service Realm", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Kerberos")]
		[DisplayName("Kerberos SPN")]
		[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
		public string KerberosSPN { 
			get { 
				return PropertyManagerInternal.aab; 
			}
			set { 
				PropertyManagerInternal.aab = value;
				SetValue("Kerberos SPN", value);
			}
		}

		[Description("The full file path to an MIT Kerberos credential cache file.")]
		[DisplayName("Kerberos Ticket Cache")]
		[DefaultValue("")]
		[Category("Kerberos")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosTicketCache { 
			get { 
				return PropertyManagerInternal.I; 
			}
			set { 
				PropertyManagerInternal.I = value;
				SetValue("Kerberos Ticket Cache", value);
			}
		}

		[DefaultValue("")]
		[Category("Kerberos")]
		[Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
		[DisplayName("Kerberos User")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosUser { 
			get { 
				return PropertyManagerInternal.aac; 
			}
			set { 
				PropertyManagerInternal.aac = value;
				SetValue("Kerberos User", value);
			}
		}

		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("The maximum length of a primary key column.")]
		[DefaultValue(255)]
		public int LimitKeySize { 
			get { 
				return PropertyManagerInternal.w; 
			}
			set { 
				PropertyManagerInternal.w = value;
				SetValue("Limit Key Size", value);
			}
		}

		/// <summary>
		/// Like CacheLocation, the default path is attribute metadata only, and the getter returns
		/// the manager's value.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("%APPDATA%\\EvdeFen\\ApacheHBase Data Provider\\Schema")]
		[DisplayName("Location")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[Category("Schema")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		public string Location { 
			get { 
				return PropertyManagerInternal.h; 
			}
			set { 
				PropertyManagerInternal.h = value;
				SetValue("Location", value);
			}
		}

		/// <summary>
		/// Only the file path is stored here; this class does not open or create the file.
		/// </summary>
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		public string Logfile { 
			get { 
				return PropertyManagerInternal.L; 
			}
			set { 
				PropertyManagerInternal.L = value;
				SetValue("Logfile", value);
			}
		}

		[Category("Logging")]
		[DisplayName("Log Modules")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string LogModules { 
			get { 
				return PropertyManagerInternal.a; 
			}
			set { 
				PropertyManagerInternal.a = value;
				SetValue("Log Modules", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[DisplayName("Map Bigint To Varchar")]
		public bool MapBigintToVarchar { 
			get { 
				return PropertyManagerInternal.l; 
			}
			set { 
				PropertyManagerInternal.l = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		[Category("")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[DisplayName("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt { 
			get { 
				return PropertyManagerInternal.aad; 
			}
			set { 
				PropertyManagerInternal.aad = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>
		/// The default "-1" is typed as a string, so the manager receives text and this class does
		/// no numeric parsing.
		/// </summary>
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValue("-1")]
		public string MapToLongVarchar { 
			get { 
				return PropertyManagerInternal.x; 
			}
			set { 
				PropertyManagerInternal.x = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Category("")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[DisplayName("Map To WVarchar")]
		public bool MapToWVarchar { 
			get { 
				return PropertyManagerInternal.aae; 
			}
			set { 
				PropertyManagerInternal.aae = value;
				SetValue("Map To WVarchar", value);
			}
		}

		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(16000)]
		[Category("")]
		[DisplayName("Maximum Column Size")]
		public int MaximumColumnSize { 
			get { 
				return PropertyManagerInternal.aaf; 
			}
			set { 
				PropertyManagerInternal.aaf = value;
				SetValue("Maximum Column Size", value);
			}
		}

		/// <summary>
		/// A negative int such as -1 is stored as "-1"; no range check happens here.
		/// </summary>
		[DisplayName("Max Log File Count")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(-1)]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		public int MaxLogFileCount { 
			get { 
				return PropertyManagerInternal.aag; 
			}
			set { 
				PropertyManagerInternal.aag = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>
		/// The size stays raw text such as "100MB" or "10 MB"; units are not parsed in this class.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("100MB")]
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		public string MaxLogFileSize { 
			get { 
				return PropertyManagerInternal.Z; 
			}
			set { 
				PropertyManagerInternal.Z = value;
				SetValue("Max Log File Size", value);
			}
		}

		/// <summary>
		/// The int is stored as given, so -1 and 0 reach the manager unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Max Rows")]
		[DefaultValue(-1)]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		public int MaxRows { 
			get { 
				return PropertyManagerInternal.C; 
			}
			set { 
				PropertyManagerInternal.C = value;
				SetValue("Max Rows", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Offline")]
		[DefaultValue(false)]
		[Description("Get the data from the specified cache database instead of live Apache HBase data.")]
		public bool Offline { 
			get { 
				return PropertyManagerInternal.aah; 
			}
			set { 
				PropertyManagerInternal.aah = value;
				SetValue("Offline", value);
			}
		}

		/// <summary>
		/// The whole semicolon-separated list is one value under "Other"; TrySetValue never splits
		/// it into the undocumented store.
		/// </summary>
		[Category("")]
		[DisplayName("Other")]
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Other { 
			get { 
				return PropertyManagerInternal.MB; 
			}
			set { 
				PropertyManagerInternal.MB = value;
				SetValue("Other", value);
			}
		}

		[DisplayName("Pagesize")]
		[Category("")]
		[DefaultValue(10000)]
		[Description("Specifies the maximum number of results to return from Apache HBase, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[RefreshProperties(RefreshProperties.All)]
		public int Pagesize { 
			get { 
				return PropertyManagerInternal.aai; 
			}
			set { 
				PropertyManagerInternal.aai = value;
				SetValue("Pagesize", value);
			}
		}

		/// <summary>
		/// The same masking rule as FirewallPassword applies: the value is masked only in a
		/// property grid and stored as plain text.
		/// </summary>
		[DefaultValue("")]
		[Description("The password used to authenticate to Apache HBase.")]
		[Category("Authentication")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Password")]
		public string Password { 
			get { 
				return PropertyManagerInternal.MM; 
			}
			set { 
				PropertyManagerInternal.MM = value;
				SetValue("Password", value);
			}
		}

		/// <summary>
		/// Port is a string, unlike the int ProxyPort and FirewallPort, so "8080" reaches the
		/// manager as text and is not range-checked here.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[DefaultValue("8080")]
		[DisplayName("Port")]
		[Description("The port for the Apache HBase REST (Stargate) server.")]
		[Category("Authentication")]
		public string Port { 
			get { 
				return PropertyManagerInternal.MS; 
			}
			set { 
				PropertyManagerInternal.MS = value;
				SetValue("Port", value);
			}
		}

		/// <summary>
		/// The candidate list offers six schemes, but any string is accepted and passed on.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[DefaultValue("BASIC")]
		[Category("Proxy")]
		[DisplayName("Proxy Auth Scheme")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme { 
			get { 
				return PropertyManagerInternal.MG; 
			}
			set { 
				PropertyManagerInternal.MG = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		public bool ProxyAutoDetect { 
			get { 
				return PropertyManagerInternal.aaj; 
			}
			set { 
				PropertyManagerInternal.aaj = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		[DisplayName("Proxy Exceptions")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DefaultValue("")]
		public string ProxyExceptions { 
			get { 
				return PropertyManagerInternal.Mq; 
			}
			set { 
				PropertyManagerInternal.Mq = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[PasswordPropertyText(true)]
		[DisplayName("Proxy Password")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyPassword { 
			get { 
				return PropertyManagerInternal.MW; 
			}
			set { 
				PropertyManagerInternal.MW = value;
				SetValue("Proxy Password", value);
			}
		}

		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Port")]
		[DefaultValue(80)]
		public int ProxyPort { 
			get { 
				return PropertyManagerInternal.aak; 
			}
			set { 
				PropertyManagerInternal.aak = value;
				SetValue("Proxy Port", value);
			}
		}

		[DisplayName("Proxy Server")]
		[DefaultValue("")]
		[Category("Proxy")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer { 
			get { 
				return PropertyManagerInternal.Md; 
			}
			set { 
				PropertyManagerInternal.Md = value;
				SetValue("Proxy Server", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("AUTO")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Category("Proxy")]
		[DisplayName("Proxy SSL Type")]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		public string ProxySSLType { 
			get { 
				return PropertyManagerInternal.Mn; 
			}
			set { 
				PropertyManagerInternal.Mn = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		[DisplayName("Proxy User")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Proxy")]
		public string ProxyUser { 
			get { 
				return PropertyManagerInternal.Mk; 
			}
			set { 
				PropertyManagerInternal.Mk = value;
				SetValue("Proxy User", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[Category("")]
		public string PseudoColumns { 
			get { 
				return PropertyManagerInternal.MV; 
			}
			set { 
				PropertyManagerInternal.MV = value;
				SetValue("Pseudo Columns", value);
			}
		}

		/// <summary>
		/// This flag only records the setting; no method in this class refuses writes based on it.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[Description("Toggles read-only access to Apache HBase from the provider.")]
		[Category("")]
		public bool Readonly { 
			get { 
				return PropertyManagerInternal.i; 
			}
			set { 
				PropertyManagerInternal.i = value;
				SetValue("Readonly", value);
			}
		}

		[Category("")]
		[Description("Specifies whether to reset the cache table after executing the DELETE Statement.")]
		[DisplayName("Reset Table Metadata On Delete")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ResetTableMetadataOnDelete { 
			get { 
				return PropertyManagerInternal.aal; 
			}
			set { 
				PropertyManagerInternal.aal = value;
				SetValue("Reset Table Metadata On Delete", value);
			}
		}

		[DisplayName("Retrieve Selected Columns Only")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether to retrieve selected columns only when executing a SELECT statement.")]
		[Category("")]
		[DefaultValue(false)]
		public bool RetrieveSelectedColumnsOnly { 
			get { 
				return PropertyManagerInternal.u; 
			}
			set { 
				PropertyManagerInternal.u = value;
				SetValue("Retrieve Selected Columns Only", value);
			}
		}

		[DisplayName("Row Scan Depth")]
		[DefaultValue(100)]
		[Category("")]
		[Description("The maximum number of rows to scan to look for the columns available in a table.")]
		[RefreshProperties(RefreshProperties.All)]
		public int RowScanDepth { 
			get { 
				return PropertyManagerInternal.m; 
			}
			set { 
				PropertyManagerInternal.m = value;
				SetValue("Row Scan Depth", value);
			}
		}

		/// <summary>
		/// The getter copies the value to a local before returning it; the result is the same
		/// manager value a direct return would give.
		/// </summary>
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[Category("")]
		[DisplayName("RTK")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK { 
			get { 
				string result = PropertyManagerInternal.Me;
				return result; 
			}
			set { 
				PropertyManagerInternal.Me = value;
				SetValue("RTK", value);
			}
		}

		/// <summary>
		/// Typed as string with default "0", so non-numeric text is not rejected here.
		/// </summary>
		[DefaultValue("0")]
		[Description("Specify a scanner cache that will be filled before the Scan result is returned, setting setCaching to the number of rows to cache before returning the result. By default, the caching setting on the table is used. The goal is to balance IO and network load.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Scanner Caching")]
		[Category("")]
		public string ScannerCaching { 
			get { 
				return PropertyManagerInternal.MU; 
			}
			set { 
				PropertyManagerInternal.MU = value;
				SetValue("Scanner Caching", value);
			}
		}

		[Description("The host name, IP address, or URL of the Apache HBase REST server.")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Authentication")]
		[DisplayName("Server")]
		public string Server { 
			get { 
				return PropertyManagerInternal.Mc; 
			}
			set { 
				PropertyManagerInternal.Mc = value;
				SetValue("Server", value);
			}
		}

		/// <summary>
		/// The multiline editor lets certificate text be pasted in a property grid; the value is
		/// still stored as one string.
		/// </summary>
		[Category("SSL")]
		[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
		[DisplayName("SSL Client Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public string SSLClientCert { 
			get { 
				return PropertyManagerInternal.Mp; 
			}
			set { 
				PropertyManagerInternal.Mp = value;
				SetValue("SSL Client Cert", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("")]
		[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
		[DisplayName("SSL Client Cert Password")]
		[PasswordPropertyText(true)]
		public string SSLClientCertPassword { 
			get { 
				return PropertyManagerInternal.MF; 
			}
			set { 
				PropertyManagerInternal.MF = value;
				SetValue("SSL Client Cert Password", value);
			}
		}

		[DisplayName("SSL Client Cert Subject")]
		[DefaultValue("*")]
		[Category("SSL")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
		public string SSLClientCertSubject { 
			get { 
				return PropertyManagerInternal.My; 
			}
			set { 
				PropertyManagerInternal.My = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}

		/// <summary>
		/// Eighteen store types are offered, but the setter does not check the value against them.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[DisplayName("SSL Client Cert Type")]
		[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
		[DefaultValue("USER")]
		[Category("SSL")]
		public string SSLClientCertType { 
			get { 
				return PropertyManagerInternal.MR; 
			}
			set { 
				PropertyManagerInternal.MR = value;
				SetValue("SSL Client Cert Type", value);
			}
		}

		[DefaultValue("")]
		[DisplayName("SSL Server Cert")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		public string SSLServerCert { 
			get { 
				return PropertyManagerInternal.MJ; 
			}
			set { 
				PropertyManagerInternal.MJ = value;
				SetValue("SSL Server Cert", value);
			}
		}

		/// <summary>
		/// The comma-separated list is stored whole; splitting on commas is not done in this class.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		public string Tables { 
			get { 
				return PropertyManagerInternal.MO; 
			}
			set { 
				PropertyManagerInternal.MO = value;
				SetValue("Tables", value);
			}
		}

		/// <summary>
		/// An int; Timeout = 0 is stored as "0" like any other value.
		/// </summary>
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(60)]
		public int Timeout { 
			get { 
				return PropertyManagerInternal.K; 
			}
			set { 
				PropertyManagerInternal.K = value;
				SetValue("Timeout", value);
			}
		}

		[CandidateValue("None,RowScan")]
		[DisplayName("Type Detection Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[DefaultValue("RowScan")]
		[Description("Determines how to determine the data type of columns.")]
		[Category("")]
		public string TypeDetectionScheme { 
			get { 
				return PropertyManagerInternal.MI; 
			}
			set { 
				PropertyManagerInternal.MI = value;
				SetValue("Type Detection Scheme", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		public bool UpperCaseIdentifiers { 
			get { 
				return PropertyManagerInternal.b; 
			}
			set { 
				PropertyManagerInternal.b = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The user who is authenticating to Apache HBase.")]
		[DisplayName("User")]
		[Category("Authentication")]
		public string User { 
			get { 
				return PropertyManagerInternal.MT; 
			}
			set { 
				PropertyManagerInternal.MT = value;
				SetValue("User", value);
			}
		}

		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[Category("")]
		[DisplayName("User Defined Views")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string UserDefinedViews { 
			get { 
				return PropertyManagerInternal.Mh; 
			}
			set { 
				PropertyManagerInternal.Mh = value;
				SetValue("User Defined Views", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Use SQL Filtering")]
		[Description("Specifies whether to use the ScannerFilter when executing the SELECT Statement.")]
		[DefaultValue(false)]
		[Category("")]
		public bool UseSQLFiltering { 
			get { 
				return PropertyManagerInternal.aam; 
			}
			set { 
				PropertyManagerInternal.aam = value;
				SetValue("Use SQL Filtering", value);
			}
		}

		/// <summary>
		/// Typed as string, so a level outside 1 to 5 is not rejected by this setter.
		/// </summary>
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[DefaultValue("1")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Verbosity")]
		public string Verbosity { 
			get { 
				return PropertyManagerInternal.ML; 
			}
			set { 
				PropertyManagerInternal.ML = value;
				SetValue("Verbosity", value);
			}
		}

		[Category("Schema")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[DisplayName("Views")]
		public string Views { 
			get { 
				return PropertyManagerInternal.Ma; 
			}
			set { 
				PropertyManagerInternal.Ma = value;
				SetValue("Views", value);
			}
		}

		/// <summary>
		/// Both accessors normalize the key, so "Auth Scheme", "authscheme" and "AUTH SCHEME"
		/// address the same entry. Unknown keys throw ArgumentException instead of returning null
		/// or being added.
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				// An undocumented list key that was never set still succeeds here and yields null.
				if (TryGetValue(key, out value)) {
					return value;
				}
				else {
					throw InvalidKeyword(key);
				}
			}
			set {
				// This path reaches the manager through TrySetValue, while the typed setters write
				// the manager's fields directly; both then store the value through SetValue.
				if (!TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Resets the manager's values and drops the undocumented and user-input dictionaries. The
		/// base dictionary is cleared too.
		/// </summary>
		public override void Clear() {
			// The base dictionary is emptied first. The manager instance and its platform stay,
			// and only its values are reset.
			base.Clear();
			PropertyManagerInternal.Clear();
			// Nulling the lazy stores makes their getters create fresh empty ones on next use. The
			// cached keyword list and the undocumented name list are left as they were.
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		public override ICollection Keys {
			get {
				// The manager's list is copied into an array, so the read-only collection handed
				// to callers cannot be changed through that list.
				if (_validKeyWords == null) {
					List<string> platformProperties = PropertyManagerInternal.GetSettableKeywords();
					_validKeyWords = new ReadOnlyCollection<string>(platformProperties.ToArray());
				}
				return _validKeyWords;
			}
		}

		public override bool Remove(string key) {
			// Undocumented keys are tried first under the normalized form. A hit returns true
			// without touching the base dictionary or the manager.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// Both removals must succeed for true to be returned. The base dictionary holds the
			// display name, so a normalized key such as "authscheme" is removed under that name.
			string displayName = PropertyManagerInternal.GetProperKeyword(regex.Replace(key, string.Empty).ToLowerInvariant());
			// When the manager has no proper name for the key, the caller's unnormalized key is
			// used for the base removal.
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			// The && short-circuits: if the base dictionary lacks the entry, the manager is not
			// asked to remove its value and false is returned.
			if (base.Remove(key) && PropertyManagerInternal.RemoveValue(key)) {
				return true;
			}
			else {
				return false;
			}
		}

		public override bool ContainsKey(string keyword) {
			// Any keyword the manager recognizes counts as present even if it was never set.
			// Otherwise the base dictionary decides, so a key held only in the undocumented store
			// is not reported.
			if (PropertyManagerInternal.IsValidKeyword(keyword)) {
				return true;
			}
			return base.ContainsKey(keyword);
		}
		
		/// <summary>
		/// Finds the value of the "EvdeFenApp" key by plain text search. For example,
		/// "Server=h;EvdeFenApp=abc;Port=1" yields "abc". When the key is absent or has no value
		/// after '=', "odbc" is returned.
		/// </summary>
		private static string GetPlatform(string connString) {
			// Returned whenever no usable platform value is found.
			string platform = "odbc";
			// IndexOf(string) is case-sensitive and only the first occurrence is examined, so a
			// lowercase spelling of the key falls back to "odbc".
			int platIdx = connString.IndexOf("EvdeFenApp");
			int platLen = "EvdeFenApp".Length;

			// The character right after the key name must be a space or '='. This rejects longer
			// names that begin with the key, such as "EvdeFenAppX=1".
			if (platIdx > -1 && platIdx + platLen < connString.Length && (connString[platIdx + platLen] == ' ' || connString[platIdx + platLen] == '=')) {
				// The search for ';' starts at the key, so the slice covers only this pair. For
				// example, "A=1;Key=abc;Port=1" slices to "Key=abc".
				int semicolonIdx = connString.IndexOf(";", platIdx);
				string plat = String.Empty;
				if (semicolonIdx > -1) { //There is more in the connection string
					plat = connString.Substring(platIdx, semicolonIdx - platIdx);
				}
				else { //Plat is the last property
					plat = connString.Substring(platIdx);
				}
				int platEqualIdx = plat.IndexOf("=");
				// The value is everything after the first '=' up to the next ';', untrimmed. So
				// "EvdeFenApp = x" gives " x", and "EvdeFenApp=" at the end of the string leaves
				// the default "odbc".
				if (platEqualIdx > -1 && platEqualIdx + 1 < plat.Length) {
					platform = plat.Substring(platEqualIdx + 1);
				}
			}

			return platform;
		}

		/// <summary>
		/// This only builds the exception; callers throw it, so the stack trace begins at their
		/// throw statement.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		private void SetValue(string key, object value) {
			// Convert.ToString here uses the current culture, unlike the invariant formatting in
			// the ConnectionString getter.
			base[key] = value == null ? null : Convert.ToString(value);
			// For example, "Max Log File Size" becomes "maxlogfilesize", the same form TryGetValue
			// and TrySetValue use.
			string keyNoSpace = regex.Replace(key, String.Empty).ToLowerInvariant();
			// The user-input store receives the original object, not the string stored in the base
			// dictionary.
			UserInputProperties.k(keyNoSpace, value);
		}
	
		public override bool TryGetValue(string key, out object value) {
			// Every whitespace run is removed before lowercasing, so " Row Scan  Depth" becomes
			// "rowscandepth".
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			value = null;				
			// The manager is asked first, so a documented keyword wins over an undocumented entry
			// with the same normalized name.
			if (PropertyManagerInternal.TryGetValue(key, out value)) {
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key)) {
				// Any list entry reports success; its value stays null until something is stored
				// for it.
				if (UndocumentedProperties.ContainsKey(key)) {
					value = UndocumentedProperties[key];
				}
				else {
					value = null;
				}
				return true;
			}
			else if (key.StartsWith("_persist_")) {
				// A "_persist_" key reports success and returns its stored value, or null when none
				// was stored.
				string stored;
				// The lookup uses the normalized key, so "_Persist_X" and "_persist_x" share one
				// entry.
				if (UndocumentedProperties.TryGetValue(key, out stored)) {
					value = stored;
				}
				return true;
			}
			else {
				// Returning false lets the indexer raise its keyword error.
				return false;
			}
		}

		/// <summary>
		/// The dictionary uses the default case-sensitive comparer, so every key must be normalized
		/// before use, as Remove, TryGetValue and TrySetValue do.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Created lazily like the undocumented store; SetValue is its only writer in this class.
		/// </summary>
		internal Rhv UserInputProperties {
			get {
				if (_userInputProperties == null) {
					_userInputProperties = new Rhv();
				}
				return _userInputProperties;
			}
		}

		/// <summary>
		/// Each builder gets its own list from the factory on first use, so changes to one
		/// builder's list do not reach another builder.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Entries must stay lowercase with no whitespace, because List.Contains compares them
		/// ordinally against normalized keys. An entry written as "Connect Timeout" would never
		/// match.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			return new List<string>(new[] {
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
				"useragent",
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters",
				"webservertimeout",
			});
		}

		/// <summary>
		/// Follows TryGetValue's order: the manager first, then the undocumented list or the
		/// "_persist_" prefix. Anything else returns false, so the indexer throws.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			// After the manager accepts the value, its proper keyword is looked up so the base
			// dictionary entry is stored under the display name rather than the normalized key.
			if (PropertyManagerInternal.SetValue(key, value)) {
				string pName = PropertyManagerInternal.GetProperKeyword(key);
				// If vE.DZ holds for that name, the method reports false and SetValue is skipped.
				if (vE.DZ(pName)) { return false; }
				SetValue(pName, value);
				return true;
			}
			// Undocumented values are stored as strings, and Convert.ToString(object) turns null
			// into "". So setting a list key to null keeps an empty entry instead of removing it.
			if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
				if (UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shared by all instances. Matching whole runs means "Auth  Scheme" and "Auth Scheme"
		/// normalize to the same key.
		/// </summary>
		private static Regex regex = new Regex(@"\s+");
	}
}
