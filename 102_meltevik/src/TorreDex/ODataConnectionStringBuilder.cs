/*
 * Holds the connection settings for an OData provider as 58 typed fields, each mirrored into the
 * DbConnectionStringBuilder dictionary, so a property grid, the string indexer and the
 * ConnectionString text all see the same values. Every property setter stores its field and then
 * writes the text form through SetValue under its spaced display name, which is the name the built
 * connection string shows. The indexer routes string keys through TryGetValue and TrySetValue,
 * which strip whitespace and match case-insensitively, so "ProxyAutoDetect" and "proxy auto
 * detect" reach the same property. Clear and Remove put fields back to their defaults. Names
 * outside the typed list are still accepted if they appear in a provider list of extra names, and
 * their values go to a separate dictionary.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
namespace TorreDex {
	/// <summary>
	/// DefaultProperty makes Url the property a designer such as a PropertyGrid selects first; the
	/// converter type named next applies to the builder as a whole, while grid labels, categories
	/// and defaults come from the attributes on each property below.
	/// </summary>
	[System.ComponentModel.DefaultProperty("Url")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderPropertySorter))]
	public class ODataConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Delegates to the string constructor with an empty string, which the ConnectionString
		/// setter replaces with GetDefaultConnectionString, so a new builder starts as
		/// "Offline=False" rather than empty.
		/// </summary>
		public ODataConnectionStringBuilder() : this("") { }
		
		/// <summary>
		/// Values accepted for names in ProviderUndocumentedPropertyList, keyed by the lowercased,
		/// whitespace-free name. UndocumentedProperties creates it lazily and Clear sets it back to
		/// null, so a cleared builder forgets these values. They never pass through SetValue, so
		/// they are absent from the base dictionary that holds the typed settings.
		/// </summary>
		private System.Collections.Generic.Dictionary<String, String> _undocumentedProperties;
		/// <summary>
		/// Cache for Keys, built on first read. Clear leaves it intact because the set of supported
		/// names does not change.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		
		/// <summary>
		/// Case-insensitive ordinal comparison used by every name check in Remove, TryGetValue and
		/// TrySetValue. It ignores letter case but not spaces, so TryGetValue and TrySetValue strip
		/// whitespace before comparing, while Remove compares against the spaced display names as
		/// given.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Typed backing values, one per supported keyword. Clear seeds each with its default and
		/// the setters below replace it. TryGetValue reads these through their properties, so these
		/// fields, not the base dictionary, answer the indexer's get.
		/// </summary>
		private string _AuthScheme;
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private bool _ContinueOnError;
		private string _CustomHeaders;
		private string _CustomUrlParams;
		private string _DataFormat;
		private string _FirewallPassword;
		private string _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private bool _IncludeDualTable;
		private string _InitiateOAuth;
		private string _KerberosSPN;
		private string _LimitKeySize;
		private string _Location;
		private string _Logfile;
		private bool _MapToInt;
		private string _MapToLongVarchar;
		private bool _MapToWVarchar;
		private string _MaximumColumnSize;
		private string _MaxLogFileSize;
		private string _OAuthAccessTokenURL;
		private string _OAuthAuthorizationURL;
		private string _OAuthCallbackURL;
		private string _OAuthClientId;
		private string _OAuthClientSecret;
		private string _OAuthParams;
		private string _OAuthRequestTokenURL;
		private string _OAuthSettingsLocation;
		private string _OAuthVersion;
		private string _ODataVersion;
		private bool _Offline;
		private string _Other;
		private string _Password;
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyPassword;
		private string _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;
		private string _PseudoColumns;
		private string _QueryCache;
		private bool _Readonly;
		private string _RTK;
		private string _SSLCert;
		private string _Tables;
		private string _Timeout;
		private bool _UpperCaseIdentifiers;
		private string _Url;
		private string _UseEtags;
		private string _UseIdUrl;
		private string _User;
		private string _Verbosity;
		/// <summary>
		/// Lowercased, whitespace-free names accepted as extra properties.
		/// ProviderUndocumentedPropertyList fills it lazily, and unlike _undocumentedProperties it
		/// is not reset by Clear.
		/// </summary>
		private System.Collections.Generic.List<String> _providerUndocumentedPropertyList;
		/// <summary>
		/// Clear runs first, so every typed field holds its default before any keyword is applied,
		/// and keywords missing from connString keep those defaults. For example, "Timeout=30" sets
		/// Timeout to "30" and leaves AuthScheme at "NONE" and Verbosity at "1".
		/// </summary>
		public ODataConnectionStringBuilder(string connString) {
			Clear();
			ConnectionString = connString;
		}
		
		/// <summary>
		/// Hides the base property with new, so the substitution of empty input applies only when
		/// the builder is used through this type; code holding a DbConnectionStringBuilder
		/// reference reaches the base setter directly. Through this setter, null and empty input
		/// both become the text of GetDefaultConnectionString.
		/// </summary>
		public new string ConnectionString {
			get { return base.ConnectionString; }
			set {
				if (string.IsNullOrEmpty(value)) {
					base.ConnectionString = GetDefaultConnectionString();
				} else {
					// Non-empty text goes to the base setter, which parses it into keyword/value
					// pairs. An unrecognised keyword ends with the ArgumentException built by
					// InvalidKeyword, raised from this class's indexer.
					base.ConnectionString = value;
				}
			}
		}
		
		/// <summary>
		/// Builds the text from the current Offline value, which string.Format renders as "True" or
		/// "False", so after Clear it yields "Offline=False". Assigning that text sets Offline and
		/// stores "False" under the "Offline" key, which leaves a one-entry connection string.
		/// </summary>
		public string GetDefaultConnectionString() {
			return string.Format("Offline={0}", Offline);
		}
		
		/// <summary>
		/// The DisplayName is also the base dictionary key written by SetValue and listed by Keys,
		/// so it must stay identical to the string passed to SetValue. DefaultValue "NONE" matches
		/// what Clear and Remove assign. The candidate list is not checked here: the setter stores
		/// any string.
		/// </summary>
		[System.ComponentModel.Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE.")]
		[CandidateValue("NONE,NTLM,BASIC,DIGEST,NEGOTIATE,SHAREPOINTONLINE")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[MyBrowsable()]
		[System.ComponentModel.DisplayName("Auth Scheme")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DefaultValue("NONE")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string AuthScheme {
			get { return _AuthScheme; }
			// The field is set before SetValue, so after the call TryGetValue, which reads the
			// property, and the base dictionary agree. A null assigned here leaves the field null,
			// while Convert.ToString stores an empty string in the dictionary.
			set {
				_AuthScheme = value;
				SetValue("Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Boolean properties reach the base dictionary as "True" or "False" through SetValue. Text
		/// arriving through the indexer is parsed by Convert.ToBoolean in TrySetValue, so "true" or
		/// "FALSE" work, while "yes" or "1" throw a FormatException and are not stored.
		/// </summary>
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DisplayName("Auto Cache")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The AutoCache property controls automatic caching of data.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool AutoCache {
			get { return _AutoCache; }
			set {
				// Assigning the default false still writes "Auto Cache=False" into the base
				// dictionary, so the key then appears in the connection string text.
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}
		
		/// <summary>
		/// Kept as one opaque string; the builder stores a nested connection string as given and
		/// does not parse or check it.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Cache Connection")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("The connection string for the cache database.")]
		public string CacheConnection {
			get { return _CacheConnection; }
			set {
				_CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}
		
		/// <summary>
		/// Stored as raw text; this builder neither checks nor expands the path.
		/// </summary>
		[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DisplayName("Cache Location")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string CacheLocation {
			get { return _CacheLocation; }
			set {
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}
		
		/// <summary>
		/// Each caching flag is an independent field. This class does not check CacheMetadata
		/// against CacheConnection or CacheLocation; it only records the values.
		/// </summary>
		[System.ComponentModel.DisplayName("Cache Metadata")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool CacheMetadata {
			get { return _CacheMetadata; }
			set {
				_CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}
		
		/// <summary>
		/// Like every property here, the setter writes to the dictionary even when the value is
		/// unchanged, so assigning a default makes the key show up in ConnectionString.
		/// </summary>
		[System.ComponentModel.Description("Whether or not to continue after encountering an error on a batch request.")]
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.DisplayName("Continue On Error")]
		public bool ContinueOnError {
			get { return _ContinueOnError; }
			set {
				_ContinueOnError = value;
				SetValue("Continue On Error", value);
			}
		}
		
		/// <summary>
		/// Free text stored as a single value under "Custom Headers"; the builder does not split it
		/// into headers.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Other headers as determined by the user (optional).")]
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.DisplayName("Custom Headers")]
		[System.ComponentModel.DefaultValue("")]
		public string CustomHeaders {
			get { return _CustomHeaders; }
			set {
				_CustomHeaders = value;
				SetValue("Custom Headers", value);
			}
		}
		
		[System.ComponentModel.DisplayName("Custom Url Params")]
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The custom query string to be included in the request.")]
		public string CustomUrlParams {
			get { return _CustomUrlParams; }
			set {
				_CustomUrlParams = value;
				SetValue("Custom Url Params", value);
			}
		}
		
		/// <summary>
		/// The empty default lies outside the candidate values. Clear and Remove both leave the
		/// field empty, so no format is stored until one is assigned.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.Description("The data format to retrieve data in. Select either ATOM or JSON.")]
		[System.ComponentModel.DisplayName("Data Format")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[CandidateValue("ATOM,JSON")]
		public string DataFormat {
			get { return _DataFormat; }
			set {
				_DataFormat = value;
				SetValue("Data Format", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid. SetValue still stores the
		/// text, so it appears in the ConnectionString text like any other value.
		/// </summary>
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("A password, if authentication is required to connect through a firewall.")]
		[System.ComponentModel.DisplayName("Firewall Password")]
		[System.ComponentModel.Category("Firewall")]
		public string FirewallPassword {
			get { return _FirewallPassword; }
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}
		
		/// <summary>
		/// Held as a string: neither the setter nor TrySetValue checks that the text is a number or
		/// a valid port.
		/// </summary>
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[System.ComponentModel.DisplayName("Firewall Port")]
		[System.ComponentModel.DefaultValue("")]
		public string FirewallPort {
			get { return _FirewallPort; }
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}
		
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Firewall Server")]
		public string FirewallServer {
			get { return _FirewallServer; }
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}
		
		/// <summary>
		/// Default "NONE" matches Clear and Remove. Any other text, including values outside the
		/// candidate list, is stored unchanged.
		/// </summary>
		[System.ComponentModel.DisplayName("Firewall Type")]
		[System.ComponentModel.Category("Firewall")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[System.ComponentModel.DefaultValue("NONE")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The type of firewall to connect through.")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		public string FirewallType {
			get { return _FirewallType; }
			set {
				_FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}
		
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The user name to authenticate with the firewall.")]
		[System.ComponentModel.DisplayName("Firewall User")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string FirewallUser {
			get { return _FirewallUser; }
			set {
				_FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}
		
		/// <summary>
		/// An empty Category places this property outside the named groups used by the other
		/// properties.
		/// </summary>
		[System.ComponentModel.DisplayName("Include Dual Table")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable {
			get { return _IncludeDualTable; }
			set {
				_IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}
		
		/// <summary>
		/// "initiateoauth" also appears in GetDefaultUndocumentedPropertyList, but TrySetValue
		/// matches this typed name first, so values always land here and never in
		/// UndocumentedProperties.
		/// </summary>
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.DisplayName("Initiate OAuth")]
		[System.ComponentModel.DefaultValue("OFF")]
		[CandidateValue("OFF,GETANDREFRESH,REFRESH")]
		[System.ComponentModel.Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string InitiateOAuth {
			get { return _InitiateOAuth; }
			set {
				_InitiateOAuth = value;
				SetValue("Initiate OAuth", value);
			}
		}
		
		[System.ComponentModel.Description("The service principal name for the Kerberos domain controller.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Kerberos SPN")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Misc")]
		public string KerberosSPN {
			get { return _KerberosSPN; }
			set {
				_KerberosSPN = value;
				SetValue("Kerberos SPN", value);
			}
		}
		
		/// <summary>
		/// Numeric setting kept as the string "255"; nothing here parses it, so non-numeric text is
		/// accepted.
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The maximum length of a primary key column.")]
		[System.ComponentModel.DisplayName("Limit Key Size")]
		[System.ComponentModel.DefaultValue("255")]
		public string LimitKeySize {
			get { return _LimitKeySize; }
			set {
				_LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}
		
		/// <summary>
		/// The Editor attribute affects only design-time editing; the stored value is the path text
		/// as given.
		/// </summary>
		[System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[System.ComponentModel.DisplayName("Location")]
		public string Location {
			get { return _Location; }
			set {
				_Location = value;
				SetValue("Location", value);
			}
		}
		
		[System.ComponentModel.DisplayName("Logfile")]
		[System.ComponentModel.Description("A path to the log file.")]
		[System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		public string Logfile {
			get { return _Logfile; }
			set {
				_Logfile = value;
				SetValue("Logfile", value);
			}
		}
		
		/// <summary>
		/// Boolean stored as "True"/"False"; the default false matches Clear and Remove.
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Map To Int")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public bool MapToInt {
			get { return _MapToInt; }
			set {
				_MapToInt = value;
				SetValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// The default is the string "-1", not a number; Clear and Remove assign the same text.
		/// </summary>
		[System.ComponentModel.DisplayName("Map To Long Varchar")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("-1")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar {
			get { return _MapToLongVarchar; }
			set {
				_MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		
		/// <summary>
		/// One of the boolean properties whose default is true, so Clear and Remove set it to true
		/// rather than false.
		/// </summary>
		[System.ComponentModel.DisplayName("Map To WVarchar")]
		[System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		public bool MapToWVarchar {
			get { return _MapToWVarchar; }
			set {
				_MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}
		
		/// <summary>
		/// Default "16000" is text; TrySetValue uses Convert.ToString here, so any value is
		/// accepted without a range check.
		/// </summary>
		[System.ComponentModel.Description("The maximum column size.")]
		[System.ComponentModel.DefaultValue("16000")]
		[System.ComponentModel.DisplayName("Maximum Column Size")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("")]
		public string MaximumColumnSize {
			get { return _MaximumColumnSize; }
			set {
				_MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}
		
		/// <summary>
		/// Its typed key is "maxlogfilesize". The separate name "maxlogsize" in
		/// GetDefaultUndocumentedPropertyList does not match this property and goes to
		/// UndocumentedProperties instead.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[System.ComponentModel.DisplayName("Max Log File Size")]
		[System.ComponentModel.Category("Logging")]
		public string MaxLogFileSize {
			get { return _MaxLogFileSize; }
			set {
				_MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}
		
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The URL to retrieve the OAuth access token from.")]
		[System.ComponentModel.DisplayName("OAuth Access Token URL")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string OAuthAccessTokenURL {
			get { return _OAuthAccessTokenURL; }
			set {
				_OAuthAccessTokenURL = value;
				SetValue("OAuth Access Token URL", value);
			}
		}
		
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.Description("The authorization URL for the OAuth service.")]
		[System.ComponentModel.DisplayName("OAuth Authorization URL")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		public string OAuthAuthorizationURL {
			get { return _OAuthAuthorizationURL; }
			set {
				_OAuthAuthorizationURL = value;
				SetValue("OAuth Authorization URL", value);
			}
		}
		
		/// <summary>
		/// Grouped under Authentication rather than OAuth, unlike the other OAuth properties; the
		/// grouping affects only the property grid.
		/// </summary>
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The OAuth callback URL to return to when authenticating.")]
		[System.ComponentModel.DefaultValue("")]
		[MyBrowsable()]
		[System.ComponentModel.DisplayName("OAuth Callback URL")]
		public string OAuthCallbackURL {
			get { return _OAuthCallbackURL; }
			set {
				_OAuthCallbackURL = value;
				SetValue("OAuth Callback URL", value);
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.DisplayName("OAuth Client Id")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string OAuthClientId {
			get { return _OAuthClientId; }
			set {
				_OAuthClientId = value;
				SetValue("OAuth Client Id", value);
			}
		}
		
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("OAuth Client Secret")]
		[System.ComponentModel.Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[System.ComponentModel.Category("OAuth")]
		public string OAuthClientSecret {
			get { return _OAuthClientSecret; }
			set {
				_OAuthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
		}
		
		/// <summary>
		/// Kept as one comma-separated string; this builder does not split it into name=value
		/// pairs.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Params")]
		[System.ComponentModel.Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OAuth")]
		public string OAuthParams {
			get { return _OAuthParams; }
			set {
				_OAuthParams = value;
				SetValue("OAuth Params", value);
			}
		}
		
		[System.ComponentModel.Description("The URL the service provides to retrieve request tokens from. Required in OAuth 1.0.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("OAuth Request Token URL")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("OAuth")]
		public string OAuthRequestTokenURL {
			get { return _OAuthRequestTokenURL; }
			set {
				_OAuthRequestTokenURL = value;
				SetValue("OAuth Request Token URL", value);
			}
		}
		
		/// <summary>
		/// The default keeps %APPDATA% literally; nothing in this builder expands environment
		/// variables. "oauthsettingslocation" is also in the extra-name list, but the typed match
		/// in TrySetValue takes it first.
		/// </summary>
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OAuth Settings Location")]
		[System.ComponentModel.Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH.")]
		public string OAuthSettingsLocation {
			get { return _OAuthSettingsLocation; }
			set {
				_OAuthSettingsLocation = value;
				SetValue("OAuth Settings Location", value);
			}
		}
		
		/// <summary>
		/// Empty default outside the candidate list, as Clear and Remove assign; the setter accepts
		/// any version text.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("The version of OAuth being used. Enter 1.0 or 2.0.")]
		[System.ComponentModel.Category("OAuth")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("OAuth Version")]
		[CandidateValue("1.0,2.0")]
		public string OAuthVersion {
			get { return _OAuthVersion; }
			set {
				_OAuthVersion = value;
				SetValue("OAuth Version", value);
			}
		}
		
		/// <summary>
		/// Default "AUTO" matches Clear and Remove; other candidates are stored as plain text.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("OData Version")]
		[System.ComponentModel.Description("The version of OData to use. By default the provider will attempt to auto detect the version.")]
		[CandidateValue("AUTO,2.0,3.0,4.0")]
		[System.ComponentModel.DefaultValue("AUTO")]
		[System.ComponentModel.Category("Misc")]
		public string ODataVersion {
			get { return _ODataVersion; }
			set {
				_ODataVersion = value;
				SetValue("OData Version", value);
			}
		}
		
		/// <summary>
		/// GetDefaultConnectionString reads this value, so it is the only keyword a new or emptied
		/// builder carries in its connection string.
		/// </summary>
		[System.ComponentModel.DisplayName("Offline")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public bool Offline {
			get { return _Offline; }
			set {
				_Offline = value;
				SetValue("Offline", value);
			}
		}
		
		/// <summary>
		/// Stored as one string under "Other"; its contents are not parsed into separate keywords.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Other")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other {
			get { return _Other; }
			set {
				_Other = value;
				SetValue("Other", value);
			}
		}
		
		/// <summary>
		/// Masked in a property grid only; the dictionary holds the text.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[MyBrowsable()]
		[System.ComponentModel.Description("The password used to authenticate to the OData site.")]
		[System.ComponentModel.DisplayName("Password")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DefaultValue("")]
		public string Password {
			get { return _Password; }
			set {
				_Password = value;
				SetValue("Password", value);
			}
		}
		
		/// <summary>
		/// Empty default, as Clear and Remove assign; the candidate list is not checked by the
		/// setter.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC).")]
		[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[System.ComponentModel.Category("Proxy")]
		public string ProxyAuthScheme {
			get { return _ProxyAuthScheme; }
			set {
				_ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Default true; Clear and Remove restore true, so removing the key turns auto-detection
		/// back on.
		/// </summary>
		[System.ComponentModel.DisplayName("Proxy Auto Detect")]
		[System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DefaultValue(true)]
		public bool ProxyAutoDetect {
			get { return _ProxyAutoDetect; }
			set {
				_ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Proxy Password")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("A password, if authenticating with a proxy server.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string ProxyPassword {
			get { return _ProxyPassword; }
			set {
				_ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		
		/// <summary>
		/// Port kept as text with no numeric or range check.
		/// </summary>
		[System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DisplayName("Proxy Port")]
		public string ProxyPort {
			get { return _ProxyPort; }
			set {
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Proxy Server")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string ProxyServer {
			get { return _ProxyServer; }
			set {
				_ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		
		/// <summary>
		/// Empty by default like ProxyAuthScheme; Clear and Remove assign "".
		/// </summary>
		[System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DisplayName("Proxy SSL Type")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.TypeConverterAttribute(typeof(ODataConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType {
			get { return _ProxySSLType; }
			set {
				_ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.DisplayName("Proxy User")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("A user name, if authentication is to be used for the proxy.")]
		public string ProxyUser {
			get { return _ProxyUser; }
			set {
				_ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		
		/// <summary>
		/// Kept as free text; the builder does not interpret its contents.
		/// </summary>
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Pseudo Columns")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string PseudoColumns {
			get { return _PseudoColumns; }
			set {
				_PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		
		/// <summary>
		/// A duration in seconds held as text; nothing here parses it.
		/// </summary>
		[System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.DisplayName("Query Cache")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string QueryCache {
			get { return _QueryCache; }
			set {
				_QueryCache = value;
				SetValue("Query Cache", value);
			}
		}
		
		/// <summary>
		/// This builder only records the flag as "True"/"False"; nothing in this class enforces it.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("You can use this property to enforce read-only access to OData from the provider.")]
		[System.ComponentModel.DisplayName("Readonly")]
		[System.ComponentModel.Category("")]
		public bool Readonly {
			get { return _Readonly; }
			set {
				_Readonly = value;
				SetValue("Readonly", value);
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The runtime key used for licensing.")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("RTK")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string RTK {
			get { return _RTK; }
			set {
				_RTK = value;
				SetValue("RTK", value);
			}
		}
		
		/// <summary>
		/// The multiline editor allows values with line breaks, which are stored as given.
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("SSL Cert")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The certificate to be accepted from the server when connecting using SSL.")]
		[System.ComponentModel.DefaultValue("")]
		public string SSLCert {
			get { return _SSLCert; }
			set {
				_SSLCert = value;
				SetValue("SSL Cert", value);
			}
		}
		
		/// <summary>
		/// The comma-separated list is stored as one string and not split here.
		/// </summary>
		[System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.DisplayName("Tables")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string Tables {
			get { return _Tables; }
			set {
				_Tables = value;
				SetValue("Tables", value);
			}
		}
		
		/// <summary>
		/// Default "60". "timeout" also appears in the extra-name list, but the typed branch in
		/// TrySetValue matches it first.
		/// </summary>
		[System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[System.ComponentModel.DefaultValue("60")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Timeout")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string Timeout {
			get { return _Timeout; }
			set {
				_Timeout = value;
				SetValue("Timeout", value);
			}
		}
		
		/// <summary>
		/// Boolean, default false, stored as "True"/"False".
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.DisplayName("Upper Case Identifiers")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public bool UpperCaseIdentifiers {
			get { return _UpperCaseIdentifiers; }
			set {
				_UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		/// <summary>
		/// Target of the class DefaultProperty attribute; empty by default and stored without
		/// format checks.
		/// </summary>
		[MyBrowsable()]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("URL to the Organization root or the OData services file. For example, http://MySite/MyOrganization.")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DisplayName("Url")]
		public string Url {
			get { return _Url; }
			set {
				_Url = value;
				SetValue("Url", value);
			}
		}
		
		/// <summary>
		/// Although it holds true/false text, this is a string property: TrySetValue uses
		/// Convert.ToString, so any text such as "yes" is accepted, unlike the boolean properties.
		/// The default is the string "True".
		/// </summary>
		[System.ComponentModel.DisplayName("Use Etags")]
		[System.ComponentModel.DefaultValue("True")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Description("Whether or  not the OData source uses Etags.")]
		public string UseEtags {
			get { return _UseEtags; }
			set {
				_UseEtags = value;
				SetValue("Use Etags", value);
			}
		}
		
		/// <summary>
		/// Same string handling as UseEtags, with the string default "True".
		/// </summary>
		[System.ComponentModel.DefaultValue("True")]
		[System.ComponentModel.Description("Boolean determining if the Id column representing the direct URL to a given entity will be displayed.")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.DisplayName("Use Id Url")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string UseIdUrl {
			get { return _UseIdUrl; }
			set {
				_UseIdUrl = value;
				SetValue("Use Id Url", value);
			}
		}
		
		/// <summary>
		/// Plain text under "User"; empty by default.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The user who is authenticating to the OData site.")]
		[MyBrowsable()]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.DisplayName("User")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public string User {
			get { return _User; }
			set {
				_User = value;
				SetValue("User", value);
			}
		}
		
		/// <summary>
		/// Level held as the string "1"; no numeric check is made.
		/// </summary>
		[System.ComponentModel.DefaultValue("1")]
		[System.ComponentModel.DisplayName("Verbosity")]
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
		public string Verbosity {
			get { return _Verbosity; }
			set {
				_Verbosity = value;
				SetValue("Verbosity", value);
			}
		}
		
		/// <summary>
		/// Both accessors match the keyword with whitespace removed and case ignored. Getting
		/// returns the typed value boxed, so "Auto Cache" yields a bool false rather than the
		/// stored text "False". Setting converts the value and writes it through the property. A
		/// name neither method recognises throws the exception that InvalidKeyword builds, using
		/// the key as the caller passed it.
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
		/// This restores the typed fields, drops the undocumented values and calls the base reset.
		/// The base constructor path relies on it to start from known
		/// defaults. Each value here must match the property's DefaultValue and the value Remove
		/// assigns.
		/// </summary>
		public override void Clear() {
			// base.Clear empties the dictionary, and the fields are reset to defaults without
			// being written back. After Clear the connection string text is empty while every
			// property reads its default.
			base.Clear();
			_AuthScheme = "NONE";
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_ContinueOnError = false;
			_CustomHeaders = "";
			_CustomUrlParams = "";
			_DataFormat = "";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_IncludeDualTable = false;
			_InitiateOAuth = "OFF";
			_KerberosSPN = "";
			_LimitKeySize = "255";
			_Location = "";
			_Logfile = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = "16000";
			_MaxLogFileSize = "";
			_OAuthAccessTokenURL = "";
			_OAuthAuthorizationURL = "";
			_OAuthCallbackURL = "";
			_OAuthClientId = "";
			_OAuthClientSecret = "";
			_OAuthParams = "";
			_OAuthRequestTokenURL = "";
			_OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt";
			_OAuthVersion = "";
			_ODataVersion = "AUTO";
			_Offline = false;
			_Other = "";
			_Password = "";
			_ProxyAuthScheme = "";
			_ProxyAutoDetect = true;
			_ProxyPassword = "";
			_ProxyPort = "";
			_ProxyServer = "";
			_ProxySSLType = "";
			_ProxyUser = "";
			_PseudoColumns = "";
			_QueryCache = "";
			_Readonly = false;
			_RTK = "";
			_SSLCert = "";
			_Tables = "";
			_Timeout = "60";
			_UpperCaseIdentifiers = false;
			_Url = "";
			_UseEtags = "True";
			_UseIdUrl = "True";
			_User = "";
			_Verbosity = "1";
			// Dropping the dictionary rather than emptying it lets UndocumentedProperties create a
			// new one on next use. The extra-name list and the Keys cache are kept.
			_undocumentedProperties = null;
		}
		
		/// <summary>
		/// Returns every supported display name, whether or not it has been set; the 58 names are
		/// exactly the keys SetValue writes, in the same order as the fields. The list is built on
		/// the first read, and the same read-only collection is returned afterwards. Names from
		/// ProviderUndocumentedPropertyList are not included.
		/// </summary>
		public override ICollection Keys {
			get {
				if ((_validKeyWords == null)) {
					System.Collections.Generic.List<String> list;
					list = new System.Collections.Generic.List<String>();
					list.Add("Auth Scheme");
					list.Add("Auto Cache");
					list.Add("Cache Connection");
					list.Add("Cache Location");
					list.Add("Cache Metadata");
					list.Add("Continue On Error");
					list.Add("Custom Headers");
					list.Add("Custom Url Params");
					list.Add("Data Format");
					list.Add("Firewall Password");
					list.Add("Firewall Port");
					list.Add("Firewall Server");
					list.Add("Firewall Type");
					list.Add("Firewall User");
					list.Add("Include Dual Table");
					list.Add("Initiate OAuth");
					list.Add("Kerberos SPN");
					list.Add("Limit Key Size");
					list.Add("Location");
					list.Add("Logfile");
					list.Add("Map To Int");
					list.Add("Map To Long Varchar");
					list.Add("Map To WVarchar");
					list.Add("Maximum Column Size");
					list.Add("Max Log File Size");
					list.Add("OAuth Access Token URL");
					list.Add("OAuth Authorization URL");
					list.Add("OAuth Callback URL");
					list.Add("OAuth Client Id");
					list.Add("OAuth Client Secret");
					list.Add("OAuth Params");
					list.Add("OAuth Request Token URL");
					list.Add("OAuth Settings Location");
					list.Add("OAuth Version");
					list.Add("OData Version");
					list.Add("Offline");
					list.Add("Other");
					list.Add("Password");
					list.Add("Proxy Auth Scheme");
					list.Add("Proxy Auto Detect");
					list.Add("Proxy Password");
					list.Add("Proxy Port");
					list.Add("Proxy Server");
					list.Add("Proxy SSL Type");
					list.Add("Proxy User");
					list.Add("Pseudo Columns");
					list.Add("Query Cache");
					list.Add("Readonly");
					list.Add("RTK");
					list.Add("SSL Cert");
					list.Add("Tables");
					list.Add("Timeout");
					list.Add("Upper Case Identifiers");
					list.Add("Url");
					list.Add("Use Etags");
					list.Add("Use Id Url");
					list.Add("User");
					list.Add("Verbosity");
					// ToArray copies the list, so the ReadOnlyCollection wraps an array that
					// nothing else refers to.
					_validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
				}
				return _validKeyWords;
			}
		}
		
		/// <summary>
		/// Matches the spaced display name case-insensitively but, unlike the indexer, does not
		/// strip whitespace: Remove("auth scheme") can succeed while Remove("AuthScheme") returns
		/// false. A field is reset only when base.Remove reports that the key was present, so a
		/// known name that was never set returns false. Values in UndocumentedProperties are not
		/// handled.
		/// </summary>
		public override bool Remove(string key) {
			// The name check runs before base.Remove, so only the matching entry is removed. When
			// base.Remove returns false, none of the later names match either, and control falls
			// through to the final return false.
			if ((_comparer.Compare(key, "Auth Scheme") == 0) && base.Remove(key)) {
				_AuthScheme = "NONE";
				return true;}
			if ((_comparer.Compare(key, "Auto Cache") == 0) && base.Remove(key)) {
				_AutoCache = false;
				return true;}
			if ((_comparer.Compare(key, "Cache Connection") == 0) && base.Remove(key)) {
				_CacheConnection = "";
				return true;}
			if ((_comparer.Compare(key, "Cache Location") == 0) && base.Remove(key)) {
				_CacheLocation = "";
				return true;}
			if ((_comparer.Compare(key, "Cache Metadata") == 0) && base.Remove(key)) {
				_CacheMetadata = false;
				return true;}
			if ((_comparer.Compare(key, "Continue On Error") == 0) && base.Remove(key)) {
				_ContinueOnError = false;
				return true;}
			if ((_comparer.Compare(key, "Custom Headers") == 0) && base.Remove(key)) {
				_CustomHeaders = "";
				return true;}
			if ((_comparer.Compare(key, "Custom Url Params") == 0) && base.Remove(key)) {
				_CustomUrlParams = "";
				return true;}
			if ((_comparer.Compare(key, "Data Format") == 0) && base.Remove(key)) {
				_DataFormat = "";
				return true;}
			if ((_comparer.Compare(key, "Firewall Password") == 0) && base.Remove(key)) {
				_FirewallPassword = "";
				return true;}
			if ((_comparer.Compare(key, "Firewall Port") == 0) && base.Remove(key)) {
				_FirewallPort = "";
				return true;}
			if ((_comparer.Compare(key, "Firewall Server") == 0) && base.Remove(key)) {
				_FirewallServer = "";
				return true;}
			if ((_comparer.Compare(key, "Firewall Type") == 0) && base.Remove(key)) {
				_FirewallType = "NONE";
				return true;}
			if ((_comparer.Compare(key, "Firewall User") == 0) && base.Remove(key)) {
				_FirewallUser = "";
				return true;}
			if ((_comparer.Compare(key, "Include Dual Table") == 0) && base.Remove(key)) {
				_IncludeDualTable = false;
				return true;}
			if ((_comparer.Compare(key, "Initiate OAuth") == 0) && base.Remove(key)) {
				_InitiateOAuth = "OFF";
				return true;}
			if ((_comparer.Compare(key, "Kerberos SPN") == 0) && base.Remove(key)) {
				_KerberosSPN = "";
				return true;}
			if ((_comparer.Compare(key, "Limit Key Size") == 0) && base.Remove(key)) {
				_LimitKeySize = "255";
				return true;}
			if ((_comparer.Compare(key, "Location") == 0) && base.Remove(key)) {
				_Location = "";
				return true;}
			if ((_comparer.Compare(key, "Logfile") == 0) && base.Remove(key)) {
				_Logfile = "";
				return true;}
			if ((_comparer.Compare(key, "Map To Int") == 0) && base.Remove(key)) {
				_MapToInt = false;
				return true;}
			if ((_comparer.Compare(key, "Map To Long Varchar") == 0) && base.Remove(key)) {
				_MapToLongVarchar = "-1";
				return true;}
			if ((_comparer.Compare(key, "Map To WVarchar") == 0) && base.Remove(key)) {
				_MapToWVarchar = true;
				return true;}
			if ((_comparer.Compare(key, "Maximum Column Size") == 0) && base.Remove(key)) {
				_MaximumColumnSize = "16000";
				return true;}
			if ((_comparer.Compare(key, "Max Log File Size") == 0) && base.Remove(key)) {
				_MaxLogFileSize = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Access Token URL") == 0) && base.Remove(key)) {
				_OAuthAccessTokenURL = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Authorization URL") == 0) && base.Remove(key)) {
				_OAuthAuthorizationURL = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Callback URL") == 0) && base.Remove(key)) {
				_OAuthCallbackURL = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Client Id") == 0) && base.Remove(key)) {
				_OAuthClientId = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Client Secret") == 0) && base.Remove(key)) {
				_OAuthClientSecret = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Params") == 0) && base.Remove(key)) {
				_OAuthParams = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Request Token URL") == 0) && base.Remove(key)) {
				_OAuthRequestTokenURL = "";
				return true;}
			if ((_comparer.Compare(key, "OAuth Settings Location") == 0) && base.Remove(key)) {
				_OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt";
				return true;}
			if ((_comparer.Compare(key, "OAuth Version") == 0) && base.Remove(key)) {
				_OAuthVersion = "";
				return true;}
			if ((_comparer.Compare(key, "OData Version") == 0) && base.Remove(key)) {
				_ODataVersion = "AUTO";
				return true;}
			if ((_comparer.Compare(key, "Offline") == 0) && base.Remove(key)) {
				_Offline = false;
				return true;}
			if ((_comparer.Compare(key, "Other") == 0) && base.Remove(key)) {
				_Other = "";
				return true;}
			if ((_comparer.Compare(key, "Password") == 0) && base.Remove(key)) {
				_Password = "";
				return true;}
			if ((_comparer.Compare(key, "Proxy Auth Scheme") == 0) && base.Remove(key)) {
				_ProxyAuthScheme = "";
				return true;}
			if ((_comparer.Compare(key, "Proxy Auto Detect") == 0) && base.Remove(key)) {
				_ProxyAutoDetect = true;
				return true;}
			if ((_comparer.Compare(key, "Proxy Password") == 0) && base.Remove(key)) {
				_ProxyPassword = "";
				return true;}
			if ((_comparer.Compare(key, "Proxy Port") == 0) && base.Remove(key)) {
				_ProxyPort = "";
				return true;}
			if ((_comparer.Compare(key, "Proxy Server") == 0) && base.Remove(key)) {
				_ProxyServer = "";
				return true;}
			if ((_comparer.Compare(key, "Proxy SSL Type") == 0) && base.Remove(key)) {
				_ProxySSLType = "";
				return true;}
			if ((_comparer.Compare(key, "Proxy User") == 0) && base.Remove(key)) {
				_ProxyUser = "";
				return true;}
			if ((_comparer.Compare(key, "Pseudo Columns") == 0) && base.Remove(key)) {
				_PseudoColumns = "";
				return true;}
			if ((_comparer.Compare(key, "Query Cache") == 0) && base.Remove(key)) {
				_QueryCache = "";
				return true;}
			if ((_comparer.Compare(key, "Readonly") == 0) && base.Remove(key)) {
				_Readonly = false;
				return true;}
			if ((_comparer.Compare(key, "RTK") == 0) && base.Remove(key)) {
				_RTK = "";
				return true;}
			if ((_comparer.Compare(key, "SSL Cert") == 0) && base.Remove(key)) {
				_SSLCert = "";
				return true;}
			if ((_comparer.Compare(key, "Tables") == 0) && base.Remove(key)) {
				_Tables = "";
				return true;}
			if ((_comparer.Compare(key, "Timeout") == 0) && base.Remove(key)) {
				_Timeout = "60";
				return true;}
			if ((_comparer.Compare(key, "Upper Case Identifiers") == 0) && base.Remove(key)) {
				_UpperCaseIdentifiers = false;
				return true;}
			if ((_comparer.Compare(key, "Url") == 0) && base.Remove(key)) {
				_Url = "";
				return true;}
			if ((_comparer.Compare(key, "Use Etags") == 0) && base.Remove(key)) {
				_UseEtags = "True";
				return true;}
			if ((_comparer.Compare(key, "Use Id Url") == 0) && base.Remove(key)) {
				_UseIdUrl = "True";
				return true;}
			if ((_comparer.Compare(key, "User") == 0) && base.Remove(key)) {
				_User = "";
				return true;}
			if ((_comparer.Compare(key, "Verbosity") == 0) && base.Remove(key)) {
				_Verbosity = "1";
				return true;}
			// Reached for unknown names, for extra names kept in UndocumentedProperties and for
			// known names absent from the base dictionary.
			return false;
		}
		
		/// <summary>
		/// Builds but does not throw the exception; both indexer accessors throw what it returns.
		/// The keyword is reported as received, before any whitespace is stripped.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			const string errorMessage = "Keyword not supported: '{0}'";
			return new System.ArgumentException(Localization.Format(errorMessage, keyword));
		}
		
		/// <summary>
		/// Writes through base[key], which reaches DbConnectionStringBuilder's own indexer and not
		/// the override, so a property setter does not loop back into TrySetValue. Convert.ToString
		/// turns true into "True" and null into an empty string, so the stored text is not null.
		/// </summary>
		private void SetValue(string key, object value) {
			base[key] = System.Convert.ToString(value);
		}
		
		/// <summary>
		/// Strips all whitespace but does not lowercase, relying on _comparer to ignore case:
		/// "Cache Metadata", "CACHEMETADATA" and "cache\tmetadata" all match. The value comes from
		/// the typed property, so booleans come back as bool. A null key makes Regex.Replace throw
		/// ArgumentNullException. Unmatched names, including those stored in
		/// UndocumentedProperties, return false.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = Regex.Replace(key, "\\s+", string.Empty);
			// An out parameter must be assigned on every path, so value starts as null and stays
			// null when no name matches.
			value = null;
			if ((_comparer.Compare(key, "authscheme") == 0)) {
				value = AuthScheme;
				return true;}
			if ((_comparer.Compare(key, "autocache") == 0)) {
				value = AutoCache;
				return true;}
			if ((_comparer.Compare(key, "cacheconnection") == 0)) {
				value = CacheConnection;
				return true;}
			if ((_comparer.Compare(key, "cachelocation") == 0)) {
				value = CacheLocation;
				return true;}
			if ((_comparer.Compare(key, "cachemetadata") == 0)) {
				value = CacheMetadata;
				return true;}
			if ((_comparer.Compare(key, "continueonerror") == 0)) {
				value = ContinueOnError;
				return true;}
			if ((_comparer.Compare(key, "customheaders") == 0)) {
				value = CustomHeaders;
				return true;}
			if ((_comparer.Compare(key, "customurlparams") == 0)) {
				value = CustomUrlParams;
				return true;}
			if ((_comparer.Compare(key, "dataformat") == 0)) {
				value = DataFormat;
				return true;}
			if ((_comparer.Compare(key, "firewallpassword") == 0)) {
				value = FirewallPassword;
				return true;}
			if ((_comparer.Compare(key, "firewallport") == 0)) {
				value = FirewallPort;
				return true;}
			if ((_comparer.Compare(key, "firewallserver") == 0)) {
				value = FirewallServer;
				return true;}
			if ((_comparer.Compare(key, "firewalltype") == 0)) {
				value = FirewallType;
				return true;}
			if ((_comparer.Compare(key, "firewalluser") == 0)) {
				value = FirewallUser;
				return true;}
			if ((_comparer.Compare(key, "includedualtable") == 0)) {
				value = IncludeDualTable;
				return true;}
			if ((_comparer.Compare(key, "initiateoauth") == 0)) {
				value = InitiateOAuth;
				return true;}
			if ((_comparer.Compare(key, "kerberosspn") == 0)) {
				value = KerberosSPN;
				return true;}
			if ((_comparer.Compare(key, "limitkeysize") == 0)) {
				value = LimitKeySize;
				return true;}
			if ((_comparer.Compare(key, "location") == 0)) {
				value = Location;
				return true;}
			if ((_comparer.Compare(key, "logfile") == 0)) {
				value = Logfile;
				return true;}
			if ((_comparer.Compare(key, "maptoint") == 0)) {
				value = MapToInt;
				return true;}
			if ((_comparer.Compare(key, "maptolongvarchar") == 0)) {
				value = MapToLongVarchar;
				return true;}
			if ((_comparer.Compare(key, "maptowvarchar") == 0)) {
				value = MapToWVarchar;
				return true;}
			if ((_comparer.Compare(key, "maximumcolumnsize") == 0)) {
				value = MaximumColumnSize;
				return true;}
			if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
				value = MaxLogFileSize;
				return true;}
			if ((_comparer.Compare(key, "oauthaccesstokenurl") == 0)) {
				value = OAuthAccessTokenURL;
				return true;}
			if ((_comparer.Compare(key, "oauthauthorizationurl") == 0)) {
				value = OAuthAuthorizationURL;
				return true;}
			if ((_comparer.Compare(key, "oauthcallbackurl") == 0)) {
				value = OAuthCallbackURL;
				return true;}
			if ((_comparer.Compare(key, "oauthclientid") == 0)) {
				value = OAuthClientId;
				return true;}
			if ((_comparer.Compare(key, "oauthclientsecret") == 0)) {
				value = OAuthClientSecret;
				return true;}
			if ((_comparer.Compare(key, "oauthparams") == 0)) {
				value = OAuthParams;
				return true;}
			if ((_comparer.Compare(key, "oauthrequesttokenurl") == 0)) {
				value = OAuthRequestTokenURL;
				return true;}
			if ((_comparer.Compare(key, "oauthsettingslocation") == 0)) {
				value = OAuthSettingsLocation;
				return true;}
			if ((_comparer.Compare(key, "oauthversion") == 0)) {
				value = OAuthVersion;
				return true;}
			if ((_comparer.Compare(key, "odataversion") == 0)) {
				value = ODataVersion;
				return true;}
			if ((_comparer.Compare(key, "offline") == 0)) {
				value = Offline;
				return true;}
			if ((_comparer.Compare(key, "other") == 0)) {
				value = Other;
				return true;}
			if ((_comparer.Compare(key, "password") == 0)) {
				value = Password;
				return true;}
			if ((_comparer.Compare(key, "proxyauthscheme") == 0)) {
				value = ProxyAuthScheme;
				return true;}
			if ((_comparer.Compare(key, "proxyautodetect") == 0)) {
				value = ProxyAutoDetect;
				return true;}
			if ((_comparer.Compare(key, "proxypassword") == 0)) {
				value = ProxyPassword;
				return true;}
			if ((_comparer.Compare(key, "proxyport") == 0)) {
				value = ProxyPort;
				return true;}
			if ((_comparer.Compare(key, "proxyserver") == 0)) {
				value = ProxyServer;
				return true;}
			if ((_comparer.Compare(key, "proxyssltype") == 0)) {
				value = ProxySSLType;
				return true;}
			if ((_comparer.Compare(key, "proxyuser") == 0)) {
				value = ProxyUser;
				return true;}
			if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
				value = PseudoColumns;
				return true;}
			if ((_comparer.Compare(key, "querycache") == 0)) {
				value = QueryCache;
				return true;}
			if ((_comparer.Compare(key, "readonly") == 0)) {
				value = Readonly;
				return true;}
			if ((_comparer.Compare(key, "rtk") == 0)) {
				value = RTK;
				return true;}
			if ((_comparer.Compare(key, "sslcert") == 0)) {
				value = SSLCert;
				return true;}
			if ((_comparer.Compare(key, "tables") == 0)) {
				value = Tables;
				return true;}
			if ((_comparer.Compare(key, "timeout") == 0)) {
				value = Timeout;
				return true;}
			if ((_comparer.Compare(key, "uppercaseidentifiers") == 0)) {
				value = UpperCaseIdentifiers;
				return true;}
			if ((_comparer.Compare(key, "url") == 0)) {
				value = Url;
				return true;}
			if ((_comparer.Compare(key, "useetags") == 0)) {
				value = UseEtags;
				return true;}
			if ((_comparer.Compare(key, "useidurl") == 0)) {
				value = UseIdUrl;
				return true;}
			if ((_comparer.Compare(key, "user") == 0)) {
				value = User;
				return true;}
			if ((_comparer.Compare(key, "verbosity") == 0)) {
				value = Verbosity;
				return true;}
			return false;
		}
		
		/// <summary>
		/// Creates the dictionary on first access, so Clear can drop it by setting the field to
		/// null. Keys are the normalized names from TrySetValue: assigning "Max Precision" through
		/// the indexer stores the value under "maxprecision".
		/// </summary>
		internal System.Collections.Generic.Dictionary<String, String> UndocumentedProperties {
			get {
				if ((_undocumentedProperties == null)) {
					_undocumentedProperties = new System.Collections.Generic.Dictionary<string,string>();
				}
				return _undocumentedProperties;
			}
		}
		
		/// <summary>
		/// Built once per builder from the fixed defaults plus any comma-separated names in the
		/// "UndocumentedProperties" application setting. Each name is lowercased and stripped of
		/// whitespace so it equals the normalized keys TrySetValue produces: "Schema Cache
		/// Duration" becomes "schemacacheduration". The cached list survives Clear, and a name
		/// already among the defaults is added again, which Contains tolerates.
		/// </summary>
		private System.Collections.Generic.List<String> ProviderUndocumentedPropertyList {
			get {
				if ((_providerUndocumentedPropertyList == null)) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
					string undocProps = AppSettings.Current.GetValue("UndocumentedProperties");
					// A null or empty setting leaves only the defaults.
					if (!string.IsNullOrEmpty(undocProps)) {
						string[] undocPropsNames = StringUtil.Split(undocProps, true, ",");
						for (int i = 0; (i < undocPropsNames.Length); i++) {
							string name = undocPropsNames[i];
							string normalizedName = Regex.Replace(name.ToLower(), "\\s+", string.Empty);
							_providerUndocumentedPropertyList.Add(normalizedName);
						}
					}
				}
				return _providerUndocumentedPropertyList;
			}
		}
		
		/// <summary>
		/// Returns a new list on each call, so the cached copy can be appended to without affecting
		/// later calls. Entries are already in normalized form. Those that equal a typed keyword,
		/// such as "initiateoauth", "oauthsettingslocation" and "timeout", are matched first by the
		/// typed branches in TrySetValue and never reach this list's check.
		/// </summary>
		private static System.Collections.Generic.List<String> GetDefaultUndocumentedPropertyList() {
			return new System.Collections.Generic.List<string>(new string[] {
							"allowreadonlycolumnsinupdate",
							"cachecommandtimeout",
							"cachetransactionsize",
							"clientculture",
							"culture",
							"defaultcolumnsize",
							"enablemultiplesyncs",
							"executestoredprocforschema",
							"ignoretypes",
							"initiateoauth",
							"maxlogsize",
							"maxprecision",
							"oauthrefreshtoken",
							"oauthsettingslocation",
							"preloaddatalocation",
							"replaceinvaliddateswithnull",
							"replicateignoredeletederrors",
							"replicateinterval",
							"replicatestartdate",
							"schemacacheduration",
							"supportaccesslinkedmode",
							"timeout"});
		}
		
		/// <summary>
		/// Tries the 58 typed names in turn and assigns through the property setter, which also
		/// writes the base dictionary under the spaced name. For example, setting "proxy AUTO
		/// detect" to "false" normalizes the key to "proxyautodetect", runs
		/// Convert.ToBoolean("false"), sets ProxyAutoDetect to false and stores "False" under
		/// "Proxy Auto Detect". For boolean targets a null value becomes false, and text other than
		/// true/false throws FormatException.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			// The typed checks would match without lowercasing, because _comparer ignores case.
			// The fallback below uses List.Contains, whose default string equality is
			// case-sensitive.
			key = Regex.Replace(key, "\\s+", string.Empty).ToLowerInvariant();
			if ((_comparer.Compare(key, "authscheme") == 0)) {
				AuthScheme = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "autocache") == 0)) {
				AutoCache = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "cacheconnection") == 0)) {
				CacheConnection = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "cachelocation") == 0)) {
				CacheLocation = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "cachemetadata") == 0)) {
				CacheMetadata = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "continueonerror") == 0)) {
				ContinueOnError = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "customheaders") == 0)) {
				CustomHeaders = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "customurlparams") == 0)) {
				CustomUrlParams = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "dataformat") == 0)) {
				DataFormat = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "firewallpassword") == 0)) {
				FirewallPassword = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "firewallport") == 0)) {
				FirewallPort = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "firewallserver") == 0)) {
				FirewallServer = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "firewalltype") == 0)) {
				FirewallType = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "firewalluser") == 0)) {
				FirewallUser = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "includedualtable") == 0)) {
				IncludeDualTable = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "initiateoauth") == 0)) {
				InitiateOAuth = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "kerberosspn") == 0)) {
				KerberosSPN = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "limitkeysize") == 0)) {
				LimitKeySize = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "location") == 0)) {
				Location = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "logfile") == 0)) {
				Logfile = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "maptoint") == 0)) {
				MapToInt = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "maptolongvarchar") == 0)) {
				MapToLongVarchar = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "maptowvarchar") == 0)) {
				MapToWVarchar = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "maximumcolumnsize") == 0)) {
				MaximumColumnSize = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
				MaxLogFileSize = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthaccesstokenurl") == 0)) {
				OAuthAccessTokenURL = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthauthorizationurl") == 0)) {
				OAuthAuthorizationURL = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthcallbackurl") == 0)) {
				OAuthCallbackURL = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthclientid") == 0)) {
				OAuthClientId = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthclientsecret") == 0)) {
				OAuthClientSecret = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthparams") == 0)) {
				OAuthParams = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthrequesttokenurl") == 0)) {
				OAuthRequestTokenURL = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthsettingslocation") == 0)) {
				OAuthSettingsLocation = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "oauthversion") == 0)) {
				OAuthVersion = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "odataversion") == 0)) {
				ODataVersion = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "offline") == 0)) {
				Offline = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "other") == 0)) {
				Other = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "password") == 0)) {
				Password = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "proxyauthscheme") == 0)) {
				ProxyAuthScheme = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "proxyautodetect") == 0)) {
				ProxyAutoDetect = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "proxypassword") == 0)) {
				ProxyPassword = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "proxyport") == 0)) {
				ProxyPort = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "proxyserver") == 0)) {
				ProxyServer = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "proxyssltype") == 0)) {
				ProxySSLType = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "proxyuser") == 0)) {
				ProxyUser = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
				PseudoColumns = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "querycache") == 0)) {
				QueryCache = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "readonly") == 0)) {
				Readonly = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "rtk") == 0)) {
				RTK = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "sslcert") == 0)) {
				SSLCert = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "tables") == 0)) {
				Tables = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "timeout") == 0)) {
				Timeout = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "uppercaseidentifiers") == 0)) {
				UpperCaseIdentifiers = System.Convert.ToBoolean(value);
				return true;}
			if ((_comparer.Compare(key, "url") == 0)) {
				Url = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "useetags") == 0)) {
				UseEtags = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "useidurl") == 0)) {
				UseIdUrl = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "user") == 0)) {
				User = System.Convert.ToString(value);
				return true;}
			if ((_comparer.Compare(key, "verbosity") == 0)) {
				Verbosity = System.Convert.ToString(value);
				return true;}
			// The key is stripped of whitespace and lowercased, so it matches a stored lowercase
			// name in any case: "maxprecision" and "MaxPrecision" are both accepted.
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				// Assigning through the indexer overwrites any earlier value for the same name, so
				// a repeated keyword keeps the last value. The value is not written to the base
				// dictionary.
				UndocumentedProperties[key] = System.Convert.ToString(value);
				return true;
			}
			// Returning false makes the indexer throw the exception from InvalidKeyword, which
			// also ends a ConnectionString assignment that contains the unknown keyword.
			return false;
		}
	}
	
}
