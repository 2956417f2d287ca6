/*
 * Holds the settings of a spreadsheet data provider connection on top of
 * DbConnectionStringBuilder, with one typed property per setting. Each property setter stores its
 * value in a private backing field and also hands it to SetValue under its display-name keyword.
 * The ConnectionString getter walks the builder's keys, keeps those ShouldSerialize accepts,
 * lowercases each name and renders values with the invariant culture, then appends chosen
 * undocumented properties. The setter reads pairs with ConnectionStringReader and re-emits them
 * through ConnectionStringWriter before the base class parses them. Attributes on each property
 * tell a property grid how to group, describe, default and edit it.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security;
using App.Failures;
namespace ZenraRa {
#pragma warning disable CS1591

	[DefaultPropertyAttribute("AuthScheme")]
	[TypeConverterAttribute(typeof(ExcelConnectionStringBuilderPropertySorter))]
	public partial class ExcelConnectionStringBuilder: DbConnectionStringBuilder {
		/// <summary>
		/// Backing fields, one per public property. Each getter returns its field unchanged, and
		/// each setter writes the field before calling SetValue, so the typed value and the keyword
		/// value are set together on every property assignment.
		/// </summary>
		private string _AccessKey;
		private bool _AllowFormula;
		private string _AuthKey;
		private string _AuthScheme;
		private string _AuthToken;
		private bool _AutoCache;
		private string _AWSAccessKey;
		private string _AWSPrincipalARN;
		private string _AWSRegion;
		private string _AWSRoleARN;
		private string _AWSSecretKey;
		private string _AWSSessionToken;
		private string _AzureAccessKey;
		private string _AzureEnvironment;
		private string _AzureSharedAccessSignature;
		private string _AzureStorageAccount;
		private string _AzureTenant;
		private string _BrowsableSchemas;
		private bool _BufferChanges;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		/// <summary>
		/// Seconds, stored as a plain int with no range limit; the matching property's design-time
		/// default is 600.
		/// </summary>
		private int _CacheTolerance;
		private string _CallbackURL;
		private string _Charset;
		private string _ClientCulture;
		private string _ConnectionType;
		private string _Culture;
		private string _CustomHeaders;
		private string _CustomUrlParams;
		private string _DefineTables;
		private string _EmptyValueMode;
		private bool _EnableOleDbCompatibility;
		private string _ExcelFile;
		private string _FirewallPassword;
		/// <summary>
		/// Plain int port number; nothing here limits it to a valid TCP port range.
		/// </summary>
		private int _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private bool _HasCrossSheetReferences;
		private string _Header;
		private bool _IgnoreCalcError;
		private bool _IncludeCustomNames;
		private bool _IncludeDropboxTeamResources;
		private string _InitiateOAuth;
		private string _KerberosKDC;
		private string _KerberosKeytabFile;
		private string _KerberosRealm;
		private string _KerberosServiceKDC;
		private string _KerberosServiceRealm;
		private string _KerberosSPN;
		private string _KerberosTicketCache;
		private string _Location;
		private string _Logfile;
		private string _LogModules;
		private int _MaximumColumnSize;
		private int _MaxLogFileCount;
		private string _MaxLogFileSize;
		private int _MaxRows;
		private string _MFASerialNumber;
		private string _MFAToken;
		private string _NullValueMode;
		private string _NullValues;
		private string _OAuthAccessToken;
		private string _OAuthAccessTokenSecret;
		private string _OAuthAccessTokenURL;
		private string _OAuthAuthorizationURL;
		private string _OAuthClientId;
		private string _OAuthClientSecret;
		private string _OAuthExpiresIn;
		private string _OAuthGrantType;
		private bool _OAuthIncludeCallbackURL;
		private string _OAuthJWTCert;
		private string _OAuthJWTCertPassword;
		private string _OAuthJWTCertSubject;
		private string _OAuthJWTCertType;
		private string _OAuthJWTIssuer;
		private string _OAuthJWTSubject;
		private string _OAuthParams;
		private string _OAuthPasswordGrantMode;
		private string _OAuthRefreshToken;
		private string _OAuthRefreshTokenURL;
		private string _OAuthRequestTokenURL;
		private string _OAuthSettingsLocation;
		private string _OAuthTokenTimestamp;
		private string _OAuthVerifier;
		private string _OAuthVersion;
		private bool _Offline;
		private string _OracleNamespace;
		private string _Orientation;
		private string _Other;
		private string _Password;
		private string _ProjectId;
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyExceptions;
		private string _ProxyPassword;
		private int _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;
		private string _PseudoColumns;
		private bool _Readonly;
		private bool _Recalculate;
		private string _Region;
		private int _RowScanDepth;
		private string _RTK;
		private string _Scope;
		private string _SecretKey;
		private string _SharePointEdition;
		private bool _ShowEmptyRows;
		private int _SkipTop;
		private string _SSHAuthMode;
		private string _SSHClientCert;
		private string _SSHClientCertPassword;
		private string _SSHClientCertSubject;
		private string _SSHClientCertType;
		private string _SSHPassword;
		private string _SSHUser;
		private string _SSLClientCert;
		private string _SSLClientCertPassword;
		private string _SSLClientCertSubject;
		private string _SSLClientCertType;
		private string _SSLMode;
		private string _SSLServerCert;
		private string _SSOLoginURL;
		private string _SSOProperties;
		private string _StorageBaseURL;
		private string _Tables;
		private int _Timeout;
		private string _TypeDetectionScheme;
		private string _URI;
		private bool _UseFastInsert;
		private string _User;
		private string _UserDefinedViews;
		private bool _UseVirtualHosting;
		private string _Verbosity;
		private string _Views;
		/// <summary>
		/// Values for settings that have no typed property; the ConnectionString getter reads them
		/// through UndocumentedProperties by lowercased name.
		/// </summary>
		private Dictionary<string,string> _undocumentedProperties;
		/// <summary>
		/// Names of undocumented settings to emit; its order sets the order in which those settings
		/// are appended after the documented keys.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		/// <summary>
		/// Delegates to the string constructor with an empty string, which then takes the
		/// null-or-empty branch of the ConnectionString setter and skips the reader entirely.
		/// </summary>
		public ExcelConnectionStringBuilder() : this("") {
			return;	
		}

		/// <summary>
		/// Clear runs before the assignment so nothing from base construction survives into the
		/// parsed result; the whole string then goes through this class's ConnectionString setter,
		/// not the base one.
		/// </summary>
		public ExcelConnectionStringBuilder(String connString) {
			Clear();
			ConnectionString = connString;
			return;	
		}

		private ReadOnlyCollection<String> _validKeyWords = null;
		
		/// <summary>
		/// Ordinal, case-insensitive comparison, so 'Auth Scheme' and 'AUTH SCHEME' match without
		/// any culture-specific casing rules.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Declared with new, so it hides rather than overrides the base property: code that holds
		/// the object as a DbConnectionStringBuilder reads and writes base.ConnectionString
		/// directly and bypasses both accessors below.
		/// </summary>
		public new string ConnectionString {
			get {
				var csb = new ConnectionStringWriter();
				// Each base keyword is lowercased with invariant rules so the output does not
				// depend on the current culture; for example 'Cache Tolerance' becomes 'cache
				// tolerance'.
				foreach(var el in this.Keys) {
					string keyword = ((string)el).ToLowerInvariant();
					// A key is written only when ShouldSerialize accepts it and TryGetValue finds
					// it; a stored null is passed to the writer as null instead of being
					// converted.
					if (ShouldSerialize(keyword) && TryGetValue(keyword, out object value)) {
						// Convert.ToString with the invariant culture makes the text independent
						// of regional settings: an int 600 becomes "600", and a bool becomes
						// "True" or "False".
						csb.Add(keyword, this[keyword] == null ? null : System.Convert.ToString(this[keyword], System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				// Second pass over the provider's list: a name is emitted only if its lowercased
				// form is a key in UndocumentedProperties, so listed names with no stored value
				// add nothing.
				foreach(var el in this.ProviderUndocumentedPropertyList){
					string keyword = el.ToLowerInvariant();
					if(this.UndocumentedProperties.ContainsKey(keyword)){
						csb.Add(keyword, this.UndocumentedProperties[keyword]);
					}
				}
				// The writer turns the collected pairs into the returned string, so quoting and
				// separators come from ConnectionStringWriter rather than from the base class.
				string returnStr = csb.ToConnectionString();
				return returnStr;
			}
			set {
				// Null and empty input skip the reader and go straight to the base setter.
				if(string.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
				} else {
					// Non-empty input is read one pair at a time; Next returns null when the input
					// is used up, which ends the loop.
					var provConnectionStringBuilder = new ConnectionStringReader(value);
					var csb = new ConnectionStringWriter();
					ConnectionPair pair;
					while((pair = provConnectionStringBuilder.Next()) != null) {
						// Key and value are copied unchanged into the writer; a repeated key is
						// passed on as often as it appears, and the writer and the base parser
						// decide what happens to it.
						csb.Add(pair.Key, pair.Value);
					}
					// The base parses the writer's rendering, not the raw input, into its key
					// collection; the typed backing fields are not assigned by this setter.
					base.ConnectionString = csb.ToConnectionString();
				}
			}
		}
		
		/// <summary>
		/// Every property below follows this shape. The getter returns the backing field. The
		/// setter writes the field, then calls SetValue with the keyword spelled as in
		/// DisplayNameAttribute, spaces included. RefreshProperties.All makes a property grid
		/// requery all properties after any change.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Authentication")]
		[DisplayNameAttribute("Access Key")]
		[DescriptionAttribute("Your  account access key. This value is accessible from your security credentials page.")]
		public string AccessKey {
			get {
				var value = _AccessKey;
				return value;
			}
			// The field is assigned before SetValue runs, so the getter already returns the new
			// value even if SetValue throws.
			set {
				_AccessKey = value;
				SetValue("Access Key", value);
			}
		}
		/// <summary>
		/// DefaultValueAttribute(true) is design-time metadata: a property grid treats true as the
		/// reset value and marks other values as changed. It does not initialize the field, which
		/// starts false like any bool field.
		/// </summary>
		[DefaultValueAttribute(true)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
		[CategoryAttribute("Data")]
		[DisplayNameAttribute("Allow Formula")]
		public bool AllowFormula {
			get {
				var value = _AllowFormula;
				return value;
			}
			// The bool is boxed for SetValue; when read back through the ConnectionString getter,
			// a stored bool renders as "True" or "False".
			set {
				_AllowFormula = value;
				SetValue("Allow Formula", value);
			}
		}
		/// <summary>
		/// Shown unmasked in a property grid because it has no PasswordPropertyTextAttribute,
		/// unlike FirewallPassword.
		/// </summary>
		[DefaultValueAttribute("")]
		[DescriptionAttribute("The authentication secret used to request and obtain the OAuth Access Token.")]
		[DisplayNameAttribute("Auth Key")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("OAuth")]
		public string AuthKey {
			get {
				var value = _AuthKey;
				return value;
			}
			set {
				_AuthKey = value;
				SetValue("Auth Key", value);
			}
		}
		/// <summary>
		/// The class's DefaultPropertyAttribute names this property, so a property grid selects it
		/// first. The converter offers the comma-separated candidate names as choices, but the
		/// setter accepts any string, including one outside the list, or null.
		/// </summary>
		[CategoryAttribute("Authentication")]
		[DescriptionAttribute("The type of authentication to use when connecting to remote services.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayNameAttribute("Auth Scheme")]
		[TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
		[DefaultValueAttribute("None")]
		[CandidateValueAttribute("OneLogin,AwsRootKeys,SFTP,AwsEC2Roles,Negotiate,None,AwsIAMRoles,GCPInstanceAccount,ADFS,Digest,Okta,OAuthPassword,PingFederate,OAuthClient,AwsMFA,OAuthPKCE,AwsTempCredentials,Azure,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,HMAC,OAuth,OAuthJWT,SharepointOAuth,Basic")]
		public string AuthScheme {
			get {
				var value = _AuthScheme;
				return value;
			}
			set {
				_AuthScheme = value;
				SetValue("Auth Scheme", value);
			}
		}
		/// <summary>
		/// Paired with AuthKey in the OAuth group; both setters store the text as given, with no
		/// format check.
		/// </summary>
		[DefaultValueAttribute("")]
		[DescriptionAttribute("The authentication token used to request and obtain the OAuth Access Token.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayNameAttribute("Auth Token")]
		[CategoryAttribute("OAuth")]
		public string AuthToken {
			get {
				var value = _AuthToken;
				return value;
			}
			set {
				_AuthToken = value;
				SetValue("Auth Token", value);
			}
		}
		/// <summary>
		/// Off by default. Its description ties it to CacheLocation, or to CacheConnection together
		/// with CacheProvider, but this setter checks neither and only records the flag.
		/// </summary>
		[DisplayNameAttribute("Auto Cache")]
		[DescriptionAttribute("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[CategoryAttribute("Caching")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValueAttribute(false)]
		public bool AutoCache {
			get {
				var value = _AutoCache;
				return value;
			}
			set {
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}
		/// <summary>
		/// One of several cloud credential properties marked MyBrowsable; the setter stores the key
		/// text exactly as given.
		/// </summary>
		[DisplayNameAttribute("AWS Access Key")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
		[DefaultValueAttribute("")]
		[MyBrowsable()]
		[CategoryAttribute("AWS Authentication")]
		public string AWSAccessKey {
			get {
				var value = _AWSAccessKey;
				return value;
			}
			set {
				_AWSAccessKey = value;
				SetValue("AWS Access Key", value);
			}
		}
		/// <summary>
		/// Sits in the AWS Authentication group but, unlike AWSAccessKey and AWSRoleARN, carries no
		/// MyBrowsable attribute.
		/// </summary>
		[DescriptionAttribute("The ARN of the SAML Identity provider in your AWS account.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayNameAttribute("AWS Principal ARN")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("AWS Authentication")]
		public string AWSPrincipalARN {
			get {
				var value = _AWSPrincipalARN;
				return value;
			}
			set {
				_AWSPrincipalARN = value;
				SetValue("AWS Principal ARN", value);
			}
		}
		/// <summary>
		/// The default NORTHERNVIRGINIA is one of the candidates, which are upper-case names
		/// without spaces, such as SAOPAULO and GOVCLOUDWEST. The converter offers them, but the
		/// setter stores any string.
		/// </summary>
		[CategoryAttribute("AWS Authentication")]
		[CandidateValueAttribute("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
		[DisplayNameAttribute("AWS Region")]
		[DescriptionAttribute("The hosting region for your Amazon Web Services.")]
		[MyBrowsable()]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValueAttribute("NORTHERNVIRGINIA")]
		[TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
		public string AWSRegion {
			get {
				var value = _AWSRegion;
				return value;
			}
			set {
				_AWSRegion = value;
				SetValue("AWS Region", value);
			}
		}
		/// <summary>
		/// Stored as given; nothing here checks the ARN format.
		/// </summary>
		[DefaultValueAttribute("")]
		[DisplayNameAttribute("AWS Role ARN")]
		[DescriptionAttribute("The Amazon Resource Name of the role to use when authenticating.")]
		[MyBrowsable()]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		public string AWSRoleARN {
			get {
				var value = _AWSRoleARN;
				return value;
			}
			set {
				_AWSRoleARN = value;
				SetValue("AWS Role ARN", value);
			}
		}
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[MyBrowsable()]
		[DescriptionAttribute("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		[DisplayNameAttribute("AWS Secret Key")]
		[CategoryAttribute("AWS Authentication")]
		[DefaultValueAttribute("")]
		public string AWSSecretKey {
			get {
				var value = _AWSSecretKey;
				return value;
			}
			set {
				_AWSSecretKey = value;
				SetValue("AWS Secret Key", value);
			}
		}
		/// <summary>
		/// No MyBrowsable attribute, unlike AWSSecretKey above it.
		/// </summary>
		[DescriptionAttribute("Your AWS session token.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("AWS Authentication")]
		[DefaultValueAttribute("")]
		[DisplayNameAttribute("AWS Session Token")]
		public string AWSSessionToken {
			get {
				var value = _AWSSessionToken;
				return value;
			}
			set {
				_AWSSessionToken = value;
				SetValue("AWS Session Token", value);
			}
		}
		/// <summary>
		/// First of the Azure Authentication group; the setter stores the key exactly as given.
		/// </summary>
		[DisplayNameAttribute("Azure Access Key")]
		[DescriptionAttribute("The storage key associated with your Microsoft Excel account.")]
		[CategoryAttribute("Azure Authentication")]
		[DefaultValueAttribute("")]
		[MyBrowsable()]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string AzureAccessKey {
			get {
				var value = _AzureAccessKey;
				return value;
			}
			set {
				_AzureAccessKey = value;
				SetValue("Azure Access Key", value);
			}
		}
		/// <summary>
		/// Defaults to GLOBAL; the converter offers the four candidates GLOBAL, CHINA, USGOVT and
		/// USGOVTDOD, and other strings are still stored.
		/// </summary>
		[DisplayNameAttribute("Azure Environment")]
		[CategoryAttribute("Azure Authentication")]
		[TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
		[DefaultValueAttribute("GLOBAL")]
		[DescriptionAttribute("The Azure Environment to use when establishing a connection.")]
		[CandidateValueAttribute("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string AzureEnvironment {
			get {
				var value = _AzureEnvironment;
				return value;
			}
			set {
				_AzureEnvironment = value;
				SetValue("Azure Environment", value);
			}
		}
		/// <summary>
		/// Stored as a single string and not parsed here.
		/// </summary>
		[DisplayNameAttribute("Azure Shared Access Signature")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Azure Authentication")]
		[DescriptionAttribute("A shared access key signature that may be used for authentication.")]
		[MyBrowsable()]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string AzureSharedAccessSignature {
			get {
				var value = _AzureSharedAccessSignature;
				return value;
			}
			set {
				_AzureSharedAccessSignature = value;
				SetValue("Azure Shared Access Signature", value);
			}
		}
		/// <summary>
		/// The storage account name is kept as given; no validation happens in the setter.
		/// </summary>
		[DefaultValueAttribute("")]
		[DescriptionAttribute("The name of your Azure storage account.")]
		[CategoryAttribute("Azure Authentication")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[MyBrowsable()]
		[DisplayNameAttribute("Azure Storage Account")]
		public string AzureStorageAccount {
			get {
				var value = _AzureStorageAccount;
				return value;
			}
			set {
				_AzureStorageAccount = value;
				SetValue("Azure Storage Account", value);
			}
		}
		/// <summary>
		/// The empty-string default stands for 'not specified'; the setter stores whatever it
		/// receives.
		/// </summary>
		[DescriptionAttribute("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
		[MyBrowsable()]
		[DisplayNameAttribute("Azure Tenant")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Azure Authentication")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string AzureTenant {
			get {
				var value = _AzureTenant;
				return value;
			}
			set {
				_AzureTenant = value;
				SetValue("Azure Tenant", value);
			}
		}
		/// <summary>
		/// A comma-separated list held as one string, for example SchemaA,SchemaB,SchemaC; the
		/// setter does not split or trim it.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Schema")]
		[DisplayNameAttribute("Browsable Schemas")]
		public string BrowsableSchemas {
			get {
				var value = _BrowsableSchemas;
				return value;
			}
			set {
				_BrowsableSchemas = value;
				SetValue("Browsable Schemas", value);
			}
		}
		/// <summary>
		/// Defaults to true in the designer; as with every bool here, the field itself starts false
		/// until the property is set.
		/// </summary>
		[DefaultValueAttribute(true)]
		[DisplayNameAttribute("Buffer Changes")]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("Indicates whether to hold changes to the data in memory until the connection is closed.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool BufferChanges {
			get {
				var value = _BufferChanges;
				return value;
			}
			set {
				_BufferChanges = value;
				SetValue("Buffer Changes", value);
			}
		}
		/// <summary>
		/// Pairs with CacheProvider. The description says the two together override CacheLocation,
		/// but these setters apply no precedence and only record values.
		/// </summary>
		[DisplayNameAttribute("Cache Connection")]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("Caching")]
		public string CacheConnection {
			get {
				var value = _CacheConnection;
				return value;
			}
			set {
				_CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}
		/// <summary>
		/// The default keeps the %APPDATA% token unexpanded inside the string. FolderSelector
		/// provides a folder-picking editor in a property grid.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[EditorAttribute(typeof(FolderSelector),typeof(System.Drawing.Design.UITypeEditor))]
		[CategoryAttribute("Caching")]
		[DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
		[DefaultValueAttribute("%APPDATA%\\EvdeFen\\Excel Data Provider")]
		[DisplayNameAttribute("Cache Location")]
		public string CacheLocation {
			get {
				var value = _CacheLocation;
				return value;
			}
			set {
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}
		/// <summary>
		/// Defaults to false; the setter passes the flag on unchanged.
		/// </summary>
		[CategoryAttribute("Caching")]
		[DisplayNameAttribute("Cache Metadata")]
		[DefaultValueAttribute(false)]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("This property determines whether or not to cache the table metadata to a file store.")]
		public bool CacheMetadata {
			get {
				var value = _CacheMetadata;
				return value;
			}
			set {
				_CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}
		/// <summary>
		/// Used together with CacheConnection; it is stored independently, and nothing here
		/// requires both to be set.
		/// </summary>
		[DescriptionAttribute("The name of the provider to be used to cache data.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayNameAttribute("Cache Provider")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Caching")]
		public string CacheProvider {
			get {
				var value = _CacheProvider;
				return value;
			}
			set {
				_CacheProvider = value;
				SetValue("Cache Provider", value);
			}
		}
		/// <summary>
		/// Whole seconds. With the default of 600 and AutoCache on, cached results up to ten
		/// minutes old are tolerated. It is written to the connection string as "600". There is no
		/// range check, so zero or negative values are stored as given.
		/// </summary>
		[DescriptionAttribute("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[DisplayNameAttribute("Cache Tolerance")]
		[DefaultValueAttribute(600)]
		[CategoryAttribute("Caching")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public int CacheTolerance {
			get {
				var value = _CacheTolerance;
				return value;
			}
			set {
				_CacheTolerance = value;
				SetValue("Cache Tolerance", value);
			}
		}
		/// <summary>
		/// Stored as given; nothing here compares it with the app's registered callback URL.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[DisplayNameAttribute("Callback URL")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("OAuth")]
		public string CallbackURL {
			get {
				var value = _CallbackURL;
				return value;
			}
			set {
				_CallbackURL = value;
				SetValue("Callback URL", value);
			}
		}
		/// <summary>
		/// The empty CategoryAttribute places this and the other settings in an unnamed group in a
		/// property grid.
		/// </summary>
		[DisplayNameAttribute("Charset")]
		[DescriptionAttribute("Specifies the session character set for encoding and decoding character data transferred to and from the Microsoft Excel file. The default value is UTF-8.")]
		[CategoryAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValueAttribute("UTF-8")]
		public string Charset {
			get {
				var value = _Charset;
				return value;
			}
			set {
				_Charset = value;
				SetValue("Charset", value);
			}
		}
		/// <summary>
		/// A culture name such as en-US, stored as plain text and not checked against CultureInfo
		/// here.
		/// </summary>
		[DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("")]
		[DescriptionAttribute("This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.")]
		[DisplayNameAttribute("Client Culture")]
		public string ClientCulture {
			get {
				var value = _ClientCulture;
				return value;
			}
			set {
				_ClientCulture = value;
				SetValue("Client Culture", value);
			}
		}
		/// <summary>
		/// Defaults to Auto. Some candidates contain spaces, such as 'Azure Data Lake Storage Gen2
		/// SSL', so only commas separate the choices in the candidate list.
		/// </summary>
		[TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DisplayNameAttribute("Connection Type")]
		[CandidateValueAttribute("Auto,Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP")]
		[DefaultValueAttribute("Auto")]
		[DescriptionAttribute("The type of connection to use.")]
		public string ConnectionType {
			get {
				var value = _ConnectionType;
				return value;
			}
			set {
				_ConnectionType = value;
				SetValue("Connection Type", value);
			}
		}
		/// <summary>
		/// Held as a culture name string; the setter does not parse or validate it.
		/// </summary>
		[DefaultValueAttribute("")]
		[DescriptionAttribute("This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
		[CategoryAttribute("")]
		[DisplayNameAttribute("Culture")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Culture {
			get {
				var value = _Culture;
				return value;
			}
			set {
				_Culture = value;
				SetValue("Culture", value);
			}
		}
		/// <summary>
		/// MultilineStringEditor lets a property grid edit several header lines in one value, and
		/// the line breaks stay inside the single stored string.
		/// </summary>
		[DisplayNameAttribute("Custom Headers")]
		[CategoryAttribute("")]
		[DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("Other headers as determined by the user (optional).")]
		[EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public string CustomHeaders {
			get {
				var value = _CustomHeaders;
				return value;
			}
			set {
				_CustomHeaders = value;
				SetValue("Custom Headers", value);
			}
		}
		/// <summary>
		/// Kept as one raw string; no encoding is applied by the setter.
		/// </summary>
		[CategoryAttribute("")]
		[DisplayNameAttribute("Custom Url Params")]
		[DefaultValueAttribute("")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("The custom query string to be included in the request.")]
		public string CustomUrlParams {
			get {
				var value = _CustomUrlParams;
				return value;
			}
			set {
				_CustomUrlParams = value;
				SetValue("Custom Url Params", value);
			}
		}
		/// <summary>
		/// The range-to-table mapping text is stored as one string and not parsed here.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("Map Excel ranges to table names.")]
		[DisplayNameAttribute("Define Tables")]
		[CategoryAttribute("Connection")]
		public string DefineTables {
			get {
				var value = _DefineTables;
				return value;
			}
			set {
				_DefineTables = value;
				SetValue("Define Tables", value);
			}
		}
		/// <summary>
		/// Two candidates, ReadAsEmpty (the default) and ReadAsNull; the setter still accepts any
		/// other string.
		/// </summary>
		[TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
		[CandidateValueAttribute("ReadAsEmpty,ReadAsNull")]
		[DefaultValueAttribute("ReadAsEmpty")]
		[CategoryAttribute("Data")]
		[DescriptionAttribute("Indicates whether to read the empty values as empty or as null.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayNameAttribute("Empty Value Mode")]
		public string EmptyValueMode {
			get {
				var value = _EmptyValueMode;
				return value;
			}
			set {
				_EmptyValueMode = value;
				SetValue("Empty Value Mode", value);
			}
		}
		/// <summary>
		/// Defaults to false; the flag is passed on unchanged.
		/// </summary>
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DefaultValueAttribute(false)]
		[DisplayNameAttribute("Enable Ole Db Compatibility")]
		[CategoryAttribute("Data")]
		[DescriptionAttribute("Indicates whether to read the data with the same behavior as the Microsoft OleDB driver.")]
		public bool EnableOleDbCompatibility {
			get {
				var value = _EnableOleDbCompatibility;
				return value;
			}
			set {
				_EnableOleDbCompatibility = value;
				SetValue("Enable Ole Db Compatibility", value);
			}
		}
		/// <summary>
		/// FileSelector is its design-time editor; the path is stored as typed and is not checked
		/// for existence.
		/// </summary>
		[DefaultValueAttribute("")]
		[DisplayNameAttribute("Excel File")]
		[EditorAttribute(typeof(FileSelector),typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("Connection")]
		[DescriptionAttribute("The location of an Excel file.")]
		public string ExcelFile {
			get {
				var value = _ExcelFile;
				return value;
			}
			set {
				_ExcelFile = value;
				SetValue("Excel File", value);
			}
		}
		/// <summary>
		/// PasswordPropertyTextAttribute makes a property grid mask the value on screen; the stored
		/// string and its connection string form are unchanged.
		/// </summary>
		[DefaultValueAttribute("")]
		[DescriptionAttribute("A password used to authenticate to a proxy-based firewall.")]
		[PasswordPropertyTextAttribute(true)]
		[CategoryAttribute("Firewall")]
		[DisplayNameAttribute("Firewall Password")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallPassword {
			get {
				var value = _FirewallPassword;
				return value;
			}
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}
		/// <summary>
		/// Defaults to 0. It is an int with no range check, so values outside 1 to 65535 are stored
		/// as given.
		/// </summary>
		[DisplayNameAttribute("Firewall Port")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[CategoryAttribute("Firewall")]
		[DefaultValueAttribute(0)]
		[DescriptionAttribute("The TCP port for a proxy-based firewall.")]
		public int FirewallPort {
			get {
				var value = _FirewallPort;
				return value;
			}
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}
		/// <summary>
		/// Stored in its field and passed to SetValue under 'Firewall Server'; the empty string is
		/// only the design-time default.
		/// </summary>
		[DisplayNameAttribute("Firewall Server")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Firewall")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DescriptionAttribute("The name or IP address of a proxy-based firewall.")]
		public string FirewallServer {
			get {
				var value = _FirewallServer;
				return value;
			}
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}
	}
}
