/*
 * Implements an ADO.NET connection string builder for a JSON data provider as typed properties
 * over the base keyword store. Each property setter saves the value in a private field and then
 * records it in that store through SetValue, under the spaced display name such as "Auth Scheme".
 * The ConnectionString getter rebuilds the text from the store: it lowercases every key, formats
 * values with the invariant culture, and then appends listed undocumented keywords. Its setter
 * parses the incoming pairs and recomposes them before passing the result to the base class. The
 * attributes on each property only supply metadata to designers such as a property grid.
 */
namespace ZenraRa {
	using System.ComponentModel;
	using System.Data.Common;
	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Data.Odbc;
	using System.Security;
	using System.IO;
	using System.Resources;
	using ProviderMetadata;

	/// <summary>
	/// Provides a custom connection string builder for ADO.NET connections to JSON.
	/// </summary>
	[TypeConverter(typeof(JSONConnectionStringBuilderPropertySorter))]
    [DefaultProperty("AuthScheme")]
	public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Backing fields for the typed properties, which read them directly. They start at null,
		/// false or 0. The DefaultValue attributes further down tell designers the expected
		/// defaults but never assign these fields, so a field only holds a value once its setter
		/// runs or other code writes it.
		/// </summary>
		private String _AccessKey;
		private String _ApiKey;
		private String _AuthKey;
		private String _AuthScheme;
		private String _AuthToken;
		private bool _AutoCache;
		private String _AWSAccessKey;
		private String _AWSCredentialsFile;
		private String _AWSCredentialsFileProfile;
		private String _AWSPrincipalARN;
		private String _AWSRegion;
		private String _AWSRoleARN;
		private String _AWSSecretKey;
		private String _AWSSessionToken;
		private String _AzureAccessKey;
		private String _AzureEnvironment;
		private String _AzureSharedAccessSignature;
		private String _AzureStorageAccount;
		private String _AzureTenant;
		private bool _BackwardsCompatibilityMode;
		private String _BrowsableSchemas;
		private String _CacheConnection;
		private String _CacheLocation;
		private bool _CacheMetadata;
		private String _CacheProvider;
		private int _CacheTolerance;
		private String _CallbackURL;
		private String _Charset;
		private String _ConnectionType;
		private String _Culture;
		private String _CustomHeaders;
		private String _CustomUrlParams;
		private String _DataModel;
		private String _ExcludeFiles;
		private String _FirewallPassword;
		private int _FirewallPort;
		private String _FirewallServer;
		private String _FirewallType;
		private String _FirewallUser;
		private String _FlattenArrays;
		private bool _FlattenObjects;
		private int _FlattenRowLimit;
		private String _GenerateSchemaFiles;
		private bool _IncludeDropboxTeamResources;
		private String _IncludeFiles;
		private String _InitiateOAuth;
		private String _JSONFormat;
		private String _JSONPath;
		private String _KerberosKDC;
		private String _KerberosKeytabFile;
		private String _KerberosRealm;
		private String _KerberosServiceKDC;
		private String _KerberosServiceRealm;
		private String _KerberosSPN;
		private String _KerberosTicketCache;
		private String _Location;
		private String _Logfile;
		private String _LogModules;
		private int _MaximumColumnSize;
		private int _MaxLogFileCount;
		private String _MaxLogFileSize;
		private int _MaxRows;
		private String _MetadataDiscoveryURI;
		private String _MFASerialNumber;
		private String _MFAToken;
		private String _OAuthAccessToken;
		private String _OAuthAccessTokenSecret;
		private String _OAuthAccessTokenURL;
		private String _OAuthAuthorizationURL;
		private String _OAuthClientId;
		private String _OAuthClientSecret;
		private String _OAuthExpiresIn;
		private String _OAuthGrantType;
		private bool _OAuthIncludeCallbackURL;
		private String _OAuthJWTAudience;
		private String _OAuthJWTCert;
		private String _OAuthJWTCertPassword;
		private String _OAuthJWTCertSubject;
		private String _OAuthJWTCertType;
		private String _OAuthJWTIssuer;
		private String _OAuthJWTSubject;
		private int _OAuthJWTValidityTime;
		private String _OAuthParams;
		private String _OAuthPasswordGrantMode;
		private String _OAuthRefreshToken;
		private String _OAuthRefreshTokenURL;
		private String _OAuthRequestTokenURL;
		private String _OAuthSettingsLocation;
		private String _OAuthTokenTimestamp;
		private String _OAuthVerifier;
		private String _OAuthVersion;
		private bool _Offline;
		private String _OracleNamespace;
		private String _Other;
		private int _Pagesize;
		private String _Password;
		private String _PathSeparator;
		private String _ProjectId;
		private String _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private String _ProxyExceptions;
		private String _ProxyPassword;
		private int _ProxyPort;
		private String _ProxyServer;
		private String _ProxySSLType;
		private String _ProxyUser;
		private String _PseudoColumns;
		private String _QualifyColumns;
		private bool _Readonly;
		private String _Region;
		private String _RowScanDepth;
		private String _RTK;
		private String _Scope;
		private String _SecretKey;
		private String _ServerSideEncryption;
		private String _SharePointEdition;
		private String _SimpleUploadLimit;
		private String _SSHAuthMode;
		private String _SSHClientCert;
		private String _SSHClientCertPassword;
		private String _SSHClientCertSubject;
		private String _SSHClientCertType;
		private String _SSHPassword;
		private String _SSHUser;
		private String _SSLClientCert;
		private String _SSLClientCertPassword;
		private String _SSLClientCertSubject;
		private String _SSLClientCertType;
		private String _SSLMode;
		private String _SSLServerCert;
		private String _SSOLoginURL;
		private String _SSOProperties;
		private String _StorageBaseURL;
		private String _Tables;
		private int _Timeout;
		private String _TypeDetectionScheme;
		private String _URI;
		private String _URISeparator;
		private String _User;
		private String _UserDefinedViews;
		private bool _UseVirtualHosting;
		private String _Verbosity;
		private String _Views;
		/// <summary>
		/// Maps string keys to string values. No initializer is given here, so the field stays null
		/// until it is assigned elsewhere.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// List of keyword strings. Like the dictionary above, it stays null until it is assigned.
		/// </summary>
		private System.Collections.Generic.List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// Initializes a new instance of the JSONConnectionStringBuilder without any connection-string properties.
        /// </summary>
        public JSONConnectionStringBuilder() : this("") {
		}

		/// <summary>
		/// Starts as null; nothing in this part of the class fills it.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Compares strings ordinally and ignores case, so "AuthScheme" and "authscheme" compare
		/// equal.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Initializes a new instance of the JSONConnectionStringBuilder with the specified connection-string.
        /// </summary>
        public JSONConnectionStringBuilder(String connString) {
			// Empties the base keyword store before the new text is applied, so the builder never
			// starts with leftover pairs. The parameterless constructor reaches this point with
			// "", and that value also leaves the store empty.
			this.Clear();
			// Runs through the ConnectionString setter below, so even constructor input is parsed
			// and recomposed before the base class stores it.
			this.ConnectionString = connString;
		}
		/// <include file='docs.xml' path='docs/ConnectionString/*'/>
		public string ConnectionString {
			// Declared without override, so this property hides the base one. Code that holds the
			// object through a DbConnectionStringBuilder reference reaches the base getter and
			// setter instead of this logic.
			get {
				// Collects the pairs and produces the final text once both loops have run.
				ConnectionStringComposer builder = new ConnectionStringComposer();
				// Walks the base keyword store, which holds the spaced display names that the
				// property setters pass to SetValue.
				foreach (string key in Keys) {
					// Keys are emitted in lowercase. For example, "AWS Region" is written as "aws
					// region". The base store matches keys case-insensitively, so the lowercased
					// form still finds the same entry in the lookups below.
					string lowerKey = key.ToLowerInvariant();
					object value;
					// A key is emitted only when ShouldSerialize accepts it and TryGetValue finds
					// it. The value TryGetValue returns is not used; the indexer is read again on
					// the next line.
					if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out value)) {
						// Converts typed values with the invariant culture, so output does not
						// change with the machine's locale. For example, a CacheTolerance of 600
						// becomes "600" and an AutoCache of true becomes "True". A null entry is
						// passed on as null.
						builder.Append(lowerKey, (this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], CultureInfo.InvariantCulture))); 
					}
				}
				// Undocumented keywords are written after all store keys, in the order of this
				// list. A listed keyword with no stored value is skipped.
				foreach (string keyword in this.ProviderUndocumentedPropertyList) {
					string lowerKey = keyword.ToLowerInvariant();
					// Both the check and the lookup use the lowercased keyword. An entry stored
					// under a different casing is matched only if the dictionary's own comparer
					// ignores case.
					if (this.UndocumentedProperties.ContainsKey(lowerKey)){
						builder.Append(lowerKey, this.UndocumentedProperties[lowerKey]);
					}
				}
				// The composer decides the final quoting and separators for every pair appended
				// above.
				return builder.Build();
			}
			// Normalises the incoming text. The base store receives the recomposed string rather
			// than the caller's raw input.
			set {
				// For null or "", the value goes straight to the base setter, which clears every
				// stored keyword.
				if (string.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
				} else {
					// Reads the input one key/value pair at a time. GetNextPair returns null once
					// no pairs remain.
					ConnectionStringParser csl = new ConnectionStringParser(value);
					ConnectionStringPair kvPair;
					ConnectionStringComposer builder = new ConnectionStringComposer();

					// Pairs are appended in input order. Nothing here removes repeated keys, so
					// handling a duplicate is left to the composer and the base parser.
					while ((kvPair = csl.GetNextPair()) != null) {
						builder.Append(kvPair.Key, kvPair.Value);
					}
					// The base class parses this rebuilt text into its keyword store. The typed
					// backing fields are not assigned on this path.
					base.ConnectionString = builder.Build();
				}
			}
		}
		/// <include file='docs.xml' path='docs/AccessKey/*'/>
        [DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[Description("Your  account access key. This value is accessible from your security credentials page.")]
        [DisplayName("Access Key")]
        public string AccessKey {
			get {
				return _AccessKey;
			}
			set {
				// The field and the base store are written one after the other. The getter reads
				// the field and the ConnectionString getter reads the store, so code that writes
				// only one of them leaves the two views out of step.
				_AccessKey = value;
				// The keyword is the spaced display name "Access Key", not the property name. This
				// keyword is the one that later appears, lowercased, in the composed connection
				// string.
				SetValue("Access Key", value);
			}
		}

		/// <include file='docs.xml' path='docs/ApiKey/*'/>
        [DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Api Key")]
		[Category("Authentication")]
		[Description("The API Key used to identify the user to IBM Cloud.")]
        public string ApiKey {
			get {
				return _ApiKey;
			}
			set {
				_ApiKey = value;
				// Written to the store as "Api Key", which reaches the composed string as "api
				// key".
				SetValue("Api Key", value);
			}
		}

		/// <include file='docs.xml' path='docs/AuthKey/*'/>
		[Description("The authentication secret used to request and obtain the OAuth Access Token.")]
		[DisplayName("Auth Key")]
        [DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
        public string AuthKey {
			get {
				return _AuthKey;
			}
			set {
				_AuthKey = value;
				// Same pattern as the other setters: field first, then the store entry under "Auth
				// Key".
				SetValue("Auth Key", value);
			}
		}

		/// <include file='docs.xml' path='docs/AuthScheme/*'/>
		[Category("Authentication")]
		[DisplayName("Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The type of authentication to use when connecting to remote services.")]
		[TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
		[DefaultValue("None")]
		[CandidateValue("OneLogin,AwsRootKeys,SFTP,AwsEC2Roles,Negotiate,None,AwsIAMRoles,GCPInstanceAccount,ADFS,Digest,Okta,OAuthPassword,PingFederate,OAuthClient,AwsMFA,OAuthPKCE,AwsTempCredentials,Azure,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,HMAC,OAuth,OAuthJWT,SharepointOAuth,Basic")]
        public string AuthScheme {
			get {
				return _AuthScheme;
			}
			set {
				// The CandidateValue list is only attribute metadata. The setter itself accepts
				// any string, including one outside that list or null, and stores it unchanged.
				_AuthScheme = value;
				// A null value is passed to SetValue unchanged. What that does to the store entry
				// depends on SetValue.
				SetValue("Auth Scheme", value);
			}
		}

		/// <include file='docs.xml' path='docs/AuthToken/*'/>
		[DisplayName("Auth Token")]
		[Description("The authentication token used to request and obtain the OAuth Access Token.")]
		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
        public string AuthToken {
			get {
				return _AuthToken;
			}
			set {
				_AuthToken = value;
				// Stored under "Auth Token", the keyword the ConnectionString getter lowercases
				// when it composes the text.
				SetValue("Auth Token", value);
			}
		}

		/// <include file='docs.xml' path='docs/AutoCache/*'/>
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
        public bool AutoCache {
			get {
				return _AutoCache;
			}
			set {
				_AutoCache = value;
				// The store receives the bool itself, not text. It becomes "True" or "False" only
				// when the ConnectionString getter formats it with the invariant culture.
				SetValue("Auto Cache", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSAccessKey/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
        [MyBrowsable]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		[DisplayName("AWS Access Key")]
        public string AWSAccessKey {
			get {
				return _AWSAccessKey;
			}
			set {
				_AWSAccessKey = value;
				// Stored under "AWS Access Key". MyBrowsable is a custom attribute whose effect is
				// defined outside this class.
				SetValue("AWS Access Key", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSCredentialsFile/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DisplayName("AWS Credentials File")]
		[Description("The path to the AWS Credentials File to be used for authentication.")]
		[Category("AWS Authentication")]
		[DefaultValue("")]
        public string AWSCredentialsFile {
			get {
				return _AWSCredentialsFile;
			}
			set {
				_AWSCredentialsFile = value;
				// Stores the path exactly as given. The FileSelector editor only helps a designer
				// pick the value.
				SetValue("AWS Credentials File", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSCredentialsFileProfile/*'/>
		[DisplayName("AWS Credentials File Profile")]
		[Description("The name of the profile to be used from the supplied AWSCredentialsFile.")]
		[DefaultValue("default")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
        public string AWSCredentialsFileProfile {
			get {
				return _AWSCredentialsFileProfile;
			}
			set {
				_AWSCredentialsFileProfile = value;
				// The DefaultValue of "default" is designer metadata only. Until this setter runs,
				// the field is null and the store has no "AWS Credentials File Profile" entry.
				SetValue("AWS Credentials File Profile", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSPrincipalARN/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The ARN of the SAML Identity provider in your AWS account.")]
		[DisplayName("AWS Principal ARN")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
        public string AWSPrincipalARN {
			get {
				return _AWSPrincipalARN;
			}
			set {
				_AWSPrincipalARN = value;
				// Stored under "AWS Principal ARN", which appears as "aws principal arn" in the
				// composed string.
				SetValue("AWS Principal ARN", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSRegion/*'/>
		[Category("AWS Authentication")]
		[DisplayName("AWS Region")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("NORTHERNVIRGINIA")]
		[TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
		[Description("The hosting region for your Amazon Web Services.")]
        [MyBrowsable]
		[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
        public string AWSRegion {
			get {
				return _AWSRegion;
			}
			set {
				_AWSRegion = value;
				// The region names in CandidateValue are not checked here; any string is accepted
				// and stored as "AWS Region".
				SetValue("AWS Region", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSRoleARN/*'/>
		[Category("AWS Authentication")]
		[DisplayName("AWS Role ARN")]
		[RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
		[DefaultValue("")]
		[Description("The Amazon Resource Name of the role to use when authenticating.")]
        public string AWSRoleARN {
			get {
				return _AWSRoleARN;
			}
			set {
				_AWSRoleARN = value;
				// Stored under "AWS Role ARN".
				SetValue("AWS Role ARN", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSSecretKey/*'/>
        [MyBrowsable]
		[DefaultValue("")]
		[DisplayName("AWS Secret Key")]
		[Category("AWS Authentication")]
		[Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		[RefreshProperties(RefreshProperties.All)]
        public string AWSSecretKey {
			get {
				return _AWSSecretKey;
			}
			set {
				_AWSSecretKey = value;
				// The secret is kept in both the field and the store. The ConnectionString getter
				// emits it like any other key.
				SetValue("AWS Secret Key", value);
			}
		}

		/// <include file='docs.xml' path='docs/AWSSessionToken/*'/>
		[DisplayName("AWS Session Token")]
		[Description("Your AWS session token.")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
        public string AWSSessionToken {
			get {
				return _AWSSessionToken;
			}
			set {
				_AWSSessionToken = value;
				// Stored under "AWS Session Token".
				SetValue("AWS Session Token", value);
			}
		}

		/// <include file='docs.xml' path='docs/AzureAccessKey/*'/>
		[Description("The storage key associated with your JSON account.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Azure Access Key")]
		[Category("Azure Authentication")]
        [MyBrowsable]
        public string AzureAccessKey {
			get {
				return _AzureAccessKey;
			}
			set {
				_AzureAccessKey = value;
				// Stored under "Azure Access Key".
				SetValue("Azure Access Key", value);
			}
		}

		/// <include file='docs.xml' path='docs/AzureEnvironment/*'/>
		[Description("The Azure Environment to use when establishing a connection.")]
		[TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
		[CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		[Category("Azure Authentication")]
		[DisplayName("Azure Environment")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("GLOBAL")]
        public string AzureEnvironment {
			get {
				return _AzureEnvironment;
			}
			set {
				_AzureEnvironment = value;
				// The field stays null until this setter runs, even though "GLOBAL" is the
				// declared DefaultValue.
				SetValue("Azure Environment", value);
			}
		}

		/// <include file='docs.xml' path='docs/AzureSharedAccessSignature/*'/>
		[MyBrowsable]
		[DefaultValue("")]
		[Description("A shared access key signature that may be used for authentication.")]
		[Category("Azure Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Azure Shared Access Signature")]
        public string AzureSharedAccessSignature {
			get {
				return _AzureSharedAccessSignature;
			}
			set {
				_AzureSharedAccessSignature = value;
				// Stored under "Azure Shared Access Signature".
				SetValue("Azure Shared Access Signature", value);
			}
		}

		/// <include file='docs.xml' path='docs/AzureStorageAccount/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Azure Storage Account")]
        [MyBrowsable]
		[DefaultValue("")]
		[Category("Azure Authentication")]
        [Description("The name of your Azure storage account.")]
        public string AzureStorageAccount {
			get {
				return _AzureStorageAccount;
			}
			set {
				_AzureStorageAccount = value;
				// Stored under "Azure Storage Account".
				SetValue("Azure Storage Account", value);
			}
		}

		/// <include file='docs.xml' path='docs/AzureTenant/*'/>
		[Description("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
		[DefaultValue("")]
		[Category("Azure Authentication")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Azure Tenant")]
        public string AzureTenant {
			get {
				return _AzureTenant;
			}
			set {
				_AzureTenant = value;
				// Stored under "Azure Tenant". The field stays null until a value is set.
				SetValue("Azure Tenant", value);
			}
		}

		/// <include file='docs.xml' path='docs/BackwardsCompatibilityMode/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("Set BackwardsCompatibilityMode to true to use the JSON functionality and features available in the 2017 version.")]
		[DefaultValue(false)]
		[DisplayName("Backwards Compatibility Mode")]
        public bool BackwardsCompatibilityMode {
			get {
				return _BackwardsCompatibilityMode;
			}
			set {
				_BackwardsCompatibilityMode = value;
				// A bool stored as is; it reaches the connection string as "True" or "False".
				SetValue("Backwards Compatibility Mode", value);
			}
		}

		/// <include file='docs.xml' path='docs/BrowsableSchemas/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[DisplayName("Browsable Schemas")]
		[DefaultValue("")]
		[Category("Schema")]
        public string BrowsableSchemas {
			get {
				return _BrowsableSchemas;
			}
			set {
				_BrowsableSchemas = value;
				// The comma-separated list is stored as one string; this setter does not split it.
				SetValue("Browsable Schemas", value);
			}
		}

		/// <include file='docs.xml' path='docs/CacheConnection/*'/>
		[DefaultValue("")]
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
        public string CacheConnection {
			get {
				return _CacheConnection;
			}
			set {
				_CacheConnection = value;
				// Stored under "Cache Connection". This setter does not check it against
				// CacheProvider or CacheLocation.
				SetValue("Cache Connection", value);
			}
		}

		/// <include file='docs.xml' path='docs/CacheLocation/*'/>
		[Description("Specifies the path to the cache when caching to a file.")]
		[Category("Caching")]
		[DisplayName("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\JSON Data Provider")]
        public string CacheLocation {
			get {
				return _CacheLocation;
			}
			set {
				_CacheLocation = value;
				// The DefaultValue path, including its environment-variable token, is designer
				// metadata only. This setter stores whatever text it receives, unexpanded.
				SetValue("Cache Location", value);
			}
		}

		/// <include file='docs.xml' path='docs/CacheMetadata/*'/>
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("This property determines whether or not to cache the table metadata to a file store.")]
		[DisplayName("Cache Metadata")]
        public bool CacheMetadata {
			get {
				return _CacheMetadata;
			}
			set {
				_CacheMetadata = value;
				// Stored as a bool under "Cache Metadata".
				SetValue("Cache Metadata", value);
			}
		}

		/// <include file='docs.xml' path='docs/CacheProvider/*'/>
        [DefaultValue("")]
		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
        [Description("The name of the provider to be used to cache data.")]
        public string CacheProvider {
			get {
				return _CacheProvider;
			}
			set {
				_CacheProvider = value;
				// Stored under "Cache Provider".
				SetValue("Cache Provider", value);
			}
		}

		/// <include file='docs.xml' path='docs/CacheTolerance/*'/>
		[Category("Caching")]
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Tolerance")]
		[DefaultValue(600)]
        public int CacheTolerance {
			get {
				return _CacheTolerance;
			}
			set {
				_CacheTolerance = value;
				// Any int is accepted, including zero and negative values. The getter writes it
				// with invariant formatting, so -5 becomes "-5".
				SetValue("Cache Tolerance", value);
			}
		}

		/// <include file='docs.xml' path='docs/CallbackURL/*'/>
		[Category("OAuth")]
		[DefaultValue("")]
		[DisplayName("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
        public string CallbackURL {
			get {
				return _CallbackURL;
			}
			set {
				_CallbackURL = value;
				// Stored under "Callback URL".
				SetValue("Callback URL", value);
			}
		}

		/// <include file='docs.xml' path='docs/Charset/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("UTF-8")]
		[Description("Specifies the session character set for encoding and decoding character data transferred to and from the JSON file. The default value is UTF-8.")]
		[DisplayName("Charset")]
        public string Charset {
			get {
				return _Charset;
			}
			set {
				_Charset = value;
				// The text is not checked against known encodings here; "UTF-8" is only the
				// declared DefaultValue.
				SetValue("Charset", value);
			}
		}

		/// <include file='docs.xml' path='docs/ConnectionType/*'/>
		[DisplayName("Connection Type")]
		[CandidateValue("Auto,Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Connection")]
		[DefaultValue("Auto")]
		[TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
		[Description("The type of connection to use.")]
        public string ConnectionType {
			get {
				return _ConnectionType;
			}
			set {
				_ConnectionType = value;
				// Names such as "Amazon S3" contain spaces. How they are quoted in the composed
				// string is decided by ConnectionStringComposer.
				SetValue("Connection Type", value);
			}
		}

		/// <include file='docs.xml' path='docs/Culture/*'/>
		[DefaultValue("")]
		[Category("")]
		[DisplayName("Culture")]
		[Description("This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
		[RefreshProperties(RefreshProperties.All)]
        public string Culture {
			get {
				return _Culture;
			}
			set {
				_Culture = value;
				// Stored as text only. Nothing here checks that the value names a valid culture,
				// and the getter formats with the invariant culture regardless of this setting.
				SetValue("Culture", value);
			}
		}

		/// <include file='docs.xml' path='docs/CustomHeaders/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DisplayName("Custom Headers")]
		[DefaultValue("")]
		[Description("Other headers as determined by the user (optional).")]
		[Category("")]
        public string CustomHeaders {
			get {
				return _CustomHeaders;
			}
			set {
				_CustomHeaders = value;
				// The multiline editor allows line breaks in this value. It is stored as one
				// string, and quoting it in the composed text is left to the composer.
				SetValue("Custom Headers", value);
			}
		}

		/// <include file='docs.xml' path='docs/CustomUrlParams/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("")]
		[Description("The custom query string to be included in the request.")]
		[DisplayName("Custom Url Params")]
        public string CustomUrlParams {
			get {
				return _CustomUrlParams;
			}
			set {
				_CustomUrlParams = value;
				// Stored under "Custom Url Params" without any encoding by this setter.
				SetValue("Custom Url Params", value);
			}
		}

		/// <include file='docs.xml' path='docs/DataModel/*'/>
		[DefaultValue("Document")]
		[TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
		[Description("Specifies the data model to use when parsing JSON documents and generating the database metadata.")]
		[Category("Connection")]
		[CandidateValue("Document,FlattenedDocuments,Relational")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Data Model")]
        public string DataModel {
			get {
				return _DataModel;
			}
			set {
				_DataModel = value;
				// Any string is accepted here, whatever the CandidateValue list names.
				SetValue("Data Model", value);
			}
		}

		/// <include file='docs.xml' path='docs/ExcludeFiles/*'/>
		[Category("")]
		[DisplayName("Exclude Files")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Comma-separated list of file extensions to exclude from the set of the files modeled as tables.")]
		[DefaultValue("")]
        public string ExcludeFiles {
			get {
				return _ExcludeFiles;
			}
			set {
				_ExcludeFiles = value;
				// Stored under "Exclude Files" as a single comma-separated string.
				SetValue("Exclude Files", value);
			}
		}

		/// <include file='docs.xml' path='docs/FirewallPassword/*'/>
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[DisplayName("Firewall Password")]
        public string FirewallPassword {
			get {
				return _FirewallPassword;
			}
			set {
				_FirewallPassword = value;
				// PasswordPropertyText only masks the value in a property grid. The value is still
				// written to the store and emitted by the ConnectionString getter like any other
				// key.
				SetValue("Firewall Password", value);
			}
		}

		/// <include file='docs.xml' path='docs/FirewallPort/*'/>
		[DefaultValue(0)]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Port")]
		[Description("The TCP port for a proxy-based firewall.")]
        public int FirewallPort {
			get {
				return _FirewallPort;
			}
			set {
				_FirewallPort = value;
				// Zero is both the declared DefaultValue and the field's starting value. After
				// this setter runs, the store always holds an entry, so "firewall port" is emitted
				// even when the value is 0.
				SetValue("Firewall Port", value);
			}
		}

		/// <include file='docs.xml' path='docs/FirewallServer/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[Description("The name or IP address of a proxy-based firewall.")]
		[Category("Firewall")]
        public string FirewallServer {
			get {
				return _FirewallServer;
			}
			set {
				_FirewallServer = value;
				// Stored under "Firewall Server". No check here ties it to FirewallPort or
				// FirewallPassword.
				SetValue("Firewall Server", value);
			}
		}
	}
}
