using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Drawing.Design;
using ZenraRa;
using ConnectionStrings;
namespace ZenraRa
{
	/// <summary>
	/// A component that makes it easy to create and manage the contents of connection strings used by the CSVConnection.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(CSVConnectionStringBuilderPropertySorter))]
	public partial class CSVConnectionStringBuilder : DbConnectionStringBuilder
	{
		private string _AccessKey;
		private bool _AggregateFiles;
		private string _ApiKey;
		private string _AuthKey;
		private string _AuthScheme;
		private string _AuthToken;
		private bool _AutoCache;
		private string _AWSAccessKey;
		private string _AWSCredentialsFile;
		private string _AWSCredentialsFileProfile;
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
		private string _BatchNamingConvention;
		private string _BrowsableSchemas;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private int _CacheTolerance;
		private string _CallbackURL;
		private string _Charset;
		private string _ClientCulture;
		private string _ColumnCount;
		private string _ConnectionType;
		private bool _CreateBatchFolder;
		private string _Culture;
		private string _CustomHeaders;
		private string _CustomUrlParams;
		private string _DirectoryRetrievalDepth;
		private bool _ExcludeFileExtensions;
		private string _ExcludeFiles;
		private string _ExtendedProperties;
		private string _FirewallPassword;
		private int _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private string _FMT;
		private string _GenerateSchemaFiles;
		private bool _IgnoreBlankRows;
		private bool _IgnoreIncompleteRows;
		private bool _IncludeColumnHeaders;
		private bool _IncludeDropboxTeamResources;
		private bool _IncludeEmptyHeaders;
		private string _IncludeFiles;
		private bool _IncludeSubdirectories;
		private string _InitiateOAuth;
		private string _InsertMode;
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
		private int _MaxCellLength;
		private int _MaximumColumnSize;
		private int _MaxLogFileCount;
		private string _MaxLogFileSize;
		private int _MaxRows;
		private string _MetadataDiscoveryURI;
		private string _MFASerialNumber;
		private string _MFAToken;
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
		private string _Other;
		private int _Pagesize;
		private string _Password;
		private string _PathSeparator;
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
		private bool _PushEmptyValuesAsNull;
		private string _QuoteCharacter;
		private string _QuoteEscapeCharacter;
		private bool _Readonly;
		private string _Region;
		private string _RowDelimiter;
		private string _RowScanDepth;
		private string _RTK;
		private string _SchemaIniLocation;
		private string _Scope;
		private string _SecretKey;
		private string _ServerSideEncryption;
		private string _SharePointEdition;
		private string _SimpleUploadLimit;
		private bool _SkipHeaderComments;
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
		private bool _TrimSpaces;
		private bool _TruncateOnInserts;
		private string _TypeDetectionScheme;
		private string _URI;
		private string _User;
		private string _UserDefinedViews;
		private bool _UseRowNumbers;
		private bool _UseVirtualHosting;
		private string _Verbosity;
		private string _Views;
		/// <summary>
		/// Holds values for property names that have no typed property; read by the
		/// ConnectionString getter only for names present in the provider's undocumented list.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Controls which undocumented names are written out and in what order.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		/// <summary>
		/// Initializes a new instance of the CSVConnectionStringBuilder class.
		/// </summary>
		public CSVConnectionStringBuilder() : this("") {}
		/// <summary>
		/// Left null here; nothing in this constructor path fills it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Key comparisons are ordinal and ignore case, matching the lower-casing done when the
		/// connection string is written.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Initializes a new instance of the CSVConnectionStringBuilder class using the supplied connection string.
		/// </summary>
		public CSVConnectionStringBuilder(string connString) {
			// Clear runs before the string is assigned so a builder always starts from an empty
			// key set; with the empty string from the parameterless constructor, nothing is added
			// afterwards.
			Clear();
			ConnectionString = connString;
		}
		/// <summary>
		/// The connection string used by the connection object. You can use this property to set all available connection properties.
		/// </summary>
		public string ConnectionString {
			get {
				ConnectionStringWriter builder = new ConnectionStringWriter();
				// Keys come from the base builder, which stores them under the display names
				// passed to SetValue (for example "Access Key"); each key is lower-cased before
				// lookup and before it is written out, so the produced string always uses
				// lower-case names.
				foreach (string key in Keys) {
					string keyLwr = key.ToLowerInvariant();
					object value;
					// A key is written only when ShouldSerialize reports it as serializable and
					// TryGetValue finds it; keys that fail either test are dropped from the output
					// even though they remain in the base dictionary.
					if (ShouldSerialize(keyLwr) && TryGetValue(keyLwr, out value)) {
						// Values are converted with the invariant culture so numbers and booleans
						// read back the same on any machine; a null value is passed through as
						// null rather than turned into an empty string.
						builder.Append(keyLwr, this[keyLwr] == null ? null : Convert.ToString(this[keyLwr], CultureInfo.InvariantCulture));
					}
				}
				// Undocumented properties are appended after the documented ones and only for
				// names listed in ProviderUndocumentedPropertyList, so an entry present in
				// UndocumentedProperties but absent from that list never reaches the output.
				foreach (string key in ProviderUndocumentedPropertyList) {
					string keyLwr = key.ToLowerInvariant();
					// The lookup uses the lower-cased name, so entries in UndocumentedProperties
					// must be stored under lower-case keys or they are skipped here.
					if (UndocumentedProperties.ContainsKey(keyLwr)) {
						builder.Append(keyLwr, UndocumentedProperties[keyLwr]);
					}
				}
				return builder.ToConnectionString();
			}
			set {
				// A non-empty string is first re-read entry by entry and rebuilt with
				// ConnectionStringWriter before being handed to the base class, so the base parser
				// only ever sees text in the writer's own format.
				if (!String.IsNullOrEmpty(value)) {
					ConnectionStringReader reader = new ConnectionStringReader(value);
					ConnectionStringWriter newBuilder = new ConnectionStringWriter();
					ConnectionStringEntry entry;
					// Next returns null once the input is exhausted; entries are appended in the
					// order they were read.
					while ((entry = reader.Next()) != null) {
						newBuilder.Append(entry.Key, entry.Value);
					}
					// Assigning the base ConnectionString replaces every stored key, so any value
					// set earlier through a property setter but absent from this string is lost
					// from the dictionary.
					base.ConnectionString = newBuilder.ToConnectionString();
				} else {
					// Null and the empty string skip the reader and go straight to the base class,
					// which clears the stored keys.
					base.ConnectionString = value;
				}
			}
		}
		/// <summary>
		/// Your  account access key. This value is accessible from your security credentials page.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Authentication")]
		[Description("Your  account access key. This value is accessible from your security credentials page.")]
		[DisplayName("Access Key")]
		public string AccessKey {
			get { return _AccessKey; }
			// Each setter updates the backing field and the base dictionary under the display
			// name; the two stay in step only when changes go through the property, since writing
			// the base dictionary directly leaves the field unchanged.
			set { _AccessKey = value; SetValue("Access Key", value); }
		}
		/// <summary>
		/// When set to true, the provider will aggregate into a single table called AggregatedFiles all the files located in the URI directory which have the same schema.
		/// </summary>
		[Description("When set to true, the provider will aggregate into a single table called AggregatedFiles all the files located in the URI directory which have the same schema.")]
		[Category("Schema")]
		[DisplayName("Aggregate Files")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool AggregateFiles {
			get { return _AggregateFiles; }
			// Booleans are stored as bool in the base dictionary and rendered as "True" or "False"
			// through the invariant culture when the string is built.
			set { _AggregateFiles = value; SetValue("Aggregate Files", value); }
		}
		/// <summary>
		/// The API Key used to identify the user to IBM Cloud.
		/// </summary>
		[Category("Authentication")]
		[DisplayName("Api Key")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The API Key used to identify the user to IBM Cloud.")]
		public string ApiKey {
			get { return _ApiKey; }
			set { _ApiKey = value; SetValue("Api Key", value); }
		}
		/// <summary>
		/// The authentication secret used to request and obtain the OAuth Access Token.
		/// </summary>
		[DefaultValue("")]
		[Description("The authentication secret used to request and obtain the OAuth Access Token.")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Auth Key")]
		public string AuthKey {
			get { return _AuthKey; }
			set { _AuthKey = value; SetValue("Auth Key", value); }
		}
		/// <summary>
		/// The type of authentication to use when connecting to remote services.
		/// </summary>
		[DefaultValue("None")]
		[CandidateValue("OneLogin,AwsRootKeys,SFTP,AwsEC2Roles,Negotiate,None,AwsIAMRoles,GCPInstanceAccount,ADFS,Digest,Okta,OAuthPassword,PingFederate,OAuthClient,AwsMFA,OAuthPKCE,AwsTempCredentials,Azure,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,HMAC,OAuth,OAuthJWT,SharepointOAuth,Basic")]
		[Description("The type of authentication to use when connecting to remote services.")]
		[DisplayName("Auth Scheme")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthScheme {
			get { return _AuthScheme; }
			// The value is stored as given; nothing here checks it against the candidate list, so
			// a name outside that list is kept and written out unchanged.
			set { _AuthScheme = value; SetValue("Auth Scheme", value); }
		}
		/// <summary>
		/// The authentication token used to request and obtain the OAuth Access Token.
		/// </summary>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("The authentication token used to request and obtain the OAuth Access Token.")]
		[DisplayName("Auth Token")]
		public string AuthToken {
			get { return _AuthToken; }
			set { _AuthToken = value; SetValue("Auth Token", value); }
		}
		/// <summary>
		/// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .
		/// </summary>
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		public bool AutoCache {
			get { return _AutoCache; }
			set { _AutoCache = value; SetValue("Auto Cache", value); }
		}
		/// <summary>
		/// Your AWS account access key. This value is accessible from your AWS security credentials page.
		/// </summary>
		[Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
		[DisplayName("AWS Access Key")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Category("AWS Authentication")]
		[DefaultValue("")]
		public string AWSAccessKey {
			get { return _AWSAccessKey; }
			set { _AWSAccessKey = value; SetValue("AWS Access Key", value); }
		}
		/// <summary>
		/// The path to the AWS Credentials File to be used for authentication.
		/// </summary>
		[DefaultValue("")]
		[Description("The path to the AWS Credentials File to be used for authentication.")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("AWS Credentials File")]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string AWSCredentialsFile {
			get { return _AWSCredentialsFile; }
			set { _AWSCredentialsFile = value; SetValue("AWS Credentials File", value); }
		}
		/// <summary>
		/// The name of the profile to be used from the supplied AWSCredentialsFile.
		/// </summary>
		[DefaultValue("default")]
		[DisplayName("AWS Credentials File Profile")]
		[Description("The name of the profile to be used from the supplied AWSCredentialsFile.")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		public string AWSCredentialsFileProfile {
			get { return _AWSCredentialsFileProfile; }
			// Defaults to "default"; it only has meaning when a credentials file is also set.
			set { _AWSCredentialsFileProfile = value; SetValue("AWS Credentials File Profile", value); }
		}
		/// <summary>
		/// The ARN of the SAML Identity provider in your AWS account.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The ARN of the SAML Identity provider in your AWS account.")]
		[DisplayName("AWS Principal ARN")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		public string AWSPrincipalARN {
			get { return _AWSPrincipalARN; }
			set { _AWSPrincipalARN = value; SetValue("AWS Principal ARN", value); }
		}
		/// <summary>
		/// The hosting region for your Amazon Web Services.
		/// </summary>
		[Description("The hosting region for your Amazon Web Services.")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
		[MyBrowsable]
		[Category("AWS Authentication")]
		[DisplayName("AWS Region")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("NORTHERNVIRGINIA")]
		public string AWSRegion {
			get { return _AWSRegion; }
			// Stored as given; the candidate names are upper-case, and any casing or unlisted name
			// passes through unchecked.
			set { _AWSRegion = value; SetValue("AWS Region", value); }
		}
		/// <summary>
		/// The Amazon Resource Name of the role to use when authenticating.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Amazon Resource Name of the role to use when authenticating.")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		[MyBrowsable]
		[DisplayName("AWS Role ARN")]
		public string AWSRoleARN {
			get { return _AWSRoleARN; }
			set { _AWSRoleARN = value; SetValue("AWS Role ARN", value); }
		}
		/// <summary>
		/// Your AWS account secret key. This value is accessible from your AWS security credentials page.
		/// </summary>
		[DisplayName("AWS Secret Key")]
		[MyBrowsable]
		[DefaultValue("")]
		[Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("AWS Authentication")]
		public string AWSSecretKey {
			get { return _AWSSecretKey; }
			set { _AWSSecretKey = value; SetValue("AWS Secret Key", value); }
		}
		/// <summary>
		/// Your AWS session token.
		/// </summary>
		[DisplayName("AWS Session Token")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Your AWS session token.")]
		public string AWSSessionToken {
			get { return _AWSSessionToken; }
			set { _AWSSessionToken = value; SetValue("AWS Session Token", value); }
		}
		/// <summary>
		/// The storage key associated with your CSV account.
		/// </summary>
		[DefaultValue("")]
		[Description("The storage key associated with your CSV account.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Azure Access Key")]
		[Category("Azure Authentication")]
		[MyBrowsable]
		public string AzureAccessKey {
			get { return _AzureAccessKey; }
			set { _AzureAccessKey = value; SetValue("Azure Access Key", value); }
		}
		/// <summary>
		/// The Azure Environment to use when establishing a connection.
		/// </summary>
		[Description("The Azure Environment to use when establishing a connection.")]
		[Category("Azure Authentication")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		[DisplayName("Azure Environment")]
		[DefaultValue("GLOBAL")]
		public string AzureEnvironment {
			get { return _AzureEnvironment; }
			// Only the listed environment names appear as choices in the grid, but any string is
			// accepted by the setter.
			set { _AzureEnvironment = value; SetValue("Azure Environment", value); }
		}
		/// <summary>
		/// A shared access key signature that may be used for authentication.
		/// </summary>
		[Description("A shared access key signature that may be used for authentication.")]
		[DisplayName("Azure Shared Access Signature")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Azure Authentication")]
		[DefaultValue("")]
		public string AzureSharedAccessSignature {
			get { return _AzureSharedAccessSignature; }
			set { _AzureSharedAccessSignature = value; SetValue("Azure Shared Access Signature", value); }
		}
		/// <summary>
		/// The name of your Azure storage account.
		/// </summary>
		[DisplayName("Azure Storage Account")]
		[Category("Azure Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[DefaultValue("")]
		[Description("The name of your Azure storage account.")]
		public string AzureStorageAccount {
			get { return _AzureStorageAccount; }
			set { _AzureStorageAccount = value; SetValue("Azure Storage Account", value); }
		}
		/// <summary>
		/// The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.
		/// </summary>
		[DisplayName("Azure Tenant")]
		[Category("Azure Authentication")]
		[MyBrowsable]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
		public string AzureTenant {
			get { return _AzureTenant; }
			set { _AzureTenant = value; SetValue("Azure Tenant", value); }
		}
		/// <summary>
		/// Determines the naming convention of batch files.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[CandidateValue("Timestamp_BatchNumber,TableName_BatchNumber")]
		[DisplayName("Batch Naming Convention")]
		[DefaultValue("Timestamp_BatchNumber")]
		[Category("")]
		[Description("Determines the naming convention of batch files.")]
		public string BatchNamingConvention {
			get { return _BatchNamingConvention; }
			// Meaningful only together with the batch insert mode; the setter does not check
			// InsertMode.
			set { _BatchNamingConvention = value; SetValue("Batch Naming Convention", value); }
		}
		/// <summary>
		/// This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Browsable Schemas")]
		[Category("Schema")]
		[Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[DefaultValue("")]
		public string BrowsableSchemas {
			get { return _BrowsableSchemas; }
			set { _BrowsableSchemas = value; SetValue("Browsable Schemas", value); }
		}
		/// <summary>
		/// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
		/// </summary>
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheConnection {
			get { return _CacheConnection; }
			// Stored independently of CacheProvider; nothing in the setter requires both to be
			// set.
			set { _CacheConnection = value; SetValue("Cache Connection", value); }
		}
		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Location")]
		[Category("Caching")]
		[DefaultValue("%APPDATA%\\EvdeFen\\CSV Data Provider")]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation {
			get { return _CacheLocation; }
			// The default contains an environment variable reference that is kept literally in the
			// string; nothing here expands it.
			set { _CacheLocation = value; SetValue("Cache Location", value); }
		}
		/// <summary>
		/// This property determines whether or not to cache the table metadata to a file store.
		/// </summary>
		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		[Description("This property determines whether or not to cache the table metadata to a file store.")]
		public bool CacheMetadata {
			get { return _CacheMetadata; }
			set { _CacheMetadata = value; SetValue("Cache Metadata", value); }
		}
		/// <summary>
		/// The name of the provider to be used to cache data.
		/// </summary>
		[DefaultValue("")]
		[DisplayName("Cache Provider")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The name of the provider to be used to cache data.")]
		public string CacheProvider {
			get { return _CacheProvider; }
			set { _CacheProvider = value; SetValue("Cache Provider", value); }
		}
		/// <summary>
		/// The tolerance for stale data in the cache specified in seconds when using AutoCache .
		/// </summary>
		[DisplayName("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[DefaultValue(600)]
		[Category("Caching")]
		public int CacheTolerance {
			get { return _CacheTolerance; }
			// Measured in seconds; with the default of 600 cached results older than ten minutes
			// count as stale. Zero or negative values are not rejected here.
			set { _CacheTolerance = value; SetValue("Cache Tolerance", value); }
		}
		/// <summary>
		/// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
		/// </summary>
		[Category("OAuth")]
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[DefaultValue("")]
		[DisplayName("Callback URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string CallbackURL {
			get { return _CallbackURL; }
			set { _CallbackURL = value; SetValue("Callback URL", value); }
		}
		/// <summary>
		/// Specifies the session character set for encoding and decoding character data transferred to and from the CSV file. The default value is UTF-8.
		/// </summary>
		[Category("Data Formatting")]
		[DisplayName("Charset")]
		[DefaultValue("UTF-8")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the session character set for encoding and decoding character data transferred to and from the CSV file. The default value is UTF-8.")]
		public string Charset {
			get { return _Charset; }
			// Stored as a name string; it is not validated as an encoding when set.
			set { _Charset = value; SetValue("Charset", value); }
		}
		/// <summary>
		/// This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.
		/// </summary>
		[Category("")]
		[DisplayName("Client Culture")]
		[Description("This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ClientCulture {
			get { return _ClientCulture; }
			// Empty by default, which leaves the value out of the grid's bold "changed" styling;
			// any culture name is accepted without checking.
			set { _ClientCulture = value; SetValue("Client Culture", value); }
		}
		/// <summary>
		/// The number of columns to detect when dynamically determining columns for the table.
		/// </summary>
		[Category("Schema")]
		[DisplayName("Column Count")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The number of columns to detect when dynamically determining columns for the table.")]
		[DefaultValue("10")]
		public string ColumnCount {
			get { return _ColumnCount; }
			// Kept as a string although it holds a count, so a non-numeric value is accepted here
			// and written out unchanged; the default "10" is text, not an integer.
			set { _ColumnCount = value; SetValue("Column Count", value); }
		}
		/// <summary>
		/// The type of connection to use.
		/// </summary>
		[Description("The type of connection to use.")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[CandidateValue("Auto,Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Connection")]
		[DisplayName("Connection Type")]
		[DefaultValue("Auto")]
		public string ConnectionType {
			get { return _ConnectionType; }
			// Names containing spaces, such as "Amazon S3", are stored and written as they are;
			// quoting of such values is left to ConnectionStringWriter.
			set { _ConnectionType = value; SetValue("Connection Type", value); }
		}
		/// <summary>
		/// Whether to create a folder or not when InsertMode is set to FilePerBatch.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Create Batch Folder")]
		[DefaultValue(true)]
		[Description("Whether to create a folder or not when InsertMode is set to FilePerBatch.")]
		public bool CreateBatchFolder {
			get { return _CreateBatchFolder; }
			// Defaults to true; it is stored regardless of InsertMode.
			set { _CreateBatchFolder = value; SetValue("Create Batch Folder", value); }
		}
		/// <summary>
		/// This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.
		/// </summary>
		[Category("")]
		[DisplayName("Culture")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
		[DefaultValue("")]
		public string Culture {
			get { return _Culture; }
			// Held as a culture name string; it is not parsed into a CultureInfo when set, so an
			// unknown name is accepted.
			set { _Culture = value; SetValue("Culture", value); }
		}
		/// <summary>
		/// Other headers as determined by the user (optional).
		/// </summary>
		[Description("Other headers as determined by the user (optional).")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("")]
		[DisplayName("Custom Headers")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CustomHeaders {
			get { return _CustomHeaders; }
			// Edited with a multi-line editor, so the value may contain line breaks that end up
			// inside the connection string value.
			set { _CustomHeaders = value; SetValue("Custom Headers", value); }
		}
		/// <summary>
		/// The custom query string to be included in the request.
		/// </summary>
		[DisplayName("Custom Url Params")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The custom query string to be included in the request.")]
		[Category("")]
		public string CustomUrlParams {
			get { return _CustomUrlParams; }
			// Stored as a single raw string; its parts are not split or encoded here.
			set { _CustomUrlParams = value; SetValue("Custom Url Params", value); }
		}
	}
}
