/*
 * Keeps a connection string in three places at once: the base DbConnectionStringBuilder
 * dictionary, a settings object made by ConnectionSettingsBase.CreateSettings, and a dictionary of
 * hidden string-valued keys. Assigning ConnectionString picks a platform name from the raw text
 * and builds a fresh settings object for it. The text is then normalised through
 * ConnectionStringReader and ConnectionStringWriter and handed to the base parser, which feeds
 * each pair back through the indexer into TrySetValue. Keys are matched after whitespace is
 * stripped and the text lowercased, so "Auth Scheme", "authscheme" and "AUTH SCHEME" reach the
 * same setting. Reading ConnectionString walks the settings names and then the fixed hidden-key
 * list to rebuild the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;

using QueryRewriting;

namespace ZenraRa {
	/// <summary>
	/// Every public property follows one pattern: the getter returns a member of
	/// PropertyManagerInternal, and the setter assigns that member and then calls SetValue with the
	/// display name. The member is not the one whose name matches the property (AuthScheme uses
	/// ServerUrl, Password uses DateFormat), so check each pair in the code before moving a value.
	/// The TypeConverter attribute routes design-time conversion, including which properties a
	/// designer lists, to ServiceNowConnectionStringBuilderPropertySorter.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderPropertySorter))]
	[System.ComponentModel.DefaultProperty("AuthScheme")]
	public class ServiceNowConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Settings object behind every typed property. PropertyManagerInternal creates it lazily
		/// with a null platform, and each non-empty ConnectionString assignment replaces it, so
		/// values held only by the previous object are no longer visible.
		/// </summary>
		private ConnectionSettingsBase _platPropertyManager = null;
		/// <summary>
		/// Hidden keys accepted by TrySetValue, meaning names from the fixed list or names with the
		/// _persist_ prefix. They are stored lowercase without whitespace and always as strings.
		/// The field is null until first use, and Clear sets it back to null.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties = null;
		/// <summary>
		/// Receives every value passed through SetValue under its normalised name, keeping the
		/// object itself rather than its string form; Clear sets it back to null.
		/// </summary>
		private ProviderEventArgs _userInputProperties = null;
		/// <summary>
		/// Cached copy of the fixed hidden-key list, built on first use and never rebuilt
		/// afterwards.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList = null;

		/// <summary>
		/// Cached keyword list returned by Keys, taken from whichever settings object existed on
		/// first access; neither Clear nor a later ConnectionString assignment rebuilds it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Starts from an empty string, which takes the early-return path of the ConnectionString
		/// setter, so no settings object exists until a property or key is first touched.
		/// </summary>
		public ServiceNowConnectionStringBuilder()
		: this("") {
		}

		/// <summary>
		/// A null or empty argument behaves like the parameterless constructor. Any other text is
		/// parsed at once, and a key that TrySetValue rejects makes the indexer throw from inside
		/// this constructor.
		/// </summary>
		public ServiceNowConnectionStringBuilder(string connString) {
			ConnectionString = connString;
		}

		/// <summary>
		/// Browsable(false) keeps it out of a property grid. CreateSettings(null) is used when no
		/// connection string has chosen a platform yet, and the created object is reused until the
		/// ConnectionString setter replaces it.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		internal ConnectionSettingsBase PropertyManagerInternal
		{
			get 
			{
				if(_platPropertyManager == null) {
					_platPropertyManager = ConnectionSettingsBase.CreateSettings(null);
				}
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// Declared with new, so it hides the base property rather than overriding it: code holding
		/// this builder typed as DbConnectionStringBuilder reaches the base getter and setter, not
		/// these.
		/// </summary>
		public new string ConnectionString {
			get {
				ConnectionStringWriter connectionString = new ConnectionStringWriter();
				string key;
				// The candidates are the settings object's names from Keys, not the entries in the
				// base dictionary, so a name unknown to the settings object is never written by
				// this loop.
				foreach (string keyLoopVariable in Keys) {
					key = keyLoopVariable;
					// Names are lowercased before lookup and output, so the rebuilt string uses
					// lowercase keys whatever case they were entered in.
					string tmp = key.ToLowerInvariant();					
					object value;
					// A name is written only when the base dictionary holds an entry for it, which
					// happens once SetValue has stored one, and when TryGetValue can resolve it.
					if (ShouldSerialize(tmp) &&  TryGetValue(tmp, out value)) {
						// The indexer is read again for the value, which is converted with the
						// invariant culture so a number or bool gives the same text on any
						// machine; a null value is passed on as null.
						connectionString.Append(tmp, (this[tmp] == null) ? null : Convert.ToString(this[tmp], System.Globalization.CultureInfo.InvariantCulture));
					}
				}

				// Hidden keys follow, in the fixed list's order. Keys with the _persist_ prefix
				// are not in that list, so they are not written back even though TrySetValue
				// stored them.
				foreach (string kw in ProviderUndocumentedPropertyList) {
					key = kw;
					string keyLower = key.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(keyLower)) {
						connectionString.Append(keyLower, UndocumentedProperties[keyLower]);
					}
				}


				return connectionString.Build();

			}
			set {
				// Null or empty goes straight to the base setter without choosing a platform, so
				// no new settings object is created on this path.
				if (string.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
					return;
				}
				// The new settings object is created before any pair is parsed, so every pair that
				// follows is applied to it. The platform comes from the raw text:
				// "EvdeFenApp=xyz;User=a" gives settings for "xyz", while text without that key
				// gives "odbc".
				_platPropertyManager = ConnectionSettingsBase.CreateSettings(GetPlatform(value));
				// The reader yields pairs until it returns null, and the writer re-emits them, so
				// the base parser receives text in the writer's format rather than the caller's.
				ConnectionStringReader tempDictionary = new ConnectionStringReader(value);
				ConnectionStringPair keyPair;
				ConnectionStringWriter tempParameter = new ConnectionStringWriter();
				while ((keyPair = tempDictionary.ReadNext()) != null) {
					tempParameter.Append(keyPair.Key, keyPair.Value);
				}

				// The base setter parses this text and stores each pair through the overridden
				// indexer. Each key therefore goes through TrySetValue, and an unknown key raises
				// the ArgumentException built by InvalidKeyword.
				base.ConnectionString = tempParameter.Build();
			}
		}

		/// <summary>
		/// Held in the settings object's ServerUrl member. The converter offers the CandidateValue
		/// list in a designer, but the setter itself takes any string without checking it.
		/// </summary>
		[System.ComponentModel.Description("The authorization scheme to be used when server authorization is to be performed.")]
		[CandidateValue("Basic,OAuth,OAuthPassword,OKTA,ADFS,OneLogin,PingFederate")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.DefaultValue("Basic")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Auth Scheme")]
		public string AuthScheme {
			get {
				return this.PropertyManagerInternal.ServerUrl;
			}
			set {
				this.PropertyManagerInternal.ServerUrl = value;
				this.SetValue("Auth Scheme", value);
			}
		}
		/// <summary>
		/// Held in the UseSsl member. SetValue writes the bool to the base dictionary as "True" or
		/// "False".
		/// </summary>
		[System.ComponentModel.Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Auto Cache")]
		public bool AutoCache {
			get {
				return this.PropertyManagerInternal.UseSsl;
			}
			set {
				this.PropertyManagerInternal.UseSsl = value;
				this.SetValue("Auto Cache", value);
			}
		}
		/// <summary>
		/// Held in the TimeoutSeconds member. The int reaches the base dictionary as its
		/// Convert.ToString text, so 200 is stored as "200".
		/// </summary>
		[System.ComponentModel.Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Batch Size")]
		public int BatchSize {
			get {
				return this.PropertyManagerInternal.TimeoutSeconds;
			}
			set {
				this.PropertyManagerInternal.TimeoutSeconds = value;
				this.SetValue("Batch Size", value);
			}
		}
		/// <summary>
		/// Held in the UserName member. It is recorded under "Browsable Schemas", which normalises
		/// to "browsableschemas" for UserInputProperties.
		/// </summary>
		[System.ComponentModel.Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Browsable Schemas")]
		public string BrowsableSchemas {
			get {
				return this.PropertyManagerInternal.UserName;
			}
			set {
				this.PropertyManagerInternal.UserName = value;
				this.SetValue("Browsable Schemas", value);
			}
		}
		/// <summary>
		/// Held in the Password member. The nested connection string is stored as one value and is
		/// not parsed here.
		/// </summary>
		[System.ComponentModel.Description("The connection string for the specified cache database.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Connection")]
		public string CacheConnection {
			get {
				return this.PropertyManagerInternal.Password;
			}
			set {
				this.PropertyManagerInternal.Password = value;
				this.SetValue("Cache Connection", value);
			}
		}
		/// <summary>
		/// Held in the AuthToken member of the settings object.
		/// </summary>
		[System.ComponentModel.Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Driver")]
		public string CacheDriver {
			get {
				return this.PropertyManagerInternal.AuthToken;
			}
			set {
				this.PropertyManagerInternal.AuthToken = value;
				this.SetValue("Cache Driver", value);
			}
		}
		/// <summary>
		/// Held in the ClientId member. FolderSelector is only the designer editor; the setter does
		/// not check that the folder exists.
		/// </summary>
		[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
		[System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\ServiceNow Data Provider")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Location")]
		[System.ComponentModel.Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string CacheLocation {
			get {
				return this.PropertyManagerInternal.ClientId;
			}
			set {
				this.PropertyManagerInternal.ClientId = value;
				this.SetValue("Cache Location", value);
			}
		}
		/// <summary>
		/// Held in the UseProxy member.
		/// </summary>
		[System.ComponentModel.Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Metadata")]
		public bool CacheMetadata {
			get {
				return this.PropertyManagerInternal.UseProxy;
			}
			set {
				this.PropertyManagerInternal.UseProxy = value;
				this.SetValue("Cache Metadata", value);
			}
		}
		/// <summary>
		/// Held in the ProxyHost member.
		/// </summary>
		[System.ComponentModel.Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Provider")]
		public string CacheProvider {
			get {
				return this.PropertyManagerInternal.ProxyHost;
			}
			set {
				this.PropertyManagerInternal.ProxyHost = value;
				this.SetValue("Cache Provider", value);
			}
		}
		/// <summary>
		/// Held in the ProxyPort member. No range check is made, so a negative tolerance is stored
		/// as given.
		/// </summary>
		[System.ComponentModel.Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[System.ComponentModel.DefaultValue(600)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Tolerance")]
		public int CacheTolerance {
			get {
				return this.PropertyManagerInternal.ProxyPort;
			}
			set {
				this.PropertyManagerInternal.ProxyPort = value;
				this.SetValue("Cache Tolerance", value);
			}
		}
		/// <summary>
		/// Held in the ProxyUser member. The URL text is not parsed or validated here.
		/// </summary>
		[System.ComponentModel.Description("The URL users return to after authenticating to ServiceNow via OAuth.")]
		[System.ComponentModel.DefaultValue("http://localhost:33333")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Callback URL")]
		public string CallbackURL {
			get {
				return this.PropertyManagerInternal.ProxyUser;
			}
			set {
				this.PropertyManagerInternal.ProxyUser = value;
				this.SetValue("Callback URL", value);
			}
		}
		/// <summary>
		/// Held in the ProxyPassword member. FileSelector is the designer editor, and the path is
		/// stored exactly as typed.
		/// </summary>
		[System.ComponentModel.Description("The location of the settings file where MFA credentials are saved.")]
		[System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\ServiceNow Data Provider\\CredentialsFile.txt")]
		[System.ComponentModel.Category("SSO")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Credentials Location")]
		[System.ComponentModel.Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string CredentialsLocation {
			get {
				return this.PropertyManagerInternal.ProxyPassword;
			}
			set {
				this.PropertyManagerInternal.ProxyPassword = value;
				this.SetValue("Credentials Location", value);
			}
		}
		/// <summary>
		/// Held in the InstanceName member.
		/// </summary>
		[System.ComponentModel.Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Default Domain")]
		public string DefaultDomain {
			get {
				return this.PropertyManagerInternal.InstanceName;
			}
			set {
				this.PropertyManagerInternal.InstanceName = value;
				this.SetValue("Default Domain", value);
			}
		}
		/// <summary>
		/// Held in the ApiVersion member. The candidates and the "FALSE" default are plain strings,
		/// and the setter keeps whatever case the caller used.
		/// </summary>
		[System.ComponentModel.Description("Based on this value, the provider retrieves the display value or the actual value from the database.")]
		[CandidateValue("TRUE,FALSE,ALL")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.DefaultValue("FALSE")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Display Value")]
		public string DisplayValue {
			get {
				return this.PropertyManagerInternal.ApiVersion;
			}
			set {
				this.PropertyManagerInternal.ApiVersion = value;
				this.SetValue("Display Value", value);
			}
		}
		/// <summary>
		/// Held in the CallbackUrl member. The "{0}" in the default is kept as literal text and is
		/// not formatted by this class.
		/// </summary>
		[System.ComponentModel.Description("Pattern for displaying column names when DisplayValue property is set to ALL.")]
		[System.ComponentModel.DefaultValue("{0}_display_value")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Display Value Column Name")]
		public string DisplayValueColumnName {
			get {
				return this.PropertyManagerInternal.CallbackUrl;
			}
			set {
				this.PropertyManagerInternal.CallbackUrl = value;
				this.SetValue("Display Value Column Name", value);
			}
		}
		/// <summary>
		/// Held in the VerifyCertificate member.
		/// </summary>
		[System.ComponentModel.Description("Whether to detect the foreign keys in ODBC.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Enable Foreign Key Detection")]
		public bool EnableForeignKeyDetection {
			get {
				return this.PropertyManagerInternal.VerifyCertificate;
			}
			set {
				this.PropertyManagerInternal.VerifyCertificate = value;
				this.SetValue("Enable Foreign Key Detection", value);
			}
		}
		/// <summary>
		/// Held in the IncludeDeleted member.
		/// </summary>
		[System.ComponentModel.Description("Controls whether available values for an element are retrieved and checked when executing INSERT or UPDATE statements.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Enforce Column Values")]
		public bool EnforceColumnValues {
			get {
				return this.PropertyManagerInternal.IncludeDeleted;
			}
			set {
				this.PropertyManagerInternal.IncludeDeleted = value;
				this.SetValue("Enforce Column Values", value);
			}
		}
		/// <summary>
		/// Held in the UseCache member.
		/// </summary>
		[System.ComponentModel.Description("Based on this value, the additional information provided for reference fields will be suppressed or not.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Exclude Reference Link")]
		public bool ExcludeReferenceLink {
			get {
				return this.PropertyManagerInternal.UseCache;
			}
			set {
				this.PropertyManagerInternal.UseCache = value;
				this.SetValue("Exclude Reference Link", value);
			}
		}
		/// <summary>
		/// Held in the CacheLocation member. PasswordPropertyText masks the value in a designer
		/// only; the plain text still goes into the base dictionary and can appear in the rebuilt
		/// connection string.
		/// </summary>
		[System.ComponentModel.Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Password")]
		public string FirewallPassword {
			get {
				return this.PropertyManagerInternal.CacheLocation;
			}
			set {
				this.PropertyManagerInternal.CacheLocation = value;
				this.SetValue("Firewall Password", value);
			}
		}
		/// <summary>
		/// Held in the MaxRows member, with 0 as the declared default.
		/// </summary>
		[System.ComponentModel.Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Port")]
		public int FirewallPort {
			get {
				return this.PropertyManagerInternal.MaxRows;
			}
			set {
				this.PropertyManagerInternal.MaxRows = value;
				this.SetValue("Firewall Port", value);
			}
		}
		/// <summary>
		/// Held in the DefaultSchema member.
		/// </summary>
		[System.ComponentModel.Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Server")]
		public string FirewallServer {
			get {
				return this.PropertyManagerInternal.DefaultSchema;
			}
			set {
				this.PropertyManagerInternal.DefaultSchema = value;
				this.SetValue("Firewall Server", value);
			}
		}
		/// <summary>
		/// Held in the Catalog member. Values outside the candidate list are still accepted by the
		/// setter.
		/// </summary>
		[System.ComponentModel.Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.DefaultValue("NONE")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Type")]
		public string FirewallType {
			get {
				return this.PropertyManagerInternal.Catalog;
			}
			set {
				this.PropertyManagerInternal.Catalog = value;
				this.SetValue("Firewall Type", value);
			}
		}
		/// <summary>
		/// Held in the LogFile member.
		/// </summary>
		[System.ComponentModel.Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall User")]
		public string FirewallUser {
			get {
				return this.PropertyManagerInternal.LogFile;
			}
			set {
				this.PropertyManagerInternal.LogFile = value;
				this.SetValue("Firewall User", value);
			}
		}
		/// <summary>
		/// Held in the LogDirectory member.
		/// </summary>
		[System.ComponentModel.Description("Indicates the user preference as to when and how the provider should get the columns metadata.")]
		[CandidateValue("OnStart,OnUse")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.DefaultValue("OnStart")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Get Columns Metadata")]
		public string GetColumnsMetadata {
			get {
				return this.PropertyManagerInternal.LogDirectory;
			}
			set {
				this.PropertyManagerInternal.LogDirectory = value;
				this.SetValue("Get Columns Metadata", value);
			}
		}
		/// <summary>
		/// Held in the EnableLogging member.
		/// </summary>
		[System.ComponentModel.Description("Controls whether to expose the Database Views or not.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Include Database Views")]
		public bool IncludeDatabaseViews {
			get {
				return this.PropertyManagerInternal.EnableLogging;
			}
			set {
				this.PropertyManagerInternal.EnableLogging = value;
				this.SetValue("Include Database Views", value);
			}
		}
		/// <summary>
		/// Held in the EnableRetry member.
		/// </summary>
		[System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Include Dual Table")]
		public bool IncludeDualTable {
			get {
				return this.PropertyManagerInternal.EnableRetry;
			}
			set {
				this.PropertyManagerInternal.EnableRetry = value;
				this.SetValue("Include Dual Table", value);
			}
		}
		/// <summary>
		/// Held in the UseGzip member. Unlike most flags here, its declared default is true.
		/// </summary>
		[System.ComponentModel.Description("Controls whether to expose the system tables or not.")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Include System Tables")]
		public bool IncludeSystemTables {
			get {
				return this.PropertyManagerInternal.UseGzip;
			}
			set {
				this.PropertyManagerInternal.UseGzip = value;
				this.SetValue("Include System Tables", value);
			}
		}
		/// <summary>
		/// Held in the TableFilter member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[System.ComponentModel.DefaultValue("GETANDREFRESH")]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Initiate OAuth")]
		public string InitiateOAuth {
			get {
				return this.PropertyManagerInternal.TableFilter;
			}
			set {
				this.PropertyManagerInternal.TableFilter = value;
				this.SetValue("Initiate OAuth", value);
			}
		}
		/// <summary>
		/// Held in the PageSize member.
		/// </summary>
		[System.ComponentModel.Description("The maximum length of a primary key column.")]
		[System.ComponentModel.DefaultValue(255)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Limit Key Size")]
		public int LimitKeySize {
			get {
				return this.PropertyManagerInternal.PageSize;
			}
			set {
				this.PropertyManagerInternal.PageSize = value;
				this.SetValue("Limit Key Size", value);
			}
		}
		/// <summary>
		/// Held in the Locale member. The path is stored as given, whether it is absolute or
		/// relative.
		/// </summary>
		[System.ComponentModel.Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\ServiceNow Data Provider\\Schema")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Location")]
		[System.ComponentModel.Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string Location {
			get {
				return this.PropertyManagerInternal.Locale;
			}
			set {
				this.PropertyManagerInternal.Locale = value;
				this.SetValue("Location", value);
			}
		}
		/// <summary>
		/// Held in the ProductName member.
		/// </summary>
		[System.ComponentModel.Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Logfile")]
		[System.ComponentModel.Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string Logfile {
			get {
				return this.PropertyManagerInternal.ProductName;
			}
			set {
				this.PropertyManagerInternal.ProductName = value;
				this.SetValue("Logfile", value);
			}
		}
		/// <summary>
		/// Held in the Scheme member. The semicolon-separated list is kept as one string and is not
		/// split here.
		/// </summary>
		[System.ComponentModel.Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Log Modules")]
		public string LogModules {
			get {
				return this.PropertyManagerInternal.Scheme;
			}
			set {
				this.PropertyManagerInternal.Scheme = value;
				this.SetValue("Log Modules", value);
			}
		}
		/// <summary>
		/// Held in the UseWindowsAuth member.
		/// </summary>
		[System.ComponentModel.Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Map Bigint To Varchar")]
		public bool MapBigintToVarchar {
			get {
				return this.PropertyManagerInternal.UseWindowsAuth;
			}
			set {
				this.PropertyManagerInternal.UseWindowsAuth = value;
				this.SetValue("Map Bigint To Varchar", value);
			}
		}
		/// <summary>
		/// Held in the SendCookies member.
		/// </summary>
		[System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Map To Int")]
		public bool MapToInt {
			get {
				return this.PropertyManagerInternal.SendCookies;
			}
			set {
				this.PropertyManagerInternal.SendCookies = value;
				this.SetValue("Map To Int", value);
			}
		}
		/// <summary>
		/// Held in the OAuthScope member. Because the property is a string, its default is the text
		/// "-1", not a number.
		/// </summary>
		[System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[System.ComponentModel.DefaultValue("-1")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Map To Long Varchar")]
		public string MapToLongVarchar {
			get {
				return this.PropertyManagerInternal.OAuthScope;
			}
			set {
				this.PropertyManagerInternal.OAuthScope = value;
				this.SetValue("Map To Long Varchar", value);
			}
		}
		/// <summary>
		/// Held in the ValidateSchema member, with a declared default of true.
		/// </summary>
		[System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Map To WVarchar")]
		public bool MapToWVarchar {
			get {
				return this.PropertyManagerInternal.ValidateSchema;
			}
			set {
				this.PropertyManagerInternal.ValidateSchema = value;
				this.SetValue("Map To WVarchar", value);
			}
		}
		/// <summary>
		/// Held in the ConnectTimeout member.
		/// </summary>
		[System.ComponentModel.Description("The maximum column size.")]
		[System.ComponentModel.DefaultValue(16000)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Maximum Column Size")]
		public int MaximumColumnSize {
			get {
				return this.PropertyManagerInternal.ConnectTimeout;
			}
			set {
				this.PropertyManagerInternal.ConnectTimeout = value;
				this.SetValue("Maximum Column Size", value);
			}
		}
		/// <summary>
		/// Held in the CommandTimeout member, with the int -1 as the declared default.
		/// </summary>
		[System.ComponentModel.Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[System.ComponentModel.DefaultValue(-1)]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Max Log File Count")]
		public int MaxLogFileCount {
			get {
				return this.PropertyManagerInternal.CommandTimeout;
			}
			set {
				this.PropertyManagerInternal.CommandTimeout = value;
				this.SetValue("Max Log File Count", value);
			}
		}
		/// <summary>
		/// Held in the ConnectionLabel member. Size text such as "100MB" stays a string and is not
		/// converted to bytes here.
		/// </summary>
		[System.ComponentModel.Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[System.ComponentModel.DefaultValue("100MB")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Max Log File Size")]
		public string MaxLogFileSize {
			get {
				return this.PropertyManagerInternal.ConnectionLabel;
			}
			set {
				this.PropertyManagerInternal.ConnectionLabel = value;
				this.SetValue("Max Log File Size", value);
			}
		}
		/// <summary>
		/// Held in the MaxPoolSize member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[System.ComponentModel.DefaultValue(-1)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Max Rows")]
		public int MaxRows {
			get {
				return this.PropertyManagerInternal.MaxPoolSize;
			}
			set {
				this.PropertyManagerInternal.MaxPoolSize = value;
				this.SetValue("Max Rows", value);
			}
		}
		/// <summary>
		/// Held in the Tenant member. MyBrowsable is applied here and on three other properties of
		/// this class.
		/// </summary>
		[System.ComponentModel.Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Access Token")]
		[MyBrowsable]
		public string OAuthAccessToken {
			get {
				return this.PropertyManagerInternal.Tenant;
			}
			set {
				this.PropertyManagerInternal.Tenant = value;
				this.SetValue("OAuth Access Token", value);
			}
		}
		/// <summary>
		/// Held in the ClientSecret member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Client Id")]
		[MyBrowsable]
		public string OAuthClientId {
			get {
				return this.PropertyManagerInternal.ClientSecret;
			}
			set {
				this.PropertyManagerInternal.ClientSecret = value;
				this.SetValue("OAuth Client Id", value);
			}
		}
		/// <summary>
		/// Held in the RedirectUri member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Client Secret")]
		[MyBrowsable]
		public string OAuthClientSecret {
			get {
				return this.PropertyManagerInternal.RedirectUri;
			}
			set {
				this.PropertyManagerInternal.RedirectUri = value;
				this.SetValue("OAuth Client Secret", value);
			}
		}
		/// <summary>
		/// Held in the RefreshToken member. The property is typed as string, so a lifetime in
		/// seconds is kept as text.
		/// </summary>
		[System.ComponentModel.Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Expires In")]
		public string OAuthExpiresIn {
			get {
				string val = this.PropertyManagerInternal.RefreshToken;
				return val;
			}
			set {
				this.PropertyManagerInternal.RefreshToken = value;
				this.SetValue("OAuth Expires In", value);
			}
		}
		/// <summary>
		/// Held in the AccessToken member, with "CODE" as the declared default.
		/// </summary>
		[System.ComponentModel.Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
		[System.ComponentModel.DefaultValue("CODE")]
		[CandidateValue("CODE,PASSWORD")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Grant Type")]
		public string OAuthGrantType {
			get {
				return this.PropertyManagerInternal.AccessToken;
			}
			set {
				this.PropertyManagerInternal.AccessToken = value;
				this.SetValue("OAuth Grant Type", value);
			}
		}
		/// <summary>
		/// Held in the IdentityProvider member.
		/// </summary>
		[System.ComponentModel.Description("Gets and refreshes the currently-active OAuth Access Token.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Refresh Token")]
		public string OAuthRefreshToken {
			get {
				return this.PropertyManagerInternal.IdentityProvider;
			}
			set {
				this.PropertyManagerInternal.IdentityProvider = value;
				this.SetValue("OAuth Refresh Token", value);
			}
		}
		/// <summary>
		/// Held in the SchemaPrefix member. This class stores the default as literal text and
		/// expands no placeholders.
		/// </summary>
		[System.ComponentModel.Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[System.ComponentModel.DefaultValue("registry://%DSN%")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Settings Location")]
		[System.ComponentModel.Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string OAuthSettingsLocation {
			get {
				return this.PropertyManagerInternal.SchemaPrefix;
			}
			set {
				this.PropertyManagerInternal.SchemaPrefix = value;
				this.SetValue("OAuth Settings Location", value);
			}
		}
		/// <summary>
		/// Held in the QueryTag member. The timestamp stays a string and is not converted here.
		/// </summary>
		[System.ComponentModel.Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Token Timestamp")]
		public string OAuthTokenTimestamp {
			get {
				return this.PropertyManagerInternal.QueryTag;
			}
			set {
				this.PropertyManagerInternal.QueryTag = value;
				this.SetValue("OAuth Token Timestamp", value);
			}
		}
		/// <summary>
		/// Held in the LogPrefix member.
		/// </summary>
		[System.ComponentModel.Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Verifier")]
		public string OAuthVerifier {
			get {
				return this.PropertyManagerInternal.LogPrefix;
			}
			set {
				this.PropertyManagerInternal.LogPrefix = value;
				this.SetValue("OAuth Verifier", value);
			}
		}
		/// <summary>
		/// Held in the ForceRefresh member.
		/// </summary>
		[System.ComponentModel.Description("Get the data from the specified cache database instead of live ServiceNow data.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Offline")]
		public bool Offline {
			get {
				return this.PropertyManagerInternal.ForceRefresh;
			}
			set {
				this.PropertyManagerInternal.ForceRefresh = value;
				this.SetValue("Offline", value);
			}
		}
		/// <summary>
		/// Held in the FieldSeparator member. The semicolon-separated text is stored whole and is
		/// not split into separate keys.
		/// </summary>
		[System.ComponentModel.Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Other")]
		public string Other {
			get {
				return this.PropertyManagerInternal.FieldSeparator;
			}
			set {
				this.PropertyManagerInternal.FieldSeparator = value;
				this.SetValue("Other", value);
			}
		}
		/// <summary>
		/// Held in the RetryCount member, with 5000 as the declared default.
		/// </summary>
		[System.ComponentModel.Description("Specifies the maximum number of results to return from ServiceNow, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[System.ComponentModel.DefaultValue(5000)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pagesize")]
		public int Pagesize {
			get {
				return this.PropertyManagerInternal.RetryCount;
			}
			set {
				this.PropertyManagerInternal.RetryCount = value;
				this.SetValue("Pagesize", value);
			}
		}
		/// <summary>
		/// Held in the DateFormat member. PasswordPropertyText masks it in a designer only.
		/// </summary>
		[System.ComponentModel.Description("Specifies the password of the authenticating user account.")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Password")]
		public string Password {
			get {
				return this.PropertyManagerInternal.DateFormat;
			}
			set {
				this.PropertyManagerInternal.DateFormat = value;
				this.SetValue("Password", value);
			}
		}
		/// <summary>
		/// Held in the NumberFormat member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.DefaultValue("BASIC")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
		public string ProxyAuthScheme {
			get {
				return this.PropertyManagerInternal.NumberFormat;
			}
			set {
				this.PropertyManagerInternal.NumberFormat = value;
				this.SetValue("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// Held in the TrimStrings member, with a declared default of true.
		/// </summary>
		[System.ComponentModel.Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect {
			get {
				return this.PropertyManagerInternal.TrimStrings;
			}
			set {
				this.PropertyManagerInternal.TrimStrings = value;
				this.SetValue("Proxy Auto Detect", value);
			}
		}
		/// <summary>
		/// Held in the EncryptionKey member.
		/// </summary>
		[System.ComponentModel.Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Exceptions")]
		public string ProxyExceptions {
			get {
				return this.PropertyManagerInternal.EncryptionKey;
			}
			set {
				this.PropertyManagerInternal.EncryptionKey = value;
				this.SetValue("Proxy Exceptions", value);
			}
		}
		/// <summary>
		/// Held in the BaseUrl member. PasswordPropertyText masks it in a designer.
		/// </summary>
		[System.ComponentModel.Description("The password associated with the user specified in the ProxyUser connection property.")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Password")]
		public string ProxyPassword {
			get {
				return this.PropertyManagerInternal.BaseUrl;
			}
			set {
				this.PropertyManagerInternal.BaseUrl = value;
				this.SetValue("Proxy Password", value);
			}
		}
		/// <summary>
		/// Held in the RetryDelayMs member, with 80 as the declared default.
		/// </summary>
		[System.ComponentModel.Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[System.ComponentModel.DefaultValue(80)]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Port")]
		public int ProxyPort {
			get {
				return this.PropertyManagerInternal.RetryDelayMs;
			}
			set {
				this.PropertyManagerInternal.RetryDelayMs = value;
				this.SetValue("Proxy Port", value);
			}
		}
		/// <summary>
		/// Held in the ErrorMessage member.
		/// </summary>
		[System.ComponentModel.Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Server")]
		public string ProxyServer {
			get {
				return this.PropertyManagerInternal.ErrorMessage;
			}
			set {
				this.PropertyManagerInternal.ErrorMessage = value;
				this.SetValue("Proxy Server", value);
			}
		}
		/// <summary>
		/// Held in the FilterExpression member.
		/// </summary>
		[System.ComponentModel.Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[System.ComponentModel.DefaultValue("AUTO")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.DisplayName("Proxy SSL Type")]
		public string ProxySSLType {
			get {
				return this.PropertyManagerInternal.FilterExpression;
			}
			set {
				this.PropertyManagerInternal.FilterExpression = value;
				this.SetValue("Proxy SSL Type", value);
			}
		}
		/// <summary>
		/// Held in the SortExpression member.
		/// </summary>
		[System.ComponentModel.Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy User")]
		public string ProxyUser {
			get {
				return this.PropertyManagerInternal.SortExpression;
			}
			set {
				this.PropertyManagerInternal.SortExpression = value;
				this.SetValue("Proxy User", value);
			}
		}
		/// <summary>
		/// Held in the ViewName member, with an empty string as the declared default.
		/// </summary>
		[System.ComponentModel.Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pseudo Columns")]
		public string PseudoColumns {
			get {
				return this.PropertyManagerInternal.ViewName;
			}
			set {
				this.PropertyManagerInternal.ViewName = value;
				this.SetValue("Pseudo Columns", value);
			}
		}
		/// <summary>
		/// Held in the ReadUncommitted member.
		/// </summary>
		[System.ComponentModel.Description("Indicates whether to read the empty values as empty or as null.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Data Formatting")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Push Empty Values As Null")]
		public bool PushEmptyValuesAsNull {
			get {
				return this.PropertyManagerInternal.ReadUncommitted;
			}
			set {
				this.PropertyManagerInternal.ReadUncommitted = value;
				this.SetValue("Push Empty Values As Null", value);
			}
		}
		/// <summary>
		/// Held in the AllowNulls member.
		/// </summary>
		[System.ComponentModel.Description("Toggles read-only access to ServiceNow from the provider.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Readonly")]
		public bool Readonly {
			get {
				return this.PropertyManagerInternal.AllowNulls;
			}
			set {
				this.PropertyManagerInternal.AllowNulls = value;
				this.SetValue("Readonly", value);
			}
		}
		/// <summary>
		/// Held in the Collation member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("RTK")]
		public string RTK {
			get {
				string val = this.PropertyManagerInternal.Collation;
				return val;
			}
			set {
				this.PropertyManagerInternal.Collation = value;
				this.SetValue("RTK", value);
			}
		}
		/// <summary>
		/// Held in the TimeZone member.
		/// </summary>
		[System.ComponentModel.Description("Controls whether column and table descriptions are returned via the sys_documentation and sys_db_object API endpoints.")]
		[System.ComponentModel.DefaultValue("NONE")]
		[CandidateValue("NONE,TableLabels,ColumnLabels,TableAndColumnLabels,ColumnComments")]
		[System.ComponentModel.TypeConverter(typeof(ZenraRa.ServiceNowConnectionStringBuilderConverter))]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Show Descriptions")]
		public string ShowDescriptions {
			get {
				return this.PropertyManagerInternal.TimeZone;
			}
			set {
				this.PropertyManagerInternal.TimeZone = value;
				this.SetValue("Show Descriptions", value);
			}
		}
		/// <summary>
		/// Held in the ProxyScheme member. MultilineStringEditor lets a designer enter text over
		/// several lines, and that text is stored unchanged.
		/// </summary>
		[System.ComponentModel.Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("SSL")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("SSL Server Cert")]
		[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLServerCert {
			get {
				return this.PropertyManagerInternal.ProxyScheme;
			}
			set {
				this.PropertyManagerInternal.ProxyScheme = value;
				this.SetValue("SSL Server Cert", value);
			}
		}
		/// <summary>
		/// Held in the Region member.
		/// </summary>
		[System.ComponentModel.Description("The identity provider's login URL.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("SSO")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("SSO Login URL")]
		public string SSOLoginURL {
			get {
				return this.PropertyManagerInternal.Region;
			}
			set {
				this.PropertyManagerInternal.Region = value;
				this.SetValue("SSO Login URL", value);
			}
		}
		/// <summary>
		/// Held in the Environment member.
		/// </summary>
		[System.ComponentModel.Description("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("SSO")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("SSO Properties")]
		public string SSOProperties {
			get {
				return this.PropertyManagerInternal.Environment;
			}
			set {
				this.PropertyManagerInternal.Environment = value;
				this.SetValue("SSO Properties", value);
			}
		}
		/// <summary>
		/// Held in the Instance member.
		/// </summary>
		[System.ComponentModel.Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Tables")]
		public string Tables {
			get {
				return this.PropertyManagerInternal.Instance;
			}
			set {
				this.PropertyManagerInternal.Instance = value;
				this.SetValue("Tables", value);
			}
		}
		/// <summary>
		/// Held in the BatchSize member. A value of 0 is stored like any other int.
		/// </summary>
		[System.ComponentModel.Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[System.ComponentModel.DefaultValue(60)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Timeout")]
		public int Timeout {
			get {
				return this.PropertyManagerInternal.BatchSize;
			}
			set {
				this.PropertyManagerInternal.BatchSize = value;
				this.SetValue("Timeout", value);
			}
		}
		/// <summary>
		/// Held in the UseBatching member.
		/// </summary>
		[System.ComponentModel.Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Upper Case Identifiers")]
		public bool UpperCaseIdentifiers {
			get {
				return this.PropertyManagerInternal.UseBatching;
			}
			set {
				this.PropertyManagerInternal.UseBatching = value;
				this.SetValue("Upper Case Identifiers", value);
			}
		}
		/// <summary>
		/// Held in the ServiceAccount member.
		/// </summary>
		[MyBrowsable]
		[System.ComponentModel.Description("The base URL of your ServiceNow instance.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("URL")]
		public string URL {
			get {
				return this.PropertyManagerInternal.ServiceAccount;
			}
			set {
				this.PropertyManagerInternal.ServiceAccount = value;
				this.SetValue("URL", value);
			}
		}
		/// <summary>
		/// Held in the SkipCertCheck member.
		/// </summary>
		[System.ComponentModel.Description("If True, the provider uses the display (GUI) names of columns instead of the API names.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Use Display Column Names")]
		public bool UseDisplayColumnNames {
			get {
				return this.PropertyManagerInternal.SkipCertCheck;
			}
			set {
				this.PropertyManagerInternal.SkipCertCheck = value;
				this.SetValue("Use Display Column Names", value);
			}
		}
		/// <summary>
		/// Held in the StrictMode member.
		/// </summary>
		[System.ComponentModel.Description("Boolean determining if the display names for the table should be used instead of the API names.")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Use Display Table Names")]
		public bool UseDisplayTableNames {
			get {
				return this.PropertyManagerInternal.StrictMode;
			}
			set {
				this.PropertyManagerInternal.StrictMode = value;
				this.SetValue("Use Display Table Names", value);
			}
		}
		/// <summary>
		/// Held in the ProxyDomain member.
		/// </summary>
		[System.ComponentModel.Description("Specifies the user ID of the authenticating ServiceNow user account.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("User")]
		public string User {
			get {
				return this.PropertyManagerInternal.ProxyDomain;
			}
			set {
				this.PropertyManagerInternal.ProxyDomain = value;
				this.SetValue("User", value);
			}
		}
		/// <summary>
		/// Held in the ProxyRealm member.
		/// </summary>
		[System.ComponentModel.Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("User Defined Views")]
		public string UserDefinedViews {
			get {
				return this.PropertyManagerInternal.ProxyRealm;
			}
			set {
				this.PropertyManagerInternal.ProxyRealm = value;
				this.SetValue("User Defined Views", value);
			}
		}
		/// <summary>
		/// Held in the ExtraHeaders member. The level is a string, so the setter does not check
		/// that it lies in the range 1 to 5.
		/// </summary>
		[System.ComponentModel.Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[System.ComponentModel.DefaultValue("1")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Verbosity")]
		public string Verbosity {
			get {
				return this.PropertyManagerInternal.ExtraHeaders;
			}
			set {
				this.PropertyManagerInternal.ExtraHeaders = value;
				this.SetValue("Verbosity", value);
			}
		}
		/// <summary>
		/// Held in the UserAgent member.
		/// </summary>
		[System.ComponentModel.Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Views")]
		public string Views {
			get {
				return this.PropertyManagerInternal.UserAgent;
			}
			set {
				this.PropertyManagerInternal.UserAgent = value;
				this.SetValue("Views", value);
			}
		}
		/// <summary>
		/// Both directions normalise the key inside TryGetValue and TrySetValue, so spacing and
		/// case in the key do not matter. A recognised hidden key that was never set reads as null
		/// instead of throwing.
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				if (TryGetValue(key, out value)) {
					return value;
				} else {
					throw InvalidKeyword(key);
				}
				
			}
			set {
				if (!TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}
	
		/// <summary>
		/// base.Clear empties the base dictionary, the settings object is Reset, and the two lazy
		/// dictionaries are nulled so the next access creates empty ones. The hidden-key list and
		/// the cached Keys are left as they are.
		/// </summary>
		public override  void Clear() {
			base.Clear();
			PropertyManagerInternal.Reset();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		/// <summary>
		/// Built once from GetSettingNames and wrapped read-only so callers cannot change the
		/// cache; every later call returns the same collection.
		/// </summary>
		public override ICollection Keys {
			get {
				if (_validKeyWords == null) {
					List<string> rawKeywords = PropertyManagerInternal.GetSettingNames();
					_validKeyWords = new ReadOnlyCollection<string>(rawKeywords.ToArray());
				}
				return _validKeyWords;
			}
		}
	
		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// Both the base dictionary and the settings object are consulted. The result is true only
		/// when the base removal succeeds and HasSetting, which puts the setting back to its
		/// default, finds the key. Because of the short-circuit, HasSetting is never called when the
		/// base removal fails.
		/// </summary>
		public override bool  Remove(string key) {
			// The key is stripped of whitespace and lowercased before the hidden-key lookup, so
			// "Query Cache" removes the entry stored as "querycache".
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// GetSettingValue maps the normalised name to the name TrySetValue used for the base
			// entry. When it returns null or empty, the caller's key goes to base.Remove
			// unchanged.
			string displayName = PropertyManagerInternal.GetSettingValue(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if (base.Remove(key) && PropertyManagerInternal.HasSetting(key)) {
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// The settings object is asked first (RemoveSetting only tests that the name exists), and
		/// the base dictionary is only checked when that call returns false.
		/// </summary>
		public override bool  ContainsKey(string keyword) {
			// The keyword is passed on without stripping whitespace or lowercasing, unlike the
			// lookups in TryGetValue and TrySetValue.
			if (PropertyManagerInternal.RemoveSetting(keyword)) {
				return true;
			} else {
				return base.ContainsKey(keyword);
			}
		}

		/// <summary>
		/// Picks the platform name that ConnectionSettingsBase.CreateSettings receives, taken from
		/// the EvdeFenApp entry of the raw connection string. If there is no usable entry, "odbc"
		/// is returned. The match is case-sensitive, so "evdefenapp=x" is not recognised. Example:
		/// for "User=a;EvdeFenApp=xyz;Timeout=5" the key is found at index 7, and the character
		/// after its 11 letters is '='. The text up to the next ';' is "EvdeFenApp=xyz", so "xyz"
		/// is returned.
		/// </summary>
		private static string GetPlatform(string connString) {
			string product = "odbc";

			// Only the first occurrence is examined. If it fails the following-character test,
			// "odbc" is returned even when a later occurrence would match.
			int index = connString.IndexOf("EvdeFenApp");
			int found = "EvdeFenApp".Length; 
			// The key must be followed by a space or '=', so a longer key that only starts with
			// EvdeFenApp is not taken. The bound check keeps the character lookup inside the
			// string when the key is the last thing in it.
			if (index > -1 && index + found < connString.Length && (connString[index + found] == ' ' || connString[index + found] == '=')) {
				// The search for ';' starts at the key, so a semicolon earlier in the string is
				// ignored. With no later ';', the rest of the string is taken.
				int lastIndex = connString.IndexOf(@";", index);
				string lowerString = string.Empty;	
				if (lastIndex > -1) {
					lowerString = connString.Substring(index, lastIndex - index);
				} else {
					lowerString = connString.Substring(index);
				}

				// Only the first '=' counts, and everything after it is kept as is, including
				// spaces: "EvdeFenApp = xyz" yields " xyz".
				int am = lowerString.IndexOf("=");
				// A value left empty, as in "EvdeFenApp=" or "EvdeFenApp=;", fails this test and
				// keeps the "odbc" default instead of producing an empty platform name.
				if (am > -1 && (am + 1 < lowerString.Length)) {
					product = lowerString.Substring(am + 1);
				}
			}

			return product;
		}

		/// <summary>
		/// The method returns the exception rather than throwing it, so callers write throw
		/// InvalidKeyword(key) and the throw happens at the call site.
		/// </summary>
		System.Exception InvalidKeyword(string keyword) {
			return new ArgumentException(MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes through base[key], which skips the overridden indexer and so does not call
		/// TrySetValue again. The base entry gets Convert.ToString text, while UserInputProperties
		/// gets the object itself under the normalised name. For example, SetValue("Batch Size",
		/// 500) stores "500" under "Batch Size" and 500 under "batchsize".
		/// </summary>
		void SetValue(string key, object value) {
			base[key] = (value == null) ? null : Convert.ToString(value);
			string tmp = regex.Replace(key, string.Empty).ToLowerInvariant();
			UserInputProperties.Set(tmp, value);
		}

		/// <summary>
		/// Lookup order is the settings object, then the fixed hidden-key list, then the _persist_
		/// prefix. The last two report true even when nothing is stored, with value null. Example:
		/// "Max Rows" becomes "maxrows" before TryGetSetting sees it.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			if (PropertyManagerInternal.TryGetSetting(key, out value)) {
				return true;
			} else if (ProviderUndocumentedPropertyList.Contains(key)) {
					if (UndocumentedProperties.ContainsKey(key)) {
						value = UndocumentedProperties[key];
					} else {
						value = null;
					}
					return true;
			} else if (key.StartsWith("_persist_")) {
						value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
						return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Created on first access. The dictionary uses the default comparer, which is
		/// case-sensitive, so every caller lowercases keys before touching it.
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
		/// Created on first access, so Clear only needs to null the field for a fresh start.
		/// </summary>
		internal ProviderEventArgs UserInputProperties {
			get {
				if (_userInputProperties == null) {
					_userInputProperties = new ProviderEventArgs();
				}
				return _userInputProperties;
			}

		}

		/// <summary>
		/// Per-instance cache of the list built below, filled on first use.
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
		/// A new list is made on each call. Entries must be lowercase with no whitespace, because
		/// List.Contains compares exactly and callers look keys up after normalising them; an entry
		/// in any other form would never match.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			List<string> undocumentedPropertyList = new List<string>(new string[]
			    {"allownormalizebitasbool",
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
			"fullorderbypushdown",
			"hideconnectionstringinlog",
			"hidecustomerdatainexceptions",
			"hideproperties",
			"identifierquotestring",
			"ignoretypeerrors",
			"ignoretypes",
			"includesynonyms",
			"instance",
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
			"minimumdecimalprecision",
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
			"queryparameter",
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
			"ssopassword",
			"ssoprovider",
			"ssouser",
			"supportaccesslinkedmode",
			"supportenhancedsql",
			"supportnativedatatype",
			"supportscatalogsintabledefinitions",
			"supportsschemasintabledefinitions",
			"tablelist",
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
			"usesimplenames",
			"usesso",
			"validatestoredprocedureparameters",
			"validateupdates",
			"viewlist",
			"webservertimeout"});
			return undocumentedPropertyList;
		}

		/// <summary>
		/// After the key is normalised there are three outcomes: the settings object accepts it,
		/// the key is a hidden one, or the key is rejected and the indexer throws.
		/// </summary>
		bool TrySetValue(string key, object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (PropertyManagerInternal.SetSetting(key, value)) {
				// GetSettingValue gives the display name used for the base dictionary. When it is
				// null or empty, false is returned even though SetSetting has already applied the
				// value.
				string cKey = PropertyManagerInternal.GetSettingValue(key);
				if (ImportHelpers.IsNullOrEmpty(cKey)) {
					return false;
				}
				// SetValue mirrors the value into the base dictionary under the display name and
				// into UserInputProperties.
				SetValue(cKey, value);
				return true;
			} else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
					// Values are stored as strings, and an existing entry is overwritten.
					// Convert.ToString turns a null object into an empty string, so a later read
					// gives "" rather than null.
					if (UndocumentedProperties.ContainsKey(key)) {
						UndocumentedProperties[key] = Convert.ToString(value);
					} else {
						UndocumentedProperties.Add(key, Convert.ToString(value));
					}
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Matches each run of whitespace, and replacing it with empty text removes all spaces,
		/// tabs and line breaks: "Auth Scheme" becomes "authscheme" after lowercasing. One static
		/// instance serves every builder.
		/// </summary>
		static Regex regex = new Regex("\\s+");
	}

}
