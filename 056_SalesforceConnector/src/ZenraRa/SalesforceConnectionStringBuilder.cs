/*
 * Keeps the settings of a Salesforce connection as typed properties on top of the
 * DbConnectionStringBuilder key/value dictionary, and turns them into connection-string text and
 * back. Each property setter writes its private backing field and then passes the same value to
 * SetValue under a key equal to its DisplayName text, while each getter reads only the backing
 * field. The ConnectionString getter walks the dictionary keys, lowercases them, and adds the
 * provider's extra name/value pairs before EvdeFenConnectionStringBuilder produces the text. The
 * setter runs incoming text through EvdeFenConnectionStringParser and rebuilds it before the base
 * class parses it. The attributes on each property are design-time metadata for property grids:
 * category, label, description, default, editor and allowed values.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Security.Cryptography;
using SalesforceConnector;

namespace ZenraRa
{
	/// <summary>
	/// Provides a simple way to create and manage the contents of connection strings.
	/// </summary>
	[TypeConverter(typeof(SalesforceConnectionStringBuilderPropertySorter))]
	[DefaultProperty(nameof(SalesforceConnectionStringBuilder.AuthScheme))]
	public partial class SalesforceConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Backing fields for the public properties below, one per property. Getters return these
		/// directly. Value types start at false or 0 and strings at null until something assigns
		/// them, because a DefaultValue attribute is only metadata and never writes a field.
		/// </summary>
		private bool _AllOrNone;
		private string _APIVersion;
		private bool _ArchiveMode;
		private string _AuthScheme;
		private bool _AutoCache;
		private string _BrowsableSchemas;
		private string _BulkAPIConcurrencyMode;
		private int _BulkPageSize;
		private string _BulkPollingInterval;
		private string _BulkQueryTimeout;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private int _CacheTolerance;
		private string _CallbackURL;
		private bool _ContinueOnAlterException;
		private string _CredentialsLocation;
		private bool _ExposeConceptualEntities;
		private string _FilterScope;
		private string _FirewallPassword;
		private int _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private string _IncludeMetadataDescription;
		private string _InitiateOAuth;
		private string _Location;
		private string _Logfile;
		private string _LoginURL;
		private string _LogModules;
		private int _MaximumColumnSize;
		private int _MaxLogFileCount;
		private string _MaxLogFileSize;
		private int _MaxRows;
		private string _OAuthAccessToken;
		private string _OAuthAccessTokenURL;
		private string _OAuthAuthorizationURL;
		private string _OAuthClientId;
		private string _OAuthClientSecret;
		private string _OAuthExpiresIn;
		private string _OAuthGrantType;
		private string _OAuthJWTCert;
		private string _OAuthJWTCertPassword;
		private string _OAuthJWTCertSubject;
		private string _OAuthJWTCertType;
		private string _OAuthJWTIssuer;
		private string _OAuthJWTSubject;
		private string _OAuthRefreshToken;
		private string _OAuthServerURL;
		private string _OAuthSettingsLocation;
		private string _OAuthTokenTimestamp;
		private string _OAuthVerifier;
		private bool _Offline;
		private string _Other;
		private string _Password;
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyExceptions;
		private string _ProxyPassword;
		private int _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;
		private string _PseudoColumns;
		private bool _QueryPassthrough;
		private bool _Readonly;
		private bool _ReplaceInvalidUTF8Chars;
		private string _RTK;
		private string _SecurityToken;
		private bool _ServerSideAggregation;
		private string _SessionTimeout;
		private bool _SkipFormulaFields;
		private bool _SortColumns;
		private string _SSLServerCert;
		private string _SSOExchangeUrl;
		private string _SSOLoginURL;
		private string _SSOProperties;
		private string _Tables;
		private int _Timeout;
		private bool _UseBulkAPI;
		private bool _UseDisplayNames;
		private string _User;
		private string _UserDefinedViews;
		private bool _UseSandbox;
		private bool _UseToolingAPI;
		private string _Verbosity;
		private string _Views;
		private bool _WaitForBulkResults;

		/// <summary>
		/// Extra name/value pairs that the ConnectionString getter adds after the documented keys.
		/// They are emitted only for names in the provider list that also have an entry here.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Chains to the string constructor with an empty string, which takes the else branch of
		/// the ConnectionString setter and leaves the builder with no keys.
		/// </summary>
		public SalesforceConnectionStringBuilder() : this("")
		{
		}

		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Ordinal, case-insensitive comparer, so any key comparison that uses it treats "Auth
		/// Scheme" and "auth scheme" as equal, whatever the current culture.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		public SalesforceConnectionStringBuilder(string connString)
		{			
			// Clear runs before the assignment so the builder starts from an empty dictionary. The
			// text then goes through this class's ConnectionString setter, because the property is
			// named through this type.
			Clear();
			ConnectionString = connString;
		}

		/// <summary>
		/// Declared without override, so it hides the base member rather than replacing it. Code
		/// that holds the object as a DbConnectionStringBuilder reaches the base ConnectionString
		/// and skips the lowercasing and EvdeFen handling below.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// Rebuilds the text on every read from the current dictionary contents. Nothing is
				// cached, so reading this after a setter call already includes that change.
				EvdeFenConnectionStringBuilder ccb = new EvdeFenConnectionStringBuilder();
				foreach (string k in Keys)
				{
					// Keys are emitted in lower case, so a key "Auth Scheme" is written out as
					// "auth scheme". The lowercased form is also used for the ShouldSerialize,
					// TryGetValue and indexer calls that follow.
					string keyLiteral = k.ToLowerInvariant();
					// A key is written only when ShouldSerialize accepts it and TryGetValue finds
					// it. A key that fails either test is left out of the text entirely rather
					// than written with an empty value.
					if (ShouldSerialize(keyLiteral) && TryGetValue(keyLiteral, out object val))
					{
						// A null value is passed on as null rather than as an empty string. Other
						// values are formatted with the invariant culture, so a bool becomes
						// "True" or "False" and an int such as -1 comes out as "-1" whatever the
						// machine culture.
						ccb.Add(keyLiteral, this[keyLiteral] == null ? null : Convert.ToString(this[keyLiteral], CultureInfo.InvariantCulture));
					}
				}
				// Extra pairs follow the documented keys in the order of the provider list. Their
				// names are lowercased the same way, so the emitted names match the style of the
				// first loop.
				foreach (var key in ProviderUndocumentedPropertyList)
				{
					var keyLiteral = key.ToLowerInvariant();
					// The lookup uses the lowercased name, so a list entry only produces output
					// when the dictionary holds that exact lowercased key.
					if (UndocumentedProperties.ContainsKey(keyLiteral))
					{
						ccb.Add(keyLiteral, UndocumentedProperties[keyLiteral]);
					}
				}
				// The final text and its quoting and separators come from
				// EvdeFenConnectionStringBuilder, not from the base class.
				return ccb.ToString();
			}
			set
			{
				// Null and empty input skip parsing and go to the base setter in the else branch.
				if (!string.IsNullOrEmpty(value))
				{
					// The parser returns one attribute/value pair per ReadNext call and null when
					// the input is used up. Each pair is copied into a fresh builder, so the text
					// the base class sees is the rebuilt form, not the caller's raw string.
					EvdeFenConnectionStringParser parser = new EvdeFenConnectionStringParser(value);
					EvdeFenConnectionStringBuilder ccb = new EvdeFenConnectionStringBuilder();
					CCBAttribute attr;
					while ((attr = parser.ReadNext()) != null)
					{
						ccb.Add(attr.Attribute, attr.Value);
					}
					// Assigning the base ConnectionString replaces the whole dictionary with the
					// parsed keys. Keys present before this call and absent from the new text are
					// dropped.
					base.ConnectionString = ccb.ToString();
				}
				else
				{
					// Setting the base ConnectionString to null or an empty string empties the
					// builder, which the parameterless constructor depends on.
					base.ConnectionString = value;
				}
			}
		}

		/// <summary>
		/// The empty Category puts this property and the other Category("") properties together in
		/// one unnamed group in a property grid. RefreshProperties.All makes the grid query every
		/// property again after a change.
		/// </summary>
		[DefaultValue(false)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.")]
		[DisplayName("All Or None")]
		public bool AllOrNone
		{
			get { bool value = _AllOrNone; return value; }
			// Field first, then SetValue with the DisplayName text as the key. If the DisplayName
			// is renamed without changing this string, the label and the stored key no longer
			// match. The getter shows only values written to the field.
			set { _AllOrNone = value; SetValue("All Or None", value); }
		}

		/// <summary>
		/// Kept as a string, for example "56.0", so it is passed on exactly as typed with no
		/// numeric formatting or rounding.
		/// </summary>
		[Category("Connection")]
		[DisplayName("API Version")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("56.0")]
		[Description("The version of the Salesforce API used.")]
		public string APIVersion
		{
			get { string value = _APIVersion; return value; }
			set { _APIVersion = value; SetValue("API Version", value); }
		}

		[DisplayName("Archive Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Boolean indicating whether to include deleted and archived records with a standard SELECT query.")]
		[DefaultValue(false)]
		public bool ArchiveMode
		{
			get { bool value = _ArchiveMode; return value; }
			set { _ArchiveMode = value; SetValue("Archive Mode", value); }
		}

		/// <summary>
		/// The allowed values are one comma-separated string handed to the converter. This setter
		/// stores any text it is given without checking it against that list. The class-level
		/// DefaultProperty makes this the property a grid selects first.
		/// </summary>
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("Auto,Basic,OAuth,OAuthPassword,OAuthJWT,OneLogin,PingFederate,OKTA,ADFS,AzureAD")]
		[Description("The type of authentication to use when connecting to Salesforce.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("Auto")]
		[Category("Authentication")]
		[DisplayName("Auth Scheme")]
		public string AuthScheme
		{
			get { string value = _AuthScheme; return value; }
			set { _AuthScheme = value; SetValue("Auth Scheme", value); }
		}

		/// <summary>
		/// Takes effect together with either CacheLocation or the CacheConnection/CacheProvider
		/// pair described below. This setter writes only its own key and does not check those other
		/// properties.
		/// </summary>
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[DefaultValue(false)]
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache
		{
			get { bool value = _AutoCache; return value; }
			set { _AutoCache = value; SetValue("Auto Cache", value); }
		}

		/// <summary>
		/// Several schema names are held as one comma-separated string, as in the example in the
		/// description. The value is stored as a whole and not split here.
		/// </summary>
		[DisplayName("Browsable Schemas")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[Category("Schema")]
		public string BrowsableSchemas
		{
			get { string value = _BrowsableSchemas; return value; }
			set { _BrowsableSchemas = value; SetValue("Browsable Schemas", value); }
		}

		[DisplayName("Bulk API Concurrency Mode")]
		[CandidateValue("Serial,Parallel")]
		[Category("BulkAPI")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("Serial")]
		[Description("The concurrency mode for processing bulk rows with BULK API v1.")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		public string BulkAPIConcurrencyMode
		{
			get { string value = _BulkAPIConcurrencyMode; return value; }
			set { _BulkAPIConcurrencyMode = value; SetValue("Bulk API Concurrency Mode", value); }
		}

		/// <summary>
		/// An int, unlike the string-typed bulk timing settings next to it. The default of 2000 is
		/// grid metadata, so the field stays 0 until something assigns it.
		/// </summary>
		[Description("The number of records to retrieve before returning results to the user when UseBulkAPI=true.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("BulkAPI")]
		[DefaultValue(2000)]
		[DisplayName("Bulk Page Size")]
		public int BulkPageSize
		{
			get { int value = _BulkPageSize; return value; }
			set { _BulkPageSize = value; SetValue("Bulk Page Size", value); }
		}

		/// <summary>
		/// Milliseconds held as text, for example "500", so whatever reads it must parse it. A
		/// non-numeric value is accepted and stored by this setter.
		/// </summary>
		[Category("BulkAPI")]
		[DisplayName("Bulk Polling Interval")]
		[DefaultValue("500")]
		[Description("The time interval in milliseconds between requests that check the availability of the bulk query response. The default value is 500 ms.")]
		[RefreshProperties(RefreshProperties.All)]
		public string BulkPollingInterval
		{
			get { string value = _BulkPollingInterval; return value; }
			set { _BulkPollingInterval = value; SetValue("Bulk Polling Interval", value); }
		}

		/// <summary>
		/// Minutes held as text, so "25" means twenty-five minutes. Like the polling interval, it
		/// is stored without any numeric check.
		/// </summary>
		[DefaultValue("25")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("BulkAPI")]
		[Description("The timeout in minutes for which the provider will wait for a bulk query response. The default value is 25 minutes.")]
		[DisplayName("Bulk Query Timeout")]
		public string BulkQueryTimeout
		{
			get { string value = _BulkQueryTimeout; return value; }
			set { _BulkQueryTimeout = value; SetValue("Bulk Query Timeout", value); }
		}

		[DisplayName("Cache Connection")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[Category("Caching")]
		public string CacheConnection
		{
			get { string value = _CacheConnection; return value; }
			set { _CacheConnection = value; SetValue("Cache Connection", value); }
		}

		/// <summary>
		/// The default path contains an unexpanded %APPDATA% variable. The Editor attribute gives a
		/// grid a folder picker, but the string is stored exactly as given.
		/// </summary>
		[Description("Specifies the path to the cache when caching to a file.")]
		[Category("Caching")]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\Salesforce Data Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Location")]
		public string CacheLocation
		{
			get { string value = _CacheLocation; return value; }
			set { _CacheLocation = value; SetValue("Cache Location", value); }
		}

		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property determines whether or not to cache the table metadata to a file store.")]
		[Category("Caching")]
		[DefaultValue(false)]
		public bool CacheMetadata
		{
			get { bool value = _CacheMetadata; return value; }
			set { _CacheMetadata = value; SetValue("Cache Metadata", value); }
		}

		[Category("Caching")]
		[DisplayName("Cache Provider")]
		[Description("The name of the provider to be used to cache data.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheProvider
		{
			get { string value = _CacheProvider; return value; }
			set { _CacheProvider = value; SetValue("Cache Provider", value); }
		}

		/// <summary>
		/// Seconds as an int, so the default 600 is ten minutes of allowed staleness when AutoCache
		/// is on.
		/// </summary>
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[DisplayName("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(600)]
		[Category("Caching")]
		public int CacheTolerance
		{
			get { int value = _CacheTolerance; return value; }
			set { _CacheTolerance = value; SetValue("Cache Tolerance", value); }
		}

		/// <summary>
		/// The default points at a local loopback port. The description requires this value to
		/// match the callback URL in the app settings character for character.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("http://localhost:33333")]
		[DisplayName("Callback URL")]
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[Category("OAuth")]
		public string CallbackURL
		{
			get { string value = _CallbackURL; return value; }
			set { _CallbackURL = value; SetValue("Callback URL", value); }
		}

		[Description("Whether you want to continue after a ALTER statement has failed.")]
		[Category("")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Continue On Alter Exception")]
		public bool ContinueOnAlterException
		{
			get { bool value = _ContinueOnAlterException; return value; }
			set { _ContinueOnAlterException = value; SetValue("Continue On Alter Exception", value); }
		}

		/// <summary>
		/// Like CacheLocation, the default path keeps %APPDATA% unexpanded. The Editor attribute
		/// gives a grid a file picker here instead of a folder picker.
		/// </summary>
		[Category("Authentication")]
		[DisplayName("Credentials Location")]
		[DefaultValue("%APPDATA%\\EvdeFen\\Salesforce Data Provider\\CredentialsFile.txt")]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The location of the settings file where token retrieved with OKTA MFA is saved.")]
		public string CredentialsLocation
		{
			get { string value = _CredentialsLocation; return value; }
			set { _CredentialsLocation = value; SetValue("Credentials Location", value); }
		}

		[DisplayName("Expose Conceptual Entities")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Boolean determining if the Salesforce record types / conceptual entities should be exposed as tables.")]
		public bool ExposeConceptualEntities
		{
			get { bool value = _ExposeConceptualEntities; return value; }
			set { _ExposeConceptualEntities = value; SetValue("Expose Conceptual Entities", value); }
		}

		/// <summary>
		/// The setter accepts any text, and the candidate list only supplies grid choices through
		/// the converter. The default "None" is one of the listed entries.
		/// </summary>
		[CandidateValue("None,Delegated,Everything,Mine,MineAndMyGroups,My_Territory,My_Team_Territory,Team")]
		[DisplayName("Filter Scope")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Optional scope to limit the records returned from queries.")]
		[DefaultValue("None")]
		public string FilterScope
		{
			get { string value = _FilterScope; return value; }
			set { _FilterScope = value; SetValue("Filter Scope", value); }
		}

		/// <summary>
		/// PasswordPropertyText(true) makes a property grid mask this value as it is typed. The
		/// value itself is still written into the dictionary and is emitted with the rest of the
		/// connection string.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[Category("Firewall")]
		[PasswordPropertyText(true)]
		[DisplayName("Firewall Password")]
		public string FirewallPassword
		{
			get { string value = _FirewallPassword; return value; }
			set { _FirewallPassword = value; SetValue("Firewall Password", value); }
		}

		/// <summary>
		/// Zero is both the DefaultValue metadata and what an int field holds before any
		/// assignment, so an unset port and an explicit 0 look the same here.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		[DisplayName("Firewall Port")]
		[Description("The TCP port for a proxy-based firewall.")]
		[Category("Firewall")]
		public int FirewallPort
		{
			get { int value = _FirewallPort; return value; }
			set { _FirewallPort = value; SetValue("Firewall Port", value); }
		}

		[Category("Firewall")]
		[DefaultValue("")]
		[Description("The name or IP address of a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Server")]
		public string FirewallServer
		{
			get { string value = _FirewallServer; return value; }
			set { _FirewallServer = value; SetValue("Firewall Server", value); }
		}

		/// <summary>
		/// The listed values are upper-case, but this setter compares nothing, so a value with
		/// other casing is stored exactly as typed.
		/// </summary>
		[DefaultValue("NONE")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[Description("The protocol used by a proxy-based firewall.")]
		[DisplayName("Firewall Type")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[Category("Firewall")]
		public string FirewallType
		{
			get { string value = _FirewallType; return value; }
			set { _FirewallType = value; SetValue("Firewall Type", value); }
		}

		[Description("The user name to use to authenticate with a proxy-based firewall.")]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser
		{
			get { string value = _FirewallUser; return value; }
			set { _FirewallUser = value; SetValue("Firewall User", value); }
		}

		/// <summary>
		/// The listed values decide what the description says the provider fetches: NONE, column
		/// descriptions, table descriptions, or both.
		/// </summary>
		[CandidateValue("NONE,Columns,Tables,TablesAndColumns")]
		[Category("")]
		[DefaultValue("NONE")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[DisplayName("Include Metadata Description")]
		[Description("Set this property to a value other than NONE if you want to retrieve the descriptions for columns, tables or both of them from the Metadata API.")]
		[RefreshProperties(RefreshProperties.All)]
		public string IncludeMetadataDescription
		{
			get { string value = _IncludeMetadataDescription; return value; }
			set { _IncludeMetadataDescription = value; SetValue("Include Metadata Description", value); }
		}

		/// <summary>
		/// Offers three modes through the converter's candidate list. The setter stores the chosen
		/// text unchanged alongside the other OAuth keys.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("OFF,GETANDREFRESH,REFRESH")]
		[Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[DisplayName("Initiate OAuth")]
		[DefaultValue("OFF")]
		[Category("OAuth")]
		public string InitiateOAuth
		{
			get { string value = _InitiateOAuth; return value; }
			set { _InitiateOAuth = value; SetValue("Initiate OAuth", value); }
		}

		/// <summary>
		/// The schema folder default follows the same unexpanded %APPDATA% pattern as the cache
		/// path, with a folder picker in the grid.
		/// </summary>
		[Category("Schema")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\Salesforce Data Provider\\Schema")]
		public string Location
		{
			get { string value = _Location; return value; }
			set { _Location = value; SetValue("Location", value); }
		}

		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Description("A filepath which designates the name and location of the log file.")]
		[Category("Logging")]
		public string Logfile
		{
			get { string value = _Logfile; return value; }
			set { _Logfile = value; SetValue("Logfile", value); }
		}

	    [Category("Connection")]
		[DisplayName("Login URL")]
		[Description("URL to the Salesforce server used for logging in.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string LoginURL
		{
			get { string value = _LoginURL; return value; }
			set { _LoginURL = value; SetValue("Login URL", value); }
		}

		[DisplayName("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		[Description("Core modules to be included in the log file.")]
		public string LogModules
		{
			get { string value = _LogModules; return value; }
			set { _LogModules = value; SetValue("Log Modules", value); }
		}

		[Category("")]
		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(16000)]
		public int MaximumColumnSize
		{
			get { int value = _MaximumColumnSize; return value; }
			set { _MaximumColumnSize = value; SetValue("Maximum Column Size", value); }
		}

		/// <summary>
		/// The default -1 is only DefaultValue metadata. The backing field is 0 until it is
		/// assigned.
		/// </summary>
		[DisplayName("Max Log File Count")]
		[DefaultValue(-1)]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A string specifying the maximum file count of log files.")]
		public int MaxLogFileCount
		{
			get { int value = _MaxLogFileCount; return value; }
			set { _MaxLogFileCount = value; SetValue("Max Log File Count", value); }
		}

		/// <summary>
		/// The size is held as text that can carry a unit, such as "100MB" or "10 MB", so nothing
		/// here converts it to a byte count.
		/// </summary>
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("100MB")]
		[Category("Logging")]
		[Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
		public string MaxLogFileSize
		{
			get { string value = _MaxLogFileSize; return value; }
			set { _MaxLogFileSize = value; SetValue("Max Log File Size", value); }
		}

		[DisplayName("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
		[DefaultValue(-1)]
		public int MaxRows
		{
			// The same pattern as MaxLogFileCount: the DefaultValue of -1 is not written to the
			// field, which starts at 0.
			get { int value = _MaxRows; return value; }
			set { _MaxRows = value; SetValue("Max Rows", value); }
		}

		/// <summary>
		/// The token is an ordinary string with no masking attribute, so a grid shows it as plain
		/// text. It is emitted with every other key in ConnectionString.
		/// </summary>
		[DisplayName("OAuth Access Token")]
		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The access token for connecting using OAuth.")]
		public string OAuthAccessToken
		{
			get { string value = _OAuthAccessToken; return value; }
			set { _OAuthAccessToken = value; SetValue("OAuth Access Token", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("OAuth Access Token URL")]
		[Description("The URL to retrieve the OAuth access token from.")]
		[Category("OAuth")]
		public string OAuthAccessTokenURL
		{
			get { string value = _OAuthAccessTokenURL; return value; }
			set { _OAuthAccessTokenURL = value; SetValue("OAuth Access Token URL", value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The authorization URL for the OAuth service.")]
		[DisplayName("OAuth Authorization URL")]
		[Category("OAuth")]
		public string OAuthAuthorizationURL
		{
			get { string value = _OAuthAuthorizationURL; return value; }
			set { _OAuthAuthorizationURL = value; SetValue("OAuth Authorization URL", value); }
		}

		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Client Id")]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientId
		{
			get { string value = _OAuthClientId; return value; }
			set { _OAuthClientId = value; SetValue("OAuth Client Id", value); }
		}

		[DefaultValue("")]
		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientSecret
		{
			get { string value = _OAuthClientSecret; return value; }
			set { _OAuthClientSecret = value; SetValue("OAuth Client Secret", value); }
		}

		/// <summary>
		/// Seconds held as text, so a lifetime such as "3600" reaches the dictionary as the string
		/// "3600" with no parsing.
		/// </summary>
		[DisplayName("OAuth Expires In")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The lifetime in seconds of the OAuth AccessToken.")]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthExpiresIn
		{
			get { string value = _OAuthExpiresIn; return value; }
			set { _OAuthExpiresIn = value; SetValue("OAuth Expires In", value); }
		}

		/// <summary>
		/// Two grant types are offered through the converter. Like every setter in this class, it
		/// updates the field and then the SetValue key "OAuth Grant Type", in that order.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("CODE,PASSWORD")]
		[DisplayName("OAuth Grant Type")]
		[DefaultValue("CODE")]
		[Category("OAuth")]
		[Description("The grant type for the OAuth flow.")]
		public string OAuthGrantType
		{
			get { string value = _OAuthGrantType; return value; }
			set { _OAuthGrantType = value; SetValue("OAuth Grant Type", value); }
		}
	}
}
