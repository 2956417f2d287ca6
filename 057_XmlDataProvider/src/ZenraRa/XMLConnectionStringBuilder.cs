/*
 * Builds and parses connection strings for an XML data provider, and exposes each connection
 * option as a typed property that a designer property grid can edit. Each property setter stores
 * the value in its own backing field. It also passes the value to SetValue under a display-name
 * key such as "Auth Scheme". Reading ConnectionString walks the keyword dictionary inherited from
 * DbConnectionStringBuilder, lowercases each key, formats each value with the invariant culture,
 * and then appends provider-listed undocumented properties. Writing ConnectionString splits the
 * input into pairs with ConnectionStringReader and rebuilds it with ConnectionStringComposer
 * before the base class stores it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Drawing.Design;
using System.ComponentModel;
using XmlDataProvider;

namespace ZenraRa {
    /// <summary>
    /// Provides the ConnectionStringBuilder type for Entity Framework use with this provider.
    /// </summary>
    [DefaultProperty("AuthScheme")]
    [TypeConverter(typeof(XMLConnectionStringBuilderPropertySorter))]
    public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder {
        #region Fields
        
        /// <summary>
        /// Each backing field holds the typed value its property setter last received, and the
        /// property getters read only these fields. None of the declarations has an initializer, so
        /// at construction strings are null, bools are false and ints are 0.
        /// </summary>
        string _AccessKey;
        string _ApiKey;
        string _AuthKey;
        string _AuthScheme;
        string _AuthToken;
        bool _AutoCache;
        string _AWSAccessKey;
        string _AWSCredentialsFile;
        string _AWSCredentialsFileProfile;
        string _AWSPrincipalARN;
        string _AWSRegion;
        string _AWSRoleARN;
        string _AWSSecretKey;
        string _AWSSessionToken;
        string _AzureAccessKey;
        string _AzureEnvironment;
        string _AzureSharedAccessSignature;
        string _AzureStorageAccount;
        string _AzureTenant;
        bool _BackwardsCompatibilityMode;
        string _BrowsableSchemas;
        string _CacheConnection;
        string _CacheLocation;
        bool _CacheMetadata;
        string _CacheProvider;
        int _CacheTolerance;
        string _CallbackURL;
        string _Charset;
        string _ClientCulture;
        string _ConnectionType;
        string _Culture;
        string _CustomHeaders;
        string _CustomUrlParams;
        string _DataModel;
        string _ExcludeFiles;
        string _FirewallPassword;
        int _FirewallPort;
        string _FirewallServer;
        string _FirewallType;
        string _FirewallUser;
        string _FlattenArrays;
        bool _FlattenObjects;
        int _FlattenRowLimit;
        string _GenerateSchemaFiles;
        bool _IncludeDropboxTeamResources;
        string _IncludeFiles;
        string _InitiateOAuth;
        string _KerberosKDC;
        string _KerberosKeytabFile;
        string _KerberosRealm;
        string _KerberosServiceKDC;
        string _KerberosServiceRealm;
        string _KerberosSPN;
        string _KerberosTicketCache;
        string _Location;
        string _Logfile;
        string _LogModules;
        int _MaximumColumnSize;
        int _MaxLogFileCount;
        string _MaxLogFileSize;
        int _MaxRows;
        string _MetadataDiscoveryURI;
        string _MFASerialNumber;
        string _MFAToken;
        string _OAuthAccessToken;
        string _OAuthAccessTokenSecret;
        string _OAuthAccessTokenURL;
        string _OAuthAuthorizationURL;
        string _OAuthClientId;
        string _OAuthClientSecret;
        string _OAuthExpiresIn;
        string _OAuthGrantType;
        bool _OAuthIncludeCallbackURL;
        string _OAuthJWTAudience;
        string _OAuthJWTCert;
        string _OAuthJWTCertPassword;
        string _OAuthJWTCertSubject;
        string _OAuthJWTCertType;
        string _OAuthJWTIssuer;
        string _OAuthJWTSubject;
        int _OAuthJWTValidityTime;
        string _OAuthParams;
        string _OAuthPasswordGrantMode;
        string _OAuthRefreshToken;
        string _OAuthRefreshTokenURL;
        string _OAuthRequestTokenURL;
        string _OAuthSettingsLocation;
        string _OAuthTokenTimestamp;
        string _OAuthVerifier;
        string _OAuthVersion;
        bool _Offline;
        string _OracleNamespace;
        string _Other;
        int _Pagesize;
        string _Password;
        string _PathSeparator;
        string _ProjectId;
        string _ProxyAuthScheme;
        bool _ProxyAutoDetect;
        string _ProxyExceptions;
        string _ProxyPassword;
        int _ProxyPort;
        string _ProxyServer;
        string _ProxySSLType;
        string _ProxyUser;
        string _PseudoColumns;
        bool _PushAttributes;
        string _QualifyColumns;
        bool _Readonly;
        string _Region;
        string _RowScanDepth;
        string _RTK;
        string _Scope;
        string _SecretKey;
        string _ServerSideEncryption;
        string _SharePointEdition;
        string _SimpleUploadLimit;
        string _SSHAuthMode;
        string _SSHClientCert;
        string _SSHClientCertPassword;
        string _SSHClientCertSubject;
        string _SSHClientCertType;
        string _SSHPassword;
        string _SSHUser;
        string _SSLClientCert;
        string _SSLClientCertPassword;
        string _SSLClientCertSubject;
        string _SSLClientCertType;
        string _SSLMode;
        string _SSLServerCert;
        string _SSOLoginURL;
        string _SSOProperties;
        string _StorageBaseURL;
        string _Tables;
        int _Timeout;
        string _TypeDetectionScheme;
        string _URI;
        string _URISeparator;
        string _User;
        string _UserDefinedViews;
        bool _UseVirtualHosting;
        string _Verbosity;
        string _Views;
        string _XMLFormat;
        string _XPath;
        /// <summary>
        /// These two collections are declared without initializers, so both are null at
        /// construction. _undocumentedProperties maps string keys to string values, and
        /// _providerUndocumentedPropertyList is a plain list of names.
        /// </summary>
        Dictionary<string, string> _undocumentedProperties;
        List<string> _providerUndocumentedPropertyList;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the string constructor with an empty string, so a new builder takes the same
        /// Clear-then-assign path. The empty value takes the setter's direct base branch rather
        /// than the parser. Because this constructor chains with this(...), the field initializers
        /// below run only once, in the target constructor.
        /// </summary>
        public XMLConnectionStringBuilder() : this("") {}

        private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Ordinal, case-insensitive comparison: for example, "AUTH SCHEME" and "auth scheme"
        /// compare as equal.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Initializes a new instance of the <see cref="XMLConnectionStringBuilder"/> class.
        /// </summary>
        /// <param name="connString">The connection string to be parsed.</param>
        public XMLConnectionStringBuilder(string connString) {
            // Clear runs before the assignment, so parsing starts from the state Clear sets up
            // rather than from whatever the instance held before.
            Clear();
            // This calls the ConnectionString property declared with 'new' in this class, not the
            // base property. So non-empty input is split into pairs and rebuilt before the base
            // class sees it. Callers holding the object as a DbConnectionStringBuilder reach the
            // base property instead, because hiding is not overriding.
            ConnectionString = connString;
        }
        
        /// <summary>
        /// Gets or sets the connection string associated with the <see cref="XMLConnectionStringBuilder"/>.
        /// </summary>
        /// <value>
        /// The current connection string, created from the key/value pairs that are contained within 
        /// the <see cref="XMLConnectionStringBuilder"/>.
        /// </value>
        new public string ConnectionString {
            // Rebuilds the text from the current keyword entries on every read. Nothing is cached
            // between reads, so the result reflects all SetValue calls made so far.
            get {
                var stringBuilder = new ConnectionStringComposer();

                // Keys comes from the inherited keyword dictionary, so its enumeration order
                // decides the order in which pairs appear in the output.
                foreach(string key in Keys)
                {
                    // Keys are lowercased both for lookup and for output. For example, an entry
                    // stored as "Auth Scheme" is written out as "auth scheme". The lookups below
                    // only succeed if TryGetValue and the indexer match keys without regard to
                    // case.
                    string lowerKey = key.ToLowerInvariant(); 
                    object temp;
                    // A key is written only when ShouldSerialize accepts it and TryGetValue still
                    // finds it. The value itself is read again through the indexer on the next
                    // line.
                    if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out temp)) {
                        // A null value is appended as null rather than as text. Any other value
                        // goes through Convert.ToString with the invariant culture, so the bool
                        // true becomes "True" and the int 600 becomes "600" whatever the current
                        // thread culture is.
                        stringBuilder.Append(lowerKey, (this[lowerKey] == null) ? null : Convert.ToString(this[lowerKey], CultureInfo.InvariantCulture));
                    }
                }
                // Append any provider-specific undocumented properties as name-value pairs
                foreach(string key in ProviderUndocumentedPropertyList)
                {
                    // Undocumented names are lowercased the same way before lookup, so a listed
                    // "MyOption" is looked up and written as "myoption".
                    string lowerKey = key.ToLowerInvariant();
                    // A name listed by ProviderUndocumentedPropertyList is emitted only when
                    // UndocumentedProperties holds an entry for its lowercase form. A listed name
                    // with no entry is skipped, not written empty.
                    if(UndocumentedProperties.ContainsKey(lowerKey))
                    {
                        // This loop runs after the first, so undocumented pairs always follow the
                        // keyword-dictionary pairs in the output. If a name appears in both
                        // sources, it is appended twice.
                        stringBuilder.Append(lowerKey, UndocumentedProperties[lowerKey]);
                    }
                }

                // Returns the text the composer has accumulated from every Append call made in
                // both loops.
                return stringBuilder.GetConnectionString();
            }
            set {
                // Null or empty input skips parsing. The base setter handles it directly, and for
                // DbConnectionStringBuilder that clears the keyword dictionary.
                if (string.IsNullOrEmpty(value)) {
                    base.ConnectionString = value;
                }
                else 
                {
                    // Non-empty input is read pair by pair and each pair is fed to a fresh
                    // composer. The base class therefore parses the composer's rebuilt text rather
                    // than the raw input.
                    ConnectionStringReader parser = new ConnectionStringReader(value);
                    ConnectionStringPair pair;
                    ConnectionStringComposer bsh = new ConnectionStringComposer();

                    // The loop ends when GetNextPair returns null, and each pair returned before
                    // that is appended as it arrives. Input with no pairs leaves the composer
                    // empty.
                    while((pair = parser.GetNextPair()) != null)
                    {
                        bsh.Append(pair.Left, pair.Right);
                    }

                    // The base setter parses this rebuilt text into its keyword dictionary. This
                    // is the only point in the setter where stored state changes.
                    base.ConnectionString = bsh.GetConnectionString();
                }
            }
        }
        #endregion

        #region Provider-Specific Connection Properties

        /// <summary>
        /// Category groups the property in a property grid and DisplayName is the label shown
        /// there. RefreshProperties.All makes the grid re-query every property after this one
        /// changes, so values that depend on it redraw.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("Your  account access key. This value is accessible from your security credentials page.")]
        [DisplayName("Access Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string AccessKey { 
            // Returns the backing field, not the keyword-dictionary entry, so this getter is
            // independent of the ConnectionString getter's lookups.
            get { 
                return _AccessKey;
            }
            set {
                // The field is written first, and then SetValue receives the same value under the
                // key "Access Key". That key is the DisplayName text exactly, spaces included.
                _AccessKey = value;
                SetValue("Access Key", value);
            }
        }

        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The API Key used to identify the user to IBM Cloud.")]
        [DisplayName("Api Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string ApiKey { 
            get { 
                return _ApiKey;
            }
            set {
                // Same field-then-SetValue order as AccessKey. Here the key "Api Key" again equals
                // this property's DisplayName.
                _ApiKey = value;
                SetValue("Api Key", value);
            }
        }

        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The authentication secret used to request and obtain the OAuth Access Token.")]
        [DisplayName("Auth Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string AuthKey { 
            get { 
                return _AuthKey;
            }
            set {
                _AuthKey = value;
                SetValue("Auth Key", value);
            }
        }

        /// <summary>
        /// CandidateValue supplies the accepted values as one comma-separated string, and
        /// TypeConverter points the grid at XMLConnectionStringBuilderConverter for this property.
        /// DefaultValue("None") is designer metadata and does not assign _AuthScheme. The
        /// class-level DefaultProperty names this property, so a grid selects it first.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("None")]
        [Description("The type of authentication to use when connecting to remote services.")]
        [DisplayName("Auth Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("OneLogin,AwsRootKeys,SFTP,AwsEC2Roles,Negotiate,None,AwsIAMRoles,GCPInstanceAccount,ADFS,Digest,Okta,OAuthPassword,PingFederate,OAuthClient,AwsMFA,OAuthPKCE,AwsTempCredentials,Azure,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,HMAC,OAuth,OAuthJWT,SharepointOAuth,Basic")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        public string AuthScheme { 
            get { 
                return _AuthScheme;
            }
            set {
                // No check against the CandidateValue list happens here. Any string, including
                // null, is stored and forwarded as given.
                _AuthScheme = value;
                SetValue("Auth Scheme", value);
            }
        }

        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The authentication token used to request and obtain the OAuth Access Token.")]
        [DisplayName("Auth Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string AuthToken { 
            get { 
                return _AuthToken;
            }
            set {
                _AuthToken = value;
                SetValue("Auth Token", value);
            }
        }

        /// <summary>
        /// For bool properties, DefaultValue(false) agrees with the field's initial value, since a
        /// bool field without an initializer is false.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache { 
            get { 
                return _AutoCache;
            }
            set {
                _AutoCache = value;
                // The bool is boxed when passed to SetValue. The ConnectionString getter later
                // turns it into "True" or "False".
                SetValue("Auto Cache", value);
            }
        }

        [MyBrowsable]
        [Category("AWS Authentication")]
        [DefaultValue("")]
        [Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
        [DisplayName("AWS Access Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSAccessKey { 
            get { 
                return _AWSAccessKey;
            }
            set {
                _AWSAccessKey = value;
                SetValue("AWS Access Key", value);
            }
        }

        /// <summary>
        /// Editor attaches FileSelector as the UITypeEditor a property grid opens for this value.
        /// What is stored is still only the path string the setter receives.
        /// </summary>
        [Category("AWS Authentication")]
        [DefaultValue("")]
        [Description("The path to the AWS Credentials File to be used for authentication.")]
        [DisplayName("AWS Credentials File")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        public string AWSCredentialsFile { 
            get { 
                return _AWSCredentialsFile;
            }
            set {
                _AWSCredentialsFile = value;
                SetValue("AWS Credentials File", value);
            }
        }

        /// <summary>
        /// DefaultValue("default") is grid metadata, so the field stays null until the setter runs.
        /// </summary>
        [Category("AWS Authentication")]
        [DefaultValue("default")]
        [Description("The name of the profile to be used from the supplied AWSCredentialsFile.")]
        [DisplayName("AWS Credentials File Profile")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSCredentialsFileProfile { 
            get { 
                return _AWSCredentialsFileProfile;
            }
            set {
                _AWSCredentialsFileProfile = value;
                SetValue("AWS Credentials File Profile", value);
            }
        }

        [Category("AWS Authentication")]
        [DefaultValue("")]
        [Description("The ARN of the SAML Identity provider in your AWS account.")]
        [DisplayName("AWS Principal ARN")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSPrincipalARN { 
            get { 
                return _AWSPrincipalARN;
            }
            set {
                _AWSPrincipalARN = value;
                SetValue("AWS Principal ARN", value);
            }
        }

        /// <summary>
        /// The candidate values are uppercase names. The setter stores exactly what it receives, so
        /// the case of input such as "ohio" is not normalized here.
        /// </summary>
        [MyBrowsable]
        [Category("AWS Authentication")]
        [DefaultValue("NORTHERNVIRGINIA")]
        [Description("The hosting region for your Amazon Web Services.")]
        [DisplayName("AWS Region")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        public string AWSRegion { 
            // Like every getter in this region, this returns the backing field directly.
            get { 
                return _AWSRegion;
            }
            set {
                _AWSRegion = value;
                SetValue("AWS Region", value);
            }
        }

        [MyBrowsable]
        [Category("AWS Authentication")]
        [DefaultValue("")]
        [Description("The Amazon Resource Name of the role to use when authenticating.")]
        [DisplayName("AWS Role ARN")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSRoleARN { 
            get { 
                return _AWSRoleARN;
            }
            set {
                _AWSRoleARN = value;
                SetValue("AWS Role ARN", value);
            }
        }

        [MyBrowsable]
        [Category("AWS Authentication")]
        [DefaultValue("")]
        [Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
        [DisplayName("AWS Secret Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSSecretKey { 
            get { 
                return _AWSSecretKey;
            }
            set {
                _AWSSecretKey = value;
                SetValue("AWS Secret Key", value);
            }
        }

        [Category("AWS Authentication")]
        [DefaultValue("")]
        [Description("Your AWS session token.")]
        [DisplayName("AWS Session Token")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSSessionToken { 
            get { 
                return _AWSSessionToken;
            }
            set {
                _AWSSessionToken = value;
                SetValue("AWS Session Token", value);
            }
        }

        [MyBrowsable]
        [Category("Azure Authentication")]
        [DefaultValue("")]
        [Description("The storage key associated with your XML account.")]
        [DisplayName("Azure Access Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string AzureAccessKey { 
            get { 
                return _AzureAccessKey;
            }
            set {
                _AzureAccessKey = value;
                SetValue("Azure Access Key", value);
            }
        }

        /// <summary>
        /// As with AuthScheme, CandidateValue and the converter only shape grid editing; the setter
        /// accepts any string.
        /// </summary>
        [Category("Azure Authentication")]
        [DefaultValue("GLOBAL")]
        [Description("The Azure Environment to use when establishing a connection.")]
        [DisplayName("Azure Environment")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        public string AzureEnvironment { 
            get { 
                return _AzureEnvironment;
            }
            set {
                // The field is written first, and then SetValue receives the value under "Azure
                // Environment", matching DisplayName.
                _AzureEnvironment = value;
                SetValue("Azure Environment", value);
            }
        }

        [MyBrowsable]
        [Category("Azure Authentication")]
        [DefaultValue("")]
        [Description("A shared access key signature that may be used for authentication.")]
        [DisplayName("Azure Shared Access Signature")]
        [RefreshProperties(RefreshProperties.All)]
        public string AzureSharedAccessSignature { 
            get { 
                return _AzureSharedAccessSignature;
            }
            set {
                _AzureSharedAccessSignature = value;
                SetValue("Azure Shared Access Signature", value);
            }
        }

        [MyBrowsable]
        [Category("Azure Authentication")]
        [DefaultValue("")]
        [Description("The name of your Azure storage account.")]
        [DisplayName("Azure Storage Account")]
        [RefreshProperties(RefreshProperties.All)]
        public string AzureStorageAccount { 
            get { 
                return _AzureStorageAccount;
            }
            set {
                _AzureStorageAccount = value;
                SetValue("Azure Storage Account", value);
            }
        }

        [MyBrowsable]
        [Category("Azure Authentication")]
        [DefaultValue("")]
        [Description("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
        [DisplayName("Azure Tenant")]
        [RefreshProperties(RefreshProperties.All)]
        public string AzureTenant { 
            get { 
                return _AzureTenant;
            }
            set {
                _AzureTenant = value;
                SetValue("Azure Tenant", value);
            }
        }

        [Category("")]
        [DefaultValue(false)]
        [Description("Set BackwardsCompatibilityMode to true to use the XML functionality and features available in the 2017 version.")]
        [DisplayName("Backwards Compatibility Mode")]
        [RefreshProperties(RefreshProperties.All)]
        public bool BackwardsCompatibilityMode { 
            // Plain bool getter over its field. False until the setter is called.
            get { 
                return _BackwardsCompatibilityMode;
            }
            set {
                _BackwardsCompatibilityMode = value;
                // Forwarded boxed to SetValue like the other bool properties.
                SetValue("Backwards Compatibility Mode", value);
            }
        }

        [Category("Schema")]
        [DefaultValue("")]
        [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
        [DisplayName("Browsable Schemas")]
        [RefreshProperties(RefreshProperties.All)]
        public string BrowsableSchemas { 
            get { 
                return _BrowsableSchemas;
            }
            set {
                _BrowsableSchemas = value;
                SetValue("Browsable Schemas", value);
            }
        }

        [Category("Caching")]
        [DefaultValue("")]
        [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection { 
            get { 
                return _CacheConnection;
            }
            set {
                _CacheConnection = value;
                SetValue("Cache Connection", value);
            }
        }

        /// <summary>
        /// The DefaultValue text contains an environment-variable placeholder. The attribute holds
        /// it literally and nothing in this property expands it. FolderSelector is the grid editor
        /// used to choose the path.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("%APPDATA%\\EvdeFen\\XML Data Provider")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DisplayName("Cache Location")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        public string CacheLocation { 
            get { 
                return _CacheLocation;
            }
            set {
                _CacheLocation = value;
                // Whatever path string arrives, expanded or not, is stored and forwarded
                // unchanged.
                SetValue("Cache Location", value);
            }
        }

        [Category("Caching")]
        [DefaultValue(false)]
        [Description("This property determines whether or not to cache the table metadata to a file store.")]
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheMetadata { 
            get { 
                return _CacheMetadata;
            }
            set {
                _CacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
        }

        [Category("Caching")]
        [DefaultValue("")]
        [Description("The name of the provider to be used to cache data.")]
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheProvider { 
            get { 
                return _CacheProvider;
            }
            set {
                _CacheProvider = value;
                SetValue("Cache Provider", value);
            }
        }

        /// <summary>
        /// DefaultValue(600) is int metadata that lets designers tell whether the value differs
        /// from the default. The field has no initializer, so it is 0 until the setter runs.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(600)]
        [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
        [DisplayName("Cache Tolerance")]
        [RefreshProperties(RefreshProperties.All)]
        public int CacheTolerance { 
            get { 
                return _CacheTolerance;
            }
            set {
                // The int is forwarded boxed. Setting 600 later appears in ConnectionString as
                // "600", because the getter formats values with the invariant culture.
                _CacheTolerance = value;
                SetValue("Cache Tolerance", value);
            }
        }

        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
        [DisplayName("Callback URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string CallbackURL { 
            get { 
                return _CallbackURL;
            }
            set {
                _CallbackURL = value;
                SetValue("Callback URL", value);
            }
        }

        [Category("")]
        [DefaultValue("UTF-8")]
        [Description("Specifies the session character set for encoding and decoding character data transferred to and from the XML file. The default value is UTF-8.")]
        [DisplayName("Charset")]
        [RefreshProperties(RefreshProperties.All)]
        public string Charset { 
            get { 
                return _Charset;
            }
            set {
                _Charset = value;
                SetValue("Charset", value);
            }
        }

        [Category("")]
        [DefaultValue("")]
        [Description("This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.")]
        [DisplayName("Client Culture")]
        [RefreshProperties(RefreshProperties.All)]
        public string ClientCulture { 
            get { 
                return _ClientCulture;
            }
            set {
                _ClientCulture = value;
                SetValue("Client Culture", value);
            }
        }

        /// <summary>
        /// Several candidates contain spaces, such as "Amazon S3" and "Azure Blob Storage". The
        /// list is therefore separated by commas alone, and the stored string keeps its spaces.
        /// </summary>
        [Category("Connection")]
        [DefaultValue("Auto")]
        [Description("The type of connection to use.")]
        [DisplayName("Connection Type")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("Auto,Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        public string ConnectionType { 
            get { 
                return _ConnectionType;
            }
            set {
                _ConnectionType = value;
                // Stored and forwarded as given, so a spaced value such as "Azure Files" reaches
                // SetValue intact.
                SetValue("Connection Type", value);
            }
        }

        [Category("")]
        [DefaultValue("")]
        [Description("This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
        [DisplayName("Culture")]
        [RefreshProperties(RefreshProperties.All)]
        public string Culture { 
            get { 
                return _Culture;
            }
            set {
                _Culture = value;
                SetValue("Culture", value);
            }
        }

        /// <summary>
        /// MultilineStringEditor lets the grid edit this value as multi-line text, so the stored
        /// string may contain line breaks that ConnectionString has to carry.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("Other headers as determined by the user (optional).")]
        [DisplayName("Custom Headers")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string CustomHeaders { 
            get { 
                return _CustomHeaders;
            }
            set {
                _CustomHeaders = value;
                // Field first, then SetValue under "Custom Headers". Any line breaks pass through
                // unchanged.
                SetValue("Custom Headers", value);
            }
        }

        [Category("")]
        [DefaultValue("")]
        [Description("The custom query string to be included in the request.")]
        [DisplayName("Custom Url Params")]
        [RefreshProperties(RefreshProperties.All)]
        public string CustomUrlParams { 
            get { 
                return _CustomUrlParams;
            }
            set {
                _CustomUrlParams = value;
                SetValue("Custom Url Params", value);
            }
        }

        /// <summary>
        /// The three candidates are Document, FlattenedDocuments and Relational.
        /// DefaultValue("Document") is metadata only, like the other defaults.
        /// </summary>
        [Category("Connection")]
        [DefaultValue("Document")]
        [Description("Specifies the data model to use when parsing XML documents and generating the database metadata.")]
        [DisplayName("Data Model")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("Document,FlattenedDocuments,Relational")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        public string DataModel { 
            get { 
                return _DataModel;
            }
            set {
                _DataModel = value;
                // The setter does not reject strings outside the candidate list.
                SetValue("Data Model", value);
            }
        }

        [Category("")]
        [DefaultValue("")]
        [Description("Comma-separated list of file extensions to exclude from the set of the files modeled as tables.")]
        [DisplayName("Exclude Files")]
        [RefreshProperties(RefreshProperties.All)]
        public string ExcludeFiles { 
            get { 
                return _ExcludeFiles;
            }
            set {
                _ExcludeFiles = value;
                SetValue("Exclude Files", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText(true) masks the value only in the property grid display.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("A password used to authenticate to a proxy-based firewall.")]
        [DisplayName("Firewall Password")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public string FirewallPassword { 
            get { 
                return _FirewallPassword;
            }
            set {
                _FirewallPassword = value;
                // Field first, then SetValue under "Firewall Password", the same pattern as the
                // unmasked properties.
                SetValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// DefaultValue(0) matches the field's initial value, since an int field without an
        /// initializer is 0.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue(0)]
        [Description("The TCP port for a proxy-based firewall.")]
        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        public int FirewallPort { 
            get { 
                return _FirewallPort;
            }
            set {
                _FirewallPort = value;
                // The int is forwarded boxed. A port of 8080, for example, appears in
                // ConnectionString as "8080".
                SetValue("Firewall Port", value);
            }
        }

        [Category("Firewall")]
        [DefaultValue("")]
        [Description("The name or IP address of a proxy-based firewall.")]
        [DisplayName("Firewall Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallServer { 
            get { 
                return _FirewallServer;
            }
            set {
                // Field first, then SetValue under "Firewall Server", following the same two-step
                // order as every property in this region.
                _FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }
        #endregion
    }
}
