/*
 * Exposes SAP Gateway connection settings as typed, designer-friendly properties on top of
 * DbConnectionStringBuilder, and keeps three stores in step. Each typed setter writes its value
 * into a lazily created PropertyManager, and SetValue then copies it as text into the base
 * key/value store and, under a whitespace-free lowercase key, into UserInputProperties. Keyword
 * access through the indexer, TryGetValue and TrySetValue normalizes the keyword the same way and
 * asks the manager first. If the manager does not take it, access falls back to a fixed list of
 * extra keywords and to any '_persist_' keyword, whose values live in a separate dictionary. A
 * non-empty ConnectionString assignment builds a new manager from the platform named in the raw
 * string before any pair is stored, and the getter composes the string again from Keys and the
 * listed extra keywords.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;

using App.ConnectionMetadata;

namespace ZenraRa {
	/// <summary>
	/// The DisplayName text on each property is also the key that SetValue writes into the base
	/// store, so renaming a DisplayName changes the stored keyword.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(SAPGatewayConnectionStringBuilderPropertySorter))]
	public class SAPGatewayConnectionStringBuilder: DbConnectionStringBuilder {
		/// <summary>
		/// Holds whichever manager was built last: either one created on demand by
		/// PropertyManagerInternal with J(null), or one created by a non-empty ConnectionString
		/// assignment, which replaces it.
		/// </summary>
		private PropertyManager _platPropertyManager;
		/// <summary>
		/// Values for the extra keywords and the '_persist_' keywords, keyed by the normalized
		/// keyword (whitespace removed, lowercased) and always held as strings. It stays null until
		/// first touched, and Clear sets it back to null.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Receives every assignment made through SetValue, keyed by the normalized name. It is
		/// created on demand and dropped by Clear, so the next write starts a fresh instance.
		/// </summary>
		private EntityProperties _userInputProperties;
		/// <summary>
		/// Cached result of GetDefaultUndocumentedPropertyList. Clear does not reset it, and its
		/// content never changes after it is built.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		
		/// <summary>
		/// Passes an empty string, which takes the empty branch of the ConnectionString setter, so
		/// no platform is chosen and the manager is later built on demand with a null argument.
		/// </summary>
		public SAPGatewayConnectionStringBuilder(): this("")
		{
		}

		/// <summary>
		/// Filled once by the Keys getter from the manager's keyword list and then reused. Neither
		/// Clear nor a later ConnectionString assignment rebuilds it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Field initializers run before this body, so all caches are still null when the
		/// ConnectionString setter parses connString.
		/// </summary>
		public SAPGatewayConnectionStringBuilder(string connString) {
			ConnectionString = connString;
		}

		/// <summary>
		/// Browsable(false) hides this from property grids. Every typed property and keyword lookup
		/// goes through this getter, so the first access creates the manager with J(null) if no
		/// connection string has supplied a platform.
		/// </summary>
		[Browsable(false)]
		internal PropertyManager PropertyManagerInternal {
			get {
				if (_platPropertyManager == null) {
					_platPropertyManager = PropertyManager.J(null);
				}
				return _platPropertyManager;
			}
		}
		
		
		/// <summary>
		/// This property has neither override nor new, so it hides
		/// DbConnectionStringBuilder.ConnectionString. Code that holds the object through a
		/// base-class reference reaches the base getter and setter, not these.
		/// </summary>
		public string ConnectionString {
			get {
				// The string is rebuilt on every read. The first loop writes the supported
				// keywords; the second appends the extra keywords that have stored values.
				XmlDataProvider.ConnectionStringComposer pc = new XmlDataProvider.ConnectionStringComposer();
				string key;
				foreach (string name in Keys)
				{
					// The keyword is lowercased but its spaces are kept. ShouldSerialize asks the
					// base store, which matches keys regardless of case, and keywords absent there
					// are skipped. TryGetValue then strips whitespace on its own.
					key = name.ToLowerInvariant();
					object val;
					if (ShouldSerialize(key) && TryGetValue(key, out val))
					{
						// The value is read again through the indexer. Null goes to the composer
						// as null; any other value is formatted with the invariant culture, so
						// numbers and booleans do not depend on the machine's locale.
						pc.Append(key, this[key] == null ? null : Convert.ToString(this[key], System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				
				// Extra keywords are appended in the fixed order of the list, and only when
				// UndocumentedProperties has an entry for them. '_persist_' keywords are stored in
				// that dictionary but are not in the list, so they never appear in the composed
				// string.
				foreach (var name in ProviderUndocumentedPropertyList)
				{
					key = name.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(key))
					{
						pc.Append(key, UndocumentedProperties[key]);
					}
				}
				return pc.GetConnectionString();
			}
			set {
				// A null or empty value only resets the base store. The current manager is kept,
				// so a platform chosen by an earlier assignment stays in effect.
				if (string.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
				}
				else
				{
					// The platform is read from the raw string before parsing. The manager is
					// replaced before any pair is stored, so every pair the base setter hands to
					// the indexer reaches the new manager.
					_platPropertyManager = PropertyManager.J(GetPlatform(value));
					XmlDataProvider.ConnectionStringReader _tmpProp = new XmlDataProvider.ConnectionStringReader(value);
					XmlDataProvider.ConnectionStringComposer _newConnectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();

					XmlDataProvider.ConnectionStringPair _tmpEntry;
					// Each pair the reader yields is copied, in order, into a new composer, and a
					// null pair ends the loop. The base setter then parses the composer's output,
					// clears the existing pairs and stores each parsed pair through this class's
					// indexer, so TrySetValue handles every keyword.
					while ((_tmpEntry = _tmpProp.GetNextPair()) != null)
					{
						_newConnectionStringBuilder.Append(_tmpEntry.Left, _tmpEntry.Right);
					}
					base.ConnectionString = _newConnectionStringBuilder.GetConnectionString();
				}
			}
		}
		/// <summary>
		/// Typed properties all follow one pattern. The getter reads a manager member, and the
		/// setter writes that member and then calls SetValue with the DisplayName text, so the base
		/// store key here is "API Key" and UserInputProperties receives "apikey".
		/// </summary>
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("Set this to the key of the application you have created. If you set this, User and Password are not used for authentication.")]
		[DisplayName("API Key")]
		[RefreshProperties(RefreshProperties.All)]
		public string APIKey
		{
			get
			{
				return PropertyManagerInternal.u;
			}
			set
			{
				PropertyManagerInternal.u = value;
				SetValue("API Key", value);
			}
		}
		
		/// <summary>
		/// The setter does not check the value against the CandidateValue list. Any string,
		/// including one outside "OAuth,Basic,Token,OAuthPKCE,SAPBTP", goes to the manager and the
		/// base store unchanged.
		/// </summary>
		[Category("Authentication")]
		[CandidateValue("OAuth,Basic,Token,OAuthPKCE,SAPBTP")]
		[DefaultValue("Basic")]
		[Description("The type of authentication to use when connecting to SAP Gateway.")]
		[DisplayName("Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof (SAPGatewayConnectionStringBuilderConverter))]
		public string AuthScheme
		{
			get
			{
				return PropertyManagerInternal.S;
			}
			set
			{
				PropertyManagerInternal.S = value;
				SetValue("Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Boolean properties reach the base store through Convert.ToString, so true is stored as
		/// "True". The ConnectionString getter later reads the value back through TryGetValue, not
		/// from that text.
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
				return PropertyManagerInternal.a;
			}
			set
			{
				PropertyManagerInternal.a = value;
				SetValue("Auto Cache", value);
			}
		}
		
		/// <summary>
		/// Integer properties are stored in the base store as decimal text; for example, 500
		/// becomes "500". The int itself goes to UserInputProperties.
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
				return PropertyManagerInternal.y;
			}
			set
			{
				PropertyManagerInternal.y = value;
				SetValue("Batch Size", value);
			}
		}
		
		[Category("Schema")]
		[DefaultValue("")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[DisplayName("Browsable Schemas")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.H;
			}
			set
			{
				PropertyManagerInternal.H = value;
				SetValue("Browsable Schemas", value);
			}
		}
		
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The connection string for the specified cache database.")]
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.W;
			}
			set
			{
				PropertyManagerInternal.W = value;
				SetValue("Cache Connection", value);
			}
		}
		
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[DisplayName("Cache Driver")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.ly;
			}
			set
			{
				PropertyManagerInternal.ly = value;
				SetValue("Cache Driver", value);
			}
		}
		
		/// <summary>
		/// DefaultValue is metadata for designers and does not assign the path. The getter returns
		/// whatever the manager holds, and the %APPDATA% text is not expanded in this class.
		/// </summary>
		[Category("Caching")]
		[DefaultValue("%APPDATA%\\EvdeFen\\SAPGateway Data Provider")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DisplayName("Cache Location")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.L;
			}
			set
			{
				PropertyManagerInternal.L = value;
				SetValue("Cache Location", value);
			}
		}
		
		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.C;
			}
			set
			{
				PropertyManagerInternal.C = value;
				SetValue("Cache Metadata", value);
			}
		}
		
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider
		{
			get
			{
				return PropertyManagerInternal.lz;
			}
			set
			{
				PropertyManagerInternal.lz = value;
				SetValue("Cache Provider", value);
			}
		}
		
		[Category("Caching")]
		[DefaultValue(600)]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[DisplayName("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.i;
			}
			set
			{
				PropertyManagerInternal.i = value;
				SetValue("Cache Tolerance", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The URL users return to after authenticating to SAP Gateway via OAuth.")]
		[DisplayName("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string CallbackURL
		{
			get
			{
				return PropertyManagerInternal.X;
			}
			set
			{
				PropertyManagerInternal.X = value;
				SetValue("Callback URL", value);
			}
		}
		
		/// <summary>
		/// The '&amp;'-joined parameter text is stored as one value; this class does not split it
		/// into separate keywords.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[Description("A string of custom URL parameters to be included with the HTTP request, in the form field1=value1&field2=value2&field3=value3.")]
		[DisplayName("Custom Url Params")]
		[RefreshProperties(RefreshProperties.All)]
		public string CustomUrlParams
		{
			get
			{
				return PropertyManagerInternal.V;
			}
			set
			{
				PropertyManagerInternal.V = value;
				SetValue("Custom Url Params", value);
			}
		}
		
		[Category("")]
		[CandidateValue("XML,JSON")]
		[DefaultValue("XML")]
		[Description("The data format to retrieve data in. Select either XML or JSON.")]
		[DisplayName("Data Format")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof (SAPGatewayConnectionStringBuilderConverter))]
		public string DataFormat
		{
			get
			{
				return PropertyManagerInternal.mg;
			}
			set
			{
				PropertyManagerInternal.mg = value;
				SetValue("Data Format", value);
			}
		}
		
		[Category("")]
		[DefaultValue("")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[DisplayName("Default Domain")]
		[RefreshProperties(RefreshProperties.All)]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.R;
			}
			set
			{
				PropertyManagerInternal.R = value;
				SetValue("Default Domain", value);
			}
		}
		
		[Category("SAP BTP Authentication")]
		[DefaultValue("")]
		[Description("The name of the SAP BTP destination to retreive the authentication details from.")]
		[DisplayName("Destination Name")]
		[RefreshProperties(RefreshProperties.All)]
		public string DestinationName
		{
			get
			{
				return PropertyManagerInternal.mk;
			}
			set
			{
				PropertyManagerInternal.mk = value;
				SetValue("Destination Name", value);
			}
		}
		
		[Category("SAP BTP Authentication")]
		[DefaultValue("")]
		[Description("The URL of the SAP BTP destination service.")]
		[DisplayName("Destination URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string DestinationURL
		{
			get
			{
				return PropertyManagerInternal.Q;
			}
			set
			{
				PropertyManagerInternal.Q = value;
				SetValue("Destination URL", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[DisplayName("Enable Foreign Key Detection")]
		[RefreshProperties(RefreshProperties.All)]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.mn;
			}
			set
			{
				PropertyManagerInternal.mn = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText only affects how a property grid displays the value. SetValue
		/// stores the text in the base store as it does for any other property, and the
		/// ConnectionString getter writes it out with the rest.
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
				return PropertyManagerInternal.P;
			}
			set
			{
				PropertyManagerInternal.P = value;
				SetValue("Firewall Password", value);
			}
		}
		
		[Category("Firewall")]
		[DefaultValue(0)]
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.w;
			}
			set
			{
				PropertyManagerInternal.w = value;
				SetValue("Firewall Port", value);
			}
		}
		
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.o;
			}
			set
			{
				PropertyManagerInternal.o = value;
				SetValue("Firewall Server", value);
			}
		}
		
		[Category("Firewall")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DefaultValue("NONE")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof (SAPGatewayConnectionStringBuilderConverter))]
		public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
			set
			{
				PropertyManagerInternal.Y = value;
				SetValue("Firewall Type", value);
			}
		}
		
		[Category("Firewall")]
		[DefaultValue("")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.B;
			}
			set
			{
				PropertyManagerInternal.B = value;
				SetValue("Firewall User", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DisplayName("Include Dual Table")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.e;
			}
			set
			{
				PropertyManagerInternal.e = value;
				SetValue("Include Dual Table", value);
			}
		}
		
		[Category("OAuth")]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		[DefaultValue("GETANDREFRESH")]
		[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[DisplayName("Initiate OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof (SAPGatewayConnectionStringBuilderConverter))]
		public string InitiateOAuth
		{
			get
			{
				return PropertyManagerInternal.A;
			}
			set
			{
				PropertyManagerInternal.A = value;
				SetValue("Initiate OAuth", value);
			}
		}
		
		[Category("")]
		[DefaultValue(255)]
		[Description("The maximum length of a primary key column.")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.m;
			}
			set
			{
				PropertyManagerInternal.m = value;
				SetValue("Limit Key Size", value);
			}
		}
		
		[Category("Schema")]
		[DefaultValue("%APPDATA%\\EvdeFen\\SAPGateway Data Provider\\Schema")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[DisplayName("Location")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string Location
		{
			get
			{
				return PropertyManagerInternal.g;
			}
			set
			{
				PropertyManagerInternal.g = value;
				SetValue("Location", value);
			}
		}
		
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
				return PropertyManagerInternal.k;
			}
			set
			{
				PropertyManagerInternal.k = value;
				SetValue("Logfile", value);
			}
		}
		
		[Category("Logging")]
		[DefaultValue("")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[DisplayName("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.D;
			}
			set
			{
				PropertyManagerInternal.D = value;
				SetValue("Log Modules", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[DisplayName("Map Bigint To Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.mr;
			}
			set
			{
				PropertyManagerInternal.mr = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DisplayName("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.j;
			}
			set
			{
				PropertyManagerInternal.j = value;
				SetValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// Although its default looks numeric, this property is a string, so the text passes
		/// through unparsed. Any conversion is left to the manager member it writes.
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
				return PropertyManagerInternal.n;
			}
			set
			{
				PropertyManagerInternal.n = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		
		[Category("")]
		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.N;
			}
			set
			{
				PropertyManagerInternal.N = value;
				SetValue("Map To WVarchar", value);
			}
		}
		
		[Category("")]
		[DefaultValue(16000)]
		[Description("The maximum column size.")]
		[DisplayName("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.mu;
			}
			set
			{
				PropertyManagerInternal.mu = value;
				SetValue("Maximum Column Size", value);
			}
		}
		
		[Category("Logging")]
		[DefaultValue(-1)]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[DisplayName("Max Log File Count")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.na;
			}
			set
			{
				PropertyManagerInternal.na = value;
				SetValue("Max Log File Count", value);
			}
		}
		
		/// <summary>
		/// A size string such as "100MB" is kept as text. Its normalized key for
		/// UserInputProperties is "maxlogfilesize".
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
				return PropertyManagerInternal.t;
			}
			set
			{
				PropertyManagerInternal.t = value;
				SetValue("Max Log File Size", value);
			}
		}
		
		[Category("")]
		[DefaultValue(-1)]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DisplayName("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.ne;
			}
			set
			{
				PropertyManagerInternal.ne = value;
				SetValue("Max Rows", value);
			}
		}
		
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("Specify the service namespace you want to retrieve data from. This is required if the service is not specified in the URL.")]
		[DisplayName("Namespace")]
		[RefreshProperties(RefreshProperties.All)]
		public string Namespace
		{
			get
			{
				return PropertyManagerInternal.f;
			}
			set
			{
				PropertyManagerInternal.f = value;
				SetValue("Namespace", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[DisplayName("OAuth Access Token")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessToken
		{
			get
			{
				return PropertyManagerInternal.I;
			}
			set
			{
				PropertyManagerInternal.I = value;
				SetValue("OAuth Access Token", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The URL to retrieve the OAuth access token from.")]
		[DisplayName("OAuth Access Token URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessTokenURL
		{
			get
			{
				return PropertyManagerInternal.Z;
			}
			set
			{
				PropertyManagerInternal.Z = value;
				SetValue("OAuth Access Token URL", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[DisplayName("OAuth Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId
		{
			get
			{
				return PropertyManagerInternal.Su;
			}
			set
			{
				PropertyManagerInternal.Su = value;
				SetValue("OAuth Client Id", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret
		{
			get
			{
				return PropertyManagerInternal.SS;
			}
			set
			{
				PropertyManagerInternal.SS = value;
				SetValue("OAuth Client Secret", value);
			}
		}
		
		/// <summary>
		/// Copying into a local before returning behaves the same as the direct return used by the
		/// other getters.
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
				var value = PropertyManagerInternal.SH;
				return value;
			}
			set
			{
				PropertyManagerInternal.SH = value;
				SetValue("OAuth Expires In", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Gets and refreshes the currently-active OAuth Access Token.")]
		[DisplayName("OAuth Refresh Token")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthRefreshToken
		{
			get
			{
				return PropertyManagerInternal.SW;
			}
			set
			{
				PropertyManagerInternal.SW = value;
				SetValue("OAuth Refresh Token", value);
			}
		}
		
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
				return PropertyManagerInternal.SJ;
			}
			set
			{
				PropertyManagerInternal.SJ = value;
				SetValue("OAuth Settings Location", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[DisplayName("OAuth Token Timestamp")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthTokenTimestamp
		{
			get
			{
				return PropertyManagerInternal.SL;
			}
			set
			{
				PropertyManagerInternal.SL = value;
				SetValue("OAuth Token Timestamp", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[DisplayName("OAuth Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthVerifier
		{
			get
			{
				return PropertyManagerInternal.SC;
			}
			set
			{
				PropertyManagerInternal.SC = value;
				SetValue("OAuth Verifier", value);
			}
		}
		
		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Get the data from the specified cache database instead of live SAP Gateway data.")]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.nm;
			}
			set
			{
				PropertyManagerInternal.nm = value;
				SetValue("Offline", value);
			}
		}
		
		/// <summary>
		/// The semicolon-separated text is stored whole. Entries inside it are not registered as
		/// separate keywords, so the indexer cannot reach them one by one.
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
				return PropertyManagerInternal.SX;
			}
			set
			{
				PropertyManagerInternal.SX = value;
				SetValue("Other", value);
			}
		}
		
		[Category("")]
		[DefaultValue(5000)]
		[Description("Specifies the maximum number of results to return from SAP Gateway, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[DisplayName("Pagesize")]
		[RefreshProperties(RefreshProperties.All)]
		public int Pagesize
		{
			get
			{
				return PropertyManagerInternal.nr;
			}
			set
			{
				PropertyManagerInternal.nr = value;
				SetValue("Pagesize", value);
			}
		}
		
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("Specifies the password of the authenticating user account.")]
		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string Password
		{
			get
			{
				return PropertyManagerInternal.SV;
			}
			set
			{
				PropertyManagerInternal.SV = value;
				SetValue("Password", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.")]
		[DisplayName("PKCE Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		public string PKCEVerifier
		{
			get
			{
				return PropertyManagerInternal.SM;
			}
			set
			{
				PropertyManagerInternal.SM = value;
				SetValue("PKCE Verifier", value);
			}
		}
		
		[Category("Proxy")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DefaultValue("BASIC")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[DisplayName("Proxy Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof (SAPGatewayConnectionStringBuilderConverter))]
		public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.SR;
			}
			set
			{
				PropertyManagerInternal.SR = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		[Category("Proxy")]
		[DefaultValue(true)]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.nz;
			}
			set
			{
				PropertyManagerInternal.nz = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DisplayName("Proxy Exceptions")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.SE;
			}
			set
			{
				PropertyManagerInternal.SE = value;
				SetValue("Proxy Exceptions", value);
			}
		}
		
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
				return PropertyManagerInternal.SQ;
			}
			set
			{
				PropertyManagerInternal.SQ = value;
				SetValue("Proxy Password", value);
			}
		}
		
		[Category("Proxy")]
		[DefaultValue(80)]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.r;
			}
			set
			{
				PropertyManagerInternal.r = value;
				SetValue("Proxy Port", value);
			}
		}
		
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.SP;
			}
			set
			{
				PropertyManagerInternal.SP = value;
				SetValue("Proxy Server", value);
			}
		}
		
		[Category("Proxy")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[DefaultValue("AUTO")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof (SAPGatewayConnectionStringBuilderConverter))]
		public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.So;
			}
			set
			{
				PropertyManagerInternal.So = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.SY;
			}
			set
			{
				PropertyManagerInternal.SY = value;
				SetValue("Proxy User", value);
			}
		}
		
		[Category("")]
		[DefaultValue("")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[DisplayName("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.SB;
			}
			set
			{
				PropertyManagerInternal.SB = value;
				SetValue("Pseudo Columns", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("Toggles read-only access to SAP Gateway from the provider.")]
		[DisplayName("Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly
		{
			get
			{
				return PropertyManagerInternal.oa;
			}
			set
			{
				PropertyManagerInternal.oa = value;
				SetValue("Readonly", value);
			}
		}
		
		/// <summary>
		/// Same local-copy getter shape as OAuthExpiresIn, with no extra processing of the value.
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
				var value = PropertyManagerInternal.SA;
				return value;
			}
			set
			{
				PropertyManagerInternal.SA = value;
				SetValue("RTK", value);
			}
		}
		
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The permission scopes in space separated values. This is required when authenticating via OAuth2.0 flow.")]
		[DisplayName("Scope")]
		[RefreshProperties(RefreshProperties.All)]
		public string Scope
		{
			get
			{
				return PropertyManagerInternal.Sg;
			}
			set
			{
				PropertyManagerInternal.Sg = value;
				SetValue("Scope", value);
			}
		}
		
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("Specify one or a comma-delimited list of services you want to retrieve data from. If the service is set in the URL, this property will be ignored. In case that the service is neither set in the URL nor via this property, the SAP Gateway's catalog service will be used to discover all the available services.")]
		[DisplayName("Service")]
		[RefreshProperties(RefreshProperties.All)]
		public string Service
		{
			get
			{
				return PropertyManagerInternal.Sk;
			}
			set
			{
				PropertyManagerInternal.Sk = value;
				SetValue("Service", value);
			}
		}
		
		/// <summary>
		/// MultilineStringEditor lets a property grid edit text that spans several lines, such as a
		/// certificate block; the result is still stored as one string.
		/// </summary>
		[Category("SSL")]
		[DefaultValue("")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DisplayName("SSL Server Cert")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.SD;
			}
			set
			{
				PropertyManagerInternal.SD = value;
				SetValue("SSL Server Cert", value);
			}
		}
		
		[Category("Schema")]
		[DefaultValue("")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.Sn;
			}
			set
			{
				PropertyManagerInternal.Sn = value;
				SetValue("Tables", value);
			}
		}
		
		[Category("")]
		[DefaultValue(60)]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.s;
			}
			set
			{
				PropertyManagerInternal.s = value;
				SetValue("Timeout", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.oc;
			}
			set
			{
				PropertyManagerInternal.oc = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("Set this to the URL your SAP Gateway environment or to the full URL of the OData service. Any additional properties must be added using the CustomUrlParams property.")]
		[DisplayName("URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string URL
		{
			get
			{
				return PropertyManagerInternal.St;
			}
			set
			{
				PropertyManagerInternal.St = value;
				SetValue("URL", value);
			}
		}
		
		[Category("Schema")]
		[DefaultValue(false)]
		[Description("Boolean determining whether or not to use SAP labels.")]
		[DisplayName("Use Display Names")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseDisplayNames
		{
			get
			{
				return PropertyManagerInternal.od;
			}
			set
			{
				PropertyManagerInternal.od = value;
				SetValue("Use Display Names", value);
			}
		}
		
		[Category("")]
		[DefaultValue(false)]
		[Description("A boolean indicating if dynamic stored procedures should be exposed.")]
		[DisplayName("Use Dynamic Stored Procedures")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseDynamicStoredProcedures
		{
			get
			{
				return PropertyManagerInternal.oh;
			}
			set
			{
				PropertyManagerInternal.oh = value;
				SetValue("Use Dynamic Stored Procedures", value);
			}
		}
		
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("Specifies the user ID of the authenticating SAP Gateway user account.")]
		[DisplayName("User")]
		[RefreshProperties(RefreshProperties.All)]
		public string User
		{
			get
			{
				return PropertyManagerInternal.Sf;
			}
			set
			{
				PropertyManagerInternal.Sf = value;
				SetValue("User", value);
			}
		}
		
		[Category("")]
		[DefaultValue("")]
		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[DisplayName("User Defined Views")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.SI;
			}
			set
			{
				PropertyManagerInternal.SI = value;
				SetValue("User Defined Views", value);
			}
		}
		
		/// <summary>
		/// The text is not checked against the 1 to 5 range described above; the value goes to the
		/// manager as given.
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
				return PropertyManagerInternal.SZ;
			}
			set
			{
				PropertyManagerInternal.SZ = value;
				SetValue("Verbosity", value);
			}
		}
		
		/// <summary>
		/// Like Tables and BrowsableSchemas, the comma-separated list is stored as one string and
		/// is not split here.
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
				return PropertyManagerInternal.Hu;
			}
			set
			{
				PropertyManagerInternal.Hu = value;
				SetValue("Views", value);
			}
		}
		
		/// <summary>
		/// Both directions normalize the keyword, so "Auth Scheme", "authscheme" and "AUTH SCHEME"
		/// reach the same entry. A listed extra keyword or a '_persist_' keyword that was never set
		/// reads as null instead of throwing. An unknown keyword throws ArgumentException in both
		/// directions.
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				if (TryGetValue(key, out value)) {
					return value;
				}
				throw InvalidKeyword(key);
			}
			set {
				if (!TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}
		
		/// <summary>
		/// Resets the manager state and drops both lazily built caches, so the next access
		/// recreates them empty. The base key/value store is cleared too.
		/// </summary>
		public override void Clear() {
			base.Clear();
			// Goes through PropertyManagerInternal, so if no manager exists yet, one is created
			// with J(null) just to have K called on it.
			PropertyManagerInternal.K();
			_undocumentedProperties = null;
			_userInputProperties = null;
			return;
		}
		
		/// <summary>
		/// Returns the manager's full keyword list, not the keys that currently have values; extra
		/// and '_persist_' keywords are not included. b is called only on the first read.
		/// </summary>
		public override ICollection Keys{
			get {
				if (_validKeyWords == null) {
					List<string> _tmpList = PropertyManagerInternal.b();
					_validKeyWords = new ReadOnlyCollection<string>(_tmpList.ToArray());
				}
				return _validKeyWords;
			}
		}
		
		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// The &amp;&amp; short-circuits. When the base store has no such key, the manager's
		/// removal is never called and the result is false. The result is true only when both
		/// stores report a removal.
		/// </summary>
		public override bool Remove(string key) {
			// The lookup key has its whitespace stripped and is lowercased, so "_Persist_ Foo"
			// removes the entry stored as "_persist_foo".
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// When E returns a non-empty name, that name replaces the caller's key for both the
			// base-store removal and the manager's removal; otherwise the key is used exactly as
			// the caller passed it.
			string displayName = PropertyManagerInternal.E(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if (base.Remove(key) && PropertyManagerInternal.p(key)) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The keyword goes to U as given, without the whitespace stripping and lowercasing that
		/// TryGetValue applies. Only when U is false does the base store decide, and
		/// UndocumentedProperties is never consulted.
		/// </summary>
		public override bool ContainsKey(string keyword) {
			if (PropertyManagerInternal.U(keyword)) {
				return true;
			}
			return base.ContainsKey(keyword);
		}
		
		/// <summary>
		/// Works out the platform name from the raw connection string before it is parsed. The
		/// default is "odbc". The keyword match is ordinal and case-sensitive, and it counts only
		/// when the keyword is followed directly by a space or '='. A keyword at the very end of
		/// the string falls back to the default. Example: "URL=x;EvdeFenApp=ado;User=u" yields
		/// "ado".
		/// </summary>
		private static string GetPlatform(string connString) {
			string _tmpPlat = "odbc";
			int _platIndex = connString.IndexOf ("EvdeFenApp");
			int _platLength = "EvdeFenApp".Length;
			// Worked case for "URL=x;EvdeFenApp=ado;User=u": the keyword starts at 6 and is 10
			// characters long, and the character at 16 is '=', so the test passes. The ';' is
			// found at 20, the slice is "EvdeFenApp=ado", '=' sits at 10 in it, and the result is
			// "ado".
			if (_platIndex > -1 && (_platIndex + _platLength) < connString.Length && (connString[_platIndex + _platLength] == ' ' || connString [_platIndex + _platLength] == '=')){
				// The search for ';' starts at the keyword, so semicolons in earlier pairs do not
				// cut it short. Without a later ';' the rest of the string is taken.
				int _colonIndex = connString.IndexOf (";", _platIndex);
				string _tmpProp = String.Empty;
				
				if (_colonIndex > -1) {
					_tmpProp = connString.Substring(_platIndex, _colonIndex - _platIndex);
				}else{
					_tmpProp = connString.Substring(_platIndex);
				}

				// Everything after the first '=' is kept as it is, with no trimming. "EvdeFenApp=
				// ado" yields " ado". "EvdeFenApp=;" leaves nothing after '=', so the result
				// stays "odbc".
				int _eqIndex = _tmpProp.IndexOf ("=");
				if (_eqIndex > -1 && _eqIndex + 1 < _tmpProp.Length) {
					_tmpPlat = _tmpProp.Substring (_eqIndex + 1);
				}
			}
			return _tmpPlat;
		}
		
		/// <summary>
		/// Returns the exception rather than throwing it, so callers write "throw
		/// InvalidKeyword(key)". The keyword in the message is the caller's original text, because
		/// TryGetValue and TrySetValue only change their own copies of it.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: \'{0}\'", keyword));
		}

		/// <summary>
		/// Callers pass a display name such as "Max Rows" from the typed setters, or the name E
		/// returns in TrySetValue. The base store receives text under that exact key, and a null
		/// value removes the key there. UserInputProperties.t receives the original object, not the
		/// text, under the stripped lowercase key, for example "maxrows".
		/// </summary>
		private void SetValue(string key, object value)
		{
			base[key] = value == null ? null : Convert.ToString(value);
			string normalKey = regex.Replace(key, string.Empty).ToLowerInvariant();
			UserInputProperties.t(normalKey, value);
		}
		
		/// <summary>
		/// The key is normalized locally, so "Proxy Port" is looked up as "proxyport". The manager
		/// is asked first, so a keyword it accepts is never answered from UndocumentedProperties.
		/// The base store is not read here at all.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			// Cleared first, so a false result always leaves value null, whatever M wrote into it.
			value = null;
			if (PropertyManagerInternal.M(key, out value))
			{
				return true;
			}
			else if(ProviderUndocumentedPropertyList.Contains(key))
			{
				if(UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else
				{
					value = null;
				}
				// A listed keyword reports true even with no stored value, which is what lets the
				// indexer return null for it instead of throwing.
				return true;
			}
			else if(key.StartsWith("_persist_"))
			{
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Created on first access. Because Clear sets the field back to null, a reference taken
		/// before Clear still holds the old entries and is no longer the dictionary this builder
		/// uses. The dictionary compares keys case-sensitively, which is why every caller
		/// lowercases first.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if (_undocumentedProperties == null)
				{
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}
		
		/// <summary>
		/// Same on-demand pattern; in this class, SetValue is the only place that writes to it.
		/// </summary>
		internal EntityProperties UserInputProperties {
			get {
				if (_userInputProperties == null)
				{
					_userInputProperties = new EntityProperties();
				}
				return _userInputProperties;
			}
		}
		
		/// <summary>
		/// Built on first use from the static default list. Membership tests against it are linear
		/// scans over the list.
		/// </summary>
		List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null)
				{
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}
		
		/// <summary>
		/// Returns a new list on each call. Entries are lowercase with no whitespace, so they
		/// compare equal to keywords after the regex and ToLowerInvariant. "serialization.format"
		/// keeps its dot because only whitespace is removed.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			return new List<string>(new string[] { "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sourceauthenticationheaders", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" });
		}
		
		/// <summary>
		/// The manager's p gets the first chance at the normalized key. When it returns true, E
		/// supplies the name passed to SetValue; an empty name makes the method return false, and
		/// the indexer then throws.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (PropertyManagerInternal.p(key, value))
			{
				string normalKey = PropertyManagerInternal.E(key);
				if (string.IsNullOrEmpty(normalKey))
				{
					return false;
				}
				SetValue(normalKey, value);
				return true;
			}
			else if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				// Convert.ToString turns a null object into an empty string, so assigning null
				// here stores "" instead of removing the entry. Either branch ends with the key
				// mapped to the new text, and values read back later are strings: a bool set here
				// reads back as "True".
				if(UndocumentedProperties.ContainsKey(key))
				{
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
		/// Shared by every normalization step. Runs of whitespace are removed entirely, so "Cache
		/// Tolerance" and "Cache  Tolerance" both become "cachetolerance" after lowercasing.
		/// </summary>
		private static Regex regex = new Regex("\\s+");
	}
}
